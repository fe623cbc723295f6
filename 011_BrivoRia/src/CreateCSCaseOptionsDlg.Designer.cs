namespace BrivoRia
{
    partial class CreateCSCaseOptionsDlg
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateCSCaseOptionsDlg));
            this.radioButtonNewCandC = new System.Windows.Forms.RadioButton();
            this.radioButtonRelated = new System.Windows.Forms.RadioButton();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.radioButtonCreateCaseForAB = new System.Windows.Forms.RadioButton();
            this.radioButtonSaveEmailToCase = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // radioButtonNewCandC
            // 
            this.radioButtonNewCandC.AutoSize = true;
            this.radioButtonNewCandC.Location = new System.Drawing.Point(12, 12);
            this.radioButtonNewCandC.Name = "radioButtonNewCandC";
            this.radioButtonNewCandC.Size = new System.Drawing.Size(215, 17);
            this.radioButtonNewCandC.TabIndex = 0;
            this.radioButtonNewCandC.TabStop = true;
            this.radioButtonNewCandC.Text = "Create new Valraria Contact and case";
            this.radioButtonNewCandC.UseVisualStyleBackColor = true;
            // 
            // radioButtonRelated
            // 
            this.radioButtonRelated.AutoSize = true;
            this.radioButtonRelated.Location = new System.Drawing.Point(12, 35);
            this.radioButtonRelated.Name = "radioButtonRelated";
            this.radioButtonRelated.Size = new System.Drawing.Size(295, 17);
            this.radioButtonRelated.TabIndex = 1;
            this.radioButtonRelated.TabStop = true;
            this.radioButtonRelated.Text = "Create case for matching Valraria Address Book entries";
            this.radioButtonRelated.UseVisualStyleBackColor = true;
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(292, 108);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 4;
            this.buttonOK.Text = "&OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(373, 108);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 5;
            this.buttonCancel.Text = "&Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // radioButtonCreateCaseForAB
            // 
            this.radioButtonCreateCaseForAB.AutoEllipsis = true;
            this.radioButtonCreateCaseForAB.Location = new System.Drawing.Point(12, 58);
            this.radioButtonCreateCaseForAB.Name = "radioButtonCreateCaseForAB";
            this.radioButtonCreateCaseForAB.Size = new System.Drawing.Size(326, 17);
            this.radioButtonCreateCaseForAB.TabIndex = 2;
            this.radioButtonCreateCaseForAB.TabStop = true;
            this.radioButtonCreateCaseForAB.Text = "Create case for ";
            this.radioButtonCreateCaseForAB.UseMnemonic = false;
            this.radioButtonCreateCaseForAB.UseVisualStyleBackColor = true;
            // 
            // radioButtonSaveEmailToCase
            // 
            this.radioButtonSaveEmailToCase.AutoEllipsis = true;
            this.radioButtonSaveEmailToCase.Location = new System.Drawing.Point(12, 81);
            this.radioButtonSaveEmailToCase.Name = "radioButtonSaveEmailToCase";
            this.radioButtonSaveEmailToCase.Size = new System.Drawing.Size(326, 17);
            this.radioButtonSaveEmailToCase.TabIndex = 3;
            this.radioButtonSaveEmailToCase.TabStop = true;
            this.radioButtonSaveEmailToCase.Text = "Save email to case";
            this.radioButtonSaveEmailToCase.UseMnemonic = false;
            this.radioButtonSaveEmailToCase.UseVisualStyleBackColor = true;
            // 
            // CreateCSCaseOptionsDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(460, 143);
            this.Controls.Add(this.radioButtonSaveEmailToCase);
            this.Controls.Add(this.radioButtonCreateCaseForAB);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.radioButtonRelated);
            this.Controls.Add(this.radioButtonNewCandC);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CreateCSCaseOptionsDlg";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Valraria Customer Service";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        public System.Windows.Forms.RadioButton radioButtonNewCandC;
        public System.Windows.Forms.RadioButton radioButtonRelated;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        public System.Windows.Forms.RadioButton radioButtonCreateCaseForAB;
        public System.Windows.Forms.RadioButton radioButtonSaveEmailToCase;
    }
}
