using System.Collections.Generic;

namespace BrivoRia
{
    /// <summary>An address book entry found on the server.</summary>
    public class ValrariaContact
    {
        public enum TContactType
        {
            Unknown,
            Individual,
            Company,
            Contact
        }

        public string DisplayName;
        public string CompanyName;
        public string Email;
        public string Key;
        public TContactType Type;
        /// <summary>The first column of the user's column setup, and the other columns in Rows.</summary>
        public string DisplayFirstColValue;
        public List<string> Rows = new List<string>();

        public ValrariaContact(string displayName, string companyName, string email, string key, TContactType type)
        {
            DisplayName = displayName;
            CompanyName = companyName;
            Email = email;
            Key = key;
            Type = type;
        }

        public ValrariaContact(string displayName, string companyName, string email, string key, TContactType type,
            string displayFirstColValue, List<string> rows)
            : this(displayName, companyName, email, key, type)
        {
            DisplayFirstColValue = displayFirstColValue;
            Rows = rows ?? new List<string>();
        }

        /// <summary>The name, followed by the company for a contact of a company.</summary>
        public string DisplayNameWithParent()
        {
            if (Type == TContactType.Contact && !string.IsNullOrEmpty(CompanyName))
                return DisplayName + " (" + CompanyName + ")";
            return DisplayName;
        }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
