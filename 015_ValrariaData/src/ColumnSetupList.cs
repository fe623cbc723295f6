using System;
using System.Collections;

namespace Valraria.Data {
  /// <summary> 
  ///    Class for handling a ColumnSetup collection
  /// </summary>
  [Serializable]
  public class ColumnSetupList : CollectionBase, IDisposable {

    /// <summary>
    ///     Constructor to the ColumnSetupList class with no entries
    /// </summary>
    public ColumnSetupList() {
    }

    /// <summary>
    /// Appends without checking for an existing item with the same key, so duplicates are allowed
    /// and key lookups return the first match.
    /// </summary>
    public int Add(ColumnSetup pColumnSetup) {
      // Add the ColumnSetup object to the Collection class 
      return List.Add(pColumnSetup);
    }


    /// <summary>
    /// Index must be in 0..Count-1; anything outside throws OverflowException rather than the
    /// ArgumentOutOfRangeException RemoveAt would raise.
    /// </summary>
    public void Remove(int iIndex) {
      // Check to see if there is a ColumnSetup at the supplied iIndex. 
      if ((iIndex > Count - 1) || (iIndex < 0)) {
        // If no ColumnSetup exists, an exception is thrown. 
        throw (new OverflowException(ar.coe(22930)));
      } else {
        // Remove the ColumnSetup from the Collection class. 
        List.RemoveAt(iIndex);
      }
    }


    public void Insert(int index, ColumnSetup value) {
      // Insert the ColumnSetup 
      List.Insert(index, value);
    }


    public void SetItem(int index, ColumnSetup value) {
      // Replace the pValue ColumnSetup 
      List[index] = value;
    }


    public ColumnSetup GetItem(string sKey) {
      // Get a specific ColumnSetup 
      for (int index = 0; index < List.Count; index ++) {
        ColumnSetup ptemp = List[index] as ColumnSetup;

        // Compares the full key string, including the object type part, so a key made by
        // ConvertToKey with type -1 does not match a loaded setup.
        if (0 == ptemp.m_key.ToString().CompareTo(sKey)) {
          return ptemp;
        }

      }  // for

      // Lookup never returns null; a missing key always throws.
      throw new MxFindObjectException (sKey);
    }

    public ColumnSetup this[string sKey] {
      get {
        // Return the ColumnSetup with the given key 
        for (int index = 0; index < List.Count; index ++) {
          ColumnSetup ptemp = List[index] as ColumnSetup;

          if (0 == ptemp.m_key.ToString().CompareTo(sKey)) {
            return ptemp;
          }
        }                      // for

        throw new MxFindObjectException(sKey);
      }
    }


    public ColumnSetup this[int index] {
      get {
        // The appropriate item is retrieved from the Collection class 
        // and returned. 
        return List[index] as ColumnSetup;
      }

      set {
        // Replace the ColumnSetup at the given index 
        List[index] = value;
      }
    }

    protected virtual void Dispose (bool disposing) {
    }

    /// <summary>
    /// The protected Dispose does nothing, so the contained setups are not disposed.
    /// </summary>
    public void Dispose() {
      Dispose (true);
      GC.SuppressFinalize(this);
    }

  }  // ColumnSetupList
}  // namespace Valraria.Data
