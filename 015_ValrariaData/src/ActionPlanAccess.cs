/*
 * Reads, writes, schedules and reschedules action plans and their template actions through COM
 * table and view objects that the constructor creates once from a host and that every method then
 * shares. Because the objects are shared, most methods first Clear the one they filter. Nested
 * helpers such as UpdateLastModifyDate act on whatever row the shared table is on at that moment.
 * A template plan is one row in the plan-template table plus one action-template row for each
 * attendee, location, resource or task, all with plan number 0. A scheduled plan is a row in the
 * action-plan table whose appointments and tasks go through AppointmentAccess and TaskAccess. The
 * dependency methods collect a plan's activities that start at or after a given one and shift
 * their start by a number of days. Dispose clears two of the objects and releases all seven.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Runtime.InteropServices;

using Dart.PowerTCP.Mail;

using BridaTix;
using MaConfigLib;
using WebPCrypLib;
using Valraria.SharedUtilities;
using System.Linq;

namespace Valraria.Data
{
  /// <summary>
  /// This interface is used to read, insert, update, and delete action plans
  /// and tasks from a Valraria database.
  /// </summary>
  public partial class ActionPlanAccess : MxAbAccess
  {
    //object members
    BridaTix.IActionPlanTbl m_pActionPlanTbl;
    /// <summary>
    /// Table of template plans. Template plans are inserted here with plan number 0, and
    /// ReadTemplateList reads them with plan number 0.
    /// </summary>
    BridaTix.IActionPlanTemplateTbl m_pActionPlanTemplateTbl;
    /// <summary>
    /// Table of template action rows. There is one row per user, location or resource of a template
    /// appointment and one per template task, and rows of one action share Plan_Id and Plan_Number.
    /// </summary>
    BridaTix.IActionTemplateTbl m_pActionTemplateTbl;
    /// <summary>
    /// Hotlist view. GetTotalActivitiesCount uses it only to test whether a plan has any rows owned
    /// by visible users.
    /// </summary>
    BridaTix.IHotList m_pHotList;
    /// <summary>
    /// Appointments view. It is used both to mint new plan ids in CreatePlanId and to test whether
    /// a plan has calendar activity in GetTotalActivitiesCount.
    /// </summary>
    BridaTix.IAppointments m_pAppointments;
    /// <summary>
    /// UDF values table. When an action row is deleted, its rows keyed by plan id and plan number
    /// are deleted too.
    /// </summary>
    BridaTix.IUDFValuesTbl m_pUDFValuesTbl;
    /// <summary>
    /// Notes table. It is cleaned up the same way as the UDF values table when an action row is
    /// deleted.
    /// </summary>
    BridaTix.INotes m_pNotesTbl;
    /// <summary>
    /// Handed to OptionAccess in MakeActionPlanList; SetSortedUserList sets it, and null is the
    /// starting value.
    /// </summary>
    internal ArrayList m_pSortedUserList = null;
    // Owner id of the template rows that hold a free-text location (Owner_Type tAuto); the text
    // itself is in Activity.
    const string m_pfOtherActionsKey = "";
    /// <summary>
    /// Copied into OptionAccess in MakeActionPlanList before that object works out which users'
    /// hotlists and calendars are visible.
    /// </summary>
    internal User m_pLoggedInUser = null;
    #region Publicly supported methods
    /// <summary>
    /// Constructor.  It is important to call the Dispose() method
    /// to clean up the resources acquired.
    /// </summary>
    /// <param name="pMaHost"> A BridaTix.MaAccess object.</param>
    /// <param name="sLoginString"> </param>
     public ActionPlanAccess(
                    BridaTix.IMaHost pMaHost,
                    String sLoginString)
    {
      // Stays false until every COM object has been created. If a CreateObject call throws, the
      // finally block disposes only the base, because the override's DisposeObjectMembers would
      // call Clear on members that may still be null.
      bool bSucceeded = false;
      try
	    {
        //create objects
        InitAbFields(ref pMaHost, sLoginString);
        // Each object comes from the host for the same login string and is cast with as to the
        // interface the rest of the class calls.
        m_pActionPlanTbl = pMaHost.CreateObject(MaOmDirectAccessClsid.omActionPlanTbl, sLoginString) as IActionPlanTbl;
        m_pActionPlanTemplateTbl = pMaHost.CreateObject(MaOmDirectAccessClsid.omActionPlanTemplateTbl, sLoginString) as IActionPlanTemplateTbl;
        m_pActionTemplateTbl = pMaHost.CreateObject(MaOmDirectAccessClsid.omActionTemplateTbl, sLoginString) as IActionTemplateTbl;
        m_pHotList = pMaHost.CreateObject(MaOmViewClsid.omHotList, sLoginString) as IHotList;
        m_pAppointments = pMaHost.CreateObject(MaOmViewClsid.omAppointments, sLoginString) as IAppointments;
        // These two calls read the base fields m_pMaHost and m_sLoginString instead of the
        // parameters. They rely on those fields holding values by now, so they must stay after
        // InitAbFields.
        m_pUDFValuesTbl = m_pMaHost.CreateObject(MaOmDirectAccessClsid.omUDFValuesTbl, m_sLoginString) as IUDFValuesTbl;
        m_pNotesTbl = m_pMaHost.CreateObject(MaOmDirectAccessClsid.omNotesTbl, m_sLoginString) as INotes;
        
        // Set only after the last CreateObject returns, so a throw in any earlier line leaves it
        // false for the finally block.
        bSucceeded = true;
      }
      finally
      {
        // On success the objects stay alive until the caller disposes this instance.
        if (!bSucceeded) base.Dispose (true);
      }
    }
    
    /// <summary>
    /// Returns an array of action plans in the specified entry.
    /// </summary>
    /// <param name="EntryKey"> Ab, Client or Opportunity key(the Campaign
    /// Access key encompasses client key).</param>
    /// <param name="FromDate"> Start Date String for filter range, set to ""
    /// when no range is desired.</param>
    /// <param name="UntilDate"> End Date String for filter range, set to ""
    /// when no range is desired.</param>
    /// <param name="AbModule"> whether to include action plans in ABs.</param>
    /// <param name="CsModule"> whether to include action plans in Cs.</param>
    /// <param name="OppModule"> whether to include action plans in Opps.</param>
    /// <param name="CampaignModule"> whether to include action plans in campaigns.</param>
    /// <param name="Users"> A hash table that contains a list of user keys to
    /// filter upon.</param>
    public ActionPlanList ReadList( String EntryKey,
                              String FromDate,
                              String UntilDate,
                              bool AbModule,
                              bool CsModule,
                              bool OppModule,
                              bool CampaignModule,
                              Hashtable Users)
    {
      //no module selected
      if (!AbModule && !CsModule && !OppModule && !CampaignModule)
      {
        // With no module selected, an empty list is returned before the key is parsed or any table
        // is touched.
        return new ActionPlanList();
      }

      // Parsing the entry key decides which column filters the plan table, as the branches below
      // show.
      MxKey key = new MxKey(EntryKey);
      
      //clear key
      m_pActionPlanTbl.Clear();
      
      //ensure appropriate key type
      if (!key.IsForObject(MaKeyKind.ab) &&
        !key.IsForObject(MaKeyKind.client) &&
        !key.IsForObject(MaKeyKind.opp) &&
        !key.IsForObject(MaKeyKind.campaign) &&
        !key.IsForObject(MaKeyKind.campaignMaster) &&
        !key.IsForObject(MaKeyKind.activityPlanMaster) &&
        !key.IsForObject(MaKeyKind.activityPlanCs) &&
        !key.IsForObject(MaKeyKind.activityPlan))
      {
        // Only the eight key kinds tested above are accepted. Any other kind throws before a
        // filter is set, but after the table was cleared.
        throw new MxKeyTypeException(ActionPlanRes.sActionPlanKey);
      }

      // Ab, client, opp and campaign keys filter on the client id in Value1. They also filter on
      // the contact number in Value2, unless Value2 is the encoded null field.
      if (key.IsForObject(MaKeyKind.ab) ||
        key.IsForObject(MaKeyKind.client) ||
        key.IsForObject(MaKeyKind.opp) ||
        key.IsForObject(MaKeyKind.campaign))
      {
        // Value1 of the entry key becomes the Client_Id filter.
        string s = key.Value1;
        m_pActionPlanTbl.Client_Id = s;

        // Value2 carries the contact number as text, or the encoded null-field marker when the key
        // names no contact.
        string sContactNumber = key.Value2;
        // When Value2 is the encoded null field, no Contact_Number filter is set, so all contacts
        // of the client match. Otherwise it must parse as an int, or int.Parse throws
        // FormatException.
        if (!sContactNumber.Equals(UdfFkeyTypeConverter.sNullFieldEncodedRep))
        {
          // Value2 is known here not to be the null marker, so it is parsed as the contact number
          // and set as a filter.
          m_pActionPlanTbl.Contact_Number = int.Parse(sContactNumber);
        }
      }
      else if (key.IsForObject(MaKeyKind.campaignMaster) ||
        key.IsForObject(MaKeyKind.activityPlanMaster) ||
        key.IsForObject(MaKeyKind.activityPlanCs))
      {
        // Campaign master and activity plan master or Cs keys filter only on Master_Id, taken from
        // Value1.
        string s = key.Value1;
        // Value1 is the only part of these key kinds used as a filter.
        m_pActionPlanTbl.Master_Id = s;
      }
      else if (key.IsForObject(MaKeyKind.activityPlan))
      {
        // An activity plan key names one plan: Value1 is the plan id and Value2 is its number,
        // which must parse as an int.
        string sPlanId    = key.Value1;
        // int.Parse throws FormatException if Value2 is not numeric, so this key kind must carry a
        // plan number.
        int    iPlanNumber = int.Parse(key.Value2);

        // Setting both id and number on the table narrows the read to that single plan.
        m_pActionPlanTbl.Plan_Id = sPlanId;
        // The number must be set with the id for the filter to name one plan, not every plan with
        // that id.
        m_pActionPlanTbl.Plan_Number = iPlanNumber;
      }

      //apply date range
      if ((0<FromDate.Length) && (0<UntilDate.Length))
      {
        //start & end date
        object objFromDate = MxDateTime.Parse(FromDate);
        // The Start_Date range is applied only when both strings are non-empty. Passing just one
        // date leaves the range off rather than making it open-ended.
        object objUntilDate = MxDateTime.Parse(UntilDate);
        // The range filter covers the Start_Date column between the two parsed values.
        m_pActionPlanTbl.SetRange("Start_Date",objFromDate,objUntilDate);
      }
      
      //filter entity type
      m_pActionPlanTbl.SubFilterStart(false,false);
      // Each selected module assigns its entity type between SubFilterStart and SubFilterEnd. The
      // module flags are read in the order Ab, Cs, Opp, Campaign.
      if (AbModule)
      {
        if (CsModule && OppModule && CampaignModule)
        {
          // Reached only when every module is selected.
          m_pActionPlanTbl.Entity_Type = (int) ActionPlanSys.eType.typeAbClientLinked;
        }
        // Every Ab selection reaches this line, whether or not the branch above ran.
        m_pActionPlanTbl.Entity_Type = (int) ActionPlanSys.eType.typeAbClientUnlinked;
      }
      // Cs adds the client entity type inside the same sub-filter.
      if (CsModule)
      {
        // Assigns the client entity type within the open sub-filter.
        m_pActionPlanTbl.Entity_Type = (int) ActionPlanSys.eType.typeClient;
      }
      // Opp adds the opportunity entity type inside the same sub-filter.
      if (OppModule)
      {
        // Assigns the opportunity entity type within the open sub-filter.
        m_pActionPlanTbl.Entity_Type = (int) ActionPlanSys.eType.typeOpp;
      }
      // Campaign adds the campaign entity type inside the same sub-filter.
      if (CampaignModule)
      {
        // Assigns the campaign entity type within the open sub-filter.
        m_pActionPlanTbl.Entity_Type = (int) ActionPlanSys.eType.typeCampaign;
      }
      // Closes the entity-type sub-filter before the optional user filter opens its own.
      m_pActionPlanTbl.SubFilterEnd();
      
      // A null table means no user filter. An empty table is different: it returns an empty list
      // at once.
      if (Users != null)
      {
        // An empty table means no user may match, so the read is skipped rather than left
        // unfiltered.
        if (Users.Keys.Count == 0)
        {
          // Returned before any select runs on the filters already set on the table.
          return new ActionPlanList();
        }
        // The user filter gets its own sub-filter, separate from the entity-type one.
        m_pActionPlanTbl.SubFilterStart(false,false);
        // Only the keys of the hashtable are read; its values are ignored. Each key is parsed and
        // its Value assigned to Creator_Id inside the sub-filter.
        foreach(string userKey in Users.Keys)
        {
          // Each hashtable key must be a string that MxKey can parse.
          MxKey mxUserKey = new MxKey(userKey);
          // The key's Value is cast to string and set as the creator filter.
          m_pActionPlanTbl.Creator_Id = (string) mxUserKey.Value;
       }
       // Closes the user sub-filter; the table now carries every filter for the select.
       m_pActionPlanTbl.SubFilterEnd();
      }
      
      // MakeActionPlanList runs the select with the filters built above still set on
      // m_pActionPlanTbl, so nothing may clear that table in between.
      return MakeActionPlanList();
    }
    
    /// <summary>
    /// Returns an array of action plans in the specified entry.
    /// </summary>
    /// <param name="EntryKey"> Ab, Client or Opportunity key(the Campaign
    /// Access key encompasses client key).</param>
    /// <param name="FromDate"> Start Date String for filter range, set to ""
    /// when no range is desired.</param>
    /// <param name="UntilDate"> End Date String for filter range, set to ""
    /// when no range is desired.</param>
    /// <param name="AbModule"> whether to include action plans in ABs.</param>
    /// <param name="CsModule"> whether to include action plans in Cs.</param>
    /// <param name="OppModule"> whether to include action plans in Opps.</param>
    /// <param name="Users"> A hash table that contains a list of user keys to
    /// filter upon.</param>
    public ActionPlanList ReadList( String EntryKey,
                              String FromDate,
                              String UntilDate,
                              bool AbModule,
                              bool CsModule,
                              bool OppModule,
                              Hashtable Users)
    {
      // Forwards to the full overload with campaigns always included.
      return ReadList(
              EntryKey,FromDate,UntilDate,AbModule,CsModule,OppModule,true,Users);
    }
    
    /// <summary>
    /// Returns a list of all plans in the entry.
    /// </summary>
    /// <param name="EntryKey"> Ab, Client or Opportunity key.</param>
    public ActionPlanList ReadList(string EntryKey)
    {
      // Reads with no date range, all four modules and no user filter.
      return ReadList(EntryKey,"","",true,true,true,true,null);
    }

    /// <summary>
    /// Read the specified action plan in database.
    /// </summary>
    /// <param name="PlanKey"> action plan key.</param>
    /// <returns>an ActionPlanList.</returns>
    public ActionPlanList ReadTemplateList(string PlanKey)
    {
      // Rows that fail to unpack are left out, so the list can be shorter than the number of
      // selected rows.
      ActionPlanList pReturn = new ActionPlanList();
      
      //clear key
      m_pActionPlanTemplateTbl.Clear();
      
      //set key (ALWAYS set SQL version directly for optimized performance)
      if (0 < PlanKey.Length)
      {
        // An empty PlanKey skips this block, so after Clear the select is not narrowed to one
        // plan.
        MxKey mxKey = new MxKey(PlanKey);
        // Both template plan keys and scheduled activity plan keys are accepted. Only Value1, the
        // plan id, is used.
        if (!mxKey.IsForObject(MaKeyKind.activityPlanTemplate))
        {
          if (!mxKey.IsForObject(MaKeyKind.activityPlan))
          {
            // Any other key kind throws before the select runs.
            throw new MxKeyTypeException();
          }
        }
        // The plan number is forced to 0, the number Insert gives every template plan, whatever
        // number the key carried.
        m_pActionPlanTemplateTbl.Plan_Id = ((MxKey)mxKey).Value1;
        // Filtering on number 0 keeps the read to the template row of this plan id.
        m_pActionPlanTemplateTbl.Plan_Number = 0;
      }
      
      try
      {
        // Walks the selected rows with GetNext, and EndSelect is called only when Select
        // succeeded.
        if (m_pActionPlanTemplateTbl.Select(0))
        {
          do
          {
            ActionPlan pPlan = new ActionPlan();
            
            // Only rows that unpack are added.
            if (pPlan.unpack(m_pActionPlanTemplateTbl))
            {
              pReturn.Add(pPlan);
            }
          }
          while (m_pActionPlanTemplateTbl.GetNext());
            
          // Closes the select only after the loop has read every row.
          m_pActionPlanTemplateTbl.EndSelect();
        }
        else if (2007 != m_pActionPlanTemplateTbl.GetLastEventCode())
        {
          // A failed select whose last event code is 2007 yields an empty list; any other code
          // becomes a read exception carrying the event description.
          throw new MxMaAccessReadException(m_pActionPlanTemplateTbl.GetLastEventDesc());
        }
      }
      catch (System.Runtime.InteropServices.COMException eCOM)
      {
        // COM errors are rethrown as MxMaAccessComException carrying the full exception text.
        throw new MxMaAccessComException(eCOM.ToString());
      }
      
      // Holds every template plan row that unpacked, possibly none.
      return pReturn;
    }
    
    /// <summary>
    /// Read the list of appointments from the database for specified plan.
    /// </summary>
    /// <param name="PlanKey"> plan key.</param>
    /// <param name="forSchedule"> if is called from schedule().</param>
    /// <returns>an AppointmentList.</returns>
    public AppointmentList ReadTemplateAppointmentList(string PlanKey, bool forSchedule)
    {
      // Action rows are turned into appointments: rows that share a plan number and come one after
      // another are merged into one appointment, since each user, location or resource is stored
      // as its own row.
      AppointmentList pReturn = new AppointmentList();

      //appointment ID
      Appointment         pAppointment = null;
      // The -1 start makes the first row always open a new appointment. After that, a change of
      // Plan_Number between rows starts the next one; for example rows numbered 5, 5, 7 give two
      // appointments.
      int                iAppointmentPlanNumber = -1;
      // A new AppointmentAccess is built for this call and handed to FindIActionTemplateRecord for
      // every row.
      AppointmentAccess  pAppointmentUtility = new AppointmentAccess(m_pMaHost,m_sLoginString);      
      // Holds the Text that the last user-owned row produced, so rows for locations or resources
      // can restore it.
      string sUsers = "";
      
      //clear key
      m_pActionTemplateTbl.Clear();
      
      //set key (ALWAYS set SQL version directly for optimized performance)
      if (0 < PlanKey.Length)
      {
        // The plan key is parsed to check its kind and to take the plan id and number.
        MxKey mxKey = new MxKey(PlanKey);
        // Template plan keys and activity template keys are accepted; other kinds throw.
        if (!mxKey.IsForObject(MaKeyKind.activityPlanTemplate))
        {
          if (!mxKey.IsForObject(MaKeyKind.activityTemplate))
          {
            throw new MxKeyTypeException();
          }
        }
        // The plan id comes from Value1 in either accepted key kind.
        m_pActionTemplateTbl.Plan_Id = mxKey.Value1;
        // When Value2 is the encoded null field, no number is set, so all actions under the plan
        // id are read. Otherwise only the one action with that number is read.
        if (mxKey.Value2 != UdfFkeyTypeConverter.sNullFieldEncodedRep)
        {
          // A non-null Value2 must parse as an int, or int.Parse throws FormatException.
          m_pActionTemplateTbl.Plan_Number = int.Parse(mxKey.Value2);
        }
      }
      else
      {
        // Unlike ReadTemplateList, an empty key is rejected here instead of reading without a plan
        // filter.
        throw new MxKeyTypeException(ActionPlanRes.sPlanKeyEmpty);
      }
      // Only activity rows are read; task rows are left to ReadTemplateTaskList.
      m_pActionTemplateTbl.Action_Type = (int) eActionTemplateType.tActivity;
      
      try
      {
        // Select reads the filtered rows, and the do-while below walks them with GetNext.
        if (m_pActionTemplateTbl.Select(0))
        {
          do
          {
            // True on the first row and whenever the plan number differs from the previous row's.
            bool bNewAppointment = (iAppointmentPlanNumber != m_pActionTemplateTbl.Plan_Number);
            // Remembered for the next row, so consecutive rows with this number join the same
            // appointment.
            iAppointmentPlanNumber = m_pActionTemplateTbl.Plan_Number;
            // A new plan number starts a fresh appointment; otherwise the row is merged into the
            // current one.
            if (bNewAppointment)
            {
              //new appointment
              pAppointment = new Appointment();
              
              //set from template activities
              if (pAppointment.FindIActionTemplateRecord(m_pActionTemplateTbl,pAppointmentUtility,true, false))
              {
                // forSchedule zeroes RecordId on each appointment returned, the same value
                // Schedule sets before it inserts appointments.
                if (forSchedule)
                { pAppointment.RecordId.m_iValue = 0; }
                
                // Only appointments whose first row was read successfully are added.
                pReturn.Add(pAppointment);
                
                // A user-owned first row records the Text it produced, so later rows of the same
                // action can put it back.
                if (m_pActionTemplateTbl.Owner_Type == (int) eOwnerType.tUser)
                {
                  // Saved before further rows are merged into this appointment.
                  sUsers = pAppointment.Text.m_sValue;
                }
              }
            }
            else if (pAppointment != null)
            {
              //add additional attendees
              pAppointment.FindIActionTemplateRecord(m_pActionTemplateTbl,pAppointmentUtility,true,false);
              
              // Each merged row can change the appointment's fields, so RecordId is zeroed again
              // after the merge.
              if (forSchedule)
              { pAppointment.RecordId.m_iValue = 0; }

              // Another user row replaces the saved Text with the one it produced.
              if (m_pActionTemplateTbl.Owner_Type == (int) eOwnerType.tUser)
              {
                // Keeps the saved text current as more user rows are merged.
                sUsers = pAppointment.Text.m_sValue;
              }

              // Written back after every merged row, so a location or resource row never leaves
              // its own Text on the appointment. For example, a user row giving "A" followed by a
              // location row leaves Text "A".
              pAppointment.Text.m_sValue = sUsers;
            }
          }
          while (m_pActionTemplateTbl.GetNext());
          
          // Closes the select after the last row has been merged.
          m_pActionTemplateTbl.EndSelect();
        }
        else if (2007 != m_pActionTemplateTbl.GetLastEventCode())
        {
          // As in ReadTemplateList, only a last event code other than 2007 turns a failed select
          // into an exception.
          throw new MxMaAccessReadException(m_pActionTemplateTbl.GetLastEventDesc());
        }
      }
      catch (System.Runtime.InteropServices.COMException eCOM)
      {
        // COM errors are wrapped in MxMaAccessComException with the original exception text.
        throw new MxMaAccessComException(eCOM.ToString());
      }
      
      // Contains one appointment per run of rows that share a plan number and whose first row was
      // read.
      return pReturn;
    }
    
    /// <summary>
    /// Read the list of appointments from the database for specified plan.
    /// </summary>
    /// <param name="PlanKey"> plan key.</param>
    /// <returns>an AppointmentList.</returns>
    public AppointmentList ReadTemplateAppointmentList(string PlanKey)
    {
      // Reads without clearing record ids.
      return ReadTemplateAppointmentList(PlanKey,false);
    }
    
    /// <summary>
    /// Key handling matches ReadTemplateAppointmentList, but task template keys are accepted and
    /// only task rows are read. Each task row becomes one Task, with no merging.
    /// </summary>
    public TaskList ReadTemplateTaskList(string PlanKey, bool forSchedule)
    {
      // Holds one task per row that FromActionTemplate accepts.
      TaskList pReturn = new TaskList();
      
      //clear key
      m_pActionTemplateTbl.Clear();
      
      //set key (ALWAYS set SQL version directly for optimized performance)
      if (0 < PlanKey.Length)
      {
        // The plan key is parsed to check its kind and to take the plan id and number.
        MxKey mxKey = new MxKey(PlanKey);
        // Template plan keys and task template keys are accepted; other kinds throw.
        if (!mxKey.IsForObject(MaKeyKind.activityPlanTemplate))
        {
          if (!mxKey.IsForObject(MaKeyKind.taskTemplate))
          {
            throw new MxKeyTypeException();
          }
        }
        // The plan id comes from Value1 in either accepted key kind.
        m_pActionTemplateTbl.Plan_Id = mxKey.Value1;
        // When Value2 is the encoded null field, no number is set and all tasks of the plan are
        // read.
        if (mxKey.Value2 != UdfFkeyTypeConverter.sNullFieldEncodedRep)
        {
          // A non-null Value2 must parse as an int, or int.Parse throws FormatException.
          m_pActionTemplateTbl.Plan_Number = int.Parse(mxKey.Value2);
        }
      }
      else
      {
        // An empty key is rejected before any select.
        throw new MxKeyTypeException(ActionPlanRes.sPlanKeyEmpty);
      }
      
      // Only task rows are read; activity rows are left to ReadTemplateAppointmentList.
      m_pActionTemplateTbl.Action_Type = (int) eActionTemplateType.tTask;
      
      try
      {
        // The do-while below walks every selected task row.
        if (m_pActionTemplateTbl.Select(0))
        {
          // Replaced with a new Task on every row.
          Task pTask = null;
          do
          {
            // Each row gets its own Task, so nothing carries over between rows.
            pTask = new Task();
            // Rows that FromActionTemplate rejects are left out.
            if (pTask.FromActionTemplate(m_pActionTemplateTbl))
            {
              // Clears RecordId the same way the appointment reader does when forSchedule is set.
              if (forSchedule)
              { pTask.RecordId.m_iValue = 0; }
                
              // Only tasks read successfully from their row are added.
              pReturn.Add(pTask);
            }
          }
          while (m_pActionTemplateTbl.GetNext());
          
          // Closes the select after the last task row.
          m_pActionTemplateTbl.EndSelect();
        }
        else if (2007 != m_pActionTemplateTbl.GetLastEventCode())
        {
          // As elsewhere, a failed select is an error only when the last event code is not 2007.
          throw new MxMaAccessReadException(m_pActionTemplateTbl.GetLastEventDesc());
        }
      }
      catch (System.Runtime.InteropServices.COMException eCOM)
      {
        // COM errors are wrapped in MxMaAccessComException with the original text.
        throw new MxMaAccessComException(eCOM.ToString());
      }
      
      // Contains one task per task row that could be read.
      return pReturn;
    }
    
    public TaskList ReadTemplateTaskList(string PlanKey)
    {
      // Reads without clearing record ids.
      return ReadTemplateTaskList(PlanKey,false);
    }

    /// <summary>
    /// Initialize a plan that will be attached to a client or opp.
    /// </summary>
    /// <param name="Plan"> the plan object to be initialized.</param>
    public void InitializeOneOffActionPlan(ActionPlan Plan)
    {
      // The id is minted by the appointments view through CreatePlanId. No row is written here;
      // UpdateKey rebuilds the plan's key from the new id.
      string s = CreatePlanId();
      // The new id goes onto the plan before UpdateKey rebuilds the key from it.
      Plan.PlanId.m_sValue = s;
      // Only the in-memory plan changes; the plan is stored later, through Insert or Schedule.
      Plan.UpdateKey();
    }
    #endregion
    
    #region Non-public supported (but still interfaced) methods
    /// <summary>
    /// Insert an action plan and its appointments and task into database.
    /// </summary>
    /// <param name="pActionPlan"> the action plan.</param>
    public void Insert(ActionPlan pActionPlan)
    {
      // Template plans go to the template tables with a new plan id; scheduled plans keep their id
      // and get the next free plan number.
      try
      {
        // The IsTemplate flag alone picks the tables used, which is how Schedule forces the
        // scheduled branch.
        if (pActionPlan.IsTemplate)
        {
          // The template table is cleared so no filter or value from an earlier call goes into the
          // new row.
          m_pActionPlanTemplateTbl.Clear();

          // Required by pack's ref parameter; its value is not read in this branch.
          bool bUpdateReqd = false;
          // A template always gets a fresh plan id, and its number is fixed at 0, the number
          // ReadTemplateList filters on.
          string sNewPlanId = CreatePlanId();
          pActionPlan.PlanId.m_sValue = sNewPlanId;
          // Template plans always use number 0; only scheduled plans get numbers from
          // GetMaxPlanNumber.
          pActionPlan.PlanNumber.m_iValue = 0;
          // pack is called with true here and with false in Update. A false return throws
          // MxSaveObjectPropsException without writing anything.
          if (pActionPlan.pack(m_pActionPlanTemplateTbl,true,ref bUpdateReqd))
          {
            // The plan row is inserted before its action rows.
            if (!m_pActionPlanTemplateTbl.Insert())
            {
              // A failed insert throws with the table's last event description, and no action rows
              // are written.
              throw new MxMaAccessInsertException(m_pActionPlanTemplateTbl.GetLastEventDesc());
            }
            
            // Reading the inserted row back leaves the template table on the plan row.
            // UpdateLastModifyDate, called by the inserts below, writes to that same row.
            pActionPlan.unpack(m_pActionPlanTemplateTbl);
            
            // Each appointment gets one action row per user, location and resource.
            foreach(Appointment pAppointment in pActionPlan.Appointments)
            {
              // The action rows take their plan id from pActionPlan, which now holds the new id.
              InsertTemplateAppointment(
                pActionPlan,
                pAppointment,
                false);
            }
            
            // Each task gets a single action row.
            foreach(Task pTask in pActionPlan.Tasks)
            {
              // Tasks are written after the appointments, onto the same action template table.
              InsertTemplateTask(
                pActionPlan,
                pTask);
            }
            
          }
          else
          {
            // Thrown when pack returns false, before the plan row is inserted.
            throw new MxSaveObjectPropsException();
          }
        }
        else
        {
          // A scheduled plan keeps the id it already has; only its number is assigned here.
          string sPlanId = pActionPlan.PlanId.m_sValue;
          // GetMaxPlanNumber uses m_pActionPlanTbl itself, so the Clear below has to come after
          // it. For example, existing numbers 1, 2 and 3 give 4, and no rows gives 1.
          int iPlanNumber = GetMaxPlanNumber(sPlanId);    //1 when record does not exist
          // Clearing after GetMaxPlanNumber drops the id filter and sort order that it left on the
          // table.
          m_pActionPlanTbl.Clear();
        
          // Required by pack's ref parameter; its value is not read in this branch.
          bool ba = false;  //local variable to avoid read-only properties
          // If pack returns false, nothing is inserted and MxSaveObjectPropsException is thrown.
          if (pActionPlan.pack(m_pActionPlanTbl,true,ref ba))
          {
            // Set after pack so that the computed number is the one stored, whatever pack wrote.
            m_pActionPlanTbl.Plan_Number = iPlanNumber;
            // A failed insert throws with the last event description from the table.
            if (!m_pActionPlanTbl.Insert())
            {
              // Raised when the table refuses the insert.
              throw new MxMaAccessInsertException(m_pActionPlanTbl.GetLastEventDesc());
            }
            // Reads the stored row back into the plan.
            pActionPlan.unpack(m_pActionPlanTbl);
            // Set again after unpack, and before UpdateKey, so the plan's key carries the assigned
            // number.
            pActionPlan.PlanNumber.m_iValue = iPlanNumber;
            // Rebuilds the key from the plan id and the new number.
            pActionPlan.UpdateKey();
          }
          else
          {
            // Thrown when pack returns false, before any insert.
            throw new MxSaveObjectPropsException();
          }
        }
         
      }
      catch (System.Runtime.InteropServices.COMException eCOM)
      {
        // COM errors from either branch are wrapped in MxMaAccessComException.
        throw new MxMaAccessComException(eCOM.ToString());
      }
    }

    /// <summary>
    /// Update plan and its appointments and tasks in database.
    /// </summary>
    /// <param name="pActionPlan"> the action plan.</param>
    public void Update(ActionPlan pActionPlan)
    {
      // For a template plan, the plan row is updated and its action rows are reconciled with the
      // plan's appointments and tasks. For a scheduled plan, only the plan row is updated.
      try
      {
        // The IsTemplate flag picks which table holds the plan row.
        if (pActionPlan.IsTemplate)
        {
          // Cleared before the plan's key is packed into it.
          m_pActionPlanTemplateTbl.Clear();
          // The plan row is located by its key. Select(1) leaves the template table on that row,
          // where every UpdateLastModifyDate call below writes.
          ActionPlan.PackKey(ref m_pActionPlanTemplateTbl, pActionPlan.m_key.ToString());
          // If the plan row is not found, MxFindObjectException is thrown and nothing is changed.
          if (m_pActionPlanTemplateTbl.Select(1))
          {
            // pack sets this to true only when something changed.
            bool bUpdateReqd = false;
            // If pack returns false, MxSaveObjectPropsException is thrown before any action row is
            // touched.
            if (pActionPlan.pack(m_pActionPlanTemplateTbl,false,ref bUpdateReqd))
            {
              // The row is written only when pack reports a change.
              if (bUpdateReqd)
              {
                // A failed update throws with the table's last event description.
                if (!m_pActionPlanTemplateTbl.Update())
                {
                  throw new MxMaAccessUpdateException(m_pActionPlanTemplateTbl.GetLastEventDesc());
                }
                // Reads the updated plan row back into the plan.
                pActionPlan.unpack(m_pActionPlanTemplateTbl);
              }

              // Action rows are reconciled only when both lists are present; otherwise only the
              // plan row can change.
              if ((pActionPlan.Appointments != null) && (pActionPlan.Tasks != null))
              {
                // Cleared before filtering on the plan id.
                m_pActionTemplateTbl.Clear();
                // The plan id is held here so it can be put back on the table inside the loop.
                string sPlanId = pActionPlan.PlanId.m_sValue;
                // Only the plan id is filtered, so every action row of the plan is visited.
                m_pActionTemplateTbl.Plan_Id = sPlanId;
                // The loop visits rows in Action_Order.
                m_pActionTemplateTbl.SetSortOrder("Action_Order");
                // Plan numbers of actions that still exist. The second pass inserts every
                // appointment or task whose number is missing from this table.
                Hashtable PlansThatStay  = new Hashtable();
                // The next three tables hold user, location and resource rows that still exist.
                // Each key is the plan number text followed by the owner id, so number 3 and owner
                // id "X" give "3X".
                Hashtable PlanUserThatStay = new Hashtable();
                Hashtable PlanLocationThatStay = new Hashtable();
                Hashtable PlanResourceThatStay = new Hashtable();
                
                try
                {
                  // First pass: walk every existing action row and update, delete or keep it.
                  if (m_pActionTemplateTbl.Select(0))
                  {
                    do
                    {
                      // The plan number of the current row decides which appointment or task it
                      // belongs to.
                      int iTheNumber = m_pActionTemplateTbl.Plan_Number;
                      // Set only when the match is found among the appointments.
                      Appointment pAppointmentFound = null;
                      // A number found among the appointments or tasks is kept; any other number
                      // is deleted in the else branch.
                      if (IsActionFoundInAppointments(iTheNumber,pActionPlan,ref pAppointmentFound))
                      {
                        // Schedule has added, so it must still exist
                        if (!PlansThatStay.ContainsKey(iTheNumber))
                        {
                          // Marks this action number as already present, so the second pass does
                          // not insert it again.
                          PlansThatStay.Add(iTheNumber,true);
                        }
                        
                        // Puts the plan id and number back onto the current row before it may be
                        // updated.
                        m_pActionTemplateTbl.Plan_Id = sPlanId;
                        m_pActionTemplateTbl.Plan_Number = iTheNumber;
                        // Activity rows are matched member by member against the appointment; task
                        // rows go to UpdateTemplateTask.
                        if (m_pActionTemplateTbl.Action_Type == (int) eActionTemplateType.tActivity)
                        {
                          // The key has the same shape the second pass builds for users and
                          // resources.
                          string sUsersKey = iTheNumber.ToString() + 
                            m_pActionTemplateTbl.Owner_Id;
                          // Set when the row's owner still belongs to the appointment.
                          bool bUserExists = false;
                          // The owner type decides which of the appointment's member lists the row
                          // is checked against.
                          switch ((eOwnerType)m_pActionTemplateTbl.Owner_Type)
                          {
                            // A user row stays only if a user of the appointment has a key whose
                            // Value equals the row's Owner_Id.
                            case eOwnerType.tUser:
                              foreach(AppMember userMember in pAppointmentFound.m_pUsers)
                              {
                                // Compares the key's Value, not the Id field, unlike the resource
                                // branch.
                                if (new MxKey(userMember.Key).Value == m_pActionTemplateTbl.Owner_Id)
                                {
                                  // Hashtable.Add throws ArgumentException if the same number and
                                  // owner id were already recorded.
                                  PlanUserThatStay.Add(sUsersKey,true);
                                  // Marks the row as still wanted so it is updated, not deleted.
                                  bUserExists = true;
                                  break;
                                }
                              }
                              break;
                            // A location row is checked against the appointment's locations, which
                            // hold either AppMember objects or free text.
                            case eOwnerType.tOther:
                            case eOwnerType.tAuto:
                              // An AppMember location matches by Id. Each free-text location not
                              // yet claimed is claimed under the plan number plus its text.
                              foreach(object location in pAppointmentFound.m_pLocations)
                              {
                                if (location.GetType().Equals(typeof(AppMember)))
                                {
                                  // AppMember locations whose Id differs from the row's owner are
                                  // skipped.
                                  if ((location as AppMember).Id != m_pActionTemplateTbl.Owner_Id)
                                  {
                                    continue;
                                  }
                                  // Records this location under the row's key as one that still
                                  // exists.
                                  PlanLocationThatStay.Add(sUsersKey,true);
                                  bUserExists = true;
                                  break;
                                }

                                //append the keys to keep
                                sUsersKey = iTheNumber.ToString() + location.ToString();
                                // A free-text location already claimed by an earlier row moves on
                                // to the next location.
                                if (PlanLocationThatStay.ContainsKey(sUsersKey))
                                {
                                  continue;
                                }
                                // Claims the text so that no other row, and not the second pass,
                                // takes it.
                                PlanLocationThatStay.Add(sUsersKey,true);
                                bUserExists = true;
                            
                                // The row already holds this text, so it is left as it is and the
                                // loop stops.
                                if (location.ToString() == m_pActionTemplateTbl.Activity)
                                {
                                  break;
                                }
                                // The row is rewritten to hold the claimed text and saved at once.
                                m_pActionTemplateTbl.Activity = location.ToString();
                                if (!m_pActionTemplateTbl.Update())
                                {
                                  // A failed update throws with the last event description.
                                  throw new MxMaAccessUpdateException(m_pActionTemplateTbl.GetLastEventDesc());
                                }
                              }
                              break;

                            // A resource row stays only if a resource of the appointment has the
                            // same Id.
                            case eOwnerType.tResource:
                              foreach(AppMember resourceMember in pAppointmentFound.m_pResources)
                              {
                                // Resources match on Id, the same field the second pass uses to
                                // build their keys.
                                if (resourceMember.Id == m_pActionTemplateTbl.Owner_Id)
                                {
                                  // Records the resource row as still present.
                                  PlanResourceThatStay.Add(sUsersKey,true);
                                  bUserExists = true;
                                  break;
                                }
                              }
                              break;
                          }
                          // A matched row is updated from the appointment; a row with no matching
                          // member falls through to the delete below.
                          if (bUserExists)
                          {
                            if (m_pActionTemplateTbl.Owner_Type == (int)eOwnerType.tAuto)
                            {
                              continue; //do not update auto-select owner type
                            }
                            // Required by UpdateActionTemplateRecord's ref parameter, which
                            // reports whether anything changed.
                            bool ba = false;    //local variable to avoid read-only properties
                            // The row is saved whenever UpdateActionTemplateRecord returns true.
                            // The plan's last-modify date is updated only when it reports a
                            // change.
                            if (pAppointmentFound.UpdateActionTemplateRecord(m_pActionTemplateTbl,ref ba))
                            {
                              if (ba)
                              {
                                // Writes the current time onto the plan row selected earlier.
                                UpdateLastModifyDate();
                              }
                              // A failed update throws with the last event description.
                              if (!m_pActionTemplateTbl.Update())
                              {
                                throw new MxMaAccessUpdateException(m_pActionTemplateTbl.GetLastEventDesc());
                              }
                            }
                            // Skips the delete below for a row that is still wanted.
                            continue;
                          }

                          //the member is no longer in the action, delete it
                          if (!m_pActionTemplateTbl.Delete())
                          {
                            // A failed delete throws MxMaAccessDeleteException.
                            throw new MxMaAccessDeleteException();
                          }
                          // Marks the plan as changed after the delete.
                          UpdateLastModifyDate();
                          continue;
                        }

                        // Task rows are updated from the first task with this plan number. The
                        // plan's date is updated only if the task reported a change.
                        if (UpdateTemplateTask(iTheNumber,pActionPlan))
                        {
                          UpdateLastModifyDate();
                        }
                      }
                      else  // Schedule has Removed this action, delete from Valraria
                      {
                        // Deletes the row's UDF values and notes, then the row itself.
                        DeleteActionFromDb();
                        // Marks the plan as changed after the deletion.
                        UpdateLastModifyDate();
                      } //delete
                    }
                    while (m_pActionTemplateTbl.GetNext());
                  }
                }
                catch (System.Runtime.InteropServices.COMException eCOM)
                {
                  // COM errors during the first pass are wrapped in MxMaAccessComException.
                  throw new MxMaAccessComException(eCOM.ToString());
                }

                // Second pass: appointments not seen in the first pass get all their rows
                // inserted. For the others, only members missing from the kept tables are
                // inserted.
                foreach(Appointment appointment in pActionPlan.Appointments)
                {
                  // The appointment's plan number links it to the rows seen in the first pass.
                  int iAppPlanNumber = appointment.PlanNumber.m_iValue;
                  if (!PlansThatStay.ContainsKey(iAppPlanNumber))
                  {
                      // A new action gets one row per user, location and resource.
                      InsertTemplateAppointment(pActionPlan,appointment,true);
                  }
                  else
                  {
                    //Insert new users to the existing action
                    foreach(AppMember user in appointment.m_pUsers)
                    {
                      // Built the same way as the first pass's user key, so already-present users
                      // are skipped.
                      string sUserKey = new MxKey(user.Key).Value;
                      // Concatenating an int and a string gives the number text followed by the
                      // owner value.
                      string sKey = appointment.PlanNumber.m_iValue + sUserKey;
                      // Only users with no existing row get a new one.
                      if (!PlanUserThatStay.ContainsKey(sKey))
                      {
                        // The lookup uses the raw value, and only the stored owner id is swapped
                        // for KeyLiterals.sAll, the same substitution InsertTemplateAppointment
                        // makes.
                        if (string.IsNullOrEmpty(sUserKey))
                        { sUserKey = KeyLiterals.sAll; }
                        // Cleared so the new user row starts empty.
                        m_pActionTemplateTbl.Clear();
                        // The new row is owned by this user.
                        m_pActionTemplateTbl.Owner_Id = sUserKey;
                        m_pActionTemplateTbl.Owner_Type = (int) eOwnerType.tUser;

                        bUpdateReqd = false;
                        // UpdateActionTemplateRecord fills the rest of the row. The plan's date is
                        // updated before the row is inserted.
                        if (appointment.UpdateActionTemplateRecord(m_pActionTemplateTbl,ref bUpdateReqd))
                        {
                          // Written onto the plan row selected at the start of the method.
                          UpdateLastModifyDate();
                          m_pActionTemplateTbl.Insert();
                        }
                      }
                    }//foreach

                    //insert new locations to the existing action
                    foreach(object location in appointment.m_pLocations)
                    {
                      // Cleared for each location so no value carries over from the last one.
                      m_pActionTemplateTbl.Clear();
                      //determine if location insert already exists
                      string sLocationKey = null;
                      // AppMember locations are keyed by the Value of their key; free-text
                      // locations are keyed by their text.
                      if (location.GetType().Equals(typeof(AppMember)))
                      {
                        sLocationKey = new MxKey((location as AppMember).Key).Value;
                      }
                      else
                      {
                        sLocationKey = location.ToString();
                      }
                      // Same key shape as in the first pass: plan number text followed by the
                      // location id or text.
                      string sKey = appointment.PlanNumber.m_iValue + sLocationKey;
                      // Locations kept or claimed in the first pass are skipped.
                      if (!PlanLocationThatStay.ContainsKey(sKey))
                      {
                        // Set below to the value Activity must have once the row is filled.
                        string sActivity = null;
                        // As in InsertTemplateAppointment: an AppMember becomes a tOther row with
                        // empty Activity, and text becomes a tAuto row carrying the text.
                        if (location.GetType().Equals(typeof(AppMember)))
                        {
                          // The owner is the Value of the member's key.
                          m_pActionTemplateTbl.Owner_Id = new MxKey((location as AppMember).Key).Value;
                          m_pActionTemplateTbl.Owner_Type = (int) eOwnerType.tOther;
                          // AppMember locations carry no free text.
                          sActivity = "";
                        }
                        else
                        {
                          // Free-text rows share this owner id; the text goes in Activity.
                          m_pActionTemplateTbl.Owner_Id = m_pfOtherActionsKey;
                          m_pActionTemplateTbl.Owner_Type = (int) eOwnerType.tAuto;
                          // The text is stored in Activity once the row is filled.
                          sActivity = location.ToString();
                        }

                        // Reset before each call so it reflects only this location.
                        bUpdateReqd = false;
                        // The row is filled from the appointment before Activity is set.
                        if (appointment.UpdateActionTemplateRecord(m_pActionTemplateTbl,ref bUpdateReqd))
                        {
                          // Set after UpdateActionTemplateRecord, for the same reason as in
                          // InsertTemplateAppointment.
                          m_pActionTemplateTbl.Activity = sActivity;
                            
                          // Inserts the new location row.
                          m_pActionTemplateTbl.Insert();
                        }
                      }
                    }//foreach

                    //insert new resources to the existing action
                    foreach(AppMember resource in appointment.m_pResources)
                    {
                      //determine if resource insert already exists
                      int iPlanNumber = appointment.PlanNumber.m_iValue;
                      // Resources are keyed by plan number plus Id, matching how the first pass
                      // recorded them.
                      string sResourceKey = iPlanNumber + resource.Id;
                      // Only resources with no existing row are inserted.
                      if (!PlanResourceThatStay.ContainsKey(sResourceKey))
                      {
                        // Cleared so the new resource row starts empty.
                        m_pActionTemplateTbl.Clear();
                        // The stored owner id is the Value of the resource's key, while the lookup
                        // used its Id.
                        m_pActionTemplateTbl.Owner_Id = new MxKey(resource.Key).Value;
                        m_pActionTemplateTbl.Owner_Type = (int) eOwnerType.tResource;
                              
                        // Reset before each call so it reflects only this resource.
                        bUpdateReqd = false;
                        // The row is inserted only when UpdateActionTemplateRecord fills it.
                        if (appointment.UpdateActionTemplateRecord(m_pActionTemplateTbl,ref bUpdateReqd))
                        {
                          // Inserts the new resource row.
                          m_pActionTemplateTbl.Insert();
                        }
                      }
                    }//foreach
                  }
                }//foreach

                // Tasks already in the table were updated in the first pass, so only tasks with
                // unseen numbers are inserted.
                foreach(Task task in pActionPlan.Tasks)
                {
                  // The task's plan number is matched against the numbers kept in the first pass.
                  int iTaskPlanNumber = task.PlanNumber.m_iValue; 
                  if(!PlansThatStay.ContainsKey(iTaskPlanNumber))
                  {
                    // A task with a new number gets a single action row.
                    InsertTemplateTask(pActionPlan,task);
                  }
                }
              }
            }
            else
            {
              // Thrown when pack returns false for the template plan row.
              throw new MxSaveObjectPropsException();
            }
          }
          else
          {
            // No template plan row matched the key.
            throw new MxFindObjectException();
          }
        }
        else
        {
          //local plan
          m_pActionPlanTbl.Clear();
          // A scheduled plan is located by its key in the action-plan table.
          ActionPlan.PackKey(ref m_pActionPlanTbl, pActionPlan.m_key.ToString());
          // If the plan row is not found, MxFindObjectException is thrown.
          if (m_pActionPlanTbl.Select(1))
          {
            // Required by pack's ref parameter, which reports whether anything changed.
            bool ba = false;  //local variable to avoid read-only properties
            // Only the plan row is written; appointments and tasks of a scheduled plan are not
            // touched here.
            if (pActionPlan.pack(m_pActionPlanTbl,false,ref ba))
            {
              // The row is written only when pack reports a change.
              if (ba)
              {
                // A failed update throws with the last event description.
                if (!m_pActionPlanTbl.Update())
                {
                  throw new MxMaAccessUpdateException(m_pActionPlanTbl.GetLastEventDesc());
                }
                // Reads the updated row back into the plan.
                pActionPlan.unpack(m_pActionPlanTbl);
              }
            }
            else
            {
              // Thrown when pack returns false.
              throw new MxSaveObjectPropsException();
            }
          }
          else
          {
            // No scheduled plan row matched the key.
            throw new MxFindObjectException();
          }
        }
      }
      catch (System.Runtime.InteropServices.COMException eCOM)
      {
        // COM errors from either branch are wrapped in MxMaAccessComException.
        throw new MxMaAccessComException(eCOM.ToString());
      }
    }
    
    /// <summary>
    /// Delete a plan and its appointments and tasks from database.
    /// </summary>
    /// <param name="pActionPlan"> the action plan.</param>
    public void Delete(ActionPlan pActionPlan)
    {
      // Only template plans are deleted; for any other plan this method returns without changing
      // anything.
      if (pActionPlan.IsTemplate)
      {
        // The action rows are removed before the plan row.
        try
        {
          //clear key
          m_pActionTemplateTbl.Clear();
        
          //filter on plan ID
          string sPlanId = pActionPlan.PlanId.m_sValue;
          // Only the plan id is filtered, so every action row of the plan is visited and deleted,
          // each with its UDF values and notes.
          m_pActionTemplateTbl.Plan_Id = sPlanId;
          // If no action rows exist, the loop is skipped and the plan row is still deleted.
          if (m_pActionTemplateTbl.Select(0))
          {
            do
            {
              // Deletes the current row along with its UDF values and notes.
              DeleteActionFromDb();
            }
            while (m_pActionTemplateTbl.GetNext());
          }
        }
        catch (System.Runtime.InteropServices.COMException eCOM)
        {
          // COM errors while deleting action rows are wrapped in MxMaAccessComException.
          throw new MxMaAccessComException(eCOM.ToString());
        }
        
        // Deleting the plan row is a separate step with its own COM error handling.
        try
        {
          //clear key
          m_pActionPlanTemplateTbl.Clear();

          // The plan row is located by its key.
          ActionPlan.PackKey(ref m_pActionPlanTemplateTbl, pActionPlan.m_key.ToString());

          // The action rows are already gone by now, so if the plan row is not found, the method
          // throws after they were deleted.
          if (m_pActionPlanTemplateTbl.Select(1))
          {
            // Deletes the template plan row.
            if (!m_pActionPlanTemplateTbl.Delete())
            {
              // A failed delete throws MxMaAccessDeleteException.
              throw new MxMaAccessDeleteException();
            }
          }
          else
          {
            // No template plan row matched the key.
            throw new MxFindObjectException();
          }
        }
        catch (System.Runtime.InteropServices.COMException eCOM)
        {
          // COM errors are wrapped in MxMaAccessComException.
          throw new MxMaAccessComException(eCOM.ToString());
        }
      }
    }
    
    /// <summary>
    /// Schedule an action plan.
    /// </summary>
    /// <param name="pActionPlan"> the action plan that is to be scheduled.</param>
    /// <param name="a"> appointments in the plan.</param>
    /// <param name="t"> tasks in the plan.</param>
    /// <param name="sUserKey"> user key.</param>
    public void Schedule(ActionPlan pActionPlan, AppointmentList a, TaskList t, string sUserKey)
    {
      // The cast on null picks the overload that takes a key map; no map is filled.
      Schedule(pActionPlan,a,t,sUserKey,(Dictionary<string, string>)null);
    }
    

    /// <summary>
    /// Schedules a plan: the plan is stored as a scheduled (not template) plan under a new plan
    /// number, then each appointment and task is stored under it, with the generic current user
    /// (and, for a task, no owner) standing for sUserKey and, without a parent of its own, the
    /// plan's parent. When scheduledKeys is given, it receives each activity's former key mapped
    /// to its scheduled key.
    /// </summary>
    public void Schedule(ActionPlan pActionPlan, AppointmentList a, TaskList t, string sUserKey, Dictionary<string, string> scheduledKeys)
    {
      // Clearing IsTemplate first sends Insert down its scheduled branch. The plan keeps its id
      // and gets the next number; a plan whose id already has numbers 1 and 2 gets 3.
      pActionPlan.IsTemplate = false;
      // After Insert, the plan holds its new number and key, which the appointments and tasks
      // below copy.
      Insert(pActionPlan);
      // The Value of the user key replaces the generic current user in members and owners.
      string sUserId = new MxKey(sUserKey).Value;

      // Appointments are stored through AppointmentAccess, not through the template tables.
      AppointmentAccess pAppointmentDb = new AppointmentAccess(m_pMaHost, m_sLoginString);
      // Each appointment is moved under the new plan and inserted.
      foreach (Appointment pAppointment in a)
      {
        // Taken before any field changes, so the map links the activity's former key to the key it
        // has after insertion.
        string sFormerKey = pAppointment.m_key.ToString();
        // The appointment is attached to the new plan's id and number.
        pAppointment.PlanId.m_sValue = pActionPlan.PlanId.m_sValue;
        // The number assigned by Insert above.
        pAppointment.PlanNumber.m_iValue = pActionPlan.PlanNumber.m_iValue;
        // Marks the appointment as a scheduled activity, not a template one.
        pAppointment.IsActionPlanTemplateActivity = false;
        // Record id 0 and an empty appointment id are set before every insert.
        pAppointment.RecordId.m_iValue = 0;
        pAppointment.AppointmentId.m_sValue = "";
        // An appointment with no parent of its own takes the plan's parent.
        if (0 == pAppointment.ParentKey.m_sValue.Length)
        {
          // Copies the plan's parent key onto the appointment.
          pAppointment.ParentKey.m_sValue = pActionPlan.ParentKey.m_sValue;
        }
        // Every attendee that stands for the generic current user is rewritten to the scheduling
        // user.
        foreach (AppMember member in pAppointment.m_pUsers)
        {
          // IsGenericCurrentUser decides which attendees stand for the current user.
          if (ActionPlan.IsGenericCurrentUser(member.Key))
          {
            // Both the Id and the composed USER key are rewritten, so key and id agree.
            member.Id = sUserId;
            member.ComposeKey("USER", sUserId);
          }
        }
        // An empty owner counts the same as the generic current user.
        if (0 == pAppointment.OwnerId.m_sValue.Length || ActionPlan.IsGenericCurrentUser(pAppointment.OwnerId.m_sValue))
        {
          // The scheduling user becomes the owner.
          pAppointment.OwnerId.m_sValue = sUserId;
        }
        // Inserts the appointment through AppointmentAccess.
        pAppointmentDb.Insert(pAppointment);
        // Read after Insert, so the map gets the key as it stands after insertion. A repeated
        // former key overwrites the earlier entry.
        if (scheduledKeys != null) scheduledKeys[sFormerKey] = pAppointment.m_key.ToString();
      }

      // Tasks are stored through TaskAccess.
      TaskAccess pTaskDb = new TaskAccess(m_pMaHost, m_sLoginString);
      // Each task is moved under the new plan and inserted.
      foreach (Task pTask in t)
      {
        // Captured before any field changes, as for appointments.
        string sFormerKey = pTask.m_key.ToString();
        // The task is attached to the new plan's id and number.
        pTask.PlanId.m_sValue = pActionPlan.PlanId.m_sValue;
        // The number assigned by Insert above.
        pTask.PlanNumber.m_iValue = pActionPlan.PlanNumber.m_iValue;
        // Marks the task as a scheduled task, not a template one.
        pTask.IsTemplated = false;
        // Record id 0 is set before every insert.
        pTask.RecordId.m_iValue = 0;
        // A task with no parent of its own takes the plan's parent.
        if (0 == pTask.ParentKey.m_sValue.Length)
        {
          // Copies the plan's parent key onto the task.
          pTask.ParentKey.m_sValue = pActionPlan.ParentKey.m_sValue;
        }
        // Tasks have a single Owner and no member list, so only the owner is rewritten to the
        // scheduling user.
        if (0 == pTask.Owner.m_sValue.Length || ActionPlan.IsGenericCurrentUser(pTask.Owner.m_sValue))
        {
          // The scheduling user becomes the owner.
          pTask.Owner.m_sValue = sUserId;
        }
        // Inserts the task through TaskAccess.
        pTaskDb.Insert(pTask);
        // Maps the former key to the key the task has after insertion.
        if (scheduledKeys != null) scheduledKeys[sFormerKey] = pTask.m_key.ToString();
      }
    }

    #endregion

    #region Activity Dependency implementation
    /// <summary>
    /// Returns the keys of the dependent appointments, then of the dependent tasks, each group in
    /// start order. It returns an empty array for other key kinds, for an activity that is not
    /// found, or when its plan id is empty or its plan number is 0.
    /// </summary>
    public string[] GetDependentActivityKeys(string activityKey)
    {
      // Required by the ref parameters; the key array is built only from the two lists.
      bool hasPrecedingIncomplete = false;
      bool hasDependentActivities = false;
      // The empty array returned on every early exit.
      string[] keys = new string[0];
      
      // Parsing the key decides whether an appointment or a task is looked up.
      MxKey activityId = new MxKey(activityKey);
      // Only activity and task keys are handled; any other kind returns the empty array.
      if (!activityId.IsForObject(MaKeyKind.activity) &&
        !activityId.IsForObject(MaKeyKind.task))
      {
        return keys;
      }

      // A new AppointmentAccess for this call, used to find the activity.
      AppointmentAccess pAppointmentUtility = 
        new AppointmentAccess(m_pMaHost,m_sLoginString);
      // A new TaskAccess for this call, used to find the task.
      TaskAccess pTaskUtility = 
        new TaskAccess(m_pMaHost,m_sLoginString);
      // GetDependentActivities fills these two lists, which start empty here.
      AppointmentList pTheAppointmentArchives = new AppointmentList();
      TaskList pTheTaskArchives = new TaskList();
      //get the plan of this specific activity
      if (activityId.IsForObject(MaKeyKind.activity))
      {
        // The empty string fills the unused filters in the ReadListSpecial call.
        string s = "";
        AppointmentList pTheAppointmentList;
        // ReadListSpecial is called with the activity key and empty filters; only the first result
        // is used.
        pTheAppointmentList = 
          pAppointmentUtility.ReadListSpecial(
          activityKey,s,s,s,s,s,false,0);
          
        // An activity that cannot be found gives the empty array.
        if (pTheAppointmentList.Count == 0)
        {
          return keys;
        }

        // The first appointment returned is taken as the activity.
        Appointment pAppointment = pTheAppointmentList[0];
        // The plan key gives the plan id in Value1 and its number in Value2.
        MxKey thePlanKey = new MxKey(pAppointment.GetActionPlanKey());
        string sPlanId = thePlanKey.Value1;
        // Value2 must parse as an int, or int.Parse throws FormatException.
        int iPlanNumber = int.Parse(thePlanKey.Value2);
        // A missing id or a zero number means the activity is not in a scheduled plan, and the
        // lists stay empty.
        if (sPlanId != "" && iPlanNumber != 0)
        {
          GetDependentActivities(
            sPlanId,iPlanNumber,
            activityKey, pAppointment.DateTime, pAppointment.EndDateTime,
            ref hasPrecedingIncomplete, ref hasDependentActivities,
            ref pTheAppointmentArchives, ref pTheTaskArchives
            );
        }
      }
      //get the plan of this specific task
      else
      {
        // The task list is read with a KEY search string built from the activity key.
        string sActivityKey = MxSearchString.MakeKEY(activityKey);
        TaskList pTheTaskList 
          = pTaskUtility.ReadList(sActivityKey,0); //should contain just 1 task
        // A task that cannot be found gives the empty array.
        if (pTheTaskList.Count == 0)
        {
          return keys;
        }

        // The first task returned is taken as the task.
        Task pTask = pTheTaskList[0];
        // The task's plan key gives the plan id and number.
        MxKey theActionPlanKey              
          = new MxKey(pTask.GetActionPlanKey());
        // Value1 is the plan id.
        string sPlanId            
          = theActionPlanKey.Value1;
        // Value2 must parse as an int, or int.Parse throws FormatException.
        int iPlanNumber         
          = int.Parse(theActionPlanKey.Value2);
        // Same check as for appointments: there must be a plan id and a non-zero number.
        if (sPlanId != "" && iPlanNumber != 0)
        {
          // A task has one date, so its start is passed as both start and end.
          GetDependentActivities(
            sPlanId,iPlanNumber,
            activityKey, pTask.DateTime, pTask.DateTime,
            ref hasPrecedingIncomplete, ref hasDependentActivities,
            ref pTheAppointmentArchives, ref pTheTaskArchives
            );
        }
      }

      //add all the activity keys to the local enumerable list
      keys = new string[pTheTaskArchives.Count + pTheAppointmentArchives.Count];
      // One index runs over the whole array, so the appointment keys come first and the task keys
      // follow.
      int j = 0;
      foreach (Appointment pDependend in pTheAppointmentArchives)
      {
        // Stores the dependent appointment's key.
        keys[j] = pDependend.Key;
        j++;
      }
      foreach (Task pDependend in pTheTaskArchives)
      {
        // Stores the dependent task's key.
        keys[j] = pDependend.Key;
        j++;
      }

      // Holds the appointment keys followed by the task keys, or none.
      return keys;
    }

    /// <summary>
    /// The activities of the plan that start at or after the given start (the activity itself
    /// left out) are its dependents, returned sorted by start; an incomplete activity starting
    /// before it is a preceding incomplete activity.
    /// </summary>
    private void GetDependentActivities(
      string planId, int planNumber, string activityKey,
      System.ValueType dtStartDateTime, System.ValueType dtEndDateTime,
      ref bool bHasPrecedingIncompleteActivity,
      ref bool bHasOneOrMoreDependentActivities,
      ref AppointmentList pAppointmentArchives,
      ref TaskList pTaskArchives
      )
    {
      // The boxed start must be a DateTime, or unboxing throws InvalidCastException. The end value
      // is not read.
      DateTime dtStart = (DateTime)dtStartDateTime;
      // Holds the one plan key both reads are filtered on.
      ArrayList planKeys = new ArrayList();
      // A single-key list limits both reads to this plan.
      planKeys.Add(ActionPlan.ComposeKey(planId, planNumber));
      // The empty string fills the unused filters in the reads below.
      string s = "";
      List<Appointment> appointments = new List<Appointment>();
      // All the plan's appointments are read. An appointment earlier than the start that is not
      // completed sets the flag; any other appointment is a dependent.
      foreach (Appointment pAppointment in new AppointmentAccess(m_pMaHost, m_sLoginString).ReadListSpecial(s, s, s, planKeys, s, s, false, false, 0))
      {
        // The activity itself is left out, matched by Key.
        if (pAppointment.Key == activityKey) continue;
        // Compared with <, so an activity starting at the exact same instant as the given one
        // counts as a dependent. Start strings are parsed with the invariant culture.
        if (DateTime.Parse(pAppointment.DateTime.Value, CultureInfo.InvariantCulture) < dtStart)
        {
          // Completed 0 marks an incomplete activity.
          if (pAppointment.Completed.m_iValue == 0) bHasPrecedingIncompleteActivity = true;
        }
        else appointments.Add(pAppointment);
      }
      // Tasks of the plan are sorted into dependents and preceding ones the same way.
      List<Task> tasks = new List<Task>();
      // All of the plan's tasks are read.
      foreach (Task pTask in new TaskAccess(m_pMaHost, m_sLoginString).ReadList(s, planKeys, 0))
      {
        // The task itself is left out, matched by Key.
        if (pTask.Key == activityKey) continue;
        // Compared with <, as for appointments.
        if (DateTime.Parse(pTask.DateTime.Value, CultureInfo.InvariantCulture) < dtStart)
        {
          // Completed 0 marks an incomplete task.
          if (pTask.Completed.m_iValue == 0) bHasPrecedingIncompleteActivity = true;
        }
        else tasks.Add(pTask);
      }
      // Dependents are appended in start order to the caller's lists, which are not cleared first.
      // Calling twice with the same lists collects the dependents twice.
      foreach (Appointment pAppointment in appointments.OrderBy(x => DateTime.Parse(x.DateTime.Value, CultureInfo.InvariantCulture)))
        pAppointmentArchives.Add(pAppointment);
      // Tasks are appended in start order after being sorted.
      foreach (Task pTask in tasks.OrderBy(x => DateTime.Parse(x.DateTime.Value, CultureInfo.InvariantCulture)))
        pTaskArchives.Add(pTask);
      // This flag is always assigned, but the preceding-incomplete flag is only ever set to true.
      // Callers must start it at false.
      bHasOneOrMoreDependentActivities = (appointments.Count + tasks.Count) > 0;
    }

    /// <summary>
    /// Converts MxDateTime values with DateTime.Parse without a culture argument, so the current
    /// culture is used, unlike the invariant culture used when comparing.
    /// </summary>
    private void GetDependentActivities(
      string planId, int planNumber, string activityKey,
      MxDateTime dtStartDateTime, MxDateTime dtEndDateTime,
      ref bool bHasPrecedingIncompleteActivity,
      ref bool bHasOneOrMoreDependentActivities,
      ref AppointmentList pAppointmentArchives,
      ref TaskList pTaskArchives
      )
    {
      // Forwards the parsed start and end to the main overload.
      GetDependentActivities(
        planId,planNumber,
        activityKey, (System.ValueType)System.DateTime.Parse(dtStartDateTime.Value),
          (System.ValueType)System.DateTime.Parse(dtEndDateTime.Value),
        ref bHasPrecedingIncompleteActivity, 
        ref bHasOneOrMoreDependentActivities,
        ref pAppointmentArchives,
        ref pTaskArchives
        );
    }

    /// <summary>
    /// A task has one date, so its start is passed as both start and end.
    /// </summary>
    public void GetDependentActivities(ActionPlan plan, 
      Task task,
      ref bool hasPrecedingIncomplete,
      ref bool hasDependentActivities, 
      ref AppointmentList pDependentAppointments,
      ref TaskList pDependentTasks)
    {
      // The task's key lets it be left out of its own dependents.
      string taskKey = task.m_key.ToString();
      // Used as both start and end, since a task has one date.
      MxDateTime taskStartTime = task.DateTime;
      // The dependents are added to the caller's lists.
      GetDependentActivities(plan,taskKey,taskStartTime, taskStartTime, ref
        hasPrecedingIncomplete, ref hasDependentActivities, ref
          pDependentAppointments, ref pDependentTasks);
    }

    /// <summary>
    /// An appointment passes its start and end; only the start decides what is dependent.
    /// </summary>
    public void GetDependentActivities(ActionPlan plan, 
      Appointment appt,
      ref bool hasPrecedingIncomplete,
      ref bool hasDependentActivities, 
      ref AppointmentList pDependentAppointments,
      ref TaskList pDependentTasks)
    {
      // The appointment's key lets it be left out of its own dependents.
      string apptKey = appt.m_key.ToString();
      // The dependents are added to the caller's lists.
      GetDependentActivities(plan,apptKey,appt.DateTime, appt.EndDateTime, ref
        hasPrecedingIncomplete, ref hasDependentActivities, ref
          pDependentAppointments, ref pDependentTasks);
    }

    /// <summary>
    /// Only the two flags are returned; the dependent lists are built and then dropped.
    /// </summary>
    public void GetDependentActivities(ActionPlan plan, 
      Task task,
      ref bool hasPrecedingIncomplete,
      ref bool hasDependentActivities)
    {
      // Local lists, since only the flags are needed.
      AppointmentList pDependentAppointments = new AppointmentList();
      TaskList pDependentTasks = new TaskList();
      // The task's key lets it be left out of its own dependents.
      string taskKey = task.m_key.ToString();
      MxDateTime taskStartTime = task.DateTime;
      // Only the two flags reach the caller.
      GetDependentActivities(plan,taskKey,taskStartTime, taskStartTime, ref
        hasPrecedingIncomplete, ref hasDependentActivities, ref
          pDependentAppointments, ref pDependentTasks);
    }

    /// <summary>
    /// Only the two flags are returned; the dependent lists are built and then dropped.
    /// </summary>
    public void GetDependentActivities(ActionPlan plan, 
      Appointment appt,
      ref bool hasPrecedingIncomplete,
      ref bool hasDependentActivities)
    {
      // Local lists, since only the flags are needed.
      AppointmentList pDependentAppointments = new AppointmentList();
      TaskList pDependentTasks = new TaskList();
      // The appointment's key lets it be left out of its own dependents.
      string apptKey = appt.m_key.ToString();
      // Only the two flags reach the caller.
      GetDependentActivities(plan,apptKey,appt.DateTime, appt.EndDateTime, ref
        hasPrecedingIncomplete, ref hasDependentActivities, ref
          pDependentAppointments, ref pDependentTasks);
    }

    /// <summary>
    /// Takes the plan id and number from the plan object.
    /// </summary>
    public void GetDependentActivities(
      ActionPlan plan, 
      string activityKey, 
      System.ValueType dtStartDateTime,
      System.ValueType dtEndDateTime,
      ref bool bHasPrecedingIncompleteActivity, 
      ref bool bHasOneOrMoreDependentActivities, 
      ref AppointmentList pAppointmentArchives,
      ref TaskList pTaskArchives)
    {
      // Forwards to the main overload by plan id and number.
      GetDependentActivities(plan.PlanId.m_sValue, 
        plan.PlanNumber.m_iValue, activityKey, dtStartDateTime, dtEndDateTime, ref
        bHasPrecedingIncompleteActivity, 
        ref bHasOneOrMoreDependentActivities, ref pAppointmentArchives,
        ref pTaskArchives);
    }
  
    /// <summary>
    /// Parses the MxDateTime values with the current culture and forwards them boxed.
    /// </summary>
    public void GetDependentActivities(
      ActionPlan plan,
      string activityKey, 
      MxDateTime activityStartDate,
      MxDateTime activityEndDate,
      ref bool bHasPrecedingIncompleteActivity, 
      ref bool bHasOneOrMoreDependentActivities, 
      ref AppointmentList pAppointmentArchives,
      ref TaskList pTaskArchives)
    {
      // Forwards to the main overload with the parsed dates.
      GetDependentActivities(plan.PlanId.m_sValue, 
        plan.PlanNumber.m_iValue, activityKey, 
          (System.ValueType)System.DateTime.Parse(activityStartDate.Value), 
            (System.ValueType)System.DateTime.Parse(activityEndDate.Value), ref
        bHasPrecedingIncompleteActivity, 
        ref bHasOneOrMoreDependentActivities, ref pAppointmentArchives,
        ref pTaskArchives);
    }
  
    /// <summary>
    /// Shifts the start of every activity in the plan that starts at or after the given one by
    /// delay days. Failures are counted instead of stopping the loop.
    /// </summary>
    public void RescheduleDependent(
      string planKey, 
      string activityKey, 
      System.ValueType activityStartDate,
      System.ValueType activityEndDate,
      int delay)
    {
      // Required by the ref parameters; only the two lists are used below.
      bool bHasPreceedingIncompleteActivity = false;
      bool bHasOneOrMoreDependentActivities = false;
      // Filled by GetDependentActivities below.
      AppointmentList pAppointmentArchives = null;
      TaskList pTaskArchives = null;
      
      //Get the planId and planNumber from the planKey
      ActionPlanList pTheActionPlanList = ReadList(planKey);
      
      //ensure that the plan is dependent because we don't want independent plans rescheduled
      if (pTheActionPlanList.Count < 1)
      {
        // A plan key that reads no plan returns without doing anything.
        return;
      }
      // The first plan read is the one rescheduled.
      ActionPlan plan = pTheActionPlanList[0];
      // A plan that is not dependent is left unchanged.
      if (false == plan.IsDependent)
      {
        // Returns without changing any activity.
        return;
      }
      
      // The logged-in user's work week decides which days count when non-work days are skipped.
      User pUser = GetLoggedInUser(m_sLoginString);
      
      // New lists so that only this plan's dependents are collected.
      pAppointmentArchives = new AppointmentList();
      pTaskArchives = new TaskList();

      //get the list of appointments and tasks that are dependent on the selected activity
      GetDependentActivities(
            plan.PlanId.m_sValue, plan.PlanNumber.m_iValue,
            activityKey, 
            activityStartDate, 
            activityEndDate,
            ref bHasPreceedingIncompleteActivity, 
            ref bHasOneOrMoreDependentActivities, 
            ref pAppointmentArchives,
            ref pTaskArchives
             );

      // Appointments are updated through AppointmentAccess.
      AppointmentAccess pAppointmentDb = new AppointmentAccess(
        m_pMaHost,m_sLoginString);
      // Counts updates that did not throw; compared with the list size at the end.
      int successfulAppointments = 0;
      // The step direction: -1 for a negative delay, otherwise +1, so delay times iType is the
      // number of steps.
      int iType;
      if (delay < 0)
      {
        // A negative delay moves activities earlier.
        iType = -1;
      }
      else
      {
        // A zero or positive delay moves activities later.
        iType = 1;
      }
      //the appointments are sorted, so now reschedule each backwards/forwards by "delay" number of days
      foreach (Appointment dependantAppt in pAppointmentArchives)
      {
        // Stored start strings are parsed with the invariant culture.
        DateTime tmpDateTime = 
          DateTime.Parse(
            dependantAppt.DateTime.Value,
              System.Globalization.CultureInfo.InvariantCulture);
        // Each of the |delay| steps moves one day and keeps moving while the day is outside the
        // user's work week, for at most 7 days per step. With delay 2 and a Monday-to-Friday week,
        // a Friday goes to Monday, then to Tuesday.
        if (plan.SkipNonWorkDay)
        {
          // Runs once per step; a delay of 0 runs no steps.
          for (int i = 0; i < (delay * iType); i++)
          {
            // Counts the days moved within one step; the count caps the step at 7 days.
            int j = 0;
            do
            {
              // Moves one day in the direction of iType.
              tmpDateTime = tmpDateTime.AddDays(iType);
              j++;
            }
            while (!MaxFossilKeys.bDayInUserWorkWeek(pUser,tmpDateTime) && j < 7);
          }
        }
        else
        {
          // Without skipping, delay is added as calendar days; a delay of 0 leaves the date as it
          // was, but the update still runs.
          tmpDateTime = tmpDateTime.AddDays(delay);
        }
        // Only the start is changed; this method does not touch EndDateTime. The value is written
        // back in MxDateTimePattern with the invariant culture.
        dependantAppt.DateTime.Value = 
          tmpDateTime.ToString(MxDateTime.MxDateTimePattern,
            DateTimeFormatInfo.InvariantInfo);
        try
        {
          // A throwing update is swallowed here and reported in the totals at the end.
          pAppointmentDb.Update(dependantAppt,true,true);
          // Counts the update as successful.
          successfulAppointments ++;
        }
        catch (System.Exception)
        {
          //no need to do anything, as we report to the user about any unsuccessful
          //appointments and tasks further down in this method.
        }
      }

      // Counts task updates that did not throw.
      int successfulTasks = 0;
      //update each task
      TaskAccess pTaskDb = new TaskAccess(m_pMaHost,m_sLoginString);
      // Tasks are shifted by the same rules as appointments.
      foreach (Task dependantTask in pTaskArchives)
      {
        // Stored start strings are parsed with the invariant culture.
        DateTime tmpDateTime = 
          DateTime.Parse(
            dependantTask.DateTime.Value,
              System.Globalization.CultureInfo.InvariantCulture);
        // Non-work days are skipped in the same way as for appointments.
        if (plan.SkipNonWorkDay)
        {
          // Runs once per step; a delay of 0 runs no steps.
          for (int i = 0; i < (delay * iType); i++)
          {
            // Caps each step at 7 days.
            int j = 0;
            do
            {
              // Moves one day in the direction of iType.
              tmpDateTime = tmpDateTime.AddDays(iType);
              j++;
            }
            while (!MaxFossilKeys.bDayInUserWorkWeek(pUser,tmpDateTime) && j < 7);
          }
          
        }
        else
        {
          // Adds the delay as calendar days.
          tmpDateTime = tmpDateTime.AddDays(delay);
        }
        // Written back in MxDateTimePattern with the invariant culture.
        dependantTask.DateTime.Value 
          = tmpDateTime.ToString(MxDateTime.MxDateTimePattern,
            DateTimeFormatInfo.InvariantInfo);
        try
        {
          // A throwing update is swallowed and counted as a failure.
          pTaskDb.Update(dependantTask);
          // Counts the update as successful.
          successfulTasks ++;
        }
        catch (System.Exception)
        {
        }
      }
      
      //report to user if there are errors
      if (!(successfulAppointments == pAppointmentArchives.Count 
        && successfulTasks == pTaskArchives.Count))
      {
        // Thrown after every update has been tried, with successes and totals for each kind. For
        // example, 2 of 3 appointments and 4 of 4 tasks give 2, 3, 4, 4.
        throw new MxRescheduleDependentException(
          successfulAppointments,
          pAppointmentArchives.Count,
          successfulTasks,
          pTaskArchives.Count
          );
      }
    }

    /// <summary>
    /// Parses the MxDateTime values with the current culture and forwards them boxed.
    /// </summary>
    public void RescheduleDependent(
      string planKey,
      string activityKey, 
      MxDateTime activityStartDate,
      MxDateTime activityEndDate,
      int delay)
    {
      // Forwards to the main overload with the parsed dates.
      RescheduleDependent(
        planKey,
        activityKey,
        (System.ValueType)System.DateTime.Parse(activityStartDate.Value),
        (System.ValueType)System.DateTime.Parse(activityEndDate.Value),
        delay);
    }

    /// <summary>
    /// The plan key comes from the task; the task's one date is both start and end.
    /// </summary>
    public void RescheduleDependent(Task task, int delay)
    {
      // The task's plan key picks the plan.
      string planKey = task.GetActionPlanKey();
      // The task's own key leaves it out of its dependents.
      string activityKey = task.m_key.ToString();
      // A task has one date, so it is both start and end.
      MxDateTime activityStartDate = task.DateTime;
      MxDateTime activityEndDate = task.DateTime;
      
      // Calls the MxDateTime overload.
      RescheduleDependent(
        planKey,
        activityKey,
        activityStartDate,
        activityEndDate,
        delay);
    }

    /// <summary>
    /// The plan key comes from the appointment, along with its start and end.
    /// </summary>
    public void RescheduleDependent(Appointment appt, int delay)
    {
      // The appointment's plan key picks the plan.
      string planKey = appt.GetActionPlanKey();
      // The appointment's own key leaves it out of its dependents.
      string activityKey = appt.m_key.ToString();
      
      // Calls the MxDateTime overload.
      RescheduleDependent(
        planKey,
        activityKey,
        appt.DateTime,
        appt.EndDateTime,
        delay);
    }
    #endregion
    
    /// <summary>
    /// Takes an object; anything other than an ArrayList becomes null through the as cast, and that
    /// null is then handed to OptionAccess by MakeActionPlanList.
    /// </summary>
    public void SetSortedUserList(object pSortedUserList)
    {
      // Stored for the next MakeActionPlanList call.
      m_pSortedUserList = pSortedUserList as ArrayList;
    }
    #region support for inserting without locking problems
    /// <summary>
    /// Writes one action template row per user, location and resource, each cleared and then filled
    /// by UpdateActionTemplateRecord. It shares m_pActionTemplateTbl with any caller.
    /// </summary>
    private void InsertTemplateAppointment(ActionPlan pActionPlan,
                                           Appointment pAppointment,
                                           bool bCreateLinkEvenIfEmpty)
    {
      // The plan's id is copied onto the appointment before its rows are filled.
      string sPlanId = pActionPlan.PlanId.m_sValue;
      pAppointment.PlanId.m_sValue = sPlanId;

      // Shared by every UpdateActionTemplateRecord call below; its value is not read.
      bool bUpdateReqd = false;

      //update the users for the appointment
      foreach(AppMember member in pAppointment.m_pUsers)
      {
        // Cleared for each member so no value carries over from the last one.
        m_pActionTemplateTbl.Clear();
        // The owner id is the Value of the member's key.
        string sUserKey = new MxKey(member.Key).Value;
        // A member whose key has an empty Value is stored with KeyLiterals.sAll as owner id.
        if (string.IsNullOrEmpty(sUserKey))
        { sUserKey = KeyLiterals.sAll; }
        m_pActionTemplateTbl.Owner_Id = sUserKey;
        // User rows have owner type tUser.
        m_pActionTemplateTbl.Owner_Type = (int)eOwnerType.tUser;

        // The row is inserted only if UpdateActionTemplateRecord fills it.
        if (pAppointment.UpdateActionTemplateRecord(m_pActionTemplateTbl,
                    ref bUpdateReqd))
          {
            // Inserts the user row.
            m_pActionTemplateTbl.Insert();
            // Only user rows touch the plan's last-modify date. It is written onto the template
            // plan table's current row: the newly inserted plan in Insert, or the selected one in
            // Update.
            UpdateLastModifyDate();
          }
      }

      //update the locations for the appointment
      foreach(object location in pAppointment.m_pLocations)
      {
        // Cleared for each location.
        m_pActionTemplateTbl.Clear();

        // Set below to the value Activity must have once the row is filled.
        string sActivity = null;
        // An AppMember location is a tOther row owned by its key's Value with empty Activity. Any
        // other location is a free-text tAuto row.
        if (location.GetType().Equals(typeof(AppMember)))
        {
          // The owner is the Value of the member's key.
          m_pActionTemplateTbl.Owner_Id = new MxKey((string)((location as AppMember).Key)).Value;
          // AppMember locations have owner type tOther.
          m_pActionTemplateTbl.Owner_Type = (int) eOwnerType.tOther;
          // AppMember locations carry no free text.
          sActivity = "";
        }
        else
        {
          // Free-text rows share this owner id.
          m_pActionTemplateTbl.Owner_Id = m_pfOtherActionsKey;
          // Free-text locations have owner type tAuto.
          m_pActionTemplateTbl.Owner_Type = (int) eOwnerType.tAuto;
          // The location's text becomes the row's Activity.
          sActivity = location.ToString();
        }

        // The row is inserted only if UpdateActionTemplateRecord fills it.
        if (pAppointment.UpdateActionTemplateRecord(m_pActionTemplateTbl,
                    ref bUpdateReqd))
        {
          // Activity is set after UpdateActionTemplateRecord so that value is not overwritten
          // by it.
          m_pActionTemplateTbl.Activity = sActivity;
            
          // Inserts the location row.
          m_pActionTemplateTbl.Insert();
        }
      }

      //update the resources for the appointment
      foreach(AppMember member in pAppointment.m_pResources)
      {
          // Cleared for each resource.
          m_pActionTemplateTbl.Clear();
          // The owner is the Value of the resource's key.
          m_pActionTemplateTbl.Owner_Id = new MxKey(member.Key).Value;
          // Resource rows have owner type tResource.
          m_pActionTemplateTbl.Owner_Type = (int) eOwnerType.tResource;
              
          // The row is inserted only if UpdateActionTemplateRecord fills it.
          if (pAppointment.UpdateActionTemplateRecord(m_pActionTemplateTbl,
                  ref bUpdateReqd))
          {
            // Inserts the resource row.
            m_pActionTemplateTbl.Insert();
          }
      }
    }
    
    /// <summary>
    /// A task is a single action template row with owner type tUser, filled by the task's
    /// WriteField.
    /// </summary>
    private void InsertTemplateTask(ActionPlan pActionPlan, Task pTask)
    {
      // The plan's id is copied onto the task before the row is filled.
      string sPlanId = pActionPlan.PlanId.m_sValue;
      // Copies the plan id onto the task.
      pTask.PlanId.m_sValue = sPlanId;

      // Cleared so the task row starts empty.
      m_pActionTemplateTbl.Clear();
      // Task rows have owner type tUser.
      m_pActionTemplateTbl.Owner_Type = (int)eOwnerType.tUser;

      // Required by WriteField's ref parameter.
      bool bUpdateReqd = false;
      // The row is written only if WriteField fills it.
      if (pTask.WriteField(m_pActionTemplateTbl,
              ref bUpdateReqd))
      {
        // The plan's date is updated before the task row is inserted.
        UpdateLastModifyDate();
        // Inserts the task row.
        m_pActionTemplateTbl.Insert();
      }
    }
    #endregion

    #region implementation methods
    /// <summary>
    /// Acts on the current row of m_pActionTemplateTbl, so callers must be inside a select on it.
    /// The id and number are read first because the UDF and note deletes use other tables.
    /// </summary>
    private void DeleteActionFromDb()
    {
      // Read before the delete, which removes the row they come from.
      string sPlanId = m_pActionTemplateTbl.Plan_Id;
      int iPlanNumber = m_pActionTemplateTbl.Plan_Number;
      // UDF values and notes are keyed by Client_Id = plan id and Contact_Number = plan number.
      // Later rows of the same action find nothing left to delete.
      DeleteUdfValuesTbl(sPlanId,iPlanNumber);
      DeleteNotesTbl(sPlanId,iPlanNumber);

      // The action row itself is deleted last.
      if (!m_pActionTemplateTbl.Delete())
      {
        // A failed delete throws MxMaAccessDeleteException.
        throw new MxMaAccessDeleteException();
      }
    }
    /// <summary>
    /// Returns whether any appointment or task of the plan has this number. pActionFound is set
    /// only when the match is among the appointments.
    /// </summary>
    private bool IsActionFoundInAppointments(
      int iThePlanNumber,
      ActionPlan pActionPlan,
      ref Appointment pActionFound
      )
    {
      // With appointments no more than tasks, for example 2 and 5, tasks are searched first. A
      // match there returns true and leaves pActionFound as passed in, which is null from Update.
      if (pActionPlan.Appointments.Count <= pActionPlan.Tasks.Count)
      {
        // Searches the tasks first.
        if (IsActionFoundInTasks(iThePlanNumber,pActionPlan))
        {
          // Returns without setting pActionFound.
          return true;
        }
        // Searches the appointments only if no task matched.
        return IsActionFoundInAppointment(iThePlanNumber,pActionPlan,ref pActionFound);
      }
      else
      {
        // Searches the appointments first, setting pActionFound on a match.
        if (IsActionFoundInAppointment(iThePlanNumber,pActionPlan,ref pActionFound))
        {
          // Returns with pActionFound set.
          return true;
        }
        // Searches the tasks only if no appointment matched.
        return IsActionFoundInTasks(iThePlanNumber,pActionPlan);
      }
    }
    
    /// <summary>
    /// Linear scan; the first appointment with the number is returned.
    /// </summary>
    private bool IsActionFoundInAppointment(
      int iThePlanNumber,
      ActionPlan pActionPlan,
      ref Appointment pActionFound
      )
    {
      // Scans the appointments in list order.
      foreach(Appointment pAppointment in pActionPlan.Appointments)
      {
        
        // The plan number is compared with the one searched for.
        int iPlanNumber = pAppointment.PlanNumber.m_iValue;
        if (iThePlanNumber == iPlanNumber)
        {
          // Hands the match back through the ref parameter.
          pActionFound = pAppointment;
          // The first match wins.
          return true;
        }
      }
      // No appointment has the number; pActionFound is left unchanged.
      return false;
    }
    
    /// <summary>
    /// Linear scan that reports only whether a task has the number.
    /// </summary>
    private bool IsActionFoundInTasks(
      int iThePlanNumber,
      ActionPlan pActionPlan
      )
    {
      // Scans the tasks in list order.
      foreach(Task pTask in pActionPlan.Tasks)
      {
        // The plan number is compared with the one searched for.
        int iPlanNumber = pTask.PlanNumber.m_iValue;
        if (iThePlanNumber == iPlanNumber)
        {
          // The first match wins.
          return true;
        }
      }

      // No task has the number.
      return false;
    }

    /// <summary>
    /// Update the current template row from the plan task with the specified
    /// plan number.  Returns whether the task properties changed.
    /// </summary>
    private bool UpdateTemplateTask(
      int iThePlanNumber,
      ActionPlan pActionPlan
      )
    {
      // Remains null when no task has the number.
      Task pTaskFound = null;
      bool bFound = false;
      // Takes the first task in list order with this number.
      foreach(Task pTask in pActionPlan.Tasks)
      {
        // The plan number is compared with the one searched for.
        int iPlanNumber = pTask.PlanNumber.m_iValue;
        if (iThePlanNumber == iPlanNumber)
        {
          // Holds the matching task.
          pTaskFound = pTask;
          bFound = true;
          // Stops at the first match.
          break;
        }
      }

      // No task has the number, so the row is left unchanged.
      if (!bFound)
      {
        // No task matched, so false is returned and the row is not written.
        return false;
      }

      // Required by WriteField's ref parameter; it is the value returned.
      bool bUpdateReqd = false;
      // WriteField writes the task's fields onto the current row, and the row is saved whenever it
      // returns true. The returned flag is WriteField's change report.
      if (pTaskFound.WriteField(m_pActionTemplateTbl,ref bUpdateReqd))
      {
        // Writes the updated task row.
        if (!m_pActionTemplateTbl.Update())
        {
          // A failed update throws with the last event description.
          throw new MxMaAccessUpdateException(m_pActionTemplateTbl.GetLastEventDesc());
        }
      }
      // Tells the caller whether to update the plan's last-modify date.
      return bUpdateReqd;
    }
    
    private void UpdateLastModifyDate()
    {
      // Local time, written in MxDateTimePattern with the invariant culture.
      DateTime dtToday = DateTime.Now;
      // Formats the time in MxDateTimePattern with the invariant culture.
      string sLastModifyDate = dtToday.ToString(MxDateTime.MxDateTimePattern,
                                                
        DateTimeFormatInfo.InvariantInfo);
      // Writes onto whatever row the template plan table is on, so callers must have the plan row
      // selected or just inserted there.
      m_pActionPlanTemplateTbl.Last_Modify_Date = sLastModifyDate;
      
      // A failed update throws with the last event description.
      if (!m_pActionPlanTemplateTbl.Update())
      {
        throw new MxMaAccessUpdateException(m_pActionPlanTemplateTbl.GetLastEventDesc());
      }
    }        
    #endregion
    
    #region support functions
    /// <summary>
    /// Return maximum plan number for specified plan id, 1 when record does not exist
    /// </summary>
    internal int GetMaxPlanNumber(string sPlanId)
    {
      // The default used when the plan id has no rows yet.
      int iPlanNumber = 1;
      // Cleared so only the id filter and sort order below apply.
      m_pActionPlanTbl.Clear();
      // Filters on the plan id alone so every number it has is considered.
      m_pActionPlanTbl.Plan_Id = sPlanId;

      //search for max plan number
      m_pActionPlanTbl.SetSortOrder("Plan_Number Desc");
      // The descending sort makes the first row the highest number. For example, rows 1, 2 and 5
      // give 6.
      if (m_pActionPlanTbl.Select(1))
      {
        // One more than the highest existing number.
        iPlanNumber = (int) (m_pActionPlanTbl.Plan_Number) + 1;
      }
      
      // Called whether or not a row was found.
      m_pActionPlanTbl.EndSelect();
      
      // The next free number, or 1.
      return iPlanNumber;
    }
    /// <summary>
    /// A value from MxObject.GetRandomNumber between 1 and int.MaxValue.
    /// </summary>
    internal static int GetUniqueIntegerNumber()
    {
      // The result is cast to int.
      return (int) MxObject.GetRandomNumber(1,int.MaxValue);
    }

    /// <summary>
    /// Plan ids are minted by the appointments view's CreateAppId.
    /// </summary>
    internal string CreatePlanId()
    {
      // Returns the id the view creates.
      return m_pAppointments.CreateAppId();
    }
       
    /// <summary>
    /// Reads the plans named by a list of activity plan keys, each matched on both id and number.
    /// </summary>
    internal ActionPlanList ActionPlanReadList(System.Collections.ArrayList pArrayList)
    {
      // Cleared so only the sub-filters below apply.
      m_pActionPlanTbl.Clear();
      // An outer sub-filter holds one inner sub-filter per key.
      m_pActionPlanTbl.SubFilterStart(false,false);
      // Every entry must be a string that MxKey can parse.
      foreach (string sPlanKey in pArrayList)
      {
        // Parses the plan key to get its id and number.
        MxKey planKey = new MxKey(sPlanKey);
        // A key of another kind throws before any select runs.
        if (!planKey.IsForObject(MaKeyKind.activityPlan))
        {
          // The message comes from ActionPlanRes.sActionPlanKeyList.
          throw new MxKeyTypeException(ActionPlanRes.sActionPlanKeyList);
        }
        // Each key gets its own inner sub-filter so its id and number are matched together.
        m_pActionPlanTbl.SubFilterStart(true,false);
        // Value1 is the plan id.
        m_pActionPlanTbl.Plan_Id = planKey.Value1;
        // Value2 must parse as an int, or int.Parse throws FormatException.
        m_pActionPlanTbl.Plan_Number = int.Parse(planKey.Value2);
        // Closes this key's inner sub-filter.
        m_pActionPlanTbl.SubFilterEnd();
      }
      // Closes the outer sub-filter before the select.
      m_pActionPlanTbl.SubFilterEnd();

      // Holds each plan row that unpacks.
      ActionPlanList pReturn = new ActionPlanList();
      try
      {
        // Reads with the filters built above.
        if (m_pActionPlanTbl.Select(0))
        {
          do
          {
            // A new plan object is filled from each row.
            ActionPlan pActionPlan = new ActionPlan();
            
            // Rows that fail to unpack are left out.
            if (pActionPlan.unpack(m_pActionPlanTbl))
            {
              // Adds the unpacked plan.
              pReturn.Add(pActionPlan);
            }
          }
          while (m_pActionPlanTbl.GetNext());
          
          // Closes the select after the last row.
          m_pActionPlanTbl.EndSelect();
        }
        else if (2007 != m_pActionPlanTbl.GetLastEventCode())
        {
          // Only a last event code other than 2007 turns a failed select into an exception.
          throw new MxMaAccessReadException(m_pActionPlanTbl.GetLastEventDesc());
        }
      }
      catch (System.Runtime.InteropServices.COMException eCOM)
      {
        // COM errors are wrapped in MxMaAccessComException.
        throw new MxMaAccessComException(eCOM.ToString());
      }

      // Holds the plans matched by the key list.
      return pReturn;
    }
    #endregion
    /// <summary>
    /// Selects from m_pActionPlanTbl with whatever filters the caller left on it, without clearing.
    /// The counting helper uses the hotlist and appointment views, so the plan table's selection is
    /// not disturbed inside the loop.
    /// </summary>
    private ActionPlanList MakeActionPlanList()
    {
      // Holds each plan row that unpacks.
      ActionPlanList pReturn = new ActionPlanList();
      
      // OptionAccess works out which users' hotlists and calendars the logged-in user may see or
      // modify.
      OptionAccess pOptionAccess = new OptionAccess(m_pMaHost,m_sLoginString);
      // Passes the logged-in user to OptionAccess.
      pOptionAccess.m_pLoggedInUser = m_pLoggedInUser;
      // Passes the sorted user list to OptionAccess.
      pOptionAccess.SetSortedUserList(m_pSortedUserList);
      // Users whose hotlist the logged-in user can see or modify.
      ArrayList pHotlistUsers = pOptionAccess.GetArrayListOfUsersLoggedInUserCanSeeOrModifyHotlistOf(false);
      // Users whose calendar the logged-in user can see or modify.
      ArrayList pCalendarUsers = pOptionAccess.GetArrayListOfUsersLoggedInUserCanSeeOrModifyCalendarOf(false);

      // The user ids taken from the hotlist users.
      ArrayList userKeyHash = new ArrayList();
      // Collects the ids of the hotlist users.
      foreach (OptionListUser user in pHotlistUsers)
      {
        userKeyHash.Add(user.sUserId);
      }
      
      // The user ids taken from the calendar users.
      ArrayList userKeyHashCal = new ArrayList();
      // Collects the ids of the calendar users.
      foreach(OptionListUser user in pCalendarUsers)
      {
        userKeyHashCal.Add(user.sUserId);
      }
      
      try
      {
        // Reads with the caller's filters.
        if (m_pActionPlanTbl.Select(0))
        {
          do
          {
            // A new plan object is filled from each row.
            ActionPlan pActionPlan = new ActionPlan();
            // Rows that fail to unpack are left out.
            if (pActionPlan.unpack(m_pActionPlanTbl))
            {
              // ActivitiesCount ends up 0 or 1: it records whether the plan has any visible
              // activity, not how many.
              pActionPlan.ActivitiesCount = 
                GetTotalActivitiesCount(pActionPlan,userKeyHash,userKeyHashCal);
            
              // Adds the plan with its activity flag set.
              pReturn.Add(pActionPlan);
            }
          }
          while (m_pActionPlanTbl.GetNext());
          
          // Closes the select after the last row.
          m_pActionPlanTbl.EndSelect();
        }
        else if (2007 != m_pActionPlanTbl.GetLastEventCode())
        {
          // Only a last event code other than 2007 turns a failed select into an exception.
          throw new MxMaAccessReadException(m_pActionPlanTbl.GetLastEventDesc());
        }
      }
      catch (System.Runtime.InteropServices.COMException eCOM)
      {
        // COM errors are wrapped in MxMaAccessComException.
        throw new MxMaAccessComException(eCOM.ToString());
      }

      // Holds the plans read under the caller's filters.
      return pReturn;
    }

    /// <summary>
    /// Returns 1 as soon as a hotlist row of the plan is owned by a hotlist user. Otherwise it
    /// returns 1 if a user-owned appointment of the plan is owned by a calendar user, and 0 if
    /// neither is found.
    /// </summary>
    private int GetTotalActivitiesCount(ActionPlan pActionPlan, 
      ArrayList userKeyHash, ArrayList userKeyHashCal)
    {
      // The plan id and number filter both views below.
      string sPlanId = pActionPlan.PlanId.m_sValue;
      int iPlanNumber = pActionPlan.PlanNumber.m_iValue;

      // Cleared at the start so filters from the last plan do not carry over.
      m_pAppointments.Clear();

      //filter for user count
      m_pHotList.Clear();
      // Filters the hotlist on this plan's id and number.
      m_pHotList.Plan_Id = sPlanId;
      m_pHotList.Plan_Number = iPlanNumber;
      // Each visible hotlist user is assigned as an owner inside one sub-filter.
      m_pHotList.SubFilterStart(false,false);
      foreach (string sUserKey in userKeyHash)
      {
        // Assigns this user's id as an owner within the sub-filter.
        m_pHotList.Owner_Id = sUserKey;
      }
      // Closes the owner sub-filter before the select.
      m_pHotList.SubFilterEnd();
      // Closes the select at once, since finding one row is enough.
      if (m_pHotList.Select(0))
      {
        m_pHotList.EndSelect();
        // A matching hotlist row is enough.
        return 1;
      }
      
      //filter for activities
      m_pAppointments.Owner_Type = (int) eOwnerType.tUser;
      // Filters the appointments on this plan's id and number.
      m_pAppointments.Plan_Id = sPlanId;
      m_pAppointments.Plan_Number = iPlanNumber;
      // Each visible calendar user is assigned as an owner inside one sub-filter.
      m_pAppointments.SubFilterStart(false,false);
      foreach (string sUserKey in userKeyHashCal)
      {
        // Assigns this user's id as an owner within the sub-filter.
        m_pAppointments.Owner_Id = sUserKey;
      }
      // Closes the owner sub-filter before the select.
      m_pAppointments.SubFilterEnd();

      // Closes the select at once, since finding one appointment is enough.
      if (m_pAppointments.Select(0))
      {
        // The select is closed before returning.
        m_pAppointments.EndSelect();
      
        //we only need to know 0 or greater than 0
        return 1;
      }
      
      //none found
      return 0;
    }
    
    #region local data functions
    private void DeleteUdfValuesTbl(string sPlanId, int iPlanNumber)
    {
      // Cleared so only the plan id and number filter the delete.
      m_pUDFValuesTbl.Clear();
      // UDF values use Client_Id for the plan id and Contact_Number for the plan number.
      m_pUDFValuesTbl.Client_Id = sPlanId;
      m_pUDFValuesTbl.Contact_Number = iPlanNumber;
      // Every matching row is deleted; with no match, nothing happens.
      if (m_pUDFValuesTbl.Select(0))
      {
        do
        {
          // A failed delete throws MxMaAccessDeleteException, leaving earlier rows already
          // deleted.
          if (!m_pUDFValuesTbl.Delete())
          {
            // Thrown when the table refuses a delete.
            throw new MxMaAccessDeleteException();
          }
        }
        while(m_pUDFValuesTbl.GetNext());
      }
    }

    private void DeleteNotesTbl(string sPlanId, int iPlanNumber)
    {
      // Cleared so only the plan id and number filter the delete.
      m_pNotesTbl.Clear();
      // Notes use Client_Id for the plan id and Contact_Number for the plan number.
      m_pNotesTbl.Client_Id = sPlanId;
      m_pNotesTbl.Contact_Number = iPlanNumber;
      // Every matching note is deleted; with no match, nothing happens.
      if (m_pNotesTbl.Select(0))
      {
        do
        {
          // A failed delete throws MxMaAccessDeleteException, leaving earlier notes already
          // deleted.
          if (!m_pNotesTbl.Delete())
          {
            // Thrown when the table refuses a delete.
            throw new MxMaAccessDeleteException();
          }
        }
        while(m_pNotesTbl.GetNext());
      }
    }
    #endregion

    #region IDisposable support, ones that are used in lieu of a destructor
    /// <summary>
    /// Called to release resources.
    /// </summary>
    /// <param name="disposing"> true when called from Dispose().</param>
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected override void Dispose(bool disposing)
    {
      // Only an explicit Dispose releases the COM members; the finalizer path hands straight to
      // the base.
      if (disposing)
      {
        try
        {
          // Clears two of the objects and releases all seven.
          DisposeObjectMembers();
        }
        finally
        {
          // Runs even if releasing a member throws.
          base.Dispose (true);
        }
      }
      else
      {
        // The finalizer path does not touch the COM members.
        base.Dispose (false);
      }
    }

    /// <summary>
    /// The view and table are cleared before their references are released with MxAccess.ReleaseComObject.
    /// </summary>
    private void DisposeObjectMembers()
    {
      // If a release throws, the later releases are skipped, and Dispose still reaches the base
      // through its finally.
      m_pAppointments.Clear();
      m_pActionPlanTbl.Clear();
      // Each of the seven COM objects is released with MxAccess.ReleaseComObject.
      MxAccess.ReleaseComObject(m_pAppointments);
      MxAccess.ReleaseComObject(m_pHotList);
      MxAccess.ReleaseComObject(m_pActionPlanTbl);
      MxAccess.ReleaseComObject(m_pActionPlanTemplateTbl);
      MxAccess.ReleaseComObject(m_pActionTemplateTbl);
      MxAccess.ReleaseComObject(m_pNotesTbl);
      MxAccess.ReleaseComObject(m_pUDFValuesTbl);
    }
    #endregion
  }
}
