using Valraria.Model.Properties;
using System.Collections.Generic;

using Valraria.Model;

/// <summary>
/// Schema-backed event object.
/// </summary>
internal class EventObject : MxObject, IEventObject
{
    #region Fields

    private EventSchema _schema;

    #endregion

    #region Properties

    /// <summary>
    /// Schema
    /// </summary>
    public EventSchema Schema
    {
        get
        {
            return _schema;
        }
        protected set
        {
            _schema = value;
        }
    }

    /// <summary>
    /// Primary key.
    /// </summary>
    public EventKey Key
    {
        get
        {
            return Property<EventKey>(PropertyCode.APK);
        }
    }

    /// <summary>
    /// Display value.
    /// </summary>
	public override string DisplayValue
    {
        get
        {
			return Schema.GetDisplayValue(this);
        }
    }

    #endregion

    public EventObject(EventSchema schema)
    {
        Schema = schema;
    }

    /// <summary>
    /// Gets the key for this object
    /// </summary>
    public override MxKey GetKey()
    {
        return Key;
    }

    /// <summary>
    /// Populates the internal key using the provided value
    /// </summary>
    public void ResetKey(EventKey key)
    {
        if (key != null)
        {
            key.CopyTo(Property<EventKey>(PropertyCode.APK));
        }
        else
        {
            Property<EventKey>(PropertyCode.APK).Clear();
        }
    }


    /// <summary>
    /// Copies contents of this object to another
    /// </summary>
    public override void CopyTo(IObject o, IScope scope = null)
    {
        var to = (o as EventObject);
        if (to == null)
        {
            throw new MxInvalidCastException(o, Schema.ValrariaType);
        }

        // Schema is shared first so property lookups on the target resolve against the same
        // fields.
        to.Schema = Schema;
        if (scope == null) { scope = this; }

        // A null scope copies all properties. Empty nullable values are copied too, so they clear
        // the target.
        foreach (var id in scope.GetScope())
        {
            if ((this.HasPropertyValue(id) || Schema[id].Nullable))
            {
            	this.Property<IValue>(id).CopyTo(to.Property<IValue>(id));
            }
        }
    }



    #region Equals / ToString

    /// <summary>
    /// Assesses equality with another object.
    /// </summary>
    public override bool Equals(MxObject o)
    {
        if (o == null)
        {
            return false;
        }

        // Subclasses can be equal; other object types never are.
        if (typeof(EventObject).IsAssignableFrom(o.GetType()))
        {
            return base.Equals((MxMultiValue)o);
        }
        else
        {
			return false; // avoid cross-equality
		}
    }



    /// <summary>
    /// The supplied schema wins, otherwise it is looked up by code; an unknown code yields null.
    /// </summary>
    protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
    {
        while (fsch == null)
        {
			if ((fsch = Schema[scode]) == null)
			{
				return null;
			}
        }

        return fsch.CreateObject<IValue>();
    }


	/// <summary>
    /// Provides a string description of the object
    /// </summary>
    public override string ToString()
    {
        // Unlike the other objects, a PNA or Subject value is shown even if HasValue is false, and
        // the result is bracketed on both sides.
        if (this.HasPropertyValue(PropertyCode.PNA))
        {
            return "[" + this[PropertyCode.PNA].ToString() + "]";
        }
        if (this.HasPropertyValue(PropertyCode.Subject))
        {
            return "[" + this[PropertyCode.Subject].ToString() + "]";
        }
		if (HasValue)
		{
			// attempt to find first non-empty field
            foreach (string id in Properties.Keys)
			{
				if (Properties[id].HasValue)
				{
					return Strings.ItemToStringPrefix + id + Strings.ItemToStringFormat + this[id].ToString() + Strings.ItemToStringSuffix;
				}
			}
		}
		return "";
    }
    #endregion

    #region Converters

    /// <summary>
    /// Resolves a local code used in Properties to a global Code member.
    /// </summary>
    protected override string ResolvePropertyCode(ref string fcode)
    {
		fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
        return FieldCode.ParseScode(ref fcode, null);
    }
    #endregion
}
