using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using MaConfigLib;

namespace Valraria.Authentication
{
    /// <summary>
    /// A store of login tokens in the token database (SQL Server, table ValrariaTokens, see TokenStore.sql): a token
    /// names the user, database, server, application and vendor it was issued for. Tokens of Windows logins end in
    /// "w". The token database also holds the users' password hashes, failed logins, Windows accounts and identity
    /// providers (LoginManagerSQL, LoginManager).
    /// </summary>
    public class TokenManager
    {
        public string ConnectionString { get; private set; }
        public string Name { get; private set; }

        public TokenManager(string connectionString, string name)
        {
            ConnectionString = connectionString;
            Name = name;
        }

        /// <summary>
        /// The token store on the token database that the configuration store names (GetTokenCredentials), reached
        /// with its SQL login or, for Windows authentication, with the identity of this process.
        /// </summary>
        public static TokenManager ConstructTokenManager(bool windowsAuthentication)
        {
            IMaConfig config = new MaConfigClass();
            string password, server, database;
            string userId = config.GetTokenCredentials(out password, out server, out database);
            var builder = new SqlConnectionStringBuilder { DataSource = server, InitialCatalog = database };
            if (windowsAuthentication)
            {
                builder.IntegratedSecurity = true;
            }
            else
            {
                builder.UserID = userId;
                builder.Password = password;
            }
            return new TokenManager(builder.ConnectionString, "WebAPIToken");
        }

        /// <summary>Issues a new token for the user.</summary>
        public string GetToken(string userId, string database, string server, string appId, string vendorId, bool windowsAuthentication)
        {
            string token = Guid.NewGuid().ToString("N") + (windowsAuthentication ? "w" : "");
            Execute("INSERT INTO ValrariaTokens (Token, StoreName, UserId, DatabaseName, ServerName, AppId, VendorId, Created) " +
                    "VALUES (@Token, @Store, @User, @Db, @Server, @App, @Vendor, @Created)",
                    "@Token", token, "@Store", Name, "@User", userId, "@Db", database, "@Server", server,
                    "@App", appId, "@Vendor", vendorId, "@Created", DateTime.UtcNow);
            return token;
        }

        /// <summary>The user a token was issued to, with its database, server, application and vendor; null for an unknown token.</summary>
        public string GetUserIdentity(string token, out string database, out string server, out string appId, out string vendorId)
        {
            database = server = appId = vendorId = null;
            foreach (object[] row in Query("SELECT UserId, DatabaseName, ServerName, AppId, VendorId FROM ValrariaTokens " +
                                           "WHERE Token = @Token AND StoreName = @Store", "@Token", token, "@Store", Name))
            {
                database = row[1] as string;
                server = row[2] as string;
                appId = row[3] as string;
                vendorId = row[4] as string;
                return row[0] as string;
            }
            return null;
        }

        /// <summary>Ends a token: it no longer identifies its user.</summary>
        public void RevokeToken(string token)
        {
            Execute("DELETE FROM ValrariaTokens WHERE Token = @Token AND StoreName = @Store", "@Token", token, "@Store", Name);
        }

        private SqlCommand Command(SqlConnection connection, string sql, object[] parameters)
        {
            SqlCommand command = new SqlCommand(sql, connection);
            for (int i = 0; i + 1 < parameters.Length; i += 2)
            {
                command.Parameters.AddWithValue((string)parameters[i], parameters[i + 1] ?? DBNull.Value);
            }
            return command;
        }

        /// <summary>Runs a statement with its values as parameters (name, value, name, value...); gives the rows changed.</summary>
        internal int Execute(string sql, params object[] parameters)
        {
            using (SqlConnection connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                return Command(connection, sql, parameters).ExecuteNonQuery();
            }
        }

        /// <summary>Runs a query with its values as parameters; gives its rows, DBNull as null.</summary>
        internal List<object[]> Query(string sql, params object[] parameters)
        {
            var rows = new List<object[]>();
            using (SqlConnection connection = new SqlConnection(ConnectionString))
            {
                connection.Open();
                using (SqlDataReader reader = Command(connection, sql, parameters).ExecuteReader())
                {
                    while (reader.Read())
                    {
                        object[] row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        rows.Add(Array.ConvertAll(row, v => v is DBNull ? null : v));
                    }
                }
            }
            return rows;
        }
    }

    public static class TokenManagerExtensions
    {
        /// <summary>GetUserIdentity for callers that hand in the parts by reference.</summary>
        public static string GetUserIdentity(this TokenManager tokenManager, string token, ref string database, ref string server, ref string appId, ref string vendorId)
        {
            return tokenManager.GetUserIdentity(token, out database, out server, out appId, out vendorId);
        }
    }
}
