/*
 * Runs a case search in two stages. An inner `ICaseSearcher` finds matching cases with only the
 * `"Case"` scope. Then, for each hit, one shared `CaseRecord` in search mode clears itself,
 * reloads that case by key and builds a new object limited to the caller's scope. `SetSecurity`
 * should come before `Read`, because `Read` passes `security` to the inner searcher it creates.
 * `Read` must succeed before enumeration yields anything.
 */
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Access.Sql;
using Valraria.Model.Query;
using Valraria.Model.Security;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

/// <summary>
/// Read cases from database.
/// </summary>
class
	CaseSearch
	:
	AccessBase
	,
	ICaseSearcher
{
	protected ISecContext security;
	protected IScope scope;
	protected ICaseSearcher searcher;
	protected CaseRecord mData;
	protected ReadOption readOption;

	#region 

	public
	ErrorCode
	LastErrorCode
	{
		get
		{
			// Before any `Read` there is no inner searcher, so `Unknown2` is reported.
			if (this.searcher != null) {
				return this.searcher.LastErrorCode;
			}
			return ErrorCode.Unknown2;
		}
	}

	#endregion

	#region Constructor

	public CaseSearch(IAccessContext c, Action<Valraria.Model.Access.ICaseSearcher> d) :base(c)
	{
		if (d != null)
		{
			d(this);
		}
	}

	#endregion

	#region SetSecurity

	public 
	void
	SetSecurity(
		ISecContext ctx
	)
	{
		this.security = ctx;
	}

	#endregion

	#region Logic

	public
	bool
	Read(
		CaseSchema schema,
		IScope scope,
		Valraria.Model.Query.Clause q,
		int top
	)
	{
		return this.Read(schema, scope, q, new ReadOption(top));
	}

	public
	bool
	Read(
		CaseSchema schema,
		IScope scope,
		Valraria.Model.Query.Clause q,
		ReadOption options
	)
	{
		{
			CaseSearch c = this;
			var d = options;

			// Each `Read` disposes the previous searcher and record, so only the latest search can
			// be enumerated.
			if (this.searcher != null) { this.searcher.Dispose(); this.searcher = null; }
			if (this.mData != null) { this.mData.Dispose(); this.mData = null; }
			this.searcher = this.Context.CreateAccess<Valraria.Model.Access.ICaseSearcher>((e) => { e.SetSecurity(c.security); }, "scasear");
			// If the inner read fails, `scope`, `readOption` and `mData` are not replaced.
			if (!this.searcher.Read(schema, new Valraria.Model.Scope("Case"), q, d))
			{
				return false;
			}
			this.scope = scope;
			this.readOption = d;
		}
		// The record reads columns in search mode with the caller's `DefaultMode` and is bound
		// once to the caller's scope.
		this.mData = new CaseRecord(this.Context, schema)
		{
			Creator = () =>
			{
				return new EntryCreator(this.Context, true)
				{
					SearchMode = true, DefaultMode = options.DefaultMode
				};
			},
			UdfCreator = () =>
			{
				return new ClientCodeTable(this.Context, true);
			}
		};
		this.mData.ApplyScope(scope);

		return true;

	}

	#endregion

	#region IsPagingSupported

	public override bool IsPagingSupported()
	{
		if (this.searcher == null)
		{
			return false;
		}
		return this.searcher.IsPagingSupported();
	}

	#endregion

	#region GetNextPageKey
	public override string GetNextPageKey(Valraria.Model.Access.ReadOption options)
	{
		if (this.searcher == null)
		{
			return null;
		}
		return this.searcher.GetNextPageKey(options);
	}

	#endregion

	#region Enumerate
	public IEnumerator<ICaseObject> GetEnumerator()
	{
		if (this.searcher != null)
		{
			foreach (var d in this.searcher)
			{
				yield return this.LoadCaseObject(d);
			}
		}
	}

	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
	{
		return this.GetEnumerator();
	}


	#endregion

	internal ICaseObject LoadCaseObject(Valraria.Model.ICaseObject c)
	{
		// The shared record is cleared and refilled for every row. A null is returned when the key
		// no longer yields a row.
		CaseRecord d = this.mData;
		d.Clear();
		if (!this.mData.TryRead(this.Connection, null, c.Key, this.readOption))
		{
			return null;
		}
		return this.mData.BuildCaseObject(c, this.scope, this.readOption);
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			CaseRecord d = this.mData;
			if (d != null)
			{
				this.mData.Dispose();
			}
			if (this.searcher != null)
			{
				this.searcher.Dispose();
			}
		}

		base.Dispose(disposing);
	}
}
