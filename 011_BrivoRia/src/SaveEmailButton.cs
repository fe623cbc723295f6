using System;
using System.Collections;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Core;
using System.Reflection;
using Interop.MaOutlAddinMAPIHelperLib;
using System.Runtime.InteropServices;
#region Files for SSO Integration
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Security;
using System.Net.Security;
using System.Web.Services;
using System.Web;
using System.Xml.Schema;
using System.Windows.Forms;
using System.Web.Services.Protocols;
#endregion
using Exception = System.Exception;

namespace BrivoRia
{
    /// <summary>
    /// Summary description for SaveEmailButton.
    /// </summary>
    public class SaveEmailButton : BaseButton
    {
        private bool m_bSaveAndTrack;
        private bool m_bSaveAndTrackByEmail;
        private Connect m_Host;

        public SaveEmailButton(Connect Host, bool bSaveAndTrack, bool bSaveAndTrackByEmail) : base(Host.Application)
        {
            m_Host = Host;
            m_bSaveAndTrack = bSaveAndTrack;
            m_bSaveAndTrackByEmail = bSaveAndTrackByEmail;
            AddExplorerButton(bSaveAndTrackByEmail ? ButtonType.EmailSaveTrackByEmail : (bSaveAndTrack ? ButtonType.EmailSaveAndTrack : ButtonType.EmailSave),
                ButtonSave_Click_Explorer, Explorer_SelectionChange);
            ((ExplorerEvents_10_Event)m_Explorer).FolderSwitch += Explorer_FolderSwitch;
            AddInspectorButton(bSaveAndTrackByEmail ? ButtonType.EmailSaveTrackByEmail : (bSaveAndTrack ? ButtonType.EmailSaveAndTrack : ButtonType.EmailSave),
                ButtonSave_Click_Inspector, IsReadWindow);
            if (!bSaveAndTrack && !bSaveAndTrackByEmail)
                AddInspectorButton(ButtonType.EmailSendAndSave, ButtonSaveAndSend_Click_Inspector, IsComposeWindow);
        }

        /// <summary>
        /// Event Handler for the Item_Send event for the new email item.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="DoSend"></param>
        /// <param name="DoTrack"></param>
        /// <param name="DoTrackByEmail"></param>
        /// <param name="abKeys"></param>
        /// <param name="showConfirmDlg"></param>
        /// <param name="IncludeAttachment"></param>
        /// <param name="selectedOwner"></param>
        /// <param name="selectedCategory"></param>
        /// <param name="selectedReadaccess"></param>
        private static void ButtonSave_Process(Connect Host, _MailItem item, bool DoSend, bool DoTrack, bool DoTrackByEmail, ArrayList abKeys, bool showConfirmDlg, bool IncludeAttachment, string selectedOwner, string selectedCategory, string selectedReadaccess)
        {
            ButtonSave_Process(Host, item, DoSend, DoTrack, DoTrackByEmail, abKeys, showConfirmDlg, 0, "", IncludeAttachment, selectedOwner, selectedCategory, selectedReadaccess, false);
        }

        /// <summary>
        /// Event Handler for the Item_Send event for the new email item.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="DoSend"></param>
        /// <param name="DoTrack"></param>
        /// <param name="DoTrackByEmail"></param>
        /// <param name="abKeys"></param>
        /// <param name="showConfirmDlg"></param>
        /// <param name="IncludeAttachment"></param>
        /// <param name="emailType"></param>
        /// <param name="emailTypeName"></param>
        /// <param name="selectedOwner"></param>
        /// <param name="selectedCategory"></param>
        /// <param name="selectedReadaccess"></param>
        private static void ButtonSave_Process(Connect Host, _MailItem item, bool DoSend, bool DoTrack, bool DoTrackByEmail, ArrayList abKeys, bool showConfirmDlg, int emailType, string emailTypeName, bool IncludeAttachment, string selectedOwner, string selectedCategory, string selectedReadaccess, bool inlineResponse)
        {
            try
            {
                WaitCursor waitCursor = new WaitCursor();

                bool bSaved = false, bSent = false, bEntryCreated = false, bBadRecipients = false, bOKtoShowMsg = false, bCancelled = false;
                bool bCannotBeSaved = false;
                EmailSaver emailSaver = new EmailSaver();
                MAPIHelper oMAPIHelper = null;
                string saveMsg = "";
                bool bSendAndSave = false;
                bool bIExistInOutlook = false;
                AddressEntry currentUserAddressEntry = Host.Application.Session.CurrentUser.AddressEntry;
                string[] array = Host.Application.Version.Split('.');
                // Only the major part of the Outlook version string is parsed, e.g.
                // "15.0.4569.1506" gives 15; a non-numeric first part throws and is reported by
                // the outer handler.
                double outlookVer = double.Parse(array[0]);
              

                
                // An address entry of type "EX" marks an Exchange account; this decides whether
                // recipients are resolved through the Outlook object model or through MAPIHelper
                // below.
                if (currentUserAddressEntry.Type == "EX")
                {
                    bIExistInOutlook = true;
                }

                // Document insert rights gate everything; without them nothing is saved or sent
                // and the rights are reloaded once so the message shown reflects the server's
                // current answer.
                if (ValrariaRights.GetDocumentInsert(null))
                {
                    item.Save();// It seems we need to save the email or we can't get the "not found recipient result"
                    if (DoSend)
                    {
                        // The saved flag is set before any dialog can return early, so the shared
                        // condition state already reflects the save even if the user later
                        // declines to send without a subject.
                        StaticCondition.Conditions.SetEmailSaved(true);
                    }

                    if (String.IsNullOrEmpty(item.Subject))
                    {
                        if (DoSend)
                        {
                            DialogResult d = MessageBox.Show(UtilitiesResString.ResString("GEN_BUTTON_SEND_WITHOUT_SUBJECT"), UtilitiesResString.ResString("VALRARIA_CRM"), System.Windows.Forms.MessageBoxButtons.YesNo);
                            if (d != DialogResult.Yes)
                            {
                                return;
                            }
                            else
                            {
                                // A single space stands in for an empty subject once the user
                                // agrees to send, so later steps never see an empty subject on a
                                // message being sent.
                                item.Subject = " ";
                            }
                        }
                    }

                    // The plain path applies only to a non-Exchange send with no tracking; every
                    // tracking case or Exchange account goes through MAPIHelper so the sent-items
                    // check below can run.
                    if ((!bIExistInOutlook && !DoTrack) && DoSend != false && !DoTrackByEmail)
                    {
                        bSendAndSave = item.Sent;
                        item.Recipients.ResolveAll();// as there is some problem while sending - Actually its not a problem causing client to update MAPIHelper.
                        
                    }
                    else
                    {
                        oMAPIHelper = UtilitiesGetMAPIHelper.GetMAPIHelper();

                        // Lets resolve all the recipients.......
                        try
                        {
                            if (DoSend)
                            {

                                // Exchange accounts on Outlook versions above 14 resolve through
                                // the object model; older versions and non-Exchange accounts use
                                // MAPIHelper by entry ID, whose errors are swallowed here.
                                if (bIExistInOutlook && outlookVer > 14)
                                {
                                    item.Recipients.ResolveAll();
                                }
                                else
                                {
                                    try
                                    {
                                        oMAPIHelper.ResolveRecipients(item.EntryID);// this apparently gives some error message if the status is not of sending 
                                    }
                                    catch(Exception ex)
                                    {
                                    }
                                }

                                
                            }

                        }
                        catch (Exception e)
                        {
                            // Only a failure outside the inner MAPIHelper call reaches here; the
                            // flag adds a bad-recipients line to the result message unless the
                            // save was cancelled.
                            bBadRecipients = true;
                        }


                        // NOTE: This requires that the item be saved and available in the store.
                        if (item.EntryID != null)
                        {
                            // An item counts as already sent only when Outlook says Sent and it is
                            // not found in Sent Items, so a message sitting in Sent Items is not
                            // treated as a fresh send.
                            bSendAndSave = !oMAPIHelper.MessageIsInSentItems(item.EntryID) && item.Sent;//overcoming outlook bug in checking for message sent status
                        }
                        else
                        {
                            // A null EntryID means the item never reached the store, so no save is
                            // attempted and only this message is reported.
                            saveMsg += UtilitiesResString.ResString("EMAIL_CANNOT_BE_SAVED");
                            bCannotBeSaved = true;
                        }
                    }
                    if (bCannotBeSaved == false)
                    {
                        // Invoke the emailsaver class to save or upsert this email as a document in
                        // Valraria(s) we can save it to one or many valraria dbs
                        if (abKeys.Count == 0)
                        {
                            // An empty key list lets the saver pick the contacts itself; a
                            // non-empty list, built from one confirm dialog in the explorer path,
                            // applies the same contacts, owner, category and read access to every
                            // message.
                            bSaved = emailSaver.SaveEmailAsDoc(Host.Application.Session, item, bSendAndSave, DoSend, DoTrack, DoTrackByEmail, ref bEntryCreated, ref bOKtoShowMsg, emailType, emailTypeName, ref bCancelled);
                        }
                        else
                        {
                            bSaved = emailSaver.SaveEmailsAsDoc(Host.Application.Session, item, abKeys, bSendAndSave, DoSend, DoTrack, DoTrackByEmail, ref bEntryCreated, ref bOKtoShowMsg, emailType, emailTypeName, ref bCancelled, IncludeAttachment, selectedOwner, selectedCategory, selectedReadaccess);
                        }
                        // now lets send this mail item as it now for sure has been saved
                        if (DoSend)
                        {
                            // Sending depends on a successful save, so a failed or cancelled save
                            // never sends the message.
                            if (bSaved)//only if the email was saved successfully in valraria, it is be sent
                            {
                                Inspector Inspector = Host.Application.ActiveInspector();
                                if (oMAPIHelper == null)
                                {
                                    // Without MAPIHelper on an Exchange account the method returns
                                    // here, before the sent flag, the shared state reset and any
                                    // result message; Outlook's own send then continues.
                                    if (bIExistInOutlook) // this means that we dont have the "CRM Tracking" or "CRM Email" tabs that
                                    { //needs MAPIHelper to do anything much.... so we dont need to do anything more.....
                                        return;
                                    }
                                }
                                StaticCondition.Conditions.SetEmailSent(true);
                                // close the CRM tracking page as we are saving out going messages from here itself...
							    if (Inspector != null && !inlineResponse)
							    {
                                    ((_Inspector)Inspector).Close(OlInspectorClose.olSave);
							    }
								// The second save persists any changes made by the saver before
								// sending; its failure is ignored so the send is still attempted.
								try
								{
									item.Save();
								}
								catch(Exception ex)
								{
								}
								// When the save-and-send flow is active the item is not sent here;
								// Outlook's own send operation carries it, and only the standalone
								// path calls Send.
								if (!StaticCondition.Conditions.GetSaveAndSend())
								{
									StaticCondition.Conditions.SetSaveAndSendOverride(false);
									try
									{
										item.Send();
									}
									catch(Exception ex)
									{
										// If the object model refuses to send, the message is sent
										// through MAPIHelper by entry ID, after a best-effort
										// recipient resolve whose errors are ignored.
										oMAPIHelper = UtilitiesGetMAPIHelper.GetMAPIHelper();
                                        try
                                        {
                                            oMAPIHelper.ResolveRecipients(item.EntryID);// this apparently gives some error message if the status is not of sending 
                                        }
                                        catch (Exception e)
                                        {
                                        }

										oMAPIHelper.SendMessage(item.EntryID);
									}
								}
                                // Resetting the shared conditions would clear the override and
                                // compose count, so both are captured first and restored when an
                                // override is in force.
                                bool isOverided = StaticCondition.Conditions.GetIsOverrided();
                                int composeItemsCount = StaticCondition.Conditions.GetComposeItemsCount();
                                StaticCondition.Conditions.initialConditcion();
                                if (isOverided)
                                {
                                    StaticCondition.Conditions.SetComposeItemsCount(composeItemsCount);
                                    StaticCondition.Conditions.SetIsOverrided(isOverided);
                                }
                                bSent = true;
                            }
                        }

                        if (bEntryCreated)
                        {
                            saveMsg += UtilitiesResString.ResString("CONTACT_CREATED_WHILE_SAVING_EMAIL");
                        }

                        if (bSaved)
                        {
                            saveMsg += UtilitiesResString.ResString("EMAIL_SAVED");

                            if (DoTrack || DoTrackByEmail)
                            {
                                Host.SyncManager.CheckIfTrackingEnabled();
                            }
                        }


                        // This line is added only when the user did not cancel, so a cancelled
                        // save produces no failure text.
                        if (DoSend && !bSent && !bSaved && !bCancelled)
                        {
                            saveMsg += UtilitiesResString.ResString("EMAIL_NOT_SENT_BECAUSE");
                        }

                        if (bBadRecipients && !bCancelled)
                        {
                            saveMsg += UtilitiesResString.ResString("EMAIL_BAD_RECIPIENTS");
                        }

                        // In save-and-send mode, a send that neither saved nor went out flags
                        // Outlook's send to be cancelled, so an unsaved message is not sent.
                        if (StaticCondition.Conditions.GetSaveAndSendOverride()&&StaticCondition.Conditions.GetSaveAndSend())
                        {
                            if (DoSend && !bSent && !bSaved)
                            {
                                StaticCondition.Conditions.SetCancel(true);
                            }
                        }
                        // A successful save with good recipients replaces all accumulated text,
                        // dropping the contact-created line; the text becomes just the saved
                        // message only when confirmation is requested and confirm-email is not
                        // set, otherwise it is empty and nothing is shown.
                        if (bSaved)
                        {
                            if (bOKtoShowMsg && !bBadRecipients)
                            {
                                // Lets display confirmation only if em is set and it is not "saveandsend"
                                if (showConfirmDlg && !Options.m_bConfirmEmail)
                                {
                                    saveMsg = UtilitiesResString.ResString("EMAIL_SAVED");
                                }
                                else
                                {
                                    saveMsg = "";
                                }
                            }
                        }
                    }
                    if (saveMsg.Length > 0)
                    {

                        // Any message shown in save-and-send mode also cancels the normal send, so
                        // the user sees the outcome instead of the message going out.
                        if (showConfirmDlg)
                        {
                            MessageBox.Show(saveMsg, UtilitiesResString.ResString("VALRARIA_CRM"));

                            // Otherwise cancel it
                            // if "SaveAndSend" is clicked, cancel the normal Send (or real Save) operation
                            if (StaticCondition.Conditions.GetSaveAndSend())
                            {
                                StaticCondition.Conditions.SetCancel(true);
                            }
                        }
                    }
                }                // no document insert rights
                else
                {
                    TalkToServer oTalkToServer = new TalkToServer();

                    // Lets try to load Rights, in case this our incorrect
                    if (ValrariaRights.LoadRights(oTalkToServer))
                    {
                        // Worked....so we can show message properly
                        if (showConfirmDlg && abKeys.Count <= 1)
                        {
                            MessageBox.Show(UtilitiesResString.ResString("NO_DOCUMENT_INSERT_RIGHTS"), UtilitiesResString.ResString("VALRARIA_CRM"));
                        }
                    }
                    else
                    {
                        oTalkToServer.DiagnoseFailedCall();
                    }

                    return;
                }


            }
            catch (Exception exception)
            {
                UtilitiesShowException.ShowException(exception);
            }
        }

        /// <summary>
        /// Event Handler for the button click event. This is Explorer Save Button Click Event
        /// </summary>
        /// <param name="Cancel"></param>
        private void ButtonSave_Click_Explorer(Microsoft.Office.Core.CommandBarButton cmdBarbutton, ref bool cancel)
        {
            ButtonSave_Click_Explorer(m_Host, m_bSaveAndTrack, m_bSaveAndTrackByEmail);
        }

        /// <summary>
        /// Event Handler for the button click event. This method can be used to track an item from other windows as well
        /// </summary>
        public static void ButtonSave_Click_Explorer(Connect Host,bool DoTrack, bool DoTrackByEmail)
        {
            try
            {
                TalkToServer oTalkToServer = new TalkToServer();
                if (!ValrariaRights.GetDocumentInsert(null))
                {
                    // Lets try to load Rights, in case this our incorrect
                    if (ValrariaRights.LoadRights(oTalkToServer))
                    {
                        // Worked....so we can show message properly
                        MessageBox.Show(UtilitiesResString.ResString("NO_DOCUMENT_INSERT_RIGHTS"), UtilitiesResString.ResString("VALRARIA_CRM"));
                    }
                    else
                    {
                        oTalkToServer.DiagnoseFailedCall();
                    }
                    return;
                }

                Explorer Explorer = Host.Application.ActiveExplorer();

                ArrayList abKeys = new ArrayList();

                string selectedOwner = "", selectedReadaccess = "", selectedCategory = "";
                bool selectedIncludeAtt = Options.m_bIncludeAttachment;
                // A multi-selection shares one contact choice: the first mail item opens the
                // confirm dialog, and its keys and options are applied to every selected message.
                if (Explorer.Selection.Count > 1)
                {
                    // Track By Email flag used, show additional Warning dialog
                    MAPIHelper oMAPIHelper = UtilitiesGetMAPIHelper.GetMAPIHelper();
                    // Track-by-email for several messages needs confirmation; declining saves none
                    // of them.
                    if (DoTrackByEmail)
                    {
                        DialogResult d = MessageBox.Show(UtilitiesResString.ResString("EMAIL_TRACKING_BYEMAIL_WARNING"), UtilitiesResString.ResString("VALRARIA_CRM"), MessageBoxButtons.YesNo);
                        if (d == DialogResult.Yes)
                        {
                            foreach (object objSelection in Explorer.Selection)
                            {
                                if (objSelection is MailItem)
                                {
                                    MailItem item = (MailItem)objSelection;
                                    ButtonSave_Process(Host, item, false, DoTrack, DoTrackByEmail, abKeys, true, selectedIncludeAtt, selectedOwner, selectedCategory, selectedReadaccess);
                                }
                            }
                        }
                        else
                        {
                            MessageBox.Show(UtilitiesResString.ResString("EMAIL_NOT_SENT_BECAUSE"), UtilitiesResString.ResString("VALRARIA_CRM"));
                        }
                    }
                    else
                    {

                        foreach (Object obj in Explorer.Selection)
                        {
                            if (obj is MailItem)
                            {
                                MailItem item = (MailItem)obj;
                                // The sent state of the first message decides how the confirm
                                // dialog is shown for the whole selection.
                                bool bisSent = !oMAPIHelper.MessageIsInSentItems(item.EntryID) && item.Sent;

                                // Define the owner , readaccess parameters and use them further
                                ArrayList map = EmailSaver.GetSelectedEntriesFromConfirmSaveEmailDlg(Host.Application.Session, Explorer, bisSent, UtilitiesResString.ResString("CONFIRM_DIALOG_CAPTION_EMAIL"), "", SaveEmailEntityType.eABEntry, ref selectedIncludeAtt, ref selectedOwner, ref selectedCategory, ref selectedReadaccess);
                                if ((map != null) && (map.Count > 0))
                                {
                                    foreach (ValrariaContact entry in map)
                                    {
                                        abKeys.Add(entry.Key);
                                    }
                                }
                                //Prevent leak resource
                                if (Marshal.IsComObject(item)) Marshal.ReleaseComObject(item);
                                // Only the first mail item is used to build the shared key list;
                                // the loop stops after it.
                                break;
                            }
                        }

                        // We have multiple items selected for saving....
                        // This is to optimize the saving of multiple emails at one go.
                        int index = 0;

                        // An empty key list means the dialog was cancelled or nothing was chosen,
                        // so nothing is saved.
                        if (abKeys != null && abKeys.Count > 0)
                        {
                            foreach (Object obj in Explorer.Selection)
                            {
                                if (obj is MailItem)
                                {
                                    MailItem item = (MailItem)obj;
                                    // Only the call whose index equals the last selection position
                                    // shows its confirmation, avoiding one dialog per message; the
                                    // index counts non-mail items too, so a non-mail item in the
                                    // last place means no confirmation is shown.
                                    if (index == Explorer.Selection.Count - 1)
                                    {
                                        ButtonSave_Process(Host, item, false, DoTrack, DoTrackByEmail, abKeys, true, selectedIncludeAtt, selectedOwner, selectedCategory, selectedReadaccess);
                                    }
                                    else
                                    {
                                        ButtonSave_Process(Host, item, false, DoTrack, DoTrackByEmail, abKeys, false, selectedIncludeAtt, selectedOwner, selectedCategory, selectedReadaccess);
                                    }
                                }
                                index++;
                            }
                        }
                    }
                }
                else
                {
                    foreach (Object obj in Explorer.Selection)
                    {
                        if (obj is MailItem)
                        {
                            MailItem item = (MailItem)obj;
                            ButtonSave_Process(Host, item, false, DoTrack, DoTrackByEmail, abKeys, true, selectedIncludeAtt, selectedOwner, selectedCategory, selectedReadaccess);
                            
                        }
                    }
                }
            }

            catch (Exception exception)
            {
                UtilitiesShowException.ShowException(exception);
            }
        }


        /// <summary>
        /// Event Handler for the button click event. This is Inspector Save Button Click Event
        /// </summary>
        /// <param name="Cancel"></param>
        private void ButtonSave_Click_Inspector(Microsoft.Office.Core.CommandBarButton cmdBarbutton, ref bool cancel)
        {
            ButtonSave_Click_Inspector(m_Host, m_bSaveAndTrack, m_bSaveAndTrackByEmail);
        }

        /// <summary>
        /// Event Handler for the button click event. This method can be used to track an item from other windows as well
        /// </summary>
        public static void ButtonSave_Click_Inspector(Connect Host, bool DoTrack, bool DoTrackByEmail)
        {
            try
            {
                Inspector Inspector = Host.Application.ActiveInspector();

                MailItem item = Inspector.CurrentItem as MailItem;
                if (item != null)
                {
                    string selectedOwner = "", selectedReadaccess = "", selectedCategory = "";
                    bool selectedIncludeAtt = Options.m_bIncludeAttachment;

                    ButtonSave_Process(Host, item, false, DoTrack, DoTrackByEmail, new ArrayList(), true, selectedIncludeAtt, selectedOwner, selectedCategory, selectedReadaccess);
                    
                }
            }
            catch (Exception exception)
            {
                UtilitiesShowException.ShowException(exception);
            }
        }


        /// <summary>
        /// Event Handler for the button click event. This is Inspector Save and Send Button Click Event
        /// </summary>
        /// <param name="Cancel"></param>
        private void ButtonSaveAndSend_Click_Inspector(Microsoft.Office.Core.CommandBarButton cmdBarbutton, ref bool cancel)
        {
            ButtonSaveAndSend_Click_Inspector(m_Host, 0, "");
        }

        /// <summary>
        /// Deal with sending and saving email.
        /// </summary>
        /// <param name="Host"></param>
        /// <param name="SendAndSave"></param>
        /// <returns></returns>
        internal static bool ButtonSaveAndSend_Click_Inspector(Connect Host, int emailType, string emailTypeName, bool SendAndSave)
        {
            bool bCancelled = false;
            // The save-and-send flag is set before processing and the cancel flag is read and
            // cleared after, so each call reports its own cancel and leaves none behind.
            StaticCondition.Conditions.SetSaveAndSend(SendAndSave);
            ButtonSaveAndSend_Click_Inspector(Host, emailType, emailTypeName);
            bCancelled = StaticCondition.Conditions.GetCancel();
            StaticCondition.Conditions.SetCancel(false);
            return bCancelled;
        }
        internal static bool ButtonSaveAndSend_Click_Inspector(Connect Host, MailItem item,int emailType, string emailTypeName, bool SendAndSave, bool inlineResponse)
        {
            bool bCancelled = false;
            StaticCondition.Conditions.SetSaveAndSend(SendAndSave);
            try
            {
                ButtonSave_Process(Host, item, true, false, false, new ArrayList(), true, emailType, emailTypeName, Options.m_bIncludeAttachment, "", "", "",inlineResponse);
            }
            catch(Exception ex)
            {
                UtilitiesShowException.ShowException(ex);
            }
            bCancelled = StaticCondition.Conditions.GetCancel();
            StaticCondition.Conditions.SetCancel(false);
            return bCancelled;
        }
        /// <summary>
        /// Event Handler for the button click event. This method can be used to track an item from other Outlook's windows as well
        /// </summary>
        public static void ButtonSaveAndSend_Click_Inspector(Connect Host, int emailType, string emailTypeName)
        {
            try
            {
                Inspector Inspector = Host.Application.ActiveInspector();

                MailItem item = null;
                if (Inspector == null)
                {
                    // With no open inspector the item comes from the explorer, which covers an
                    // inline reply in the reading pane.
                    item = FindItem(Host.Application.ActiveExplorer());
                }
                else
                {
                    item = Inspector.CurrentItem as MailItem;
                }
                if (item != null)
                {
                    //This marks that this item sent the email after tracking it.
                    BaseButton.MessageWasSavedAndSent = true;

                    string selectedOwner = "", selectedReadaccess = "", selectedCategory = "";

                    ButtonSave_Process(Host, item, true, false, false, new ArrayList(),true, emailType, emailTypeName, Options.m_bIncludeAttachment, selectedOwner, selectedCategory, selectedReadaccess, false);
                }
            }
            catch(Exception ex)
            {
                UtilitiesShowException.ShowException(ex);
            }
        }

        private static MailItem FindItem(Explorer Explorer)
        {
            try
            {
                // ActiveInlineResponse is read by late binding, so Outlook versions without the
                // property throw and fall back to the first selected mail item.
                MailItem inlineItem = Explorer.GetType().InvokeMember("ActiveInlineResponse", BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty, null, Explorer, null) as MailItem;
                if (inlineItem != null)
                {
                    return inlineItem;
                }
                else
                {
                    foreach (object mailitem in Explorer.Selection)
                    {
                        if (mailitem is MailItem)
                        {
                            return (MailItem)mailitem;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                foreach (object mailitem in Explorer.Selection)
                {
                    if (mailitem is MailItem)
                    {
                        return (MailItem)mailitem;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Determines of the item in question is ok to be saved
        /// </summary>
        /// <param name="item"></param>
        /// <param name="bDoTrack"></param>
        /// <returns></returns>
        private static bool IsItemOk(MailItem item, bool bDoTrack)
        {
            EmailItemInstance.enEmailStatus emailStatus = EmailItemInstance.GetEmailStatus(item);
            // Without tracking every mail item qualifies; with tracking, items already logged,
            // left as is, saved by the user or in the first-nothing state are excluded.
            return (!bDoTrack ||
                            (emailStatus != EmailItemInstance.enEmailStatus.eLeaveAsIs &&
                            emailStatus != EmailItemInstance.enEmailStatus.eLoggedWithNoBody &&
                            emailStatus != EmailItemInstance.enEmailStatus.eNothingFirst &&
                            emailStatus != EmailItemInstance.enEmailStatus.eSavedByUser)
                   );
        }

        /// <summary>
        /// Event Handler for the Selection Change event for the explorer.
        /// </summary>
        private void Explorer_SelectionChange()
        {
            bool bDoTrack = false;
            if (m_bSaveAndTrack)
                bDoTrack = true;
            else if (m_bSaveAndTrackByEmail)
                bDoTrack = true;

            m_Button.Enabled = IsEnabled(m_Explorer, bDoTrack);
        }

        public static bool IsEnabled(Explorer Explorer, bool bDoTrack)
        {
            // Only the first mail item in the selection decides the button state; an empty or
            // mail-free selection disables it.
            foreach (Object itemObj in Explorer.Selection)
            {
                MailItem item = itemObj as MailItem;
                if (item != null)
                {
                    return (IsItemOk(item, bDoTrack));
                }
            }
            return false;
        }

        

        private void Explorer_FolderSwitch()
        {
        }
    }
}
