/*
 * Schema-driven base for entities. A property code is split by MX.ParseScode, against the schema's
 * code ID, into a first-level code and a nested remainder. TryGetProperty only reads along that
 * path. GetOrCreateProperty asks the schema to create any missing level and throws MxException
 * when the code is not recognised.
 */
namespace QuaneTec.Client.Object
{
    public abstract class MxEntity<S> : MxMultiValue
        where S : MxEntitySchema
    {
        public S Schema { get; protected set; }
        public MxEntity (S sch, string defaultPropertyName) : base (defaultPropertyName)
        {
            this.Schema = sch;
        }

        /// <summary>
        /// Runs when a property is first requested and is absent; with no schema it throws rather
        /// than returning null.
        /// </summary>
        protected override MxObject CreateObject (string scode)
        {
            if (Schema == null)
                throw new MxException ("ERROR: unknown property {1} of {0}", ToString(), scode);
            return Schema.CreateObject (scode);
        }

        /// <summary>
        /// ParseScode may shorten fcode to the nested remainder. The result is false when the code
        /// does not parse, the property is absent, or it is not a T.
        /// </summary>
        public override bool TryGetProperty<T> (string fcode, out T p)
        {
            p = default (T);

            string scode = MX.ParseScode (ref fcode, Schema.Code.ID);
            if (string.IsNullOrEmpty (scode))
                return false;

            MxObject o;
            if (TryGetProperty (scode, fcode, out o))
                p = o as T;

            return p != null;
        }

        /// <summary>
        /// Parses a copy so the untouched code can still be quoted in the error message.
        /// </summary>
        protected override MxObject GetOrCreateProperty (string code)
        {
            string tmpCode = code;
            string scode = MX.ParseScode (ref tmpCode, Schema.Code.ID);

            if (string.IsNullOrEmpty (scode))
                throw new MxException ("ERROR: unknown property {0} or {1}", code, Schema.Code.FullID);

            return GetOrCreateProperty (scode, tmpCode);
        }
    }
}
