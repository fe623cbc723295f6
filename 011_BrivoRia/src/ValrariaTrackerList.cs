namespace BrivoRia
{
    /// <summary>An e-mail tracking entry as listed by the server.</summary>
    public class ValrariaTrackerList
    {
        public string RecordID;
        public string Key;
        public string Name;
        public string FirstName;
        public string LastName;
        public string CompanyName;
        public string Email;
    }
}
