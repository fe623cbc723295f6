/*
 * Turns a parsed search string into filter settings on an IOppLink library-access object. The
 * constructors parse the string through InitString, with a host and login string or with an empty
 * string. If parsing throws, they dispose the half-built instance. Within this class maAccessObj
 * is assigned only by SetFilters, which then calls SetFiltersGeneric, so the Do*Filter overrides
 * need SetFilters to have run first. Most overrides accept a few field names, write the matching
 * property, like value or range on the access object, and throw MxVerifyFieldSearchStringException
 * for fields or negations they do not support.
 */
namespace Valraria.Data
{
    using BridaTix;
    using System;

    public class CompanyLibrarySearchString : MxSearchString
    {
        /// <summary>
        /// Receives every filter setting; it stays null until SetFilters stores the caller's
        /// object.
        /// </summary>
        protected IOppLink maAccessObj;

        // The fields CompanyLibAccess reads its lists by: the folder the items sit right under
        // (a folder key, empty for the root) and the kind of item (FOLDER; NEQ for the others).
        internal const string ParentFolderField = "PARENTFOLDER";
        internal const string ItemKindField = "ITEMKIND";
        internal const string FolderKind = "FOLDER";

        /// <summary>
        /// The host and login string are stored before InitString runs. If InitString throws,
        /// bConstructed stays false, so the finally block disposes the instance and the exception
        /// still propagates.
        /// </summary>
        public CompanyLibrarySearchString(IMaHost pMaHost, string sLoginString, string s)
        {
            bool bConstructed = false;
            try
            {
                this.maHost = pMaHost;
                this.loginString = sLoginString;
                this.InitString(s);
                bConstructed = true;
            }
            finally
            {
                if (!bConstructed)
                {
                    this.Dispose(true);
                }
            }
        }

        public CompanyLibrarySearchString()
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
                    this.Dispose(true);
                }
            }
        }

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

        protected override void DoEqualFilter(string sFriendlyField, string sField, string sSearch, bool bNeg)
        {
            // Only a plain parent-folder match is handled here. A negated one matches neither this
            // test nor the item-kind test, so it reaches the bNeg throw below.
            if (0 == string.Compare(sFriendlyField, ParentFolderField, true) && !bNeg)
            {
                // A non-empty folder key becomes its numeric id through CompanyLibInfoIdOf, while
                // an empty key sets 0.
                this.maAccessObj.Standing_Id = (0 < sSearch.Length) ? CompanyLibInfo.CompanyLibInfoIdOf(sSearch) : 0;
                return;
            }
            // Only the FOLDER value is handled here, negated or not. bNeg goes into
            // SubFilterStart, so "ITEMKIND NEQ FOLDER" inverts the icon test, and any other
            // ITEMKIND value falls through to the checks below.
            if (0 == string.Compare(sFriendlyField, ItemKindField, true) && 0 == string.Compare(sSearch, FolderKind, true))
            {
                // Folders carry the closed-folder icon (0); any other icon is a document, a note
                // or a link.
                this.maAccessObj.SubFilterStart(false, bNeg);
                this.maAccessObj.Icon_Type = 0;
                this.maAccessObj.SubFilterEnd();
                return;
            }
            // The remaining equality fields do not support negation.
            if (bNeg)
            {
                throw new MxVerifyFieldSearchStringException(ar.coe(29999) + sField);
            }
            // One more field name is accepted, and any other name is rejected.
            if (0 != sFriendlyField.ToUpper().CompareTo(ar.coe(52540)))
            {
                throw new MxVerifyFieldSearchStringException(ar.coe(29995) + sField);
            }
            // An empty search sets nothing, and a key for any other object type is ignored without
            // error, so neither case narrows the result.
            if (0 < sSearch.Length)
            {
                MxKey key = new MxKey(sSearch);
                if (key.IsForObject(ar.coe(23504)))
                {
                    this.maAccessObj.Creator_Id = key.Value;
                }
            }
        }

        /// <summary>One library item, folder or document, by its key.</summary>
        protected override void DoKeyFilter(string sKeyValue)
        {
            // The access object is passed by ref, so CopyKeyToLinks may replace the stored
            // reference as well as set its filters.
            CompanyLibInfo.CopyKeyToLinks(ref this.maAccessObj, sKeyValue);
        }

        protected override void DoLikeFilter(string sFriendlyField, string sField, string sSearch, bool bNeg)
        {
            // Negated like filters are rejected before the field name is looked at.
            if (bNeg)
            {
                throw new MxVerifyFieldSearchStringException(ar.coe(30010) + sField);
            }
            if (0 == sFriendlyField.ToUpper().CompareTo(ar.coe(82947)))
            {
                this.maAccessObj.SetLikeValue(ar.coe(82952), sSearch);
                return;
            }
            throw new MxVerifyFieldSearchStringException(ar.coe(30004) + sField);
        }

        /// <summary>
        /// Both accepted fields are date ranges; the upper bound goes through MxDateTime.ToSearchString while
        /// the lower bound is passed as given.
        /// </summary>
        protected override void DoRangeFilter(string sFriendlyField, string sField, string sMin, string sMax, bool bNeg)
        {
            // Negation is refused for both range fields, and an unknown field name throws with
            // sField appended to the message.
            if (bNeg)
            {
                throw new MxVerifyFieldSearchStringException(ar.coe(82960) + sField);
            }
            if (0 == sFriendlyField.ToUpper().CompareTo(ar.coe(51237)))
            {
                this.maAccessObj.SetRange(ar.coe(52869), sMin, MxDateTime.ToSearchString(sMax));
                return;
            }
            if (0 == sFriendlyField.ToUpper().CompareTo(ar.coe(82968)))
            {
                this.maAccessObj.SetRange(ar.coe(55253), sMin, MxDateTime.ToSearchString(sMax));
                return;
            }
            throw new MxVerifyFieldSearchStringException(ar.coe(52477) + sField);
        }

        /// <summary>
        /// The ref parameter is only read here, and the caller's object receives every setting made
        /// during SetFiltersGeneric.
        /// </summary>
        public void SetFilters(ref IOppLink pMaAccessObj)
        {
            this.maAccessObj = pMaAccessObj;
            this.SetFiltersGeneric();
        }

        /// <summary>
        /// Every field name passes unchanged and no field info is returned, so each Do*Filter
        /// override does its own field checking.
        /// </summary>
        protected override string VerifyField(string sField, int iOpCode, ref MxFieldInfo fldInfo)
        {
            fldInfo = null;
            return sField;
        }
    }
}
