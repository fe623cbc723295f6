/*
 * Offers a stop-tracking command for mail, both in the explorer and in an open item window. The
 * explorer button is enabled only while the first mail item in the selection has no tracking
 * status or was saved by the user. Both click paths end in ProcessStopTracking, which checks the
 * server interface version, gets the MAPI helper and asks the server to stop tracking. On success
 * it clears the item's status and shows a confirmation; if the server call fails it asks the
 * server object to diagnose the failure.
 */
using System;
using System.Windows.Forms;
using Outlook = Microsoft.Office.Interop.Outlook;
using Office = Microsoft.Office.Core;

// Process the button Click event
namespace BrivoRia
{
    class StopTrackingButton : BaseButton
    {
        public StopTrackingButton(Outlook._Application Application) : base(Application)
        {
            // Registers the explorer button with its click handler and a selection-change handler
            // that refreshes its enabled state.
            AddExplorerButton(ButtonType.EmailStopTracking, Button_Click_Explorer, Explorer_SelectionChange);
            AddInspectorButton(ButtonType.EmailStopTracking, ButtonSave_Click_Inspector, IsReadWindow);
        }

        private static bool IsItemOk(Outlook.MailItem item)
        {
            EmailItemInstance.enEmailStatus emailStatus = EmailItemInstance.GetEmailStatus(item);
            return emailStatus == EmailItemInstance.enEmailStatus.eNone || emailStatus == EmailItemInstance.enEmailStatus.eSavedByUser;
        }

        private void Explorer_SelectionChange()
        {
            m_Button.Enabled = IsEnabled(m_Explorer);
        }

        /// <summary>
        /// Only the first mail item found decides. For a selection of a note followed by two mails,
        /// the first mail's status sets the result and the second is ignored; with no mail selected
        /// the button is disabled.
        /// </summary>
        public static new bool IsEnabled(Outlook.Explorer Explorer)
        {
            foreach (Object obj in Explorer.Selection)
            {
                Outlook.MailItem item = obj as Outlook.MailItem;
                if (item != null)
                {
                    return IsItemOk(item);
                }
            }
            return false;
        }

        private void Button_Click_Explorer(Office.CommandBarButton Ctrl, ref bool CancelDefault)
        {
            Button_Click_Explorer(m_Application);
        }

        public static void Button_Click_Explorer(Outlook._Application Application)
        {
            try
            {
                // Every selected item is processed without the IsItemOk test, and non-mail objects
                // become null and are skipped. An exception stops the remaining items and is shown
                // to the user.
                foreach (Object obj in Application.ActiveExplorer().Selection)
                {
                    Outlook._MailItem item = obj as Outlook._MailItem;
                    ProcessStopTracking(item);
                }
            }
            catch (System.Exception exc)
            {
                UtilitiesShowException.ShowException(exc);
            }
        }

        private static void ProcessStopTracking(Outlook._MailItem item)
        {
            if (item == null)
                return;

            // A new server object and version check are made for each item, so a selection of
            // several items repeats them per item.
            TalkToServer server = new TalkToServer();
            if (server.ValidateInterfaceVersion() == false)
                return;

            Interop.MaOutlAddinMAPIHelperLib.MAPIHelper MAPIHelper = UtilitiesGetMAPIHelper.GetMAPIHelper();
            if (MAPIHelper == null)
                return;

            System.Collections.Generic.List<byte[]> contactIds;
            EmailItemInstance email = new EmailItemInstance(item, MAPIHelper);
            if (server.StopEmailTracking(email, out contactIds))
            {
                // Resetting the status to eNone puts the item back in a state that IsItemOk
                // accepts.
                email.EmailStatus = EmailItemInstance.enEmailStatus.eNone;
                MessageBox.Show(UtilitiesResString.ResString("EMAIL_TRACKING_STOPPED"), UtilitiesResString.ResString("VALRARIA_CRM"));
                return;
            }
            server.DiagnoseFailedCall();
        }
        private void ButtonSave_Click_Inspector(Office.CommandBarButton cmdBarbutton, ref bool cancel)
        {
            ButtonSave_Click_Inspector(m_Application);
        }

        public static void ButtonSave_Click_Inspector(Outlook._Application Application)
        {
            try
            {
                Outlook._Inspector inspector = Application.ActiveInspector();
                // A current item that is not mail casts to null and is ignored.
                ProcessStopTracking(inspector.CurrentItem as Outlook.MailItem);
            }
            catch (System.Exception exc)
            {
                UtilitiesShowException.ShowException(exc);
            }
        }
    }
}
