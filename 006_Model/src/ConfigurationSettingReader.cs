/*
 * Runs a filtered, ordered query over configuration settings and streams the matching rows as
 * objects. Read builds the bindings, executes the SELECT and keeps the data reader open in a
 * field, together with the schema and scope. GetEnumerator then turns each remaining row into a
 * new object through those bindings. The reader is forward-only, so results can be walked once per
 * Read, and the next Read or Dispose closes the previous reader.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using Valraria.Model.Security;

using Context       = Valraria.Model.IAccessContext;
using Schema        = Valraria.Model.ConfigurationSettingSchema;
using Scope         = Valraria.Model.IScope;
using Object        = Valraria.Model.IConfigurationSettingObject;

internal class ConfigurationSettingReader : AccessBase, IConfigurationSettingSearcher
{
	private ErrorCode        m_LastErrorCode;
	protected SqlDataReader reader;
	protected List<SecureRecordBase.ColumnBinding> columnMappings;
	protected Schema schema;
	protected Scope scope;
	public ErrorCode  LastErrorCode { get { return m_LastErrorCode; } protected set { m_LastErrorCode = value; } }
	public ConfigurationSettingReader(Context cxt, Action< IConfigurationSettingSearcher > initializer  = null) : base(cxt)
    {
        initializer?.Invoke(this);
		LastErrorCode = ErrorCode.Unknown2;
    }

    public bool Read(Schema schema, Scope scope, Clause q, ReadOption options)
    {
		// LastErrorCode is Unknown2 after construction, Unknown while Read runs, and Ok only once
		// the query has executed; an exception from ExecuteReader leaves it at Unknown.
		LastErrorCode = ErrorCode.Unknown;
		using (SqlCommand cmd = Connection.CreateCommand())
		{
			StringBuilder sb = new StringBuilder(1024);
			ConfigSettingAccess sqlb = new ConfigSettingAccess(Context, cmd, StringTableLoader.GetString(61028));
			sqlb.SearchMode = true;
			columnMappings = sqlb.BuildMultiValueProperties(schema, scope);
			String where = sqlb.ToSql(q);
			String optsql = sqlb.BuildOrderByClause(schema, options);
			sqlb.AppendSelect(sb);
			sqlb.AppendTableHeader(sb);
			sqlb.AppendBlock2(sb, where);
			sqlb.AppendBlock(sb, optsql);
			cmd.CommandText = sb.ToString();
			if (reader != null)
				reader.Dispose();
			// The reader outlives this command block and is consumed later by GetEnumerator; it is
			// released by the next Read or in Dispose.
			reader = cmd.ExecuteReader();
		}
		this.schema = schema;
		this.scope = scope;
		LastErrorCode = ErrorCode.Ok;

        return reader.HasRows;
    }

	public void SetSecurity(ISecContext ctx)
	{
	}

    /// <summary>
    /// Read must have run first, since reader starts out null; each step advances the shared
    /// reader, so rows already consumed are not revisited.
    /// </summary>
    public IEnumerator<Object> GetEnumerator()
    {
        while(reader.Read()) {
            Object obj = schema.CreateObject< ConfigurationSettingObject >();
            foreach (SecureRecordBase.ColumnBinding binding in columnMappings)
                binding.ReadInto(GetFromReader, obj[binding.ID]);
			yield return obj;
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    protected override void Dispose(bool disposing)
    {
		if ( disposing && reader != null ) {
			reader.Dispose();
		}
		base.Dispose(disposing);
    }
	/// <summary>
	/// Reads the column at index from the current row, with no offset, for ReadInto.
	/// </summary>
	private object GetFromReader(int index)
	{
		return reader[index];
	}
};  // class ConfigurationSettingReader
