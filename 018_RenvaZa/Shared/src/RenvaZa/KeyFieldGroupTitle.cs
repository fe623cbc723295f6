namespace RenvaZa
{
        // Moved here from Content_Preferences (018), where it was nested, so that the mobile site's details pages
        // (019) use the same class.
        public class KeyFieldGroupTitle
        {
            public int Index;
            public string Text;

            public KeyFieldGroupTitle(int index, string text)
            {
                this.Index = index;
                this.Text = text;
            }
        }
}
