/*
 * Builds SQL for activity records on top of the inherited opportunity-link access, replacing the
 * sort term, column binding and WHERE-clause writer for three field codes and deferring to the
 * base for every other field. Field codes and column names are compared against strings that
 * StringTableLoader fetches by number. The lookups into address-book and related entries return a
 * binding only when SearchMode is set, and return null otherwise. User-defined fields are resolved
 * only in search mode and only as string enums, which StringEnumValueReader reads back from a
 * comma-separated column. ToSqlWithOption adds a condition on one fixed field whether or not a
 * base clause is given.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;

internal class ActivityFieldQuery : OpportunityLinkAccess
{
    /// <summary>
    /// Each of the three codes gets its own ORDER BY text, with its columns found through
    /// FindOrAddField and all given the same direction. The first code sorts on one column. The
    /// other two sort on two columns joined by a separator string.
    /// </summary>
    internal override string BuildSortExpression(MxFieldSchema schema, ReadOption.FieldSortOrder order)
    {
        if (schema.Code.Equals((object)StringTableLoader.GetString(16879)))
            return FormatOrderTerm(FindOrAddField(StringTableLoader.GetString(132765)), order.Direction);
        if (schema.Code.Equals((object)StringTableLoader.GetString(132615)))
            return FormatOrderTerm(FindOrAddField(StringTableLoader.GetString(33451)), order.Direction) + StringTableLoader.GetString(30457) + FormatOrderTerm(FindOrAddField(StringTableLoader.GetString(33440)), order.Direction);
        if (schema.Code.Equals((object)StringTableLoader.GetString(132623)))
            return FormatOrderTerm(FindOrAddField(StringTableLoader.GetString(36249)), order.Direction) + StringTableLoader.GetString(30457) + FormatOrderTerm(FindOrAddField(StringTableLoader.GetString(36259)), order.Direction);
        return base.BuildSortExpression(schema, order);
    }

    /// <summary>
    /// The specific codes are tested before the UdfFieldCode type check, so their handling comes
    /// first. The casts to KeySchema or AbEntrySchema throw InvalidCastException when the schema
    /// has another type. One code returns null and so gets no binding from this method.
    /// </summary>
    internal override SecureRecordBase.ColumnBinding ResolveFieldType(MxFieldSchema schema, IScope scope)
    {
        if (schema.Code.Equals((object)StringTableLoader.GetString(16879)))
            return BuildEntityKey<RelatedEntryKey>((KeySchema)schema, StringTableLoader.GetString(132889));
        if (schema.Code.Equals((object)StringTableLoader.GetString(132615)))
            return BuildEntityKeyRange<AbEntryKey>((KeySchema)schema, StringTableLoader.GetString(41070), StringTableLoader.GetString(41077));
        if (schema.Code.Equals((object)StringTableLoader.GetString(132623)))
            return BuildEntityKeyRange<AbEntryKey>((KeySchema)schema, StringTableLoader.GetString(46210), StringTableLoader.GetString(46228));
        if (schema.Code.Equals((object)StringTableLoader.GetString(26734)))
            return CreateAbEntryLookup((AbEntrySchema)schema, scope);
        if (schema.Code.Equals((object)StringTableLoader.GetString(132629)))
            return CreateRelatedEntryLookup((KeySchema)schema);
        if (schema.Code.Equals((object)StringTableLoader.GetString(16875)))
            return null;
        // Outside search mode a user-defined field gets no binding. In search mode only a
        // StringEnumSchema is handled, and any other schema throws NotImplementedException with
        // the field code in its message.
        if (schema.Code is UdfFieldCode)
        {
            if (!SearchMode)
                return null;
            StringEnumSchema enumSchema = schema as StringEnumSchema;
            if (enumSchema != null)
                return CreateStringEnumValue(enumSchema, GetOrAddFieldBySchema(enumSchema, true), scope);
            throw new NotImplementedException(string.Format(StringTableLoader.GetString(91100), schema.Code));
        }
        return base.ResolveFieldType(schema, scope);
    }

    /// <summary>
    /// Creates a separate AbEntryQuery in search mode and asks it for an entity tied to this query.
    /// The join text is formatted from this clause's alias or name, and the context's ImGod flag is
    /// passed in negated.
    /// </summary>
    internal AbEntryQuery.AbEntryEntity CreateAbEntryLookup(AbEntrySchema schema, IScope scope)
    {
        if (!SearchMode)
            return null;
        return new AbEntryQuery(Context, null, StringTableLoader.GetString(17144)) { SearchMode = true }
            .CreateEntity(this, schema, scope, StringTableLoader.GetString(43079), StringTableLoader.GetString(85598), string.Format(StringTableLoader.GetString(85593), ClauseContext.AliasOrName, StringTableLoader.GetString(85598)), !Context.ImGod, StringTableLoader.GetString(36249), StringTableLoader.GetString(36259), null);
    }

    /// <summary>
    /// Works like the key binding in ResolveFieldType, but over a different column, and returns
    /// null outside search mode.
    /// </summary>
    internal SecureRecordBase.ColumnBinding CreateRelatedEntryLookup(KeySchema schema)
    {
        if (!SearchMode)
            return null;
        return BuildEntityKey<RelatedEntryKey>(schema, StringTableLoader.GetString(132652));
    }

    internal StringEnumValueReader CreateStringEnumValue(StringEnumSchema schema, SecureRecordBase.DataColumn column, IScope scope)
    {
        return new StringEnumValueReader(schema, column);
    }

    /// <summary>
    /// The command may be null, as ActivityQuery shows. The fixed table string given to the base is
    /// also used by CreateAliasedColumn.
    /// </summary>
    public ActivityFieldQuery(IAccessContext context, SqlCommand command) : base(context, command, StringTableLoader.GetString(77162))
    {
    }

    /// <summary>
    /// The name is lowered with ModelHelpers.ToSysLower before it is compared, so these three names
    /// match in any case. The names returned are not lowered. One of the results is the name that
    /// CreateField handles specially.
    /// </summary>
    protected override string ResolveColumnName(string name)
    {
        string lowered = ModelHelpers.ToSysLower(name);
        if (lowered == StringTableLoader.GetString(46884))
            return StringTableLoader.GetString(132765);
        if (lowered == StringTableLoader.GetString(26624))
            return StringTableLoader.GetString(28637);
        if (lowered == StringTableLoader.GetString(132659))
            return StringTableLoader.GetString(132652);
        return base.ResolveColumnName(name);
    }

    /// <summary>
    /// For one field code ID the value comes from a column name run through ResolveColumnName,
    /// which lets the remapping there apply.
    /// </summary>
    protected override string FormatValue(MxFieldSchema schema)
    {
        if (schema.Code.ID.Equals(StringTableLoader.GetString(17713)))
            return ResolveColumnName(StringTableLoader.GetString(33707));
        return base.FormatValue(schema);
    }

    /// <summary>
    /// The specially handled name gets a VarChar column of length 80 over an aliased field made by
    /// CreateAliasedColumn. Its data name differs from the requested name.
    /// </summary>
    protected override SecureRecordBase.DataColumn CreateField(string name, int ordinal)
    {
        if (name == StringTableLoader.GetString(132652))
            return new SecureRecordBase.DataColumn(GetOrCreateField<SecureRecordBase.TypedAliasedName>(StringTableLoader.GetString(59986), CreateAliasedColumn), StringTableLoader.GetString(132765), ordinal, SqlDbType.VarChar, true, 80);
        return base.CreateField(name, ordinal);
    }

    /// <summary>
    /// Every user-defined field reference is built against the column name that RequireColumnName
    /// returns for one fixed field.
    /// </summary>
    internal override SecureRecordBase.TypedAliasedName CreateUdfReference(string name, int ordinal)
    {
        return BuildUdfSimpleCondition(name, ordinal, RequireColumnName(StringTableLoader.GetString(46884)));
    }

    /// <summary>
    /// The expression qualifies the column with this query's alias or name, so it follows whatever
    /// alias ClauseContext currently holds.
    /// </summary>
    protected SecureRecordBase.TypedAliasedName CreateAliasedColumn(string name)
    {
        return new SecureRecordBase.TypedAliasedName(StringTableLoader.GetString(43079), StringTableLoader.GetString(77162), name, string.Format(StringTableLoader.GetString(132546), ClauseContext.AliasOrName, name));
    }

    /// <summary>
    /// With a null clause the list holds only the fixed condition. Otherwise the base SQL comes
    /// first and the condition second, and SqlClauseBuilder.JoinNonEmpty joins them with a
    /// separator string.
    /// </summary>
    public override string ToSqlWithOption(Clause clause, ReadOption option)
    {
        List<string> parts = new List<string>();
        if (clause != null)
            parts.Add(base.ToSqlWithOption(clause, option));
        parts.Add(string.Format(StringTableLoader.GetString(132450), FindOrAddField(StringTableLoader.GetString(29200)).Name));
        return SqlClauseBuilder.JoinNonEmpty(StringTableLoader.GetString(34658), parts);
    }

    /// <summary>
    /// Uses the same three codes and column pairs as ResolveFieldType. The first code passes a null
    /// number column, and the other two pass an id column and a number column.
    /// </summary>
    protected override void AppendFieldClause(StringBuilder sql, FieldClause clause)
    {
        if (FieldCode.Equals(clause.Code.ID, StringTableLoader.GetString(16879)))
        {
            AppendEntityKeyClause(sql, (MxEntityKeyClause)clause, StringTableLoader.GetString(132889), null);
            return;
        }
        if (FieldCode.Equals(clause.Code.ID, StringTableLoader.GetString(132615)))
        {
            AppendEntityKeyClause(sql, (MxEntityKeyClause)clause, StringTableLoader.GetString(41070), StringTableLoader.GetString(41077));
            return;
        }
        if (FieldCode.Equals(clause.Code.ID, StringTableLoader.GetString(132623)))
        {
            AppendEntityKeyClause(sql, (MxEntityKeyClause)clause, StringTableLoader.GetString(46210), StringTableLoader.GetString(46228));
            return;
        }
        base.AppendFieldClause(sql, clause);
    }

    /// <summary>
    /// Four operators are accepted. Two of them allow a null Items list or at most one item, so a
    /// list of two items throws SqlFieldQueryException with NotSupportedValue. The other two allow
    /// any number of items. Any other operator throws ValrariaDataFieldQueryException with
    /// QueryInvalidOperator before anything is written.
    /// </summary>
    public void AppendEntityKeyClause(StringBuilder sql, MxEntityKeyClause clause, string idColumn, string numberColumn)
    {
        string op = clause.OP;
        if (op == StringTableLoader.GetString(18245) || op == StringTableLoader.GetString(18241))
        {
            if (clause.Items != null && clause.Items.Count > 1)
                throw new SqlFieldQueryException(ErrorCode.NotSupportedValue, clause);
        }
        else if (op != StringTableLoader.GetString(18253) && op != StringTableLoader.GetString(18249))
        {
            throw new ValrariaDataFieldQueryException(ErrorCode.QueryInvalidOperator, clause);
        }
        new SqlClauseBuilder.EntityKeyClauseWriter(this, idColumn, numberColumn).AppendClause(sql, clause);
    }

    public class StringEnumValueReader : SqlClauseBuilder.StringEnumClause2
    {
        public StringEnumValueReader(StringEnumSchema schema, SecureRecordBase.DataColumn column) : base(schema, column)
        {
        }

        /// <summary>
        /// A database null clears the target. Any other value is split on commas with empty
        /// segments dropped, and one excluded key is filtered out, so "a,,b" yields a and b. If no
        /// key remains, the target is cleared. The keys sequence is deferred, so the split and
        /// filter run once for Any and again for AddRange.
        /// </summary>
        public override void ReadInto(Func<int, object> read, IValue target)
        {
            object value = read(Column.Ordinal);
            if (SecureRecordBase.IsNullValue(value))
            {
                target.Clear();
                return;
            }
            StringEnumField field = target as StringEnumField;
            IEnumerable<StringItemKey> keys = ((string)value)
                .Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Where(key => key != StringTableLoader.GetString(132459))
                .Select(key => new StringItemKey(key));
            if (keys.Any())
            {
                field.AddRange(keys);
                return;
            }
            target.Clear();
        }
    }
}
