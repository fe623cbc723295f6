/*
 * Builds a column of buttons made by Choice. Each button sets one of the save flags or
 * m_DefaultSend, then sets m_Closing and closes the dialog with OK. So a button close leaves
 * exactly one choice flag true with m_Closing set, while closing the window leaves every flag
 * false.
 */
using System;
using System.Windows.Forms;

namespace BrivoRia
{
    /// <summary>
    /// Asked when an e-mail is sent (Options.m_bConfirmSending): send and save it to a contact, an opportunity,
    /// a case or a lead, or just send it. Closing the window without a choice cancels the sending.
    /// </summary>
    public class ValrariaSendingEmailDlg : Form
    {
        public bool m_Closing;
        public bool m_DefaultSend;
        public bool m_SendSaveToContact;
        public bool m_SendSaveToOpp;
        public bool m_SendSaveToCS;
        public bool m_SendSaveToLead;

        public ValrariaSendingEmailDlg()
        {
            Text = UtilitiesResString.ResString("VALRARIA_CRM");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            // Without maximize and minimize boxes, the only ways out are a choice button or the
            // window's close box.
            MaximizeBox = MinimizeBox = false;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            FlowLayoutPanel panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Padding = new Padding(10) };
            panel.Controls.Add(new Label { Text = UtilitiesResString.ResString("TOOLBAR_BUTTON_SEND_AND_SAVE_TO_VALRARIA"), AutoSize = true });
            panel.Controls.Add(Choice("TOOLBAR_BUTTON_SAVE_TO_AB", () => m_SendSaveToContact = true));
            panel.Controls.Add(Choice("TOOLBAR_BUTTON_SAVE_TO_OPP", () => m_SendSaveToOpp = true));
            panel.Controls.Add(Choice("TOOLBAR_BUTTON_SAVE_TO_CASE", () => m_SendSaveToCS = true));
            panel.Controls.Add(Choice("TOOLBAR_BUTTON_SAVE_TO_LEAD", () => m_SendSaveToLead = true));
            panel.Controls.Add(Choice("GEN_BUTTON_SEND", () => m_DefaultSend = true));
            Controls.Add(panel);
        }

        /// <summary>
        /// With AutoSize, a button grows from its width of 240 but does not shrink below it, so
        /// buttons with short texts still line up.
        /// </summary>
        private Button Choice(string textKey, Action choose)
        {
            Button b = new Button { Text = UtilitiesResString.ResString(textKey), AutoSize = true, Width = 240 };
            // The flag and m_Closing are set before DialogResult, so both are already in place
            // when setting DialogResult closes the form.
            b.Click += delegate
            {
                choose();
                m_Closing = true;
                DialogResult = DialogResult.OK;
            };
            return b;
        }
    }
}
