using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

using MaConfigLib;

namespace Valraria.Data
{
	/// <summary>
    /// Status data associated with the Automatically Subscribed Contacts to Campaign activity.
	/// </summary>
	public class AutoCampaignSubscribedActivityStatus : MxAbObject
	{
		#region Data Members

		/// <summary>
		/// Campaign ID
		/// </summary>
		internal string campaignId = "";
		/// <summary>
		/// Campaign template ID
        /// </summary>
        internal int programId = -1;
        /// <summary>
        /// Campaign activity ID
        /// </summary>
        internal int activityId = -1;
        /// <summary>
        /// Client ID of the subscriber
        /// </summary>
        internal string clientId = "";
        /// <summary>
        /// Contact number of the subscriber
        /// </summary>
        internal int contactNumber = -1;
        /// <summary>
        /// Status of the subscriber associated with this activity
        /// </summary>
        internal MxInteger activitySubscriberStatus;
        /// <summary>
        /// Type of the marketing plan activity
        /// </summary>
        internal MxInteger activityType;
        /// <summary>
        /// Optional reference to a note on this activity
        /// </summary>
        internal MxInteger noteMachineId;
        /// <summary>
        /// Optional reference to a note on this activity
        /// </summary>
        internal MxInteger noteSeqNum;

        /// <summary>
        /// Indicates whether the email has been read by the contact
        /// </summary>
        public MxInteger NumberOfOpenedEmail;
        /// <summary>
        /// Indicates whether the contact has clicked on the hyper link in the email
        /// </summary>
        public MxInteger NumberOfClickedLink;
        /// <summary>
        /// Indicates whether the contact has clicked on the hyper link in the email
        /// </summary>
        public MxInteger NumberOfClickedLink1;
        /// <summary>
        /// Indicates whether the contact has clicked on the hyper link in the email
        /// </summary>
        public MxInteger NumberOfClickedLink2;
        /// <summary>
        /// Indicates whether the contact has clicked on the hyper link in the email
        /// </summary>
        public MxInteger NumberOfClickedLink3;
        /// <summary>
        /// Indicates whether the contact has clicked on the hyper link in the email
        /// </summary>
        public MxInteger NumberOfClickedLink4;
        /// <summary>
        /// Indicates whether the contact has un-subscribed from campaign
        /// </summary>
        public MxInteger NumberOfUnsubscribedClicked;
        /// <summary>
        /// Indicate the reply status.
        /// </summary>
        public MxInteger ReplyStatus;
		#endregion   // Data Members
		#region Construction

		/// <summary>
		/// Creates and initializes an instance of AutoCampaignSubscribedActivityStatus.
		/// </summary>
		public AutoCampaignSubscribedActivityStatus()
		{
			// The flag is set only after Reset returns, so if Reset throws, the finally block
			// disposes the half-built object before the exception leaves the constructor.
			bool completed=false;

			try
			{
				Reset();

				completed=true;
			}
			finally
			{
				if(!completed)
					Dispose(true);
            }
		}

		#endregion   //  Construction
		#region Dispose

        private void ReleaseResources()
        {
        }

		#endregion   //  Dispose
		#region Object Initialization

        /// <include file='Doc\AbObjectAccess.uex' path='docs/method[@name="Reset"]/*' />
		public void Reset()
		{
            // Reset runs both on construction and on reuse. Each field is null only on the first
            // call, so it is created and added to FieldList exactly once; later calls only zero
            // its value, which keeps FieldList free of duplicates.
            if (activitySubscriberStatus == null)
            {
                MxInteger tempActivitySubscriberStatus;
                string displayName;
                // Display labels are looked up only when populateFieldLabels is set; otherwise the
                // field gets an empty label.
                if (populateFieldLabels)
                    displayName =
                       ar.GetString(87245);	// ActStatus
				else
                    displayName = "";
                // The subscriber status value is bounded to 0..9999.
                activitySubscriberStatus = tempActivitySubscriberStatus = new MxInteger(
                   ar.GetString(87357),		//IActivity
                   displayName,
                    0, 9999, true);
                FieldList.Add(tempActivitySubscriberStatus);
            }
            else
                activitySubscriberStatus.m_iValue = 0;

            if (activityType == null)
            {
                MxInteger tempMarketingPlanActivityType;
                string displayName;
                if (populateFieldLabels)
                    displayName = ar.GetString(87257);	// ActType
				else
                    displayName = "";
                // Unlike the other fields, the activity type is not narrowed: any int is in range.
                activityType = tempMarketingPlanActivityType = new MxInteger(
                    ar.GetString(87271),		// ActType
                    displayName,
					int.MinValue, int.MaxValue, true);
                FieldList.Add(tempMarketingPlanActivityType);
            }
            else
                activityType.m_iValue = 0;
            if (noteMachineId == null)
            {
                MxInteger tempNoteMachineID;
                string displayName;
                if (populateFieldLabels)
                    displayName = ar.GetString(87281);	// NoteMachineID
				else
                    displayName = "";
                // The note machine ID is bounded to 0..999999999.
                noteMachineId = tempNoteMachineID = new MxInteger(
                    ar.GetString(87289),		// NoteMachineID
                    displayName,
                    0, 999999999, true);
                FieldList.Add(tempNoteMachineID);
            }
            else
                noteMachineId.m_iValue = 0;

            if (noteSeqNum == null)
            {
                MxInteger tempSeqNum;
                string displayName;
                if (populateFieldLabels)
                    displayName = ar.GetString(87177);	// NoteSeqNum
				else
                    displayName = "";
                // The note sequence number has the same 0..999999999 bound as the machine ID.
                noteSeqNum = tempSeqNum = new MxInteger(
                    ar.GetString(87185),		// NoteSeqNum
                    displayName,
                    0, 999999999, true);
                FieldList.Add(tempSeqNum);

            }
            else
                noteSeqNum.m_iValue = 0;

            if (NumberOfOpenedEmail == null)
            {
                MxInteger tempOpenedEmail;
                string displayName;
                if (populateFieldLabels)
                    displayName = ar.GetString(87201);	// OpenedEmail
				else
                    displayName = "";
                // Every counter field is bounded to 0..32767, the largest 16-bit signed value.
                NumberOfOpenedEmail = tempOpenedEmail = new MxInteger(
                    ar.GetString(87214),		// OpenedEmail
                    displayName,
                    0, 32767, true);
                FieldList.Add(tempOpenedEmail);
            }
            else
                NumberOfOpenedEmail.m_iValue = 0;

            if (NumberOfClickedLink == null)
            {
                MxInteger tempClickedLink;
                string displayName;
                if (populateFieldLabels)
                    displayName = ar.GetString(87106);	// ClickedLink
				else
                    displayName = "";
                NumberOfClickedLink = tempClickedLink = new MxInteger(
                    ar.GetString(87119),		// ClickedLink
                    displayName,
                    0, 32767, true);
                FieldList.Add(tempClickedLink);
            }
            else
                NumberOfClickedLink.m_iValue = 0;

            if (NumberOfClickedLink1 == null)
            {
                MxInteger tempClickedLink1;
                string displayName;
                if (populateFieldLabels)
                    displayName = ar.GetString(87139);	// ClickedLink1
				else
                    displayName = "";
                NumberOfClickedLink1 = tempClickedLink1 = new MxInteger(
                    ar.GetString(87154),		// ClickedLink1
                    displayName,
                    0, 32767, true);
                FieldList.Add(tempClickedLink1);
            }
            else
                NumberOfClickedLink1.m_iValue = 0;

            if (NumberOfClickedLink2 == null)
            {
                MxInteger tempClickedLink2;
                string displayName;
                if (populateFieldLabels)
                    displayName = ar.GetString(87047);	// ClickedLink2
				else
                    displayName = "";
                NumberOfClickedLink2 = tempClickedLink2 = new MxInteger(
                    ar.GetString(87062),		// ClickedLink2
                    displayName,
                    0, 32767, true);
                FieldList.Add(tempClickedLink2);
            }
            else
                NumberOfClickedLink2.m_iValue = 0;

            if (NumberOfClickedLink3 == null)
            {
                MxInteger tempClickedLink3;
                string displayName;
                if (populateFieldLabels)
                    displayName = ar.GetString(87083);	// ClickedLink3
				else
                    displayName = "";
                NumberOfClickedLink3 = tempClickedLink3 = new MxInteger(
                    ar.GetString(87098),		// ClickedLink3
                    displayName,
                    0, 32767, true);
                FieldList.Add(tempClickedLink3);
            }
            else
                NumberOfClickedLink3.m_iValue = 0;

            if (NumberOfClickedLink4 == null)
            {
                MxInteger tempClickedLink4;
                string displayName;
                if (populateFieldLabels)
                    displayName = ar.GetString(93135);	// ClickedLink4
				else
                    displayName = "";
                NumberOfClickedLink4 = tempClickedLink4 = new MxInteger(
                    ar.GetString(93150),		// ClickedLink4
                    displayName,
                    0, 32767, true);
                FieldList.Add(tempClickedLink4);
            }
            else
                NumberOfClickedLink4.m_iValue = 0;

            if (NumberOfUnsubscribedClicked == null)
            {
                MxInteger tempUnscribeClicked;
                string displayName;
                if (populateFieldLabels)
                    displayName = ar.GetString(86498);	// UnsubsribeClicked
				else
                    displayName = "";
                NumberOfUnsubscribedClicked = tempUnscribeClicked = new MxInteger(
                    ar.GetString(86511),		// UnsubsribeClicked
                    displayName,
                    0, 32767, true);
                FieldList.Add(tempUnscribeClicked);
            }
            else
                NumberOfUnsubscribedClicked.m_iValue = 0;

            if (ReplyStatus == null)
            {
                MxInteger tempReplyStatus;
                string displayName;
                if (populateFieldLabels)
                    displayName = ar.GetString(93171);	// ReplyStatus
				else
                    displayName = "";
                // The reply status is limited to three values, 0 through 2.
                ReplyStatus = tempReplyStatus = new MxInteger(
                    ar.GetString(93056),		// ReplyStatus
                    displayName,
                    0, 2, true);
                FieldList.Add(tempReplyStatus);
            }
            else
                ReplyStatus.m_iValue = 0;

            // MakeKey runs last so the key reflects the identity fields. Reset does not clear
            // campaignId, activityId, clientId or contactNumber, so a reused object keeps its
            // previous key.
            MakeKey();
		}

        /// <summary>
        /// Sets the activity status attributes of this object using the data contained in the
		/// specified campaign activity status.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal bool SetByAccessStatus(
            BridaTix.ICampaignAccStatus pCampaignAccStatus )
        {
            // The identity fields are copied first, and MakeKey below rebuilds the key from them.
            // The MxInteger fields must already exist, which the constructor's Reset guarantees.
            campaignId = pCampaignAccStatus.CampID;
            programId = pCampaignAccStatus.ProgID;
            activityId = pCampaignAccStatus.ActID;
            clientId = pCampaignAccStatus.ClientID;
            contactNumber = pCampaignAccStatus.ContactNo;

            activitySubscriberStatus.m_iValue = pCampaignAccStatus.Status;
            activityType.m_iValue = pCampaignAccStatus.ActType;

            noteMachineId.m_iValue = pCampaignAccStatus.Note_Machine_ID;
            noteSeqNum.m_iValue = pCampaignAccStatus.Note_Seq_Num;

            NumberOfOpenedEmail.m_iValue = pCampaignAccStatus.OpenedEmail;
            NumberOfClickedLink.m_iValue = pCampaignAccStatus.ClickedLink;
            NumberOfClickedLink1.m_iValue = pCampaignAccStatus.ClickedLink1;
            NumberOfClickedLink2.m_iValue = pCampaignAccStatus.ClickedLink2;
            NumberOfClickedLink3.m_iValue = pCampaignAccStatus.ClickedLink3;
            NumberOfClickedLink4.m_iValue = pCampaignAccStatus.ClickedLink4;
            NumberOfUnsubscribedClicked.m_iValue = pCampaignAccStatus.UnsubsribeClicked;
            ReplyStatus.m_iValue = pCampaignAccStatus.ReplyStatus;

            MakeKey();

            // Always returns true; nothing here reports failure.
            return true;
        }

        /// <summary>
        /// Copies the changed attributes of this object into the specified campaign activity status.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal virtual bool UpdateAccessStatus(BridaTix.ICampaignAccStatus pCampaignAccStatus, [MarshalAs(UnmanagedType.U1)] bool bNew, ref bool bChanged)
        {
            // Each value is written back only when the preceding call returns true, and bChanged
            // is passed by reference to that call.
            if (FieldPublicEqual(pCampaignAccStatus.CampID, campaignId, ref bChanged))
                pCampaignAccStatus.CampID = campaignId;
            if (FieldPublicEqual(pCampaignAccStatus.ProgID, programId, ref bChanged))
                pCampaignAccStatus.ProgID = programId;
            if (FieldPublicEqual(pCampaignAccStatus.ActID, activityId, ref bChanged))
                pCampaignAccStatus.ActID = activityId;
            if (FieldPublicEqual(pCampaignAccStatus.ClientID, clientId, ref bChanged))
                pCampaignAccStatus.ClientID = clientId;
            if (FieldPublicEqual(pCampaignAccStatus.ContactNo, contactNumber, ref bChanged))
                pCampaignAccStatus.ContactNo = contactNumber;

            if (FieldPublicEqual(pCampaignAccStatus.Status, activitySubscriberStatus.m_iValue, ref bChanged))
                pCampaignAccStatus.Status = activitySubscriberStatus.m_iValue;
            if (FieldPublicEqual(pCampaignAccStatus.ActType, activityType.m_iValue, ref bChanged))
                pCampaignAccStatus.ActType = activityType.m_iValue;

            if (FieldPublicEqual(pCampaignAccStatus.OpenedEmail, NumberOfOpenedEmail.m_iValue, ref bChanged))
                pCampaignAccStatus.OpenedEmail = NumberOfOpenedEmail.m_iValue;
            if (FieldPublicEqual(pCampaignAccStatus.ClickedLink, NumberOfClickedLink.m_iValue, ref bChanged))
                pCampaignAccStatus.ClickedLink = NumberOfClickedLink.m_iValue;
            if (FieldPublicEqual(pCampaignAccStatus.ClickedLink1, NumberOfClickedLink1.m_iValue, ref bChanged))
                pCampaignAccStatus.ClickedLink1 = NumberOfClickedLink1.m_iValue;
            if (FieldPublicEqual(pCampaignAccStatus.ClickedLink2, NumberOfClickedLink2.m_iValue, ref bChanged))
                pCampaignAccStatus.ClickedLink2 = NumberOfClickedLink2.m_iValue;
            if (FieldPublicEqual(pCampaignAccStatus.ClickedLink3, NumberOfClickedLink3.m_iValue, ref bChanged))
                pCampaignAccStatus.ClickedLink3 = NumberOfClickedLink3.m_iValue;
            if (FieldPublicEqual(pCampaignAccStatus.ClickedLink4, NumberOfClickedLink4.m_iValue, ref bChanged))
                pCampaignAccStatus.ClickedLink4 = NumberOfClickedLink4.m_iValue;
            if (FieldPublicEqual(pCampaignAccStatus.UnsubsribeClicked, NumberOfUnsubscribedClicked.m_iValue, ref bChanged))
                pCampaignAccStatus.UnsubsribeClicked = NumberOfUnsubscribedClicked.m_iValue;
            if (FieldPublicEqual(pCampaignAccStatus.ReplyStatus, ReplyStatus.m_iValue, ref bChanged))
                pCampaignAccStatus.ReplyStatus = ReplyStatus.m_iValue;

            // Always returns true.
            return true;
        }
		#endregion   //  Object Initialization

        /// <summary>
		/// Status of the subscriber associated with this activity
        /// </summary>
        public ActivitySubscriberStatus ActivityStatus
        {
            get
            {
                // The stored integer is cast without a range check, so any value in 0..9999 comes
                // back as an ActivitySubscriberStatus, even one that has no named member.
                return (ActivitySubscriberStatus)activitySubscriberStatus.m_iValue;
            }
            set
            {
                // The setter goes through SetCheckedValue instead of writing m_iValue directly the way the
                // getter reads it.
                activitySubscriberStatus.SetCheckedValue((int)value);
            }
		}

        /// <summary>
		/// Type of the Automatically Subscribed Contacts to Campaign on this activity
        /// </summary>
        public MarketingPlanActivityType ActivityType
        {
            get
            {
                return (MarketingPlanActivityType)activityType.m_iValue;
            }
            set
            {
                activityType.SetCheckedValue((int)value);
            }
		}

        /// <summary>
		/// Key of the subscriber associated with this activity
        /// </summary>
        public string Subscriber
        {
            get
            {
				MxKey key = new MxKey();
                // For example, client "ABC" with contact number 5 gives "ABC", then the separator
                // text, then "5".
                key.Value =
					clientId	+
					ar.GetString(17518) +	// comma
					contactNumber.ToString();
                key.ObjectName =
                    ar.GetString(19318);	// Client
                return key.ToString();
            }
            set
            {
                MxKey key = new MxKey(value);
                // Keys for any other object type are ignored without error, and the current
                // subscriber is left unchanged.
                if (key.IsForObject(ar.GetString(19318)) ||		// Client
                    key.IsForObject(ar.GetString(17532)) ||	// Contact
                    key.IsForObject(ar.GetString(17420)) ||	// ClientLimited
                    key.IsForObject(ar.GetString(17412)))	// ContactLimited
                {
                    clientId = key.Value1;
					// Convert.ToInt32 throws FormatException on a non-numeric second part and
					// returns 0 for null.
					contactNumber = Convert.ToInt32(key.Value2);
				}
            }
        }

        /// <summary>
		/// Campaign name
        /// </summary>
        public string Campaign
        {
            get
            {
                MxKey key = new MxKey();
                // Only the campaign ID comes from this object; the second key part is fixed text
                // from the string table.
                key.Value =
                    campaignId +
                    ar.GetString(17518) +	// comma
                    ar.GetString(17500);	// List10
                key.ObjectName =
                    ar.GetString(19210);	// Campaign
                return key.ToString();
            }
            set
            {
                MxKey key = new MxKey(value);
                if (key.IsForObject(ar.GetString(19210)))	// Campaign
                {
                    // Only the first key part is read, so the second part built by the getter is
                    // not stored.
                    campaignId = key.Value1;
                }
            }
        }

        /// <summary>
		/// campaign template ID
        /// </summary>
        public string CampaignTemplate
        {
            get
            {
                MxKey key = new MxKey();
                key.Value = programId.ToString();
                key.ObjectName =
                    ar.GetString(89556);	// CampTemplate
                return key.ToString();
            }
            set
            {
                MxKey key = new MxKey(value);
                if (key.IsForObject(ar.GetString(89556)))	// CampTemplate
                {
                    // The whole key value must be a single integer, or Convert.ToInt32 throws.
                    programId = Convert.ToInt32(key.Value);
                }
            }
        }

        /// <summary>
		/// Campaign activity ID
        /// </summary>
        public string CampaignActivity
        {
            get
            {
                MxKey key = new MxKey();
                // The activity ID comes before the program ID, and the setter and
                // SetAccessStatusByKey read the parts in that same order.
                key.Value =
                    activityId.ToString() +
                    ar.GetString(17518) +	// comma
                    programId.ToString();
                key.ObjectName =
                    ar.GetString(89439);	// ProgAct
                return key.ToString();
            }
            set
            {
                MxKey key = new MxKey(value);
                if (key.IsForObject(ar.GetString(89439)))	// ProgAct
                {
                    activityId = Convert.ToInt32(key.Value1);
					programId = Convert.ToInt32(key.Value2);
                }
            }
        }

        /// <summary>
        /// Builds the string used for the object key.
        /// </summary>
        // This method is called from the reset function and defines the object key made up of
        // the properties required to create a unique key.
        internal void MakeKey()
        {
            m_key.ObjectName =
                ar.GetString(93068);	// MktActSt

            // The parts are ordered campaign, activity, client, contact. SetAccessStatusByKey and
            // ResetKey read Value1 through Value4 in this order, so any change here must be made
            // there too. The program ID is not part of the identity key.
            m_key.Value = campaignId + ar.GetString(17518) +	// Comma
                activityId + ar.GetString(17518) +		// Comma
                clientId + ar.GetString(17518) +		// Comma
                contactNumber.ToString();
        }

        /// <summary>
        /// Sets the marketing plan activity status attributes of this object using the data contained in the
        /// specified key.
        /// </summary>
        internal void SetAccessStatusKey(ref BridaTix.ICampaignAccStatus pCampaignAccessStatus)
        {
            SetAccessStatusByKey(ref pCampaignAccessStatus, m_key.ToString());
        }

        /// <summary>
        /// Sets the attributes of the specified campaign activity status using the data contained in the
        /// specified key.
        /// </summary>
        /// <param name="pCampaignAccessStatus">
        /// The <see cref="BridaTix.ICampaignAccStatus"/> that receives the attributes.
        /// </param>
        /// <param name="keyStr">The key to parse.</param>
        internal static void SetAccessStatusByKey(ref BridaTix.ICampaignAccStatus pCampaignAccessStatus, string keyStr)
        {
            MxKey key = new MxKey(keyStr);

            // Each key type sets only the fields it carries and leaves the other fields on
            // pCampaignAccessStatus as they were. Any key type not listed throws
            // MxKeyTypeException.
            if (key.IsForObject(ar.GetString(93068)))	// MktActSt
            {
                pCampaignAccessStatus.CampID = key.Value1;
                pCampaignAccessStatus.ActID = Convert.ToInt32(key.Value2);
                pCampaignAccessStatus.ClientID = key.Value3;
                pCampaignAccessStatus.ContactNo = Convert.ToInt32(key.Value4);
            }
            else if (key.IsForObject(ar.GetString(19318)) ||		// Client
                key.IsForObject(ar.GetString(17532)) ||	// Contact
                key.IsForObject(ar.GetString(17420)) ||	// ClientLimited
                key.IsForObject(ar.GetString(17412)))	// ContactLimited
            {
                pCampaignAccessStatus.ClientID = key.Value1;
                pCampaignAccessStatus.ContactNo = Convert.ToInt32(key.Value2);
            }
            else if (key.IsForObject(ar.GetString(19210)))	// Campaign
            {
                pCampaignAccessStatus.CampID = key.Value1;
            }
            else if (key.IsForObject(ar.GetString(89556)))	// CampTemplate
            {
                // The CampTemplate key has a single part, so it is read through Value rather than
                // Value1.
                pCampaignAccessStatus.ProgID = Convert.ToInt32(key.Value);
            }
            else if (key.IsForObject(ar.GetString(89439)))	// ProgAct
            {
                pCampaignAccessStatus.ActID = Convert.ToInt32(key.Value1);
                pCampaignAccessStatus.ProgID = Convert.ToInt32(key.Value2);
            }
            else
                throw new MxKeyTypeException(keyStr);
        }

        /// <summary>
        /// Sets the campaign activity status attributes of this object using the data contained in the
        /// specified key.
        /// </summary>
        public override void ResetKey(string keyStr)
        {
            MxKey key = new MxKey(keyStr);

            // ResetKey accepts only the full four-part key, unlike SetAccessStatusByKey, which
            // also accepts partial keys.
            if (key.IsForObject(ar.GetString(93068)))	// MktActSt
            {
                campaignId = key.Value1;
                activityId = Convert.ToInt32(key.Value2);
                clientId = key.Value3;
				contactNumber = Convert.ToInt32(key.Value4);
            }
            else
                throw new MxKeyTypeException(keyStr);

            // The key is rebuilt from the parsed values rather than kept as given, so numeric
            // parts come out in int.ToString form. For example, "007" becomes "7".
            MakeKey();
        }

		#region Dispose

		/// <summary>
        /// Releases the resources consumed by an instance of the AutoCampaignSubscribedActivityStatus class.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// On the disposing path, base.Dispose(true) still runs even if ReleaseResources
			// throws.
			if (disposing)
			{
				try
				{
                    ReleaseResources();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
				base.Dispose(false);
		}

        #endregion   //  Dispose
    }
}
