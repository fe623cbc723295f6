/*
 * Gathers UDF setup folders that match a query and exposes them as folder objects. Read turns the
 * query clause into filter text, reads the setup lists of each record type the filter names, or of
 * every type when it names none, keeps only folder entries, and stores the schema and scope.
 * Enumeration then wraps each stored folder lazily and fills its scoped properties through the
 * base class mapping, so Read must run before the searcher is enumerated. All results come back in
 * one batch, with no paging.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Web;
using Valraria.Data;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;

namespace Valraria.Model
{
  internal class FolderSearcher2 : FolderSetupBase, IFolderSearcher, ISearcher< IFolderObject>, IAccess, IDisposable, IEnumerable< IFolderObject>, IEnumerable
  {
    /// <summary>
    /// Set to Unknown2 after construction, to Unknown while Read runs, and to Ok once Read
    /// finishes.
    /// </summary>
    ErrorCode lastErrorCode;

    /// <summary>
    /// Assigned only by Read, so it stays null until the first Read and enumerating before then
    /// fails.
    /// </summary>
    protected UdfSetupList UdfSetups;

    protected FolderSchema Schema;

    protected IScope Scope;

    public ErrorCode LastErrorCode
    {
      get
      {
        return lastErrorCode;
      }
      protected set
      {
        lastErrorCode = value;
      }
    }

    /// <summary>
    /// The initializer runs on the new searcher before the error code is set, so any code it sets
    /// is replaced by Unknown2.
    /// </summary>
    public FolderSearcher2(AccessContext context, Action< IFolderSearcher> initializer = null) : base(context)
    {
      if (initializer != null)
      {
        initializer(this);
      }
      LastErrorCode = ErrorCode.Unknown2;
    }

    /// <summary>
    /// Returns true only when at least one folder was collected; each call builds a new list and
    /// replaces the previous schema and scope.
    /// </summary>
    public bool Read(FolderSchema schema, IScope scope, Clause query, ReadOption option)
    {
      LastErrorCode = ErrorCode.Unknown;
      var queryBuilder = new FolderQueryBuilder(accessContext, dateTimeContext);
      string text = queryBuilder.Do(query);
      UdfSetups = new UdfSetupList();
      // When the filter text equals this string-table entry, nothing is read and the result is one
      // new folder with an empty name.
      if (string.Compare(text, StringTableLoader.GetString(48523)) == 0)
      {
        var udfSetupFolder = new UdfSetupFolder();
        var name = udfSetupFolder.Name;
        name.Value = "";
        UdfSetups.Add(udfSetupFolder);
      }
      else
      {
        // An empty ItemValues set means the query names no record type, so every block below runs;
        // otherwise a block runs only when one of its listed values is present.
        if (queryBuilder.ItemValues.Count == 0 || queryBuilder.ItemValues.Contains(StringTableLoader.GetString(16642)) || queryBuilder.ItemValues.Contains(StringTableLoader.GetString(16751)) || queryBuilder.ItemValues.Contains(StringTableLoader.GetString(16759)) || queryBuilder.ItemValues.Contains(StringTableLoader.GetString(16762)))
        {
          // The loop body runs exactly once; an exception from the read is caught, the list keeps
          // what it already had, and the remaining types are still read.
          for (;;)
          {
            try
            {
              FolderSetupBase.AddFolderSetups(Access.ReadAbEntryUdfSetupList(text, false), UdfSetups);
            }
            catch
            {
            }
            break;
          }
        }
        if (queryBuilder.ItemValues.Count == 0 || queryBuilder.ItemValues.Contains(StringTableLoader.GetString(16650)))
        {
          for (;;)
          {
            try
            {
              FolderSetupBase.AddFolderSetups(Access.ReadOpportunityUdfSetupList(text, false), UdfSetups);
            }
            catch
            {
            }
            break;
          }
        }
        if (queryBuilder.ItemValues.Count == 0 || queryBuilder.ItemValues.Contains(StringTableLoader.GetString(16670)))
        {
          for (;;)
          {
            try
            {
              FolderSetupBase.AddFolderSetups(Access.ReadCampaignUdfSetupList(text, false), UdfSetups);
            }
            catch
            {
            }
            break;
          }
        }
        if (queryBuilder.ItemValues.Count == 0 || queryBuilder.ItemValues.Contains(StringTableLoader.GetString(16679)))
        {
          for (;;)
          {
            try
            {
              FolderSetupBase.AddFolderSetups(Access.ReadCSCaseUdfSetupList(text, false), UdfSetups);
            }
            catch
            {
            }
            break;
          }
        }
        if (queryBuilder.ItemValues.Count == 0 || queryBuilder.ItemValues.Contains(StringTableLoader.GetString(26936)) || queryBuilder.ItemValues.Contains(StringTableLoader.GetString(26823)))
        {
          for (;;)
          {
            try
            {
              FolderSetupBase.AddFolderSetups(Access.ReadCustomUdfSetupList(text, false), UdfSetups);
            }
            catch
            {
            }
            break;
          }
        }
        if (queryBuilder.ItemValues.Count == 0 || queryBuilder.ItemValues.Contains(StringTableLoader.GetString(26043)))
        {
          for (;;)
          {
            try
            {
              FolderSetupBase.AddFolderSetups(Access.ReadUserUdfSetupList(text, false), UdfSetups);
            }
            catch
            {
            }
            break;
          }
        }
      }
      Schema = schema;
      Scope = scope;
      // Reached even when every read above threw, so Ok means the call completed, not that folders
      // were found.
      LastErrorCode = ErrorCode.Ok;
      return UdfSetups.Count > 0;
    }

    public bool IsPagingSupported()
    {
      return false;
    }

    public string GetNextPageKey(ReadOption options)
    {
      return null;
    }

    public IEnumerator< IFolderObject> GetEnumerator()
    {
      // Deferred: each object is built and filled only as the caller advances, using the Schema
      // and Scope of the latest Read.
      foreach (UdfSetupFolder udfSetupFolder in UdfSetups)
      {
        var folderObject = new UdfSetupFolderObject(Schema, udfSetupFolder);
        ApplyFieldValues(udfSetupFolder, Scope, folderObject);
        yield return folderObject;
      }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }

    /// <summary>
    /// The constructor only parses the folder key into the object's Key and throws
    /// InvalidKeyException when that fails; property values are filled afterwards by the
    /// enumerator.
    /// </summary>
    internal class UdfSetupFolderObject : FolderObject
    {
      public UdfSetupFolderObject(FolderSchema schema, UdfSetupFolder folder) : base(schema)
      {
        if (!Key.TryParse(folder.Key))
        {
          throw new InvalidKeyException();
        }
      }
    }
  }
}
