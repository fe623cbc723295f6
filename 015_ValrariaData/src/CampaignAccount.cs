/*
 * Keeps one campaign account as a set of typed Mx fields and copies it to and from an
 * ICampaignAccounts COM record. Reset builds the ten fields on its first call and adds each one to
 * FieldList. On later calls it blanks the existing fields instead. Every path that changes
 * campaign id, client id or contact number ends by rebuilding m_key from those three values.
 * ComeFromCampaignAccountsObject loads a record into the fields, PopulateCampaignAccountsObject
 * writes selected fields back, and ResetKey and GenerateValrariaKeyStatic split a key string back
 * into its parts. CampaignAccountList is a typed CollectionBase that finds entries by position or
 * by key string.
 */
using System;
using System.Collections;

using BridaTix;

namespace Valraria.Data
{
	/// <summary>
	/// Summary description for CampaignAccount.
	/// </summary>
    public class CampaignAccount : MxAbObject
    {
        #region Constructor
        /// <summary>
        /// Reset has to run here because every field member stays null until Reset creates it, and
        /// the key members are used by GenerateUniqueKey at its end.
        /// </summary>
        public CampaignAccount()
            : base()
        {
            try
            {
                Reset();
            }
            catch
            {
                // If Reset throws, the partly built object is disposed before the same exception
                // is rethrown, so the caller never gets the instance.
                Dispose();
                throw;
            }
        }
        #endregion

        #region Data Accesss
        /// <summary>
        /// Can be called again to clear the record. The null test on each member means a field is
        /// created and added to FieldList only on the first call, so repeated calls never add
        /// duplicates. Later calls set the value of the existing object back to an empty string, 0
        /// or an empty date. The key is regenerated at the end, so it matches the cleared values.
        /// </summary>
        public void Reset()
        {
            MxString pString;
            MxInteger pInt;
            MxDateTime pDateTime;

            if (null == _sCampId)
            {
                pString = new MxString(
                                    "Id"
                                , populateFieldLabels ? MxAccess.DEFAULT_LABEL : ""
                                , 0
                                , 24
                                , false
                                );
                // The member is assigned before it is added, so the null test above is false on
                // the next Reset and this branch is skipped.
                _sCampId = pString;
                this.FieldList.Add(pString);
            }
            else
            {
                // Only the value is cleared. The same MxString object stays in FieldList, so no
                // second entry is created.
                _sCampId.Value = "";
            }

            if (null == _sClientID)
            {
                pString = new MxString(
                                    "CampId"
                                , populateFieldLabels ? MxAccess.DEFAULT_LABEL : ""
                                , 0
                                , 24
                                , false
                                );
                _sClientID = pString;
                this.FieldList.Add(pString);
            }
            else
            {
                _sClientID.Value = "";
            }

            //	Contact No
            if (null == _iContactNo)
            {
                // Built with the bounds 0 and 59999. The contact number is the third part of the
                // unique key, and ResetKey and GenerateValrariaKeyStatic parse it back with
                // Convert.ToInt32.
                pInt = new MxInteger(
                                  "ContactNo"
                                , populateFieldLabels ? MxAccess.DEFAULT_LABEL : ""
                                , 0
                                , 59999
                                , false
                                );
                _iContactNo = pInt;
                this.FieldList.Add(pInt);
            }
            else
            {
                _iContactNo.Value = 0;
            }

            //	START DATE
            if (null == StartDate)
            {

                pDateTime = new MxDateTime(
                                       "START DATE"
                                     , populateFieldLabels ? MxAccess.DEFAULT_LABEL : ""
                                     , false
                                     , false
                                     );
                StartDate = pDateTime;
                this.FieldList.Add(pDateTime);
            }
            else
            {
                // Dates are cleared through ValueNoCheck with an empty string. This is the same
                // setter ComeFromCampaignAccountsObject uses when it loads them from a record.
                StartDate.ValueNoCheck = "";
            }

            //	NEXT DATE
            if (null == NextDate)
            {

                pDateTime = new MxDateTime(
                                       "NEXT DATE"
                                     , populateFieldLabels ? MxAccess.DEFAULT_LABEL : ""
                                     , false
                                     , false
                                     );
                NextDate = pDateTime;
                this.FieldList.Add(pDateTime);
            }
            else
            {
                NextDate.ValueNoCheck = "";
            }

            //	STATUS
            if (null == Status)
            {
                // Status uses the literal label "STATUS" rather than the default label; values run
                // 0 to 199, matching the status codes handled by StatusCodeToString.
                pInt = new MxInteger(
                                  "STATUS"
                                , populateFieldLabels ? "STATUS" : ""
                                , 0
                                , 199
                                , false
                                );
                Status = pInt;
                this.FieldList.Add(pInt);
            }
            else
            {
                // Clearing puts 0 in Status. StatusCodeToString has no case for 0, so a freshly
                // reset account maps to an empty status text.
                Status.Value = 0;
            }

            //	ACT COUNT
            if (null == ActCount)
            {
                // The field name is AccActCount, not ActCount, and it has the same 0 to 100 bounds
                // as ActFlag below.
                pInt = new MxInteger(
                                  "AccActCount"
                                , populateFieldLabels ? MxAccess.DEFAULT_LABEL : ""
                                , 0
                                , 100
                                , false
                                );
                ActCount = pInt;
                this.FieldList.Add(pInt);
            }
            else
            {
                ActCount.Value = 0;
            }

            //	ACT FLAGC
            if (null == ActFlag)
            {
                pInt = new MxInteger(
                                  "ActFlag"
                                , populateFieldLabels ? MxAccess.DEFAULT_LABEL : ""
                                , 0
                                , 100
                                , false
                                );
                ActFlag = pInt;
                this.FieldList.Add(pInt);
            }
            else
            {
                ActFlag.Value = 0;
            }

            //	ClientName
            if (null == ClientName)
            {
                // Name and Email are loaded by ComeFromCampaignAccountsObject but have no matching
                // step in PopulateCampaignAccountsObject.
                pString = new MxString(
                                  "Name"
                                , populateFieldLabels ? MxAccess.DEFAULT_LABEL : ""
                                , 0
                                , 168
                                , false
                                );
                ClientName = pString;
                this.FieldList.Add(pString);
            }
            else
            {
                ClientName.Value = "";
            }

            //	Client Email address
            if (null == ClientEmail)
            {
                pString = new MxString(
                                  "Email"
                                , populateFieldLabels ? MxAccess.DEFAULT_LABEL : ""
                                , 0
                                , 120
                                , false
                                );
                ClientEmail = pString;
                this.FieldList.Add(pString);
            }
            else
            {
                ClientEmail.Value = "";
            }

            //	Finish
            GenerateUniqueKey();
        }
        #endregion

        #region Translations

        /// <summary>
        /// Copies every field from record a, including name and email, into this object. It then
        /// attaches the campaign-account status option list to Status as exclusive and rebuilds the
        /// key from the identifiers it just loaded. The return value is true on the only path that
        /// completes; a failing setter raises an exception instead.
        /// </summary>
        internal Boolean ComeFromCampaignAccountsObject(
            ICampaignAccounts a
        )
        {
            _sCampId.Value = a.CampID;
            _sClientID.Value = a.ClientID;
            _iContactNo.Value = a.ContactNo;
            StartDate.ValueNoCheck = a.StartDate;
            NextDate.ValueNoCheck = a.NextDate;
            Status.Value = a.AccStatus;
            ActCount.Value = a.ActCount;
            ActFlag.Value = a.ActFlag;
            ClientName.Value = a.AccFullName;
            ClientEmail.Value = a.AccEMail;
            // The option list is set on each load rather than in Reset, so Status carries no
            // option list from this class until a record has been loaded.
            Status.m_iOptionListId = Convert.ToInt32(OptionListID.OPTIONLIST_CMPA_STATUS);
            Status.InternalOptionListExclusive = true;

            GenerateUniqueKey();
            return true;
        }

        /// <summary>
        /// Writes fields back to record a one at a time, in a fixed order: key parts, dates,
        /// status, count and flag. Each field is copied only when ReplaceOrNotify returns true.
        /// pbAllDefault is threaded through every call by reference, so the caller sees whether any
        /// field was marked for writing. The method is virtual so a subclass can change the
        /// mapping, and it returns true whenever it finishes.
        /// </summary>
        internal virtual Boolean PopulateCampaignAccountsObject(
                ICampaignAccounts   a,
                Boolean         bReplaceLogic,
            ref Boolean         pbAllDefault
        ) {
            if (true == ReplaceOrNotify(_sCampId.Value, a.CampID, bReplaceLogic, ref pbAllDefault))
            {
                a.CampID = _sCampId.Value;
            }

            if (true == ReplaceOrNotify(_sClientID.Value, a.ClientID, bReplaceLogic, ref pbAllDefault))
            {
                a.ClientID = _sClientID.Value;
            }

            if (true == ReplaceOrNotify(_iContactNo.Value, a.ContactNo, bReplaceLogic, ref pbAllDefault))
            {
                a.ContactNo = _iContactNo.Value;
            }

            // The dates are read back through Value here, although they were loaded through
            // ValueNoCheck.
            if (true == ReplaceOrNotify(StartDate.Value, a.StartDate, bReplaceLogic, ref pbAllDefault))
            {
                a.StartDate = StartDate.Value;
            }

            if (true == ReplaceOrNotify(NextDate.Value, a.NextDate, bReplaceLogic, ref pbAllDefault))
            {
                a.NextDate = NextDate.Value;
            }

            if (true == ReplaceOrNotify(Status.Value, a.AccStatus, bReplaceLogic, ref pbAllDefault))
            {
                a.AccStatus = Status.Value;
            }

            if (true == ReplaceOrNotify(ActCount.Value, a.ActCount, bReplaceLogic, ref pbAllDefault))
            {
                a.ActCount = ActCount.Value;
            }

            if (true == ReplaceOrNotify(ActFlag.Value, a.ActFlag, bReplaceLogic, ref pbAllDefault))
            {
                a.ActFlag = ActFlag.Value;
            }

            return true;
        }
        #endregion

        #region Misc Methods

        /// <summary>
        /// Key layout is campaign id, separator, client id, separator, contact number. For example
        /// "C1", "K7" and 42 give C1, sep, K7, sep, 42 under object name "CMPA".
        /// </summary>
        /// <summary>
        /// Whether a field goes to the COM record: every field on an insert (bReplaceLogic), otherwise only one
        /// that differs from the record's value. pbAllDefault is set once a field is to be written.
        /// </summary>
        private Boolean ReplaceOrNotify(String sValue, String sRecordValue, Boolean bReplaceLogic, ref Boolean pbAllDefault)
        {
            // bReplaceLogic forces a write whatever FieldPublicEqual reports. FieldPublicEqual
            // also receives pbAllDefault by reference before the OR below is applied. Example: if
            // FieldPublicEqual gives false and bReplaceLogic is false, bWrite is false and
            // pbAllDefault is left as FieldPublicEqual left it. If either one is true, both bWrite
            // and pbAllDefault end up true.
            Boolean bWrite = FieldPublicEqual(sValue, sRecordValue, ref pbAllDefault) || bReplaceLogic;
            pbAllDefault |= bWrite;
            return bWrite;
        }

        /// <summary>
        /// Same rule for the integer fields: contact number, status, count and flag.
        /// </summary>
        private Boolean ReplaceOrNotify(int iValue, int iRecordValue, Boolean bReplaceLogic, ref Boolean pbAllDefault)
        {
            Boolean bWrite = FieldPublicEqual(iValue, iRecordValue, ref pbAllDefault) || bReplaceLogic;
            pbAllDefault |= bWrite;
            return bWrite;
        }

        /// <summary>
        /// Must run after any change to campaign id, client id or contact number.
        /// CampaignAccountList matches entries on m_key's string form, so a stale key would stop an
        /// account from being found under its new values.
        /// </summary>
        internal void GenerateUniqueKey()
        {
            m_key.ObjectName = "CMPA";
            // The parts come from each field's ToString, and the separator sits between them in a
            // fixed order.
            m_key.Value = String.Concat(_sCampId.ToString(), Valraria.Data.MxKey.MX_KEY_SEP_2);
            m_key.Value += _sClientID.ToString() + Valraria.Data.MxKey.MX_KEY_SEP_2;
            // ResetKey and GenerateValrariaKeyStatic read the three parts back in this same order.
            m_key.Value += _iContactNo.ToString(); ;
        }

        /// <summary>
        /// Parses this object's current key into pCampAcc, so it relies on GenerateUniqueKey having
        /// run since the last change to the key fields.
        /// </summary>
        internal void GenerateValrariaKey(
            ref ICampaignAccounts pCampAcc
        )
        {
            GenerateValrariaKeyStatic(
                ref pCampAcc
                , this.m_key.ToString()
            );
        }

        /// <summary>
        /// Accepts two kinds of key. A CMPA key fills campaign id, client id and contact number. An
        /// MPAC key fills only the campaign id and leaves the record's other two identifiers as
        /// they were. Any other object name raises MxKeyTypeException with the whole key string.
        /// </summary>
        internal static void GenerateValrariaKeyStatic(
            ref ICampaignAccounts pCampAcc
            , String pUniqueKey
        )
        {
            MxKey pKey = new MxKey(pUniqueKey);
            if (pKey.IsForObject("CMPA"))
            {
                pCampAcc.CampID = pKey.Value1;
                pCampAcc.ClientID = pKey.Value2;
                // Convert.ToInt32 throws if the third part is text that is not a number, so a
                // malformed CMPA key fails here after CampID and ClientID have already been set.
                pCampAcc.ContactNo = System.Convert.ToInt32(pKey.Value3);
            }
            else if (pKey.IsForObject("MPAC"))
            {
                pCampAcc.CampID = pKey.Value1;
            }
            else
            {
                throw new Valraria.Data.MxKeyTypeException(pUniqueKey);
            }
        }

        /// <summary>
        /// translate the campaign account status codes to their string representation.
        /// </summary>
        internal static String StatusCodeToString(int iStatus)
        {
            // Codes without a case give an empty string. For example, 102 gives "Bounce" while 0,
            // 8 and 100 all give "". The codes form three groups: 1 to 7, 99 alone, and 101 to
            // 105, plus 199.
            String s = "";

            switch (iStatus)
            {
                case 1:
                    s = "Awaiting Contact";
                    break;
                case 2:
                    s = "Sent";
                    break;
                case 3:
                    s = "Declined";
                    break;
                case 4:
                    s = "Error";
                    break;
                case 5:
                    s = "Opened";
                    break;
                case 6:
                    s = "Clicked";
                    break;
                case 7:
                    s = "Registered";
                    break;
                case 99:
                    s = "Comments";
                    break;
                case 101:
                    s = "Forward";
                    break;
                case 102:
                    s = "Bounce";
                    break;
                case 103:
                    s = "Do Not Email";
                    break;
                case 104:
                    s = "Over Quota";
                    break;
                case 105:
                    s = "Cancelled";
                    break;
                case 199:
                    s = "OK";
                    break;

            }

            return s;
        }

        #endregion

        #region Overrides
        /// <summary>
        /// Unlike GenerateValrariaKeyStatic, this accepts only CMPA keys, so an MPAC key throws
        /// MxKeyTypeException here. The three key fields are set from the parsed parts and the key
        /// is then rebuilt from them, so m_key ends in the form GenerateUniqueKey produces.
        /// </summary>
        public override void ResetKey(String sKey)
        {
            MxKey keyTemp = new MxKey(sKey);

            if (keyTemp.IsForObject("CMPA"))
            {
                _sCampId.Value = keyTemp.Value1;
                _sClientID.Value = keyTemp.Value2;
                _iContactNo.Value = Convert.ToInt32(keyTemp.Value3);
            }
            else
            {
                throw new Valraria.Data.MxKeyTypeException(sKey);
            }
            GenerateUniqueKey();
        }

        #endregion

        #region Destructors
        /// <summary>
        /// The three key parts are internal and the other seven fields are public. All of them stay
        /// null until Reset creates them, which the constructor does.
        /// </summary>
        internal MxString   _sCampId;
        internal MxString  _sClientID;
        internal MxInteger  _iContactNo;
        public MxDateTime    StartDate;	// Member variable
        public MxDateTime    NextDate;	// Member variable
        public MxInteger    Status;	// Member variable
        public MxInteger    ActCount;	// Member variable
        public MxInteger    ActFlag;	// Member variable
        public MxString     ClientName;	// Member variable
        public MxString     ClientEmail;	// Member variable

        /// <summary>
        /// Nothing is released at this level. The empty try with a finally still ensures
        /// base.Dispose(true) runs on the disposing path, while the finalizer path passes false
        /// straight to the base.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
        protected override void Dispose(
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
            bool pDisposing)
        {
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

    /// <summary>
    /// Summary description for CampaignAccountsList.
    /// </summary>
    public class CampaignAccountList : CollectionBase, IDisposable
    {
        #region Constructors
        public CampaignAccountList()
        {
        }
        #endregion

        #region List Methods
        public int Add(CampaignAccount pCampaignAccount)
        {
            // Returns the index where the account was placed, as IList.Add does. Accounts with
            // equal keys are accepted.
            return List.Add(pCampaignAccount);
        }

        /// <summary>
        /// An index outside 0 to Count-1 is rejected with OverflowException before List.RemoveAt is
        /// reached. For example, with three items, index 3 or -1 throws.
        /// </summary>
        public void Remove(int iIndex)
        {
            // Check to see if there is a Object at the supplied index.
            if (iIndex <= Count - 1 && iIndex >= 0)
                List.RemoveAt(iIndex);
            else // out of range throw exception
                throw (new System.OverflowException("An object does not exist at the supplied position within the collection."));
        }
        public void Insert(int index, CampaignAccount value)
        {
            // There is no range check of its own here, so CollectionBase decides what an invalid
            // index does.
            List.Insert(index, value);
        }

        public void SetItem(int index, CampaignAccount value)
        {
            List[index] = value;
        }

        /// <summary>
        /// Does a linear search that compares each account's m_key string with sKey through
        /// String.CompareTo, which compares by the current culture. The first match wins, so with
        /// duplicate keys the earliest one in the list is returned. When nothing matches, including
        /// a null sKey, it throws MxFindObjectException rather than returning null.
        /// </summary>
        public CampaignAccount GetItem(String sKey)
        {
            for (int i = 0; i < List.Count; ++i)
            {
                if (0 == ((CampaignAccount)List[i]).m_key.ToString().CompareTo(sKey))
                {
                    return (CampaignAccount)List[i];
                }
            }

            throw new Valraria.Data.MxFindObjectException(sKey);
        }


        #endregion

        #region Properties
        /// <summary>
        /// Uses the same search as GetItem, so a missing key throws here too.
        /// </summary>
        public CampaignAccount this[String sKey]
        {
            get
            {
                for (int i = 0; i < List.Count; ++i)
                {
                    if (0 == ((CampaignAccount)List[i]).m_key.ToString().CompareTo(sKey))
                    {
                        return (CampaignAccount)List[i];
                    }
                }

                throw new Valraria.Data.MxFindObjectException(sKey);
            }
        }
        /// <summary>
        /// There is no check here; CollectionBase raises ArgumentOutOfRangeException for an index
        /// outside the list.
        /// </summary>
        public CampaignAccount this[int index]
        {
            get { return (CampaignAccount)List[index]; }
            set { List[index] = value; }
        }
        #endregion

        #region IDisposable Implementation
        /// <summary>
        /// The list holds no resources, so both branches do nothing, and the accounts it contains
        /// are not disposed with it.
        /// </summary>
        protected virtual void Dispose(
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.I1)]
            bool pDisposing)
        {
            if (pDisposing)
            {
                //empty destructor
            }
            else
            {
                //empty destructor
            }
        }
        // Implement IDisposable.
        // Do not make this method virtual.
        // A derived class should not be able to override this method.
        public void Dispose()
        {
            // Dispose(bool disposing) executes in two distinct scenarios.
            // If disposing equals true, the method has been called directly
            // or indirectly by a user's code. Managed and unmanaged resources
            // can be disposed.
            // If disposing equals false, the method has been called by the 
            // runtime from inside the finalizer and you should not reference 
            // other objects. Only unmanaged resources can be disposed.
            Dispose(true);
            // Take yourself off the Finalization queue 
            // to prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);
        }
#endregion
    }
}
