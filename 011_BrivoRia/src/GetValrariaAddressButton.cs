/*
 * Handles the compose-window button. It opens the server search dialog and adds the chosen entry's
 * e-mail address as a recipient of the open message.
 */
using System;
using System.Windows.Forms;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace BrivoRia
{
    /// <summary>Adds the e-mail address of an address book entry found on the server to the mail being written.</summary>
    internal class GetValrariaAddressButton : BaseButton
    {
        public GetValrariaAddressButton(Outlook._Application Application) : base(Application)
        {
        }

        public static void InspectorButton_Click(Outlook._Application Application)
        {
            Logger.Enter("GetValrariaAddressButton.InspectorButton_Click");
            try
            {
                // The as cast yields null when the open item is not a mail. The && below checks
                // that first, so the search dialog is not shown for such items.
                Outlook.MailItem mailItem = Application.ActiveInspector().CurrentItem as Outlook.MailItem;
                GetValrariaSearchDlg dlg = new GetValrariaSearchDlg();
                if (mailItem != null && dlg.ShowDialog() == DialogResult.OK && dlg.SelectedContact != null
                    && !string.IsNullOrEmpty(dlg.SelectedContact.Email))
                {
                    Outlook.Recipient recipient = mailItem.Recipients.Add(dlg.SelectedContact.Email);
                    // The result of Resolve is not checked, so an address that does not resolve
                    // stays on the message as typed.
                    recipient.Resolve();
                }
            }
            catch (Exception e)
            {
                // Any failure, including one from the search dialog, is shown to the user instead
                // of reaching Outlook.
                UtilitiesShowException.ShowException(e);
            }
            // This runs after the catch, so Leave pairs with Enter unless ShowException itself
            // throws.
            Logger.Leave("GetValrariaAddressButton.InspectorButton_Click");
        }
    }
}
