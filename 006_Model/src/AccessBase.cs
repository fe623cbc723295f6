using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Threading;
using Valraria.Model;
using Valraria.Model.Access;

/// <summary>
/// Base of the SQL access and searcher classes. It holds the access context, opens one SqlClient
/// connection to the context's database on first use and closes it on Dispose, answers the paging
/// contract of the searchers, and carries the shared helpers that number new records.
/// </summary>
internal class AccessBase : MxDisposable
{
	private DatabaseConnection database;

	public IAccessContext Context { get; protected set; }

	public AccessBase(IAccessContext context)
	{
		Context = context;
	}

	/// <summary>
	/// The connection is opened on first use with the string from BuildConnectionString.
	/// </summary>
	public SqlConnection Connection
	{
		get
		{
			if (database == null)
				database = DatabaseConnection.OpenConnection(BuildConnectionString());
			return database;
		}
	}

	protected virtual string BuildConnectionString()
	{
		return DatabaseConnection.BuildConnectionString(Context.LoginString, Context.AddressBookKey);
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && database != null)
		{
			database.Dispose();
			database = null;
		}
		base.Dispose(disposing);
	}

	#region Paging
	public virtual bool IsPagingSupported()
	{
		return false;
	}

	public virtual string GetNextPageKey(ReadOption options)
	{
		return null;
	}

	/// <summary>
	/// The page key holds the row offset of the page it starts. An absent key is the first page
	/// (offset 0); a key that does not decode to a non-negative offset is refused.
	/// </summary>
	protected bool TryGetPageOffset(ReadOption options, out int offset)
	{
		offset = 0;
		if (string.IsNullOrEmpty(options.PageKey))
			return true;
		string[] tokens;
		return MxKey.TryDecodeTokens(out tokens, options.PageKey) && int.TryParse(tokens[0], out offset) && offset >= 0;
	}

	/// <summary>
	/// The key of the page after the one just read, or null when that page was the last (fewer
	/// rows than a page) or the read was not paged.
	/// </summary>
	protected string GetPageKey(ReadOption options, int rowsRead)
	{
		int offset;
		if (options == null || !options.HasPaging || rowsRead < options.PageSize || !TryGetPageOffset(options, out offset))
			return null;
		return MxKey.JoinEncoded(offset + rowsRead);
	}
	#endregion

	/// <summary>
	/// Serializes writers of one kind across sessions: holds an exclusive SQL Server application lock
	/// named after the writer until disposed.
	/// </summary>
	internal class ProcessLock : IDisposable
	{
		private SqlConnection connection;
		private readonly string resource;

		public ProcessLock(SqlConnection connection, string name)
		{
			resource = name;
			using (var cmd = new SqlCommand("sp_getapplock", connection) { CommandType = CommandType.StoredProcedure })
			{
				cmd.Parameters.Add(new SqlParameter("@Resource", SqlDbType.NVarChar, 255) { Value = name });
				cmd.Parameters.Add(new SqlParameter("@LockMode", SqlDbType.NVarChar, 32) { Value = "Exclusive" });
				cmd.Parameters.Add(new SqlParameter("@LockOwner", SqlDbType.NVarChar, 32) { Value = "Session" });
				var result = cmd.Parameters.Add(new SqlParameter("@Result", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue });
				cmd.ExecuteNonQuery();
				// 0 and 1 are granted; negative values are timeouts, deadlocks and errors.
				if ((int)result.Value < 0)
					throw new MxSqlConnectionException(name);
			}
			this.connection = connection;
		}

		public void Dispose()
		{
			if (connection == null)
				return;
			using (var cmd = new SqlCommand("sp_releaseapplock", connection) { CommandType = CommandType.StoredProcedure })
			{
				cmd.Parameters.Add(new SqlParameter("@Resource", SqlDbType.NVarChar, 255) { Value = resource });
				cmd.Parameters.Add(new SqlParameter("@LockOwner", SqlDbType.NVarChar, 32) { Value = "Session" });
				cmd.ExecuteNonQuery();
			}
			connection = null;
		}
	}

	#region Record numbering
	// New records are numbered per file (FileNumber) in the table MX_ID_ALLOC (FILE_NUMBER int
	// primary key, DATA_MACHINE_ID bigint, SEQUENCE_NUMBER bigint); see sql/Valraria.Model.sql.

	/// <summary>
	/// Takes the next sequence number of a file inside the caller's transaction, with the data machine
	/// id that numbers it. The first call for a file starts it at 1 on data machine 1.
	/// </summary>
	public static bool AllocateDefaultIdRange(SqlTransaction transaction, int fileNumber, out long dataMachineId, out long sequenceNumber)
	{
		return AllocateId(transaction.Connection, transaction, fileNumber, out dataMachineId, out sequenceNumber);
	}

	private static bool AllocateId(SqlConnection connection, SqlTransaction transaction, int fileNumber, out long dataMachineId, out long sequenceNumber)
	{
		dataMachineId = 0;
		sequenceNumber = 0;
		using (var cmd = connection.CreateCommand())
		{
			cmd.Transaction = transaction;
			cmd.CommandText =
				"UPDATE MX_ID_ALLOC WITH (UPDLOCK, HOLDLOCK) SET SEQUENCE_NUMBER = SEQUENCE_NUMBER + 1 " +
				"OUTPUT inserted.DATA_MACHINE_ID, inserted.SEQUENCE_NUMBER WHERE FILE_NUMBER = @file; " +
				"IF @@ROWCOUNT = 0 INSERT INTO MX_ID_ALLOC (FILE_NUMBER, DATA_MACHINE_ID, SEQUENCE_NUMBER) " +
				"OUTPUT inserted.DATA_MACHINE_ID, inserted.SEQUENCE_NUMBER VALUES (@file, 1, 1);";
			cmd.Parameters.AddWithValue("@file", fileNumber);
			using (var reader = cmd.ExecuteReader())
			{
				do
				{
					if (reader.Read())
					{
						dataMachineId = Convert.ToInt64(reader[0]);
						sequenceNumber = Convert.ToInt64(reader[1]);
						return true;
					}
				} while (reader.NextResult());
			}
		}
		return false;
	}

	/// <summary>
	/// Numbers a new record of a file and returns its key id: the prefix followed by the data machine
	/// id and the sequence number, written in digits that have no zero, so that a caller may trim the
	/// '0' padding of a fixed-width id column without cutting into the key.
	/// </summary>
	public static string SaveFileRecord(SqlTransaction transaction, Valraria.Model.Access.Sql.FileNumber file, string entityName, string prefix)
	{
		long dataMachineId, sequenceNumber;
		if (!AllocateDefaultIdRange(transaction, (int)file, out dataMachineId, out sequenceNumber))
			throw new AccessSqlException(ErrorCode.AccessInvalidNewMaxId, entityName);
		return prefix + ToZeroFreeDigits(dataMachineId) + "-" + ToZeroFreeDigits(sequenceNumber);
	}

	/// <summary>
	/// Key id of the next record numbered under the given name and prefix, or null when none can be
	/// numbered.
	/// </summary>
	public static string FindFirstMatching(SqlTransaction transaction, string entityName, string prefix)
	{
		long dataMachineId, sequenceNumber;
		if (!AllocateDefaultIdRange(transaction, GetNameNumber(entityName), out dataMachineId, out sequenceNumber))
			return null;
		return prefix + ToZeroFreeDigits(dataMachineId) + "-" + ToZeroFreeDigits(sequenceNumber);
	}

	/// <summary>
	/// Next number of a named counter, taken on the command's connection and transaction.
	/// </summary>
	public static long NextIdentifier(SqlCommand command, string name)
	{
		return NextIdentifierForType(command, GetNameNumber(name));
	}

	/// <summary>
	/// Next sequence number of a file, taken on the command's connection and transaction.
	/// </summary>
	public static long NextIdentifierForType(SqlCommand command, int fileNumber)
	{
		long dataMachineId, sequenceNumber;
		if (!AllocateId(command.Connection, command.Transaction, fileNumber, out dataMachineId, out sequenceNumber))
			throw new AccessSqlException(ErrorCode.AccessInvalidNewMaxId, fileNumber.ToString());
		return sequenceNumber;
	}

	private static long lastTimestamp;

	/// <summary>
	/// UTC ticks, strictly increasing within this process, so two calls never return the same value.
	/// </summary>
	public static long GetUniqueTimestamp()
	{
		while (true)
		{
			long last = Interlocked.Read(ref lastTimestamp);
			long next = Math.Max(DateTime.UtcNow.Ticks, last + 1);
			if (Interlocked.CompareExchange(ref lastTimestamp, next, last) == last)
				return next;
		}
	}

	/// <summary>A key unique within this process: the prefix followed by a unique timestamp.</summary>
	protected static string GenerateUniqueKey(string prefix)
	{
		return prefix + GetUniqueTimestamp().ToString(System.Globalization.CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// A positive int-sized number: the seconds of the current day-span (five digits) followed by the
	/// last four digits of the given sequence number.
	/// </summary>
	public static long MakeTimestampWithSuffix(uint sequence)
	{
		long seconds = (long)(DateTime.UtcNow - new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
		return (seconds % 100000) * 10000 + sequence % 10000;
	}

	/// <summary>
	/// Stores the keys of an entity list as rows (EntityKey, EntityType) of the given working table,
	/// inside the caller's transaction. False when there is nothing to store.
	/// </summary>
	public static bool SaveKeyBlob(SqlTransaction transaction, string tableName, MxEntityKeyEnum2 keys, int entityType)
	{
		if (keys == null || string.IsNullOrEmpty(tableName))
			return false;
		using (var cmd = transaction.Connection.CreateCommand())
		{
			cmd.Transaction = transaction;
			cmd.CommandText = "INSERT INTO " + tableName + " (EntityKey, EntityType) VALUES (@key, @type)";
			var key = cmd.Parameters.Add("@key", SqlDbType.NVarChar, 64);
			cmd.Parameters.AddWithValue("@type", entityType);
			foreach (var k in keys)
			{
				if (k == null || !k.HasId)
					continue;
				key.Value = k.Id;
				cmd.ExecuteNonQuery();
			}
		}
		return true;
	}

	/// <summary>
	/// The names held in the first column of a table, compared without case.
	/// </summary>
	public static HashSet<string> GetAllowedNames(SqlConnection connection, string table)
	{
		var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		using (var cmd = connection.CreateCommand())
		{
			cmd.CommandText = "SELECT * FROM " + table;
			using (var reader = cmd.ExecuteReader())
			{
				while (reader.Read())
				{
					if (!reader.IsDBNull(0))
						names.Add(Convert.ToString(reader[0]));
				}
			}
		}
		return names;
	}

	/// <summary>
	/// Counters named rather than numbered get a number above the file numbers, fixed by the name.
	/// </summary>
	private static int GetNameNumber(string name)
	{
		int hash = 17;
		foreach (char ch in name ?? string.Empty)
			hash = unchecked(hash * 31 + char.ToUpperInvariant(ch));
		return 0x10000 + (hash & 0x3FFFFFFF) % 0x3FFF0000;
	}

	private const string ZeroFreeDigits = "123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";

	/// <summary>
	/// Bijective base-35: every positive number has one spelling, none of whose digits is '0'.
	/// </summary>
	private static string ToZeroFreeDigits(long value)
	{
		var sb = new StringBuilder();
		int b = ZeroFreeDigits.Length;
		while (value > 0)
		{
			long r = (value - 1) % b;
			sb.Insert(0, ZeroFreeDigits[(int)r]);
			value = (value - 1) / b;
		}
		return sb.ToString();
	}
	#endregion
}
