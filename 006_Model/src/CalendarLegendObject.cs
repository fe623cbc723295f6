/*
 * Data object for one calendar legend entry. It keeps field values by property code and makes each
 * one from the field schemas of its CalendarLegendSchema through CreateProperty. Its display text
 * comes from the schema's legend text for this object. CopyTo, ResetKey and Equals copy it, re-key
 * it and compare it only against objects of the same type. ToString builds a short text from the
 * first field that has a value.
 */
using Valraria.Model;

/// <summary>
/// Generated data object for <see cref="CalendarLegendObject"/>
/// </summary>
class CalendarLegendObject : MxObject, ICalendarLegendObject
{
	#region Public properties

	/// <summary>
	/// Schema of this object
	/// </summary>
	public new CalendarLegendSchema Schema { get; protected set; }

	/// <summary>
	/// Key of this object
	/// </summary>
	public CalendarLegendKey Key => Property<CalendarLegendKey>(FieldId.Key_CODE);

	/// <summary>
	/// Display 
	/// </summary>
	public override string DisplayValue => Schema.GetLegendText(this);
	#endregion Public properties

	#region Constructors

	/// <summary>
	/// The schema has to be set here, because Key, DisplayValue, CopyTo and CreateProperty all read
	/// it.
	/// </summary>
	public CalendarLegendObject(CalendarLegendSchema sch) { Schema = sch;}

	#endregion Constructors

	#region Public methods

	public override MxKey GetKey() => Key;

	/// <summary>
	/// Resets the key. If the key is null it clears the key.
	/// </summary>
	/// <param name="key"></param>
	public void ResetKey(CalendarLegendKey key)
	{
		if (key != null)
		{
			// The held key property stays in place, and the given key writes its values into it.
			key.CopyTo(Property<CalendarLegendKey>(FieldId.Key_CODE));
		}
		else
		{
			Property<CalendarLegendKey>(FieldId.Key_CODE).Clear();
		}
	}

	public override void CopyTo(IObject _to, IScope scope)
	{
		CalendarLegendObject to = _to as CalendarLegendObject;
		if (to != null)
		{
			to.Schema = Schema;
			IScope scope2 = scope;
			// With no scope given, the object serves as its own scope, so every property its
			// GetScope lists is copied.
			if (scope == null)
				scope2 = this;
			foreach (string property in scope2.GetScope())
			{
				// An empty property is skipped unless its field schema is nullable, so an empty
				// nullable field still overwrites the target's value.
				if ((!HasPropertyValue(property)) && !Schema[property].Nullable) continue;
				Property<IValue>(property).CopyTo(to.Property<IValue>(property));
			}
		}
		else
			throw new MxInvalidCastException(_to, Schema.ValrariaType);
	}

	public override bool Equals(MxObject o)
	{
		if (o == null)
			return false;

		// Subclasses also pass this type check before the base comparison runs.
		return typeof(CalendarLegendObject).IsAssignableFrom(o.GetType()) ? base.Equals(o) : false;
	}
	#endregion Public methods

	#region Overrides

	protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
	{
		if (fsch == null)
			fsch = Schema[scode];;
		return fsch.CreateObject<IValue>();
	}

	public override string ToString()
	{
		if (HasPropertyValue(FieldId.Name_CODE))
		{
			return "\"" + this[FieldId.Name_CODE].ToString() + "\"";
		}
		else if (HasPropertyValue(FieldId.ReminderBox_CODE))
		{
			return "\"{ReminderBox=" + this[FieldId.HelpID_CODE].ToString() + "}\"";
		}

		else
		{
			if (HasValue)
			{
				foreach (var key in Properties.Keys)
				{
					if (Properties[key].HasValue)
					{
						return "{" + key + "=" + this[key].ToString() + "}";
					}
				}
			}
			return "{Empty}";
		}
	}

	protected override string ResolvePropertyCode(ref string fcode)
	{
		//This could a relative fcode - Compare somehow with our fcode
		fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
		return FieldCode.ParseScode(ref fcode);
	}
	#endregion Overrides
}
