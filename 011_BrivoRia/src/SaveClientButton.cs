/*
 * Adds Outlook toolbar buttons that copy contacts and emails into the Valraria CRM. The contact
 * button saves selected or open contacts through ContactSaver as they are. For an email, it builds
 * a contact from the sender when the message is outside Sent Items, and from each recipient when
 * it is inside. The case button checks document-insert rights and may ask the user for case keys.
 * It then passes each email to ProcessSaveEmail2Case, which saves the item, stores it as a case
 * document through EmailSaver and, in send mode, sends it. Send-and-save outcomes move between
 * calls through the shared StaticCondition.Conditions flags, which the bool-returning overloads
 * read and then reset.
 */
using System;
using Exception = System.Exception;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Collections;

using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Core;

namespace BrivoRia
{
	/// <summary>
	/// Summary description for SaveClientButton.
	/// </summary>
	public class SaveClientButton : BaseButton
	{
        /// <summary>
        /// The explorer button's enabled state is recomputed on every selection change. ItemAdd is
        /// subscribed on the items of the folder that is current when the button is built. The
        /// inspector button is offered only while the inspector shows a ContactItem.
        /// </summary>
        public SaveClientButton(_Application Application) : base(Application)
        {
            AddExplorerButton(ButtonType.ContactSave, Button_Click_Explorer, Explorer_SelectionChange);
            ((ExplorerEvents_10_Event)m_Explorer).FolderSwitch += Explorer_FolderSwitch;
            ((ItemsEvents_Event)m_Explorer.CurrentFolder.Items).ItemAdd += Items_ItemAdd;
            AddInspectorButton(ButtonType.ContactSave, Button_Click_Inspector, i => i.CurrentItem is ContactItem);
        }

        /// <summary>
        /// Read only in Items_ItemAdd; while it is null, items added to the watched folder have no
        /// effect on any button.
        /// </summary>
        private CommandBarButton m_tmpAddButton;

        private void Items_ItemAdd(object Item)
        {
            if (m_tmpAddButton != null)
            {
                // When an item lands in the watched folder, a button that is visible but disabled
                // is enabled again; a hidden or already enabled button is left alone.
                if (m_tmpAddButton.Visible && m_tmpAddButton.Enabled == false)
                {
                    m_tmpAddButton.Enabled = true;
                    m_tmpAddButton.Visible = true;
                }
            }
        }

        private void Explorer_FolderSwitch()
        {
        }

		/// <summary>
		/// Returns false only for an open contact with no EntryID, that is one never saved to the
		/// store. A null inspector, a saved contact or any non-contact item all give true.
		/// </summary>
		public static bool IsEnabled(Inspector Inspector)
		{
			if (Inspector != null)
			{
				ContactItem contactItem = Inspector.CurrentItem as Microsoft.Office.Interop.Outlook.ContactItem;
				if (contactItem != null && string.IsNullOrEmpty(contactItem.EntryID))
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Each selection change first records the explorer toolbar position and then recomputes
		/// whether the save button can be clicked.
		/// </summary>
		private void Explorer_SelectionChange()
		{
			UtilitiesSaveExplorerToolbarPosition.SaveExplorerToolbarPosition(m_Application);
			m_Button.Enabled = IsEnabled(m_Explorer);
		}

		/// <summary>
		/// True as soon as one selected object is a ContactItem or MailItem. For example, a
		/// selection of a task and a mail gives true. A null explorer, an empty selection or only
		/// other item types give false.
		/// </summary>
		public static bool IsEnabled(Explorer Explorer)
		{
			if (Explorer != null)
			{
				foreach (object o in Explorer.Selection)
				{
					if (o is ContactItem || o is MailItem)
					{
						return true;
					}
				}
			}
			return false;
		}

        /// <summary>
        /// The CommandBar arguments are ignored. The work is in the static overload so it can run
        /// with only the application object.
        /// </summary>
        private void Button_Click_Explorer(
            CommandBarButton Ctrl,
            ref bool CancelDefault
            )
        {
            Button_Click_Explorer(m_Application);
        }

        /// <summary>
        /// Selected objects are handled in selection order and types other than contact or mail are
        /// skipped. An exception stops the loop and is shown to the user, and contacts saved before
        /// it stay saved. Logger.Leave runs after both the normal and the failing path.
        /// </summary>
        public static void Button_Click_Explorer(_Application Application)
        {           
            Logger.Enter("Button_Click_Explorer");
            try
            {				
                Explorer explorer = Application.ActiveExplorer();
                ContactSaver saver = new ContactSaver();
                WaitCursor busy = new WaitCursor();
                Interop.MaOutlAddinMAPIHelperLib.MAPIHelper mapihelper = null;
                ValrariaContact outValrariaContact = null;     
     
                // The toolbar position is stored before any saving starts, as the selection-change
                // handler also does.
                UtilitiesSaveExplorerToolbarPosition.SaveExplorerToolbarPosition(Application);

                foreach (object o in explorer.Selection)
                {
                    if (o is ContactItem)
                    {
                        ContactItem a = (ContactItem)o;
                        saver.SaveContactToValraria(Application.Session, a, out outValrariaContact);
                    }
                    else if (o is MailItem)
                    {
                        bool boIsOrganizer = false; 
                        MailItem eMailItem = (MailItem)o;

                        // If Email Item is is in Inbox Folder then processed by decorations
                        // other wise in Sent Item and process by Cs 
                        if ( eMailItem != null)
                        {
                            mapihelper = UtilitiesGetMAPIHelper.GetMAPIHelper(); 
                            // The MAPI helper looks the message up by EntryID. A message outside
                            // Sent Items takes the sender branch; one inside Sent Items takes the
                            // recipients branch.
                            bool isInInboxDecoration = !mapihelper.MessageIsInSentItems(eMailItem.EntryID);
                            if (isInInboxDecoration == true)
                            {
                                ContactItem cItem = 
                                    UtilitiesMakeContactItemFromEmailSender.MakeContactItemFromEmailSender(Application.Session, eMailItem.EntryID, ref boIsOrganizer);
                                if ( cItem != null)
                                {
                                    saver.SaveContactToValraria(Application.Session, cItem, out outValrariaContact);
                                }

                            }
                            else
                            {
                                // Each element is cast to ContactItem and saved in list order. A
                                // recipient list of three gives three save calls, and an empty
                                // list gives none.
                                ArrayList contactItemList =
                                    UtilitiesMakeContactItemFromEmailRecipients.MakeContactItemFromEmailRecipients(Application.Session, eMailItem.EntryID);
                    
                               for (int contactIndex = 0; contactIndex < contactItemList.Count; contactIndex++)
                                {
                                   saver.SaveContactToValraria(Application.Session, (ContactItem)contactItemList[contactIndex], out outValrariaContact);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Errors from the MAPI helper, the contact builders or the saver all end here, so
                // one failing item stops the rest of the selection.
                UtilitiesShowException.ShowException(e);
            }
            Logger.Leave("Button_Click_Explorer");
        }

        private void Button_Click_Inspector(
            CommandBarButton Ctrl,
            ref bool CancelDefault
            )
        {
            Button_Click_Inspector(m_Application);
        }

        /// <summary>
        /// Handles the single item in the active inspector, using the same logic as the explorer
        /// version. A contact is saved directly and a mail is split into its sender or recipients.
        /// Other item types do nothing. With no active inspector, reading CurrentItem throws and
        /// the catch reports it.
        /// </summary>
        public static void Button_Click_Inspector(_Application Application)
        {
            Logger.Enter("Button_Click_Inspector");
            try
            {																				
                WaitCursor busy = new WaitCursor();
                ContactSaver saver = new ContactSaver();     
                Interop.MaOutlAddinMAPIHelperLib.MAPIHelper mapihelper = null;
                ValrariaContact outValrariaContact = null;     
                Inspector inspector = Application.ActiveInspector();                												
                // The as-cast leaves a mail item as null here, so it falls through to the email
                // branch below.
                ContactItem contactItem = inspector.CurrentItem as ContactItem;									
				if (contactItem != null)
				{					
					saver.SaveContactToValraria(Application.Session, contactItem, out outValrariaContact);
				} 
				else 
				{				
					// Passed by ref to the sender builder; its value afterwards is not consulted
					// in this method.
					bool boIsOrganizer = false; 
                    MailItem eMailItem = inspector.CurrentItem as MailItem;

                    // If Email Item is is in Inbox Folder then processed by decorations
                    // other wise in Sent Item and process by Cs 
                    if (eMailItem != null)
                    {                        
                        mapihelper = UtilitiesGetMAPIHelper.GetMAPIHelper();                        
                        bool isInInboxDecoration = !mapihelper.MessageIsInSentItems(eMailItem.EntryID);
                        if (isInInboxDecoration == true)
                        {
                            // The contact variable is reused for the contact built from the
                            // sender, which is null when no contact could be made.
                            contactItem =
                                UtilitiesMakeContactItemFromEmailSender.MakeContactItemFromEmailSender(Application.Session, eMailItem.EntryID, ref boIsOrganizer);
                            if (contactItem != null)
                            {
                                saver.SaveContactToValraria(Application.Session, contactItem, out outValrariaContact);

                            }

                        }
                        else
                        {
                            ArrayList contactItemList =
                                UtilitiesMakeContactItemFromEmailRecipients.MakeContactItemFromEmailRecipients(Application.Session, eMailItem.EntryID);

                            for (int contactIndex = 0; contactIndex < contactItemList.Count; contactIndex++)
                            {
                                saver.SaveContactToValraria(Application.Session, (ContactItem)contactItemList[contactIndex], out outValrariaContact);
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

	/// <summary>
	/// Saves emails as documents on CS cases, with plain save buttons and a send-and-save variant
	/// used from compose windows and Send paths.
	/// </summary>
	internal class SaveEmail2CSCaseButton : BaseButton
	{
        /// <summary>
        /// Registers one explorer save button and two inspector buttons. IsReadWindow and
        /// IsComposeWindow decide whether an inspector gets the plain save or the send-and-save
        /// button.
        /// </summary>
        public SaveEmail2CSCaseButton(_Application Application) : base(Application)
        {
            AddExplorerButton(ButtonType.EmailSave2Case, Button_Click_Explorer, Explorer_SelectionChange);
            AddInspectorButton(ButtonType.EmailSave2Case, ButtonSave_Click_Inspector, IsReadWindow);
            AddInspectorButton(ButtonType.EmailSendAndSave2Case, ButtonSaveAndSend_Click_Inspector, IsComposeWindow);
        }

        private void Explorer_SelectionChange()
        {
            m_Button.Enabled = IsEnabled(m_Explorer);
        }

		/// <summary>
		/// Enabled when at least one selected object is a MailItem; a null explorer or a selection
		/// without mail gives false.
		/// </summary>
		public static bool IsEnabled(Explorer Explorer)
		{
			if (Explorer != null)
			{			
				foreach (object o in Explorer.Selection)
				{					
                    MailItem mailItem = o as MailItem;

					if (mailItem != null)
					{
						return true;
					}
				}
			}            
            return false;
		}

        private void Button_Click_Explorer(
            CommandBarButton Ctrl,
            ref bool CancelDefault
        )
        {
            Button_Click_Explorer(m_Application);
        }

        /// <summary>
        /// Checks rights before anything else. If document insert is not granted, the rights are
        /// reloaded. When the reload succeeds, the user is told the right is missing; when it
        /// fails, the failed server call is diagnosed. In both cases nothing is saved.
        /// </summary>
        public static void Button_Click_Explorer(_Application Application)
        {
            try
            {
                TalkToServer TS = new TalkToServer();
                if (!ValrariaRights.GetDocumentInsert(null))
                {
                    if (ValrariaRights.LoadRights(TS))
                    {
                        MessageBox.Show(
                            UtilitiesResString.ResString("NO_DOCUMENT_INSERT_RIGHTS"),
                            UtilitiesResString.ResString("VALRARIA_CRM")
                        );
                    }
                    else
                    {
                        TS.DiagnoseFailedCall();
                    }
                    return;
                }

                Explorer explorer = Application.ActiveExplorer();
                ArrayList csKeys = new ArrayList();
                string subject = "";
                string category = "";
                string accessControl = "";
                // These values start from the options or empty strings. The confirm dialog can
                // overwrite them through its ref parameters, and they are then applied to every
                // email in the batch.
                bool IncludeAttachment = Options.m_bIncludeAttachment;

                // Several selected items share one confirm dialog and one set of case keys. A
                // single selection goes to the per-email dialog inside ProcessSaveEmail2Case
                // instead.
                if (explorer.Selection.Count > 1)
                {
                    Interop.MaOutlAddinMAPIHelperLib.MAPIHelper mapihelper = UtilitiesGetMAPIHelper.GetMAPIHelper();
                
                    // The dialog runs once, for the first mail found in the selection. The break
                    // stops it from opening again for the next mail.
                    foreach (Object obj in explorer.Selection)
                    {
                        if (obj is _MailItem)
                        {
                            _MailItem mailItem = (_MailItem)obj;
                            // True only when the message is outside Sent Items and its Sent flag
                            // is set. A message that is in Sent Items always gives false.
                            bool isSentBox = !mapihelper.MessageIsInSentItems(mailItem.EntryID) && mailItem.Sent;

                            ArrayList selectedCaseItemList = EmailSaver.GetSelectedEntriesFromConfirmSaveEmailDlg(
                                Application.Session,
                                explorer,
                                isSentBox,
                                UtilitiesResString.ResString("CONFIRM_DIALOG_CAPTION_EMAIL_CS"),
                                "",
                                SaveEmailEntityType.eCSCase,
                                ref IncludeAttachment,
                                ref subject,
                                ref category,
                                ref accessControl
                                );

                            // If the dialog returns null or no cases, csKeys stays empty and the
                            // save loop below is skipped, so nothing is stored.
                            if (selectedCaseItemList != null && selectedCaseItemList.Count > 0)
                            {
                                foreach (ValrariaCSCase selectedItem in selectedCaseItemList)
                                {
                                    csKeys.Add(selectedItem.Key);
                                }
                            }
                            
                            break;
                        }
                    }

                    // The index counts every selected object, not only mails. Only the object at
                    // the last position gets showConfirmDlg true. With three mails selected,
                    // indexes 0 and 1 pass false and index 2 passes true, so the success message
                    // appears once for the batch. If the last object is not a mail, no call gets
                    // true.
                    int selectedIndex = 0;

                    if (csKeys != null && csKeys.Count > 0)
                    {
                        foreach (Object obj in explorer.Selection)
                        {
                            if (obj is _MailItem)
                            {
                                _MailItem mailItem = (_MailItem)obj;
                                if (selectedIndex == explorer.Selection.Count - 1)
                                {
                                    // The email is never sent from here, and emailType 0 with an
                                    // empty name is passed. The dialog's attachment flag and text
                                    // values go with every call.
                                    ProcessSaveEmail2Case(Application, mailItem, false, csKeys, true, 0, "", IncludeAttachment, subject, category, accessControl);
                                }
                                else
                                {
                                    ProcessSaveEmail2Case(Application, mailItem, false, csKeys, false, 0, "", IncludeAttachment, subject, category, accessControl);
                                }
                            }
                            selectedIndex++;
                        }
                    }
                }
                else
                {
                    // With at most one selected object, non-mail objects become null.
                    // ProcessSaveEmail2Case returns at once for null. The empty key list routes
                    // the mail to the single-email save path.
                    foreach (Object obj in Application.ActiveExplorer().Selection)
                    {
                        _MailItem mailItem = obj as _MailItem;
                        ProcessSaveEmail2Case(Application, mailItem, false, csKeys, true, 0, "", IncludeAttachment, subject, category, accessControl);
                    }
                }
            }
            catch (Exception e)
            {
                UtilitiesShowException.ShowException(e);
            }
        }

        private void ButtonSave_Click_Inspector(
            CommandBarButton cmdBarbutton,
            ref bool cancel
        )
        {
            ButtonSave_Click_Inspector(m_Application);
        }

        /// <summary>
        /// Saves the email open in the active inspector without sending it, with no preset case
        /// keys and with the confirmation message allowed. A non-mail item becomes null and is
        /// ignored.
        /// </summary>
        public static void ButtonSave_Click_Inspector(_Application Application)
        {
            try
            {                
                ProcessSaveEmail2Case(
                    Application,
                    Application.ActiveInspector().CurrentItem as _MailItem,
                    false,
                    new ArrayList(),
                    true,
                    0,
                    "",
                    Options.m_bIncludeAttachment,
                    "",
                    "",
                    ""
                );
            }
            catch (Exception e)
            {
                UtilitiesShowException.ShowException(e);
            }
        }

        private void ButtonSaveAndSend_Click_Inspector(
            CommandBarButton cmdBarbutton,
            ref bool cancel
        )
        {
            // A button click always uses email type 0 and an empty type name.
            ButtonSaveAndSend_Click_Inspector(m_Application, 0, "");
        }

        /// <summary>
        /// Sets the shared SaveAndSend flag before processing. Afterwards it returns whatever
        /// Cancel value processing left behind and clears that flag, so the next call starts with
        /// Cancel false. True means processing asked for the send to be cancelled.
        /// </summary>
        internal static bool ButtonSaveAndSend_Click_Inspector(_Application Application, int emailType, string emailTypeName, bool SendAndSave)
        {
            bool retValue = false;

            StaticCondition.Conditions.SetSaveAndSend(SendAndSave);
            ButtonSaveAndSend_Click_Inspector(Application, emailType, emailTypeName);

            //get the information about the behaviour of the method before
            retValue = StaticCondition.Conditions.GetCancel();

            //initial the conditions     
            StaticCondition.Conditions.SetCancel(false);

            return retValue;
        }

        /// <summary>
        /// Save and Send the email with inline response support
        /// </summary>
        /// <param name="Application">The outlook application</param>
        /// <param name="item">The email need save and send</param>
        /// <param name="emailType">The type of the email</param>
        /// <param name="emailTypeName">The type name of the email</param>
        /// <param name="SendAndSave">Does manipulation call by 'Send'?</param>
        /// <param name="inlineResponse">Does manipulation call by 'Inline Response'?</param>
        /// <returns></returns>
        internal static bool ButtonSaveAndSend_Click_Inspector(_Application Application, MailItem item, int emailType, string emailTypeName, bool SendAndSave, bool inlineResponse)
        {
            // Works on the given item rather than the active inspector. The inline-response flag
            // stops the inspector from being closed. Exceptions are swallowed here, so the Cancel
            // flag is still read and reset even when processing throws.
            bool retValue = false;

            StaticCondition.Conditions.SetSaveAndSend(SendAndSave);

            try
            {
                ProcessSaveEmail2Case(
                    Application,
                    item,
                    true,
                    new ArrayList(),
                    true,
                    emailType,
                    emailTypeName,
                    Options.m_bIncludeAttachment,
                    "",
                    "",
                    "",
                    inlineResponse
                );
            }
            catch (Exception)
            {
            }

            retValue = StaticCondition.Conditions.GetCancel();

            //initial the conditions     
            StaticCondition.Conditions.SetCancel(false);

            return retValue;
        }

        /// <summary>
        /// The static MessageWasSavedAndSent flag is set before the item is even located. Without
        /// an inspector, the mail is taken from the explorer's inline response or its selection.
        /// </summary>
        public static void ButtonSaveAndSend_Click_Inspector(_Application Application, int emailType, string emailTypeName)
        {
            try
            {                
                BaseButton.MessageWasSavedAndSent = true;
                Inspector inspector = Application.ActiveInspector();
                Microsoft.Office.Interop.Outlook.MailItem eMailItem = null;

                if (inspector == null)
                {
                    eMailItem = FindItem(Application.ActiveExplorer());
                }
                else
                {
                    eMailItem = Application.ActiveInspector().CurrentItem as Microsoft.Office.Interop.Outlook.MailItem;
                }
                
                ProcessSaveEmail2Case(Application, eMailItem, true, new ArrayList(), true, emailType, emailTypeName, Options.m_bIncludeAttachment, "", "", "");
            }
            catch (Exception e)
            {
                UtilitiesShowException.ShowException(e);
            }
        }

        /// <summary>
        /// Reads ActiveInlineResponse through reflection. A MailItem from it is returned first;
        /// otherwise the first MailItem in the selection is returned. If the reflective call
        /// throws, the catch does the same selection scan. Null is returned when no mail is found.
        /// </summary>
        private static MailItem FindItem(Explorer Explorer)
        {
            try
            {
                MailItem selectedMailItem = Explorer.GetType().InvokeMember("ActiveInlineResponse", (System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.GetProperty | System.Reflection.BindingFlags.Public), null, Explorer, null) as MailItem;

                if (selectedMailItem != null)
                {
                    return selectedMailItem;
                }
                else
                {
                    foreach (object o in Explorer.Selection)
                    {
                        MailItem mailItem = o as MailItem;

                        if (mailItem != null)
                        {
                            return mailItem;
                        }
                    }
                }
            }
            catch (Exception)
            {
                foreach (object o in Explorer.Selection)
                {
                    MailItem mailItem = o as MailItem;
                    if (mailItem != null)
                    {
                        return mailItem;
                    }
                }
            }            

            return null;
        }

        /// <summary>
        /// Overload for every caller that is not an inline response; it passes false for that flag.
        /// </summary>
        private static void ProcessSaveEmail2Case(_Application Application, _MailItem item, bool bDoSend, ArrayList csKeys, bool showConfirmDlg, int emailType, string emailTypeName, bool IncludeAttachment, string selectedOwner, string selectedCategory, string selectedReadAccess)
        {
            ProcessSaveEmail2Case(Application, item, bDoSend, csKeys, showConfirmDlg, emailType, emailTypeName, IncludeAttachment, selectedOwner, selectedCategory, selectedReadAccess, false);
        }

        /// <summary>
        /// Does the core work in this order: rights check, save and resolve, store on cases, then
        /// in send mode send and tidy the shared conditions. A null item returns before any rights
        /// check or message. Any exception is shown to the user, and flags already set on the
        /// shared conditions keep their values.
        /// </summary>
        private static void ProcessSaveEmail2Case(_Application Application, _MailItem item, bool bDoSend, ArrayList csKeys, bool showConfirmDlg, int emailType, string emailTypeName, bool IncludeAttachment, string selectedOwner, string selectedCategory, string selectedReadAccess, bool inlineResponse)
        {
            if (item == null)
            {
                return;
            }
            try
            {
                TalkToServer TS = new TalkToServer();
                bool haveSpecRight = false;
                if (!ValrariaRights.GetDocumentInsert(null))
                {
                    if (ValrariaRights.LoadRights(TS))
                    {
                        if (showConfirmDlg)
                        {
                            // With rights missing, the message is shown only when confirmation is
                            // allowed and at most one case key is involved.
                            if (csKeys.Count <= 1)
                                MessageBox.Show(
                                    UtilitiesResString.ResString("NO_DOCUMENT_INSERT_RIGHTS"),
                                    UtilitiesResString.ResString("VALRARIA_CRM")
                                );
                        }
                    }
                    else
                    {
                        TS.DiagnoseFailedCall();
                    }
                    return;
                }


                EmailSaver saver = new EmailSaver();
                bool bSucceed = false;
                bool bCancel = false;
                // The item is saved first so it gets an EntryID, which the savers and the MAPI
                // fallback use. In send mode, EmailSaved is recorded straight after this save. If
                // the EntryID is still null, the user is told and nothing is stored, so bSucceed
                // stays false.
                item.Save();
                if (bDoSend)
                {
                    StaticCondition.Conditions.SetEmailSaved(true);
                }
                item.Recipients.ResolveAll();
                if (item.EntryID == null)
                {                    
                    MessageBox.Show(
                        UtilitiesResString.ResString("EMAIL_CANNOT_BE_SAVED"),
                        UtilitiesResString.ResString("VALRARIA_CRM")
                    );
                    bCancel = true;
                }
                if (!bCancel)
                {
                    // With no preset keys, SaveEmailAsCSCaseDoc handles the single email. With
                    // keys, SaveEmailsAsCSCaseDoc stores it on those cases using the dialog's
                    // attachment and text values. Both report through haveSpecRight.
                    if (csKeys.Count == 0)
                    {
                        bSucceed = saver.SaveEmailAsCSCaseDoc(Application.Session, item, emailType, emailTypeName, ref haveSpecRight);
                    }
                    else
                    {
                        bSucceed = saver.SaveEmailsAsCSCaseDoc(Application.Session, csKeys, item, emailType, emailTypeName, ref haveSpecRight, IncludeAttachment, selectedOwner, selectedCategory, selectedReadAccess);
                    }
                }
                if (bSucceed)
                {
                    if (bDoSend)
                    {
                        // After a successful store in send mode, the email is marked sent. An open
                        // inspector is closed with save, except for inline responses, which have
                        // no inspector of their own.
                        StaticCondition.Conditions.SetEmailSent(true);
                        Inspector inspector = Application.ActiveInspector();
                    
                        if (inspector != null && !inlineResponse)
                        {                           
                            inspector.Close(OlInspectorClose.olSave);
                        }

                        // The item is sent here only when the SaveAndSend flag is false; the
                        // override flag is cleared first. If Send throws, the MAPI helper resolves
                        // recipients, ignoring any failure, and sends by EntryID. An error from
                        // that MAPI send reaches the outer catch.
                        if (!StaticCondition.Conditions.GetSaveAndSend())
                        {
                            StaticCondition.Conditions.SetSaveAndSendOverride(false);

                            try
                            {
                                item.Send();
                            }
                            catch (Exception)
                            {
                                Interop.MaOutlAddinMAPIHelperLib.MAPIHelper mapihelper = UtilitiesGetMAPIHelper.GetMAPIHelper();
                                try
                                {
                                    mapihelper.ResolveRecipients(item.EntryID);
                                }
                                catch (Exception)
                                {
                                }
                                mapihelper.SendMessage(item.EntryID);
                            }
                        }
                        // outlook resets this counter to 1 
                        // if Send() operation failed, but SendAndSave is true
                        // in this case we must roolback counter value
                        bool isOverrided = StaticCondition.Conditions.GetIsOverrided();
                        // Both values are read before initialConditcion runs. They are written
                        // back only when the override flag was set.
                        int counter = StaticCondition.Conditions.GetComposeItemsCount();
                        StaticCondition.Conditions.initialConditcion();
                        if (isOverrided)
                        {
                            StaticCondition.Conditions.SetComposeItemsCount(counter);
                            StaticCondition.Conditions.SetIsOverrided(isOverrided);
                        }
                    }

                    // The success message needs confirmation allowed, Options.m_bConfirmEmail off
                    // and no special right reported by the saver.
                    if (showConfirmDlg && !Options.m_bConfirmEmail)
                    {
                        if (!haveSpecRight)
                        {
                            MessageBox.Show(
                                UtilitiesResString.ResString("EMAIL_SAVED_CASE"),
                                UtilitiesResString.ResString("VALRARIA_CRM")
                            );
                        }
                    }
                }
                else if (bDoSend && !haveSpecRight)
                {
                    // A failed store in send mode without the special right tells the user the
                    // email was not sent. On the Send path it also raises Cancel, which the bool
                    // overloads return.
                    MessageBox.Show(
                        UtilitiesResString.ResString("EMAIL_NOT_SENT_BECAUSE"),
                        UtilitiesResString.ResString("VALRARIA_CRM")
                    );
                    if (StaticCondition.Conditions.GetSaveAndSend())
                    {
                        StaticCondition.Conditions.SetCancel(true);
                    }
                }
                else if (StaticCondition.Conditions.GetSaveAndSendOverride())
                {
                    if (StaticCondition.Conditions.GetSaveAndSend())
                    {
                        if (bDoSend && !bSucceed)
                        {
                            StaticCondition.Conditions.SetCancel(true);
                        }
                    }                    
                }
            }
            catch (Exception e)
            {
                // Errors from saving, resolving, storing or sending are shown to the user.
                UtilitiesShowException.ShowException(e);
            }
        }
	}
}
