/*
 * Adds an Outlook explorer button that saves mail items as documents attached to CRM
 * opportunities, and exposes static entry points that inspector and send flows also call. Each
 * path funnels into ProcessSaveEmail2Opp, which checks document-insert rights, saves the Outlook
 * item, has EmailSaver store it, and on send paths may close the inspector and send the mail. For
 * a multi-item selection the opportunity dialog runs once for the first mail item, and its keys,
 * owner, category, read access and attachment choice are reused for every selected mail. The
 * save-and-send flow shares state through StaticCondition.Conditions: wrappers set the SaveAndSend
 * flag before processing, then read and clear the cancel flag afterwards.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows.Forms;

using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using CommandBarButtonItem = Microsoft.Office.Core.CommandBarButton;
using CommandBarItem = Microsoft.Office.Core.CommandBarControl;
using Interop.MaOutlAddinMAPIHelperLib;

namespace BrivoRia
{
    class SaveEmail2OppButton : BaseButton
    {
        public SaveEmail2OppButton(_Application Application) : base(Application)
        {
            // Registers the click handler and a selection-change handler, so the button's enabled
            // state follows the explorer selection.
            AddExplorerButton(ButtonType.EmailSave2Opp, Button_Click_Explorer, Explorer_SelectionChange);
        }

        private void Explorer_SelectionChange()
        {
            // Recomputed on every selection change, so the button is disabled whenever no selected
            // object is a mail item.
            m_Button.Enabled = IsEnabled(m_Explorer);
        }

        /// <summary>
        /// Returns true at the first MailItem found in the selection. A null explorer, an empty
        /// selection or a selection holding only non-mail items gives false.
        /// </summary>
        public static bool IsEnabled(Explorer Explorer)
        {
            if (Explorer != null)
            {
                foreach (object selectedObject in Explorer.Selection)
                {
                    if (selectedObject is MailItem)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        void Button_Click_Explorer(CommandBarButtonItem Ctrl,
            ref bool CancelDefault)
        {
            // The instance handler only forwards to the static overload, so other callers can run
            // the same flow without a button instance.
            Button_Click_Explorer(m_Application);
        }

        public static void Button_Click_Explorer(_Application Application)
        {
            try
            {
                TalkToServer talkWithServer = new TalkToServer();
                // When the cached rights deny inserting documents, the rights are reloaded. A
                // successful reload means the user truly lacks the right, so a message is shown; a
                // failed reload means the server call failed, so it is diagnosed. Either way
                // nothing is saved.
                if (!ValrariaRights.GetDocumentInsert(null))
                {
                    if (ValrariaRights.LoadRights(talkWithServer))
                    {
                        MessageBox.Show(UtilitiesResString.ResString("NO_DOCUMENT_INSERT_RIGHTS"), UtilitiesResString.ResString("VALRARIA_CRM"));
                    }
                    else
                    {
                        talkWithServer.DiagnoseFailedCall();
                    }
                    return;
                }

                Explorer owningExplorer = Application.ActiveExplorer();
                // Stays empty for a single selection. Empty keys make ProcessSaveEmail2Opp take
                // the single-save path and let it show its own prompts.
                ArrayList selectOppKeys = new ArrayList(0);

                string selectedOwner = "";
                string selectedCategory = "";
                string selectedReadaccess = "";

                // Passed by ref into the dialog, so the user's attachment choice there replaces
                // the option default for the whole batch.
                bool attach = Options.m_bIncludeAttachment;

                // With more than one selected item, one dialog is shown and its choice is applied
                // to all items. Otherwise each item is processed with showConfirmDlg true and no
                // keys.
                if (owningExplorer.Selection.Count > 1)
                {
                    MAPIHelper helper = UtilitiesGetMAPIHelper.GetMAPIHelper();

                    // Retrieve arrOppKeys from the first selection
                    foreach (object selectedObject in owningExplorer.Selection)
                    {
                        if (selectedObject is _MailItem)
                        {
                            _MailItem cItem = (_MailItem)selectedObject;

                            // True only for an item that reports Sent but that the MAPI helper
                            // does not find in Sent Items. The flag is passed to the dialog.
                            bool draftOrSent = !helper.MessageIsInSentItems(cItem.EntryID) && cItem.Sent;
                            ArrayList selectOpps = EmailSaver.GetSelectedEntriesFromConfirmSaveEmailDlg(Application.Session, owningExplorer, draftOrSent, UtilitiesResString.ResString("CONFIRM_DIALOG_CAPTION_EMAIL_OPP"), "", SaveEmailEntityType.eOpportunity, ref attach, ref selectedOwner, ref selectedCategory, ref selectedReadaccess);
                            if (selectOpps != null && selectOpps.Count > 0)
                            {
                                foreach (ValrariaOpportunity opp in selectOpps)
                                {
                                    selectOppKeys.Add(opp.Key);
                                }
                            }
                            // Stops after the first mail item, so the dialog appears once. If it
                            // returns null or no opportunities, selectOppKeys stays empty and the
                            // processing loop below is skipped.
                            break;
                        }
                    }

                    // Process
                    int nCount = 0;
                    if (selectOppKeys != null && selectOppKeys.Count > 0)
                    {
                        foreach (object selectedObject in owningExplorer.Selection)
                        {
                            if (selectedObject is _MailItem)
                            {
                                _MailItem cItem = (_MailItem)selectedObject;

                                // nCount counts every selected object, mail or not. Only the
                                // object at the last position (for example index 2 of 3) is
                                // processed with showConfirmDlg true, so the per-item success
                                // message can appear at most once.
                                if (nCount == owningExplorer.Selection.Count - 1)
                                {
                                    ProcessSaveEmail2Opp(Application, cItem, false, selectOppKeys, true, 0, "", attach,
                                        selectedOwner, selectedCategory, selectedReadaccess);
                                }
                                else
                                {
                                    ProcessSaveEmail2Opp(Application, cItem, false, selectOppKeys, false, 0, "", attach,
                                        selectedOwner, selectedCategory, selectedReadaccess);
                                }
                            }
                            nCount++;
                        }
                    }
                }
                else
                {
                    // Selection has at most one object here. A non-mail object casts to null, and
                    // ProcessSaveEmail2Opp returns at once for null.
                    foreach (object selectedObject in Application.ActiveExplorer().Selection)
                    {
                        _MailItem cItem = selectedObject as _MailItem;
                        ProcessSaveEmail2Opp(Application, cItem, false, selectOppKeys, true, 0, "", attach, selectedOwner, selectedCategory, selectedReadaccess);
                    }
                }
            }
            catch (System.Exception ex)
            {
                UtilitiesShowException.ShowException(ex);
            }
        }

        void ButtonSave_Click_Inspector(CommandBarButtonItem cmdBarbutton, ref bool cancel)
        {
            ButtonSave_Click_Inspector(m_Application);
        }

        public static void ButtonSave_Click_Inspector(_Application Application)
        {
            try
            {
                // If the open item is not a MailItem, the cast yields null and nothing happens.
                // Empty keys and showConfirmDlg true select the single-save path with messages.
                ProcessSaveEmail2Opp(Application, Application.ActiveInspector().CurrentItem as MailItem, false,
                    new ArrayList(0), true, 0, "", Options.m_bIncludeAttachment, "", "", "");
            }
            catch (System.Exception ex)
            {
                UtilitiesShowException.ShowException(ex);
            }
        }

        void ButtonSaveAndSend_Click_Inspector(CommandBarButtonItem cmdBarbutton, ref bool cancel)
        {
            // Forwards with emailType 0 and an empty type name.
            ButtonSaveAndSend_Click_Inspector(m_Application, 0, "");
        }
        /// <summary>
        /// Sets SaveAndSend before processing, which stops ProcessSaveEmail2Opp from calling Send
        /// itself. It then returns the cancel flag that a failed save may have raised, and clears
        /// that flag so the next call starts with it cleared.
        /// </summary>
        internal static bool ButtonSaveAndSend_Click_Inspector(_Application Application, int emailType, string emailTypeName, bool SendAndSave)
        {
            bool retval = false;

            StaticCondition.Conditions.SetSaveAndSend(SendAndSave);
            ButtonSaveAndSend_Click_Inspector(Application, emailType, emailTypeName);
            retval = StaticCondition.Conditions.GetCancel();
            StaticCondition.Conditions.SetCancel(false);
            return retval;
        }
        /// <summary>
        /// Same flag handling as the overload above, but for an explicit item. Exceptions from
        /// processing are swallowed, so the return value reflects only what was set before the
        /// failure.
        /// </summary>
        internal static bool ButtonSaveAndSend_Click_Inspector(_Application Application, MailItem item, int emailType, string emailTypeName, bool SendAndSave, bool inlineResponse)
        {
            bool retval = false;

            StaticCondition.Conditions.SetSaveAndSend(SendAndSave);
            try
            {
                ProcessSaveEmail2Opp(Application, item, true, new ArrayList(0), true, emailType, emailTypeName,
                    Options.m_bIncludeAttachment, "", "", "", inlineResponse);
            }
            catch (System.Exception)
            {

            }
            retval = StaticCondition.Conditions.GetCancel();
            StaticCondition.Conditions.SetCancel(false);

            return retval;
        }
        public static void ButtonSaveAndSend_Click_Inspector(_Application Application, int emailType, string emailTypeName)
        {
            try
            {
                // Set before processing, whatever the outcome.
                MessageWasSavedAndSent = true;
                Inspector insp = Application.ActiveInspector();
                MailItem item = null;

                // With no open inspector, FindItem looks for an inline response in the explorer,
                // then falls back to the first selected mail item.
                if (insp == null)
                {
                    item = FindItem(Application.ActiveExplorer());
                }
                else
                {
                    item = Application.ActiveInspector().CurrentItem as MailItem;
                }
                
                ProcessSaveEmail2Opp(Application, item, true, new ArrayList(0), true, emailType, emailTypeName,
                    Options.m_bIncludeAttachment, "",  "", "");
            }
            catch (System.Exception ex)
            {
                UtilitiesShowException.ShowException(ex);
            }
        }

        private static MailItem FindItem(Explorer Explorer)
        {
            try
            {
                // Read through late-bound reflection. If the property cannot be read, the
                // exception sends control to the catch block, which uses the same selection
                // fallback.
                MailItem mailItem = Explorer.GetType().InvokeMember(
                    "ActiveInlineResponse",
                     System.Reflection.BindingFlags.Instance |
                     System.Reflection.BindingFlags.Public |
                     System.Reflection.BindingFlags.GetProperty,
                     null, Explorer, null)
                      as MailItem;

                if (mailItem == null)
                {
                    // No inline response: the first MailItem in the selection is used, or null if
                    // there is none.
                    foreach (object selectedObject in Explorer.Selection)
                    {
                        MailItem selectedMailItem = selectedObject as MailItem;
                        if (selectedMailItem != null)
                        {
                            return selectedMailItem;
                        }
                    }
                    return null;
                }
                else
                    return mailItem;
            }
            catch (System.Exception)
            {
                foreach (object selectedObject in Explorer.Selection)
                {
                    MailItem selectedMailItem = selectedObject as MailItem;
                    if (selectedMailItem != null)
                    {
                        return selectedMailItem;
                    }
                }
                return null;
            }
        }


        /// <summary>
        /// Defaults inlineResponse to false, so after a successful send the active inspector is
        /// closed.
        /// </summary>
        static void ProcessSaveEmail2Opp(_Application Application, _MailItem item, bool bDoSend,
            ArrayList oppKeys, bool showConfirmDlg, int emailType, string emailTypeName, bool incldAttach,
            string selectOwner, string selectCategory, string selectedReadaccess)
        {
            ProcessSaveEmail2Opp(Application, item, bDoSend, oppKeys, showConfirmDlg, emailType, emailTypeName, incldAttach,
                                selectOwner, selectCategory, selectedReadaccess, false);
        }
        static void ProcessSaveEmail2Opp(_Application Application, _MailItem item, bool bDoSend,
            ArrayList oppKeys, bool showConfirmDlg, int emailType, string emailTypeName, bool incldAttach,
            string selectOwner, string selectCategory,string selectedReadaccess, bool inlineResponse)
        {
            // A null item, for example from a failed MailItem cast, ends the call silently without
            // checking rights.
            if (item == null)
            {
                return;
            }
            try
            {
                TalkToServer talkWithServer = new TalkToServer();
                bool bShowIndvEmailInfo = false;
                if (!ValrariaRights.GetDocumentInsert(null))
                {
                    if (ValrariaRights.LoadRights(talkWithServer))
                    {
                        // The no-rights message is shown only when this call may show dialogs and
                        // at most one opportunity key was passed.
                        if (showConfirmDlg && oppKeys.Count <= 1)
                            MessageBox.Show(UtilitiesResString.ResString("NO_DOCUMENT_INSERT_RIGHTS"),
                                UtilitiesResString.ResString("VALRARIA_CRM"));
                        
                    }
                    else
                    {
                        talkWithServer.DiagnoseFailedCall();
                    }
                    return;
                }

                EmailSaver emailSaver = new EmailSaver();

                bool bResult = false;
                bool bNoSave = false;

                // Saving first gives a new compose item an EntryID, which the check below and the
                // MAPI send fallback rely on. On send paths, SetEmailSaved records that the save
                // happened.
                item.Save();
                if (bDoSend)
                {
                    StaticCondition.Conditions.SetEmailSaved(true);
                }
                item.Recipients.ResolveAll();
                // No EntryID even after saving: the user is told, and bResult stays false. On a
                // send path this leads into the not-sent branch.
                if (item.EntryID == null)
                {
                    MessageBox.Show(UtilitiesResString.ResString("EMAIL_CANNOT_BE_SAVED"), UtilitiesResString.ResString("VALRARIA_CRM"));
                    bNoSave = true;
                }

                if (!bNoSave)
                {
                    // With no keys, the single-save method gets only the session, item and type;
                    // with keys, the batch method also gets the dialog's attachment, owner,
                    // category and read-access choices.
                    if (oppKeys.Count == 0)
                    {
                        bResult = emailSaver.SaveEmailAsOpportunityDoc(Application.Session, item, emailType, emailTypeName, ref bShowIndvEmailInfo);
                    }
                    else
                    {
                        bResult = emailSaver.SaveEmailsAsOpportunityDoc(Application.Session, oppKeys, item, emailType, emailTypeName, ref bShowIndvEmailInfo,
                            incldAttach,selectOwner, selectCategory,selectedReadaccess);
                    }
                }

                if (bResult)
                {
                    if (bDoSend)
                    {
                        StaticCondition.Conditions.SetEmailSent(true);
                        Inspector insp = Application.ActiveInspector();
                        if (insp != null && !inlineResponse)
                        {
                            // The inspector is closed with save before sending. This is skipped
                            // for an inline response, which has no inspector of its own.
                            insp.Close(Microsoft.Office.Interop.Outlook.OlInspectorClose.olSave);
                        }
                        // Send is attempted here only when the SaveAndSend flag is not set. The
                        // override flag is cleared first.
                        if (!StaticCondition.Conditions.GetSaveAndSend())
                        {

                            StaticCondition.Conditions.SetSaveAndSendOverride(false);
                            try
                            {
                                item.Send();
                            }
                            catch (System.Exception)
                            {
                                // If Outlook's Send throws, the MAPI helper resolves recipients by
                                // EntryID, ignoring any failure there, and then sends the message
                                // by EntryID.
                                MAPIHelper helper = UtilitiesGetMAPIHelper.GetMAPIHelper();
                                helper = UtilitiesGetMAPIHelper.GetMAPIHelper();
                                try
                                {
                                    helper.ResolveRecipients(item.EntryID);
                                }
                                catch (System.Exception)
                                {
                                }
                                helper.SendMessage(item.EntryID);
                            }

                        }
                        // initialConditcion resets the shared state. IsOverrided and the
                        // compose-item count are read before the reset and restored afterwards
                        // when overriding is on, so only those two survive it.
                        bool isOverrided = StaticCondition.Conditions.GetIsOverrided();
                        int count = StaticCondition.Conditions.GetComposeItemsCount();
                        StaticCondition.Conditions.initialConditcion();
                        if (isOverrided)
                        {
                            StaticCondition.Conditions.SetComposeItemsCount(count);
                            StaticCondition.Conditions.SetIsOverrided(isOverrided);
                        }
                    }
                    // The success message needs three things: a dialog-enabled call, the
                    // confirm-email option off, and EmailSaver not having shown per-email info
                    // already.
                    if (showConfirmDlg && !Options.m_bConfirmEmail && !bShowIndvEmailInfo)
                    {
                        MessageBox.Show((UtilitiesResString.ResString("EMAIL_SAVED_OPP")),
                             UtilitiesResString.ResString("VALRARIA_CRM"));
                    }
                }
                else if (bDoSend && !bShowIndvEmailInfo)
                {
                    // A failed save on a send path tells the user the mail was not sent. In
                    // save-and-send mode it also sets the cancel flag, so the bool wrapper returns
                    // true.
                    MessageBox.Show(UtilitiesResString.ResString("EMAIL_NOT_SENT_BECAUSE"), UtilitiesResString.ResString("VALRARIA_CRM"));
                    if (StaticCondition.Conditions.GetSaveAndSend())
                    {
                        StaticCondition.Conditions.SetCancel(true);
                    }
                }
                else if (StaticCondition.Conditions.GetSaveAndSendOverride() && StaticCondition.Conditions.GetSaveAndSend())
                {
                    if (bDoSend && !bResult)
                    {
                        StaticCondition.Conditions.SetCancel(true);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any exception is shown to the user. Flags already set in
                // StaticCondition.Conditions before the failure are left as they are.
                UtilitiesShowException.ShowException(ex);
            }
        }
    }
}
