namespace BrivoRia
{
    /// <summary>A document category choice offered by the server when an e-mail is saved.</summary>
    public class ValrariaDocCategory
    {
        public string CategoryValue;
        public string CategoryName;
        public bool IsSelected;

        /// <summary>The server marks its default choice with Default="1" (or "true").</summary>
        public ValrariaDocCategory(string value, string name, string isDefault)
        {
            CategoryValue = value;
            CategoryName = name;
            IsSelected = isDefault == "1" || string.Equals(isDefault, "true", System.StringComparison.OrdinalIgnoreCase);
        }
    }
}
