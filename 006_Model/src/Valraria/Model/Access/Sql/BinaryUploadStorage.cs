/*
 * Stores, reads and deletes byte blobs keyed by ID in a BINARYDATA table. Storing opens its own
 * connection and first purges blobs created seven or more days earlier, so a blob remains until
 * the first store made after it is seven days old. Reading and deleting run on a connection the
 * caller supplies.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using Valraria.Model;
using Valraria.Model.Access.Sql;

namespace Valraria.Model.Access.Sql
{
	public class BinaryUploadStorage
	{
		public static MemoryStream LookupBinaryData(
			SqlConnection Connection,
			String BinaryDataId)
		{
			SqlCommand cmd = Connection.CreateCommand();
			cmd.CommandText =
				"SELECT [BINARYDATA] " +
				"FROM [BINARYDATA] WHERE [ID]=@p1";
			// A timeout of 0 lets the command wait without limit.
			cmd.CommandTimeout = 0;
			cmd.Parameters.AddWithValue("@p1", BinaryDataId);
			MemoryStream ms = null;
			// ExecuteScalar yields null when no row has this ID, and the method then returns null
			// instead of a stream.
			object r = cmd.ExecuteScalar();
			while (r != null)
			{
				ms = new MemoryStream((byte[])r);
				break;
			}
			return ms;
		}

		public static void StoreBinaryData(
			String loginString,
			String AddressBookKey,
			String BinaryDataId,
			MemoryStream ms)
		{
			using (var ctx = DatabaseConnection.OpenConnection(DatabaseConnection.BuildConnectionString(loginString, AddressBookKey, null)))
			{
				SqlCommand cmd = ctx.Connection.CreateCommand();
				cmd.CommandText =
					"DELETE FROM [BINARYDATA] WITH" +
					"(ROWLOCK, READPAST) " +
					"WHERE [DATECREATED]<=@p1 ";
				cmd.CommandTimeout = 0;
				cmd.Parameters.AddWithValue("@p1",
					DateTime.UtcNow.AddDays(-7.0));
				cmd.ExecuteNonQuery();

				// now store the sucker
				SqlCommand cmd2 = ctx.Connection.CreateCommand();
				cmd2.CommandText =
					"INSERT INTO [BINARYDATA]" +
					"([ID],[DATECREATED],[BINARYDATA]) " +
					"VALUES (@p1,@p2,@p3)";
				cmd2.CommandTimeout = 0;
				cmd2.Parameters.AddWithValue("@p1",
					BinaryDataId);
				cmd2.Parameters.AddWithValue("@p2",
					DateTime.UtcNow);
				cmd2.Parameters.AddWithValue("@p3",
					ms.ToArray());
				cmd2.ExecuteNonQuery();
			}
		}

		public static void DeleteBinaryData(
			SqlConnection Connection,
			String BinaryDataId)
		{
			SqlCommand cmd = Connection.CreateCommand();
			cmd.CommandText =
				"DELETE FROM [BINARYDATA] " +
				"WHERE [ID]=@p1";
			cmd.CommandTimeout = 0;
			cmd.Parameters.AddWithValue("@p1", BinaryDataId);
			cmd.ExecuteNonQuery();
		}
	}
}
