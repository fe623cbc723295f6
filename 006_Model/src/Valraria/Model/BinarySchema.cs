namespace Valraria.Model
{
    /// <summary>
    /// Schema for raw byte fields. It offers no query operators.
    /// </summary>
    public class BinarySchema : MxFieldSchema
    {
        #region Properties

        public override string ValrariaType
        {
            get { return "BinaryField"; }
        }

        #endregion

        #region Constructors

        public BinarySchema( IAccessContext ctx, FieldCode code )
            : base( ctx, code )
        {
            // The MDAL version has changed with 10.0.  The MDAL now has no type information
            // by default.  To remain backward compatible, binary fields are now given
            // type information by default.  The data structure has changed, however, so a
            // new version info is needed.  Should a binary ever have a 0 version, the
            // schema could be easily changed to support this, but no need yet.
            Version = new VersionInfo( 0, 1 );
        }

        public BinarySchema( IAccessContext ctx, FieldCode code, string name )
            : base( ctx, code, name )
        {
            // Uses the same version as the other constructor, so binary schemas match whichever
            // constructor builds them.
            Version = new VersionInfo( 0, 1 );
        }

        #endregion

        #region Methods

        /// <summary>
        /// Asking for IBinaryValue gives a bare value with no schema. Any other T gets a
        /// BinaryField cast with "as", so a T it does not fit yields null.
        /// </summary>
        public override T CreateObject<T>()
        {
            if( typeof( T ) == typeof( IBinaryValue ) )
                return new BinaryValue() as T;
            else
                return new BinaryField( this ) as T;
        }

        /// <summary>
        /// Accepts any IBinaryValue whatever its bytes hold. v must not be null.
        /// </summary>
        public override bool Validate( IValue v, ref string msg )
        {
            if( !( typeof( IBinaryValue ).IsAssignableFrom( v.GetType() ) ) )
                return false;

            IBinaryValue bin = ( IBinaryValue )v;

            return true;
        }
        #endregion //methods

        public override string[] GetDefaultOperators()
        {
            return new string[] { };
        }
    }
}
