using System.Windows.Forms;

namespace BrivoRia
{
    /// <summary>The end of the add-in's simple dialogs: OK and Cancel below the fields.</summary>
    internal static class DialogButtons
    {
        /// <summary>Adds OK and Cancel to the panel, makes them the form's accept and cancel buttons and puts the panel on the form.</summary>
        internal static void AddOkCancel(Form form, FlowLayoutPanel panel)
        {
            Button ok = new Button { Text = UtilitiesResString.ResString("GEN_BUTTON_OK"), DialogResult = DialogResult.OK };
            Button cancel = new Button { Text = UtilitiesResString.ResString("AB_DLG_BUTTON_CANCEL"), DialogResult = DialogResult.Cancel };
            panel.Controls.Add(ok);
            panel.Controls.Add(cancel);
            form.AcceptButton = ok;
            form.CancelButton = cancel;
            form.Controls.Add(panel);
        }
    }
}
