/*
 * Address book key for a default entry, whose Id is a user id prefixed with "@". It is encoded as
 * the tokens AbEntry, Id and number. The UidKey.CurrentUser token bypasses encoding and is stored
 * raw in Uid, Id and Value with number 0.
 */
using System;

namespace Valraria.Model
{
    public class AbEntryDefaultKey : AbEntryKey
    {
        private const string uidSymbol = "@";

        public string Uid { get; protected set; }

        /// <summary>
        /// With a schema present, the user id is turned into display text through the access
        /// context.
        /// </summary>
        public override string DisplayValue
        {
            get
            {
                if (HasValue)
                {
                    if (Schema != null)
                        return Schema.AContext.Uid2DisplayValue(Uid);
                    else
                        return base.DisplayValue;
                }
                return base.DisplayValue;
            }
        }

        internal AbEntryDefaultKey() { }

		public AbEntryDefaultKey(KeySchema schema) : base(schema) { }

		/// <summary>
		/// Requires exactly three decoded tokens, the first being AbEntry and the second starting
		/// with "@"; a non-numeric third token throws in Convert.ToInt32 and is caught as false.
		/// </summary>
		public override bool TryParse(string value)
        {
            bool flag = true;
            try
            {
                if (!((object)UidKey.CurrentUser).Equals((object)value))
                {
                    if (!TryDecodeTokens(out var fieldValues, value))
                    {
                        return false;
                    }
                    if (fieldValues.Length != 3)
                    {
                        return false;
                    }
                    if (!FirstKeyEquals(fieldValues, "AbEntry"))
                    {
                        return false;
                    }
                    if (!ModelHelpers.SysString.StartWith(fieldValues[1], "@"))
                    {
                        return false;
                    }
                    this.Value = value;
                    Id = fieldValues[1];
                    Number = Convert.ToInt32(fieldValues[2]);
                    Uid = Id2UserId(Id);
                }
                else
                {
                    Uid = value;
                    Id = value;
                    Number = 0;
                    Value = value;
                }
                return flag;
            }
            catch
            {
                return false;
            }
        }

        public override bool Assign(string id, int number)
        {
            if (!string.IsNullOrEmpty(id))
            {
                // For example, id "abc" with number 2 gives Uid "abc", Id "@abc" and an encoded
                // Value of AbEntry, "@abc", 2. Id "@abc" gives the same Uid and Id. Id "@" fails
                // because it holds no user id.
                if (!((object)UidKey.CurrentUser).Equals((object)id))
                {
                    if (ModelHelpers.SysString.StartWith(id, "@"))
                    {
                        string text = Id2UserId(id);
                        if (text == null)
                        {
                            return false;
                        }
                        Uid = text;
                        Id = id;
                        Number = number;
                    }
                    else
                    {
                        Uid = id;
                        Id = UserId2Id(id);
                        Number = number;
                    }
                    Value = JoinEncoded(new object[] { "AbEntry", Id, number });
                    return true;
                }
                Uid = id;
                Id = id;
                Number = number;
                Value = id;
                return true;
            }
            return false;
        }

        public override string GetDefaultEntryUid()
        {
            return Id2UserId(Id);
        }

        public static string UserId2Id(string uid)
        {
            if (string.IsNullOrEmpty(uid))
                return null;
            return "@" + uid;
        }

        /// <summary>
        /// Returns null unless the value starts with "@" and has something after it, so "@" alone
        /// and any unprefixed string both give null.
        /// </summary>
        public static string Id2UserId(string value)
        {
            if (!ModelHelpers.SysString.StartWith(value, "@"))
                return null;
            string result = value.Substring("@".Length);
            if (string.IsNullOrEmpty(result))
            {
                return null;
            }
            return result;
        }

        public override string ToString()
        {
            if (HasValue)
                return Id;
            return "null";
        }
    }
}
