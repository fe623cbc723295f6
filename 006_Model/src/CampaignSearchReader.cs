/*
 * Runs a campaign query and streams the results as objects. Read checks read permission, builds
 * the SQL through CampaignFieldBuilder, keeps the open SqlDataReader, and stores the schema, scope
 * and accessors that ReadCampaign then uses. Enumerating advances that same reader and counts rows
 * in ReadCount, which GetNextPageKey turns into the next page key. Each Read disposes the previous
 * reader, and Dispose releases the last one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;

internal class CampaignSearchReader : CampaignSearchBase, ICampaignSearcher
{
	private ErrorCode lastErrorCode;
	protected int ReadCount;
	protected SqlDataReader reader;

	public ErrorCode LastErrorCode
	{
		get
		{
			return lastErrorCode;
		}
		protected set
		{
			lastErrorCode = value;
		}
	}

	public CampaignSearchReader(IAccessContext c, Action<ICampaignSearcher> d = null)
	: base(c)
	{
		// LastErrorCode stays Unknown2 until Read runs; the optional callback receives the
		// searcher after base setup.
		LastErrorCode = ErrorCode.Unknown2;
		d?.Invoke(this);
	}

	public bool Read(CampaignSchema schema, IScope scope, Clause q, int top)
	{
		return Read(schema, scope, q, new ReadOption(top));
	}

	public bool Read(CampaignSchema schema, IScope scope, Clause q, ReadOption options)
	{
		// Set first so that an exception while building or running the query leaves Unknown
		// instead of an earlier Ok.
		LastErrorCode = ErrorCode.Unknown;
		if (reader != null)
		{
			reader.Dispose();
		}
		if (Context.Security.CampaignSecHandler.CanRead() == false)
		{
			LastErrorCode = ErrorCode.ReadAccessDenied;
			return false;
		}
		using (var c = Connection.CreateCommand())
		{
			var offset = 0;
			string e;
			string d;
			string orderBy;
			var h = new StringBuilder(1024);
			var builder = new CampaignFieldBuilder(Context, c, StringTableLoader.GetString(41132));
			builder.ApplyReadOption(options, scope);
			Accessors = builder.BuildMultiValueProperties(schema, scope);
			e = builder.ToSqlWithOption(q, options);
			d = builder.BuildGroupByList(schema, options);
			orderBy = builder.BuildOrderByClause(schema, options);
			if (options.HasPaging)
			{
				// Without an order-by or a usable offset, paging falls back to the first page:
				// with PageSize 50, Top becomes 50 and PageSize 0.
				if (string.IsNullOrEmpty(orderBy) || TryGetPageOffset(options, out offset) == false)
				{
					options.Top = options.PageSize;
					options.PageSize = 0;
				}
			}
			builder.AppendHeaderSql(h);
			builder.AppendSelectWithOptions(h, options);
			builder.AppendTableHeader(h);
			builder.AppendBlock2(h, e);
			builder.AppendClause(h, d);
			builder.AppendIndentedLine(h, orderBy, options.PageSize, offset);
			builder.AppendFooterSql(h);
			c.CommandText = h.ToString();
			reader = c.ExecuteReader();
		}
		Schema = schema;
		Scope = scope;
		// ReadCount restarts at 0 so page keys count only rows of this query.
		ReadCount = 0;
		LastErrorCode = ErrorCode.Ok;
		return reader.HasRows;
	}

	public override bool IsPagingSupported()
	{
		return SqlClauseBuilder.IsVersionAtMost(Connection.ServerVersion, StringTableLoader.GetString(46451));
	}

	public override string GetNextPageKey(ReadOption options)
	{
		return GetPageKey(options, ReadCount);
	}

	public IEnumerator<ICampaignObject> GetEnumerator()
	{
		// The reader is forward-only, so a second enumeration continues from where the first
		// stopped, and items may be null when ReadCampaign rejects a key.
		while (reader != null && reader.Read())
		{
			ReadCount++;
			var i = ReadCampaign(reader);
			yield return i;
		}
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			if (reader != null)
			{
				reader.Dispose();
			}
		}
		base.Dispose(disposing);
	}
}
