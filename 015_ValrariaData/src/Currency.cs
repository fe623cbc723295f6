using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System;

namespace Valraria.Data
{
    /// <summary>
    /// Represents a piece of Currency data in Valraria.
    /// </summary>
    public class Currency : MxAbObject
    {
        /// <summary>
        /// Only LoadFromRecord sets this in this file, and it always sets it to false.
        /// IsCorporateCurrency returns it as a one-byte marshalled bool.
        /// </summary>
        internal bool IsCorporate = false;
        private MxInteger m_TMPRecordID;
        
        /// <summary>
        /// Gets a value indicating whether this currency is the corporate currency for this instance of Valraria.
        /// </summary>
        public bool IsCorporateCurrency { [return : MarshalAs(UnmanagedType.I1)] get => IsCorporate; }

        #region Fields

        /// <summary>
        /// The ISO Code of the currency.
        /// Maps to the Currency Id field in Valraria.
        /// </summary>
        public MxString ShortName;

        /// <summary>
        /// The name of the currency.
        /// </summary>
        public MxString Name;


        /// <summary>
        /// Prefix for the currency.
        /// </summary>
        public MxString Prefix;

        /// <summary>
        /// Type of creation date.
        /// </summary>
        /// <remarks>
        /// Value is in local time zone.
        /// </remarks>
        public MxDateTime CreationDate;

        /// <summary>
        /// Type of last modify date.
        /// </summary>
        /// <remarks>
        /// Value is in local time zone.
        /// </remarks>
        public MxDateTime LastModifyDate;

        /// <summary>
        /// Type of creator.
        /// </summary>
        public MxString Creator;

        /// <summary>
        /// Type of last modifier.
        /// </summary>
        public MxString ModifiedBy;

        /// <summary>
        /// Current exchange rate.
        /// </summary>
        public MxDouble CurrentRate;

        /// <summary>
        /// Effective date for the currency rate.
        /// </summary>
        /// <remarks>
        /// Value is in local time zone.
        /// </remarks>
        public MxDateTime CurrentRateEffectiveDate;

        /// <summary>
        /// Type of requestor.
        /// </summary>
        public MxString Requestor;
        #endregion
        
        #region Construction and Destruction
        /// <summary>
        /// Initializes a new instance of the Currency class.
        /// </summary>
        public Currency()
        {
            // If Reset throws partway, the base object is disposed before the exception leaves the
            // constructor, because the caller never gets an instance to dispose.
            bool bOk=false;
            try
            {
                Reset();
                bOk=true;
            }
            finally
            {
                if(false==bOk)
                {
                    base.Dispose(true);
                }
            }
        }
        #endregion
        
        #region Utilities
        /// <summary>
        /// Reinitialize all member variables of this Currency object.
        /// </summary>
        public void Reset()
        {
            // The first call creates every field and adds it to FieldList once, in this order.
            // Later calls only clear the values, so repeated resets never add duplicate entries.
            if (m_TMPRecordID == null)
            {
                // The record id is limited to 1 through 1000000, so the 0 written on reset marks
                // an object that was never loaded. SaveToRecord refuses to update such an object.
                MxInteger fld5 = new MxInteger("_record_id", populateFieldLabels ? "%DB_GLOBAL_ID_CONTEXT_LABEL" : "", 1, 1000000, false);
                this.m_TMPRecordID = fld5;
                FieldList.Add(fld5);
            }
            else
            {
                m_TMPRecordID.m_iValue = 0;
            }

            if (ShortName == null)
            {
                // The currency id holds at most 3 characters.
                MxString fld4 = new MxString("currency_id", populateFieldLabels ? "%CURRENCY_CURRENCYID_LABEL" : "", 0, 3, true);
                this.ShortName = fld4;
                FieldList.Add(fld4);
            }
            else
            {
                ShortName.m_sValue = "";
            }

            if (CreationDate == null)
            {
                MxDateTime fld77 = new MxDateTime("create_date", populateFieldLabels ? "%CURRENCY_CREATION_DATE_LABEL" : "", false, false);
                this.CreationDate = fld77;
                FieldList.Add(fld77);
            }
            else
            {
                CreationDate.ValueNoCheck = "";
            }

            if (LastModifyDate == null)
            {
                MxDateTime fld73 = new MxDateTime("last_modify_date", populateFieldLabels ? "%CURRENCY_LAST_MODIFY_DATE_LABEL" : "", false, true);
                this.LastModifyDate = fld73;
                FieldList.Add(fld73);
            }
            else
            {
                LastModifyDate.ValueNoCheck = "";
            }

            if (Creator == null)
            {
                MxString fld67 = new MxString("creator_id", populateFieldLabels ? "%CURRENCY_CREATOR_LABEL" : "", 0, 500, false);
                this.Creator = fld67;
                FieldList.Add(fld67);
            }
            else
            {
                Creator.m_sValue = "";
            }

            if (ModifiedBy == null)
            {
                MxString fld61 = new MxString("modified_by_id", populateFieldLabels ? "%CURRENCY_MODIFIED_BY_LABEL" : "", 0, 500, true);
                this.ModifiedBy = fld61;
                FieldList.Add(fld61);
            }
            else
            {
                ModifiedBy.m_sValue = "";
            }

            if (CurrentRate == null)
            {
                MxDouble fld53 = new MxDouble("rate", populateFieldLabels ? "%CURRENCY_CURRENTRATE_LABEL" : "", 0.0, 99999999.0, 8, true);
                this.CurrentRate = fld53;
                FieldList.Add(fld53);
            }
            else
            {
                CurrentRate.m_dValue = 0.0;
            }

            if (CurrentRateEffectiveDate == null)
            {
                MxDateTime fld47 = new MxDateTime("effective_date", populateFieldLabels ? "%CURRENCY_CURRENTRATEEFFECTIVEDATE_LABEL" : "", false, false);
                this.CurrentRateEffectiveDate = fld47;
                FieldList.Add(fld47);
            }
            else
            {
                CurrentRateEffectiveDate.ValueNoCheck = "";
            }

            if (Name == null)
            {
                MxString fld43 = new MxString("name", populateFieldLabels ? "%NAME" : "", 0, 34, true);
                this.Name = fld43;
                FieldList.Add(fld43);
            }
            else
            {
                Name.m_sValue = "";
            }

            if (Prefix == null)
            {
                MxString fld39 = new MxString("format_string", populateFieldLabels ? "%CURRENCY_PREFIX_LABEL" : "", 0, 3, true);
                this.Prefix = fld39;
                FieldList.Add(fld39);
            }
            else
            {
                Prefix.m_sValue = "";
            }

            if (Requestor == null)
            {
                MxString fld35 = new MxString("requestor_id", populateFieldLabels ? "%CURRENCY_REQUESTOR_LABEL" : "", 0, 500, true);
                this.Requestor = fld35;
                FieldList.Add(fld35);
            }
            else
            {
                Requestor.m_sValue = "";
            }
            // Keeps the key in step with the cleared ShortName, so after a reset the key carries
            // an empty value.
            UpdateKey();
        }

        /// <summary>
        /// Copies one Access record into the fields and always returns true. IsCorporate is cleared
        /// on every load.
        /// </summary>
        [return: MarshalAs(UnmanagedType.I1)]
        internal bool LoadFromRecord(BridaTix.ICurrency pCurrency)
        {
            int targetRecord = pCurrency.Record_Id;

            m_TMPRecordID.m_iValue = targetRecord;

            ShortName.m_sValue = pCurrency.Currency_Id;
            CreationDate.ValueNoCheck = pCurrency.Create_Date;
            LastModifyDate.ValueNoCheck = pCurrency.Last_Modify_Date;
            // Creator, modifier and requestor pass through User.GetUserKeyFromId on read. SaveToRecord converts
            // the modifier and requestor back, with User.GetUserIdFromKey.
            Creator.m_sValue = User.GetUserKeyFromId(pCurrency.Creator_Id);
            ModifiedBy.m_sValue = User.GetUserKeyFromId(pCurrency.Modified_By_Id);
            Name.m_sValue = pCurrency.Name;
            Prefix.m_sValue = pCurrency.Format_String;
            Requestor.m_sValue = User.GetUserKeyFromId(pCurrency.Requestor_Id);
            IsCorporate = false;
            
            // CurrentRate is always 1 after a load, because the currency record holds no rate.
            // Insert replaces it with the rate row it writes; Update puts back the rate held
            // before its reload, or the rate of a rate row it writes.
            CurrentRate.m_dValue = 1;
            
            UpdateKey();
            return true;
        }

        /// <summary>
        /// Writes fields to the Access record, each one only when FieldPublicEqual returns true. Update
        /// calls the record's Update only when bDoneEvenOne comes back true, so it must start
        /// false. Creator, creation date, current rate and its date are never written here.
        /// </summary>
        [return: MarshalAs(UnmanagedType.I1)]
        internal virtual bool SaveToRecord(BridaTix.ICurrency pCurrency, [MarshalAs(UnmanagedType.I1)] bool bRequireAll, ref bool bDoneEvenOne)
        {
            bDoneEvenOne=false;
            // On the insert path, the currency id is written along with the shared fields below.
            // On the update path, the record id, modifier and last-modify date are written
            // instead. The currency id is never written on update, so Update cannot rename a
            // currency.
            if (bRequireAll)
            {
                if (FieldPublicEqual(pCurrency.Currency_Id, ShortName.m_sValue, ref bDoneEvenOne))
                {
                    pCurrency.Currency_Id = ShortName.m_sValue;
                }
            }
            else
            {
                // A record id of 0 means the object was never loaded from a record. Returning
                // false makes Update throw MxSaveObjectPropsException.
                if (0 == m_TMPRecordID.m_iValue)
                {
                    return false;
                }

                if (FieldPublicEqual(pCurrency.Record_Id, m_TMPRecordID.m_iValue, ref bDoneEvenOne))
                {
                    pCurrency.Record_Id = m_TMPRecordID.m_iValue;
                }
                if (FieldPublicEqual(pCurrency.Modified_By_Id, User.GetUserIdFromKey(ModifiedBy.m_sValue), ref bDoneEvenOne))
                {
                    pCurrency.Modified_By_Id = User.GetUserIdFromKey(ModifiedBy.m_sValue);
                }
                if (FieldPublicEqual(pCurrency.Last_Modify_Date, LastModifyDate.Value, ref bDoneEvenOne))
                {
                    pCurrency.Last_Modify_Date = LastModifyDate.Value;
                }
            }

            if (FieldPublicEqual(pCurrency.Name, Name.m_sValue, ref bDoneEvenOne))
            {
                pCurrency.Name = Name.m_sValue;
            }
            if (FieldPublicEqual(pCurrency.Format_String, Prefix.m_sValue, ref bDoneEvenOne))
            {
                pCurrency.Format_String = Prefix.m_sValue;
            }
            if (FieldPublicEqual(pCurrency.Requestor_Id, User.GetUserIdFromKey(Requestor.m_sValue), ref bDoneEvenOne))
            {
                pCurrency.Requestor_Id = User.GetUserIdFromKey(Requestor.m_sValue);
            }
            return true;
        }
        #endregion
        
        #region Key Guaranteed Implementation
        /// <summary>
        /// The key's value is the currency id alone. It follows ShortName only as of the last
        /// Reset, load or ResetKey, so assigning ShortName directly leaves the key unchanged.
        /// </summary>
        internal void UpdateKey()
        {
            m_key.ObjectName = "Currency";
            m_key.Value = ShortName.m_sValue;
        }
        
        /// <summary>
        /// Sets the currency id of the given Valraria Access record from the key of this Currency object.
        /// </summary>
        /// <param name="pCurrency">The record to update.</param>
        internal void AssignKeyToRecord(ref BridaTix.ICurrency pCurrency)
        {
            SetCurrencyIdFromKey(ref pCurrency, m_key.ToString());
        }
        
        /// <summary>
        /// Throws MxKeyTypeException for a key of another object type and leaves the record's
        /// currency id untouched.
        /// </summary>
        // Forwards to SetCurrencyIdFromKey (the key filter of CurrencySearchString).
        static internal void SetKeyFilter(ref BridaTix.ICurrency pCurrency, string keyString) { SetCurrencyIdFromKey(ref pCurrency, keyString); }

        static internal void SetCurrencyIdFromKey(ref BridaTix.ICurrency pCurrency, string keyString)
        {
            MxKey key = new MxKey(keyString);
            if (key.IsForObject("Currency"))
            {
                pCurrency.Currency_Id = key.Value;
                return;
            }
            throw new MxKeyTypeException(keyString);
        }
        
        /// <summary>
        /// Reinitializes the Currency object based on the Key.
        /// </summary>
        /// <param name="sKey">Encoded key to use when initializing the object.</param>
        /// <remarks>Objects already allocated can use this method to reinitialize themselves to a different object.  If the object type of <c>skey</c> is not correct, an exception is thrown.</remarks>
        public override void ResetKey(string sKey)
        {
            // Only ShortName changes. All other fields keep their previous values until the next
            // load or Reset.
            MxKey key = new MxKey(sKey);
            if (key.IsForObject("Currency"))
            {
                ShortName.m_sValue = key.Value;
            }
            else
            {
                throw new MxKeyTypeException(sKey);
            }
            
            UpdateKey();
        }
        
        /// <summary>
        /// Convert from a key for this object in the ObjectInfoRef format to a Currency Id.
        /// </summary>
        /// <param name="key">The encoded key.</param>
        /// <returns>Currency Id.</returns>
        /// <exception cref="Valraria.Data.MxKeyTypeException">If the key does not correspond to a currency.</exception>
        /// <remarks>You can re-create the ObjectInfoRef with the <see cref="Currency.ConvertToKey"/> method.</remarks>
        public static string ConvertToCurrencyId(string key)
        {
            MxKey ir = new MxKey(key);
            if (ir.IsForObject("Currency") == false)
            {
                throw new MxKeyTypeException(key);
            }

            return ir.Value;
        }
        
        /// <summary>
        /// Convert from a Currency Id to a key for this object in the ObjectInfoRef format.
        /// </summary>
        /// <param name="currencyId">The Currency Id to convert.</param>
        /// <returns>The encoded key.</returns>
        /// <example>
        /// Here is one way to create or modify a key:
        /// <c>key.Value = ConvertToKey(<i>your currency id</i>)</c>.
        /// </example>
        /// <remarks>You can convert back from a key with the <see cref="Currency.ConvertToCurrencyId"/> method.</remarks>
        public static string ConvertToKey(string currencyId)
        {
            // This is the inverse of ConvertToCurrencyId: a key built here converts back to the
            // same currency id there.
            MxKey key = new MxKey();
            key.ObjectName = "Currency";
            key.Value = currencyId;
            return key.ToString();
        }
        #endregion
        #region Dispose
        /// <summary>
        /// With disposing true, the base dispose runs in finally, so it still happens if
        /// DisposeImpl throws.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.I1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    DisposeImpl();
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

            return;
        }

        void DisposeImpl()
        {
        }
        
        #endregion
    }
}
