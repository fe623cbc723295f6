namespace BrivoRia
{
    /// <summary>A combo box entry: the text shown and the value sent to the server.</summary>
    public class ComboboxItem
    {
        public string Text;
        public string Value;

        public override string ToString()
        {
            return Text;
        }
    }
}
