using System;
using System.Linq;

namespace RenvaZa.Controls
{
    /// <summary>
    /// Checkbox with a separate label whose view mode and enabled state are kept as bit flags in
    /// view state.
    /// </summary>
    public class CheckBoxEx : System.Web.UI.UserControl
    {
        /// <summary>
        /// Status packs both flags into one integer: value 3 means enabled and in view mode, 2
        /// enabled and editable.
        /// </summary>
        const int ViewModeMask = 1;// the most right bit
        const int EnabledMask = 2; //the second bit from the right

        protected System.Web.UI.WebControls.CheckBox checkbox;
        protected System.Web.UI.HtmlControls.HtmlGenericControl label;

        /// <summary>
        /// Handles the CheckedChanged event
        /// </summary>
        public event EventHandler CheckedChanged;

        /// <summary>
        /// The status of this control, including the following properties
        /// </summary>
        int Status
        {
            get
            {
                // On first read the default (enabled, editable) is written to view state so later
                // bit updates start from it.
                if (ViewState[checkbox.ClientID] == null)
                    ViewState[checkbox.ClientID] = EnabledMask;// Enabled=true,ViewMode=false;

                return Convert.ToInt16(ViewState[checkbox.ClientID]);
            }
            set
            {
                ViewState[checkbox.ClientID] = value;
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            checkbox.Text = "";
            // The label's for attribute lets a click on the text toggle the inner checkbox.
            label.Attributes["for"] = checkbox.ClientID;
        }

        /// <summary>
        /// Initializes the properties of the class
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }


        /// <summary>
        /// Gets or sets the descritpion text
        /// </summary>
        public string Text
        {
            get { return label.InnerText; }
            set { label.InnerText = value; }
        }

        /// <summary>
        /// Gets or sets view mode
        /// </summary>
        public bool ViewMode
        {
            get { return ((Status & ViewModeMask) != 0); }
            set
            {
                if (value)
                    Status |= ViewModeMask;
                else
                    Status &= ~ViewModeMask;
                SetControlStatus();
            }
        }

        /// <summary>
        /// Gets or sets thiscontrol is enable or not
        /// </summary>
        public bool Enabled
        {
            get { return ((Status & EnabledMask) != 0); }
            set
            {
                if (value)
                    Status |= EnabledMask;
                else
                    Status &= ~EnabledMask;
                SetControlStatus();
            }
        }

        /// <summary>
        /// Gets or sets if this control is checked
        /// </summary>
        public bool Checked
        {
            get
            {
                return checkbox.Checked;
            }
            set
            {
                checkbox.Checked = value;
            }
        }

        /// <summary>
        /// Gets or sets AutoPostback feature
        /// </summary>
        public bool AutoPostBack
        {
            get { return checkbox.AutoPostBack; }
            set { checkbox.AutoPostBack = value; }
        }

        /// <summary>
        /// Decides the look and feel of this control base on its status
        /// </summary>
        private void SetControlStatus()
        {
            // Unlike the enabled flag, view mode greys out only the checkbox, not the label style.
            checkbox.Enabled = Enabled && (ViewMode == false);
            label.Attributes["class"] = Enabled ? "label_enabled" : "label_disabled";
        }

        /// <summary>
        /// Handles the event if checkbox value is changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void checkbox_CheckedChanged(object sender, EventArgs e)
        {
            if (CheckedChanged != null)
                CheckedChanged(this, e);
        }
    }
}
