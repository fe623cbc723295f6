using System.Web;

namespace Valraria.Web
{
    public static class Utilities
    {
        /// <summary>The browser name and version logged with a user's sign-in and sign-out.</summary>
        public static string BrowserName(HttpRequest request)
        {
            HttpBrowserCapabilities browser = request == null ? null : request.Browser;
            if (browser == null)
                return request != null && request.UserAgent != null ? request.UserAgent : "";
            return browser.Browser + " " + browser.Version;
        }
    }
}
