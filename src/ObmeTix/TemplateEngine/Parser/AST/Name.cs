/*
 * Syntax-tree expression carrying one identifier, set at construction; line and column go to the
 * Expression base.
 */
namespace ObmeTix.TemplateEngine.Parser.AST
{
    public class Name : Expression
    {
        private string _Id;

        public Name(int line, int col, string id)
            :base(line, col)
        {
            _Id = id;
        }

        public string Id
        {
            get
            {
                return _Id;
            }
        }
    }
}
