/*
 * Keeps the user-defined field values of one entity as rows of a client-code table, grouped into
 * one descriptor per type id. CreateValueAccessor registers a descriptor from a field schema and
 * binds column getters and setters that route through GetValue and WriteValue. LoadRows reads the
 * stored rows and attaches each one to its descriptor, creating the descriptor from the
 * multi-value schema when needed. ValidateAccess and SaveChanges compare this set with an original
 * copy type id by type id, and each descriptor kind decides its own inserts, updates and deletes.
 * The table behind Crud is built lazily through Creator, so Creator must be set before any clear,
 * load, save or accessor creation.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Collections.Generic;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Security;
using ClientCodeRecord = ClientCodeTable.ClientCodeRecord;

/// <summary>
/// State is the descriptor dictionary plus the entity key, and HasData stays false until
/// InitializeValues or a descriptor registration creates the dictionary.
/// </summary>
internal class UdfRecordSet : AccessFilter {
  /// <summary>
  /// Entity key, set by AssignEntityKey and at the end of LoadRows; SetValue calls that create rows
  /// receive it through WriteValue.
  /// </summary>
  MxEntityKey _key;
  MxMultiValueSchema _schema;
  /// <summary>
  /// Factory that Crud calls once to build the table instance.
  /// </summary>
  Func<ClientCodeTable> _creator;

  public MxEntityKey Key { get { return _key; } internal set { _key = value; } }
  public MxMultiValueSchema Schema { get { return _schema; } protected set { _schema = value; } }

  //data having type id as key
  protected Dictionary<int, UdfFieldDescriptor> descriptorsByTypeId;
  /// <summary>
  /// Cached table built on first Crud access; Clear empties it but never replaces it.
  /// </summary>
  protected ClientCodeTable crudInstance;

  public UdfRecordSet(IAccessContext context, MxMultiValueSchema schema)
    : base(context) {
    Schema = schema;
  }
  /// <summary>
  /// A duration schema is judged by its anchor's code, so a duration without an anchor yields false
  /// because a null code is not a UdfFieldCode; any other schema is judged by its own code.
  /// </summary>
  public static bool IsUdfField(MxFieldSchema schema) {
    var fschema = schema as DurationSchema;
    if (fschema == null)//not duration, field belongs to MAIN_CLIENT
      return schema.Code is UdfFieldCode;
    FieldCode anchorCode = fschema.Anchor?.Code;
    return anchorCode is UdfFieldCode;
  }
  /// <summary>
  /// When this set has data, the target gets a fresh dictionary of cloned descriptors whose rows
  /// are copied through CloneRecord, so later edits on either side stay apart; without data the
  /// target is left as it was, and key and schema are never copied.
  /// </summary>
  public override void MergeInto(AccessFilter target) {
    var t = target as UdfRecordSet;
    if (HasData) {
      t.descriptorsByTypeId = new Dictionary<int, UdfFieldDescriptor>();
      foreach (var pair in descriptorsByTypeId)
        t.descriptorsByTypeId.Add(pair.Key, pair.Value.Clone());
    }
  }
  /// <summary>
  /// Descriptor entries are kept and only their rows are emptied, so HasData stays true and the
  /// registered type ids survive a clear.
  /// </summary>
  public override void Clear() {
    Crud.Clear();
    if (descriptorsByTypeId != null) {
      foreach (var val in descriptorsByTypeId) {
        val.Value.Clear();
      }
    }
  }
  /// <summary>
  /// Stamps every row already held with the new key, and uses one current time and user for both
  /// the creator and modifier fields; null descriptor entries are skipped.
  /// </summary>
  public void AssignEntityKey(MxEntityKey key) {
    if (descriptorsByTypeId != null)
      foreach (var pair in descriptorsByTypeId) {
        if (pair.Value == null)
          continue;
        foreach (var row in pair.Value.Rows) {
          row.ClientId = key.Id;
          row.ContactNumber = key.Number;
          row.CreateDate = row.LastModifyDate = Context.DateTimeContext.Now;
          row.CreatorId = row.ModifiedById = Context.CurrentUserId;
        }
      }
    Key = key;
  }
  /// <summary>
  /// A null type id list means the query has no type id filter and returns every row of the key.
  /// </summary>
  public bool LoadAll(SqlConnection conn, SqlTransaction trn, MxEntityKey key) {
    return LoadRows(conn, trn, key, null);
  }
  /// <summary>
  /// Outside default mode the load is limited to the type ids already registered, which requires
  /// the dictionary to exist; Select on a null dictionary throws ArgumentNullException.
  /// </summary>
  public bool LoadWithOption(SqlConnection conn, SqlTransaction trn, MxEntityKey key, ReadOption option) {
    if (option?.DefaultMode == true)
      return LoadRows(conn, trn, key, null);
    else
      return LoadRows(conn, trn, key, descriptorsByTypeId.Select(x => x.Key));
  }
  /// <summary>
  /// Builds a filter on the key's id and number, optionally narrowed to a joined type id list, then
  /// walks the records and hands each one to the descriptor of its type id. It always returns true.
  /// </summary>
  public bool LoadRows(SqlConnection conn, SqlTransaction trn, MxEntityKey key, IEnumerable<int> typeIds) {
    using (var cmd = new SqlCommand(string.Empty, conn, trn)) {
      var dataCrud = Crud;
      var sqlCmd = cmd;
      // The table must be bound to this command before it builds or runs any query.
      dataCrud.UseCommand(sqlCmd);
      // A non-null list, even an empty one, takes the filtered format; only null takes the
      // unfiltered one.
      var sel =
              typeIds is null == false ?
              string.Format(StringTableLoader.GetString(46490), Crud.FindOrAddField(StringTableLoader.GetString(36249)).Name, key.Id, Crud.FindOrAddField(StringTableLoader.GetString(36259)).Name, key.Number, Crud.FindOrAddField(StringTableLoader.GetString(47860)).Name, string.Join(StringTableLoader.GetString(29850), typeIds)) :
              string.Format(StringTableLoader.GetString(46419), Crud.FindOrAddField(StringTableLoader.GetString(36249)).Name, key.Id, Crud.FindOrAddField(StringTableLoader.GetString(36259)).Name, key.Number);
      // Ordering by the type id column first groups records so the loop resolves a descriptor once
      // per run of equal type ids.
      string ord = string.Format(StringTableLoader.GetString(98911), Crud.FindOrAddField(StringTableLoader.GetString(47860)).Name, Crud.FindOrAddField(StringTableLoader.GetString(98920)).Name);
      // curTypeId tracks the current run; ur is the descriptor that the run's records go to.
      int curTypeId = 0;
      UdfFieldDescriptor ur = null;
      foreach (ClientCodeRecord row in Crud.ReadRecords(sel, ord)) {
        if (curTypeId != (int)row.TypeId) {
          curTypeId = (int)row.TypeId;
          // Creates the dictionary on first use so a load into a fresh set works without prior
          // registration.
          InitializeValues();
          // A failed TryGetValue sets ur to null, so a type id unknown to the schema leaves ur
          // null and its records are skipped by the null-conditional add below.
          if (descriptorsByTypeId.TryGetValue(curTypeId, out ur) == false) {
            var schema = Schema[UdfDefinitionRecord.TypeId2Code(curTypeId)];
            if (schema is null == false)
              ur = AddDescriptor(schema, curTypeId, null);
          }
        }
        // Records are appended to whatever rows the descriptor already holds.
        ur?.Rows.Add(row);
      }
    }
    // The key is set even when no record was read.
    Key = key;
    return true;
  }
  /// <summary>
  /// Computes insert, update and delete lists against the original set, then runs deletes, updates
  /// and inserts in that order; the result is true when any list was created.
  /// </summary>
  public bool SaveChanges(SqlTransaction transaction, UdfRecordSet originalUdf) {
    bool result = false;
    using (var cmd = new SqlCommand(string.Empty, transaction.Connection, transaction)) {
      Crud.UseCommand(cmd);

      List<ClientCodeRecord> newRow = null, updRow = null, delRow = null;
      // Passing a null original treats every row as new. Scalar and single-select PartitionRows
      // may empty the original descriptor's rows while deciding.
      UdfFieldDescriptor.SplitRowLists(ref newRow, ref updRow, ref delRow, originalUdf?.descriptorsByTypeId, descriptorsByTypeId);
      if (delRow is null == false) {
        // Each block builds its command once and then runs it per row.
        Crud.BuildDeleteCommand();
        foreach (ClientCodeRecord row in delRow) {
          Crud.DeleteRecord(row);
        }
        // A list can exist yet be empty, for example from adding a descriptor with no rows, and
        // the result is still true.
        result = true;
      }
      if (updRow is null == false) {
        Crud.BuildUpdateCommand();
        foreach (ClientCodeRecord row in updRow) {
          Crud.UpdateRecord(row);
        }
        result = true;
      }
      if (newRow is null == false) {
        Crud.BuildSelectCommand();
        foreach (ClientCodeRecord row in newRow) {
          Crud.InsertRecord(row);
        }
        result = true;
      }
    }
    return result;
  }

  /// <summary>
  /// Check if user has required permission to CRUD operation for all values in collection.
  /// </summary>
  /// <param name="action">action being checked</param>
  /// <param name="orig">original value, null if it is new one</param>
  /// <returns>the access error or null</returns>
  internal Exception ValidateAccess(string action, UdfRecordSet orig) {
    // The security context is captured by the local function below.
    var ctx = Context.Security;
    return crudAccessCheck(action, orig);

    // With an original, each non-system type id here is checked against its original or, if new,
    // for create rights; each non-system type id only in the original needs delete rights. Without
    // an original, every non-system type id needs create rights. The first denial is returned, or
    // null.
    Exception crudAccessCheck(string v_, UdfRecordSet orig_) {
      if (orig_ != null) {
        foreach (var pair in descriptorsByTypeId) {
          // System type ids are exempt in every pass.
          if (UdfDefinitionRecord.IsSystem(pair.Key))
            continue;
          // With a matching original, ValidateChange goes to CheckChangeAccess, which compares
          // rows.
          if (orig_.descriptorsByTypeId.TryGetValue(pair.Key, out var originalVal)) {
            var error = pair.Value.ValidateChange(ctx, v_, originalVal);
            if (error != null)
              return error;
          } else if (ctx.UdfHandler.CanCreate(pair.Value) == false) {
            return new MxAccessDeniedException(ErrorCode.CreateAccessDenied, v_, pair.Value.SCode);
          }
        }
        foreach (var pair in orig_.descriptorsByTypeId) {
          if (UdfDefinitionRecord.IsSystem(pair.Key))
            continue;
          if (descriptorsByTypeId.TryGetValue(pair.Key, out var val) == false) {
            if (ctx.UdfHandler.CanDelete(pair.Value) == false)
              return new MxAccessDeniedException(ErrorCode.DeleteAccessDenied, v_, pair.Value.SCode);
          }
        }
      } else {
        foreach (var pair in descriptorsByTypeId) {
          if (UdfDefinitionRecord.IsSystem(pair.Key))
            continue;
          if (ctx.UdfHandler.CanCreate(pair.Value) == false) {
            return new MxAccessDeniedException(ErrorCode.CreateAccessDenied, v_, pair.Value.SCode);
          }
        }
      }
      return null;
    }
  }

  #region Data
  public bool HasData => descriptorsByTypeId != null;

  /// <summary>
  /// Only creates the dictionary when missing, so existing descriptors are never discarded.
  /// </summary>
  public void InitializeValues() {
    if (descriptorsByTypeId == null) {
      descriptorsByTypeId = new Dictionary<int, UdfFieldDescriptor>(16);
    }
  }
  /// <summary>
  /// The schema code must be a UdfFieldCode; the explicit cast throws InvalidCastException
  /// otherwise.
  /// </summary>
  public void RegisterField(MxFieldSchema schema) {
    var udfCode = (UdfFieldCode)schema.Code;
    AddField(schema, udfCode.TypeId, null);
  }
  /// <summary>
  /// A type id already registered is ignored, so the first schema registered for it is the one
  /// used.
  /// </summary>
  public void AddField(MxFieldSchema schema, int typeId, string instanceCode = null) {
    InitializeValues();
    if (descriptorsByTypeId.ContainsKey(typeId))
      //already exists
      return;
    AddDescriptor(schema, typeId, instanceCode);
  }
  /// <summary>
  /// Dictionary.Add throws ArgumentException on a duplicate type id; AddField and LoadRows only
  /// call this after finding the id absent. The dictionary must already exist.
  /// </summary>
  public UdfFieldDescriptor AddDescriptor(MxFieldSchema schema, int typeId, string instanceCode = null) {
    var v = CreateDescriptor(schema, typeId, instanceCode);
    descriptorsByTypeId.Add(typeId, v);
    return v;
  }
  /// <summary>
  /// The instance code falls back to the schema code's string. String-enum schemas get a selection
  /// descriptor, numeric schemas a numeric one, string and hyperlink schemas share the string
  /// descriptor, date-time schemas get a date one, and any other schema throws. Tests run in that
  /// order, so the first match wins.
  /// </summary>
  internal UdfFieldDescriptor CreateDescriptor(MxFieldSchema schema, int typeId, string instanceCode) {
    string scode = instanceCode;
    if (scode is null)
      scode = schema.Code.ToString();
    if (schema is StringEnumSchema stringEnumSchema)
      return new CodeSelectionFieldDescriptor(stringEnumSchema, typeId, scode);
    else if (schema is NumericSchema numericSchema)
      return new NumericFieldDescriptor(numericSchema, typeId, scode);
    else if (schema is StringSchema stringSchema)
      return new StringFieldDescriptor(stringSchema, typeId, scode);
    else if (schema is HyperlinkSchema hyperlinkSchema)
      return new StringFieldDescriptor(hyperlinkSchema, typeId, scode);
    else if (schema is DateTimeSchema dateTimeSchema)
      return new DateTimeFieldDescriptor(dateTimeSchema, typeId, scode);
    else
      throw new NotImplementedException(string.Format(StringTableLoader.GetString(195642), schema.ValrariaType));
  }

  #endregion
  /// <summary>
  /// An unregistered type id yields the record base's null value; a registered one with no rows
  /// yields DBNull.Value from ReadValue.
  /// </summary>
  public object GetValue(int typeId, int ordinalNo) {
    if (descriptorsByTypeId.TryGetValue(typeId, out var loadedData))
      return loadedData.ReadValue(ordinalNo);
    else
      return SecureRecordBase.DbNullValue;
  }
  /// <summary>
  /// Writes to an unregistered type id are dropped without error.
  /// </summary>
  public void WriteValue(int typeId, int ordinalNo, object value) {
    if (descriptorsByTypeId.TryGetValue(typeId, out var loadedData))
      loadedData.SetValue(Key, ordinalNo, value);
  }
  public Func<ClientCodeTable> Creator {
    get { return _creator; }
    set { _creator = value; }
  }
  /// <summary>
  /// Creator must be set before first access or the call throws NullReferenceException.
  /// </summary>
  internal ClientCodeTable Crud {
    get {
      return crudInstance ?? (crudInstance = Creator());
    }
  }

  /// <summary>
  /// For a duration with an anchor, the anchor schema is registered and its type id used, while the
  /// column type is still resolved from the duration schema itself. Getter and setter are attached
  /// only when a binding is resolved.
  /// </summary>
  public SecureRecordBase.ColumnBinding CreateValueAccessor(MxFieldSchema schema, IScope source) {
    UdfFieldCode udfCode;
    MxFieldSchema fieldSchema;
    var durSchema = schema as DurationSchema;
    if (durSchema?.Anchor != null) {
      udfCode = durSchema.Anchor.Code as UdfFieldCode;
      fieldSchema = durSchema.Anchor;
    } else {
      udfCode = schema.Code as UdfFieldCode;
      fieldSchema = schema;
    }
    RegisterField(fieldSchema);
    var result = Crud.ResolveFieldType(schema, source);
    if (result != null) {
      // The closures capture the code so each bound column reads and writes by that type id and
      // the column's ordinal.
      result.SetGetter(new Func<int, object>(ordinalNo => GetValue(udfCode.TypeId, ordinalNo)));
      result.SetSetter(new Action<int, object>((ordinalNo, value) => WriteValue(udfCode.TypeId, ordinalNo, value)));
    }
    return result;
  }

  /// <summary>
  /// Holds the rows of one type id plus the access codes copied from its schema; subclasses decide
  /// how rows map to a value and how changes split into inserts, updates and deletes.
  /// </summary>
  internal abstract class UdfFieldDescriptor : ISecDescriptor2Lvl, ISecDataDescriptor {
    public int TypeId { get; protected set; }
    public string SCode { get; protected set; }
    public string FullAccess { get; internal set; }
    public string ReadAccess { get; protected set; }
    public List<ClientCodeRecord> Rows { get; protected set; }
    /// <summary>
    /// Rows are cloned one by one so a copy can change without touching its source.
    /// </summary>
    protected UdfFieldDescriptor(UdfFieldDescriptor source) {
      TypeId = source.TypeId;
      SCode = source.SCode;
      FullAccess = source.FullAccess;
      ReadAccess = source.ReadAccess;
      Rows = new List<ClientCodeRecord>(source.Rows.Select(x => x.CloneRecord()));
    }
    public UdfFieldDescriptor(int typeId, string scode, ISecDescriptor2Lvl secDescriptor) {
      TypeId = typeId;
      SCode = scode;
      FullAccess = secDescriptor.FullAccess;
      ReadAccess = secDescriptor.ReadAccess;
      Rows = new List<ClientCodeRecord>(32);
    }
    public abstract void Clear();
    /// <summary>
    /// A null original is treated as a creation and needs create rights; otherwise rows are
    /// compared.
    /// </summary>
    public MxException ValidateChange(ISecContext ctx, string action, UdfFieldDescriptor original) {
      if (original != null) {
        return CheckChangeAccess(ctx, action, this, original);
      } else {//original === null, this is new one
        if (ctx.UdfHandler.CanCreate(this) == false) {
          return new MxAccessDeniedException(ErrorCode.CreateAccessDenied, action, ((UdfFieldCode)null));
        }
      }
      return null;
    }
    /// <summary>
    /// Both sides with rows: equal rows need nothing, changed rows need update rights on the
    /// original. Only new rows: create rights. Only original rows: delete rights. Both empty: null.
    /// For example, 0 new rows against 2 original rows needs delete rights.
    /// </summary>
    public static MxException CheckChangeAccess(ISecContext ctx, string action, UdfFieldDescriptor value, UdfFieldDescriptor original) {
      if (value.Rows.Count > 0) {
        if (original.Rows.Count > 0) {
          var equal = value.AreEqual(value.Rows, original.Rows);
          if (equal)
            return null;
          if (ctx.UdfHandler.CanUpdate(original) == false) {
            return new MxAccessDeniedException(ErrorCode.UpdateAccessDenied, action, original.SCode);
          }
        } else if (ctx.UdfHandler.CanCreate(value) == false) {
          return new MxAccessDeniedException(ErrorCode.CreateAccessDenied, action, value.SCode);
        }
      } else if (original.Rows.Count > 0) {
        if (ctx.UdfHandler.CanDelete(original) == false) {
          return new MxAccessDeniedException(ErrorCode.DeleteAccessDenied, action, original.SCode);
        }
      }
      return null;
    }
    /// <summary>
    /// Lists are created on demand through EnsureObject, so a list left null means nothing of that
    /// kind.
    /// </summary>
    public static void SplitRowLists(
      ref List<ClientCodeRecord> newRow,
      ref List<ClientCodeRecord> updRow,
      ref List<ClientCodeRecord> delRow,
      Dictionary<int, UdfFieldDescriptor> originalData,
      Dictionary<int, UdfFieldDescriptor> data) {
      if (originalData is null == false) {
        foreach (var dataPair in data) {
          // A type id missing from the original makes all of its rows inserts.
          if (originalData.TryGetValue(dataPair.Key, out var originalUdf) == false)//newRow
            ModelHelpers.EnsureObject(ref newRow).AddRange(dataPair.Value.Rows);
          else
            dataPair.Value.PartitionRows(ref newRow, ref updRow, ref delRow, originalUdf);
        }
        // Type ids only in the original make all of their rows deletes.
        foreach (var originalPair in originalData) {
          if (data.TryGetValue(originalPair.Key, out var udf) == false) {//deleted, not in new data
            ModelHelpers.EnsureObject(ref delRow).AddRange(originalPair.Value.Rows);
          }
        }
      } else {//creating new one
        foreach (var dataPair in data) {
          ModelHelpers.EnsureObject(ref newRow).AddRange(dataPair.Value.Rows);
        }
      }
    }

    public abstract UdfFieldDescriptor Clone();
    public abstract bool AreEqual(ClientCodeRecord value, ClientCodeRecord original);
    public abstract bool AreEqual(IEnumerable<ClientCodeRecord> value, IEnumerable<ClientCodeRecord> original);
    public abstract void SetValue(MxEntityKey parentKey, int ordinalNo, object value);
    public abstract object ReadValue(int ordinalNo);
    /// <summary>
    /// Adds this descriptor's changes against the original to the lists and returns whether
    /// anything was added.
    /// </summary>
    public abstract bool PartitionRows(ref List<ClientCodeRecord> newRow,
                                       ref List<ClientCodeRecord> updRow,
                                       ref List<ClientCodeRecord> delRow,
                                       UdfFieldDescriptor original);
  }
  /// <summary>
  /// Only the first row carries the value; every ordinal reads and writes columns of Rows[0].
  /// </summary>
  internal abstract class ScalarFieldDescriptor : UdfFieldDescriptor {
    protected ScalarFieldDescriptor(ScalarFieldDescriptor source)
      : base(source) {
    }

    public ScalarFieldDescriptor(MxFieldSchema schema, int typeId, string scode)
      : base(typeId, scode, schema) {
    }

    public override void Clear() {
      if (Rows == null)
        return;
      Rows.Clear();
    }

    /// <summary>
    /// Only the first rows are compared once counts match; 2 rows against 2 rows compares just the
    /// first pair, and two empty lists are equal.
    /// </summary>
    public override bool AreEqual(IEnumerable<ClientCodeRecord> value, IEnumerable<ClientCodeRecord> original) {
      int c1 = value.Count();
      int c2 = original.Count();
      if (c1 != c2)
        return false;
      if (value.Count() == 0)
        return true;
      return AreEqual(value.First(), original.First());
    }
    /// <summary>
    /// A null-like value removes all rows; otherwise the first row, created from the key when
    /// missing, receives the value at the given ordinal.
    /// </summary>
    public override void SetValue(MxEntityKey parentKey, int ordinalNo, object value) {
      bool empty = SecureRecordBase.IsNullValue(value);
      if (empty == false) {
        ClientCodeRecord row;
        if (Rows.Count == 0)
          Rows.Add(row = ClientCodeTable.CreateFromKey(parentKey, TypeId));
        else
          row = Rows[0];
        row[ordinalNo] = value;
      } else//clear
        Rows.Clear();
    }
    public override object ReadValue(int ordinalNo) {
      if (Rows.Count == 0)
        return DBNull.Value;
      return Rows[0][ordinalNo];
    }
    /// <summary>
    /// An original with several rows has all of them marked for deletion and its list emptied, so
    /// the current row then counts as an insert; for example, 3 original rows and 1 current row
    /// give 3 deletes and 1 insert. One row on each side becomes an update only when the rows
    /// differ.
    /// </summary>
    public override bool PartitionRows(ref List<ClientCodeRecord> newRow,
                                       ref List<ClientCodeRecord> updRow,
                                       ref List<ClientCodeRecord> delRow,
                                       UdfFieldDescriptor original) {
      bool result = false;
      if (original.Rows.Count > 1) {
        result = true;
        ModelHelpers.EnsureObject(ref delRow).AddRange(original.Rows);
        original.Rows.Clear();
      }
      if (Rows.Count == 1) {
        if (original.Rows.Count == 1) {//new and existing
          if (AreEqual(Rows[0], original.Rows[0]) == false) {
            result = true;
            ModelHelpers.EnsureObject(ref updRow).AddRange(this.Rows);
          }
        } else {//new one
          result = true;
          ModelHelpers.EnsureObject(ref newRow).AddRange(this.Rows);
        }
      } else if (original.Rows.Count == 1) {
        result = true;
        ModelHelpers.EnsureObject(ref delRow).AddRange(original.Rows);
      }
      return result;
    }
  }
  /// <summary>
  /// Single-select keeps one row; multi-select keeps one row per chosen code id.
  /// </summary>
  internal abstract class SelectionFieldDescriptor : UdfFieldDescriptor {
    StringEnumSchema _schema;
    public StringEnumSchema Schema { get { return _schema; } protected set { _schema = value; } }

    protected SelectionFieldDescriptor(SelectionFieldDescriptor source)
      : base(source) {
      Schema = source.Schema;
    }
    public SelectionFieldDescriptor(StringEnumSchema schema, int typeId, string scode)
      : base(typeId, scode, schema) {
      Schema = schema;
    }
    /// <summary>
    /// In multi-select mode every non-null write appends a new row, so each selected code adds one
    /// row; a null-like value clears them all.
    /// </summary>
    public override void SetValue(MxEntityKey parentKey, int ordinalNo, object value) {

      bool empty = SecureRecordBase.IsNullValue(value);
      if (empty == false) {
        ClientCodeRecord row;
        if (Schema.SingleSelect) {
          if (Rows.Count == 0)
            Rows.Add(row = ClientCodeTable.CreateFromKey(parentKey, TypeId));
          else
            row = Rows[0];
        } else
          Rows.Add(row = ClientCodeTable.CreateFromKey(parentKey, TypeId));
        row[ordinalNo] = value;
      } else//clear
        Rows.Clear();
    }
    /// <summary>
    /// The ordinal is ignored; the result joins the code ids of all rows in row order with a
    /// separator from the string table.
    /// </summary>
    public override object ReadValue(int ordinalNo) {
      if (Rows.Count == 0)
        return DBNull.Value;
      return String.Join(StringTableLoader.GetString(29850), Rows.Select(x => x.CodeId.ToString()));
    }
    public override bool AreEqual(ClientCodeRecord value, ClientCodeRecord original) {
      return object.Equals(value.CodeId, original.CodeId);
    }
    /// <summary>
    /// Both lists are sorted by code id and compared pair by pair, so order does not matter; a
    /// single-select field with more than one row throws a developer error.
    /// </summary>
    public override bool AreEqual(IEnumerable<ClientCodeRecord> value, IEnumerable<ClientCodeRecord> original) {
      int c1 = value.Count();
      int c2 = original.Count();
      if (c1 != c2)
        return false;
      if (Schema.SingleSelect)
        if (value.Count() > 1)
          throw new MxException("", StatusCode.Unsuccessful, ErrorCode.Developer);
      var nOrig = original.OrderBy(x => x.CodeId).ToList();
      var nVal = value.OrderBy(x => x.CodeId).ToList();
      int n = 0;
      foreach (var a in nOrig) {
        if (AreEqual(a, nVal[n]) == false)
          return false;
        n++;
      }
      return true;
    }

    /// <summary>
    /// Single-select follows the scalar rules. Multi-select compares by code id only and never
    /// updates: original {3, 5} against current {5, 7} deletes 3 and inserts 7. The result is
    /// always true.
    /// </summary>
    public override bool PartitionRows(ref List<ClientCodeRecord> newRow,
                                       ref List<ClientCodeRecord> updRow,
                                       ref List<ClientCodeRecord> delRow,
                                       UdfFieldDescriptor original) {
      if (Schema.SingleSelect == true) {
        if (original.Rows.Count > 1) {
          ModelHelpers.EnsureObject(ref delRow).AddRange(original.Rows);
          original.Rows.Clear();
        }
        if (Rows.Count == 1) {
          if (original.Rows.Count == 1) {//new and existing
            if (AreEqual(Rows[0], original.Rows[0]) == false)
              ModelHelpers.EnsureObject(ref updRow).AddRange(this.Rows);
          } else {//new one
            ModelHelpers.EnsureObject(ref newRow).AddRange(this.Rows);
          }
        } else if (original.Rows.Count == 1) {
          ModelHelpers.EnsureObject(ref delRow).AddRange(original.Rows);
        }
      } else {//multiple select
        foreach (var rowA in original.Rows) {
          bool theSame = false;
          foreach (var rowB in this.Rows) {
            if ((int)rowA.CodeId == (int)rowB.CodeId) {
              theSame = true;
              break;
            }
          }
          if (theSame == false)
            ModelHelpers.EnsureObject(ref delRow).Add(rowA);

        }
        foreach (var rowB in this.Rows) {
          bool theSame = false;
          foreach (var rowA in original.Rows) {
            if ((int)rowA.CodeId == (int)rowB.CodeId) {
              theSame = true;
              break;
            }
          }
          if (theSame == false)
            ModelHelpers.EnsureObject(ref newRow).Add(rowB);
        }
      }
      return true;
    }
  }
  /// <summary>
  /// Concrete selection descriptor; its clone keeps the schema and copies rows.
  /// </summary>
  internal class CodeSelectionFieldDescriptor : SelectionFieldDescriptor {
    protected CodeSelectionFieldDescriptor(CodeSelectionFieldDescriptor source)
      : base(source) {
    }
    public CodeSelectionFieldDescriptor(StringEnumSchema schema, int typeId, string scode)
      : base(schema, typeId, scode) {
    }
    public override void Clear() {
      if (Rows == null)
        return;
      Rows.Clear();
    }
    public override UdfFieldDescriptor Clone() {
      return new CodeSelectionFieldDescriptor(this);
    }
  }
  /// <summary>
  /// Serves string and hyperlink fields; equality looks only at the alphanumeric column.
  /// </summary>
  internal class StringFieldDescriptor : ScalarFieldDescriptor {
    MxFieldSchema _schema;
    public MxFieldSchema Schema { get { return _schema; } protected set { _schema = value; } }
    protected StringFieldDescriptor(StringFieldDescriptor source)
      : base(source) {
      Schema = source.Schema;
    }
    public StringFieldDescriptor(MxFieldSchema schema, int typeId, string scode)
      : base(schema, typeId, scode) {
      Schema = schema;
    }
    public override UdfFieldDescriptor Clone() {
      return new StringFieldDescriptor(this);
    }
    public override bool AreEqual(ClientCodeRecord value, ClientCodeRecord original) {
      return object.Equals(value.AlphanumericCol, original.AlphanumericCol);
    }
  }
  /// <summary>
  /// Equality looks only at the numeric column.
  /// </summary>
  internal class NumericFieldDescriptor : ScalarFieldDescriptor {
    NumericSchema _schema;
    public NumericSchema Schema { get { return _schema; } protected set { _schema = value; } }

    protected NumericFieldDescriptor(NumericFieldDescriptor source)
      : base(source) {
      Schema = source.Schema;
    }
    public NumericFieldDescriptor(NumericSchema schema, int typeId, string scode)
      : base(schema, typeId, scode) {
      Schema = schema;
    }
    public override UdfFieldDescriptor Clone() {
      return new NumericFieldDescriptor(this);
    }
    public override bool AreEqual(ClientCodeRecord value, ClientCodeRecord original) {
      return object.Equals(value.NumericCol, original.NumericCol);
    }
  }
  /// <summary>
  /// Stores the value in the date column and ignores the ordinal.
  /// </summary>
  internal class DateTimeFieldDescriptor : ScalarFieldDescriptor {
    DateTimeSchema _schema;
    public DateTimeSchema Schema { get { return _schema; } protected set { _schema = value; } }
    protected DateTimeFieldDescriptor(DateTimeFieldDescriptor source)
      : base(source) {
      Schema = source.Schema;
    }
    public DateTimeFieldDescriptor(DateTimeSchema schema, int typeId, string scode)
      : base(schema, typeId, scode) {
      Schema = schema;
    }
    /// <summary>
    /// When the value is a DateTime, the month-day column is filled with a string formatted from
    /// it; other non-null values set only the date column.
    /// </summary>
    public override void SetValue(MxEntityKey parentKey, int ordinalNo, object value) {
      bool empty = SecureRecordBase.IsNullValue(value);
      if (empty == false) {
        ClientCodeRecord row;
        if (Rows.Count == 0)
          Rows.Add(row = ClientCodeTable.CreateFromKey(parentKey, TypeId));
        else
          row = Rows[0];
        row.DateCol = value;
        var datetime = value as DateTime?;
        if (datetime.HasValue)
          row.MMDD = datetime.Value.ToString(StringTableLoader.GetString(193489));
      } else//clear
        Rows.Clear();
    }
    public override UdfFieldDescriptor Clone() {
      return new DateTimeFieldDescriptor(this);
    }
    /// <summary>
    /// Both date columns are unboxed to DateTime, so each compared row must hold a DateTime value.
    /// </summary>
    public override bool AreEqual(ClientCodeRecord value, ClientCodeRecord original) {
      return object.Equals((DateTime)value.DateCol, (DateTime)original.DateCol);
    }
  }
}
