// Stand-in for the row-set objects of the BridaTix MaHost COM server (see MaHost.cs): one object serves any BridaTix
// interface, through a transparent proxy that turns each interface call into the row-set operation of that name.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text.RegularExpressions;

namespace BridaTix.Server
{
    internal partial class RowSet : RealProxy, IRemotingTypeInfo
    {
        private Table table;
        private readonly MaHost server;
        private bool bound; // the table is the one of the first BridaTix interface asked for
        private Dictionary<string, object> values = Table.NewRow();
        private Condition root;
        private Stack<Condition> groups;
        private readonly List<KeyValuePair<string, bool>> sortOrder = new List<KeyValuePair<string, bool>>();
        private List<Dictionary<string, object>> selection;
        private int position = -1;
        private const int NoRecordsFound = 2007;
        private int lastEventCode;
        private Dictionary<string, object> inserted; // the record the last Insert wrote, until Clear or Select

        public RowSet(MaHost server, Table table) : base(typeof(MarshalByRefObject))
        {
            this.server = server;
            this.table = table;
            Clear();
        }

        public string TypeName { get; set; }

        /// <summary>As a COM object answers QueryInterface: any interface may be asked for. The server knows one object
        /// under several names: its table is the one named after the first BridaTix interface asked for (ILetters:
        /// Letters), whatever name created it.</summary>
        public bool CanCastTo(Type fromType, object o)
        {
            if (!bound && fromType.IsInterface && fromType.Namespace == "BridaTix")
            {
                bound = true;
                string name = fromType.Name;
                table = server.Table(name.Length > 1 && name[0] == 'I' && char.IsUpper(name[1]) ? name.Substring(1) : name);
            }
            return fromType.IsInterface;
        }

        private bool Positioned
        {
            get { return selection != null && position >= 0 && position < selection.Count; }
        }

        public override IMessage Invoke(IMessage msg)
        {
            IMethodCallMessage call = (IMethodCallMessage)msg;
            try
            {
                object[] args = call.Args;
                object result = Call(call.MethodName, args, ((MethodInfo)call.MethodBase).ReturnType);
                return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
            }
            catch (Exception ex)
            {
                return new ReturnMessage(ex, call);
            }
        }

        private object Call(string name, object[] args, Type returnType)
        {
            lock (table.rows)
            {
                if (name.StartsWith("get_") && args.Length == 0)
                {
                    object value;
                    values.TryGetValue(name.Substring(4), out value);
                    return Values.ConvertTo(value, returnType);
                }
                if (name.StartsWith("set_") && args.Length == 1)
                {
                    string column = name.Substring(4);
                    values[column] = args[0];
                    // SkipBlobs is a setting of the cursor (leave the blob columns unread), no column to filter on.
                    if (!Positioned && !string.Equals(column, "SkipBlobs", StringComparison.OrdinalIgnoreCase))
                    {
                        // While no row is current, a value is also a filter: one more alternative inside a
                        // sub-filter, the one value of its column outside.
                        if (groups.Count == 1)
                        {
                            root.Items.RemoveAll(c => c.Column != null && c.Kind == "=" && string.Equals(c.Column, column, StringComparison.OrdinalIgnoreCase));
                        }
                        groups.Peek().Items.Add(new Condition { Column = column, Kind = "=", Low = args[0] });
                    }
                    return null;
                }
                switch (name)
                {
                    case "Clear":
                        Clear();
                        return null;
                    case "SubFilterStart":
                        Condition group = new Condition { And = (bool)args[0], Not = (bool)args[1] };
                        groups.Peek().Items.Add(group);
                        groups.Push(group);
                        return null;
                    case "SubFilterEnd":
                        if (groups.Count > 1)
                        {
                            groups.Pop();
                        }
                        return null;
                    case "SetRange":
                        groups.Peek().Items.Add(new Condition { Column = (string)args[0], Kind = "range", Low = args[1], High = args[2] });
                        return true;
                    case "SetMinValue":
                        groups.Peek().Items.Add(new Condition { Column = (string)args[0], Kind = (bool)args[2] ? ">=" : ">", Low = args[1] });
                        return true;
                    case "SetMaxValue":
                        groups.Peek().Items.Add(new Condition { Column = Convert.ToString(args[0]), Kind = (bool)args[2] ? "<=" : "<", Low = args[1] });
                        return returnType == typeof(bool) ? (object)true : null;
                    case "SetLikeValue":
                        groups.Peek().Items.Add(new Condition { Column = (string)args[0], Kind = "like", Low = args[1] });
                        return true;
                    // The older filter calls: BeginSelectFilter(AND?)/EndSelectFilter group as SubFilterStart/End do,
                    // SetFilterLike(column, pattern, not) and SetFilterRange(column, low, high, not) test one column.
                    case "BeginSelectFilter":
                        Condition filter = new Condition { And = args.Length == 0 || (bool)args[0] };
                        groups.Peek().Items.Add(filter);
                        groups.Push(filter);
                        return null;
                    case "EndSelectFilter":
                        if (groups.Count > 1)
                        {
                            groups.Pop();
                        }
                        return null;
                    case "SetFilterLike":
                    case "SetFilterRange":
                        Condition test = new Condition { Column = (string)args[0], Kind = name == "SetFilterLike" ? "like" : "range", Low = args[1], High = name == "SetFilterLike" ? null : args[2] };
                        groups.Peek().Items.Add((bool)args[name == "SetFilterLike" ? 2 : 3] ? new Condition { And = true, Not = true, Items = { test } } : test);
                        return null;
                    case "SetSortOrder":
                        foreach (string part in ((string)args[0]).Split(','))
                        {
                            string[] words = part.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                            if (words.Length > 0)
                            {
                                sortOrder.Add(new KeyValuePair<string, bool>(words[0], words.Length > 1 && words[1].Equals("DESC", StringComparison.OrdinalIgnoreCase)));
                            }
                        }
                        return true;
                    case "Select":
                        return Select(args.Length > 0 ? Convert.ToInt32(args[0]) : 0);
                    case "GetNext":
                        return Move(position + 1);
                    case "EndSelect":
                        selection = null;
                        position = -1;
                        return null;
                    case "Insert":
                        Dictionary<string, object> row = new Dictionary<string, object>(values, StringComparer.OrdinalIgnoreCase);
                        FillServerColumns(row);
                        table.Insert(row);
                        inserted = row;
                        values = new Dictionary<string, object>(row, StringComparer.OrdinalIgnoreCase);
                        return true;
                    case "Update":
                        if (!Positioned || !table.rows.Contains(selection[position]))
                        {
                            return false;
                        }
                        foreach (KeyValuePair<string, object> value in values)
                        {
                            selection[position][value.Key] = value.Value;
                        }
                        return true;
                    case "Delete":
                        return Positioned && table.rows.Remove(selection[position]);
                }
                object more;
                if (CallMore(name, args, out more) || CallModel(name, args, out more))
                {
                    return more;
                }
                throw new NotSupportedException(table.Name + "." + name + " is not served by this stand-in.");
            }
        }

        /// <summary>What the server fills in for a new row itself: a group keeps the id it was added with as its original
        /// id, which its key is made of; a UDF definition gets this machine's data machine id (1); an entry of the address book gets a client id when it has none, and its default
        /// address row (contact number 0).</summary>
        private void FillServerColumns(Dictionary<string, object> row)
        {
            if (table.Name == "SysGroups" && !row.ContainsKey("Original_Group_Id"))
            {
                row["Original_Group_Id"] = row.ContainsKey("Group_Id") ? row["Group_Id"] : null;
            }
            if (table.Name == "DetailDefs" && Values.Compare(row.ContainsKey("Data_Machine_Id") ? row["Data_Machine_Id"] : null, 0) == 0)
            {
                row["Data_Machine_Id"] = 1;
            }
            if (table.Name != "Account")
            {
                return;
            }
            object clientId;
            if (!row.TryGetValue("Client_Id", out clientId) || "".Equals(clientId ?? ""))
            {
                row["Client_Id"] = clientId = Guid.NewGuid().ToString("N").Substring(0, 20).ToUpperInvariant();
            }
            Table addresses = server.Table("Address");
            if (!addresses.rows.Any(a => Values.Compare(a.ContainsKey("Client_Id") ? a["Client_Id"] : null, clientId) == 0))
            {
                Dictionary<string, object> address = Table.NewRow();
                address["Client_Id"] = clientId;
                address["Contact_Number"] = 0;
                addresses.Insert(address);
            }
        }

        private void Clear()
        {
            values = Table.NewRow();
            root = new Condition { And = true };
            groups = new Stack<Condition>();
            groups.Push(root);
            sortOrder.Clear();
            inserted = null;
            selection = null;
            position = -1;
        }

        private bool Select(int maxRows)
        {
            IEnumerable<Dictionary<string, object>> found = table.rows.Where(root.Matches);
            IOrderedEnumerable<Dictionary<string, object>> sorted = null;
            foreach (KeyValuePair<string, bool> key in sortOrder)
            {
                string column = key.Key;
                Func<Dictionary<string, object>, object> read = r => { object v; r.TryGetValue(column, out v); return v; };
                sorted = sorted == null
                    ? (key.Value ? found.OrderByDescending(read, Values.Comparer) : found.OrderBy(read, Values.Comparer))
                    : (key.Value ? sorted.ThenByDescending(read, Values.Comparer) : sorted.ThenBy(read, Values.Comparer));
            }
            List<Dictionary<string, object>> rows = (sorted ?? found).ToList();
            inserted = null;
            selection = maxRows > 0 ? rows.Take(maxRows).ToList() : rows;
            lastEventCode = selection.Count == 0 ? NoRecordsFound : 0;
            return Move(0);
        }

        private bool Move(int to)
        {
            position = to;
            if (!Positioned)
            {
                // Past the last row the cursor holds no record: its fields read empty again.
                values = Table.NewRow();
                return false;
            }
            values = new Dictionary<string, object>(selection[position], StringComparer.OrdinalIgnoreCase);
            return true;
        }

        /// <summary>A filter: a column test, or a group of filters joined by AND or OR and maybe negated.</summary>
        private class Condition
        {
            public string Column;
            public string Kind;
            public object Low;
            public object High;
            public bool And;
            public bool Not;
            public readonly List<Condition> Items = new List<Condition>();

            public bool Matches(Dictionary<string, object> row)
            {
                bool result;
                if (Column == null)
                {
                    result = Items.Count == 0 || (And ? Items.All(c => c.Matches(row)) : Items.Any(c => c.Matches(row)));
                    return Not ? !result : result;
                }
                object value;
                row.TryGetValue(Column, out value);
                switch (Kind)
                {
                    case "=": return Values.Compare(value, Low) == 0;
                    case ">=": return Values.Compare(value, Low) >= 0;
                    case ">": return Values.Compare(value, Low) > 0;
                    case "<=": return Values.Compare(value, Low) <= 0;
                    case "<": return Values.Compare(value, Low) < 0;
                    case "range": return Values.Compare(value, Low) >= 0 && Values.Compare(value, High) <= 0;
                    default:
                        string pattern = "^" + Regex.Escape(Convert.ToString(Low, CultureInfo.InvariantCulture)).Replace("%", ".*").Replace("_", ".") + "$";
                        return Regex.IsMatch(Convert.ToString(value, CultureInfo.InvariantCulture) ?? "", pattern, RegexOptions.IgnoreCase);
                }
            }
        }
    }

    /// <summary>Column values as the database compares them: numbers by value, text without case, nothing as empty.</summary>
    internal static class Values
    {
        public static readonly IComparer<object> Comparer = Comparer<object>.Create(Compare);

        private static bool IsNumber(object value)
        {
            return value is int || value is long || value is short || value is byte || value is uint || value is ushort
                || value is double || value is float || value is decimal || value is bool;
        }

        public static int Compare(object a, object b)
        {
            if (IsNumber(a) || IsNumber(b))
            {
                double x, y;
                if (TryNumber(a, out x) && TryNumber(b, out y))
                {
                    return x.CompareTo(y);
                }
            }
            return string.Compare(Convert.ToString(a, CultureInfo.InvariantCulture) ?? "", Convert.ToString(b, CultureInfo.InvariantCulture) ?? "", StringComparison.OrdinalIgnoreCase);
        }

        private static bool TryNumber(object value, out double number)
        {
            if (value == null)
            {
                number = 0;
                return true;
            }
            if (IsNumber(value))
            {
                number = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                return true;
            }
            return double.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out number);
        }

        /// <summary>A stored value as the type a property returns; an unset one as empty text, no bytes or 0.</summary>
        public static object ConvertTo(object value, Type type)
        {
            if (type == typeof(void))
            {
                return null;
            }
            if (value == null)
            {
                return type == typeof(string) ? "" : type == typeof(byte[]) ? new byte[0] : type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (type.IsInstanceOfType(value) || type == typeof(object))
            {
                return value;
            }
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
