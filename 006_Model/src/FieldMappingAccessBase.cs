/*
 * Shared base for field-mapping readers that turns data records into objects. The constructor
 * loads the schema from the access context, and subclasses set scope and mappedFields before any
 * row is read. ReadObject builds a new object from one record. When a scope is set, it fills the
 * scoped fields through the column bindings; otherwise it fills only the integer key from column
 * 0. ExtractValues runs the same bindings the other way, copying object properties into an array
 * by column index.
 */
using Valraria.Model;
using Valraria.Model.Query;
using Valraria.Model.Security;
using System;
using System.Collections.Generic;
using System.Data;

internal class FieldMappingAccessBase : AccessBase
{
    protected FieldMappingSchema schema;
    protected IScope scope;
    protected List<SecureRecordBase.ColumnBinding> mappedFields;
    protected ISecContext securityContext;

    public FieldMappingAccessBase(IAccessContext c)
        : base(c)
    {
        schema = ModelHelpers.GetSchema<FieldMappingSchema>(c);
    }

    /// <summary>
    /// When scope is null and column 0 yields no integer, the record is rejected and null is
    /// returned instead of an object.
    /// </summary>
    public FieldMappingObject ReadObject(IDataRecord c)
    {
        FieldMappingObject o = schema.CreateObject<FieldMappingObject>();
        if (scope != null)
        {
            WriteFields(i => c[i], scope, o);
        }
        else
            if (!AssignKey(i => c[i], o.Key))
                return null;

        return o;
    }
    public bool AssignKey(Func<int, object> c, FieldMappingKey d)
    {
        d.Assign(SecureRecordBase.DataColumn.ToInt32Value(c(0), default(int?)));
        return d.HasValue;
    }
    public void WriteFields(Func<int, object> c, IScope d, FieldMappingObject e)
    {
        foreach (SecureRecordBase.ColumnBinding item in mappedFields)
        {
            item.ReadInto(c, e[item.ID]);
        }
    }

    public void ExtractValues(IFieldMappingObject c, IScope d, object[] e)
    {
        foreach (SecureRecordBase.ColumnBinding item in mappedFields)
        {
            item.WriteFrom(delegate (int g, object h)
            {
                e[g] = h;
            }, c.Property<IValue>(item.ID));
        }
    }

    public void SetSecurity(ISecContext ctx)
    {
    }
}
