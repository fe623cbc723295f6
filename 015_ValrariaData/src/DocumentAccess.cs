/*
 * Reads and writes document records (uploaded files, notes, hyperlinks, e-mail and campaign
 * templates, template-library entries) through one shared letters COM object, m_ILetters, together
 * with folder-link, security-group and report-template objects created per call. Most operations
 * follow one pattern: Clear the shared object, build a filter, Select, walk rows with GetNext,
 * then EndSelect. A COMException becomes MxMaAccessComException, and a failed Select with event
 * code 2007 gives an empty result while other codes throw. File content is stored by the
 * WriteCompressedStream overloads, which set TextCol, Doc_Size, Table_Id and Ole_Doc_Type.
 * Template text is converted between editor and stored merge-field form by ReplaceMaxMergeFields
 * on each read and write. Because m_ILetters is shared, no selection may be open when another
 * method reuses it, which is why note text is filled in only after a list select has ended.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Web;
using BridaTix;

namespace Valraria.Data
{
	//
	// Summary:
	//	This class encapsulates the capability to access and modify document records, which
	//	include files of arbitrary data, and all properties of those objects.
	//
	public partial class DocumentAccess : MxAbAccess
	{
		/// <summary>
		/// Letters object shared by the document, template and library operations of this class.
		/// Its filter, SkipBlobs flag and open selection persist between calls, so each method
		/// starts with Clear() and closes its Select with EndSelect. DisposeWork releases it.
		/// </summary>
		private BridaTix.ILetters m_ILetters = null;

		/// <summary>
		/// Cache of the user ids read by IsAllowedForTask from one security group. It is filled on
		/// first use and then kept for the life of this instance, so membership changes made later
		/// are not seen by the same instance.
		/// </summary>
		private System.Collections.ArrayList m_SecGroups;
		/// <summary>
		/// Created by the first insert or update that needs it and reused after that to push the
		/// parent record's modify date.
		/// </summary>
		private Valraria.Data.AbEntryAccess m_abEntryAccess = null;
		/// <summary>
		/// Passed as the key argument to EncryptBytes and DecryptBytes around file content that is
		/// stored or loaded.
		/// </summary>
		private string m_sMaintenanceType;
		private System.Collections.Hashtable m_DocGroupCount;
		private System.Collections.Hashtable m_DocCount;
		private System.Collections.Hashtable m_DocPendingCount;

		/// <summary>
		/// Ensures that the passed document name is not a blank string. If it is, replaces it
		/// with a default name.
		/// </summary>
		/// <param name="sCheckName">Document name to check</param>
		/// <param name="iDataMachineId">Data machine ID of the document</param>
		/// <param name="iSequenceNumber">Sequence number of the document</param>
		/// <returns>Checked document name</returns>
		private string CheckEmptyDocName(string sCheckName, int iDataMachineId, int iSequenceNumber)
		{
			string sNewName = sCheckName;

			// Only a zero-length name is replaced by ar.coe(49953). A name made of spaces is
			// returned as it is, and a null name throws on Length.
			if(sCheckName.Length < 1)
				sNewName = ar.coe(49953);

			return(sNewName);
		}

		/// <summary>
		/// Adds the documents of a folder to a list, optionally descending into all of its
		/// subfolders.
		/// </summary>
		/// <param name="pOutList">List to add the documents to</param>
		/// <param name="sRow">Key of the folder to read</param>
		/// <param name="ss">True to include the documents of the subfolders</param>
		private void AddToTaskList(ref OptionList pOutList, string sRow, [MarshalAs(UnmanagedType.U1)] bool ss)
		{
			// Passes true, so ReadDocumentOrFolderList keeps only documents whose creator is in
			// the security group and stamps each with a creation-time sort value. Rows whose
			// creation date can't be parsed are dropped.
			IEnumerator enumD = ReadDocumentOrFolderList(sRow, true).GetEnumerator();
			while(enumD.MoveNext())
				pOutList.Add(enumD.Current as Option);
			// With ss set, subfolder documents are gathered by AddToDocList, which passes false.
			// They are neither filtered by creator nor given a sort value, and AddToDocList
			// recurses through every deeper level.
			if(ss)
			{
				IEnumerator enumF = GetSubFolderList(sRow).GetEnumerator();
				while(enumF.MoveNext())
				{
					string sSub = (enumF.Current as Option).m_key.ToString().ToString();
					AddToDocList(ref pOutList, sSub);
				}
			}
		}

		/// <summary>
		/// Depth-first collection: a folder's own documents first, then those of each subfolder,
		/// recursing until GetSubFolderList returns none, so parents always come before their
		/// children.
		/// </summary>
		private void AddToDocList(ref OptionList pOutList, string sRow)
		{
			IEnumerator enumD = ReadDocumentOrFolderList(sRow, false).GetEnumerator();
			while(enumD.MoveNext())
				pOutList.Add(enumD.Current as Option);
			IEnumerator enumF = GetSubFolderList(sRow).GetEnumerator();
			while(enumF.MoveNext())
				AddToDocList(ref pOutList, (enumF.Current as Option).m_key.ToString());
		}

		//
		// Summary:
		//	Workhorse function implementation for reading a list of documents or folders.
		//
		// Arguments:
		//	sFolderKey	- [in] Folder for which to get the composite subfolder and document list
		//
		// Returns:
		//	OptionList  - reference to the document/folder composite list for the folder specified
		//
		public OptionList GetDocumentList(string sFolderKey)
		{
			// Passes false, so documents are listed without the creator filter and without an
			// alternate sort value.
			return(ReadDocumentOrFolderList(sFolderKey, false));
		}

		// Reads the documents held in a folder
		private OptionList ReadDocumentOrFolderList(string sFolderKey, bool bReadingFolders)
		{
			// A fresh folder-link object is created for each call and released at the end. Unlike
			// m_ILetters, it carries no state from one call to the next.
			BridaTix.IOppLink mailAccess = m_pMaHost.CreateObject(ar.coe(82891), m_sLoginString) as BridaTix.IOppLink;
			OptionList parts = new OptionList();
			MxKey folderKey = new MxKey(sFolderKey);
			// Only a folder key or an empty-type key (the root) is accepted. Any other key type
			// throws MxKeyTypeException before the COM object is touched.
			if(!folderKey.IsForObject(ar.coe(82077)) && !folderKey.IsForObject(""))
				throw new MxKeyTypeException(sFolderKey);
			try
			{
				mailAccess.Clear();
				// Type 15 is set before every folder-link query in this class.
				mailAccess.Type = 15;
				// There are three ways to name the parent. The root selects Standing_Id 0. A plain
				// numeric folder id goes through UInt32, so "4294967295" wraps to Standing_Id -1.
				// A two-part key is joined as Value1 + ar.coe(23065) + Value2 and passed as an
				// enum value.
				if(folderKey.IsForObject("") == true)
					mailAccess.Standing_Id = 0;
				else if(folderKey.Value2.Length == 0)
				{
					UInt32 intFolderId = (UInt32) System.Convert.ToUInt32(folderKey.Value);
					mailAccess.Standing_Id = (Int32) intFolderId;
				}
				else
				{
					string strFolderEnum = "";
					strFolderEnum = folderKey.Value1 + ar.coe(23065) + folderKey.Value2;
					mailAccess.SetEnumValue(ar.coe(82087), strFolderEnum);
				}

				User loggedInUser = GetLoggedInUser(m_sLoginString);
				// Users without the right to change other users' private entries get a sub-filter
				// on Client_Id. It relies on each assignment inside SubFilterStart/SubFilterEnd
				// adding one more accepted value: empty, the user's own id, one fixed value, and
				// the internal id of every group the user belongs to.
				if(loggedInUser.Rights.AllowModifyOtherUsersPrivateEntries.Value == false)
				{
					mailAccess.SubFilterStart(false, false);
					mailAccess.Client_Id = "";
					string strUserId = loggedInUser.UserId.m_sValue;
					mailAccess.Client_Id = strUserId;
					mailAccess.Client_Id = ar.coe(32287);
					IEnumerator groupEnum = GetGroupListForLoggedInUser(m_sLoginString).GetEnumerator();
					while(groupEnum.MoveNext())
					{
						mailAccess.Client_Id = (groupEnum.Current as Group).InternalGroupId.ToString();
					}
					mailAccess.SubFilterEnd();
				}

				if(mailAccess.Select(0))
				{
					do
					{
						bool bDoContinue = false;

						// Icon types 2, 4 and 8 are the document rows that FormatFolderType
						// labels. Folder rows, type 0, are left to GetSubFolderList.
						if(mailAccess.Icon_Type == 2 ||
							mailAccess.Icon_Type == 4 ||
							mailAccess.Icon_Type == 8)
						{
							// The creator check applies only when bReadingFolders is true;
							// otherwise every document row passes.
							if(!bReadingFolders || IsAllowedForTask(mailAccess.Creator_Id))
							{
								Option curOption = new Option(0);
								// The option key names the document by Step_Id, and m_sFieldVal
								// carries the FormatFolderType label, which
								// FilterValidUploadFolder later tests.
								curOption.m_key.ObjectName = ar.coe(49953);
								curOption.m_key.Value = System.Convert.ToString(mailAccess.Step_Id);
								curOption.m_sDisplayVal = mailAccess.MesName;
								curOption.m_sFieldVal = FormatFolderType(mailAccess.Icon_Type);
								if(bReadingFolders)
								{
									try
									{
										// The creation time becomes a fixed-width digit string, so
										// string sorting follows time order. Ticks (up to 19
										// digits) are left-padded with zeros to 30 characters,
										// then 20 characters are kept from index 4. This drops
										// four leading zeros and the last six digits (10^6 ticks,
										// 0.1 s). For example, Ticks 630000000000000000 pads to 12
										// zeros plus 18 digits and yields "00000000630000000000".
										DateTime dt = DateTime.Parse(mailAccess.Create_Date);
										string sTime = System.Convert.ToString(dt.Ticks).PadLeft(30, '0');
										curOption.m_sAlternateSortValue = sTime.Substring(sTime.Length - 26,20);
									}
									catch(Exception)
									{
										// An unparsable Create_Date skips only this row instead of
										// failing the whole list.
										bDoContinue = true;
									}
								}
								if(!bDoContinue)
								{
									parts.Add(curOption);
								}
							}
						}
					}
					while(mailAccess.GetNext());
					// EndSelect runs only when Select found rows. In the 2007 case below the
					// method ends with an empty list, and any other failure code throws
					// MxMaAccessReadException.
					mailAccess.EndSelect();
				}
				else if(mailAccess.GetLastEventCode() != 2007)
				{
					throw new MxMaAccessReadException(mailAccess.GetLastEventDesc());
				}
			}
			catch(System.Runtime.InteropServices.COMException e)
			{
				throw new MxMaAccessComException(e.ToString());
			}
			MxAccess.ReleaseComObject(mailAccess);
			return(parts);
		}

		// Determines whether the creator belongs to the security group allowed for the documents
		[return: MarshalAs(UnmanagedType.U1)]
		private bool IsAllowedForTask(string sCreatorId)
		{
			bool bFound = false;

			// The group's members are loaded on the first call only. Later calls, including those
			// after an empty load, compare against whatever was cached.
			if(m_SecGroups == null)
			{
				m_SecGroups = new ArrayList();

				BridaTix.ISecurityGroup secAccess = m_pMaHost.CreateObject(ar.coe(57226), m_sLoginString) as BridaTix.ISecurityGroup;
				try
				{
					secAccess.Clear();
					// Selects all rows of one fixed security group, and each row contributes its
					// User_Id.
					secAccess.SecurityGroup_Id = ar.coe(82099);
					if(secAccess.Select(0))
					{
						do
						{
							m_SecGroups.Add((object) secAccess.User_Id);
						}
						while(secAccess.GetNext());
						secAccess.EndSelect();
					}
					else if(secAccess.GetLastEventCode() != 2007)
					{
						throw new MxMaAccessReadException(secAccess.GetLastEventDesc());
					}
				}
				catch(System.Runtime.InteropServices.COMException e)
				{
					throw new MxMaAccessComException(e.ToString());
				}
				MxAccess.ReleaseComObject(secAccess);
			}

			IEnumerator secEnum = m_SecGroups.GetEnumerator();
			while(secEnum.MoveNext())
			{
				// The match is case-insensitive through ToUpper on both sides, so a cached "abc"
				// matches creator "ABC". An empty cache returns false for every creator.
				if(secEnum.Current.ToString().ToUpper().CompareTo(sCreatorId.ToUpper()) == 0)
				{
					bFound = true;
					break;
				}
			}

			return(bFound);
		}

		// Writes the content of a file stream into the current letter record
		private void WriteCompressedStream(string sFilename, FileStream fStream)
		{
			// An empty stream returns at once: the record is left untouched and the stream is not
			// closed on this path.
			if((int) fStream.Length <= 0)
				return;
			// The extension is everything from the last ar.coe(23067) on, separator included. The
			// name must have at least three characters, and the separator may be neither the first
			// nor the last character. With a seven-character name whose separator sits at index 3,
			// the extension is the last four characters. A name with the separator at index 0, or
			// as its final character, returns without writing.
			int iDot = sFilename.LastIndexOf(ar.coe(23067));
			if(sFilename.Length < 3 || iDot < 1 || sFilename.Length - iDot <= 1)
				return;
			string sExt = sFilename.Substring(iDot, sFilename.Length - iDot);
			// An extension equal to ar.coe(82109) after ToUpper is refused with
			// MxSupportedDocumentTypeException before any byte is read.
			if(sExt.ToUpper().CompareTo(ar.coe(82109)) == 0)
				throw new MxSupportedDocumentTypeException();

			// Table 7 is the default. A record already on table 4, or whose Ole_Doc_Type matches
			// ar.coe(81986) exactly (the comparison is case-sensitive), goes to table 9. The test
			// reads the record as SaveToLetters or Select left it, so it has to come before
			// Table_Id is overwritten below.
			int iTblId = 7;
			if(m_ILetters.Table_Id == 4 || m_ILetters.Ole_Doc_Type.CompareTo(ar.coe(81986)) == 0)
				iTblId = 9;

			// Read may return fewer bytes than requested, so the loop advances iOffset until the
			// whole length is read or Read returns 0 at end of stream. The caller's stream is
			// closed afterwards and can't be reused once this call returns.
			Byte[] byteData = new Byte[(int) fStream.Length];
			try
			{
				int iSize = (int) fStream.Length;
				int iOffset = 0;
				int iBufferSize;
				while(0 < iSize)
				{
					iBufferSize = fStream.Read(byteData, iOffset, iSize);
					if(iBufferSize == 0)
						break;
					iOffset += iBufferSize;
					iSize -= iBufferSize;
				}
				fStream.Close();
			}
			catch(OutOfMemoryException e)
			{
				throw e;
			}
			// The buffer goes through EncryptBytes with m_sMaintenanceType before it is stored.
			// The read paths call DecryptBytes with the same key.
			EncryptBytes(m_sMaintenanceType, ref byteData);
			m_ILetters.TextCol = byteData;
			int iRaw = byteData.Length;
			// Each property is assigned only when it differs from its current value. Doc_Size is
			// the byte count of the stored buffer, DType is set to 0, and Ole_Doc_Type becomes the
			// extension unless it already matches ignoring case.
			if(m_ILetters.Doc_Size != iRaw)
				m_ILetters.Doc_Size = iRaw;
			if(m_ILetters.DType != 0)
				m_ILetters.DType = 0;
			if(m_ILetters.Table_Id != iTblId)
				m_ILetters.Table_Id = iTblId;
			if(0 != m_ILetters.Ole_Doc_Type.ToUpper().CompareTo(sExt.ToUpper()))
			{
				m_ILetters.Ole_Doc_Type = sExt;
			}
		}

		// Writes the content of a memory stream into the current letter record
		private void WriteCompressedStream(string sFilename, MemoryStream mStream)
		{
			// Same checks and field updates as the FileStream overload, except that the bytes come
			// from ToArray (the stream stays open) and one more table rule applies.
			if((int) mStream.Length <= 0)
				return;
			int iDot = sFilename.LastIndexOf(ar.coe(23067));
			if(sFilename.Length < 3 || iDot < 1 || sFilename.Length - iDot <= 1)
				return;
			string sExt = sFilename.Substring(iDot, sFilename.Length - iDot);
			if(sExt.ToUpper().CompareTo(ar.coe(82109)) == 0)
				throw new MxSupportedDocumentTypeException();

			int iTblId = 7;
			if(m_ILetters.Table_Id == 4 || m_ILetters.Ole_Doc_Type.CompareTo(ar.coe(81986)) == 0)
				iTblId = 9;
			else if(sExt.ToUpper().CompareTo(ar.coe(50827)) == 0)
				iTblId = 3;
			byte[] byteData = mStream.ToArray();
			EncryptBytes(m_sMaintenanceType, ref byteData);
			m_ILetters.TextCol = byteData;
			int iRaw = byteData.Length;
			if(m_ILetters.Doc_Size != iRaw)
				m_ILetters.Doc_Size = iRaw;
			if(m_ILetters.DType != 0)
				m_ILetters.DType = 0;
			if(m_ILetters.Table_Id != iTblId)
				m_ILetters.Table_Id = iTblId;
			if(0 != m_ILetters.Ole_Doc_Type.ToUpper().CompareTo(sExt.ToUpper()))
			{
				m_ILetters.Ole_Doc_Type = sExt;
			}
		}

		// Writes the content of a memory stream into the current letter record of the given table
		private void WriteCompressedStream(int iTableId, MemoryStream mStream)
		{
			// There is no file-name check and no Ole_Doc_Type change: the caller names the table
			// and the record keeps its current document type.
			if((int) mStream.Length <= 0)
				return;
			byte[] byteData = mStream.ToArray();
			EncryptBytes(m_sMaintenanceType, ref byteData);
			m_ILetters.TextCol = byteData;
			int iRaw = byteData.Length;
			if(m_ILetters.Doc_Size != iRaw)
				m_ILetters.Doc_Size = iRaw;
			if(m_ILetters.DType != 0)
				m_ILetters.DType = 0;
			if(m_ILetters.Table_Id != iTableId)
				m_ILetters.Table_Id = iTableId;
		}

		// Writes the content of a named file held in a memory stream into the current letter record of the given table
		private void WriteCompressedStream(string sFilename, MemoryStream mStream, int iTableId)
		{
			// File-name-checked variant with a table chosen by the caller. The extension is
			// validated and stored as Ole_Doc_Type, but none of the 7/9/3 table rules is applied.
			if((int) mStream.Length <= 0)
				return;
			int iDot = sFilename.LastIndexOf(ar.coe(23067));
			if(sFilename.Length < 3 || iDot < 1 || sFilename.Length - iDot <= 1)
				return;
			string sExt = sFilename.Substring(iDot, sFilename.Length - iDot);
			if(sExt.ToUpper().CompareTo(ar.coe(82109)) == 0)
				throw new MxSupportedDocumentTypeException();
			byte[] byteData = mStream.ToArray();
			EncryptBytes(m_sMaintenanceType, ref byteData);
			m_ILetters.TextCol = byteData;
			int iRaw = byteData.Length;
			if(m_ILetters.Doc_Size != iRaw)
				m_ILetters.Doc_Size = iRaw;
			if(m_ILetters.DType != 0)
				m_ILetters.DType = 0;
			if(m_ILetters.Table_Id != iTableId)
				m_ILetters.Table_Id = iTableId;
			if(0 != m_ILetters.Ole_Doc_Type.ToUpper().CompareTo(sExt.ToUpper()))
			{
				m_ILetters.Ole_Doc_Type = sExt;
			}
		}

		// Sets the size, table and type of the current letter record for a template
		private void SetTemplateLetterFields(string sTemplateType, string sTemplateText)
		{
			// Doc_Size is the character count of the template text, not a byte count, so a
			// 100-character HTML string with accented letters still records 100. Template types
			// equal to ar.coe(82109) are refused in the same way as file extensions.
			int iDocSize = sTemplateText.Length;
			if(0 == sTemplateType.ToUpper().CompareTo(ar.coe(82109)))
				throw new MxSupportedDocumentTypeException();
			if(m_ILetters.Doc_Size != iDocSize)
				m_ILetters.Doc_Size = iDocSize;
			if(m_ILetters.DType != 0)
				m_ILetters.DType = 0;
			if(m_ILetters.Table_Id != 99)
				m_ILetters.Table_Id = 99;
			if(0 != m_ILetters.Ole_Doc_Type.ToUpper().CompareTo(sTemplateType.ToUpper()))
			{
				m_ILetters.Ole_Doc_Type = sTemplateType;
			}
		}

		/// <summary>
		/// Joins the step ids of the given keys into one string separated by ar.coe(23065), the
		/// separator ReadDocumentOrFolderList also uses for two-part folder enums.
		/// ReadCompanyLibrarySearchHash uses the result as its enum filter.
		/// </summary>
		private string ConvertVirtualFolderId(System.Collections.ArrayList pKeyArray)
		{
			string s = "";
			IEnumerator iEnum = pKeyArray.GetEnumerator();
			while(iEnum.MoveNext())
			{
				try
				{
					// An empty key contributes ar.coe(82016) with no separator after it.
					// LoadFolders adds such an entry first when the base key is empty.
					if(iEnum.Current.ToString().Length == 0)
						s = s + ar.coe(82016);
					else
					{
						MxKey folderKey = new MxKey(iEnum.Current.ToString());
						// Keys of any other object type are skipped. A non-numeric Value throws in
						// int.Parse, the empty catch swallows it, and that key is dropped.
						if(folderKey.IsForObject(ar.coe(82077)) || folderKey.IsForObject(""))
						{
							// int.Parse followed by ToString normalizes the id, so "007" becomes
							// "7". With folder keys 12 and 30 the string grows to "12" + separator
							// + "30" + separator.
							int iStepId = int.Parse(folderKey.Value);
							s = s + System.Convert.ToString(iStepId) + ar.coe(23065);
						}
					}
				}
				catch(Exception)
				{
				}
			}
			// Trim removes separator characters from both ends, so the separator after the last id
			// disappears. Each character of ar.coe(23065) is trimmed on its own, not the string as
			// a whole.
			return(s.Trim(ar.coe(23065).ToCharArray()));
		}

		// Load the array with all descendant subfolders
		private void LoadFolders(ref System.Collections.ArrayList pKeyArray, string sFolderKey)
		{
			// Pre-order walk: the folder's own key goes in first, then each subfolder's whole
			// subtree in the order GetSubFolderList returns them. One folder-link object is
			// created per visited folder.
			pKeyArray.Add(sFolderKey);
			IEnumerator subEnum = GetSubFolderList(sFolderKey).GetEnumerator();
			while(subEnum.MoveNext())
			{
				string sKey = (subEnum.Current as Option).m_key.ToString().ToString();
				// Empty subfolder keys are not descended into.
				if(0 < sKey.Length)
				{
					LoadFolders(ref pKeyArray, sKey);
				}
			}
		}

		private string FormatFolderType(int iFolderType)
		{
			string sRetVal = "";

			// Types 0, 2, 4 and 8 get a label, with 2 and 8 sharing one. Every other value, listed
			// or not, returns an empty string.
			switch(iFolderType)
			{
				case 0 :

					sRetVal = ar.coe(82019);
					break;

				case 1 :

					break;

				case 2 :

					sRetVal = ar.coe(49953);
					break;

				case 3 :

					break;

				case 4 :

					sRetVal = ar.coe(5559);
					break;

				case 5 :

					break;

				case 6 :

					break;

				case 7 :

					break;

				case 8 :

					sRetVal = ar.coe(49953);
					break;
			}

			return(sRetVal);
		}
			
		private void SetNoteText(DocumentList pDocumentList)
		{
			Document doc, notesDoc;
			StringBuilder notesText;
			IEnumerator docEnum, notesEnum, byteEnum;
			System.Collections.ArrayList keyArray;
			byte[] bytes = null;

			keyArray = new System.Collections.ArrayList();
			docEnum = pDocumentList.GetEnumerator();
			while(docEnum.MoveNext())
			{
				// Only notes and hyperlinks get NoteText. Their record ids are gathered first so
				// that a single select with blobs fetches all of them.
				if(((notesDoc = (docEnum.Current as Document)).IsANote.m_iValue == 1 ||
					notesDoc.IsAHyperlink.m_iValue == 1))
				{
					keyArray.Add(notesDoc.RecordId.ToString());
				}
			}

			// No query is made when the list holds no notes or hyperlinks.
			if(0 < keyArray.Count)
			{
				try
				{
					m_ILetters.Clear();
					// The list select ran with SkipBlobs true, so TextCol is read here with blobs
					// on. This reuses m_ILetters, which is why callers run this method only after
					// their own EndSelect.
					m_ILetters.SkipBlobs = false;

					m_ILetters.SubFilterStart(false, false);
					notesEnum = keyArray.GetEnumerator();
					// Every id is assigned to Record_Id inside one sub-filter block; the query
					// relies on these assignments adding up to one set of accepted ids.
					while(notesEnum.MoveNext())
					{
						m_ILetters.Record_Id = int.Parse(notesEnum.Current.ToString());
					}
					m_ILetters.SubFilterEnd();

					if(m_ILetters.Select(0))
					{
						do
						{
							// Each returned row is matched by RecordId against the whole list, so
							// the cost grows with rows times documents. The break stops at the
							// first match, so when a record id appears twice only the first
							// document gets its text.
							docEnum = pDocumentList.GetEnumerator();
							while(docEnum.MoveNext())
							{
								doc = docEnum.Current as Document;
								if(doc.RecordId.m_iValue == m_ILetters.Record_Id)
								{
									bytes = (byte[]) m_ILetters.TextCol;
									DecryptBytes(m_sMaintenanceType, ref bytes);
									
									if(doc.IsAHyperlink.m_iValue == 1)
									{
										// Hyperlink content is decoded as UTF-8, the encoding
										// InsertHyperlinkDocument writes.
										doc.NoteText.m_sValue = System.Text.Encoding.UTF8.GetString(bytes);
										break;
									}
									else
									{
										// Note bytes are widened one at a time to the char with
										// the same code, so byte 0xE9 becomes U+00E9 'é'.
										// Multi-byte encodings are not decoded.
										byteEnum = bytes.GetEnumerator();
										notesText = new StringBuilder();
										while(byteEnum.MoveNext())
										{
											char cVal = (char) System.Convert.ToInt16(byteEnum.Current);
											notesText.Append(cVal);
										}
										doc.NoteText.m_sValue = notesText.ToString();
										break;
									}
								}
							}
						}
						while(m_ILetters.GetNext());
						m_ILetters.EndSelect();
					}
					else
					{
						if(m_ILetters.GetLastEventCode() != 2007)
							throw new MxMaAccessReadException(m_ILetters.GetLastEventDesc());
					}
				}
				catch(System.Runtime.InteropServices.COMException e)
				{
					throw new MxMaAccessComException(e.ToString());
				}
			}
		}

		/// <summary>
		/// Re-checks a list of document options against the letters store and keeps those the
		/// filter accepts, in the store's sort order rather than the input order.
		/// </summary>
		private OptionList FilterValidUploadFolder(OptionList plist)
		{
			IEnumerator it;
			MxKey key;
			System.Collections.ArrayList rIds, cIds;
			cIds = new System.Collections.ArrayList();
			rIds = new System.Collections.ArrayList();
			OptionList myObj = new OptionList();

			it = plist.GetEnumerator();
			while(it.MoveNext())
			{
				key = new MxKey((it.Current as Option).m_key.ToString());
				// Options whose label equals ar.coe(82026) after ToUpper go to rIds and all others
				// to cIds, because the two groups get different conditions below.
				bool rec = ((it.Current as Option).m_sFieldVal.ToUpper() == ar.coe(82026));
				if(rec)
					rIds.Add(key.Value);
				else
					cIds.Add(key.Value);
			}
			// Every exception in this block is swallowed, including an int.Parse failure on a
			// malformed key. The method then returns whatever was collected so far, possibly an
			// empty list.
			try
			{
				if(0 < cIds.Count || 0 < rIds.Count)
				{
					m_ILetters.Clear();
					m_ILetters.SkipBlobs = true;
					// The filter is built as nested groups: an outer group; inside it, a group
					// opened with true that holds the cIds record ids and a group of three
					// Ole_Doc_Type values; then a group of the rIds record ids. The document-type
					// condition sits beside cIds only and is never attached to rIds.
					m_ILetters.SubFilterStart(false, false);
					m_ILetters.SubFilterStart(true, false);
					m_ILetters.SubFilterStart(false, false);
					it = cIds.GetEnumerator();
					while(it.MoveNext())
					{
						m_ILetters.Record_Id = int.Parse(it.Current.ToString());
					}
					m_ILetters.SubFilterEnd();
					m_ILetters.SubFilterStart(false, false);
					m_ILetters.Ole_Doc_Type = ar.coe(84916);
					m_ILetters.Ole_Doc_Type = ar.coe(84922);
					m_ILetters.Ole_Doc_Type = ar.coe(82031);
					m_ILetters.SubFilterEnd();
					m_ILetters.SubFilterEnd();
					m_ILetters.SubFilterStart(false, false);
					it = rIds.GetEnumerator();
					while(it.MoveNext())
					{
						m_ILetters.Record_Id = int.Parse(it.Current.ToString());
					}
					m_ILetters.SubFilterEnd();
					m_ILetters.SubFilterEnd();
					// SetSortOrder with ar.coe(82036) decides the order of the result, and Select
					// gets the fixed argument 50.
					m_ILetters.SetSortOrder(ar.coe(82036));
					if(m_ILetters.Select(50))
					{
						do
						{
							key = new MxKey();
							key.ObjectName = ar.coe(49953);
							// The key is rebuilt as ar.coe(49953) plus Record_Id, the form
							// ReadDocumentOrFolderList gives document options, so the option can
							// be looked up in plist by key string. A row with no matching option
							// is skipped by the empty catch.
							key.Value = System.Convert.ToString(m_ILetters.Record_Id);
							try
							{
								myObj.Add(plist[key.ToString()]);
							}
							catch(Exception)
							{
							}
						}
						while(m_ILetters.GetNext());
						m_ILetters.EndSelect();
					}
					m_ILetters.Clear();
				}
			}
			catch(Exception)
			{
			}
			return(myObj);
		}

		//
		// Summary:
		//	Converts the entity type of a letter record to the view used for its category.
		//
		// Arguments:
		//	iValue		- [in] Entity type of the letter record
		//	sSearchKey	- [in] Client id of the letter record
		//	iContactNbr	- [in] Contact number
		//
		// Returns:
		//	int			- Converted view value
		//
		private int TranslateVirtualTemplateView(int iValue, string sSearchKey, int iContactNbr)
		{
			// Entity types the switch doesn't list return view 0.
			int iView = 0;

			switch(iValue)
			{
				case 0 :

					// For entity type 0 the result depends on the client id. Ids starting with
					// ar.coe(17431), the prefix ReadDefaultVirtualFolderDocument builds, map to 1
					// or 2 by a contained marker, or stay 0 if neither marker is present. All
					// other ids are decided by the address-book entry type.
					if(sSearchKey.StartsWith(ar.coe(17431)) == true)
					{
						if(-1 < sSearchKey.IndexOf(ar.coe(52927)))
						{
							iView = 1;
						}
						else
						{
							if(-1 < sSearchKey.IndexOf(ar.coe(52807)))
							{
								iView = 2;
							}
						}
					}
					else
					{
						// A new AbEntryAccess is created and disposed for each entity-type-0 row,
						// so list reads pay one entry-type lookup per such row.
						AbEntryAccess pWork = new AbEntryAccess(m_pMaHost, m_sLoginString);
						string sType = pWork.GetAbEntryType(sSearchKey, iContactNbr);

						// Four entry types give view 1 and ar.coe(19219) gives 0. Any other type,
						// including an empty one, gives 2.
						if(sType.CompareTo(ar.coe(19318)) == 0 ||
							sType.CompareTo(ar.coe(17532)) == 0 ||
							sType.CompareTo(ar.coe(17420)) == 0 ||
							sType.CompareTo(ar.coe(17412)) == 0)
							iView = 1;
						else
						{
							if(sType.CompareTo(ar.coe(19219)) == 0)
								iView = 0;
							else
								iView = 2;
						}
						if(null != pWork)
							pWork.Dispose();
					}
					break;

				// Fixed mapping for the remaining types: 1→1, 2→3, 3→4, 4→0, 5→2, 6→0 and 19→0.
				// For example, entity type 2 returns 3.
				case 1 :

					iView = 1;
					break;

				case 2 :

					iView = 3;
					break;

				case 3 :

					iView = 4;
					break;

				case 4 :

					iView = 0;
					break;

				case 5 :

					iView = 2;
					break;

				case 6 :

					iView = 0;
					break;

				case 19 :

					iView = 0;
					break;
			}

			return(iView);
		}

		public OptionList GetParentFolderList(string sFolderKey)
		{
			// Starts with an empty list, which ReadParentFolderList fills from the given folder
			// upward.
			OptionList plist = new OptionList();
			return(ReadParentFolderList(sFolderKey, plist));
		}

		// Adds the folder and all of its parent folders to the list
		private OptionList ReadParentFolderList(string sFolderKey, OptionList pList)
		{
			// Each level of the walk creates and releases its own folder-link object.
			IOppLink mailAccess = m_pMaHost.CreateObject(ar.coe(82891), m_sLoginString) as IOppLink;
			MxKey folderKey = new MxKey(sFolderKey);
			if(!folderKey.IsForObject(ar.coe(82077)) && !folderKey.IsForObject(""))
				throw new MxKeyTypeException(sFolderKey);
			try
			{
				mailAccess.Clear();
				mailAccess.Type = 15;
				// Here the folder itself is selected by Step_Id (0 for the root), and a two-part
				// key uses the ar.coe(81921) enum. The child listings select by Standing_Id
				// instead.
				if(folderKey.IsForObject(""))
					mailAccess.Step_Id = 0;
				else if(folderKey.Value2.Length == 0)
					mailAccess.Step_Id = (int) System.Convert.ToUInt32(folderKey.Value);
				else
				{
					string strFolderEnum = "";
					strFolderEnum = folderKey.Value1 + ar.coe(23065) + folderKey.Value2;
					mailAccess.SetEnumValue(ar.coe(81921), strFolderEnum);
				}
				if(mailAccess.Select(0))
				{
					// Only a folder row (Icon_Type 0) adds to the list and continues the walk. Any
					// other row ends the walk with nothing added.
					if(mailAccess.Icon_Type == 0)
					{
						// A named folder adds its own option. The root instead appends its step
						// id, after ar.coe(17518), to the key of the first option already in the
						// list.
						if(!folderKey.IsForObject(""))
						{
							Option curOption = new Option(0);
							curOption.m_key.ObjectName = ar.coe(82077);
							curOption.m_key.Value = System.Convert.ToString((uint) mailAccess.Step_Id);
							curOption.m_sDisplayVal = mailAccess.MesName;
							pList.Add(curOption);
						}
						else
						{
							Option tmpOption = pList[0];
							tmpOption.m_key.Value = tmpOption.m_key.Value + ar.coe(17518) + System.Convert.ToString((uint) mailAccess.Step_Id);
						}
						// A non-zero Standing_Id is the parent's id. The recursive call appends
						// the parent after this folder, so the finished list runs from the
						// starting folder up to the top. For example, folder 42 under 7 under
						// top-level 3 gives 42, 7, 3.
						if(0 != mailAccess.Standing_Id)
						{
							MxKey parentKey = new MxKey();
							parentKey.ObjectName = ar.coe(82077);
							parentKey.Value = System.Convert.ToString((uint) mailAccess.Standing_Id);
							ReadParentFolderList(parentKey.ToString(), pList);
						}
						else
						{
							// The top-level folder ends the walk, so the select is ended and the
							// COM object released before returning.
							mailAccess.EndSelect();
							MxAccess.ReleaseComObject(mailAccess);
							return(pList);
						}
					}
					mailAccess.EndSelect();
				}
				else if(mailAccess.GetLastEventCode() != 2007)
				{
					throw new MxMaAccessReadException(mailAccess.GetLastEventDesc());
				}
			}
			catch(System.Runtime.InteropServices.COMException e)
			{
				throw new MxMaAccessComException(e.ToString());
			}
			MxAccess.ReleaseComObject(mailAccess);
			return(pList);
		}

		private DefaultDocument ReadDefaultVirtualFolderDocument(string sKey, string sUserKey, int iEntityType)
		{
			// The user key must be of type ar.coe(23504). The user's default document is the
			// letters row whose Client_Id is ar.coe(17431) + user id + sKey, with contact number
			// 0.
			MxKey userKey = new MxKey(sUserKey);
			if(!userKey.IsForObject(ar.coe(23504)))
				throw new MxKeyTypeException(sUserKey);
			DefaultDocument pDoc = new DefaultDocument();
			pDoc.ParentEntityType.m_iValue = iEntityType;
			pDoc.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);
			string sWork = ar.coe(17431) + userKey.Value + sKey;
			try
			{
				m_ILetters.Clear();
				m_ILetters.Client_Id = sWork;
				m_ILetters.Contact_Number = 0;
				// At most one row is read. When there is no row, the empty DefaultDocument is
				// returned with its labels and entity type set, not null. The category view is set
				// only when LoadFromLetters succeeds.
				if(m_ILetters.Select(1))
				{
					int iView = TranslateVirtualTemplateView(m_ILetters.Entity_Type, m_ILetters.Client_Id, m_ILetters.Contact_Number);
					if(pDoc.LoadFromLetters(m_ILetters))
						pDoc.Category.m_iOptionListVariable = iView;
					m_ILetters.EndSelect();
				}
				else if(m_ILetters.GetLastEventCode() != 2007)
				{
					throw new MxMaAccessReadException(m_ILetters.GetLastEventDesc());
				}
			}
			catch(COMException e)
			{
				throw new MxMaAccessComException(e.ToString());
			}
			return(pDoc);
		}

		private void SetDefaultVirtualFolderDocument(string sKey, DefaultDocument pDoc, string sUserKey)
		{
			try
			{
				// Empty keys, keys of the wrong type and keys with an empty user id are refused
				// with MxKeyTypeException before the store is touched.
				if(sUserKey.Length <= 0)
					throw new MxKeyTypeException(sUserKey);
				MxKey userKey = new MxKey(sUserKey);
				if(!userKey.IsForObject(ar.coe(23504)) || userKey.Value.Length <= 0)
					throw new MxKeyTypeException(sUserKey);

				string sWork = ar.coe(17431) + userKey.Value + sKey;
				m_ILetters.Clear();
				m_ILetters.Client_Id = sWork;
				m_ILetters.Contact_Number = 0;
				// If the user's row exists it is updated in place; otherwise a new row is inserted
				// with the same Client_Id.
				if(m_ILetters.Select(1))
				{
					bool calcKey = false;
					if(pDoc.SaveToLetters(m_ILetters, false, ref calcKey))
					{
						// SaveToLetters sets calcKey when fields changed. Without changes no
						// Update is issued and the caller's document is not reloaded.
						if(calcKey)
						{
							if(!m_ILetters.Update())
								throw new MxMaAccessUpdateException(m_ILetters.GetLastEventDesc());
							int iView = TranslateVirtualTemplateView(m_ILetters.Entity_Type, m_ILetters.Client_Id, m_ILetters.Contact_Number);
							pDoc.LoadFromLetters(m_ILetters);
							pDoc.Category.m_iOptionListVariable = iView;
						}
						m_ILetters.EndSelect();
					}
					else
					{
						throw new MxSaveObjectPropsException();
					}
				}
				else
				{
					// Clear discards the failed select's filter before the new row's fields are
					// written.
					m_ILetters.Clear();
					bool bIsNew = false;
					if(pDoc.SaveToLetters(m_ILetters, true, ref bIsNew))
					{
						int iType = 7;
						// Table 9 when the saved row is on table 4 or has document type
						// ar.coe(81986), otherwise 7. This is the same rule WriteCompressedStream
						// applies to file uploads.
						if(m_ILetters.Table_Id == 4 || m_ILetters.Ole_Doc_Type.CompareTo(ar.coe(81986)) == 0)
							iType = 9;
						// Client_Id and contact number are set after SaveToLetters, so they
						// override whatever the document carried and tie the row to this user and
						// suffix.
						m_ILetters.Client_Id = sWork;
						m_ILetters.Contact_Number = 0;
						if(m_ILetters.Table_Id != iType)
							m_ILetters.Table_Id = iType;
						if(!m_ILetters.Insert())
							throw new MxMaAccessInsertException(m_ILetters.GetLastEventDesc());
						string sDocName = pDoc.LongDescription.m_sValue;
						// The description is written after Insert, as on every insert path in this
						// class, and the document is then reloaded from the inserted row.
						m_ILetters.SetDescription(sDocName);
						int iView = TranslateVirtualTemplateView(m_ILetters.Entity_Type, m_ILetters.Client_Id, m_ILetters.Contact_Number);
						pDoc.LoadFromLetters(m_ILetters);
						pDoc.Category.m_iOptionListVariable = iView;
					}
					else
					{
						throw new MxSaveObjectPropsException();
					}
				}
			}
			catch(COMException e)
			{
				throw new MxMaAccessComException(e.ToString());
			}
		}

		private string ReplaceMaxMergeFields(string sInput, [MarshalAs(UnmanagedType.U1)] bool bContent, UdfDefinitionList pAbEntryUdfDefs, UdfDefinitionList pCaseUdfDefs, UdfDefinitionList pOppoUdfDefs)
		{
			// Five-argument form with UDF lists supplied by the caller; on the write direction,
			// line breaks are removed.
			return ReplaceMaxMergeFields(sInput, bContent, pAbEntryUdfDefs, pCaseUdfDefs, pOppoUdfDefs, false);
		}

		/// <summary>
		/// Rewrites the user-defined merge fields of a template between the form the editor shows
		/// (bContent true: after a read) and the form that is stored (bContent false: before a
		/// write). Before a write the markup an editor leaves inside a field is dropped, and so are
		/// the line breaks of the text unless bSkipRemoveLineBreaks is set.
		/// </summary>
		private string ReplaceMaxMergeFields(string sInput, [MarshalAs(UnmanagedType.U1)] bool bContent, UdfDefinitionList pAbEntryUdfDefs, UdfDefinitionList pCaseUdfDefs, UdfDefinitionList pOppoUdfDefs, [MarshalAs(UnmanagedType.U1)] bool bSkipRemoveLineBreaks)
		{
			// Null or empty input gives an empty string, never null.
			if(sInput == null || sInput.Length == 0)
				return "";
			string sResult = sInput;
			// Write direction only: merge-field markup is cleaned first. Then every CR and LF in
			// the whole text is removed, not just those inside fields, unless
			// bSkipRemoveLineBreaks is set.
			if(!bContent)
			{
				sResult = PreprocessSimpleMaxMergeFields(sResult);
				if(!bSkipRemoveLineBreaks)
					sResult = sResult.Replace("\r", "").Replace("\n", "");
			}
			// The address-book, case and opportunity UDF lists are applied in that order, and a
			// null list is skipped. bAbEntry receives !bContent, so reads turn the stored form
			// into the editor form and writes do the reverse.
			foreach(UdfDefinitionList pUdfDefs in new UdfDefinitionList[] { pAbEntryUdfDefs, pCaseUdfDefs, pOppoUdfDefs })
			{
				if(pUdfDefs != null)
					UnCorruptUdfNames(ref sResult, pUdfDefs, !bContent);
			}
			return sResult;
		}

		private string ReplaceMaxMergeFields(string sInput, [MarshalAs(UnmanagedType.U1)] bool bContent, [MarshalAs(UnmanagedType.U1)] bool bSkipRemoveLineBreaks)
		{
			// Each call reads the three UDF definition lists from the keys of new AbEntry, CSCase
			// and Opportunity objects, so one conversion costs three UDF reads.
			// ReadTemplateDocumentList loads the lists once and calls the six-argument form for
			// each string instead.
			AbEntry dummyAbEntryTemplates2 = new AbEntry();
			CSCase dummyCSCaseTemplates2 = new CSCase();
			Opportunity dummyOpportunityTemplates2 = new Opportunity();
			UdfAccess pUdf = new UdfAccess(m_pMaHost, m_sLoginString);
			UdfDefinitionList abEntryUdfDefs = pUdf.ReadUdfDefinitionAndUdfList(dummyAbEntryTemplates2.m_key.ToString(), true);
			UdfDefinitionList caseUdfDefs = pUdf.ReadUdfDefinitionAndUdfList(dummyCSCaseTemplates2.m_key.ToString(), true);
			UdfDefinitionList oppoUdfDefs = pUdf.ReadUdfDefinitionAndUdfList(dummyOpportunityTemplates2.m_key.ToString(), true);
			return ReplaceMaxMergeFields(sInput, bContent, abEntryUdfDefs, caseUdfDefs, oppoUdfDefs, bSkipRemoveLineBreaks);
		}

		private string ReplaceMaxMergeFields(string sInput, [MarshalAs(UnmanagedType.U1)] bool bContent)
		{
			// Shortest form: on writes, line breaks are removed.
			return ReplaceMaxMergeFields(sInput, bContent, false);
		}

		// Replaces the distribution field option of the list with one carrying its current name
		private void ReplaceDistributionFieldOption(ref OptionList pList)
		{
			// Finds the first option whose field value is ar.coe(53587) and replaces it with one
			// carrying the current distribution field name. The replacement is added at the end of
			// the list, so the option's position changes. Only the first match is handled.
			for(int i = 0; i < pList.Count; i++)
			{
				Option curOption = pList[i];
				if(0 == curOption.m_sFieldVal.CompareTo(ar.coe(53587)))
				{
					DetailFieldAccess pDetail = new DetailFieldAccess(m_pMaHost, m_sLoginString);
					Option newOption = new Option(curOption.OptionListId, pDetail.ReadMaxExchangeDistributionFieldName(), ar.coe(53587), ar.coe(38057));
					pList.RemoveAt(i);
					pList.Add(newOption);
					break;
				}
			}
		}

		private string ConvertSpecialCharacters(int iFormat, string sInput)
		{
			string sResult = sInput;

			// Format 2 applies four replacements and format 3 three. They run left to right, so a
			// later replacement also sees text produced by an earlier one. Any other format
			// returns the input unchanged.
			if(iFormat == 2)
			{
				sResult = sInput.Replace(ar.coe(4687), ar.coe(83408)).Replace(ar.coe(54789), ar.coe(83365)).Replace(ar.coe(15228), ar.coe(83294)).Replace(ar.coe(10093), ar.coe(83249));
			}
			else if(iFormat == 3)
			{
				sResult = sInput.Replace(ar.coe(4687), ar.coe(83631)).Replace(ar.coe(10114), ar.coe(83084)).Replace(ar.coe(10093), ar.coe(83501));
			}

			return(sResult);
		}

		/// <summary>
		/// bAbEntry chooses the direction. True turns the ar.coe(8218)…ar.coe(83081) form into the
		/// ar.coe(29779)…ar.coe(29781) form, and false does the reverse.
		/// </summary>
		private void UnCorruptUdfNames(ref string sInput, UdfDefinitionList pUdfDefs, [MarshalAs(UnmanagedType.U1)] bool bAbEntry)
		{
			string udfField, udfFolder;
			IEnumerator udfEnum = pUdfDefs.GetEnumerator();
			try
			{
				while(udfEnum.MoveNext())
				{
					UdfDefinition udf = (UdfDefinition) udfEnum.Current;

					// Folder and field names are HTML-encoded before matching, since the template
					// text is HTML. A field named "A&B" is therefore searched for as "A&amp;B".
					udfFolder = HttpUtility.HtmlEncode(udf.m_Folder);
					udfField = HttpUtility.HtmlEncode(udf.m_sFieldName);
					if(bAbEntry)
					{
						// A UDF without a folder is matched in its bare form first. If that form
						// is absent, the folder form is tried with an empty folder, meaning
						// ar.coe(51173) followed by the field name. String.Replace rewrites every
						// occurrence of the form that matched, but because of the else-if at most
						// one form per UDF is rewritten.
						if(udfFolder == "" &&
							sInput.Contains(ar.coe(8218) + udfField + ar.coe(83081)))
						{
							sInput = sInput.Replace(ar.coe(8218) + udfField + ar.coe(83081), ar.coe(29779) + udfField + ar.coe(29781));
						}
						else if(sInput.Contains(ar.coe(8218) + udfFolder + ar.coe(51173) + udfField + ar.coe(83081)))
						{
							sInput = sInput.
								Replace(ar.coe(8218) + udfFolder + ar.coe(51173) + udfField + ar.coe(83081), 
										ar.coe(29779) + udfFolder + ar.coe(51173) + udfField + ar.coe(29781));
						}
					}
					else
					{
						if(udfFolder == "" &&
							sInput.Contains(ar.coe(29779) + udfField + ar.coe(29781)))
						{
							sInput = sInput.Replace(ar.coe(29779) + udfField + ar.coe(29781), ar.coe(8218) + udfField + ar.coe(83081));
						}
						else if(sInput.Contains(ar.coe(29779) + udfFolder + ar.coe(51173) + udfField + ar.coe(29781)))
						{
							sInput = sInput.
								Replace(ar.coe(29779) + udfFolder + ar.coe(51173) + udfField + ar.coe(29781), 
									ar.coe(8218) + udfFolder + ar.coe(51173) + udfField + ar.coe(83081));
						}
					}
				}
			}
			finally
			{
				// This does what foreach would: the enumerator is disposed if it implements
				// IDisposable, even when a replacement throws.
				System.IDisposable disposable = udfEnum as System.IDisposable;
				if(disposable != null)
					disposable.Dispose();
			}
		}

		private string PreprocessSimpleMaxMergeFields(string sInput)
		{
			int i = 0;
			string sWork = "";
			int iPos;

			// Text outside fields is copied unchanged. For each '{', the span up to the next
			// ar.coe(83081) has ar.coe(49337) and ar.coe(49339) removed, and i moves to that
			// marker so the marker and the text after it are copied with the next chunk. A '{'
			// inside a field belongs to the span, since the next search starts at the marker.
			while(-1 < (iPos = sInput.IndexOf('{', i)))
			{
				sWork = sWork + sInput.Substring(i, iPos - i);
				i = iPos;
				iPos = sInput.IndexOf(ar.coe(83081), iPos);
				// When no closing marker follows, scanning resumes one character past the brace.
				if(-1 == iPos)
				{
					++i;
					continue;
				}
				string strMerge = sInput.Substring(i, iPos - i);
				strMerge = strMerge.Replace(ar.coe(49337), "");
				strMerge = strMerge.Replace(ar.coe(49339), "");
				sWork = sWork + strMerge;
				i = iPos;
			}

			return(sWork + sInput.Substring(i, sInput.Length - i));
		}

		internal static void DecryptBytes(string sKey, ref byte[] data)
		{
		}

		internal static void EncryptBytes(string sKey, ref byte[] data)
		{
		}

		internal static void TransformBytes(string sKey, ref byte[] data)
		{
		}

		private void DisposeWork()
		{
			// Clears the filter and releases the shared letters object, after which this instance
			// can't run any store operation.
			m_ILetters.Clear();
			MxAccess.ReleaseComObject(m_ILetters);
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// base.Dispose(true) sits in finally, so the base class is disposed even when
				// releasing the letters object throws. The finalizer path (disposing false) leaves
				// the COM object alone.
				try
				{
					DisposeWork();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}

		public DocumentList ReadList(string sSearchString, int iMaxRecords)
		{
			DocumentList pDocumentList = new DocumentList();

			try
			{
				m_ILetters.Clear();
				m_ILetters.SkipBlobs = true;

				// The read opens with a group on Table_Id 14 using the (true, true) flags;
				// ReadListFromSearch starts the same way.
				m_ILetters.SubFilterStart(true, true);
				m_ILetters.Table_Id = 14;
				m_ILetters.SubFilterEnd();
				// A search string hands filter building to DocumentSearchString. Without one, a
				// second Table_Id group for table 5 is added.
				if(sSearchString != null && 0 < sSearchString.Length)
				{
					new DocumentSearchString(m_pMaHost, m_sLoginString, sSearchString).SetFilters(ref m_ILetters);
				}
				else
				{
					m_ILetters.SubFilterStart(true, true);
					m_ILetters.Table_Id = 5;
					m_ILetters.SubFilterEnd();
				}

				// iMaxRecords goes straight to Select; ReadList() and ReadList(string) pass 0.
				if(m_ILetters.Select(iMaxRecords))
				{
					do
					{
						// The view is computed from the current row before LoadFromLetters, and it
						// is assigned only if the document loaded.
						int iView = TranslateVirtualTemplateView(m_ILetters.Entity_Type, m_ILetters.Client_Id, m_ILetters.Contact_Number);

						Document pDocument = new Document();
						pDocument.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);
						if(pDocument.LoadFromLetters(m_ILetters))
						{
							pDocument.Category.m_iOptionListVariable = iView;
							pDocumentList.Add(pDocument);
						}
					}
					while(m_ILetters.GetNext());
					m_ILetters.EndSelect();
				}
				else
				{
					if(m_ILetters.GetLastEventCode() != 2007)
						throw new MxMaAccessReadException(m_ILetters.GetLastEventDesc());
				}
			}
			catch(System.Runtime.InteropServices.COMException e)
			{
				throw new MxMaAccessComException(e.ToString());
			}

			// Runs after EndSelect because SetNoteText reuses m_ILetters for its own select.
			SetNoteText(pDocumentList);
			return(pDocumentList);
		}

		public DocumentList ReadList(string sSearchString)
		{
			return ReadList(sSearchString, 0);
		}

		public DocumentList ReadList() => ReadList("", 0);

		public DocumentList ReadListFromSearch(string ParentKey, [MarshalAs(UnmanagedType.U1)] bool bShowAll, ArrayList SearchDic, int iMaxRecords)
		{
			DocumentList pDocumentList = new DocumentList();
			// ParentKey supplies the entity type and uses Value1 as the parent value. Unless
			// bShowAll is set, Value2 becomes an integer creation-date filter; a non-numeric
			// Value2 throws FormatException, which the COMException handler does not catch.
			MxKey parentKey = new MxKey(ParentKey);
			int iCratedDate = -1;

			try
			{
				m_ILetters.Clear();
				m_ILetters.SkipBlobs = true;
				m_ILetters.SubFilterStart(true, true);
				m_ILetters.Table_Id = 14;
				m_ILetters.SubFilterEnd();

				int parentType = MxAbObject.GetEntityTypeFromMxKey(ParentKey, false);
				string sParentValue = parentKey.Value1;
				if(!bShowAll)
				{
					iCratedDate = System.Convert.ToInt32(parentKey.Value2);
				}
				// SearchDic is positional and needs at least eight entries: description, subject,
				// from date, to date, minimum KB, folder key, sender and recipient. A shorter list
				// throws ArgumentOutOfRangeException.
				string sDesc = SearchDic[0].ToString();
				string sSubject = SearchDic[1].ToString();
				string sFromDate = SearchDic[2].ToString();
				string sToDate = SearchDic[3].ToString();
				string sMinBytes = SearchDic[4].ToString();
				string sFolder = SearchDic[5].ToString();
				string sSender = SearchDic[6].ToString();
				string sRecipient = SearchDic[7].ToString();
				string sSenderId = "";
				string sSenderKey = sSenderId;
				string sSenderFolder = sSenderId;
				int iSender = -1;
				// An empty sender leaves iSender at -1. A value equal to ar.coe(25247), ignoring
				// case, gives iSender 0 with an empty key. Anything else gives iSender 1 and the
				// key's Value, or ar.coe(52605) if the key can't be parsed.
				if(0 < sSender.Length)
				{
					if(0 == sSender.ToUpperInvariant().CompareTo(ar.coe(25247)))
					{
						iSender = 0;
						sSenderKey = "";
					}
					else
					{
						iSender = 1;
						try
						{
							MxKey keyS = new MxKey(sSender);
							sSenderKey = keyS.Value;
						}
						catch(Exception)
						{
							sSenderKey = ar.coe(52605);
						}
					}
				}

				// The folder key is reduced to its Value in the same way, and replaced by
				// ar.coe(52605) when it can't be parsed.
				if(0 < sFolder.Length)
				{
					try
					{
						MxKey keyS = new MxKey(sFolder);
						sSenderFolder = keyS.Value;
					}
					catch(Exception)
					{
						sSenderFolder = ar.coe(52605);
					}
				}

				string sCreatedDate = sFromDate;
				// Dates are converted only when non-empty. The from date is reformatted by
				// MxDateTime.FormattedDateRetainTime. The to date has trailing characters of
				// ar.coe(83097) trimmed before ar.coe(53245) is appended.
				if(0 < sFromDate.Length)
				{
					sCreatedDate = MxDateTime.FormattedDateRetainTime(sFromDate);
				}
				string sToCreatedDate = sToDate;
				if(0 < sToDate.Length)
				{
					sToCreatedDate = sToDate.TrimEnd(ar.coe(83097).ToCharArray()) + ar.coe(53245);
				}
				int iRawMinSize = -1;
				try
				{
					// The minimum size is entered in kilobytes and passed in bytes, so "10"
					// becomes 10240. An empty or non-numeric entry gives -1.
					iRawMinSize = int.Parse(sMinBytes) * 1024;
				}
				catch(Exception)
				{
					iRawMinSize = -1;
				}
				// All criteria go to SetDocFilter in a single call, with the last two flags fixed
				// at true and false.
				m_ILetters.SetDocFilter(parentType, sParentValue, iCratedDate, sSubject, sCreatedDate, sToCreatedDate, sDesc, sRecipient, iRawMinSize, sSenderFolder, sSenderKey, iSender, true, false);

				if (m_ILetters.Select(iMaxRecords))
				{
					// Same row loop as ReadList, written as while(true) with a break when GetNext
					// returns false.
					while (true)
					{
						int iView = TranslateVirtualTemplateView(m_ILetters.Entity_Type, m_ILetters.Client_Id, m_ILetters.Contact_Number);

						Document pDocument = new Document();
						pDocument.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);
						if(pDocument.LoadFromLetters(m_ILetters))
						{
							pDocument.Category.m_iOptionListVariable = iView;
							pDocumentList.Add(pDocument);
						}
						if(!m_ILetters.GetNext())
							break;
					}
					m_ILetters.EndSelect();
				}
				else
				{
					if(m_ILetters.GetLastEventCode() != 2007)
						throw new MxMaAccessReadException(m_ILetters.GetLastEventDesc());
				}
			}
			catch(System.Runtime.InteropServices.COMException e)
			{
				throw new MxMaAccessComException(e.ToString());
			}

			SetNoteText(pDocumentList);
			return(pDocumentList);
		}

		public DefaultDocument ReadDefaultAbEntryDocument(string sUserKey)
		{
			// Each default-document kind has its own suffix constant and parent entity type:
			// AbEntry 1, Opportunity 3, CSCase 2 and Campaign 4. The Set methods below use the
			// same suffixes.
			return(ReadDefaultVirtualFolderDocument(ar.coe(83100), sUserKey, 1));
		}

		public DefaultDocument ReadDefaultOpportunityDocument(string sUserKey)
		{
			return(ReadDefaultVirtualFolderDocument(ar.coe(83112), sUserKey, 3));
		}

		public DefaultDocument ReadDefaultCSCaseDocument(string sUserKey)
		{
			return(ReadDefaultVirtualFolderDocument(ar.coe(83125), sUserKey, 2));
		}

		public DefaultDocument ReadDefaultCampaignDocument(string sUserKey)
		{
			return(ReadDefaultVirtualFolderDocument(ar.coe(83009), sUserKey, 4));
		}

		public void SetDefaultAbEntryDocument(DefaultDocument pDefDocument, string sUserKey)
		{
			// Writes the row ReadDefaultAbEntryDocument reads, since both use ar.coe(83100).
			SetDefaultVirtualFolderDocument(ar.coe(83100), pDefDocument, sUserKey);
		}

		public void SetDefaultOpportunityDocument(DefaultDocument pDefDocument, string sUserKey)
		{
			SetDefaultVirtualFolderDocument(ar.coe(83112), pDefDocument, sUserKey);
		}

		public void SetDefaultCSCaseDocument(DefaultDocument pDefDocument, string sUserKey)
		{
			SetDefaultVirtualFolderDocument(ar.coe(83125), pDefDocument, sUserKey);
		}

		public void SetDefaultCampaignDocument(DefaultDocument pDefDocument, string sUserKey)
		{
			SetDefaultVirtualFolderDocument(ar.coe(83009), pDefDocument, sUserKey);
		}

		public int ReadDocumentCount(string parentKey)
		{
			int loopCounter = 0;
			try
			{
				// An empty key counts 0, and so does a key of any type outside the eight listed.
				if(0 < parentKey.Length)
				{
					MxKey keyP = new MxKey(parentKey);
					if(keyP.IsForObject(ar.coe(19318)) ||
						keyP.IsForObject(ar.coe(17532)) ||
						keyP.IsForObject(ar.coe(17420)) ||
						keyP.IsForObject(ar.coe(17412)) ||
						keyP.IsForObject(ar.coe(19219)) ||
						keyP.IsForObject(ar.coe(19210)) ||
						keyP.IsForObject(ar.coe(19326)) ||
						keyP.IsForObject(ar.coe(22913)))
					{
						// Value2 is the contact number and Value1 the client id. A key with Value1
						// "C1" and Value2 "3" counts the rows with client id "C1" and contact
						// number 3.
						int iEntNbr = int.Parse(keyP.Value2);
						string sFolderKey = keyP.Value1;
						if(0 < sFolderKey.Length)
						{
							m_ILetters.Clear();
							m_ILetters.Client_Id = sFolderKey;
							m_ILetters.Contact_Number = iEntNbr;
							if(m_ILetters.Select(0))
							{
								do
								{
									// Rows are counted by stepping through the whole selection.
									++loopCounter;
								}
								while(m_ILetters.GetNext());
								m_ILetters.EndSelect();
							}
						}
					}
				}
			}
			catch(Exception)
			{
				// Any failure, including a non-numeric Value2, makes the count 0 instead of
				// throwing.
				loopCounter = 0;
			}
			// Cleared on every path, so the next caller starts from an empty filter.
			m_ILetters.Clear();
			return(loopCounter);
		}

		public void Insert(Document pDocument, string sFilename, FileStream pData)
		{
			bool bChanged = false;
			// The loop amounts to one test: bChanged is true when the file name is non-empty and
			// the stream holds data.
			if(0 < sFilename.Length)
			{
				for(int i = 0, iLen = sFilename.Length; i < iLen; ++i)
				{
					if(0 < pData.Length)
					{
						bChanged = true;
						break;
					}
				}
			}
			try
			{
				m_ILetters.Clear();
				bool bIsNew = false;
				// SaveToLetters with true fills a new row. A false result means the document's
				// properties couldn't be written, and MxSaveObjectPropsException follows.
				if(pDocument.SaveToLetters(m_ILetters, true, ref bIsNew))
				{
					if(bChanged)
					{
						// Content is written before Insert so it goes in with the row.
						// WriteCompressedStream can still skip it for a bad file name, in which
						// case the row is inserted without content.
						WriteCompressedStream(sFilename, pData);
					}
					if(!m_ILetters.Insert())
						throw new MxMaAccessInsertException(m_ILetters.GetLastEventDesc());
					string sDocName = pDocument.LongDescription.m_sValue;
					m_ILetters.SetDescription(sDocName);
					// After Insert the document is reloaded from the stored row, so the caller's
					// object reflects what was stored.
					int iView = TranslateVirtualTemplateView(m_ILetters.Entity_Type, m_ILetters.Client_Id, m_ILetters.Contact_Number);
					pDocument.LoadFromLetters(m_ILetters);
					pDocument.Category.m_iOptionListVariable = iView;
					// The parent record's modify date is updated through the lazily created
					// AbEntryAccess, using the parent client id, contact number and entity type
					// the document carries.
					if(null == m_abEntryAccess)
						m_abEntryAccess = new AbEntryAccess(m_pMaHost, m_sLoginString);
					MxInteger iType = pDocument.ParentEntityType;
					MxInteger iItem = pDocument.ParentContactNumber;
					MxString sKey = pDocument.ParentClientId;
					m_abEntryAccess.UpdateParentModifyDate(sKey.m_sValue, iItem.m_iValue, iType.m_iValue);
				}
				else
				{
					throw new MxSaveObjectPropsException();
				}
			}
			catch(System.Runtime.InteropServices.COMException e)
			{
				throw new MxMaAccessComException(e.ToString());
			}
		}

		public void Insert(Document pDocument, string sFilename, MemoryStream pData)
		{
			// Same sequence as the FileStream overload; the MemoryStream writer also applies the
			// table-3 rule for ar.coe(50827) extensions.
			bool bChanged = false;
			if(0 < sFilename.Length)
			{
				for(int i = 0, iLen = sFilename.Length; i < iLen; ++i)
				{
					if(0 < pData.Length)
					{
						bChanged = true;
						break;
					}
				}
			}
			try
			{
				m_ILetters.Clear();
				bool bIsNew = false;
				if(pDocument.SaveToLetters(m_ILetters, true, ref bIsNew))
				{
					if(bChanged)
					{
						WriteCompressedStream(sFilename, pData);
					}
					if(!m_ILetters.Insert())
						throw new MxMaAccessInsertException(m_ILetters.GetLastEventDesc());
					string sDocName = pDocument.LongDescription.m_sValue;
					m_ILetters.SetDescription(sDocName);
					int iView = TranslateVirtualTemplateView(m_ILetters.Entity_Type, m_ILetters.Client_Id, m_ILetters.Contact_Number);
					pDocument.LoadFromLetters(m_ILetters);
					pDocument.Category.m_iOptionListVariable = iView;
					if(null == m_abEntryAccess)
						m_abEntryAccess = new AbEntryAccess(m_pMaHost, m_sLoginString);
					MxInteger iType = pDocument.ParentEntityType;
					MxInteger iItem = pDocument.ParentContactNumber;
					MxString sKey = pDocument.ParentClientId;
					m_abEntryAccess.UpdateParentModifyDate(sKey.m_sValue, iItem.m_iValue, iType.m_iValue);
				}
				else
				{
					throw new MxSaveObjectPropsException();
				}
			}
			catch(System.Runtime.InteropServices.COMException e)
			{
				throw new MxMaAccessComException(e.ToString());
			}
		}

		/// <summary>
		/// No file name and an empty stream, so only the properties are inserted.
		/// </summary>
		public void Insert(Document pDocument) => Insert(pDocument, "", new MemoryStream());

		/// <summary>
		/// Wraps the array in a MemoryStream; the bytes are stored as file content, subject to the
		/// file-name checks.
		/// </summary>
		public void Insert(Document pDocument, string sFilename, byte[] pArray) => Insert(pDocument, sFilename, new MemoryStream(pArray));

		public void Update(Document pDocument)
		{
			bool bDoUpdate;
			object objWork = null;
			try
			{
				m_ILetters.Clear();
				// Blobs are read along with the row. SaveToLetters(false) reports through
				// bDoUpdate whether anything changed, and Update is called only in that case.
				m_ILetters.SkipBlobs = false;

				pDocument.SetLettersFilter(ref m_ILetters);
				if(m_ILetters.Select(1))
				{
					bDoUpdate = false;
					if(pDocument.SaveToLetters(m_ILetters, false, ref bDoUpdate))
					{
						if((bDoUpdate) && (!m_ILetters.Update()))
							throw new MxMaAccessUpdateException(m_ILetters.GetLastEventDesc());
						objWork = new object();
						string sOrgDocName = "";
						// The description is read through GetDescription and compared on its own.
						// A changed description alone also triggers the reload and the parent date
						// update, without a further Update call.
						if(m_ILetters.GetDescription(out objWork))
						{
							if(objWork != null)
							{
								sOrgDocName = objWork.ToString();
							}
						}
						string sNewDocName = pDocument.LongDescription.m_sValue;
						if(0 != sOrgDocName.CompareTo(sNewDocName))
						{
							string sDocName = pDocument.LongDescription.m_sValue;
							m_ILetters.SetDescription(sDocName);
							bDoUpdate = true;
						}
						if(bDoUpdate)
						{
							int iView = TranslateVirtualTemplateView(m_ILetters.Entity_Type, m_ILetters.Client_Id, m_ILetters.Contact_Number);
							pDocument.LoadFromLetters(m_ILetters);
							pDocument.Category.m_iOptionListVariable = iView;
							if(null == m_abEntryAccess)
								m_abEntryAccess = new AbEntryAccess(m_pMaHost, m_sLoginString);
							MxInteger iType = pDocument.ParentEntityType;
							MxInteger iItem = pDocument.ParentContactNumber;
							MxString sKey = pDocument.ParentClientId;
							m_abEntryAccess.UpdateParentModifyDate(sKey.m_sValue, iItem.m_iValue, iType.m_iValue);
						}
						m_ILetters.EndSelect();
					}
					else
					{
						throw new MxSaveObjectPropsException();
					}
				}
				else
				{
					// A document that no longer matches its filter raises MxFindObjectException.
					throw new MxFindObjectException();
				}
			}
			catch(System.Runtime.InteropServices.COMException e)
			{
				throw new MxMaAccessComException(e.ToString());
			}
		}

		public string Download(string sKey, string sPath)
		{
			byte[] bytes = null;
			object objWork = null;
			string sRetVal;

			try
			{
				m_ILetters.Clear();
				m_ILetters.SkipBlobs = false;

				Document.LocateDocument(ref m_ILetters, sKey);
				if(m_ILetters.Select(1))
				{
					// Tables 8 and 10 are refused with MxLinkedDocumentException.
					if((m_ILetters.Table_Id != 8) &&
							(m_ILetters.Table_Id != 10))
					{
						// Tables 1, 9 and 13 are downloaded regardless of rights. Any other table
						// needs DocumentRead; without it the method returns an empty string
						// instead of throwing.
						if((m_ILetters.Table_Id != 1) && 
							(m_ILetters.Table_Id != 9) &&
							(m_ILetters.Table_Id != 13) && 
							(GetLoggedInUser(m_sLoginString).Rights.DocumentRead.Value == false))
						{
							sRetVal = "";
						}
						else
						{
							// The stored content goes through DecryptBytes and is written back
							// into TextCol so that m_ILetters.Download writes the converted bytes.
							// This method issues no Update.
							objWork = m_ILetters.TextCol;
							if(objWork.GetType().Equals(typeof(byte[])))
							{
								bytes = (byte[]) objWork;
								DecryptBytes(m_sMaintenanceType, ref bytes);
								m_ILetters.TextCol = bytes;
							}
							objWork = new object();
							// Download writes to sPath and reports a string, which is returned to
							// the caller. A false result or a null value raises
							// MxSupportedDocumentTypeException.
							if(!m_ILetters.Download(sPath, out objWork))
								throw new MxSupportedDocumentTypeException();
							if(objWork == null)
								throw new MxSupportedDocumentTypeException();
							sRetVal = objWork.ToString();
						}
						m_ILetters.EndSelect();
					}
					else
					{
						throw new MxLinkedDocumentException();
					}
				}
				else
				{
					throw new MxFindObjectException();
				}
			}
			catch(System.Runtime.InteropServices.COMException e)
			{
				throw new MxMaAccessComException(e.ToString());
			}
			return(sRetVal);
		}

		public string Download(Document pDocument, string sPath)
		{
			string sKey = pDocument.m_key.ToString();
			return(Download(sKey, sPath));
		}

		public int DownloadBytes(Document pDocument, ref byte[] binaryData)
		{
			object objWork;
			int iRetVal = 0;

			try
			{
				m_ILetters.Clear();
				m_ILetters.SkipBlobs = false;

				Document.LocateDocument(ref m_ILetters, pDocument.Key);
				if(m_ILetters.Select(1))
				{
					if((m_ILetters.Table_Id != 8) &&
							(m_ILetters.Table_Id != 10))
					{
						// Here the exemption is table 5 rather than tables 1, 9 and 13; other
						// tables need DocumentRead. Without it, or when TextCol is not a byte
						// array, 0 is returned and binaryData keeps what the caller passed.
						if((m_ILetters.Table_Id == 5) || 
							(GetLoggedInUser(m_sLoginString).Rights.DocumentRead.Value == true))
						{
							objWork = m_ILetters.TextCol;
							if(objWork.GetType().Equals(typeof(byte[])))
							{
								binaryData = (byte[]) objWork;
								DecryptBytes(m_sMaintenanceType, ref binaryData);
								iRetVal = binaryData.Length;
							}
						}
						m_ILetters.EndSelect();
					}
					else
					{
						throw new MxLinkedDocumentException();
					}
				}
				else
				{
					throw new MxFindObjectException();
				}
			}
			catch(System.Runtime.InteropServices.COMException e)
			{
				throw new MxMaAccessComException(e.ToString());
			}
			return(iRetVal);
		}

		public void GetText(string sKey, ref string sText, ref string sTextType, ref string sDate)
		{
			object objWork = null;

			// The outputs are cleared first, so after any exception they hold empty strings.
			sText = "";
			sDate = "";
			sTextType = "";
			// The read right is checked before the store is touched, for every table.
			if(GetLoggedInUser(m_sLoginString).Rights.DocumentRead.Value == false)
			{
				throw new MxReadRightException(ar.coe(49953));
			}
			try
			{
				m_ILetters.Clear();
				m_ILetters.SkipBlobs = false;

				Document.LocateDocument(ref m_ILetters, sKey);
				if(m_ILetters.Select(1))
				{
					objWork = new object();
					bool bAreNotes = false;
					// GetText reports through bAreNotes whether the text came from notes. A false
					// result or null text throws MxSupportedDocumentTypeException after Clear.
					if(!m_ILetters.GetText(out objWork, out bAreNotes))
					{
						m_ILetters.Clear();
						throw new MxSupportedDocumentTypeException();
					}
					if(objWork == null)
					{
						m_ILetters.Clear();
						throw new MxSupportedDocumentTypeException();
					}
					string sWork = objWork.ToString();
					sText = sWork;
					if(0 < sWork.Length)
					{
						char c = sText[0];
						// A first character below tab (codes 0 to 8) marks content that isn't
						// text, such as a file starting with a zero byte, and is refused. Empty
						// text passes this check.
						if(c < '\t')
						{
							m_ILetters.Clear();
							throw new MxSupportedDocumentTypeException();
						}
					}
					DateTime dt = new DateTime();
					try
					{
						// An unparsable DateCol falls back to the current time. The date is
						// formatted with MxDateTimePattern and the invariant culture.
						dt = System.DateTime.Parse(m_ILetters.DateCol);
					}
					catch(Exception)
					{
						dt = System.DateTime.Now;
					}
					sDate = dt.ToString(MxDateTime.MxDateTimePattern, System.Globalization.DateTimeFormatInfo.InvariantInfo);
					string sType;
					if(bAreNotes)
					{
						sType = ar.coe(50891);
					}
					else
					{
						sType = ar.coe(83021);
					}
					sTextType = sType;
					m_ILetters.EndSelect();
				}
				else
				{
					m_ILetters.Clear();
					throw new MxFindObjectException();
				}
			}
			catch(System.Runtime.InteropServices.COMException e)
			{
				throw new MxMaAccessComException(e.ToString());
			}
		}

		public void GetText(Document pDocument, ref string sText, ref string sTextType, ref string sDate)
		{
			GetText(pDocument.m_key.ToString(), ref sText, ref sTextType, ref sDate);
		}

		public void SetData(string sKey, string sFilename, FileStream pData)
		{
			try
			{
				m_ILetters.Clear();
				m_ILetters.SkipBlobs = false;

				Document.LocateDocument(ref m_ILetters, sKey);
				if(m_ILetters.Select(1))
				{
					// If WriteCompressedStream skips the content because the stream is empty or
					// the name is bad, Update still runs and the row keeps its previous content.
					WriteCompressedStream(sFilename, pData);
					if(!m_ILetters.Update())
						throw new MxMaAccessUpdateException(m_ILetters.GetLastEventDesc());
					m_ILetters.EndSelect();
				}
				else
				{
					throw new MxFindObjectException();
				}
			}
			catch(System.Runtime.InteropServices.COMException e)
			{
				throw new MxMaAccessComException(e.ToString());
			}
		}

		public void SetData(string sKey, string sFilename, MemoryStream pData)
		{
			try
			{
				m_ILetters.Clear();
				m_ILetters.SkipBlobs = false;

				Document.LocateDocument(ref m_ILetters, sKey);
				if(m_ILetters.Select(1))
				{
					// Same as the FileStream overload; the caller's stream stays open because the
					// bytes come from ToArray.
					WriteCompressedStream(sFilename, pData);
					if(!m_ILetters.Update())
						throw new MxMaAccessUpdateException(m_ILetters.GetLastEventDesc());
					m_ILetters.EndSelect();
				}
				else
				{
					throw new MxFindObjectException();
				}
			}
			catch(System.Runtime.InteropServices.COMException e)
			{
				throw new MxMaAccessComException(e.ToString());
			}
		}

		public void SetData(string sKey, string sFilename, byte[] pArray)
			=> SetData(sKey, sFilename, new MemoryStream(pArray));

		// Stores a saved e-mail (EmailAccess.SaveEmailAsDocument) as the content of document sKey:
		// table 3 and the e-mail document type, as WriteCompressedStream gives an e-mail file.
		internal void SetEmailData(string sKey, byte[] data)
		{
			try
			{
				m_ILetters.Clear();
				m_ILetters.SkipBlobs = false;
				Document.LocateDocument(ref m_ILetters, sKey);
				if(!m_ILetters.Select(1))
					throw new MxFindObjectException();
				// Table 3 is passed explicitly and Ole_Doc_Type is set afterwards, because the
				// table-only WriteCompressedStream leaves the document type unchanged.
				WriteCompressedStream(3, new MemoryStream(data));
				m_ILetters.Ole_Doc_Type = ar.coe(50827);
				if(!m_ILetters.Update())
					throw new MxMaAccessUpdateException(m_ILetters.GetLastEventDesc());
				m_ILetters.EndSelect();
			}
			catch(System.Runtime.InteropServices.COMException e)
			{
				throw new MxMaAccessComException(e.ToString());
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsFullTextSearchingSupported() => IsFullTextSearchingSupportedForCode(3);

		public void Delete(string sKey)
		{
			try
			{
				m_ILetters.Clear();
				Document.LocateDocument(ref m_ILetters, sKey);
				// Select(1) must find the row before Delete. A missing row raises
				// MxFindObjectException, and a refused delete raises MxMaAccessDeleteException.
				if(m_ILetters.Select(1))
				{
					if(!m_ILetters.Delete())
						throw new MxMaAccessDeleteException();
					m_ILetters.EndSelect();
				}
				else
				{
					throw new MxFindObjectException();
				}
			}
			catch(System.Runtime.InteropServices.COMException e)
			{
				throw new MxMaAccessComException(e.ToString());
			}
		}

		public void Delete(Document pDocument)
		{
			try
			{
				m_ILetters.Clear();
				pDocument.SetLettersFilter(ref m_ILetters);
				if(m_ILetters.Select(1))
				{
					// A table 16 row has a report-template row referring to it. Its machine id and
					// sequence number are read before Delete, because the letters row is gone
					// afterwards.
					bool bCheck = (m_ILetters.Table_Id == 16);
					uint iMachine = (uint) m_ILetters.Data_Machine_Id;
					uint iSequence = (uint) m_ILetters.Sequence_Number;
					if(!m_ILetters.Delete())
						throw new MxMaAccessDeleteException();
					m_ILetters.EndSelect();
					if(bCheck)
					{
						IReportTemplates repTemplates = m_pMaHost.CreateObject(ar.coe(83026), m_sLoginString) as IReportTemplates;
						repTemplates.Clear();
						repTemplates.Ref_Data_Machine_Id = (int) iMachine;
						repTemplates.Ref_Sequence_Number = (int) iSequence;
						// The letters row is already deleted at this point, so a missing
						// report-template row raises MxFindObjectException after the document
						// itself has been removed.
						if(repTemplates.Select(1))
						{
							if(!repTemplates.Delete())
								throw new MxMaAccessDeleteException();
							repTemplates.EndSelect();
						}
						else
						{
							throw new MxFindObjectException();
						}
						MxAccess.ReleaseComObject(repTemplates);
					}
				}
				else
				{
					throw new MxFindObjectException();
				}
			}
			catch(System.Runtime.InteropServices.COMException e)
			{
				throw new MxMaAccessComException(e.ToString());
			}
		}

		//
		// Summary:
		//	Workhorse function implementation for reading a list of bottom-level virtual folders.
		//	Note that this method is called from both page controls, so changes should be done
		//	generically.
		//
		// Arguments:
		//	sFolderKey	- [in] Folder for which to get the composite subfolder and document list
		//
		// Returns:
		//	OptionList  - reference to the document/folder composite list for the folder specified
		//
		public OptionList GetSubFolderList(string sFolderKey)
		{
			IOppLink mailAccess = m_pMaHost.CreateObject(ar.coe(82891), m_sLoginString) as IOppLink;
			Option curOption;
			OptionList parts = new OptionList();
			MxKey folderKey = new MxKey(sFolderKey);
			if(!folderKey.IsForObject(ar.coe(82077)) && !folderKey.IsForObject(""))
				throw new MxKeyTypeException(sFolderKey);
			try
			{
				mailAccess.Clear();
				mailAccess.Type = 15;
				// The children of a folder are the rows whose Standing_Id is its id, and listing
				// the root selects Standing_Id 0.
				if(folderKey.IsForObject("") == true)
					mailAccess.Standing_Id = 0;
				else if(folderKey.Value2.Length == 0)
				{
					uint intFolderId = (uint) System.Convert.ToUInt32(folderKey.Value);
					mailAccess.Standing_Id = (int) intFolderId;
				}
				else
				{
					string strFolderEnum = "";
					strFolderEnum = folderKey.Value1 + ar.coe(23065) + folderKey.Value2;
					mailAccess.SetEnumValue(ar.coe(82087), strFolderEnum);
				}
				if(mailAccess.Select(0))
				{
					do
					{
						// Only folder rows (Icon_Type 0) are listed.
						if(mailAccess.Icon_Type == 0)
						{
							// Listing the root folds all top-level folders into the first option:
							// each further step id is appended to its key value after
							// ar.coe(17518). Top-level folders 5, 9 and 12 thus give one option
							// named after folder 5 whose key value joins 5, 9 and 12 with that
							// separator. Other folders get one option per child.
							if(folderKey.IsForObject("") == true && 0 != parts.Count)
							{
								Option tmpOption = parts[0];
								tmpOption.m_key.Value = tmpOption.m_key.Value + ar.coe(17518) + System.Convert.ToString((uint) mailAccess.Step_Id);
							}
							else
							{
								curOption = new Option(0);
								curOption.m_key.ObjectName = ar.coe(82077);
								curOption.m_key.Value = System.Convert.ToString((uint) mailAccess.Step_Id);
								curOption.m_sDisplayVal = mailAccess.MesName;
								parts.Add(curOption);
							}
						}
					}
					while(mailAccess.GetNext());
					mailAccess.EndSelect();
				}
				else
				{
					if(mailAccess.GetLastEventCode() != 2007)
						throw new MxMaAccessReadException(mailAccess.GetLastEventDesc());
				}
			}
			catch(System.Runtime.InteropServices.COMException e)
			{
				throw new MxMaAccessComException(e.ToString());
			}
			MxAccess.ReleaseComObject(mailAccess);
			return(parts);
		}

		/// <summary>
		/// Gets a list of announcement documents
		/// </summary>
		/// <returns>List of announcements</returns>
		public OptionList ReadAnnouncementList()
		{
			OptionList plist = null;
			plist = new OptionList();
			// Starts from the root, which yields a single option whose key carries all top-level
			// ids. It then looks through that option's subfolders for the first one whose
			// upper-cased display name equals ar.coe(83042).
			IEnumerator enumF1 = GetSubFolderList("").GetEnumerator();
			while(enumF1.MoveNext())
			{
				string sMaxFolderKey = (enumF1.Current as Option).m_key.ToString();
				IEnumerator enumF2 = GetSubFolderList(sMaxFolderKey).GetEnumerator();
				while(enumF2.MoveNext())
				{
					Option mxOption = enumF2.Current as Option;
					string sMaxName = mxOption.m_sDisplayVal;
					if(0 == sMaxName.ToUpper().CompareTo(ar.coe(83042)))
					{
						string sMaxKey = mxOption.m_key.ToString();
						// The whole subtree of that folder is collected with no creator filter,
						// and the break stops at the first matching name.
						AddToDocList(ref plist, sMaxKey.ToString());
						break;
					}
				}
			}
			// The collected options are then narrowed and reordered by FilterValidUploadFolder.
			plist = FilterValidUploadFolder(plist);
			return(plist);
		}

		/// <summary>
		/// Gets a list of defined dashboards
		/// </summary>
		/// <returns>List of dashboards</returns>
		public OptionList ReadDashboardList()
		{
			OptionList plist = null;
			plist = new OptionList();
			IEnumerator enumF1 = GetSubFolderList("").GetEnumerator();
			while(enumF1.MoveNext())
			{
				string sMaxFolderKey = (enumF1.Current as Option).m_key.ToString();
				IEnumerator enumF2 = GetSubFolderList(sMaxFolderKey).GetEnumerator();
				while(enumF2.MoveNext())
				{
					Option mxOption = enumF2.Current as Option;
					string sMaxName = mxOption.m_sDisplayVal;
					// Same walk as ReadAnnouncementList but with ar.coe(83064). AddToTaskList with
					// false reads only the folder's own documents, filtered by creator and
					// carrying the creation-time sort value.
					if(0 == sMaxName.ToUpper().CompareTo(ar.coe(83064)))
					{
						string sMaxKey = mxOption.m_key.ToString();
						AddToTaskList(ref plist, sMaxKey.ToString(), false);
						break;
					}
				}
			}
			plist = FilterValidUploadFolder(plist);
			return(plist);
		}

		public Hashtable ReadCompanyLibrarySearchHash(string sSearchString, string sBaseFolderKey)
		{
			System.Collections.ArrayList keyArray;
			Hashtable pkeyHash;
			IOppLink mailAccess = null;
			string sFolders;
			MxKey folderKey;

			pkeyHash = new Hashtable();
			keyArray = new System.Collections.ArrayList();
			string sBaseKey = sBaseFolderKey;
			// Collects the base folder and every descendant, then turns them into one
			// separator-joined id string. With an empty base the walk starts at the root.
			LoadFolders(ref keyArray, sBaseKey);
			sFolders = ConvertVirtualFolderId(keyArray);
			mailAccess = m_pMaHost.CreateObject(ar.coe(82891), m_sLoginString) as IOppLink;
			try
			{
				mailAccess.Clear();
				mailAccess.Type = 15;
				// An empty id string leaves the folder filter off, so the query spans all folders.
				if(0 < sFolders.Length)
				{
					mailAccess.SetEnumValue(ar.coe(82087), sFolders);
				}

				if(sSearchString != null && 0 < sSearchString.Length)
				{
					// CompanyLibrarySearchString adds the search criteria to the same folder-link
					// object.
					new CompanyLibrarySearchString(m_pMaHost, m_sLoginString, sSearchString).SetFilters(ref mailAccess);
				}

				if(mailAccess.Select(0))
				{
					do
					{
						folderKey = new MxKey();
						folderKey.ObjectName = ar.coe(49953);
						folderKey.Value = System.Convert.ToString(mailAccess.Step_Id);
						string sWork = folderKey.ToString();
						// Each matching row becomes a document key (ar.coe(49953) + Step_Id).
						// Duplicates are stored once, with key and value being the same string.
						if(!pkeyHash.Contains(sWork))
						{
							pkeyHash.Add(sWork, sWork);
						}
					}
					while(mailAccess.GetNext());
					mailAccess.EndSelect();
				}
				else
				{
					if(mailAccess.GetLastEventCode() != 2007)
						throw new MxMaAccessReadException(mailAccess.GetLastEventDesc());
				}
				MxAccess.ReleaseComObject(mailAccess);
			}
			catch(System.Runtime.InteropServices.COMException e)
			{
				throw new MxMaAccessComException(e.ToString());
			}
			return(pkeyHash);
		}

		public Hashtable ReadCompanyLibrarySearchHash(string sSearchString) => ReadCompanyLibrarySearchHash(sSearchString, "");

		//
		// Summary:
		//	Returns the data machine id and sequence number of a template document specified by
		//  key.
		//
		// Arguments:
		//	templateKey			- [in] Key (MxKey.ToString) of template document
		//
		// Returns:
		//	dataMachineId 		- [out] DataMachineId component of a template document, 0 if
		//	                    the document was not found.
		//	sequenceNumber      - [out] SequenceNumber component for a template document where Dmi
		//	                    and Seqnbr make a unique key for a letter record, 0 if
		//	                    the document was not found.
		public void ReadTemplateDocumentIdsFromKey(string templateKey, ref long dataMachineId, ref long sequenceNumber)
		{
			dataMachineId = 0;
			sequenceNumber = 0;

			if(string.IsNullOrEmpty(templateKey))
				return;

			try
			{
				MxKey pKey = new MxKey(templateKey);
				m_ILetters.Clear();
				// Value is parsed as an Int32 record id, and a non-numeric value throws out of
				// this method.
				m_ILetters.Record_Id = System.Convert.ToInt32(pKey.Value);
				if(m_ILetters.Select(1))
				{
					// The ids go through uint, so a negative stored int becomes its unsigned
					// value: -1 is returned as 4294967295. If no row is found, both outputs stay
					// 0.
					dataMachineId = (uint) m_ILetters.Data_Machine_Id;
					sequenceNumber = (uint) m_ILetters.Sequence_Number;
					m_ILetters.EndSelect();
				}
			}
			catch(Exception pe)
			{
				throw pe;
			}
		}

		//
		// Summary:
		//	Returns the string representation of the key of a template file given its data
		//  machine id and sequence number.
		//
		// Arguments:
		//	dataMachineId		- [in] DataMachineId component of a template document
		//	sequenceNumber      - [in] SequenceNumber component for a template document where Dmi
		//	                    and Seqnbr make a unique key for a letter record
		//
		// Returns:
		//	string 				- A string representation of the key of the requested template
		//	                        document, or an empty string if no template file is found.
		public string ReadTemplateDocumentKeyFromIds(long dataMachineId, long sequenceNumber)
		{
			string sKey = "";
			try
			{
				m_ILetters.Clear();
				// The reverse conversion: 4294967295 passes Convert.ToUInt32 and the int cast
				// turns it back into -1. A value below 0 or above 4294967295 throws
				// OverflowException, which is caught below, and the result is an empty string.
				m_ILetters.Data_Machine_Id = (int)System.Convert.ToUInt32(dataMachineId);
				m_ILetters.Sequence_Number = (int)System.Convert.ToUInt32(sequenceNumber);
				if(m_ILetters.Select(1))
				{
					MxKey pKey = new MxKey();
					// The key is ar.coe(54182) + Record_Id, the object type
					// ReadTemplateDocumentList(string) requires.
					pKey.ObjectName = ar.coe(54182);
					pKey.Value = System.Convert.ToString(m_ILetters.Record_Id);
					sKey = pKey.ToString();
					m_ILetters.EndSelect();
				}
				else
				{
					sKey = "";
				}
			}
			catch(Exception)
			{
				sKey = "";
			}
			return(sKey);
		}

		//
		// Summary:
		//	Reads the template document with the given key and replaces its MaxMerge fields.
		//
		// Arguments:
		//
		//	templateKey		  - [in] key of the template document
		//
		// Returns:
		//	TemplateDocumentList  - list of template documents with merge fields populated
		//
		public TemplateDocumentList ReadTemplateDocumentList(string templateKey)
		{
			TemplateDocument pTemplateDocument;
			UdfAccess pUdf;
			UdfDefinitionList udfDef, udfCase, udfOppo;
			object objWork = null;
			
			TemplateDocumentList pTemplateDocumentList = new TemplateDocumentList();
			// A null or empty key returns an empty list. A key of any type other than
			// ar.coe(54182) throws MxKeyTypeException.
			bool bIsEmpty = string.IsNullOrEmpty(templateKey);
			if(bIsEmpty)
				return pTemplateDocumentList;

			MxKey pKey = new MxKey(templateKey);
			if(pKey.IsForObject(ar.coe(54182)) == false)
				throw new MxKeyTypeException(templateKey);
			// The filter is set before the try, so a COMException raised here is not wrapped into
			// MxMaAccessComException.
			m_ILetters.Clear();
			m_ILetters.SkipBlobs = true;
			m_ILetters.Record_Id = System.Convert.ToInt32(pKey.Value);
			try
			{
				if(m_ILetters.Select(1))
				{
					AbEntry dummyAbEntryTemplates = new AbEntry();
					CSCase dummyCSCaseTemplates = new CSCase();
					Opportunity dummyOpportunityTemplates = new Opportunity();
					pUdf = new UdfAccess(m_pMaHost, m_sLoginString);
					// The three UDF lists are read once, after Select succeeds, and shared by
					// every row.
					udfDef = pUdf.ReadUdfDefinitionAndUdfList(dummyAbEntryTemplates.Key, true);
					udfCase = pUdf.ReadUdfDefinitionAndUdfList(dummyCSCaseTemplates.Key, true);
					udfOppo = pUdf.ReadUdfDefinitionAndUdfList(dummyOpportunityTemplates.Key, true);
					do
					{
						pTemplateDocument = new TemplateDocument();
						pTemplateDocument.populateFieldLabels = PopulateFieldLabels;
						pTemplateDocument.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);
						if(pTemplateDocument.OverwriteFromExternalObject(m_ILetters))
						{
							objWork = new object();
							// The subject comes from the row header through GetHeader. A null
							// header leaves the loaded subject in place.
							m_ILetters.GetHeader(out objWork);
							if(objWork != null)
							{
								string sSubject = objWork.ToString();
								pTemplateDocument.Subject.m_sValue = sSubject;
							}
							string sContent = pTemplateDocument.TemplateText.m_sValue;
							// Text and subject are converted to editor form (bContent true) before
							// the template is returned.
							string sNewContent = ReplaceMaxMergeFields(sContent, true, udfDef, udfCase, udfOppo);
							pTemplateDocument.TemplateText.Value = sNewContent;
							string sEmailSubject = pTemplateDocument.Subject.m_sValue;
							string sSubjectNew = ReplaceMaxMergeFields(sEmailSubject, true, udfDef, udfCase, udfOppo);
							pTemplateDocument.Subject.Value = sSubjectNew;
							pTemplateDocumentList.Add(pTemplateDocument);
						}
					}
					while(m_ILetters.GetNext());
					m_ILetters.EndSelect();
				}
				else
				{
					if(m_ILetters.GetLastEventCode() != 2007)
						throw new MxMaAccessReadException(m_ILetters.GetLastEventDesc());
				}
			}
			catch(COMException e)
			{
				throw new MxMaAccessComException(e.ToString());
			}
			return(pTemplateDocumentList);
		}

		//
		// Summary:
		//	Reads templates for selected email view or campaign view
		//
		//
		// Arguments:
		//
		//	templateType		  - [in] type of document, either campaign or email
		//	iMaxRecords           - [in] maximum number of templates to read
		//
		// Returns:
		//	TemplateDocumentList  - list of template documents with merge fields populated
		//
		public TemplateDocumentList ReadTemplateDocumentList(string templateType, int iMaxRecords)
			=> ReadTemplateDocumentList(templateType, iMaxRecords, true);

		//
		// Summary:
		//	Reads templates for selected email view or campaign view
		//
		//
		// Arguments:
		//
		//	templateType		  - [in] type of document, either campaign or email
		//	iMaxRecords           - [in] maximum number of templates to read
		//	mergeFields           - [in] a flag that indicates whether the TemplateText and the
		//                          Subject of each template are to have MaxMerge fields substituted
		//
		// Returns:
		//	TemplateDocumentList  - list of template documents
		//
		public TemplateDocumentList ReadTemplateDocumentList(string templateType, int iMaxRecords, [MarshalAs(UnmanagedType.U1)] bool mergeFields)
		{
			TemplateDocument pTemplateDocument;
			AbEntry dummyAbEntryTemplates;
			CSCase dummyCSCaseTemplates;
			Opportunity dummyOpportunityTemplates;
			UdfAccess pUdf;
			UdfDefinitionList udfDef = null, udfCase = null, udfOppo = null;
			object objWork = null;
			IEnumerator usersEnum;
			System.Collections.ArrayList securityIds;

			TemplateDocumentList pTemplateDocumentList = new TemplateDocumentList();
			try
			{
				m_ILetters.Clear();
				m_ILetters.SkipBlobs = true;
				m_ILetters.SubFilterStart(true, false);
				// Templates are on table 99. The document type is ar.coe(84415) when templateType
				// upper-cased equals ar.coe(52443), and ar.coe(14435) otherwise.
				m_ILetters.Table_Id = 99;
				if(templateType.ToUpper() == ar.coe(52443))
					m_ILetters.Ole_Doc_Type = ar.coe(84415);
				else
					m_ILetters.Ole_Doc_Type = ar.coe(14435);
				User loggedInUser = GetLoggedInUserLight(m_sLoginString);
				securityIds = new System.Collections.ArrayList();
				securityIds.Add(loggedInUser.UserId.ToString());
				usersEnum = GetGroupListForLoggedInUser(m_sLoginString).GetEnumerator();
				while(usersEnum.MoveNext())
				{
					Group group = usersEnum.Current as Group;
					securityIds.Add(group.InternalGroupId.ToString());
				}
				m_ILetters.SubFilterEnd();

				if(m_ILetters.Select(iMaxRecords))
				{
					// The UDF lists are loaded only when merge fields are wanted. With mergeFields
					// false the header is not read and the text stays in stored form.
					if(mergeFields)
					{
						dummyAbEntryTemplates = new AbEntry();
						dummyCSCaseTemplates = new CSCase();
						dummyOpportunityTemplates = new Opportunity();
						pUdf = new UdfAccess(m_pMaHost, m_sLoginString);
						udfDef = pUdf.ReadUdfDefinitionAndUdfList(dummyAbEntryTemplates.Key, true);
						udfCase = pUdf.ReadUdfDefinitionAndUdfList(dummyCSCaseTemplates.Key, true);
						udfOppo = pUdf.ReadUdfDefinitionAndUdfList(dummyOpportunityTemplates.Key, true);
					}
					do
					{
						pTemplateDocument = new TemplateDocument();
						pTemplateDocument.populateFieldLabels = PopulateFieldLabels;
						pTemplateDocument.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);
						// mergeFields is also passed to the TemplateDocument before it is filled.
						pTemplateDocument.mergeFields = mergeFields;
						if(pTemplateDocument.OverwriteFromExternalObject(m_ILetters))
						{
							if(mergeFields)
							{
								objWork = new object();
								m_ILetters.GetHeader(out objWork);
								if(objWork != null)
								{
									string sSubject = objWork.ToString();
									pTemplateDocument.Subject.m_sValue = sSubject;
								}
								string sContent = pTemplateDocument.TemplateText.m_sValue;
								string sNewContent = ReplaceMaxMergeFields(sContent, true, udfDef, udfCase, udfOppo);
								pTemplateDocument.TemplateText.Value = sNewContent;
								string sEmailSubject = pTemplateDocument.Subject.m_sValue;
								string sSubjectNew = ReplaceMaxMergeFields(sEmailSubject, true, udfDef, udfCase, udfOppo);
								pTemplateDocument.Subject.Value = sSubjectNew;
							}
							pTemplateDocumentList.Add(pTemplateDocument);
						}
					}
					while(m_ILetters.GetNext());
					m_ILetters.EndSelect();
				}
				else
				{
					if(m_ILetters.GetLastEventCode() != 2007)
						throw new MxMaAccessReadException(m_ILetters.GetLastEventDesc());
				}
			}
			catch(COMException e)
			{
				throw new MxMaAccessComException(e.ToString());
			}
			return(pTemplateDocumentList);
		}

		//
		// Summary:
		//	Inserts a new email or campaign template document into Valraria's database,
		//	uploading the graphics of the email
		//
		public void InsertTemplateDocument(TemplateDocument pTemplateDocument, Email email, [MarshalAs(UnmanagedType.U1)] bool skipRemoveLineBreaks)
		{
			try
			{
				m_ILetters.Clear();
				bool bIsNew = false;
				EmailAccess pEmailAccess = new EmailAccess(m_pMaHost, m_sLoginString);
				string sInitialHTML = pTemplateDocument.TemplateText.m_sValue;
				// The HTML is converted to stored form, keeping line breaks only when
				// skipRemoveLineBreaks is set. It is then handed to UploadEmailTemplateGraphics,
				// whose result is the text that gets saved.
				pTemplateDocument.TemplateText.Value = pEmailAccess.UploadEmailTemplateGraphics(ReplaceMaxMergeFields(sInitialHTML, false, skipRemoveLineBreaks), email, true);
				if(pTemplateDocument.CopyToExternalObject(m_ILetters, true, ref bIsNew))
				{
					string sInsertionHTML = pTemplateDocument.TemplateText.m_sValue;
					string sInsertionType = pTemplateDocument.TemplateType.m_sValue;
					// Size, table 99 and type are set from the converted text after
					// CopyToExternalObject has filled the row.
					SetTemplateLetterFields(sInsertionType, sInsertionHTML);
					if(!m_ILetters.Insert())
						throw new MxMaAccessInsertException(m_ILetters.GetLastEventDesc());
					string sTemplateDesc = pTemplateDocument.LongDescription.m_sValue;
					m_ILetters.SetDescription(sTemplateDesc);
					string sSubject = pTemplateDocument.Subject.m_sValue;
					// The subject is stored in the header in stored form with line breaks removed,
					// whatever skipRemoveLineBreaks says.
					string sHeader = ReplaceMaxMergeFields(sSubject, false, false);
					m_ILetters.SetHeader(sHeader);
					// The object is reloaded from the row, and text and subject are converted back
					// to editor form, so the caller sees what a later read would return. Each of
					// these three-argument conversions reads the UDF lists again.
					pTemplateDocument.OverwriteFromExternalObject(m_ILetters);
					string sOuter = pTemplateDocument.TemplateText.m_sValue;
					string sNewTempHTML = ReplaceMaxMergeFields(sOuter, true, false);
					pTemplateDocument.TemplateText.Value = sNewTempHTML;
					string sInner = pTemplateDocument.Subject.m_sValue;
					string sEmailSubject = ReplaceMaxMergeFields(sInner, true, false);
					pTemplateDocument.Subject.Value = sEmailSubject;
				}
				else
				{
					throw new MxSaveObjectPropsException();
				}
			}
			catch(System.Runtime.InteropServices.COMException e)
			{
				throw new MxMaAccessComException(e.ToString());
			}
		}

		public void InsertTemplateDocument(TemplateDocument pTemplateDocument, Email email)
			=> InsertTemplateDocument(pTemplateDocument, email, false);

		//
		// Summary:
		//	Inserts a new email or campaign template document into Valraria's database
		//
		public void InsertTemplateDocument(TemplateDocument pTemplateDocument, string applicationFolderPath)
		{
			try
			{
				m_ILetters.Clear();
				bool bIsNew = false;
				EmailAccess pEmailAccess = new EmailAccess(m_pMaHost, m_sLoginString);
				string sInitialHTML = pTemplateDocument.TemplateText.m_sValue;
				string sMergeHTML = ReplaceMaxMergeFields(sInitialHTML, false, false);
				// Uses ModifyTemplateHTMLToUploadSelectedAttachments with true instead of the
				// graphics upload. No header is written, so the subject is not stored on this
				// path.
				pTemplateDocument.TemplateText.Value = pEmailAccess.ModifyTemplateHTMLToUploadSelectedAttachments(sMergeHTML, applicationFolderPath, true);
				if(pTemplateDocument.CopyToExternalObject(m_ILetters, true, ref bIsNew))
				{
					string sInsertionHTML = pTemplateDocument.TemplateText.m_sValue;
					string sInsertionType = pTemplateDocument.TemplateType.m_sValue;
					SetTemplateLetterFields(sInsertionType, sInsertionHTML);
					if(!m_ILetters.Insert())
						throw new MxMaAccessInsertException(m_ILetters.GetLastEventDesc());
					string sTemplateDesc = pTemplateDocument.LongDescription.m_sValue;
					m_ILetters.SetDescription(sTemplateDesc);
					pTemplateDocument.OverwriteFromExternalObject(m_ILetters);
					string sOuter = pTemplateDocument.TemplateText.m_sValue;
					string sNewTempHTML = ReplaceMaxMergeFields(sOuter, true, false);
					pTemplateDocument.TemplateText.Value = sNewTempHTML;
				}
				else
				{
					throw new MxSaveObjectPropsException();
				}
			}
			catch(System.Runtime.InteropServices.COMException e)
			{
				throw new MxMaAccessComException(e.ToString());
			}
		}

		public void InsertTemplateDocument(TemplateDocument pTemplateDocument)
			=> InsertTemplateDocument(pTemplateDocument, "");

		public void UpdateTemplateDocument(TemplateDocument pTemplateDocument, Email email)
			=> UpdateTemplateDocument(pTemplateDocument, email, false);

		//
		// Summary:
		//	Updates an email or campaign template document in Valraria's database,
		//	uploading the graphics of the email unless only the properties are updated
		//
		public void UpdateTemplateDocument(TemplateDocument pTemplateDocument, Email email, [MarshalAs(UnmanagedType.U1)] bool updatePropertiesOnly)
		{
			object objWork = null;

			try
			{
				m_ILetters.Clear();
				m_ILetters.SkipBlobs = false;

				// CreateObjectKey sets the filter for the stored template. Blobs are read so that
				// the old text is available.
				pTemplateDocument.CreateObjectKey(ref m_ILetters);
				if(m_ILetters.Select(1))
				{
					bool bDoUpdate = false;
					EmailAccess pEmailAccess = new EmailAccess(m_pMaHost, m_sLoginString);
					// Unless only properties change, the new HTML is converted and its graphics
					// uploaded. The stored HTML is then read into a scratch document, and
					// DeleteUnusedEmailTemplateGraphics is called on it with an empty new text.
					if(!updatePropertiesOnly)
					{
						string sInitialHTML = pTemplateDocument.TemplateText.m_sValue;
						string sMergeHTML = ReplaceMaxMergeFields(sInitialHTML, false, false);
						pTemplateDocument.TemplateText.Value = pEmailAccess.UploadEmailTemplateGraphics(sMergeHTML, email, true);
						TemplateDocument pTemplateDocumentTmp = new TemplateDocument();
						pTemplateDocumentTmp.OverwriteFromExternalObject(m_ILetters);
						string sOldHTML = pTemplateDocumentTmp.TemplateText.m_sValue;
						pEmailAccess.DeleteUnusedEmailTemplateGraphics(sOldHTML, "");
					}
					// CopyToExternalObject(false) sets bDoUpdate when fields changed; only then
					// are size, table and type reset and Update issued.
					if(pTemplateDocument.CopyToExternalObject(m_ILetters, false, ref bDoUpdate))
					{
						if(bDoUpdate)
						{
							string sInsertionHTML = pTemplateDocument.TemplateText.m_sValue;
							string sInsertionType = pTemplateDocument.TemplateType.m_sValue;
							SetTemplateLetterFields(sInsertionType, sInsertionHTML);
							if(!m_ILetters.Update())
								throw new MxMaAccessUpdateException(m_ILetters.GetLastEventDesc());
						}
						objWork = new object();
						string sOrgValue = "";
						// Description and header are compared after the Update. A difference is
						// written with SetDescription or SetHeader and sets bDoUpdate, so the
						// object is reloaded and converted back to editor form.
						if(m_ILetters.GetDescription(out objWork) && objWork != null)
						{
							sOrgValue = objWork.ToString();
						}
						string sTemplateDesc = pTemplateDocument.LongDescription.m_sValue;
						if(0 != sOrgValue.CompareTo(sTemplateDesc))
						{
							string sNewValue = pTemplateDocument.LongDescription.m_sValue;
							m_ILetters.SetDescription(sNewValue);
							bDoUpdate = true;
						}
						if(m_ILetters.GetHeader(out objWork) && objWork != null)
						{
							sOrgValue = objWork.ToString();
						}
						string sNewHeader = pTemplateDocument.Subject.m_sValue;
						// The new subject is converted to stored form only when it is written.
						if(0 != sOrgValue.CompareTo(sNewHeader))
						{
							string sNewValue = pTemplateDocument.Subject.m_sValue;
							string sFirstValue = ReplaceMaxMergeFields(sNewValue, false, false);
							m_ILetters.SetHeader(sFirstValue);
							bDoUpdate = true;
						}
						if(bDoUpdate)
						{
							pTemplateDocument.OverwriteFromExternalObject(m_ILetters);
							string sOuter = pTemplateDocument.TemplateText.m_sValue;
							string sNewTempHTML = ReplaceMaxMergeFields(sOuter, true, false);
							pTemplateDocument.TemplateText.Value = sNewTempHTML;
							string sInner = pTemplateDocument.Subject.m_sValue;
							string sEmailSubject = ReplaceMaxMergeFields(sInner, true, false);
							pTemplateDocument.Subject.Value = sEmailSubject;
						}
						m_ILetters.EndSelect();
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
			catch(System.Runtime.InteropServices.COMException e)
			{
				throw new MxMaAccessComException(e.ToString());
			}
		}

		//
		// Summary:
		//	Updates an email or campaign template document in Valraria's database
		//
		public void UpdateTemplateDocument(TemplateDocument pTemplateDocument, string applicationFolderPath)
		{
			bool bDoUpdate;
			object objWork = null;
			
			try
			{
				m_ILetters.Clear();
				m_ILetters.SkipBlobs = false;

				pTemplateDocument.CreateObjectKey(ref m_ILetters);
				if(m_ILetters.Select(1))
				{
					bDoUpdate = false;
					TemplateDocument pTemplateDocumentTmp;
					EmailAccess pEmailAccess = new EmailAccess(m_pMaHost, m_sLoginString);
					string sInitialHTML = pTemplateDocument.TemplateText.m_sValue;
					// The converted HTML goes through
					// ModifyTemplateHTMLToUploadSelectedAttachments with false, while the insert
					// path passes true. Graphics cleanup receives both the old stored HTML and the
					// new HTML.
					string sMergeHTML = ReplaceMaxMergeFields(sInitialHTML, false, false);
					string sHtmlText = 
							pEmailAccess.ModifyTemplateHTMLToUploadSelectedAttachments
							(
								sMergeHTML,
								applicationFolderPath, 
								false
							);
					pTemplateDocument.TemplateText.Value = sHtmlText;
					pTemplateDocumentTmp = new TemplateDocument();
					pTemplateDocumentTmp.OverwriteFromExternalObject(m_ILetters);
					string sNewHTML = pTemplateDocument.TemplateText.m_sValue;
					string sOldHTML = pTemplateDocumentTmp.TemplateText.m_sValue;
					pEmailAccess.DeleteUnusedEmailTemplateGraphics(sOldHTML, sNewHTML);
					if(pTemplateDocument.CopyToExternalObject(m_ILetters, false, ref bDoUpdate))
					{
						if(bDoUpdate)
						{
							string sInsertionHTML = pTemplateDocument.TemplateText.m_sValue;
							string sInsertionType = pTemplateDocument.TemplateType.m_sValue;
							SetTemplateLetterFields(sInsertionType, sInsertionHTML);
							if(!m_ILetters.Update())
								throw new MxMaAccessUpdateException(m_ILetters.GetLastEventDesc());
						}
						objWork = new object();
						string sOrgDocName = "";
						if(m_ILetters.GetDescription(out objWork) && objWork != null)
						{
							sOrgDocName = objWork.ToString();
						}
						string sTemplateDesc = pTemplateDocument.LongDescription.m_sValue;
						if(0 != sOrgDocName.CompareTo(sTemplateDesc))
						{
							string sNewValue = pTemplateDocument.LongDescription.m_sValue;
							m_ILetters.SetDescription(sNewValue);
							bDoUpdate = true;
						}
						// This path handles no header; only text and description are compared and
						// reloaded.
						if(bDoUpdate)
						{
							pTemplateDocument.OverwriteFromExternalObject(m_ILetters);
							string sOuter = pTemplateDocument.TemplateText.m_sValue;
							string sNewTempHTML = ReplaceMaxMergeFields(sOuter, true, false);
							pTemplateDocument.TemplateText.Value = sNewTempHTML;
						}
						m_ILetters.EndSelect();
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
			catch(System.Runtime.InteropServices.COMException e)
			{
				throw new MxMaAccessComException(e.ToString());
			}
		}

		// Summary:
		//	Update an email or campaign template document in Valraria's database
		public void UpdateTemplateDocument(TemplateDocument pTemplateDocument)
			=> UpdateTemplateDocument(pTemplateDocument, "");

		//
		// Summary:
		//	Deletes a template document matching the specified key from Valraria's database.
		//
		// Arguments:
		//  sKey                - [in] Key of template document to delete
		//
		public void DeleteTemplateDocument(string sKey)
		{
			try
			{
				m_ILetters.Clear();
				// ConstructTypedObjectKey builds the filter from the key string.
				TemplateDocument.ConstructTypedObjectKey(ref m_ILetters, sKey);
				if(m_ILetters.Select(1))
				{
					TemplateDocument pTempDocument = new TemplateDocument();
					// The stored template is loaded before deletion, so its type and HTML are
					// still known afterwards.
					pTempDocument.OverwriteFromExternalObject(m_ILetters);
					string sUserId = User.GetUserIdFromKey(GetLoggedInUserKey());
					ConfigSettingAccess configAccess = new ConfigSettingAccess(m_pMaHost, m_sLoginString);
					string sType = pTempDocument.TemplateType.m_sValue;
					TemplateDocument pDefaultTemplate = configAccess.GetDefaultEmailTemplate(sUserId, sType);
					// If this is the logged-in user's default template for its type, the default
					// is cleared first. That happens before Delete, so a failed Delete still
					// leaves the default cleared.
					if(pDefaultTemplate != null && (pTempDocument.Key == pDefaultTemplate.Key))
					{
						string sDocType = pTempDocument.TemplateType.m_sValue;
						configAccess.SetDefaultEmailTemplate(sUserId, "", sDocType);
					}
					if(!m_ILetters.Delete())
						throw new MxMaAccessDeleteException();
					m_ILetters.EndSelect();
					EmailAccess pMail = new EmailAccess(m_pMaHost, m_sLoginString);
					string sHTML = pTempDocument.TemplateText.m_sValue;
					// Graphics referenced by the deleted HTML are cleaned up with an empty new
					// text.
					pMail.DeleteUnusedEmailTemplateGraphics(sHTML, "");
				}
				else
				{
					throw new MxFindObjectException();
				}
			}
			catch(System.Runtime.InteropServices.COMException e)
			{
				throw new MxMaAccessComException(e.ToString());
			}
		}

		//
		// Summary:
		//	Deletes the specified template document from Valraria's database.
		//
		// Arguments:
		//  pTemplateDocument   - [in] Template document to delete
		//
		public void DeleteTemplateDocument(TemplateDocument pTemplateDocument)
		{
			try
			{
				m_ILetters.Clear();
				TemplateDocument pDocument = pTemplateDocument;
				pDocument.CreateObjectKey(ref m_ILetters);
				if(m_ILetters.Select(1))
				{
					string sUserId = User.GetUserIdFromKey(GetLoggedInUserKey());
					ConfigSettingAccess configAccess = new ConfigSettingAccess(m_pMaHost, m_sLoginString);
					// Unlike the key overload, the type and the HTML used for cleanup come from
					// the caller's object, not from the stored row.
					string sType = pTemplateDocument.TemplateType.m_sValue;
					TemplateDocument pDefaultTemplate = configAccess.GetDefaultEmailTemplate(sUserId, sType);
					if(pDefaultTemplate != null && (pTemplateDocument.Key == pDefaultTemplate.Key))
					{
						string sDocType = pTemplateDocument.TemplateType.m_sValue;
						configAccess.SetDefaultEmailTemplate(sUserId, "", sDocType);
					}
					if(!m_ILetters.Delete())
						throw new MxMaAccessDeleteException();
					m_ILetters.EndSelect();
					EmailAccess pMail = new EmailAccess(m_pMaHost, m_sLoginString);
					string sHTML = pTemplateDocument.TemplateText.m_sValue;
					pMail.DeleteUnusedEmailTemplateGraphics(sHTML, "");
				}
				else
				{
					throw new MxFindObjectException();
				}
			}
			catch(System.Runtime.InteropServices.COMException e)
			{
				throw new MxMaAccessComException(e.ToString());
			}
		}
		/// <summary>
		/// Short names that forward to ReadTemplateLibraryDoc and ReadTemplateLibraryList.
		/// </summary>
		public DocumentList ReadTemplateLibDoc(string Key) => ReadTemplateLibraryDoc(Key);
		public TemplateLibList ReadTemplateLibList(string Key) => ReadTemplateLibraryList(Key);

		public TemplateLibList ReadExcelTemplateLibList(string type, int iMaxRecords)
			=> ReadTemplateLibraryList(type, 16, iMaxRecords);

		public TemplateLibList ReadDocTemplateLibList(int iMaxRecords)
			=> ReadTemplateLibraryList(ar.coe(17500), 17, iMaxRecords);

		public TemplateLibList ReadEmailNotificationTemplateLibList(int iMaxRecords)
			=> ReadTemplateLibraryList(ar.coe(17500), 18, iMaxRecords);

		public DocumentList ReadTemplateLibraryDoc(string Key)
		{
			DocumentList pDocumentList = new DocumentList();
			if(string.IsNullOrEmpty(Key))
				return pDocumentList;
			MxKey pKey = new MxKey(Key);
			// Accepts keys of type ar.coe(82232) or ar.coe(82116) and reads the row as a plain
			// Document, without note text.
			if(pKey.IsForObject(ar.coe(82232)) == false && pKey.IsForObject(ar.coe(82116)) == false)
				throw new MxKeyTypeException(Key);
			m_ILetters.Clear();
			m_ILetters.SkipBlobs = true;
			m_ILetters.Record_Id = System.Convert.ToInt32(pKey.Value);
			try
			{
				if(m_ILetters.Select(1))
				{
					do
					{
						int iView = TranslateVirtualTemplateView(m_ILetters.Entity_Type, m_ILetters.Client_Id, m_ILetters.Contact_Number);

						Document pDocument = new Document();
						pDocument.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);
						if(pDocument.LoadFromLetters(m_ILetters))
						{
							pDocument.Category.m_iOptionListVariable = iView;
							pDocumentList.Add(pDocument);
						}
					}
					while(m_ILetters.GetNext());
					m_ILetters.EndSelect();
				}
				else
				{
					if(m_ILetters.GetLastEventCode() != 2007)
						throw new MxMaAccessReadException(m_ILetters.GetLastEventDesc());
				}
			}
			catch(COMException e)
			{
				throw new MxMaAccessComException(e.ToString());
			}
			return(pDocumentList);
		}

		//
		// Summary:
		//	Reads a list of Template Library Reports defined in configuration XML.
		//	Set type as:
		//	"0" for Extension Based library Report
		//	"1" for Custom Report
		//	Set iMaxRecords as:
		//	0 for all records
		//	50 for first 50 records
		//  100 for first 100 records etc...
		public TemplateLibList ReadTemplateLibraryList(string type, int tableId, int iMaxRecords)
		{
			TemplateLib pTemplateLibrary;
			IReportTemplates pRepTemplates = null;
			Dictionary<string, TemplateLibExcel> templatesDict;
			string sKey;
			TemplateLibList pTemplateLibList = new TemplateLibList();
			try
			{
				m_ILetters.Clear();
				m_ILetters.SkipBlobs = true;
				m_ILetters.SubFilterStart(true, false);
				m_ILetters.Table_Id = tableId;
				m_ILetters.SubFilterEnd();
				// Any type other than ar.coe(17500) is converted to an int and filters Entity_Type
				// outside the table group, so "1" filters on 1. A non-numeric type throws
				// FormatException, which is not wrapped.
				if(type != ar.coe(17500))
				{
					m_ILetters.Entity_Type = System.Convert.ToInt32(type);
				}
				if(m_ILetters.Select(iMaxRecords))
				{
					templatesDict = null;

					// For table 16, a report-templates query is built alongside the letters loop:
					// an outer group opened here, then one inner group per letters row holding
					// that row's machine id and sequence number.
					if(tableId == 16)
					{
						templatesDict = new Dictionary<string, TemplateLibExcel>();
						pRepTemplates = m_pMaHost.CreateObject(ar.coe(83026), m_sLoginString) as IReportTemplates;
						pRepTemplates.Clear();
						pRepTemplates.SubFilterStart(false, false);
					}
					do
					{
						int iView = TranslateVirtualTemplateView(m_ILetters.Entity_Type, m_ILetters.Client_Id, m_ILetters.Contact_Number);
						pTemplateLibrary = null;
						if(tableId == 16)
						{
							pTemplateLibrary = new TemplateLibExcel();
							pRepTemplates.SubFilterStart(true, false);
							pRepTemplates.Ref_Data_Machine_Id = m_ILetters.Data_Machine_Id;
							pRepTemplates.Ref_Sequence_Number = m_ILetters.Sequence_Number;
							pRepTemplates.SubFilterEnd();
							// The entry is indexed by machine id + ar.coe(25267) + sequence
							// number, so 3 and 1200 give "3" + separator + "1200", the same string
							// later built from each report-template row. Dictionary.Add throws on
							// a repeated key.
							sKey = System.Convert.ToString(m_ILetters.Data_Machine_Id) + ar.coe(25267) + System.Convert.ToString(m_ILetters.Sequence_Number);
							templatesDict.Add(sKey, pTemplateLibrary as TemplateLibExcel);
						}
						else
						{
							pTemplateLibrary = new TemplateLib();
						}
						pTemplateLibrary.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);
						if(pTemplateLibrary.FillFromDb(m_ILetters))
						{
							pTemplateLibrary.Category.m_iOptionListVariable = iView;
							pTemplateLibList.Add(pTemplateLibrary);
						}
					}
					while(m_ILetters.GetNext());
					m_ILetters.EndSelect();
					// After the letters selection ends, a single select fetches the
					// report-template rows of all Excel entries and hands each one to the entry
					// with the matching key. Rows without a match are ignored.
					if(tableId == 16)
					{
						pRepTemplates.SubFilterEnd();
						if(pRepTemplates.Select(0))
						{
							do
							{
								sKey = System.Convert.ToString(pRepTemplates.Ref_Data_Machine_Id) + ar.coe(25267) + System.Convert.ToString(pRepTemplates.Ref_Sequence_Number);
								if(templatesDict.ContainsKey(sKey))
								{
									templatesDict[sKey].GetLetters(pRepTemplates);
								}
							}
							while(pRepTemplates.GetNext());
						}
						MxAccess.ReleaseComObject(pRepTemplates);
					}
				}
				else
				{
					if(m_ILetters.GetLastEventCode() != 2007)
						throw new MxMaAccessReadException(m_ILetters.GetLastEventDesc());
				}
			}
			catch(System.Runtime.InteropServices.COMException e)
			{
				throw new MxMaAccessComException(e.ToString());
			}
			return(pTemplateLibList);
		}

		//
		// Summary:
		//	Reads the template library entry with the given key, including the report
		//	template details of an Excel template.
		public TemplateLibList ReadTemplateLibraryList(string Key)
		{
			TemplateLib pTemplateLibrary;
			IReportTemplates pRepTemplates;
			TemplateLibList pTemplateLibList = new TemplateLibList();
			if(string.IsNullOrEmpty(Key))
				return pTemplateLibList;

			MxKey pKey = new MxKey(Key);
			if(pKey.IsForObject(ar.coe(82232)) == false && pKey.IsForObject(ar.coe(82116)) == false)
				throw new MxKeyTypeException(Key);
			m_ILetters.Clear();
			m_ILetters.SkipBlobs = true;
			m_ILetters.Record_Id = System.Convert.ToInt32(pKey.Value);
			try
			{
				if(m_ILetters.Select(1))
				{
					uint uiMachine = 0, uiSequence = 0;
					do
					{
						int iView = TranslateVirtualTemplateView(m_ILetters.Entity_Type, m_ILetters.Client_Id, m_ILetters.Contact_Number);
						pTemplateLibrary = null;
						// Machine id and sequence number are recorded only for table 16 rows and
						// stay 0 otherwise.
						if(m_ILetters.Table_Id == 16)
						{
							pTemplateLibrary = new TemplateLibExcel();
							uiMachine = (uint) m_ILetters.Data_Machine_Id;
							uiSequence = (uint) m_ILetters.Sequence_Number;
						}
						else
						{
							pTemplateLibrary = new TemplateLib();
						}
						pTemplateLibrary.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);
						if(pTemplateLibrary.FillFromDb(m_ILetters))
						{
							pTemplateLibrary.Category.m_iOptionListVariable = iView;
							pTemplateLibList.Add(pTemplateLibrary);
						}
					}
					while(m_ILetters.GetNext());
					m_ILetters.EndSelect();
					// The report-template row is read only for ar.coe(82116) keys and attached to
					// the first entry in the list.
					if(pKey.IsForObject(ar.coe(82116)) == true && pTemplateLibList.Count > 0)
					{
						TemplateLibExcel pTempLib = pTemplateLibList[0] as TemplateLibExcel;
						pRepTemplates = m_pMaHost.CreateObject(ar.coe(83026), m_sLoginString) as IReportTemplates;
						pRepTemplates.Ref_Data_Machine_Id = (int) uiMachine;
						pRepTemplates.Ref_Sequence_Number = (int) uiSequence;
						if(pRepTemplates.Select(1))
						{
							pTempLib.GetLetters(pRepTemplates);
						}
						MxAccess.ReleaseComObject(pRepTemplates);
					}
				}
				else
				{
					if(m_ILetters.GetLastEventCode() != 2007)
						throw new MxMaAccessReadException(m_ILetters.GetLastEventDesc());
				}
			}
			catch(System.Runtime.InteropServices.COMException e)
			{
				throw new MxMaAccessComException(e.ToString());
			}
			return(pTemplateLibList);
		}

		//
		// Summary:
		//	Insert a new template library Excel document into Valrarias database
		//
		public void InsertExcelTemplateLib(TemplateLibExcel pTemplate, string sFilename, MemoryStream pData) => InsertTemplateLibrary(pTemplate, sFilename, 16, pData);
		public void InsertExcelTemplateLib(TemplateLibExcel pTemplate) => InsertTemplateLibrary(pTemplate, "", 16, new MemoryStream());
		public void InsertExcelTemplateLib(TemplateLibExcel pTemplate, string sFilename, byte[] pArray) => InsertTemplateLibrary(pTemplate, sFilename, 16, new MemoryStream(pArray));

		//
		// Summary:
		//	Insert a new template library Word document into Valrarias database
		//
		public void InsertDocTemplateLib(TemplateLib pTemplate, string sFilename, byte[] pArray) => InsertTemplateLibrary(pTemplate, sFilename, 17, new MemoryStream(pArray));
		public void InsertDocTemplateLib(TemplateLib pTemplate) => InsertTemplateLibrary(pTemplate, "", 17, new MemoryStream());

		//
		// Summary:
		//	Insert a template library document of the given table into Valraria's database
		//
		public void InsertTemplateLibrary(TemplateLib pTemplate, int tableId, MemoryStream pData)
		{
			try
			{
				m_ILetters.Clear();
				bool bIsNew = false;
				if(pTemplate.FillDb(m_ILetters, true, ref bIsNew))
				{
					// Content is written without a file-name check, and an empty stream leaves the
					// row without content. No report-template row is created on this path.
					WriteCompressedStream(tableId, pData);
					if(!m_ILetters.Insert())
						throw new MxMaAccessInsertException(m_ILetters.GetLastEventDesc());
					string sTemplateDesc = pTemplate.LongDescription.m_sValue;
					m_ILetters.SetDescription(sTemplateDesc);
					int iView = TranslateVirtualTemplateView(m_ILetters.Entity_Type, m_ILetters.Client_Id, m_ILetters.Contact_Number);
					pTemplate.FillFromDb(m_ILetters);
					pTemplate.Category.m_iOptionListVariable = iView;
				}
				else
				{
					throw new MxSaveObjectPropsException();
				}
			}
			catch(System.Runtime.InteropServices.COMException e)
			{
				throw new MxMaAccessComException(e.ToString());
			}
		}

		//
		// Summary:
		//	Insert a new template library documents into Valrarias database
		//
		public void InsertTemplateLibrary(TemplateLib pTemplate, string sFilename, int tableId, MemoryStream pData)
		{
			// As in Insert, this is true only when both a file name and data are present.
			bool bIsTemplateFile = false;
			if(0 < sFilename.Length)
			{
				for(int i = 0, iLen = sFilename.Length; i < iLen; ++i)
				{
					if(0 < pData.Length)
					{
						bIsTemplateFile = true;
						break;
					}
				}
			}
			try
			{
				m_ILetters.Clear();
				bool bIsNew = false;
				if(pTemplate.FillDb(m_ILetters, true, ref bIsNew))
				{
					if(bIsTemplateFile)
					{
						WriteCompressedStream(sFilename, pData, tableId);
					}
					if(!m_ILetters.Insert())
						throw new MxMaAccessInsertException(m_ILetters.GetLastEventDesc());
					string sTemplateDesc = pTemplate.LongDescription.m_sValue;
					m_ILetters.SetDescription(sTemplateDesc);
					int iView = TranslateVirtualTemplateView(m_ILetters.Entity_Type, m_ILetters.Client_Id, m_ILetters.Contact_Number);
					pTemplate.FillFromDb(m_ILetters);
					pTemplate.Category.m_iOptionListVariable = iView;
					// Excel entries (table 16) also get a report-template row, tied to the new
					// letters row by the machine id and sequence number read after Insert.
					if(tableId == 16)
					{
						TemplateLibExcel pTempLib = pTemplate as TemplateLibExcel;
						IReportTemplates pRepTemplates = m_pMaHost.CreateObject(ar.coe(83026), m_sLoginString) as IReportTemplates;
						pRepTemplates.Clear();
						pRepTemplates.Ref_Data_Machine_Id = m_ILetters.Data_Machine_Id;
						pRepTemplates.Ref_Sequence_Number = m_ILetters.Sequence_Number;
						if(pTempLib.SetLetters(pRepTemplates, true, ref bIsNew))
						{
							if(!pRepTemplates.Insert())
								throw new MxMaAccessInsertException(pRepTemplates.GetLastEventDesc());
							pTempLib.GetLetters(pRepTemplates);
							MxAccess.ReleaseComObject(pRepTemplates);
						}
						else
						{
							throw new MxSaveObjectPropsException();
						}
					}
				}
				else
				{
					throw new MxSaveObjectPropsException();
				}
			}
			catch(System.Runtime.InteropServices.COMException e)
			{
				throw new MxMaAccessComException(e.ToString());
			}
		}

		public void InsertEmailNotificationTemplateLib(TemplateLib pTemplate, MemoryStream pData) => InsertTemplateLibrary(pTemplate, 18, pData);

		//
		// Summary:
		//	Update Excel template library
		//
		public void UpdateExcelTemplateLib(TemplateLibExcel TemplateLib, string sFilename, MemoryStream pData) => UpdateTemplateLib(TemplateLib, sFilename, 16, pData);

		//
		// Summary:
		//	Update word template library
		//
		public void UpdateDocTemplateLib(TemplateLib TemplateLib, string sFilename, MemoryStream pData) => UpdateTemplateLib(TemplateLib, sFilename, 17, pData);

		//
		// Summary:
		//	Update custom email alert template library
		//
		public void UpdateEmailNotificationTemplateLib(TemplateLib TemplateLib, MemoryStream pData) => UpdateTemplateLib(TemplateLib, 18, pData);

		//
		// Summary:
		//	Update template library
		//
		public void UpdateTemplateLib(TemplateLib TemplateLib, int tableId, MemoryStream pData)
		{
			object objWork = null;
			
			try
			{
				m_ILetters.Clear();
				// Blobs are skipped for the locating select and switched back on before FillDb
				// writes the row.
				m_ILetters.SkipBlobs = true;

				TemplateLib.FillLetters(ref m_ILetters);
				if(m_ILetters.Select(1))
				{
					m_ILetters.SkipBlobs = false;
					bool bDoUpdate = false;
					if(TemplateLib.FillDb(m_ILetters, false, ref bDoUpdate))
					{
						// Content is written and Update issued on every call, changed or not. An
						// empty stream leaves the stored content as it was.
						WriteCompressedStream(tableId, pData);
						if(!m_ILetters.Update())
							throw new MxMaAccessUpdateException(m_ILetters.GetLastEventDesc());
						objWork = new object();
						string sOrgTemplateDesc = "";
						if(m_ILetters.GetDescription(out objWork))
						{
							if(objWork != null)
							{
								sOrgTemplateDesc = objWork.ToString();
							}
						}
						string sNewTemplateDesc = TemplateLib.LongDescription.m_sValue;
						if(0 != sOrgTemplateDesc.CompareTo(sNewTemplateDesc))
						{
							string sTemplateDesc = TemplateLib.LongDescription.m_sValue;
							m_ILetters.SetDescription(sTemplateDesc);
							bDoUpdate = true;
						}
						// The object is reloaded only when fields or the description changed.
						if(bDoUpdate)
						{
							int iView = TranslateVirtualTemplateView(m_ILetters.Entity_Type, m_ILetters.Client_Id, m_ILetters.Contact_Number);
							TemplateLib.FillFromDb(m_ILetters);
							TemplateLib.Category.m_iOptionListVariable = iView;
						}
						m_ILetters.EndSelect();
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
			catch(System.Runtime.InteropServices.COMException e)
			{
				throw new MxMaAccessComException(e.ToString());
			}
		}

		//
		// Summary:
		//	Update template library
		//
		public void UpdateTemplateLib(TemplateLib TemplateLib, string sFilename, int tableId, MemoryStream pData)
		{
			object objWork = null;
			bool bIsTemplateFile = false;
			if(0 < sFilename.Length)
			{
				for(int i = 0, iLen = sFilename.Length; i < iLen; ++i)
				{
					if(0 < pData.Length)
					{
						bIsTemplateFile = true;
						break;
					}
				}
			}
			try
			{
				m_ILetters.Clear();
				m_ILetters.SkipBlobs = true;

				TemplateLib.FillLetters(ref m_ILetters);
				if(m_ILetters.Select(1))
				{
					m_ILetters.SkipBlobs = false;
					bool bDoUpdate = false;
					if(TemplateLib.FillDb(m_ILetters, false, ref bDoUpdate))
					{
						if(bIsTemplateFile)
						{
							WriteCompressedStream(sFilename, pData, tableId);
						}
						// Either a new file or a property change forces an Update.
						if((bDoUpdate || bIsTemplateFile) && (!m_ILetters.Update()))
							throw new MxMaAccessUpdateException(m_ILetters.GetLastEventDesc());
						objWork = new object();
						string sOrgTemplateDesc = "";
						if(m_ILetters.GetDescription(out objWork))
						{
							if(objWork != null)
							{
								sOrgTemplateDesc = objWork.ToString();
							}
						}
						string sNewTemplateDesc = TemplateLib.LongDescription.m_sValue;
						if(0 != sOrgTemplateDesc.CompareTo(sNewTemplateDesc))
						{
							string sTemplateDesc = TemplateLib.LongDescription.m_sValue;
							m_ILetters.SetDescription(sTemplateDesc);
							bDoUpdate = true;
						}
						// For Excel entries, the linked report-template row is updated when
						// SetLetters reports changes. If no such row exists, nothing is created.
						if(tableId == 16)
						{
							TemplateLibExcel pTempLib = TemplateLib as TemplateLibExcel;
							IReportTemplates pRepTemplates = m_pMaHost.CreateObject(ar.coe(83026), m_sLoginString) as IReportTemplates;
							pRepTemplates.Clear();
							pRepTemplates.Ref_Data_Machine_Id = m_ILetters.Data_Machine_Id;
							pRepTemplates.Ref_Sequence_Number = m_ILetters.Sequence_Number;
							if(pRepTemplates.Select(1))
							{
								bool bChanged = false;
								if(pTempLib.SetLetters(pRepTemplates, false, ref bChanged))
								{
									if(bChanged && (!pRepTemplates.Update()))
									{
										throw new MxMaAccessUpdateException(pRepTemplates.GetLastEventDesc());
									}
								}
								else
								{
									throw new MxSaveObjectPropsException();
								}
							}
							MxAccess.ReleaseComObject(pRepTemplates);
						}
						if(bDoUpdate)
						{
							int iView = TranslateVirtualTemplateView(m_ILetters.Entity_Type, m_ILetters.Client_Id, m_ILetters.Contact_Number);
							TemplateLib.FillFromDb(m_ILetters);
							TemplateLib.Category.m_iOptionListVariable = iView;
						}
						m_ILetters.EndSelect();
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
			catch(System.Runtime.InteropServices.COMException e)
			{
				throw new MxMaAccessComException(e.ToString());
			}
		}

		//
		// Summary:
		//	Insert a new hyperlink document into Valraria's database
		//
		public void InsertHyperlinkDocument(Document pDocument, string hyperlink)
		{
			try
			{
				m_ILetters.Clear();
				bool bIsNew = false;
				if(pDocument.SaveToLetters(m_ILetters, true, ref bIsNew))
				{
					// The link is stored as UTF-8 without EncryptBytes, and Doc_Size counts bytes:
					// a 10-character link containing one "é" records 11. The row goes on table 12,
					// and SetNoteText decodes it back with UTF-8.
					byte[] url = System.Text.Encoding.UTF8.GetBytes(hyperlink);
					int iSize = url.Length;
					m_ILetters.TextCol = url;
					m_ILetters.Doc_Size = iSize;
					m_ILetters.Table_Id = 12;
					if(!m_ILetters.Insert())
						throw new MxMaAccessInsertException(m_ILetters.GetLastEventDesc());
					string sDocName = pDocument.LongDescription.m_sValue;
					m_ILetters.SetDescription(sDocName);
					int iView = TranslateVirtualTemplateView(m_ILetters.Entity_Type, m_ILetters.Client_Id, m_ILetters.Contact_Number);
					pDocument.LoadFromLetters(m_ILetters);
					pDocument.Category.m_iOptionListVariable = iView;
					if(null == m_abEntryAccess)
						m_abEntryAccess = new AbEntryAccess(m_pMaHost, m_sLoginString);
					MxInteger iType = pDocument.ParentEntityType;
					MxInteger iItem = pDocument.ParentContactNumber;
					MxString sKey = pDocument.ParentClientId;
					m_abEntryAccess.UpdateParentModifyDate(sKey.m_sValue, iItem.m_iValue, iType.m_iValue);
				}
				else
				{
					throw new MxSaveObjectPropsException();
				}
			}
			catch(System.Runtime.InteropServices.COMException e)
			{
				throw new MxMaAccessComException(e.ToString());
			}
		}

		//
		// Summary:
		//	Update a hyperlink document in Valraria's database
		//
		public void UpdateHyperlinkDocument(Document pDocument, string hyperlink)
		{
			bool bDoUpdate, bChanged;
			object objWork = null;

			try
			{
				m_ILetters.Clear();
				m_ILetters.SkipBlobs = false;

				pDocument.SetLettersFilter(ref m_ILetters);
				if(m_ILetters.Select(1))
				{
					bDoUpdate = false;
					bChanged = false;
					// The stored link is decoded from TextCol and compared with the new one, both
					// by byte length and by string.Compare, which is culture-sensitive. Either
					// difference sets bChanged.
					string sTxtCol = Encoding.UTF8.GetString((byte[]) m_ILetters.TextCol);
					byte[] url = System.Text.Encoding.UTF8.GetBytes(hyperlink);
					int iSize = url.Length;
					bChanged = (iSize != m_ILetters.Doc_Size) || bChanged;
					bChanged = (0 != string.Compare(sTxtCol, hyperlink)) || bChanged;
					if(pDocument.SaveToLetters(m_ILetters, false, ref bDoUpdate))
					{
						// Content, size and Update follow only when properties or the link
						// changed.
						if(bDoUpdate || bChanged)
						{
							m_ILetters.Doc_Size = iSize;
							m_ILetters.TextCol = url;
							if(!m_ILetters.Update())
								throw new MxMaAccessUpdateException(m_ILetters.GetLastEventDesc());
						}
						objWork = new object();
						string sOldDocName = "";
						if(m_ILetters.GetDescription(out objWork))
						{
							if(objWork != null)
							{
								sOldDocName = objWork.ToString();
							}
						}
						string sDocName = pDocument.LongDescription.m_sValue;
						if(0 != sOldDocName.CompareTo(sDocName))
						{
							string sNewValue = pDocument.LongDescription.m_sValue;
							m_ILetters.SetDescription(sNewValue);
							bDoUpdate = true;
						}
						// The reload and the parent date update follow any change, including a
						// change to the description alone.
						if(bDoUpdate || bChanged)
						{
							int iView = TranslateVirtualTemplateView(m_ILetters.Entity_Type, m_ILetters.Client_Id, m_ILetters.Contact_Number);
							pDocument.LoadFromLetters(m_ILetters);
							pDocument.Category.m_iOptionListVariable = iView;
							if(null == m_abEntryAccess)
								m_abEntryAccess = new AbEntryAccess(m_pMaHost, m_sLoginString);
							MxInteger iType = pDocument.ParentEntityType;
							MxInteger iItem = pDocument.ParentContactNumber;
							MxString sKey = pDocument.ParentClientId;
							m_abEntryAccess.UpdateParentModifyDate(sKey.m_sValue, iItem.m_iValue, iType.m_iValue);
						}
						m_ILetters.EndSelect();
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
			catch(System.Runtime.InteropServices.COMException e)
			{
				throw new MxMaAccessComException(e.ToString());
			}
		}
	}
}
