/*
 * Maps a widget configuration table onto SqlClauseBuilder, with T as the default alias.
 * ResolveColumnName and FormatValue translate field names and schema codes into column names, and
 * CreateField gives each column its SQL type and size. OnBeforeBuild registers the fields every
 * query needs, and ResolveFieldType picks the accessor that binds a schema field to the columns.
 * Column names are compared as exact strings, so the names returned by the lookups must match
 * those in CreateField.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Valraria.Model;

internal class WidgetConfigAccess2 : SqlClauseBuilder
{
	public WidgetConfigAccess2(IAccessContext context, SqlCommand command, string key = "T")
		: base(context, command, StringTableLoader.GetString(177089), key)
	{
	}

	/// <summary>
	/// Lower-cases the name with ModelHelpers.ToSysLower first, so lookup ignores case. Two
	/// different names resolve to the same column, and an unknown name yields null.
	/// </summary>
	protected override string ResolveColumnName(string name)
	{
		var lower = ModelHelpers.ToSysLower(name);
		if (lower == StringTableLoader.GetString(179245)) return StringTableLoader.GetString(177107);
		if (lower == StringTableLoader.GetString(179262)) return StringTableLoader.GetString(177132);
		if (lower == StringTableLoader.GetString(69311)) return StringTableLoader.GetString(67935);
		if (lower == StringTableLoader.GetString(46094)) return StringTableLoader.GetString(33485);
		if (lower == StringTableLoader.GetString(46192)) return StringTableLoader.GetString(33707);
		if (lower == StringTableLoader.GetString(109752)) return StringTableLoader.GetString(109696);
		if (lower == StringTableLoader.GetString(109819)) return StringTableLoader.GetString(109696);

		return null;
	}

	/// <summary>
	/// A listed schema code takes precedence. An unlisted code falls back to resolving its ID as a
	/// field name, which may still give a column or null.
	/// </summary>
	protected override string FormatValue(MxFieldSchema schema)
	{
		if (schema.Code.Equals(StringTableLoader.GetString(16879)))
			return StringTableLoader.GetString(177107);

		if (schema.Code.Equals(StringTableLoader.GetString(177143)))
			return StringTableLoader.GetString(67935);

		if (schema.Code.Equals(StringTableLoader.GetString(177151)))
			return StringTableLoader.GetString(177132);

		if (schema.Code.Equals(StringTableLoader.GetString(54522)))
			return StringTableLoader.GetString(33485);

		if (schema.Code.Equals(StringTableLoader.GetString(54517)))
			return StringTableLoader.GetString(33707);

		return ResolveColumnName(schema.Code.ID);
	}

	/// <summary>
	/// A length is given where one applies, and -1 is used for Int and DateTime. Only the last
	/// column is created with the boolean flag set. An unlisted name throws
	/// NotImplementedException, so a column added to ResolveColumnName needs an entry here too.
	/// </summary>
	protected override SecureRecordBase.DataColumn CreateField(string columnName, int ordinal)
	{
		if (columnName == StringTableLoader.GetString(177107))
			return new SecureRecordBase.DataColumn(ClauseContext, columnName, ordinal, SqlDbType.Int, false, -1);
		if (columnName == StringTableLoader.GetString(67935))
			return new SecureRecordBase.DataColumn(ClauseContext, columnName, ordinal, SqlDbType.VarChar, false, 12);
		if (columnName == StringTableLoader.GetString(177132))
			return new SecureRecordBase.DataColumn(ClauseContext, columnName, ordinal, SqlDbType.VarChar, false, 64);
		if (columnName == StringTableLoader.GetString(33485))
			return new SecureRecordBase.DataColumn(ClauseContext, columnName, ordinal, SqlDbType.VarChar, false, 12);
		if (columnName == StringTableLoader.GetString(33707))
			return new SecureRecordBase.DataColumn(ClauseContext, columnName, ordinal, SqlDbType.DateTime, false, -1);
		if (columnName == StringTableLoader.GetString(109696))
			return new SecureRecordBase.DataColumn(ClauseContext, columnName, ordinal, SqlDbType.VarChar, true, -1);

		throw new NotImplementedException(string.Format(StringTableLoader.GetString(43183), columnName));
	}

	protected override SecureRecordBase.DataColumn CreateField(MxFieldSchema schema, string columnName, int ordinal)
	{
		return CreateField(columnName, ordinal);
	}

	/// <summary>
	/// Registers six fields for every build. Of the two names sharing a column, only the second is
	/// listed.
	/// </summary>
	public override void OnBeforeBuild(bool excludeDangerFields = false)
	{
		this.RequireField(StringTableLoader.GetString(179245));
		this.RequireField(StringTableLoader.GetString(179262));
		this.RequireField(StringTableLoader.GetString(69311));
		this.RequireField(StringTableLoader.GetString(46094));
		this.RequireField(StringTableLoader.GetString(46192));
		this.RequireField(StringTableLoader.GetString(109819));
	}

	/// <summary>
	/// The key code gets a typed Int32 key accessor and one code gets no binding at all. The XML
	/// code gets an XML accessor, and every other code is left to the base class.
	/// </summary>
	internal override SecureRecordBase.ColumnBinding ResolveFieldType(MxFieldSchema schema, IScope scope)
	{
		if (schema.Code.Equals(StringTableLoader.GetString(16879)))
			return this.CreateInt32KeyAccessorDefault<WidgetConfigKey>((MxInt32KeySchema)schema);

		if (schema.Code.Equals(StringTableLoader.GetString(16462)))
			return null;

		if (schema.Code.Equals(StringTableLoader.GetString(54810)))
			return CreateXmlAccessorDefault((XmlSchema)schema);

		return base.ResolveFieldType(schema, scope);
	}
}
