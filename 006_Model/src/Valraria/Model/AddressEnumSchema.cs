namespace Valraria.Model
{
    /// <summary>
    /// Used for defining address enum2list fields.
    /// </summary>
    public sealed class AddressEnumSchema : MxEnum2Schema<AddressSchema>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="code"></param>
        public AddressEnumSchema( IAccessContext ctx, FieldCode code ) : base( "AddressEnum", ctx, code ) 
        { 
            // The item schema's code is nested under this field's code as "Address".
            Item = new AddressSchema( ctx, new FieldCode( code, "Address" ) );
            SingleSelect = false;
        }
        /// <summary>
        /// See base.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public override T CreateObject<T>() 
        { 
            if( typeof( T ).IsAssignableFrom( typeof( AddressEnumField )) ) return new AddressEnumField( this ) as T; 
            if( typeof( T ).IsAssignableFrom( typeof( AddressObject )) ) return new AddressObject( Item ) as T; 
            return null;
        }
        /// <summary>
        /// See base.
        /// </summary>
        /// <param name="v"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public override bool Validate( IValue v, ref string msg ) 
        {
            if( v == null ) return false;
            // The check is against the interface, so any IAddressEnumField implementation is
            // accepted, not only AddressEnumField.
            if( !typeof( IAddressEnumField ).IsAssignableFrom( v.GetType() )) return false;
            // The first invalid address ends the loop with its message left in msg; an empty list
            // passes.
            foreach( IAddressObject o in v as IAddressEnumField ) if( !o.Schema.Validate( o, ref msg )) 
                    return false;
            return true;
        }
    }
}
