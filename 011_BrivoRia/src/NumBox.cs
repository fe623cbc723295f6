using System.Globalization;
using System.Windows.Forms;

namespace BrivoRia
{
    /// <summary>A text box that takes whole numbers between MinValue and MaxValue.</summary>
    public class NumBox : TextBox
    {
        public int MinValue { get; set; }
        public int MaxValue { get; set; } = int.MaxValue;

        /// <summary>The number shown, kept within MinValue and MaxValue (MinValue when the text is no number).</summary>
        public int Value
        {
            get
            {
                int v;
                if (!int.TryParse(Text, NumberStyles.Integer, CultureInfo.CurrentCulture, out v))
                    return MinValue;
                return v < MinValue ? MinValue : (v > MaxValue ? MaxValue : v);
            }
            set { Text = value.ToString(CultureInfo.CurrentCulture); }
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            if (!char.IsDigit(e.KeyChar) && !char.IsControl(e.KeyChar) && !(e.KeyChar == '-' && MinValue < 0))
                e.Handled = true;
            base.OnKeyPress(e);
        }

        protected override void OnValidating(System.ComponentModel.CancelEventArgs e)
        {
            Value = Value;
            base.OnValidating(e);
        }
    }
}
