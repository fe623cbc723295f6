using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using CyteDor.Data;

namespace CyteDor
{
	/// <summary>A plain dialog: labelled rows of controls above OK and Cancel.</summary>
	public class DialogForm : Form
	{
		/// <summary>
		/// Two columns filled row by row. Each AddRow puts a label in the first column and its
		/// control in the second, so rows appear in call order.
		/// </summary>
		protected readonly TableLayoutPanel m_Rows = new TableLayoutPanel();
		protected readonly Button m_OK = new Button();
		protected readonly Button m_Cancel = new Button();

		/// <summary>
		/// OK and Cancel are created here but not placed. A subclass calls AddButtons after its
		/// last AddRow so the buttons land below every row.
		/// </summary>
		public DialogForm(string caption)
		{
			Text = caption;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterScreen;
			MinimizeBox = MaximizeBox = false;
			AutoSize = true;
			AutoSizeMode = AutoSizeMode.GrowAndShrink;
			m_Rows.ColumnCount = 2;
			m_Rows.AutoSize = true;
			m_Rows.Dock = DockStyle.Fill;
			m_Rows.Padding = new Padding(8);
			Controls.Add(m_Rows);
			m_OK.Text = "OK";
			m_OK.DialogResult = DialogResult.OK;
			m_Cancel.Text = "Cancel";
			m_Cancel.DialogResult = DialogResult.Cancel;
			// Enter clicks OK and Escape clicks Cancel. A subclass that changes either button's
			// DialogResult or Click also changes what those keys do.
			AcceptButton = m_OK;
			CancelButton = m_Cancel;
		}

		protected T AddRow<T>(string label, T control) where T : Control
		{
			// Every control gets this width, including check boxes, radio buttons and list boxes.
			control.Width = 260;
			m_Rows.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
			m_Rows.Controls.Add(control);
			return control;
		}

		/// <summary>
		/// Call this once and last, because controls added to the table afterwards fall below the
		/// buttons.
		/// </summary>
		protected void AddButtons()
		{
			// Right to left, the first control added sits at the right edge, so Cancel is
			// rightmost with OK to its left.
			FlowLayoutPanel buttons = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
			buttons.Controls.Add(m_Cancel);
			buttons.Controls.Add(m_OK);
			m_Rows.Controls.Add(buttons);
			// Spanning both columns keeps the buttons out of the narrow label column.
			m_Rows.SetColumnSpan(buttons, 2);
		}

		/// <summary>A drop-down of the names; the value of the selected one is its key in the dictionary.</summary>
		protected static ComboBox Choice(IEnumerable<string> names, string selected)
		{
			// DropDownList allows only the listed names, never typed text.
			ComboBox box = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
			box.Items.AddRange(names.Cast<object>().ToArray());
			// A null or unlisted name leaves no selection, which the next step replaces with the
			// first name. With no names the box stays empty and SelectedItem is null.
			box.SelectedItem = selected;
			if (box.SelectedIndex < 0 && box.Items.Count > 0)
				box.SelectedIndex = 0;
			return box;
		}
	}

	/// <summary>Asks which client to use when both are running: Yes for Valraria, No for Web Access.</summary>
	public class LastUsedPrompt : DialogForm
	{
		public LastUsedPrompt(string message, string caption, string valraria, string webAccess, string continueText) : base(caption)
		{
			RadioButton win = new RadioButton { Text = valraria, Checked = true };
			RadioButton web = new RadioButton { Text = webAccess };
			AddRow(message, win);
			// Both radio buttons have m_Rows as parent, so they form one group where checking one
			// clears the other. The empty label keeps the second button under the first.
			AddRow("", web);
			m_OK.Text = continueText;
			// With None, the click alone does not close the form. The handler sets Yes or No, and
			// setting DialogResult on a form shown with ShowDialog closes it. Enter goes through
			// the same handler, while Cancel still yields Cancel.
			m_OK.DialogResult = DialogResult.None;
			m_OK.Click += (s, e) => DialogResult = win.Checked ? DialogResult.Yes : DialogResult.No;
			AddButtons();
		}
	}

	/// <summary>Tells that Word needs a newer add-in, with the address to download it from.</summary>
	public class MSWordVersionDownloadDlg : DialogForm
	{
		public MSWordVersionDownloadDlg(string message, string url) : base(message)
		{
			URL_MSWord_Download = url;
			AddRow(message, new LinkLabel { Text = url, AutoSize = true });
			// Only the text changes, so the button still closes with OK, which the caller takes as
			// Download.
			m_OK.Text = "Download";
			AddButtons();
		}

		public string URL_MSWord_Download { get; private set; }
	}

	/// <summary>Asks for the credentials of the server.</summary>
	public class ServerPasswordAsker : DialogForm
	{
		public string m_sUserId = "";
		public string m_sPassword = "";
		public string m_sDomain = "";

		public ServerPasswordAsker() : base("Valraria")
		{
			TextBox user = AddRow("User", new TextBox());
			TextBox password = AddRow("Password", new TextBox { UseSystemPasswordChar = true });
			TextBox domain = AddRow("Domain", new TextBox());
			AddButtons();
			// This runs on every close, whether by OK, Cancel or the close box, so the fields are
			// filled even when the user cancels. Check DialogResult before using them.
			FormClosing += (s, e) => { m_sUserId = user.Text; m_sPassword = password.Text; m_sDomain = domain.Text; };
		}
	}

	/// <summary>Asks for the credentials of the proxy.</summary>
	public class ProxyPasswordAsker : DialogForm
	{
		public string m_sUserId = "";
		public string m_sPassword = "";

		public ProxyPasswordAsker() : base("Proxy")
		{
			TextBox user = AddRow("User", new TextBox());
			TextBox password = AddRow("Password", new TextBox { UseSystemPasswordChar = true });
			AddButtons();
			// As in the server prompt, values are copied on any close, Cancel included.
			FormClosing += (s, e) => { m_sUserId = user.Text; m_sPassword = password.Text; };
		}
	}

	/// <summary>The name, owner, access and category under which the document is saved to Valraria.</summary>
	public class SaveDocumentDlg : DialogForm
	{
		private readonly TextBox m_Name, m_Description;
		private readonly ComboBox m_Owner, m_ReadAccess, m_Category;
		/// <summary>
		/// Each dictionary maps the name shown in a box (the key) to the value the properties
		/// return.
		/// </summary>
		private readonly Dictionary<string, string> m_Owners, m_Accesses, m_Categories;
		private readonly RadioButton m_Selected;

		public SaveDocumentDlg(string docName, Dictionary<string, string> categories, Dictionary<string, string> owners,
			Dictionary<string, string> readAccess, string defaultOwner, string defaultReadAccess, string defaultCategory,
			string currentEntryName, bool enableCurrent, bool enableSelected)
			: base(DataManager.Instance.ResString("BUTTON_SAVE_DOCUMENT"))
		{
			m_Owners = owners;
			m_Accesses = readAccess;
			m_Categories = categories;
			m_Name = AddRow("Name", new TextBox { Text = docName });
			m_Description = AddRow("Description", new TextBox());
			// Shows the name whose value equals the default. With no match, the default pair's Key
			// is null and Choice falls back to the first name. When several names share the value,
			// the first in enumeration order wins.
			m_Owner = AddRow("Owner", Choice(owners.Keys, owners.FirstOrDefault(p => p.Value == defaultOwner).Key));
			m_ReadAccess = AddRow("Read access", Choice(readAccess.Keys, readAccess.FirstOrDefault(p => p.Value == defaultReadAccess).Key));
			m_Category = AddRow("Category", Choice(categories.Keys, categories.FirstOrDefault(p => p.Value == defaultCategory).Key));
			// Current is checked when enabled, otherwise Selected records when enabled, otherwise
			// neither. Both buttons share m_Rows and form one group.
			RadioButton current = AddRow("Save to", new RadioButton { Text = currentEntryName ?? "", Enabled = enableCurrent, Checked = enableCurrent });
			m_Selected = AddRow("", new RadioButton { Text = "Selected records", Enabled = enableSelected, Checked = !enableCurrent && enableSelected });
			AddButtons();
		}

		private static string Value(Dictionary<string, string> options, ComboBox box)
		{
			string name = box.SelectedItem as string;
			// Empty string when nothing is selected or the name is not a key of options.
			return name != null && options.ContainsKey(name) ? options[name] : "";
		}

		public string DocName { get { return m_Name.Text; } set { m_Name.Text = value; } }
		public string DocDescription { get { return m_Description.Text; } set { m_Description.Text = value; } }
		public string DocOwner { get { return Value(m_Owners, m_Owner); } }
		public string DocReadAccess { get { return Value(m_Accesses, m_ReadAccess); } }
		public string DocCategory { get { return Value(m_Categories, m_Category); } }
		public bool IsSelected { get { return m_Selected.Checked; } set { m_Selected.Checked = value; } }
	}

	/// <summary>Picks one of the server's templates.</summary>
	public class SelectTemplateDlg : DialogForm
	{
		private readonly ListBox m_List = new ListBox { DisplayMember = "Name", Height = 160 };

		public SelectTemplateDlg() : base(DataManager.Instance.ResString("TOOLBAR_BUTTON_TEMPLATE"))
		{
			foreach (TemplateData t in DataManager.Instance.GetTemplateList().Values)
				m_List.Items.Add(t);
			if (m_List.Items.Count > 0)
				m_List.SelectedIndex = 0;
			AddRow("Template", m_List);
			AddButtons();
		}

		private TemplateData Selected { get { return m_List.SelectedItem as TemplateData; } }
		public string SeletedTemplateKey { get { return Selected == null ? "" : Selected.Key; } }
		public string SeletedTemplateName { get { return Selected == null ? "" : Selected.Name; } }
	}

	/// <summary>The name, description and access of a new template.</summary>
	public class CreateNewTemplateDlg : DialogForm
	{
		private readonly TextBox m_Name, m_Description;
		private readonly ComboBox m_Full, m_Read;
		/// <summary>
		/// Keyed the other way from SaveDocumentDlg: the key maps to the shown name, so the
		/// properties look up the key by value.
		/// </summary>
		private readonly Dictionary<string, string> m_FullAccess = new Dictionary<string, string>();
		private readonly Dictionary<string, string> m_ReadAccess = new Dictionary<string, string>();

		public CreateNewTemplateDlg() : base(DataManager.Instance.ResString("BUTTON_CREATE_TEMPLATE"))
		{
			Dictionary<string, string> full = m_FullAccess, read = m_ReadAccess;
			DataManager.Instance.GetFullReadAccessList(ref full, ref read);
			m_Name = AddRow("Name", new TextBox());
			m_Description = AddRow("Description", new TextBox());
			m_Full = AddRow("Full access", Choice(m_FullAccess.Values, null));
			m_Read = AddRow("Read access", Choice(m_ReadAccess.Values, null));
			AddButtons();
		}

		private static string Key(Dictionary<string, string> options, ComboBox box)
		{
			// Empty string when nothing is selected or no value matches. If two keys share a name,
			// the first in enumeration order is returned.
			return options.FirstOrDefault(p => p.Value == box.SelectedItem as string).Key ?? "";
		}

		public string TemplateName { get { return m_Name.Text; } set { m_Name.Text = value; } }
		public string Description { get { return m_Description.Text; } set { m_Description.Text = value; } }
		public string FullAccess { get { return Key(m_FullAccess, m_Full); } }
		public string ReadAccess { get { return Key(m_ReadAccess, m_Read); } }
	}

	/// <summary>The label on the sheet where printing starts (1 is the first).</summary>
	public class LabelStartPosDlg : DialogForm
	{
		private readonly NumericUpDown m_Pos;

		public LabelStartPosDlg() : base(DataManager.Instance.ResString("TOOLBAR_BUTTON_PRINT_LABEL_TIP"))
		{
			m_Pos = AddRow("Start at label", new NumericUpDown { Minimum = 1, Maximum = 99, Value = 1 });
			AddButtons();
		}

		/// <summary>
		/// Setting a value outside 1 to 99 throws ArgumentOutOfRangeException.
		/// </summary>
		public int StartPos { get { return (int)m_Pos.Value; } set { m_Pos.Value = value; } }
	}

	/// <summary>The options of printed labels.</summary>
	public class PrintLabelsDlg : DialogForm
	{
		protected readonly CheckBox m_AllCapitals;
		protected readonly TextBox m_FirstLine, m_LogText;
		protected readonly ComboBox m_SecondLine;
		private readonly CheckBox m_StartPos;

		/// <summary>
		/// Chains to the shared constructor, then adds the start-position row and the buttons. The
		/// shared constructor adds no buttons so a subclass can append rows before calling
		/// AddButtons.
		/// </summary>
		public PrintLabelsDlg(int count) : this(count, DataManager.Instance.ResString("TOOLBAR_BUTTON_PRINT_LABEL_TIP"))
		{
			m_StartPos = AddRow("", new CheckBox { Text = "Choose the first label" });
			AddButtons();
		}

		protected PrintLabelsDlg(int count, string caption) : base(caption)
		{
			AddRow("Records", new Label { Text = count.ToString() });
			m_FirstLine = AddRow("First line", new TextBox());
			// The empty entry goes first so no second line can be chosen, and it is the initial
			// selection.
			List<string> fields = DataManager.Instance.EnvelopLabeleMergeFields();
			fields.Insert(0, "");
			m_SecondLine = AddRow("Second line", Choice(fields, ""));
			m_AllCapitals = AddRow("", new CheckBox { Text = "All capitals" });
			m_LogText = AddRow("Note", new TextBox());
		}

		public bool AllCapitals { get { return m_AllCapitals.Checked; } set { m_AllCapitals.Checked = value; } }
		public string FirstLineText { get { return m_FirstLine.Text; } set { m_FirstLine.Text = value; } }
		public string SecondLineFieldName { get { return m_SecondLine.SelectedItem as string ?? ""; } set { m_SecondLine.SelectedItem = value; } }
		public string LogText { get { return m_LogText.Text; } set { m_LogText.Text = value; } }
		public bool CustomizeStartPos { get { return m_StartPos.Checked; } set { m_StartPos.Checked = value; } }
	}

	/// <summary>The options of printed envelopes, with the return address.</summary>
	public class PrintEnvelopesDlg : PrintLabelsDlg
	{
		private readonly TextBox m_Return;

		public PrintEnvelopesDlg(int count, string userAddress) : base(count, DataManager.Instance.ResString("TOOLBAR_BUTTON_PRINT_ENV_TIP"))
		{
			// Added after the shared rows and before AddButtons, so the return address is the last
			// row.
			m_Return = AddRow("Return address", new TextBox { Multiline = true, Height = 60, Text = userAddress });
			AddButtons();
		}

		public string ReturnAddress { get { return m_Return.Text; } set { m_Return.Text = value; } }
	}

	/// <summary>Lists the merge fields of each table; Insert puts the chosen one into the document. Stays open.</summary>
	public class FieldSelectDlg : DialogForm
	{
		private readonly DataManager m_Data;
		private readonly ComboBox m_Table;
		private readonly ListBox m_Fields = new ListBox { Height = 200 };
		private readonly CheckBox m_Link;

		public FieldSelectDlg(DataManager data, bool link) : base(data.ResString("TOOLBAR_BUTTON_INSERT_FIELD"))
		{
			m_Data = data;
			// The field lists must be loaded before the first ShowFields reads them.
			data.LoadAllFields();
			// Choice preselects the first table name, so Table can be parsed when ShowFields first
			// runs.
			m_Table = AddRow("Table", Choice(Enum.GetNames(typeof(mxTable)), null));
			AddRow("Field", m_Fields);
			m_Link = AddRow("", new CheckBox { Text = "Link to the record", Checked = link });
			m_Table.SelectedIndexChanged += (s, e) => ShowFields();
			// The handler was attached after Choice made its selection, so the first list is
			// filled here directly.
			ShowFields();
			m_OK.Text = "Insert";
			// None keeps the dialog open after Insert, so several fields can be inserted in turn.
			m_OK.DialogResult = DialogResult.None;
			m_OK.Click += (s, e) => Insert();
			m_Cancel.Text = "Close";
			// A Cancel DialogResult closes the dialog only when it is shown with ShowDialog. Close
			// also closes it when it is shown modeless.
			m_Cancel.Click += (s, e) => Close();
			AddButtons();
		}

		/// <summary>
		/// Parsing throws when nothing is selected.
		/// </summary>
		private mxTable Table { get { return (mxTable)Enum.Parse(typeof(mxTable), (string)m_Table.SelectedItem); } }

		private void ShowFields()
		{
			// Any table other than clients, users and opportunities shows the case fields.
			ArrayList names = Table == mxTable.tblClients ? m_Data.m_arClientFieldsDisp : Table == mxTable.tblUsers ? m_Data.m_arUserFieldsDisp
				: Table == mxTable.tblOpps ? m_Data.m_arOppFieldsDisp : m_Data.m_arCaseFieldsDisp;
			// Clearing first replaces the previous table's fields, and the field selection is lost
			// on each change.
			m_Fields.Items.Clear();
			m_Fields.Items.AddRange(names.ToArray());
		}

		private void Insert()
		{
			string display = m_Fields.SelectedItem as string;
			if (display != null)
				m_Data.InsertField(m_Data.DisplayNameToFieldName(Table, display), display, m_Link.Checked);
		}
	}
}
