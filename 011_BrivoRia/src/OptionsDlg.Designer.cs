namespace BrivoRia
{
    partial class OptionsDlg
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionsDlg));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.buttonOAuthLogout = new System.Windows.Forms.Button();
            this.textBoxUserID = new System.Windows.Forms.TextBox();
            this.labelUserID = new System.Windows.Forms.Label();
            this.textBoxWebAccessURL = new System.Windows.Forms.TextBox();
            this.labelWebAccessURL = new System.Windows.Forms.Label();
            this.buttonReAuth = new System.Windows.Forms.Button();
            this.textBoxAddressBook = new System.Windows.Forms.TextBox();
            this.labelAddressBook = new System.Windows.Forms.Label();
            this.comboBoxContactType = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.checkBoxIncludeAttachment = new System.Windows.Forms.CheckBox();
            this.checkBoxConfirmContact = new System.Windows.Forms.CheckBox();
            this.checkBoxConfirmEmail = new System.Windows.Forms.CheckBox();
            this.checkBoxShowAgain = new System.Windows.Forms.CheckBox();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.btnSyncOptions = new System.Windows.Forms.Button();
            this.label5 = new System.Windows.Forms.Label();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.comboBoxCategoryType = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.checkBoxConfirmSending = new System.Windows.Forms.CheckBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.buttonOAuthLogout);
            this.groupBox1.Controls.Add(this.textBoxUserID);
            this.groupBox1.Controls.Add(this.labelUserID);
            this.groupBox1.Controls.Add(this.textBoxWebAccessURL);
            this.groupBox1.Controls.Add(this.labelWebAccessURL);
            this.groupBox1.Controls.Add(this.buttonReAuth);
            this.groupBox1.Controls.Add(this.textBoxAddressBook);
            this.groupBox1.Controls.Add(this.labelAddressBook);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(493, 119);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Valraria settings";
            // 
            // buttonOAuthLogout
            // 
            this.buttonOAuthLogout.Location = new System.Drawing.Point(356, 84);
            this.buttonOAuthLogout.Name = "buttonOAuthLogout";
            this.buttonOAuthLogout.Size = new System.Drawing.Size(125, 22);
            this.buttonOAuthLogout.TabIndex = 5;
            this.buttonOAuthLogout.Text = "&Logout";
            this.buttonOAuthLogout.UseVisualStyleBackColor = true;
            this.buttonOAuthLogout.Visible = false;
            this.buttonOAuthLogout.Click += new System.EventHandler(this.buttonOAuthLogout_Click);
            // 
            // textBoxUserID
            // 
            this.textBoxUserID.Enabled = false;
            this.textBoxUserID.Location = new System.Drawing.Point(111, 54);
            this.textBoxUserID.Name = "textBoxUserID";
            this.textBoxUserID.ReadOnly = true;
            this.textBoxUserID.Size = new System.Drawing.Size(239, 20);
            this.textBoxUserID.TabIndex = 2;
            // 
            // labelUserID
            // 
            this.labelUserID.Location = new System.Drawing.Point(8, 57);
            this.labelUserID.Name = "labelUserID";
            this.labelUserID.Size = new System.Drawing.Size(100, 13);
            this.labelUserID.TabIndex = 9;
            this.labelUserID.Text = "User &ID:";
            this.labelUserID.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // textBoxWebAccessURL
            // 
            this.textBoxWebAccessURL.Enabled = false;
            this.textBoxWebAccessURL.Location = new System.Drawing.Point(112, 23);
            this.textBoxWebAccessURL.Name = "textBoxWebAccessURL";
            this.textBoxWebAccessURL.ReadOnly = true;
            this.textBoxWebAccessURL.Size = new System.Drawing.Size(370, 20);
            this.textBoxWebAccessURL.TabIndex = 1;
            // 
            // labelWebAccessURL
            // 
            this.labelWebAccessURL.Location = new System.Drawing.Point(9, 26);
            this.labelWebAccessURL.Name = "labelWebAccessURL";
            this.labelWebAccessURL.Size = new System.Drawing.Size(100, 13);
            this.labelWebAccessURL.TabIndex = 7;
            this.labelWebAccessURL.Text = "Web Access &URL:";
            this.labelWebAccessURL.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // buttonReAuth
            // 
            this.buttonReAuth.Location = new System.Drawing.Point(356, 53);
            this.buttonReAuth.Name = "buttonReAuth";
            this.buttonReAuth.Size = new System.Drawing.Size(125, 22);
            this.buttonReAuth.TabIndex = 4;
            this.buttonReAuth.Text = "&Re-Authenticate";
            this.buttonReAuth.UseVisualStyleBackColor = true;
            this.buttonReAuth.Click += new System.EventHandler(this.buttonReAuth_Click);
            // 
            // textBoxAddressBook
            // 
            this.textBoxAddressBook.Enabled = false;
            this.textBoxAddressBook.Location = new System.Drawing.Point(111, 85);
            this.textBoxAddressBook.Name = "textBoxAddressBook";
            this.textBoxAddressBook.ReadOnly = true;
            this.textBoxAddressBook.Size = new System.Drawing.Size(239, 20);
            this.textBoxAddressBook.TabIndex = 3;
            // 
            // labelAddressBook
            // 
            this.labelAddressBook.Location = new System.Drawing.Point(8, 88);
            this.labelAddressBook.Name = "labelAddressBook";
            this.labelAddressBook.Size = new System.Drawing.Size(100, 13);
            this.labelAddressBook.TabIndex = 2;
            this.labelAddressBook.Text = "Address Book:";
            this.labelAddressBook.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // comboBoxContactType
            // 
            this.comboBoxContactType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxContactType.FormattingEnabled = true;
            this.comboBoxContactType.Location = new System.Drawing.Point(159, 157);
            this.comboBoxContactType.Name = "comboBoxContactType";
            this.comboBoxContactType.Size = new System.Drawing.Size(212, 21);
            this.comboBoxContactType.TabIndex = 11;
            this.comboBoxContactType.SelectedIndexChanged += new System.EventHandler(this.comboBoxContactType_SelectedIndexChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(8, 160);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(107, 13);
            this.label4.TabIndex = 12;
            this.label4.Text = "Default Contact t&ype:";
            // 
            // checkBoxIncludeAttachment
            // 
            this.checkBoxIncludeAttachment.AutoSize = true;
            this.checkBoxIncludeAttachment.Location = new System.Drawing.Point(11, 24);
            this.checkBoxIncludeAttachment.Name = "checkBoxIncludeAttachment";
            this.checkBoxIncludeAttachment.Size = new System.Drawing.Size(212, 17);
            this.checkBoxIncludeAttachment.TabIndex = 6;
            this.checkBoxIncludeAttachment.Text = "Include attach&ments when saving email";
            this.checkBoxIncludeAttachment.UseVisualStyleBackColor = true;
            // 
            // checkBoxConfirmContact
            // 
            this.checkBoxConfirmContact.AutoSize = true;
            this.checkBoxConfirmContact.Location = new System.Drawing.Point(11, 74);
            this.checkBoxConfirmContact.Name = "checkBoxConfirmContact";
            this.checkBoxConfirmContact.Size = new System.Drawing.Size(171, 17);
            this.checkBoxConfirmContact.TabIndex = 8;
            this.checkBoxConfirmContact.Text = "Confirm when creating Con&tact";
            this.checkBoxConfirmContact.UseVisualStyleBackColor = true;
            this.checkBoxConfirmContact.CheckedChanged += new System.EventHandler(this.checkBoxConfirmContact_CheckedChanged);
            // 
            // checkBoxConfirmEmail
            // 
            this.checkBoxConfirmEmail.AutoSize = true;
            this.checkBoxConfirmEmail.Location = new System.Drawing.Point(11, 49);
            this.checkBoxConfirmEmail.Name = "checkBoxConfirmEmail";
            this.checkBoxConfirmEmail.Size = new System.Drawing.Size(151, 17);
            this.checkBoxConfirmEmail.TabIndex = 7;
            this.checkBoxConfirmEmail.Text = "Confirm when saving &email";
            this.checkBoxConfirmEmail.UseVisualStyleBackColor = true;
            // 
            // checkBoxShowAgain
            // 
            this.checkBoxShowAgain.AutoSize = true;
            this.checkBoxShowAgain.Location = new System.Drawing.Point(13, 447);
            this.checkBoxShowAgain.Name = "checkBoxShowAgain";
            this.checkBoxShowAgain.Size = new System.Drawing.Size(250, 17);
            this.checkBoxShowAgain.TabIndex = 13;
            this.checkBoxShowAgain.Text = "&Show the wizard again each time Outlook starts";
            this.checkBoxShowAgain.UseVisualStyleBackColor = true;
            // 
            // buttonOk
            // 
            this.buttonOk.Location = new System.Drawing.Point(337, 441);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(75, 23);
            this.buttonOk.TabIndex = 14;
            this.buttonOk.Text = "&OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(418, 441);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 15;
            this.buttonCancel.Text = "&Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.btnSyncOptions);
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Location = new System.Drawing.Point(11, 335);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(493, 100);
            this.groupBox2.TabIndex = 2;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Synchronization options";
            // 
            // btnSyncOptions
            // 
            this.btnSyncOptions.Location = new System.Drawing.Point(120, 64);
            this.btnSyncOptions.Name = "btnSyncOptions";
            this.btnSyncOptions.Size = new System.Drawing.Size(212, 23);
            this.btnSyncOptions.TabIndex = 12;
            this.btnSyncOptions.Text = "Synchronization Options...";
            this.btnSyncOptions.UseVisualStyleBackColor = true;
            this.btnSyncOptions.Click += new System.EventHandler(this.btnSyncOptions_Click);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(46, 28);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(387, 26);
            this.label5.TabIndex = 0;
            this.label5.Text = "Configure the options to synchronize appointments, tasks, and contacts between\r\nO" +
    "utlook and Valraria.";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.comboBoxCategoryType);
            this.groupBox3.Controls.Add(this.label6);
            this.groupBox3.Controls.Add(this.checkBoxConfirmSending);
            this.groupBox3.Controls.Add(this.checkBoxIncludeAttachment);
            this.groupBox3.Controls.Add(this.checkBoxConfirmEmail);
            this.groupBox3.Controls.Add(this.checkBoxConfirmContact);
            this.groupBox3.Controls.Add(this.label4);
            this.groupBox3.Controls.Add(this.comboBoxContactType);
            this.groupBox3.Location = new System.Drawing.Point(12, 137);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(493, 192);
            this.groupBox3.TabIndex = 1;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Integration options";
            // 
            // comboBoxCategoryType
            // 
            this.comboBoxCategoryType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxCategoryType.FormattingEnabled = true;
            this.comboBoxCategoryType.Location = new System.Drawing.Point(159, 125);
            this.comboBoxCategoryType.Name = "comboBoxCategoryType";
            this.comboBoxCategoryType.Size = new System.Drawing.Size(212, 21);
            this.comboBoxCategoryType.TabIndex = 10;
            this.comboBoxCategoryType.SelectedIndexChanged += new System.EventHandler(this.comboBoxCategoryType_SelectedIndexChanged);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(8, 128);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(138, 13);
            this.label6.TabIndex = 15;
            this.label6.Text = "Categorize saved emails as:";
            // 
            // checkBoxConfirmSending
            // 
            this.checkBoxConfirmSending.AutoSize = true;
            this.checkBoxConfirmSending.Location = new System.Drawing.Point(11, 99);
            this.checkBoxConfirmSending.Name = "checkBoxConfirmSending";
            this.checkBoxConfirmSending.Size = new System.Drawing.Size(157, 17);
            this.checkBoxConfirmSending.TabIndex = 9;
            this.checkBoxConfirmSending.Text = "Confirm when sending email";
            this.checkBoxConfirmSending.UseVisualStyleBackColor = true;
            this.checkBoxConfirmSending.CheckedChanged += new System.EventHandler(this.checkBoxConfirmSending_CheckedChanged);
            // 
            // OptionsDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(517, 479);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.checkBoxShowAgain);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OptionsDlg";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Valraria Web Access Outlook Integration";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label labelAddressBook;
        private System.Windows.Forms.Button buttonReAuth;
        private System.Windows.Forms.TextBox textBoxAddressBook;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.CheckBox checkBoxIncludeAttachment;
        private System.Windows.Forms.CheckBox checkBoxConfirmContact;
        private System.Windows.Forms.CheckBox checkBoxConfirmEmail;
        private System.Windows.Forms.ComboBox comboBoxContactType;
        private System.Windows.Forms.CheckBox checkBoxShowAgain;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button btnSyncOptions;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.CheckBox checkBoxConfirmSending;
        private System.Windows.Forms.ComboBox comboBoxCategoryType;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox textBoxWebAccessURL;
        private System.Windows.Forms.Label labelWebAccessURL;
        private System.Windows.Forms.TextBox textBoxUserID;
        private System.Windows.Forms.Label labelUserID;
        private System.Windows.Forms.Button buttonOAuthLogout;
    }
}
