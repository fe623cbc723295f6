/*
 * Keeps Document objects in an ordered list built on CollectionBase, reachable by position or by
 * key. Key lookups scan the list and return the first document whose m_key text compares equal,
 * and throw MxFindObjectException when none matches.
 */
using System;
using System.Collections;

using System.Collections;
using System.Runtime.InteropServices;

namespace Valraria.Data
{
  public class DocumentList : System.Collections.CollectionBase, IDisposable
  {
    public DocumentList()
    {
    }
    private void Cleanup()
    {
    }

    public int Add(Document pDocument)
    {
      return (List.Add(pDocument));
    }


    /// <summary>
    /// Out-of-range indexes throw OverflowException before RemoveAt runs; with Count 3, index 3 or
    /// -1 throws.
    /// </summary>
    public void Remove(int iIndex)
    {
      // Check to see if there is a Document at the supplied index.
      if (iIndex > Count - 1 || iIndex < 0)
      {
        throw (new System.OverflowException(ar.coe(22930)));
      }
      else
      {
        List.RemoveAt(iIndex);
      }
    }

    public void Insert(int index, Document value)
    {
      List.Insert(index, value);
    }

    public void SetItem(int index, Document value)
    {
      List[index] = value;
    }

    public Document GetItem(String sKey)
    {
      Document oDoc = null;

      // A linear scan that skips entries that are not Document, so the earliest matching key wins.
      for (int i = 0; i < List.Count; i++)
      {
        if ((oDoc = List[i] as Document) != null)
        {
          if (oDoc.m_key.ToString().CompareTo(sKey) == 0)
          {
            return oDoc;
          }
        }
      }
      // A missing key throws rather than returning null.
      throw (new MxFindObjectException(sKey));

    }
    /// <summary>
    /// Uses the same key search and failure rule as GetItem.
    /// </summary>
    public Document this[string sKey]
    {
      get
      {
        Document oDoc = null;

        for (int i = 0; i < List.Count; i++)
        {
          if ((oDoc = List[i] as Document) != null)
          {
            if (oDoc.m_key.ToString().CompareTo(sKey) == 0)
            {
              return oDoc;
            }
          }
        }
        throw (new MxFindObjectException(sKey));

      }
    }

    public Document this[int index]
    {
      get
      {
        // The as-cast yields null for a slot that holds a non-Document.
        return List[index] as Document;
      }

      set
      {
        List[index] = value;
      }
    }

    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      // Cleanup runs only on explicit disposal, not when disposing is false.
      if (disposing)
      {
        Cleanup();
      }
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

  }
}
