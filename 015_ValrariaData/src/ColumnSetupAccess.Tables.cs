/*
 * Builds lookup data for column-view grids. It reads column setups and UDF option lists filtered
 * by view type, and computes running totals for chosen records by running a view read restricted
 * to their keys. It also builds per-record side tables keyed by entry or opportunity key: sales
 * stage values, account managers, parent names, email type descriptions, reports-to names and
 * lost-to names. The side-table methods mostly create host objects through m_pMaHost.CreateObject,
 * set filters, select, walk rows with GetNext and release with MxAccess.ReleaseComObject. The
 * running total methods share m_pRunningTotals, which the view reads fill.
 */
using BridaTix;
using Dart.PowerTCP.Mail;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Data;
using System.Text;

namespace Valraria.Data
{
	/// <summary>
	/// Column View Setup Data Access Module
	/// </summary>
	public partial class ColumnSetupAccess : MxAbAccessFiscal
	{

		/// <summary>
		/// Read the list of column setups based on company ColumnSetup.Type
		/// </summary>
		public ColumnSetupList ReadAbEntryColumnSetupList()
		{
			// The flag is instance state rather than an argument, so each of these readers sets it
			// to true immediately before ReadList.
			skipSetFieldLabels = true;	

			// The filter is a raw WHERE clause built by concatenating the view type constant, and
			// ReadList receives 0 as its second argument. The other four setup readers follow the
			// same pattern with a different type constant.
			string sFilter = "WHERE Type = " + GlobalValue.kColumnViewTypeABEntryGrid;

			return ReadList( sFilter, 0 );
		}

		/// <summary>
		/// Read the list of column setups based on company ColumnSetup.Type
		/// </summary>
		public ColumnSetupList ReadOpportunityColumnSetupList()
		{
			skipSetFieldLabels = true;

			string sFilter = "WHERE Type = " + GlobalValue.kColumnViewTypeOpportunityGrid;

			return ReadList( sFilter, 0 );
		}

		/// <summary>
		/// Read the list of column setups based on company ColumnSetup.Type
		/// </summary>
		public ColumnSetupList ReadCSCaseColumnSetupList()
		{
			skipSetFieldLabels = true;

			string sFilter = "WHERE Type = " + GlobalValue.kColumnViewTypeCSCaseGrid;

			return ReadList( sFilter, 0 );
		}

		/// <summary>
		/// Read the list of column setups based on company ColumnSetup.Type
		/// </summary>
		public ColumnSetupList ReadCampaignColumnSetupList()
		{
			skipSetFieldLabels = true;

			string sFilter = "WHERE Type = " + GlobalValue.kColumnViewTypeCampaignGrid;

			return ReadList( sFilter, 0 );
		}

		/// <summary>
		/// Read the list of column setups based on company ColumnSetup.Type
		/// </summary>
		public ColumnSetupList ReadTaskColumnSetupList()
		{
			skipSetFieldLabels = true;

			string sFilter = "WHERE Type = " + GlobalValue.kColumnViewTypeTaskGrid;

			return ReadList( sFilter, 0 );
		}

		/// <summary>
		/// Read the list of udf merge fields based on company Udf.Type
		/// </summary>
		public OptionList ReadAbEntryUdfColumnSetupMergeFields()
		{
			OptionList optList = new OptionList();
			using( OptionAccess odaOption = new OptionAccess( m_pMaHost, m_sLoginString ) )
			{
				// Keeps UDFs of this type with In_List = 0 and AggregateType = 0, where either
				// Not_CV is positive or Not_CV is 0 with a negative AggregateValue and
				// Aggregate_Table of 1 or 2. For example, Not_CV = 0, AggregateValue = -1 and
				// Aggregate_Table = 2 qualifies, but Aggregate_Table = 3 does not. The four
				// sibling methods differ only in the Udf.Type constant.
				odaOption.FillList( 0, optList, 0, "WHERE Udf.Type = " + GlobalValue.kUdfContactType + " AND Udf.In_List = 0  AND Udf.AggregateType = 0 AND (Udf.Not_CV > 0 OR (Udf.Not_CV = 0 AND Udf.AggregateValue < 0 AND Udf.Aggregate_Table IN (1, 2)))", "", true );

			}

			// The OptionAccess is disposed when the using block ends, and the filled list is
			// returned. An empty list means no UDF matched.
			return optList;
		}

		/// <summary>
		/// Read the list of udf merge fields based on company Udf.Type
		/// </summary>
		public OptionList ReadOpportunityUdfColumnSetupMergeFields()
		{
			OptionList optList = new OptionList();
			using( OptionAccess odaOption = new OptionAccess( m_pMaHost, m_sLoginString ) )
			{
				odaOption.FillList( 0, optList, 0, "WHERE Udf.Type = " + GlobalValue.kUdfOpportunityType + " AND Udf.In_List = 0  AND Udf.AggregateType = 0 AND (Udf.Not_CV > 0 OR (Udf.Not_CV = 0 AND Udf.AggregateValue < 0 AND Udf.Aggregate_Table IN (1, 2)))", "", true );

			}

			return optList;
		}

		/// <summary>
		/// Read the list of udf merge fields based on company Udf.Type
		/// </summary>
		public OptionList ReadCSCaseUdfColumnSetupMergeFields()
		{
			OptionList optList = new OptionList();
			using( OptionAccess odaOption = new OptionAccess( m_pMaHost, m_sLoginString ) )
			{
				odaOption.FillList( 0, optList, 0, "WHERE Udf.Type = " + GlobalValue.kUdfCSCaseType + " AND Udf.In_List = 0  AND Udf.AggregateType = 0 AND (Udf.Not_CV > 0 OR (Udf.Not_CV = 0 AND Udf.AggregateValue < 0 AND Udf.Aggregate_Table IN (1, 2)))", "", true );

			}

			return optList;
		}

		/// <summary>
		/// Read the list of udf merge fields based on company Udf.Type
		/// </summary>
		public OptionList ReadCampaignUdfColumnSetupMergeFields()
		{
			OptionList optList = new OptionList();
			using( OptionAccess odaOption = new OptionAccess( m_pMaHost, m_sLoginString ) )
			{
				odaOption.FillList( 0, optList, 0, "WHERE Udf.Type = " + GlobalValue.kUdfCampaignType + " AND Udf.In_List = 0  AND Udf.AggregateType = 0 AND (Udf.Not_CV > 0 OR (Udf.Not_CV = 0 AND Udf.AggregateValue < 0 AND Udf.Aggregate_Table IN (1, 2)))", "", true );

			}

			return optList;
		}

		/// <summary>
		/// Read the list of udf merge fields based on company Udf.Type
		/// </summary>
		public OptionList ReadTaskUdfColumnSetupMergeFields()
		{
			OptionList optList = new OptionList();
			using( OptionAccess odaOption = new OptionAccess( m_pMaHost, m_sLoginString ) )
			{
				odaOption.FillList( 0, optList, 0, "WHERE Udf.Type = " + GlobalValue.kUdfTaskType + " AND Udf.In_List = 0  AND Udf.AggregateType = 0 AND (Udf.Not_CV > 0 OR (Udf.Not_CV = 0 AND Udf.AggregateValue < 0 AND Udf.Aggregate_Table IN (1, 2)))", "", true );

			}

			return optList;
		}

		/// <summary>
		/// Search string that selects exactly the given records: an address book key list, or
		/// one KEY term per record joined by OR for the other views.
		/// </summary>
		private static string GetCriteriaSearchFromKeys( ArrayList keys, bool bAbEntryKeys )
		{
			// Address book keys go into a single list term. Every other view gets one KEY term per
			// key, so keys "A" and "B" become the OR of MakeKEY("A") and MakeKEY("B"). Each
			// element is converted with ToString, so a null element throws.
			if( bAbEntryKeys )
				return MxSearchString.MakeLIST( keys );
			string[] terms = new string[ keys.Count ];
			for( int i = 0; i < keys.Count; i++ )
				terms[ i ] = MxSearchString.MakeKEY( keys[ i ].ToString() );
			return MxSearchString.MakeOR( terms );
		}

		public Hashtable GetAbEntryRunningTotals( string colSetupKey, ArrayList Keys, string sCultureString  )
		{
			// m_pRunningTotals is shared state that ReadAbEntryView fills. Its contents are cleared first and
			// then returned, so a later call overwrites what an earlier caller received.
			m_pRunningTotals.Clear();

			// With an empty key list no read runs, and the caller gets the cleared, empty table.
			if( Keys.Count > 0 )
			{

				// build filter
				string sCriteria = GetCriteriaSearchFromKeys( Keys, true );

				// The view read is run only for its side effect of filling m_pRunningTotals. Its
				// returned data is discarded, and null is passed for the last two arguments.
				ReadAbEntryView( colSetupKey, sCriteria, 0, 
					sCultureString, null, 	null );

			}

			return m_pRunningTotals;

		}	
		
		public Hashtable GetCSCaseRunningTotals( string colSetupKey, ArrayList Keys, string sCultureString  )
		{
			// This method clears and returns the same shared table as the other running total
			// methods.
			m_pRunningTotals.Clear();

			if( Keys.Count > 0 )
			{

				// build filter
				string sCriteria = GetCriteriaSearchFromKeys( Keys, false );

				// Case keys are passed with false, so they become OR-joined KEY terms rather than
				// an address book list.
				ReadCSCaseView( colSetupKey, sCriteria, 0, 
					sCultureString, null, 	null );

			}

			return m_pRunningTotals;

		}	
		
		public Hashtable GetOpportunityRunningTotals( string colSetupKey, ArrayList Keys, string sCultureString  )
		{
			m_pRunningTotals.Clear();

			if( Keys.Count > 0 )
			{
				// build filter
				string sCriteria = GetCriteriaSearchFromKeys( Keys, false );

				// The opportunity view read takes one more argument than the others; false is
				// passed for it.
				ReadOpportunityView( colSetupKey, sCriteria, 0, 
					sCultureString, null, 	null, false );

			}

			return m_pRunningTotals;

		}	
		
		public Hashtable GetCampaignRunningTotals( string colSetupKey, ArrayList Keys, string sCultureString  )
		{
			m_pRunningTotals.Clear();

			if( Keys.Count > 0 )
			{

				// build filter
				string sCriteria = GetCriteriaSearchFromKeys( Keys, false );

				ReadCampaignView( colSetupKey, sCriteria, 0, 
					sCultureString, null, 	null );
			}

			return m_pRunningTotals;

		}	
		
		public Hashtable GetTaskRunningTotals( string colSetupKey, ArrayList Keys, string sCultureString  )
		{
			m_pRunningTotals.Clear();

			if( Keys.Count > 0 )
			{

				// build filter
				string sCriteria = GetCriteriaSearchFromKeys( Keys, false );

				// The task view read has a shorter signature: one null and a false follow the
				// culture string.
				ReadTaskView( colSetupKey, sCriteria, 0, 
					sCultureString, null, false  );

			}

			return m_pRunningTotals;

		}


		public ValueDataSet GetAbEntryPartnerDataSet( AbEntryList abEntryList )
		{
			// Each entry is reduced to its client id and contact number, in list order, and the
			// static AbEntryAccess method performs the read with this object's host and login
			// string.
			List<EntryIdentity> abEntryIdentityList = new List<EntryIdentity>();
			foreach( AbEntry abEntry in abEntryList )
			{
				string clientId = abEntry.ClientId.m_sValue;
				int contactNumber = abEntry.ContactNumber.m_iValue;
				abEntryIdentityList.Add( new EntryIdentity( clientId, contactNumber ) );
			}

			return AbEntryAccess.GetAbEntryPartnerDataSet( abEntryIdentityList, m_pMaHost, m_sLoginString );
		}
	
		public Dictionary<string /*oppKey*/, Dictionary<string /*fieldName*/, string /*fieldValue*/>> GetStageTable( OpportunityList oppEntryList, bool currentStageFields, HashSet<string> specificStages )
		{
			// ht maps a formatted process key to the first opportunity seen with that process. A
			// later opportunity sharing the same process enters neither ht nor processOppList, so
			// it receives no stage values.
			Dictionary<string /*processKey*/, Opportunity> ht = new Dictionary<string, Opportunity>();
			OpportunityList processOppList = new OpportunityList();

			foreach( Opportunity oEntry in oppEntryList )
			{
				if( !string.IsNullOrEmpty( oEntry.SalesProcessKey.m_sValue ) )
				{
					int processNumber = 0;
					// processNumber is filled through the ref argument, alongside the returned
					// process id.
					string processId = SalesProcess.GetProcessIdFromKey( oEntry.SalesProcessKey.m_sValue, ref processNumber );

					// The same format string is used to build keys at every comparison point, so
					// keys built here match those built from stage rows.
					string processKey = string.Format( ar.coe(65721), processId, processNumber );
					if( !ht.ContainsKey( processKey ) )
					{
						ht.Add( processKey, oEntry );
						processOppList.Add( oEntry );
					}

				}
			}

			Dictionary<string /*oppKey*/, Dictionary<string /*fieldName*/, string /*fieldValue*/>> htStageTable = new Dictionary<string, Dictionary<string, string>>();
			// Nothing is read when the list is empty or when neither current-stage fields nor
			// specific stages are requested. specificStages is tested on matched stage rows, so
			// pass an empty set rather than null.
			if( oppEntryList.Count > 0 && ( currentStageFields || specificStages.Count > 0 ) )
			{
				BridaTix.ISalesProcessStageTbl thtStage  = m_pMaHost.CreateObject( "MAData.SalesProcessStageTbl", 
					m_sLoginString ) as BridaTix.ISalesProcessStageTbl;

				thtStage.Clear();

				// The select is skipped when no opportunity has a process key. The criteria come
				// only from the deduplicated processOppList.
				if( ht.Count > 0 && thtStage.SelectWithList( SalesProcessAccess.GetCriteriaSearchProcessListFromOpportunityList( processOppList ) ) == true )
				{
					string currentProcessString = "";
					int currentProcessNumber = 0;

					Opportunity currentOpp = null;
					Dictionary<string, string> currentVals = null;

					System.DateTime serverNow = GetCurrentDateTime();

					do
					{

						// The target opportunity and its value dictionary are looked up only when
						// the process id or number changes between rows. Consecutive rows of the
						// same process reuse them.
						if( thtStage.Process_Id != currentProcessString || thtStage.Process_Number != currentProcessNumber )
						{
							currentProcessString = thtStage.Process_Id;
							currentProcessNumber = thtStage.Process_Number;

							string processKey = string.Format( ar.coe(65721), currentProcessString, currentProcessNumber );

							// Does this CPSDefStageTbl record match the current Opportunity's process?
							if( ht.ContainsKey( processKey ) )
							{
								currentOpp = ht[ processKey ];

								currentVals = null;

								string oppKey = currentOpp.OpportunityId.m_sValue;
								if( !htStageTable.ContainsKey( oppKey ) )
								{
									currentVals = new Dictionary<string, string>();
									htStageTable.Add( oppKey, currentVals );
								}
								else
								{
									// An opportunity already present keeps its dictionary, and new
									// stage values are added to it.
									currentVals = htStageTable[ oppKey ] as Dictionary<string, string>;
								}
							}
							else
							{
								// Rows whose process matches no opportunity are skipped until the
								// process changes.
								currentOpp = null;

								currentVals = null;
							}

						}

						if( currentOpp != null )
						{
							string stageTableId = thtStage.Stage_Id;
							int stageTableNumber = thtStage.Stage_Number;

							string stageTableKey = string.Format( ar.coe(65721), stageTableId, stageTableNumber );

							// A stage is current only when both the stage id and the stage number
							// equal the opportunity's current stage.
							bool bIsCurrentStage = ( ( currentOpp.CurrentStageId == stageTableId ) && ( currentOpp.CurrentStageNumber == stageTableNumber ) );

							// A row contributes when it is the current stage and current-stage
							// fields were requested, or when its formatted stage key is in
							// specificStages.
							if( ( bIsCurrentStage && currentStageFields ) || specificStages.Contains( stageTableKey ) )
							{
								double duration = 0.0;

								// For the current stage of an opportunity whose status is 2 or
								// less, the age is server time minus the stage change date, in
								// days. Any other row uses the stored Elapsed_Days. If the
								// subtraction throws, duration stays 0.
								if( bIsCurrentStage && currentOpp.Status.m_iValue <= 2 )
								{
									try
									{
										TimeSpan ts = serverNow - currentOpp.CurrentStageChangeDate;
										duration = ts.TotalDays;
									}
									catch( Exception )
									{
									}
								}
								else
								{
									duration = thtStage.Elapsed_Days;
								}

								// Adds 0.5 and truncates, so 2.5 days becomes 3 and 2.4 becomes 2.
								// Truncation goes toward zero, so -0.7 becomes 0.
								int iDur = (int) ( duration + 0.5 );

								int targetAge = thtStage.Target_Age;

								// For example, 10 elapsed days against a target of 7 gives an over
								// value of 3. The value is negative while under target.
								int over = iDur - targetAge;

								if( bIsCurrentStage && currentStageFields )
								{
									string sValue = thtStage.Description;

									// Only the first matching current-stage row writes these
									// fields. Target_Age and Over are written only when the target
									// is non-zero, while Elapsed_Days is always written.
									if( !currentVals.ContainsKey( "CPSDefStage.Description" ) )
									{
										currentVals.Add( "CPSDefStage.Description", sValue );

										if( targetAge != 0L )
										{
											currentVals.Add( "CPSDefStage.Target_Age", System.Convert.ToString( targetAge ) );
											currentVals.Add( "CPSDefStage.Over", System.Convert.ToString( over ) );
										}

										currentVals.Add( "CPSDefStage.Elapsed_Days", System.Convert.ToString( iDur ) );
									}
								}

								// Per-stage fields append the stage key to the field name, so a
								// stage key K yields "Elapsed_Days" + K. The guard keeps each
								// stage from being written twice for one opportunity.
								if( specificStages.Contains( stageTableKey ) && !currentVals.ContainsKey( "Elapsed_Days" + stageTableKey ) )
								{
									if( targetAge != 0L ) 
									{
										currentVals.Add( "Target_Age" + stageTableKey, System.Convert.ToString( targetAge ) );
										currentVals.Add( "Over" + stageTableKey, System.Convert.ToString( over ) );
									}
								
									currentVals.Add( "Elapsed_Days" + stageTableKey, System.Convert.ToString( iDur ) );

								}
							}
						}

					} while( thtStage.GetNext() );

				}

				// The stage object is released whether or not the select returned rows.
				MxAccess.ReleaseComObject( thtStage );

			}

			return htStageTable;
		}

		public Dictionary<string /*abEntryKey*/, List<string /*accountManagerKey*/>> GetAbEntryAccountManagerTable( AbEntryList abList )
		{
            BridaTix.IAccount odaValrariaOwner = null;
            BridaTix.IRowLevelRights odaRlr = null;

            Dictionary<string /*abEntryKey*/, List<string /*accountManagerKey*/>> htAccountManager
                = new Dictionary<string, List<string>>();

            // odaRlr stays null unless the created object implements IRowLevelRights.
            if (m_pMaHost.CreateObject("MAData.RowLevelRights", m_sLoginString) is BridaTix.IRowLevelRights tempVar) odaRlr = tempVar;

			odaValrariaOwner = m_pMaHost.CreateObject( "MAData.Account", m_sLoginString ) as BridaTix.IAccount;

			HashSet<string /*clientKey*/> newSet = new HashSet<string>();
			
			// Identify what clients we need to find AMs for
			foreach( AbEntry aeEntry in abList )
			{
				// Contacts are always resolved through their client. A company-level entry is
				// resolved that way only when its account manager maps to BUILTIN_DEFAULT. Each
				// needed client key, with contact number 0, is collected once.
				bool bProcessThis = false;

				if( aeEntry.ContactNumber.m_iValue != 0 )
				{
					bProcessThis = true;
				}
				else
				{
					string sUserMar = User.FixUserIdForGetMAR( aeEntry.AccountManager.m_sValue );
					if( !string.IsNullOrEmpty( sUserMar ) && ( string.Compare( sUserMar, User.BUILTIN_DEFAULT ) == 0 ) )
					{
						bProcessThis = true;
					}
				}

				if( bProcessThis )
				{
					string clientKey = AbEntry.ToAbEntryKey( aeEntry.ClientId.m_sValue, 0 );
					if( !newSet.Contains( clientKey ) )
					{
						newSet.Add( clientKey );
					}
				}
			}

            Dictionary<string /*clientKey*/, string /*dmi:seq*/> dmiSeqLookupByClientTable = new Dictionary<string, string>();
            Dictionary<string /*dmi:seq*/, List<string /*Account & Row Owners*/>> dmiSeqOwnersList = new Dictionary<string, List<string>>();

			if( newSet.Count > 0 )
			{
				string[] additionalKeys = new string[ newSet.Count ];
				int index = 0;
				foreach( string item in newSet )
				{
					additionalKeys[ index++ ] = item;
				}
				AbEntrySearchString search = new AbEntrySearchString( m_pMaHost, m_sLoginString, MxSearchString.MakeLIST( additionalKeys ) );

				odaValrariaOwner.Clear();

				// The search filters are applied to the account object by ref before
				// SelectWithList runs with the search's m_incList.
				search.SetFilters( ref odaValrariaOwner );

				if( odaValrariaOwner.SelectWithList( search.m_incList ) )
				{
					do
					{
						string clientKey = odaValrariaOwner.Client_Id;
                        // Only the first row per client is used. The client maps to a key of
                        // Data_Machine_Id, a colon and Sequence_Number, so machine "X" and
                        // sequence 12 give "X:12".
                        if (!dmiSeqLookupByClientTable.ContainsKey(clientKey))
                        {
                            string dmiSeqKey = string.Concat(odaValrariaOwner.Data_Machine_Id, ":", System.Convert.ToString(odaValrariaOwner.Sequence_Number));
                            dmiSeqLookupByClientTable.Add(clientKey, dmiSeqKey);


                            string accountOwnerKey = odaValrariaOwner.Assigned_To;
                            // The assigned owner starts the owner list unless it is empty or
                            // BUILTIN_DEFAULT.
                            if (!string.IsNullOrEmpty(accountOwnerKey) && (string.Compare(accountOwnerKey, User.BUILTIN_DEFAULT) != 0))
                            {
                                List<string /*Account & Row Owners*/> ownerList;

                                if (!dmiSeqOwnersList.ContainsKey(dmiSeqKey))
                                {
                                    ownerList = new List<string>();
                                    dmiSeqOwnersList.Add(dmiSeqKey, ownerList);
                                }
                                else
                                {
                                    ownerList = dmiSeqOwnersList[dmiSeqKey];
                                }

                                ownerList.Add(accountOwnerKey);

                            }
                        }

					} while( odaValrariaOwner.GetNext() );

					odaValrariaOwner.EndSelect();
				}

				// Now find the additional Mlk_Owners

				odaRlr.Clear();

				// The row-level rights select is conditioned on the account object just used for
				// the client select, with the master table id set first.
				odaRlr.Master_Table_Id = 1001;

                if (odaRlr.SelectWithAccountCondition(odaValrariaOwner as object))
                {
                    do
                    {
                        // Row owners are appended to the same lists as account owners, keyed the
                        // same way. Duplicates are not removed.
                        string dmiSeqKey = String.Concat(odaRlr.Master_Data_Machine_Id, ":",
                            System.Convert.ToString(odaRlr.Master_Sequence_Number));

                        List<string> ownerList;

                        if (!dmiSeqOwnersList.ContainsKey(dmiSeqKey))
                        {
                            ownerList = new List<string>();
                            dmiSeqOwnersList.Add(dmiSeqKey, ownerList);
                        }
                        else
                        {
                            ownerList = dmiSeqOwnersList[dmiSeqKey];
                        }

                        ownerList.Add(odaRlr.Owner_Id);
                    } while (odaRlr.GetNext());

                    odaRlr.EndSelect();
				}
			}

			// The second pass repeats the first pass's selection test. It also keeps the account
			// manager id for company entries that are not resolved through the client.
			foreach( AbEntry aeEntry in abList )
			{
				bool bProcessThis = false;
				string amKey = null;

				List<string /*Account & Row Owners*/> AmOverrideOwners = null;

				if( aeEntry.ContactNumber.m_iValue != 0 )
				{
					bProcessThis = true;
				}
				else
				{
					string sUserMar = User.FixUserIdForGetMAR( aeEntry.AccountManager.m_sValue );
					amKey = sUserMar;
					if( !string.IsNullOrEmpty( sUserMar ) && ( string.Compare( sUserMar, User.BUILTIN_DEFAULT ) == 0 ) )
					{
						bProcessThis = true;
					}
				}

                if (bProcessThis)
                {
                    // The lookup uses the entry's raw ClientId against the Client_Id values
                    // returned by the select. An entry with no match, or with an empty owner list,
                    // gets no result.
                    if (dmiSeqLookupByClientTable.ContainsKey(aeEntry.ClientId.m_sValue))
                    {
                        string dmiSeqKey = dmiSeqLookupByClientTable[aeEntry.ClientId.m_sValue];
                        if (dmiSeqOwnersList.ContainsKey(dmiSeqKey))
                        {
                            AmOverrideOwners = dmiSeqOwnersList[dmiSeqKey];
                            if (AmOverrideOwners.Count > 0)
                            {
                                List<string /*Account & Row Owners*/> ownerList = new List<string>();
                                foreach (string ownerId in AmOverrideOwners)
                                {
                                    ownerList.Add(User.FixUserIdFromGetMAR(ownerId));
                                }

                                // Owner ids are converted back with FixUserIdFromGetMAR. Add
                                // throws if two entries in abList share a key.
                                htAccountManager.Add(aeEntry.Key, ownerList);
                            }
                        }
                    }
                }
				else
				{
                    // A company entry with its own non-default account manager gets a one-item
                    // list holding that manager's converted id.
                    List<string /*Account & Row Owners*/> amList = new List<string>(1);
					amList.Add( User.FixUserIdFromGetMAR( amKey ) );

					htAccountManager.Add( aeEntry.Key /* Entry as Contact key */, amList );
				}
			}

			// Both host objects are released after the result table is complete.
			MxAccess.ReleaseComObject( odaRlr );
			MxAccess.ReleaseComObject( odaValrariaOwner );

			return htAccountManager;
		}

		public Dictionary<string /*abEntryKey*/, string /* MaxOptions udf.udfDescription */> GetAbEntryCientNameTable( AbEntryList abList, ArrayList pUdfTypeIdList ) 
		{
			Dictionary<string /*abEntryKey*/, string /* MaxOptions udf.udfDescription */> htClientName
                = new Dictionary<string, string>();

			HashSet<string /*clientId*/> newSet  = new HashSet<string>();

			AbEntryList abParentList = new AbEntryList();
			AbEntryAccess odaAbEntry = new AbEntryAccess( m_pMaHost, m_sLoginString );

			odaAbEntry.m_bCanUseAliasOperator = false;

			StringBuilder search = new StringBuilder();

			int keyCount = 0;

			foreach( AbEntry aeEntry in abList )
			{

				string clientKey = "";

				// Only contacts contribute. Each distinct parent client key, with contact number
				// 0, is quoted and joined with " OR ", so two contacts of one client add a single
				// term.
				if( aeEntry.ContactNumber.m_iValue != 0 )
				{
					clientKey = AbEntry.ToAbEntryKey( aeEntry.ClientId.m_sValue, 0 );
					if( !newSet.Contains( clientKey ) )
					{
						if( keyCount > 0 )
						{
							search.Append( " OR " );
						}

						newSet.Add( clientKey );

						string q = "'";
						search.Append( string.Concat( q,  clientKey, q ) );
						keyCount++;
					}

				}
			}

			// The OR list is wrapped in *ALL ( ... ) *UNI, and the read runs only when at least
			// one key was added. Otherwise the result stays empty.
			string sAbEntryList = "*ALL ( " + search.ToString() + " ) *UNI";

			if( keyCount > 0 )
			{
				abParentList = odaAbEntry.ReadList( sAbEntryList, 0  );
			}

			foreach( AbEntry aeEntry in abParentList )
			{
				int contactNum = aeEntry.ContactNumber.m_iValue;
				string clientKey = aeEntry.ClientId.m_sValue;

				// The result is keyed by the parent entry's own key, not by the contacts that
				// requested it. The first name seen for a key wins.
				string abEntryKey = AbEntry.ToAbEntryKey( clientKey, contactNum ) ;

				string fullName = aeEntry.FullName.m_sValue;

				if( !htClientName.ContainsKey( abEntryKey ) )
				{
					htClientName.Add( abEntryKey, fullName );
				}

			}

			return htClientName;
		}

		public Dictionary<string /* AbEntryKey */, string /* formatted email properties */> GetAbEntryEmailTypeTable( AbEntryList abList )
		{
			BridaTix.IEmailProfileTbl odaEmailProfile = null;
			BridaTix.IDetailDefs descMan = null;

			Dictionary<string /* normalized email */, List<int>> htEntryTypeList = null;

			Dictionary<string /* AbEntryKey */, string /* formatted email properties */> htFormattedTypeList
                = new Dictionary<string, string>();

			System.DateTime dt = System.DateTime.Now;

			if( m_pMaHost.CreateObject( "MAData.EmailProfileTbl", m_sLoginString ) is IEmailProfileTbl tempVar ) odaEmailProfile = tempVar;

			odaEmailProfile.Clear();

			// Deleted_On is filtered using the current local date in short-date ("d") format.
			odaEmailProfile.SetNullOrMinValue( "EMail.Deleted_On", dt.ToString( "d" ) );

			// Every non-empty E_Mail value is lowercased and assigned to Email_Address inside this
			// subfilter. bPopulated records whether any address was set.
			odaEmailProfile.SubFilterStart( false, false );

			bool bPopulated = false;

			foreach( AbEntry abEntry in abList )
			{
				if( abEntry.FieldList[ "E_Mail" ] != null )
				{
					string sEmail = abEntry.FieldList[ "E_Mail" ].ToString();
					if( !string.IsNullOrEmpty( sEmail ) )
					{
						bPopulated = true;
						odaEmailProfile.Email_Address = sEmail.ToLowerInvariant();
					}
				}
			}

			odaEmailProfile.SubFilterEnd();

			htEntryTypeList = new Dictionary<string, List<int>>();

			// The select runs only if at least one address was added. Type codes are grouped by
			// lowercased address, and repeated codes are kept.
			if( bPopulated && odaEmailProfile.Select( 0 ) )
			{
				do
				{
					string normEmail = odaEmailProfile.Email_Address.ToLowerInvariant();
					int code = odaEmailProfile.Email_Type;

					if( htEntryTypeList.ContainsKey( normEmail ) )
					{
						htEntryTypeList[ normEmail ].Add( code );
					}
					else
					{
						List<int> codeList = new List<int>();
						codeList.Add( code );
						htEntryTypeList.Add( normEmail, codeList );
					}

				} while( odaEmailProfile.GetNext() );

				odaEmailProfile.EndSelect();
			}

			MxAccess.ReleaseComObject( odaEmailProfile );

			// Build the typeCode to text lookup

			Dictionary<int /* typeCode */, string /* typeText */> htTypeText = new Dictionary<int, string>();

			// The text lookup maps description codes to their text using the Type_Id, Table_Id and
			// Hotlist filter set below. Add throws if a Code_Id repeats.
			descMan = m_pMaHost.CreateObject( "MAData.DetailDefs", m_sLoginString ) as BridaTix.IDetailDefs;

			descMan.Clear();
			descMan.Type_Id = 60057;
			descMan.Table_Id = 2;
			descMan.Hotlist = 1;

			if( descMan.Select( 0 ) )
			{
				do
				{
					int code = descMan.Code_Id;
					string text = descMan.Description;

					htTypeText.Add( code, text );
				} while( descMan.GetNext() );

				descMan.EndSelect();

			}

			MxAccess.ReleaseComObject( descMan );

			// Build the String for each contact

			foreach( AbEntry abEntry in abList )
			{
				if( abEntry.FieldList[ "E_Mail" ] != null )
				{
					string sEmail = abEntry.FieldList[ "E_Mail" ].ToString();
					if( !string.IsNullOrEmpty( sEmail ) )
					{

						string normEmail = sEmail.ToLowerInvariant();

						// An entry whose address has no profile rows gets no result. Codes with no
						// text are dropped before sorting.
						if( htEntryTypeList.ContainsKey( normEmail ) )
						{
							List<int /*Type*/> index = htEntryTypeList[ normEmail ];

							string sKey = AbEntry.ToAbEntryKey( abEntry.Key );

							StringBuilder sb = new StringBuilder();
							List<string> toSort = new List<string>();

							foreach( int index1 in index )
							{
								if( htTypeText.ContainsKey( index1 ) )
								{
									toSort.Add( htTypeText[ index1 ] );
								}

							}

							// Descriptions are sorted with the default string comparison before
							// joining, so texts "Work" and "Home" produce "Home" followed by
							// "Work".
							toSort.Sort();

							foreach( string format in toSort )
							{
								if( sb.Length > 0 ) 
								{
									// Descriptions are separated by the list separator. An entry
									// whose codes all lack text still gets an empty string.
									sb.Append( ListSeparator.SemiColon );
								}

								sb.Append( format );

							}

							// If two entries share a key, the first entry's string is kept.
							if( !htFormattedTypeList.ContainsKey( sKey ) )
							{
								htFormattedTypeList.Add( sKey, sb.ToString() );
							}
						}
					}
				  }

			}

			return htFormattedTypeList;
		}

		public Dictionary<string /* AbEntryKey*/, string /* Full Contact Name*/> GetAbEntryReportsToTable( AbEntryList abList )
		{
			BridaTix.IAccount odaGridAccount = null;

			Dictionary<string /* AbEntryKey*/, string /* Full Contact Name*/> fullGridTable
                 = new Dictionary<string, string>();

			if( m_pMaHost.CreateObject( "MAData.Account", m_sLoginString ) is IAccount tempVar ) odaGridAccount = tempVar;

			odaGridAccount.Clear();

			odaGridAccount.SubFilterStart( false, false );

			bool bHasReportTo = false;

			foreach( AbEntry aeEntry in abList )
			{
				// Only Contact entries with a non-empty ReportsTo contribute. Each adds a nested
				// subfilter holding the client id and the contact number parsed from its key.
				// Convert.ToInt32 throws if Value2 is not numeric.
				Contact cEntry = aeEntry as Contact;
				if( cEntry != null )
				{
					string reportTo = cEntry.ReportsTo.m_sValue;
					if( !string.IsNullOrEmpty( reportTo ) )
					{


						bHasReportTo = true;

						MxKey reportToKey = new MxKey( reportTo );

						odaGridAccount.SubFilterStart( true, false );

						odaGridAccount.Client_Id = reportToKey.Value1;
						odaGridAccount.Contact_Number = System.Convert.ToInt32( reportToKey.Value2 );

						odaGridAccount.SubFilterEnd();
					}
				}
			}

			odaGridAccount.SubFilterEnd();

			// The result is keyed by the reports-to entry's own key, built from the selected row.
			// Its value is the name composed from first name, initial and last name.
			if( bHasReportTo && odaGridAccount.Select( 0 ) )
			{
				do
				{

					string sKey = AbEntry.ToAbEntryKey( odaGridAccount.Client_Id, odaGridAccount.Contact_Number );
					string sFullname = AbEntry.ConstructFullName( odaGridAccount.First_Name, odaGridAccount.Initial, odaGridAccount.Name, false );
					if( !fullGridTable.ContainsKey( sKey ) )
					{
						fullGridTable.Add( sKey, sFullname );
					}
                } while( odaGridAccount.GetNext() );
			}

			MxAccess.ReleaseComObject( odaGridAccount );

			return fullGridTable;
		}

		public Dictionary<string /* Key */, string /* Entry Name*/> GetOppEntryLostToTable( OpportunityList oppEntryList )
		{
            HashSet<string /* XEntryKey clientId:Number */ > lostToKeySet = new HashSet<string>();
			List<string /* XEntryKey clientId:Number */> lostToKeyList = new List<string>();

			Dictionary<string /* XEntryKey clientId:Number */, string /*FullName*/> lostToNameTable = new Dictionary<string, string>();

			foreach( Opportunity oppEntry in oppEntryList )
			{
				if( !string.IsNullOrEmpty( oppEntry.LostTo.m_sValue ) )
				{
					// LostTo values are normalized with ToAbEntryKey. The set removes duplicates,
					// and the list keeps first-seen order for the search.
					string sKey = AbEntry.ToAbEntryKey( oppEntry.LostTo.m_sValue );
					if( !lostToKeySet.Contains( sKey ) )
					{
						lostToKeyList.Add( sKey );

						lostToKeySet.Add( sKey );
					}
				}
			}

			if( lostToKeyList.Count > 0 )
			{
                // One ReadListFull call fetches all lost-to entries through a list search, passing
                // an empty ArrayList, false and 0.
                IEnumerator entryEnumerator = new AbEntryAccess( m_pMaHost, m_sLoginString )
					.ReadListFull( MxSearchString.MakeLIST( lostToKeyList.ToArray() ), new ArrayList(), false, 0 ).GetEnumerator();

                while( entryEnumerator.MoveNext() )
                {
                    AbEntry odaEntry = ( AbEntry ) entryEnumerator.Current;
                    // Returned entries are keyed by their normalized key, with FullName as the
                    // value. Keys that return no entry stay absent from the table.
                    string sKey = AbEntry.ToAbEntryKey( odaEntry.Key );

                    if( !lostToNameTable.ContainsKey( sKey ) )
                    {
                        string fullName = odaEntry.FullName.m_sValue;

                        lostToNameTable.Add( sKey, fullName );
                    }
                }
			}

			return lostToNameTable;
		}

	}
}
