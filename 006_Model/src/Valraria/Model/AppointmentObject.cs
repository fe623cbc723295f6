/*
 * Models an appointment as a set of schema-created field values keyed by code, plus a security
 * descriptor (private flag, full and read access lists) filled in through internal setters. CopyTo
 * and MarkAccessDenied work over the field set, the latter stripping everything but identity and
 * access fields and cascading to each attached user. RecalculateDates moves the start and end
 * fields to new values and shifts every attached user's notification and reminder timestamps by
 * the same amount, so they keep their offset from the start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Valraria.Model
{
  public class AppointmentObject: MxObject, IAppointmentObject, Security.IApptSecDescriptor
  {
    public AppointmentSchema              Schema            {get; protected set;}
    public AppointmentKey                 Key               {get{return Property<AppointmentKey>("id");}}
    public override string                DisplayValue      {get{return Schema.GetDisplayValue(this);}}
    public ApptSecStatusField             SecStatus         {get{return this.Property<ApptSecStatusField>("can_read");}}

    #region construction
    internal AppointmentObject(AppointmentSchema apptSchema)
    {
      Schema = apptSchema;
    }
    
    public override MxKey GetKey()
    {
      return Key;
    }
    
    public void ResetKey(AppointmentKey key)
    {
      if(key != null)
        key.CopyTo(this.Property<AppointmentKey>("id"));
      else
        this.Property<AppointmentKey>("id").Clear();
    }
    #endregion

    #region copying
    /// <summary>
    /// Copies the fields named by scope, or by this object's own scope when scope is null; the
    /// target's schema is replaced by this one first.
    /// </summary>
    public override void CopyTo(IObject _to, IScope scope)
    {
      AppointmentObject to = _to as AppointmentObject;
      if(to == null)
        throw new MxInvalidCastException(_to, Schema.ValrariaType);
      
      to.Schema = Schema;
      
      IScope sc = scope ?? this;
      foreach(string fi in sc.GetScope())
      {
        // A field without a value is skipped unless its schema is nullable, so nullable fields
        // carry their empty state over to the target.
        if(!HasPropertyValue(fi) && !Schema[fi].Nullable) 
          continue;                 
        Property<IValue>(fi).CopyTo(to.Property<IValue>(fi));
      }
    }
    #endregion

    #region comparison
    public override bool Equals(MxObject o)
    {
      if(o == null)
        return false;
      if(!typeof(AppointmentObject).IsAssignableFrom(o.GetType()))
        return false;
      return base.Equals((MxMultiValue)o);
    }
    #endregion

    #region AccessDenied
    public void MarkAccessDenied()
    {
      // Iterates over a snapshot list because DelProperty removes entries from Properties during
      // the loop.
      foreach(KeyValuePair<string, IValue> ip in Properties.ToList()) {
        // Matching is case-insensitive; the listed identity and access fields survive, and every
        // other field is deleted through its schema code.
        switch(ip.Key.ToLower()) {
          case "id":
          case "private":
          case "full_access":
          case "read_access":
          case "update_users":
          case "attached_org":
          case "created_by":
            continue;
          default:
            DelProperty(Schema[ip.Key].Code);
            break;
        }
      }
      // Attached users are stripped too, each keeping only its id and grpid.
      if(this.HasPropertyValue("attached_org")) {
        foreach(ApptUserObject u in this.Property<ApptUserEnumField>("attached_org")) {
          u.MakeAccessDenied();
        }
      }
    }
    #endregion

    #region MultiValue
    public void AddRecord(object o)
    {
    }
    
    public override string ToString()
    {
      if(this.HasPropertyValue("id"))
        return "ID:" + this["id"].ToString() + "\n";
      if(this.HasPropertyValue("subject"))
        return "Subject:" + this["subject"].ToString() + "\n";
      if(HasValue) {
        foreach(string code in this.Properties.Keys) {
          if(Properties[code].HasValue)
            return " #" + code + ":" + this[code].ToString() + "\n";
        }
      }
      return "NO_NAME";
    }
    #endregion

    #region IScope
    protected override string ResolvePropertyCode(ref string fcode)
    {
      fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
      return FieldCode.ParseScode(ref fcode);
    }
    #endregion

    protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
    {
      if(fsch==null) {
        if((fsch = Schema[scode])==null)
          return null;
      }
      return fsch.CreateObject<IValue>();
    }
    
    #region Recalculate repeat dates and times
    /// <summary>
    /// Recalculates valid startDate and endDate dates for the recurring events and moves them
    /// in the same correlation with the specified new startDate and endDate.
    /// </summary>
    /// <param name="startDate"> new startDate</param>
    /// <param name="endDate">then new endDate</param>
    public void RecalculateDates(DateTime startDate, DateTime endDate)
    {
      // The old start is read before any change, because the timestamp offsets below are measured
      // from it.
      DateTimeField startDateField = Property<DateTimeField>("startdate");
      DateTime oldStartDate = startDateField.Value;
      // Date and time present: both are replaced; date only: only the date is set; no date but a
      // time: the state is invalid and throws.
      if(startDateField.HasDate)
      {
        if(!startDateField.HasTime)
        {
          startDateField.SetDate(startDate);
        }
        else
        {
          startDateField.SetDateTime(startDate);
        }
      }
      else
      {
        if(startDateField.HasTime)
          throw new InvalidOperationException();
        
        startDateField.SetDate(startDate);
      }
      
      DateTimeField endDateField = Property<DateTimeField>("enddate");
      // The end field follows the same rule: both parts set together, the date alone when it has
      // no time, and a time without a date throws.
      if(endDateField.HasDate && endDateField.HasTime)
      {
        endDateField.SetDateTime(endDate);
      }
      else if(!endDateField.HasTime)
      {
        endDateField.SetDate(endDate);
      }
      else
      {
        throw new InvalidOperationException();
      }
      
      // Without attached users there are no timestamps to shift.
      if(!HasProperty("attached_org"))
        return;            
      
      // For a date-only start, both the new and the old start are relabelled as Local and passed
      // through DateTimeSchema.ConvertToUtc before offsets are taken.
      if(startDateField.HasDate && !startDateField.HasTime)
      {
        startDate = new DateTime(startDate.Ticks, DateTimeKind.Local);
        DateTimeSchema.ConvertToUtc(ref startDate);
        oldStartDate = new DateTime(oldStartDate.Ticks, DateTimeKind.Local);
        DateTimeSchema.ConvertToUtc(ref oldStartDate);
      }
      
      foreach(ApptUserObject user in this.Property<ApptUserEnumField>("attached_org"))
      {
        if(user.HasPropertyValue("notif_lst"))
        {
          AlarmField notificationList = user.Property<AlarmField>("notif_lst");
          if(notificationList.HasPropertyValue("timestamp"))
          {
            DateTimeField timestamp = notificationList.Property<DateTimeField>("timestamp");
            // Keeps the offset from the start: with old start 10:00 and timestamp 09:45 the
            // difference is 15 minutes, so a new start of 14:00 yields 13:45.
            TimeSpan difference = oldStartDate - timestamp.Value;
            timestamp.SetDateTime(startDate - difference);
          }
          
          // send_timestamp and the reminder timestamp below are shifted the same way.
          if(notificationList.HasPropertyValue("send_timestamp"))
          {
            DateTimeField timestamp = notificationList.Property<DateTimeField>("send_timestamp");
            TimeSpan difference = oldStartDate - timestamp.Value;
            timestamp.SetDateTime(startDate - difference);
          }
        }          

        if(user.HasPropertyValue("remind_lst"))
        {
          ReminderField reminderList = user.Property<ReminderField>("remind_lst");
          if(reminderList.HasPropertyValue("timestamp"))
          {
            DateTimeField timestamp = reminderList.Property<DateTimeField>("timestamp");
            TimeSpan difference = oldStartDate - timestamp.Value;
            timestamp.SetDateTime(startDate - difference);
          }
        }
          
      }            
    }
    #endregion

    #region IApptSecDescriptor
    /// <summary>
    /// These three getters return stored state set only through the internal setters below;
    /// FullAccess and ReadAccess are null until first set.
    /// </summary>
    public bool Private
    {
      get { return priv; }
    }

    public IEnumerable<string> FullAccess
    {
      get { return fullAccess; }
    }

    public IEnumerable<string> ReadAccess
    {
      get { return readAccess; }
    }

    internal void SetPrivate(bool value)
    {
      priv = value;
    }

    /// <summary>
    /// Replaces rather than appends: the list is cleared on each call, so it holds at most one uid,
    /// and none for a null or empty uid.
    /// </summary>
    internal void AddFullAccess(string uid)
    {
      if(fullAccess == null)
        fullAccess = new List<string>();
      else
        fullAccess.Clear();
      if(!string.IsNullOrEmpty(uid))
        fullAccess.Add(uid);
    }

    /// <summary>
    /// Replaces the whole read-access list with uids, reusing the existing list when there is one.
    /// </summary>
    internal void SetReadAccess(IEnumerable<string> uids)
    {
      if(readAccess != null)
        readAccess.Clear();
      else
        readAccess = new List<string>();
      readAccess.AddRange(uids);
    }
    #endregion

    protected   bool                            priv;
    protected   List<string>                    fullAccess;
    protected   List<string>                    readAccess;
  }
}
