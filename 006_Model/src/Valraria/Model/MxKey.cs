/*
 * Holds a key as one text value with an optional field schema, where a null Value means no key.
 * Equality and hash codes use only the text, so the schema takes no part in comparing keys. The
 * static helpers pack a tuple of parts into Base64 text and unpack such text into a string array
 * split on tabs, whose first element FirstKeyEquals and AnyKeyMatches compare.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Text;

namespace Valraria.Model
{
    public partial class MxKey : MxValue
    {
        public MxFieldSchema Schema { get; protected set; }
        public override bool HasValue { get { return Value != null; } }

        public string Value { get; protected set; }
        public override string DisplayValue { get { return HasValue ? Value : ""; } }

        internal MxKey()
        {
            Schema = null;
            Value = null;
        }

        public MxKey( MxFieldSchema schema )
        {
            Schema = schema;
            Value = null;
        }

        /// <summary>
        /// Rebinding a schema discards the current value, so the schema has to be set before text
        /// is parsed in.
        /// </summary>
        public void SetSchema( KeySchema schema )
        {
            Schema = schema;
            Value = null;
        }

        public override void Clear()
        {
            Value = null;
            base.Clear();
        }

        public override void CopyTo( IValue o )
        {
            var key = o as MxKey;
            if (key == null)
                throw new MxInvalidCastException( o, GetType().Name );

            // A key without a value leaves the target's current value in place instead of clearing
            // it.
            if (Value != null)
                key.TryParse( Value );

            base.CopyTo( o );
        }

        /// <summary>
        /// Null or empty text is rejected and the previous Value is kept; for example, TryParse("")
        /// on a key holding "A" returns false and Value stays "A".
        /// </summary>
        public virtual bool TryParse( string skey )
        {
            if (string.IsNullOrEmpty( skey ))
                return false;
            Value = skey;
            return true;
        }

        public bool TryParse( MxKey key )
        {
            if (!key.HasValue)
                return false;
            return TryParse( key.Value );
        }

        public override void Compact( IValue o )
        {
        }

        public override int GetETag()
        {
            // Because the hash follows Value, keys with the same text share an ETag, and any key
            // without a value gives 0.
            return GetHashCode();
        }

        public override bool Equals( object o )
        {
            var key = o as MxKey;
            if (key != null)
                return Equals( ((MxKey)o).Value );

            if (o is string)
                return Equals( (string)o );
            return false; 
        }

        public override int GetHashCode()
        {
            if( !HasValue )
                return 0;
            return Value.GetHashCode();
        }

        protected bool Equals( string o )
        {
            return ModelHelpers.SysString.Equal( Value, o );
        }

        public override string ToString()
        {
            return HasValue ? string.Format( "{{{0}}}", Value ) : "{?}";
        }

        internal static bool FirstKeyEquals(string[] tuple, string keyText)
        {
            // tuple must hold at least one element, since tuple[0] is read without a check.
            return ModelHelpers.SysString.Equal(keyText, tuple[0]);
        }

        internal static bool AnyKeyMatches(string[] tuple, params string[] keyTexts)
        {
            return keyTexts.Any(keyText => ModelHelpers.SysString.Equal(keyText, tuple[0]));
        }

        internal static string EncodeUrlSafeBase64(string key)
        {
            // Only '+' is replaced by '_'; TryDecodeTokens swaps it back before decoding.
            return Convert.ToBase64String( Encoding.UTF8.GetBytes( key ) ).Replace( '+', '_' );
        }

        internal static string JoinEncoded( params object[] tuple )
        {
            return EncodeUrlSafeBase64( string.Join( SEPARATOR, tuple ) );
        }

        internal static bool TryDecodeTokens( out string[] tuple, string hash )
        {
            string[] t = null;
            tuple = t;

            if (string.IsNullOrEmpty( hash ))
                return false;

            byte[] decode = null;
            try
            {
                // Text that is not valid Base64 raises FormatException, which is caught so that
                // the method returns false.
                decode = Convert.FromBase64String( hash.Replace( '_', '+' ) );
            }
            catch (FormatException)
            {
            }

            if (decode == null)
                return false;

            var expr = Encoding.UTF8.GetString( decode );
            if (string.IsNullOrEmpty( hash ))
                return false;

            // The decoded text is split on tab characters, so empty parts between adjacent tabs
            // are kept.
            tuple = expr.Split( '\t' );
            return true;
        }

        public override IMetadataObject Metadata
        {
            get
            {
                // Built on first access and then cached; it reads Schema.AContext, so Schema must
                // be set.
                if (_metadata == null)
                    _metadata = new MetadataObject( new MetadataSchema( Schema.AContext, new FieldCode( StringTableLoader.GetString( 16467 ) ) ) );
                return _metadata;
            }
        }
    }
}
