/*
 * Reads, creates, updates and deletes campaign records over the shared Connection, checking
 * campaign security before each write. Create and Update take an AccessBase.ProcessLock named
 * after the runtime type, begin a transaction and drive a CampaignRecord writer through scope
 * binding, value application and Save before committing. When the options ask for ReadAfterSave,
 * they clear the object and reload it through Exists. Exists builds its SELECT with
 * CampaignFieldBuilder, stores the column bindings in Accessors and hands the first row to
 * PopulateFields. Delete instead runs a stored procedure and checks its return code.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Data.SqlClient;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;

internal class CampaignAccess : CampaignSearchBase, ICampaignAccess, IAccess, IDisposable
{
	/// <summary>
	/// The optional initializer runs once base(context) has finished; a null initializer is
	/// skipped.
	/// </summary>
	public CampaignAccess(IAccessContext context, Action<ICampaignAccess> initializer = null)
		: base(context)
	{
		initializer?.Invoke(this);
	}

	/// <summary>
	/// Fills campaign in place from the first matching row and returns true, or returns false when
	/// no row comes back; rows after the first are never read.
	/// </summary>
	public bool Exists(ICampaignObject campaign, CampaignKey key)
	{
		using (var cmd = Connection.CreateCommand())
		{
			var sb = new StringBuilder(1024);
			var h = new CampaignFieldBuilder(Context, cmd, StringTableLoader.GetString(41132)) { SearchMode = true };
			h.OnBeforeBuild(true);
			// Accessors is replaced on every call, before the query runs; PopulateFields maps
			// reader columns into campaign through these bindings.
			Accessors = h.BuildMultiValueProperties(campaign.Schema, campaign);
			var where = h.ToSql(new MxEntityKeyClause(StringTableLoader.GetString(18245), campaign.Schema[StringTableLoader.GetString(16533)] as KeySchema, key));
			// SELECT list, table header and WHERE block are appended in this order to form a
			// single statement.
			h.AppendSelect(sb);
			h.AppendTableHeader(sb);
			h.AppendBlock2(sb, where);

			cmd.CommandText = sb.ToString();
			using (var reader = cmd.ExecuteReader())
			{
				if (reader.HasRows && reader.Read())
				{
					PopulateFields(ix => reader[ix], campaign);
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Delegates to the two-argument overload.
	/// </summary>
	public bool Create(ICampaignObject o, IScope scope, CampaignAccessOptions option)
	{
		return this.Create(o, option);
	}

	public bool Create(ICampaignObject o, CampaignAccessOptions option)
	{
		// The null and permission checks throw before any lock or transaction is taken.
		if (o == null) throw new ObjectNotFoundException(StringTableLoader.GetString(30859), ErrorCode.InvalidParameter);
		if (!Context.Security.CampaignSecHandler.CanCreate())
			throw new MxAccessDeniedException(ErrorCode.CreateAccessDenied, o.Schema);

		// Create, Update and Delete all lock on Connection under the same name, this type's full
		// name.
		using (new AccessBase.ProcessLock(Connection, this.GetType().FullName))
		{
			using (var t = Connection.BeginTransaction())
			{
				// Create this entry
				using (var writer = new CampaignRecord(Context, o.Schema)
				{
					Creator = () => new CrudSession(Context, true),
					UdfCreator = () => new ClientCodeTable(Context, true)
				})
				{
					writer.BindScope(o);
					// Defaults are set inside the transaction before ApplyValues, so values
					// carried by o are applied after them.
					writer.SetDefaults(t);
					writer.ApplyValues(o);
					writer.Save(t, null);

					// The new key is copied into o only after Commit returns; if Save or Commit
					// throws, o.Key is not assigned.
					t.Commit();

					// Assign key
					o.Key.Assign(writer.Key);
				}
			}
		}

		if (option != null)
		{
			if (option.ReadAfterSave)
			{
				if (!Valraria.Model.Scope.HasLessOrAll(o, StringTableLoader.GetString(16879)))
				{
					// The key is copied into a new CampaignKey before o.Clear(), so the reload
					// does not depend on what Clear leaves in o.Key. The result of Exists is
					// ignored and the method returns true either way.
					var k = o.Schema[StringTableLoader.GetString(16533)].CreateObject<CampaignKey>(key => key.Assign(o.Key));
					o.Clear();
					Exists(o, k);
				}
			}
		}
		return true;
	}

	public bool Update(ICampaignObject o, IScope scope, CampaignAccessOptions opt)
	{
		return this.Update(o, opt);
	}

	/// <summary>
	/// Requires a non-null object, a key with a value and update permission. Returns false without
	/// saving when TryLoad finds no record for the key inside the transaction.
	/// </summary>
	public bool Update(ICampaignObject o, CampaignAccessOptions opt)
	{
		if (o == null) throw new ObjectNotFoundException(StringTableLoader.GetString(30859), ErrorCode.InvalidParameter);
		if (!ModelHelpers.HasValue(o.Key))
			throw new InvalidKeyException(o.Schema, null);
		if (!Context.Security.CampaignSecHandler.CanUpdate())
			throw new MxAccessDeniedException(ErrorCode.UpdateAccessDenied, o.Schema);

		using (new AccessBase.ProcessLock(Connection, this.GetType().FullName))
		{
			using (var t = Connection.BeginTransaction())
			{
				// Update the entry
				using (var writer = new CampaignRecord(Context, o.Schema)
				{
					Creator = () => new CrudSession(Context, true),
					UdfCreator = () => new ClientCodeTable(Context, true)
				})
				{
					writer.BindScope(o);
					// When no record is found for the key, nothing is saved or committed and the
					// method returns false.
					if (writer.TryLoad(t.Connection, t, o.Key, new ReadOption(ReadOption.DisplayModes.Limited)))
					{
						// Take a copy of the original record
						var original = new CampaignRecord(Context, o.Schema);
						writer.MergeInto(original);

						// Update the item with new values.
						writer.ApplyValues(o);
						// Save receives the loaded state as it was before ApplyValues changed
						// writer.
						writer.Save(t, original);

						t.Commit();
					}
					else
					{
						// Returning here disposes the writer, the uncommitted transaction and the
						// lock.
						return false;
					}
				}
			}
		}

		if (opt != null)
		{
			if (opt.ReadAfterSave)
			{
				// Same reload step as in Create.
				if (!Valraria.Model.Scope.HasLessOrAll(o, StringTableLoader.GetString(16879)))
				{
					var k = o.Schema[StringTableLoader.GetString(16533)].CreateObject<CampaignKey>(key => key.Assign(o.Key));
					o.Clear();
					Exists(o, k);
				}
			}
		}
		return true;
	}

	public void Delete(ICampaignObject o)
	{
		if (o == null) throw new ObjectNotFoundException(StringTableLoader.GetString(30859), ErrorCode.InvalidParameter);
		// Unlike Update, this method checks o.Key.HasValue directly.
		if (!o.Key.HasValue)
			throw new InvalidKeyException(o.Schema, null);
		if (!Context.Security.CampaignSecHandler.CanDelete())
			throw new MxAccessDeniedException(ErrorCode.DeleteAccessDenied, o.Schema);

		using (new AccessBase.ProcessLock(Connection, this.GetType().FullName))
		{
			using (var t = Connection.BeginTransaction())
			{
				using (var cmd = new SqlCommand(StringTableLoader.GetString(42859), t.Connection, t) { CommandType = System.Data.CommandType.StoredProcedure })
				{
					// The key's Id is sent as NVarChar(32) and its Number as Int; the third
					// parameter receives the procedure's return value.
					cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter(StringTableLoader.GetString(42761), System.Data.SqlDbType.NVarChar, 32) { Direction = System.Data.ParameterDirection.Input, Value = o.Key.Id });
					cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter(StringTableLoader.GetString(42769), System.Data.SqlDbType.Int) { Direction = System.Data.ParameterDirection.Input, Value = o.Key.Number });
					cmd.Parameters.Add(new System.Data.SqlClient.SqlParameter(StringTableLoader.GetString(42789), System.Data.SqlDbType.Int) { Direction = System.Data.ParameterDirection.ReturnValue });
					cmd.ExecuteNonQuery();
					// Any non-zero return code is reported as delete access denied, and the
					// transaction is then disposed without Commit.
					if ((int)cmd.Parameters[StringTableLoader.GetString(42789)].Value != 0)
						throw new MxAccessDeniedException(ErrorCode.DeleteAccessDenied, o.Schema);
					t.Commit();
				}
			}
		}
	}

	public void Validate(ICampaignObject o, ref List<ValidationFieldCheck> v)
	{
		// Always replaces v with a new empty list, so callers get no field checks back.
		v = new List<ValidationFieldCheck>();
	}

	public void PopulateFields(Func<int, object> getValue, ICampaignObject campaign)
	{
		// Exists sets Accessors before calling this; each binding reads its value through getValue
		// into campaign[f.ID].
		foreach (SecureRecordBase.ColumnBinding f in Accessors)
		{
			f.ReadInto(getValue, campaign[f.ID]);
		}
	}
}
