/*
 * Holds a lead's fields from the server and formats them into a name line and a status line for
 * display.
 */
namespace BrivoRia
{
    /// <summary>A lead found on the server.</summary>
    public class ValrariaLead
    {
        public string Key;
        public string FirstName;
        public string LastName;
        public string CompanyName;
        public string Email;
        public string Owner;
        public string Status;
        public string Source;

        public ValrariaLead(string key, string firstName, string lastName, string companyName, string email,
            string owner, string status, string source)
        {
            Key = key;
            FirstName = firstName;
            LastName = lastName;
            CompanyName = companyName;
            Email = email;
            Owner = owner;
            Status = status;
            Source = source;
        }

        /// <summary>"Last, First (Company)".</summary>
        public string DisplayName()
        {
            // Example: last "Roe", first "Ann", company "Co" gives "Roe, Ann (Co)"; with no first
            // name it is "Roe (Co)"; with no company it is just the name part.
            string name = string.IsNullOrEmpty(FirstName) ? LastName : LastName + ", " + FirstName;
            return string.IsNullOrEmpty(CompanyName) ? name : name + " (" + CompanyName + ")";
        }

        public string DisplayStatusOwnerSource()
        {
            // Empty or null parts keep their separators, so a missing owner gives "Open /  / Web".
            return Status + " / " + Owner + " / " + Source;
        }
    }
}
