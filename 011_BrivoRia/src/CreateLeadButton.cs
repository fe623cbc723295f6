/*
 * Turns the selected or open Outlook contacts and emails into leads through LeadSaver, and decides
 * when the lead button is enabled. A contact is saved as it is. A received email yields one
 * contact built from its sender, and an email in Sent Items yields one contact per recipient, each
 * saved in turn. The private click handlers only forward to the public static methods with
 * m_Application. Any exception is shown to the user, and the method then logs its exit.
 */
using System;
using System.Collections;
using Microsoft.Office.Core;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace BrivoRia
{
	internal class CreateLeadButton : BaseButton
	{
		/// <summary>
		/// ItemAdd is attached to the Items of the folder that is current when the button is built.
		/// </summary>
		public CreateLeadButton(Outlook._Application Application) : base(Application)
		{
			((Outlook.ExplorerEvents_10_Event)m_Explorer).FolderSwitch += Explorer_FolderSwitch;
			((Outlook.ItemsEvents_Event)m_Explorer.CurrentFolder.Items).ItemAdd += Items_ItemAdd;
		}

		CommandBarButton m_tmpAddButton;
		private void Explorer_FolderSwitch()
		{
		}
		/// <summary>
		/// Re-enables m_tmpAddButton when an item arrives, but only if it exists, is visible and is
		/// disabled; any other state is left alone.
		/// </summary>
		private void Items_ItemAdd(object Item)
		{
			if (null != m_tmpAddButton)
			{
				if (m_tmpAddButton.Visible && false == m_tmpAddButton.Enabled)
				{
					m_tmpAddButton.Enabled = true;
					m_tmpAddButton.Visible = true;
				}
			}
		}

		/// <summary>
		/// Returns true as soon as one selected item is an email or a contact. A null explorer or
		/// an empty selection gives false.
		/// </summary>
		public static bool IsEnabled(Outlook.Explorer Explorer)
		{

			if (null != Explorer)
			{
				foreach (object c in Explorer.Selection)
				{
					if (c is Outlook.MailItem || c is Outlook.ContactItem)
						return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Saves the toolbar position before setting the button's state from the new selection.
		/// </summary>
		private void Explorer_SelectionChange()
		{

			UtilitiesSaveExplorerToolbarPosition.SaveExplorerToolbarPosition(m_Application);

			m_Button.Enabled = IsEnabled(m_Explorer);

		}

		private void Button_Click_Explorer(CommandBarButton Ctrl, ref bool CancelDefault)
		{
			Button_Click_Explorer(m_Application);
		}

		/// <summary>
		/// The static overload takes the application explicitly, so it can run without a button
		/// instance.
		/// </summary>
		public static void Button_Click_Explorer(Outlook._Application Application)
		{

			Logger.Enter("Button_Click_Explorer");

			try
			{
		        // Get current explorer.
				// MSDN: Returns an Explorer object representing a folder in the main application window.
				Outlook.Explorer Explorer = Application.ActiveExplorer();

				LeadSaver ldsvr = new LeadSaver();

				new WaitCursor();

				Interop.MaOutlAddinMAPIHelperLib.MAPIHelper mapiHelper = null;

				// Current lead
				ValrariaLead lead = null;

				// When outlook versions prior to Outlook 2003 are initialized, there 
				// is no call to the save changes: should do it.
		        UtilitiesSaveExplorerToolbarPosition.SaveExplorerToolbarPosition (Application);

				// Each selected item is handled on its own, and items that are neither contacts
				// nor emails are skipped. lead is overwritten by each save and ends up holding
				// only the last one.
				foreach (object c in Explorer.Selection)
				{
					if (c is Outlook.ContactItem)
					{
						ldsvr.SaveLeadToValraria(Application.Session, (Outlook.ContactItem)c, out lead);
					}
					else if (c is Outlook.MailItem)
					{
						bool fSyntainfVV = false;

						Outlook.MailItem mailItem = (Outlook.MailItem)c;

						if (null != mailItem)
						{
							// Incoming or outgoing email message?
							mapiHelper = UtilitiesGetMAPIHelper.GetMAPIHelper();
							// The Sent Items check decides direction. A message outside Sent Items
							// counts as received, so only its sender becomes a lead. If no contact
							// can be built from the sender, nothing is saved.
							if (false == mapiHelper.MessageIsInSentItems(mailItem.EntryID))
							{
								Outlook.ContactItem theCnt = UtilitiesMakeContactItemFromEmailSender.MakeContactItemFromEmailSender(Application.Session, mailItem.EntryID, ref fSyntainfVV);
					            if (null != theCnt)
					            {
									ldsvr.SaveLeadToValraria(Application.Session, theCnt, out lead);
								}
							}
							// Outgoing email message.
							else
							{
								// A sent message to three recipients gives three contacts and
								// three SaveLeadToValraria calls.
								ArrayList contacts = UtilitiesMakeContactItemFromEmailRecipients.MakeContactItemFromEmailRecipients(
									Application.Session, mailItem.EntryID);
								for (int i = 0; i < contacts.Count; i++)
								{
									ldsvr.SaveLeadToValraria(Application.Session, (Outlook.ContactItem)contacts[i], out lead);
								}
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				UtilitiesShowException.ShowException(e);
			}

			Logger.Leave("Button_Click_Explorer");

		}

		private void Button_Click_Inspector(CommandBarButton Ctrl, ref bool CancelDefault)
		{
			Button_Click_Inspector(m_Application);
		}

		public static void Button_Click_Inspector(Outlook._Application Application)
		{

			Logger.Enter("Button_Click_Inspector");

			try
			{

				new WaitCursor();

				LeadSaver ldsvr = new LeadSaver();

				Interop.MaOutlAddinMAPIHelperLib.MAPIHelper mapiHelper = null;

				// Current lead
				ValrariaLead lead = null;

		        // Get current inspector.
				Outlook.Inspector Inspector = Application.ActiveInspector();

				// The open item is tried as a contact first and as an email only if that cast
				// fails. Any other item type saves nothing.
				Outlook.ContactItem Contact = Inspector.CurrentItem as Outlook.ContactItem;

				if (null != Contact)
				{
					ldsvr.SaveLeadToValraria(Application.Session, Contact, out lead);
				}
				else
				{

					bool fSyntainfVV = false;

					Outlook.MailItem m = Inspector.CurrentItem as Outlook.MailItem;
					if (null != m)
					{

						// Incoming or outgoing email message?
						mapiHelper = UtilitiesGetMAPIHelper.GetMAPIHelper();
						if (false == mapiHelper.MessageIsInSentItems(m.EntryID))
						{

							Outlook.ContactItem theCnt = UtilitiesMakeContactItemFromEmailSender.MakeContactItemFromEmailSender(Application.Session, m.EntryID, ref fSyntainfVV);
							if (null != theCnt)
							{
								ldsvr.SaveLeadToValraria(Application.Session, theCnt, out lead);
							}

						}
						// Outgoing email message.
						else
						{
							ArrayList contacts = UtilitiesMakeContactItemFromEmailRecipients.MakeContactItemFromEmailRecipients(
								Application.Session, m.EntryID);
							for (int i = 0; i < contacts.Count; i++)
							{
								ldsvr.SaveLeadToValraria(Application.Session, (Outlook.ContactItem)contacts[i], out lead);
							}
						}

					}
				}
			}
			catch (Exception e)
			{
				UtilitiesShowException.ShowException(e);
			}

			Logger.Leave("Button_Click_Inspector");

		}
	}
}
