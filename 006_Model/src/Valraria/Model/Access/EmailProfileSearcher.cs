/*
 * Runs an optional query against the email profile table and turns every matching row into a keyed
 * profile object held in an in-memory list. Read applies the clause, steps through the result rows
 * and appends each object to that list, and the searcher is then enumerated over it. The list is
 * never cleared, so repeated Read calls add to the same results. LastErrorCode is Unknown2 after
 * construction, Unknown1 while a read is running, and Ok only when Read finishes without throwing.
 * Paging is not offered.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Valraria.Model;
using Valraria.Model.Query;
using Valraria.Model.Access;

using BridaTix;

namespace Valraria.Model.Access
{
  internal class EmailProfileSearcher : EmailProfileMapper, IEmailProfileSearcher
  {
    protected List<IEmailProfileObject> EntryList;

    /// <summary>
    /// The list is created on first access, so enumerating before any Read yields nothing rather
    /// than failing.
    /// </summary>
    protected List<IEmailProfileObject> entries
    {
      get
      {
        if (EntryList == null)
        {
          EntryList = new List<IEmailProfileObject>();
        }

        return EntryList;
      }
    }

    protected virtual IEmailProfileTbl EmailProfileTbl   {
      get { return accessContext.MaAccess.Get<IEmailProfileTbl>("Email"); }
    }

    public ErrorCode LastErrorCode   {
      get;
      protected set;
    }

    public EmailProfileSearcher(AccessContext c, Action<IEmailProfileSearcher> d = null)
      : base(c)
    {

      LastErrorCode = ErrorCode.Unknown2;

      if(d != null)
      {
        d(this);
      }
    }

    public bool Read(EmailProfileSchema sch, IScope scope, Clause q, int maxRecords)
    {
      // The record limit is wrapped in a ReadOption, whose Top is what limits the select.
      return this.Read(sch, scope, q, new ReadOption(maxRecords));
    }

    public bool Read(EmailProfileSchema schema, IScope scope, Clause q, ReadOption options)
    {
      LastErrorCode = ErrorCode.Unknown1;

      IEmailProfileTbl tc, tp = EmailProfileTbl;

      do
      {
        tc = tp;

        tc.Clear();

        if(q != null)
        {
          // The query translator writes the clause's conditions into the cleared table, using the
          // date-time context from the schema field the string table names.
          new EmailProfileQuery(accessContext, ((DateTimeSchema)schema[StringTableLoader.GetString(17609)]).DateTimeContext, tc).Apply(q);
        }

        // Select positions on the first match and GetNext advances, so the loop body runs once
        // per matching row, up to options.Top rows when it is positive.
        if(tc.Select(options != null ? options.Top : 0))
        {
          do
          {
            // Each row gets its own key built from the row's address and type, so no two objects
            // share a key instance.
            EmailProfileKey key = schema[StringTableLoader.GetString(16533)].CreateObject<EmailProfileKey>();

            key.Assign(tc.Email_Address, tc.Email_Type);

            IEmailProfileObject o = schema.CreateObject<EmailProfileObject>();

            o.ResetKey(key);

            CopyTableToObject(tc, scope, o);

            entries.Add(o);

          }  while(tc.GetNext());
        }

      } while(false);

      LastErrorCode = ErrorCode.Ok;

      // The result is true when the list holds any object, including those kept from earlier Read
      // calls.
      return (entries.Count > 0);
    }

    #region IEnumerable<IEmailProfileObject>

    public bool IsPagingSupported()
    {
      return false;
    }

    public string GetNextPageKey(ReadOption options)
    {
      return null;
    }

    public IEnumerator<IEmailProfileObject> GetEnumerator()
    {
      return this.entries.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }

    #endregion IEnumerable<IEmailProfileObject>


  }
}
