/*
 * Lets the user choose which entries of a PCItemSet are set, in a sorted checked list with a
 * read-only summary of the checked entries beside it. The list holds the same PCItem objects as
 * the set. OK writes the checked state back into them through Save, and Cancel leaves them
 * unchanged.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace BrivoRia
{
	/// <summary>
	/// Summary description for CreateCSProductSelectDlg.
	/// </summary>
	public partial class CreateCSProductSelectDlg : System.Windows.Forms.Form
	{

		public CreateCSProductSelectDlg(PCItemSet items, bool IsProducts, string FieldDisplayName)
		{
			// Required for Windows Form Designer support.
			InitializeComponent();

			// Use text as defined in the string resource.
			custermizeStrings();

			// OK and cacel buttons.
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;

			m_items = items;

			Load2();

			// Resource strings are applied first, so SetHeaders can replace the default title. The
			// list is filled before UpdateRightPane reads its checked items.
			SetHeaders(IsProducts, FieldDisplayName);
			UpdateRightPane();
		}

		private void SetHeaders(bool IsProducts, string FieldDisplayName)
		{
			textBoxWhat.Text = Utilities.EncodeDisplayString(FieldDisplayName);

			if (!IsProducts)
			{
				Text = UtilitiesResString.ResString("CS_SELECT_VALUES_FOR_CATEGORIES"); 
			}
		}

		private void Load2()
		{

			// Show relevant items in the left pane.
			checkedListBoxAvailableVals.Sorted = true;
			for (int i = 0; i < m_items.Items.Count; i++)
			{
				PCItem item = m_items.Items[i] as PCItem;

				// An entry starts checked when its item's Value is true. Sorted is already on, so
				// entries are ordered by display text rather than by their index in the set.
				checkedListBoxAvailableVals.Items.Add(item, item.Value);
			}
		}

		/// <summary>
		/// Resets every item to false, then sets true only on the entries still checked, so
		/// unchecking an entry clears its Value in the caller's set.
		/// </summary>
		private void Save()
		{
			int i;

			// Clear all values.
			for (i = 0; i < m_items.Items.Count; i++)
			{
				PCItem item = m_items.Items[i] as PCItem;

				item.Value = false;

			}

			for (i = 0; i < checkedListBoxAvailableVals.CheckedItems.Count; i++)
			{
				PCItem item = checkedListBoxAvailableVals.CheckedItems[i] as PCItem;
				item.Value = true;
			}
		}

		/// <summary>
		/// Rebuilds the summary from scratch, one checked item per line: with A and B checked the
		/// text is A, a line break, then B; with none checked it is empty.
		/// </summary>
		private void UpdateRightPane()
		{
			int i;
			string strSelVals;

			strSelVals = "";
			for (i = 0; i < checkedListBoxAvailableVals.CheckedItems.Count; i++)
			{
				PCItem item = checkedListBoxAvailableVals.CheckedItems[i] as PCItem;

				if (strSelVals.Length > 0)
				{
					strSelVals += "\r\n";
				}
				strSelVals += item.ToString();
			} 

			textBoxSelectedVals.Text = strSelVals;
		}

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			Save();
			DialogResult = DialogResult.OK;
			Close();
  		}

		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
   		}

		/// <summary>
		/// Runs after each mouse or key release on the list, so the summary follows checks made
		/// either way.
		/// </summary>
		private void checkedListBoxAvailableVals_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			UpdateRightPane();
		}

		private void checkedListBoxAvailableVals_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			UpdateRightPane();
		}

		private void custermizeStrings()
		{
			label1.Text = UtilitiesResString.ResString("CREATE_CASE_PRODUCT_SELECT_DLG_LABEL_FIELD_NAME");
			label2.Text = UtilitiesResString.ResString("CREATE_CASE_PRODUCT_SELECT_DLG_LABEL_DESCRP");
			label3.Text = UtilitiesResString.ResString("CREATE_CASE_PRODUCT_SELECT_DLG_LABEL_AVAILABLE_VALUE");
			label4.Text = UtilitiesResString.ResString("CREATE_CASE_PRODUCT_SELECT_DLG_LABEL_SELECT_VALUE");
			buttonOK.Text = UtilitiesResString.ResString("GEN_BUTTON_OK");
			buttonCancel.Text = UtilitiesResString.ResString("GEN_BUTTON_CANCEL");
			Text = UtilitiesResString.ResString("CREATE_CASE_PRODUCT_SELECT_DLG_TITLE");
		}

        private PCItemSet m_items;
	}
}		
