/*
 * Schema for Attributes values. It accepts any value whose runtime type is Attributes or derived
 * from it. It creates a new Attributes bound to itself when the requested type can hold one, and
 * returns null otherwise.
 */
namespace Valraria.Model
{
	public class AttributesSchema : MxFieldSchema
	{
		public override string ValrariaType
		{
			get
			{
				return "L-11619";
			}
		}

		public AttributesSchema( IAccessContext ctx, FieldCode code )
			: base( ctx, code )
		{
		}

		public override bool Validate( IValue v, ref string msg )
		{
			return typeof( Attributes ).IsAssignableFrom( v.GetType() );
		}

		public override T CreateObject<T>()
		{
			if ( typeof( T ).IsAssignableFrom( typeof( Attributes ) ) )
			{
				return new Attributes( this ) as T;
			}
			return null;
		}
	}
}
