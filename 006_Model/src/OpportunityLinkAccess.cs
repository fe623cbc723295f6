/*
 * Maps a query's field names to the columns of one table and tells the query builder how each
 * column is typed, looking up every name, column and message in the string table by id.
 * ResolveColumnName and FormatValue both go through columnMap, OnBeforeBuild chooses which fields
 * a query must include, and CreateField turns a resolved column name into a typed column
 * descriptor. A second class creates a UDF definition access with a cache attached on first use
 * and disposes of it along with itself.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;

using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;

class OpportunityLinkAccess : UdfFieldQueryBase
{
    // Pairs of string table ids: field id, column name.
    private static readonly int[,] columnMap =
    {
        { 41054, 33732 },
        { 46814, 33748 },
        { 41070, 33451 },
        { 41077, 33440 },
        { 156756, 132804 },
        { 156764, 132812 },
        { 29200, 90798 },
        { 91896, 90798 },
        { 46210, 36249 },
        { 46228, 36259 },
        { 29187, 93184 },
        { 93354, 93184 },
        { 89471, 31964 },
        { 40980, 30899 },
        { 82374, 33579 },
        { 73250, 36240 },
        { 132956, 132816 },
        { 73174, 70609 },
        { 49737, 8472 },
        { 132967, 132827 },
        { 132982, 132842 },
        { 132986, 132862 },
        { 89354, 31943 },
        { 132879, 132739 },
        { 132883, 132759 },
        { 132889, 132765 },
        { 46830, 33363 },
        { 46094, 33485 },
        { 46192, 33707 },
        { 132897, 132773 },
        { 42967, 33308 },
        { 132912, 132788 },
        { 52229, 87391 },
        { 87405, 87391 },
    };

    // Fields added after the always-required one, in order.
    private static readonly int[] defaultFields =
    {
        41054, 46814, 41070, 41077, 156756, 156764, 29200, 46210, 46228, 29187,
        89471, 40980, 82374, 73250, 132956, 73174, 49737, 132967, 132982, 132986,
        89354, 132879, 132883, 132889, 46094, 46192, 132897, 42967, 132912, 52229
    };

    /// <summary>
    /// One list per SQL type and size. Each column id in columnMap appears in exactly one list, and
    /// CreateField checks the lists in the order declared here.
    /// </summary>
    private static readonly int[] decimalColumns = { 33748, 132812, 33732, 132804, 93184, 30899, 132862, 132739 };
    private static readonly int[] smallIntColumns = { 132773, 70609, 31964, 8472, 33308, 132759 };
    private static readonly int[] requiredIntColumns = { 33363 };
    private static readonly int[] intColumns = { 36259, 90798, 33440, 132827, 132842 };
    private static readonly int[] varChar4Columns = { 31943 };
    private static readonly int[] varChar12Columns = { 33451, 36249, 33485 };
    private static readonly int[] varChar22Columns = { 132788 };
    private static readonly int[] varChar254Columns = { 87391 };
    private static readonly int[] varChar256Columns = { 132765 };
    private static readonly int[] dateTimeColumns = { 33579, 33707, 36240, 132816 };

    public OpportunityLinkAccess(IAccessContext ctx, SqlCommand cmd,
                                 string schemaName = "AMGR_Opportunity_Link")
        : base(ctx, cmd, schemaName, StringTableLoader.GetString(132951))
    {
    }

    /// <summary>
    /// Lowercases the field name and returns the column of the first columnMap row whose field
    /// string matches. Several field ids share a column, so ids 29200 and 91896 both resolve to
    /// column id 90798. An unknown field gives null.
    /// </summary>
    protected override string ResolveColumnName(string fieldName)
    {
        string key = ModelHelpers.ToSysLower(fieldName);

        for (int i = 0; i < columnMap.GetLength(0); i++)
        {
            if (key == StringTableLoader.GetString(columnMap[i, 0]))
                return StringTableLoader.GetString(columnMap[i, 1]);
        }
        return null;
    }

    /// <summary>
    /// The field's code ID is the lookup name, so the result is the mapped column name, or null
    /// when the code has no mapping.
    /// </summary>
    protected override string FormatValue(MxFieldSchema field)
    {
        return ResolveColumnName(field.Code.ID);
    }

    /// <summary>
    /// The field with id 46830 is always required and is not in defaultFields, so it is never
    /// requested twice. With includeDefaults set, the thirty defaults follow in array order. Mapped
    /// ids 91896, 93354 and 87405 are not defaults, but their columns are already reached through
    /// other default ids.
    /// </summary>
    public override void OnBeforeBuild(bool includeDefaults = false)
    {
        RequireField(StringTableLoader.GetString(46830));

        if (!includeDefaults)
            return;

        foreach (int fieldId in defaultFields)
            RequireField(StringTableLoader.GetString(fieldId));
    }

    /// <summary>
    /// The first matching list sets the SQL type, nullability and length, and -1 is passed for
    /// every type without a size. For example, field 29200 resolves to column 90798, which is in
    /// intColumns and gives a nullable Int. Only column 33363 is created non-nullable, and a name
    /// in no list throws with that name in the message.
    /// </summary>
    protected override SecureRecordBase.DataColumn CreateField(string columnName, int ordinal)
    {
        if (IsOneOf(columnName, decimalColumns))
            return NewColumn(columnName, ordinal, SqlDbType.Decimal, true, -1);

        if (IsOneOf(columnName, smallIntColumns))
            return NewColumn(columnName, ordinal, SqlDbType.SmallInt, true, -1);

        if (IsOneOf(columnName, requiredIntColumns))
            return NewColumn(columnName, ordinal, SqlDbType.Int, false, -1);

        if (IsOneOf(columnName, intColumns))
            return NewColumn(columnName, ordinal, SqlDbType.Int, true, -1);

        if (IsOneOf(columnName, varChar4Columns))
            return NewColumn(columnName, ordinal, SqlDbType.VarChar, true, 4);

        if (IsOneOf(columnName, varChar12Columns))
            return NewColumn(columnName, ordinal, SqlDbType.VarChar, true, 12);

        if (IsOneOf(columnName, varChar22Columns))
            return NewColumn(columnName, ordinal, SqlDbType.VarChar, true, 22);

        if (IsOneOf(columnName, varChar254Columns))
            return NewColumn(columnName, ordinal, SqlDbType.VarChar, true, 254);

        if (IsOneOf(columnName, varChar256Columns))
            return NewColumn(columnName, ordinal, SqlDbType.VarChar, true, 256);

        if (IsOneOf(columnName, dateTimeColumns))
            return NewColumn(columnName, ordinal, SqlDbType.DateTime, true, -1);

        throw new NotImplementedException(string.Format(StringTableLoader.GetString(43183), columnName));
    }

    protected override void AppendFieldClause(StringBuilder sb, FieldClause clause)
    {
        base.AppendFieldClause(sb, clause);
    }

    /// <summary>
    /// Uses exact string equality, with no lowercasing as in ResolveColumnName, and resolves each
    /// id through the string table on every call.
    /// </summary>
    private static bool IsOneOf(string value, int[] stringIds)
    {
        foreach (int id in stringIds)
        {
            if (value == StringTableLoader.GetString(id))
                return true;
        }
        return false;
    }

    private SecureRecordBase.DataColumn NewColumn(string columnName, int ordinal, SqlDbType type, bool nullable, int length)
    {
        return new SecureRecordBase.DataColumn(ClauseContext, columnName, ordinal, type, nullable, length);
    }
}

class UdfDefinitionProvider : AccessBase
{
    /// <summary>
    /// Both stay null until udfSearcher is first read, and are then created together.
    /// </summary>
    protected UdfDefinitionCache<UdfDefinitionRecord> udfCache;
    protected IUdfDefinitionAccess udfAccess;

    public UdfDefinitionProvider(IAccessContext c) : base(c)
    {
    }

    /// <summary>
    /// Reading udfSearcher creates the access on first use, so the pre-read fills the cache
    /// attached to it.
    /// </summary>
    public int PreReadUdfDefinitions(IEnumerable<int> ids)
    {
        return udfSearcher.PreReadItemsByIds(ids);
    }

    protected IUdfDefinitionAccess udfSearcher
    {
        get
        {
            // A fresh cache is attached through UseCache before the access is handed out, so every
            // later lookup through it shares that cache.
            if (udfAccess == null)
            {
                udfAccess = Context.CreateAccess<IUdfDefinitionAccess>(null, StringTableLoader.GetString(6200));
                udfCache = new UdfDefinitionCache<UdfDefinitionRecord>();
                udfAccess.UseCache(udfCache);
            }
            return udfAccess;
        }
    }

    /// <summary>
    /// The access is released only on explicit disposal. The field is then cleared so that a second
    /// Dispose skips it, and the cache object is left as is.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (udfAccess != null)
            {
                udfAccess.Dispose();
                udfAccess = null;
            }
        }

        base.Dispose(disposing);
    }
}
