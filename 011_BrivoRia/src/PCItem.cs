namespace BrivoRia
{
    /// <summary>A product or category value of a case, and whether it is chosen.</summary>
    public class PCItem
    {
        public string Name;
        public bool Value;

        public PCItem(string name, bool value)
        {
            Name = name;
            Value = value;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
