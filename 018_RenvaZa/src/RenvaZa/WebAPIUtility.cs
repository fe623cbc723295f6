/*
 * Finds the Web API endpoint and an access token for the current session. GetAPIUrl reads the
 * WEBAPI_URL setting once per session, turns a relative value into an absolute URL on the current
 * host and ends it with Data.svc. GetWebAPIToken picks Windows authentication and SSL from session
 * and the URL. It keeps the cached token while the token manager still resolves it, and otherwise
 * gets a new one from the session login string. GetDataClient builds a WCF client whose binding
 * matches those choices.
 */
using System.Web;
using System.ServiceModel;
using System.Text;
using QuaneTec;
using Valraria.Authentication;
using System.Security.Principal;
using Valraria.Web;
using Valraria.Data;
using System;
using System.Security.Cryptography;

namespace RenvaZa
{
    public class WebAPIUtility
    {
        public static string GetAPIUrl()
        {
            System.Web.SessionState.HttpSessionState session = HttpContext.Current.Session;
            // The result is cached even when empty, so a failed lookup is not retried in the same
            // session.
            if (session["__ValrariaWebAPIUrl"] == null)
            {
                string url = string.Empty;
                try
                {
                    IntPtr ctx = ValrariaSession.PushActivationContext();
                    GlobalAccess ga = new GlobalAccess();
                    ValrariaSession.PopActivationContext(ctx);

                    url = ga.GetMaConfigString("", "Global Settings", "WEBAPI_URL");

                    if (url != null && !url.ToLowerInvariant().StartsWith("http://") && !url.ToLowerInvariant().StartsWith("https://"))
                    {
                        string appPath = HttpContext.Current.Request.Url.AbsoluteUri;
                        if (appPath.Contains(HttpContext.Current.Request.Url.LocalPath))
                        {
                            appPath = appPath.Substring(0, appPath.IndexOf(HttpContext.Current.Request.Url.LocalPath) + 1);
                            if (url.StartsWith("/")) url = url.Substring(1);
                            url = appPath + url;
                        }
                    }
                    if (url == null) url = string.Empty;
                    // The Data.svc check ignores letter case; a missing slash is added before
                    // appending.
                    if (url.Length > 0 && !url.ToLowerInvariant().EndsWith("data.svc"))
                    {
                        if (!url.EndsWith("/")) url += "/";
                        url += "Data.svc";
                    }
                }
                catch
                {
                }
                // After an exception, url keeps whatever it held when the error was thrown, and
                // that value is cached.
                session["__ValrariaWebAPIUrl"] = url;
            }

            return (string)session["__ValrariaWebAPIUrl"];
        }

        /// <summary>
        /// Derive a Web API token from the current HttpSession state, renewing it if necessary.
        /// </summary>
        public static string GetWebAPIToken()
        {
			string sEmail = "";
			string sCompany = "";

            if (HttpContext.Current == null || HttpContext.Current.Session == null) return String.Empty;
            System.Web.SessionState.HttpSessionState session = HttpContext.Current.Session;
            string webAPIUrl = GetAPIUrl();
            if (webAPIUrl.Length == 0) return System.String.Empty;

            // Unboxing throws if session lacks USE_NT_AUTHENTICATION.
            bool useWinAuth = (bool)session["USE_NT_AUTHENTICATION"];
            bool useSSL = webAPIUrl.ToLowerInvariant().StartsWith("https://");
            // The returned client is not kept here.
            GetDataClient(webAPIUrl, useWinAuth, useSSL);

            string token = (string)session["__ValrariaWebAPIToken"];
            TokenManager tm = ValrariaSession.GetTokenManager(useWinAuth, HttpContext.Current.Application);
            string userID = string.Empty;
            string userType = string.Empty;
            string identity = String.Empty;
            string login = (string)session["loginString"];
            string sDefaultBUAbEntryKey = "";
            string sMasterDBVendorKey = "";

            // validate the token if we have one
            if (token != null)
            {
                // An existing token is kept only while it still maps to an identity; an empty
                // identity means it has expired.
                identity = tm.GetUserIdentity(token, out userID, out userType, out sDefaultBUAbEntryKey, out sMasterDBVendorKey);
                if (String.IsNullOrEmpty(identity)) token = null;  // clear expired token
            }

            // request a new token if we need one
            if (token == null)
            {
                // The login string stored in session is resolved to an identity, and sEmail and
                // sCompany are passed empty.
                identity = tm.GetUserIdentity(login, out userID, out userType, out sDefaultBUAbEntryKey, out sMasterDBVendorKey);
                if (!String.IsNullOrEmpty(identity))
                {
					token = tm.GetToken(identity, userID, userType, sEmail, sCompany, useWinAuth);
				}
            }

            // save the token and return
            if (String.IsNullOrEmpty(token)) return String.Empty;
            // When no token is obtained, the method returns empty before this line, so session
            // keeps its old value, which the next call checks again.
            session["__ValrariaWebAPIToken"] = token;
            return token;
        }

        private static DataClient GetDataClient(string url, bool useWinAuth, bool useSSL)
        {
            BasicHttpBinding binding = new BasicHttpBinding();
            EndpointAddress endpoint = new EndpointAddress(url);
            string authorization = null;

            if (useWinAuth)
            {
                // Without SSL, TransportCredentialOnly sends credentials over plain HTTP.
                if (useSSL) binding.Security.Mode = BasicHttpSecurityMode.Transport;
                else binding.Security.Mode = BasicHttpSecurityMode.TransportCredentialOnly;

                // support basic auth without negotiate on an existing HttpSession
                if (HttpContext.Current != null && HttpContext.Current.Request != null && HttpContext.Current.Request.Headers["Authorization"] != null)
                {
                    string value = HttpContext.Current.Request.Headers["Authorization"];
                    if (value.StartsWith("Basic ")) authorization = value;
                }

                if (authorization != null) binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Basic;
                else binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Windows;
            }
            else if (useSSL)
            {
                binding.Security.Mode = BasicHttpSecurityMode.Transport;
            }
            else
            {
                binding.Security.Mode = BasicHttpSecurityMode.None;
            }

            DataClient client = new DataClient(binding, endpoint);

            if (useWinAuth)
            {
                if (authorization != null)
                {
                    // The session has a Basic token - convert it to BasicAuth with UID/PWD
                    string encoded = authorization.Substring("Basic ".Length);
                    // The decoded text is split at the first colon only, so "user:pa:ss" gives
                    // user "user" and password "pa:ss".
                    string[] tokens = System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(encoded)).Split(new char[] { ':' }, 2);
                    if (tokens.Length == 2)
                    {
                        client.ClientCredentials.UserName.UserName = tokens[0];
                        client.ClientCredentials.UserName.Password = tokens[1];
                    }
                }
                else
                {
                    // With no Basic header, Windows credentials are used at Delegation level.
                    client.ClientCredentials.Windows.AllowedImpersonationLevel = TokenImpersonationLevel.Delegation;
                }
            }

            return client;
        }
    }
}
