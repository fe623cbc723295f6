/*
 * Adds query support for sales stage records on top of the stage mapper. Two entity-key codes and
 * one string code get their own handling, and all other codes go to the base. ResolveFieldType and
 * AppendEntityKeyClause map each key code to a pair of column names from the string table, one
 * pair for stage keys and one for process keys. CreateSalesStageView wires a SalesStageRecord to
 * columns found or added on a clause builder. That record later reads a result row into a
 * SalesStageSetupObject, clearing it when the code or description is missing.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Data.SqlClient;

using Valraria.Model;
using Valraria.Model.Query;
using Valraria.Data;
using System.Text;

/// <summary>
/// This subclass provides query support for the SP Process SP Stage table
/// </summary>
class SalesStageQuery : SalesStageMapper
{
    /// <summary>
    /// The file code defaults to "SPS", and the caller supplies the command.
    /// </summary>
    public SalesStageQuery(IAccessContext context, SqlCommand command, string fileCode = "SPS") : base(context, command, fileCode)
    {
    }

    internal override SecureRecordBase.ColumnBinding ResolveFieldType(Valraria.Model.MxFieldSchema ms, Valraria.Model.IScope scope)
    {
        // Checks run in order and the first match wins. The schema is cast through object, so a
        // matching code whose schema is not a KeySchema or StringSchema throws
        // InvalidCastException.
        if (ms.Code.Equals((object)StringTableLoader.GetString(16879)))
        {
            return BuildEntityKeyRange<SalesStageSetupKey>((KeySchema)(object)ms, StringTableLoader.GetString(61442), StringTableLoader.GetString(61451));
        }
        else if (ms.Code.Any(new[] { StringTableLoader.GetString(28147) }))
        {
            // Any is called with a one-element array of candidate codes, and the process key range
            // uses its own pair of column names.
            return BuildEntityKeyRange<SalesProcessSetupKey>((KeySchema)(object)ms, StringTableLoader.GetString(61675), StringTableLoader.GetString(61694));
        }
        else if (ms.Code.Equals((object)StringTableLoader.GetString(16462)))
        {
            return CreateStringItem((StringSchema)(object)ms);
        }
        else
        {
            return base.ResolveFieldType(ms, scope);
        }
    }

    internal SalesStageRecord CreateSalesStageView(string lineId, SqlClauseBuilder builder, SecureRecordBase.TypedAliasedName table, string codeColumnName, string numberColumnName, SalesStageSetupSchema layout, IScope scope)
    {
        SalesStageRecord info;

        info = new SalesStageRecord(lineId);

        // Both key columns are required by name and fetched or added with true, before any items,
        // so they exist whatever the scope.
        info.CodeColumn = builder.GetOrAddField(builder.RequireColumnName(codeColumnName), true);
        info.CodeNumberColumn = builder.GetOrAddField(builder.RequireColumnName(numberColumnName), true);
        
        if (scope != null)
        {
            // With a null scope no multi-value properties are added, leaving only the key and
            // description columns.
            info.Items.AddRange(BuildMultiValueProperties(layout, scope));
        }

        // Each item is rebound to this table with no renaming.
        info.Items.ForEach(item => item.Remap(builder, table, null));

        // An existing field with this name on the same table alias is reused, compared
        // case-insensitively. Otherwise new columns are created: VarChar of length 24 for the text
        // and Int with size -1 for the number.
        info.DescriptionColumn = builder.FindOrAddFieldWith(StringTableLoader.GetString(161626),
            column => ModelHelpers.CaselessSysEqual(column.AliasOrName, StringTableLoader.GetString(161626)) && ModelHelpers.CaselessSysEqual(column.Table.AliasOrName, table.AliasOrName),
            (name, ordinal) => new SecureRecordBase.DataColumn(table, name, ordinal, SqlDbType.VarChar, true, 24));

        info.DescriptionNumberColumn = builder.FindOrAddFieldWith(StringTableLoader.GetString(161635),
            column => ModelHelpers.CaselessSysEqual(column.AliasOrName, StringTableLoader.GetString(161635)) && ModelHelpers.CaselessSysEqual(column.Table.AliasOrName, table.AliasOrName),
            (name, ordinal) => new SecureRecordBase.DataColumn(table, name, ordinal, SqlDbType.Int, true, -1));

        return info;
    }

    public override void AppendEntityKeyClause(StringBuilder cb, MxEntityKeyClause kc)
    {
        // Uses the same two column-name pairs as ResolveFieldType, picked by the code's ID; other
        // codes go to the base writer.
        if (FieldCode.Equals(kc.Code.ID, StringTableLoader.GetString(16533)))
        {
            new SqlClauseBuilder.EntityKeyClauseWriter(this, StringTableLoader.GetString(61442), StringTableLoader.GetString(61451)).AppendClause(cb, kc);
        }
        else if (FieldCode.Equals(kc.Code.ID, StringTableLoader.GetString(28147)))
        {
            new SqlClauseBuilder.EntityKeyClauseWriter(this, StringTableLoader.GetString(61675), StringTableLoader.GetString(61694)).AppendClause(cb, kc);
        }
        else
        {
            base.AppendEntityKeyClause(cb, kc);
        }
    }

    /// <summary>
    /// Search result.
    /// </summary>
    internal class SalesStageRecord : SecureRecordBase.BindingCollection
    {
        /// <summary>
        /// Set by CreateSalesStageView. Their ordinals index the getValue function in ApplyValues.
        /// </summary>
        public SecureRecordBase.DataColumn CodeColumn;
        public SecureRecordBase.DataColumn CodeNumberColumn;
        public SecureRecordBase.DataColumn DescriptionColumn;
        public SecureRecordBase.DataColumn DescriptionNumberColumn;

        public SecureRecordBase.DataColumn Column { get; protected set; }

        public SalesStageRecord(string lineId) : base(lineId)
        {
        }

        public override void ReadInto(Func<int, object> getValue, IValue value)
        {
            ApplyValues(getValue, value as SalesStageSetupObject);
        }

        public void ApplyValues(Func<int, object> getValue, SalesStageSetupObject value)
        {
            string code = SecureRecordBase.DataColumn.ToStringOrDefault(getValue(CodeColumn.Ordinal), null);
            SecureRecordBase.DataColumn.ToInt32Value(getValue(CodeNumberColumn.Ordinal), 0);

            // The description stays null when no description column was bound, so such records
            // always clear the value.
            string description;
            if (DescriptionColumn != null)
            {
                description = SecureRecordBase.DataColumn.ToStringOrDefault(getValue(DescriptionColumn.Ordinal), null);
                SecureRecordBase.DataColumn.ToInt32Value(getValue(DescriptionNumberColumn.Ordinal), 0);
            }
            else
            {
                description = null;
            }

            // Example: code "S1" with description "Open" reads the items. Code "S1" with an empty
            // description, or an empty code with any description, clears the value.
            if (string.IsNullOrEmpty(code))
            {
                value.Clear();
            }
            else if (!string.IsNullOrEmpty(description))
            {
                ReadIntoItems(getValue, value);
            }
            else
            {
                value.Clear();
            }
        }

        /// <summary>
        /// Left empty, so remapping this record leaves its columns bound as CreateSalesStageView
        /// set them.
        /// </summary>
        public override void Remap(SqlClauseBuilder builder, SecureRecordBase.NamedSource source, Func<string, string> rename = null)
        {
        }
    }
}
