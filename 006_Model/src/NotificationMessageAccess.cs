/*
 * Writes and deletes notification records in SQL Server, each under a process lock named after the
 * runtime type and inside a transaction. Create and Delete check permissions with a handler built
 * from the context stored by SetSecurity, then build their statement with a query builder. Create
 * sends the object's audit and field values and writes the returned id into the object's key.
 * LoadValues fetches the raw column values of one record by key.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;

using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using Valraria.Model.Security;

internal class NotificationMessageAccess : NotificationMessageAccessBase, INotificationMessageAccess, IAccess, IDisposable
{
  protected ISecContext SecContext;

  public NotificationMessageAccess(IAccessContext c, Action<INotificationMessageAccess> builder = null)
    : base(c)
  {
    SecContext = null;
  }

  public bool Read(INotificationMessageObject o, IScope scope, NotificationMessageKey key)
  {
    return false;
  }

  public bool Create(INotificationMessageObject o, IScope scope)
  {
    // A null object is refused before any security check or database work.
    if (o == null)
    {
      throw new ObjectNotFoundException(StringTableLoader.GetString(53622), ErrorCode.InvalidParameter);
    }

    var newId = 0;
    // WriteAuditValues and WriteValues fill these seventeen slots before the builder turns them
    // into the statement's columns and values.
    var values = new object[17];
    var security = new NotificationSetupSecHandler(SecContext);
    if (!security.CanCreate())
    {
      throw new MxAccessDeniedException(ErrorCode.CreateAccessDenied, (MxFieldSchema)o.Schema);
    }

    using (new AccessBase.ProcessLock(Connection, GetType().FullName))
    {
      using (var transaction = Connection.BeginTransaction())
      {
        using (var command = new SqlCommand("", Connection, transaction))
        {
          var columns = new List<SecureRecordBase.DataColumn>();
          var sql = new StringBuilder(1024);
          var builder = new NotificationSetupSchema2(Context, command, StringTableLoader.GetString(189425));
          builder.OnBeforeBuild(true);
          Fields = builder.BuildMultiValueProperties(o.Schema, scope);
          WriteAuditValues(o, builder, values);
          WriteValues(o, scope, values);
          columns.Add(builder.FindOrAddField(StringTableLoader.GetString(189314)));
          builder.AppendColumnsAndValues(sql, values, columns);
          command.CommandText = sql.ToString();
          // The first column of the first returned row becomes the new id, and the key receives it
          // only after the commit and the lock release.
          newId = Convert.ToInt32(command.ExecuteScalar());
        }
        transaction.Commit();
      }
    }

    o.Key.Assign(newId);
    return true;
  }

  public bool Update(INotificationMessageObject o, IScope scope)
  {
    return false;
  }

  public void Delete(INotificationMessageObject o)
  {
    // Deleting one object builds a key clause on its key field and routes it through the
    // clause-based Delete, so the same permission check applies.
    Delete(new MxInt64KeyClause(StringTableLoader.GetString(18245), o.Schema[StringTableLoader.GetString(16879)] as KeySchema, (MxInt64KeyBase)o.Key));
  }

  /// <summary>
  /// Throws before taking the lock when delete permission is missing; the statement built from the
  /// clause then runs and commits in a single transaction.
  /// </summary>
  public void Delete(Clause q)
  {
    var security = new NotificationSetupSecHandler(SecContext);
    if (!security.CanDelete())
    {
      throw new MxAccessDeniedException(ErrorCode.DeleteAccessDenied, StringTableLoader.GetString(189330));
    }

    using (new AccessBase.ProcessLock(Connection, GetType().FullName))
    {
      using (var transaction = Connection.BeginTransaction())
      {
        using (var command = new SqlCommand("", Connection, transaction))
        {
          var sql = new StringBuilder(1024);
          var builder = new NotificationSetupSchema2(Context, command, StringTableLoader.GetString(189425));
          builder.AppendAlias(sql);
          builder.AppendTableHeader(sql);
          builder.AppendBlock2(sql, builder.ToSql(q));
          command.CommandText = sql.ToString();
          command.ExecuteNonQuery();
          transaction.Commit();
        }
      }
    }
  }

  /// <summary>
  /// Returns null when no row matches; otherwise the first row's values in column order, sized by
  /// the reader's field count.
  /// </summary>
  protected object[] LoadValues(NotificationMessageSchema schema, NotificationMessageKey key)
  {
    object[] values = null;
    using (var command = Connection.CreateCommand())
    {
      var sql = new StringBuilder(1024);
      var builder = new NotificationSetupSchema2(Context, command, StringTableLoader.GetString(189425));
      builder.OnBeforeBuild(true);
      builder.AppendSelect(sql);
      builder.AppendTableHeader(sql);
      builder.AppendBlock2(sql, builder.ToSql(new MxInt64KeyClause(StringTableLoader.GetString(18245), (KeySchema)schema[StringTableLoader.GetString(16879)], (MxInt64KeyBase)key)));
      command.CommandText = sql.ToString();

      using (var reader = command.ExecuteReader())
      {
        if (reader.HasRows && reader.Read())
        {
          values = new object[reader.FieldCount];
          reader.GetValues(values);
        }
      }
    }

    return values;
  }

  /// <summary>
  /// The context is only stored here, and Create and Delete build a new handler from it on each
  /// call, so it must be set before they run.
  /// </summary>
  public void SetSecurity(ISecContext sctx)
  {
    SecContext = sctx;
  }
}
