/*
 * Syntax-tree expression holding a name and an argument array, both set in the constructor and
 * only read afterwards; line and column go to the Expression base.
 */
namespace ObmeTix.TemplateEngine.Parser.AST
{
    public class FCall : Expression
    {
        private string _Name;
        private Expression[] _Args;

        public FCall(int line, int col, string name, Expression[] args):base(line, col)
        {
            _Name = name;
            _Args = args;
        }

        public Expression[] Args
        {
            get
            {
                return _Args;
            }
        }

        public string Name
        {
            get
            {
                return _Name;
            }
        }
    }
}
