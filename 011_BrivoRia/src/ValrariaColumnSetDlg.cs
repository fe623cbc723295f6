/*
 * Lists the column setups the server returns for one entity type and lets the user pick one. The
 * constructor fetches the list at once through TalkToServer.GetColumnSetupList, adds each setup as
 * a ComboItem and preselects the one whose key matches the id passed in. Only closing with OK
 * while an item is selected replaces ColumnSetupId; otherwise it keeps the id passed in.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace BrivoRia
{
    /// <summary>Picks the column setup (the columns of a search result list) from the setups the server offers.</summary>
    public class ValrariaColumnSetDlg : Form
    {
        /// <summary>
        /// The member names are sent to the server as text through ToString, so renaming a member
        /// changes the request.
        /// </summary>
        public enum SearchEntityType
        {
            eABEntry = 0,
            eOpportunity = 1,
            eCSCase = 2
        }

        /// <summary>The setup chosen (the one given when nothing else was chosen).</summary>
        public string ColumnSetupId;

        private readonly ListBox listBoxSetups = new ListBox { Width = 300, Height = 200 };

        public ValrariaColumnSetDlg(SearchEntityType entityType, string columnSetupId)
        {
            ColumnSetupId = columnSetupId;
            Text = UtilitiesResString.ResString("VALRARIA");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            FlowLayoutPanel panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Padding = new Padding(10) };
            panel.Controls.Add(listBoxSetups);
            DialogButtons.AddOkCancel(this, panel);

            Dictionary<string, string> setups = new Dictionary<string, string>();
            // The list is read when the dialog is created, before it is shown; the dictionary keys
            // are setup ids, as the comparison with columnSetupId shows, and the values are the
            // texts listed.
            new TalkToServer().GetColumnSetupList("SetupList", entityType.ToString(), ref setups, columnSetupId);
            foreach (KeyValuePair<string, string> setup in setups)
            {
                int index = listBoxSetups.Items.Add(new ComboItem(setup.Value, setup.Key));
                if (setup.Key == columnSetupId)
                    listBoxSetups.SelectedIndex = index;
            }
            FormClosing += delegate
            {
                if (DialogResult == DialogResult.OK && listBoxSetups.SelectedItem != null)
                    ColumnSetupId = ((ComboItem)listBoxSetups.SelectedItem).Value;
            };
        }
    }
}
