/*
 * Command-line tool that moves application users between the passwords stored in
 * ADMN_Users/ADMN_Users1 and the login store reached through LoginManagerCOM, choosing its mode
 * only by argument count. With four or five arguments it runs the upgrade path: it gets system
 * credentials, makes that login a db_owner user of the catalog, reads user ids and stored
 * passwords, passes each through BridaTix GetMaxUserUpgrade with the catalog's encryption type,
 * and hands the result to ChangePassword. With four arguments it then drops each read user's
 * schema and database user. With five it reads only the manager account's row and drops nothing.
 * With six arguments it runs the downgrade path: it passes one login's password through
 * GetMaxUserDowngrade and writes the result back into ADMN_Users1.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;

namespace Valraria.Authentication.Command
{
    /// <summary>
    /// Holds the static entry point and the two quoting helpers used when T-SQL text is built by
    /// string formatting.
    /// </summary>
    class Program
    {
        /// <summary>
        /// Arguments are positional: server, catalog, manager account and manager password always
        /// come first. A fifth argument of any value only switches on prepare mode. In a
        /// six-argument call, arguments five and six are the login name and its password.
        /// </summary>
        static public void Main(string[] args)
        {
            string serverName = null;
            string catalogName = null;
            string userId = null;
            string password = null;

            // These stay null except in the six-argument case, and a null loginName is what
            // selects the upgrade path below.
            string loginName = null;
            string loginPassword = null;

            // Prepare is set only for five arguments. It narrows the upgrade to the manager
            // account's own row and skips removing users.
            bool prepare = false;
            if (args.Length == 4)
            {
                serverName = args[0];  // database server
                catalogName = args[1]; // db-foldername
                userId = args[2];      // manager account
                password = args[3];    // manager password

                // Password arguments are left out of every trace line.
                Trace.WriteLine(string.Format("Valraria.Authentication.Command (A), {0} {1} {2}", serverName, catalogName, userId));
            }
            else if (args.Length == 5)
            {
                serverName = args[0];           // database server
                catalogName = args[1];          // db-foldername
                userId = args[2];               // manager account
                password = args[3];             // manager password
                prepare = true;

                Trace.WriteLine(string.Format("Valraria.Authentication.Command (B), {0} {1} {2} (prepare)", serverName, catalogName, userId));
            }
            else if (args.Length == 6)
            {
                serverName = args[0];           // database server
                catalogName = args[1];          // db-foldername
                userId = args[2];               // manager account
                password = args[3];             // manager password
                loginName = args[4];            // user account to downgrade into sql-authentication
                loginPassword = args[5];        // password of the user

                Trace.WriteLine(string.Format("Valraria.Authentication.Command (C), {0} {1} {2} {3}", serverName, catalogName, userId, loginName));
            }
            else
            {
                // Any other count, including zero, ends the program before any connection is made.
                Trace.WriteLine("Valraria.Authentication.Command (?) PASS (not clear flight plan)");
                return;
            }

            // upgrade
            if (loginName == null)
            {
                // Initialised so they can be passed by ref to GetSystemCredentials.
                string systemLoginName = "";
                string systemLoginPassword = "";

                // The same tools instance is used later for ChangePassword, so credential lookup
                // and password transfer share one object.
                LoginManagerCOM tools = new LoginManagerCOM();
                Trace.WriteLine("Valraria.Authentication.Command, get system user...");
                tools.GetSystemCredentials(ref systemLoginName, ref systemLoginPassword);
                // If either credential comes back null or empty, the program returns without
                // writing a trace line.
                if (string.IsNullOrEmpty(systemLoginName) || string.IsNullOrEmpty(systemLoginPassword))
                {
                    return;
                }

                // ensure system user exists in database
                bool canContinue;
                // First attempt, made as the manager account: it recreates the system login's
                // database user and gives it db_owner. Dropping first means an existing user of
                // that name is replaced, so CREATE USER does not fail on a name that is already
                // taken.
                try
                {
                    string connectionString = string.Format("SERVER={0};DATABASE={1};UID={2};PWD={3}",
                        serverName, catalogName, userId, password);
                    Trace.WriteLine(string.Format("Valraria.Authentication.Command, try connect to sql as {0}...", userId));
                    using (SqlConnection connection = new SqlConnection(connectionString))
                    {
                        connection.Open();
                        Trace.WriteLine("Valraria.Authentication.Command, drop system user if exists from database...");
                        SqlCommand command = connection.CreateCommand();
                        // The name is used twice with different quoting: SqlLiteral for the string
                        // compared with sys.database_principals.name, and SqlIdentifier inside the
                        // brackets.
                        command.CommandText = string.Format(
                            "IF EXISTS (SELECT * FROM sys.database_principals WHERE name = '{0}') DROP USER [{1}]",
                            SqlLiteral(systemLoginName), SqlIdentifier(systemLoginName));
                        command.ExecuteNonQuery();
                        Trace.WriteLine("Valraria.Authentication.Command, create system user...");
                        // CREATE USER ... FROM LOGIN needs a server login of that name to exist.
                        // If it does not, the exception is caught below and the fallback runs.
                        command.CommandText = string.Format(
                            "CREATE USER [{0}] FROM LOGIN [{0}]",
                            SqlIdentifier(systemLoginName));
                        command.ExecuteNonQuery();
                        Trace.WriteLine("Valraria.Authentication.Command, add system user as db_owner...");
                        command.CommandText = string.Format(
                            "EXEC sp_addrolemember 'db_owner', '{0}';",
                            SqlLiteral(systemLoginName));
                        command.ExecuteNonQuery();
                        // Reached only if all three statements succeeded on this connection.
                        canContinue = true;
                    }
                }
                catch (Exception ex)
                {
                    canContinue = false;
                    Trace.WriteLine("Valraria.Authentication.Command, ERROR");
                    Trace.WriteLine(ex.ToString());
                }

                // try open system user connection
                if (!canContinue)
                {
                    // Fallback: connect as the system login itself and try only the role
                    // assignment. An existing database user that already has enough rights can
                    // then still let the run continue.
                    try
                    {
                        string connectionString = string.Format("SERVER={0};DATABASE={1};UID={2};PWD={3}",
                            serverName, catalogName, systemLoginName, systemLoginPassword);
                        Trace.WriteLine(string.Format("Valraria.Authentication.Command, try connect to sql as {0}...", systemLoginName));
                        using (SqlConnection connection = new SqlConnection(connectionString))
                        {
                            connection.Open();
                            using (SqlCommand command = connection.CreateCommand())
                            {
                                Trace.WriteLine("Valraria.Authentication.Command, add system user as db_owner...");
                                command.CommandText = string.Format(
                                    "EXEC sp_addrolemember 'db_owner', '{0}';",
                                    SqlLiteral(systemLoginName));
                                command.ExecuteNonQuery();
                            }
                            canContinue = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        canContinue = false;
                        Trace.WriteLine("Valraria.Authentication.Command, ERROR");
                        Trace.WriteLine(ex.ToString());
                    }
                }

                // From here on, every read, transfer and drop on this connection is made as the
                // system login, not as the manager account.
                if (canContinue)
                {
                    string connectionString = string.Format("SERVER={0};DATABASE={1};UID={2};PWD={3}",
                            serverName, catalogName, systemLoginName, systemLoginPassword);
                    Trace.WriteLine(string.Format("Valraria.Authentication.Command, try connect to sql as {0}...", systemLoginName));
                    using (SqlConnection connection = new SqlConnection(connectionString))
                    {
                        connection.Open();

                        // read users and their passwords
                        Trace.WriteLine("Valraria.Authentication.Command, reading users...");
                        // userNames keeps read order and the first-seen spelling. passwords is
                        // keyed by the upper-cased id, so ids that differ only in case are kept
                        // once: reading 'Anna' then 'ANNA' keeps only 'Anna'.
                        List<string> userNames = new List<string>();
                        Dictionary<string, string> passwords = new Dictionary<string, string>();
                        SqlCommand command = connection.CreateCommand();
                        // In prepare mode only the row whose User_Id equals the manager account
                        // name is read, and that name is passed as a parameter.
                        if (prepare)
                        {
                            command.CommandText =
                                "SELECT U.[User_Id], U1.[Password] " +
                                "FROM [ADMN_Users] U " +
                                "JOIN [ADMN_Users1] U1 ON U.[Record_Id] = U1.[Record_Id] " +
                                "WHERE U.[User_Id] = @UserId;";
                            command.Parameters.Add(new SqlParameter("@UserId", (object)userId ?? DBNull.Value));
                        }
                        else
                        {
                            // Without prepare, every user with a matching ADMN_Users1 row is read.
                            command.CommandText =
                                "SELECT U.[User_Id], U1.[Password] " +
                                "FROM [ADMN_Users] U " +
                                "JOIN [ADMN_Users1] U1 ON U.[Record_Id] = U1.[Record_Id]";
                        }
                        try
                        {
                            using (SqlDataReader reader = command.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    string userName;
                                    string passWord;

                                    System.Data.SqlTypes.SqlString sqlString;

                                    // SqlString.Value throws SqlNullValueException when the column
                                    // is NULL. The catch below then ends the whole run before any
                                    // password is transferred.
                                    sqlString = reader.GetSqlString(reader.GetOrdinal("User_Id"));
                                    userName = sqlString.Value;

                                    sqlString = reader.GetSqlString(reader.GetOrdinal("Password"));
                                    passWord = sqlString.Value;

                                    // Empty ids are skipped, and any later id equal to an earlier
                                    // one ignoring case is skipped too.
                                    if (!string.IsNullOrEmpty(userName) && !passwords.ContainsKey(userName.ToUpperInvariant()))
                                    {
                                        userNames.Add(userName);
                                        passwords.Add(userName.ToUpperInvariant(), passWord);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Trace.WriteLine("Valraria.Authentication.Command, ERROR");
                            Trace.WriteLine(ex.ToString());
                            // Any read error returns here, before the encryption lookup, the
                            // transfers or the drops.
                            return;
                        }

                        // find out encryption type
                        Trace.WriteLine("Valraria.Authentication.Command, read encryption type...");
                        // Stays 0 when no ADMN_System row matches or the scalar is not boxed as an
                        // int. A NULL arrives as DBNull, and a smallint arrives as short; both
                        // leave 0.
                        int encryption = 0;
                        command = connection.CreateCommand();
                        command.CommandText =
                            "SELECT EncryptionType " +
                            "FROM ADMN_System " +
                            "WHERE Record_Type=1 " +
                            "AND User_Id='SYSTEM'";
                        object esult = command.ExecuteScalar();
                        if (esult is int)
                        {
                            encryption = (int)esult;
                        }

                        Trace.WriteLine("Valraria.Authentication.Command, MaAccess init...");

                        // One MaHost instance is initialised once and reused for every user in the
                        // loop.
                        BridaTix.IMaHost ma = (BridaTix.IMaHost)new BridaTix.MaHostClass();
                        ma.Init("SECURITY UPGRADE", "", 1, "", "");
                        foreach (string userName in userNames)
                        {
                            // WEBUSER and EMAILUSER are skipped here by case-insensitive
                            // comparison. They stay in userNames, however, so without prepare they
                            // are still dropped below.
                            if (userName.ToUpperInvariant() != "WEBUSER" && userName.ToUpperInvariant() != "EMAILUSER")
                            {
                                Trace.WriteLine(string.Format("Valraria.Authentication.Command, transfering {0} password...", userName));
                                object user = userName;
                                string notsec = null;
                                // The stored password is looked up with the upper-cased key, the
                                // same key used when it was added.
                                object sec = passwords[userName.ToUpperInvariant()];
                                // user and sec are object variables because the call takes them by
                                // reference. Only sec is read back, and the transfer runs only
                                // when it comes back as a string.
                                ma.GetMaxUserUpgrade(encryption, ref user, ref sec);
                                if (sec != null && sec is string)
                                {
                                    notsec = (string)sec;
                                    // The boolean result is only traced. A failed transfer stops
                                    // neither the loop nor the later drop of that user.
                                    if (tools.ChangePassword(catalogName, serverName, userName, notsec, true))
                                    {
                                        Trace.WriteLine(string.Format("Valraria.Authentication.Command, password transfered to h&s"));
                                    }
                                    else
                                    {
                                        Trace.WriteLine(string.Format("Valraria.Authentication.Command, password transfer FAILED"));
                                    }
                                }
                            }
                        }

                        // Without prepare, every read user is removed after the transfer loop,
                        // whether or not its transfer succeeded.
                        if (!prepare)
                        {
                            // remove users
                            foreach (string userName in userNames)
                            {
                                // The same-named schema is dropped first because SQL Server
                                // refuses to drop a user that owns a schema. Each step has its own
                                // catch, so a failure is traced and the loop goes on.
                                try
                                {
                                    Trace.WriteLine(string.Format("Valraria.Authentication.Command, unmap schema {0}...", userName));
                                    command = connection.CreateCommand();
                                    command.CommandText = string.Format(
                                        "IF EXISTS(SELECT * FROM sys.schemas WHERE NAME = '{0}') DROP SCHEMA[{1}]",
                                        SqlLiteral(userName), SqlIdentifier(userName));
                                    command.ExecuteNonQuery();
                                }
                                catch
                                {
                                    Trace.WriteLine(string.Format("Valraria.Authentication.Command, unmap schema {0} FAILED", userName));
                                }
                                try
                                {
                                    Trace.WriteLine(string.Format("Valraria.Authentication.Command, drop user {0}...", userName));
                                    command = connection.CreateCommand();
                                    command.CommandText = string.Format(
                                        "IF EXISTS (SELECT * FROM sys.database_principals WHERE name = '{0}') DROP USER [{1}]",
                                        SqlLiteral(userName), SqlIdentifier(userName));
                                    command.ExecuteNonQuery();
                                }
                                catch
                                {
                                    Trace.WriteLine(string.Format("Valraria.Authentication.Command, drop user {0} FAILED", userName));
                                }
                            }

                            // Returning inside the using still disposes the connection. In prepare
                            // mode execution falls through to the end of Main instead.
                            return;
                        }
                    }
                }
                else
                {
                    // Reached when neither the manager account nor the system login could give the
                    // system login db_owner.
                    Trace.WriteLine("Valraria.Authentication.Command, PASS (not usable credentials)");
                    return;
                }
            }

            // downgrade
            else
            {   
                // The downgrade runs as the manager account and touches one login's row. Any
                // exception below is traced and ends the program.
                try
                {
                    // connect database
                    SqlConnectionStringBuilder stringBuilder = new SqlConnectionStringBuilder();
                    // The builder quotes each value, so a server name or password containing ';'
                    // or '=' stays a single value.
                    stringBuilder["Server"] = serverName;
                    stringBuilder.InitialCatalog = catalogName;
                    stringBuilder.UserID = userId;
                    stringBuilder.Password = password;

                    // encrypt password
                    BridaTix.IMaHost ma = (BridaTix.IMaHost)new BridaTix.MaHostClass();
                    // Same initialisation arguments as on the upgrade path.
                    ma.Init("SECURITY UPGRADE", "", 1, "", "");

                    using (SqlConnection connection = new SqlConnection(stringBuilder.ConnectionString))
                    {
                        Trace.WriteLine(string.Format("Valraria.Authentication.Command, try connect to sql as {0}...", userId));

                        connection.Open();

                        // find out encryption type
                        Trace.WriteLine("Valraria.Authentication.Command, read encryption type...");
                        int encryption;
                        using (SqlCommand command = connection.CreateCommand())
                        {
                            command.CommandText = "SELECT EncryptionType FROM ADMN_System WHERE Record_Type = 1 AND [User_Id] = 'SYSTEM' ";
                            object esult = command.ExecuteScalar();
                            // A missing row gives 0. A non-null value of another numeric type is
                            // converted; for example, a smallint 2 becomes 2.
                            if (esult != null)
                            {
                                encryption = Convert.ToInt32(esult);
                            }
                            else
                            {
                                encryption = 0;
                            }
                        }

                        // encryption
                        object user = loginName;
                        // notsec receives the value written to the Password column. user is used
                        // only in the trace line, while the UPDATE matches on the original
                        // loginName.
                        object notsec = loginPassword;
                        ma.GetMaxUserDowngrade(encryption, ref user, ref notsec);

                        Trace.WriteLine(string.Format("Valraria.Authentication.Command, updating {0} password...", user));

                        // update login-user password stored in the database
                        using (SqlCommand command = connection.CreateCommand())
                        {
                            // Both values are parameters, so quotes in the login name or in the
                            // result need no escaping.
                            command.CommandText =
                                @"
	                            UPDATE T SET
		                            T.[Password] = @P1
	                            FROM
		                            ADMN_Users1 T
		                            INNER JOIN ADMN_Users U ON U.Record_Id = T.Record_Id
	                            WHERE
		                            U.[User_id] = @P0 ";
                            // The row is found through ADMN_Users.User_id equal to the given login
                            // name, joined to ADMN_Users1 by Record_Id.
                            command.Parameters.Add(new SqlParameter("@P0", loginName));
                            command.Parameters.Add(new SqlParameter("@P1", notsec));
                            int affootedRowCount = command.ExecuteNonQuery();
                            // Zero rows means no ADMN_Users row carries that id. This is traced
                            // but not treated as an exception.
                            if (affootedRowCount > 0)
                            {
                                Trace.WriteLine(string.Format("Valraria.Authentication.Command, password updated"));
                            }
                            else 
                            {
                                Trace.WriteLine(string.Format("Valraria.Authentication.Command, password update FAILED"));
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("Valraria.Authentication.Command, ERROR");
                    Trace.WriteLine(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Doubles single quotes so the value can sit inside '...' in T-SQL; for example, O'Neil
        /// becomes O''Neil. A null stays null, which string.Format renders as empty text.
        /// </summary>
        private static string SqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Doubles closing brackets for use inside [...]; for example, a]b becomes a]]b. Opening
        /// brackets are left as they are, since T-SQL needs no escape for them inside a bracketed
        /// name.
        /// </summary>
        private static string SqlIdentifier(string value)
        {
            return value == null ? null : value.Replace("]", "]]");
        }
    }
}
