/*
 * Schema for entity key list fields, named MaxKey, with no default operators and a validator that
 * accepts any value.
 */
namespace Valraria.Model
{
    public class MxKeyEnumSchema : MxEnumSchema
    {
        #region Public Properties
        public override string ValrariaType { get { return "MaxKey"; }}
        #endregion

        #region Constructors

        public MxKeyEnumSchema(IAccessContext ctx, FieldCode code) : base(ctx, code)
        { }
        #endregion

        #region Overridden Methods
        public override string[] GetDefaultOperators()
        {
            return new string[] { };
        }

        public override T CreateObject<T>()
        {
            // Creates a field only when T can hold an MxKeyEnumField, such as MxKeyEnum; any other
            // T gets null.
            if ( typeof(T).IsAssignableFrom(typeof(MxKeyEnumField)) )
                return new MxKeyEnumField(this) as T;
            return default(T);
        }

        public override bool Validate(IValue v, ref string msg)
        {
            return true;
        }
        #endregion
    }
}
