using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Valraria.SharedUtilities;
using Valraria.SharedUtilities.Calculation;

namespace Valraria.Data
{

	/// <summary>
	/// Summary description for OpportunitySearchString.
	/// </summary>
	public class OpportunitySearchString : MxSearchString
	{
		#region Private Properties

		/// <summary>
		/// Searcher that every filter override writes into. It stays null until SetFilters stores
		/// one, so a filter override reached before that call would dereference null.
		/// </summary>
		protected BridaTix.IOppSearcher maAccessObj = null;

		/// <summary>
		/// Packed list filter written by DoListFilter, with one 26-byte record per list entry in
		/// list order. Each record holds the key's first value as up to 24 single-byte characters,
		/// then the second value as a little-endian 16-bit number.
		/// </summary>
		internal byte[] m_listIndexFilter;
		/// <summary>
		/// Integer index taken from a favorite-list key by DoFlistFilter; it is stored here rather
		/// than sent to the searcher.
		/// </summary>
		internal int iFavoriteListKey;
		/// <summary>
		/// Value1 and the integer Value2 of the first linked-entry key, set by DoEqualFilter
		/// instead of a searcher call. SetupFieldInfo resets this pair to null and 0.
		/// </summary>
		internal string m_srtFieldName;
		internal int m_srtFieldTypeID;
		/// <summary>
		/// Same pair for the second linked-entry condition; nothing in this class resets it.
		/// </summary>
		internal string m_srtSecondFieldName;
		internal int m_srtSecondFieldTypeID;
		// A partner or competitor condition is not a searcher filter: the access class runs it
		// with SelectByPartner/SelectByCompetitor. The flags tell whether the value is an entry key.
		internal string m_sPartnerManager;
		/// <summary>
		/// Receives the competitor search value, while m_sPartnerManager above receives the partner
		/// value; both are written only by DoEqualFilter.
		/// </summary>
		internal string m_sPartnerType;
		/// <summary>
		/// Paired with m_sPartnerManager, while m_bKeyCompetitorFlag is paired with m_sPartnerType.
		/// Each flag is true when its stored value builds an MxKey with a non-empty ObjectName.
		/// </summary>
		internal bool m_bKeyContactFlag;
		internal bool m_bKeyCompetitorFlag;

		#endregion

		#region Public Constructors

		/// <summary>
		/// Host and login string are stored before parsing. The completion reason, strategy and
		/// currency branches of DoEqualFilter use both to create host objects, so this constructor
		/// is the one that supplies them.
		/// </summary>
		public OpportunitySearchString(BridaTix.IMaHost pMaHost, string sLoginString, string s)
		{
			// If parsing throws, the base is disposed before the exception is rethrown, because
			// the caller never receives the instance and so could not dispose it.
			try
			{
				maHost = pMaHost;
				loginString = sLoginString;
				InitString(s);
			}
			catch
			{
				base.Dispose(true);
				throw;
			}
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public OpportunitySearchString()
		{
			// Parses an empty search string and, unlike the other constructor, stores no host or
			// login string first.
			try
			{
				InitString("");
			}
			catch
			{
				base.Dispose(true);
				throw;
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// The filter overrides all write to maAccessObj, so the searcher is stored before
		/// SetFiltersGeneric is called.
		/// </summary>
		public void SetFilters(ref BridaTix.IOppSearcher pMaAccessObj)
		{
			maAccessObj = pMaAccessObj;
			SetFiltersGeneric();
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// Registers every searchable field in FieldMap, keyed by the name a search string uses.
		/// Each entry holds an MxFieldInfo built from the searcher field name, its allowed
		/// operators (equal, not equal, like, not like, range, not range) and whether date or user
		/// search constants are accepted. Every visible field except the campaign id allows all six
		/// operators; the invisible ones below allow at most equal and not equal.
		/// </summary>
		protected override void SetupFieldInfo()
		{
			#region standard data

			MxFieldInfo fi;

			// Both the key and the MxFieldInfo name here are localized strings; most later entries
			// pass a data constant as the field name instead.
			fi = new MxFieldInfo(MaxDataLocal.GetString(ResourceNameConstants.SearchField_Name));
			fi.CanEQ = true;
			fi.CanNEQ = true;
			fi.CanLIKE = true;
			fi.CanNLIKE = true;
			fi.CanRANGE = true;
			fi.CanNRANGE = true;
			fi.SupportDateSearchConstant = false;
			fi.SupportUserSearchConstant = false;
			FieldMap.Add(MaxDataLocal.GetString(ResourceNameConstants.SearchKey_Name), fi);

			// Close date is registered twice, here and under the close-by-date key further down,
			// both with the same field name and with date constants allowed.
			fi = new MxFieldInfo(SystemFieldNames.CLOSEDATE);
			fi.CanEQ = true;
			fi.CanNEQ = true;
			fi.CanLIKE = true;
			fi.CanNLIKE = true;
			fi.CanRANGE = true;
			fi.CanNRANGE = true;
			// Only the close, creation, due, close-by, start and last-modify date entries accept
			// date search constants. The create-date, next-activity-date and modify-date entries
			// do not.
			fi.SupportDateSearchConstant = true;
			fi.SupportUserSearchConstant = false;
			FieldMap.Add(MaxDataLocal.GetString(ResourceNameConstants.SearchKey_CloseDate), fi);

			fi = new MxFieldInfo(MxOpportunityData.OBJECTIVE);
			fi.CanEQ = true;
			fi.CanNEQ = true;
			fi.CanLIKE = true;
			fi.CanNLIKE = true;
			fi.CanRANGE = true;
			fi.CanNRANGE = true;
			fi.SupportDateSearchConstant = false;
			fi.SupportUserSearchConstant = false;
			FieldMap.Add(MaxDataLocal.GetString(ResourceNameConstants.SearchKey_Objective), fi);

			fi = new MxFieldInfo(MxOpportunityData.COMMENT);
			fi.CanEQ = true;
			fi.CanNEQ = true;
			fi.CanLIKE = true;
			fi.CanNLIKE = true;
			fi.CanRANGE = true;
			fi.CanNRANGE = true;
			fi.SupportDateSearchConstant = false;
			fi.SupportUserSearchConstant = false;
			FieldMap.Add(MaxDataLocal.GetString(ResourceNameConstants.SearchKey_Comment), fi);

			fi = new MxFieldInfo(SystemFieldNames.CREATEDATE);
			fi.CanEQ = true;
			fi.CanNEQ = true;
			fi.CanLIKE = true;
			fi.CanNLIKE = true;
			fi.CanRANGE = true;
			fi.CanNRANGE = true;
			fi.SupportDateSearchConstant = false;
			fi.SupportUserSearchConstant = false;
			FieldMap.Add(MaxDataLocal.GetString(ResourceNameConstants.SearchKey_CreateDate), fi);

			// Here, as for the reference, currency, figure and current-stage entries, the same
			// localized string serves as both key and field name.
			fi = new MxFieldInfo(MaxDataLocal.GetString(ResourceNameConstants.USearchField_Process));
			fi.CanEQ = true;
			fi.CanNEQ = true;
			fi.CanLIKE = true;
			fi.CanNLIKE = true;
			fi.CanRANGE = true;
			fi.CanNRANGE = true;
			fi.SupportDateSearchConstant = false;
			fi.SupportUserSearchConstant = false;
			FieldMap.Add(MaxDataLocal.GetString(ResourceNameConstants.USearchField_Process), fi);

			fi = new MxFieldInfo(MxOpportunityData.CREATE_DATE);
			fi.CanEQ = true;
			fi.CanNEQ = true;
			fi.CanLIKE = true;
			fi.CanNLIKE = true;
			fi.CanRANGE = true;
			fi.CanNRANGE = true;
			fi.SupportDateSearchConstant = true;
			fi.SupportUserSearchConstant = false;
			FieldMap.Add(MaxDataLocal.GetString(ResourceNameConstants.SearchKey_CreationDate), fi);

			fi = new MxFieldInfo(MxOpportunityData.LOCATION_STATE);
			fi.CanEQ = true;
			fi.CanNEQ = true;
			fi.CanLIKE = true;
			fi.CanNLIKE = true;
			fi.CanRANGE = true;
			fi.CanNRANGE = true;
			fi.SupportDateSearchConstant = false;
			// Location state, opportunity name and next action are the only visible entries that
			// accept user search constants.
			fi.SupportUserSearchConstant = true;
			FieldMap.Add(MaxDataLocal.GetString(ResourceNameConstants.SearchKey_LocationState), fi);

			fi = new MxFieldInfo(MaxDataLocal.GetString(ResourceNameConstants.USearchField_Reference));
			fi.CanEQ = true;
			fi.CanNEQ = true;
			fi.CanLIKE = true;
			fi.CanNLIKE = true;
			fi.CanRANGE = true;
			fi.CanNRANGE = true;
			fi.SupportDateSearchConstant = false;
			fi.SupportUserSearchConstant = false;
			FieldMap.Add(MaxDataLocal.GetString(ResourceNameConstants.USearchField_Reference), fi);

			fi = new MxFieldInfo(SystemFieldNames.TYPE);
			fi.CanEQ = true;
			fi.CanNEQ = true;
			fi.CanLIKE = true;
			fi.CanNLIKE = true;
			fi.CanRANGE = true;
			fi.CanNRANGE = true;
			fi.SupportDateSearchConstant = false;
			fi.SupportUserSearchConstant = false;
			FieldMap.Add(MaxDataLocal.GetString(ResourceNameConstants.SearchKey_Type), fi);

			fi = new MxFieldInfo(SystemFieldNames.SOURCE);
			fi.CanEQ = true;
			fi.CanNEQ = true;
			fi.CanLIKE = true;
			fi.CanNLIKE = true;
			fi.CanRANGE = true;
			fi.CanNRANGE = true;
			fi.SupportDateSearchConstant = false;
			fi.SupportUserSearchConstant = false;
			FieldMap.Add(MaxDataLocal.GetString(ResourceNameConstants.SearchKey_Source), fi);

			fi = new MxFieldInfo(DateFieldNames.DUEDATE);
			fi.CanEQ = true;
			fi.CanNEQ = true;
			fi.CanLIKE = true;
			fi.CanNLIKE = true;
			fi.CanRANGE = true;
			fi.CanNRANGE = true;
			fi.SupportDateSearchConstant = true;
			fi.SupportUserSearchConstant = false;
			FieldMap.Add(MaxDataLocal.GetString(ResourceNameConstants.SearchKey_DueDate), fi);

			fi = new MxFieldInfo(MxOpportunityData.NAME);
			fi.CanEQ = true;
			fi.CanNEQ = true;
			fi.CanLIKE = true;
			fi.CanNLIKE = true;
			fi.CanRANGE = true;
			fi.CanNRANGE = true;
			fi.SupportDateSearchConstant = false;
			fi.SupportUserSearchConstant = true;
			FieldMap.Add(MaxDataLocal.GetString(ResourceNameConstants.SearchKey_OpportunityName), fi);

			fi = new MxFieldInfo(MxOpportunityData.NEXT_ACTIVITY);
			fi.CanEQ = true;
			fi.CanNEQ = true;
			fi.CanLIKE = true;
			fi.CanNLIKE = true;
			fi.CanRANGE = true;
			fi.CanNRANGE = true;
			fi.SupportDateSearchConstant = false;
			fi.SupportUserSearchConstant = false;
			// Unlike its neighbours, this entry's key is the raw field constant, not a localized
			// string, so a search string must use that constant to reach it.
			FieldMap.Add(MxOpportunityData.NEXT_ACTIVITY, fi);

			fi = new MxFieldInfo(MxOpportunityData.NEXT_ACTIVITY_DATE);
			fi.CanEQ = true;
			fi.CanNEQ = true;
			fi.CanLIKE = true;
			fi.CanNLIKE = true;
			fi.CanRANGE = true;
			fi.CanNRANGE = true;
			fi.SupportDateSearchConstant = false;
			fi.SupportUserSearchConstant = false;
			FieldMap.Add(MaxDataLocal.GetString(ResourceNameConstants.SearchKey_NextActivityDate), fi);

			// Revenue Currency
			fi = new MxFieldInfo(MaxDataLocal.GetString(ResourceNameConstants.SearchField_Currency));
			fi.CanEQ = true;
			fi.CanNEQ = true;
			fi.CanLIKE = true;
			fi.CanNLIKE = true;
			fi.CanRANGE = true;
			fi.CanNRANGE = true;
			fi.SupportDateSearchConstant = false;
			fi.SupportUserSearchConstant = false;
			FieldMap.Add(MaxDataLocal.GetString(ResourceNameConstants.SearchField_Currency), fi);

			fi = new MxFieldInfo(MxOpportunityData.NEXTACTION);
			fi.CanEQ = true;
			fi.CanNEQ = true;
			fi.CanLIKE = true;
			fi.CanNLIKE = true;
			fi.CanRANGE = true;
			fi.CanNRANGE = true;
			fi.SupportDateSearchConstant = false;
			fi.SupportUserSearchConstant = true;
			FieldMap.Add(MaxDataLocal.GetString(ResourceNameConstants.SearchKey_NextAction), fi);

			fi = new MxFieldInfo(MxOpportunityData.COST);
			fi.CanEQ = true;
			fi.CanNEQ = true;
			fi.CanLIKE = true;
			fi.CanNLIKE = true;
			fi.CanRANGE = true;
			fi.CanNRANGE = true;
			fi.SupportDateSearchConstant = false;
			fi.SupportUserSearchConstant = false;
			FieldMap.Add(MaxDataLocal.GetString(ResourceNameConstants.SearchKey_Cost), fi);

			fi = new MxFieldInfo(SystemFieldNames.CLOSEDATE);
			fi.CanEQ = true;
			fi.CanNEQ = true;
			fi.CanLIKE = true;
			fi.CanNLIKE = true;
			fi.CanRANGE = true;
			fi.CanNRANGE = true;
			fi.SupportDateSearchConstant = true;
			fi.SupportUserSearchConstant = false;
			FieldMap.Add(MaxDataLocal.GetString(ResourceNameConstants.SearchKey_CloseByDate), fi);

			fi = new MxFieldInfo(MxOpportunityData.ACTUAL_REVENUE);
			fi.CanEQ = true;
			fi.CanNEQ = true;
			fi.CanLIKE = true;
			fi.CanNLIKE = true;
			fi.CanRANGE = true;
			fi.CanNRANGE = true;
			fi.SupportDateSearchConstant = false;
			fi.SupportUserSearchConstant = false;
			FieldMap.Add(MaxDataLocal.GetString(ResourceNameConstants.SearchKey_ActualRevenue), fi);

			fi = new MxFieldInfo(MxOpportunityData.FORECAST_REVENUE);
			fi.CanEQ = true;
			fi.CanNEQ = true;
			fi.CanLIKE = true;
			fi.CanNLIKE = true;
			fi.CanRANGE = true;
			fi.CanNRANGE = true;
			fi.SupportDateSearchConstant = false;
			fi.SupportUserSearchConstant = false;
			FieldMap.Add(MaxDataLocal.GetString(ResourceNameConstants.SearchKey_ForecastRevenue), fi);

			// Figure
			fi = new MxFieldInfo(MaxDataLocal.GetString(ResourceNameConstants.SearchField_Figure));
			fi.CanEQ = true;
			fi.CanNEQ = true;
			fi.CanLIKE = true;
			fi.CanNLIKE = true;
			fi.CanRANGE = true;
			fi.CanNRANGE = true;
			fi.SupportDateSearchConstant = false;
			fi.SupportUserSearchConstant = false;
			FieldMap.Add(MaxDataLocal.GetString(ResourceNameConstants.SearchField_Figure), fi);

			// Start Date
			fi = new MxFieldInfo(MxOpportunityData.START_DATE);
			fi.CanEQ = true;
			fi.CanNEQ = true;
			fi.CanLIKE = true;
			fi.CanNLIKE = true;
			fi.CanRANGE = true;
			fi.CanNRANGE = true;
			fi.SupportDateSearchConstant = true;
			fi.SupportUserSearchConstant = false;
			FieldMap.Add(MaxDataLocal.GetString(ResourceNameConstants.SearchKey_StartDate), fi);

			fi = new MxFieldInfo(MxOpportunityData.USERID);
			fi.CanEQ = true;
			fi.CanNEQ = true;
			fi.CanLIKE = true;
			fi.CanNLIKE = true;
			fi.CanRANGE = true;
			fi.CanNRANGE = true;
			fi.SupportDateSearchConstant = false;
			fi.SupportUserSearchConstant = false;
			FieldMap.Add(MaxDataLocal.GetString(ResourceNameConstants.SearchKey_UserID), fi);

			// Last Mod Date
			fi = new MxFieldInfo(MxOpportunityData.LAST_MODIFY_DATE);
			fi.CanEQ = true;
			fi.CanNEQ = true;
			fi.CanLIKE = true;
			fi.CanNLIKE = true;
			fi.CanRANGE = true;
			fi.CanNRANGE = true;
			fi.SupportDateSearchConstant = true;
			fi.SupportUserSearchConstant = false;
			FieldMap.Add(MaxDataLocal.GetString(ResourceNameConstants.SearchKey_LastModifyDate), fi);

			// Currently Active Project Stage
			fi = new MxFieldInfo(MaxDataLocal.GetString(ResourceNameConstants.USearchField_CurrentProjectStage));
			fi.CanEQ = true;
			fi.CanNEQ = true;
			fi.CanLIKE = true;
			fi.CanNLIKE = true;
			fi.CanRANGE = true;
			fi.CanNRANGE = true;
			fi.SupportDateSearchConstant = false;
			fi.SupportUserSearchConstant = false;
			FieldMap.Add(MaxDataLocal.GetString(ResourceNameConstants.USearchField_CurrentProjectStage), fi);

			// Completion Reason
			fi = new MxFieldInfo(MaxDataLocal.GetString(ResourceNameConstants.SearchField_CompletionReason));
			fi.CanEQ = true;
			fi.CanNEQ = true;
			fi.CanLIKE = true;
			fi.CanNLIKE = true;
			fi.CanRANGE = true;
			fi.CanNRANGE = true;
			fi.SupportDateSearchConstant = false;
			fi.SupportUserSearchConstant = false;
			FieldMap.Add(MaxDataLocal.GetString(ResourceNameConstants.SearchKey_CompletionReason), fi);

			// Modify Date
			fi = new MxFieldInfo(SystemFieldNames.MODIFYDATE);
			fi.CanEQ = true;
			fi.CanNEQ = true;
			fi.CanLIKE = true;
			fi.CanNLIKE = true;
			fi.CanRANGE = true;
			fi.CanNRANGE = true;
			fi.SupportDateSearchConstant = false;
			fi.SupportUserSearchConstant = false;
			FieldMap.Add(MaxDataLocal.GetString(ResourceNameConstants.USearchField_ModifyDate), fi);

			// Opp Campaign ID
			fi = new MxFieldInfo(MxOpportunityData.CAMPAIGN_ID);
			// The campaign id supports equality only. At the Add below, its key is the raw
			// resource constant rather than its localized text, and DoEqualFilter matches it
			// case-insensitively against that same constant.
			fi.CanEQ = true;
			fi.CanNEQ = false;
			fi.CanLIKE = false;
			fi.CanNLIKE = false;
			fi.CanRANGE = false;
			fi.CanNRANGE = false;
			fi.SupportDateSearchConstant = false;
			fi.SupportUserSearchConstant = false;
			FieldMap.Add(ResourceNameConstants.SearchField_Campaign, fi);

			#endregion

			#region invisible fields

			string strField;

			// Invisible fields set only the operator flags, never the search-constant flags, and
			// use the field name itself as the key.
			strField = MaxDataLocal.GetString(ResourceNameConstants.USearchField_CreateByID);
			fi = new MxFieldInfo(strField);
			fi.CanEQ = true;
			fi.CanNEQ = false;
			fi.CanLIKE = false;
			fi.CanNLIKE = false;
			fi.CanRANGE = false;
			fi.CanNRANGE = false;
			FieldMap.Add(strField, fi);

			strField = MaxDataLocal.GetString(ResourceNameConstants.USearchField_ModifyByID);
			fi = new MxFieldInfo(strField);
			fi.CanEQ = true;
			fi.CanNEQ = false;
			fi.CanLIKE = false;
			fi.CanNLIKE = false;
			fi.CanRANGE = false;
			fi.CanNRANGE = false;
			FieldMap.Add(strField, fi);

			strField = MaxDataLocal.GetString(ResourceNameConstants.SearchField_PrimaryContactId);
			fi = new MxFieldInfo(strField);
			fi.CanEQ = true;
			fi.CanNEQ = false;
			fi.CanLIKE = false;
			fi.CanNLIKE = false;
			fi.CanRANGE = false;
			fi.CanNRANGE = false;
			FieldMap.Add(strField, fi);

			strField = MaxDataLocal.GetString(ResourceNameConstants.SearchField_ContactId);
			fi = new MxFieldInfo(strField);
			fi.CanEQ = true;
			fi.CanNEQ = false;
			fi.CanLIKE = false;
			fi.CanNLIKE = false;
			fi.CanRANGE = false;
			fi.CanNRANGE = false;
			FieldMap.Add(strField, fi);

			strField = MaxDataLocal.GetString(ResourceNameConstants.FriendlyFieldName_Process);
			fi = new MxFieldInfo(strField);
			fi.CanEQ = true;
			fi.CanNEQ = false;
			fi.CanLIKE = false;
			fi.CanNLIKE = false;
			fi.CanRANGE = false;
			fi.CanNRANGE = false;
			FieldMap.Add(strField, fi);

			// The CSV file name, the opportunity number and both status entries add not-equal to
			// equality; the id fields above allow equality alone.
			strField = MaxDataLocal.GetString(ResourceNameConstants.USearchField_CsvFilename);
			fi = new MxFieldInfo(strField);
			fi.CanEQ = true;
			fi.CanNEQ = true;
			fi.CanLIKE = false;
			fi.CanNLIKE = false;
			fi.CanRANGE = false;
			fi.CanNRANGE = false;
			FieldMap.Add(strField, fi);

			strField = MaxDataLocal.GetString(ResourceNameConstants.USearchField_OpportunityNumber);
			fi = new MxFieldInfo(strField);
			fi.CanEQ = true;
			fi.CanNEQ = true;
			fi.CanLIKE = false;
			fi.CanNLIKE = false;
			fi.CanRANGE = false;
			fi.CanNRANGE = false;
			FieldMap.Add(strField, fi);

			// Status is registered twice, under the raw system field name and under the localized
			// status name below, so the map holds a key for each spelling.
			strField = SystemFieldNames.STATUS;
			fi = new MxFieldInfo(strField);
			fi.CanEQ = true;
			fi.CanNEQ = true;
			fi.CanLIKE = false;
			fi.CanNLIKE = false;
			fi.CanRANGE = false;
			fi.CanNRANGE = false;
			FieldMap.Add(strField, fi);

			fi = new MxFieldInfo(MaxDataLocal.GetString(ResourceNameConstants.SearchField_Status));
			fi.CanEQ = true;
			fi.CanNEQ = true;
			fi.CanLIKE = false;
			fi.CanNLIKE = false;
			fi.CanRANGE = false;
			fi.CanNRANGE = false;
			FieldMap.Add(MaxDataLocal.GetString(ResourceNameConstants.SearchField_Status), fi);

			// Competitor, partner, customer and owner get equal and not-equal only, through
			// SetFilterFlags. DoEqualFilter captures the competitor and partner values in fields
			// instead of filtering on them.
			SetFilterFlags(MaxDataLocal.GetString(ResourceNameConstants.USearchField_Competitor));
			SetFilterFlags(MaxDataLocal.GetString(ResourceNameConstants.USearchField_Partner));
			SetFilterFlags(MaxDataLocal.GetString(ResourceNameConstants.USearchField_Customer));
			SetFilterFlags(MaxDataLocal.GetString(ResourceNameConstants.USearchField_Owner));

			#endregion

			// Clears the first linked-entry name and type before any equal filter can set them;
			// the second pair is not touched here.
			m_srtFieldName = null;
			m_srtFieldTypeID = 0;

		}

		/// <summary>
		/// Inheriting classes should filter the "maFriendlyKeyvalue" of each element in the list
		/// as appropriate for the object they represent. By calling the associated Val function
		/// with the "sFriendlyKey" member as a parameter.
		/// </summary>
		/// <param name="pList"></param>
		protected override void DoListFilter(ArrayList pList)
		{
			// Builds m_listIndexFilter with 26 bytes per list entry and sends no searcher filter.
			// For each entry that parses as an opportunity key, bytes 0–23 of its record take the
			// characters of Value1: each char is cast to a byte, which keeps only its low 8 bits,
			// and at most 24 chars are copied. Byte 24 takes Value2 modulo 256 and byte 25 takes
			// Value2 divided by 256. Entries of other kinds leave their record all zero.
			int iSize = pList.Count * 26;

			m_listIndexFilter = new byte[iSize];

			for (int i = 0; i < iSize; i++)
			{
				m_listIndexFilter[i] = 0;
			}

			// j always points at the last byte of the current record: 25 for entry 0 and 51 for
			// entry 1. So j - 25 is the record start, and j - 1 and j hold the two number bytes.
			int j = 25;

			foreach (object obj in pList)
			{
				MxKey akey = new MxKey(obj.ToString());
				if (akey.IsForObject(MaxDataLocal.GetString(ResourceNameConstants.MxKey_Opportunity)))
				{
					// Copies characters into the record. The break once i reaches 23 caps the copy
					// at 24 bytes, so it never spills into the number bytes at 24 and 25.
					for (int i = 0; i < akey.Value1.ToString().Length; i++)
					{
						m_listIndexFilter[i + j - 25] = (byte)(akey.Value1.ToString()[i]);
						if (i >= 23)
							break;
					}

					// Example: Value2 = 300 gives bLow 44 and bHigh 1. Convert.ToByte throws
					// OverflowException when the quotient passes 255 or either part is negative,
					// so only Value2 from 0 to 65535 fits.
					int iTemp = Convert.ToInt32(akey.Value2);
					byte bHigh = Convert.ToByte(iTemp / 256);
					byte bLow = Convert.ToByte(iTemp % 256);

					m_listIndexFilter[j - 1] = bLow;
					m_listIndexFilter[j] = bHigh;
				}

				if (null != akey)
					akey.Dispose();

				// j advances for every entry, matched or not, so each record stays at the same
				// position as its entry in pList.
				j += 26;
			}
		}

		/// <summary>
		/// Inheriting classes should filter the "sFavoriteListKeyValue" parameter value
		/// as appropriate for the object they represent.
		/// </summary>
		/// <param name="sFavoriteListKeyValue"></param>
		protected override void DoFlistFilter(string sFavoriteListKeyValue)
		{
			// Grab index from key
			int iFavoriteListKeyIndex = 0;
			// The loop body runs at most once because of the break. An empty key never enters it
			// and reaches the throw below, and a key of another object type throws inside it. A
			// valid key's Value is converted to int and stored in iFavoriteListKey.
			int iLength = sFavoriteListKeyValue.Length;
			bool bIsFavoriteListKey = false;
			while (iFavoriteListKeyIndex < iLength)
			{
				MxKey maKey = new MxKey(sFavoriteListKeyValue);
				bIsFavoriteListKey = maKey.IsForObject(MaxDataLocal.GetString(ResourceNameConstants.MxKey_FavoriteList));
				if (!bIsFavoriteListKey)
					throw new MxKeyTypeException(sFavoriteListKeyValue);

				iFavoriteListKeyIndex = System.Convert.ToInt32(maKey.Value);
				if (null != maKey)
					maKey.Dispose();

				break;
			}

			if (!bIsFavoriteListKey)
				throw new MxKeyTypeException(sFavoriteListKeyValue);

			this.iFavoriteListKey = iFavoriteListKeyIndex;
		}

		/// <summary>
		/// Inherited classes should filter here
		/// </summary>
		/// <param name="sKeyValue"></param>
		protected override void DoKeyFilter(string sKeyValue)
		{
			// Hands the main search key, together with the searcher passed by ref, to
			// Opportunity.ReconstructMainSearchKey.
			Opportunity.ReconstructMainSearchKey(ref maAccessObj, sKeyValue);
		}

		/// <summary>
		/// Inherited classes should filter here
		/// </summary>
		/// <param name="sFriendlyField"></param>
		/// <param name="sField"></param>
		/// <param name="sSearch"></param>
		/// <param name="bNeg"></param>
		protected override void DoEqualFilter(string sFriendlyField, string sField, string sSearch, bool bNeg)
		{
			// Dispatches on the friendly field name using culture-sensitive, case-sensitive
			// CompareTo, and the first match wins. The date branches further down test the
			// underlying field name instead, and a field that matches nothing falls through to a
			// LIKE filter at the end. Most branches first let a no-value helper claim the search
			// when sSearch is the no-value code, then wrap their searcher assignments in a
			// sub-filter whose negation flag is bNeg.
			if (0 == sFriendlyField.CompareTo(MaxDataLocal.GetString(ResourceNameConstants.USearchField_Status)))
			{
				// Status uses the numeric no-value handling; the 2 passed here selects the
				// MxDouble-range case of SetBasicFieldNoValue.
				if (SetBasicFieldNoValue(sField, 2 /*int*/, sSearch, bNeg))
					return;

				// Both the suspended and in-progress codes are assigned inside the one sub-filter,
				// so an in-progress search is sent with both values. Any other code is converted
				// to int directly, and non-numeric text makes Convert.ToInt32 throw
				// FormatException.
				maAccessObj.SubFilterStart(false, bNeg);
				if (0 == sSearch.CompareTo(MxOpportunityData.STATUS_IN_PROGRESS))
				{
					maAccessObj.Status = Convert.ToInt32(MxOpportunityData.STATUS_SUSPENDED);
					maAccessObj.Status = Convert.ToInt32(MxOpportunityData.STATUS_IN_PROGRESS);
				}
				else
					maAccessObj.Status = Convert.ToInt32(sSearch);
				maAccessObj.SubFilterEnd();
			}
			else if (0 == sFriendlyField.CompareTo(MaxDataLocal.GetString(ResourceNameConstants.USearchField_CompletionReason)))
			{
				// Completion reasons that share a name are treated as one. The search id is looked
				// up to get its name, and every reason of the four types with that same name goes
				// into the filter.
				if (SetBasicUdfFieldNoValue(sField, sSearch, bNeg))
					return;

				// All won, lost, cancelled and change-in-status reasons are read into compList
				// through a host object, sorted by name. EndSelect runs only when Select returned
				// rows, and the host object is released whether or not rows were found.
				OpportunityCompletionReasonList compList = new OpportunityCompletionReasonList();
				BridaTix.IOMSObject objReasonList = maHost.CreateObject(MaxDataLocal.GetString(ResourceNameConstants.BridaTixObject_OpportunityCompletionReason), loginString) as BridaTix.IOMSObject;
				objReasonList.Clear();

				objReasonList.SubFilterStart(false, false);
				objReasonList.Type = (int)OpportunityCompletionReasonTypeID.Won;
				objReasonList.Type = (int)OpportunityCompletionReasonTypeID.Lost;
				objReasonList.Type = (int)OpportunityCompletionReasonTypeID.Cancelled;
				objReasonList.Type = (int)OpportunityCompletionReasonTypeID.ChangeInStatus;
				objReasonList.SubFilterEnd();

				objReasonList.SetSortOrder(MaxDataLocal.GetString(ResourceNameConstants.SearchField_Name));
				if (objReasonList.Select(0))
				{
					do
					{
						OpportunityCompletionReason comp = new OpportunityCompletionReason(objReasonList.Type);
						if (comp.PopulateFields(objReasonList))
							compList.Add(comp);
					} while (objReasonList.GetNext());
					objReasonList.EndSelect();
				}
				ReleaseComObject(objReasonList);

				// Example: if ids 5 and 9 are both named "Price" and sSearch is "5", strCompareID
				// becomes "Price" and arFilter collects "5" and "9". When no id matches,
				// strCompareID stays empty and only reasons with an empty name are collected.
				string strCompareID = "";
				foreach (OpportunityCompletionReason comp in compList)
				{
					if (0 == sSearch.CompareTo(comp.OpportunityCompletionReasonId.ToString()))
					{
						strCompareID = comp.Name.m_sValue;
						break;
					}
				}

				// build list of ID's
				ArrayList arFilter = new ArrayList();
				foreach (OpportunityCompletionReason comp in compList)
				{
					string strTemp = comp.Name.m_sValue;
					if (0 == strCompareID.CompareTo(strTemp))
					{
						arFilter.Add(comp.OpportunityCompletionReasonId.ToString());
					}
				}

				// start filter
				maAccessObj.SubFilterStart(false, bNeg);
				// Each collected id is assigned to Reason_Id within the same sub-filter; if none
				// were collected, the fixed value -777 is assigned instead.
				if (arFilter.Count > 0)
				{
					foreach (string strTemp in arFilter)
						maAccessObj.Reason_Id = Convert.ToInt32(strTemp);
				}
				else
					maAccessObj.Reason_Id = -777;
				maAccessObj.SubFilterEnd();
			}
			else if (0 == sFriendlyField.CompareTo(MaxDataLocal.GetString(ResourceNameConstants.SearchField_Cost)))
			{
				if (SetBasicFieldNoValue(sField, 2 /*int*/, sSearch, bNeg))
					return;

				maAccessObj.SubFilterStart(false, bNeg);
				maAccessObj.Cost = Convert.ToDouble(sSearch);
				maAccessObj.SubFilterEnd();
			}
			else if (0 == sFriendlyField.CompareTo(MaxDataLocal.GetString(ResourceNameConstants.SearchField_Age)))
			{
				// Age is split by state inside one outer sub-filter negated by bNeg.
				// Closed-to-archived opportunities are matched on the stored Opportunity_Age, and
				// the rest on their start date. int.Parse below throws if the search is not an
				// integer.
				maAccessObj.SubFilterStart(false, bNeg);

				maAccessObj.SubFilterStart(true);
				maAccessObj.SetRange(SystemFieldNames.STATUS, (int)DBStateFlags.CLOSED, (int)DBStateFlags.ARCHIVED);
				maAccessObj.Opportunity_Age = Convert.ToInt32(sSearch);
				maAccessObj.SubFilterEnd();

				// Example: sSearch "10" matches start dates equal to the date ten days before
				// today in the current user's time zone. That date is taken at midnight and
				// formatted with MxDatePattern under the invariant culture. Init runs first only
				// when that time zone has not been loaded.
				int iDays = int.Parse(sSearch);
				if (m_CurrentUserTzInfo == null) Init();
				DateTime	dtNowMax = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, m_CurrentUserTzInfo);
				DateTime	dtNow = new DateTime(dtNowMax.Year, dtNowMax.Month, dtNowMax.Day);
				DateTime	dtCompareSt = dtNow.AddDays(-iDays);
				string		strCompareSt = dtCompareSt.ToString(MxDateTime.MxDatePattern, DateTimeFormatInfo.InvariantInfo);

				// The second group covers status from the no-value code through in-progress.
				maAccessObj.SubFilterStart(true);
				maAccessObj.SetRange(SystemFieldNames.STATUS, SharedUtil.NoValueAssignedCode, MxOpportunityData.STATUS_IN_PROGRESS);
				maAccessObj.Start_Date = strCompareSt;	// because start date cannot > today (local)
				maAccessObj.SubFilterEnd();

				maAccessObj.SubFilterEnd();
			}
			else if (0 == sFriendlyField.CompareTo(MaxDataLocal.GetString(ResourceNameConstants.USearchField_StageAge)))
			{
				// Stage age is searched as a string against the current-stage-age column. The
				// value is split at its last MxKey separator into stage id and order number; for
				// example, "S1", separator, "3" gives id S1 and number 3. An unparseable number
				// stays 0, and a value whose separator is missing or first adds no filter at all.
				if (SetBasicFieldNoValue(MxUdfData.CURRENT_STAGE_AGE, 3 /*string*/, sSearch, bNeg))
					return;

				int iStageNumberOrder = 0;
				int iSep = sSearch.LastIndexOf(MxKey.m_Seperator);

				if (iSep > 0)
				{
					string strOrder = sSearch.Substring(iSep + 1);
					string strID = sSearch.Substring(0, iSep);
					try { iStageNumberOrder = int.Parse(strOrder); }
					catch (Exception) { }

					maAccessObj.SubFilterStart(true, bNeg);
					maAccessObj.Current_Stage_Id = strID;
					maAccessObj.Current_Stage_Number = iStageNumberOrder;
					maAccessObj.SubFilterEnd();
				}
			}
			else if (0 == sFriendlyField.CompareTo(MaxDataLocal.GetString(ResourceNameConstants.USearchField_OriginalProject)))
			{
				// SalesProcess.GetProcessIdFromKey returns the process id and writes the order
				// number through the ref argument; both go into one sub-filter.
				if (SetBasicFieldNoValue(MxUdfData.ORIGINAL_PROCESS, 3 /*string*/, sSearch, bNeg))
					return;

				int iOrderNumber = 0;
				string strProStageKey = SalesProcess.GetProcessIdFromKey(sSearch, ref iOrderNumber);

				maAccessObj.SubFilterStart(true, bNeg);
				maAccessObj.Original_Process_Id = strProStageKey;
				maAccessObj.Original_Process_Number = iOrderNumber;
				maAccessObj.SubFilterEnd();
			}
			else if (0 == sFriendlyField.CompareTo(MaxDataLocal.GetString(ResourceNameConstants.USearchField_Probability)))
			{
				if (SetBasicFieldNoValue(sField, 2 /*int*/, sSearch, bNeg))
					return;

				maAccessObj.SubFilterStart(false, bNeg);
				maAccessObj.Probability_Closing = Convert.ToInt32(sSearch);
				maAccessObj.SubFilterEnd();
			}
			else if (0 == sFriendlyField.CompareTo(MaxDataLocal.GetString(ResourceNameConstants.USearchField_AccountID)))
			{
				// The account id is compared as a string through Client_Id.
				if (SetBasicFieldNoValue(sField, 3 /*string*/, sSearch, bNeg))
					return;

				maAccessObj.SubFilterStart(false, bNeg);
				maAccessObj.Client_Id = sSearch;
				maAccessObj.SubFilterEnd();
			}
			else if (0 == sFriendlyField.CompareTo(MaxDataLocal.GetString(ResourceNameConstants.USearchField_Number)))
			{
				// Number is a prefix search: the wildcard is appended unless the text already ends
				// with it, so "42" becomes "42" followed by the wildcard.
				if (SetBasicFieldNoValue(sField, 3 /*string*/, sSearch, bNeg))
					return;

				if (false == sSearch.EndsWith(MxSearchString.m_strWildCard))
					maAccessObj.SetFilterLike(sField, sSearch + MxSearchString.m_strWildCard, bNeg, false);
				else
					maAccessObj.SetFilterLike(sField, sSearch, bNeg, false);
			}
			else if (0 == sFriendlyField.CompareTo(MaxDataLocal.GetString(ResourceNameConstants.USearchField_Type)))
			{
				// Type always LIKE-filters the system type field, whatever sField holds.
				if (SetBasicFieldNoValue(SystemFieldNames.TYPE, 3 /*string*/, sSearch, bNeg))
					return;

				maAccessObj.SetFilterLike(SystemFieldNames.TYPE, sSearch, bNeg, false);
			}
			else if (0 == sFriendlyField.CompareTo(MaxDataLocal.GetString(ResourceNameConstants.USearchField_Source)) ||
					 0 == sFriendlyField.CompareTo(MaxDataLocal.GetString(ResourceNameConstants.USearchField_SourceDescription)) ||
					 0 == sFriendlyField.CompareTo(MaxDataLocal.GetString(ResourceNameConstants.USearchField_SourceDate)))
			{
				// Source and its description and date variants need a Number key and LIKE-filter
				// sField with that key's value. Any other key sets Contact_Number to 90909, as the
				// user, strategy and currency branches do.
				if (SetBasicFieldNoValue(sField, 3 /*string*/, sSearch, bNeg))
					return;

				MxKey oppKey = new MxKey(sSearch);

				if (oppKey.IsForObject(MaxDataLocal.GetString(ResourceNameConstants.MxKey_Number)))
				{
					maAccessObj.SetFilterLike(sField, oppKey.Value, bNeg, false);
				}
				else
					maAccessObj.Contact_Number = 90909;
			}
			else if (0 == sFriendlyField.CompareTo(MaxDataLocal.GetString(ResourceNameConstants.USearchField_NextAction)))
			{
				if (SetBasicFieldNoValue(MxOpportunityData.NEXTACTION, 3 /*string*/, sSearch, bNeg))
					return;

				maAccessObj.SetFilterLike(MxOpportunityData.NEXTACTION, sSearch, bNeg, false);
			}
			else if (0 == sFriendlyField.CompareTo(MaxDataLocal.GetString(ResourceNameConstants.USearchField_Name)))
			{
				if (SetBasicFieldNoValue(MxOpportunityData.NAME, 3 /*string*/, sSearch, bNeg))
					return;

				maAccessObj.SetFilterLike(MxOpportunityData.NAME, sSearch, bNeg, false);
			}
			else if (0 == sFriendlyField.CompareTo(MaxDataLocal.GetString(ResourceNameConstants.USearchField_LocationState)))
			{
				if (SetBasicFieldNoValue(MxOpportunityData.LOCATION_STATE, 3 /*string*/, sSearch, bNeg))
					return;

				maAccessObj.SetFilterLike(MxOpportunityData.LOCATION_STATE, sSearch, bNeg, false);
			}
			else if (0 == sFriendlyField.CompareTo(MaxDataLocal.GetString(ResourceNameConstants.USearchField_UserID)))
			{
				// The user id must be a user key; its value, converted to int, becomes Team_Id.
				if (SetBasicFieldNoValue(MxOpportunityData.USERID, 2 /*int*/, sSearch, bNeg))
					return;

				MxKey userID = new MxKey(sSearch);
				if (userID.IsForObject(MaxDataLocal.GetString(ResourceNameConstants.MxKey_User)))
				{
					maAccessObj.SubFilterStart(false, bNeg);
					maAccessObj.Team_Id = System.Convert.ToInt32(userID.Value);
					maAccessObj.SubFilterEnd();
				}
				else
					maAccessObj.Contact_Number = 90909;
			}
			else if (0 == sFriendlyField.CompareTo(MaxDataLocal.GetString(ResourceNameConstants.USearchField_OppStrategy)))
			{
				// Strategy matches the given strategy and every strategy whose Orig_Strat_Id
				// points at it. These are sent as one separator-joined list through SetEnumValue.
				if (SetBasicFieldNoValue(MxOpportunityData.STRATEGY, 3 /*string*/, sSearch, bNeg))
					return;

				MxKey oppKey = new MxKey(sSearch);
				if (oppKey.IsForObject(MaxDataLocal.GetString(ResourceNameConstants.MxKey_OppStrategy)))
				{
					// The int is reinterpreted as unsigned, so a key value of -1 becomes
					// uint.MaxValue, and only that value appends the no-value code to the list.
					// The child lookup receives -1 again after the cast back to int.
					uint uiTemp = (uint)System.Convert.ToInt32(oppKey.Value);

					string strNewIn = "";
					strNewIn += SharedUtilityDefinitions.DatabaseConstants.LIST_SEPERATOR;
					strNewIn += System.Convert.ToString(uiTemp);		// Add the normal - what will become a child

					if (uiTemp == uint.MaxValue)
						strNewIn += SharedUtilityDefinitions.DatabaseConstants.LIST_SEPERATOR + SharedUtil.NoValueAssignedCode;

					// Need to find all children now...
					BridaTix.IStrategy activity = maHost.CreateObject(MaxDataLocal.GetString(ResourceNameConstants.BridaTixObject_Strategy), loginString) as BridaTix.IStrategy;
					// Each child strategy id found is appended after a separator; EndSelect runs
					// only after a successful Select.
					activity.Clear();
					activity.Orig_Strat_Id = (int)uiTemp;
					if (activity.Select(0))
					{
						do
						{
							int iTempKey = activity.Strategy_Id;
							strNewIn += SharedUtilityDefinitions.DatabaseConstants.LIST_SEPERATOR + System.Convert.ToString(iTempKey);
						}
						while (activity.GetNext());
						activity.EndSelect();
					}
					ReleaseComObject(activity);
					// Example: key value 7 with children 12 and 15 builds separator, 7, separator,
					// 12, separator, 15. TrimStart then drops the leading separator, leaving 7, 12
					// and 15 joined by it.
					strNewIn = strNewIn.TrimStart(SharedUtilityDefinitions.DatabaseConstants.LIST_SEPERATOR.ToCharArray());

					maAccessObj.SubFilterStart(false, bNeg);
					maAccessObj.SetEnumValue(MxOpportunityData.STRATEGY, strNewIn);
					maAccessObj.SubFilterEnd();
				}
				else
					maAccessObj.Contact_Number = 90909;
			}
			else if (0 == sFriendlyField.CompareTo(MaxDataLocal.GetString(ResourceNameConstants.USearchField_Currency)))
			{
				// Currency treats the corporate currency specially. An empty search or the
				// corporate key matches records with the corporate currency id or an empty
				// currency id. Any other currency key matches its own id only.
				if (SetBasicFieldNoValue(MxOpportunityData.CURRENCYID, 3 /*string*/, sSearch, bNeg))
					return;

				// A temporary OpportunityAccess is opened only to read the corporate currency key,
				// then disposed.
				OpportunityAccess oppAccess = new OpportunityAccess(maHost, loginString);
				string strTemp = oppAccess.ReadCorporateCurrencyKey().ToString();
				oppAccess.Dispose();

				if (!(0 == sSearch.Length || 0 == sSearch.CompareTo(strTemp)))
				{
					MxKey currencyID = new MxKey(sSearch);

					if (currencyID.IsForObject(MaxDataLocal.GetString(ResourceNameConstants.MxKey_Currency)))
					{
						maAccessObj.SubFilterStart(false, bNeg);
						maAccessObj.Revenue_Currency_Id = currencyID.Value.ToString();
						maAccessObj.SubFilterEnd();
					}
					else
						maAccessObj.Contact_Number = 90909;
					currencyID.Dispose();
				}
				else
				{
					MxKey defaultCurrency = new MxKey(strTemp);

					if (defaultCurrency.IsForObject(MaxDataLocal.GetString(ResourceNameConstants.MxKey_Currency)))
					{
						// The inner sub-filter holds both the corporate id and the empty string.
						// Text that is not a currency key sets Contact_Number to 90910 on this
						// path instead of 90909.
						maAccessObj.SubFilterStart(false, bNeg);
						maAccessObj.SubFilterStart(false);
						maAccessObj.Revenue_Currency_Id = defaultCurrency.Value.ToString();
						maAccessObj.Revenue_Currency_Id = "";
						maAccessObj.SubFilterEnd();
						maAccessObj.SubFilterEnd();
					}
					else
						maAccessObj.Contact_Number = 90910;
					defaultCurrency.Dispose();
				}
			}
			else if (0 == sFriendlyField.CompareTo(MaxDataLocal.GetString(ResourceNameConstants.USearchField_Figure)) ||
					 0 == sFriendlyField.CompareTo(MaxDataLocal.GetString(ResourceNameConstants.USearchField_Actual)))
			{
				//special case value fields
				maAccessObj.SubFilterStart(false, bNeg);
				// Figure and actual revenue share one value test, split by state. A select filter
				// opened with false, the form DoStartFilter uses for any iType other than 1, holds
				// not-closed opportunities matched on forecast revenue and closed ones matched on
				// actual revenue. The negated sub-filter around the closed status selects the
				// not-closed side.
				maAccessObj.BeginSelectFilter(false);
				maAccessObj.SubFilterStart(true);
				maAccessObj.SubFilterStart(true, true);
				maAccessObj.Status = (int)DBStateFlags.CLOSED;
				maAccessObj.SubFilterEnd();
				maAccessObj.Forecast_Revenue = Convert.ToDouble(sSearch);
				maAccessObj.SubFilterEnd();
				maAccessObj.SubFilterStart(true);
				maAccessObj.Status = (int)DBStateFlags.CLOSED;
				maAccessObj.Actual_Revenue = Convert.ToDouble(sSearch);
				maAccessObj.SubFilterEnd();
				maAccessObj.EndSelectFilter();
				maAccessObj.SubFilterEnd();
			}
			else if (0 == sFriendlyField.CompareTo(MaxDataLocal.GetString(ResourceNameConstants.USearchField_NextActivity)))
			{
				// Next activity sets NextAction and NextAction_Projected to the same text inside a
				// select filter opened with true, and the no-value code is sent as empty strings.
				// This branch tests NoValueAssignedCode with ==, which is case-sensitive, unlike
				// the case-insensitive checks in the helpers.
				maAccessObj.SubFilterStart(false, bNeg);
				maAccessObj.BeginSelectFilter(true);
				if (sSearch == NoValueAssignedCode)
				{
					maAccessObj.NextAction = "";
					maAccessObj.NextAction_Projected = "";
				}
				else
				{
					maAccessObj.NextAction = sSearch;
					maAccessObj.NextAction_Projected = sSearch;
				}
				maAccessObj.EndSelectFilter();
				maAccessObj.SubFilterEnd();
			}
			else if (0 == sFriendlyField.CompareTo(MaxDataLocal.GetString(ResourceNameConstants.USearchField_LinkedEntry)) ||
					 0 == sFriendlyField.CompareTo(MaxDataLocal.GetString(ResourceNameConstants.USearchField_LinkedEntryName)))
			{
				// Linked entries add no searcher filter. The key must be an address-book entry,
				// company, individual or contact key, else MxKeyTypeException is thrown, and its
				// Value1 and integer Value2 are kept in the fields. The no-value check runs
				// against the system type field.
				if (SetBasicFieldNoValue(SystemFieldNames.TYPE, 3 /*string*/, sSearch, bNeg))
					return;

				MxKey entryKey = new MxKey(sSearch);
				if (!entryKey.IsForObject(MaxDataLocal.GetString(ResourceNameConstants.MxKey_AbEntry)) &&
					!entryKey.IsForObject(MaxDataLocal.GetString(ResourceNameConstants.MxKey_Company)) &&
					!entryKey.IsForObject(MaxDataLocal.GetString(ResourceNameConstants.MxKey_Individual)) &&
					!entryKey.IsForObject(MaxDataLocal.GetString(ResourceNameConstants.MxKey_Contact)))
				{
					throw new MxKeyTypeException(sSearch);
				}

				m_srtFieldName = entryKey.Value1;
				m_srtFieldTypeID = System.Convert.ToInt32(entryKey.Value2);
			}
			else if (0 == sFriendlyField.CompareTo(MaxDataLocal.GetString(ResourceNameConstants.USearchField_SecondLinkedEntry)) ||
					 0 == sFriendlyField.CompareTo(MaxDataLocal.GetString(ResourceNameConstants.USearchField_SecondLinkedEntryName)))
			{
				// Same rules as the first linked entry, stored in the second pair of fields.
				if (SetBasicFieldNoValue(SystemFieldNames.TYPE, 3 /*string*/, sSearch, bNeg))
					return;

				MxKey entryKey = new MxKey(sSearch);
				if (!entryKey.IsForObject(MaxDataLocal.GetString(ResourceNameConstants.MxKey_AbEntry)) &&
					!entryKey.IsForObject(MaxDataLocal.GetString(ResourceNameConstants.MxKey_Company)) &&
					!entryKey.IsForObject(MaxDataLocal.GetString(ResourceNameConstants.MxKey_Individual)) &&
					!entryKey.IsForObject(MaxDataLocal.GetString(ResourceNameConstants.MxKey_Contact)))
				{
					throw new MxKeyTypeException(sSearch);
				}

				m_srtSecondFieldName = entryKey.Value1;
				m_srtSecondFieldTypeID = System.Convert.ToInt32(entryKey.Value2);
			}
			else if (string.Compare(sFriendlyField, ResourceNameConstants.SearchField_Campaign, true) == 0)
			{
				// Matched case-insensitively against the raw campaign constant that SetupFieldInfo
				// uses as the key. Only the key's Value1 is sent, with no check of the key's
				// object type.
				if (SetBasicFieldNoValue(MxOpportunityData.CAMPAIGN_ID, 3 /*string*/, sSearch, bNeg))
					return;

				MxKey campaignKey = new MxKey(sSearch);
				maAccessObj.SubFilterStart(false, bNeg);
				maAccessObj.Opp_Campaign_Id = campaignKey.Value1;
				maAccessObj.SubFilterEnd();
			}
			else if (0 == sFriendlyField.CompareTo(MaxDataLocal.GetString(ResourceNameConstants.USearchField_Contact)))
			{
				// A contact must be an entry, company, individual or contact key. Value1 becomes
				// the client id and Value2, converted to int, the contact number, both inside one
				// inner sub-filter.
				if (SetBasicFieldNoValue(MxOpportunityData.CONTACT, 3 /*string*/, sSearch, bNeg))
					return;

				MxKey contactKey = new MxKey(sSearch);
				if (!contactKey.IsForObject(MaxDataLocal.GetString(ResourceNameConstants.MxKey_AbEntry)) &&
					!contactKey.IsForObject(MaxDataLocal.GetString(ResourceNameConstants.MxKey_Company)) &&
					!contactKey.IsForObject(MaxDataLocal.GetString(ResourceNameConstants.MxKey_Individual)) &&
					!contactKey.IsForObject(MaxDataLocal.GetString(ResourceNameConstants.MxKey_Contact)))
				{
					throw new MxKeyTypeException(sSearch);
				}

				if (SetBasicFieldNoValue(MxOpportunityData.CONTACT, 3 /*string*/, sSearch, bNeg))
					return;

				maAccessObj.SubFilterStart(false, bNeg);
				maAccessObj.SubFilterStart(true);
				maAccessObj.Cont_Client_Id = contactKey.Value1.ToString();
				maAccessObj.Cont_Cont_No = System.Convert.ToInt32(contactKey.Value2.ToString());
				maAccessObj.SubFilterEnd();
				maAccessObj.SubFilterEnd();
			}
			else if (0 == sField.CompareTo(MxOpportunityData.START_DATE))
			{
				// The remaining date branches compare the underlying field name. A negated search
				// is wrapped in a negated sub-filter, while a plain one assigns the property
				// directly with no sub-filter.
				if (SetBasicFieldNoValue(sField, 1 /*date*/, sSearch, bNeg))
					return;

				if (bNeg)
					maAccessObj.SubFilterStart(true, true);
				maAccessObj.Start_Date = sSearch;
				if (bNeg)
					maAccessObj.SubFilterEnd();
			}
			else if (0 == sField.CompareTo(MxOpportunityData.LAST_MODIFY_DATE))
			{
				if (SetBasicFieldNoValue(sField, 1 /*date*/, sSearch, bNeg))
					return;

				if (bNeg)
					maAccessObj.SubFilterStart(true, true);
				maAccessObj.Last_Modify_Date = sSearch;
				if (bNeg)
					maAccessObj.SubFilterEnd();
			}
			else if (0 == sField.CompareTo(MxOpportunityData.CREATE_DATE))
			{
				if (SetBasicFieldNoValue(sField, 1 /*date*/, sSearch, bNeg))
					return;

				if (bNeg)
					maAccessObj.SubFilterStart(true, true);
				maAccessObj.Create_Date = sSearch;
				if (bNeg)
					maAccessObj.SubFilterEnd();
			}
			else if (0 == sField.CompareTo(DateFieldNames.DUEDATE))
			{
				// The due date field is written through the Last_Update_Date property.
				if (SetBasicFieldNoValue(sField, 1 /*date*/, sSearch, bNeg))
					return;

				if (bNeg)
					maAccessObj.SubFilterStart(true, true);
				maAccessObj.Last_Update_Date = sSearch;
				if (bNeg)
					maAccessObj.SubFilterEnd();
			}
			else if (0 == sField.CompareTo(SystemFieldNames.CLOSEDATE))
			{
				// Close date is checked together with last-modify date. For the no-value code,
				// compared ignoring case, a plain search puts both no-value tests in one
				// sub-filter, and a negated one sends them separately with bNeg. Other values
				// assign both properties inside one sub-filter negated by bNeg.
				if (string.Compare(sSearch, m_NoValueAssignedCode, true) == 0)
				{
					if (!bNeg)
					{
						maAccessObj.SubFilterStart(true);
						SetBasicFieldNoValue(SystemFieldNames.CLOSEDATE, 1 /*date*/, sSearch, false);
						SetBasicFieldNoValue(MxOpportunityData.LAST_MODIFY_DATE, 1 /*date*/, sSearch, false);
						maAccessObj.SubFilterEnd();
						return;
					}

					SetBasicFieldNoValue(SystemFieldNames.CLOSEDATE, 1 /*date*/, sSearch, bNeg);
					SetBasicFieldNoValue(MxOpportunityData.LAST_MODIFY_DATE, 1 /*date*/, sSearch, bNeg);
					return;
				}

				maAccessObj.SubFilterStart(false, bNeg);
				maAccessObj.Close_Date = sSearch;
				maAccessObj.Last_Modify_Date = sSearch;
				maAccessObj.SubFilterEnd();
			}
			else if (0 == sFriendlyField.CompareTo(MaxDataLocal.GetString(ResourceNameConstants.USearchField_Partner)))
			{
				// Only the value and its flag are stored, and a later partner condition overwrites
				// an earlier one.
				m_sPartnerManager = sSearch;
				m_bKeyContactFlag = 0 < new MxKey(sSearch).ObjectName.Length;
			}
			else if (0 == sFriendlyField.CompareTo(MaxDataLocal.GetString(ResourceNameConstants.USearchField_Competitor)))
			{
				m_sPartnerType = sSearch;
				m_bKeyCompetitorFlag = 0 < new MxKey(sSearch).ObjectName.Length;
			}
			else
			{
				// all other unknown fields
				if (SetBasicFieldNoValue(sField, 3 /*string*/, sSearch, bNeg))
					return;
				// Any other field gets the string no-value handling, else a LIKE filter on sField
				// with sSearch unchanged, so no wildcard is added.
				maAccessObj.SetFilterLike(sField, sSearch, bNeg, false);
			}
		}

		/// <summary>
		/// Inherited classes should filter here
		/// </summary>
		/// <param name="sFriendlyField"></param>
		/// <param name="sField"></param>
		/// <param name="sSearch"></param>
		/// <param name="bNeg"></param>
		protected override void DoLikeFilter(string sFriendlyField, string sField, string sSearch, bool bNeg)
		{
			// Maps a few friendly names onto their searcher fields before the LIKE filter and
			// passes every other field through by sField. Only the next-activity case passes true
			// as the last SetFilterLike argument, and only the modify-date name is compared
			// ignoring case.
			if (0 == sFriendlyField.CompareTo(MaxDataLocal.GetString(ResourceNameConstants.USearchField_NextActionDate)))
			{
				maAccessObj.SetFilterLike(MxOpportunityData.NEXT_ACTION_DATE, sSearch, bNeg, false);
			}
			else if (0 == sFriendlyField.CompareTo(MaxDataLocal.GetString(ResourceNameConstants.USearchField_CreateDate)))
			{
				maAccessObj.SetFilterLike(SystemFieldNames.CREATEDATE, sSearch, bNeg, false);
			}
			else if (0 == sFriendlyField.CompareTo(MaxDataLocal.GetString(ResourceNameConstants.USearchField_NextActivity)))
			{
				maAccessObj.SetFilterLike(MxOpportunityData.NEXT_ACTIVITY, sSearch, bNeg, true);
			}
			else if (string.Compare(sFriendlyField, MaxDataLocal.GetString(ResourceNameConstants.USearchField_ModifyDate), true) == 0)
			{
				maAccessObj.SetFilterLike(SystemFieldNames.MODIFYDATE, sSearch, bNeg, false);
			}
			else
				maAccessObj.SetFilterLike(sField, sSearch, bNeg, false);
		}

		/// <summary>
		/// Inherited classes should filter here
		/// </summary>
		/// <param name="sFriendlyField"></param>
		/// <param name="sField"></param>
		/// <param name="sMin"></param>
		/// <param name="sMax"></param>
		/// <param name="bNeg"></param>
		protected override void DoRangeFilter(string sFriendlyField, string sField, string sMin, string sMax, bool bNeg)
		{
			// Range dispatch on the friendly name, where the first match wins; a name that matches
			// nothing throws MxVerifyFieldSearchStringException, whose message ends with that
			// name. The first date branches pass only the upper bound through
			// MxDateTime.ToSearchString and leave sMin as given.
			if (0 == sFriendlyField.CompareTo(MaxDataLocal.GetString(ResourceNameConstants.SearchField_DueDate)))
			{
				maAccessObj.SubFilterStart(false, bNeg);
				maAccessObj.SetRange(DateFieldNames.DUEDATE, sMin, MxDateTime.ToSearchString(sMax));
				maAccessObj.SubFilterEnd();
			}
			else if (0 == sFriendlyField.CompareTo(MaxDataLocal.GetString(ResourceNameConstants.SearchField_ModifyDate)))
			{
				maAccessObj.SubFilterStart(false, bNeg);
				maAccessObj.SetRange(MxOpportunityData.LAST_MODIFY_DATE, sMin, MxDateTime.ToSearchString(sMax));
				maAccessObj.SubFilterEnd();
			}
			else if (0 == sFriendlyField.CompareTo(MaxDataLocal.GetString(ResourceNameConstants.USearchField_CloseDate)))
			{
				// Close date uses SetFilterRange with bNeg and true as its own negation arguments
				// instead of a negated sub-filter.
				maAccessObj.SetFilterRange(SystemFieldNames.CLOSEDATE, sMin, MxDateTime.ToSearchString(sMax), bNeg, true);
			}
			else if (0 == sFriendlyField.CompareTo(MaxDataLocal.GetString(ResourceNameConstants.USearchField_CloseByDate)))
			{
				maAccessObj.SubFilterStart(false, bNeg);
				maAccessObj.SetRange(SystemFieldNames.CLOSEDATE, sMin, MxDateTime.ToSearchString(sMax));
				maAccessObj.SubFilterEnd();
			}
			else if (0 == sFriendlyField.CompareTo(MaxDataLocal.GetString(ResourceNameConstants.SearchField_CreateDate)))
			{
				maAccessObj.SubFilterStart(false, bNeg);
				maAccessObj.SetRange(MxOpportunityData.CREATE_DATE, sMin, MxDateTime.ToSearchString(sMax));
				maAccessObj.SubFilterEnd();
			}
			else if (0 == sFriendlyField.CompareTo(MaxDataLocal.GetString(ResourceNameConstants.USearchField_StartDate)))
			{
				maAccessObj.SubFilterStart(false, bNeg);
				maAccessObj.SetRange(MxOpportunityData.START_DATE, sMin, MxDateTime.ToSearchString(sMax));
				maAccessObj.SubFilterEnd();
			}
			else if (0 == sFriendlyField.CompareTo(MaxDataLocal.GetString(ResourceNameConstants.USearchField_StageAge)))
			{
				maAccessObj.SubFilterStart(false, bNeg);
				// A stage-age range filters the current stage age column.
				maAccessObj.SetRange(MxUdfData.CURRENT_STAGE_AGE, sMin, sMax);
				maAccessObj.SubFilterEnd();
			}
			else if (0 == sFriendlyField.CompareTo(MaxDataLocal.GetString(ResourceNameConstants.USearchField_Figure)) ||
					 0 == sFriendlyField.CompareTo(MaxDataLocal.GetString(ResourceNameConstants.USearchField_Actual)))
			{
				//special case value field
				maAccessObj.SubFilterStart(false, bNeg);
				// Same state split as the equal-figure branch, built from nested sub-filters
				// instead of a select filter. Not-closed rows are tested on forecast revenue and
				// closed rows on actual revenue, each with the raw bounds.
				maAccessObj.SubFilterStart(true);
				maAccessObj.SubFilterStart(true, true);
				maAccessObj.Status = (int)DBStateFlags.CLOSED;
				maAccessObj.SubFilterEnd();
				maAccessObj.SetRange(MxOpportunityData.FORECAST_REVENUE, sMin, sMax);
				maAccessObj.SubFilterEnd();
				maAccessObj.SubFilterStart(true);
				maAccessObj.Status = (int)DBStateFlags.CLOSED;
				maAccessObj.SetRange(MxOpportunityData.ACTUAL_REVENUE, sMin, sMax);
				maAccessObj.SubFilterEnd();
				maAccessObj.SubFilterEnd();
			}
			else if ((0 == sFriendlyField.CompareTo(MaxDataLocal.GetString(ResourceNameConstants.SearchField_Cost))) ||
					 (0 == sFriendlyField.CompareTo(MaxDataLocal.GetString(ResourceNameConstants.USearchField_Probability))))
			{
				// Cost and probability pass the bounds unchanged to SetRange on sField.
				maAccessObj.SubFilterStart(false, bNeg);
				maAccessObj.SetRange(sField, sMin, sMax);
				maAccessObj.SubFilterEnd();
			}
			else if (0 == sFriendlyField.CompareTo(MaxDataLocal.GetString(ResourceNameConstants.SearchField_Age)))
			{
				// Age range: closed-to-archived rows match on the stored age held in sField, and
				// the others match on start date.
				maAccessObj.SubFilterStart(false, bNeg);

				maAccessObj.SubFilterStart(true);
				maAccessObj.SetRange(SystemFieldNames.STATUS, (int)DBStateFlags.CLOSED, (int)DBStateFlags.ARCHIVED);
				maAccessObj.SetRange(sField, sMin, sMax);
				maAccessObj.SubFilterEnd();

				// The bounds swap when they become dates. With sMin "5" and sMax "30", the start
				// date must fall from 30 days before today to 5 days before today, both counted
				// from midnight in the user's time zone. The upper date is passed through
				// ToSearchString, and int.Parse throws on non-integer bounds.
				int iDaysFrom = int.Parse(sMin);
				int iDaysTo = int.Parse(sMax);
				string strDateTo;
				string strDateFrom;
				if (m_CurrentUserTzInfo == null) Init();
				DateTime	dtNowMax = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, m_CurrentUserTzInfo);

				DateTime	dtNow = new DateTime(dtNowMax.Year, dtNowMax.Month, dtNowMax.Day);
				DateTime	dtCompareOpen = dtNow.AddDays(-iDaysTo);
				DateTime	dtCompareClose = dtNow.AddDays(-iDaysFrom);

				strDateTo = dtCompareOpen.ToString(MxDateTime.MxDatePattern, DateTimeFormatInfo.InvariantInfo);
				strDateFrom = dtCompareClose.ToString(MxDateTime.MxDatePattern, DateTimeFormatInfo.InvariantInfo);

				maAccessObj.SubFilterStart(true);
				maAccessObj.SetRange(SystemFieldNames.STATUS, SharedUtil.NoValueAssignedCode, MxOpportunityData.STATUS_IN_PROGRESS);
				maAccessObj.SetRange(MxOpportunityData.START_DATE, strDateTo, MxDateTime.ToSearchString(strDateFrom));	// because start date cannot > today (local)
				maAccessObj.SubFilterEnd();

				maAccessObj.SubFilterEnd();
			}
			else if ((0 == sFriendlyField.CompareTo(MaxDataLocal.GetString(ResourceNameConstants.USearchField_NextActionDate))) ||
					 (0 == sFriendlyField.CompareTo(MaxDataLocal.GetString(ResourceNameConstants.USearchField_CreateDate))) ||
					 (0 == sFriendlyField.CompareTo(MaxDataLocal.GetString(ResourceNameConstants.USearchField_LastModDate))) ||
					 (0 == sFriendlyField.CompareTo(MaxDataLocal.GetString(ResourceNameConstants.USearchField_DueDate))) ||
					 (0 == sFriendlyField.CompareTo(MaxDataLocal.GetString(ResourceNameConstants.USearchField_Number))) ||
					 (0 == sFriendlyField.CompareTo(MaxDataLocal.GetString(ResourceNameConstants.SearchField_CloseByDate))) ||
					 (0 == string.Compare(MaxDataLocal.GetString(ResourceNameConstants.USearchField_ModifyDate), sFriendlyField, true)))
			{
				// These fields get the end-of-day time appended to sMax, so the upper bound
				// reaches the end of that day; sMin stays as given.
				sMax = sMax + MxDateTime.m_strEndOfDayTime;

				maAccessObj.SubFilterStart(false, bNeg);
				maAccessObj.SetRange(sField, sMin, sMax);
				maAccessObj.SubFilterEnd();
			}
			else if (0 == sFriendlyField.CompareTo(MaxDataLocal.GetString(ResourceNameConstants.USearchField_NextActivity)))
			{
				// Next activity applies the same widened bounds to both sField and the
				// next-activity-date column inside one sub-filter.
				sMax = sMax + MxDateTime.m_strEndOfDayTime;

				maAccessObj.SubFilterStart(false, bNeg);
				maAccessObj.SetRange(sField, sMin, sMax);
				maAccessObj.SetRange(MxOpportunityData.NEXT_ACTIVITY_DATE, sMin, sMax);
				maAccessObj.SubFilterEnd();
			}
			else
			{
				throw new MxVerifyFieldSearchStringException(MaxDataLocal.GetString(ResourceNameConstants.Error_InvalidRangeSearchField) + sFriendlyField);
			}
		}

		/// <summary>
		/// Inherited classes should filter here
		/// </summary>
		protected override void DoWnoteFilter(string sNoteText, string sStartDate, string sEndDate, string sTypes, string sCreator, string sOwner, string sCategory, string sMode, bool bNeg)
		{
			// An empty category becomes null, and a category equal to QUOTE_3 (ignoring case)
			// becomes the empty string. Any other category has the localized search text replaced
			// by the replacement text. All three forms go to SetNoteFilter3 as they are.
			if (0 == string.Compare(sCategory, "", false))
				sCategory = null;
			else
			{
				if (0 == string.Compare(sCategory, NormalFieldNames.QUOTE_3, true))
					sCategory = "";
				else
				{
					string strCategory = sCategory.Replace(MaxDataLocal.GetString(ResourceNameConstants.NoteCategorySearchText), MaxDataLocal.GetString(ResourceNameConstants.NoteCategoryReplaceText));
					sCategory = strCategory;
				}
			}

			// Owner selects the search mode. Empty leaves NotApplicable; the all option, compared
			// after invariant upper-casing, selects All with no owner; any other value selects
			// Competitor with the owner key's Value. A value that fails to parse as a key falls
			// back to the localized invalid-user value instead of throwing, and the creator gets
			// the same fallback.
			string strOwner = "", strCreator = "";
			SearchNoteType searchForNote = SearchNoteType.NotApplicable;
			if (0 < sOwner.Length)
			{
				if (0 == sOwner.ToUpperInvariant().CompareTo(NoteFieldNames.OPTION_ALL_CAPS))
				{
					searchForNote = SearchNoteType.All;
					strOwner = "";
				}
				else
				{
					searchForNote = SearchNoteType.Competitor;
					try { strOwner = new MxKey(sOwner).Value; }
					catch (Exception) { strOwner = MaxDataLocal.GetString(ResourceNameConstants.InvalidUserKeyValue); }
				}
			}
			if (0 < sCreator.Length)
			{
				try { strCreator = new MxKey(sCreator).Value; }
				catch (Exception) { strCreator = MaxDataLocal.GetString(ResourceNameConstants.InvalidUserKeyValue); }
			}

			// A non-empty end date is converted with ToSearchString; an empty one is passed on
			// unchanged.
			string strTemp3 = sEndDate;
			if (0 < sEndDate.Length)
			{
				strTemp3 = MxDateTime.ToSearchString(sEndDate);
			}

			// bIsAll is true only when the mode text, upper-cased with the current culture,
			// contains the all-text marker and the note text is not blank after trimming.
			bool bIsAll = false;
			if (0 < sMode.Length
				&&
				-1 < sMode.ToUpper().IndexOf(NoteFieldNames.MODE_ALL_TEXT_CAPS)
				)
			{
				bIsAll = bIsAll || (0 < sNoteText.Trim().Length);
			}

			// The note text is wrapped in the wildcard on both sides, so an empty text becomes two
			// wildcards.
			string strText = MxSearchString.m_strWildCard;
			maAccessObj.SetNoteFilter3(sStartDate, strTemp3, sTypes, strText + sNoteText + strText, strCreator, strOwner, (int)searchForNote, sCategory, bIsAll, bNeg);
		}

		/// <summary>
		/// Inherited classes should filter here
		/// </summary>
		protected override void DoWdocFilter(string sDocText, string sStartDate, string sEndDate, string sDocName, string sMinimumSize, string sCreator, string sOwner, string sCategory, bool bNeg)
		{
			// Owner and creator follow the same rules as in DoWnoteFilter, and a non-empty end
			// date is converted the same way; the category is passed on unchanged.
			string strOwner = "", strCreator = "";
			SearchNoteType searchForNote = SearchNoteType.NotApplicable;
			if (0 < sOwner.Length)
			{
				if (0 == sOwner.ToUpperInvariant().CompareTo(NoteFieldNames.OPTION_ALL_CAPS))
				{
					searchForNote = SearchNoteType.All;
					strOwner = "";
				}
				else
				{
					searchForNote = SearchNoteType.Competitor;
					try { strOwner = new MxKey(sOwner).Value; }
					catch (Exception) { strOwner = MaxDataLocal.GetString(ResourceNameConstants.InvalidUserKeyValue); }
				}
			}
			if (0 < sCreator.Length)
			{
				try { strCreator = new MxKey(sCreator).Value; }
				catch (Exception) { strCreator = MaxDataLocal.GetString(ResourceNameConstants.InvalidUserKeyValue); }
			}

			string strEndDateTime = sEndDate;
			if (0 < sEndDate.Length)
				strEndDateTime = MxDateTime.ToSearchString(sEndDate);

			// A non-empty document name loses its trailing localized trim characters and gains a
			// trailing wildcard, making it a prefix search.
			string strTemp = sDocName;
			if (0 < sDocName.Length)
				strTemp = sDocName.TrimEnd(MaxDataLocal.GetString(ResourceNameConstants.DocumentNameTrimChars).ToCharArray()) + MxSearchString.m_strWildCard;

			// Minimum size is given in kilobytes and sent in bytes, so "5" becomes 5120; empty or
			// non-numeric text gives -1.
			int iMinSize = -1;
			try { iMinSize = int.Parse(sMinimumSize) * 1024; }
			catch (Exception) { iMinSize = -1; }

			maAccessObj.SetDocFilter2(sStartDate, strEndDateTime, strTemp, sDocText, sCategory, iMinSize, strCreator, strOwner, (int)searchForNote, true, bNeg);
		}

		/// <summary>
		/// Inherited classes should filter here
		/// </summary>
		/// <param name="sFieldKey"></param>
		/// <param name="sSearch"></param>
		/// <param name="bNeg"></param>
		protected override void DoEqualFilterUDF(string sFieldKey, string sSearch, bool bNeg)
		{
			// UDF equality: the field key must be a grid or user-defined-field key, else
			// MxKeyTypeException is thrown, and an empty search adds nothing. Value1 is the detail
			// id and bits 8 to 12 of Value2 are the data type, so Value2 = 769 (0x301) gives type
			// 3. The no-value code becomes a range test through SetUdfFieldNoValue, and any other
			// text goes to SetDetailIn.
			MxKey udfKey = new MxKey(sFieldKey);

			if (!udfKey.IsForObject(MaxDataLocal.GetString(ResourceNameConstants.MxKey_Grid))
				&&
				!udfKey.IsForObject(MaxDataLocal.GetString(ResourceNameConstants.MxKey_UserDefinedField))
				)
			{
				throw new MxKeyTypeException(sFieldKey);
			}

			if (0 == sSearch.Length)
				return;

			int iDetailID = System.Convert.ToInt32(udfKey.Value1);
			int iUdfKeyValue2 = System.Convert.ToInt32(udfKey.Value2);
			int iDetailDataTypeID = (iUdfKeyValue2 >> 8) & 0x1F;

			if (!SetUdfFieldNoValue(iDetailID, iDetailDataTypeID, sSearch, bNeg))
			{
				maAccessObj.SetDetailIn(iDetailID, iDetailDataTypeID, sSearch, bNeg);
			}
		}

		/// <summary>
		/// Inherited classes should filter here
		/// </summary>
		/// <param name="sFieldKey"></param>
		/// <param name="sSearch"></param>
		/// <param name="bNeg"></param>
		protected override void DoLikeFilterUDF(string sFieldKey, string sSearch, bool bNeg)
		{
			// Same key check as equality, then a LIKE on the detail id; unlike equality, an empty
			// search is still sent.
			MxKey udfKey = new MxKey(sFieldKey);

			if (!udfKey.IsForObject(MaxDataLocal.GetString(ResourceNameConstants.MxKey_Grid))
				&&
				!udfKey.IsForObject(MaxDataLocal.GetString(ResourceNameConstants.MxKey_UserDefinedField))
				)
			{
				throw new MxKeyTypeException(sFieldKey);
			}

			int	iDetailID = System.Convert.ToInt32(udfKey.Value1);
			maAccessObj.SetDetailLike(iDetailID, sSearch, bNeg);
		}


		/// <summary>
		/// Inherited classes should filter here
		/// </summary>
		/// <param name="sFieldKey"></param>
		/// <param name="sSearch"></param>
		/// <param name="bNeg"></param>
		protected override void DoExactInFilterUDF(string sFieldKey, string sSearch, bool bNeg)
		{
			// The search text is normalized by GetExactDetailSearchValue before the key is
			// checked, and the normalized value replaces sSearch for SetExactDetailIn.
			string						strValidSearchValue = GetExactDetailSearchValue(sSearch);
			MxKey udfKey = new MxKey(sFieldKey);

			if (!udfKey.IsForObject(MaxDataLocal.GetString(ResourceNameConstants.MxKey_Grid))
				&&
				!udfKey.IsForObject(MaxDataLocal.GetString(ResourceNameConstants.MxKey_UserDefinedField))
				)
			{
				throw new MxKeyTypeException(sFieldKey);
			}

			int iDetailID = System.Convert.ToInt32(udfKey.Value1);
			sSearch = strValidSearchValue;
			maAccessObj.SetExactDetailIn(iDetailID, sSearch, bNeg);
		}

		/// <summary>
		/// Inherited classes should filter here
		/// </summary>
		/// <param name="sFieldKey"></param>
		/// <param name="sMin"></param>
		/// <param name="sMax"></param>
		/// <param name="bNeg"></param>
		protected override void DoRangeFilterUDF(string sFieldKey, string sMin, string sMax, bool bNeg)
		{
			// UDF range: Value1 gives the detail id, bits 8 to 12 of Value2 give the data type,
			// and its low byte gives the flags. If converting Value1 throws, the id stays 0 and
			// the zero-match setting below is used instead. If only Value2 fails, the type stays
			// 3, the string case.
			string strMax = null;
			string strMin = null;

			MxKey udfKey = new MxKey(sFieldKey);

			if (!udfKey.IsForObject(MaxDataLocal.GetString(ResourceNameConstants.MxKey_Grid))
				&&
				!udfKey.IsForObject(MaxDataLocal.GetString(ResourceNameConstants.MxKey_UserDefinedField))
				)
			{
				throw new MxKeyTypeException(sFieldKey);
			}

			int iDetailID = 0;
			int iDetailDataTypeID = 3;

			int iMinFlags = 0;

			bool bMinIncludeTime = false;

			try
			{
				iDetailID = System.Convert.ToInt32(udfKey.Value1);
				int iUdfKeyValue2 = System.Convert.ToInt32(udfKey.Value2);
				iDetailDataTypeID = (iUdfKeyValue2 >> 8) & 0x1F;
				iMinFlags = (iUdfKeyValue2) & 0xFF;

				// For date details, flag bit 0 set together with bit 1 marks the range as
				// including time; bit 1 alone has no effect.
				if (iDetailDataTypeID == 1 && 0 < (iMinFlags & 1))
				{
					if (0 < (iMinFlags & 2))
						bMinIncludeTime = true;
				}
			}
			catch (Exception) { }

			bool bValidDetail = (0 < iDetailID);
			if (true == bValidDetail)
			{
				strMax = sMax;
				strMin = sMin;

				switch (iDetailDataTypeID)
				{
					case 1:
						// && binds tighter than ||, so the test is: time included, or both bounds
						// start with the UDF date-range prefix. In that case the type becomes 4,
						// and each bound is cut to the characters at positions 5–6 and 8–9 of its
						// search string, which is MMDD for a YYYY-MM-DD layout. Otherwise only the
						// upper bound goes through ToSearchString.
						if (bMinIncludeTime || sMin.IndexOf(MaxDataLocal.GetString(ResourceNameConstants.UdfDateRangePrefix)) == 0 && sMax.IndexOf(MaxDataLocal.GetString(ResourceNameConstants.UdfDateRangePrefix)) == 0)
						{
							iDetailDataTypeID = 4;
							strMin = MxDateTime.ToSearchString(sMin);
							strMax = MxDateTime.ToSearchString(sMax);
							string strMonth = strMin.Substring(5, 2);
							string strDay = strMin.Substring(8, 2);
							strMin = strMonth + strDay;

							string strMonth1 = strMax.Substring(5, 2);
							string strDay1 = strMax.Substring(8, 2);
							strMax = strMonth1 + strDay1;
						}
						else
							strMax = MxDateTime.ToSearchString(sMax);
						break;
					case 2:
						double dMinI, dMaxI;

						// Numeric bounds parse with the invariant culture, and a bound that fails
						// falls back to -999999999 or +999999999. This case sends its own range
						// and returns.
						try { dMinI = double.Parse(sMin, CultureInfo.InvariantCulture); }
						catch (Exception) { dMinI = -999999999; }
						try { dMaxI = double.Parse(sMax, CultureInfo.InvariantCulture); }
						catch (Exception) { dMaxI = +999999999; }

						maAccessObj.SetDetailRange(iDetailID, iDetailDataTypeID, dMinI, dMaxI, bNeg);

						return;
					case 3:
						// String bounds get the end-of-day suffix on the upper bound only.
						strMax = sMax + MxDateTime.m_strEndOfDayTime;
						break;
					case 6:
						try
						{
							// Duration details are filtered on the date field they are measured
							// from, looked up through UdfCalculation, and GetDurationRange turns
							// the flags and bounds into date bounds. A key-prefixed source maps to
							// the close, start, create or due date column, and any other prefixed
							// name adds nothing. A plain source is parsed as a detail id and
							// filtered as a date detail, type 1. Any exception is swallowed and
							// leaves no filter, and the case then returns.
							List<int> detailIDDurationList = new List<int>();
							detailIDDurationList.Add(iDetailID);
							UdfCalculation udfCalc = new UdfCalculation();
							List<string> durationFields = udfCalc.GetDurationFields(TableID.Opportunity, loginString, maHost, detailIDDurationList);

							if (durationFields.Count > 0 && durationFields[0].Length > 0)
							{
								GetDurationRange(iMinFlags, sMin, sMax, ref strMin, ref strMax);

								string strDurationField = durationFields[0];

								if (strDurationField.StartsWith(MxKey.m_strKeyPrefix) == true)
								{
									string strBasicDurationField = null;
									switch (strDurationField)
									{
										case DurationFieldNames.DURATION3: strBasicDurationField = SystemFieldNames.CLOSEDATE; break;
										case DurationFieldNames.DURATION4: strBasicDurationField = MxOpportunityData.START_DATE; break;
										case DurationFieldNames.DURATION5: strBasicDurationField = MxOpportunityData.CREATE_DATE; break;
										case DurationFieldNames.DURATION17: strBasicDurationField = DateFieldNames.DUEDATE; break;

										default:
											strBasicDurationField = null;
											break;
									}
									if (strBasicDurationField != null)
									{
										if (strBasicDurationField == SystemFieldNames.CLOSEDATE)
										{
											// Close date again uses SetFilterRange with its own
											// negation flag; the other columns use a sub-filter
											// negated by bNeg.
											maAccessObj.SetFilterRange(strBasicDurationField, strMin, MxDateTime.ToSearchString(strMax), bNeg, true);
										}
										else
										{
											maAccessObj.SubFilterStart(false, bNeg);
											maAccessObj.SetRange(strBasicDurationField, strMin, MxDateTime.ToSearchString(strMax));
											maAccessObj.SubFilterEnd();
										}
									}
								}
								else
								{
									int iUdfUnknownSystemDateID = int.Parse(strDurationField);
									maAccessObj.SetDetailRange(iUdfUnknownSystemDateID, 1, strMin, strMax, bNeg);
								}
							}
						}
						catch (Exception) { }

						return;
					// Other types, including 0 and 4, send the bounds as given.
					default:
						break;
				}

				maAccessObj.SetDetailRange(iDetailID, iDetailDataTypeID, strMin, strMax, bNeg);
			}
			else
			{
				// If we can't resolve the detail into the meta-data tables then
				// the result set is 0 matches (we don't want to throw an exception here.)
				maAccessObj.Dynamic_Strat = 231;
			}
		}

		/// <summary>
		/// Only duration details, type 6, are handled. Any other type, or a key whose conversion
		/// fails, adds no filter and raises no error. The type and flags come from Value2 as in
		/// DoRangeFilterUDF. GetAgeDurationRange turns sSearch and the date bounds into the two
		/// range strings, which are sent to the source date column or detail as in the duration
		/// case there. Exceptions are swallowed.
		/// </summary>
		protected override void DoAgeRangeFilterUDF(string sFieldKey, string sSearch, string sDateMin, string sDateMax, bool bNeg)
		{
			string strDateMinAgeRange, strDateMaxAgeRange;
			strDateMinAgeRange = strDateMaxAgeRange = null;

			MxKey udfKey = new MxKey(sFieldKey);

			if (!udfKey.IsForObject(MaxDataLocal.GetString(ResourceNameConstants.MxKey_Grid))
				&&
				!udfKey.IsForObject(MaxDataLocal.GetString(ResourceNameConstants.MxKey_UserDefinedField))
				)
			{
				throw new MxKeyTypeException(sFieldKey);
			}

			int iDetailID = 0;
			int iDetailDataTypeID = 0;
			int iMinFlags = 0;

			try
			{
				iDetailID = System.Convert.ToInt32(udfKey.Value1);
				int temp = System.Convert.ToInt32(udfKey.Value2);
				iDetailDataTypeID = (temp >> 8) & 0x1F;
				iMinFlags = (temp >> 0) & 0xFF;
			}
			catch (Exception) { }

			if (6 == iDetailDataTypeID)
			{
				try
				{
					List<int> detailIDDurationList = new List<int>();
					detailIDDurationList.Add(iDetailID);
					UdfCalculation udfCalc = new UdfCalculation();
					List<string> durationFields = udfCalc.GetDurationFields(TableID.Opportunity, loginString, maHost, detailIDDurationList);

					if (durationFields.Count > 0 && durationFields[0].Length > 0)
					{
						// Both bounds start as empty strings rather than null before
						// GetAgeDurationRange fills them.
						strDateMinAgeRange = strDateMaxAgeRange = "";
						GetAgeDurationRange(iMinFlags, sSearch, sDateMin, sDateMax, ref strDateMinAgeRange, ref strDateMaxAgeRange);

						string strDurationField = durationFields[0];

						if (strDurationField.StartsWith(MxKey.m_strKeyPrefix) == true)
						{
							string strBasicDurationField = null;
							switch (strDurationField)
							{
								case DurationFieldNames.DURATION3: strBasicDurationField = SystemFieldNames.CLOSEDATE; break;
								case DurationFieldNames.DURATION4: strBasicDurationField = MxOpportunityData.START_DATE; break;
								case DurationFieldNames.DURATION5: strBasicDurationField = MxOpportunityData.CREATE_DATE; break;
								case DurationFieldNames.DURATION17: strBasicDurationField = DateFieldNames.DUEDATE; break;

								default:
									strBasicDurationField = null;
									break;
							}

							if (strBasicDurationField != null)
							{
								if (strBasicDurationField == SystemFieldNames.CLOSEDATE)
								{
									maAccessObj.SetFilterRange(strBasicDurationField, strDateMinAgeRange, MxDateTime.ToSearchString(strDateMaxAgeRange), bNeg, true);
								}
								else
								{
									maAccessObj.SubFilterStart(false, bNeg);
									maAccessObj.SetRange(strBasicDurationField, strDateMinAgeRange, MxDateTime.ToSearchString(strDateMaxAgeRange));
									maAccessObj.SubFilterEnd();
								}
							}
						}
						else
						{
							int iUdfUnknownSystemDateID = int.Parse(strDurationField);
							maAccessObj.SetDetailRange(iUdfUnknownSystemDateID, 1, strDateMinAgeRange, strDateMaxAgeRange, bNeg);
						}
					}
				}
				catch (Exception)
				{
				}
			}
		}

		protected override void DoStartFilter(int iType)
		{
			// Only iType 1 opens the select filter with true; every other value opens it with
			// false. DoEndFilter closes the filter opened here.
			bool bIsAND = (iType == 1);
			maAccessObj.BeginSelectFilter(bIsAND);
		}

		protected override void DoEndFilter()
		{
			maAccessObj.EndSelectFilter();
		}


		protected override void DoPhraseFilter(string sSearchText)
		{
			// The whole phrase goes to SetPhraseFilter with -1 as the second argument.
			maAccessObj.SetPhraseFilter(sSearchText, -1);
		}

		#endregion

		#region PooledObject Implemenation


		#region Protected Methods

		/// <summary>
		/// Returns false, doing nothing, unless the condition equals the no-value code ignoring
		/// case. Otherwise it builds a range spanning the data type: 0 to int.MaxValue - 1 for type
		/// 0, the MxDateTime and MxDouble bounds for types 1 and 2, and the localized minimum text
		/// up to ten 'z' characters for type 3. A negated search sends that range as is, while a
		/// plain one wraps it in a negated sub-filter so only what falls outside it matches. Other
		/// types send null bounds.
		/// </summary>
		protected override bool SetUdfFieldNoValue(int udfTypeId, int udfDataType, string searchCondition, bool isNot)
		{
			if (0 != string.Compare(searchCondition, m_NoValueAssignedCode, true))
				return false;

			object maMax = null;
			object maMin = null;
			switch (udfDataType)
			{
				case 0:
					maMin = 0;
					maMax = int.MaxValue - 1;
					break;
				case 1:
					maMin = MxDateTime.MinValue;
					maMax = MxDateTime.MaxValue;
					break;
				case 2:
					maMin = MxDouble.MinValue;
					maMax = MxDouble.MaxValue;
					break;
				case 3:
					maMin = MaxDataLocal.GetString(ResourceNameConstants.MinimumSearchText);
					maMax = new string('z', 10);
					break;
			}

			if (isNot)
				maAccessObj.SetDetailRange(udfTypeId, udfDataType, maMin, maMax, false);
			else
			{
				maAccessObj.SubFilterStart(true, true);
				maAccessObj.SetDetailRange(udfTypeId, udfDataType, maMin, maMax, false);
				maAccessObj.SubFilterEnd();
			}
			return true;
		}

		/// <summary>
		/// Same no-value gate as above; once the code matches it returns true for every field type,
		/// including types with no case below. Type 2 sends the full MxDouble range through
		/// SetFilterRange, negated for a plain search. Type 1 asks for a date at most
		/// MxDateTime.MinValue for a plain search and at least that value for a negated one. Type 3
		/// compares with the localized minimum text in the same pattern.
		/// </summary>
		protected override bool SetBasicFieldNoValue(string fieldName, int fieldType, string searchCondition, bool isNot)
		{
			if (0 != string.Compare(searchCondition, m_NoValueAssignedCode, true))
				return false;

			switch (fieldType)
			{
				case 2:
				{
					bool isLTMin = !isNot ? true : false;
					double maxValue = MxDouble.MaxValue;
					double minValue = MxDouble.MinValue;
					maAccessObj.SetFilterRange(fieldName, minValue.ToString(), maxValue.ToString(), isLTMin, false);
				}
					break;
				case 1:
					if (!isNot)
						maAccessObj.SetMaxValue(fieldName, MxDateTime.MinValue, false);
					else
						maAccessObj.SetMinValue(fieldName, MxDateTime.MinValue, false);
					break;
				case 3:
					if (isNot)
						maAccessObj.SetMinValue(fieldName, MaxDataLocal.GetString(ResourceNameConstants.MinimumSearchText), true);
					else
						maAccessObj.SetMaxValue(fieldName, MaxDataLocal.GetString(ResourceNameConstants.MinimumSearchText), false);
					break;
			}
			return true;
		}

		/// <summary>
		/// Basic-field form of the UDF no-value test: a plain search sends a maximum of 0 and a
		/// negated one a minimum of 0, with the third argument true only for the maximum.
		/// </summary>
		protected override bool SetBasicUdfFieldNoValue(string fieldName, string searchCondition, bool isNot)
		{
			if (0 != string.Compare(searchCondition, m_NoValueAssignedCode, true))
				return false;

			if (!isNot)
				maAccessObj.SetMaxValue(fieldName, 0, true);
			else
				maAccessObj.SetMinValue(fieldName, 0, false);
			return true;
		}
		#endregion

		/// <summary>
		/// Registers a field that accepts equal and not-equal only, leaving the search-constant
		/// flags unset.
		/// </summary>
		private void SetFilterFlags(string strField)
		{
			#region standard data

			MxFieldInfo fi;

			fi = new MxFieldInfo(strField);
			fi.CanEQ = true;
			fi.CanNEQ = true;
			fi.CanLIKE = false;
			fi.CanNLIKE = false;
			fi.CanRANGE = false;
			fi.CanNRANGE = false;
			FieldMap.Add(strField, fi);

			#endregion
		}
		#endregion

		#region IDisposable Members
		/// <summary>
		/// The attribute lets this method observe corrupted-state exceptions under the .NET
		/// Framework, and the bool parameter is marshalled as one byte. Both paths forward the same
		/// disposing flag to the base, and the finally makes the base call run on the disposing
		/// path.
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
		#endregion
	}
}
