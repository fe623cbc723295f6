/*
 * Logs in to each workspace of one job and, for each successful login, raises a
 * GenerateNotificationsMessage on the Iterator's service bus. The message carries the API URL,
 * token, user id, basic password and web access URL. Logins go through LoginManagerSQL with one of
 * two TokenManager instances held in static fields, so every EventPump shares them. Both are built
 * lazily from connection strings that are made once from GetTokenCredentials. DatabaseListReader
 * creates one EventPump per thread and runs GenerateMessages as the thread body.
 */
using Valraria.Authentication;
using Valraria.ServiceBus.Interface;
using System;
using System.Collections.Generic;

namespace Valraria.Notification.Iterator
{
    public class EventPump
    {
        // for legacy on premise clients
        private const string DEFAULT_TOKEN_USER_ID = "MATOKEN";
        /// <summary>
        /// Fallback used when GetTokenCredentials returns an empty password; read once from the
        /// TOKEN_DB_PASSWORD app setting, or empty when that setting is missing.
        /// </summary>
        private static readonly string DEFAULT_TOKEN_PASSWORD = System.Configuration.ConfigurationManager.AppSettings["TOKEN_DB_PASSWORD"] ?? "";

        private Iterator m_Iterator;
        /// <summary>
        /// This thread's slice of the workspace list, as dealt out by
        /// DatabaseListReader.divideWorkspaces.
        /// </summary>
        private List<Workspace> m_job;

        private static TokenManager _tokenManager;
        private static TokenManager _tokenManagerWindows;
        private static string _connectionString;
        private static string _connectionStringWindows;

        public EventPump(Iterator I, List<Workspace> job)
        {
            m_Iterator = I;
            m_job = job;
        }

        public void GenerateMessages()
        {
            //
            // read the URL for the web API
            //

            ILogging Logger = new OnPremiseLogger();
            IAuthentication Authentication = new OnPremiseAuthentication();

            string WebAccessURL = "";
            // The URLs come from Global Settings and are shared by all workspaces, so the database
            // name is null. WebAccessURL is filled through the ref parameter and is later sent as
            // each message's WEB_URL property.
            string API_URL = Authentication.GetAPIURL(null, ref WebAccessURL);

            // With no API URL, the error is logged once and the loop below skips every workspace
            // without per-workspace warnings.
            if (String.IsNullOrEmpty(API_URL))
            {
                Logger.Error("Unable to determine the URL for the web API from Global Settings");
            }

            //
            // log in to each workspace in this job
            //

            foreach (Workspace W in m_job)
            {
                // Checking running before each workspace lets a Stop end the job between logins.
                if (!String.IsNullOrEmpty(API_URL) && m_Iterator.running)
                {
                    string token = null;

                    string API_userId = W.sUserId;
                    string API_basicAuthenticationPassword = "";
                    if (W.bWindowsAuthentication)
                    {
                        API_basicAuthenticationPassword = Encryptor.Decrypt(W.sBasicAuthenticationPasswordEnc);
                    }

                    try
                    {
                        // Windows-authentication workspaces use the token manager with the trusted
                        // connection and pass no user credentials. The others pass the service
                        // user id to the token manager that uses the SQL user and password.
                        if (W.bWindowsAuthentication)
                        {
                            token = LoginManagerSQL.LoginAuth(GetTokenManager(true),
                                                               W.dbName, "", "", LoginManager.AppType.MIAPI);
                        }
                        else
                        {
                            token = LoginManagerSQL.Login(GetTokenManager(false),
                                                          W.dbName, API_userId, "x", "", "", LoginManager.AppType.MIAPI);
                        }
                    }
                    catch (Exception e)
                    {
                        // Only these three exception types get a logged reason; other failures are
                        // silent here. Every failure leaves token null, so the warning below is
                        // still written.
                        if (e is DBNotAvailableException)
                        {
                            Logger.Warn("Reason: Database not available");

                        }
                        else if (e is LockedOutException)
                        {
                            Logger.Warn("Reason: User is locked out");
                        }
                        else if (e is CompatibleDbVersionException)
                        {
                            Logger.Warn("Reason: Database version is not compatible");
                        }
                        token = null;
                    }

                    if (!String.IsNullOrEmpty(token))
                    {
                        // send them an event so that they can be processed on this thread
                        Logger.Info("Processing notifications for database " + W.dbName);

                        GenerateNotificationsMessage message = new GenerateNotificationsMessage();
                        message.DBID = W.dbName;
                        message.Logging = Logger;

                        // add parameters for API call
                        message.API_URL = API_URL;
                        message.API_token = token;
                        message.API_basicAuthenticationPassword = API_basicAuthenticationPassword;
                        message.UserId = API_userId;
                        message.ExtendedProperties.Add("WEB_URL", WebAccessURL);

                        // Raising this event is the only use made of a successful login; the token
                        // is not kept by this class.
                        m_Iterator.serviceBus.Event(message);
                    }
                    else
                    {
                        if (W.bWindowsAuthentication)
                        {                            
                            Logger.Warn("Unable to log in to " + API_URL + " for database " + W.dbName + " using Windows Authentication");
                        }
                        else
                        {                            
                            Logger.Warn("Unable to log in to " + API_URL + " for database " + W.dbName + " as service user " + API_userId);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the shared TokenManager for the chosen mode and creates it on the first request.
        /// Both managers use the "WebAPIToken" name and differ only in their connection string.
        /// </summary>
        internal static TokenManager GetTokenManager(bool windowsAuthentication)
        {
            TokenManager token = null;

            if (windowsAuthentication)
            {
                if (_tokenManagerWindows == null)
                {
                    InitConnectionStrings();
                    _tokenManagerWindows = new TokenManager(_connectionStringWindows, "WebAPIToken");
                }
                token = _tokenManagerWindows;
            }
            else
            {
                if (_tokenManager == null)
                {
                    InitConnectionStrings();
                    _tokenManager = new TokenManager(_connectionString, "WebAPIToken");
                }
                token = _tokenManager;
            }
            return token;
        }

        private static void InitConnectionStrings()
        {
            // Both strings are built together the first time either is missing, so a later request
            // for the other mode reuses them.
            if (_connectionString == null || _connectionStringWindows == null)
            {
                MaConfigLib.IMaConfig maConfig = new MaConfigLib.MaConfigClass();
                string password;
                string dbServerName;
                string dbName;

                // The user id is the return value, and the password, server and database come
                // through out parameters. An empty user id or password falls back to the defaults
                // above.
                string dbServerUID = maConfig.GetTokenCredentials(out password, out dbServerName, out dbName);
                if (dbServerUID.Length == 0) // token credentials were not in the registry
                {
                    dbServerUID = DEFAULT_TOKEN_USER_ID;
                }
                if (password.Length == 0)
                {
                    password = DEFAULT_TOKEN_PASSWORD;
                }

                // For server S and database D with the default user, this gives
                // "SERVER=S;DATABASE=D;UID=MATOKEN;PASSWORD=<password>".
                _connectionString = String.Format("SERVER={0};DATABASE={1};UID={2};PASSWORD={3}"
                                                 , dbServerName
                                                 , dbName
                                                 , dbServerUID
                                                 , password);

                // Same server and database, but Trusted_Connection=yes makes SQL Server log in as
                // the account the process runs under.
                _connectionStringWindows = String.Format("SERVER={0};DATABASE={1};Trusted_Connection=yes;"
                                                 , dbServerName
                                                 , dbName);

            }
        }
    }
}
