/*
 * Lists add-ons by reading an XML file from a directory named by environment variables, keeping
 * only entries whose visibility is NORMAL. Read stores the schema and scope, fills the Objects
 * list and records progress in LastErrorCode. Enumeration then walks that list, so Read must run
 * first.
 */
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Linq;
using System.Data.SqlClient;
using System.IO;

internal class AddOnDetailSearcher : AddOnDetailAccessBase, IAddOnDetailSearcher
{
    public ErrorCode LastErrorCode { get; protected set; }
    internal AddOnDetailSearcher(IAccessContext c, System.Action<IAddOnDetailSearcher> d = null) : base(c)
    {
        if (d != null)
            d(this);

        // Assigned after the optional setup callback has run; Read later replaces it.
        LastErrorCode = ErrorCode.Unknown2;
    }

    public bool Read(AddOnDetailSchema schema, IScope scope, Valraria.Model.Query.Clause q, int top = 0)
    {
        return Read(schema, scope, q, new ReadOption {Top = top });
    }

    public bool Read(AddOnDetailSchema schema, IScope scope, Valraria.Model.Query.Clause q, ReadOption options)
    {
        // Unknown1 stays in place if loading throws, for example when the XML file is missing. Ok
        // is written only after the list is built, and the result is true only when at least one
        // visible add-on was found.
        LastErrorCode = ErrorCode.Unknown1;
        Schema = schema;
        this.Scope = scope;
        Objects = LoadObjectsFromXml(schema, scope, q, options);
        LastErrorCode = ErrorCode.Ok;
        return Objects.Count > 0;
    }

    public System.Collections.Generic.IEnumerator<IAddOnDetailObject> GetEnumerator()
    {
        // Objects is null until Read has run, so enumerating earlier throws.
        return Objects.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return this.GetEnumerator();
    }

    protected SqlDataReader Reader;

    protected List<IAddOnDetailObject> Objects;

    protected List<IAddOnDetailObject> QueryObjects(AddOnDetailSchema schema, IScope scope, Valraria.Model.Query.Clause q, ReadOption options)
    {

        var result = new List<IAddOnDetailObject>();

        using (var db = DatabaseConnection.OpenConnection(DatabaseConnection.SelectConnectionString(Context)))
        {
            using (var comm = db.Connection.CreateCommand())
            {
                #region Command
                string[] restricted_list = null;
                MxKey.TryDecodeTokens(out restricted_list, Context.AddressBookKey);

                // Closing brackets in the database name are doubled so the name stays inside the
                // bracket quoting, and a null name becomes empty.
                comm.CommandText = string.Format(@"SELECT PlugInUID, FriendlyName FROM [{0}].[mdb.CIMPlugInRegistry] WHERE [UID] <> 255 AND [Authentication] = 0", (DatabaseConnection.ExtractDatabaseName(Context.AddressBookKey) ?? "").Replace("]", "]]"));

                using (var reader = comm.ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            result.Add(CreateDetailObject(SecureRecordBase.DataColumn.ToStringOrDefault(reader[1], null), SecureRecordBase.DataColumn.ToStringOrDefault(reader[4], null), SecureRecordBase.DataColumn.ToStringOrDefault(reader[5], null)));
                        }
                    }
                }
                #endregion
            }
        }
        return result;
    }

    protected List<IAddOnDetailObject> LoadObjectsFromXml(AddOnDetailSchema schema, IScope scope, Valraria.Model.Query.Clause q, ReadOption options)
    {
        string dir;
        // A 64-bit process, or one where the environment variable named by a string-table entry is
        // set, takes the directory from one variable. Other processes take it from another. All
        // three variable names come from the string table.
        if (System.IntPtr.Size == 8 || !string.IsNullOrEmpty(System.Environment.GetEnvironmentVariable(StringTableLoader.GetString(87577))))
            dir = System.Environment.GetEnvironmentVariable(StringTableLoader.GetString(87600));
        else
            dir = System.Environment.GetEnvironmentVariable(StringTableLoader.GetString(87490));

        XDocument doc;
        // FileMode.Open throws if the file does not exist, and the stream is closed once the
        // document has loaded.
        using (var stream = new FileStream(dir + @"\Valraria Software\altaddons.xml", FileMode.Open, FileAccess.Read))
            doc = XDocument.Load(stream);
        // Missing VISIBILITY, DESCRIP or LOADPATH elements cast to null, and a null LOADPATH gives
        // an uninstalled object with no name. For example, an ADDON with VISIBILITY NORMAL,
        // DESCRIP X and LOADPATH Y becomes an installed object named X with signature Y.
        return doc.Descendants("ADDON").Where(c => Valraria.Model.ModelHelpers.SysString.Equals((string)c.Element("VISIBILITY"), "NORMAL"))
                                       .Select(c => CreateDetailObject(null, (string)c.Element("DESCRIP"), (string)c.Element("LOADPATH")))
                                       .ToList<IAddOnDetailObject>();
    }

    protected override void Dispose(bool disposing)
    {
        // The reader is released only on explicit disposal, before the base class cleans up.
        if (disposing && Reader != null)
            Reader.Dispose();

        base.Dispose(disposing);
    }
}
