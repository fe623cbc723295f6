/*
 * Specializes the generic SQL clause builder for the import-template table. It maps property IDs
 * and field codes to column names and declares each column's SQL type and size. It also supplies
 * dedicated bindings for the key field and one string field. CreateField turns those column names
 * into typed columns, and one column is taken from a linked source through the aliased name built
 * by CreateError. Access code calls OnBeforeBuild first, then asks the builder for bindings and
 * clauses.
 */
using Valraria.Model;
using Valraria.Model.Query;
using Valraria.Model.Security;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;

internal class SqlImportTemplateQuery : SqlClauseBuilder
{
	#region String schema
	/// <summary>
	/// The key field and one string field get dedicated bindings, and all others fall back to the
	/// base. A null result becomes NotImplementedException naming the field code, so callers never
	/// receive null.
	/// </summary>
	internal override SecureRecordBase.ColumnBinding ResolveFieldType(MxFieldSchema schema, IScope scope)
	{
		SecureRecordBase.ColumnBinding op;

		if (schema.Code.Equals(StringTableLoader.GetString(16879)))
		{
			op = CreateInt32KeyAccessorDefault<ImportTemplateKey>(schema as MxInt32KeySchema);
		}
		else if (schema.Code.Equals(StringTableLoader.GetString(16462)))
		{
			op = CreateStringColumn(schema as StringSchema);
		}
		else
		{
			op = base.ResolveFieldType(schema, scope);
		}

		if (op != null)
			return op;
		else
			throw new NotImplementedException(string.Format(StringTableLoader.GetString(91100), schema.Code));
	}

	internal StringAccessor CreateStringColumn(StringSchema schema)
	{
		return new StringAccessor(StringTableLoader.GetString(16462), GetOrAddField(StringTableLoader.GetString(17855), true)) { DefaultValue = "" };
	}

	/// <summary>
	/// The access and search classes always pass the table name explicitly, so the default applies
	/// only to other callers.
	/// </summary>
	public SqlImportTemplateQuery(IAccessContext context, SqlCommand command, string tableName = "Import_Template_Tbl") : base(context, command, tableName, StringTableLoader.GetString(17144))
	{
	}
	#endregion

	#region Column Names
	/// <summary>
	/// Compares the lowercased id against known names, with two ids sharing one column. Unknown ids
	/// yield null.
	/// </summary>
	protected override string ResolveColumnName(string id)
	{
		var n = ModelHelpers.ToSysLower(id);

		if (n == StringTableLoader.GetString(46830)) return StringTableLoader.GetString(33363);
		if (n == StringTableLoader.GetString(46192)) return StringTableLoader.GetString(33707);
		if (n == StringTableLoader.GetString(46094)) return StringTableLoader.GetString(33485);
		if (n == StringTableLoader.GetString(17855) || n == StringTableLoader.GetString(46235)) return StringTableLoader.GetString(46846);
		if (n == StringTableLoader.GetString(93363)) return StringTableLoader.GetString(93193);
		if (n == StringTableLoader.GetString(44003)) return StringTableLoader.GetString(43960);

		return null;
	}

	/// <summary>
	/// Three field codes map straight to columns; any other code goes through ResolveColumnName and
	/// may yield null.
	/// </summary>
	protected override string FormatValue(MxFieldSchema schema)
	{
		if (schema.Code.Equals(StringTableLoader.GetString(16879)))
			return StringTableLoader.GetString(33363);
		else if (schema.Code.Equals(StringTableLoader.GetString(54522)))
			return StringTableLoader.GetString(33485);
		else if (schema.Code.Equals(StringTableLoader.GetString(54517)))
			return StringTableLoader.GetString(33707);

		return ResolveColumnName(schema.Code.ID);
	}
	#endregion

	/// <summary>
	/// One field is always required; validateForUpdate adds four more. Every access method shown
	/// passes true, and the searcher never calls this method.
	/// </summary>
	public override void OnBeforeBuild(bool validateForUpdate = false)
	{
		RequireField(StringTableLoader.GetString(46830));
		if (validateForUpdate)
		{
			RequireField(StringTableLoader.GetString(46094));
			RequireField(StringTableLoader.GetString(46192));
			RequireField(StringTableLoader.GetString(17855));
			RequireField(StringTableLoader.GetString(93363));
		}
	}

	#region Data type settings.
	/// <summary>
	/// Chooses the SqlDbType, size and nullability from the column name alone; a size of -1 is used
	/// for the int key, the datetime and one unbounded varchar. The last column is bound through a
	/// linked name that is created on first use. Unknown names throw NotImplementedException.
	/// </summary>
	protected override SecureRecordBase.DataColumn CreateField(string fieldType, int index)
	{
		if (fieldType == StringTableLoader.GetString(33363))
			return new SecureRecordBase.DataColumn(ClauseContext, fieldType, index, SqlDbType.Int, false, -1);

		else if (fieldType == StringTableLoader.GetString(33485))
			return new SecureRecordBase.DataColumn(ClauseContext, fieldType, index, SqlDbType.VarChar, false, 12);

		else if (fieldType == StringTableLoader.GetString(46846))
			return new SecureRecordBase.DataColumn(ClauseContext, fieldType, index, SqlDbType.VarChar, false, 255);

		else if (fieldType == StringTableLoader.GetString(93193))
			return new SecureRecordBase.DataColumn(ClauseContext, fieldType, index, SqlDbType.VarChar, false, -1);

		else if (fieldType == StringTableLoader.GetString(33707))
			return new SecureRecordBase.DataColumn(ClauseContext, fieldType, index, SqlDbType.DateTime, false, -1);

		else if (fieldType == StringTableLoader.GetString(43960))
			return new SecureRecordBase.DataColumn(GetOrCreateField<SecureRecordBase.TypedAliasedName>(StringTableLoader.GetString(43150), CreateLinkedName), StringTableLoader.GetString(43152), index, SqlDbType.VarChar, false, 80);
		else
			throw new NotImplementedException(String.Format(StringTableLoader.GetString(43183), fieldType));
	}

	protected override SecureRecordBase.DataColumn CreateField(MxFieldSchema field, string fieldType, int index)
	{
		return CreateField(fieldType, index);
	}
	#endregion

	/// <summary>
	/// Builds an aliased name whose expression is formatted from this clause's alias or table name,
	/// the given name and the key column.
	/// </summary>
	protected SecureRecordBase.TypedAliasedName CreateError(string name, string keyColumn)
	{
		return new SecureRecordBase.TypedAliasedName(StringTableLoader.GetString(43079), StringTableLoader.GetString(43081), name, string.Format(StringTableLoader.GetString(43103), ClauseContext.AliasOrName, name, keyColumn));
	}

	protected override void AppendFieldClause(StringBuilder sb, Valraria.Model.Query.FieldClause fieldClause)
	{
		base.AppendFieldClause(sb, fieldClause);
	}

	/// <summary>
	/// Links by the same column that FormatValue returns for one of its three direct field codes.
	/// </summary>
	private SecureRecordBase.TypedAliasedName CreateLinkedName(string name)
	{
		return CreateError(name, StringTableLoader.GetString(33485));
	}
}
