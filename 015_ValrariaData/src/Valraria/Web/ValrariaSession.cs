using System;
using System.Web;
using BridaTix;
using Valraria.Authentication;
using Valraria.Data;

namespace Valraria.Web
{
    /// <summary>
    /// What a portal site (018, 019) and the report generator (008) keep of the signed-in user's data connection in
    /// the ASP.NET session: the address-book master and its host, the login string, and the token manager of the
    /// site (kept in the application).
    /// </summary>
    public static class ValrariaSession
    {
        private const string AbMasterKey = "__ValrariaSession_AbMaster";
        private const string MaHostKey = "__ValrariaSession_MaHost";
        private const string LoginStringKey = "loginString";

        private static System.Web.SessionState.HttpSessionState Session
        {
            get { return HttpContext.Current == null ? null : HttpContext.Current.Session; }
        }

        public static AddressBookMaster AbMaster
        {
            get { return Session == null ? null : Session[AbMasterKey] as AddressBookMaster; }
            set { Session[AbMasterKey] = value; }
        }

        public static IMaHost mahost
        {
            get { return Session == null ? null : Session[MaHostKey] as IMaHost; }
            set { Session[MaHostKey] = value; }
        }

        public static string LoginString
        {
            get { return Session == null ? null : Session[LoginStringKey] as string; }
        }

        /// <summary>The token manager of the site for Windows or database sign-in, made once per application.</summary>
        public static TokenManager GetTokenManager(bool windowsAuthentication, HttpApplicationState application)
        {
            string key = "__ValrariaSession_TokenManager_" + (windowsAuthentication ? "nt" : "db");
            application.Lock();
            try
            {
                TokenManager manager = application[key] as TokenManager;
                if (manager == null)
                {
                    manager = TokenManager.ConstructTokenManager(windowsAuthentication);
                    application[key] = manager;
                }
                return manager;
            }
            finally
            {
                application.UnLock();
            }
        }

        /// <summary>
        /// Enters the activation context in which the data host's COM classes were registered side by side, and
        /// returns the cookie that PopActivationContext takes. The data host here is managed code (no side-by-side
        /// registration), so there is no context to enter: the cookie is zero.
        /// </summary>
        public static IntPtr PushActivationContext()
        {
            return IntPtr.Zero;
        }

        public static void PopActivationContext(IntPtr cookie)
        {
        }
    }
}
