/*
 * Translates a parsed search string into filter settings on an ISearchCatalog access object. A
 * caller builds the object with a host, login and search text, then calls SetFilters with the
 * access object. SetFilters stores that object and then runs SetFiltersGeneric; the Do* overrides
 * write to the stored object, so it must be set before they run. Equality is supported only on the
 * catalog id, description and tag fields, and negated equality is rejected.
 */
using System;
using System.Runtime.ExceptionServices;
using BridaTix;

namespace Valraria.Data
{
    public class SearchCatalogSearchString : MxSearchString
    {
        protected ISearchCatalog maAccessObj;

        /// <summary>
        /// If InitString throws, bConstructed stays false, so the finally block runs
        /// base.Dispose(true) before the exception leaves the constructor.
        /// </summary>
        public SearchCatalogSearchString(IMaHost pMaHost, string sLoginString, string s)
        {
            bool bConstructed = false;
            try
            {
                maHost = pMaHost;
                loginString = sLoginString;
                InitString(s);
                bConstructed = true;
            }
            finally
            {
                if (!bConstructed)
                    base.Dispose(true);
            }
        }

        public SearchCatalogSearchString()
        {
            bool bConstructed = false;
            try
            {
                InitString("");
                bConstructed = true;
            }
            finally
            {
                if (!bConstructed)
                    base.Dispose(true);
            }
        }

        public void SetFilters(ref ISearchCatalog pMaAccessObj)
        {
            maAccessObj = pMaAccessObj;
            SetFiltersGeneric();
        }

        protected override void DoKeyFilter(string sKeyValue)
        {
            SearchCatalog.ApplyKeyToRecord(ref maAccessObj, sKeyValue);
        }

        protected override void DoStartFilter(int iType)
        {
            // Type 1 opens the sub-filter with the first flag true and every other type passes
            // false; the second flag is always false.
            maAccessObj.SubFilterStart(1 == iType, false);
        }

        protected override void DoEndFilter()
        {
            maAccessObj.SubFilterEnd();
        }

        protected override string VerifyField(string sField, int iOpCode, ref MxFieldInfo fldInfo)
        {
            fldInfo = null;
            return sField;
        }

        protected override void DoEqualFilter(string sFriendlyField, string sField, string sSearch, bool bNeg)
        {
            if (bNeg)
                throw new MxVerifyFieldSearchStringException("NOT not implemented for Catalog equal filter " + sField);
            // Friendly names must match exactly. A non-numeric id makes Convert.ToInt32 throw, and
            // an unknown name throws with the raw field in the message.
            if (0 == sFriendlyField.CompareTo("$CTLG.CTLGID"))
                maAccessObj.Catalog_Id = Convert.ToInt32(sSearch);
            else if (0 == sFriendlyField.CompareTo("$CTLG.DESC"))
                maAccessObj.Description = sSearch;
            else if (0 == sFriendlyField.CompareTo("$CTLG.TAG"))
                maAccessObj.Tag = sSearch;
            else
                throw new MxVerifyFieldSearchStringException("Unknown field in CTLG table. " + sField);
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                base.Dispose(true);
            else
                base.Dispose(false);
        }
    }
}
