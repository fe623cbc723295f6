/*
 * Turns a parsed search string into filter calls on a configuration-setting query object. The
 * constructors give the base class the host and login string and parse the text with InitString.
 * SetFilters then stores the IConfig that will receive the filters and runs the base's generic
 * filter pass, in which the Do* overrides open and close sub-filters and set equality or LIKE
 * values on that object. Six friendly field names are accepted, with value and module code sharing
 * one target; any other name makes the pass throw.
 */
using System;

using BridaTix;


#pragma warning disable CA2001

namespace Valraria.Data
{
    public class ConfigSettingSearchString : MxSearchString
    {
        /// <summary>
        /// Every Do* override writes into this object, so SetFilters must run before any filter
        /// pass. Dispose never releases it, so it stays owned by whoever passed it in.
        /// </summary>
        protected IConfig maAccessObj;


        /// <summary>
        /// If InitString throws, bConstructed stays false and the finally block disposes the base before
        /// the exception leaves the constructor. A half-built instance then holds nothing open.
        /// </summary>
        public ConfigSettingSearchString(BridaTix.IMaHost pMaHost, String sLoginString, String s)
        {
            bool bConstructed = false;
            try
            {
                this.maHost = pMaHost;
                loginString = sLoginString;
                InitString(s);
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
        /// Leaves maHost and loginString unset and parses an empty text, under the same guard as
        /// the constructor above.
        /// </summary>
        public ConfigSettingSearchString()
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
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// The reference is only read and copied into the field, so it must be stored before
        /// SetFiltersGeneric for the hooks to find it. If DoKeyFilter later replaces the field, the
        /// caller's variable still holds the old reference.
        /// </summary>
        public void SetFilters(ref IConfig pMaAccessObj)
        {
            this.maAccessObj = pMaAccessObj;
            SetFiltersGeneric();
        }


        protected override void DoKeyFilter(String sKeyValue)
        {
            // Passing the field by ref lets ConstructTypedObjectKey replace the object this
            // instance filters on.
            ConfigSetting.ConstructTypedObjectKey(ref this.maAccessObj, sKeyValue);
        }


        /// <summary>
        /// Every name is accepted unchanged and no field info is returned. Unknown names are
        /// therefore caught later, by the final throw in DoEqualFilter or DoLikeFilter.
        /// </summary>
        protected override String VerifyField(String sField, int iOpCode, ref MxFieldInfo fldInfo)
        {
            fldInfo = null;
            return sField;
        }


        protected override void DoStartFilter(int iType)
        {
            // Only type 1 opens an AND group. For example, iType 1 calls SubFilterStart(true,
            // false) and iType 2 calls SubFilterStart(false, false); a group opened here is never
            // negated.
            Boolean bAndFilter = 1 == iType;


            maAccessObj.SubFilterStart(bAndFilter, false);
        }


        protected override void DoEndFilter()
        {
            // Must pair with an earlier DoStartFilter on the same object.
            maAccessObj.SubFilterEnd();
        }


        protected override void DoEqualFilter(String sFriendlyField, String sField, String sSearch, Boolean bNeg)
        {
            // CompareTo is culture-sensitive and case-sensitive. Each match wraps one assignment
            // in its own non-AND group negated by bNeg, so NOT key = X becomes a negated group
            // that holds only the key.
            if (0 == sFriendlyField.CompareTo(SprequeryDef.CstrFRIENDLY_FIELD__CONFIG_SETTING_TASKCODE))
            {
                Boolean bAndFilter = false;


                this.maAccessObj.SubFilterStart(bAndFilter, bNeg);
                this.maAccessObj.TaskCode = sSearch;
                this.maAccessObj.SubFilterEnd();
            }
            else
                if (0 == sFriendlyField.CompareTo(SprequeryDef.CstrFRIENDLY_FIELD__CONFIG_SETTING_KEY))
                {
                    Boolean bAndFilter = false;


                    this.maAccessObj.SubFilterStart(bAndFilter, bNeg);
                    this.maAccessObj.KeyCode = sSearch;
                    this.maAccessObj.SubFilterEnd();
                }
            else
                if (0 == sFriendlyField.CompareTo(SprequeryDef.CstrFRIENDLY_FIELD__CONFIG_SETTING_SUBKEY))
                {
                    Boolean bAndFilter = false;


                    this.maAccessObj.SubFilterStart(bAndFilter, bNeg);
                    this.maAccessObj.SubKeyCode = sSearch;
                    this.maAccessObj.SubFilterEnd();
                }
            else
                if (0 == sFriendlyField.CompareTo(SprequeryDef.CstrFRIENDLY_FIELD__CONFIG_SETTING_APPCODE))
                {
                    Boolean bAndFilter = false;


                    this.maAccessObj.SubFilterStart(bAndFilter, bNeg);
                    this.maAccessObj.AppCode = sSearch;
                    this.maAccessObj.SubFilterEnd();
                }
            else
                        if ((0 == sFriendlyField.CompareTo(SprequeryDef.CstrFRIENDLY_FIELD__CONFIG_SETTING_VALUE) || 0 == sFriendlyField.CompareTo(SprequeryDef.CstrFRIENDLY_FIELD__CONFIG_SETTING_MODULECODE)))
                {
                    Boolean bAndFilter = false;


                    this.maAccessObj.SubFilterStart(bAndFilter, bNeg);
                    // Value and module code both set CharValue.
                    this.maAccessObj.CharValue = sSearch;

                    this.maAccessObj.SubFilterEnd();
                }
            else
            {
                // The message carries sField rather than the friendly name that was matched.
                throw new MxVerifyFieldSearchStringException(SprequeryDef.CSTR_ERR_SEARCHSTRING_UNSUPPORTED_FIELD + sField);
            }
        }


        protected override void DoLikeFilter(String sFriendlyField, String sField, String sSearch, Boolean bNeg)
        {
            // Negation is rejected before the field is checked, so a negated LIKE on an unknown
            // field reports the operator error.
            if (bNeg)
            {
                throw new MxVerifyFieldSearchStringException(SprequeryDef.CSTR_ERR_SEARCHSTRING_VERIFY_FAIL_OP + sField);
            }


            if (0 == sFriendlyField.CompareTo(SprequeryDef.CstrFRIENDLY_FIELD__CONFIG_SETTING_TASKCODE))
            {
                // LIKE terms get no sub-filter; SetLikeValue receives a column-name constant and
                // the search text as given.
                this.maAccessObj.SetLikeValue(SprequeryDef.COL_NAME__CONFIG_SETTING_TASKCODE, sSearch);
            }
            else
                if (0 == sFriendlyField.CompareTo(SprequeryDef.CstrFRIENDLY_FIELD__CONFIG_SETTING_KEY))
                {
                    this.maAccessObj.SetLikeValue(SprequeryDef.COL_NAME__CONFIG_SETTING_KEY, sSearch);
                }
            else
                if (0 == sFriendlyField.CompareTo(SprequeryDef.CstrFRIENDLY_FIELD__CONFIG_SETTING_SUBKEY))
                {
                    this.maAccessObj.SetLikeValue(SprequeryDef.COL_NAME__CONFIG_SETTING_SUBKEY, sSearch);
                }
            else
                    if (0 == sFriendlyField.CompareTo(SprequeryDef.CstrFRIENDLY_FIELD__CONFIG_SETTING_APPCODE))
                {
                    this.maAccessObj.SetLikeValue(SprequeryDef.COL_NAME__CONFIG_SETTING_APPCODE, sSearch);
                }
            else
                            if (0 == sFriendlyField.CompareTo(SprequeryDef.CstrFRIENDLY_FIELD__CONFIG_SETTING_VALUE) || 0 == sFriendlyField.CompareTo(SprequeryDef.CstrFRIENDLY_FIELD__CONFIG_SETTING_MODULECODE))
                {
                    this.maAccessObj.SetLikeValue(SprequeryDef.COL_NAME__CONFIG_SETTING_VALUE, sSearch);
                }
            else
            {
                // This uses the verify-fail field message, a different constant from the one
                // DoEqualFilter throws.
                throw new MxVerifyFieldSearchStringException(SprequeryDef.CSTR_ERR_SEARCHSTRING_VERIFY_FAIL_FIELD + sField);
            }


        }

        #region IDispose

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // Both branches pass the disposing flag through to the base unchanged; nothing of this
            // class's own is released.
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
