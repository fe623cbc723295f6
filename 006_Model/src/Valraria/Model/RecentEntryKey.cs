/*
 * Integer key for recent entries. Assign(int) builds the string value by URL-safe Base64 encoding
 * the RecentEntry type name, the key separator and the id. TryParse accepts a string only when it
 * decodes into exactly two tokens whose first is that type name.
 */
using Valraria.Collections;
using System;
namespace Valraria.Model
{
    /// <summary>
    /// Object Key.
    /// </summary>
    public class RecentEntryKey : MxInt32KeyBase
    {
        #region Overrides

        public RecentEntryKey() : base(EntityType.RecentEntry) { }

        public RecentEntryKey(KeySchema schema) : base(schema, EntityType.RecentEntry) { }

        public void Assign(RecentEntryKey key)
        {
            // Copies both parts so that Value and Id stay consistent; a null key throws.
            Value   = key.Value;
            Id      = key.Id;
        }

        public override void Assign(int id)
        {
            // For id 42 the encoded text is the RecentEntry type name, then KeyValueSeperator,
            // then "42", and Id becomes 42.
            Value = EncodeUrlSafeBase64("" + TypeName.RecentEntry + KeyValueSeperator + id);
            Id = id;
        }

        public override bool TryParse(string skey)
        {
            try
            {
                string[] split;

                if (!TryDecodeTokens(out split, skey))
                    return false;

                // Rejects strings with extra or missing tokens and strings for other key types.
                if (split.Length != 2 || !FirstKeyEquals(split, TypeName.RecentEntry))
                    return false;

                Value   = skey;
                // A second token that is not numeric, or that is out of Int32 range, throws; the
                // catch turns this into false.
                Id      = Convert.ToInt32(split[1]);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }
        #endregion
    }
}
