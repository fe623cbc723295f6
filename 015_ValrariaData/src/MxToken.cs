/*
 * Turns authentication tokens into the login strings they stand for, and hands out system
 * connection strings and credentials read from the configuration library, keeping everything in
 * static fields for the life of the process. RemoveCookieWrapper returns any string that does not
 * look like a token as it is. For a token, it tries TryGetCachedToken first and calls LoadToken
 * only on a miss. LoadToken queries the token table over a connection picked by the token's
 * twentieth character and caches the row with an expiry. Connection strings and credentials are
 * built on first request and reused afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using MaConfigLib;
using System.Runtime.InteropServices;

/// <summary>
/// One cached token. value is the login string; expiration is the moment after which
/// TryGetCachedToken drops the entry, as computed in LoadToken.
/// </summary>
internal class TokenCacheEntry
{
    public string value;
    public DateTime expiration;
}

/// <summary>
/// A class that simplifies the passing of necessary authentication details into IMaHost objects.
/// </summary>
public class MxToken
{
    /// <summary>
    /// Each of these statics stays null until its Initialize method fills it, and a null is what
    /// makes that method load again.
    /// </summary>
    private static string ms_sqlTokenConnectionString = null;
    private static string ms_windowsTokenConnectionString = null;
    private static string ms_sqlMaConfigConnectionString = null;
    private static string ms_windowsMaConfigConnectionString = null;
    private static string ms_sqlUserId = null;
    private static string ms_sqlPassword = null;
    /// <summary>
    /// Created lazily by TryGetCachedToken. RemoveCookieWrapper always calls that method before
    /// LoadToken, so LoadToken can lock on this dictionary.
    /// </summary>
    private static Dictionary<string, TokenCacheEntry> ms_tokenCache = null;
    /// <summary>
    /// Counts cache lookups; every thousandth lookup triggers a sweep of expired entries.
    /// </summary>
    private static int ms_tokenCacheAccessCount = 0;

    /// <summary>
    /// Retrieves a set of system connection strings used to log an end user into the main Valraria database.
    /// </summary>
    /// <param name="SqlConnectionString">Connection string with SQL Server authentication configured.</param>
    /// <param name="WindowsConnectionString">Connection string configured with Windows authentication.</param>
    public static void GetTokenConnectionStrings(ref string SqlConnectionString, ref string WindowsConnectionString)
    {
        InitializeConnectionStrings();
        SqlConnectionString = ms_sqlTokenConnectionString;
        WindowsConnectionString = ms_windowsTokenConnectionString;
    }

    /// <summary>
    /// Retrieves a set of system connection strings used to log an end user into the MaConfig database.
    /// </summary>
    /// <param name="SqlConnectionString">Connection string with SQL Server authentication configured.</param>
    /// <param name="WindowsConnectionString">Connection string configured with Windows authentication.</param>
    public static void GetMaConfigConnectionStrings(ref string SqlConnectionString, ref string WindowsConnectionString)
    {
        InitializeMaConfigConnectionStrings();
        SqlConnectionString = ms_sqlMaConfigConnectionString;
        WindowsConnectionString = ms_windowsMaConfigConnectionString;
    }

    /// <summary>
    /// Retrieves the system credential details defined within the MaConfig application.
    /// </summary>
    /// <param name="SqlUserId"></param>
    /// <param name="SqlPassword"></param>
    public static void GetSystemCredentials(ref string SqlUserId, ref string SqlPassword)
    {
        InitializeCredentials();

        SqlUserId = ms_sqlUserId;
        SqlPassword = ms_sqlPassword;
    }

    /// <summary>
    /// The login string that an authentication token stands for. A token (20 or more letters and
    /// digits) is looked up in the cache, else in the token table, and must be found there; any
    /// other string is a login string already and is returned as it is.
    /// </summary>
    public static string RemoveCookieWrapper(string sLoginString)
    {
        // A null string, one shorter than 20 characters, or one holding any character outside 0-9,
        // a-z and A-Z is treated as a login string already and is returned untouched.
        if(null == sLoginString || sLoginString.Length < 20 || !IsAlphanumeric(sLoginString))
        {
            return sLoginString;
        }
        string value = null;
        if(!TryGetCachedToken(sLoginString, ref value))
        {
            LoadToken(sLoginString, ref value);
        }
        // Null here means the token was neither in the cache nor found unexpired in the table.
        if(null == value)
        {
            throw new Valraria.Data.MxLoginException(sLoginString);
        }
        return value;
    }

    internal static string GetSqlConnectionString(string sLoginString)
    {
        // Returns the login string unchanged. SystemSettings sends its login string through here
        // before handing it to the host.
        return sLoginString;
    }

    private static void InitializeConnectionStrings()
    {
        // Both strings are rebuilt whenever either is null, from a single read of the token
        // credentials.
        if(null == ms_sqlTokenConnectionString || null == ms_windowsTokenConnectionString)
        {
            MaConfigClass config = new MaConfigClass();
            string password = null;
            string server = null;
            string database = null;
            string userId = ((IMaConfig)config).GetTokenCredentials(out password, out server, out database);
            // An empty user or password from the configuration is replaced by a built-in default,
            // so the SQL-authenticated string names a user rather than falling back to integrated
            // security.
            if(userId.Length == 0)
            {
                userId = "<unreadable>";
            }
            if(password.Length == 0)
            {
                password = "<unreadable>";
            }
            ms_sqlTokenConnectionString = BuildConnectionString(server, database, userId, password);
            // Passing a null user and password makes BuildConnectionString switch to integrated
            // security.
            ms_windowsTokenConnectionString = BuildConnectionString(server, database, null, null);
        }
    }

    private static void InitializeMaConfigConnectionStrings()
    {
        // Same lazy pattern as InitializeConnectionStrings, but it reads the MaConfig database
        // credentials.
        if(null == ms_sqlMaConfigConnectionString || null == ms_windowsMaConfigConnectionString)
        {
            MaConfigClass config = new MaConfigClass();
            string password = null;
            string server = null;
            string database = null;
            string userId = ((IMaConfig)config).GetMaConfigCredentials(out password, out server, out database);
            if(userId.Length == 0)
            {
                userId = "<unreadable>";
            }
            if(password.Length == 0)
            {
                password = "<unreadable>";
            }
            ms_sqlMaConfigConnectionString = BuildConnectionString(server, database, userId, password);
            ms_windowsMaConfigConnectionString = BuildConnectionString(server, database, null, null);
        }
    }

    /// <summary>
    /// A SqlClient connection string to the server and database of the configuration: with SQL
    /// Server authentication when a user is given, else with Windows authentication.
    /// </summary>
    private static string BuildConnectionString(string server, string database, string userId, string password)
    {
        SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
        // A missing server or database becomes an empty string, so the builder is never handed
        // null.
        builder.DataSource = server ?? "";
        builder.InitialCatalog = database ?? "";
        if (null == userId)
        {
            // Example: BuildConnectionString(server, database, null, null) yields a string with
            // Integrated Security=True and no user or password.
            builder.IntegratedSecurity = true;
        }
        else
        {
            builder.UserID = userId;
            builder.Password = password ?? "";
        }
        return builder.ConnectionString;
    }

    private static void InitializeCredentials()
    {
        // If the configuration call throws, the exception is dropped and both fields stay null.
        // Callers then receive nulls, and the next call tries the load again.
        if(null == ms_sqlUserId || null == ms_sqlPassword)
        {
            try
            {
                IMaConfig config = new MaConfigClass();
                string password = null;
                string userId = null;
                userId = config.GetSystemCredentials(ref password);
                ms_sqlUserId = userId;
                ms_sqlPassword = password;
            }
            catch(Exception)
            {
            }
        }
    }

    private static string GetConnectionStringForToken(string token)
    {
        InitializeConnectionStrings();
        string connectionString;
        // The twentieth character selects the login mode: 'w' runs the lookup over the
        // Windows-authenticated string, and any other character uses the SQL-authenticated one.
        // RemoveCookieWrapper has already ensured the length is at least 20, so index 19 exists.
        if(token[19] == 'w')
        {
            connectionString = ms_windowsTokenConnectionString;
        }
        else
        {
            connectionString = ms_sqlTokenConnectionString;
        }
        return connectionString;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    private static bool TryGetCachedToken(string token, ref string value)
    {
        // The dictionary is created on first use, before the lock below, since the lock needs an
        // object to lock on.
        if(null == ms_tokenCache)
        {
            ms_tokenCache = new Dictionary<string, TokenCacheEntry>();
        }
        bool found = false;
        DateTime now = DateTime.UtcNow;
        lock(ms_tokenCache)
        {
            try
            {
                if(ms_tokenCache.ContainsKey(token))
                {
                    TokenCacheEntry entry = ms_tokenCache[token];
                    // An expired entry is removed on lookup and reported as a miss, which sends
                    // RemoveCookieWrapper on to LoadToken.
                    if(entry.expiration > now)
                    {
                        value = entry.value;
                        found = true;
                    }
                    else
                    {
                        ms_tokenCache.Remove(token);
                    }
                }
                ms_tokenCacheAccessCount = ms_tokenCacheAccessCount + 1;
                // Every 1000th lookup scans the whole cache. Expired keys are gathered into a list
                // first, because removing from the dictionary while enumerating its Keys would
                // throw.
                if(ms_tokenCacheAccessCount >= 1000)
                {
                    ms_tokenCacheAccessCount = 0;
                    List<string> expiredKeys = new List<string>();
                    foreach(string key in ms_tokenCache.Keys)
                    {
                        if(ms_tokenCache[key].expiration < now)
                        {
                            expiredKeys.Add(key);
                        }
                    }
                    foreach(string key in expiredKeys)
                    {
                        ms_tokenCache.Remove(key);
                    }
                }
            }
            catch(Exception)
            {
            }
        }
        // Any exception inside the lock is swallowed, so the result is whatever found held when it
        // occurred.
        return found;
    }

    private static void LoadToken(string token, ref string value)
    {
        SqlConnection connection = new SqlConnection(GetConnectionStringForToken(token));
        connection.Open();
        SqlCommand command = connection.CreateCommand();
        // The token travels as a SQL parameter rather than being concatenated into the command
        // text.
        command.CommandText = "<unreadable>" + "@Token";
        command.Parameters.AddWithValue("@Token", token);
        SqlDataReader reader = command.ExecuteReader();
        if(reader.Read())
        {
            TokenCacheEntry entry = new TokenCacheEntry();
            // Column 0 is the login string, column 1 the creation time and column 2 the last
            // access time.
            entry.value = reader.GetString(0);
            DateTime created = reader.GetDateTime(1);
            DateTime lastAccess = reader.GetDateTime(2);
            // Expiry is the earlier of ten minutes after last access and one day after creation.
            // Example: created at 0:00 and last accessed at 23:55 gives 24:05 against 24:00, so
            // 24:00 is kept.
            entry.expiration = lastAccess.AddMinutes(10d);
            if(created.AddDays(1d) < entry.expiration)
            {
                entry.expiration = created.AddDays(1d);
            }
            // An already expired row is neither cached nor returned. value stays null, so
            // RemoveCookieWrapper throws MxLoginException.
            if(DateTime.UtcNow < entry.expiration)
            {
                lock(ms_tokenCache)
                {
                    // Another caller may have cached the same token since the miss; the entry
                    // already there is kept, and this lookup's value is still returned.
                    if(!ms_tokenCache.ContainsKey(token))
                    {
                        ms_tokenCache.Add(token, entry);
                    }
                }
                value = entry.value;
            }
        }
        reader.Close();
        connection.Close();
    }

    [return: MarshalAs(UnmanagedType.U1)]
    private static bool IsAlphanumeric(string token)
    {
        // Returns false at the first character outside ASCII digits and letters. An empty string
        // returns true, though RemoveCookieWrapper only calls this for strings of 20 or more
        // characters.
        for(int i = 0; i < token.Length; i++)
        {
            sbyte c = (sbyte)token[i];
            if(!((c >= '0' && c <= '9') || (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z')))
            {
                return false;
            }
        }
        return true;
    }
}
