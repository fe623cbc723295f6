/*
 * Turns a search string into filter calls on an ILead COM object. The constructor stores the host
 * and login, then parses the text through InitString. SetFilters has to be given the target
 * object, which it stores before SetFiltersGeneric runs. SetupFieldInfo registers the COMP and
 * NAME entries in FieldMap with the operators each allows. Key filters go through
 * Lead.SaveToRecordFromKey and grouping goes through SubFilterStart and SubFilterEnd, while the
 * equal, range and like overrides make no calls.
 */
using System;
using System.Web;
using BridaTix;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace Valraria.Data
{
    /// <summary>
    /// Summary description for LeadSearchString.
    /// </summary>
    public class LeadSearchString : Valraria.Data.MxSearchString
    {
        protected ILead maAccessObj;
        public LeadSearchString(
            IMaHost         pMaHost,
            String          sLoginString,
            String          s
            ) {
            try
            {
                maHost = pMaHost;
                loginString = sLoginString;
                InitString(s);
            }
            catch
            {
                // If parsing fails, the object is disposed before the exception is rethrown.
                Dispose();

                throw;
            }
        }
        /// <summary>
        /// Parses an empty string and leaves the host and login unset.
        /// </summary>
        public LeadSearchString()//required for the InitString
        {
            try
            {
                InitString("");
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// maAccessObj must be stored before SetFiltersGeneric runs, because every Do* override in
        /// this class that makes a call makes it on that field.
        /// </summary>
        public void SetFilters(
                          ref ILead       pMaAccessObj)
        {
            maAccessObj = pMaAccessObj;
            SetFiltersGeneric();
        }

        #region Custom Methods
        /// <summary>
        /// Both entries allow equal, not-equal, like, not-like, range and not-range, but neither
        /// date nor user search constants.
        /// </summary>
        protected override void SetupFieldInfo()
        {
            MxFieldInfo pFieldInfo;

            // The info named LEADID is stored under the map key COMP, and the info named COMP is
            // stored under NAME.
            MxFieldInfo pLeadIdField  = new MxFieldInfo("LEADID");

            pLeadIdField.CanEQ = true;
            pLeadIdField.CanNEQ = true;
            pLeadIdField.CanLIKE = true;
            pLeadIdField.CanNLIKE = true;
            pLeadIdField.CanRANGE = true;
            pLeadIdField.CanNRANGE = true;
            pLeadIdField.SupportDateSearchConstant = false;
            pLeadIdField.SupportUserSearchConstant = false;

            //Add info to the field map
            this.FieldMap.Add("COMP", pLeadIdField);

            pFieldInfo		    =   new MxFieldInfo("COMP");

            pFieldInfo.CanEQ                        = true;
            pFieldInfo.CanNEQ                       = true;
            pFieldInfo.CanLIKE                      = true;
            pFieldInfo.CanNLIKE                     = true;
            pFieldInfo.CanRANGE                     = true;
            pFieldInfo.CanNRANGE                    = true;
            pFieldInfo.SupportDateSearchConstant    = false;
            pFieldInfo.SupportUserSearchConstant    = false;


            this.FieldMap.Add("NAME", pFieldInfo);
        }

        protected override void DoKeyFilter(String sKeyValue)
        {
            // Writes the parts of the key straight into the COM object's record through
            // Lead.SaveToRecordFromKey.
            Valraria.Data.Lead.SaveToRecordFromKey(ref maAccessObj, sKeyValue);
        }
        protected override void DoEqualFilter(String sFriendlyField, String sField, String sSearch, bool bNeg)
        {
        }
        protected override void DoStartFilter(int iType)
        {
            // An iType of 1 passes true as the first argument and any other value passes false;
            // the second argument is always false.
            maAccessObj.SubFilterStart(1 == iType, false);
        }
        protected override void DoEndFilter()
        {
            maAccessObj.SubFilterEnd();
        }
        protected override void DoRangeFilter(String sFriendlyField, String sField, String sMin, String sMax, bool bNeg)
        {
        }
        protected override void DoLikeFilter(String sFriendlyField, String sField, String sSearch, bool bNeg)
        {
        }

        #endregion

        #region IDisposable Members
        /// <summary>
        /// Nothing is released at this level. base.Dispose(true) runs in finally on the disposing
        /// path, and the finalizer path passes false.
        /// </summary>
        [HandleProcessCorruptedStateExceptions()]
        protected override void Dispose(
            [MarshalAs(UnmanagedType.I1)]
            bool pDisposing
            ) {
            if (pDisposing)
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
