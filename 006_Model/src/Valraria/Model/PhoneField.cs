/*
 * Phone field stored as a set of named sub-properties, each created from the matching sub-schema
 * of its PhoneSchema. Property codes are resolved relative to the schema's own code, and values
 * are made by that sub-schema's CreateObject. IsEmpty, GetHashCode and Compact look at a small set
 * of string properties and one boolean property. Compact strips from this field each property that
 * matches the given field and restores on the given field each property that differs, so the two
 * end up holding only their differences.
 */
using Valraria.Model.Serialization;
using System;
using System.Runtime.Serialization;

namespace Valraria.Model
{
	[ Serializable(), DataContract(Namespace="http://uri.w3.org/"

	)]
	public class PhoneField:MxMultiValue, IPhoneField
	{
		private PhoneSchema schema;

		public PhoneSchema Schema
		{
			get
			{
				return schema;
			}
			protected set
			{
				schema= value;
			}
		}

		public override String DisplayValue
		{
			get
			{
				return Schema.GetDisplayValue( this);
			}
		}

		public PhoneField( PhoneSchema schema)
		{
			this.Schema= schema;
		}

		protected override string ResolvePropertyCode(ref string fcode)
		{
			// First the code is made relative to this schema's ID, then ParseScode takes the
			// sub-property code from it and may rewrite fcode through ref.
			fcode= FieldCode.ParseRelative( fcode, Schema.Code.ID);
			return FieldCode.ParseScode( ref fcode, null);
		}

		protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
		{
			// A fsch passed in by the caller is used as it is. Otherwise the loop runs at most
			// once: it finds the sub-schema, or returns null for an unknown code.
			while(fsch == null)
			{
				fsch= Schema[scode];
				if(fsch == null)
				{
					return null;
				}
			}
			return fsch.CreateObject<IValue>();
		}

		public bool IsEmpty()
		{
			// Any non-empty string property, or a true boolean property, makes the field
			// non-empty; a false boolean counts as empty.
			if(HasPropertyValue( StringTable.GetString( 28560)) && !string.IsNullOrEmpty(Property<StringValue>( StringTable.GetString( 28560)).Value))
			{
				return false;
			}
			if(HasPropertyValue( StringTable.GetString( 18395)) && !string.IsNullOrEmpty(Property<StringValue>( StringTable.GetString( 18395)).Value))
			{
				return false;
			}
			if(HasPropertyValue( StringTable.GetString( 9014)) && !string.IsNullOrEmpty(Property<StringValue>( StringTable.GetString( 9014)).Value))
			{
				return false;
			}
			if(HasPropertyValue( StringTable.GetString( 17697)) && Property<BooleanFieldValue>( StringTable.GetString( 17697)).Value)
			{
				return false;
			}
			return true;
		}

		public override void Compact(IValue o)
		{
			PhoneField phoneField = o as PhoneField;
			if(phoneField != null)
			{
				// All of o's values are captured before o.Clear() wipes them, so they can be put
				// back one by one.
				bool? defaultFlag;
				if(phoneField.HasPropertyValue( StringTable.GetString( 17697)))
				{
					defaultFlag= phoneField.Property<BooleanFieldValue>( StringTable.GetString( 17697)).Value;
				}
				else
				{
					defaultFlag= null;
				}
				string phoneType= phoneField.HasPropertyValue( StringTable.GetString( 18395)) ? phoneField.Property<StringValue>( StringTable.GetString( 18395)).Value : null;
				string phoneCountry= phoneField.HasPropertyValue( StringTable.GetString( 28560)) ? phoneField.Property<StringValue>( StringTable.GetString( 28560)).Value : null;
				string phoneExtension= phoneField.HasPropertyValue( StringTable.GetString( 9014)) ? phoneField.Property<StringValue>( StringTable.GetString( 9014)).Value : null;
				string phoneFormat= phoneField.HasPropertyValue( StringTable.GetString( 16462)) ? phoneField.Property<StringValue>( StringTable.GetString( 16462)).Value : null;
				phoneField.Clear();
				// Example: if this is true and o is true, this flag is cleared and o's stays
				// cleared; if this is false and o is true, o gets true back.
				if(!this.Property<BooleanFieldValue>( StringTable.GetString( 17697)).HasValue || !this.Property<BooleanFieldValue>( StringTable.GetString( 17697)).Value.Equals( defaultFlag))
				{
					if(defaultFlag == null)
						phoneField.Property<BooleanFieldValue>( StringTable.GetString( 17697)).Clear();
					else
						phoneField.Property<BooleanFieldValue>( StringTable.GetString( 17697)).Value= (bool) defaultFlag;
				}
				else
				{
					this.Property<BooleanFieldValue>( StringTable.GetString( 17697)).Clear();
				}
				// When this holds the same string, this drops it; otherwise o gets its old value
				// back, even null. A property that is empty on this always goes back to o.
				if(this.Property<StringValue>( StringTable.GetString( 18395)).HasValue && this.Property<StringValue>( StringTable.GetString( 18395)).Value.Equals( phoneType))
					this.Property<StringValue>( StringTable.GetString( 18395)).Clear();
				else
					phoneField.Property<StringValue>( StringTable.GetString( 18395)).Value= phoneType;
				if(this.Property<StringValue>( StringTable.GetString( 28560)).HasValue && this.Property<StringValue>( StringTable.GetString( 28560)).Value.Equals( phoneCountry))
					this.Property<StringValue>( StringTable.GetString( 28560)).Clear();
				else
					phoneField.Property<StringValue>( StringTable.GetString( 28560)).Value= phoneCountry;
				if(this.Property<StringValue>( StringTable.GetString( 9014)).HasValue && this.Property<StringValue>( StringTable.GetString( 9014)).Value.Equals( phoneExtension))
					this.Property<StringValue>( StringTable.GetString( 9014)).Clear();
				else
					phoneField.Property<StringValue>( StringTable.GetString( 9014)).Value= phoneExtension;
				if(this.Property<StringValue>( StringTable.GetString( 16462)).HasValue && this.Property<StringValue>( StringTable.GetString( 16462)).Value.Equals( phoneFormat))
				{
					this.Property<StringValue>( StringTable.GetString( 16462)).Clear();
				}
				else
				{
					phoneField.Property<StringValue>( StringTable.GetString( 16462)).Value= phoneFormat;
				}
			}
		}

		public override bool Equals(MxMultiValue o)
		{
			if(o == null)
				return false;
			// Only a PhoneField or a subclass can be equal; the property comparison is left to the
			// base class.
			if(typeof(PhoneField).IsAssignableFrom(o.GetType()))
			{
				return base.Equals(o);
			}
			return false;
		}

		public override int GetHashCode()
		{
			// Starts at 19 and folds in each set property with a factor of 31, in a fixed order,
			// so unset properties leave the hash unchanged.
			int hash= 19;
			if(this.Property<BooleanFieldValue>( StringTable.GetString( 17697)).HasValue)
				hash= hash * 31 + this.Property<BooleanFieldValue>( StringTable.GetString( 17697)).GetHashCode();
			if(this.Property<StringValue>( StringTable.GetString( 18395)).HasValue)
				hash= hash * 31 + this.Property<StringValue>( StringTable.GetString( 18395)).GetHashCode();
			if(this.Property<StringValue>( StringTable.GetString( 28560)).HasValue)
				hash= hash * 31 + this.Property<StringValue>( StringTable.GetString( 28560)).GetHashCode();
			if(this.Property<StringValue>( StringTable.GetString( 9014)).HasValue)
				hash= hash * 31 + this.Property<StringValue>( StringTable.GetString( 9014)).GetHashCode();
			return hash;
		}

		public override string ToString()
		{
			// Prefers one particular property; otherwise shows the first property that has a
			// value, together with its key, and falls back to a fixed string when nothing is set.
			if(this.HasPropertyValue(StringTable.GetString( 60627)))
			{
				return StringTable.GetString( 60634) + this[StringTable.GetString( 60627)].ToString() + StringTable.GetString( 17936);
			}
			if(HasValue)
			{
				foreach(string i in this.Properties.Keys)
					if(this.Properties[i].HasValue)
						return StringTable.GetString( 17949) + i + StringTable.GetString( 17731) + this[i].ToString() + StringTable.GetString( 17936);
			}
			return StringTable.GetString( 17741);
		}

	} 

}
