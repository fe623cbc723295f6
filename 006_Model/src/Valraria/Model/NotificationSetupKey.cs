/*
 * Int32 entity key for notification setups, held both as an integer Id and as an encoded string
 * Value. Assign(int) builds the string, and TryParse reads it back.
 */
using System;
using System.Text;
using Valraria.Data;

namespace Valraria.Model
{
    public class NotificationSetupKey : MxInt32KeyBase
    {
        public NotificationSetupKey()
            : base(EntityType.NotificationSetup)
        {
        }

        public NotificationSetupKey(KeySchema schema)
            : base(schema, EntityType.NotificationSetup)
        {
        }

        public void Assign(NotificationSetupKey key)
        {
            Value = key.Value;
            Id = key.Id;
        }

        public override void Assign(int Id)
        {
            // The encoded text is two string-table strings followed by the decimal Id, so Id 42
            // encodes those strings plus "42".
            Value = MxKey.EncodeUrlSafeBase64(StringTable.GetString(50276) + StringTable.GetString(16626) + Id);
            this.Id = Id;
        }

        /// <summary>
        /// Accepts only keys that decode to exactly two tokens whose first token matches the one
        /// Assign writes. Any exception, such as a non-numeric or out-of-range second token,
        /// returns false, but by then Value has already been set to key.
        /// </summary>
        public override bool TryParse(string key)
        {
            try
            {
                string[] tokens;
                if (!MxKey.TryDecodeTokens(out tokens, key))
                    return false;
                if (tokens.Length != 2)
                    return false;
                if (!MxKey.FirstKeyEquals(tokens, StringTable.GetString(50276)))
                    return false;

                Value = key;
                Id = Convert.ToInt32(tokens[1]);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
    }
}
