/*
 * Reads and writes opportunity-related records through COM objects made from m_pMaHost with the
 * login string m_sLoginString. The records are partner and competitor links, strategies with their
 * steps and tasks, stages, completion reasons and a per-user key field setting. Link work goes
 * through a fresh AbEntryAccess with a link type constant. Overloads taking an Opportunity or
 * AbEntry reduce them to key strings and forward to the string-keyed forms; the forms that take an
 * Opportunity plus a key string also stamp owner fields and log the change. Most searches follow
 * one sequence: Clear, set filter properties, Select(0), read the row or loop with GetNext,
 * EndSelect, then release the COM object.
 */
using System;
using System.Collections;
using BridaTix;
using Valraria;
using System.Runtime.InteropServices;
using System.Resources;

namespace Valraria.Data
{
    public partial class OpportunityAccess : MxAbAccessFiscal
    {
        // Adds a partner link to the opportunity specified be sParentKey
        // The partner is the second argument
        public void AddPartnerLink(string sParentKey, AbEntry pPartner, [MarshalAs(UnmanagedType.U1)] bool bReplace, string sDescription)
        {
            // Only the partner's key is passed on and no other field of pPartner is read; a null
            // pPartner throws before any link work starts.
            AddPartnerLink(sParentKey, pPartner.m_key.ToString(), bReplace, sDescription);
        }

        // Adds a link between the opportunity pOpportunity and the 
        // specified partner.
        // The partner is the second argument
        public void AddPartnerLink(Opportunity pOpportunity, AbEntry pPartner, [MarshalAs(UnmanagedType.U1)] bool bReplace, string sDescription)
        {
            // Both entities are reduced to key strings, so this overload does the same work as the
            // string-keyed AddPartnerLink and stamps no owner fields on pOpportunity.
            string partnerKey = pPartner.m_key.ToString();
            this.AddPartnerLink(pOpportunity.m_key.ToString(), partnerKey, bReplace, sDescription);
        }

        // Removes a link between the opportunity pOpportunity and the 
        // partner identified by the sPartnerKey argument.
        public void DeletePartnerLink(string pParentKey, string sPartnerKey)
        {
            // A new AbEntryAccess is built on each call from the same host and login, and the
            // partner link type constant picks which kind of link between the two keys DeleteLink
            // removes.
            AbEntryAccess ac = new AbEntryAccess(m_pMaHost, m_sLoginString);
            ac.DeleteLink(pParentKey, sPartnerKey, (int)OppLinkType.CPASS_LINK_TYPE_PARTNER);
        }

        // Removes the link between the specified partner (identified 
        // by sPartnerKey) and opportunity.
        public void DeletePartnerLink(Opportunity pOpportunity, string sPartnerKey)
        {
            // The resource set is loaded from this class's assembly and handed to GetStringValue
            // to build the text that LogChangedContact records.
            ResourceManager rm = new ResourceManager("ValrariaWebAccess.resources.SharedResources", this.GetType().Assembly);
            // The owner address book of the current connection and the logged-in user are stamped
            // on pOpportunity before the change is logged.
            pOpportunity.OwnerAddressBook = MxAbObject.GetAddressBookKeyFromConnectionId(m_pMaHost, m_sLoginString);
            pOpportunity.OwnerAddressBookUserId = GetLoggedInUserId();

            AbEntryAccess ac = new AbEntryAccess(m_pMaHost, m_sLoginString);
            // The change is logged before DeleteLink runs and whatever its outcome, since
            // DeleteLink's result is not checked; AddCompetitorLink by contrast logs only after
            // CreateLink reports success.
            LogChangedContact(pOpportunity, sPartnerKey, pOpportunity.GetStringValue(rm, "OppPartnerLinkUnlink"));
            ac.DeleteLink(pOpportunity.m_key.ToString(), sPartnerKey, (int)OppLinkType.CPASS_LINK_TYPE_PARTNER);
        }

        /// <summary>
        /// Forwards only the partner's key to the string overload, so nothing is logged and no
        /// owner fields are set on this path.
        /// </summary>
        public void DeletePartnerLink(string sParentKey, AbEntry pPartner)
        {
            this.DeletePartnerLink(sParentKey, pPartner.m_key.ToString());
        }

        /// <summary>
        /// Goes through the string-keyed DeletePartnerLink, so unlike the Opportunity-and-string
        /// overload it stamps no owner fields and logs nothing.
        /// </summary>
        public void DeletePartnerLink(Opportunity pOpportunity, AbEntry pPartner)
        {
            string sPartnerKey = pPartner.m_key.ToString();
            this.DeletePartnerLink(pOpportunity.m_key.ToString(), sPartnerKey);
        }

        /// <summary>
        /// The key type is checked outside the try block, so a non-strategy key still throws
        /// MxKeyTypeException, while any failure while parsing the value or reading steps yields 0.
        /// </summary>
        public int ReadOpportunityStepCount(string sStrategyKey)
        {
            int iStepCount;

            MxKey strategyKey = new MxKey(sStrategyKey);
            if (!strategyKey.IsForObject("strategy"))
                throw new MxKeyTypeException(sStrategyKey);

            try
            {
                // Example: a strategy key whose Value is not numeric makes Int32.Parse throw
                // FormatException, which the catch turns into 0, the same answer as a strategy
                // with no steps.
                SortedList stepList = this.ReadStepIds(Int32.Parse(strategyKey.Value));
                iStepCount = stepList.Values.Count;
            }
            catch (Exception)
            {
                iStepCount = 0;
            }


            return (iStepCount);
        }

        // Check the the opporunity is scheduled
        [return: MarshalAs(UnmanagedType.U1)]
        public bool ReadIsOpportunityScheduled(string sOpportunityKey)
        {
            // Returns true as soon as Select(0) finds at least one O2S-type link row for the
            // opportunity; no row fields are read.
            bool bRet = false;

            MxKey opportKey = new MxKey(sOpportunityKey);
            if (!opportKey.IsForObject("opp"))
                throw new MxKeyTypeException(sOpportunityKey);

            try
            {
                // The shared m_oppLink object keeps filters from earlier calls, so it is cleared both
                // before the search is set up and after it ends.
                m_oppLink.Clear();

                m_oppLink.SetEnumValue("opp_link_type", "O2S_LINK_TYPE");
                // The opportunity id comes from the key's Value1, whereas the strategy methods
                // parse Value.
                m_oppLink.Opp_Id = opportKey.Value1;
                if (m_oppLink.Select(0))
                {
                    bRet = true;
                    // EndSelect runs only when Select succeeded, closing the search opened for the
                    // first row.
                    m_oppLink.EndSelect();
                }
                m_oppLink.Clear();
            }
            catch (Exception)
            {
                // Any exception, including one raised by the link object, is reported as not
                // scheduled instead of being passed on.
                bRet = false;
            }

            return (bRet);
        }


        /// <summary>
        /// Turns the two flags into the status filter handed to ReadOptionList for the opportunity
        /// strategy option list.
        /// </summary>
        public OptionList ReadLibraryOpportunityStrategyList([MarshalAs(UnmanagedType.U1)] bool bWithSteps, [MarshalAs(UnmanagedType.U1)] bool bWithoutSteps)
        {
            OptionList optList = new OptionList();
            OptionAccess optAccess = new OptionAccess(m_pMaHost, m_sLoginString);

            int iStatusType;
            // Mapping: both true gives 0, steps only gives 2, without-steps only gives 1, and both
            // false gives 3; for example bWithSteps true and bWithoutSteps false selects status
            // type 2.
            if (bWithSteps && bWithoutSteps)
                iStatusType = 0;
            else if (bWithSteps && !bWithoutSteps)
                iStatusType = 2;
            else if (!bWithSteps && bWithoutSteps)
                iStatusType = 1;
            else
                iStatusType = 3;
            optAccess.ReadOptionList(optList, Convert.ToInt32(OptionListID.OPTIONLIST_OPP_STRATEGY), iStatusType);


            return (optList);
        }


        // Returns the competitors of the opportunity having the key sParentKey.
        // The list will contain a description which should be used instead
        // of any description contained in the AbEntry objects returned in AbEntryList.
        public AbEntryList ReadCompetitorList(string sParentKey, ref Hashtable arrDescriptions)
        {
            // arrDescriptions is passed by ref, so ReadLinkedList may fill it or assign a new
            // table to the caller's variable; the competitor link type limits the read to
            // competitor links.
            return ((new AbEntryAccess(m_pMaHost, m_sLoginString)).ReadLinkedList(sParentKey, (int)OppLinkType.CPASS_LINK_TYPE_COMPETITOR, ref arrDescriptions));
        }

        // Returns the list of competitors for the the specified opportunity.
        // The description of the list element should be used instead
        // of any description contained in the AbEntry objects returned in AbEntryList.
        public AbEntryList ReadCompetitorList(Opportunity pOpportunity, ref Hashtable arrDescriptions)
        {
            string sParentKey = pOpportunity.m_key.ToString();
            return (ReadCompetitorList(sParentKey, ref arrDescriptions));
        }

        // Adds a competitor link to the opportunity specified be pParentKey
        // The competitor is the second argument
        public void AddCompetitorLink(string pParentKey, string sCompetitorKey, [MarshalAs(UnmanagedType.U1)] bool bReplace, string sDescription)
        {
            // CreateLink's boolean result is discarded, and no owner fields are stamped or changes
            // logged; bReplace and sDescription go straight through.
            AbEntryAccess ac = new AbEntryAccess(m_pMaHost, m_sLoginString);
            ac.CreateLink(pParentKey, sCompetitorKey, bReplace, (int)OppLinkType.CPASS_LINK_TYPE_COMPETITOR, sDescription);
        }

        // Adds a link between the opportunity pOpportunity and the 
        // specified competitor.
        // The competitor is the second argument
        public void AddCompetitorLink(Opportunity pOpportunity, string sCompetitorKey, [MarshalAs(UnmanagedType.U1)] bool bReplace, string sDescription)
        {
            // The resource set supplies the text logged below through GetStringValue, using the
            // same resource key as DeleteCompetitorLink.
            ResourceManager rm = new ResourceManager("ValrariaWebAccess.resources.SharedResources", this.GetType().Assembly);
            pOpportunity.OwnerAddressBook = MxAbObject.GetAddressBookKeyFromConnectionId(m_pMaHost, m_sLoginString);
            pOpportunity.OwnerAddressBookUserId = GetLoggedInUserId();

            AbEntryAccess ac = new AbEntryAccess(m_pMaHost, m_sLoginString);

            // The change is logged only when CreateLink returns true, so a link that fails to be
            // created leaves no log entry.
            if (ac.CreateLink(pOpportunity.m_key.ToString(), sCompetitorKey, bReplace, (int)OppLinkType.CPASS_LINK_TYPE_COMPETITOR, sDescription))
                LogChangedContact(pOpportunity, sCompetitorKey, pOpportunity.GetStringValue(rm, "OppCompetitorLinkUnlink"));
        }

        public void AddCompetitorLink(string sParentKey, AbEntry pCompetitor, [MarshalAs(UnmanagedType.U1)] bool bReplace, string sDescription)
        {
            // Forwards the competitor's key to the string overload, so this path logs nothing.
            this.AddCompetitorLink(sParentKey, pCompetitor.m_key.ToString(), bReplace, sDescription);
        }

        // Adds a link between the opportunity pOpportunity and the 
        // specified competitor.
        public void AddCompetitorLink(Opportunity pOpportunity, AbEntry pCompetitor, [MarshalAs(UnmanagedType.U1)] bool bReplace, string sDescription)
        {
            // The local is named sPartnerKey but holds the competitor's key; the call goes to the
            // string-keyed overload, which neither logs nor stamps owner fields.
            string sPartnerKey = pCompetitor.m_key.ToString();
            this.AddCompetitorLink(pOpportunity.m_key.ToString(), sPartnerKey, bReplace, sDescription);
        }

        // Removes a link between the opportunity pParentKey and the 
        // competitor identified by the sCompetitorKey argument.
        public void DeleteCompetitorLink(string pParentKey, string sCompetitorKey)
        {
            // Same as the partner delete but with the competitor link type, so a partner link
            // between the same two keys is not touched.
            AbEntryAccess ac = new AbEntryAccess(m_pMaHost, m_sLoginString);
            ac.DeleteLink(pParentKey, sCompetitorKey, (int)OppLinkType.CPASS_LINK_TYPE_COMPETITOR);
        }

        // Removes the link between the specified competitor (identified 
        // by sCompetitorKey) and opportunity.
        public void DeleteCompetitorLink(Opportunity pOpportunity, string sCompetitorKey)
        {
            ResourceManager rm = new ResourceManager("ValrariaWebAccess.resources.SharedResources", this.GetType().Assembly);
            pOpportunity.OwnerAddressBook = MxAbObject.GetAddressBookKeyFromConnectionId(m_pMaHost, m_sLoginString);
            pOpportunity.OwnerAddressBookUserId = GetLoggedInUserId();

            AbEntryAccess ac = new AbEntryAccess(m_pMaHost, m_sLoginString);
            // As with partners, logging comes before DeleteLink and does not depend on its result.
            LogChangedContact(pOpportunity, sCompetitorKey, pOpportunity.GetStringValue(rm, "OppCompetitorLinkUnlink"));
            ac.DeleteLink(pOpportunity.m_key.ToString(), sCompetitorKey, (int)OppLinkType.CPASS_LINK_TYPE_COMPETITOR);
        }

        public void DeleteCompetitorLink(string sParentKey, AbEntry pCompetitor)
        {
            // Reduces the competitor to its key and forwards, with no logging on this path.
            this.DeleteCompetitorLink(sParentKey, pCompetitor.m_key.ToString());
        }

        public void DeleteCompetitorLink(Opportunity pOpportunity, AbEntry pCompetitor)
        {
            // Both sides become key strings and go to the string-keyed delete, so owner fields and
            // the change log are left alone.
            string sCompetitorKey = pCompetitor.m_key.ToString();
            this.DeleteCompetitorLink(pOpportunity.m_key.ToString(), sCompetitorKey);
        }




        public AbEntryList ReadFullCompetitorList( string parentKey, ref Hashtable arrDescs )
        {
            // Passes the fixed value 8 to ReadPartnerEntries, which ReadFullPartnerList calls with
            // 20; descriptions come back through arrDescs by ref.
            return ReadPartnerEntries(parentKey, 8, ref arrDescs ); 
        }



        public AbEntryList ReadFullPartnerList( string parentKey, ref Hashtable arrDescs )
        {
            return ReadPartnerEntries(parentKey, 20, ref arrDescs ); 
        }





        /// <summary>
        /// Both the minimum and maximum of weighted_rating_num are set to score, so the range
        /// narrows to that single value; null is returned when no stage matches.
        /// </summary>
        public string GetOpportunityStageName( int score )
        {
            string stageName = null;

            IOppRating pRating = m_pMaHost.CreateObject( "MAOppRating.OppRating", m_sLoginString ) as BridaTix.IOppRating;
            pRating.Clear();

            pRating.Type = ( int )OppRatingType.OPP_RATING;
            // Example: score 40 sets both bounds to "40"; if several stages qualify, the order_id
            // sort decides which one is first, and only the first row's Name is read.
            pRating.SetMinValue( "weighted_rating_num", Convert.ToString( score ), true );
            pRating.SetMaxValue( "weighted_rating_num", Convert.ToString( score ), true );
            pRating.SetSortOrder( "order_id" );

            if ( pRating.Select( 0 ) )
            {
                stageName = pRating.Name;
                pRating.EndSelect();
            }

            // The COM object is released on both the found and not-found paths before returning.
            MxAccess.ReleaseComObject( pRating );

            return ( stageName );
        }


        

        public string ReadReasonNameFromId( int reasonId )
        {
            // Looks up one rating row by OppRating_Id and returns its Name, or null when Select
            // finds nothing.
            IOppRating pReason = m_pMaHost.CreateObject( "MAOppRating.OppRating", m_sLoginString ) as BridaTix.IOppRating;
			string reasonName = null;
 
			pReason.Clear();
			pReason.OppRating_Id = reasonId;
			// The four Type values set between SubFilterStart and SubFilterEnd are the same 10,
			// 11, 12 and 16 that GetReasonListForStatus assigns for won, lost, cancelled and
			// dormant.
			pReason.SubFilterStart( false, false );
			  pReason.Type = 10;
			  pReason.Type = 11;
			  pReason.Type = 12;
			  pReason.Type = 16;
			pReason.SubFilterEnd();

			  if ( pReason.Select( 0 ) )
              {
                  reasonName = pReason.Name;
                  pReason.EndSelect();
              }

              MxAccess.ReleaseComObject( pReason );
			  return ( reasonName );
        }


        // Read all of the opportunity properties given the extension
        public OpportunityStrategy ReadOpportunityStrategy(string sOpportunityKey)
        {
            OpportunityStrategy pOppStrategy = null;

            pOppStrategy = new OpportunityStrategy();

            // Only opportunity keys are accepted; the opportunity id is taken from Value1.
            MxKey opportKey = new MxKey(sOpportunityKey);
            if (!opportKey.IsForObject("opp"))
                throw new MxKeyTypeException(sOpportunityKey);

            // The shared m_oppSearcher object is cleared before and after the search, so leftover filters
            // neither affect this search nor carry into later calls.
            this.m_oppSearcher.Clear();

            // Starts at -1, so an opportunity that cannot be found falls into the same check below
            // as one whose strategy id is below 1.
            int iStrategyId = -1;
            this.m_oppSearcher.Opp_Id = opportKey.Value1;
            if (this.m_oppSearcher.Select(0))
            {
                iStrategyId = this.m_oppSearcher.Strategy_Id;
                this.m_oppSearcher.EndSelect();
            }
            this.m_oppSearcher.Clear();

            // A missing opportunity and an opportunity without a strategy id of 1 or more both
            // raise MxOpportunityUsingStrategyException.
            if (iStrategyId < 1)
                throw new MxOpportunityUsingStrategyException();

            // The strategy is read as a library strategy using the id found on the opportunity.
            IStrategy pStrategyIntf = m_pMaHost.CreateObject( "MAStrategy.Strategy", m_sLoginString) as BridaTix.IStrategy;
            pStrategyIntf.Strat_Type = ( int )StrategyType.STRATEGYTYPE_LIBRARY;
            pStrategyIntf.Strategy_Id = iStrategyId;
            if (pStrategyIntf.Select(0))
            {
                // B_Read_Record copies the selected row into pOppStrategy before the search ends
                // and the COM object is released; the child lists below are read with
                // pOppStrategy's key, so this call must come first.
                pOppStrategy.B_Read_Record(pStrategyIntf);
                pStrategyIntf.EndSelect();
                pStrategyIntf.Clear();
                MxAccess.ReleaseComObject( pStrategyIntf );

                // Success factors, roles and steps are read with both the strategy key and the
                // opportunity key, unlike ReadLibraryOpportunityStrategy, which passes the
                // strategy key alone.
                pOppStrategy.SuccessFactors = this.ReadOpportunitySuccessFactorList(pOppStrategy.m_key.ToString(), sOpportunityKey);
                pOppStrategy.Roles = ReadOpportunityRoleList(pOppStrategy.m_key.ToString(), sOpportunityKey);
                pOppStrategy.Steps = ReadOpportunityStepList(pOppStrategy.m_key.ToString(), sOpportunityKey);

                // Tasks of the opportunity are linked into Steps by ref, so Steps must already be
                // loaded; AttachStepActivityRoles then gets the whole strategy by ref together
                // with the opportunity id.
                TaskList ctlSteps = ReadOpportunityTasks( sOpportunityKey );
                LinkStepTasks( ref pOppStrategy.Steps, ctlSteps );

                this.AttachStepActivityRoles(ref pOppStrategy, opportKey.Value1);
            }
            else
            {
                // Event code 2007 from the failed Select becomes
                // MxOpportunityUsingStrategyException; any other failure becomes
                // MxMaAccessReadException carrying the object's last event text.
                if (2007 == pStrategyIntf.GetLastEventCode())
                    throw new MxOpportunityUsingStrategyException();

                throw new MxMaAccessReadException(pStrategyIntf.GetLastEventDesc());
            }

            // Runs after every child list, task link and activity role is in place, so the
            // recalculation sees the complete strategy.
            pOppStrategy.ReweightAndRecalculate();

            return (pOppStrategy);
        }

        
        // Read all of the opportunity properties given the extension
        public OpportunityStrategy ReadLibraryOpportunityStrategy(string sStrategyKey)
        {
            // Same read as ReadOpportunityStrategy but from a strategy key with no opportunity: no
            // tasks are linked, no activity roles are attached, and the child lists use the
            // strategy key alone.
            OpportunityStrategy pOppStrategy = new OpportunityStrategy();

            MxKey strategyKey = new MxKey(sStrategyKey);
            if (!strategyKey.IsForObject("strategy"))
                throw new MxKeyTypeException(sStrategyKey);

            IStrategy pStrategyIntf = m_pMaHost.CreateObject( "MAStrategy.Strategy", m_sLoginString) as BridaTix.IStrategy;
            pStrategyIntf.Strat_Type = ( int )StrategyType.STRATEGYTYPE_LIBRARY;
            // Int32.Parse throws if the key value is not a number, and unlike
            // ReadOpportunityStepCount that exception is not caught here.
            pStrategyIntf.Strategy_Id = Int32.Parse(strategyKey.Value);
            if (pStrategyIntf.Select(0))
            {
                pOppStrategy.B_Read_Record(pStrategyIntf);
                pStrategyIntf.EndSelect();
                pStrategyIntf.Clear();
                MxAccess.ReleaseComObject( pStrategyIntf );

                pOppStrategy.SuccessFactors = this.ReadOpportunitySuccessFactorList(pOppStrategy.m_key.ToString());
                pOppStrategy.Roles = ReadOpportunityRoleList(pOppStrategy.m_key.ToString());
                pOppStrategy.Steps = ReadOpportunityStepList(pOppStrategy.m_key.ToString());
            }
            else
            {
                if (2007 == pStrategyIntf.GetLastEventCode())
                    throw new MxOpportunityUsingStrategyException();

                throw new MxMaAccessReadException(pStrategyIntf.GetLastEventDesc());
            }
            pOppStrategy.ReweightAndRecalculate();

            return (pOppStrategy);
        }



        public OptionList GetReasonListForStatus( int status )
        {
            OptionList reasonList = new OptionList();
            OptionAccess optAccess = new OptionAccess( m_pMaHost, m_sLoginString );

            string sVariable = "step_id";

            // Builds an integer field descriptor named step_id, bounded to -1000000 through
            // 1000000 and tied exclusively to the completion reason option list; ReadList then
            // returns the options for the chosen status.
            MxInteger intAccess = new MxInteger( sVariable, sVariable, -1000000, 1000000, true ) as MxInteger;
            intAccess.m_iOptionListId = Convert.ToInt32( OptionListID.OPTIONLIST_OPPREASON );
            intAccess.m_bOptionListExclusive = true;

            // Example: OST_LOST sets the list variable to 11, the same value
            // ReadOpportunityCompletionReasonList treats as lose; a status outside the four cases
            // leaves m_iOptionListVariable as the MxInteger constructor set it.
            switch ( ( OppStatusType )status )
            {
                case OppStatusType.OST_WON:   // win
                    intAccess.m_iOptionListVariable = 10;
                    break;

                case OppStatusType.OST_LOST:   // lose
                    intAccess.m_iOptionListVariable = 11;
                    break;

                case OppStatusType.OST_CANCELLED:   // inactive
                    intAccess.m_iOptionListVariable = 12;
                    break;

                case OppStatusType.OST_DORMANT:   // dormant
                    intAccess.m_iOptionListVariable = 16;
                    break;
            }

            reasonList = optAccess.ReadList( intAccess );

            return ( reasonList );
        }



        // Read all of the completion reasons for a specific status type
        public OpportunityCompletionReasonList ReadOpportunityCompletionReasonList( int StatusId )
        {
            IOMSObject pIntf;
            // Only status ids 10, 11, 12 and 16 are searched, and their four branches run the same
            // steps; any other id returns an empty list without creating a COM object.
            OpportunityCompletionReasonList respList = new OpportunityCompletionReasonList();

            // based on the type of status the apporopiate completion reason searching should appear
            switch ( StatusId )
            {
                case 10:   // win

                    pIntf = m_pMaHost.CreateObject( "MAOMSObject.OMSObject", m_sLoginString) as BridaTix.IOMSObject;
                    pIntf.Clear();
                    // Type limits rows to the requested status, and the order_id sort fixes the
                    // order in which reasons are added.
                    pIntf.Type = StatusId;
                    pIntf.SetSortOrder("order_id");
                    if (pIntf.Select(0))
                    {
                        do
                        {
                            // Each reason is built with the current row's Type before
                            // PopulateFields fills the rest from the same row.
                            OpportunityCompletionReason cReason = new OpportunityCompletionReason( pIntf.Type );
                            // Rows that PopulateFields rejects are skipped instead of added, so
                            // the list can be shorter than the number of rows selected.
                            if ( cReason.PopulateFields( pIntf ) )
                                respList.Add( cReason );
                        } while ( pIntf.GetNext() );
                        pIntf.EndSelect();
                    }
                    // Released whether or not any row was selected.
                    MxAccess.ReleaseComObject( pIntf );
                    break;

                case 11:   // lose

                    pIntf = m_pMaHost.CreateObject( "MAOMSObject.OMSObject", m_sLoginString) as BridaTix.IOMSObject;
                    pIntf.Clear();
                    pIntf.Type = StatusId;
                    pIntf.SetSortOrder("order_id");
                    if (pIntf.Select(0))
                    {
                        do
                        {
                            OpportunityCompletionReason cReason = new OpportunityCompletionReason( pIntf.Type );
                            if ( cReason.PopulateFields( pIntf ) )
                                respList.Add( cReason );
                        } while ( pIntf.GetNext() );
                        pIntf.EndSelect();
                    }
                    MxAccess.ReleaseComObject( pIntf );
                    break;

                case 12:    // inactive

                    pIntf = m_pMaHost.CreateObject( "MAOMSObject.OMSObject", m_sLoginString) as BridaTix.IOMSObject;
                    pIntf.Clear();
                    pIntf.Type = StatusId;
                    pIntf.SetSortOrder("order_id");
                    if (pIntf.Select(0))
                    {
                        do
                        {
                            OpportunityCompletionReason cReason = new OpportunityCompletionReason( pIntf.Type );
                            if ( cReason.PopulateFields( pIntf ) )
                                respList.Add( cReason );
                        } while ( pIntf.GetNext() );
                        pIntf.EndSelect();
                    }
                    MxAccess.ReleaseComObject( pIntf );
                    break;

                case 16:   // dormant

                    pIntf = m_pMaHost.CreateObject( "MAOMSObject.OMSObject", m_sLoginString) as BridaTix.IOMSObject;
                    pIntf.Clear();
                    pIntf.Type = StatusId;
                    pIntf.SetSortOrder("order_id");
                    if (pIntf.Select(0))
                    {
                        do
                        {
                            OpportunityCompletionReason cReason = new OpportunityCompletionReason( pIntf.Type );
                            if ( cReason.PopulateFields( pIntf ) )
                                respList.Add( cReason );
                        } while ( pIntf.GetNext() );
                        pIntf.EndSelect();
                    }
                    MxAccess.ReleaseComObject( pIntf );
                    break;

                default   :
                    break;
            }

            return respList;
        }





        // Inserts an opportunity completion reason object into the database
        public void InsertOpportunityCompletionReason( OpportunityCompletionReason pReason )
        {   
            // A null reason is ignored without error.
            if ( null != pReason )
            {
                IOMSObject pIntf = m_pMaHost.CreateObject( "MAOMSObject.OMSObject", m_sLoginString) as BridaTix.IOMSObject;

                pIntf.Clear();
                bool bDummy = false;
                // When PrepareForSave returns false nothing is inserted and no error is raised;
                // the flag written to bDummy is not used on this path.
                if ( pReason.PrepareForSave( pIntf, true, ref bDummy ) )
                {
                    // Set the object properties based on the properties that were read in
                    if ( !pIntf.Insert() )
                    {
                        throw new MxMaAccessInsertException( pIntf.GetLastEventDesc() );
                    }

                    // Reloads the reason from the record after the insert, so pReason reflects
                    // what the COM object now holds.
                    pReason.PopulateFields( pIntf );
                }
                pIntf.Clear();

                MxAccess.ReleaseComObject( pIntf );
            }
        }



        // Update an opportunity completion reason object in the database
        public void UpdateOpportunityCompletionReason( OpportunityCompletionReason pReason )
        {
            if ( null != pReason )
            {
                IOMSObject pIntf = m_pMaHost.CreateObject( "MAOMSObject.OMSObject", m_sLoginString) as BridaTix.IOMSObject;

                // clear the status type and get the value reason id
                // and try to select it
                pIntf.Clear();
                // The search filters Rec_Type and Dynamic_Strat to 0 and matches the reason id
                // through Step_Id; if no row is selected, the method returns without updating or
                // raising.
                pIntf.Rec_Type = 0;
                pIntf.Dynamic_Strat = 0;
                int iReasonId = pReason.OpportunityCompletionReasonId.m_iValue;
                pIntf.Step_Id = iReasonId;
                if (pIntf.Select(0))
                {
                    bool bDummy = false;
                    // A false PrepareForSave throws MxSaveObjectPropsException here, while the
                    // insert path skips silently.
                    if ( !pReason.PrepareForSave( pIntf, true, ref bDummy ) )
                        throw new MxSaveObjectPropsException();

                    // Update runs only when PrepareForSave set bDummy to true; otherwise the
                    // selected row is left as is, and an update failure throws
                    // MxMaAccessInsertException.
                    if ( bDummy )
                    {
                        // Set the object properties based on the properties that were read in
                        if ( !pIntf.Update() )
                        {
                            throw new MxMaAccessInsertException( pIntf.GetLastEventDesc() );
                        }

                        pReason.PopulateFields( pIntf );
                    }
                }
                pIntf.Clear();

                MxAccess.ReleaseComObject( pIntf );
            }
        }



        // Delete a specific opportunity completion reason from the database
        public void DeleteOpportunityCompletionReason( OpportunityCompletionReason pReason )
        {
            if ( null != pReason )
            {
                // Check to see if any pending opportunities using this completion reason
                if ( IsCompletionReasonActive( pReason  ) == true )
                {
                    return;
                }

                IOMSObject pIntf = m_pMaHost.CreateObject( "MAOMSObject.OMSObject", m_sLoginString) as BridaTix.IOMSObject;

                pIntf.Clear();
                pIntf.Rec_Type = 0;
                pIntf.Dynamic_Strat = 0;
            
                // setup search and if the reason exists step 1 forward to remove this object
                int iReasonId = pReason.OpportunityCompletionReasonId.m_iValue;
                // The search matches the status type as well as the reason id, so a reason whose
                // StatusId differs from the stored row's type is not found.
                int iStatusType = pReason.StatusId.m_iValue;
                pIntf.Type = iStatusType;
                pIntf.Step_Id = iReasonId;
                if (pIntf.Select(0))
                {
                    // Every selected row is deleted while advancing with GetNext; Delete's result
                    // is not checked.
                    do
                    {
                        pIntf.Delete();

                    } while ( pIntf.GetNext() );

                    pIntf.EndSelect();
                }
                else
                {
                    // A failed Select with event code 2007 counts as nothing to delete; any other
                    // code throws MxMaAccessReadException.
                    if (2007 != pIntf.GetLastEventCode())
                        throw new MxMaAccessReadException(pIntf.GetLastEventDesc());
                }
                pIntf.Clear();

                MxAccess.ReleaseComObject( pIntf );
            }
        }



        // Determines if the completion code is in use by an opportunity or not
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsCompletionReasonActive( string ReasonKey )
        {
            bool bRet = false;

            // The key must name an oppreason object, and its Value is parsed as the reason id,
            // throwing if it is not numeric.
            MxKey reasonKey = new MxKey(ReasonKey);
            if (!reasonKey.IsForObject("oppreason"))
                throw new MxKeyTypeException(ReasonKey);

            int iReasonId = Int32.Parse(reasonKey.Value);

            // The shared m_opportunity object is cleared before and after the search, so filters do not leak
            // between calls.
            m_opportunity.Clear();

            m_opportunity.Reason_Id = iReasonId;
            bRet = false;
            // Any opportunity carrying this Reason_Id makes the reason active; only existence is
            // tested.
            if ( m_opportunity.Select(0) )
            {
                bRet = true;
                m_opportunity.EndSelect();
            }

            m_opportunity.Clear();

            return ( bRet );
        }



        // Determines if the completion code is in use by an opportunity or not
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsCompletionReasonActive( OpportunityCompletionReason pReason )
        {
            // Same check as the string overload, but the id is read straight from pReason with no
            // key validation, and a null pReason throws when that id is read.
            m_opportunity.Clear();

            int iReasonId = pReason.OpportunityCompletionReasonId.m_iValue;
            m_opportunity.Reason_Id = iReasonId;
            bool bRet = false;
            if ( m_opportunity.Select( 0 ) )
            {
                bRet = true;
                m_opportunity.EndSelect();
            }

            m_opportunity.Clear();

            return ( bRet );
        }



        // Read all of the opportunity stages
        public OpportunityStageList ReadOpportunityStageList()
        {
            OpportunityStageList respList = new OpportunityStageList();

            // Reads every OPP_RATING row in order_id order; the list stays empty when Select finds
            // none.
            IOppRating pIntf = m_pMaHost.CreateObject( "MAOppRating.OppRating", m_sLoginString) as BridaTix.IOppRating;
            pIntf.Clear();
            pIntf.Type = ( int )OppRatingType.OPP_RATING;
            pIntf.SetSortOrder("order_id");
            if (pIntf.Select(0))
            {
                do
                {
                    OpportunityStage cReason = new OpportunityStage();
                    // Rows that PopulateFields rejects are left out of the list.
                    if ( cReason.PopulateFields( pIntf ) )
                        respList.Add( cReason );
                } while ( pIntf.GetNext() );
                pIntf.EndSelect();
            }
            MxAccess.ReleaseComObject( pIntf );

            return respList;
        }



        // Inserts an opportunity stage object into the database
        public void InsertOpportunityStage( OpportunityStage pStage )
        {   
            // Mirrors InsertOpportunityCompletionReason on the rating object: null is ignored, a
            // false PrepareForSave skips the insert silently, and an insert failure throws.
            if ( null != pStage )
            {
                IOppRating pIntf = m_pMaHost.CreateObject( "MAOppRating.OppRating", m_sLoginString) as BridaTix.IOppRating;

                pIntf.Clear();
                bool bDummy = false;
                if ( pStage.PrepareForSave( pIntf, true, ref bDummy ) )
                {
                    // Set the object properties based on the properties that were read in
                    if ( !pIntf.Insert() )
                    {
                        throw new MxMaAccessInsertException( pIntf.GetLastEventDesc() );
                    }

                    pStage.PopulateFields( pIntf );
                }
                pIntf.Clear();

                MxAccess.ReleaseComObject( pIntf );
            }
        }



        // Update an opportunity stage object in the database
        public void UpdateOpportunityStage( OpportunityStage pStage )
        {
            if ( null != pStage )
            {
                IOppRating pIntf = m_pMaHost.CreateObject( "MAOppRating.OppRating", m_sLoginString) as BridaTix.IOppRating;

                // clear the status type and get the value stage id
                // and try to select it
                pIntf.Clear();
                // Filters Strat_Type and Dynamic_Strat to 0 and selects the stage by OppRating_Id;
                // a stage that is not found is skipped silently.
                pIntf.Strat_Type = 0;
                pIntf.Dynamic_Strat = 0;
                int iStageId = pStage.OpportunityStageId.m_iValue;
                pIntf.OppRating_Id = iStageId;
                if (pIntf.Select(0))
                {
                    bool bDummy = false;
                    if ( !pStage.PrepareForSave( pIntf, true, ref bDummy ) )
                        throw new MxSaveObjectPropsException();

                    // Only a PrepareForSave that sets bDummy leads to Update and the reload
                    // through PopulateFields.
                    if ( bDummy )
                    {
                        // Set the object properties based on the properties that were read in
                        if ( !pIntf.Update() )
                        {
                            throw new MxMaAccessInsertException( pIntf.GetLastEventDesc() );
                        }

                        pStage.PopulateFields( pIntf );
                    }
                }
                pIntf.Clear();

                MxAccess.ReleaseComObject( pIntf );
            }
        }



        // Delete a specific opportunity stage from the database
        public void DeleteOpportunityStage( OpportunityStage pStage )
        {
            if ( null != pStage )
            {
                // Stages are deleted without the in-use check that
                // DeleteOpportunityCompletionReason applies to reasons.
                IOppRating pIntf = m_pMaHost.CreateObject( "MAOppRating.OppRating", m_sLoginString) as BridaTix.IOppRating;

                pIntf.Clear();
                pIntf.Strat_Type = 0;
                pIntf.Dynamic_Strat = 0;
            
                // setup search and if the rating object exists step 1 forward to remove this object
                pIntf.Type = (int)OppRatingType.OPP_RATING;
                // Matches both the OPP_RATING type and the stage id, then deletes every selected
                // row.
                int iStageId = pStage.OpportunityStageId.m_iValue;
                pIntf.OppRating_Id = iStageId;
                if (pIntf.Select(0))
                {
                    do
                    {
                        pIntf.Delete();

                    } while ( pIntf.GetNext() );

                    pIntf.EndSelect();
                }
                else
                {
                    // As with completion reasons, event code 2007 after a failed Select means
                    // nothing is deleted, and any other code throws.
                    if (2007 != pIntf.GetLastEventCode())
                        throw new MxMaAccessReadException(pIntf.GetLastEventDesc());
                }
                pIntf.Clear();

                MxAccess.ReleaseComObject( pIntf );
            }
        }



        // Return the opportunity key field lists used in drop downs
        public OptionList ReadKeyFieldListList( Opportunity pOppEntry, OptionAccess optAccess )
        {
            OptionList sFields = new OptionList();
            // pOppEntry only decides whether the list is read: null gives an empty OptionList, and
            // otherwise its contents are unused; optAccess comes from the caller and is not
            // checked for null.
            if ( null != pOppEntry )
            {
                sFields = optAccess.ReadOptionsForList( (int) OPTIONLIST_SYSTEM_IDS.OPTIONLIST_OPPLISTSETTING );
            }
            return sFields;
        }



        // Get the saved key field list from the config table by the task code mathing this task id
        public string ReadKeyFieldSettings()
        {
            string sKeyFields = "";

            // The per-user setting is a config row keyed by KeyFieldConfigKeyCode(), sub key "5"
            // and the logged-in user id as task code; SaveKeyFieldSettings searches for the same
            // row.
            string sConfigSearch = MxSearchString.MakeAND( 
                                           MxSearchString.MakeEQ( "config.key_code", 
                                                                   KeyFieldConfigKeyCode() ), 
                                           MxSearchString.MakeEQ( "config.subkey_code", 
                                                                   "5" ), 
                                           MxSearchString.MakeEQ( "config.task_code", 
                                                                   GetLoggedInUserId() ) );

            ConfigSettingAccess aObjSet = new ConfigSettingAccess( m_pMaHost, m_sLoginString );
            IEnumerator pListEnum = aObjSet.ReadList( sConfigSearch, 0 ).GetEnumerator();
            // Only the first matching row is read; no row, or a stored value of 0, returns an
            // empty string.
            if ( pListEnum.MoveNext() )
            {
                int iSrchValue = ( pListEnum.Current as Valraria.Data.ConfigSetting ).IntegerValue.m_iValue;
                if ( 0 == iSrchValue )
                    return "";

                // Example: a stored value of 12 yields an MxKey with ObjectName oplistsetting and
                // Value "12", returned in its string form.
                MxKey key = new MxKey();
                key.ObjectName = "oplistsetting";
                key.Value = Convert.ToString( iSrchValue );
                sKeyFields = key.ToString();

                aObjSet.Dispose();
            }

            return sKeyFields;
        }



        // Save the key field id that was passed in to the config table using task code as key
        public void SaveKeyFieldSettings( string sKeyFieldListKey )
        {
            // A null key saves nothing.
            if ( null != sKeyFieldListKey )
            {
                string sConfigSearch = MxSearchString.MakeAND( 
                                           MxSearchString.MakeEQ( "config.key_code", 
                                                                   KeyFieldConfigKeyCode() ), 
                                           MxSearchString.MakeEQ( "config.subkey_code", 
                                                                   "5" ), 
                                           MxSearchString.MakeEQ( "config.task_code", 
                                                                   GetLoggedInUserId() ) );

                ConfigSettingAccess aObjSet = new ConfigSettingAccess( m_pMaHost, m_sLoginString );
                ConfigSettingList pList = aObjSet.ReadList( sConfigSearch, 0 );
                // The key's object name is not checked; only its Value is used, and
                // Convert.ToInt32 throws if that Value is not numeric.
                MxKey key = new MxKey( sKeyFieldListKey );

                IEnumerator pListEnum = pList.GetEnumerator();
                // The first matching row is updated in place; when no row exists, a new one is
                // inserted with the same key code, sub key and user id the search used, so a later
                // ReadKeyFieldSettings finds it.
                if ( pListEnum.MoveNext() )
                {
                    ConfigSetting pObj = pListEnum.Current as ConfigSetting;
                    int iValue = Convert.ToInt32( key.Value );
                    pObj.IntegerValue.m_iValue = iValue;
                    aObjSet.Update( pObj );
                }
                else
                {
                    ConfigSetting pSetting = new ConfigSetting();
                    pSetting.KeyCode.Value = KeyFieldConfigKeyCode();
                    pSetting.SubKeyCode.Value = "5";
                    pSetting.TaskCode.Value = GetLoggedInUserId();
                    int iValue = Convert.ToInt32( key.Value );
                    pSetting.IntegerValue.m_iValue = iValue;
                    aObjSet.Insert( pSetting );
                }

                aObjSet.Dispose();
            }
        }
    }
}
