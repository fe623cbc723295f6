/*
 * Reads and writes lead records through SQL Server, checking the lead permission handler before
 * each change. Create, Update and Delete each take a named process lock and open one transaction
 * on the shared connection, then let a LeadRecord load, check and persist the lead and its related
 * data. Create and Update can re-read the saved lead into the same object through Read, which
 * builds a keyed SELECT with LeadQueryBuilder. PreReadDynamicOptions warms a lazily created UDF
 * definition provider, which Dispose releases only if it was ever created.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Valraria.Data;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;

internal class LeadAccess : LeadReaderBase, Valraria.Model.Access.ILeadAccess
{
    /// <summary>
    /// Backing field for OptionsAccess; stays null until the first use of that property, and
    /// Dispose checks it for null.
    /// </summary>
    protected UdfDefinitionProvider OptionsAccessCache;

    /// <summary>
    /// Creates the provider on first access and returns the same instance afterwards, so one
    /// provider serves the object's whole lifetime.
    /// </summary>
    protected UdfDefinitionProvider OptionsAccess
    {
    	get
    	{
    		if (OptionsAccessCache == null)
    		{
    			OptionsAccessCache = new UdfDefinitionProvider(Context);
    		}
    		return OptionsAccessCache;
    	}
    }

    /// <summary>
    /// The optional initializer runs after the base constructor, so it sees a fully constructed
    /// access object and can configure it before first use.
    /// </summary>
    public LeadAccess(Valraria.Model.IAccessContext context, Action<ILeadAccess> initializer = null)
        :
        base(context)
    {
        if (initializer != null)
            initializer(this);
    }

    /// <summary>
    /// The null check comes before the permission check, so a null lead always gives
    /// ObjectNotFoundException, even for a caller without create rights.
    /// </summary>
    public bool Create(ILeadObject o, IScope scope, LeadAccessOption option)
    {
        if (o == null)
            throw new ObjectNotFoundException(MXResource.ResMngr.GetString("Access.NoLeadData"), ErrorCode.InvalidParameter);
        else if (!Context.Security.LeadHandler.CanCreate())
            throw new MxAccessDeniedException(ErrorCode.CreateAccessDenied, o.Schema);

        // The lock is named by this type's full name, so concurrent creates, updates and deletes
        // through this class are serialized on the connection; the LeadRecord gets factories for
        // the lead list, UDF table, phones, emails, links and process stages it may need while
        // persisting.
        using (new AccessBase.ProcessLock(Connection, GetType().FullName))
        using (SqlTransaction transaction = Connection.BeginTransaction())
        using (LeadRecord util = new LeadRecord(Context, o.Schema) { Creator = () => new LeadList(o.Schema, true), UdfCreator = () => new ClientCodeTable(Context, true), PhoneCreator = () => new EntityLinkAccess(Context), EmailCreator = () => new EntityTableAccess(Context), LinkCreator = () => new LinkAccess(Context), PorcessStageCreator = () => new ProcessRepository(Context), PorcessStageSetupCreator = () => new ProcessStageQuery(Context) })
        {
            // Order matters: field values are copied from the object, the lead row is saved,
            // process setup is applied, related data is persisted, and only then is the
            // transaction committed, so a throw at any step leaves nothing committed.
            util.LoadFieldValues(o);
            util.SaveLead(transaction);
            util.ApplyProcessSetup(o, null);
            util.Persist(transaction, null);
            transaction.Commit();
            // The key is copied back only after commit, so the caller's object gets the stored key
            // only when the save succeeded.
            o.Key.Assign(util.Key);
        }
        // A fresh key object is built from o.Key before o.Clear runs, so the key survives the
        // clear and Read can reload the lead with its stored values.
        if (option != null && option.ReadAfterSave && !Valraria.Model.Scope.HasLessOrAll(scope, LeadSchema.Scope_Key))
        {
            Valraria.Model.LeadKey key = o.Schema[LeadSchema.Scope_Key].CreateObject<Valraria.Model.LeadKey>(c => c.Assign(o.Key));
            o.Clear();
            Read(o, scope, key);
        }
        return true;
    }

    /// <summary>
    /// Returns false when no row matches the key; on a match only the first row is used, and the
    /// result of PopulateObject is returned.
    /// </summary>
    public bool Read(ILeadObject o, IScope scope, LeadKey key)
    {
        using (SqlCommand cmd = Connection.CreateCommand())
        {
            StringBuilder sb = new StringBuilder(1024);

            LeadQueryBuilder helper = new LeadQueryBuilder(o.Schema, cmd, "Lead") { SearchMode = true };
            helper.OnBeforeBuild(true);
            // Records the multi-value properties that the scope asks for in Fields, which the
            // reading code uses to map the result columns.
            Fields = helper.BuildMultiValueProperties(o.Schema, scope);

            // The key clause becomes a SQL condition bound to this command, and is used below as
            // the WHERE part of the statement.
            string where = helper.ToSql(new MxEntityKeyClause("Key", o.Schema[LeadSchema.Scope_Key] as Valraria.Model.KeySchema, key));

            helper.AppendSelect(sb);
            helper.AppendTableHeader(sb);
            helper.AppendBlock2(sb, where);

            cmd.CommandText = sb.ToString();
            using (SqlDataReader r = cmd.ExecuteReader())
            {
                if (r.HasRows && r.Read())
                    return PopulateObject(o, r, scope);
            }
        }
        return false;
    }

    /// <summary>
    /// Unlike Create, Update also rejects an object without a key value, before the permission
    /// check.
    /// </summary>
    public bool Update(ILeadObject o, IScope scope, LeadAccessOption option)
    {
        if (o == null)
            throw new ObjectNotFoundException(MXResource.ResMngr.GetString("Access.NoLeadData"), ErrorCode.InvalidParameter);
        else if (!o.Key.HasValue)
            throw new InvalidKeyException(o.Schema, null);
        else if (!Context.Security.LeadHandler.CanUpdate())
            throw new MxAccessDeniedException(ErrorCode.UpdateAccessDenied, o.Schema);

        using (new AccessBase.ProcessLock(Connection, GetType().FullName))
        using (SqlTransaction transaction = Connection.BeginTransaction())
        using (LeadRecord util = new LeadRecord(Context, o.Schema) { Creator = () => new LeadList(o.Schema, true), UdfCreator = () => new ClientCodeTable(Context, true), PhoneCreator = () => new EntityLinkAccess(Context), EmailCreator = () => new EntityTableAccess(Context), LinkCreator = () => new LinkAccess(Context), PorcessStageCreator = () => new ProcessRepository(Context), PorcessStageSetupCreator = () => new ProcessStageQuery(Context) })
        {
            util.LoadFieldValues(o);

            // The lead is loaded with ReadForUpdate inside the transaction; if no row is found,
            // nothing is persisted or committed and disposing the transaction rolls it back.
            if (util.LoadFromDatabase(transaction.Connection, transaction, o.Key, new Valraria.Model.Access.ReadOption(ReadType.ReadForUpdate)))
            {
                // A second, record-level permission check runs against the loaded data, on top of
                // the general CanUpdate check above.
                if (!Context.Security.LeadHandler.CanUpdate(util))
                    throw new MxAccessDeniedException(ErrorCode.UpdateAccessDenied, o.Schema);

                // oldData receives a copy of the record through MergeInto and is handed to Persist
                // as the previous state.
                LeadRecord oldData = new LeadRecord(Context, o.Schema);
                util.MergeInto(oldData);

                util.ApplyProcessSetup(o, null);
                util.Persist(transaction, oldData);
                transaction.Commit();
            }
        }
        if (option != null && option.ReadAfterSave && !Valraria.Model.Scope.HasLessOrAll(scope, LeadSchema.Scope_Key))
        {
            Valraria.Model.LeadKey key = o.Schema[LeadSchema.Scope_Key].CreateObject<Valraria.Model.LeadKey>(c => c.Assign(o.Key));
            o.Clear();
            Read(o, scope, key);
        }
        return true;
    }

    public void Delete(Valraria.Model.ILeadObject o)
    {
        if (o == null)
            throw new ObjectNotFoundException(MXResource.ResMngr.GetString("Access.NoLeadData"), ErrorCode.InvalidParameter);

        if (!o.Key.HasValue)
            throw new InvalidKeyException(o.Schema, null);

        if (!Context.Security.LeadHandler.CanDelete())
            throw new MxAccessDeniedException(ErrorCode.DeleteAccessDenied, o.Schema);

        using (new AccessBase.ProcessLock(Connection, GetType().FullName))
        using (SqlTransaction transaction = Connection.BeginTransaction())
        {
            // This LeadRecord only loads the existing row so the record-level CanDelete check can
            // run; a missing row throws ObjectNotFoundException before the stored procedure is
            // called.
            using (LeadRecord util = new LeadRecord(Context, o.Schema) { Creator = () => new LeadList(o.Schema, true) })
            {
                util.EnsureValues();

                if (util.LoadFromDatabase(transaction.Connection, transaction, o.Key, new Valraria.Model.Access.ReadOption(ReadType.ReadForUpdate)))
                {
                    if (!Context.Security.LeadHandler.CanDelete(util))
                        throw new MxAccessDeniedException(ErrorCode.DeleteAccessDenied, o.Schema);
                }
                else
                    throw new ObjectNotFoundException(o.Schema);
            }

            using (SqlCommand cmdDel = new SqlCommand("sp_delete_contact", transaction.Connection, transaction))
            {
                cmdDel.CommandType = CommandType.StoredProcedure;
                // The lead key is passed as its Id (varchar of at most 24) and its Number.
                cmdDel.Parameters.Add(new SqlParameter("@contact_id", SqlDbType.VarChar, 24) { Direction = ParameterDirection.Input, Value = o.Key.Id });
                cmdDel.Parameters.Add(new SqlParameter("@order_no", SqlDbType.Int) { Direction = ParameterDirection.Input, Value = o.Key.Number });
                cmdDel.Parameters.Add(new SqlParameter("@RetVal", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue });

                cmdDel.ExecuteNonQuery();

                // Any non-zero return value from the procedure is reported as access denied, and
                // because Commit is skipped, disposing the transaction rolls back the delete.
                if ((int)cmdDel.Parameters["@RetVal"].Value != 0)
                    throw new MxAccessDeniedException(ErrorCode.DeleteAccessDenied, o.Schema);
                else
                    transaction.Commit();
            }
        }
    }

    /// <summary>
    /// A null sequence is ignored; names are lowercased, unknown names are skipped, and both
    /// responsible-user names map to the same code, which the HashSet stores once.
    /// </summary>
    public void PreReadDynamicOptions(IEnumerable<string> options)
    {
        if (options != null)
        {
            HashSet<int> options2 = new HashSet<int>();
            foreach (string option in options)
            {
                #region Normalize Options
                string option2 = ModelHelpers.ToSysLower(option);
                switch (option2)
                {
                    case "contact_jobtitle":
                        options2.Add((int)OptionCode.JobTitle);
                        break;
                    case "cmp_id":
                        options2.Add((int)OptionCode.CompanyKey);
                        break;
                    case "lead_source":
                        options2.Add((int)OptionCode.Source);
                        break;
                    case "cascade_group":
                        options2.Add((int)OptionCode.ContactGroup);
                        break;
                    case "del_soft":
                        options2.Add((int)OptionCode.DeleteStatus);
                        break;
                    case "contact_status":
                        options2.Add((int)OptionCode.LeadStatus);
                        break;
                    case "lead_strength":
                        options2.Add((int)OptionCode.LeadStrength);
                        break;
                    case "responsible_user_id":
                    case "responsible_user_group_id":
                        options2.Add((int)OptionCode.ResponsibleUser);
                        break;
                }
                #endregion
            }
            // The provider is only touched when at least one name matched, so an all-unknown list
            // never creates it.
            if (options2.Count > 0)
                OptionsAccess.PreReadUdfDefinitions(options2);
        }
    }

    /// <summary>
    /// The provider is disposed only on an explicit dispose and only if OptionsAccessCache was ever
    /// created.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (OptionsAccessCache != null)
                OptionsAccessCache.Dispose();
        }
        base.Dispose(disposing);
    }
}
