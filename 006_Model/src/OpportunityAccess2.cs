/*
 * Loads, creates, updates and deletes opportunity records. Create and Update share one shape:
 * check rights, take a ProcessLock named after the runtime type, open a transaction, build an
 * OpportunityEntity from factory delegates, load o's values into it, save and commit, then
 * optionally reload o through LoadByKey. LoadByKey stores the column bindings it builds in
 * ColumnBindings, which ApplyFields then uses to fill the object from the first matching row.
 * Delete goes through a stored procedure instead of the entity. The overloads that take a scope
 * ignore it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;

internal class OpportunityAccess2 : OpportunityAccess3, IOpportunityAccess, IAccess, IDisposable {
  public OpportunityAccess2(IAccessContext context, Action<IOpportunityAccess> action = null) : base(context) {
    if (action == null) return;
    action(this);
  }

  /// <summary>
  /// Returns false when no row matches the key; only the first row is read even if several match.
  /// </summary>
  public bool LoadByKey(IOpportunityObject o, OpportunityKey key) {
    using (var command = Connection.CreateCommand()) {
      var builder = new StringBuilder(1024);
      var looper = new OpportunitySqlBuilder(Context, command, "opp") { SearchMode = true };
      looper.OnBeforeBuild(true);
      ColumnBindings = looper.BuildMultiValueProperties(o.Schema, o);
      var entityClause = looper.ToSql(new MxEntityKeyClause("id", o.Schema["Key"] as KeySchema, key));
      looper.AppendSelect(builder);
      looper.AppendTableHeader(builder);
      looper.AppendBlock2(builder, entityClause);
      command.CommandText = builder.ToString();
      using (var reader = command.ExecuteReader()) {
        if (reader.HasRows && reader.Read()) {
          var getter = new Func<int, object>(i => reader[i]);
          ApplyFields(getter, o);
          return true;
        }
      }
    }
    return false;
  }

  public bool Create(IOpportunityObject o, IScope scope, OpportunityAccessOptions option) {
    return Create(o, option);
  }
  public bool Create(IOpportunityObject o, OpportunityAccessOptions option) {
    if (o == null) throw new ObjectNotFoundException("Null is specified to the 'o' parameter.", ErrorCode.InvalidParameter);
    if (!Context.Security.OpportunityHandler.CanCreate()) throw new MxAccessDeniedException(ErrorCode.CreateAccessDenied, o.Schema);
    // Objects with the default schema are not created here; Update has a separate path for them.
    if (o.Schema is OpportunityDefaultSchema) throw new NotImplementedException();
    using (new ProcessLock(Connection, GetType().FullName)) {
      using (var trans = Connection.BeginTransaction()) {
        using (var writer = new OpportunityEntity(Context, o.Schema) {
          Creator = () => new CrudCommands(Context, true),
          UdfCreator = () => new ClientCodeTable(Context, true),
          PartnerCreator = () => new ActivityDataAccess(Context, true),
          SalesPorcessCreator = () => new ProcessStore(Context),
          SalesStageCreator = () => new ProcessStageAccess3(Context)
        }) {
          writer.LoadFieldValues(o);
          // Unless option is null or IgnoreDefault is set, the stored default record for the
          // current user (current user id, number 0) is loaded in DefaultMode into the writer
          // before InitializeDefaults and ApplyValues run, so the values from o are applied on top
          // of it.
          if (option != null && !option.IgnoreDefault) {
            var defaultKey = ModelHelpers.GetSchema<OpportunityDefaultSchema>(Context)["Key"].CreateObject<OpportunityDefaultKey>(_ => _.Assign(Context.CurrentUserId, 0));
            writer.EnsureRecord();
            writer.Partner.AddAbEntryPartner(Schema["User"]);
            writer.Udf.InitializeValues();
            writer.LoadRecord(trans.Connection, trans, defaultKey, new ReadOption(1) { DefaultMode = true });
          }
          writer.InitializeDefaults(trans);
          writer.ApplyValues(o);
          writer.SaveChanges(trans, null);
          trans.Commit();
          // The new key is copied back to o only after the commit has succeeded.
          o.Key.Assign(writer.Key);
        }
      }
    }

    // The key is copied into a fresh OpportunityKey before o.Clear() so the reload still has it;
    // the reload's result is not checked and true is returned either way.
    if (option != null && option.ReadAfterSave && !Valraria.Model.Scope.HasLessOrAll(o, "opp")) {
      var key = o.Schema["Key"].CreateObject<OpportunityKey>(_ => _.Assign(o.Key));
      o.Clear();
      LoadByKey(o, key);
    }
    return true;
  }

  public bool Update(IOpportunityObject o, IScope scope, OpportunityAccessOptions opt) {
    return Update(o, opt);
  }
  public bool Update(IOpportunityObject o, OpportunityAccessOptions opt) {
    if (o == null) throw new ObjectNotFoundException("Null is specified to the 'o' parameter.", ErrorCode.InvalidParameter);
    if (!ModelHelpers.HasValue(o.Key)) throw new ObjectNotFoundException("Null is specified to the 'o' parameter.", ErrorCode.InvalidKey);
    string userId;
    // For the default schema, the CurrentUser placeholder key is replaced by the current user's id
    // with number 0, and the owning user id is then taken from the key.
    if (o.Schema is OpportunityDefaultSchema) {
      if (UidKey.CurrentUser.Equals(o.Key.Value))
        o.Key.Assign(Context.CurrentUserId, 0);
      userId = o.Key.GetDefaultEntryUid();
    } else {
      userId = null;
    }

    // A default entry may be updated only by an administrator or by its own user; every other
    // update, including a default-schema key that yields no user id, needs CanUpdate.
    if (userId != null) {
      if (!Context.Security.Role.Administrator && !ModelHelpers.SysString.Equals(Context.CurrentUserId, userId))
        throw new MxAccessDeniedException(ErrorCode.UpdateAccessDenied, o.Schema);
    } else if (!Context.Security.OpportunityHandler.CanUpdate()) throw new MxAccessDeniedException(ErrorCode.UpdateAccessDenied, o.Schema);

    using (new ProcessLock(Connection, GetType().FullName)) {
      using (var trans = Connection.BeginTransaction()) {
        // DefaultMode on the command factory is on exactly when a default entry's user id was
        // found.
        using (var writer = new OpportunityEntity(Context, o.Schema) {
          Creator = () => new CrudCommands(Context, true) { DefaultMode = userId != null },
          UdfCreator = () => new ClientCodeTable(Context, true),
          PartnerCreator = () => new ActivityDataAccess(Context, true),
          SalesPorcessCreator = () => new ProcessStore(Context),
          SalesStageCreator = () => new ProcessStageAccess3(Context)
        }) {
          writer.LoadFieldValues(o);
          // When no stored row matches the key nothing is saved or committed, and false is
          // returned.
          if (writer.LoadRecord(trans.Connection, trans, o.Key, new ReadOption(1))) {
            // beforeWriter receives a copy of the stored state before o's values are applied, and
            // SaveChanges gets it as the state before the change.
            var beforeWriter = new OpportunityEntity(Context, o.Schema);
            writer.MergeInto(beforeWriter);
            writer.ApplyValues(o);
            writer.SaveChanges(trans, beforeWriter);
            trans.Commit();
          } else {
            return false;
          }
        }
      }
    }

    if (opt != null && opt.ReadAfterSave && !Valraria.Model.Scope.HasLessOrAll(o, "opp")) {
      var key = o.Schema["Key"].CreateObject<OpportunityKey>(_ => _.Assign(o.Key));
      o.Clear();
      LoadByKey(o, key);
    }
    return true;
  }

  public void Delete(IOpportunityObject o) {
    /// If there is no right to remove the opportunity data, the client throws AccessDeniedException.
    if (!Context.Security.OpportunityHandler.CanDelete())
      throw new MxAccessDeniedException(ErrorCode.DeleteAccessDenied, "Failed to delete a object.");
    using (new ProcessLock(Connection, GetType().FullName)) {
      using (var trans = Connection.BeginTransaction()) {
        // The key's Id, as an nvarchar of up to 32 characters, and its Number are passed as input
        // parameters.
        using (var cmd = new SqlCommand("sp_MxOppDelete", trans.Connection, trans) { CommandType = CommandType.StoredProcedure }) {
          cmd.Parameters.Add(new SqlParameter("@id", SqlDbType.NVarChar, 32) { Direction = ParameterDirection.Input, Value = o.Key.Id });
          cmd.Parameters.Add(new SqlParameter("@number", SqlDbType.Int) { Direction = ParameterDirection.Input, Value = o.Key.Number });
          cmd.Parameters.Add(new SqlParameter("@ResCode", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue });
          /// The client executes the query using the 'cmd' variable.
          cmd.ExecuteNonQuery();
          // The procedure's return value in @ResCode must be 0; any other value throws before
          // Commit, so the transaction is disposed without being committed.
          if ((int)cmd.Parameters["@ResCode"].Value != 0)
            throw new MxAccessDeniedException(ErrorCode.DeleteAccessDenied, o.Schema);
          trans.Commit();
        }
      }
    }
  }

  /// <summary>
  /// Replaces whatever list the caller passed with a new empty one, so no field checks are ever
  /// reported.
  /// </summary>
  public void Validate(IOpportunityObject o, ref List<ValidationFieldCheck> v) {
    v = new List<ValidationFieldCheck>();
  }
  /// <summary>
  /// Relies on ColumnBindings from the last LoadByKey call; getter maps a column index to the
  /// current row's value.
  /// </summary>
  public void ApplyFields(Func<int, object> getter, IOpportunityObject o) {
    foreach (SecureRecordBase.ColumnBinding fs in ColumnBindings) {
      fs.ReadInto(getter, o[fs.ID]);
    }
  }
}
