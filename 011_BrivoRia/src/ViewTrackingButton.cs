using System;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Core;

namespace BrivoRia
{
	/// <summary>
	/// Button that shows the email tracking list.
	/// </summary>
	class ViewTrackingButton : BaseButton
	{   
		public ViewTrackingButton(Microsoft.Office.Interop.Outlook._Application Application) : base(Application)
		{
			AddExplorerButton(ButtonType.EmailViewTracking, Button_Click_Explorer, Explorer_SelectionChange);
			AddInspectorButton(ButtonType.EmailViewTracking, ButtonSave_Click_Inspector, IsReadWindow);
		}

		#region Methods - Override Abstract
        /// <summary>
        /// Toolbar button that opens the tracking list dialog. It is enabled while at least one
        /// mail item is selected.
        /// </summary>
        private void Explorer_SelectionChange()
        {
            m_Button.Enabled = IsEnabled(m_Explorer);
        }

        /// <summary>
        /// The Explorer is not checked for null here, unlike in
        /// ViewContactInValrariaButton.IsEnabled.
        /// </summary>
        public static bool IsEnabled(Explorer Explorer)
        {
            foreach (object item in Explorer.Selection)
            {
                MailItem mailItem = item as MailItem;
                if (mailItem != null)
                {
                    return true;
                }
            }
            return false;
        }
		#endregion

		#region Methods - Overrides event triggered from an explorer
        //
        // This event handler is fired when the user clicks the views button in Outlook Explorer
        // 
        private void Button_Click_Explorer(CommandBarButton Ctrl, ref bool CancelDefault)
        {            
            ProcessStopTracking();
        }

        public static void Button_Click_Explorer(Connect host)
        {
            try
            {
                ProcessStopTracking();
            }

            catch (System.Exception expt)
            {
                UtilitiesShowException.ShowException(expt);
            }
        }

        /// <summary>
        /// The dialog is shown modally, so the caller blocks until the user closes it. Its
        /// constructor already queries the server.
        /// </summary>
        private static void ProcessStopTracking()
        {
            
            ViewTrackListDlg viewTrackListDlg = new ViewTrackListDlg();
            
            viewTrackListDlg.ShowDialog();
        }
       
		#endregion

		#region Methods - Overrides event triggered from an inspector
        //
        // This event handler is fired when the user clicks the views button in Outlook Inspector
        //
        private void ButtonSave_Click_Inspector(CommandBarButton cmdBarbutton, ref bool cancel)
        {
            ButtonSave_Click_Inspector(m_Application);
        }

        public static void ButtonSave_Click_Inspector(Microsoft.Office.Interop.Outlook._Application Application)
        {
            try
            {
                ProcessStopTracking();
            }

            catch (System.Exception expt)
            {
                UtilitiesShowException.ShowException(expt);
            }
        }
		#endregion
	}
}
