/*
 * Models one person in the address book and maps its name, position, company and territory fields
 * to and from a BridaTix account record. Reset creates each field on the first call, registering
 * it in FieldList; later calls only clear it. Reset then rebuilds the key from client id and
 * contact number. ReadFromAccount and WriteToAccount call the base first and then handle the
 * fields this class adds. ReadFromAccount rebuilds the key afterwards, and SeekAccount passes that
 * key to ApplyIndividualKey. Mandatory flags come from a static mask dictionary keyed by
 * address-book key, which every instance shares and which is accessed under a lock on the
 * dictionary itself.
 */
using System;
using System.Resources;
using BridaTix;
using System.Collections.Generic;

namespace Valraria.Data
{
    [Serializable]
    public class Individual : AbEntry // lowest level entry on the AddressBook tree
    {
        // The record-type field of the account object, used in its filters.
        internal const string m_iFLD_RECORD_TYPE = "Record_Type";
        /// <summary>
        /// These fields stay null until Reset creates them, and every constructor calls Reset, so
        /// they are set once construction succeeds.
        /// </summary>
        public MxString MrMs;
        public MxString FirstName;
        public MxString MiddleName;
        public MxString LastName;
        public MxString Position;
        public MxString Salutation;
        public MxString CompanyName;
        public MxString Territory;
        public MxInteger TerritoryStatus;

        /// <summary>
        /// Field labels are filled only when bPopulateFieldLabels is true, and the default entry's
        /// values are copied in afterwards. If either step fails, Dispose(true) runs before the
        /// exception is rethrown to the caller.
        /// </summary>
        internal Individual(DefaultEntry pDefaultEntry, bool bPopulateFieldLabels) :
            base(bPopulateFieldLabels )
        {
            try
            {
                Reset();
                ApplyDefaultEntry(pDefaultEntry);
            }
            catch
            {
                Dispose(true);
                throw;
            }
        }

        internal Individual(bool bPopulateFieldLabels) :
            base( bPopulateFieldLabels)
        {
            try
            {
                Reset();
            }
            catch
            {
                Dispose(true);
                throw;
            }

        }

    //  constructors
        public Individual(DefaultEntry pDefaultEntry)
        {
            // The public constructors use the base parameterless constructor instead of passing
            // bPopulateFieldLabels; otherwise they follow the internal ones.
            try
            {
                Reset();
                ApplyDefaultEntry(pDefaultEntry);
            }
            catch
            {
                Dispose(true);
                throw;
            }
        }

        public Individual()
        {
            try
            {
                Reset();
            }
            catch
            {
                Dispose(true);
                throw;
            }
        }
    //  destructor
        private void Cleanup()
        {
        }

        /// <summary>
        /// Cleanup runs inside try so that base.Dispose(true) in finally still runs if Cleanup
        /// throws. The false path skips Cleanup and goes straight to the base.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool bDispose)
        {
            if (bDispose)
            {
                try
                {
                    Cleanup();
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

    // methods
        public override void Reset()
        {
            // The base must reset first. Department and Division are used below but not created in
            // this method, so they must already be non-null.
            base.Reset();

            // Each line clears the value of a field that already exists. On the first call it
            // instead creates the field, gives it a label only when populateFieldLabels is set,
            // sets its physical column name and adds it to FieldList. Repeated Reset calls
            // therefore never add a field twice. FullName is inherited but created here.
            if (FullName!=null)            FullName.      m_sValue="";                                    else   {FullName=      new MxString( "Account.FullName", this.populateFieldLabels?"Full Name":"",  0, 60 , false); FullName.      m_PhysicalName= "FullName"   ; FieldList.Add( FullName)       ;}
            if (MrMs!=null)                MrMs.          m_sValue="";                                    else   {MrMs=          new MxString( "Account.MrMs"      , this.populateFieldLabels?"Mr/Ms":"",       0, 39 , true ); MrMs.          m_PhysicalName= "MrMs"       ; FieldList.Add( MrMs)           ;}
            if (FirstName!=null)           FirstName.     m_sValue="";                                    else   {FirstName=     new MxString( "Account.FirstName" , this.populateFieldLabels?"First Name":"",  0, 79 , true ); FirstName.     m_PhysicalName= "FirstName"  ; FieldList.Add( FirstName)      ;}
            if (MiddleName!=null)          MiddleName.    m_sValue="";                                    else   {MiddleName=    new MxString( "Account.MiddleName", this.populateFieldLabels?"Middle Name":"", 0, 39 , true ); MiddleName.    m_PhysicalName= "MiddleName" ; FieldList.Add( MiddleName)     ;}
            if (LastName!=null)            LastName.      m_sValue="";                                    else   {LastName=      new MxString( "Account.LastName"  , this.populateFieldLabels?"Last Name":"",   0, 79 , true ); LastName.      m_PhysicalName= "LastName"   ; FieldList.Add( LastName)       ;}
            if (Position!=null)            Position.      m_sValue="";                                    else   {Position=      new MxString( "Account.Position"  , this.populateFieldLabels?"Position":"",   0, 79 , true ); Position.      m_PhysicalName= "Position"   ; FieldList.Add( Position)       ;}
            if (Salutation!=null)          Salutation.    m_sValue="";                                    else   {Salutation=    new MxString( "Account.Salutation", this.populateFieldLabels?"Salutation":"", 0, 79 , true ); Salutation.    m_PhysicalName= "Salutation" ; FieldList.Add( Salutation)     ;}
            // CompanyName's physical name is Firm, matching the account member it is mapped to in
            // ReadFromAccount and WriteToAccount.
            if (CompanyName!=null)         CompanyName.   m_sValue="";                                    else   {CompanyName=   new MxString( "Account.CompanyName", this.populateFieldLabels?"Company Name":"", 0, 79 , true ); CompanyName.   m_PhysicalName= "Firm"       ; FieldList.Add( CompanyName)    ;}
            if (this.Territory!=null)      this.Territory.m_sValue="";                                    else   {this.Territory=new MxString( "Account.Territory" , this.populateFieldLabels?"Territory":"",  0, 500, true ); this.Territory.m_PhysicalName= "Territory"  ; FieldList.Add( this.Territory)  ;}
            // TerritoryStatus is an integer field, so a reset sets m_iValue to 0 rather than an
            // empty string.
            if (TerritoryStatus!=null)     TerritoryStatus.m_iValue=0;                                    else   {TerritoryStatus=new MxInteger("Account.TerritoryStatus", this.populateFieldLabels?"Territory Status":"",  0, 201, true ); TerritoryStatus.m_PhysicalName= "TerritoryStatus"  ; FieldList.Add( TerritoryStatus)  ;}

            // LastName is mandatory whatever the configured mask says, and every Reset applies
            // this again.
            LastName.m_bMandatory = true;

            // Each field is bound to its option list by converting its OptionListID value to int.
            MrMs.           m_iOptionListId = System.Convert.ToInt32(OptionListID.OPTIONLIST_AB_MRMS);
            Position.       m_iOptionListId = System.Convert.ToInt32(OptionListID.OPTIONLIST_AB_POSITION);
            Department.     m_iOptionListId = System.Convert.ToInt32(OptionListID.OPTIONLIST_AB_DEPARTMENT);
            Division.       m_iOptionListId = System.Convert.ToInt32(OptionListID.OPTIONLIST_AB_DIVISION);
            CompanyName.    m_iOptionListId = System.Convert.ToInt32(OptionListID.OPTIONLIST_AB_COMPANYNAME);
            Salutation.     m_iOptionListId = System.Convert.ToInt32(OptionListID.OPTIONLIST_AB_SALUTATION);
            this.Territory. m_iOptionListId = System.Convert.ToInt32(OptionListID.OPTIONLIST_TERRITORY);
            TerritoryStatus.m_iOptionListId = System.Convert.ToInt32(OptionListID.OPTIONLIST_TERRITORYSTATUS);

            // The key is rebuilt last, from ClientId and ContactNumber, so it matches the reset
            // state.
            BuildKey();
        }

    /// <summary>
    /// Checks for mandatory fields based on the configuration settings.
    /// </summary>
        public override void CheckMandatoryFields()
        {
            // The mask is split on both commas and colons, so "12:1,7:0" becomes 12, 1, 7, 0 and
            // is read back as the id/type pairs (12,1) and (7,0).
            string[] vFields;

            // With no address-book key, or no mask registered for it, the empty string is split
            // instead. That gives one empty token, which the loop treats as an id without a type
            // and stops, so no flag changes.
            if ( m_AddrBookKey != null && m_AddrBookKey.Length > 0 )
            {
                // The dictionary is static and shared by every instance, so this lookup takes the
                // same lock as GetMandatoryMaskEntry.
                lock (m_MandatoryFieldsMaskDict)
                {
                    if (m_MandatoryFieldsMaskDict.ContainsKey(m_AddrBookKey))
                    {
                        vFields = m_MandatoryFieldsMaskDict[m_AddrBookKey].Mask.Split(new char[] { ',', ':' });
                    }
                    else
                    {
                        vFields = "".Split(new char[] { ',', ':' });
                    }
                }
            }
            else
            {
                vFields = "".Split(new char[] { ',', ':' });
            }

            System.Collections.IEnumerator fieldEnumerator = vFields.GetEnumerator();
            while (fieldEnumerator.MoveNext())
            {
                string CurrentField = fieldEnumerator.Current.ToString();
                if (!fieldEnumerator.MoveNext())
                {
                    // a field id without a type ends the list
                    break;
                }

                // Only the first character of the type token is tested. In "12:1,7:0" the pair
                // (12,1) is applied and (7,0) is skipped.
                char cType = fieldEnumerator.Current.ToString()[0];
                if ('1' != cType && '2' != cType)
                {   // type = 1: Mandatory field
                    // type = 2: Mandatory with configurable values (Not used in UI)
                    // anything else proceed without updating anything
                    continue;
                }

                // The id is converted to AccAdminFields, and ids that match no case fall to
                // default and are ignored. Flags are only ever set to true here, so a flag set
                // earlier stays set.
                switch ((AccAdminFields)System.Convert.ToInt32(CurrentField))
                {
                    case AccAdminFields.TITLE              : this.MrMs.m_bMandatory = true;                                 break;
                    case AccAdminFields.FIRST_NAME         : this.FirstName.m_bMandatory = true;                            break;
                    case AccAdminFields.MIDDLE_NAME        : this.MiddleName.m_bMandatory = true;                           break;
                    case AccAdminFields.LAST_NAME          : this.LastName.m_bMandatory = true;                             break;
                    case AccAdminFields.POSITION           : this.Position.m_bMandatory = true;                              break;
                    case AccAdminFields.SALUTATION         : this.Salutation.m_bMandatory = true;                           break;
                    case AccAdminFields.DEPARTMENT         : this.Department.m_bMandatory = true;                           break;
                    case AccAdminFields.DIVISION           : this.Division.m_bMandatory = true;;                            break;
                    case AccAdminFields.COMPANY_NAME       : this.CompanyName.m_bMandatory = true;                          break;
                    // Address ids set flags on CurrentAddress, so it must be non-null whenever one
                    // of them appears in the mask.
                    case AccAdminFields.ADDRESS_LINE_1     : this.CurrentAddress.AddressLine1.m_bMandatory = true;          break;
                    case AccAdminFields.ADDRESS_LINE_2     : this.CurrentAddress.AddressLine2.m_bMandatory = true;          break;
                    case AccAdminFields.CITY               : this.CurrentAddress.City.m_bMandatory = true;                  break;
                    case AccAdminFields.STATE_PROVINCE     : this.CurrentAddress.StateProvince.m_bMandatory = true;         break;
                    case AccAdminFields.ZIP_CODE           : this.CurrentAddress.ZipCode.m_bMandatory = true;               break;
                    case AccAdminFields.COUNTRY            : this.CurrentAddress.Country.m_bMandatory = true;               break;
                    // Some ids set a boolean property on the entry instead of a field's
                    // m_bMandatory.
                    case AccAdminFields.WEBSITE            : this.IsWebsiteMandatory = true;                                break;
                    case AccAdminFields.PHONE1_DESCRIPTION : this.Phone1Description.m_bMandatory = true;                    break;
                    case AccAdminFields.PHONE1_NUMBER      : this.Phone1.m_bMandatory = true;                               break;
                    case AccAdminFields.PHONE1_EXTENSION   : this.Phone1Extension.m_bMandatory = true;                      break;
                    case AccAdminFields.PHONE2_DESCRIPTION : this.Phone2Description.m_bMandatory = true;                    break;
                    case AccAdminFields.PHONE2_NUMBER      : this.Phone2.m_bMandatory = true;                               break;
                    case AccAdminFields.PHONE2_EXTENSION   : this.Phone2Extension.m_bMandatory = true;                      break;
                    case AccAdminFields.PHONE3_DESCRIPTION : this.Phone3Description.m_bMandatory = true;                    break;
                    case AccAdminFields.PHONE3_NUMBER      : this.Phone3.m_bMandatory = true;                               break;
                    case AccAdminFields.PHONE3_EXTENSION   : this.Phone3Extension.m_bMandatory = true;                      break;
                    case AccAdminFields.PHONE4_DESCRIPTION : this.Phone4Description.m_bMandatory = true;                    break;
                    case AccAdminFields.PHONE4_NUMBER      : this.Phone4.m_bMandatory = true;                               break;
                    case AccAdminFields.PHONE4_EXTENSION   : this.Phone4Extension.m_bMandatory = true;                      break;
                    case AccAdminFields.EMAIL1_DESCRIPTION : this.EmailAddress1Description.m_bMandatory = true;             break;
                    case AccAdminFields.EMAIL1_ADDRESS     : this.EmailAddress1.m_bMandatory = true;                        break;
                    case AccAdminFields.EMAIL2_DESCRIPTION : this.EmailAddress2Description.m_bMandatory = true;             break;
                    case AccAdminFields.EMAIL2_ADDRESS     : this.IsEmail2Mandatory = true;                                 break;
                    case AccAdminFields.EMAIL3_DESCRIPTION : this.EmailAddress3Description.m_bMandatory = true;             break;
                    case AccAdminFields.EMAIL3_ADDRESS     : this.IsEmail3Mandatory = true;                                 break;
                    case AccAdminFields.DONT_SOLICIT       : this.IsDoNotSolicitMandatory = true;                           break;
                    case AccAdminFields.CATEGORY           : this.IsCategoryMandatory = true;                               break;
                    case AccAdminFields.ACCOUNT_MANAGER    : this.AccountManager.m_bMandatory = true;                       break;
                    // TERRITORY and ACCOUNT_TYPE are recognised but change nothing.
                    case AccAdminFields.TERRITORY          :                                                                break;
                    case AccAdminFields.OWNER              : this.Owner.m_bMandatory = true;                                break;
                    case AccAdminFields.CLIENT_ID          : this.ClientId.m_bMandatory = true;                             break;
                    case AccAdminFields.PARTNER            : this.IsPartnerFieldMandatory = true;                           break;
                    case AccAdminFields.ACCOUNT_TYPE       :                                                                break;
                    case AccAdminFields.MAXEXCHANGE_ID     : this.IsMaxExchangeMandatory = true;                            break;
                    default                                : break;
                }
            } // for each id/type pair split from source string
        }

        public override void ApplyDefaultEntry(DefaultEntry pDefaultEntry)
        {
            // The base copies its own fields first, and then only the fields added in this class
            // are copied. LastName and TerritoryStatus are not taken from the default entry.
            base.ApplyDefaultEntry(pDefaultEntry);

            CompanyName. m_sValue = pDefaultEntry.CompanyName. m_sValue;
            MrMs.        m_sValue = pDefaultEntry.MrMs.        m_sValue;
            FirstName.   m_sValue = pDefaultEntry.FirstName.   m_sValue;
            MiddleName.  m_sValue = pDefaultEntry.MiddleName.  m_sValue;
            Position.    m_sValue = pDefaultEntry.Position.    m_sValue;
            Salutation.  m_sValue = pDefaultEntry.Salutation.  m_sValue;
            Territory.   m_sValue = pDefaultEntry.Territory.   m_sValue;
            Territory.   m_sValue = pDefaultEntry.Territory.   m_sValue;
        }

        internal override bool  ReadFromAccount(BridaTix.IAccount pIAccount, bool blankOutMissingValues)
        {
            bool retVal = base.ReadFromAccount(pIAccount, blankOutMissingValues);

            // FullName is built from the account's first name, initial and name. Initial, Name,
            // Title and Firm feed MiddleName, LastName, Position and CompanyName.
            string strFullName = AbEntry.ConstructFullName(pIAccount.First_Name, pIAccount.Initial, pIAccount.Name );
            FullName.m_sValue = strFullName;
            MrMs       .m_sValue = pIAccount.Mr_Ms;
            FirstName  .m_sValue = pIAccount.First_Name;
            MiddleName .m_sValue = pIAccount.Initial;
            LastName   .m_sValue = pIAccount.Name;
            Position   .m_sValue = pIAccount.Title;
            Salutation .m_sValue = pIAccount.Salutation;
            CompanyName.m_sValue = pIAccount.Firm;
            // The account stores a territory id, while the entry holds a territory key;
            // WriteToAccount converts back with ConvertToTerritoryId.
            string sTerritory = Valraria.Data.Territory.ConvertToTerritoryKey( pIAccount.Territory_Id);
            this.Territory.m_sValue = sTerritory;
            int iTerritoryStatus = pIAccount.Territory_Status;
            TerritoryStatus.m_iValue = iTerritoryStatus;

            // The key is rebuilt after reading so it matches the values just loaded. The base's
            // result is returned unchanged.
            BuildKey();

            return retVal;
        }

        internal override bool  WriteToAccount(BridaTix.IAccount pIAccount, bool blankOutMissingValues, ref bool pbChanged, ref int piChangedFieldsMask)
        {
            // This is an exact type test, so only a DefaultEntry itself counts and a further
            // subclass does not.
            bool isDefault = this.GetType().Equals(typeof(DefaultEntry));

            if (!isDefault)
            {
                // The trimmed last name is stored back into the field, so the entry itself
                // changes. An empty or all-space name calls checkMandatory before anything is
                // written to the account.
                LastName.m_sValue = LastName.m_sValue.Trim();
                if (0 == LastName.m_sValue.Length)
                {
                    LastName.checkMandatory();
                }
            }

		    // The base writes the shared fields and receives pbChanged and piChangedFieldsMask by
		    // ref. Its return value is not used, and this method returns true.
		    base.WriteToAccount( pIAccount, blankOutMissingValues, ref pbChanged, ref piChangedFieldsMask);

            // Each assignment below runs only when FieldPublicEqual returns true for the account's
            // current value and the new one. pbChanged is passed by ref so that call can record a
            // change.
            if (isDefault)
            {
                // A default entry is stored with record type "DE". Its Name is the
                // UserDefaultEntryId string from the Valraria.Data.DefaultEntry resources in this
                // assembly.
                ResourceManager rm = new ResourceManager("Valraria.Data.DefaultEntry", this.GetType().Assembly);
                if (FieldPublicEqual( pIAccount.Record_Type, "DE", ref pbChanged)) pIAccount.Record_Type = "DE";
                if (FieldPublicEqual( pIAccount.Name, rm.GetString("UserDefaultEntryId"), ref pbChanged)) pIAccount.Name = rm.GetString("UserDefaultEntryId");
                   
            }
            else
            {
	            // Always set the default data for the opened account/contact
                if (FieldPublicEqual( pIAccount.Record_Type, "N", ref pbChanged))   pIAccount.Record_Type = "N";
	            // A normal entry gets record type "N" and uses the trimmed last name as the
	            // account Name.
	            string sFullName = this.LastName.m_sValue;
                if (FieldPublicEqual( pIAccount.Name, sFullName, ref pbChanged))    pIAccount.Name = this.LastName.m_sValue;
            }

            // Name type "I" is written for default and normal entries alike.
            if (FieldPublicEqual(pIAccount.Name_Type,   "I",                            ref pbChanged)) pIAccount.Name_Type   = "I";
            string sTempMrMs = MrMs.m_sValue;
            if( FieldPublicEqual( pIAccount.Mr_Ms,       sTempMrMs,                                 ref pbChanged))  pIAccount.Mr_Ms       = MrMs.m_sValue;
            string sTempFirstName = FirstName.m_sValue;
            if( FieldPublicEqual( pIAccount.First_Name,  sTempFirstName,                            ref pbChanged))  pIAccount.First_Name  = FirstName.m_sValue;
            string sTempMiddleName = MiddleName.m_sValue;
            if( FieldPublicEqual( pIAccount.Initial,     sTempMiddleName,                           ref pbChanged))  pIAccount.Initial     = MiddleName.m_sValue;
            string sTempPosition = Position.m_sValue;
            if( FieldPublicEqual( pIAccount.Title,       sTempPosition  ,                           ref pbChanged))  pIAccount.Title       = Position.m_sValue;
            string sTempSalutation = Salutation.m_sValue;
            if( FieldPublicEqual( pIAccount.Salutation,  sTempSalutation,                           ref pbChanged))  pIAccount.Salutation  = Salutation.m_sValue;
            string sTempCompanyName = CompanyName.m_sValue;
            if( FieldPublicEqual( pIAccount.Firm,        sTempCompanyName,                          ref pbChanged))  pIAccount.Firm        = CompanyName.m_sValue;
            string sTempTerritory = this.Territory.m_sValue;
            // The territory key is converted to an id both for the comparison and for the
            // assignment, which reverses the conversion in ReadFromAccount.
            if( FieldPublicEqual( pIAccount.Territory_Id, Valraria.Data.Territory.ConvertToTerritoryId(sTempTerritory), ref pbChanged))
            {
                string sTempTerritoryToApply = this.Territory.m_sValue;
                pIAccount.Territory_Id = Valraria.Data.Territory.ConvertToTerritoryId(sTempTerritoryToApply);
            }
            int iTempTerritoryStatus = TerritoryStatus.m_iValue;
            if( FieldPublicEqual(pIAccount.Territory_Status ,                        iTempTerritoryStatus             ,            ref pbChanged)) pIAccount.Territory_Status=TerritoryStatus.m_iValue;
	        
            return true;
        }

        internal override void BuildKey()
        {
            // ApplyIndividualKey checks for the object name "Individual", so keys built here pass
            // that check.
            m_key.ObjectName = "Individual";
            // The key is client id and contact number joined by MxKey.DELIM, for example "120@3".
            m_key.Value=this.ClientId.ToString()+MxKey.DELIM+this.ContactNumber.ToString();
        }

        internal override void SeekAccount(ref BridaTix.IAccount pMaIIndividual)
        {
            // This uses m_key as last built, not the current ClientId and ContactNumber.
            ApplyIndividualKey(ref pMaIIndividual, m_key.ToString());
        }

        internal static void ApplyIndividualKey(ref BridaTix.IAccount pIAccount, string strKey)
        {
            // The key string is parsed and checked first. A key for any other object type throws
            // MxKeyTypeException, and ToAccountKey is never called.
            MxKey key = new MxKey(strKey);
            if( ! key.IsForObject( "Individual") )
            {
                throw new MxKeyTypeException(strKey);
            }
		    AbEntry.ToAccountKey(ref pIAccount, strKey);
        }

        #region MANAGER

        /// <summary>
        /// Returns the shared mask for an address-book key and creates an empty one on the first
        /// request. A null or empty key returns null and adds nothing. Every caller gets the same
        /// object, so setting its Mask changes what CheckMandatoryFields reads for every entry with
        /// that key.
        /// </summary>
        internal static MandatoryFieldMask GetMandatoryMaskEntry(string addrbookKey)
        {
            MandatoryFieldMask mandatoryFieldMask = null;

            if (!string.IsNullOrEmpty(addrbookKey))
            {
                lock (m_MandatoryFieldsMaskDict)
                {
                    if (!m_MandatoryFieldsMaskDict.ContainsKey(addrbookKey))
                    {
                        m_MandatoryFieldsMaskDict.Add(addrbookKey, new MandatoryFieldMask());
                    }

                    mandatoryFieldMask = m_MandatoryFieldsMaskDict[addrbookKey];
                }
            }

            return mandatoryFieldMask;
        }

        #endregion

        /// <summary>
        /// Being static, one dictionary serves every Individual in the process.
        /// GetMandatoryMaskEntry adds entries and CheckMandatoryFields reads them, both under a
        /// lock on this dictionary.
        /// </summary>
        internal static Dictionary<string, MandatoryFieldMask> m_MandatoryFieldsMaskDict = new Dictionary<string, MandatoryFieldMask>();
    }
}
