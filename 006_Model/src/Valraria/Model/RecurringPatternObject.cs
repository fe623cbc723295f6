/*
 * Holds a recurring pattern's values as schema-defined properties, with the key kept as one of
 * them. CopyTo moves values to another instance of this class, and CreateProperty and
 * ResolvePropertyCode both look fields up through Schema, so Schema must be set first.
 * DisplayValue is always null, so ToString is the readable label.
 */
using System;
using System.Collections.Generic;

namespace Valraria.Model
{
	public class RecurringPatternObject : MxObject
	{
		public override string DisplayValue
		{
			get
			{
				return null;
			}
		}

		public RecurringPatternSchema Schema { get; protected set; }
		public RecurringPatternKey Key { get { return Property<RecurringPatternKey>(ModelHelpers.Property); } }

		public RecurringPatternObject(RecurringPatternSchema sch)
		{
			Schema = sch;
		}

		public override MxKey GetKey()
		{
			return Key;
		}

		public void ResetKey(RecurringPatternKey key)
		{
			if (key != null) key.CopyTo(Property<RecurringPatternKey>(ModelHelpers.Property));
			else Property<RecurringPatternKey>(ModelHelpers.Property).Clear();
		}

		public override void CopyTo(IObject o, IScope scope = null)
		{
			var obj = o as RecurringPatternObject;
			// The target's schema is replaced by this one before values are copied, so both
			// objects then share it.
			if (obj == null) throw new MxInvalidCastException(o, Schema.ValrariaType);

			obj.Schema = Schema;

			// With no scope given, the object's own scope decides which properties are copied.
			foreach (string s in (scope ?? this).GetScope())
			{
				// Properties with no value are skipped unless their field is nullable; a nullable
				// empty value is still copied and overwrites the target.
				if (!HasPropertyValue(s) && !Schema[s].Nullable) continue;
				Property<IValue>(s).CopyTo(obj.Property<IValue>(s));
			}
		}

		public override bool Equals(MxObject o)
		{
			if (o == null) return false;
			if (typeof(RecurringPatternObject).IsAssignableFrom(o.GetType())) return base.Equals(o);
			return false;
		}

		protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
		{
			// Returns null when the schema has no field for scode; when fsch is supplied it is
			// used directly.
			while (fsch == null)
			{
				fsch = Schema[scode];
				if (fsch == null) return null;
			}
			return fsch.CreateObject<IValue>();
		}

		/// <summary>
		/// Picks the first label available: the ID, then nextDate, then the first property holding
		/// a value, and otherwise Object.Empty.
		/// </summary>
		public override string ToString()
		{
			while (HasPropertyValue(MxValue.ID_CODE)) return MxValue.ID_CODE + ": " + this[MxValue.ID_CODE].ToString() + ", ";
			if (HasPropertyValue("nextDate")) return "NextDate: " + ((DateTimeField)this["nextDate"]).ToString() + ", ";
			if (HasValue)
			{
				foreach (string s in this.Properties.Keys)
				{
					if (this.Properties[s].HasValue) return "Has" + s + ": " + this[s].ToString() + ", ";
				}
			}
			return "Object.Empty";
		}

		protected override string ResolvePropertyCode(ref string fcode)
		{
			fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
			return FieldCode.ParseScode(ref fcode, null);
		}
	}
}
