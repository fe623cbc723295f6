// Stand-in for the remote data web service (QuaneTec/Data.svc); not the real service. Evaluates a read's
// Criteria.SearchQuery against a stored record: {"field": {"$OP": value or [values]}}, nested objects for
// sub-records, "a/b" paths, and the logical groups {"$AND"|"$OR"|"$NAND"|"$NOR": [clauses]}.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace QuaneTecDataService
{
    public static class Criteria
    {
        public static bool Matches(JToken query, JObject rec)
        {
            if (query == null || query.Type == JTokenType.Null) return true;
            var q = query as JObject;
            if (q == null) throw new ServiceError(DataStore.QueryError, "Query: an object was expected: " + query);
            foreach (var p in q.Properties())
            {
                bool ok;
                switch (p.Name.ToUpperInvariant())
                {
                    case "$AND": ok = Group(p).All(c => Matches(c, rec)); break;
                    case "$OR": ok = Group(p).Any(c => Matches(c, rec)); break;
                    case "$NAND": ok = !Group(p).All(c => Matches(c, rec)); break;
                    case "$NOR": ok = !Group(p).Any(c => Matches(c, rec)); break;
                    default:
                        var values = Values(rec, p.Name);
                        var ops = p.Value as JObject;
                        if (ops != null && ops.Properties().Any(x => x.Name.StartsWith("$")))
                            ok = ops.Properties().Where(x => x.Name.StartsWith("$")).All(x => Test(p.Name, values, x.Name.ToUpperInvariant(), x.Value));
                        else
                            ok = values.OfType<JObject>().Any(sub => Matches(p.Value, sub));
                        break;
                }
                if (!ok) return false;
            }
            return true;
        }

        static IEnumerable<JToken> Group(JProperty p)
        {
            var a = p.Value as JArray;
            if (a == null) throw new ServiceError(DataStore.QueryError, "Query: " + p.Name + " takes an array of clauses.");
            return a;
        }

        /// <summary> The values at a field path; array fields give each of their items. </summary>
        static List<JToken> Values(JObject rec, string path)
        {
            IEnumerable<JToken> cur = new JToken[] { rec };
            foreach (var name in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
                cur = cur.OfType<JObject>().Select(o => DataStore.Get(o, name)).Where(v => v != null)
                         .SelectMany(v => v is JArray a ? (IEnumerable<JToken>)a : new[] { v });
            return cur.Where(v => v.Type != JTokenType.Null).ToList();
        }

        static bool Test(string field, List<JToken> values, string op, JToken operand)
        {
            var args = (operand is JArray a ? a.ToList() : new List<JToken> { operand })
                .Select(x => x is JObject o && DataStore.Get(o, "Value") != null ? DataStore.Get(o, "Value") : x).ToList();
            bool key = field.EndsWith("Key", StringComparison.OrdinalIgnoreCase);
            JToken first = args.FirstOrDefault();
            switch (op)
            {
                case "$EQ": return Equal(values, first, key);
                case "$NE": return !Equal(values, first, key);
                case "$IN": return args.Any(x => Equal(values, x, key));
                case "$NIN": return !args.Any(x => Equal(values, x, key));
                case "$LT": return values.Any(v => Compare(v, first) < 0);
                case "$LE": return values.Any(v => Compare(v, first) <= 0);
                case "$GT": return values.Any(v => Compare(v, first) > 0);
                case "$GE": return values.Any(v => Compare(v, first) >= 0);
                case "$RANGE": return args.Count == 2 && values.Any(v => Compare(v, args[0]) >= 0 && Compare(v, args[1]) <= 0);
                case "$NRANGE": return args.Count == 2 && !values.Any(v => Compare(v, args[0]) >= 0 && Compare(v, args[1]) <= 0);
                case "$LIKE": return values.Any(v => Like((string)v, (string)first));
                case "$NLIKE": return !values.Any(v => Like((string)v, (string)first));
                case "$TREE":
                    return values.Any(v => string.Equals((string)v, (string)first, StringComparison.OrdinalIgnoreCase)
                        || ((string)v).StartsWith((string)first + "/", StringComparison.OrdinalIgnoreCase));
                default: throw new ServiceError(DataStore.QueryError, "Query: unknown operator " + op + " on " + field);
            }
        }

        /// <summary> A missing field equals only null; keys compare exactly, other text without regard to case. </summary>
        static bool Equal(List<JToken> values, JToken x, bool key)
        {
            if (x == null || x.Type == JTokenType.Null) return values.Count == 0;
            return values.Any(v => IsNumber(v) && IsNumber(x) ? (double)v == (double)x
                : string.Equals(Text(v), Text(x), key ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase));
        }

        static int Compare(JToken v, JToken x)
        {
            if (x == null || x.Type == JTokenType.Null) throw new ServiceError(DataStore.QueryError, "Query: a value is needed for a comparison.");
            if (IsNumber(v) && IsNumber(x)) return ((double)v).CompareTo((double)x);
            DateTime dv, dx;
            if (DateTime.TryParse(Text(v), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out dv)
                && DateTime.TryParse(Text(x), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out dx))
                return dv.CompareTo(dx);
            return string.Compare(Text(v), Text(x), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary> SQL-style pattern: % any run of characters, _ any one character, without regard to case. </summary>
        static bool Like(string v, string pattern)
        {
            if (v == null || pattern == null) return v == pattern;
            var rx = "^" + string.Concat(pattern.Select(c => c == '%' ? ".*" : c == '_' ? "." : Regex.Escape(c.ToString()))) + "$";
            return Regex.IsMatch(v, rx, RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }

        static bool IsNumber(JToken t) { return t.Type == JTokenType.Integer || t.Type == JTokenType.Float; }

        static string Text(JToken t)
        {
            return t.Type == JTokenType.Boolean ? ((bool)t ? "true" : "false") : t.Type == JTokenType.Date ? ((DateTime)t).ToString("o") : (string)t;
        }
    }
}
