/*
 * Maps a widget layout table onto SqlClauseBuilder, with C as the default alias. It follows the
 * same pattern as the configuration builder: name and code lookups produce column names,
 * CreateField types them, OnBeforeBuild registers the required fields, and ResolveFieldType
 * chooses the accessor. The nested EnumWidgetValue binding stores a widget enum field as XML text
 * in a single column, reading and writing it by ordinal. Column names are compared as exact
 * strings across all of these methods.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Valraria.Model;

internal class WidgetLayoutAccess2 : SqlClauseBuilder
{
	public WidgetLayoutAccess2(IAccessContext context, SqlCommand command, string key = "C")
		: base(context, command, StringTableLoader.GetString(177025), key)
	{

	}


	/// <summary>
	/// Matching ignores case through ModelHelpers.ToSysLower. Three pairs of names each share a
	/// column, so either name of a pair yields the same column, and an unknown name gives null.
	/// </summary>
	protected override string ResolveColumnName(string name)
	{
		var lower = ModelHelpers.ToSysLower(name);
		if (lower == StringTableLoader.GetString(179228)) return StringTableLoader.GetString(177043);
		if (lower == StringTableLoader.GetString(17855)) return StringTableLoader.GetString(17891);
		if (lower == StringTableLoader.GetString(46235)) return StringTableLoader.GetString(17891);
		if (lower == StringTableLoader.GetString(49812)) return StringTableLoader.GetString(53088);
		if (lower == StringTableLoader.GetString(46097)) return StringTableLoader.GetString(53088);
		if (lower == StringTableLoader.GetString(46756)) return StringTableLoader.GetString(36174);
		if (lower == StringTableLoader.GetString(46305)) return StringTableLoader.GetString(34389);
		if (lower == StringTableLoader.GetString(46314)) return StringTableLoader.GetString(34398);
		if (lower == StringTableLoader.GetString(46094)) return StringTableLoader.GetString(33485);
		if (lower == StringTableLoader.GetString(46192)) return StringTableLoader.GetString(33707);
		if (lower == StringTableLoader.GetString(109752)) return StringTableLoader.GetString(109696);
		if (lower == StringTableLoader.GetString(109819)) return StringTableLoader.GetString(109696);
		if (lower == StringTableLoader.GetString(66151)) return StringTableLoader.GetString(26307);
		if (lower == StringTableLoader.GetString(90875)) return StringTableLoader.GetString(34304);

		return null;
	}

	/// <summary>
	/// Listed codes win over the fallback that resolves the code's ID by name. Two of them lead to
	/// columns that are also reachable by name: the XML column and the last SmallInt column.
	/// </summary>
	protected override string FormatValue(MxFieldSchema schema)
	{
		if (schema.Code.Equals(StringTableLoader.GetString(16879)))
			return StringTableLoader.GetString(177043);

		if (schema.Code.Equals(StringTableLoader.GetString(177068)))
			return StringTableLoader.GetString(109696);

		if (schema.Code.Equals(StringTableLoader.GetString(54522)))
			return StringTableLoader.GetString(33485);

		if (schema.Code.Equals(StringTableLoader.GetString(54517)))
			return StringTableLoader.GetString(33707);

		if (schema.Code.Equals(StringTableLoader.GetString(31988)))
			return StringTableLoader.GetString(34304);

		return ResolveColumnName(schema.Code.ID);
	}

	/// <summary>
	/// Int, SmallInt, DateTime and Xml columns pass -1 as the size. The XML column and the last
	/// SmallInt column are the only ones created with the boolean flag set. Unlisted names throw
	/// NotImplementedException, so this method and ResolveColumnName must cover the same columns.
	/// </summary>
	protected override SecureRecordBase.DataColumn CreateField(string columnName, int ordinal)
	{
		if (columnName == StringTableLoader.GetString(177043)) return new SecureRecordBase.DataColumn(ClauseContext, columnName, ordinal, SqlDbType.Int, false, -1);
		if (columnName == StringTableLoader.GetString(17891)) return new SecureRecordBase.DataColumn(ClauseContext, columnName, ordinal, SqlDbType.VarChar, false, 255);
		if (columnName == StringTableLoader.GetString(53088)) return new SecureRecordBase.DataColumn(ClauseContext, columnName, ordinal, SqlDbType.SmallInt, false, -1);
		if (columnName == StringTableLoader.GetString(36174)) return new SecureRecordBase.DataColumn(ClauseContext, columnName, ordinal, SqlDbType.VarChar, false, 12);
		if (columnName == StringTableLoader.GetString(34389)) return new SecureRecordBase.DataColumn(ClauseContext, columnName, ordinal, SqlDbType.SmallInt, false, -1);
		if (columnName == StringTableLoader.GetString(34398)) return new SecureRecordBase.DataColumn(ClauseContext, columnName, ordinal, SqlDbType.VarChar, false, 12);
		if (columnName == StringTableLoader.GetString(33485)) return new SecureRecordBase.DataColumn(ClauseContext, columnName, ordinal, SqlDbType.VarChar, false, 12);
		if (columnName == StringTableLoader.GetString(33707)) return new SecureRecordBase.DataColumn(ClauseContext, columnName, ordinal, SqlDbType.DateTime, false, -1);
		if (columnName == StringTableLoader.GetString(109696)) return new SecureRecordBase.DataColumn(ClauseContext, columnName, ordinal, SqlDbType.Xml, true, -1);
		if (columnName == StringTableLoader.GetString(26307)) return new SecureRecordBase.DataColumn(ClauseContext, columnName, ordinal, SqlDbType.VarChar, false, 255);
		if (columnName == StringTableLoader.GetString(34304)) return new SecureRecordBase.DataColumn(ClauseContext, columnName, ordinal, SqlDbType.SmallInt, true, -1);

		throw new NotImplementedException(string.Format(StringTableLoader.GetString(43183), columnName));
	}

	/// <summary>
	/// The schema is ignored, so the column definition depends on the name alone.
	/// </summary>
	protected override SecureRecordBase.DataColumn CreateField(MxFieldSchema schema, string columnName, int ordinal)
	{
		return CreateField(columnName, ordinal);
	}
	

	/// <summary>
	/// Registers eleven fields. For each of the three pairs of names sharing a column, only one
	/// name is listed.
	/// </summary>
	public override void OnBeforeBuild(bool excludeDangerFields = false)
	{
		this.RequireField(StringTableLoader.GetString(179228));
		this.RequireField(StringTableLoader.GetString(17855));
		this.RequireField(StringTableLoader.GetString(49812));
		this.RequireField(StringTableLoader.GetString(46756));
		this.RequireField(StringTableLoader.GetString(46305));
		this.RequireField(StringTableLoader.GetString(46314));
		this.RequireField(StringTableLoader.GetString(46094));
		this.RequireField(StringTableLoader.GetString(46192));
		this.RequireField(StringTableLoader.GetString(109819));
		this.RequireField(StringTableLoader.GetString(66151));
		this.RequireField(StringTableLoader.GetString(90875));
	}

	/// <summary>
	/// Same dispatch as the configuration builder: a typed Int32 key accessor for the key code and
	/// null for one code. The layout's XML code gets an XML accessor, and every other code gets
	/// base behaviour.
	/// </summary>
	internal override SecureRecordBase.ColumnBinding ResolveFieldType(MxFieldSchema schema, IScope scope)
	{
		if (schema.Code.Equals(StringTableLoader.GetString(16879)))
			return this.CreateInt32KeyAccessorDefault<WidgetLayoutKey>((MxInt32KeySchema)schema);

		if (schema.Code.Equals(StringTableLoader.GetString(16462)))
			return null;

		if (schema.Code.Equals(StringTableLoader.GetString(62516)))
			return CreateXmlAccessorDefault((XmlSchema)schema);

		return base.ResolveFieldType(schema, scope);
	}

	/// <summary>
	/// Binds one WidgetEnumField value to a single column that holds its XML form. The column is
	/// addressed by its ordinal on each read and write.
	/// </summary>
	internal class EnumWidgetValue : SecureRecordBase.ColumnBinding
	{
		private SecureRecordBase.DataColumn column;

		public SecureRecordBase.DataColumn Column
		{
			get { return column; }
			protected set { column = value; }
		}

		public EnumWidgetValue(string name, SecureRecordBase.DataColumn column)
			: base(name)
		{
			Column = column;
		}

		/// <summary>
		/// A null or empty cell clears the value, and any other text is parsed as XML into the
		/// field. The cell is fetched by Column's ordinal, so Column must refer to the current
		/// source.
		/// </summary>
		public override void ReadInto(Func<int, object> getValue, IValue value)
		{
			var field = value as WidgetEnumField;
			string xml = SecureRecordBase.DataColumn.ToStringOrDefault(getValue(Column.Ordinal), null);
			if (!string.IsNullOrEmpty(xml))
				field.ParseXml(xml);
			else
				value.Clear();
		}

		/// <summary>
		/// Writes only when the field has a value. Otherwise setValue is not called and the slot
		/// keeps whatever it held. The XML text is boxed through BoxStringOrNull against the column
		/// definition.
		/// </summary>
		public override void WriteFrom(Action<int, object> setValue, IValue value)
		{
			var field = value as WidgetEnumField;
			if (field.HasValue)
				setValue(Column.Ordinal, SecureRecordBase.DataColumn.BoxStringOrNull(field.ToXml(), Column));
		}

		/// <summary>
		/// Replaces Column with the reference the builder resolves in the new source, optionally
		/// renamed. Later reads and writes then use that reference's ordinal.
		/// </summary>
		public override void Remap(SqlClauseBuilder builder, SecureRecordBase.NamedSource source, Func<string, string> rename = null)
		{
			Column = builder.ResolveFieldReference(source, Column, rename);
		}
	}
}
