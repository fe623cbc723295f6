namespace Valraria.Model
{
    /// <summary>
    /// This class references a location resource.
    /// </summary>
    public class LocationObject : LocResObject<LocationKey,LocationSchema>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sch"></param>
        public LocationObject( LocationSchema sch ) : base( sch ) {}
        /// <summary>
        /// See base.
        /// </summary>
        public override string DisplayValue { get { return Schema.GetDisplayValue( this ); } }
        /// <summary>
        /// See base.
        /// </summary>
        public override string ToString()
        {
            // Name is preferred, then street, then the first property that has a value; with no
            // values the result is "Empty location".
            if ( HasPropertyValue( nameref )) return "Name: " + this[ nameref ].ToString() + "; ";
            if ( HasPropertyValue( "STREET" )) return "Street: " + this["STREET"].ToString() + "; ";
            if ( HasValue )
                foreach ( string s in Properties.Keys )
                    if( Properties[ s ].HasValue ) return "Property '" + s + "': " + this[ s ].ToString() + ";";
            return "Empty location";
        }
        /// <summary>
        /// See base.
        /// </summary>
        /// <param name="fcode"></param>
        /// <returns></returns>
        protected override string ResolvePropertyCode( ref string fcode ) 
        { 
            // The code is made relative to this schema's ID, then reduced to the short code that
            // the properties are keyed by.
            fcode = FieldCode.ParseRelative( fcode, Schema.Code.ID );
            return FieldCode.ParseScode( ref fcode );
        }
    }
}
