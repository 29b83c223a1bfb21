// Stand-in for PetaPoco's Sql builder (library not served): joins fragments, each with its own
// positional parameters @0, @1, …, into one statement with one argument list.
namespace PetaPoco
{
    using System.Collections.Generic;
    using System.Text;
    using System.Text.RegularExpressions;

    public class Sql
    {
        private readonly StringBuilder _sql = new StringBuilder();
        private readonly List<object> _args = new List<object>();

        /// <summary>
        /// Adds a fragment; its @n placeholders are renumbered after the arguments added before.
        /// </summary>
        public Sql Append(string sql, params object[] args)
        {
            var offset = _args.Count;
            if (args.Length > 0 && offset > 0)
                sql = Regex.Replace(sql, @"(?<!@)@(\d+)", m => "@" + (int.Parse(m.Groups[1].Value) + offset));
            if (_sql.Length > 0)
                _sql.Append(' ');
            _sql.Append(sql);
            _args.AddRange(args);
            return this;
        }

        public Sql Where(string sql)
        {
            return Append("WHERE (" + sql + ")");
        }

        internal string SQL
        {
            get { return _sql.ToString(); }
        }

        internal object[] Arguments
        {
            get { return _args.ToArray(); }
        }
    }
}
