/*
 * Reads and updates account-related records through host objects created with the login string.
 * Along the way it unlocks account records, lists detail type ids, builds search filters from
 * sync-session records, maintains links between opportunity-style entries and accounts, and
 * assembles name and partner data sets for list views. Most methods follow the same cycle: create
 * the object, Clear it, set key fields, Select, walk rows with GetNext, EndSelect, then release it
 * through MxAccess.ReleaseComObject. Link changes end in UpdateParentModifyDate, which stamps the
 * date and user on the parent record the key resolves to. GetNamesForOpp reads the data set
 * GetClientTypesAndNames builds, and the list-view helpers share ReadEntryRows and EntryKeyOf.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Text;

using BridaTix;

namespace Valraria.Data
{
  /************************/
  /*** AbEntryAccess    ***/
  /************************/
  /// <summary>
  /// This class provides access to Account objects.
  /// </summary>
  public partial class AbEntryAccess : MxAbAccess
  {
    //------------------------------------------------------------------------
    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose( bool disposing )
    {
      if ( disposing )
      {
        // ClearMaAccessObjects runs first; the finally makes sure the base class is disposed
        // even if it throws.
        try
        {
          this.ClearMaAccessObjects();
        }
        finally
        {
          base.Dispose( true );
        }
      }
      else
      {
        // On the finalizer path only the base class is disposed; ClearMaAccessObjects is not called there.
        base.Dispose( false );
      }
    }

    #region Account
    //------------------------------------------------------------------------
    /// <summary>
    /// Unlocks the record with the given key.
    /// </summary>
    public void UnlockRecord( string key )
    {
      // m_MaAcctObject is a shared field, so it is cleared first to drop whatever key or filter an
      // earlier call left on it before AbEntry.ToAccountKey writes the new key into it.
      this.m_MaAcctObject.Clear();
      AbEntry.ToAccountKey( ref this.m_MaAcctObject,  // IAccount
                  key );         // string
      // The unlock only happens when the keyed record is found; a key that matches nothing leaves
      // the call without effect.
      if ( this.m_MaAcctObject.Select( 1 ) )
      {
        this.m_MaAcctObject.UnlockRecord();
      }
      // EndSelect runs whether or not Select found a row, closing the selection on both paths.
      this.m_MaAcctObject.EndSelect();
    }

    /// <summary>
    /// Returns the detail type ids defined for the account client types.
    /// </summary>
    internal ArrayList GetPersonTypes()
    {
      // Each matching detail definition contributes its Type_Id as a string; if Select finds
      // nothing, the list comes back empty.
      ArrayList retList = new ArrayList();

      // The result of the as-cast is used without a null check, so an object of another type would
      // fail at the first member call.
      IDetailDefs details = this.m_pMaHost.CreateObject( ar.coe( 30201 ),
                                                  this.m_sLoginString ) as
                                                  IDetailDefs;
      details.Clear();
      details.Table_Id = 1;
      // The first sub-filter group holds all fourteen Client_Type assignments between its
      // SubFilterStart and SubFilterEnd; the second group, opened with different flags, holds the
      // Style_Id condition.
      details.SubFilterStart( false, false );
      details.Client_Type = 1;
      details.Client_Type = 2;
      details.Client_Type = 3;
      details.Client_Type = 4;
      details.Client_Type = 5;
      details.Client_Type = 6;
      details.Client_Type = 7;
      details.Client_Type = 4097;
      details.Client_Type = 4098;
      details.Client_Type = 4099;
      details.Client_Type = 4100;
      details.Client_Type = 4101;
      details.Client_Type = 4102;
      details.Client_Type = 4103;
      details.SubFilterEnd();
      details.SubFilterStart( true, true );
      details.Style_Id = 1024;
      details.SubFilterEnd();

      // EndSelect sits inside the if, so it only runs when Select returned rows.
      if ( details.Select( 0 ) )
      {
        do
        {
          retList.Add( Convert.ToString( details.Type_Id ) );
        }
        while ( details.GetNext() );
        details.EndSelect();
      }

      // The object is cleared and released on both the found and not-found paths.
      details.Clear();
      MxAccess.ReleaseComObject( details );

      return retList;
    }

    //------------------------------------------------------------------------
    internal string GetAccounts( string ExtDbName,
                                 string syncTable,
                                 ArrayList syncSessions )
    {
      // Builds a filter for the sync table from the record ids tied to the logged-in user's sync
      // session and the given session values. Any failure or a missing session falls back to a
      // filter over an empty key list.
      string syncSessionList = "";
      int sessionId = 0;
      ArrayList recKeys = new ArrayList();

      // Each session is prefixed with the separator from ar.coe(23065). For sessions 3 and 7 this
      // gives sep3sep7, which the trim below turns into 3sep7.
      foreach ( object session in syncSessions )
      {
        syncSessionList += ( ar.coe( 23065 ) + session.ToString() );
      }
      // Trim removes any of the separator's characters from both ends, not only one whole
      // separator.
      syncSessionList = syncSessionList.Trim( ar.coe( 23065 ).ToCharArray() );
      // With no sessions the lookup is skipped and the key list stays empty; BuildSearchFilter still receives
      // the sync table and that empty list.
      if ( syncSessionList.Length <= 0 )
      {
        return this.BuildSearchFilter( syncTable, recKeys );
      }

      // Look up session ID.
      try
      {
        // The session lookup is keyed on the external database name, the type value set below and
        // the logged-in user id; the first matching row's SessionId is used.
        IMECISyncSessionTbl syncSession = this.m_pMaHost.CreateObject( ar.coe( 72708 ),
                                                                this.m_sLoginString )
                                                                as IMECISyncSessionTbl;

        syncSession.Clear();

        syncSession.ExtDbName = ExtDbName;
        syncSession.ExtType = ar.coe( 72727 );
        syncSession.MaxUserId = this.GetLoggedInUserId();
        if ( syncSession.Select( 1 ) )
        {
          sessionId = syncSession.SessionId;
          syncSession.EndSelect();
        }

        syncSession.Clear();

        MxAccess.ReleaseComObject( syncSession );
      }
      catch ( Exception )
      {
        // Any exception in the lookup is treated as no session found, so the method falls back to
        // the empty-key filter below instead of throwing.
        sessionId = 0;
      }

      // A zero session id covers both an unmatched Select and a failed lookup.
      if ( 0 == sessionId )
      {
        return this.BuildSearchFilter( syncTable, recKeys );
      }

      // Look up sync rec key identifiers.
      try
      {
        // Record ids are read for the sync table and session found above, limited by the session
        // list set as an enum value.
        IMECISyncRecTbl syncRec = this.m_pMaHost.CreateObject( ar.coe( 72764 ),
                                                        this.m_sLoginString )
                                                        as IMECISyncRecTbl;

        syncRec.Clear();

        syncRec.SyncTable = syncTable;
        syncRec.SessionId = sessionId;
        syncRec.SetEnumValue( ar.coe( 70603 ),
                              syncSessionList );
        if ( syncRec.Select( 0 ) )
        {
          string maxRecId = "";
          do
          {
            maxRecId = syncRec.MaxRecId.ToString();
            // Empty record ids and repeats are skipped, so each key is passed to BuildSearchFilter at most once.
            if ( ( 0 < maxRecId.Length ) && ( !recKeys.Contains( maxRecId ) ) )
            {
              recKeys.Add( maxRecId );
            }
          }
          while ( syncRec.GetNext() );
          syncRec.EndSelect();
        }

        syncRec.Clear();

        MxAccess.ReleaseComObject( syncRec );
      }
      catch ( Exception )
      {
        // On any failure, keys gathered so far are discarded, so the filter is built either from
        // the full list or from none.
        recKeys.Clear();
      }

      return this.BuildSearchFilter( syncTable, recKeys );
    }

    //------------------------------------------------------------------------
    internal void UpdateParentModifyDate( string accountKey )
    {
      // Resolves a full entry key to its id and number and refreshes the parent's modify date;
      // keys of other object types are ignored.
      MxKey aKey = new MxKey( accountKey );

      if ( aKey.IsForObject( ar.coe( 19318 ) ) ||
           aKey.IsForObject( ar.coe( 17532 ) ) ||
           aKey.IsForObject( ar.coe( 17420 ) ) ||
           aKey.IsForObject( ar.coe( 17412 ) ) ||
           aKey.IsForObject( ar.coe( 19326 ) ) ||
           aKey.IsForObject( ar.coe( 19210 ) ) ||
           aKey.IsForObject( ar.coe( 19219 ) ) ||
           aKey.IsForObject( ar.coe( 23069 ) ) )
      {
        // int.Parse throws if the key's second value is not numeric.
        UpdateOppParentModifyDate( aKey.Value1,
                                   int.Parse( aKey.Value2 ) );
      }
    }

    //------------------------------------------------------------------------
    internal void UpdateOppParentModifyDate( string accountId,
                                             int accountNumber )
    {
      // Probes the account, opportunity, case and document tables in that order with the same id
      // and number. It stamps the current time and user on the first record found and returns
      // without touching the rest.
      bool lookupSucceeded = false;
      DateTime now = DateTime.Now;
      // The timestamp is formatted once with the invariant culture, so every branch writes the
      // same text regardless of the machine's locale.
      string dtnow = now.ToString( MxDateTime.MxDateTimePattern,
                                   System.Globalization.DateTimeFormatInfo.InvariantInfo );

      // If logic update the client's last modify date.
      //
      IAccount client = this.m_pMaHost.CreateObject( ar.coe( 52448 ),
                                              this.m_sLoginString )
                                              as IAccount;

      // The account lookup needs both the id and the contact number to match.
      client.Clear();
      client.Client_Id = accountId;
      client.Contact_Number = accountNumber;
      if ( client.Select( 1 ) )
      {
        lookupSucceeded = true;
        client.Last_Modify_Date = dtnow;

        string userId = this.GetLoggedInUserId();
        // Updated_By_Id is only assigned when it differs from the logged-in user; Update runs
        // either way, because the date always changes.
        if ( 0 != userId.CompareTo( client.Updated_By_Id ) )
        {
          client.Updated_By_Id = userId;
        }

        client.Update();
        client.EndSelect();
      }

      client.Clear();
      MxAccess.ReleaseComObject( client );

      // A found account ends the probe; otherwise the same id and number are tried as an
      // opportunity.
      if ( lookupSucceeded )
      {
        return;
      }

      // If logic update the opp's last modify date.
      //
      IOpportunity opp = this.m_pMaHost.CreateObject( ar.coe( 19326 ),
                                               this.m_sLoginString )
                                               as IOpportunity;

      opp.Clear();
      opp.Opp_Id = accountId;
      opp.Opp_Number = accountNumber;
      if ( opp.Select( 1 ) )
      {
        lookupSucceeded = true;
        opp.Last_Update_Date = dtnow;

        string userId = this.GetLoggedInUserId();
        if ( 0 != userId.CompareTo( opp.Updated_By_Id ) )
        {
          opp.Updated_By_Id = userId;
        }

        opp.Update();
        opp.EndSelect();
      }

      opp.Clear();
      MxAccess.ReleaseComObject( opp );

      if ( lookupSucceeded )
      {
        return;
      }

      // If logic update the case's last modify date.
      //
      ICSCase casee = this.m_pMaHost.CreateObject( ar.coe( 19219 ),
                                            this.m_sLoginString )
                                            as ICSCase;

      // The case lookup uses the id alone; accountNumber plays no part in this step.
      casee.Clear();
      casee.Case_Id = accountId;
      if ( casee.Select( 1 ) )
      {
        lookupSucceeded = true;
        casee.Last_Modify_Date = dtnow;

        string userId = this.GetLoggedInUserId();
        if ( 0 != userId.CompareTo( casee.Modified_By_Id ) )
        {
          casee.Modified_By_Id = userId;
        }

        casee.Update();
        casee.EndSelect();
      }

      casee.Clear();
      MxAccess.ReleaseComObject( casee );

      if ( lookupSucceeded )
      {
        return;
      }

      // If logic update the doc header's last modify date.
      //
      IDocuments doc = this.m_pMaHost.CreateObject( ar.coe( 84485 ),
                                             this.m_sLoginString )
                                             as IDocuments;
      // The document step is last, so it sets no flag; if no document matches either, the call
      // changes nothing.
      doc.Clear();
      doc.Document_Id = accountId;
      doc.Document_Number = accountNumber;
      if ( doc.Select( 1 ) )
      {
        doc.Last_Modify_Date = dtnow;

        string userId = this.GetLoggedInUserId();
        if ( 0 != userId.CompareTo( doc.Modified_By_Id ) )
        {
          doc.Modified_By_Id = userId;
        }

        doc.Update();
        doc.EndSelect();
      }

      doc.Clear();
      MxAccess.ReleaseComObject( doc );
    }

    //------------------------------------------------------------------------
    internal void UpdateParentModifyDate( string accountId,
                                          int accountNumber,
                                          int updateAccountTablesMode )
    {
      // Modes 1, 2 and 5 name the table directly; any other mode falls back to probing all four
      // tables in order.
      if ( ( 1 != updateAccountTablesMode ) &&
           ( 2 != updateAccountTablesMode ) &&
           ( 5 != updateAccountTablesMode ) )
      {
        UpdateOppParentModifyDate( accountId,
                                   accountNumber );
        return;
      }

      // The timestamp is built only for the direct modes, because the fallback above builds its
      // own.
      DateTime now = DateTime.Now;
      string dtnow = now.ToString( MxDateTime.MxDateTimePattern,
                                   System.Globalization.DateTimeFormatInfo.InvariantInfo );

      switch ( updateAccountTablesMode )
      {
        case 1:
          {
            IAccount client;
            // Mode 1 writes the account with Update after setting only the key, date and user,
            // with no Select beforehand, and the user id is written unconditionally.
            client = this.m_pMaHost.CreateObject( ar.coe( 52448 ),
                                           this.m_sLoginString )
                                           as IAccount;
            client.Clear();
            client.Client_Id = accountId;
            client.Contact_Number = accountNumber;
            client.Last_Modify_Date = dtnow;
            string userId = this.GetLoggedInUserId();
            client.Updated_By_Id = userId;
            client.Update();
            client.Clear();
            MxAccess.ReleaseComObject( client );

            break;
          }

        case 2:
          {
            IOpportunity opp;
            // Mode 2 follows the same Update-without-Select pattern for the opportunity, keyed by
            // id and number.
            opp = this.m_pMaHost.CreateObject( ar.coe( 19326 ),
                                        this.m_sLoginString )
                                        as IOpportunity;
            opp.Clear();
            opp.Opp_Id = accountId;
            opp.Opp_Number = accountNumber;
            opp.Last_Update_Date = dtnow;
            string userId = this.GetLoggedInUserId();
            opp.Updated_By_Id = userId;
            opp.Update();
            opp.Clear();
            MxAccess.ReleaseComObject( opp );

            break;
          }

        case 5:
          {
            ICSCase casee;
            // Mode 5 matches the case step of the probing method: it selects by id only and
            // changes the user only when it differs.
            casee = this.m_pMaHost.CreateObject( ar.coe( 19219 ),
                                          this.m_sLoginString )
                                          as ICSCase;

            casee.Clear();
            casee.Case_Id = accountId;
            if ( casee.Select( 1 ) )
            {
              casee.Last_Modify_Date = dtnow;

              string userId = this.GetLoggedInUserId();
              if ( 0 != userId.CompareTo( casee.Modified_By_Id ) )
              {
                casee.Modified_By_Id = userId;
              }

              casee.Update();
              casee.EndSelect();
            }

            casee.Clear();
            MxAccess.ReleaseComObject( casee );

            break;
          }
      }
    }

    //------------------------------------------------------------------------
    internal string GetAccountEntityType( string accountId,
                                          int accountNum )
    {
      // Returns an empty string when no table matches; each step's result comes from an ar.coe
      // value, and the probe follows the order listed below.
      string returnType = "";

      // Logic order:
      //   client
      //   opp
      //   service
      //   document

      bool lookupSucceeded = false;
      IAccount client = this.m_pMaHost.CreateObject( ar.coe( 52448 ),
                                              this.m_sLoginString )
                                              as IAccount;
      client.Clear();
      client.Client_Id = accountId;
      client.Contact_Number = accountNum;
      if ( client.Select( 1 ) )
      {
        lookupSucceeded = true;

        // For an account row the result depends on Record_Type; two of the compared values map to
        // the same result, and any unmatched type gets the last value.
        if ( client.Record_Type.CompareTo( ar.coe( 17502 ) ) == 0 )
        {
          returnType = ar.coe( 17532 );
        }
        else if ( client.Record_Type.CompareTo( ar.coe( 17504 ) ) == 0 )
        {
          returnType = ar.coe( 17420 );
        }
        else if ( (client.Record_Type.CompareTo( ar.coe( 32361 ) ) == 0) ||
                  (client.Record_Type.CompareTo( ar.coe( 32364 ) ) == 0) )
        {
          returnType = ar.coe( 19318 );
        }
        else
        {
          returnType = ar.coe( 17412 );
        }
        client.EndSelect();
      }
      client.Clear();
      MxAccess.ReleaseComObject( client );

      // Stopping at the first found table means an id that exists in several tables is reported by
      // the earliest one in the order.
      if ( lookupSucceeded )
      {
        return returnType;
      }

      // Opportunities, cases and documents each map to a single fixed result, without looking at
      // any field of the row.
      IOpportunity opp = this.m_pMaHost.CreateObject( ar.coe( 19326 ),
                                               this.m_sLoginString )
                                               as IOpportunity;
      opp.Clear();
      opp.Opp_Id = accountId;
      opp.Opp_Number = accountNum;
      if ( opp.Select( 1 ) )
      {
        lookupSucceeded = true;
        returnType = ar.coe( 19326 );
        opp.EndSelect();
      }
      opp.Clear();
      MxAccess.ReleaseComObject( opp );

      if ( lookupSucceeded )
      {
        return returnType;
      }

      ICSCase casee = this.m_pMaHost.CreateObject( ar.coe( 19219 ),
                                            this.m_sLoginString )
                                            as ICSCase;
      casee.Clear();
      // Cases are matched by id only, as in UpdateOppParentModifyDate.
      casee.Case_Id = accountId;
      if ( casee.Select( 1 ) )
      {
        lookupSucceeded = true;
        returnType = ar.coe( 19219 );
        casee.EndSelect();
      }
      casee.Clear();
      MxAccess.ReleaseComObject( casee );

      if ( lookupSucceeded )
      {
        return returnType;
      }

      IDocuments doc = this.m_pMaHost.CreateObject( ar.coe( 84485 ),
                                             this.m_sLoginString )
                                             as IDocuments;
      doc.Clear();
      doc.Document_Id = accountId;
      doc.Document_Number = accountNum;
      if ( doc.Select( 1 ) )
      {
        returnType = ar.coe( 23069 );
        doc.EndSelect();
      }
      doc.Clear();
      MxAccess.ReleaseComObject( doc );

      return returnType;
    }

    //------------------------------------------------------------------------
    /// <summary>
    /// Gets the accounts linked to the specified entry; the link
    /// descriptions are returned in oppInfo.
    /// </summary>
    internal AbEntryList GetOpportunity( string accountID,
                                         int linkType,
                                         ref Hashtable oppInfo )
    {
      string oppList = "";
      ArrayList idList = new ArrayList();

      // Only the five object types checked below are accepted; any other key throws
      // MxKeyTypeException before a link object is created.
      MxKey accountKey = new MxKey( accountID );
      bool keyIsForOpp = accountKey.IsForObject( ar.coe( 19326 ) );
      if ( ( !accountKey.IsForObject( ar.coe( 19318 ) ) ) &&
           ( !accountKey.IsForObject( ar.coe( 17532 ) ) ) &&
           ( !accountKey.IsForObject( ar.coe( 17420 ) ) ) &&
           ( !accountKey.IsForObject( ar.coe( 17412 ) ) ) &&
           ( !accountKey.IsForObject( ar.coe( 19326 ) ) ) )
      {
        throw new MxKeyTypeException( accountID );
      }

      // The link rows are selected by the entry's id and number as the opp side, narrowed by the
      // link type chosen from linkType.
      IOppLink linkView = this.m_pMaHost.CreateObject( ar.coe( 82891 ),
                                                this.m_sLoginString )
                                                as IOppLink;

      linkView.Clear();
      linkView.Opp_Id = accountKey.Value1;
      linkView.Opp_Number = Convert.ToInt32( accountKey.Value2 );

      // For linkType 1 the stored type depends on whether the key is an opportunity key; for
      // non-opportunity keys Step_Id is also fixed to 0. Other values fall to the default type.
      switch ( linkType )
      {
        case 1:
          {
            if ( keyIsForOpp )
            {
              linkView.Type = 20;
            }
            else
            {
              linkView.Type = 23;
              linkView.Step_Id = 0;
            }
            break;
          }

        case 2:
          {
            linkView.Type = 8;
            break;
          }

        default:
          {
            linkView.Type = -88;
            break;
          }
      }

      // oppInfo is emptied even when no link is found, so callers never see descriptions from an
      // earlier call.
      oppInfo.Clear();
      if ( linkView.Select( 0 ) )
      {
        do
        {
          // Every linked client becomes a key of the object type from ar.coe(19318), built from
          // Client_Id, a joining value and Contact_Number.
          MxKey aKey = new MxKey();
          aKey.Value = linkView.Client_Id +
                       ar.coe( 17518 ) +
                       Convert.ToString( linkView.Contact_Number );
          aKey.ObjectName = ar.coe( 19318 );
          idList.Add( aKey.ToString() );
          // Hashtable.Add throws if the same client key comes back twice in one selection.
          oppInfo.Add( aKey.ToString(), linkView.Description );
        }
        while ( linkView.GetNext() );
        linkView.EndSelect();
      }
      MxAccess.ReleaseComObject( linkView );

      // With no links, an empty list is returned without calling ReadList.
      if ( 0 == idList.Count )
      {
        return new AbEntryList();
      }

      string[] idRow = new string[idList.Count];

      // The loop copies the ArrayList into a string array in the same order for
      // MxSearchString.MakeLIST.
      int xlat = 0;
      if ( 0 < idList.Count )
      {
        do
        {
          idRow[xlat] = idList[xlat].ToString();
          xlat++;
        }
        while ( xlat < idList.Count );
      }

      oppList = MxSearchString.MakeLIST( idRow );

      return ReadList( oppList, 0 );
    }

    //------------------------------------------------------------------------
    // @return  true if new link was added
    /// <summary>
    /// Create a link between an opportunity and an account using their keys.
    /// </summary>
    internal bool CreateLink( string opportunityIds,
                              string accountIds,
                              bool isPrimary,
                              int type,
                              string description )
    {
      // Only an actual Insert makes this return true; replacing the description on an existing
      // link or only removing old links returns false.
      bool addedLink = false;

      MxKey oppKey = new MxKey( opportunityIds );
      MxKey accountKey;
      // An empty accountIds builds a default key from ar.coe values instead; if its values cannot
      // be read below, no new link is inserted.
      if ( 0 < accountIds.Length )
      {
        accountKey = new MxKey( accountIds );
      }
      else
      {
        accountKey = new MxKey();
        accountKey.ObjectName = ar.coe( 17420 );
        accountKey.Value = ar.coe( 17518 ) + ar.coe( 53914 );
      }

      bool keyIsForOpp = oppKey.IsForObject( ar.coe( 19326 ) );

      if ( ( !oppKey.IsForObject( ar.coe( 19318 ) ) ) &&
           ( !oppKey.IsForObject( ar.coe( 17532 ) ) ) &&
           ( !oppKey.IsForObject( ar.coe( 17420 ) ) ) &&
           ( !oppKey.IsForObject( ar.coe( 17412 ) ) ) &&
           ( !oppKey.IsForObject( ar.coe( 19326 ) ) ) )
      {
        throw new MxKeyTypeException( opportunityIds + ar.coe( 23515 ) + accountIds );
      }

      // Unlike the opportunity key, the account key may not be an opportunity key.
      if ( !accountKey.IsForObject( ar.coe( 19318 ) ) &&
           !accountKey.IsForObject( ar.coe( 17532 ) ) &&
           !accountKey.IsForObject( ar.coe( 17420 ) ) &&
           !accountKey.IsForObject( ar.coe( 17412 ) ) )
      {
        throw new MxKeyTypeException( opportunityIds + ar.coe( 23515 ) + accountIds );
      }

      string opportunityID = oppKey.Value1;
      int opportunityNUM = Convert.ToInt32( oppKey.Value2 );
      string accountID = "";
      int accountNUM = -1;

      // Reading the account values is guarded: a conversion failure turns the call into
      // removal-only, marked by an empty id and -1.
      try
      {
        accountID = accountKey.Value1;
        accountNUM = Convert.ToInt32( accountKey.Value2 );
      }
      catch ( Exception )
      {
        accountID = "";
        accountNUM = -1;
      }

      int opplinkType;
      // This is the same type mapping as GetOpportunity and DeleteLink, though the default value
      // differs in each.
      switch ( type )
      {
        case 1:
          {
            if ( keyIsForOpp )
            {
              opplinkType = 20;
            }
            else
            {
              opplinkType = 23;
            }
            break;
          }

        case 2:
          {
            opplinkType = 8;
            break;
          }

        default:
          {
            opplinkType = -84;
            break;
          }
      }

      IOppLink opplink = this.m_pMaHost.CreateObject( ar.coe( 82891 ),
                                               this.m_sLoginString )
                                               as IOppLink;

      bool anyLinkFound = false;
      // Existing links of this type on the opportunity are deleted first when the link is primary
      // or the key is not an opportunity key, so only one link of that type can remain for those
      // callers.
      if ( isPrimary || !keyIsForOpp )
      {
        opplink.Clear();
        opplink.Opp_Id = opportunityID;
        opplink.Opp_Number = opportunityNUM;
        opplink.Type = opplinkType;
        // Every row in the selection is deleted, not only a link to the same account.
        if ( opplink.Select( 0 ) )
        {
          anyLinkFound = true;

          // Remove previous links.
          do
          {
            opplink.Delete();
          }
          while ( opplink.GetNext() );
          opplink.EndSelect();
        }
      }

      // The insert-or-update path runs only when a usable account id and number were read.
      if ( ( 0 != accountID.Length ) && ( -1 != accountNUM ) )
      {
        // The random value becomes the Step_Id of a new link, except for the stored type 23, which
        // always uses step 0.
        int opportunityStepId = MxObject.GetRandom();

        opplink.Clear();
        opplink.Opp_Id = opportunityID;
        opplink.Opp_Number = opportunityNUM;
        opplink.Client_Id = accountID;
        opplink.Contact_Number = accountNUM;
        if ( 23 == opplinkType )
        {
          opplink.Step_Id = 0;
        }
        opplink.Type = opplinkType;
        // The check for an existing link uses the full key: opportunity, account, type and, for
        // type 23, step 0.
        if ( !opplink.Select( 0 ) )
        {
          // The object is cleared and refilled before Insert so no state from the failed Select
          // carries into the new row.
          opplink.EndSelect();
          opplink.Clear();
          opplink.Opp_Id = opportunityID;
          opplink.Opp_Number = opportunityNUM;
          opplink.Client_Id = accountID;
          opplink.Contact_Number = accountNUM;
          if ( 23 == opplinkType )
          {
            opplink.Step_Id = 0;
          }
          else
          {
            opplink.Step_Id = opportunityStepId;
          }
          opplink.Type = opplinkType;
          opplink.Description = description;

          // A failed insert throws with the host's last event description, before the partner
          // notification or date update.
          if ( !opplink.Insert() )
          {
            throw new MxMaAccessInsertException( opplink.GetLastEventDesc() );
          }
          addedLink = true;

          // The partner notification is sent only for link type 1 and only when a new link was
          // inserted.
          if ( type == 1 )
          {
            this.BuildPartnerNotification( opportunityIds,
                      accountIds );
          }
          UpdateParentModifyDate( opportunityIds );
        }
        else
        {
          opplink.EndSelect();
          // An existing link is rewritten only when its description differs, and the parent date
          // is touched only then.
          if ( description != opplink.Description )
          {
            opplink.Description = description;
            if ( !opplink.Update() )
            {
              throw new MxMaAccessUpdateException( opplink.GetLastEventDesc() );
            }
            UpdateParentModifyDate( opportunityIds );
          }
        }
        // The insert and update paths return here after releasing the link object, so the
        // anyLinkFound check below applies only when no account was given.
        MxAccess.ReleaseComObject( opplink );
        return addedLink;
      }
      MxAccess.ReleaseComObject( opplink );

      // When only old links were removed, the parent's modify date still changes, because links
      // were deleted.
      if ( anyLinkFound )
      {
        UpdateParentModifyDate( opportunityIds );
      }

      return addedLink;
    }

    //------------------------------------------------------------------------
    /// <summary>
    /// Delete the link between an opportunity and an account using their keys.
    /// </summary>
    internal void DeleteLink( string opportunityIds,
                              string accountIds,
                              int linkType )
    {
      // Both keys must parse; the conversions below throw on a non-numeric number, and no default
      // account key is built here.
      MxKey oppKey = new MxKey( opportunityIds );
      MxKey accountKey = new MxKey( accountIds );
      bool keyIsForOpp = oppKey.IsForObject( ar.coe( 19326 ) );

      if ( ( !oppKey.IsForObject( ar.coe( 19318 ) ) ) &&
           ( !oppKey.IsForObject( ar.coe( 17532 ) ) ) &&
           ( !oppKey.IsForObject( ar.coe( 17420 ) ) ) &&
           ( !oppKey.IsForObject( ar.coe( 17412 ) ) ) &&
           ( !oppKey.IsForObject( ar.coe( 19326 ) ) ) )
      {
        throw new MxKeyTypeException( opportunityIds + ar.coe( 23515 ) + accountIds );
      }

      if ( ( !accountKey.IsForObject( ar.coe( 19318 ) ) ) &&
           ( !accountKey.IsForObject( ar.coe( 17532 ) ) ) &&
           ( !accountKey.IsForObject( ar.coe( 17420 ) ) ) &&
           ( !accountKey.IsForObject( ar.coe( 17412 ) ) ) )
      {
        throw new MxKeyTypeException( opportunityIds + ar.coe( 23515 ) + accountIds );
      }

      string opportunityID = oppKey.Value1;
      int opportunityNUM = Convert.ToInt32( oppKey.Value2 );
      string accountID = accountKey.Value1;
      int accountNUM = Convert.ToInt32( accountKey.Value2 );

      int opplinkType;
      switch ( linkType )
      {
        case 1:
          {
            if ( keyIsForOpp )
            {
              opplinkType = 20;
            }
            else
            {
              opplinkType = 23;
            }
            break;
          }

        case 2:
          {
            opplinkType = 8;
            break;
          }

        default:
          {
            opplinkType = -43;
            break;
          }
      }

      // The exact link is selected by both sides and the type; a missing link is not an error.
      IOppLink opplink = this.m_pMaHost.CreateObject( ar.coe( 82891 ),
                                               this.m_sLoginString )
                                               as IOppLink;
      opplink.Clear();
      opplink.Opp_Id = opportunityID;
      opplink.Opp_Number = opportunityNUM;
      opplink.Client_Id = accountID;
      opplink.Contact_Number = accountNUM;
      opplink.Type = opplinkType;
      if ( opplink.Select( 0 ) )
      {
        // Only the first matching row is deleted, and a failed delete throws before the parent
        // date changes.
        if ( !opplink.Delete() )
        {
          throw new MxMaAccessDeleteException( opplink.GetLastEventDesc() );
        }
        // The parent date is updated while the selection is still open; EndSelect follows.
        UpdateParentModifyDate( opportunityIds );
        opplink.EndSelect();
      }
      MxAccess.ReleaseComObject( opplink );
    }

    //------------------------------------------------------------------------
    // Builds a data set holding, for the given opportunities, the linked
    // clients and each client's record type and name parts.
    //
    // The first row maps each client key to a list containing
    // [record_type, first_name, initial, name].
    //
    // The second row maps each opportunity key to the list of the keys of
    // its linked clients.
    internal static ValueDataSet GetClientTypesAndNames( List<EntryIdentity> idList,
                                                         BridaTix.IMaHost host,
                                                         string orgKey )
    {
      BridaTix.IOppLink oppLinkPart;
      BridaTix.IAccount accountPart;

      // The ids are split into buffers of at most 512 so each Select carries a bounded filter; for
      // 1100 ids this gives buffers of 512, 512 and 76. A count that is an exact multiple of 512
      // leaves no empty trailing buffer.
      List<EntryIdentityBuf> oppLinkIdBuffers = new List<EntryIdentityBuf>();
      EntryIdentityBuf oppLinkIdBuffer = null;
      int i = 0;

      while ( i < idList.Count )
      {
        if ( oppLinkIdBuffer == null )
        {
          oppLinkIdBuffer = new EntryIdentityBuf();
          oppLinkIdBuffers.Add( oppLinkIdBuffer );
        }
        oppLinkIdBuffer.Add( idList[i].ID, idList[i].Number );
        if ( oppLinkIdBuffer.Buffer.Count == 512 )
        {
          oppLinkIdBuffer = null;
        }
        i++;
      }

      oppLinkPart = host.CreateObject( ar.coe( 82891 ),
                                       orgKey ) as BridaTix.IOppLink;

      Dictionary<string, EntryIdentity> uniqueClients = new Dictionary<string, EntryIdentity>();
      Dictionary<string, List<string>> oppsAndCliids = new Dictionary<string, List<string>>();
      foreach ( EntryIdentityBuf idBuf in oppLinkIdBuffers )
      {
        oppLinkPart.Clear();
        // Each opportunity id and number becomes its own nested sub-filter group inside one outer
        // group, and the Type condition is set after the outer group closes.
        oppLinkPart.SubFilterStart( false, false );
        foreach ( EntryIdentity id in idBuf.Buffer )
        {
          oppLinkPart.SubFilterStart( true, false );
          oppLinkPart.Opp_Id = id.ID;
          oppLinkPart.Opp_Number = id.Number;
          oppLinkPart.SubFilterEnd();
        }
        oppLinkPart.SubFilterEnd();
        oppLinkPart.Type = 23;

        string oppIdNumKey;
        string cliIdNumKey;
        if ( oppLinkPart.Select( 0 ) )
        {
          do // Loop thru each of the opp/client pairings in the opp_link subtable.
          {
            // Opportunity and client keys use the same ar.coe(65721) format as GetNamesForOpp,
            // which must rebuild identical strings to find them.
            oppIdNumKey = string.Format( ar.coe( 65721 ),
                                         oppLinkPart.Opp_Id,
                                         oppLinkPart.Opp_Number );

            cliIdNumKey = string.Format( ar.coe( 65721 ),
                                         oppLinkPart.Client_Id,
                                         oppLinkPart.Contact_Number );

            // A client linked to several opportunities is listed under each of them, but
            // uniqueClients holds it once, so each account is read only once.
            if ( oppsAndCliids.ContainsKey( oppIdNumKey ) )
            {
              oppsAndCliids[ oppIdNumKey ].Add( cliIdNumKey );
            }
            else
            {
              List<string> oppCliids = new List<string>();
              oppCliids.Add( cliIdNumKey );
              oppsAndCliids.Add( oppIdNumKey, oppCliids );
            }

            if ( !uniqueClients.ContainsKey( cliIdNumKey ) )
            {
              uniqueClients.Add( cliIdNumKey, new EntryIdentity( oppLinkPart.Client_Id, oppLinkPart.Contact_Number ) );
            }
          }
          while ( oppLinkPart.GetNext() );
        }
      }

      // Loop thru all unique client ids building buffers of limited size.
      List<EntryIdentityBuf> oppLinkCliBuffers = new List<EntryIdentityBuf>();
      // The unique clients are rebuffered in groups of 512 with the same rule as the id buffers
      // above.
      EntryIdentityBuf oppLinkCliBuffer = null;
      foreach ( EntryIdentity cli in uniqueClients.Values )
      {
        if ( oppLinkCliBuffer == null )
        {
          oppLinkCliBuffer = new EntryIdentityBuf();
          oppLinkCliBuffers.Add( oppLinkCliBuffer );
        }
        oppLinkCliBuffer.Add( cli );

        if ( oppLinkCliBuffer.Buffer.Count == 512 )
        {
          oppLinkCliBuffer = null;
        }
      }

      accountPart = host.CreateObject( ar.coe( 52448 ),
                                       orgKey ) as BridaTix.IAccount;
      List<string> tuple;
      Dictionary<string, List<string>> cliinfos = new Dictionary<string, List<string>>();
      foreach ( EntryIdentityBuf cliBuf in oppLinkCliBuffers )
      {
        accountPart.Clear();
        // Each buffer is turned into a byte array for SelectWithList, so one query reads up to 512
        // accounts.
        byte[] cliIdList = cliBuf.ToArray();
        if ( accountPart.SelectWithList( cliIdList ) )
        {
          string cliIdNumKeyAsSingle;
          do
          {
            cliIdNumKeyAsSingle = string.Format( ar.coe( 65721 ),
                                                 accountPart.Client_Id,
                                                 accountPart.Contact_Number );

            tuple = new List<string>();

            // Fields must be in this order: type, first name, initial, name.
            tuple.Add( accountPart.Record_Type );
            tuple.Add( accountPart.First_Name );
            tuple.Add( accountPart.Initial );
            tuple.Add( accountPart.Name );

            // If the same client key appears twice, the first row's fields are kept.
            if ( !cliinfos.ContainsKey( cliIdNumKeyAsSingle ) )
            {
              cliinfos.Add( cliIdNumKeyAsSingle, tuple );
            }
          }
          while ( accountPart.GetNext() );
        }
      }
      // Both host objects are released only after every buffer has been processed.
      MxAccess.ReleaseComObject( oppLinkPart );
      MxAccess.ReleaseComObject( accountPart );

      // The client info row and the opportunity-to-clients row are stored under separate ar.coe
      // names, which GetNamesForOpp reads back.
      ValueDataSet retSet = new ValueDataSet();
      retSet.AddSingleRowDictionary( ar.coe( 19318 ),
                                     cliinfos );

      retSet.AddSingleRowDictionary( ar.coe( 70612 ),
                                     oppsAndCliids );

      return retSet;
    }

    //------------------------------------------------------------------------
    // Converts a data set created by GetClientTypesAndNames() into a formatted
    // string ready for presentation to user.
    //
    // Individual names are built from the name, first name and initial.
    // Company names are returned as is.
    //
    // Multiple names are joined by a separator.
    internal static string GetNamesForOpp( ValueDataSet valueSet,
                                           string oppId,
                                           int oppNumber )
    {
      // A null data set gives an empty string; an opportunity missing from the set gives one too.
      StringBuilder retString = new StringBuilder();
      if ( null == valueSet )
      {
        return retString.ToString();
      }

      // The key must be formatted exactly as GetClientTypesAndNames formatted it, or the lookup
      // misses.
      string oppAndNumKey = string.Format( ar.coe( 65721 ),
                                           oppId,
                                           oppNumber );
      Dictionary<string, List<string>> oppsAndCliids = valueSet.GetSingleRowDictionary( ar.coe( 70612 ) );

      // Fields are in this order: type, first name, initial, name.
      Dictionary<string, List<string>> cliinfos = valueSet.GetSingleRowDictionary( ar.coe( 19318 ) );

      string aName;
      bool firstTime = false;
      if ( oppsAndCliids.ContainsKey( oppAndNumKey ) )
      {
        firstTime = true;

        // Clients are appended in the order their links were read; clients with no info row are
        // skipped and do not take the first place.
        foreach ( string client_id_num in oppsAndCliids[ oppAndNumKey ] )
        {
          if ( cliinfos.ContainsKey( client_id_num ) )
          {
            // The info list is copied, so nothing done here can change the data set.
            List<string> cliinfo = new List<string>( cliinfos[ client_id_num ] );
            // A record type equal to ar.coe(17502) uses the name field alone; every other type is
            // formatted from name, first name and initial, then adjusted with a Replace and a
            // Trim.
            if ( cliinfo[0] == ar.coe( 17502 ) )
            {
              aName = cliinfo[3];
            }
            else
            {
              aName = string.Format( ar.coe( 39973 ),
                                     cliinfo[3],
                                     cliinfo[1],
                                     cliinfo[2] );
              aName = aName.Replace( ar.coe( 23457 ), ar.coe( 23521 ) );
              aName = aName.Trim( ar.coe( 31546 ).ToCharArray() );
            }

            // firstTime keeps the separator from appearing before the first name; for clients A, B
            // and C the result is A, separator, B, separator, C.
            if ( firstTime )
            {
              firstTime = false;
              retString.Append( aName );
              continue;
            }
            retString.Append( ar.coe( 5768 ) );
            retString.Append( aName );
          }
        }
      }
      return retString.ToString();
    }
    #endregion Account
    //------------------------------------------------------------------------
    /// <summary>
    /// Values of address-book entries for list views, keyed like the entries' own keys:
    /// "Parent" maps each entry to its display name, "OutsideContact" to its record type, first
    /// name, initial and name (in that order).
    /// </summary>
    internal static ValueDataSet GetAbEntryValues( List<EntryIdentity> entries,
                                                   BridaTix.IMaHost host,
                                                   string loginString )
    {
      // Rows come keyed by id:number, but both dictionaries here are keyed by the entry key in
      // row[0].
      Dictionary<string, List<string>> names = new Dictionary<string, List<string>>();
      Dictionary<string, List<string>> details = new Dictionary<string, List<string>>();
      foreach ( List<string> row in ReadEntryRows( entries, host, loginString ).Values )
      {
        // When two rows yield the same entry key, the first one wins and the second is dropped,
        // which also keeps Add from throwing.
        if ( names.ContainsKey( row[0] ) )
        {
          continue;
        }
        // row[5] is the display name; indexes 1 to 4 hold record type, first name, initial and
        // name, as ReadEntryRows lays them out.
        names.Add( row[0], new List<string> { row[5] } );
        details.Add( row[0], row.GetRange( 1, 4 ) );
      }
      ValueDataSet retSet = new ValueDataSet();
      retSet.AddSingleRowDictionary( "Parent", names );
      retSet.AddSingleRowDictionary( "OutsideContact", details );
      return retSet;
    }

    //------------------------------------------------------------------------
    /// <summary>
    /// The partners of address-book entries for list views: "PartnerOf" maps each entry (keyed
    /// like its own key) to the display names of the entries linked to it as partners (links of
    /// type 23).
    /// </summary>
    internal static ValueDataSet GetAbEntryPartnerDataSet( List<EntryIdentity> entries,
                                                           BridaTix.IMaHost host,
                                                           string loginString )
    {
      // partnersOf maps each distinct entry id:number to the partners read for it, while partners
      // collects every partner across all entries for one batched read.
      Dictionary<string, List<EntryIdentity>> partnersOf = new Dictionary<string, List<EntryIdentity>>();
      List<EntryIdentity> partners = new List<EntryIdentity>();
      BridaTix.IOppLink oppLink = host.CreateObject( ar.coe( 82891 ), loginString ) as BridaTix.IOppLink;
      foreach ( EntryIdentity entry in entries )
      {
        string id = entry.ID + ":" + Convert.ToString( entry.Number );
        // A repeated entry is queried only once; its first list stands.
        if ( partnersOf.ContainsKey( id ) )
        {
          continue;
        }
        List<EntryIdentity> linked = new List<EntryIdentity>();
        partnersOf.Add( id, linked );
        oppLink.Clear();
        oppLink.Opp_Id = entry.ID;
        oppLink.Opp_Number = entry.Number;
        oppLink.Type = 23;
        if ( oppLink.Select( 0 ) )
        {
          do
          {
            EntryIdentity partner = new EntryIdentity( oppLink.Client_Id, oppLink.Contact_Number );
            linked.Add( partner );
            // The same partner can be added here several times; ReadEntryRows keeps a single row
            // per id:number, so this only costs a longer input list.
            partners.Add( partner );
          }
          while ( oppLink.GetNext() );
          oppLink.EndSelect();
        }
      }
      MxAccess.ReleaseComObject( oppLink );

      // Entries and partners are read in separate batched passes, each with its own account
      // object.
      Dictionary<string, List<string>> entryRows = ReadEntryRows( entries, host, loginString );
      Dictionary<string, List<string>> partnerRows = ReadEntryRows( partners, host, loginString );
      Dictionary<string, List<string>> result = new Dictionary<string, List<string>>();
      foreach ( KeyValuePair<string, List<EntryIdentity>> pair in partnersOf )
      {
        // Entries without an account row are left out, and a second id mapping to an entry key
        // already in the result is skipped.
        if ( !entryRows.ContainsKey( pair.Key ) || result.ContainsKey( entryRows[pair.Key][0] ) )
        {
          continue;
        }
        List<string> names = new List<string>();
        foreach ( EntryIdentity partner in pair.Value )
        {
          string partnerId = partner.ID + ":" + Convert.ToString( partner.Number );
          // Partners with no account row are skipped, so the name list can be shorter than the
          // link list or empty.
          if ( partnerRows.ContainsKey( partnerId ) )
          {
            names.Add( partnerRows[partnerId][5] );
          }
        }
        result.Add( entryRows[pair.Key][0], names );
      }
      ValueDataSet retSet = new ValueDataSet();
      retSet.AddSingleRowDictionary( "PartnerOf", result );
      return retSet;
    }

    // The account rows of the entries, read in buffers of at most 512 entries, by "id:number":
    // the entry's key, record type, first name, initial, name and display name.
    private static Dictionary<string, List<string>> ReadEntryRows( List<EntryIdentity> entries,
                                                                  BridaTix.IMaHost host,
                                                                  string loginString )
    {
      // Each row holds six strings: entry key, record type, first name, initial, name and display
      // name.
      Dictionary<string, List<string>> rows = new Dictionary<string, List<string>>();
      BridaTix.IAccount account = host.CreateObject( ar.coe( 52448 ), loginString ) as BridaTix.IAccount;
      // The start index steps by 512; for 1030 entries the reads cover 0 to 511, 512 to 1023 and
      // 1024 to 1029.
      for ( int start = 0; start < entries.Count; start += 512 )
      {
        EntryIdentityBuf buffer = new EntryIdentityBuf();
        for ( int i = start; i < entries.Count && i < start + 512; i++ )
        {
          buffer.Add( entries[i] );
        }
        account.Clear();
        if ( account.SelectWithList( buffer.ToArray() ) )
        {
          do
          {
            string id = account.Client_Id + ":" + Convert.ToString( account.Contact_Number );
            // In a do-while, continue jumps to the GetNext condition, so a duplicate row is
            // skipped and the walk still advances.
            if ( rows.ContainsKey( id ) )
            {
              continue;
            }
            // Companies show their name as is; every other record type gets
            // AbEntry.ConstructFullName from first name, initial and name.
            string name = 0 == account.Record_Type.CompareTo( Resources.EntryType_Company )
                          ? account.Name
                          : AbEntry.ConstructFullName( account.First_Name, account.Initial, account.Name );
            rows.Add( id, new List<string> { EntryKeyOf( account.Record_Type, account.Client_Id, account.Contact_Number ),
                                             account.Record_Type, account.First_Name, account.Initial, account.Name, name } );
          }
          while ( account.GetNext() );
          account.EndSelect();
        }
      }
      MxAccess.ReleaseComObject( account );
      return rows;
    }

    // The key an entry of the record type gets (company, individual or contact key), as
    // ReadListFull builds the entries; the generic entry key for any other type.
    private static string EntryKeyOf( string recordType, string clientId, int contactNumber )
    {
      // The subclass is chosen by record type so that BuildKey produces that subclass's key;
      // active and inactive contacts both get a Contact key.
      AbEntry entry;
      if ( 0 == recordType.CompareTo( Resources.EntryType_Company ) )
      {
        entry = new Company();
      }
      else if ( 0 == recordType.CompareTo( Resources.EntryType_Individual ) )
      {
        entry = new Individual();
      }
      else if ( 0 == recordType.CompareTo( Resources.EntryType_Contact ) || 0 == recordType.CompareTo( Resources.EntryType_Inactive_Contact ) )
      {
        entry = new Contact();
      }
      else
      {
        // Types outside the three known ones skip object creation and use the generic key from the
        // id and number.
        return AbEntry.ToAbEntryKey( clientId, contactNumber );
      }
      // The id and number are written into the entry's value fields before BuildKey, which needs
      // both.
      entry.ClientId.m_sValue = clientId;
      entry.ContactNumber.m_iValue = contactNumber;
      entry.BuildKey();
      return entry.m_key.ToString();
    }
  }
}
