/*
 * A string value together with an optional display text. A null Value means there is no value,
 * whatever DisplayValue holds. Assign and the value-taking constructors set both texts together,
 * and Clear resets both to null.
 */
namespace QuaneTec.Client.Object
{
	using System;
	
	public class MxString : MxValue
	{
        public MxStringSchema Schema { get; protected set; }
		public override bool HasValue 
		{
			get 
			{
				return Value != null; 
			}
		}
		
		public string Value { get; set; }
		public override string DisplayValue { get; set; }
		
        public MxString()
        {
            Schema = null;
            Value = null;
            DisplayValue = null;
        }

		public MxString(String value)
		{
			Schema = null;
			Value = value;
			DisplayValue = value;
		}
		
		public MxString(MxStringSchema sch)
		{
			Schema = sch;
			Value = null;
			DisplayValue = null;
		}

        public MxString(MxStringSchema sch, string value)
        {
            Schema = sch;
            Value = value;
            DisplayValue = value;
        }
		
		/// <summary>
		/// Only Value is copied, and only when the target has none and this object has one. The
		/// target's DisplayValue is left as it was.
		/// </summary>
		public override void CloneTo (MxObject  v)
		{
			MxString v2 = v as MxString;
			if (v2 == null)
			{
				throw new InvalidCastException();
			}
			
			if (!v2.HasValue && HasValue)
			{
				v2.Value = Value;
			}
		}
		
		protected override object GetValue() { return Value; }

		/// <summary>
		/// Any string, null included, is accepted and the method always returns true. A null
		/// argument leaves the object with no value.
		/// </summary>
		public override bool Assign(string value)
		{
			Value = value;
			DisplayValue = value;
			return true;
		}

		public override  void  Clear()	
		{
			Value = null;
			DisplayValue = null;
		}
		
		/// <summary>
		/// DisplayValue is returned when it is set; otherwise Value is returned.
		/// </summary>
		public string ToDisplayValue()
		{
			return DisplayValue ?? Value;
		}
		
		/// <summary>
		/// A non-null value is wrapped in double quotes, for example Value abc prints as "abc". A
		/// null value prints NoValue.
		/// </summary>
		public override string ToString()
		{
			if (HasValue)
			{
				return string.Format("\"{0}\"", Value);
			}

			return "NoValue";
		}
	}
}
