using System;
using System.Collections;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using BridaTix;

namespace Valraria.Data
{
    /*========================================================================
        * CLASS UserList -
        *=======================================================================*/
    [Serializable()]
    public class UserList : CollectionBase, IDisposable
    {
        /*-------------------------------------------------------------------------
            * Constructors and destructors.
            *-----------------------------------------------------------------------*/
        public UserList()
        {
        } // UserList::UserList

        /*-------------------------------------------------------------------------
            * Member functions.
            *-----------------------------------------------------------------------*/

        /*--------------------------------------------------------------------- 
            * Description:  
            *      Add a new User to the UserList. 
            *      Note - this calls CollectionBase's Add method.
            * 
            * Parameters:   
            *      pUser - [in] User to add to the UserList.
            * 
            * Return:       
            *      index of the User added (0 = first element of the list)
            * 
            * Exceptions:   
            *      None.
            *-------------------------------------------------------------------*/
        public int Add(User pUser)
        {
            return List.Add(pUser);
        }

        /*--------------------------------------------------------------------- 
            * Description:  
            *      Remove a User from the UserList. 
            *      Note - this calls CollectionBase's Remove method.
            * 
            * Parameters:   
            *      iIndex - [in] index of item to remove from the UserList.
            * 
            * Return:       
            *      None.
            * 
            * Exceptions:   
            *      OverflowException - iIndex is less than 0 or greater than 
            *              (Count-1).
            *-------------------------------------------------------------------*/
        public void Remove(int iIndex)
        {
            // The index is checked here, so an out-of-range value raises OverflowException rather
            // than the exception RemoveAt would throw.
            if ((iIndex > (Count - 1)) || (iIndex < 0))
                throw new OverflowException("MxOutOfRange");
            List.RemoveAt(iIndex);
        } // UserList::Remove

        /*--------------------------------------------------------------------- 
            * Description:  
            *      Insert the passed value into the UserList at the 
            *      specified index. 
            *      Note - this calls CollectionBase's Insert method.
            * 
            * Parameters:   
            *      index - the index to insert the value in to (0-based)
            *      value - User to insert into the UserList.
            * 
            * Return:       
            *      None.
            * 
            * Exceptions:   
            *      None.
            *-------------------------------------------------------------------*/
        public void Insert(int index, User value)
        {
            List.Insert(index, value);
        } // UserList::Insert

        /*--------------------------------------------------------------------- 
            * Description:  
            *      Update the UserList at the specified index with the passed 
            *      value. 
            * 
            * Parameters:   
            *      index - the index to update the value for in the UserList 
            *              (0-based)
            *      value - User to update the spcified index in the UserList.
            * 
            * Return:       
            *      None.
            * 
            * Exceptions:   
            *      None.
            *-------------------------------------------------------------------*/
        public void SetItem(int index, User value)
        {
            List[index] = value;
        } // UserList::SetItem

        /*--------------------------------------------------------------------- 
            * Description:  
            *      Retrieve a User's information from the UserList based on the
            *      User's Key.
            * 
            * Parameters:   
            *      sKey - [in] the ValrariaKey for the user of interest.
            * 
            * Return:       
            *      User object containing the Users's information.
            * 
            * Exceptions:   
            *      MxFindObjectException - no User in the list has the key.
            *-------------------------------------------------------------------*/
        public User GetItem(string sKey)
        {
            /* Loop over the items until we find the "key" */
            User pUser = null;
            for (int i = 0; i < List.Count; i++)
            {
                User pItem = List[i] as User;
                // CompareTo is culture-sensitive, and every element must be non-null. The first
                // match wins, so a later item with the same key is never returned.
                if (pItem.m_key.ToString().CompareTo(sKey) == 0)
                {
                    pUser = pItem;
                    break;
                }
            }
            // Not finding the key throws rather than returning null, so callers need no null
            // check.
            if (pUser == null)
                throw new MxFindObjectException(sKey);
            return pUser;
        } // UserList::GetItem

        /*--------------------------------------------------------------------- 
            * Description:  
            *      Indexer that retrieves a User's information from the UserList 
            *      based on the value of the User's Key.
            * 
            * Parameters:   
            *      sKey - [in] the ValrariaKey for the user of interest.
            * 
            * Return:       
            *      User object containing the Users's information.
            * 
            * Exceptions:   
            *      MxFindObjectException - no User in the list has the key.
            *-------------------------------------------------------------------*/
        public User this[string sKey]
        {
            get
            {
                return (GetItem(sKey));
            }
        } // UserList::GetItem

        /*--------------------------------------------------------------------- 
            * Description:  
            *      Indexer that retrieves a User's information from the UserList 
            *      based on its position.
            * 
            * Parameters:   
            *      index - the index to retrieve/update for/at in the UserList 
            *              (0-based)
            * 
            * Return:       
            *      User object containing the sUsers's information.
            * 
            * Exceptions:   
            *      ArgumentOutOfRangeException - index is less than 0 or 
            *              not less than Count.
            *-------------------------------------------------------------------*/
        public User this[int index]
        {
            get
            {
                // Add, Insert and the setters take only User values, so this cast returns the
                // stored object.
                return (List[index] as User);
            }
            set
            {
                List[index] = value;
            }
        } // UserList::this[int]

        /*--------------------------------------------------------------------- 
            * Description:  
            *      Dispose of this object.
            * 
            * Parameters:   
            *      None.
            * 
            * Return:       
            *      None.
            * 
            * Exceptions:   
            *      None.
            *-------------------------------------------------------------------*/
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool bDisposing)
        {
            /* No resources of its own to release. */
        }

        public void Dispose()
        {
            Dispose(true);
            // There is no finalizer work left to do after an explicit Dispose.
            GC.SuppressFinalize(this);
        }
    } /* UserList */

    /*========================================================================
        * CLASS Address - Class containing fields and functions for 
        *             communication with a Valraria dataset's Address file.
        *=======================================================================*/
    [Serializable()]
    public class Address : MxAbObject
    {
        /*-------------------------------------------------------------------------
            * Unique data members for this class.
            *-----------------------------------------------------------------------*/
        /*Name/Description/Location record field. (Address & Location Only) */
        public MxString Description;

        /*Client ID (Address & Location Only) */
        internal MxString ClientId;

        /*Contact or Site number (Address & Location Only) */
        internal MxInteger ContactNumber;

        /*Address 1 */
        public MxString AddressLine1;

        /*Address 2 */
        public MxString AddressLine2;

        /*City */
        public MxString City;

        /*State or Province */
        public MxString StateProvince;

        /*Postal/Zip code */
        public MxString ZipCode;

        /*Country full name or ISO-3166 2 character country code */
        public MxString Country;

        /*Geographical latitude X.9999999, [-90.0 to 90.0] */
        public MxDouble Latitude;

        /*Geographical longitude X.9999999, [-180.0 to 180.0] */
        public MxDouble Longitude;
        /*------------------------------------------------------------------------*/

        /*-------------------------------------------------------------------------
            * Constructors and destructors.
            *-----------------------------------------------------------------------*/
        internal Address(string sParentKey, [MarshalAs(UnmanagedType.U1)] bool bIsChildObject)
            : base(bIsChildObject)
        {
            // The flag is set only after every step succeeds. If Reset or the key parsing throws,
            // the finally block disposes the base object before the exception leaves the
            // constructor, so a half-built object does not keep base resources.
            var anonymousHandlerInvoked = false;
            try
            {
                Reset();
                // This throws MxKeyTypeException when the key is not for ADDRESS, CONTACT, CLIENT
                // or CLIENT_COMPANY. In that case the base object is disposed in the finally
                // block.
                SetValrariaAddressKey(sParentKey);
                anonymousHandlerInvoked = true;
            }
            finally
            {
                if (!anonymousHandlerInvoked)
                {
                    base.Dispose(true);
                }
            }
        }

        internal Address([MarshalAs(UnmanagedType.U1)] bool bIsChildObject)
            : base(bIsChildObject)
        {
            // Same cleanup rule as the constructor above, with no parent key to parse.
            var anonymousHandlerInvoked = false;
            try
            {
                Reset();
                anonymousHandlerInvoked = true;
            }
            finally
            {
                if (!anonymousHandlerInvoked)
                {
                    base.Dispose(true);
                }
            }
        }

        public Address(string sParentKey)
        {
            // Public form of the parent-key constructor, using the default base constructor. The
            // same cleanup happens if a step fails.
            var anonymousHandlerInvoked = false;
            try
            {
                Reset();
                SetValrariaAddressKey(sParentKey);
                anonymousHandlerInvoked = true;
            }
            finally
            {
                if (!anonymousHandlerInvoked)
                {
                    base.Dispose(true);
                }
            }
        }

        public Address()
        {
            // Public form of the empty constructor. The base object is disposed if Reset throws.
            var anonymousHandlerInvoked = false;
            try
            {
                Reset();
                anonymousHandlerInvoked = true;
            }
            finally
            {
                if (!anonymousHandlerInvoked)
                {
                    base.Dispose(true);
                }
            }
        }

        /*-------------------------------------------------------------------------
            * Create the fields or clear their values.
            *-----------------------------------------------------------------------*/
        public void Reset()
        {
            /* 
            ** If the fields have not already been initialized...
            */
            if (Description == null)
            {
                /* Populate field labels? */
                Description = new MxString("ADM_ALT_DESCRIPTION", (populateFieldLabels) ? "" : "", 1, 79, true);
                FieldList.Add(Description);
            }
            else
            {
                Description.m_sValue = "";
            }

            if (ClientId == null)
            {
                ClientId = new MxString("ADM_CLIENT_ID", (populateFieldLabels) ? "" : "", 0, 60, true);
                FieldList.Add(ClientId);
            }
            else
            {
                ClientId.m_sValue = "";
            }

            if (ContactNumber == null)
            {
                // The contact number field allows 60000 to 64000. Reset still clears it to 0, so a
                // reset record holds a value outside that range until a key or database object
                // fills it.
                ContactNumber = new MxInteger("ADM_CONTACT_NUMBER", (populateFieldLabels) ? "" : "",
                    /*min*/60000, /*max*/64000, false);
                FieldList.Add(ContactNumber);
            }
            else
            {
                ContactNumber.m_iValue = 0;
            }

            if (AddressLine1 == null)
            {
                // The logical name keeps the ADM_ALT prefix, while the database column is the bare
                // name set just below.
                AddressLine1 = new MxString("ADM_ALT_ADDRLINE_1", (populateFieldLabels) ? "" : "", 0, 79, true);
                /* Because the fields don't start with "ADM_ALT", 
                    * need to override physical name */
                AddressLine1.m_PhysicalName = "ADDRLINE_1";
                FieldList.Add(AddressLine1);
            }
            else
            {
                AddressLine1.m_sValue = "";
            }

            if (AddressLine2 == null)
            {
                AddressLine2 = new MxString("ADM_ALT_ADDRLINE_2", (populateFieldLabels) ? "" : "", 0, 79, true);
                /* Because the fields don't start with "ADM_ALT", 
                    * need to override physical name */
                AddressLine2.m_PhysicalName = "ADDRLINE_2";
                FieldList.Add(AddressLine2);
            }
            else
            {
                AddressLine2.m_sValue = "";
            }

            if (City == null)
            {
                City = new MxString("ADM_ALT_CITY", (populateFieldLabels) ? "" : "", 0, 79, true);
                /* Because the fields don't start with "ADM_ALT", 
                    * need to override physical name */
                City.m_PhysicalName = "CITY";
                FieldList.Add(City);
            }
            else
            {
                City.m_sValue = "";
            }

            if (StateProvince == null)
            {
                StateProvince = new MxString("ADM_ALT_STATEPROVINCE", (populateFieldLabels) ? "" : "", 0, 79, true);
                /* Because the fields don't start with "ADM_ALT", 
                    * need to override physical name */
                StateProvince.m_PhysicalName = "PROVINCE";
                FieldList.Add(StateProvince);
            }
            else
            {
                StateProvince.m_sValue = "";
            }

            if (ZipCode == null)
            {
                ZipCode = new MxString("ADM_ALT_ZIPCODE", (populateFieldLabels) ? "" : "", 0, 79, true);
                /* Because the fields don't start with "ADM_ALT", 
                    * need to override physical name */
                ZipCode.m_PhysicalName = "ZIPCODE";
                FieldList.Add(ZipCode);
            }
            else
            {
                ZipCode.m_sValue = "";
            }

            if (Country == null)
            {
                // Country, Latitude and Longitude use ADM_ names without ALT, but they still get
                // an explicit physical name, the same as the ALT fields.
                Country = new MxString("ADM_COUNTRY", (populateFieldLabels) ? "" : "", 0, 79, true);
                /* Because the fields don't start with "ADM_ALT", 
                    * need to override physical name */
                Country.m_PhysicalName = "COUNTRY";
                FieldList.Add(Country);
            }
            else
            {
                Country.m_sValue = "";
            }

            if (Latitude == null)
            {
                // Coordinates are limited to plus or minus 90 for latitude and plus or minus 180
                // for longitude, with 6 decimal places.
                Latitude = new MxDouble("ADM_LATITUDE", (populateFieldLabels) ? "" : "",
                    /*min*/-90.0, /*max*/90.0, 6, true);
                /* Because the fields don't start with "ADM_ALT", 
                    * need to override physical name */
                Latitude.m_PhysicalName = "LATITUDE";
                FieldList.Add(Latitude);
            }
            else
            {
                Latitude.m_dValue = 0.0;
            }

            if (Longitude == null)
            {
                Longitude = new MxDouble("ADM_LONGITUDE", (populateFieldLabels) ? "" : "",
                    /*min*/-180.0, /*max*/180.0, 6, true);
                /* Because the fields don't start with "ADM_ALT", 
                    * need to override physical name */
                Longitude.m_PhysicalName = "LONGITUDE";
                FieldList.Add(Longitude);
            }
            else
            {
                Longitude.m_dValue = 0.0;
            }

            /* Non-dynamic data member initialization */
            Description.m_bMandatory = true;
            // These settings run on every Reset, not only when a field is first created. This
            // re-applies them after a field's state has been changed elsewhere.
            City.m_iOptionListId = (int)OptionListID.OPTIONLIST_AB_CITY;
            StateProvince.m_iOptionListId =
                (int)OptionListID.OPTIONLIST_AB_STATEPROVINCE;
            Country.m_iOptionListId = (int)OptionListID.OPTIONLIST_AB_COUNTRY;

            // The key is cleared here. A loaded record gets its key from BuildKey, and a record
            // built from a parent key keeps this empty key value until BuildKey or ResetKey runs.
            m_key.ObjectName = "ADDRESS";
            m_key.Value = "";
        } // Address::Reset

        /*-------------------------------------------------------------------------
            * Load the fields from an account object
            *-----------------------------------------------------------------------*/
        [return: MarshalAs(UnmanagedType.U1)]
        internal bool FromAccountObject(BridaTix.IAccount pObject)
        {
            /* Set Data Members */
            if (pObject.Address_Id != 0 || pObject.Contact_Number >= 60000)
            {
                // The description is taken only for an account with an address id, or with a
                // contact number of 60000 or more. Otherwise the description is blanked and locked
                // against edits.
                Description.m_sValue = pObject.Alt_Description;
            }
            else
            {
                // This lock is never cleared by a later load or by Reset. A record reused for
                // another account keeps its description read-only.
                Description.m_bModifiable = false;
                Description.m_sValue = "";
            }
            ClientId.m_sValue = pObject.Client_Id;
            // The contact number is filled from Address_Id, not from the account's Contact_Number.
            ContactNumber.m_iValue = pObject.Address_Id;
            AddressLine1.m_sValue = pObject.Alt_Address_Line_1;
            AddressLine2.m_sValue = pObject.Alt_Address_Line_2;
            City.m_sValue = pObject.Alt_City;
            StateProvince.m_sValue = pObject.Alt_State_Province;
            ZipCode.m_sValue = pObject.Alt_Zip_Code;
            Country.m_sValue = pObject.Alt_Country;
            Latitude.m_dValue = pObject.Alt_Latitude;
            Longitude.m_dValue = pObject.Alt_Longitude;
            /* Build Key */
            BuildKey();
            return true;
        } // Address::FromAccountObject

        /*-------------------------------------------------------------------------
            * Load the fields from an address object
            *-----------------------------------------------------------------------*/
        [return: MarshalAs(UnmanagedType.U1)]
        internal bool FromAddressObject(BridaTix.IAddress pObject)
        {
            /* Set Data Members */
            if (pObject.Contact_Number != 0)
            {
                // A zero contact number means there is no named address, so the description is
                // blanked and made read-only.
                Description.m_sValue = pObject.Name;
            }
            else
            {
                Description.m_bModifiable = false;
                Description.m_sValue = "";
            }
            ClientId.m_sValue = pObject.Client_Id;
            ContactNumber.m_iValue = pObject.Contact_Number;
            AddressLine1.m_sValue = pObject.Address_Line_1;
            AddressLine2.m_sValue = pObject.Address_Line_2;
            City.m_sValue = pObject.City;
            StateProvince.m_sValue = pObject.State_Province;
            ZipCode.m_sValue = pObject.Zip_Code;
            Country.m_sValue = pObject.Country;
            Latitude.m_dValue = pObject.Latitude;
            Longitude.m_dValue = pObject.Longitude;
            /* Build Key */
            BuildKey();
            return true;
        } // Address::FromAddressObject

        /*-------------------------------------------------------------------------
            * Write the fields to an address object
            *-----------------------------------------------------------------------*/
        [return: MarshalAs(UnmanagedType.U1)]
        internal virtual bool ToAddressObject(IAddress pObject,
            [MarshalAs(UnmanagedType.U1)] bool bOnlySetMandatoryFields, ref bool bFieldLengthsModified)
        {
            // This runs before the flag is reset below, so filling in a default description is not
            // counted as a length change.
            if (ContactNumber.m_iValue > 0)
            {
                /* An address with a contact number needs a Description. */
                if (Description.m_sValue.Length < 1)
                {
                    // An empty description on a numbered contact is replaced by the field's
                    // minimum value, because the database object needs a name there.
                    Description.SetValueToMinimumValue();
                }
            }
            // The flag starts false and every MxSet call below can only turn it on. After the call
            // it is true if any value was changed to fit its field.
            bFieldLengthsModified = false;
            // The name is written in mandatory-only mode, or when this record has a contact
            // number of 60000 or more. It is tested on this record, not on the target object.
            if (bOnlySetMandatoryFields || ContactNumber.m_iValue >= 60000)
            {
                if (FieldPublicEqual(pObject.Name, Description.m_sValue, ref bFieldLengthsModified))
                {
                    pObject.Name = Description.m_sValue;
                }
            }

            // In mandatory-only mode the contact number of the target object is left as it is.
            if (!bOnlySetMandatoryFields)
            {
                /* Do not set if the value has not changed.
                    * This is crucial to FILEMAN FILEIMP where we rely on a
                    * comparison of old vs. new value to build further XML. */
                if (FieldPublicEqual(pObject.Contact_Number, ContactNumber.m_iValue, ref bFieldLengthsModified))
                {
                    pObject.Contact_Number = ContactNumber.m_iValue;
                }
            }

            // Each property is assigned only when MxSet reports that it must be. The MxSet call
            // receives the current and new values and may adjust the value held in this record.
            if (FieldPublicEqual(pObject.Client_Id, ClientId.m_sValue, ref bFieldLengthsModified))
            {
                pObject.Client_Id = ClientId.m_sValue;
            }

            if (FieldPublicEqual(pObject.Address_Line_1, AddressLine1.m_sValue, ref bFieldLengthsModified))
            {
                pObject.Address_Line_1 = AddressLine1.m_sValue;
            }

            if (FieldPublicEqual(pObject.Address_Line_2, AddressLine2.m_sValue, ref bFieldLengthsModified))
            {
                pObject.Address_Line_2 = AddressLine2.m_sValue;
            }

            if (FieldPublicEqual(pObject.City, City.m_sValue, ref bFieldLengthsModified))
            {
                pObject.City = City.m_sValue;
            }

            if (FieldPublicEqual(pObject.State_Province, StateProvince.m_sValue, ref bFieldLengthsModified))
            {
                pObject.State_Province = StateProvince.m_sValue;
            }

            if (FieldPublicEqual(pObject.Zip_Code, ZipCode.m_sValue, ref bFieldLengthsModified))
            {
                pObject.Zip_Code = ZipCode.m_sValue;
            }

            if (FieldPublicEqual(pObject.Country, Country.m_sValue, ref bFieldLengthsModified))
            {
                pObject.Country = Country.m_sValue;
            }

            if (FieldPublicEqual(pObject.Latitude, Latitude.m_dValue, ref bFieldLengthsModified))
            {
                pObject.Latitude = Latitude.m_dValue;
            }

            if (FieldPublicEqual(pObject.Longitude, Longitude.m_dValue, ref bFieldLengthsModified))
            {
                pObject.Longitude = Longitude.m_dValue;
            }

            return true;
        } // Address::ToAddressObject

        /*-------------------------------------------------------------------------
            * Establish an AddressKey in String format
            *-----------------------------------------------------------------------*/
        public static string ToAddressKey(string clientId,
            int addressNumber)
        {
            return (BuildMxKey(clientId, addressNumber));
        }

        /*-------------------------------------------------------------------------
            * Get a ClientID and Address Number from a KeyString
            *-----------------------------------------------------------------------*/
        public static string GetFromKey(string key, ref int number)
        {
            // Any failure returns null instead of throwing, whether the key cannot be parsed or
            // its second value is not a number.
            try
            {
                var mk1 = new MxKey(key);
                // The number is written only for an ADDRESS key. For any other key type the
                // caller's number stays unchanged, but Value1 is still returned.
                if (mk1.IsForObject("ADDRESS"))
                {
                    number = Convert.ToInt32(mk1.Value2);
                }
                return mk1.Value1;
            }
            catch (Exception)
            {
                return null;
            }
        }
        /*-------------------------------------------------------------------------
        * Set the client ID and contact number from the key supplied in the
        * constructor.
        *-----------------------------------------------------------------------*/
        private void SetValrariaAddressKey(string sKey)
        {
            var mk = new MxKey(sKey);
            // A CONTACT, CLIENT or CLIENT_COMPANY key is accepted as a parent. The client id
            // becomes read-only, and the number is taken from the key's second value.
            if (mk.IsForObject("ADDRESS") || mk.IsForObject("CONTACT") || mk.IsForObject("CLIENT") ||
                mk.IsForObject("CLIENT_COMPANY"))
            {
                ClientId.m_sValue = mk.Value1;
                ClientId.m_bModifiable = false;
                ContactNumber.m_iValue = Convert.ToInt32(mk.Value2);
            }
            else
            {
                // When this throws, the contact number below is never locked.
                throw new MxKeyTypeException(sKey);
            }
            /* Can't modify Contact Number */
            ContactNumber.m_bModifiable = false;
        } // Address::SetValrariaKey

        /* Simple key builder: "ADDRESS" with "clientId@contactNumber" */
        internal static string BuildMxKey(string clientId, int contactNumber)
        {
            // Example: clientId "C100" with contactNumber 60001 gives the value "C100@60001" under
            // object name ADDRESS. A null clientId throws at ToString.
            var key = new MxKey();
            key.ObjectName = "ADDRESS";
            key.Value = clientId.ToString() + MxKey.DELIM + Convert.ToString(contactNumber);
            return key.ToString();
        }

        /*-------------------------------------------------------------------------
            * Set the key of this object to its current values
            *-----------------------------------------------------------------------*/
        internal void BuildKey()
        {
            m_key.ObjectName = "ADDRESS";
            // The same "clientId@number" layout as BuildMxKey, so keys built by either method
            // compare equal in GetItem.
            m_key.Value = ClientId.ToString() + MxKey.DELIM + ContactNumber.ToString();
        } // Address::BuildKey

        /*-------------------------------------------------------------------------
            * Prime a BridaTix.IAddress from this object's key
            *-----------------------------------------------------------------------*/
        internal void GetAddressObject(ref BridaTix.IAddress addr)
        {
            // The object's current key is used. Call BuildKey first if the fields have changed
            // since the key was last set.
            GetAddressObject(ref addr, m_key.ToString());
        }

        /*-------------------------------------------------------------------------
        * Prime a IAddress identified by its MxKey
        *-----------------------------------------------------------------------*/
        internal static void GetAddressObject(ref BridaTix.IAddress addr, string key)
        {
            var pmaKey = new MxKey(key);
            // Only an ADDRESS key sets the contact number. For the three parent key types only
            // Client_Id is written, and Contact_Number on the object keeps its previous value.
            if (pmaKey.IsForObject("ADDRESS"))
            {
                addr.Client_Id = pmaKey.Value1;
                addr.Contact_Number = Convert.ToInt32(pmaKey.Value2);
            }
            else if (!pmaKey.IsForObject("CONTACT") &&
                     !pmaKey.IsForObject("CLIENT") &&
                     !pmaKey.IsForObject("CLIENT_COMPANY"))
            {
                throw new MxKeyTypeException(key);
            }
            else
            {
                addr.Client_Id = pmaKey.Value1;
            }
        } // Address::GetAddressObject

        /*-------------------------------------------------------------------------
        * Reset key from existing parameters
        *-----------------------------------------------------------------------*/
        public override void ResetKey(string sKey)
        {
            var mk = new MxKey(sKey);
            // Unlike the constructor, only an ADDRESS key is accepted here, and the key is rebuilt
            // from the new values.
            if (mk.IsForObject("ADDRESS"))
            {
                ClientId.m_sValue = mk.Value1;
                ContactNumber.m_iValue = Convert.ToInt32(mk.Value2);
                BuildKey();
            }
            else
            {
                throw new MxKeyTypeException(sKey);
            }
        } // Address::ResetKey

        /*-------------------------------------------------------------------------
            * Dispose of this object's managed and unmanaged resources
            *-----------------------------------------------------------------------*/
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool bDisposing)
        {
            // When disposing, the base object is disposed in the finally block, and then the
            // method returns so base.Dispose is not called a second time with false.
            if (bDisposing)
            {
                try
                {
                    /* No resources of its own to release. */
                }
                finally
                {
                    base.Dispose(true);
                }
                return;
            }
            // Finalizer path, where only the base object's unmanaged cleanup runs.
            base.Dispose(false);
        } // Address::Dispose
    } /* Address */

    /*========================================================================
        * CLASS AddressList 
        *=======================================================================*/
    [Serializable()]
    public class AddressList : CollectionBase, IDisposable
    {
        /*-------------------------------------------------------------------------
            * Constructors and destructors.
            *-----------------------------------------------------------------------*/
        public AddressList()
        {
        } // AddressList::AddressList

        /*-------------------------------------------------------------------------
        * Member functions.
        *-----------------------------------------------------------------------*/

        /*--------------------------------------------------------------------- 
            * Description:  
            *      Add a new Address to the AddressList. 
            *      Note - this calls CollectionBase's Add method.
            * 
            * Parameters:   
            *      pAddress - [in] Address to add to the AddressList.
            * 
            * Return:       
            *      index of the Address added (0 = first element of the list)
            * 
            * Exceptions:   
            *      None.
            *-------------------------------------------------------------------*/
        public int Add(Address pAddress)
        {
            return List.Add(pAddress);
        }

        /*--------------------------------------------------------------------- 
            * Description:  
            *      Remove a Address from the AddressList. 
            *      Note - this calls CollectionBase's Remove method.
            * 
            * Parameters:   
            *      iIndex - [in] index of item to remove from the AddressList.
            * 
            * Return:       
            *      None.
            * 
            * Exceptions:   
            *      OverflowException - iIndex is less than 0 or greater than 
            *              (Count-1).
            *-------------------------------------------------------------------*/
        public void Remove(int iIndex)
        {
            // The index is checked here, so an out-of-range value raises OverflowException rather
            // than the exception RemoveAt would throw.
            if ((iIndex > (Count - 1)) || (iIndex < 0))
                throw new OverflowException("MxOutOfRange");
            List.RemoveAt(iIndex);
        } // AddressList::Remove

        /*--------------------------------------------------------------------- 
            * Description:  
            *      Insert the passed value into the AddressList at the 
            *      specified index. 
            *      Note - this calls CollectionBase's Insert method.
            * 
            * Parameters:   
            *      index - the index to insert the value in to (0-based)
            *      value - Address to insert into the AddressList.
            * 
            * Return:       
            *      None.
            * 
            * Exceptions:   
            *      None.
            *-------------------------------------------------------------------*/
        public void Insert(int index, Address value)
        {
            List.Insert(index, value);
        } // AddressList::Insert

        /*--------------------------------------------------------------------- 
            * Description:  
            *      Update the AddressList at the specified index with the passed 
            *      value. 
            * 
            * Parameters:   
            *      index - the index to update the value for in the AddressList 
            *              (0-based)
            *      value - Address to update the spcified index in the AddressList.
            * 
            * Return:       
            *      None.
            * 
            * Exceptions:   
            *      None.
            *-------------------------------------------------------------------*/
        public void SetItem(int index, Address value)
        {
            List[index] = value;
        } // AddressList::SetItem

        /*--------------------------------------------------------------------- 
            * Description:  
            *      Retrieve a Address's information from the AddressList based on the
            *      Address's Key.
            * 
            * Parameters:   
            *      sKey - [in] the ValrariaKey for the address of interest.
            * 
            * Return:       
            *      Address object containing the Addresss's information.
            * 
            * Exceptions:   
            *      MxFindObjectException - no Address in the list has the key.
            *-------------------------------------------------------------------*/
        public Address GetItem(string sKey)
        {
            /* Loop over the items until we find the "key" */
            Address pAddress = null;
            for (int i = 0; i < List.Count; i++)
            {
                Address pItem = List[i] as Address;
                // Keys are compared in BuildKey's "clientId@number" form under ADDRESS. Every
                // element must be non-null, and the first match wins.
                if (pItem.m_key.ToString().CompareTo(sKey) == 0)
                {
                    pAddress = pItem;
                    break;
                }
            }
            // Not finding the key throws rather than returning null.
            if (pAddress == null)
                throw new MxFindObjectException(sKey);
            return pAddress;
        } // AddressList::GetItem

        /*--------------------------------------------------------------------- 
            * Description:  
            *      Indexer that retrieves a Address's information from the AddressList 
            *      based on the value of the Address's Key.
            * 
            * Parameters:   
            *      sKey - [in] the ValrariaKey for the address of interest.
            * 
            * Return:       
            *      Address object containing the Addresss's information.
            * 
            * Exceptions:   
            *      MxFindObjectException - no Address in the list has the key.
            *-------------------------------------------------------------------*/
        public Address this[string sKey]
        {
            get
            {
                return (GetItem(sKey));
            }
        } // AddressList::GetItem

        /*--------------------------------------------------------------------- 
            * Description:  
            *      Indexer that retrieves a Address's information from the AddressList 
            *      based on its position.
            * 
            * Parameters:   
            *      index - the index to retrieve/update for/at in the AddressList 
            *              (0-based)
            * 
            * Return:       
            *      Address object containing the sAddresss's information.
            * 
            * Exceptions:   
            *      ArgumentOutOfRangeException - index is less than 0 or 
            *              not less than Count.
            *-------------------------------------------------------------------*/
        public Address this[int index]
        {
            get
            {
                return (List[index] as Address);
            }
            set
            {
                List[index] = value;
            }
        } // AddressList::this[int]

        /*--------------------------------------------------------------------- 
            * Description:  
            *      Dispose of this object.
            * 
            * Parameters:   
            *      None.
            * 
            * Return:       
            *      None.
            * 
            * Exceptions:   
            *      None.
            *-------------------------------------------------------------------*/
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool bDisposing)
        {
            /* No resources of its own to release. */
        }

        public void Dispose()
        {
            Dispose(true);
            // There is no finalizer work left to do after an explicit Dispose.
            GC.SuppressFinalize(this);
        }
    } /* AddressList */
}
