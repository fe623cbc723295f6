/*
 * Turns a data record into a lead object. ReadObject creates the object from Schema and fills it
 * through PopulateObject with the Scope field. With a scope, each binding in Fields reads its
 * column into the matching property, and then a linked key may be copied. Without a scope, only
 * the key is assigned, from columns 0 and 1. Schema, Scope and Fields must be set before rows are
 * read, as LeadSearcher2 does in Read.
 */
using System.Collections.Generic;
using System.Data;

using Valraria.Model;

internal class LeadReaderBase : AccessBase
{
    protected LeadSchema Schema;
    protected IScope Scope;
    protected List<SecureRecordBase.ColumnBinding> Fields;

    public LeadReaderBase(IAccessContext context) : base(context)
    {
        Schema = ModelHelpers.GetSchema<LeadSchema>(context);
    }

    public LeadObject ReadObject(IDataRecord record)
    {
        LeadObject obj = Schema.CreateObject<LeadObject>();
        PopulateObject(obj, record, Scope);
        return obj;
    }

    public bool PopulateObject(ILeadObject obj, IDataRecord record, IScope scope)
    {
        // Wraps the record indexer as a Func<int, object>, the shape that AssignKey and
        // ApplyValues take.
        object Value(int c) => record[c];

        // key
        if (scope != null)
            ApplyValues(Value, scope, obj);
        else if (!AssignKey(Value, obj.Key))
            return false;

        return true;
    }

    /// <summary>
    /// Reads column 0 as the string part and column 1 as the integer part of the key. Returns false
    /// if Assign rejects them, otherwise whether the key now holds a value.
    /// </summary>
    public bool AssignKey(System.Func<int, object> getValue, LeadKey key)
    {
        string oid = SecureRecordBase.DataColumn.ToStringValue(getValue(0), null);
        int litem = SecureRecordBase.DataColumn.ToInt32Value(getValue(1), null);

        if (!key.Assign(oid, litem))
            return false;

        return key.HasValue;
    }

    public void ApplyValues(System.Func<int, object> getValue, IScope scope, ILeadObject obj)
    {
        foreach (var a in Fields)
            a.ReadInto(getValue, obj[a.ID]);

        // The link step needs both named properties in scope and a value in the second. Then that
        // object's key is copied into the key property named first.
        if (!scope.Contains(StringTableLoader.GetString(54704)))
            return;

        if (!scope.Contains(StringTableLoader.GetString(54715)))
            return;

        if (!obj.HasPropertyValue(StringTableLoader.GetString(54715)))
            return;

        // link
        obj.Property<AbEntryKey>(StringTableLoader.GetString(54704)).Assign(
            obj.Property<AbEntryObject>(StringTableLoader.GetString(54715)).Key);
    }
}
