/*
 * Exception raised while running a template. It carries the template line and column where
 * evaluation failed, so callers can report the source position alongside the message.
 */
using System;

namespace ObmeTix.TemplateEngine
{
    /// <summary>
    /// 模板运行时异常
    /// </summary>
    public sealed class TemplateRuntimeException : Exception {
        public TemplateRuntimeException(string msg, int line, int col) : base(msg){
            _Line = line;
            _Col = col;
        }

        /// <summary>
        /// Wraps the underlying error as InnerException while keeping the position.
        /// </summary>
        public TemplateRuntimeException(string msg, Exception innerException, int line, int col)
            : base(msg, innerException) {
            _Line = line;
            _Col = col;
        }

        //行
        private int _Line;
        //列
        private int _Col;

        public int Col {
            get { return _Col; }
        }

        public int Line {
            get { return _Line; }
        }
    }
}
