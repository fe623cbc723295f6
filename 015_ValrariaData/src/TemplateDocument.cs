/*
 * Holds one template document or note record as Mx field objects and converts it to and from an
 * ILetters record. Reset builds or clears the fields and attaches the mandatory and option-list
 * rules. OverwriteFromExternalObject loads a record: user ids become user keys, the text bytes are
 * decoded as UTF-8, and the long description is fetched on request. CopyToExternalObject turns
 * keys back into ids and re-encodes the text. m_key is rebuilt from RecordId after each change to
 * it, and ResetKey and ConstructTypedObjectKey parse such a key back into an id.
 */
using System;
using System.Text;
using System.Data.OleDb;
using System.Runtime.ExceptionServices;
using BridaTix;

namespace Valraria.Data
{
    public class TemplateDocument : MxAbObject
    {

        /// <summary>
        /// ClientId and ContactNumber are internal and are made non-modifiable by the constructor.
        /// </summary>
        internal MxString ClientId;

        internal MxInteger ContactNumber;

        internal MxInteger EntityType;

        /// <summary>
        /// The constructor sets this to true. OverwriteFromExternalObject asks the record for its
        /// long description only while it is true.
        /// </summary>
        internal Boolean LoadLongDescription;
        // Set by DocumentAccess.ReadTemplateDocumentList when it rewrites the merge fields of the text.
        internal Boolean mergeFields;

        public MxInteger RecordId;
        public MxString Owner;
        public MxString ReadAccess;
        public MxString Description;
        public MxDateTime DateTime;
        public MxString Creator;
        public MxInteger IsANote;
        public MxString NoteText;
        public MxString LongDescription;
        public MxInteger DocumentBytes;
        public MxString Category;
        public MxString TemplateType;
        public MxString TemplateText;
        public MxString Subject;

        public TemplateDocument()
            : base()
        {
            // The lines after Reset touch ClientId and ContactNumber, which exist only once Reset
            // has created them, so Reset must come first. If anything throws, constructed stays
            // false and the base is disposed before the exception propagates.
            Boolean constructed = false;
        try
        {
            this.Reset();
            String ValueNoCheck = "";
            ClientId.m_sValue = ValueNoCheck;
            // Reset never touches m_bModifiable, and it reuses existing field objects, so these
            // flags survive later Reset calls.
            ClientId.m_bModifiable = false;
            ContactNumber.m_iValue = 0;
            ContactNumber.m_bModifiable = false;
            LoadLongDescription = true;
            constructed = true;
        }
        finally
        {
            if( !constructed )
            {
                base.Dispose( true );
            }
        }
            return;
        }

        void Terminate()
        {
            return;
        }

        /// <summary>
        /// Uses the same create-or-clear pattern as ConfigSetting.Reset: the first call builds each
        /// field and adds it to FieldList, and later calls only clear values. The rules at the end
        /// run on every call.
        /// </summary>
        public void Reset()
        {
            MxInteger mpRecordId = RecordId;
            if( (MxInteger) mpRecordId != null )
            {
                MxInteger recordId = (MxInteger) mpRecordId;
                recordId.m_iValue = 0;
            }
            else
            {
                MxInteger recordId;
                String sDescription;
                if ( populateFieldLabels )
                    sDescription = StringResourceManager.GetString("MxF657_ID");
                else
                    sDescription = System.String.Empty;

                // RecordId is declared with range 1 to 1000000 and then set to 0, which
                // CopyToExternalObject reads as no record id.
                recordId = new MxInteger( StringResourceManager.GetString("MxF3054_RecordId"), sDescription, 1, 1000000, false);
                RecordId = recordId;
                FieldList.Add( recordId);
                recordId.m_iValue = 0;
            }
            MxInteger mpEntityType = EntityType;
            if( (MxInteger) mpEntityType != null )
            {
                MxInteger entityType = (MxInteger) mpEntityType;
                entityType.m_iValue = 0;
            }
            else
            {
                MxInteger entityType;
                String sDescription;
                if ( populateFieldLabels )
                    sDescription = StringResourceManager.GetString("MxD709_EntityType");
                else
                    sDescription = System.String.Empty;

                // EntityType is declared with range 0 to 99. CopyToExternalObject writes it to the
                // record only when it is above 0.
                entityType = new MxInteger( StringResourceManager.GetString("MxF2770_EntityType"), sDescription, 0, 99, false);
                EntityType = entityType;
                FieldList.Add( entityType);
            }
            MxString mpClientId = ClientId;
            if( (MxString) mpClientId != null )
            {
                MxString clientId = (MxString) mpClientId;
                clientId.m_sValue = "";
            }
            else
            {
                MxString clientId;
                String sDescription;
                if ( populateFieldLabels )
                    sDescription = StringResourceManager.GetString("MxD455_ClientIDNote");
                else
                    sDescription = System.String.Empty;

                clientId = new MxString( StringResourceManager.GetString("MxF27965_ClientIDNote"), sDescription, 0, 60, false);
                ClientId = clientId;
                FieldList.Add( clientId);
            }
            MxInteger mpContactNumber = ContactNumber;
            if( (MxInteger) mpContactNumber != null )
            {
                MxInteger contactNumber = (MxInteger) mpContactNumber;
                contactNumber.m_iValue = 0;
            }
            else
            {
                MxInteger contactNumber;
                String sDescription;
                if ( populateFieldLabels )
                    sDescription = StringResourceManager.GetString("MxD730_Contact#");
                else
                    sDescription = System.String.Empty;

                // ContactNumber is declared with range 0 to 59999.
                contactNumber = new MxInteger( StringResourceManager.GetString("MxF27872_Contact#"), sDescription, 0, 59999, false);
                ContactNumber = contactNumber;
                FieldList.Add( contactNumber);
            }
            MxString mpOwner = Owner;
            if( (MxString) mpOwner != null )
            {
                MxString owner = (MxString) mpOwner;
                owner.m_sValue = "";
            }
            else
            {
                MxString owner;
                String sDescription;
                if ( populateFieldLabels )
                    sDescription = StringResourceManager.GetString("MxD722_Owner");
                else
                    sDescription = System.String.Empty;

                owner = new MxString( StringResourceManager.GetString("MxF25757_Owner"), sDescription, 0, 500, true);
                Owner = owner;
                FieldList.Add( owner);
            }
            MxString mpReadAccess = ReadAccess;
            if( (MxString) mpReadAccess != null )
            {
                MxString readAccess = (MxString) mpReadAccess;
                readAccess.m_sValue = "";
            }
            else
            {
                MxString readAccess;
                String sDescription;
                if ( populateFieldLabels )
                    sDescription = StringResourceManager.GetString("MxD446_ReadAccess");
                else
                    sDescription = System.String.Empty;

                readAccess = new MxString( StringResourceManager.GetString("MxF25683_ReadAccess"), sDescription, 0, 500, true);
                ReadAccess = readAccess;
                FieldList.Add( readAccess);
            }
            MxString mpDescription = Description;
            if( (MxString) mpDescription != null )
            {
                MxString description = (MxString) mpDescription;
                description.m_sValue = "";
            }
            else
            {
                MxString description;
                String sDescription;
                if ( populateFieldLabels )
                    sDescription = StringResourceManager.GetString("MxD740_Description");
                else
                    sDescription = System.String.Empty;

                description = new MxString( StringResourceManager.GetString("MxF27932_Description"), sDescription, 0, 60, true);
                Description = description;
                FieldList.Add( description);
            }
            MxDateTime mppDateTime = DateTime;
            if( (MxDateTime) mppDateTime != null )
            {
                MxDateTime pDateTime = (MxDateTime) mppDateTime;
                pDateTime.ValueNoCheck = "";
            }
            else
            {
                MxDateTime pDateTime;
                String sDescription;
                if ( populateFieldLabels )
                    sDescription = StringResourceManager.GetString("MxD711_DateTime");
                else
                    sDescription = System.String.Empty;

                pDateTime = new MxDateTime( StringResourceManager.GetString("MxF3878_DateTime"), sDescription, false, true);
                DateTime = pDateTime;
                FieldList.Add( pDateTime);
            }
            MxString mpCreator = Creator;
            if( (MxString) mpCreator != null )
            {
                MxString creator = (MxString) mpCreator;
                creator.m_sValue = "";
            }
            else
            {
                MxString creator;
                String sDescription;
                if ( populateFieldLabels )
                    sDescription = StringResourceManager.GetString("MxD723_Creator");
                else
                    sDescription = System.String.Empty;

                creator = new MxString( StringResourceManager.GetString("MxF25896_Creator"), sDescription, 0, 500, false);
                Creator = creator;
                FieldList.Add( creator);
            }
            MxInteger mpIsANote = IsANote;
            if( (MxInteger) mpIsANote != null )
            {
                MxInteger isANote = (MxInteger) mpIsANote;
                isANote.m_iValue = 0;
            }
            else
            {
                MxInteger isANote;
                String sDescription;
                if ( populateFieldLabels )
                    sDescription = StringResourceManager.GetString("MxD446_IsANote");
                else
                    sDescription = System.String.Empty;

                isANote = new MxInteger( StringResourceManager.GetString("MxF50151_IsANote"), sDescription, 0, 1, false);
                IsANote = isANote;
                FieldList.Add( isANote);
            }
            MxString mpNoteText = NoteText;
            if( (MxString) mpNoteText != null)
            {
                MxString noteText = (MxString) mpNoteText;
                noteText.m_sValue = "";
            }
            else
            {
                MxString noteText;
                String sDescription;
                if ( populateFieldLabels )
                    sDescription = StringResourceManager.GetString("MxD453_NoteText");
                else
                    sDescription = System.String.Empty;

                noteText = new MxString( StringResourceManager.GetString("MxF50092_NoteText"), sDescription, 0, 9280, false);
                NoteText = noteText;
                FieldList.Add( noteText);
            }
            MxString mpLongDescription = LongDescription;
            if( (MxString) mpLongDescription != null )
            {
                MxString longDescription = (MxString) mpLongDescription;
                longDescription.m_sValue = "";
            }
            else
            {
                MxString longDescription;
                String sDescription;
                if ( populateFieldLabels )
                    sDescription = StringResourceManager.GetString("MxD454_LongDescription");
                else
                    sDescription = System.String.Empty;

                longDescription = new MxString( StringResourceManager.GetString("MxF50002_LongDescription"), sDescription, 0, 2047, true);
                LongDescription = longDescription;
                FieldList.Add( longDescription);
            }
            MxInteger mpDocumentBytes = DocumentBytes;
            if( (MxInteger) mpDocumentBytes != null )
            {
                MxInteger documentBytes = (MxInteger) mpDocumentBytes;
                documentBytes.m_iValue = 0;
            }
            else
            {
                MxInteger documentBytes;
                String sDescription;
                if ( populateFieldLabels )
                    sDescription = StringResourceManager.GetString("MxD724_DocumentSize");
                else
                    sDescription = System.String.Empty;

                documentBytes = new MxInteger( StringResourceManager.GetString("MxF50045_DocumentBytes"), sDescription, 0, 999999999, false);
                DocumentBytes = documentBytes;
                FieldList.Add( documentBytes);
            }
            MxString mpCategory = Category;
            if( (MxString) mpCategory != null )
            {
                MxString category = (MxString) mpCategory;
                category.m_sValue = "";
            }
            else
            {
                MxString category;
                String sDescription;
                if ( populateFieldLabels )
                    sDescription = StringResourceManager.GetString("MxD718_Category");
                else
                    sDescription = System.String.Empty;

                category = new MxString( StringResourceManager.GetString("MxF5576_Category"), sDescription, 0, 60, true);
                Category = category;
                FieldList.Add( category);
            }
            MxString mpTemplateType = TemplateType;
            if( (MxString) mpTemplateType != null )
            {
                MxString templateType = (MxString) mpTemplateType;
                templateType.m_sValue = "";
            }
            else
            {
                MxString templateType;
                String sDescription;
                if ( populateFieldLabels )
                    sDescription = StringResourceManager.GetString("MxD719_TemplateType");
                else
                    sDescription = System.String.Empty;

                templateType = new MxString( StringResourceManager.GetString("MxF54221_OleDocType"), sDescription, 0, 60, true);
                TemplateType = templateType;
                FieldList.Add( templateType);
            }
            MxString mpTemplateText = TemplateText;
            if( (MxString) mpTemplateText != null )
            {
                MxString templateText = (MxString) mpTemplateText;
                templateText.m_sValue = "";
            }
            else
            {
                MxString templateText;
                String sDescription;
                if ( populateFieldLabels )
                    sDescription = StringResourceManager.GetString("MxD720_OleDocType");
                else
                    sDescription = System.String.Empty;

                // TemplateText allows up to 1000000 characters. It is filled from the record's
                // TextCol bytes.
                templateText = new MxString( StringResourceManager.GetString("MxF54234_TextCol"), sDescription, 0, 1000000, true);
                TemplateText = templateText;
                FieldList.Add( templateText);
            }
            MxString mpSubject = Subject;
            if( (MxString) mpSubject != null )
            {
                MxString subject = (MxString) mpSubject;
                subject.m_sValue = "";
            }
            else
            {
                MxString subject;
                String sDescription;
                if ( populateFieldLabels )
                    sDescription = StringResourceManager.GetString("MxD721_Subject");
                else
                    sDescription = System.String.Empty;

                subject = new MxString( StringResourceManager.GetString("MxF54153_Subject"), sDescription, 0, 256, true);
                Subject = subject;
                FieldList.Add( subject);
            }
            // These rules are reassigned with the same values on every Reset. Description becomes
            // mandatory, and Owner, ReadAccess and Category are tied exclusively to their option
            // lists. Owner and ReadAccess must also hold user or group keys.
            Description.m_bMandatory = true;
            Owner.m_bMustBeUserOrGroupKey = true;
            // Convert.ToInt32 turns the OptionListID value into the numeric id that
            // m_iOptionListId stores.
            Int32 iListId = System.Convert.ToInt32( OptionListID.OPTIONLIST_OWNER);
            Owner.m_iOptionListId = iListId;
            Owner.m_bOptionListExclusive = true;
            ReadAccess.m_bMustBeUserOrGroupKey = true;
            iListId = System.Convert.ToInt32( OptionListID.OPTIONLIST_READACCESS);
            ReadAccess.m_iOptionListId = iListId;
            ReadAccess.m_bOptionListExclusive = true;
            iListId = System.Convert.ToInt32( OptionListID.OPTIONLIST_DOCUMENTCATEGORY);
            Category.m_iOptionListId = iListId;
            Category.m_bOptionListExclusive = true;
            // The key is rebuilt last so it reflects the cleared RecordId.
            UpdateObjectKey();
        }

        /// <summary>
        /// Loads the record into the fields. User ids are turned into keys through User.GetUserKeyFromId. Owner
        /// and ReadAccess are blanked unless the record's Private and ReadPriv flags are set. It
        /// always returns true.
        /// </summary>
        internal Boolean OverwriteFromExternalObject( ILetters pExternalObject )
        {
            // This serves only as the starting value of the out argument passed to GetDescription.
            Object poknull = null;

            Int32 recordId = pExternalObject.Record_Id;
            this.RecordId.m_iValue = recordId;

            String clientId = pExternalObject.Client_Id;
            ClientId.m_sValue = clientId;
            Int32 contactNumber = pExternalObject.Contact_Number;
            ContactNumber.m_iValue = contactNumber;
            String description = pExternalObject.Description;
            Description.m_sValue = description;
            DateTime.ValueNoCheck = pExternalObject.DateCol;
            // Creator comes back as a user key. CopyToExternalObject never writes it back.
            String creator = User.GetUserKeyFromId( pExternalObject.Creator_Id);
            Creator.m_sValue = creator;
            Int32 isANote;
            // IsANote is derived, not copied. DType 0 with Table_Id 5 gives 1, while DType 0 with
            // Table_Id 3, or any non-zero DType, gives 0.
            if( (0 == pExternalObject.DType) && (5 == pExternalObject.Table_Id))
            {
                isANote = 1;
            }
            else
            {
                isANote = 0;
            }
            IsANote.m_iValue = isANote;
            Int32 entityType = pExternalObject.Entity_Type;
            EntityType.m_iValue = entityType;
            Int32 docSize = pExternalObject.Doc_Size;
            DocumentBytes.m_iValue = docSize;
            String category = pExternalObject.Category;
            Category.m_sValue = category;
            String oleDocType = pExternalObject.Ole_Doc_Type;
            TemplateType.m_sValue = oleDocType;
            Object tckObject = pExternalObject.TextCol;
            // A TextCol that is not a byte array comes back as an empty string.
            String templateText = GetUTF16EncodedBytesAsString( tckObject );
            TemplateText.m_sValue = templateText;
            // Private 0 blanks both fields whatever ReadPriv holds. Private non-zero with ReadPriv
            // 0 keeps the owner key but blanks read access.
            if( 0 == pExternalObject.Private)
            {
                Owner.m_sValue = "";
                ReadAccess.m_sValue = "";
            }
            else
            {
                String owner = User.GetUserKeyFromId( pExternalObject.Owner_Id);
                Owner.m_sValue = owner;
                if( 0 == pExternalObject.ReadPriv)
                {
                    ReadAccess.m_sValue = "";
                }
                else
                {
                    String readAccess = User.GetUserKeyFromId( pExternalObject.ReadOnly_Id);
                    ReadAccess.m_sValue = readAccess;
                }
            }
            // The long description is cleared first. It is filled only when loading is enabled and
            // GetDescription returns true with a non-null value, so a disabled load or a failed
            // call leaves it empty.
            LongDescription.m_sValue = "";
            if( LoadLongDescription)
            {
                Object pws = poknull;
                if( ( pExternalObject.GetDescription( out pws) && (null != pws)))
                {
                    String longDescription = pws.ToString();
                    LongDescription.m_sValue = longDescription;
                }
            }

            // RecordId has just changed, so the key is rebuilt from it.
            UpdateObjectKey();
            return true;
        }

        /// <summary>
        /// Writes the editable fields back into the record and reports through rlmpChanged.
        /// Creator, IsANote, DocumentBytes and LongDescription are read by
        /// OverwriteFromExternalObject but are not written back here. It returns false before
        /// writing any field only when field flags are honoured and RecordId is 0; otherwise it
        /// returns true.
        /// </summary>
        internal virtual Boolean CopyToExternalObject( ILetters lmpTargetExternalObject,
            Boolean pbIgnoreFieldFlags,
            ref Boolean rlmpChanged)
        {
            // An empty description triggers checkMandatory on the mandatory Description field before anything
            // is copied.
            String qcValue = this.Description.m_sValue;
            if( 0 == qcValue.Length)
            {
                this.Description.checkMandatory();
            }

            // This is cleared only after the mandatory check, so that check never changes what the
            // caller receives as the change flag.
            rlmpChanged = false;
            // Record_Id is compared and copied only when field flags are honoured. With
            // pbIgnoreFieldFlags set, the target's Record_Id is never written here.
            if( !pbIgnoreFieldFlags)
            {
                Int32 recordId = RecordId.m_iValue;
                if( 0 == recordId)
                {
                    return false;
                }
                if( FieldPublicEqual( lmpTargetExternalObject.Record_Id, recordId, ref rlmpChanged))
                {
                    lmpTargetExternalObject.Record_Id = this.RecordId.m_iValue;
                }
            }

            String clientId = this.ClientId.m_sValue;
            // Each column is assigned only when FieldPublicEqual returns true for its current
            // value and the field value.
            if( FieldPublicEqual( lmpTargetExternalObject.Client_Id, clientId, ref rlmpChanged))
            {
                lmpTargetExternalObject.Client_Id = this.ClientId.m_sValue;
            }

            Int32 contactNumber = this.ContactNumber.m_iValue;
            if( FieldPublicEqual( lmpTargetExternalObject.Contact_Number, contactNumber, ref rlmpChanged))
            {
                lmpTargetExternalObject.Contact_Number = this.ContactNumber.m_iValue;
            }

            Int32 entityType = this.EntityType.m_iValue;
            // An entity type of 0 is skipped, so the target keeps whatever Entity_Type it already
            // had.
            if( 0 < entityType)
            {
                if( FieldPublicEqual( lmpTargetExternalObject.Entity_Type, entityType, ref rlmpChanged))
                {
                    lmpTargetExternalObject.Entity_Type = this.EntityType.m_iValue;
                }
            }

            String description = this.Description.m_sValue;
            if( FieldPublicEqual( lmpTargetExternalObject.Description, description, ref rlmpChanged))
            {
                lmpTargetExternalObject.Description = this.Description.m_sValue;
            }

            // The date is passed through Value, whereas OverwriteFromExternalObject sets it
            // through ValueNoCheck.
            if( FieldPublicEqual( lmpTargetExternalObject.DateCol, this.DateTime.Value, ref rlmpChanged))
            {
                lmpTargetExternalObject.DateCol = this.DateTime.Value;
            }

            String category = this.Category.m_sValue;
            if( FieldPublicEqual( lmpTargetExternalObject.Category, category, ref rlmpChanged))
            {
                lmpTargetExternalObject.Category = this.Category.m_sValue;
            }

            String oleDocType = this.TemplateType.m_sValue;
            if( FieldPublicEqual( lmpTargetExternalObject.Ole_Doc_Type, oleDocType, ref rlmpChanged))
            {
                lmpTargetExternalObject.Ole_Doc_Type = this.TemplateType.m_sValue;
            }

            String templateText = this.TemplateText.m_sValue;
            Object tckObject = lmpTargetExternalObject.TextCol;
            // The text is compared by decoding the target's current bytes, not through
            // FieldPublicEqual. Both directions use UTF-8, so unchanged text decodes equal and is
            // not rewritten. Non-byte target content decodes as empty, so any non-empty text
            // counts as a change.
            if( GetUTF16EncodedBytesAsString( tckObject ) != templateText)
            {
                rlmpChanged = true;
                System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
                String newText = this.TemplateText.m_sValue;
                // TextCol receives the UTF-8 bytes of the text. This is the same encoding that
                // GetUTF16EncodedBytesAsString decodes.
                lmpTargetExternalObject.TextCol = encoding.GetBytes( newText);
            }

            // A non-empty owner makes the record private and stores the owner id through User.GetUserIdFromKey.
            // Read access is then set or cleared on its own. An empty owner clears both Private
            // and ReadPriv and leaves the stored ids as they were.
            String owner = this.Owner.m_sValue;
            if( 0 != owner.Length)
            {
                // The owner key is turned back into the id form stored in the record. This mirrors
                // the User.GetUserKeyFromId call in OverwriteFromExternalObject.
                String ownerId = User.GetUserIdFromKey( this.Owner.m_sValue);
                if( FieldPublicEqual( lmpTargetExternalObject.Private, 1, ref rlmpChanged))
                {
                    lmpTargetExternalObject.Private = 1;
                }
                if( FieldPublicEqual( lmpTargetExternalObject.Owner_Id, ownerId, ref rlmpChanged))
                {
                    lmpTargetExternalObject.Owner_Id = ownerId;
                }

                String readAccess = this.ReadAccess.m_sValue;
                if( 0 != readAccess.Length)
                {
                    String readOnlyId = User.GetUserIdFromKey( this.ReadAccess.m_sValue);
                    if( FieldPublicEqual( lmpTargetExternalObject.ReadPriv, 1, ref rlmpChanged))
                    {
                        lmpTargetExternalObject.ReadPriv = 1;
                    }
                    if( FieldPublicEqual( lmpTargetExternalObject.ReadOnly_Id, readOnlyId, ref rlmpChanged))
                    {
                        lmpTargetExternalObject.ReadOnly_Id = readOnlyId;
                    }
                }
                else
                {
                    // Clearing ReadPriv leaves ReadOnly_Id as it is.
                    if( FieldPublicEqual( lmpTargetExternalObject.ReadPriv, 0, ref rlmpChanged))
                    {
                        lmpTargetExternalObject.ReadPriv = 0;
                    }
                }
            }
            else
            {
                if( FieldPublicEqual( lmpTargetExternalObject.Private, 0, ref rlmpChanged))
                {
                    lmpTargetExternalObject.Private = 0;
                }
                if( FieldPublicEqual( lmpTargetExternalObject.ReadPriv, 0, ref rlmpChanged))
                {
                    lmpTargetExternalObject.ReadPriv = 0;
                }
            }
            return true;
        }


        /// <summary>
        /// The key pairs this type's object-name resource with the text of RecordId. Reset,
        /// OverwriteFromExternalObject and ResetKey call it after each change to RecordId.
        /// </summary>
        internal void UpdateObjectKey()
        {
            m_key.ObjectName = StringResourceManager.GetString("MxF6060_MergeDocumentProperty");
            m_key.Value = RecordId.ToString();
        }

        /// <summary>
        /// Passes the current key text to ConstructTypedObjectKey, so the target receives this
        /// object's RecordId.
        /// </summary>
        internal void CreateObjectKey( ref ILetters lmpTargetExternalObject)
        {
            ConstructTypedObjectKey( ref lmpTargetExternalObject, this.m_key.ToString() );
            return;
        }

        /// <summary>
        /// Throws MxKeyTypeException for a key of another type. Unlike the ConfigSetting version,
        /// it writes the parsed id even when it is 0 or negative. Convert.ToInt32 throws on text
        /// that is not an Int32.
        /// </summary>
        internal static void ConstructTypedObjectKey( ref ILetters lmpTargetExternalObject, String key)
        {
            MxKey objectKey = new MxKey(key);
            Boolean isForObject = objectKey.IsForObject( StringResourceManager.GetString("MxF6060_MergeDocumentProperty"));
            if( !isForObject)
            {
                throw new MxKeyTypeException( key);
            }
            Int32 recId = System.Convert.ToInt32( objectKey.Value);
            lmpTargetExternalObject.Record_Id = recId;
        }

        /// <summary>
        /// Decodes with UTF-8 despite the name. If the object is not a byte array, the as cast
        /// yields null and the text is treated as empty.
        /// </summary>
        internal String GetUTF16EncodedBytesAsString(Object bytesObject)
        {
            Byte[] bytesArray = bytesObject as Byte[];
            if( null == bytesArray)
            {
                return String.Empty;
            }
            System.Text.UTF8Encoding u8 = new System.Text.UTF8Encoding();
            return u8.GetString(bytesArray);
        }

        /// <summary>
        /// Stores whatever id the key parses to, then rebuilds m_key from it.
        /// </summary>
        public override void ResetKey(string sKey)
        {
            MxKey objectKey = new MxKey(sKey);
            Boolean isForObject = objectKey.IsForObject( StringResourceManager.GetString("MxF6060_MergeDocumentProperty"));
            if( !isForObject)
            {
                throw new MxKeyTypeException(sKey);
            }
            Int32 recId = Convert.ToInt32(objectKey.Value);
            RecordId.m_iValue = recId;
            UpdateObjectKey();
        }


        /// <summary>
        /// The setter goes through TemplateText.Value and the getter through ToString. This differs
        /// from OverwriteFromExternalObject, which writes m_sValue directly.
        /// </summary>
        public String Text
        {
            set
            {
                TemplateText.Value = value;
            }
            get
            {
                return TemplateText.ToString();
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose( Boolean disposing)
        {
            // The base is disposed in the finally block, so it runs even if Terminate throws. The
            // finalizer path disposes only the base.
            if( disposing)
            {
                try
                {
                    this.Terminate();
                }
                finally
                {
                    base.Dispose( true);
                }
                return;
            }
            base.Dispose( false);
        }
    }
}
