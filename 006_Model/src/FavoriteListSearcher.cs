/*
 * Runs a favorite-list query against the data layer and exposes the matching records as model
 * objects. Read turns the optional query clause into a search string, loads the records, and
 * stores the schema and scope that GetEnumerator later uses to convert each record lazily through
 * CreateObject. LastErrorCode reports the outcome of the latest Read, and since paging is not
 * supported one Read returns the whole result.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using Valraria.Model;
using Valraria.Model.Query;
using Valraria.Model.Access;

class FavoriteListSearcher: FavoriteListMapper, IFavoriteListSearcher
{
  public FavoriteListSearcher(AccessContext c, Action<IFavoriteListSearcher> d = null)
    : base(c) 
  {
    // Set before the optional callback runs, so the callback sees this code rather than Ok.
    LastErrorCode = ErrorCode.Unknown2; 
    if (d != null) d(this);
  }

  // ISearcher<IFavoriteListObject>
  public bool Read(FavoriteListSchema sch, IScope scope, 
    Clause q, ReadOption options)
  {
    LastErrorCode = ErrorCode.Unknown;
    // A null clause yields an empty search string; otherwise the query handler converts the
    // clause.
    var c = q == null ? "" : (new FavoriteListQueryHandler(accessContext, dateTimeContext) ).Do(q);
    try
    {
      favoriteLists = DataAccess.ReadList(c, options.Top);
    }
    catch (Valraria.Data.MxMaAccessReadException)
    {
      LastErrorCode = ErrorCode.ReadAccessDenied;
      return false;
    }
    catch (Exception e)
    {
      throw new DataLayerException(ErrorCode.ReadFailValrariaDataLayer, sch, e);
    }
    // Schema and scope are stored only after a successful read, so a denied read leaves the
    // previous ones in place.
    schema = sch;
    this.scope = scope;
    LastErrorCode = ErrorCode.Ok;
    return (favoriteLists.Count > 0);
  }

  public bool IsPagingSupported()
  {
    return false; // we can't do anything intelligent
  }

  public string GetNextPageKey(ReadOption options)
  {
    return null;
  }

  // IEnumerable<IFavoriteListObject>
  public IEnumerator<IFavoriteListObject> GetEnumerator()
  {
    // Before any successful Read the list is null and the enumeration yields nothing.
    if (favoriteLists != null)
      foreach (Valraria.Data.FavoriteList tl in favoriteLists)
        yield return CreateObject (tl, schema, scope); 
  }

  #region IDisposable
  protected override void Dispose(bool disposing)
  {
    base.Dispose(disposing);
  }
  #endregion
  #region IEnumerable
  System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
  {
    return GetEnumerator();
  }
  #endregion

  protected bool TryLoadByKey (ref IFavoriteListObject o, string key, FavoriteListSchema sch, IScope scope)
  {
    var c = Valraria.Data.MxSearchString.MakeKEY(key);
    var list = DataAccess.ReadList(c, 2);
    if (list == null || list.Count < 1) return false;
    // An existing object is cleared and rekeyed from the first record; otherwise a new data-backed
    // object wraps that record.
    if (o != null) { o.Clear(); o.Key.TryParse((list[0].Key)); } else o = new DataBackedFavoriteList (sch, list[0]);
    ApplyDataToObject(list[0], scope, o);
    return true;
  }

  protected Valraria.Data.FavoriteListList favoriteLists;
  protected FavoriteListSchema schema;
  protected IScope scope;
  public ErrorCode LastErrorCode { get; protected set; }
}
