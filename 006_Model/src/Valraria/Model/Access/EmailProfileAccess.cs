/*
 * Reads, creates, updates and deletes one email profile row at a time through the table handle
 * that the access context returns for "Email", keyed by the key's Id as Email_Address and its
 * Number as Email_Type. Each write follows the same order: build the key, run schema validation,
 * fill the table, check dates, write, copy the stored row back into the object. After a successful
 * write, the Account component's last-modify fields are refreshed for the email address unless the
 * caller passes IgnoreAbEntryUpdate. Missing rows raise ObjectNotFoundException, and any failure
 * of the table write is wrapped in DataLayerException.
 */
using System;

using Valraria.Model;

using BridaTix;
using Valraria.Model.Query;
using Valraria.Model.Access;
using Valraria.Model.Collections;

namespace Valraria.Model.Access
{
  internal class EmailProfileAccess : EmailProfileMapper, IEmailProfileAccess
  {
    protected MaAccessAccessManager AccessManager;

    protected virtual IEmailProfileTbl EmailProfileTbl   {
      get { return accessContext.MaAccess.Get<IEmailProfileTbl>("Email"); }
    }

    /// <summary>
    /// The optional callback runs after the base constructor has set up the context, so it can
    /// configure the finished instance.
    /// </summary>
    public EmailProfileAccess(AccessContext c, Action<IEmailProfileAccess> d = null) : base(c)
    {
      if(d != null)
      {
        d(this);
      }
    }

    public IEmailProfileObject ReadById(EmailProfileSchema schema, IScope scope, EmailProfileKey key)
    {
      IEmailProfileTbl tc, tp = EmailProfileTbl;

      // The do/while(false) runs its body once; the row is either found and the loop breaks, or
      // the method throws.
      do
      {
        tc = tp;

        tc.Clear();

        tc.Email_Address = key.Id;

        tc.Email_Type = key.Number;

        // Select(0) looks up the row matching the two key fields that were just set, so Clear must
        // come first to drop values left from earlier use.
        if(!tc.Select(0))
        {
          throw new ObjectNotFoundException(schema, key);
        }
        else
        {
          break;
        }

      } while(false);

      IEmailProfileObject o = schema.CreateObject<EmailProfileObject>();

      CopyTableToObject(tc, scope, o);

      return o;
    }

    public bool Create(IEmailProfileObject o, IScope scope, bool IgnoreAbEntryUpdate)
    {
      // The key is built before validation so that the schema check sees a complete key.
      BuildEmailKey(o);

      string message = null;

      if(!o.Schema.Validate(o, ref message))
      {
        throw new ObjectValidationException(ErrorCode.CreateValidationFail, "EmailProfile", message);
      }

      IEmailProfileTbl tc = EmailProfileTbl;

      tc.Clear();

      CopyObjectToTable(o, scope, tc);

      if(!ValidateDates(o, tc, ref message))
      {
        throw new ObjectValidationException(ErrorCode.CreateValidationFail, o.Schema, message);
      }

      try
      {
        // A false result from Insert is turned into an exception carrying the table's last event
        // text, which the catch below wraps in DataLayerException with the original as its inner
        // exception.
        if(!tc.Insert())
        {
          throw new Exception(tc.GetLastEventDesc());
        }
      }
      catch(Exception exception)
      {
        throw new DataLayerException(ErrorCode.CreateFailMaAccessDataLayer, o.Schema, exception);
      }

      // Copying back gives the caller the values as they were stored, including any the table
      // filled in during the insert.
      CopyTableToObject(tc, scope, o);

      if(IgnoreAbEntryUpdate)
      {
        return true;
      }

      accessContext.MaAccess.Get<BridaTix.IAccount>("Account").UpdateLastModifyFieldsBasedOnEmail(tc.Email_Address);

      return true;
    }

    public bool Update(IEmailProfileObject o, IScope scope, bool IgnoreAbEntryUpdate)
    {
      BuildEmailKey(o);

      string message = null;

      if(!o.Schema.Validate(o, ref message))
      {
        throw new ObjectValidationException(ErrorCode.UpdateValidationFail, "EmailProfile", message, o.Key);
      }

      IEmailProfileTbl tc = EmailProfileTbl;

      tc.Clear();

      tc.Email_Address = o.Key.Id;

      tc.Email_Type = o.Key.Number;

      if(!tc.Select(0))
      {
        throw new ObjectNotFoundException(o.Schema, o.Key);
      }

      // A fresh object is loaded from the stored row, and CopyTo is called on o with that object
      // as its target, so the row written back starts from the stored values combined with o.
      EmailProfileObject obj = o.Schema.CreateObject<EmailProfileObject>();

      CopyTableToObject(tc, scope, obj);

      o.CopyTo(obj, o);

      CopyObjectToTable(obj, scope, tc);

      // ValidateDates receives the caller's object o together with the table that now holds the
      // merged values.
      if(!ValidateDates(o, tc, ref message))
      {
        throw new ObjectValidationException(ErrorCode.UpdateValidationFail, o.Schema, message, o.Key);
      }

      try
      {
        if(!tc.Update())
        {
          throw new Exception(tc.GetLastEventDesc());
        }
      }
      catch(Exception exception)
      {
        throw new DataLayerException(ErrorCode.UpdateFailMaAccessDataLayer, o.Schema, exception);
      }

      CopyTableToObject(tc, scope, o);

      if(IgnoreAbEntryUpdate)
      {
        return true;
      }

      accessContext.MaAccess.Get<BridaTix.IAccount>("Account").UpdateLastModifyFieldsBasedOnEmail(tc.Email_Address);

      return true;
    }

    public void Delete(IEmailProfileObject o, bool IgnoreAbEntryUpdate)
    {
      IEmailProfileTbl tc, tp = EmailProfileTbl;

      do
      {
        tc = tp;

        tc.Clear();

        tc.Email_Address = o.Key.Id;

        tc.Email_Type = o.Key.Number;

        if(!tc.Select(0))
        {
          throw new ObjectNotFoundException(o.Schema, o.Key);
        }
        else
        {
          break;
        }

      } while(false);

      // A false result from Delete, or any exception it throws, reaches the caller as
      // DataLayerException.
      try
      {
        if(!tc.Delete())
        {
          throw new Exception(tc.GetLastEventDesc());
        }
      }
      catch(Exception exception)
      {
        throw new DataLayerException(ErrorCode.DeleteFailMaAccessDataLayer, o.Schema, exception);
      }

      if(IgnoreAbEntryUpdate)
      {
        return;
      }

      // The table still holds the address it was looked up by, so the Account update can run after
      // the row is deleted.
      accessContext.MaAccess.Get<BridaTix.IAccount>("Account").UpdateLastModifyFieldsBasedOnEmail(tc.Email_Address);
    }
  }
}
