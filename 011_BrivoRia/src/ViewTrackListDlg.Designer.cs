namespace BrivoRia
{
    partial class ViewTrackListDlg
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ViewTrackListDlg));
            this.btnClose = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.emailTrackingListView = new System.Windows.Forms.ListView();
            this.remove = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // btnClose
            // 
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.Location = new System.Drawing.Point(453, 384);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 24);
            this.btnClose.TabIndex = 4;
            this.btnClose.Text = "&Close";
            this.btnClose.Click += new System.EventHandler(this.buttonClose_Click);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(20, 21);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(508, 26);
            this.label1.TabIndex = 5;
            this.label1.Text = "The messages sent to or from the following email addresses are being tracked and saved to Address Book entries in Valraria.";
            // 
            // emailTrackingListView
            // 
            this.emailTrackingListView.CheckBoxes = true;
            this.emailTrackingListView.GridLines = false;
            this.emailTrackingListView.Location = new System.Drawing.Point(23, 50);
            this.emailTrackingListView.Name = "emailTrackingListView";
            this.emailTrackingListView.OwnerDraw = true;
            this.emailTrackingListView.Size = new System.Drawing.Size(505, 328);
            this.emailTrackingListView.TabIndex = 6;
            this.emailTrackingListView.UseCompatibleStateImageBehavior = false;
            this.emailTrackingListView.View = System.Windows.Forms.View.Details;
            this.emailTrackingListView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.emailTrackingListView_ColumnClick);
            this.emailTrackingListView.DrawColumnHeader += new System.Windows.Forms.DrawListViewColumnHeaderEventHandler(this.emailTrackingListView_DrawColumnHeader);
            this.emailTrackingListView.DrawItem += new System.Windows.Forms.DrawListViewItemEventHandler(this.emailTrackingListView_DrawItem);
            this.emailTrackingListView.DrawSubItem += new System.Windows.Forms.DrawListViewSubItemEventHandler(this.emailTrackingListView_DrawSubItem);
            // 
            // remove
            // 
            this.remove.Location = new System.Drawing.Point(23, 384);
            this.remove.Name = "remove";
            this.remove.Size = new System.Drawing.Size(75, 23);
            this.remove.TabIndex = 7;
            this.remove.Text = "Remove";
            this.remove.UseVisualStyleBackColor = true;
            this.remove.Click += new System.EventHandler(this.remove_Click);
            // 
            // ViewTrackListDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(551, 420);
            this.Controls.Add(this.remove);
            this.Controls.Add(this.emailTrackingListView);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnClose);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ViewTrackListDlg";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "Email Tracking List";
            this.Load += new System.EventHandler(this.ViewTrackListDlg_Load);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ListView emailTrackingListView;
        private System.Windows.Forms.Button remove;
    }
}
