/*
 * AST node for indexing an expression. It holds the target and index expressions, fixed at
 * construction, and passes the source line and column to the Expression base.
 */
using System;

namespace ObmeTix.TemplateEngine.Parser.AST {
    //数组访问
    public class ArrayAccess : Expression {

        public ArrayAccess(int line, int col, Expression exp, Expression index) : base(line, col) {
            _Exp = exp;
            _Index = index;
        }
        private Expression _Exp;
        private Expression _Index;
        
        public Expression Exp {
            get { return _Exp; }
        }
       
        public Expression Index {
            get { return _Index; }
        }
    }
}
