/*
 * KeyFieldDefinitionList holds a favorite-type definition as a set of typed fields and maps them
 * to and from an IFavorites record. The fields are a type id, process id, object group, owner,
 * read access, requester, name, creator, two dates and a tag, all registered in the inherited
 * FieldList. Reset builds every field on its first call and only clears values on later calls; it
 * then applies the owner and access constraints, gives TypeId a new artificial key and rebuilds
 * the object key. Each constructor runs Reset before filling values, and disposes the half-built
 * instance if anything throws. pullFromFavorite turns the record's user ids into user keys.
 * pushToFavorite turns keys back into ids and assigns a record property only where
 * FieldPublicEqual returns true for it.
 */
using System;
using BridaTix;
using MxInterop;
using System.Runtime.InteropServices;

namespace Valraria.Data
{
    [Serializable()]
    public class KeyFieldDefinitionList : MxAbObject
    {
        /// <summary>
        /// Identifies this definition: _initKeyAndSubKeys turns its value into the object key, so
        /// any change to it must be followed by that call.
        /// </summary>
        internal MxInteger TypeId;
        internal MxInteger ProcessId;
        /// <summary>
        /// Object group code. The constructors derive it from an object type and a lead flag; 9999
        /// is the fallback value, and it is also the only value for which pushToFavorite writes
        /// Tag.
        /// </summary>
        internal MxInteger RelatedTo;
        /// <summary>
        /// Holds a user or group key. pushToFavorite treats an empty value as a non-private
        /// favorite and then also clears the record's read privilege.
        /// </summary>
        public MxString Owner;
        public MxString ReadAccess;
        public MxString Name;
        public MxString Creator;
        public MxString RequestedBy;
        public MxDateTime CreationDate;
        public MxDateTime LastModifiedDate;
        public MxString LastModifiedBy;
        public MxString Tag;

        // Constructors
        public KeyFieldDefinitionList(KeyFieldDefinitionList RootKFList, string sKeyToSpecifyType, 
            [MarshalAs(UnmanagedType.U1)] bool isLead)
        {
            // The flag ends true only when the whole body has run. If any step throws, for example
            // reading from a null RootKFList, the finally block disposes this instance before the
            // exception leaves the constructor.
            bool disposing = false;
            try
            {
                // Reset must come first: it creates the field objects that the following lines
                // write into, and it gives this list its own new TypeId, which is never copied
                // from the root.
                Reset();
                MxKey theKey = new MxKey(sKeyToSpecifyType);
                // Each known object type maps to a code, and where the type has two codes isLead
                // picks one. For example, a "Company" key with isLead true gives 2, and with false
                // gives 3. Event, Task and Ticket ignore isLead, and any other object type gets
                // 9999.
                if (theKey.IsForObject("Opportunity"))
                {
                    if (isLead)
                        RelatedTo.m_iValue = 0;
                    else
                        RelatedTo.m_iValue = 1;
                }
                else if (theKey.IsForObject("Company"))
                {
                    if (isLead)
                        RelatedTo.m_iValue = 2;
                    else
                        RelatedTo.m_iValue = 3;
                }
                else if (theKey.IsForObject("Contact"))
                {
                    if (isLead)
                        RelatedTo.m_iValue = 4;
                    else
                        RelatedTo.m_iValue = 5;
                }
                else if (theKey.IsForObject("Event"))
                {
                    RelatedTo.m_iValue = 8;
                }
                else if (theKey.IsForObject("Task"))
                {
                    RelatedTo.m_iValue = 6;
                }
                else if (theKey.IsForObject("Ticket"))
                {
                    RelatedTo.m_iValue = 7;
                }
                else
                {
                    RelatedTo.m_iValue = 9999;
                }
                // Only the process id and five text fields are copied, so the derived list shares
                // the root's ProcessId. Tag, both dates and LastModifiedBy keep the empty values
                // that Reset left.
                ProcessId.m_iValue = RootKFList.ProcessId.m_iValue;
                Name.m_sValue = RootKFList.Name.m_sValue;
                Owner.m_sValue = RootKFList.Owner.m_sValue;
                ReadAccess.m_sValue = RootKFList.ReadAccess.m_sValue;
                Creator.m_sValue = RootKFList.Creator.m_sValue;
                RequestedBy.m_sValue = RootKFList.RequestedBy.m_sValue;
                disposing = true;
            } 
            finally
            {
                if (!disposing)
                    Dispose(true);
            }
        }
        public KeyFieldDefinitionList(KeyFieldDefinitionList RootKFList, int iType)
        {
            bool disposing = false;
            try
            {
                Reset();
                // iType is stored exactly as given, with no mapping from an object type; the copy
                // from the root matches the other constructor.
                RelatedTo.m_iValue = iType;
                ProcessId.m_iValue = RootKFList.ProcessId.m_iValue;
                Name.m_sValue = RootKFList.Name.m_sValue;
                Owner.m_sValue = RootKFList.Owner.m_sValue;
                ReadAccess.m_sValue = RootKFList.ReadAccess.m_sValue;
                Creator.m_sValue = RootKFList.Creator.m_sValue;
                RequestedBy.m_sValue = RootKFList.RequestedBy.m_sValue;
                disposing = true;
            } 
            finally
            {
                if (!disposing)
                    Dispose(true);
            }
        }
        public KeyFieldDefinitionList()
        {
            bool disposing = false;
            try
            {
                Reset();
                // The fallback group 9999 makes this a list whose Tag pushToFavorite writes.
                RelatedTo.m_iValue = 9999;
                // A fresh root takes its process id from MxObject.GetRandom(1, 268435455), and
                // lists built from this root copy that id.
                ProcessId.m_iValue = MxObject.GetRandom(1, 268435455);
                disposing = true;
            } 
            finally
            {
                if (!disposing)
                    Dispose(true);
            }
        }

        // Destructor
        private void Dispose()
        {
        }

        public void Reset()
        {
            // Every field follows the same pattern. On the first call the field is still null, so
            // it is built, stored and appended to FieldList once, with a label only when
            // populateFieldLabels is set. Later calls only clear its value, so FieldList never
            // gets duplicates and keeps the order of these blocks.
            if (TypeId == null)
            {
                string sDescriptionLabel;
                if (populateFieldLabels)
                    sDescriptionLabel = "$22373";
                else
                    sDescriptionLabel = "";
                MxInteger pTypeId = new MxInteger("TYPE_ID", sDescriptionLabel, 0, 1000000, false);
                TypeId = pTypeId;
                FieldList.Add(pTypeId);
            }
            else
            {
                TypeId.m_iValue = 0;
            }
            if (ProcessId == null)
            {
                string sDescriptionLabel;
                if (populateFieldLabels)
                    sDescriptionLabel = "$22465";
                else
                    sDescriptionLabel = "";
                MxInteger pProcessId = new MxInteger("PROCESS_ID", sDescriptionLabel, 0, 1000000, false);
                ProcessId = pProcessId;
                FieldList.Add(pProcessId);
            }
            else
            {
                ProcessId.m_iValue = 0;
            }
            if (RelatedTo == null)
            {
                string sDescriptionLabel;
                if (populateFieldLabels)
                    sDescriptionLabel = "$17019";
                else
                    sDescriptionLabel = "";
                // Its upper numeric argument is 9999, the largest code the constructors assign.
                MxInteger pRelatedTo = new MxInteger("OBJECT_GROUP", sDescriptionLabel, 0, 9999, false);
                RelatedTo = pRelatedTo;
                FieldList.Add(pRelatedTo);
            }
            else
            {
                RelatedTo.m_iValue = 0;
            }
            if (Owner == null)
            {
                string sDescriptionLabel;
                if (populateFieldLabels)
                    sDescriptionLabel = "$17909";
                else
                    sDescriptionLabel = "";
                MxString pOwner = new MxString("OWNER", sDescriptionLabel, 0, 500, true);
                Owner = pOwner;
                FieldList.Add(pOwner);
            }
            else
            {
                Owner.m_sValue = "";
            }
            if (ReadAccess == null)
            {
                string sDescriptionLabel;
                if (populateFieldLabels)
                    sDescriptionLabel = "$17910";
                else
                    sDescriptionLabel = "";
                MxString pReadAccess = new MxString("READ_ACCESS", sDescriptionLabel, 0, 500, true);
                ReadAccess = pReadAccess;
                FieldList.Add(pReadAccess);
            }
            else
            {
                ReadAccess.m_sValue = "";
            }
            if (RequestedBy == null)
            {
                string sDescriptionLabel;
                if (populateFieldLabels)
                    sDescriptionLabel = "$17911";
                else
                    sDescriptionLabel = "";
                MxString pRequestedBy = new MxString("REQUESTED_BY", sDescriptionLabel, 0, 500, true);
                RequestedBy = pRequestedBy;
                FieldList.Add(pRequestedBy);
            }
            else
            {
                RequestedBy.m_sValue = "";
            }
            if (Name == null)
            {
                string sDescriptionLabel;
                if (populateFieldLabels)
                    sDescriptionLabel = "$17912";
                else
                    sDescriptionLabel = "";
                // The name field takes 39 here, where the other text fields take 500 or 255.
                MxString pName = new MxString("DESCRIPTION", sDescriptionLabel, 0, 39, true);
                Name = pName;
                FieldList.Add(pName);
            }
            else
            {
                Name.m_sValue = "";
            }
            if (Creator == null)
            {
                string sDescriptionLabel;
                if (populateFieldLabels)
                    sDescriptionLabel = "$17913";
                else
                    sDescriptionLabel = "";
                MxString pCreator = new MxString("CREATOR", sDescriptionLabel, 0, 500, false);
                Creator = pCreator;
                FieldList.Add(pCreator);
            }
            else
            {
                Creator.m_sValue = "";
            }
            if (CreationDate == null)
            {
                string sDescriptionLabel;
                if (populateFieldLabels)
                    sDescriptionLabel = "$17914";
                else
                    sDescriptionLabel = "";
                MxDateTime pCreationDate = new MxDateTime("DATE", sDescriptionLabel, true, false);
                CreationDate = pCreationDate;
                FieldList.Add(pCreationDate);
            }
            else
            {
                // Date fields are cleared by writing an empty string through ValueNoCheck, while
                // the other fields set m_iValue or m_sValue directly.
                CreationDate.ValueNoCheck = "";
            }
            if (LastModifiedBy == null)
            {
                string sDescriptionLabel;
                if (populateFieldLabels)
                    sDescriptionLabel = "$17928";
                else
                    sDescriptionLabel = "";
                MxString pLastModifiedBy = new MxString("MODIFIED_BY", sDescriptionLabel, 0, 500, false);
                LastModifiedBy = pLastModifiedBy;
                FieldList.Add(pLastModifiedBy);
            }
            else
            {
                LastModifiedBy.m_sValue = "";
            }
            if (LastModifiedDate == null)
            {
                string sDescriptionLabel;
                if (populateFieldLabels)
                    sDescriptionLabel = "$17943";
                else
                    sDescriptionLabel = "";
                MxDateTime pLastModifiedDate = new MxDateTime("LAST_MODIFIED", sDescriptionLabel, true, false);
                LastModifiedDate = pLastModifiedDate;
                FieldList.Add(pLastModifiedDate);
            }
            else
            {
                LastModifiedDate.ValueNoCheck = "";
            }
            if (Tag == null)
            {
                string sDescriptionLabel;
                if (populateFieldLabels)
                    sDescriptionLabel = "$17849";
                else
                    sDescriptionLabel = "";
                MxString pTag = new MxString("TAG", sDescriptionLabel, 0, 255, true);
                Tag = pTag;
                FieldList.Add(pTag);
            }
            else
            {
                Tag.m_sValue = "";
            }

            // These settings are applied on every call, not only when the fields are created, so
            // they still hold after any Reset. Name becomes mandatory, and Owner, ReadAccess and
            // RequestedBy must each hold a user or group key from an exclusive option list;
            // RequestedBy uses the creator list.
            Name.m_bMandatory = true;

            Owner.m_bMustBeUserOrGroupKey = true;
            Owner.m_iOptionListId = Convert.ToInt32(OptionListID.OPTIONLIST_OWNER);
            Owner.m_bOptionListExclusive = true;

            ReadAccess.m_bMustBeUserOrGroupKey = true;
            ReadAccess.m_iOptionListId = Convert.ToInt32(OptionListID.OPTIONLIST_READACCESS);
            ReadAccess.m_bOptionListExclusive = true;

            RequestedBy.m_bMustBeUserOrGroupKey = true;
            RequestedBy.m_iOptionListId = Convert.ToInt32(OptionListID.OPTIONLIST_CREATOR);
            RequestedBy.m_bOptionListExclusive = true;

            // TypeId gets a new artificial key even when Reset runs on an existing instance, so a
            // reset changes the object's identity. The object key is then rebuilt to match.
            int iNewId = MxObject.GetNewArtificialKey();
            TypeId.m_iValue = iNewId;
            _initKeyAndSubKeys();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        internal bool pullFromFavorite(IFavorites pFavorite)
        {
            // Copies the record into the fields. The creator, modifier, owner, reader and
            // requester arrive as ids and are turned into user keys by User.GetUserKeyFromId.
            TypeId.m_iValue = pFavorite.Type_Id;
            ProcessId.m_iValue = pFavorite.Process_Id;
            RelatedTo.m_iValue = pFavorite.Related_To;
            Name.m_sValue = pFavorite.Description;
            Creator.m_sValue = User.GetUserKeyFromId(pFavorite.Creator_Id);
            CreationDate.ValueNoCheck = pFavorite.DateCol;
            // The record's DateCol fills both dates, and its Creator_Id fills both Creator and
            // LastModifiedBy.
            LastModifiedDate.ValueNoCheck = pFavorite.DateCol;
            LastModifiedBy.m_sValue = User.GetUserKeyFromId(pFavorite.Creator_Id);
            // A null record tag becomes an empty string.
            Tag.m_sValue = (pFavorite.Tag == null) ? "" : pFavorite.Tag;
            // If Private is 0, both Owner and ReadAccess are cleared, whatever the record's owner
            // and read ids hold. Otherwise the owner is set, and a ReadPriv of 0 clears only
            // ReadAccess.
            if (0 == pFavorite.Private)
            {
                Owner.m_sValue = "";
                ReadAccess.m_sValue = "";
            } 
            else
            {
                Owner.m_sValue = User.GetUserKeyFromId(pFavorite.Owner_Id);
                if (0 == pFavorite.ReadPriv)
                {
                    ReadAccess.m_sValue = "";
                } 
                else
                {
                    ReadAccess.m_sValue = User.GetUserKeyFromId(pFavorite.ReadOnly_Id);
                }
            }
            RequestedBy.m_sValue = User.GetUserKeyFromId(pFavorite.Requestor_Id);
            // TypeId came from the record, so the key is rebuilt; this method always reports
            // success.
            _initKeyAndSubKeys();
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        internal virtual bool pushToFavorite(IFavorites pFavorite, [MarshalAs(UnmanagedType.U1)] bool forceRelatedTo, ref bool modified)
        {
            // An empty name triggers Name.checkMandatory before anything else runs.
            string value = Name.m_sValue;
            if (0 == value.Length)
            {
                Name.checkMandatory();
            }

            // modified is cleared after the name check and before any FieldPublicEqual call, so an
            // early false return leaves it false.
            modified = false;
            // Validate Type ID
            if (!forceRelatedTo)
            {
                // Without forceRelatedTo, a zero TypeId stops the push before any record property
                // is written. With forceRelatedTo, this test is skipped, and the group and process
                // id are pushed; the normal path never writes those two.
                if (0 == TypeId.m_iValue)
                {
                    return false;
                }
            }
            else
            {
                if (FieldPublicEqual(pFavorite.Related_To, RelatedTo.m_iValue, ref modified))
                {
                    pFavorite.Related_To = RelatedTo.m_iValue;
                }
                if (FieldPublicEqual(pFavorite.Process_Id, ProcessId.m_iValue, ref modified))
                {
                    pFavorite.Process_Id = ProcessId.m_iValue;
                }
            }
            // Data_Type is always targeted at 1. The creation date is read through
            // CreationDate.Value, whereas pullFromFavorite writes it through ValueNoCheck.
            if (FieldPublicEqual(pFavorite.Data_Type, 1, ref modified))
            {
                pFavorite.Data_Type = 1;
            }
            if (FieldPublicEqual(pFavorite.Description, Name.m_sValue, ref modified))
            {
                pFavorite.Description = Name.m_sValue;
            }
            if (FieldPublicEqual(pFavorite.DateCol, CreationDate.Value, ref modified))
            {
                pFavorite.DateCol = CreationDate.Value;
            }

            // Tag is pushed only for the fallback group 9999; for other groups the record's tag is
            // left as it is.
            if (RelatedTo.m_iValue == 9999)
            {
                if (FieldPublicEqual(pFavorite.Tag, Tag.m_sValue, ref modified))
                {
                    pFavorite.Tag = Tag.m_sValue;
                }
            }

            // A non-empty owner marks the record private with the owner's id. A non-empty read
            // access then sets ReadPriv to 1 with its id, while an empty one sets ReadPriv to 0
            // and leaves ReadOnly_Id as it was. An empty owner sets both Private and ReadPriv to 0
            // and leaves Owner_Id unchanged.
            string ownerUserKeyString = Owner.m_sValue;
            if (0 != ownerUserKeyString.Length)
            {
                string ownerKeyString = User.GetUserIdFromKey(Owner.m_sValue);
                if (FieldPublicEqual(pFavorite.Private, 1, ref modified))
                {
                    pFavorite.Private = 1;
                }
                if (FieldPublicEqual(pFavorite.Owner_Id, ownerKeyString, ref modified))
                {
                    pFavorite.Owner_Id = ownerKeyString;
                }
                string readAccessUserKeyString = ReadAccess.m_sValue;
                if (0 != readAccessUserKeyString.Length)
                {
                    string readAccessKeyString = User.GetUserIdFromKey(ReadAccess.m_sValue);
                    if (FieldPublicEqual(pFavorite.ReadPriv, 1, ref modified))
                    {
                        pFavorite.ReadPriv = 1;
                    }
                    if (FieldPublicEqual(pFavorite.ReadOnly_Id, readAccessKeyString, ref modified))
                    {
                        pFavorite.ReadOnly_Id = readAccessKeyString;
                    }
                } 
                else
                {
                    if (FieldPublicEqual(pFavorite.ReadPriv, 0, ref modified))
                    {
                        pFavorite.ReadPriv = 0;
                    }
                }
            }
            else
            {
                if (FieldPublicEqual(pFavorite.Private, 0, ref modified))
                {
                    pFavorite.Private = 0;
                }
                if (FieldPublicEqual(pFavorite.ReadPriv, 0, ref modified))
                {
                    pFavorite.ReadPriv = 0;
                }
            }

            // An empty requester leaves Requestor_Id unchanged. Creator, LastModifiedBy and
            // LastModifiedDate are never pushed.
            string requestorUserKeyString = RequestedBy.m_sValue;
            if (0 != requestorUserKeyString.Length)
            {
                string requestorKeyString = User.GetUserIdFromKey(RequestedBy.m_sValue);
                if (FieldPublicEqual(pFavorite.Requestor_Id, requestorKeyString, ref modified))
                {
                    pFavorite.Requestor_Id = requestorKeyString;
                }
            }

            return true;
        }

        internal void _initKeyAndSubKeys()
        {
            // The key's value is TypeId's text, and ResetKey accepts only keys with this same
            // object name, so a key built here can be passed back to it.
            m_key.ObjectName = "FAVORITE_TYPE";
            m_key.Value = TypeId.ToString();
        }
        public override void ResetKey(string sKey)
        {
            MxKey k = new MxKey(sKey);
            // A key for any other object throws MxKeyTypeException, and a value that is not an
            // integer makes Convert.ToInt32 throw. For example, a FAVORITE_TYPE key with value
            // "42" sets TypeId to 42 and rebuilds m_key; every other field keeps its value.
            if (!k.IsForObject("FAVORITE_TYPE"))
            {
                throw new MxKeyTypeException(sKey);
            }
            int iTypeId = Convert.ToInt32(k.Value);
            TypeId.m_iValue = iTypeId;
            _initKeyAndSubKeys();
        }

        // Public Properties
        public string DisplayName
        {
            get
            {
                return Name.m_sValue;
            }
        }

        //! MxAbObject override.
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // On the disposing path, base.Dispose(true) sits in a finally block, so base cleanup
            // runs even if the local step throws. The finalizer path goes straight to
            // base.Dispose(false).
            if (disposing)
            {
                try
                {
                    Dispose();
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
    }
}
