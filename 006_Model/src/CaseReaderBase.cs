/*
 * Reads case objects out of data records, copying either the selected column bindings or just the
 * two key columns, and allows reading only once SetSecurity has installed a security handler.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Valraria.Model;
using Valraria.Model.Security;

internal class CaseReaderBase : AccessBase
{
  protected CaseSchema Schema;
  protected IScope Scope;
  protected List<SecureRecordBase.ColumnBinding> SelectedFields;
  protected CaseSecHandler SecurityHandler;

  public CaseReaderBase(IAccessContext c) :
    base(c)
  {
    this.Schema = ModelHelpers.GetSchema<CaseSchema>(c);
  }

  /// <summary>
  /// Without selected fields, this returns null when the key columns cannot be assigned or give no
  /// value.
  /// </summary>
  public CaseObject ReadCase(IDataRecord reader)
  {
    var d = this.Schema.CreateObject<CaseObject>();
    if (SelectedFields != null)
    {
      FillFields(i => reader[i], SelectedFields, d);
      return d;
    }
    if (ReadKey(i => reader[i], d.Key))
    {
      return d;
    }

    return null;
  }

  internal bool ReadKey(Func<int, object> getter, CaseKey key)
  {
    var clientId = SecureRecordBase.DataColumn.ToStringValue(getter(0), null);
    var id = SecureRecordBase.DataColumn.ToInt32Value(getter(1), null);
    if (!key.Assign(clientId, id)) return false;
    return key.HasValue;
  }

  internal void FillFields(Func<int, object> getter, IEnumerable<SecureRecordBase.ColumnBinding> maps, CaseObject co)
  {
    foreach (var m in maps)
    {
      m.ReadInto(getter, co[m.ID]);
    }
  }

  public void SetSecurity(ISecContext ctx)
  {
    if (ctx != null)
    {
      this.SecurityHandler = new CaseSecHandler(ctx);
    }
  }

  /// <summary>
  /// Reading stays denied until SetSecurity gets a non-null context, and a later null context
  /// leaves the existing handler unchanged.
  /// </summary>
  protected bool CheckReadAccess()
  {
    if (this.SecurityHandler == null) return false;

    return this.SecurityHandler.CanRead();
  }
}
