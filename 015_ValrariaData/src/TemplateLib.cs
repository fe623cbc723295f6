/*
 * Maps template library records between the BridaTix letters interface and MxAbObject fields, and
 * provides list classes that hold them. Reset builds each Mx field once and adds it to FieldList;
 * later calls only clear the field's value. FillFromDb copies a letters record into the fields,
 * converting owner and read-access ids to user keys, and FillDb writes changed values back,
 * converting keys to ids. BuildKey refreshes the distribution key after RecordId changes, and the
 * key helpers, ResetKey and the lists' string lookups all rely on that key. TemplateLibExcel adds
 * two fields kept in a report-template record and uses its own key object name.
 */
#pragma warning disable 108 // new keyword hiding
#pragma warning disable 114 // new keyword hiding
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;

#pragma warning disable 1591
namespace Valraria.Data
{
    /// <summary>
    /// Each public field is an Mx field object that Reset creates and registers in FieldList. The
    /// two constructors differ only in the type-specific defaults.
    /// </summary>
    [Serializable]
    public class TemplateLib : MxAbObject
    {
        /// <summary>
        /// Loaded from and written to the letters record but not public. Both constructors clear it
        /// and mark it non-modifiable after Reset.
        /// </summary>
        internal MxString ClientId;
        internal MxInteger ContactNumber;
        /// <summary>
        /// When false, FillFromDb leaves LongDescription empty and skips GetDescription. Both
        /// constructors set it to true.
        /// </summary>
        internal bool loadDescription;

        // Public variables:
        public MxInteger RecordId;		// ID of the record, unique identifier of the record
        public MxString Owner; // Owner of this article
        public MxString ReadAccess; // Read access permissions
        public MxString Description;	// Title of this record(HEADLINE)
        public MxDateTime DateTime;		// Creation/Modified date -- send out the time
        public MxString Creator; // Creator of this article
        public MxString LongDescription; // embedded blob, held in DtsDoublebyte
        public MxInteger DocumentBytes; // Size of the blob
        public MxString Category; // folder
        public MxString TemplateType; // Subfolder(type) or extension
        public MxInteger EntityType; // used to retrieve ents
        public MxString Subject;

        /// <summary>
        /// Type strings other than the five listed leave Category's option-list variable and
        /// EntityType as Reset left them. The comparison is exact and case-sensitive.
        /// </summary>
        public TemplateLib(string type)
            : base()
        {
            try
            {
                // Reset must run first because it creates the field objects that the following
                // lines dereference. When the instance is a TemplateLibExcel, this virtual call
                // runs the subclass override, which also creates the Excel fields.
                Reset();
                String tmpstrClientId = "";
                ClientId.m_sValue = tmpstrClientId;
                ClientId.m_bModifiable = false;
                ContactNumber.m_iValue = 0;
                ContactNumber.m_bModifiable = false;
                loadDescription = true;

                // For example, "Report" sets the option-list variable to 4 and EntityType to 4,
                // while "Label" gives 5 and 9.
                if ("MailMerge" == type)
                {
                    Category.m_iOptionListVariable = 1;
                    EntityType.m_iValue = 1;
                }
                else if ("DtsDocument" == type)
                {
                    Category.m_iOptionListVariable = 2;
                    EntityType.m_iValue = 5;
                }
                else if ("InetNews" == type)
                {
                    Category.m_iOptionListVariable = 3;
                    EntityType.m_iValue = 2;
                }
                else if ("Report" == type)
                {
                    Category.m_iOptionListVariable = 4;
                    EntityType.m_iValue = 4;
                }
                else if ("Label" == type)
                {
                    Category.m_iOptionListVariable = 5;
                    EntityType.m_iValue = 9;
                }
            }
            catch
            {
                // On any failure the partly built object is disposed, and the exception is then
                // rethrown unchanged.
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// Same setup as the typed constructor, without the type-specific Category and EntityType
        /// defaults.
        /// </summary>
        public TemplateLib()
            : base()
        {
            try
            {
                Reset();
                String tmpstrClientId = "";
                ClientId.m_sValue = tmpstrClientId;
                ClientId.m_bModifiable = false;
                ContactNumber.m_iValue = 0;
                ContactNumber.m_bModifiable = false;
                loadDescription = true;
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        /**
         * Reset all defaults
         **/
        public virtual void Reset()
        {
            // Sort order of the fields produced in MxAbObject::ToString().
            if (RecordId == null)
            {
                // On the first Reset each field is created with its resource label, info text only
                // when populateFieldLabels is set, and two numeric limits, then appended to
                // FieldList. Later calls only clear the value, so repeated Resets add no
                // duplicates and FieldList order stays fixed.
                RecordId = new MxInteger(cResourceStrings.TemplateLib.idRecordId, populateFieldLabels ? cResourceStrings.TemplateLib.idRecordIdInfo : "", 1, 1000000, false);
                FieldList.Add(RecordId);
            }
            else RecordId.m_iValue = 0;
            // A later Reset sets this back to 0, and FillDb does not write a zero entity type.
            if (EntityType == null)
            {
                EntityType = new MxInteger(cResourceStrings.MxCore.idEntityType, populateFieldLabels ? cResourceStrings.TalkBase.idEntityTypeInfo : "", 0, 99, true);
                FieldList.Add(EntityType);
            }
            else EntityType.m_iValue = 0;
            if (ClientId == null)
            {
                ClientId = new MxString(cResourceStrings.MacroLib.idClientID, populateFieldLabels ? cResourceStrings.MacroLib.idClientIDInfo : "", 0, 60, false);
                FieldList.Add(ClientId);
            }
            else ClientId.m_sValue = "";

            if (ContactNumber == null)
            {
                ContactNumber = new MxInteger(cResourceStrings.MacroLib.idContactNumber, populateFieldLabels ? cResourceStrings.MacroLib.idContactNumberInfo : "", 0, 59999, false);
                FieldList.Add(ContactNumber);
            }
            else ContactNumber.m_iValue = 0;

            if (Owner == null)
            {
                Owner = new MxString(cResourceStrings.MacroLib.idOwner, populateFieldLabels ? cResourceStrings.MacroLib.idOwnerInfo : "", 0, 500, true);
                FieldList.Add(Owner);
            }
            else Owner.m_sValue = "";

            if (ReadAccess == null)
            {
                ReadAccess = new MxString(cResourceStrings.MacroLib.idReadAccess, populateFieldLabels ? cResourceStrings.MacroLib.idReadAccessInfo : "", 0, 500, true);
                FieldList.Add(ReadAccess);
            }
            else ReadAccess.m_sValue = "";

            if (Description == null)
            {
                Description = new MxString(cResourceStrings.MacroLib.idDescription, populateFieldLabels ? cResourceStrings.MacroLib.idDescriptionInfo : "", 0, 60, true);
                FieldList.Add(Description);
            }
            else Description.m_sValue = "";

            // Cleared through ValueNoCheck with an empty string, the same setter FillFromDb uses,
            // rather than through Value.
            if (DateTime == null)
            {
                DateTime = new MxDateTime(cResourceStrings.MacroLib.idModDateTime, populateFieldLabels ? cResourceStrings.MacroLib.idModDateTimeInfo : "", false, true);
                FieldList.Add(DateTime);
            }
            else DateTime.ValueNoCheck = "";

            if (Creator == null)
            {
                Creator = new MxString(cResourceStrings.MacroLib.idCreator, populateFieldLabels ? cResourceStrings.MacroLib.idCreatorInfo : "", 0, 500, false);
                FieldList.Add(Creator);
            }
            else Creator.m_sValue = "";

            if (LongDescription == null)
            {
                LongDescription = new MxString(cResourceStrings.MacroLib.idBodyBlob, populateFieldLabels ? cResourceStrings.MacroLib.idBodyBlobInfo : "", 0, 2047, true);
                FieldList.Add(LongDescription);
            }
            else LongDescription.m_sValue = "";

            if (DocumentBytes == null)
            {
                DocumentBytes = new MxInteger(cResourceStrings.MacroLib.idBlobLen, populateFieldLabels ? cResourceStrings.MacroLib.idBlobLenInfo : "", 0, 999999999, false);
                FieldList.Add(DocumentBytes);
            }
            else DocumentBytes.m_iValue = 0;

            if (Category == null)
            {
                Category = new MxString(cResourceStrings.MacroLib.idCategory, populateFieldLabels ? cResourceStrings.MacroLib.idCategoryInfo : "", 0, 60, true);
                FieldList.Add(Category);

            }
            else Category.m_sValue = "";

            if (TemplateType == null)
            {
                TemplateType = new MxString(cResourceStrings.MacroLib.idTemplateType, populateFieldLabels ? cResourceStrings.MacroLib.idTemplateTypeInfo : "", 0, 60, true);
                FieldList.Add(TemplateType);

            }
            else TemplateType.m_sValue = "";

            if (Subject == null)
            {
                Subject = new MxString(cResourceStrings.MacroLib.idSubject, populateFieldLabels ? cResourceStrings.MacroLib.idSubjectInfo : "", 0, 256, true);
                FieldList.Add(Subject);
            }
            else Subject.m_sValue = "";

            // These attributes are reapplied on every Reset, after all fields exist. Description
            // becomes mandatory, Owner and ReadAccess must hold user or group keys from exclusive
            // option lists, and Category draws from the document-category list.
            Description.m_bMandatory = true;
            Owner.m_bMustBeUserOrGroupKey = true;
            Owner.m_iOptionListId = Convert.ToInt32(OptionListID.OPTIONLIST_OWNER);
            Owner.m_bOptionListExclusive = true;
            ReadAccess.m_bMustBeUserOrGroupKey = true;
            ReadAccess.m_iOptionListId = Convert.ToInt32(OptionListID.OPTIONLIST_READACCESS);
            ReadAccess.m_bOptionListExclusive = true;
            Category.m_iOptionListId = Convert.ToInt32(OptionListID.OPTIONLIST_DOCUMENTCATEGORY);
            Category.m_bOptionListExclusive = true;
            // Rebuilds the key from the RecordId value that this Reset has just set.
            BuildKey();
        }

        /// <summary>
        /// Copies one letters record into the fields and always returns true. Owner, ReadAccess and
        /// Creator come back as user keys converted from the stored ids.
        /// </summary>
        internal virtual bool FillFromDb(BridaTix.ILetters temp)
        {
            // set the sort order in which the fields will be produced in MxAbObject::ToString()
            RecordId.m_iValue = temp.Record_Id;
            ClientId.m_sValue = temp.Client_Id;
            ContactNumber.m_iValue = temp.Contact_Number;
            Description.m_sValue = temp.Description;
            DateTime.ValueNoCheck = temp.DateCol;
            // FillDb does not write Creator, so this field only flows from the record into the
            // object.
            Creator.m_sValue = User.GetUserKeyFromId(temp.Creator_Id); // *00132304 do the fix on the getting instead of the setting.
            EntityType.m_iValue = temp.Entity_Type;
            DocumentBytes.m_iValue = temp.Doc_Size;
            Category.m_sValue = temp.Category;
            TemplateType.m_sValue = temp.Ole_Doc_Type;
            // When Private is 0, owner and read access are not taken from the record, so both are
            // cleared. Otherwise ReadPriv decides whether ReadAccess is loaded. For example,
            // Private 1 with ReadPriv 0 gives an owner key and an empty ReadAccess.
            if (0 == temp.Private)
                Owner.m_sValue = ReadAccess.m_sValue = "";
            else
            {
                Owner.m_sValue = User.GetUserKeyFromId(temp.Owner_Id); // *00132304 do the fix on the getting instead of the setting.
                if (0 == temp.ReadPriv)
                    ReadAccess.m_sValue = "";
                else
                    ReadAccess.m_sValue = User.GetUserKeyFromId(temp.ReadOnly_Id); // *00132304 do the fix on the getting instead of the setting.
            }
            // Cleared first so that a skipped load, a failed GetDescription or a null result does
            // not keep text from an earlier fill.
            LongDescription.m_sValue = "";
            if (loadDescription)
            {
                Object oTextObj = new Object();
                // GetDescription reports success through its return value. A null object on
                // success also leaves the text empty.
                if (temp.GetDescription(out oTextObj))
                {
                    if (null != oTextObj)
                    {
                        string tempString = oTextObj.ToString();
                        LongDescription.m_sValue = tempString;
                    }
                }

            }
            // The key must follow the RecordId that was just read.
            BuildKey();
            return true;
        }

        /// <summary>
        /// Writes field values into the letters record, setting each column only when
        /// FieldPublicEqual returns true for the stored and new values; each of those calls also
        /// receives bMarkedModified by reference. It returns false only when bModify is false and
        /// RecordId is 0, and true otherwise.
        /// </summary>
        internal virtual bool FillDb(BridaTix.ILetters temp, bool bModify, ref bool bMarkedModified)
        {
            // check mandatory fields
            if (0 == Description.m_sValue.Length)
            {
                // Runs only for an empty Description, the field that Reset made mandatory.
                Description.checkMandatory();
            }
            // Starts false for this call, before any comparison receives it.
            bMarkedModified = false;
            // The record id is copied only when bModify is false, and in that case a zero RecordId
            // ends the method with false before any column is written.
            if (!bModify)
            {
                // Get current record id
                int pnum = RecordId.m_iValue;
                if (0 == pnum)
                {
                    return false;
                }
                int tempResult = (int)pnum;
                if (FieldPublicEqual(temp.Record_Id, tempResult, ref bMarkedModified))
                {
                    temp.Record_Id = RecordId.m_iValue;
                }
            }

            String tmpClientId = ClientId.m_sValue;
            if (FieldPublicEqual(temp.Client_Id, tmpClientId, ref bMarkedModified))
            {
                temp.Client_Id = ClientId.m_sValue;
            }
            if (FieldPublicEqual(temp.Contact_Number, ContactNumber.m_iValue, ref bMarkedModified))
            {
                temp.Contact_Number = ContactNumber.m_iValue;
            }
            int iEntityType = EntityType.m_iValue;
            // A zero or negative EntityType is not written, so the entity type already stored in
            // the record is kept.
            if (0 < iEntityType)
            {
                if (FieldPublicEqual(temp.Entity_Type, iEntityType, ref bMarkedModified))
                {
                    temp.Entity_Type = EntityType.m_iValue;
                }
            }

            String bSetDescription = Description.m_sValue;
            if (FieldPublicEqual(temp.Description, bSetDescription, ref bMarkedModified))
            {
                temp.Description = Description.m_sValue;
            }
            if (FieldPublicEqual(temp.DateCol, DateTime.Value, ref bMarkedModified))
            {
                temp.DateCol = DateTime.Value;
            }
            String strCat = Category.m_sValue;
            if (FieldPublicEqual(temp.Category, strCat, ref bMarkedModified))
            {
                temp.Category = Category.m_sValue;
            }
            // template type is set in OLE_DOC_TYPE
            String strOwner = TemplateType.m_sValue;
            if (FieldPublicEqual(temp.Ole_Doc_Type, strOwner, ref bMarkedModified))
            {
                temp.Ole_Doc_Type = TemplateType.m_sValue;
            }
            String strNewOwner = Owner.m_sValue;
            // A non-empty Owner marks the record private and stores the owner's id, and ReadAccess
            // then sets ReadPriv and ReadOnly_Id. An empty Owner writes 0 to both Private and
            // ReadPriv but leaves Owner_Id and ReadOnly_Id as they were. For example, Owner set
            // with ReadAccess empty writes Private 1, the owner id and ReadPriv 0.
            if (0 != strNewOwner.Length)
            {
                // Owner and ReadAccess keys are converted to ids before storing. FillFromDb
                // converts them back with GetUserKeyFromId.
                String idOwner = User.GetUserIdFromKey(Owner.m_sValue);
                if (FieldPublicEqual(temp.Private, 1, ref bMarkedModified))
                {
                    temp.Private = 1;
                }

                if (FieldPublicEqual(temp.Owner_Id, idOwner, ref bMarkedModified))
                {
                    temp.Owner_Id = idOwner;
                }
                String bIdReadOnly = ReadAccess.m_sValue;
                if (0 != bIdReadOnly.Length)
                {
                    String idReadOnly = User.GetUserIdFromKey(ReadAccess.m_sValue);
                    if (FieldPublicEqual(temp.ReadPriv, 1, ref bMarkedModified))
                    {
                        temp.ReadPriv = 1;
                    }
                    if (FieldPublicEqual(temp.ReadOnly_Id, idReadOnly, ref bMarkedModified))
                    {
                        temp.ReadOnly_Id = idReadOnly;
                    }
                }
                else
                {
                    if (FieldPublicEqual(temp.ReadPriv, 0, ref bMarkedModified))
                    {
                        temp.ReadPriv = 0;
                    }
                }
            }
            else
            {
                if (FieldPublicEqual(temp.Private, 0, ref bMarkedModified))
                {
                    temp.Private = 0;
                }
                if (FieldPublicEqual(temp.ReadPriv, 0, ref bMarkedModified))
                {
                    temp.ReadPriv = 0;
                }
            }
            // Always true once the record-id check has passed.
            return true;
        }

        /*
         * Returns the distribution key, a MxKey based on the entity type and record id
         */
        virtual internal void BuildKey()
        {
            // The key is the object name plus RecordId's text. TemplateLibExcel overrides only the
            // object name, so the same record id gives different keys in the two classes.
            m_key.ObjectName = cResourceStrings.TemplateLib.obj_TemplateLib;
            m_key.Value = RecordId.ToString();
        }

        /*
         * Used for servers to fill a BridaTix.ILetters for us.
         */
        internal void FillLetters(ref BridaTix.ILetters temp)
        {
            // Uses this object's current key, so the record id written is the one captured by the
            // last BuildKey.
            FillLetters(ref temp, m_key.ToString());
        }

        /// <summary>
        /// Accepts keys for either TemplateLib or TemplateLibExcel and writes only Record_Id. Any
        /// other object name raises MxKeyTypeException.
        /// </summary>
        internal static void FillLetters(ref BridaTix.ILetters temp, string key)
        {
            MxKey k = new MxKey(key);
            if (k.IsForObject(cResourceStrings.TemplateLib.obj_TemplateLib) || k.IsForObject(cResourceStrings.TemplateLib.obj_TemplateLibExcel))
            {
                // A value that Convert.ToInt32 cannot convert raises its own exception before
                // Record_Id is touched.
                int generatedId = Convert.ToInt32(k.Value);
                temp.Record_Id = generatedId;
            }
            else
            {
                throw new MxKeyTypeException(key);
            }
        }

        /// <summary>
        /// Decodes a byte array as UTF-8. Any argument that is not a byte[] becomes null through
        /// the as cast, and GetString then throws ArgumentNullException.
        /// </summary>
        internal string GetStringFromObj(object blobObj)
        {
            byte[] dataByteBuf = blobObj as byte[];
            //We should use UTF8. UTF-8 span one byte for english chars, 2 bytes for Europe & Arabig Chars, and 3 bytes for Asian chars.(while unicode use 2 bytes for all chars)
            return new System.Text.UTF8Encoding().GetString(dataByteBuf);
        }

        /// <summary>
        /// Accepts only TemplateLib keys, unlike the static FillLetters. A mismatched key throws
        /// before RecordId changes; otherwise the record id comes from the key and BuildKey
        /// rebuilds the key from it.
        /// </summary>
        public override void ResetKey(string sKey)
        {
            MxKey k = new MxKey(sKey);
            if (k.IsForObject(cResourceStrings.TemplateLib.obj_TemplateLib))
            {
                int iKey = Convert.ToInt32(k.Value);
                RecordId.m_iValue = iKey;
            }
            else
            {
                throw new MxKeyTypeException(sKey);
            }
            BuildKey();
        }

        /*
         * Static Helpers:
         */
        public static int ConvertToId(string templateLibKey)
        {
            // Inverse of ConvertToKey. Keys carrying the TemplateLibExcel object name are rejected
            // with MxKeyTypeException.
            MxKey k = new MxKey(templateLibKey);
            if (k.IsForObject(cResourceStrings.TemplateLib.obj_TemplateLib))
            {
                return Convert.ToInt32(k.Value);
            }
            throw new MxKeyTypeException(templateLibKey);
        }

        /// <summary>
        /// For example, 42 becomes a key with the TemplateLib object name and value "42", and
        /// ConvertToId on that key returns 42.
        /// </summary>
        public static string ConvertToKey(int iRecordId)
        {
            MxKey k = new MxKey();
            k.ObjectName = cResourceStrings.TemplateLib.obj_TemplateLib;
            k.Value = Convert.ToString(iRecordId);
            return k.ToString();
        }
        /// <summary>
        /// Reads and writes the Description headline, not LongDescription. The setter goes through
        /// the Value property instead of the raw m_sValue used elsewhere in this class.
        /// </summary>
        public string Text
        {
            set
            {
                this.Description.Value = value;
            }
            get
            {
                return this.Description.ToString();
            }
        }
    }

    /// <summary>
    /// Wraps CollectionBase with a typed Add, Insert, SetItem and indexers. The string lookups
    /// compare against each item's current key. Dispose(bool) is empty, so Dispose only suppresses
    /// finalization.
    /// </summary>
    public class TemplateLibList : System.Collections.CollectionBase, IDisposable
    {
        public TemplateLibList()
            : base()
        {
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public int Add(TemplateLib pTemplateLib)
        {
            return (List.Add(pTemplateLib));
        }

        /// <summary>
        /// Removes the item only when iIndex lies in 0..Count-1. With Count 3, Remove(5) skips the
        /// loop and throws OverflowException, and Remove(-1) runs the loop four times without
        /// removing anything, then throws.
        /// </summary>
        public void Remove(int iIndex)
        {
            for (int i = iIndex; i <= Count - 1; ++i)
            {
                if (iIndex >= 0)
                {
                    List.RemoveAt(iIndex);
                    return;

                } // end if
            } // end for

            throw new System.OverflowException("EmailList::Remove cannot find the record set at specified index");
        } // end Remove

        public void Insert(int index, TemplateLib value)
        {
            // Insert the value
            List.Insert(index, value);
        }

        public void SetItem(int index, TemplateLib value)
        {
            // Set the value
            List[index] = value;
        }

        /// <summary>
        /// Linear search that returns the first item whose key string compares equal under
        /// String.CompareTo, which is culture-sensitive. Later duplicates are never reached, and no
        /// match throws MxFindObjectException.
        /// </summary>
        public TemplateLib GetItem(string sKey)
        {
            for (int i = 0, count = List.Count; i < count && i < List.Count; i++)
            {
                TemplateLib item = List[i] as TemplateLib;
                if (0 == item.m_key.ToString().CompareTo(sKey))
                {
                    return (TemplateLib)item;
                }
            }
            throw new MxFindObjectException(sKey);
        }

        /// <summary>
        /// Same search and failure behaviour as GetItem.
        /// </summary>
        public TemplateLib this[string sKey]
        {
            get
            {
                for (int i = 0, count = List.Count; i < count && i < List.Count; i++)
                {
                    TemplateLib item = List[i] as TemplateLib;
                    if (0 == item.m_key.ToString().CompareTo(sKey))
                    {
                        return (TemplateLib)item;
                    }
                }
                throw new MxFindObjectException(sKey);
            }
        }
        /// <summary>
        /// An element that is not a TemplateLib reads back as null through the as cast.
        /// </summary>
        public TemplateLib this[int index]
        {
            get
            {
                return List[index] as TemplateLib;
            }
            set
            {
                List[index] = value;
            }
        }
    }

    /// <summary>
    /// Adds RefSetupId and ReportId, which live in a report-template record separate from the
    /// letters record that the base class fills. GetLetters and SetLetters move these two fields.
    /// </summary>
    [Serializable]
    public class TemplateLibExcel : TemplateLib
    {
        // Public variables:
        public MxInteger RefSetupId;
        public MxString ReportId;

        public TemplateLibExcel(string type) : base(type) { }

        public TemplateLibExcel() : base() { }

        /// <summary>
        /// The base Reset runs first, so the inherited fields come before the two new ones in
        /// FieldList. The base Reset's own BuildKey call already dispatches to this class's
        /// override.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            if (RefSetupId == null)
            {
                RefSetupId = new MxInteger(cResourceStrings.TemplateLibExcel.idRefSetupId, populateFieldLabels ? cResourceStrings.TemplateLibExcel.idRefSetupIdInfo : "", 0, System.Int32.MaxValue, true);
                FieldList.Add(RefSetupId);
            }
            else RefSetupId.m_iValue = 0;
            if (ReportId == null)
            {
                ReportId = new MxString(cResourceStrings.TemplateLibExcel.idReportId, populateFieldLabels ? cResourceStrings.TemplateLibExcel.idReportIdInfo : "", 0, 24, false);
                FieldList.Add(ReportId);
            }
            else ReportId.m_sValue = "";
            BuildKey();
        }

        /// <summary>
        /// Mirrors TemplateLib.ResetKey but accepts only TemplateLibExcel keys, so a key built by
        /// the base class is rejected.
        /// </summary>
        public override void ResetKey(string sKey)
        {
            MxKey k = new MxKey(sKey);
            if (k.IsForObject(cResourceStrings.TemplateLib.obj_TemplateLibExcel))
            {
                int iKey = Convert.ToInt32(k.Value);
                RecordId.m_iValue = iKey;
            }
            else
            {
                throw new MxKeyTypeException(sKey);
            }
            BuildKey();
        }

        /// <summary>
        /// Copies the two report-template columns into the fields and always returns true. It does
        /// not touch the inherited fields or the key.
        /// </summary>
        internal bool GetLetters(BridaTix.IReportTemplates temp)
        {
            int refSetupId = temp.Ref_Setup_Id;
            int id = (int)refSetupId;
            RefSetupId.m_iValue = id;
            String reportId = temp.Report_Id;
            ReportId.m_sValue = reportId;
            return true;

        }

        /// <summary>
        /// RefSetupId is compared and possibly written on every call, ReportId only when bModify is
        /// true. The method always returns true.
        /// </summary>
        internal bool SetLetters(BridaTix.IReportTemplates temp, bool bModify, ref bool bMarkedModified)
        {
            bMarkedModified = false;
            int lRefSetupIdTmp = RefSetupId.m_iValue;
            if (FieldPublicEqual(temp.Ref_Setup_Id, lRefSetupIdTmp, ref bMarkedModified))
            {
                temp.Ref_Setup_Id = RefSetupId.m_iValue;
            }
            if (bModify)
            {
                String strReportId = ReportId.m_sValue;
                if (FieldPublicEqual(temp.Report_Id, strReportId, ref bMarkedModified))
                {
                    temp.Report_Id = ReportId.m_sValue;
                }
            }
            return true;
        }

        internal override void BuildKey()
        {
            m_key.ObjectName = cResourceStrings.TemplateLib.obj_TemplateLibExcel;
            m_key.Value = RecordId.ToString();
        }
    }

    /// <summary>
    /// Same list behaviour as TemplateLibList, typed for TemplateLibExcel. The string lookups match
    /// keys built with the Excel object name.
    /// </summary>
    public class TemplateLibExcelList : System.Collections.CollectionBase, IDisposable
    {
        public TemplateLibExcelList()
            : base()
        {
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public int Add(TemplateLibExcel pTemplateLibExcel)
        {
            return (List.Add(pTemplateLibExcel));
        }

        /// <summary>
        /// Same range rule as TemplateLibList.Remove: only an index in 0..Count-1 removes an item,
        /// and anything else throws OverflowException.
        /// </summary>
        public void Remove(int iIndex)
        {
            for (int i = iIndex; i <= Count - 1; ++i)
            {
                if (iIndex >= 0)
                {
                    List.RemoveAt(iIndex);
                    return;

                } // end if
            } // end for

            throw new System.OverflowException("EmailList::Remove cannot find the record set at specified index");
        } // end Remove

        public void Insert(int index, TemplateLibExcel value)
        {
            // Insert the value
            List.Insert(index, value);
        }

        public void SetItem(int index, TemplateLibExcel value)
        {
            // Set the value
            List[index] = value;
        }

        /// <summary>
        /// First match wins, and no match throws MxFindObjectException.
        /// </summary>
        public TemplateLibExcel GetItem(string sKey)
        {
            for (int i = 0, count = List.Count; i < count && i < List.Count; i++)
            {
                TemplateLibExcel item = List[i] as TemplateLibExcel;
                if (0 == item.m_key.ToString().CompareTo(sKey))
                {
                    return (TemplateLibExcel)item;
                }
            }
            throw new MxFindObjectException(sKey);
        }

        public TemplateLibExcel this[string sKey]
        {
            get
            {
                for (int i = 0, count = List.Count; i < count && i < List.Count; i++)
                {
                    TemplateLibExcel item = List[i] as TemplateLibExcel;
                    if (0 == item.m_key.ToString().CompareTo(sKey))
                    {
                        return (TemplateLibExcel)item;
                    }
                }
                throw new MxFindObjectException(sKey);
            }
        }
        public TemplateLibExcel this[int index]
        {
            get
            {
                return List[index] as TemplateLibExcel;
            }
            set
            {
                List[index] = value;
            }
        }
    }
}
