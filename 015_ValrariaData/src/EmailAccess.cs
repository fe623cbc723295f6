using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using BridaTix;

namespace Valraria.Data
{
	/// <summary>
	/// Outgoing e-mails: each inserted row is queued by the server for sending. One IEmail COM
	/// cursor (m_pEmail) is reused by every call.
	/// </summary>
	public class EmailAccess : MxAbAccess
	{
		internal IEmail m_pEmail;

		/// <summary>
		/// If initialisation throws, the base class is disposed before the exception leaves the
		/// constructor, so a half-built instance does not keep COM resources.
		/// </summary>
		public EmailAccess(IMaHost pMaHost, string sLoginString)
		{
			bool bConstructed = false;
			try
			{
				this.InitAbFields(ref pMaHost, sLoginString);
				this.m_pEmail = pMaHost.CreateObject("Email", sLoginString) as IEmail;
				bConstructed = true;
			}
			finally
			{
				if (!bConstructed)
				{
					base.Dispose(true);
				}
			}
		}

		/// <summary>The best e-mail address of the entry <paramref name="sParentKey"/> names (UdfAccess.GetBestEmailAddress).</summary>
		public string GetBestEmailAddress(string sParentKey, bool bCheckAll, bool bInherit)
		{
			using (UdfAccess udfAccess = new UdfAccess(m_pMaHost, m_sLoginString))
			{
				return udfAccess.GetBestEmailAddress(sParentKey, bCheckAll, bInherit);
			}
		}

		/// <summary>Queues an e-mail: its fields are written as a new row.</summary>
		public void Insert(Email pEmail)
		{
			try
			{
				m_pEmail.Clear();
				bool bUnequal = false;
				if (!pEmail.Object2Interface(m_pEmail, true, ref bUnequal))
				{
					throw new MxSaveObjectPropsException();
				}
				if (!m_pEmail.Insert())
				{
					throw new MxMaAccessInsertException();
				}
			}
			catch (COMException exception)
			{
				throw new MxMaAccessComException(exception.ToString());
			}
		}

		/// <summary>True when the signed-in user has an e-mail address to send from.</summary>
		public bool IsEmailAddressDefinedForLoggedInUser()
		{
			User loggedInUser = GetLoggedInUser(m_sLoginString);
			return loggedInUser != null && 0 < loggedInUser.Details.EmailAddress.m_sValue.Trim().Length;
		}

		// The signed-in user's full record: the preferences (signature, logging) are not in the light one.
		private User ReadLoggedInUserWithPreferences()
		{
			using (UserAccess userAccess = new UserAccess(m_pMaHost, m_sLoginString))
			{
				return userAccess.ReadLoggedInUser();
			}
		}

		/// <summary>The signed-in user's automatic e-mail signature; "" when it is switched off or empty.</summary>
		public string GetEmailSignatureText()
		{
			User user = ReadLoggedInUserWithPreferences();
			if (user.HiddenFields.Email_No_Auto_Signature != 0 || user.HiddenFields.Email_Auto_Signature == null)
			{
				return "";
			}
			return user.HiddenFields.Email_Auto_Signature;
		}

		/// <summary>True when the signed-in user logs sent e-mails as notes.</summary>
		public bool IsEmailLoggingNoteDefinedForLoggedInUser()
		{
			return ReadLoggedInUserWithPreferences().Logging.EmailToNote.Value;
		}

		/// <summary>True when the signed-in user logs sent e-mails in the journal.</summary>
		public bool IsEmailLoggingJournalDefinedForLoggedInUser()
		{
			return ReadLoggedInUserWithPreferences().Logging.EmailToJournal.Value;
		}

		private static string JoinAddresses(ArrayList addresses)
		{
			List<string> parts = new List<string>();
			if (addresses != null)
			{
				foreach (object address in addresses)
				{
					string sAddress = Convert.ToString(address).Trim();
					if (sAddress.Length > 0)
						parts.Add(sAddress);
				}
			}
			return string.Join(";", parts.ToArray());
		}

		/// <summary>
		/// Queues an e-mail from the signed-in user to the given addresses, with its attachments and
		/// importance (Email.PriorityLow to PriorityHigh); sIncludeData, when given, follows the body.
		/// bHtml sends the body as HTML; bSendSeparately queues one e-mail per To address (the Cc and
		/// Bcc addresses go with each).
		/// </summary>
		public void SendTextEmail(ArrayList alTo, ArrayList alCc, ArrayList alBcc, string sSubject, string sBody, AttachmentList attachments, int iImportance, [MarshalAs(UnmanagedType.U1)] bool bHtml, string sIncludeData, [MarshalAs(UnmanagedType.U1)] bool bSendSeparately)
		{
			User user = GetLoggedInUser(m_sLoginString);
			string sFrom = "";
			Email.AddToEmailAddressString(ref sFrom, user.DisplayName, user.Details.EmailAddress.m_sValue);
			string sText = string.IsNullOrEmpty(sIncludeData) ? sBody : sBody + "\r\n" + sIncludeData;
			List<string> recipients = new List<string>();
			if (bSendSeparately && alTo != null)
			{
				foreach (object address in alTo)
					recipients.Add(Convert.ToString(address));
			}
			else
			{
				recipients.Add(JoinAddresses(alTo));
			}
			foreach (string sTo in recipients)
			{
				Email email = new Email();
				email.From.Value = sFrom;
				email.To.Value = sTo;
				email.Cc.Value = JoinAddresses(alCc);
				email.Bcc.Value = JoinAddresses(alBcc);
				email.Subject.Value = sSubject ?? "";
				email.Body.Value = sText ?? "";
				email.Priority.Value = iImportance;
				email.Type.Value = bHtml ? Email.TypeHtml : Email.TypeText;
				if (attachments != null)
					email.Attachments = attachments;
				Insert(email);
			}
		}

		/// <summary>
		/// Logs a sent e-mail as a note of the record sParentKey names: its addresses and subject,
		/// the body when bIncludeBody is set, the user's own note text, and whether a copy was saved
		/// as a document.
		/// </summary>
		public void InsertEmailNote(string sParentKey, string sTo, string sCc, string sBcc, string sSubject, string sBody, [MarshalAs(UnmanagedType.U1)] bool bIncludeBody, string sNote, [MarshalAs(UnmanagedType.U1)] bool bSavedAsDocument)
		{
			System.Text.StringBuilder text = new System.Text.StringBuilder();
			text.Append("To: ").Append(sTo).Append("\r\n");
			if (!string.IsNullOrEmpty(sCc))
				text.Append("Cc: ").Append(sCc).Append("\r\n");
			if (!string.IsNullOrEmpty(sBcc))
				text.Append("Bcc: ").Append(sBcc).Append("\r\n");
			text.Append("Subject: ").Append(sSubject).Append("\r\n");
			if (bSavedAsDocument)
				text.Append("A copy of the e-mail is saved in the documents.\r\n");
			if (!string.IsNullOrEmpty(sNote))
				text.Append("\r\n").Append(sNote).Append("\r\n");
			if (bIncludeBody && !string.IsNullOrEmpty(sBody))
				text.Append("\r\n").Append(sBody);
			using (NoteAccess noteAccess = new NoteAccess(m_pMaHost, m_sLoginString))
			{
				noteAccess.InsertJournalNote(sParentKey, (Note.JournalType)EInteractionType.InternalNote, text.ToString());
			}
		}

		/// <summary>
		/// Saves a sent e-mail as a document of the record sParentKey names (ReadEmailFromDocument
		/// reads it back): named sDocName, dated dtDate, with the given owner and category;
		/// bWriteNote also logs it as a note (InsertEmailNote).
		/// </summary>
		public void SaveEmailAsDocument(string sParentKey, DateTime dtDate, string sFrom, string sTo, string sCc, string sBcc, string sSubject, string sBody, [MarshalAs(UnmanagedType.U1)] bool bHtml, AttachmentList attachments, int iImportance, string sDocName, string sOwner, string sCategory, [MarshalAs(UnmanagedType.U1)] bool bWriteNote)
		{
			MemoryStream stream = new MemoryStream();
			using (System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(stream))
			{
				writer.WriteStartElement("Email");
				writer.WriteElementString("From", sFrom ?? "");
				writer.WriteElementString("To", sTo ?? "");
				writer.WriteElementString("CC", sCc ?? "");
				writer.WriteElementString("BCC", sBcc ?? "");
				writer.WriteElementString("Subject", sSubject ?? "");
				writer.WriteElementString("Body", sBody ?? "");
				writer.WriteElementString("EmailDate", dtDate.ToString("yyyy-MM-dd HH:mm", System.Globalization.CultureInfo.InvariantCulture));
				writer.WriteElementString("BodyIsHTML", bHtml ? "true" : "false");
				writer.WriteElementString("Priority", iImportance.ToString(System.Globalization.CultureInfo.InvariantCulture));
				writer.WriteStartElement("Attachments");
				if (attachments != null)
				{
					foreach (Attachment attachment in attachments)
					{
						byte[] data = attachment.Data == null ? new byte[0] : attachment.Data.ToArray();
						writer.WriteStartElement("Attachment");
						writer.WriteElementString("DisplayName", attachment.Filename.m_sValue);
						writer.WriteElementString("CID", attachment.CID.m_sValue);
						writer.WriteStartElement("Data");
						writer.WriteBase64(data, 0, data.Length);
						writer.WriteEndElement();
						writer.WriteEndElement();
					}
				}
				writer.WriteEndElement();
				writer.WriteEndElement();
			}
			string sName = sDocName ?? "";
			Document document = new Document(sParentKey);
			document.Description.m_sValue = sName.Length > 128 ? sName.Substring(0, 128) : sName;
			document.LongDescription.m_sValue = sName;
			document.DateTime.ValueNoCheck = dtDate.ToString("yyyy-MM-dd HH:mm", System.Globalization.CultureInfo.InvariantCulture);
			document.Owner.m_sValue = sOwner ?? "";
			document.Category.m_sValue = sCategory ?? "";
			using (DocumentAccess documentAccess = new DocumentAccess(m_pMaHost, m_sLoginString))
			{
				documentAccess.Insert(document);
				documentAccess.SetEmailData(document.Key, stream.ToArray());
			}
			if (bWriteNote)
			{
				InsertEmailNote(sParentKey, sTo, sCc, sBcc, sSubject, sBody, true, "", true);
			}
		}

		/// <summary>The e-mail a document saved by SaveEmailAsDocument holds, with its attachments.</summary>
		public Email ReadEmailFromDocument(Document pDocument)
		{
			byte[] data = null;
			using (DocumentAccess documentAccess = new DocumentAccess(m_pMaHost, m_sLoginString))
			{
				documentAccess.DownloadBytes(pDocument, ref data);
			}
			if (data == null || data.Length == 0)
			{
				throw new MxFindObjectException(pDocument.Key);
			}
			System.Xml.XmlDocument xml = new System.Xml.XmlDocument();
			xml.XmlResolver = null;
			xml.Load(new MemoryStream(data));
			System.Xml.XmlElement root = xml.DocumentElement;
			Func<string, string> text = name => root[name] == null ? "" : root[name].InnerText;
			Email email = new Email();
			email.From.m_sValue = text("From");
			email.To.m_sValue = text("To");
			email.Cc.m_sValue = text("CC");
			email.Bcc.m_sValue = text("BCC");
			email.Subject.m_sValue = text("Subject");
			email.Body.m_sValue = text("Body");
			email.DateTime.ValueNoCheck = text("EmailDate");
			email.Type.m_iValue = text("BodyIsHTML") == "true" ? Email.TypeHtml : Email.TypeText;
			int iPriority;
			email.Priority.m_iValue = int.TryParse(text("Priority"), out iPriority) ? iPriority : Email.PriorityMedium;
			if (root["Attachments"] != null)
			{
				foreach (System.Xml.XmlElement item in root["Attachments"].GetElementsByTagName("Attachment"))
				{
					Attachment attachment = new Attachment();
					attachment.Filename.m_sValue = item["DisplayName"].InnerText;
					attachment.CID.m_sValue = item["CID"].InnerText;
					attachment.Data = new MemoryStream(Convert.FromBase64String(item["Data"].InnerText));
					email.Attachments.Add(attachment);
				}
			}
			return email;
		}

		// The src of each <img> tag of an HTML text (group 2), quoted or not.
		private static readonly Regex ImageSrc = new Regex("(<img\\b[^>]*?\\ssrc\\s*=\\s*)(?:\"([^\"]*)\"|'([^']*)'|([^\\s>]+))", RegexOptions.IgnoreCase);

		/// <summary>
		/// The folder the graphics of e-mail templates are kept in: "Email Templates" under the
		/// configured server path, where the template files themselves are imported from.
		/// </summary>
		internal virtual string GetEmailTemplateGraphicsFolder()
		{
			string sServerPath = new GlobalAccess().GetMaConfigString("", "Global Settings", "Server Path UNC");
			if (sServerPath == null || sServerPath.Length == 0)
			{
				throw new MxException("The server path of the e-mail template graphics is not configured.");
			}
			return Path.Combine(sServerPath, "Email Templates");
		}

		private static string SourceOf(Match m)
		{
			return m.Groups[2].Success ? m.Groups[2].Value : (m.Groups[3].Success ? m.Groups[3].Value : m.Groups[4].Value);
		}

		private static List<string> GetImageSources(string sHTML)
		{
			List<string> sources = new List<string>();
			if (sHTML != null)
			{
				foreach (Match m in ImageSrc.Matches(sHTML))
				{
					sources.Add(SourceOf(m));
				}
			}
			return sources;
		}

		// Gives each <img> tag whose src is in the map the mapped source instead.
		private static string ReplaceImageSources(string sHTML, Dictionary<string, string> map)
		{
			if (map.Count == 0)
			{
				return sHTML;
			}
			return ImageSrc.Replace(sHTML, delegate(Match m)
			{
				string sTo;
				return map.TryGetValue(SourceOf(m), out sTo) ? m.Groups[1].Value + "\"" + sTo + "\"" : m.Value;
			});
		}

		// Stores one graphic in the graphics folder and gives the path that stands in the template
		// for it. With bUniqueName a new name is made, so graphics of other templates are never
		// overwritten; otherwise the graphic keeps its own file name.
		private string StoreTemplateGraphic(string sFolder, string sFileName, byte[] data, bool bUniqueName)
		{
			System.IO.Directory.CreateDirectory(sFolder);
			string sName = Path.GetFileName(sFileName);
			if (bUniqueName || sName.Length == 0)
			{
				sName = Guid.NewGuid().ToString("N") + Path.GetExtension(sName);
			}
			string sPath = Path.Combine(sFolder, sName);
			File.WriteAllBytes(sPath, data);
			return sPath;
		}

		private static bool IsInFolder(string sPath, string sFolder)
		{
			try
			{
				string sDir = Path.GetDirectoryName(Path.GetFullPath(sPath));
				return string.Compare(sDir, Path.GetFullPath(sFolder).TrimEnd(Path.DirectorySeparatorChar), StringComparison.OrdinalIgnoreCase) == 0;
			}
			catch (ArgumentException)
			{
				return false;
			}
			catch (NotSupportedException)
			{
				return false;
			}
		}

		/// <summary>
		/// The graphics an e-mail embeds (attachments its HTML names as "cid:...") are stored in
		/// the graphics folder, and each reference is replaced by the stored graphic's path.
		/// </summary>
		public string UploadEmailTemplateGraphics(string sHTML, Email email, [MarshalAs(UnmanagedType.U1)] bool bUniqueNames)
		{
			if (sHTML == null || email == null || email.Attachments == null || email.Attachments.Count == 0)
			{
				return sHTML;
			}
			string sFolder = null;
			Dictionary<string, string> stored = new Dictionary<string, string>();
			foreach (string src in GetImageSources(sHTML))
			{
				if (!src.StartsWith("cid:", StringComparison.OrdinalIgnoreCase) || stored.ContainsKey(src))
				{
					continue;
				}
				string cid = src.Substring(4);
				foreach (Attachment attachment in email.Attachments)
				{
					if (attachment.Data != null && string.Compare(attachment.CID.m_sValue, cid, true) == 0)
					{
						if (sFolder == null)
						{
							sFolder = GetEmailTemplateGraphicsFolder();
						}
						stored[src] = StoreTemplateGraphic(sFolder, attachment.Filename.m_sValue, attachment.Data.ToArray(), bUniqueNames);
						break;
					}
				}
			}
			return ReplaceImageSources(sHTML, stored);
		}

		/// <summary>
		/// The graphics the user selected for a template (files the HTML names by a path relative
		/// to the application folder) are copied to the graphics folder, and each reference is
		/// replaced by the stored graphic's path. Graphics already in that folder stay as they are.
		/// </summary>
		public string ModifyTemplateHTMLToUploadSelectedAttachments(string sHTML, string applicationFolderPath, [MarshalAs(UnmanagedType.U1)] bool bUniqueNames)
		{
			if (sHTML == null || applicationFolderPath == null || applicationFolderPath.Length == 0)
			{
				return sHTML;
			}
			string sFolder = null;
			Dictionary<string, string> stored = new Dictionary<string, string>();
			foreach (string src in GetImageSources(sHTML))
			{
				if (src.Length == 0 || src.IndexOf(':') >= 0 || Path.IsPathRooted(src) || stored.ContainsKey(src))
				{
					continue;
				}
				string sFile = Path.Combine(applicationFolderPath, Uri.UnescapeDataString(src).Replace('/', Path.DirectorySeparatorChar));
				if (!File.Exists(sFile))
				{
					continue;
				}
				if (sFolder == null)
				{
					sFolder = GetEmailTemplateGraphicsFolder();
				}
				stored[src] = StoreTemplateGraphic(sFolder, sFile, File.ReadAllBytes(sFile), bUniqueNames);
			}
			return ReplaceImageSources(sHTML, stored);
		}

		/// <summary>
		/// Deletes the stored graphics the old HTML of a template uses and the new one no longer
		/// does; files outside the graphics folder are never touched.
		/// </summary>
		public void DeleteUnusedEmailTemplateGraphics(string sOldHTML, string sNewHTML)
		{
			List<string> oldSources = GetImageSources(sOldHTML);
			if (oldSources.Count == 0)
			{
				return;
			}
			List<string> newSources = GetImageSources(sNewHTML);
			string sFolder = GetEmailTemplateGraphicsFolder();
			foreach (string src in oldSources)
			{
				if (!newSources.Contains(src) && IsInFolder(src, sFolder) && File.Exists(src))
				{
					File.Delete(src);
				}
			}
		}

		/// <summary>
		/// Releases the shared COM cursor. The base class is still disposed even if releasing it
		/// throws.
		/// </summary>
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					if (m_pEmail != null)
					{
						MxAccess.ReleaseComObject(m_pEmail);
						m_pEmail = null;
					}
				}
				finally
				{
					base.Dispose(true);
				}
				return;
			}
			base.Dispose(false);
		}
	}
}
