/*
 * A modal dialog that searches the server for address-book entries and returns the chosen one. The
 * constructor asks the server for a saved column setup ID, which decides the list view's columns:
 * a fixed Name/Company/Email layout when the ID is empty, or server-named columns otherwise. A
 * search reads either the last-name box or the company box, sends the text to
 * TalkToServer.SearchClients and adds one row per returned ValrariaContact, with the contact kept
 * in the item's Tag for OK to read back. Picking another column setup rebuilds the headers and
 * repeats the search if results were showing. OK and the view link are enabled only when an item
 * is selected and focus is on the list or on one of them, which DoEnableDisable recomputes after
 * focus and selection events.
 */
namespace BrivoRia
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Windows.Forms;

    public class GetValrariaSearchDlg : System.Windows.Forms.Form
    {
        /// <summary>
        /// In btnSearch_Click and ReloadNewResultFitByColumn only eABEntry leads to a server
        /// search; for the other values the results are cleared and no rows are added, and
        /// btnOk_Click leaves SelectedContact untouched.
        /// </summary>
        public enum SearchEntityType
        {
            eABEntry,
            eOpportunity,
            eCSCase,
        };
        
		/// <summary>
		/// Empty or null selects the fixed three-column layout; otherwise it names a server column
		/// setup, filled by reference in the constructor and replaced when the user picks another
		/// setup.
		/// </summary>
		private string ColumnSetupID;
		/// <summary>
		/// Header names in the order the columns were added; passed to SearchClients with
		/// ColumnSetupID, and cleared and refilled on each column reload.
		/// </summary>
		private List<string> ColumnList = new List<string>();
		/// <summary>
		/// Read by the caller after ShowDialog returns OK; null when OK was pressed with nothing
		/// selected.
		/// </summary>
		public ValrariaContact SelectedContact;
        private SearchEntityType SearchFor;
        /// <summary>
        /// Passed unchanged to every SearchClients call, so a caller must set it before the user
        /// searches.
        /// </summary>
        public bool IgnoreContacts {get;set;} = true;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.RadioButton rbCompany;
		private System.Windows.Forms.TextBox editLastName;
		private System.Windows.Forms.Button btnSearch;
		private System.Windows.Forms.CheckBox chkIgnoreLeads;
		private System.Windows.Forms.TextBox editCompany;
		private System.Windows.Forms.RadioButton rbLastName;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.LinkLabel ViewSelectedEntryBtn;
		private System.Windows.Forms.LinkLabel ChangeColumnViewBtn;
		private System.Windows.Forms.ListView lvSearchResults;

        public GetValrariaSearchDlg(SearchEntityType aSearchFor = SearchEntityType.eABEntry)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Must follow InitializeComponent, because it writes the Text of controls created
			// there.
			custermizeStrings();

			// Enter in either text box runs a search instead of closing the dialog.
			this.AcceptButton = this.btnSearch;

            SearchFor = aSearchFor;
            
			// Must run before the column loading below, since the branch taken depends on the
			// ColumnSetupID it fills; it makes a server call while the form is being built.
			UpdateColumnetUpId();	
			//load search results list view
			this.lvSearchResults.View = System.Windows.Forms.View.Details;
            this.lvSearchResults.GridLines=false;
			this.lvSearchResults.Sorting=SortOrder.Ascending;
			if ( string.IsNullOrEmpty( ColumnSetupID ) )
            {
				LoadlvSearchResults();
            }
			else
            {
				LoadlvSearchResultsByColumnSetUp();
            }
			this.CancelButton=this.btnCancel;
            
			this.lvSearchResults.ItemSelectionChanged += new ListViewItemSelectionChangedEventHandler(this.lvSearchResults_ItemSelectionChanged);
			this.lvSearchResults.LostFocus += new System.EventHandler(this.lvSearchResults_LostFocus);
			this.lvSearchResults.Enter += new System.EventHandler(this.lvSearchResults_Enter);
			this.editLastName.Click += new System.EventHandler(this.editLastName_Click);
			this.editCompany.Click += new System.EventHandler(this.editCompany_Click);
			this.Activated += new System.EventHandler(this.GetValrariaCompanyDlg_Activated);
			// The list starts empty, so OK and the view link start disabled.
			DoEnableDisable(false);
		}

		private void lvSearchResults_Enter(object sender, EventArgs e)
		{
			DoEnableDisable(true);
		}
		/// <summary>
		/// LostFocus comes before the next control is focused, so deferring the check lets a click
		/// on OK or the view link keep them enabled instead of disabling them mid-click.
		/// </summary>
		private void lvSearchResults_LostFocus(object sender, EventArgs e)
		{
			// Checked once the focus has reached the control that takes it.
			BeginInvoke(new MethodInvoker(delegate { DoEnableDisable(false); }));
		}
		private void LoadlvSearchResults( )
        {
			 if ( SearchFor == SearchEntityType.eABEntry )
			 {
				// Column order must match the subitems added in btnSearch_Click: DisplayName, then
				// CompanyName, then Email.
				this.lvSearchResults.Columns.Add(UtilitiesResString.ResString("GEN_TEXT_NAME"),210,HorizontalAlignment.Left);	
				this.lvSearchResults.Columns.Add(UtilitiesResString.ResString("GEN_TEXT_COMPANY"),210,HorizontalAlignment.Left);
				this.lvSearchResults.Columns.Add(UtilitiesResString.ResString("GEN_TEXT_EMAIL"),160,HorizontalAlignment.Left);
			 }
		}
		private void LoadlvSearchResultsByColumnSetUp()
        {
			try 
			{
				TalkToServer ServerComm = new TalkToServer();
				//get search column list and column name list info from the server
				System.Collections.Generic.Dictionary<string,string> columnList = new Dictionary<string, string>();
				ServerComm.GetColumnSetupList( "ColumnList" , "" , ref columnList , ColumnSetupID );
				//Reload the new column setting
				ReloadNewColumnSetup(columnList , ColumnSetupID , false);
			}
			catch ( Exception exception )
			{
				// On failure the error is shown and the dialog stays open with no columns.
				UtilitiesShowException.ShowException( exception );
			}

		}
		private void SetupDestinationListView(ListView lv)
		{
			lv.View=System.Windows.Forms.View.SmallIcon;
			lv.GridLines=true;

			lv.Columns.Add("Name", -2, HorizontalAlignment.Left);
		}

        private void btnSearch_Click(object sender, System.EventArgs eArgs)
        {
            try
            {
                var ServerComm = new TalkToServer();
                var how = TalkToServer.SearchClientsHow.ByLastName;
                var text = "";
                var rxItems = new ArrayList();
                var txItems = new ArrayList();
                // If either radio button is disabled, the defaults stand: a ByLastName search with
                // empty text.
                if ( this.rbLastName.Enabled && this.rbCompany.Enabled)
                {
                    if ( this.rbLastName.Checked )
                    {
                        how = TalkToServer.SearchClientsHow.ByLastName;
                        text = this.editLastName.Text;
                    }
                    else
                    {
                        how = TalkToServer.SearchClientsHow.ByCompany;
                        text = this.editCompany.Text;
                    }
                }
				text = Utilities.DecodeDisplayString(text);
                txItems.Add(text);
                
                // Cleared before the call, so a search that returns false leaves the list empty
                // rather than showing stale rows.
                this.lvSearchResults.Items.Clear();

                if ( this.SearchFor == SearchEntityType.eABEntry )
                {
					if ( string.IsNullOrEmpty( ColumnSetupID ) )
                    {
						// The fixed layout sends no column list and setup ID "0".
						if( ServerComm.SearchClients(chkIgnoreLeads.Checked, IgnoreContacts, how, txItems, ref rxItems, null, "0" ) )
                        {
							for(int i = 0; i < rxItems.Count; i++ )
							{
								ValrariaContact contact = (ValrariaContact)rxItems[i];
					
								ListViewItem lvItem = new ListViewItem(Utilities.EncodeDisplayString(contact.DisplayName));
                                
								lvItem.SubItems.Add(Utilities.EncodeDisplayString(contact.CompanyName));
								lvItem.SubItems.Add(Utilities.EncodeDisplayString(contact.Email));
								// The Tag is what btnOk_Click casts back to ValrariaContact, so
								// every row must carry one.
								lvItem.Tag = contact;
								this.lvSearchResults.Items.Add (lvItem);
							}
						}
					}
					else
                    {
						if( ServerComm.SearchClients (chkIgnoreLeads.Checked, IgnoreContacts, how, txItems, ref rxItems, ColumnList, ColumnSetupID))
                        {
							for(int i = 0; i < rxItems.Count; i++ )
							{
								ValrariaContact contact = (ValrariaContact)rxItems[i];
								ListViewItem lvItem = new ListViewItem(Utilities.EncodeDisplayString(contact.DisplayFirstColValue));
								// The first cell comes from DisplayFirstColValue and each Rows
								// value becomes the next cell, so with Rows holding "Acme" and
								// "555" the row reads first value, "Acme", "555".
								if ( contact.Rows.Count > 0 )
								{
									foreach ( string rowValue in contact.Rows )
									{
										lvItem.SubItems.Add(Utilities.EncodeDisplayString(rowValue));
									}
								}
								lvItem.Tag = contact;
								this.lvSearchResults.Items.Add (lvItem);
							}
						}
					}
                }

                // Replaces the widths set when the columns were added.
                this.lvSearchResults.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);
                
                rxItems.Clear();
                txItems.Clear();

				// By default the buttons OK and ViewSelectedEntryBtn must be disabled
                DoEnableDisable(false);
            }
            catch ( Exception exception )
            {
                UtilitiesShowException.ShowException( exception );
            }
        }
        

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			Close();
		}

		private void btnOk_Click(object sender, System.EventArgs e)
		{
			// DialogResult is set before the selection check, so ShowDialog returns OK even when
			// SelectedContact ends up null.
			this.DialogResult = System.Windows.Forms.DialogResult.OK;

            //	Sometimes the user may select a tab that is not an Entry tab and attempt to press OK 
            //	On such occasion the variable SelectedContact results to null
            if (lvSearchResults.SelectedItems.Count <= 0)
                this.SelectedContact = null;
            else if (SearchFor == SearchEntityType.eABEntry)
				this.SelectedContact = (ValrariaContact) lvSearchResults.SelectedItems[0].Tag;

            Close();
		}

		/// <summary>
		/// Clicking a text box checks its radio button, so the search uses the field the user typed
		/// in; tabbing into the box does not.
		/// </summary>
		private void editLastName_Click(object sender, System.EventArgs e)
		{
			this.rbLastName.Checked = true;
		}

		private void editCompany_Click(object sender, System.EventArgs e)
		{
			this.rbCompany.Checked = true;
		}

		/// <summary>
		/// Runs each time the form is activated, returning focus to the last-name box when it can
		/// take it.
		/// </summary>
		private void GetValrariaCompanyDlg_Activated(object sender, System.EventArgs e)
		{
            if (this.editLastName.CanFocus)
                this.editLastName.Focus();
		}

		/// <summary>
		/// Passes false so the focus test applies; a selection change made in the list enables the
		/// buttons because the list has focus.
		/// </summary>
		private void lvSearchResults_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
		{
			DoEnableDisable(false);
		}
		private void DoEnableDisable( bool bIgnoreFocus )
		{
			// Both controls share one value: with an item selected but focus in editCompany and
			// bIgnoreFocus false the expression is false, so both are disabled; with no item
			// selected they are disabled whatever has focus.
			btnOk.Enabled = ViewSelectedEntryBtn.Enabled = ( lvSearchResults.Focused || ViewSelectedEntryBtn.Focused || btnOk.Focused || bIgnoreFocus ) && lvSearchResults.SelectedItems.Count > 0;
		}

		private void ViewSelectedEntryBtn_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// Works from the list view itself, then recomputes the buttons since focus may have
			// moved.
			Utilities.ViewClientsInValraria(lvSearchResults);
			DoEnableDisable(false);
		}

		/// <summary>
		/// This assumes every item's Tag is a ValrariaCSCase. Any other Tag gives null and the
		/// compare throws.
		/// </summary>
		class ListViewCSItemComparer : System.Collections.IComparer
		{
			public int Compare(object x, object y)
			{
				return ((x as System.Windows.Forms.ListViewItem).Tag as ValrariaCSCase).DeadLine.CompareTo(
					((y as System.Windows.Forms.ListViewItem).Tag as ValrariaCSCase).DeadLine);
			}
		}



		private void ChangeColumnViewBtn_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// The column setup dialog is always opened for address-book entries, whatever
			// SearchFor holds.
			ValrariaColumnSetDlg.SearchEntityType SearchEntity = ValrariaColumnSetDlg.SearchEntityType.eABEntry;
			ValrariaColumnSetDlg dlg = new ValrariaColumnSetDlg(SearchEntity,ColumnSetupID);
			if( DialogResult.OK == dlg.ShowDialog() )
			{
				// Nothing is reloaded when the dialog returns a null ID or the ID already in use.
				if ( ( dlg.ColumnSetupId != null ) && ( dlg.ColumnSetupId != ColumnSetupID ) )
				{
					try 
					{
						ColumnSetupID = dlg.ColumnSetupId.ToString();
						TalkToServer ServerComm = new TalkToServer();
						//get search column list and column name list info from he server
						System.Collections.Generic.Dictionary<string , string> columnList = new Dictionary<string , string>();
						string Table = "";	
						if ( SearchFor == SearchEntityType.eABEntry )
						{
							Table = "AbColumnSetup";
						}
						ServerComm.GetColumnSetupList( "ColumnList" , Table , ref columnList , dlg.ColumnSetupId.ToString() );

						//Reload the new column setting
						ReloadNewColumnSetup(columnList , dlg.ColumnSetupId.ToString() , true );
					}
					catch ( Exception exception )
					{
						UtilitiesShowException.ShowException( exception );
					}
				}
			}
		}
		/// <summary>
		/// bSearchLoaded is read before Clear because ListView.Clear removes the items as well as
		/// the columns; the search is repeated only if rows were showing. The ColumnSetupID
		/// parameter hides the field of the same name, so the passed value is what the repeated
		/// search uses.
		/// </summary>
		private void ReloadNewColumnSetup(System.Collections.Generic.Dictionary<string , string> columnList , string ColumnSetupID , bool ChangedColumn )
		{
			bool bSearchLoaded = lvSearchResults.Items.Count > 0;
			lvSearchResults.Clear();
			ColumnList.Clear();
			//load search results list view
			this.lvSearchResults.View = System.Windows.Forms.View.Details;
			this.lvSearchResults.GridLines=false;
			this.lvSearchResults.Sorting=SortOrder.Ascending;

			//reload column name
			foreach( KeyValuePair<string , string> columnInfo1 in columnList )
			{
				// Dictionary values become header names at width 150 and are recorded in
				// ColumnList in the same order; the keys are not used.
				lvSearchResults.Columns.Add(columnInfo1.Value,150,HorizontalAlignment.Left);		
				ColumnList.Add(columnInfo1.Value);
			}

			//resort search result
			this.lvSearchResults.ListViewItemSorter = new ListViewItemComparer(0);
			this.lvSearchResults.Sort();
			//reload search result data if need.
			if ( bSearchLoaded )
			{
				ReloadNewResultFitByColumn(ColumnSetupID);
			}
		}

		/// <summary>
		/// Repeats the column-setup branch of btnSearch_Click against the given setup ID with the
		/// current search inputs, but leaves the column widths set by ReloadNewColumnSetup.
		/// </summary>
		private void ReloadNewResultFitByColumn(string ColumnSetupID)
		{
			try 
			{
				TalkToServer ServerComm = new TalkToServer();

				TalkToServer.SearchClientsHow how = TalkToServer.SearchClientsHow.ByLastName;
				//get search filters from user's input 
				string searchValue = "";
				ArrayList rxItems = new ArrayList();
				ArrayList txItems = new ArrayList();
				if ( this.rbLastName.Enabled && this.rbCompany.Enabled)
				{
					if( this.rbLastName.Checked )
					{
						how = TalkToServer.SearchClientsHow.ByLastName;
						searchValue = this.editLastName.Text;
					}
					else
					{
						how = TalkToServer.SearchClientsHow.ByCompany;
						searchValue = this.editCompany.Text;
					}
				}
				searchValue = Utilities.DecodeDisplayString(searchValue);
				txItems.Add(searchValue);
                
				this.lvSearchResults.Items.Clear();

				if ( SearchFor == SearchEntityType.eABEntry )
				{
					// Rows are built as in btnSearch_Click: first cell from DisplayFirstColValue,
					// then one cell per Rows value.
					if( ServerComm.SearchClients (chkIgnoreLeads.Checked, IgnoreContacts, how, txItems, ref rxItems, ColumnList, ColumnSetupID))
					{
						for(int i = 0; i < rxItems.Count; i++ )
						{
							ValrariaContact contact = (ValrariaContact)rxItems[i];
							ListViewItem lvItem = new ListViewItem(Utilities.EncodeDisplayString(contact.DisplayFirstColValue));
							foreach ( string rowValue in contact.Rows )
							{
								lvItem.SubItems.Add(Utilities.EncodeDisplayString(rowValue));
							}
							
							lvItem.Tag = contact;
							this.lvSearchResults.Items.Add (lvItem);
						}	
					}
				}
                
				rxItems.Clear();
				txItems.Clear();
				DoEnableDisable(false);
			}
			catch ( Exception exception )
			{
				UtilitiesShowException.ShowException( exception );
			}

		}
		/// <summary>
		/// Replaces the designer's default captions with resource strings looked up by key.
		/// </summary>
		private void custermizeStrings()
		{
			//Button 
			this.btnOk.Text = UtilitiesResString.ResString("GEN_BUTTON_OK");
            
			//Radio Button
			this.rbLastName.Text = UtilitiesResString.ResString("GET_AB_DLG_LAST_NAME");
			this.rbCompany.Text = UtilitiesResString.ResString("GET_AB_DLG_COMPANY");
			//Check Box
			this.chkIgnoreLeads.Text = UtilitiesResString.ResString("GET_AB_DLG_IGNORE_LEAD");
			//Button
			this.btnSearch.Text = UtilitiesResString.ResString("GET_AB_DLG_SEARCH");
			this.groupBox1.Text = UtilitiesResString.ResString("GET_AB_DLG_SEARCH_FOR_ENTRY");
			this.btnCancel.Text = UtilitiesResString.ResString("GEN_BUTTON_CANCEL");
			this.groupBox2.Text = UtilitiesResString.ResString("GET_AB_DLG_SEARCH_RESULT");
			this.ViewSelectedEntryBtn.Text = UtilitiesResString.ResString("GET_AB_DLG_SELECTED_ENTRIES");
			this.ChangeColumnViewBtn.Text = UtilitiesResString.ResString("GET_AB_DLG_CHANGE_COLUMN_SETUP");
			//Form Text
			this.Text = UtilitiesResString.ResString("GET_AB_DLG_TITLE");
		}

		/// <summary>
		/// Fills ColumnSetupID through the ref argument; the table name is set only for eABEntry.
		/// </summary>
		private void UpdateColumnetUpId()
		{
			TalkToServer ServerComm = new TalkToServer();
			string Table = "";	

			if ( SearchFor == SearchEntityType.eABEntry )
			{
				Table = "AbColumnSetup";
			}
			ServerComm.GetColumnSetupID( Table , ref ColumnSetupID );
		}
        
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only managed components are disposed, and only when called from Dispose rather than
			// a finalizer.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GetValrariaSearchDlg));
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.rbCompany = new System.Windows.Forms.RadioButton();
			this.editLastName = new System.Windows.Forms.TextBox();
			this.btnSearch = new System.Windows.Forms.Button();
			this.chkIgnoreLeads = new System.Windows.Forms.CheckBox();
			this.editCompany = new System.Windows.Forms.TextBox();
			this.rbLastName = new System.Windows.Forms.RadioButton();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.ViewSelectedEntryBtn = new System.Windows.Forms.LinkLabel();
			this.ChangeColumnViewBtn = new System.Windows.Forms.LinkLabel();
			this.lvSearchResults = new System.Windows.Forms.ListView();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.rbCompany);
			this.groupBox1.Controls.Add(this.editLastName);
			this.groupBox1.Controls.Add(this.btnSearch);
			this.groupBox1.Controls.Add(this.chkIgnoreLeads);
			this.groupBox1.Controls.Add(this.editCompany);
			this.groupBox1.Controls.Add(this.rbLastName);
			this.groupBox1.Location = new System.Drawing.Point(16, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(624, 122);
			this.groupBox1.TabIndex = 2;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Search for Entry";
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
			// editLastName
			// 
			this.editLastName.Location = new System.Drawing.Point(110, 27);
			this.editLastName.Name = "editLastName";
			this.editLastName.Size = new System.Drawing.Size(427, 20);
			this.editLastName.TabIndex = 1;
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
			// chkIgnoreLeads
			// 
			this.chkIgnoreLeads.Location = new System.Drawing.Point(16, 85);
			this.chkIgnoreLeads.Name = "chkIgnoreLeads";
			this.chkIgnoreLeads.Size = new System.Drawing.Size(104, 24);
			this.chkIgnoreLeads.TabIndex = 4;
			this.chkIgnoreLeads.Text = "&Ignore leads";
			// 
			// editCompany
			// 
			this.editCompany.Location = new System.Drawing.Point(110, 59);
			this.editCompany.Name = "editCompany";
			this.editCompany.Size = new System.Drawing.Size(427, 20);
			this.editCompany.TabIndex = 3;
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
			// btnOk
			// 
			this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOk.Location = new System.Drawing.Point(484, 351);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(75, 24);
			this.btnOk.TabIndex = 4;
			this.btnOk.Text = "&OK";
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.Location = new System.Drawing.Point(565, 351);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 24);
			this.btnCancel.TabIndex = 5;
			this.btnCancel.Text = "&Cancel";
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
			this.groupBox2.TabIndex = 6;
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
			// lvSearchResults
			// 
			this.lvSearchResults.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.lvSearchResults.FullRowSelect = true;
			this.lvSearchResults.GridLines = true;
			this.lvSearchResults.Location = new System.Drawing.Point(16, 19);
			this.lvSearchResults.MultiSelect = false;
			this.lvSearchResults.Name = "lvSearchResults";
			this.lvSearchResults.Size = new System.Drawing.Size(602, 158);
			this.lvSearchResults.TabIndex = 0;
			this.lvSearchResults.UseCompatibleStateImageBehavior = false;
			// 
			// GetValrariaSearchDlg
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6.0F, 13.0F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(653, 387);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.groupBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "GetValrariaSearchDlg";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Valraria Web Access Address Book Entries";
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
