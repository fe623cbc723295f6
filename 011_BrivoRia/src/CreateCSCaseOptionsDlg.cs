using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace BrivoRia
{
	/// <summary>
	/// Summary description for CreateCSCaseOptionsDlg.
	/// </summary>
	public partial class CreateCSCaseOptionsDlg : System.Windows.Forms.Form
	{
		/// <summary>
		/// Set by GetSelectedEntries during construction; the caller reads these fields after the
		/// dialog closes.
		/// </summary>
		public string sSelectedCSCaseKey;
		public string sSelectedCSCaseSubject;
		public ValrariaContact SelectedABEntry;

		public CreateCSCaseOptionsDlg()
		{
			// Required for Windows Form Designer support.
			InitializeComponent();

			// Use text as defined in the string resource.
			custermizeStrings();

			// Find out what is selected and hence what to do.
			GetSelectedEntries();
			// GetSelectedEntries must run before this check, because it is what fills
			// SelectedABEntry and sSelectedCSCaseSubject.
			if (SelectedABEntry != null)
			{
				string strName = SelectedABEntry.DisplayName;
				// A non-empty company name takes priority over the display name in the option
				// text.
				if (0 < SelectedABEntry.CompanyName.Length)
				{
					strName = SelectedABEntry.CompanyName;
				}
				radioButtonCreateCaseForAB.Text = string.Format(UtilitiesResString.ResString("RADIO_AB_ENTRY_AVAILABLE"), strName);
			}
			else
			{
				radioButtonCreateCaseForAB.Text = UtilitiesResString.ResString("RADIO_AB_ENTRY_NOT_AVAILABLE");
				radioButtonCreateCaseForAB.Enabled = false;
			}
			// The subject is set only when the key search returned a match, so a non-null subject
			// means the case was found on the server.
			if (sSelectedCSCaseSubject != null)
			{
				radioButtonSaveEmailToCase.Text = string.Format(UtilitiesResString.ResString("RADIO_CS_CASE_AVAILABLE"), sSelectedCSCaseSubject);
			}
			else
			{
				// The subject is null here, so the format argument adds nothing to the resource
				// text.
				radioButtonSaveEmailToCase.Text = string.Format(UtilitiesResString.ResString("RADIO_CS_CASE_NOT_AVAILABLE"), sSelectedCSCaseSubject);
				radioButtonSaveEmailToCase.Enabled = false;
			}

			// OK and cacel buttons.
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
		}

		#region "Checking what is selected"

		/// <summary>
		/// Fills the selected case and address book entry from the browser's current record. If
		/// nothing is selected, or the browser is not loaded, both stay null.
		/// </summary>
		private void GetSelectedEntries()
		{
			string sId = "";
			string sType;
			string sMessageFormat;
			string sABEntryKey = "";
			
			Logger.Enter("GetSelectedEntries");

			// Get currently selected object. 
			// Browser may not be loaded and in this case we'll find out that no selection exists.
			sId = TalkToBrowser.GetCurrentRecordId(out sMessageFormat, out sType);
			Logger.Log("Selected entry: (" + sId + ", " + sType + ")");
			// Both id and type must be non-empty; otherwise no server call is made.
			if (sId.Length > 0 && sType.Length > 0)
			{
				ArrayList alItems = new ArrayList();
				ArrayList alCtcts = new ArrayList();
				ArrayList alVals = new ArrayList();
				ArrayList alSettings = new ArrayList();
				ArrayList alAux = new ArrayList();
				ArrayList alScripts = new ArrayList();

				// Connect to the server. 
				TalkToServer ttsrv = new TalkToServer();

				if (sType == "cs")
				{
					// Check whether this specific case exist. 
					// To find this out, search for it.
					sSelectedCSCaseKey = sId;

					TalkToServer.SearchCSCasesHow howSearch = TalkToServer.SearchCSCasesHow.ByKey;

					alItems.Add(sSelectedCSCaseKey);
					// The result lists are passed by ref and filled in parallel, so index 0 of
					// each list belongs to the same case.
					ttsrv.SearchCSCases(howSearch, alItems, ref alVals /*strKey*/, ref alSettings /*strSubject*/, ref alAux /*strKeyword*/, ref alScripts);
					if (0 < alSettings.Count)
					{
						sSelectedCSCaseSubject = (string)alSettings[0];
						// The key is replaced with the server's value for the match.
						sSelectedCSCaseKey = (string)alVals[0];
					}

					// The lists are reused for the next server calls, so they must be emptied
					// first or stale entries would be read at index 0.
					alItems.Clear();
					alVals.Clear();
					alSettings.Clear();
					alAux.Clear();
					alScripts.Clear();
				}

				// Check whether the selection has an account.
				if (sType == "ab")
				{
					// An address book record is its own entry; any other type, including a case,
					// is resolved through its parent key.
					sABEntryKey = sId;
				}
				else
				{
					// Get the key of the Address Book entry the selected record belongs to.
					alItems.Add(sId);
					ttsrv.GetParentKeys(alItems, ref alVals);
					// If there is no parent, sABEntryKey stays empty and the contact search is
					// skipped.
					if (0 < alVals.Count)
					{
						string strKey;
						strKey = (string)alVals[0];
						sABEntryKey = strKey;
					}

					alItems.Clear();
					alVals.Clear();
				}

				// Find a matching Valraria Contact.
				if (0 < sABEntryKey.Length)
				{
					TalkToServer.SearchClientsHow howSearch = TalkToServer.SearchClientsHow.ByKey;

					alItems.Add(sABEntryKey);
					ttsrv.SearchClients(false /*fPhoneSearch*/, false /*fBroadenSearch*/, howSearch, alItems, ref alCtcts);
					if (0 < alCtcts.Count)
					{
						// Only the first match is used.
						SelectedABEntry = (ValrariaContact)alCtcts[0];
					}

					alItems.Clear();
					alCtcts.Clear();
				}
			}

			Logger.Leave("GetSelectedEntries");
		}

		#endregion

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.OK;
			Close();
		}

		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		private void custermizeStrings()
		{
			radioButtonNewCandC.Text = UtilitiesResString.ResString("CREATE_CASE_OPTIONS_DLG_NEW_CONTACT_CASE");
			radioButtonRelated.Text = UtilitiesResString.ResString("CREATE_CASE_OPTIONS_DLG_CASE_MATCH_VALRARIA");
			buttonOK.Text = UtilitiesResString.ResString("GEN_BUTTON_OK");
			buttonCancel.Text = UtilitiesResString.ResString("GEN_BUTTON_CANCEL");
			radioButtonCreateCaseForAB.Text = UtilitiesResString.ResString("CREATE_CASE_OPTIONS_DLG_CREATE_CASE_FOR");
			radioButtonSaveEmailToCase.Text = UtilitiesResString.ResString("CREATE_CASE_OPTIONS_DLG_SAVE_EMAIL_TO_CASE");
			Text = UtilitiesResString.ResString("CREATE_CASE_OPTIONS_DLG_TITLE");
		}
	}
}
