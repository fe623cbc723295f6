using System;
using System.Security.Cryptography;
using System.Web;
using System.Windows.Forms;

namespace BrivoRia
{
    /// <summary>
    /// OAuth sign-in to the web server (authorization code with PKCE): the server's sign-in page is shown in a
    /// browser control; when it redirects back with the code, the user id and the address book, the dialog
    /// closes with OK and the code is exchanged later (TalkToServer.VerifyOAuthToken) with m_sCodeVerifier.
    /// </summary>
    public class OAuthWrapper : Form
    {
        internal const string RedirectUri = "http://127.0.0.1/oauth/outlook";

        public string m_sOAuthCode = "";
        public string m_sCodeVerifier;
        public string m_sUID = "";
        public string m_sAddressBook = "";

        private readonly WebBrowser m_Browser = new WebBrowser { Dock = DockStyle.Fill };

        public OAuthWrapper(string clientId)
        {
            Text = UtilitiesResString.ResString("VALRARIA");
            StartPosition = FormStartPosition.CenterScreen;
            Width = 600;
            Height = 700;
            byte[] verifier = new byte[32];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                rng.GetBytes(verifier);
            m_sCodeVerifier = Base64Url(verifier);
            string challenge;
            using (SHA256 sha = SHA256.Create())
                challenge = Base64Url(sha.ComputeHash(System.Text.Encoding.ASCII.GetBytes(m_sCodeVerifier)));

            Controls.Add(m_Browser);
            m_Browser.Navigating += Browser_Navigating;
            Load += delegate
            {
                m_Browser.Navigate(Options.m_sBaseURL.TrimEnd('/') + "/oauth/authorize?response_type=code&client_id="
                    + HttpUtility.UrlEncode(clientId) + "&redirect_uri=" + HttpUtility.UrlEncode(RedirectUri)
                    + "&code_challenge=" + challenge + "&code_challenge_method=S256");
            };
        }

        private void Browser_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            if (!e.Url.ToString().StartsWith(RedirectUri, StringComparison.OrdinalIgnoreCase))
                return;
            e.Cancel = true;
            var query = HttpUtility.ParseQueryString(e.Url.Query);
            m_sOAuthCode = query["code"] ?? "";
            m_sUID = query["uid"] ?? "";
            m_sAddressBook = query["ab"] ?? "";
            DialogResult = m_sOAuthCode.Length > 0 ? DialogResult.OK : DialogResult.Abort;
        }

        private static string Base64Url(byte[] data)
        {
            return Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }
    }
}
