/*
 * Talks to the server over HTTP on behalf of the add-in. Each public method builds a URL from the
 * configured base URL and one of the Search, Import or Merge pages, adds a token from Token, sends
 * the request through Download, and parses the XML reply (JSON for OAuth) into lists, dictionaries
 * or ref/out values. LoadBaseURL copies the base URL, login and address book from Options before
 * every URL is built, so changed settings apply to the next call. Token gets a fresh token for
 * each request, either by posting address book, user and password or by an OAuth2 code or refresh
 * exchange, so most requests cost two round trips. Download retries proxy and server
 * authentication and keeps credentials in the current user's registry, protected with the Windows
 * data-protection API.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Net;
using Microsoft.Win32;
using System.Web;
using System.Windows.Forms;
using System.Threading;
using System.Globalization;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BrivoRia.QuaneTec;

using BrivoRia;

namespace BrivoRia
{
    /// <summary>
    /// Per-instance state is small: two proxies read once at construction, cached copies of the
    /// connection settings, and three public strings that GetPriorities fills. Most methods log and
    /// return false (or an empty collection) on failure. XML that won't parse, and several replies
    /// that lack required attributes, surface as exceptions to the caller instead.
    /// </summary>
    class TalkToServer
    {
        /// <summary>
        /// Chooses how SearchTasks builds its search string. ByKey wraps the given values in
        /// LIST(...). ByUserDefaultEntry sends the fixed word DEFAULTENTRY and ignores the values
        /// completely.
        /// </summary>
        public enum SearchTaskHow
        {
            ByKey,
            ByUserDefaultEntry
        }

        /// <summary>
        /// Chooses the clause each search method builds for every value. BySubject and ByCaseNumber
        /// only produce clauses in SearchClientCases. SearchLeads acts only on ByEmail. Any other
        /// mode leaves the search string empty in the methods that don't handle it.
        /// </summary>
        public enum SearchClientsHow
        {
            ByEmail,
            ByLastName,
            ByCompany,
            ByKey,
            BySubject,
            ByCaseNumber
        }

        /// <summary>
        /// Used by SearchCSCases in the same way SearchTaskHow is used by SearchTasks: ByKey gives
        /// LIST(...), and ByUserDefaultEntry gives DEFAULTENTRY.
        /// </summary>
        public enum SearchCSCasesHow
        {
            ByKey,
            ByUserDefaultEntry
        }

        /// <summary>
        /// Chooses SaveContact's root element. Individual writes an Individual element.
        /// CompanyAndContact and Contact both write a Contact element, and only Contact also sends
        /// ParentKey.
        /// </summary>
        public enum CreateClientsHow
        {
            Individual,
            CompanyAndContact,
            Contact
        }

        /// <summary>
        /// Input for SaveContact. Every field starts as "" so that unset fields pass the empty
        /// checks and the writer calls without null handling. Fields that must be empty are left as
        /// "" rather than set to null.
        /// </summary>
        public class ContactInfo
        {
            public string FirstName = "";
            public string LastName = "";
            public string MiddleName = "";
            public string CompanyName = "";
            public string MrMs = "";
            /// <summary>
            /// Each of the three addresses is written only when its Length is above zero. A null
            /// assigned here would throw on that Length test in SaveContact, so use "" for none.
            /// </summary>
            public string EmailAddress1 = "";
            public string EmailAddress2 = "";
            public string EmailAddress3 = "";
            /// <summary>
            /// Sent only when SaveContact is called with CreateClientsHow.Contact. For the other
            /// two modes it is ignored.
            /// </summary>
            public string ParentKey = "";
            /// <summary>
            /// SaveContact writes the whole Address block, including State and Street2, when any
            /// one of AddressStreet, AddressCity, AddressCountry or AddressPostalCode is non-empty.
            /// State or Street2 alone writes none of it.
            /// </summary>
            public string AddressStreet = "";
            public string AddressCity = "";
            public string AddressState = "";
            public string AddressPostalCode = "";
            public string AddressCountry = "";
            /// <summary>
            /// Phone1 to Phone4 and Website are each left out of the request when null or empty. No
            /// empty elements are sent for them.
            /// </summary>
            public string Phone1 = "";
            public string Phone2 = "";
            public string Phone3 = "";
            public string Phone4 = "";
            public string Website = "";
            public string AddressStreet2 = "";
            public string Department = "";
            public string Division = "";
        }

        /// <summary>
        /// Input for SaveLead. All fields default to "". Address, phones, website, owner and the
        /// process fields are optional. EmailAddress and Source are always sent.
        /// </summary>
        public class LeadInfo
        {
            public string FirstName = "";
            public string LastName = "";
            public string CompanyName = "";
            public string MrMs = "";
            /// <summary>
            /// SaveLead writes the Address block when AddressStreet1, AddressCity or AddressCountry
            /// is non-empty. Postal code, state or Street2 alone don't trigger it.
            /// </summary>
            public string AddressStreet1 = "";
            public string AddressStreet2 = "";
            public string AddressCity = "";
            public string AddressState = "";
            public string AddressPostalCode = "";
            public string AddressCountry = "";
            public string Phone1 = "";
            public string Phone2 = "";
            public string EmailAddress = "";
            public string Website = "";
            public string AssignedTo = "";
            /// <summary>
            /// When non-empty, this is sent as ProcessSetupKey, and only then are processstage and
            /// Status considered. With process empty, those two are dropped even if they are set.
            /// </summary>
            public string process = "";
            public string processstage = "";
            public string Status = "";
            /// <summary>
            /// Always written as a Source element by SaveLead, even when empty.
            /// </summary>
            public string Source = "";
        }

        /// <summary>
        /// Value names under m_sResKeyName. SavePassword writes the proxy and server credential
        /// triples, each passed through Ecred. LoadPassword reads them back through Dcred.
        /// </summary>
        private const string m_sRegProxy_Id = "ProxyId";
        private const string m_sRegProxy_Pwd = "ProxyPwd";
        private const string m_sRegProxy_Dom = "ProxyDomain";
        private const string m_sRegServer_Id = "ServerId";
        private const string m_sRegServer_Pwd = "ServerPwd";
        private const string m_sRegServer_Dom = "ServerDomain";
        /// <summary>
        /// Download sets this value to the string "true" after a request succeeds following at
        /// least one server 401 retry. GetWIA reads it back, defaulting to "false".
        /// </summary>
        private const string m_sRegWIA = "WindowsAuthentication";
        /// <summary>
        /// Opened under HKEY_CURRENT_USER, so stored credentials and the flag above belong to the
        /// current Windows user only.
        /// </summary>
        private const string m_sResKeyName = @"Software\Valraria Software\Valraria\Modules\BrivoRia";

        /// <summary>
        /// Download picks one of the two by the request URL's scheme. SetupProxies fills them from
        /// the user's system proxy settings when the object is constructed.
        /// </summary>
        private WebProxy m_httpProxy;   // non-null if must use proxy to talk to URL
        private WebProxy m_httpsProxy;  // non-null if must use proxy to talk to URL

        /// <summary>
        /// Copies of the Options values, refreshed by LoadBaseURL. Every URL builder calls
        /// LoadBaseURL first, so these follow Options from one request to the next.
        /// </summary>
        private string m_sBaseURL = "";
        private string m_sLogin = "";
        private string m_sAddressBook = "";

        #region Attributes
        /// <summary>
        /// Returns the cached value. It is empty until some method has called LoadBaseURL with a
        /// non-empty base URL configured.
        /// </summary>
        public string ServerBaseUrl { get { return m_sBaseURL; } }
        public string ServerAddressBook { get { return m_sAddressBook; } }
        /// <summary>
        /// These three are filled as a side effect of GetPriorities, from its Interval, LeadValue
        /// and LeadUnit elements. They keep earlier values when a reply lacks those elements or the
        /// call fails.
        /// </summary>
        public string timesInterval = "";
        public string leadTimeValue = "";
        public string leadTimeUnit = "";
        #endregion

        /// <summary>
        /// System proxy settings are read only here. A change made to them later takes effect only
        /// for instances created after the change.
        /// </summary>
        public TalkToServer()
        {
            SetupProxies();
        }

        /// <summary>
        /// Copies base URL, user id and address book from Options into the cached fields. Returns
        /// true when a base URL is configured; its form is not checked here, which is ValidateURL's
        /// job. Every GetServerURL* helper calls this, so nothing needs to call it before a
        /// request.
        /// </summary>
        public bool LoadBaseURL()
        {
            Logger.Enter("LoadBaseURL");

            string sBaseURL = Options.m_sBaseURL;
            string sLogin = Options.m_sUserID;
            string sAddressBook = Options.m_sAddressBook;
            bool bSetupSuccessful = false;

            // An empty base URL clears only m_sBaseURL. Login and address book keep their last
            // values, and every URL getter then returns "" so callers stop before sending.
            if (sBaseURL.Length == 0)
            {
                Logger.Log("Base URL is empty");
                m_sBaseURL = "";
            }
            else
            {
                // The comparison only skips identical assignments. The outcome is the same as
                // copying all three values unconditionally.
                if (sBaseURL != m_sBaseURL || sLogin != m_sLogin || sAddressBook != m_sAddressBook)
                {
                    m_sLogin = sLogin;
                    m_sBaseURL = sBaseURL;
                    m_sAddressBook = sAddressBook;
                }
                bSetupSuccessful = true;
            }
            Logger.Leave("LoadBaseURL");
            return bSetupSuccessful;
        }

        /// <summary>
        /// Fetches the labels the server uses for phone numbers and e-mail addresses into the two
        /// caller-owned lists. Returns true once the reply parses with the expected root, even if
        /// both lists stay empty.
        /// </summary>
        public bool GetPhoneEmailDescriptionsList(ref ArrayList PhoneDescriptions, ref ArrayList EmailDescriptions)
        {
            Logger.Enter("GetPhoneEmailDescriptionsList");

            String sURL = GetServerURLSearch();
            String sXMLResult = "";

            int i;
            bool bDataRetrieved = false;

            // Both lists are cleared before anything else, so after any failure the caller gets
            // them empty instead of holding stale entries.
            PhoneDescriptions.Clear();
            EmailDescriptions.Clear();

            if (sURL.Length == 0)
            {
                Logger.Log("No URL");
            }
            else
            {
                Logger.Log("URL = " + sURL);
                // The token goes in the query string. Every log line that includes such a URL
                // passes it through HideToken so the token value isn't written to the log.
                sURL = sURL + "?request=GETPHONEEMAILDESCRIPTIONS&token=" + Token();
                Logger.Log("URL + params = " + HideToken(sURL));

                byte[] rawdata = null;
                // Null source data makes Download send a GET. With no timeout argument, the
                // WebDownload default of three minutes applies.
                if (!Download(sURL, null, ref rawdata))
                {
                    Logger.Log("Download has failed");
                    goto Leave;
                }
                // Replies are read as UTF-8 text. A reply of zero bytes becomes "" and is treated
                // as a failure below.
                sXMLResult = Encoding.UTF8.GetString(rawdata);
                if (sXMLResult.Length == 0)
                {
                    Logger.Log("Server returned empty string");
                    goto Leave;
                }

                XmlDocument doc = new XmlDocument();
                // With no resolver set, DTDs or external entities named in the reply aren't
                // fetched. LoadXml isn't wrapped in a try, so malformed text throws XmlException
                // to the caller.
                doc.XmlResolver = null;
                doc.LoadXml(sXMLResult);

                // The root must be the document's very first node. A reply that opens with an XML
                // declaration or a comment fails this name check and is logged as bad XML.
                XmlNode topnode = doc.FirstChild;
                if (topnode == null || topnode.Name != "PhoneEmailDescriptions")
                {
                    Logger.Log("Bad XML: \r\n" + sXMLResult);
                    goto Leave;
                }

                XmlNodeList childnodes = topnode.ChildNodes;
                // Children other than Phone and Email, and entries without a Description
                // attribute, are skipped. The server's order is kept in each list.
                for (i = 0; i < childnodes.Count; i++)
                {
                    XmlNode child = childnodes[i];
                    XmlAttribute attrib = null;

                    if (child.Name == "Phone")
                    {
                        attrib = child.Attributes["Description"];
                        if (attrib != null)
                        {
                            // Descriptions are stored after Utilities.EncodeDisplayString. The
                            // address book names read elsewhere are only HtmlDecode'd.
                            PhoneDescriptions.Add(Utilities.EncodeDisplayString(attrib.Value));
                        }
                    }
                    else if (child.Name == "Email")
                    {
                        attrib = child.Attributes["Description"];
                        if (attrib != null)
                        {
                            EmailDescriptions.Add(Utilities.EncodeDisplayString(attrib.Value));
                        }
                    }
                }
                bDataRetrieved = true;
            }

        Leave:
            Logger.Leave("GetPhoneEmailDescriptionsList");
            return bDataRetrieved;
        }

        #region Util
        /// <summary>
        /// Page for all read requests, the PING in ValidateURL and the TOKEN login. The request
        /// kind travels in the request= query parameter.
        /// </summary>
        private string GetServerRelativeURLSearch()
        {
            return "/Services/Search.aspx";
        }

        /// <summary>
        /// Page for requests that post XML to create or change data: documents, contacts, leads,
        /// cases, tasks and e-mail tracking.
        /// </summary>
        private string GetServerRelativeURLImport()
        {
            return "/Services/Import.aspx";
        }

        /// <summary>
        /// Builds a URL that carries the cached login id, not a token, as LoginString. m_sLogin is
        /// appended as it is, without URL encoding. Returns "" when no base URL is configured.
        /// </summary>
        private string GetMergeURL()
        {
            string sURL = "";

            if (LoadBaseURL() == false)
            {
                return "";
            }

            sURL = m_sBaseURL + "/Services/Merge.aspx?LoginString=" + m_sLogin;
            return sURL;
        }

        private string GetServerURLSearch()
        {
            string sURL = "";

            if (LoadBaseURL() == false)
            {
                return "";
            }
            sURL = m_sBaseURL + GetServerRelativeURLSearch();
            return sURL;
        }

        /// <summary>
        /// Same contract as GetServerURLSearch, but for the Import page used by the Save*, Stop*
        /// and tracking requests.
        /// </summary>
        private string GetServerURLImport()
        {
            string sURL = "";

            if (LoadBaseURL() == false)
            {
                return "";
            }
            sURL = m_sBaseURL + GetServerRelativeURLImport();
            return sURL;
        }
        #endregion

        /// <summary>
        /// Logs in with address book, user id and password and returns the server's reply text as
        /// the token. Returns null when there is no URL, the download fails or the reply is empty.
        /// Nothing is cached, so each call is a new login.
        /// </summary>
        private string GetServerToken(string AddressBook, string UserId, string Password)
        {
            Logger.Enter("GetServerToken");

            string sURL = GetServerURLSearch();
            string sXmlResult = "";

            bool bValid = false;
            if (sURL.Length == 0)
            {
                Logger.Log("No URL");
            }
            else
            {
                Logger.Log("URL = " + sURL);
                // The query carries no credentials. They travel in the POST body below, so the URL
                // logged here exposes none of them.
                sURL = sURL + "?request=TOKEN";
                Logger.Log("URL + params = " + sURL);

                // Fields are joined with '|' in the order address book, user id, password. For
                // example, "AB", "u" and "p" become "AB|u|p".
                string sAuthenticationData = AddressBook + "|" + UserId + "|" + Password;

                DateTime tHere = DateTime.Now;

                byte[] rawdata = null;

                byte[] anonyEncoding = Encoding.UTF8.GetBytes(sAuthenticationData);

                // Passing body bytes makes Download use UploadData, which sends a POST. The 30000
                // ms timeout replaces the three-minute default for this login.
                if (!Download(sURL, anonyEncoding, ref rawdata, 30000))
                {

                    Logger.Log("Download has failed");
                    goto Leave;
                }

                // Only slow calls get the extra pause. A call that took 400 ms returns after about
                // 550 ms, while one that took 100 ms returns at once.
                TimeSpan tDelta = DateTime.Now.Subtract(tHere);
                double dDelta = tDelta.TotalMilliseconds;
                if (dDelta > 150)
                    Thread.Sleep(150); // make sure there is some effect

                // The raw text is the token. VerifyUser treats the literal reply "disabled" as a
                // disabled account and any other non-empty text as a successful login.
                sXmlResult = Encoding.UTF8.GetString(rawdata);
                if (sXmlResult.Length == 0)
                {
                    Logger.Log("Server returned empty string");
                    goto Leave;
                }

                Logger.Log("Server returned result");
                bValid = true;
            }
        Leave:
            Logger.Leave("GetServerToken");
            if (bValid) { return sXmlResult; }
            else { return null; }
        }

        /// <summary>
        /// Exchanges an OAuth2 authorization code or a refresh token for tokens at the server's
        /// token endpoint. It stores the results in the ref arguments and, through
        /// Options.UpdateCreds, in Options. Returns the access token prefixed with "s", or null
        /// when the access token comes back empty.
        /// </summary>
        private string GetOAuthServerToken(string clientID, string code, string codeVerifier, ref string accessToken, ref string refreshToken)
        {
            Logger.Enter("GetOAuthServerToken");

            bool bValid = false;

            var startTime = DateTime.Now;

            // Only scheme, host and port of the base URL are kept. A base with a path such as /app
            // still posts to the token path at the server root. new Uri throws UriFormatException
            // when the base URL isn't absolute.
            Uri uri = new Uri(Options.m_sBaseURL);
            UriBuilder uriBuild = new UriBuilder();

            uriBuild.Host = uri.Host;
            uriBuild.Port = uri.Port;
            uriBuild.Scheme = uri.Scheme;

            var sURL = new Uri(uriBuild.Uri, "ValrariaWebAuthentication/OAuth2/Token");

            // The request goes through HttpWebRequest instead of Download, so no proxy or server
            // credential retries apply. An HTTP error status reaches the caller as a WebException,
            // which Token and VerifyOAuthToken catch.
            var request = (HttpWebRequest)WebRequest.Create(sURL);

            request.ContentType = "application/x-www-form-urlencoded";
            request.Method = "POST";
            using (var requestStreamWriter = new StreamWriter(request.GetRequestStream()))
            {
                string urlParams = "";
                var redirectUri = HttpUtility.UrlEncode("https://outlookaddin.example/redirectUrl");
                // An empty refresh token selects the authorization_code grant, which sends the
                // code and the PKCE code_verifier. Otherwise the stored refresh token is
                // exchanged, and code and codeVerifier are ignored.
                if (string.IsNullOrEmpty(refreshToken))
                {
                    var grantType = "authorization_code";
                    // Only the redirect URI is UrlEncoded. Client id, verifier and code are placed
                    // in the form body as given.
                    urlParams = string.Format("client_id={0}&code_verifier={1}&grant_type={2}&code={3}&redirect_uri={4}", clientID, codeVerifier, grantType, code, redirectUri);
                }
                else
                {
                    var grantType = "refresh_token";
                    urlParams = string.Format("client_id={0}&grant_type={1}&refresh_token={2}&redirect_uri={3}", clientID, grantType, refreshToken, redirectUri);
                }
                requestStreamWriter.Write(urlParams);
                requestStreamWriter.Flush();
                requestStreamWriter.Close();
            }

            var response = (HttpWebResponse)request.GetResponse();

            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                // Both tokens are read by name from the JSON body, and the caller's ref variables
                // are overwritten as soon as the reply parses. A missing name makes the indexer
                // return null, and ToString then throws.
                JObject jsonResult = JObject.Parse(reader.ReadToEnd());
                accessToken = jsonResult["access_token"].ToString();
                refreshToken = jsonResult["refresh_token"].ToString();
            }

            if (accessToken == string.Empty)
            {
                Logger.Log("Download has failed");
                goto Leave;
            }

            // Passes both tokens to Options.UpdateCreds when a refresh token came back, with null
            // for the other three arguments.
            if (!string.IsNullOrEmpty(refreshToken))
                Options.UpdateCreds(null, null, null, refreshToken, accessToken);

            TimeSpan tDelta = DateTime.Now.Subtract(startTime);
            double dDelta = tDelta.TotalMilliseconds;
            if (dDelta > 150)
                Thread.Sleep(150); // make sure there is some effect

            Logger.Log("Server returned access token");
            bValid = true;

        Leave:
            Logger.Leave("GetOAuthServerToken");
            // Callers that need the bare access token, such as getAddressBookDisplayValue and
            // GetSyncAuthentication, drop this first character again.
            if (bValid) { return ("s" + accessToken); }
            else { return null; }
        }


        /// <summary>
        /// Lists the server's address books into two index-aligned lists, internal names and
        /// display names. No token is sent, so this call needs no stored credentials.
        /// </summary>
        public bool GetAddressBookList(ref ArrayList Names, ref ArrayList DisplayNames)
        {
            Logger.Enter("GetAddressBookList");

            String sURL = GetServerURLSearch();
            String sXMLResult = "";

            int i;
            bool bDataRetrieved = false;

            // Both lists are emptied first, so after a failure the caller never sees old entries.
            Names.Clear();
            DisplayNames.Clear();

            if (sURL.Length == 0)
            {
                Logger.Log("No URL");
            }
            else
            {
                Logger.Log("URL = " + sURL);
                sURL = sURL + "?request=LISTAB";
                Logger.Log("URL + params = " + sURL);

                byte[] rawdata = null;
                if (!Download(sURL, null, ref rawdata))
                {
                    Logger.Log("Download has failed");
                    goto Leave;
                }
                sXMLResult = Encoding.UTF8.GetString(rawdata);
                if (sXMLResult.Length == 0)
                {
                    Logger.Log("Server returned empty string");
                    goto Leave;
                }

                // The whole reply is logged. Unlike other requests, no token appears in this URL,
                // so nothing needs hiding.
                Logger.Log("Server returned xml: " + sXMLResult);

                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(sXMLResult);

                XmlNode topnode = doc.FirstChild;
                if (topnode == null || topnode.Name != "SearchResults")
                {
                    Logger.Log("Bad XML: \r\n" + sXMLResult);
                    goto Leave;
                }

                XmlNodeList childnodes = topnode.ChildNodes;
                for (i = 0; i < childnodes.Count; i++)
                {
                    XmlNode child = childnodes[i];
                    String sName = "";
                    String sDisplayName = "";

                    // Both attributes must be present and non-empty after decoding, or the child
                    // is skipped. That keeps Names[i] and DisplayNames[i] describing the same
                    // book.
                    XmlAttribute attrib = child.Attributes["B.Name"];
                    if (attrib != null)
                    {
                        sName = HttpUtility.HtmlDecode(attrib.Value);
                    }
                    attrib = child.Attributes["B.AlternateDisplayName"];
                    if (attrib != null)
                    {
                        sDisplayName = HttpUtility.HtmlDecode(attrib.Value);
                    }

                    if (sName.Length > 0 && sDisplayName.Length > 0)
                    {
                        Names.Add(sName);
                        DisplayNames.Add(sDisplayName);
                    }
                }
                bDataRetrieved = true;
            }
        Leave:
            Logger.Leave("GetAddressBookList");
            return bDataRetrieved;
        }

        /// <summary>
        /// Picks one message explaining a failed call by checking in order: the base URL's PING,
        /// then authentication. If both checks pass, the generic unknown-failure text is shown. It
        /// always ends in a message box and returns nothing.
        /// </summary>
        public void DiagnoseFailedCall()
        {
            LoadBaseURL();
            // A copy of the base URL is passed, so ValidateURL's normalising doesn't change
            // m_sBaseURL. The normalised form is what the connectivity message displays.
            string sURL = m_sBaseURL;
            string sMsg;
            if (ValidateURL(ref sURL))
            {
                if (Options.m_bOAuth)
                {
                    int result = 0;
                    // With no code, this performs a refresh-token exchange using the stored
                    // tokens, and it may replace them in Options. Success means only the earlier
                    // call failed.
                    if (VerifyOAuthToken(Options.m_sOAuthClientID, null, null, ref result, ref Options.m_sAccessToken, ref Options.m_sRefreshToken))
                    {
                        sMsg = UtilitiesResString.ResString("UNKNOWN_FAILED_CALL");
                        goto Leave;
                    }

                    // result stays 0 unless VerifyOAuthToken set it for a disabled account or a
                    // 400/401 status. So 0 stands for every other failure, such as no reply at
                    // all.
                    switch (result)
                    {
                        case 0:
                            sMsg = UtilitiesResString.ResString("URL_CONNECTIVITY_PROBLEM_AUTH");
                            break;
                        case 1:
                            sMsg = UtilitiesResString.ResString("MSG_OAUTH_BAD_REQUEST");
                            break;
                        case 2:
                            sMsg = UtilitiesResString.ResString("MSG_OAUTH_UNAUTHORIZED");
                            break;
                        case 3:
                            sMsg = UtilitiesResString.ResString("USER_LOGIN_DISABLED");
                            break;
                        default:
                            sMsg = "Unknown error";
                            break;
                    }
                }
                else // WinAuth
                {

                    int result = 0;
                    // The password login runs again with stored settings. Passing it means the
                    // login works and the earlier failure had some other cause.
                    if (VerifyUser(m_sAddressBook, Options.m_sUserID, Options.m_sPassword, ref result))
                    {
                        sMsg = UtilitiesResString.ResString("UNKNOWN_FAILED_CALL");
                    }
                    else
                    {
                        sMsg = UtilitiesResString.ResString("USER_LOGIN_PROBLEM");
                    }
                }
            }
            else
            {
                sMsg = String.Format(UtilitiesResString.ResString("URL_CONNECTIVITY_PROBLEM"), sURL);
            }
        Leave:
            MessageBox.Show(sMsg, UtilitiesResString.ResString("VALRARIA"));
        }

        /// <summary>
        /// Normalises the typed base URL in place and checks that its Search page answers a PING
        /// with message="ECHO". The caller's string keeps the normalised form whether or not the
        /// check passes, except when it is empty.
        /// </summary>
        public bool ValidateURL(ref string sBaseURL)
        {
            string sXmlResult = "";

            Logger.Enter("ValidateURL");
            bool bValid = false;

            if (sBaseURL.Length == 0)
            {
                Logger.Log("No URL");
                goto Leave;
            }

            Logger.Log("Base URL = " + sBaseURL);

            sBaseURL = sBaseURL.Trim();
            sBaseURL = sBaseURL.Replace('\\', '/');

            //URL must include http
            if (!sBaseURL.ToUpper().Contains("HTTP") && !sBaseURL.ToUpper().Contains("HTTPS"))
            {
                sBaseURL = "http://" + sBaseURL;
            }

            // Collapses runs of slashes until none of three remain. The loop is needed because
            // Replace doesn't rescan its output: "////" becomes "///" on the first pass and "//"
            // on the second.
            while (sBaseURL.Contains("///"))
            {
                sBaseURL = sBaseURL.Replace("///", "//");
            }


            if (sBaseURL.LastIndexOf('.') > sBaseURL.LastIndexOf('/') && sBaseURL.LastIndexOf('/') - sBaseURL.IndexOf('/') > 3)
            {
                sBaseURL = sBaseURL.Substring(0, sBaseURL.LastIndexOf('/'));
            }

            string sURL = sBaseURL + GetServerRelativeURLSearch() + "?request=PING";
            Logger.Log("URL + params = " + sURL);

            byte[] rawdata = null;
            // A 30-second limit keeps a wrong address from holding the caller for the three-minute
            // default. No token is sent for a PING.
            if (!Download(sURL, null, ref rawdata, 30000))
            {
                Logger.Log("Download has failed");
                goto Leave;
            }
            sXmlResult = Encoding.UTF8.GetString(rawdata);
            if (sXmlResult.Length == 0)
            {
                Logger.Log("Server returned empty string");
                goto Leave;
            }

            Logger.Log("Server returned XML: " + sXmlResult);

            XmlDocument XMLdoc = new XmlDocument();
            XMLdoc.XmlResolver = null;
            XMLdoc.LoadXml(sXmlResult);

            XmlNode topnode = XMLdoc.FirstChild;
            if (topnode == null || topnode.Name != "SearchResults")
            {
                Logger.Log("Bad XML: \r\n" + sXmlResult);
                goto Leave;
            }

            string sMessage = "";

            XmlAttribute attrib = topnode.Attributes["message"];
            if (attrib != null)
            {
                sMessage = attrib.Value;
            }

            // Only message="ECHO" counts as a working server. Any other reply, including valid XML
            // without that attribute, returns false.
            if (sMessage == "ECHO")
            {
                bValid = true;
            }

        Leave:
            Logger.Leave("ValidateURL");
            return bValid;
        }

        /// <summary>
        /// Public alias that adds a log entry and then runs ValidateURL with the same ref string.
        /// </summary>
        public bool ValidateBaseURL(ref string sBaseURL)
        {
            Logger.Enter("ValidateBaseURL");
            return ValidateURL(ref sBaseURL);
        }

        /// <summary>
        /// Checks a password login by requesting a real token and discarding it. result is preset
        /// to the authentication-failure reason and changed only when the server reports a disabled
        /// account. Returns false at once when no base URL is configured.
        /// </summary>
        public bool VerifyUser(string AddressBook, string UID, string PWD, ref int result)
        {
            Logger.Enter("VerifyUser");

            String sURL = GetServerURLSearch();
            bool bValid = false;

            result = (int)LoginFailureReason.AuthFailure;
            if (sURL.Length == 0)
            {
                Logger.Log("No URL");
                return false;
            }

            Logger.Log("URL = " + sURL);

            // The login goes through GetServerToken with a 30-second timeout. A null reply leaves
            // bValid false and result at its preset value.
            String sLoginString = MakeLoginString(AddressBook, UID, PWD);

            if (sLoginString == "disabled")
            {
                result = (int)LoginFailureReason.AccountDisabled;
            }
            else if (!string.IsNullOrEmpty(sLoginString))
            {
                bValid = true;
            }

            Logger.Leave("VerifyUser");
            return bValid;
        }

        /// <summary>
        /// Tests OAuth credentials by running a token exchange: refresh mode when code is null and
        /// a refresh token is stored, code mode otherwise. Returns true for any non-empty token and
        /// reports 400, 401 and disabled through result.
        /// </summary>
        public bool VerifyOAuthToken(string clientID, string code, string codeVerifier, ref int result, ref string accessToken, ref string refreshToken)
        {
            Logger.Enter("VerifyOAuthToken");

            bool bValid = false;

            try
            {
                string sLoginString = MakeOAuthLoginString(clientID, code, codeVerifier, ref accessToken, ref refreshToken);

                if (sLoginString == "disabled")
                {
                    result = (int)LoginFailureReason.AccountDisabled;
                }
                else if (!string.IsNullOrEmpty(sLoginString))
                {
                    bValid = true;
                }
            }
            catch (WebException e)
            {
                // The HTTP status is read from the exception message text, so only 400 and 401 are
                // told apart. Any other WebException leaves result as the caller set it and
                // returns false. Exceptions of other types propagate.
                if ((WebExceptionStatus.ProtocolError == e.Status) && (e.Message.Contains("(400)")))
                {
                    result = (int)LoginFailureReason.BadRequest;
                }
                if ((WebExceptionStatus.ProtocolError == e.Status) && (e.Message.Contains("(401)")))
                {
                    result = (int)LoginFailureReason.Unauthorized;
                }
            }

            Logger.Leave("VerifyOAuthToken");
            return bValid;
        }

        /// <summary>
        /// Fills rightValues from the current user's attributes named in rightNames, in place.
        /// Returns true once a well-formed reply is parsed, even if no right was found.
        /// </summary>
        public bool GetCurrentUserRights(ref string[] rightNames, ref bool[] rightValues)
        {
            Logger.Enter("GetGetCurrentUserRights");

            bool bRetrieved = false;
            String sXMLResult = "";
            int i;

            String sURL = GetServerURLSearch();

            if (sURL.Length == 0)
            {
                Logger.Log("No URL");
                goto Leave;
            }

            Logger.Log("URL = " + sURL);
            sURL = sURL + "?request=CURRENTUSER&token=" + Token();
            Logger.Log("URL + params = " + HideToken(sURL));

            byte[] rawdata = null;
            if (!Download(sURL, null, ref rawdata))
            {
                Logger.Log("Download has failed");
                goto Leave;
            }
            sXMLResult = Encoding.UTF8.GetString(rawdata);
            if (sXMLResult.Length == 0)
            {
                Logger.Log("Server returned empty string");
                goto Leave;
            }

            Logger.Log("Received XML: " + sXMLResult);

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(sXMLResult);

            XmlNode topnode = doc.FirstChild;
            if (topnode == null || topnode.Name != "SearchResults")
            {
                Logger.Log("Server returned bad XML: \r\n" + sXMLResult);
                goto Leave;
            }

            XmlNodeList childnodes = topnode.ChildNodes;
            // Every SearchResult child is applied in turn, so when several come back, the last
            // one's attributes win.
            foreach (XmlNode child in childnodes)
            {

                XmlAttribute attrib = null;

                if (child.Name == "SearchResult")
                {
                    // Positions in rightNames match positions in rightValues. A missing attribute
                    // keeps the caller's value, and names past the end of rightValues are skipped.
                    // Example: names {"A","B"} with A="true" and no B set rightValues[0] to true
                    // and leave rightValues[1] unchanged.
                    for (i = 0; i < rightNames.Length; i++)
                    {
                        attrib = child.Attributes[rightNames[i]];
                        if (attrib != null)
                        {
                            if (i < rightValues.Length)
                            {
                                // Compared after ToUpper, so "true" and "True" give true, while
                                // "1" or "yes" give false.
                                rightValues[i] = (0==attrib.Value.ToUpper().CompareTo("TRUE"));
                            }
                        }
                    }
                }
            }
            bRetrieved = true;
        Leave:
            Logger.Leave("GetCurrentUserRights");
            return bRetrieved;
        }

        /// <summary>
        /// Builds a browser URL on the base page itself rather than a Services page. The search
        /// string goes in unencoded, and the token goes in exactly as Token returns it, including
        /// its first character.
        /// </summary>
        public string GetAutoLoginURL(string AddressBookSearchString)
        {
            LoadBaseURL();
            return m_sBaseURL + "?ab=" + m_sAddressBook + "&ss=" + AddressBookSearchString + "&altoken=" + Token();
        }

        /// <summary>
        /// Returns a token for the given credentials with its first character removed. Null or
        /// empty comes back unchanged. With OAuth on, Token ignores the three arguments and uses
        /// the stored OAuth tokens instead.
        /// </summary>
        public string GetSyncAuthentication(string sAddressBook, string sUserId, string sPassword)
        {
            string result = Token(sAddressBook, sUserId, sPassword);
            if (!string.IsNullOrEmpty(result))
            {
                result = result.Substring(1);
            }
            return result;
        }

        /// <summary>
        /// Thin wrapper used by VerifyUser and Token. Each call performs a full TOKEN request.
        /// </summary>
        private string MakeLoginString(string AddressBook, string UID, string PWD)
        {
            return GetServerToken(AddressBook, UID, PWD);
        }

        /// <summary>
        /// Thin wrapper over GetOAuthServerToken. WebException from the token endpoint isn't caught
        /// here.
        /// </summary>
        private string MakeOAuthLoginString(string clientID, string code, string codeVerifier, ref string accessToken, ref string refreshToken)
        {
            return GetOAuthServerToken(clientID, code, codeVerifier, ref accessToken, ref refreshToken);
        }

        /// <summary>
        /// Returns a fresh token for the next request and performs a server round trip on every
        /// call. In OAuth mode it refreshes the stored tokens, falling back to an interactive login
        /// after a 400. Otherwise it logs in with the given or stored password credentials. May
        /// return null, which callers mostly put into the URL as an empty token.
        /// </summary>
        private string Token(string sAddressBook = null, string sUserId = null, string sPassword = null)
        {
            if (Options.m_bOAuth)
            {
                try
                {
                    // Tries a refresh exchange with the stored tokens first. They are passed by
                    // ref, so Options holds whatever the server returns.
                    return MakeOAuthLoginString(Options.m_sOAuthClientID, null, null, ref Options.m_sAccessToken, ref Options.m_sRefreshToken);
                }
                catch (WebException e)
                {
                    // A 400 from the token endpoint opens the OAuthWrapper login dialog. Every
                    // other WebException is rethrown to the caller.
                    if (Options.m_bOAuth && (WebExceptionStatus.ProtocolError == e.Status) && (e.Message.Contains("(400)")))
                    {
                        OAuthWrapper oauth = new OAuthWrapper(Options.m_sOAuthClientID);
                        switch (oauth.ShowDialog())
                        {
                            case DialogResult.OK:
                                //save info
                                string uid = oauth.m_sUID;
                                //if we don't have a uid, retrieve it from the server
                                if (string.IsNullOrEmpty(oauth.m_sUID))
                                {
                                    // When the dialog supplied no user id, one is asked for from
                                    // the data service at the server root, using the access token
                                    // in Options. The request asks for User.Key.UID, and the reply
                                    // is used only when its Code is "0".
                                    Data ss = new Data();
                                    Uri uri = new Uri(Options.m_sBaseURL);
                                    UriBuilder uriBuild = new UriBuilder();

                                    uriBuild.Host = uri.Host;
                                    uriBuild.Port = uri.Port;
                                    uriBuild.Scheme = uri.Scheme;

                                    ss.Url = new Uri(uriBuild.Uri, "QuaneTec/Data.svc").ToString();
                                    JObject siesta = new JObject(
                                                new JProperty("Token", Options.m_sAccessToken),
                                                new JProperty("User",
                                                    new JObject(
                                                        new JProperty("Key", new JObject(new JProperty("UID", 1)))
                                                        )
                                                    )
                                                );
                                    dynamic ctx = JObject.Parse(Encoding.UTF8.GetString(ss.GetSessionInfo(Encoding.UTF8.GetBytes(siesta.ToString()))));
                                    if (ctx.Code == "0")
                                    {
                                        uid = ctx.Data.User.Key.UID;
                                    }
                                }
                                // UpdateCreds receives the dialog's address book and the uid. If
                                // the service call didn't return Code "0", uid is still the
                                // dialog's empty value. The dialog's code and verifier are then
                                // exchanged for tokens, and the "s"-prefixed result is returned.
                                Options.UpdateCreds(oauth.m_sAddressBook, uid, null, null, null);
                                return MakeOAuthLoginString(Options.m_sOAuthClientID, oauth.m_sOAuthCode, oauth.m_sCodeVerifier, ref Options.m_sAccessToken, ref Options.m_sRefreshToken);
                            // Retry shows the invalid client id message. Retry, Cancel and every
                            // other dialog result end with null.
                            case DialogResult.Retry:
                                string sMsg = UtilitiesResString.ResString("MSG_OAUTH_INVALID_CLIENTID");
                                MessageBox.Show(sMsg, UtilitiesResString.ResString("VALRARIA"));
                                break;
                        }
                        return null;
                    }
                    else
                    {
                        throw;
                    }
                }
            }
            else
            {
                // Refreshes the cached address book first. If any one of the three arguments is
                // null, all three come from stored settings, so a partial override isn't possible.
                LoadBaseURL();

                if (sAddressBook == null || sUserId == null || sPassword == null)
                {
                    return MakeLoginString(m_sAddressBook, Options.m_sUserID, Options.m_sPassword);
                }
                else
                {
                    return MakeLoginString(sAddressBook, sUserId, sPassword);
                }
            }
        }

        /// <summary>
        /// Returns the display value of the current address book, or null. It asks the base page
        /// for the service root with request=api, appends /data.svc, and requests
        /// AddressBook.DisplayValue with the bare token. Every exception is swallowed, including
        /// the one raised when Token returns null.
        /// </summary>
        public string getAddressBookDisplayValue()
        {
            try
            {
                Data ss = new Data();


                using (WebClient wc = new WebClient())
                {
                    // A plain WebClient is used here, so Download's proxy choice and credential
                    // retries don't apply to this call.
                    string json = Options.m_sBaseURL.Trim() + "?request=api";
                    ss.Url = wc.DownloadString(json).Trim() + "/data.svc";
                }
                JObject siesta = new JObject(
                            new JProperty("Token", Token().Substring(1)),
                            new JProperty("AddressBook",
                                new JObject(
                                    new JProperty("DisplayValue", 1)
                                    )
                                )
                            );

                dynamic jsonResult = JObject.Parse(Encoding.UTF8.GetString(ss.GetSessionInfo(Encoding.UTF8.GetBytes(siesta.ToString()))));
                if (jsonResult.Code == "0")
                {
                    return jsonResult.Data.AddressBook.DisplayValue;
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// The short overloads supply throwaway lists for owners, categories and read access. Where
        /// no column setup is given, they pass a null column list and setup id "0".
        /// </summary>
        public bool SearchClients(bool IgnoreLeads, bool IgnoreContacts, SearchClientsHow How, ArrayList SearchValues, ref ArrayList Contacts)
        {
            ArrayList listOwners = new ArrayList();
            ArrayList listReadAccess = new ArrayList();
            ArrayList listCatogories = new ArrayList();
            return SearchClients(IgnoreLeads, IgnoreContacts, How, SearchValues, ref Contacts, ref listOwners, ref listCatogories, ref listReadAccess, null, "0");
        }
        public bool SearchClients(bool IgnoreLeads, bool IgnoreContacts, SearchClientsHow How, ArrayList SearchValues, ref ArrayList Contacts, ref ArrayList Owners, ref ArrayList Categories, ref ArrayList ReadAccess)
        {
            return SearchClients(IgnoreLeads, IgnoreContacts, How, SearchValues, ref Contacts, ref Owners, ref Categories, ref ReadAccess,null,"0");
        }
        public bool SearchClients(bool IgnoreLeads, bool IgnoreContacts, SearchClientsHow How, ArrayList SearchValues, ref ArrayList Contacts, List<string> ColumnLsit, string ColumnSetUpID)
        {
            ArrayList listOwners = new ArrayList();
            ArrayList listReadAccess = new ArrayList();
            ArrayList listCatogories = new ArrayList();
            return SearchClients(IgnoreLeads, IgnoreContacts, How, SearchValues, ref Contacts, ref listOwners, ref listCatogories, ref listReadAccess, ColumnLsit, ColumnSetUpID);
        }
        /// <summary>
        /// Searches address book entries by the chosen field, in batches, and appends contacts to
        /// Contacts. It also appends any owner, read-access and category lists the server sends.
        /// Returns true when every batch's reply parsed, including when nothing matched.
        /// </summary>
        public bool SearchClients(bool IgnoreLeads, bool IgnoreContacts, SearchClientsHow How, ArrayList SearchValues, ref ArrayList Contacts, ref ArrayList Owners, ref ArrayList Categories, ref ArrayList ReadAccess, List<string> ColumnLsit, string ColumnSetUpID)
        {
            Logger.Enter("SearchClients");

            String sURL = GetServerURLSearch();
            String sSearchString = "";
            String sXMLResult = "";

            int i;
            bool bSearchSuccessful = false;

            // Only Contacts is cleared. Owners, Categories and ReadAccess are appended to, once
            // for each batch reply that carries them.
            Contacts.Clear();

            if (sURL.Length == 0)
            {
                Logger.Log("No URL");
                goto Leave;
            }

            Logger.Log("URL = " + sURL);

            // Values go to the server in batches of 30, one request per batch, with results added
            // to Contacts. For example, 65 keys make three requests of 30, 30 and 5. An empty
            // SearchValues skips the loop and returns true with no results.
            foreach (ArrayList sublist in SplitList(SearchValues, 30))
            {
                if (sublist.Count == 0)
                {
                    return true;
                }
                if (sublist.Count == 1)
                {
                    // A single value becomes one clause, with '*' turned into the '%' wildcard for
                    // names. For example, "Ac*me" gives LIKE(CompanyName,"Ac%me"%).
                    if (How == SearchClientsHow.ByCompany)
                    {
                        string sCompanyBase = sublist[0].ToString();
                        sCompanyBase = sCompanyBase.Replace("*", "%");
                        sSearchString = String.Format("LIKE(CompanyName,\"{0}\"%)", sCompanyBase);
                    }
                    else if (How == SearchClientsHow.ByLastName)
                    {
                        string sLastNameBase = sublist[0].ToString();
                        sLastNameBase = sLastNameBase.Replace("*", "%");
                        sSearchString = String.Format("LIKE(LastName,\"{0}\"%)", sLastNameBase);
                    }
                    else if (How == SearchClientsHow.ByEmail)
                    {
                        // A single empty or non-string address ends the search at once, returning
                        // true with no results and no request sent.
                        string sEmailAddress = sublist[0] as string;
                        if (sEmailAddress == null || sEmailAddress.Trim().Length == 0)
                        {
                            Logger.Log("No Email Address");
                            Logger.Leave("SearchClients");
                            return true;
                        }
                        sSearchString = String.Format("LIKE(EmailAddresses,\"{0}\")", sEmailAddress);
                    }
                    else if (How == SearchClientsHow.ByKey)
                    {
                        // A single key is quoted, as in LIST("k1"). With several keys, the loop
                        // below writes them unquoted, as in LIST(k1,k2).
                        sSearchString = String.Format("LIST(\"{0}\")", sublist[0]);
                    }
                }
                else
                {
                    // Several values are joined inside LIST(...) for keys and inside OR(...) for
                    // every other mode. For example, two last names give
                    // OR(LIKE(LastName,"A"%),LIKE(LastName,"B"%)).
                    if (How == SearchClientsHow.ByKey)
                    {
                        sSearchString = "LIST(";
                    }
                    else
                    {
                        sSearchString = "OR(";
                    }
                    for (i = 0; i < sublist.Count; i++)
                    {
                        if (i > 0)
                        {
                            sSearchString = sSearchString + ",";
                        }
                        if (How == SearchClientsHow.ByCompany)
                        {
                            string sCompanyBase = sublist[i].ToString();
                            sCompanyBase = sCompanyBase.Replace("*", "%");
                            sSearchString = sSearchString + String.Format("LIKE(CompanyName,\"{0}\"%)", sCompanyBase);
                        }
                        else if (How == SearchClientsHow.ByLastName)
                        {
                            string sLastNameBase = sublist[i].ToString();
                            sLastNameBase = sLastNameBase.Replace("*", "%");
                            sSearchString = sSearchString + String.Format("LIKE(LastName,\"{0}\"%)", sLastNameBase);
                        }
                        else if (How == SearchClientsHow.ByEmail)
                        {
                            string sEmailAddress = sublist[i] as string;
                            // In a batch of several, one empty address abandons the whole search
                            // with false. Contacts added by earlier batches stay in Contacts.
                            if (sEmailAddress == null || sEmailAddress.Trim().Length == 0)
                            {
                                Logger.Log("No Email Address");
                                goto Leave;
                            }
                            sSearchString = sSearchString + String.Format("LIKE(EmailAddresses,\"{0}\")", sEmailAddress);
                        }
                        else if (How == SearchClientsHow.ByKey)
                        {
                            sSearchString = sSearchString + sublist[i];
                        }

                    }
                    sSearchString = sSearchString + ")";
                }
                // The filters wrap whatever was built. With both flags set, x becomes
                // AND(AND(x,EQ("LeadStatus","0")),NEQ("AbEntryType","Contact")).
                if (IgnoreLeads)
                {
                    sSearchString = "AND(" + sSearchString + ",EQ(\"LeadStatus\",\"0\"))";
                }
                if (IgnoreContacts)
                {
                    sSearchString = "AND(" + sSearchString + ",NEQ(\"AbEntryType\",\"Contact\"))";
                }

                // Token is called once per batch. The search string is UrlEncoded, but
                // ColumnSetupID is appended as given. The field list names the attributes read
                // below.
                string url = sURL + "?request=SEARCHAB&token=" + Token() + "&ss=" + HttpUtility.UrlEncode(sSearchString)
                    + "&listOfFields=C.Key,C.FirstName,C.LastName,C.CompanyName,C.ContactNumber,U.58850"
                    + "&ColumnSetupID=" + ColumnSetUpID;
                Logger.Log("URL + params = " + HideToken(url));

                byte[] rawdata = null;
                if (!Download(url, null, ref rawdata))
                {
                    Logger.Log("Download has failed");
                    goto Leave;
                }
                sXMLResult = Encoding.UTF8.GetString(rawdata);
                if (sXMLResult.Length == 0)
                {
                    Logger.Log("Server returned empty string");
                    goto Leave;
                }

                Logger.Log("Received XML: " + sXMLResult);

                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(sXMLResult);

                XmlNode topnode = doc.FirstChild;
                // One bad reply stops the loop with false. Contacts already added from earlier
                // batches are kept.
                if (topnode == null || topnode.Name != "SearchResults")
                {
                    Logger.Log("Bad XML!");
                    goto Leave;
                }

                XmlNodeList childnodes = topnode.ChildNodes;
                for (i = 0; i < childnodes.Count; i++)
                {
                    XmlNode child = childnodes[i];
                    // SearchResult children become plain contacts. SearchResultbyCol children also
                    // carry column values. Owners, ReadAccessLists and Categories carry pick
                    // lists. Other child names are ignored.
                    if (child.Name == "SearchResult")
                    {
                        string sFirstName = "";
                        string sLastName = "";
                        string sName = "";
                        string sCompanyName = "";
                        string sKey = "";
                        string sContactName = "";
                        string sContactType = "";
                        var contactType = ValrariaContact.TContactType.Unknown;


                        XmlAttribute attrib = child.Attributes["C.Key"];
                        if (attrib != null)
                        {
                            sKey = HttpUtility.HtmlDecode(attrib.Value);
                        }

                        // Results without a C.Key are skipped entirely.
                        if (sKey.Length != 0)
                        {

                            attrib = child.Attributes["C.FirstName"];
                            if (attrib != null)
                            {
                                sFirstName = HttpUtility.HtmlDecode(attrib.Value);
                            }
                            attrib = child.Attributes["C.LastName"];
                            if (attrib != null)
                            {
                                sLastName = HttpUtility.HtmlDecode(attrib.Value);
                            }
                            attrib = child.Attributes["C.CompanyName"];
                            if (attrib != null)
                            {
                                sCompanyName = HttpUtility.HtmlDecode(attrib.Value);
                            }
                            attrib = child.Attributes["C.ContactNumber"];
                            if (attrib != null)
                            {
                                sContactName = HttpUtility.HtmlDecode(attrib.Value);
                            }

                            attrib = child.Attributes["U.58850"];
                            if (attrib != null)
                            {
                               sContactType = HttpUtility.HtmlDecode(attrib.Value);
                            }


                            // Only the value "0" is tested. With a last name, the entry is an
                            // individual shown as "Last, First", or just Last. Without one, it is
                            // a company shown by its company name. Any other value, or a missing
                            // attribute, gives the Contact type. Example: ContactNumber "0",
                            // LastName "L", FirstName "F" gives "L, F".
                            if (sContactName.Equals("0")) // Individual: 0, Company:1, Contact:2
                            {
                                if (sLastName.Length > 0)
                                {
                                    contactType = ValrariaContact.TContactType.Individual;
                                    if (0 < sFirstName.Length)
                                    {
                                        sName = String.Format("{0}, {1}", sLastName, sFirstName); // [LastName], [FirstName]
                                    }
                                    else
                                    {
                                        sName = sLastName;
                                    }
                                }
                                else
                                {
                                    contactType = ValrariaContact.TContactType.Company;
                                    sName = sCompanyName;
                                }
                            }
                            else
                            {
                                contactType = ValrariaContact.TContactType.Contact;
                                if (0 < sFirstName.Length)
                                {
                                    sName = String.Format("{0}, {1}", sLastName, sFirstName); // [LastName], [FirstName]
                                }
                                else
                                {
                                    sName = sLastName;
                                }

                            }
                           

                            // The U.58850 text goes into the contact as given, separate from the
                            // contactType computed above.
                            Contacts.Add(new ValrariaContact(sName, sCompanyName, sContactType, sKey, contactType));
                        }
                    }

                    else if (child.Name == "SearchResultbyCol")
                    {
                        string sFirstName = "";
                        string sLastName = "";
                        string sName = "";
                        string sCompanyName = "";
                        string sKey = "";
                        string sContactName = "";
                        string sContactType = "";
                        var contactType = ValrariaContact.TContactType.Unknown;
                        string strDisplayValue = "";
                        List<string> listValues = new List<string>();

                        XmlAttribute attrib = child.Attributes["C.Key"];
                        if (attrib != null)
                        {
                            sKey = HttpUtility.HtmlDecode(attrib.Value);
                        }

                        if (sKey.Length != 0)
                        {

                            attrib = child.Attributes["C.FirstName"];
                            if (attrib != null)
                            {
                                sFirstName = HttpUtility.HtmlDecode(attrib.Value);
                            }
                            attrib = child.Attributes["C.LastName"];
                            if (attrib != null)
                            {
                                sLastName = HttpUtility.HtmlDecode(attrib.Value);
                            }
                            
                            attrib = child.Attributes["C.CompanyName"];
                            if (attrib != null)
                            {
                                sCompanyName = HttpUtility.HtmlDecode(attrib.Value);
                            }

                            attrib = child.Attributes["C.ContactNumber"];
                            if (attrib != null)
                            {
                                sContactName = HttpUtility.HtmlDecode(attrib.Value);
                            }

                            attrib = child.Attributes["U.58850"];
                            if (attrib != null)
                            {
                                sContactType = HttpUtility.HtmlDecode(attrib.Value);
                            }


                            if (sContactName.Equals("0")) // Individual: 0, Company:1, Contact:2
                            {
                                if (sLastName.Length > 0)
                                {
                                    contactType = ValrariaContact.TContactType.Individual;
                                    if (0 < sFirstName.Length)
                                    {
                                        sName = String.Format("{0}, {1}", sLastName, sFirstName); // [LastName], [FirstName]
                                    }
                                    else
                                    {
                                        sName = sLastName;
                                    }
                                }
                                else
                                {
                                    contactType = ValrariaContact.TContactType.Company;
                                    sName = sCompanyName;
                                }
                            }
                            else
                            {
                                contactType = ValrariaContact.TContactType.Contact;
                                if (0 < sFirstName.Length)
                                {
                                    sName = String.Format("{0}, {1}", sLastName, sFirstName); // [LastName], [FirstName]
                                }
                                else
                                {
                                    sName = sLastName;
                                }

                            }

                            // Reads the attributes of the first child whose names contain
                            // "Column". The element must have a child, or FirstChild is null and
                            // this throws. Column1 becomes the display value, and the others fill
                            // listValues in attribute order.
                            for (int index = 0; index < child.FirstChild.Attributes.Count; index++)
                            {
                                XmlNode node = child.FirstChild.Attributes[index];
                                if (node.Name.Contains("Column"))
                                {
                                    if (node.Name == "Column1")
                                    {
                                        // Splitting on CR and LF keeps only the first line.
                                        // "A\r\nB" gives "A", and a value that starts with a line
                                        // break gives "".
                                        string[] strs = node.Value.Split("\r\n".ToCharArray());
                                        string vals = "";
                                        if (strs.Length > 0)
                                        {
                                            vals = strs[0];
                                        }
                                        strDisplayValue = HttpUtility.HtmlDecode(vals);
                                    }
                                    else
                                    {
                                        string[] strs = node.Value.Split("\r\n".ToCharArray());
                                        string vals = "";
                                        if (strs.Length > 0)
                                        {
                                            vals = strs[0];
                                        }
                                        listValues.Add( HttpUtility.HtmlDecode(vals));
                                    }
                                }
                            }


                            Contacts.Add(new ValrariaContact(sName, sCompanyName, sContactType, sKey, contactType, strDisplayValue, listValues));
                        }
                    }

                    //Owners
                    else if (child.Name == "Owners")
                    {
                        XmlNodeList owners = child.ChildNodes;
                        for (int index = 0; index < owners.Count; index++)
                        {
                            XmlNode node = owners[index];
                            if (node.Name == "Owner")
                            {
                                // Name, Value and Default must all be present. A missing one makes
                                // the indexer return null, and .Value then throws
                                // NullReferenceException, which ends the whole search.
                                String id = node.Attributes["Name"].Value;
                                String name = node.Attributes["Value"].Value;
                                String v_default = node.Attributes["Default"].Value;
                                ValrariaDocOwner owner = new ValrariaDocOwner(id, name, v_default);
                                Owners.Add(owner);
                            }
                        }
                    }

                    //readaccess
                    else if (child.Name == "ReadAccessLists")
                    {
                        XmlNodeList readAccessNode = child.ChildNodes;
                        for (int index = 0; index < readAccessNode.Count; index++)
                        {
                            XmlNode node = readAccessNode[index];
                            if (node.Name == "ReadAccess")
                            {
                                String id = node.Attributes["Name"].Value;
                                String name = node.Attributes["Value"].Value;
                                String v_default = node.Attributes["Default"].Value;
                                // Read-access entries follow the same three-attribute rule as
                                // owners. They are added in reply order, and duplicates across
                                // batches are kept.
                                ValrariaDocReadAccess readaccess = new ValrariaDocReadAccess(id, name, v_default);
                                ReadAccess.Add(readaccess);
                            }
                        }
                    }
                    else if (child.Name == "Categories")
                    {
                        XmlNodeList catgs = child.ChildNodes;
                        for (int index = 0; index < catgs.Count; index++)
                        {
                            XmlNode node = catgs[index];
                            if (node.Name == "Category")
                            {
                                String id = node.Attributes["Name"].Value;
                                String name = node.Attributes["Value"].Value;
                                String v_default = node.Attributes["Default"].Value;
                                ValrariaDocCategory category = new ValrariaDocCategory(id, name, v_default);
                                Categories.Add(category);
                            }
                        }
                    }
                }
            }
            // Reached after all batches. True here means every reply parsed, not that anything
            // matched.
            bSearchSuccessful = true;

        Leave:
            Logger.Leave("SearchClients");
            return bSearchSuccessful;
        }

        /// <summary>
        /// Looks up leads by e-mail address and appends them to Leads, plus any owner and
        /// read-access lists. There is no batching: all addresses go in one request.
        /// </summary>
        public bool SearchLeads(SearchClientsHow How, ArrayList SearchValues, ref ArrayList Leads, ref ArrayList Owners, ref ArrayList ReadAccess)
        {
            Logger.Enter("SearchLeads");

            String sURL = GetServerURLSearch();
            String sSearchString = "";
            String sXMLResult = "";

            int i;
            bool bSearchSuccessful = false;

            Leads.Clear();

            if (sURL.Length == 0)
            {
                Logger.Log("No URL");
                goto Leave;
            }

            Logger.Log("URL = " + sURL);

            // No values means nothing to search. It returns true at once, with no Leave log entry
            // and no request.
            if (SearchValues.Count == 0)
            {
                return true;
            }

            // Only ByEmail builds anything. A single address is sent bare, and several are joined
            // by commas, so a@x and b@y become "a@x,b@y". Any other How sends an empty emails
            // parameter.
            if (SearchValues.Count == 1)
            {
                if (How == SearchClientsHow.ByEmail)
                {
                    string sEmailAddress = SearchValues[0] as string;
                    if (sEmailAddress == null || sEmailAddress.Trim().Length == 0)
                    {
                        Logger.Log("No Email Address");
                        Logger.Leave("SearchLeads");
                        return true;
                    }
                    sSearchString = sEmailAddress;
                }
            }
            else
            {
                for (i = 0; i < SearchValues.Count; i++)
                {
                    if (How == SearchClientsHow.ByEmail)
                    {
                        string sEmailAddress = SearchValues[i] as string;
                        if (sEmailAddress == null || sEmailAddress.Trim().Length == 0)
                        {
                            Logger.Log("No Email Address");
                            // One empty address among several abandons the search with false
                            // before any request is sent.
                            goto Leave;
                        }
                        sSearchString = sSearchString + sEmailAddress + ",";
                    }
                }
                // Each address is followed by a comma, so the trailing one is trimmed: "a,b,"
                // becomes "a,b".
                sSearchString = sSearchString.TrimEnd(",".ToCharArray());
            }

            // This request takes plain addresses in emails= rather than a search expression, and
            // its field names have no prefix.
            sURL = sURL + "?request=SEARCHLEAD&token=" + Token() + "&emails=" + HttpUtility.UrlEncode(sSearchString) + "&listOfFields=Key,FirstName,LastName,CompanyName,Email,AssignedTo,Status,Source";
            Logger.Log("URL + params = " + HideToken(sURL));

            byte[] rawdata = null;
            if (!Download(sURL, null, ref rawdata))
            {
                Logger.Log("Download has failed");
                goto Leave;
            }
            sXMLResult = Encoding.UTF8.GetString(rawdata);
            if (sXMLResult.Length == 0)
            {
                Logger.Log("Server returned empty string");
                goto Leave;
            }

            Logger.Log("Received XML: " + sXMLResult);

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(sXMLResult);

            XmlNode topnode = doc.FirstChild;
            if (topnode == null || topnode.Name != "SearchResults")
            {
                Logger.Log("Bad XML!");
                goto Leave;
            }

            XmlNodeList childnodes = topnode.ChildNodes;
            for (i = 0; i < childnodes.Count; i++)
            {
                XmlNode child = childnodes[i];
                if (child.Name == "SearchResult")
                {
                    string sFirstName = "";
                    string sLastName = "";
                    string sCompanyName = "";
                    string sEmail = "";
                    string sStatus = "";
                    string sOwner = "";
                    string sSource = "";
                    string sKey = "";

                    XmlAttribute attrib = null;

                    attrib = child.Attributes["Key"];
                    if (attrib != null)
                    {
                        sKey = HttpUtility.HtmlDecode(attrib.Value);
                    }

                    // Results without a Key are skipped. Every other attribute defaults to "" when
                    // missing.
                    if (sKey.Length != 0)
                    {

                        attrib = child.Attributes["FirstName"];
                        if (attrib != null)
                        {
                            sFirstName = HttpUtility.HtmlDecode(attrib.Value);
                        }
                        attrib = child.Attributes["LastName"];
                        if (attrib != null)
                        {
                            sLastName = HttpUtility.HtmlDecode(attrib.Value);
                        }
                        attrib = child.Attributes["CompanyName"];
                        if (attrib != null)
                        {
                            sCompanyName = HttpUtility.HtmlDecode(attrib.Value);
                        }
                        attrib = child.Attributes["Email"];
                        if (attrib != null)
                        {
                            sEmail = HttpUtility.HtmlDecode(attrib.Value);
                        }
                        attrib = child.Attributes["AssignedTo"];
                        if (attrib != null)
                        {
                            sOwner = HttpUtility.HtmlDecode(attrib.Value);
                        }
                        attrib = child.Attributes["Status"];
                        if (attrib != null)
                        {
                            sStatus = HttpUtility.HtmlDecode(attrib.Value);
                        }
                        attrib = child.Attributes["Process"];
                        if (attrib != null)
                        {
                            // Process is appended to the status in parentheses. Status "Open" with
                            // Process "P" gives "Open (P)". With no Status, the result is " (P)".
                            sStatus = sStatus + " (" + HttpUtility.HtmlDecode(attrib.Value) + ")";
                        }
                        attrib = child.Attributes["Source"];
                        if (attrib != null)
                        {
                            sSource = HttpUtility.HtmlDecode(attrib.Value);
                        }
                        Leads.Add(new ValrariaLead(sKey, sFirstName, sLastName, sCompanyName, sEmail, sOwner, sStatus, sSource));
                    }
                }

                else if (child.Name == "Owners")
                {
                    XmlNodeList owners = child.ChildNodes;
                    for (int index = 0; index < owners.Count; index++)
                    {
                        XmlNode node = owners[index];
                        if (node.Name == "Owner")
                        {
                            String id = node.Attributes["Name"].Value;
                            String name = node.Attributes["Value"].Value;
                            String v_default = node.Attributes["Default"].Value;
                            ValrariaDocOwner owner = new ValrariaDocOwner(id, name, v_default);
                            Owners.Add(owner);
                        }
                    }
                }

                //readaccess
                else if (child.Name == "ReadAccessLists")
                {
                    XmlNodeList readAccessNode = child.ChildNodes;
                    for (int index = 0; index < readAccessNode.Count; index++)
                    {
                        XmlNode node = readAccessNode[index];
                        if (node.Name == "ReadAccess")
                        {
                            String id = node.Attributes["Name"].Value;
                            String name = node.Attributes["Value"].Value;
                            String v_default = node.Attributes["Default"].Value;
                            ValrariaDocReadAccess readaccess = new ValrariaDocReadAccess(id, name, v_default);
                            ReadAccess.Add(readaccess);
                        }
                    }
                }
            }
            bSearchSuccessful = true;

        Leave:
            Logger.Leave("SearchClients");
            return bSearchSuccessful;
        }


        /// <summary>
        /// Fetches cases by key, or the user's default entry, into four parallel lists: keys,
        /// subjects, and the values of U.60028 and U.60025. Returns true once a well-formed reply
        /// is parsed.
        /// </summary>
        public bool SearchCSCases(SearchCSCasesHow How, ArrayList SearchValues, ref ArrayList IDs, ref ArrayList Subjects, ref ArrayList Products, ref ArrayList Categories)
        {
            Logger.Enter("SearchCSCases");

            String sURL = GetServerURLSearch();
            String sSearchString = "";
            String sXMLResult = "";

            int i;
            bool bSearchSuccessful = false;

            // IDs and Subjects are cleared, but Products and Categories aren't. The four lists
            // stay index-aligned only when the caller passes the last two empty.
            IDs.Clear();
            Subjects.Clear();

            if (sURL.Length == 0)
            {
                Logger.Log("No URL");
                goto Leave;
            }

            Logger.Log("URL = " + sURL);

            // DEFAULTENTRY ignores SearchValues, so an empty list still sends a request in this
            // mode.
            if (How == SearchCSCasesHow.ByUserDefaultEntry)
            {
                sSearchString = "DEFAULTENTRY";
            }
            else
            {
                if (SearchValues.Count == 0)
                {
                    return true;
                }

                // With one value, only ByKey builds a clause, and LIST("k") quotes the key. The
                // several-value form, LIST(k1,k2), doesn't quote them.
                if (SearchValues.Count == 1)
                {
                    if (How == SearchCSCasesHow.ByKey)
                    {
                        sSearchString = String.Format("LIST(\"{0}\")", SearchValues[0]);
                    }
                }
                else
                {
                    if (How == SearchCSCasesHow.ByKey)
                    {
                        sSearchString = "LIST(";
                    }
                    else
                    {
                        sSearchString = "OR(";
                    }
                    for (i = 0; i < SearchValues.Count; i++)
                    {
                        if (i > 0)
                        {
                            sSearchString = sSearchString + ",";
                        }
                        if (How == SearchCSCasesHow.ByKey)
                        {
                            sSearchString = sSearchString + SearchValues[i];
                        }
                    }
                    sSearchString = sSearchString + ")";
                }
            }

            sURL = sURL + "?request=SEARCHCS&token=" + Token()
                + "&ss=" + HttpUtility.UrlEncode(sSearchString)
                + "&listOfFields=S.Key,S.Subject,U.60028,U.60025";
            Logger.Log("URL + params = " + HideToken(sURL));

            byte[] rawdata = null;
            if (!Download(sURL, null, ref rawdata))
            {
                Logger.Log("Download has failed");
                goto Leave;
            }
            sXMLResult = Encoding.UTF8.GetString(rawdata);
            if (sXMLResult.Length == 0)
            {
                Logger.Log("Server returned empty string");
                goto Leave;
            }

            Logger.Log("Received XML: " + sXMLResult);

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(sXMLResult);

            XmlNode topnode = doc.FirstChild;
            if (topnode == null || topnode.Name != "SearchResults")
            {
                Logger.Log("Bad XML!");
                goto Leave;
            }

            XmlNodeList childnodes = topnode.ChildNodes;
            // Any child with an S.Key is taken, whatever its element name. Each one appends to all
            // four lists, using "" for missing attributes, so the lists grow in step.
            for (i = 0; i < childnodes.Count; i++)
            {
                XmlNode child = childnodes[i];
                string sSubject = "";
                string sKey = "";
                string sProduct = "";
                string sCategory = "";

                XmlAttribute attrib = child.Attributes["S.Key"];
                if (attrib != null)
                {
                    sKey = HttpUtility.HtmlDecode(attrib.Value);
                }

                if (sKey.Length != 0)
                {

                    attrib = child.Attributes["S.Subject"];
                    if (attrib != null)
                    {
                        sSubject = HttpUtility.HtmlDecode(attrib.Value);
                    }
                    attrib = child.Attributes["U.60028"];
                    if (attrib != null)
                    {
                        sProduct = HttpUtility.HtmlDecode(attrib.Value);
                    }
                    attrib = child.Attributes["U.60025"];
                    if (attrib != null)
                    {
                        sCategory = HttpUtility.HtmlDecode(attrib.Value);
                    }
                    IDs.Add(sKey);
                    Subjects.Add(sSubject);
                    Products.Add(sProduct);
                    Categories.Add(sCategory);
                }
            }
            bSearchSuccessful = true;

        Leave:
            Logger.Leave("SearchCSCases");
            return bSearchSuccessful;
        }

        /// <summary>
        /// Builds its search exactly as SearchCSCases does, then sends the same SEARCHCS request
        /// with the same field list and parses the reply the same way. Only the enum type of How
        /// differs.
        /// </summary>
        public bool SearchTasks(SearchTaskHow How, ArrayList SearchValues, ref ArrayList IDs, ref ArrayList Subjects, ref ArrayList Products, ref ArrayList Categories)
        {
            Logger.Enter("SearchCSCases");

            String sURL = GetServerURLSearch();
            String sSearchString = "";
            String sXMLResult = "";

            int i;
            bool bSearchSuccessful = false;

            // As in SearchCSCases, only IDs and Subjects are cleared. The caller should pass
            // Products and Categories empty to keep positions aligned.
            IDs.Clear();
            Subjects.Clear();

            if (sURL.Length == 0)
            {
                Logger.Log("No URL");
                goto Leave;
            }

            Logger.Log("URL = " + sURL);

            if (How == SearchTaskHow.ByUserDefaultEntry)
            {
                sSearchString = "DEFAULTENTRY";
            }
            else
            {
                if (SearchValues.Count == 0)
                {
                    return true;
                }

                if (SearchValues.Count == 1)
                {
                    if (How == SearchTaskHow.ByKey)
                    {
                        sSearchString = String.Format("LIST(\"{0}\")", SearchValues[0]);
                    }
                }
                else
                {
                    if (How == SearchTaskHow.ByKey)
                    {
                        sSearchString = "LIST(";
                    }
                    else
                    {
                        sSearchString = "OR(";
                    }
                    for (i = 0; i < SearchValues.Count; i++)
                    {
                        if (i > 0)
                        {
                            sSearchString = sSearchString + ",";
                        }
                        if (How == SearchTaskHow.ByKey)
                        {
                            sSearchString = sSearchString + SearchValues[i];
                        }
                    }
                    sSearchString = sSearchString + ")";
                }
            }

            sURL = sURL + "?request=SEARCHCS&token=" + Token()
            + "&ss=" + HttpUtility.UrlEncode(sSearchString)
            + "&listOfFields=S.Key,S.Subject,U.60028,U.60025";
            Logger.Log("URL + params = " + HideToken(sURL));

            byte[] rawdata = null;
            if (!Download(sURL, null, ref rawdata))
            {
                Logger.Log("Download has failed");
                goto Leave;
            }
            sXMLResult = Encoding.UTF8.GetString(rawdata);
            if (sXMLResult.Length == 0)
            {
                Logger.Log("Server returned empty string");
                goto Leave;
            }

            Logger.Log("Received XML: " + sXMLResult);

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(sXMLResult);

            XmlNode topnode = doc.FirstChild;
            if (topnode == null || topnode.Name != "SearchResults")
            {
                Logger.Log("Bad XML!");
                goto Leave;
            }

            XmlNodeList childnodes = topnode.ChildNodes;
            for (i = 0; i < childnodes.Count; i++)
            {
                XmlNode child = childnodes[i];
                string sSubject = "";
                string sKey = "";
                string sProduct = "";
                string sCategory = "";

                XmlAttribute attrib = child.Attributes["S.Key"];
                if (attrib != null)
                {
                    sKey = HttpUtility.HtmlDecode(attrib.Value);
                }

                if (sKey.Length != 0)
                {

                    attrib = child.Attributes["S.Subject"];
                    if (attrib != null)
                    {
                        sSubject = HttpUtility.HtmlDecode(attrib.Value);
                    }
                    attrib = child.Attributes["U.60028"];
                    if (attrib != null)
                    {
                        sProduct = HttpUtility.HtmlDecode(attrib.Value);
                    }
                    attrib = child.Attributes["U.60025"];
                    if (attrib != null)
                    {
                        sCategory = HttpUtility.HtmlDecode(attrib.Value);
                    }
                    IDs.Add(sKey);
                    Subjects.Add(sSubject);
                    Products.Add(sProduct);
                    Categories.Add(sCategory);
                }
            }
            bSearchSuccessful = true;

        Leave:
            Logger.Leave("SearchCSCases");
            return bSearchSuccessful;
        }

        /// <summary>
        /// Returns the reply text unparsed through the ref string, and the caller parses it. After
        /// a failed download the ref value is unchanged. After an empty reply it is set to "" and
        /// false is returned.
        /// </summary>
        public bool GetProductsServicesXml(ref string ProductsServicesXml)
        {
            Logger.Enter("GetProductsServicesXml");

            String sURL = GetServerURLSearch();

            bool bSearchSuccessful = false;

            if (sURL.Length == 0)
            {
                Logger.Log("No URL");
                goto Leave;
            }

            Logger.Log("URL = " + sURL);
            sURL = sURL + "?request=GETPRODUCTCATEGORYUDFS&token=" + Token();
            Logger.Log("URL + params = " + HideToken(sURL));

            byte[] rawdata = null;
            if (!Download(sURL, null, ref rawdata))
            {
                Logger.Log("Download has failed");
                goto Leave;
            }
            ProductsServicesXml = Encoding.UTF8.GetString(rawdata);
            if (ProductsServicesXml.Length == 0)
            {
                Logger.Log("Server returned empty string");
                goto Leave;
            }

            Logger.Log("Received XML: " + ProductsServicesXml);
            bSearchSuccessful = true;

        Leave:
            Logger.Leave("GetProductsServicesXml");
            return bSearchSuccessful;
        }

        /// <summary>
        /// Same pattern as GetProductsServicesXml: the raw reply goes into the ref string, which is
        /// left as it was when the download fails.
        /// </summary>
        public bool GetEmailTypeXml(ref string EmailTypeXml)
        {
            Logger.Enter("GetEmailTypeXml");

            String sURL = GetServerURLSearch();

            bool bSearchSuccessful = false;

            if (sURL.Length == 0)
            {
                Logger.Log("No URL");
                goto Leave;
            }

            Logger.Log("URL = " + sURL);
            sURL = sURL + "?request=GETEMAILTYPEITEMS&token=" + Token();
            Logger.Log("URL + params = " + HideToken(sURL));

            byte[] rawdata = null;
            if (!Download(sURL, null, ref rawdata))
            {
                Logger.Log("Download has failed");
                goto Leave;
            }
            EmailTypeXml = Encoding.UTF8.GetString(rawdata);
            if (EmailTypeXml.Length == 0)
            {
                Logger.Log("Server returned empty string");
                goto Leave;
            }

            Logger.Log("Received XML: " + EmailTypeXml);
            bSearchSuccessful = true;

        Leave:
            Logger.Leave("GetEmailTypeXml");
            return bSearchSuccessful;
        }

        /// <summary>
        /// Posts the three recipient strings for server-side checking and returns the raw reply
        /// through the ref string. To, CC and BCC must not be null, since GetBytes would throw;
        /// pass "" for none.
        /// </summary>
        public bool GetValidEmailXml(ref string EmailTypeXml, string To, string CC, string BCC, int emailType)
        {
            Logger.Enter("GetValidEmailXml");

            String sURL = GetServerURLSearch();

            bool bSearchSuccessful = false;

            if (sURL.Length == 0)
            {
                Logger.Log("No URL");
                goto Leave;
            }

            Logger.Log("URL = " + sURL);
            // emailType is added to the query as a decimal number.
            sURL = sURL + "?request=GETVALIDATEEMAILADDRESS&token=" + Token() + "&emailType=" + emailType;
            Logger.Log("URL + params = " + HideToken(sURL));

            var xmlStream = new MemoryStream();
            var xmlWriter = new XmlTextWriter(xmlStream, Encoding.UTF8);
            var encoding = new UTF8Encoding();
            xmlWriter.WriteStartElement("Email");
            xmlWriter.WriteStartElement("To");
            // Each list is sent as base64 of its UTF-8 bytes, so any characters in the addresses
            // survive as element text. The byte count tells WriteBase64 how much of the array to
            // encode.
            xmlWriter.WriteBase64(encoding.GetBytes(To), 0, encoding.GetByteCount(To));
            xmlWriter.WriteEndElement();
            xmlWriter.WriteStartElement("CC");
            xmlWriter.WriteBase64(encoding.GetBytes(CC), 0, encoding.GetByteCount(CC));
            xmlWriter.WriteEndElement();
            xmlWriter.WriteStartElement("BCC");
            xmlWriter.WriteBase64(encoding.GetBytes(BCC), 0, encoding.GetByteCount(BCC));
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();
            xmlWriter.Flush();
            // Flush and Close push all buffered output into the stream before ToArray copies it.
            // MemoryStream.ToArray still works after the writer has closed the stream.
            xmlWriter.Close();
            var postData = xmlStream.ToArray();

            byte[] rawdata = null;
            if (!Download(sURL, postData, ref rawdata))
            {
                Logger.Log("Download has failed");
                goto Leave;
            }
            EmailTypeXml = Encoding.UTF8.GetString(rawdata);
            if (EmailTypeXml.Length == 0)
            {
                Logger.Log("Server returned empty string");
                goto Leave;
            }

            Logger.Log("Received XML: " + EmailTypeXml);
            bSearchSuccessful = true;

        Leave:
            Logger.Leave("GetValidEmailXml");
            return bSearchSuccessful;
        }

        /// <summary>
        /// Asks the server for the parent keys of the given entries and fills ParentKeys in reply
        /// order. An empty Keys returns true without a request.
        /// </summary>
        public bool GetParentKeys(ArrayList Keys, ref ArrayList ParentKeys)
        {
            Logger.Enter("GetParentKeys");

            String sURL = GetServerURLSearch();
            String sSearchString = "";
            String sXMLResult = "";

            int i;
            bool bSearchSuccessful = false;

            ParentKeys.Clear();

            if (sURL.Length == 0)
            {
                Logger.Log("No URL");
                goto Leave;
            }

            Logger.Log("URL = " + sURL);

            if (Keys.Count == 0)
            {
                return true;
            }

            if (Keys.Count == 1)
            {
                // One key gives KEY("k1"). Several give OR(KEY("k1"),KEY("k2")), with every key
                // quoted.
                sSearchString = String.Format("KEY(\"{0}\")", Keys[0]);
            }
            else
            {
                sSearchString = "OR(";
                for (i = 0; i < Keys.Count; i++)
                {
                    if (i > 0)
                    {
                        sSearchString = sSearchString + ",";
                    }
                    sSearchString = sSearchString + String.Format("KEY(\"{0}\")", Keys[i]);
                }
                sSearchString = sSearchString + ")";
            }

            // ss goes into the query without UrlEncode, so the quotes and parentheses are sent as
            // built.
            sURL = sURL + "?request=SEARCHPARENTKEYS&ss=" + sSearchString + "&token=" + Token();
            Logger.Log("URL + params = " + HideToken(sURL));

            byte[] rawdata = null;
            if (!Download(sURL, null, ref rawdata))
            {
                Logger.Log("Download has failed");
                goto Leave;
            }
            sXMLResult = Encoding.UTF8.GetString(rawdata);
            if (sXMLResult.Length == 0)
            {
                Logger.Log("Server returned empty string");
                goto Leave;
            }

            Logger.Log("Received XML: " + sXMLResult);

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(sXMLResult);

            XmlNode topnode = doc.FirstChild;
            if (topnode == null || topnode.Name != "ParentKeys")
            {
                Logger.Log("Server returned bad XML: \r\n" + sXMLResult);
                goto Leave;
            }

            XmlNodeList childnodes = topnode.ChildNodes;
            foreach (XmlNode child in childnodes)
            {
                XmlAttribute attrib = null;

                // ParentKey children with a Value attribute are added as they come. Duplicates are
                // kept, and nothing here ties a parent key back to the key it came from.
                if (child.Name == "ParentKey")
                {
                    attrib = child.Attributes["Value"];
                    if (attrib != null)
                    {
                        ParentKeys.Add(attrib.Value);
                    }
                }
            }
            bSearchSuccessful = true;

        Leave:
            Logger.Leave("GetParentKeys");
            return bSearchSuccessful;
        }

        /// <summary>
        /// Returns the priority values in reply order and, as a side effect, updates timesInterval,
        /// leadTimeUnit and leadTimeValue. Any failure returns the list empty.
        /// </summary>
        public ArrayList GetPriorities()
        {
            Logger.Enter("GetPriorities");
            // A new list is created on each call. The three public fields aren't reset, so after a
            // failure they still hold values from an earlier success.
            ArrayList priorities = new ArrayList();
            String sURL = GetServerURLSearch();
            if (sURL.Length == 0)
            {
                Logger.Log("No URL");
                goto Leave;
            }

            Logger.Log("URL = " + sURL);
            sURL = sURL + "?request=GETPRIORITIES&token=" + Token();
            Logger.Log("URL + params = " + HideToken(sURL));

            byte[] rawdata = null;
            if (!Download(sURL, null, ref rawdata))
            {
                Logger.Log("Download has failed");
                goto Leave;
            }
            string sXMLResult = Encoding.UTF8.GetString(rawdata);
            if (sXMLResult.Length == 0)
            {
                Logger.Log("Server returned empty string");
                goto Leave;
            }

            Logger.Log("Received XML: " + sXMLResult);

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(sXMLResult);

            XmlNode topnode = doc.FirstChild;
            if (topnode == null || topnode.Name != "ApptTaskPriorities")
            {
                Logger.Log("Bad XML: \r\n" + sXMLResult);
                goto Leave;
            }

            XmlNodeList childnodes = topnode.ChildNodes;
            for (int i = 0; i < childnodes.Count; i++)
            {
                XmlNode child = childnodes[i];
                XmlAttribute attrib = null;

                // Priority values keep reply order. Interval, LeadUnit and LeadValue overwrite the
                // public fields, and the last occurrence of each wins.
                if (child.Name == "Priority")
                {
                    attrib = child.Attributes["Value"];
                    if (attrib != null)
                    {
                        priorities.Add(attrib.Value);
                    }
                }
                else if (child.Name == "Interval")
                {
                    attrib = child.Attributes["Value"];
                    if (attrib != null)
                    {
                        timesInterval = attrib.Value;
                    }
                }
                else if (child.Name == "LeadUnit")
                {
                    attrib = child.Attributes["Value"];
                    if (attrib != null)
                    {
                        leadTimeUnit = attrib.Value;
                    }
                }
                else if (child.Name == "LeadValue")
                {
                    attrib = child.Attributes["Value"];
                    if (attrib != null)
                    {
                        leadTimeValue = attrib.Value;
                    }
                }
            }
            return priorities;

        Leave:
            Logger.Leave("GetPriorities");
            return priorities;
        }

        /// <summary>
        /// Returns users keyed by display name, each mapped to "Name|UID" from the reply. Any
        /// failure returns an empty dictionary.
        /// </summary>
        public Dictionary<string, string> GetAvailableUsers()
        {
            Logger.Enter("GetAvailableUsers");
            Dictionary<String, String> users = new Dictionary<String, String>();

            String sURL = GetServerURLSearch();
            if (sURL.Length == 0)
            {
                Logger.Log("No URL");
                goto Leave;
            }

            Logger.Log("URL = " + sURL);
            sURL = sURL + "?request=GETAVAILABLEUSERS&token=" + Token();
            Logger.Log("URL + params = " + HideToken(sURL));

            byte[] rawdata = null;
            if (!Download(sURL, null, ref rawdata))
            {
                Logger.Log("Download has failed");
                goto Leave;
            }
            string sXMLResult = Encoding.UTF8.GetString(rawdata);
            if (sXMLResult.Length == 0)
            {
                Logger.Log("Server returned empty string");
                goto Leave;
            }

            Logger.Log("Received XML: " + sXMLResult);

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(sXMLResult);

            XmlNode root = doc.FirstChild;
            if (root == null || root.Name != "AvailableUsers")
            {
                Logger.Log("Bad XML: \r\n" + sXMLResult);
                goto Leave;
            }

            XmlNodeList nodes = root.ChildNodes;
            for (int i = 0; i < nodes.Count; i++)
            {
                XmlNode node = nodes[i];
                XmlAttribute attrib = null;

                if (node.Name == "User")
                {
                    string key = "";
                    string name = "";
                    string uid = "";

                    attrib = node.Attributes["Name"];
                    if (attrib != null)
                    {
                        key = attrib.Value;
                    }

                    attrib = node.Attributes["Value"];
                    if (attrib != null)
                    {
                        name = attrib.Value;
                    }

                    attrib = node.Attributes["UID"];
                    if (attrib != null)
                    {
                        uid = attrib.Value;
                    }

                    // Example: Name="K1", Value="Pat", UID="7" stores users["Pat"] = "K1|7".
                    // Missing attributes become "", and a repeated display name overwrites the
                    // earlier entry.
                    users[name] = key + "|" + uid;
                }
            }
            return users;

        Leave:
            Logger.Leave("GetAvailableUsers");
            return users;
        }

        /// <summary>
        /// Every overload forwards to the full version, defaulting fromEmailProcess to false, email
        /// to null, and name and description to "".
        /// </summary>
        public bool SaveEmailAsDocument(ArrayList SaveToKeys, bool toSender, DateTime EmailDate, string From, string To, string CC, string BCC,
                               string Subject, string Body, bool IsHTML, ArrayList attachmentList, bool WriteNote, bool bTrackIt, bool DoTrackByEmail,
                               EmailItemInstance EmailTrackInfo, string selectedOwner, string selectedCategory, string selectedReadAccess,
                               ref bool SavedSuccessfully)
        {
            return SaveEmailAsDocument(SaveToKeys, toSender, EmailDate, From, To, CC, BCC, Subject, Body, IsHTML, attachmentList, WriteNote, bTrackIt, DoTrackByEmail, EmailTrackInfo, selectedOwner, selectedCategory, selectedReadAccess, ref SavedSuccessfully, false, null, "", "");
        }
        public bool SaveEmailAsDocument(ArrayList SaveToKeys, bool toSender, DateTime EmailDate, string From, string To, string CC, string BCC,
                               string Subject, string Body, bool IsHTML, ArrayList attachmentList, bool WriteNote, bool bTrackIt, bool DoTrackByEmail,
                               EmailItemInstance EmailTrackInfo, string selectedOwner, string selectedCategory, string selectedReadAccess,
                               ref bool SavedSuccessfully, string name, string description)
        {
            return SaveEmailAsDocument(SaveToKeys, toSender, EmailDate, From, To, CC, BCC, Subject, Body, IsHTML, attachmentList, WriteNote, bTrackIt, DoTrackByEmail, EmailTrackInfo, selectedOwner, selectedCategory, selectedReadAccess, ref SavedSuccessfully, false, null, name, description);
        }
        public bool SaveEmailAsDocument(ArrayList SaveToKeys, bool toSender, DateTime EmailDate, string From, string To, string CC, string BCC,
                               string Subject, string Body, bool IsHTML, ArrayList attachmentList, bool WriteNote, bool bTrackIt, bool DoTrackByEmail,
                               EmailItemInstance EmailTrackInfo, string selectedOwner, string selectedCategory, string selectedReadAccess,
                               ref bool SavedSuccessfully, string email)
        {
            return SaveEmailAsDocument(SaveToKeys, toSender, EmailDate, From, To, CC, BCC, Subject, Body, IsHTML, attachmentList, WriteNote, bTrackIt, DoTrackByEmail, EmailTrackInfo, selectedOwner, selectedCategory, selectedReadAccess, ref SavedSuccessfully, false, email, "", "");
        }
        public bool SaveEmailAsDocument(ArrayList SaveToKeys, bool toSender, DateTime EmailDate, string From, string To, string CC, string BCC,
                               string Subject, string Body, bool IsHTML, ArrayList attachmentList, bool WriteNote, bool bTrackIt, bool DoTrackByEmail,
                               EmailItemInstance EmailTrackInfo, string selectedOwner, string selectedCategory, string selectedReadAccess,
                               ref bool SavedSuccessfully, string email, string name, string description)
        {
            return SaveEmailAsDocument(SaveToKeys, toSender, EmailDate, From, To, CC, BCC, Subject, Body, IsHTML, attachmentList, WriteNote, bTrackIt, DoTrackByEmail, EmailTrackInfo, selectedOwner, selectedCategory, selectedReadAccess, ref SavedSuccessfully, false, email, name, description);
        }
        public bool SaveEmailAsDocument(ArrayList SaveToKeys, bool toSender, DateTime EmailDate, string From, string To, string CC, string BCC,
                               string Subject, string Body, bool IsHTML, ArrayList attachmentList, bool WriteNote, bool bTrackIt, bool DoTrackByEmail,
                               EmailItemInstance EmailTrackInfo, string selectedOwner, string selectedCategory, string selectedReadAccess,
                               ref bool SavedSuccessfully, bool fromEmailProcess, string email)
        {
            return SaveEmailAsDocument(SaveToKeys, toSender, EmailDate, From, To, CC, BCC, Subject, Body, IsHTML, attachmentList, WriteNote, bTrackIt, DoTrackByEmail, EmailTrackInfo, selectedOwner, selectedCategory, selectedReadAccess, ref SavedSuccessfully, fromEmailProcess, email, "", "");
        }
        /// <summary>
        /// Posts one e-mail, with recipients, body, attachments and optional tracking hashes, to be
        /// stored as a document against the given entries. The return value says whether a
        /// well-formed reply arrived. SavedSuccessfully says whether the server reported at least
        /// one inserted item.
        /// </summary>
        public bool SaveEmailAsDocument(ArrayList SaveToKeys, bool toSender, DateTime EmailDate, string From, string To, string CC, string BCC,
                               string Subject, string Body, bool IsHTML, ArrayList attachmentList, bool WriteNote, bool bTrackIt, bool DoTrackByEmail,
                               EmailItemInstance EmailTrackInfo, string selectedOwner, string selectedCategory, string selectedReadAccess,
                               ref bool SavedSuccessfully, bool fromEmailProcess, string email, string name, string description)
        {
            Logger.Enter("SaveEmailAsDocument");
            int i;
            bool bResultRetrieved = false;
            int nItems = 0;

            String sURL = GetServerURLImport();
            if (sURL.Length == 0)
            {
                Logger.Log("No URL");
                goto Leave;
            }

            Logger.Log("URL = " + sURL);
            sURL = sURL + "?request=EMAILASDOC&token=" + Token();
            Logger.Log("URL + params = " + HideToken(sURL));
            // The document name is the subject unless a non-empty name is given. The name, subject
            // and description all go through DecodeDisplayString.
            string docName = Utilities.DecodeDisplayString(Subject);
            if (!string.IsNullOrEmpty(name))
            {
                docName = Utilities.DecodeDisplayString(name);
            }
            string docDescription = Utilities.DecodeDisplayString(description);
            // Cleared before any request, so the caller never sees a stale true after a failure.
            SavedSuccessfully = false;

            var xmlStream = new MemoryStream();
            var xmlWriter = new XmlTextWriter(xmlStream, Encoding.UTF8);
            var encoding = new UTF8Encoding();

            xmlWriter.WriteStartElement("Email");

            // SaveToKeys is optional: null or empty leaves the element out. Keys are written as
            // plain text, not base64, and must be strings.
            if (SaveToKeys != null && 0 < SaveToKeys.Count)
            {
                xmlWriter.WriteStartElement("SaveToKeys");
                for (i = 0; i < SaveToKeys.Count; i++)
                {
                    xmlWriter.WriteStartElement("SaveToKey");
                    xmlWriter.WriteString(SaveToKeys[i] as string);
                    xmlWriter.WriteEndElement();
                }
                xmlWriter.WriteEndElement();
            }

            xmlWriter.WriteStartElement("ToSender");
            xmlWriter.WriteString(toSender ? "true" : "false");
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("From");
            // Free-text fields are sent as base64 of their UTF-8 bytes, so none may be null. That
            // applies to From, To, CC, BCC, Subject, Body and the selected owner, read access and
            // category.
            xmlWriter.WriteBase64(encoding.GetBytes(From), 0, encoding.GetByteCount(From));
            xmlWriter.WriteEndElement();
            xmlWriter.WriteStartElement("To");
            xmlWriter.WriteBase64(encoding.GetBytes(To), 0, encoding.GetByteCount(To));
            xmlWriter.WriteEndElement();
            xmlWriter.WriteStartElement("CC");
            xmlWriter.WriteBase64(encoding.GetBytes(CC), 0, encoding.GetByteCount(CC));
            xmlWriter.WriteEndElement();
            xmlWriter.WriteStartElement("BCC");
            xmlWriter.WriteBase64(encoding.GetBytes(BCC), 0, encoding.GetByteCount(BCC));
            xmlWriter.WriteEndElement();
            xmlWriter.WriteStartElement("DocName");
            xmlWriter.WriteBase64(encoding.GetBytes(docName), 0, encoding.GetByteCount(docName));
            xmlWriter.WriteEndElement();
            xmlWriter.WriteStartElement("DocDescription");
            xmlWriter.WriteBase64(encoding.GetBytes(docDescription), 0, encoding.GetByteCount(docDescription));
            xmlWriter.WriteEndElement();
            xmlWriter.WriteStartElement("Subject");
            xmlWriter.WriteBase64(encoding.GetBytes(Subject), 0, encoding.GetByteCount(Subject));
            xmlWriter.WriteEndElement();
            xmlWriter.WriteStartElement("Body");
            xmlWriter.WriteBase64(encoding.GetBytes(Body), 0, encoding.GetByteCount(Body));
            xmlWriter.WriteEndElement();
            xmlWriter.WriteStartElement("EmailDate");
            // Thirty seconds are added before sending, so 10:00:00 goes out as 10:00:30. The
            // invariant "o" format keeps fractional seconds and, for UTC or local values, the
            // offset.
            DateTime mailSendDate = EmailDate.AddSeconds(30);
            xmlWriter.WriteString(mailSendDate.ToString("o", CultureInfo.InvariantCulture));
            xmlWriter.WriteEndElement();
            xmlWriter.WriteStartElement("BodyIsHTML");
            xmlWriter.WriteString(IsHTML ? "true" : "false");
            xmlWriter.WriteEndElement();
            xmlWriter.WriteStartElement("WriteNote");
            xmlWriter.WriteString(WriteNote ? "true" : "false");
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("Owner");
            xmlWriter.WriteBase64(encoding.GetBytes(selectedOwner), 0, encoding.GetByteCount(selectedOwner));
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("Readaccess");
            xmlWriter.WriteBase64(encoding.GetBytes(selectedReadAccess), 0, encoding.GetByteCount(selectedReadAccess));
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("Category");
            xmlWriter.WriteBase64(encoding.GetBytes(selectedCategory), 0, encoding.GetByteCount(selectedCategory));
            xmlWriter.WriteEndElement();

            // The Attachments element is always written, even with no items. attachmentList must
            // not be null, and every item must be an Attachment, or the cast throws.
            xmlWriter.WriteStartElement("Attachments");
            for (i = 0; i < attachmentList.Count; i++)
            {
                Attachment att = (Attachment)attachmentList[i];
                xmlWriter.WriteStartElement("Attachment");
                xmlWriter.WriteStartElement("DisplayName");
                xmlWriter.WriteString(att.DisplayName);
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("CID");
                xmlWriter.WriteString(att.CID);
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("AttSize");
                xmlWriter.WriteString(att.DataSize.ToString());
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("Data");
                // Exactly DataSize bytes of Data are encoded, and AttSize carries the same count,
                // so Data must hold at least that many bytes.
                xmlWriter.WriteBase64(att.Data, 0, att.DataSize);
                xmlWriter.WriteEndElement();
                xmlWriter.WriteEndElement();
            }
            xmlWriter.WriteEndElement();

            // The hash block is written only when tracking info exists. The body hash is always
            // sent then, while the other hashes depend on the flags below.
            if (EmailTrackInfo != null)
            {
                xmlWriter.WriteStartElement("TrackHashes");
                {
                    xmlWriter.WriteStartElement("Body");
                    {
                        var hash = EmailTrackInfo.BodyHash;
                        // The Length attribute has to come before the base64 content, because a
                        // writer accepts attributes only until an element's content starts.
                        xmlWriter.WriteAttributeString("Length", hash.Length.ToString());
                        xmlWriter.WriteBase64(hash, 0, hash.Length);
                    }
                    xmlWriter.WriteEndElement(); // Body
                    // Subject and address hashes are included only when bTrackIt is set. The body
                    // hash above is sent regardless.
                    if (bTrackIt)
                    {
                        xmlWriter.WriteStartElement("Subject");
                        {
                            var hash = EmailTrackInfo.SubjectHash;
                            xmlWriter.WriteAttributeString("Length", hash.Length.ToString());
                            xmlWriter.WriteBase64(hash, 0, hash.Length);
                        }
                        xmlWriter.WriteEndElement(); // Subject
                        foreach (var hash in EmailTrackInfo.AddressHashList)
                        {
                            xmlWriter.WriteStartElement("Address");
                            xmlWriter.WriteAttributeString("Length", hash.Length.ToString());
                            xmlWriter.WriteBase64(hash, 0, hash.Length);
                            xmlWriter.WriteEndElement(); // Address
                        }
                    }
                    // Per-address tracking data, meaning the address-and-user hashes, the
                    // addresses themselves and the creator id, is sent only when DoTrackByEmail is
                    // set and the call isn't from the e-mail process.
                    if (DoTrackByEmail && !fromEmailProcess)
                    {
                        var CreatorID = Options.m_sUserID;
                        foreach (var hash in EmailTrackInfo.EmailAndUserHash(email))
                        {
                            xmlWriter.WriteStartElement("EmailAndUserHash");
                            xmlWriter.WriteAttributeString("Length", hash.Length.ToString());
                            xmlWriter.WriteBase64(hash, 0, hash.Length);
                            xmlWriter.WriteEndElement(); // EmailAndUserHash
                        }

                        foreach (var emailAddress in EmailTrackInfo.EmailAddresses(email))
                        {
                            xmlWriter.WriteStartElement("EmailAddresses");
                            xmlWriter.WriteBase64(encoding.GetBytes(emailAddress), 0, encoding.GetByteCount(emailAddress));
                            xmlWriter.WriteEndElement(); // EmailAddresses
                        }

                        xmlWriter.WriteStartElement("CreatorID");
                        xmlWriter.WriteBase64(encoding.GetBytes(CreatorID), 0, encoding.GetByteCount(CreatorID));
                        xmlWriter.WriteEndElement(); // CreatorID
                    }
                }
                xmlWriter.WriteEndElement(); // TrackHashes
            }

            xmlWriter.WriteEndElement(); // Email
            xmlWriter.Flush();
            xmlWriter.Close();
            var postData = xmlStream.ToArray();

            byte[] rawdata = null;
            if (!Download(sURL, postData, ref rawdata))
            {
                Logger.Log("Download has failed");
                goto Leave;
            }
            string sXMLResult = Encoding.UTF8.GetString(rawdata);
            if (sXMLResult.Length == 0)
            {
                Logger.Log("Server returned empty string");
                goto Leave;
            }

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(sXMLResult);

            XmlNode topnode = doc.FirstChild;
            if (topnode == null || topnode.Name != "Result")
            {
                Logger.Log("Server returned bad XML: \r\n" + sXMLResult);
                goto Leave;
            }

            // The Inserted count is HTML-decoded and parsed. A non-numeric value makes
            // Convert.ToInt32 throw, and a missing attribute leaves the count at 0.
            XmlAttribute attrib = topnode.Attributes["Inserted"];
            if (attrib != null)
            {
                nItems = Convert.ToInt32(HttpUtility.HtmlDecode(attrib.Value));
            }
            bResultRetrieved = true;
            // True with SavedSuccessfully false means the server answered but reported nothing
            // inserted.
            SavedSuccessfully = nItems > 0;

        Leave:
            Logger.Leave("SaveEmailAsDocument");
            return bResultRetrieved;
        }

        /// <summary>
        /// Creates an individual or contact from info and returns the new entry's key through
        /// CreatedKey. Text fields go through DecodeDisplayString before being written as plain
        /// element text.
        /// </summary>
        public bool SaveContact(CreateClientsHow How, ContactInfo info, out string CreatedKey)
        {
            Logger.Enter("SaveContact");

            bool bSaveOK = false;

            // Set before any work, so CreatedKey is "" whenever the method returns false.
            CreatedKey = "";

            string sURL = GetServerURLImport();

            sURL = sURL + "?request=ABENTRY&token=" + Token();
            Logger.Log("URL = " + HideToken(sURL));

            var xmlStream = new MemoryStream();
            var xmlWriter = new XmlTextWriter(xmlStream, Encoding.UTF8);
            // Individual writes an Individual root. CompanyAndContact and Contact both write a
            // Contact root.
            if (How == CreateClientsHow.Individual)
            {
                xmlWriter.WriteStartElement("Individual");
            }
            else
            {
                xmlWriter.WriteStartElement("Contact");
            }
            // Only the Contact mode ties the new entry to a parent. ParentKey is written as given,
            // without decoding.
            if (How == CreateClientsHow.Contact)
            {
                xmlWriter.WriteStartElement("ParentKey");
                xmlWriter.WriteString(info.ParentKey);
                xmlWriter.WriteEndElement();
            }

            xmlWriter.WriteStartElement("FirstName");
            xmlWriter.WriteString(Utilities.DecodeDisplayString(info.FirstName));
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("LastName");
            xmlWriter.WriteString(Utilities.DecodeDisplayString(info.LastName));
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("MiddleName");
            xmlWriter.WriteString(Utilities.DecodeDisplayString(info.MiddleName));
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("MrMs");
            xmlWriter.WriteString(Utilities.DecodeDisplayString(info.MrMs));
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("CompanyName");
            xmlWriter.WriteString(Utilities.DecodeDisplayString(info.CompanyName));
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("Department");
            xmlWriter.WriteString(Utilities.DecodeDisplayString(info.Department));
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("Division");
            xmlWriter.WriteString(Utilities.DecodeDisplayString(info.Division));
            xmlWriter.WriteEndElement();

            // The EmailAddresses element is always present, holding up to three EmailAddress
            // children, one for each non-empty address.
            xmlWriter.WriteStartElement("EmailAddresses");
            if (0 < info.EmailAddress1.Length)
            {
                xmlWriter.WriteStartElement("EmailAddress");
                xmlWriter.WriteString(Utilities.DecodeDisplayString(info.EmailAddress1));
                xmlWriter.WriteEndElement();
            }
            if (0 < info.EmailAddress2.Length)
            {
                xmlWriter.WriteStartElement("EmailAddress");
                xmlWriter.WriteString(Utilities.DecodeDisplayString(info.EmailAddress2));
                xmlWriter.WriteEndElement();
            }
            if (0 < info.EmailAddress3.Length)
            {
                xmlWriter.WriteStartElement("EmailAddress");
                xmlWriter.WriteString(Utilities.DecodeDisplayString(info.EmailAddress3));
                xmlWriter.WriteEndElement();
            }
            xmlWriter.WriteEndElement();

            // Any one of street, city, country or postal code brings in the whole block, with
            // State and Street2 written even when empty.
            if (!string.IsNullOrEmpty(info.AddressStreet) || !string.IsNullOrEmpty(info.AddressCity) || !string.IsNullOrEmpty(info.AddressCountry) || !string.IsNullOrEmpty(info.AddressPostalCode) )
            {
                xmlWriter.WriteStartElement("Address");
                xmlWriter.WriteStartElement("Street");
                xmlWriter.WriteString(Utilities.DecodeDisplayString(info.AddressStreet));
                xmlWriter.WriteEndElement();

                xmlWriter.WriteStartElement("Street2");
                xmlWriter.WriteString(Utilities.DecodeDisplayString(info.AddressStreet2));
                xmlWriter.WriteEndElement();

                xmlWriter.WriteStartElement("City");
                xmlWriter.WriteString(Utilities.DecodeDisplayString(info.AddressCity));
                xmlWriter.WriteEndElement();

                xmlWriter.WriteStartElement("State");
                xmlWriter.WriteString(Utilities.DecodeDisplayString(info.AddressState));
                xmlWriter.WriteEndElement();

                xmlWriter.WriteStartElement("PostalCode");
                xmlWriter.WriteString(Utilities.DecodeDisplayString(info.AddressPostalCode));
                xmlWriter.WriteEndElement();

                xmlWriter.WriteStartElement("Country");
                xmlWriter.WriteString(Utilities.DecodeDisplayString(info.AddressCountry));
                xmlWriter.WriteEndElement();

                xmlWriter.WriteEndElement();
            }
            if (!string.IsNullOrEmpty(info.Phone1))
            {
                xmlWriter.WriteStartElement("Phone1");
                xmlWriter.WriteString(Utilities.DecodeDisplayString(info.Phone1));
                xmlWriter.WriteEndElement();
            }
            if (!string.IsNullOrEmpty(info.Phone2))
            {
                xmlWriter.WriteStartElement("Phone2");
                xmlWriter.WriteString(Utilities.DecodeDisplayString(info.Phone2));
                xmlWriter.WriteEndElement();
            }
            if (!string.IsNullOrEmpty(info.Phone3))
            {
                xmlWriter.WriteStartElement("Phone3");
                xmlWriter.WriteString(Utilities.DecodeDisplayString(info.Phone3));
                xmlWriter.WriteEndElement();
            }
            if (!string.IsNullOrEmpty(info.Phone4))
            {
                xmlWriter.WriteStartElement("Phone4");
                xmlWriter.WriteString(Utilities.DecodeDisplayString(info.Phone4));
                xmlWriter.WriteEndElement();
            }
            if (!string.IsNullOrEmpty(info.Website))
            {
                xmlWriter.WriteStartElement("Website");
                xmlWriter.WriteString(Utilities.DecodeDisplayString(info.Website));
                xmlWriter.WriteEndElement();
            }
            xmlWriter.WriteEndElement();
            xmlWriter.Flush();
            xmlWriter.Close();
            var postData = xmlStream.ToArray();

            byte[] rawdata = null;
            if (!Download(sURL, postData, ref rawdata))
            {
                Logger.Log("Download has failed");
                goto Leave;
            }
            string sXMLResult = Encoding.UTF8.GetString(rawdata);
            if (sXMLResult.Length == 0)
            {
                Logger.Log("Server returned empty string");
                goto Leave;
            }

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(sXMLResult);

            XmlNode topnode = doc.FirstChild;
            if (topnode == null || topnode.Name != "Result")
            {
                Logger.Log("Server returned bad XML: \r\n" + sXMLResult);
                goto Leave;
            }

            // A reply without Key still returns true, with CreatedKey left "". Callers should
            // check the key before using it.
            XmlAttribute attrib = topnode.Attributes["Key"];
            if (attrib != null)
            {
                CreatedKey = HttpUtility.HtmlDecode(attrib.Value);
            }
            bSaveOK = true;

        Leave:
            Logger.Leave("SaveContact");
            return bSaveOK;
        }


        /// <summary>
        /// Creates a lead from info and returns its key through CreatedKey, following the same
        /// request and reply pattern as SaveContact.
        /// </summary>
        public bool SaveLead(LeadInfo info, out string CreatedKey)
        {
            Logger.Enter("SaveLead");

            bool bSaveOK = false;

            CreatedKey = "";

            string sURL = GetServerURLImport();

            sURL = sURL + "?request=LEADENTRY&token=" + Token();
            Logger.Log("URL = " + HideToken(sURL));

            var xmlStream = new MemoryStream();
            var xmlWriter = new XmlTextWriter(xmlStream, Encoding.UTF8);
            xmlWriter.WriteStartElement("Lead");

            xmlWriter.WriteStartElement("FirstName");
            xmlWriter.WriteString(Utilities.DecodeDisplayString(info.FirstName));
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("LastName");
            xmlWriter.WriteString(Utilities.DecodeDisplayString(info.LastName));
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("MrMs");
            xmlWriter.WriteString(Utilities.DecodeDisplayString(info.MrMs));
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("CompanyName");
            xmlWriter.WriteString(Utilities.DecodeDisplayString(info.CompanyName));
            xmlWriter.WriteEndElement();

            // EmailAddress is always written, even when empty, unlike the optional phone and
            // website elements.
            xmlWriter.WriteStartElement("EmailAddress");
            xmlWriter.WriteString(Utilities.DecodeDisplayString(info.EmailAddress));
            xmlWriter.WriteEndElement();

            // Street1, city or country brings in the Address block. Postal code, state or Street2
            // alone leave it out.
            if (!string.IsNullOrEmpty(info.AddressStreet1) || !string.IsNullOrEmpty(info.AddressCity) || !string.IsNullOrEmpty(info.AddressCountry)  )
            {
                xmlWriter.WriteStartElement("Address");
                xmlWriter.WriteStartElement("Street");
                xmlWriter.WriteString(Utilities.DecodeDisplayString(info.AddressStreet1));
                xmlWriter.WriteEndElement();

                xmlWriter.WriteStartElement("Street2");
                xmlWriter.WriteString(Utilities.DecodeDisplayString(info.AddressStreet2));
                xmlWriter.WriteEndElement();

                xmlWriter.WriteStartElement("City");
                xmlWriter.WriteString(Utilities.DecodeDisplayString(info.AddressCity));
                xmlWriter.WriteEndElement();

                xmlWriter.WriteStartElement("State");
                xmlWriter.WriteString(Utilities.DecodeDisplayString(info.AddressState));
                xmlWriter.WriteEndElement();

                xmlWriter.WriteStartElement("PostalCode");
                xmlWriter.WriteString(Utilities.DecodeDisplayString(info.AddressPostalCode));
                xmlWriter.WriteEndElement();

                xmlWriter.WriteStartElement("Country");
                xmlWriter.WriteString(Utilities.DecodeDisplayString(info.AddressCountry));
                xmlWriter.WriteEndElement();

                xmlWriter.WriteEndElement();
            }
            if (!string.IsNullOrEmpty(info.Phone1))
            {
                xmlWriter.WriteStartElement("Phone1");
                xmlWriter.WriteString(Utilities.DecodeDisplayString(info.Phone1));
                xmlWriter.WriteEndElement();
            }
            if (!string.IsNullOrEmpty(info.Phone2))
            {
                xmlWriter.WriteStartElement("Phone2");
                xmlWriter.WriteString(Utilities.DecodeDisplayString(info.Phone2));
                xmlWriter.WriteEndElement();
            }
            if (!string.IsNullOrEmpty(info.Website))
            {
                xmlWriter.WriteStartElement("Website");
                xmlWriter.WriteString(Utilities.DecodeDisplayString(info.Website));
                xmlWriter.WriteEndElement();
            }
            if (!string.IsNullOrEmpty(info.AssignedTo))
            {
                 xmlWriter.WriteStartElement("AssignedTo");
                 xmlWriter.WriteString(Utilities.DecodeDisplayString(info.AssignedTo));
                 xmlWriter.WriteEndElement();
            }
            // Only a non-empty process adds the process key, and only then are the stage key and
            // Status checked.
            if (!string.IsNullOrEmpty(info.process))
            {
                xmlWriter.WriteStartElement("ProcessSetupKey");
                xmlWriter.WriteString(Utilities.DecodeDisplayString(info.process));
                xmlWriter.WriteEndElement();

                if (!string.IsNullOrEmpty(info.processstage))
                {
                    xmlWriter.WriteStartElement("ProcessStageSetupKey");
                    xmlWriter.WriteString(Utilities.DecodeDisplayString(info.processstage));
                    xmlWriter.WriteEndElement();
                }
                if (!string.IsNullOrEmpty(info.Status))
                {
                    xmlWriter.WriteStartElement("Status");
                    xmlWriter.WriteString(Utilities.DecodeDisplayString(info.Status));
                    xmlWriter.WriteEndElement();
                }
            }

            // Source is always written, even when empty.
            xmlWriter.WriteStartElement("Source");
            xmlWriter.WriteString(Utilities.DecodeDisplayString(info.Source));
            xmlWriter.WriteEndElement();

            xmlWriter.WriteEndElement();
            xmlWriter.Flush();
            xmlWriter.Close();
            var postData = xmlStream.ToArray();

            byte[] rawdata = null;
            if (!Download(sURL, postData, ref rawdata))
            {
                Logger.Log("Download has failed");
                goto Leave;
            }
            string sXMLResult = Encoding.UTF8.GetString(rawdata);
            if (sXMLResult.Length == 0)
            {
                Logger.Log("Server returned empty string");
                goto Leave;
            }

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(sXMLResult);

            XmlNode topnode = doc.FirstChild;
            if (topnode == null || topnode.Name != "Result")
            {
                Logger.Log("Server returned bad XML: \r\n" + sXMLResult);
                goto Leave;
            }

            XmlAttribute attrib = topnode.Attributes["Key"];
            if (attrib != null)
            {
                CreatedKey = HttpUtility.HtmlDecode(attrib.Value);
            }
            bSaveOK = true;

        Leave:
            Logger.Leave("SaveLead");
            return bSaveOK;
        }

        /// <summary>
        /// Creates a case linked to the given entries and appends the returned keys to CreatedKeys.
        /// It logs under the name CreateCaseFromMail.
        /// </summary>
        public bool SaveCSCase(string sDescription, string sSubject, string Categories,
            string Products, ArrayList ABEntryKeys, ref ArrayList CreatedKeys)
        {
            Logger.Enter("CreateCaseFromMail");

            bool bResultRetrieved = false;

            int i;
            string sURL = GetServerURLImport();

            sURL = sURL + "?request=CSCASE&token=" + Token();
            Logger.Log("URL = " + HideToken(sURL));

            var xmlStream = new MemoryStream();
            var xmlWriter = new XmlTextWriter(xmlStream, Encoding.UTF8);
            xmlWriter.WriteStartElement("CSCase");
            xmlWriter.WriteStartElement("ABEntryKeys");
            // Keys must be strings. A non-string item becomes null through the as cast and is
            // written as an empty ABEntryKey element.
            for (i = 0; i < ABEntryKeys.Count; i++)
            {
                xmlWriter.WriteStartElement("ABEntryKey");
                xmlWriter.WriteString(ABEntryKeys[i] as string);
                xmlWriter.WriteEndElement();
            }
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("Subject");
            // Subject, description, categories and products are written as given, with no
            // DecodeDisplayString and no base64. The writer only escapes XML special characters.
            xmlWriter.WriteString(sSubject);
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("Description");
            xmlWriter.WriteString(sDescription);
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("Categories");
            xmlWriter.WriteString(Categories);
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("Products");
            xmlWriter.WriteString(Products);
            xmlWriter.WriteEndElement();

            xmlWriter.WriteEndElement();
            xmlWriter.Flush();
            xmlWriter.Close();
            var postData = xmlStream.ToArray();

            byte[] rawdata = null;
            if (!Download(sURL, postData, ref rawdata))
            {
                Logger.Log("Download has failed");
                goto Leave;
            }
            string sXMLResult = Encoding.UTF8.GetString(rawdata);
            if (sXMLResult.Length == 0)
            {
                Logger.Log("Server returned empty string");
                goto Leave;
            }

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(sXMLResult);

            XmlNode topnode = doc.FirstChild;
            if (topnode == null || topnode.Name != "Result")
            {
                Logger.Log("Server returned bad XML: \r\n" + sXMLResult);
                goto Leave;
            }

            XmlNodeList childNodes = topnode.ChildNodes;
            // CreatedKeys isn't cleared first. The method returns true when the list holds at
            // least one entry after the Key children are added.
            if (0 < childNodes.Count)
            {
                foreach (XmlNode node in childNodes)
                {
                    if (node.Name.Equals("Key"))
                    {
                        XmlAttribute attr = node.Attributes["Value"];
                        if (attr != null)
                        {
                            CreatedKeys.Add(HttpUtility.HtmlDecode(attr.Value));
                        }
                    }
                }
                bResultRetrieved = 0 < CreatedKeys.Count;
            }
        Leave:
            Logger.Leave("CreateCaseFromMail");
            return bResultRetrieved;
        }

        /// <summary>
        /// Creates a task linked to the given entries. It appends the returned keys to CreatedKeys
        /// and may update notificationOption and assignedUserEmail from the reply. It logs under
        /// CreateTaskFromMail.
        /// </summary>
        public bool SaveTask(string taskDateTime, bool isTimeless, bool setAlarm, int leadMinutes, string activities, string priority, string assignTo, ArrayList ABEntryKeys, ref ArrayList CreatedKeys, ref int notificationOption, ref string assignedUserEmail)
        {
            Logger.Enter("CreateTaskFromMail");

            bool bResultRetrieved = false;

            int i;
            string sURL = GetServerURLImport();

            sURL = sURL + "?request=TASK&token=" + Token();
            Logger.Log("URL = " + HideToken(sURL));
            // Only activities goes through DecodeDisplayString. The date, priority and assignee
            // are sent as given.
            activities = Utilities.DecodeDisplayString(activities);
 
            var xmlStream = new MemoryStream();
            var xmlWriter = new XmlTextWriter(xmlStream, Encoding.UTF8);
            xmlWriter.WriteStartElement("TASK");
            xmlWriter.WriteStartElement("ABEntryKeys");
            for (i = 0; i < ABEntryKeys.Count; i++)
            {
                xmlWriter.WriteStartElement("ABEntryKey");
                xmlWriter.WriteString(ABEntryKeys[i] as string);
                xmlWriter.WriteEndElement();
            }
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("DateTime");
            xmlWriter.WriteString(taskDateTime);
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("IsTimeless");
            // bool.ToString gives "True" or "False" with a capital letter, unlike the lowercase
            // "true" and "false" written by SaveEmailAsDocument.
            xmlWriter.WriteString(isTimeless.ToString());
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("SetAlarm");
            xmlWriter.WriteString(setAlarm.ToString());
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("LeadMinutes");
            xmlWriter.WriteString(leadMinutes.ToString());
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("Activities");
            xmlWriter.WriteString(activities);
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("Priority");
            xmlWriter.WriteString(priority);
            xmlWriter.WriteEndElement();

            xmlWriter.WriteStartElement("AssignTo");
            xmlWriter.WriteString(assignTo);
            xmlWriter.WriteEndElement();

            xmlWriter.WriteEndElement();
            xmlWriter.Flush();
            xmlWriter.Close();
            var postData = xmlStream.ToArray();

            byte[] rawdata = null;
            if (!Download(sURL, postData, ref rawdata))
            {
                Logger.Log("Download has failed");
                goto Leave;
            }
            string sXMLResult = Encoding.UTF8.GetString(rawdata);
            if (sXMLResult.Length == 0)
            {
                Logger.Log("Server returned empty string");
                goto Leave;
            }

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(sXMLResult);

            XmlNode topnode = doc.FirstChild;
            if (topnode == null || topnode.Name != "Result")
            {
                Logger.Log("Server returned bad XML: \r\n" + sXMLResult);
                goto Leave;
            }

            XmlNodeList childNodes = topnode.ChildNodes;
            if (0 < childNodes.Count)
            {
                foreach (XmlNode node in childNodes)
                {
                    if (node.Name.Equals("Key"))
                    {
                        XmlAttribute attr = node.Attributes["Value"];
                        if (attr != null)
                        {
                            CreatedKeys.Add(HttpUtility.HtmlDecode(attr.Value));
                        }
                    }
                    else if (node.Name.Equals("NotificationOption"))
                    {
                        XmlAttribute attr = node.Attributes["Value"];
                        if (attr != null)
                        {
                            string value = HttpUtility.HtmlDecode(attr.Value);
                            // The value must be an integer, or int.Parse throws FormatException.
                            // When the element is absent, notificationOption keeps the caller's
                            // value.
                            notificationOption = int.Parse(value);
                        }
                    }
                    else if (node.Name.Equals("AssignedUserEmail"))
                    {
                        XmlAttribute attr = node.Attributes["Value"];
                        if (attr != null)
                        {
                            assignedUserEmail = HttpUtility.HtmlDecode(attr.Value);
                        }    
                    }
                }
                // assignedUserEmail also changes only when the reply includes it. Success depends
                // only on CreatedKeys holding an entry.
                bResultRetrieved = 0 < CreatedKeys.Count;
            }
        Leave:
            Logger.Leave("CreateTaskFromMail");
            return bResultRetrieved;
        }

        /// <summary>
        /// Replaces each '&lt;' and '&gt;' with a fixed marker string and copies every other
        /// character unchanged. For example, "a&lt;b" becomes "a$LT40444692b".
        /// </summary>
        private string PreUrlEncode(string src)
        {
            int i;
            StringWriter tmp = new StringWriter();
            for (i = 0; i < src.Length; i++)
            {
                if (src[i] == '<')
                {
                    tmp.Write("$LT40444692");
                }
                else if (src[i] == '>')
                {
                    tmp.Write("$GT40444692");
                }
                else
                {
                    tmp.Write(src[i]);
                }
            }
            return tmp.ToString();
        }

        /// <summary>
        /// Masks the token value in a URL for logging. For example, "...&amp;token=abc&amp;ss=1"
        /// becomes "...&amp;token=***&amp;ss=1", and a token at the end becomes
        /// "...&amp;token=***". URLs with no token come back unchanged.
        /// </summary>
        private static string HideToken(string sURL)
        {
            if (string.IsNullOrEmpty(sURL))
            {
                return sURL;
            }
            // Finds the first "token=", ignoring case. The value runs up to the next '&' or the
            // end of the string.
            int nStart = sURL.IndexOf("token=", StringComparison.OrdinalIgnoreCase);
            if (nStart < 0)
            {
                return sURL;
            }
            nStart += "token=".Length;
            int nEnd = sURL.IndexOf('&', nStart);
            return sURL.Substring(0, nStart) + "***" + (nEnd < 0 ? "" : sURL.Substring(nEnd));
        }

        /// <summary>
        /// Reads the current user's system proxy switch and server list and builds the two proxies.
        /// Both stay null when the settings key is missing, the proxy is off or the list is empty.
        /// </summary>
        private void SetupProxies()
        {
            Logger.Enter("SetupProxies");

            m_httpProxy = null;
            m_httpsProxy = null;

            RegistryKey RK0 = Registry.CurrentUser;
            RegistryKey RK1 = RK0.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings");
            if (RK1 == null)
            {
                Logger.Log("Cannot open Internet setting registry entry");
                goto Leave;
            }

            // A missing ProxyEnable value reads as 0, meaning no proxy.
            int pe = Convert.ToInt32(RK1.GetValue("ProxyEnable", 0));
            if (pe == 0)
            {
                Logger.Log("Proxy is not in use");
                goto Leave;
            }

            string ps = RK1.GetValue("ProxyServer", "") as string;
            if (ps.Length == 0)
            {
                Logger.Log("Proxy server name empty");
                goto Leave;
            }

            Logger.Log(String.Format("Proxy string: {0}", ps));

            string sHttpProxy = "";
            string sHttpsProxy = "";

            // The list is either one host:port or scheme=host:port entries separated by ';'. For
            // example, "http=p1:80;https=p2:443;ftp=p3:21" gives p1:80 for http and p2:443 for
            // https, and the ftp entry is ignored.
            string[] proxies = ps.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

            string[] proxy;
            foreach (string proxyString in proxies)
            {
                proxy = proxyString.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);

                // A bare entry such as "p:8080" applies to both schemes. Later entries overwrite
                // earlier ones for the same scheme.
                if (proxy.Length == 1)
                {
                    sHttpProxy = proxy[0];
                    sHttpsProxy = proxy[0];
                }
                else if (proxy.Length == 2)
                {
                    if (String.Compare(proxy[0], "http", true) == 0)
                    {
                        sHttpProxy = proxy[1];
                    }
                    else if (String.Compare(proxy[0], "https", true) == 0)
                    {
                        sHttpsProxy = proxy[1];
                    }
                }
            }

            // A proxy is built only when its address was found. A list with only an http= entry
            // leaves m_httpsProxy null, so https requests get no explicit proxy.
            if (sHttpProxy.Length > 0)
            {
                Logger.Log(String.Format("Using http proxy {0}", sHttpProxy));
                m_httpProxy = new WebProxy(sHttpProxy);
            }
            if (sHttpsProxy.Length > 0)
            {
                Logger.Log(String.Format("Using https proxy {0}", sHttpsProxy));
                m_httpsProxy = new WebProxy(sHttpsProxy);
            }
        Leave:
            Logger.Leave("SetupProxies");
        }

        /// <summary>
        /// WebClient has no timeout setting of its own, so GetWebRequest is overridden to copy
        /// Timeout, in milliseconds, onto each request it creates.
        /// </summary>
        public class WebDownload : WebClient
        {
            public int Timeout { get; set; }

            public WebDownload() : this(180000) { } // 3 mins default

            public WebDownload(int timeout)
            {
                this.Timeout = timeout;
            }

            protected override WebRequest GetWebRequest(Uri address)
            {
                var request = base.GetWebRequest(address);
                if (request != null)
                {
                    request.Timeout = this.Timeout;
                }
                return request;
            }
        }

        /// <summary>
        /// A timeout of 0 makes the full overload use WebDownload's three-minute default.
        /// </summary>
        public bool Download(string URL, byte[] sourcedata, ref byte[] rawdata)
        {
            return Download(URL, sourcedata, ref rawdata, 0);
        }
        /// <summary>
        /// Sends one GET or POST and returns the reply bytes through rawdata. On 401 and 407
        /// replies it retries with escalating credentials, showing dialogs when needed. Returns
        /// false when the user cancels a credential dialog, or on any other web or argument error.
        /// A 404 also shows a message box.
        /// </summary>
        public bool Download(string URL, byte[] sourcedata, ref byte[] rawdata, int timeout)
        {
            Logger.Enter("Download");
            var w = new WaitCursor();

            bool bDownloaded = false;
            WebClient client = null;

            // A zero or negative timeout selects the default. Callers pass 30000 for login and
            // ping requests.
            if (timeout <= 0)
                client = new WebDownload();
            else
                client = new WebDownload(timeout);

            int nProxyAttempt = 0;
            int nServerAttempt = 0;

            bool bProxyRetryValid = true;     // true if credentials just filled in should be tried as is
            bool bServerRetryValid = true;    // true if credentials just filled in should be tried as is

            bool bHTTPS = URL.StartsWith("https://", StringComparison.InvariantCultureIgnoreCase);
            WebProxy pProxy = bHTTPS ? m_httpsProxy : m_httpProxy;

            if (pProxy != null)
            {
                Logger.Log("Proxy server: " + pProxy.Address);
                // If the system bypass list exempts this URL, the stored proxy is dropped for this
                // call, and no proxy credentials are ever asked for.
                if (WebRequest.DefaultWebProxy.IsBypassed(new Uri(URL)))
                {
                    Logger.Log("Proxy server bypassed for URL " + URL);
                    pProxy = null;
                }
            }

            // Each pass sends the request once. A 401 or 407 raises the matching attempt counter
            // and loops to change credentials before the next send. Success breaks out, and any
            // other failure leaves with false.
            while (true) // will sooner or later invoke a break
            {
                try
                {
                    // client.Proxy isn't assigned until the first 407, so the WebClient uses its
                    // default proxy before then. The stored proxy object is attached only on a
                    // proxy retry, together with its credentials.
                    if (pProxy != null && bProxyRetryValid == false)
                    {
                        //attempt #1 - with saved credentials, if any
                        if (nProxyAttempt == 1)
                        {
                            Logger.Log("Trying to use saved proxy credentials");
                            string sUserId = "";
                            string sPassword = "";
                            string sDomain = "";
                            if (LoadPassword(true, ref sUserId, ref sPassword, ref sDomain))
                            {
                                pProxy.UseDefaultCredentials = false;
                                pProxy.Credentials = new ProxyCredentials(sUserId, sPassword);
                            }
                            else
                            {
                                nProxyAttempt++;
                            }
                        }
                        //attempt #2 - with user entered credentials
                        if (nProxyAttempt > 1)
                        {
                            Logger.Log("Asking for proxy credentials");
                            var proxyDlg = new ProxyPasswordAsker();
                            proxyDlg.ShowDialog();
                            if (proxyDlg.DialogResult == DialogResult.OK)
                            {
                                pProxy.UseDefaultCredentials = false;
                                pProxy.Credentials = new ProxyCredentials(proxyDlg.m_sUserId, proxyDlg.m_sPassword);
                                SavePassword(true, proxyDlg.m_sUserId, proxyDlg.m_sPassword, "");
                            }
                            else
                            {
                                goto Leave;
                            }
                        }
                        client.Proxy = pProxy;
                    }

                    // Server retries escalate on each 401: first the current Windows user's
                    // default network credentials, then saved server credentials, then a dialog on
                    // every later 401 until the user cancels. With nothing saved, the second step
                    // skips straight to the dialog in the same pass.
                    if (bServerRetryValid == false)
                    {
                        //attempt #1 - with default credentials
                        if (nServerAttempt == 1)
                        {
                            Logger.Log("Trying to use default server credentials");
                            client.Credentials = CredentialCache.DefaultNetworkCredentials;
                        }
                        //attempt #2 - with saved credentials, if any
                        if (nServerAttempt == 2)
                        {
                            Logger.Log("Trying to use saved server credentials");
                            string sUserId = "";
                            string sPassword = "";
                            string sDomain = "";
                            if (LoadPassword(false, ref sUserId, ref sPassword, ref sDomain))
                            {
                                client.UseDefaultCredentials = false;
                                client.Credentials = new NetworkCredential(sUserId, sPassword, sDomain);
                            }
                            else
                            {
                                nServerAttempt++;
                            }
                        }
                        //attempt #3 - with user entered credentials
                        if (nServerAttempt > 2)
                        {
                            Logger.Log("Asking for server credentials");
                            var serverDlg = new ServerPasswordAsker();
                            serverDlg.ShowDialog();
                            if (serverDlg.DialogResult == DialogResult.OK)
                            {
                                client.UseDefaultCredentials = false;
                                client.Credentials = new NetworkCredential(serverDlg.m_sUserId, serverDlg.m_sPassword, serverDlg.m_sDomain);
                                SavePassword(false, serverDlg.m_sUserId, serverDlg.m_sPassword, serverDlg.m_sDomain);
                            }
                            else
                            {
                                goto Leave;
                            }
                        }
                    }

                    // Resetting both flags before sending means the credential blocks run again
                    // only after a fresh 401 or 407.
                    bProxyRetryValid = true;
                    bServerRetryValid = true;
                    // Null source data sends a GET through DownloadData. Otherwise UploadData
                    // POSTs the bytes, which the login and Save methods rely on.
                    if (sourcedata == null)
                    {
                        rawdata = client.DownloadData(URL);
                    }
                    else
                    {
                        rawdata = client.UploadData(URL, sourcedata);
                    } // if (sourcedata==null)
                } // try
                catch (WebException ex)
                {
                    // Statuses are recognised from their code in the exception message, for
                    // example "(401)". A 407 is retried only when a proxy object is in use;
                    // otherwise it ends the call like any other error.
                    if ((WebExceptionStatus.ProtocolError == ex.Status) && (ex.Message.Contains("(401)")))
                    {
                        Logger.Log("HTTP error 401 was received");
                        nServerAttempt++;
                        bServerRetryValid = false;
                        continue;
                    }
                    else if ((WebExceptionStatus.ProtocolError == ex.Status) && (ex.Message.Contains("(407)")) && (pProxy != null))
                    {
                        Logger.Log("HTTP error 407 was received");
                        nProxyAttempt++;
                        bProxyRetryValid = false;
                        continue;
                    }
                    else if ((WebExceptionStatus.ProtocolError == ex.Status) && (ex.Message.Contains("(404)")))
                    {
                        // A 404 shows its own message box here, so callers that show messages on
                        // failure may add a second one.
                        Logger.Log("HTTP error 404 was received");
                        Logger.Log(ex.Message);
                        string sMsg = UtilitiesResString.ResString("UNKNOWN_FAILED_CALL_404");
                        MessageBox.Show(sMsg, UtilitiesResString.ResString("VALRARIA"));
                        goto Leave;
                    }
                    goto Leave; // Okay, it failed and we won't succeed.
                }
                catch (System.ArgumentException)
                {
                    goto Leave;
                }
                break;
            } // while(true)

            bDownloaded = true;

        // A success after at least one 401 sets the WindowsAuthentication value to "true", and
        // GetWIA reports that value.
        Leave:
            if (bDownloaded && (nServerAttempt > 0))
            {
                RegistryKey RK0 = Registry.CurrentUser;
                RegistryKey RK1 = RK0.CreateSubKey(m_sResKeyName);
                if (RK1 == null)
                {
                    Logger.Log("Cannot create add-in registry entry");
                }
                RK1.SetValue(m_sRegWIA, "true");
            }
            Logger.Leave("Download");
            return bDownloaded;
        }

        /// <summary>
        /// Reads the stored proxy or server id, password and domain and decrypts each with Dcred.
        /// Returns true only when the key exists and both id and password are non-empty; the domain
        /// may be empty.
        /// </summary>
        public static bool LoadPassword(bool ForProxy, ref string sId, ref string sPwd, ref string sDomain)
        {
            bool bOK = false;

            Logger.Enter("LoadPassword()");

            // One method serves both credential sets. Only the value names change with ForProxy.
            string sRegId, sRegPwd, sRegDom;
            if (ForProxy)
            {
                sRegId = m_sRegProxy_Id;
                sRegPwd = m_sRegProxy_Pwd;
                sRegDom = m_sRegProxy_Dom;
            }
            else
            {
                sRegId = m_sRegServer_Id;
                sRegPwd = m_sRegServer_Pwd;
                sRegDom = m_sRegServer_Dom;
            }

            RegistryKey RK0 = Registry.CurrentUser;
            sId = "";
            sPwd = "";
            sDomain = "";

            RegistryKey RK1 = RK0.OpenSubKey(m_sResKeyName);
            if (RK1 == null)
            {
                Logger.Log("Cannot open add-in registry entry");
                goto Leave;
            }

            // On false, the ref values aren't decrypted and shouldn't be used. For example, when
            // the password is missing, sId still holds the stored encoded text.
            sId = RK1.GetValue(sRegId, "") as string;
            if (sId.Length == 0)
            {
                Logger.Log("Proxy id registry value is empty");
                goto Leave;
            }

            sPwd = RK1.GetValue(sRegPwd, "") as string;
            if (sPwd.Length == 0)
            {
                Logger.Log("Proxy pwd registry value is empty");
                goto Leave;
            }

            sDomain = RK1.GetValue(sRegDom, "") as string;

            // A value that can't be decrypted comes back as "", yet the method still returns true.
            sId = Dcred(sId);
            sPwd = Dcred(sPwd);
            sDomain = Dcred(sDomain);

            bOK = true;
        Leave:
            Logger.Leave("LoadPassword()");

            return bOK;
        }

        /// <summary>
        /// Creates the add-in key if needed and overwrites all three values, each passed through
        /// Ecred. A value Ecred can't protect is stored as "", which LoadPassword later reports as
        /// missing when it is the id or password.
        /// </summary>
        public static void SavePassword(bool ForProxy, string sId, string sPwd, string sDomain)
        {
            Logger.Enter("SavePassword()");

            string sRegId, sRegPwd, sRegDom;
            if (ForProxy)
            {
                sRegId = m_sRegProxy_Id;
                sRegPwd = m_sRegProxy_Pwd;
                sRegDom = m_sRegProxy_Dom;
            }
            else
            {
                sRegId = m_sRegServer_Id;
                sRegPwd = m_sRegServer_Pwd;
                sRegDom = m_sRegServer_Dom;
            }

            RegistryKey RK0 = Registry.CurrentUser;
            RegistryKey RK1 = RK0.CreateSubKey(m_sResKeyName);
            if (RK1 == null)
            {
                Logger.Log("Cannot create add-in registry entry");
                goto Leave;
            }

            RK1.SetValue(sRegId, Ecred(sId));
            RK1.SetValue(sRegPwd, Ecred(sPwd));
            RK1.SetValue(sRegDom, Ecred(sDomain));

        Leave:
            Logger.Leave("SavePassword()");
        }

        /// <summary>
        /// Protects the UTF-8 bytes with the Windows data-protection API under the current user's
        /// scope and returns base64. Only the same Windows user can read the result back. Any
        /// exception, including a null argument, gives "".
        /// </summary>
        internal static string Ecred(string s)
        {
            string sOut = "";

            try
            {
                sOut = Convert.ToBase64String(System.Security.Cryptography.ProtectedData.Protect(Encoding.UTF8.GetBytes(s), null,
                    System.Security.Cryptography.DataProtectionScope.CurrentUser));
            }
            catch (Exception)
            {
                sOut = "";
            }
            return sOut;
        }

        /// <summary>
        /// Reverses Ecred. It returns "" for text that neither the data-protection API nor the
        /// fallback cipher can read, and for null or non-base64 input.
        /// </summary>
        internal static string Dcred(string s)
        {
            string sOut = "";

            // placeholder key
            byte[] key = {
                0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0a, 0x0b, 0x0c, 0x0d, 0x0e, 0x0f, 0x10,
                0x11, 0x12, 0x13, 0x14, 0x15, 0x16, 0x17, 0x18
            };
            byte[] iv = {
                0x8, 0x2, 0x6, 0x5, 0x4, 0x3, 0x7, 0xc
            };

            try
            {
                try
                {
                    // FromBase64String throws FormatException for non-base64 text. That isn't a
                    // CryptographicException, so it skips the fallback and the outer catch turns
                    // it into "".
                    sOut = Encoding.UTF8.GetString(System.Security.Cryptography.ProtectedData.Unprotect(Convert.FromBase64String(s), null,
                        System.Security.Cryptography.DataProtectionScope.CurrentUser));
                }
                catch (System.Security.Cryptography.CryptographicException)
                {
                    // A value saved with the fixed key, before the user's data protection key was
                    // used, is still read.
                    TripleDES des = new TripleDES(key, iv);
                    sOut = des.Decrypt(s);
                }
            }
            catch (Exception)
            {
                sOut = "";
            }
            return sOut;
        }

        /// <summary>
        /// Asks for the tracker lists created by the current user and appends one entry to
        /// TrackerLists for each TrackerLists element in the reply. Returns false when no token can
        /// be obtained, before any request.
        /// </summary>
        public bool GetEmailTrackingByEmailList(ref ArrayList TrackerLists)
        {
            Logger.Enter("GetEmailTrackingListByEmailList");

            bool bSearchSuccessful = false;

            string sURL = GetServerURLImport();
            if (sURL.Length == 0)
            {
                Logger.Log("No URL");
                goto Leave;
            }

            Logger.Log("URL = " + sURL);
            string token = Token();

            // A null or empty token, for example after an OAuth dialog was cancelled, stops here
            // instead of sending an unauthenticated request.
            if (string.IsNullOrEmpty(token))
            {
                Logger.Log("No server connection");
                goto Leave;
            }

            sURL = sURL + "?request=GETEMAILTRACKERBYEMAILLIST&token=" + token;
            Logger.Log("URL + params = " + HideToken(sURL));

            var xmlStream = new MemoryStream();
            var xmlWriter = new XmlTextWriter(xmlStream, Encoding.UTF8);
            var encoding = new UTF8Encoding();

            // Two TrackHashes elements are opened but only the inner one is ended explicitly.
            // Close ends the outer one, so the body is <TrackHashes><TrackHashes><Email
            // CreatorID="..."/></TrackHashes></TrackHashes>.
            xmlWriter.WriteStartElement("TrackHashes");
            var CreatorID = Options.m_sUserID;

            xmlWriter.WriteStartElement("TrackHashes");
            {
                xmlWriter.WriteStartElement("Email");
                xmlWriter.WriteAttributeString("CreatorID", CreatorID);
                xmlWriter.WriteEndElement();
            }
            xmlWriter.WriteEndElement(); // TrackHashes

            xmlWriter.Flush();
            xmlWriter.Close();
            var postData = xmlStream.ToArray();

            byte[] rawdata = null;
            if (!Download(sURL, postData, ref rawdata))
            {
                Logger.Log("Download has failed");
                goto Leave;
            }
            string sXMLResult = Encoding.UTF8.GetString(rawdata);
            if (sXMLResult.Length == 0)
            {
                Logger.Log("Server returned empty string");
                goto Leave;
            }

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(sXMLResult);

            XmlNode topnode = doc.FirstChild;
            if (topnode == null || topnode.Name != "Result")
            {
                Logger.Log("Server returned bad XML: \r\n" + sXMLResult);
                goto Leave;
            }

            // An Exception attribute on the Result root means the server failed. Its text is
            // logged and false returned.
            XmlAttribute attrib = topnode.Attributes["Exception"];
            if (attrib != null)
            {
                Logger.Log("Server returned Exception: \r\n" + attrib.Value);
                goto Leave;
            }


            XmlNodeList childnodes = topnode.ChildNodes;
            ValrariaTrackerList List;
            foreach (XmlNode child in childnodes)
            {
                if (child.Name == "TrackerLists")
                {
                    List = new ValrariaTrackerList();

                    // Each attribute is copied only when present and HTML-decoded. The e-mail is
                    // read from the attribute named "Eamil".
                    attrib = child.Attributes["RecordId"];
                    if (attrib != null)
                    {
                        List.RecordID = HttpUtility.HtmlDecode(attrib.Value);
                    }

                    attrib = child.Attributes["Key"];
                    if (attrib != null)
                    {
                        List.Key = HttpUtility.HtmlDecode(attrib.Value);
                    }

                    attrib = child.Attributes["Name"];
                    if (attrib != null)
                    {
                        List.Name = HttpUtility.HtmlDecode(attrib.Value);
                    }
                    attrib = child.Attributes["FirstName"];
                    if (attrib != null)
                    {
                        List.FirstName = HttpUtility.HtmlDecode(attrib.Value);
                    }
                    attrib = child.Attributes["LastName"];
                    if (attrib != null)
                    {
                        List.LastName = HttpUtility.HtmlDecode(attrib.Value);
                    }
                    attrib = child.Attributes["CompanyName"];
                    if (attrib != null)
                    {
                        List.CompanyName = HttpUtility.HtmlDecode(attrib.Value);
                    }
                    attrib = child.Attributes["Eamil"];
                    if (attrib != null)
                    {
                        List.Email = HttpUtility.HtmlDecode(attrib.Value);
                    }

                    // TrackerLists isn't cleared, so entries from earlier calls stay ahead of
                    // these.
                    TrackerLists.Add(List);
                }
            }
            bSearchSuccessful = true;

        Leave:
            Logger.Leave("GetEmailTrackingListByEmailList");
            return bSearchSuccessful;
        }

        /// <summary>
        /// Sends the hashes of each listed e-mail and records the tracking keys the server returns
        /// on the matching EmailItemInstance. Matching is by mail EntryID, so every item's MailItem
        /// must be non-null and carry an EntryID.
        /// </summary>
        public bool GetEmailTrackingList(List<EmailItemInstance> EmailTrackInfoList)
        {
            Logger.Enter("GetEmailTrackingList");

            bool bSearchSuccessful = false;

            string sURL = GetServerURLImport();
            if (sURL.Length == 0)
            {
                Logger.Log("No URL");
                goto Leave;
            }

            Logger.Log("URL = " + sURL);
            string token = Token();

            if (string.IsNullOrEmpty(token))
            {
                Logger.Log("No server connection");
                goto Leave;
            }

            sURL = sURL + "?request=GETEMAILTRACKERLIST&token=" + token;
            Logger.Log("URL + params = " + HideToken(sURL));

            var xmlStream = new MemoryStream();
            var xmlWriter = new XmlTextWriter(xmlStream, Encoding.UTF8);
            var encoding = new UTF8Encoding();

            xmlWriter.WriteStartElement("TrackHashes");
            foreach (EmailItemInstance email in EmailTrackInfoList)
            {
                xmlWriter.WriteStartElement("Email");
                {
                    // The EntryID attribute lets the reply be matched back to the right item. It
                    // has to be written before the child elements, while attributes are still
                    // allowed.
                    xmlWriter.WriteAttributeString("EntryID", email.MailItem.EntryID);
                    {
                        xmlWriter.WriteStartElement("Body");
                        {
                            var hash = email.BodyHash;
                            xmlWriter.WriteAttributeString("Length", hash.Length.ToString());
                            xmlWriter.WriteBase64(hash, 0, hash.Length);
                        }
                        xmlWriter.WriteEndElement(); // Body
                        xmlWriter.WriteStartElement("Subject");
                        {
                            var hash = email.SubjectHash;
                            xmlWriter.WriteAttributeString("Length", hash.Length.ToString());
                            xmlWriter.WriteBase64(hash, 0, hash.Length);
                        }
                        xmlWriter.WriteEndElement(); // Subject
                        foreach (var hash in email.AddressHashList)
                        {
                            xmlWriter.WriteStartElement("Address");
                            xmlWriter.WriteAttributeString("Length", hash.Length.ToString());
                            xmlWriter.WriteBase64(hash, 0, hash.Length);
                            xmlWriter.WriteEndElement(); // Address
                        }

                        // null is passed for the address, unlike SaveEmailAsDocument, which passes
                        // its email argument.
                        foreach (var hash in email.EmailAndUserHash(null))
                        {
                            xmlWriter.WriteStartElement("EmailAndUserHash");
                            {
                                xmlWriter.WriteAttributeString("Length", hash.Length.ToString());
                                xmlWriter.WriteBase64(hash, 0, hash.Length);
                            }
                            xmlWriter.WriteEndElement(); // EmailAndUserHash
                        }
                    }
                }
                xmlWriter.WriteEndElement(); // Email
            }
            xmlWriter.WriteEndElement(); // TrackHashes

            xmlWriter.Flush();
            xmlWriter.Close();
            var postData = xmlStream.ToArray();

            byte[] rawdata = null;
            if (!Download(sURL, postData, ref rawdata))
            {
                Logger.Log("Download has failed");
                goto Leave;
            }
            string sXMLResult = Encoding.UTF8.GetString(rawdata);
            if (sXMLResult.Length == 0)
            {
                Logger.Log("Server returned empty string");
                goto Leave;
            }

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(sXMLResult);

            XmlNode topnode = doc.FirstChild;
            if (topnode == null || topnode.Name != "Result")
            {
                Logger.Log("Server returned bad XML: \r\n" + sXMLResult);
                goto Leave;
            }

            XmlAttribute attrib = topnode.Attributes["Exception"];
            if (attrib != null)
            {
                Logger.Log("Server returned Exception: \r\n" + attrib.Value);
                goto Leave;
            }

            EmailItemInstance email_ = null;
            foreach (XmlNode child in topnode.ChildNodes)
            {
                if (child.Name == "Email")
                {
                    email_ = null;
                    attrib = child.Attributes["EntryID"];
                    if (attrib == null)
                    {
                        Logger.Log("Missed attribute EntryID.");
                        continue;
                    }
                    // The id is HTML-decoded twice, so a doubly escaped value still matches:
                    // "&amp;amp;" becomes "&".
                    var entryID = HttpUtility.HtmlDecode(HttpUtility.HtmlDecode(attrib.Value));

                    // Each reply element scans the whole list for its EntryID, and the first match
                    // wins. An element with no match is logged and skipped.
                    foreach (EmailItemInstance trackInfo in EmailTrackInfoList)
                    {
                        if (trackInfo.MailItem.EntryID == entryID)
                        {
                            email_ = trackInfo;
                            break;
                        }
                    }
                    if (email_ == null)
                    {
                        Logger.Log("Cannot macth email by entry ID.");
                        continue;
                    }

                    foreach (XmlNode grandchild in child.ChildNodes)
                    {
                        // Key children add non-empty values to TrackingMasterKeys. Existing keys
                        // on the item aren't cleared, so repeated calls can add duplicates.
                        if (grandchild.Name == "Key")
                        {
                            attrib = grandchild.Attributes["Value"];
                            if (attrib != null)
                            {
                                string key = HttpUtility.HtmlDecode(attrib.Value);
                                if (!string.IsNullOrEmpty(key))
                                {
                                    email_.TrackingMasterKeys.Add(key);
                                }
                            }
                        }
                    }
                }
                else if (child.Name == "EmailByEamil")
                {
                    // EmailByEamil elements are handled like Email elements, but their KeyByEamil
                    // children go to TrackingMasterKeysByEmailAddreess.
                    email_ = null;
                    attrib = child.Attributes["EntryID"];
                    if (attrib == null)
                    {
                        Logger.Log("Missed attribute EntryID.");
                        continue;
                    }
                    var entryID = HttpUtility.HtmlDecode(HttpUtility.HtmlDecode(attrib.Value));

                    foreach (EmailItemInstance trackInfo in EmailTrackInfoList)
                    {
                        if (trackInfo.MailItem.EntryID == entryID)
                        {
                            email_ = trackInfo;
                            break;
                        }
                    }
                    if (email_ == null)
                    {
                        Logger.Log("Cannot macth email by entry ID.");
                        continue;
                    }

                    foreach (XmlNode grandchild in child.ChildNodes)
                    {
                        if (grandchild.Name == "KeyByEamil")
                        {
                            attrib = grandchild.Attributes["Value"];
                            if (attrib != null)
                            {
                                string key = HttpUtility.HtmlDecode(attrib.Value);
                                if (!string.IsNullOrEmpty(key))
                                {
                                    email_.TrackingMasterKeysByEmailAddreess.Add(key);
                                }
                            }
                        }
                    }
                }
            }
            bSearchSuccessful = true;

        Leave:
            Logger.Leave("GetEmailTrackingList");
            return bSearchSuccessful;
        }

        /// <summary>
        /// Asks the server to stop tracking the given tracker records. True means only that a
        /// well-formed reply without an Exception attribute arrived.
        /// </summary>
        public bool StopEmailTrackingByEmailAddress(List<string> RecordIds)
        {
            Logger.Enter("StopEmailTrackingByEmail");

            bool bSearchSuccessful = false;

            string sURL = GetServerURLImport();
            if (sURL.Length == 0)
            {
                Logger.Log("No URL");
                goto Leave;
            }

            Logger.Log("URL = " + sURL);
            string token = Token();

            if (string.IsNullOrEmpty(token))
            {
                Logger.Log("No server connection");
                goto Leave;
            }

            sURL = sURL + "?request=STOPEMAILTRACKINGBYEMAIL&token=" + token;
            Logger.Log("URL + params = " + HideToken(sURL));

            var xmlStream = new MemoryStream();
            var xmlWriter = new XmlTextWriter(xmlStream, Encoding.UTF8);
            var encoding = new UTF8Encoding();

            // The ids are joined with '|' into one attribute: ["r1","r2"] becomes "r1|r2". An
            // empty list sends "".
            var recordIds = string.Join("|", RecordIds.ToArray());

            xmlWriter.WriteStartElement("TrackHashes");

            var CreatorID = Options.m_sUserID;
            // As in GetEmailTrackingByEmailList, the outer TrackHashes element is closed by Close,
            // giving two nested TrackHashes elements around one Email element.
            xmlWriter.WriteStartElement("TrackHashes");
            {
                xmlWriter.WriteStartElement("Email");
                xmlWriter.WriteAttributeString("RecordID", recordIds);
                xmlWriter.WriteEndElement(); // Email
            }
            xmlWriter.WriteEndElement(); // TrackHashes

            xmlWriter.Flush();
            xmlWriter.Close();
            var postData = xmlStream.ToArray();

            byte[] rawdata = null;
            if (!Download(sURL, postData, ref rawdata))
            {
                Logger.Log("Download has failed");
                goto Leave;
            }
            string sXMLResult = Encoding.UTF8.GetString(rawdata);
            if (sXMLResult.Length == 0)
            {
                Logger.Log("Server returned empty string");
                goto Leave;
            }

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(sXMLResult);

            XmlNode topnode = doc.FirstChild;
            if (topnode == null || topnode.Name != "Result")
            {
                Logger.Log("Server returned bad XML: \r\n" + sXMLResult);
                goto Leave;
            }

            XmlAttribute attrib = topnode.Attributes["Exception"];
            if (attrib != null)
            {
                Logger.Log("Server returned Exception: \r\n" + attrib.Value);
                goto Leave;
            }

            bSearchSuccessful = true;

        Leave:
            Logger.Leave("StopEmailTrackingByEmail");
            return bSearchSuccessful;
        }

        /// <summary>
        /// Sends one e-mail's body, subject and address hashes to stop its tracking. Returns the
        /// hashes the server reports as removed.
        /// </summary>
        public bool StopEmailTracking(EmailItemInstance EmailTrackInfo, out List<byte[]> RemovedEmailHashes)
        {
            Logger.Enter("StopEmailTracking");

            bool bSearchSuccessful = false;
            // The out list is created first, so it is non-null even when the method returns false.
            RemovedEmailHashes = new List<byte[]>();

            string sURL = GetServerURLImport();
            if (sURL.Length == 0)
            {
                Logger.Log("No URL");
                goto Leave;
            }

            Logger.Log("URL = " + sURL);
            string token = Token();

            if (string.IsNullOrEmpty(token))
            {
                Logger.Log("No server connection");
                goto Leave;
            }

            sURL = sURL + "?request=STOPEMAILTRACKING&token=" + token;
            Logger.Log("URL + params = " + HideToken(sURL));

            var xmlStream = new MemoryStream();
            var xmlWriter = new XmlTextWriter(xmlStream, Encoding.UTF8);
            var encoding = new UTF8Encoding();

            xmlWriter.WriteStartElement("TrackHashes");

            {
                xmlWriter.WriteStartElement("Body");
                {
                    var hash = EmailTrackInfo.BodyHash;
                    xmlWriter.WriteAttributeString("Length", hash.Length.ToString());
                    xmlWriter.WriteBase64(hash, 0, hash.Length);
                }
                xmlWriter.WriteEndElement(); // Body
                xmlWriter.WriteStartElement("Subject");
                {
                    var hash = EmailTrackInfo.SubjectHash;
                    xmlWriter.WriteAttributeString("Length", hash.Length.ToString());
                    xmlWriter.WriteBase64(hash, 0, hash.Length);
                }
                xmlWriter.WriteEndElement(); // Subject
                foreach (var hash in EmailTrackInfo.AddressHashList)
                {
                    xmlWriter.WriteStartElement("Address");
                    xmlWriter.WriteAttributeString("Length", hash.Length.ToString());
                    xmlWriter.WriteBase64(hash, 0, hash.Length);
                    xmlWriter.WriteEndElement(); // Address
                }
            }
            xmlWriter.WriteEndElement(); // TrackHashes

            xmlWriter.Flush();
            xmlWriter.Close();
            var postData = xmlStream.ToArray();

            byte[] rawdata = null;
            if (!Download(sURL, postData, ref rawdata))
            {
                Logger.Log("Download has failed");
                goto Leave;
            }
            string sXMLResult = Encoding.UTF8.GetString(rawdata);
            if (sXMLResult.Length == 0)
            {
                Logger.Log("Server returned empty string");
                goto Leave;
            }

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(sXMLResult);

            XmlNode topnode = doc.FirstChild;
            if (topnode == null || topnode.Name != "Result")
            {
                Logger.Log("Server returned bad XML: \r\n" + sXMLResult);
                goto Leave;
            }

            XmlAttribute attrib = topnode.Attributes["Exception"];
            if (attrib != null)
            {
                Logger.Log("Server returned Exception: \r\n" + attrib.Value);
                goto Leave;
            }

            foreach (XmlNode child in topnode.ChildNodes)
            {
                if (child.Name == "RemovedHash")
                {
                    attrib = child.Attributes["Value"];
                    if (attrib != null)
                    {
                        // Each RemovedHash value must be base64 once HTML-decoded, or
                        // FromBase64String throws FormatException.
                        RemovedEmailHashes.Add(Convert.FromBase64String(HttpUtility.HtmlDecode(attrib.Value)));
                    }
                }
            }
            bSearchSuccessful = true;

        Leave:
            Logger.Leave("StopEmailTracking");
            return bSearchSuccessful;
        }

        /// <summary>
        /// Asks for the column setup id of a field and writes it into columnSetupID when the first
        /// reply child is a ColumnID element. columnSetupID stays unchanged otherwise, and also
        /// after the too-many-entries warning.
        /// </summary>
        public bool GetColumnSetupID(string fieldName, ref string columnSetupID)
        {
            Logger.Enter("GetColumnSetupID");

            String sURL = GetServerURLSearch();
            String sXMLResult = "";

            bool bSearchSuccessful = false;

            if (sURL.Length == 0)
            {
                Logger.Log("No URL");
                goto Leave;
            }

            Logger.Log("URL = " + sURL);
            // fieldName is appended without URL encoding.
            sURL = sURL + "?request=GETCOLUMNSETUPID&fieldName=" + fieldName + "&token=" + Token();
            Logger.Log("URL + params = " + HideToken(sURL));

            byte[] rawdata = null;
            if (!Download(sURL, null, ref rawdata))
            {
                Logger.Log("Download has failed");
                goto Leave;
            }
            sXMLResult = Encoding.UTF8.GetString(rawdata);
            if (sXMLResult.Length == 0)
            {
                Logger.Log("Server returned empty string");
                goto Leave;
            }

            Logger.Log("Received XML: " + sXMLResult);

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(sXMLResult);

            XmlNode topnode = doc.FirstChild;
            if (topnode == null || topnode.Name != "SearchResults")
            {
                Logger.Log("Bad XML!");
                goto Leave;
            }
            XmlAttribute attrib = topnode.Attributes["ERROR"];
            // The too-many-entries error shows a warning box but still counts as success, with
            // nothing read.
            if (attrib != null && HttpUtility.HtmlDecode(attrib.Value) == "TO_MANY_ENTRIES")
            {
                string sMsg = UtilitiesResString.ResString("SEARCH_TO_MANY_ENTRIES_WARN");
                MessageBox.Show(sMsg, UtilitiesResString.ResString("VALRARIA"));
                bSearchSuccessful = true;
            }
            else
            {
                XmlNodeList childnodes = topnode.ChildNodes;
                // Only the first child is checked, and the reply must have at least one child or
                // this line throws. Its ID attribute must exist when the child is a ColumnID.
                XmlNode child = childnodes[0];
                if (child.Name == "ColumnID")
                {
                    columnSetupID = child.Attributes["ID"].Value;
                }
                bSearchSuccessful = true;
            }

        Leave:
            Logger.Leave("GetColumnSetupID");
            return bSearchSuccessful;
        }

        /// <summary>
        /// Adds the columns of a column setup to ColumnList, mapping ID to name. mode, entityType
        /// and columnSetupID are appended to the query as given.
        /// </summary>
        public bool GetColumnSetupList(string mode, string entityType, ref Dictionary<string, string> ColumnList, string columnSetupID)
        {
            Logger.Enter("GetColumnSetupIDAndName");

            String sURL = GetServerURLSearch();
            String sXMLResult = "";

            int i;
            bool bSearchSuccessful = false;

            if (sURL.Length == 0)
            {
                Logger.Log("No URL");
                goto Leave;
            }

            Logger.Log("URL = " + sURL);
            sURL = sURL + "?request=GETCOLUMNSETUPLIST&mode="+mode+"&entityType=" + entityType + "&token=" + Token() + "&ColumnSetupID=" + columnSetupID;
            Logger.Log("URL + params = " + HideToken(sURL));

            byte[] rawdata = null;
            if (!Download(sURL, null, ref rawdata))
            {
                Logger.Log("Download has failed");
                goto Leave;
            }
            sXMLResult = Encoding.UTF8.GetString(rawdata);
            if (sXMLResult.Length == 0)
            {
                Logger.Log("Server returned empty string");
                goto Leave;
            }

            Logger.Log("Received XML: " + sXMLResult);

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(sXMLResult);

            XmlNode topnode = doc.FirstChild;
            if (topnode == null || topnode.Name != "SearchResults")
            {
                Logger.Log("Bad XML!");
                goto Leave;
            }
            XmlAttribute attrib = topnode.Attributes["ERROR"];
            if (attrib != null && HttpUtility.HtmlDecode(attrib.Value) == "TO_MANY_ENTRIES")
            {
                string sMsg = UtilitiesResString.ResString("SEARCH_TO_MANY_ENTRIES_WARN");
                MessageBox.Show(sMsg, UtilitiesResString.ResString("VALRARIA"));
                bSearchSuccessful = true;
            }
            else
            {
                XmlNodeList childnodes = topnode.ChildNodes;
                for (i = 0; i < childnodes.Count; i++)
                {
                    XmlNode child = childnodes[i];
                    if (child.Name == "Columns")
                    {
                        string colId = child.Attributes["ID"].Value;
                        string coName = child.Attributes["Name"].Value;
                        // Dictionary.Add throws on a repeated ID. ColumnList isn't cleared, so
                        // passing a dictionary that already holds one of these IDs also throws.
                        ColumnList.Add(colId, coName);
                    }
                }
                bSearchSuccessful = true;
            }

        Leave:
            Logger.Leave("GetColumnSetupIDAndName");
            return bSearchSuccessful;
        }

        /// <summary>
        /// Supplies throwaway owner, category and read-access lists to the full overload.
        /// </summary>
        public bool SearchClientOpportunities(bool IgnoreLeads, bool IgnoreContacts, SearchClientsHow How, ArrayList SearchValues, Boolean bOnlyActive, ref ArrayList Opportunities, List<string> ColumnLsit, string ColumnSetUpID)
        {
            ArrayList listOwners = new ArrayList();
            ArrayList listReadAccess = new ArrayList();
            ArrayList listCatogories = new ArrayList();
            return SearchClientOpportunities(IgnoreLeads, IgnoreContacts, How, SearchValues, bOnlyActive, ref Opportunities, ref listOwners, ref listCatogories, ref listReadAccess, ColumnLsit, ColumnSetUpID);
        }
        /// <summary>
        /// Searches opportunities for the entries matched by the given values and appends them to
        /// Opportunities, along with any pick lists. bOnlyActive limits the results through a
        /// second search string.
        /// </summary>
        public bool SearchClientOpportunities(bool IgnoreLeads, bool IgnoreContacts, SearchClientsHow How, ArrayList SearchValues,Boolean bOnlyActive, ref ArrayList Opportunities, ref ArrayList Owners, ref ArrayList Categories, ref ArrayList ReadAccess, List<string> ColumnLsit, string ColumnSetUpID)
        {
            Logger.Enter("SearchClientOpportunities");

            String sURL = GetServerURLSearch();
            String sSearchString = "";
            String sSearchString2 = "";
            String sXMLResult = "";

            int i;
            bool bSearchSuccessful = false;

            Opportunities.Clear();

            if (sURL.Length == 0)
            {
                Logger.Log("No URL");
                goto Leave;
            }

            Logger.Log("URL = " + sURL);

            // No batching here: all values go into one search string, unlike SearchClients. An
            // empty list returns true with no request.
            if (SearchValues.Count == 0)
            {
                return true;
            }

            if (SearchValues.Count == 1)
            {
                if (How == SearchClientsHow.ByCompany)
                {
                    string sCompanyBase = SearchValues[0].ToString();
                    sCompanyBase = sCompanyBase.Replace("*", "%");
                    sSearchString = String.Format("LIKE(CompanyName,\"{0}\"%)", sCompanyBase);
                }
                else if (How == SearchClientsHow.ByLastName)
                {
                    string sLastNameBase = SearchValues[0].ToString();
                    sLastNameBase = sLastNameBase.Replace("*", "%");
                    sSearchString = String.Format("LIKE(LastName,\"{0}\"%)", sLastNameBase);
                }
                else if (How == SearchClientsHow.ByEmail)
                {
                    // E-mail values aren't checked for emptiness here. An empty one is sent as
                    // LIKE(EmailAddresses,"").
                    sSearchString = String.Format("LIKE(EmailAddresses,\"{0}\")", SearchValues[0]);
                }
                else if (How == SearchClientsHow.ByKey)
                {
                    sSearchString = String.Format("LIST(\"{0}\")", SearchValues[0]);
                }
            }
            else
            {
                if (How == SearchClientsHow.ByKey)
                {
                    sSearchString = "LIST(";
                }
                else
                {
                    sSearchString = "OR(";
                }
                for (i = 0; i < SearchValues.Count; i++)
                {
                    if (i > 0)
                    {
                        sSearchString = sSearchString + ",";
                    }
                    if (How == SearchClientsHow.ByCompany)
                    {
                        string sCompanyBase = SearchValues[i].ToString();
                        sCompanyBase = sCompanyBase.Replace("*", "%");
                        sSearchString = sSearchString + String.Format("LIKE(CompanyName,\"{0}\"%)", sCompanyBase);
                    }
                    else if (How == SearchClientsHow.ByLastName)
                    {
                        string sLastNameBase = SearchValues[i].ToString();
                        sLastNameBase = sLastNameBase.Replace("*", "%");
                        sSearchString = sSearchString + String.Format("LIKE(LastName,\"{0}\"%)", sLastNameBase);
                    }
                    else if (How == SearchClientsHow.ByEmail)
                    {
                        sSearchString = sSearchString + String.Format("LIKE(EmailAddresses,\"{0}\")", SearchValues[i]);
                    }
                    else if (How == SearchClientsHow.ByKey)
                    {
                        sSearchString = sSearchString + SearchValues[i];
                    }

                }
                sSearchString = sSearchString + ")";
            }
            if (IgnoreLeads)
            {
                sSearchString = "AND(" + sSearchString + ",EQ(\"LeadStatus\",\"0\"))";
            }
            if (IgnoreContacts)
            {
                sSearchString = "AND(" + sSearchString + ",NEQ(\"AbEntryType\",\"Contact\"))";
            }

            if (bOnlyActive)
            {
                // The active filter travels separately in ss2. It accepts only Status 0, 1 or 2;
                // when bOnlyActive is false, ss2 is sent empty.
                sSearchString2 = "OR(EQ(\"Status\",\"0\"),EQ(\"Status\",\"1\"),EQ(\"Status\",\"2\"))";
            }

            sURL = sURL + "?request=SEARCHOPPFORAB&token=" + Token() + "&ss="
                + HttpUtility.UrlEncode(sSearchString) + "&ss2=" + HttpUtility.UrlEncode(sSearchString2) + "&listOfFields=O.Key,O.ParentName,O.ContactName,O.StatusName,O.Rating,O.CloseDate,O.DisplayCloseDate,O.Objective" +
                "&ColumnSetupID=" + ColumnSetUpID;

            Logger.Log("URL + params = " + HideToken(sURL));

            byte[] rawdata = null;
            if (!Download(sURL, null, ref rawdata))
            {
                Logger.Log("Download has failed");
                goto Leave;
            }
            sXMLResult = Encoding.UTF8.GetString(rawdata);
            if (sXMLResult.Length == 0)
            {
                Logger.Log("Server returned empty string");
                goto Leave;
            }

            Logger.Log("Received XML: " + sXMLResult);

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(sXMLResult);

            XmlNode topnode = doc.FirstChild;
            if (topnode == null || topnode.Name != "SearchResults")
            {
                Logger.Log("Bad XML!");
                goto Leave;
            }
            XmlAttribute attrib = topnode.Attributes["ERROR"];
            if (attrib != null && HttpUtility.HtmlDecode(attrib.Value) == "TO_MANY_ENTRIES")
            {
                string sMsg = UtilitiesResString.ResString("SEARCH_TO_MANY_ENTRIES_WARN");
                MessageBox.Show(sMsg, UtilitiesResString.ResString("VALRARIA"));
                bSearchSuccessful = true;
            }
            else
            {
                XmlNodeList childnodes = topnode.ChildNodes;
                for (i = 0; i < childnodes.Count; i++)
                {
                    XmlNode child = childnodes[i];
                    if (child.Name == "SearchResult")
                    {
                        ValrariaOpportunity item = new ValrariaOpportunity();
                        attrib = child.Attributes["O.Key"];
                        if (attrib != null)
                        {
                            item.Key = HttpUtility.HtmlDecode(attrib.Value);
                        }

                        if (!String.IsNullOrEmpty(item.Key))
                        {
                            attrib = child.Attributes["O.ParentName"];
                            if (attrib != null)
                            {
                                item.CompanyName = HttpUtility.HtmlDecode(attrib.Value);
                            }
                            attrib = child.Attributes["O.ContactName"];
                            if (attrib != null)
                            {
                                item.ContactName = HttpUtility.HtmlDecode(attrib.Value);
                            }
                            attrib = child.Attributes["O.StatusName"];
                            if (attrib != null)
                            {
                                item.Status = HttpUtility.HtmlDecode(attrib.Value);
                            }
                            attrib = child.Attributes["O.Rating"];
                            if (attrib != null)
                            {
                                // The O.Rating value is stored in the item's Stage property.
                                item.Stage = HttpUtility.HtmlDecode(attrib.Value);
                            }

                            attrib = child.Attributes["O.CloseDate"];
                            DateTime tempDate;
                            // The close date is parsed with the current culture's rules. Text that
                            // won't parse leaves CloseDate unchanged.
                            if (attrib != null && DateTime.TryParse(HttpUtility.HtmlDecode(attrib.Value), out tempDate))
                            {
                                item.CloseDate = tempDate;
                            }

                            // A parsed close date other than MinValue or MaxValue is shown with
                            // the user's short date pattern. Otherwise the server's
                            // O.DisplayCloseDate text is used.
                            if (item.CloseDate != DateTime.MinValue && item.CloseDate != DateTime.MaxValue)
                            {
                                DateTimeFormatInfo formatInfo = CultureInfo.CurrentCulture.DateTimeFormat;
                                string dateFormat = formatInfo.ShortDatePattern;
                                item.DisplayCloseDate = item.CloseDate.ToString(dateFormat);
                            }
                            else
                            {
                                attrib = child.Attributes["O.DisplayCloseDate"];
                                if (attrib != null)
                                {
                                    item.DisplayCloseDate = HttpUtility.HtmlDecode(attrib.Value);
                                }
                            }

                            attrib = child.Attributes["O.Objective"];
                            if (attrib != null)
                            {
                                item.Objective = HttpUtility.HtmlDecode(attrib.Value);
                            }


                            Opportunities.Add(item);
                        }
                    }
                    else if (child.Name == "SearchResultbyCol")
                    {
                        ValrariaOpportunity item = new ValrariaOpportunity();
                        attrib = child.Attributes["O.Key"];
                        if (attrib != null)
                        {
                            item.Key = HttpUtility.HtmlDecode(attrib.Value);
                        }

                        if (!String.IsNullOrEmpty(item.Key))
                        {
                            attrib = child.Attributes["O.ParentName"];
                            if (attrib != null)
                            {
                                item.CompanyName = HttpUtility.HtmlDecode(attrib.Value);
                            }
                            attrib = child.Attributes["O.ContactName"];
                            if (attrib != null)
                            {
                                item.ContactName = HttpUtility.HtmlDecode(attrib.Value);
                            }
                            attrib = child.Attributes["O.StatusName"];
                            if (attrib != null)
                            {
                                item.Status = HttpUtility.HtmlDecode(attrib.Value);
                            }
                            attrib = child.Attributes["O.Rating"];
                            if (attrib != null)
                            {
                                item.Stage = HttpUtility.HtmlDecode(attrib.Value);
                            }

                            attrib = child.Attributes["O.CloseDate"];
                            DateTime tempDate;
                            if (attrib != null && DateTime.TryParse(HttpUtility.HtmlDecode(attrib.Value), out tempDate))
                            {
                                item.CloseDate = tempDate;
                            }

                            if (item.CloseDate != DateTime.MinValue && item.CloseDate != DateTime.MaxValue)
                            {
                                DateTimeFormatInfo formatInfo = CultureInfo.CurrentCulture.DateTimeFormat;
                                string dateFormat = formatInfo.ShortDatePattern;
                                item.DisplayCloseDate = item.CloseDate.ToString(dateFormat);
                            }
                            else
                            {
                                attrib = child.Attributes["O.DisplayCloseDate"];
                                if (attrib != null)
                                {
                                    item.DisplayCloseDate = HttpUtility.HtmlDecode(attrib.Value);
                                }
                            }

                            attrib = child.Attributes["O.Objective"];
                            if (attrib != null)
                            {
                                item.Objective = HttpUtility.HtmlDecode(attrib.Value);
                            }


                            // As in SearchClients, the first child supplies the column values, and
                            // it must exist. Column1 goes to DisplayFirstColValue, and the others
                            // go to Rows, one line each.
                            for (int index = 0; index < child.FirstChild.Attributes.Count; index++)
                            {
                                XmlNode node = child.FirstChild.Attributes[index];
                                if (node.Name.Contains("Column"))
                                {
                                    if (node.Name == "Column1")
                                    {
                                        string[] strs = node.Value.Split("\r\n".ToCharArray());
                                        string vals = "";
                                        if (strs.Length > 0)
                                        {
                                            vals = strs[0];
                                        }
                                        item.DisplayFirstColValue = HttpUtility.HtmlDecode(vals);
                                    }
                                    else
                                    {
                                        string[] strs = node.Value.Split("\r\n".ToCharArray());
                                        string vals = "";
                                        if (strs.Length > 0)
                                        {
                                            vals = strs[0];
                                        }
                                        item.Rows.Add(HttpUtility.HtmlDecode(vals));
                                    }
                                }
                            }

                            Opportunities.Add(item);
                        }
                    }
                    //Owners
                    else if (child.Name == "Owners")
                    {
                        XmlNodeList owners = child.ChildNodes;
                        for (int index = 0; index < owners.Count; index++)
                        {
                            XmlNode node = owners[index];
                            if (node.Name == "Owner")
                            {
                                String id = node.Attributes["Name"].Value;
                                String name = node.Attributes["Value"].Value;
                                String v_default = node.Attributes["Default"].Value;
                                ValrariaDocOwner owner = new ValrariaDocOwner(id, name, v_default);
                                Owners.Add(owner);
                            }
                        }
                    }

                    //readaccess
                    else if (child.Name == "ReadAccessLists")
                    {
                        XmlNodeList readAccessNode = child.ChildNodes;
                        for (int index = 0; index < readAccessNode.Count; index++)
                        {
                            XmlNode node = readAccessNode[index];
                            if (node.Name == "ReadAccess")
                            {
                                String id = node.Attributes["Name"].Value;
                                String name = node.Attributes["Value"].Value;
                                String v_default = node.Attributes["Default"].Value;
                                ValrariaDocReadAccess readaccess = new ValrariaDocReadAccess(id, name, v_default);
                                ReadAccess.Add(readaccess);
                            }
                        }
                    }
                    else if (child.Name == "Categories")
                    {
                        XmlNodeList catgs = child.ChildNodes;
                        for (int index = 0; index < catgs.Count; index++)
                        {
                            XmlNode node = catgs[index];
                            if (node.Name == "Category")
                            {
                                String id = node.Attributes["Name"].Value;
                                String name = node.Attributes["Value"].Value;
                                String v_default = node.Attributes["Default"].Value;
                                ValrariaDocCategory category = new ValrariaDocCategory(id, name, v_default);
                                Categories.Add(category);
                            }
                        }
                    }
                }
                bSearchSuccessful = true;
            }

        Leave:
            Logger.Leave("SearchClientOpportunities");
            return bSearchSuccessful;
        }

        /// <summary>
        /// Fills statusdic with status code to display text from a StatusList reply. Display texts
        /// are HTML-decoded; codes are kept as sent.
        /// </summary>
        public bool GetStatusList(ref Dictionary<string, string> statusdic)
        {
            Logger.Enter("GetStatusList");

            String sURL = GetServerURLSearch();
            String sXMLResult = "";

            int i;
            bool bSearchSuccessful = false;

            if (sURL.Length == 0)
            {
                Logger.Log("No URL");
                goto Leave;
            }

            Logger.Log("URL = " + sURL);
            sURL = sURL + "?request=GetStatusList&token=" + Token();
            Logger.Log("URL + params = " + HideToken(sURL));

            byte[] rawdata = null;
            if (!Download(sURL, null, ref rawdata))
            {
                Logger.Log("Download has failed");
                goto Leave;
            }
            sXMLResult = Encoding.UTF8.GetString(rawdata);
            if (sXMLResult.Length == 0)
            {
                Logger.Log("Server returned empty string");
                goto Leave;
            }

            Logger.Log("Received XML: " + sXMLResult);

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(sXMLResult);

            XmlNode topnode = doc.FirstChild;
            if (topnode == null || topnode.Name != "StatusList")
            {
                Logger.Log("Bad XML!");
                goto Leave;
            }
            XmlAttribute attrib = topnode.Attributes["ERROR"];
            if (attrib != null && HttpUtility.HtmlDecode(attrib.Value) == "TO_MANY_ENTRIES")
            {
                string sMsg = UtilitiesResString.ResString("SEARCH_TO_MANY_ENTRIES_WARN");
                MessageBox.Show(sMsg, UtilitiesResString.ResString("VALRARIA"));
                bSearchSuccessful = true;
            }
            else
            {
                XmlNodeList childnodes = topnode.ChildNodes;
                for (i = 0; i < childnodes.Count; i++)
                {
                    XmlNode child = childnodes[i];
                    if (child.Name == "Status")
                    {
                        string id = child.Attributes["FieldVal"].Value;
                        string name = child.Attributes["DisplayVal"].Value;
                        // Add throws on a repeated code or on a code already in statusdic, which
                        // isn't cleared. Missing FieldVal or DisplayVal attributes throw as well.
                        statusdic.Add(id, HttpUtility.HtmlDecode(name));
                    }
                }
                bSearchSuccessful = true;
            }

        Leave:
            Logger.Leave("GetStatusList");
            return bSearchSuccessful;
        }
        /// <summary>
        /// Reads option lists for the Source, AssignedTo and Status fields into FieldOptions, keyed
        /// by field name. Each inner dictionary maps FieldVal to DisplayVal.
        /// </summary>
        public bool GetFieldOptionsList(ref Dictionary<string, Dictionary<string, string>> FieldOptions)
        {
            Logger.Enter("GetFieldOptionsList");

            String sURL = GetServerURLSearch();
            String sXMLResult = "";

            bool bSearchSuccessful = false;

            if (sURL.Length == 0)
            {
                Logger.Log("No URL");
                goto Leave;
            }

            Logger.Log("URL = " + sURL);
            sURL = sURL + "?request=GetFieldOptionsList&token=" + Token();
            Logger.Log("URL + params = " + HideToken(sURL));

            byte[] rawdata = null;
            if (!Download(sURL, null, ref rawdata))
            {
                Logger.Log("Download has failed");
                goto Leave;
            }
            sXMLResult = Encoding.UTF8.GetString(rawdata);
            if (sXMLResult.Length == 0)
            {
                Logger.Log("Server returned empty string");
                goto Leave;
            }

            Logger.Log("Received XML: " + sXMLResult);

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(sXMLResult);

            XmlNode topnode = doc.FirstChild;
            if (topnode == null || topnode.Name != "FieldOptionsList")
            {
                Logger.Log("Bad XML!");
                goto Leave;
            }
            XmlAttribute attrib = topnode.Attributes["ERROR"];
            if (attrib != null && HttpUtility.HtmlDecode(attrib.Value) == "TO_MANY_ENTRIES")
            {
                string sMsg = UtilitiesResString.ResString("SEARCH_TO_MANY_ENTRIES_WARN");
                MessageBox.Show(sMsg, UtilitiesResString.ResString("VALRARIA"));
                bSearchSuccessful = true;
            }
            else
            {
                XmlNodeList childnodes = topnode.ChildNodes;
                for (int i = 0; i < childnodes.Count; i++)
                {
                    XmlNode node = childnodes[i];
                    Dictionary<string, string> dataSource = new Dictionary<string, string>();
                    if(node.Name=="Source")
                    {
                        XmlNodeList dataNodes = node.ChildNodes;
                        for (int j = 0; j < dataNodes.Count; j++)
                        {
                            // Items must be named after their group plus "Item", for example
                            // SourceItem inside Source. Children with other names are skipped.
                            string itemName = node.Name + "Item";
                            XmlNode nodeTemp = dataNodes[j];
                            if (nodeTemp.Name == itemName)
                            {
                                string id = nodeTemp.Attributes["FieldVal"].Value;
                                string name = nodeTemp.Attributes["DisplayVal"].Value;
                                dataSource.Add(id,name);
                            }
                        }
                    }
                    else if (node.Name == "AssignedTo")
                    {
                        XmlNodeList dataNodes = node.ChildNodes;
                        for (int j = 0; j < dataNodes.Count; j++)
                        {
                            string itemName = node.Name + "Item";
                            XmlNode nodeTemp = dataNodes[j];
                            if (nodeTemp.Name == itemName)
                            {
                                string id = nodeTemp.Attributes["FieldVal"].Value;
                                string name = nodeTemp.Attributes["DisplayVal"].Value;
                                dataSource.Add(id, name);
                            }
                        }
                    }
                    else if (node.Name == "Status")
                    {
                        XmlNodeList dataNodes = node.ChildNodes;
                        for (int j = 0; j < dataNodes.Count; j++)
                        {
                            string itemName = node.Name + "Item";
                            XmlNode nodeTemp = dataNodes[j];
                            if (nodeTemp.Name == itemName)
                            {
                                string id = nodeTemp.Attributes["FieldVal"].Value;
                                string name = nodeTemp.Attributes["DisplayVal"].Value;
                                dataSource.Add(id, name);
                            }
                        }
                    }
                    // Only groups with at least one item are added. A group name already in
                    // FieldOptions makes Add throw. DisplayVal isn't HTML-decoded here, unlike
                    // GetStatusList.
                    if (dataSource.Count > 0)
                    {
                        FieldOptions.Add(node.Name, dataSource);
                    }
                }
                bSearchSuccessful = true;
            }

        Leave:
            Logger.Leave("GetFieldOptionsList");
            return bSearchSuccessful;
        }

        /// <summary>
        /// Same reply format as GetFieldOptionsList, but only the ProcessSetup group, with
        /// ProcessSetupItem children, is read.
        /// </summary>
        public bool GetProcessSetUpOptionsList(ref Dictionary<string, Dictionary<string, string>> FieldOptions)
        {
            Logger.Enter("GetProcessSetUpOptionsList");

            String sURL = GetServerURLSearch();
            String sXMLResult = "";

            bool bSearchSuccessful = false;

            if (sURL.Length == 0)
            {
                Logger.Log("No URL");
                goto Leave;
            }

            Logger.Log("URL = " + sURL);
            sURL = sURL + "?request=GetProcessSetUpOptionsList&token=" + Token();
            Logger.Log("URL + params = " + HideToken(sURL));

            byte[] rawdata = null;
            if (!Download(sURL, null, ref rawdata))
            {
                Logger.Log("Download has failed");
                goto Leave;
            }
            sXMLResult = Encoding.UTF8.GetString(rawdata);
            if (sXMLResult.Length == 0)
            {
                Logger.Log("Server returned empty string");
                goto Leave;
            }

            Logger.Log("Received XML: " + sXMLResult);

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(sXMLResult);

            XmlNode topnode = doc.FirstChild;
            if (topnode == null || topnode.Name != "FieldOptionsList")
            {
                Logger.Log("Bad XML!");
                goto Leave;
            }
            XmlAttribute attrib = topnode.Attributes["ERROR"];
            if (attrib != null && HttpUtility.HtmlDecode(attrib.Value) == "TO_MANY_ENTRIES")
            {
                string sMsg = UtilitiesResString.ResString("SEARCH_TO_MANY_ENTRIES_WARN");
                MessageBox.Show(sMsg, UtilitiesResString.ResString("VALRARIA"));
                bSearchSuccessful = true;
            }
            else
            {
                XmlNodeList childnodes = topnode.ChildNodes;
                for (int i = 0; i < childnodes.Count; i++)
                {
                    XmlNode node = childnodes[i];
                    Dictionary<string, string> dataSource = new Dictionary<string, string>();
                    if (node.Name == "ProcessSetup")
                    {
                        XmlNodeList dataNodes = node.ChildNodes;
                        for (int j = 0; j < dataNodes.Count; j++)
                        {
                            string itemName = node.Name + "Item";
                            XmlNode nodeTemp = dataNodes[j];
                            if (nodeTemp.Name == itemName)
                            {
                                string id = nodeTemp.Attributes["FieldVal"].Value;
                                string name = nodeTemp.Attributes["DisplayVal"].Value;
                                dataSource.Add(id, name);
                            }
                        }
                    }
                    if (dataSource.Count > 0)
                    {
                        FieldOptions.Add(node.Name, dataSource);
                    }
                }
                bSearchSuccessful = true;
            }

        Leave:
            Logger.Leave("GetProcessSetUpOptionsList");
            return bSearchSuccessful;
        }

        /// <summary>
        /// Reads the stages of one process. SelectedProcess is passed as pSetupKey without URL
        /// encoding, and only ProcessStageSetup with ProcessStageSetupItem children is read.
        /// </summary>
        public bool GetProcessStageSetUpOptionsList(string SelectedProcess, ref Dictionary<string, Dictionary<string, string>> FieldOptions)
        {
            Logger.Enter("GetProcessStageSetUpOptionsList");

            String sURL = GetServerURLSearch();
            String sXMLResult = "";

            bool bSearchSuccessful = false;

            if (sURL.Length == 0)
            {
                Logger.Log("No URL");
                goto Leave;
            }

            Logger.Log("URL = " + sURL);
            sURL = sURL + "?request=GetProcessStageSetUpOptionsList&pSetupKey=" + SelectedProcess + "&token=" + Token();
            Logger.Log("URL + params = " + HideToken(sURL));

            byte[] rawdata = null;
            if (!Download(sURL, null, ref rawdata))
            {
                Logger.Log("Download has failed");
                goto Leave;
            }
            sXMLResult = Encoding.UTF8.GetString(rawdata);
            if (sXMLResult.Length == 0)
            {
                Logger.Log("Server returned empty string");
                goto Leave;
            }

            Logger.Log("Received XML: " + sXMLResult);

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(sXMLResult);

            XmlNode topnode = doc.FirstChild;
            if (topnode == null || topnode.Name != "FieldOptionsList")
            {
                Logger.Log("Bad XML!");
                goto Leave;
            }
            XmlAttribute attrib = topnode.Attributes["ERROR"];
            if (attrib != null && HttpUtility.HtmlDecode(attrib.Value) == "TO_MANY_ENTRIES")
            {
                string sMsg = UtilitiesResString.ResString("SEARCH_TO_MANY_ENTRIES_WARN");
                MessageBox.Show(sMsg, UtilitiesResString.ResString("VALRARIA"));
                bSearchSuccessful = true;
            }
            else
            {
                XmlNodeList childnodes = topnode.ChildNodes;
                for (int i = 0; i < childnodes.Count; i++)
                {
                    XmlNode node = childnodes[i];
                    Dictionary<string, string> dataSource = new Dictionary<string, string>();
                    if (node.Name == "ProcessStageSetup")
                    {
                        XmlNodeList dataNodes = node.ChildNodes;
                        for (int j = 0; j < dataNodes.Count; j++)
                        {
                            string itemName = node.Name + "Item";
                            XmlNode nodeTemp = dataNodes[j];
                            if (nodeTemp.Name == itemName)
                            {
                                string id = nodeTemp.Attributes["FieldVal"].Value;
                                string name = nodeTemp.Attributes["DisplayVal"].Value;
                                dataSource.Add(id, name);
                            }
                        }
                    }
                    if (dataSource.Count > 0)
                    {
                        FieldOptions.Add(node.Name, dataSource);
                    }
                }
                bSearchSuccessful = true;
            }

        Leave:
            Logger.Leave("GetProcessStageSetUpOptionsList");
            return bSearchSuccessful;
        }

        /// <summary>
        /// The shorter overloads create throwaway pick lists. Where no column setup is given, they
        /// pass a null column list and setup id "0".
        /// </summary>
        public bool SearchClientCases(bool IgnoreLeads, bool IgnoreContacts, SearchClientsHow How, ArrayList SearchValues, string feildVal, ref ArrayList Cases)
        {
            ArrayList listOwners = new ArrayList();
            ArrayList listReadAccess = new ArrayList();
            ArrayList listCatogories = new ArrayList();
            return SearchClientCases(IgnoreLeads, IgnoreContacts, How, SearchValues, feildVal, ref Cases, ref listOwners, ref listCatogories, ref listReadAccess, null, "0");
        }
        public bool SearchClientCases(bool IgnoreLeads, bool IgnoreContacts, SearchClientsHow How, ArrayList SearchValues, string feildVal, ref ArrayList Cases, List<string> ColumnLsit, string ColumnSetUpID)
        {
            ArrayList listOwners = new ArrayList();
            ArrayList listReadAccess = new ArrayList();
            ArrayList listCatogories = new ArrayList();
            return SearchClientCases(IgnoreLeads, IgnoreContacts, How, SearchValues, feildVal, ref Cases, ref listOwners, ref listCatogories, ref listReadAccess, ColumnLsit, ColumnSetUpID);
        }
        public bool SearchClientCases(bool IgnoreLeads, bool IgnoreContacts, SearchClientsHow How, ArrayList SearchValues, string feildVal, ref ArrayList Cases, ref ArrayList Owners, ref ArrayList Categories, ref ArrayList ReadAccess)
        {
            return SearchClientCases(IgnoreLeads, IgnoreContacts, How, SearchValues, feildVal, ref Cases, ref Owners, ref Categories, ref ReadAccess,null,"0");
        }
        /// <summary>
        /// Searches cases for entries matched by the given values, or by subject or case number. An
        /// optional status filter goes in ss2, and the results are appended to Cases.
        /// </summary>
        public bool SearchClientCases(bool IgnoreLeads, bool IgnoreContacts, SearchClientsHow How, ArrayList SearchValues, string feildVal, ref ArrayList Cases, ref ArrayList Owners, ref ArrayList Categories, ref ArrayList ReadAccess, List<string> ColumnLsit, string ColumnSetUpID)
        {
            Logger.Enter("SearchClientCases");

            String sURL = GetServerURLSearch();
            String sSearchString = "";
            String sSearchstatus = "";
            String sXMLResult = "";

            int i;
            bool bSearchSuccessful = false;

            Cases.Clear();

            if (sURL.Length == 0)
            {
                Logger.Log("No URL");
                goto Leave;
            }

            Logger.Log("URL = " + sURL);

            if (SearchValues.Count == 0)
            {
                return true;
            }

            if (SearchValues.Count == 1)
            {
                if (How == SearchClientsHow.ByCompany)
                {
                    string sCompanyBase = SearchValues[0].ToString();
                    sCompanyBase = sCompanyBase.Replace("*", "%");
                    sSearchString = String.Format("LIKE(CompanyName,\"{0}\"%)", sCompanyBase);
                }
                else if (How == SearchClientsHow.ByLastName)
                {
                    string sLastNameBase = SearchValues[0].ToString();
                    sLastNameBase = sLastNameBase.Replace("*", "%");
                    sSearchString = String.Format("LIKE(LastName,\"{0}\"%)", sLastNameBase);
                }
                else if (How == SearchClientsHow.ByEmail)
                {
                    sSearchString = String.Format("LIKE(EmailAddresses,\"{0}\")", SearchValues[0]);
                }
                else if (How == SearchClientsHow.ByKey)
                {
                    sSearchString = String.Format("LIST(\"{0}\")", SearchValues[0]);
                }
                else if (How == SearchClientsHow.BySubject)
                {
                    // Subjects get the same '*' to '%' replacement as names: "Inv*" gives
                    // LIKE(Subject,"Inv%"%).
                    string sSubjectBase = SearchValues[0].ToString();
                    sSubjectBase = sSubjectBase.Replace("*", "%");
                    sSearchString = String.Format("LIKE(Subject,\"{0}\"%)", sSubjectBase);
                }
                else if (How == SearchClientsHow.ByCaseNumber)
                {
                    // Case numbers don't get the '*' replacement, so "12*" is sent as
                    // LIKE(CaseNumber,"12*"%).
                    sSearchString = String.Format("LIKE(CaseNumber,\"{0}\"%)", SearchValues[0]);
                }
            }
            else
            {
                if (How == SearchClientsHow.ByKey)
                {
                    sSearchString = "LIST(";
                }
                else
                {
                    sSearchString = "OR(";
                }
                for (i = 0; i < SearchValues.Count; i++)
                {
                    if (i > 0)
                    {
                        sSearchString = sSearchString + ",";
                    }
                    if (How == SearchClientsHow.ByCompany)
                    {
                        string sCompanyBase = SearchValues[i].ToString();
                        sCompanyBase = sCompanyBase.Replace("*", "%");
                        sSearchString = sSearchString + String.Format("LIKE(CompanyName,\"{0}\"%)", sCompanyBase);
                    }
                    else if (How == SearchClientsHow.ByLastName)
                    {
                        string sLastNameBase = SearchValues[i].ToString();
                        sLastNameBase = sLastNameBase.Replace("*", "%");
                        sSearchString = sSearchString + String.Format("LIKE(LastName,\"{0}\"%)", sLastNameBase);
                    }
                    else if (How == SearchClientsHow.ByEmail)
                    {
                        sSearchString = sSearchString + String.Format("LIKE(EmailAddresses,\"{0}\")", SearchValues[i]);
                    }
                    else if (How == SearchClientsHow.ByKey)
                    {
                        sSearchString = sSearchString + SearchValues[i];
                    }
                    else if (How == SearchClientsHow.BySubject)
                    {
                        string sSubjectBase = SearchValues[i].ToString();
                        sSubjectBase = sSubjectBase.Replace("*", "%");
                        sSearchString = sSearchString + String.Format("LIKE(Subject,\"{0}\"%)", sSubjectBase);
                    }
                    else if (How == SearchClientsHow.ByCaseNumber)
                    {
                        sSearchString = sSearchString + String.Format("LIKE(CaseNumber,\"{0}\"%)", SearchValues[i]);
                    }

                }
                sSearchString = sSearchString + ")";
            }
            if (IgnoreLeads)
            {
                sSearchString = "AND(" + sSearchString + ",EQ(\"LeadStatus\",\"0\"))";
            }
            if (IgnoreContacts)
            {
                sSearchString = "AND(" + sSearchString + ",NEQ(\"AbEntryType\",\"Contact\"))";
            }

            if (How == SearchClientsHow.ByCaseNumber)
            {
                // An empty first case number replaces the whole search string, including any AND
                // wrappers added above, with NEQ("Status","-9999"), and sends no ss2.
                if (string.IsNullOrEmpty(SearchValues[0].ToString()))
                {
                    sSearchString = "NEQ(\"Status\",\"-9999\")";
                }
            }
            else if (feildVal != "0")
            {
                // Any feildVal other than "0" becomes an exact status filter in ss2. For example,
                // "3" gives EQ("Status","3").
                sSearchstatus = string.Format("EQ(\"Status\",\"{0}\")", feildVal);
            }
            else if (How == SearchClientsHow.ByCompany && How == SearchClientsHow.ByLastName)
            {
                sSearchstatus = "NEQ(\"Status\",\"-9999\")";
            }

            sURL = sURL + "?request=SEARCHCASEFORAB&token=" + Token() + "&ss="
                + HttpUtility.UrlEncode(sSearchString) + "&ss2=" + HttpUtility.UrlEncode(sSearchstatus) + "&listOfFields=S.Key,S.CaseNumber,S.ParentName,S.ContactName,S.StatusName,S.DeadlineDate,S.Subject" +
                "&ColumnSetupID=" + ColumnSetUpID;

            Logger.Log("URL + params = " + HideToken(sURL));

            byte[] rawdata = null;
            if (!Download(sURL, null, ref rawdata))
            {
                Logger.Log("Download has failed");
                goto Leave;
            }
            sXMLResult = Encoding.UTF8.GetString(rawdata);
            if (sXMLResult.Length == 0)
            {
                Logger.Log("Server returned empty string");
                goto Leave;
            }

            Logger.Log("Received XML: " + sXMLResult);

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(sXMLResult);

            XmlNode topnode = doc.FirstChild;
            if (topnode == null || topnode.Name != "SearchResults")
            {
                Logger.Log("Bad XML!");
                goto Leave;
            }
            XmlAttribute attrib = topnode.Attributes["ERROR"];
            if (attrib != null && HttpUtility.HtmlDecode(attrib.Value) == "TO_MANY_ENTRIES")
            {
                string sMsg = UtilitiesResString.ResString("SEARCH_TO_MANY_ENTRIES_WARN");
                MessageBox.Show(sMsg, UtilitiesResString.ResString("VALRARIA"));
                bSearchSuccessful = true;
            }
            else
            {
                XmlNodeList childnodes = topnode.ChildNodes;
                for (i = 0; i < childnodes.Count; i++)
                {
                    XmlNode child = childnodes[i];
                    if (child.Name == "SearchResult")
                    {
                        ValrariaCSCase item = new ValrariaCSCase();
                        attrib = child.Attributes["S.Key"];
                        if (attrib != null)
                        {
                            item.Key = HttpUtility.HtmlDecode(attrib.Value);
                        }

                        if (!String.IsNullOrEmpty(item.Key))
                        {
                            attrib = child.Attributes["S.CaseNumber"];
                            if (attrib != null)
                            {
                                item.CaseNumber = HttpUtility.HtmlDecode(attrib.Value);
                            }
                            attrib = child.Attributes["S.ParentName"];
                            if (attrib != null)
                            {
                                item.CompanyName = HttpUtility.HtmlDecode(attrib.Value);
                            }
                            attrib = child.Attributes["S.ContactName"];
                            if (attrib != null)
                            {
                                item.ContactName = HttpUtility.HtmlDecode(attrib.Value);
                            }
                            attrib = child.Attributes["S.StatusName"];
                            if (attrib != null)
                            {
                                item.StatusName = HttpUtility.HtmlDecode(attrib.Value);
                            }
                            attrib = child.Attributes["S.DeadlineDate"];
                            DateTime tempDate;
                            // A deadline that won't parse leaves DeadLine at whatever the case
                            // object starts with.
                            if (attrib != null && DateTime.TryParse(HttpUtility.HtmlDecode(attrib.Value), out tempDate))
                            {
                                item.DeadLine = tempDate;
                            }
                            attrib = child.Attributes["S.Subject"];
                            if (attrib != null)
                            {
                                item.Subject = HttpUtility.HtmlDecode(attrib.Value);
                            }

                            Cases.Add(item);
                        }
                    }

                    else if (child.Name == "SearchResultbyCol")
                    {
                        ValrariaCSCase item = new ValrariaCSCase();
                        attrib = child.Attributes["S.Key"];
                        if (attrib != null)
                        {
                            item.Key = HttpUtility.HtmlDecode(attrib.Value);
                        }

                        if (!String.IsNullOrEmpty(item.Key))
                        {
                            attrib = child.Attributes["S.CaseNumber"];
                            if (attrib != null)
                            {
                                item.CaseNumber = HttpUtility.HtmlDecode(attrib.Value);
                            }
                            attrib = child.Attributes["S.ParentName"];
                            if (attrib != null)
                            {
                                item.CompanyName = HttpUtility.HtmlDecode(attrib.Value);
                            }
                            attrib = child.Attributes["S.ContactName"];
                            if (attrib != null)
                            {
                                item.ContactName = HttpUtility.HtmlDecode(attrib.Value);
                            }
                            attrib = child.Attributes["S.StatusName"];
                            if (attrib != null)
                            {
                                item.StatusName = HttpUtility.HtmlDecode(attrib.Value);
                            }
                            attrib = child.Attributes["S.DeadlineDate"];
                            DateTime tempDate;
                            if (attrib != null && DateTime.TryParse(HttpUtility.HtmlDecode(attrib.Value), out tempDate))
                            {
                                item.DeadLine = tempDate;
                            }
                            attrib = child.Attributes["S.Subject"];
                            if (attrib != null)
                            {
                                item.Subject = HttpUtility.HtmlDecode(attrib.Value);
                            }


                            // The first child must exist. Column1 goes to DisplayFirstColValue,
                            // and the other Column attributes go to Rows, each cut to its first
                            // line.
                            for (int index = 0; index < child.FirstChild.Attributes.Count; index++)
                            {
                                XmlNode node = child.FirstChild.Attributes[index];
                                if (node.Name.Contains("Column"))
                                {
                                    if (node.Name == "Column1")
                                    {
                                        string[] strs = node.Value.Split("\r\n".ToCharArray());
                                        string vals = "";
                                        if (strs.Length > 0)
                                        {
                                            vals = strs[0];
                                        }
                                        item.DisplayFirstColValue = HttpUtility.HtmlDecode(vals);
                                    }
                                    else
                                    {
                                        string[] strs = node.Value.Split("\r\n".ToCharArray());
                                        string vals = "";
                                        if (strs.Length > 0)
                                        {
                                            vals = strs[0];
                                        }
                                        item.Rows.Add(HttpUtility.HtmlDecode(vals));
                                    }
                                }
                            }

                            Cases.Add(item);
                        }
                    }
                    //Owners
                    else if (child.Name == "Owners")
                    {
                        XmlNodeList owners = child.ChildNodes;
                        for (int index = 0; index < owners.Count; index++)
                        {
                            XmlNode node = owners[index];
                            if (node.Name == "Owner")
                            {
                                String id = node.Attributes["Name"].Value;
                                String name = node.Attributes["Value"].Value;
                                String v_default = node.Attributes["Default"].Value;
                                ValrariaDocOwner owner = new ValrariaDocOwner(id, name, v_default);
                                Owners.Add(owner);
                            }
                        }
                    }

                    //readaccess
                    else if (child.Name == "ReadAccessLists")
                    {
                        XmlNodeList readAccessNode = child.ChildNodes;
                        for (int index = 0; index < readAccessNode.Count; index++)
                        {
                            XmlNode node = readAccessNode[index];
                            if (node.Name == "ReadAccess")
                            {
                                String id = node.Attributes["Name"].Value;
                                String name = node.Attributes["Value"].Value;
                                String v_default = node.Attributes["Default"].Value;
                                ValrariaDocReadAccess readaccess = new ValrariaDocReadAccess(id, name, v_default);
                                ReadAccess.Add(readaccess);
                            }
                        }
                    }
                    else if (child.Name == "Categories")
                    {
                        XmlNodeList catgs = child.ChildNodes;
                        for (int index = 0; index < catgs.Count; index++)
                        {
                            XmlNode node = catgs[index];
                            if (node.Name == "Category")
                            {
                                String id = node.Attributes["Name"].Value;
                                String name = node.Attributes["Value"].Value;
                                String v_default = node.Attributes["Default"].Value;
                                ValrariaDocCategory category = new ValrariaDocCategory(id, name, v_default);
                                Categories.Add(category);
                            }
                        }
                    }
                }
                bSearchSuccessful = true;
            }

        Leave:
            Logger.Leave("SearchClientCases");
            return bSearchSuccessful;
        }

        /// <summary>
        /// Reads the server's interface version and download address from a GETVERSION reply. No
        /// token is sent. Returns true only when both version numbers end up non-negative.
        /// </summary>
        public bool GetInterfaceVersion(out Int32 nVersionMagor, out Int32 nVersionMinor, out string URL_Outllok_download)
        {
            // -1 marks "not reported". It survives only when an attribute is missing.
            nVersionMagor = nVersionMinor = -1;
            URL_Outllok_download = "";

            String sXmlResult = "";
            Logger.Enter("GetInterfaceVersion");
            bool bValid = false;

            String sURL = GetServerURLSearch();
            if (sURL.Length == 0)
            {
                Logger.Log("No URL");
                goto Leave;
            }

            Logger.Log("Base URL = " + sURL);
            sURL = sURL + "?request=GETVERSION";
            Logger.Log("URL + params = " + sURL);

            byte[] rawdata = null;
            if (!Download(sURL, null, ref rawdata))
            {
                Logger.Log("Download has failed");
                goto Leave;
            }
            sXmlResult = Encoding.UTF8.GetString(rawdata);
            if (sXmlResult.Length == 0)
            {
                Logger.Log("Server returned empty string");
                goto Leave;
            }

            Logger.Log("Server returned XML: " + sXmlResult);

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(sXmlResult);

            XmlNode topnode = doc.FirstChild;
            if (topnode == null || topnode.Name != "SearchResults")
            {
                Logger.Log("Bad XML: \r\n" + sXmlResult);
                goto Leave;
            }

            XmlAttribute attrib = topnode.Attributes["VersionMajor"];
            if (attrib != null)
            {
                // TryParse writes 0 on failure, so a non-numeric VersionMajor becomes 0, not -1,
                // and still counts as valid.
                Int32.TryParse(attrib.Value, out nVersionMagor);
            }

            attrib = topnode.Attributes["VersionMinor"];
            if (attrib != null)
            {
                Int32.TryParse(attrib.Value, out nVersionMinor);
            }

            attrib = topnode.Attributes["UrlOutlook"];
            if (attrib != null)
            {
                // The download address is URL-decoded. ValidateInterfaceVersion opens it only if
                // it is an http or https URL.
                URL_Outllok_download = System.Web.HttpUtility.UrlDecode(attrib.Value);
            }

            bValid = (nVersionMagor >= 0) && (nVersionMinor >= 0);

        Leave:
            Logger.Leave("GetInterfaceVersion");
            return bValid;
        }

        /// <summary>
        /// Compares the server's interface version with major 4 and minor 0. For example, 3.9
        /// returns false, 5.0 offers a download and returns false, 4.2 warns once per session and
        /// returns true, and 4.0 returns true silently.
        /// </summary>
        public bool ValidateInterfaceVersion()
        {
            Int32 nVersionMajor, nVersionMinor;
            string sURL = "";
            if (!GetInterfaceVersion(out nVersionMajor, out nVersionMinor, out sURL))
            {
                // When the version can't be read, the add-in carries on as if it matched.
                return true;
            }

            if (nVersionMajor < 4)
            {
                string sMsg = UtilitiesResString.ResString("INTERFACE_SERVER_OLDER");
                MessageBox.Show(sMsg, UtilitiesResString.ResString("VALRARIA"));
                return false;
            }

            if (nVersionMajor > 4)
            {
                string sMsg = UtilitiesResString.ResString("INTERFACE_SERVER_NEWER");
                OutlookVersionDownloadDlg versionDownload = new OutlookVersionDownloadDlg(sMsg, sURL);
                DialogResult result = versionDownload.ShowDialog();
                if (result == DialogResult.OK)
                {
                    // Only absolute http or https addresses are started, so a file path or other
                    // scheme from the server or the dialog is logged rather than opened.
                    if (IsWebUrl(versionDownload.URL_Outlook_Download))
                    {
                        try
                        {
                            System.Diagnostics.Process.Start(versionDownload.URL_Outlook_Download);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    else
                    {
                        Logger.Log("Download URL is not an http or https address");
                    }
                }
                return false;
            }
            if (nVersionMinor != 0)
            {   // Add-in is out-dated
                if (!Options.m_SuppressVersionMismatchWarning)
                {
                    // The flag is set before the dialog shows, so the warning appears at most once
                    // while it stays set, whatever the user chooses.
                    Options.m_SuppressVersionMismatchWarning = true;
                    string sMsg = UtilitiesResString.ResString("INTERFACE_SERVER_CHANGED");
                    OutlookVersionDownloadDlg versionDownload = new OutlookVersionDownloadDlg(sMsg, sURL);
                    DialogResult result = versionDownload.ShowDialog();
                    if (result == DialogResult.OK)
                    {
                        if (IsWebUrl(versionDownload.URL_Outlook_Download))
                        {
                            try
                            {
                                System.Diagnostics.Process.Start(versionDownload.URL_Outlook_Download);
                            }
                            catch (Exception)
                            {
                            }
                        }
                        else
                        {
                            Logger.Log("Download URL is not an http or https address");
                        }
                    }
                }
            }
            return true;
        }

        private static bool IsWebUrl(string sURL)
        {
            Uri uri;
            return !string.IsNullOrEmpty(sURL)
                && Uri.TryCreate(sURL, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        /// <summary>
        /// Adds server-defined string overrides to CustomizedStrings, keyed by ID. Existing keys
        /// aren't replaced. Nothing is added when there is no base URL or the download fails.
        /// </summary>
        public void GetStringCustomization(ref Dictionary<String, String> CustomizedStrings)
        {
            Logger.Enter("GetStringCustomization");

            String sResult = "";
            string sURL = GetServerURLSearch();
            if (sURL.Length > 0)
            {
                sURL = sURL + "?request=OUTLOOKSTRINGCUSTOMIZATION&token=" + Token();
                byte[] rawdata = null;
                if (!Download(sURL, null, ref rawdata))
                {
                    Logger.Log("Download has failed");
                    goto Leave;
                }

                // The reply is read as ASCII, so any byte above 127 becomes '?'. Other characters
                // have to arrive as character references.
                sResult = Encoding.ASCII.GetString(rawdata);

                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(sResult);

                XmlNode topnode = doc.FirstChild;
                if (topnode == null || topnode.Name != "CustomStrings")
                {
                    Logger.Log("Bad XML:\r\n" + sResult);
                    goto Leave;
                }
                XmlNodeList childnodes = topnode.ChildNodes;
                foreach (XmlNode child in childnodes)
                {
                    if (child != null || child.Name == "String")
                    {
                        string id = child.Attributes["ID"].Value;
                        string value = child.Attributes["Value"].Value;
                        // The XML parser has already resolved character references in the
                        // attribute. DecodeXmlPropertyValue then turns any remaining literal
                        // &#xHHHH; sequences into characters, and HtmlDecode runs last.
                        value = DecodeXmlPropertyValue(value);

                        // The first value for an ID wins, whether it was already in the dictionary
                        // or appeared earlier in this reply.
                        if (id != null && value != null && !CustomizedStrings.ContainsKey(id))
                        {
                            CustomizedStrings.Add(id,HttpUtility.HtmlDecode(value));
                        }
                    }
                }
            }
        Leave:
            Logger.Leave("GetStringCustomization");
        }

        /// <summary>
        /// Returns the stored flag, "false" when the key or value is missing. The flag is "true"
        /// once a download succeeded after a server 401 retry.
        /// </summary>
        public static string GetWIA()
        {
            Logger.Enter("GetWIA()");

            RegistryKey RK0 = Registry.CurrentUser;
            RegistryKey RK1 = RK0.OpenSubKey(m_sResKeyName);
            if (RK1 == null)
            {
                Logger.Log("Cannot open add-in registry entry");
            }

            Logger.Leave("GetWIA()");

            if (RK1 == null)
            {
                return "false";
            }
            return RK1.GetValue(m_sRegWIA, "false") as string;
        }

        /// <summary>
        /// Keeps ASCII letters and digits and turns every other char into &amp;#x followed by four
        /// uppercase hex digits and ';'. For example, "a b" becomes "a&amp;#x0020;b", and 'é'
        /// becomes "&amp;#x00E9;". Each char fits in four digits, matching the fixed width
        /// DecodeXmlPropertyValue expects.
        /// </summary>
        public static string EncodeXmlPropertyValue(string s)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in s.ToCharArray())
                if ((c >= 'a' && c <= 'z') ||
                    (c >= 'A' && c <= 'Z') ||
                    (c >= '0' && c <= '9'))
                {
                    sb.Append(c);
                }
                else
                {
                    sb.Append("&#x");
                    sb.AppendFormat("{0,0:X4}", (int)c);
                    sb.Append(";");
                }
            return sb.ToString();
        }
        /// <summary>
        /// Reverses EncodeXmlPropertyValue: each valid eight-character &amp;#xHHHH; becomes its
        /// char, and everything else is copied. For example, "x&amp;#x0041;y" gives "xAy". Forms
        /// such as "&amp;amp;" pass through untouched.
        /// </summary>
        public static string DecodeXmlPropertyValue(string s)
        {
            StringBuilder sb = new StringBuilder();
            int i = 0;
            while (i < s.Length)
            {
                char c = s[i];
                // A reference is tried only when eight characters remain from '&'. A shorter tail
                // is copied as it is.
                if (c == '&' && (i + 7) < s.Length)
                {
                    int res = GetTagNumber(s.Substring(i, 8));
                    if (res >= 0)
                    {
                        sb.Append((char)res);
                        i = i + 8;
                    }
                    else
                    {
                        // On an invalid tag, only the '&' is copied and scanning continues with
                        // the next character, so no text is lost.
                        sb.Append(c);
                        i++;
                    }
                }
                else
                {
                    sb.Append(c);
                    i++;
                }
            }
            return sb.ToString();
        }
        /// <summary>
        /// Returns the code of an exact "&amp;#xHHHH;" tag, or -1 for any other shape or non-hex
        /// digits. "&amp;#x0041;" gives 65.
        /// </summary>
        static int GetTagNumber(string tag)
        {
            // tag is &#x????;
            if (tag.Length != 8 || tag[0] != '&' || tag[1] != '#' || tag[2] != 'x' || tag[7] != ';') return -1;
            int result = -1;
            try
            {
                result = System.Convert.ToInt32(tag.Substring(3, 4), 16);
            }
            catch
            {
                // do nothing
            }
            return result;
        }
        /// <summary>
        /// Yields consecutive slices of at most nSize items, lazily. For example, 65 items with a
        /// size of 30 give slices of 30, 30 and 5, and an empty list yields nothing. GetRange
        /// returns a view over the source, not a copy, so the source shouldn't change while the
        /// slices are in use.
        /// </summary>
        public static IEnumerable<ArrayList> SplitList(ArrayList locations, int nSize)
        {
            for (int i = 0; i < locations.Count; i += nSize)
            {
                yield return locations.GetRange(i, Math.Min(nSize, locations.Count - i));
            }
        }
    }
}
