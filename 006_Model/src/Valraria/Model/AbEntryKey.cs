/*
 * Address book entry key built from a type name, an id and a number, stored as URL-safe base64 of
 * those three tokens. The Contact, Company and Individual keys reuse it through AssignTyped with
 * their own type names. The base type name is AbEntry.
 */
using System;

namespace Valraria.Model
{
    public class AbEntryKey : MxEntityKeyBase
    {
        internal const string AbEntryTypeName = "AbEntry";

        internal const string CompanyTypeName = "Company";

        internal const string IndividualTypeName = "Individual";

        internal const string ContactTypeName = "Contact";

        internal const string DefaultTypeName = "AbEntry";

        public AbEntryKey()
            : base(AbEntryTypeName)
        {
            EntityType = Model.EntityType.AddressBook;
        }

        public AbEntryKey(MxFieldSchema schema)
            : base(schema, AbEntryTypeName)
        {
            EntityType = Model.EntityType.AddressBook;
        }

        /// <summary>
        /// Throws when the id is empty or the number is out of range, so a constructed key always
        /// holds a valid value.
        /// </summary>
        public AbEntryKey(string id, int number)
            : base(AbEntryTypeName)
        {
            EntityType = Model.EntityType.AddressBook;
            if (!Assign(id, number))
                throw new InvalidProgramException();
        }

        /// <summary>
        /// Clear resets base state, so the address book entity type is set again afterwards.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            EntityType = Model.EntityType.AddressBook;
        }

        public override bool Assign(string id, int number)
        {
            return AssignTyped(AbEntryTypeName, id, number);
        }

        /// <summary>
        /// Only the four known type names pass, compared case-insensitively. The id must be
        /// non-empty and the number must be from 0 to 59999. For example, ("Company", "X", 0)
        /// encodes Company, X and 0 joined by Seperator.
        /// </summary>
        internal bool AssignTyped(string assignType, string id, int number)
        {
            if (ModelHelpers.CaselessSysCompare(assignType, ContactTypeName) != 0
                && ModelHelpers.CaselessSysCompare(assignType, CompanyTypeName) != 0
                && ModelHelpers.CaselessSysCompare(assignType, IndividualTypeName) != 0
                && ModelHelpers.CaselessSysCompare(assignType, AbEntryTypeName) != 0)
                return false;
            if (!string.IsNullOrEmpty(id))
            {
                if (number >= 0 && number < 60000)
                {
                    Id = id;
                    Number = number;
                    Value = MxKey.EncodeUrlSafeBase64(assignType + MxKey.Seperator + id + MxKey.Seperator + Convert.ToString(number));
                    return true;
                }
            }
            return false;
        }

        public override bool TryParse(string value)
        {
            bool flag = true;
            try
            {
                if (!TryDecodeTokens(out var fieldValues, value))
                {
                    return false;
                }
                if (fieldValues.Length != 3)
                {
                    return false;
                }
                // Any of the four type names is accepted, but the type token itself is not stored,
                // only the id and number.
                if (!AnyKeyMatches(fieldValues, new string[4] { "Company", "Contact", "Individual", "AbEntry" }))
                {
                    return false;
                }
                this.Value = value;
                base.Id = fieldValues[1];
                base.Number = Convert.ToInt32(fieldValues[2]);
                return flag;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Only keys with an id and a number above zero produce a value, always encoded with the
        /// Contact type name; otherwise the result is null.
        /// </summary>
        internal string ToKeyValue()
        {
            if (HasId && HasNumber && Number > 0)
            {
                return EncodeUrlSafeBase64("Contact" + Seperator + Id + Seperator + Convert.ToString(Number));
            }
            return null;
        }
    }
}
