/*
 * A key for a user's default opportunity entry. The entry id is the user id wrapped in Prefix and
 * Suffix, and Uid holds that bare user id. TryParse rebuilds the key from a packed string and
 * Assign builds it from an id and a number. UserId2Id and Id2UserId convert between the user id
 * and the wrapped id. The special MxUidKey.CurrentUser value bypasses wrapping and packing in both
 * TryParse and Assign.
 */
namespace QuaneTec.Client.Object
{
    using System;

    public class OpportunityDefaultKey : OpportunityKey
    {
        private const string Prefix = "@";
        private const string Suffix = ".OPP";

        public string Uid { get; protected set; }

        public OpportunityDefaultKey() 
        {
        }

        public OpportunityDefaultKey(string id, int number) : base (id, number) 
        {
        }

        public override bool TryParse(string value)
        {
        	bool r = true;
            try
            {
                // The current-user marker is stored as it is: the same value goes into Uid, Id and
                // Value, and Number is 0.
                if (MxUidKey.CurrentUser.Equals(value))
                {
                    Uid = value;
                    Id = value;
                    Number = 0;
                    Value = value;
                }
                else
                {
                    string[] keys;
                    if (!MxKey.Unpack(out keys, value))
                    {
                        return false;
                    }

                    // A packed key must unpack to exactly three parts: the object name, the entry
                    // id and the number.
                    if (keys.Length != 3)
                    {
                        return false;
                    }

                    if (!IsForObject(keys, ObjectName))
                    {
                        return false;
                    }

                    if (!MX.StartWith(keys[1], Prefix) &&
                        !MX.EndWith(keys[1], Suffix))
                    {
                        return false;
                    }

                    Value = value;
                    Id = keys[1];
                    // A non-numeric number part throws here and makes TryParse return false. By
                    // then Value and Id already hold their new contents.
                    Number = Convert.ToInt32(keys[2]);

                    // Uid is null when the id lacks the prefix or the suffix.
                    Uid = Id2UserId(Id);
                }
            }
            catch
            {
                r = false;
            }

            return r;
        }

        public override bool Assign(string id, int number)
        {
            // An empty or null id returns false and leaves the key unchanged.
            if (string.IsNullOrEmpty(id))
            {
                return false;
            }

            // For the current-user marker, Value holds the raw id instead of a packed key.
            if (MxUidKey.CurrentUser.Equals(id))
            {
                Uid = id;
                Id = id;
                Number = number;
                Value = id;
            }
            else if (MX.StartWith(id, Prefix))
            {
                string uid = Id2UserId(id);
                if (uid == null) 
                {
                    return false;
                }

                Uid = uid;
                Id = id;
                Number = number;
                Value = MxKey.Pack(ObjectName + "\t" + id + "\t" + Convert.ToString(number));
            }
            else
            {
                Uid = id;
                Id = UserId2Id(id);
                Number = number;
                Value = MxKey.Pack(ObjectName + "\t" + Id + "\t" + Convert.ToString(number));
            }

            return true;
        }

        public override string GetDefaultEntryUid()
        {
            return Id2UserId(Id);
        }

        public static string UserId2Id(string uid)
        {
            if (string.IsNullOrEmpty(uid))
            {
                return null;
            }

            return Prefix + uid + Suffix;
        }

        public static string Id2UserId(string value)
        {
            if (!MX.StartWith(value, Prefix) ||
                !MX.EndWith(value, Suffix))
            {
                return null;
            }

            string uid = value.Substring(Prefix.Length, value.Length - Suffix.Length - Prefix.Length);
            if (string.IsNullOrEmpty(uid)) 
            {
                return null;
            }

            return uid;
        }
    }
}
