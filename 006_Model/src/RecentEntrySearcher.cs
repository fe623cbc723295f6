/*
 * Runs a recent-entry query and exposes the rows as a lazily read sequence of entry objects. Read
 * executes the select with its where and order blocks, keeps the open reader, and stores the
 * schema and scope that ReadObject needs to map each row. Enumeration must follow a Read. Each
 * Read disposes the previous reader, and Dispose releases the last one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;

/// <summary>
/// Provides a SQL-based implementation for IRecentEntrySearcher.
/// </summary>
internal class RecentEntrySearcher : RecentEntryAccessBase, IRecentEntrySearcher, ISearcher<IRecentEntryObject>, IEnumerable<IRecentEntryObject>
{
	protected SqlDataReader Reader;

	/// <summary>
	/// Starts as Unknown2, is Unknown while a Read runs, and becomes Ok only after the query
	/// executes, so an exception leaves it at Unknown.
	/// </summary>
	public ErrorCode LastErrorCode { get; protected set; }

	internal RecentEntrySearcher(IAccessContext c, Action<IRecentEntrySearcher> d = null)
	: base(c)
	{
		LastErrorCode = ErrorCode.Unknown2;
		// The optional callback receives the instance after base construction.
		if(d != null)
			d(this);
	}

	public bool Read(RecentEntrySchema schema, IScope scope, Clause q, ReadOption option)
	{
		LastErrorCode = ErrorCode.Unknown;
		using(var c = Connection.CreateCommand())
		{
			var sb = new StringBuilder(1024);
			var a = new SqlFieldMapper2(Context, c, StringTableLoader.GetString(61028));
			// build select clause
			Columns = a.BuildMultiValueProperties(schema, scope);
			string w = a.ToSql(q);	// build where clause
			string ord = a.BuildOrderByClause(schema, option);
			a.AppendSelect(sb);
			a.AppendTableHeader(sb);
			a.AppendBlock2(sb, w);
			a.AppendBlock(sb, ord);
			// run query
			c.CommandText = sb.ToString();
			// The earlier reader is released before it is replaced. The new reader outlives the
			// command's using block and stays open for enumeration.
			if(Reader != null)
				Reader.Dispose();
			Reader = c.ExecuteReader();
		}
		Schema = schema;
		Scope = scope;
		LastErrorCode = ErrorCode.Ok;
		return Reader.HasRows;
	}

	public IEnumerator<IRecentEntryObject> GetEnumerator()
	{
		// Continues from the reader's current position, so the rows can be enumerated only once
		// per Read.
		while(Reader.Read())
			yield return ReadObject(Reader);
	}
	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
	protected override void Dispose(bool disposing)
	{
		if(disposing)
		{
			if(Reader != null)
				Reader.Dispose();
		}
		base.Dispose(disposing);
	}
}
