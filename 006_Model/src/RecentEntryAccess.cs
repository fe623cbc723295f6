/*
 * Reads, inserts, updates and deletes single recent-entry rows selected by an Int32 key. Each
 * statement is built with a SqlFieldMapper2 into a StringBuilder and run on the inherited
 * Connection. Create, Update and Delete each take a ProcessLock keyed by the runtime type name and
 * then run inside a transaction that commits only after the statement returns. Read and Create
 * rebuild the shared Columns list from the schema and scope before moving values. Update first
 * calls Load to get the stored row as a raw value array and writes only the columns that differ
 * from it.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using Valraria.Model.Security;

/// <summary>
/// Provides methods to create, retrieve, update, and delete recent entry records.
/// </summary>
internal class RecentEntryAccess : RecentEntryAccessBase, IRecentEntryAccess
{
	/// <summary>
	/// Set through SetSecurity; the constructor starts it as null.
	/// </summary>
	protected ISecContext SecurityContext;

	public RecentEntryAccess(IAccessContext c, Action<IRecentEntryAccess> d = null)
	: base(c)
	{
		SecurityContext = null;
	}

	#region IRecentEntryAccess implementations

	/// <summary>
	/// Builds a single-row select on the given key. Returns true only when a row comes back, and
	/// false when no row matches.
	/// </summary>
	public bool Read(IRecentEntryObject o, IScope scope, RecentEntryKey key)
	{
		using(var c = Connection.CreateCommand())
		{
			var sb = new StringBuilder(1024);
			var a = new SqlFieldMapper2(Context, c, StringTableLoader.GetString(61028));
			a.OnBeforeBuild(true);
			// build select clause
			Columns = a.BuildMultiValueProperties(o.Schema, scope);
			// build where clause
			string w = a.ToSql(new MxInt32KeyClause(StringTableLoader.GetString(18245),
				o.Schema[StringTableLoader.GetString(16533)] as KeySchema, (MxInt32KeyBase)key));
			// The select list, table header and key where block are appended in this order to form
			// one query, so the where text must exist before AppendBlock2 runs.
			a.AppendSelect(sb);
			a.AppendTableHeader(sb);
			a.AppendBlock2(sb, w);
			c.CommandText = sb.ToString();
			using(var r = c.ExecuteReader())
			{
				// Only the first row is used. Each column binding reads by column index from the
				// reader into the object's property with the matching ID.
				if(r.HasRows && r.Read())
				{
					foreach(var t in Columns)
						t.ReadInto(i => r[i], o.Property<IValue>(t.ID));
					return true;
				}
			}
		}
		// Reached when no row matches the key, leaving the object's properties unchanged.
		return false;
	}

	public bool Create(IRecentEntryObject o, IScope scope)
	{
		// A null object throws before any lock or transaction is taken.
		if (o == null) throw new ObjectNotFoundException(StringTableLoader.GetString(65379), ErrorCode.InvalidParameter);
		int id;
		// One slot per insert column value; AddParameters and CollectValues fill slots by the
		// index each binding reports, so the array must cover every index the mapper assigns.
		object[] vs = new object[14];

		// The lock is taken before the transaction begins and released after it is disposed,
		// because using blocks dispose in reverse order.
		using (new AccessBase.ProcessLock(Connection, GetType().FullName))
		using (var trn = Connection.BeginTransaction())
		{
			using (var command = new SqlCommand("", Connection, trn))
			{
				List<SecureRecordBase.DataColumn> ls = new List<SecureRecordBase.DataColumn>();
				var sb = new StringBuilder(1024);
				var a = new SqlFieldMapper2(Context, command, StringTableLoader.GetString(61028));
				a.OnBeforeBuild(true);
				Columns = a.BuildMultiValueProperties(o.Schema, scope);
				// The generated and default columns are filled first and the scope's properties
				// second, so a property bound to the same slot as a default overwrites it.
				AddParameters(o, trn, a, vs);
				CollectValues(o, scope, vs);
				// build output clause
				ls.Add(a.FindOrAddField(StringTableLoader.GetString(46830)));
				// build value clause
				a.AppendColumnsAndValues(sb, vs, ls);
				command.CommandText = sb.ToString();
				// The output field added to ls comes back as the scalar, which becomes the new
				// row's Int32 key.
				id = Convert.ToInt32(command.ExecuteScalar());
			}
			// An exception before this line disposes the transaction uncommitted, rolling the
			// insert back.
			trn.Commit();
		}
		// The key is assigned only after the commit, so the object gets an ID only once the row is
		// stored.
		o.Key.Assign(id);
		return true;
	}

	public bool Update(IRecentEntryObject o, IScope scope, bool append)
	{
		object[] vold;
		if (o == null) throw new ObjectNotFoundException(StringTableLoader.GetString(65379), ErrorCode.InvalidParameter);
		if(!o.Key.HasValue)
			throw new InvalidKeyException(o.Schema, null);

		// The stored row is loaded before the lock and serves as the baseline for the change
		// comparison below.
		vold = Load(o.Schema, o.Key);

		using (new AccessBase.ProcessLock(Connection, GetType().FullName))
		using (var trn = Connection.BeginTransaction())
		using (var command = new SqlCommand("", Connection, trn))
		{
			var sb = new StringBuilder(1024);
			var a = new SqlFieldMapper2(Context, command, StringTableLoader.GetString(61028)) { SearchMode = false };
			a.OnBeforeBuild(true);
			// Cloned so the field writes change only vnew and leave vold intact for comparison.
			var vnew = (object[])vold.Clone();
			// Only scope fields are written: a scope name missing from the schema throws, and a
			// field whose ResolveFieldType returns null is skipped.
			foreach(var f in scope.GetScope())
			{
				var fs = o.Schema[f];
				if(fs == null)
					throw new InvalidOperationException(StringTableLoader.GetString(9074));
				var cs = a.ResolveFieldType(fs, scope.GetPropertyScope(f));
				if(cs != null)
				{
					// For this one name-matched field, and only when append is set, the enum
					// binding receives the values in slots 6 and 13 of vnew together with the
					// object's value before WriteFrom writes that field.
					if(ModelHelpers.CaselessSysEqual(f, StringTableLoader.GetString(59135)) && append)
					{
						((SqlFieldMapper2.EnumFieldBinding)cs).ApplyKeyValues(vnew[6], vnew[13],
							o[cs.ID]);
					}
					cs.WriteFrom((i,v) => vnew[i] = v, o[cs.ID]);
				}
			}
			var w = a.ToSql(new MxInt32KeyClause(StringTableLoader.GetString(18245),
				(KeySchema)o.Schema[StringTableLoader.GetString(16533)], (MxInt32KeyBase)o.Key));
			// When no column differs between vnew and vold, nothing is appended and no statement
			// runs, yet the transaction still commits and true is returned.
			if(a.TryAppendChangedColumns(sb, vnew, vold, null))
			{
				a.AppendTableHeader(sb);
				a.AppendBlock2(sb, w);
				command.CommandText = sb.ToString();
				command.ExecuteNonQuery();
			}
			trn.Commit();
		}
		return true;
	}

	public void Delete(IRecentEntryObject o)
	{
		Load(o.Schema, o.Key);

		using (new AccessBase.ProcessLock(Connection, GetType().FullName))
		using(var trn = Connection.BeginTransaction())
		using(var command = new SqlCommand("", Connection, trn))
		{
			var sb = new StringBuilder(1024);
			// The delete text is built from the alias, then the table header, then the key where
			// block.
			var a = new SqlFieldMapper2(Context, command, null);
			a.AppendAlias(sb);
			a.AppendTableHeader(sb);
			var w = a.ToSql(new MxInt32KeyClause(StringTableLoader.GetString(18245),
				o.Schema[StringTableLoader.GetString(16879)] as KeySchema, (MxInt32KeyBase)o.Key));
			a.AppendBlock2(sb, w);
			command.CommandText = sb.ToString();
			command.ExecuteNonQuery();
			trn.Commit();
		}
	}

	/// <summary>
	/// Returns the first matching row's values in reader column order, or null when no row matches.
	/// Its length follows FieldCount, not the 14 slots Create uses.
	/// </summary>
	public object[] Load(RecentEntrySchema c, RecentEntryKey k)
	{
		object[] o = null;
		using(var z = Connection.CreateCommand())
		{
			var sb = new StringBuilder(1024);
			var a = new SqlFieldMapper2(Context, z, null);
			a.OnBeforeBuild(true);
			a.AppendSelect(sb);
			a.AppendTableHeader(sb);
			a.AppendBlock2(sb, a.ToSql(new MxInt32KeyClause(StringTableLoader.GetString(18245),
				(KeySchema)c[StringTableLoader.GetString(16879)], (MxInt32KeyBase)k)));
			z.CommandText = sb.ToString();
			using(var r = z.ExecuteReader())
			{
				if(r.HasRows && r.Read())
				{
					o = new object[r.FieldCount];
					r.GetValues(o);
				}
			}
		}
		return o;
	}

	/// <summary>
	/// Stores the context in this class's field and hides the base class's SetSecurity, which has
	/// an empty body.
	/// </summary>
	public void SetSecurity(ISecContext sctx)
	{
		SecurityContext = sctx;
	}
	#endregion IRecentEntryAccess implementations
}
