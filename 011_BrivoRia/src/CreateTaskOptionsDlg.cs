/*
 * Lets the user pick one of three ways to create a task, with "related" checked at the start. The
 * three radio buttons share one panel, so checking one unchecks the others. The form closes with
 * OK only from the OK button's Click handler. For the personal option, that handler first opens an
 * address book search and stores the first entry picked in SelectedABEntry. The caller then reads
 * the radio buttons and that field.
 */
using System.Windows.Forms;

namespace BrivoRia
{
    /// <summary>
    /// How a task is created from an e-mail: with a new contact, for the related address book entries, or as a
    /// personal task for an entry the user picks.
    /// </summary>
    public class CreateTaskOptionsDlg : Form
    {
        public RadioButton radioButtonNewCandC = new RadioButton { AutoSize = true };
        public RadioButton radioButtonRelated = new RadioButton { AutoSize = true, Checked = true };
        public RadioButton radioButtonCreatePersonalTask = new RadioButton { AutoSize = true };
        /// <summary>The entry picked for a personal task, or null.</summary>
        public ValrariaContact SelectedABEntry;

        public CreateTaskOptionsDlg()
        {
            Text = UtilitiesResString.ResString("TOOLBAR_BUTTON_CREATE_TASK");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            radioButtonNewCandC.Text = UtilitiesResString.ResString("CREATE_TASK_OPTION_NEW_CONTACT");
            radioButtonRelated.Text = UtilitiesResString.ResString("CREATE_TASK_OPTION_RELATED");
            radioButtonCreatePersonalTask.Text = UtilitiesResString.ResString("CREATE_TASK_OPTION_PERSONAL");
            FlowLayoutPanel panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Padding = new Padding(10) };
            panel.Controls.Add(radioButtonNewCandC);
            panel.Controls.Add(radioButtonRelated);
            panel.Controls.Add(radioButtonCreatePersonalTask);
            // OK has no DialogResult of its own and is not made the AcceptButton. Closing with OK
            // depends entirely on the handler below.
            Button ok = new Button { Text = UtilitiesResString.ResString("GEN_BUTTON_OK") };
            Button cancel = new Button { Text = UtilitiesResString.ResString("AB_DLG_BUTTON_CANCEL"), DialogResult = DialogResult.Cancel };
            ok.Click += delegate
            {
                if (radioButtonCreatePersonalTask.Checked)
                {
                    GetValrariaABEntryDlg dlg = new GetValrariaABEntryDlg(GetValrariaABEntryDlg.SearchEntityType.eABEntry);
                    // If the search is cancelled or returns no entry, the handler returns early.
                    // The options dialog stays open and SelectedABEntry keeps its previous value.
                    if (dlg.ShowDialog() != DialogResult.OK || dlg.SelectedContact == null || dlg.SelectedContact.Count == 0)
                        return;
                    // When several entries come back, only the first is kept.
                    SelectedABEntry = dlg.SelectedContact[0];
                }
                // Setting DialogResult on a form shown modally closes it with that result.
                DialogResult = DialogResult.OK;
            };
            panel.Controls.Add(ok);
            panel.Controls.Add(cancel);
            // Escape, like the Cancel button, closes the dialog with DialogResult.Cancel.
            CancelButton = cancel;
            Controls.Add(panel);
        }
    }
}
