using System;

namespace Valraria.Model
{
    public class CurrencyExchangeKey : MxInt32KeyBase
    {        
        /// 
        /// The Object Name of the Object that this Key identifies
        /// 
        public const string ObjectName = "CurrencyExchange";

        public CurrencyExchangeKey() : base(EntityType.CurrencyExchange){}
        /// <summary>
        /// This overload tags the key with EntityType.CurrencyExchange, as does the parameterless
        /// constructor.
        /// </summary>
        public CurrencyExchangeKey(KeySchema schema) : base(schema, EntityType.CurrencyExchange) {}

        /// 
        /// Assign the specified key
        /// 
        /// 
        public void Assign(CurrencyExchangeKey key)
        {
            // Copies both the encoded string and the numeric id so the two stay in step; key must
            // not be null.
            Value = key.Value;
            Id = key.Id;
        }

        /// 
        /// Assign the specified currency exchange id
        /// 
        /// 
        public override void Assign(int typeId)
        {
            // Ids of zero or below clear the encoded value, but Id still records the value that
            // was passed in.
            if (typeId > 0)
                Value = MxKey.EncodeUrlSafeBase64(ObjectName + "{" + "Id=" + typeId);
            else
                Clear();

            Id = typeId;
        }

        /// 
        /// Attempts to parse the specified string to create a new CurrencyExchange key.
        /// 
        /// the key string to be parsed
        /// true if successful, false otherwise
        public override bool TryParse(string key)
        {
            string[] pair;
            if (MxKey.TryDecodeTokens(out pair, key))
            {
                // A valid key decodes to exactly two tokens: the object name and the numeric id.
                if (pair.Length == 2)
                {
                    if (MxKey.FirstKeyEquals(pair, ObjectName))
                    {
                        // A non-numeric id throws FormatException instead of returning false.
                        int id = Convert.ToInt32(pair[1]);
                        // An id of zero is treated as no key; negative ids are accepted.
                        if (id == 0)
                            return false;

                        Id = id;
                        // The original encoded string is kept as given rather than being
                        // re-encoded.
                        Value = key;
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
