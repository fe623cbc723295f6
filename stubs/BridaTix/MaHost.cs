// Stand-in for the BridaTix MaHost COM server, a native server in front of SQL Server that can't be had here.
// It keeps each object's table in memory, per host instance. CreateObject(name, login) opens, for a login that was
// added with AddLogin, the table named after the first BridaTix interface the caller casts the object to (the code
// names one object in several ways: "Letters", "MxLetterDocRW" ... cast to ILetters all open Letters); an object never
// cast opens the table named by the part of its name after its last dot. The object answers to whatever BridaTix
// interface the caller casts it to, and works as the server's row sets do: Clear, then property sets filter
// (SubFilterStart/End group them, SetRange, SetMinValue and SetLikeValue add bounds), Select/GetNext walk the matching
// rows, and Insert/Update/Delete write the current values.
// It is not a COM object: Marshal.IsComObject is false for what it hands out.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;

namespace BridaTix.Server
{
    public partial class MaHost : BridaTix.IMaHost
    {
        private readonly Dictionary<string, Table> tables = new Dictionary<string, Table>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, string[]> logins = new Dictionary<string, string[]>();

        /// <summary>Columns the server numbers itself on Insert when they are left at 0, by table.</summary>
        private static readonly Dictionary<string, string> identities = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "Favorites", "Type_Id" },
            { "WinFavorites", "Type_Id" },
            { "Library", "Item_Id" },
            { "Letters", "Record_Id" },
            { "Notes", "Sequence_Number" },
            { "DetailDefs", "Sequence_Number" },
        };

        /// <summary>Objects the server keeps in another object's table: the UDF definitions and items of UDFDefsTbl are DetailDefs.</summary>
        private static readonly Dictionary<string, string> sameTables = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "UDFDefsTbl", "DetailDefs" },
        };

        /// <summary>Registers a login string and the user, database and server it connects as.</summary>
        public void AddLogin(string loginString, string userId, string database, string server)
        {
            logins[loginString] = new[] { userId, database, server };
        }

        /// <summary>The table behind an object name, created empty on first use.</summary>
        public Table Table(string objectName)
        {
            string name = objectName.Substring(objectName.LastIndexOf('.') + 1), same;
            if (sameTables.TryGetValue(name, out same))
            {
                name = same;
            }
            lock (tables)
            {
                Table table;
                if (!tables.TryGetValue(name, out table))
                {
                    string identity;
                    identities.TryGetValue(name, out identity);
                    table = new Table(name, identity);
                    tables.Add(name, table);
                }
                return table;
            }
        }

        public object CreateObject(string sObjName, string sLoginStr)
        {
            if (sObjName == null || sLoginStr == null || !logins.ContainsKey(sLoginStr))
            {
                throw new COMException("Not logged in: " + sLoginStr, unchecked((int)0x80070005));
            }
            return new RowSet(this, Table(sObjName)).GetTransparentProxy();
        }

        private bool Connection(string sLoginStr, int part, out object value)
        {
            string[] login;
            value = sLoginStr != null && logins.TryGetValue(sLoginStr, out login) ? login[part] : null;
            return value != null;
        }

        public bool GetConnectionUserId(string sLoginStr, out object pUserId)
        {
            return Connection(sLoginStr, 0, out pUserId);
        }

        public bool GetConnectionDatabase(string sLoginStr, out object pDatabase)
        {
            return Connection(sLoginStr, 1, out pDatabase);
        }

        public bool GetConnectionDbServer(string sLoginStr, out object pDbServer)
        {
            return Connection(sLoginStr, 2, out pDbServer);
        }

        // Members that Valraria.Data calls; this stand-in does not serve them yet.
        public bool CheckFulltextIndexSupport(string p0, string szFieldList)
        {
            throw new NotSupportedException("CheckFulltextIndexSupport is not served by this stand-in.");
        }

        public bool DBLoginCheck(string p0, string p1, string sNewPassword, out object pvtReason)
        {
            throw new NotSupportedException("DBLoginCheck is not served by this stand-in.");
        }

        public void GetDatabaseEntitySize(string p0, string p1, out int nSize)
        {
            throw new NotSupportedException("GetDatabaseEntitySize is not served by this stand-in.");
        }

        public void RefreshConnection(string p0)
        {
            throw new NotSupportedException("RefreshConnection is not served by this stand-in.");
        }
    }

    /// <summary>One table of the server: rows of column values, column names compared without case.</summary>
    public class Table
    {
        internal readonly List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
        private int lastIdentity;

        internal Table(string name, string identity)
        {
            Name = name;
            Identity = identity;
        }

        public string Name { get; private set; }

        /// <summary>The column Insert numbers when it is 0, empty or unset; null when the table has none.</summary>
        public string Identity { get; private set; }

        public IList<Dictionary<string, object>> Rows
        {
            get { lock (rows) { return rows.ConvertAll(r => new Dictionary<string, object>(r, StringComparer.OrdinalIgnoreCase)); } }
        }

        /// <summary>Adds a row from the public properties of an object, e.g. new { Client_Id = "A1", Contact_Number = 0 }.</summary>
        public void Add(object values)
        {
            Dictionary<string, object> row = NewRow();
            foreach (PropertyInfo property in values.GetType().GetProperties())
            {
                row[property.Name] = property.GetValue(values, null);
            }
            Insert(row);
        }

        internal static Dictionary<string, object> NewRow()
        {
            return new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        }

        internal void Insert(Dictionary<string, object> row)
        {
            lock (rows)
            {
                if (Identity != null)
                {
                    object id;
                    if (!row.TryGetValue(Identity, out id) || "".Equals(id) || Values.Compare(id, 0) == 0)
                    {
                        row[Identity] = ++lastIdentity;
                    }
                    else
                    {
                        lastIdentity = Math.Max(lastIdentity, Convert.ToInt32(id));
                    }
                }
                rows.Add(row);
            }
        }
    }
}
