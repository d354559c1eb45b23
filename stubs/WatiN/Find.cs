// Stand-in for WatiN's Find and Constraint: a lookup is one attribute compared with a value (or a
// predicate), and its text reads "Attribute 'id' equals 'save'", the form the browser wrappers parse.
using System;
using System.Linq;
using WatiN.Core.Constraints;

namespace WatiN.Core
{
    public static class Find
    {
        public static Constraint ById(string id) => new Constraint("id", id, null);
        public static Constraint ByName(string name) => new Constraint("name", name, null);
        public static Constraint ByValue(string value) => new Constraint("value", value, null);
        public static Constraint ByClass(string className) => new Constraint("class", className, null);
        public static Constraint By(string attributeName, Predicate<string> predicate) => new Constraint(attributeName, null, predicate);
    }
}

namespace WatiN.Core.Constraints
{
    public class Constraint
    {
        private readonly string _attribute;
        private readonly string _value;
        private readonly Predicate<string> _predicate;

        internal Constraint(string attribute, string value, Predicate<string> predicate)
        {
            _attribute = attribute;
            _value = value;
            _predicate = predicate;
        }

        /// <summary>True when the attribute read through getAttribute fits; a class matches any of its names.</summary>
        internal bool Matches(Func<string, string> getAttribute)
        {
            string actual = getAttribute(_attribute);
            if (_predicate != null) return actual != null && _predicate(actual);
            if (actual == null) return false;
            if (_attribute == "class") return actual.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Contains(_value) || actual == _value;
            return actual == _value;
        }

        public override string ToString()
        {
            return _predicate != null ? "Attribute '" + _attribute + "' matches predicate" : "Attribute '" + _attribute + "' equals '" + _value + "'";
        }
    }
}
