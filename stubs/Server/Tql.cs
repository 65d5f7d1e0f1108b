// Stand-in server: a TQL item "TABLE;WHAT;WHERE" as the clients build it. WHAT is * or a list of
// FIDs; WHERE is a list of FID op value, op one of = >= <= > <, value 'text', {'a','b'} (any of
// them) or a bare word; '*' in a value matches any text.

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using MitaTia.Api.Data;

namespace StandIn
{
    class Condition
    {
        public int Fid;
        public string Op;
        public List<string> Values = new List<string>();

        /// <summary>
        /// Whether the field's value meets the condition.
        /// </summary>
        public bool Meets(IField f)
        {
            return Values.Any(v =>
            {
                if (v.Contains("*"))
                    return Regex.IsMatch(f.ToString(), "^" + Regex.Escape(v).Replace(@"\*", ".*") + "$");
                int c;
                try
                {
                    c = ((Field)f).CompareTo(DataFile.MakeField(f.FieldInfo, f.Type, v));
                }
                catch (Exception)
                {
                    return false;
                }
                switch (Op)
                {
                    case ">=": return c >= 0;
                    case "<=": return c <= 0;
                    case ">": return c > 0;
                    case "<": return c < 0;
                    default: return c == 0;
                }
            });
        }
    }

    class Tql
    {
        public string Table;
        public HashSet<int> What; // null for *
        public List<Condition> Where = new List<Condition>();

        static readonly Regex Term = new Regex(@"\G\s*(\d+)\s*(>=|<=|=|>|<)\s*(?:'([^']*)'|\{([^}]*)\}|([^,'{}\s]+))\s*(,|$)");
        static readonly Regex SetValue = new Regex(@"\G\s*(?:'([^']*)'|([^,'\s]+))\s*(,|$)");

        /// <summary>
        /// The parsed item, or null when it is malformed.
        /// </summary>
        public static Tql Parse(string item)
        {
            string[] parts = item.Split(new[] { ';' }, 3);
            if (parts.Length != 3 || parts[0].Trim().Length == 0)
                return null;
            var q = new Tql { Table = parts[0].Trim() };
            string what = parts[1].Trim();
            if (what != "*")
            {
                q.What = new HashSet<int>();
                foreach (string s in what.Split(','))
                {
                    int fid;
                    if (!int.TryParse(s.Trim(), out fid))
                        return null;
                    q.What.Add(fid);
                }
            }
            string where = parts[2].Trim();
            for (int at = 0; at < where.Length; )
            {
                Match m = Term.Match(where, at);
                if (!m.Success || m.Length == 0)
                    return null;
                var c = new Condition { Fid = int.Parse(m.Groups[1].Value), Op = m.Groups[2].Value };
                if (m.Groups[4].Success)
                {
                    string set = m.Groups[4].Value.Trim();
                    for (int i = 0; i < set.Length; )
                    {
                        Match e = SetValue.Match(set, i);
                        if (!e.Success || e.Length == 0)
                            return null;
                        c.Values.Add(e.Groups[1].Success ? e.Groups[1].Value : e.Groups[2].Value);
                        i += e.Length;
                    }
                }
                else
                    c.Values.Add(m.Groups[3].Success ? m.Groups[3].Value : m.Groups[5].Value);
                q.Where.Add(c);
                at += m.Length;
            }
            return q;
        }

        /// <summary>
        /// Whether the row meets every condition. A condition on a field that no row of the table
        /// carries is a parameter of the query (a request id, a number of days ...) and is left out.
        /// </summary>
        public static bool Matches(Row row, Table table, IEnumerable<Condition> where)
        {
            foreach (Condition c in where)
            {
                IField f = row.Cast<IField>().FirstOrDefault(x => x.FieldInfo.ID == c.Fid);
                if (f == null ? table.Carries(c.Fid) : !c.Meets(f))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// The row with only the fields WHAT asks for.
        /// </summary>
        public Row Select(Row row)
        {
            if (What == null)
                return row;
            return new Row(row.Cast<Field>().Where(f => What.Contains(f.FieldInfo.ID)).ToArray());
        }
    }
}
