/*
 * Runs a filtered select for calendar legends and streams the rows as legend objects. Read builds
 * the query from the schema, scope and clause through a FieldBinder. It keeps the resulting
 * reader, bindings, schema and scope in fields, and the enumerator then uses that shared state row
 * by row. For each row, user and location entries are enriched from separate lookups, and entries
 * with no match are removed. Read must run before enumeration, and the open reader is held until
 * the next Read or Dispose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlClient;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using Valraria.Model.Security;

internal class CalendarLegendSearcher : AccessBase, ICalendarLegendSearcher, ISearcher<ICalendarLegendObject>, IAccess, IDisposable, IEnumerable<ICalendarLegendObject>, IEnumerable
{
    /// <summary>
    /// Holds Unknown2 after construction and Unknown while a Read is in progress or after one that
    /// threw. It holds Ok after a Read whose command executed.
    /// </summary>
    private ErrorCode lastError;

    protected SqlDataReader reader;

    protected List<SecureRecordBase.ColumnBinding> fieldBindings;

    protected CalendarLegendSchema schema;

    protected IScope scope;

    public ErrorCode LastErrorCode
    {
        get { return lastError; }
        protected set { lastError = value; }
    }

    public CalendarLegendSearcher(IAccessContext context, Action<ICalendarLegendSearcher> callback = null)
        : base(context)
    {
        // The callback runs before Unknown2 is assigned to LastErrorCode.
        if (callback != null)
            callback(this);

        LastErrorCode = ErrorCode.Unknown2;
    }

    public bool Read(CalendarLegendSchema schema, IScope scope, Clause q, ReadOption options)
    {
        LastErrorCode = ErrorCode.Unknown;

        using (SqlCommand cmd = Connection.CreateCommand())
        {
            String cmdWhere;
            StringBuilder sb = new StringBuilder(1024);

            FieldBinder read = new FieldBinder(Context, cmd, StringTableLoader.GetString(61028));
            read.SearchMode = true;

            // The bindings are kept in a field because the enumerator needs them to map reader
            // columns onto each object's properties.
            fieldBindings = read.BuildMultiValueProperties(schema, scope);

            cmdWhere = read.ToSql(q);

            read.AppendSelect(sb);
            read.AppendTableHeader(sb);
            read.AppendBlock2(sb, cmdWhere);

            cmd.CommandText = sb.ToString();

            if (reader != null)
                reader.Dispose();
            // The reader outlives this using block. Only the next Read or Dispose releases it, so the
            // searcher must be disposed even when its results are not enumerated.
            reader = cmd.ExecuteReader();
        }

        this.schema = schema;

        this.scope = scope;

        LastErrorCode = ErrorCode.Ok;

        // True only when the filter matched at least one row; the reader stays open either way.
        return reader.HasRows;
    }

    public IEnumerator<ICalendarLegendObject> GetEnumerator()
    {
        // The enumerator is lazy and the reader forward-only, so a second enumeration continues
        // from where the first stopped rather than starting over.
        while (reader.Read())
        {
            ICalendarLegendObject view = schema.CreateObject<CalendarLegendObject>();

            foreach (SecureRecordBase.ColumnBinding field in fieldBindings)
            {
                field.ReadInto(GetReaderValue, view[field.ID]);
            }
            // These lookups run once for every row that has the property, and each one issues its
            // own query.
            if (view.HasProperty(StringTableLoader.GetString(30096)))
                LoadUsers(((IMultiValue)view).Property<CalendarLegendUserEnumField>(StringTableLoader.GetString(30096)));
            if (view.HasProperty(StringTableLoader.GetString(30110)))
                LoadLocations(((IMultiValue)view).Property<CalendarLegendLocationEnumField>(StringTableLoader.GetString(30110)));

            yield return view;
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    #region ISecuredAccess Members

    public void SetSecurity(ISecContext ctx)
    {
    }

    #endregion

    internal void LoadUsers(CalendarLegendUserEnumField calUsers)
    {
        // Every activity visibility record is loaded once into a map keyed by Uid; when Uids
        // repeat, the first record wins.
        IScope actScope = new Scope(new string[] { StringTableLoader.GetString(16879), StringTableLoader.GetString(28185), StringTableLoader.GetString(66079), StringTableLoader.GetString(66109), StringTableLoader.GetString(66013) });
        ActivityVisibilitySchema actSchema = new ActivityVisibilitySchema(Context, new FieldCode(StringTableLoader.GetString(6508)));
        Dictionary<string, IActivityVisibilityObject> dicActivityVisiValues = new Dictionary<string, IActivityVisibilityObject>();

        using (IActivityVisibilitySearcher actSearch = Context.CreateAccess<IActivityVisibilitySearcher>(null, StringTableLoader.GetString(66045)))
        {
            // If the lookup returns no rows, the map stays empty and every user entry is removed
            // below.
            if (actSearch.Read(actSchema, actScope, null, null))
            {
                foreach (IActivityVisibilityObject actObj in actSearch)
                {
                    if (!dicActivityVisiValues.ContainsKey(actObj.Key.Uid))
                        dicActivityVisiValues.Add(actObj.Key.Uid, actObj);
                }
            }
        }

        List<CalendarLegendUser> newCalUser = new List<CalendarLegendUser>();
        foreach (CalendarLegendUser calUser in calUsers)
        {
            var usrKey = calUser.Property<UserKey>(StringTableLoader.GetString(16533));
            // Users with no visibility record are dropped. Matched users get the record's string
            // value and a copy of its security status field.
            if (dicActivityVisiValues.ContainsKey(usrKey.Uid))
            {
                var visiObj = dicActivityVisiValues[usrKey.Uid];
                calUser.Property<StringValue>(StringTableLoader.GetString(30422)).Value = ((IMultiValue)visiObj).Property<IStringValue>(StringTableLoader.GetString(30422)).Value;
                ((IMultiValue)visiObj).Property<SecStatus2LvlField>(StringTableLoader.GetString(28262)).CopyTo(calUser.Property<SecStatus2LvlField>(StringTableLoader.GetString(32052)));
                newCalUser.Add(calUser);
            }
        }
        // Kept entries are gathered in a separate list and swapped in after the loop, so the field
        // is not changed while it is being enumerated.
        calUsers.Clear();
        calUsers.AddRange(newCalUser);
    }

    internal void LoadLocations(CalendarLegendLocationEnumField calLocations)
    {
        Dictionary<string, string> dicActivityLocations = new Dictionary<string, string>();

        // Location names come from another database, whose connection string is built from the
        // context's login string and address book key. The connection is closed when the block
        // ends.
        using (DatabaseConnection locationDb = DatabaseConnection.OpenConnection(DatabaseConnection.BuildConnectionString(Context.LoginString, Context.AddressBookKey, null)))
        {
            using (SqlCommand cmd = locationDb.Connection.CreateCommand())
            {
                cmd.CommandText = string.Format(StringTableLoader.GetString(65960), 2);
                using (SqlDataReader drResults = cmd.ExecuteReader())
                {
                    if (drResults.HasRows)
                    {
                        while (drResults.Read())
                        {
                            // Column 0 is taken as the Uid and column 1 as the name. Rows where
                            // either is null or empty are skipped, and for repeated Uids the first
                            // name is kept.
                            string Uid = SecureRecordBase.DataColumn.ToStringOrDefault(drResults[0], null);
                            string Name = SecureRecordBase.DataColumn.ToStringOrDefault(drResults[1], null);

                            if (!string.IsNullOrEmpty(Uid) && !string.IsNullOrEmpty(Name) && !dicActivityLocations.ContainsKey(Uid))
                                dicActivityLocations.Add(Uid, Name);
                        }
                    }
                }
            }
        }

        List<CalendarLegendLocation> newCalLoc = new List<CalendarLegendLocation>();
        foreach (CalendarLegendLocation calLoc in calLocations)
        {
            var usrKey = calLoc.Property<LocationKey>(StringTableLoader.GetString(16533));
            // Locations whose Uid has no name in the map are dropped; kept ones get the name
            // written into their string property.
            if (dicActivityLocations.ContainsKey(usrKey.Uid))
            {
                var visiObj = dicActivityLocations[usrKey.Uid];
                calLoc.Property<StringValue>(StringTableLoader.GetString(30422)).Value = visiObj;
                newCalLoc.Add(calLoc);
            }
        }
        calLocations.Clear();
        calLocations.AddRange(newCalLoc);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Releases the reader left open by the last Read.
            if (reader != null)
                reader.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Passed to the bindings as the fetch function; it reads the current row of the shared reader
    /// by ordinal.
    /// </summary>
    private object GetReaderValue(int ordinal)
    {
        return reader[ordinal];
    }
}
