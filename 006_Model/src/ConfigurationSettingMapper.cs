/*
 * Maps configuration setting objects to and from rows of one table and writes them through SQL
 * Server commands. The mapper holds the schema and a list of column bindings. The writer's methods
 * rebuild that list from the object's schema and scope with BuildMultiValueProperties before any
 * call that walks it, so CopyPropertiesToArray and ApplyMappings always use the bindings of the
 * latest build. Inserts fill a 14-slot parameter array, first with allocated ids, empty strings
 * and timestamps, then with the object's scoped properties; updates clone the stored row,
 * overwrite it and write only changed columns. Each write runs under a process lock named after
 * the writer type and inside a transaction.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;

using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using Valraria.Model.Security;

using IAccessObject			    = Valraria.Model.Access.IConfigurationSettingAccess;
using ISchema					= Valraria.Model.ConfigurationSettingSchema;

internal class ConfigurationSettingMapper : AccessBase
{
	protected    ISchema									schema;
	/// <summary>
	/// Read only by CreateObjectFromRecord; while it is null, that method returns a fresh object
	/// with no values read from the record.
	/// </summary>
	protected    IScope										scope;
	/// <summary>
	/// Bindings from property IDs to column indexes, null until a writer method builds them and
	/// replaced on every build, so they carry state from one call to the next on the same instance.
	/// </summary>
	protected    List< SecureRecordBase.ColumnBinding >	columnMappings;
	public ConfigurationSettingMapper(IAccessContext cxt) : base(cxt)
	{
		schema = ModelHelpers.GetSchema< ISchema >( cxt );
	}
	/// <summary>
	/// Writes the insert-time columns into parms, the slot for each being the index of the column
	/// that FindOrAddField returns: two ids from one allocated range, four string columns set to
	/// empty, and one shared time in two datetime columns. It must run before
	/// CopyPropertiesToArray, so a property bound to one of these slots overwrites the default; an
	/// index at or beyond parms.Length makes the setter throw IndexOutOfRangeException.
	/// </summary>
	protected void BindCommonParameters( IConfigurationSettingObject obj, SqlTransaction tran, SqlClauseBuilder sql, object[] parms )
	{
		long taskid; long entrytaskid; 
		// Both ids come from a single allocation made on the caller's transaction.
		AllocateDefaultIdRange( tran, 61, out taskid, out entrytaskid );
		SecureRecordBase.DataColumn.SetLongColumn( taskid,      sql.FindOrAddField( StringTableLoader.GetString( 41054 ) ), delegate( int index, object val ) { parms[ index ] = val; } );
		SecureRecordBase.DataColumn.SetLongColumn( entrytaskid, sql.FindOrAddField( StringTableLoader.GetString( 46814 ) ), delegate( int index, object val ) { parms[ index ] = val; } );
		SecureRecordBase.DataColumn.SetStringColumn( "",  sql.FindOrAddField( StringTableLoader.GetString( 93661 ) ), delegate( int index, object val ) { parms[ index ] = val; } );
		SecureRecordBase.DataColumn.SetStringColumn( "",  sql.FindOrAddField( StringTableLoader.GetString( 93669 ) ), delegate( int index, object val ) { parms[ index ] = val; } );
		SecureRecordBase.DataColumn.SetStringColumn( "",  sql.FindOrAddField( StringTableLoader.GetString( 93678 ) ), delegate( int index, object val ) { parms[ index ] = val; } );
		SecureRecordBase.DataColumn.SetStringColumn( "",  sql.FindOrAddField( StringTableLoader.GetString( 93686 ) ), delegate( int index, object val ) { parms[ index ] = val; } );
		// The time comes from the schema field's date-time context, and the same value goes into
		// both datetime columns.
		DateTime now	= (obj.Schema[ StringTableLoader.GetString( 17713 ) ] as DateTimeSchema).DateTimeContext.Now;
		SecureRecordBase.DataColumn.SetDateTimeColumn( now,    sql.FindOrAddField( StringTableLoader.GetString( 11658 ) ), delegate( int index, object val ) { parms[ index ] = val; } );
		SecureRecordBase.DataColumn.SetDateTimeColumn( now,    sql.FindOrAddField( StringTableLoader.GetString( 93489 ) ), delegate( int index, object val ) { parms[ index ] = val; } );
	}
	/// <summary>
	/// Builds an empty object from the schema and fills it only when the scope field is set,
	/// reading columns from offset onward.
	/// </summary>
	public ConfigurationSettingObject CreateObjectFromRecord( System.Data.IDataRecord rdr, int offset = 0 )
	{
		ConfigurationSettingObject cso = schema.CreateObject< ConfigurationSettingObject >();
		if (scope != null)
		{
			PopulateFromRecord( cso, scope, rdr, offset );
		}
		return cso;
	}
	public ConfigurationSettingObject PopulateFromRecord( ConfigurationSettingObject cso, IScope scope, System.Data.IDataRecord rdr, int offset = 0 )
	{
		if (scope != null)
		{
			// The offset shifts every binding index into the record: with offset 5, binding index
			// 2 reads column 7, so one record can hold several objects side by side.
			ApplyMappings( delegate(int index) { return rdr[ offset + index ]; }, scope, cso );
		}
		return cso;
	}
	/// <summary>
	/// Each binding reads its columns through get and stores them in the object's property with the
	/// binding's ID; a columnMappings that has not been built yet throws NullReferenceException
	/// here.
	/// </summary>
	public void ApplyMappings( Func<int, object> get, IScope scope, ConfigurationSettingObject obj )
	{
		foreach ( var info in columnMappings )
			info.ReadInto( get, obj[info.ID] );
	}
	/// <summary>
	/// The reverse of ApplyMappings: each binding writes its property value into parms at its own
	/// indexes, so parms must be long enough for every index the bindings use.
	/// </summary>
	public void CopyPropertiesToArray( IConfigurationSettingObject o, IScope scope, object[] parms )
	{
		foreach (SecureRecordBase.ColumnBinding info in columnMappings)
		{
			info.WriteFrom( delegate( int index, object val ) { parms[ index ] = val; }, ((IMultiValue)o).Property< IValue >( info.ID ) );
		}
	}
};  // class ConfigurationSettingMapper

/// <summary>
/// Implements create, read, update and delete for configuration settings on the inherited
/// Connection.
/// </summary>
internal class ConfigurationSettingWriter : ConfigurationSettingMapper, IAccessObject
{
	protected ISecContext securityContext;
	public ConfigurationSettingWriter( IAccessContext cxt, Action< IAccessObject > initializer = null ) : base( cxt )
	{
		securityContext = null;
	}

    /// <summary>
    /// Inserts a new row under a process lock and a transaction; returns true once the insert
    /// commits.
    /// </summary>
    public bool Create( IConfigurationSettingObject o, IScope scope )
    {
        if (o == null) throw new ObjectNotFoundException( StringTableLoader.GetString( 50477 ), ErrorCode.InvalidParameter );

        // Every insert column lands in one of these fourteen slots, at indexes chosen by
        // FindOrAddField and the bindings.
        object[] parms = new object[14];

		// The lock is named by this type's full name, so writers of this type run their writes one
		// at a time; the transaction is rolled back on dispose if a step throws before Commit.
		using (new ProcessLock(Connection, GetType().FullName))
		{
			using (SqlTransaction tran = Connection.BeginTransaction())
			{
				using (SqlCommand cmd = new SqlCommand("", Connection, tran))
				{
					List<SecureRecordBase.DataColumn> parmsToWrap = new List<SecureRecordBase.DataColumn>();
					StringBuilder sb = new StringBuilder(1024);
					ConfigSettingAccess sql = new ConfigSettingAccess(Context, cmd, StringTableLoader.GetString(61028));
					// Order matters: the bindings are built first, then the defaults are written,
					// then the properties, so properties win on any slot they share with a
					// default.
					sql.OnBeforeBuild(true);
					columnMappings = sql.BuildMultiValueProperties( o.Schema, scope );
					BindCommonParameters(o, tran, sql, parms);
					CopyPropertiesToArray( o, scope, parms );
					parmsToWrap.Add(sql.FindOrAddField(StringTableLoader.GetString(46830)));
					sql.AppendColumnsAndValues( sb, parms, parmsToWrap );

					cmd.CommandText = sb.ToString();
					Convert.ToInt32(cmd.ExecuteScalar());
				}
				tran.Commit();
			}
		}
		// The key is assembled from slots 3 to 6 of parms as they stand after the insert, with the
		// empty string passed as the fallback to ToStringValue.
		o.Key.Assign( SecureRecordBase.DataColumn.ToStringValue( parms[ 3 ], "" ), SecureRecordBase.DataColumn.ToStringValue( parms[ 4 ], "" ), SecureRecordBase.DataColumn.ToStringValue( parms[ 5 ], "" ), SecureRecordBase.DataColumn.ToStringValue( parms[ 6 ], "" ) );
        return true;
    }

    /// <summary>
    /// Inserts when no stored row matches the key and otherwise updates changed columns; unlike
    /// Create, the key must already have a value.
    /// </summary>
    public bool CreateOrUpdate(IConfigurationSettingObject o, IScope scope)
    {
		if (o == null) throw new ObjectNotFoundException( StringTableLoader.GetString( 50477 ), ErrorCode.InvalidParameter );
		if (! o.Key.HasValue ) throw new InvalidKeyException(o.Schema, o.Key.ToString());

		object[] parms = new Object[14];

		// The stored row is read before the lock is taken, and whether it is null decides which
		// branch runs.
		object[] dbParms = SelectRecordForParms(o.Schema, o.Key);
		using (new ProcessLock(Connection, GetType().FullName))
		{
			using (SqlTransaction tran = Connection.BeginTransaction())
			{
				using (SqlCommand cmd = new SqlCommand("", Connection, tran))
				{
					StringBuilder sb = new StringBuilder(1024);
					ConfigSettingAccess sql = new ConfigSettingAccess(Context, cmd, StringTableLoader.GetString(61028)) { SearchMode = false };
					sql.OnBeforeBuild(true);
					if ( dbParms == null )
					{
						List<SecureRecordBase.DataColumn> parmsToWrap = new List<SecureRecordBase.DataColumn>();
						columnMappings = sql.BuildMultiValueProperties( o.Schema, scope );
						BindCommonParameters(o, tran, sql, parms);
						CopyPropertiesToArray( o, scope, parms );
						parmsToWrap.Add(sql.FindOrAddField(StringTableLoader.GetString(46830)));
						sql.AppendColumnsAndValues( sb, parms, parmsToWrap );

						cmd.CommandText = sb.ToString();
						Convert.ToInt32(cmd.ExecuteScalar());
					}
					else
					{
						// The clone leaves dbParms as the baseline that TryAppendChangedColumns
						// compares against; because parms is the reader's value array overwritten
						// by binding index, the SELECT column order must match those indexes.
						parms = (object[])dbParms.Clone();
						// Only one of the two timestamp columns filled at insert, the one bound to
						// this field name, is refreshed; the other keeps its stored value.
						DateTime now = (o.Schema[StringTableLoader.GetString(17609)] as DateTimeSchema).DateTimeContext.Now;
						SecureRecordBase.DataColumn.SetDateTimeColumn(now, sql.FindOrAddField(StringTableLoader.GetString(93489)), delegate(int index, object val) { parms[index] = val; });
						// Only properties named in the scope are copied. A name the schema does
						// not know throws InvalidOperationException before any SQL runs, and a
						// field that resolves to no binding is skipped.
						foreach (string name in scope.GetScope())
						{
							MxFieldSchema field = o.Schema[name];
							if (field == null) { throw new System.InvalidOperationException(StringTableLoader.GetString(9074)); }
							SecureRecordBase.ColumnBinding info = sql.ResolveFieldType(field, scope.GetPropertyScope(name));
							if (info != null)
							{
								info.WriteFrom(delegate(int index, object val) { parms[index] = val; }, o[info.ID]);
							}
						}
						// When no column differs, no UPDATE is sent, yet the transaction still
						// commits and the method returns true.
						if (sql.TryAppendChangedColumns(sb, parms, dbParms, null))
						{
							sql.AppendTableHeader(sb);
							sql.AppendBlock2(sb, sql.ToSql(new ConfigurationSettingKeyClause(StringTableLoader.GetString(18245), o.Schema[StringTableLoader.GetString(16879)] as KeySchema, o.Key)));
							cmd.CommandText = sb.ToString();
							cmd.ExecuteNonQuery();
						}
					}
					tran.Commit();
				}
			}
		}
		return true;
    }

    /// <summary>
    /// Selects the row matching the key and returns a populated object, or null when no row
    /// matches; it replaces columnMappings with bindings for this schema and scope before
    /// PopulateFromRecord reads by them.
    /// </summary>
    public IConfigurationSettingObject Read(ConfigurationSettingSchema schema, ConfigurationSettingKey key, IScope scope)
    {
        using (SqlCommand cmd = Connection.CreateCommand())
        {
            StringBuilder sb = new StringBuilder(1024);
            ConfigSettingAccess sqlb = new ConfigSettingAccess(Context, cmd, StringTableLoader.GetString(61028));
			sqlb.OnBeforeBuild(true);
            columnMappings = sqlb.BuildMultiValueProperties(schema, scope);
			String where = sqlb.ToSql(new ConfigurationSettingKeyClause(StringTableLoader.GetString(18245), schema[StringTableLoader.GetString(16533)] as KeySchema, key));
			sqlb.AppendSelect(sb);
			sqlb.AppendTableHeader(sb);
			sqlb.AppendBlock2(sb, where);
            cmd.CommandText = sb.ToString();
            using (SqlDataReader data = cmd.ExecuteReader())
            {
                if (data.HasRows && data.Read())
                {
                    return PopulateFromRecord(schema.CreateObject< ConfigurationSettingObject >(), scope, data, 0);
                }
            }
        }
        return null;
    }

    public bool Update(IConfigurationSettingObject o, IScope scope, Clause q)
    {
        return false;
    }

    /// <summary>
    /// Works like the update branch of CreateOrUpdate, except that a key with no stored row throws
    /// ObjectNotFoundException instead of inserting.
    /// </summary>
    public bool Update(IConfigurationSettingObject o, IScope scope)
    {
        if (o == null) throw new ObjectNotFoundException(StringTableLoader.GetString(50477), ErrorCode.InvalidParameter);
		if (! o.Key.HasValue ) throw new InvalidKeyException(o.Schema, o.Key.ToString());

		// Read outside the lock, the stored row serves both as the existence check and as the
		// baseline for the change comparison.
		object[] dbParms = SelectRecordForParms(o.Schema, o.Key);
		if ( dbParms == null ) throw new ObjectNotFoundException( o.Schema, o.Key );

		using (new ProcessLock(Connection, GetType().FullName))
		{
			using (SqlTransaction tran = Connection.BeginTransaction())
			{
				using (SqlCommand cmd = new SqlCommand("", Connection, tran))
				{
					StringBuilder sql = new StringBuilder(1024);
					ConfigSettingAccess sqlB = new ConfigSettingAccess(Context, cmd, StringTableLoader.GetString(61028)) { SearchMode = false };
					sqlB.OnBeforeBuild(true);
					object[] parms = (object[])dbParms.Clone();
					DateTime now = (o.Schema[StringTableLoader.GetString(17609)] as DateTimeSchema).DateTimeContext.Now;
					SecureRecordBase.DataColumn.SetDateTimeColumn(now, sqlB.FindOrAddField(StringTableLoader.GetString(93489)), delegate(int index, object val) { parms[index] = val; });
					foreach (string name in scope.GetScope())
					{
						MxFieldSchema field = o.Schema[name];
						if (field == null) { throw new System.InvalidOperationException(StringTableLoader.GetString(9074)); }
						SecureRecordBase.ColumnBinding info = sqlB.ResolveFieldType(field, scope.GetPropertyScope(name));
						if (info != null)
						{
							info.WriteFrom(delegate(int index, object val) { parms[index] = val; }, o[info.ID]);
						}
					}
					if (sqlB.TryAppendChangedColumns(sql, parms, dbParms, null))
					{
						sqlB.AppendTableHeader(sql);
						sqlB.AppendBlock2(sql, sqlB.ToSql(new ConfigurationSettingKeyClause(StringTableLoader.GetString(18245), o.Schema[StringTableLoader.GetString(16879)] as KeySchema, o.Key)));
						cmd.CommandText = sql.ToString();
						cmd.ExecuteNonQuery();
					}
					tran.Commit();
				}
			}
		}
		return true;
    }

    /// <summary>
    /// Deletes by key with no existence check, so a key matching no row still commits and returns
    /// normally.
    /// </summary>
    public void Delete(IConfigurationSettingObject o)
    {
		if (o == null) throw new ObjectNotFoundException( StringTableLoader.GetString( 50477 ), ErrorCode.InvalidParameter );

		using (new ProcessLock(Connection, GetType().FullName))
		{
			using (SqlTransaction tran = Connection.BeginTransaction())
			{
				using (SqlCommand cmd = new SqlCommand("", Connection, tran))
				{
					StringBuilder sql = new StringBuilder(1024);
					ConfigSettingAccess sqlb = new ConfigSettingAccess(Context, cmd, StringTableLoader.GetString(61028));
					sqlb.AppendAlias(sql);
					sqlb.AppendTableHeader(sql);
					String where = sqlb.ToSql(new ConfigurationSettingKeyClause(StringTableLoader.GetString(18245), o.Schema[StringTableLoader.GetString(16879)] as KeySchema, o.Key));
					sqlb.AppendBlock2(sql, where);
					cmd.CommandText = sql.ToString();
					cmd.ExecuteNonQuery();
					tran.Commit();
				}
			}
		}
		return;
    }

	public void Delete(Clause q)
	{
		throw new System.NotSupportedException();
	}

	/// <summary>
	/// Returns the raw values of the matching row in SELECT column order, with DBNull.Value for SQL
	/// nulls, or null when no row matches; it runs on the connection without a transaction.
	/// </summary>
	internal Object[] SelectRecordForParms( ConfigurationSettingSchema schema, ConfigurationSettingKey key )
	{
		Object[] parms = null;
		using (SqlCommand cmd = Connection.CreateCommand())
		{
			StringBuilder sql = new StringBuilder(1024);
			ConfigSettingAccess sqlb = new ConfigSettingAccess(Context, cmd, StringTableLoader.GetString(61028));
			sqlb.OnBeforeBuild(true);
			sqlb.AppendSelect(sql);
			sqlb.AppendTableHeader(sql);
			String where = sqlb.ToSql(new ConfigurationSettingKeyClause(StringTableLoader.GetString(18245), schema[StringTableLoader.GetString(16879)] as KeySchema, key));
			sqlb.AppendBlock2(sql, where);
			cmd.CommandText = sql.ToString();
			using (SqlDataReader rdr = cmd.ExecuteReader())
			{
				if (rdr.HasRows && rdr.Read())
				{
					parms = new object[ rdr.FieldCount ];
					rdr.GetValues( parms );
				}
			}
		}
		return parms;
	}

	public void SetSecurity(ISecContext sctx)
	{
		securityContext = sctx;
	}
};  // class ConfigurationSettingWriter
