using System;

namespace Valraria.Model
{
	/// <summary>
	/// Widget key object.
	/// </summary>
    public class WidgetConfigKey : MxInt32KeyBase
    {
        /// <summary>
        /// Construct a WidgetKey of the default schema.
        /// </summary>
        public WidgetConfigKey() : base(EntityType.WidgetConfig) { }

        /// <summary>
        /// Construct a WidgetConfigKey using the given schema.
        /// </summary>
        /// <param name="schema">schema to use</param>
        public WidgetConfigKey(KeySchema schema) : base(schema, EntityType.WidgetConfig) { }

        /// <summary>
        /// Assign to a WidgetKey from another WidgetKey.
        /// </summary>
        /// <param name="Key">key to assign from</param>
        public void Assign(WidgetConfigKey Key)
        {
            Value = Key.Value;
            Id = Key.Id;
        }

        /// <summary>
        /// Assign to a WidgetKey from a unqiue id.
        /// </summary>
        /// <param name="Id">record id used to assign WidgetKey</param>
        public override void Assign(int Id)
        {
            // No positive-id check here, unlike task keys; zero or a negative id still produces an
            // encoded value.
            Value = EncodeUrlSafeBase64("WidgetConfig" + KEYWORD_ID + Id);
            this.Id = Id;
        }

        /// <summary>
        /// Try to assign from a key string, which is in "WidgetConfig ID=000" format
        /// </summary>
        /// <param name="key">key string</param>
        public override bool TryParse(string key)
        {
            try
            {
                string[] vals;
                if (!TryDecodeTokens(out vals, key))
                    return false;

                // The token count and type name are checked; the id is not checked against zero.
                if (vals.Length != 2 || !MxKey.FirstKeyEquals(vals, "WidgetConfig"))
                    return false;

                // Value is set before the id is converted, so a failed conversion can leave the
                // new Value paired with the old Id.
                Value = key;
                Id = Convert.ToInt32(vals[1]);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }
    }
}
