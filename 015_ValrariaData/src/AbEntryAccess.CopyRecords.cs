/*
 * Copies or moves the data attached to one address-book record onto another: activities, notes,
 * projects, quotes, addresses, cases, opportunities, custom records and link rows. MxKey splits
 * each key into an id (Value1) and a number (Value2). Most methods filter a host object by the
 * source pair, call Select and walk the rows with GetNext. A move rewrites the ids and calls
 * Update. A copy saves the fields, Clears, sets the target ids and Inserts, and may delete the
 * source row. CopyCSCases and CopyOpportunities insert each record's copy, then run the note,
 * activity, document, link and custom-record copies for it.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Globalization;
using System.Text;

namespace Valraria.Data
{
    /// <summary>
    /// The AbEntryAccess class is a logical class that can access
    /// all address book entries irrespective of whether its a 
    /// contact, individual or company.
    /// </summary>
    
    public partial class AbEntryAccess : MxAbAccess
    {

    #region methods

    /// <summary>
        /// Copy the activity in the from key to the to key.
        /// </summary>
        internal void CopyActivity( string fromKey,string toKey,bool bDeleteSource)
        {
            // The rights check comes first. A user without document-insert rights gets an
            // immediate return, so no activity is copied or deleted, even when bDeleteSource is
            // set, and no host object is created.
            User loggedInUser = this.GetLoggedInUser(this.m_sLoginString);
            
            if(!loggedInUser.Rights.DocumentInsert.Value)
                return;
            // ActivityObj drives the select over the source rows and is also reused for each
            // insert. Its fields are reset with Clear before each copy is written.
            BridaTix.ILetters ActivityObj = this.m_pMaHost.CreateObject("ILetters", this.m_sLoginString) as BridaTix.ILetters;
            // A source activity is deleted through its own object, so that ActivityObj keeps its select.
            BridaTix.ILetters SourceObj = this.m_pMaHost.CreateObject("ILetters", this.m_sLoginString) as BridaTix.ILetters;
            // fromKey must split into an id and a numeric part. These lines run before the try, so
            // a non-numeric Value2 makes Convert.ToInt32 throw straight to the caller.
            MxKey fromMxKey = new MxKey(fromKey);
            string fromContactId = fromMxKey.Value1;
            int fromContactNumber = Convert.ToInt32(fromMxKey.Value2);

            try
            {
                ActivityObj.Clear();
                // The filter is built between SubFilterStart and EndSelect from the source id and
                // number. Select(0) then opens the matching rows, and a false result skips the
                // whole loop.
                ActivityObj.SubFilterStart(true, false);
                ActivityObj.Client_Id = fromContactId;
                ActivityObj.Contact_Number = fromContactNumber;

                ActivityObj.EndSelect();
                if(ActivityObj.Select(0))
                {
    				
                    // This is a do-while, so the body runs for the row Select found before GetNext
                    // is asked for another one. GetNext returning false ends the loop.
                    do
                    {
                        // Every field is captured before the insert. Once Clear runs, the object
                        // no longer holds the source row, which is then found by its Record_Id.
                        string Owner_Id = ActivityObj.Owner_Id, ReadOnly_Id = ActivityObj.ReadOnly_Id;
                        int Private = ActivityObj.Private, ReadPriv = ActivityObj.ReadPriv, Table_Id = ActivityObj.Table_Id;
                        string Description = ActivityObj.Description;
                        int Doc_Size = ActivityObj.Doc_Size;
                        string DateCol = ActivityObj.DateCol, OleDocType = ActivityObj.Ole_Doc_Type;
                        string Creator_Id = ActivityObj.Creator_Id; int Entity_Type = ActivityObj.Entity_Type;
                        byte[] TextCol = ActivityObj.TextCol;
                        string Category = ActivityObj.Category;
                        int Record_Id = ActivityObj.Record_Id;
                        
                        // GetDescription hands the detail back as an object. When it reports
                        // false, strDetail stays empty and an empty detail is written to the copy.
                        string strDetail = "";
                        object objTempDetail = new object();
                        if (ActivityObj.GetDescription(out objTempDetail))
                        {
                            strDetail = objTempDetail.ToString();
                        }
                        
                        
                        // With a null or empty toKey no copy is made, but the bDeleteSource block
                        // below still runs, so such a call only deletes the source activities.
                        if (!String.IsNullOrEmpty(toKey))
                        {
                            // toKey is parsed again for every row and yields the same parts each
                            // time. A non-numeric number part throws here, inside the try, and the
                            // catch ends the whole copy without a report.
                            MxKey toMxKey = new MxKey(toKey);
                            string toContactId = toMxKey.Value1;
                            int toContactNumber = Convert.ToInt32(toMxKey.Value2);
                            
                            //Insert it back with the new Contact_Id and Contact_Number
                            ActivityObj.Clear();
                            ActivityObj.Owner_Id = Owner_Id;
                            ActivityObj.Private = Private;
                            ActivityObj.ReadOnly_Id = ReadOnly_Id;
                            ActivityObj.ReadPriv = ReadPriv;
                            ActivityObj.Client_Id = toContactId;
                            ActivityObj.Contact_Number = toContactNumber;
                            ActivityObj.Table_Id = Table_Id;
                            ActivityObj.Description = Description;
                            ActivityObj.Doc_Size = Doc_Size;
                            ActivityObj.DateCol = DateCol;
                            ActivityObj.Ole_Doc_Type = OleDocType;
                            ActivityObj.Creator_Id = Creator_Id;
                            ActivityObj.Entity_Type = Entity_Type;
                            ActivityObj.TextCol = TextCol;
                            ActivityObj.Category = Category;
                            // A failed insert throws MxMaAccessInsertException with the object's
                            // last event text. The catch below swallows it, so the remaining
                            // activities stay uncopied and the call still returns normally.
                            if (!ActivityObj.Insert())
                            {
                                throw new MxMaAccessInsertException(ActivityObj.GetLastEventDesc());
                            }
                            // SetDescription runs only after Insert has succeeded. A failed insert
                            // throws first, so no detail is written for it.
                            ActivityObj.SetDescription(strDetail);
                        }
                        //Delete the activity, only once its copy is inserted
                        if (bDeleteSource)
                        {
                            // The source row is looked up again by Record_Id with Select(1) and
                            // then deleted. If either step fails, MxMaAccessDeleteException ends
                            // the loop, and later rows are neither copied nor deleted.
                            SourceObj.Clear();
                            SourceObj.Record_Id = Record_Id;
                            if (!SourceObj.Select(1) || !SourceObj.Delete())
                            {
                                throw new MxMaAccessDeleteException(SourceObj.GetLastEventDesc());
                            }
                            SourceObj.EndSelect();
                        }
                    }while(ActivityObj.GetNext());
    				
                    ActivityObj.EndSelect();
                }
                // The releases sit inside the try, so an exception skips them.
                MxAccess.ReleaseComObject(ActivityObj);
                MxAccess.ReleaseComObject(SourceObj);
            }
            catch (Exception ex)
            {
                //Note: Don't want to fail the main operation if there is an exception here
            }
        }

        /// <summary>
        /// Copy the projects in the from key to the to key.
        /// </summary>
        internal void CopyProjects(string fromKey, string toKey)
        {
            // Despite the name, rows are not duplicated. Each action-plan row of the source is
            // rewritten in place with Update, so it leaves the source key rather than being
            // copied.
            BridaTix.IActionPlanTbl actionPlanTblObj = this.m_pMaHost.CreateObject("IActionPlanTbl", this.m_sLoginString) as BridaTix.IActionPlanTbl;
            // Parsing happens before the try, so a malformed fromKey throws to the caller instead
            // of being swallowed.
            MxKey fromMxKey = new MxKey(fromKey);
            string fromContactId = fromMxKey.Value1;
            int fromContactNumber = Convert.ToInt32(fromMxKey.Value2);

            try
            {
                actionPlanTblObj.Clear();
                actionPlanTblObj.SubFilterStart(true, false);
                actionPlanTblObj.Client_Id = fromContactId;
                actionPlanTblObj.Contact_Number = fromContactNumber;
                actionPlanTblObj.EndSelect();
                if (actionPlanTblObj.Select(0))
                {

                    do
                    {
                        // An empty toKey makes the loop walk every matched row without changing
                        // anything.
                        if (!String.IsNullOrEmpty(toKey))
                        {
                            MxKey toMxKey = new MxKey(toKey);
                            string toContactId = toMxKey.Value1;
                            int toContactNumber = Convert.ToInt32(toMxKey.Value2);

                            //Update it with the new Contact_Id and Contact_Number
                            actionPlanTblObj.Master_Id = toContactId;
                            actionPlanTblObj.Master_Number = toContactNumber;
                            actionPlanTblObj.Client_Id = toContactId;
                            actionPlanTblObj.Contact_Number = toContactNumber;
                            // A failed Update throws. The catch swallows the exception, and rows
                            // after it keep the source key.
                            if (!actionPlanTblObj.Update())
                            {
                                throw new MxMaAccessDeleteException(actionPlanTblObj.GetLastEventDesc());
                            }
                        }
                    } while (actionPlanTblObj.GetNext());

                    actionPlanTblObj.EndSelect();
                }
            }
            catch (Exception ex)
            {
                //Note: Don't want to fail the main operation if there is an exception here
            }
            // The release sits after the catch, so it runs whether the loop finished or threw.
            MxAccess.ReleaseComObject(actionPlanTblObj);
        }

        /// <summary>
        /// Copy the Saved quotes
        /// </summary>
        /// <param name="fromKey"></param>
        /// <param name="toKey"></param>
        internal void CopySavedQuotes(string fromKey, string toKey)
        {
            // Works like the project move. Each order-info row under the source contact is updated
            // in place rather than inserted anew.
            BridaTix.IOrderInfo orderInfo = this.m_pMaHost.CreateObject("IOrderInfo", this.m_sLoginString) as BridaTix.IOrderInfo;
            MxKey fromMxKey = new MxKey(fromKey);
            string fromContactId = fromMxKey.Value1;
            int fromContactNumber = Convert.ToInt32(fromMxKey.Value2);

            try
            {
                orderInfo.Clear();
                orderInfo.SubFilterStart(true, false);
                orderInfo.ClientID = fromContactId;
                orderInfo.Contact_Number = fromContactNumber;
                orderInfo.EndSelect();
                if (orderInfo.Select(0))
                {

                    do
                    {
                        if (!String.IsNullOrEmpty(toKey))
                        {
                            MxKey toMxKey = new MxKey(toKey);
                            string toContactId = toMxKey.Value1;
                            int toContactNumber = Convert.ToInt32(toMxKey.Value2);

                            //Update it with the new Contact_Id and Contact_Number

                            orderInfo.ClientID = toContactId;
                            orderInfo.Contact_Number = toContactNumber;
                            if (!orderInfo.Update())
                            {
                                throw new MxMaAccessDeleteException(orderInfo.GetLastEventDesc());
                            }
                        }
                    } while (orderInfo.GetNext());

                    orderInfo.EndSelect();
                }
            }
            catch (Exception ex)
            {
                //Note: Don't want to fail the main operation if there is an exception here
            }
            // The release is outside the try, so it runs after a swallowed exception as well.
            MxAccess.ReleaseComObject(orderInfo);
        }

        /// <summary>
        /// Copy the address in the from key to the to key.
        /// </summary>
        internal string CopyAddress(string fromKey, string toKey, int nPosition, bool bDeleteFromAddress)
        {
            // The empty string is returned whenever no address is copied. That covers an
            // out-of-range position and any exception thrown before the key is read back after
            // Insert.
            string strNewAddressKey = "";

            AddressAccess addressAccessLogic = new AddressAccess(this.m_pMaHost, this.m_sLoginString);
            addressAccessLogic.m_oObjectCulture = this.m_oObjectCulture;

            // ReadList returns the source record's addresses. nPosition indexes into this list,
            // and position 0 is handled below as the primary address.
            AddressList addressList = addressAccessLogic.ReadList(MxSearchString.MakeKEY(fromKey), 0);

            Address fromAddress = new Address();
            // Example: with 2 addresses, nPosition 2 returns the empty key here. A negative
            // nPosition passes this check, but the indexer then throws, and the catch turns that
            // into the empty key.
            if (addressList.Count <= nPosition)
                return strNewAddressKey;
            try
            {
                // The source address object itself is edited and inserted. Its original key is
                // saved first because the delete below needs it after ClientId and ContactNumber
                // are switched to the target.
                fromAddress = addressList[nPosition];
                string fromAddressKey = fromAddress.Key;

                MxKey toMxKey = new MxKey(toKey);
                String contactKeyId = toMxKey.Value1;
                fromAddress.ClientId.m_sValue = contactKeyId;
                int contactNumber = Convert.ToInt32(toMxKey.Value2);
                fromAddress.ContactNumber.m_iValue = contactNumber;

                if (nPosition == 0) //set the description when the address is the primary address
                {
                    string fromKeySearch = MxSearchString.MakeKEY(fromKey);
                    // The source entry is read again to find its company name. If the list is
                    // empty, indexing [0] throws and the catch returns the empty key.
                    AbEntryList oContactList = ReadList(fromKeySearch, 0);
                    string companyName = "";

                    //get company name of the contact if possible

                    if (oContactList[0].GetType().Equals(typeof(Contact)))
                    {
                        companyName = (oContactList[0] as Contact).CompanyName.m_sValue;

                    }
                    else if (oContactList[0].GetType().Equals(typeof(Company)))
                    {
                        companyName = (oContactList[0] as Company).CompanyName.m_sValue;
                    }
                    else if (oContactList[0].GetType().Equals(typeof(Individual)))
                    {
                        companyName = (oContactList[0] as Individual).CompanyName.m_sValue;
                    }

                    // A non-empty company name is followed directly by the txtAddressDescription
                    // resource text, with nothing inserted between them. An empty name uses
                    // txtPrimaryAddress alone.
                    if (companyName.Length > 0)
                    {
                        fromAddress.Description.m_sValue = companyName + _rm.GetString("txtAddressDescription");

                    }
                    else
                    {
                        fromAddress.Description.m_sValue = _rm.GetString("txtPrimaryAddress");
                    }
                }
                addressAccessLogic.Insert(fromAddress);
                // The returned key is read from the same object after Insert has run on it.
                strNewAddressKey = fromAddress.Key;

                // Position 0 is never deleted, even with bDeleteFromAddress set, so the primary
                // address stays with the source record.
                if (bDeleteFromAddress && nPosition > 0)
                {
                    //Delete the address
                    addressAccessLogic.Delete(fromAddressKey);
                }
            }
            catch(Exception ex)
            {
            }
            return strNewAddressKey;
        }

        /// <summary>
        /// Copy the notes in the from key to the to key.
        /// </summary>
        internal void CopyNote(string fromKey, string toKey, string notePrefix, bool bDeleteSource)
        {
            // The method returns at once for a user without note-insert rights. It has no try, so
            // any exception below leaves the method.
            User loggedInUser = this.GetLoggedInUser(this.m_sLoginString);
            if (!loggedInUser.Rights.NoteInsert.Value) return;

            BridaTix.INotes externalNotesObj = this.m_pMaHost.CreateObject("INotes", this.m_sLoginString) as BridaTix.INotes;
            // noteObj and externalNotesObj name one and the same instance.
            BridaTix.INotes noteObj = externalNotesObj;
            // A source note is deleted through its own object, so that noteObj keeps its select.
            BridaTix.INotes sourceNoteObj = this.m_pMaHost.CreateObject("INotes", this.m_sLoginString) as BridaTix.INotes;

            MxKey fromMxKey = new MxKey(fromKey);
            string fromContactId = fromMxKey.Value1;
            int fromContactNumber = Convert.ToInt32(fromMxKey.Value2);
            
            // Unlike the other selects here, the filter is set directly without SubFilterStart and
            // matches on client id and number.
            noteObj.Clear();
            noteObj.Client_Id = fromContactId;
            noteObj.Contact_Number = fromContactNumber;
            
            noteObj.SkipBlobs = false;
            if(noteObj.Select(0))
            {
                
                // Unlike CopyActivity, toKey is not checked for being empty. It is parsed once,
                // only when at least one source note exists.
                MxKey toMxKey = new MxKey(toKey);
                string toContactId = toMxKey.Value1;
                int toContactNumber = Convert.ToInt32(toMxKey.Value2);
                
                do{
											
                    // Every field is read into a local first, because the Clear below wipes the
                    // object that holds the current source row.
                    int Type = noteObj.Type;
                    string NoteType = noteObj.Note_Type;
                    string Date = noteObj.Date;
                    string Time = noteObj.Time;
                    int Private = noteObj.Private;
                    string OwnerId = noteObj.Decorated_Owner_Id;
                    int ReadPriv = noteObj.ReadPriv;
                    string ReadOnlyID = noteObj.ReadOnly_Id;
                    int NoteFlags = noteObj.NoteFlags;
                    int EntityType = noteObj.Entity_Type;
                    string CreatorId = noteObj.Creator_Id;
                    // Sequence_Number is not written to the copy. It is kept only to find the
                    // source note again for deletion.
                    int SequenceNumber = noteObj.Sequence_Number;
                    bool bIsRichText = false;
                    
                    string Note = "";
                    // A non-empty RichText takes priority over Text, and only one of the two is
                    // written to the copy.
                    if (!string.IsNullOrEmpty(noteObj.RichText))
                    {
                        bIsRichText = true;
                        Note = noteObj.RichText;
                    }
                    else
                    {
                        Note = noteObj.Text;
                    }

                    noteObj.Clear();
                    //Insert it back with the new Contact_Id and Contact_Number
                    noteObj.Client_Id = toContactId;
                    noteObj.Contact_Number = toContactNumber;
                    noteObj.Type = Type;
                    noteObj.Note_Type = NoteType;
                    noteObj.Date = Date;
                    noteObj.Time = Time;
                    noteObj.Private = Private;
                    noteObj.Decorated_Owner_Id = OwnerId;
                    noteObj.ReadPriv = ReadPriv;
                    noteObj.ReadOnly_Id = ReadOnlyID;
                    noteObj.NoteFlags = NoteFlags;
                    noteObj.Entity_Type = EntityType;
                    noteObj.Creator_Id = CreatorId;

                    if (bIsRichText) //for the new notes
                    {
                        noteObj.RichText = Note;
                    }
                    else //For the upgrade notes
                    {
                        noteObj.Text = Note;
                        // The prefix goes only on plain-text notes shorter than 9216 characters;
                        // longer text is copied unchanged. Example: prefix P on a 100-character
                        // text stores P followed by those 100 characters.
                        if (!String.IsNullOrEmpty(notePrefix) && noteObj.Text.Length < 9216)
                        {
                            noteObj.Text = notePrefix + noteObj.Text;
                        }
                    }
                    // The source note is deleted only once its copy is inserted. A failed insert
                    // is passed over, the source note kept, and the loop moves on with GetNext.
                    if (noteObj.Insert() && bDeleteSource)
                    {
                        sourceNoteObj.Clear();
                        sourceNoteObj.Client_Id = fromContactId;
                        sourceNoteObj.Contact_Number = fromContactNumber;
                        sourceNoteObj.Sequence_Number = SequenceNumber;
                        // The source note is found by client id, contact number and sequence
                        // number. A failed find or delete throws out of the method, so later notes
                        // stay uncopied.
                        if (!sourceNoteObj.Select(1) || !sourceNoteObj.Delete())
                        {
                            throw new MxMaAccessDeleteException(sourceNoteObj.GetLastEventDesc());
                        }
                        sourceNoteObj.EndSelect();
                    }

                } while(noteObj.GetNext());
                noteObj.EndSelect();
            }
            // Both objects are released only when nothing threw, since the method has no try.
            MxAccess.ReleaseComObject(noteObj);
            MxAccess.ReleaseComObject(sourceNoteObj);
        }
        /// <summary>
        /// Both keys are parsed with Int32.Parse, so a non-numeric number part throws to the
        /// caller. The work is passed on to CopyOfSpecialRecordOpportunityOppLink together with a
        /// new IOppLink object.
        /// </summary>
        internal void CopyOpportunity(string fromKey, string toKey, bool bDeleteSource)
        {
            // [MAI-29838] - CBLD218SPA12 - WA+SA: Need to update links once a Contact has been merged.

            MxKey fromMxKey = new MxKey(fromKey);
            MxKey toMxKey = new MxKey(toKey);
            BridaTix.IOppLink oppLinkObj = this.m_pMaHost.CreateObject("IOppLink", this.m_sLoginString) as BridaTix.IOppLink;
            CopyOfSpecialRecordOpportunityOppLink(fromMxKey.Value1, Int32.Parse(fromMxKey.Value2), toMxKey.Value1, Int32.Parse(toMxKey.Value2), oppLinkObj, bDeleteSource);
        }

        /// <summary>
        /// Copy the CS Cases in the from key to the to key.
        /// </summary>
        public string CopyCSCases(string sourceKey, string targetKey, bool deleteSource, ArrayList options, bool isFromAB, bool isDuplicate)
        {
            // For every case under the source key, a copy is inserted under targetKey. Then its
            // monitoring users, documents, notes, activities, solution note, links and custom
            // records are carried over, and the source case is deleted when requested.
            CSCaseAccess CSCaseLogic = new CSCaseAccess(this.m_pMaHost, this.m_sLoginString);
            CSCaseLogic.m_oObjectCulture = this.m_oObjectCulture;
            string Sourcekey = MxSearchString.MakeKEY(sourceKey);
            CSCaseList csList = CSCaseLogic.ReadList(Sourcekey, 0);
            string newKey = "";

            //Without options everything is copied
            bool copyNotes = true;
            bool copyActivities = true;
            bool copyLinks = true;
            // When options has entries, each flag starts false and is set only by its matching
            // word, compared after ToUpper. Example: {"log"} copies notes but no activities or
            // links, and an unknown word such as {"x"} turns all three off.
            if (options != null && options.Count > 0)
            {
                copyNotes = false;
                copyActivities = false;
                copyLinks = false;
                foreach (string option in options)
                {
                    if (option.ToUpper() == "LOG")
                        copyNotes = true;
                    else if (option.ToUpper() == "ACTIVITIES")
                        copyActivities = true;
                    else if (option.ToUpper() == "PRIMARY")
                        copyLinks = true;
                }
            }

            CSCase fromKeyCs = new CSCase();
            foreach (CSCase cs in csList)
            {
                try
                {
                    fromKeyCs = cs;
                    // The new case is built from targetKey and the source case. It becomes a
                    // separate record only once Insert runs below.
                    CSCase toCs = new CSCase(targetKey, fromKeyCs);
                    // For anything other than a duplicate, bSuppressEmail is set on the copy.
                    if (!isDuplicate)
                        toCs.bSuppressEmail = true;

                    // When the call does not come from the address book, the copy's elapsed and
                    // age fields are reset to empty text and zero minutes. Its creation and
                    // last-modify dates become the current local time, formatted with
                    // MxDateTimePattern and invariant culture.
                    if (!isFromAB)
                    {
                        string elapsedTime = "";
                        toCs.ElapsedTime.m_sValue = elapsedTime;

                        int elapsedMinutes = 0;
                        toCs.ElapsedMinutes.m_iValue = elapsedMinutes;

                        string caseAge = "";
                        toCs.CaseAge.m_sValue = caseAge;

                        int caseAgeMinutes = 0;
                        toCs.CaseAgeMinutes.m_iValue = caseAgeMinutes;
                        toCs.CreationDate.ValueNoCheck = System.DateTime.Now.ToString(MxDateTime.MxDateTimePattern, System.Globalization.DateTimeFormatInfo.InvariantInfo);
                        toCs.LastModifyDate.ValueNoCheck = System.DateTime.Now.ToString(MxDateTime.MxDateTimePattern, System.Globalization.DateTimeFormatInfo.InvariantInfo);

                    }

                    CSCaseLogic.Insert(toCs);

                    //Update the Contact Monitoring User list
                    UserAccess userAccessLogic = new UserAccess(this.m_pMaHost, this.m_sLoginString);
                    userAccessLogic.m_oObjectCulture = this.m_oObjectCulture;
                    // A new UserAccess is created for each case. Monitoring users are read from
                    // the source case and written to the copy only when there is at least one.
                    UserList monitoringUserList = userAccessLogic.ReadCaseMonitoringUserList(fromKeyCs);

                    if (monitoringUserList.Count > 0)
                    {
                        userAccessLogic.UpdateCaseMonitoringUserList(monitoringUserList, toCs);
                    }

                    //Update the links
                    CopyDocLinks(fromKeyCs.Key, toCs.Key, "DocLinks.Id2=?", false, false);
                    CopyDocLinks(fromKeyCs.Key, toCs.Key, "DocLinks.Id3=?", false, false);

                    //Update notes
                    if (copyNotes)
                    {
                        // Notes and activities are copied without being deleted from the source
                        // case, even when deleteSource is set. Only the case itself is deleted, at
                        // the end.
                        CopyNote(fromKeyCs.Key, toCs.Key, "", false);
                    }

                    //Update Activities
                    if (copyActivities)
                    {
                        CopyActivity(fromKeyCs.Key, toCs.Key, false);
                    }

                    //Update solution Note
                    string solutionNote = CSCaseLogic.GetSolutionNote(fromKeyCs);
                    CSCaseLogic.SetSolutionNote(toCs, solutionNote);
                    //Contact Primary Key
                    MxKey PrimaryKeyContact = new MxKey(toCs.ParentKey);
                    string unKnownKey = PrimaryKeyContact.Value1;
                    int nUnKnownNumber = int.Parse(PrimaryKeyContact.Value2);

                    if (copyLinks)
                    {
                        //Primary Key
                        CopyPrimaryLinks(fromKeyCs.Key, toCs.Key, unKnownKey, nUnKnownNumber, true, false);

                        //Contact Key
                        int nContactNumber = toCs.ClientNumber.m_iValue;
                        string contactId = toCs.ClientId.m_sValue;
                        CopyContactsLinks(fromKeyCs.Key, toCs.Key, contactId, nContactNumber, true, false);

                        //ADDRESS
                        CopyAddressLinks(fromKeyCs.Key, toCs.Key, unKnownKey, nUnKnownNumber, true, false);
                    }

                    //Custom table records
                    CopyCustomChildren(fromKeyCs.Key, toCs.Key, false);

                    //Delete the source case
                    if (deleteSource)
                    {
                        //Delete the case
                        CSCaseLogic.Delete(fromKeyCs.Key);

                    }
                    // newKey is set only when every step for this case finished. With several
                    // cases it ends as the key of the last case that fully succeeded, and empty
                    // when none did.
                    newKey = toCs.Key;
                }
                catch (Exception ex)
                {
                }

            }
            return newKey;
        }

        /// <summary>
        /// Copy the Opportunities in the from key to the to key.
        /// </summary>
        public string CopyOpportunities(string sourceKey, string targetKey, bool deleteSource, ArrayList options, bool resetStatusToNew, bool isDuplicate)
        {
            // Follows the CopyCSCases flow for opportunities. One UserAccess is shared by the
            // whole loop, resetStatusToNew replaces the time reset, there is no solution note, and
            // sales-process links and the sales process are copied too.
            OpportunityAccess opportunityLogic = new OpportunityAccess(this.m_pMaHost, this.m_sLoginString);
            opportunityLogic.m_oObjectCulture = this.m_oObjectCulture;
            string Sourcekey = MxSearchString.MakeKEY(sourceKey);
            OpportunityList oppList = opportunityLogic.ReadList(Sourcekey, 0);
            string newKey = "";

            //Without options everything is copied
            bool copyNotes = true;
            bool copyActivities = true;
            bool copyLinks = true;
            // Options parse as in CopyCSCases: any entry switches all three flags off except those
            // named by LOG, ACTIVITIES or PRIMARY, in any letter case.
            if (options != null && options.Count > 0)
            {
                copyNotes = false;
                copyActivities = false;
                copyLinks = false;
                foreach (string option in options)
                {
                    if (option.ToUpper() == "LOG")
                        copyNotes = true;
                    else if (option.ToUpper() == "ACTIVITIES")
                        copyActivities = true;
                    else if (option.ToUpper() == "PRIMARY")
                        copyLinks = true;
                }
            }

            UserAccess userAccessLogic = new UserAccess(this.m_pMaHost, this.m_sLoginString);
            userAccessLogic.m_oObjectCulture = this.m_oObjectCulture;

            Opportunity fromKeyOpportunity = new Opportunity();
            foreach (Opportunity opportunity in oppList)
            {
                try
                {
                    fromKeyOpportunity = opportunity;
                    Opportunity toOpportunity = new Opportunity(targetKey, fromKeyOpportunity);
                    if (!isDuplicate)
                        toOpportunity.bSuppressEmail = true; // MAI-30497, MAI-30862, MAI-36530

                    // With resetStatusToNew the copy starts at status 0, and its estimated close
                    // and last-modify dates are cleared through ValueNoCheck.
                    if (resetStatusToNew)
                    {
                        toOpportunity.Status.Value = 0; //status is 'new'
                        toOpportunity.EstimatedCloseDate.ValueNoCheck = "";
                        toOpportunity.LastModifyDate.ValueNoCheck = "";
                    }
                    opportunityLogic.Insert(toOpportunity);

                    //Update the Contact Monitoring User list
                    UserList monitoringUserList = userAccessLogic.ReadOppMonitoringUserList(fromKeyOpportunity);

                    if (monitoringUserList.Count > 0)
                    {
                        userAccessLogic.UpdateOppMonitoringUserList(monitoringUserList, toOpportunity);
                    }

                    //Update the links to the new name
                    //Links created for all documents
                    CopyDocLinks(fromKeyOpportunity.Key, toOpportunity.Key, "DocLinks.Id2=?", false, false);
                    CopyDocLinks(fromKeyOpportunity.Key, toOpportunity.Key, "DocLinks.Id3=?", false, false);

                    //Update notes
                    if (copyNotes)
                    {
                        CopyNote(fromKeyOpportunity.Key, toOpportunity.Key, "", false);
                    }

                    //Update Activities
                    if (copyActivities)
                    {
                        CopyActivity(fromKeyOpportunity.Key, toOpportunity.Key, false);
                    }

                    //Contact Primary Key
                    MxKey PrimaryKeyContact = new MxKey(toOpportunity.ParentKey);
                    string unKnownKey = PrimaryKeyContact.Value1;
                    int nUnKnownNumber = int.Parse(PrimaryKeyContact.Value2);

                    if (copyLinks)
                    {
                        //Primary Key
                        CopyPrimaryLinks(fromKeyOpportunity.Key, toOpportunity.Key, unKnownKey, nUnKnownNumber, true, false);

                        //Contact Key
                        int nContactNumber = toOpportunity.ContactNumber.m_iValue;
                        string contactId = toOpportunity.ClientId.m_sValue;
                        CopyContactsLinks(fromKeyOpportunity.Key, toOpportunity.Key, contactId, nContactNumber, true, false);

                        //ADDRESS
                        CopyAddressLinks(fromKeyOpportunity.Key, toOpportunity.Key, unKnownKey, nUnKnownNumber, true, false);
                    }

                    //Custom table records
                    CopyCustomChildren(fromKeyOpportunity.Key, toOpportunity.Key, false);

                    //Update the existing sales process links
                    CopySalesProcessLinks(fromKeyOpportunity.Key, toOpportunity.Key, 8);
                    CopySalesProcessLinks(fromKeyOpportunity.Key, toOpportunity.Key, 20);

                    //copy sales process
                    string salesProcessKey = opportunity.SalesProcessKey.m_sValue;

                    // The sales process itself is copied only when the source opportunity names
                    // one.
                    if (!String.IsNullOrEmpty(salesProcessKey))
                        opportunityLogic.CopySalesProcess(toOpportunity, opportunity);

                    //Delete the source Opportunity
                    if (deleteSource)
                    {
                        //Delete the opportunity
                        opportunityLogic.Delete(fromKeyOpportunity.Key);
                    }
                    // As for cases, newKey holds the key of the last opportunity whose every step
                    // finished, or the empty string.
                    newKey = toOpportunity.Key;
                }
                catch (Exception ex)
                {
                }
            }
            return newKey;
        }

        /// <summary>
        /// Copy the custom table records in the from key to the to key,
        /// together with their links, notes and activities.
        /// </summary>
        internal void CopyCustomChildren(string fromKey, string toKey, bool bDeleteSource)
        {
            // Two objects are needed. sourceChildObj holds the running select, while
            // targetChildObj is cleared and reused for each insert and read-back without
            // disturbing that select.
            BridaTix.ICustomChild sourceChildObj = this.m_pMaHost.CreateObject("ICustomChild", this.m_sLoginString) as BridaTix.ICustomChild;
            BridaTix.ICustomChild targetChildObj = this.m_pMaHost.CreateObject("ICustomChild", this.m_sLoginString) as BridaTix.ICustomChild;
            MxKey fromMxKey = new MxKey(fromKey);
            string fromClientId = fromMxKey.Value1;
            int fromClientNumber = Convert.ToInt32(fromMxKey.Value2);
            List<string> sourceChildKeys = new List<string>();
            List<string> targetChildKeys = new List<string>();

            sourceChildObj.Clear();
            sourceChildObj.Client_Id = fromClientId;
            sourceChildObj.Client_Number = fromClientNumber;
            // Sorting by Custom_Id puts rows that share a custom id next to each other. The
            // last-seen comparison below relies on this order.
            sourceChildObj.SetSortOrder("Custom_Id");
            if (sourceChildObj.Select(0))
            {
                MxKey toMxKey = new MxKey(toKey);
                string toClientId = toMxKey.Value1;
                int toClientNumber = Convert.ToInt32(toMxKey.Value2);
                // Both start null, so the first row never matches an earlier one and gets a fresh
                // custom id.
                string lastSourceCustomId = null;
                string lastTargetCustomId = null;

                do
                {
                    string appId = sourceChildObj.App_Id;
                    int entityType = sourceChildObj.Entity_Type;
                    string name = sourceChildObj.Name;
                    string description = sourceChildObj.Description;
                    string text1 = sourceChildObj.Text1;
                    string text2 = sourceChildObj.Text2;
                    string text3 = sourceChildObj.Text3;
                    string text4 = sourceChildObj.Text4;
                    int number1 = sourceChildObj.Number1;
                    int number2 = sourceChildObj.Number2;
                    int number3 = sourceChildObj.Number3;
                    int number4 = sourceChildObj.Number4;
                    int number5 = sourceChildObj.Number5;
                    int number6 = sourceChildObj.Number6;
                    int number7 = sourceChildObj.Number7;
                    int number8 = sourceChildObj.Number8;
                    string date1 = sourceChildObj.Date1;
                    string date2 = sourceChildObj.Date2;
                    string date3 = sourceChildObj.Date3;
                    string date4 = sourceChildObj.Date4;
                    double currency1 = sourceChildObj.Currency1;
                    double currency2 = sourceChildObj.Currency2;
                    double currency3 = sourceChildObj.Currency3;
                    double currency4 = sourceChildObj.Currency4;
                    int privateFlag = sourceChildObj.Private;
                    string ownerId = sourceChildObj.Owner_Id;
                    int readPriv = sourceChildObj.ReadPriv;
                    string readOnlyId = sourceChildObj.ReadOnly_Id;
                    int customNumber = sourceChildObj.Custom_Number;

                    //Records of the same custom id keep sharing one custom id
                    string targetCustomId = null;
                    // Example: source custom ids A, A, B. The first A row is inserted with no
                    // Custom_Id, and its new id, say T, is read back. The second A row is given T,
                    // and B, which differs from A, gets a fresh id.
                    if (lastSourceCustomId == sourceChildObj.Custom_Id)
                    {
                        targetCustomId = lastTargetCustomId;
                    }
                    // The last source id is updated even when the insert below fails.
                    lastSourceCustomId = sourceChildObj.Custom_Id;

                    targetChildObj.Clear();
                    if (targetCustomId != null)
                    {
                        targetChildObj.Custom_Id = targetCustomId;
                    }
                    // Custom_Number is copied unchanged, so rows in one group keep their numbering
                    // under the new custom id.
                    targetChildObj.Custom_Number = customNumber;
                    targetChildObj.Client_Id = toClientId;
                    targetChildObj.Client_Number = toClientNumber;
                    targetChildObj.App_Id = appId;
                    targetChildObj.Entity_Type = entityType;
                    targetChildObj.Name = name;
                    targetChildObj.Description = description;
                    targetChildObj.Text1 = text1;
                    targetChildObj.Text2 = text2;
                    targetChildObj.Text3 = text3;
                    targetChildObj.Text4 = text4;
                    targetChildObj.Number1 = number1;
                    targetChildObj.Number2 = number2;
                    targetChildObj.Number3 = number3;
                    targetChildObj.Number4 = number4;
                    targetChildObj.Number5 = number5;
                    targetChildObj.Number6 = number6;
                    targetChildObj.Number7 = number7;
                    targetChildObj.Number8 = number8;
                    targetChildObj.Date1 = date1;
                    targetChildObj.Date2 = date2;
                    targetChildObj.Date3 = date3;
                    targetChildObj.Date4 = date4;
                    targetChildObj.Currency1 = currency1;
                    targetChildObj.Currency2 = currency2;
                    targetChildObj.Currency3 = currency3;
                    targetChildObj.Currency4 = currency4;
                    targetChildObj.Private = privateFlag;
                    targetChildObj.Owner_Id = ownerId;
                    targetChildObj.ReadPriv = readPriv;
                    targetChildObj.ReadOnly_Id = readOnlyId;
                    // When the insert fails, the row is skipped without throwing and its source row
                    // is kept. Nothing is added to either key list, so the two lists stay the same
                    // length and in step by index.
                    if (targetChildObj.Insert())
                    {
                        // The source row is deleted right after its copy is inserted, while
                        // sourceChildObj still sits on it. A failed delete throws out of the
                        // method, which has no catch.
                        if (bDeleteSource && (!sourceChildObj.Delete()))
                        {
                            throw new MxMaAccessDeleteException(sourceChildObj.GetLastEventDesc());
                        }

                        //Read the new record back to get its custom id
                        int recordId = targetChildObj.Record_Id;
                        targetChildObj.Clear();
                        targetChildObj.Record_Id = recordId;
                        if (targetChildObj.Select(1))
                        {
                            lastTargetCustomId = targetChildObj.Custom_Id;

                            MxKey sourceChildKey = new MxKey();
                            sourceChildKey.ObjectName = "ICustomChild";
                            // The key value is the custom id and the custom number joined by
                            // MxKey.DELIM, the two-part form that MxKey.Value1 and Value2 read back.
                            sourceChildKey.Value = sourceChildObj.Custom_Id + MxKey.DELIM + Convert.ToString(sourceChildObj.Custom_Number);
                            sourceChildKeys.Add(sourceChildKey.ToString());

                            MxKey targetChildKey = new MxKey();
                            targetChildKey.ObjectName = "ICustomChild";
                            targetChildKey.Value = targetChildObj.Custom_Id + MxKey.DELIM + Convert.ToString(targetChildObj.Custom_Number);
                            targetChildKeys.Add(targetChildKey.ToString());
                        }
                        targetChildObj.EndSelect();
                    }
                } while (sourceChildObj.GetNext());

                sourceChildObj.EndSelect();
            }
            // Both objects are released before the follow-up copies, which create host objects of
            // their own.
            MxAccess.ReleaseComObject(sourceChildObj);
            MxAccess.ReleaseComObject(targetChildObj);

            // The two lists are paired by index, so each child's documents, notes and activities
            // go to the copy made from it. With bDeleteSource they are removed from the source
            // child as well.
            for (int index = 0; index < sourceChildKeys.Count; index++)
            {
                string sourceChildKey = sourceChildKeys[index];
                string targetChildKey = targetChildKeys[index];
                CopyDocLinks(sourceChildKey, targetChildKey, "DocLinks.Id2=?", false, bDeleteSource);
                CopyNote(sourceChildKey, targetChildKey, "", bDeleteSource);
                CopyActivity(sourceChildKey, targetChildKey, bDeleteSource);
            }
        }

        /// <summary>
        /// Move the CS Cases of the contact in the from key to the to key.
        /// </summary>
        internal void CopyContactLinks(string fromKey, string toKey)
        {

            // Moves rather than copies. Each case whose contact is the source has its contact id
            // and number rewritten with Update.
            BridaTix.ICSCase csCaseObj = this.m_pMaHost.CreateObject("ICSCase", this.m_sLoginString) as BridaTix.ICSCase;
            MxKey fromMxKey = new MxKey(fromKey);
            string fromContactId = fromMxKey.Value1;
            int fromContactNumber = Convert.ToInt32(fromMxKey.Value2);

            try
            {
                csCaseObj.Clear();
                csCaseObj.SubFilterStart(true, false);
                csCaseObj.Contact_Id = fromContactId;
                csCaseObj.Contact_Number = fromContactNumber;
                csCaseObj.EndSelect();
                if (csCaseObj.Select(0))
                {
                    do
                    {
                        string toContactId = "";
                        int toContactNumber = 0;
                        // An empty toKey leaves toContactId empty and toContactNumber 0, so each
                        // matched case has its contact cleared.
                        if (!String.IsNullOrEmpty(toKey))
                        {
                            MxKey toMxKey = new MxKey(toKey);
                            toContactId = toMxKey.Value1;
                            toContactNumber = Convert.ToInt32(toMxKey.Value2);
                        }

                        //Update it with the new Contact_Id and Contact_Number
                        csCaseObj.Contact_Id = toContactId;
                        csCaseObj.Contact_Number = toContactNumber;
                        if (!csCaseObj.Update())
                        {
                            throw new MxMaAccessInsertException(csCaseObj.GetLastEventDesc());
                        }
                    } while (csCaseObj.GetNext());

                    csCaseObj.EndSelect();
                }
                MxAccess.ReleaseComObject(csCaseObj);
            }
            catch (Exception ex)
            {
                //Note: Don't want to fail the main operation if there is an exception here
            }
        }

        /// <summary>
        /// Move the opportunities of the contact in the from key to the to key.
        /// </summary>
        internal void CopyContactOpportunity(string fromKey, string toKey)
        {

            // Moves rather than copies. Each opportunity whose contact fields match the source is
            // rewritten with Update.
            BridaTix.IOpportunity oppObj = this.m_pMaHost.CreateObject("IOpportunity", this.m_sLoginString) as BridaTix.IOpportunity;
            MxKey fromMxKey = new MxKey(fromKey);
            string fromContactId = fromMxKey.Value1;
            int fromContactNumber = Convert.ToInt32(fromMxKey.Value2);

            try
            {
                oppObj.Clear();
                oppObj.SubFilterStart(true, false);
                oppObj.Cont_Client_Id = fromContactId;
                oppObj.Cont_Cont_No = fromContactNumber;
                oppObj.EndSelect();
                if (oppObj.Select(0))
                {
                    do
                    {
                        string toContactId = "";
                        int toContactNumber = 0;
                        // An empty toKey leaves the id empty and the number 0, so each matched
                        // opportunity loses its contact.
                        if (!String.IsNullOrEmpty(toKey))
                        {
                            MxKey toMxKey = new MxKey(toKey);
                            toContactId = toMxKey.Value1;
                            toContactNumber = Convert.ToInt32(toMxKey.Value2);
                        }

                        //Update it with the new Contact_Id and Contact_Number
                        oppObj.Cont_Client_Id = toContactId;
                        oppObj.Cont_Cont_No = toContactNumber;
                        if (!oppObj.Update())
                        {
                            throw new MxMaAccessInsertException(oppObj.GetLastEventDesc());
                        }
                    } while (oppObj.GetNext());

                    oppObj.EndSelect();
                }
                MxAccess.ReleaseComObject(oppObj);
            }
            catch (Exception ex)
            {
                //Note: Don't want to fail the main operation if there is an exception here
            }
        }

        /// <summary>
        /// Copy the opp link for Contacts in the from key to the to key.
        /// </summary>
        internal void CopyContactOppLink(string fromKey, string toKey)
        {
            // Selects the source contact's links that have type 13 and opportunity type 30. Each
            // SubFilterStart is closed by one of the two EndSelect calls.
            BridaTix.IOppLink oppLinkObj = this.m_pMaHost.CreateObject("IOppLink", this.m_sLoginString) as BridaTix.IOppLink;
            MxKey fromMxKey = new MxKey(fromKey);
            string fromContactId = fromMxKey.Value1;
            int fromContactNumber = Convert.ToInt32(fromMxKey.Value2);

            try
            {
                oppLinkObj.Clear();
                oppLinkObj.SubFilterStart(true, false);
                oppLinkObj.Client_Id = fromContactId;
                oppLinkObj.Contact_Number = fromContactNumber;
                oppLinkObj.Type = 13;
                oppLinkObj.SubFilterStart(true, true);
                oppLinkObj.Opp_Type = 30;
                oppLinkObj.EndSelect();
                oppLinkObj.EndSelect();
                if (oppLinkObj.Select(0))
                {
                    do
                    {
                        string oppId = oppLinkObj.Opp_Id;
                        int oppNumber = oppLinkObj.Opp_Number;
                        int stepId = oppLinkObj.Step_Id;
                        int dataType = oppLinkObj.Type;
                        string description = oppLinkObj.Description;

                        // Each matched link is deleted first. When toKey is empty nothing else
                        // happens, so the contact simply loses these links.
                        if (!oppLinkObj.Delete())
                        {
                            throw new MxMaAccessDeleteException(oppLinkObj.GetLastEventDesc());
                        }
                        
                        if (!String.IsNullOrEmpty(toKey))
                        {
                            MxKey toMxKey = new MxKey(toKey);
                            string toContactId = toMxKey.Value1;
                            int toContactNumber = Convert.ToInt32(toMxKey.Value2);

                            // The replacement link carries over the opportunity, step, type and
                            // description, with the target contact. Fields not set here stay as
                            // Clear left them.
                            oppLinkObj.Clear();
                            oppLinkObj.Opp_Id = oppId;
                            oppLinkObj.Opp_Number = oppNumber;
                            oppLinkObj.Client_Id = toContactId;
                            oppLinkObj.Contact_Number = toContactNumber;
                            oppLinkObj.Step_Id = stepId;
                            oppLinkObj.Type = dataType;
                            oppLinkObj.Description = description;

                            if (!oppLinkObj.Insert())
                            {
                                throw new MxMaAccessInsertException(oppLinkObj.GetLastEventDesc());
                            }
                        }
                    } while (oppLinkObj.GetNext());

                    oppLinkObj.EndSelect();
                }
                MxAccess.ReleaseComObject(oppLinkObj);
            }
            catch (Exception ex)
            {
                //Note: Don't want to fail the main operation if there is an exception here
            }
        }

        /// <summary>
        /// Copy the opp link for Address in the from key to the to key.
        /// </summary>
        internal void CopyContactOppLinkAddress(string fromKey, string toKey, bool bDeleteSource)
        {
            // Unlike CopyContactOppLink, the source link is deleted only when bDeleteSource is
            // set. Without it the call adds copies for the target and keeps the originals.
            BridaTix.IOppLink oppLinkObj = this.m_pMaHost.CreateObject("IOppLink", this.m_sLoginString) as BridaTix.IOppLink;
            MxKey fromMxKey = new MxKey(fromKey);
            string fromContactId = fromMxKey.Value1;
            int fromContactNumber = Convert.ToInt32(fromMxKey.Value2);

            try
            {
                oppLinkObj.Clear();
                oppLinkObj.SubFilterStart(true, false);
                oppLinkObj.Client_Id = fromContactId;
                oppLinkObj.Contact_Number = fromContactNumber;
                oppLinkObj.SubFilterStart(false, false);
                oppLinkObj.Type = 8;
                oppLinkObj.Type = 20;
                oppLinkObj.EndSelect();
                oppLinkObj.EndSelect();
                if (oppLinkObj.Select(0))
                {
                    do
                    {
                        string oppId = oppLinkObj.Opp_Id;
                        int oppNumber = oppLinkObj.Opp_Number;
                        int stepId = oppLinkObj.Step_Id;
                        int dataType = oppLinkObj.Type;
                        string description = oppLinkObj.Description;

                        if (bDeleteSource && (!oppLinkObj.Delete()))
                        {
                            throw new MxMaAccessDeleteException(oppLinkObj.GetLastEventDesc());
                        }
                        
                        if (!String.IsNullOrEmpty(toKey))
                        {
                            MxKey toMxKey = new MxKey(toKey);
                            string toContactId = toMxKey.Value1;
                            int toContactNumber = Convert.ToInt32(toMxKey.Value2);

                            oppLinkObj.Clear();
                            oppLinkObj.Opp_Id = oppId;
                            oppLinkObj.Opp_Number = oppNumber;
                            oppLinkObj.Client_Id = toContactId;
                            oppLinkObj.Contact_Number = toContactNumber;
                            oppLinkObj.Step_Id = stepId;
                            oppLinkObj.Type = dataType;
                            oppLinkObj.Description = description;

                            if (!oppLinkObj.Insert())
                            {
                                throw new MxMaAccessInsertException(oppLinkObj.GetLastEventDesc());
                            }
                        }
                    } while (oppLinkObj.GetNext());

                    oppLinkObj.EndSelect();
                }
                MxAccess.ReleaseComObject(oppLinkObj);
            }
            catch (Exception ex)
            {
                //Note: Don't want to fail the main operation if there is an exception here
            }
        }

        #endregion
        // The texts the address copy gives a copied address (see CopyAddress).
        private readonly System.Resources.ResourceManager _rm = new System.Resources.ResourceManager("Valraria.Data.DataResources", typeof(AbEntryAccess).Assembly);

        /// <summary>
        /// Copies the document links of the record fromKey to the record toKey. sLinkColumn names
        /// the column of the link that holds the record: "DocLinks.Id2=?" is the owner of the
        /// document (its letters row), which is copied; "DocLinks.Id3=?" is the document's own id,
        /// which a record copy leaves as it is. bDeleteSource removes the source's documents.
        /// </summary>
        internal void CopyDocLinks(string fromKey, string toKey, string sLinkColumn, bool bSkipPrivate, bool bDeleteSource)
        {
            // Any column without Id2, such as Id3, returns at once. The match is ordinal and
            // case-sensitive, so a lower-case id2 returns as well.
            if (sLinkColumn.IndexOf("Id2", StringComparison.Ordinal) < 0)
                return;
            MxKey fromMxKey = new MxKey(fromKey);
            MxKey toMxKey = new MxKey(toKey);
            // Both number parts pass through ToLinkNumber, so keys without a numeric part give 0.
            // bDeleteSource is handed on to CopyOfSpecialRecordLetters.
            this.CopyOfSpecialRecordLetters(fromMxKey.Value1, ToLinkNumber(fromMxKey), toMxKey.Value1, ToLinkNumber(toMxKey), null, bDeleteSource);
        }

        /// <summary>Copies the primary-entry links (type 1) of fromKey to toKey, pointed at clientId/contactNumber when bSetClient.</summary>
        internal void CopyPrimaryLinks(string fromKey, string toKey, string clientId, int contactNumber, bool bSetClient, bool bDeleteSource)
        {
            CopyTypedLinks(1, fromKey, toKey, clientId, contactNumber, bSetClient, bDeleteSource);
        }

        /// <summary>Copies the contact links (type 2) of fromKey to toKey, pointed at clientId/contactNumber when bSetClient.</summary>
        internal void CopyContactsLinks(string fromKey, string toKey, string clientId, int contactNumber, bool bSetClient, bool bDeleteSource)
        {
            CopyTypedLinks(2, fromKey, toKey, clientId, contactNumber, bSetClient, bDeleteSource);
        }

        /// <summary>Copies the address links (type 3) of fromKey to toKey, pointed at clientId/contactNumber when bSetClient.</summary>
        internal void CopyAddressLinks(string fromKey, string toKey, string clientId, int contactNumber, bool bSetClient, bool bDeleteSource)
        {
            CopyTypedLinks(3, fromKey, toKey, clientId, contactNumber, bSetClient, bDeleteSource);
        }

        /// <summary>Copies the links of one type (8 competitors, 20 partners) of fromKey to toKey, keeping their entries.</summary>
        internal void CopySalesProcessLinks(string fromKey, string toKey, int linkType)
        {
            CopyTypedLinks(linkType, fromKey, toKey, "", 0, false, false);
        }

        // The number part of a key; records keyed by id alone (cases) give 0.
        private static int ToLinkNumber(MxKey key)
        {
            int number;
            // Example: Value2 "7" gives 7, while an empty, null or non-numeric Value2 such as "x"
            // gives 0.
            return int.TryParse(key.Value2, out number) ? number : 0;
        }

        /// <summary>
        /// Copies every link of one type from the source record to the target, then deletes the
        /// source's links of that type when bDeleteSource is set.
        /// </summary>
        private void CopyTypedLinks(int linkType, string fromKey, string toKey, string clientId, int contactNumber, bool bSetClient, bool bDeleteSource)
        {
            MxKey fromMxKey = new MxKey(fromKey);
            MxKey toMxKey = new MxKey(toKey);
            BridaTix.IOppLink oppLink = this.m_pMaHost.CreateObject(ar.coe(82891), this.m_sLoginString) as BridaTix.IOppLink;
            // The filter matches links whose opportunity id and number are the source's and whose
            // type is linkType.
            oppLink.Clear();
            oppLink.Opp_Id = fromMxKey.Value1;
            oppLink.Opp_Number = ToLinkNumber(fromMxKey);
            oppLink.Type = linkType;
            if (oppLink.Select(0))
            {
                do
                {
                    // The current row's fields are overwritten in place and inserted as a new row.
                    // Opp_Id and Opp_Number move to the target, and all fields not set here keep
                    // the source values.
                    oppLink.Opp_Id = toMxKey.Value1;
                    oppLink.Opp_Number = ToLinkNumber(toMxKey);
                    if (bSetClient)
                    {
                        oppLink.Client_Id = clientId;
                        oppLink.Contact_Number = contactNumber;
                    }
                    // Data_Machine_Id and Sequence_Number are zeroed before each insert. The
                    // result of Insert is not read, and the loop moves on either way.
                    oppLink.Data_Machine_Id = 0;
                    oppLink.Sequence_Number = 0;
                    oppLink.Insert();
                }
                while (oppLink.GetNext());
                oppLink.EndSelect();
            }
            if (bDeleteSource)
            {
                // The delete pass runs only after the copy pass, with a fresh select on the source
                // id, number and type. The copies carry the target's id, so they are not matched
                // here unless both keys are equal.
                oppLink.Clear();
                oppLink.Opp_Id = fromMxKey.Value1;
                oppLink.Opp_Number = ToLinkNumber(fromMxKey);
                oppLink.Type = linkType;
                if (oppLink.Select(0))
                {
                    // Each matched row is deleted without its result being checked. The loop stops
                    // when GetNext returns false.
                    do oppLink.Delete();
                    while (oppLink.GetNext());
                    oppLink.EndSelect();
                }
            }
            MxAccess.ReleaseComObject(oppLink);
        }
    }
}
