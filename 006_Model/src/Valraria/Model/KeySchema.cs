/*
 * Describes a key field and builds its values: it reports a type name (default "Key"), accepts
 * only MxKey values and offers equality and null operators. CreateObject tries the schema-aware
 * creator first, then the parameterless creator, and otherwise falls back to a plain KeyField
 * bound to this schema.
 */
using System;
using Newtonsoft.Json;

namespace Valraria.Model
{
    public class KeySchema : MxFieldSchema
    {
        /// <summary>Code of the key property, read by the appointment recurrence queries.</summary>
        public const string MX_PROPERTY_KEY = "MX_PROPERTY_KEY";

        string _valrariaType;

        /// <summary>
        /// Parameterless factory whose product CreateObject binds to this schema through SetSchema,
        /// which also clears any value the factory set.
        /// </summary>
        protected Func<MxKey> KeyCreator;
        /// <summary>
        /// Factory that receives the schema itself; CreateObject returns its result without calling
        /// SetSchema.
        /// </summary>
        protected Func<KeySchema, MxKey> KeyCreator2;

        public override string ValrariaType { get { return _valrariaType; } }

        internal KeySchema( FieldCode code )
            : base( null, code )
        {
            _valrariaType = "Key";
        }

        public KeySchema( IAccessContext ctx, FieldCode code, Func<KeySchema, MxKey> keyCreator )
            : base( ctx, code )
        {
            _valrariaType = "Key";
            KeyCreator2 = keyCreator;
        }

        public KeySchema(string valrariaType, IAccessContext ctx, FieldCode code, Func<KeySchema, MxKey> keyCreator)
            : base(ctx, code) {
            _valrariaType = valrariaType;
            KeyCreator2 = keyCreator;
        }

        public KeySchema(string valrariaType, IAccessContext ctx, FieldCode code, Func<MxKey> keyCreator)
            : base(ctx, code) {
            _valrariaType = valrariaType;
            KeyCreator = keyCreator;
        }

        protected KeySchema(string valrariaType, IAccessContext ctx, FieldCode code)
            : base(ctx, code)
        {
            _valrariaType = valrariaType;
        }

        public KeySchema(IAccessContext ctx, FieldCode code)
            : base( ctx, code )
        {
            _valrariaType = "Key";
        }

        public KeySchema( IAccessContext ctx, FieldCode code, Func<MxKey> keyCreator )
            : base( ctx, code )
        {
            _valrariaType = "Key";
            KeyCreator = keyCreator;
        }

        public override bool Validate( IValue v, ref string msg )
        {
            // Only the runtime type is checked, and msg is never written.
            if( !typeof( MxKey ).IsAssignableFrom( v.GetType() ) )
                return false;
            return true;
        }

        public override string[] GetDefaultOperators()
        {
            return new string[] { "eq", "ne", "null", "notnull" };
        }

        public override T CreateObject<T>()
        {
            // The result is cast with as, so a product not of type T comes back as null instead of
            // falling through to the other creators.
            if (KeyCreator2 != null)
                return (KeyCreator2(this)) as T;

            if (KeyCreator != null)
            {
                var key = KeyCreator();
                // A product that does not fit T is dropped and the KeyField fallback below is
                // tried.
                if (typeof(T).IsAssignableFrom(key.GetType()))
                {
                    key.SetSchema(this);
                    return key as T;
                }
            }

            // Example: CreateObject<MxKey>() with no creators yields a KeyField, because MxKey is
            // assignable from KeyField; an unrelated T yields null.
            if (typeof(T).IsAssignableFrom(typeof(KeyField)))
                return new KeyField(this) as T;

            return default(T);
        }
    }
}
