namespace BrivoRia
{
    /// <summary>A document readaccess choice offered by the server when an e-mail is saved.</summary>
    public class ValrariaDocReadAccess
    {
        public string ReadAccessValue;
        public string ReadAccessName;
        public bool IsSelected;

        /// <summary>The server marks its default choice with Default="1" (or "true").</summary>
        public ValrariaDocReadAccess(string value, string name, string isDefault)
        {
            ReadAccessValue = value;
            ReadAccessName = name;
            IsSelected = isDefault == "1" || string.Equals(isDefault, "true", System.StringComparison.OrdinalIgnoreCase);
        }
    }
}
