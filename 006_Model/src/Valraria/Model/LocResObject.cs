using System.Collections.Generic;

namespace Valraria.Model
{
    /// <summary>
    /// This class references a location resource.
    /// </summary>
    public abstract class LocResObject<K, S> : MxObject where K : UidKey where S : MxMultiValueSchema
    {
        // Internal data.
        private S SchemaInstance;

        /// <summary>
        /// The object's schema.
        /// </summary>
        public S Schema { get { return SchemaInstance; } protected set { SchemaInstance = value; } }

        /// <summary>
        /// See base.
        /// </summary>
        public K Key { get { return Property<K>( keyref ); } }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sch"></param>
        public LocResObject( S sch ) { Schema = sch; }
        /// <summary>
        /// See base.
        /// </summary>
        /// <returns></returns>
        public override MxKey GetKey() { return Key; }
        /// <summary>
        /// Use this only to bind a new key value.
        /// </summary>
        /// <param name="key"></param>
        public void ResetKey( K key )
        {
            // The key is copied into the existing key property; null clears it instead.
            if( key != null ) key.CopyTo( Property<K>( keyref )); else Property<K>( keyref ).Clear();
        }
        /// <summary>
        /// See base.
        /// </summary>
        /// <param name="_to"></param>
        /// <param name="scope"></param>
        public override void CopyTo( IObject _to, IScope scope )
        {
            // The cast uses the exact generic instantiation, so a target with other K or S type
            // arguments throws.
            LocResObject<K,S> to = _to as LocResObject<K,S>;
            if( to == null ) throw new MxInvalidCastException( _to, Schema.ValrariaType );
            to.Schema = Schema;
            // Unlike the action plan copy, the scope argument is not used here; the object's own
            // scope always decides what is copied.
            foreach ( string scode in GetScope() )
                if( HasPropertyValue( scode ) || Schema[scode].Nullable )
                    Property<IValue>( scode ).CopyTo( to.Property<IValue>( scode ));
        }
        /// <summary>
        /// See base.
        /// </summary>
        /// <param name="scode"></param>
        /// <param name="fsch"></param>
        /// <returns></returns>
        protected override IValue CreateProperty( string scode, ref MxFieldSchema fsch )
        {
            if ( fsch == null ) fsch = Schema[scode];
            // With no fallback null check, an unknown short code throws here instead of returning
            // null.
            return fsch.CreateObject<IValue>();
        }
        /// <summary>
        /// See base.
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public override bool Equals( MxObject o )
        {
            if( o == null ) return false;
            // Equality needs the same K and S type arguments; a location and a resource are never
            // equal.
            if( !typeof( LocResObject<K,S> ).IsAssignableFrom( o.GetType() )) return false;
            return base.Equals( o );
        }
    }
}
