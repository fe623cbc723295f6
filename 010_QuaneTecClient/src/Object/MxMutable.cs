using System;

namespace QuaneTec.Client.Object
{
    public class MxMutable : MxValue
    {
        // schema if created from a list (depreciated)
        public MxMutableSchema Schema { get; protected set; }
        // this flag is used for fields when it has previously failed to resolve the link
        // and cannot do it anymore - data from the server has lacked permissions to read details
        // of the field (entity).
        public bool Unknown { get; set; }
        // object that is created depending on what is in the schema object
        public MxObject Object { get; set; }

        // Mutable interface is only used by link type fields (see ToObject method)
        // so the only special is to check the linked object

        public override bool HasValue { get { 
                // Without a linked object, HasValue reflects only the Unknown flag, so an
                // unresolvable link still counts as having a value.
                return this.Object == null ? this.Unknown : this.Object.HasValue; } }
        
        public override string DisplayValue { get; set; }

        public MxMutable()
        {
            this.Schema = null;
            this.Object = null;
            this.DisplayValue = null;
        }

        public MxMutable(MxMutableSchema sch)
        {
            this.Schema = sch;
            this.Object = null;
            this.DisplayValue = null;
        }

        public override void CloneTo(MxObject v)
        {
            MxMutable m = v as MxMutable;
            if (m == null)
                throw new InvalidCastException();

            // Only multi-value linked objects are merged; a plain linked object or a missing
            // target object is left untouched.
            if (this.HasValue && this.Object is MxMultiValue && m.Object is MxMultiValue)
                this.Object.CloneTo(m.Object);
        }
        /// <summary>
        /// Clear deliberately leaves Object, Unknown and DisplayValue as they are.
        /// </summary>
        public override void Clear() { }

        // used to test different expected object types (typically field schemas)
        // In practice check the HasValue flag first and then use .Object direct,
        // This is used by recordPath to covert a string/number record ID when the RecordPath() method of fxFieldSeq is used
        public bool ToObject<T>(out T o)
            where T : MxObject
        {
            // Returns false both when there is no value and when the object is not of type T.
            o = this.HasValue ? this.Object as T : null;
            return o != null;
        }

        // can be used to get the field display value while also using the Object
        public string ToDisplayValue()
        {
            return this.DisplayValue;
        }

        public override string ToString()
        {
            if (this.HasValue)
            {
                if (this.Object != null)
                    return string.Format ("{0}", this.Object.ToString());

                if (this.Unknown)
                    return "Unknown";
            }

            return "NoValue";
        }
    }
}
