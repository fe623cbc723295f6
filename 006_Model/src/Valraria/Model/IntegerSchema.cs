/*
 * Describes an integer field: optional lower and upper bounds, the query operators it offers, and
 * how its values are created, checked, shown and sorted. CreateObject builds IntegerValue or
 * IntegerField instances that keep this schema and call back into GetDisplayValue and GetSortValue
 * for their display and sort strings. Validate checks a value against the bounds, and
 * GetAttributes publishes those bounds. GetSortValue turns an int into a string so that string
 * order can stand in for numeric order.
 */
using Valraria.Model.Serialization;
using System;
using System.Runtime.Serialization;

namespace Valraria.Model
{
	[ Serializable(), DataContract(Namespace="http://uri.w3.org/"

	)]
	public class IntegerSchema:MxFieldSchema
	{
		/// <summary>
		/// Null means no bound on that side; a lifted comparison against null is false, so Validate
		/// skips that check.
		/// </summary>
		private int? minValue;

		private int? maxValue;

		[ InternalValue(), Newtonsoft.Json.JsonIgnore()]

		public override string ValrariaType { get { return StringTable.GetString( 60740); } } 
		public int? MinValue
		{
			get
			{
				return minValue;
			}
			set
			{
				minValue= value;
			}
		}

		public int? MaxValue
		{
			get
			{
				return maxValue;
			}
			set
			{
				maxValue= value;
			}
		}

		public IntegerSchema( IAccessContext ctx, FieldCode code):base( ctx, code )
		{
			this.MinValue= null;
			this.MaxValue= null;
		}

		/// <summary>
		/// Makes the field read-only, queryable with the default operators and not aggregatable;
		/// the bounds keep their null defaults.
		/// </summary>
		public IntegerSchema( IAccessContext ctx, FieldCode code, MxFunction fx, MxFieldSchema baseType):base( ctx, code, fx, baseType )
		{
			this.Assignable= false;
			this.Queryable= QueryOperators;
			this.Aggregatable= null;
		}

		public override string[] GetDefaultOperators()
		{
			return QueryOperators;
		}

		public static string[] QueryOperators
		{
			get
			{
				// A fresh array is built on each call, so a caller that changes it does not alter
				// what other callers get.
				return new string[] { StringTable.GetString( 18245), StringTable.GetString( 18241), StringTable.GetString( 31543), StringTable.GetString( 31550), StringTable.GetString( 31430), StringTable.GetString( 31426), StringTable.GetString( 31438), StringTable.GetString( 31434), StringTable.GetString( 18253), StringTable.GetString( 18249) };
			}
		}

		public override T CreateObject<T>()
		{
			if(typeof(T) == typeof(IIntegerValue))
				return new IntegerValue( this) as T;
			else
				return new IntegerField( this) as T;
		}

		public override void GetAttributes(Attributes attrb)
		{
			// Both keys are always written, with null standing for an unset bound.
			if(MinValue != null)
				attrb.SetValue( StringTable.GetString( 27021), MinValue.Value);
			else
				attrb.SetValue( StringTable.GetString( 27021), null);

			if(MaxValue != null)
				attrb.SetValue( StringTable.GetString( 27030), MaxValue.Value);
			else
				attrb.SetValue( StringTable.GetString( 27030), null);

		}

		public override bool Equals(object obj)
		{
			if(object.ReferenceEquals( this, obj))
			{
				return true;
			}
			return base.Equals( obj);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override bool Validate(IValue v, ref string msg)
		{
			if(typeof(IIntegerValue).IsAssignableFrom(v.GetType()))
			{
				// Both bounds at zero turns range checking off; for example, Min 0 and Max 0
				// accept -7.
				if(MinValue == 0 && MaxValue == 0)
					return true;
				IIntegerValue int2= (IIntegerValue)v;
				if(int2.HasValue && int2.Value < MinValue)
				{
					// Only the first failure message is kept; a msg that is already set is left as
					// it is.
					if(msg == null)
						msg= string.Format( StringTable.GetString( 60745), Code.ID, int2.Value, MinValue);
					return false;
				}
				if( int2.HasValue && int2.Value > MaxValue)
				{
					if(msg == null)
						msg= string.Format( StringTable.GetString( 60686), Code.ID, int2.Value, MaxValue);
					return false;
				}
				return true;
			}
			return false;
		}

		public virtual String GetDisplayValue(IIntegerValue o)
		{
			if(ModelHelpers.HasValue(o))
			{
				return o.Value.ToString();
			}
			return StringTable.GetString( 17741);
		}

		public String GetSortValue(IIntegerValue val)
		{
			if(ModelHelpers.HasValue(val))
			{
				return GetSortValue(val.Value);
			}
			return StringTable.GetString( 17741);
		}

		public static String GetSortValue(int v)
		{
			if(v < 0)
			{
				// Negatives are mapped into the non-negative range: -5 becomes 2147483647 - 5 =
				// 2147483642, so more negative values get smaller numbers before formatting.
				return string.Format( StringTable.GetString( 26902), (int.MaxValue - System.Math.Abs(v)).ToString( StringTable.GetString( 26899)));
			}
			return string.Format( StringTable.GetString( 26911), v.ToString( StringTable.GetString( 26899)));
		}

	} 

}
