/*
 * Opens SQL Server connections for an access context and owns them until disposal.
 * BuildConnectionString decodes the address-book key into tokens and reads server and database
 * from the second token. It then picks integrated security or stored credentials, and a caller
 * callback can adjust the builder last. OpenForAccessContext feeds that string to OpenConnection,
 * which opens the connection and checks its state before wrapping it. SelectConnectionString
 * returns a configured string instead, and a nested class wraps the sp_getapplock and
 * sp_releaseapplock procedures on a given connection.
 */
#pragma warning disable 1591
using System;
using System.Data;
using System.Data.Odbc;
using System.Data.SqlClient;
using Valraria.Model;

internal sealed class DatabaseConnection : MxDisposable
{
	/// <summary>
	/// The wrapped connection; it is null for instances made by the public constructor and after
	/// Dispose.
	/// </summary>
	private System.Data.SqlClient.SqlConnection _connection;

	public System.Data.SqlClient.SqlConnection Connection { get { return _connection; } }

	public DatabaseConnection()
	{
		_connection = null;
	}

	private DatabaseConnection(System.Data.SqlClient.SqlConnection conn, LockHolder cont)
	{
		_connection = conn;
	}

	/// <summary>
	/// Lets the wrapper be passed wherever a SqlConnection is expected; a disposed wrapper converts
	/// to null, and a null wrapper throws NullReferenceException.
	/// </summary>
	public static implicit operator System.Data.SqlClient.SqlConnection(DatabaseConnection conn)
	{
		return conn._connection;
	}

	/// <summary>
	/// Expects the key to decode to at least two tokens, the second an ODBC-style connection
	/// string; for "server=DB1;database=Sales" the result is "Sales".
	/// </summary>
	internal static string ExtractDatabaseName(string key)
	{
		string[] pair = null;
		MxKey.TryDecodeTokens(out pair, key);

		var csb = new OdbcConnectionStringBuilder { ConnectionString = pair[1] };
		return csb["database"] as string;
	}

	/// <summary>
	/// The callback runs after every other setting, so it can override server, catalog,
	/// authentication or credentials.
	/// </summary>
	public static string BuildConnectionString(string sqlLogin, string addressBookKey, Action<System.Data.SqlClient.SqlConnectionStringBuilder> csbSetup = null)
	{
		System.Data.SqlClient.SqlConnectionStringBuilder builder = new System.Data.SqlClient.SqlConnectionStringBuilder();

		// The login "sa" gets integrated Windows security and the stored credentials are not read;
		// the match is case-sensitive.
		bool trusted = sqlLogin == "sa";

		string[] pair = null;
		MxKey.TryDecodeTokens(out pair, addressBookKey);

		OdbcConnectionStringBuilder dbInfo = new OdbcConnectionStringBuilder { ConnectionString = pair[1] };

		// Set up the connection string.
		builder.ApplicationName = "Valraria.Model";
		// The builder's keyword lookup ignores case, so "Server=" and "server=" both supply the
		// data source.
		builder.DataSource = dbInfo["server"] as string;
		builder.InitialCatalog = dbInfo["database"] as string;

		if (trusted)
		{
			builder.IntegratedSecurity = true;
		}
		else
		{
			// The string match is ordinal and case-sensitive: "HOST\SQLEXPRESS" selects this
			// authentication, "host\sqlexpress" does not.
			if (builder.DataSource.Contains(@"\SQLEXPRESS"))
			{
				builder.Authentication = SqlAuthenticationMethod.ActiveDirectoryPassword;
			}

			string user = null;
			string pass = null;
			// The credential call must run inside the pushed activation context, and the pop takes
			// the same cookie the push returned.
			IntPtr cookie = RegFreeCOM.PushActivationContext();
			MxToken.GetSystemCredentials(ref user, ref pass);
			RegFreeCOM.PopActivationContext(cookie);
			builder.UserID = user;
			builder.Password = pass;
		}

		if (csbSetup != null)
		{
			csbSetup(builder);
		}

		// The result is the builder's full connection string, including any changes the callback
		// made.
		return builder.ToString();
	}

	/// <summary>
	/// Uses the same "sa" login rule as BuildConnectionString: that login gets the second
	/// configured string, all others the first.
	/// </summary>
	public static string SelectConnectionString(IAccessContext ctx)
	{
		// Both values start empty, so a value the configuration call leaves unset comes back as an
		// empty string.
		string connection = "";
		string sConn = "";
		IntPtr cookie = RegFreeCOM.PushActivationContext();
		MxToken.GetMaConfigConnectionStrings(ref connection, ref sConn);
		RegFreeCOM.PopActivationContext(cookie);

		if (ctx.LoginString == "sa")
		{
			return sConn;
		}
		else
		{
			return connection;
		}
	}

	/// <summary>
	/// The returned wrapper owns the connection, and disposing the wrapper disposes it; Open throws
	/// for an unreachable server or a login the server refuses.
	/// </summary>
	public static DatabaseConnection OpenConnection(string connectionString)
	{
		System.Data.SqlClient.SqlConnection connection = new System.Data.SqlClient.SqlConnection(connectionString);
		if (connection == null)
			throw new MxSqlConnectionException();

		connection.Open();

		if (connection.State != ConnectionState.Open)
			throw new MxSqlConnectionException(connection.State.ToString());

		LockHolder holder = null;
		return new DatabaseConnection(connection, holder);
	}

	/// <summary>
	/// Chains BuildConnectionString into OpenConnection using the context's login and address-book
	/// key.
	/// </summary>
	public static DatabaseConnection OpenForAccessContext(IAccessContext context, Action<System.Data.SqlClient.SqlConnectionStringBuilder> csbSetup = null)
	{
		return OpenConnection(BuildConnectionString(context.LoginString, context.AddressBookKey, csbSetup));
	}

	/// <summary>
	/// The field is cleared after disposal, so a second Dispose call skips the connection.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			System.Data.SqlClient.SqlConnection conn = _connection;
			if (conn != null)
			{
				_connection.Dispose();
				_connection = null;
			}
		}

		base.Dispose(disposing);
	}

	/// <summary>
	/// Holds the handle that sp_getapplock returns for resource "MX-CON" and releases it on the
	/// same connection in Dispose.
	/// </summary>
	private class LockHolder : MxDisposable
	{
		private System.Data.SqlClient.SqlConnection _c;
		private byte[] _k;

		/// <summary>
		/// Returns null instead of throwing when the lock cannot be obtained.
		/// </summary>
		public static LockHolder Acquire(System.Data.SqlClient.SqlConnection conn)
		{
			byte[] k = null;
			if (!TryGetAppLock(conn, out k))
			{
				return null;
			}
			return new LockHolder(conn, k);
		}

		protected LockHolder(System.Data.SqlClient.SqlConnection conn, byte[] k)
		{
			_c = conn;
			_k = k;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_k != null)
				{
					ReleaseAppLock(_c, _k);
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Any exception from the call is swallowed and reported as false with a null handle.
		/// </summary>
		private static bool TryGetAppLock(System.Data.SqlClient.SqlConnection conn, out byte[] k)
		{
			using (var cmd = new System.Data.SqlClient.SqlCommand("sp_getapplock", conn) { CommandType = CommandType.StoredProcedure })
			{
				cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@Resource", System.Data.SqlDbType.NVarChar) { Value = "MX-CON" });
				cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@LockMode", System.Data.SqlDbType.NVarChar) { Value = "Exclusive" });
				cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@LockOwner", System.Data.SqlDbType.Bit) { Value = true });
				cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@AppLockHandle", System.Data.SqlDbType.VarBinary, 50) { Direction = ParameterDirection.InputOutput });
				try
				{
					cmd.ExecuteNonQuery();
					// A DBNull output fails this cast, and the catch below turns that into a null
					// handle as well.
					k = (byte[])cmd.Parameters["@AppLockHandle"].Value;
				}
				catch { k = null; }
			}

			return k != null;
		}

		/// <summary>
		/// Unlike acquisition, errors from the release call propagate to whoever disposes the
		/// holder.
		/// </summary>
		private static void ReleaseAppLock(System.Data.SqlClient.SqlConnection conn, byte[] handle)
		{
			using (var cmd = new System.Data.SqlClient.SqlCommand("sp_releaseapplock", conn) { CommandType = CommandType.StoredProcedure })
			{
				cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter("@AppLockHandle", System.Data.SqlDbType.VarBinary, 50) { Value = handle });
				cmd.ExecuteNonQuery();
			}
		}
	}
}
#pragma warning restore 1591
