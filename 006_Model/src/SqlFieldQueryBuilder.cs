/*
 * Builds SQL for a table with a small fixed set of columns. It maps schema field codes and names
 * to those columns and creates typed column definitions for three known names. It also renders
 * custom WHERE fragments for date-time and event-key clauses and defers every other case to the
 * base builder. Each date-time bound becomes two command parameters: one display string and one
 * literal formatted for the database's UTC or local time setting. Unknown column names make
 * CreateField throw, while ResolveColumnName returns null for them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using Valraria.Model;
using Valraria.Model.Query;

internal class SqlFieldQueryBuilder : SqlClauseBuilder
{
    /// <summary>
    /// One field code gets no binding at all (null), the string-coded field gets the fixed accessor
    /// below, and everything else is resolved by the base class.
    /// </summary>
    internal override SecureRecordBase.ColumnBinding ResolveFieldType(MxFieldSchema schema, IScope scope)
    {
        if (FieldCode.Equals(schema.Code.FID, StringTableLoader.GetString(189963)))
            return null;
        if (schema.Code.Equals(StringTableLoader.GetString(16875)))
            return CreateStringDefinition((StringSchema)schema);
        return base.ResolveFieldType(schema, scope);
    }

    internal void AddDateTimeFieldIfMissing(MxMultiValueSchema schema, IScope scope, ref List<SecureRecordBase.ColumnBinding> bindings)
    {
        // The list is changed in place, and the date-time binding is added only when the scope
        // does not already cover that field, so no duplicate is created.
        if (!scope.Contains(StringTableLoader.GetString(16539)))
            bindings.Add(CreateDateTimeDefinition((DateTimeSchema)schema[StringTableLoader.GetString(16539)]));
    }

    protected SecureRecordBase.ColumnBinding CreateDateTimeDefinition(DateTimeSchema schema)
    {
        // The date-time field is resolved without a scope.
        return ResolveFieldType(schema, null);
    }

    internal StringAccessor CreateStringDefinition(StringSchema schema)
    {
        // The accessor is tied to a fixed column obtained or added through GetOrAddField, whatever
        // the schema passed in, and its default value is an empty string.
        return new StringAccessor(StringTableLoader.GetString(16462), GetOrAddField(StringTableLoader.GetString(36231), true))
        {
            DefaultValue = ""
        };
    }

    public SqlFieldQueryBuilder(IAccessContext context, SqlCommand command, string alias = "E")
        : base(context, command, StringTableLoader.GetString(189982), alias)
    {
    }

    /// <summary>
    /// Only three names are recognized, giving DateTime, fixed-length Char(30) and Int columns; -1
    /// is the size given to the types that have no length. Any other name throws
    /// NotImplementedException.
    /// </summary>
    protected override SecureRecordBase.DataColumn CreateField(string name, int index)
    {
        if (name == StringTableLoader.GetString(34478))
            return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)ClauseContext, name, index, SqlDbType.DateTime, false, -1);
        if (name == StringTableLoader.GetString(36231))
            return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)ClauseContext, name, index, SqlDbType.Char, false, 30);
        if (name == StringTableLoader.GetString(33363))
            return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)ClauseContext, name, index, SqlDbType.Int, false, -1);
        throw new NotImplementedException(String.Format(StringTableLoader.GetString(43183), name));
    }

    protected override SecureRecordBase.DataColumn CreateField(MxFieldSchema schema, string name, int index)
    {
        // The schema is ignored, so the column type depends only on the name.
        return CreateField(name, index);
    }

    protected override string ResolveColumnName(string name)
    {
        // Names are compared in lowercase form, so matching ignores case as far as ToSysLower
        // folds it; any unrecognized name yields null.
        string lowerName = ModelHelpers.ToSysLower(name);
        if (lowerName == StringTableLoader.GetString(91783))
            return StringTableLoader.GetString(34478);
        if (lowerName == StringTableLoader.GetString(91830))
            return StringTableLoader.GetString(36231);
        if (lowerName == StringTableLoader.GetString(46830))
            return StringTableLoader.GetString(33363);
        return null;
    }

    protected override string FormatValue(MxFieldSchema schema)
    {
        // Two different field codes map to the same date-time column; unmatched codes fall back to
        // resolving the code's ID as a column name.
        if (schema.Code.Equals(StringTableLoader.GetString(49820)))
            return StringTableLoader.GetString(34478);
        if (schema.Code.Equals(StringTableLoader.GetString(49830)))
            return StringTableLoader.GetString(34478);
        if (schema.Code.Equals(StringTableLoader.GetString(54317)))
            return StringTableLoader.GetString(34293);
        if (schema.Code.Equals(StringTableLoader.GetString(31882)))
            return StringTableLoader.GetString(36231);
        return ResolveColumnName(schema.Code.ID);
    }

    public override void OnBeforeBuild(bool extended = false)
    {
        // Two columns are always required, and the third only when extended is true.
        RequireField(StringTableLoader.GetString(46830));
        RequireField(StringTableLoader.GetString(91783));
        if (extended)
            RequireField(StringTableLoader.GetString(91830));
    }

    protected override void AppendFieldClause(StringBuilder sb, FieldClause queryClause)
    {
        // Two field codes go to the date-time builder and one to the event-key builder; each cast
        // throws InvalidCastException if the clause is not of the expected type.
        if (FieldCode.Equals(queryClause.Code.FID, StringTableLoader.GetString(189996)))
        {
            sb.Append(BuildDateTimeClause2((DateTimeClause)queryClause));
            return;
        }
        if (FieldCode.Equals(queryClause.Code.FID, StringTableLoader.GetString(190013)))
        {
            sb.Append(BuildDateTimeClause2((DateTimeClause)queryClause));
            return;
        }
        if (FieldCode.Equals(queryClause.Code.FID, StringTableLoader.GetString(189963)))
        {
            sb.Append(BuildEventKeyClause((EventKeyClause)queryClause));
            return;
        }
        base.AppendFieldClause(sb, queryClause);
    }

    public string BuildEventKeyClause(EventKeyClause queryClause)
    {
        // Only one operator is accepted for event keys.
        if (queryClause.OP != StringTableLoader.GetString(18245))
            throw new SqlFieldQueryException(ErrorCode.QueryInvalidOperator, queryClause);

        bool hasEmptyKey;
        IEnumerable<EventKey> keysWithValue;
        if (queryClause.HasValue)
        {
            hasEmptyKey = queryClause.Items.Exists(key => !key.HasValue);
            keysWithValue = queryClause.Items.Where(key => key.HasValue);
        }
        else
        {
            hasEmptyKey = true;
            keysWithValue = null;
        }
        // The clause is rejected if it has no value or if any item lacks a value, so a list mixing
        // keyed and empty items fails as a whole.
        if (keysWithValue == null || hasEmptyKey)
            throw new SqlFieldQueryException(ErrorCode.QueryNullValue, queryClause);

        var column = FindOrAddField(StringTableLoader.GetString(33363));
        string columnName = FindOrAddField(StringTableLoader.GetString(33363)).Name;
        // Only LowerItem's RecordId is bound as a parameter; the other items serve only the
        // validation above.
        return String.Format(StringTableLoader.GetString(189900),
            columnName,
            AddParameterForField(Command, column, queryClause.LowerItem.RecordId, null));
    }

    protected string BuildDateTimeClause2(DateTimeClause queryClause)
    {
        if (queryClause.OP != StringTableLoader.GetString(18245) && queryClause.OP != StringTableLoader.GetString(31543))
            throw new SqlFieldQueryException(ErrorCode.QueryInvalidOperator, queryClause);

        IDateTimeValue lowerDateTime = null
            , upperDateTime = null;
        var context = queryClause.Schema.DateTimeContext;
        // Two items, or one item that can expand to a range, give a lower bound widened by -1 and
        // an upper bound widened by +1 via ConvertToAllDay. One item that cannot expand gives a
        // lower bound only, and zero items throws NotSupportedValue.
        if (queryClause.Count == 2 || queryClause.CanExpandToRange())
        {
            queryClause.ConvertToAllDay(queryClause.LowerItem, -1, ref lowerDateTime);
            queryClause.ConvertToAllDay(queryClause.UpperItem, 1, ref upperDateTime);
        }
        else if (queryClause.Count == 1)
        {
            queryClause.ConvertToAllDay(queryClause.LowerItem, -1, ref lowerDateTime);
        }
        else
            throw new SqlFieldQueryException(ErrorCode.NotSupportedValue, queryClause);

        SecureRecordBase.DataColumn column;
        if (queryClause.Schema.Code.Equals(StringTableLoader.GetString(49820)))
            column = FindOrAddField(StringTableLoader.GetString(91783));
        else if (queryClause.Schema.Code.Equals(StringTableLoader.GetString(49830)))
            column = FindOrAddField(StringTableLoader.GetString(91783));
        else
            throw new SqlFieldQueryException(ErrorCode.NotSupportedFieldQuery, queryClause);

        string op = ToDisplayOperator(queryClause.OP, true);
        if (op == null)
            throw new SqlFieldQueryException(ErrorCode.QueryInvalidOperator, queryClause);

        // The range format takes six arguments: the operator, the column, the display lower and
        // upper values, and the literal lower and upper values; each AddParameterForField call
        // adds a separate parameter to Command.
        if (lowerDateTime != null && upperDateTime != null)
            return String.Format(StringTableLoader.GetString(189904),
                op,
                column.Name,
                AddParameterForField(Command, column, FormatDisplayDateTime(context, lowerDateTime.Value), null),
                AddParameterForField(Command, column, FormatDisplayDateTime(context, upperDateTime.Value), null),
                AddParameterForField(Command, column, FormatDateTimeLiteral(context, lowerDateTime.Value), null),
                AddParameterForField(Command, column, FormatDateTimeLiteral(context, upperDateTime.Value), null));
        else if (lowerDateTime != null)
            return String.Format(StringTableLoader.GetString(189839),
                op,
                column.Name,
                AddParameterForField(Command, column, FormatDisplayDateTime(context, lowerDateTime.Value), null),
                AddParameterForField(Command, column, FormatDateTimeLiteral(context, lowerDateTime.Value), null));
        else
            throw new SqlFieldQueryException(ErrorCode.QueryInvalidOperator, queryClause);
    }

    /// <summary>
    /// For a UTC database, non-UTC values are converted and formatted in UTC. Otherwise the value
    /// is converted to local time, formatted in the local zone and cut as described next.
    /// </summary>
    public string FormatDateTimeLiteral(IDateTimeContext context, DateTime dateTime)
    {
        if (context.IsDatabaseUtc)
        {
            if (dateTime.Kind != DateTimeKind.Utc)
                DateTimeSchema.ConvertToUtc(ref dateTime);
            return DateTimeSchema.FormatWithZone(dateTime, TimeZoneInfo.Utc, false);
        }

        if (dateTime.Kind != DateTimeKind.Local)
            DateTimeSchema.ConvertToLocal(ref dateTime);
        string formatted = DateTimeSchema.FormatWithZone(dateTime, TimeZoneInfo.Local, false);
        // Only the text from the first occurrence of the marker string onward is kept, behind a
        // fixed prefix; if the marker is absent, IndexOf returns -1 and Substring throws
        // ArgumentOutOfRangeException.
        return StringTableLoader.GetString(189878) + formatted.Substring(formatted.IndexOf(StringTableLoader.GetString(60504)));
    }
}
