/*
 * Shows mandatory-field settings as a two-level tree, with one root per owner kind and one child
 * per field, and lets the user switch fields between mandatory and optional. The field list is
 * read once into session state and edited in place there, and ReloadMandatoryFields rebuilds the
 * tree from it. Page mode and the selected node's value path live in view state. Page_Load spots
 * tree clicks by comparing the posted event source with the tree's client id, and in Edit mode it
 * refreshes the button states. OK writes every list entry back, while Cancel drops the session
 * copy and rereads it from storage.
 */
namespace RenvaZa
{
    using System.Collections.Generic;
    using System.Web.UI.WebControls;
    using Valraria.Data;
    using RenvaZa;
    using System;
    using System.Configuration;
    using Valraria.Portal.Shared;

    public partial class Content_Pref_ManFields : MaxAdminContentPage
    {
        /// <summary>
        /// View shows the Modify button only; Edit shows OK and Cancel plus the mandatory and
        /// optional buttons.
        /// </summary>
        private enum PageMode
        {
            View,
            Edit
        };

        private StrResourceMgr m_StrResMgr;
        private MandatoryFieldsAccess m_ManFldsAccess;

        /// <summary>
        /// Loads lazily through m_ManFldsAccess whenever the session slot is null, so Page_Load
        /// must create the accessor before the first read. Setting null forces a fresh read on the
        /// next access. Button clicks change the objects in this list, so edits survive postbacks
        /// until OK saves them or Cancel discards them.
        /// </summary>
        private List<MandatoryFields> MandatoryFieldsList
        {
            get
            {
                if (Session["MandatoryFieldsList"] == null)
                {
                    Session.Add("MandatoryFieldsList", m_ManFldsAccess.ReadList());
                }
                return (List<MandatoryFields>)Session["MandatoryFieldsList"];
            }
            set
            {
                Session["MandatoryFieldsList"] = value;
            }
        }

        /// <summary>
        /// Falls back to View when view state has no entry, as on the first request.
        /// </summary>
        private PageMode Mode
        {
            get
            {
                if (ViewState["PageMode"] == null)
                {
                    return PageMode.View;
                }
                else
                {
                    return (PageMode)ViewState["PageMode"];
                }
            }
            set
            {
                ViewState["PageMode"] = value;
            }
        }

        /// <summary>
        /// Holds a tree ValuePath, the owner enum name then the field index, such as "Company/5".
        /// It is null before any selection and the empty string after a reload.
        /// </summary>
        private string CurrentSelectedNodePath
        {
            get
            {
                if (ViewState["CurrentSelectedNodePath"] == null)
                {
                    return null;
                }
                return ViewState["CurrentSelectedNodePath"].ToString();
            }
            set
            {
                ViewState["CurrentSelectedNodePath"] = value;
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // With the switch off, both containers are hidden and nothing else runs, not even the
            // string lookups.
            if (!SessionVars.ShowPreferences_MandatoryFields(Session))
            {
                // hide the UI if the not we want to show the mandatory fields page.
                uppHead.Visible = false;
                divFormWrapper.Visible = false;
                return;
            }

            // All text lookups below go through this manager, so it must be read before
            // SetInterfaceString runs.
            m_StrResMgr = (RenvaZa.StrResourceMgr)Session["StringResourceManager"];
            m_ManFldsAccess = CreateMandatoryFieldsAccess();

            SetInterfaceString();

            if (!IsPostBack)
            {
                //
                // the 1st time load : set page mode to "View", and load all the mandatory fields definions obtained from the database
                //
                SetPageMode(PageMode.View);
                ReloadMandatoryFields();
            }
            else
            {
                // Subsequent postbacks : read the post event source and argument
                string postEventSourceID1 = Request.Form[postEventSourceID].Replace('$', '_'); // < here ssource contains the id of the control sending the event messagege
                string postEventArg = Request.Form[postEventArgumentID];                       // < here "postEventArg" contains the argument of the event

                // The event argument carries a one-character prefix before the node value path,
                // and Substring(1) strips it.
                if (String.Compare(postEventSourceID1, tvwManFields.ClientID, true) == 0)      // check whether an event from our control has occurred
                {
                    // extract the value path of the picked node
                    string changedNode = postEventArg.Substring(1);

                    // If we are already in the editing mode, calling are code to render the page components accordingly 
                    CurrentSelectedNodePath = changedNode;
                    // The selection is always recorded, but button states are only recomputed in
                    // Edit mode, because the buttons are hidden in View.
                    if (Mode == PageMode.Edit)
                    {
                        tvwManFields_SelectedNodeChangedEx(changedNode);
                    }
                }
            }
        }

        private void SetInterfaceString()
        {
            SectionTitle.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_TITLE");
            SectionSubTitle.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_FOR_MAN_FLD");
            this.lblFormHeader.InnerText = this.m_StrResMgr.GetString(-1, "GEN_SHORTCUT_MANFIELDS");
            ((LeftPanelMenu)Master).SetTitle(this.m_StrResMgr.GetString(-1, "GEN_PREF_MANFIELDS"));

            btnEditOK.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_OK");
            btnEditCancel.Text = this.m_StrResMgr.GetString(-1, "GEN_BTN_CANCEL");
            btnModify.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_BTN_MODIFY_OPS");
            this.btnMandatory.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_BTN_MANDATORY");
            this.btnOptional.Text = this.m_StrResMgr.GetString(-1, "GEN_PREF_BTN_OPTIONAL");
        }

        /// <summary>
        /// Clears the tree and the selection, and nulls the session list so the getter rereads it
        /// from storage. It then adds one root per owner, valued by the owner enum name, with one
        /// child per field, valued by its index.
        /// </summary>
        private void ReloadMandatoryFields()
        {
            this.tvwManFields.Nodes.Clear();

            CurrentSelectedNodePath = string.Empty;

            MandatoryFieldsList = null;

            bool isHostedService = false;
            try
            {
                // If the setting is missing, ToString on the null entry throws; the catch then
                // treats the service as not hosted.
                isHostedService = String.Compare(ConfigurationManager.AppSettings["EnableHostedCloudMode"].ToString(), "true", true) == 0;
                
            }
            catch (Exception)
            {
                isHostedService = false;
            }
            foreach (MandatoryFields mf in MandatoryFieldsList)
            {

                // Owners skipped here stay in the session list, so OK still writes them back.
                if (isHostedService && mf.Owner == MandatoryFieldsOwner.TeamInternalContact)
                {
                    continue;
                }
                if (Valraria.Portal.Shared.Editions.IsTeamEdtion() && ((mf.Owner == MandatoryFieldsOwner.TeamInternalContact) || (mf.Owner == MandatoryFieldsOwner.ActivityWithAccount) || (mf.Owner == MandatoryFieldsOwner.CompanySales)))
                {
                    continue;
                }                

                TreeNode node = new TreeNode(GetMandatoryFieldsOwnerName(mf), mf.Owner.ToString());
                tvwManFields.Nodes.Add(node);

                foreach (MandatoryFieldDef mfd_f in mf.Fields)
                {
                    TreeNode childNode = new TreeNode();

                    // The index is stored as a string and later parsed with Convert.ToInt32 to
                    // index the owner's field collection. The filters below compare this string:
                    // 13 is skipped in team edition, and 35, 41 and 43 are always skipped.
                    childNode.Value = mfd_f.Index.ToString();
                    childNode.Text = String.Format("{0} - {1}", mfd_f.Name, GetMandatoryValueString(mfd_f.Value));
                    // this field is not shown for team edition.
                    if (Valraria.Portal.Shared.Editions.IsTeamEdtion() && childNode.Value == "13")
                    {
                        continue;
                    }
                    // these fields are never shown.
                    if (childNode.Value == "35" || childNode.Value == "43"
                        || childNode.Value == "41")
                    {
                        continue;
                    }
                    node.ChildNodes.Add(childNode);
                }

                // Each owner branch starts collapsed.
                node.Expanded = false;
            }
        }

        /// <summary>
        /// Owner kinds missing from the switch keep the name the data supplies.
        /// </summary>
        private string GetMandatoryFieldsOwnerName(MandatoryFields mf)
        {
            string s = mf.OwnerName;

            switch (mf.Owner)
            {
                case MandatoryFieldsOwner.Company:
                    s = m_StrResMgr.GetString(-1, "GEN_PREF_MANFIELDS_OWNERNAME_CPY");
                    break;
                case MandatoryFieldsOwner.Individual:
                    s = m_StrResMgr.GetString(-1, "GEN_PREF_MANFIELDS_OWNERNAME_IND");
                    break;
                case MandatoryFieldsOwner.Contact:
                    s = m_StrResMgr.GetString(-1, "GEN_PREF_MANFIELDS_OWNERNAME_CNT");
                    break;
                case MandatoryFieldsOwner.Opportunity:
                    s = m_StrResMgr.GetString(-1, "GEN_PREF_MANFIELDS_OWNERNAME_OPP");
                    break;
                case MandatoryFieldsOwner.CompanySales:
                    s = m_StrResMgr.GetString(-1, "GEN_PREF_MANFIELDS_OWNERNAME_CS");
                    break;
                case MandatoryFieldsOwner.TeamInternalContact:
                    s = m_StrResMgr.GetString(-1, "GEN_PREF_MANFIELDS_OWNERNAME_TCA");
                    break;
                case MandatoryFieldsOwner.ActivityWithAccount:
                    s = m_StrResMgr.GetString(-1, "GEN_PREF_MANFIELDS_OWNERNAME_ACA");
                    break;
            }
            return s;
        }

        /// <summary>
        /// Any value outside the three cases yields an empty label.
        /// </summary>
        private string GetMandatoryValueString(MandatoryDefinition value)
        {
            switch (value)
            {
                case MandatoryDefinition.AlwaysMandatory:
                    return m_StrResMgr.GetString(-1, "GEN_PREF_ALW_MANDATORY");
                case MandatoryDefinition.Mandatory:
                    return m_StrResMgr.GetString(-1, "GEN_PREF_BTN_MANDATORY");
                case MandatoryDefinition.Optional:
                    return m_StrResMgr.GetString(-1, "GEN_PREF_BTN_OPTIONAL");
            }
            return "";
        }

        /// <summary>
        /// Entering Edit recomputes the button states for the stored selection so they match the
        /// node that is already picked.
        /// </summary>
        private void SetPageMode(PageMode mode)
        {
            Mode = mode;

            if (mode == PageMode.Edit)
            {
                mtvButtons.SetActiveView(vueBtnEdit);
                btnMandatory.Visible = btnOptional.Visible = true;

                tvwManFields_SelectedNodeChangedEx(CurrentSelectedNodePath);
            }
            else
            {
                mtvButtons.SetActiveView(vueBtnView);
                btnMandatory.Visible = btnOptional.Visible = false;
            }

        }

        protected void btnViewModify_Click(object sender, EventArgs e)
        {
            SetPageMode(PageMode.Edit);
        }

        /// <summary>
        /// The session list is kept afterwards, so the tree text already shows the saved values and
        /// no reload is needed.
        /// </summary>
        protected void btnEditOK_Click(object sender, EventArgs e)
        {
            //
            // Save the modified fields
            //
            foreach (MandatoryFields mf in MandatoryFieldsList)
            {
                m_ManFldsAccess.Update(mf);
            }
            SetPageMode(PageMode.View);
        }

        /// <summary>
        /// The mode goes back to View before the reload, which nulls the session list and so
        /// discards every unsaved change.
        /// </summary>
        protected void btnEditCancel_Click(object sender, EventArgs e)
        {
            SetPageMode(PageMode.View);
            ReloadMandatoryFields();
        }

        /// <summary>
        /// Searches only the roots and their direct children and returns null when nothing matches
        /// the path.
        /// </summary>
        private TreeNode LookupSelectedTreeNode(string selNodePath)
        {
            //
            // Important: we only have 2 levels in the treeview control, which is true right now.
            //
            TreeNode selectedNode = null;

            foreach (TreeNode rootNode in tvwManFields.Nodes)
            {
                if (rootNode.ValuePath == selNodePath)
                {
                    selectedNode = rootNode;
                    break;
                }
                else
                {
                    foreach (TreeNode childNode in rootNode.ChildNodes)
                    {
                        if (childNode.ValuePath == selNodePath)
                        {
                            selectedNode = childNode;
                            break;
                        }
                    }

                    if (selectedNode != null)
                    {
                        break;
                    }
                }
            }
            return selectedNode;
        }

        /// <summary>
        /// Buttons are disabled for an empty path, for a root node and for AlwaysMandatory.
        /// Mandatory enables only Optional, and any other value enables only Mandatory. For
        /// example, "Contact/7" holding Mandatory leaves Optional as the only enabled button. If no
        /// definition is found, both buttons are enabled.
        /// </summary>
        protected void tvwManFields_SelectedNodeChangedEx(string selNodePath)
        {
            if (String.IsNullOrEmpty(selNodePath))
            {
                btnMandatory.Enabled = btnOptional.Enabled = false;
            }
            else
            {
                TreeNode selNode = LookupSelectedTreeNode(selNodePath);

                if (selNode.Parent == null) //< root node
                {
                    btnMandatory.Enabled = btnOptional.Enabled = false;
                }
                else
                {
                    MandatoryFieldDef mfd = null;
                    foreach (MandatoryFields mf in MandatoryFieldsList)
                    {
                        // Finds the owner by matching the parent node's value to the owner name;
                        // if several match, the last one wins.
                        if (mf.Owner.ToString() == selNode.Parent.Value)
                        {
                            mfd = mf[Convert.ToInt32(selNode.Value)];
                        }
                    }

                    if (mfd != null)
                    {
                        if (mfd.Value == MandatoryDefinition.AlwaysMandatory)
                        {
                            this.btnMandatory.Enabled = this.btnOptional.Enabled = false;
                        }
                        else
                        {
                            if (mfd.Value == MandatoryDefinition.Mandatory)
                            {
                                this.btnMandatory.Enabled = false;
                                this.btnOptional.Enabled = true;
                            }
                            else
                            {
                                this.btnMandatory.Enabled = true;
                                this.btnOptional.Enabled = false;
                            }
                        }
                    }
                    else
                    {
                        this.btnMandatory.Enabled = this.btnOptional.Enabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Expands the parent so a selected child stays visible after the postback.
        /// </summary>
        public void tvwManFields_SelectedNodeChanged(object sender, EventArgs e)
        {
            if (tvwManFields.SelectedNode.Parent != null)
            {
                tvwManFields.SelectedNode.Parent.Expand();       // An workaround to make the sub node expanded automatically
            }
        }

        /// <summary>
        /// Sets the selected field to Mandatory in the session list and rewrites its node text in
        /// the same format the reload uses. It then recomputes the buttons, which disables
        /// Mandatory. Nothing is stored until OK.
        /// </summary>
        protected void btnMandatory_Click(object sender, EventArgs e)
        {
            if (CurrentSelectedNodePath != null)
            {
                TreeNode thisNode = LookupSelectedTreeNode(CurrentSelectedNodePath);

                MandatoryFieldDef mfd = null;
                foreach (MandatoryFields mf in MandatoryFieldsList)
                {
                    if (mf.Owner.ToString() == thisNode.Parent.Value)
                    {
                        mfd = mf[Convert.ToInt32(thisNode.Value)];
                    }
                }
                // The enabled states only allow this click for a child node, and thisNode.Parent
                // relies on that.
                mfd.Value = MandatoryDefinition.Mandatory;
                thisNode.Text = String.Format("{0} - {1}", mfd.Name, GetMandatoryValueString(mfd.Value));

                tvwManFields_SelectedNodeChangedEx(CurrentSelectedNodePath);
            }
        }

        /// <summary>
        /// The same steps as btnMandatory_Click, with Optional as the new value, so afterwards only
        /// the Mandatory button stays enabled.
        /// </summary>
        protected void btnOptional_Click(object sender, EventArgs e)
        {
            if (CurrentSelectedNodePath != null)
            {
                TreeNode thisNode = LookupSelectedTreeNode(CurrentSelectedNodePath);

                MandatoryFieldDef mfd = null;
                foreach (MandatoryFields mf in MandatoryFieldsList)
                {
                    if (mf.Owner.ToString() == thisNode.Parent.Value)
                    {
                        mfd = mf[Convert.ToInt32(thisNode.Value)];
                    }
                }
                
                mfd.Value = MandatoryDefinition.Optional;
                thisNode.Text = String.Format("{0} - {1}", mfd.Name, GetMandatoryValueString(mfd.Value));

                tvwManFields_SelectedNodeChangedEx(CurrentSelectedNodePath);
            }
        }
    }
}
