/*
 * Keeps a key as an encoded Value plus its decoded Type and Uid, where Assign only accepts
 * activity, task or message as the type. TryParse starts from an encoded string and fills all
 * three; Assign builds the encoded Value from the parts.
 */
using System;
namespace Valraria.Model
{
    public class FreeTimeKey : MxKey
    {
        public string Type { get; protected set; }
        public string Uid { get; protected set; }

        public FreeTimeKey(KeySchema schema) : base(schema)
        {
            Uid = null;
            Type = null;
        }

        public FreeTimeKey()
        {
            Uid = null;
            Type = null;
        }

        public override bool TryParse(string key)
        {
            try
            {
                string[] ss;
                // Any decoding failure, wrong token count or exception yields false and leaves
                // Value, Type and Uid as they were.
                if (!TryDecodeTokens(out ss, key)) return false;
                if (ss.Length != 2) return false;
                if (!AnyKeyMatches(ss, new[] { "activity", "task", "message" }))
                    return false;

                Value = key;
                Type = ss[0];
                Uid = ss[1];
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public bool Assign(string type, string uid)
        {
            if (!ModelHelpers.EqualSysCaseless(type, "activity") &&
                !ModelHelpers.EqualSysCaseless(type, "task") &&
                !ModelHelpers.EqualSysCaseless(type, "message"))
                return false;

            if (string.IsNullOrEmpty(uid))
                return false;

            // For example Assign("task", "42") stores the URL-safe Base64 of "task:42" as Value,
            // and ToString then returns task:42.
            Value = EncodeUrlSafeBase64(type + ":" + uid);
            Type = type;
            Uid = uid;
            return true;
        }

        public override string ToString()
        {
            if (HasValue)
                return $"{Type}:{Uid}";
            return ModelHelpers.NullString;
        }
    }
}
