/*
 * Connects a Word add-in to one of two record clients, WIN or WEB, reaching field data mostly
 * through TalkToBrowser for WIN and TalkToServer for WEB, and merges record data into documents,
 * previews, printouts, labels and envelopes. ClientIsRunning settles the client once, after which
 * field lists are loaded per table, with long names hash-shortened and mapped back on lookup.
 * Merge fields live in a document as string custom properties shown by DOCPROPERTY fields, and
 * UpdateAllFields fills them through Aspose.Words, drops lines left empty and unlinks the fields.
 * Each preview file is keyed to an unmerged clone of its source so other records re-merge from it.
 * Labels and envelopes use Word's mail merge over temporary CSV files, or fill server-formatted
 * addresses in directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Resources;
using System.Xml;
using System.Text;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using Microsoft.Office.Interop.Word;


[assembly: System.Resources.NeutralResourcesLanguageAttribute("en-US")]
namespace CyteDor.Data
{
	/// <summary>
	/// Summary description for DataManager.
	/// </summary>
	public class DataManager
	{
		/// <summary>
		/// Temp file markers: the names built below end in or contain these, so PreviewMode,
		/// MergeMode, LabeEnvelopeMode and SaveDocument can recognise or clean up these files by
		/// name alone.
		/// </summary>
		public const string MAX_TEMPDOC_EXT = ".valraria.doc";
		/// <summary>
		/// MAX_TEMPDOCX plus ".docx" is the wildcard SaveDocument uses to delete leftover merged
		/// uploads; MAX_TEMPDOCX_EXT is that same stem with the extension already attached,
		/// appended to fresh temp names when those uploads are written.
		/// </summary>
		public const string MAX_TEMPDOCX = ".valraria_temp";
		public const string MAX_TEMPDOCX_EXT = ".valraria_temp.docx";
		/// <summary>
		/// Inserted by GeneratePreviewDocName between the source's base name and a temp stem;
		/// PreviewMode tests for it, and MovePreviousNext deletes every temp-folder .docx whose
		/// name contains it.
		/// </summary>
		public const string MAX_TEMPDOCX_PREVIEW = "_Valraria_Preview_";
		public const string MAX_TEMPDOCX_LABEL_ENVELOPE_EXT = ".valraria_label_envelope.docx";
		/// <summary>
		/// A document whose full name contains this prefix counts as merged for both PreviewMode
		/// and MergeMode, and GeneratePreviewDocName strips it, along with any brackets, when
		/// deriving a base name.
		/// </summary>
		public const string MAX_TEMPDOCX_MERGE = "Valraria_Document_Merge_";
		/// <summary>
		/// GetTemplateDocData names downloaded templates with this prefix followed by the template
		/// name in brackets; GeneratePreviewDocName removes the prefix and the brackets again.
		/// </summary>
		public const string MAX_TEMPDOCX_TEMPLATE = "Valraria Document Template ";
		/// <summary>
		/// Pseudo field id used as the column name for the fixed first-line text in label and
		/// envelope data sources; AddPrintField passes it through instead of resolving it as a
		/// display name.
		/// </summary>
		private const string FIRST_LINE_TEXT = "MAIL_LABELFIRST_LINE_TEXT";
		/// <summary>
		/// Name of the string custom property that MergeDocABEntryKey reads to get the record id
		/// stored in a merge document.
		/// </summary>
		private const string MAX_MERGE_AB_ENTRY_KEY = "MaxMergeDocABEntryKey";
		/// <summary>
		/// Written into a custom property whose field came back empty; after UpdateFields,
		/// GenerateAsposeDocument searches for this text to drop empty paragraphs and blank runs,
		/// so a real value equal to it would be treated as empty.
		/// </summary>
		private const string MAX_EMPTY_FIELD = "MaxWordAddinSpecialEmptyField";

		// field names list -- attempts to reduce field names in documents to 255 chars or below.
		public ArrayList m_arClientFields;
		/// <summary>
		/// Each of the four name lists is paired by index with its Disp list: GetFieldNameList adds
		/// a name and its friendly name together, and DisplayNameToFieldName and LoadAllFields rely
		/// on the same index meaning the same field.
		/// </summary>
		public ArrayList m_arUserFields;
		public ArrayList m_arOppFields;
		public ArrayList m_arCaseFields;
		public ArrayList m_arClientFieldsDisp;
		public ArrayList m_arUserFieldsDisp;
		public ArrayList m_arOppFieldsDisp;
		public ArrayList m_arCaseFieldsDisp;
		/// <summary>
		/// Names of the fields in the last merged document, filled by GetFieldNamesAndValues and
		/// paired by index with the values list that is passed alongside it.
		/// </summary>
		private ArrayList m_FieldNames;
		/// <summary>
		/// Maps each shortened field name to its friendly name across all four tables.
		/// LoadAllFields builds it once, and when two tables list the same name, the first table
		/// keeps it.
		/// </summary>
		private Dictionary<string, string> reverseLookup;
		// to lengthen the hashed shorten names
		private Dictionary<string, string> reverseHash;
		/// <summary>
		/// Created on first use by SHA1HashCode and reused for every later hash.
		/// </summary>
		private SHA1CryptoServiceProvider cryptoTransformSHA1;
		// the composite addressing code mapping for Naming and Address fields
		// key -- Valraria address field names; value -- Microsoft Word Mail Merge Filed Names
		private Dictionary<string, string> AddressNameCodes = new Dictionary<string, string>();
		/// <summary>
		/// Maps each preview file path to a clone of the unmerged document it came from, so that
		/// UpdateAllFields in preview mode re-merges the original field layout instead of the
		/// already-filled preview.
		/// </summary>
		private Dictionary<string, Aspose.Words.Document> AsposeWordMapping = new Dictionary<string, Aspose.Words.Document>();
		// for Aspose Word Document Vendor temp file.
		
		/// <summary>
		/// indicates whether we are linking the document to max or not.
		/// </summary>
		private bool m_bLink;
		/// <summary>
		/// Holds the last result of PreviewMode or MergeMode; GetTemplateDocData reads this cached
		/// value rather than checking the active document again.
		/// </summary>
		private bool isPreviewMode = false;

		private TalkToServer m_TalkToServer;
		private TalkToBrowser m_TalkToBrowser;
		/// <summary>
		/// Stays NOTSET until ClientIsRunning picks WIN or WEB; most calls below branch on it to
		/// choose between TalkToServer and TalkToBrowser.
		/// </summary>
		private TalkToBrowser.CLIENT m_client = TalkToBrowser.CLIENT.NOTSET;

		/// <summary>
		/// The single shared instance, created lazily by Instance; the constructor is private, so
		/// every caller goes through that property.
		/// </summary>
		private static DataManager m_instance = null;
		/// <summary>
		/// Starts with empty field lists and subscribes to Word window activation so the field
		/// selector follows Word's focus; Connect.m_Application must already exist when Instance is
		/// first read.
		/// </summary>
		private DataManager()
		{
			m_arClientFields = new ArrayList();
			m_arUserFields = new ArrayList();
			m_arOppFields = new ArrayList();
			m_arCaseFields = new ArrayList();
			m_arClientFieldsDisp = new ArrayList();
			m_arUserFieldsDisp = new ArrayList();
			m_arOppFieldsDisp = new ArrayList();
			m_arCaseFieldsDisp = new ArrayList();
			m_FieldNames = new ArrayList();
			m_EmptyMergeFields = new Dictionary<string, string>();
			m_AddressMergeFields = new Dictionary<string, string>();
			m_SkipMergeFields = new Dictionary<string, string>();
			m_TalkToServer = new TalkToServer();
			m_TalkToBrowser = new TalkToBrowser();
			Connect.m_Application.WindowActivate += new ApplicationEvents4_WindowActivateEventHandler(m_Application_WindowActivate);
			Connect.m_Application.WindowDeactivate += new ApplicationEvents4_WindowDeactivateEventHandler(m_Application_WindowDeactivate);
		}

		/// <summary>
		/// Creates the instance on first read and applies the Aspose.Words license file once at
		/// that point; a licensing failure is only written to the console, and the instance is
		/// still returned.
		/// </summary>
		public static DataManager Instance
		{
			get
			{
				if( m_instance == null )
				{
					m_instance = new DataManager( );

					// set the license for Aponse usage
					Aspose.Words.License license = new Aspose.Words.License();
					try
					{
						license.SetLicense("Aspose.Words.lic");
					}
					catch (Exception ex)
					{
						Console.WriteLine("There was an error setting the license: " + ex.Message);
					}
				}
				return m_instance;
			}
		}

		/// <summary>
		/// Initialize the composite addressing code mapping for Naming and Address fields
		/// </summary>
		private void CreateAddressMergerFields(string strAddressFormatXml)
		{
			// Parses each EnvelopeFormat element under WordAddonConfigs, whose Code and value
			// attributes hold matching lists of {token} items: Code tokens are field ids and value
			// tokens are display names. Because AddressNameCodes is cleared first, a format with
			// no usable elements leaves it empty.
			AddressNameCodes.Clear();

			System.Xml.XmlDocument XDD = new System.Xml.XmlDocument();
			XDD.LoadXml(strAddressFormatXml);

			// key -- Address Fields; value -- Naming Fields.
			Dictionary<string, string> tempDict = new Dictionary<string, string>();
			foreach (System.Xml.XmlNode node in XDD.ChildNodes)
			{
				if (node.Name == "WordAddonConfigs")
				{
					foreach (System.Xml.XmlNode childNode in node.ChildNodes)
					{
						if (childNode.Name == "EnvelopeFormat")
						{
							// Matches each {...} group non-greedily, with group 1 holding the text
							// inside; for example Code "{C.City}{C.StateProvince}" yields C.City
							// and C.StateProvince.
							string regTest = "\\{(.*?)\\}";
							foreach (System.Xml.XmlNode eNode in childNode.ChildNodes)
							{
								// Every child element must carry both attributes; if one is
								// missing, the indexer returns null and reading .Value throws.
								string sCode = eNode.Attributes["Code"].Value;
								string sValue = eNode.Attributes["value"].Value;
								MatchCollection mNames = Regex.Matches(sValue, regTest);
								MatchCollection mAddresses = Regex.Matches(sCode, regTest);
								string[] names = null;
								string[] addresses = null;
								if (mNames != null && mNames.Count > 0 && mAddresses != null && mAddresses.Count > 0)
								{
									names = new string[mNames.Count];
									addresses = new string[mAddresses.Count];
									for (int i = 0; i < mNames.Count; i++)
									{
										Match m = mNames[i];
										names[i] = m.Groups[1].Value;
									}

									for (int i = 0; i < mAddresses.Count; i++)
									{
										Match m = mAddresses[i];
										addresses[i] = m.Groups[1].Value;
									}

									// Tokens pair up by position, so an element whose two token
									// lists differ in length is ignored entirely.
									if (names.Length > 0 && addresses.Length > 0 && names.Length == addresses.Length)
									{
										for (int i = 0; i < names.Length; i++)
										{
											// The last display name in an element maps to null and
											// the others map to "". CreateAddressFields reads null
											// as end of line and "" as no separator, and
											// CreateDataSource adds a trailing space only for
											// non-null entries, so each element becomes one
											// space-separated line. For example, value
											// "{City}{State}{Zip}" gives City "", State "" and Zip
											// null. A display name that appears twice makes Add
											// throw.
											if (i == names.Length - 1)
												tempDict.Add(names[i], null);
											else
												tempDict.Add(names[i], "");

											// When two elements use the same field id, the first
											// element's display name is kept.
											if (!AddressNameCodes.ContainsKey(addresses[i]))
												AddressNameCodes.Add(addresses[i], names[i]);
										}
									}
								}
							}
						}
					}
				}
			}

			// Only a format that produced at least one token replaces m_AddressMergeFields;
			// otherwise the earlier mapping stays in place.
			if (tempDict.Count > 0)
			{
				m_AddressMergeFields.Clear();
				m_AddressMergeFields = tempDict;
			}
		}

		/// <summary>
		/// Hides the modeless field selector whenever a Word window loses focus, and the activate
		/// handler below shows it again, so the selector only stays up while Word is active.
		/// </summary>
		private void m_Application_WindowDeactivate(Microsoft.Office.Interop.Word.Document Doc, Microsoft.Office.Interop.Word.Window Wn)
		{
			if (iFieldSelector != null)
			{
				iFieldSelector.Hide();
			}
		}

		private void m_Application_WindowActivate(Microsoft.Office.Interop.Word.Document Doc, Microsoft.Office.Interop.Word.Window Wn)
		{
			if (iFieldSelector != null)
			{
				iFieldSelector.Show();
			}
		}

		/// <summary>
		/// Makes sure the field lists of all four tables are loaded and builds reverseLookup. For
		/// the web client it first checks the server address and interface version and fails if
		/// either check fails. When LoadBaseURL sets ReloadFields, every list is fetched again;
		/// otherwise only empty lists are fetched.
		/// </summary>
		public bool LoadAllFields()
		{
			bool ReloadFields = false;
			if (m_client == TalkToBrowser.CLIENT.WEB)
			{
				if (!m_TalkToServer.LoadBaseURL(ref ReloadFields))
				{
					return false;
				}
				if (!m_TalkToServer.ValidateInterfaceVersion())
				{
					return false;
				}
			}

			if (ReloadFields || m_arClientFields.Count == 0)
			{
				GetFieldNameList(mxTable.tblClients, ref m_arClientFields, ref m_arClientFieldsDisp);
			}
			if (ReloadFields || (m_arUserFields.Count == 0))
			{
				GetFieldNameList(mxTable.tblUsers, ref m_arUserFields, ref m_arUserFieldsDisp);
			}
			if (ReloadFields || (m_arOppFields.Count == 0))
			{
				GetFieldNameList(mxTable.tblOpps, ref m_arOppFields, ref m_arOppFieldsDisp);
			}
			if (ReloadFields || (m_arCaseFields.Count == 0))
			{
				GetFieldNameList(mxTable.tblCases, ref m_arCaseFields, ref m_arCaseFieldsDisp);
			}

			// reverseLookup is built only while it is null, so it reflects the lists present at
			// the first successful call; later reloads refresh the lists but not this map.
			if (reverseLookup == null)
			{
				reverseLookup = new Dictionary<string, string>();

				for (int i = 0; i < m_arClientFields.Count; i++)
				{
					string strName = (string)(m_arClientFields[i]);
					string strDisp = (string)(m_arClientFieldsDisp[i]);
					if (!reverseLookup.ContainsKey(strName))
						reverseLookup.Add(strName, strDisp);
				}
				for (int i = 0; i < m_arUserFields.Count; i++)
				{
					string strName = (string)(m_arUserFields[i]);
					string strDisp = (string)(m_arUserFieldsDisp[i]);
					if (!reverseLookup.ContainsKey(strName))
						reverseLookup.Add(strName, strDisp);
				}
				for (int i = 0; i < m_arOppFields.Count; i++)
				{
					string strName = (string)(m_arOppFields[i]);
					string strDisp = (string)(m_arOppFieldsDisp[i]);
					if (!reverseLookup.ContainsKey(strName))
						reverseLookup.Add(strName, strDisp);
				}
				for (int i = 0; i < m_arCaseFields.Count; i++)
				{
					string strName = (string)(m_arCaseFields[i]);
					string strDisp = (string)(m_arCaseFieldsDisp[i]);
					if (!reverseLookup.ContainsKey(strName))
						reverseLookup.Add(strName, strDisp);
				}
			}

			return true;
		}
		/// <summary>
		/// Loads one table the same way LoadAllFields does. On the web client it also fetches the
		/// envelope and label format and rebuilds the address mappings when that format is
		/// non-empty; label and envelope printing call this before building their fields.
		/// </summary>
		public bool LoadFields(mxTable Table)
		{
			bool ReloadFields = false;
			if (m_client == TalkToBrowser.CLIENT.WEB)
			{
				if (!m_TalkToServer.LoadBaseURL(ref ReloadFields))
				{
					return false;
				}
				if (!m_TalkToServer.ValidateInterfaceVersion())
				{
					return false;
				}
				string addressFormat = m_TalkToServer.GetEnvelopeLabelFormat();
				// An empty format string keeps the previous address mappings.
				if (addressFormat.Length > 0)
					CreateAddressMergerFields(addressFormat);
			}
			switch (Table)
			{
				case mxTable.tblClients:
					if (ReloadFields || (m_arClientFields.Count == 0))
					{
						GetFieldNameList(Table, ref m_arClientFields, ref m_arClientFieldsDisp);
					}
					break;
				case mxTable.tblUsers:
					if (ReloadFields || (m_arUserFields.Count == 0))
					{
						GetFieldNameList(Table, ref m_arUserFields, ref m_arUserFieldsDisp);
					}
					break;
				case mxTable.tblOpps:
					if (ReloadFields || (m_arOppFields.Count == 0))
					{
						GetFieldNameList(Table, ref m_arOppFields, ref m_arOppFieldsDisp);
					}
					break;
				case mxTable.tblCases:
					if (ReloadFields || (m_arCaseFields.Count == 0))
					{
						GetFieldNameList(Table, ref m_arCaseFields, ref m_arCaseFieldsDisp);
					}
					break;
			}

			return true;
		}

		/// <summary>
		/// Settles which client to use on the first call, then checks that the client is reachable
		/// and that the current module supports merging; otherwise it returns false, showing a
		/// message when asked to. A non-empty GetTest result is taken to mean that client is
		/// running.
		/// </summary>
		public bool ClientIsRunning(bool showWarning)
		{
			bool worked = false;
			string WebBaseURL = "";
			string WinBaseURL = "";
			TalkToBrowser.CLIENT LastUsedClient;


			if (m_client == TalkToBrowser.CLIENT.NOTSET)
			{
				WebBaseURL = TalkToBrowser.GetTest(TalkToBrowser.CLIENT.WEB);
				WinBaseURL = TalkToBrowser.GetTest(TalkToBrowser.CLIENT.WIN);
				LastUsedClient = ReadClientLastSession();
				// If both clients are running, the client stored in the registry is reused, or the
				// user is asked when none is stored. If only one is running, it is used without
				// asking.
				if ((WinBaseURL.Length != 0) && (WebBaseURL.Length != 0))
				{
					if (LastUsedClient == TalkToBrowser.CLIENT.NOTSET)
					{
						m_client = AskUserWhatClientToUse();
						if (m_client == TalkToBrowser.CLIENT.WEB)
						{
							WebBaseURL = TalkToBrowser.GetTest(TalkToBrowser.CLIENT.WEB);
						}
						else if (m_client == TalkToBrowser.CLIENT.WIN)
						{
							WinBaseURL = TalkToBrowser.GetTest(TalkToBrowser.CLIENT.WIN);
						}
					}
					else
					{
						m_client = LastUsedClient;
					}
				}
				else if (WinBaseURL.Length != 0)
				{
					m_client = TalkToBrowser.CLIENT.WIN;
				}
				else if (WebBaseURL.Length != 0)
				{
					m_client = TalkToBrowser.CLIENT.WEB;
				}
				// The choice is written back only when it differs from the stored one, so the next
				// session starts with it.
				if ((m_client != TalkToBrowser.CLIENT.NOTSET) && (m_client != LastUsedClient))
				{
					WriteClientLastSession(m_client);
				}
			}
			else if (m_client == TalkToBrowser.CLIENT.WEB)
			{
				WebBaseURL = TalkToBrowser.GetTest(TalkToBrowser.CLIENT.WEB);
			}
			else if (m_client == TalkToBrowser.CLIENT.WIN)
			{
				WinBaseURL = TalkToBrowser.GetTest(TalkToBrowser.CLIENT.WIN);
			}
			// From here on, a chosen client whose GetTest result is empty fails: WEB shows a
			// message if asked, while WIN offers to launch the client and returns false even when
			// it is launched.
			if ((m_client == TalkToBrowser.CLIENT.WEB) && (WebBaseURL.Length == 0))
			{
				if (showWarning)
				{
					Utilities.ShowMessage("THIN_CLIENT_NOT_RUNNING");
				}
				return false;
			}
			if ((m_client == TalkToBrowser.CLIENT.WIN) && (WinBaseURL.Length == 0))
			{
				string msgText = Instance.ResString("MAX_CLIENT_NOT_RUNNING");
				string msgCaption = Instance.ResString("TOOLBAR_POPUP_CAPTION");
				if (DialogResult.OK == MessageBox.Show(msgText, msgCaption, MessageBoxButtons.OKCancel))
				{
					Utilities.LaunchValraria();
				}
				return false;
			}
			// NOTSET at this point means neither client answered.
			if (m_client == TalkToBrowser.CLIENT.NOTSET)
			{
				if (showWarning)
				{
					Utilities.ShowMessage("NO_CLIENT_RUNNING");
				}
				return false;
			}
			string BaseURL, Table;
			Instance.GetCurrentRecordId(out BaseURL, out Table);
			// Customized strings are fetched once per session and only after login; until then
			// ResString falls back to the embedded resources.
			if (Table != "not logged in")
			{
				if (m_CustomizedStrings == null)
				{
					m_CustomizedStrings = new Dictionary<string, string>();
					if (m_client == TalkToBrowser.CLIENT.WEB)
						m_TalkToServer.GetStringCustomization(ref m_CustomizedStrings);
					else
						m_TalkToBrowser.GetStringCustomization(ref m_CustomizedStrings);
				}
			}
			// worked stays false in this method, so this check applies to both clients: only the
			// ab, opp and cs tables allow merging, and any other table, including the
			// not-logged-in marker, returns false.
			if ((m_client == TalkToBrowser.CLIENT.WEB) || !worked || Table == "not logged in")
			{
				if (Table != "ab" && Table != "opp" && Table != "cs")
				{
					if (showWarning)
					{
						Utilities.ShowMessage((m_client == TalkToBrowser.CLIENT.WEB) ? "THIN_CLIENT_MODULE_NO_MERGE" : "VALRARIA_MODULE_NO_MERGE");
					}
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Yes in the prompt selects WIN; every other result, including closing the dialog, selects
		/// WEB.
		/// </summary>
		private TalkToBrowser.CLIENT AskUserWhatClientToUse()
		{
			string AskUserWhichClient = Instance.ResString("ASK_USER_WHICH_CLIENT");
			string AskUserValraria = Instance.ResString("ASK_USER_VALRARIA");
			string AskUserWebAccess = Instance.ResString("ASK_USER_WEB_ACCESS");
			string AskUserContinue = Instance.ResString("ASK_USER_CONTINUE");
			string caption = Instance.ResString("TOOLBAR_POPUP_CAPTION");
			LastUsedPrompt dlg = new LastUsedPrompt(AskUserWhichClient, caption,
				AskUserValraria, AskUserWebAccess, AskUserContinue);
			DialogResult result = dlg.ShowDialog();
			if (result == DialogResult.Yes)
			{
				return TalkToBrowser.CLIENT.WIN;
			}
			return TalkToBrowser.CLIENT.WEB;
		}

		/// <summary>
		/// Clears both lists and refills them from the chosen client's field-list XML for one
		/// table; an unknown table returns false with the lists already cleared. It also creates
		/// reverseHash, which HashShorten and HashLengthen need.
		/// </summary>
		public bool GetFieldNameList(mxTable Table,
			ref ArrayList Names, ref ArrayList DisplayNames)
		{
			int nNumFields;
			int i;
			bool worked = false;
			string Query, xmlDoc;
			xmlDoc = "";

			if (reverseHash == null)
			{
				reverseHash = new Dictionary<string, string>();
			}

			Names.Clear();
			DisplayNames.Clear();

			switch (Table)
			{
				case mxTable.tblClients:
					Query = "FieldListAbEntry";
					break;
				case mxTable.tblUsers:
					Query = "FieldListUser";
					break;
				case mxTable.tblOpps:
					Query = "FieldListOpportunity";
					break;
				case mxTable.tblCases:
					Query = "FieldListCSCase";
					break;
				default:
					return false;
			}

			if (m_client == TalkToBrowser.CLIENT.WEB)
			{
				worked = m_TalkToServer.GetFieldNameXML(Query, ref xmlDoc);
			}
			else
			{
				worked = m_TalkToBrowser.GetFieldNameXML(Query, ref xmlDoc);
			}

			if (worked)
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(xmlDoc);

				// The document's first child must be the MergeFields element, so a response that
				// starts with an XML declaration or comment is logged and rejected.
				XmlNode main = doc.FirstChild;
				if ((main == null) || (main.Name != "MergeFields"))
				{
					Logger.Log("Bad XML: \r\n" + xmlDoc);
					worked = false;
				}
				if (worked)
				{
					XmlNodeList fields = main.ChildNodes;

					nNumFields = fields.Count;
					// Each child needs both a name and a friendlyName; a field missing either is
					// skipped, which keeps the two lists aligned by index.
					for (i = 0; i < nNumFields; i++)
					{
						XmlNode fieldNode = fields[i];
						string name = "";
						string friendlyName = "";
						
						XmlAttribute xattr = fieldNode.Attributes["name"];
						if (xattr != null)
						{
							name = xattr.Value;
						}
						xattr = fieldNode.Attributes["friendlyName"];
						if (xattr != null)
						{
							if (m_client == TalkToBrowser.CLIENT.WEB)
							{
								// When running the thin client, then we need to decode.
								friendlyName = System.Web.HttpUtility.HtmlDecode(xattr.Value);
							}
							else
							{
								friendlyName = xattr.Value;
							}
						}

						// Names of 255 characters or more are stored in shortened form; see
						// HashShorten.
						if (name.Length > 0 && friendlyName.Length > 0)
						{
							// attempt to shorten the field name
							Names.Add(HashShorten(name));
							DisplayNames.Add(friendlyName);
						}
					}
				}
			}
			return worked;
		}


		/// <summary>
		/// Returns the ID of the current record in Valraria
		/// </summary>
		/// <param name="BaseURL"></param>
		/// <param name="Table"></param>
		/// <returns></returns>
		public string GetCurrentRecordId(out string BaseURL, out string Table)
		{
			// Returns the current record id and sets BaseURL and Table through TalkToBrowser,
			// whichever client is in use.
			return m_TalkToBrowser.GetCurrentRecordId(out BaseURL, out Table, m_client);
		}

		/// <summary>
		/// Moves the client to the previous or next record and, if the move succeeds, shows the
		/// current document merged with the new record. Outside preview mode a new preview document
		/// is opened; in preview mode the open preview is replaced in place.
		/// </summary>
		public void MovePreviousNext(bool previous)
		{
			Cursor.Current = Cursors.WaitCursor;
			if (m_TalkToBrowser.MovePreviousNext(previous, m_client))
			{
				// Preview files left from earlier records are removed; files still open in Word
				// fail to delete, and that error is ignored.
				string[] tempFiles = System.IO.Directory.GetFiles(System.IO.Path.GetTempPath(), "*" + MAX_TEMPDOCX_PREVIEW + "*" + ".docx");
				foreach (string f in tempFiles)
				{
					try
					{
						System.IO.File.Delete(f);
					}
					catch (Exception fileEx)
					{ }
				}

				string BaseURL, Table;
				string RecId = GetCurrentRecordId(out BaseURL, out Table);
				Aspose.Words.Document cloneDoc = null;

				// Outside preview mode the active document is the unmerged source: it is merged,
				// saved as a new preview file, and its clone is remembered under that path before
				// the preview is opened visible and writable.
				if (!this.PreviewMode())
				{
					string filePath = this.GeneratePreviewDocName();
					Aspose.Words.Document modifiedDocument = UpdateAllFields(RecId, ref cloneDoc);
					if (modifiedDocument != null)
					{
						string mergeFile = filePath;
						modifiedDocument.Save(mergeFile);

						//add the Aspose Word Document to the mappping list.
						if (!this.AsposeWordMapping.ContainsKey(mergeFile))
							this.AsposeWordMapping.Add(mergeFile, cloneDoc);
						else
							this.AsposeWordMapping[mergeFile] = cloneDoc;
						//end.
						Microsoft.Office.Interop.Word.Documents documents = Connect.m_Application.Documents;
						object objectMergeFile = mergeFile;
						object missing = System.Type.Missing;
						object objectFalse = false;
						object objectTrue = true;
						documents.Open(
							ref objectMergeFile,
							ref missing, ref objectFalse, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref objectTrue);
					}

				}
				else
				{ // when preview mode, the page still stays in preview mode, so the preview file is regenerated in place.
					// In preview mode, UpdateAllFields re-merges from the clone stored for the
					// active preview's path; if no clone is stored, it returns null and nothing
					// changes.
					Aspose.Words.Document anotherDoc = this.UpdateAllFields(RecId, ref cloneDoc);
					if (anotherDoc != null)
					{
						Microsoft.Office.Interop.Word.Document currentDoc = Connect.m_Application.ActiveDocument;
						string previewEmptyFile = currentDoc.FullName;
						object missing = System.Type.Missing;
						//first close it, then save, the reopen it.
						currentDoc.Close(ref missing, ref missing, ref missing);  // to avoid the "file changed outside of Word"

						// The preview is saved back to the same path, so the mapping entry for
						// that path still points at the original source clone.
						anotherDoc.Save(previewEmptyFile);

						Microsoft.Office.Interop.Word.Documents documents = Connect.m_Application.Documents;
						object objectPreviewEmptyFile = previewEmptyFile;
						Microsoft.Office.Interop.Word.Document anotherDD = documents.Open(
							ref objectPreviewEmptyFile,
							ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing);
						anotherDD.Activate();
					}
				}
			}
		}

		/// <summary>
		/// Makes the same move as MovePreviousNext without regenerating anything; returns the new
		/// record id, or "" when the move fails.
		/// </summary>
		public string GetRecordID4MovePreviousNext(bool previous)
		{
			Cursor.Current = Cursors.WaitCursor;
			if (m_TalkToBrowser.MovePreviousNext(previous, m_client))
			{
				string BaseURL, Table;
				return GetCurrentRecordId(out BaseURL, out Table);
			}
			return "";
		}

		/// <summary>
		/// Asks the WIN client, after confirmation, to link the active document's file to the
		/// current record. The document must be saved to disk first because the link is its full
		/// path; if the save fails, Saved stays false and nothing is linked.
		/// </summary>
		public void LinkDocument()
		{
			if (m_client == TalkToBrowser.CLIENT.WEB)
			{
				Utilities.ShowMessage("ACTION_NOT_IN_WEB_ACCESS");
				return;
			}
			string BaseURL, Table;
			string CurrentId = Instance.GetCurrentRecordId(out BaseURL, out Table);
			if (CurrentId.Length == 0)
			{
				Utilities.ShowMessage((m_client == TalkToBrowser.CLIENT.WEB) ? "NO_RECORDS_SELECTED" : "NO_RECORDS_SELECTED_MAX");
				return;
			}

			string msgText = ResString("LINK_DOCUMENT_PROMPT");
			string sTableName = "";
			// The table code selects which name fills the prompt's format placeholder; any other
			// code leaves it empty.
			if (Table == "ab")
				sTableName = ResString("LINK_ADDRESS_BOOK");
			else if (Table == "opp")
				sTableName = ResString("LINK_OPPORTUNITY");
			else if (Table == "cs")
				sTableName = ResString("LINK_CUSTOMER_SERVICE");
			msgText = string.Format(msgText, sTableName);

			string msgCaption = Instance.ResString("TOOLBAR_POPUP_CAPTION");
			if (DialogResult.Yes == MessageBox.Show(msgText, msgCaption, MessageBoxButtons.YesNo))
			{
				Document doc = Connect.m_Application.ActiveDocument;
				if (!doc.Saved)
				{
					try
					{
						doc.Save();
					}
					catch
					{
					}
				}
				// ClientIsRunning(true) is checked again here, after the dialog, and may show its
				// own message.
				if (doc.Saved && ClientIsRunning(true))
				{
					string docname = doc.FullName;
					m_TalkToBrowser.InsertLinkedDocument(CurrentId, docname);
				}
			}
		}
		/// <summary>
		/// Uses the link mode from the previous call, which is false until a call sets it.
		/// </summary>
		public void InsertField(string id, string display)
		{
			this.InsertField(id, display, this.m_bLink);
		}

		/// <summary>
		/// worker method for insertfield
		/// </summary>
		/// <param name="id"></param>
		/// <param name="display"></param>
		/// <param name="blink"></param>
		public void InsertField(string id, string display, bool blink)
		{
			// In link mode the field is stored as a string custom property named by id, with the
			// display name as its value, and a DOCPROPERTY field shows it; a later merge replaces
			// the property value. Otherwise the record's current value is typed in as plain text.
			// The blink choice is remembered for the two-argument overload.
			Object missing = System.Reflection.Missing.Value;

			m_bLink = blink;
			string FieldValue;
			if (m_bLink)
			{
				bool bIsInsert = false;

				// find if there is another property exists with different case
				Microsoft.Office.Core.DocumentProperties props = Connect.m_Application.ActiveDocument.CustomDocumentProperties as Microsoft.Office.Core.DocumentProperties;
				// Stops at the first property that matches exactly or by case: an exact match
				// skips the Add below, while a case-only match is deleted so that Add recreates it
				// with id's exact case.
				foreach (object item in props)
				{
					Microsoft.Office.Core.DocumentProperty prop = item as Microsoft.Office.Core.DocumentProperty;
					if (prop != null && prop.Name == id)
					{
						// exact match
						bIsInsert = true;
						break;
					}
					if (prop != null && prop.Name.ToLowerInvariant() == id.ToLowerInvariant())
					{
						// need to delete and add, otherwise Word will not be able to distinguish them properly
						// in later calls such as Field.Result.Text where Field.Code.Text is matched against
						// all properties that match
						prop.Delete();
						break;
					}
				}

				if (!bIsInsert)
				{
					try
					{
						props.Add(id, false,
						Microsoft.Office.Core.MsoDocProperties.msoPropertyTypeString,
						DecorateDisplayName(display), missing);
					}
					catch (Exception)
					{
						// property already exists (for example defined by another field)
					}
				}

				// Inserting the field at the selection and updating it makes the display name
				// appear at once.
				Field field = Connect.m_Application.ActiveDocument.Fields.Add(Connect.m_Application.ActiveDocument.ActiveWindow.Selection.Range, WdFieldType.wdFieldDocProperty, id, ref missing);
				field.Update();
			}
			else
			{
				string Table, CurrentId;
				CurrentId = Instance.GetCurrentRecordId(out Table, out CurrentId);
				if (CurrentId.Length == 0)
				{
					Utilities.ShowMessage((m_client == TalkToBrowser.CLIENT.WEB) ? "NO_RECORDS_SELECTED" : "NO_RECORDS_SELECTED_MAX");
					return;
				}
				// id may be a shortened name; HashLengthen restores the full name before the value
				// is requested.
				FieldValue = GetFieldValue(CurrentId, HashLengthen(id));
				Range r = Connect.m_Application.ActiveDocument.ActiveWindow.Selection.Range;
				r.Text = FieldValue;
				// Collapsing the range to its end and selecting it puts the cursor after the
				// inserted text, so the next insert follows it.
				r.Start = r.End;
				r.Select();
			}
		}

		/// <summary>
		/// The single modeless field selector, or null when it is closed. FormClosing clears it so
		/// InsertField creates a fresh one next time, and the window events above show or hide it.
		/// </summary>
		FieldSelectDlg iFieldSelector;
		private Dictionary<string, string> m_EmptyMergeFields;
		/// <summary>
		/// Maps the display name of each address token to its separator ("" within a line, null at
		/// line end); filled by CreateAddressMergerFields.
		/// </summary>
		private Dictionary<string, string> m_AddressMergeFields;
		/// <summary>
		/// Display names that EnvelopLabeleMergeFields leaves out of its result.
		/// </summary>
		private Dictionary<string, string> m_SkipMergeFields;
		/// <summary>
		/// Opens the field selector, or brings the existing one to the front, so only one exists at
		/// a time.
		/// </summary>
		public void InsertField()
		{
			Logger.Enter("InsertField");
			if (iFieldSelector == null)
			{
				iFieldSelector = new FieldSelectDlg(this, this.m_bLink);

				iFieldSelector.FormClosing += new FormClosingEventHandler(iFieldSelector_FormClosing);
				iFieldSelector.Show();
			}
			else
			{
				iFieldSelector.Activate();
			}
			Logger.Leave("InsertField");
		}

		void iFieldSelector_FormClosing(object sender, FormClosingEventArgs e)
		{
			iFieldSelector = null;
		}

		/// <summary>
		/// Closes and forgets the selector; called before template saves, document saves and
		/// printing.
		/// </summary>
		private void CloseFieldSelector()
		{
			if (iFieldSelector != null)
			{
				iFieldSelector.Close();
				iFieldSelector = null;
			}
		}
		/// <summary>
		/// Reads one field of one record from TalkToServer for WEB and from TalkToBrowser
		/// otherwise.
		/// </summary>
		public string GetFieldValue(string RecId, string FieldName)
		{
			string res;
			if (m_client == TalkToBrowser.CLIENT.WEB)
			{
				res = m_TalkToServer.GetFieldValue(RecId, FieldName);
			}
			else
			{
				res = m_TalkToBrowser.GetFieldValue(RecId, FieldName);
			}
			return res;
		}

		/// <summary>
		/// The template list exists only on the web client; for WIN the returned dictionary is
		/// empty.
		/// </summary>
		public Dictionary<string, TemplateData> GetTemplateList()
		{
			Dictionary<string, TemplateData> dict = new Dictionary<string, TemplateData>();
			if (m_client == TalkToBrowser.CLIENT.WEB)
			{
				m_TalkToServer.GetTemplateList(ref dict);
			}
			return dict;
		}

		/// <summary>
		/// The note is decoded with DecodeDisplayString before it is written to the record,
		/// whichever client is in use.
		/// </summary>
		private bool WriteMergeNote(string RecId, string Note, mxMergeAction Action)
		{
			Note = Utilities.DecodeDisplayString(Note);
			bool worked;
			if (m_client == TalkToBrowser.CLIENT.WEB)
			{
				worked = m_TalkToServer.WriteMergeNote(RecId, Note, Action);
			}
			else
			{
				worked = m_TalkToBrowser.WriteMergeNote(RecId, Note, Action);
			}
			return worked;
		}

		/// <summary>
		/// Fills the access lists only for the web client; otherwise both dictionaries are left as
		/// passed.
		/// </summary>
		public void GetFullReadAccessList(
			ref Dictionary<string, string> FullAccess,
			ref Dictionary<string, string> ReadAccess)
		{
			if (m_client == TalkToBrowser.CLIENT.WEB)
			{
				m_TalkToServer.GetFullAccessReadAccess(ref FullAccess, ref ReadAccess);
			}
		}

		/// <summary>
		/// Uploads the active document as a new template, using the name, access lists and
		/// description chosen in the dialog.
		/// </summary>
		public void CreateNewTemplate()
		{
			CreateNewTemplateDlg dlg = new CreateNewTemplateDlg();
			if (DialogResult.OK == dlg.ShowDialog())
			{
				CloseFieldSelector();
				SaveTemplateToServer(Connect.m_Application.ActiveDocument, dlg.TemplateName,
					dlg.FullAccess, dlg.ReadAccess, dlg.Description);
			}
		}

		/// <summary>
		/// Replaces the template chosen in the dialog with the active document.
		/// </summary>
		public void UpdateTemplate()
		{
			SelectTemplateDlg dlg = new SelectTemplateDlg();
			if (DialogResult.OK == dlg.ShowDialog())
			{
				string key = dlg.SeletedTemplateKey;
				CloseFieldSelector();
				UpdateTemplateToServer(Connect.m_Application.ActiveDocument, key);
			}
		}

		/// <summary>
		/// A name of 255 characters or more becomes its first three characters plus the 40 hex
		/// digits of its SHA-1 hash, 43 characters in all, and reverseHash records the way back. So
		/// a 300-character name shrinks to 43, while a 254-character name is returned unchanged.
		/// Passing an already shortened result in again returns it as is.
		/// </summary>
		private string HashShorten(string s)
		{
			if (s.Length < 255)
			{
				return s;
			}
			// shorten by hashing
			string res = s.Substring(0, 3) + SHA1HashCode(s);
			reverseHash[res] = s;
			return res;
		}

		/// <summary>
		/// reverseHash must already exist, which means a field-list load through GetFieldNameList
		/// has to have run before this is called.
		/// </summary>
		private string HashLengthen(string s)
		{
			if (reverseHash.ContainsKey(s))
			{
				return reverseHash[s];
			}
			// short string or was never shortened, avoid confusion by returning the original
			return s;
		}

		/// <summary>
		/// Hashes the UTF-8 bytes and formats the 20-byte digest as 40 uppercase hex characters
		/// without dashes.
		/// </summary>
		private string SHA1HashCode(string s)
		{
			byte[] bytes = UTF8Encoding.UTF8.GetBytes(s);
			if (cryptoTransformSHA1 == null)
			{
				cryptoTransformSHA1 = new SHA1CryptoServiceProvider();
			}
			return BitConverter.ToString(cryptoTransformSHA1.ComputeHash(bytes)).Replace("-", "");
		}
		
		/// <summary>
		/// finds the corresponding Field name to the Dispaly Name
		/// </summary>
		/// <param name="Table"></param>
		/// <param name="DispName"></param>
		/// <returns></returns>
		public string DisplayNameToFieldName(
			mxTable Table, string DispName)
		{
			// Picks the table's display list and returns the name at the same index, with the
			// first match winning; an unknown table or name gives "". Names in the lists are
			// already shortened, so HashShorten leaves them unchanged here.
			int i;
			ArrayList l = null;
			ArrayList d = null;
			switch (Table)
			{
				case mxTable.tblClients:
					l = m_arClientFields;
					d = m_arClientFieldsDisp;
					break;
				case mxTable.tblUsers:
					l = m_arUserFields;
					d = m_arUserFieldsDisp;
					break;
				case mxTable.tblCases:
					l = m_arCaseFields;
					d = m_arCaseFieldsDisp;
					break;
				case mxTable.tblOpps:
					l = m_arOppFields;
					d = m_arOppFieldsDisp;
					break;
				default:
					return "";
			}
			if (l == null || d == null)
			{
				return "";
			}
			for (i = 0; i < d.Count; i++)
			{
				string name = d[i] as string;
				if (name != null && name == DispName)
				{
					return HashShorten(l[i] as string);
				}
			}
			return "";
		}

		/// <summary>
		/// A document whose full name contains the preview marker or the merge marker counts as
		/// merged; the result is also cached in isPreviewMode.
		/// </summary>
		public bool PreviewMode()
		{
			if (Connect.m_Application.ActiveDocument != null
				&& ((Connect.m_Application.ActiveDocument.FullName.IndexOf(MAX_TEMPDOCX_PREVIEW) > -1)
				  || (Connect.m_Application.ActiveDocument.FullName.IndexOf(MAX_TEMPDOCX_MERGE) > -1))  )
			{
				this.isPreviewMode = true;
			}
			else
			{
				this.isPreviewMode = false;
			}

			return this.isPreviewMode;
		}

		/// <summary>
		/// Only the merge marker counts here, and it must be found at an index above 0; this method
		/// overwrites isPreviewMode as well.
		/// </summary>
		public bool MergeMode()
		{
			if (Connect.m_Application.ActiveDocument != null
			 && Connect.m_Application.ActiveDocument.FullName.IndexOf(MAX_TEMPDOCX_MERGE) > 0)
			{
				this.isPreviewMode = true;
			}
			else
			{
				this.isPreviewMode = false;
			}
			return this.isPreviewMode;
		}

		/// <summary>
		/// True for the label and envelope documents saved by DoPrintWebLabels and
		/// DoPrintWebEnvelopes.
		/// </summary>
		public bool LabeEnvelopeMode()
		{
			if (Connect.m_Application.ActiveDocument != null && Connect.m_Application.ActiveDocument.FullName.IndexOf(MAX_TEMPDOCX_LABEL_ENVELOPE_EXT) > -1 )
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Merges the current record into the active document and opens the result as a new preview
		/// file, remembering the unmerged clone under that path; does nothing when already in
		/// preview mode.
		/// </summary>
		public void Preview()
		{
			Cursor.Current = Cursors.WaitCursor;
			if (!PreviewMode())
			{
				string BaseURL, Table;
				string RecId = GetCurrentRecordId(out BaseURL, out Table);
				if (RecId.Length == 0)
				{
					Utilities.ShowMessage((m_client == TalkToBrowser.CLIENT.WEB) ? "NO_RECORDS_SELECTED" : "NO_RECORDS_SELECTED_MAX");
					return;
				}

				string filePath = this.GeneratePreviewDocName();

				Aspose.Words.Document cloneDoc = null;
				Aspose.Words.Document modifiedDocument = this.UpdateAllFields(RecId, ref cloneDoc);

				if (modifiedDocument != null)
				{
					string mergeFile = filePath;
					modifiedDocument.Save(mergeFile);

					//add the Aspose Word Document to the mappping list.
					if (!this.AsposeWordMapping.ContainsKey(mergeFile))
						this.AsposeWordMapping.Add(mergeFile, cloneDoc);
					else
						this.AsposeWordMapping[mergeFile] = cloneDoc;
					//end.

					// open it.
					object missing = System.Type.Missing;

					Microsoft.Office.Interop.Word.Documents documents = Connect.m_Application.Documents;

					object objectMergeFile = mergeFile;
					object objectFalse = false;
					object objectTrue = true;
					
					documents.Open(
						ref objectMergeFile,
						ref missing, ref objectFalse, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref objectTrue);
				}
			}
		}

		/// <summary>
		/// Returns the display name unchanged; InsertField stores it as the property value, which
		/// the document shows until a merge replaces it.
		/// </summary>
		private String DecorateDisplayName(String sDisplayName)
		{
			return sDisplayName;
		}

		/// <summary>
		/// Recognises run text that belongs to a DOCPROPERTY field code, either its start or a
		/// trailing MERGEFORMAT switch.
		/// </summary>
		private bool IsDocProperty(string text)
		{
			if (text.Length > 0)
			{
				if (text.StartsWith(" DOCPROPERTY ") || text.EndsWith(" MERGEFORMAT "))
				{
					return true;
				}
			}
			return false;
		} 

		//for using Aspose
		private Aspose.Words.Document GenerateAsposeDocument(System.IO.MemoryStream ms, ArrayList m_FieldNames, ArrayList FieldValues)
		{
			// Loads a document from the stream and merges the values into it with the overload
			// below.
			Aspose.Words.Document modifiedDocument = new Aspose.Words.Document(ms);
			this.GenerateAsposeDocument(ref modifiedDocument, m_FieldNames, FieldValues);
			return modifiedDocument;
		}

		/// <summary>
		/// Merges values into doc in place. It sets each custom property from the value at the same
		/// index as its lengthened name, updates the fields, removes paragraphs that held only
		/// empty fields, and trims spaces left by empty fields. It then unlinks the DOCPROPERTY
		/// fields so only their results remain. FieldNames and FieldValues must be aligned by
		/// index.
		/// </summary>
		private void GenerateAsposeDocument(ref Aspose.Words.Document doc, ArrayList m_FieldNames, ArrayList FieldValues)
		{
			Aspose.Words.Properties.CustomDocumentProperties props = doc.CustomDocumentProperties;
			foreach (Aspose.Words.Properties.DocumentProperty prop in props)
			{
				for (int i = 0; i < m_FieldNames.Count; i++)
				{
					string field = (m_FieldNames[i] as string);
					// Property names may be shortened; lengthening them makes them comparable with
					// the full names in the list.
					string name2 = HashLengthen(prop.Name);

					if (field != null && field == name2)
					{
						string val2 = (FieldValues[i] as string);
						// C.ZipCode values are upper-cased here, as they are in GetRecFieldValues.
						if (field == "C.ZipCode" && val2 != null)
						{
							val2 = val2.ToUpper();
						}

						if (val2 != null && val2.Length > 0)
						{
							prop.Value = val2;
							break;
						}
						else
						{
							// An empty or missing value gets the MAX_EMPTY_FIELD marker instead of
							// "", so the cleanup passes below can tell an empty field from literal
							// text. A property with no matching name keeps its old value.
							prop.Value = MAX_EMPTY_FIELD;
							break;
						}
					}
				}

			}

			//need to enable this to switch off those emptying lines/paragraph.
			doc.UpdateFields();
			// UpdateFields has just copied the property values into the DOCPROPERTY results; a
			// document with no sections has nothing left to clean.
			if (doc.Sections.Count == 0)
			{
				return;
			}


			Aspose.Words.NodeCollection docValueNodes = doc.GetChildNodes(Aspose.Words.NodeType.Paragraph, true);

			for (int n = 0; n < docValueNodes.Count; n++)
			{
				Aspose.Words.Paragraph aParagraph = docValueNodes[n] as Aspose.Words.Paragraph;
				Aspose.Words.NodeCollection aRuns = aParagraph.GetChildNodes(Aspose.Words.NodeType.Run, false);
				Aspose.Words.RunCollection aRunCollection = aParagraph.Runs;
				Aspose.Words.Fields.FieldCollection fcol = aParagraph.Range.Fields;

				// The paragraph's text with the marker removed and trimmed; an empty result means
				// every field in it was empty and no other text was typed.
				string aParagraphToString = aParagraph.ToString(Aspose.Words.SaveFormat.Text).Replace(MAX_EMPTY_FIELD, "").Trim();

				//if a paragraph without any field any string, remove it.
				if (fcol.Count > 0 && aParagraphToString.Length == 0)
				{
					// Removing a paragraph changes the collection, so it is fetched again and n
					// steps back to recheck the paragraph that moved into this index. For example,
					// if paragraph 4 holds only an empty field, it is removed, n returns to 4, and
					// the old paragraph 5 is checked next.
					aParagraph.Remove();
					docValueNodes = doc.GetChildNodes(Aspose.Words.NodeType.Paragraph, true);
					n--;
					continue;
				}

				// For a marker run in a paragraph that keeps other text, the run is blanked and
				// one leading space of the next run is dropped. So "{First} {Last}" with First
				// empty yields "Smith" rather than " Smith".
				if (aRuns.Count > 0)
				{
					for (int runIndex = 0; runIndex < aRuns.Count; runIndex++)
					{
						if (!this.IsDocProperty((aRuns[runIndex] as Aspose.Words.Run).Text) //doc property must be ignored, since those go to the DOCPROPERTY displaly name.
							&& (aRuns[runIndex] as Aspose.Words.Run).Text == MAX_EMPTY_FIELD)
						{
							(aRuns[runIndex] as Aspose.Words.Run).Text = "";

							if (runIndex + 1 < aRuns.Count)
							{
								if ((aRuns[runIndex + 1] as Aspose.Words.Run).Text == " " || (aRuns[runIndex + 1] as Aspose.Words.Run).Text.StartsWith(" "))
								{
									if ((aRuns[runIndex + 1] as Aspose.Words.Run).Text == " ")
									{
										(aRuns[runIndex + 1] as Aspose.Words.Run).Text = "";
									}
									else if ((aRuns[runIndex + 1] as Aspose.Words.Run).Text.StartsWith(" ")
										&& (aRuns[runIndex + 1] as Aspose.Words.Run).Text.Length > 1)
									{
										(aRuns[runIndex + 1] as Aspose.Words.Run).Text = (aRuns[runIndex + 1] as Aspose.Words.Run).Text.Substring(1);
									}
								}
							}

						}
					}
				}
				//end.
			}

			//remove the field codes of the document property fields, keeping their results.
			ArrayList tList = new ArrayList();
			// DOCPROPERTY field starts are collected into tList first, so the loop below can
			// remove nodes without changing the collection it iterates.
			Aspose.Words.NodeCollection fieldStarts = doc.GetChildNodes(Aspose.Words.NodeType.FieldStart, true);
			foreach (Aspose.Words.Fields.FieldStart fs in fieldStarts)
			{
				if (fs.FieldType == Aspose.Words.Fields.FieldType.FieldDocProperty)
					tList.Add(fs);
			}
			foreach (Aspose.Words.Fields.FieldStart removeFieldStart in tList)
			{
				// For each field, the start and code nodes up to the separator are removed, then
				// the separator and the matching end, leaving the result runs as plain text in the
				// paragraph.
				Aspose.Words.Node fieldBegin = removeFieldStart;
				Aspose.Words.Node fieldValue = null;
				while (fieldBegin != null && fieldBegin.NodeType != Aspose.Words.NodeType.FieldSeparator)
				{
					fieldBegin = fieldBegin.NextSibling; //NextSibling
					if (fieldBegin != null && fieldBegin.PreviousSibling != null)
						fieldBegin.PreviousSibling.Remove();
				}
				fieldValue = fieldBegin;

				while (fieldBegin != null && fieldBegin.NodeType != Aspose.Words.NodeType.FieldEnd)
				{
					fieldBegin = fieldBegin.NextSibling;
				}
				fieldValue.Remove();
				if (fieldBegin != null)
					fieldBegin.Remove();
			}
			//end.

		}

		/// <summary>
		/// Returns a merged copy of the active document for RecId, or null for an empty id or when
		/// preview mode has no stored source. Outside preview mode it saves the active document to
		/// a temp name, reads that file, and hands back through cloneDoc an unmerged copy that
		/// callers store against the preview path.
		/// </summary>
		public Aspose.Words.Document UpdateAllFields(string RecId, ref Aspose.Words.Document cloneDoc)
		{
			ArrayList values = new ArrayList();
			if ((RecId == null) || ("" == RecId))
			{
				return null;
			}

			// get all fields values in the document
			this.GetFieldNamesAndValues(RecId, ref m_FieldNames, ref values);

			// GetFieldNamesAndValues has just replaced m_FieldNames and values with aligned lists,
			// or cleared both on a count mismatch, in which case the merge below changes no
			// property.
			Microsoft.Office.Interop.Word.Document currentDD = Connect.m_Application.ActiveDocument;

			if (!this.PreviewMode())
			{
				//First attempting to save the current file.
				try
				{
					// SaveAs renames the open document in Word, so FullName below is the fresh
					// temp copy holding any unsaved edits; if the save fails, the error is ignored
					// and the last saved file is read instead.
					string generatedTempFilePath = this.GenerateTempDocNameFromCurrentDoc();
					currentDD.SaveAs(generatedTempFilePath, Microsoft.Office.Interop.Word.WdSaveFormat.wdFormatDocumentDefault);
				}
				catch (Exception ex)
				{ }
				//end.

				string filePath = currentDD.FullName;

				// FileShare.ReadWrite lets the file be read while Word still has it open.
				System.IO.FileStream ffStream = new System.IO.FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
				Aspose.Words.Document originalDoc = new Aspose.Words.Document(ffStream);
				ffStream.Close();

				// The clone is taken before merging so it keeps the property names and DOCPROPERTY
				// fields that merging removes.
				cloneDoc = originalDoc.Clone();

				this.GenerateAsposeDocument(ref originalDoc, this.m_FieldNames, values);
				return originalDoc;
			}
			else //will use the original object, so we don't have to create each file in first place when generate template..
			{
				//Find the originally created Aspose document.
				Aspose.Words.Document originalBaseDoc = this.GetAsposeWordDocumentFromMapping(currentDD.FullName);
				// The stored clone is cloned again so the stored copy stays unmerged for the next
				// record.
				if (originalBaseDoc != null)
				{
					Aspose.Words.Document modifiedDoc = originalBaseDoc.Clone();

					this.GenerateAsposeDocument(ref modifiedDoc, m_FieldNames, values);
					return modifiedDoc;
				}
				//end.
			}
			return null;
		}

		/// <summary>
		/// Returns null for any file name that no preview was registered under.
		/// </summary>
		private Aspose.Words.Document GetAsposeWordDocumentFromMapping(string ValueFileName)
		{
			if (AsposeWordMapping.Keys.Contains(ValueFileName))
			{
				return AsposeWordMapping[ValueFileName];
			}
			return null;
		}

		/// <summary>
		/// Lists the lengthened names of every custom property, whether it is a string property or
		/// not.
		/// </summary>
		private ArrayList GetFieldNamesFromAsposeWordDocument(Aspose.Words.Document aDocument)
		{
			ArrayList array4Names = new ArrayList();

			Aspose.Words.Properties.CustomDocumentProperties props = aDocument.CustomDocumentProperties;

			foreach (Aspose.Words.Properties.DocumentProperty prop in props)
			{
				array4Names.Add(HashLengthen(prop.Name));
			}
			return array4Names;
		}

		/// <summary>
		/// Combines the field's index with its code text into one key.
		/// </summary>
		private string GetFieldKey(Microsoft.Office.Interop.Word.Field field)
		{
			return field.Index.ToString() + field.Code.Text;
		}

		/// <summary>
		/// Counts the selected characters, ignoring spaces at either end; when Text is null it
		/// falls back to the character count, or 0 if the last character is a space.
		/// </summary>
		private int SelectionLength(Microsoft.Office.Interop.Word.Selection selection)
		{
			if (selection.Text != null)
			{
				return selection.Text.Trim(" ".ToCharArray()).Length;
			}
			else
			{
				if (selection.Characters.Last.Text == " ")
				{
					return 0;
				}
				return selection.Characters.Count;
			}
		}

		/// <summary>
		/// Fills FieldNames from the document's properties and FieldValues with the record's values
		/// in the same order, using one client call per record. In preview mode the names come from
		/// the stored source clone; otherwise they come from the active document's string custom
		/// properties. A value count that differs from the name count shows a message and clears
		/// both lists.
		/// </summary>
		public void GetFieldNamesAndValues(string RecId, ref ArrayList FieldNames, ref ArrayList FieldValues)
		{
			// Loading the fields first makes sure reverseHash exists for HashLengthen.
			LoadAllFields();

			FieldValues.Clear();

			if (this.PreviewMode())
			{
				//using the file name as Key to get the Aspose.Words.Document
				Microsoft.Office.Interop.Word.Document currentDD = Connect.m_Application.ActiveDocument;
				Aspose.Words.Document currentAsposeDoc = this.GetAsposeWordDocumentFromMapping(currentDD.FullName);
				// If AsposeWordMapping has no clone for the active preview, FieldNames is left as
				// it was and FieldValues stays empty.
				if (currentAsposeDoc == null)
				{
					return;
				}
				//end.

				//Get all fields name in the give paragraph/document
				FieldNames = this.GetFieldNamesFromAsposeWordDocument(currentAsposeDoc);
				//end.

				// get the values from the server
				if (FieldNames.Count == 0)
				{
					return;
				}
				if (m_client == TalkToBrowser.CLIENT.WEB)
				{
					// FieldValues is replaced by the client's list rather than filled in place, so
					// the caller sees the new list through ref.
					FieldValues = m_TalkToServer.GetFieldValueList(RecId, FieldNames);
				}
				else
				{
					FieldValues = m_TalkToBrowser.GetFieldValueList(RecId, FieldNames);
				}

				if (FieldNames.Count != FieldValues.Count)
				{
					Utilities.ShowMessage("NO_FIELD_VALUES");
					Logger.Log("Wrong value count!");
					FieldNames.Clear();
					FieldValues.Clear();
					return;
				}
			}
			else
			{
				FieldNames.Clear();

				//get all contact fields
				Microsoft.Office.Core.DocumentProperties currentDocProperties = Connect.m_Application.ActiveDocument.CustomDocumentProperties as Microsoft.Office.Core.DocumentProperties;

				foreach (object item in currentDocProperties)
				{
					Microsoft.Office.Core.DocumentProperty prop = item as Microsoft.Office.Core.DocumentProperty;
					if (prop != null && prop.Type == Microsoft.Office.Core.MsoDocProperties.msoPropertyTypeString)
					{
						FieldNames.Add(HashLengthen(prop.Name));

					}
				}
				//end.

				// get the values from the server
				if (FieldNames.Count == 0)
				{
					return;
				}
				if (m_client == TalkToBrowser.CLIENT.WEB)
				{
					FieldValues = m_TalkToServer.GetFieldValueList(RecId, FieldNames);
				}
				else
				{
					FieldValues = m_TalkToBrowser.GetFieldValueList(RecId, FieldNames);
				}

				if (FieldNames.Count != FieldValues.Count)
				{
					Utilities.ShowMessage("NO_FIELD_VALUES");
					Logger.Log("Wrong value count!");
					FieldNames.Clear();
					FieldValues.Clear();
				}

				// The list is stored in m_FieldNames only outside preview mode; UpdateAllFields
				// passes m_FieldNames by ref in either case.
				this.m_FieldNames = FieldNames;
			}
		}

		/// <summary>
		/// Printing the emal merge documents.
		/// </summary>
		/// <param name="bSelected"></param>
		/// <param name="bSave2Valraria"></param>
		public void PrintMergedDocument(bool bSelected, bool bSave2Valraria)
		{
			// Prints the active document merged with the current record, or with each selected
			// record after confirmation, optionally saving each merged copy to the web server
			// first. The printer dialog is shown once and its choice is reused, and cancelling it
			// stops the whole run. Documents already in preview or merge mode are printed as they
			// are.
			CloseFieldSelector();

			// Check word version 
			string version = Connect.m_Application.ProductCode();
			// The first character of the fourth dash-separated group of ProductCode is parsed as a
			// digit, and a 1 switches the print dialog to the older style; a non-digit there makes
			// Int32.Parse throw.
			string[] wordVersion = version.Split("-".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
			char wv = wordVersion[3][0];

			int wordVer = Int32.Parse(wv.ToString());
			bool useXPStyle = false;
			// Word 2003 and lower
			if (wordVer == 1)
				useXPStyle = true;

			ArrayList documentSelectedRecordIds = null;

			if (bSelected)
			{
				documentSelectedRecordIds = TalkToBrowser.GetSelectedRecordIds(m_client);
				if (documentSelectedRecordIds != null && documentSelectedRecordIds.Count > 0)
				{
					string msgText = string.Format(Instance.ResString("ASK_PRINT_CONFIRMATION"), documentSelectedRecordIds.Count);
					string msgCaption = Instance.ResString("TOOLBAR_POPUP_CAPTION");
					if (DialogResult.Yes != MessageBox.Show(msgText, msgCaption, MessageBoxButtons.YesNo))
						return;
				}
				else
				{
					Utilities.ShowMessage("NO_RECORDS_SELECTED_IN_LIST");
					return;
				}
			}
			else
			{
				string BaseURL;
				string Table;
				string currentId = Instance.GetCurrentRecordId(out BaseURL, out Table);
				if (currentId.Length == 0)
				{
					Utilities.ShowMessage((m_client == TalkToBrowser.CLIENT.WEB) ? "NO_RECORDS_SELECTED" : "NO_RECORDS_SELECTED_MAX");
					return;
				}
				documentSelectedRecordIds = new ArrayList();
				documentSelectedRecordIds.Add(currentId);
			}
			if (documentSelectedRecordIds == null || documentSelectedRecordIds.Count == 0)
			{
				return;
			}

			SaveDocumentDlg savedDlg = null;
			// Saving applies only to the web client, and cancelling the save dialog cancels
			// printing.
			if (bSave2Valraria && m_client == TalkToBrowser.CLIENT.WEB)
			{
				string CurrentRecId;
				// The current-record option is enabled only when not printing a selection, and the
				// selected-records option only when printing one.
				savedDlg = GetSaveDocumentProperties(out CurrentRecId, !bSelected, bSelected);
				if (savedDlg == null)
				{
					return;
				}
			}

			PrintDialog printDialog = null;
			System.Drawing.Printing.PrinterSettings printerSettings = null;
			for (int n = 0; n < documentSelectedRecordIds.Count; n++)
			{
				string RecId = documentSelectedRecordIds[n] as string;
				if (RecId == null || "" == RecId)
				{
					continue;
				}

				// A preview or merge document is printed as shown for each id, so every pass
				// prints the same content; with saving on, it is also uploaded once per record.
				if (PreviewMode() || MergeMode())
				{
					if (savedDlg != null)
					{
						SaveDocumentToServer(Connect.m_Application.ActiveDocument, savedDlg, RecId);
					}
					if (printDialog == null)
					{
						// show the printer dialog 
						printDialog = new PrintDialog();

						// Word 2003 and lower need to use the style
						if (useXPStyle)
							printDialog.UseEXDialog = true;

						// A hidden top-most owner form keeps the print dialog in front of Word.
						System.Windows.Forms.Form frm = new System.Windows.Forms.Form();
						frm.Activate();
						frm.TopMost = true;
						frm.Focus();
						frm.Visible = false;
						DialogResult result = printDialog.ShowDialog(frm);

						if (!result.Equals(DialogResult.OK))
						{
							frm.Close();
							return;
						}
						frm.Close();
						// Word prints through ActivePrinter, so the chosen printer and orientation
						// are copied onto the application and the document.
						Connect.m_Application.ActivePrinter = printDialog.PrinterSettings.PrinterName;
						if (printDialog.PrinterSettings.DefaultPageSettings.Landscape)
						{
							Connect.m_Application.ActiveDocument.PageSetup.Orientation = Microsoft.Office.Interop.Word.WdOrientation.wdOrientLandscape;
						}
						else
						{
							Connect.m_Application.ActiveDocument.PageSetup.Orientation = Microsoft.Office.Interop.Word.WdOrientation.wdOrientPortrait;
						}
					}
					object nothing = System.Reflection.Missing.Value;
					Connect.m_Application.ActiveDocument.PrintOut(ref nothing, ref nothing, ref nothing, ref nothing,
						ref nothing, ref nothing, ref nothing, ref nothing, ref nothing, ref nothing,
						ref nothing, ref nothing, ref nothing, ref nothing, ref nothing, ref nothing, ref nothing, ref nothing);
				}
				else
				{
					Aspose.Words.Document cloneDoc = null;
					// Outside preview mode, each record gets its own merged document from
					// UpdateAllFields.
					Aspose.Words.Document modifiedDocument = UpdateAllFields(RecId, ref cloneDoc);
					if (savedDlg != null && modifiedDocument != null)
					{
						//temp file path of the merged document which is saved to the server.
						string MailMergePrintFileFullPath = System.IO.Path.GetTempFileName();
						MailMergePrintFileFullPath = MailMergePrintFileFullPath + DataManager.MAX_TEMPDOCX_EXT;

						System.IO.MemoryStream ms4Save2Server = new System.IO.MemoryStream();
						try
						{
							modifiedDocument.Save(ms4Save2Server, Aspose.Words.SaveFormat.Docx);
							Byte[] printFileData = ms4Save2Server.ToArray();
							SaveDocumentToServer(MailMergePrintFileFullPath, printFileData, savedDlg, RecId);
							ms4Save2Server.Close();
						}
						finally
						{
							if (ms4Save2Server != null)
								ms4Save2Server.Dispose();
						}
					}
					if (modifiedDocument != null)
					{
						if (printDialog == null)
						{
							// show the printer dialog 
							printDialog = new PrintDialog();

							// Word 2003 and lower need to use the style
							if (useXPStyle)
								printDialog.UseEXDialog = true;

							System.Windows.Forms.Form frm = new System.Windows.Forms.Form();
							frm.Activate();
							frm.TopMost = true;
							frm.Focus();
							frm.Visible = false;
							DialogResult result = printDialog.ShowDialog(frm);

							if (!result.Equals(DialogResult.OK))
							{
								frm.Close();
								return;
							}
							frm.Close();

							// Only the printer settings are kept, because the dialog is disposed
							// here; later records reuse those settings.
							printerSettings = printDialog.PrinterSettings;

							printDialog.Dispose();

						}

						//use for thread safe connect.m_Application.
						PrintHelper ph = new PrintHelper(modifiedDocument);

						// Printing runs on its own thread through PrintHelper, and Join blocks
						// until that thread ends, so records print one after another.
						System.Threading.Thread oThread = new System.Threading.Thread(() => ph.Print(printerSettings));

						// Start the thread
						oThread.Start();

						// wait for the print thread to finish
						oThread.Join();
					}

				}
			}

			// dispose printDialog object
			if (printDialog != null)
				printDialog.Dispose();
		}

		/// <summary>
		/// Read last used client option from registry
		/// </summary>
		/// <returns>client type</returns>
		public static TalkToBrowser.CLIENT ReadClientLastSession()
		{
			// Reads the LastUsed DWORD under the add-in key in the current user's registry: 0
			// means WIN and 1 means WEB, while a missing key, a missing value or any other number
			// gives NOTSET.
			var valraria = Microsoft.Win32.Registry.CurrentUser;
			string path = "SOFTWARE\\Valraria Software\\WordAddIn";
			var skey = valraria.OpenSubKey(path);

			if (skey == null)
			{
				return TalkToBrowser.CLIENT.NOTSET;
			}

			int val;
			try
			{
				// A missing value comes back as null, so the cast throws, and the catch turns that
				// into NOTSET.
				val = (int)skey.GetValue("LastUsed");
			}
			catch
			{
				return TalkToBrowser.CLIENT.NOTSET;
			}

			if (val == 0)
			{
				return TalkToBrowser.CLIENT.WIN;
			}
			else if (val == 1)
			{
				return TalkToBrowser.CLIENT.WEB;
			}
			return TalkToBrowser.CLIENT.NOTSET;
		}

		/// <summary>
		/// Writes last used client type to the registry
		/// </summary>
		/// <param name="client"></param>
		private void WriteClientLastSession(TalkToBrowser.CLIENT client)
		{
			// Stores 0 for WIN and 1 for WEB, matching ReadClientLastSession; NOTSET is never
			// stored, although the key is still created first.
			var valraria = Microsoft.Win32.Registry.CurrentUser;
			string path = "SOFTWARE\\Valraria Software\\WordAddIn";
			var skey = valraria.CreateSubKey(path);

			if (skey == null)
			{
				return;
			}

			if (client == TalkToBrowser.CLIENT.NOTSET)
			{
				return;
			}

			int val = 0;
			if (client == TalkToBrowser.CLIENT.WEB)
			{
				val = 1;
			}

			skey.SetValue("LastUsed", val, Microsoft.Win32.RegistryValueKind.DWord);
		}

		//Dictionary used for getting translated interface strings
		private Dictionary<string, string> m_CustomizedStrings = null;
		/// <summary>
		/// Created on first use by ResString from the resources embedded in this assembly; the
		/// customized strings above are filled once by ClientIsRunning and take precedence over it.
		/// </summary>
		private ResourceManager m_ResManager = null;

		/// <summary>
		/// gets a string resource translation, can be customized
		/// if in the thin client
		/// </summary>
		/// <param name="Name">name/id of string resource</param>
		/// <returns></returns>
		public string ResString(string Name)
		{
			// Looks up Name first in the customized strings and then in the embedded resources;
			// literal backslash-r backslash-n sequences in the text become real line breaks. If an
			// exception occurs, it is shown and "" is returned.
			Logger.Enter("ResString");
			string csRes = "";
			try
			{
				if ((m_CustomizedStrings != null) && (m_CustomizedStrings.ContainsKey(Name)))
				{
					csRes = m_CustomizedStrings[Name];
				}
				else
				{
					if (m_ResManager == null)
					{
						// resources are embedded in DLL under respective culture names e.g. en-US.
						System.Reflection.Assembly a = System.Reflection.Assembly.GetExecutingAssembly();
						string[] res = a.GetManifestResourceNames();
						m_ResManager = new ResourceManager("CyteDor.Resource", a);
					}
					csRes = m_ResManager.GetString(Name);
				}
			}
			catch (Exception ex)
			{
				Utilities.ShowException(ex);
			}

			Logger.Leave("ResString");
			return csRes.Replace("\\r\\n", "\r\n");
		}

		/// <summary>
		/// Brings up the Save Document dialog box for saving
		/// to Valraria and populates the data with its contents
		/// </summary>
		/// <param name="sCurrentRecId">current record ID</param>
		/// <param name="bEnableCurrent">if current records is enabled for emails merge saving</param>
		/// <param name="bEnableSelected">if selected records is enabled for emails merge saving</param>
		/// <returns>Save document dialog box or null</returns>
		private SaveDocumentDlg GetSaveDocumentProperties(out string sCurrentRecId, bool bEnableCurrent, bool bEnableSelected)
		{
			// Returns the filled save dialog, or null if the client is not WEB, the server checks
			// fail, there is no current record, the options cannot be read or the user cancels.
			// sCurrentRecId is set as soon as the record is known, so it may be set even when null
			// is returned.
			Dictionary<string, string> FullAccess = null;
			Dictionary<string, string> ReadAccess = null;
			Dictionary<string, string> Users = null;

			string Owner = null;
			string Description = null;
			string Category = null;
			string Extra = null;

			sCurrentRecId = null;
			if (m_client != TalkToBrowser.CLIENT.WEB)
			{
				Utilities.ShowMessage("MAX_CLIENT_FUNCTION_NOT_SUPPORTED");
				return null;
			}
			bool ReloadFields = false;
			if (!m_TalkToServer.LoadBaseURL(ref ReloadFields))
			{
				return null;
			}
			if (!m_TalkToServer.ValidateInterfaceVersion())
			{
				return null;
			}

			string BaseURL, Table;
			sCurrentRecId = Instance.GetCurrentRecordId(out BaseURL, out Table);
			if (sCurrentRecId.Length == 0)
			{
				Utilities.ShowMessage((m_client == TalkToBrowser.CLIENT.WEB) ? "NO_RECORDS_SELECTED" : "NO_RECORDS_SELECTED_MAX");
				return null;
			}

			if (!m_TalkToServer.GetDocumentOptions(
				sCurrentRecId, Table,
				out FullAccess, out ReadAccess, out Users,
				out Owner, out Description, out Category, out Extra))
			{
				return null;
			}

			// show the save as dialog box and get result
			Document currentDoc = Connect.m_Application.ActiveDocument;
			SaveDocumentDlg dlg = new SaveDocumentDlg(currentDoc.Name, FullAccess, ReadAccess,
				Users, Owner, Description, Category, Extra, bEnableCurrent, bEnableSelected);
			if (DialogResult.OK != dlg.ShowDialog())
			{
				return null;
			}

			// An unsaved document is unprotected and saved to a temp name so its latest content is
			// on disk before uploading; protection errors are ignored.
			if (!currentDoc.Saved)
			{
				string generatedTempFilePath = this.GenerateTempDocNameFromCurrentDoc();
				object generatedTempFilePathComObject;
				try
				{
					generatedTempFilePathComObject = System.Reflection.Missing.Value;
					currentDoc.Unprotect(ref generatedTempFilePathComObject);
				}
				catch (Exception ex)
				{ }
				object doc2Save = generatedTempFilePath;
				object wdFormatComObject = Microsoft.Office.Interop.Word.WdSaveFormat.wdFormatDocumentDefault;
				object missing = System.Reflection.Missing.Value;
				currentDoc.SaveAs(ref doc2Save, ref wdFormatComObject,
					ref missing, ref missing, ref missing, ref missing,
					ref missing, ref missing, ref missing, ref missing,
					ref missing, ref missing, ref missing, ref missing,
					ref missing);
			}

			return dlg;
		}

		/// <summary>
		/// Uploads the Word document for one record: it unprotects the document, saves it under a
		/// new temp name and uploads that file. The file the document had been open under before
		/// the save is then deleted, even if the upload threw, and deletion errors are ignored.
		/// </summary>
		private void SaveDocumentToServer(Microsoft.Office.Interop.Word.Document document, SaveDocumentDlg dlg, string sRecIdSaveTo)
		{
			ArrayList recIds = new ArrayList();
			recIds.Add(sRecIdSaveTo);
			string tempFile = document.FullName;
			string generatedTempFilePath = this.GenerateTempDocNameFromCurrentDoc();

			try
			{
				object generatedTempFilePathComObject = System.Reflection.Missing.Value;
				document.Unprotect(ref generatedTempFilePathComObject);
			}
			catch (Exception ex)
			{ }

			try
			{
				object generatedTempFilePathComObject = generatedTempFilePath;
				object wdFormatComObject = Microsoft.Office.Interop.Word.WdSaveFormat.wdFormatDocumentDefault;
				object missing = System.Reflection.Missing.Value;
				document.SaveAs(ref generatedTempFilePathComObject, ref wdFormatComObject,
					ref missing, ref missing, ref missing, ref missing,
					ref missing, ref missing, ref missing, ref missing,
					ref missing, ref missing, ref missing, ref missing,
					ref missing);
				// SaveAs has renamed the document, so FullName now gives the path that was
				// actually written.
				generatedTempFilePath = document.FullName;

				Cursor.Current = Cursors.WaitCursor;
				m_TalkToServer.SaveDocument(recIds, generatedTempFilePath, generatedTempFilePath,
					dlg.DocName, dlg.DocDescription, dlg.DocOwner,
					dlg.DocReadAccess, dlg.DocCategory);
			}
			finally
			{
				try
				{
					System.IO.File.Delete(tempFile);
				}
				catch (Exception ex)
				{
				}
			}
		}

		/// <summary>
		/// Uploads an existing file for one record and always deletes it afterwards, ignoring
		/// deletion errors.
		/// </summary>
		private void SaveDocumentToServer(string sTempFileName, SaveDocumentDlg dlg, string sRecIdSaveTo)
		{
			ArrayList recIds = new ArrayList();
			recIds.Add(sRecIdSaveTo);
			try
			{
				Cursor.Current = Cursors.WaitCursor;
				m_TalkToServer.SaveDocument(recIds, sTempFileName, sTempFileName,
					dlg.DocName, dlg.DocDescription, dlg.DocOwner,
					dlg.DocReadAccess, dlg.DocCategory);
			}
			finally
			{
				try
				{
					System.IO.File.Delete(sTempFileName);
				}
				catch (Exception ex)
				{
				}
			}
		}

		/// <summary>
		/// Uploads in-memory bytes under sTempFileName; nothing is deleted, because no file is
		/// written here.
		/// </summary>
		private void SaveDocumentToServer(string sTempFileName, byte[] FileData, SaveDocumentDlg dlg, string sRecIdSaveTo)
		{
			ArrayList recIds = new ArrayList();
			recIds.Add(sRecIdSaveTo);
			Cursor.Current = Cursors.WaitCursor;
			m_TalkToServer.SaveDocument(recIds, FileData, sTempFileName,
				dlg.DocName, dlg.DocDescription, dlg.DocOwner,
				dlg.DocReadAccess, dlg.DocCategory);
		}

		/// <summary>
		/// Saves a copy of the document to a fresh temp file, then saves it back under its own path
		/// so Word keeps pointing at the original; the copy is uploaded as a new template and then
		/// deleted.
		/// </summary>
		private void SaveTemplateToServer(Microsoft.Office.Interop.Word.Document document,
			string name, string fullAccess, string readAccess, string description)
		{
			string tempFile = document.FullName;
			string sTempFileName = System.IO.Path.GetTempFileName();
			try
			{
				object missing = System.Reflection.Missing.Value;
				document.Unprotect(ref missing);
			}
			catch (Exception ex)
			{ }

			try
			{
				object sTempFileNameComObject = sTempFileName;
				object missing = System.Reflection.Missing.Value;
				document.SaveAs(ref sTempFileNameComObject, ref missing, ref missing, ref missing, ref missing,
					 ref missing, ref missing, ref missing, ref missing, ref missing,
					 ref missing, ref missing, ref missing, ref missing, ref missing);

				object tempFileComObject = tempFile;
				document.SaveAs(ref tempFileComObject, ref missing, ref missing, ref missing, ref missing,
					 ref missing, ref missing, ref missing, ref missing, ref missing,
					 ref missing, ref missing, ref missing, ref missing, ref missing);

				Cursor.Current = Cursors.WaitCursor;
				m_TalkToServer.SaveTemplate(sTempFileName, "", document.FullName,
					name, fullAccess, readAccess, description);
			}
			finally
			{
				System.IO.File.Delete(sTempFileName);
			}
		}

		/// <summary>
		/// Follows the same save-copy-and-restore sequence as SaveTemplateToServer, sending the
		/// copy as a replacement for templateKey.
		/// </summary>
		private void UpdateTemplateToServer(Microsoft.Office.Interop.Word.Document document, string templateKey)
		{
			string tempFile = document.FullName;
			string sTempFileName = System.IO.Path.GetTempFileName();
			try
			{
				object missing = System.Reflection.Missing.Value;
				document.Unprotect(ref missing);
			}
			catch (Exception ex)
			{ }

			try
			{
				object sTempFileNameComObject = sTempFileName;
				object missing = System.Reflection.Missing.Value;
				document.SaveAs(ref sTempFileNameComObject, ref missing, ref missing, ref missing, ref missing,
					 ref missing, ref missing, ref missing, ref missing, ref missing,
					 ref missing, ref missing, ref missing, ref missing, ref missing);

				object tempFileComObject = tempFile;
				document.SaveAs(ref tempFileComObject, ref missing, ref missing, ref missing, ref missing,
					 ref missing, ref missing, ref missing, ref missing, ref missing,
					 ref missing, ref missing, ref missing, ref missing, ref missing);

				Cursor.Current = Cursors.WaitCursor;
				m_TalkToServer.SaveTemplate(sTempFileName, templateKey, tempFile,
					"", "", "", "");
			}
			finally
			{
				System.IO.File.Delete(sTempFileName);
			}
		}

		/// <summary>
		/// Saves the document to the server for the current record or for every selected one.
		/// Preview and merge documents are uploaded as they are. Otherwise each record gets its own
		/// merged copy, and if a document name was given, the active document is also saved to the
		/// temp folder under that name.
		/// </summary>
		public void SaveDocument()
		{
			CloseFieldSelector();
			string sCurrentRecId;

			// Deletes earlier upload temp files named with MAX_TEMPDOCX; files that are still
			// locked are left in place.
			string[] tempFiles = System.IO.Directory.GetFiles(System.IO.Path.GetTempPath(), "*" + MAX_TEMPDOCX + ".docx");
			foreach (string f in tempFiles)
			{
				try
				{
					System.IO.File.Delete(f);
				}
				catch (Exception fileEx)
				{ }
			}

			ArrayList selectedRecIds = TalkToBrowser.GetSelectedRecordIds(m_client);
			bool bSelected = false;
			if (selectedRecIds == null || selectedRecIds.Count == 0)
			{
				string BaseURL;
				string Table;
				string currentId = Instance.GetCurrentRecordId(out BaseURL, out Table);
				if (currentId == null || currentId.Length == 0)
				{
					Utilities.ShowMessage("NO_RECORDS_SELECTED_IN_LIST");
					return;
				}
				selectedRecIds = new ArrayList();
				selectedRecIds.Add(currentId);
			}
			else
			{
				bSelected = true;
			}
			// Preview and merge documents already hold one record's data, so the selected-records
			// option is turned off for them.
			if (this.PreviewMode())
			{
				//disable the selected check box.
				bSelected = false;
			}
			if (this.MergeMode())
			{
				//disable the selected check box.
				bSelected = false;
			}

			SaveDocumentDlg savedDlg = null;
			if (this.MergeMode())
			{
				savedDlg = GetSaveDocumentProperties(out sCurrentRecId, true, false);
			}
			else
			{
				savedDlg = GetSaveDocumentProperties(out sCurrentRecId, true, bSelected);
			}
			if (savedDlg == null)
			{
				return;
			}
			// Unless the dialog's selection option is on, only the record returned by the dialog
			// is saved.
			if (!savedDlg.IsSelected)
			{
				selectedRecIds = new ArrayList();
				selectedRecIds.Add(sCurrentRecId);
			}
			if (selectedRecIds == null || selectedRecIds.Count == 0)
			{
				return;
			}
			Cursor.Current = Cursors.WaitCursor;
			Aspose.Words.Document cloneDoc;
			foreach (String RecId in selectedRecIds)
			{
				//Preivew mode.
				if (this.PreviewMode() == true || this.MergeMode() == true)
				{
					this.SaveDocumentToServer(Connect.m_Application.ActiveDocument,
						savedDlg, RecId);
				}
				else//Non preview mode.
				{
					cloneDoc = null;
					Aspose.Words.Document modifiedDocument = UpdateAllFields(RecId, ref cloneDoc);
					if (modifiedDocument != null)
					{
						String tempFilePath = System.IO.Path.GetTempFileName();
						tempFilePath = tempFilePath + DataManager.MAX_TEMPDOCX_EXT;

						// The upload overload below deletes this temp file once it is done.
						modifiedDocument.Save(tempFilePath);

						this.SaveDocumentToServer(tempFilePath,
							savedDlg, RecId);

						//save the merged doc to file.
						String toFileName = savedDlg.DocName;
						if (toFileName != null && toFileName.Length > 0)
						{
							String pathToSave = System.IO.Path.GetTempPath();
							String tempFileName = System.IO.Path.GetTempFileName();
							// Takes the stem of a fresh temp name, such as tmp1A2B from
							// tmp1A2B.tmp, to make the saved name unique, so DocName "Letter"
							// gives %TEMP%\Letter_tmp1A2B.
							String fileName = tempFileName.Substring(tempFileName.LastIndexOf(System.IO.Path.DirectorySeparatorChar) + 1);
							if (fileName.IndexOf(".") > 0)
							{
								fileName = fileName.Substring(0, fileName.IndexOf("."));
							}

							String fullToFilePath = pathToSave + toFileName + "_" + fileName;
							//output merged document name as Save settings
							Microsoft.Office.Interop.Word.Document currentDocument = Connect.m_Application.ActiveDocument;

							object fullToFilePathComObject = fullToFilePath;
							object missing = System.Reflection.Missing.Value;
							object wdFormatComObject = Microsoft.Office.Interop.Word.WdSaveFormat.wdFormatDocumentDefault;
							currentDocument.SaveAs(ref fullToFilePathComObject, ref wdFormatComObject,
								ref missing, ref missing, ref missing, ref missing,
								ref missing, ref missing, ref missing, ref missing,
								ref missing, ref missing, ref missing, ref missing,
								ref missing);
						}
						//save to file end.

					}
				}
			}
		}

		/// <summary>
		/// Gets selected Address Book entry records ids for printing
		/// </summary>
		/// <returns>array list of selected address book entry ids</returns>
		private ArrayList GetSelectedABEntriesForPrinting()
		{
			// Returns the selected record ids, or the current record when none are selected;
			// returns null with a message when the current module is not ab or no record is
			// available.
			CloseFieldSelector();
			string BaseURL;
			string Table;
			string currentId = Instance.GetCurrentRecordId(out BaseURL, out Table);
			if (Table != "ab")
			{
				Utilities.ShowMessage("MODULE_NO_PRINT");
				return null;
			}

			ArrayList selectedRecIds = TalkToBrowser.GetSelectedRecordIds(m_client);

			if (selectedRecIds.Count == 0)
			{
				if (String.IsNullOrEmpty(currentId))
				{
					Utilities.ShowMessage((m_client == TalkToBrowser.CLIENT.WEB) ? "NO_RECORDS_SELECTED" : "NO_RECORDS_SELECTED_MAX");
					return null;
				}
				selectedRecIds.Add(currentId);
			}
			return selectedRecIds;
		}

		/// <summary>
		/// Prints mail labels of selected or current AB entries
		/// </summary>
		public void PrintLabels()
		{
			// Collects the records, loads the client fields and, on the web client, the envelope
			// format, then asks for label options. The web client fills server-formatted addresses
			// into Word's label table, while the WIN client runs a Word mail merge. Screen
			// updating is off during the build and is restored even if the build fails.
			Cursor.Current = Cursors.WaitCursor;

			//gets the address book entries ids.
			ArrayList ABEntriesIds = GetSelectedABEntriesForPrinting();
			if (ABEntriesIds == null)
			{
				return;
			}
			//connects office to retrieve the client fields from web browser, so the user can select which fields to be included.
			LoadFields(mxTable.tblClients);

			//prompt the user to select the fields.
			PrintLabelsDlg dlg = new PrintLabelsDlg(ABEntriesIds.Count);
			if (DialogResult.OK != dlg.ShowDialog())
			{
				return;
			}

			if (m_client == TalkToBrowser.CLIENT.WEB)
			{
				//create the address labels.
				ArrayList FormatedAddresses = GetCustomFormatAddress(ABEntriesIds);
				Connect.m_Application.ScreenUpdating = false;
				try
				{
					DoPrintWebLabels(ABEntriesIds, FormatedAddresses, dlg.AllCapitals, dlg.FirstLineText,
						dlg.SecondLineFieldName, dlg.CustomizeStartPos, dlg.LogText);
				}
				finally
				{
					Connect.m_Application.ScreenUpdating = true;
				}
			}
			else
			{
				Connect.m_Application.ScreenUpdating = false;
				try
				{
					DoPrintLabels(ABEntriesIds, dlg.AllCapitals, dlg.FirstLineText, dlg.SecondLineFieldName,
						dlg.CustomizeStartPos, dlg.LogText);
				}
				finally
				{
					Connect.m_Application.ScreenUpdating = true;
				}
			}

		}

		/// <summary>
		/// Word merge field names here are field ids with the dots removed, so C.ZipCode becomes
		/// CZipCode, both in the inserted fields and in the data source header.
		/// </summary>
		private string DataSourceFieldId(string sFieldId)
		{
			return sFieldId.Replace(".", "");
		}

		/// <summary>
		/// Inserts a merge field at the selection and records its id in Fields. It then ends the
		/// line when sWrapText is null, types sWrapText when it is non-empty, and adds nothing for
		/// "". Field ids are resolved from display names, except for the first-line pseudo id.
		/// </summary>
		private void AddPrintField(string sFieldName, List<string> Fields, string sWrapText)
		{
			string fieldId = (FIRST_LINE_TEXT == sFieldName) ? sFieldName : DisplayNameToFieldName(mxTable.tblClients, sFieldName);
			Fields.Add(fieldId);

			Microsoft.Office.Interop.Word.Selection selection = Connect.m_Application.ActiveDocument.ActiveWindow.Selection;
			Microsoft.Office.Interop.Word.Fields Fields2 = Connect.m_Application.ActiveDocument.Fields;
			Microsoft.Office.Interop.Word.Range range = selection.Range;

			object typeMergeField = Microsoft.Office.Interop.Word.WdFieldType.wdFieldMergeField;
			object wrapMergeField = DataSourceFieldId(fieldId);
			object missing = System.Reflection.Missing.Value;
			Fields2.Add(range, ref typeMergeField, ref wrapMergeField, ref missing);
			if (sWrapText == null)
			{
				selection.TypeParagraph();
			}
			else if (!string.IsNullOrEmpty(sWrapText))
			{
				selection.TypeText(sWrapText);
			}
		}

		/// <summary>
		/// Writes a temp CSV with the dotless field names as its header and 99 rows whose first
		/// column holds 1 to 99 and whose other columns are empty, so a preview shows each label's
		/// position number. With fields A.B and C.D the lines read "AB,CD", then "1,", "2," and so
		/// on.
		/// </summary>
		private string CreateNumbersDataSource(List<string> Fields)
		{
			string sDataSource = "";
			string sTempLine = "";
			foreach (string sFieldId in Fields)
			{
				if (sDataSource != "")
				{
					sDataSource += ",";
					sTempLine += ",";
				}
				sDataSource += DataSourceFieldId(sFieldId);
			}
			sDataSource += "\r\n";

			for (int i = 1; i < 100; ++i)
			{
				sDataSource += i.ToString() + sTempLine + "\r\n";
			}

			string dataFileName = System.IO.Path.GetTempFileName();
			System.IO.File.WriteAllText(dataFileName, sDataSource);
			return dataFileName;
		}

		/// <summary>
		/// Fetches the listed fields of one record in a single call and maps each name to its
		/// value, with the first occurrence winning; C.ZipCode is upper-cased. A count mismatch
		/// shows a message and returns an empty map.
		/// </summary>
		private Dictionary<string, string> GetRecFieldValues(string sRecId, List<string> Fields)
		{
			Dictionary<string, string> dicValues = new Dictionary<string, string>();
			ArrayList fieldInfos;
			ArrayList fieldNames = new ArrayList();

			fieldNames.AddRange(Fields);

			if (m_client == TalkToBrowser.CLIENT.WEB)
			{
				fieldInfos = m_TalkToServer.GetFieldValueList(sRecId, fieldNames);
			}
			else
			{
				fieldInfos = m_TalkToBrowser.GetFieldValueList(sRecId, fieldNames);
			}

			if (fieldNames.Count != fieldInfos.Count)
			{
				Utilities.ShowMessage("NO_FIELD_VALUES");
				Logger.Log("Wrong value count!");
			}
			else
			{
				for (int i = 0; i < fieldNames.Count; ++i)
				{
					if (!dicValues.ContainsKey(fieldNames[i] as string))
					{
						// The C.ZipCode needs to ba all capital for the preview to show correctly.
						if (fieldNames[i] as string == "C.ZipCode")
						{
							dicValues.Add(fieldNames[i] as string, (fieldInfos[i] as string).ToUpper());
						}
						else
						{
							dicValues.Add(fieldNames[i] as string, fieldInfos[i] as string);
						}
					}
				}
			}
			return dicValues;
		}

		/// <summary>
		/// Prepares a value for the uppercase CSV: commas, semicolons, periods and colons become
		/// spaces and quotes are doubled, so St. "A", NY becomes ST  ""A""  NY.
		/// </summary>
		private string MakeAllCapitals(string sValue)
		{
			return sValue.Replace(",", " ").Replace(";", " ").Replace(".", " ").Replace(":", " ").Replace("\"", "\"\"").ToUpper();
		}

		/// <summary>
		/// Writes the label or envelope CSV and returns its path. The file has a header of dotless
		/// field names, nStartPos-1 blank rows so merging starts at the chosen label, and one row
		/// per record. Commas in values become spaces and quotes are doubled. When sLogNote is set,
		/// a merge note naming the person or company is written to each record.
		/// </summary>
		private string CreateDataSource(int nStartPos, ArrayList RecIds, List<string> Fields,
			bool bAllCapitals, string sFirstLineText, string sLogNote)
		{
			string sDataSource = "";
			string sTempLine = "";
			string lastName = "";
			string firstName = "";
			string company = "";

			// The first-line text becomes its own leading column and is written with the same text
			// in every row.
			if (!string.IsNullOrEmpty(sFirstLineText))
			{
				sDataSource += FIRST_LINE_TEXT;
			}
			foreach (string sFieldId in Fields)
			{
				if (sDataSource != "")
				{
					sDataSource += ",";
					sTempLine += ",";
				}
				sDataSource += DataSourceFieldId(sFieldId);
			}
			sDataSource += "\r\n";
			sTempLine += "\r\n";

			// A start position of 3 inserts two blank rows, so the first record lands on the third
			// label.
			for (int i = 1; i < nStartPos; ++i)
			{
				sDataSource += sTempLine;
			}

			foreach (string RecId in RecIds)
			{
				Dictionary<string, string> dicValues = GetRecFieldValues(RecId, Fields);

				bool bFirstField = true;
				string sLineInfo = "";

				if (!string.IsNullOrEmpty(sFirstLineText))
				{
					sLineInfo = sFirstLineText.Replace(",", " ").Replace("\"", "\"\"");
					bFirstField = false;
				}

				int iTemp = 0;
				foreach (string sField in Fields)
				{
					if (!bFirstField)
					{
						sLineInfo += ",";
					}
					bFirstField = false;
					if (dicValues.ContainsKey(sField))
					{
						string strFieldValue = dicValues[sField];
						// With an envelope format loaded, a field mapped to a display name that is
						// not last on its line gets a trailing space, so adjacent tokens do not
						// run together.
						if (AddressNameCodes.Count > 0)
						{
							string sNameCode = "";
							try
							{
								// A field id with no mapping throws KeyNotFoundException here; the
								// exception is swallowed and sNameCode stays empty.
								sNameCode = AddressNameCodes[sField];
							}
							catch (Exception) { }
							if (sNameCode != null && sNameCode.Length > 0 && m_AddressMergeFields[sNameCode] != null)
							{
								strFieldValue = dicValues[sField].Replace(",", " ").Replace("\"", "\"\"");
								if (strFieldValue.Length > 0)
									strFieldValue += " ";
							}

						}
						else if (sField == "C.MrMs" || sField == "C.FirstName" || sField == "C.City" || sField == "C.StateProvince")
						{
                            // Without a format, these four fields get a trailing space. One more
                            // space is added before a C.StateProvince that is empty and followed
                            // by a non-empty C.ZipCode, or directly before a non-empty C.ZipCode.
                            // For example, City "Boise", an empty state and zip "83702" give
                            // "Boise  ".
                            strFieldValue = dicValues[sField].Replace(",", " ").Replace("\"", "\"\"");
                            if (strFieldValue.Length > 0)
                                strFieldValue += " ";

							if (iTemp < Fields.Count - 2 && Fields[iTemp + 1] == "C.StateProvince")
							{
								string strFieldValue2 = dicValues[Fields[iTemp + 1]].Replace(",", " ").Replace("\"", "\"\"");
								if (strFieldValue2.Length == 0 && Fields[iTemp + 2] == "C.ZipCode")
								{
									string strFieldValue3 = dicValues[Fields[iTemp + 2]].Replace(",", " ").Replace("\"", "\"\"");
									if (strFieldValue3.Length > 0 && strFieldValue.Length > 0)
									{
										strFieldValue += " ";
									}
								}
							}
							else if (iTemp < Fields.Count - 1 && Fields[iTemp + 1] == "C.ZipCode")
							{
								string strFieldValue2 = dicValues[Fields[iTemp + 1]].Replace(",", " ").Replace("\"", "\"\"");
								if (strFieldValue2.Length > 0 && strFieldValue.Length > 0)
								{
									strFieldValue += " ";
								}
							}

						}

						if (bAllCapitals)
						{
							sLineInfo += MakeAllCapitals(strFieldValue);
						}
						else
						{
							sLineInfo += strFieldValue.Replace(",", " ").Replace("\"", "\"\"");
						}
						// The name fields are kept aside for the merge note, and display names are
						// mapped to ids on each comparison.
						if (sField == DisplayNameToFieldName(mxTable.tblClients, "First Name"))
							firstName = dicValues[sField];
						else if (sField == DisplayNameToFieldName(mxTable.tblClients, "Last Name"))
							lastName = dicValues[sField];
						else if (sField == DisplayNameToFieldName(mxTable.tblClients, "Company"))
							company = dicValues[sField];
					}
					++iTemp;
				}
				sDataSource += sLineInfo + "\r\n";

				if (!string.IsNullOrEmpty(sLogNote))
				{
					// Display person using First Name and Last Name, or the Company.
					string sDispValue = string.Format("{0} {1}", firstName, lastName).Trim();
					if (sDispValue == "")
					{
						sDispValue = company;
					}
					WriteMergeNote(RecId, string.Format("{0} - {1}", sLogNote, sDispValue ), mxMergeAction.actPrintLabel);
				}
			}

			// GetTempFileName creates the file and WriteAllText then overwrites it; the caller
			// deletes it after the merge.
			string dataFileName = System.IO.Path.GetTempFileName();
			System.IO.File.WriteAllText(dataFileName, sDataSource);
			return dataFileName;
		}

		/// <summary>
		/// Returns the client display names that are not already part of the envelope address
		/// layout or the skip list, loading the fields first if none are loaded.
		/// </summary>
		public List<string> EnvelopLabeleMergeFields()
		{
			List<string> ListOfEnvelopAddresseMergetFields = new List<string>();
			if (Instance.m_arClientFieldsDisp.Count == 0)
			{
				LoadAllFields();
			}

			foreach (string fieldDisplayName in Instance.m_arClientFieldsDisp)
			{
				if (!String.IsNullOrEmpty(fieldDisplayName))
				{
					if (!m_AddressMergeFields.ContainsKey(fieldDisplayName) && !m_SkipMergeFields.ContainsKey(fieldDisplayName))
					{
						ListOfEnvelopAddresseMergetFields.Add(fieldDisplayName);
					}
				}
			}

			return ListOfEnvelopAddresseMergetFields;
		}

		/// <summary>
		/// Inserts the merge fields of one label or envelope address at the selection and returns
		/// their ids in order. The first-line text and the second-line field each go on their own
		/// line, followed by the address tokens laid out by their separators. For example, tokens
		/// City "", State "" and Zip null put all three on one line.
		/// </summary>
		private List<string> CreateAddressFields(string sFirstLineText, string sSecondLineFieldName)
		{
			List<string> Fields = new List<string>();

			if (!string.IsNullOrEmpty(sFirstLineText))
			{
				AddPrintField(FIRST_LINE_TEXT, Fields, null);
			}
			if (!string.IsNullOrEmpty(sSecondLineFieldName))
			{
				AddPrintField(sSecondLineFieldName, Fields, null);
			}

			foreach (KeyValuePair<string, string> pair in m_AddressMergeFields)
			{
				AddPrintField(pair.Key, Fields, pair.Value);
			}

			return Fields;
		}

		/// <summary>
		/// Writes each address into the cells of the first table in wordDocument, left to right and
		/// top to bottom, adding rows when the sheet is full; returns false when the document has
		/// no table. In a variable-width table, columns at the minimum width are skipped as gaps,
		/// and short rows of a variable-height table are skipped the same way.
		/// </summary>
		private bool PopulateLabels(ArrayList RecIds, ArrayList adresses,
			bool bAllCapitals, string sFirstLineText, string sSecondLineFieldName, string sLogNote,
			Microsoft.Office.Interop.Word.Document wordDocument)
		{
			if (wordDocument != null && wordDocument.Tables != null && (wordDocument.Tables.Count > 0))
			{
				Microsoft.Office.Interop.Word.Table table = wordDocument.Tables[1];
				int d1 = table.Rows.Count;
				int d2 = table.Columns.Count;
				float widthMin = table.Columns[1].Width; // 54 70 88
				float widthMax = table.Columns[1].Width;
				int idx_r = 0;
				int idx_c = 0;
				// Compares the widths of columns 1 to d2-1 with column 1, and any difference marks
				// the layout as variable width. For widths 180, 10 and 180 the minimum is 10, so
				// column 2 is treated as a gap and columns 1 and 3 get labels.
				if (d2 > 1)
				{
					for (idx_c = 1; idx_c < d2; idx_c++)
					{
						if (table.Columns[idx_c].Width > widthMax)
						{
							widthMax = table.Columns[idx_c].Width;
						}
						else if (table.Columns[idx_c].Width < widthMin)
						{
							widthMin = table.Columns[idx_c].Width;
						}
					}
				}

				// If the table has multiple widths, we need to perform a different algorithm for populating the cells.
				// If min and max is different, then the width is variable and special code for laying out the table is needed.
				bool bHasVariableWidth = false;
				if (widthMin != widthMax)
				{
					bHasVariableWidth = true;
				}

				float heightMin = table.Rows[1].Height;
				float heightMax = table.Rows[1].Height;
				if (d1 > 1)
				{
					for (idx_r = 1; idx_r < d1; idx_r++)
					{
						if (table.Rows[idx_r].Height > heightMax)
						{
							heightMax = table.Rows[idx_r].Height;
						}
						else if (table.Rows[idx_r].Height < heightMin)
						{
							heightMin = table.Rows[idx_r].Height;
						}
					}
				}

				// It seems that if the height is variable as well as the width, we need to adjust for the height in the algorithm.
				bool bHasVariableHeight = false;
				if (heightMin != heightMax)
				{
					bHasVariableHeight = true;
				}

				table.Range.Rows.Alignment = WdRowAlignment.wdAlignRowLeft;
				table.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphLeft;
				// Tables with more than three columns get 3 points of top padding, and all others
				// get 7.
				table.TopPadding = ((float)table.Columns.Count) > 3 ? 3 : 7;

				// This code supports all formats, but mainly the Avery 5160 2-column layout.
				int rowIdx = 1;
				int colIdx;
				int adressIdx = 0;
				// Added to track the rows where a variable height will occur.
				List<int> variableRows = new List<int>();

				// Add support for multiple selected addresses.
				while (adressIdx < adresses.Count)
				{
					for (colIdx = 1; colIdx <= table.Columns.Count; colIdx++)
					{
						if (adressIdx >= adresses.Count)
							break;
						// Each address uses one cell; blank entries inserted for the start
						// position still take a cell but print nothing.
						if (!bHasVariableWidth || (table.Columns[colIdx].Width != widthMin))
						{
							string address = adresses[adressIdx] as string;
							string recId = RecIds[adressIdx] as string;
							// Padding entries have empty text and an empty id, so they skip the
							// extra lines and the merge note.
							if (address.Length > 0 && recId.Length > 0)
							{
								string secondLineValue = "";
								if (sSecondLineFieldName != null && sSecondLineFieldName.Length > 0)
								{
									string secondLineFieldValue = "";
									// The second-line value comes back through the ref argument,
									// while the return value is the person or company name used
									// for the note.
									secondLineValue = GetSecondLineValueAndABNameforWriteMergeNote(recId, sLogNote, sSecondLineFieldName, ref secondLineFieldValue);
									if (secondLineFieldValue.Length > 0)
									{
										address = secondLineFieldValue + "\r\n" + address;
									}
								}
								if (sFirstLineText != null && sFirstLineText.Length > 0)
								{
									address = sFirstLineText + "\r\n" + address;
								}
								if (bAllCapitals)
								{
									address = address.ToUpper();
								}
								if (!string.IsNullOrEmpty(sLogNote))
								{
									string sDispValue = "";
									if ( string.IsNullOrEmpty(secondLineValue) )
									{
										// When no second-line field was requested, the note name
										// is fetched here with a second call.
										secondLineValue = GetSecondLineValueAndABNameforWriteMergeNote(recId, sLogNote, sSecondLineFieldName, ref sDispValue);
									} 
									WriteMergeNote(recId, string.Format("{0} - {1}", sLogNote, secondLineValue), mxMergeAction.actPrintLabel);
								}
							}
							table.Cell(rowIdx, colIdx).Range.Text =  address;
							adressIdx++;
						}
					}
					// When the last row is passed with addresses still left, d1 more rows (one
					// more sheet) are added at heightMax, except that in the variable-height case
					// rows at positions recorded in variableRows get heightMin. Otherwise, a short
					// row that comes next in a variable-height table is recorded and skipped.
					rowIdx++;
					// Add support for multiple selected addresses.
					if( rowIdx > table.Rows.Count && adressIdx < adresses.Count)
					{
						// The row index is only incrmented by one, which doesn't take into consideration the need
						// for multi-columns in a single row.   We need to increment the rows when we move across the first row.
						if (bHasVariableHeight)
						{
							for (int i = 0; i < d1; i++)
							{
								table.Rows.Add(System.Reflection.Missing.Value);
								// The rows where the variable height occurs need to be the heightMin.
								if (variableRows.Contains(i + 1))
									table.Rows[rowIdx + i].Height = heightMin;
								// The row height of other rows should be heightMax.
								else
									table.Rows[rowIdx + i].Height = heightMax;
							}
						}
						else
						{
							for (int i = 0; i < d1; i++)
							{
								table.Rows.Add(System.Reflection.Missing.Value);
								table.Rows[rowIdx + i].Height = heightMax;
							}
						}
					}
					// Short rows are skipped when the height is variable.
					else if (bHasVariableHeight && rowIdx <= table.Rows.Count && table.Rows[rowIdx].Height == heightMin)
					{
						if (!variableRows.Contains(rowIdx))
							variableRows.Add(rowIdx);
						rowIdx++;
					}
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Builds labels from server-formatted addresses without a mail merge. It shows Word's
		/// label dialog on a new document, optionally lets the user pick a start position from a
		/// preview, pads the lists with blanks and fills the table. The result is saved under a
		/// label and envelope temp name, and any error shows its message.
		/// </summary>
		private void DoPrintWebLabels(ArrayList RecIds, ArrayList Addresses,
			bool bAllCapitals, string sFirstLineText, string sSecondLineFieldName, bool bCustomizeStartPos, string sLogNote)
		{
			try
			{
				object missing = System.Reflection.Missing.Value;
				bool TextBoundaries = Connect.m_Application.ActiveDocument.ActiveWindow.View.ShowTextBoundaries;
				float PosSize2Restore = -1;

				Microsoft.Office.Interop.Word.Documents documents = Connect.m_Application.Documents;
				Microsoft.Office.Interop.Word.Document newDocument = documents.Add(ref missing, ref missing, ref missing, ref missing);
				newDocument.MailMerge.MainDocumentType = Microsoft.Office.Interop.Word.WdMailMergeMainDocType.wdMailingLabels;

				Microsoft.Office.Interop.Word.Dialog dlg = Connect.m_Application.Dialogs[Microsoft.Office.Interop.Word.WdWordDialog.wdDialogMailingLabel];

				dlg.Show(ref missing);

				if (bCustomizeStartPos)
				{
					Microsoft.Office.Interop.Word.Range firstRange = newDocument.Paragraphs[1].Range;
					PosSize2Restore = firstRange.Font.Size;
					// The first paragraph is set to 24 points for the preview; paragraphs 1 to
					// Count-1 get the old size back afterwards.
					firstRange.Font.Size = 24;
				}

				int nStartPos = 1;
				if (bCustomizeStartPos)
				{
					Connect.m_Application.ScreenUpdating = true;  // this must be true for the preview window to display.
					newDocument.PrintPreview();
					LabelStartPosDlg labelStartPosDlg = new LabelStartPosDlg();
					if (DialogResult.OK == labelStartPosDlg.ShowDialog())
					{
						nStartPos = labelStartPosDlg.StartPos;
					}
					newDocument.ClosePrintPreview();
					if (PosSize2Restore > 0)
					{
						for (int i = 1; i < newDocument.Paragraphs.Count; i++)
						{
							newDocument.Paragraphs[i].Range.Font.Size = PosSize2Restore;
						}
					}
					Connect.m_Application.ScreenUpdating = false;
				}
				// Blank entries are inserted at the front of the caller's lists, keeping RecIds
				// and Addresses aligned; a start position of 4 adds three blanks.
				if (nStartPos > 1)
				{
					for (int n = 1; n < nStartPos; n++)
					{
						RecIds.Insert(0, "");
						Addresses.Insert(0, "");
					}
				}
				if (PopulateLabels(RecIds, Addresses, bAllCapitals, sFirstLineText, sSecondLineFieldName, sLogNote, newDocument))
				{
					newDocument.ActiveWindow.View.ShowTextBoundaries = TextBoundaries;
					newDocument.ActiveWindow.View.TableGridlines = true;

					// These temp files for print labels and envelopes have the extension valraria_label_envelope.docx.
					// On save they will be sent to the server and removed, but if we don't do that, then they don't get removed. 
					string fileName = System.IO.Path.GetTempFileName();
					fileName += DataManager.MAX_TEMPDOCX_LABEL_ENVELOPE_EXT;
					object fileNameComObject = fileName;
					newDocument.SaveAs(ref fileNameComObject, ref missing, ref missing, ref missing, ref missing, ref missing,
						 ref missing, ref missing, ref missing, ref missing, ref missing, ref missing,
						 ref missing, ref missing, ref missing, ref missing);

					newDocument.Activate();
				}
				else
				{
					// Marking the document as saved lets Close discard it without a prompt when it
					// has no table.
					newDocument.Saved = true;
					newDocument.Close(ref missing, ref missing, ref missing);
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// Runs a Word mail merge for labels. It creates a label document from Word's dialog,
		/// inserts the address fields into the first label and copies them to all labels. It then
		/// attaches a CSV data source and merges to a new document, which is left active. The label
		/// document is closed on failure, and both CSV files are deleted in the finally block.
		/// </summary>
		private void DoPrintLabels(ArrayList RecIds,
			bool bAllCapitals, string sFirstLineText, string sSecondLineFieldName, bool bCustomizeStartPos, string sLogNote)
		{

			string dataFileName = null;
			string dataFileLabelsName = null;

			int nStartPos = 1;
			bool success = false;
			float PosSize2Restore = -1;
			bool ShowTextBoundaries = Connect.m_Application.ActiveDocument.ActiveWindow.View.ShowTextBoundaries;

			// open a new document, we don't want to affect the existing mailmerge.
			Microsoft.Office.Interop.Word.Documents documents = Connect.m_Application.Documents;
			object missing = System.Type.Missing;
			Microsoft.Office.Interop.Word.Document newDocument = documents.Add(ref missing, ref missing, ref missing, ref missing);


			//set the main document type as label.
			newDocument.MailMerge.MainDocumentType = Microsoft.Office.Interop.Word.WdMailMergeMainDocType.wdMailingLabels;
			Microsoft.Office.Interop.Word.Dialog dlg = Connect.m_Application.Dialogs[Microsoft.Office.Interop.Word.WdWordDialog.wdDialogMailingLabel];
			dlg.Show(ref missing);

			//get the merge fields.
			List<string> Fields = CreateAddressFields(sFirstLineText, sSecondLineFieldName);
			try
			{
				//temp init data for position selection
				Cursor.Current = Cursors.WaitCursor;
				if (bCustomizeStartPos)
				{
					// For a custom start position, the labels first show position numbers from a 1
					// to 99 data source in 24-point text, so the user can read them in the
					// preview.
					Microsoft.Office.Interop.Word.Range firstRange = newDocument.Paragraphs[1].Range;
					PosSize2Restore = firstRange.Font.Size;
					firstRange.Font.Size = 24;

					// dataFileName is for preview file.
					dataFileName = CreateNumbersDataSource(Fields);
					newDocument.MailMerge.OpenDataSource(dataFileName, missing, missing, missing,
						missing, missing, missing, missing, missing, missing, missing, missing,
						missing, missing, missing, missing);
				}
				else
				{
					// Without a custom start position, the real records are merged from position
					// 1.
					dataFileLabelsName = CreateDataSource(nStartPos, RecIds, Fields, bAllCapitals, sFirstLineText, sLogNote);
					newDocument.MailMerge.OpenDataSource(dataFileLabelsName, missing, missing, missing,
					missing, missing, missing, missing, missing, missing, missing, missing,
					missing, missing, missing, missing);
				}

				try
				{
					// MailMergePropagateLabel is invoked late-bound through WordBasic to copy the
					// first label's fields into every label; if it fails, the method returns and
					// the finally block closes the document.
					object docOject = Connect.m_Application.WordBasic;
					docOject.GetType().InvokeMember("MailMergePropagateLabel",
						System.Reflection.BindingFlags.InvokeMethod, null, docOject, null);
				}
				catch (Exception)
				{
					return;
				}

				// Data view shows the merged values instead of the field codes.
				newDocument.ActiveWindow.View.MailMergeDataView = true;
				newDocument.ActiveWindow.View.ShowTextBoundaries = true;

				if (bCustomizeStartPos)
				{
					// preview the labels so the user can set the correct start position.
					Connect.m_Application.ScreenUpdating = true;  // this must be true for the preview window to display.
					newDocument.PrintPreview();
					LabelStartPosDlg labelStartPosDlg = new LabelStartPosDlg();
					if (DialogResult.OK == labelStartPosDlg.ShowDialog())
					{
						nStartPos = labelStartPosDlg.StartPos;
					}
					newDocument.ClosePrintPreview();
					if (PosSize2Restore > 0)
					{
						for (int i = 1; i < newDocument.Paragraphs.Count; i++)
						{
							newDocument.Paragraphs[i].Range.Font.Size = PosSize2Restore;
						}
					}

					//Clean the original datasource and create a new one.
					//dataFileLabelsName is for printing labels
					Connect.m_Application.ScreenUpdating = false;
					// The data source is rebuilt with nStartPos-1 blank rows before the records,
					// replacing the numbers source.
					dataFileLabelsName = CreateDataSource(nStartPos, RecIds, Fields, bAllCapitals, sFirstLineText, sLogNote);
					newDocument.MailMerge.OpenDataSource(dataFileLabelsName,
						missing, missing, missing, missing, missing, missing, missing,
						missing, missing, missing, missing, missing, missing, missing,
						missing);
				}

				// the usual opendatasource call and such
				newDocument.MailMerge.Destination = Microsoft.Office.Interop.Word.WdMailMergeDestination.wdSendToNewDocument;
				newDocument.MailMerge.SuppressBlankLines = true;


				// The merge is sent to a new document, which Word makes active; blank lines from
				// empty fields are suppressed.
				newDocument.MailMerge.Execute(ref missing);
				Microsoft.Office.Interop.Word.Document generatedPreviewDocument = Connect.m_Application.ActiveDocument;
				success = true;

				newDocument.ActiveWindow.View.ShowTextBoundaries = ShowTextBoundaries;
				newDocument.Close(false, missing, missing);
				generatedPreviewDocument.Activate();
			}
			finally
			{
				if (!success)
				{
					// if something fails then restore the view options
					newDocument.ActiveWindow.View.ShowTextBoundaries = ShowTextBoundaries;
					newDocument.Close(false, missing, missing);

				}
				if (!String.IsNullOrEmpty(dataFileName))
				{
					// remove temporary data file
					System.IO.File.Delete(dataFileName);
				}

				if (!String.IsNullOrEmpty(dataFileLabelsName))
				{
					// remove temporary data file
					System.IO.File.Delete(dataFileLabelsName);
				}
			}
		}

		/// <summary>
		/// Prints envelopes for selected AB entries or current AB entry
		/// </summary>
		public void PrintEnvelopes()
		{
			// Follows the same flow as PrintLabels, but for envelopes; the options dialog is given
			// Word's user address as the default return address.
			Cursor.Current = Cursors.WaitCursor;

			// gets the address book entry records ids.
			ArrayList ABEntriesIds = GetSelectedABEntriesForPrinting();
			if (ABEntriesIds == null)
			{
				return;
			}

			//connects office to retrieve the client fields from web browser, so the user can select which fields to be included.
			LoadFields(mxTable.tblClients);

			//prompt the user to select the fields.
			PrintEnvelopesDlg dlg = new PrintEnvelopesDlg(ABEntriesIds.Count, Connect.m_Application.UserAddress);
			if (DialogResult.OK != dlg.ShowDialog())
			{
				return;
			}

			if (m_client == TalkToBrowser.CLIENT.WEB)
			{
				//create the address labels.
				ArrayList FormatedAddresses = GetCustomFormatAddress(ABEntriesIds);
				Connect.m_Application.ScreenUpdating = false;
				try
				{
					DoPrintWebEnvelopes(ABEntriesIds, FormatedAddresses, dlg.AllCapitals,
						dlg.FirstLineText, dlg.SecondLineFieldName, dlg.ReturnAddress, dlg.LogText);
				}
				finally
				{
					Connect.m_Application.ScreenUpdating = true;
				}
			}
			else
			{
				Connect.m_Application.ScreenUpdating = false;
				try
				{
					DoPrintEnvelopes(ABEntriesIds, dlg.AllCapitals, dlg.FirstLineText, dlg.SecondLineFieldName,
						dlg.ReturnAddress, dlg.LogText);
				}
				finally
				{
					Connect.m_Application.ScreenUpdating = true;
				}
			}
		}

		/// <summary>
		/// Builds one envelope section per server-formatted address in a new document, adding the
		/// first line, the second-line field and the return address, then saves it under a label
		/// and envelope temp name. A cancelled envelope dialog closes the document and returns.
		/// </summary>
		private void DoPrintWebEnvelopes(ArrayList RecIds, ArrayList Addresses,
			bool bAllCapitals, string sFirstLineText, string sSecondLineFieldName,
			string sReturnAddress, string sLogNote)
		{
			object missing = System.Reflection.Missing.Value;

			Microsoft.Office.Interop.Word.Documents newDocuments = Connect.m_Application.Documents;
			Microsoft.Office.Interop.Word.Document newDocument = newDocuments.Add(ref missing, ref missing, ref missing, ref missing);
			newDocument.MailMerge.MainDocumentType = Microsoft.Office.Interop.Word.WdMailMergeMainDocType.wdEnvelopes;

			Microsoft.Office.Interop.Word.Dialog dlg = Connect.m_Application.Dialogs[Microsoft.Office.Interop.Word.WdWordDialog.wdDialogToolsCreateEnvelope];
			dlg.Show(ref missing);
			// the envelope settings are not available when the dialog was cancelled.
			try
			{
				// Only the possible exception matters here; the two values that are read are
				// discarded.
				float AddressFromLeft = newDocument.Envelope.AddressFromLeft;
				float AddressFromTop = newDocument.Envelope.AddressFromTop;
			}
			catch (System.Runtime.InteropServices.COMException)
			{
				newDocument.Saved = true;
				newDocument.Close(ref missing, ref missing, ref missing);
				return;
			}
			if (Addresses != null && Addresses.Count > 0)
			{
				// Envelope.Insert places each envelope at the start of the document, so walking
				// the list backwards leaves the envelopes in the list's order.
				for (int i = Addresses.Count - 1; i >= 0; i--)
				{
					string sAddress = Addresses[i] as string;
					string sSecondLineValue = "";
					if (sSecondLineFieldName != null && sSecondLineFieldName.Length > 0)
					{
						string secondLineFieldValue = "";
						sSecondLineValue = GetSecondLineValueAndABNameforWriteMergeNote(RecIds[i] as string, sLogNote, sSecondLineFieldName, ref secondLineFieldValue);
						if (secondLineFieldValue.Length > 0)
						{
							sAddress = secondLineFieldValue + "\r\n" + sAddress;
						}
					}
					if (sFirstLineText != null && sFirstLineText.Length > 0)
					{
						sAddress = sFirstLineText + "\r\n" + sAddress;
					}
					if (bAllCapitals)
					{
						sAddress = sAddress.ToUpper();
						if (sReturnAddress != null && sReturnAddress.Length > 0)
						{
							// sReturnAddress is upper-cased in place, so every later envelope also
							// gets the upper-cased return address.
							sReturnAddress = sReturnAddress.ToUpper();
						}
					}
					object wdBreakSectionContinuous = Microsoft.Office.Interop.Word.WdBreakType.wdSectionBreakContinuous;
					object addressComObject = sAddress;

					// Section breaks at the start of the document separate each newly inserted
					// envelope from those inserted before it; the next-page break is skipped for i
					// == 0, which is the last envelope inserted.
					newDocument.Words.First.InsertBreak(ref wdBreakSectionContinuous);
					newDocument.Envelope.Insert(ref missing, ref addressComObject,
					ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing,
					ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing,
					ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing);

					newDocument.Envelope.ReturnAddress.Text = sReturnAddress;
					if (i != 0)
					{
						object wdSectionBreakNextPage = Microsoft.Office.Interop.Word.WdBreakType.wdSectionBreakNextPage;
						newDocument.Words.First.InsertBreak(ref wdSectionBreakNextPage);
					}
					if (!string.IsNullOrEmpty(sLogNote))
					{
						string sDispValue = "";
						if (sSecondLineValue.Length == 0)
							sSecondLineValue = GetSecondLineValueAndABNameforWriteMergeNote(RecIds[i] as string, sLogNote, sSecondLineFieldName, ref sDispValue);
						WriteMergeNote(RecIds[i] as string, string.Format("{0} - {1}", sLogNote, sSecondLineValue), mxMergeAction.actPrintLabel);
					}
				}

				string fileName = System.IO.Path.GetTempFileName();
				fileName += DataManager.MAX_TEMPDOCX_LABEL_ENVELOPE_EXT;
				object fileNameComObject = fileName;
				newDocument.SaveAs(ref fileNameComObject, ref missing, ref missing, ref missing, ref missing, ref missing,
					 ref missing, ref missing, ref missing, ref missing, ref missing, ref missing,
					 ref missing, ref missing, ref missing, ref missing);

				newDocument.Activate();
			}
		}

		/// <summary>
		/// Fetches, in one call, the second-line field if one is named and, when sLogNote is set,
		/// the record's first name, last name and company. Returns "First Last" trimmed, or the
		/// company when both names are empty, and puts the second-line value in
		/// secondLineFieldValue when it is present. Without a log note, the name fields are not
		/// requested.
		/// </summary>
		private string GetSecondLineValueAndABNameforWriteMergeNote(string RecId, string sLogNote, string secondLineFieldName, ref string secondLineFieldValue)
		{
			string sDispValue = "";

			mxTable Table = mxTable.tblClients;

			List<string> Fields = new List<string>();
			string secondLineFieldId = "";
			if (secondLineFieldName != null && secondLineFieldName.Length > 0)
			{
				secondLineFieldId = DisplayNameToFieldName(Table, secondLineFieldName);
				Fields.Add(secondLineFieldId);
			}


			string lastName = "";
			string firstName = "";
			string company = "";

			string firstNameId = DisplayNameToFieldName(Table, Utilities.DecodeDisplayString("First Name"));
			string lastNameId = DisplayNameToFieldName(Table, Utilities.DecodeDisplayString("Last Name"));
			string companyId = DisplayNameToFieldName(Table, Utilities.DecodeDisplayString("Company"));
			if (!String.IsNullOrEmpty(sLogNote))
			{
				Fields.Add(firstNameId);
				Fields.Add(lastNameId);
				Fields.Add(companyId);
			}

			Dictionary<string, string> dicValues = GetRecFieldValues(RecId, Fields);
			if (dicValues != null && dicValues.Keys.Count > 0)
			{
				if (dicValues.Keys.Contains(firstNameId))
				{
					firstName = dicValues[firstNameId];
				}
				if (dicValues.Keys.Contains(lastNameId))
				{
					lastName = dicValues[lastNameId];
				}
				if (dicValues.Keys.Contains(companyId))
				{
					company = dicValues[companyId];
				}
			}

			if (firstName.Length > 0 || lastName.Length > 0)
			{
				sDispValue = string.Format("{0} {1}", firstName, lastName).Trim();
			}

			if (String.IsNullOrEmpty(sDispValue))
			{
				sDispValue = company;
			}


			// When the field is missing from the result, secondLineFieldValue keeps whatever the
			// caller passed in.
			if (secondLineFieldId.Length > 0 && dicValues != null && dicValues.Keys.Count > 0 && dicValues.Keys.Contains(secondLineFieldId))
			{
				secondLineFieldValue = dicValues[secondLineFieldId];
			}

			return sDispValue;
		}

		/// <summary>
		/// Runs a Word mail merge for envelopes. The user picks the envelope format, the return
		/// address is typed in and the address merge fields are inserted into the address area. The
		/// records' CSV is then merged to a new document. The envelope document is closed and the
		/// CSV deleted whether or not the merge succeeds.
		/// </summary>
		private void DoPrintEnvelopes(ArrayList RecIds,
			bool bAllCapitals, string sFirstLineText, string sSecondLineFieldName, string sReturnAddress, string sLogNote)
		{
			//create new document
			object missing = System.Reflection.Missing.Value;
			string dataFileName = null;
			bool success = false;

			Microsoft.Office.Interop.Word.Documents newDocuments = Connect.m_Application.Documents;
			Microsoft.Office.Interop.Word.Document newDocument = newDocuments.Add(ref missing, ref missing, ref missing, ref missing);
			newDocument.MailMerge.MainDocumentType = Microsoft.Office.Interop.Word.WdMailMergeMainDocType.wdEnvelopes;

			// show the envelope options so the user can choose the envelope format.
			newDocument.Envelope.Options();

			// insert the envelope with an empty return address
			object emptyReturnAddress = "";
			newDocument.Envelope.Insert(
			ref missing, ref missing, ref missing, ref missing, ref emptyReturnAddress, ref missing, ref missing, ref missing, ref missing, ref missing,
			ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing,
			ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing);

			if (!string.IsNullOrEmpty(sReturnAddress))
			{
				newDocument.Envelope.ReturnAddress.Select();
				Connect.m_Application.ActiveDocument.ActiveWindow.Selection.TypeText(bAllCapitals
					? MakeAllCapitals(sReturnAddress) : sReturnAddress);
			}

			//set the insertion point at the envelop address
			newDocument.Envelope.Address.Select();

			//get the merge fields
			List<string> Fields = CreateAddressFields(sFirstLineText, sSecondLineFieldName);

			try
			{

				//write the data file
				Cursor.Current = Cursors.WaitCursor;

				// Envelopes always start at position 1.
				dataFileName = CreateDataSource(1, RecIds, Fields, bAllCapitals, sFirstLineText, sLogNote);

				//read data file from disk
				newDocument.MailMerge.OpenDataSource(dataFileName, missing, missing, missing,
				missing, missing, missing, missing, missing, missing, missing, missing,
				missing, missing, missing, missing);
				// this lets us view the address labels and alter the contents
				newDocument.ActiveWindow.View.MailMergeDataView = true;

				// the usual opendatasource call and such
				newDocument.MailMerge.Destination = Microsoft.Office.Interop.Word.WdMailMergeDestination.wdSendToNewDocument;
				newDocument.MailMerge.SuppressBlankLines = true;
				newDocument.MailMerge.Execute(ref missing);
				Microsoft.Office.Interop.Word.Document generatedPreviewDocument = Connect.m_Application.ActiveDocument;
				success = true;

				newDocument.Close(false, missing, missing);
				generatedPreviewDocument.Activate();

			}
			finally
			{
				if (!success)
				{
					newDocument.Close(false, missing, missing);
				}
				if (!String.IsNullOrEmpty(dataFileName))
				{
					// remove temporary data file
					System.IO.File.Delete(dataFileName);
				}
			}
		}

		/// <summary>
		/// get a customformat address from the server for each selected address book entry
		/// </summary>
		/// <param name="RecIds">record ids of the selected address book entries</param>
		/// <returns></returns>
		private ArrayList GetCustomFormatAddress(ArrayList RecIds)
		{
			// Callers pair the returned addresses with RecIds by index.
			return m_TalkToServer.GetCustomFormatAddressList(RecIds);
		}
		/// <summary>
		/// when the menu "Create New Document" selected, display the dialog
		/// to allow the user to select an existing template
		/// </summary>
		public void OpenTemplateDoc()
		{
			// Opens a template chosen in the dialog in place of the active document, asking first
			// when that document has content.
			SelectTemplateDlg dlg = new SelectTemplateDlg();
			if (DialogResult.OK == dlg.ShowDialog())
			{
				string msgCaption, msgText;
				if (!IsDocumentEmpty())
				{
					msgCaption = Instance.ResString("TOOLBAR_POPUP_CAPTION");
					msgText = Instance.ResString("MSG_CONFIRM_OPEN_TEMPLATE");
					if (DialogResult.OK != MessageBox.Show(msgText, msgCaption, MessageBoxButtons.OKCancel))
					{
						return;
					}
				}

				// use the data to open the template
				string name = dlg.SeletedTemplateKey;
				string template = dlg.SeletedTemplateName;
				GetTemplateDocData(name, template);
			}
		}

		/// <summary>
		/// gets the template doc from the web sever
		/// create a file in the local temp working folder
		/// and open it.
		/// </summary>
		/// <param name="key"></param>
		/// <param name="name"></param>
		public void GetTemplateDocData(string key, string name)
		{
			// Downloads a template, writes it to the temp folder and opens it in place of the
			// active document. The active document is first saved to a temp name unless the last
			// mode check found preview or merge mode. A current record is required, and a download
			// of one byte or fewer stops here.
			string BaseURL;
			string table;
			string RecId = GetCurrentRecordId(out BaseURL, out table);
			if (RecId.Length == 0)
			{
				Utilities.ShowMessage((m_client == TalkToBrowser.CLIENT.WEB) ? "NO_RECORDS_SELECTED" : "NO_RECORDS_SELECTED_MAX");
				return;
			}

			if (!isPreviewMode)
			{
				// A document whose name lacks a .docx or .doc extension is saved with the
				// MAX_TEMPDOCX_EXT extension; any other document gets a temp name derived from its
				// own.
				if (!(Connect.m_Application.ActiveDocument.FullName.EndsWith(".docx")
					|| Connect.m_Application.ActiveDocument.FullName.EndsWith(".doc")))
				{
					string sTemplateTempFile = System.IO.Path.GetTempFileName();
					sTemplateTempFile = sTemplateTempFile + DataManager.MAX_TEMPDOCX_EXT;
					object object2Filename = sTemplateTempFile;
					object missing = System.Reflection.Missing.Value;
					Connect.m_Application.ActiveDocument.SaveAs(ref object2Filename, missing, missing, missing, missing, missing,
						missing, missing, missing, missing, missing, missing,
						missing, missing, missing, missing);
				}
				else
				{
					string generatedTempFilePath = this.GenerateTempDocNameFromCurrentDoc();
					Connect.m_Application.ActiveDocument.SaveAs(generatedTempFilePath, Microsoft.Office.Interop.Word.WdSaveFormat.wdFormatDocumentDefault);
				}
			}
			byte[] FileData = null;
			m_TalkToServer.GetTemplateDoc(key, ref FileData);
			if (FileData != null && FileData.Length > 1)
			{
				string templateTempPath = System.IO.Path.GetTempPath();

				// The file is named with the template prefix, the name in brackets and Aspose's
				// detected extension, which is the form GeneratePreviewDocName strips back to the
				// bare name. If that file already exists, a temp stem is appended before the
				// extension.
				string templateTempName = templateTempPath + "Valraria Document Template ["
					+ name + "]";
				System.IO.MemoryStream ms = new System.IO.MemoryStream(FileData);
				try
				{
					Aspose.Words.FileFormatInfo ffinfo = Aspose.Words.FileFormatUtil.DetectFileFormat(ms);
					string FileExtension = Aspose.Words.FileFormatUtil.LoadFormatToExtension(ffinfo.LoadFormat);

					if (System.IO.File.Exists(templateTempName + FileExtension))
					{
						string tempName = System.IO.Path.GetTempFileName();
						string fileName = tempName.Substring(tempName.LastIndexOf(System.IO.Path.DirectorySeparatorChar) + 1);
						if (fileName.IndexOf(".") > 0)
						{
							fileName = fileName.Substring(0, fileName.IndexOf("."));
						}
						templateTempName = templateTempName + "_" + fileName;
					}
					templateTempName = templateTempName + FileExtension;
				}
				finally
				{
					ms.Close();
				}

				System.IO.File.WriteAllBytes(templateTempName, FileData);

				//close current doc and open the file;
				Document currentDocument = Connect.m_Application.ActiveDocument;
				object missing = System.Reflection.Missing.Value;
				// The current document is closed with default arguments, so Word may prompt about
				// unsaved changes.
				currentDocument.Close(ref missing, ref missing, ref missing);

				Microsoft.Office.Interop.Word.Documents docs = Connect.m_Application.Documents;
				object dialogFileName = templateTempName;

				docs.Open(ref dialogFileName, ref missing, ref missing, ref missing, ref missing,
					ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing);
			}
		}

		/// <summary>
		/// Read the DOC Property "MaxMergeDocABEntryKey" to see if this document
		/// is an email merge document. This document is always opened by Valraria,
		/// and the property was set the record id by Valraria. So no need to worry
		/// about wrong value.
		/// </summary>
		/// <returns>string represents the record id</returns>
		public string MergeDocABEntryKey()
		{
			// Returns the value of the string property named MAX_MERGE_AB_ENTRY_KEY in the active
			// document, or "" when that property is absent or is not a string.
			string recId = "";
			string propName = MAX_MERGE_AB_ENTRY_KEY;
			Microsoft.Office.Core.DocumentProperties props = Connect.m_Application.ActiveDocument.CustomDocumentProperties as Microsoft.Office.Core.DocumentProperties;
			foreach (object item in props)
			{
				Microsoft.Office.Core.DocumentProperty prop = item as Microsoft.Office.Core.DocumentProperty;
				if (prop != null && prop.Type == Microsoft.Office.Core.MsoDocProperties.msoPropertyTypeString
						&& prop.Name == propName && prop.Value != null)
				{
					recId = prop.Value as string;
					break;
				}
			}
			return recId;
		}

		/// <summary>
		/// Builds a new preview path in the temp folder from the active document's base name. It
		/// strips the extension, the folder or URL, any template or merge prefix with its brackets,
		/// an earlier preview marker and any "_tmp" suffix. It then replaces spaces with
		/// underscores and appends the preview marker, a fresh temp stem and .docx. Because the old
		/// marker is stripped, repeated previews of Letter never grow the name.
		/// </summary>
		private string GeneratePreviewDocName()
		{
			string tempDocName;

			Microsoft.Office.Interop.Word.Document currentDD = Connect.m_Application.ActiveDocument;

			tempDocName = currentDD.FullName;
			//"_Valraria_Preview" is also added when the file is created, so need to be removed. Otherwise, the file name  of the preview file would become larger and larger.
			if (currentDD.FullName.EndsWith(".docx") || currentDD.FullName.EndsWith(".doc"))
			{
				tempDocName = tempDocName.Substring(0, tempDocName.LastIndexOf("."));
			}

			//get the tempDocName without the path.
			//For Word 2011 for Mac
			if (tempDocName.ToLower().StartsWith("http://") || tempDocName.ToLower().StartsWith("https://"))
			{
				tempDocName = tempDocName.Substring(tempDocName.LastIndexOf("/") + 1);
			}
			else if (tempDocName.LastIndexOf(System.IO.Path.DirectorySeparatorChar) >= 0)
			{
				tempDocName = tempDocName.Substring(tempDocName.LastIndexOf(System.IO.Path.DirectorySeparatorChar) + 1);
			}
			//end.

			//Original temp file path.
			string pathToSave = System.IO.Path.GetTempPath();

			//Temp file name.
			string tempFileName = System.IO.Path.GetTempFileName();
			string fileName = tempFileName.Substring(tempFileName.LastIndexOf(System.IO.Path.DirectorySeparatorChar) + 1);
			if (fileName.IndexOf(".") > 0)
			{
				fileName = fileName.Substring(0, fileName.IndexOf("."));
			}

			if (tempDocName.StartsWith(MAX_TEMPDOCX_TEMPLATE))
			{
				tempDocName = tempDocName.Replace(MAX_TEMPDOCX_TEMPLATE, "").Trim();
				tempDocName = tempDocName.Replace("[", "").Replace("]", "").Trim();
			}
			else if (tempDocName.StartsWith(MAX_TEMPDOCX_MERGE))
			{
				tempDocName = tempDocName.Replace(MAX_TEMPDOCX_MERGE, "").Trim();
				tempDocName = tempDocName.Replace("[", "").Replace("]", "").Trim();
			}
			else if (tempDocName.IndexOf(MAX_TEMPDOCX_PREVIEW) >= 0)
			{
				tempDocName = tempDocName.Substring(0, tempDocName.LastIndexOf(MAX_TEMPDOCX_PREVIEW));
			}

			// LastIndexOf must return more than 0, so a name that begins with _tmp keeps that
			// prefix.
			if (tempDocName.LastIndexOf("_tmp") > 0)  // IndexOf
			{
				tempDocName = tempDocName.Substring(0, tempDocName.LastIndexOf("_tmp"));
			}
			//Temp file name with path.
			tempDocName = tempDocName.Trim().Replace(" ", "_");
			// A name made from "Report [A]" becomes "Report_A_Valraria_Preview_tmpXXXX.docx" in
			// the temp folder.
			tempDocName = pathToSave + tempDocName + DataManager.MAX_TEMPDOCX_PREVIEW + fileName + ".docx";  // "_Valraria_Preview_";

			return tempDocName;
		}


		/// <summary>
		/// Returns the temp folder, the base name, "_" and a temp stem, with no extension. Any
		/// earlier "_tmp" suffix is cut first, so Letter.docx gives %TEMP%\Letter_tmp1A2B, and
		/// saving again from that gives Letter_tmp5C6D rather than Letter_tmp1A2B_tmp5C6D.
		/// </summary>
		private string GenerateTempDocNameFromCurrentDoc()
		{
			string tempDocName;

			Microsoft.Office.Interop.Word.Document currentDD = Connect.m_Application.ActiveDocument;

			tempDocName = currentDD.FullName;
			//"_tmp" is also added when the file is created, so need to be removed. Otherwise, the file name  of the tmp file would become larger and larger.
			if (currentDD.FullName.EndsWith(".docx") || currentDD.FullName.EndsWith(".doc"))
			{
				tempDocName = tempDocName.Substring(0, tempDocName.LastIndexOf("."));
			}

			//get the tempDocName without the path.
			//For Word 2011 for Mac
			if (tempDocName.ToLower().StartsWith("http://") || tempDocName.ToLower().StartsWith("https://"))
			{
				tempDocName = tempDocName.Substring(tempDocName.LastIndexOf("/") + 1);
			}
			else if (tempDocName.LastIndexOf(System.IO.Path.DirectorySeparatorChar) >= 0)
			{
				tempDocName = tempDocName.Substring(tempDocName.LastIndexOf(System.IO.Path.DirectorySeparatorChar) + 1);
			}
			//end.
			//Original temp file path.
			string pathToSave = System.IO.Path.GetTempPath();

			//Temp file name.
			string tempFileName = System.IO.Path.GetTempFileName();
			string fileName = tempFileName.Substring(tempFileName.LastIndexOf(System.IO.Path.DirectorySeparatorChar) + 1);
			if (fileName.IndexOf(".") > 0)
			{
				fileName = fileName.Substring(0, fileName.IndexOf("."));
			}

			if (tempDocName.LastIndexOf("_tmp") > 0)  // IndexOf
			{
				tempDocName = tempDocName.Substring(0, tempDocName.LastIndexOf("_tmp"));
			}
			//Temp file name with path.
			tempDocName = pathToSave + tempDocName + "_" + fileName;
			// end.

			return tempDocName;
		}

		//save Template, when blank doc selected, Maxiizer is asking the doc is not empty for a blank doc (temporary solution)
		private bool IsDocumentEmpty()
		{
			// Saves the active document to a temp name and loads that file with Aspose; the
			// document counts as empty when it has no text after trimming and no shapes or
			// DrawingML objects. Any failure returns false, so OpenTemplateDoc then asks for
			// confirmation.
			string generatedTempFilePath;
			System.IO.FileStream aFileStream;
			Aspose.Words.Document aDoc;
			try
			{
				generatedTempFilePath = this.GenerateTempDocNameFromCurrentDoc();
				Connect.m_Application.ActiveDocument.SaveAs(generatedTempFilePath, Microsoft.Office.Interop.Word.WdSaveFormat.wdFormatDocumentDefault);
				aFileStream = new System.IO.FileStream(Connect.m_Application.ActiveDocument.FullName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
				aDoc = new Aspose.Words.Document(aFileStream);
				if ((aDoc.ToString(Aspose.Words.SaveFormat.Text).Trim() == "")
					&& (aDoc.GetChildNodes(Aspose.Words.NodeType.Shape, true).Count == 0)
					&& (aDoc.GetChildNodes(Aspose.Words.NodeType.DrawingML, true).Count == 0))
				{
					return true;
				}
			}
			catch (Exception ex)
			{
			}
			return false;
		}

	}
}
