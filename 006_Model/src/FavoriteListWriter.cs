/*
 * Writes favorite lists through the data layer and reads single lists by key. Create and Update
 * both validate the object, write its values into a data record, save it, then copy the saved
 * record back so read-only fields are current, and only afterwards, when the object has entity
 * keys, sync the list's entries under the object's key. Update chooses to append, remove or
 * replace entries from two flags. Each exception from a data-layer call is rethrown as
 * DataLayerException carrying the operation's error code and the object's schema.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;

using Valraria.Model;
using Valraria.Model.Query;
using Valraria.Model.Access;
using Valraria.Model.Security;

class FavoriteListWriter : FavoriteListMapper, IFavoriteListAccess 
{
  public FavoriteListWriter(AccessContext c, Action<IFavoriteListAccess> d)
    : base (c) 
  {
    if (d != null)
      d(this);
  }

  /// <summary>
  /// Returns ObjectNotFound for a null or empty result; the object's key is parsed from the
  /// requested key, and only the first record is applied.
  /// </summary>
  public ErrorCode Read(IFavoriteListObject o, IScope scope, FavoriteListKey key)
  {
    Valraria.Data.FavoriteListList list;

    try {
      list = DataAccess.ReadList(Valraria.Data.MxSearchString.MakeKEY(key.Value));
    }
    catch (System.Exception exc) {
      throw new DataLayerException(ErrorCode.ReadFailValrariaDataLayer, o.Schema, exc);
    }

    if (list == null) return ErrorCode.ObjectNotFound;
    switch (list.Count)
    {
      case 0: return ErrorCode.ObjectNotFound;
    }
    o.Key.TryParse((key.Value));
    ApplyDataToObject(list[0], scope, o);
    return ErrorCode.Ok;
  }

  public bool Create(IFavoriteListObject o, IScope scope)
  {
    string msg = null;
    if (!o.Schema.Validate(o, ref msg)) 
      throw new ObjectValidationException(ErrorCode.CreateValidationFail, R.Model.General.ValidationFailMsg, msg);

    // The record's key comes from the Type property through GetFavoriteListFieldFromEntityKeyType;
    // a missing Type or an unmapped value leaves it empty and throws InvalidKeyException. For
    // example, Type 3 gives the Key of a new Campaign record.
    string betterKey = "";
    if (o.HasPropertyValue(FavoriteListSchema.Instance.Type.Name))      
      betterKey = GetFavoriteListFieldFromEntityKeyType(o.Property<RefIntegerField>(FavoriteListSchema.Instance.Type.Name).Value);
    if (string.IsNullOrEmpty(betterKey)) throw new InvalidKeyException(o.Schema, null);

    var favEntity = new Valraria.Data.FavoriteList(betterKey);

    ApplyObjectToData(o, scope, favEntity);

    try
    {
      DataAccess.Insert(favEntity); 
    }
    catch (System.Exception exc)
    {
      throw new DataLayerException(ErrorCode.CreateFailValrariaDataLayer, o.Schema, exc);
    }
    // The key exists only after the insert, so it is assigned here before any entries are appended
    // under it.
    o.Key.Assign(favEntity.FavoriteListId);

    // Read back read-only fields:
    ApplyDataToObject(favEntity, scope, o);
    if (o.HasProperty(FavoriteListSchema.Instance.EntityKeys.Name))
    {
      List<string> lstKeys = new List<string>();

      foreach (MxEntityKey key in o.Property<MxEntityKeyEnum2>(FavoriteListSchema.Instance.EntityKeys.Name))
      {
        lstKeys.Add(key.Value);
      }
      // Duplicate entity keys are collapsed by CreateArrayForListAppendRemove before appending.
      AppendEntitiesToFavoriteListEntity(o.Key, lstKeys, o);
    }
    return true;
  }

  public bool Update(IFavoriteListObject o, IScope scope, bool bAppendToList, bool bRemoveFromList)
  {
    string msg = null;
    if (!o.Schema.Validate(o, ref msg)) 
      throw new ObjectValidationException(ErrorCode.UpdateValidationFail, R.Model.General.ValidationFailMsg, msg, o.Key);
    // Appending and removing at once is rejected; with neither flag set the entries are replaced.
    if (bAppendToList && bRemoveFromList)
      throw new ObjectValidationException(ErrorCode.UpdateValidationFail, o.Schema, msg, o.Key);

    Valraria.Data.FavoriteListList lstFav;
    try
    {
      lstFav = DataAccess.ReadList(Valraria.Data.MxSearchString.MakeKEY(o.Key.Value));
    }
    catch (System.Exception exc)
    {
      throw new DataLayerException(ErrorCode.UpdateFailValrariaDataLayer, o.Schema, exc);
    }
    if (lstFav == null || lstFav.Count == 0)
      throw new ObjectNotFoundException(o.Schema, o.Key);

    // The stored record is loaded and the object's values are applied onto it before saving.
    Valraria.Data.FavoriteList favEntity = lstFav[0];

    ApplyObjectToData(o, scope, favEntity);
    try
    {
      DataAccess.Update(favEntity);
    }
    catch (System.Exception exc)
    {
      throw new DataLayerException(ErrorCode.UpdateFailValrariaDataLayer, o.Schema, exc);
    }
    // Read back read-only fields:
    ApplyDataToObject(favEntity, scope, o);
    
    // Entries are synced only when the object has the EntityKeys property; otherwise the list's
    // entries are left as they are.
    if (o.HasProperty(FavoriteListSchema.Instance.EntityKeys.Name))
    {
      List<string> lstKeys = new List<string>();

      foreach (MxEntityKey key in o.Property<MxEntityKeyEnum2>(FavoriteListSchema.Instance.EntityKeys.Name))
      {
        lstKeys.Add(key.Value);
      }
      if (bAppendToList)
        AppendEntitiesToFavoriteListEntity(o.Key, lstKeys, o);
      else if (bRemoveFromList)
        RemoveEntitiesFromFavoriteListEntity(o.Key, lstKeys, o);
      else
        ReplaceEntitiesInFavoriteListEntity(o.Key, lstKeys, o);
    }
    
    return true;
  }

  private void AppendEntitiesToFavoriteListEntity(FavoriteListKey key, List<string> lstKeys, IFavoriteListObject o)
  {
    try
    {
      ArrayList arParams = CreateArrayForListAppendRemove(lstKeys);
      DataAccess.AddEntriesToFavoriteList(key.Value, arParams);
      
    }
    catch (System.Exception exc)
    {
      throw new DataLayerException(ErrorCode.UpdateFailValrariaDataLayer, o.Schema, exc);
    }
  }

  private void RemoveEntitiesFromFavoriteListEntity(FavoriteListKey key, List<string> lstKeys, IFavoriteListObject o)
  {
    try
    {
      ArrayList arParams = CreateArrayForListAppendRemove(lstKeys);
      DataAccess.RemoveEntriesFromFavoriteList(key.Value, arParams);
    }
    catch (System.Exception exc)
    {
      throw new DataLayerException(ErrorCode.UpdateFailValrariaDataLayer, o.Schema, exc);
    }
  }

  private void ReplaceEntitiesInFavoriteListEntity(FavoriteListKey key, List<string> lstKeys, IFavoriteListObject o)
  {
    try
    {
      // Clearing all entries before adding makes the list's final entries exactly the given keys,
      // without duplicates.
      DataAccess.RemoveAllEntriesFromFavoriteList(key.Value);
      ArrayList arParams = CreateArrayForListAppendRemove(lstKeys);
      DataAccess.AddEntriesToFavoriteList(key.Value, arParams);
    }
    catch (System.Exception exc)
    {
      throw new DataLayerException(ErrorCode.UpdateFailValrariaDataLayer, o.Schema, exc);
    }
  }

  public void Delete(IFavoriteListObject o)
  {
    try
    {
      // Deletes by key alone; the schema is used only for the error report.
      DataAccess.Delete (o.Key.Value); 
    }
    catch (System.Exception exc)
    {
      throw new DataLayerException(ErrorCode.DeleteFailValrariaDataLayer, o.Schema, exc);
    }
  }

  /// <summary>
  /// Collapses duplicates and converts to the ArrayList the data layer takes; for example a, b, a
  /// becomes a and b. Order follows HashSet enumeration, and an empty input gives an empty array.
  /// </summary>
  private ArrayList CreateArrayForListAppendRemove(List<string> lstValues)
  {
    HashSet<string> uniqueKeys = new HashSet<string>();
    foreach (string key in lstValues)
    {
      if (uniqueKeys.Contains(key)==false)
        uniqueKeys.Add(key);
    }

    ArrayList arParams = new ArrayList();
    foreach (string strKey in uniqueKeys)
    {
      arParams.Add(strKey);
    }

    return arParams;
  }

  /// <summary>
  /// Maps type values 1, 2, 3 and 5 to the Key of a fresh record of the matching data class; any
  /// other value, such as 4, returns the empty string, which Create treats as an invalid key.
  /// </summary>
  private string GetFavoriteListFieldFromEntityKeyType(int nType)
  {
    string strResult = "";

    if (nType == 1) { strResult = new Valraria.Data.AbEntry().Key; }

    if (nType == 3) { strResult = new Valraria.Data.Campaign ().Key; }

    if (nType == 5) { strResult = new Valraria.Data.CSCase ().Key; }

    if (nType == 2) { strResult = new Valraria.Data.Opportunity().Key; }
    
    return strResult;
  }
  #region IDisposable
  protected override void Dispose(bool disposing)
  {
    base.Dispose (disposing);
  }
  #endregion
}
