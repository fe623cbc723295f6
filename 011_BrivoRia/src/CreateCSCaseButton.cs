/*
 * Handles the create-case command from two places: the explorer, where every selected mail is
 * used, and an open item window, where only its current item is used. Both entry points first
 * check the server's interface version. Then CSCaseSaver asks how to save, and any answer but None
 * passes each mail to CreateCase. CreateCase works out from the mail's folder whose contact each
 * case is for. Errors are shown to the user instead of being thrown to the caller.
 */
using System;
using System.Collections;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace BrivoRia
{
    /// <summary>
    /// Creates a customer service case from e-mails: for the sender of a received mail, or for each recipient
    /// of a mail in Sent Items, in the way the user picks in the case options dialog (CSCaseSaver).
    /// </summary>
    internal class CreateCSCaseButton : BaseButton
    {
        public CreateCSCaseButton(Outlook._Application Application) : base(Application)
        {
        }

        public static void Button_Click_Explorer(Outlook._Application Application)
        {
            Logger.Enter("CreateCSCaseButton.Button_Click_Explorer");
            try
            {
                Outlook.Explorer Explorer = Application.ActiveExplorer();
                if (new TalkToServer().ValidateInterfaceVersion())
                {
                    CSCaseSaver saver = new CSCaseSaver();
                    if (saver.GetSaveMode() != CSCaseSaver.SaveHow.None)
                    {
                        foreach (object c in Explorer.Selection)
                        {
                            // Items in the selection that are not mails, such as contacts or
                            // appointments, are skipped without a message.
                            Outlook.MailItem mailItem = c as Outlook.MailItem;
                            if (mailItem != null)
                                CreateCase(Application, saver, mailItem);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Leave is logged after the catch, not in a finally block, so it is written both
                // after an error and after a normal run.
                UtilitiesShowException.ShowException(e);
            }
            Logger.Leave("CreateCSCaseButton.Button_Click_Explorer");
        }

        public static void Button_Click_Inspector(Outlook._Application Application)
        {
            Logger.Enter("CreateCSCaseButton.Button_Click_Inspector");
            try
            {
                // If the current item is not a mail, this gives null. The version check and the
                // save-mode question still run before that null is tested.
                Outlook.MailItem mailItem = Application.ActiveInspector().CurrentItem as Outlook.MailItem;
                if (new TalkToServer().ValidateInterfaceVersion())
                {
                    CSCaseSaver saver = new CSCaseSaver();
                    if (saver.GetSaveMode() != CSCaseSaver.SaveHow.None && mailItem != null)
                        CreateCase(Application, saver, mailItem);
                }
            }
            catch (Exception e)
            {
                UtilitiesShowException.ShowException(e);
            }
            Logger.Leave("CreateCSCaseButton.Button_Click_Inspector");
        }

        private static void CreateCase(Outlook._Application Application, CSCaseSaver saver, Outlook.MailItem mailItem)
        {
            bool fSyntainfVV = false;
            // Any mail outside Sent Items is treated as received, so its case goes to the sender.
            if (!UtilitiesGetMAPIHelper.GetMAPIHelper().MessageIsInSentItems(mailItem.EntryID))
            {
                Outlook.ContactItem sender = UtilitiesMakeContactItemFromEmailSender.MakeContactItemFromEmailSender(Application.Session, mailItem.EntryID, ref fSyntainfVV);
                // No case is created when the sender cannot be turned into a contact.
                if (sender != null)
                    saver.CreateCSCase(Application.Session, mailItem, sender);
            }
            else
            {
                // A sent mail gets one case per recipient contact; an empty list creates none.
                ArrayList contacts = UtilitiesMakeContactItemFromEmailRecipients.MakeContactItemFromEmailRecipients(Application.Session, mailItem.EntryID);
                foreach (Outlook.ContactItem contact in contacts)
                    saver.CreateCSCase(Application.Session, mailItem, contact);
            }
        }
    }
}
