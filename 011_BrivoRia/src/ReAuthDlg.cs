/*
 * Shows a dialog with a text box for the server address and two radio buttons that choose Windows
 * authentication or OAuth. m_sBaseURL has to be set before SetupControls is called, because that
 * method copies it into the text box and takes the radio choice from Options.m_bOAuth. When the
 * form closes, the trimmed text and the Windows choice are copied back into the public fields.
 */
using System.Windows.Forms;

namespace BrivoRia
{
    /// <summary>Changes the web server address and whether it signs in with Windows authentication or OAuth.</summary>
    public class ReAuthDlg : Form
    {
        public string m_sBaseURL = "";
        public bool m_bIsWinAuth;

        private readonly TextBox textBoxURL = new TextBox { Width = 300 };
        private readonly RadioButton radioWinAuth = new RadioButton { AutoSize = true };
        private readonly RadioButton radioOAuth = new RadioButton { AutoSize = true };

        public ReAuthDlg()
        {
            Text = UtilitiesResString.ResString("VALRARIA");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            radioWinAuth.Text = UtilitiesResString.ResString("OPTION_WINDOWS_AUTHENTICATION");
            radioOAuth.Text = UtilitiesResString.ResString("OPTION_OAUTH");
            FlowLayoutPanel panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Padding = new Padding(10) };
            panel.Controls.Add(new Label { Text = UtilitiesResString.ResString("OPTION_WEB_ACCESS_URL"), AutoSize = true });
            panel.Controls.Add(textBoxURL);
            panel.Controls.Add(radioWinAuth);
            panel.Controls.Add(radioOAuth);
            DialogButtons.AddOkCancel(this, panel);
            // This runs on every close, whatever the dialog result, so the fields change even when
            // the user cancels; check DialogResult before using them.
            FormClosing += delegate
            {
                m_sBaseURL = textBoxURL.Text.Trim();
                m_bIsWinAuth = radioWinAuth.Checked;
            };
        }

        /// <summary>Shows the current address and authentication.</summary>
        public void SetupControls()
        {
            textBoxURL.Text = m_sBaseURL;
            // Both buttons are set explicitly, so exactly one of them is checked even on a form
            // that was shown before.
            radioOAuth.Checked = Options.m_bOAuth;
            radioWinAuth.Checked = !Options.m_bOAuth;
        }
    }
}
