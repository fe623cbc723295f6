/*
 * Shows the contact criteria's PhoneMap as a two-column grid with one row per entry, in list
 * order. Each row has a read-only Outlook name and a combo box that offers every ValrariaPhones
 * name. The constructor builds the form, swaps in resource strings, hooks the selection and
 * validation handlers, then fills the rows through LoadPhoneMap. Move Up and Move Down reorder
 * rows by inserting a copy made by CreateRowCopy and then removing the original, and
 * EnableControls keeps those buttons in step with the current row. SavePhoneMap rewrites PhoneMap
 * from the rows, so the final row order becomes the list order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BrivoRia
{
    /// <summary>
    /// Dialog that edits the contact criteria's PhoneMap in place. Each row pairs a read-only
    /// Outlook phone name with a server name picked from ValrariaPhones. The criteria change only
    /// when SavePhoneMap runs.
    /// </summary>
    public class MaxSyncPhoneMapDlg : Form
    {
        /// <summary>
        /// Criteria object passed in by the caller; the dialog reads PhoneMap and ValrariaPhones
        /// from it, and SavePhoneMap replaces the contents of its PhoneMap.
        /// </summary>
        private MaxSyncContactCriteria   iMaxSyncContactCriteria;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.DataGridView dataGridView;
        private System.Windows.Forms.BindingSource maxPhoneMapEntryBindingSource;
        private System.Windows.Forms.BindingSource maxSyncContactCriteriaBindingSource;
        private System.Windows.Forms.BindingSource maxPhoneNameBindingSource;
        private System.Windows.Forms.BindingSource maxPhoneNameBindingSource1;
        private System.Windows.Forms.Button btnMoveUp;
        private System.Windows.Forms.Button btnMoveDown;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.DataGridViewTextBoxColumn Outlook;
        private System.Windows.Forms.DataGridViewComboBoxColumn Valraria;

        /// <summary>
        /// InitializeComponent must run first, because custermizeStrings and the handler hookups
        /// touch controls that it creates.
        /// </summary>
        public MaxSyncPhoneMapDlg(MaxSyncContactCriteria   ContactCriteria)
        {
            iMaxSyncContactCriteria = ContactCriteria;
            InitializeComponent();
            custermizeStrings();
            dataGridView.SelectionChanged += new System.EventHandler(this.dataGridView_SelectionChanged);
            dataGridView.Validating += new System.ComponentModel.CancelEventHandler(this.dataGridView_Validating);
            // Load Phone Map
            LoadPhoneMap();
        }

        /// <summary>
        /// Compares every row with every other row, so n rows cost n×(n-1) comparisons. Rows with
        /// no server name are skipped, and a null value never equals a set one. The first duplicate
        /// found shows one warning and sets e.Cancel. Because btnCancel has CausesValidation set to
        /// false, pressing Cancel does not run this check.
        /// </summary>
        private void dataGridView_Validating(object sender, CancelEventArgs e)
        {
            // make sure the entered Valraria name is unique in the phone map
            // an alternative way to implement this is to tag a changing event on the combo box
            // but, still, validating is more robust for other paths, which I thought Microsoft
            // should be able to figure out but it didn't, and so I have to check Max Phone name
            // everywhere in every new method I use.
            foreach (DataGridViewRow row in  this.dataGridView.Rows)
            {
                DataGridViewComboBoxCell rowMaxPhoneCell = row.Cells[(int)ColIndex.MaxPhone] as DataGridViewComboBoxCell;
                if (string.IsNullOrEmpty(rowMaxPhoneCell.Value as string))
                    continue; // nothing selected in this row yet

                foreach (DataGridViewRow asRow in this.dataGridView.Rows)
                {
                    // Skips the row itself; without this check, every filled row would match
                    // itself.
                    if (asRow.Index == row.Index)
                        continue;

                    DataGridViewComboBoxCell asMaxPhoneCell = asRow.Cells[(int)ColIndex.MaxPhone] as DataGridViewComboBoxCell;

                    if ((asMaxPhoneCell.Value as string) == (rowMaxPhoneCell.Value as string))
                    {
                        string str = string.Format(UtilitiesResString.ResString("PHONE_DUP_WARN"), (rowMaxPhoneCell.Value as string));
                        MessageBox.Show(str, UtilitiesResString.ResString("VALRARIA_CRM"));
                        e.Cancel = true;
                        return;
                    }
                }
            }
        }

        private void dataGridView_SelectionChanged(object sender, System.EventArgs e) 
        {
            EnableControls();
        }

        /// <summary>
        /// Builds the rows by hand instead of binding. Each combo cell gets its own copy of the
        /// ValrariaPhones items, and cells are added in the grid's column order, Outlook and then
        /// Valraria.
        /// </summary>
        private void LoadPhoneMap()
        {
            // build the phone map
            foreach (MaxPhoneMapEntry phoneCode in this.iMaxSyncContactCriteria.PhoneMap)
            {
                // outlook phone name
                DataGridViewRow row = new DataGridViewRow();
                DataGridViewTextBoxCell outlookPhoneCell = new DataGridViewTextBoxCell();
                outlookPhoneCell.Value = phoneCode.OutlookPhoneName;
                row.Cells.Add(outlookPhoneCell);

                DataGridViewComboBoxCell maxPhoneCell = new DataGridViewComboBoxCell();
                foreach (string phonecode in iMaxSyncContactCriteria.ValrariaPhones)
                {
                    maxPhoneCell.Items.Add(phonecode);
                }
                // The value is set before the list is checked, so a stored name that is missing
                // from ValrariaPhones is still assigned to the cell.
                maxPhoneCell.Value = phoneCode.ValrariaPhoneName;
                // ValueType is taken from the current value, so a null ValrariaPhoneName throws
                // here.
                maxPhoneCell.ValueType = phoneCode.ValrariaPhoneName.GetType();
                row.Cells.Add(maxPhoneCell);
 
                // add the row
                dataGridView.Rows.Add(row);
            }
        }

        /// <summary>
        /// Clears PhoneMap and then appends one entry per grid row, top to bottom. After three rows
        /// are reordered C, A, B, PhoneMap holds them in that order. Unselected combo cells give a
        /// null ValrariaPhoneName.
        /// </summary>
        public void SavePhoneMap()
        {
            this.iMaxSyncContactCriteria.PhoneMap.Clear();
            foreach (DataGridViewRow row in this.dataGridView.Rows)
            {
                DataGridViewTextBoxCell outlookPhoneCell = row.Cells[(int)ColIndex.OutlookPhone] as DataGridViewTextBoxCell;
                DataGridViewComboBoxCell maxPhoneCell = row.Cells[(int)ColIndex.MaxPhone] as DataGridViewComboBoxCell;

                this.iMaxSyncContactCriteria.PhoneMap.Add(
                        new MaxPhoneMapEntry()
                        {
                            ValrariaPhoneName = maxPhoneCell.Value as string,
                            OutlookPhoneName = outlookPhoneCell.Value as string
                        }
                    );
            }
        }

        /// <summary>
        /// Builds a new, detached row with the same Outlook text, combo items, value and value
        /// type. The move handlers insert this copy before they remove the original, so the
        /// original row object cannot be reused.
        /// </summary>
        private DataGridViewRow CreateRowCopy(DataGridViewRow OldRow)
        {
            DataGridViewRow NewRow = new DataGridViewRow();
            DataGridViewTextBoxCell OldOutlookCell = OldRow.Cells[(int)ColIndex.OutlookPhone] as DataGridViewTextBoxCell;
            DataGridViewComboBoxCell OldMaxCell = OldRow.Cells[(int)ColIndex.MaxPhone] as DataGridViewComboBoxCell;

            DataGridViewTextBoxCell NewOutlookCell = new DataGridViewTextBoxCell();
            NewOutlookCell.Value = OldOutlookCell.Value;
            NewRow.Cells.Add(NewOutlookCell);
            DataGridViewComboBoxCell NewMaxCell = new DataGridViewComboBoxCell();
            NewMaxCell.Items.AddRange(OldMaxCell.Items);
            NewMaxCell.Value = OldMaxCell.Value;
            NewMaxCell.ValueType = OldMaxCell.ValueType;
            NewRow.Cells.Add(NewMaxCell);
            return NewRow;
        }

        /// <summary>
        /// For rows 0 to n-1, Up is off on row 0 and Down is off on row n-1. With a single row both
        /// are off, and with no current row both are off.
        /// </summary>
        private void EnableControls()
        {
            btnMoveUp.Enabled = dataGridView.CurrentRow != null && dataGridView.CurrentRow.Index > 0;
            btnMoveDown.Enabled = dataGridView.CurrentRow != null && dataGridView.CurrentRow.Index < dataGridView.Rows.Count - 1;
        }

        /// <summary>
        /// Start from current row i. Inserting the copy at i-1 pushes the current row to i+1, so
        /// Index-2 points at the copy. Removing the original leaves the copy at i-1, and the copy
        /// is then selected.
        /// </summary>
        private void btnMoveUp_Click(object sender, System.EventArgs e)
        {
            if (dataGridView.CurrentRow == null || dataGridView.CurrentRow.Index == 0)
                return;

            dataGridView.Rows.Insert(dataGridView.CurrentRow.Index - 1, CreateRowCopy(dataGridView.CurrentRow));
            DataGridViewRow dr = dataGridView.Rows[dataGridView.CurrentRow.Index - 2];

            dataGridView.Rows.Remove(dataGridView.CurrentRow);

            dataGridView.CurrentCell = dr.Cells[0];
            dr.Selected = true;

            this.EnableControls();
        }

        /// <summary>
        /// Start from current row i. Inserting the copy at i+2 places it below the next row while
        /// the current row stays at i, so Index+2 is the copy. For example, with i=1 the copy goes
        /// to 3 and drops to 2 after row 1 is removed.
        /// </summary>
        private void btnMoveDown_Click(object sender, EventArgs e)
        {
            if (dataGridView.CurrentRow == null || dataGridView.CurrentRow.Index == dataGridView.Rows.Count - 1)
                return;

            dataGridView.Rows.Insert(dataGridView.CurrentRow.Index + 2, CreateRowCopy(dataGridView.CurrentRow));
            DataGridViewRow dr = dataGridView.Rows[dataGridView.CurrentRow.Index + 2];

            dataGridView.Rows.Remove(dataGridView.CurrentRow);
            dataGridView.CurrentCell = dr.Cells[0];
            dr.Selected = true;

            this.EnableControls();
        }

        /// <summary>
        /// Overwrites the designer's default captions and title with resource strings.
        /// </summary>
        void custermizeStrings()
        {
            btnMoveUp.Text = UtilitiesResString.ResString("SYNC_PHONE_MAP_DLG_MOVE_UP");
            btnMoveDown.Text = UtilitiesResString.ResString("SYNC_PHONE_MAP_DLG_MOVE_DOWN");
            btnOk.Text = UtilitiesResString.ResString("GEN_BUTTON_OK");
            btnCancel.Text = UtilitiesResString.ResString("GEN_BUTTON_CANCEL");

            this.Text = UtilitiesResString.ResString("SYNC_PHONE_MAP_DLG_TITLE");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. Users cannot add, delete or resize rows, so the row count always equals
        /// the PhoneMap count. MultiSelect is false, so there is a single CurrentRow. OK and Cancel
        /// close the dialog through their DialogResult values.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MaxSyncPhoneMapDlg));
            this.dataGridView = new System.Windows.Forms.DataGridView();
            this.Outlook = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Valraria = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.maxPhoneNameBindingSource1 = new System.Windows.Forms.BindingSource(this.components);
            this.maxPhoneNameBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.maxPhoneMapEntryBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.maxSyncContactCriteriaBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.btnMoveUp = new System.Windows.Forms.Button();
            this.btnMoveDown = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.maxPhoneNameBindingSource1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.maxPhoneNameBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.maxPhoneMapEntryBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.maxSyncContactCriteriaBindingSource)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridView
            // 
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.AllowUserToResizeColumns = false;
            this.dataGridView.AllowUserToResizeRows = false;
            this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Outlook,
            this.Valraria});
            this.dataGridView.GridColor = System.Drawing.SystemColors.AppWorkspace;
            this.dataGridView.Location = new System.Drawing.Point(12, 12);
            this.dataGridView.MultiSelect = false;
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.Size = new System.Drawing.Size(344, 440);
            this.dataGridView.TabIndex = 0;
            // 
            // Outlook
            // 
            this.Outlook.HeaderText = "Outlook";
            this.Outlook.Name = "Outlook";
            this.Outlook.ReadOnly = true;
            this.Outlook.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.Outlook.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.Outlook.Width = 150;
            // 
            // Valraria
            // 
            this.Valraria.HeaderText = "Valraria";
            this.Valraria.Name = "Valraria";
            this.Valraria.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.Valraria.Width = 150;
            // 
            // btnMoveUp
            // 
            this.btnMoveUp.Location = new System.Drawing.Point(363, 13);
            this.btnMoveUp.Name = "btnMoveUp";
            this.btnMoveUp.Size = new System.Drawing.Size(75, 23);
            this.btnMoveUp.TabIndex = 1;
            this.btnMoveUp.Text = "Move &Up";
            this.btnMoveUp.UseVisualStyleBackColor = true;
            this.btnMoveUp.Click += new System.EventHandler(this.btnMoveUp_Click);
            // 
            // btnMoveDown
            // 
            this.btnMoveDown.Location = new System.Drawing.Point(363, 43);
            this.btnMoveDown.Name = "btnMoveDown";
            this.btnMoveDown.Size = new System.Drawing.Size(75, 23);
            this.btnMoveDown.TabIndex = 2;
            this.btnMoveDown.Text = "Move &Down";
            this.btnMoveDown.UseVisualStyleBackColor = true;
            this.btnMoveDown.Click += new System.EventHandler(this.btnMoveDown_Click);
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(282, 458);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 24);
            this.btnOk.TabIndex = 3;
            this.btnOk.Text = "&OK";
            // 
            // btnCancel
            // 
            this.btnCancel.CausesValidation = false;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(363, 458);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 24);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "&Cancel";
            // 
            // MaxSyncPhoneMapDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(449, 493);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnMoveDown);
            this.Controls.Add(this.btnMoveUp);
            this.Controls.Add(this.dataGridView);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MaxSyncPhoneMapDlg";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "Phone Mapping";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.maxPhoneNameBindingSource1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.maxPhoneNameBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.maxPhoneMapEntryBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.maxSyncContactCriteriaBindingSource)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
