using System.Collections.Generic;

using Valraria.Model;

/// <summary>
/// Schema-backed notification target object.
/// </summary>
internal class NotificationTargetObject : MxObject, INotificationTargetObject
{
    #region Fields

    private NotificationTargetSchema _schema;

    #endregion

    #region Properties

    /// <summary>
    /// Schema
    /// </summary>
    public NotificationTargetSchema Schema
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
    public NotificationTargetKey Key
    {
        get
        {
            return Property<NotificationTargetKey>(PropertyCode.APK);
        }
    }

    /// <summary>
    /// Display value.
    /// </summary>
	public override string DisplayValue
    {
        get
        {
			return null;
        }
    }

    #endregion

    public NotificationTargetObject(NotificationTargetSchema schema)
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
	/// The loop body runs at most once; a caller-supplied schema is used as is, otherwise it is
	/// looked up by code, and an unknown code yields null rather than a property.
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
    /// Populates the internal key using the provided value
    /// </summary>
    public void ResetKey(NotificationTargetKey key)
    {
        if (key != null)
        {
            key.CopyTo(Property<NotificationTargetKey>(PropertyCode.APK));
        }
        else
        {
            Property<NotificationTargetKey>(PropertyCode.APK).Clear();
        }
    }


    /// <summary>
    /// Copies contents of this object to another
    /// </summary>
    public override void CopyTo(IObject _to, IScope scope)
    {
        // Only another NotificationTargetObject or a subclass is accepted; anything else,
        // including null, throws.
        var to = (_to as NotificationTargetObject);
        if (to == null)
        {
            throw new MxInvalidCastException(_to, Schema.ValrariaType);
        }

        // The target takes this object's schema first, so the property lookups that follow resolve
        // against the same fields.
        to.Schema = Schema;
        if (scope == null) { scope = this; }

        // A null scope copies every property of this object. A property is copied when it has a
        // value, or when its field is nullable, so an empty nullable value still overwrites the
        // target.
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

        // Subclasses compare equal by value, but any other object type never does, even with
        // matching properties.
        if (typeof(NotificationTargetObject).IsAssignableFrom(o.GetType()))
        {
            return base.Equals((MxMultiValue)o);
        }
        else
        {
			return false; // avoid cross-equality
		}
    }



	/// <summary>
    /// Provides a string description of the object
    /// </summary>
    public override string ToString()
    {
        // Prefers the PNA value with a leading bracket, then falls back to an internal or empty
        // marker.
        var desc = (HasValue) ? (this.HasPropertyValue(PropertyCode.PNA)) ? "[" + this[PropertyCode.PNA].ToString() : "(INTERNAL) - " : "<EMPTY> - ";
		return desc + " " + base.ToString();
    }
    #endregion

    #region Converters

    /// <summary>
    /// Resolves a local code used in Properties to a global Code member.
    /// </summary>
    protected override string ResolvePropertyCode(ref string fcode)
    {
		// Turns a code relative to this schema into a global one before the short code is
		// extracted.
		fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
        return FieldCode.ParseScode(ref fcode, null);
    }
    #endregion
}
