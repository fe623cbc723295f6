/*
 * Loads stored search clauses from SQL and rebuilds them as clause trees keyed by the value in
 * column 1. ExecuteSearch builds and runs the query, optionally narrowed by a subquery, and leaves
 * the reader on the first row. Enumeration then calls ReadEntry until the reader runs out. Column
 * 0 holds a row's own id, which child rows name in column 2; column 3 holds the clause type,
 * columns 4 and 5 a table and column name, and column 6 the clause XML. Schema must be set before
 * enumerating, because it resolves the field each leaf clause filters on.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;

using Valraria.Model;
using Valraria.Model.Query;
using Xid = System.Int64;

internal class ClauseReader : AccessBase, IEnumerable<KeyValuePair<long, Clause>>
{
  private MxObjectSchema _Schema;
  protected SqlDataReader Reader;
  protected bool Exhausted;

  public MxObjectSchema Schema
  {
    get { return _Schema; }
    set { _Schema = value; }
  }

  internal ClauseReader(IAccessContext context)
    : base(context)
  {
  }

  /// <summary>
  /// The reader is left positioned on the first row so that ReadEntry starts without another Read;
  /// when there are no rows, Exhausted is set and false is returned.
  /// </summary>
  public bool ExecuteSearch(SqlCommand command, string subquery)
  {
    var b = new StringBuilder(1024);
    var query = new SearchQueryBuilder(Context, command, null);
    query.SearchMode = true;
    query.OnBeforeBuild(true);
    query.AppendFooter(b);
    query.AppendTableHeader(b);

    if (!string.IsNullOrEmpty(subquery))
      query.AppendBlock2(b, string.Format(StringTableLoader.GetString(145318), query.FindOrAddField(StringTableLoader.GetString(189350)).AliasOrName, subquery));
    query.AppendColumnList(b, null, new[] { StringTableLoader.GetString(189350), StringTableLoader.GetString(189359) });
    command.CommandText = b.ToString();
    Reader = command.ExecuteReader();

    if (Reader.HasRows)
    {
      Exhausted = !Reader.Read();
    }
    else
    {
      Exhausted = true;
    }

    return !Exhausted;
  }

  public IEnumerator<KeyValuePair<long, Clause>> GetEnumerator()
  {
    while (!Exhausted) yield return ReadEntry();
  }

  System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
  {
    return GetEnumerator();
  }

  /// <summary>
  /// Gathers the consecutive rows that share the current row's columns 1 and 2 under a wrapper
  /// logical clause. A single top-level clause is returned unwrapped, and none gives a null clause;
  /// for example, two top-level leaves for key 7 return the wrapper holding both.
  /// </summary>
  protected KeyValuePair<Xid, Clause> ReadEntry()
  {
    var root = new LogicalClause(StringTableLoader.GetString(39371));
    Xid readerMid = SecureRecordBase.DataColumn.ToInt32Value(Reader[1], null);
    Xid readerL2 = SecureRecordBase.DataColumn.ToInt32Value(Reader[2], null);
    int r;
    // Each call returning 1 has consumed a row of this entry. A 0 means the current row starts
    // another entry, and -1 means the reader ran out, so enumeration stops after this entry.
    while ((r = ReadNestedClauses(root, readerMid, readerL2)) > 0) { }
    if (r < 0)
    {
      Exhausted = true;
    }

    switch (root.Clauses.Count)
    {
      case 0: return new KeyValuePair<Xid, Clause>(readerMid, null);
      case 1: return new KeyValuePair<Xid, Clause>(readerMid, root.Clauses[0]);
      default: return new KeyValuePair<Xid, Clause>(readerMid, root);
    }
  }

  /// <summary>
  /// Returns 1 after adding the current row to parent, and 0 without reading when column 1 or
  /// column 2 no longer matches. It returns -1 once the reader runs out, at any depth.
  /// </summary>
  protected int ReadNestedClauses(LogicalClause parent, Xid currentL1, Xid currentL2)
  {
    Xid curL1 = SecureRecordBase.DataColumn.ToInt32Value(Reader[1], null);
    if (currentL1 != curL1)
    {
      return 0;
    }

    Xid curL2 = SecureRecordBase.DataColumn.ToInt32Value(Reader[2], null);
    if (currentL2 != curL2)
    {
      return 0;
    }

    var clause = CreateClause(i => Reader[i]);
    parent.Clauses.Add(clause);
    if (clause is LogicalClause)
    {
      // The logical clause's own id is taken before the reader advances, because its children
      // carry it in column 2.
      Xid l2 = SecureRecordBase.DataColumn.ToInt32Value(Reader[0], null);
      if (!Reader.Read()) return -1;
      int rl = ReadNestedClauses((LogicalClause)clause, currentL1, l2);
      // Children are read while each call consumes one; a 0 or -1 ends this level, and only -1
      // passes upward.
      for (; rl > 0; rl = ReadNestedClauses((LogicalClause)clause, currentL1, l2));
      return rl < 0 ? -1 : 1;
    }

    return !Reader.Read()
      ? -1   // wish to terminate all levels
      : 1;   // wish to terminate just this level
  }

  /// <summary>
  /// The type in column 3 is compared upper-cased, but the original text is passed to the clause.
  /// Four types make a logical group, one type throws, and any other type becomes a leaf clause
  /// bound to the schema field found by table and column name.
  /// </summary>
  protected Clause CreateClause(Func<int, object> valGetter)
  {
    var t = SecureRecordBase.DataColumn.ToStringValue(valGetter(3), null);
    var clausetype = t.ToUpper();
    if (clausetype == StringTableLoader.GetString(39371) ||
        clausetype == StringTableLoader.GetString(39376) ||
        clausetype == StringTableLoader.GetString(39388) ||
        clausetype == StringTableLoader.GetString(39386))
    {
      return new LogicalClause(t);
    }

    if (clausetype == StringTableLoader.GetString(39478))
    {
      throw new InvalidOperationException(StringTableLoader.GetString(189364));
    }

    var tName = SecureRecordBase.DataColumn.ToStringValue(valGetter(4), null);
    var cName = SecureRecordBase.DataColumn.ToStringValue(valGetter(5), null);
    // Without a table name the field is looked up by column name alone; otherwise the two names
    // are joined by a separator string.
    var fName = string.IsNullOrEmpty(tName) ? cName : tName + StringTableLoader.GetString(17961) + cName;
    var f = Schema[fName];
    Clause c;

    if (f is StringSchema)
      c = new StringClause(t, (StringSchema)f);
    else if (f is StringEnumSchema)
      c = new StringEnumClause(t, (StringEnumSchema)f);
    else if (f is UidKeySchema)
      c = new UidKeyClause(t, (UidKeySchema)f);
    else if (f is UidKeyEnumSchema)
      c = new UidKeyClause(t, (UidKeyEnumSchema)f);
    else if (f is BooleanSchema)
      c = new BooleanClause(t, (BooleanSchema)f);
    else if (f is IntegerSchema)
      c = new IntegerClause(t, (IntegerSchema)f);
    else if (f is NumericSchema)
      c = new NumericClause(t, (NumericSchema)f);
    else if (f is CaseStatusSchema)
      c = new CaseStatusClause(t, (CaseStatusSchema)f);
    else if (f is UdfItemSchema)
      c = new UdfItemClause(t, (UdfItemSchema)f);
    else if (f is KeySchema)
    {
      // A key field gets a clause only when its value type derives from MxInt32KeyBase; other keys
      // and unmatched field kinds return null before any XML is parsed.
      if (f.CreateObject<IValue>() is MxInt32KeyBase) { c = new MxInt32KeyClause(t, (KeySchema)f); }
      else { return null; }
    }
    else
    {
      return null;
    }
    c.ParseXml(SecureRecordBase.DataColumn.ToStringValue(valGetter(6), null));
    return c;
  }

  protected override void Dispose(bool disposing)
  {
    if (disposing && Reader != null) Reader.Dispose();
    base.Dispose(disposing);
  }
}
