namespace BrivoRia
{
    /// <summary>A list entry with a name shown and a string or integer value.</summary>
    public class ComboItem
    {
        public string Name;
        public string Value;
        public int intValue;

        public ComboItem(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public ComboItem(string name, int value)
        {
            Name = name;
            intValue = value;
            Value = value.ToString();
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
