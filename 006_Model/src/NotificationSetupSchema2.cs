/*
 * Binds schema fields to accessors over this builder's columns. ResolveFieldType dispatches on a
 * field's code to typed key accessors, a read-only target mapping or a string accessor, and hands
 * every other field to the base class. The accessors fetch their columns through GetOrAddField,
 * using the logical names that ResolveColumnName accepts.
 */
using System;
using Valraria.Model;

internal partial class NotificationSetupSchema2 : SqlClauseBuilder {

    /// <summary>
    /// The table name comes from the caller. The last base argument, the alias in
    /// ReportQuerySchema's matching constructor, is fixed.
    /// </summary>
    public NotificationSetupSchema2(IAccessContext context, System.Data.SqlClient.SqlCommand command, string tableName)
        : base(context, command, tableName, StringTableLoader.GetString(17144)) {
    }

    /// <summary>
    /// Each branch casts the field to the schema type its code implies, so a field of another type
    /// throws InvalidCastException.
    /// </summary>
    internal override SecureRecordBase.ColumnBinding ResolveFieldType(MxFieldSchema field, IScope position) {
        if (FieldCode.Equals(field.Code.FID, StringTableLoader.GetString(189773)))
            return CreateInt64KeyAccessor<NotificationMessageKey>((KeySchema)field);

        if (FieldCode.Equals(field.Code.FID, StringTableLoader.GetString(189798)))
            return CreateInt32KeyAccessorDefault<NotificationSetupKey>((MxInt32KeySchema)field);

        if (FieldCode.Equals(field.Code.FID, StringTableLoader.GetString(189700)))
            return CreateTargetLookup((NotificationTargetSchema)field, position);

        if (FieldCode.Equals(field.Code.FID, StringTableLoader.GetString(189720)))
            return CreateInt32KeyAccessorDefault<NotificationTargetKey>((MxInt32KeySchema)field);

        if (FieldCode.Equals(field.Code.FID, StringTableLoader.GetString(189759)))
            return CreateKeyFieldAccessor((KeySchema)field, StringTableLoader.GetString(90875), StringTableLoader.GetString(189661), StringTableLoader.GetString(189670));

        if (field.Code.Equals((object)StringTableLoader.GetString(16462)))
            return CreateStringColumn((StringSchema)field);

        return base.ResolveFieldType(field, position);
    }

    /// <summary>
    /// This logical name resolves only under the gated context name, as ResolveColumnName shows.
    /// </summary>
    internal StringAccessor CreateStringColumn(StringSchema field) => new StringAccessor(StringTableLoader.GetString(16462), GetOrAddField(StringTableLoader.GetString(17855), true)) { DefaultValue = "" };

    protected SecureRecordBase.ColumnBinding CreateTargetLookup(NotificationTargetSchema field, IScope position) {
        var targetKey = new ReadOnlyTargetMapping(field) { 
            ReadOnly = true
        };

        // A null position takes this branch, but not the XML branch below, because null?.Contains
        // gives null, which is not equal to true. So null yields one item, a position holding both
        // names yields two, and one holding neither yields none.
        if (position == null || position.Contains(StringTableLoader.GetString(16533))) {
            MxFieldSchema keyField = field[StringTableLoader.GetString(16879)];
            SecureRecordBase.DataColumn keyColumn = GetOrAddField(StringTableLoader.GetString(133053), true);
            targetKey.Items.Add(this.CreateInt32KeyAccessor<NotificationTargetKey>(keyField.Code.ID, keyColumn, false));
        }

        if (position?.Contains(StringTableLoader.GetString(54810)) == true) {
            MxFieldSchema keyField = field[StringTableLoader.GetString(109819)];
            SecureRecordBase.DataColumn keyColumn = GetOrAddField(StringTableLoader.GetString(189675), true);
            targetKey.Items.Add(CreateXmlAccessor((XmlSchema)keyField, keyColumn));
        }            

        return targetKey;
    }

}
