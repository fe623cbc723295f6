/*
 * Keeps the OAuth client rows of the token database. Each static method opens a new TokenManager
 * on the given connection string and passes its SQL, with name/value parameter pairs, to that
 * manager's Query or Execute, so no connection is shared between calls. Read is the one place rows
 * become OAuthClient objects, and the lookups differ only in the clause they append. GenerateId
 * makes random strings of letters and digits for new ids or secrets. SAMLStateManager reads an
 * identity provider's sign-on address through the same kind of store.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace Valraria.Authentication
{
    /// <summary>A client application registered for OAuth 2 access (table ValrariaOAuthClients of the token database).</summary>
    public class OAuthClient
    {
        /// <summary>
        /// The column order here fixes the row indexes Read uses, and Read appends its clause
        /// directly to this text, so each clause must begin with a space.
        /// </summary>
        private const string SELECT = "SELECT client_id, client_secret, redirect_uri, valraria_description FROM ValrariaOAuthClients";
        /// <summary>
        /// Holds 62 characters; GenerateId picks one for each random byte by the byte's value
        /// modulo this length.
        /// </summary>
        private const string ID_CHARACTERS = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

        public string client_id { get; set; }
        public string client_secret { get; set; }
        public string redirect_uri { get; set; }
        public string valraria_description { get; set; }

        /// <summary>
        /// Parameters alternate name and value, and TokenManager.Command ignores an unpaired last
        /// item. Query turns DBNull into null, so a NULL column becomes a null property, while a
        /// non-string value makes the cast throw.
        /// </summary>
        private static List<OAuthClient> Read(string connectionString, string where, params object[] parameters)
        {
            var result = new List<OAuthClient>();
            foreach (object[] row in new TokenManager(connectionString, null).Query(SELECT + where, parameters))
            {
                result.Add(new OAuthClient { client_id = (string)row[0], client_secret = (string)row[1], redirect_uri = (string)row[2], valraria_description = (string)row[3] });
            }
            return result;
        }

        public static List<OAuthClient> GetAllClients(string connectionString)
        {
            return Read(connectionString, " ORDER BY valraria_description");
        }

        /// <summary>The client with this id, or null.</summary>
        public static OAuthClient GetClientByClientId(string connectionString, string clientId)
        {
            List<OAuthClient> clients = Read(connectionString, " WHERE client_id = @Id", "@Id", clientId);
            // With several matching rows the first one returned is taken, and with none the result
            // is null.
            return clients.Count > 0 ? clients[0] : null;
        }

        public static void InsertClient(string connectionString, OAuthClient client)
        {
            new TokenManager(connectionString, null).Execute(
                "INSERT INTO ValrariaOAuthClients (client_id, client_secret, redirect_uri, valraria_description) VALUES (@Id, @Secret, @Uri, @Description)",
                "@Id", client.client_id, "@Secret", client.client_secret, "@Uri", client.redirect_uri, "@Description", client.valraria_description);
        }

        public static void UpdateClient(string connectionString, OAuthClient client)
        {
            // When no row has this client_id, nothing changes and no error is raised, because the
            // row count from Execute is dropped.
            new TokenManager(connectionString, null).Execute(
                "UPDATE ValrariaOAuthClients SET client_secret = @Secret, redirect_uri = @Uri, valraria_description = @Description WHERE client_id = @Id",
                "@Secret", client.client_secret, "@Uri", client.redirect_uri, "@Description", client.valraria_description, "@Id", client.client_id);
        }

        public static void DeleteClient(string connectionString, string clientId)
        {
            new TokenManager(connectionString, null).Execute("DELETE FROM ValrariaOAuthClients WHERE client_id = @Id", "@Id", clientId);
        }

        /// <summary>A random id or secret of letters and digits.</summary>
        public static string GenerateId(int length)
        {
            byte[] bytes = new byte[length];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(bytes);
            }
            char[] id = new char[length];
            for (int i = 0; i < length; i++)
            {
                // For example, a byte of 200 gives 200 % 62 = 14, which is 'O'. A length of 0
                // gives an empty string.
                id[i] = ID_CHARACTERS[bytes[i] % ID_CHARACTERS.Length];
            }
            return new string(id);
        }
    }

    /// <summary>Names of the OAuth 2 sign-in store.</summary>
    public static class OAuth2Authorization
    {
        /// <summary>The store of the REST client applications, the name the sites hand SAMLStateManager.</summary>
        public const string RestClientAppTableName = "OAuth2Authorization";
    }

    /// <summary>The single sign-on (SAML 2) side of the identity providers of an address book.</summary>
    public class SAMLStateManager
    {
        private readonly TokenManager store;

        public SAMLStateManager(string connectionString, string name)
        {
            store = new TokenManager(connectionString, name);
        }

        /// <summary>The sign-on address of the address book's identity provider, or null when it has none.</summary>
        public string GetSAMLAccess(string database, string providerId)
        {
            // Only the first row counts, because the loop returns on it; a NULL LoginUrl and a
            // missing row both give null.
            foreach (object[] row in store.Query("SELECT LoginUrl FROM ValrariaIdentityProviders WHERE DatabaseName = @Db AND Id = @Id",
                                                 "@Db", database, "@Id", providerId))
            {
                return row[0] as string;
            }
            return null;
        }
    }
}
