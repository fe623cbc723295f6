/*
 * Scans every mail folder of the Outlook session for recently created, sent mail that has no
 * tracking status yet, and files the tracked messages on the server as documents. Settings and the
 * last run time live under one current-user registry key. LoadOptions runs in the constructor, and
 * CreateDefaultOptions can seed defaults. Run sets up the per-run state (server link, MAPI helper,
 * item list, package counter) and walks folders recursively through ProcessFolder, which gathers
 * items into packages. ProcessPackage asks the server for tracking masters and saves each item
 * with SaveItemAsDocument. Run nulls the per-run fields at its end, so the private methods work
 * only inside a Run.
 */
#region Headers
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Win32;
using Microsoft.Office.Interop.Outlook;
using Interop.MaOutlAddinMAPIHelperLib;
using System.Runtime.InteropServices;
using System.Globalization;
#endregion

namespace BrivoRia
{
	class EmailAutoSave
	{
		#region Constants
			/// <summary>
			/// Once five packages of ten items have been sent, any folder entered afterwards
			/// returns at once for the rest of the run.
			/// </summary>
			private const int PACK_SIZE = 10;
			private const int MAX_PACK_COUNT = 5;
		#endregion 

		#region Constructors
		/// <param name="Application"></param>
		public EmailAutoSave( _Application Application )
		{
			m_Application = Application;
			LoadOptions();
		}//Constructor
		#endregion 

		#region Properties

		public int TrackInterval { get; private set; }

		public bool Enabled
		{
			get
			{
				// A missing key leaves TrackInterval at 0, and a missing value reads as -1. Either
				// way tracking is off.
				return TrackInterval > 0;
			}
		}

		private string[] SkipFolders { get; set; }

		#endregion

		#region Methods

		public void LoadOptions()
		{
			const string regkey = "Software\\Valraria Software\\Valraria\\Modules\\BrivoRia\\EmailTracking";
			// Without the key nothing is read, and TrackInterval and SkipFolders keep whatever
			// values they already had.
			RegistryKey outlookRegKey = Registry.CurrentUser.OpenSubKey(regkey);
			if (outlookRegKey == null)
				return;
			TrackInterval = (Int32)outlookRegKey.GetValue("TrackInterval", -1);

			string sSkipFolders = (String)outlookRegKey.GetValue("SkipFolders", null);
			if (String.IsNullOrEmpty(sSkipFolders))
				SkipFolders = new string[0];
			else
				SkipFolders = sSkipFolders.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries);

			Options.m_sEmailTrackCategories = (String)outlookRegKey.GetValue("TrackCategories", "");

		} //LoadOptions

		public void SaveOptions()
		{
			//store CRM options
			const string regkey = "Software\\Valraria Software\\Valraria\\Modules\\BrivoRia\\EmailTracking";
			RegistryKey outlookRegKey = Registry.CurrentUser.CreateSubKey(regkey);
			if (outlookRegKey != null)
			{
				// Only the interval and the folder list are written; TrackCategories is left as it
				// stands in the registry.
				outlookRegKey.SetValue("TrackInterval", TrackInterval);
				string sSkipFolders = "";
				foreach (string sFolder in SkipFolders)
				{
					sSkipFolders = sSkipFolders + sFolder + ";";
				}
				outlookRegKey.SetValue("SkipFolders", sSkipFolders);
			}


		} //SaveOptions
		public void CreateDefaultOptions()
		{
			//store CRM options
			const string regkey = "Software\\Valraria Software\\Valraria\\Modules\\BrivoRia\\EmailTracking";
			RegistryKey outlookRegKey = Registry.CurrentUser.OpenSubKey(regkey);
			// The defaults (interval 5, skip Drafts) are written only when the key is missing or
			// has no SkipFolders value. Settings that already exist are not touched.
			if (outlookRegKey == null)
			{
				TrackInterval = 5;
				string skipFromderlist = "Drafts";
				SkipFolders = skipFromderlist.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
				SaveOptions();
			}
			else
			{
				if (null == outlookRegKey.GetValue("SkipFolders"))
				{
					TrackInterval = 5;
					string skipFromderlist = "Drafts";
					SkipFolders = skipFromderlist.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
					SaveOptions();
				}
			}
		} //CreateDefaultOptions

		private void ClearProcessingItems()
		{
			// Packaged items are COM objects held until their package is done. Releasing them here
			// matches the immediate release of rejected items in ProcessFolder.
			foreach (EmailItemInstance emailItemInstance in m_ProcessingItems)
			{
				if (Marshal.IsComObject(emailItemInstance.MailItem)) Marshal.ReleaseComObject(emailItemInstance.MailItem);
			}
			m_ProcessingItems.Clear();
		}

		public bool Run()
		{
			m_nPackCount = 0;
			m_TalkToServer = new TalkToServer();
			m_ProcessingItems = new List<EmailItemInstance>();
			m_MapiHelper = UtilitiesGetMAPIHelper.GetMAPIHelper();

			if (m_MapiHelper == null)
				return false;

			if (!ValrariaRights.GetDocumentInsert(m_TalkToServer))
				return false;



			// The previous run time is read before being replaced with now, so this run filters
			// from the earlier time. For example, a last run on 10 March yields items created on
			// or after 5 March.
			DateTime dtLastProcessed = LastProcessed;
			LastProcessed = DateTime.Now;
			// This filter is only logged; ProcessFolder builds the same filter again for each
			// folder.
			String dateLimit = String.Format("[CreationTime]>='{0}'", dtLastProcessed.AddDays(-5).ToString("d"));
			Logger.Log("MAPI filter: " + dateLimit);

			bool success = true;

			// Top-level stores are walked in order. The first failing folder stops the walk and
			// also skips the final package.
			foreach (MAPIFolder folder in m_Application.Session.Folders)
			{
				if (!ProcessFolder(folder, dtLastProcessed))
				{
					success = false;
					break;
				}
			}

			// Items left in a partly filled package are sent here.
			if (success)
				success = ProcessPackage();

			ClearProcessingItems();
			m_ProcessingItems = null;
			m_TalkToServer = null;
			m_MapiHelper = null;
			return success;
		}//Run

		private bool ProcessFolder(MAPIFolder MAPIFolder, DateTime dtLastProcessed)
		{
			// Folders whose default item type is not mail are skipped along with their subfolders,
			// and this does not fail the run.
			if (MAPIFolder.DefaultItemType != OlItemType.olMailItem)
				return true;

			String debugmsg = String.Format("ProcessFolder: {0}", MAPIFolder.FolderPath);
			Logger.Enter(debugmsg);

			if (m_nPackCount >= MAX_PACK_COUNT)
			{
				Logger.Leave(debugmsg + " (batch size reached)");
				return true;
			}


			foreach (String name in SkipFolders)
			{
				// Names are compared case-insensitively against the folder's own name only, so
				// skipping a folder also skips all of its subfolders.
				if (MAPIFolder.Name.ToUpper() == name.ToUpper())
				{
					Logger.Leave(debugmsg + " (folder name is in skip folder list)");
					return true;
				}
			}

			// Recurrsion (sub folders)
			foreach (MAPIFolder subFolder in MAPIFolder.Folders)
			{
				if (!ProcessFolder(subFolder, dtLastProcessed))
					return false;
			}

			String dateLimit = String.Format("[CreationTime]>='{0}'", dtLastProcessed.AddDays(-5).ToString("d"));
			// The filter uses the current culture's short date and reaches five days before the
			// last run, so later runs see recent items again. The status check below leaves out
			// items whose status has already been set.
			Items tempMItems = MAPIFolder.Items.Restrict(dateLimit);
			foreach (object itemObj in tempMItems)
			{
				MailItem mailItem = itemObj as MailItem;
				// Only saved, sent items with an undefined tracking status are collected. Every
				// other item is released right away.
				if ( mailItem != null && mailItem.Saved && mailItem.Sent && EmailItemInstance.GetEmailStatus(mailItem) == EmailItemInstance.enEmailStatus.eUndefined)
				{
					m_ProcessingItems.Add(new EmailItemInstance(mailItem, m_MapiHelper));
					// A package is sent each time ten items have gathered. A failed package stops
					// the walk, and reaching the package limit stops this folder.
					if (m_ProcessingItems.Count >= PACK_SIZE)
					{
						if (!ProcessPackage())
						{
							Logger.Leave(debugmsg);
							return false;
						}
						if (m_nPackCount >= MAX_PACK_COUNT)
							break;
					}
				}
				else
				{
					if (Marshal.IsComObject(itemObj)) Marshal.ReleaseComObject(itemObj);
				}
			}

			Logger.Leave(debugmsg);
			return true;
		}

		private bool ProcessPackage()
		{
			if (m_ProcessingItems.Count == 0)
				return true;

			Logger.Enter("ProcessPackage");
			Logger.Log(String.Format("{0} items to process", m_ProcessingItems.Count));

			// get tracking masters
			if (m_TalkToServer.GetEmailTrackingList(m_ProcessingItems))
			{
				int nCount = 0;
				foreach (EmailItemInstance emailInstance in m_ProcessingItems)
				{
					// This count is used only for the log line; every item goes to
					// SaveItemAsDocument either way.
					if (emailInstance.TrackingMasterKeys.Count != 0 || emailInstance.TrackingMasterKeysByEmailAddreess.Count != 0)
						nCount++;
				}

				Logger.Log(String.Format("{0} items to save based on tracking rules", nCount));

				// loop through items, save tracked items
				foreach (EmailItemInstance emailInstance in m_ProcessingItems)
					SaveItemAsDocument(emailInstance);
			}
			else
			{
				Logger.Log("Error: not able to read tracking rules from server");
				Logger.Leave("ProcessPackage");
				return false;// not able to read tracking right
			}
			Logger.Leave("ProcessPackage");
			// Clearing here lets the next package start empty. The counter grows only for packages
			// whose tracking call succeeded.
			ClearProcessingItems();
			m_nPackCount++;

			return true;
		}//ProcessPackage

		private void SaveItemAsDocument(EmailItemInstance EmailInstance)
		{
			// Marking an untracked item eNone keeps it out of later scans, which collect only
			// eUndefined items.
			if (EmailInstance.TrackingMasterKeys.Count == 0 && EmailInstance.TrackingMasterKeysByEmailAddreess.Count == 0)
			{
				//nothing to be done for this email
				EmailInstance.EmailStatus = EmailItemInstance.enEmailStatus.eNone;
				return;
			}

			string sToList;
			string sCC;
			string sBcc;
			string sSenderName;
			string sSenderAddress;

			bool bHTMLOutput = false;
			string sId = EmailInstance.MailItem.EntryID;

			m_MapiHelper.GetRecipients(sId, out sToList, out sCC, out sBcc);
			m_MapiHelper.GetSenderNameAndAddress(sId, out sSenderName, out sSenderAddress);
			String sSenderNameAddress = EmailSaver.MakeNameAddress(sSenderName, sSenderAddress);

			// True for a sent message outside Sent Items, false for any message in Sent Items.
			bool bIsFormDraft = (!m_MapiHelper.MessageIsInSentItems(sId)) && EmailInstance.MailItem.Sent;
			if (false == bIsFormDraft)
				EmailSaver.ParseNameAddress(sToList, ref sSenderName, ref sSenderAddress);

			//when a forwarded message has a blank subject, an exception will be thrown.
			String sSubject = EmailInstance.MailItem.Subject;
			if (sSubject == null)
				sSubject = "";

			String sBody = m_MapiHelper.GetBody(sId, out bHTMLOutput);

			bool bIncludeAttachments = Options.m_bIncludeAttachment;

			ArrayList attachments = new ArrayList();

			if (bIncludeAttachments)
			{
				EmailSaver.AddAllAttachments(m_MapiHelper, sId, ref attachments);
				EmailSaver.LinkAttachmentCIDs(ref sBody, ref attachments);
			}

			DateTime dtSentDate = EmailInstance.MailItem.ReceivedTime;
			// When ReceivedTime equals this fixed date, SentOn becomes the document date.
			if (EmailInstance.MailItem.ReceivedTime == DateTime.ParseExact("01/01/4501", "MM/dd/yyyy", CultureInfo.InvariantCulture))
			{
				dtSentDate = EmailInstance.MailItem.SentOn;
			}


			bool confirmDlgDisplayed = false;

			// Keys from the master list take precedence; address-based keys are used only when
			// there are none. The two calls differ in the three flags after the attachments and in
			// the flag after the confirm reference.
			if (EmailInstance.TrackingMasterKeys.Count > 0)
			{
				if (m_TalkToServer.SaveEmailAsDocument(
					EmailInstance.TrackingMasterKeys,
					bIsFormDraft,
					dtSentDate,
					sSenderNameAddress,
					sToList,
					sCC,
					sBcc,
					sSubject,
					sBody,
					bHTMLOutput,
					attachments,
					false,
					true,
					false,
					EmailInstance,
					"",
					"",
					"",
					ref confirmDlgDisplayed,
					false,
					null))
				{
					if (confirmDlgDisplayed)
					{
						// Status changes only when the save succeeded and its confirm dialog was
						// shown.
						EmailInstance.EmailStatus = EmailItemInstance.enEmailStatus.eSavedByUser;
					}
				}
			}
			else if (EmailInstance.TrackingMasterKeysByEmailAddreess.Count > 0)
			{
				if (m_TalkToServer.SaveEmailAsDocument(
					EmailInstance.TrackingMasterKeysByEmailAddreess,
					bIsFormDraft,
					dtSentDate,
					sSenderNameAddress,
					sToList,
					sCC,
					sBcc,
					sSubject,
					sBody,
					bHTMLOutput,
					attachments,
					false,
					false,
					true,
					EmailInstance,
					"",
					"",
					"",
					ref confirmDlgDisplayed,
					true,//ignoreBasedOnAddress
					null))
				{
					if (confirmDlgDisplayed)
					{
						// Same status rule for the save based on email-address tracking.
						EmailInstance.EmailStatus = EmailItemInstance.enEmailStatus.eSavedByUser;
					}
				}
			}
		}//SaveItemAsDocument
		#endregion 

		#region Data
		private _Application m_Application;

		private List<EmailItemInstance> m_ProcessingItems;

		/// <summary>
		/// The last run time is stored as text in the current culture's format. A missing key,
		/// missing value or unparsable text all read as now.
		/// </summary>
		private DateTime LastProcessed
		{
			get 
			{
				const string regkey = "Software\\Valraria Software\\Valraria\\Modules\\BrivoRia\\EmailTracking";
				RegistryKey outlookRegKey = Registry.CurrentUser.OpenSubKey(regkey);
				if (outlookRegKey == null)
					return DateTime.Now;
				DateTime dtLast;
				String sLast = (String)outlookRegKey.GetValue("LastProcessed", null);
				if (String.IsNullOrEmpty(sLast) || !DateTime.TryParse(sLast, out dtLast))
					return DateTime.Now;
				return dtLast;
			} 
			set 
			{
				const string regkey = "Software\\Valraria Software\\Valraria\\Modules\\BrivoRia\\EmailTracking";
				RegistryKey outlookRegKey = Registry.CurrentUser.CreateSubKey(regkey);
				if (outlookRegKey != null)
					outlookRegKey.SetValue("LastProcessed", value.ToString());
			} 
		}

		private MAPIHelper m_MapiHelper;

		private TalkToServer m_TalkToServer;

		/// <summary>
		/// Counts packages sent in the current run. Run resets it to 0, and ProcessFolder stops
		/// adding folders once it reaches MAX_PACK_COUNT.
		/// </summary>
		private int m_nPackCount;

		#endregion 
	}//Class EmailAutoSave
}
