/*
 * Caches one address-book entry read from SQL: a main row of column values, user-defined field
 * values held by the base class, and two keyed side collections of shared-record rows and linked
 * records. CreateFieldGetters must run first. It builds one column binding per schema field, and
 * those builders register the columns, side collections and user-defined types that the fetch will
 * need. TryFetch then fills the main row, the user-defined values and the side collections, in
 * that order. Populate reads them back through the bindings into a new object, and TakeSnapshot
 * and Clear copy or empty all three stores.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using Valraria.Model.Security;

internal class AbEntryCache : UdfCacheBase
{
  AbEntrySchema schema;

  public AbEntrySchema Schema
  {
    get { return schema; }
    protected set { schema = value; }
  }

  AbEntryKey key;

  public AbEntryKey Key
  {
    get { return key; }
    protected set { key = value; }
  }

  /// <summary>
  /// The three factories are invoked lazily by Crud, ArCrud and OppLinkCrud on first access; if one
  /// is unset, that access throws NullReferenceException.
  /// </summary>
  public Func<EntityCrud> Creator { get; set; }
  public Func<RecordSharingStore> ArCreator { get; set; }
  public Func<RecordManager> OppLinkCreator { get; set; }

  protected RecordSharingStore arCrudInstance;
  /// <summary>
  /// Keyed by the integer id that TryFetch compares against each shared record's MasterTableId.
  /// Keys exist only after _FetchArData registers them, and records whose id matches no key are
  /// dropped.
  /// </summary>
  protected Dictionary<int, RowSet> arData;
  protected Dictionary<int, RowSet> arDataCopy;
  protected RecordManager oppLinkCrudInstance;
  /// <summary>
  /// Keyed by the integer that TryFetch compares against each linked record's Type; keys are
  /// registered by _FetchOppLinkData.
  /// </summary>
  protected Dictionary<int, StepList> oppLinkData;
  protected Dictionary<int, StepList> oppLinkDataCopy;
  internal EntityCrud crudInstance;
  /// <summary>
  /// Holds one main-table row indexed by column ordinal. It stays null until CreateFieldGetters
  /// sizes it, and HasData depends on that.
  /// </summary>
  protected object[] data;
  protected object[] dataCopy;

  public bool HasData { get { return data != null; } }
  public bool HasArData { get { return arData != null; } }
  public bool HasOppLinkData { get { return oppLinkData != null; } }

  /// <summary>
  /// Filled by CreateFieldGetters. Dictionary.Add throws ArgumentException if the same field object
  /// is added a second time.
  /// </summary>
  protected Dictionary<MxFieldSchema, SecureRecordBase.ColumnBinding> fieldScopes = new Dictionary<MxFieldSchema, SecureRecordBase.ColumnBinding>(64);

  public AbEntryCache(IAccessContext c, AbEntrySchema d)
    : base(c)
  {
    Schema = d;
  }


  /// <summary>
  /// Empties rows and records but keeps the dictionary keys, so the registered collections survive
  /// for the next fetch. The data array is not reset here.
  /// </summary>
  public override void Clear()
  {
    var a = Crud;
    a.Clear();

    var k = Key;
    if (k != null)
    {
      k.Clear();
    }

    if (arData != null)
    {
      foreach (var i in arData)
      {
        i.Value.ClearRows();
      }
    }

    if (arDataCopy != null)
    {
      foreach (var i in arDataCopy)
      {
        i.Value.ClearRows();
      }
    }

    if (oppLinkData != null)
    {
      foreach (var i in oppLinkData)
      {
        i.Value.Clear();
      }
    }

    if (oppLinkDataCopy != null)
    {
      foreach (var i in oppLinkDataCopy)
      {
        i.Value.Clear();
      }
    }

    base.Clear();
  }

  /// <summary>
  /// The main row is a shallow element copy, and each collection is copied through its own Clone. A
  /// store that does not exist yet leaves its earlier copy untouched.
  /// </summary>
  public override void TakeSnapshot()
  {
    if (HasData)
    {
      dataCopy = new object[data.Length];
      Array.Copy(data, dataCopy, data.Length);
    }

    if (HasArData)
    {
      arDataCopy = new Dictionary<int, RowSet>();

      foreach (var j in arData)
      {
        var v = j.Value.Clone();

        arDataCopy.Add(j.Key, v);
      }
    }

    if (HasOppLinkData)
    {
      oppLinkDataCopy = new Dictionary<int, StepList>();

      foreach (var j in oppLinkData)
      {
        var v = j.Value.Clone();

        oppLinkDataCopy.Add(j.Key, v);
      }
    }

    base.TakeSnapshot();
  }


  /// <summary>
  /// The array is sized after the loop because the builders call GetOrAddField, which can add
  /// columns; sizing afterwards counts them. An existing array is never resized.
  /// </summary>
  public void CreateFieldGetters(IScope s)
  {
    foreach (MxFieldSchema i in Schema)
    {
      if (i == null)
      {
        continue;
      }

      // A null binding means CreateFieldGetter excluded the field's code, so the field gets no
      // entry.
      var getter = CreateFieldGetter(i, s.GetPropertyScope(i.Code.ID), true);

      if (getter == null)
      {
        continue;
      }

      fieldScopes.Add(i, getter);
    }

    if (data == null)
    {
      data = new object[Crud.ColumnCount()];
    }
  }


  public void FinishUnNormalize(SqlTransaction c)
  {
    throw new NotImplementedException(StringTableLoader.GetString(9074));
  }

  /// <summary>
  /// Key is assigned before any query runs, so it stays set even when the fetch returns false.
  /// </summary>
  public bool TryFetch(AbEntryKey c, SqlConnection d, SqlTransaction e, ReadOption f)
  {
    Key = c;

    if (HasData)
    {
      using (var b = new SqlCommand("", d, e))
      {
        Crud.UseCommand(b);

        // The key clause is rendered first and then spliced into the select text assembled from
        // the header and options.
        string n = Crud.ToSqlWithOption(
          new MxEntityKeyClause(
            StringTableLoader.GetString(18245),
            (KeySchema)Schema[StringTableLoader.GetString(16533)],
            c),
          f);

        var s = new StringBuilder(1024);

        Crud.AppendSelectWithOptions(s, f);

        Crud.AppendTableHeader(s);

        Crud.AppendBlock2(s, n);

        b.CommandText = s.ToString();

        var mz = false;

        using (var m = b.ExecuteReader())
        {
          // Only the first row is read. GetValues fills up to the array length, so columns beyond
          // the size fixed in CreateFieldGetters are not stored.
          if (m.HasRows && m.Read())
          {
            m.GetValues(data);

            mz = true;
          }
        }

        if (!mz)
        {
          return false;
        }
      }
    }

    // User-defined values are loaded only after the main row exists, because a missing row has
    // already returned false.
    if (HasUdfData)
    {
      LoadEntityValues(Key, d, e);
    }

    // Without registered shared-record collections the entry is complete at this point.
    if (!HasArData)
    {
      return true;
    }

    // These two ordinals are resolved by name in the row just read. CreateAddressTypeGetter and
    // the security builders add both columns to the select so that they are present here.
    long orgId = SecureRecordBase.DataColumn.ToInt64Value(data[Crud.FindFieldByName(StringTableLoader.GetString(33732), true).Ordinal], null);
    long locationId = SecureRecordBase.DataColumn.ToInt64Value(data[Crud.FindFieldByName(StringTableLoader.GetString(33748), true).Ordinal], null);

    using (var b = new SqlCommand("", d, e))
    {
      ArCrud.UseCommand(b);

      // The filter combines the two ids from the main row with the registered collection keys
      // joined by a separator. For example, keys 1 and 1001 appear in it as one joined list.
      string n = string.Format(StringTableLoader.GetString(46630),
        ArCrud.FindOrAddField(StringTableLoader.GetString(46536)).Name, orgId,
        ArCrud.FindOrAddField(StringTableLoader.GetString(46567)).Name, locationId,
        ArCrud.FindOrAddField(StringTableLoader.GetString(46590)).Name,
        string.Join(StringTableLoader.GetString(30457), arData.Keys));

      string i = StringTableLoader.GetString(46478);

      foreach (RecordSharingStore.SharedRecord j in ArCrud.GetSharedRecords(n, i))
      {
        // A null MasterTableId converts to 0, which matches no collection unless key 0 was
        // registered.
        var n2 = SecureRecordBase.DataColumn.ToInt32Value(j.MasterTableId, 0);

        RowSet v;
        if (arData.TryGetValue(n2, out v))
        {
          // Rows are appended, not replaced, so Clear must run before fetching again into the same
          // collections.
          v.Rows.Add(j);
        }
      }
    }

    if (!HasOppLinkData)
    {
      return true;
    }

    using (var b = new SqlCommand("", d, e))
    {
      OppLinkCrud.UseCommand(b);

      // The filter is built from the key's Id and Number plus the registered link-collection keys.
      string k = string.Format(StringTableLoader.GetString(46490),
        OppLinkCrud.FindOrAddField(StringTableLoader.GetString(33451)).Name, Key.Id,
        OppLinkCrud.FindOrAddField(StringTableLoader.GetString(33440)).Name, Key.Number,
        OppLinkCrud.FindOrAddField(StringTableLoader.GetString(29200)).Name,
        string.Join(StringTableLoader.GetString(30457), oppLinkData.Keys));

      string p = null;

      foreach (RecordManager.Record2 j in OppLinkCrud.ReadRecords(k, p))
      {
        var n2 = SecureRecordBase.DataColumn.ToInt32Value(j.Type, 0);

        StepList v;
        if (oppLinkData.TryGetValue(n2, out v))
        {
          v.Steps.Add(j);
        }
      }
    }

    return true;
  }


  /// <summary>
  /// The string chosen here is passed both to CanReadField and to ApplySecurityScope. It comes from
  /// the input object when that object carries the property; otherwise the intent's client type
  /// selects a fixed string, and it is empty when no type matches.
  /// </summary>
  internal IAbEntryObject Populate(IAbEntryObject c, IScope d, ReadOption e)
  {
    var fy = Schema.CreateObject<IAbEntryObject>();

    string dip;

    if (c.HasPropertyValue(StringTableLoader.GetString(29200)))
    {
      dip = c.Property<IStringValue>(StringTableLoader.GetString(29200)).Value;
    }
    else if (ClientName.IsClientName(e.Intent, ClientType.Company))
    {
      dip = StringTableLoader.GetString(16751);
    }
    else if (ClientName.IsClientName(e.Intent, ClientType.Individual))
    {
      dip = StringTableLoader.GetString(16759);
    }
    else if (ClientName.IsClientName(e.Intent, ClientType.Contact))
    {
      dip = StringTableLoader.GetString(16762);
    }
    else
    {
      dip = "";
    }

    SecStatusField sec = c.Property<SecStatusField>(StringTableLoader.GetString(32052));

    foreach (var i in fieldScopes)
    {
      var k = i.Key;
      var v = i.Value;
      if (v == null)
      {
        continue;
      }

      var value = k.CreateObject<IValue>();

      // Key-like codes are copied straight from the input object rather than read from the fetched
      // data.
      if (k.Code.Any(StringTableLoader.GetString(16533),
        StringTableLoader.GetString(29313), StringTableLoader.GetString(16571)))
      {
        c.Property2(k.Code.ID).CopyTo(value);
      }
      else if (k.Code.Any(StringTableLoader.GetString(11848),
        StringTableLoader.GetString(29978), StringTableLoader.GetString(32052),
        StringTableLoader.GetString(54704)) || k is EmailSchema)
      {
        // These bindings carry their own getters, set by their builders, which read from the side
        // collections or pseudo-columns.
        v.ReadValue(value);
      }
      else if (k.Code is UdfFieldCode)
      {
        var udfTypeId = ((UdfFieldCode)k.Code).TypeId;

        FieldRowSet source;
        // When no entries were loaded for this user-defined type, the value stays as created and
        // then goes through the read check.
        if (udfEntries.TryGetValue(udfTypeId, out source))
        {
          v.ReadInto(i0 => source.GetValue(i0), value);
        }
      }
      else
      {
        v.ReadInto(GetDataValue, value);
      }

      // Only values that pass the read check are copied into the result, so unreadable fields are
      // absent rather than blank.
      if (CanReadField(k, value, dip, e))
      {
        value.CopyTo(fy.Property2(v.ID));
      }
    }

    if (e.Metadata)
    {
      Schema.ApplySecurityScope(fy, fy.GetScope(), d, sec, dip);
    }

    return fy;
  }


  /// <summary>
  /// Registers an empty row collection under the id, which later decides what TryFetch queries and
  /// keeps. A second call with the same id does nothing.
  /// </summary>
  public void _FetchArData(int c)
  {
    if (arData == null)
    {
      arData = new Dictionary<int, RowSet>(2);
    }

    if (arData.ContainsKey(c))
    {
      return;
    }

    var b_ = new RowSet();
    arData.Add(c, b_);
  }


  public RecordSharingStore ArCrud
  {
    get
    {
      if (arCrudInstance == null)
      {
        arCrudInstance = ArCreator();
      }

      return arCrudInstance;
    }
  }


  public void _FetchOppLinkData(int c)
  {
    if (oppLinkData == null)
    {
      oppLinkData = new Dictionary<int, StepList>(2);
    }

    if (oppLinkData.ContainsKey(c))
    {
      return;
    }

    var b_ = new StepList();
    oppLinkData.Add(c, b_);
  }

  public RecordManager OppLinkCrud
  {
    get
    {
      if (oppLinkCrudInstance == null)
      {
        oppLinkCrudInstance = OppLinkCreator();
      }

      return oppLinkCrudInstance;
    }
  }


  /// <summary>
  /// The branch order matters, because code checks run before type checks. An EmailSchema whose
  /// code matches an earlier branch is built by that branch. The flag is used only for user-defined
  /// fields.
  /// </summary>
  internal SecureRecordBase.ColumnBinding CreateFieldGetter(MxFieldSchema c, IScope d, bool e)
  {
    if (c.Code.Any(StringTableLoader.GetString(54562), StringTableLoader.GetString(54495), StringTableLoader.GetString(54355)))
    {
      return null;
    }

    SecureRecordBase.ColumnBinding p;

    if (c.Code.Any(StringTableLoader.GetString(54704)))
    {
      p = CreateTeamMemberIdGetter((MxEntityKeySchema)c, d);
    }
    else if (c.Code.Any(StringTableLoader.GetString(17705), StringTableLoader.GetString(17606)))
    {
      p = Crud.FindKeyAccessor(Crud.Context, (UidKeySchema)c, d, true);
    }
    else if (c.Code.Any(StringTableLoader.GetString(46414), StringTableLoader.GetString(17609)))
    {
      p = Crud.BuildDateTimeWithFlag((DateTimeSchema)c, d, true);
    }
    else if (c.Code.Any(StringTableLoader.GetString(11848)))
    {
      p = CreateAddressTypeGetter((UidKeyEnumSchema)c, d);
    }
    else if (c is EmailSchema)
    {
      p = CreateEmailFieldGetter((EmailSchema)c, d);
    }
    else if (c.Code is UdfFieldCode)
    {
      p = LoadFieldValues(c, d, e);
    }
    else if (c is SecAccess2LvlSchema)
    {
      p = CreateSecAccess2LvlGetter((SecAccess2LvlSchema)c, d);
    }
    else if (c is SecStatusSchema)
    {
      p = CreateSecStatusGetter((SecStatusSchema)c, d);
    }
    else
    {
      p = Crud.ResolveFieldType(c, d);
    }

    return p;
  }


  /// <summary>
  /// The subfield names come from the scope when one is given, and otherwise from a single default
  /// name. Names with no subfield, or subfields with none of the listed codes, add nothing.
  /// </summary>
  internal SecureRecordBase.ColumnBinding CreateEmailFieldGetter(EmailSchema c, IScope d)
  {
    var ei = new SecureRecordBase.BindingCollection(c.Code.ID);

    IEnumerable<string> cz;

    if (d != null)
    {
      cz = d.GetScope();
    }
    else
    {
      cz = Extensions.AsEnumerable<string>(StringTableLoader.GetString(11525));
    }

    foreach (var i in cz)
    {
      var f = c[i];

      if (f == null)
      {
        continue;
      }

      if (f.Code.Any(StringTableLoader.GetString(54347), StringTableLoader.GetString(54373)))
      {
        // EmailNo 2 maps to 58852 and 3 maps to 58853; every other value, for example 1 or 4, maps
        // to 58850. typeId is declared inside the loop, so each getter captures its own value.
        int typeId = c.EmailNo == 2 ? 58852 : c.EmailNo == 3 ? 58853 : 58850;

        AddFieldOfType(f, typeId);

        ei.Items.Add(new SqlClauseBuilder.StringAccessor(i, UdfCrud.GetOrAddField(StringTableLoader.GetString(46778), true))
        {
          Getter = i0 =>
          {
            FieldRowSet rows;
            // Looked up at read time, so the getter returns DbNullValue when no values for this
            // type were loaded.
            if (udfEntries.TryGetValue(typeId, out rows))
            {
              return rows.GetValue(i0);
            }

            return SecureRecordBase.DbNullValue;
          },
          DefaultValue = ""
        });
      }
      else if (f.Code.Any(StringTableLoader.GetString(52229)))
      {
        ei.Items.Add(new SqlClauseBuilder.StringAccessor(i, Crud.GetOrAddField(string.Format(StringTableLoader.GetString(46666), c.EmailNo), true)) { Getter = i0 => data[i0], DefaultValue = "" });
      }
      else if (f.Code.Any(StringTableLoader.GetString(46681)))
      {
        // The value does not come from a column: it is true only for EmailNo 1.
        ei.Items.Add(new SqlClauseBuilder.BooleanClause2((BooleanSchema)f, UdfCrud.GetOrAddField(StringTableLoader.GetString(46689), true)) { Getter = i0 => c.EmailNo == 1, DefaultValue = false });
      }
    }

    return ei;
  }

  /// <summary>
  /// Also adds the two id columns that TryFetch reads, and registers shared-record collection 1001,
  /// which the getter below consults.
  /// </summary>
  internal SecureRecordBase.ColumnBinding CreateAddressTypeGetter(UidKeyEnumSchema c, IScope d)
  {
    var ej = Crud.GetOrAddField(StringTableLoader.GetString(34070), true);
    Crud.GetOrAddField(StringTableLoader.GetString(33732), true);
    Crud.GetOrAddField(StringTableLoader.GetString(33748), true);

    _FetchArData(1001);
    return new SqlClauseBuilder.UidKeyEnumBinding(c, ej) { Getter = GetAddressTypeValue };
  }

  internal SecureRecordBase.ColumnBinding CreateSecAccess2LvlGetter(SecAccess2LvlSchema c, IScope d)
  {
    var access = Crud.GetOrAddField(StringTableLoader.GetString(53088), true);
    var write = Crud.GetOrAddField(StringTableLoader.GetString(36174), true);
    // Ordinals -1 and -2 are not in the main row; GetAccessValue intercepts them and computes the
    // values from shared-record collection 1.
    var writeOwners = new SecureRecordBase.DataColumn(-1, null, null, null, true, -1);
    var userTypePrivileges = Crud.GetOrAddField(StringTableLoader.GetString(34389), true);
    var userPrivileges = Crud.GetOrAddField(StringTableLoader.GetString(34398), true);
    var viewOwners = new SecureRecordBase.DataColumn(-2, null, null, null, true, -1);
    Crud.GetOrAddField(StringTableLoader.GetString(33732), true);
    Crud.GetOrAddField(StringTableLoader.GetString(33748), true);

    _FetchArData(1);
    return new SecureRecordBase.AccessColumnSet(c.Code.ID, access, write, writeOwners, userTypePrivileges, userPrivileges, viewOwners) { Getter = GetAccessValue };
  }

  internal SecureRecordBase.ColumnBinding CreateSecStatusGetter(SecStatusSchema c, IScope d)
  {
    var access = Crud.GetOrAddField(StringTableLoader.GetString(53088), true);
    var write = Crud.GetOrAddField(StringTableLoader.GetString(36174), true);
    var writeOwners = new SecureRecordBase.DataColumn(-1, null, null, null, true, -1);
    var userTypePrivileges = Crud.GetOrAddField(StringTableLoader.GetString(34389), true);
    var userPrivileges = Crud.GetOrAddField(StringTableLoader.GetString(34398), true);
    var viewOwners = new SecureRecordBase.DataColumn(-2, null, null, null, true, -1);
    Crud.GetOrAddField(StringTableLoader.GetString(33732), true);
    Crud.GetOrAddField(StringTableLoader.GetString(33748), true);

    _FetchArData(1);
    // This builder differs from CreateSecAccess2LvlGetter only in the descriptor type, which also
    // takes the scope and the context's address-book security handler.
    return new SecureRecordBase.AccessDescriptor((ISecHandler2LvlEx)Context.Security.AbEntryHandler, c.Code.ID, d, access, write, writeOwners, userTypePrivileges, userPrivileges, viewOwners) { Getter = GetStatusValue };
  }

  internal SecureRecordBase.ColumnBinding CreateTeamMemberIdGetter(MxEntityKeySchema c, IScope d)
  {
    // The same id 23 is read back by GetTeamMemberValue, so the two values must stay equal.
    int k = 23;

    _FetchOppLinkData(k);
    var appId = OppLinkCrud.GetOrAddField(StringTableLoader.GetString(36249), true);
    var memberId = OppLinkCrud.GetOrAddField(StringTableLoader.GetString(36259), true);
    return new SqlClauseBuilder.EntityKeyBinding<AbEntryKey>(c.Code.ID, appId, memberId) { Getter = GetTeamMemberValue };
  }

  internal EntityCrud Crud
  {
    get
    {
      if (crudInstance == null)
      {
        crudInstance = Creator();
      }

      return crudInstance;
    }
  }


  private object GetDataValue(int c)
  {
    return data[c];
  }

  /// <summary>
  /// When the column holds the special string, the owner ids from collection 1001 are returned
  /// instead. Otherwise the raw value is returned, nulls included.
  /// </summary>
  private object GetAddressTypeValue(int c)
  {
    var t = data[c];

    if (!SecureRecordBase.IsNullValue(t) && ModelHelpers.SysString.Equal(StringTableLoader.GetString(61852), (string)t))
    {
      return arData[1001].JoinOwnerIds(c);
    }

    return t;
  }

  private object GetAccessValue(int c)
  {
    // Ordinal -1 joins the owner ids of rows with bit 1 set in Rights, and -2 those with bit 2
    // set. A row with Rights 3 appears in both lists, and Rights 2 only in the -2 list. A null
    // Rights converts to 0 and is excluded.
    switch (c)
    {
      case -1:
        return string.Join(StringTableLoader.GetString(30457), arData[1].Rows.Where(r => (1 & SecureRecordBase.DataColumn.ToInt32Value(r.Rights, 0)) != 0).Select(r => SecureRecordBase.DataColumn.ToStringOrDefault(r.OwnerId, null)));
      case -2:
        return string.Join(StringTableLoader.GetString(30457), arData[1].Rows.Where(r => (2 & SecureRecordBase.DataColumn.ToInt32Value(r.Rights, 0)) != 0).Select(r => SecureRecordBase.DataColumn.ToStringOrDefault(r.OwnerId, null)));
    }

    return data[c];
  }

  /// <summary>
  /// Works like GetAccessValue over shared-record collection 1, for the status descriptor.
  /// </summary>
  private object GetStatusValue(int c)
  {
    switch (c)
    {
      case -1:
        return string.Join(StringTableLoader.GetString(30457), arData[1].Rows.Where(r => (1 & SecureRecordBase.DataColumn.ToInt32Value(r.Rights, 0)) != 0).Select(r => SecureRecordBase.DataColumn.ToStringOrDefault(r.OwnerId, null)));
      case -2:
        return string.Join(StringTableLoader.GetString(30457), arData[1].Rows.Where(r => (2 & SecureRecordBase.DataColumn.ToInt32Value(r.Rights, 0)) != 0).Select(r => SecureRecordBase.DataColumn.ToStringOrDefault(r.OwnerId, null)));
    }

    return data[c];
  }

  /// <summary>
  /// Returns column c of the first linked record only; later records are ignored. DbNullValue is
  /// returned when collection 23 was never registered or holds no records.
  /// </summary>
  private object GetTeamMemberValue(int c)
  {
    StepList a_;
    if (!oppLinkData.TryGetValue(23, out a_))
    {
      return SecureRecordBase.DbNullValue;
    }

    if (a_.Steps.Count == 0)
    {
      return SecureRecordBase.DbNullValue;
    }

    return a_.Steps[0][c];
  }
}
