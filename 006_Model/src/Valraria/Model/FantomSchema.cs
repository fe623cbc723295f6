/*
 * Field schema that only reports a type name supplied by its caller; it cannot create values, and
 * Validate accepts only VersionInfo instances or subtypes.
 */
namespace Valraria.Model
{
    public class FantomSchema : MxFieldSchema
    {
        #region Properties
        
        protected string mxType;
        public override string ValrariaType
        {
            get { return mxType; }
        }

        #endregion


        #region Constructors

        public FantomSchema( IAccessContext ctx, FieldCode code, string valrariaType )
            : base( ctx, code )
        {
            // Stored as given and returned unchanged by ValrariaType.
            mxType = valrariaType;
        }

        #endregion

        #region Methods

        public override string[] GetDefaultOperators()
        { return new string[] { }; }

        /// <summary>
        /// Every call throws NotImplementedException, whatever T is.
        /// </summary>
        public override T CreateObject<T>()
        { throw new System.NotImplementedException("FantomSchema cannot create values."); }

        public override bool Validate( IValue v, ref string msg )
        {
            if( !( typeof( VersionInfo ).IsAssignableFrom( v.GetType() ) ) )
                return false;

            return true;
        }

        #endregion
    }
}
