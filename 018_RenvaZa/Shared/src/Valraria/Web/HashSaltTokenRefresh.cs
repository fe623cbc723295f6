using System;

namespace Valraria.Web
{
    /// <summary>
    /// What a sign-in token was made from, kept in the session ("HashSaltTokenRefresh") so that a page can ask the
    /// token manager for a new token when the old one is no longer valid. Fields, as the callers pass them as out
    /// arguments.
    /// </summary>
    [Serializable]
    public class HashSaltTokenRefresh
    {
        public string UserId;
        public string Database;
        public string Server;
        public string AppId;
        public string VendorId;
    }
}
