using System.Collections.Generic;
using System.Linq;

namespace QuaneTec.Client.Object
{
    public abstract class MxMultiValue : MxObject
    {
        public string DefaultPropertyName { get; protected set; }
        /// <summary> The "Key" property (created when absent); entries hide it with their typed key. </summary>
        public MxKey Key { get { return Property("Key") as MxKey; } }
        /// <summary>
        /// True when at least one property holds a value; an entity whose properties are all empty
        /// counts as having no value.
        /// </summary>
        public override bool HasValue { get { return properties.Any(x => x.Value.HasValue); } }

        /// <summary>
        /// Property codes match without regard to case, so "Address" and "address" name the same
        /// entry.
        /// </summary>
        protected Dictionary<string, MxObject> properties = new Dictionary<string, MxObject>(new MX.CaselessSysComparer());

        public MxMultiValue (string defaultPropertyName = "Value") { this.DefaultPropertyName = defaultPropertyName; }
        public MxMultiValue (string ename, string defaultPropertyName = "Value") { this.DefaultPropertyName = defaultPropertyName; }

        // this is used for field lists so that when we clone a field we want to keep the sensitive field lists that
        // could possibly be added?
        // This is also essential with all the job post related collections that may turn up in responses from different
        // service calls, none of which return all the details of the job while adding more properties to the collections
        public override void CloneTo(MxObject v)
        {
            MxMultiValue mm = v as MxMultiValue;
            if (mm == null)
                throw new System.InvalidCastException();
            // Merges into the target without replacing what it already has.
            this.ClonePropertiesTo(mm);
        }
        /// <summary>
        /// Clear empties each property's value but keeps the entries; Reset removes the entries
        /// themselves.
        /// </summary>
        public override void Clear() { foreach (var kvp in properties) kvp.Value.Clear(); }
        public virtual void Reset() { this.properties.Clear(); }

        protected void ClonePropertiesTo (MxMultiValue o)
        {
            // Property objects are shared by reference, so the source and the target then hold the
            // same instances.
            foreach (var kvp in this.properties)
            {
                // copy properties that are not in the destionation.
                if (!o.HasProperty (kvp.Key))
                    o.AddProperty (kvp.Key, kvp.Value);
            }
        }

        protected abstract MxObject GetOrCreateProperty (string fcode);
        public abstract bool TryGetProperty<T> (string fcode, out T p) where T : MxObject;
        protected abstract MxObject CreateObject (string scode);

        // these are needed when parsing responses and adding values from the response object model save time
        public bool HasProperty (string fcode)
        {
            MxObject o;
            // Nested codes count as present only if every segment exists; nothing is created while
            // checking.
            return TryGetProperty <MxObject>(fcode, out o);
        }

        public bool HasPropertyValue (string fcode)
        {
            MxObject o;
            return TryGetProperty<MxObject>(fcode, out o) ? o.HasValue : false;
        }

        /// <summary>
        /// Creates the property, and any nested parents, when it is absent; an unknown code throws.
        /// </summary>
        public MxObject Property (string fcode) { 
            return GetOrCreateProperty (fcode);
        }

        public T Property<T>(string fcode) where T : MxObject { 
            // Returns null when the property exists but is not of type T.
            return GetOrCreateProperty (fcode) as T;
        }

        protected bool TryGetProperty (string scode, string fcode, out MxObject o)
        {
            if (!this.properties.TryGetValue (scode, out o))
                return false;

            if (fcode == null) // only the required
                return true;

            MxMultiValue mm = o as MxMultiValue;
            // A non-multi-value property ends the walk, and any remaining nested code is ignored.
            return mm != null ? mm.TryGetProperty<MxObject>(fcode, out o) : true;
        }

        protected MxObject GetOrCreateProperty (string scode, string fcode)
        {
            // it must exist or schema doesn't recognise it at all (not just the list of values?)
            MxObject o;
            if (!this.properties.TryGetValue (scode, out o))
            {
                // Missing properties come from the schema; the entry is added before descending so
                // repeated calls reuse it.
                o = CreateObject (scode);
                if (o != null)
                    AddProperty (scode, o);
                else
                    throw new MxException ("ERROR: unknown property {0}", scode);
            }
            
            if (fcode == null) // only the required
                return o;

            MxMultiValue mm = o as MxMultiValue;
            // Nested remainder is resolved by the child entity, which parses it against its own
            // schema.
            return mm != null ? mm.GetOrCreateProperty (fcode) : o;
        }

        public IEnumerable<KeyValuePair<string, MxObject>> GetProperties()
        {
            // Exposes the live dictionary, so callers must not add properties while enumerating
            // it.
            return this.properties;
        }
        public void AddProperty (string scode, MxObject p)
        {
            // Dictionary.Add throws ArgumentException on a duplicate code, including codes that
            // differ only by case.
            this.properties.Add (scode, p);
        }

        public override string ToString()
        {
            if (HasValue)
            {
                // Shows whichever valued property comes first in the dictionary, which is not
                // guaranteed to be the default property.
                var v = this.properties.First(x => x.Value.HasValue);
                return v.Key + "=" + v.Value.ToString();
            }

            return "NoValue";
        }
    }
}
