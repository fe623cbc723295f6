namespace BrivoRia
{
    /// <summary>A document owner choice offered by the server when an e-mail is saved.</summary>
    public class ValrariaDocOwner
    {
        public string OwnerValue;
        public string OwnerName;
        public bool IsSelected;

        /// <summary>The server marks its default choice with Default="1" (or "true").</summary>
        public ValrariaDocOwner(string value, string name, string isDefault)
        {
            OwnerValue = value;
            OwnerName = name;
            IsSelected = isDefault == "1" || string.Equals(isDefault, "true", System.StringComparison.OrdinalIgnoreCase);
        }
    }
}
