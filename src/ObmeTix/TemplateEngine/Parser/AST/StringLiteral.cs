/*
 * AST node for a template string literal; its text and source line and column are set once, in the
 * constructor.
 */
namespace ObmeTix.TemplateEngine.Parser.AST {
    public class StringLiteral : Expression {

        public StringLiteral(int line, int col, string content) : base(line, col) {
            _Content = content;
        }
        private string _Content;

        public string Content {
            get { return _Content; }
        }
    }
}
