/*
 * Runs a note query against SQL Server and exposes the result rows as a forward-only sequence of
 * note objects. Read checks the read privilege, builds the SQL text with SqlQueryBuilder and
 * executes it. It keeps the open SqlDataReader on the instance. Enumerating drains that reader
 * through ReadNote and counts rows in rowCount, which GetNextPageKey uses to derive the next page
 * key. Dispose releases the reader.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;

internal class NoteAccess3 : NoteLoader, INoteSearcher, IEnumerable<INoteObject>
{
	internal NoteAccess3(IAccessContext context, Action<INoteSearcher> onlyWith = null)
		: base(context)
	{
		LastErrorCode = ErrorCode.Unknown2;
		if (onlyWith != null)
			onlyWith(this);
	}

	/// <summary>
	/// Unknown2 until the first Read. Read sets Unknown on entry, ReadAccessDenied when the
	/// privilege is missing, and Ok only once the reader is open, so an exception during building
	/// or execution leaves Unknown.
	/// </summary>
	public ErrorCode LastErrorCode { get; protected set; }

	public bool Read(NoteSchema schema, IScope scope, Clause q, int top)
	{
		return Read(schema, scope, q, new ReadOption(top));
	}

	public bool Read(NoteSchema schema, IScope scope, Clause q, ReadOption options)
	{
		LastErrorCode = ErrorCode.Unknown;
		// This runs before the privilege check, so a malformed logical clause throws even for a
		// caller who may not read notes.
		bool isTouchedClause = ValidateLogicalClause(q);
		if (!Context.Security.Privilege.ReadNotes)
		{
			LastErrorCode = ErrorCode.ReadAccessDenied;
			return false;
		}

		using (var command = this.Connection.CreateCommand())
		{
			int prePagesCount = 0;
			var sqlFilter = string.Empty;

			var sb = new StringBuilder(1024);
			var builder = new SqlQueryBuilder(Context, command, StringTableLoader.GetString(61028));
			builder.ApplyReadOption(options, scope);

			this.Fields = builder.BuildMultiValueProperties(schema, scope);

			// For a multi-branch logical clause, each branch's filter goes into its own sub-select
			// below. The outer filter is then built only from the current user id, and is left
			// empty when Context.ImGod is set.
			if (isTouchedClause)
			{
				if (!Context.ImGod)
					sqlFilter = builder.BuildUserFilter(Context.CurrentUserId);
			}
			else
				sqlFilter = builder.ToSqlWithOption(q, options);

			var groupBy = builder.BuildGroupByList(schema, options);
			var paging = builder.BuildOrderByClause(schema, options);
			// Paging falls back to a plain row limit when there is no ORDER BY text or no page
			// offset can be derived. For example, PageSize 50 becomes Top 50 and PageSize 0, and
			// prePagesCount stays 0.
			if (options.HasPaging)
			{
				if (string.IsNullOrEmpty(paging) ||
					!TryGetPageOffset(options, out prePagesCount))
				{
					options.Top = options.PageSize;
					options.PageSize = 0;
				}
			}

			builder.AppendSelectWithOptions(sb, options);
			if (!isTouchedClause)
				builder.AppendTableHeader(sb);
			else
			{
				var lc = (LogicalClause)q;
				var sqls = new List<string>();
				var pres = new List<string>();
				var pfs = new List<string>();

				var tableIndex = 1;
				foreach (Clause cc in lc.Clauses)
				{
					var subBuilder = new SqlQueryBuilder(Context, command, string.Format(StringTableLoader.GetString(184714), tableIndex));
					sqls.Add(string.Format(StringTableLoader.GetString(177076), tableIndex, tableIndex, tableIndex, tableIndex
						, tableIndex, tableIndex, tableIndex, tableIndex
						, tableIndex, tableIndex, tableIndex, tableIndex
						, tableIndex, tableIndex, tableIndex, tableIndex));

					var pre = new StringBuilder();
					subBuilder.AppendSelectList(pre, StringTableLoader.GetString(176753) + subBuilder.ClauseContext.ToSqlText(), false);
					pres.Add(StringTableLoader.GetString(16626) + pre.ToString());
					pfs.Add(StringTableLoader.GetString(176753) + subBuilder.ToSql(cc));

					++tableIndex;
				}

				sb.Append(StringTableLoader.GetString(176764));
				sb.AppendLine();

				// The three lists are filled in step, so index i holds one branch's header, select
				// list and filter. The separator goes only between branches, so three branches get
				// two separators.
				for (int i = 0; i < sqls.Count; i++)
				{
					sb.AppendLine(sqls[i]);
					sb.Append(pres[i]);
					sb.AppendLine(StringTableLoader.GetString(176763));
					sb.Append(pfs[i]);
					if (i < sqls.Count - 1)
					{
						sb.AppendLine();
						sb.AppendLine(StringTableLoader.GetString(176643));
					}
				}
				sb.AppendLine(StringTableLoader.GetString(145223) + builder.ClauseContext.Alias);
			}

			builder.AppendBlock2(sb, sqlFilter);
			builder.AppendClause(sb, groupBy);
			builder.AppendIndentedLine(sb, paging, options.PageSize, prePagesCount);

			command.CommandText = sb.ToString();
			// The reader outlives the disposed command; it is held on the instance and released by
			// the next Read or in Dispose.
			if (reader != null)
			{
				reader.Dispose();
				reader = null;
			}
			reader = command.ExecuteReader();
		}
		this.Schema = schema;
		this.Scope = scope;

		this.rowCount = 0;

		LastErrorCode = ErrorCode.Ok;
		return reader.HasRows;
	}

	/// <summary>
	/// Returns true only for a LogicalClause whose OP matches the table entry, and throws
	/// QueryInvalid if such a clause has fewer than two branches. Null and any other clause return
	/// false and are translated as a whole.
	/// </summary>
	internal bool ValidateLogicalClause(Clause clause)
	{
		var logical = clause as LogicalClause;
		if (logical == null)
			return false;

		if (!ModelHelpers.SysString.Equal(clause.OP, StringTableLoader.GetString(176663)))
			return false;

		if (logical.Clauses.Count < 2)
			throw new SqlFieldlessQueryException(ErrorCode.QueryInvalid, StringTableLoader.GetString(176663));

		return true;
	}

	public override bool IsPagingSupported()
	{
		return SqlClauseBuilder.IsVersionAtMost(Connection.ServerVersion, StringTableLoader.GetString(46451));
	}

	public override string GetNextPageKey(ReadOption options)
	{
		return GetPageKey(options, rowCount);
	}

	#region IEnumerable
	/// <summary>
	/// Continues from the reader's current position rather than restarting, and yields nothing
	/// before the first Read. rowCount rises only when the next row is requested, so a row after
	/// which the consumer stops is not counted.
	/// </summary>
	public IEnumerator<INoteObject> GetEnumerator()
	{
		if (reader != null)
			while (reader.Read())
			{
				yield return ReadNote(reader, 0);
				++rowCount;
			}
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
	#endregion

	#region IDisposable
	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			if (reader != null)
				reader.Dispose();
		}

		base.Dispose(disposing);
	}

	protected int rowCount;
	protected SqlDataReader reader;
	#endregion
}
