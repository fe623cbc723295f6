/*
 * Checks logins against password hashes and failure counts held in the token database, then issues
 * tokens from a TokenManager. Login calls CheckDatabase, CheckLockout and VerifyPassword in that
 * order, so an unreachable database or a lockout stops it before the password is looked at. A
 * wrong password then counts a failure and throws; a right one clears the failures and asks for a
 * token. LoginAuth takes the same path without a password, through a Windows account mapped to a
 * user. Password, failure and Windows-mapping rows are written by an UPDATE, followed by an INSERT
 * when no row changed.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Security.Cryptography;
using MaConfigLib;

namespace Valraria.Authentication
{
    /// <summary>
    /// Logins to the address books on SQL Server. Passwords are kept as salted hashes (PBKDF2) in the token database
    /// (table ValrariaLogins); a login checks that the address-book database answers, that the user is not locked
    /// out, and the password, then issues a token from the given TokenManager.
    /// </summary>
    public static class LoginManagerSQL
    {
        /// <summary>
        /// Iteration count of the PBKDF2 hash. It is not stored with each password, so Hash always
        /// recomputes with this value, and changing it makes every stored hash stop matching until
        /// passwords are set again.
        /// </summary>
        private const int HASH_ITERATIONS = 10000;

        /// <summary>Logs in with user id and password; gives the token, or throws LoginException when the password is wrong.</summary>
        public static string Login(TokenManager tokenManager, string database, string userId, string password,
                                   string applicationToken, string vendorToken, LoginManager.AppType appType)
        {
            // CheckDatabase comes first. It throws DBNotAvailableException for an unknown or
            // unreachable address book, and its result supplies info.Server for the token.
            DatabaseInfo info = CheckDatabase(database);
            // A locked-out user is refused here before the password is checked, so further
            // attempts neither test the password nor raise the failure count.
            CheckLockout(tokenManager, database, userId);
            // An unknown user id also fails here, since VerifyPassword gives false when no login
            // row exists; that attempt is counted like a wrong password.
            if (!VerifyPassword(tokenManager, database, userId, password))
            {
                RecordFailure(tokenManager, database, userId);
                throw new LoginException("Wrong user id or password for " + database);
            }
            // The failure row is cleared through a TokenManager that LoginManager builds with
            // windowsAuthentication false, not through tokenManager.
            LoginManager.DeleteFailureAttemptUserInfo(false, database, userId);
            return tokenManager.GetToken(userId, database, info.Server, AppId(applicationToken, appType), vendorToken, false);
        }

        /// <summary>
        /// Logs in as the Windows account that runs this process, through the user it is mapped to
        /// (LoginAuthNtUSerSetup); gives the token, or null when the account is mapped to no enabled user.
        /// </summary>
        public static string LoginAuth(TokenManager tokenManager, string database, string applicationToken, string vendorToken,
                                       LoginManager.AppType appType)
        {
            DatabaseInfo info = CheckDatabase(database);
            // The Windows identity is the account running this process, in the form domain\name;
            // nothing the caller passes changes it.
            string ntUser = Environment.UserDomainName + "\\" + Environment.UserName;
            // Only mappings with Enabled = 1 match; LoginAuthNtUSerSetup stores either 1 or 0.
            foreach (object[] row in tokenManager.Query(
                "SELECT UserId FROM ValrariaNtUsers WHERE DatabaseName = @Db AND NtUser = @Nt AND Enabled = 1",
                "@Db", database, "@Nt", ntUser))
            {
                string userId = (string)row[0];
                // The lockout is still honoured here, but nothing on this path adds to the failure
                // count.
                CheckLockout(tokenManager, database, userId);
                // The first matching row returns at once. LoginAuthNtUSerSetup updates an existing
                // row for the same database and account before it inserts, so there is normally
                // only one.
                return tokenManager.GetToken(userId, database, info.Server, AppId(applicationToken, appType), vendorToken, true);
            }
            // No enabled mapping gives null rather than an exception; LoginManagerCOM.LoginAuth
            // turns that into false.
            return null;
        }

        private static string AppId(string applicationToken, LoginManager.AppType appType)
        {
            // Example: an empty applicationToken with AppType.COM gives "COM", while "abc" gives
            // "abc" whatever the appType.
            return string.IsNullOrEmpty(applicationToken) ? appType.ToString() : applicationToken;
        }

        /// <summary>The address book must be configured and its database must accept the system login.</summary>
        private static DatabaseInfo CheckDatabase(string database)
        {
            // Accepts a configuration section or a database name, so info.DatabaseId may differ
            // from database. The tables are still keyed by database as passed, so one address book
            // named both ways has two separate sets of rows.
            DatabaseInfo info = LoginManager.GetDatabaseByDatabaseId(database, false);
            if (info == null)
            {
                throw new DBNotAvailableException("No address book " + database + " in the configuration");
            }
            var builder = new SqlConnectionStringBuilder { DataSource = info.Server, InitialCatalog = info.Database };
            if (info.WindowsAuthentication)
            {
                builder.IntegratedSecurity = true;
            }
            else
            {
                // SQL logins use the system credentials from the configuration store:
                // GetSystemCredentials fills password through ref and returns the user id.
                string password = "";
                builder.UserID = ((IMaConfig)new MaConfigClass()).GetSystemCredentials(ref password);
                builder.Password = password;
            }
            try
            {
                // The connection is opened and disposed at once. It only proves that the address
                // book's own database accepts the login, and nothing later reuses it.
                using (SqlConnection connection = new SqlConnection(builder.ConnectionString))
                {
                    connection.Open();
                }
            }
            catch (Exception e)
            {
                // Any failure to open the connection becomes a DBNotAvailableException, with the
                // original kept as its inner exception.
                throw new DBNotAvailableException("The database of " + database + " is not available", e);
            }
            return info;
        }

        private static void CheckLockout(TokenManager tokenManager, string database, string userId)
        {
            // Both limits are read per address book, falling back to 5 failures and 30 minutes
            // when a setting is missing or not a number.
            int maxFailures = LoginManager.GetSetting(database, "Max Failure Attempts", LoginManager.DefaultFailureCount);
            int minutes = LoginManager.GetSetting(database, "Failure Lockout Duration", LoginManager.DefaultFailureExpireMinutes);
            foreach (object[] row in tokenManager.Query(
                "SELECT NumFailures, LastFailure FROM ValrariaLoginFailures WHERE DatabaseName = @Db AND UserId = @User",
                "@Db", database, "@User", userId))
            {
                // Example with 5 and 30: NumFailures 5 and LastFailure 10:00 UTC lock the user
                // until 10:30, so at 10:29 this throws and at 10:31 it passes. LastFailure is
                // compared with UtcNow, matching the UTC times that RecordFailure writes.
                if ((int)row[0] >= maxFailures && ((DateTime)row[1]).AddMinutes(minutes) > DateTime.UtcNow)
                {
                    throw new LockedOutException("User " + userId + " is locked out of " + database);
                }
            }
        }

        /// <summary>Counts a failed login; failures older than the lockout duration are forgotten.</summary>
        private static void RecordFailure(TokenManager tokenManager, string database, string userId)
        {
            // Reads the same duration setting as CheckLockout, so counting and locking use one
            // window.
            int minutes = LoginManager.GetSetting(database, "Failure Lockout Duration", LoginManager.DefaultFailureExpireMinutes);
            DateTime now = DateTime.UtcNow;
            // Worked example with a 30-minute window: failures at 10:00 and 10:10 give counts 1
            // and 2. A failure at 10:50 sees LastFailure 10:10, which is before @Since 10:20, so
            // the count restarts at 1. The window runs from the last failure, so failures less
            // than 30 minutes apart keep adding up.
            if (tokenManager.Execute(
                    "UPDATE ValrariaLoginFailures SET NumFailures = CASE WHEN LastFailure < @Since THEN 1 ELSE NumFailures + 1 END, " +
                    "LastFailure = @Now WHERE DatabaseName = @Db AND UserId = @User",
                    "@Since", now.AddMinutes(-minutes), "@Now", now, "@Db", database, "@User", userId) == 0)
            {
                // Execute returning 0 means no row exists for this user yet, so the first failure
                // inserts a count of 1.
                tokenManager.Execute("INSERT INTO ValrariaLoginFailures (DatabaseName, UserId, NumFailures, LastFailure) VALUES (@Db, @User, 1, @Now)",
                                     "@Db", database, "@User", userId, "@Now", now);
            }
        }

        private static string Hash(string password, string salt)
        {
            // A null password hashes as an empty one, and salt must be valid Base64 or
            // FromBase64String throws. Changing the derivation, like changing HASH_ITERATIONS,
            // stops every stored hash from matching.
            using (var kdf = new Rfc2898DeriveBytes(password ?? "", Convert.FromBase64String(salt), HASH_ITERATIONS))
            {
                // 32 bytes give a 44-character Base64 string, which is the form stored in
                // PasswordHash.
                return Convert.ToBase64String(kdf.GetBytes(32));
            }
        }

        private static bool VerifyPassword(TokenManager tokenManager, string database, string userId, string password)
        {
            foreach (object[] row in tokenManager.Query(
                "SELECT PasswordHash, Salt FROM ValrariaLogins WHERE DatabaseName = @Db AND UserId = @User",
                "@Db", database, "@User", userId))
            {
                // Only the first row is checked, and it returns at once; the test is an ordinal
                // string equality of the two Base64 hashes.
                return (string)row[0] == Hash(password, (string)row[1]);
            }
            return false;
        }

        private static bool SetPassword(TokenManager tokenManager, string database, string userId, string password)
        {
            // A fresh 16-byte salt comes from the cryptographic generator on every call, so
            // setting the same password twice stores different hashes.
            byte[] saltBytes = new byte[16];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(saltBytes);
            }
            string salt = Convert.ToBase64String(saltBytes);
            string hash = Hash(password, salt);
            // Update first; 0 rows changed means the user has no login yet, so one is inserted.
            if (tokenManager.Execute("UPDATE ValrariaLogins SET PasswordHash = @Hash, Salt = @Salt WHERE DatabaseName = @Db AND UserId = @User",
                                     "@Hash", hash, "@Salt", salt, "@Db", database, "@User", userId) == 0)
            {
                tokenManager.Execute("INSERT INTO ValrariaLogins (DatabaseName, UserId, PasswordHash, Salt) VALUES (@Db, @User, @Hash, @Salt)",
                                     "@Db", database, "@User", userId, "@Hash", hash, "@Salt", salt);
            }
            // Returns true on every path that does not throw.
            return true;
        }

        /// <summary>The user changes the password: the old one must match.</summary>
        public static bool ChangePassword(TokenManager tokenManager, string database, string userId, string oldPassword,
                                          string newPassword, bool windowsAuthentication)
        {
            // && short-circuits, so the new password is stored only when the old one verifies, and
            // the result is false otherwise.
            return VerifyPassword(tokenManager, database, userId, oldPassword) && SetPassword(tokenManager, database, userId, newPassword);
        }

        /// <summary>An administrator sets the password of a user (creating its login); nothing is stored unless save2DB.</summary>
        public static bool ChangePasswordAsAdmin(TokenManager tokenManager, string database, string dbServer, string userId,
                                                 string newPassword, bool save2DB, bool windowsAuthentication)
        {
            // With save2DB false this returns true and stores nothing; otherwise it is
            // SetPassword, which asks for no old password.
            return !save2DB || SetPassword(tokenManager, database, userId, newPassword);
        }

        /// <summary>Whether the password meets the address book's complexity settings.</summary>
        public static bool ValidatePassword(TokenManager tokenManager, string database, string password)
        {
            int minLength, minCharacterSets;
            GetPasswordComplexityMessageCriteria(tokenManager, database, out minLength, out minCharacterSets);
            return PasswordValidation.IsValid(password, minLength, minCharacterSets);
        }

        /// <summary>The address book's minimum password length and minimum number of character sets.</summary>
        public static void GetPasswordComplexityMessageCriteria(TokenManager tokenManager, string database,
                                                                out int pswdComplexity, out int complexityMethod)
        {
            // pswdComplexity receives the minimum length and complexityMethod the minimum number
            // of character sets. Each falls back to a PasswordValidation default when its setting
            // is missing or not a number.
            pswdComplexity = LoginManager.GetSetting(database, "Password Min Length", PasswordValidation.DefaultPasswordMinLength);
            complexityMethod = LoginManager.GetSetting(database, "Password Min Character Sets", PasswordValidation.DefaultPasswordMinCharacterSets);
        }

        /// <summary>Removes the login of a deleted user: password, failed logins, Windows accounts and tokens.</summary>
        public static void DeprovisionUser(TokenManager tokenManager, string database, string dbServer, string userId, bool windowsAuthentication)
        {
            // Four deletes run as separate statements with no transaction around them, so a
            // failure partway leaves the earlier tables already cleared. The table name is
            // concatenated from this fixed list; only database and userId go in as parameters.
            foreach (string table in new[] { "ValrariaLogins", "ValrariaLoginFailures", "ValrariaNtUsers", "ValrariaTokens" })
            {
                tokenManager.Execute("DELETE FROM " + table + " WHERE DatabaseName = @Db AND UserId = @User", "@Db", database, "@User", userId);
            }
        }

        public static List<NtUserInfo> GetAllNtuserList(string database, bool windowsAuthentication, string userId)
        {
            var result = new List<NtUserInfo>();
            foreach (object[] row in TokenManager.ConstructTokenManager(windowsAuthentication).Query(
                "SELECT NtUser, Enabled FROM ValrariaNtUsers WHERE DatabaseName = @Db AND UserId = @User",
                "@Db", database, "@User", userId))
            {
                // Enabled is read as an int, the 1 or 0 that LoginAuthNtUSerSetup stores.
                result.Add(new NtUserInfo((string)row[0], (int)row[1]));
            }
            return result;
        }

        /// <summary>Maps a Windows account to the user (or changes whether it is enabled).</summary>
        public static bool LoginAuthNtUSerSetup(string database, bool windowsAuthentication, string userId, string ntUser, bool enabled)
        {
            TokenManager tokenManager = TokenManager.ConstructTokenManager(windowsAuthentication);
            // The update matches on database and Windows account, not on userId. An account
            // already mapped to another user is therefore moved to this one, and a Windows account
            // keeps one row per database.
            if (tokenManager.Execute("UPDATE ValrariaNtUsers SET UserId = @User, Enabled = @Enabled WHERE DatabaseName = @Db AND NtUser = @Nt",
                                     "@User", userId, "@Enabled", enabled ? 1 : 0, "@Db", database, "@Nt", ntUser) == 0)
            {
                tokenManager.Execute("INSERT INTO ValrariaNtUsers (DatabaseName, UserId, NtUser, Enabled) VALUES (@Db, @User, @Nt, @Enabled)",
                                     "@Db", database, "@User", userId, "@Nt", ntUser, "@Enabled", enabled ? 1 : 0);
            }
            return true;
        }

        /// <summary>Removes Windows accounts from the user; true when any was removed.</summary>
        public static bool LoginAuthNtUSerRemove(string database, bool windowsAuthentication, string userId, List<string> ntUsers)
        {
            TokenManager tokenManager = TokenManager.ConstructTokenManager(windowsAuthentication);
            int removed = 0;
            // A null ntUsers throws at the foreach; an empty list removes nothing and gives false.
            foreach (string ntUser in ntUsers)
            {
                removed += tokenManager.Execute("DELETE FROM ValrariaNtUsers WHERE DatabaseName = @Db AND UserId = @User AND NtUser = @Nt",
                                                "@Db", database, "@User", userId, "@Nt", ntUser);
            }
            // removed sums the row counts that Execute reports, so accounts not mapped to this
            // user add nothing.
            return removed > 0;
        }

        /// <summary>The identity providers that the address book offers at login.</summary>
        public static IdPList GetIdps(string database)
        {
            DatabaseInfo info = LoginManager.GetDatabaseByDatabaseId(database, false);
            var result = new IdPList();
            // For an unknown address book, info is null and the token database is reached with
            // windowsAuthentication false; the query still runs for database as given.
            foreach (object[] row in TokenManager.ConstructTokenManager(info != null && info.WindowsAuthentication).Query(
                "SELECT Id, Name, Status, LoginUrl FROM ValrariaIdentityProviders WHERE DatabaseName = @Db", "@Db", database))
            {
                // LoginUrl goes into the Login property, and Status is read as an int.
                result.Add(new IdPInfo { Id = (string)row[0], Name = (string)row[1], Status = (int)row[2], Login = (string)row[3] });
            }
            return result;
        }
    }
}
