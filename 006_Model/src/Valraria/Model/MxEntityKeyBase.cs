/*
 * Base for entity keys made of an entity type, a string id and an int number, encoded as a
 * three-token string that starts with the key type given to the constructor. The Assign overloads
 * funnel into either TryParse, which decodes such a string, or Assign(id, number), which builds
 * one, so Value, Id and Number stay in step. Equality compares entity type, id and number, and
 * GetKeyFromClientId picks a concrete key class by entity type.
 */
using System;

namespace Valraria.Model
{
    /// <summary>
    /// The MxObject key class.
    /// </summary>
    public abstract class MxEntityKeyBase : MxEntityKey
    {
        /// <summary>
        /// This is the first token every encoded key must carry; TryParse rejects strings that
        /// start with anything else.
        /// </summary>
        protected string keyType;

        public MxEntityKeyBase(MxFieldSchema schema, string keyType) : base(schema)
        {
            this.keyType = keyType;
        }

        public MxEntityKeyBase(string keyType) : base()
        {
            this.keyType = keyType;
        }

        /// <summary>
        /// Sources are tried in order: an encoded value wins, then type, id and number together,
        /// then id and number alone; e.g. (null, null, "abc", 5) becomes Assign("abc", 5).
        /// </summary>
        public override bool Assign(string value, int? entityType, string id, int? number)
        {
            if (!string.IsNullOrEmpty(value))
                return TryParse(value);
            if (entityType != null && !string.IsNullOrEmpty(id) && number != null)
                return Assign((EntityType) entityType.Value, id, number.Value);
            if (!string.IsNullOrEmpty(id) && number != null)
                return Assign(id, number.Value);
            return false;
        }

        public override bool Assign(EntityType entityType, string id, int number)
        {
            // An entity type different from this key's own is refused.
            if (entityType != EntityType)
                return false;
            return Assign(id, number);
        }

        /// <summary>
        /// Partial keys without an id or a number are always refused.
        /// </summary>
        public override bool Assign(EntityType entityType, string id)
        {
            return false;
        }

        public override bool Assign(EntityType entityType)
        {
            return false;
        }

        public override bool Assign(MxEntityKey key)
        {
            // An encoded key is preferred over its separate parts.
            if (key.HasKey)
                return this.TryParse(key.Value);
            if (key.HasEntityType && key.HasId && key.HasNumber)
                return Assign(key.EntityType, key.Id, key.Number);
            return false;
        }

        public override bool Assign(string skey)
        {
            return TryParse(skey);
        }

        public override bool Assign(string id, int number)
        {
            if (string.IsNullOrEmpty(id))
                return false;
            if (!base.Assign(EntityType, id, number))
                return false;
            // The key string is the key type, id and number joined by MxKey.Seperator, then URL-safe
            // base64-encoded; TryParse expects exactly these three tokens.
            Value = MxKey.EncodeUrlSafeBase64(keyType + MxKey.Seperator + id + MxKey.Seperator + Convert.ToString(number));
            return true;
        }

        public override bool TryParse(string value)
        {
            try
            {
                string[] parts;
                if (!MxKey.TryDecodeTokens(out parts, value))
                    return false;
                // There must be exactly three tokens: key type, id and number.
                if (parts.Length != 3)
                    return false;
                if (!MxKey.FirstKeyEquals(parts, this.keyType))
                    return false;
                this.Value = value;
                this.Id = parts[1];
                this.Number = Convert.ToInt32(parts[2]);
            }
                catch
            {
                return false;
            }
            return true;
        }
        public virtual string GetDefaultEntryUid()
        {
            return null;
        }

        public override bool Equals(object o)
        {
            if (o is MxEntityKeyBase)
                return Equals(o as MxEntityKeyBase);
            return base.Equals(o);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        protected bool Equals(MxEntityKeyBase o)
        {
            // Two keys with values are equal only when entity type, id and number all match; two
            // empty keys are equal, and an empty key never equals one with a value.
            if (HasValue)
            {
                if (o.HasValue)
                {
                    if (this.EntityType == o.EntityType)
                        if (this.Id == o.Id)
                            return this.Number == o.Number;
                    return false;
                }

                return false;
            }

            if (HasValue)
                return false;
            return !o.HasValue;
        }

        public override string ToString()
        {
            // E.g. id "abc" with number 5 prints "abc@5".
            if (HasValue)
                return Id + "@" + Number;
            else
                return "(empty)";
        }

        public static MxEntityKeyBase GetKeyFromClientId(EntityType entityType, string clientId, int number)
        {
            // Only these five entity types have key classes here; any other type returns null.
            switch (entityType)
            {
                case EntityType.AbEntry:
                    return new AbEntryKey(clientId, number);
                case EntityType.Opportunity:
                    return new OpportunityKey(clientId, number);
                case EntityType.Case:
                    return new CaseKey(clientId, number);
                case EntityType.CustomTable:
                    return new CustomKey(clientId, number);
                case EntityType.CustomChildTable:
                    return new CustomChildKey(clientId, number);
                default:
                    return null;
            }
        }
    }
}
