using System.Collections.Generic;
using System.Linq;

using Valraria.Model;

/// <summary>
/// Schema-backed notification message object.
/// </summary>
internal class NotificationMessageObject : MxObject, INotificationMessageObject
{
    #region Fields

    private NotificationMessageSchema _schema;

    #endregion

    #region Properties

    /// <summary>
    /// Schema
    /// </summary>
    public NotificationMessageSchema Schema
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
    public NotificationMessageKey Key
    {
        get
        {
            return Property<NotificationMessageKey>(PropertyCode.APK);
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

    public NotificationMessageObject(NotificationMessageSchema schema)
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
    /// Populates the internal key using the provided value
    /// </summary>
    public void ResetKey(NotificationMessageKey key)
    {
        if (key != null)
        {
            key.CopyTo(Property<NotificationMessageKey>(PropertyCode.APK));
        }
        else
        {
            Property<NotificationMessageKey>(PropertyCode.APK).Clear();
        }
    }


    /// <summary>
    /// Copies contents of this object to another
    /// </summary>
    public override void CopyTo(IObject _to, IScope scope)
    {
        // Only a NotificationMessageObject or a subclass is accepted; anything else throws.
        var to = (_to as NotificationMessageObject);
        if (to == null)
        {
            throw new MxInvalidCastException(_to, Schema.ValrariaType);
        }

        to.Schema = Schema;
        if (scope == null) { scope = this; }

        // A null scope copies everything. Empty nullable values are copied too and clear the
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

        // Subclasses can be equal; other object types never are.
        if (typeof(NotificationMessageObject).IsAssignableFrom(o.GetType()))
        {
            return base.Equals((MxMultiValue)o);
        }
        else
        {
			return false; // avoid cross-equality
		}
    }



    /// <summary>
    /// Gets an ETag for this object, which may have special cases
    /// </summary>
    public override int GetETag()
    {
		// Properties are ordered by key so the hash does not depend on insertion order. The
		// refresh counter is excluded, so changing only it keeps the same tag. The hash starts at
		// 19 and each value folds in as hash*31 + tag; overflow wraps, since the code is unchecked
		// by default.
		int hash = 19;

		// exclude RefreshCounter from etag computation
		foreach (var kv in Properties.OrderBy(kv => kv.Key).Where(kv => kv.Key != PropertyCode.RefreshCounter))
		{
			// Null entries are skipped, so a null property hashes the same as an absent one.
			if (kv.Value != null)
			{
				hash = hash * 31 + kv.Value.GetETag();
			}
		}
		return hash;
    }

	/// <summary>
    /// Provides a string description of the object
    /// </summary>
    public override string ToString()
    {
        // Prefers the PNA value, then the group backup id, then an internal or empty marker.
        var desc = (HasValue) ? (this.HasPropertyValue(PropertyCode.PNA)) ? "[" + this[PropertyCode.PNA].ToString() : (this.HasPropertyValue(PropertyCode.NotificationMessageGroupBackupId)) ? "[" + this[PropertyCode.NotificationMessageGroupBackupId].ToString() : "(INTERNAL) - " : "<EMPTY> - ";
		return desc + " " + base.ToString();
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
