using System.Runtime.InteropServices;
using MaConfigLib;

namespace Valraria.Authentication
{
    /// <summary>
    /// The login functions for callers that name an address book by its configuration section (the command-line
    /// tools and COM clients); the token comes back as the login string. The two times are not set here.
    /// </summary>
    [ComVisible(true)]
    public class LoginManagerCOM
    {
        /// <summary>The system login that owns the address-book databases (configuration store).</summary>
        public void GetSystemCredentials(ref string userId, ref string password)
        {
            IMaConfig config = new MaConfigClass();
            userId = config.GetSystemCredentials(ref password);
        }

        public bool ChangePassword(string database, string server, string userId, string password, bool save2DB)
        {
            return LoginManagerSQL.ChangePasswordAsAdmin(TokenManager.ConstructTokenManager(false), database, server, userId, password, save2DB, false);
        }

        public bool Login(string addressBook, string userId, string password, ref ulong validTime, ref ulong graceTime, ref string loginString)
        {
            loginString = LoginManagerSQL.Login(TokenManager.ConstructTokenManager(false), addressBook, userId, password, "", "", LoginManager.AppType.COM);
            return !string.IsNullOrEmpty(loginString);
        }

        public bool LoginAuth(string addressBook, ref ulong validTime, ref ulong graceTime, ref string loginString)
        {
            loginString = LoginManagerSQL.LoginAuth(TokenManager.ConstructTokenManager(true), addressBook, "", "", LoginManager.AppType.COM);
            return !string.IsNullOrEmpty(loginString);
        }
    }
}
