/*
 * Key for KeyFieldList records that holds an Int32 id and its encoded string form, with "14" as
 * the first token.
 */
namespace Valraria.Model
{
    /// <summary>
    /// Standard key of Integer EntityType KeyFieldList types.
    /// </summary>
    public class KeyFieldListKey : MxInt32KeyBase
    {
        public KeyFieldListKey()
            : base(EntityType.KeyFieldList)
        {
        }

        public KeyFieldListKey(KeySchema schema)
            : base(schema, EntityType.KeyFieldList)
        {
        }

        public void Assign(KeyFieldListKey key)
        {
            this.Value = key.Value;
            this.Id = key.Id;
        }

        public override void Assign(int id)
        {
            // For id 7, the string "14:7" is URL-safe base64-encoded into Value, and Id becomes 7.
            Value = MxKey.EncodeUrlSafeBase64("14" + ":"+id);
            Id = id;
        }

        /// <summary>
        /// Accepts only strings that decode to exactly two tokens with "14" first; a failed integer
        /// conversion returns false.
        /// </summary>
        public override bool TryParse(string skey)
        {
            try
            {
                string[] parts;
                if (!MxKey.TryDecodeTokens(out parts, skey))
                    return false;
                if (parts.Length != 2)
                    return false;
                if (!MxKey.FirstKeyEquals(parts, "14"))
                    return false;
                this.Value = skey;
                this.Id = System.Convert.ToInt32(parts[1]);
            }
            catch (System.Exception)
            {
                return false;
            }

            return true;
        }
    }
}
