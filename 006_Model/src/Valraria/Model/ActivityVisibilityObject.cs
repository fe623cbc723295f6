/*
 * Data object for one activity visibility entry, made by ActivityVisibilitySchema.CreateObject,
 * which keeps its field values by property code. Its display text is the Name field, or an empty
 * string when Name has no value. CopyTo, ResetKey and Equals copy, re-key and compare it only
 * against objects of the same type. CreateProperty makes each field value from the field schemas
 * that the schema registers.
 */
namespace Valraria.Model
{
	/// <summary>
	/// Generated data object for <see cref="Valraria.Model.ActivityVisibilityObject"/>
	/// </summary>
	public class ActivityVisibilityObject : MxObject, IActivityVisibilityObject
	{
		#region Public properties

		/// <summary>
		/// Schema of this object
		/// </summary>
		public new ActivityVisibilitySchema Schema { get; protected set; }

		/// <summary>
		/// Key of this object
		/// </summary>
		public ActivityVisibilityKey Key => Property<ActivityVisibilityKey>(FieldId.Key_CODE);

		/// <summary>
		/// Display 
		/// </summary>
		public override string DisplayValue => GetValueOrDefault(FieldId.Name_CODE, (IStringValue v) => ModelHelpers.HasValue(v) ? v.Value : "");
		#endregion Public properties

		#region Constructors

		public ActivityVisibilityObject(ActivityVisibilitySchema sch) { Schema = sch;}

		#endregion Constructors

		#region Public methods

		public override MxKey GetKey() => Key;

		/// <summary>
		/// Resets the key. If the key is null it clears the key.
		/// </summary>
		/// <param name="key"></param>
		public void ResetKey(ActivityVisibilityKey key)
		{
			if (key != null)
			{
				key.CopyTo(Property<ActivityVisibilityKey>(FieldId.Key_CODE));
			}
			else
			{
				// A null key clears the held key property in place rather than replacing it.
				Property<ActivityVisibilityKey>(FieldId.Key_CODE).Clear();
			}
		}

		public override void CopyTo(IObject _to, IScope scope)
		{
			ActivityVisibilityObject to = _to as ActivityVisibilityObject;
			if (to != null)
			{
				// The target takes this schema before the loop, so any property it creates on
				// demand uses the same field schemas.
				to.Schema = Schema;
				IScope scope2 = scope;
				if (scope == null)
					scope2 = this;
				foreach (string property in scope2.GetScope())
				{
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

			return typeof(ActivityVisibilityObject).IsAssignableFrom(o.GetType()) ? base.Equals(o) : false;
		}
		#endregion Public methods

		#region Overrides

		protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
		{
			// With no field schema supplied, it is looked up on the object schema by short code,
			// and the ref parameter hands it back to the caller.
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
			else
			{
				if (HasValue)
				{
					foreach (var key in Properties.Keys)
					{
						if (Properties[key].HasValue)
						{
							// This returns at the first property that has a value, so the text
							// depends on the order of the Properties keys.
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
}
