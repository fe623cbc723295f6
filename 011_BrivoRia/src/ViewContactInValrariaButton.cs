/*
 * Opens Outlook contacts in Valraria from a toolbar button, both in the main explorer window and
 * in item windows. The constructor registers click handlers and enable checks with the base class,
 * and the static IsEnabled methods decide when the button is usable. Each click runs a static
 * routine that turns the current item or selection into a list of ContactItem objects and passes
 * it to ViewContactInValraria.ViewContacts. A contact is used as is, a mail not in Sent Items is
 * turned into a contact for its sender, and a mail in Sent Items is turned into contacts for its
 * recipients. Any exception is caught and shown to the user through UtilitiesShowException.
 */
using System;
using System.Collections;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Core;

namespace BrivoRia
{
    /// <summary>
    /// Toolbar button that opens the selected contact in Valraria. A received email maps to its
    /// sender and a sent email maps to its recipients.
    /// </summary>
    public class ViewContactInValrariaButton : BaseButton
    {
        public ViewContactInValrariaButton(Microsoft.Office.Interop.Outlook._Application Application) : base(Application)
        {
            // The explorer button is registered with its click handler and with
            // Explorer_SelectionChange, which recalculates the enabled state whenever the
            // selection changes.
            AddExplorerButton(ButtonType.ViewContactInValraria, Button_Click_Explorer, Explorer_SelectionChange);
            ((ExplorerEvents_10_Event)m_Explorer).FolderSwitch += Explorer_FolderSwitch;
            ((ItemsEvents_Event)m_Explorer.CurrentFolder.Items).ItemAdd += Items_ItemAdd;
            // In an item window the button is offered for read windows and for any open contact.
            AddInspectorButton(ButtonType.ViewContactInValraria, Button_Click_Inspector, i => IsReadWindow(i) || i.CurrentItem is ContactItem);
        }

        #region member
        /// <summary>
        /// Items_ItemAdd reads this button and re-enables it when it is visible but disabled.
        /// </summary>
        CommandBarButton m_tmpViewButton = null; //if the button is initial disable, display it right away when the folder have new email
        #endregion

        #region Added 14-02-09
        /// <summary>
        /// Runs when an item is added to the watched folder; it changes nothing unless
        /// m_tmpViewButton is set, visible and disabled.
        /// </summary>
        private void Items_ItemAdd(object Item)
        {
            if (m_tmpViewButton != null
                && m_tmpViewButton.Visible
                && !m_tmpViewButton.Enabled)
            {
                m_tmpViewButton.Enabled = true;
                m_tmpViewButton.Visible = true;
            }
        }

        private void Explorer_FolderSwitch()
        {
        }


        /// <summary>
        /// Returns false only when the open item is a contact whose EntryID is null or empty; a
        /// null inspector or any other kind of item gives true.
        /// </summary>
        public static bool IsEnabled(Inspector Inspector)
        {
            if (Inspector != null)
            {
                ContactItem item = Inspector.CurrentItem as ContactItem;
                    if (item != null)
                    {
                        if (string.IsNullOrEmpty(item.EntryID))
                        {
                            return false;
                        }
                    }
            }
            return true;
        }
        #endregion

        #region Methods - Override Abstract

        
        /// <summary>
        /// The toolbar position is saved before the enabled state is recalculated from the new
        /// selection.
        /// </summary>
        private void Explorer_SelectionChange()
        {
            UtilitiesSaveExplorerToolbarPosition.SaveExplorerToolbarPosition(m_Application);

            m_Button.Enabled = IsEnabled(m_Explorer);
        }

        /// <summary>
        /// Returns true at the first MailItem or ContactItem in the selection. For example, a
        /// selection holding an appointment and then a mail returns true at the mail, while an
        /// empty selection or a null explorer returns false.
        /// </summary>
        public static bool IsEnabled(Explorer Explorer)
        {
            if (Explorer != null)
            {
                foreach (object item in Explorer.Selection)
                {
                    if ((item is Microsoft.Office.Interop.Outlook.MailItem) || 
                        (item is Microsoft.Office.Interop.Outlook.ContactItem))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        #endregion

        #region Methods - Overrides event triggered from an explorer

        // This event handler is fired when the user clicks the views button in Outlook Explorer
        private void Button_Click_Explorer(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            Button_Click_Explorer(m_Application);
        }

        /// <summary>
        /// Static, so it can run with only the Outlook application. The selection is read from the
        /// active explorer at the moment of the click.
        /// </summary>
        public static void Button_Click_Explorer(Microsoft.Office.Interop.Outlook._Application Application)
        {
            try
            {
                WaitCursor NewCursor = new WaitCursor();

                Microsoft.Office.Interop.Outlook.Explorer Explorer = Application.ActiveExplorer();

                ViewContactInValraria viewContact = new ViewContactInValraria();
                ArrayList list = new ArrayList();

                Interop.MaOutlAddinMAPIHelperLib.MAPIHelper m_MAPIHelper = null;

                // One MAPI helper is fetched and reused for every selected mail to test whether it
                // is stored in Sent Items.
                m_MAPIHelper = UtilitiesGetMAPIHelper.GetMAPIHelper();

                // Contacts are added in selection order. Items that are neither contacts nor
                // mails, such as appointments, are skipped.
                foreach (Object item in Explorer.Selection)
                {
                    if (item is Microsoft.Office.Interop.Outlook.ContactItem)
                    {
                        ContactItem colContactItems = (ContactItem)item;
                        list.Add(colContactItems);
                    }
                    else if (item is Microsoft.Office.Interop.Outlook.MailItem)
                    {
                        bool isAddToDoodle = false;
                        MailItem mailIitem = (MailItem)item;
                        if (mailIitem != null)
                        {
                            // A received mail maps to one contact for its sender, which is added
                            // only when the helper returns a non-null contact.
                            if (!m_MAPIHelper.MessageIsInSentItems(mailIitem.EntryID))
                            {
                                ContactItem contactForSender = UtilitiesMakeContactItemFromEmailSender.MakeContactItemFromEmailSender(
                                                                Application.Session,
                                                                mailIitem.EntryID,
                                                                ref isAddToDoodle);
                                if (contactForSender != null)
                                {
                                    list.Add(contactForSender);
                                }
                            }
                            else
                            {
                                // A sent mail maps to one contact per recipient. Every element of
                                // the returned list is cast to ContactItem, so an element of any
                                // other type throws and the whole click ends in the exception
                                // message.
                                ArrayList contactsFromRecipents =
                                    UtilitiesMakeContactItemFromEmailRecipients.MakeContactItemFromEmailRecipients(
                                        Application.Session,
                                        mailIitem.EntryID);

                                for (int i = 0; i < contactsFromRecipents.Count; i++)
                                {
                                    list.Add((ContactItem)(contactsFromRecipents[i]));
                                }
                            }
                        }
                    }
                }

                // ViewContacts is called even when the list is empty, for example when no sender
                // contact could be made. The inspector routine skips this call for an empty list.
                viewContact.ViewContacts(list);
            }
            catch (System.Exception expt)
            {
                // An exception from any selected item stops the loop, so no contacts are shown for
                // that click.
                UtilitiesShowException.ShowException(expt);
            }
        }
        #endregion

        #region Methods - Overrides event triggered from an inspector
        //
        // This event handler is fired when the user clicks the views button in Outlook Inspector
        //
        private void Button_Click_Inspector(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            Button_Click_Inspector(m_Application);
        }

        /// <summary>
        /// Same mapping as the explorer routine, applied only to the item open in the active
        /// inspector.
        /// </summary>
        public static void Button_Click_Inspector(Microsoft.Office.Interop.Outlook._Application Application)
        {
            //
            // Try to run the routine that will show Outlook's item in Valraria, catch any exceptions
            //
            try
            {
                WaitCursor NewCursor = new WaitCursor();

                Microsoft.Office.Interop.Outlook.Inspector Inspector = Application.ActiveInspector();

                ViewContactInValraria viewContact = new ViewContactInValraria();
                ArrayList list = new ArrayList();

                Interop.MaOutlAddinMAPIHelperLib.MAPIHelper m_MAPIHelper = null;

                m_MAPIHelper = UtilitiesGetMAPIHelper.GetMAPIHelper();

                // A contact is used directly. Otherwise the item is tried as a mail, and any other
                // item type leaves the list empty.
                ContactItem item = Inspector.CurrentItem as ContactItem;
                if (item != null)
                {
                    list.Add(item);
                }
                else
                {
                    bool isAddToDoodle = false;
                    MailItem mailItem = Inspector.CurrentItem as MailItem;
                    if (mailItem != null)
                    {
                        // The Sent Items test chooses between the sender contact and the recipient
                        // contacts, as in the explorer routine.
                        if (!m_MAPIHelper.MessageIsInSentItems(mailItem.EntryID))
                        {
                            ContactItem contactForSender = UtilitiesMakeContactItemFromEmailSender.MakeContactItemFromEmailSender(
                                                            Application.Session,
                                                            mailItem.EntryID,
                                                            ref isAddToDoodle);

                            if (contactForSender != null)
                            {
                                list.Add(contactForSender);
                            }
                        }
                        else
                        {
                            ArrayList contactsFromRecipents =
                                UtilitiesMakeContactItemFromEmailRecipients.MakeContactItemFromEmailRecipients(
                                    Application.Session,
                                    mailItem.EntryID);

                            for (int i = 0; i < contactsFromRecipents.Count; i++)
                            {
                                list.Add((ContactItem)(contactsFromRecipents[i]));
                            }
                        }
                    }
                }

                // ViewContacts is skipped when no contact could be made, so nothing opens.
                if (list.Count > 0)
                {
                    viewContact.ViewContacts(list);
                }
            }
            //
            // If an exception occurred, show a message that describes it to the user
            //
            catch (System.Exception expt)
            {
                UtilitiesShowException.ShowException(expt);
            }
        }
        #endregion
    }
}
