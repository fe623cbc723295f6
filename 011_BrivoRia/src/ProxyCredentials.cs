using System;
using System.Net;

namespace BrivoRia
{
    /// <summary>The user name and password given for the web proxy, for any authentication scheme.</summary>
    public class ProxyCredentials : ICredentials
    {
        private readonly NetworkCredential m_Credential;

        public ProxyCredentials(string userId, string password)
        {
            string domain = "";
            int slash = userId.IndexOf('\\');
            if (slash > 0)
            {
                domain = userId.Substring(0, slash);
                userId = userId.Substring(slash + 1);
            }
            m_Credential = new NetworkCredential(userId, password, domain);
        }

        /// <summary>
        /// The same credential is returned for every address and scheme.
        /// </summary>
        public NetworkCredential GetCredential(Uri uri, string authType)
        {
            return m_Credential;
        }
    }
}
