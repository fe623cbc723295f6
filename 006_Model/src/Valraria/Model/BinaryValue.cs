/*
 * Holds a field's raw bytes as one array, with null meaning no value. Equality, hashing and the
 * ETag all work on the array instance rather than its contents, and CopyTo hands that same array
 * to the target.
 */
namespace Valraria.Model
{
    public class BinaryValue : MxValue, IBinaryValue
    {
        #region Properties

        protected byte[] _value;

        public override bool HasValue
        {
            get { return _value != null; }
        }

        public byte[] Value
        {
            get { return _value; }
            set { _value = value; }
        }

        public override string DisplayValue
        {
            get { return null; }
        }

        #endregion //properties

        #region Constructors

        public BinaryValue()
            : base()
        {
            _value = null;
        }

        #endregion //constructors

        #region Methods

        public override void Clear()
        {
            _value = null;
            base.Clear();
        }

        public override void CopyTo( IValue obj )
        {
            IBinaryValue val2 = obj as IBinaryValue;

            if( !( obj is IBinaryValue ) )
                throw new MxInvalidCastException( obj, "BinaryValue", null );

            // This assigns the reference, so source and target share one array afterwards, and
            // changing bytes through one shows in the other.
            val2.Value = Value;
            base.CopyTo( obj );
        }

        public override int GetETag()
        {
            // The ETag is the array's identity hash, so replacing the array changes it but editing
            // bytes in place does not.
            return GetHashCode();
        }

        public override bool Equals( object obj )
        {
            return this.Equals( obj as BinaryValue );
        }

        public override void Compact( IValue o )
        { }

        public override int GetHashCode()
        {
            if( _value == null )
                return 0;

            // Arrays don't override GetHashCode, so this is the identity hash, which matches the
            // reference comparison in Equals.
            return _value.GetHashCode();
        }

        public virtual bool Equals( IValue obj )
        {
            return this.Equals( obj as BinaryValue );
        }

        public bool Equals( BinaryValue v )
        {
            if( v == null )
                return false;

            // Two null arrays are equal, and null against non-null is not. With both set,
            // byte[].Equals is reference equality, so two arrays holding the same bytes still
            // compare unequal.
            switch( _value )
            {
                case null:
                    return v._value == null ? true : false;

                default:
                    if( v._value == null )
                        return false;
                    break;
            }

            return _value.Equals( v._value );
        }

        public override string ToString()
        {
            if( HasValue )
                return string.Format( "Binary Value: {0} bytes", _value.Length );
            else
                return "<no value>";
        }

        #endregion //methods
    }
}
