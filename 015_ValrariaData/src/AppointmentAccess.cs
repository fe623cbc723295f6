using System.Collections;
using System.Collections.Generic;
using BridaTix;
using System.Runtime.InteropServices;
using System;

namespace Valraria.Data {
	/// <summary>
	/// The AppointmentAccess class provides access to Appointments and AbEntries stored in the database.
	/// </summary>
	public partial class AppointmentAccess : MxAbAccessFiscal {

		//
		// Internal Global Variables
		//
		internal string			m_sContextText;
		internal double m_dContextValue;
    internal string m_sContextKey;

    //
    // Private Global Variables
    //
		IAppointments			m_pAppointments;
		IAppointmentsTbl			m_pAppointmentsTbl;
		IResources				m_pResources;
		IUsers					m_pUsers;
		AppMemberList			m_pUserMembers;
		AppMemberList			m_pResourceMembers;
		AppMemberList			m_pLocationMembers;
		Hashtable				m_pUserTable;
		string					m_sCurrentUserId;
		string					m_sOwnerFilter;
		Hashtable				m_pCache;
		ArrayList				m_pSortedUserList;
		ArrayList				m_pVisibleUsers;
		System.Collections.Generic.HashSet<string> m_pKeySet;
		bool					m_bIncludeOverdue;

		//
		// Constructor
        //
		/// <summary>
		/// Constructor for the AppointmentAccess class.
		/// </summary>
		/// <param name="pMaHost">An IMaHost for the Valraria
		/// database.</param>
		/// <param name="sLoginString">A login string to use with the IMaHost.</param>
		public AppointmentAccess(IMaHost pMaHost, string sLoginString) {
			// Stays false until every field is set, so a failure anywhere in the try disposes the
			// base part before the exception leaves the constructor.
			bool bOk = false;
			try {
				InitAbFields (ref pMaHost, sLoginString);

				m_pAppointments = pMaHost.CreateObject("MaAccess.Appointments", sLoginString) as IAppointments;
				m_pAppointmentsTbl = pMaHost.CreateObject("MaAccess.AppointmentsTbl", sLoginString) as IAppointmentsTbl;
				m_pResources = pMaHost.CreateObject("MaAccess.Resources", sLoginString) as IResources;
				m_pUsers = pMaHost.CreateObject("MaAccess.Users", sLoginString) as IUsers;

				this.m_pUserMembers = new AppMemberList();
				this.m_pResourceMembers = new AppMemberList();
				this.m_pLocationMembers = new AppMemberList();
        this.m_pUserTable = new Hashtable();
				this.m_pCache = new Hashtable();
        this.m_sCurrentUserId = this.GetLoggedInUserId();
				this.m_sOwnerFilter = "";
				this.m_pSortedUserList = null;
				this.m_pVisibleUsers = null;
				this.m_pKeySet = null;
        this.m_sContextText = "";
				this.m_sContextKey = null;
				this.m_dContextValue = (double)0;
				bOk = true;
			} finally {
				if (!bOk) {
					base.Dispose(true);
				}
      }
		}

		/// <summary>
		/// Clears the filters and releases the COM objects used by this class.
		/// </summary>
		private void ReleaseComObjects() {
			// Each filter object is cleared before it is handed to MxAccess.ReleaseComObject, so no filter state
			// stays on it.
			IAppointments pAppointments = m_pAppointments;
			pAppointments.Clear();

			IAppointmentsTbl pAppointmentsTbl = m_pAppointmentsTbl;
			pAppointmentsTbl.Clear();

			MxAccess.ReleaseComObject(m_pAppointments);
			MxAccess.ReleaseComObject(m_pAppointmentsTbl);
			MxAccess.ReleaseComObject(m_pResources);
			MxAccess.ReleaseComObject(m_pUsers);
		}

    //
    // Public Class Methods
    //

    /// <summary>
    /// Return an empty list of appointments.
    /// </summary>
    /// <param name="sSearchString">The search string (not used).</param>
    /// <param name="iMaxRecords">The maximum number of records (not used).</param>
    /// <returns>An empty list of Appointment objects.</returns>
    public AppointmentList ReadList(string sSearchString, int iMaxRecords)
    {
      // Both ReadList overloads ignore their arguments and always return an empty list.
      return new AppointmentList();
    }

    /// <summary>
    /// Return an empty list of appointments.
    /// </summary>
    /// <param name="sSearchString">The search string (not used).</param>
    /// <returns>An empty list of Appointment objects.</returns>
    public AppointmentList ReadList(string sSearchString)
    {
      return new AppointmentList();
    }

    /// <summary>
    /// Return a list of appointments from a list of entry keys.
    /// </summary>
    /// <param name="appointmentKeys">An ArrayList of appointment keys to return, in order.</param>
    /// <param name="sStartDate">The start date for the generated list of events.</param>
    /// <param name="sEndDate">The end date for the generated list of events.</param>
    /// <returns>The list of Appointment objects.</returns>
    public AppointmentList ReadListRefresh(ArrayList appointmentKeys, string sStartDate, string sEndDate)
    {
      AppointmentList appointmentList = new AppointmentList();
      foreach (object key in appointmentKeys)
      {
        // Each key is read on its own with empty owner and parent keys, and the results are
        // appended in key order. A key that matches nothing adds nothing.
        string appointmentKey = key.ToString();
        // The seven-argument overload passes an empty plan list and turns off the contact
        // appointments option.
        foreach (Appointment appointment in this.ReadListSpecial(appointmentKey, "", "", sStartDate, sEndDate, false, 0))
        {
          appointmentList.Add(appointment);
        }
      }
      return appointmentList;
    }

    /// <summary>
    /// Return a list of appointments from a list of entry keys.
    /// </summary>
    /// <param name="appointmentKeys">An ArrayList of appointment keys to return,
    /// in order.</param>
    /// <returns>The list of Appointment objects.</returns>
    public AppointmentList ReadListRefresh(ArrayList appointmentKeys)
    {
      // Empty start and end dates skip the date filter entirely.
      return this.ReadListRefresh(appointmentKeys, "", "");
    }

    /// <summary>
    /// Return a list of appointments with optional filters.
    /// </summary>
    /// <param name="sAppointmentKey">
    /// An appointment key to filter on.  If the length is zero, the filter will
    /// be skipped.
    /// </param>
    /// <param name="sOwnerKey">
    /// An owner key to filter on.  If the length is zero, the filter will be
    /// skipped.
    /// </param>
    /// <param name="sParentKey">An AbEntry key.</param>
    /// <param name="PlanKeys">An ArrayList of Plan keys to filter on.</param>
    /// <param name="sStartDateTime">A start date filter (inclusive).</param>
    /// <param name="sEndDateTime">An end date filter (inclusive).</param>
    /// <param name="bDontShowCompleted">
    /// A boolean indicating Actions displayed are not completed.
    /// </param>
    /// <param name="IncludeContactAppointments">
    /// A boolean indicating that the appointments of all contacts of the parent
    /// entry are included.
    /// </param>
    /// <param name="iMaxRecords">The maximum number of records (not used).</param>
    /// <returns>The list of Appointment objects.</returns>
    public AppointmentList ReadListSpecial(string sAppointmentKey, string sOwnerKey, string sParentKey, ArrayList PlanKeys, string sStartDateTime, string sEndDateTime, [MarshalAs(UnmanagedType.U1)] bool bDontShowCompleted, [MarshalAs(UnmanagedType.U1)] bool IncludeContactAppointments, int iMaxRecords)
    {
      string ownerUserId = "";
      string ownerGroupId = "";
      string appointmentOwnerId = "";
      AppointmentList appointmentList = new AppointmentList();

      // The visible users are fetched once and kept in m_pVisibleUsers for the life of this
      // object, so later calls reuse the first list.
      OptionAccess optionAccess = new OptionAccess(m_pMaHost, m_sLoginString);
      optionAccess.SetSortedUserList(this.m_pSortedUserList);
      if (this.m_pVisibleUsers == null)
        this.m_pVisibleUsers = optionAccess.GetArrayListOfUsersLoggedInUserCanSeeOrModifyCalendarOf(true);
      ArrayList visibleUsers = this.m_pVisibleUsers;
      Hashtable userTable = new Hashtable();
      for (int i = 0; i < visibleUsers.Count; i++)
      {
        OptionListUser user = visibleUsers[i] as OptionListUser;
        // Hashtable.Add throws if the same user id shows up twice in the visible list.
        userTable.Add((object)user.sUserId, (object)user);
      }
      bool isGroupOwner = false;
      try
      {
        // The shared filter object keeps its state between calls, so it is cleared before any new
        // filter is built.
        this.m_pAppointments.Clear();
        if (bDontShowCompleted)
          this.m_pAppointments.Completed = 0;
        // The date filter is applied only when both bounds are given. If just one is given, no
        // date filter is applied.
        if (0 < sStartDateTime.Length && 0 < sEndDateTime.Length)
        {
          // The start is parsed with the invariant culture. A string that does not parse throws
          // FormatException, which the COMException handler does not catch.
          DateTime dateTime = DateTime.Parse(sStartDateTime, (IFormatProvider)System.Globalization.CultureInfo.InvariantCulture);
          // end_time must be at least one second after the start, so an appointment that ends
          // exactly at the start is left out. For example, a start of 09:00:00 gives an end_time
          // lower bound of 09:00:01.
          DateTime minimumEndTime = dateTime.AddSeconds(1.0);
          this.m_pAppointments.SubFilterStart(false, false);
          this.m_pAppointments.SetRange("occurs", (object)sStartDateTime, (object)MxDateTime.ToSearchString(sEndDateTime));
          if (this.m_bIncludeOverdue)
          {
            // The overdue branch is nested inside the date group, and it is closed before the
            // end_time range is added.
            this.m_pAppointments.SubFilterStart(true, false);
            this.m_pAppointments.SetMaxValue("occurs", (object)MxDateTime.ToSearchString(sStartDateTime), true);
            this.m_pAppointments.Completed = 0;
            this.m_pAppointments.SubFilterEnd();
          }
          // The end_time bound is formatted as "yyyy-MM-dd HH:mm:ss" no matter how sStartDateTime
          // was written.
          this.m_pAppointments.SetRange("end_time", (object)minimumEndTime.ToString("yyyy-MM-dd HH:mm:ss"), (object)MxDateTime.ToSearchString(sEndDateTime));
          this.m_pAppointments.SubFilterEnd();
        }
        if (0 < sOwnerKey.Length)
        {
          MxKey mxKey = new MxKey(sOwnerKey);
          if (mxKey.IsForObject("User"))
          {
            ownerUserId = mxKey.Value;
          }
          else
          {
            // Only user, group and UserTeam owner keys are accepted. Any other key type
            // throws.
            if (!mxKey.IsForObject(MxKey.GROUP_TAG) && !mxKey.IsForObject("UserTeam"))
              throw new MxKeyTypeException(sOwnerKey);
            isGroupOwner = true;
            ownerGroupId = mxKey.Value;
          }
        }
        if (0 < sAppointmentKey.Length)
        {
          MxKey mxKey = new MxKey(sAppointmentKey);
          if (mxKey.IsForObject("APPOINTMENT"))
          {
            string appointmentId = mxKey.Value1;
            // Convert.ToInt32 throws if Value2 is not numeric.
            int appointmentNumber = Convert.ToInt32(mxKey.Value2);
            appointmentOwnerId = mxKey.Value3;
            this.m_pAppointments.Appointment_Id = appointmentId;
            this.m_pAppointments.Appointment_Number = appointmentNumber;
          }
          else
            throw new MxKeyTypeException(sAppointmentKey);
        }
        // Set when both a parent and plans are given. It wraps the parent and plan filters in one
        // outer group, which is closed after the plan block.
        bool parentAndPlanGroup = false;
        if (0 < sParentKey.Length)
        {
          if (0 < PlanKeys.Count)
          {
            this.m_pAppointments.SubFilterStart(false, false);
            parentAndPlanGroup = true;
          }
          MxKey parentKey = new MxKey(sParentKey);
          if (parentKey.IsForObject("AbEntry") || parentKey.IsForObject("AbMemb") || parentKey.IsForObject("AbCInfo") || parentKey.IsForObject("AbClient"))
          {
            string clientId = parentKey.Value1;
            int contactNumber = int.Parse(parentKey.Value2);
            this.m_pAppointments.SubFilterStart(true, false);
            this.m_pAppointments.Client_Id = clientId;
            // For AbClient keys, or when contact appointments are not wanted, the filter narrows
            // to the single contact number. Otherwise every contact of the client matches.
            if (!IncludeContactAppointments || parentKey.IsForObject("AbClient"))
            {
              this.m_pAppointments.Contact_Number = contactNumber;
            }
            this.m_pAppointments.SubFilterEnd();
          }
          else if (parentKey.IsForObject("CustomEntry") || parentKey.IsForObject("AbLInfo") || parentKey.IsForObject("AbLMemb"))
          {
            string masterId = parentKey.Value1;
            int masterNumber = int.Parse(parentKey.Value2);
            this.m_pAppointments.SubFilterStart(true, false);
            this.m_pAppointments.Master_Id = masterId;
            this.m_pAppointments.Master_Number = masterNumber;
            this.m_pAppointments.SubFilterEnd();
          }
          else
          {
            if (!parentKey.IsForObject("AbLead"))
              throw new MxKeyTypeException(sParentKey);
            string leadId = parentKey.Value1;
            int leadNumber = int.Parse(parentKey.Value2);
            this.m_pAppointments.SubFilterStart(true, false);
            this.m_pAppointments.Lead_Id = leadId;
            this.m_pAppointments.Lead_Number = leadNumber;
            this.m_pAppointments.SubFilterEnd();
          }
        }
        // A single "Firm" entry is not a Plan key. It filters on the parent as master record
        // instead, and it requires a parent key.
        if (PlanKeys.Count == 1 && PlanKeys[0].ToString().Equals("Firm"))
        {
          if (0 < sParentKey.Length)
          {
            MxKey parentKey = new MxKey(sParentKey);
            string masterId = parentKey.Value1;
            int masterNumber = int.Parse(parentKey.Value2);
            this.m_pAppointments.SubFilterStart(true, false);
            this.m_pAppointments.Master_Id = masterId;
            this.m_pAppointments.Master_Number = masterNumber;
            this.m_pAppointments.SubFilterEnd();
          }
          else
            throw new MxKeyTypeException(sParentKey);
        }
        else if (0 < PlanKeys.Count)
        {
          this.m_pAppointments.SubFilterStart(false, false);
          foreach (string planKey in PlanKeys)
          {
            // Every plan key must be a non-empty Plan key, or the whole read fails.
            if (0 >= planKey.Length)
              throw new MxKeyTypeException("Plan.ReadListSpecial() - Invalid Plan properties in the Plan array.  Should not be zero in length.");
            MxKey mxKey = new MxKey(planKey);
            if (!mxKey.IsForObject("Plan"))
              throw new MxKeyTypeException(planKey);
            string planId = mxKey.Value1;
            int planNumber = int.Parse(mxKey.Value2);
            this.m_pAppointments.SubFilterStart(true, false);
            this.m_pAppointments.Plan_Id = planId;
            this.m_pAppointments.Plan_Number = planNumber;
            this.m_pAppointments.SubFilterEnd();
          }
          this.m_pAppointments.SubFilterEnd();
        }
        if (parentAndPlanGroup)
          this.m_pAppointments.SubFilterEnd();
        // The three sort orders keep rows of the same owner together in time order. The merge test
        // below depends on this order.
        this.m_pAppointments.SetSortOrder("owner");
        this.m_pAppointments.SetSortOrder("occurs");
        this.m_pAppointments.SetSortOrder("created");
        if (this.m_pAppointments.Select(0))
        {
          int lastType = -1;
          string lastDate = "";
          string appDate = lastDate;
          Appointment appointment = (Appointment)null;
          do
          {
            string ownerId = this.m_pAppointments.Owner_Id;
            bool canView = false;
            if (0 < ownerUserId.Length)
            {
              // The row owner is compared against the upper-cased requested id, so a match
              // requires Owner_Id to be stored in upper case.
              if (0 == ownerId.CompareTo(ownerUserId.ToUpper()))
                canView = true;
            }
            else if (sAppointmentKey.Length == 0)
            {
              // && binds tighter than ||, so group ownership applies only to Owner_Type 0. The
              // current user's own rows qualify whatever the owner type.
              if (isGroupOwner && this.m_pAppointments.Owner_Type == 0 || this.m_sCurrentUserId == ownerId)
              {
                if (userTable.ContainsKey((object)ownerId))
                  canView = true;
              }
            }
            // A row owned by the user named in the appointment key is always viewable.
            if (0 == ownerId.CompareTo(appointmentOwnerId.ToUpper()))
              canView = true;
            appDate = this.m_pAppointments.App_Date;
            // Consecutive rows with the same non-zero Type and the same App_Date are merged into
            // the previous appointment. Rows of Type 0 always start a new appointment.
            if (appointment != null && 0 != this.m_pAppointments.Type && lastType == this.m_pAppointments.Type && 0 == lastDate.CompareTo(appDate))
            {
              appointment.FindIAppointmentsRecord(this.m_pAppointments, this, true, canView);
            }
            else
            {
              appointment = new Appointment();
              if (0 != sAppointmentKey.Length && m_bPopulateFieldLabels)
              {
                appointment.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);
              }
              appointment.FindIAppointmentsRecord(this.m_pAppointments, this, true, canView);
              // Modifiability is worked out afresh below for each new appointment.
              appointment.IsModifiable = false;
              appointmentList.Add(appointment);
            }
            // Company and lead links are collected only from rows with Owner_Type 0.
            if (0 < this.m_pAppointments.Client_Id.Length && 0 == this.m_pAppointments.Owner_Type)
            {
              MxKey entryKey = new MxKey();
              // Record_Type "3" maps to AbMemb, "5" to AbCInfo, "100" and "101" to AbClient, and
              // anything else to AbEntry.
              if (0 == this.m_pAppointments.Record_Type.CompareTo("3"))
                entryKey.ObjectName = "AbMemb";
              else if (0 == this.m_pAppointments.Record_Type.CompareTo("5"))
                entryKey.ObjectName = "AbCInfo";
              else if (0 != this.m_pAppointments.Record_Type.CompareTo("100") && 0 != this.m_pAppointments.Record_Type.CompareTo("101"))
                entryKey.ObjectName = "AbEntry";
              else
                entryKey.ObjectName = "AbClient";
              // The key value is Client_Id^Contact_Number; for example, client "X" with contact 2
              // gives "X^2".
              entryKey.Value = string.Concat(this.m_pAppointments.Client_Id, "^", Convert.ToString(this.m_pAppointments.Contact_Number));
              string entryKeyText = entryKey.ToString();
              // The name is added only together with a new key, so m_pAbEntryKeys and
              // m_pAbEntryNames stay index-aligned.
              if (!appointment.m_pAbEntryKeys.Contains(entryKeyText))
              {
                appointment.m_pAbEntryKeys.Add(entryKeyText);
                string entryName = this.m_pAppointments.Name;
                if (0 < this.m_pAppointments.First_Name.Length)
                  entryName = entryName + "," + this.m_pAppointments.First_Name;
                appointment.m_pAbEntryNames.Add(entryName);
              }
              ((IDisposable)entryKey).Dispose();
            }
            if (0 < this.m_pAppointments.Lead_Id.Length && 0 == this.m_pAppointments.Owner_Type)
            {
              MxKey mxKey = new MxKey();
              mxKey.ObjectName = "AbLead";
              mxKey.Value = string.Concat(this.m_pAppointments.Lead_Id, "^", Convert.ToString(this.m_pAppointments.Lead_Number));
              string leadKeyText = mxKey.ToString();
              if (!appointment.m_pLeadKeys.Contains(leadKeyText))
                appointment.m_pLeadKeys.Add(leadKeyText);
              ((IDisposable)mxKey).Dispose();
            }
            // A non-private appointment is editable if its owner is a visible user. A private one
            // is editable only by its owner.
            if (!appointment.IsModifiable && canView)
            {
              if (appointment.Private.m_iValue == 0)
                appointment.IsModifiable = userTable.ContainsKey((object)ownerId);
              else
                appointment.IsModifiable = ownerId.CompareTo(this.m_sCurrentUserId) == 0;
            }
            // The same rule also applies to rows that were not viewable, but only when neither an
            // owner nor an appointment key is given.
            if (!appointment.IsModifiable && 0 == ownerUserId.Length && sAppointmentKey.Length == 0)
            {
              if (appointment.Private.m_iValue == 0)
                appointment.IsModifiable = userTable.ContainsKey((object)ownerId);
              else
                appointment.IsModifiable = ownerId.CompareTo(this.m_sCurrentUserId) == 0;
            }
            lastType = this.m_pAppointments.Type;
            lastDate = appDate;
          }
          while (this.m_pAppointments.GetNext());
          // At this point appointment is the last one built, because the loop ran at least once
          // after a successful Select. This rule applies only to that appointment.
          if (!appointment.IsModifiable && appointmentOwnerId.CompareTo(ownerUserId) != 0 && 0 < sAppointmentKey.Length)
          {
            // For another user's private appointment, editability depends only on whether the
            // current user is in the visible list.
            if (appointmentOwnerId.CompareTo(this.m_sCurrentUserId) != 0 && appointment.Private.m_iValue == 1)
            {
              appointment.IsModifiable = userTable.ContainsKey((object)this.m_sCurrentUserId);
            }
            else
            {
              appointment.IsModifiable = userTable.ContainsKey((object)appointmentOwnerId.ToUpper()) || userTable.ContainsKey((object)this.m_sCurrentUserId);
            }
          }
          this.m_pAppointments.EndSelect();
        }
      }
      catch (COMException ex)
      {
        // A COM failure is rethrown with the full exception text. Other exception types pass
        // through unchanged.
        throw new MxMaAccessComException(ex.ToString());
      }

      //
      // Filter the appointments on the requested owner.
      //
      if (0 < ownerUserId.Length)
      {
        AppointmentList ownerList = new AppointmentList();
        for (int i = 0; i < appointmentList.Count; i++)
        {
          Appointment current = appointmentList[i];
          string currentOwnerId = current.OwnerId.m_sValue;
          if (0 == currentOwnerId.ToUpper().CompareTo(ownerUserId.ToUpper()))
            ownerList.Add(current);
        }
        appointmentList = ownerList;
      }
      else if (0 < ownerGroupId.Length)
      {
        MxKey ownerKey = new MxKey(sOwnerKey);
        AppointmentList groupList = new AppointmentList();
        if (ownerKey.IsForObject(MxKey.GROUP_TAG))
        {
          for (int i = 0; i < appointmentList.Count; i++)
          {
            Appointment current = appointmentList[i];
            for (int j = 0; j < current.m_pLocations.Count; j++)
            {
              // A location may be an AppMember or some other object. Both are matched against the
              // group id, ignoring case.
              if (current.m_pLocations[j].GetType().Equals(typeof(AppMember)))
              {
                if (0 == (current.m_pLocations[j] as AppMember).Id.ToString().ToUpper().CompareTo(ownerGroupId.ToUpper()))
                {
                  groupList.Add(current);
                  break;
                }
              }
              else if (0 == current.m_pLocations[j].ToString().ToUpper().CompareTo(ownerGroupId.ToUpper()))
              {
                groupList.Add(current);
                break;
              }
            }
          }
        }
        else
        {
          for (int i = 0; i < appointmentList.Count; i++)
          {
            Appointment current = appointmentList[i];
            // A UserTeam owner is matched against the appointment resources rather than the
            // locations.
            for (int j = 0; j < current.m_pResources.Count; j++)
            {
              if (0 == current.m_pResources[j].Id.ToString().ToUpper().CompareTo(ownerGroupId.ToUpper()))
              {
                groupList.Add(current);
                break;
              }
            }
          }
        }
        appointmentList = groupList;
      }
      else
      {
        AppointmentList userList = new AppointmentList();
        for (int i = 0; i < appointmentList.Count; i++)
        {
          Appointment current = appointmentList[i];
          // With no owner key, only appointments that have at least one user are kept.
          if (current.m_pUsers.Count > 0)
            userList.Add(current);
        }
        appointmentList = userList;
      }

      // ProcessOptionList and ComposeParentKeys run only on the appointments that survived the owner filtering.
      for (int i = 0; i < appointmentList.Count; i++)
      {
        Appointment current = appointmentList[i];
        current.ProcessOptionList();
        current.ComposeParentKeys();
      }

      //
      // For a single appointment key, keep only the occurrence of its owner.
      //
      if (0 < appointmentOwnerId.Length && 0 < appointmentList.Count)
      {
        Appointment appointment = null;
        foreach (Appointment appointment1 in appointmentList)
        {
          if (0 == appointment1.OwnerId.ToString().ToUpperInvariant().CompareTo(appointmentOwnerId.ToUpperInvariant()))
          {
            appointment = appointment1;
            break;
          }
        }
        appointmentList = new AppointmentList();
        if (null != appointment)
          appointmentList.Add(appointment);
      }
      return appointmentList;
    }

    /// <summary>
		/// Return a list of appointments with optional filters.
		/// </summary>
		/// <param name="sAppointmentKey">
		/// An appointment key to filter on.  If the length is zero, the filter will
		/// be skipped.
		/// </param>
		/// <param name="sOwnerKey">
		/// An owner key to filter on.  If the length is zero, the filter will be
		/// skipped.
		/// </param>
		/// <param name="sParentKey">An AbEntry key.</param>
		/// <param name="PlanKeys">An ArrayList of Plan keys to filter on.</param>
		/// <param name="sStartDateTime">A start date filter (inclusive).</param>
		/// <param name="sEndDateTime">An end date filter (inclusive).</param>
		/// <param name="bDontShowCompleted">
		/// A boolean indicating Actions displayed are not completed.
		/// </param>
		/// <param name="iMaxRecords">The maximum number of records (not used).</param>
		/// <returns>The list of Appointment objects.</returns>
		public AppointmentList ReadListSpecial(string sAppointmentKey, string sOwnerKey, string sParentKey, ArrayList PlanKeys, string sStartDateTime, 
				string sEndDateTime, [MarshalAs(UnmanagedType.U1)] bool bDontShowCompleted, int iMaxRecords) {
			return ReadListSpecial(sAppointmentKey, sOwnerKey, sParentKey, PlanKeys, sStartDateTime, sEndDateTime, 
				bDontShowCompleted, false, iMaxRecords);
		}

		/// <summary>
		/// Return a list of appointments that include the supplied PlanKey with optional filters.
		/// </summary>
		/// <param name="sAppointmentKey">
		/// An appointment key to filter on.  If the length is zero, the filter will
		/// be skipped.
		/// </param>
		/// <param name="sOwnerKey">
		/// An owner key to filter on.  If the length is zero, the filter will be
		/// skipped.
		/// </param>
		/// <param name="sParentKey">An AbEntry key.</param>
		/// <param name="sPlanKey">A PlanKey used to filter.  If the length is zero, the filter will be skipped.</param>
		/// <param name="sStartDateTime">A start date filter (inclusive).</param>
		/// <param name="sEndDateTime">An end date filter (inclusive).</param>
		/// <param name="bDontShowCompleted">
		/// A boolean indicating Actions displayed are not completed.
		/// </param>
		/// <param name="iMaxRecords">The maximum number of records (not used).</param>
		/// <returns>The list of Appointment objects.</returns>
		public AppointmentList ReadListSpecial(string sAppointmentKey, string sOwnerKey, string sParentKey, string sPlanKey, string sStartDateTime,
				string sEndDateTime, [MarshalAs(UnmanagedType.U1)] bool bDontShowCompleted, int iMaxRecords)
		{
			ArrayList planKeys = new ArrayList();
			// The loop runs at most once, so the plan list holds the key only when it is
			// non-empty.
			int i = 0, j = sPlanKey.Length;

			while( i < j )
			{
				planKeys.Add( sPlanKey );
				break;
			}
			return ReadListSpecial(sAppointmentKey, sOwnerKey, sParentKey, planKeys, sStartDateTime, sEndDateTime, bDontShowCompleted, iMaxRecords);
		}


		/// <summary>
		/// Return a list of appointments with optional filters.
		/// </summary>
		/// <param name="sAppointmentKey">
		/// An appointment key to filter on.  If the length is zero, the filter will
		/// be skipped.
		/// </param>
		/// <param name="sOwnerKey">
		/// An owner key to filter on.  If the length is zero, the filter will be
		/// skipped.
		/// </param>
		/// <param name="sParentKey">An AbEntry key.</param>
		/// <param name="sStartDateTime">A start date filter (inclusive).</param>
		/// <param name="sEndDateTime">An end date filter (inclusive).</param>
		/// <param name="bDontShowCompleted">
		/// A boolean indicating Actions displayed are not completed.
		/// </param>
		/// <param name="iMaxRecords">The maximum number of records (not used).</param>
		/// <returns>The list of Appointment objects.</returns>
		public AppointmentList ReadListSpecial(string sAppointmentKey, string sOwnerKey, string sParentKey, 
				string sStartDateTime, string sEndDateTime, [MarshalAs(UnmanagedType.U1)] bool bDontShowCompleted, int iMaxRecords) {
			ArrayList PlanKeys = new ArrayList();

			return ReadListSpecial(sAppointmentKey, sOwnerKey, sParentKey, PlanKeys, sStartDateTime, sEndDateTime, 
				bDontShowCompleted, iMaxRecords);
		}

		/// <summary>
		/// Return the list of appointments of a single owner for a work day.
		/// </summary>
		/// <param name="sOwnerKey">
		/// A User, UserGroup or UserTeam key to filter on.  It must not be empty.
		/// </param>
		/// <param name="sStartDateTime">A start date filter (inclusive).</param>
		/// <param name="sEndDateTime">An end date filter (inclusive).</param>
		/// <param name="bDontShowCompleted">
		/// A boolean indicating Actions displayed are not completed.
		/// </param>
		/// <param name="iMaxRecords">The maximum number of records (not used).</param>
		/// <returns>The list of Appointment objects.</returns>
		public AppointmentList ReadListForMyWorkDay(string sOwnerKey, string sStartDateTime, string sEndDateTime, 
				[MarshalAs(UnmanagedType.U1)] bool bDontShowCompleted, int iMaxRecords) {
			AppointmentList appointmentList = (AppointmentList)null;
            string ownerId = "";

			appointmentList = new AppointmentList();
			try {
				//
				// Build the appointment filters.
				//
				this.m_pAppointments.Clear();
				// This date filter has the same shape as in ReadListSpecial, with the same
				// one-second end_time offset.
				if (0 < sStartDateTime.Length && 0 < sEndDateTime.Length) {
					DateTime minimumEndTime = DateTime.Parse(sStartDateTime, System.Globalization.CultureInfo.InvariantCulture).AddSeconds(1.0);
					this.m_pAppointments.SubFilterStart(false, false);
					this.m_pAppointments.SetRange("occurs", sStartDateTime, MxDateTime.ToSearchString(sEndDateTime));
					this.m_pAppointments.SetRange("end_time",  minimumEndTime.ToString("yyyy-MM-dd HH:mm:ss"), MxDateTime.ToSearchString(sEndDateTime));
					this.m_pAppointments.SubFilterEnd();

					// Inside this group, not-completed appointments must occur at the end bound
					// itself.
					if (bDontShowCompleted) {
						this.m_pAppointments.SubFilterStart(false, false);
						this.m_pAppointments.Completed = 0;

						DateTime endBoundMinimumEndTime = DateTime.Parse(sEndDateTime, System.Globalization.CultureInfo.InvariantCulture).AddSeconds(1.0);
						this.m_pAppointments.SetRange("occurs", sEndDateTime, MxDateTime.ToSearchString(sEndDateTime));
						this.m_pAppointments.SetRange("end_time",  endBoundMinimumEndTime.ToString("yyyy-MM-dd HH:mm:ss"), MxDateTime.ToSearchString(sEndDateTime));

						this.m_pAppointments.SubFilterEnd();
					}
				}
	
				//
				// Build the owner filter.
				//
				if (0 == sOwnerKey.Length) {
					// An empty owner key throws. A key of any other type leaves ownerId empty, and
					// that empty value is still set as the owner filter.
					throw new MxKeyTypeException(sOwnerKey);
				}
				else {
					MxKey ownerKey = new MxKey(sOwnerKey);

					if (ownerKey.IsForObject("User")) {
            ownerId = ownerKey.Value;
					}
          else if (ownerKey.IsForObject(MxKey.GROUP_TAG)) {
            ownerId = ownerKey.Value;
          }
          else if (ownerKey.IsForObject("UserTeam")) {
            ownerId = ownerKey.Value;
					}
				}
        this.m_pAppointments.Owner_Id = ownerId;

				//
				// Retrieve the data.
				//
				this.m_pAppointments.SetSortOrder("owner");
				this.m_pAppointments.SetSortOrder("occurs");
				ArrayList seenAppointmentKeys = new ArrayList();
				if (this.m_pAppointments.Select(0)) {
					Appointment appointmentFound = (Appointment)null;
					do {
						// Rows are de-duplicated by Id^Number. A repeat row only adds its company
						// and lead keys to the appointment already built.
						string appKey = string.Concat(this.m_pAppointments.Appointment_Id, "^", this.m_pAppointments.Appointment_Number);
						if(!seenAppointmentKeys.Contains(appKey))
            {
							seenAppointmentKeys.Add(appKey);
							appointmentFound = new Appointment();
							appointmentFound.FindIAppointmentsRecord(this.m_pAppointments, this, true, true);
							// Errors while building the company and lead keys are swallowed, so
							// the appointment is still added without them.
							try
							{
								string clientId = this.m_pAppointments.Client_Id;
								string contactNumber = Convert.ToString(this.m_pAppointments.Contact_Number);
								if (0 < clientId.Length)
								{
									MxKey mxKey = new MxKey();
									mxKey.ObjectName = "AbEntry";
									mxKey.Value = clientId + "^" + contactNumber;
									appointmentFound.m_pAbEntryKeys.Add((object)mxKey.ToString());
								}
								string leadId = this.m_pAppointments.Lead_Id;
								string leadNumber = Convert.ToString(this.m_pAppointments.Lead_Number);
								if (0 < leadId.Length)
								{
									MxKey mxKey = new MxKey();
									mxKey.ObjectName = "AbLead";
									mxKey.Value = leadId + "^" + leadNumber;
									appointmentFound.m_pLeadKeys.Add((object)mxKey.ToString());
								}
							}
							catch (Exception)
							{
							}
							appointmentFound.IsModifiable = false;
							appointmentList.Add(appointmentFound);
						}
						else
						{
							// The existing appointment is found by a linear scan that compares the
							// same Id^Number form.
							foreach (Appointment appointment in appointmentList)
							{
								string key = string.Concat(appointment.AppointmentId.ToString(), "^", appointment.AppointmentNumber.ToString());
								if (0 == appKey.CompareTo(key))
								{
									string clientId = this.m_pAppointments.Client_Id;
									string contactNumber = Convert.ToString(this.m_pAppointments.Contact_Number);
									if (0 < clientId.Length)
									{
										MxKey mxKey = new MxKey();
										mxKey.ObjectName = "AbEntry";
										mxKey.Value = clientId + "^" + contactNumber;
										if (!appointment.m_pAbEntryKeys.Contains((object)mxKey.ToString()))
											appointment.m_pAbEntryKeys.Add((object)mxKey.ToString());
									}
									string leadId = this.m_pAppointments.Lead_Id;
									string leadNumber = Convert.ToString(this.m_pAppointments.Lead_Number);
									if (0 < leadId.Length)
									{
										MxKey mxKey = new MxKey();
										mxKey.ObjectName = "AbLead";
										mxKey.Value = leadId + "^" + leadNumber;
										if (!appointment.m_pLeadKeys.Contains((object)mxKey.ToString()))
											appointment.m_pLeadKeys.Add((object)mxKey.ToString());
									}
								}
							}
						}
						// This runs on every row, so whichever appointment was built most recently
						// is marked editable.
						appointmentFound.IsModifiable = true;
					}
					while (this.m_pAppointments.GetNext());
					this.m_pAppointments.EndSelect();
				}
			}
			catch (COMException ex) {
				throw new MxMaAccessComException(ex.ToString());
			}
			return appointmentList;
		}


    /// <summary>
    /// Return the list of AbEntry keys that are associated with the given
    /// appointment key.
    /// </summary>
    /// <param name="appointmentKey">
    /// A key of the appointment to retrieve parent AbEntry keys for.
    /// </param>
    /// <returns>An array of AbEntry keys.</returns>
    public string[] ReadParentAbEntryKeys(string appointmentKey)
    {
      MxKey key;
      List<string> ret = new List<string>();
      try
      {
        this.m_pAppointmentsTbl.Clear();
        MxKey appKey = new MxKey(appointmentKey);
        this.m_pAppointmentsTbl.SubFilterStart(true, false);
        this.m_pAppointmentsTbl.Appointment_Id = appKey.Value1;
        this.m_pAppointmentsTbl.Appointment_Number = int.Parse(appKey.Value2);
        this.m_pAppointmentsTbl.SubFilterEnd();

        if (this.m_pAppointmentsTbl.Select(0))
        {
          do
          {
            if (!string.IsNullOrEmpty(this.m_pAppointmentsTbl.Client_Id))
            {
              key = new MxKey();
              key.ObjectName = "AbEntry";
              key.Value = string.Concat(this.m_pAppointmentsTbl.Client_Id, "^", Convert.ToString(this.m_pAppointmentsTbl.Contact_Number));
              // continue inside a do-while jumps to the GetNext condition, so duplicate keys are
              // skipped without ending the loop.
              if (ret.Contains(key.ToString())) continue;
              ret.Add(key.ToString());
            }
          }
          while (this.m_pAppointmentsTbl.GetNext());
          this.m_pAppointmentsTbl.EndSelect();
        }
      }
      catch (Exception)
      {
      }
      // Any exception, including a malformed appointment key, is swallowed. The keys gathered
      // before the failure are returned, so the result may be empty.
      return ret.ToArray();
    }

    /// <summary>
    /// Return the list of lead keys that are associated with the given
    /// appointment key.
    /// </summary>
    /// <param name="appointmentKey">
    /// A key of the appointment to retrieve parent Lead keys for.
    /// </param>
    /// <returns>An array of Lead keys.</returns>
    public string[] ReadParentLeadEntryKeys(string appointmentKey)
    {
      MxKey key;
      List<string> ret = new List<string>();
      try
      {
        this.m_pAppointmentsTbl.Clear();
        MxKey appKey = new MxKey(appointmentKey);
        this.m_pAppointmentsTbl.SubFilterStart(true, false);
        this.m_pAppointmentsTbl.Appointment_Id = appKey.Value1;
        this.m_pAppointmentsTbl.Appointment_Number = int.Parse(appKey.Value2);
        this.m_pAppointmentsTbl.SubFilterEnd();

        if (this.m_pAppointmentsTbl.Select(0))
        {
          do
          {
            if (!string.IsNullOrEmpty(this.m_pAppointmentsTbl.Lead_Id))
            {
              key = new MxKey();
              key.ObjectName = "AbLead";
              // Rows are picked by Lead_Id, and the key value is built from Lead_Id and
              // Lead_Number.
              key.Value = string.Concat(this.m_pAppointmentsTbl.Lead_Id, "^", Convert.ToString(this.m_pAppointmentsTbl.Lead_Number));
              if (ret.Contains(key.ToString())) continue;
              ret.Add(key.ToString());
            }
          }
          while (this.m_pAppointmentsTbl.GetNext());
          this.m_pAppointmentsTbl.EndSelect();
        }
      }
      catch (Exception)
      {
      }
      // As with the company keys, any exception is swallowed and the keys gathered so far are
      // returned.
      return ret.ToArray();
    }
  }
}
