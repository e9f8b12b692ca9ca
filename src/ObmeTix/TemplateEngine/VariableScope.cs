/*
 * Holds template variables in a chain of scopes, each with its own case-insensitive table and an
 * optional parent. Reads and IsDefined try the current table first and then walk up through the
 * parents, so an inner value hides an outer one of the same name. Writes and Clear touch only the
 * current table.
 */
using System;
using System.Collections.Generic;

namespace ObmeTix.TemplateEngine
{
    public sealed class VariableScope
    {
        private VariableScope _Parent;
        private Dictionary<string, object> _Values;

        public VariableScope ()
            : this(null)
        {
        }

        public VariableScope(VariableScope parent)
        {
            _Parent = parent;
            _Values = new Dictionary<string, object>(StringComparer.InvariantCultureIgnoreCase);
        }

        public void Clear()
        {
            _Values.Clear();
        }

        public bool IsDefined(string name)
        {
            if (_Values.ContainsKey(name))
            {
                return true;
            }
            if (_Parent != null)
            {
                return _Parent.IsDefined(name);
            }
            return false;
        }

        public object this[string name]
        {
            get
            {
                if (!_Values.ContainsKey(name))
                {
                    if (_Parent != null)
                    {
                        return _Parent[name];
                    }
                    // A name defined nowhere reads as null, the same as one set to null; IsDefined
                    // tells them apart.
                    return null;
                }
                return _Values[name];
            }
            set
            {
                _Values[name] = value;
            }
        }

        public VariableScope Parent
        {
            get
            {
                return _Parent;
            }
        }
    }
}
