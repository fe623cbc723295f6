/*
 * Maps schema fields to column bindings for sales process setup records. It handles the key field
 * and one string field itself and passes everything else to the base mapper. The key binding is
 * built from one of two column-name pairs, chosen by DefaultMode. BuildSetupQuery assembles a
 * composite binding: it registers a code column and a name column in a query builder, remaps the
 * nested property bindings onto the source table, and finds or adds lookup columns through the
 * filter helper's delegates. At read time SalesProcessSetupFields turns buffer values into a setup
 * object's key and items.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Valraria.Model;

internal class SalesProcessSetupReader : SalesProcessMapper
{
    /// <summary>
    /// Uses "SP" as the base file number unless the caller gives another.
    /// </summary>
    public SalesProcessSetupReader(IAccessContext context, SqlCommand command, string baseFileNumber = "SP") : base(context, command, baseFileNumber) { }
    /// <summary>
    /// Checks the key field first, then the string field, and otherwise uses the base resolution.
    /// </summary>
    internal override SecureRecordBase.ColumnBinding ResolveFieldType(MxFieldSchema fieldSchema, IScope scope)
    {
        if (fieldSchema.Code.Equals(StringTableLoader.GetString(16879)))
        {
            return ResolveKeyField((KeySchema)fieldSchema);
        }
        if (fieldSchema.Code.Equals(StringTableLoader.GetString(16462)))
        {
            return CreateStringItem((StringSchema)fieldSchema);
        }
        return base.ResolveFieldType(fieldSchema, scope);
    }
    internal SecureRecordBase.ColumnBinding ResolveKeyField(KeySchema schema)
    {
        if (DefaultMode)
        {
            return this.BuildEntityKeyRange<SalesProcessSetupKey>(schema, StringTableLoader.GetString(61675), StringTableLoader.GetString(61694));
        }
        return this.BuildEntityKeyRange<SalesProcessSetupKey>(schema, StringTableLoader.GetString(96815), StringTableLoader.GetString(96827));
    }
    /// <summary>
    /// A null codeColumnName or nameColumnName falls back to default columns resolved by the
    /// mapper, and null aliases fall back the same way. With a null scope no item bindings are
    /// added, so the remap pass has nothing to do.
    /// </summary>
    internal SalesProcessSetupFields BuildSetupQuery(string code, SqlClauseBuilder queryContext, SecureRecordBase.TypedAliasedName sourceTable, string codeColumnName, string nameColumnName, string codeAlias, string nameAlias, SalesProcessSetupSchema schema, IScope scope)
    {
        var variables = new SalesProcessSetupFilter();
        variables.queryContext = queryContext;
        variables.sourceTable = sourceTable;
        variables.codeAlias = codeAlias;
        variables.nameAlias = nameAlias;
        variables.defaultCode = ResolveColumnName(StringTableLoader.GetString(46884));
        variables.defaultName = ResolveColumnName(StringTableLoader.GetString(46883));
        var fields = new SalesProcessSetupFields(code);
        fields.CodeColumn = variables.queryContext.GetOrAddField(codeColumnName ?? variables.defaultCode, true);
        fields.NameColumn = variables.queryContext.GetOrAddField(nameColumnName ?? variables.defaultName, true);
        if (scope != null)
        {
            fields.Items.AddRange((IEnumerable<SecureRecordBase.ColumnBinding>)BuildMultiValueProperties(schema, scope));
        }
        // Each item binding is remapped onto sourceTable, so its columns come from the same source
        // as the code and name.
        fields.Items.ForEach(variables.ApplyTo);
        // An existing column is reused when both its name and its table match caselessly.
        // Otherwise a new one is created: a VarChar column of size 24 for the code, and an Int
        // column for the name lookup.
        fields.CodeLookup = variables.queryContext.FindOrAddFieldWith(variables.codeAlias ?? variables.defaultCode, variables.MatchesCode, variables.CreateCodeColumn);
        fields.NameLookup = variables.queryContext.FindOrAddFieldWith(variables.nameAlias ?? variables.defaultName, variables.MatchesName, variables.CreateOrdinalColumn);
        return fields;
    }

    internal class SalesProcessSetupFields : SecureRecordBase.BindingCollection
    {
        public SecureRecordBase.DataColumn CodeColumn;
        public SecureRecordBase.DataColumn NameColumn;
        public SecureRecordBase.DataColumn CodeLookup;
        public SecureRecordBase.DataColumn NameLookup;
        public SalesProcessSetupFields(string code) : base(code) { }
        /// <summary>
        /// val is cast with as, so FillSetupObject expects a SalesProcessSetupObject.
        /// </summary>
        public override void ReadInto(Func<int, object> get, IValue val)
        {
            FillSetupObject(get, val as SalesProcessSetupObject);
        }
        /// <summary>
        /// A null or empty code clears the object. A key assignment that returns false stops the
        /// read. Items are read only when a lookup column exists and yields a non-empty string:
        /// code "A" with CodeLookup null assigns the key and reads no items.
        /// </summary>
        public void FillSetupObject(Func<int, object> get, SalesProcessSetupObject val)
        {
            string code = SecureRecordBase.DataColumn.ToStringOrDefault(get(CodeColumn.Ordinal), null);
            // The name column is read as an integer, with 0 passed as the fallback.
            int priority = SecureRecordBase.DataColumn.ToInt32Value(get(NameColumn.Ordinal), 0);
            string lookupCode;
            if (CodeLookup != null)
            {
                lookupCode = SecureRecordBase.DataColumn.ToStringOrDefault(get(CodeLookup.Ordinal), null);
                SecureRecordBase.DataColumn.ToInt32Value(get(NameLookup.Ordinal), 0);
            }
            else
            {
                lookupCode = null;
            }
            if (string.IsNullOrEmpty(code))
            {
                val.Clear();
                return;
            }
            if (!val.Key.Assign(code, priority))
            {
                return;
            }
            if (!string.IsNullOrEmpty(lookupCode))
            {
                ReadIntoItems(get, val);
            }
        }
    }

    /// <summary>
    /// Holds the state captured by BuildSetupQuery so its methods can serve as delegates for
    /// ForEach and FindOrAddFieldWith.
    /// </summary>
    private sealed class SalesProcessSetupFilter
    {
        public SqlClauseBuilder queryContext;
        public SecureRecordBase.TypedAliasedName sourceTable;
        public string codeAlias;
        public string defaultCode;
        public string nameAlias;
        public string defaultName;
        internal void ApplyTo(SecureRecordBase.ColumnBinding binding)
        {
            binding.Remap(queryContext, sourceTable, null);
        }
        /// <summary>
        /// Both the column's alias-or-name and its table's alias-or-name must match caselessly; a
        /// null alias falls back to the default name.
        /// </summary>
        internal bool MatchesCode(SecureRecordBase.DataColumn column)
        {
            return ModelHelpers.CaselessSysEqual(column.AliasOrName, codeAlias ?? defaultCode) && ModelHelpers.CaselessSysEqual(column.Table.AliasOrName, sourceTable.AliasOrName);
        }
        internal SecureRecordBase.DataColumn CreateCodeColumn(string name, int ordinal)
        {
            return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)sourceTable, name, ordinal, System.Data.SqlDbType.VarChar, true, 24);
        }
        internal bool MatchesName(SecureRecordBase.DataColumn column)
        {
            return ModelHelpers.CaselessSysEqual(column.AliasOrName, nameAlias ?? defaultName) && ModelHelpers.CaselessSysEqual(column.Table.AliasOrName, sourceTable.AliasOrName);
        }
        internal SecureRecordBase.DataColumn CreateOrdinalColumn(string name, int ordinal)
        {
            return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)sourceTable, name, ordinal, System.Data.SqlDbType.Int, true, -1);
        }
    }
}
