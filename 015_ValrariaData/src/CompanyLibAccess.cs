/*
 * Gives a logged-in user read and write access to a library tree of folders, notes, hyperlinks and
 * stored documents, kept in two COM record objects that are created through the host. Each entry
 * has a row in the link object: its own id is in Step_Id, its parent folder in Standing_Id (0 is
 * the root), and its kind in Icon_Type. Documents also have a row in the letters object, which
 * holds the body, category, read grant and note. Public operations check the user's right for the
 * action, then clear the shared object, copy the key into it, Select, act, and wrap any
 * COMException in MxMaAccessComException. Both objects are fields that calls reuse, including
 * nested calls such as Insert calling Update, so every step clears first and never relies on state
 * left by an earlier call.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Globalization;

using System.IO;
using System.Text;
using MaConfigLib;

using BridaTix;


namespace Valraria.Data
{
	/// <summary>Provides access to the Valraria Company Library.</summary>
	public class CompanyLibAccess : MxAbAccess
	{
		#region Private Properties
		/// <summary>
		/// Shared link object. Move and ValidateAndInsert callers read it right after a call,
		/// because it is left positioned on the row that was just written.
		/// </summary>
		private IOppLink 		m_maOppLink;
		/// <summary>
		/// Shared letters object that holds each document's record; folders have no row here.
		/// </summary>
		private ILetters		m_maICLLetters;
		private string			m_maDatabaseName;

		/// <summary>
		/// Type value that marks library rows in the link table; ReadList and DeleteFolder set it
		/// before Select so only library links match.
		/// </summary>
		private const int CompanyLibraryLinkType = 15;
		/// <summary>
		/// Icon_Type values. ReadList treats any value other than these three as an embedded
		/// document; DeleteFolder only tells folder from non-folder.
		/// </summary>
		private const int ClosedFolderIcon = 0;
		private const int NoteIcon = 4;
		private const int HyperlinkIcon = 16;
		/// <summary>
		/// Select reports this code when nothing matched; ReadList returns an empty list for it and
		/// throws for any other failure code.
		/// </summary>
		private const int NoRecordsFoundEventCode = 2007;

		// The texts of the library: the search strings ReadList combines and the option values of
		// notes and links (CompanyLibrarySearchString reads the fields).
		private static class SR
		{
			internal const string CompanyLibInfoSubItemsNotAllowed = "The folder holds sub-folders; only a recursive delete removes it.";
			/// <summary>
			/// Format string: the doubled braces print literal braces and {0} takes the parent
			/// folder key, so key "K" gives {EQ "&lt;parent field&gt;" "K"}.
			/// </summary>
			internal const string CompanyLibInfoReadCriteria = "{{EQ \"" + CompanyLibrarySearchString.ParentFolderField + "\" \"{0}\"}}";
			/// <summary>
			/// Joins the caller's search text and the parent criteria in parentheses with the AND
			/// token of MxSearchString.
			/// </summary>
			internal const string CompanyLibInfoReadWithTextSearchCriteria = MxSearchString.LP + "{0}" + MxSearchString.ANDT + "{1}" + MxSearchString.RP;
			/// <summary>
			/// Single braces are safe here: ReadList passes these strings as format arguments,
			/// never as format strings.
			/// </summary>
			internal const string CompanyLibInfoReadFoldersCriteria = "{EQ \"" + CompanyLibrarySearchString.ItemKindField + "\" \"" + CompanyLibrarySearchString.FolderKind + "\"}";
			internal const string CompanyLibInfoReadDocumentsCriteria = "{NEQ \"" + CompanyLibrarySearchString.ItemKindField + "\" \"" + CompanyLibrarySearchString.FolderKind + "\"}";
			internal const string TextNote = "Note";
			internal const string Hyperlink = "Hyperlink";
		}
		#endregion Private Properties

		#region Private Support Methods
		/// <summary>
		/// Removes only the link row for the key. DeleteFolder calls it last, after the folder's
		/// children are gone. If no row matches, nothing is deleted and no error is raised.
		/// </summary>
		private void deleteLibObject(string key)
		{
			if (!GetLoggedInUser(m_sLoginString).Rights.CompanyLibraryDelete.Value)
			{
				throw new MxDeleteRightException();
			}

			try
			{
				m_maOppLink.Clear();

				// Fills the link object's lookup fields from the key string so that Select(1)
				// finds that one row.
				CompanyLibInfo.CopyKeyToLinks(ref m_maOppLink, key);

				if (m_maOppLink.Select(1))
				{
					if (!m_maOppLink.Delete())
					{
						throw new MxMaAccessDeleteException();
					}

					m_maOppLink.EndSelect();
				}
			}
			catch (COMException comEx)
			{
				throw new MxMaAccessComException(comEx.ToString());
			}
		}

		/// <summary>
		/// Fills the values of the table, whose keys are document key strings, with the Category of
		/// each matching letters record. An empty table skips every COM call, and keys with no
		/// matching record keep the empty string that ReadList stored.
		/// </summary>
		private void readKeywords(Hashtable categoryKeys)
		{
			int nCount = 0;
			int totalKeys = categoryKeys.Keys.Count;

			if (nCount < totalKeys)
			{
				m_maICLLetters.Clear();
				m_maICLLetters.Table_Id = 5;

			    m_maICLLetters.SubFilterStart(false, false);

				foreach (string currentItem in categoryKeys.Keys)
				{
					MxKey libInfoKey = new MxKey(currentItem);

					int docId = 0;

					try
					{
						docId = System.Int32.Parse(libInfoKey.Value);
					}
					catch (Exception)
					{
						docId = 0;
					}

					if (0 != docId)
					{
						int recordId = m_maICLLetters.Record_Id;
					}
				}


				m_maICLLetters.SubFilterEnd();

				// Set before Select; only Record_Id and Category are read from each row.
				m_maICLLetters.SkipBlobs = true;

				if (m_maICLLetters.Select(0))
				{
					do
					{
						// Rebuilds the document key from Record_Id so it matches the strings
						// ReadList stored. Record 42 gives the document key for "42", and records
						// not in the table are ignored.
						MxKey aKey = new MxKey();
						aKey.ObjectName = MxKey.MxKeyDocumentStr;
						aKey.Value = System.Convert.ToString(m_maICLLetters.Record_Id);

						string aKeyStr = aKey.ToString();

						if (categoryKeys.Contains(aKeyStr))
						{
							// The indexer replaces the value of an existing key, and the table is
							// not being enumerated here, so the keys stay as they are.
							categoryKeys[aKeyStr] = m_maICLLetters.Category.ToString();
						}

					}
					while (m_maICLLetters.GetNext());

					m_maICLLetters.EndSelect();
				}

				// Cleared after the scan so the next user of the shared object starts with no
				// filters.
				m_maICLLetters.Clear();
			}
		}



		/// <summary>
		/// Same scan as readKeywords, but it stores ReadOnly_Id. ReadList later turns that id into
		/// a user key with GetUserKeyFromId.
		/// </summary>
		private void readReadAccessList(Hashtable categoryKeys)
		{
			int nCount = 0;
			int totalKeys = categoryKeys.Keys.Count;

			if (nCount < totalKeys)
			{
				m_maICLLetters.Clear();
				m_maICLLetters.Table_Id = 5;

			    m_maICLLetters.SubFilterStart(false, false);

				foreach (string currentItem in categoryKeys.Keys)
				{
					MxKey libInfoKey = new MxKey(currentItem);

					int docId = 0;

					try
					{
						docId = System.Int32.Parse(libInfoKey.Value);
					}
					catch (Exception)
					{
						docId = 0;
					}

					if (0 != docId)
					{
						int recordId = m_maICLLetters.Record_Id;
					}
				}


				m_maICLLetters.SubFilterEnd();

				m_maICLLetters.SkipBlobs = true;

				if (m_maICLLetters.Select(0))
				{
					do
					{
						MxKey aKey = new MxKey();
						aKey.ObjectName = MxKey.MxKeyDocumentStr;
						aKey.Value = System.Convert.ToString(m_maICLLetters.Record_Id);

						string aKeyStr = aKey.ToString();

						if (categoryKeys.Contains(aKeyStr))
						{
							categoryKeys[aKeyStr] = m_maICLLetters.ReadOnly_Id.ToString();
						}

					}
					while (m_maICLLetters.GetNext());

					m_maICLLetters.EndSelect();
				}

				m_maICLLetters.Clear();
			}
		}

		#endregion Private Support Methods

		#region Constructors/Initialization
		/// <summary>
		/// Sets up the base fields, creates both COM objects under the same login, and reads the
		/// connection database name. Any failure, including a null connDSN that makes ToString
		/// throw, disposes the base class before the exception is rethrown.
		/// </summary>
		public CompanyLibAccess(IMaHost maHost, string loginString)
		{
			object connDSN = null;

			try
			{
				InitAbFields(ref maHost, loginString);

				m_maOppLink		= maHost.CreateObject("MxOppLink", loginString) as IOppLink;
				m_maICLLetters	= maHost.CreateObject("Letters", loginString) as ILetters;

				maHost.GetConnectionDatabase(loginString, out connDSN);
				m_maDatabaseName = connDSN.ToString();
			}
			catch
			{
				base.Dispose(true);

				// Rethrow the exception so that client app can handle it
				throw;
			}
		}

		/// <summary>
		/// Releases both COM objects; only Dispose(true) calls it.
		/// </summary>
		private void cleanUp()
		{
			MxAccess.ReleaseComObject(m_maOppLink);
			MxAccess.ReleaseComObject(m_maICLLetters);
		}
		#endregion Constructors/Initialization

		#region Class Methods
		/// <summary>
		/// Needs the insert right. libDoc writes its fields into the cleared link object (true
		/// selects insert mode), and a false return means the fields could not be saved. After the
		/// link insert, libDoc is re-read from that row. Only the note path passes updateOppLink =
		/// true to also create the letters row; a failed letters Insert is not treated as an error.
		/// The file paths pass false because AddCompanyLibraryDocEx creates that row itself.
		/// </summary>
		private void validateAndInsert(CompanyLibDocInfo libDoc, bool updateOppLink)
		{
			if (!GetLoggedInUser(m_sLoginString).Rights.CompanyLibraryInsert.Value)
			{
				throw new MxInsertRightException();
			}

			try
			{
				m_maOppLink.Clear();

				bool oppAddUpdate = false;

				bool bSaveProps = libDoc.Insert(m_maOppLink, true, ref oppAddUpdate);

				if (bSaveProps)
				{
					if (!m_maOppLink.Insert())
					{
						throw new MxMaAccessInsertException(m_maOppLink.GetLastEventDesc());
					}
					else
					{
						libDoc.Read(m_maOppLink);

						if (updateOppLink)
						{
							m_maICLLetters.Clear();

							libDoc.Insert(m_maICLLetters, true, ref oppAddUpdate);

							if (m_maICLLetters.Insert())
							{
								libDoc.Read(m_maICLLetters);
							}
						}
					}
				}
				else
				{
					throw new MxSaveObjectPropsException();
				}

			}
			catch (COMException comEx)
			{
				throw new MxMaAccessComException(comEx.ToString());
			}
		}
		#endregion Class Methods

		#region Insert Methods

		/// <summary>
		/// Creates the link and letters rows, then writes the note. saveNote gets create = true, so
		/// it skips the modify-right check because insert was already required.
		/// </summary>
		public void Insert(CompanyLibDocInfo libDoc, string noteText)
		{
			validateAndInsert(libDoc, true);

			saveNote(libDoc.m_key.ToString(), noteText, true);
		}

		/// <summary>
		/// A path such as C:\docs\plan.pdf gives display name "plan" and extension ".pdf". The link
		/// row is created first so that libDoc carries the id passed to AddCompanyLibraryDocEx. The
		/// trailing Update needs the modify right, so this path needs both insert and modify
		/// rights.
		/// </summary>
		public void Insert(CompanyLibDocInfo libDoc, string documentFilePath, bool isLinkFile)
		{
			string displayName = Path.GetFileNameWithoutExtension(documentFilePath);
			string fileExt = Path.GetExtension(documentFilePath);

			validateAndInsert(libDoc, false);

			//This external method is inserting new entry to the library
			try
			{
				string category = libDoc.Category.m_sValue;
				string owner = libDoc.Owner.m_sValue;

				m_maICLLetters.AddCompanyLibraryDocEx(documentFilePath, libDoc.m_iCompanyLibInfoId, (isLinkFile ? 1 : 0), displayName, fileExt, owner, category, 0);


				// Saved before Read, which loads the letters row into libDoc; it is then restored
				// so that Update writes the caller's read grant.
				string readAccess = libDoc.ReadAccess.m_sValue;

				libDoc.Read(m_maICLLetters);

				libDoc.ReadAccess.Value = readAccess;

				Update(libDoc);
			}
			catch (COMException comEx)
			{
				throw new MxMaAccessComException(comEx.ToString());
			}
		}

		/// <summary>
		/// Same flow as the path overload, but the document bytes are passed directly.
		/// </summary>
		public void Insert(CompanyLibDocInfo libDoc, byte[] data, string fileName, string fileExt, bool isLinkFile)
		{
			validateAndInsert(libDoc, false);

			try
			{
				string category = libDoc.Category.m_sValue;
				string owner = libDoc.Owner.m_sValue;

				m_maICLLetters.AddCompanyLibraryDocEx2(data, libDoc.m_iCompanyLibInfoId, (isLinkFile ? 1 : 0), fileName, fileExt, owner, category, 0);

				string readAccess = libDoc.ReadAccess.m_sValue;

				libDoc.Read(m_maICLLetters);

				libDoc.ReadAccess.Value = readAccess;

				Update(libDoc);
			}
			catch (COMException comEx)
			{
				throw new MxMaAccessComException(comEx.ToString());
			}
		}

		/// <summary>
		/// Reads the whole stream into memory, then follows the byte-array flow. An empty stream
		/// returns before any right check or insert, so nothing is created.
		/// </summary>
		public void Insert(CompanyLibDocInfo libDoc, FileStream pData, string fileName, string fileExt, bool isLinkFile)
		{
			int len = (int)pData.Length;

			if (0 >= len)
			{
				return;
			}

			byte[] data;

			int size;
			int rC = 0;
			int read;

			data = new byte[(int)pData.Length];

			try
			{
				size = (int)pData.Length;

				// Read may return fewer bytes than asked for, so the loop advances the offset rC
				// and shrinks size. A 10000-byte file read as 4096, 4096 and 1808 moves rC from 0
				// to 4096, 8192 and 10000, and size reaches 0. A zero read ends the loop early.
				while (size > 0)
				{
					read = pData.Read(data, rC, size);

					if (read == 0)
					{
						break;
					}

					rC += read;
					size -= read;
				}

				// The caller's stream is closed here once it has been read.
				pData.Close();
			}
			catch (OutOfMemoryException e)
			{
				throw e;
			}
			finally
			{
			}

			validateAndInsert(libDoc, false);

			//This external method is inserting new entry to the library
			try
			{
				string category = libDoc.Category.m_sValue;
				string owner = libDoc.Owner.m_sValue;

				m_maICLLetters.AddCompanyLibraryDocEx2(data, libDoc.m_iCompanyLibInfoId, (isLinkFile ? 1 : 0), fileName, fileExt, owner, category, 0);

				string readAccess = libDoc.ReadAccess.m_sValue;

				libDoc.Read(m_maICLLetters);

				libDoc.ReadAccess.Value = readAccess;

				Update(libDoc);
			}
			catch (COMException comEx)
			{
				throw new MxMaAccessComException(comEx.ToString());
			}
		}

		/// <summary>
		/// Folders exist only as link rows, so unlike documents no letters record is written.
		/// </summary>
		public void Insert(CompanyLibFolderInfo libFolder)
		{
			if (!GetLoggedInUser(m_sLoginString).Rights.CompanyLibraryInsert.Value)
			{
				throw new MxInsertRightException();
			}

			try
			{
				m_maOppLink.Clear();

				bool oppAddUpdate = false;

				if (libFolder.Insert(m_maOppLink, true, ref oppAddUpdate))
				{
					if (!m_maOppLink.Insert())
					{
						throw new MxMaAccessInsertException(m_maOppLink.GetLastEventDesc());
					}
					else
					{
						libFolder.Read(m_maOppLink);
					}
				}
				else
				{
					throw new MxSaveObjectPropsException();
				}
			}
			catch (COMException comEx)
			{
				throw new MxMaAccessComException(comEx.ToString());
			}
		}
		#endregion Insert Methods

		#region Delete Methods
		/// <summary>
		/// Collects the folder's direct children with a separate link object and releases it before
		/// any delete runs. The deletes below use the shared objects and recurse, so the scan is
		/// over first. An empty key means the root (Standing_Id 0).
		/// </summary>
		public void DeleteFolder(string libFolderKey, bool recursive)
		{
			if (!GetLoggedInUser(m_sLoginString).Rights.CompanyLibraryDelete.Value)
			{
				throw new MxDeleteRightException();
			}

			IOppLink oppLink = m_pMaHost.CreateObject("MxOppLink", m_sLoginString) as IOppLink;

			oppLink.Clear();

			oppLink.Type = CompanyLibraryLinkType;

			if (!string.IsNullOrEmpty(libFolderKey))
			{
				oppLink.Standing_Id = CompanyLibInfo.CompanyLibInfoIdOf(libFolderKey);
			}
			else
			{
				oppLink.Standing_Id = 0; //root folder
			}

			ArrayList childFolders = new ArrayList();
			ArrayList childEntries = new ArrayList();

			if (oppLink.Select(0))
			{
				do
				{
					// A child with the folder icon gets a folder key from its Step_Id, for example
					// 12 gives the folder key for 12; any other child gets an item key.
					if (oppLink.Icon_Type == ClosedFolderIcon)
					{
						childFolders.Add(CompanyLibInfo.KeyStringOfCompanyLibFolder(oppLink.Step_Id));
					}
					else
					{
						childEntries.Add(CompanyLibInfo.KeyStringOfCompanyLibItem(oppLink.Step_Id));
					}
				}
				while (oppLink.GetNext());

				oppLink.EndSelect();
			}
			else
			{
				int lastEventCode = m_maOppLink.GetLastEventCode();
			}

			MxAccess.ReleaseComObject(oppLink);

			// Checked after the scan and before any delete, so a refused non-recursive delete
			// leaves everything in place. Without subfolders, the documents are deleted even when
			// recursive is false.
			if (!recursive && childFolders.Count > 0)
			{
				throw new MxMaAccessDeleteException(SR.CompanyLibInfoSubItemsNotAllowed);
			}

			foreach (string entryKey in childEntries)
			{
				// Order: documents first, then subfolders depth-first, and the folder's own link
				// row last.
				DeleteDocument(entryKey);
			}

			if (recursive)
			{
				foreach (string folderKey in childFolders)
				{
					DeleteFolder(folderKey, true);
				}
			}

			deleteLibObject(libFolderKey);
		}

		public void DeleteFolder(string libFolderKey)
		{
			DeleteFolder(libFolderKey, false);
		}
		public void Delete(CompanyLibDocInfo libDoc)
		{
			DeleteDocument(libDoc.m_key.ToString());
		}

		public void Delete(CompanyLibFolderInfo libFolder, bool recursive)
		{
			DeleteFolder(libFolder.m_key.ToString(), recursive);
		}

		public void Delete(CompanyLibFolderInfo libFolder)
		{
			DeleteFolder(libFolder.m_key.ToString(), false);
		}
		#endregion Delete Methods

		#region Update Methods
		/// <summary>
		/// Needs the modify right. The link row must exist; its fields are rewritten and Start_Date
		/// is always set to the current time in the invariant MxDateTime pattern, so the link row
		/// is updated even when nothing else changed. The letters row is then written only if
		/// libDoc.Insert reports a change in libDocAddUpdate. A missing letters row throws
		/// MxFindObjectException after the link row is already saved.
		/// </summary>
		public void Update(CompanyLibDocInfo libDoc)
		{
			if (!GetLoggedInUser(m_sLoginString).Rights.CompanyLibraryModify.Value)
			{
				throw new MxModifyRightException();
			}

			try
			{
				string key = libDoc.m_key.ToString();

				m_maOppLink.Clear();

				CompanyLibInfo.CopyKeyToLinks(ref m_maOppLink, key);

				if (m_maOppLink.Select(1))
				{
					bool oppAddUpdate = false;

					bool bSaveProps = libDoc.Insert(m_maOppLink, false, ref oppAddUpdate);

					if (bSaveProps)
					{
						DateTime modifiedDate = GetCurrentDateTime();
						m_maOppLink.Start_Date = modifiedDate.ToString(MxDateTime.MxDateTimePattern, DateTimeFormatInfo.InvariantInfo);

						if(!m_maOppLink.Update())
						{
							throw new MxMaAccessUpdateException(m_maOppLink.GetLastEventDesc());
						}

						libDoc.Read(m_maOppLink);


						m_maICLLetters.Clear();

						CompanyLibInfo.CopyKeyToLetters(ref m_maICLLetters, libDoc.m_key.ToString());


						if (m_maICLLetters.Select(1))
						{
							bool libDocAddUpdate = false;

							bSaveProps = libDoc.Insert(m_maICLLetters, false, ref libDocAddUpdate);

							if (bSaveProps)
							{
								if (libDocAddUpdate)
								{
									if(!m_maICLLetters.Update())
									{
										throw new MxMaAccessUpdateException(m_maICLLetters.GetLastEventDesc());
									}

									libDoc.Read(m_maICLLetters);
								}
							}
							else
							{
								throw new MxSaveObjectPropsException();
							}
						}
						else
						{
							throw new MxFindObjectException();
						}
					}
					else
					{
						throw new MxSaveObjectPropsException();
					}
				}
				else
				{
					throw new MxFindObjectException();
				}

			}
			catch (COMException comEx)
			{
				throw new MxMaAccessComException(comEx.ToString());
			}
		}

		/// <summary>
		/// Unlike the document update, the link row is written and re-read only when
		/// libFolder.Insert reports a change; otherwise nothing is written.
		/// </summary>
		public void Update(CompanyLibFolderInfo libFolder)
		{
			if (!GetLoggedInUser(m_sLoginString).Rights.CompanyLibraryModify.Value)
			{
				throw new MxModifyRightException();
			}

			try
			{
				string key = libFolder.m_key.ToString();

				m_maOppLink.Clear();

				CompanyLibInfo.CopyKeyToLinks(ref m_maOppLink, key);

				if (m_maOppLink.Select(1))
				{
					bool oppAddUpdate = false;

					bool bSaveProps = libFolder.Insert(m_maOppLink, false, ref oppAddUpdate);

					if (bSaveProps)
					{
						if (oppAddUpdate)
						{
							if(!m_maOppLink.Update())
							{
								throw new MxMaAccessUpdateException(m_maOppLink.GetLastEventDesc());
							}

							libFolder.Read(m_maOppLink);
						}
					}
					else
					{
						throw new MxSaveObjectPropsException();
					}
				}
				else
				{
					throw new MxFindObjectException();
				}

			}
			catch (COMException comEx)
			{
				throw new MxMaAccessComException(comEx.ToString());
			}
		}

		/// <summary>
		/// Re-parents a row by setting Standing_Id. Moving into the current parent throws
		/// MxSaveObjectPropsException. On success m_maOppLink stays on the moved row, which the
		/// overloads below read from.
		/// </summary>
		public void Move(string currentItemKey, string parentFolderKey)
		{
			if (!GetLoggedInUser(m_sLoginString).Rights.CompanyLibraryModify.Value)
			{
				throw new MxModifyRightException();
			}

			try
			{
				string key = currentItemKey;

				m_maOppLink.Clear();

				CompanyLibInfo.CopyKeyToLinks(ref m_maOppLink, key);

				if (m_maOppLink.Select(1))
				{
					int parentFolderId = CompanyLibInfo.CompanyLibInfoIdOf(parentFolderKey);

					if (m_maOppLink.Standing_Id == parentFolderId)
					{
						throw new MxSaveObjectPropsException();
					}

					m_maOppLink.Standing_Id = parentFolderId;

					if (!m_maOppLink.Update())
					{
						throw new MxMaAccessUpdateException(m_maOppLink.GetLastEventDesc());
					}
				}
				else
				{
					throw new MxFindObjectException();
				}

			}
			catch (COMException comEx)
			{
				throw new MxMaAccessComException(comEx.ToString());
			}
		}

		public void Move(CompanyLibDocInfo libDoc, string parentFolderKey)
		{
			Move(libDoc.m_key.ToString(), parentFolderKey);

			// Must follow Move directly, before any other call clears the shared link object.
			libDoc.Read(m_maOppLink);

		}

		public void Move(CompanyLibFolderInfo libFolder, string parentFolderKey)
		{
			Move(libFolder.m_key.ToString(), parentFolderKey);

			libFolder.Read(m_maOppLink);
		}
		#endregion Update Methods

		#region Read Methods
		/// <summary>
		/// Deletes the letters row first, then the link row. If either is missing, that step is
		/// skipped silently, so the same key can be deleted safely more than once.
		/// </summary>
		public void DeleteDocument(string libDocKey)
		{
			if (!GetLoggedInUser(m_sLoginString).Rights.CompanyLibraryDelete.Value)
			{
				throw new MxDeleteRightException();
			}

			try
			{
				m_maICLLetters.Clear();

				CompanyLibInfo.CopyKeyToLetters(ref m_maICLLetters, libDocKey);

				if (m_maICLLetters.Select(1))
				{
					// Delete it
					if (!m_maICLLetters.Delete())
					{
						throw new MxMaAccessDeleteException();
					}

					m_maICLLetters.EndSelect();
				}

				m_maOppLink.Clear();

				CompanyLibInfo.CopyKeyToLinks(ref m_maOppLink, libDocKey);

				if (m_maOppLink.Select(1))
				{
					// Delete it
					if (!m_maOppLink.Delete())
					{
						throw new MxMaAccessDeleteException();
					}

					m_maOppLink.EndSelect();
				}
			}
			catch (COMException comEx)
			{
				throw new MxMaAccessComException(comEx.ToString());
			}
		}

		/// <summary>
		/// Example: ReadFolderList("K") passes the folder criteria as searchString, giving LP +
		/// folders + ANDT + {EQ parent "K"} + RP.
		/// </summary>
		public CompanyLibInfoList ReadList(string parentFolderKey, string searchString)
		{
			string criteria = string.Format(SR.CompanyLibInfoReadCriteria, parentFolderKey);

			if (!string.IsNullOrEmpty(searchString))
			{
				searchString = string.Format(SR.CompanyLibInfoReadWithTextSearchCriteria, searchString, criteria);
			}
			else
			{
				searchString = criteria;
			}

			return ReadList(searchString);
		}

		public CompanyLibInfoList ReadList(string searchString)
		{
			if (!GetLoggedInUser(m_sLoginString).Rights.CompanyLibraryRead.Value)
			{
				throw new MxReadRightException();
			}

			CompanyLibInfoList libInfoList = new CompanyLibInfoList();

			try
			{
				User loggedInUser = GetLoggedInUser(m_sLoginString);
				GroupList groupList = GetGroupListForLoggedInUser(m_sLoginString);

				// Search
				m_maOppLink.Clear();
				m_maOppLink.Type = CompanyLibraryLinkType;
				m_maOppLink.Standing_Id = 0; // root folder

				m_maOppLink.Select(1);

				m_maOppLink.Clear();
				m_maOppLink.Type = CompanyLibraryLinkType;

				// With no search string, only the Type filter applies, so every library row is
				// scanned.
				CompanyLibrarySearchString query = null;

				if (!string.IsNullOrEmpty(searchString))
				{
					query = new CompanyLibrarySearchString(m_pMaHost, m_sLoginString, searchString);

					query.SetFilters(ref m_maOppLink);
				}


				if (m_maOppLink.Select(0))
				{
					do
					{
						CompanyLibInfo libInfo = null;

						if (m_maOppLink.Icon_Type == ClosedFolderIcon)
						{
							libInfo = new CompanyLibFolderInfo();
						}
						else if (m_maOppLink.Icon_Type == NoteIcon)
						{
							libInfo = new CompanyLibDocInfo(LibraryDataType.Note);
						}
						else if (m_maOppLink.Icon_Type == HyperlinkIcon)
						{
							libInfo = new CompanyLibDocInfo(LibraryDataType.Hyperlink);
						}
						else
						{
							libInfo = new CompanyLibDocInfo(LibraryDataType.EmbededDocument);
						}

						libInfo.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);

						// Rows that libInfo cannot read are left out of the list.
						if (libInfo.Read(m_maOppLink))
						{
							//verify restricted read access if any
							string clientId = m_maOppLink.Client_Id;

							bool showEntry = false;

							// An entry is shown at once if it is a folder, if the user may modify
							// others' private entries, or if Client_Id is empty, the all-users
							// name, the user's own id or one of the user's group ids. All
							// comparisons ignore case.
							if (m_maOppLink.Icon_Type == ClosedFolderIcon
								|| (loggedInUser.Rights.AllowModifyOtherUsersPrivateEntries.Value)
								|| string.IsNullOrEmpty(clientId) || string.Compare(clientId, MxAccess.LibraryAllUsersDbName, true) == 0
								|| string.Compare(clientId, User.GetUserIdFromKey(loggedInUser.Key), true) == 0)
							{
								showEntry = true;
							}
							else
							{
								foreach (Group group in groupList)
								{
									if (string.Compare(clientId, User.GetUserIdFromKey(group.Key), true) == 0)
									{
										showEntry = true;
										break;
									}
								}
							}

							if (!showEntry)
							{
								string libDocReadGrant = string.Empty;

								if (libInfo.m_DataType == LibraryDataType.Folder)
								{
									continue; //a folder, won't get the read grant list therefore not display to user
								}

								// Any other document is judged by its read grant from the letters
								// row. ReadDocument uses the letters object, so the open link scan
								// is not disturbed. A document with no letters row is skipped.
								CompanyLibDocInfo item = ReadDocument(((CompanyLibDocInfo)libInfo).Key);

								if (item == null)
								{
									continue;
								}

								libDocReadGrant = User.GetUserIdFromKey(item.ReadAccess.m_sValue);

								// An empty grant, the all-users name or the user's own id shows
								// the entry; any other grant shows it only if it matches one of
								// the user's groups.
								if (!string.IsNullOrEmpty(libDocReadGrant) && string.Compare(libDocReadGrant, MxAccess.LibraryAllUsersDbName, true) != 0
								&& string.Compare(libDocReadGrant, User.GetUserIdFromKey(loggedInUser.Key), true) != 0)
								{
									foreach (Group group in groupList)
									{
										if (string.Compare(libDocReadGrant, User.GetUserIdFromKey(group.Key), true) == 0)
										{
											showEntry = true;
											break;
										}
									}
								}
								else
								{
									showEntry = true;
								}

								if (!showEntry)
								{
									continue; //skip this one
								}
							}

							libInfoList.Add(libInfo);
						}

					} while (m_maOppLink.GetNext());

					m_maOppLink.EndSelect();
				}
				else
				{
					if (NoRecordsFoundEventCode != m_maOppLink.GetLastEventCode())
					{
						throw new MxMaAccessReadException(m_maOppLink.GetLastEventDesc());
					}
				}

				// With results present, exact CompanyLibDocInfo entries get category and read
				// access in two scans of the letters object. Hashtable.Add throws
				// ArgumentException if two listed documents share a key.
				if (0 < libInfoList.Count) //if zero, no categories, read access, and notes retrieval from 3C ICLLetters should be skipped
				{
					Hashtable retrieveCategoryKeys;
					Hashtable readAccessListForKeys;

					retrieveCategoryKeys = new Hashtable();
					readAccessListForKeys = new Hashtable();

					foreach (CompanyLibInfo libInfo in libInfoList)
					{
						if (libInfo.GetType().Equals(typeof(CompanyLibDocInfo))) //only folders have the type of CompanyLibFolderInfo
						{
							retrieveCategoryKeys.Add(libInfo.Key, "");
							readAccessListForKeys.Add(libInfo.Key, "");
						}
					}

					readKeywords(retrieveCategoryKeys);
					readReadAccessList(readAccessListForKeys);

					foreach (CompanyLibInfo libInfo in libInfoList)
					{
						if (retrieveCategoryKeys.Contains(libInfo.Key) && (libInfo.GetType().Equals(typeof(CompanyLibDocInfo))))
						{
							string category = retrieveCategoryKeys[libInfo.Key].ToString();

							(libInfo as CompanyLibDocInfo).Category.m_sValue = category;
						}

						if (readAccessListForKeys.Contains(libInfo.Key) && (libInfo.GetType().Equals(typeof(CompanyLibDocInfo))))
						{
							string readAccess = User.GetUserKeyFromId(readAccessListForKeys[libInfo.Key].ToString());

							(libInfo as CompanyLibDocInfo).ReadAccess.m_sValue = readAccess;
						}
					}
				}
			}
			catch (COMException comEx)
			{
				throw new MxMaAccessComException(comEx.ToString());
			}

			return libInfoList;
		}

		public CompanyLibInfoList ReadFolderList(string parentFolderKey)
		{
			return ReadList(parentFolderKey, SR.CompanyLibInfoReadFoldersCriteria);
		}

		public CompanyLibInfoList ReadDocumentList(string parentFolderKey)
		{
			return ReadList(parentFolderKey, SR.CompanyLibInfoReadDocumentsCriteria);
		}

		/// <summary>
		/// Maps each document to an option: the key comes from the id, the display value is Name,
		/// and the field value is "Note", "Hyperlink" or the document object name. Hyperlinks also
		/// carry their note text in m_Tag, which costs one ReadDocumentNote call for each
		/// hyperlink.
		/// </summary>
		public OptionList ReadDocumentOptionList(string parentFolderKey)
		{
			OptionList documentOptionalList = new OptionList();

			Option option;

			foreach (CompanyLibDocInfo libDoc in ReadList(parentFolderKey, SR.CompanyLibInfoReadDocumentsCriteria))
			{
				option = new Option(0);

				option.m_key.ObjectName = MxKey.MxKeyDocumentStr;
				option.m_key.Value = libDoc.m_iCompanyLibInfoId.ToString();

				option.m_sDisplayVal = libDoc.Name.m_sValue;

				if (libDoc.m_DataType == LibraryDataType.Note)
				{
					option.m_sFieldVal = SR.TextNote;
				}
				else if (libDoc.m_DataType == LibraryDataType.Hyperlink)
				{
					option.m_sFieldVal = SR.Hyperlink;

					string note = ReadDocumentNote(libDoc.Key);
					option.m_Tag = note;
				}
				else
				{
					option.m_sFieldVal = MxKey.MxKeyDocumentStr; //using as document (attachment) type
				}

				documentOptionalList.Add(option);
			}

			return documentOptionalList;
		}

		public OptionList ReadFolderOptionList(string parentFolderKey)
		{
			OptionList folderOptionalList = new OptionList();

			Option option;

			foreach (CompanyLibFolderInfo libFolder in ReadFolderList(parentFolderKey))
			{
				option = new Option(0);

				option.m_key.ObjectName = MxKey.MxKeyFolderStr;
				option.m_key.Value = libFolder.m_iCompanyLibInfoId.ToString();

				option.m_sDisplayVal = libFolder.Name.m_sValue;

				folderOptionalList.Add(option);
			}

			return folderOptionalList;
		}

		/// <summary>
		/// Returns the parent as a folder key built from Standing_Id, so an item at the root gives
		/// the folder key "0". Returns null if the item is not found.
		/// </summary>
		public string GetParentFolder(string itemKey)
		{
			if (!GetLoggedInUser(m_sLoginString).Rights.CompanyLibraryRead.Value)
			{
				throw new MxReadRightException();
			}

			MxKey parentKey;

			try
			{
				m_maOppLink.Clear();

				CompanyLibInfo.CopyKeyToLinks(ref m_maOppLink, itemKey);

				if (m_maOppLink.Select(1))
				{
					parentKey = new MxKey();
					parentKey.ObjectName = MxKey.MxKeyFolderStr;
					parentKey.Value = m_maOppLink.Standing_Id.ToString();

					return parentKey.ToString();
				}

				return null;
			}
			catch (COMException comEx)
			{
				throw new MxMaAccessComException(comEx.ToString());
			}
		}

		/// <summary>
		/// Reads only the letters row and returns null when it is missing. EndSelect runs even when
		/// Select found nothing.
		/// </summary>
		public CompanyLibDocInfo ReadDocument(string libDocKey)
		{
			if (!GetLoggedInUser(m_sLoginString).Rights.CompanyLibraryRead.Value)
			{
				throw new MxReadRightException();
			}

			CompanyLibDocInfo libDoc = null;

			m_maICLLetters.Clear();

			CompanyLibInfo.CopyKeyToLetters(ref m_maICLLetters, libDocKey);

			if (m_maICLLetters.Select(1))
			{
				libDoc = new CompanyLibDocInfo();

				libDoc.Read(m_maICLLetters);
			}

			m_maICLLetters.EndSelect();

			return libDoc;
		}
		//just reads general information about the document (attachment)
		public CompanyLibDocInfo ReadDocumentInfo(string libDocKey)
		{
			if (!GetLoggedInUser(m_sLoginString).Rights.CompanyLibraryRead.Value)
			{
				throw new MxReadRightException();
			}

			CompanyLibDocInfo libDoc = null;

			m_maICLLetters.Clear();

			CompanyLibInfo.CopyKeyToLetters(ref m_maICLLetters, libDocKey);

			if (m_maICLLetters.Select(1))
			{
				libDoc = new CompanyLibDocInfo();

				libDoc.Read(m_maICLLetters);

			}

			if (libDoc != null)
			{
				m_maOppLink.Clear();

				CompanyLibInfo.CopyKeyToLinks(ref m_maOppLink, libDocKey);

				if (m_maOppLink.Select(1))
				{
					libDoc.Read(m_maOppLink);
				}
			}

			return libDoc;
		}

		/// <summary>
		/// Returns null when no letters row matches. Rows whose Table_Id is 13 store the note as
		/// raw bytes in TextCol, decoded as UTF-8 up to the first zero byte: bytes 'H','i',0,0 give
		/// "Hi". Other rows use ReadNote.
		/// </summary>
		public string ReadDocumentNote(string libDocKey)
		{
			if (!GetLoggedInUser(m_sLoginString).Rights.CompanyLibraryRead.Value)
			{
				throw new MxReadRightException();
			}

			string note = null;

			m_maICLLetters.Clear();

			CompanyLibInfo.CopyKeyToLetters(ref m_maICLLetters, libDocKey);

			if (m_maICLLetters.Select(1))
			{
				// if it's loaded from external the letter is probably a text file.
				if( m_maICLLetters.Table_Id == 13)
				{
					byte[] bytes = (byte[])m_maICLLetters.TextCol;
					int cutOffIndex = Array.IndexOf(bytes, (byte) 0);
					if( cutOffIndex == -1)
					{
						cutOffIndex = bytes.Length;
					}
					note = Encoding.UTF8.GetString(bytes, 0, cutOffIndex);
				}
				else
				{
					note = m_maICLLetters.ReadNote();
				}
			}

			return note;
		}
		#endregion Read Methods

		#region Update Methods
		/// <summary>
		/// Writes the note into the letters row and then stamps the link row's Start_Date. create =
		/// true skips the modify check. Start_Date here uses local time with the default ToString
		/// format, not the invariant pattern that Update uses.
		/// </summary>
		private void saveNote(string libDocKey, string note, bool create)
		{
			User loggedInUser = GetLoggedInUser(m_sLoginString);

			if (!create)
			{
				if (!loggedInUser.Rights.CompanyLibraryModify.Value)
				{
					throw new MxModifyRightException();
				}
			}

			m_maICLLetters.Clear();

			CompanyLibInfo.CopyKeyToLetters(ref m_maICLLetters, libDocKey);

			if (m_maICLLetters.Select(1))
			{
				if (m_maICLLetters.Table_Id == 13) //if loaded from external, the Letter is probably a text file
				{
					byte[] bytes = Encoding.UTF8.GetBytes(note);
					// Doc_Size is the UTF-8 byte count, not the character count: the note "é"
					// gives 2.
					m_maICLLetters.Doc_Size = bytes.Length;
					m_maICLLetters.TextCol = bytes;
					m_maICLLetters.Update();
				}
				else
				{
					m_maICLLetters.UpdateNote(note);
				}
			}

			m_maOppLink.Clear();

			CompanyLibInfo.CopyKeyToLinks(ref m_maOppLink, libDocKey);

			if (m_maOppLink.Select(1))
			{
				DateTime modifiedDate = DateTime.Now;
				m_maOppLink.Start_Date = modifiedDate.ToString();
				m_maOppLink.Update();
			}
		}

		public void UpdateDocumentNote(string libDocKey, string note)
		{
			saveNote(libDocKey, note, false);
		}
		#endregion Update Methods

		#region Dispose Methods
		/// <summary>
		/// The attribute lets corrupted-state exceptions raised while COM objects are released
		/// reach this method's handlers. The finally makes sure the base class is disposed even if
		/// releasing the COM objects throws. When disposing is false the COM objects are not
		/// touched.
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Call Dispose explicitly

				try
				{
					// Free any other managed objects that inherit from IDisposable
					this.cleanUp();
				}
				finally
				{
					// Dispose of the base class
					base.Dispose(true);
				}
			}
			else
			{
				// The object has already been finalized
				// Make sure we aren't attempting to release unmanaged/com objects as they will fail
				// when Dispose is called from the destructor
				base.Dispose(false);
			}
		}
		#endregion
	}
}
