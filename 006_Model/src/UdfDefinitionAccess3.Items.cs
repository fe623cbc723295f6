/*
 * Reads definition records from EavDef by scope, code, type id or search phrase, with an optional
 * IUdfDefinitionCache. Each public member hands off to a protected worker and passes it the Cache
 * field, which stays null until a UseCache overload is called. Cached paths check the cache first,
 * then query and store what they find. The pre-read methods fill the cache in bulk so that later
 * per-code or per-type reads can be answered from it. Each `while (cache != null)` loop runs at
 * most once and works as an if-block that either returns or breaks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Access.Sql;

internal partial class UdfDefinitionAccess3 : AccessBase, IUdfDefinitionAccess
{

  /// <summary>
  /// When false, ReadItemsCached returns an empty list without querying, but only while a cache is
  /// set; with no cache the query still runs.
  /// </summary>
  public bool ItemsInScope
  {
    get { return _itemsInScope; }
    set { _itemsInScope=value; }
  }

  public List<UdfDefinitionRecord> ReadItemsById(int clientType, int typeId)
  {
    return ReadItemsCached(clientType, typeId, Cache);
  }

  public List<UdfDefinitionRecord> ReadItemsByPhrase(int clientType, int typeId, string phrase)
  {
    return ReadItemsByPhraseUncached(clientType, typeId, phrase, Cache);
  }

  public int PreReadByCode(int clientType, IEnumerable<string> scodes)
  {
    return PreReadByCode2(clientType, scodes, Cache);
  }

  public int PreReadItemsByIds(IEnumerable<int> typeIds)
  {
    return PreReadItemsByIds2(typeIds, Cache);
  }

  /// <summary>
  /// Records are cached only after the reader is closed, and null records are skipped; the list is
  /// still returned when no cache is set.
  /// </summary>
  protected List<UdfDefinitionRecord> ReadAllRecords(int clientType, IUdfDefinitionCache<UdfDefinitionRecord> cache)
  {
    List<UdfDefinitionRecord> records = new List<UdfDefinitionRecord>();
    using (SqlCommand cmd = Connection.CreateCommand())
    {
      string filter = BuildScopeFilter(cmd,clientType);
      if (!string.IsNullOrEmpty(filter))
      {
        cmd.CommandText = sqlEavdefDefinitionPlus;
        cmd.CommandText += " from EavDef eavdef with (nolock) where " + filter;
        using (SqlDataReader reader = cmd.ExecuteReader())
        {
          while (reader.Read())
          {
            records.Add(MapRecord(reader));
          }
        }
      }
    }
    foreach (var iter in records)
    {
      if (cache != null && iter!=null)
      {
        cache.Add(iter);
      }
    }
    return records;
  }

  /// <summary>
  /// On a cache hit it returns at once. On a miss it queries, keeps only the first row and caches
  /// it if one was found. Misses are not cached, so an unknown code queries again on every call.
  /// Without a cache the same query runs with no caching.
  /// </summary>
  protected UdfDefinitionRecord ReadByCodeCached(int clientType, string scode, IUdfDefinitionCache<UdfDefinitionRecord> cache)
  {
    while (cache != null)
    {
      UdfDefinitionRecord record;
      if (cache.Get(scode, out record))
        return record;

      using (SqlCommand cmd = Connection.CreateCommand())
      {
        string filter = BuildCodeFilter(cmd, clientType, new[] { scode });
        if (!string.IsNullOrEmpty(filter))
        {
          cmd.CommandText = sqlEavdefDefinitionPlus;
          cmd.CommandText += " from EavDef eavdef with (nolock) where " + filter;
          using (SqlDataReader reader = cmd.ExecuteReader())
          {
            if (reader.Read())
              record = MapRecord(reader);
          }
        }
      }
      if (cache != null && record != null)
        cache.Add(record);
      return record;
    }

    using (SqlCommand cmd = Connection.CreateCommand())
    {
      string filter = BuildCodeFilter(cmd, clientType,new[] { scode });
      if (!string.IsNullOrEmpty(filter))
      {
        cmd.CommandText = sqlEavdefDefinitionPlus;
        cmd.CommandText += " from EavDef eavdef with (nolock) where " + filter;
        using (SqlDataReader reader = cmd.ExecuteReader())
        {
          if (reader.Read())
             return MapRecord(reader);
        }
      }
    }
    return null;
  }

  /// <summary>
  /// Sends one query for all the codes together; when the filter comes back null or empty the
  /// result is an empty list.
  /// </summary>
  protected List<UdfDefinitionRecord> ReadUncachedByCodes(int clientType, IEnumerable<string> scodes)
  {
    List<UdfDefinitionRecord> records = new List<UdfDefinitionRecord>();
    using (SqlCommand cmd = Connection.CreateCommand())
    {
      string filter = BuildCodeFilter(cmd,clientType, scodes);
      if (!string.IsNullOrEmpty(filter))
      {
        cmd.CommandText = sqlEavdefDefinitionPlus;
        cmd.CommandText += " from EavDef eavdef with (nolock) where " + filter;
        using (SqlDataReader reader = cmd.ExecuteReader())
        {
          while (reader.Read())
          {
            records.Add(MapRecord(reader));
          }
        }
      }
    }
    return records;
  }

  /// <summary>
  /// If every code is already cached, it returns the number of input codes, duplicates included,
  /// without querying. Otherwise it queries all the codes, not only the missing ones, and returns
  /// the number of rows read. Example: with a and b cached and c not, all three are queried, and if
  /// two rows come back the result is 2.
  /// </summary>
  protected int PreReadByCode2(int clientType, IEnumerable<string> scodes, IUdfDefinitionCache<UdfDefinitionRecord> cache)
  {
    while (cache != null)
    {
      var codes = new HashSet<string>(scodes);
      // 缓存中已有的代号全部移出，剩下的是缓存中没有的
      codes.RemoveWhere(delegate(string a) { return cache.Contains(a); });
      if (codes.Count == 0)
        return scodes.Count();
      break;
    }

    var serverRecords = ReadUncachedByCodes(clientType, scodes);

    if (cache != null)
    {
      foreach (var iter in serverRecords)
      {
        cache.Add(iter);
      }
    }
    return serverRecords.Count;
  }

  /// <summary>
  /// Fills the per-type item lists in the cache for many type ids at once and returns the number of
  /// rows read, or the input count when every id already has an item list.
  /// </summary>
  protected int PreReadItemsByIds2(IEnumerable<int> typeIds, IUdfDefinitionCache<UdfDefinitionRecord> cache)
  {
    if (typeIds == null)
      return 0;

    if (typeIds.Count() == 0)
      return 0;

    while (cache != null)
    {
      var codes = new HashSet<int>(typeIds);
      // 缓存中已有的代号全部移出，剩下的是缓存中没有的
      codes.RemoveWhere(delegate(int a) { return cache.ContainsItems(UdfDefinitionRecord.TypeId2Code(a)); });
      if (codes.Count == 0)
        return typeIds.Count();

      break;
    }
  
    var serverRecords = new List<UdfDefinitionRecord>();

    using (SqlCommand cmd = Connection.CreateCommand())
    {
      cmd.CommandText = sqlEavdefDefinition;

      // Builds one numbered parameter per id: for ids 5 and 9 this gives "@p0,@p1", with @p0=5 and
      // @p1=9, which go into the IN list.
      int n = 0;
      StringBuilder sb = new StringBuilder();
      foreach (int a in typeIds)
      {
        string alias = string.Format("@p{0}", n);

        if (sb.Length > 0)
          sb.Append(',');

        sb.Append(alias);

        cmd.Parameters.AddWithValue(alias, a);

        n++;
      }

      cmd.CommandText += string.Format(@" from EavDef eavdef with(nolock) where UDF_Table_DefNo in ({0})", sb.ToString());

      // The client type is fixed at 2 here rather than taken from a filter, inactive rows are left
      // out, and rows come ordered by type id and then by code.
      cmd.CommandText += @" and ClientType=2 and InActive is NULL order by UDF_Table_DefNo,UDF_Def_Code";

      using (SqlDataReader reader = cmd.ExecuteReader())
      {
        while (reader.Read())
          serverRecords.Add(MapRecord(reader));
      }
    }

    if (cache != null)
    {
      foreach (var iter in serverRecords)
      {
        cache.Add(iter);
      }
      // Any id that still has no item list after the records are added gets an empty one, so later
      // ReadItemsCached calls for it are answered from the cache without querying.
      foreach (int a in typeIds)
      {
        if (!cache.ContainsItems(UdfDefinitionRecord.TypeId2Code(a)))
          cache.AddItems(UdfDefinitionRecord.TypeId2Code(a), new List<UdfDefinitionRecord>());
      }
    }
    return serverRecords.Count;
  }

  /// <summary>
  /// The clientType argument is not used in the query, which always filters on ClientType=2.
  /// </summary>
  protected List<UdfDefinitionRecord> ReadItemsCached(int clientType, int typeId, IUdfDefinitionCache<UdfDefinitionRecord> cache)
  {
    while (cache != null)
    {
      if (!ItemsInScope)
        return new List<UdfDefinitionRecord>();//返回空

      List<UdfDefinitionRecord> items;
      if (cache.GetItems(UdfDefinitionRecord.TypeId2Code(typeId), out items))
        return items;
      break;
    }

    //缓存中不存在
    var records = new List<UdfDefinitionRecord>();
    using (SqlCommand cmd = Connection.CreateCommand())
    {
      cmd.CommandText = sqlEavdefDefinition;
      cmd.Parameters.AddWithValue("@p0", typeId);
      cmd.CommandText += " from EavDef eavdef with(nolock) where UDF_Table_DefNo=@p0 and ClientType=2 and InActive is NULL order by UDF_Table_DefNo,UDF_Def_Code";
      using (SqlDataReader reader = cmd.ExecuteReader())
      {
        while (reader.Read())
        {
          records.Add(MapRecord(reader));
        }
      }
    }

    if (cache != null)
    {
      // The list is stored even when it is empty, so a type with no items is not queried a second
      // time.
      cache.AddItems(UdfDefinitionRecord.TypeId2Code(typeId), records);
    }

    return records;
  }

  /// <summary>
  /// Searches tag and name with full-text CONTAINS; the phrase is passed as an NVarChar parameter
  /// and typeId is written into the text as an integer. Neither the cache argument nor the cache is
  /// used.
  /// </summary>
  protected List<UdfDefinitionRecord> ReadItemsByPhraseUncached(int clientType, int typeId, string phrase, IUdfDefinitionCache<UdfDefinitionRecord> cache)
  {
    List<UdfDefinitionRecord> records = new List<UdfDefinitionRecord>();
    using (SqlCommand cmd = Connection.CreateCommand())
    {
      cmd.CommandText = sqlEavdefDefinition;
      cmd.CommandText += string.Format(@" from EavDef eavdef with(nolock) where {0} and UDF_Table_DefNo={1} and ((contains(tag, {2}) or contains(UDF_Def_Name, {2}))) and InActive is NULL order by UDF_Table_DefNo,UDF_Def_Code"
                , BuildTypeIdFilter(cmd, clientType), typeId, SqlClauseBuilder.AddParameter(cmd, SqlDbType.NVarChar, phrase, null));
      using (SqlDataReader reader = cmd.ExecuteReader())
      {
        while (reader.Read())
        {
          records.Add(MapRecord(reader));
        }
      }
    }
    return records;
  }

}
