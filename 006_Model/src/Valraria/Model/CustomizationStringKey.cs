using System;

namespace Valraria.Model
{
    /// <summary>
    /// Key for a customization string, built from the entity name and an Int32 identifier.
    /// </summary>
    public class CustomizationStringKey : MxInt32KeyBase
    {

        public CustomizationStringKey(KeySchema schema)
            : base(schema, EntityType.CustomizationString)
        {
        }

        internal CustomizationStringKey() : base(EntityType.CustomizationString)
        {
        }

        /// <summary>
        /// assigns the given identifier to this key
        /// </summary>
        /// <param name="Id">the identifier</param>
        public override void Assign(Int32 Id)
        {
            // The value is the URL-safe Base64 of "CustomizationString", a tab and the id, so
            // TryParse can split it back into exactly two tokens.
            Value = MxKey.EncodeUrlSafeBase64(string.Concat("CustomizationString", "\t", Id));
            this.Id = Id;
        }

        /// <summary>
        /// try to parse the given string into a tokenized pair
        /// </summary>
        /// <param name="key">the string to parse</param>
        /// <returns>
        /// true if the parsing was successful. the assembly string must match the type and calling Id
        /// without the calling Id if the key represents an entity
        /// </returns>
        public override bool TryParse(string key)
        {
            try
            {
                String[] tkn;
                // Only a key that decodes to two tokens whose first is "CustomizationString" is
                // accepted; a key of another entity type is rejected here.
                if (!MxKey.TryDecodeTokens(out tkn, key) ||
                    tkn.Length != 2 ||
                    !MxKey.FirstKeyEquals(tkn, "CustomizationString"))
                    return false;
                // Value and Id are set only after the token checks pass, but if the Int32
                // conversion throws, Value has already been overwritten with the rejected key.
                Value = key;
                Id = Convert.ToInt32(tkn[1]);
                return true;
            }
            catch (Exception) { return false; }
        }
    }
}
