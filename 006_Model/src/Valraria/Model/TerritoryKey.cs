using System;

namespace Valraria.Model
{
    /// <summary>
    /// Territory key object consists of the key value and the numeric id of the territory.
    ///  + numeric id is the actual value stored in the database. It is unique for each territory record.
    ///  + key value is a string represent the territory in the database.  territory key is always prefixed with Territory
    ///     for example: Territory ID=1000. Territory is the type of object the key is referencing.  ID is a keyword
    ///     to represent the numeric id of an territory, and it is followed by = sign and numeric id following it.
    /// </summary>
    public class TerritoryKey : MxInt32KeyBase
    {
        protected const string ObjectType = "Territory";

        /// <summary>
        /// Construct a TerritoryKey of the default schema.
        /// </summary>
        public TerritoryKey() : base(EntityType.Territory) { }

        /// <summary>
        /// Construct a TerritoryKey using the given schema.
        /// </summary>
        /// <param name="schema">schema to use</param>
        public TerritoryKey(KeySchema schema) : base(schema, EntityType.Territory) { }

        /// <summary>
        /// Assign the Territory key from a record id.
        /// Pass zero will reset the Territory key
        /// </summary>
        /// <param name="recordId">record id used to assign Territory key</param>
        public override void Assign(int recordId)
        {
            // Ids of zero or less clear the key instead of encoding it.
            if (recordId > 0)
            {
                // The value is the object type, the id keyword and the id, made URL-safe Base64.
                Value = MxKey.EncodeUrlSafeBase64(ObjectType + KEYWORD_ID + recordId);
                Id = recordId;
            }
            else
            {
                Clear();
            }
        }

        /// <summary>
        /// Assign the Territory key from a string represent an Territory key
        /// empty or null will reset the Territory key.
        /// parameter needs to be of the format Territory ID=1000
        /// </summary>
        /// <param name="key">key string</param>
        public override bool TryParse(string key)
        {
            // Any exception from decoding or number conversion turns into false, so this parse
            // never throws.
            try
            {
                string[] vals;
                if (!MxKey.TryDecodeTokens(out vals, key))
                    return false;

                // Exactly two tokens, and the first has to name this object type.
                if (vals.Length != 2 || !MxKey.FirstKeyEquals(vals, ObjectType))
                    return false;

                // For "Territory ID=1000" the second token converts to 1000; a non-numeric token
                // throws and is caught below.
                int id = System.Convert.ToInt32(vals[1]);
                // Zero is refused to match Assign, where zero means an empty key.
                if (id == 0)
                    return false;

                Id = id;
                Value = key;
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }
    }
}
