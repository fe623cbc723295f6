namespace BrivoRia
{
    partial class SaveEmail2CSCaseDlg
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SaveEmail2CSCaseDlg));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.gboxDocProperties = new System.Windows.Forms.GroupBox();
            this.richTextBoxDescription = new System.Windows.Forms.RichTextBox();
            this.labelDescription = new System.Windows.Forms.Label();
            this.textBoxName = new System.Windows.Forms.TextBox();
            this.labelName = new System.Windows.Forms.Label();
            this.comboBoxReadAccess = new System.Windows.Forms.ComboBox();
            this.labelReadaccess = new System.Windows.Forms.Label();
            this.labelCategory = new System.Windows.Forms.Label();
            this.comboBoxCategory = new System.Windows.Forms.ComboBox();
            this.labelOwner = new System.Windows.Forms.Label();
            this.comboBoxOwner = new System.Windows.Forms.ComboBox();
            this.chkIncAttach = new System.Windows.Forms.CheckBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.WebBrowserControl = new System.Windows.Forms.WebBrowser();
            this.SearchBtn = new System.Windows.Forms.LinkLabel();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.gboxDocProperties.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.gboxDocProperties);
            this.groupBox1.Controls.Add(this.chkIncAttach);
            this.groupBox1.Controls.Add(this.panel1);
            this.groupBox1.Controls.Add(this.SearchBtn);
            this.groupBox1.Location = new System.Drawing.Point(13, 13);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(675, 467);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "The selected emails will be saved to the following case(s)";
            // 
            // gboxDocProperties
            // 
            this.gboxDocProperties.Controls.Add(this.richTextBoxDescription);
            this.gboxDocProperties.Controls.Add(this.labelDescription);
            this.gboxDocProperties.Controls.Add(this.textBoxName);
            this.gboxDocProperties.Controls.Add(this.labelName);
            this.gboxDocProperties.Controls.Add(this.comboBoxReadAccess);
            this.gboxDocProperties.Controls.Add(this.labelReadaccess);
            this.gboxDocProperties.Controls.Add(this.labelCategory);
            this.gboxDocProperties.Controls.Add(this.comboBoxCategory);
            this.gboxDocProperties.Controls.Add(this.labelOwner);
            this.gboxDocProperties.Controls.Add(this.comboBoxOwner);
            this.gboxDocProperties.Location = new System.Drawing.Point(6, 319);
            this.gboxDocProperties.Name = "gboxDocProperties";
            this.gboxDocProperties.Size = new System.Drawing.Size(662, 140);
            this.gboxDocProperties.TabIndex = 21;
            this.gboxDocProperties.TabStop = false;
            this.gboxDocProperties.Visible = true;
            this.gboxDocProperties.Text = "Document properties";
            // 
            // richTextBoxDescription
            // 
            this.richTextBoxDescription.Location = new System.Drawing.Point(435, 50);
            this.richTextBoxDescription.MaxLength = 7999;
            this.richTextBoxDescription.Name = "richTextBoxDescription";
            this.richTextBoxDescription.Size = new System.Drawing.Size(214, 81);
            this.richTextBoxDescription.TabIndex = 11;
            this.richTextBoxDescription.Text = "";
            // 
            // labelDescription
            // 
            this.labelDescription.Location = new System.Drawing.Point(330, 53);
            this.labelDescription.Name = "labelDescription";
            this.labelDescription.Size = new System.Drawing.Size(103, 18);
            this.labelDescription.TabIndex = 10;
            this.labelDescription.Text = "Description:";
            this.labelDescription.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // textBoxName
            // 
            this.textBoxName.Location = new System.Drawing.Point(122, 20);
            this.textBoxName.Name = "textBoxName";
            this.textBoxName.Size = new System.Drawing.Size(527, 20);
            this.textBoxName.TabIndex = 9;
            // 
            // labelName
            // 
            this.labelName.Location = new System.Drawing.Point(6, 23);
            this.labelName.Name = "labelName";
            this.labelName.Size = new System.Drawing.Size(113, 18);
            this.labelName.TabIndex = 7;
            this.labelName.Text = "Name:";
            this.labelName.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // comboBoxReadAccess
            // 
            this.comboBoxReadAccess.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxReadAccess.FormattingEnabled = true;
            this.comboBoxReadAccess.Location = new System.Drawing.Point(122, 110);
            this.comboBoxReadAccess.Name = "comboBoxReadAccess";
            this.comboBoxReadAccess.Size = new System.Drawing.Size(205, 21);
            this.comboBoxReadAccess.TabIndex = 5;
            this.comboBoxReadAccess.SelectedIndexChanged += new System.EventHandler(this.comboBoxReadAccess_SelectedIndexChanged);
            // 
            // labelReadaccess
            // 
            this.labelReadaccess.Location = new System.Drawing.Point(6, 113);
            this.labelReadaccess.Name = "labelReadaccess";
            this.labelReadaccess.Size = new System.Drawing.Size(113, 18);
            this.labelReadaccess.TabIndex = 4;
            this.labelReadaccess.Text = "Read access:";
            this.labelReadaccess.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelCategory
            // 
            this.labelCategory.Location = new System.Drawing.Point(6, 53);
            this.labelCategory.Name = "labelCategory";
            this.labelCategory.Size = new System.Drawing.Size(113, 18);
            this.labelCategory.TabIndex = 3;
            this.labelCategory.Text = "Category:";
            this.labelCategory.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // comboBoxCategory
            // 
            this.comboBoxCategory.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxCategory.FormattingEnabled = true;
            this.comboBoxCategory.Location = new System.Drawing.Point(122, 50);
            this.comboBoxCategory.Name = "comboBoxCategory";
            this.comboBoxCategory.Size = new System.Drawing.Size(205, 21);
            this.comboBoxCategory.TabIndex = 2;
            this.comboBoxCategory.SelectedIndexChanged += new System.EventHandler(this.comboBoxCategory_SelectedIndexChanged);
            // 
            // labelOwner
            // 
            this.labelOwner.Location = new System.Drawing.Point(6, 83);
            this.labelOwner.Name = "labelOwner";
            this.labelOwner.Size = new System.Drawing.Size(113, 18);
            this.labelOwner.TabIndex = 1;
            this.labelOwner.Text = "Full access:";
            this.labelOwner.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // comboBoxOwner
            // 
            this.comboBoxOwner.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxOwner.FormattingEnabled = true;
            this.comboBoxOwner.Location = new System.Drawing.Point(122, 80);
            this.comboBoxOwner.Name = "comboBoxOwner";
            this.comboBoxOwner.Size = new System.Drawing.Size(205, 21);
            this.comboBoxOwner.TabIndex = 0;
            this.comboBoxOwner.SelectedIndexChanged += new System.EventHandler(this.comboBoxOwner_SelectedIndexChanged);
            // 
            // chkIncAttach
            // 
            this.chkIncAttach.AutoSize = true;
            this.chkIncAttach.Location = new System.Drawing.Point(16, 299);
            this.chkIncAttach.Name = "chkIncAttach";
            this.chkIncAttach.Size = new System.Drawing.Size(80, 17);
            this.chkIncAttach.TabIndex = 4;
            this.chkIncAttach.Text = "checkBox1";
            this.chkIncAttach.UseVisualStyleBackColor = true;
            this.chkIncAttach.CheckedChanged += new System.EventHandler(this.chkIncAttach_CheckedChanged);
            // 
            // panel1
            // 
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.WebBrowserControl);
            this.panel1.Location = new System.Drawing.Point(6, 19);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(663, 272);
            this.panel1.TabIndex = 3;
            // 
            // WebBrowserControl
            // 
            this.WebBrowserControl.AllowWebBrowserDrop = false;
            this.WebBrowserControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.WebBrowserControl.IsWebBrowserContextMenuEnabled = false;
            this.WebBrowserControl.Location = new System.Drawing.Point(0, 0);
            this.WebBrowserControl.MinimumSize = new System.Drawing.Size(20, 20);
            this.WebBrowserControl.Name = "WebBrowserControl";
            this.WebBrowserControl.Size = new System.Drawing.Size(661, 270);
            this.WebBrowserControl.TabIndex = 0;
            this.WebBrowserControl.WebBrowserShortcutsEnabled = false;
            // 
            // SearchBtn
            // 
            this.SearchBtn.Location = new System.Drawing.Point(362, 303);
            this.SearchBtn.Name = "SearchBtn";
            this.SearchBtn.Size = new System.Drawing.Size(307, 13);
            this.SearchBtn.TabIndex = 2;
            this.SearchBtn.TabStop = true;
            this.SearchBtn.Text = "Search cases";
            this.SearchBtn.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.SearchBtn.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.SearchBtn_LinkClicked);
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(526, 486);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 24);
            this.btnOk.TabIndex = 20;
            this.btnOk.Text = "&OK";
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(606, 486);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 24);
            this.btnCancel.TabIndex = 21;
            this.btnCancel.Text = "&Cancel";
            // 
            // SaveEmail2CSCaseDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(700, 522);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SaveEmail2CSCaseDlg";
            this.Text = "Save Email to Valraria Case";
            this.Load += new System.EventHandler(this.SaveEmail2CSCaseDlg_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.gboxDocProperties.ResumeLayout(false);
            this.gboxDocProperties.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.WebBrowser WebBrowserControl;
        private System.Windows.Forms.LinkLabel SearchBtn;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.CheckBox chkIncAttach;
        private System.Windows.Forms.GroupBox gboxDocProperties;
        private System.Windows.Forms.Label labelCategory;
        private System.Windows.Forms.ComboBox comboBoxCategory;
        private System.Windows.Forms.Label labelOwner;
        private System.Windows.Forms.ComboBox comboBoxOwner;
        private System.Windows.Forms.ComboBox comboBoxReadAccess;
        private System.Windows.Forms.Label labelReadaccess;
        private System.Windows.Forms.Label labelName;
        private System.Windows.Forms.TextBox textBoxName;
        private System.Windows.Forms.Label labelDescription;
        private System.Windows.Forms.RichTextBox richTextBoxDescription;
    }
}
