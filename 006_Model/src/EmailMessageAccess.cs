/*
 * Reads, creates, updates and deletes email message records with SQL text assembled by
 * EmailAccountMapper and run on the inherited connection. Create, Update and Delete first ask an
 * EmailMessageSecHandler built from the context stored by SetSecurity. Each then holds a process
 * lock named after this type while one transaction runs and is committed. Create pulls each
 * attachment's uploaded bytes before the lock, saves the attachments under a newly generated
 * reference key inside the transaction, inserts the message, then sets the object's key and
 * removes the upload data. Update and Delete first read the stored row through LoadRecordValues.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using Valraria.Model;
using Valraria.Model.Query;
using Valraria.Model.Security;
using Valraria.Model.Access;
using Valraria.Model.Access.Sql;

internal class EmailMessageAccess: EmailMessageAccessBase, IEmailMessageAccess
{
	/// <summary>
	/// Null until SetSecurity is called; each write method builds its EmailMessageSecHandler from
	/// whatever is stored here at call time.
	/// </summary>
	protected ISecContext securityContext = null;
	
	public EmailMessageAccess(IAccessContext context, Action<IEmailMessageAccess> action = null): base(context)
	{
	}

	/// <summary>
	/// Fills o from the first row matching key and returns true, or returns false when no row
	/// matches; only the properties named in scope are selected and mapped.
	/// </summary>
	public bool Read(IEmailMessageObject o, IScope scope, EmailMessageKey key)
	{
		using(SqlCommand cmd = this.Connection.CreateCommand())
		{
			StringBuilder strSql = new StringBuilder(1024);
			{
				EmailAccountMapper qb = new EmailAccountMapper(this.Context, cmd, null);
				qb.OnBeforeBuild(true);
				// These bindings tie each scoped property to a column position in the SELECT built
				// by this same mapper, and MapRecord uses them to read the row back, so both must
				// come from one builder.
				List<SecureRecordBase.ColumnBinding> fields = qb.BuildMultiValueProperties(o.Schema, scope);
				string strWhere = qb.ToSql(new MxEntityKeyClause(StringTableLoader.GetString(18245), o.Schema[StringTableLoader.GetString(16533)] as KeySchema, key));
				qb.AppendSelect(strSql);
				qb.AppendTableHeader(strSql);
				qb.AppendBlock2(strSql, strWhere);
				cmd.CommandText = strSql.ToString();

				using(SqlDataReader r = cmd.ExecuteReader())
				{
					if(r.HasRows && r.Read())
					{
						MapRecord(r, fields, o as EmailMessageObject);
						
						return true;
					}
					else return false;
				}
			}
		}
	}
	/// <summary>
	/// Inserts o as a new record and returns true; a null o raises ObjectNotFoundException and a
	/// denied create raises MxAccessDeniedException before any data is touched.
	/// </summary>
	public bool Create(IEmailMessageObject o, IScope scope)
	{
		if(o == null) { throw new ObjectNotFoundException(StringTableLoader.GetString(55507), ErrorCode.InvalidParameter); }
		
		EmailMessageSecHandler msh = new EmailMessageSecHandler(this.securityContext);
		if (!msh.CanCreate())
		{ 
			throw new MxAccessDeniedException(ErrorCode.CreateAccessDenied, o.Schema);
			}
		
		// Slot layout is shared with FillDefaultValues, which writes slots 1 to 13 and 20 to 33;
		// slots 1 and 2 later become the object's key.
		object[] values = new object[35];
		
		List<IAttachmentObject> attachmentlist = new List<IAttachmentObject>();
		
		foreach (var sp in o.GetScope())
		{
			if (o.Schema[sp] is AttachmentEnumSchema)
			{
				attachmentlist.AddRange(((IMultiValue)o).Property<AttachmentEnumField>(sp));
				}
			}
		
		if(attachmentlist.Count > 0)
		{
			// Runs before the lock and transaction, so a missing upload or a path without a usable
			// extension throws MxException before anything is written.
			this.LoadAttachmentData(ref attachmentlist);
			}
		
		// The lock name is this type's full name, so Create, Update and Delete of this class all
		// use the same name.
		using(new AccessBase.ProcessLock(Connection, GetType().FullName))
		{
			using (SqlTransaction t = this.Connection.BeginTransaction())
			{ 
				// Names the attachment properties handed to SaveAttachments; apart from the first,
				// these are the ones LoadAttachmentData reads or fills.
				Scope storageScope = new Scope(new String[] { StringTableLoader.GetString(16533), StringTableLoader.GetString(54801), StringTableLoader.GetString(9014), StringTableLoader.GetString(53255), StringTableLoader.GetString(53339), StringTableLoader.GetString(54810) }) ;
			
				// Save the attachments and get the key they are stored under
				if (attachmentlist.Count > 0)
				{
					using (SqlCommand cmd = new SqlCommand("", this.Connection, t))
					{
						AttachmentSqlBuilder bus = new AttachmentSqlBuilder(Context, cmd, StringTableLoader.GetString(109814));
						// The generated key is stored on the message; EmailMessageSearcher later
						// passes that stored value to QueryAttachments to fetch the attachments
						// again.
						string pathRefKey=GenerateUniqueKey(StringTableLoader.GetString(36342));
						bus.SaveAttachments(t, attachmentlist, storageScope, cmd, pathRefKey);
						
						((IMultiValue)o).Property<IntegerField>(StringTableLoader.GetString(55424)).Value = 1;
						((IMultiValue)o).Property<StringValue>(StringTableLoader.GetString(55538)).Value = pathRefKey;
					} 
				}
				else
				{
					((IMultiValue)o).Property<IntegerField>(StringTableLoader.GetString(55424)).Value = 0;
					((IMultiValue)o).Property<StringValue>(StringTableLoader.GetString(55538)).Clear();
				}
				// Execute query
				using (SqlCommand cmd = new SqlCommand("", t.Connection, t))
				{
					List<SecureRecordBase.DataColumn> columns = new List<SecureRecordBase.DataColumn>();
					StringBuilder strSql = new StringBuilder(1024);
					EmailAccountMapper qb = new EmailAccountMapper(this.Context, cmd, StringTableLoader.GetString(182254));
					qb.OnBeforeBuild(true);
					List<SecureRecordBase.ColumnBinding> fields = qb.BuildMultiValueProperties(o.Schema, scope);
					
					//always store the body type
					fields.Add(qb.BuildInteger(new IntegerSchema(o.Schema.AContext, new FieldCode(StringTableLoader.GetString(55424))), 
						scope.GetPropertyScope(StringTableLoader.GetString(55424))));
					
					// Must run before CopyPropertiesToArray, which overwrites each slot bound to a
					// scoped property, so defaults remain only in unbound slots.
					FillDefaultValues(o, t, null, values);
	
					CopyPropertiesToArray(o, fields, values);
					
					// These columns go with values to AppendColumnsAndValues; the three
					// conditional ones are added only when the object does not contain the
					// property checked before each.
					columns.Add(qb.FindOrAddField(StringTableLoader.GetString(46830)));
					columns.Add(qb.FindOrAddField(StringTableLoader.GetString(182257)));
					if (!o.Contains(StringTableLoader.GetString(17713)))
					{
						columns.Add(qb.FindOrAddField(StringTableLoader.GetString(46192)));
					}
					if (!o.Contains(StringTableLoader.GetString(17609)))
					{
						columns.Add(qb.FindOrAddField(StringTableLoader.GetString(33634)));
					}
					if (!o.Contains(StringTableLoader.GetString(31943)))
					{
						columns.Add(qb.FindOrAddField(StringTableLoader.GetString(31943)));
					}
					
					qb.AppendColumnsAndValues(strSql, values, columns);
	
					cmd.CommandText = strSql.ToString();
					Convert.ToInt32(cmd.ExecuteScalar());
				}
				// done
				t.Commit();
			}
		}
		// Assign the Correct key
		o.Key.Assign(SecureRecordBase.DataColumn.ToStringValue(values[1], null), SecureRecordBase.DataColumn.ToInt32Value(values[2], null));

		// Upload data is removed only after commit; an exception anywhere above skips this,
		// leaving the uploads in place.
		if(attachmentlist.Count > 0)
			this.DeleteAttachmentData(attachmentlist);
		
		return true;
	}

	protected void DeleteAttachmentData(List<IAttachmentObject> attachlist)
	{
		foreach(IAttachmentObject attach in attachlist)
		{
			if(((IMultiValue)attach).Property<StringValue>(StringTableLoader.GetString(53255)).HasValue)
			{
				BinaryUploadStorage.DeleteBinaryData(this.Connection, ((IMultiValue)attach).Property<StringValue>(StringTableLoader.GetString(53255)).Value);
			}
	  }
	}

	/// <summary>
	/// For each attachment, copies the uploaded bytes and their length into the attachment and
	/// derives its extension from the path. Throws MxException when the storage reference is empty,
	/// the lookup returns null, or the extension has fewer than two characters.
	/// </summary>
	protected void LoadAttachmentData(ref List<IAttachmentObject> attachlist)
	{
		foreach(IAttachmentObject attach in attachlist)
		{
			if(((IMultiValue)attach).Property<StringValue>(StringTableLoader.GetString(53255)).HasValue)
			{
				System.IO.MemoryStream stream = BinaryUploadStorage.LookupBinaryData(Connection, ((IMultiValue)attach).Property<StringValue>(StringTableLoader.GetString(53255)).Value);
				if(stream == null)
				{
					throw new MxException(StringTableLoader.GetString(182151));
				}
			
				byte[] imgdata = stream.ToArray();

				((IMultiValue)attach).Property<BinaryField>(StringTableLoader.GetString(54810)).Value = imgdata;
				((IMultiValue)attach).Property<IntegerField>(StringTableLoader.GetString(53339)).Value = imgdata.Length;
			}
			else
			{
				throw new MxException(StringTableLoader.GetString(182084));
			}

			String ext = "";
			StringValue path = ((IMultiValue)attach).Property<StringValue>(StringTableLoader.GetString(54801));
			if(path.HasValue && path.Value.Contains(StringTableLoader.GetString(29405)))
			{
				// The extension starts at the last occurrence of the separator and keeps it; a
				// path without the separator leaves ext empty, which the next check rejects.
				ext = path.Value.Substring(path.Value.LastIndexOf(StringTableLoader.GetString(29405)));
			}

			if(ext.Length < 2)
			{
				throw new MxException(StringTableLoader.GetString(182104));
			}

			((IMultiValue)attach).Property<StringValue>(StringTableLoader.GetString(9014)).Value = ext;
			
		}

	} 
	
	/// <summary>
	/// Writes the scoped properties of an existing record and returns true; a null o or a key
	/// without a value throws before the permission check.
	/// </summary>
	public bool Update(IEmailMessageObject o, IScope scope)
	{
		#region CheckingForNulls
		if(o == null) { throw new ObjectNotFoundException(StringTableLoader.GetString(55507), ErrorCode.InvalidParameter); }
		if (!o.Key.HasValue)
			throw new InvalidKeyException(o.Schema, null);
		#endregion
		
		EmailMessageSecHandler msh = new EmailMessageSecHandler(this.securityContext);
		if (!msh.CanUpdate()) { throw new MxAccessDeniedException(ErrorCode.UpdateAccessDenied, o.Schema); }
		
		// Read before the lock; LoadRecordValues returns null when no row matches, and the Clone
		// call below then throws NullReferenceException.
		object[] storedValues = LoadRecordValues(o.Schema, o.Key);
		
		using(new AccessBase.ProcessLock(Connection, GetType().FullName))
		{
			using (SqlTransaction t = this.Connection.BeginTransaction())
			{
				using (SqlCommand cmd = new SqlCommand("", t.Connection, t))
				{
					StringBuilder strSql = new StringBuilder(1024);
					EmailAccountMapper qb = new EmailAccountMapper(this.Context, cmd, StringTableLoader.GetString(182254));
					qb.SearchMode = false;
					qb.OnBeforeBuild(true);
					// A copy, so storedValues keeps the row as read and can be compared with the
					// edited values.
					object[] values = (object[])storedValues.Clone();

					foreach(var p in scope.GetScope())
					{
						MxFieldSchema fs = o.Schema[p];
						
						// Every property named in scope must exist in the schema; properties for
						// which ResolveFieldType returns null keep their stored values.
						if (fs == null) throw new System.InvalidOperationException(StringTableLoader.GetString(9074));
						
						SecureRecordBase.ColumnBinding field = qb.ResolveFieldType(fs, scope.GetPropertyScope(p));
						
						if (field != null) field.WriteFrom((pos, x) => { values[pos] = x; }, o[field.ID]);
					}
					
					String where = qb.ToSql(new MxEntityKeyClause(StringTableLoader.GetString(18245), o.Schema[StringTableLoader.GetString(16533)] as KeySchema, o.Key));

					// Both arrays are passed to TryAppendChangedColumns and the statement runs
					// only when it returns true; the transaction is committed either way.
					if(qb.TryAppendChangedColumns(strSql, values, storedValues, null))
					{
						qb.AppendTableHeader(strSql);
						qb.AppendBlock2(strSql, where);
						cmd.CommandText = strSql.ToString();
						cmd.ExecuteNonQuery();
					}

					t.Commit();
				}
			}
		}
		return true;
	}

	public void Delete(IEmailMessageObject o)
	{
		EmailMessageSecHandler msh = new EmailMessageSecHandler(this.securityContext);
		if (!msh.CanDelete()) { throw new MxAccessDeniedException(ErrorCode.DeleteAccessDenied, o.Schema); }
		
		LoadRecordValues(o.Schema, o.Key);
		
		using(new AccessBase.ProcessLock(Connection, GetType().FullName))
		{
			using (SqlTransaction t = this.Connection.BeginTransaction())
			{
				using(SqlCommand cmd = new SqlCommand("", t.Connection, t))
				{
					StringBuilder strSql = new StringBuilder(1024);
					EmailAccountMapper qb = new EmailAccountMapper(this.Context, cmd, null);		
					qb.AppendAlias(strSql);
					qb.AppendTableHeader(strSql);
					qb.AppendBlock2(strSql, qb.ToSql(new MxEntityKeyClause(StringTableLoader.GetString(18245), o.Schema[StringTableLoader.GetString(16879)] as KeySchema, o.Key)));
					cmd.CommandText = strSql.ToString();
					cmd.ExecuteNonQuery();
					t.Commit();
				}
			}	
		}
	}
	
	/// <summary>
	/// Returns every column of the first row matching id as an array sized by the reader's
	/// FieldCount, or null when no row matches.
	/// </summary>
	public object[] LoadRecordValues(EmailMessageSchema schema, EmailMessageKey id)
	{
		object[] read = null;
		using(SqlCommand cmd = this.Connection.CreateCommand())
		{
			StringBuilder strSql = new StringBuilder(1024);
			EmailAccountMapper qb = new EmailAccountMapper(this.Context, cmd, null);
			qb.OnBeforeBuild(true);
			qb.AppendSelect(strSql);
			qb.AppendTableHeader(strSql);
			qb.AppendBlock2(strSql, qb.ToSql(new MxEntityKeyClause(StringTableLoader.GetString(18245), schema[StringTableLoader.GetString(16879)] as KeySchema, id)));
			cmd.CommandText = strSql.ToString();
			using(SqlDataReader reader = cmd.ExecuteReader())
			{
				if(reader.HasRows && reader.Read())
				{
					read = new object[ reader.FieldCount ];
					reader.GetValues(read);
				}
			}
		}
		return read;
	}
	
	public void SetSecurity(ISecContext sctx)
	{
		this.securityContext = sctx;
	}
}
