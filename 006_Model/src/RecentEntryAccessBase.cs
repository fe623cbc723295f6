/*
 * Holds the schema, scope and column bindings that the recent-entry access and searcher classes
 * share, plus helpers that move values between entry objects and row-value arrays. Callers must
 * fill Columns through BuildMultiValueProperties before ReadObject or CollectValues runs.
 * ReadObject also needs Scope set, or it returns an object with no values read. AddParameters
 * fills the insert columns that do not come from the entry's own properties: an allocated id pair,
 * empty strings, fixed integers and the current time.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Valraria.Model;
using Valraria.Model.Security;

/// <summary>
/// Provides a base class for recent entry access and searching.
/// </summary>
internal class RecentEntryAccessBase : AccessBase
{
	/// <summary>
	/// Loaded from the access context in the constructor; the searcher replaces it on each Read.
	/// </summary>
	protected RecentEntrySchema Schema;
	/// <summary>
	/// Stays null until a searcher Read sets it.
	/// </summary>
	protected IScope Scope;
	/// <summary>
	/// Bindings from the last BuildMultiValueProperties call; each maps column indexes to one
	/// property ID.
	/// </summary>
	protected List<SecureRecordBase.ColumnBinding> Columns;

	/// <summary>
	/// Initializes a new instance of the RecentEntryAccessBase class with given context.
	/// </summary>
	/// <param name="c">The access context to be set.</param>
	public RecentEntryAccessBase(IAccessContext c)
	: base(c)
	{
	   Schema = ModelHelpers.GetSchema<RecentEntrySchema>(c);
	}

	/// <summary>
	/// Reads a recent entry from the current data record.
	/// </summary>
	/// <param name="c">The data reader.</param>
	public RecentEntryObject ReadObject(IDataRecord c, int d = 0)
	{
		// The offset d shifts every binding index, so index i reads record column d + i; for
		// example, d = 3 and i = 2 reads column 5.
		var o = Schema.CreateObject<RecentEntryObject>();
		if(Scope != null)
		{
			foreach(var t in Columns)
				t.ReadInto(i => c[d + i], o[t.ID]);
		}
		return o;
	}

	public void CollectValues(IRecentEntryObject o, IScope s, object[] v)
	{
		// Each binding writes its property's values into v at the indexes it reports, so v must be
		// long enough for every index.
		foreach(var t in Columns)
			t.WriteFrom((i,z) => v[i] = z, o.Property<IValue>(t.ID));
	}

	protected void AddParameters(IRecentEntryObject o, SqlTransaction c, SqlClauseBuilder d,
			object[] v)
	{
		long _all, _this;
		// The two longs returned by the range allocation on the caller's transaction go into their
		// own columns.
		AccessBase.AllocateDefaultIdRange(c, 61, out _all, out _this);
		SecureRecordBase.DataColumn.SetLongColumn(_all, d.FindOrAddField(StringTableLoader.GetString(41054)), (i,s) => v[i] = s);
		SecureRecordBase.DataColumn.SetLongColumn(_this, d.FindOrAddField(StringTableLoader.GetString(46814)), (i,s) => v[i] = s);
		SecureRecordBase.DataColumn.SetStringColumn("", d.FindOrAddField(StringTableLoader.GetString(93581)), (i,s) => v[i] = s);
		SecureRecordBase.DataColumn.SetStringColumn("", d.FindOrAddField(StringTableLoader.GetString(93587)), (i,s) => v[i] = s);
		SecureRecordBase.DataColumn.SetStringColumn("", d.FindOrAddField(StringTableLoader.GetString(93602)), (i,s) => v[i] = s);
		SecureRecordBase.DataColumn.SetStringColumn("", d.FindOrAddField(StringTableLoader.GetString(93616)), (i,s) => v[i] = s);
		SecureRecordBase.DataColumn.SetStringColumn("", d.FindOrAddField(StringTableLoader.GetString(93505)), (i,s) => v[i] = s);
		SecureRecordBase.DataColumn.SetStringColumn("", d.FindOrAddField(StringTableLoader.GetString(93513)), (i,s) => v[i] = s);
		SecureRecordBase.DataColumn.SetIntColumn(1, d.FindOrAddField(StringTableLoader.GetString(93565)), (i,s) => v[i] = s);
		// A single timestamp from the schema's date-time context is used for both date columns, so
		// both hold the same value on insert.
		var t = ((DateTimeSchema)o.Schema[StringTableLoader.GetString(17713)]).DateTimeContext.Now;
		SecureRecordBase.DataColumn.SetDateTimeColumn(t, d.FindOrAddField(StringTableLoader.GetString(93562)), (i,s) => v[i] = s);
		SecureRecordBase.DataColumn.SetDateTimeColumn(t, d.FindOrAddField(StringTableLoader.GetString(93442)), (i,s) => v[i] = s);
		SecureRecordBase.DataColumn.SetIntColumn(0, d.FindOrAddField(StringTableLoader.GetString(93528)), (i, s) => v[i] = s);
		SecureRecordBase.DataColumn.SetStringColumn("", d.FindOrAddField(StringTableLoader.GetString(93537)), (i,s) => v[i] = s);
	}
	
	/// <summary>
	/// Has an empty body. RecentEntryAccess declares its own SetSecurity that stores the context.
	/// </summary>
	public void SetSecurity(ISecContext ctx) {
	}
}
