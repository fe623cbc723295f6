using System;
using BridaTix;
using System.Runtime.InteropServices;              // needed by COMException
using System.Runtime.ExceptionServices;            // needed for HandleProcessCorruptedStateExceptions
using System.Collections;

namespace Valraria.Data
{
    /// <summary>
    ///      Class that represents the CustomChildList. The implementation is pretty much the same as
    ///      a regular CollectionBase with the addition of two 'Retrieve' methods.
    /// </summary>
    public class CustomChildList : CollectionBase, IDisposable
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public CustomChildList()
            : base()
        {
        }

        /// <summary>
        /// Dispose() calls Dispose(true)
        /// </summary>
        public void Dispose()
        {
            Dispose(true);

            // take yourself off the Finalization queue 
            // to prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);
        } // Dispose()

        /// <summary>
        /// Clear garbage
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Release the managed resources you added in this derived class here.
            }
        } // Dispose(bool disposing)

        /// <summary>
        /// Add an item to the list.
        /// </summary>
        /// <param name="pCustomChild">A CustomChild object.</param>
        /// <returns>The index of the new item.</returns>
        public int Add(CustomChild pCustomChild)
        {
            return List.Add(pCustomChild);
        } // Add()    

        /// <summary>
        /// Removes a CustomChild object from the list at a given index.
        /// </summary>
        /// <param name="iIndex">The index to remove the object from.</param>
        public void Remove(int iIndex)
        {
            // The loop only checks that iIndex is within 0..Count-1. An index outside that range
            // throws OverflowException, not the usual ArgumentOutOfRangeException.
            for (int i = 0; i <= Count - 1; i++)
            {
                if (iIndex == i)
                {
                    List.RemoveAt(iIndex);
                    return;
                }
            }
            throw new OverflowException("A CustomChildList item with that index does not exist.");
        } // Remove()

        /// <summary>
        /// Insert a CustomChild object at a given index position in the array.
        /// </summary>
        /// <param name="index">The index position of where to insert the new CustomChild object.</param>
        /// <param name="value">The CustomChild object to be inserted into the array. </param>
        public void Insert(Int32 index, CustomChild value)
        {
            List.Insert(index, value);
        } // Insert()

        /// <summary>
        ///  Set an item by index with the new value.
        /// </summary>
        /// <param name="index">The index of which item to change. Zero relative.</param>
        /// <param name="value">The new value for the CustomChild object at the given index into the array.</param>
        public void SetItem(Int32 index, CustomChild value)
        {
            List[index] = value;
        } // SetItem()

        /// <summary>
        /// Get an item by its key value. (Key is defined below.)
        /// </summary>
        /// <param name="sKey">The key of the CustomChild</param>
        public CustomChild GetItem(String sKey)
        {
            CustomChild key = null;
            for (int i = 0, loopTo = List.Count; i < loopTo; i++)
            {
                key = List[i] as CustomChild;
                // Keys are compared with the culture-sensitive CompareTo and the first match wins.
                // Any item that is not a CustomChild becomes null through the "as" cast and throws
                // here.
                if (0 == key.m_key.ToString().CompareTo(sKey))
                {
                    return key;
                }
            }
            // A key that matches no item throws MxFindObjectException instead of returning null.
            throw new MxFindObjectException(sKey);
        } // GetItem()

        /// <summary>
        /// Indexer property to retrieve CustomChild objects. You can get a CustomChild by providing its key.
        /// Key is the Child number plus the Independent number separated by a dash.
        /// </summary>
        public CustomChild this[string sKey]
        {
            get
            {
                CustomChild key = null;
                for (int i = 0, loopTo = List.Count; i < loopTo; i++)
                {
                    key = List[i] as CustomChild;
                    // Only the first matching item is returned, so a duplicate key later in the
                    // list can never be reached through this indexer.
                    if (0 == key.m_key.ToString().CompareTo(sKey)) // In a SE all records are unique (not true for an IE, though. "John Doe" could be in the list twice.)
                    {
                        return key;
                    }
                }
                throw new MxFindObjectException(sKey);
            }
        } // indexer

        /// <summary>
        /// Indexer property to retrieve and set CustomChild objects in the array item by item.
        /// </summary>
        public CustomChild this[Int32 index]
        {
            get
            {
                // An item that is not a CustomChild comes back as null instead of throwing.
                return List[index] as CustomChild;
            }
            set
            {
                List[index] = value;
            }
        } // indexer()
    }  // CustomChildList

    /// <summary>
    ///      A record of a custom child table: a row of a custom independent table (CustomId,
    ///      CustomNumber) tied to an address book entry (ParentKey). It has the same user columns
    ///      as CustomIndependent. The key is the independent number and the child record number.
    /// </summary>
    public class CustomChild : MxAbObject
    {
        internal const string KeyObjectName = "COMAB.CustomChild";

        internal MxInteger RecordId;
        public MxString ParentKey;
        public MxInteger EntityType;
        public MxString CustomId;
        public MxInteger CustomNumber;
        public MxString Owner;
        public MxString ReadAccess;
        public MxString ApplicationId;
        public MxString Name;
        public MxString Description;
        public MxString Text1, Text2, Text3, Text4;
        public MxInteger Number1, Number2, Number3, Number4, Number5, Number6, Number7, Number8;
        public MxDateTime Date1, Date2, Date3, Date4;
        public MxDouble Currency1, Currency2, Currency3, Currency4;

        public CustomChild() : base()
        {
            try
            {
                Reset();
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>A new child of the given address book entry.</summary>
        public CustomChild(string sParentKey) : this()
        {
            ParentKey.m_sValue = sParentKey;
        }

        // Creates the field on the first call and registers it in FieldList; later calls only
        // clear its value, as in CustomIndependent.Reset.
        private MxString StringField(MxString field, string name, int labelId, int max)
        {
            if (field != null) { field.m_sValue = ""; return field; }
            field = new MxString(name, populateFieldLabels && labelId != 0 ? StringLookup.coe(labelId) : "", 0, max, true);
            FieldList.Add(field);
            return field;
        }

        private MxInteger IntegerField(MxInteger field, string name, int labelId, int min, int max)
        {
            if (field != null) { field.m_iValue = 0; return field; }
            field = new MxInteger(name, populateFieldLabels && labelId != 0 ? StringLookup.coe(labelId) : "", min, max, true);
            FieldList.Add(field);
            return field;
        }

        private MxDateTime DateField(MxDateTime field, string name, int labelId)
        {
            if (field != null) { field.ValueNoCheck = ""; return field; }
            field = new MxDateTime(name, populateFieldLabels ? StringLookup.coe(labelId) : "", true, true);
            FieldList.Add(field);
            return field;
        }

        private MxDouble CurrencyField(MxDouble field, string name, int labelId)
        {
            if (field != null) { field.m_dValue = 0.0; return field; }
            field = new MxDouble(name, populateFieldLabels ? StringLookup.coe(labelId) : "", -1000000000.0, 1000000000.0, 8, true);
            FieldList.Add(field);
            return field;
        }

        public void Reset()
        {
            // The shared columns keep the names and labels CustomIndependent gives them.
            RecordId = IntegerField(RecordId, StringLookup.coe(3054), 78965, 1, 1000000);
            ParentKey = StringField(ParentKey, "ParentKey", 0, 500);
            EntityType = IntegerField(EntityType, "EntityType", 0, 0, 1000000);
            CustomId = StringField(CustomId, StringLookup.coe(78899), 78868, 60);
            CustomNumber = IntegerField(CustomNumber, StringLookup.coe(117727), 78908, 0, 59999);
            Owner = StringField(Owner, StringLookup.coe(25757), 117677, 500);
            ReadAccess = StringField(ReadAccess, StringLookup.coe(25683), 117577, 500);
            ApplicationId = StringField(ApplicationId, StringLookup.coe(117518), 117610, 24);
            Name = StringField(Name, StringLookup.coe(2801), 117532, 80);
            Description = StringField(Description, StringLookup.coe(27932), 117559, 1024);
            Text1 = StringField(Text1, StringLookup.coe(117493), 117465, 255);
            Text2 = StringField(Text2, StringLookup.coe(117399), 117499, 255);
            Text3 = StringField(Text3, StringLookup.coe(117433), 117405, 255);
            Text4 = StringField(Text4, StringLookup.coe(117339), 117439, 255);
            Number1 = IntegerField(Number1, StringLookup.coe(117375), 117345, -1000000000, 1000000000);
            Number2 = IntegerField(Number2, StringLookup.coe(117285), 117255, -1000000000, 1000000000);
            Number3 = IntegerField(Number3, StringLookup.coe(117195), 117293, -1000000000, 1000000000);
            Number4 = IntegerField(Number4, StringLookup.coe(117233), 117203, -1000000000, 1000000000);
            Number5 = IntegerField(Number5, StringLookup.coe(117143), 117241, -1000000000, 1000000000);
            Number6 = IntegerField(Number6, StringLookup.coe(117181), 117151, -1000000000, 1000000000);
            Number7 = IntegerField(Number7, StringLookup.coe(117091), 117061, -1000000000, 1000000000);
            Number8 = IntegerField(Number8, StringLookup.coe(117001), 117099, -1000000000, 1000000000);
            Date1 = DateField(Date1, StringLookup.coe(117037), 117009);
            Date2 = DateField(Date2, StringLookup.coe(116943), 117043);
            Date3 = DateField(Date3, StringLookup.coe(116977), 116949);
            Date4 = DateField(Date4, StringLookup.coe(116883), 116983);
            Currency1 = CurrencyField(Currency1, StringLookup.coe(116921), 116889);
            Currency2 = CurrencyField(Currency2, StringLookup.coe(116835), 116803);
            Currency3 = CurrencyField(Currency3, StringLookup.coe(116749), 116845);
            Currency4 = CurrencyField(Currency4, StringLookup.coe(116791), 116759);
            Owner.m_bMustBeUserOrGroupKey = true;
            Owner.m_iOptionListId = Convert.ToInt32(OptionListID.OPTIONLIST_OWNER);
            Owner.m_bOptionListExclusive = true;
            ReadAccess.m_bMustBeUserOrGroupKey = true;
            ReadAccess.m_iOptionListId = Convert.ToInt32(OptionListID.OPTIONLIST_READACCESS);
            ReadAccess.m_bOptionListExclusive = true;
            UpdateObjectKey();
        }

        /// <summary>Copies the current record into the fields; always true.</summary>
        internal bool LoadFromRecord(ICustomChild pAccessObject)
        {
            RecordId.m_iValue = pAccessObject.Record_Id;
            ParentKey.m_sValue = AbEntry.ToAbEntryKey(pAccessObject.Client_Id, pAccessObject.Client_Number);
            EntityType.m_iValue = pAccessObject.Entity_Type;
            CustomId.m_sValue = pAccessObject.Custom_Id;
            CustomNumber.m_iValue = pAccessObject.Custom_Number;
            ApplicationId.m_sValue = pAccessObject.App_Id;
            Name.m_sValue = pAccessObject.Name;
            Description.m_sValue = pAccessObject.Description;
            Text1.m_sValue = pAccessObject.Text1;
            Text2.m_sValue = pAccessObject.Text2;
            Text3.m_sValue = pAccessObject.Text3;
            Text4.m_sValue = pAccessObject.Text4;
            Number1.m_iValue = pAccessObject.Number1;
            Number2.m_iValue = pAccessObject.Number2;
            Number3.m_iValue = pAccessObject.Number3;
            Number4.m_iValue = pAccessObject.Number4;
            Number5.m_iValue = pAccessObject.Number5;
            Number6.m_iValue = pAccessObject.Number6;
            Number7.m_iValue = pAccessObject.Number7;
            Number8.m_iValue = pAccessObject.Number8;
            Date1.ValueNoCheck = pAccessObject.Date1;
            Date2.ValueNoCheck = pAccessObject.Date2;
            Date3.ValueNoCheck = pAccessObject.Date3;
            Date4.ValueNoCheck = pAccessObject.Date4;
            Currency1.m_dValue = pAccessObject.Currency1;
            Currency2.m_dValue = pAccessObject.Currency2;
            Currency3.m_dValue = pAccessObject.Currency3;
            Currency4.m_dValue = pAccessObject.Currency4;
            // Same encoding as CustomIndependent: Owner only for a private record, ReadAccess only
            // when it is also read-restricted.
            Owner.m_sValue = 0 != pAccessObject.Private ? User.GetUserKeyFromId(pAccessObject.Owner_Id) : "";
            ReadAccess.m_sValue = 0 != pAccessObject.Private && 0 != pAccessObject.ReadPriv ? User.GetUserKeyFromId(pAccessObject.ReadOnly_Id) : "";
            CustomId.m_bModifiable = false;
            CustomNumber.m_bModifiable = false;
            UpdateObjectKey();
            return true;
        }

        /// <summary>
        /// Writes the changed fields into the record; bModified tells whether any column changed.
        /// Without bAcceptFieldNull a child that has no record id yet is refused.
        /// </summary>
        internal virtual bool SaveToRecord(ICustomChild pAccessObject, bool bAcceptFieldNull, ref bool bModified)
        {
            bModified = false;
            if (!bAcceptFieldNull)
            {
                if (0 == RecordId.m_iValue)
                    return false;
                if (FieldPublicEqual(pAccessObject.Record_Id, RecordId.m_iValue, ref bModified)) pAccessObject.Record_Id = RecordId.m_iValue;
            }
            if (0 != ParentKey.m_sValue.Length)
            {
                MxKey parent = new MxKey(ParentKey.m_sValue);
                int iClientNumber = Convert.ToInt32(parent.Value2);
                if (FieldPublicEqual(pAccessObject.Client_Id, parent.Value1, ref bModified)) pAccessObject.Client_Id = parent.Value1;
                if (FieldPublicEqual(pAccessObject.Client_Number, iClientNumber, ref bModified)) pAccessObject.Client_Number = iClientNumber;
            }
            if (FieldPublicEqual(pAccessObject.Entity_Type, EntityType.m_iValue, ref bModified)) pAccessObject.Entity_Type = EntityType.m_iValue;
            if (FieldPublicEqual(pAccessObject.Custom_Id, CustomId.m_sValue, ref bModified)) pAccessObject.Custom_Id = CustomId.m_sValue;
            if (FieldPublicEqual(pAccessObject.Custom_Number, CustomNumber.m_iValue, ref bModified)) pAccessObject.Custom_Number = CustomNumber.m_iValue;
            if (FieldPublicEqual(pAccessObject.App_Id, ApplicationId.m_sValue, ref bModified)) pAccessObject.App_Id = ApplicationId.m_sValue;
            if (FieldPublicEqual(pAccessObject.Name, Name.m_sValue, ref bModified)) pAccessObject.Name = Name.m_sValue;
            if (FieldPublicEqual(pAccessObject.Description, Description.m_sValue, ref bModified)) pAccessObject.Description = Description.m_sValue;
            if (FieldPublicEqual(pAccessObject.Text1, Text1.m_sValue, ref bModified)) pAccessObject.Text1 = Text1.m_sValue;
            if (FieldPublicEqual(pAccessObject.Text2, Text2.m_sValue, ref bModified)) pAccessObject.Text2 = Text2.m_sValue;
            if (FieldPublicEqual(pAccessObject.Text3, Text3.m_sValue, ref bModified)) pAccessObject.Text3 = Text3.m_sValue;
            if (FieldPublicEqual(pAccessObject.Text4, Text4.m_sValue, ref bModified)) pAccessObject.Text4 = Text4.m_sValue;
            if (FieldPublicEqual(pAccessObject.Number1, Number1.m_iValue, ref bModified)) pAccessObject.Number1 = Number1.m_iValue;
            if (FieldPublicEqual(pAccessObject.Number2, Number2.m_iValue, ref bModified)) pAccessObject.Number2 = Number2.m_iValue;
            if (FieldPublicEqual(pAccessObject.Number3, Number3.m_iValue, ref bModified)) pAccessObject.Number3 = Number3.m_iValue;
            if (FieldPublicEqual(pAccessObject.Number4, Number4.m_iValue, ref bModified)) pAccessObject.Number4 = Number4.m_iValue;
            if (FieldPublicEqual(pAccessObject.Number5, Number5.m_iValue, ref bModified)) pAccessObject.Number5 = Number5.m_iValue;
            if (FieldPublicEqual(pAccessObject.Number6, Number6.m_iValue, ref bModified)) pAccessObject.Number6 = Number6.m_iValue;
            if (FieldPublicEqual(pAccessObject.Number7, Number7.m_iValue, ref bModified)) pAccessObject.Number7 = Number7.m_iValue;
            if (FieldPublicEqual(pAccessObject.Number8, Number8.m_iValue, ref bModified)) pAccessObject.Number8 = Number8.m_iValue;
            if (FieldPublicEqual(pAccessObject.Date1, Date1.Value, ref bModified)) pAccessObject.Date1 = Date1.Value;
            if (FieldPublicEqual(pAccessObject.Date2, Date2.Value, ref bModified)) pAccessObject.Date2 = Date2.Value;
            if (FieldPublicEqual(pAccessObject.Date3, Date3.Value, ref bModified)) pAccessObject.Date3 = Date3.Value;
            if (FieldPublicEqual(pAccessObject.Date4, Date4.Value, ref bModified)) pAccessObject.Date4 = Date4.Value;
            if (FieldPublicEqual(pAccessObject.Currency1, Currency1.m_dValue, ref bModified)) pAccessObject.Currency1 = Currency1.m_dValue;
            if (FieldPublicEqual(pAccessObject.Currency2, Currency2.m_dValue, ref bModified)) pAccessObject.Currency2 = Currency2.m_dValue;
            if (FieldPublicEqual(pAccessObject.Currency3, Currency3.m_dValue, ref bModified)) pAccessObject.Currency3 = Currency3.m_dValue;
            if (FieldPublicEqual(pAccessObject.Currency4, Currency4.m_dValue, ref bModified)) pAccessObject.Currency4 = Currency4.m_dValue;
            int iPrivate = 0 != Owner.m_sValue.Length ? 1 : 0;
            int iReadPriv = 0 != iPrivate && 0 != ReadAccess.m_sValue.Length ? 1 : 0;
            if (FieldPublicEqual(pAccessObject.Private, iPrivate, ref bModified)) pAccessObject.Private = iPrivate;
            if (FieldPublicEqual(pAccessObject.ReadPriv, iReadPriv, ref bModified)) pAccessObject.ReadPriv = iReadPriv;
            if (0 != iPrivate)
            {
                string sOwnerId = User.GetUserIdFromKey(Owner.m_sValue);
                if (FieldPublicEqual(pAccessObject.Owner_Id, sOwnerId, ref bModified)) pAccessObject.Owner_Id = sOwnerId;
            }
            if (0 != iReadPriv)
            {
                string sReadId = User.GetUserIdFromKey(ReadAccess.m_sValue);
                if (FieldPublicEqual(pAccessObject.ReadOnly_Id, sReadId, ref bModified)) pAccessObject.ReadOnly_Id = sReadId;
            }
            return true;
        }

        internal void UpdateObjectKey()
        {
            m_key.ObjectName = KeyObjectName;
            m_key.Value = CustomNumber.ToString() + StringLookup.coe(17518) + RecordId.ToString();
        }

        /// <summary>Filters the record on the independent number and child record id of the key.</summary>
        internal static void FillRecordFromKeyString(ref ICustomChild pAccessObject, string sKey)
        {
            MxKey key = new MxKey(sKey);
            if (!key.IsForObject(KeyObjectName))
                throw new MxKeyTypeException(sKey);
            pAccessObject.SubFilterStart(true, false);
            pAccessObject.Custom_Number = Convert.ToInt32(key.Value1);
            pAccessObject.Record_Id = Convert.ToInt32(key.Value2);
            pAccessObject.SubFilterEnd();
        }

        public override void ResetKey(string sKey)
        {
            MxKey key = new MxKey(sKey);
            if (!key.IsForObject(KeyObjectName))
                throw new MxKeyTypeException(sKey);
            CustomNumber.m_iValue = Convert.ToInt32(key.Value1);
            RecordId.m_iValue = Convert.ToInt32(key.Value2);
            UpdateObjectKey();
        }
    }  // CustomChild

    public class CustomAccess : MxAbAccess
    {
        /// <summary>
        /// Regardless whether its a child or an independent, the Data layer should take care of clearing the cache.
        /// </summary>
        /// <param name="pCustom"></param>
        private void ClearEntryFromCache(CustomChild pCustom)
        {
            string sAbPrefix = "";
            int iNumber = 0;
            try
            {
                // Value1 of the parent key is the address-book prefix and Value2 must parse as an
                // int. If either step throws, nothing is cleared.
                var parentKey = new MxKey(pCustom.ParentKey.m_sValue);
                sAbPrefix = parentKey.Value1;
                iNumber = int.Parse(parentKey.Value2);
            }
            catch (Exception)
            {
                sAbPrefix = ""; // this will keep us from going into the block below
                iNumber = 0;
            }
            // An empty prefix means there is no parent entry to refresh, either because parsing
            // failed or because the key had no prefix.
            if (0 < sAbPrefix.Length) // make sure it is a legit VK parent
            { 
                // A short-lived AbEntryAccess is created on the same m_pMaHost and m_sLoginString, and the using
                // block disposes it once the parent entry's modify date is refreshed.
                using (var pEntry = new AbEntryAccess(m_pMaHost, m_sLoginString))
                {
                    pEntry.UpdateOppParentModifyDate(sAbPrefix, iNumber);
                } // dispose of pEntry
            }
        } // ClearEntryFromCache()

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="pMaHost">host</param>
        /// <param name="sLoginString">MaConfig login string</param>
        public CustomAccess(IMaHost pMaHost, string sLoginString)
        {
            // If InitAbFields or either CreateObject throws, constructed stays false and the base
            // resources are released in the finally block. The exception still propagates, so a
            // half-built instance is never returned.
            bool constructed = false;
            try
            {
                InitAbFields(ref pMaHost,sLoginString);
                // The "as" casts give null if the host returns an object of another type. A null
                // field would then fail at its first use, not here.
                this.pICustomIndependent = pMaHost.CreateObject("COMAB.CustomIndependent",sLoginString) as ICustomIndependent;
                this.pICustomChild = pMaHost.CreateObject("COMAB.CustomChild",sLoginString) as ICustomChild;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    base.Dispose(true);
                }
            }
        }

        private ICustomIndependent pICustomIndependent = null;
        private ICustomChild pICustomChild = null;

        #region Misc Methods

        /// <summary>
        /// Release Maestro objects
        /// </summary>
        private void ReleaseMaestroObjects()
        {
            // Both COM objects are cleared before they are released. If Clear throws, the Release
            // calls that follow are not reached.
            this.pICustomIndependent.Clear();
            this.pICustomChild.Clear();
            MxAccess.ReleaseComObject(this.pICustomIndependent);
            MxAccess.ReleaseComObject(this.pICustomChild);
        } // ReleaseMaestroObjects()
	#endregion // misc methods

    #region Read Methods
        /// <summary>
            /// Read from the CustomIndependent table. If you want all the records to to be returned then pass in an empty string
            /// or null as the first parameter. That will read all records.
            /// </summary>
            /// <param name="sSearchString">The search argument.</param>
            /// <param name="iMaxRecords">The number of records to select. 0 (zero) returns all records.</param>
            /// <returns>A CustomIndependentList object.</returns>
        public CustomIndependentList ReadIndependentList(string sSearchString,int iMaxRecords)
        {
            var pCust = new CustomIndependentList();

            try
            {
                {
                    var withBlock = this.pICustomIndependent;
                    // The shared COM object is reused by every call on this instance. Clear drops
                    // filters and values left over from the previous operation, so it must come
                    // before any filter is set.
                    withBlock.Clear();
                    // A null or empty search string sets no filters, so every record is read.
                    if (sSearchString!=null && sSearchString.Length > 0)
                    {
                        var pSearchString = new CustomIndependentSearchString(m_pMaHost,m_sLoginString,sSearchString);
                        pSearchString.SetFilters(ref pICustomIndependent);
                    }

                    // iMaxRecords of 0 selects every matching record. When Select succeeds the
                    // first row is already current, so the do/while reads it before GetNext is
                    // ever called.
                    if (this.pICustomIndependent.Select(iMaxRecords)) // start the select
                    {
                        // A row whose LoadFromRecord returns false is skipped, not reported. The
                        // list can therefore hold fewer items than the engine returned.
                        do
                        {
                            var pCustomIndependent = new CustomIndependent();
                            pCustomIndependent.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource); // documentation tells us to initialize the object after creating it
                            if (pCustomIndependent.LoadFromRecord(this.pICustomIndependent))
                            {
                                pCust.Add(pCustomIndependent);
                            }
                        } while (this.pICustomIndependent.GetNext());
                        // EndSelect is reached only after GetNext returns false. If an exception
                        // is thrown inside the loop, the select is left open.
                        this.pICustomIndependent.EndSelect();
                    }
                    else
                    {
                        // Any event code other than 2007 means the select failed rather than found
                        // nothing. The engine's own description is passed on in the exception.
                        if (this.pICustomIndependent.GetLastEventCode() != 2007)
                        {
                            throw new MxMaAccessReadException(this.pICustomIndependent.GetLastEventDesc());
                        }
                    }
                }
            }
            catch (COMException e)
            {
                throw new MxMaAccessComException(e.ToString());
            }

            return pCust;
        } // ReadIndependentList

        /// <summary>
        /// Read from the CustomIndependent table. If you want all the records to to be returned then pass in an empty string
        /// or null as the first parameter.
        /// </summary>
        /// <param name="sSearchString">The search argument.</param>
        /// <returns>A CustomIndependentList object.</returns>
        public CustomIndependentList ReadIndependentList(string sSearchString)
        {
            return this.ReadIndependentList(sSearchString, 0);
        } // ReadIndependentList()

        /// <summary>
        /// Select everything from the CustomIndependent table.
        /// </summary>
        /// <returns>A CustomIndependentList object.</returns>
        public CustomIndependentList ReadIndependentList()
        {
            return this.ReadIndependentList("", 0);
        } // ReadIndepdentList

        /// <summary>
        /// Read from the CustomChild table. If you want all the records to to be returned then pass in an empty string
        /// or null as the first parameter. That will read all records.
        /// </summary>
        /// <param name="sSearchString">The search argument.</param>
        /// <param name="iMaxRecords">Number of records to read.</param>
        /// <returns>A CustomChildList object.</returns>
        public CustomChildList ReadChildList(string sSearchString,int iMaxRecords)
        {
            var pCust = new CustomChildList();

            try
            {
                var withBlock = this.pICustomChild;
                withBlock.Clear();
                if (sSearchString!=null && sSearchString.Length > 0)
                {
                    var pSearchString = new CustomChildSearchString(m_pMaHost,m_sLoginString,sSearchString);
                    pSearchString.SetFilters(ref pICustomChild);
                }
                // As in ReadIndependentList, 0 means no limit and event code 2007 from a failed
                // Select means an empty result.
                if (this.pICustomChild.Select(iMaxRecords)) // start the select
                {
                    do
                    {
                        var pCustomChild = new CustomChild();
						pCustomChild.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource); // documentation tells us to initialize the object after creating it
						if (pCustomChild.LoadFromRecord(this.pICustomChild))
						{
							pCust.Add(pCustomChild);
						}			 
					} while (this.pICustomChild.GetNext());
                    this.pICustomChild.EndSelect();
                }
                else
                {
                    // Only event code 2007 ("nothing found") is tolerated; any other code is
                    // raised as a read exception.
                    if (this.pICustomChild.GetLastEventCode() != 2007)
                    {
                        throw new MxMaAccessReadException(this.pICustomChild.GetLastEventDesc());
                    }
                }
            }
            catch (COMException e)
            {
                throw new MxMaAccessComException(e.ToString());
            }

            return pCust;
        } // ReadChildList()

        /// <summary>
        /// Read from the CustomChild table. If you want all the records to to be returned then pass in an empty string
        /// or null as the first parameter. That will read all records.
        /// </summary>
        /// <param name="sSearchString">The search argument.</param>
        /// <returns>A CustomChildList object.</returns>
        public CustomChildList ReadChildList(string sSearchString)
        {
            return this.ReadChildList(sSearchString, 0);
        } // ReadChildList()

        /// <summary>
        /// Reads everything from the CustomChild class.
        /// </summary>
        /// <returns>A CustomChildList object.</returns>
        public CustomChildList ReadChildList()
        {
            return this.ReadChildList("", 0);
        } // ReadChildList()
	#endregion // Read Methods

    #region Insert Methods
        /// <summary>
        /// Insert a CustomChild object into the CustomChild table.
        /// </summary>
        /// <param name="pCustomChild">The CustomChild object to insert.</param>
        public void Insert(CustomChild pCustomChild)
        {
            try
            {
                {
                    var withBlock = this.pICustomChild;
                    withBlock.Clear();
                    var bPostProps = default(bool);
                    // The second argument is true for an insert and false for an update. The
                    // returned bPostProps is not checked here, so Insert runs whenever
                    // SaveToRecord succeeds.
                    if (pCustomChild.SaveToRecord(this.pICustomChild, true, ref bPostProps))
                    {
                        if (this.pICustomChild.Insert())
                        {
                            // The object is re-read from the engine after the insert so it picks
                            // up the values the engine assigned, such as its key. The cache is
                            // cleared only once that succeeds.
                            pCustomChild.LoadFromRecord(this.pICustomChild);
                            ClearEntryFromCache(pCustomChild);
                        }
                        else
                        {
                            throw new MxMaAccessInsertException(this.pICustomChild.GetLastEventDesc());
                        }
                    }
                    else
                    {
                        throw new MxSaveObjectPropsException();
                    }
                }
            }
            catch (COMException e)
            {
                throw new MxMaAccessComException(e.ToString());
            }
        } // Insert(pCustomChild)

        /// <summary>
        /// Insert a CustomIndependnet object into the CustomIndependent table.
        /// </summary>
        /// <param name="pCustomIndependent">The CustomIndependent object to insert.</param>
        public void Insert(CustomIndependent pCustomIndependent)
        {

            try
            {
                {
                    var withBlock = this.pICustomIndependent;
                    withBlock.Clear();
                    var bPostProps = default(bool);
                    // SaveToRecord returning false means the object could not be copied into the
                    // COM record, and nothing is inserted.
                    if (pCustomIndependent.SaveToRecord(this.pICustomIndependent, true, ref bPostProps))
                    {
                        if (this.pICustomIndependent.Insert())
                        {
                            pCustomIndependent.LoadFromRecord(this.pICustomIndependent);
                        }
                        else
                        {
                            throw new MxMaAccessInsertException(this.pICustomIndependent.GetLastEventDesc());
                        }
                    }
                    else
                    {
                        throw new MxSaveObjectPropsException();
                    }
                }
            }
            catch (COMException e)
            {
                throw new MxMaAccessComException(e.ToString());
            }
        } // Insert(pCustomIndependent)
	#endregion // Insert Methods

    #region Save Methods
        /// <summary>
        /// Save the CustomChild object.
        /// </summary>
        /// <param name="pCustomChild">The CustomChild object to save.</param>
        public void Update(CustomChild pCustomChild)
        {
            try
            {
                {
                    var withBlock = this.pICustomChild;
                    withBlock.Clear();
                    string sKey = pCustomChild.m_key.ToString();
                    CustomChild.FillRecordFromKeyString(ref this.pICustomChild,sKey);
                    // The key filter narrows the select to the one record being saved. Select(1)
                    // returning false means the key matched no record, which is reported as a find
                    // failure.
                    if (this.pICustomChild.Select(1)) // if record exists then do updates, otherwise invalid input
                    {
                        var bPostProps = false;
                        if (pCustomChild.SaveToRecord(this.pICustomChild, false, ref bPostProps))
                        {
                            // SaveToRecord sets bPostProps only when some property differs from
                            // the stored record. If it stays false, Update is skipped, so the
                            // record's timestamp does not move and the cache is left alone.
                            if (bPostProps) // if there were any properties that actually changed we don't want the datetimestamp to change if nothing changed
                            {
                                if (this.pICustomChild.Update())
                                {
                                    // The object is re-read after a successful Update so it
                                    // carries any values the engine set on the write.
                                    pCustomChild.LoadFromRecord(this.pICustomChild);
                                    // The cache is cleared only after a successful write. If it
                                    // were cleared earlier, a failed update could be followed by a
                                    // reload of stale data.
                                    ClearEntryFromCache(pCustomChild);
                                }
                                else
                                {
                                    throw new MxMaAccessUpdateException(this.pICustomChild.GetLastEventDesc());
                                }
                            }
                        }
                        else
                        {
                            throw new MxSaveObjectPropsException();
                        }
                    }
                    else
                    {
                        throw new MxFindObjectException();
                    }
                }
            }
            catch (COMException e)
            {
                throw new MxMaAccessComException(e.ToString());
            }
        } // Update(pCustomChild)

        /// <summary>
        /// Save the CustomIndependent object.
        /// </summary>
        /// <param name="pCustomIndependent">The CustomIndependent object to save.</param>
        public void Update(CustomIndependent pCustomIndependent)
        {

            try
            {
                {
                    var withBlock = this.pICustomIndependent;
                    withBlock.Clear();
                    string sKey = pCustomIndependent.m_key.ToString();
                    CustomIndependent.FillRecordFromKeyString(ref this.pICustomIndependent,sKey);
                    // The single-record select confirms the key exists before any property is
                    // written. A missing record raises MxFindObjectException instead of an update
                    // failure.
                    if (this.pICustomIndependent.Select(1)) // if record exists then do updates, otherwise invalid input
                    {
                        var bPostProps = false;
                        if (pCustomIndependent.SaveToRecord(this.pICustomIndependent, false, ref bPostProps))
                        {
                            // Update runs only when bPostProps reports a real change, so an
                            // unchanged save leaves the stored timestamp as it was.
                            if (bPostProps) // if there were any properties that actually changed we don't want the datetimestamp to change if nothing changed
                            {
                                if (this.pICustomIndependent.Update())
                                {
                                    pCustomIndependent.LoadFromRecord(this.pICustomIndependent);
                                }
                                else
                                {
                                    throw new MxMaAccessUpdateException(this.pICustomIndependent.GetLastEventDesc());
                                }
                            }
                        }
                        else
                        {
                            throw new MxSaveObjectPropsException();
                        }
                    }
                    else
                    {
                        throw new MxFindObjectException();
                    }
                }
            }
            catch (COMException e)
            {
                throw new MxMaAccessComException(e.ToString());
            }
        } // Update(pCustomIndependent)
	#endregion // Save Methods

    #region Delete Methods
        /// <summary>
        /// Delete a CustomChild and CustomIndependent by its key. Key is defined as independent number plus child number. (e.x. 1_1)
        /// </summary>
        /// <param name="sKey">The key of the CustomChild object to delete.</param>
        public void Delete(string sKey)
        {

            try
            {
                var pKey = new MxKey(sKey);
                bool bValidKey = false;
                bool bDeleteChild = false;
                // The key's object type decides which table is used. A key that is neither
                // CustomIndependent nor CustomChild is rejected before any COM call is made.
                if (pKey.IsForObject("COMAB.CustomIndependent"))
                {
                    bValidKey = true;
                }
                else if (pKey.IsForObject("COMAB.CustomChild"))
                {
                    bValidKey = true;
                    bDeleteChild = true;
                }

                ((IDisposable)pKey).Dispose();

                // pKey has already been disposed at this point, so only the two flags carry its
                // result forward.
                if (!bValidKey)
                {
                    throw new MxKeyTypeException(sKey);
                }

                if (bDeleteChild)
                {
                    {
                        var withBlock1 = this.pICustomChild;
                        withBlock1.Clear();
                        CustomChild.FillRecordFromKeyString(ref this.pICustomChild,sKey);
                        // The record must be found by Select(1) before Delete is called. A missing
                        // key raises MxFindObjectException, and a refused delete raises
                        // MxMaAccessDeleteException.
                        if (this.pICustomChild.Select(1))
                        {
                            if (this.pICustomChild.Delete())
                            {
                                // Delete was success!
                            }
                            else
                            {
                                throw new MxMaAccessDeleteException();
                            }
                        }
                        else
                        {
                            throw new MxFindObjectException();
                        }
                    }
                }
                else
                {
                    {
                        var withBlock2 = this.pICustomIndependent;
                        withBlock2.Clear();
                        // A CustomIndependent key selects the independent record. Deleting through
                        // this path does not clear any cached address-book entry.
                        CustomIndependent.FillRecordFromKeyString(ref this.pICustomIndependent,sKey);

                        if (this.pICustomIndependent.Select(1))
                        {
                            if (this.pICustomIndependent.Delete())
                            {
                                // Delete was success!
                            }
                            else
                            {
                                throw new MxMaAccessDeleteException();
                            }
                        }
                        else
                        {
                            throw new MxFindObjectException();
                        }
                    }
                }
            }
            catch (COMException e)
            {
                throw new MxMaAccessComException(e.ToString());
            }
        } // Delete(key)

        /// <summary>
        /// Delete a CustomChild object.
        /// </summary>
        /// <param name="pCustomChild">The CustomChild object to delete.</param>
        public void Delete(CustomChild pCustomChild)
        {
            try
            {
                {
                    var withBlock = this.pICustomChild;
                    withBlock.Clear();
                    string sKey = pCustomChild.m_key.ToString();
                    CustomChild.FillRecordFromKeyString(ref this.pICustomChild,sKey);
                    // Unlike Update and Insert on a child, this delete does not clear the
                    // address-book cache.
                    if (this.pICustomChild.Select(1))
                    {
                        if (!this.pICustomChild.Delete())
                        {
                            throw new MxMaAccessDeleteException();
                        }
                    }
                    else
                    {
                        throw new MxFindObjectException();
                    }
                }
            }
            catch (COMException e)
            {
                throw new MxMaAccessComException(e.ToString());
            }
        } // Delete(pCustomChild)

        /// <summary>
        /// Delete a CustomIndependent object.
        /// </summary>
        /// <param name="pCustomIndependent">The CustomIndependent object to delete.</param>
        public void Delete(CustomIndependent pCustomIndependent)
        {
            try
            {
                {
                    var withBlock = this.pICustomIndependent;
                    withBlock.Clear();
                    string sKey = pCustomIndependent.m_key.ToString();
                    CustomIndependent.FillRecordFromKeyString(ref this.pICustomIndependent,sKey);
                    if (this.pICustomIndependent.Select(1))
                    {
                        if (!this.pICustomIndependent.Delete())
                        {
                            throw new MxMaAccessDeleteException();
                        }
                    }
                    else
                    {
                        throw new MxFindObjectException();
                    }
                }
            }
            catch (COMException e)
            {
                throw new MxMaAccessComException(e.ToString());
            }
        } // Delete(pCustomIndependent)
	#endregion // Delete Methods

       /// <summary>
       /// The attribute lets the catch and finally blocks here see corrupted-state exceptions
       /// raised during the COM release. The finally block runs base.Dispose(true) even if
       /// ReleaseMaestroObjects throws.
       /// </summary>
       [HandleProcessCorruptedStateExceptions()]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    ReleaseMaestroObjects();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                // On the finalizer path the COM objects are not touched; only the base class
                // cleans up.
                base.Dispose(false);
            }
        }
    } // CustomAccess
} // namespace Valraria.Data
