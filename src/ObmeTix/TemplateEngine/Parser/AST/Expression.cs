namespace ObmeTix.TemplateEngine.Parser.AST
{
    /// <summary>
    /// Base of every expression node; Line and Col locate the node in the template.
    /// </summary>
    public abstract class Expression
    {
        private int _Line;
        private int _Col;

        protected Expression(int line, int col)
        {
            _Line = line;
            _Col = col;
        }

        public int Line
        {
            get
            {
                return _Line;
            }
        }

        public int Col
        {
            get
            {
                return _Col;
            }
        }
    }
}
