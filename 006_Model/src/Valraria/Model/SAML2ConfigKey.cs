namespace Valraria.Model
{
    /// <summary>This represents a key of a SAML2 configuration / SAML2 federation settings. The Id of the object is also the value of the key by default. It is used
    /// to define object keys in the model.</summary>
    public class SAML2ConfigKey : MxInt32KeyBase
    {
        /// <summary>
        /// Creates an empty key for SAML2 configuration
        /// </summary>
        public SAML2ConfigKey() : base(EntityType.SAML2Config) { }

        /// <summary>
        /// Creates an empty key for SAML2 configuration
        /// </summary>
        public SAML2ConfigKey(KeySchema schema) : base(schema, EntityType.SAML2Config) { }

        /// <summary>
        /// Copies the references from another key to this one.
        /// </summary>
        /// <param name="key">Key to copy references from and store in this one.</param>
        public void Assign(SAML2ConfigKey key)
        {
            // Copies both the encoded value and the numeric id, so they stay consistent with each
            // other; a null key throws.
            Value = key.Value;
            Id = key.Id;
        }

        /// <summary>
        /// Assigns a new SAML2 configuration key.
        /// </summary>
        /// <param name="Id">new key</param>
        public override void Assign(int Id)
        {
            // The key string joins the type prefix, a separator and the id, then is url-safe
            // Base64 encoded, so the value always agrees with Id.
            Value = MxKey.EncodeUrlSafeBase64(StringTableLoader.GetString(31446) + StringTableLoader.GetString(16626) + Id);
            this.Id = Id;
        }

        /// <summary>
        /// Tries to parse the given key.
        /// </summary>
        /// <param name="key">Given key string to parse.</param>
        /// <returns>True if successful, false otherwise.</returns>
        public override bool TryParse(string key)
        {
            // Any exception, including a non-numeric or out-of-range id, is reported as false
            // instead of being thrown.
            try
            {
                string[] parts;
                // parse key
                if (!MxKey.TryDecodeTokens(out parts, key)) return false;
                // Not a valid SAML2 configuration key
                if (parts.Length != 2 || !MxKey.FirstKeyEquals(parts, StringTableLoader.GetString(31446))) return false;
                // Valid key found.
                Value = key;
                // The stored value is the encoded input string, exactly as it was given to this
                // method.
                Id = System.Convert.ToInt32(parts[1]);
            }
            catch (System.Exception)
            {
                // Key not valid.
                return false;
            }

            return true;
        }
    }
}
