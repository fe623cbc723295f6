/*
 * Reads, counts, inserts, updates, reassigns and deletes task rows through a hot-list table
 * object, turning rows into Task objects and Task objects back into rows. It writes a Note for
 * each scheduled, assigned, completed, reopened, changed or deleted task, and it builds DataTables
 * of task fields for metric views. Most operations reuse the one m_hotList created in the
 * constructor: they call Clear, set filter fields, call Select, walk rows with GetNext and close
 * with EndSelect, so two calls on one instance must not interleave. When a search carries both
 * ends of a date range, CreateUdfDateActivities inserts reminder activities for user-defined date
 * fields in that range before the Select runs. Update and Reassign store the previous owner id in
 * m_storedOwnerId, and LogTaskToNote reads it to name who handed the task on, so that field must
 * be set before each logging call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Resources;
using System.Text;
using System.Data;

namespace Valraria.Data
{
    /// <summary>
    ///  Overview:
    ///  This class manages the access between the Task Object in Table(s) and the TaskList Object
    ///  
    ///  <u><i>read list without a range</i></u>
    ///  <code> TaskList = TaskAccess.ReadList(SearchString); </code>
    ///  
    ///  <u><i>read list restricted to plans</i></u>
    ///  <code> TaskList =
    ///  TaskAccess.ReadList( SearchString, PlanKeys, maxNumberOfRecords);
    ///  </code>
    /// </summary>
	public partial class TaskAccess : MxAbAccess
	{
        #region internal members
        /// <summary>
        /// Hours added to a task's date when LogTaskToNote formats it. The offset is applied only
        /// while m_loggingTimeZoneDisplay is non-null, so an offset set on its own has no effect.
        /// </summary>
        internal double m_loggingTimeZoneOffset ;
        /// <summary>
        /// In the code shown this acts only as a switch: while it is null, LogTaskToNote ignores
        /// m_loggingTimeZoneOffset.
        /// </summary>
        internal string m_loggingTimeZoneDisplay ; 
        /// <summary>
        /// Holds the cc addresses and note body built by the latest LogTaskToNote call. It is set
        /// before the logging checks, so it is filled even when no Note is inserted.
        /// </summary>
        internal string m_mostRecentLoggedNote ;
        /// <summary>
        /// Shared table object for most reads and writes. Each method clears it before setting
        /// filters, so a filter left by one call cannot narrow the next one.
        /// </summary>
        private BridaTix.IHotList m_hotList ;
        /// <summary>
        /// Created on first use by CreateUdfDateActivities and kept for later calls. It stays null
        /// until then, which is why ReleaseComObjects checks it.
        /// </summary>
        private BridaTix.IUDFDefsTbl m_udfDefinitions ;
        /// <summary>
        /// Created lazily in CreateUdfDateActivities the same way as m_udfDefinitions, and checked
        /// for null before release for the same reason.
        /// </summary>
        private BridaTix.IUDFValuesTbl m_udfValues ; 
        /// <summary>
        /// Logged-in user id, read once in the constructor. It becomes the owner filter for
        /// generated activities and is checked against the owner and read-only ids of private
        /// date-field definitions.
        /// </summary>
        private string m_userId ;
        /// <summary>
        /// Copied into bEnableNotForCompletionTasks of every TaskSearchString built here. It stays
        /// false until SetCarryForwardFlag or CarryForward changes it, and a change takes effect
        /// with the next search.
        /// </summary>
        private bool m_carryForward ;
        /// <summary>
        /// Previous owner id handed from Update and Reassign to LogTaskToNote. Insert and
        /// LogDeletedTask set it to null before logging, so those notes name no earlier owner.
        /// </summary>
        private string m_storedOwnerId ;

        /// <summary>
        /// one value of a user-defined date field, per address book entry
        /// </summary>
        private class UdfDateValue
        {
            internal string ClientId;
            internal int ContactNumber;
            /// <summary>
            /// Holds the first ten characters of the stored date string. Scheduled dates are
            /// compared with it as text, so both sides must use the same date format.
            /// </summary>
            internal string Date;
        }

        /// <summary>
        /// a user-defined date field that produces reminder activities
        /// </summary>
        private class UdfDateDefinition
        {
            /// <summary>
            /// Written as Type_Id on each generated activity, and used as the first key when
            /// looking up activities that already exist.
            /// </summary>
            internal int TypeId;
            /// <summary>
            /// Taken from bit 1 of the definition's Style_Id. An annual value recurs in each year
            /// of the range; any other value is scheduled once, on its own date.
            /// </summary>
            internal bool IsAnnual;
            /// <summary>
            /// Becomes the Text of each activity generated for this field.
            /// </summary>
            internal string Description;
        }

        /// <summary>
        /// Sets up the base fields, creates the shared hot-list object and reads the user id. The
        /// flag records whether all of this finished, so the finally block can undo a half-built
        /// instance.
        /// </summary>
        public TaskAccess( BridaTix.IMaHost pMaHost, string sLoginString )
        {
            bool initialized = false;
            try
            {
                InitAbFields( ref pMaHost, sLoginString );
                m_hotList = pMaHost.CreateObject( ar.coe(85493), sLoginString ) as BridaTix.IHotList;
                m_userId = GetLoggedInUserId();
                m_carryForward = false;
                m_loggingTimeZoneDisplay = null;
                m_loggingTimeZoneOffset = 0d;
                m_mostRecentLoggedNote = "";
                m_udfDefinitions = null;
                m_udfValues = null;
                initialized = true;
            }
            finally
            {
                if( !initialized )
                {
                    // Calls base.Dispose rather than this class's Dispose. That skips
                    // ReleaseComObjects, which would touch m_hotList even if its creation had
                    // failed.
                    base.Dispose( true );
                }
            }
        }

        /// <summary>
        /// always Release com object inside dispose routine
        /// </summary>
        /// <param name="disposing"></param>
        [HandleProcessCorruptedStateExceptions()]
        protected override void Dispose( [MarshalAs( UnmanagedType.U1 )] bool disposing )
        {
            // Only an explicit dispose releases the table objects; the finalizer path goes
            // straight to the base class.
            if( true == disposing )
            {
                try
                {
                    ReleaseComObjects();
                }
                finally
                {
			        // Sits in finally, so the base class is disposed even when releasing a table
			        // object throws.
			        base.Dispose( true ) ;
                }
            }
            else 
            {
                base.Dispose( false );
            }
        } //Dispose()

        private void ReleaseComObjects()
        {
            // m_hotList is created in the constructor, so it is released without a null check.
            // Clear drops any filters left on it first.
            m_hotList.Clear();
            MxAccess.ReleaseComObject( m_hotList );

            // Both user-defined field objects exist only after CreateUdfDateActivities has run, so
            // each is released only when non-null.
            if( null != m_udfDefinitions )
            {
                m_udfDefinitions.Clear();
                MxAccess.ReleaseComObject( m_udfDefinitions );
            }
            if( null != m_udfValues )
            {
                m_udfValues.Clear();
                MxAccess.ReleaseComObject( m_udfValues );
            }
        }

        /// <summary>
        /// read individual Task rows into a Task List, optionally restricted to a set of plans.
        /// Search with wildcard is not supported
        /// </summary>
        internal TaskList ReadTaskList( string p_SearchString
            , System.Collections.ArrayList p_InKeys
            , System.Collections.ArrayList PlanKeys
            , [MarshalAs( UnmanagedType.I4 )] int MaxRecord
            , [MarshalAs( UnmanagedType.U1 )] bool o_forModify 
            )
        {
			// Private table object, used only when o_forModify is false; the true path works on
			// m_hotList instead. Each step below has one branch per object, and the two branches
			// mirror each other.
			BridaTix.IHotlistTbl r_td = null;
			TaskList tasks = new TaskList();
			// Created up front but queried only when a row belongs to someone other than the
			// logged-in user.
			OptionAccess optionAccess = new OptionAccess( m_pMaHost, m_sLoginString );
			// Filled at most once per call, on the first row owned by someone else, and reused for
			// the rest of the rows.
			OptionList visibleOwners = null;

			try 
			{
				r_td = m_pMaHost.CreateObject( ar.coe(66867), m_sLoginString) as BridaTix.IHotlistTbl;

				// Resets whichever table object this call uses, so filters from an earlier call do
				// not carry into this select.
				if( true == o_forModify )
				{
					m_hotList.Clear();
				}
				else
				{
					r_td.Clear();
				}

				//
				// perform Search String Identification
				//   only if there are search conditions
				//
				if( null != p_SearchString && 0 < p_SearchString.Length ) 
				{
					// TaskSearchString turns the search text into filters on the chosen table
					// object and reports each processed parameter to the helper's callback.
					// DateTimeFrom and DateTimeTo are read only after SetFilters returns, so
					// SetFilters must run first.
					TaskSearchString myOwner = new TaskSearchString( m_pMaHost, m_sLoginString, p_SearchString);
					var myCallback = new TaskSearchStringHelper();
					myOwner.OnParamProcessed = new MxSearchString_ProcessHandler( myCallback.OnSearchStringParamProcessed);
					myOwner.bEnableNotForCompletionTasks = m_carryForward;
					if( true == o_forModify )
					{
						myOwner.SetFilters( ref m_hotList);
					}
					else
					{
						myOwner.SetFilters( ref r_td);
					}

					//
					// if there's a date range, create the activities of the user-defined date fields in it
					//
					if (!string.IsNullOrEmpty(myCallback.DateTimeFrom) && !string.IsNullOrEmpty(myCallback.DateTimeTo))
                    {
                        // Runs only when both ends of the range are non-empty; a one-sided range
                        // inserts nothing. It runs before the Select below, so the activities it
                        // inserts can appear in this read.
                        CreateUdfDateActivities(myCallback.DateTimeFrom, myCallback.DateTimeTo);
                    }
				}
				//
				// scope on plan
				//
				string svPlanId = "";
				// svPlanId and singlePlanNum are overwritten for each plan key in the loop. After
				// the loop they hold the last plan's values.
				int singlePlanNum = 0;
				// An empty or null PlanKeys adds no plan filter. The ReadList overloads without a
				// plan pass an empty list.
				if( null != PlanKeys && 0 < PlanKeys.Count )
				{
					if( true == o_forModify )
					{
						// An outer group opened with false holds one group opened with true per
						// plan key. Each inner group pairs a plan id with its plan number, and the
						// groups are closed in reverse order of opening.
						m_hotList.SubFilterStart( false, false );
					}
					else
					{
						r_td.SubFilterStart( false, false );
					}
					foreach( string tmpPlanKey in PlanKeys)
					{
						// An empty key is rejected before it reaches MxKey. The exception text
						// comes from the resource string rather than the key.
						if( 0 >= tmpPlanKey.Length )
						{
							throw new MxKeyTypeException( ar.coe(66878) );
						}
						MxKey tmpKey = new MxKey( tmpPlanKey );
						// Only keys for the plan object name are accepted. A key for any other
						// object throws MxKeyTypeException carrying the key text.
						if( !tmpKey.IsForObject( ar.coe(2410)))
						{
							throw new MxKeyTypeException( tmpPlanKey );
						}
						svPlanId = tmpKey.Value1;
						// Value2 must be numeric. int.Parse throws FormatException otherwise, and
						// the catch blocks below let that exception through unchanged.
						singlePlanNum = int.Parse( tmpKey.Value2);

						if( true == o_forModify )
						{
							m_hotList.SubFilterStart( true, false );
							m_hotList.Plan_Id = svPlanId;
							m_hotList.Plan_Number = singlePlanNum;
							m_hotList.SubFilterEnd();
						}
						else
						{
							r_td.SubFilterStart( true, false );
							r_td.Plan_Id = svPlanId;
							r_td.Plan_Number = singlePlanNum;
							r_td.SubFilterEnd();
						}
					}
					if( true == o_forModify )
					{
						m_hotList.SubFilterEnd();
					}
					else
					{
						r_td.SubFilterEnd();
					}
				}//if( null != PlanKeys && 0 < PlanKeys.Count )

				//
				// set sorting order if necessary
				//
				if( MaxRecord > 0 )
				{
					// A sort order is set only when the read is capped. A limit then takes the
					// first MaxRecord rows in that order, while an unlimited read keeps the
					// table's own order.
					if( true == o_forModify )
					{
						m_hotList.SetSortOrder( ar.coe(66767));
					}
					else
					{
						r_td.SetSortOrder( ar.coe(66767));
					}
				}   	

				//
				// execute database assertion
				//
				bool evs;
				// Select returns false both when nothing matches and when the read fails. The else
				// branch below tells the two apart by the last event code.
				if( true == o_forModify )
				{
					evs = m_hotList.Select( MaxRecord );
				}
				else
				{
					evs = r_td.Select( MaxRecord );
				}

				if( true == evs )
				{
                    //current user
                    string thisUser = User.GetUserKeyFromId(GetLoggedInUserId());
                    // Select leaves the first row current, so the loop handles a row before it
                    // calls GetNext. The loop ends at the first GetNext that returns false.
                    do
                    {
                        if (true == o_forModify)
                        {
                            // Rows of entry type 4 are not turned into tasks, but they still move
                            // the cursor on.
                            if (4 != m_hotList.Entry_Type)
                            {
                                Task task = new Task();
                                // Field labels are loaded per task only when
                                // m_bPopulateFieldLabels is set, which costs a lookup for every
                                // row.
                                if (m_bPopulateFieldLabels)
                                {
                                    task.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);
                                }
                                //
                                // copy column to property items...
                                //
                                if (task.FromHotlist(m_hotList))
                                {
                                    // A task starts read-only. It becomes modifiable when its
                                    // upper-cased owner id converts to the current user's key, or
                                    // when that owner key equals m_sFieldVal of an entry in the
                                    // list of users whose hot list the current user may see or
                                    // change. The loop stops at the first match.
                                    task.IsModifiable = false;
                                    string owner = User.GetUserKeyFromId(m_hotList.Owner_Id.ToUpper());
                                    //user is itself
                                    if (0 == string.Compare(owner, thisUser))
                                    {
                                        task.IsModifiable = true;
                                    }
                                    else
                                    {
                                        if (null == visibleOwners)
                                        {
                                            visibleOwners = optionAccess.GetUsersLoggedInUserCanSeeOrModifyHotlistOf(true);
                                        }
                                        foreach (Option tmpgroup in visibleOwners)
                                        {
                                            //equals
                                            if (0 == owner.CompareTo(tmpgroup.m_sFieldVal))
                                            {
                                                task.IsModifiable = true;
                                                break;
                                            }
                                        }
                                    }
                                    // Only tasks whose FromHotlist returned true are added; any
                                    // other row is dropped without an error.
                                    tasks.Add(task);
                                }
                            }
                            if (false == m_hotList.GetNext())
                            {
                                break;
                            }
                        }
                        else
						{
							// Same steps as the branch above, applied to the private r_td instead
							// of m_hotList.
							if( 4 != r_td.Entry_Type)
							{
								Task task = new Task();
								if (m_bPopulateFieldLabels)
								{
									task.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);
								}
								//
								// copy column to property items...
								//
								if( task.FromHotlist( r_td) )
								{
									task.IsModifiable = false;
									string owner = User.GetUserKeyFromId(r_td.Owner_Id.ToUpper());
									//user is itself
									if (0 == string.Compare(owner, thisUser))
									{
                                        task.IsModifiable = true;
									}
									else
									{
										if (null == visibleOwners)
										{
											visibleOwners = optionAccess.GetUsersLoggedInUserCanSeeOrModifyHotlistOf(true);
										}
										foreach (Option tmpgroup in visibleOwners)
										{
											//equals
											if (0 == owner.CompareTo(tmpgroup.m_sFieldVal))
											{
												task.IsModifiable = true;
												break;
											}
										}
									}
									tasks.Add(task);
								}
							}
							if( false == r_td.GetNext())
							{
								break;
							}
						}
					} while( true );
	        
					if( true == o_forModify )
					{
						// EndSelect closes the cursor of whichever object was read, before r_td is
						// released below.
						m_hotList.EndSelect();
					}
					else
					{
						r_td.EndSelect();
					}
				}//if select * ...
				else
				{
					if (true == o_forModify)
					{						
						// A failed Select whose last event code is 2007 counts as an empty result,
						// so an empty list is returned. Any other code throws
						// MxMaAccessReadException with the event description.
						if (2007 != m_hotList.GetLastEventCode())
						{
							throw new MxMaAccessReadException(m_hotList.GetLastEventDesc());
						}
					}
					else if (2007 != r_td.GetLastEventCode())
					{
						throw new MxMaAccessReadException(r_td.GetLastEventDesc());
					}
				}
				// The private object is released once its rows have been read or its failure has
				// been checked.
				MxAccess.ReleaseComObject (r_td);
			}
			catch( COMException comEx )
			{
				// COM failures are wrapped with the full exception text. MxException types pass
				// through unchanged, and other exception types propagate as thrown.
				throw new MxMaAccessComException( comEx.ToString() );
			}
			catch( MxException )
			{
				throw;
			}
            return tasks;
        }//ReadTaskList()

        internal TaskList ReadTaskListForModify( string p_SearchString
            , System.Collections.ArrayList p_InKeys
            , System.Collections.ArrayList PlanKeys
            , [MarshalAs( UnmanagedType.I4 )] int MaxRecord
            )
        {
            // Always passes true, so every public ReadList reads through the shared m_hotList and
            // sets IsModifiable on each task.
            return ReadTaskList( p_SearchString, p_InKeys, PlanKeys, MaxRecord, true );
        }//ReadTaskListForModify()

        /// <summary>
        /// read a list of Task restricted to the given plans
        /// </summary>
        public TaskList ReadList( string sSearchString
            , System.Collections.ArrayList PlanKeys
            , [MarshalAs( UnmanagedType.I4 )] int iMaxRecords)
        {
            // The list for p_InKeys is always empty; only the search string and the plan keys
            // restrict the read.
            System.Collections.ArrayList emptyActKey = new System.Collections.ArrayList();

            return ReadTaskListForModify( sSearchString, emptyActKey, PlanKeys, iMaxRecords);
        }
        public TaskList ReadList( String SearchString
            , String PlanKey
			, [MarshalAs( UnmanagedType.I4 )] int iMaxRecords)
        {
			System.Collections.ArrayList emptyKeys;

            emptyKeys = new System.Collections.ArrayList();
			System.Collections.ArrayList PlanKeys = new System.Collections.ArrayList();
			// An empty PlanKey leaves PlanKeys empty, so no plan filter is applied. A null PlanKey
			// throws at Length.
			Int32 length = PlanKey.Length;
			if(length > 0)
			{
				PlanKeys.Add( PlanKey );
			}

            return ReadTaskListForModify( SearchString, emptyKeys, PlanKeys, iMaxRecords);
        }

		/// <summary>
		/// Both key lists are empty, so only the search string and the iMaxRecords cap shape the
		/// read.
		/// </summary>
		public TaskList ReadList( string sSearchString, [MarshalAs( UnmanagedType.I4 )] int iMaxRecords)
		{
			System.Collections.ArrayList PlanKeys;

			System.Collections.ArrayList emptyKeys = new System.Collections.ArrayList();
			PlanKeys = new System.Collections.ArrayList();

			return ReadTaskListForModify( sSearchString, emptyKeys, PlanKeys, iMaxRecords);
		}

		public TaskList ReadList( string sSearchString)
        {
            // Passes 0 as the record count to Select; the overloads that take no count use this
            // value.
            return ReadList( sSearchString, 0 );
        }
        public TaskList ReadList( )
        {
            // An empty search string skips TaskSearchString entirely, so Select runs on a cleared
            // table object with no filter added.
            return ReadList( "", 0 );
        }

	    public ArrayList ReadKeyList(string sSearchString)
	    {
	        return ReadKeyList(sSearchString, 0);
	    }
	    public ArrayList ReadKeyList(string sSearchString,
	        [MarshalAs(UnmanagedType.I4)] int iMaxRecords)
	    {
            // Each key string comes from one reused MxKey whose Value is overwritten per row.
            // ToString is called for every row, so each list item is a separate string.
            var retKeys = new ArrayList();
            try
	        {
                m_hotList.Clear();

                //
                // perform Search String Identification
                //   only	 if there are search conditions
                //
                if(sSearchString != null && 0 < sSearchString.Length)
                {
                    var  mySearchString = new TaskSearchString( m_pMaHost, m_sLoginString, sSearchString);
                    var myCallback = new TaskSearchStringHelper();
                    mySearchString.OnParamProcessed = new MxSearchString_ProcessHandler( myCallback.OnSearchStringParamProcessed);
                    mySearchString.bEnableNotForCompletionTasks = m_carryForward;
                    mySearchString.SetFilters( ref m_hotList);

                    if (!string.IsNullOrEmpty(myCallback.DateTimeFrom) && !string.IsNullOrEmpty(myCallback.DateTimeTo))
                    {
                        CreateUdfDateActivities(myCallback.DateTimeFrom, myCallback.DateTimeTo);
                    }
                }

                // Select gets the caller's cap directly; no sort order is set here, unlike
                // ReadTaskList.
                var evs = m_hotList.Select( iMaxRecords );
	        
                if( true == evs )
                {
                    var key = new MxKey();
                    // Uses the same object name that Delete(string) requires of a task key.
                    key.ObjectName = ar.coe(5493);
                    do
                    {
                        // Rows of entry type 4 produce no key but still advance the cursor.
                        if( 4 != m_hotList.Entry_Type )
                        {
                            key.Value = Convert.ToString(m_hotList.Record_Id);
                            retKeys.Add(key.ToString());
                        }
                        if( false == m_hotList.GetNext())
                        {
                            break;
                        }
                    } while( true );

                    m_hotList.EndSelect();
                }//if select * ...
                else
                {
                    // As in ReadTaskList, event code 2007 after a failed Select gives an empty
                    // list, and any other code throws.
                    if (2007 != m_hotList.GetLastEventCode())
                    {
                        throw new MxMaAccessReadException(m_hotList.GetLastEventDesc());
                    }
                }
            }
			catch( COMException comEx )
			{
				throw new MxMaAccessComException( comEx.ToString() );
			}
			catch( MxException )
			{
				throw;
			}
            return retKeys;
	    }

        public string ReadParentAbEntryKey(string taskKey)
	    {
	        string ret;
	        try
	        {
                m_hotList.Clear();
                // Task.UpdateHotlist writes the filters for taskKey onto m_hotList, and Select(1)
                // then returns at most one row.
                Task.UpdateHotlist(ref m_hotList, taskKey);
                if(m_hotList.Select(1))
                {
                    // The address book key is built from the object name plus a value made of
                    // Client_Id, a separator and Contact_Number. For example, client id X with
                    // contact number 3 gives X, the separator and 3.
                    var mxKeyIn = new MxKey {ObjectName = ar.coe(19318),
                        Value = string.Concat(m_hotList.Client_Id, ar.coe(17518), Convert.ToString(m_hotList.Contact_Number))};

                    m_hotList.EndSelect();
                    ret = mxKeyIn.ToString();
                }
                else
                {
                    // A task that cannot be found gives null rather than an exception. Only COM
                    // errors are converted here.
                    ret = null;
                }
	        }
			catch( COMException comEx )
			{
				throw new MxMaAccessComException( comEx.ToString() );
			}
	        return ret;
	    }

        /// <summary>
        /// Overview : add a Task to the end of the database
        /// </summary>
        public void Insert( Task pTask )
        {
            try
            {
                // Clear removes values left on the shared object by earlier calls, so the new row
                // gets only what WriteField and the lookup below set.
                m_hotList.Clear();
                bool report_write_SQL_task_table = false;
                bool report_write_SQL_udf_table = false;

                // WriteField copies the task into m_hotList, and writeAll true writes every field
                // because the row is new. A false return aborts with MxSaveObjectPropsException.
                // The two report flags are required by the signature but are not read here.
                if( pTask.WriteField( m_hotList, true /*writeAll*/
                        , ref report_write_SQL_task_table
                        , ref report_write_SQL_udf_table
                        , this ) )
                {
                    // The parent lookup runs only when the task names an opportunity id and has no
                    // client id yet, so a client id the caller set is never overwritten.
                    String opportunityId = pTask.OpportunityId.m_sValue;
                    if (0 < opportunityId.Length)
                    {
                        var relatedToId = pTask.ClientId.m_sValue;
                        //
                        // only do this if the related id value is not already set
                        //
                        if (0 == relatedToId.Length)
                        {
                            // For a personal activity in a plan, only Opp_Id is set again and no
                            // case or opportunity is looked up.
                            if (pTask.PlanId.m_sValue.Length > 0 && pTask.PersonalActivity.m_iValue == 1)
                            {
                                string oppKey = pTask.OpportunityId.m_sValue;
                                m_hotList.Opp_Id = oppKey;
                            }
                            else
                            {
                                MxInteger sfTaskReationship = pTask.RelatedTo;

                                // RelatedTo decides where the parent comes from. A value of 5
                                // looks up a case and 2 looks up an opportunity, and any other
                                // value leaves the fields as WriteField set them.
                                switch( sfTaskReationship.m_iValue )
                                {
                                case 5: // case
                                    try
                                    {
                                        var myCase = m_pMaHost.CreateObject( ar.coe(19219), m_sLoginString ) as BridaTix.ICSCase;
                                    
                                        myCase.Clear();

                                        var a64 = pTask.OpportunityId.m_sValue;
                                        myCase.Case_Id = a64;
                                    
                                        if( true == myCase.Select( 1) )
                                        {
                                            // The case's contact takes precedence over its client
                                            // when the contact id is non-empty. Opp_Number is set
                                            // to 0 in both cases.
                                            if( 0 < myCase.Contact_Id.Length )
                                            {
                                                m_hotList.Client_Id = myCase.Contact_Id;
                                                m_hotList.Contact_Number = myCase.Contact_Number;
                                            }
                                            else
                                            {
                                                m_hotList.Client_Id = myCase.Client_Id;
                                                m_hotList.Contact_Number = myCase.Client_Number;
                                            }
                                            m_hotList.Opp_Number = 0;
                                            myCase.EndSelect();
                                        }
                                        else
                                        {
                                            // When no case is found, all four relation fields are
                                            // cleared and the row is inserted without a parent.
                                            m_hotList.Client_Id = "";
                                            m_hotList.Contact_Number = 0;
                                            m_hotList.Opp_Id = "";
                                            m_hotList.Opp_Number = 0;
                                        }
                                        myCase.Clear();
                                        MxAccess.ReleaseComObject( myCase );
                                    }
                                    catch( System.Exception )
                                    {
                                        //
                                        // set to 0 in all cases
                                        //
                                        m_hotList.Client_Id = "";
                                        // Any exception during the lookup leaves the same cleared
                                        // relation fields as a case that was not found.
                                        m_hotList.Contact_Number = 0;
                                        m_hotList.Opp_Id = "";
                                        m_hotList.Opp_Number = 0;
                                    }
                                    break;
                                case 2: // opportunity
                                    try
                                    {
                                        var myOpp = m_pMaHost.CreateObject( ar.coe(19326), m_sLoginString ) as BridaTix.IOpportunity;
                                        myOpp.Clear();

                                        var a32 = pTask.OpportunityId.m_sValue;
                                        myOpp.Opp_Id = a32;
                                        myOpp.Opp_Number = 0;

                                        // Client_Id is first taken from the opportunity. It is
                                        // replaced by the contact's client id and contact number
                                        // when the opportunity has a contact.
                                        if( true == myOpp.Select( 1 ))
                                        {
                                            m_hotList.Client_Id = myOpp.Client_Id;
                                            if( 0 < myOpp.Cont_Client_Id.Length )
                                            {
                                                m_hotList.Client_Id = myOpp.Cont_Client_Id;
                                                m_hotList.Contact_Number = myOpp.Cont_Cont_No;
                                            }
                                            m_hotList.Opp_Number = 0;
                                            myOpp.EndSelect();
                                        }
                                        else
                                        {
                                            // When no opportunity is found, all four relation
                                            // fields are cleared, as in the case branch.
                                            m_hotList.Client_Id = "";
                                            m_hotList.Contact_Number = 0;
                                            m_hotList.Opp_Id = "";
                                            m_hotList.Opp_Number = 0;
                                        }
                                        myOpp.Clear();
                                        MxAccess.ReleaseComObject( myOpp );
                                    }
                                    catch( System.Exception )
                                    {
                                        //
                                        // set to 0 in all cases
                                        //
                                        m_hotList.Client_Id = "";
                                        // Any exception during the opportunity lookup clears the
                                        // four relation fields in the same way.
                                        m_hotList.Contact_Number = 0;
                                        m_hotList.Opp_Id = "";
                                        m_hotList.Opp_Number = 0;
                                    }                           
                                    break;
                                default:
                                    break;
                                }//switch
                            }
                        }
                    }

                    //
                    // output phase
                    //
                    if( false == m_hotList.Insert() ) 
                    {
                        // A failed insert throws with the table object's last event description,
                        // before any parent update or note is written.
                        throw new MxMaAccessInsertException( m_hotList.GetLastEventDesc() );
                    }
                    // The task is refreshed from the inserted row, so the parent update and the
                    // note work from what was actually stored.
                    pTask.FromHotlist( m_hotList);
                    UpdateParentEntry( pTask );

                    // Tasks with RelatedTo 3 are inserted without a note. Every other task logs
                    // action 0, with m_storedOwnerId cleared so no previous owner is named.
                    if( pTask.RelatedTo.m_iValue != 3 )
                    {
                        m_storedOwnerId = null;
                        LogTaskToNote(pTask, 0);
                    }
                }
                else
                {
                    // Raised when WriteField rejects the task's values; nothing has been inserted
                    // at that point.
                    throw new MxSaveObjectPropsException();
                }	
            }//try
			catch( COMException comEx )
			{
				throw new MxMaAccessComException( comEx.ToString() );
			}
        }//Insert()

        /// <summary>
        /// Overview : update the changed fields of a Task record. The embedded primary key
        /// (Task.m_key) locates the record.
        /// </summary>
        /// <param name="pTask">The Record Object</param>
        public void Update( Task pTask)
        {
            // This check runs before any database access. IsModifiable is set by the read methods
            // from ownership and visibility, and a task that was never read that way fails it only
            // if its flag is false.
            if (false == pTask.IsModifiable)
            {
                throw new MxMaAccessUpdateException(ar.coe(66786));
            }
            try
            {
                m_hotList.Clear();
                // The task's own key locates the row, and Select(1) returns at most one.
                Task.UpdateHotlist(ref m_hotList, pTask.m_key.ToString());

                if( m_hotList.Select( 1 ) )
                {
                    bool report_write_SQL_task_table = false;
                    bool report_write_SQL_udf_table = false;
                    // Completed and Owner_Id are captured before WriteField changes the row, so
                    // the logging step can tell what changed.
                    int oldCompletedValue = m_hotList.Completed;

                    m_storedOwnerId = m_hotList.Owner_Id ;
                    // WriteField reports through the two flags whether it changed task columns or
                    // user-defined values. When neither flag is set, the row is left unchanged and
                    // no note is written.
                    if ( pTask.WriteField(m_hotList,
                            false /* updateAll*/,  // on EXISTING db row, only the 'dirty fields' are rewritten
                            ref report_write_SQL_task_table, 
                            ref report_write_SQL_udf_table, 
                            this) )
                    {
                        if( true == report_write_SQL_task_table || true == report_write_SQL_udf_table ) //dirty test
                        {
                            // A failed update throws with the event description; the task is
                            // neither refreshed nor logged.
                            if( false == m_hotList.Update() )
                            {
                                throw new MxMaAccessUpdateException( m_hotList.GetLastEventDesc() );
                            }
                        
                            // The task is refreshed from the updated row before the parent entry
                            // is touched and the note text is built.
                            pTask.FromHotlist( m_hotList);
                            UpdateParentEntry( pTask );

                            // Only changes to task columns are logged; a change to user-defined
                            // values alone updates the row without a note.
                            if( true == report_write_SQL_task_table )
                            {
                                // The action is chosen in order. A changed Completed gives 3 when
                                // it is now 0 and 2 otherwise; if Completed is unchanged, a
                                // changed owner gives 1; otherwise the action is 4. For example,
                                // Completed going from 0 to 1 logs 2 even if the owner changed
                                // too.
                                if( oldCompletedValue != pTask.Completed.m_iValue )
                                {
                                    if( 0 == pTask.Completed.m_iValue  )
                                    {
                                        LogTaskToNote(pTask, 3); // 3, ActivityReopened 
                                    }
                                    else
                                    {
                                        LogTaskToNote(pTask, 2); // 2, ActivityCompleted
                                    }       
                                }
                                else if( User.GetUserIdFromKey(pTask.Owner.m_sValue) != m_storedOwnerId )
                                {
                                    LogTaskToNote(pTask, 1); // 1, AssignTask
                                }
                                else
                                {
                                    LogTaskToNote(pTask, 4); // 4, ChangeTask
                                }
                            }
                        }
                        // EndSelect runs whether or not anything was written, but only on the path
                        // where WriteField succeeded.
                        m_hotList.EndSelect();
                    }
                    else
                    {
                        throw new MxSaveObjectPropsException();
                    }
                }
                else
                {
                    // Raised when no row matches the task's key.
                    throw new MxFindObjectException();
                }
            }//try
			catch( COMException comEx )
			{
				throw new MxMaAccessComException( comEx.ToString() );
			}
        } //Update()

        public void Reassign( Task pTask, string sUserKey )
        {
			try 
			{
				// The target must be a user key. Its Value is the user id written into Owner_Id.
				MxKey userKeyReassignTo = new MxKey( sUserKey );
				if( false ==  userKeyReassignTo.IsForObject( ar.coe(23504) ) ) 
				{
					throw new MxKeyTypeException( sUserKey );
				}

                m_hotList.Clear();
                Task.UpdateHotlist(ref m_hotList, pTask.m_key.ToString());

                if( m_hotList.Select( 1 ) )
                {
                    bool bReassigned = false;
                    // The update and log happen only when FieldPublicEqual reports success. Otherwise the call
                    // returns silently.
                    if ( pTask.FieldPublicEqual(m_hotList.Owner_Id, userKeyReassignTo.Value, ref bReassigned ) )
                    {
                        // The old owner id is kept for LogTaskToNote, which names it as the
                        // previous owner in action 1.
                        m_storedOwnerId = m_hotList.Owner_Id;
                        m_hotList.Owner_Id = userKeyReassignTo.Value ;
                        if( false == m_hotList.Update() )
                        {
                            throw new MxMaAccessUpdateException( m_hotList.GetLastEventDesc() );
                        }
                        // The task is refreshed from the updated row before the parent entry and
                        // the note use it.
                        pTask.FromHotlist( m_hotList);
                        UpdateParentEntry( pTask );
                        LogTaskToNote(pTask, 1); // 1, AssignTask
                    }
                }
                else
                {
                    // Raised when the task's key matches no row; the key check above has already
                    // passed at this point.
                    throw new MxFindObjectException();
                }
			}//try
			catch( COMException comEx )
			{
				throw new MxMaAccessComException( comEx.ToString() );
			}	      
        } //Reassign()

		// CRUD
		public int ReadTaskCount( string parentKey )
		{
			// Counts the logged-in user's tasks under one parent. Any exception, whether a parse
			// error or a COM failure, gives 0 instead of propagating.
			int ret =0;

			try
			{
				// An empty parent key counts 0 without any select.
				if( 0 < parentKey.Length )
				{
					MxKey key = new MxKey( parentKey );

					// Four object names filter by Client_Id and Contact_Number, one filters by
					// lead id and number, and three filter by opportunity id and number. A key for
					// any other object counts 0.
					if( key.IsForObject( ar.coe(19318) )
						|| key.IsForObject( ar.coe(17532) )
						|| key.IsForObject( ar.coe(17420) )
						|| key.IsForObject( ar.coe(17412) ) )
					{
						// Value2 must parse as an integer, and an empty Value1 skips the select.
						Int32 iKey1 = Int32.Parse( key.Value2 );
						string sKey0 = key.Value1;
						if (0 < sKey0.Length)
						{
							m_hotList.Clear();
							m_hotList.Client_Id = sKey0;
							m_hotList.Contact_Number = iKey1;
							// The owner filter limits the count to tasks of the logged-in user.
							m_hotList.Owner_Id = GetLoggedInUserId();
							if(m_hotList.Select( 0 ))
							{
								// A successful Select means a first row is current, so the
								// do-while counts it before calling GetNext; three matching rows
								// give 3. Entry type is not checked here, so every matching row is
								// counted.
								do
								{
									ret++;
								}while( true == m_hotList.GetNext());
								m_hotList.EndSelect();
							}
						}
					}
					else if( key.IsForObject( ar.coe(22913) ) )
					{
						Int32 iKey1 = Int32.Parse( key.Value2 );
						string sKey0 = key.Value1;
						if (0 < sKey0.Length)
						{
							m_hotList.Clear();
							m_hotList.Lead_Id = sKey0;
							m_hotList.Lead_Number = iKey1;
							m_hotList.Owner_Id = GetLoggedInUserId();
							if(m_hotList.Select( 0 ))
							{
								do
								{
									ret++;
								}while( true == m_hotList.GetNext());
								m_hotList.EndSelect();
							}
						}
					}
					else if( key.IsForObject( ar.coe(19219) )
						|| key.IsForObject( ar.coe(19326) )
						|| key.IsForObject( ar.coe(19210) ) )
					{
						Int32 iKey1 = Int32.Parse( key.Value2 );
						string sKey0 = key.Value1;
						if (0 < sKey0.Length)
						{
							m_hotList.Clear();
							m_hotList.Opp_Id = sKey0;
							m_hotList.Opp_Number = iKey1;
							m_hotList.Owner_Id = GetLoggedInUserId();
							if(m_hotList.Select( 0 ))
							{
								do
								{
									ret++;
								}while( true == m_hotList.GetNext());
								m_hotList.EndSelect();
							}
						}
					}
				}
			}//try
			catch( System.Exception )
			{
				ret = 0;
			}
			// Runs on every path, including after an exception, so no count filter stays on the
			// shared object.
			m_hotList.Clear();
			return ret;
		}//ReadTaskCount()

		/// <summary>
		/// This routine logs a deleted Task as a Note entry
		/// </summary>
        private void LogDeletedTask(string key, int status)
		{
			// Only status 5 logs anything. The call must come before the row is deleted, because
			// it reads the task back through ReadList with a key search.
			if( 5 == status )
			{
				string searchKey = MxSearchString.MakeKEY(key);
				TaskList tasks = ReadList(searchKey, 0);
				if(tasks.Count > 0)
				{
					// Cleared so the deletion note names no previous owner; only the first task
					// found is logged.
					m_storedOwnerId = null;
					LogTaskToNote(tasks[0], 5);
				}
			}
        }//LogDeletedTask()
		
		public void LogTaskToNote(Task pTask, int action) //No Security Needed
		{
			// The helper shares this instance's culture and supplies the friendly names and email
			// addresses used in the texts.
			UserAccess userHelper = new UserAccess(m_pMaHost,m_sLoginString);
			userHelper.m_oObjectCulture = m_oObjectCulture;
			// The logged-in user's rights control the parent lookups below, and the user's logging
			// flags decide whether a Note is written at all.
			User user = GetLoggedInUser(m_sLoginString);

			// Both cases need a non-empty OpportunityId and are told apart by RelatedTo 2 or 5, so
			// the same field holds either an opportunity id or a case id.
			bool isOpportunity = pTask.OpportunityId.m_sValue.Length != 0 && pTask.RelatedTo.m_iValue == 2;
			bool isCase = pTask.OpportunityId.m_sValue.Length != 0 && pTask.RelatedTo.m_iValue == 5;
			string company_name = "";
			// The labels and note templates come from this assembly's resources.
			ResourceManager rm = new ResourceManager(ar.coe(30809), GetType().Assembly);
			// Sets the owner address book and the user id on the task before any text is built
			// from it.
			pTask.OwnerAddressBook = MxAbObject.GetAddressBookKeyFromConnectionId(m_pMaHost, m_sLoginString);
			pTask.OwnerAddressBookUserId = user.UserId.m_sValue;

			if(isOpportunity)
			{
				// Parent names are read only when the user may read opportunities. Without that
				// right company_name stays empty, and the company line is left out of the body.
				if(user.Rights.OpportunityRead.Value)
				{
					MxKey oppKey = new MxKey();
					oppKey.ObjectName = ar.coe(19326);
					oppKey.Value = string.Concat(pTask.OpportunityId.m_sValue, ar.coe(17518), ar.coe(17500));
					OpportunityAccess oppAccess = new OpportunityAccess(m_pMaHost, m_sLoginString);
					OpportunityList opportunities = oppAccess.ReadList(MxSearchString.MakeKEY(oppKey.ToString()), 0);
					if(opportunities.Count > 0)
					{
						Opportunity opportunity = opportunities[0];
						company_name = opportunity.ParentName.m_sValue;
						if(opportunity.ContactName.m_sValue.Length > 0)
						{
							// When the opportunity has a contact, the name becomes the parent
							// name, a separator, a resource label, a separator and then the
							// contact name.
							company_name = company_name + ar.coe(23521) + pTask.GetStringValue(rm, ar.coe(66733)) + ar.coe(23521);
							company_name = company_name + opportunity.ContactName.m_sValue;
						}
					}
				}
			}
			else if(isCase)
			{
				// Case parents are read only with the customer-service read right; otherwise
				// company_name stays empty.
				if(user.Rights.CustomerServiceRead.Value)
				{
					MxKey caseKey = new MxKey();
					caseKey.ObjectName = ar.coe(19219);
					caseKey.Value = string.Concat(pTask.OpportunityId.m_sValue, ar.coe(17518), ar.coe(17500));
					CSCaseAccess caseAccess = new CSCaseAccess(m_pMaHost, m_sLoginString);
					CSCaseList cases = caseAccess.ReadList(MxSearchString.MakeKEY(caseKey.ToString()), 0);
					if(cases.Count > 0)
					{
						CSCase csCase = cases[0];
						company_name = csCase.ParentName.m_sValue;
						if(csCase.ContactName.m_sValue.Length > 0)
						{
							company_name = company_name + ar.coe(23521) + pTask.GetStringValue(rm, ar.coe(66635)) + ar.coe(23521);
							company_name = company_name + csCase.ContactName.m_sValue;
						}
					}
				}
			}
			else if(pTask.OpportunityId.m_sValue.Length == 0 || pTask.RelatedTo.m_iValue != 3)
			{
				if(pTask.ParentKey.m_sValue.Length > 0)
				{
					AbEntryAccess abEntryAccess = new AbEntryAccess(m_pMaHost, m_sLoginString);
					AbEntryList entries = abEntryAccess.ReadList(MxSearchString.MakeKEY(pTask.ParentKey.m_sValue), 0);
					if(entries.Count > 0)
					{
						company_name = entries[0].FullName.m_sValue;
					}
				}
				else if(pTask.LeadKey.m_sValue.Length > 0)
				{
					LeadAccess leadAccess = new LeadAccess(m_pMaHost, m_sLoginString);
					LeadList leads = leadAccess.ReadList(MxSearchString.MakeKEY(pTask.LeadKey.m_sValue), 0);
					if(leads.Count > 0)
					{
						company_name = leads[0].FullName.m_sValue;
					}
				}
			}

			string desc = null;
			string ccList = null;
			string noteParent = pTask.Text.m_sValue;
			string date_time = "";
			// DateTime.Parse uses the current thread culture and throws on text it cannot read.
			// That exception leaves this method before any note is built.
			DateTime notedatetime = DateTime.Parse(pTask.DateTime.Value);
			String delimiter = "";
			// Two pattern pieces are removed from the culture's long date pattern, and given
			// characters are trimmed from both ends. The result is the date-only format used for
			// date_time and schedOn.
			string date = m_oObjectCulture.DateTimeFormat.LongDatePattern.Replace(ar.coe(23434), delimiter).Replace(ar.coe(23439), delimiter).Trim(ar.coe(23515).ToCharArray());
			string time = m_oObjectCulture.DateTimeFormat.ShortTimePattern;	
			// The offset is applied only when a display value is set. For example, 14:00 with an
			// offset of -3 becomes 11:00.
			if(m_loggingTimeZoneDisplay != null)
				notedatetime = notedatetime.AddHours(m_loggingTimeZoneOffset);
			try
			{
				// Formatting errors are swallowed, which leaves date_time empty or holding only
				// the date. Timeless tasks get no time part.
				date_time = notedatetime.ToString(date, m_oObjectCulture) ;
				if(pTask.Timeless.Value == false)
					date_time = date_time + ar.coe(23457) + notedatetime.ToString(time, m_oObjectCulture) ;
			}
			catch(Exception)
			{
			}

			string assignedTo = null;
			string emailKey = null;
			// m_storedOwnerId is set by Update and Reassign, and cleared before logging an insert
			// or a delete.
			string fromWho = m_storedOwnerId;
			// With a stored previous owner, the actor text shows that owner's friendly name
			// together with the email address looked up for the task's creator.
			if(fromWho!=null)
			{
				string delegateUserName=userHelper.GetUsersFriendlyName(fromWho);
				string delegateEmailAddress=userHelper.GetUserEmailAddress(pTask.Creator.ToString());
				//Actor: delegateUserName (delegateEmailAddress)
				assignedTo = ar.coe(32285) + delegateUserName + ar.coe(66658) + delegateEmailAddress + ar.coe(6086);
				// emailKey starts as null. C# treats null as empty in +=, so the first append
				// gives just the address and a separator, and the trailing separators are trimmed
				// before storing.
				emailKey += delegateEmailAddress + ar.coe(23050);
			}
			string ownerName = userHelper.GetUsersFriendlyName(User.GetUserIdFromKey(pTask.Owner.ToString()));
			string assignedBy = userHelper.GetUserEmailAddress(pTask.Owner.ToString());
			emailKey += assignedBy + ar.coe(23050);
			//Actor: ownerName (assignedBy)
			string assignedByName = ar.coe(32285) + ownerName + ar.coe(66658) + assignedBy + ar.coe(6086);
			string printableEquivalent;
			// Each action picks its own resource template, and Replace swaps a marker in the
			// template before string.Format fills the placeholders. Actions 2, 3 and 4 set no desc
			// or ccList, so these stay null and add nothing to the body.
			switch( action )
			{
			case 0: // scheduled
				if(isOpportunity)
				{
					// For opportunity and case tasks the company name fills two placeholders, so
					// their templates take one more argument than the plain template.
					printableEquivalent = string.Format(pTask.GetStringValue(rm, ar.coe(66662)).Replace(ar.coe(8474), ar.coe(31526)),company_name,pTask.Text,company_name,userHelper.GetUsersFriendlyName(User.GetUserIdFromKey(pTask.Creator.ToString())),userHelper.GetUsersFriendlyName(User.GetUserIdFromKey(pTask.Owner.ToString())),date_time);
				}
				else if(isCase)
				{
					printableEquivalent = string.Format(pTask.GetStringValue(rm, ar.coe(66563)).Replace(ar.coe(8474), ar.coe(31526)),company_name,pTask.Text,company_name,userHelper.GetUsersFriendlyName(User.GetUserIdFromKey(pTask.Creator.ToString())),userHelper.GetUsersFriendlyName(User.GetUserIdFromKey(pTask.Owner.ToString())),date_time);
				}
				else
				{
					printableEquivalent = string.Format(pTask.GetStringValue(rm, ar.coe(66593)).Replace(ar.coe(8474), ar.coe(31526)),pTask.Text,company_name,userHelper.GetUsersFriendlyName(User.GetUserIdFromKey(pTask.Creator.ToString())),userHelper.GetUsersFriendlyName(User.GetUserIdFromKey(pTask.Owner.ToString())),date_time);
				}
				desc = string.Format(pTask.GetStringValue(rm, ar.coe(66614)),noteParent);
				ccList = string.Format(pTask.GetStringValue(rm, ar.coe(72660)).Replace(ar.coe(8474), ar.coe(31526)),assignedByName);
				break;
			case 1: // assigned
				// Names the current user as the one reassigning, the previous owner from
				// m_storedOwnerId, and the new owner from the task.
				printableEquivalent = string.Format(pTask.GetStringValue(rm, ar.coe(72682)).Replace(ar.coe(8474), ar.coe(31526)),pTask.Text,company_name,userHelper.GetUsersFriendlyName(GetLoggedInUserId()),userHelper.GetUsersFriendlyName(m_storedOwnerId),userHelper.GetUsersFriendlyName(User.GetUserIdFromKey(pTask.Owner.ToString())));
				desc = string.Format(rm.GetString(ar.coe(72577)),noteParent);
				ccList = string.Format(rm.GetString(ar.coe(72607)).Replace(ar.coe(8474), ar.coe(31526)),assignedTo,assignedByName);
				break;
			case 2: // completed
				printableEquivalent = string.Format(pTask.GetStringValue(rm, ar.coe(72631)).Replace(ar.coe(8474), ar.coe(31526)),pTask.Text,company_name,date_time);
				break;
			case 3: // reopened
				printableEquivalent = string.Format(pTask.GetStringValue(rm, ar.coe(72526)).Replace(ar.coe(8474), ar.coe(31526)),pTask.Text,company_name,date_time);
				break;
			case 4: // modified
				// Lists the changed fields through the task's m_sChangedFieldsNote text, together
				// with the current user's name.
				printableEquivalent = string.Format(pTask.GetStringValue(rm, ar.coe(72551)).Replace(ar.coe(8474), ar.coe(31526)),pTask.Text,company_name,userHelper.GetUsersFriendlyName(GetLoggedInUserId()),pTask.m_sChangedFieldsNote);
				break;
			case 5: // deleted
				printableEquivalent = string.Format(pTask.GetStringValue(rm, ar.coe(72572)).Replace(ar.coe(8474), ar.coe(31526)),pTask.Text,company_name,userHelper.GetUsersFriendlyName(GetLoggedInUserId()));
				desc = string.Format(pTask.GetStringValue(rm, ar.coe(72465)),noteParent);
				break;
			default:
				// An unknown action gives an empty note text; the checks below still run.
				printableEquivalent = "";
				break;
			}//switch

			StringBuilder noteBody = new StringBuilder();
			string inactive = "";
			// schedOn and inactive repeat the date and the optional time for the body template.
			// inactive stays empty for timeless tasks.
			string schedOn = notedatetime.ToString(date, m_oObjectCulture);
			if(pTask.Timeless.Value == false)			
				inactive = notedatetime.ToString(time, m_oObjectCulture);
			noteBody.Append(ar.coe(5869));
			noteBody.Append(ar.coe(31526));
			noteBody.Append(ar.coe(72495) + desc);
			noteBody.Append(ar.coe(31526));
			noteBody.Append(string.Format(pTask.GetStringValue(rm, ar.coe(72505)).Replace(ar.coe(8474), ar.coe(31526)),schedOn,inactive,pTask.Priority.m_sValue,pTask.Text.m_sValue));
			if(company_name!="")
				noteBody.Append(string.Format(pTask.GetStringValue(rm, ar.coe(72399)).Replace(ar.coe(8474), ar.coe(31526)),company_name));
			noteBody.Append(ccList);
			string ccval = emailKey.Trim(ar.coe(5768).ToCharArray());
			// Stored before the checks below, so MostRecentLoggedNote reflects this call even when
			// no Note is written.
			m_mostRecentLoggedNote = string.Concat(ccval, ar.coe(5771), noteBody.ToString());

			//Security and validation:
			if((action == 0 || action == 1) && !user.Logging.ScheduleTaskToNote.Value
				|| (action == 4 || action == 5) && !user.Logging.ModifiedTaskToNote.Value
				|| (action == 2 || action == 3) && !user.Logging.CompleteTaskToNote.Value
				|| pTask.PersonalActivity.m_iValue == 1)
			{
				// No Note is written when the user's logging flag for the action's group is off (0
				// and 1 schedule, 4 and 5 modify, 2 and 3 complete), or when the task is personal.
				return;
			}
			// Case tasks with step id 1 or 2 are never logged.
			if(pTask.RelatedTo.m_iValue == 5)
			{
				MxInteger stepid = pTask.StepId;
				if(stepid.m_iValue == 1 || stepid.m_iValue == 2)
					return;
			}
			// Opportunity tasks whose StepId and ActivityId both have text longer than three
			// characters are not logged.
			if(isOpportunity && 3 < pTask.StepId.ToString().Length && 3 < pTask.ActivityId.ToString().Length)
			{
				return;
			}
			try
			{
				Note note = new Note();
				// The note is stamped with the current date and time in MxDateTime's pattern, not
				// with the task's date.
				DateTime dt = GetCurrentDateTime();
				note.DateTime.Value = dt.ToString(MxDateTime.MxDateTimePattern);
				if(isOpportunity)
				{
					note.ClientId.m_sValue = pTask.OpportunityId.m_sValue;
					// ContactNumber and EntityType take a parent number and type code: 2 opportunity, 5 case, 19
					// lead, 1 address book entry.
					note.ContactNumber.m_iValue = 0;
					note.EntityType.m_iValue = 2;
				}
				else if(isCase)
				{
					note.ClientId.m_sValue = pTask.OpportunityId.m_sValue;
					note.ContactNumber.m_iValue = 0;
					note.EntityType.m_iValue = 5;
				}
				else
				{
					if(pTask.LeadKey.m_sValue.Length > 0)
					{
						MxKey leadkey = new MxKey(pTask.LeadKey.m_sValue);
						note.ClientId.m_sValue = leadkey.Value1;
						note.ContactNumber.m_iValue = Convert.ToInt32(leadkey.Value2);
						note.EntityType.m_iValue = 19;
					}
					else
					{
						note.ClientId.m_sValue = pTask.ClientId.m_sValue;
						note.ContactNumber.m_iValue = pTask.ContactNumber.m_iValue;
						note.EntityType.m_iValue = 1;
					}
				}
				// Without a client id the note would have no parent, so nothing is inserted.
				if(note.ClientId.m_sValue.Length > 0)
				{
					NoteAccess ha = new NoteAccess(m_pMaHost, m_sLoginString);
					ha.m_oObjectCulture = m_oObjectCulture;
					// The Note gets type 5 and the printable text. desc and noteBody only feed
					// MostRecentLoggedNote.
					note.Type.m_iValue = 5;
					note.Text.m_sValue = printableEquivalent;
					// A failure in the note write is swallowed by the empty catch, so logging does
					// not fail the operation that called it.
					ha.Insert(note);
				}
			}
			catch(Exception)
			{
			}
		} // end of LogTaskToNote

        public void SetCarryForwardFlag( [MarshalAs( UnmanagedType.U1 )] bool carryForward )
        {
            // Same effect as the CarryForward setter; it applies from the next search string
            // built.
            m_carryForward = carryForward;
        }

        /// <summary>
        /// Write-only counterpart of SetCarryForwardFlag.
        /// </summary>
        public bool CarryForward
        {
            set
            {
                m_carryForward = value;
            }
        }

        public string LoggingTimeZoneDisplay
        {
            get
            {
                return m_loggingTimeZoneDisplay;
            }
            set
            {
                m_loggingTimeZoneDisplay = value;
            }
        }

        public double LoggingTimeZoneOffset
        {
            get
            {
                return m_loggingTimeZoneOffset;
            }
            set
            {
                m_loggingTimeZoneOffset = value;
            }
        }

        public string MostRecentLoggedNote
        {
            get
            {
                // Read-only; it is filled by each LogTaskToNote call.
                return m_mostRecentLoggedNote;
            }
        }

        public DataTable GetSearchMetricValue( string completionStatus, string user, string subjectActivities, string priority, string dateRange, string primaryField, string groupBy, string sortBy, int sortOrder, [MarshalAs( UnmanagedType.U1 )] bool doSort )
        {
            // The five filters are combined with AND by PrepareSearchString, and empty ones are
            // left out.
            string searchString = PrepareSearchString( completionStatus, user, subjectActivities, priority, dateRange );
            DataTable rawTable = ReadMetricTable( searchString, primaryField, groupBy, "" );
            // Passes the raw table with its group column through ApptSearchToDataTable before any
            // sorting.
            DataTable table = AppointmentAccess.ApptSearchToDataTable( rawTable );

            // Without sorting, the grouped table is returned as produced by ApptSearchToDataTable.
            if( !doSort || string.IsNullOrEmpty( sortBy ) )
            {
                return table;
            }

            UdfAccess udfAccess = new UdfAccess( m_pMaHost, m_sLoginString );
            udfAccess.m_oObjectCulture = m_oObjectCulture;
            Task task = new Task();
            task.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);
            // sortBy is first tried as a user-defined field name. When no definition key is found
            // it is treated as a task field, and its label names the column, because the columns
            // are named by labels.
            string udfKey = udfAccess.ReadUdfDefinitionKey( sortBy );
            string sortColumn;
            if( string.IsNullOrEmpty( udfKey ) )
            {
                sortColumn = ReadFieldLabel( task, sortBy );
            }
            else
            {
                sortColumn = GetUdfLabel( task.m_key.ToString(), udfKey );
            }
            string direction;
            if( sortOrder == 0 )
            {
                // sortOrder 0 picks one direction token and any other value picks the other.
                direction = ar.coe(7201);
            }
            else
            {
                direction = ar.coe(7205);
            }
            DataTable sorted = table.Clone();
            // DataTable.Select with an empty filter returns all rows ordered by the column and
            // direction. Clone copies only the schema, and ImportRow then adds each row in that
            // order.
            DataRow[] rows = table.Select( "", sortColumn + ar.coe(23521) + direction );
            if( null != rows )
            {
                for( int index = 0; index < rows.Length; index++ )
                {
                    sorted.ImportRow( rows[index] );
                }
            }
            return sorted;
        }

        public DataTable GetSearchMetricValueForListControl( string completionStatus, string user, string subjectActivities, string priority, string dateRange, string primaryField, string groupBy, int numberOfRows, string fields, string sortBy, int sortOrder, [MarshalAs( UnmanagedType.U1 )] bool doSort )
        {
            UdfAccess udfAccess = new UdfAccess( m_pMaHost, m_sLoginString );
            udfAccess.m_oObjectCulture = m_oObjectCulture;
            Task task = new Task();
            task.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);
            string direction;
            if( sortOrder == 0 )
            {
                direction = ar.coe(7201);
            }
            else
            {
                direction = ar.coe(7205);
            }
            DataRow[] rows = null;
            string searchString = PrepareSearchString( completionStatus, user, subjectActivities, priority, dateRange );
            DataTable table;

            // With a field list, the table has one column per field and is not passed through
            // ApptSearchToDataTable.
            if( !string.IsNullOrEmpty( fields ) )
            {
                table = ReadMetricTable( searchString, primaryField, groupBy, fields );
                if( !doSort )
                {
                    return table;
                }
                if( !string.IsNullOrEmpty( sortBy ) )
                {
                    string sortUdfKey = udfAccess.ReadUdfDefinitionKey( sortBy );
                    string sortColumn;
                    if( string.IsNullOrEmpty( sortUdfKey ) )
                    {
                        sortColumn = ReadFieldLabel( task, sortBy );
                    }
                    else
                    {
                        sortColumn = GetUdfLabel( task.m_key.ToString(), sortUdfKey );
                    }
                    // The sort column is resolved as in GetSearchMetricValue: a user-defined label
                    // if a definition exists, otherwise the task field label.
                    rows = table.Select( "", sortColumn + ar.coe(23521) + direction );
                }
            }
            else
            {
                table = AppointmentAccess.ApptSearchToDataTable( ReadMetricTable( searchString, primaryField, groupBy, "" ) );
                if( !doSort )
                {
                    return table;
                }
                if( !string.IsNullOrEmpty( sortBy ) )
                {
                    string sortUdfKey = udfAccess.ReadUdfDefinitionKey( sortBy );
                    string sortColumn;
                    if( string.IsNullOrEmpty( sortUdfKey ) )
                    {
                        sortColumn = ReadFieldLabel( task, sortBy );
                    }
                    else
                    {
                        sortColumn = GetUdfLabel( task.m_key.ToString(), sortUdfKey );
                    }
                    // If the grouped table has no column with the sort label, it is sorted by the
                    // group column instead, in the same direction.
                    if( table.Columns.Contains( sortColumn ) )
                    {
                        rows = table.Select( "", sortColumn + ar.coe(23521) + direction );
                    }
                    else
                    {
                        string groupUdfKey = udfAccess.ReadUdfDefinitionKey( groupBy );
                        string groupColumn;
                        if( string.IsNullOrEmpty( groupUdfKey ) )
                        {
                            groupColumn = ReadFieldLabel( task, groupBy );
                        }
                        else
                        {
                            groupColumn = GetUdfLabel( task.m_key.ToString(), groupUdfKey );
                        }
                        rows = table.Select( "", groupColumn + ar.coe(23521) + direction );
                    }
                }
                else
                {
                    // Without sortBy, the grouped table is ordered by its group column.
                    string groupUdfKey = udfAccess.ReadUdfDefinitionKey( groupBy );
                    string groupColumn;
                    if( string.IsNullOrEmpty( groupUdfKey ) )
                    {
                        groupColumn = ReadFieldLabel( task, groupBy );
                    }
                    else
                    {
                        groupColumn = GetUdfLabel( task.m_key.ToString(), groupUdfKey );
                    }
                    rows = table.Select( "", groupColumn + ar.coe(23521) + direction );
                }
            }

            DataTable result = table.Clone();
            if( null != rows )
            {
                for( int index = 0; index < rows.Length; index++ )
                {
                    // Copies at most numberOfRows rows; 0 or less gives an empty table with the
                    // schema. For example, ten sorted rows with numberOfRows 3 keep the first
                    // three.
                    if( result.Rows.Count >= numberOfRows )
                    {
                        break;
                    }
                    result.ImportRow( rows[index] );
                }
            }
            return result;
        }

        public override string GetFieldLabel( MxAbObject entry, string fieldName, ref string dbName, ref string fieldType, ref bool exists )
        {
            string label;
            ResourceManager rm = new ResourceManager( ar.coe(30809), GetType().Assembly );
            // Set to true for the names handled here; the base call may set it otherwise.
            exists = true;

            // Nine field names get a resource label and a type name from this class. Some also set
            // dbName, while others leave the caller's value, and every other name goes to the base
            // class.
            if( fieldName == ar.coe(966) )
            {
                label = rm.GetString( ar.coe(72421) );
                fieldType = ar.coe(29765);
                dbName = ar.coe(95768);
            }
            else if( fieldName == ar.coe(5101) )
            {
                label = rm.GetString( ar.coe(5117) );
                fieldType = ar.coe(29765);
                dbName = ar.coe(95768);
            }
            else if( fieldName == ar.coe(4912) )
            {
                label = rm.GetString( ar.coe(4917) );
                fieldType = ar.coe(29850);
                dbName = ar.coe(94291);
            }
            else if( fieldName == ar.coe(4834) )
            {
                label = rm.GetString( ar.coe(4839) );
                dbName = ar.coe(94291);
                fieldType = ar.coe(3017);
            }
            else if( fieldName == ar.coe(1432) )
            {
                label = rm.GetString( ar.coe(72445) );
                fieldType = ar.coe(29765);
            }
            else if( fieldName == ar.coe(4864) )
            {
                label = rm.GetString( ar.coe(4880) );
                fieldType = ar.coe(29765);
            }
            else if( fieldName == ar.coe(25757) )
            {
                label = rm.GetString( ar.coe(36749) );
                fieldType = ar.coe(29765);
            }
            else if( fieldName == ar.coe(7647) )
            {
                label = rm.GetString( ar.coe(4620) );
                fieldType = ar.coe(29765);
            }
            else if( fieldName == ar.coe(4641) )
            {
                label = rm.GetString( ar.coe(4653) );
                fieldType = ar.coe(29765);
                dbName = ar.coe(72341);
            }
            else
            {
                label = base.GetFieldLabel( entry, fieldName, ref dbName, ref fieldType, ref exists );
            }
            return label;
        }

        internal string ReadFieldLabel( Task task, string fieldName, ref string dbName, ref string fieldType, ref bool exists )
        {
            return GetFieldLabel( task, fieldName, ref dbName, ref fieldType, ref exists );
        }

        internal string ReadFieldLabelAndType( Task task, string fieldName, ref string fieldType )
        {
            // dbName and exists are thrown away; only the label and the type are returned to the
            // caller.
            bool exists = false;
            string dbName = null;
            return ReadFieldLabel( task, fieldName, ref dbName, ref fieldType, ref exists );
        }

        internal string ReadFieldLabel( Task task, string fieldName )
        {
            bool exists = false;
            string dbName = null;
            string fieldType = null;
            return GetFieldLabel( task, fieldName, ref dbName, ref fieldType, ref exists );
        }

        /// <summary>
        /// The display text of the task's field of that name for a metric row; a name that is no
        /// field of the task is read as a user-defined field, labelled in rm's terms.
        /// </summary>
        private string ReadFieldValue( Task task, string fieldName, ResourceManager rm )
        {
            // A field whose name matches exactly gives its display value. Otherwise the name is
            // tried as a user-defined field, and the result is empty when no definition exists.
            foreach( MxField field in task.FieldList )
            {
                if( field.FieldName == fieldName )
                {
                    return GetFieldDisplayValue( field );
                }
            }
            UdfAccess udfAccess = new UdfAccess( m_pMaHost, m_sLoginString );
            udfAccess.m_oObjectCulture = m_oObjectCulture;
            string udfKey = udfAccess.ReadUdfDefinitionKey( fieldName );
            return string.IsNullOrEmpty( udfKey ) ? "" : GetUdfValue( task, udfKey );
        }

        private DataTable ReadMetricTable( string p_SearchString, string primaryField, string groupBy, string fields )
        {
            DataTable table = new DataTable();
            Task labelTask = new Task();
            labelTask.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);
            ResourceManager rm = new ResourceManager( ar.coe(30809), GetType().Assembly );
            string[] fieldList = null;

            // Without a field list the table gets the group column, named and typed from
            // GetFieldLabel, plus a second column from resources. With a list it gets one column
            // per non-empty name.
            if( string.IsNullOrEmpty( fields ) )
            {
                string groupLabel = "";
                string groupType = ar.coe(29765);
                if( !string.IsNullOrEmpty( groupBy ) )
                {
                    string dbName = null;
                    bool exists = false;
                    groupLabel = ReadFieldLabel( labelTask, groupBy, ref dbName, ref groupType, ref exists );
                }
                // Type.GetType resolves the type name string that GetFieldLabel returned through
                // fieldType.
                table.Columns.Add( groupLabel, Type.GetType( groupType ) );
                // Columns whose type differs from the default type name are made to accept DBNull.
                if( groupType != ar.coe(29765) )
                {
                    table.Columns[groupLabel].AllowDBNull = true;
                }
                table.Columns.Add( rm.GetString( ar.coe(7212) ), Type.GetType( ar.coe(29866) ) );
                table.Columns[rm.GetString( ar.coe(7212) )].AllowDBNull = true;
            }
            else
            {
                // The field list is separated by semicolons, and empty entries, such as one left
                // by a trailing semicolon, get no column.
                fieldList = fields.Split( ';' );
                for( int column = 0; column < fieldList.Length; column++ )
                {
                    string fieldType = ar.coe(29765);
                    string field = fieldList[column];
                    if( !string.IsNullOrEmpty( field ) )
                    {
                        string dbName = null;
                        bool exists = false;
                        string label = ReadFieldLabel( labelTask, field, ref dbName, ref fieldType, ref exists );
                        // Repeated labels get the separator appended until they are unique. Two
                        // fields with the same label give the label and the label plus one
                        // separator.
                        while( table.Columns.Contains( label ) )
                        {
                            label = label + ar.coe(23521);
                        }
                        table.Columns.Add( label, Type.GetType( fieldType ) );
                        if( fieldType != ar.coe(29765) )
                        {
                            table.Columns[label].AllowDBNull = true;
                        }
                    }
                }
            }

            try
            {
                // Filters are set the same way as in ReadTaskList, including the user-defined date
                // activities for a full date range.
                m_hotList.Clear();
                if( null != p_SearchString && 0 < p_SearchString.Length )
                {
                    TaskSearchString mySearchString = new TaskSearchString( m_pMaHost, m_sLoginString, p_SearchString );
                    TaskSearchStringHelper myCallback = new TaskSearchStringHelper();
                    mySearchString.OnParamProcessed = new MxSearchString_ProcessHandler( myCallback.OnSearchStringParamProcessed );
                    mySearchString.bEnableNotForCompletionTasks = m_carryForward;
                    mySearchString.SetFilters( ref m_hotList );
                    if( !string.IsNullOrEmpty( myCallback.DateTimeFrom ) && !string.IsNullOrEmpty( myCallback.DateTimeTo ) )
                    {
                        CreateUdfDateActivities( myCallback.DateTimeFrom, myCallback.DateTimeTo );
                    }
                }

                if( m_hotList.Select( 0 ) )
                {
                    do
                    {
                        if( 4 != m_hotList.Entry_Type )
                        {
                            Task task = new Task();
                            if( m_bPopulateFieldLabels )
                            {
                                task.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);
                            }
                            // Only the record id, parent ids and numbers, and RelatedTo are copied
                            // from the row before the two reset calls. Field values are then read
                            // from that task through ReadFieldValue.
                            task.RecordId.m_iValue = m_hotList.Record_Id;
                            task.ClientId.m_sValue = m_hotList.Client_Id;
                            task.ContactNumber.m_iValue = m_hotList.Contact_Number;
                            task.PlanId.m_sValue = m_hotList.Plan_Id;
                            task.PlanNumber.m_iValue = m_hotList.Plan_Number;
                            task.OpportunityId.m_sValue = m_hotList.Opp_Id;
                            task.OpportunityNumber.m_iValue = m_hotList.Opp_Number;
                            task.LeadId.m_sValue = m_hotList.Lead_Id;
                            task.LeadNumber.m_iValue = m_hotList.Lead_Number;
                            task.RelatedTo.m_iValue = m_hotList.Related_To;
                            task.Task_NonMxObjectReset();
                            task.Task_NotificationFieldsReset();

                            if( string.IsNullOrEmpty( fields ) )
                            {
                                string value = "";
                                if( !string.IsNullOrEmpty( groupBy ) )
                                {
                                    value = ReadFieldValue( task, groupBy, rm );
                                }
                                if( string.IsNullOrEmpty( value ) && table.Columns[0].GetType() != Type.GetType( ar.coe(29765) ) )
                                {
                                    value = null;
                                }
                                // Without a field list each row gets one value, for the group
                                // column; the second column is left at its default.
                                table.Rows.Add( new object[] { value } );
                            }
                            else
                            {
                                DataRow row = table.NewRow();
                                for( int column = 0; column < fieldList.Length; column++ )
                                {
                                    string field = fieldList[column];
                                    if( !string.IsNullOrEmpty( field ) )
                                    {
                                        string value = ReadFieldValue( task, field, rm );
                                        if( string.IsNullOrEmpty( value ) && table.Columns[column].GetType() != Type.GetType( ar.coe(29765) ) )
                                        {
                                            row[column] = DBNull.Value;
                                        }
                                        else
                                        {
                                            row[column] = value;
                                        }
                                    }
                                }
                                // With a field list, each non-empty field fills the column at its
                                // index in the list.
                                table.Rows.Add( row );
                            }
                        }
                    } while( m_hotList.GetNext() );
                    m_hotList.EndSelect();
                }
                else if( 2007 != m_hotList.GetLastEventCode() )
                {
                    // As elsewhere, event code 2007 after a failed Select leaves the table empty,
                    // and any other code throws.
                    throw new MxMaAccessReadException( m_hotList.GetLastEventDesc() );
                }
            }
            catch( COMException comEx )
            {
                throw new MxMaAccessComException( comEx.ToString() );
            }
            catch( MxException )
            {
                throw;
            }
            return table;
        }

        public string PrepareSearchString( string completionStatus, string user, string subjectActivities, string priority, string dateRange )
        {
            ArrayList conditions = new ArrayList();
            if( !string.IsNullOrEmpty( completionStatus ) )
            {
                // Each non-empty argument adds one condition, and the list is joined by MakeAND.
                // For example, only priority and dateRange given produce two conditions.
                conditions.Add( MxSearchString.MakeEQ( ar.coe(3281), completionStatus ) );
            }
            if( !string.IsNullOrEmpty( user ) )
            {
                // The special current-user code is passed through unchanged; any other value is a
                // user id and is turned into a user key.
                if( user == MxSearchString.UserCurrentCode )
                {
                    conditions.Add( MxSearchString.MakeEQ( ar.coe(25757), user ) );
                }
                else
                {
                    conditions.Add( MxSearchString.MakeEQ( ar.coe(25757), User.GetUserKeyFromId( user ) ) );
                }
            }
            if( !string.IsNullOrEmpty( subjectActivities ) )
            {
                // A value without the marker gets one appended, and every marker is then replaced
                // by a second token before MakeLIKE is called.
                if( subjectActivities.IndexOf( ar.coe(24551) ) < 0 )
                {
                    subjectActivities = subjectActivities + ar.coe(24551);
                }
                conditions.Add( MxSearchString.MakeLIKE( ar.coe(966), subjectActivities.Replace( ar.coe(24551), ar.coe(53245) ) ) );
            }
            if( !string.IsNullOrEmpty( priority ) )
            {
                // Priority gets the same marker handling as the subject.
                if( priority.IndexOf( ar.coe(24551) ) < 0 )
                {
                    priority = priority + ar.coe(24551);
                }
                conditions.Add( MxSearchString.MakeLIKE( ar.coe(3343), priority.Replace( ar.coe(24551), ar.coe(53245) ) ) );
            }
            if( !string.IsNullOrEmpty( dateRange ) )
            {
                conditions.Add( MxSearchString.MakeEQ( ar.coe(3878), dateRange ) );
            }
            string[] parts = new string[conditions.Count];
            for( int index = 0; index < parts.Length; index++ )
            {
                parts[index] = conditions[index].ToString();
            }
            return MxSearchString.MakeAND( parts );
        }

        public void Delete( string sKey )
        {
            try
            {
                // Logging runs first, while the row can still be read back. It happens before the
                // key type is checked.
                LogDeletedTask( sKey, 5 );
                bool isTaskKey = false;
                // The MxKey is disposed by the using block, and only the check result is kept.
                using( MxKey taskKey = new MxKey( sKey ) )
                {
                    isTaskKey = taskKey.IsForObject( ar.coe(5493) );
                }
                if( !isTaskKey )
                {
                    throw new MxKeyTypeException( sKey );
                }
                m_hotList.Clear();
                Task.UpdateHotlist( ref m_hotList, sKey );
                if( m_hotList.Select( 1 ) )
                {
                    // A failed delete throws MxMaAccessDeleteException, and a missing row throws
                    // MxFindObjectException.
                    if( !m_hotList.Delete() )
                    {
                        throw new MxMaAccessDeleteException();
                    }
                }
                else
                {
                    throw new MxFindObjectException();
                }
            }
            catch( COMException comEx )
            {
                throw new MxMaAccessComException( comEx.ToString() );
            }
        }

        public void Delete( Task pTask )
        {
            // Unlike Delete(string), this overload writes no note and does not check the key's
            // object type.
            try
            {
                m_hotList.Clear();
                Task.UpdateHotlist( ref m_hotList, pTask.m_key.ToString() );
                if( m_hotList.Select( 1 ) )
                {
                    if( !m_hotList.Delete() )
                    {
                        throw new MxMaAccessDeleteException();
                    }
                }
                else
                {
                    throw new MxFindObjectException();
                }
            }
            catch( COMException comEx )
            {
                throw new MxMaAccessComException( comEx.ToString() );
            }
        }

        private void UpdateParentEntry( Task pTask )
        {
            // An opportunity id is used first, with number 0. Otherwise the client id is used with
            // the contact number. With neither, parentNumber stays -1 and nothing is called.
            string parentId = "";
            int parentNumber = -1;
            if( 0 < pTask.OpportunityId.m_sValue.Length )
            {
                parentId = pTask.OpportunityId.m_sValue;
                parentNumber = 0;
            }
            else if( 0 < pTask.ClientId.m_sValue.Length )
            {
                parentId = pTask.ClientId.m_sValue;
                parentNumber = pTask.ContactNumber.m_iValue;
            }
            if( 0 < parentId.Length )
            {
                AbEntryAccess abEntryAccess = new AbEntryAccess( m_pMaHost, m_sLoginString );
                // The AbEntryAccess instance is disposed right after this one call.
                abEntryAccess.UpdateOppParentModifyDate( parentId, parentNumber );
                ((IDisposable)abEntryAccess).Dispose();
            }
        }

        internal OptionList ReadOptionList( int optionListId )
        {
            // The placeholder MxInteger exists only to carry the option list id into
            // OptionAccess.ReadList.
            MxInteger field = new MxInteger( "", "", 0, 0, false );
            OptionAccess optionAccess = new OptionAccess( m_pMaHost, m_sLoginString );
            field.m_iOptionListId = optionListId;
            return optionAccess.ReadList( field );
        }

        /// <summary>
        /// creates the activities that belong to the values of user-defined date fields
        /// inside the given date range, unless they already exist
        /// </summary>
        internal void CreateUdfDateActivities( string dateFrom, string dateTo )
        {
            // Convert.ToDateTime reads both strings in the current culture and throws if either
            // cannot be read.
            DateTime rangeStart = Convert.ToDateTime( dateFrom );
            DateTime rangeEnd = Convert.ToDateTime( dateTo );
            DateTime now = GetCurrentDateTime();
            // The range start is clamped to one year before now. A start three years back
            // therefore becomes exactly one year back, and no activities older than that are
            // created.
            DateTime earliest = now.AddYears( -1 );
            if( rangeStart < earliest )
            {
                rangeStart = earliest;
            }

            if( null == m_udfDefinitions )
            {
                m_udfDefinitions = m_pMaHost.CreateObject( ar.coe(90439), m_sLoginString ) as BridaTix.IUDFDefsTbl;
            }
            m_udfDefinitions.Clear();
            // Only definitions with Hotlist set to 1 are read.
            m_udfDefinitions.Hotlist = 1;
            // When there are no definitions the method returns before any hot-list object is
            // created.
            if( !m_udfDefinitions.Select( 0 ) )
            {
                return;
            }

            BridaTix.IHotList hotList = null;
            List<UdfDateDefinition> definitions = new List<UdfDateDefinition>();
            do
            {
                // Only definitions with bit 256 set in Style_Id take part.
                if( 0 != ( m_udfDefinitions.Style_Id & 256 ) )
                {
                    // A private definition with read privilege is kept only when the user is its
                    // owner or read-only id, or belongs to a group matching either id, compared
                    // without regard to case. Otherwise continue jumps to the GetNext condition
                    // and the definition is skipped.
                    if( m_udfDefinitions.ReadPriv != 0 && m_udfDefinitions.Private != 0
                        && m_userId != m_udfDefinitions.Owner_Id && m_userId != m_udfDefinitions.ReadOnly_Id )
                    {
                        bool inGroup = false;
                        foreach( Group group in GetGroupListForLoggedInUser( m_sLoginString ) )
                        {
                            string groupId = group.InternalGroupId.m_sValue;
                            if( 0 == string.Compare( m_udfDefinitions.ReadOnly_Id, groupId, true )
                                || 0 == string.Compare( m_udfDefinitions.Owner_Id, groupId, true ) )
                            {
                                inGroup = true;
                                break;
                            }
                        }
                        if( !inGroup )
                        {
                            continue;
                        }
                    }
                    UdfDateDefinition definition = new UdfDateDefinition();
                    definition.TypeId = m_udfDefinitions.Type_Id;
                    definition.IsAnnual = 0 != ( m_udfDefinitions.Style_Id & 1 );
                    definition.Description = m_udfDefinitions.Description;
                    definitions.Add( definition );
                }
            } while( m_udfDefinitions.GetNext() );
            m_udfDefinitions.EndSelect();

            // Each annual value produces at most five occurrences across the years of the range.
            int maxAnnualOccurrences = 5;
            // hotList is always null at this point, so a fresh object is created for the search
            // and the inserts. It is released at the end of the method.
            if( null == hotList )
            {
                hotList = m_pMaHost.CreateObject( ar.coe(85493), m_sLoginString ) as BridaTix.IHotList;
            }

            //
            // activities that already exist, by udf type and address book entry
            //
            Dictionary<int, Dictionary<string, List<UdfDateValue>>> existing = new Dictionary<int, Dictionary<string, List<UdfDateValue>>>();
            // The search for existing annual activities reaches at most six years past rangeStart.
            // The try blocks guard AddYears and AddDays against leaving DateTime's range and keep
            // the unshifted value if they throw.
            DateTime annualEnd = rangeEnd;
            try
            {
                if( rangeStart.AddYears( 6 ) < rangeEnd )
                {
                    annualEnd = rangeStart.AddYears( 6 );
                }
            }
            catch( Exception )
            {
            }
            DateTime searchStart = rangeStart;
            try
            {
                // Starting one day earlier widens the search for existing activities by a day
                // before the range.
                searchStart = rangeStart.AddDays( -1d );
            }
            catch( Exception )
            {
            }

            hotList.Clear();
            // Existing activities are matched by entry type 3, the current user as owner, a
            // schedule date in range, and the field's type id.
            hotList.Entry_Type = 3;
            hotList.Owner_Id = m_userId;
            int annualCount = 0;
            int otherCount = 0;
            foreach( UdfDateDefinition definition in definitions )
            {
                if( definition.IsAnnual )
                {
                    annualCount++;
                }
                else
                {
                    otherCount++;
                }
            }
            // Annual and non-annual types each form a group opened with true, holding a date range
            // and their type ids. An outer false group is opened only when both kinds exist, and
            // the type ids sit in an inner false group only when there is more than one. For
            // example, two annual types and one other give an outer group, an annual group with an
            // inner list, and an other group holding a single type.
            if( annualCount > 0 )
            {
                if( otherCount > 0 )
                {
                    hotList.SubFilterStart( false, false );
                }
                hotList.SubFilterStart( true, false );
                hotList.SetRange( ar.coe(72300), searchStart, annualEnd );
                if( annualCount > 1 )
                {
                    hotList.SubFilterStart( false, false );
                }
                foreach( UdfDateDefinition definition in definitions )
                {
                    if( definition.IsAnnual )
                    {
                        // Inside the inner group, each Type_Id assignment adds one annual type.
                        hotList.Type_Id = definition.TypeId;
                    }
                }
                if( annualCount > 1 )
                {
                    hotList.SubFilterEnd();
                }
                hotList.SubFilterEnd();
            }
            if( otherCount > 0 )
            {
                hotList.SubFilterStart( true, false );
                hotList.SetRange( ar.coe(72300), searchStart, rangeEnd );
                if( otherCount > 1 )
                {
                    hotList.SubFilterStart( false, false );
                }
                foreach( UdfDateDefinition definition in definitions )
                {
                    if( !definition.IsAnnual )
                    {
                        hotList.Type_Id = definition.TypeId;
                    }
                }
                if( otherCount > 1 )
                {
                    hotList.SubFilterEnd();
                }
                hotList.SubFilterEnd();
            }
            if( annualCount > 0 && otherCount > 0 )
            {
                hotList.SubFilterEnd();
            }

            // Every existing activity is indexed by type id, then by client id plus a separator
            // plus contact number, and stores the first ten characters of its schedule date.
            if( hotList.Select( 0 ) )
            {
                do
                {
                    UdfDateValue activity = new UdfDateValue();
                    activity.ClientId = hotList.Client_Id;
                    activity.ContactNumber = hotList.Contact_Number;
                    activity.Date = hotList.Schedule_Date.Substring( 0, 10 );
                    string entryKey = activity.ClientId + ar.coe(25267) + activity.ContactNumber.ToString();
                    if( !existing.ContainsKey( hotList.Type_Id ) )
                    {
                        existing[hotList.Type_Id] = new Dictionary<string, List<UdfDateValue>>();
                    }
                    Dictionary<string, List<UdfDateValue>> byEntry = existing[hotList.Type_Id];
                    if( !byEntry.ContainsKey( entryKey ) )
                    {
                        byEntry.Add( entryKey, new List<UdfDateValue>() );
                    }
                    byEntry[entryKey].Add( activity );
                } while( hotList.GetNext() );
                hotList.EndSelect();
            }

            foreach( UdfDateDefinition definition in definitions )
            {
                if( null == m_udfValues )
                {
                    // Created lazily and kept in the field, so later calls reuse it.
                    m_udfValues = m_pMaHost.CreateObject( ar.coe(7443), m_sLoginString ) as BridaTix.IUDFValuesTbl;
                }
                m_udfValues.Clear();
                m_udfValues.Type_Id = definition.TypeId;
                if( definition.IsAnnual )
                {
                    // wrapsYear is true when the end's month and day fall before the start's month
                    // and day, as in a range from the 20th of December to the 10th of January.
                    bool wrapsYear = rangeEnd.Month < rangeStart.Month
                        || ( rangeEnd.Month == rangeStart.Month && rangeEnd.Day < rangeStart.Day );
                    // Within one year the filter is a single month-day range. One year apart with
                    // a wrap, it is two ranges in a false group, bounded by the constants held in
                    // yearEnd and yearStart. Any other span sets no range, so every value of the
                    // type is read and the year loop below filters them.
                    if( rangeStart.Year == rangeEnd.Year )
                    {
                        string fromDay = string.Format( ar.coe(72314), rangeStart.Month, rangeStart.Day );
                        string toDay = string.Format( ar.coe(72314), rangeEnd.Month, rangeEnd.Day );
                        m_udfValues.SetRange( ar.coe(72199), fromDay, toDay );
                    }
                    else if( rangeStart.Year + 1 == rangeEnd.Year && wrapsYear )
                    {
                        string fromDay = string.Format( ar.coe(72314), rangeStart.Month, rangeStart.Day );
                        string yearEnd = ar.coe(72214);
                        string yearStart = ar.coe(72219);
                        string toDay = string.Format( ar.coe(72314), rangeEnd.Month, rangeEnd.Day );
                        m_udfValues.SubFilterStart( false, false );
                        m_udfValues.SetRange( ar.coe(72199), fromDay, yearEnd );
                        m_udfValues.SetRange( ar.coe(72199), yearStart, toDay );
                        m_udfValues.SubFilterEnd();
                    }
                }
                else
                {
                    // Non-annual values are filtered on their full date within the range.
                    m_udfValues.SetRange( ar.coe(7262), rangeStart, rangeEnd );
                }
                if( !m_udfValues.Select( 0 ) )
                {
                    continue;
                }

                // Keeps every value, and counts distinct client and contact pairs in entryCount
                // for the existence check.
                Dictionary<string, HashSet<int>> entriesWithValue = new Dictionary<string, HashSet<int>>();
                List<UdfDateValue> values = new List<UdfDateValue>();
                int entryCount = 0;
                do
                {
                    // A row whose date string is shorter than ten characters makes Substring
                    // throw; the catch skips that row.
                    try
                    {
                        UdfDateValue value = new UdfDateValue();
                        value.ClientId = m_udfValues.Client_Id;
                        value.ContactNumber = m_udfValues.Contact_Number;
                        value.Date = m_udfValues.DateCol.Substring( 0, 10 );
                        values.Add( value );
                        if( !entriesWithValue.ContainsKey( value.ClientId ) )
                        {
                            entriesWithValue.Add( value.ClientId, new HashSet<int>() );
                        }
                        HashSet<int> numbers = entriesWithValue[value.ClientId];
                        if( !numbers.Contains( value.ContactNumber ) )
                        {
                            numbers.Add( value.ContactNumber );
                            entryCount++;
                        }
                    }
                    catch( Exception )
                    {
                    }
                } while( m_udfValues.GetNext() );
                m_udfValues.EndSelect();

                //
                // keep only the entries that still exist in the address book
                //
                Dictionary<string, HashSet<int>> existingEntries = new Dictionary<string, HashSet<int>>();
                // The address book is queried only for entries that carry a value, with one true
                // group per pair, wrapped in a false group when there is more than one. Pairs not
                // returned are dropped by the check below, so values of removed entries create
                // nothing.
                if( entryCount > 0 )
                {
                    BridaTix.IAccount account = m_pMaHost.CreateObject( ar.coe(52448), m_sLoginString ) as BridaTix.IAccount;
                    account.Clear();
                    if( entryCount > 1 )
                    {
                        account.SubFilterStart( false, false );
                    }
                    foreach( string clientId in entriesWithValue.Keys )
                    {
                        foreach( int contactNumber in entriesWithValue[clientId] )
                        {
                            account.SubFilterStart( true, false );
                            account.Client_Id = clientId;
                            account.Contact_Number = contactNumber;
                            account.SubFilterEnd();
                        }
                    }
                    if( entryCount > 1 )
                    {
                        account.SubFilterEnd();
                    }
                    if( account.Select( 0 ) )
                    {
                        do
                        {
                            string clientId = account.Client_Id;
                            int contactNumber = account.Contact_Number;
                            if( !existingEntries.ContainsKey( clientId ) )
                            {
                                existingEntries.Add( clientId, new HashSet<int>() );
                            }
                            HashSet<int> numbers = existingEntries[clientId];
                            if( !numbers.Contains( contactNumber ) )
                            {
                                numbers.Add( contactNumber );
                            }
                        } while( account.GetNext() );
                    }
                    MxAccess.ReleaseComObject( account );
                }

                foreach( UdfDateValue value in values )
                {
                    if( !existingEntries.ContainsKey( value.ClientId ) || !existingEntries[value.ClientId].Contains( value.ContactNumber ) )
                    {
                        continue;
                    }
                    string entryKey = value.ClientId + ar.coe(25267) + value.ContactNumber.ToString();

                    if( definition.IsAnnual )
                    {
                        // The cap is counted per value, across the years from the start year to
                        // the end year.
                        int remaining = maxAnnualOccurrences;
                        for( int year = rangeStart.Year; year <= rangeEnd.Year && remaining > 0; year++ )
                        {
                            // Keeps everything after the first four characters, the year in a
                            // year-first date, and puts each range year in front of it.
                            string monthDay = value.Date.Substring( 4 );
                            string scheduleDate = year.ToString() + monthDay;
                            bool afterStart = true;
                            bool validDate = false;
                            DateTime occurrence = DateTime.Now;
                            try
                            {
                                occurrence = Convert.ToDateTime( scheduleDate );
                                validDate = true;
                            }
                            catch( Exception )
                            {
                                // If the date is invalid and the month-day part starts with the
                                // given prefix, a fixed replacement month-day is used. Any other
                                // failure skips that year without using up the cap.
                                if( monthDay.StartsWith( ar.coe(72224) ) )
                                {
                                    scheduleDate = year.ToString() + ar.coe(72231);
                                    occurrence = Convert.ToDateTime( scheduleDate );
                                    validDate = true;
                                }
                            }
                            if( !validDate )
                            {
                                continue;
                            }
                            // Occurrences before the start in the start year and after the end in
                            // the end year are skipped.
                            if( occurrence.Year == rangeStart.Year
                                && ( occurrence.Month < rangeStart.Month || occurrence.Month == rangeStart.Month && occurrence.Day < rangeStart.Day ) )
                            {
                                afterStart = false;
                            }
                            if( occurrence.Year == rangeEnd.Year
                                && ( occurrence.Month > rangeEnd.Month || occurrence.Month == rangeEnd.Month && occurrence.Day > rangeEnd.Day ) )
                            {
                                continue;
                            }
                            if( !afterStart )
                            {
                                continue;
                            }
                            // Counted before the existence check, so an occurrence that is already
                            // scheduled still uses up one of the five.
                            remaining--;
                            bool alreadyScheduled = false;
                            if( existing.ContainsKey( definition.TypeId ) )
                            {
                                Dictionary<string, List<UdfDateValue>> byEntry = existing[definition.TypeId];
                                if( byEntry.ContainsKey( entryKey ) )
                                {
                                    foreach( UdfDateValue scheduled in byEntry[entryKey] )
                                    {
                                        // The comparison is done on text, against the first ten
                                        // characters stored for the existing activities.
                                        if( scheduled.Date == scheduleDate )
                                        {
                                            alreadyScheduled = true;
                                        }
                                    }
                                }
                            }
                            if( alreadyScheduled )
                            {
                                continue;
                            }
                            // The new activity carries the same date in all four date fields,
                            // entry type 3, the field description as text, TaskFlags 1, and an
                            // empty priority and opportunity id.
                            hotList.Clear();
                            hotList.Schedule_Date = scheduleDate;
                            hotList.Type_Id = definition.TypeId;
                            hotList.Client_Id = value.ClientId;
                            hotList.Contact_Number = value.ContactNumber;
                            hotList.Entry_Type = 3;
                            hotList.Original_Date = scheduleDate;
                            hotList.Lead_Date = scheduleDate;
                            hotList.End_Date = scheduleDate;
                            hotList.Text = definition.Description;
                            hotList.TaskFlags = 1;
                            hotList.Priority = "";
                            hotList.Opp_Id = "";
                            hotList.Insert();
                        }
                        // Ends the annual handling for this value, so the one-time path below is
                        // skipped.
                        continue;
                    }

                    // A non-annual value is scheduled once on its own date, unless an activity of
                    // the same type and entry already has that date.
                    string valueDate = value.Date;
                    bool found = false;
                    if( existing.ContainsKey( definition.TypeId ) )
                    {
                        Dictionary<string, List<UdfDateValue>> byEntry = existing[definition.TypeId];
                        if( byEntry.ContainsKey( entryKey ) )
                        {
                            foreach( UdfDateValue scheduled in byEntry[entryKey] )
                            {
                                if( scheduled.Date == valueDate )
                                {
                                    found = true;
                                }
                            }
                        }
                    }
                    if( found )
                    {
                        continue;
                    }
                    hotList.Clear();
                    hotList.Schedule_Date = valueDate;
                    hotList.Type_Id = definition.TypeId;
                    hotList.Client_Id = value.ClientId;
                    hotList.Contact_Number = value.ContactNumber;
                    hotList.Entry_Type = 3;
                    hotList.Original_Date = valueDate;
                    hotList.Lead_Date = valueDate;
                    hotList.End_Date = valueDate;
                    hotList.Text = definition.Description;
                    hotList.TaskFlags = 1;
                    hotList.Priority = "";
                    hotList.Opp_Id = "";
                    hotList.Insert();
                }
            }

            if( null != hotList )
            {
                // Releases the hot-list object created in this call; the shared m_hotList is not
                // touched here.
                MxAccess.ReleaseComObject( hotList );
            }
        }
        #endregion
    }
}
