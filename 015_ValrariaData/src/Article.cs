using System;
using System.Text;
using System.Resources;
using System.Reflection;
using System.Data;
using System.Collections;
using System.Collections.Specialized;
using BridaTix;

namespace Valraria.Data
{
    //--------------------------------------------------------------------------------
    /// <summary>
    /// Create an article object with the Valraria naming standards, join the 
    /// database fields to the fields in this object and add the fields.
    /// Descriptive information is in the Valraria Database Programers guide.
    /// </summary>
    [Serializable()]
    public class Article: MxAbObject
    {


        /// <summary>
        /// The article's document id.
        /// </summary>
        internal MxString DocumentId;

        /// <summary>
        /// The article's document number.
        /// </summary>
        internal MxInteger DocumentNumber;


        /// <summary>
        /// The Record Id for the record. 
        ///
        /// This value is globally unique for the record (regardless of the
        /// database it is in).  This value should not be changed by any user
        /// code.
        /// </summary>
        public MxInteger RecordId;

        #region Data Fields

        /// <summary>
        /// The user who created the document. User ID.
        /// </summary>
        public MxString Creator;

        /// <summary>
        /// The date the document was created.
        /// </summary>
        public MxDateTime CreationDate;

        /// <summary>
        /// The date the document was last changed.
        /// </summary>
        public MxDateTime LastModifyDate;

        /// <summary>
        /// The user who owns the document.
        /// </summary>
        public MxString Owner;

        /// <summary>
        /// This flag is used by Valraria to determine if the current user has
        /// the document checked out.
        /// </summary>
        public MxInteger Flag;

        /// <summary>
        /// This document's status.
        /// 0 Draft (modifiable)
        /// 1 in approval (not modifiable)
        /// 2 approved (not modifiable)
        /// 3 obsolete (not modifiable)
        /// </summary>
        public MxInteger Status;

        /// <summary>
        /// The name of the document.
        /// </summary>
        public MxString Name;

        /// <summary>
        /// The file extension (type) of the document.
        /// </summary>
        public MxString Extension;

        /// <summary>
        /// The description of the document
        /// </summary>
        public MxString Description;

        /// <summary>
        /// Key word description
        /// </summary>
        public MxString KeyWords;

        /// <summary>
        ///  An article number
        /// </summary>
        public MxString ArticleNumber;

        /// <summary>A string representing the Data (the mime64 encoded document)</summary>
        public MxString Data;

        /// <summary>
        /// The number of bytes in size of the document
        /// </summary>
        public MxInteger DocumentBytes;

        #endregion


        /// <summary>
        /// Constructor
        /// </summary>
        public Article()
        {
            // bError starts false and becomes true only once Reset returns, so the finally block
            // disposes the base only when Reset threw; the exception still propagates after
            // disposal.
            bool bError = false;
            try
            {
                Reset();
                bError = true;
            }
            finally
            {
                if (bError == false)
                {
                    // Reached only on a failed Reset, releasing base resources of a half-built
                    // object before the exception leaves the constructor.
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Free the memory
        /// </summary>
        private void FreeMemory()
        {
        }


        /// <summary>
        /// Reset the article object, reset all the fields. This resets the unique
        /// id value to 0, so this should be called before adding an article.
        /// </summary>
        public void Reset()
        {
            // Each field is created and added to FieldList only the first time; later calls just
            // clear the value, so calling Reset again never adds a field twice.
            if (RecordId == null)
            {
                // The lower bound is 1, yet the reset branch below sets 0, so a reset record id
                // sits outside the declared range.
                RecordId = new MxInteger("RecordId",populateFieldLabels ? "RecordId not in database":"", 1, 1000000, false);
                FieldList.Add(RecordId);
            }
            else
            {
                // Cleared to 0 so that a reused object is read as a record not yet added.
                RecordId.Value = 0;
            }

            if (DocumentId == null)
            {
                DocumentId = new MxString("DocumentId",populateFieldLabels ? "Document Name not in database":"" , 0, 60, false);
                FieldList.Add(DocumentId); //add field to object
            }
            else
            {
                DocumentId.Value = "";
            }

            if (DocumentNumber == null)
            {
                DocumentNumber = new MxInteger("DocumentNumber", populateFieldLabels ? "Document Number not in database":"", 0, 59999, false);
                FieldList.Add(DocumentNumber);
            }
            else
            {
                DocumentNumber.Value = 0;
            }


            if (Creator == null)
            {
                Creator = new MxString("Creator", populateFieldLabels ? "Creator not in database":"", 0, 500, false);
                FieldList.Add(Creator);
            }
            else
            {
                Creator.Value = "";
            }

            if (CreationDate == null)
            {
                CreationDate = new MxDateTime("CreationDate", populateFieldLabels ? "Creation Date not in database":"", false, false);
                FieldList.Add(CreationDate);
            }
            else
            {
                // ValueNoCheck is used because an empty string is not a valid date and must bypass
                // the field's validation.
                CreationDate.ValueNoCheck = "";
            }

            if (LastModifyDate == null)
            {
                LastModifyDate = new MxDateTime("LastModifyDate", populateFieldLabels ? "Last Modify Date not in database":"", false, false);
                FieldList.Add(LastModifyDate);
            }
            else
            {
                LastModifyDate.ValueNoCheck = "";
            }

            if (Owner == null)
            {
                Owner = new MxString("Owner", populateFieldLabels ? "Owner not in database":"", 0, 60, true);
                FieldList.Add(Owner);
            }
            else
            {
                Owner.Value = "";
            }

            if (Flag == null)
            {
                // Declared range is 1 to 1000000 while the reset branch writes 0, the value for a
                // cleared object.
                Flag = new MxInteger("Flag", populateFieldLabels ? "Flag not in database":"", 1, 1000000, true);
                FieldList.Add(Flag);
            }
            else
            {
                Flag.Value = 0;
            }

            if (Status == null)
            {
                // Range 0 to 3 matches the four status values: draft, in approval, approved and
                // obsolete.
                Status = new MxInteger("Status", populateFieldLabels ? "Status not in database":"", 0, 3, true);
                FieldList.Add(Status);
            }
            else
            {
                Status.Value = 0;
            }

            if (Name == null)
            {
                // Minimum length 1; together with Mandatory below, a nameless article is invalid,
                // and Save refuses an empty name.
                Name = new MxString("Name", populateFieldLabels ? "Name not in database":"", 1, 260, true);
                FieldList.Add(Name);
            }
            else
            {
                Name.Value = "";
            }

            if (Extension == null)
            {
                Extension = new MxString("Extension", populateFieldLabels ? "Extension not in database":"", 0, 32, true);
                FieldList.Add(Extension);
            }
            else
            {
                Extension.Value = "";
            }

            if (Description == null)
            {
                Description = new MxString("Description", populateFieldLabels ? "Description not in database":"", 0, 256, true);
                FieldList.Add(Description);
            }
            else
            {
                Description.Value = "";
            }

            if (KeyWords == null)
            {
                KeyWords = new MxString("KeyWords", populateFieldLabels ? "KeyWords not in database":"", 0, 1024, true);
                FieldList.Add(KeyWords);
            }
            else
            {
                KeyWords.Value = "";
            }

            if (ArticleNumber == null)
            {
                ArticleNumber = new MxString("ArticleNumber", populateFieldLabels ? "Article number not in database":"", 0, 60, false);
                FieldList.Add(ArticleNumber);
            }
            else
            {
                ArticleNumber.Value = "";
            }

            if (Data == null)
            {
                // Data holds the encoded document as text, capped at 0xffff (65535) characters.
                Data = new MxString("Data", populateFieldLabels ? "Document not in database":"", 0, 0xffff, true);
                FieldList.Add(Data);
            }
            else
            {
                Data.Value = "";
            }

            if (DocumentBytes == null)
            {
                DocumentBytes = new MxInteger("DocumentBytes", populateFieldLabels ? "Document size not in database":"", 0, 999999999, false);
                FieldList.Add(DocumentBytes);
            }
            else
            {
                DocumentBytes.Value = 0;
            }


            //set up the info we know about any given field.
            Name.InternalMandatory = true;

            // Owner and Creator must hold a user or group key and take values only from their
            // exclusive option lists.
            Owner.m_bMustBeUserOrGroupKey = true;
            int id = Convert.ToInt32(OptionListID.OPTIONLIST_ART_OWNER);
            Owner.OptionListID = id;
            Owner.InternalOptionListExclusive = true;

            Creator.m_bMustBeUserOrGroupKey = true;
            id = Convert.ToInt32(OptionListID.OPTIONLIST_CREATOR);
            Creator.OptionListID = id;
            Creator.InternalOptionListExclusive = true;

            id = Convert.ToInt32(OptionListID.OPTIONLIST_ART_STATUS);
            Status.OptionListID = id;
            Status.InternalOptionListExclusive = true;

            id = Convert.ToInt32(OptionListID.OPTIONLIST_ART_EXTENSION);
            Extension.OptionListID = id;
            Extension.InternalOptionListExclusive = true;

            // Cleared on every reset so the approver rights of a previously loaded document do not
            // carry over to this one.
            m_bIsApprover = false;

            //compute key
            ComputeKey();
        }

        //--------------------------------------------------------------------------------
        /// <summary>
        /// Load an Article given that the database is positioned in the correct
        /// document.
        /// </summary>
        /// <param name="pArticles"></param>
        /// <param name="pArticleAccess"></param>
        /// <returns>True for success, false for failure</returns>
        internal bool Load(IDocuments pArticles, ArticleAccess pArticleAccess)
        {
            bool bIsApprover = false, bHasRight = false, bMod;
            
            // Fields are copied straight from the current database record; the record must already
            // be positioned by the caller.
            RecordId.Value = pArticles.Record_Id;

            DocumentId.Value = pArticles.Document_Id;
            DocumentNumber.Value = pArticles.Document_Number;
            // Creator is stored in the record as an id and converted here by User.GetUserKeyFromId; Save
            // converts Owner back with User.GetUserIdFromKey.
            Creator.Value = User.GetUserKeyFromId(pArticles.Creator_Id);
            CreationDate.ValueNoCheck = pArticles.Create_Date;
            LastModifyDate.ValueNoCheck = pArticles.Last_Modify_Date;
            Flag.Value = pArticles.Flag;
            Status.Value = pArticles.Status;
            Name.Value = pArticles.Name;
            Extension.Value = pArticles.Extension;
            Description.Value = pArticles.Description;
            KeyWords.Value = pArticles.KeyWords;
            ArticleNumber.Value = pArticles.Article_Number;
            DocumentBytes.Value = pArticles.Size;

            //a document with private = 1 is a doc to be kept private,
            //and the flag is 0 if there is no id there.
            if (0 == pArticles.Private)
            {
                // A public document (Private == 0) has no owner, so Owner is cleared even if the
                // record holds an owner id.
                Owner.Value = "";
            }
            else
            {
                Owner.Value = User.GetUserKeyFromId(pArticles.Owner_Id);
            }

            //compute key
            ComputeKey();

            // Without an access object the modifiable flags stay at their previous values and the
            // approver flag is not updated.
            if (null != pArticleAccess)
            {
                int iStatus = Status.Value;
                bool bIsStatusDraft = (0 == iStatus);

                bool bIsStatusApproved = (2 == iStatus);

                //might be approver and have special rights
                pArticleAccess.SetOwnerAndPrivacyFilters(this, ref bHasRight, ref bIsApprover);

                // Editable when the status is draft or approved, or the user is an approver; in
                // approval (1) and obsolete (3) lock non-approvers out. Example: status 1 with
                // bIsApprover false gives bMod false.
                bMod = (bIsStatusDraft || bIsApprover || bIsStatusApproved) ? true : false;
                Owner.m_bModifiable = bMod;
                Flag.m_bModifiable = bMod;
                Status.m_bModifiable = bMod;
                Name.m_bModifiable = bMod;
                Extension.m_bModifiable = bMod;
                Description.m_bModifiable = bMod;
                KeyWords.m_bModifiable = bMod;
                Data.m_bModifiable = bMod;

                //save info
                m_bIsApprover = bIsApprover;
            }

            // Load never reports failure.
            return true;
        }

        //--------------------------------------------------------------------------------
        /// <summary>
        /// Save this interface into the document. The database must already be
        /// positioned at the record. We know that this isn't an addition. This
        /// does not modify the database.
        /// </summary>
        /// <param name="pDocuments"></param>
        /// <returns>True for success, false for failure</returns>
        internal virtual bool Save( IDocuments pDocuments, bool bOnlyModifyIfNewerOrForce, ref bool IsModified)
        {
            string s = Name.Value;

            //verify fields
            int iLength = 0;
            // An empty name aborts the save before any field is written, so nothing is changed in
            // the record.
            if (s.Length == iLength)
                return false;

            //fields that can't be modified
            if (FieldPublicEqual(pDocuments.Create_Date, CreationDate.Value, ref IsModified))
            {
                // Each FieldPublicEqual call compares the record's value with this object's and sets
                // IsModified when they differ; a field is written only when its test returns true.
                pDocuments.Create_Date = CreationDate.Value;
            }

            if (FieldPublicEqual(pDocuments.Last_Modify_Date, LastModifyDate.Value, ref IsModified))
            {
                pDocuments.Last_Modify_Date = LastModifyDate.Value;
            }

            //fields that that can be modified
            int iNoField = Flag.Value;
            if (FieldPublicEqual(pDocuments.Flag, iNoField, ref IsModified))
            {
                pDocuments.Flag = Flag.Value;
            }

            int iValue = Status.Value;

            if (FieldPublicEqual(pDocuments.Status, iValue, ref IsModified))
            {
                pDocuments.Status = Status.Value;
            }
            string sString = Name.Value;
            if (FieldPublicEqual(pDocuments.Name, sString, ref IsModified))
            {
                pDocuments.Name = Name.Value;
            }
            sString = Extension.Value;
            if (FieldPublicEqual(pDocuments.Extension, sString, ref IsModified))
            {
                pDocuments.Extension = Extension.Value;
            }
            sString = Description.Value;
            if (FieldPublicEqual(pDocuments.Description, sString, ref IsModified))
            {
                pDocuments.Description = Description.Value;
            }
            sString = KeyWords.Value;
            if (FieldPublicEqual(pDocuments.KeyWords, sString, ref IsModified))
            {
                pDocuments.KeyWords = KeyWords.Value;
            }

            //modify owner
            s = Owner.Value;
            // A non-empty owner makes the document private with that owner; an empty one makes it
            // public and leaves the stored owner id untouched.
            if (0 != s.Length)
            {
                // The owner is written back as a user key, the reverse of the User.GetUserKeyFromId conversion
                // done on load.
                string sKey = User.GetUserIdFromKey(Owner.Value);
                if (FieldPublicEqual(pDocuments.Private, 1, ref IsModified))
                {
                    pDocuments.Private = 1;
                }
                if (FieldPublicEqual(pDocuments.Owner_Id, sKey, ref IsModified))
                {
                    pDocuments.Owner_Id = sKey;
                }
            }
            else
            {
                //make this a public document, owner is nobody
                if (FieldPublicEqual(pDocuments.Private, 0, ref IsModified))
                {
                    pDocuments.Private = 0;
                }
            }

            //special data setting - writing strings to the database.
            string sExtension = pDocuments.Extension.ToUpper();
            // The stored extension, not this object's, decides the branch; it is read after the
            // extension has been written above, so a changed extension already applies here. Only
            // OLE documents have their data compared and written.
            if (0 == sExtension.CompareTo("OLE"))
            {
                //need to convert string into a byte array for db

                //OLE documents stored as byte array
                System.Array OleData = pDocuments.Data as System.Array;
                // The record returns the data as a COM array; each element is turned into a byte
                // before decoding.
                byte[] ByteArray = new byte[OleData.Length];
                for (int i = 0; i < OleData.Length; i++)
                {
                    ByteArray[i] = Convert.ToByte(OleData.GetValue(i));
                }

                //now take the bytes and convert to a string value to compare
                Encoding enc = Encoding.Default;
                // Encoding.Default is the system ANSI code page, the same encoding used to write
                // the bytes below, so an unchanged document compares equal.
                string sOleString = enc.GetString(ByteArray);

                //now compare with what is in the database
                if ((0 != Data.Value.CompareTo(sOleString)))
                {
                    byte[] utf8bytes = Encoding.Default.GetBytes(Data.Value);
                    pDocuments.Data = utf8bytes;
                    // Set directly because the data comparison does not go through FieldPublicEqual.
                    IsModified = true;
                }
            }


            //everything went ok
            return true;
        }




        /// <summary>
        /// Compute the key for this record.
        /// </summary>
        internal void ComputeKey()
        {
            m_key.ObjectName = "Article"; //no localization necassary
            // Key is the document id and number joined by "^"; for example id "A12" and number 7
            // give the value "A12^7".
            m_key.Value = DocumentId.ToString() + "^" + DocumentNumber.ToString();
        }

        /// <summary>
        /// Initialize the document with the info from this.
        /// </summary>
        /// <param name="pDocuments"></param>
        internal void FilterDocument(ref BridaTix.IDocuments pDocuments)
        {
            // Filters by this object's current key, so ComputeKey must have run after any id or
            // number change.
            SetDocumentFilter(ref pDocuments, m_key.ToString());
        }

        /// <summary>
        /// Set the filters to find this document.
        /// </summary>
        /// <param name="pDocument"></param>
        /// <param name="sKey"></param>
        internal static void SetDocumentFilter(ref BridaTix.IDocuments pDocument, string sKey)
        {
            MxKey key = new MxKey(sKey);
            if (key.IsForObject("Article"))
            {
                // Both the id and the number are set inside one sub filter, so a match must meet
                // both.
                pDocument.SubFilterStart(true, false);
                pDocument.Document_Id = key.Value1;
                // Convert.ToInt32 throws if the second key part is not a whole number.
                pDocument.Document_Number = Convert.ToInt32(key.Value2);
                pDocument.SubFilterEnd();
            }
            else
            {
                throw new MxKeyTypeException(sKey);
            }
        }

        //--------------------------------------------------------------------------------
        /// <summary>
        /// Resets the object based on the given key. If sKey is a key to an
        /// Article object. Throws MxKeyTypeException if the object supports
        /// one key type and it is not the same as sKey.
        /// </summary>
        /// <param name="sKey">One clear key of most used key type</param>
        public override void ResetKey(string sKey)
        {
            MxKey key = new MxKey(sKey);
            if (key.IsForObject("Article"))
            {
                DocumentId.Value = key.Value1;
                // The same conversion applies here; a non-numeric second part throws before the
                // key is recomputed.
                DocumentNumber.Value = Convert.ToInt32(key.Value2);
            }
            else
            {
                throw new MxKeyTypeException(sKey);
            }
            ComputeKey();
        }



        /// <summary>
        /// Gets name of status from article status index (query value)
        /// </summary>
        /// <param name="idx"></param>
        /// <param name="colStr"></param>
        /// <returns></returns>
        public static string GetStatusName(int idx, NameValueCollection colStr)
        {
            string sCaption = null;
            ResourceManager rm = new ResourceManager(ar.coe(30809), Assembly.GetAssembly(typeof(Article)));
            // An index outside 0 to 3 leaves sCaption null, and the lookups below are then made
            // with a null name.
            switch (idx)
            {
                case 0:
                    sCaption = ar.coe(96339);
                    break;
                case 1:
                    sCaption = ar.coe(96366);
                    break;
                case 2:
                    sCaption = ar.coe(96269);
                    break;
                case 3:
                    sCaption = ar.coe(96298);
                    break;
            }

            // A caption found in the collection takes priority; otherwise the resource text for
            // the same name is used.
            if (colStr == null)
            {
                sCaption = rm.GetString(sCaption);
            }
            else if(colStr[sCaption] == null)
            {
                sCaption = rm.GetString(sCaption);
            }
            else
            {
                sCaption = colStr[sCaption];
            }
            return sCaption;
        }



        /// <summary>
        /// Gets name of status from article status index (query value)
        /// </summary>
        /// <param name="idx"></param>
        /// <returns></returns>
        public static string GetStatusName(int idx)
        {
            return GetStatusName(idx, null);
        }

        //--------------------------------------------------------------------------------
        /// <summary>
        /// Retrieve all article status values to a option list
        /// </summary>
        /// <returns></returns>
        public OptionList ReadStatusList()
        {
            OptionList list = new OptionList();
            NameValueCollection _names;
            // The status list always offers draft and approved; in approval and obsolete are added
            // only for an approver, as recorded by the last Load.
            _names = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId);
            OptionAccess.AddOptionValue(list, 0, Article.GetStatusName(0, _names), ar.coe(17500));
            if (m_bIsApprover)
            {
                _names = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId);
                OptionAccess.AddOptionValue(list, 0, Article.GetStatusName(1, _names), ar.coe(17502));
            }
            _names = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId);
            OptionAccess.AddOptionValue(list, 0, Article.GetStatusName(2, _names), ar.coe(17504));
            if (m_bIsApprover)
            {
                _names = MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId);
                OptionAccess.AddOptionValue(list, 0, Article.GetStatusName(3, _names), ar.coe(38055));
            }
            return list;
        }

        /// <summary>
        /// Free the memory, this should only be called by Dispose and derived destructors.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool bDispose)
        {
            // On an explicit dispose FreeMemory runs first, and the finally block makes sure the
            // base is still disposed if it throws.
            if (bDispose)
            {
                try
                {
                    FreeMemory();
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

        /// <summary></summary>
        internal bool m_bIsApprover;
    }


    /// <summary>
    /// Container for articles
    /// </summary>
    [Serializable()]
    public class ArticleList : System.Collections.CollectionBase, System.IDisposable
    {
        /// <summary>
        /// Construct the list
        /// </summary>
        public ArticleList()
        {
        }


        /// <summary>
        /// Delete all the objects
        /// </summary>
        private void DeleteAll()
        {
        }

        /// <summary>
        /// Add the article
        /// </summary>
        /// <param name="pArticle"></param>
        /// <returns></returns>
        public int Add(Article pArticle)
        {
            return List.Add(pArticle);
        }

        /// <summary>
        /// Remove the article
        /// </summary>
        /// <param name="iIndex"></param>
        public void Remove(int iIndex)
        {
            int iCount = Count;
            iCount = iCount - 1;
            // Valid indexes run from 0 to Count - 1; anything else, including any index on an
            // empty list, throws an OverflowException rather than the list's own exception.
            if ((iIndex >= 0) && (iIndex <= iCount))
            {
                List.RemoveAt(iIndex);
            }
            else
            {
                throw new OverflowException(ar.coe(22930));
            }
        }

        /// <summary>Insert an item</summary>
        public void Insert(int index, Article value)
        {
            List.Insert(index, value);
        }

        /// <summary>Set an item</summary>
        public void SetItem(int index, Article value)
        {
            List[index] = value;
        }

        /// <summary>Get an item</summary>
        public Article GetItem(string sKey)
        {
            int i = 0;
            while (i < List.Count)
            {
                Article a = List[i] as Article;
                // Keys are matched by exact, culture-sensitive string comparison; the first match
                // is returned, and no match throws MxFindObjectException.
                if (0 == a.m_key.ToString().CompareTo(sKey))
                {
                    return a;
                }
                i++;
            }
            throw new MxFindObjectException(sKey);
        }

        /// <summary>Article given the document id</summary>
        /// <remarks>Assumes a list of articles with only one version (only documents not revisions)</remarks>
        public Article this[string sKey]
        {
            get
            {
                int i = 0;
                while (i < List.Count)
                {
                    Article dd = List[i] as Article;
                    if (0 == dd.m_key.ToString().CompareTo(sKey))
                    {
                        return dd;
                    }
                    i++;
                }
                throw new MxFindObjectException(sKey);
            }
        }

        /// <summary>Article given the index</summary>
        public Article this[int index]
        {
            get
            {
                // An entry that is not an Article comes back as null instead of throwing.
                return List[index] as Article;
            }
            set
            {
                List[index] = value;
            }
        }

        //--------------------------------------------------------------------------------
        /// <summary>
        /// Clean up the memory
        /// </summary>
        protected virtual void Dispose(bool bDispose) /* true = clean up all the managed references */
        {
            if (bDispose)
            {
                DeleteAll();
            }
        }
        /// <summary>Dispose</summary>
        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}
