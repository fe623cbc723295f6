using System;
using System.Collections;

namespace Valraria.Data
{
  /// <summary>
  /// Summary description for CurrencyList.
  /// </summary>
  public class CurrencyList : CollectionBase, IDisposable
  {
    public CurrencyList()
    {
    }

    private void ReleaseResources()
    {
    }

    public int Add(Currency pCurrency)
    {
      return List.Add(pCurrency);
    }

    public void Remove(int iIndex)
    {
      // Check to see if there is a Currency at the supplied iIndex.
      if ((iIndex >= 0) && (iIndex <= this.Count - 1))
      {
        // If exists, then remove.
        this.List.RemoveAt(iIndex);
      }
      else
      {
        // An index outside 0..Count-1 raises OverflowException rather than the
        // ArgumentOutOfRangeException that List.RemoveAt would throw.
        throw new System.OverflowException(ar.coe(22930));
      }

    }

    public void Insert(int index, Currency value)
    {
      List.Insert(index, value);
    }

    public void SetItem(int index, Currency value)
    {
      List[index] = value;
    }

    public Currency GetItem(string sKey)
    {
      // Check to see if there is a object with the supplied key.
      for (int i=0,j=List.Count;i<j;i++)
      {
        // The key is matched with an ordinal-sensitive, case-sensitive string comparison; the
        // first match in list order wins when keys repeat.
        if ( 0 == ((Currency)(List[i])).m_key.ToString().CompareTo(sKey) )
        {
          return ((Currency)(List[i]));
        }
      }

      // A missing key throws instead of returning null, so callers must catch
      // MxFindObjectException to test for absence.
      throw new MxFindObjectException(sKey);

    }

    /// <summary>
    /// Same lookup as GetItem; both must be kept in step if the match rule changes.
    /// </summary>
    public Currency this[string sKey]
    {
      get
      {
        // Check to see if there is a object with the supplied key.
        for (int i=0,j=List.Count;i<j;i++)
        {
          if ( 0 == ((Currency)(List[i])).m_key.ToString().CompareTo(sKey) )
          {
            return ((Currency)(List[i]));
          }
        }
      
        throw new MxFindObjectException(sKey);

      }
    }


    public Currency this[int index]
    {
      get
      {
        // Unlike Remove, an out-of-range index here throws the collection's own exception.
        return (Currency)List[index];
      }
      set
      {
        List[index] = value;
      }
    }

    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        ReleaseResources();
      }
    }

    public void Dispose()
    {
      Dispose(true);
      // No finalizer is declared here, so suppressing finalization only matters for subclasses
      // that add one.
      System.GC.SuppressFinalize(this);
    }
  }
}
