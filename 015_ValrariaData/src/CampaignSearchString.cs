/*
 * Applies a campaign search string to a campaign data-access object by turning each parsed
 * condition into a property or sub-filter call on that object. SetupFieldInfo fills FieldMap with
 * the operators each searchable field accepts. SetFilters stores the access object and then calls
 * SetFiltersGeneric. The key, equality and sub-filter overrides all write to that stored object,
 * so they need SetFilters to supply it first. Both constructors dispose the instance and rethrow
 * if setup fails.
 */
using System;
using System.Runtime.ExceptionServices;
using BridaTix;
using MxDefs;
using System.Web;

namespace Valraria.Data
{
    public class CampaignSearchString : MxSearchString
    {
        /// <summary>
        /// Assigned only in SetFilters and stays null until then, so the filter overrides must not
        /// run earlier.
        /// </summary>
        protected BridaTix.ICampaignData maAccessObj;

        /// <summary>
        /// Host and login are stored before InitString runs; if anything throws, Dispose runs and
        /// the bare throw rethrows the original exception with its stack trace intact.
        /// </summary>
        public CampaignSearchString(IMaHost pMaHost, string sLoginString, string s)
        {
            try
            {
                maHost = pMaHost;
                loginString = sLoginString;
                InitString(s);
            }
            catch (Exception ex)
            {
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// Starts with an empty search string and leaves host and login unset.
        /// </summary>
        public CampaignSearchString()
        {
            try
            {
                InitString("");
            }
            catch (Exception ex)
            {
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// The ref parameter is only read; the caller's variable is never reassigned.
        /// </summary>
        public void SetFilters(ref ICampaignData pMaAccessObj)
        {
            maAccessObj = pMaAccessObj;
            SetFiltersGeneric();
        }

		/// <summary>
		/// The first six fields allow all six operators and differ only in the two search-constant
		/// flags: LAST_MODIFY_DATE accepts date constants and CREATOR_ID accepts user constants.
		/// </summary>
		protected override void SetupFieldInfo() {
			MxFieldInfo mxField = new MxFieldInfo("CAMPAIGN.CAMP_NAME");

			mxField.CanEQ = true;
			mxField.CanNEQ = true;
			mxField.CanLIKE = true;
			mxField.CanNLIKE = true;
			mxField.CanRANGE = true;
			mxField.CanNRANGE = true;
			mxField.SupportDateSearchConstant = false;
			mxField.SupportUserSearchConstant = false;
			FieldMap.Add("CAMPAIGN.CAMP_NAME", mxField);

			// user field
			mxField = new MxFieldInfo("CAMPAIGN.CREATOR_ID");
			mxField.CanEQ = true;
			mxField.CanNEQ = true;
			mxField.CanLIKE = true;
			mxField.CanNLIKE = true;
			mxField.CanRANGE = true;
			mxField.CanNRANGE = true;
			mxField.SupportDateSearchConstant = false;
			mxField.SupportUserSearchConstant = true;
			FieldMap.Add("CAMPAIGN.CREATOR_ID", mxField);

			// user field
			mxField = new MxFieldInfo("CAMPAIGN.UPDATED_BY_ID");
			mxField.CanEQ = true;
			mxField.CanNEQ = true;
			mxField.CanLIKE = true;
			mxField.CanNLIKE = true;
			mxField.CanRANGE = true;
			mxField.CanNRANGE = true;
			mxField.SupportDateSearchConstant = false;
			// Although also a user field, UPDATED_BY_ID does not accept user constants, and
			// neither does OWNER_ID.
			mxField.SupportUserSearchConstant = false;
			FieldMap.Add("CAMPAIGN.UPDATED_BY_ID", mxField);

			// user field
			mxField = new MxFieldInfo("CAMPAIGN.OWNER_ID");
			mxField.CanEQ = true;
			mxField.CanNEQ = true;
			mxField.CanLIKE = true;
			mxField.CanNLIKE = true;
			mxField.CanRANGE = true;
			mxField.CanNRANGE = true;
			mxField.SupportDateSearchConstant = false;
			mxField.SupportUserSearchConstant = false;
			FieldMap.Add("CAMPAIGN.OWNER_ID", mxField);

			mxField = new MxFieldInfo("CAMPAIGN.LAST_MODIFY_DATE");
			mxField.CanEQ = true;
			mxField.CanNEQ = true;
			mxField.CanLIKE = true;
			mxField.CanNLIKE = true;
			mxField.CanRANGE = true;
			mxField.CanNRANGE = true;
			mxField.SupportDateSearchConstant = true;
			mxField.SupportUserSearchConstant = false;
			FieldMap.Add("CAMPAIGN.LAST_MODIFY_DATE", mxField);

			mxField = new MxFieldInfo("CAMPAIGN.CAMP_STATUS");
			mxField.CanEQ = true;
			mxField.CanNEQ = true;
			mxField.CanLIKE = true;
			mxField.CanNLIKE = true;
			mxField.CanRANGE = true;
			mxField.CanNRANGE = true;
			mxField.SupportDateSearchConstant = false;
			mxField.SupportUserSearchConstant = false;
			FieldMap.Add("CAMPAIGN.CAMP_STATUS", mxField);
			
			// These two fields get only equality and inequality, and their search-constant flags
			// keep the MxFieldInfo defaults.
			AddEqualOnlyFieldInfo("CAMPAIGN.OTHERNAME");
			AddEqualOnlyFieldInfo("CAMPAIGN.TEMPLATE_ID");
		}

        protected override void DoKeyFilter(string sKeyValue)
        {
            // The stored access object is passed by ref, so CopyKeyToCommand can act on the field
            // itself.
            Campaign.CopyKeyToCommand(ref this.maAccessObj, sKeyValue);
        }

        /// <summary>
        /// Any negated equality throws before the field name is checked. Otherwise the friendly
        /// name is matched with string.CompareTo, which is culture-sensitive, and an unmatched name
        /// throws MxVerifyFieldSearchStringException.
        /// </summary>
        protected override void DoEqualFilter(string sFriendlyField, string sField, string sSearch, bool bNeg)
        {
            //field specific filter
            if (!bNeg)
            {
                if (0 == sFriendlyField.CompareTo("CAMPAIGN.CAMP_NAME"))
                    maAccessObj.CampName = sSearch;
                else if (0 == sFriendlyField.CompareTo("CAMPAIGN.CREATOR_ID"))
                {
                    try
                    {
                        // The search text must parse as an MxKey for the contact manager object. A
                        // key for another object, or text that fails to parse, sets Creator_Id to
                        // "", so the search continues instead of failing.
                        MxKey keyCreator = new MxKey(sSearch);
                        if (keyCreator.IsForObject(Entity.MX_CONTACT_MANAGER_OBJ_CODE))
                            maAccessObj.Creator_Id = keyCreator.Value;
                        else
                            maAccessObj.Creator_Id = "";
                    }
                    catch (Exception e)
                    {
                        maAccessObj.Creator_Id = "";
                    }
                }
                else if (0 == sFriendlyField.CompareTo("CAMPAIGN.CREATOR"))
                    maAccessObj.Creator_Id = sSearch;
                else if (0 == sFriendlyField.CompareTo("CAMPAIGN.OWNER_ID"))
                {
                    try
                    {
                        // Same handling as the creator key: a wrong object type or unparsable text
                        // sets Owner_Id to "".
                        MxKey keyOwner = new MxKey(sSearch);
                        if (keyOwner.IsForObject(Entity.MX_CONTACT_MANAGER_OBJ_CODE))
                            maAccessObj.Owner_Id = keyOwner.Value;
                        else
                            maAccessObj.Owner_Id = "";
                    }
                    catch (Exception e)
                    {
                        maAccessObj.Owner_Id = "";
                    }
                }
                else if (0 == sFriendlyField.CompareTo("CAMPAIGN.UPDATED_BY_ID"))
                    maAccessObj.Updated_By_Id = sSearch;
                else if (0 == sFriendlyField.CompareTo("CAMPAIGN.LAST_MODIFY_DATE"))
                    maAccessObj.Last_Modify_Date = sSearch;
                else if (0 == sFriendlyField.CompareTo("CAMPAIGN.CAMP_STATUS"))
                    maAccessObj.CampStatus = Convert.ToInt32(sSearch);
                else
                    throw new MxVerifyFieldSearchStringException("Search not supported on the field " + sFriendlyField);
            }
            else
                throw new MxSupportedKeywordSearchStringException("Negation of the equal search expression is not supported in the Campaign Manager. Please contact Support.");
        }

        /// <summary>
        /// An iType of 1 passes true as the first argument, so 2 or 0 pass false; the second
        /// argument is always false.
        /// </summary>
        protected override void DoStartFilter(int iType)
        {
            maAccessObj.SubFilterStart(iType == 1, false);
        }

        protected override void DoEndFilter()
        {
            // Closes the sub-filter opened by the matching DoStartFilter call.
            maAccessObj.SubFilterEnd();
        }
        /// <summary>
        /// Registers a field that allows only equal and not-equal; LIKE and range searches on it
        /// are turned off.
        /// </summary>
        void AddEqualOnlyFieldInfo(string sFieldName)
		{
			MxFieldInfo mxField = new MxFieldInfo(sFieldName);
			mxField.CanEQ = true;
			mxField.CanNEQ = true;
			mxField.CanLIKE = false;
			mxField.CanNLIKE = false;
			mxField.CanRANGE = false;
			mxField.CanNRANGE = false;

			FieldMap.Add(sFieldName, mxField);
		}
		/// <summary>
		/// Dispose
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool bDisposing)
		{
			// Both branches pass the flag on to base.Dispose. The try block is empty, so when
			// disposing, the finally only calls base.Dispose(true).
			if (bDisposing)
			{
				try
				{
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else base.Dispose(false);
		}
    }
}
