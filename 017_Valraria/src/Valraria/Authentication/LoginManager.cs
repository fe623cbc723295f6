using System;
using System.Collections.Generic;
using MaConfigLib;

namespace Valraria.Authentication
{
    /// <summary>
    /// The address books of the configuration store, the per-address-book login settings, and the record of failed
    /// logins (kept in the token database, see TokenStore.sql).
    /// </summary>
    public class LoginManager
    {
        /// <summary>The program a token is issued to.</summary>
        public enum AppType
        {
            MIAPI,
            ZetaAccount,
            AppTypeCampaign,
            RenvaZa,
            Wireless,
            COM
        }

        public const int DefaultFailureCount = 5;
        public const int DefaultFailureExpireMinutes = 30;

        /// <summary>
        /// The address book of a workspace id (its configuration section), or of a database name (DB_NAME of one of
        /// the COMMON_WORKSPACES); null when the configuration store knows neither.
        /// </summary>
        public static DatabaseInfo GetDatabaseByDatabaseId(string databaseId, bool isCluster)
        {
            IMaConfig config = new MaConfigClass();
            string name;
            if (config.GetConfigString("", databaseId, "DB_NAME", out name) && !string.IsNullOrEmpty(name))
            {
                return ReadDatabase(config, databaseId, name);
            }
            string workspaces;
            config.GetConfigString("", "Global Settings", "COMMON_WORKSPACES", out workspaces);
            foreach (string id in (workspaces ?? "").Split(','))
            {
                string section = id.Trim().Replace(".", "");
                if (config.GetConfigString("", section, "DB_NAME", out name) && string.Equals(name, databaseId, StringComparison.OrdinalIgnoreCase))
                {
                    return ReadDatabase(config, section, name);
                }
            }
            return null;
        }

        private static DatabaseInfo ReadDatabase(IMaConfig config, string section, string name)
        {
            string server, winAuth;
            config.GetConfigString("", section, "DB_SERVER", out server);
            config.GetConfigString("", section, "USE_NT_AUTHENTICATION", out winAuth);
            return new DatabaseInfo
            {
                DatabaseId = section,
                Database = name,
                Server = server,
                WindowsAuthentication = string.Equals(winAuth, "yes", StringComparison.OrdinalIgnoreCase)
            };
        }

        /// <summary>An integer login setting of an address book, or its default when it is absent or no number.</summary>
        internal static int GetSetting(string addressBook, string key, int defaultValue)
        {
            string value;
            int result;
            IMaConfig config = new MaConfigClass();
            if (config.GetConfigString("", addressBook, key, out value) && int.TryParse(value, out result))
            {
                return result;
            }
            return defaultValue;
        }

        /// <summary>Clears the failed logins of a user, which also ends a lockout.</summary>
        public static void DeleteFailureAttemptUserInfo(bool windowsAuthentication, string database, string userId)
        {
            TokenManager.ConstructTokenManager(windowsAuthentication).Execute(
                "DELETE FROM ValrariaLoginFailures WHERE DatabaseName = @Db AND UserId = @User",
                "@Db", database, "@User", userId);
        }

        public static List<FailureUserInfo> GetAllFailureUserInfoByAB(bool windowsAuthentication, string database)
        {
            var result = new List<FailureUserInfo>();
            foreach (object[] row in TokenManager.ConstructTokenManager(windowsAuthentication).Query(
                "SELECT UserId, NumFailures, LastFailure FROM ValrariaLoginFailures WHERE DatabaseName = @Db",
                "@Db", database))
            {
                result.Add(new FailureUserInfo { UserID = (string)row[0], NumFailures = (int)row[1], DateTimeFailures = (DateTime)row[2] });
            }
            return result;
        }
    }
}
