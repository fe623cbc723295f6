/*
 * Builds and queues notification emails for support cases and team opportunities, plus small
 * helpers for the partial UdfAccess class. Each Send method resolves display names for the
 * account, the reporting contact and the responsible users. It then asks the case or opportunity
 * access object for subject and body text and wraps them with the caller's HTML into one body.
 * Finally it collects recipients from that same access object and inserts a single Email record.
 * Both Send methods write the owner address book and user id into the record they receive. Dispose
 * clears the UDF saved data before the base class releases its state.
 */
using System;
using BridaTix;
using System.Text;
using System.Data.OleDb;
using System.Resources;

namespace Valraria.Data
{
	public partial class UdfAccess:MxAbAccess
	{

		#region <methods>

		#region <private>

		/// <summary>
		/// Generates email based on value parameters and sends/adds to queue
		/// </summary>
		/// <param name="caseRecord">An entire case record from which certain fields are translated to email</param>
		/// <param name="htmlContent">The html content that the user is currently seeing, embedded in the email</param>
		private void SendMessageForSupportCase( Valraria.Data.CSCase caseRecord, string htmlContent)
		{
			// New access objects are created on every call against the same host and login string;
			// only the shared user access member is reused.
			AbEntryAccess abEntryAccess = new AbEntryAccess( m_pMaHost, m_sLoginString);
			CSCaseAccess caseAccess = new CSCaseAccess( m_pMaHost, m_sLoginString);

			string accountName = "", specialInstructions = "", requestor = "", teamleader = "";

			string strCaseNumber = caseRecord.CaseNumber.m_sValue;

			ResourceManager resxStrings = new ResourceManager( "MetaValrariaTools.CommonStrings", this.GetType().Assembly);

			// These assignments change the caller's case record before any text is generated from
			// it.
			caseRecord.OwnerAddressBook = MxAbObject.GetAddressBookKeyFromConnectionId(m_pMaHost, m_sLoginString);
			caseRecord.OwnerAddressBookUserId = GetLoggedInUserId();

			AbEntryList abEntryList;

			// Read account
			MxKey mxKey = new MxKey();
			// The account is found by a contact key whose value is ClientId and ClientNumber
			// joined by a hyphen; e.g. 12 and 345 give "12-345".
			mxKey.ObjectName = "CONT"; // Contact
			mxKey.Value = caseRecord.ClientId.ToString() + "-" + caseRecord.ClientNumber.ToString(); // Business key
			string strSearchString = MxSearchString.MakeKEY( mxKey.ToString());
			abEntryList = abEntryAccess.ReadList( strSearchString, 0);
			if( abEntryList.Count > 0)
			{
				if( abEntryList.Count > 0)
				{
					// Only the first match is used, and GetType().Equals matches exact types, so
					// an entry of any other type, even a subclass of these three, leaves the name
					// empty.
					if( abEntryList[ 0].GetType().Equals( typeof( Individual)))
						accountName = ( abEntryList[ 0] as Individual).FullName.m_sValue;
					else if( abEntryList[ 0].GetType().Equals( typeof( Contact)))
						accountName = ( abEntryList[ 0] as Contact).FullName.m_sValue;
					else if( abEntryList[ 0].GetType().Equals( typeof( Company)))
						accountName = ( abEntryList[ 0] as Company).FullName.m_sValue;
				}
			}

			// Read contact who reported problem
			if( caseRecord.ContactKey.m_sValue.Length > 0)
			{
				strSearchString = MxSearchString.MakeKEY( caseRecord.ContactKey.m_sValue);
				abEntryList = abEntryAccess.ReadList( strSearchString, 0);
				if( abEntryList.Count > 0)
				{
					if( abEntryList[ 0].GetType().Equals( typeof( Individual)))
						requestor = ( abEntryList[ 0] as Individual).FullName.m_sValue;
					else if( abEntryList[ 0].GetType().Equals( typeof( Contact)))
						requestor = ( abEntryList[ 0] as Contact).FullName.m_sValue;
					else if( abEntryList[ 0].GetType().Equals( typeof( Company)))
						requestor = ( abEntryList[ 0] as Company).FullName.m_sValue;
				}
			}

			// Read AssignedTo 
			UserList ulist = m_pUserAccess.ReadList( "", 0);
			// The user list read just above serves both the AssignedTo and the CaseOwner lookup.
			// Keys are matched with culture-sensitive CompareTo against each user's key string,
			// and the first match wins.
			if( caseRecord.AssignedTo.m_sValue.Length > 0)
			{
				foreach( User u in ulist)
				{
					if( 0 == caseRecord.AssignedTo.m_sValue.CompareTo( u.m_key.ToString()))
					{
						// The assigned user's display name is held in specialInstructions, which
						// CreateNotificationSubject receives in that position.
						specialInstructions = u.DisplayName;
						break;
					}
				}
			}

			// Read TeamLeader 
			if( caseRecord.CaseOwner.m_sValue.Length > 0)
			{
				foreach( User u in ulist)
				{
					if( 0 == caseRecord.CaseOwner.m_sValue.CompareTo( u.m_key.ToString()))
					{
						teamleader = u.DisplayName;
						break;
					}
				}
			}

			string productKey = "", productCategoryKey = "";
			// Both keys stay empty strings unless ReadProductAndCategory fills them through the
			// ref parameters.
			caseAccess.ReadProductAndCategory( caseRecord.m_key.ToString(), ref productKey, ref productCategoryKey);

			string issue = caseRecord.Subject.m_sValue;
			string supportCategory = caseAccess.CreateNotificationSubject( resxStrings, false, caseRecord, strCaseNumber, issue, accountName, requestor, specialInstructions, teamleader, productCategoryKey, productKey);
			string csrBody = caseAccess.CreateNotificationDescription( resxStrings, caseRecord, caseRecord.Description.ToString());
			// The subject is the localized CaseNumber label, the case number and the localized
			// Subject label, joined by " - ".
			string csrSubject = caseRecord.GetStringValue( resxStrings, "CaseNumber") + " - " + strCaseNumber + " - " + caseRecord.GetStringValue( resxStrings, "Subject");

			// Build the HTML body
			System.Text.StringBuilder body = new System.Text.StringBuilder();
			// The body runs in this order: generated subject text, a newline, the description, a
			// closing paragraph tag, a styled separator paragraph, then the caller's HTML appended
			// unchanged.
			body.Append( supportCategory);
			body.Append( "\n");
			body.Append( csrBody);
			body.Append( "</p>");
			body.Append( "<p style='"+"font-size:8pt; font-family:MS Sans Serif; border-style:solid; border-left-style:none;"+"border-right-style:none; border-width:medium; border-top-width:thin;"+"border-bottom-width:thin'>");
			body.Append( "\n");
			body.Append( htmlContent);

			csrBody = body.ToString();

			// Read addresses and create target string
			caseAccess.SetupDataReaderForRecipientEmailNotifications( caseRecord);
			string toString = "";
			foreach( User u in caseAccess.ReadRecipientEmailInfoFromDataReader( caseRecord, false))
			{
				string notEmail = u.Details.EmailAddress.m_sValue;
				// Entries collect in toString separated by semicolons, each built from a user's
				// display name and email address.
				Email.AddToEmailAddressString( ref toString, u.DisplayName, notEmail, ";");
			}
			// No email is created when no recipient was found or when the address string is not
			// shorter than the To field's maximum length; both cases return silently.
			if( toString.Length > 0)
			{
				Email email = new Email();
				if( email.To.m_iMaximumLength > toString.Length)
				{
					try
					{
						EmailAccess emailAccess = new EmailAccess( m_pMaHost, m_sLoginString);
						email.From.Value = caseAccess.m_sDefaultFromAddress;
						email.To.Value = toString;
						email.Subject.Value = csrSubject;
						email.Body.Value = csrBody;
						email.Type.Value = 0;
						emailAccess.Insert( email);
					}
					catch( Exception)
					{   
						// ignore exception to not let the email sending break the save
					}
				}
			}
		}

		/// <summary>
		/// Generates email based on value parameters and sends/adds to queue
		/// </summary>
		/// <param name="oppRecord">An entire opportunity record from which certain fields are translated to email</param>
		/// <param name="htmlContent">The html content that the user is currently seeing, embedded in the email</param>
		private void SendMessageForTeamOpportunity( Valraria.Data.Opportunity oppRecord, string htmlContent)
		{
			// Works like SendMessageForSupportCase, but takes the account from the opportunity's
			// ParentKey and the team name and leader from the opportunity.
			AbEntryAccess abEntryAccess = new AbEntryAccess( m_pMaHost, m_sLoginString);
			OpportunityAccess oppAccess = new OpportunityAccess( m_pMaHost, m_sLoginString);

			string accountName = "", requestor = "", teamName = null, teamLeader = "";
			string strOppId = oppRecord.OpportunityId.m_sValue;

			ResourceManager resxStrings = new ResourceManager( "MetaValrariaTools.CommonStrings", this.GetType().Assembly);

			// As with cases, the caller's opportunity record is changed here before text is built
			// from it.
			oppRecord.OwnerAddressBook = MxAbObject.GetAddressBookKeyFromConnectionId(m_pMaHost, m_sLoginString);
			oppRecord.OwnerAddressBookUserId = GetLoggedInUserId();

			AbEntryList abEntryList;

			// Read account
			string strSearchString = MxSearchString.MakeKEY( oppRecord.ParentKey);
			abEntryList = abEntryAccess.ReadList( strSearchString, 0);
			if( abEntryList.Count > 0)
			{
				if( abEntryList.Count > 0)
				{
					if( abEntryList[ 0].GetType().Equals( typeof( Individual)))
					{
						accountName = ( abEntryList[ 0] as Individual).FullName.m_sValue;
					}
					else if( abEntryList[ 0].GetType().Equals( typeof( Contact)))
					{
						accountName = ( abEntryList[ 0] as Contact).FullName.m_sValue;
					}
					else if( abEntryList[ 0].GetType().Equals( typeof( Company)))
					{
						accountName = ( abEntryList[ 0] as Company).FullName.m_sValue;
					}
				}
			}

			// Read contact who reported problem
			if( oppRecord.ContactKey.m_sValue.Length > 0)
			{
				strSearchString = MxSearchString.MakeKEY( oppRecord.ContactKey.m_sValue);
				abEntryList = abEntryAccess.ReadList( strSearchString, 0);
				if( abEntryList.Count > 0)
				{
					if( abEntryList[ 0].GetType().Equals( typeof( Individual)))
					{
						requestor = ( abEntryList[ 0] as Individual).FullName.m_sValue;
					}
					else if( abEntryList[ 0].GetType().Equals( typeof( Contact)))
					{
						requestor = ( abEntryList[ 0] as Contact).FullName.m_sValue;
					}
					else if( abEntryList[ 0].GetType().Equals( typeof( Company)))
					{
						requestor = ( abEntryList[ 0] as Company).FullName.m_sValue;
					}
				}
			}

			// Read TeamName
			teamName = oppRecord.TeamName.m_sValue;

			// Read TeamLeader 
			OptionList ulist = oppAccess.ReadUserList( oppRecord.Team.m_sValue);
			// The team leader is first looked up, ignoring case, among the team's option values.
			// Only when no option matches is the user access asked directly for that value.
			if( !String.IsNullOrEmpty( oppRecord.TeamLeader.m_sValue))
			{
				bool found = false;
				foreach( Option o in ulist)
				{
					if( String.Compare( o.m_sFieldVal, oppRecord.TeamLeader.m_sValue, true) == 0)
					{
						found = true;
						teamLeader = o.m_sDisplayVal;
						break;
					}
				}
				if( !found)
				{
					teamLeader = m_pUserAccess.GetUser( oppRecord.TeamLeader.m_sValue).DisplayName;
				}
			}

			string productKey = "", productCategoryKey = "";
			oppAccess.ReadProductAndCategory( oppRecord.m_key.ToString(), ref productKey, ref productCategoryKey);

			string strSubject = oppRecord.Objective.m_sValue;
			string oppTeamMember = oppAccess.BuildNotificationDetails( resxStrings, oppRecord, strOppId, strSubject, accountName, requestor, teamLeader, teamName, productCategoryKey, productKey);
			string strComment = oppRecord.Comment.m_sValue;
			string studentNotes = oppAccess.BuildNotificationComment( resxStrings, oppRecord, strComment);
			string strDescript = oppRecord.Objective.m_sValue;
			// With label values "Opp Id" and "Subject", id 17 and objective Renewal, this gives
			// "Opp Id - 17 - Subject: Renewal".
			string studentNotesSubject = oppRecord.GetStringValue( resxStrings, "Opp Id") + " - " + strOppId + " - " + oppRecord.GetStringValue( resxStrings, "Subject") + ": " + strDescript;

			// Build the HTML body
			StringBuilder body = new StringBuilder();
			body.Append( oppTeamMember);
			body.Append( "\n");
			body.Append( studentNotes);
			body.Append( "</p>");
			body.Append( "<p style='"+"font-size:8pt; font-family:MS Sans Serif; border-style:solid; border-left-style:none;"+"border-right-style:none; border-width:medium; border-top-width:thin;"+"border-bottom-width:thin'>");
			body.Append( "\n");
			body.Append( htmlContent);

			studentNotes = body.ToString();

			// Read addresses and create target string
			oppAccess.GetNotificationEmailList( oppRecord);
			string toString = "";
			foreach( User u in oppAccess.GetNotificationUserList( oppRecord, false))
			{
				string notEmail = u.Details.EmailAddress.m_sValue;
				Email.AddToEmailAddressString( ref toString, u.DisplayName, notEmail, ";");
			}
			if( toString.Length > 0)
			{
				Email email = new Email();
				if( email.To.m_iMaximumLength > toString.Length)
				{
					try
					{
						EmailAccess emailAccess = new EmailAccess( m_pMaHost, m_sLoginString);
						// The sender here is the access object's notify address, not the default
						// address used for cases.
						email.From.Value = oppAccess.m_sNotifyFromAddress;
						email.To.Value = toString;
						email.Subject.Value = studentNotesSubject;
						email.Body.Value = studentNotes;
						email.Type.Value = 0;
						emailAccess.Insert( email);
					}
					catch( Exception)
					{   
						// ignore exception to not let the email sending break the save
					}
				}
			}
		}

		/// <summary>
		/// Opens the EntryAccess for the given owner address book
		/// </summary>
		/// <param name="sOwnerAddressBook">Owner address book</param>
		private void OpenEntryAccess( string sOwnerAddressBook)
		{
			// Repeated calls with the same non-null book return early. The entry access is created
			// once when first needed and after that only switched to the requested book. A null
			// request never returns early and records null.
			if( m_sOwnerAddressBook != null && m_sOwnerAddressBook == sOwnerAddressBook)
			{
				return;
			}

			if( m_pAbEntryAccess == null)
			{
				m_pAbEntryAccess = new AbEntryAccess( m_pMaHost, m_sLoginString);
			}

			m_pAbEntryAccess.SetOwnerAddressBook( sOwnerAddressBook);

			m_sOwnerAddressBook = sOwnerAddressBook;
		}

		/// <summary>
		/// Returns s unchanged when n is 0. Otherwise it puts -n in front of s, written in decimal
		/// and padded with zeros on the left to 12 characters. E.g. n = -42 with s = "X" gives
		/// "000000000042X", and a positive n = 3 gives "0000000000-3" followed by s.
		/// </summary>
		private static string Npad( int n, string s)
		{
			string retval;

			if( 0 == n)
			{
				retval = s;
			}
			else
			{
				retval = Convert.ToString( -n).PadLeft( 12, '0') + s;
			}

			return retval;
		}

		#endregion <private>

		#region <protected>

		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose( bool disposing)
		{

			if( disposing)
			{
				// ClearOwnUdfSavedData runs first and base.Dispose sits in the finally block, so
				// base cleanup still runs if clearing throws.
				try
				{

					ClearOwnUdfSavedData();

				}
				finally
				{
					
					base.Dispose( disposing);

				}

						   
			}
			else
			{   // finalize called ... we can do unmanaged only cleanup (nothing found so far)
				base.Dispose( disposing);
			}

		}

		#endregion <protected>

		#endregion <methods>

		#region <members>

		/// <summary>
		/// This shared compiled pattern matches a run of word characters, '&amp;' and '=', then an
		/// optional ';', then the literal _U40_. E.g. in "a=1;_U40_" it matches the whole text and
		/// captures "a=1".
		/// </summary>
		static System.Text.RegularExpressions.Regex m_ssUdfCleanupRegex = new System.Text.RegularExpressions.Regex( @"([\w&_=]*);?_U40_", System.Text.RegularExpressions.RegexOptions.Compiled);

		#endregion <members>

	}
}
