namespace Valraria.Model
{
    /// <summary>
    /// Used for defining Column Definition enum2list fields.
    /// </summary>
    public sealed class ColumnDefEnumSchema : MxEnum2Schema<ColumnDefSchema>
    {
        /// <summary>
        /// See base.
        /// </summary>
        public override string ValrariaType { get { return "ColumnDefEnum"; } }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="code"></param>
        /// <param name="name"></param>
        public ColumnDefEnumSchema( IAccessContext ctx, FieldCode code, string name = null ) : base( "ColumnDefEnum", ctx, code ) 
        { 
            // The item schema's code is nested under this field's code with the suffix "Column",
            // so every list element resolves its properties relative to that path.
            Item = new ColumnDefSchema( ctx, new FieldCode( code, "Column" ) );
            // Multiple selection is allowed, so the list may hold any number of column
            // definitions, including none.
            SingleSelect = false;
        }
        /// <summary>
        /// See base.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public override T CreateObject<T>() 
        { 
            // The check runs from the requested type toward the concrete class, so asking for
            // IValue or any base type returns the list field itself, not an item.
            if( typeof( T ).IsAssignableFrom( typeof( ColumnDefEnumField )) ) return new ColumnDefEnumField( this ) as T; 
            // Items are built from the shared item schema, so every element of one list shares the
            // same schema instance.
            if( typeof( T ).IsAssignableFrom( typeof( ColumnDefObject )) ) return new ColumnDefObject( Item ) as T; 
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
            // Only a ColumnDefEnumField passes; any other value type fails without setting msg.
            if( !typeof( ColumnDefEnumField ).IsAssignableFrom( v.GetType() )) return false;
            // The first invalid element stops the loop and leaves its message in msg; an empty
            // list is valid.
            foreach( ColumnDefObject o in v as ColumnDefEnumField ) if( !o.Schema.Validate( o, ref msg )) 
                    return false;
            return true;
        }
    }
}
