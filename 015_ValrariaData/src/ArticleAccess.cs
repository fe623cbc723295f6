/*
 * Reads, inserts, updates, downloads, replaces file data of and deletes article records through
 * one documents COM object that the constructor obtains from the host. Each data method starts
 * with Clear, sets filters from a search string, an article's keys or a key string, then calls
 * Select and works on the selected record before EndSelect. ReadList loads records with blobs
 * skipped, then GetBinaryDataOut makes a second select to fill in file data for ZIP articles. Most
 * methods rethrow COMException as MxMaAccessComException.
 */
using System;
using System.Collections;
using System.Data;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Text;
using BridaTix;

namespace Valraria.Data
{
	public class ArticleAccess : MxAbAccess
	{
		// The article field names, an integer-indexed table (hidden strings).
		internal static readonly HiddenStringTable ms_arsaFieldNames = new HiddenStringTable();
		// The documents table (ProgID and key object name) and the friendly names of the searchable
		// fields: entries of the same hidden tables, in the order ArticleSearchString registers them.
		internal static readonly string ms_arabAbTable = StringLookup.coe(84485);
		/// <summary>
		/// Each friendly name uses the same table index that ArticleSearchString.SetupFieldInfo
		/// uses as a field-map key, and its filter methods match terms to these names with
		/// CompareTo, so an index changed here must change there too.
		/// </summary>
		internal static readonly string ms_miFieldArticleNameName = ms_arsaFieldNames[0];
		internal static readonly string ms_miFieldArticleKeywordsName = ms_arsaFieldNames[30];
		internal static readonly string ms_miFieldArticleNumberName = ms_arsaFieldNames[10];
		internal static readonly string ms_miFieldArticleStatusName = ms_arsaFieldNames[36];
		internal static readonly string ms_miFieldArticleCreatorName = ms_arsaFieldNames[7];
		internal static readonly string ms_miFieldArticleTypeName = ms_arsaFieldNames[19];
		internal static readonly string ms_miFieldArticleOwnerName = ms_arsaFieldNames[6];
		internal static readonly string ms_miFieldDateAndTimeName = ms_arsaFieldNames[24];
		internal static readonly string ms_miFieldTextName = ms_arsaFieldNames[15];
		internal static readonly string ms_miFieldCommentsName = ms_arsaFieldNames[21];

		/// <summary>
		/// Shared by every data method, so calls on one instance share its filter and selection
		/// state; the as cast leaves it null if the host returns no IDocuments.
		/// </summary>
		private IDocuments maAccessObj_;

		#region Constructors and Destructors

		/// <summary>
		/// If InitAbFields or CreateObject throws, ok_ stays false and the finally block disposes
		/// the base before the exception propagates.
		/// </summary>
		public ArticleAccess(IMaHost pMaHost, string sLoginString)
		{
			var ok_ = false;

			try
			{
				InitAbFields(ref pMaHost, sLoginString);
	
				maAccessObj_ = pMaHost.CreateObject(ms_arabAbTable, sLoginString) as IDocuments;

				ok_ = true;
			}
			finally
			{
				if (!ok_)
				{
					base.Dispose(true);
				}
			}
		}

		#endregion

		#region .NET generated code

		/// <summary>
		/// With true, the COM object is released first and base.Dispose(true) still runs if that
		/// release throws; with false only the base is disposed.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool bDisposing)
		{
			if (bDisposing)
			{
				try
				{
					GeneratedDispose(bDisposing);
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(bDisposing);
			}
		}

		private void GeneratedDispose(bool bDisposing)
		{
			if (bDisposing)
			{
				MxAccess.ReleaseComObject(maAccessObj_);
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Returns an empty list without querying when the logged-in user's KnowledgeBaseRead right
		/// is null. iMaxRecords goes to Select unchanged; the shorter overloads pass 0.
		/// </summary>
		public ArticleList ReadList(string sSearchString, int iMaxRecords)
		{
			var aRetVal           = new ArticleList();

			try
			{
				if (null != GetLoggedInUser(m_sLoginString).Rights.KnowledgeBaseRead)
				{
					maAccessObj_.Clear();
					// Blobs are left out of the listing; GetBinaryDataOut turns them back on for
					// its own select.
					maAccessObj_.SkipBlobs = true;

					// A null or empty search sets no filters after Clear.
					if (null != sSearchString && 0 < sSearchString.Length)
					{
						var oSearch = new ArticleSearchString(m_pMaHost, m_sLoginString, sSearchString);

						oSearch.SetFilters(ref maAccessObj_);
					}

					// If Select finds nothing, event code 2007 yields the empty list and any other
					// code raises MxMaAccessReadException with the host's description.
					if (maAccessObj_.Select(iMaxRecords))
					{
						do
						{
							var article = new Article();

							article.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);
							// Only records that Load accepts are added to the list.
							if (article.Load(maAccessObj_, this))
							{
								aRetVal.Add(article);
							}
						} 
						while (maAccessObj_.GetNext()); 

						maAccessObj_.EndSelect();
					}
					else if (2007 != maAccessObj_.GetLastEventCode())
					{
						throw new MxMaAccessReadException(maAccessObj_.GetLastEventDesc());
					}
				}
				else
				{
					return aRetVal;
				}
			}
			catch (COMException cex)
			{
				throw new MxMaAccessComException(cex.ToString());
			}

// Reads the actual data into the array
			GetBinaryDataOut(aRetVal);

			return aRetVal;
		}

		public ArticleList ReadList(string sSearchString)
		{
			return ReadList(sSearchString, 0);
		}

		public ArticleList ReadList()
		{
			return ReadList("", 0);
		}

		/// <summary>
		/// Save fills the cleared record from the article, with true for a new record; only if it
		/// succeeds is file data attached and the record inserted, then Load reads the inserted
		/// record back into the article.
		/// </summary>
		public void Insert(Article pArticle, string sFilename, System.IO.MemoryStream pData)
		{
			try
			{

				bool bNewKey = false;

				maAccessObj_.Clear();

				if (pArticle.Save(maAccessObj_, true, ref bNewKey))
				{
					// Store object data
					SetBinaryData(sFilename, pData);

					if (!maAccessObj_.Insert())
					{
						throw new MxMaAccessInsertException(maAccessObj_.GetLastEventDesc());
					}

					pArticle.Load(maAccessObj_, this);
				}
				else
				{
					throw new MxSaveObjectPropsException();
				}
			}
			catch (COMException cex)
			{
				throw new MxMaAccessComException(cex.ToString());
			}
		}

		public void Insert(Article pArticle)
		{
			// An empty stream makes SetBinaryData store nothing, so the article is inserted
			// without file data.
			Insert(pArticle, "", new System.IO.MemoryStream());
		}

		public void Insert(Article pArticle, string sFilename, byte[] pArray)
		{
			Insert(pArticle, sFilename, new System.IO.MemoryStream(pArray));
		}

		/// <summary>
		/// The record is reselected by the article's keys. It is written only when Save
		/// reports bNewKey; otherwise Update returns without writing and without an error.
		/// </summary>
		public void Update(Article pArticle)
		{
			try
			{
				bool bNewKey = false;

				maAccessObj_.Clear();
					
				pArticle.FilterDocument(ref maAccessObj_);

				if (maAccessObj_.Select(1))
				{
					if (pArticle.Save(maAccessObj_, false, ref bNewKey))
					{
						if (bNewKey)
						{
							// The logged-in user's key string replaces Modified_By_Id only when
							// the two differ.
							string sSalespersonID = GetLoggedInUser(m_sLoginString).m_key.ToString();
							
							if (0 != sSalespersonID.CompareTo(maAccessObj_.Modified_By_Id))
							{
								maAccessObj_.Modified_By_Id = sSalespersonID;
							}

							if (!maAccessObj_.Update())
							{
								throw new MxMaAccessUpdateException(maAccessObj_.GetLastEventDesc());
							}

							pArticle.Load(maAccessObj_, this);
						}
					}
					else
					{
						throw new MxSaveObjectPropsException();
					}

					maAccessObj_.EndSelect();
				}
				else
				{
					throw new MxFindObjectException();
				}
			}
			catch (COMException cex)
			{
				throw new MxMaAccessComException(cex.ToString());
			}
		}

		/// <summary>
		/// Selects the record for sKey and has the host write its file under sPath, returning the
		/// host's out value as a string. A false result or a null value raises
		/// MxSupportedDocumentTypeException after EndSelect; no matching record raises
		/// MxFindObjectException.
		/// </summary>
		public string Download(string sKey, string sPath)
		{
			object sMaResult = null;

			try
			{
				var sRetVal = "";

				maAccessObj_.Clear();
				Article.SetDocumentFilter(ref maAccessObj_, sKey);
				if (maAccessObj_.Select(1))
				{
					sMaResult = new object();
					if (!maAccessObj_.Download(sPath, out sMaResult))
					{
						maAccessObj_.EndSelect();
						throw new MxSupportedDocumentTypeException();
					}
					maAccessObj_.EndSelect();

					if (null == sMaResult)
					{
						throw new MxSupportedDocumentTypeException();
					}
					sRetVal = sMaResult.ToString();
				}
				else
				{
					throw new MxFindObjectException();
				}
				return sRetVal;
				
			}
			catch (COMException cex)
			{
				throw new MxMaAccessComException(cex.ToString());
			}
		}

		public string Download(Article pArticle, string sPath)
		{
			var sKey = pArticle.m_key.ToString();
			return Download(sKey, sPath);
		}

		/// <summary>
		/// SkipBlobs is set false so the selected record carries its data. Only a byte[] Data fills
		/// binaryData and returns Size; otherwise binaryData is unchanged and 0 is returned.
		/// </summary>
		public int DownloadBytes(string sKey, ref byte[] binaryData)
		{
			var iRetVal = 0;

			maAccessObj_.Clear();
			maAccessObj_.SkipBlobs = false;
			Article.SetDocumentFilter(ref maAccessObj_, sKey);
			if (maAccessObj_.Select(1))
			{
				// Get the object.
				object _data = maAccessObj_.Data;

				if (_data.GetType().Equals(typeof(byte[])))
				{
					binaryData = (byte[])_data;

					iRetVal = maAccessObj_.Size;
				}

				maAccessObj_.EndSelect();
			}
			else
			{
				throw new MxFindObjectException();
			}
			return iRetVal;
		}

		/// <summary>
		/// Update runs even when SetBinaryData stores nothing, for an empty stream or a filename
		/// without a usable extension.
		/// </summary>
		public void SetData(string sKey, string sFilename, System.IO.MemoryStream pData)
		{
			try
			{
				maAccessObj_.Clear();
				
				string sObjectKey = sKey;
				Article.SetDocumentFilter(ref maAccessObj_, sObjectKey);
				
				if (maAccessObj_.Select(1))
				{
					SetBinaryData(sFilename, pData);

					if (!maAccessObj_.Update())
					{
						throw new MxMaAccessUpdateException(maAccessObj_.GetLastEventDesc());
					}

					maAccessObj_.EndSelect();
				}
				else
				{
					throw new MxFindObjectException();
				}
			}
			catch (COMException cex)
			{
				throw new MxMaAccessComException(cex.ToString());
			}
		}

		public void SetData(string sKey, string sFilename, byte[] pArray)
		{
			SetData(sKey, sFilename, new System.IO.MemoryStream(pArray));
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsFullTextSearchingSupported()
		{
			return IsFullTextSearchingSupportedForCode(1);
		}

		/// <summary>
		/// A key that MxKey does not mark as one for the documents table raises MxKeyTypeException
		/// before the COM object is touched; the MxKey is disposed right after the check.
		/// </summary>
		public void Delete(string sKey)
		{
			try
			{
				var bKeyAccepted = false;

				using (var key = new MxKey(sKey))
				{
					bKeyAccepted = key.IsForObject(ms_arabAbTable);
				}

				if (!bKeyAccepted)
				{
					throw new MxKeyTypeException(sKey);
				}

				maAccessObj_.Clear();
				Article.SetDocumentFilter(ref maAccessObj_, sKey);

				if (maAccessObj_.Select(1))
				{
					if (!maAccessObj_.Delete())
					{
						throw new MxMaAccessDeleteException();
					}
				}
				else
				{
					throw new MxFindObjectException();
				}
			}
			catch (COMException cex)
			{
				throw new MxMaAccessComException(cex.ToString());
			}
		}

		public void Delete(Article pArticle)
		{
			try
			{
				maAccessObj_.Clear();
				pArticle.FilterDocument(ref maAccessObj_);

				if (maAccessObj_.Select(1))
				{
					if (!maAccessObj_.Delete())
					{
						throw new MxMaAccessDeleteException();
					}
				}
				else
				{
					throw new MxFindObjectException();
				}
			}
			catch (COMException cex)
			{
				throw new MxMaAccessComException(cex.ToString());
			}
		}

		/// <summary>
		/// Sets no filters itself: it reports through the ref flags the user's approver right and
		/// whether the article has no owner or is owned by the logged-in user, compared as key
		/// strings. For example, an empty Owner value gives hasOwnerFilters true for any user.
		/// </summary>
		internal void SetOwnerAndPrivacyFilters(Article pArticle, ref bool hasOwnerFilters, ref bool isKnowledgeApprover)
		{
			var current = GetLoggedInUser(m_sLoginString);

			isKnowledgeApprover = current.Rights.KnowledgeBaseApprover.Value;

			var ownerString = pArticle.Owner.m_sValue;

			hasOwnerFilters = (0 == current.m_key.ToString().CompareTo(ownerString))
				|| (0 == pArticle.Owner.m_sValue.Length);
		}

		/// <summary>
		/// Stores nothing for an empty stream. Otherwise the filename needs at least three
		/// characters, a last dot not at index 0 and at least one character after it; "a.zip" gives
		/// iTypePos 1 and sType ".zip", dot included, while "ab." is skipped. Size and Extension
		/// are written only when they differ, Extension compared ignoring case.
		/// </summary>
		private void SetBinaryData(string sFilename, System.IO.MemoryStream pData)
		{
			var iSize = (int)pData.Length;

			if (0 < iSize)
			{
				var iTypePos = sFilename.LastIndexOf(".");

				if (3 <= sFilename.Length && 1 <= iTypePos && 1 < (sFilename.Length - iTypePos))
				{
					var sType = sFilename.Substring(iTypePos, sFilename.Length - iTypePos);
					
					// Store object data
					maAccessObj_.Data = pData.ToArray();

					if (maAccessObj_.Size != iSize)
					{
						maAccessObj_.Size = iSize;
					}

					if (0 != maAccessObj_.Extension.ToUpper().CompareTo(sType.ToUpper()))
					{
						maAccessObj_.Extension = sType;
					}
				}
			}
		}

		// Gets the rest of the data from the data field.
		private void GetBinaryDataOut(ArticleList pArticle)
		{
			// Second pass that loads file data only for articles whose extension is "ZIP", with or
			// without its leading dot, in any case. All their record ids are set inside one
			// subfilter so that a single Select returns them.
			var ids = new ArrayList();

			foreach (Article _article in pArticle)
			{
				if (_article.Extension.ToString().TrimStart('.').ToUpper().CompareTo("ZIP") == 0)
				{
					// insert into the ids
					ids.Add(_article.RecordId.ToString());
				}
			}

			if (0 < ids.Count)
			{
				try
				{
					maAccessObj_.Clear();
					maAccessObj_.SkipBlobs = false;
					maAccessObj_.SubFilterStart(false, false);
					foreach(var id in ids)
					{
						maAccessObj_.Record_Id = int.Parse(id.ToString());
					}
					maAccessObj_.SubFilterEnd();
				
					if (maAccessObj_.Select(0))
					{
						do
						{
							// Each returned record is matched to its article by record id with a
							// linear scan, and the scan stops at the first match.
							foreach(Article a in pArticle)
							{
								if (a.RecordId.m_iValue == maAccessObj_.Record_Id)
								{
									// Data is read as a generic Array and each element goes
									// through Convert.ToByte, which throws OverflowException for
									// values outside 0 to 255.
									var arr = maAccessObj_.Data as System.Array;
									var data = new byte[arr.Length];
									for (var i=0; i<arr.Length; i++)
									{
										data[i] = Convert.ToByte(arr.GetValue(i));
									}
											
									// The bytes become the article's Data string through
									// Encoding.Default, so the text depends on the process's
									// default encoding.
									var encoding = Encoding.Default;
									a.Data.m_sValue = encoding.GetString(data);
				
									break;
								}
							}
						} 
						while ( maAccessObj_.GetNext() ); 
				
						maAccessObj_.EndSelect(); 
					}
					else if (2007 != maAccessObj_.GetLastEventCode())
					{
						throw new MxMaAccessReadException(maAccessObj_.GetLastEventDesc());
					}
				}
				catch (COMException cex)
				{
					throw new MxMaAccessComException(cex.ToString());
				}
			}
		}
			
		#endregion
	}
}
