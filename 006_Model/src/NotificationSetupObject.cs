using System.Collections.Generic;

using Valraria.Model;

/// <summary>
/// Schema-backed notification setup object.
/// </summary>
internal class NotificationSetupObject : MxObject, INotificationSetupObject
{
    #region Fields

    private NotificationSetupSchema _schema;

    #endregion

    #region Properties

    /// <summary>
    /// Schema
    /// </summary>
    public NotificationSetupSchema Schema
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
    public NotificationSetupKey Key
    {
        get
        {
            return Property<NotificationSetupKey>(PropertyCode.APK);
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

    public NotificationSetupObject(NotificationSetupSchema schema)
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
	/// The loop body runs at most once; the supplied schema wins, otherwise it is looked up by
	/// code, and an unknown code yields null.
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
    public void ResetKey(NotificationSetupKey key)
    {
        if (key != null)
        {
            key.CopyTo(Property<NotificationSetupKey>(PropertyCode.APK));
        }
        else
        {
            Property<NotificationSetupKey>(PropertyCode.APK).Clear();
        }
    }


    /// <summary>
    /// Copies contents of this object to another
    /// </summary>
    public override void CopyTo(IObject _to, IScope scope)
    {
        // Only a NotificationSetupObject or a subclass is accepted; anything else, including null,
        // throws.
        var to = (_to as NotificationSetupObject);
        if (to == null)
        {
            throw new MxInvalidCastException(_to, Schema.ValrariaType);
        }

        // Schema is shared before copying so property lookups on the target resolve against the
        // same fields.
        to.Schema = Schema;
        if (scope == null) { scope = this; }

        // A null scope copies every property. Values that are empty but nullable are still copied,
        // so they clear the target.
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
        if (typeof(NotificationSetupObject).IsAssignableFrom(o.GetType()))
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
        // Prefers the PNA value, then the group name, then an internal or empty marker.
        var desc = (HasValue) ? (this.HasPropertyValue(PropertyCode.PNA)) ? "[" + this[PropertyCode.PNA].ToString() : (this.HasPropertyValue(PropertyCode.NotificationSetupGroupName)) ? "[" + this[PropertyCode.NotificationSetupGroupName].ToString() : "(INTERNAL) - " : "<EMPTY> - ";
		return desc + " " + base.ToString();
    }
    #endregion

    #region Converters

    /// <summary>
    /// Resolves a local code used in Properties to a global Code member.
    /// </summary>
    protected override string ResolvePropertyCode(ref string fcode)
    {
		// Makes a schema-relative code global before the short code is extracted.
		fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
        return FieldCode.ParseScode(ref fcode, null);
    }
    #endregion
}
