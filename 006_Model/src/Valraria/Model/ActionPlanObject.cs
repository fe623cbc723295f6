using System;

namespace Valraria.Model
{
    /// <summary>
    /// This class represents an action plan object.
    /// </summary>
    public class ActionPlanObject : MxObject, IActionPlanObject
    {
        // Internal data.
        private ActionPlanSchema schema;

        #region IActionPlanObject implementation.

        /// <summary>
        /// See base.
        /// </summary>
        public ActionPlanKey Key { get { return Property<ActionPlanKey>( keyref ); } }
        /// <summary>
        /// See base.
        /// </summary>
        public ActionPlanSchema Schema { get { return schema; } protected set { schema = value; } }

        #endregion

        /// <summary>
        /// See base.
        /// </summary>
        public override string DisplayValue { get { return null; } }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="schema"></param>
        public ActionPlanObject( ActionPlanSchema schema ) { Schema = schema; }
        /// <summary>
        /// See base.
        /// </summary>
        /// <returns></returns>
        public override MxKey GetKey() { return Key; }
        /// <summary>
        /// Use this only to bind a new key value.
        /// </summary>
        /// <param name="key"></param>
        public void ResetKey( ActionPlanKey key )
        {
            // The key is copied into the existing key property so the property instance is kept;
            // null clears it.
            if( key != null ) key.CopyTo( Property<ActionPlanKey>( keyref )); else Property<ActionPlanKey>( keyref ).Clear();
        }
        /// <summary>
        /// See base.
        /// </summary>
        /// <param name="_to"></param>
        /// <param name="scope"></param>
        public override void CopyTo( IObject _to, IScope scope )
        {
            ActionPlanObject to = _to as ActionPlanObject;
            // Copying to anything other than an ActionPlanObject throws instead of doing a partial
            // copy.
            if( to == null ) throw new MxInvalidCastException( _to, Schema.ValrariaType );
            to.Schema = Schema;
            // With no scope given, the object's own scope decides which properties are copied.
            if( scope == null ) scope = this; 
            // Properties without a value are copied only when their schema is nullable, so an
            // empty nullable field can clear the target; other empty fields leave the target's
            // value unchanged.
            foreach ( string scode in scope.GetScope() )
                if( HasPropertyValue( scode ) || Schema[scode].Nullable )
                    Property<IValue>( scode ).CopyTo( to.Property<IValue>( scode ));
        }
        /// <summary>
        /// See base.
        /// </summary>
        /// <param name="o"></param>
        public override void Compact( IValue o ) { }
        /// <summary>
        /// See base.
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public override bool Equals( MxObject o )
        {
            if( o == null ) return false;
            if( !typeof( ActionPlanObject ).IsAssignableFrom( o.GetType() )) return false;
            return base.Equals( o );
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
            if( fsch == null ) return null;
            return fsch.CreateObject<IValue>();
        }
        /// <summary>
        /// See base.
        /// </summary>
        public override string ToString()
        {
            // The name is preferred, then the first property that has a value; with no values the
            // result is "Empty ActionPlan".
            if ( HasPropertyValue( nameref )) return "Name: " + this[nameref].ToString() + "; ";
            if ( HasValue )
                foreach ( string s in Properties.Keys )
                    if( Properties[ s ].HasValue ) return "Property '" + s + "': " + this[ s ].ToString() + ";";
            return "Empty ActionPlan";
        }
        /// <summary>
        /// See base.
        /// </summary>
        /// <param name="fcode"></param>
        /// <returns></returns>
        protected override string ResolvePropertyCode( ref string fcode ) 
        { 
            fcode = FieldCode.ParseRelative( fcode, Schema.Code.ID );
            return FieldCode.ParseScode( ref fcode );
        }
    }
}
