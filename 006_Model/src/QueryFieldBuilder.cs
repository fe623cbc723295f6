/*
 * Builds SQL filter, sort and column bindings for a custom view table on top of UdfFieldQueryBase,
 * with every field code and column name fetched from StringTableLoader by numeric id. Incoming
 * codes are turned into column names and value expressions through the static id tables, and
 * CreateField then gives each column name its SQL type, flag and length. ToSqlWithOption appends
 * an owner condition for the current user unless the context is ImGod. The composite code 16879 is
 * spread over columns 128201 and 128211 for both sorting and column specs. OnBeforeBuild registers
 * column 33363 on every call, and the ExtendedFieldIds columns too when isDbAutoGen is true.
 */
using Valraria.Model;
using Valraria.Model.Query;
using Valraria.Model.Security;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

/// <summary>
/// Provides Field Schema for the Custom View Tables
/// </summary>
internal class QueryFieldBuilder : UdfFieldQueryBase
{
    /// <summary>
    /// Each row pairs the string id of a lower-cased field code (column 0) with the string id of
    /// the column name that ResolveColumnName returns (column 1). Rows are scanned top to bottom
    /// and the first match wins. Several codes share one target: for example both 128409 and 46884
    /// resolve to column 128201.
    /// </summary>
    private static readonly int[,] ColumnNameMap =
    {
        { 46830, 33363 }, { 41054, 33732 }, { 46814, 33748 }, { 128402, 128506 },
        { 128409, 128201 }, { 46884, 128201 }, { 46883, 128211 }, { 128419, 128211 },
        { 17855, 17891 }, { 52229, 18395 }, { 128433, 8277 }, { 128447, 8275 },
        { 128325, 8281 }, { 128323, 8295 }, { 128329, 8301 }, { 128337, 8309 },
        { 128345, 8317 }, { 128353, 8197 }, { 128361, 8205 }, { 128369, 8213 },
        { 128377, 8221 }, { 128257, 8229 }, { 128265, 10235 }, { 128279, 10123 },
        { 128285, 10139 }, { 128283, 10155 }, { 128289, 8246 }, { 128299, 10177 },
        { 128317, 10204 }, { 128199, 10223 }, { 46097, 43934 }, { 49812, 43934 },
        { 46756, 36174 }, { 46305, 34389 }, { 46314, 34398 }, { 46192, 33707 },
        { 46094, 33485 }, { 46725, 33634 }, { 72709, 70255 }, { 44003, 43960 },
        { 44029, 43850 }
    };

    /// <summary>
    /// Each row pairs the string id compared exactly with a schema's Code (column 0) with the
    /// string id that FormatValue returns for it (column 1). Codes that are not listed here fall
    /// through to the base formatting.
    /// </summary>
    private static readonly int[,] FieldValueMap =
    {
        { 8263, 128506 }, { 17705, 33485 }, { 17713, 33707 }, { 17606, 70255 },
        { 17609, 33634 }, { 8237, 8246 }, { 8248, 10177 }, { 10187, 10204 },
        { 10214, 10223 }, { 10225, 10235 }, { 10113, 10123 }, { 10129, 10139 },
        { 10145, 10155 }
    };

    /// <summary>
    /// String ids of the column names that OnBeforeBuild registers, in this order, when isDbAutoGen
    /// is true.
    /// </summary>
    private static readonly int[] ExtendedFieldIds =
    {
        33732, 33748, 128506, 128201, 128211, 17891, 18395, 8277, 8275, 8281, 8295,
        8301, 8309, 8317, 8197, 8205, 8213, 8221, 8229, 10235, 10123, 10139, 10155,
        8246, 10177, 10204, 10223, 53088, 36174, 34389, 34398, 33707, 33485, 33634, 70255
    };

    #region Section: Query
    /// <summary>
    /// Collects at most two conditions, the translated clause and the owner condition, and joins
    /// them with separator 34658. For example, a null clause with ImGod set leaves the list empty,
    /// so the method returns "".
    /// </summary>
    public override string ToSqlWithOption(Clause clause, Valraria.Model.Access.ReadOption option)
    {
        var stepsRequiringGui = new List<string>();
        if (clause != null)
        {
            stepsRequiringGui.Add(ToSql(clause));
        }

        // Without this step a non-privileged context would get no condition tied to
        // Context.CurrentUserId.
        if (!Context.ImGod)
            stepsRequiringGui.Add(FormatOwnerCondition(Context.CurrentUserId));

        if(stepsRequiringGui.Count == 0)
            return "";

        return SqlClauseBuilder.JoinNonEmpty(StringTableLoader.GetString(34658), stepsRequiringGui);
    }

    /// <summary>
    /// Fills format 115213 with the table alias or name and the user id. Single quotes are doubled
    /// so the id stays inside a SQL literal, so a'b becomes a''b. A null userId is passed to
    /// string.Format as null, which formats as empty text.
    /// </summary>
    internal string FormatOwnerCondition(string userId) => string.Format(StringTableLoader.GetString(115213),
        ClauseContext.AliasOrName, userId?.Replace("'", "''"));

    /// <summary>
    /// Code 16879 has no column of its own, so it sorts by 128201 and then 128211. Both terms use
    /// the same direction and are joined by separator 30457. Every other field goes to base.
    /// </summary>
    internal override string BuildSortExpression(MxFieldSchema sortableFieldSchema, Valraria.Model.Access.ReadOption.FieldSortOrder order)
    {
        if (sortableFieldSchema.Code.Equals(StringTableLoader.GetString(16879)))
        {
            return FormatOrderTerm(FindOrAddField(StringTableLoader.GetString(128201)), order.Direction) + StringTableLoader.GetString(30457)
                + FormatOrderTerm(FindOrAddField(StringTableLoader.GetString(128211)), order.Direction);
        }
        return base.BuildSortExpression(sortableFieldSchema, order);
    }
    #endregion

    #region Section: Schema
    /// <summary>
    /// Dispatches on the field code and casts the schema to the type each binding expects, so a
    /// schema of another type throws InvalidCastException. A null result from base becomes a
    /// NotImplementedException naming the code, so callers never receive null.
    /// </summary>
    internal override SecureRecordBase.ColumnBinding ResolveFieldType(MxFieldSchema fieldSchema, IScope activeScope)
    {
        SecureRecordBase.ColumnBinding selectExpression;

        if (fieldSchema.Code.Equals(StringTableLoader.GetString(16879)))
        {
            // Binds code 16879 as a CustomKey range built from the two string ids passed here.
            selectExpression = BuildEntityKeyRange<CustomKey>((KeySchema)fieldSchema, StringTableLoader.GetString(128482), StringTableLoader.GetString(128500));
        }
        else if (fieldSchema.Code.Equals(StringTableLoader.GetString(16462)))
        {
            selectExpression = CreateStringDescriptor((StringSchema)fieldSchema);
        }
        else if (fieldSchema.Code.Equals(StringTableLoader.GetString(29978)))
        {
            selectExpression = CreateSecAccessDescriptor((SecAccess2LvlSchema)fieldSchema);
        }
        else if (fieldSchema.Code.Equals(StringTableLoader.GetString(32052)))
        {
            selectExpression = CreateSecStatusDescriptor((SecStatus2LvlApplSchema)fieldSchema, activeScope);
        }
        else
        {
            selectExpression = base.ResolveFieldType(fieldSchema, activeScope);
        }

        if (selectExpression == null)
            throw new NotImplementedException(string.Format(StringTableLoader.GetString(91100),
                fieldSchema.Code));
        return selectExpression;
    }

    /// <summary>
    /// Binds column 17855, registered through GetOrAddField, and sets an empty string as the
    /// default value.
    /// </summary>
    internal SqlClauseBuilder.StringAccessor CreateStringDescriptor(StringSchema fieldSchema)
    {
        return new SqlClauseBuilder.StringAccessor(StringTableLoader.GetString(16462), GetOrAddField(StringTableLoader.GetString(17855), true))
        {
            DefaultValue = string.Empty
        };
    }

    /// <summary>
    /// Uses columns 36174, 43934, 34398 and 34389 in that order. CreateSecStatusDescriptor assigns
    /// the same four columns to FullAccessValue, FullAccessFlag, ReadAccessValue and
    /// ReadAccessFlag.
    /// </summary>
    internal SecureRecordBase.ColumnAccessBinding CreateSecAccessDescriptor(SecAccess2LvlSchema fieldSchema)
    {
        return new SecureRecordBase.ColumnAccessBinding(fieldSchema.Code.ID, GetOrAddField(StringTableLoader.GetString(36174), true),
            GetOrAddField(StringTableLoader.GetString(43934), true), GetOrAddField(StringTableLoader.GetString(34398), true),
            GetOrAddField(StringTableLoader.GetString(34389), true));
    }

    /// <summary>
    /// Wraps Context.Security in a new CustomSecHandler and sets the four access columns used by
    /// CreateSecAccessDescriptor. It also adds column 128506 as ApplicationIdColumn.
    /// </summary>
    internal SecureRecordBase.SecStatus2LvlApplBinding CreateSecStatusDescriptor(SecStatus2LvlApplSchema fieldSchema, IScope scope)
    {
        return new SecureRecordBase.SecStatus2LvlApplBinding(new Valraria.Model.Security.CustomSecHandler(Context.Security), fieldSchema, scope)
        {
            FullAccessValue = GetOrAddField(StringTableLoader.GetString(36174), true),
            FullAccessFlag = GetOrAddField(StringTableLoader.GetString(43934), true),
            ReadAccessValue = GetOrAddField(StringTableLoader.GetString(34398), true),
            ReadAccessFlag = GetOrAddField(StringTableLoader.GetString(34389), true),
            ApplicationIdColumn = GetOrAddField(StringTableLoader.GetString(128506), true),
        };
    }
    #endregion
    #region Section: Initialize

    /// <summary>
    /// Passes string 98928 to the base constructor together with source, which defaults to "C".
    /// </summary>
    public QueryFieldBuilder(IAccessContext context, SqlCommand command, string source = "C") : base(context, command, StringTableLoader.GetString(98928), source)
    {

    }

    protected override string ResolveColumnName(string code)
    {
        // The code is lowered first, so the column-0 strings in ColumnNameMap match only if they
        // are lower case themselves.
        string cd = ModelHelpers.ToSysLower(code);

        for (int i = 0; i < ColumnNameMap.GetLength(0); i++)
        {
            if (cd == StringTableLoader.GetString(ColumnNameMap[i, 0]))
                return StringTableLoader.GetString(ColumnNameMap[i, 1]);
        }

        // A code found in no row yields null.
        return null;
    }

    protected override string FormatValue(Valraria.Model.MxFieldSchema fieldSchema)
    {
        for (int i = 0; i < FieldValueMap.GetLength(0); i++)
        {
            // Uses an exact Equals with no lower-casing, unlike ResolveColumnName.
            if (fieldSchema.Code.Equals(StringTableLoader.GetString(FieldValueMap[i, 0])))
                return StringTableLoader.GetString(FieldValueMap[i, 1]);
        }

        return base.FormatValue(fieldSchema);
    }

    protected override string QualifyName(Valraria.Model.MxFieldSchema fieldSchema, ref string defaultValue)
    {
        // Only the base call below receives defaultValue by ref; the two early returns leave it
        // unchanged.
        string value = defaultValue;

        // 43960 and 43850 are the names that CreateField serves from linked sources; here they are
        // replaced by 43883 and 43783.
        if (value == StringTableLoader.GetString(43960))
            return StringTableLoader.GetString(43883);

        if (value == StringTableLoader.GetString(43850))
            return StringTableLoader.GetString(43783);

        return base.QualifyName(fieldSchema, ref defaultValue);
    }

    public override List<SecureRecordBase.DataColumn> BuildColumnSpecs(MxFieldSchema fieldSchema)
    {
        // For code 16879 this returns three specs: the two columns it sorts by, plus a tableless
        // SmallInt column named 34304. That column carries the CustomTable entity type formatted
        // with 24716.
        if (fieldSchema.Code.Any(new[] { StringTableLoader.GetString(16879) }))
        {
            return new List<SecureRecordBase.DataColumn>(3)
            {
                FindOrAddField(StringTableLoader.GetString(128201)),
                FindOrAddField(StringTableLoader.GetString(128211)),
                new SecureRecordBase.TablelessDataColumn(EntityType.CustomTable.ToString(StringTableLoader.GetString(24716)),
                    StringTableLoader.GetString(34304), -1, SqlDbType.SmallInt, false, -1)
            };
        }

        return base.BuildColumnSpecs(fieldSchema);
    }
    #endregion

    #region Section: Custom Key

    public override void OnBeforeBuild(bool isDbAutoGen = false)
    {
        // Column 33363 is registered on every call, whether or not isDbAutoGen is set.
        RequireField(StringTableLoader.GetString(33363));

        if (!isDbAutoGen)
            return;

        // Ids are registered in array order, so the columns are requested in that sequence.
        foreach (int id in ExtendedFieldIds)
        {
            RequireField(StringTableLoader.GetString(id));
        }
    }

    /// <summary>
    /// ClauseContext is cast to NamedSource, so a context of any other type throws
    /// InvalidCastException. The last argument is 12, 24, 80, 255 or 1024 for VarChar columns and
    /// -1 for every other type. For example, the name 128201 yields VarChar with 24 and
    /// PropertyName 30314.
    /// </summary>
    protected override SecureRecordBase.DataColumn CreateField(string name, int index)
    {
        var source = (SecureRecordBase.NamedSource)ClauseContext;

        // Only 33363 and the two linked columns pass false as the flag; every other column passes
        // true.
        if (IsAnyOf(name, 33363))
            return new SecureRecordBase.DataColumn(source, name, index, SqlDbType.Int, false, -1);
        if (IsAnyOf(name, 33748, 33732))
            return new SecureRecordBase.DataColumn(source, name, index, SqlDbType.Decimal, true, -1);
        if (IsAnyOf(name, 128211))
            return new SecureRecordBase.DataColumn(source, name, index, SqlDbType.Int, true, -1) { PropertyName = StringTableLoader.GetString(28560) };
        if (IsAnyOf(name, 43934, 34389))
            return new SecureRecordBase.DataColumn(source, name, index, SqlDbType.SmallInt, true, -1);
        if (IsAnyOf(name, 36174, 34398, 33485, 70255))
            return new SecureRecordBase.DataColumn(source, name, index, SqlDbType.VarChar, true, 12) { PropertyName = StringTableLoader.GetString(43816) };
        if (IsAnyOf(name, 128506))
            return new SecureRecordBase.DataColumn(source, name, index, SqlDbType.VarChar, true, 24);
        if (IsAnyOf(name, 128201))
            return new SecureRecordBase.DataColumn(source, name, index, SqlDbType.VarChar, true, 24) { PropertyName = StringTableLoader.GetString(30314) };
        if (IsAnyOf(name, 17891))
            return new SecureRecordBase.DataColumn(source, name, index, SqlDbType.VarChar, true, 80);
        if (IsAnyOf(name, 8277, 8275, 8281, 8295))
            return new SecureRecordBase.DataColumn(source, name, index, SqlDbType.VarChar, true, 255);
        if (IsAnyOf(name, 18395))
            return new SecureRecordBase.DataColumn(source, name, index, SqlDbType.VarChar, true, 1024);
        if (IsAnyOf(name, 8301, 8309, 8317, 8197, 8205, 8213, 8221, 8229))
            return new SecureRecordBase.DataColumn(source, name, index, SqlDbType.Int, true, -1);
        if (IsAnyOf(name, 10235, 10123, 10139, 10155, 33707, 33634))
            return new SecureRecordBase.DataColumn(source, name, index, SqlDbType.DateTime, true, -1);
        if (IsAnyOf(name, 8246, 10177, 10204, 10223))
            return new SecureRecordBase.DataColumn(source, name, index, SqlDbType.Float, true, -1);
        // 43960 and 43850 come from linked sources rather than ClauseContext. Each reads column
        // 43152 from a source fetched by GetOrCreateField under key 43150 or 43162, with the
        // matching link factory.
        if (IsAnyOf(name, 43960))
            return new SecureRecordBase.DataColumn(
                (SecureRecordBase.NamedSource)GetOrCreateField<SecureRecordBase.TypedAliasedName>(StringTableLoader.GetString(43150), CreatePrimaryLinkDescriptor),
                StringTableLoader.GetString(43152), index, SqlDbType.VarChar, false, 80);
        if (IsAnyOf(name, 43850))
            return new SecureRecordBase.DataColumn(
                (SecureRecordBase.NamedSource)GetOrCreateField<SecureRecordBase.TypedAliasedName>(StringTableLoader.GetString(43162), CreateSecondaryLinkDescriptor),
                StringTableLoader.GetString(43152), index, SqlDbType.VarChar, false, 80);

        // A name matched by no branch throws, so every column requested elsewhere must appear in
        // one of the branches above.
        throw new NotImplementedException(string.Format(StringTableLoader.GetString(43183), name));
    }

    /// <summary>
    /// Builds a joined name whose condition is format 43103, filled with this query's alias or
    /// name, the new alias and the linking column.
    /// </summary>
    protected SecureRecordBase.TypedAliasedName CreateLinkDescriptor(string alias, string column)
    {
        return new SecureRecordBase.TypedAliasedName(StringTableLoader.GetString(43079), StringTableLoader.GetString(43081), alias,
            string.Format(StringTableLoader.GetString(43103), ClauseContext.AliasOrName, alias, column));
    }

    /// <summary>
    /// Links through 33485, which CreateField creates as VarChar with length 12.
    /// </summary>
    private SecureRecordBase.TypedAliasedName CreatePrimaryLinkDescriptor(string alias)
    {
        return CreateLinkDescriptor(alias, StringTableLoader.GetString(33485));
    }

    /// <summary>
    /// Links through 70255, which CreateField also creates as VarChar with length 12.
    /// </summary>
    private SecureRecordBase.TypedAliasedName CreateSecondaryLinkDescriptor(string alias)
    {
        return CreateLinkDescriptor(alias, StringTableLoader.GetString(70255));
    }

    /// <summary>
    /// Compares value with == against each id's string, so the match is case-sensitive. With no ids
    /// given, the method returns false.
    /// </summary>
    private static bool IsAnyOf(string value, params int[] stringIds)
    {
        foreach (int id in stringIds)
        {
            if (value == StringTableLoader.GetString(id))
                return true;
        }

        return false;
    }
    #endregion
}
