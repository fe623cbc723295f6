/*
 * Reads and updates opportunity-related data through objects created by m_pMaHost under
 * m_sLoginString. It covers sales team user lists, the current user's team rights, a per-user
 * default opportunity record, product and category UDF values, and record locks. Several methods
 * turn string keys into MxKey, check the object class, and throw MxKeyTypeException when it does
 * not match. The two search metric methods share one path: saved search name, then catalog key,
 * then search string, then BuildAndRunSearch, then an optional named aggregation, then sorting on
 * headings resolved from sortBy or groupBy. Methods that use the shared m_opportunity field Clear
 * it first, because it carries state between calls on the same instance.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using BridaTix;
using System.Data;

using MxKeyTypeException = Valraria.Data.MxKeyTypeException;
using MxFindObjectException = Valraria.Data.MxFindObjectException;
using MxCreateObjectException = Valraria.Data.MxCreateObjectException;
using MxSaveObjectPropsException = Valraria.Data.MxSaveObjectPropsException;
using MxMaAccessInsertException = Valraria.Data.MxMaAccessInsertException;
using MxMaAccessUpdateException = Valraria.Data.MxMaAccessUpdateException;
using MxMaAccessComException = Valraria.Data.MxMaAccessComException;
using Valraria.Data;
using Valraria.SharedUtilities;

namespace Valraria.Data
{
	public partial class OpportunityAccess : MxAbAccessFiscal
	{
		/// <summary>
		/// Builds a sorted option list of people. An empty key lists users who hold modify-all or
		/// administrator client rights, and a sales team key lists that team's members. Labels come
		/// from resource names and fall back to the raw id. A key for another class throws
		/// MxKeyTypeException, and a team id that does not parse throws MxFindObjectException.
		/// </summary>
		public OptionList ReadUserList(string sSalesTeamKey)
		{
			ITeamMember teamMember;
			IUsers user;
			IResources resource;
			Hashtable userIdAndLabel;

			OptionList l = null;

			l = new OptionList();
			userIdAndLabel = new Hashtable();

			// Resources of record type 1 are read first to map Resource_Id to Name, so that both
			// branches below can show names instead of ids.
			resource = (IResources)m_pMaHost.CreateObject(MxAccess.sm_sResourceClassName, m_sLoginString);
			resource.Clear();
			resource.Record_Type = 1;
			if (resource.Select(0)) {
				do {
					if (0 < resource.Name.Trim().Length) {
						// Blank names are skipped, so those ids keep the id as their label. A
						// Resource_Id seen twice makes Hashtable.Add throw ArgumentException.
						userIdAndLabel.Add(resource.Resource_Id, resource.Name);
					}
				} while (resource.GetNext());
				resource.EndSelect();
			}

			resource.Clear();
			MxAccess.ReleaseComObject(resource);

			// An empty key means no team filter. A null key would throw here on Length.
			if (0 == sSalesTeamKey.Length) {
				user = (IUsers)m_pMaHost.CreateObject(MxAccess.sm_sUserClassName, m_sLoginString);
				user.Clear();

				if (user.Select(0)) {
					do {
						if ((0 != (user.Rights_Client & RmClientRight.ClientRightModifyAllRecords)) ||
							(0 != (user.Rights_Client & RmClientRight.ClientRightAdministrator))) {

							// Users whose id equals MX_USER_CRM_MGR or MX_USER_CRM_ADMIN are left
							// out even when they hold those rights.
							if ((0 != user.User_Id.CompareTo(MxConstants.MX_USER_CRM_MGR)) &&
								(0 != user.User_Id.CompareTo(MxConstants.MX_USER_CRM_ADMIN))) {

								MxKey userKey;
								string userLabel;

								userKey = new MxKey();
								userKey.ObjectName = MxConstants.MX_USER_CLASS;
								// The option value is the MxKey string for the user class, so
								// callers receive a key rather than a bare id.
								userKey.Value = Convert.ToString(user.User_Id);

								if (true == userIdAndLabel.Contains(user.User_Id))
								{
									userLabel = userIdAndLabel[user.User_Id].ToString();
								}
								else
								{
									userLabel = user.User_Id.ToString();
								}

								l.Add(new Option(0, userLabel, userKey.ToString()));
							}
						}
					} while (user.GetNext());
					user.EndSelect();
				}

				MxAccess.ReleaseComObject(user);
			}
			else
			{
				MxKey sst = new MxKey(sSalesTeamKey);
				int iTeamOrContactManagerId = 0;

				if (true == sst.IsForObject(MxConstants.MX_SALES_TEAM_ID_CLASS))
				{
					try {
						// Only a non-numeric value fails here. Zero or a negative id is accepted
						// and is used as the team id.
						iTeamOrContactManagerId = int.Parse(sst.Value);
					} catch (Exception) {
						throw new MxFindObjectException();
					}


					teamMember = (ITeamMember)m_pMaHost.CreateObject(MxAccess.sm_sTeamClassName, m_sLoginString);
					teamMember.Clear();
					// As with Record_Type above, Team_Id is set on the cleared object before
					// Select(0) so that the select picks that team's members.
					teamMember.Team_Id = iTeamOrContactManagerId;

					if (teamMember.Select(0)) {
						do {
							if (0 < teamMember.Owner_Id.ToString().Length) {
								MxKey ownerKey;
								string personLabel;

								ownerKey = new MxKey();
								ownerKey.ObjectName = MxConstants.MX_USER_CLASS;
								ownerKey.Value = Convert.ToString(teamMember.Owner_Id);

								if (true == userIdAndLabel.Contains(teamMember.Owner_Id)) {
									personLabel = userIdAndLabel[teamMember.Owner_Id].ToString();

								} else {
									personLabel = teamMember.Owner_Id.ToString();
								}

								// Members with Member_Role 1 get MX_TOKEN_MBR_ASSOC_PRIMARY
								// appended after a space, and below, their option's m_Tag is set
								// to true. Other roles keep the plain label.
								if (1 == teamMember.Member_Role) {
									personLabel += MxConstants.MX_STRING_SPACE + MxConstants.MX_TOKEN_MBR_ASSOC_PRIMARY;
								}


								Option oOption = new Option(0, personLabel, ownerKey.ToString());

								if (1 == teamMember.Member_Role) {
									oOption.m_Tag = true;
								}

								l.Add(oOption);
							}
						} while (teamMember.GetNext());
						teamMember.EndSelect();

						userIdAndLabel.Clear();
					}


					MxAccess.ReleaseComObject(teamMember);
				}
				else
				{
					throw new MxKeyTypeException(sSalesTeamKey);
				}
			}

			// Both branches pass the list by ref to SortOptionArray, so the returned order comes
			// from that sort and not from the select order.
			OptionAccess optionAccess = new OptionAccess(this.m_pMaHost, this.m_sLoginString);
			optionAccess.SortOptionArray(ref l);

			return l;
		}

		/// <summary>
		/// Sets sProperties to star-separated tokens that describe the logged-in user's place in a
		/// sales team. The tokens mark team membership, editability and the right to modify the
		/// opportunity. A key that is not a sales team key throws MxKeyTypeException.
		/// </summary>
		public void EvaluateCurrentUserInSalesTeam(string sSalesTeamKey, string sOpportunitySalesTeamLeaderKey, ref string sProperties)
		{
			sProperties = "";
			bool bFoundInSalesTeam = false;
			bool bEditable = false;
			bool bCanModifyOpportunity = false;
			string sIndividual = GetLoggedInUserId();

			MxKey sst = new MxKey(sSalesTeamKey);
			int iTeamOrContactManagerId = 0;

			if (true == sst.IsForObject(MxConstants.MX_SALES_TEAM_ID_CLASS))
			{
				try {
					iTeamOrContactManagerId = int.Parse(sst.Value);
					// An id below 1 throws inside the try, so the catch turns it into
					// MxFindObjectException in the same way as a parse failure. For example, "0"
					// and "abc" both end as MxFindObjectException.
					if (iTeamOrContactManagerId < 1) {
						throw new MxKeyTypeException();
					}
				} catch (Exception) {
					throw new MxFindObjectException();
				}

				ITeamMember teamMember = (ITeamMember)m_pMaHost.CreateObject(MxAccess.sm_sTeamClassName, m_sLoginString);

				teamMember.Clear();

				teamMember.Team_Id = iTeamOrContactManagerId;
				// Filtering on both the team and the logged-in user id means that a successful
				// Select shows the user belongs to the team.
				teamMember.Owner_Id = sIndividual;

				if (teamMember.Select(0))
				{
					bFoundInSalesTeam = true;

					// Audit_Only 1 keeps membership but clears both edit flags. Otherwise editing
					// is allowed, and Can_Modify_Opp 1 also sets the modify flag.
					if (1 == teamMember.Audit_Only)
					{
						bEditable = false;
						bCanModifyOpportunity = false;
					}
					else
					{
						bEditable = true;
						bCanModifyOpportunity = (1 == teamMember.Can_Modify_Opp ? true : false);
					}

					teamMember.EndSelect();
				}

				MxAccess.ReleaseComObject(teamMember);

				// Each flag appends a star and then its token, so the string starts with a star.
				// For example, member plus editable gives "*" + MX_TOKEN_PLXSALESTEAM + "*" +
				// MX_TOKEN_INSTD_EDITABLE.
				if (true == bFoundInSalesTeam) {
					sProperties = sProperties + MxConstants.MX_STRING_STAR + MxConstants.MX_TOKEN_PLXSALESTEAM;
				}

				if (true == bEditable)
				{
					sProperties = sProperties + MxConstants.MX_STRING_STAR + MxConstants.MX_TOKEN_INSTD_EDITABLE;
				}

				if (true == bCanModifyOpportunity) {
					sProperties = sProperties + MxConstants.MX_STRING_STAR + MxConstants.MX_STRING_SALESLDR;
				}

				// Trim strips star characters from both ends, which removes the leading separator.
				// A user not found in the team leaves "".
				sProperties = sProperties.Trim(MxConstants.MX_STRING_STAR.ToCharArray());
			}
			else
			{
				throw new MxKeyTypeException(sSalesTeamKey);
			}
		}

		public void RefreshMandatoryFieldProperty(Opportunity pOpportunity)
		{
			pOpportunity.CheckMandatoryFields();
		}


		/// <summary>
		/// Stores a per-user default opportunity entry as an opportunity record whose Opp_Id wraps
		/// the user id in MX_TOKEN_INTERNAL_RECORD_OWNER and MX_TOKEN_INTERNAL_OPPID_SUFFIX. An
		/// existing record is updated only when the entry reports changes, and otherwise a new
		/// record is inserted. Afterwards the entry is read back from the record.
		/// </summary>
		public void SetDefaultOpportunityEntry(DefaultOpportunityEntry pDefaultOpportunityEntry, string sUserKey)
		{
			try
			{
				// Three checks reject an empty key, a key for another class, and a key with an
				// empty value, each with MxKeyTypeException.
				if (0 == sUserKey.Length)
				{
					throw new MxKeyTypeException(sUserKey);
				}

				MxKey k = new MxKey(sUserKey);
				if ( (!k.IsForObject(MxConstants.MX_USER_CLASS)) ) {
					throw new MxKeyTypeException(sUserKey);
				}

				if (0 >= k.Value.Length)
				{
					throw new MxKeyTypeException(sUserKey);
				}

				string userId = k.Value;

				this.m_opportunity.Clear();
				this.m_opportunity.Opp_Id = MxConstants.MX_TOKEN_INTERNAL_RECORD_OWNER + userId + MxConstants.MX_TOKEN_INTERNAL_OPPID_SUFFIX;
				// When Select(1) finds the user's record, the update path runs and returns. When
				// it finds nothing, control falls through to the insert path.
				if (this.m_opportunity.Select(1))
				{
					bool bChanged = false;
					// A false return from WriteMaAccessProps ends in MxSaveObjectPropsException.
					// bChanged decides whether Update and the notification run at all.
					if (pDefaultOpportunityEntry.WriteMaAccessProps(this.m_opportunity, false, ref bChanged, this))
					{
						if (bChanged)
						{
							if (!this.m_opportunity.Update())
							{
								throw new MxMaAccessUpdateException(this.m_opportunity.GetLastEventDesc());
							}

							// A NotifyFlag value of 2 logs the change for MonitoringUsers, and any
							// other value skips the log. Unchanged entries are never logged.
							if (2 == pDefaultOpportunityEntry.NotifyFlag.m_iValue)
							{
								UserAccess userAccess = new UserAccess(this.m_pMaHost, this.m_sLoginString);
								userAccess.LogUserProfileActivity(pDefaultOpportunityEntry.MonitoringUsers, pDefaultOpportunityEntry);
							}
						}

						pDefaultOpportunityEntry.ReadMaAccessProps(this.m_opportunity);
						this.m_opportunity.EndSelect();

						return;
					}
					throw new MxSaveObjectPropsException();
				}

				// Clear drops anything left from the failed Select before the entry's properties
				// are written for a new record.
				this.m_opportunity.Clear();
				bool bChanged2 = false;
				if (!pDefaultOpportunityEntry.WriteMaAccessProps(this.m_opportunity, true, ref bChanged2, this))
				{
					throw new MxSaveObjectPropsException();
				}

				// Opp_Id is set after WriteMaAccessProps, so it replaces any Opp_Id written there.
				// Name is set to a single space before Insert.
				this.m_opportunity.Opp_Id = MxConstants.MX_TOKEN_INTERNAL_RECORD_OWNER + userId + MxConstants.MX_TOKEN_INTERNAL_OPPID_SUFFIX;
				this.m_opportunity.Name = MxConstants.MX_STRING_SPACE;
				if (!this.m_opportunity.Insert())
				{
					throw new MxMaAccessInsertException(this.m_opportunity.GetLastEventDesc());
				}

				if (2 == pDefaultOpportunityEntry.NotifyFlag.m_iValue)
				{
					UserAccess userAccess = new UserAccess(this.m_pMaHost, this.m_sLoginString);
					userAccess.LogUserProfileActivity(pDefaultOpportunityEntry.MonitoringUsers, pDefaultOpportunityEntry);
				}

				pDefaultOpportunityEntry.ReadMaAccessProps(this.m_opportunity);
			}
			catch (COMException e) {
				throw new MxMaAccessComException(e.ToString());
			}
		}

		/// <summary>
		/// Reads two UDF values of an opportunity as friendly strings in m_oObjectCulture. A
		/// string-type UDF fills sCategory and a list-type UDF fills sProduct. Both start empty,
		/// and when several UDFs share a type the last one wins. Other types are ignored.
		/// </summary>
		public void ReadProductAndCategory(string sOpportunityKey, ref string sProduct, ref string sCategory)
		{
			sProduct = "";
			sCategory = "";

			MxKey k = new MxKey (sOpportunityKey);

			if (true == k.IsForObject(MxConstants.MX_OPP_CLASS)) {
				DetailFieldAccess detailFieldAccess = new DetailFieldAccess (this.m_pMaHost, this.m_sLoginString);

				foreach (object categoryUdfObject in detailFieldAccess.ReadUdfDefinitionAndUdfList (sOpportunityKey, false)) {
					UdfDefinition categoryUdfDefinition = categoryUdfObject as UdfDefinition;

					switch (categoryUdfDefinition.m_iTypeId) {
					case (int)OptionSetValue.eEnum_UdfType.UdfType_String: {
							MxField oField = categoryUdfDefinition.m_Field;
							if (oField != null) {
								MxField categoryTypeString = oField;
								sCategory = categoryTypeString.ToFriendlyString (this.m_oObjectCulture);
							}

							break;
						}
					case (int)OptionSetValue.eEnum_UdfType.UdfType_List: {
							MxField oField = categoryUdfDefinition.m_Field;
							if (oField != null) {
								MxField categoryTypeList = oField;
								sProduct = categoryTypeList.ToFriendlyString (this.m_oObjectCulture);
							}

							break;
						}
					}
				}
			} else {
				throw new MxKeyTypeException (sOpportunityKey);
			}
		}

		/// <summary>
		/// Tries to lock the record named by key and returns whether the lock succeeded. On
		/// failure, lockingUserId receives the id from LockRecord if it is a non-null string, and
		/// otherwise keeps the caller's value. A key that selects no record attempts no lock and
		/// returns true.
		/// </summary>
		public bool GetRecordLock(string key, ref string lockingUserId)
		{
			bool successful = true;

			this.m_opportunity.Clear();
			// ReconstructMainKey sets the key fields on the cleared shared object, so Select(1)
			// fetches that single record.
			Opportunity.ReconstructMainKey(ref this.m_opportunity, key);
			if (this.m_opportunity.Select(1)) {
				object lockingUserIdObject;
				successful = this.m_opportunity.LockRecord(out lockingUserIdObject);

				if (false == successful)
				{
					if (null != lockingUserIdObject)
					{
						lockingUserId = lockingUserIdObject as string;
					}
				}
			}
			return successful;
		}

		/// <summary>
		/// Unlocks the record named by key. A key that selects no record does nothing.
		/// </summary>
		public void UnlockRecord(string key)
		{
			this.m_opportunity.Clear();
			Opportunity.ReconstructMainKey(ref this.m_opportunity, key);
			if (this.m_opportunity.Select(1)) {
				this.m_opportunity.UnlockRecord();
			}
		}

		/// <summary>
		/// Returns one dashboard value for a saved search in the form "metricID||Value|value|". For
		/// example, metricID "M1" with value "42" gives "M1||Value|42|". An unknown saved search,
		/// or a search with no rows, leaves MX_STRING_EMPTY as the value.
		/// </summary>
		public string GetSearchMetricValue(string metricID, string savedSearchToUse, string function, string primaryField, string groupBy, string sortBy, int sortOrder)
		{
			string returnValue = MxConstants.MX_STRING_EMPTY;

			SearchCatalogAccess searchCatalogAccess = new SearchCatalogAccess(this.m_pMaHost, this.m_sLoginString);
			string savedSearchCatalogKey = searchCatalogAccess.ReadSearchCatalogKey(savedSearchToUse);
			if (false == string.IsNullOrEmpty(savedSearchCatalogKey))
			{
				String strSearchString = searchCatalogAccess.ReadFullSearchString(savedSearchCatalogKey);
				// The fields argument is empty here, so the search reads only primaryField grouped
				// by groupBy.
				System.Data.DataTable dtAggregationResults = BuildAndRunSearch(strSearchString, primaryField, groupBy, "");
				if (dtAggregationResults.Rows.Count > 0)
				{
					// Function names are matched exactly and with case. Any other name, including
					// an empty one, leaves the search rows as they were returned.
					if (function == "AVERAGE")
					{
						dtAggregationResults = GetAverageActionPlanMetricValues(dtAggregationResults);
					}
					else if (function == "COUNT")
					{
						dtAggregationResults = GetCountActionPlanMetricValues(dtAggregationResults);
					}
					else if (function == "THRESHOLD AVERAGE")
					{
						dtAggregationResults = GetThresholdAverageActionPlanMetricValues(dtAggregationResults);
					}
					else if (function == "THRESHOLD TOTAL")
					{
						dtAggregationResults = GetThresholdTotalActionPlanMetricValues(dtAggregationResults);
					}
					else if (function == "WEIGHTED AVERAGE")
					{
						dtAggregationResults = GetWeightedAverageActionPlanMetricValues(dtAggregationResults);
					}
					else if (function == "WEIGHTED SUM")
					{
						dtAggregationResults = GetWeightedSumActionPlanMetricValues(dtAggregationResults);
					}

					if (! string.IsNullOrEmpty(sortBy))
					{
						UdfAccess udfAccess = new UdfAccess(this.m_pMaHost, this.m_sLoginString);
						udfAccess.m_oObjectCulture = this.m_oObjectCulture;
						Opportunity opportunity = new Opportunity();
						opportunity.SetFieldLabels(this.m_pMaHost, this.m_sLoginString, this.fieldNamesResource);
						// An empty UDF definition key means sortBy names a standard field, so its
						// heading comes from the attached field. Otherwise the UDF heading is
						// built under the opportunity's key.
						string syncKey = udfAccess.ReadUdfDefinitionKey(sortBy);
						string syncHeading;
						if (string.IsNullOrEmpty(syncKey))
						{
							syncHeading = GetAttachedFieldSyncHeading(opportunity, sortBy);
						}
						else
						{
							string parentObjectName = opportunity.m_key.ToString();
							syncHeading = GetUDFSyncHeading(parentObjectName, syncKey);
						}

						string sortBySelectDirection;
						// A value of 0 sorts ascending. Any other value, such as 1 or -1, sorts
						// descending.
						if (sortOrder == 0)
						{
							sortBySelectDirection = MxConstants.MX_TOKEN_SORT_ORDER_ASCENDING;
						}
						else
						{
							sortBySelectDirection = MxConstants.MX_TOKEN_SORT_ORDER_DESCENDING;
						}

						// A sort column that the aggregated table does not hold leaves the rows in
						// their order, since sorting on a missing column would make Select throw.
						DataRow[] dataRows = dtAggregationResults.Columns.Contains(syncHeading) ? dtAggregationResults.Select("", syncHeading + MxConstants.MX_STRING_SPACE + sortBySelectDirection) : dtAggregationResults.Select();

						// The sorted row array here and the table in the else branch go to two
						// GetDashboardIndicatorValue overloads with the same groupBy.
						returnValue = GetDashboardIndicatorValue(dataRows, groupBy);
					}
					else
					{
						returnValue = GetDashboardIndicatorValue(dtAggregationResults, groupBy);
					}
				}
			}

			string sReturnValue = metricID + "||Value|" + returnValue + "|";
			return sReturnValue;
		}

		/// <summary>
		/// Returns up to numberOfRows rows of a saved search for a list control. With groupBy, rows
		/// may be aggregated and are ordered by the sortBy column when it exists, and by the
		/// groupBy column otherwise. Without groupBy, rows are kept only when fields and sortBy are
		/// both given. An unknown saved search returns a table with no columns.
		/// </summary>
		public System.Data.DataTable GetSearchMetricValueForListControl(string savedSearchToUse, string function, string primaryField, string groupBy, int numberOfRows, string fields, string sortBy, int sortOrder)
		{
			SearchCatalogAccess searchCatalogAccess = new SearchCatalogAccess(this.m_pMaHost, this.m_sLoginString);
			string savedSearchCatalogKey = searchCatalogAccess.ReadSearchCatalogKey(savedSearchToUse);
			DataTable returnTable = new DataTable();

			if (false == string.IsNullOrEmpty(savedSearchCatalogKey))
			{
				String strSearchString = searchCatalogAccess.ReadFullSearchString(savedSearchCatalogKey);
				// Unlike the single-value method, this one passes fields to the search.
				System.Data.DataTable dtAggregationResults = BuildAndRunSearch(strSearchString, primaryField, groupBy, fields);
				UdfAccess udfAccess = new UdfAccess(this.m_pMaHost, this.m_sLoginString);
				udfAccess.m_oObjectCulture = this.m_oObjectCulture;
				Opportunity opportunity = new Opportunity();
				opportunity.SetFieldLabels(this.m_pMaHost, this.m_sLoginString, this.fieldNamesResource);

				string sortBySelectDirection;
				if (sortOrder == 0)
				{
					sortBySelectDirection = MxConstants.MX_TOKEN_SORT_ORDER_ASCENDING;
				}
				else
				{
					sortBySelectDirection = MxConstants.MX_TOKEN_SORT_ORDER_DESCENDING;
				}


				DataRow[] dataRows = null;

				if (!string.IsNullOrEmpty(groupBy))
				{
					// Aggregation runs only on a non-empty table, while the ordering below runs in
					// either case.
					if (dtAggregationResults.Rows.Count > 0)
					{
						if (function == "AVERAGE")
						{
							dtAggregationResults = GetAverageActionPlanMetricValues(dtAggregationResults);
						}
						else if (function == "COUNT")
						{
							dtAggregationResults = GetCountActionPlanMetricValues(dtAggregationResults);
						}
						else if (function == "THRESHOLD AVERAGE")
						{
							dtAggregationResults = GetThresholdAverageActionPlanMetricValues(dtAggregationResults);
						}
						else if (function == "THRESHOLD TOTAL")
						{
							dtAggregationResults = GetThresholdTotalActionPlanMetricValues(dtAggregationResults);
						}
						else if (function == "WEIGHTED AVERAGE")
						{
							dtAggregationResults = GetWeightedAverageActionPlanMetricValues(dtAggregationResults);
						}
						else if (function == "WEIGHTED SUM")
						{
							dtAggregationResults = GetWeightedSumActionPlanMetricValues(dtAggregationResults);
						}
					}

					if (!string.IsNullOrEmpty(sortBy))
					{
						string sortByKey = udfAccess.ReadUdfDefinitionKey(sortBy);
						string sortByHeading;
						if (string.IsNullOrEmpty(sortByKey))
						{
							sortByHeading = GetAttachedFieldSyncHeading(opportunity, sortBy);
						}
						else
						{
							string parentObjectName = opportunity.m_key.ToString();
							sortByHeading = GetUDFSyncHeading(parentObjectName, sortByKey);
						}

						if (dtAggregationResults.Columns.Contains(sortByHeading))
						{
							dataRows = dtAggregationResults.Select("", sortByHeading + MxConstants.MX_STRING_SPACE + sortBySelectDirection);
						}
						else
						{
							// When the sortBy column is absent, the groupBy column is used
							// instead, so the list is still ordered.
							string groupByKey = udfAccess.ReadUdfDefinitionKey(groupBy);
							string groupByHeading;
							if (string.IsNullOrEmpty(groupByKey))
							{
								groupByHeading = GetAttachedFieldSyncHeading(opportunity, groupBy);
							}
							else
							{
								string parentObjectName = opportunity.m_key.ToString();
								groupByHeading = GetUDFSyncHeading(parentObjectName, groupByKey);
							}
							dataRows = dtAggregationResults.Select("", groupByHeading + MxConstants.MX_STRING_SPACE + sortBySelectDirection);
						}

					}
					else
					{
						string groupByKey = udfAccess.ReadUdfDefinitionKey(groupBy);
						string groupByHeading;
						if (string.IsNullOrEmpty(groupByKey))
						{
							groupByHeading = GetAttachedFieldSyncHeading(opportunity, groupBy);
						}
						else
						{
							string parentObjectName = opportunity.m_key.ToString();
							groupByHeading = GetUDFSyncHeading(parentObjectName, groupByKey);
						}
						dataRows = dtAggregationResults.Select("", groupByHeading + MxConstants.MX_STRING_SPACE + sortBySelectDirection);
					}
				}
				else if (!string.IsNullOrEmpty(fields))
				{
					// With fields but no sortBy, dataRows stays null, so the returned table has
					// columns but no rows.
					if (!string.IsNullOrEmpty(sortBy))
					{
						string sortByKey = udfAccess.ReadUdfDefinitionKey(sortBy);
						string sortByHeading;
						if (string.IsNullOrEmpty(sortByKey))
						{
							sortByHeading = GetAttachedFieldSyncHeading(opportunity, sortBy);
						}
						else
						{
							string parentObjectName = opportunity.m_key.ToString();
							sortByHeading = GetUDFSyncHeading(parentObjectName, sortByKey);
						}
						// A sort column that is not among the fields read leaves the rows in their
						// order, since sorting on a missing column would make Select throw.
						dataRows = dtAggregationResults.Columns.Contains(sortByHeading) ? dtAggregationResults.Select("", sortByHeading + MxConstants.MX_STRING_SPACE + sortBySelectDirection) : dtAggregationResults.Select();
					}
				}

				// Clone copies the schema without rows, so ImportRow adds rows that match these
				// columns.
				returnTable = dtAggregationResults.Clone();

				if (null != dataRows)
				{
					int counter = 0;

					if (counter < dataRows.Length)
					{
						// Copies rows in sorted order until numberOfRows is reached or the rows
						// run out. For example, asking for 5 from 3 rows copies 3, and a
						// numberOfRows of 0 or less copies none.
						while (returnTable.Rows.Count < numberOfRows)
						{
							DataRow dataRow = dataRows[counter];
							returnTable.ImportRow(dataRow);

							counter = counter + 1;
							if (counter >= dataRows.Length)
							{
								break;
							}
						}
					}
				}
			}

			return returnTable;
		}

		/// <summary>
		/// Gives the labels of ForecastRevenue and Probability from the opportunity's own fields,
		/// with fieldType "MONEY" for both. All other names go to the base class. For those two
		/// names, dbName and exists keep the values passed in.
		/// </summary>
		public override string GetFieldLabel(MxAbObject entry, string fieldName, ref string dbName, ref string fieldType, ref bool exists)
		{
			Opportunity o = (Opportunity)entry;
			string label;

			if (fieldName == "ForecastRevenue")
			{
				label = o.ForecastRevenue.m_sFieldLabel;
				fieldType = "MONEY";
			}
			else if (fieldName == "Probability")
			{
				label = o.ProbabilityClosing.m_sFieldLabel;
				fieldType = "MONEY";
			}
			else
			{
				label = base.GetFieldLabel(o, fieldName, ref dbName, ref fieldType, ref exists);
			}

			return label;
		}
	}
}
