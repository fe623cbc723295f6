/*
 * Runs a modal dialog that searches Valraria for address book entries, opportunities or CSCase
 * records and returns the ones the user checks. The constructor fixes the entity type and looks up
 * a stored column setup ID. That ID decides whether the list gets fixed columns
 * (LoadlvSearchResults) or columns from the server (LoadlvSearchResultsByColumnSetUp, then
 * ReloadNewColumnSetup). btnSearch_Click turns the search controls into a SearchClientsHow mode
 * and a text, calls the matching TalkToServer search, and fills an owner-drawn checkbox list,
 * keeping each result object in its item's Tag. Checking items enables OK, and OK copies the
 * checked Tags into the public list for the current type.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Security;
using VisualStyles = System.Windows.Forms.VisualStyles;
namespace BrivoRia
{
	/// <summary>
	///    Search address book entries, opportunities or cases and let the user select entries from the results.
	/// </summary>
	public class GetValrariaABEntryDlg : Form
	{
        /// <summary>
        /// Check box state painted in the header of column 0; lvSearchResults_ColumnClick sets it
        /// and lvSearchResults_DrawColumnHeader reads it.
        /// </summary>
        VisualStyles.CheckBoxState state;
        /// <summary>
        /// Whether the header check box is currently on; each click on column 0 flips it and checks
        /// or unchecks every item to match.
        /// </summary>
        bool clicked;

        /// <summary>
        /// Header that currently carries the sort prefix; it stays null until the first click on a
        /// column other than 0.
        /// </summary>
        ColumnHeader SortingColumn;
        /// <summary>
        /// Two-character prefix shown on the sorted header, "&gt; " for ascending and "&lt; " for
        /// descending; removing the old prefix with Substring(2) depends on it being exactly two
        /// characters.
        /// </summary>
        string s_sortOrder;

        /// <summary>
        /// Filled by GetColumnetUpId from the server and replaced by
        /// ChangeColumnViewBtn_LinkClicked; when null or empty the dialog uses the fixed column
        /// layouts, otherwise every search goes through the column-setup overloads.
        /// </summary>
        string ColumnSetupID;
        /// <summary>
        /// Header names of the current column setup in display order, rebuilt by
        /// ReloadNewColumnSetup and passed with ColumnSetupID to the column-setup search calls.
        /// </summary>
        List<string> ColumnList = new List<string>();

        /// <summary>
        /// Only btnOk_Click assigns these, and only the one that matches SearchFor, so after
        /// DialogResult.OK a caller should read that one; the other two stay null.
        /// </summary>
        public List<ValrariaContact> SelectedContact;
        public List<ValrariaOpportunity> SelectedOpportunity;
        public List<ValrariaCSCase> SelectedCase;

        private Button btnOk;
        private TextBox editLastName;
        private RadioButton rbLastName;
        private RadioButton rbCompany;
        private TextBox editCompany;
        private CheckBox chkIgnoreLeads;
        private Button btnSearch;
        private GroupBox groupBox1;
        private Button btnCancel;
        private ListView lvSearchResults;
        private GroupBox groupBox2;
        private LinkLabel ViewSelectedEntryBtn;
        private System.ComponentModel.Container components = null;
        private LinkLabel ChangeColumnViewBtn;
        private ComboBox comboStatus;
        private ComboBox comboSearchby;
        private Label statusLb;
        private Label searchForlb;
        private Label searchByLb;

        /// <summary>
        /// Set once in the constructor; it chooses the columns, titles, search call, result type
        /// and column-setup list type everywhere in the dialog.
        /// </summary>
        private SearchEntityType SearchFor;

        /// <summary>
        /// Passed unchanged to every search call; the constructor sets it to true, so a caller that
        /// wants a different value must set it after construction and before the user searches.
        /// </summary>
        public bool IgnoreContacts { get; set; }

        /// <summary>
        /// Starting sorter for the list (column 1, ascending); the first click on a data column
        /// replaces it with a ListViewComparer.
        /// </summary>
        private ColumnSorter m_lstColumnSorter = new ColumnSorter();


        /// <summary>
        ///    Describes the entity types that can be searched for
        /// </summary>
        public enum SearchEntityType
        {
            /// <summary>
            /// Each value maps one-to-one onto ValrariaColumnSetDlg.SearchEntityType and onto the
            /// list types AbColumnSetup, OppColumnSetup and CSCaseColumnSetup used when column
            /// setups are fetched.
            /// </summary>
            eABEntry = 0,
            eOpportunity = 1,
            eCSCase = 2
        }
        
		
		
		
		
		/// <summary>
		/// The order matters here: controls must exist before custermizeStrings sets their texts,
		/// SearchFor must be set before GetColumnetUpId because it picks the list type, and the ID
		/// must be known before choosing which column loader runs; the loaders run after
		/// custermizeStrings so their entity titles replace its generic one.
		/// </summary>
		public GetValrariaABEntryDlg(SearchEntityType aSearchFor = SearchEntityType.eABEntry)
		{
            IgnoreContacts = true;
			InitializeComponent();
            custermizeStrings();
			// Enter starts a search rather than confirming the dialog.
			AcceptButton = btnSearch;
            SearchFor = aSearchFor;
            GetColumnetUpId();

            lvSearchResults.View = System.Windows.Forms.View.Details;
            lvSearchResults.GridLines = false;

            // Column 1 is the first data column, because column 0 only holds the check box.
            m_lstColumnSorter.SortColumn = 1;
            m_lstColumnSorter.Order = System.Windows.Forms.SortOrder.Ascending;
            lvSearchResults.ListViewItemSorter = m_lstColumnSorter;
            
            // An empty ID means no stored column setup, so the fixed columns for the entity type
            // are used.
            if (string.IsNullOrEmpty(ColumnSetupID))
            {
                LoadlvSearchResults();
            }
            else
            {
                LoadlvSearchResultsByColumnSetUp();
            }
            

			CancelButton = btnCancel;
            // Clicking a text box selects its radio button, so the search mode follows the field
            // the user is typing in.
            editLastName.Click += new EventHandler(editLastName_Click);
            editCompany.Click += new EventHandler(editCompany_Click);

            Activated += new System.EventHandler(GetValrariaCompanyDlg_Activated);
            // OK and the view link start disabled and are enabled only once an item is checked.
            DoEnableDisable(false);
		}

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout; OwnerDraw on the list lets the header draw a check box, and the Search
        /// By, Search For and Status labels and both combo boxes start hidden until HideControls
        /// shows them for case searches. custermizeStrings later replaces most texts set here.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GetValrariaABEntryDlg));
            this.editLastName = new System.Windows.Forms.TextBox();
            this.btnOk = new System.Windows.Forms.Button();
            this.lvSearchResults = new System.Windows.Forms.ListView();
            this.rbLastName = new System.Windows.Forms.RadioButton();
            this.rbCompany = new System.Windows.Forms.RadioButton();
            this.editCompany = new System.Windows.Forms.TextBox();
            this.chkIgnoreLeads = new System.Windows.Forms.CheckBox();
            this.btnSearch = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.comboSearchby = new System.Windows.Forms.ComboBox();
            this.statusLb = new System.Windows.Forms.Label();
            this.searchForlb = new System.Windows.Forms.Label();
            this.searchByLb = new System.Windows.Forms.Label();
            this.comboStatus = new System.Windows.Forms.ComboBox();
            this.btnCancel = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.ViewSelectedEntryBtn = new System.Windows.Forms.LinkLabel();
            this.ChangeColumnViewBtn = new System.Windows.Forms.LinkLabel();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // editLastName
            // 
            this.editLastName.Location = new System.Drawing.Point(110, 27);
            this.editLastName.Name = "editLastName";
            this.editLastName.Size = new System.Drawing.Size(427, 20);
            this.editLastName.TabIndex = 1;
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.Location = new System.Drawing.Point(484, 351);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 24);
            this.btnOk.TabIndex = 2;
            this.btnOk.Text = "&OK";
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // lvSearchResults
            // 
            this.lvSearchResults.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lvSearchResults.CheckBoxes = true;
            this.lvSearchResults.GridLines = true;
            this.lvSearchResults.Location = new System.Drawing.Point(16, 19);
            this.lvSearchResults.Name = "lvSearchResults";
            this.lvSearchResults.OwnerDraw = true;
            this.lvSearchResults.Size = new System.Drawing.Size(602, 158);
            this.lvSearchResults.TabIndex = 0;
            this.lvSearchResults.UseCompatibleStateImageBehavior = false;
            this.lvSearchResults.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lvSearchResults_ColumnClick);
            this.lvSearchResults.DrawColumnHeader += new System.Windows.Forms.DrawListViewColumnHeaderEventHandler(this.lvSearchResults_DrawColumnHeader);
            this.lvSearchResults.DrawItem += new System.Windows.Forms.DrawListViewItemEventHandler(this.lvSearchResults_DrawItem);
            this.lvSearchResults.DrawSubItem += new System.Windows.Forms.DrawListViewSubItemEventHandler(this.lvSearchResults_DrawSubItem);
            this.lvSearchResults.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.lvSearchResults_ItemCheck1);
            // 
            // rbLastName
            // 
            this.rbLastName.Checked = true;
            this.rbLastName.Location = new System.Drawing.Point(16, 24);
            this.rbLastName.Name = "rbLastName";
            this.rbLastName.Size = new System.Drawing.Size(88, 24);
            this.rbLastName.TabIndex = 0;
            this.rbLastName.TabStop = true;
            this.rbLastName.Text = "&Last Name:";
            // 
            // rbCompany
            // 
            this.rbCompany.Location = new System.Drawing.Point(16, 56);
            this.rbCompany.Name = "rbCompany";
            this.rbCompany.Size = new System.Drawing.Size(88, 24);
            this.rbCompany.TabIndex = 2;
            this.rbCompany.TabStop = true;
            this.rbCompany.Text = "Compan&y:";
            // 
            // editCompany
            // 
            this.editCompany.Location = new System.Drawing.Point(110, 59);
            this.editCompany.Name = "editCompany";
            this.editCompany.Size = new System.Drawing.Size(427, 20);
            this.editCompany.TabIndex = 3;
            // 
            // chkIgnoreLeads
            // 
            this.chkIgnoreLeads.Location = new System.Drawing.Point(16, 85);
            this.chkIgnoreLeads.Name = "chkIgnoreLeads";
            this.chkIgnoreLeads.Size = new System.Drawing.Size(104, 24);
            this.chkIgnoreLeads.TabIndex = 4;
            this.chkIgnoreLeads.Text = "&Ignore leads";
            // 
            // btnSearch
            // 
            this.btnSearch.Location = new System.Drawing.Point(543, 25);
            this.btnSearch.Name = "btnSearch";
            this.btnSearch.Size = new System.Drawing.Size(75, 23);
            this.btnSearch.TabIndex = 5;
            this.btnSearch.Text = "&Search";
            this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.comboSearchby);
            this.groupBox1.Controls.Add(this.statusLb);
            this.groupBox1.Controls.Add(this.searchForlb);
            this.groupBox1.Controls.Add(this.searchByLb);
            this.groupBox1.Controls.Add(this.rbCompany);
            this.groupBox1.Controls.Add(this.editLastName);
            this.groupBox1.Controls.Add(this.btnSearch);
            this.groupBox1.Controls.Add(this.chkIgnoreLeads);
            this.groupBox1.Controls.Add(this.editCompany);
            this.groupBox1.Controls.Add(this.comboStatus);
            this.groupBox1.Controls.Add(this.rbLastName);
            this.groupBox1.Location = new System.Drawing.Point(16, 8);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(624, 122);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Search for Entry";
            // 
            // comboSearchby
            // 
            this.comboSearchby.Cursor = System.Windows.Forms.Cursors.Default;
            this.comboSearchby.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboSearchby.FormattingEnabled = true;
            this.comboSearchby.Location = new System.Drawing.Point(110, 25);
            this.comboSearchby.Name = "comboSearchby";
            this.comboSearchby.Size = new System.Drawing.Size(190, 21);
            this.comboSearchby.TabIndex = 2;
            this.comboSearchby.Visible = false;
            this.comboSearchby.SelectedIndexChanged += new System.EventHandler(this.comboSearchby_SelectedIndexChanged);
            // 
            // statusLb
            // 
            this.statusLb.AutoSize = true;
            this.statusLb.Location = new System.Drawing.Point(16, 93);
            this.statusLb.Name = "statusLb";
            this.statusLb.Size = new System.Drawing.Size(40, 13);
            this.statusLb.TabIndex = 8;
            this.statusLb.Text = "Sta&tus:";
            this.statusLb.Visible = false;
            // 
            // searchForlb
            // 
            this.searchForlb.AutoSize = true;
            this.searchForlb.Location = new System.Drawing.Point(16, 62);
            this.searchForlb.Name = "searchForlb";
            this.searchForlb.Size = new System.Drawing.Size(62, 13);
            this.searchForlb.TabIndex = 7;
            this.searchForlb.Text = "Search &For:";
            this.searchForlb.Visible = false;
            // 
            // searchByLb
            // 
            this.searchByLb.AutoSize = true;
            this.searchByLb.Location = new System.Drawing.Point(16, 30);
            this.searchByLb.Name = "searchByLb";
            this.searchByLb.Size = new System.Drawing.Size(59, 13);
            this.searchByLb.TabIndex = 6;
            this.searchByLb.Text = "Search &By:";
            this.searchByLb.Visible = false;
            // 
            // comboStatus
            // 
            this.comboStatus.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboStatus.FormattingEnabled = true;
            this.comboStatus.Location = new System.Drawing.Point(110, 90);
            this.comboStatus.Name = "comboStatus";
            this.comboStatus.Size = new System.Drawing.Size(190, 21);
            this.comboStatus.TabIndex = 4;
            this.comboStatus.Visible = false;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.Location = new System.Drawing.Point(565, 351);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 24);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "&Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox2.Controls.Add(this.ViewSelectedEntryBtn);
            this.groupBox2.Controls.Add(this.ChangeColumnViewBtn);
            this.groupBox2.Controls.Add(this.lvSearchResults);
            this.groupBox2.Location = new System.Drawing.Point(16, 136);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(624, 210);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "E&ntries available for assignment from search results";
            // 
            // ViewSelectedEntryBtn
            // 
            this.ViewSelectedEntryBtn.AutoSize = true;
            this.ViewSelectedEntryBtn.Location = new System.Drawing.Point(16, 184);
            this.ViewSelectedEntryBtn.Name = "ViewSelectedEntryBtn";
            this.ViewSelectedEntryBtn.Size = new System.Drawing.Size(159, 13);
            this.ViewSelectedEntryBtn.TabIndex = 1;
            this.ViewSelectedEntryBtn.TabStop = true;
            this.ViewSelectedEntryBtn.Text = "View selected entry in Valraria";
            this.ViewSelectedEntryBtn.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.ViewSelectedEntryBtn_LinkClicked);
            // 
            // ChangeColumnViewBtn
            // 
            this.ChangeColumnViewBtn.AutoSize = true;
            this.ChangeColumnViewBtn.Location = new System.Drawing.Point(465, 184);
            this.ChangeColumnViewBtn.Name = "ChangeColumnViewBtn";
            this.ChangeColumnViewBtn.Size = new System.Drawing.Size(106, 13);
            this.ChangeColumnViewBtn.TabIndex = 2;
            this.ChangeColumnViewBtn.TabStop = true;
            this.ChangeColumnViewBtn.Text = "Change column view";
            this.ChangeColumnViewBtn.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.ChangeColumnViewBtn_LinkClicked);
            // 
            // GetValrariaABEntryDlg
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(653, 387);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btnOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "GetValrariaABEntryDlg";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Valraria Web Access Address Book Entries";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
        }
        

        /// <summary>
        ///  initialize datasource for lvSearchResults
        /// </summary>
        private void LoadlvSearchResults()
        {
            // Every layout starts with an empty 20-pixel column 0 for the check box;
            // btnSearch_Click must add subitems in the same count and order as the columns added
            // here, for example name, company and email after the check box column for address
            // book entries.
            if (SearchFor == SearchEntityType.eABEntry)
            {
                lvSearchResults.Columns.Add("", 20, HorizontalAlignment.Center);
                lvSearchResults.Columns.Add(UtilitiesResString.ResString("GEN_TEXT_NAME"), 210, HorizontalAlignment.Left);
                lvSearchResults.Columns.Add(UtilitiesResString.ResString("GEN_TEXT_COMPANY"), 210, HorizontalAlignment.Left);
                lvSearchResults.Columns.Add(UtilitiesResString.ResString("GEN_TEXT_EMAIL"), 160, HorizontalAlignment.Left);
            }
            else if (SearchFor == SearchEntityType.eOpportunity)
            {
                lvSearchResults.Columns.Add("", 20, HorizontalAlignment.Center);
                lvSearchResults.Columns.Add(UtilitiesResString.ResString("GEN_TEXT_CONTACT"), 150, HorizontalAlignment.Left);
                lvSearchResults.Columns.Add(UtilitiesResString.ResString("GEN_TEXT_COMP_INDIV"), 150, HorizontalAlignment.Left);
                lvSearchResults.Columns.Add(UtilitiesResString.ResString("GEN_TEXT_STATUS"), 80, HorizontalAlignment.Left);
                lvSearchResults.Columns.Add(UtilitiesResString.ResString("GEN_TEXT_STAGE"), 80, HorizontalAlignment.Left);
                lvSearchResults.Columns.Add(UtilitiesResString.ResString("GEN_TEXT_CLOSEDATE"), 120, HorizontalAlignment.Left);
                // Viewing in Valraria is offered only for address book entries.
                ViewSelectedEntryBtn.Hide();

                // Replaces the generic title from custermizeStrings with the opportunity one.
                this.Text = UtilitiesResString.ResString("SEARCH_MAX_OPP");
                groupBox1.Text = UtilitiesResString.ResString("SEARCH_MAX_OPP_LABEL");
                groupBox2.Text = UtilitiesResString.ResString("SEARCH_MAX_OPP_FOUND_LABEL");
            }
            else if (SearchFor == SearchEntityType.eCSCase)
            {
                // The drop-downs are filled before HideControls shows them and before the first
                // search reads their SelectedValue.
                PopulateDropDown();
                lvSearchResults.Columns.Add("", 20, HorizontalAlignment.Center);
                lvSearchResults.Columns.Add(UtilitiesResString.ResString("GEN_TEXT_CONTACT"), 150, HorizontalAlignment.Left);
                lvSearchResults.Columns.Add(UtilitiesResString.ResString("GEN_TEXT_COMP_INDIV"), 150, HorizontalAlignment.Left);
                lvSearchResults.Columns.Add(UtilitiesResString.ResString("GEN_TEXT_SUBJECT"), 120, HorizontalAlignment.Left);
                lvSearchResults.Columns.Add(UtilitiesResString.ResString("GEN_TEXT_STATUS"), 80, HorizontalAlignment.Left);
                lvSearchResults.Columns.Add(UtilitiesResString.ResString("GEN_TEXT_FOLLOW_UP"), 80, HorizontalAlignment.Left);
                HideControls();
                this.Text = UtilitiesResString.ResString("SEARCH_MAX_CASE");
                groupBox1.Text = UtilitiesResString.ResString("SEARCH_MAX_CASE_LABEL");
                groupBox2.Text = UtilitiesResString.ResString("SEARCH_MAX_CASE_FOUND_LABEL");
            }
            
        }

        /// <summary>
        ///  If the GetValrariaABEntryDlg is invoked by CSCase search than we don't
        ///need the default setting hence we hide all controls and replace their text with relevent text
        /// </summary>
        private void HideControls()
        {
            // The radio buttons are disabled as well as hidden because btnSearch_Click and
            // ReloadNewResultFitByColumn test rbLastName.Enabled && rbCompany.Enabled to choose
            // between radio mode and combo mode; editCompany stays visible and becomes the only
            // search text box for cases.
            if (SearchFor == SearchEntityType.eCSCase)
            { 
            ViewSelectedEntryBtn.Hide();
            rbCompany.Hide();
            rbCompany.Enabled = false;
            rbLastName.Hide();
            rbLastName.Enabled = false;
            chkIgnoreLeads.Hide();
            editLastName.Hide();            
            searchByLb.Show();
            searchForlb.Show();
            statusLb.Show();
            comboSearchby.Show();
            comboStatus.Show();
            // editCompany is shortened to 307 pixels so the Search button, moved to x 427, sits
            // beside it on the same row.
            editCompany.Location= new System.Drawing.Point(110, 59);
            editCompany.Size = new System.Drawing.Size(307, 20);
            btnSearch.Location = new System.Drawing.Point(427, 57);
            searchForlb.Text = UtilitiesResString.ResString("SEARCH_MAX_CASE_SEARCH_BY_LABEL");
            searchByLb.Text = UtilitiesResString.ResString("SEARCH_MAX_CASE_SEARCH_FOR_LABEL");              
            statusLb.Text = UtilitiesResString.ResString("SEARCH_MAX_CASE_STATUS_LABEL");              
            }
        }


        /// <summary>
        /// Populate CSCase case field, status drop down
        /// </summary>
        private void PopulateDropDown()
        {
            // Keys "0" to "3" are the codes btnSearch_Click maps to ByCaseNumber, ByCompany,
            // ByLastName and BySubject; any other key falls through to BySubject.
            Dictionary<string, string> ddlFields = new Dictionary<string, string>{
                {"0", UtilitiesResString.ResString("SEARCH_MAX_CASE_CASE_NUMBER")},
                {"1", UtilitiesResString.ResString(("SEARCH_MAX_CASE_COMPANY"))},
                {"2", UtilitiesResString.ResString(("SEARCH_MAX_CASE_LAST_NAME"))},
                {"3", UtilitiesResString.ResString(("SEARCH_MAX_CASE_SUBJECT"))}
            };
            comboSearchby.DataSource = new BindingSource(ddlFields, null);
            comboSearchby.DisplayMember = "Value";
            comboSearchby.ValueMember = "Key";
            // Index 2 picks the third entry, the last-name field, as the default search field.
            comboSearchby.SelectedIndex=2;

            // ddlStatus is seeded with key "0" and a blank label, so "0" means no status filter;
            // the status list is passed by ref and bound only when GetStatusList returns true,
            // otherwise comboStatus stays unbound with a null SelectedValue, which the search
            // treats as "0".
            TalkToServer _loTalkToServer = new TalkToServer();
            Dictionary<string, string> ddlStatus = new Dictionary<string, string>{
                {"0", " "}
            };
            if(_loTalkToServer.GetStatusList(ref ddlStatus))
            {
            comboStatus.DataSource = new BindingSource(ddlStatus, null);
            comboStatus.DisplayMember = "Value";
            comboStatus.ValueMember = "Key";
            comboStatus.SelectedIndex = 0;
            }

        }

        /// <summary>
        ///  load search result by column setup id
        /// </summary>
        private void LoadlvSearchResultsByColumnSetUp()
        {
            // Called from the constructor while the list is still empty, so ReloadNewColumnSetup
            // only builds columns and starts no search; ChangedColumn is false so case drop-downs
            // are filled, and any exception is shown to the user instead of aborting construction.
            try
            {
                TalkToServer loTalkToServer = new TalkToServer();
                Dictionary<string, string> items = new Dictionary<string, string>();
                loTalkToServer.GetColumnSetupList("ColumnList", "", ref items, ColumnSetupID);

                ReloadNewColumnSetup(items, ColumnSetupID, false);
            }
            catch (Exception e)
            {
                UtilitiesShowException.ShowException(e);
            }
        }

        /// <summary>
        ///  detail of search result list
        /// </summary>
		private void SetupDestinationListView(ListView lv)
		{
            // A width of -2 makes the column size itself to its header text.
            lv.View = System.Windows.Forms.View.SmallIcon;
            lv.GridLines = true;
            lv.Columns.Add("Name", -2, HorizontalAlignment.Left);
		}

        /// <summary>
        ///  do search and list result
        /// </summary>
		private void btnSearch_Click(Object sender, EventArgs eArgs)
		{
            // Address book and opportunity searches leave both radio buttons enabled, so the
            // checked radio picks the mode and its text box; for cases HideControls disabled them,
            // so the combo key picks the mode and editCompany always supplies the text.
            try
            {

                TalkToServer loTalkToServer = new TalkToServer();
                TalkToServer.SearchClientsHow searchClientBy;
                string sSearchFor = "";
                ArrayList arrList = new ArrayList();
                ArrayList searchPara = new ArrayList();
                if (rbLastName.Enabled && rbCompany.Enabled)
                {
                    if (rbLastName.Checked)
                    {
                        searchClientBy = TalkToServer.SearchClientsHow.ByLastName;
                        sSearchFor = editLastName.Text;
                    }
                    else
                    {
                        searchClientBy = TalkToServer.SearchClientsHow.ByCompany;
                        sSearchFor = editCompany.Text;
                    }
                }

                else 
                {
                   
                    if(comboSearchby.SelectedValue.ToString()=="0")
                    {
                        searchClientBy = TalkToServer.SearchClientsHow.ByCaseNumber;
                        sSearchFor = editCompany.Text;
                    }
                    else if (comboSearchby.SelectedValue.ToString() == "1")
                    {
                        searchClientBy = TalkToServer.SearchClientsHow.ByCompany;
                        sSearchFor = editCompany.Text;
                    }
                    else if (comboSearchby.SelectedValue.ToString() == "2")
                    {
                        searchClientBy = TalkToServer.SearchClientsHow.ByLastName;
                        sSearchFor = editCompany.Text;
                    }
                    else
                    {
                        searchClientBy= TalkToServer.SearchClientsHow.BySubject;
                        sSearchFor = editCompany.Text;
                    }


                }

                // The text is passed through DecodeDisplayString before it goes to the server, and
                // every value shown in the list is passed through EncodeDisplayString.
                sSearchFor = Utilities.DecodeDisplayString(sSearchFor);
                searchPara.Add(sSearchFor);
                // Old results and their checks are dropped before the new ones are added, so
                // earlier selections do not carry over to a new search.
                lvSearchResults.Items.Clear();

                if (SearchFor == SearchEntityType.eABEntry)
                {
                    // Fixed layout: subitem 0 is left empty for the check box column, then three
                    // values that line up with the columns from LoadlvSearchResults.
                    if (string.IsNullOrEmpty(ColumnSetupID))
                    {
                        if (loTalkToServer.SearchClients(chkIgnoreLeads.Checked, IgnoreContacts, searchClientBy, searchPara, ref arrList))
                        {
                            for (int iLoop = 0; iLoop < arrList.Count; iLoop++)
                            {
                                ValrariaContact clientInfo = (ValrariaContact)arrList[iLoop];


                                ListViewItem lvSearchResultItem = new ListViewItem();
                                lvSearchResultItem.SubItems.Add(Utilities.EncodeDisplayString(clientInfo.DisplayName));
                                lvSearchResultItem.SubItems.Add(Utilities.EncodeDisplayString(clientInfo.CompanyName));
                                lvSearchResultItem.SubItems.Add(Utilities.EncodeDisplayString(clientInfo.Email));
                                lvSearchResultItem.Tag = clientInfo;
                                lvSearchResults.Items.Add(lvSearchResultItem);
                            }
                        }
                    }
                    else
                    {
                        // Column-setup layout: DisplayFirstColValue fills the first data column
                        // and each string in Rows fills the next one in order, so their positions
                        // must line up with the columns built by ReloadNewColumnSetup from
                        // ColumnList.
                        if (loTalkToServer.SearchClients(chkIgnoreLeads.Checked, IgnoreContacts, searchClientBy, searchPara, ref arrList, ColumnList, ColumnSetupID))
                        {
                            for (int iLoop = 0; iLoop < arrList.Count; iLoop++)
                            {
                                ValrariaContact clientInfo = (ValrariaContact)arrList[iLoop];


                                ListViewItem lvSearchResultItem = new ListViewItem();
                                lvSearchResultItem.SubItems.Add(Utilities.EncodeDisplayString(clientInfo.DisplayFirstColValue));
                                if (clientInfo.Rows.Count>0)
                                {
                                    foreach  (string item in clientInfo.Rows)
                                    {
                                        lvSearchResultItem.SubItems.Add(Utilities.EncodeDisplayString(item));
                                    }
                                }
                                lvSearchResultItem.Tag = clientInfo;
                                lvSearchResults.Items.Add(lvSearchResultItem);
                            }
                        }
                    }
                }
                else if (SearchFor == SearchEntityType.eOpportunity)
                {

                    if (string.IsNullOrEmpty(ColumnSetupID))
                    {
                        // The fixed opportunity search passes a null column list and "0" as the
                        // setup ID.
                        if (loTalkToServer.SearchClientOpportunities(chkIgnoreLeads.Checked, IgnoreContacts, searchClientBy, searchPara, false, ref arrList, null, "0"))
                        {
                            for (int iLoop = 0; iLoop < arrList.Count; iLoop++)
                            {
                                ValrariaOpportunity oppInfo = (ValrariaOpportunity)arrList[iLoop];
                                ListViewItem lvSearchResultItem = new ListViewItem();
                                lvSearchResultItem.SubItems.Add(Utilities.EncodeDisplayString(oppInfo.ContactName));
                                lvSearchResultItem.SubItems.Add(Utilities.EncodeDisplayString(oppInfo.CompanyName));
                                lvSearchResultItem.SubItems.Add(Utilities.EncodeDisplayString(oppInfo.Status));
                                lvSearchResultItem.SubItems.Add(Utilities.EncodeDisplayString(oppInfo.Stage));
                                lvSearchResultItem.SubItems.Add(Utilities.EncodeDisplayString(oppInfo.DisplayCloseDate));
                                lvSearchResultItem.Tag = oppInfo;
                                lvSearchResults.Items.Add(lvSearchResultItem);
                            }
                        }
                    }
                    else
                    {
                        if (loTalkToServer.SearchClientOpportunities(chkIgnoreLeads.Checked, IgnoreContacts, searchClientBy, searchPara, false, ref arrList, ColumnList, ColumnSetupID))
                        {
                            for (int iLoop = 0; iLoop < arrList.Count; iLoop++)
                            {
                                ValrariaOpportunity oppInfo = (ValrariaOpportunity)arrList[iLoop];
                                ListViewItem lvSearchResultItem = new ListViewItem();
                                lvSearchResultItem.SubItems.Add(Utilities.EncodeDisplayString(oppInfo.DisplayFirstColValue));
                                if (oppInfo.Rows.Count>0)
                                {
                                    foreach (string item in oppInfo.Rows)
                                    {
                                        lvSearchResultItem.SubItems.Add(Utilities.EncodeDisplayString(item));
                                    }
                                }
                                lvSearchResultItem.Tag = oppInfo;
                                lvSearchResults.Items.Add(lvSearchResultItem);
                            }
                        }
                    }
                }

                else if (SearchFor == SearchEntityType.eCSCase)
                {
                    // No status filter is sent as "0"; this also covers an unbound status combo,
                    // whose SelectedValue is null.
                    string caseStatus = "0";
                    if (comboStatus.SelectedValue != null && (comboStatus.SelectedValue.ToString()!="0"))
                    {
                        caseStatus= comboStatus.SelectedValue.ToString();
                    }

                    if (string.IsNullOrEmpty(ColumnSetupID))
                    {
                        if (loTalkToServer.SearchClientCases(chkIgnoreLeads.Checked, IgnoreContacts, searchClientBy, searchPara, caseStatus, ref arrList))
                        {
                            DateTimeFormatInfo currDateTimeFormatInfo = CultureInfo.CurrentCulture.DateTimeFormat;
                            string shortDatePattern = currDateTimeFormatInfo.ShortDatePattern;
                            for (int iLoop = 0; iLoop < arrList.Count; iLoop++)
                            {
                                ValrariaCSCase oppInfo = (ValrariaCSCase)arrList[iLoop];
                                ListViewItem lvSearchResultItem = new ListViewItem();
                                lvSearchResultItem.SubItems.Add(Utilities.EncodeDisplayString(oppInfo.ContactName));
                                lvSearchResultItem.SubItems.Add(Utilities.EncodeDisplayString(oppInfo.CompanyName));
                                lvSearchResultItem.SubItems.Add(Utilities.EncodeDisplayString(oppInfo.Subject));
                                lvSearchResultItem.SubItems.Add(Utilities.EncodeDisplayString(oppInfo.StatusName));                                
                                // A deadline equal to DateTime.MinValue is shown as an empty cell;
                                // any other date uses the current culture's short date pattern.
                                lvSearchResultItem.SubItems.Add(oppInfo.DeadLine.Equals(DateTime.MinValue) ? "" : oppInfo.DeadLine.ToString(shortDatePattern));
                                lvSearchResultItem.Tag = oppInfo;
                                lvSearchResults.Items.Add(lvSearchResultItem);
                            }
                        }
                    }
                    else
                    {
                        if (loTalkToServer.SearchClientCases(chkIgnoreLeads.Checked, IgnoreContacts, searchClientBy, searchPara, caseStatus, ref arrList, ColumnList, ColumnSetupID))
                        {
                            DateTimeFormatInfo currDateTimeFormatInfo = CultureInfo.CurrentCulture.DateTimeFormat;
                            string shortDatePattern = currDateTimeFormatInfo.ShortDatePattern;
                            for (int iLoop = 0; iLoop < arrList.Count; iLoop++)
                            {
                                ValrariaCSCase oppInfo = (ValrariaCSCase)arrList[iLoop];
                                ListViewItem lvSearchResultItem = new ListViewItem();
                                lvSearchResultItem.SubItems.Add(Utilities.EncodeDisplayString(oppInfo.DisplayFirstColValue));
                                if (oppInfo.Rows.Count > 0)
                                {
                                    foreach (string item in oppInfo.Rows)
                                    {
                                        lvSearchResultItem.SubItems.Add(Utilities.EncodeDisplayString(item));
                                    }
                                }
                                lvSearchResultItem.Tag = oppInfo;
                                lvSearchResults.Items.Add(lvSearchResultItem);
                            }
                        }
                    }
                    
                } 
                // Widths are fitted to header text after each search; lvSearchResults_DrawItem
                // then forces column 0 back to 20 pixels when items are drawn.
                lvSearchResults.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);

                
                // The ArrayLists are local; clearing them does not affect the list items, which
                // still hold the result objects in Tag.
                arrList.Clear();
                searchPara.Clear();
                // A new result set has nothing checked, so OK and the view link are disabled
                // again.
                DoEnableDisable(false);

            }
            catch (Exception e)
            {
                UtilitiesShowException.ShowException(e);
            }
		}

        /// <summary>
        /// Column 0 acts as a select-all toggle; any other column sorts the list by that column.
        /// </summary>
        private void lvSearchResults_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // Check the column being clicked for sorting 
            if (e.Column == 0)
            {
                // Setting Checked on each item raises ItemCheck, which already enables OK; the
                // explicit DoEnableDisable(true) also runs when the list is empty, so OK is
                // enabled and would return an empty list. Invalidate repaints so the header shows
                // the new state.
                if (!clicked)
                {
                    clicked = true;
                    state = VisualStyles.CheckBoxState.CheckedPressed;
                    foreach (ListViewItem item in lvSearchResults.Items)
                    {
                        item.Checked = true;
                    }

                    
                    DoEnableDisable(true);
                    this.Invalidate();
                }
                else 
                {
                    clicked = false;
                    state = VisualStyles.CheckBoxState.UncheckedNormal;
                    this.Invalidate();
                    foreach (ListViewItem item in lvSearchResults.Items)
                    {
                        item.Checked = false;
                    }
                    
                    DoEnableDisable(false);
                }
            }
            else
            {
                // Example: the first click on column 2 sorts ascending and shows "> " plus the
                // header text; a second click on it finds "> ", removes the prefix and sorts
                // descending with "< "; clicking another column removes the old prefix and starts
                // ascending again.
                ColumnHeader new_sorting_column = lvSearchResults.Columns[e.Column];

                // Figure out the new sorting order.
                SortOrder sort_order;
                if (SortingColumn == null)
                {
                    // New column. Sort ascending.
                    sort_order = SortOrder.Ascending;
                }
                else
                {
                    // See if this is the same column.
                    if (new_sorting_column == SortingColumn)
                    {
                        // Same column. Switch the sort order.
                        if (s_sortOrder == "> ")
                            sort_order = SortOrder.Descending;
                        else
                            sort_order = SortOrder.Ascending;
                    }
                    else
                    {
                        // New column. Sort ascending.
                        sort_order = SortOrder.Ascending;
                    }

                    // Remove the old sort indicator.
                    SortingColumn.Text = SortingColumn.Text.Substring(2);
                }

                // Display the new sort order.
                SortingColumn = new_sorting_column;
                if (sort_order == SortOrder.Ascending)
                    s_sortOrder = "> ";
                    
                else
                    s_sortOrder = "< ";
                SortingColumn.Text = s_sortOrder + SortingColumn.Text;
                // This comparer replaces m_lstColumnSorter, so later Sort calls, including the one
                // in ReloadNewColumnSetup, use the last clicked column and order.
                lvSearchResults.ListViewItemSorter = new ListViewComparer(e.Column, sort_order);
                
                // Sort.
                lvSearchResults.Sort();
            }
        }

        /// <summary>
        /// Runs for every header; the check box point is fixed and not offset by e.Bounds, so it
        /// always lands at the left end of the header strip, inside the 20-pixel check box column.
        /// </summary>
        private void lvSearchResults_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
        {
            TextFormatFlags flags = TextFormatFlags.VerticalCenter;
            e.DrawBackground();
            CheckBoxRenderer.DrawCheckBox(e.Graphics, new Point(3, 2), state);
            e.DrawText(flags);
        }

        /// <summary>
        /// Runs each time an item is drawn, resetting column 0 to 20 pixels after any resize by the
        /// user or by AutoResizeColumns.
        /// </summary>
        private void lvSearchResults_DrawItem(object sender, DrawListViewItemEventArgs e)
        {
            lvSearchResults.Columns[0].Width = 20;
            e.DrawDefault = true;
        }

        private void lvSearchResults_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
        {
            
            e.DrawDefault = true;
        }

        /// <summary>
        /// ItemCheck fires before the item changes, so the item being unchecked still reads as
        /// checked and is skipped by index. Example: with A and B checked, unchecking A finds B
        /// checked and leaves OK enabled; then unchecking B finds no other checked item and
        /// disables OK.
        /// </summary>
        private void lvSearchResults_ItemCheck1(object sender, ItemCheckEventArgs e)
        {
            Boolean bValue = true;
            if (e.NewValue == CheckState.Unchecked)
            {
                foreach (ListViewItem item in lvSearchResults.Items)
                {
                    if (item.Index != e.Index)
                    {
                        if (item.Checked == true)
                        {
                            bValue = false;
                            break;
                        }
                    }
                }

                if (bValue == true)
                {
                    DoEnableDisable(false);
                }
            }
            else if (e.NewValue == CheckState.Checked)
            {
                DoEnableDisable(true);
                
            }
        }
		private void btnCancel_Click(Object sender, EventArgs e)
		{
			// Cancel creates none of the Selected lists.
			DialogResult = DialogResult.Cancel;
			Close();
		}

		/// <summary>
		/// DialogResult is set before the lists are built; the lists follow the list's current
		/// sorted order, and each Tag is cast to the type for SearchFor, which matches because
		/// every search branch stores that type.
		/// </summary>
		private void btnOk_Click(Object sender, EventArgs e)
		{
            
			DialogResult = DialogResult.OK;
            if (SearchFor == SearchEntityType.eABEntry)
            {
                SelectedContact = new List<ValrariaContact>();
                foreach (ListViewItem item in lvSearchResults.Items)
                {
                    if (item.Checked == true)
                    {
                        SelectedContact.Add((ValrariaContact)item.Tag);
                    }
                }
            }
            else if (SearchFor == SearchEntityType.eOpportunity)
            {
                SelectedOpportunity = new List<ValrariaOpportunity>();
                foreach (ListViewItem item in lvSearchResults.Items)
                {
                    if (item.Checked == true)
                    {
                        SelectedOpportunity.Add((ValrariaOpportunity)item.Tag);
                    }
                }
            }
            else if (SearchFor == SearchEntityType.eCSCase)
            {
                SelectedCase = new List<ValrariaCSCase>();
                foreach (ListViewItem item in lvSearchResults.Items)
                {
                    if (item.Checked == true)
                    {
                        SelectedCase.Add((ValrariaCSCase)item.Tag);
                    }
                }
            }
			Close();
		}

		/// <summary>
		/// Keeps radio mode in line with the field the user clicked.
		/// </summary>
		private void editLastName_Click(object sender, EventArgs e)
		{
			rbLastName.Checked = true;
		}

		private void editCompany_Click(object sender, EventArgs e)
		{
			rbCompany.Checked = true;
		}

		/// <summary>
		/// Runs on every activation; for case searches editLastName is hidden, CanFocus is false
		/// and focus is left as it is.
		/// </summary>
		private void GetValrariaCompanyDlg_Activated(object sender, System.EventArgs e)
		{
			if (editLastName.CanFocus)
				editLastName.Focus();
		}

        private void lvSearchResults_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            DoEnableDisable(false);
        }

		/// <summary>
		/// OK and the view link are always enabled or disabled together; callers pass true when at
		/// least one item is checked.
		/// </summary>
		private void DoEnableDisable(bool bIgnoreFocus)
		{
			btnOk.Enabled = ViewSelectedEntryBtn.Enabled = bIgnoreFocus;
		}

        /// <summary>
        /// Counts checked items and stops at the 11th one: more than 10 shows a message and returns
        /// without opening anything; with 10 or fewer the whole list is passed to
        /// Utilities.ViewClientsInValrariaChk.
        /// </summary>
        private void ViewSelectedEntryBtn_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            int selectedNumber = 0;
            foreach (ListViewItem item in lvSearchResults.Items)
            {
                if (item.Checked)
                {
                    selectedNumber++;
                }
                
                if (selectedNumber > 10)
                {
                    MessageBox.Show(UtilitiesResString.ResString("SEARCH_TOO_MANY_ENTRIES_SELECTED"), UtilitiesResString.ResString("VALRARIA"));
                    return;
                }
            }
            Utilities.ViewClientsInValrariaChk(lvSearchResults);
        }


        /// <summary>
        /// Maps this dialog's entity type onto ValrariaColumnSetDlg's own enum and opens it with
        /// the current setup ID; columns reload only when the user confirms and picks a non-null ID
        /// different from the current one.
        /// </summary>
        private void ChangeColumnViewBtn_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            ValrariaColumnSetDlg.SearchEntityType searchClientEntityType = ValrariaColumnSetDlg.SearchEntityType.eABEntry;
            if (SearchFor == SearchEntityType.eOpportunity)
            {
                searchClientEntityType = ValrariaColumnSetDlg.SearchEntityType.eOpportunity;
            }
            else if (SearchFor == SearchEntityType.eCSCase)
            {
                searchClientEntityType = ValrariaColumnSetDlg.SearchEntityType.eCSCase;
            }
            
            ValrariaColumnSetDlg columnSetDlg = new ValrariaColumnSetDlg(searchClientEntityType, ColumnSetupID);
            if (columnSetDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK
                && columnSetDlg.ColumnSetupId!= null
                && columnSetDlg.ColumnSetupId!=ColumnSetupID)
            {
                try
                {
                    // The field is updated before the server calls, so later searches use the new
                    // ID even if loading its columns throws.
                    ColumnSetupID = columnSetDlg.ColumnSetupId.ToString();
                    TalkToServer loTalkToServer = new TalkToServer();
                    Dictionary<string, string> items = new Dictionary<string, string>();
                    string sListType = "";
                    if (SearchFor == SearchEntityType.eABEntry)
                    {
                        sListType = "AbColumnSetup";
                    }
                    else if (SearchFor == SearchEntityType.eOpportunity)
                    {
                        sListType = "OppColumnSetup";
                    }
                    else if (SearchFor == SearchEntityType.eCSCase)
                    {
                        sListType = "CSCaseColumnSetup";
                    }
                    // Unlike the constructor's load, this call passes the list type for the
                    // entity.
                    loTalkToServer.GetColumnSetupList("ColumnList", sListType, ref items, columnSetDlg.ColumnSetupId.ToString());

                    // ChangedColumn is true so the case drop-downs are not rebuilt and the user's
                    // search field and status choices are kept.
                    ReloadNewColumnSetup(items, columnSetDlg.ColumnSetupId.ToString(), true);
                }
                catch (Exception exception)
                {
                    UtilitiesShowException.ShowException(exception);
                }
            }

        }

        /// <summary>
        /// The parameter ColumnSetupID hides the field of the same name inside this method.
        /// havingData is read before Clear, which removes both items and columns, so existing
        /// results can be fetched again in the new layout.
        /// </summary>
        private void ReloadNewColumnSetup(Dictionary<string, string> columnList, string ColumnSetupID, bool ChangedColumn) 
        {
            bool havingData = false;
            if (lvSearchResults.Items.Count>0)
            {
                havingData = true;
            }
            lvSearchResults.Clear();
            lvSearchResults.View = System.Windows.Forms.View.Details;
            lvSearchResults.GridLines = false;
            lvSearchResults.Sorting = SortOrder.Ascending;
            // Rebuilds the empty 20-pixel check box column first, then one 150-pixel column per
            // setup entry, keeping ColumnList in the same order as the headers.
            lvSearchResults.Columns.Add("", 20, HorizontalAlignment.Center);
            this.ColumnList.Clear();

            foreach (KeyValuePair<string, string> column in columnList)
            {
                lvSearchResults.Columns.Add(column.Value, 150, HorizontalAlignment.Left);
                this.ColumnList.Add(column.Value);
            }

            if (SearchFor == SearchEntityType.eOpportunity)
            {
                ViewSelectedEntryBtn.Hide();
                this.Text = UtilitiesResString.ResString("SEARCH_MAX_OPP");
                groupBox1.Text = UtilitiesResString.ResString("SEARCH_MAX_OPP_LABEL");
                groupBox2.Text = UtilitiesResString.ResString("SEARCH_MAX_OPP_FOUND_LABEL");
            }
            else if (SearchFor == SearchEntityType.eCSCase)
            {
                // The drop-downs and case controls are set up only on the first load from the
                // constructor; after a column change they already exist.
                if (!ChangedColumn)
                {
                    PopulateDropDown();
                    HideControls();
                }
                ViewSelectedEntryBtn.Hide();
                this.Text = UtilitiesResString.ResString("SEARCH_MAX_CASE");
                groupBox1.Text = UtilitiesResString.ResString("SEARCH_MAX_CASE_LABEL");
                groupBox2.Text = UtilitiesResString.ResString("SEARCH_MAX_CASE_FOUND_LABEL");
            }

            lvSearchResults.Sort();
            // Results are fetched again only when the list had items, so changing columns before
            // any search just rebuilds the headers.
            if (havingData)
            {
                ReloadNewResultFitByColumn(ColumnSetupID);
            }

            
        }

        
        /// <summary>
        /// do search by column setup
        /// </summary>
        private void ReloadNewResultFitByColumn(string ColumnSetupID)
        {
            // Chooses the search mode and text the same way as btnSearch_Click but always uses the
            // column-setup overloads with the given ID; it does not autosize columns, so they keep
            // the 150-pixel width from ReloadNewColumnSetup.
            try
            {
                TalkToServer loTalkToServer = new TalkToServer();
                TalkToServer.SearchClientsHow searchClientBy;
                string sSearchFor = "";
                ArrayList arrList = new ArrayList();
                ArrayList searchPara = new ArrayList();
                if (rbLastName.Enabled && rbCompany.Enabled)
                {
                    if (rbLastName.Checked)
                    {
                        searchClientBy = TalkToServer.SearchClientsHow.ByLastName;
                        sSearchFor = editLastName.Text;
                    }
                    else
                    {
                        searchClientBy = TalkToServer.SearchClientsHow.ByCompany;
                        sSearchFor = editCompany.Text;
                    }
                }
                else 
                {
                   
                    if(comboSearchby.SelectedValue.ToString()=="0")
                    {
                        searchClientBy = TalkToServer.SearchClientsHow.ByCaseNumber;
                        sSearchFor = editCompany.Text;
                    }
                    else if (comboSearchby.SelectedValue.ToString() == "1")
                    {
                        searchClientBy = TalkToServer.SearchClientsHow.ByCompany;
                        sSearchFor = editCompany.Text;
                    }
                    else if (comboSearchby.SelectedValue.ToString() == "2")
                    {
                        searchClientBy = TalkToServer.SearchClientsHow.ByLastName;
                        sSearchFor = editCompany.Text;
                    }
                    else
                    {
                        searchClientBy= TalkToServer.SearchClientsHow.BySubject;
                        sSearchFor = editCompany.Text;
                    }
                }

                sSearchFor = Utilities.DecodeDisplayString(sSearchFor);
                searchPara.Add(sSearchFor);
                lvSearchResults.Items.Clear();

                if (SearchFor == SearchEntityType.eABEntry)
                {
                    if (loTalkToServer.SearchClients(chkIgnoreLeads.Checked, IgnoreContacts, searchClientBy, searchPara, ref arrList, ColumnList, ColumnSetupID))
                    {
                        for (int iLoop = 0; iLoop < arrList.Count; iLoop++)
                        {
                            ValrariaContact clientInfo = (ValrariaContact)arrList[iLoop];


                            ListViewItem lvSearchResultItem = new ListViewItem();
                            lvSearchResultItem.SubItems.Add(Utilities.EncodeDisplayString(clientInfo.DisplayFirstColValue));
                            foreach (string item in clientInfo.Rows)
                            {
                                lvSearchResultItem.SubItems.Add(Utilities.EncodeDisplayString(item));
                            }
                            lvSearchResultItem.Tag = clientInfo;
                            lvSearchResults.Items.Add(lvSearchResultItem);
                        }
                    }
                }
                else if (SearchFor == SearchEntityType.eOpportunity)
                {
                    if (loTalkToServer.SearchClientOpportunities(chkIgnoreLeads.Checked, IgnoreContacts, searchClientBy, searchPara, false, ref arrList, ColumnList, ColumnSetupID))
                    {
                        for (int iLoop = 0; iLoop < arrList.Count; iLoop++)
                        {
                            ValrariaOpportunity oppInfo = (ValrariaOpportunity)arrList[iLoop];
                            ListViewItem lvSearchResultItem = new ListViewItem();
                            lvSearchResultItem.SubItems.Add(Utilities.EncodeDisplayString(oppInfo.DisplayFirstColValue));
                            foreach (string item in oppInfo.Rows)
                            {
                                lvSearchResultItem.SubItems.Add(Utilities.EncodeDisplayString(item));
                            }
                            lvSearchResultItem.Tag = oppInfo;
                            lvSearchResults.Items.Add(lvSearchResultItem);
                        }
                    }
                }

                else if (SearchFor == SearchEntityType.eCSCase)
                {
                    string caseStatus = "0";
                    if (comboStatus.SelectedValue != null && (comboStatus.SelectedValue.ToString()!="0"))
                    {
                        caseStatus= comboStatus.SelectedValue.ToString();
                    }

                    if (loTalkToServer.SearchClientCases(chkIgnoreLeads.Checked, IgnoreContacts, searchClientBy, searchPara, caseStatus, ref arrList, ColumnList, ColumnSetupID))
                    {
                        DateTimeFormatInfo currDateTimeFormatInfo = CultureInfo.CurrentCulture.DateTimeFormat;
                        string shortDatePattern = currDateTimeFormatInfo.ShortDatePattern;
                        for (int iLoop = 0; iLoop < arrList.Count; iLoop++)
                        {
                            ValrariaCSCase oppInfo = (ValrariaCSCase)arrList[iLoop];
                            ListViewItem lvSearchResultItem = new ListViewItem();
                            lvSearchResultItem.SubItems.Add(Utilities.EncodeDisplayString(oppInfo.DisplayFirstColValue));
                            foreach (string item in oppInfo.Rows)
                            {
                                lvSearchResultItem.SubItems.Add(Utilities.EncodeDisplayString(item));
                            }
                            lvSearchResultItem.Tag = oppInfo;
                            lvSearchResults.Items.Add(lvSearchResultItem);
                        }
                    }
                }
                arrList.Clear();
                searchPara.Clear();
                // The reloaded items start unchecked, so OK and the view link are disabled.
                DoEnableDisable(false);

            }
            catch (Exception e)
            {
                UtilitiesShowException.ShowException(e);
            }
        }


        /// <summary>
        /// Replaces the designer texts with resource strings; the column loaders then override the
        /// title and group box texts for opportunities and cases.
        /// </summary>
        private void custermizeStrings()
        {
            btnOk.Text = UtilitiesResString.ResString("GEN_BUTTON_OK");
            rbLastName.Text = UtilitiesResString.ResString("GET_AB_DLG_LAST_NAME");
            rbCompany.Text = UtilitiesResString.ResString("GET_AB_DLG_COMPANY");
            chkIgnoreLeads.Text = UtilitiesResString.ResString("GET_AB_DLG_IGNORE_LEAD");
            btnSearch.Text = UtilitiesResString.ResString("GET_AB_DLG_SEARCH");
            groupBox1.Text = UtilitiesResString.ResString("GET_AB_DLG_SEARCH_FOR_ENTRY");
            btnCancel.Text = UtilitiesResString.ResString("GEN_BUTTON_CANCEL");
            groupBox2.Text = UtilitiesResString.ResString("GET_AB_DLG_SEARCH_RESULT");
            ViewSelectedEntryBtn.Text = UtilitiesResString.ResString("GET_AB_DLG_SELECTED_ENTRIES");
            ChangeColumnViewBtn.Text = UtilitiesResString.ResString("GET_AB_DLG_CHANGE_COLUMN_SETUP");
            this.Text = UtilitiesResString.ResString("GET_AB_DLG_TITLE");
            
        }

        /// <summary>
        ///  Get Id which will be used as index a colum setup
        ///  Id is used to change column and save column
        /// </summary>
        private void GetColumnetUpId()
        {
            // ColumnSetupID is filled by ref; if the call leaves it null or empty, the constructor
            // builds the fixed columns.
            TalkToServer loTalkToServer = new TalkToServer();
            string sListType = "";
            if (SearchFor == SearchEntityType.eABEntry)
            {
                sListType = "AbColumnSetup";
            }
            else if (SearchFor == SearchEntityType.eOpportunity)
            {
                sListType = "OppColumnSetup";
            }
            else if (SearchFor == SearchEntityType.eCSCase)
            {
                sListType = "CSCaseColumnSetup";
            }
            loTalkToServer.GetColumnSetupID(sListType, ref ColumnSetupID);
        }

        /// <summary>
        /// The status choice is reset to "0", no filter, on every change of search field; choosing
        /// any field other than case number enables the status combo again.
        /// </summary>
        private void comboSearchby_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Searching by case number runs over all statuses, so the status selection is reset and disabled
            if(comboSearchby.SelectedValue.ToString() == "0")
            {
                comboStatus.SelectedValue = "0";
                comboStatus.Enabled = false;
            }
            else
            {
                comboStatus.SelectedValue = "0";
                comboStatus.Enabled = true;
            }
        }

        /// <summary>
        /// Orders items by the deadline of the ValrariaCSCase stored in Tag. Both items must carry
        /// a case in Tag.
        /// </summary>
        private class ListViewCSItemComparer : IComparer
        {

            /// <summary>
            /// An item whose deadline is DateTime.MinValue, shown as an empty cell in the fixed
            /// case layout, sorts before every dated item in ascending order.
            /// </summary>
            public int Compare(object x, object y)
            {
                return ((x as ListViewItem).Tag as ValrariaCSCase).DeadLine.CompareTo(((y as ListViewItem).Tag as ValrariaCSCase).DeadLine);
            }
        }

	}
}
