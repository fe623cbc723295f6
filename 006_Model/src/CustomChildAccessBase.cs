/*
 * Turns data record columns into custom child objects, and turns object values back into command
 * parameter slots. When a scope is present, each column binding in fields copies its column into
 * the object's matching value. Without a scope, only the key is filled, from columns 0 and 1.
 * Subclasses must fill fields before any scoped read or write.
 */
using Valraria.Model;
using System;
using System.Collections.Generic;
using System.Data;

internal class CustomChildAccessBase : AccessBase
{
    protected CustomChildSchema schema;
    protected IScope scope;
    /// <summary>
    /// Column bindings for the scoped properties. SetScopeValues and WriteValues both loop over
    /// this list, so it must be assigned before either of them runs.
    /// </summary>
    protected List<SecureRecordBase.ColumnBinding> fields;

    public CustomChildAccessBase(IAccessContext c) : base(c)
    {
        schema = ModelHelpers.GetSchema<CustomChildSchema>(c);
    }

    /// <summary>
    /// Fills an existing object from the current row. With a scope, every bound column is read and
    /// the result is always true. Without a scope, the result depends on whether the key columns
    /// give a valid key.
    /// </summary>
    public bool MatchRecord(ICustomChildObject o, IDataRecord reader, IScope scope)
    {
        object readColumn(int k)
        {
            return reader[k];
        }

        if (scope != null)
        {
            SetScopeValues(readColumn, scope, o);
        }
        else if (!AssignKey(readColumn, o.Key))
        {
            return false;
        }

        return true;
    }

    public CustomChildObject BuildObject(IDataRecord reader)
    {
        object readColumn(int e)
        {
            return reader[e];
        }

        CustomChildObject obj = schema.CreateObject<CustomChildObject>();
        // Checks the scope field stored on the instance, not a parameter. Returns null when there
        // is no scope and the key cannot be assigned.
        if (scope != null)
        {
            SetScopeValues(readColumn, scope, obj);
        }
        else if (!AssignKey(readColumn, obj.Key))
            return null;

        return obj;
    }

    public bool AssignKey(Func<int, object> colReader, CustomChildKey key)
    {
        // Column 0 is the string id and column 1 is an Int32. Assign can reject the pair, and an
        // accepted pair can still leave the key without a value.
        var id = SecureRecordBase.DataColumn.ToStringValue(colReader(0), null);
        var o = SecureRecordBase.DataColumn.ToInt32Value(colReader(1), null);

        if(!key.Assign(id, o))
        {
            return false;
        }          

        return key.HasValue;
    }

    public void SetScopeValues(Func<int, object> colReader, IScope scope, ICustomChildObject o)
    {
        foreach (var colDef in fields)
        {
            colDef.ReadInto(colReader, o[colDef.ID]);
        }
    }


    public void WriteValues(ICustomObject obj, IScope s, object[] parameters)
    {
        foreach(var colDef in fields)
        {
            // Each binding writes into the parameter index it supplies, taking the value from the
            // object's property with the binding's ID.
            colDef.WriteFrom((params_idx, val) => parameters[params_idx] = val, ((IMultiValue)obj).Property<IValue>(colDef.ID));
        }
    }


    public void SetSecurity(Valraria.Model.Security.ISecContext ctx)
    {            
    }

}
