using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Web;

namespace Valraria.Web
{
    /// <summary>
    /// Cookie settings of the portal sites and their guard against session fixation: at sign-in a fresh random value
    /// is put both in the session and in a cookie of the application's name; on later requests a session whose cookie
    /// does not match is abandoned, so a session id planted before sign-in can't be used afterwards.
    /// </summary>
    public static class CookieScope
    {
        private const string SessionKeyPrefix = "__SessionFixation_";

        /// <summary>Makes the response cookie <paramref name="cookieName"/> HTTP-only, scoped to the application's
        /// path, and secure when the request came over HTTPS.</summary>
        public static void SetCookieDomainSecurity(HttpContext context, string cookieName)
        {
            if (context == null || string.IsNullOrEmpty(cookieName))
                return;
            HttpCookie cookie = context.Response.Cookies[cookieName];
            cookie.HttpOnly = true;
            cookie.Secure = context.Request.IsSecureConnection;
            string path = context.Request.ApplicationPath;
            cookie.Path = string.IsNullOrEmpty(path) ? "/" : path;
        }

        /// <summary>Called right after a sign-in: binds the session to a new random value held in a cookie.</summary>
        public static void PreventSessionFixation_New(string cookieName)
        {
            HttpContext context = HttpContext.Current;
            if (context == null || context.Session == null)
                return;
            byte[] bytes = new byte[32];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                rng.GetBytes(bytes);
            string value = Convert.ToBase64String(bytes);
            context.Session[SessionKeyPrefix + cookieName] = value;
            context.Response.Cookies.Add(new HttpCookie(cookieName, value));
            SetCookieDomainSecurity(context, cookieName);
        }

        /// <summary>Checks, on every request but those to the entry pages named in <paramref name="entryPages"/>
        /// (lower-case file names), that a signed-in session comes with its cookie; if not, the session is abandoned.</summary>
        public static void PreventSessionFixation_Check(string cookieName, List<string> entryPages)
        {
            HttpContext context = HttpContext.Current;
            if (context == null || context.Session == null)
                return;
            string page = Path.GetFileName(context.Request.Path ?? "").ToLowerInvariant();
            if (entryPages != null && entryPages.Contains(page))
                return;
            string expected = context.Session[SessionKeyPrefix + cookieName] as string;
            if (expected == null)
                return;
            HttpCookie cookie = context.Request.Cookies[cookieName];
            if (cookie == null || cookie.Value != expected)
            {
                context.Session.Clear();
                context.Session.Abandon();
            }
        }
    }
}
