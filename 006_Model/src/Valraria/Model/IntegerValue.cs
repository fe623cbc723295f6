/*
 * Holds one optional integer tied to its IntegerSchema, which supplies the display and sort
 * strings. An empty value is a null _value, and Clear returns the object to that state. CopyTo
 * copies the number into another IntegerValue, and equality and hashing treat two empty values as
 * equal.
 */
using Valraria.Model.Serialization;
using System;
using System.Runtime.Serialization;

namespace Valraria.Model
{
	[ Serializable(), DataContract(Namespace="http://uri.w3.org/"

	)]
	public class IntegerValue:MxValue, IIntegerValue
	{
		private IntegerSchema schema;

		protected int? _value;

		public IntegerSchema Schema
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

		public override bool HasValue
		{
			get
			{
				return _value.HasValue;
			}
		}

		public int Value
		{
			get
			{
				// Throws InvalidOperationException when empty, so check HasValue first.
				return _value.Value;
			}
			set
			{
				_value= value;
			}
		}

		public override String DisplayValue
		{
			get
			{
				return Schema.GetDisplayValue( this);
			}
		}

		public String SortValue
		{
			get
			{
				return Schema.GetSortValue( this);
			}
		}

		public IntegerValue( IntegerSchema schema)
		{
			this.Schema= schema;
			_value= null;
		}

		public IntegerValue( IntegerSchema schema, int value)
		{
			this.Schema= schema;
			_value= value;
		}

		public override void Clear()
		{
			_value= null;
			base.Clear();

		}

		public override void CopyTo(IValue obj)
		{
			IntegerValue o2= obj as IntegerValue;
			if (!(obj is IntegerValue))
			{
				// Only IntegerValue targets, including subclasses, are accepted.
				throw new MxInvalidCastException( obj, StringTable.GetString( 60622), null);
			}
			o2._value= _value;
			base.CopyTo(obj);
		}
		public override void Compact(IValue o)
		{
		}
		public override bool Equals(object obj)
		{
			return Equals(obj as IntegerValue);
		}
		public override int GetHashCode()
		{
			// Empty values hash to 0, which matches Equals treating two empty values as equal.
			if(!_value.HasValue)
				return 0;
			return _value.GetHashCode();
		}
		public virtual bool Equals(IValue obj)
		{
			return Equals( obj as IntegerValue);
		}

		public bool Equals(IntegerValue obj)
		{
			if(obj == null)
				return false;
			if(this._value.HasValue && !obj._value.HasValue)
				return false;
			if( !this._value.HasValue && obj._value.HasValue)
				return false;
			// Nullable Equals compares the numbers; the two checks above already handle the case
			// where one side is empty.
			if(!this._value.Equals( obj._value))
				return false;
			return true;
		}

		public override string ToString()
		{
			if(HasValue)
				return _value.ToString();
			return StringTable.GetString( 17741);
		}

		public override IMetadataObject Metadata
		{
			get
			{
				// Built on first access and reused afterwards.
				if(_metadata == null)
					_metadata= new MetadataObject( new MetadataSchema( Schema.AContext, new FieldCode( StringTable.GetString( 16467))));
				return _metadata;
			}
		}

	}

}
