/*
 * Extends Campaign for fixed-date automated campaigns. Seven subscriber counters are added as
 * fields and filled from date-range searches, and a shared table of mandatory-field masks decides
 * which campaign fields must be filled. Both constructors run Reset, then set the type to
 * FixedDateAutomatedCampaign and the status to InProcess. The mask table is static and keyed by
 * the instance's m_AddrBookKey, and every access locks it. GetMandatoryFieldMask and
 * MandatoryFieldMaskString create entries on demand, while CheckMandatoryFields only reads an
 * existing entry and marks the matching fields mandatory.
 */
using System;
using System.Web;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

using MaConfigLib;
using BridaTix;
using Valraria.SharedUtilities;
using Utilities;
using System.Collections.Generic;

namespace Valraria.Data
{
	#region AutomatedCampaign

	/// <summary>
	/// AutomatedCampaign
	/// </summary>
	[Serializable()]
	public class AutomatedCampaign : Campaign
	{
		/// <summary>
		/// Counters created by Reset and filled by ReadViaSearcher. Each starts at 0 after Reset.
		/// </summary>
		public MxInteger TotalSent;
		public MxInteger TotalSubscribers;
		public MxInteger TotalSubscribersOpenedEmails;
		public MxInteger TotalSubscribersUnsubscribed;
		public MxInteger TotalSubscribersVisitedLandingPageUrl;
		public MxInteger TotalSubscribersReplied;
		public MxInteger TotalSubscribersBounced;

		/// <summary>
		/// Static, so all instances and threads share it, and every read and write locks on the
		/// dictionary itself. Entries are added on demand and never removed here.
		/// </summary>
		private static Dictionary<string, MandatoryFieldMask> m_MandatoryFieldsMaskDict = new Dictionary<string, MandatoryFieldMask>();

		/// <summary>
		/// Returns null for a null or empty key. Otherwise it creates an empty mask on the first
		/// request and returns that same instance on later calls for the key, so changes the caller
		/// makes are seen by every campaign with that key.
		/// </summary>
		internal static MandatoryFieldMask GetMandatoryFieldMask(string key)
		{
			if (string.IsNullOrEmpty(key))
				return null;

			lock (m_MandatoryFieldsMaskDict)
			{
				if (!m_MandatoryFieldsMaskDict.ContainsKey(key))
				{
					m_MandatoryFieldsMaskDict.Add(key, new MandatoryFieldMask());
				}
				return m_MandatoryFieldsMaskDict[key];
			}
		}

		/// <summary>
		/// Reads or writes the Mask text of the entry for this campaign's address book key,
		/// creating the entry if needed. With no key, the getter returns null and the setter does
		/// nothing.
		/// </summary>
		internal string MandatoryFieldMaskString
		{
			get
			{
				if (string.IsNullOrEmpty(m_AddrBookKey))
					return null;

				lock (m_MandatoryFieldsMaskDict)
				{
					if (!m_MandatoryFieldsMaskDict.ContainsKey(m_AddrBookKey))
					{
						m_MandatoryFieldsMaskDict.Add(m_AddrBookKey, new MandatoryFieldMask());
					}

					return m_MandatoryFieldsMaskDict[m_AddrBookKey].Mask;
				}
			}
			set
			{
				if (string.IsNullOrEmpty(m_AddrBookKey))
					return;

				lock (m_MandatoryFieldsMaskDict)
				{
					if (!m_MandatoryFieldsMaskDict.ContainsKey(m_AddrBookKey))
					{
						m_MandatoryFieldsMaskDict.Add(m_AddrBookKey, new MandatoryFieldMask());
					}

					m_MandatoryFieldsMaskDict[m_AddrBookKey].Mask = value;
				}
			}
		}

		#region internal methods

		#region overrides

        [return: MarshalAs(UnmanagedType.U1)]
        internal override bool ReadViaSearcher(BridaTix.ICampaignSearcher pSearch)
        {
            // Only the three date-range search types carry totals. For any other type the counters
            // keep their current values, for example 0 after Reset. The base reader runs
            // afterwards and its result is returned.
            switch (pSearch.Opp_Type)
            {
                case (int)CampaignSearchType.SearchTypeDateRange:
                case (int)CampaignSearchType.SearchTypeDateRange1:
                case (int)CampaignSearchType.SearchTypeDateRange2:
                    {
                        int iTotalSent = pSearch.TotalSent;
                        TotalSent.m_iValue = iTotalSent;
                        int iTotalSubscribers = pSearch.TotalSubscribers;
                        TotalSubscribers.m_iValue = iTotalSubscribers;
                        int iTotalSubscribersOpenedEmails = pSearch.TotalOpened;
                        TotalSubscribersOpenedEmails.m_iValue = iTotalSubscribersOpenedEmails;
                        int iTotalSubscribersUnsubscribed = pSearch.TotalUnsubscribed;
                        TotalSubscribersUnsubscribed.m_iValue = iTotalSubscribersUnsubscribed;
                        int iTotalSubscribersVisitedLandingPageUrl = pSearch.TotalVisited;
                        TotalSubscribersVisitedLandingPageUrl.m_iValue = iTotalSubscribersVisitedLandingPageUrl;
                        int iTotalSubscribersReplied = pSearch.TotalReplied;
                        TotalSubscribersReplied.m_iValue = iTotalSubscribersReplied;
                        int iTotalSubscribersBounced = pSearch.TotalBounced;
                        TotalSubscribersBounced.m_iValue = iTotalSubscribersBounced;
                    }
                    break;
                default:
                    break;
            }
            return base.ReadViaSearcher(pSearch);
        }

		#endregion overrides

		#endregion internal methods

		#region constructors, destructor

		public AutomatedCampaign([MarshalAs(UnmanagedType.U1)] bool populateFieldLabels)
			: base(populateFieldLabels)
		{
			// If Reset throws, completed stays false and the finally block disposes the base
			// before the exception propagates.
			bool completed = false;
			try
			{
				Reset();
				// Type and status are set after Reset, so a new object starts as a fixed-date
				// automated campaign in process.
				int iTypeFixedDate = Convert.ToInt32(CampaignType.FixedDateAutomatedCampaign);
				m_Type.m_iValue = iTypeFixedDate;
				m_Status = CampaignStatus.InProcess;
				completed = true;
			}
			finally
			{
				if (!completed)
				{
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// Same steps as the other constructor, built on the base's parameterless constructor.
		/// </summary>
		public AutomatedCampaign()
		{
			bool completed = false;
			try
			{
				this.Reset();
				int iTypeFixedDate = Convert.ToInt32(CampaignType.FixedDateAutomatedCampaign);
				m_Type.m_iValue = iTypeFixedDate;
				m_Status = CampaignStatus.InProcess;
				completed = true;
			}
			finally
			{
				if (!completed)
				{
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// Calls base.Reset first, then handles each counter the same way. The first call creates
		/// the counter, labelled only when populateFieldLabels is set, and adds it to FieldList.
		/// Later calls keep the object and set its value to 0, so FieldList is never extended
		/// twice.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			MxInteger miTotalSent = this.TotalSent;
			if (miTotalSent == null)
			{
				string sLabel;
				if (populateFieldLabels)
				{
                    sLabel = G0GMYA08XPFxfHIBBEMZ0oMg.ID4324;
                }
				else
				{
					sLabel = "";
				}

				MxInteger itmp = new MxInteger(G0GMYA08XPFxfHIBBEMZ0oMg.ID3877, sLabel, 0, 999999, true);
				this.TotalSent = itmp;
				this.FieldList.Add(itmp);
			}
			else
			{
				miTotalSent.m_iValue = 0;
			}

			MxInteger miTotalSubscribers = this.TotalSubscribers;
			if (miTotalSubscribers == null)
			{
				string sLabel;
				if (populateFieldLabels)
				{
					sLabel = G0GMYA08XPFxfHIBBEMZ0oMg.ID7521;
				}
				else
				{
					sLabel = "";
				}

				MxInteger itmp = new MxInteger(G0GMYA08XPFxfHIBBEMZ0oMg.ID41710, sLabel, 0, 999999, true);
				this.TotalSubscribers = itmp;
				this.FieldList.Add(itmp);
			}
			else
			{
				miTotalSubscribers.m_iValue = 0;
			}

			MxInteger miTotalSubscribersOpenedEmails = this.TotalSubscribersOpenedEmails;
			if (miTotalSubscribersOpenedEmails == null)
			{
				string sLabel;
				if (populateFieldLabels)
				{
					sLabel = G0GMYA08XPFxfHIBBEMZ0oMg.ID5505;
				}
				else
				{
					sLabel = "";
				}

				MxInteger itmp = new MxInteger(G0GMYA08XPFxfHIBBEMZ0oMg.ID6017, sLabel, 0, 999999, true);
				this.TotalSubscribersOpenedEmails = itmp;
				this.FieldList.Add(itmp);
			}
			else
			{
				miTotalSubscribersOpenedEmails.m_iValue = 0;
			}

			MxInteger miTotalSubscribersUnsubscribed = this.TotalSubscribersUnsubscribed;
			if (miTotalSubscribersUnsubscribed == null)
			{
				string sLabel;
				if (populateFieldLabels)
				{
					sLabel = G0GMYA08XPFxfHIBBEMZ0oMg.ID7452;
				}
				else
				{
					sLabel = "";
				}

				MxInteger itmp = new MxInteger(G0GMYA08XPFxfHIBBEMZ0oMg.ID61426, sLabel, 0, 999999, true);
				this.TotalSubscribersUnsubscribed = itmp;
				this.FieldList.Add(itmp);
			}
			else
			{
				miTotalSubscribersUnsubscribed.m_iValue = 0;
			}

			MxInteger miTotalSubscribersVisitedLandingPageUrl = this.TotalSubscribersVisitedLandingPageUrl;
			if (miTotalSubscribersVisitedLandingPageUrl == null)
			{
				string sLabel;
				if (populateFieldLabels)
				{
					sLabel = G0GMYA08XPFxfHIBBEMZ0oMg.ID42915;
				}
				else
				{
					sLabel = "";
				}

				MxInteger itmp = new MxInteger(G0GMYA08XPFxfHIBBEMZ0oMg.ID45210, sLabel, 0, 999999, true);
				this.TotalSubscribersVisitedLandingPageUrl = itmp;
				this.FieldList.Add(itmp);
			}
			else
			{
				miTotalSubscribersVisitedLandingPageUrl.m_iValue = 0;
			}

			MxInteger miTotalSubscribersReplied = this.TotalSubscribersReplied;
			if (miTotalSubscribersReplied == null)
			{
				string sLabel;
				if (populateFieldLabels)
				{
					sLabel = G0GMYA08XPFxfHIBBEMZ0oMg.ID39251;
				}
				else
				{
					sLabel = "";
				}

				MxInteger itmp = new MxInteger(G0GMYA08XPFxfHIBBEMZ0oMg.ID36364, sLabel, 0, 999999, true);
				this.TotalSubscribersReplied = itmp;
				this.FieldList.Add(itmp);
			}
			else
			{
				miTotalSubscribersReplied.m_iValue = 0;
			}

			MxInteger miTotalSubscribersBounced = this.TotalSubscribersBounced;
			if (miTotalSubscribersBounced == null)
			{
				string sLabel;
				if (populateFieldLabels)
				{
					sLabel = G0GMYA08XPFxfHIBBEMZ0oMg.ID55799;
				}
				else
				{
					sLabel = "";
				}

				MxInteger itmp = new MxInteger(G0GMYA08XPFxfHIBBEMZ0oMg.ID63401, sLabel, 0, 999999, true);
				this.TotalSubscribersBounced = itmp;
				this.FieldList.Add(itmp);
			}
			else
			{
				miTotalSubscribersBounced.m_iValue = 0;
			}
		}
		#endregion constructors, destructor

		#region Properties

		/// <summary>
		/// Casts between the stored int and the enum without checking, so an int outside the enum's
		/// named values passes through unchanged.
		/// </summary>
		public AutomatedCampaignTestStatus TestStatus
		{
			get
			{
				return (AutomatedCampaignTestStatus)m_TestStatus;
			}
			set
			{
				m_TestStatus = (int)value;
			}
		}
		#endregion Properties

        #region Campaign implementation

        public override MxInteger Type
        {
            get
            {
                return this.m_Type;
            }
            // Rejects only the traditional campaign type. Any other value is copied into the
            // existing m_Type object rather than replacing it, so a Type reference obtained
            // earlier sees the change.
            set
            {
                if (value.m_iValue ==  Convert.ToInt32(CampaignType.TraditionalCampaign))
                {
                    throw new Exception(G0GMYA08XPFxfHIBBEMZ0oMg.ID62415);
                }
                m_Type.m_iValue = value.m_iValue;
            }
        }

        /// <summary>
        /// Reads the mask for this campaign's address book key without creating one. With no key or
        /// no entry, nothing changes.
        /// </summary>
        public override void CheckMandatoryFields()
        {
            MandatoryFieldMask mask = null;
            if (!string.IsNullOrEmpty(m_AddrBookKey))
            {
                lock (m_MandatoryFieldsMaskDict)
                {
                    if (m_MandatoryFieldsMaskDict.ContainsKey(m_AddrBookKey))
                    {
                        mask = m_MandatoryFieldsMaskDict[m_AddrBookKey];
                    }
                }
            }
            if (mask != null)
            {
                // Each listed id sets one flag: 4 sets Description, 6 Reason, 7 CompletionComment,
                // 9 the category flag and 8 the product flag, and other ids are ignored. Flags are
                // only set to true here, never cleared, so marks from earlier calls remain.
                foreach (int id in mask.MandatoryFieldIDs)
                {
                    switch (id)
                    {
                        case 4:
                        {
                            this.Description.m_bMandatory = true;
                            break;
                        }
                        case 6:
                        {
                            this.Reason.m_bMandatory = true;
                            break;
                        }
                        case 7:
                        {
                            this.CompletionComment.m_bMandatory = true;
                            break;
                        }
                        case 9:
                        {
                            this.m_IsCategroyMandatory = true;
                            break;
                        }
                        case 8:
                        {
                            this.m_IsProductMandatory = true;
                            break;
                        }
                    }
                }
            }
        }

        #endregion
    }
	#endregion

}
