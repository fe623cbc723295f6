/*
 * Runs an audit log query through an AuditLogReader and yields audit log objects for the requested
 * scope, with either a plain row cap or key-based paging. Read must run first: it builds and opens
 * the Reader and stores the schema and scope that enumeration uses. Enumeration gathers
 * consecutive rows sharing an operation id into a batch, groups each batch into AuditEntry
 * instances by a key chosen from the row's data source, and builds one object per kept entry. The
 * paging state (SkipCount, LastKey, RowsReturned) is shared by TryReadPageKey, the enumerator and
 * GetNextPageKey.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using Valraria.Model.Security;

internal class AuditLogSearch : AccessBase, IAuditLogSearcher, ISearcher<IAuditLogObject>, IAccess, IDisposable, IEnumerable<IAuditLogObject>
{
  #region Fields
  public ErrorCode LastErrorCode { get; protected set; }
  protected bool ExactMatch = true;
  protected AuditLogSchema Schema;
  protected IScope Scope;
  protected AuditLogReader Reader;
  /// <summary>
  /// RowLimit and PageLimit stay 0 when unused; a zero RowLimit means no cap, and PageLimit is set
  /// only when a page key is accepted.
  /// </summary>
  protected int RowLimit = 0;
  protected int PageLimit = 0;
  protected int RowsReturned = 0;
  /// <summary>
  /// LastKey and SkipCount hold the key of the last counted object and how many consecutive counted
  /// objects share it; on input, SkipCount is the number of objects to skip.
  /// </summary>
  protected string LastKey = null;
  protected int SkipCount = 0;
  protected uint BatchCount = 0;
  protected ulong TotalRead;
  protected ulong TotalSkipped;
  #endregion

  public AuditLogSearch(IAccessContext context, Action<IAuditLogSearcher> initialize = null) : base(context)
  {
    if (initialize != null)
      initialize(this);

    // Set after the initializer runs, so any code value the initializer assigns is overwritten.
    LastErrorCode = ErrorCode.Unknown2;
  }

  public bool Read(AuditLogSchema schema, IScope scope, Clause q, ReadOption options)
  {
    // Paging state is reset so a reused searcher does not carry skips or keys from an earlier
    // read.
    LastErrorCode = ErrorCode.Unknown;
    RowLimit = 0;
    PageLimit = 0;
    LastKey = null;
    SkipCount = 0;

    if (options.Top > 0)
      RowLimit = options.Top;

    string sSortProperty = null;
    // When the page key is rejected, the page size replaces Top as a plain row cap; for example
    // Top=50, PageSize=20 and a bad key give RowLimit=20.
    if (options.PageSize > 0)
      if (!TryReadPageKey(options, ref sSortProperty))
        RowLimit = options.PageSize;

    // sSortProperty is non-null only when the page key's token matched the sort order.
    Reader = new AuditLogReader(Context, options, schema, scope, q, sSortProperty);
    Reader.Open(Connection, null);

    Schema = schema;
    Scope = scope;

    LastErrorCode = ErrorCode.Ok;
    // Ok is reached only if Open returns without throwing.
    return Reader.HasRows;
  }

  public void ApplySecurityContext(ISecContext context)
  {
  }

  public IEnumerator<IAuditLogObject> GetEnumerator()
  {
    // Counters restart per enumeration, so GetNextPageKey reflects the latest pass.
    BatchCount = 0;
    RowsReturned = 0;
    TotalRead = 0;
    TotalSkipped = 0;

    // FillBatch expects the reader to already sit on a row.
    if (Reader.ReadNext() == false)
      yield break;

    var first = true;
    var parameters = new List<AuditLogEntry>();
    var objects = new List<IAuditLogObject>();
    // FillBatch returns false once the reader is exhausted; that last batch is still processed
    // before the loop ends.
    while (first)
    {
      first = FillBatch(ref parameters);
      if (parameters.Count == 0)
        continue;

      ++BatchCount;

      // For a non-ascending reader, the batch's rows are reversed before grouping.
      if (Reader.IsAscending == false)
        parameters.Reverse();

      Dictionary<MxKey, AuditEntry> factParameters = null;
      try
      {
        factParameters = GroupEntries(Schema.CreateObject<AuditLogObject>(), parameters);
        if (factParameters != null)
          foreach (var fact in factParameters.Values)
          {
            int cc = 0;
            // cc receives how many entries were read and count how many were kept; with cc=5 and
            // count=3, TotalRead grows by 5, TotalSkipped by 2, and an object is built. A count of
            // 0 or less builds none.
            var count = fact.NextIndex(ref cc);
            TotalRead += (ulong)cc;
            TotalSkipped += (ulong)(cc - count);
            if (count <= 0)
              continue;

            objects.Add(BuildAuditLogObject(fact, Scope, Schema.CreateObject<AuditLogObject>()));
          }
      }
      catch (Exception)
      {
        throw;
      }

      var it = objects.GetEnumerator();

      while (it.MoveNext())
      {
        var alo = it.Current;

        // With paging, the first SkipCount objects are dropped while LastKey is still null.
        // RowsReturned then counts one object past the page before stopping, which lets
        // GetNextPageKey see that more rows exist.
        if (PageLimit > 0)
        {
          if (LastKey == null && SkipCount > 0)
          {
            SkipCount--;
            continue;
          }
          else
          {
            if (++RowsReturned > PageLimit)
            {
              yield break;
            }

            // Consecutive objects with the same key raise SkipCount, so the next page can skip
            // exactly those already returned under that key.
            if (LastKey != null)
            {
              if (LastKey != alo.Key.Value)
              {
                LastKey = alo.Key.Value;
                SkipCount = 1;
              }
              else
                SkipCount++;
            }
            else
            {
              LastKey = alo.Key.Value;
              SkipCount = 1;
            }
          }
        }
        else if (RowLimit > 0 && ++RowsReturned > RowLimit)
        {
          yield break;
        }

        yield return alo;
      }

      // The lists are reused for the next batch.
      parameters.Clear();
      objects.Clear();
    }

    parameters = null;
    objects = null;
  }

  IEnumerator IEnumerable.GetEnumerator()
  {
    return GetEnumerator();
  }

  public override bool IsPagingSupported()
  {
    return true;
  }

  /// <summary>
  /// The page key decodes to a skip count and a key token. With no key, paging starts
  /// unconditionally; a key must match the sort order. A decode or conversion failure returns
  /// false, so Read falls back to a row cap.
  /// </summary>
  protected bool TryReadPageKey(ReadOption options, ref string sort)
  {
    bool result = true;
    try
    {
      string key;
      if (MxKey.TryDecodeTokens(out var keys, options.PageKey))
      {
        SkipCount = Convert.ToInt32(keys[0]);
        key = keys[1];
      }
      else
        key = null;

      if (!String.IsNullOrEmpty(key))
        if (MatchesSortKey(options, key, ref sort))
          PageLimit = options.PageSize;
        else
          result = false;
      else
        PageLimit = options.PageSize;
    }
    catch
    {
      result = false;
    }

    return result;
  }

  public override string GetNextPageKey(ReadOption options)
  {
    // A key is issued only when more than a page was counted; with SkipCount=2 and LastKey "A",
    // the text "2/A" is encoded.
    if (RowsReturned <= options.PageSize)
      return null;

    return MxKey.EncodeUrlSafeBase64($@"{SkipCount}/{LastKey}");
  }

  protected bool MatchesSortKey(ReadOption option, string sort, ref string sort_)
  {
    // Accepts the token only when the first sort field matches the string-table field name; it is
    // then handed back as the sort property.
    var n = option.SortOrder.Count;
    if (n == 0)
      return false;

    if (ModelHelpers.CaselessSysEqual(option.SortOrder[0].Field, StringTableLoader.GetString(17713)) == false)
      return false;

    sort_ = sort;
    return true;
  }

  /// <summary>
  /// Adds the current row, then advances the reader. A row with no operation id forms a batch of
  /// one. Otherwise, rows join while their operation id matches the first one. On a different id it
  /// returns true, leaving the reader on that row for the next call.
  /// </summary>
  protected bool FillBatch(ref List<AuditLogEntry> parameters)
  {
    Func<int, object> getResult = delegate (int offset)
    {
      return Reader[offset];
    };

    var record = new SqlFieldMapper.AuditLogEntry(getResult);
    while (true)
    {
      parameters.Add(new AuditLogEntry(record));
      if (!Reader.ReadNext())
        return false;

      if (String.IsNullOrEmpty(parameters[0].OperationId))
        return true;

      getResult = delegate (int offset)
      {
        return Reader[offset];
      };
      record = new SqlFieldMapper.AuditLogEntry(getResult);

      if (parameters[0].OperationId != record.OperationId)
      { // bail out
        return true;
      }
    }
  }

  /// <summary>
  /// Each row's key type comes from its data source, and for two sources from its entity type as
  /// well. Rows with no mapping are skipped. Rows whose keys match in the dictionary share one
  /// AuditEntry, created on first sight and fed each row.
  /// </summary>
  protected Dictionary<MxKey, AuditEntry> GroupEntries(IAuditLogObject o, List<AuditLogEntry> parameters)
  {
    var glft = new Dictionary<MxKey, AuditEntry>();

    foreach (var row in parameters)
    {
      MxKey key = null;
      string source = row.DataSource;

      #region Args
      if (source == StringTableLoader.GetString(34677))
        key = new AuditLogKey2(row);

      else if (source == StringTableLoader.GetString(36298) || source == StringTableLoader.GetString(34565))
        switch (row.EntityType)
        {
          // Entity types other than 1, 2, 5 and 10 leave the key null, so the row is dropped.
          case 1:
            key = new AuditLogKey2(row);
            break;

          case 2:
            key = new RecordOpportunityKey(row);
            break;

          case 5:
            key = new CaseKeyInitializer(row);
            break;

          case 10:
            key = new AppointmentKeyAdapter(row);
            break;
        }

      else if (source == StringTableLoader.GetString(36327))
        key = new AuditNoteKey(row);

      else if (source == StringTableLoader.GetString(34589))
        key = new AuditLogDocumentKey(row);

      else if (source == StringTableLoader.GetString(20788))
        key = new RecordOpportunityKey(row);

      else if (source == StringTableLoader.GetString(20725))
        key = new CaseKeyInitializer(row);

      else if (source == StringTableLoader.GetString(36412))
        key = new AppointmentKeyAdapter(row);
      #endregion

      if (key == null)
        continue;

      #region foo
      AuditEntry param = null;
      if (!glft.TryGetValue(key, out param))
      {
        if (key is AuditLogKey2)
          param = new AbEntryAuditChange(Context, (AuditLogKey2)key, ExactMatch);

        else if (key is AuditNoteKey)
          param = new NoteAuditLogEntry(((DateTimeSchema)o.Schema[StringTableLoader.GetString(17713)]).AContext, (AuditNoteKey)key);

        else if (key is AuditLogDocumentKey)
          param = new DocumentKeyAuditEntry(((DateTimeSchema)o.Schema[StringTableLoader.GetString(17713)]).AContext, (AuditLogDocumentKey)key);

        else if (key is RecordOpportunityKey)
          param = new OpportunityAuditProcessor(Context, (RecordOpportunityKey)key, ExactMatch);

        else if (key is CaseKeyInitializer)
          param = new AuditLogApplier(Context, (CaseKeyInitializer)key, ExactMatch);

        else if (key is AppointmentKey)
          param = new AppointmentAuditEntry(Context, (AppointmentKeyAdapter)key, ExactMatch);

        glft.Add(key, param);
      }
      #endregion

      param.ReadRecord(row);
    }

    return glft;
  }

  /// <summary>
  /// The object's key comes from the entry's Created value. Only the property names listed in the
  /// scope are filled, each matched in lowercase against string-table names.
  /// </summary>
  protected IAuditLogObject BuildAuditLogObject(AuditEntry result, IScope scope, AuditLogObject fact)
  {
    fact.Key.TryParse(result.Created);

    foreach (string name in scope.GetScope())
    {
      var field = ModelHelpers.ToSysLower(name);

      // Both of these field names take the Created timestamp; an empty or unparseable value clears
      // the property.
      if (field == StringTableLoader.GetString(93562) || field == StringTableLoader.GetString(54517))
      {
        if (!String.IsNullOrEmpty(result.Created))
        {
          if (DateTimeSchema.TryParseTrimmed(out var value, result.Created, false))
            fact.Property<IDateTimeValue>(name).SetDateTime(value);
          else
            fact.Property<IDateTimeValue>(name).Clear();
        }
        else
          fact.Property<IDateTimeValue>(name).Clear();
      }

      else if (field == StringTableLoader.GetString(54522))
      {
        UidKey userid;
        // An empty creator, one longer than 12 characters, or one with a separator after its first
        // character is wrapped in UidKeyEx. For example "a_b" is wrapped, while "_ab" is assigned
        // as a plain string.
        if (String.IsNullOrEmpty(result.Creator) || result.Creator.Length > 12 || result.Creator.IndexOfAny(new char[] { '\\', '/', '@', '$', '_' }) > 0)
          userid = new UidKeyEx(result.Creator);
        else
        {
          fact.Property<UidKey>(name).Assign(result.Creator);
          continue;
        }
        fact.Property<UidKey>(name).Assign(userid);
      }

      else if (field == StringTableLoader.GetString(66425))
      {
        if (!String.IsNullOrEmpty(result.Application))
          fact.Property<IStringValue>(name).Value = result.Application;
        else
          fact.Property<IStringValue>(name).Clear();
      }

      else if (field == StringTableLoader.GetString(66317))
      {
        if (!String.IsNullOrEmpty(result.OperationId))
          fact.Property<IStringValue>(name).Value = result.OperationId;
        else
          fact.Property<IStringValue>(name).Clear();
      }

      else if (field == StringTableLoader.GetString(29200))
      {
        if (!String.IsNullOrEmpty(result.OperationType))
          fact.Property<IStringValue>(name).Value = result.OperationType;
        else
          fact.Property<IStringValue>(name).Clear();
      }

      else if (field == StringTableLoader.GetString(49789))
      {
        if (!String.IsNullOrEmpty(result.Source))
          fact.Property<IStringValue>(name).Value = result.Source;
        else
          fact.Property<IStringValue>(name).Clear();
      }

      else if (field == StringTableLoader.GetString(66314))
        result.ApplyCreated(fact.Property<Mutable>(name), scope.GetPropertyScope(name));

      else if (field == StringTableLoader.GetString(66327))
        result.ApplyModified(fact.Property<Mutable>(name), scope.GetPropertyScope(name));

      else if (field == StringTableLoader.GetString(1533))
        result.Populate(fact.Property<Mutable>(name), scope.GetPropertyScope(name));
    }

    // The entry is attached to the built object.
    fact.SetScrapProcessor(result);
    return fact;
  }

  protected override void Dispose(bool disposing)
  {
    // Reader is closed only if Read created one.
    if (disposing && Reader != null)
      Reader.Close();

    base.Dispose(disposing);
  }
}
