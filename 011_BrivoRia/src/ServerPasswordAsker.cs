/*
 * Builds a fixed dialog with fields for the user id, the password and, optionally, the domain,
 * stacked top to bottom, with OK and Cancel added by DialogButtons.AddOkCancel. The public
 * constructor shows the domain field under the server title. ProxyPasswordAsker reuses the
 * protected constructor with the proxy title and no domain field. On every close, whatever the
 * result, the three texts are copied into the public fields, so callers must check the dialog
 * result before using them.
 */
using System.Windows.Forms;

namespace BrivoRia
{
    /// <summary>Asks for the user id, password and domain the web server's Windows authentication wants.</summary>
    public class ServerPasswordAsker : Form
    {
        public string m_sUserId = "";
        public string m_sPassword = "";
        public string m_sDomain = "";

        protected readonly TextBox textBoxUserId = new TextBox { Width = 200 };
        /// <summary>
        /// UseSystemPasswordChar masks the typed characters.
        /// </summary>
        protected readonly TextBox textBoxPassword = new TextBox { Width = 200, UseSystemPasswordChar = true };
        protected readonly TextBox textBoxDomain = new TextBox { Width = 200 };
        protected readonly FlowLayoutPanel panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Padding = new Padding(10) };

        public ServerPasswordAsker() : this("SERVER_PASSWORD_DLG_TITLE", true)
        {
        }

        protected ServerPasswordAsker(string titleKey, bool withDomain)
        {
            Text = UtilitiesResString.ResString(titleKey);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            panel.Controls.Add(new Label { Text = UtilitiesResString.ResString("AB_DLG_LABEL_USER_ID"), AutoSize = true });
            panel.Controls.Add(textBoxUserId);
            panel.Controls.Add(new Label { Text = UtilitiesResString.ResString("AB_DLG_LABEL_PASSWORD"), AutoSize = true });
            panel.Controls.Add(textBoxPassword);
            // Without this branch the domain box is never placed on the form and its text stays
            // empty, so m_sDomain comes back as "".
            if (withDomain)
            {
                panel.Controls.Add(new Label { Text = UtilitiesResString.ResString("SERVER_PASSWORD_DLG_DOMAIN"), AutoSize = true });
                panel.Controls.Add(textBoxDomain);
            }
            DialogButtons.AddOkCancel(this, panel);
            FormClosing += delegate
            {
                m_sUserId = textBoxUserId.Text;
                m_sPassword = textBoxPassword.Text;
                m_sDomain = textBoxDomain.Text;
            };
        }
    }

    /// <summary>Asks for the user id and password of the web proxy.</summary>
    public class ProxyPasswordAsker : ServerPasswordAsker
    {
        /// <summary>
        /// The proxy dialog leaves out the domain field, so m_sDomain is always empty; a domain can
        /// still be typed into the user id.
        /// </summary>
        public ProxyPasswordAsker() : base("PROXY_PASSWORD_DLG_TITLE", false)
        {
        }
    }
}
