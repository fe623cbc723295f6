/*
 * Sends one file to the browser. The source is chosen from the query string in a fixed order:
 * file, then sessionKey with attachmentIndx, then dataKey with dataFileName, then kbKey,
 * documentKey and compLibKey. Each source loads its bytes (an email attachment from the session,
 * raw bytes from the session, a knowledge-base article, a library document or a company-library
 * entry) and hands them to DownloadHelper with a file name and MIME type from the extension.
 * Response.End then stops page rendering. Any other exception prints a localized download error
 * followed by the exception message.
 */
using System;
using System.IO;
using System.Linq;
using System.Web.UI.HtmlControls;
using Valraria.Data;
using Valraria.Web;

namespace Valraria.Wireless
{
	/// <summary>
	/// Summary description for Content_DownloadFile.
	/// </summary>
	public class Content_DownloadFile : MaxWirelessPage
	{
		protected HtmlHead Head1;
		protected HtmlForm form1;

		/// <summary>
		/// Handles the Page Load event.
		/// </summary>
		protected void Page_Load(object sender, System.EventArgs e)
		{
            try
            {
                // Clears buffered output so the file bytes are not mixed with page markup already
                // written.
                Response.Clear();
                Page.Title = string.Format("Valraria Mobile Access");
				// Forcing happens only for the exact lowercase value "yes".
				bool bForce = (Request.QueryString["force"] == "yes");


                // A file parameter takes priority over all the other parameters; they are read
                // only when it is absent.
                string file = Request.QueryString["file"];
                //handle radio gateway request with file
                if (file != null)
                {
                    // Replaces the escaped tokens with their characters, for example "ax3d;b"
                    // becomes "a=b" and "x26;" becomes "&".
                    file = file.Replace("x27;", "'").Replace("x3d;", "=").Replace("x22;", "\"").Replace("x26;", "&");

                    DownloadHelper.Download(file, bForce, this);


                }
                else
                {
					string sessionKey = Request.QueryString["sessionKey"];
					string dataKey = Request.QueryString["dataKey"];
					string dataFileName = Request.QueryString["dataFileName"];
					string KnowKey = Request.QueryString["kbKey"];
					string documentKey = Request.QueryString["documentKey"];
					string compLibKey = Request.QueryString["compLibKey"];

					//handle download email attachment
					if(sessionKey != null)
					{
						string attachmentIndx = Request.QueryString["attachmentIndx"];
						if (attachmentIndx != null)
						{
							// The email must already be stored in the session under "Message" plus
							// the session key; if it is not, nothing is sent and the empty
							// response is ended. A non-numeric index makes int.Parse throw, and
							// the outer catch reports it.
							if (Session["Message" + sessionKey] != null)
							{
								DownloadEmailAttachment(sessionKey, int.Parse(attachmentIndx));
							}
						}
					}
					//handle download other attachment
					else if (dataKey != null && dataFileName != null)
					{
						// The bytes must already be in the session under dataKey; both dataKey and
						// dataFileName must be present for this branch.
						if (Session[dataKey] != null)
						{
							DownloadOtherAttachment(dataFileName, dataKey);
						}
					}
					//handle Knowledge
					else if (KnowKey != null)
					{
						DownloadKnowledgeBase(KnowKey);
					}
					//handle Document key
					else if (documentKey != null)
					{
						DownloadDocument(documentKey);
					}
					else if (compLibKey != null)
					{
						DownloadCompLibDocument(compLibKey);
					}					
                }//end else if(file != null)
                // Response.End raises ThreadAbortException to stop the request; the empty catch
                // below lets that happen without showing the error message.
                Response.End();
                
            }
            
			catch(System.Threading.ThreadAbortException) { }
			catch (Exception ex)
			{	
                // Writes the localized error followed by the exception text into the cleared
                // response.
                RenvaZa.StrResourceMgr strMgr = (RenvaZa.StrResourceMgr)(Session["StringResourceManager"]);
				Response.Write("<br><br><b style=\"font-size:15px;\">" + strMgr.GetString(-1, "MSG_ErrorDocumentDownload", true) + " " + ex.Message + "</b>");
			}
		}

		/// <summary>
		/// Downloads the email attachment.
		/// </summary>
		/// <param name="sessionKey"></param>
		/// <param name="attachmentIndx"></param>
		private void DownloadEmailAttachment(string sessionKey, int attachmentIndx)
		{
			Email email = (Email)Session["Message" + sessionKey];
			// Only the upper bound of the index is checked; an index at or past the attachment
			// count sends nothing.
			if (email.Attachments.Count > attachmentIndx)
			{
				Attachment attach = email.Attachments[attachmentIndx];
				byte[] data = new byte[attach.Data.Length];
				attach.Data.Read(data, 0, (int)attach.Data.Length);

				// Fixing Ticket# 234434
				// If Message/RFC822 with no headers, the Dart will not show the Body in
				// Email.Attachments[0].Data, rather in Email.Bytes, so check here and copy the
				// content.
				bool isEmpty = data.All(B => B == 0);
				// Enumerable.All returns true for an empty buffer as well as for one of all zero
				// bytes; in both cases the stream is rewound to position 0 and read again into the
				// same buffer.
				if (isEmpty)
				{
					attach.Data.Seek(0, System.IO.SeekOrigin.Begin);
					attach.Data.Read(data, 0, (int)attach.Data.Length);
					attach.Data.Flush();
				}

				string fileExtension = "";
				// The extension starts at the first dot, so "report.v2.pdf" gives ".v2.pdf" for
				// the MIME lookup.
				int indxP = attach.Filename.Value.IndexOf('.');
				if (indxP >= 0)
				{
					fileExtension = attach.Filename.Value.Substring(indxP);
				}
				string mimeType = DownloadHelper.GetMimeType(fileExtension);
				DownloadHelper.DownloadInMemory(attach.Filename.Value, mimeType, (int)attach.Data.Length, data);
			}
        }

        /// <summary>
        /// Downloads the attachment.
        /// </summary>
        /// <param name="filename">The filename.</param>
        /// <param name="dataKey">The data key.</param>
        private void DownloadOtherAttachment(string filename, string dataKey)
        {
            byte[] data = (byte[])Session[dataKey];
            // The bytes are removed from the session as soon as they are taken, so each stored
            // payload can be downloaded only once.
            Session.Remove(dataKey);

            string fileExtension = "";
            int indxP = filename.IndexOf('.');
            if (indxP >= 0)
            {
                fileExtension = filename.Substring(indxP);
            }
            string mimeType = DownloadHelper.GetMimeType(fileExtension);
            DownloadHelper.DownloadInMemory(filename, "", data.Length, data);
        }
		
		/// <summary>
		/// Downloads the knowledge base.
		/// </summary>
		/// <param name="key">The key.</param>
		private void DownloadKnowledgeBase(string key)
		{
			try 
			{
                string loginString = Session["loginString"].ToString();
                AddressBookMaster AbMaster = ValrariaSession.AbMaster;

                ArticleAccess articleAccess = AbMaster.CreateArticleAccess(loginString);
                ArticleList articles = articleAccess.ReadList(Search.KEY(key));
				if (articles.Count > 0)
				{
					// The buffer is sized from the article's recorded DocumentBytes, and the file
					// is sent only when the downloaded count reaches at least that size; a short
					// read sends nothing.
					byte[] data = new byte[articles[0].DocumentBytes.Value];
					int count = articleAccess.DownloadBytes(key, ref data);
					// The download name is the trimmed article name with the stored extension
					// appended, for example "Guide" plus ".pdf".
					if (count >= articles[0].DocumentBytes.Value) 
					{
						string fileName = articles[0].Name.Value.Trim();
						string fileExtension = articles[0].Extension.Value;
						string mimeType = DownloadHelper.GetMimeType(fileExtension);
						DownloadHelper.DownloadInMemory(fileName + fileExtension, mimeType, count, data);
					}
				}
			}
			catch (Exception ex) 
			{
                RenvaZa.StrResourceMgr strMgr = (RenvaZa.StrResourceMgr)(Session["StringResourceManager"]);
				Response.Write("<br><br><b style=\"font-size:15px;\">" + strMgr.GetString(-1, "MSG_ErrorDocumentDownload", true) + " " + ex.Message + "</b>");
			}
		}

		/// <summary>
		/// Downloads the document.
		/// </summary>
		/// <param name="key">The key.</param>
		private void DownloadDocument(string key)
		{
			try 
			{
                string loginString = Session["loginString"].ToString();
                AddressBookMaster AbMaster = ValrariaSession.AbMaster;

                DocumentAccess documentAccess = AbMaster.CreateDocumentAccess(loginString);
                DocumentList docs = documentAccess.ReadList(Search.KEY(key));

                if (docs.Count > 0)
                {
                    Document document = docs[0];
                    // Documents that are not web pages are read straight into memory; web pages
                    // are first written to a temp folder and then read back from disk.
                    if (document.Type.Value != (int)LibraryDataType.CLib_DocType_WebPage)
                    {
                        byte[] data = new byte[document.DocumentBytes.Value];
                        int count = documentAccess.DownloadBytes(document, ref data);
                        if (count >= document.DocumentBytes.Value)
                        {
                            DownloadHelper.DownloadInMemory(document, data);
                        }
                    }
                    else
                    {
                        string downloadFolder = SessionManagement.GetTempFolder(Session, this);
                        string downloadedPath = documentAccess.Download(key, downloadFolder);
                        // The file name is the text after the last backslash and the extension the
                        // text after the last dot, for example "...\page.htm" gives "page.htm" and
                        // ".htm".
                        int indx = downloadedPath.LastIndexOf('\\');
                        string fileName = downloadedPath;
                        if (indx >= 0)
                        {
                            fileName = downloadedPath.Substring(indx + 1);
                        }
                        string fileExtension = "";
                        indx = fileName.LastIndexOf('.');
                        if (indx >= 0)
                        {
                            fileExtension = fileName.Substring(indx);
                        }

                        // The temp file is read in one call, closed and deleted before sending,
                        // and it is sent only when the bytes read equal the file length.
                        FileStream file = File.OpenRead(downloadedPath);
                        int fileSize = (int)file.Length;
                        byte[] data = new byte[fileSize];
                        int actualSize = file.Read(data, 0, fileSize);
                        file.Close();
                        File.Delete(downloadedPath);

                        if (actualSize == fileSize)
                        {
                            string mimeType = DownloadHelper.GetMimeType(fileExtension);
                            DownloadHelper.DownloadInMemory(fileName, mimeType, fileSize, data);
                        }
                    }
                }
			}
			catch(System.Threading.ThreadAbortException) { }
			catch (Exception ex) 
			{
                RenvaZa.StrResourceMgr strMgr = (RenvaZa.StrResourceMgr)(Session["StringResourceManager"]);
				Response.Write("<br><br><b style=\"font-size:15px;\">" + strMgr.GetString(-1, "MSG_ErrorDocumentDownload", true) + " " + ex.Message + "</b>");
			}
		}

		/// <summary>
		/// Downloads the comp lib document.
		/// </summary>
		/// <param name="key">The key.</param>
		private void DownloadCompLibDocument(string key)
		{
			// Trailing key-delimiter characters are trimmed so the same bare key can be wrapped by
			// MakeKEY for the document search and passed as-is to the company-library lookup.
			string sKEY = key.TrimEnd(MxSearchString.KEY_DELIMINATOR.ToCharArray());

            AddressBookMaster AbMaster = ValrariaSession.AbMaster;
            RenvaZa.StrResourceMgr m_StrMgr = (RenvaZa.StrResourceMgr)(Session["StringResourceManager"]);
            DocumentAccess documentAccess = AbMaster.CreateDocumentAccess(LoginString);
            CompanyLibAccess companyLibAccess = AbMaster.CreateCompanyLibAccess(LoginString);

            DocumentList docs = documentAccess.ReadList(Valraria.Data.MxSearchString.MakeKEY(sKEY));
            CompanyLibDocInfo oDocInfo = companyLibAccess.ReadDocumentInfo(sKEY);

			// Both the document record and the company-library info must exist; otherwise a
			// localized "not found" message is written.
			if (docs.Count > 0 && oDocInfo != null)
			{
				CompanyLibInfo oCOLibInfo = oDocInfo;

				if (docs[0].IsAHyperlink.Value == 1)
				{
					String sHyperLinkUrl = docs[0].NoteText.Value;
					if(sHyperLinkUrl.Trim().Length>0)
					{
						if(!sHyperLinkUrl.StartsWith("http://") && !sHyperLinkUrl.StartsWith("https://")) sHyperLinkUrl = "http://" + sHyperLinkUrl;
						Response.Redirect(sHyperLinkUrl);
					}
				}
				else
				{
					Document document = docs[0];
					try
					{
						//using noteText as blog text
                        if (oCOLibInfo.m_DataType == Valraria.Data.LibraryDataType.DataTypeBlog)
                        {
                            // A blog entry's note text is UTF-8 encoded and sent as an in-memory
                            // file named after the entry with a ".html" extension.
                            string blogText = companyLibAccess.ReadDocumentNote(sKEY);

                            // Convert the string into byte[].
                            byte[] dataB = new System.Text.UTF8Encoding(true).GetBytes(blogText);

                            // get the information we need
                            int fileSize = dataB.Length;
                            string fileName = oCOLibInfo.Name.Value.Trim();
                            string fileExtension = ".html";
                            string mimeType = DownloadHelper.GetMimeType(fileExtension);

                            // ok...download the Blog in its memory
                            DownloadHelper.DownloadInMemory(fileName + fileExtension, mimeType, fileSize, dataB);
						}
						else if (oCOLibInfo.m_DataType == Valraria.Data.LibraryDataType.DataTypeDocument)
						{
							if (document.Type.Value != (int)LibraryDataType.CLib_DocType_WebPage)
							{
								try
								{
                                    byte[] data = new byte[document.DocumentBytes.Value];
									int count = documentAccess.DownloadBytes(document, ref data);
									if (count >= document.DocumentBytes.Value)
									{
										DownloadHelper.DownloadInMemory(document, data);
									}
								}
								catch (Exception)
								{
									throw;
								}
							}
							else
							{
								try
								{
									string downloadFolder = SessionManagement.GetTempFolder(Session, this);
                                    string downloadedPath = documentAccess.Download(sKEY, downloadFolder);
									int indx = downloadedPath.LastIndexOf('\\');
									string fileName = downloadedPath;
									if (indx >= 0)
									{
										fileName = downloadedPath.Substring(indx + 1);
									}
									string fileExtension = "";
									indx = fileName.LastIndexOf('.');
									if (indx >= 0)
									{
										fileExtension = fileName.Substring(indx);
									}

									FileStream file = File.OpenRead(downloadedPath);
									int fileSize = (int)file.Length;
									byte[] data = new byte[fileSize];
									int actualSize = file.Read(data, 0, fileSize);
									file.Close();
									File.Delete(downloadedPath);

									if (actualSize == fileSize)
									{
										string mimeType = DownloadHelper.GetMimeType(fileExtension);
										DownloadHelper.DownloadInMemory(fileName, mimeType, fileSize, data);
									}
								}
								catch 
								{
									throw;
								}
							}
						}
						// Reached for every data type, including types that are neither blog nor
						// document and therefore send nothing. Its ThreadAbortException passes the
						// typed catches below and ends in Page_Load's empty catch.
						Response.End();
					}
					catch(MxKeyTypeException)
					{
						// Each of these three library exceptions is turned into a localized
						// message instead of reaching the generic handler in Page_Load.
						Response.Write("<br><br><b style=\"font-size:15px;\">" + m_StrMgr.GetString(-1, "MSG_DOC_DOWNLOAD_TYPE_NOT_SUPPORTED", true) + "</b>");
					}
					catch(MxSupportedDocumentTypeException)
					{
						Response.Write("<br><br><b style=\"font-size:15px;\">" + m_StrMgr.GetString(-1, "MSG_DOC_DOWNLOAD_TYPE_NOT_SUPPORTED", true) + "</b>");
					}
					catch(MxAppointmentLinkFromPersonalException)
					{
						Response.Write("<br><br><b style=\"font-size:15px;\">" + m_StrMgr.GetString(-1, "MSG_LINKED_DOC_DOWNLOAD_NOT_SUPPORTED", true) + "</b>");
					}
				} 
			}
			else
			{
				Response.Write("<br><br><b style=\"font-size:15px;\">" + m_StrMgr.GetString(-1, "MSG_DOC_DOWNLOAD_DOC_NOT_FOUND", true) + "</b>");
			}
		}
	}
}
