using System;
using System.Collections.Generic;
using Valraria.Model;
using Valraria.Model.Security;

/// <summary>
/// Task object
/// </summary>
internal class TaskObject : MxObject, ITaskObject, ISecDataDescriptor
{
    /// <summary>
    /// Schema object of this object
    /// </summary>
    public TaskSchema Schema { get; protected set; }

    /// <summary>
    /// Full Control field.
    /// </summary>
    public string FullAccess { get; set; }

    /// <summary>
    /// Key object of this object
    /// </summary>
    public TaskKey Key { get { return Property<TaskKey>(FieldName.Id); } }

    /// <summary>
    /// Simple string of this object
    /// </summary>
    public override string DisplayValue { get { return Schema.GetDisplayValue(this); } }

    /// <summary>
    /// Construct an task object of the specified schema.
    /// </summary>
    /// <param name="c">task schema to use</param>
    public TaskObject(TaskSchema c)
    {
        Schema = c;
    }

    /// <summary>
    /// Get object key.
    /// </summary>
    public override MxKey GetKey()
    {
        return Key;
    }

    /// <summary>
    /// Crease field value.
    /// </summary>
    /// <param name="scode">scope code</param>
    /// <param name="fsch">schema field</param>
    protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
    {
        // An explicit field schema wins; otherwise it is looked up by scope code.
        fsch = fsch ?? Schema[scode];

        // An unknown scope code gives a null property rather than an exception.
        return fsch != null ? fsch.CreateObject<IValue>() : null;
    }

    /// <summary>
    /// Setup key
    /// </summary>
    /// <param name="key">key to set or null to clear</param>
    public void ResetKey(TaskKey key)
    {
        // A non-null key is copied into the existing Id property, so callers keep their own key
        // object; null clears the stored key instead.
        if (key != null)
            key.CopyTo(Property<TaskKey>(FieldName.Id));
        else
            Property<TaskKey>(FieldName.Id).Clear();
    }

    /// <summary>
    /// Transfer all data to another object
    /// </summary>
    public override void CopyTo(IObject _to, IScope scope)
    {
        var to = _to as TaskObject;

        // Copying is only allowed between task objects; any other target throws.
        if (to == null)
            throw new MxInvalidCastException(_to, Schema.ValrariaType);

        // The target takes on this schema before its fields are filled, so properties it creates
        // use the same field definitions.
        to.Schema = Schema;

        foreach (string scode in (scope ?? this).GetScope())
        {
            // Fields with no value are copied only when the schema marks them nullable, which lets
            // an empty value clear the target; other empty fields leave the target untouched.
            if (HasPropertyValue(scode) || Schema[scode].Nullable)
                Property<IValue>(scode).CopyTo(to.Property<IValue>(scode));
        }
    }

    /// <summary>
    /// Compare with other object
    /// </summary>
    /// <param name="o">other object</param>
    /// <returns>true if they are equal</returns>
    public override bool Equals(MxObject o)
    {
        if (o == null)
            return false;
        // Subclasses of TaskObject are accepted, so field data alone decides equality.
        if (!typeof(TaskObject).IsAssignableFrom(o.GetType()))
            return false;

        return base.Equals(o);
    }

    /// <summary>
    /// Convert this object to a string
    /// </summary>
    /// <returns>data string</returns>
    public override string ToString()
    {
        // Precedence is CreatedBy, then OwnedBy, then the first field that has a value.
        if (HasPropertyValue(FieldName.CreatedBy))
            return "CreatedBy: " + this[FieldName.CreatedBy].ToString() + ".";
        if (HasPropertyValue(FieldName.OwnedBy))
            return "OwnedBy: " + this[FieldName.OwnedBy].ToString() + ".";
        if (HasValue)
        {
            foreach (string fcode in Properties.Keys)
            {
                if (Properties[fcode].HasValue)
                    return "Field " + fcode + ": " + this[fcode].ToString() + ".";
            }
        }
        return "<unknown object>";
    }

    /// <summary>
    /// Resolve a field code
    /// </summary>
	protected override string ResolvePropertyCode(ref string fcode)
    {
        // A relative code is first made absolute against this schema's code id before the scope
        // code is split off.
        fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
        return FieldCode.ParseScode(ref fcode);
    }
}
