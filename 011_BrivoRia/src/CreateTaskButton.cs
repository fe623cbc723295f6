/*
 * Adds a task-creation button to Outlook's explorer and inspector windows and creates tasks
 * through TaskSaver for selected or open emails. Before anything is created, the server interface
 * version is checked and TaskSaver is asked for a save mode; a mode of None stops the action. Each
 * email then yields one task per contact: the sender's contact for a received message, or one per
 * recipient when the message is in Sent Items. The email itself is passed along each time. The
 * private handlers forward to the public static methods with m_Application.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace BrivoRia
{
	internal class CreateTaskButton : BaseButton
	{
		public CreateTaskButton(Outlook._Application Application) : base(Application)
		{
			// The explorer button's enabled state follows Explorer_SelectionChange, and the
			// inspector button is registered with IsReadWindow.
			AddExplorerButton(ButtonType.TaskCreate, Button_Click_Explorer, Explorer_SelectionChange);
			((Outlook.ExplorerEvents_10_Event)m_Explorer).FolderSwitch += Explorer_FolderSwitch;
			AddInspectorButton(ButtonType.TaskCreate, Button_Click_Inspector, IsReadWindow);
		}

		private void Explorer_FolderSwitch()
		{
		}

		private void Explorer_SelectionChange()
		{
			m_Button.Enabled = IsEnabled(m_Explorer);
		}

		/// <summary>
		/// Unlike the lead button, only emails count here, so a selection of contacts alone leaves
		/// the button disabled.
		/// </summary>
		public static bool IsEnabled(Outlook.Explorer Explorer)
		{

			if (null != Explorer)
			{
				foreach (object c in Explorer.Selection)
				{
					Outlook.MailItem m = c as Outlook.MailItem;
					if (null != m)
					{
						return true;
					}

				}
			}

			return false;

		}

		private void Button_Click_Explorer(CommandBarButton Ctrl, ref bool CancelDefault)
		{
			Button_Click_Explorer(m_Application);
		}

		public static void Button_Click_Explorer(Outlook._Application Application)
		{

			Logger.Enter("Button_Click_Explorer");

			try
			{
				// Get current explorer.
				Outlook.Explorer Explorer = Application.ActiveExplorer();

				TaskSaver tasksvr = new TaskSaver();

				new WaitCursor();

				Interop.MaOutlAddinMAPIHelperLib.MAPIHelper mapiHelper = null;

		        // When outlook versions prior to Outlook 2003 are initialized, there 
				// is no call to the save changes: should do it.
		        UtilitiesSaveExplorerToolbarPosition.SaveExplorerToolbarPosition (Application);

				TaskSaver.SaveHow sh;

				TalkToServer ttserver = new TalkToServer();

				// A failed version check ends the click before any save mode is asked for or any
				// task is created.
				if (ttserver.ValidateInterfaceVersion() == false)
				{
					return;
				}



				// A mode of None means no task is created for any selected item.
				sh = tasksvr.GetSaveMode();
				if (sh != TaskSaver.SaveHow.None)
				{

					// Selected items that are not emails, such as contacts, are skipped.
					foreach (object c in Explorer.Selection)
					{
						if (c is Outlook.MailItem)
						{

							bool fSyntainfVV = false;

							Outlook.MailItem mailItem = (Outlook.MailItem)c;
							if (null != mailItem)
							{

								// Incoming or outgoing email message?
								mapiHelper = UtilitiesGetMAPIHelper.GetMAPIHelper();
								// A message outside Sent Items counts as received and gives at
								// most one task, tied to its sender. If no contact can be built
								// from the sender, no task is created.
								if (false == mapiHelper.MessageIsInSentItems(mailItem.EntryID))
								{

									Outlook.ContactItem theCnt = UtilitiesMakeContactItemFromEmailSender.MakeContactItemFromEmailSender(Application.Session, mailItem.EntryID, ref fSyntainfVV);
									if (null != theCnt)
									{
										tasksvr.CreateTask(Application.Session, mailItem, theCnt);
									}

								}
								// Outgoing email message.
								else
								{
									// Every recipient task gets the same mailItem, so a sent
									// message to two recipients produces two tasks from one email.
									ArrayList contacts = UtilitiesMakeContactItemFromEmailRecipients.MakeContactItemFromEmailRecipients(
										Application.Session, mailItem.EntryID);
									for (int i = 0; i < contacts.Count; i++)
									{
										tasksvr.CreateTask(Application.Session, mailItem, (Outlook.ContactItem)contacts[i]);
									}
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

				TaskSaver tasksvr = new TaskSaver();

				Interop.MaOutlAddinMAPIHelperLib.MAPIHelper mapiHelper = null;

				TaskSaver.SaveHow sh;

		        // Get current inspector.
				Outlook.Inspector Inspector = Application.ActiveInspector();

				TalkToServer ttserver = new TalkToServer();

				if (ttserver.ValidateInterfaceVersion() == false)
				{
					return;
				}


				sh = tasksvr.GetSaveMode();
				if (sh != TaskSaver.SaveHow.None)
				{

					bool fSyntainfVV = false;

					// If the open item is not an email, nothing is created.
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
								tasksvr.CreateTask(Application.Session, m, theCnt);
							}

						}
						// Outgoing email message.
						else
						{
							ArrayList contacts = UtilitiesMakeContactItemFromEmailRecipients.MakeContactItemFromEmailRecipients(
								Application.Session, m.EntryID);
							for (int i = 0; i < contacts.Count; i++)
							{
								tasksvr.CreateTask(Application.Session, m, (Outlook.ContactItem)contacts[i]);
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
