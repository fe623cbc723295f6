/*
 * Static helpers that each open their own connection from the login string and address book key,
 * run one query, and return a single user or site setting. Every method catches any exception and
 * returns a fixed fallback (false, 0, null or an empty string), so callers cannot tell a failure
 * from a missing row. The user-specific queries bind the user id as VarChar under @userId.
 */
using System;
using System.Data.SqlClient;

namespace Valraria.Model.Access.Sql
{
    public static class LSHelper
    {
        /// <summary>
        /// This checks to see if a user is CEO/CFO
        /// </summary>
        /// <param name="sUserId"></param>
        /// <returns></returns>
        public static bool GetImGod(string loginstring, string AddressBookKey, string sUserId)
        {
            try
            {
                // The using blocks dispose the connection and command even when the method returns
                // early from inside them.
                using (var conn = DatabaseConnection.OpenConnection(DatabaseConnection.BuildConnectionString(loginstring, AddressBookKey, null)))
                using (var cmd = conn.Connection.CreateCommand())
                {
                    cmd.CommandText = StringTableLoader.GetString(17146);
                    cmd.Parameters.Add("@userId", System.Data.SqlDbType.VarChar).Value = sUserId;
                    object result = cmd.ExecuteScalar();
                    // A null, DBNull or non-Int32 result falls through to the false return below.
                    if (result is System.Int32)
                    {
                        // The result is treated as a bit mask and only bit 512 is tested; for
                        // example 515 & 512 = 512 gives true, while 511 & 512 = 0 gives false.
                        return ((int)(result) & 512) == 512;      // Is Chief Executive
                    }
                }   
            }
            catch (Exception)
            {
                // return false if error;
            }
                return false;
        }

        /// <summary>
        /// Get Fiscal Start
        /// </summary>
        /// <returns></returns>
        public static int GetFiscalStart(string loginstring, string AddressBookKey)
        {
            try
            {
                using (var conn = DatabaseConnection.OpenConnection(DatabaseConnection.BuildConnectionString(loginstring, AddressBookKey, null)))
                using (var cmd = conn.Connection.CreateCommand())
                {
                    cmd.CommandText = "SELECT hqt_fi_start FROM ms_settings";
                    // The second argument to ToInt32Value is 0, and an error opening the
                    // connection or running the query also yields 0 through the catch.
                    return SecureRecordBase.DataColumn.ToInt32Value(cmd.ExecuteScalar(), 0);
                }
            }
            catch
            {
                return 0;
            }
        }           

        /// <summary>
        /// Get Timezone and if selected Automatically adjust for Daylight Saving Time
        /// </summary>
        /// <param name="loginstring"></param>
        /// <param name="AddressBookKey"></param>
        /// <param name="sUserId"></param>
        /// <param name="autoAdjustDaylightSaving"></param>
        /// <returns></returns>
        public static string GetTimeZoneSetting(string loginstring, string AddressBookKey, string sUserId, ref bool autoAdjustDaylightSaving)
        {
            try
            {
                using (var conn = DatabaseConnection.OpenConnection(DatabaseConnection.BuildConnectionString(loginstring, AddressBookKey, null)))
                using (var cmd = conn.Connection.CreateCommand())
                {
                    cmd.CommandText = "SELECT hqt_timezone, hqi_daylight_time FROM ms_user_info WHERE hqs_user_upkey = @userId";
                    cmd.Parameters.Add("@userId", System.Data.SqlDbType.VarChar).Value = sUserId;
                    // Stays null when no user row matches, so the method returns null and leaves
                    // autoAdjustDaylightSaving as the caller passed it.
                    string retVal = null;
                    using (var reader = cmd.ExecuteReader())
                    {
                        if (reader.Read()) 
                        {
                            // A NULL time zone makes GetString throw, which skips the flag update
                            // and lands in the catch, returning null.
                            retVal = reader.GetString(0);
                            int autoadj = reader.GetInt32(1);
                            // Only a stored value of exactly 1 sets the flag true; 0 or any other
                            // number sets it false.
                            autoAdjustDaylightSaving = autoadj == 1;
                        }
                    }
                    return retVal;
                }
            }
            catch
            {
                // return null if error;
            }
            return null;
        }

        /// <summary>
        /// Valraria has two Date Format setting depending on level of add-in compliance.
        /// This function returns the correct setting 
        /// </summary>
        /// <param name="loginstring"></param>
        /// <param name="AddressBookKey"></param>
        /// <param name="sUserId"></param>
        /// <returns></returns>
        public static bool IsShortDateTimeFormatRequired(string loginstring, string AddressBookKey, string sUserId)
        {
            try
            {
                using (var conn = DatabaseConnection.OpenConnection(DatabaseConnection.BuildConnectionString(loginstring, AddressBookKey, null)))
                using (var cmd = conn.Connection.CreateCommand())
                {
                    // The inner query finds the site key of the user's address book row, and the
                    // outer query reads the flag for every row sharing that site, with ISNULL
                    // turning a missing flag into 0. If the inner query matches several rows SQL
                    // Server raises an error, which the catch turns into false.
                    cmd.CommandText = "SELECT ISNULL(hqi_msonlyptr, 0) from ms_addressbook_info where ms_site_key = (select ms_site_key from ms_addressbook_info where hqs_ab_upkey = @userId)";
                    cmd.Parameters.Add("@userId", System.Data.SqlDbType.VarChar).Value = sUserId;
                    bool retVal = false;
                    using (var reader = cmd.ExecuteReader())
                    {
                        // Only the first returned row is read, and only a value of exactly 1
                        // counts, so with several rows for the site the result depends on which
                        // row comes first.
                        if (reader.Read()) {
                            retVal = SecureRecordBase.DataColumn.ToInt32Value(reader[0], 0) == 1;
                        }
                        return retVal;
                    }
                }
            }
            catch
            {
                // return false if error;
            }
            return false;
        }


        /// <summary>
        /// Return Culture String for Client-side translations
        /// </summary>
        /// <param name="loginstring"></param>
        /// <param name="AddressBookKey"></param>
        /// <param name="sUserId"></param>
        /// <returns></returns>
        public static string GetCultureSetting(string loginstring, string AddressBookKey, string sUserId)
        {
            try
            {
                using (var conn = DatabaseConnection.OpenConnection(DatabaseConnection.BuildConnectionString(loginstring, AddressBookKey, null)))
                using (var cmd = conn.Connection.CreateCommand())
                {
                    cmd.CommandText = "SELECT hqt_culture FROM ms_user_info WHERE hqs_user_upkey = @userId";
                    cmd.Parameters.Add("@userId", System.Data.SqlDbType.VarChar).Value = sUserId;
                    // Starts empty so a missing user row returns an empty string rather than null;
                    // a NULL culture value throws in GetString and also ends in an empty string
                    // through the catch.
                    string retVal = "";
                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            retVal = reader.GetString(0);
                        }   
                    }
                    return retVal;
                }
            }
            catch
            {
                // return nothing if error.
            }
            return "";
        }
        
    }
}
