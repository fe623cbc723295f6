/*
 * Multi-select list field whose items are Mutable entries described by one MutableObjectSchema.
 * Through its Item schema, this schema creates the list and also each entry that SetKeys and
 * SetObjects add; validation checks every entry against that entry's own schema.
 */
namespace Valraria.Model
{
    public sealed class MutableEnumSchema : MxEnum2Schema<MutableObjectSchema>
    {
        public MutableEnumSchema( IAccessContext ctx, FieldCode code, MutableObjectSchema mutableSchema )
            : base( "MutableEnumField", ctx, code )
        {
            Item = mutableSchema;
            SingleSelect = false;
            HasOption = false;
        }

        public override T CreateObject<T>()
        {
            // This test runs first, so a broad T such as object gets the list rather than an
            // entry; a T that matches neither type returns null.
            if( typeof( T ).IsAssignableFrom( typeof( MutableEnumField ) ) )
                return new MutableEnumField( this ) as T;

            if( typeof( T ).IsAssignableFrom( typeof( Mutable ) ) )
                return new Mutable( Item ) as T;

            return default(T);
        }

        public override bool Validate( IValue v, ref string msg )
        {
            if( v == null )
                return false;
            if( !typeof( MutableEnumField ).IsAssignableFrom( v.GetType() ) )
                return false;

            // Stops at the first entry that fails, leaving in msg whatever that entry's schema
            // wrote.
            foreach( Mutable m in (MutableEnumField)v )
                if( !m.Schema.Validate( m, ref msg ) )
                    return false;

            return true;
        }
    }

    public class MutableEnumField : MxEnum2List<MutableEnumSchema, MutableObjectSchema, Mutable>
    {
        public MutableEnumField( MutableEnumSchema schema )
            : base( schema )
        { }

        public static System.Collections.Generic.IEnumerable<T> GetKeys<T>( MutableEnumField fld ) where T : MxKey
        {
            // Returns null when the field has no value. When entries exist but none has a key of
            // type T, it returns an empty list; entries whose key is of another type are skipped.
            if( !ModelHelpers.HasValue( fld ) )
                return null;

            System.Collections.Generic.List<T> lst = new System.Collections.Generic.List<T>();

            foreach( Mutable m in fld )
            {
                T k = Mutable.GetKey( m ) as T;

                if( k != null )
                    lst.Add( k );
            }
            return lst;
        }

        public void SetKeys<T>( System.Collections.Generic.IEnumerable<T> keys ) where T : MxKey
        {
            // Adds to the existing entries without clearing them first; a null sequence changes
            // nothing.
            if( keys != null )
            {
                foreach( T k in keys )
                {
                    Mutable m = Schema.Item.CreateObject<Mutable>();
                    m.Anchor = k;

                    Add( m );
                }
            }
        }

        public void SetObjects<T>( System.Collections.Generic.IEnumerable<T> objects ) where T : MxObject
        {
            // Unlike SetKeys, this replaces the contents: the list is cleared even when objects is
            // null, which leaves it empty.
            Clear();

            if( objects == null )
                return;

            foreach( T o in objects )
            {
                Mutable m = Schema.Item.CreateObject<Mutable>();
                m.Anchor = o.GetKey();
                m.Object = o;
                Add( m );
            }
        }
    }
}
