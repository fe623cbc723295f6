/*
 * Lets the user pick one of the server's address books and sign in to it. The constructor fills a
 * sorted list from two parallel arrays, and Open checks the selection, user ID and password with
 * TalkToServer.VerifyUser. Only on success are the address book name, user ID and password copied
 * into the public fields and the dialog closed with OK, so a caller reads those fields after
 * ShowDialog returns OK. On any failure the returned code becomes a message and the dialog stays
 * open for another try.
 */
namespace BrivoRia
{
	public class AddressBookDlg : System.Windows.Forms.Form
	{
		private TalkToServer m_TalkToServer;

		/// <summary>
		/// Names and DisplayNames are read in step by index, so DisplayNames needs at least as many
		/// entries as Names. Each item shows its display name and carries the name as its Value,
		/// which stays with the item when the list box sorts.
		/// </summary>
		public AddressBookDlg(System.Collections.ArrayList Names, System.Collections.ArrayList DisplayNames)
		{
			InitializeComponent();
			// These run after InitializeComponent so the resource strings replace the texts the
			// designer code sets.
			label1.Text = UtilitiesResString.ResString("AB_DLG_LABEL_AVAILABLE_AB");
			label2.Text = UtilitiesResString.ResString("AB_DLG_LABEL_USER_ID");
			label3.Text = UtilitiesResString.ResString("AB_DLG_LABEL_PASSWORD");
			buttonOpen.Text = UtilitiesResString.ResString("AB_DLG_BUTTON_OPEN");
			buttonCancel.Text = UtilitiesResString.ResString("AB_DLG_BUTTON_CANCEL");

			this.Text = UtilitiesResString.ResString("AB_DLG_TITLE");

			// Enter acts as Open and Escape as Cancel.
			this.AcceptButton = buttonOpen;
			this.CancelButton = buttonCancel;

		
			m_TalkToServer = new TalkToServer();
			for(int i=0; i < Names.Count; i++)
			{
				listBoxAddressBooks.Items.Add(new ComboItem(DisplayNames[i] as string, Names[i] as string));
			}
		}

		public string m_sAddressBook = "";
		public string m_sUID = "";
		public string m_sPWD = "";

		#region Windows Form Designer generated code
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ListBox listBoxAddressBooks;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox textBoxUserID;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox textBoxPassword;
		private System.Windows.Forms.Button buttonOpen;
		private System.Windows.Forms.Button buttonCancel;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.listBoxAddressBooks = new System.Windows.Forms.ListBox();
			this.label2 = new System.Windows.Forms.Label();
			this.textBoxUserID = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.textBoxPassword = new System.Windows.Forms.TextBox();
			this.buttonOpen = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 9);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(127, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "&Available Address Books:";
			// 
			// listBoxAddressBooks
			// 
			this.listBoxAddressBooks.FormattingEnabled = true;
			this.listBoxAddressBooks.Location = new System.Drawing.Point(13, 26);
			this.listBoxAddressBooks.Name = "listBoxAddressBooks";
			this.listBoxAddressBooks.Size = new System.Drawing.Size(201, 173);
			this.listBoxAddressBooks.Sorted = true;
			this.listBoxAddressBooks.TabIndex = 1;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(12, 215);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(46, 13);
			this.label2.TabIndex = 2;
			this.label2.Text = "User &ID:";
			// 
			// textBoxUserID
			// 
			this.textBoxUserID.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
			this.textBoxUserID.Location = new System.Drawing.Point(89, 212);
			this.textBoxUserID.Name = "textBoxUserID";
			this.textBoxUserID.Size = new System.Drawing.Size(206, 20);
			this.textBoxUserID.TabIndex = 3;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(12, 241);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(56, 13);
			this.label3.TabIndex = 4;
			this.label3.Text = "&Password:";
			// 
			// textBoxPassword
			// 
			this.textBoxPassword.Location = new System.Drawing.Point(89, 238);
			this.textBoxPassword.Name = "textBoxPassword";
			this.textBoxPassword.PasswordChar = '*';
			this.textBoxPassword.Size = new System.Drawing.Size(206, 20);
			this.textBoxPassword.TabIndex = 5;
			// 
			// buttonOpen
			// 
			this.buttonOpen.Location = new System.Drawing.Point(220, 26);
			this.buttonOpen.Name = "buttonOpen";
			this.buttonOpen.Size = new System.Drawing.Size(75, 23);
			this.buttonOpen.TabIndex = 6;
			this.buttonOpen.Text = "&Open";
			this.buttonOpen.UseVisualStyleBackColor = true;
			this.buttonOpen.Click += new System.EventHandler(this.buttonOpen_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.Location = new System.Drawing.Point(220, 55);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 7;
			this.buttonCancel.Text = "&Cancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// AddressBookDlg
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(305, 269);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOpen);
			this.Controls.Add(this.textBoxPassword);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.textBoxUserID);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.listBoxAddressBooks);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AddressBookDlg";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Open Address Book";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void buttonOpen_Click(object sender, System.EventArgs e)
		{
			// Error code filled in by VerifyUser on failure; if it is left at 0, the failure is
			// reported as a connectivity problem.
			int e2 = 0;
			if(listBoxAddressBooks.SelectedItem == null)
			{
				System.Windows.Forms.MessageBox.Show(UtilitiesResString.ResString("Verify_NoAddressBook"), UtilitiesResString.ResString("VALRARIA"));
				return;
			}
			// The internal name is taken from Value, not the display text shown in the list.
			string sAB = ((ComboItem)listBoxAddressBooks.SelectedItem).Value;

			// The user ID arrives upper-cased because its text box forces upper case, so m_sUID
			// holds that form too.
			if(m_TalkToServer.VerifyUser(sAB, textBoxUserID.Text, textBoxPassword.Text, ref e2))
			{
				m_sAddressBook = sAB;
				m_sUID = textBoxUserID.Text;		// this bit just in case. Don't think it's necessary
				m_sPWD = textBoxPassword.Text;

				DialogResult = System.Windows.Forms.DialogResult.OK;		// setting dialog result does close it

				ValrariaRights.ResetRights();

				Close();
			}
			else
			{
				string sMessage = "";
				// Codes: 0 connectivity, with the base URL in the message; 1 the address book
				// name; 2 wrong user or password; 3 disabled login; any other value gets a fixed
				// English text.
				switch(e2)
				{
					case 0:
							sMessage = string.Format(UtilitiesResString.ResString("CONNECTIVITY_PROBLEM"), Options.m_sBaseURL);
							break;
					case 1:
							sMessage = string.Format(UtilitiesResString.ResString("AB_NAME_PROBLEM"), sAB);
							break;
					case 2:
							sMessage = UtilitiesResString.ResString("MSG_INVALID_USER_PW");
							break;
					case 3:
							sMessage = UtilitiesResString.ResString("USER_LOGIN_DISABLED");
							break;
					default:
							sMessage = "Unknown error";
							break;
				}
				System.Windows.Forms.MessageBox.Show(sMessage, UtilitiesResString.ResString("VALRARIA"));
			}
		}

		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = System.Windows.Forms.DialogResult.Cancel;		// setting dialog result does close it
			Close();
		}
	}
}
