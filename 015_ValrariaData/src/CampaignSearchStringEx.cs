/*
 * Turns a textual campaign search into filter calls on a campaign searcher object. SetupFieldInfo
 * registers the searchable fields and the operators each allows, keyed by resource strings.
 * SetFilters stores the searcher in maAccessObj and then runs the base class's generic pass, which
 * reaches the Do* overrides. Each override turns one condition (equal, like, range, note, favorite
 * list, user-defined field) into searcher calls, often bracketed by SubFilterStart and
 * SubFilterEnd. A search equal to the base class's no-value code goes to the Set*NoValue helpers,
 * which express it as open ranges or min/max bounds.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.ExceptionServices;
using Valraria.SharedUtilities.Calculation;

namespace Valraria.Data
{
    public class CampaignSearchStringEx : MxSearchString
    {
        /// <summary>
        /// The searcher that every Do* override writes to; SetFilters assigns it just before
        /// starting the pass that uses it.
        /// </summary>
        protected BridaTix.ICampaignSearcher maAccessObj;

        /// <summary>
        /// Id of the favorite list parsed by DoFlistFilter; this class only writes it.
        /// </summary>
        internal int favoriteListId;

        /// <summary>
        /// Host and login string are stored on the base before InitString, because the duration
        /// lookups and the lib object creation in DoEqualFilter read them. If InitString throws,
        /// bConstructed stays false and the finally block disposes the base before the exception
        /// leaves the constructor.
        /// </summary>
        public CampaignSearchStringEx(BridaTix.IMaHost pMaHost, string sLoginString, string s)
        {
            bool bConstructed = false;
            try
            {
                base.maHost = pMaHost;
                base.loginString = sLoginString;
                this.InitString(s);
                bConstructed = true;
            }
            finally
            {
                if (!bConstructed)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Initialises with an empty string and sets no host or login string; the same finally
        /// guard disposes the base if InitString throws.
        /// </summary>
        public CampaignSearchStringEx()
        {
            bool bConstructed = false;
            try
            {
                this.InitString("");
                bConstructed = true;
            }
            finally
            {
                if (!bConstructed)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Order matters: the searcher is stored before SetFiltersGeneric because the Do* callbacks
        /// reached from it write to maAccessObj. The parameter is passed by ref but only read.
        /// </summary>
        public void SetFilters(ref BridaTix.ICampaignSearcher pMaAccessObj)
        {
            this.maAccessObj = pMaAccessObj;
            base.SetFiltersGeneric();
        }

        /// <summary>
        /// Each AddSearchField pairs a column resource (the MxFieldInfo name) with a field resource
        /// (the map key). One column resource can back more than one key: 96869 backs both 12975
        /// and 52983, and 15567 backs both 88541 and 15567. Several Do* branches reuse these
        /// pairings, for example DoRangeFilter filters key 52906 on its column 55236. The true
        /// flags mark the fields that accept date or user search constants.
        /// </summary>
        protected override void SetupFieldInfo()
        {
            this.AddSearchField(60297, 60311, true, false);
            this.AddSearchField(13088, 54512, false, false);
            this.AddSearchField(96842, 12328, false, false);
            this.AddSearchField(53153, 13261, false, false);
            this.AddSearchField(53142, 54519, true, false);
            this.AddSearchField(54932, 11862, false, false);
            this.AddSearchField(55253, 25930, true, false);
            this.AddSearchField(55265, 25896, false, true);
            this.AddSearchField(15504, 27932, false, false);
            this.AddSearchField(55015, 54488, false, false);
            this.AddSearchField(60249, 60279, false, false);
            this.AddSearchField(54888, 49085, true, false);
            this.AddSearchField(55276, 25826, false, true);
            this.AddSearchField(2801, 2801, false, false);
            this.AddSearchField(96854, 13021, false, false);
            this.AddSearchField(96869, 12975, false, false);
            this.AddSearchField(96869, 52983, false, false);
            this.AddSearchField(60333, 60228, false, false);
            this.AddSearchField(52869, 2730, true, false);
            this.AddSearchField(96886, 14314, false, false);
            this.AddSearchField(15567, 88541, false, false);
            this.AddSearchField(54425, 54425, false, false);
            this.AddSearchField(54435, 54435, false, false);
            this.AddSearchField(54452, 54336, false, false);
            this.AddSearchField(54365, 54383, false, false);
            this.AddSearchField(54284, 54297, false, false);
            this.AddSearchField(54335, 60364, false, false);
            this.AddSearchField(60388, 60401, false, false);
            this.AddSearchField(91349, 35, false, false);
            this.AddSearchField(55108, 25757, false, true);
            this.AddSearchField(55236, 52906, false, false);
            this.AddSearchField(96894, 12645, false, false);
            this.AddSearchField(15567, 15567, false, false);
            // These three names serve as both the MxFieldInfo name and the map key, with no
            // separate column resource, and allow only equal and not-equal.
            this.AddEqualityOnlyField(StringResources.Get(5266));
            this.AddEqualityOnlyField(StringResources.Get(97005));
            this.AddEqualityOnlyField(StringResources.Get(97019));
        }

        /// <summary>
        /// Enables all six operators (equal, not equal, like, not like, range, not range). The two
        /// flags tell the base whether date or user search constants are accepted. The display name
        /// comes from columnId, but the map key comes from fieldId.
        /// </summary>
        private void AddSearchField(int columnId, int fieldId, bool supportDateConstant, bool supportUserConstant)
        {
            MxFieldInfo mxFieldInfo = new MxFieldInfo(StringResources.Get(columnId));
            mxFieldInfo.CanEQ = true;
            mxFieldInfo.CanNEQ = true;
            mxFieldInfo.CanLIKE = true;
            mxFieldInfo.CanNLIKE = true;
            mxFieldInfo.CanRANGE = true;
            mxFieldInfo.CanNRANGE = true;
            mxFieldInfo.SupportDateSearchConstant = supportDateConstant;
            mxFieldInfo.SupportUserSearchConstant = supportUserConstant;
            this.FieldMap.Add(StringResources.Get(fieldId), mxFieldInfo);
        }

        /// <summary>
        /// Compares friendlyField with each listed resource, ignoring case. Returns true on the
        /// first match, and false when nothing matches or the list is empty.
        /// </summary>
        private static bool IsAnyField(string friendlyField, params int[] fieldIds)
        {
            foreach (int fieldId in fieldIds)
            {
                if (string.Compare(friendlyField, StringResources.Get(fieldId), true) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Key lookup is delegated to Campaign.CopyKeyToSearcher, which receives the searcher by
        /// ref.
        /// </summary>
        protected override void DoKeyFilter(string sKeyValue)
        {
            Campaign.CopyKeyToSearcher(ref this.maAccessObj, sKeyValue);
        }

        protected override void DoEqualFilter(string sFriendlyField, string sField, string sSearch, bool bNeg)
        {
            if (IsAnyField(sFriendlyField, 5266))
            {
                if (this.SetBasicFieldNoValue(sField, 2, sSearch, bNeg))
                {
                    return;
                }
                // A search equal to resource 17504 assigns Status twice inside one group, first
                // from resource 17502 and then from 17504, both converted to int. Any other search
                // is converted to int directly.
                if (sSearch.CompareTo(StringResources.Get(17504)) == 0)
                {
                    this.maAccessObj.SubFilterStart(false, bNeg);
                    this.maAccessObj.Status = Convert.ToInt32(StringResources.Get(17502));
                    this.maAccessObj.Status = Convert.ToInt32(StringResources.Get(17504));
                    this.maAccessObj.SubFilterEnd();
                    return;
                }
                this.maAccessObj.SubFilterStart(false, bNeg);
                this.maAccessObj.Status = Convert.ToInt32(sSearch);
                this.maAccessObj.SubFilterEnd();
                return;
            }
            // The search is a list of MxKey strings split on any character of resource 25267, with
            // empty pieces dropped. Each key with a non-empty Value1 adds a client filter, with
            // Value2 converted to int. An empty search returns before a group opens, so no empty
            // group is emitted. This name is accepted by VerifyField rather than through FieldMap.
            if (IsAnyField(sFriendlyField, 96787))
            {
                if (string.IsNullOrEmpty(sSearch))
                {
                    return;
                }
                string[] clientKeys = sSearch.Split(StringResources.Get(25267).ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                this.maAccessObj.SubFilterStart(false, bNeg);
                for (int i = 0; i < clientKeys.Length; i++)
                {
                    MxKey clientKey = new MxKey(clientKeys[i]);
                    if (!string.IsNullOrEmpty(clientKey.Value1))
                    {
                        this.maAccessObj.SetClientFilter(clientKey.Value1, Convert.ToInt32(clientKey.Value2));
                    }
                }
                this.maAccessObj.SubFilterEnd();
                return;
            }
            // The no-value check here calls SetBasicUdfFieldNoValue on the fixed name resource
            // 96799, bounding it at zero, instead of using sField.
            if (IsAnyField(sFriendlyField, 11862))
            {
                if (this.SetBasicUdfFieldNoValue(StringResources.Get(96799), sSearch, bNeg))
                {
                    return;
                }
                this.maAccessObj.SubFilterStart(false, bNeg);
                this.maAccessObj.Reason_Id = Convert.ToInt32(sSearch);
                this.maAccessObj.SubFilterEnd();
                return;
            }
            // From here through the TotalBounced branch every key has the same shape: a no-value
            // check as a number (type 2), then one property inside a group. Cost and the revenue
            // fields take doubles; the totals take ints.
            if (IsAnyField(sFriendlyField, 54512))
            {
                if (this.SetBasicFieldNoValue(sField, 2, sSearch, bNeg))
                {
                    return;
                }
                this.maAccessObj.SubFilterStart(false, bNeg);
                this.maAccessObj.Cost = Convert.ToDouble(sSearch);
                this.maAccessObj.SubFilterEnd();
                return;
            }
            if (IsAnyField(sFriendlyField, 13021))
            {
                if (this.SetBasicFieldNoValue(sField, 2, sSearch, bNeg))
                {
                    return;
                }
                this.maAccessObj.SubFilterStart(false, bNeg);
                this.maAccessObj.Actual_Revenue = Convert.ToDouble(sSearch);
                this.maAccessObj.SubFilterEnd();
                return;
            }
            if (IsAnyField(sFriendlyField, 12975))
            {
                if (this.SetBasicFieldNoValue(sField, 2, sSearch, bNeg))
                {
                    return;
                }
                this.maAccessObj.SubFilterStart(false, bNeg);
                this.maAccessObj.Forecast_Revenue = Convert.ToDouble(sSearch);
                this.maAccessObj.SubFilterEnd();
                return;
            }
            // Builds a nested group. The outer group carries bNeg, and inside it two sub-groups
            // are opened with true as the first argument. The first pairs the forecast value with
            // an enum condition; the second pairs the actual value with Status 3. For the no-value
            // code, each value becomes an MxDouble.MinValue to MxDouble.MaxValue range on column
            // 96869 or 96854 instead of an exact match. The two closing SubFilterEnd calls end the
            // inner and then the outer group, so starts and ends must stay balanced.
            if (IsAnyField(sFriendlyField, 52983))
            {
                this.maAccessObj.SubFilterStart(false, bNeg);
                this.maAccessObj.SubFilterStart(true, false);
                if (string.Compare(sSearch, MxSearchString.m_NoValueAssignedCode, true) != 0)
                {
                    this.maAccessObj.Forecast_Revenue = Convert.ToDouble(sSearch);
                }
                else
                {
                    double forecastMax = MxDouble.MaxValue;
                    double forecastMin = MxDouble.MinValue;
                    this.maAccessObj.SetFilterRange(StringResources.Get(96869), forecastMin.ToString(), forecastMax.ToString(), false, false);
                }
                this.maAccessObj.SetEnumValue(StringResources.Get(5266), StringResources.Get(96809));
                this.maAccessObj.SubFilterEnd();
                this.maAccessObj.SubFilterStart(true, false);
                if (string.Compare(sSearch, MxSearchString.m_NoValueAssignedCode, true) != 0)
                {
                    this.maAccessObj.Actual_Revenue = Convert.ToDouble(sSearch);
                }
                else
                {
                    double actualMax = MxDouble.MaxValue;
                    double actualMin = MxDouble.MinValue;
                    this.maAccessObj.SetFilterRange(StringResources.Get(96854), actualMin.ToString(), actualMax.ToString(), false, false);
                }
                this.maAccessObj.Status = 3;
                this.maAccessObj.SubFilterEnd();
                this.maAccessObj.SubFilterEnd();
                return;
            }
            if (IsAnyField(sFriendlyField, 60228))
            {
                if (this.SetBasicFieldNoValue(sField, 2, sSearch, bNeg))
                {
                    return;
                }
                this.maAccessObj.SubFilterStart(false, bNeg);
                this.maAccessObj.Calculated_Won_Revenue = Convert.ToDouble(sSearch);
                this.maAccessObj.SubFilterEnd();
                return;
            }
            if (IsAnyField(sFriendlyField, 60279))
            {
                if (this.SetBasicFieldNoValue(sField, 2, sSearch, bNeg))
                {
                    return;
                }
                this.maAccessObj.SubFilterStart(false, bNeg);
                this.maAccessObj.Calculated_InProgress_Revenue = Convert.ToDouble(sSearch);
                this.maAccessObj.SubFilterEnd();
                return;
            }
            if (IsAnyField(sFriendlyField, 54425))
            {
                if (this.SetBasicFieldNoValue(sField, 2, sSearch, bNeg))
                {
                    return;
                }
                this.maAccessObj.SubFilterStart(false, bNeg);
                this.maAccessObj.TotalSent = Convert.ToInt32(sSearch);
                this.maAccessObj.SubFilterEnd();
                return;
            }
            if (IsAnyField(sFriendlyField, 54435))
            {
                if (this.SetBasicFieldNoValue(sField, 2, sSearch, bNeg))
                {
                    return;
                }
                this.maAccessObj.SubFilterStart(false, bNeg);
                this.maAccessObj.TotalSubscribers = Convert.ToInt32(sSearch);
                this.maAccessObj.SubFilterEnd();
                return;
            }
            if (IsAnyField(sFriendlyField, 54336))
            {
                if (this.SetBasicFieldNoValue(sField, 2, sSearch, bNeg))
                {
                    return;
                }
                this.maAccessObj.SubFilterStart(false, bNeg);
                this.maAccessObj.TotalOpened = Convert.ToInt32(sSearch);
                this.maAccessObj.SubFilterEnd();
                return;
            }
            if (IsAnyField(sFriendlyField, 54383))
            {
                if (this.SetBasicFieldNoValue(sField, 2, sSearch, bNeg))
                {
                    return;
                }
                this.maAccessObj.SubFilterStart(false, bNeg);
                this.maAccessObj.TotalUnsubscribed = Convert.ToInt32(sSearch);
                this.maAccessObj.SubFilterEnd();
                return;
            }
            if (IsAnyField(sFriendlyField, 54297))
            {
                if (this.SetBasicFieldNoValue(sField, 2, sSearch, bNeg))
                {
                    return;
                }
                this.maAccessObj.SubFilterStart(false, bNeg);
                this.maAccessObj.TotalVisited = Convert.ToInt32(sSearch);
                this.maAccessObj.SubFilterEnd();
                return;
            }
            if (IsAnyField(sFriendlyField, 60364))
            {
                if (this.SetBasicFieldNoValue(sField, 2, sSearch, bNeg))
                {
                    return;
                }
                this.maAccessObj.SubFilterStart(false, bNeg);
                this.maAccessObj.TotalReplied = Convert.ToInt32(sSearch);
                this.maAccessObj.SubFilterEnd();
                return;
            }
            if (IsAnyField(sFriendlyField, 60401))
            {
                if (this.SetBasicFieldNoValue(sField, 2, sSearch, bNeg))
                {
                    return;
                }
                this.maAccessObj.SubFilterStart(false, bNeg);
                this.maAccessObj.TotalBounced = Convert.ToInt32(sSearch);
                this.maAccessObj.SubFilterEnd();
                return;
            }
            // Shared branch for keys 88541 and 15567, both on column 15567. For 88541 (unless it
            // is the no-value code) the search is a key. A lib object is created through maHost,
            // cleared, given the key and selected. Its ProgName becomes the search value, or an
            // empty string when Select(1) returns false, and the object is released afterwards.
            if (IsAnyField(sFriendlyField, 88541, 15567))
            {
                string searchValue = sSearch;
                if (IsAnyField(sFriendlyField, 88541) && string.Compare(sSearch, MxSearchString.m_NoValueAssignedCode, true) != 0)
                {
                    BridaTix.ICampaignProgLib progLib = this.maHost.CreateObject(StringResources.Get(91727), this.loginString) as BridaTix.ICampaignProgLib;
                    progLib.Clear();
                    AutoCampaignTemplate.SetKeyValue(ref progLib, sSearch);
                    if (progLib.Select(1))
                    {
                        searchValue = progLib.ProgName;
                    }
                    else
                    {
                        searchValue = string.Empty;
                    }
                    MxSearchString.ReleaseComObject(progLib);
                }
                // Runs the text no-value check on the resolved value. Otherwise the wildcard
                // resource is appended only when it is not already at the end, so an empty value
                // from a failed lookup becomes the wildcard alone.
                if (this.SetBasicFieldNoValue(sField, 3, searchValue, bNeg))
                {
                    return;
                }
                string wildcard = StringResources.Get(53245);
                if (!searchValue.EndsWith(wildcard))
                {
                    searchValue = searchValue + wildcard;
                }
                this.maAccessObj.SetFilterLike(sField, searchValue, bNeg, false);
                return;
            }
            // After the no-value check, the search must be an MxKey for object type resource
            // 23504. A key of another type is ignored without error; a matching key filters sField
            // with like on its Value.
            if (IsAnyField(sFriendlyField, 12328, 25826, 25896, 25757))
            {
                if (this.SetBasicFieldNoValue(sField, 3, sSearch, bNeg))
                {
                    return;
                }
                MxKey userKey = new MxKey(sSearch);
                if (!userKey.IsForObject(StringResources.Get(23504)))
                {
                    return;
                }
                this.maAccessObj.SetFilterLike(sField, userKey.Value, bNeg, false);
                return;
            }
            // These two names are matched with CompareTo, which is case-sensitive and
            // culture-aware, unlike IsAnyField. Each filters a fixed column resource rather than
            // sField.
            if (sFriendlyField.CompareTo(StringResources.Get(96946)) == 0)
            {
                if (this.SetBasicFieldNoValue(StringResources.Get(55276), 3, sSearch, bNeg))
                {
                    return;
                }
                this.maAccessObj.SetFilterLike(StringResources.Get(55276), sSearch, bNeg, false);
                return;
            }
            if (sFriendlyField.CompareTo(StringResources.Get(96932)) == 0)
            {
                if (this.SetBasicFieldNoValue(StringResources.Get(55265), 3, sSearch, bNeg))
                {
                    return;
                }
                this.maAccessObj.SetFilterLike(StringResources.Get(55265), sSearch, bNeg, false);
                return;
            }
            // The no-value check treats column 96886, which SetupFieldInfo pairs with this key, as
            // a number field. A key for another object type is ignored; otherwise Team_Id is set
            // from the key's Value as an int.
            if (IsAnyField(sFriendlyField, 14314))
            {
                if (this.SetBasicFieldNoValue(StringResources.Get(96886), 2, sSearch, bNeg))
                {
                    return;
                }
                MxKey teamKey = new MxKey(sSearch);
                if (!teamKey.IsForObject(StringResources.Get(51691)))
                {
                    return;
                }
                this.maAccessObj.SubFilterStart(false, bNeg);
                this.maAccessObj.Team_Id = Convert.ToInt32(teamKey.Value);
                this.maAccessObj.SubFilterEnd();
                return;
            }
            // Handled as dates: no-value uses type 1, and any other value goes straight to a like
            // filter. Five of these keys were registered with the date-constant flag;
            // DoRangeFilter also converts their upper bound.
            if (IsAnyField(sFriendlyField, 2730, 25930, 54519, 49085, 60311, 52906, 12645))
            {
                if (this.SetBasicFieldNoValue(sField, 1, sSearch, bNeg))
                {
                    return;
                }
                this.maAccessObj.SetFilterLike(sField, sSearch, bNeg, false);
                return;
            }
            // Same as the branch above, except the no-value check treats these fields as text
            // (type 3).
            if (IsAnyField(sFriendlyField, 2801, 27932, 13261, 54488))
            {
                if (this.SetBasicFieldNoValue(sField, 3, sSearch, bNeg))
                {
                    return;
                }
                this.maAccessObj.SetFilterLike(sField, sSearch, bNeg, false);
                return;
            }
            // Sets Opp_Type only when the no-value check did not already handle the search; the
            // search must convert to an int.
            if (IsAnyField(sFriendlyField, 35) && !this.SetBasicFieldNoValue(sField, 3, sSearch, bNeg))
            {
                this.maAccessObj.SubFilterStart(false, bNeg);
                this.maAccessObj.Opp_Type = Convert.ToInt32(sSearch);
                this.maAccessObj.SubFilterEnd();
            }
        }

        /// <summary>
        /// Any field other than 15567 gets a plain like filter with bNeg passed through. For 15567,
        /// the like filter and Opp_Type 30 share a group opened with true, and bNeg moves to the
        /// group, so it negates the pair rather than only the like.
        /// </summary>
        protected override void DoLikeFilter(string sFriendlyField, string sField, string sSearch, bool bNeg)
        {
            int comparison = string.Compare(sFriendlyField, StringResources.Get(15567), true);
            if (comparison != 0)
            {
                this.maAccessObj.SetFilterLike(sField, sSearch, bNeg, false);
            }
            else
            {
                this.maAccessObj.SubFilterStart(true, bNeg);
                this.maAccessObj.SetFilterLike(sField, sSearch, false, false);
                this.maAccessObj.Opp_Type = 30;
                this.maAccessObj.SubFilterEnd();
            }
        }

        /// <summary>
        /// Picks how to apply a range from the field name. Any field not listed throws
        /// MxVerifyFieldSearchStringException, with resource 52477 followed by the friendly name.
        /// For date fields only the upper bound passes through MxDateTime.ToSearchString; the lower
        /// bound is sent as received.
        /// </summary>
        protected override void DoRangeFilter(string sFriendlyField, string sField, string sMin, string sMax, bool bNeg)
        {
            if (IsAnyField(sFriendlyField, 2730, 25930, 54519, 49085, 60311))
            {
                this.maAccessObj.SubFilterStart(false, bNeg);
                this.maAccessObj.SetRange(sField, sMin, MxDateTime.ToSearchString(sMax));
                this.maAccessObj.SubFilterEnd();
                return;
            }
            // Keys 52906 and 12645 filter their paired columns 55236 and 96894 rather than sField,
            // and add Opp_Type 30 inside a group opened with true.
            if (IsAnyField(sFriendlyField, 52906))
            {
                this.maAccessObj.SubFilterStart(true, bNeg);
                this.maAccessObj.SetRange(StringResources.Get(55236), sMin, MxDateTime.ToSearchString(sMax));
                this.maAccessObj.Opp_Type = 30;
                this.maAccessObj.SubFilterEnd();
                return;
            }
            if (IsAnyField(sFriendlyField, 12645))
            {
                this.maAccessObj.SubFilterStart(true, bNeg);
                this.maAccessObj.SetRange(StringResources.Get(96894), sMin, MxDateTime.ToSearchString(sMax));
                this.maAccessObj.Opp_Type = 30;
                this.maAccessObj.SubFilterEnd();
                return;
            }
            // Numeric and text fields pass both bounds unchanged.
            if (IsAnyField(sFriendlyField, 13261, 27932, 2801, 54512, 13021, 12975, 60228, 60279, 54425, 54435, 54336, 54383, 54297, 60364, 60401, 54488))
            {
                this.maAccessObj.SubFilterStart(false, bNeg);
                this.maAccessObj.SetRange(sField, sMin, sMax);
                this.maAccessObj.SubFilterEnd();
                return;
            }
            if (IsAnyField(sFriendlyField, 15567))
            {
                this.maAccessObj.SubFilterStart(true, bNeg);
                this.maAccessObj.SetRange(sField, sMin, sMax);
                this.maAccessObj.Opp_Type = 30;
                this.maAccessObj.SubFilterEnd();
                return;
            }
            // Mirrors the equal branch for 52983. The forecast range and the enum condition form
            // one inner group, and the actual range and Status 3 form another. Both sit under an
            // outer group carrying bNeg.
            if (IsAnyField(sFriendlyField, 52983))
            {
                this.maAccessObj.SubFilterStart(false, bNeg);
                this.maAccessObj.SubFilterStart(true, false);
                this.maAccessObj.SetRange(StringResources.Get(96869), sMin, sMax);
                this.maAccessObj.SetEnumValue(StringResources.Get(5266), StringResources.Get(96809));
                this.maAccessObj.SubFilterEnd();
                this.maAccessObj.SubFilterStart(true, false);
                this.maAccessObj.SetRange(StringResources.Get(96854), sMin, sMax);
                this.maAccessObj.Status = 3;
                this.maAccessObj.SubFilterEnd();
                this.maAccessObj.SubFilterEnd();
                return;
            }
            throw new MxVerifyFieldSearchStringException(StringResources.Get(52477) + sFriendlyField);
        }

        /// <summary>
        /// Builds one SetNoteFilter3 call. Category: empty gives null; resource 52583 (any case)
        /// gives an empty string; anything else has resource 30096 replaced by 52602. Owner: empty
        /// leaves ownerMode at -1. The upper-cased resource 25247 gives mode 0 with a blank owner.
        /// Anything else gives mode 1 with the key's Value, or resource 52605 if the key cannot be
        /// parsed. Creator follows the same parse-or-fallback rule, without a mode.
        /// </summary>
        protected override void DoWnoteFilter(string sNoteText, string sStartDate, string sEndDate, string sTypes, string sCreator, string sOwner, string sCategory, string sMode, bool bNeg)
        {
            string category = null;
            if (string.Compare(sCategory, "", false) != 0)
            {
                if (string.Compare(sCategory, StringResources.Get(52583), true) == 0)
                {
                    category = "";
                }
                else
                {
                    category = sCategory.Replace(StringResources.Get(30096), StringResources.Get(52602));
                }
            }
            string owner = "";
            string creator = "";
            int ownerMode = -1;
            if (0 < sOwner.Length)
            {
                if (sOwner.ToUpperInvariant().CompareTo(StringResources.Get(25247)) == 0)
                {
                    ownerMode = 0;
                    owner = "";
                }
                else
                {
                    ownerMode = 1;
                    try
                    {
                        owner = new MxKey(sOwner).Value;
                    }
                    catch (Exception)
                    {
                        owner = StringResources.Get(52605);
                    }
                }
            }
            if (0 < sCreator.Length)
            {
                try
                {
                    creator = new MxKey(sCreator).Value;
                }
                catch (Exception)
                {
                    creator = StringResources.Get(52605);
                }
            }
            // Only the end date is converted to search form; the start date is passed as received,
            // and an empty end date stays empty.
            string endDate = sEndDate;
            if (0 < sEndDate.Length)
            {
                endDate = MxDateTime.ToSearchString(sEndDate);
            }
            // Text matching is requested only when the upper-cased mode contains resource 52490
            // and the note text is not blank. The text is wrapped in wildcards either way, so an
            // empty text becomes two wildcards.
            bool matchText = false;
            if (0 < sMode.Length && sMode.ToUpper().IndexOf(StringResources.Get(52490)) > -1)
            {
                matchText = sNoteText.Trim().Length > 0;
            }
            string wildcard = StringResources.Get(53245);
            this.maAccessObj.SetNoteFilter3(sStartDate, endDate, sTypes, wildcard + sNoteText + wildcard, creator, owner, ownerMode, category, matchText, bNeg);
        }

        /// <summary>
        /// The key must be an MxKey for one of two object types, else MxKeyTypeException is thrown,
        /// and an empty search sets nothing. Value1 is the UDF id, and bits 8 to 12 of Value2 give
        /// the data type. For example, Value2 259 (0x103) shifts to 1 and masks to type 1. The
        /// no-value code goes to SetUdfFieldNoValue; other values use SetDetailIn.
        /// </summary>
        protected override void DoEqualFilterUDF(string sFieldKey, string sSearch, bool bNeg)
        {
            MxKey mxKey = new MxKey(sFieldKey);
            if (!mxKey.IsForObject(StringResources.Get(23490)) && !mxKey.IsForObject(StringResources.Get(25426)))
            {
                throw new MxKeyTypeException(sFieldKey);
            }
            if (sSearch.Length <= 0)
            {
                return;
            }
            int udfId = Convert.ToInt32(mxKey.Value1);
            int dataType = (byte)(Convert.ToInt32(mxKey.Value2) >> 8) & 31;
            if (!this.SetUdfFieldNoValue(udfId, dataType, sSearch, bNeg))
            {
                this.maAccessObj.SetDetailIn(udfId, dataType, sSearch, bNeg);
            }
        }

        /// <summary>
        /// Same key check as the other UDF methods. The like value is passed without no-value
        /// handling or type decoding.
        /// </summary>
        protected override void DoLikeFilterUDF(string sFieldKey, string sSearch, bool bNeg)
        {
            MxKey mxKey = new MxKey(sFieldKey);
            if (!mxKey.IsForObject(StringResources.Get(23490)) && !mxKey.IsForObject(StringResources.Get(25426)))
            {
                throw new MxKeyTypeException(sFieldKey);
            }
            this.maAccessObj.SetDetailLike(Convert.ToInt32(mxKey.Value1), sSearch, bNeg);
        }

        /// <summary>
        /// The search is rewritten by GetExactDetailSearchValue before the key is checked, so that
        /// call runs even when the key is then rejected.
        /// </summary>
        protected override void DoExactInFilterUDF(string sFieldKey, string sSearch, bool bNeg)
        {
            sSearch = this.GetExactDetailSearchValue(sSearch);
            MxKey mxKey = new MxKey(sFieldKey);
            if (!mxKey.IsForObject(StringResources.Get(23490)) && !mxKey.IsForObject(StringResources.Get(25426)))
            {
                throw new MxKeyTypeException(sFieldKey);
            }
            this.maAccessObj.SetExactDetailIn(Convert.ToInt32(mxKey.Value1), sSearch, bNeg);
        }

        /// <summary>
        /// Decodes the UDF id, the data type (bits 8 to 12 of Value2) and the options (low byte).
        /// Parse failures are swallowed. If Value1 fails, udfId stays 0 and nothing is set. If only
        /// Value2 fails, the type keeps its default 3 and the range is handled as text.
        /// </summary>
        protected override void DoRangeFilterUDF(string sFieldKey, string sMin, string sMax, bool bNeg)
        {
            MxKey mxKey = new MxKey(sFieldKey);
            if (!mxKey.IsForObject(StringResources.Get(23490)) && !mxKey.IsForObject(StringResources.Get(25426)))
            {
                throw new MxKeyTypeException(sFieldKey);
            }
            int udfId = 0;
            int dataType = 3;
            int typeOptions = 0;
            bool isMonthDay = false;
            try
            {
                udfId = Convert.ToInt32(mxKey.Value1);
                int typeFlags = Convert.ToInt32(mxKey.Value2);
                dataType = (byte)(typeFlags >> 8) & 31;
                typeOptions = (byte)typeFlags;
                // Month-day mode needs option bits 1 and 2 on a date field. Value2 259 gives
                // options 3, so isMonthDay becomes true; options 1 alone leaves it false.
                if (dataType == 1 && (typeOptions & 1) > 0)
                {
                    isMonthDay |= ((typeOptions & 2) > 0);
                }
            }
            catch (Exception)
            {
            }
            if (udfId > 0)
            {
                string maxValue = sMax;
                string minValue = sMin;
                if (dataType == 1)
                {
                    // Month-day dates, or bounds that both start with resource 23365, switch to
                    // data type 4. Each bound is converted to search form, and characters 5 to 6
                    // and 8 to 9 are joined into a four-character value, so each converted string
                    // must be at least ten characters long. Other dates convert only the upper
                    // bound.
                    if (isMonthDay || (sMin.IndexOf(StringResources.Get(23365)) == 0 && sMax.IndexOf(StringResources.Get(23365)) == 0))
                    {
                        dataType = 4;
                        minValue = MxDateTime.ToSearchString(sMin);
                        maxValue = MxDateTime.ToSearchString(sMax);
                        minValue = minValue.Substring(5, 2) + minValue.Substring(8, 2);
                        maxValue = maxValue.Substring(5, 2) + maxValue.Substring(8, 2);
                    }
                    else
                    {
                        maxValue = MxDateTime.ToSearchString(sMax);
                    }
                }
                else
                {
                    // Numeric bounds are parsed with the invariant culture. A bound that fails to
                    // parse becomes -999,999,999 or 999,999,999, so an empty or malformed side
                    // leaves the range open on that side. This path returns after its own
                    // SetDetailRange call with double bounds.
                    if (2 == dataType)
                    {
                        double minNumber = -9.99999999E+08;
                        try
                        {
                            minNumber = double.Parse(sMin, CultureInfo.InvariantCulture);
                        }
                        catch (Exception)
                        {
                            minNumber = -9.99999999E+08;
                        }
                        double maxNumber = 9.99999999E+08;
                        try
                        {
                            maxNumber = double.Parse(sMax, CultureInfo.InvariantCulture);
                        }
                        catch (Exception)
                        {
                            maxNumber = 9.99999999E+08;
                        }
                        this.maAccessObj.SetDetailRange(udfId, dataType, minNumber, maxNumber, bNeg);
                        return;
                    }
                    // For text, resource 96705 is appended to the upper bound only.
                    if (3 == dataType)
                    {
                        maxValue = sMax + StringResources.Get(96705);
                    }
                    else
                    {
                        // Duration type: the UDF is looked up through UdfCalculation. When the
                        // first result is non-empty and does not start with resource 29698, it is
                        // parsed as an int. The range that GetDurationRange builds from the
                        // options is then applied to that number as data type 1. This path always
                        // returns, and any exception inside it ends the call with no filter.
                        if (6 == dataType)
                        {
                            try
                            {
                                List<int> udfIdList = new List<int>();
                                udfIdList.Add(udfId);
                                List<string> durationFields = new UdfCalculation().GetDurationFields(TableID.Campaign, this.loginString, this.maHost, udfIdList);
                                if (durationFields.Count > 0 && durationFields[0].Length > 0)
                                {
                                    this.GetDurationRange(typeOptions, sMin, sMax, ref minValue, ref maxValue);
                                    string durationField = durationFields[0];
                                    if (!durationField.StartsWith(StringResources.Get(29698)))
                                    {
                                        int nDefNum = int.Parse(durationField);
                                        this.maAccessObj.SetDetailRange(nDefNum, 1, minValue, maxValue, bNeg);
                                    }
                                }
                                return;
                            }
                            catch (Exception)
                            {
                                return;
                            }
                        }
                    }
                }
                // Reached by date types (1, or 4 after the month-day switch), text (3) and any
                // other data type, with the possibly rewritten bounds.
                this.maAccessObj.SetDetailRange(udfId, dataType, minValue, maxValue, bNeg);
            }
        }

        /// <summary>
        /// Only duration UDFs (data type 6) produce a filter. The type defaults to 0, so a key
        /// whose Value2 fails to parse sets nothing. The lookup and the GetAgeDurationRange step
        /// follow the same rules as in DoRangeFilterUDF, and every exception is swallowed.
        /// </summary>
        protected override void DoAgeRangeFilterUDF(string sFieldKey, string sSearch, string sDateMin, string sDateMax, bool bNeg)
        {
            MxKey mxKey = new MxKey(sFieldKey);
            if (!mxKey.IsForObject(StringResources.Get(23490)) && !mxKey.IsForObject(StringResources.Get(25426)))
            {
                throw new MxKeyTypeException(sFieldKey);
            }
            int udfId = 0;
            int dataType = 0;
            int typeOptions = 0;
            try
            {
                udfId = Convert.ToInt32(mxKey.Value1);
                int typeFlags = Convert.ToInt32(mxKey.Value2);
                dataType = (byte)(typeFlags >> 8) & 31;
                typeOptions = (byte)typeFlags;
            }
            catch (Exception)
            {
            }
            if (6 == dataType)
            {
                try
                {
                    List<int> udfIdList = new List<int>();
                    udfIdList.Add(udfId);
                    List<string> durationFields = new UdfCalculation().GetDurationFields(TableID.Campaign, this.loginString, this.maHost, udfIdList);
                    if (durationFields.Count > 0 && durationFields[0].Length > 0)
                    {
                        string minValue = "";
                        string maxValue = "";
                        this.GetAgeDurationRange(typeOptions, sSearch, sDateMin, sDateMax, ref minValue, ref maxValue);
                        string durationField = durationFields[0];
                        if (!durationField.StartsWith(StringResources.Get(29698)))
                        {
                            int nDefNum = int.Parse(durationField);
                            this.maAccessObj.SetDetailRange(nDefNum, 1, minValue, maxValue, bNeg);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// iType 1 starts the select filter with true; any other value passes false. DoEndFilter
        /// closes it with EndSelectFilter.
        /// </summary>
        protected override void DoStartFilter(int iType)
        {
            byte mode;
            if (1 == iType)
            {
                mode = 1;
            }
            else
            {
                mode = 0;
            }
            this.maAccessObj.BeginSelectFilter(mode != 0);
        }

        protected override void DoEndFilter()
        {
            this.maAccessObj.EndSelectFilter();
        }

        /// <summary>
        /// Parses the whole key string as an MxKey for the favorite-list object type and stores its
        /// Value in favoriteListId. The loop body returns on its first pass, so a non-empty string
        /// is parsed once. An empty string skips the loop and throws MxKeyTypeException, and a key
        /// of another type throws as well.
        /// </summary>
        protected override void DoFlistFilter(string sFavoriteListKeyValue)
        {
            for (int i = 0; i < sFavoriteListKeyValue.Length; i++)
            {
                MxKey mxKey = new MxKey(sFavoriteListKeyValue);
                if (!mxKey.IsForObject(StringResources.Get(96707)))
                {
                    throw new MxKeyTypeException(sFavoriteListKeyValue);
                }
                int listId = Convert.ToInt32(mxKey.Value);
                if (mxKey != null)
                {
                    ((IDisposable)mxKey).Dispose();
                }
                this.favoriteListId = listId;
                return;
            }
            throw new MxKeyTypeException(sFavoriteListKeyValue);
        }

        /// <summary>
        /// Returns false unless the search equals the no-value code, ignoring case. Bounds by data
        /// type: 0 is int 0 to 2147483646, one below int.MaxValue. 1 uses the MxDateTime limits and
        /// 2 the MxDouble limits. 3 runs from resource 96720 to ten 'z' characters, and any other
        /// type gets null bounds. With isNot the range is applied directly. Without it, the same
        /// range goes inside a sub-filter opened with true as the second argument, the slot that
        /// carries bNeg elsewhere.
        /// </summary>
        protected override bool SetUdfFieldNoValue(int udfTypeId, int udfDataType, string searchCondition, bool isNot)
        {
            int comparison = string.Compare(searchCondition, MxSearchString.m_NoValueAssignedCode, true);
            if (comparison != 0)
            {
                return false;
            }
            object minValue;
            object maxValue;
            switch (udfDataType)
            {
                case 0:
                    minValue = 0;
                    maxValue = 2147483646;
                    break;
                case 1:
                    minValue = MxDateTime.MinValue;
                    maxValue = MxDateTime.MaxValue;
                    break;
                case 2:
                    minValue = MxDouble.MinValue;
                    maxValue = MxDouble.MaxValue;
                    break;
                case 3:
                    minValue = StringResources.Get(96720);
                    maxValue = new string('z', 10);
                    break;
                default:
                    maxValue = null;
                    minValue = null;
                    break;
            }
            if (isNot)
            {
                this.maAccessObj.SetDetailRange(udfTypeId, udfDataType, minValue, maxValue, false);
            }
            else
            {
                this.maAccessObj.SubFilterStart(true, true);
                this.maAccessObj.SetDetailRange(udfTypeId, udfDataType, minValue, maxValue, false);
                this.maAccessObj.SubFilterEnd();
            }
            return true;
        }

        /// <summary>
        /// Returns false unless the search equals the no-value code; otherwise it sets a bound and
        /// returns true. Type 1 (date) and type 3 (text) set a max bound at the low sentinel in the
        /// plain case and a min bound for isNot. Type 3 passes true as the third argument only for
        /// isNot. Type 2 sets a full MxDouble range with its negate flag inverted from isNot. Any
        /// other type sets nothing but still returns true, so the caller stops.
        /// </summary>
        protected override bool SetBasicFieldNoValue(string fieldName, int fieldType, string searchCondition, bool isNot)
        {
            int comparison = string.Compare(searchCondition, MxSearchString.m_NoValueAssignedCode, true);
            if (comparison != 0)
            {
                return false;
            }
            if (1 == fieldType)
            {
                if (!isNot)
                {
                    this.maAccessObj.SetMaxValue(fieldName, MxDateTime.MinValue, false);
                }
                else
                {
                    this.maAccessObj.SetMinValue(fieldName, MxDateTime.MinValue, false);
                }
            }
            else
            {
                if (2 == fieldType)
                {
                    bool negate = !isNot;
                    double maxNumber = MxDouble.MaxValue;
                    double minNumber = MxDouble.MinValue;
                    this.maAccessObj.SetFilterRange(fieldName, minNumber.ToString(), maxNumber.ToString(), negate, false);
                }
                else
                {
                    if (3 == fieldType)
                    {
                        if (isNot)
                        {
                            this.maAccessObj.SetMinValue(fieldName, StringResources.Get(96720), true);
                        }
                        else
                        {
                            this.maAccessObj.SetMaxValue(fieldName, StringResources.Get(96720), false);
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Same no-value test. The plain case sets a max of 0 with true as the third argument;
        /// isNot sets a min of 0 with false.
        /// </summary>
        protected override bool SetBasicUdfFieldNoValue(string fieldName, string searchCondition, bool isNot)
        {
            int comparison = string.Compare(searchCondition, MxSearchString.m_NoValueAssignedCode, true);
            if (comparison != 0)
            {
                return false;
            }
            if (!isNot)
            {
                this.maAccessObj.SetMaxValue(fieldName, 0, true);
            }
            else
            {
                this.maAccessObj.SetMinValue(fieldName, 0, false);
            }
            return true;
        }

        /// <summary>
        /// Key 96787 is not in FieldMap, so it is accepted here, ignoring case, and returned in its
        /// resource spelling without consulting the base or touching fieldInfo. Every other field
        /// goes to the base check.
        /// </summary>
        protected override string VerifyField(string sField, int iOpCode, ref MxFieldInfo fieldInfo)
        {
            if (string.Compare(sField, StringResources.Get(96787), true) == 0)
            {
                return StringResources.Get(96787);
            }
            return base.VerifyField(sField, iOpCode, ref fieldInfo);
        }

        /// <summary>
        /// Only equal and not-equal are allowed, and the name is both the MxFieldInfo name and the
        /// map key.
        /// </summary>
        private void AddEqualityOnlyField(string fieldName)
        {
            MxFieldInfo mxFieldInfo = new MxFieldInfo(fieldName);
            mxFieldInfo.CanEQ = true;
            mxFieldInfo.CanNEQ = true;
            mxFieldInfo.CanLIKE = false;
            mxFieldInfo.CanNLIKE = false;
            mxFieldInfo.CanRANGE = false;
            mxFieldInfo.CanNRANGE = false;
            this.FieldMap.Add(fieldName, mxFieldInfo);
        }

        /// <summary>
        /// Passes the disposing flag unchanged to the base.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                base.Dispose(true);
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
