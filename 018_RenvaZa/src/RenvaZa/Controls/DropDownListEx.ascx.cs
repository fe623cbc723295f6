using System;
using System.Web.UI.WebControls;

namespace RenvaZa.Controls
{
    /// <summary>
    /// Drop-down with a label twin: in view mode the label shows the selected text instead of the
    /// list.
    /// </summary>
    public class DropDownListEx : System.Web.UI.UserControl
    {
        protected System.Web.UI.WebControls.DropDownList ddlMe;
        protected System.Web.UI.WebControls.Label lblMe;

        #region Relay Events

        /// <summary>
        /// Fires when item of the dropdown list is changed
        /// </summary>
        public event System.EventHandler SelectedIndexChanged;
        #endregion

        #region Private methods

        /// <summary>
        /// Synchronizes the value between the ddl and textbox
        /// </summary>
        private void SyncValue()
        {
            // With no items SelectedIndex is -1 and SelectedItem would be null, so the label is
            // cleared.
            if (ddlMe.SelectedIndex == -1)
            {
                lblMe.Text = "";
                return;
            }

            lblMe.Text = ddlMe.SelectedItem.Text;
        }
        #endregion

        #region event handler

        /// <summary>
        /// Runs on every load so the label matches the list even after postback or data binding.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // always sync the value with the ddlMe, the most common case
            SyncValue();
        }
        #endregion

        #region Relay properties

        /// <summary>
        /// Gets or sets AutoPostBacl feature
        /// </summary>
        public bool AutoPostBack
        {
            get { return ddlMe.AutoPostBack; }
            set { ddlMe.AutoPostBack = value; }
        }
        /// <summary>
        /// Gets or sets the selected index of the dropdown list
        /// </summary>
        public int SelectedIndex
        {
            get { return ddlMe.SelectedIndex; }
            set
            {
                ddlMe.SelectedIndex = value;
                // Setting the index in code raises this control's SelectedIndexChanged too, which
                // the plain list would not.
                ddlMe_SelectedIndexChanged(this, System.EventArgs.Empty);
            }
        }
        /// <summary>
        /// Represents all the items in the dropdown list
        /// </summary>
        public ListItemCollection Items
        {
            get { return ddlMe.Items; }
        }
        /// <summary>
        /// Gets the selected item in the dropdown list
        /// </summary>
        public ListItem SelectedItem
        {
            get { return ddlMe.SelectedItem; }
        }
        /// <summary>
        /// Gets or sets the selected value of the dropdown list
        /// </summary>
        public string SelectedValue
        {
            get { return ddlMe.SelectedValue; }
            set
            {
                ddlMe.SelectedValue = value;
                ddlMe_SelectedIndexChanged(this, System.EventArgs.Empty);
            }
        }
        /// <summary>
        /// Gets or sets the text of the dropdown list
        /// </summary>
        public string Text
        {
            get { return ddlMe.Text; }
            set
            {
                ddlMe.Text = value;
                // Unlike SelectedValue, setting Text only refreshes the label and raises no event.
                SyncValue();
            }
        }
        /// <summary>
        /// Gets or sets the datasource of the dropdown list
        /// </summary>
        public object DataSource
        {
            get { return ddlMe.DataSource; }
            set { ddlMe.DataSource = value; }
        }
        /// <summary>
        /// Gets or sets the datatextfield of the dropdown list
        /// </summary>
        public string DataTextField
        {
            get { return ddlMe.DataTextField; }
            set { ddlMe.DataTextField = value; }
        }
        /// <summary>
        /// Gets or sets the datavaluefield of the dropdownlist
        /// </summary>
        public string DataValueField
        {
            get { return ddlMe.DataValueField; }
            set { ddlMe.DataValueField = value; }
        }

        #endregion
        #region local handlers
        protected void ddlMe_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (ddlMe.SelectedIndex == -1)
                lblMe.Text = "";
            else
                lblMe.Text = ddlMe.SelectedItem.Text;

            if (SelectedIndexChanged != null)
                SelectedIndexChanged(this, e);
        }

        #endregion

        #region Relay properties

        /// <summary>
        /// Gets or sets boolean value of the control applied or not
        /// </summary>
        public bool Enabled
        {
            get { return ddlMe.Enabled; }
            set { ddlMe.Enabled = value; }
        }
        /// <summary>
        /// Gets or sets boolean value of ViewMode is applied or not
        /// </summary>
        public bool ViewMode
        {
            // View mode is read back from list visibility, so hiding the list elsewhere also reads
            // as view mode.
            get { return ddlMe.Visible == false; }
            set
            {
                ddlMe.Visible = (value == false);
                lblMe.Visible = value;
            }
        }
        /// <summary>
        /// Gets or sets the width of the dropdown list
        /// </summary>
        public Unit Width
        {
            get
            {
                return ddlMe.Width;
            }
            set
            {
                ddlMe.Width = value;
                lblMe.Width = value;
            }
        }

        /// <summary>
        /// Gets or sets the css of the dropdown list
        /// </summary>
        public string CssClass
        {
            get
            {
                return ddlMe.CssClass;
            }
            set
            {
                ddlMe.CssClass = value;
                lblMe.CssClass = value;
            }
        }
        #endregion
    }
}
