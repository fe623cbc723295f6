/*
 * Provides the Outlook commands that save mail to leads in the CRM: one button in explorer
 * windows, a save button for read windows and a send-and-save button for compose windows. Every
 * click path first looks up the mail item and then calls ProcessSaveEmail2Lead. That method checks
 * rights, saves the item and stores it against leads. For send-and-save it also closes the
 * inspector and sends the mail. Send-and-save shares flags through StaticCondition.Conditions:
 * SaveAndSend decides whether this code sends the mail itself, and Cancel carries a failed save
 * back to the callers that return a bool.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using Microsoft.Win32;

using System.Reflection;


using Extensibility;

using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Core;

using BrivoRia.Properties;
using Interop.MaOutlAddinMAPIHelperLib;
using System.Security.Principal;

namespace BrivoRia
{
    class SaveEmail2LeadButton : BaseButton
    {
        public SaveEmail2LeadButton(Microsoft.Office.Interop.Outlook._Application Application) : base(Application)
        {
            // The explorer button's enabled state follows the selection through
            // Explorer_SelectionChange. The two inspector buttons are registered with IsReadWindow
            // and IsComposeWindow as their conditions.
            AddExplorerButton(ButtonType.EmailSave2Lead, Button_Click_Explorer, Explorer_SelectionChange);
            AddInspectorButton(ButtonType.EmailSave2Lead, ButtonSave_Click_Inspector, IsReadWindow);
            AddInspectorButton(ButtonType.EmailSendAndSave2Lead, ButtonSaveAndSend_Click_Inspector, IsComposeWindow);
        }

        private bool inlinResponse;
        private void Explorer_SelectionChange()
        {
            // Runs on every selection change, so the button is enabled only while at least one
            // selected item is a mail item.
            m_Button.Enabled = IsEnabled(m_Explorer);
        }

        public static bool IsEnabled(Explorer Explorer)
        {
            // A null explorer, or a selection with no MailItem in it, gives false. The loop stops
            // at the first mail item it finds.
            if (Explorer != null)
            {
                foreach (Object obj in Explorer.Selection)
                {
                    MailItem mailItem = obj as MailItem;
                    if (mailItem != null)
                        return true;
                }
            }

            return false;
        }

        private void Button_Click_Explorer(Microsoft.Office.Core.CommandBarButton Ctrl, ref bool CancelDefault)
        {
            Button_Click_Explorer(m_Application);
        }

        public static void Button_Click_Explorer(Microsoft.Office.Interop.Outlook._Application Application)
        {
            try
            {
                TalkToServer talkToServer = new TalkToServer();
                // When insert rights are missing, LoadRights tries to log in. If that login
                // succeeds, the user really lacks the right and sees a message. If it fails, the
                // failed call is diagnosed instead. Both branches stop here.
                if (ValrariaRights.GetDocumentInsert(null) == false)
                {
                    // if not logged in, try to log in now
                    if (ValrariaRights.LoadRights(talkToServer))
                    {
                        MessageBox.Show(UtilitiesResString.ResString("NO_DOCUMENT_INSERT_RIGHTS"), UtilitiesResString.ResString("VALRARIA_CRM"));
                    }
                    else
                    {
                        talkToServer.DiagnoseFailedCall();
                    }
                    return;
                }
                Explorer explorer = Application.ActiveExplorer();

                ArrayList selectedEntryIDs = new ArrayList();
                string selectedCategory = "";
                string selectedOwner = "";
                string selectedReadAccess = "";
                // The confirm dialog may change the attachment, owner, category and read-access
                // choices through its ref parameters. Those choices then apply to every selected
                // mail.
                bool IncludeAttachment = Options.m_bIncludeAttachment;
                // With several items selected, the lead dialog is shown only once. The leads
                // picked there are used for every selected mail.
                if (explorer.Selection.Count > 1)
                {
                    Interop.MaOutlAddinMAPIHelperLib.MAPIHelper mapiHelper = UtilitiesGetMAPIHelper.GetMAPIHelper();
                    foreach (Object obj in explorer.Selection)
                    {
                        if (obj is MailItem)
                        {
                            MailItem mailItem = (MailItem)obj;
                            // The dialog is told the mail is "sent" only when Outlook marks it
                            // Sent and it is not stored in the Sent Items folder.
                            bool bSent = !mapiHelper.MessageIsInSentItems(mailItem.EntryID) && (mailItem.Sent);
                            ArrayList leads = EmailSaver.GetSelectedEntriesFromConfirmSaveEmailDlg(Application.Session, explorer, bSent, UtilitiesResString.ResString("CONFIRM_DIALOG_CAPTION_EMAIL_LEAD"), "", SaveEmailEntityType.eLead, ref IncludeAttachment, ref selectedOwner, ref selectedCategory, ref selectedReadAccess);
                            if (leads != null && leads.Count > 0)
                            {
                                foreach (ValrariaLead lead in leads)
                                {
                                    selectedEntryIDs.Add(lead.Key);
                                }
                            }
                            // Only the first mail item in the selection is used to build the
                            // dialog. The break stops the loop right after it.
                            break;
                        }
                    }
                    int count = 0;
                    // If the dialog returns nothing, for example because it was closed, no mail is
                    // saved and no message is shown.
                    if (selectedEntryIDs != null && selectedEntryIDs.Count > 0)
                    {

                        foreach (Object obj in explorer.Selection)
                        {
                            if (obj is MailItem)
                            {
                                MailItem mailItem = (MailItem)obj;
                                // count goes up for every selected object, including objects that
                                // are not mail. Only the object at the last position of the
                                // selection gets showConfirmDlg = true. For example, with 3 mails
                                // selected, only the one at index 2 (3 - 1) can show the "saved"
                                // message.
                                if (count == explorer.Selection.Count - 1)
                                    ProcessSaveEmail2Lead(Application, mailItem, false, selectedEntryIDs, true, 0, "", IncludeAttachment, selectedOwner, selectedCategory, selectedReadAccess);
                                else
                                    ProcessSaveEmail2Lead(Application, mailItem, false, selectedEntryIDs, false, 0, "", IncludeAttachment, selectedOwner, selectedCategory, selectedReadAccess);
                            }
                            count++;
                        }
                    }
                }
                else
                {
                    // With one item or none selected, the lead keys stay empty, so
                    // ProcessSaveEmail2Lead saves through SaveEmailAsLeadDoc. A non-mail item
                    // becomes null and is ignored there.
                    foreach (Object obj in Application.ActiveExplorer().Selection)
                    {
                        MailItem mailItem = obj as MailItem;
                        ProcessSaveEmail2Lead(Application, mailItem, false, selectedEntryIDs, true, 0, "", IncludeAttachment, selectedOwner, selectedCategory, selectedReadAccess);
                    }
                }
            }
            catch (System.Exception x)
            {
                UtilitiesShowException.ShowException(x);
            }
        }

        private void ButtonSave_Click_Inspector(Microsoft.Office.Core.CommandBarButton cmdBarbutton, ref bool cancel)
        {
            ButtonSave_Click_Inspector(m_Application);
        }

        public static void ButtonSave_Click_Inspector(Microsoft.Office.Interop.Outlook._Application Application)
        {
            try
            {
                // Saves the mail open in the inspector without sending it. Empty lead keys send it
                // down the single-email save path.
                ProcessSaveEmail2Lead(Application, Application.ActiveInspector().CurrentItem as MailItem, false, new ArrayList(), true, 0, "", Options.m_bIncludeAttachment, "", "", "");
            }
            catch (System.Exception x)
            {
                UtilitiesShowException.ShowException(x);
            }
        }

        private void ButtonSaveAndSend_Click_Inspector(Microsoft.Office.Core.CommandBarButton cmdBarbutton, ref bool cancel)
        {
            ButtonSaveAndSend_Click_Inspector(m_Application, 0, "");
        }

        /// <summary>
        /// Sets the SaveAndSend flag for the length of the call and then reads Cancel. Cancel is
        /// reset to false right away so the next call starts clean. A true result means the save
        /// failed and the send should be stopped.
        /// </summary>
        internal static bool ButtonSaveAndSend_Click_Inspector(Microsoft.Office.Interop.Outlook._Application Application, int emailType, string emailTypeName, bool SendAndSave)
        {
            bool isCancel = false;
            StaticCondition.Conditions.SetSaveAndSend(SendAndSave);
            ButtonSaveAndSend_Click_Inspector(Application, emailType, emailTypeName);
            isCancel = StaticCondition.Conditions.GetCancel();
            StaticCondition.Conditions.SetCancel(false);
            return isCancel;
        }

        /// <summary>
        /// Used for a given item, such as an inline response. Every exception is swallowed, so the
        /// only feedback is the returned Cancel flag.
        /// </summary>
        internal static bool ButtonSaveAndSend_Click_Inspector(Microsoft.Office.Interop.Outlook._Application Application, Microsoft.Office.Interop.Outlook.MailItem item, int emailType, string emailTypeName, bool SendAndSave, bool inlineResponse)
        {
            bool isCancel = false;
            StaticCondition.Conditions.SetSaveAndSend(SendAndSave);
            try
            {
                ProcessSaveEmail2Lead(Application, item, true, new ArrayList(), true, emailType, emailTypeName, Options.m_bIncludeAttachment, "", "", "", inlineResponse);
            }
            catch (System.Exception)
            {
            }
            isCancel = StaticCondition.Conditions.GetCancel();
            StaticCondition.Conditions.SetCancel(false);
            return isCancel;
        }

        public static void ButtonSaveAndSend_Click_Inspector(Microsoft.Office.Interop.Outlook._Application Application, int emailType, string emailTypeName)
        {
            try
            {
                // MessageWasSavedAndSent is set before the item is looked up, so it is already
                // true even if saving fails later.
                MessageWasSavedAndSent = true;
                Inspector inspector = Application.ActiveInspector();
                Microsoft.Office.Interop.Outlook.MailItem item = null;
                // With no inspector open, the mail comes from the explorer: first the inline reply
                // in the reading pane, then the selection.
                if (inspector == null)
                {
                    // if explorer is showing reading pane (or preview pane), look for the item in the reading pane
                    item = FindItem(Application.ActiveExplorer());
                }
                else
                {
                    item = Application.ActiveInspector().CurrentItem as MailItem;
                }
                ProcessSaveEmail2Lead(Application, item, true, new ArrayList(), true, emailType, emailTypeName, Options.m_bIncludeAttachment, "", "", "");
            }
            catch (System.Exception x)
            {
                UtilitiesShowException.ShowException(x);
            }
        }
        private static Microsoft.Office.Interop.Outlook.MailItem FindItem(Microsoft.Office.Interop.Outlook.Explorer Explorer)
        {
            try
            {
                // ActiveInlineResponse is read late-bound through reflection. Any failure of this
                // lookup jumps to the catch block, which falls back to the selection.
                var item = Explorer.GetType().InvokeMember(
                    "ActiveInlineResponse",
                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty,
                    null,
                    Explorer,
                    null) as Microsoft.Office.Interop.Outlook.MailItem;
                if (item != null)
                {
                    return item;
                }

                // No inline response means the first selected mail item is used. The result is
                // null when no mail is selected.
                foreach (object obj in Explorer.Selection)
                {
                    Microsoft.Office.Interop.Outlook.MailItem mailItem = obj as Microsoft.Office.Interop.Outlook.MailItem;
                    if (mailItem != null)
                        return mailItem;
                }
            }
            catch (System.Exception)
            {
                // The catch repeats the selection scan. An exception thrown inside the scan in the
                // try block also ends up here.
                foreach (object obj in Explorer.Selection)
                {
                    Microsoft.Office.Interop.Outlook.MailItem mailItem = obj as Microsoft.Office.Interop.Outlook.MailItem;
                    if (mailItem != null)
                        return mailItem;
                }
            }

            return null;
        }

        private static void ProcessSaveEmail2Lead(Microsoft.Office.Interop.Outlook._Application Application, Microsoft.Office.Interop.Outlook._MailItem item, bool bDoSend, System.Collections.ArrayList leadKeys, bool showConfirmDlg, int emailType, string emailTypeName, bool IncludeAttachment, string selectedOwner, string selectedCategory, string selectedReadAccess)
        {
            // The overload without inlineResponse treats the item as an ordinary inspector item,
            // so the inspector may be closed after sending.
            ProcessSaveEmail2Lead(Application, item, bDoSend, leadKeys, showConfirmDlg, emailType, emailTypeName, IncludeAttachment, selectedOwner, selectedCategory, selectedReadAccess, false);
        }

        private static void ProcessSaveEmail2Lead(Microsoft.Office.Interop.Outlook._Application Application, Microsoft.Office.Interop.Outlook._MailItem item, bool bDoSend, System.Collections.ArrayList leadKeys, bool showConfirmDlg, int emailType, string emailTypeName, bool IncludeAttachment, string selectedOwner, string selectedCategory, string selectedReadAccess, bool inlineResponse)
        {
            if (item == null)
            {
                return;
            }

            try
            {
                TalkToServer talkToServer = new TalkToServer();
                bool exist = false;
                if (ValrariaRights.GetDocumentInsert(null) == false)
                {
                    // if not logged in, try to log in now
                    if (ValrariaRights.LoadRights(talkToServer))
                    {
                        // Inside a batch, the no-rights message appears only when the item shows a
                        // confirmation and there is at most one lead key. This keeps the message
                        // from repeating once per item.
                        if (showConfirmDlg && leadKeys.Count <= 1)
                        {
                            MessageBox.Show(UtilitiesResString.ResString("NO_DOCUMENT_INSERT_RIGHTS"), UtilitiesResString.ResString("VALRARIA_CRM"));
                        }
                    }
                    else
                    {
                        talkToServer.DiagnoseFailedCall();
                    }
                    return;
                }
                EmailSaver emailSaver = new EmailSaver();
                bool bSaved = false;
                bool bCancel = false;

                // The mail is saved first so it has an EntryID. The save below and the MAPI
                // fallback send both look the item up by that EntryID.
                item.Save();

                if (bDoSend)
                {
                    StaticCondition.Conditions.SetEmailSaved(true);
                }
                item.Recipients.ResolveAll();

                // A null EntryID after Save means the store did not accept the item. The lead save
                // is skipped and the send is treated as a failure.
                if (item.EntryID == null)
                {
                    // some problem happened, email cannot be saved
                    MessageBox.Show(UtilitiesResString.ResString("EMAIL_CANNOT_BE_SAVED"), UtilitiesResString.ResString("VALRARIA_CRM"));
                    bCancel = true;
                }
                if (!bCancel)
                {
                    // No lead keys means SaveEmailAsLeadDoc chooses the leads itself. Otherwise
                    // the given keys and the owner, category, read-access and attachment choices
                    // are used. exist is set through ref by both calls.
                    if (leadKeys.Count == 0)
                    {
                        bSaved = emailSaver.SaveEmailAsLeadDoc(Application.Session, item, emailType, emailTypeName, ref exist);
                    }
                    else
                    {
                        bSaved = emailSaver.SaveEmailsAsLeadDoc(Application.Session, leadKeys, item, emailType, emailTypeName, ref exist, IncludeAttachment, selectedOwner, selectedCategory, selectedReadAccess);
                    }
                }

                if (bSaved)
                {
                    if (bDoSend)
                    {
                        StaticCondition.Conditions.SetEmailSent(true);
                        // Force the inspector to close after the save completes
                        Inspector inspector = Application.ActiveInspector();
                        // Inline responses live in the explorer and not in a separate inspector,
                        // so only a real inspector is closed, with olSave.
                        if (inspector != null && !inlineResponse)
                        {
                            ((_Inspector)inspector).Close(OlInspectorClose.olSave);
                        }

                        // When SaveAndSend is set, this method does not send. Sending is left to
                        // the caller, which checks Cancel. When it is not set, the add-in sends
                        // the mail itself.
                        if (StaticCondition.Conditions.GetSaveAndSend() == false)
                        {
                            StaticCondition.Conditions.SetSaveAndSendOverride(false);
                            try
                            {
                                item.Send();
                            }
                            catch (System.Exception)
                            {
                                // If Outlook's Send throws, the mail goes through the MAPI helper
                                // instead. Recipient resolution may fail silently, but SendMessage
                                // is still tried, and any error from it reaches the outer catch.
                                MAPIHelper mapiHelper = UtilitiesGetMAPIHelper.GetMAPIHelper();
                                mapiHelper = UtilitiesGetMAPIHelper.GetMAPIHelper();
                                // try to resolve the addresses
                                try
                                {
                                    mapiHelper.ResolveRecipients(item.EntryID);
                                }
                                catch (System.Exception)
                                {
                                }
                                mapiHelper.SendMessage(item.EntryID);
                            }
                        }

                        // initialConditcion resets the shared state. The override flag and
                        // compose-item count are read before the reset and restored afterwards,
                        // but only when the override was set.
                        bool isOverrided = StaticCondition.Conditions.GetIsOverrided();
                        int iApplyCommand = StaticCondition.Conditions.GetComposeItemsCount();

                        StaticCondition.Conditions.initialConditcion();

                        if (isOverrided)
                        {
                            StaticCondition.Conditions.SetComposeItemsCount(iApplyCommand);
                            StaticCondition.Conditions.SetIsOverrided(isOverrided);
                        }
                    }
                    // The "saved" message is skipped when it is suppressed for batch items, when
                    // the confirm-email option is set, or when the save reported that the mail
                    // already existed.
                    if (showConfirmDlg && !Options.m_bConfirmEmail && !exist)
                    {
                        MessageBox.Show(UtilitiesResString.ResString("EMAIL_SAVED_LEAD"), UtilitiesResString.ResString("VALRARIA_CRM"));
                    }
                }
                else
                {
                    // check if we are sending email. If we have sent it and couldn't save it, we want to tell the user
                    if (bDoSend && !exist)
                    {
                        MessageBox.Show(UtilitiesResString.ResString("EMAIL_NOT_SENT_BECAUSE"), UtilitiesResString.ResString("VALRARIA_CRM"));
                        if (StaticCondition.Conditions.GetSaveAndSend() == true)
                        {
                            StaticCondition.Conditions.SetCancel(true);
                        }
                    }
                    else if (StaticCondition.Conditions.GetSaveAndSendOverride() && StaticCondition.Conditions.GetSaveAndSend())
                    {
                        // This runs only when the save failed. For a send, it sets Cancel when the
                        // mail already existed, or in any case where the first branch did not
                        // apply, but only if both the override and SaveAndSend flags are set.
                        if (bDoSend && !bSaved)
                        {
                            StaticCondition.Conditions.SetCancel(true);
                        }
                    }
                }
            }
            catch (System.Exception x)
            {
                // Errors while saving or sending go to the shared exception display instead of
                // reaching the Outlook event handler.
                UtilitiesShowException.ShowException(x);
            }
        }
    }
}
