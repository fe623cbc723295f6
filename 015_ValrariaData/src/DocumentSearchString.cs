/*
 * Turns a parsed search string into filter settings on an ILetters document-access object. The
 * constructors parse the string and dispose the instance if InitString throws, and SetFilters
 * stores the access object before running SetFiltersGeneric. DoStartFilter and DoEndFilter map
 * grouping onto SubFilterStart and SubFilterEnd, and several fields open their own sub-filter so a
 * negation covers just one condition. One like filter resolves a client key into that client's
 * contact numbers by querying an account object created from the host.
 */
namespace Valraria.Data
{
    using BridaTix;
    using System;

    public class DocumentSearchString : MxSearchString
    {
        /// <summary>
        /// The target of all filter settings; this class assigns it only in SetFilters.
        /// </summary>
        protected ILetters maAccessObj;

        /// <summary>
        /// If InitString throws, the finally block disposes the instance before the exception
        /// propagates.
        /// </summary>
        public DocumentSearchString(IMaHost pMaHost, string sLoginString, string s)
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

        public DocumentSearchString()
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

        /// <summary>
        /// Closes the sub-filter opened by DoStartFilter, so the two calls have to stay paired.
        /// </summary>
        protected override void DoEndFilter()
        {
            this.maAccessObj.SubFilterEnd();
        }

        protected override void DoEqualFilter(string sFriendlyField, string sField, string sSearch, bool bNeg)
        {
            // The search must be a key for one of eight object types; Value1 supplies the client
            // id and Value2 the contact number.
            if (0 == sFriendlyField.CompareTo(ar.coe(29962)))
            {
                if (bNeg)
                {
                    throw new MxVerifyFieldSearchStringException(ar.coe(29999) + sField);
                }
                string sClientId = "";
                int iContactNumber = -1;
                // Any exception is swallowed here. If Value2 is not numeric, sClientId may already
                // be set while iContactNumber stays -1, and the check below then throws
                // MxKeyTypeException.
                try
                {
                    MxKey key = new MxKey(sSearch);
                    if (key.IsForObject(ar.coe(19318)) || key.IsForObject(ar.coe(17532)) || key.IsForObject(ar.coe(17420)) || key.IsForObject(ar.coe(17412)) || key.IsForObject(ar.coe(19326)) || key.IsForObject(ar.coe(19219)) || key.IsForObject(ar.coe(19210)) || key.IsForObject(ar.coe(22913)))
                    {
                        sClientId = key.Value1;
                        iContactNumber = Convert.ToInt32(key.Value2);
                    }
                    key.Dispose();
                }
                catch (Exception)
                {
                }
                if ((0 < sClientId.Length) && (iContactNumber >= 0))
                {
                    // Client id and contact number sit in one sub-filter, so a document must match
                    // both.
                    this.maAccessObj.SubFilterStart(true, false);
                    this.maAccessObj.Client_Id = sClientId;
                    this.maAccessObj.Contact_Number = iContactNumber;
                    this.maAccessObj.SubFilterEnd();
                    return;
                }
                throw new MxKeyTypeException(sSearch);
            }
            if (0 == sFriendlyField.CompareTo(ar.coe(52525)))
            {
                // A plain match sets Category directly. A negated one is wrapped in its own
                // sub-filter carrying bNeg, so only this condition is inverted.
                if (!bNeg)
                {
                    this.maAccessObj.Category = sSearch;
                    return;
                }
                this.maAccessObj.SubFilterStart(true, bNeg);
                this.maAccessObj.Category = sSearch;
                this.maAccessObj.SubFilterEnd();
                return;
            }
            if (0 == sFriendlyField.CompareTo(ar.coe(52534)))
            {
                if (!bNeg)
                {
                    // An owner match also requires Private = 1, and both sit in one AND sub-filter.
                    this.maAccessObj.SubFilterStart(true, false);
                    this.maAccessObj.Owner_Id = User.GetUserIdFromKey(sSearch);
                    this.maAccessObj.Private = 1;
                    this.maAccessObj.SubFilterEnd();
                    return;
                }
                // Negated owner filters are rejected.
                throw new MxVerifyFieldSearchStringException(ar.coe(29999) + sField);
            }
            if (0 == sFriendlyField.CompareTo(ar.coe(52517)))
            {
                // int.Parse throws FormatException on non-numeric text such as "12a", and the same
                // holds for the record id below.
                this.maAccessObj.SubFilterStart(false, bNeg);
                this.maAccessObj.Table_Id = int.Parse(sSearch);
                this.maAccessObj.SubFilterEnd();
                return;
            }
            if (0 == sFriendlyField.CompareTo(ar.coe(82981)))
            {
                this.maAccessObj.SubFilterStart(false, bNeg);
                this.maAccessObj.Rec_Id = int.Parse(sSearch);
                this.maAccessObj.SubFilterEnd();
                return;
            }
            if (0 == sFriendlyField.CompareTo(ar.coe(52420)))
            {
                if (!bNeg)
                {
                    // Convert.ToInt32 throws FormatException on non-numeric text.
                    this.maAccessObj.Entity_Type = Convert.ToInt32(sSearch);
                    return;
                }
                this.maAccessObj.SubFilterStart(true, bNeg);
                this.maAccessObj.Entity_Type = Convert.ToInt32(sSearch);
                this.maAccessObj.SubFilterEnd();
                return;
            }
            // An unknown field gets a different message depending on whether it was negated.
            if (!bNeg)
            {
                throw new MxVerifyFieldSearchStringException(ar.coe(29995) + sField);
            }
            throw new MxVerifyFieldSearchStringException(ar.coe(29999) + sField);
        }

        protected override void DoKeyFilter(string sKeyValue)
        {
            // Key parsing is delegated to Document.SetKeyFilter, which receives the access object
            // by ref and may replace it.
            Document.SetKeyFilter(ref this.maAccessObj, sKeyValue);
        }

        protected override void DoLikeFilter(string sFriendlyField, string sField, string sSearch, bool bNeg)
        {
            if (bNeg)
            {
                throw new MxVerifyFieldSearchStringException(ar.coe(30010) + sField);
            }
            // Unlike the equality form, any key type is accepted and only Value1 is used. A parse
            // failure leaves sClientId empty, which ends in MxKeyTypeException.
            if (0 == sFriendlyField.CompareTo(ar.coe(29962)))
            {
                string sClientId = "";
                try
                {
                    MxKey key = new MxKey(sSearch);
                    sClientId = key.Value1;
                    key.Dispose();
                }
                catch (Exception)
                {
                }
                if (0 < sClientId.Length)
                {
                    // Selects the client's account rows that match four like patterns on one
                    // column and collects each row's Contact_Number.
                    IAccount account = this.maHost.CreateObject(ar.coe(52448), this.loginString) as IAccount;
                    account.Clear();
                    account.Client_Id = sClientId;
                    account.BeginSelectFilter(false);
                    account.SetFilterLike(ar.coe(52456), ar.coe(17502), false, false);
                    account.SetFilterLike(ar.coe(52456), ar.coe(17504), false, false);
                    account.SetFilterLike(ar.coe(52456), ar.coe(32361), false, false);
                    account.SetFilterLike(ar.coe(52456), ar.coe(32364), false, false);
                    account.EndSelectFilter();
                    string sNumberList = "";
                    if (account.Select(0))
                    {
                        do
                        {
                            // Each number is prefixed with a separator string, so with separator
                            // s, contacts 3 and 7 build "s3s7".
                            sNumberList = sNumberList + ar.coe(23065) + Convert.ToString(account.Contact_Number);
                        }
                        while (account.GetNext());
                        // EndSelect is called only when Select returned rows.
                        account.EndSelect();
                    }
                    MxSearchString.ReleaseComObject(account);
                    // Strips the characters of another string from both ends of the collected
                    // list.
                    string sContactNumbers = sNumberList.Trim(ar.coe(31546).ToCharArray());
                    this.maAccessObj.Client_Id = sClientId;
                    // Found contacts become an enumerated filter. With no matches, Contact_Number
                    // is set to a fixed constant instead, leaving only the client id filter and
                    // that value.
                    if (0 < sContactNumbers.Length)
                    {
                        this.maAccessObj.SetEnumValue(ar.coe(15326), sContactNumbers);
                        return;
                    }
                    this.maAccessObj.Contact_Number = 0xff45;
                    return;
                }
                throw new MxKeyTypeException(sSearch);
            }
            // These two field names share the same like column.
            if ((0 == sFriendlyField.CompareTo(ar.coe(82988))) || (0 == sFriendlyField.CompareTo(ar.coe(82947))))
            {
                this.maAccessObj.SetLikeValue(ar.coe(27932), sSearch);
                return;
            }
            if (0 == sFriendlyField.CompareTo(ar.coe(52517)))
            {
                this.maAccessObj.SetLikeValue(ar.coe(83000), sSearch);
                return;
            }
            throw new MxVerifyFieldSearchStringException(ar.coe(30004) + sField);
        }

        protected override void DoRangeFilter(string sFriendlyField, string sField, string sMin, string sMax, bool bNeg)
        {
            // Only one range field exists, and its error message appends sFriendlyField rather
            // than sField. Unlike like filters, negation is accepted and is applied through the
            // sub-filter.
            if (0 != sFriendlyField.CompareTo(ar.coe(52468)))
            {
                throw new MxVerifyFieldSearchStringException(ar.coe(52477) + sFriendlyField);
            }
            this.maAccessObj.SubFilterStart(false, bNeg);
            // The upper bound is converted by MxDateTime.ToSearchString, while the lower bound is
            // passed as given.
            this.maAccessObj.SetRange(ar.coe(7262), sMin, MxDateTime.ToSearchString(sMax));
            this.maAccessObj.SubFilterEnd();
        }

        protected override void DoStartFilter(int iType)
        {
            // An iType of 1 passes true and any other value passes false. A group opened here is
            // never negated.
            this.maAccessObj.SubFilterStart(1 == iType, false);
        }

        /// <summary>
        /// Stores the caller's object first, because every Do*Filter override writes through
        /// maAccessObj during SetFiltersGeneric.
        /// </summary>
        public void SetFilters(ref ILetters pMaAccessObj)
        {
            this.maAccessObj = pMaAccessObj;
            this.SetFiltersGeneric();
        }

        /// <summary>
        /// Every field name passes unchanged with no field info, leaving all validation to the
        /// Do*Filter overrides.
        /// </summary>
        protected override string VerifyField(string sField, int iOpCode, ref MxFieldInfo fldInfo)
        {
            fldInfo = null;
            return sField;
        }
    }
}
