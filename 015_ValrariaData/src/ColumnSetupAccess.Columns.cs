/*
 * Reads and writes column setups for list views through config objects that the host creates with
 * the login string. A setup's column rows are read from "MaConfig.ColumnData" into a ColumnList
 * keyed by zero-padded column id. They are written back by deleting every row of the setup and
 * inserting the list's native records. A per-user recent list is kept as a comma-separated id
 * string in one config row, keyed by user, "LAST USED COL SETUP ID" and an object-type sub key,
 * and is read back by matching those ids against the setups of that type. Other methods build
 * lookup hashtables (owners, territories, currencies) and merge address-book values into
 * opportunity values. The constructor sets m_pColumns, m_pSortedUserList and skipSetFieldLabels,
 * which ReadList and GetUsersAndGroupsHash reuse across calls.
 */
using System;
using System.Collections;
using System.Text;
using BridaTix;

namespace Valraria.Data
{
	public partial class ColumnSetupAccess : MxAbAccessFiscal
	{
        /// <summary>
        /// Returns opportunity values merged with address-book values for the contacts those
        /// opportunities point to. rAlreadyCompleteSet is rebuilt on every call. It ends up keyed
        /// by each distinct ParentKey string; a value becomes an AbEntry only where the entry's
        /// client id and contact number give that same key.
        /// </summary>
        internal ValueDataSet GetAbEntryValues( OpportunityList rOpportunityList, ArrayList rArrayListColumnTypes, OpportunityAccess rOpportunityAccess, ref Hashtable rAlreadyCompleteSet, bool rReadForEntryIdentityList )
        {
            // Any table the caller passed in is dropped; the caller gets this new table back
            // through ref, filled only by this call.
            rAlreadyCompleteSet = new Hashtable();
    
            // Collects one quoted contact number for each distinct ParentKey, comma-separated, for
            // the SQL IN clause built below.
            StringBuilder contactNumberList = new StringBuilder();
            foreach( Opportunity nextOpportunity in rOpportunityList )
            {
                string contactString = nextOpportunity.ParentKey.ToString();
                string aSingleContactNumber = nextOpportunity.ContactNumber.ToString();
                // Duplicates are judged by ParentKey, not by contact number. Example: parents P1,
                // P1, P2 with contact numbers 5, 5, 7 give "'5', '7'". Two different parents that
                // share a contact number would add that number twice.
                if ( !rAlreadyCompleteSet.Contains( contactString ) )
                {
                    // A null value marks a parent that no address-book entry has matched yet; it
                    // stays null if no entry's key equals it.
                    rAlreadyCompleteSet.Add( contactString, null );
                    if ( contactNumberList.Length > 0 )
                        contactNumberList.Append( ", " );
                    contactNumberList.Append( "'" );
                    // Doubling single quotes keeps a quote inside the value from ending the SQL
                    // string literal.
                    contactNumberList.Append( aSingleContactNumber.Replace( "'", "''" ) );
                    contactNumberList.Append( "'" );
                }
            }

            //get a collection of values for the stuff we need for abentry
            ValueDataSet abEntryValueDataSet = new ValueDataSet();
            // With no opportunities the IN list would be empty, so no address-book read is made
            // and abEntryValueDataSet stays an empty set.
            if ( 0 < contactNumberList.Length )
            {
                string   abEntrySqlClause      = "contact_number in ("+contactNumberList.ToString()+")";
                // Reads the address-book entries whose contact_number is in the list, with the
                // column types the caller asked for.
                AbEntryList abEntryWithClientIdList = new AbEntryAccess(this.m_pMaHost, this.m_sLoginString).ReadListFull( "", abEntrySqlClause, rArrayListColumnTypes, true, 0 );
                foreach( AbEntry nextAbEntry in abEntryWithClientIdList )
                {
                    int contactNumber1     = nextAbEntry.ContactNumber.m_iValue;
                    string clientId         = nextAbEntry.ClientId.ToString();
                    // The entry's key is built from its client id and contact number. Its string
                    // form must equal a ParentKey string for the entry to be stored.
                    MxKey entryKey = new MxKey();
                    entryKey.ObjectName = ar.coe( 19318 );
                    entryKey.Value = clientId + ar.coe( 17518 ) + Convert.ToString( contactNumber1 );
                    string abEntryKey      = entryKey.ToString();
                    // Only keys already added from the opportunities are filled, so the table's
                    // key set stays exactly the set of distinct parents, and entries that match no
                    // parent are ignored here.
                    if ( rAlreadyCompleteSet.Contains( abEntryKey ) )
                    {
                        rAlreadyCompleteSet[ abEntryKey ] = nextAbEntry;
                    }
                }

                //create an entry identity list
                System.Collections.Generic.List<EntryIdentity> abEntryWithClientIdAndContNumList = new System.Collections.Generic.List<EntryIdentity>();
                // A second pass over the same entries builds one EntryIdentity for each entry
                // read, including entries that matched no parent above.
                foreach( AbEntry nextAbEntry in abEntryWithClientIdList  )
                {
                    int contactNumber1     = nextAbEntry.ContactNumber.m_iValue;
                    string clientAbbreviation = nextAbEntry.ClientId.m_sValue;
                    abEntryWithClientIdAndContNumList.Add( new EntryIdentity( clientAbbreviation, contactNumber1 ) );
                }
                // The identity list is always built, but it is only used when
                // rReadForEntryIdentityList is true. Otherwise abEntryValueDataSet stays empty and
                // the merge below is skipped.
                if ( rReadForEntryIdentityList )
                    abEntryValueDataSet = AbEntryAccess.GetAbEntryValues(abEntryWithClientIdAndContNumList, this.m_pMaHost, this.m_sLoginString );
            }

            //now merge abentry value data set with the opportunity value set
            ValueDataSet returned = rOpportunityAccess.OpportunityValues( rOpportunityList );
            // The merge runs only when the address-book set holds an "OutsideContact" single-row
            // dictionary. That dictionary is copied over as a whole.
            if ( null != abEntryValueDataSet.GetSingleRowDictionary( "OutsideContact" ) )
            {
                returned.AddSingleRowDictionary( "OutsideContact", abEntryValueDataSet.GetSingleRowDictionary( "OutsideContact" ) );

                System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> parentSingleRowData      = returned.GetSingleRowDictionary( "Parent" );
                System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> additionalSingleRowData = abEntryValueDataSet.GetSingleRowDictionary( "Parent" );
                // "Parent" values from the address book are added only under keys the opportunity
                // set lacks, so on a shared key the opportunity value wins.
                foreach( string nextKey in additionalSingleRowData.Keys )
                {
                    if ( !parentSingleRowData.ContainsKey( nextKey ) )
                    {
                        parentSingleRowData.Add( nextKey, additionalSingleRowData[ nextKey ] );
                    }
                }
            }
            return returned;
        }

        /// <summary>
        /// Builds a fixed eight-column list in memory without reading storage; ReadColumnList
        /// returns it for the quotas view setup key. Every column gets the same two owner values,
        /// and each is keyed by its column id padded to eight digits, so id 1 gives "00000001".
        /// Equal-width keys make string order match numeric order, so "00000002" sorts before
        /// "00000010".
        /// </summary>
        internal ColumnList ReadTestDataColumns()
		{
            ColumnList list = new ColumnList();
            // The two owner values come from two different lookups of the logged-in user, and each
            // is stored in its own Column field.
            string userId = MxAbObject.GetLoggedInUserUserID(this.m_pMaHost, this.m_sLoginString );
            string hackUserId = this.GetLoggedInUserId();

            Column nextColumn1 = new Column();
            nextColumn1.OwnerAddressBook = userId;
            nextColumn1.OwnerAddressBookUserId = hackUserId;
            nextColumn1.Set( 1, 1, 9, "LEAD", 100, "MXO_CONTACT_CAPTION", AlignmentType.Auto );
            list.Add( nextColumn1.ColumnId.ToString().PadLeft( 8, '0' ), nextColumn1 );

            Column nextColumn2 = new Column();
            nextColumn2.OwnerAddressBook = userId;
            nextColumn2.OwnerAddressBookUserId = hackUserId;
            nextColumn2.Set( 2, 1, 9, "SITUATION", 125, "MXO_SITUATION_CAPTION", AlignmentType.Auto );
            list.Add( nextColumn2.ColumnId.ToString().PadLeft( 8, '0' ), nextColumn2 );

            Column nextColumn3 = new Column();
            nextColumn3.OwnerAddressBook = userId;
            nextColumn3.OwnerAddressBookUserId = hackUserId;
            nextColumn3.Set( 3, 1, 9, "POTENTIAL", 100, "MXO_POTENTIAL_CAPTION", AlignmentType.Right );
            list.Add( nextColumn3.ColumnId.ToString().PadLeft( 8, '0' ), nextColumn3 );

            Column nextColumn4 = new Column();
            nextColumn4.OwnerAddressBook = userId;
            nextColumn4.OwnerAddressBookUserId = hackUserId;
            nextColumn4.Set( 4, 1, 9, "PROBABILITY", 125, "MXO_PROBABILITY_CAPTION", AlignmentType.Right );
            list.Add( nextColumn4.ColumnId.ToString().PadLeft( 8, '0' ), nextColumn4 );

            Column nextColumn5 = new Column();
            nextColumn5.OwnerAddressBook = userId;
            nextColumn5.OwnerAddressBookUserId = hackUserId;
            nextColumn5.Set( 5, 1, 9, "NEXT_STEP_DATE", 125, "MXO_NEXT_STEP_CAPTION", AlignmentType.Right );
            list.Add( nextColumn5.ColumnId.ToString().PadLeft( 8, '0' ), nextColumn5 );

            Column nextColumn6 = new Column();
            nextColumn6.OwnerAddressBook = userId;
            nextColumn6.OwnerAddressBookUserId = hackUserId;
            nextColumn6.Set( 6, 1, 9, "NEXT_STEP", 100, "MXO_NEXT_STEP_CAPTION_2", AlignmentType.Right );
            list.Add( nextColumn6.ColumnId.ToString().PadLeft( 8, '0' ), nextColumn6 );

            Column nextColumn7 = new Column();
            nextColumn7.OwnerAddressBook = userId;
            nextColumn7.OwnerAddressBookUserId = hackUserId;
            nextColumn7.Set( 7, 1, 9, "COMPETITOR", 100, "MXO_COMPETITION_CAPTION", AlignmentType.Right );
            list.Add( nextColumn7.ColumnId.ToString().PadLeft( 8, '0' ), nextColumn7 );

            Column nextColumn8 = new Column();
            nextColumn8.OwnerAddressBook = userId;
            nextColumn8.OwnerAddressBookUserId = hackUserId;
            nextColumn8.Set( 8, 1, 9, "STEP", 75, "MXO_STATUS_CAPTION", AlignmentType.Right );
            list.Add( nextColumn8.ColumnId.ToString().PadLeft( 8, '0' ), nextColumn8 );

            return list;
        }

        /// <summary>
        /// Keeps a most-recent-first list of at most ten setup ids for one object type. Types 1, 2,
        /// 3, 4 and 9 map to sub keys "", CASE, OPPORTUNITY, CAMPAIGN and TASK. For any other type
        /// the config object is only created and released.
        /// </summary>
        internal void UpdateRecentColumnSetupList( int rObjectType, string rSelectedColumnSetupKey, bool rAdd )
        {
            IConfig configObj = this.m_pMaHost.CreateObject( "MaConfig.Config", this.m_sLoginString ) as IConfig;
            if ( rObjectType == 1 || rObjectType == 2 || rObjectType == 3 || rObjectType == 4 || rObjectType == 9 )
            {
                // The setup key is reduced to its numeric id, and ids are compared as numbers from
                // here on.
                int selectedColumnSetupId = ColumnSetup.ConvertToId( rSelectedColumnSetupKey );
                configObj.Clear();
                configObj.TaskCode = this.GetLoggedInUserId();
                configObj.KeyCode = "LAST USED COL SETUP ID";
                if ( rObjectType == 1 )
                {
                    configObj.SubKeyCode = "";
                }
                else if ( rObjectType == 2 )
                {
                    configObj.SubKeyCode = "CASE";
                }
                else if ( rObjectType == 3 )
                {
                    configObj.SubKeyCode = "OPPORTUNITY";
                }
                else if ( rObjectType == 4 )
                {
                    configObj.SubKeyCode = "CAMPAIGN";
                }
                else if ( rObjectType == 9 )
                {
                    configObj.SubKeyCode = "TASK";
                }
                // When adding, the selected id goes first so that it becomes the most recent. When
                // removing, it is simply left out.
                System.Collections.Generic.List<int> list = new System.Collections.Generic.List<int>();
                if ( rAdd )
                {
                    list.Add( selectedColumnSetupId );
                }
                // If the row exists, its stored ids are appended after the new one, skipping the
                // selected id. The selected id's old position is therefore dropped on both add and
                // remove. Example: stored "4,7,9"; adding 7 gives [7,4,9], stored as "7,4,9";
                // removing 4 from that gives "7,9".
                if ( configObj.Select( 1 ) )
                {
                    string valueSavedInConfigTable = configObj.CharValue;
                    if ( valueSavedInConfigTable != string.Empty )
                    {
                        string[] storedIdList = valueSavedInConfigTable.Split( ",".ToCharArray() );
                        for ( int j = 0; j < storedIdList.Length; j++ )
                        {
                            // Convert.ToInt32 throws on any stored entry that is not an integer,
                            // and the row is then not updated.
                            int storedId = Convert.ToInt32( storedIdList[ j ] );
                            if ( storedId != selectedColumnSetupId )
                            {
                                list.Add( storedId );
                            }
                        }
                    }
                    StringBuilder columnSetupIdList = new StringBuilder();
                    // Only the first ten ids are written, so adding an eleventh distinct id drops
                    // the oldest one.
                    for ( int i = 0; i < list.Count && 10 > i; i++ )
                    {
                        if ( columnSetupIdList.Length != 0 )
                            columnSetupIdList.Append( "," );
                        columnSetupIdList.Append( Convert.ToString( list[ i ] ) );
                    }
                    // Removing the only id stores an empty string; the row itself is kept.
                    configObj.CharValue = columnSetupIdList.ToString();
                    configObj.Update();
                    configObj.EndSelect();
                }
                else if ( rAdd )
                {
                    // The object is cleared and its key fields set again, because the failed
                    // Select left it in an unknown state before Insert.
                    configObj.Clear();
                    configObj.TaskCode = this.GetLoggedInUserId();
                    configObj.KeyCode = "LAST USED COL SETUP ID";
                    if ( rObjectType == 1 )
                    {
                        configObj.SubKeyCode = "";
                    }
                    else if ( rObjectType == 2 )
                    {
                        configObj.SubKeyCode = "CASE";
                    }
                    else if ( rObjectType == 3 )
                    {
                        configObj.SubKeyCode = "OPPORTUNITY";
                    }
                    else if ( rObjectType == 4 )
                    {
                        configObj.SubKeyCode = "CAMPAIGN";
                    }
                    else if ( rObjectType == 9 )
                    {
                        configObj.SubKeyCode = "TASK";
                    }
                    configObj.CharValue = Convert.ToString( selectedColumnSetupId );
                    configObj.Insert();
                }
            }
            // Released on every path through the method, including unsupported object types.
            MxAccess.ReleaseComObject( configObj );
        }

        /// <summary>
        /// Returns the stored recent setups for a view type in stored order, most recent first.
        /// Stored ids that match no current setup of that type are skipped without error. With no
        /// row or an empty value, an empty list is returned.
        /// </summary>
        public ColumnSetupList ReadRecentColumnSetup( int objectType )
        {
            ColumnSetupList recentColumnSetupList = new ColumnSetupList();

            IConfig configObj = this.m_pMaHost.CreateObject( "MaConfig.Config", this.m_sLoginString ) as IConfig;
            if ( objectType == 1 || objectType == 2 || objectType == 3 || objectType == 4 || objectType == 9 )
            {
                configObj.Clear();
                configObj.TaskCode = this.GetLoggedInUserId();
                configObj.KeyCode = "LAST USED COL SETUP ID";
                if ( objectType == 1 )
                {
                    configObj.SubKeyCode = "";
                }
                else if ( objectType == 2 )
                {
                    configObj.SubKeyCode = "CASE";
                }
                else if ( objectType == 3 )
                {
                    configObj.SubKeyCode = "OPPORTUNITY";
                }
                else if ( objectType == 4 )
                {
                    configObj.SubKeyCode = "CAMPAIGN";
                }
                else if ( objectType == 9 )
                {
                    configObj.SubKeyCode = "TASK";
                }
                string[] stringArray = null;
                if ( configObj.Select( 1 ) )
                {
                    string idListString = configObj.CharValue;
                    if ( idListString != string.Empty )
                    {
                        stringArray = idListString.Split( ",".ToCharArray() );
                    }
                }
                if ( stringArray != null )
                {
                    ColumnSetupList columnSetupList = new ColumnSetupList();
                    // Stored setup records use different type codes than the caller's: 1 becomes
                    // 0, 2 stays 2, 3 becomes 1, 4 becomes 3, and 9 becomes 4.
                    int objectTypeToUse = 0;
                    if ( objectType == 1 )
                    {
                        objectTypeToUse = 0;
                        columnSetupList = this.ReadAbEntryColumnSetupList();
                    }
                    else if ( objectType == 2 )
                    {
                        objectTypeToUse = 2;
                        columnSetupList = this.ReadCSCaseColumnSetupList();
                    }
                    else if ( objectType == 3 )
                    {
                        objectTypeToUse = 1;
                        columnSetupList = this.ReadOpportunityColumnSetupList();
                    }
                    else if ( objectType == 4 )
                    {
                        objectTypeToUse = 3;
                        columnSetupList = this.ReadCampaignColumnSetupList();
                    }
                    else if ( objectType == 9 )
                    {
                        objectTypeToUse = 4;
                        columnSetupList = this.ReadTaskColumnSetupList();
                    }
                    if ( columnSetupList != null )
                    {
                        string[] backwardsCompatableSplit = stringArray;
                        // The outer loop over stored ids keeps the stored order; the inner loop
                        // scans every setup for each id. A non-numeric stored id makes
                        // Convert.ToInt32 throw.
                        for ( int backwardsCompatableIndex = 0; backwardsCompatableIndex < backwardsCompatableSplit.Length; backwardsCompatableIndex++ )
                        {
                            string nextColumnSetupKey = backwardsCompatableSplit[ backwardsCompatableIndex ];
                            IEnumerator myEnumerator = columnSetupList.GetEnumerator();
                            while ( myEnumerator.MoveNext() )
                            {
                                ColumnSetup columnSetup = (ColumnSetup)myEnumerator.Current;
                                // Both the id and the mapped object type must match, so a setup
                                // with the same id but another type is not returned.
                                if ( columnSetup.ColumnSetupId.m_iValue == Convert.ToInt32( nextColumnSetupKey ) && columnSetup.ObjectType.m_iValue == objectTypeToUse )
                                {
                                    recentColumnSetupList.Add( columnSetup );
                                }
                            }
                        }
                    }
                }
            }
            MxAccess.ReleaseComObject( configObj );
            return recentColumnSetupList;
        }
        
        /// <summary>
        /// Moves the key's id to the front of the recent list, creating the config row if needed.
        /// </summary>
        public void AddToRecentColumnSetup( int objectType, string lastUsedColumeSetupsKey )
        {
            UpdateRecentColumnSetupList( objectType, lastUsedColumeSetupsKey, true );
        }
        
        /// <summary>
        /// Drops the key's id from the recent list; nothing is written if no row exists.
        /// </summary>
        public void RemoveFromRecentColumnSetup( int objectType, string lastUsedColumeSetupsKey )
        {
            this.UpdateRecentColumnSetupList( objectType, lastUsedColumeSetupsKey, false );
        }

        /// <summary>
        /// Empties the stored id string but keeps the row; ReadRecentColumnSetup then returns an
        /// empty list. If no row exists, nothing is written.
        /// </summary>
        public void ClearRecentColumnSetup( int objectType )
        {
            IConfig configObj = this.m_pMaHost.CreateObject( "MaConfig.Config", this.m_sLoginString ) as IConfig;
            if ( objectType == 1 || objectType == 2 || objectType == 3 || objectType == 4 || objectType == 9 )
            {
                configObj.Clear();
                configObj.TaskCode = this.GetLoggedInUserId();
                configObj.KeyCode = "LAST USED COL SETUP ID";
                if ( objectType == 1 )
                {
                    configObj.SubKeyCode = "";
                }
                else if ( objectType == 2 )
                {
                    configObj.SubKeyCode = "CASE";
                }
                else if ( objectType == 3 )
                {
                    configObj.SubKeyCode = "OPPORTUNITY";
                }
                else if ( objectType == 4 )
                {
                    configObj.SubKeyCode = "CAMPAIGN";
                }
                else if ( objectType == 9 )
                {
                    configObj.SubKeyCode = "TASK";
                }
                if ( configObj.Select( 1 ) )
                {
                    configObj.CharValue = "";
                    configObj.Update();
                    configObj.EndSelect();
                }
            }
            MxAccess.ReleaseComObject( configObj );
        }

        /// <summary>
        /// Maps each owner option's field value to its display value. Any exception is swallowed,
        /// so the caller may get a partly filled or empty table. A duplicate field value makes
        /// Hashtable.Add throw, which ends the loop at that point and skips the Dispose calls.
        /// </summary>
        public Hashtable GetUsersAndGroupsHash()
		{
			//'get a list of all available users with their logins'
			Hashtable columnUsersList = new Hashtable();
            try
            {
                OptionAccess optionObj = new OptionAccess(this.m_pMaHost, this.m_sLoginString);

                // A user list set earlier through SetSortedUserList is handed to the option
                // object. The option object's sorted list is then kept in m_pSortedUserList for later calls.
                ArrayList list = m_pSortedUserList;
                if ( list != null )
                {
                    optionObj.SetSortedUserList( list );
                }
                // The field is replaced with whatever list the option object now holds, so
                // GetSortedUserList returns it afterwards.
                m_pSortedUserList = optionObj.GetSortedUserList();
                OptionList groupOptionList = new OptionList();

                // Field labels are not populated for this lookup.
                optionObj.populateFieldLabels = false;
                optionObj.getLookupOptionsHelper( groupOptionList, Convert.ToInt32( OptionListID.OPTIONLIST_OWNER ), true, true, true, true );

                IEnumerator myEnumerator = groupOptionList.GetEnumerator();
                while ( myEnumerator.MoveNext() )
                {
                    Option nextUserOption = myEnumerator.Current as Option;
                    string displayString = nextUserOption.m_sDisplayVal;
                    string groupId = nextUserOption.m_sFieldVal;
                    columnUsersList.Add( groupId.ToString(), displayString.ToString() );
                }
                ((IDisposable)optionObj).Dispose();
                ((IDisposable)groupOptionList).Dispose();
            }
            catch (System.Exception)
            {
            }
			return columnUsersList;
		}

        /// <summary>
        /// Returns the cached list, which is null until SetSortedUserList or GetUsersAndGroupsHash
        /// sets it.
        /// </summary>
        public ArrayList GetSortedUserList()
        {
            return m_pSortedUserList;
        }

        /// <summary>
        /// Maps each territory's key string to its name. The empty key mapped to an empty name
        /// stands for all territories and is added first, so it is present even if reading fails.
        /// Exceptions are swallowed, and the rows added before the failure are kept.
        /// </summary>
        public Hashtable GetTerritoryHash()
		{
            Hashtable columnTerrHash = new Hashtable();
            //all territory option
            columnTerrHash.Add( "", "" ); //all territory
            try
            {
                ITerritory iTerr = this.m_pMaHost.CreateObject( "MaConfig.Territory", this.m_sLoginString ) as ITerritory;
                iTerr.Clear();
                if ( iTerr.Select( 0 ) )
                {
                    // The do-while form is used because Select has already placed the object on
                    // the first record; GetNext moves on and returns false after the last one.
                    do
                    {
                        MxKey objectKey = new MxKey();
                        objectKey.ObjectName = "MaConfig.Territory";
                        // The key is the MxKey string built from "MaConfig.Territory" and the
                        // territory id, the same form that the keys in the currency table use.
                        objectKey.Value = Convert.ToString( iTerr.Territory_Id );

                        string key = objectKey.ToString();
                        ((IDisposable)objectKey).Dispose();
                        columnTerrHash.Add(key, iTerr.Name.ToString() );
                    }
                    while( iTerr.GetNext() );

                    iTerr.EndSelect();
                }
                iTerr.Clear();
                MxAccess.ReleaseComObject(iTerr);
            }
			catch (System.Exception)
            {
            }
			return columnTerrHash;
		}

        /// <summary>
        /// Maps each currency key to "id|name|format". If the corporate currency key is empty, the
        /// table is returned empty without reading. Only currencies with Status 0 are read, sorted
        /// by Name. Exceptions are swallowed, leaving the rows added so far.
        /// </summary>
        public Hashtable GetCurrencyInfoHash()
		{
            Hashtable columnCurrencyInfoHash = new Hashtable();

            string currencyToOmit = ReadCorporateCurrencyKey();
            if ( 0 < currencyToOmit.Length )
            {
                try
                {
                    ICurrency iCurr = this.m_pMaHost.CreateObject( "MaConfig.Currency", this.m_sLoginString ) as ICurrency;
                    iCurr.Clear();
                    iCurr.Status = 0;
                    iCurr.SetSortOrder( "Name" );
                    if ( iCurr.Select(0) )
                    {
                        do
                        {
                            MxKey objectKey = new MxKey();
                            objectKey.ObjectName = "MaConfig.Currency";
                            objectKey.Value = iCurr.Currency_Id.ToString();
                            string key = objectKey.ToString();
                            ((IDisposable)objectKey).Dispose();
                            StringBuilder val1 = new StringBuilder();
                            val1.Append( iCurr.Currency_Id.ToString() );
                            val1.Append( "|" );
                            val1.Append( iCurr.Name.ToString() );
                            val1.Append( "|" );
                            val1.Append( iCurr.Format_String.ToString() );
                            columnCurrencyInfoHash.Add( key, val1.ToString() );
                            // The currency whose key equals the corporate key is also stored under
                            // the empty key. Example: id 3 named Euro is stored under its own key
                            // and under "", both with the value "3|Euro|" followed by its format
                            // string.
                            if ( 0 == key.CompareTo(currencyToOmit))
                            {
                                columnCurrencyInfoHash.Add( "", val1.ToString() );
                            }
                        }
                        while ( iCurr.GetNext() );

                        iCurr.EndSelect();
                    }
                    iCurr.Clear();
                    MxAccess.ReleaseComObject(iCurr);
                }
                catch (System.Exception)
                {
                }
            }
            return columnCurrencyInfoHash;
        }

        #region 'shared private methods'

	    /// <summary>
	    /// atClean is set only after every field is set. If any step throws, the finally block
	    /// disposes the base object before the exception reaches the caller.
	    /// </summary>
	    public ColumnSetupAccess(IMaHost pMaHost, string sLoginString) 
	    {
            bool atClean = false;

		    try
		    {
                InitAbFields(ref pMaHost, sLoginString);
                m_pSortedUserList = null;
                // One columns object is created per instance; ReadList reuses it on every call,
                // and ClearColumnsCBO releases it.
                m_pColumns = pMaHost.CreateObject("MaConfig.Columns", sLoginString) as IColumns;					
                m_pRunningTotals = new Hashtable();
                m_sRelatedParentKey = null;
                // Field labels are set on each record in ReadList unless this flag is true;
                // ReadList resets it after a successful select.
                skipSetFieldLabels = false;
                doEmptySortValues = true;
                atClean = true;
            } 
		    finally
		    {
                if (!atClean)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Clears and releases the shared columns object. ReadList cannot use it after this call.
        /// </summary>
        private void ClearColumnsCBO()
        {
            m_pColumns.Clear();

            MxAccess.ReleaseComObject( m_pColumns );

            return;
        }

        /// <summary>
        /// Reads every stored column row of one setup. The key's Value1 gives the setup id and its
        /// Value2 gives the object type. Both must convert, otherwise the catch sets the setup id
        /// to -1 and MxKeyTypeException is thrown; a key for another object also throws. The quotas
        /// view key skips storage entirely.
        /// </summary>
        public ColumnList ReadColumnList( string sColumnSetupKey, bool bStripProblemColumns )
        {
            if ( string.Compare( sColumnSetupKey, ColumnSetup.QuotasViewColumnSetupKey ) == 0 )
            {
                return this.ReadTestDataColumns();
            }

            IColumnData columnDataObj;
            Column readColumn;
            ColumnList temporaryColumnList = new ColumnList();
            int SetupId = -1;
            int setupId = -1;
            bool lastNeedFieldLabels = false;
            MxKey keyObj = new MxKey( sColumnSetupKey );

            if ( keyObj.IsForObject( MxKey.ColumnObjectName ) )
            {
                try
                {
                    SetupId = (Int32)Convert.ToInt64( keyObj.Value1 );
                    setupId = Convert.ToInt32( keyObj.Value2 );
                }
                catch (System.Exception)
                {
                    SetupId = -1;
                }
                if ( -1 == SetupId )
                {
                    throw new MxKeyTypeException( sColumnSetupKey );
                }
            }
            else
            {
                throw new MxKeyTypeException( sColumnSetupKey );
            }
            try
            {
                columnDataObj = this.m_pMaHost.CreateObject( "MaConfig.ColumnData", this.m_sLoginString ) as IColumnData;
                columnDataObj.Clear();
                columnDataObj.Setup_Id = SetupId;
                // If Select finds nothing and the event code is 2007, no error is raised and the
                // list comes back empty. Any other code throws with the event description.
                if ( columnDataObj.Select( 0 ) )
                {
                    // Each Column reads its own row from the data object and returns whether
                    // another row follows, so the loop ends on that return value.
                    // lastNeedFieldLabels is passed by ref through every call.
                    bool columnReadNext = true;
                    while ( columnReadNext )
                    {
                        readColumn = new Column();
                        readColumn.populateFieldLabels = this.m_bPopulateFieldLabels;
                        readColumn.SetFieldLabels( this.m_pMaHost, this.m_sLoginString, fieldNamesResource );
                        columnReadNext = readColumn.Get( columnDataObj, setupId, ref lastNeedFieldLabels );
                        temporaryColumnList.Add( readColumn.ColumnId.ToString().PadLeft( 8, '0' ), readColumn );
                    }
                    columnDataObj.EndSelect();
                }
                else if ( 2007 != columnDataObj.GetLastEventCode() )
                {
                    throw new MxMaAccessReadException( columnDataObj.GetLastEventDesc() );
                }
                columnDataObj.Clear();
                MxAccess.ReleaseComObject(columnDataObj);
            }
            catch (System.Runtime.InteropServices.COMException comf)
            {
                throw new MxMaAccessComException( comf.ToString() );
            }
            // Only for object type 1 or 3, and only when no column set the flag: a column whose
            // Text contains MODIFPROTECTED or MODIFPRIVATE, in any letter case, gets IncludeIcon
            // set.
            if ( ( !lastNeedFieldLabels ) && ( ( 1 == setupId ) || ( 3 == setupId ) ) )
            {
                IEnumerator myReadListWTerrEnum = temporaryColumnList.Values.GetEnumerator();
                if ( myReadListWTerrEnum.MoveNext() )
                {
                    do
                    {
                        Column myColumn = myReadListWTerrEnum.Current as Column;
                        if ( ( -1 < myColumn.Text.ToString().ToUpper().IndexOf( "MODIFPROTECTED" ) ) || ( -1 < myColumn.Text.ToString().ToUpper().IndexOf( "MODIFPRIVATE" ) ) )
                        {
                            myColumn.IncludeIcon.ValueNoCheck = true;
                        }
                    }
                    while ( myReadListWTerrEnum.MoveNext() );
                }
            }
            // When asked, detail-field columns are filtered out of the list, using the columns in
            // sorted order.
            if ( bStripProblemColumns )
            {
                this.FilterDetailFieldColumns( ref temporaryColumnList, this.GetSortedColumns( temporaryColumnList ) );
            }
			return temporaryColumnList;
		}

        /// <summary>
        /// Reads the columns without filtering any out.
        /// </summary>
        public ColumnList ReadColumnList(string sColumnSetupKey)
        {
            return ReadColumnList(sColumnSetupKey, false);
        }

        /// <summary>
        /// Replaces all stored rows of a setup with the given list. The key is parsed as in
        /// ReadColumnList. Every existing row is deleted, then one row is inserted for each native
        /// record. The deletes and inserts are separate calls, so an exception partway leaves the
        /// rows already deleted or inserted as they are.
        /// </summary>
        public void UpdateColumnList(string sColumnSetupKey, ColumnList pColumnList)
        {
            int SetupId = -1;
            int ObjectType = -1;
            MxKey keyObj = new MxKey( sColumnSetupKey );
            if ( keyObj.IsForObject( MxKey.ColumnObjectName ) )
            {
                try
                {
                    SetupId = (Int32)Convert.ToInt64( keyObj.Value1 );
                    ObjectType = Convert.ToInt32( keyObj.Value2 );
                }
                catch (System.Exception)
                {
                    SetupId = -1;
                    ObjectType = -1;
                }
	            if ( -1 == SetupId )
                {
		            throw new MxKeyTypeException( sColumnSetupKey );
	            }
            }
            else
            {
	            throw new MxKeyTypeException( sColumnSetupKey );
            }
            // The size table built from the object type is passed with the list's type-id table to
            // GetNativeCollection, which produces the rows to insert.
            Hashtable columnSizeHash = new Column().Set( ObjectType, null, null, false );
            try
            {
                bool changed = false;
                IColumnData columnDataObj = this.m_pMaHost.CreateObject( "MaConfig.ColumnData", this.m_sLoginString ) as IColumnData;
                columnDataObj.Clear();
                columnDataObj.Setup_Id = SetupId;
                if ( columnDataObj.Select( 0 ) )
                {
                    do
                    {
                        // A failed delete throws MxMaAccessDeleteException at once, and the
                        // remaining rows are not deleted.
                        if ( !columnDataObj.Delete() )
                        {
                            throw new MxMaAccessDeleteException();
                        }
                        else
                        {
                            changed = true;
                        }
                    }
                    while ( columnDataObj.GetNext() );

                    columnDataObj.EndSelect();
                }
                else if ( 2007 != columnDataObj.GetLastEventCode() )
                {
                    throw new MxMaAccessReadException( columnDataObj.GetLastEventDesc() );
                }
                Hashtable filterSizeHash = this.GetTypeIdHashTable( pColumnList );
                foreach ( ColumnSetupNativeRecord columnRecord in pColumnList.GetNativeCollection( SetupId, columnSizeHash, filterSizeHash ) )
                {
                    // For object type 4 only, type ids 58850 to 58853 get a fixed field id chosen
                    // by their offset from 58850, and field type 18 becomes 16385. Example: TypeId
                    // 58852 gives offset 2, so the field id becomes "S:S:S:S:S:A15".
                    if ( ObjectType == 4 )
                    {
                        if ( columnRecord.TypeId >= 58850 && columnRecord.TypeId <= 58853 )
                        {
                            if ( columnRecord.FieldType == 18 )
                            {
                                columnRecord.FieldType = 16385;
                            }
                            switch ( columnRecord.TypeId - 58850 )
                            {
                                case 0:
                                {
                                    columnRecord.FieldId = "S:S:S:S:S:A21";
                                    break;
                                }
                                case 1:
                                {
                                    columnRecord.FieldId = "S:S:S:S:S:A8";
                                    break;
                                }
                                case 2:
                                {
                                    columnRecord.FieldId = "S:S:S:S:S:A15";
                                    break;
                                }
                                case 3:
                                {
                                    columnRecord.FieldId = "S:S:S:S:S:A18";
                                    break;
                                }
                            }
                        }
                    }
                    // Clearing before each insert stops values of the previous record from
                    // carrying over.
                    columnDataObj.Clear();
                    columnDataObj.Setup_Id = columnRecord.SetupId;
                    columnDataObj.Type_Id = columnRecord.TypeId;
                    columnDataObj.Column_Id = columnRecord.ColumnId;
                    columnDataObj.Row_Id = columnRecord.RowId;
                    columnDataObj.Column_Width = columnRecord.ColumnWidth;
                    columnDataObj.Field_Type = columnRecord.FieldType;
                    columnDataObj.Field_Id = columnRecord.FieldId;
                    columnDataObj.Field_Prefix = columnRecord.FieldPrefix;
                    columnDataObj.Style_Id = columnRecord.StyleId;
                    if ( !columnDataObj.Insert() )
                    {
                        throw new MxMaAccessInsertException(columnDataObj.GetLastEventDesc());
                    }
                    changed = true;
                }
                columnDataObj.Clear();
                MxAccess.ReleaseComObject(columnDataObj);
                // changed is true if any row was deleted or inserted. Saving an empty list over a
                // setup that has no rows leaves the setup record untouched.
                if ( changed )
                {
                    this.UpdateColumnSetup( SetupId );
                }
            }
            catch (System.Runtime.InteropServices.COMException comf)
            {
                throw new MxMaAccessComException( comf.ToString() );
            }
		}

        /// <summary>
        /// The "as" cast stores null for any argument that is not an ArrayList, including null.
        /// </summary>
        public void SetSortedUserList(object pSortedUserList)
        {
            m_pSortedUserList = pSortedUserList as System.Collections.ArrayList;
        }

        /// <summary>
        /// Reads column setups matching the search, limited to iMaxRecords. Filters are built on
        /// the shared columns object inside an outer sub-filter closed just before Select.
        /// Ownership criteria depend on the user: "Admin" gets none; so does any other user whose
        /// search contains "ALL USERS", in any case. A user without the modify-others right gets
        /// one criteria group; a user with that right gets the Description list plus a similar
        /// group.
        /// </summary>
        public ColumnSetupList ReadList( string sSearchString, int iMaxRecords )
        {
            ColumnSetupList columnSetupList = new ColumnSetupList();

            try
            {
                string userId = this.GetLoggedInUserId();
                User loggedInUser = this.GetLoggedInUser(this.m_sLoginString);
                bool loggedInUserAllowedToModifyOtherUsers = loggedInUser.Rights.AllowModifyOtherUsersPrivateEntries.Value;
                this.m_pColumns.Clear();
                this.m_pColumns.SubFilterStart( true, false );
                // Search-string filters are applied first and only for a non-empty search; null
                // and "" add no filter.
                if ( sSearchString != null && 0 < sSearchString.Length )
                {
                    new ColumnSetupSearchString( this.m_pMaHost, this.m_sLoginString, sSearchString ).SetFilters( ref this.m_pColumns );
                }
                // Reached by a user other than "Admin" who lacks the modify-others right and whose
                // search lacks "ALL USERS". The "?? """ lets a null search count as lacking it.
                if ( !loggedInUserAllowedToModifyOtherUsers 
                  && 0 != userId.CompareTo( "Admin" ) 
                  && -1 == ( sSearchString ?? "" ).ToUpper().IndexOf( "ALL USERS") )
                {
                    // The user's own id comes first, followed by the internal id of every group
                    // the user belongs to.
                    ArrayList userLoginAndGroupList = new ArrayList();
                    userLoginAndGroupList.Add( loggedInUser.UserId.ToString() );
                    IEnumerator groupIdsMyEnum = this.GetGroupListForLoggedInUser( this.m_sLoginString ).GetEnumerator();
                    while ( groupIdsMyEnum.MoveNext() )
                    {
                        Group myGroup = groupIdsMyEnum.Current as Group;
                        userLoginAndGroupList.Add( myGroup.InternalGroupId.ToString() );
                    }
                    this.m_pColumns.SubFilterStart( false, false );
                    this.m_pColumns.ReadPriv  = 0;
                    this.m_pColumns.Private = 0;
                    IEnumerator myEnumObj2 = userLoginAndGroupList.GetEnumerator();
                    while ( myEnumObj2.MoveNext() )
                    {
                        // Each id in turn is assigned to both ReadOnly_Id and Owner_Id inside the
                        // same sub-filter that sets ReadPriv and Private to 0.
                        this.m_pColumns.ReadOnly_Id = myEnumObj2.Current.ToString();
                        this.m_pColumns.Owner_Id = myEnumObj2.Current.ToString();
                    }
                    this.m_pColumns.SubFilterEnd();
                }
                else if ( 0 == userId.CompareTo( "Admin" ) || ( sSearchString ?? "" ).ToUpper().IndexOf( "ALL USERS" ) <= -1 )
                {
                    if ( 0 != userId.CompareTo( "Admin" ) )
                    {
                        ArrayList userLoginAndGroupList = new ArrayList();
                        userLoginAndGroupList.Add( loggedInUser.UserId.ToString() );
                        IEnumerator groupIdsMyEnum = this.GetGroupListForLoggedInUser( this.m_sLoginString ).GetEnumerator();
                        while ( groupIdsMyEnum.MoveNext() )
                        {
                            Group myGroup = groupIdsMyEnum.Current as Group;
                            userLoginAndGroupList.Add( myGroup.InternalGroupId.ToString() );
                        }
                        // Three sub-filters are opened here and two closed after the Description
                        // values; the user and group sub-filter then opens and closes, and the
                        // last SubFilterEnd closes the remaining outer one.
                        this.m_pColumns.SubFilterStart( true, true );
                        this.m_pColumns.SubFilterStart( true, false );
                        this.m_pColumns.SubFilterStart( false, false );
                        this.m_pColumns.Description = "Admin";
                        this.m_pColumns.Description = "VALRARIAUSER";
                        this.m_pColumns.Description = "WEBUSER";
                        this.m_pColumns.Description = "SYSTEMUSER";
                        this.m_pColumns.Description = "MAXDESKTOP";
                        this.m_pColumns.Description = "MAXSALES";
                        this.m_pColumns.Description = "MAXSERVICE";
                        this.m_pColumns.Description = "MAXMARKETING";
                        this.m_pColumns.SubFilterEnd();
                        this.m_pColumns.SubFilterEnd();
                        this.m_pColumns.SubFilterStart( false, true );
                        this.m_pColumns.ReadPriv = 0;
                        this.m_pColumns.Private = 0;
                        IEnumerator myEnumObj2 = userLoginAndGroupList.GetEnumerator();
                        while ( myEnumObj2.MoveNext() )
                        {
                            this.m_pColumns.ReadOnly_Id = myEnumObj2.Current.ToString();
                            this.m_pColumns.Owner_Id = myEnumObj2.Current.ToString();
                        }
                        this.m_pColumns.SubFilterEnd();
                        this.m_pColumns.SubFilterEnd();
                    }
                }
                this.m_pColumns.SubFilterEnd();
                // The overloads pass 0 as the record limit.
                if ( this.m_pColumns.Select( iMaxRecords ) )
                {
                    do
                    {
                        ColumnSetup nextColumnSetupRecord = new ColumnSetup();
                        // skipSetFieldLabels applies to one read only: it is reset after a
                        // successful select, but stays set if Select finds nothing.
                        if ( !skipSetFieldLabels )
                        {
                            nextColumnSetupRecord.SetFieldLabels( this.m_pMaHost, this.m_sLoginString, fieldNamesResource );
                        }
                        // Only records that LoadFromMxAccess accepts are added to the result.
                        if ( nextColumnSetupRecord.LoadFromMxAccess( this.m_pColumns ) )
                        {
                            columnSetupList.Add( nextColumnSetupRecord );
                        }
                    }
                    while ( this.m_pColumns.GetNext() );
                    skipSetFieldLabels = false;
                    this.m_pColumns.EndSelect();
                }
                else if ( 2007 != this.m_pColumns.GetLastEventCode() )
                {
                    throw new MxMaAccessReadException(this.m_pColumns.GetLastEventDesc());
                }
            } 
            catch (System.Runtime.InteropServices.COMException comf)
            {
                // COM errors are wrapped in MxMaAccessComException with the original text.
                throw new MxMaAccessComException( comf.ToString() );
            }
            return columnSetupList;
        }

        /// <summary>
        /// Reads matching setups with a record limit of 0.
        /// </summary>
        public ColumnSetupList ReadList( string sSearchString )
        {
            return this.ReadList(sSearchString, 0);
        }

        /// <summary>
        /// Reads with an empty search, so only the user's ownership filter applies.
        /// </summary>
        public ColumnSetupList ReadList()
        {
            return this.ReadList("", 0);
        }
        #endregion 'shared private methods'
    }
}
