// Stand-in for the row-set coclass interfaces of the BridaTix MaHost COM server (see MaHost.cs) that the dashboard
// generator (008) casts CreateObject's result to: Library (the library table: dashboard and metric templates, their
// definition in Data as bytes), Users, GroupMembers and Config (settings by AppCode, TaskCode, KeyCode, SubKeyCode, the
// text in CharValue). They are row sets like the others (RowSet.cs serves them), plus the Config value calls and
// Library.GetDescription below. ExecuteSQL runs raw SQL on the server: this stand-in keeps tables, not a SQL engine,
// so it does not serve it.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace BridaTix
{
    public interface Library
    {
        void Clear();
        bool Select(int lMaxRowCount = 0);
        bool GetNext();
        void EndSelect();
        bool Insert();
        bool Update();
        bool Delete();
        void GetDescription(out object pDescription);
        int Item_Type { get; set; }
        string Item_Id { get; set; }
        string Name { get; set; }
        object Data { get; set; }
        int Size { get; set; }
        string Extension { get; set; }
        string Owner_Id { get; set; }
        int Private { get; set; }
        int Status { get; set; }
    }

    public interface Users : IUsers
    {
    }

    public interface GroupMembers : IGroupMembers
    {
    }

    public interface Config : IConfig
    {
        bool GetConfigValueStr(string sAppCode, string sTaskCode, string sKeyCode, string sSubKeyCode, out string pValue);
        bool SetConfigValueStr(string sAppCode, string sTaskCode, string sKeyCode, string sSubKeyCode, string sValue);
    }
}

namespace BridaTix.Server
{
    public partial class MaHost
    {
        public int ExecuteSQL(string sSQL, string sLoginStr)
        {
            CheckLogin(sLoginStr);
            throw new NotSupportedException("ExecuteSQL is not served by this stand-in: it keeps tables, not a SQL engine.");
        }
    }

    internal partial class RowSet
    {
        private static readonly string[] configKeys = { "AppCode", "TaskCode", "KeyCode", "SubKeyCode" };
        // The text of Get/SetDescription and Get/SetHeader is its own column, apart from a Description property.
        private const string TextColumn = "_Text";
        private static long lastAppId;

        /// <summary>The calls that are not plain row-set operations: Config values, text read and written through
        /// Get/Set methods (description, header; Set writes the current or just-inserted record), new appointment ids and the last event: 2007 after a Select that found nothing.</summary>
        private bool CallMore(string name, object[] args, out object result)
        {
            result = null;
            switch (name)
            {
                case "GetDescription":
                case "GetHeader":
                    object text;
                    values.TryGetValue(name.Substring(3) + TextColumn, out text);
                    args[0] = text ?? "";
                    result = Positioned;
                    return true;
                case "SetDescription":
                case "SetHeader":
                    // The text is kept with the current record at once: the one selected, else the one just inserted.
                    values[name.Substring(3) + TextColumn] = args[0];
                    Dictionary<string, object> record = Positioned ? selection[position] : inserted;
                    if (record != null)
                    {
                        record[name.Substring(3) + TextColumn] = args[0];
                    }
                    return true;
                case "CreateAppId":
                    // a new appointment id, numbered on from the last one this server gave
                    result = System.Threading.Interlocked.Increment(ref lastAppId).ToString("D10", System.Globalization.CultureInfo.InvariantCulture);
                    return true;
                case "GetLastEventCode":
                    result = lastEventCode;
                    return true;
                case "GetLastEventDesc":
                    result = lastEventCode == 0 ? "" : table.Name + ": event " + lastEventCode;
                    return true;
                case "GetConfigValueStr":
                    Dictionary<string, object> found = table.rows.Find(r => IsConfig(r, args));
                    object value = null;
                    found?.TryGetValue("CharValue", out value);
                    args[4] = value == null ? null : Convert.ToString(value);
                    result = found != null;
                    return true;
                case "SetConfigValueStr":
                    Dictionary<string, object> row = table.rows.Find(r => IsConfig(r, args));
                    if (row == null)
                    {
                        row = Table.NewRow();
                        for (int i = 0; i < configKeys.Length; i++)
                        {
                            row[configKeys[i]] = args[i];
                        }
                        table.Insert(row);
                    }
                    row["CharValue"] = args[4];
                    result = true;
                    return true;
            }
            return false;
        }

        private static bool IsConfig(Dictionary<string, object> row, object[] args)
        {
            for (int i = 0; i < configKeys.Length; i++)
            {
                if (Values.Compare(row.ContainsKey(configKeys[i]) ? row[configKeys[i]] : null, args[i]) != 0)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
