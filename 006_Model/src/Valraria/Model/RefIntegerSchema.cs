/*
 * Integer schema whose values are shown through an abstract per-number lookup,
 * GetDisplayValue(int), which subclasses supply. Its constructor leaves the base bounds null, and
 * it makes RefIntegerField objects unless it is asked for IIntegerValue.
 */
using Valraria.Model.Serialization;
using System;
using System.Runtime.Serialization;

namespace Valraria.Model
{
	[ Serializable(), DataContract(Namespace="http://uri.w3.org/"

	)]
	public abstract class RefIntegerSchema:IntegerSchema
	{
		public abstract String GetDisplayValue(int value);

		[ InternalValue(), Newtonsoft.Json.JsonIgnore()]

		public override string ValrariaType { get { return StringTable.GetString( 60643); } } 
		public RefIntegerSchema( IAccessContext ctx, FieldCode code): base( ctx, code)
		{
		}

		public override bool Equals(object obj)
		{
			if(object.ReferenceEquals( this, obj))
			{
				return true;
			}
			return base.Equals(obj);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override String GetDisplayValue(IIntegerValue o)
		{
			if(ModelHelpers.HasValue(o))
			{
				// A null from the lookup falls back to one fixed string; an empty value uses
				// another.
				return GetDisplayValue(o.Value) ?? StringTable.GetString( 7737);
			}
			return StringTable.GetString( 17741);
		}


		public override T CreateObject<T>()
		{
			if(typeof(T) == typeof(IIntegerValue))
				return new IntegerValue( this as IntegerSchema) as T;
			else
				return new RefIntegerField(this) as T;
		}

	}

}
