/*
 * Turns an Outlook mail item into a customer-service case on the server, or files it as a document
 * under a case that already exists. GetSaveMode shows an options dialog and stores the chosen
 * mode, case key and address-book entry in fields. CreateCSCase must be called after it: it
 * records the session and dispatches on that mode. The case paths work out the related entries and
 * let the user edit subject and description in a dialog. They then save the case through
 * TalkToServer and attach the mail to each returned case through SaveEmailToCase.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Globalization;
using Microsoft.Office.Interop.Outlook;
using Interop.MaOutlAddinMAPIHelperLib;

namespace BrivoRia
{
	/// <summary>
	/// CS Cases saver
	/// </summary>
	class CSCaseSaver
	{
		public enum SaveHow
		{
			None = 0,
			NewContactAndCase = 1,// save new contact and case for it.
			ForRelated		  = 2,// choose existing contact.
			ForSelectedAB	  = 3,// default AB entry.
			JustEmail         = 4 // save email to case only;
		};

		// ************* Methods ******************//

		//save mail item as cscase into valraria
		public void CreateCSCase(NameSpace Session,
			MailItem mailitem,//mail item to be saved as cscase
			ContactItem contactitem)//contact item related to the mail item.
		{
			Logger.Enter("CreateCSCase");
			m_Session = Session;
			// m_SaveHow comes from the last GetSaveMode call. None, which includes a cancelled
			// dialog, matches no case, so nothing happens.
			switch( m_SaveHow )
			{
				case SaveHow.NewContactAndCase:
					// Rights are first checked from what is already loaded. When that says no,
					// rights are reloaded from the server. A successful reload means the user
					// really lacks the right and gets the message; a failed reload is a server
					// problem and is diagnosed instead.
					if( ValrariaRights.GetCsCaseInsert( null ) )
					{
						CreateContactAndCase( mailitem, contactitem );
					}
					else
					{
						TalkToServer talk = new TalkToServer();
						if( ValrariaRights.LoadRights( talk ) )
						{
							MessageBox.Show( UtilitiesResString.ResString( "NO_CSCASE_INSERT_RIGHTS" ),
								UtilitiesResString.ResString( "VALRARIA_CRM" ) );
						}
						else
						{
							talk.DiagnoseFailedCall();
						}
					}
					break;
				case SaveHow.ForRelated:
					// Same rights check and fallback as the new-contact case; only the creation
					// call differs.
					if( ValrariaRights.GetCsCaseInsert( null ) )
					{
						CreateForRelated( mailitem );
					}
					else
					{
						TalkToServer talk = new TalkToServer();
						if( ValrariaRights.LoadRights( talk ) )
						{
							MessageBox.Show( UtilitiesResString.ResString( "NO_CSCASE_INSERT_RIGHTS" ),
								UtilitiesResString.ResString( "VALRARIA_CRM" ) );
						}
						else
						{
							talk.DiagnoseFailedCall();
						}
					}
					break;
				case SaveHow.ForSelectedAB:
					// Same rights check and fallback again, here before building a case for the
					// address-book entry chosen in the options dialog.
					if( ValrariaRights.GetCsCaseInsert( null ) )
					{
						CreateCSCaseForCurrentABEntry( mailitem );
					}
					else
					{
						TalkToServer talk = new TalkToServer();
						if( ValrariaRights.LoadRights( talk ) )
						{
							MessageBox.Show( UtilitiesResString.ResString( "NO_CSCASE_INSERT_RIGHTS" ),
								UtilitiesResString.ResString( "VALRARIA_CRM" ) );
						}
						else
						{
							talk.DiagnoseFailedCall();
						}
					}
					break;
				case SaveHow.JustEmail:
					// Only this mode skips the case-insert check. SaveEmailToCase checks
					// document-insert rights itself and files the mail under the case key picked
					// in the options dialog.
					SaveEmailToCase( mailitem, m_Case_Key );
					break;
			}//switch

			Logger.Leave("CreateCSCase");
		}//CreateCSCase

		// let the user confirm the related entries, then create a case for them
		private void CreateForRelated( MailItem item )
		{
			// Builds candidate entries from the mail's addresses and lets the user pick among them
			// in the confirm dialog. The picks are handed to CreateCaseFromMail, which creates the
			// case for them.
			Logger.Enter( "CreateForRelated" );

			string sId = "";

			MAPIHelper mapiHelper = null;
			string sSenderNameAddress = "";
			string sToList = "";
			string sCC = "";
			string sBcc = "";
			string sSenderName = "";
			string sSenderAddress = "";
			bool bIsFormDraft = true;

			mapiHelper = UtilitiesGetMAPIHelper.GetMAPIHelper();
			if( null != mapiHelper )
			{
				// An unsaved item is saved first so that EntryID holds the identifier that the
				// MAPI helper calls below use to look up the message.
				if( !item.Saved )
					item.Save();

				sId = item.EntryID;

				// A message not found in Sent Items is treated as one still being written. For
				// such a message only the sender is offered; otherwise the To, CC and Bcc
				// recipients are parsed and offered.
				bIsFormDraft = !(mapiHelper.MessageIsInSentItems( sId ));

				// get user info 
				mapiHelper.GetRecipients( sId, out sToList, out sCC, out sBcc );
				mapiHelper.GetSenderNameAndAddress( sId, out sSenderName, out sSenderAddress );
				sSenderNameAddress = EmailSaver.MakeNameAddress( sSenderName, sSenderAddress );

				// if in sent items, either way, get to list
				if( !bIsFormDraft )
				{
					EmailSaver.ParseNameAddress( sToList, ref sSenderName, ref sSenderAddress );
				}

				ArrayList toList = new ArrayList();
				ArrayList CCList = new ArrayList();
				ArrayList BccList = new ArrayList();
				string sDisplayNameSender = "";
				string sAddressSender = "";
				// For a draft the sender is split once: the address goes into BccList and the
				// display name into CCList. The same pair of lists is then handed to the confirm
				// dialog.
				if( bIsFormDraft ) // user is writing email 
				{
					EmailSaver.ParseNameAddress( sSenderNameAddress, ref sDisplayNameSender, ref sAddressSender );
					BccList.Add( sAddressSender );
					CCList.Add( sDisplayNameSender );

				}
				else // message in sent items 
				{
					
					// All three recipient strings are parsed into the same pair of lists, in To,
					// CC, Bcc order.
					EmailSaver.ParseNameAddressList( sToList, ref CCList, ref BccList );
					EmailSaver.ParseNameAddressList( sCC, ref CCList, ref BccList );
					EmailSaver.ParseNameAddressList( sBcc, ref CCList, ref BccList );
				}
				bool ShowAttachments = false;
				// The dialog returns the user's picks in toList. CreateCaseFromMail casts each
				// pick to ValrariaContact, so the dialog must fill the list with such objects.
				if ( EmailSaver.ConfirmSaveEmailDlg( m_Session, BccList, CCList,
					ref toList,
				ref sDisplayNameSender,
					UtilitiesResString.ResString( "CONFIRM_DIALOG_CAPTION_CASE" ), "", ref ShowAttachments ) )
				{
					// Confirming with nothing picked creates no case.
					if( 0 != toList.Count )
						CreateCaseFromMail( item, toList );


				}

			}

			Logger.Leave( "CreateForRelated" );

		}

		private void CreateContactAndCase
		(
			MailItem mailitem,
			ContactItem contactitem
		)
		{
			Logger.Enter("CreateContactAndCase");

			ContactSaver saver = new ContactSaver();
			ValrariaContact contactCreated = null;
			// The contact is written to the server without the already-exists popup. A case is
			// created only when that save succeeds and hands back the created contact.
			saver.m_bPopExistsMessage = false;
			if( true == saver.SaveContactToValraria( m_Session, contactitem, out contactCreated ) )
			{
				CreateCaseFromMail( mailitem, contactCreated );
			}

			Logger.Leave("CreateContactAndCase");
		}//CreateContactAndCase

		//save the email as document for a cs case.
		private bool SaveEmailToCase( MailItem item, string sCaseKey )
		{
			Logger.Enter("SaveEmailToCase");

			
			// Returns true when the user confirmed the save in the server's dialog, or when
			// document-insert rights are missing. Otherwise it returns false, including when no
			// MAPI helper is available.
			bool bRc = false; // if supressed documents inserts return TRUE
			if( ValrariaRights.GetDocumentInsert( null ) )
			{

				string sSenderNameAddress = "";
				string sToList = "";
				string sCC = "";
				string sBcc = "";
				string sSubject = "";
				string sBody = "";
				string sId = "";
				MAPIHelper mapiHelper = null;
				string sSenderName = "";
				string sSenderAddress = "";

				mapiHelper = UtilitiesGetMAPIHelper.GetMAPIHelper();
				if( null != mapiHelper )
				{
					if( !item.Saved )
						item.Save();
					sId = item.EntryID;

					mapiHelper.GetRecipients( sId, out sToList, out sCC, out sBcc );

					mapiHelper.GetSenderNameAndAddress( sId, out sSenderName, out sSenderAddress );

					//get sender name and address.
					sSenderNameAddress = EmailSaver.MakeNameAddress( sSenderName, sSenderAddress );

					if( null == item.Subject )
						sSubject = "";
					else
						sSubject = item.Subject;

					bool bHasHTMLBody = false;
					// The MAPI helper reports whether the body is HTML. The Outlook body property
					// of the matching kind then replaces the helper's text whenever that property
					// is not null.
					sBody = mapiHelper.GetBody( item.EntryID, out bHasHTMLBody );
					if( bHasHTMLBody )
					{
						if( null != item.HTMLBody )
							sBody = item.HTMLBody;
					}
					else
					{
						if( null != item.Body )
							sBody = item.Body;
					}

					bool bIncludeAttachments = Options.m_bIncludeAttachment;

					ArrayList attachments = new ArrayList();

					// With attachments included, LinkAttachmentCIDs takes the body by reference,
					// so sBody may be rewritten to point at the collected attachments.
					if( bIncludeAttachments )
					{
						EmailSaver.AddAllAttachments( mapiHelper, item.EntryID, ref attachments );
						EmailSaver.LinkAttachmentCIDs( ref sBody, ref attachments );
					}

					DateTime dtReceivedTime = item.ReceivedTime;
					// When ReceivedTime equals this fixed date, the sent time is used as the
					// document date instead.
					if( item.ReceivedTime == DateTime.ParseExact( "01/01/4501", "MM/dd/yyyy", CultureInfo.InvariantCulture ) )
						dtReceivedTime = item.SentOn;

					ArrayList arrDocumentMasterKeys = new ArrayList();
					// The document is attached to exactly one master: the given case.
					arrDocumentMasterKeys.Add( sCaseKey );

					// This flag requires the item to have been sent and to sit outside Sent Items.
					// In Sent Items it gives false; sent and elsewhere gives true; unsent always
					// gives false.
					bool bIsFormDraft = (!mapiHelper.MessageIsInSentItems( item.EntryID )) && item.Sent;


					// create an instance of email item
					EmailItemInstance emailInstance = new EmailItemInstance( item, mapiHelper );

					TalkToServer talkToServer = new TalkToServer();

					bool confirmDlgDisplayed = false;
					string MsgID = "";
					string inReplyTo = "";
					string References = "";

					if( talkToServer.SaveEmailAsDocument(
													arrDocumentMasterKeys,
													bIsFormDraft, // bBccFlag,
													dtReceivedTime, // dtDateStamp,
													sSenderNameAddress, // sAddress,
													sToList, // sTo,
													sCC, // sCC,
													sBcc, // sBcc,
													sSubject, // sSubject,
													sBody, // sText,
													bHasHTMLBody,
													attachments,  // AttachmentsArray
													false, // emailTracking
													false, //emailTrackingByAddress
													false, // AutoSave
													emailInstance,
													MsgID,
													inReplyTo,
													References,
													ref confirmDlgDisplayed) )
					{
						// Status changes only when the server call succeeded and its confirm
						// dialog was shown. A success without the dialog leaves the status alone,
						// and the method returns false.
						if( true == confirmDlgDisplayed )
						{
							//User need email status as Saved By User
							emailInstance.EmailStatus = EmailItemInstance.enEmailStatus.eSavedByUser;
							bRc = true;
						}
					}

				}

			}
			else
			{
				bRc = true;// will display rights denied message elsewhere
			}

			Logger.Leave("SaveEmailToCase");
			return bRc;

		}//SaveEmailToCase

		private void CreateCSCaseForCurrentABEntry
		(
			MailItem mailitem
		)
		{
			Logger.Enter("CreateCSCaseForCurrentABEntry");

			// m_Client is the address-book entry chosen in the options dialog. When none was
			// chosen, no case is made.
			if( null != m_Client )
			{
				CreateCaseFromMail(
					mailitem,
					m_Client );
			}

			Logger.Leave("CreateCSCaseForCurrentABEntry");
		}//CreateCSCaseForCurrentABEntry

		
		private void CreateCaseFromMail
		(
			MailItem mailitem,
			ValrariaContact contact
		)
		{
			// Wraps a single contact in a one-element list so that the new-contact and
			// address-book paths share the list overload.
			Logger.Enter("CreateCaseFromMail3");

			ArrayList ABEntries = new ArrayList();
			ABEntries.Add( contact );

			CreateCaseFromMail(
				mailitem,
				ABEntries );

			Logger.Leave("CreateCaseFromMail3");
		}//CreateCaseFromMail

		// Create case for the messageitem, associate to the      
		//     ABEntry
		private void CreateCaseFromMail( MailItem mailitem, ArrayList ABEntries )
		{
			Logger.Enter( "CreateCaseFromMail" );

			bool bHasHTMLBody;
			string sBodyDescription;
			MAPIHelper mapiHelper = null;
			String CompanyRelated = "";
			string ContactRelated;
			string inDescription;
			string inSubject;
			string inProductCategory = "";
			string inCategoryName = "";
			ArrayList newCaseKeys = new ArrayList();
			ArrayList listOfKeys = new ArrayList();

			// Creates a case linked to every given entry after the user edits its text, then files
			// the mail under each case key the server returns.
			TalkToServer talkToServer = new TalkToServer();

			// connect to MAPIHelper
			mapiHelper = UtilitiesGetMAPIHelper.GetMAPIHelper();
			// Without a MAPI helper, or with an empty entry list, nothing is created and no dialog
			// appears.
			if( mapiHelper == null )
				return;

			if( 0 != ABEntries.Count )
			{

				// determine related contact and company names from type pair passed in or contact passed in.
				if( 1 == ABEntries.Count )
				{

					// A single person entry gets its company looked up as its parent. The code
					// reads the parent keys first, then runs a by-key client search and takes the
					// first match's name. If either call fails or finds nothing, the company label
					// stays empty. A single non-person entry fills only the company label.
					ValrariaContact contact = (ValrariaContact)ABEntries[0];
					if( contact.Type == ValrariaContact.TContactType.Contact )
					{
						ContactRelated = contact.DisplayName;
						ArrayList parentKeys = new ArrayList();
						ArrayList parents = new ArrayList();
						ArrayList matches = new ArrayList();

						parentKeys.Add( contact.Key );

						// try to get the parent company related.
						if(
							true == talkToServer.GetParentKeys( parentKeys, ref parents )
							&& 0 < parents.Count
							&& true == talkToServer.SearchClients(
							false, //	bIgnoreOutlookContacts,
							false, //	bSearchCompany,
							TalkToServer.SearchClientsHow.ByKey, //	sortHow,
							parents, // compound keys of the matches
							ref matches ) )
						{
							if( 0 < matches.Count )
							{
								CompanyRelated = ((ValrariaContact)matches[0]).DisplayName;
							}
						}
					}
					else
					{
						CompanyRelated = contact.DisplayName;
						ContactRelated = "";
					}

				}
				else
				{
					// With two or more entries, both labels show the same placeholder text instead
					// of any one name.
					CompanyRelated = UtilitiesResString.ResString( "CS_MULTIPLE_ENTRIES" );
					ContactRelated = UtilitiesResString.ResString( "CS_MULTIPLE_ENTRIES" );

				}

				// Every entry's key is sent to the server, whatever its type.
				for( int index = 0; index < ABEntries.Count; index++ )
				{
					listOfKeys.Add( ((ValrariaContact)ABEntries[index]).Key );
				}

				// get body of message

				sBodyDescription = mapiHelper.GetBody( mailitem.EntryID, out bHasHTMLBody );

				if( bHasHTMLBody )
				{
					if( null != mailitem.HTMLBody )
						sBodyDescription = mailitem.HTMLBody;

				}
				else
				{

					if( null != mailitem.Body )
						sBodyDescription = mailitem.Body;

				}

				// The dialog always gets plain text. An HTML body is converted only after the body
				// source has been chosen.
				if( bHasHTMLBody )
				{
					sBodyDescription = mapiHelper.ConvertHTMLToPlainText( sBodyDescription );
				}

				string inSubjectOrgi = "";
				if( null != mailitem.Subject )
				{
					inSubjectOrgi = mailitem.Subject;
				}

				CreateCSCaseEditDlg dlg = new
					CreateCSCaseEditDlg( ContactRelated,
					CompanyRelated,
					inSubjectOrgi,
					sBodyDescription );
				dlg.ShowDialog();

				if( DialogResult.OK == dlg.DialogResult )
				{

					inDescription = dlg.textBoxDescription.Text;
					inSubject = dlg.textBoxSubject.Text;
					// Product and category are read from a static member of the dialog class, not
					// from this dialog instance.
					inProductCategory = CreateCSCaseEditDlg.m_ProductCategory.Products.DisplayValue();
					inCategoryName = CreateCSCaseEditDlg.m_ProductCategory.Categories.DisplayValue();

					// Subject, category and product pass through DecodeDisplayString; the
					// description is sent exactly as typed.
					if( !talkToServer.SaveCSCase(
						inDescription,
						Utilities.DecodeDisplayString( inSubject ),
						Utilities.DecodeDisplayString( inCategoryName ),
						Utilities.DecodeDisplayString( inProductCategory ),
						listOfKeys,
						ref newCaseKeys ) )
					{
						talkToServer.DiagnoseFailedCall();
					}
					else
					{

						// The user has select one or more clients, create a document for every case created.
						foreach( String sCaseKey in newCaseKeys )
						{
							// SaveEmailToCase runs once per returned key. For example, three new
							// case keys mean three separate document saves, each with its own
							// rights check.
							SaveEmailToCase( mailitem, sCaseKey );
						}
					}
				}

			}

			Logger.Leave( "CreateCaseFromMail" );
		}//CreateCaseFromMail

			
		
				//convert an uncompany, contact pair into a company, contact pair.
		void ConvertRawToCompanyContactPair(
			ArrayList raw,// clients pair array, some clients are uncompany, need convert them.
			ArrayList pairs // return pairs of client and contact
			)
		{
		}//ConvertRawToCompanyContactPair

		// GetAutoOrSaveMode
		// display a dialog to user
		//
		// out:
		//	returned mode the user has selected
		// returned
		//	if cancel was pressed;
		public SaveHow GetSaveMode()
		{
			// The first checked radio button, tested in this order, decides the mode. Cancel, or
			// no button checked, gives None.
			CreateCSCaseOptionsDlg dlg = new CreateCSCaseOptionsDlg();

			// display the dialog.
			dlg.ShowDialog();

			if( DialogResult.OK != dlg.DialogResult )
			{
				m_SaveHow = SaveHow.None;
			}
			else if( true == dlg.radioButtonNewCandC.Checked )
			{
				m_SaveHow = SaveHow.NewContactAndCase;
			}
			else if( true == dlg.radioButtonRelated.Checked )
			{
				m_SaveHow = SaveHow.ForRelated;
			}
			else if( true == dlg.radioButtonCreateCaseForAB.Checked )
			{
				m_SaveHow = SaveHow.ForSelectedAB;
			}
			else if( true == dlg.radioButtonSaveEmailToCase.Checked )
			{
				m_SaveHow = SaveHow.JustEmail;
			}
			else
			{
				m_SaveHow = SaveHow.None;
			}

			// The case key and the address-book entry are copied even after cancel. CreateCSCase
			// uses the key only for JustEmail and the entry only for ForSelectedAB.
			m_Case_Key = dlg.sSelectedCSCaseKey;

			m_Client = dlg.SelectedABEntry;


			return m_SaveHow;

		}//GetSaveMode

		// data
		private NameSpace m_Session;
		/// <summary>
		/// Written only by GetSaveMode and read by CreateCSCase.
		/// </summary>
		private SaveHow m_SaveHow;
		private ValrariaContact m_Client;
		private string m_Case_Key = "";
		} // class CSCaseSaver
}
