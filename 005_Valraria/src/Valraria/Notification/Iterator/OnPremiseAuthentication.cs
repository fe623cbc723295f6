/*
 * Builds the API URL from two Global Settings values: the API setting and the web access URL. An
 * absolute API setting is used as is. A relative one is joined to the parent folder of the web
 * access URL. In both cases "data.svc" is appended unless the URL already ends in ".svc". The web
 * access URL, trimmed of a trailing page name or slash, is returned through the ref parameter. The
 * result is empty when the API setting is missing, or when it is relative and there is no http or
 * https web access URL.
 */
using System;

namespace Valraria.Notification.Iterator
{
    /// <summary>
    /// Reads the web API URL and the web access URL from Global Settings
    /// </summary>
    public class OnPremiseAuthentication : IAuthentication
    {
        /// <summary>
        /// These are the setting names looked up in the Global Settings section, not the URLs
        /// themselves.
        /// </summary>
        private const string API_URL = "WEBAPI_URL";
        private const string WEB_URL = "EMPLOYEE_PORTAL_URL";
        private const string MACONFIG_GLOBALSETTINGS = "Global Settings";

        public string GetAPIURL(string databaseName, ref string WebAccessURL)
        {
            string apiURL = "";
            WebAccessURL = "";

            MaConfigLib.IMaConfig maConfig = new MaConfigLib.MaConfigClass();
            string apiSetting;
            maConfig.GetConfigString("", MACONFIG_GLOBALSETTINGS, API_URL, out apiSetting);
            string webSetting;
            maConfig.GetConfigString("", MACONFIG_GLOBALSETTINGS, WEB_URL, out webSetting);

            if (!String.IsNullOrEmpty(apiSetting))
            {
                bool webUrlFound = false;

                if (!String.IsNullOrEmpty(webSetting))
                {
                    if (webSetting.ToLowerInvariant().StartsWith("http://") || webSetting.ToLowerInvariant().StartsWith("https://"))
                    {
                        // strip a trailing page name or a trailing slash from the web access URL
                        int lastSlash = webSetting.LastIndexOf("/");
                        int lastDot = webSetting.LastIndexOf(".");
                        if (lastDot > 0 && lastSlash > 7 && lastDot > lastSlash)
                        {
                            webSetting = webSetting.Substring(0, lastSlash);
                        }
                        else if (webSetting.EndsWith("/"))
                        {
                            webSetting = webSetting.Substring(0, webSetting.Length - 1);
                        }
                        WebAccessURL = webSetting;
                        webUrlFound = true;
                    }
                }

                bool apiIsAbsolute = apiSetting.ToLowerInvariant().StartsWith("http://") || apiSetting.ToLowerInvariant().StartsWith("https://");
                if (apiIsAbsolute)
                {
                    apiURL = apiSetting;
                }
                else if (webUrlFound)
                {
                    // the API URL is relative to the parent of the web access site
                    int parentSlash = webSetting.LastIndexOf("/");
                    if (parentSlash > 7)
                    {
                        webSetting = webSetting.Substring(0, parentSlash);
                    }
                    if (apiSetting.StartsWith("/"))
                    {
                        apiSetting = apiSetting.Substring(1);
                    }
                    apiURL = webSetting + "/" + apiSetting;
                }

                // point at the data service
                if (!String.IsNullOrEmpty(apiURL) && !apiURL.ToLowerInvariant().EndsWith(".svc"))
                {
                    if (!apiURL.EndsWith("/"))
                    {
                        apiURL += "/";
                    }
                    apiURL += "data.svc";
                }
            }

            return apiURL;
        }
    }
}
