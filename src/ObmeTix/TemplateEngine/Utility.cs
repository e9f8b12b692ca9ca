using System.Text.RegularExpressions;
using System.Threading;

namespace ObmeTix.TemplateEngine
{
    public static class Utility
    {
        private static Regex _RegExVarName;
        private static object _SyncObject = new object();

        /// <summary>
        /// True only for true, "true" or "yes" in any case, "1", or the integer 1; everything else,
        /// null included, is false.
        /// </summary>
        public static bool ToBool(object obj)
        {            
            if (obj is bool)
                return (bool)obj;
            else if (obj is string)
            {               
                string s = (string)obj;
                if (string.Compare(s, "TRUE", true) == 0)
                {
                    return true;
                }
                else if (string.Compare(s, "YES", true) == 0)
                {
                    return true;
                }
                else if (s == "1")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else if (obj is int)
            {
                int value = (int)obj;
                if (value == 1)
                {
                    return true;
                }
                return false;
            }
            else
            {
                return false;
            }
        }

        public static bool IsValidVariableName(string name)
        {
            return RegExVarName.IsMatch(name);
        }

        /// <summary>
        /// Built once on first use under a lock, with a second null check inside the lock so only
        /// one thread creates it; the lock is released whichever way.
        /// </summary>
        private static Regex RegExVarName
        {
            get
            {
                if (_RegExVarName == null)
                {
                    Monitor.Enter(_SyncObject);
                    try
                    {
                        if (_RegExVarName == null)
                        {
                            // A letter or underscore, then letters, digits or underscores; "x" is a
                            // name too.
                            _RegExVarName = new Regex("^([_A-Za-z][_0-9A-Za-z]*)$", RegexOptions.Compiled);
                        }
                    }
                    finally
                    {
                        Monitor.Exit(_SyncObject);
                    }
                }

                return _RegExVarName;
            }
        }
    }
}
