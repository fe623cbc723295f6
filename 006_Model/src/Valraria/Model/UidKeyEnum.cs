using System.Collections.Generic;

namespace Valraria.Model
{
    /// <summary>
    /// Represents an enum of Key objects
    /// </summary>
    public class UidKeyEnum : MxEnum2List<UidKeyEnumSchema, UidKeySchema, UidKey>
    {
        /// <summary>
        /// Construct an StringEnum of the specified schema.
        /// </summary>
        /// <param name="schema">schema to use</param>
        public UidKeyEnum(UidKeyEnumSchema schema) : base(schema) { }

        /// <summary>
        /// Load the whole collection. This function does not fail on bad value data
        /// </summary>
        /// <param name="keys">key collection</param>
        public void SetKeys(IEnumerable<UidKey> keys)
        {
            // The old contents are dropped first, so the list holds exactly the given keys,
            // duplicates included.
            data.Clear();
            data.AddRange(keys);
        }

        internal void AddKey(string val, bool parse = false)
        {
            // The item schema creates the key, so its key creator decides the concrete type.
            var key = Schema.Item.CreateObject<UidKey>();

            // The result of TryParse is ignored, so a string that fails to parse still adds a key
            // to the list.
            if (parse)
                key.TryParse(val);
            else
                key.Assign(val);

            base.Add(key);
        }

        /// <summary>
        /// Compact list to save serialized data
        /// </summary>
        public override void Compact(IValue o)
        {
        }
    }
}
