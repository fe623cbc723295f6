/*
 * Holds the cache and scope state shared by the other parts of the class and exposes the public
 * read API. A cache is chosen by calling one of the UseCache overloads, possibly from the callback
 * passed to the constructor; until then Cache is null and every read goes to the database. Folder
 * lookups resolve a type id or a backslash-separated path to a record and accept it only when its
 * StyleId is 1024. Most entry points throw InvalidOperationException for clientType -1.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Access.Sql;

internal partial class UdfDefinitionAccess3 : AccessBase, IUdfDefinitionAccess
{
  protected bool UsesOwnCache = false;
  /// <summary>
  /// A null value means no caching; each worker checks for null before using it.
  /// </summary>
  protected IUdfDefinitionCache<UdfDefinitionRecord> Cache = null;
  private bool _formulaInScope = true;
  private bool _itemsInScope = true;

  /// <summary>
  /// The callback runs after base construction and receives this instance, so it can choose a cache
  /// or set the scope flags before first use.
  /// </summary>
  public UdfDefinitionAccess3(IAccessContext c, Action<IUdfDefinitionAccess> f)
    : base(c)
  {
    if (f != null)
      f(this);
  }

  /// <summary>
  /// Use the default cache strategy
  /// </summary>
  public void UseCache()
  {
    UsesOwnCache = true;
    Cache = new UdfDefinitionCache<UdfDefinitionRecord>();
  }

  /// <summary>
  /// Use the customer cache strategy
  /// </summary>
  public void UseCache(IUdfDefinitionCache<UdfDefinitionRecord> cache)
  {
    UsesOwnCache = false;
    Cache = cache;
  }

  public UdfDefinitionRecord ReadFolderById(int clientType, int typeId)
  {
    if (clientType == -1)
      throw new InvalidOperationException();

    int id = typeId;

    // The loop body returns on every path, so it acts as an if: id 0 gives null, and otherwise
    // only one cached code lookup is made.
    while (id != 0)
    {
      string code = UdfDefinitionRecord.TypeId2Code(typeId);
      var record = ReadByCode(clientType, code);

      if (record == null)
        return null;

      if (record.StyleId == 1024)
        return record;
      else
        return null;
    }
    return null;
  }

  /// <summary>
  /// Checks each path prefix in turn: for "A\B" it looks up "A" and then "A\B", stopping at the
  /// first one that is not a folder and returning null. Leading, trailing or doubled backslashes
  /// produce an empty segment and also return null.
  /// </summary>
  public UdfDefinitionRecord ReadFolderByName(int clientType, string path)
  {
    if (clientType == -1)
      throw new InvalidOperationException();

    if (string.IsNullOrEmpty(path))
       return null;

    UdfDefinitionRecord folder = null;

    string[] segnemts = path.Split('\\');
    string fullPath = null;

    foreach (var iter in segnemts)
    {
      if (string.IsNullOrEmpty(iter))
        return null;

      fullPath = fullPath == null ? iter : fullPath + "\\" + iter;
      folder = FindParentFolderByName(clientType, null, fullPath);

      if (folder == null)
        break;
    }
    return folder;
  }

  /// <summary>
  /// The parent's name is prepended when a parent is given; the one caller passes null, so the full
  /// path is looked up as it stands.
  /// </summary>
  private UdfDefinitionRecord FindParentFolderByName(int clientType, UdfDefinitionRecord parentFolder, string folderName)
  {
    string fullName = folderName;
    if (parentFolder != null)
    {
      fullName = parentFolder.Name + "\\" + fullName;
    }

    var code = UdfDefinitionRecord.Name2Code(fullName);

    var folder = ReadByCode(clientType, code);

    if (folder == null)
      return null;

    if (folder.StyleId != 1024)
      return null;

    return folder;
  }

  #region IUdfDefinitionAccess Members

  public UdfDefinitionRecord ReadById(int clientType, int typeId)
  {
    if (clientType==-1)
      throw new InvalidOperationException();

    return ReadByCodeCached(clientType, UdfDefinitionRecord.TypeId2Code(typeId), Cache);
  }

  public UdfDefinitionRecord ReadByCode(int clientType, string scode)
  {
    if (clientType == -1)
      throw new InvalidOperationException();

    return ReadByCodeCached(clientType, scode, Cache);
  }

  public bool FormulaInScope
  {
    get { return _formulaInScope; }
    set { _formulaInScope = value; }
  }
  public string ReadDurationFormulaById(int clientType, int typeId)
  {
    if (clientType == -1)
      throw new InvalidOperationException();

    return ReadDurationFormulaFromDb(clientType, typeId, Cache);
  }

  public int ReadTypeIdByDataMachineId(UInt64 Data_Machine_Id, UInt32 Sequence_Number)
  {
    return ReadTypeIdFromMachineId(Data_Machine_Id, Sequence_Number, Cache);
  }

  public IEnumerable<UdfDefinitionRecord> Read(int clientType, int[] sharedTypeIds)
  {
    if (clientType == -1)
      throw new InvalidOperationException();

    return ReadAllRecords(clientType, Cache);
  }

  /// <summary>
  /// Unlike ReadItemsByPhraseUncached, it searches across all types, leaves out rows whose Private
  /// value has bit 0x20 set, and does not check for clientType -1.
  /// </summary>
  public IEnumerable<UdfDefinitionRecord> ReadByPhrase(int clientType, string phrase)
  {
    List<UdfDefinitionRecord> records = new List<UdfDefinitionRecord>();
    using (SqlCommand cmd = Connection.CreateCommand())
    {
      cmd.CommandText = sqlEavdefDefinitionPlus;
      cmd.CommandText += string.Format(@" from EavDef eavdef with(nolock)
 where (({0}) and (contains(tag, {1}) or contains(UDF_Def_Name, {1}))) and not (Private&0x20 =0x20) and Inactive is NULL order by UDF_Table_DefNo,UDF_Def_Code"
 , BuildTypeIdFilter(cmd, clientType), SqlClauseBuilder.AddParameter(cmd, SqlDbType.NVarChar, phrase, null));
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
  #endregion
}
