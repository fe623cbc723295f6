/*
 * Builds a fixed, auto-sized dialog that stacks a message, a link to the add-in download page and
 * a Close button from top to bottom. Clicking the link only closes the dialog with OK, and Close
 * or Escape closes it with Cancel. The dialog opens nothing itself: the caller learns from the
 * result whether the download was wanted and can read the page address from URL_Outlook_Download.
 */
using System.Windows.Forms;

namespace BrivoRia
{
    /// <summary>Tells that the add-in and the server versions differ, and offers the add-in's download page.</summary>
    public class OutlookVersionDownloadDlg : Form
    {
        /// <summary>Where the matching add-in can be downloaded.</summary>
        public string URL_Outlook_Download;

        public OutlookVersionDownloadDlg(string message, string serverUrl)
        {
            // Trimming the trailing slash keeps a single slash: a base of "srv/" or "srv" both
            // give "srv/Downloads/Outlook".
            URL_Outlook_Download = serverUrl.TrimEnd('/') + "/Downloads/Outlook";
            Text = UtilitiesResString.ResString("VALRARIA");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            FlowLayoutPanel panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Padding = new Padding(10) };
            // A maximum width of 400 with height 0 makes a long message wrap at 400 pixels while
            // the label grows downward.
            panel.Controls.Add(new Label { Text = message, AutoSize = true, MaximumSize = new System.Drawing.Size(400, 0) });
            LinkLabel link = new LinkLabel { Text = URL_Outlook_Download, AutoSize = true };
            link.LinkClicked += delegate { DialogResult = DialogResult.OK; };
            panel.Controls.Add(link);
            Button close = new Button { Text = UtilitiesResString.ResString("GEN_BUTTON_CLOSE"), DialogResult = DialogResult.Cancel };
            panel.Controls.Add(close);
            // CancelButton makes Escape act like the Close button, so the result is Cancel.
            CancelButton = close;
            Controls.Add(panel);
        }
    }
}
