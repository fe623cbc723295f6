/*
 * Maps lowercase external column names to eight internal column names and declares the SQL type of
 * each column. ResolveColumnName translates a name, OnBeforeBuild requires all eight columns, and
 * CreateField builds the column object for each one. Three of these names come from the same
 * string-table entries that LoadMachineRows in MachineAccessState asks its store for.
 */
using Valraria.Model;
internal class MachineQueryBuilder : UdfFieldQueryBase
{
	public MachineQueryBuilder(Valraria.Model.IAccessContext context, System.Data.SqlClient.SqlCommand sqlCommand, string idType = "A")
		: base(context, sqlCommand, StringTableLoader.GetString(34565), idType)
	{
	}

	/// <summary>
	/// The name is lowered with ModelHelpers.ToSysLower before comparing, so mixed-case input
	/// matches. An unmatched name returns null.
	/// </summary>
	protected override string ResolveColumnName(string columnName)
	{
		string lowerName = ModelHelpers.ToSysLower(columnName);
		if (lowerName == StringTableLoader.GetString(46830))
		{
			return StringTableLoader.GetString(33363);
		}
		if (lowerName == StringTableLoader.GetString(41054))
		{
			return StringTableLoader.GetString(33732);
		}
		if (lowerName == StringTableLoader.GetString(46814))
		{
			return StringTableLoader.GetString(33748);
		}
		if (lowerName == StringTableLoader.GetString(73387))
		{
			return StringTableLoader.GetString(46590);
		}
		if (lowerName == StringTableLoader.GetString(73403))
		{
			return StringTableLoader.GetString(46536);
		}
		if (lowerName == StringTableLoader.GetString(73298))
		{
			return StringTableLoader.GetString(46567);
		}
		if (lowerName == StringTableLoader.GetString(46756))
		{
			return StringTableLoader.GetString(36174);
		}
		if (lowerName == StringTableLoader.GetString(73321))
		{
			return StringTableLoader.GetString(73328);
		}
		return null;
	}

	/// <summary>
	/// Requires exactly the eight columns that ResolveColumnName can return, and removeKeys does
	/// not affect this.
	/// </summary>
	public override void OnBeforeBuild(bool removeKeys = true)
	{
		RequireField(StringTableLoader.GetString(33363));
		RequireField(StringTableLoader.GetString(33732));
		RequireField(StringTableLoader.GetString(33748));
		RequireField(StringTableLoader.GetString(46590));
		RequireField(StringTableLoader.GetString(46536));
		RequireField(StringTableLoader.GetString(46567));
		RequireField(StringTableLoader.GetString(36174));
		RequireField(StringTableLoader.GetString(73328));
	}

	/// <summary>
	/// Four columns are Decimal and three are Int, all built with false and -1. The remaining one
	/// is VarChar and is the only column built with true and 12. Any other name throws
	/// NotImplementedException with the name in the message, so a name added to ResolveColumnName
	/// also needs a branch here.
	/// </summary>
	protected override SecureRecordBase.DataColumn CreateField(string columnName, int primaryLevel)
	{
		if (columnName == StringTableLoader.GetString(33748) || columnName == StringTableLoader.GetString(33732) || columnName == StringTableLoader.GetString(46536) || columnName == StringTableLoader.GetString(46567))
		{
			return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)ClauseContext, columnName, primaryLevel, System.Data.SqlDbType.Decimal, false, -1);
		}
		if (columnName == StringTableLoader.GetString(33363))
		{
			return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)ClauseContext, columnName, primaryLevel, System.Data.SqlDbType.Int, false, -1);
		}
		if (columnName == StringTableLoader.GetString(46590) || columnName == StringTableLoader.GetString(73328))
		{
			return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)ClauseContext, columnName, primaryLevel, System.Data.SqlDbType.Int, false, -1);
		}
		if (columnName == StringTableLoader.GetString(36174))
		{
			return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)ClauseContext, columnName, primaryLevel, System.Data.SqlDbType.VarChar, true, 12);
		}
		throw new System.NotImplementedException(string.Format(StringTableLoader.GetString(43183), columnName));
	}
}
