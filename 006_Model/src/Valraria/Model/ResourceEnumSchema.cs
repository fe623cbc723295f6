namespace Valraria.Model
{
    /// <summary>
    /// Used for defining resource enum2list fields.
    /// </summary>
    public sealed class ResourceEnumSchema : MxEnum2Schema<ResourceSchema>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="code"></param>
        public ResourceEnumSchema( IAccessContext ctx, FieldCode code ) : base( "ResourceEnum", ctx, code ) 
        { 
            // AContext is the context set by the base constructor, and the item code is nested as
            // "Resource".
            Item = new ResourceSchema( AContext, new FieldCode( code, "Resource" ) );
            // No option value is offered, and multiple resources may be selected.
            HasOption = false;
            SingleSelect = false;
        }
        /// <summary>
        /// See base.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public override T CreateObject<T>() 
        { 
            if( typeof( T ).IsAssignableFrom( typeof( ResourceEnumField )) ) return new ResourceEnumField( this ) as T; 
            if( typeof( T ).IsAssignableFrom( typeof( ResourceObject )) ) return new ResourceObject( Item ) as T; 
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
            if( !typeof( ResourceEnumField ).IsAssignableFrom( v.GetType() )) return false;
            // The first invalid resource stops validation; an empty list passes.
            foreach( ResourceObject o in v as ResourceEnumField ) if( !o.Schema.Validate( o, ref msg )) 
                    return false;
            return true;
        }
    }
}
