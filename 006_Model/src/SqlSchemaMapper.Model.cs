/*
 * Turns query clauses into SQL WHERE fragments and ORDER BY terms, replacing the generic clause
 * builder's handling for one date-time clause type, two kinds of key field and one key sort.
 * AppendFieldClause is the dispatch point: date-time clauses go to BuildDateTimeClause3, one field
 * code goes to AppendKeyClause, two others go to BuildEntityKeyClause, and every other clause
 * falls through to the base builder. Each branch resolves its columns with FindOrAddField and
 * hands values to AddFieldParameter, placing the returned text into a looked-up format template.
 * An operator, value count or key shape that is not supported raises SqlFieldQueryException.
 */
using Valraria.Model;
using System;
using System.Linq;
using System.Text;

using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;

internal partial class SqlSchemaMapper : SqlClauseBuilder
{
    /// <summary>
    /// The base constructor gets an empty string as its third argument, and the alias defaults to
    /// "X" when the caller gives none.
    /// </summary>
    public SqlSchemaMapper(IAccessContext context, SqlCommand command, string alias = "X")
        : base(context, command, "", alias)
    {
    }

    /// <summary>
    /// Builds the where clause from a query clause and a read option.
    /// </summary>
    public override string ToSqlWithOption(Valraria.Model.Query.Clause queryclause, Valraria.Model.Access.ReadOption option)
    {
        // Only the query clause adds a fragment here, so the list holds at most one entry.
        var lstClasue = new List<string>();

        if (queryclause != null)
            lstClasue.Add(ToSql(queryclause));
        // With no query clause the method returns an empty string rather than joining an empty
        // list.
        if (lstClasue.Count == 0) return "";
        return JoinNonEmpty(StringTableLoader.GetString(34658), lstClasue);
    }
    protected override void AppendFieldClause(StringBuilder query, Valraria.Model.Query.FieldClause fieldClause)
    {
        // The date-time test runs before the field-code tests, so a date-time clause is never cast
        // to a key clause type.
        if (fieldClause is Valraria.Model.Query.DateTimeClause)
        {
            query.Append(BuildDateTimeClause3((Valraria.Model.Query.DateTimeClause)fieldClause));
            return;
        }

        // The cast is unchecked: a clause with this field code that is not an MxKeyClause throws
        // InvalidCastException.
        if (FieldCode.Equals(fieldClause.Code.FID, StringTableLoader.GetString(89396)))
        {
            AppendKeyClause(query, (Valraria.Model.Query.MxKeyClause)fieldClause);
            return;
        }
        if (FieldCode.Equals(fieldClause.Code.FID, StringTableLoader.GetString(89285)) ||
            FieldCode.Equals(fieldClause.Code.FID, StringTableLoader.GetString(89310)))
        {
            query.Append(BuildEntityKeyClause((Valraria.Model.Query.MxEntityKeyClause)fieldClause));
            return;
        }

        base.AppendFieldClause(query, fieldClause);
    }

    public string BuildDateTimeClause3(Valraria.Model.Query.DateTimeClause schema)
    {
        // The operator must be one of eight looked-up values; anything else is rejected before any
        // values are read.
        string requestedOp = schema.OP;
        if (requestedOp != StringTableLoader.GetString(31543) &&
            requestedOp != StringTableLoader.GetString(31426) &&
            requestedOp != StringTableLoader.GetString(31438) &&
            requestedOp != StringTableLoader.GetString(31434) &&
            requestedOp != StringTableLoader.GetString(18245) &&
            requestedOp != StringTableLoader.GetString(18241) &&
            requestedOp != StringTableLoader.GetString(31550) &&
            requestedOp != StringTableLoader.GetString(31430))
            throw new SqlFieldQueryException(ErrorCode.QueryInvalidOperator, schema);

        // The local op can be rewritten by the range-expansion call and is later converted to
        // display form; schema.OP itself is not reassigned here.
        var op = schema.OP;
        IDateTimeValue from = null;
        IDateTimeValue to = null;
        IDateTimeValue allDayFrom = null;
        IDateTimeValue allDayTo = null;

        var dtContext = schema.Schema.DateTimeContext;

        // Two values form an explicit range, and a single value that CanExpandToRange also takes
        // the range path; with zero values, or more than two that cannot expand, the method throws
        // NotSupportedValue.
        if (schema.Count == 2 || schema.CanExpandToRange())
        {
            if (schema.Count == 2)
            {
                // An explicit two-value range is accepted only if the operator contains a
                // looked-up marker.
                if (!op.Contains(StringTableLoader.GetString(39399)))
                    throw new SqlFieldQueryException(ErrorCode.QueryInvalidOperator, schema);
                if (!schema.GetDateTimeRange(out from, out to))
                    throw new SqlFieldQueryException(ErrorCode.NotSupportedValue, schema);
            }
            else
            {
                // This overload takes op by ref, so expanding a single value into a range can also
                // change the operator used below.
                if (!schema.GetDateTimeRange(ref op, out from, out to))
                    throw new SqlFieldQueryException(ErrorCode.NotSupportedValue, schema);
            }
            // The lower bound is widened with -1 and the upper with +1; each all-day value stays
            // null unless ConvertToAllDay assigns it, which decides the template used later.
            schema.ConvertToAllDay(schema.LowerItem, -1, ref allDayFrom);
            schema.ConvertToAllDay(schema.UpperItem, 1, ref allDayTo);
        }
        else if (schema.Count == 1)
        {
            if (!schema.GetDateTime(out from))
                throw new SqlFieldQueryException(ErrorCode.NotSupportedValue, schema);
            // For one value, the operator's prefix picks the direction: -1 for one prefix, +1 for
            // the other, and any other prefix leaves allDayFrom null.
            if (op.StartsWith(StringTableLoader.GetString(89340)))
            {
                schema.ConvertToAllDay(schema.LowerItem, -1, ref allDayFrom);
            }
            else if (op.StartsWith(StringTableLoader.GetString(89343)))
            {
                schema.ConvertToAllDay(schema.LowerItem, 1, ref allDayFrom);
            }
        }
        else
            throw new SqlFieldQueryException(ErrorCode.NotSupportedValue, schema);

        SecureRecordBase.DataColumn schedStartColumn;
        // The schema's code picks which of two date-time columns is filtered; any other code is
        // not supported.
        if (schema.Schema.Code.Equals(StringTableLoader.GetString(89338)))
            schedStartColumn = FindOrAddField(StringTableLoader.GetString(16539));
        else if (schema.Schema.Code.Equals(StringTableLoader.GetString(62664)))
            schedStartColumn = FindOrAddField(StringTableLoader.GetString(32044));
        else
            throw new SqlFieldQueryException(ErrorCode.NotSupportedFieldQuery, schema);

        var allDayColumn = FindOrAddField(StringTableLoader.GetString(89528));

        // ToDisplayOperator returning null means the operator has no SQL form, so the clause is
        // rejected.
        op = ToDisplayOperator(op, true);
        if (op == null)
            throw new SqlFieldQueryException(ErrorCode.QueryInvalidOperator, schema);

        // Four templates, chosen by which values exist. For a range with both all-day bounds the
        // arguments are op, column, all-day column, then four parameters (from, to, allDayFrom,
        // allDayTo); without all-day bounds only op, column, from and to. All parameters are typed
        // against the date-time column.
        if (from != null && to != null)
        {
            if (allDayFrom != null && allDayTo != null)
                return string.Format(StringTableLoader.GetString(89228)
                    , op
                    , schedStartColumn.AliasOrName
                    , allDayColumn.AliasOrName
                    , AddFieldParameter(schedStartColumn, FormatDisplayDateTime(dtContext, from.Value), null)
                    , AddFieldParameter(schedStartColumn, FormatDisplayDateTime(dtContext, to.Value), null)
                    , AddFieldParameter(schedStartColumn, FormatDisplayDateTime(dtContext, allDayFrom.Value), null)
                    , AddFieldParameter(schedStartColumn, FormatDisplayDateTime(dtContext, allDayTo.Value), null));

            else
                return string.Format(StringTableLoader.GetString(86988)
                    , op
                    , schedStartColumn.AliasOrName
                    , AddFieldParameter(schedStartColumn, FormatDisplayDateTime(dtContext, from.Value), null)
                    , AddFieldParameter(schedStartColumn, FormatDisplayDateTime(dtContext, to.Value), null));
        }
        // The single-value case uses the same pattern: with allDayFrom there are five arguments
        // including the all-day column, otherwise three.
        if (from != null)
        {
            if (allDayFrom != null)
                return string.Format(StringTableLoader.GetString(87000)
                    , op
                    , schedStartColumn.AliasOrName
                    , allDayColumn.AliasOrName
                    , AddFieldParameter(schedStartColumn, FormatDisplayDateTime(dtContext, from.Value), null)
                    , AddFieldParameter(schedStartColumn, FormatDisplayDateTime(dtContext, allDayFrom.Value), null));

            else
                return string.Format(StringTableLoader.GetString(86792)
                    , op
                    , schedStartColumn.AliasOrName
                    , AddFieldParameter(schedStartColumn, FormatDisplayDateTime(dtContext, from.Value), null));
        }

        // Reached only when from is still null after the steps above.
        throw new SqlFieldQueryException(ErrorCode.QueryInvalidOperator, schema);
    }

    protected void AppendKeyClause(StringBuilder query, Valraria.Model.Query.MxKeyClause keyClause)
    {
        // A null key clause appends nothing.
        if (keyClause == null)
            return;

        SecureRecordBase.DataColumn parColumn = FindOrAddField(StringTableLoader.GetString(43809));
        SecureRecordBase.DataColumn recColumn = FindOrAddField(StringTableLoader.GetString(43806));
        string[] items;
        // The key value is split into tokens; if it cannot be decoded the clause is rejected as an
        // invalid operator.
        if (!MxKey.TryDecodeTokens(out items, keyClause.Value.Value))
            throw new SqlFieldQueryException(ErrorCode.QueryInvalidOperator, keyClause);

        // The first token picks the shape. The first kind needs 3 or 4 tokens and binds items[1]
        // to the first column and items[2] to the second. The second kind needs exactly 2 and
        // binds only items[1]. The third needs exactly 4. A known first token with any other count
        // appends nothing and does not throw. For example, tokens [k, "A", "7"] of the first kind
        // give two parameters, "A" and "7".
        if (MxKey.FirstKeyEquals(items, StringTableLoader.GetString(26765)))
        {
            if (items.Length == 3 || items.Length == 4)
                query.Append(string.Format(StringTableLoader.GetString(86812), parColumn.Name, AddFieldParameter(parColumn, items[1], StringTableLoader.GetString(30314)), recColumn.Name, AddFieldParameter(recColumn, items[2], StringTableLoader.GetString(28560))));
        }
        else if (MxKey.FirstKeyEquals(items, StringTableLoader.GetString(50227)))
        {
            if (items.Length == 2)
                query.Append(string.Format(StringTableLoader.GetString(86733), parColumn.Name, recColumn.Name, AddFieldParameter(recColumn, items[1], StringTableLoader.GetString(28560))));
        }
        else if (MxKey.FirstKeyEquals(items, StringTableLoader.GetString(16701)))
        {
            if (items.Length == 4)
                query.Append(string.Format(StringTableLoader.GetString(86776), parColumn.Name, AddFieldParameter(parColumn, items[1], StringTableLoader.GetString(30314)), recColumn.Name, AddFieldParameter(recColumn, items[2], StringTableLoader.GetString(28560))));
        }
        else
        {
            throw new SqlFieldQueryException(ErrorCode.QueryInvalidOperator, keyClause);
        }
    }

    protected string BuildEntityKeyClause(Valraria.Model.Query.MxEntityKeyClause keyClause)
    {
        string op = keyClause.OP;
        // Only two looked-up operators are accepted for entity-key fields.
        if (op != StringTableLoader.GetString(18245) && op != StringTableLoader.GetString(18253))
            throw new SqlFieldQueryException(ErrorCode.QueryInvalidOperator, keyClause);

        // The writer is given this builder and two looked-up field ids, which ResolveColumnName in
        // the schema part maps to two column ids.
        EntityKeyClauseWriter writer = new EntityKeyClauseWriter(this, StringTableLoader.GetString(46210), StringTableLoader.GetString(46228));
        return writer.BuildWhere(keyClause);
    }
    internal override string BuildSortExpression(MxFieldSchema field, Valraria.Model.Access.ReadOption.FieldSortOrder sortOrder)
    {
        // A key field sorts on three columns, each in the requested direction, with a looked-up
        // separator between the terms.
        if (field.Code.Any(new[] { StringTableLoader.GetString(16879) }))
            return FormatOrderTerm(FindOrAddField(StringTableLoader.GetString(89460)), sortOrder.Direction) + StringTableLoader.GetString(30457)
                + FormatOrderTerm(FindOrAddField(StringTableLoader.GetString(46884)), sortOrder.Direction) + StringTableLoader.GetString(30457)
                + FormatOrderTerm(FindOrAddField(StringTableLoader.GetString(46883)), sortOrder.Direction);

        // One date-time field uses the base sort; any other field returns null, so this mapper
        // contributes no sort term for it.
        if (field.Code.Any(new[] { StringTableLoader.GetString(16539) }))
            return base.BuildSortExpression(field, sortOrder);

        return null;
    }
}
