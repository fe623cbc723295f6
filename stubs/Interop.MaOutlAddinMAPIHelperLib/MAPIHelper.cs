// Stand-in for the add-in's native MAPI helper COM library (Windows only): this is not the real library.
// It reads and changes messages of the mail profile by entry id. Here the profile is the one held by the running
// stand-in Outlook (Microsoft.Office.Interop.Outlook.Application.Running).
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace Interop.MaOutlAddinMAPIHelperLib
{
    public interface IMAPIHelper
    {
        bool Login();
        string GetCurrentProfileName();
        string GetDefaultContactsFolderName();
        bool MessageExists(string EntryID);
        bool MessageIsInSentItems(string EntryID);
        void DeleteEntry(string EntryID);
        string GetBody(string EntryID, out bool IsHTML);
        void GetRecipients(string EntryID, out string To, out string CC, out string BCC);
        void GetSenderNameAndAddress(string EntryID, out string Name, out string Address);
        void GetAttachmentStart(string EntryID, out int Count);
        void GetAttachment(int Index, ref string Path, ref string FileName, ref string CID);
        void GetAttachmentStop();
        string ConvertHTMLToPlainText(string HTML);
        void UpdateContactEmailAddress(string EntryID, string EmailAddress);
        void ResolveRecipients(string EntryID);
        void SendMessage(string EntryID);
    }

    public interface MAPIHelper : IMAPIHelper
    {
    }

    public class MAPIHelperClass : MAPIHelper
    {
        private Outlook.Application m_Outlook;
        private Outlook.Attachment[] m_Attachments;
        private string m_TempDir;

        /// <summary>Logs on to the profile of the running Outlook; false when none runs.</summary>
        public bool Login()
        {
            m_Outlook = Outlook.Application.Running;
            return m_Outlook != null;
        }

        private Outlook.ItemBase Find(string entryId)
        {
            if (m_Outlook == null)
                throw new InvalidOperationException("Not logged in");
            return entryId == null ? null : m_Outlook.Session.FindItem(entryId);
        }

        private Outlook.MailItem Mail(string entryId)
        {
            Outlook.MailItem m = Find(entryId) as Outlook.MailItem;
            if (m == null)
                throw new ArgumentException("No message with entry id " + entryId);
            return m;
        }

        public string GetCurrentProfileName()
        {
            return "Outlook";
        }

        public string GetDefaultContactsFolderName()
        {
            return m_Outlook.Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderContacts).Name;
        }

        public bool MessageExists(string EntryID)
        {
            return Find(EntryID) != null;
        }

        public bool MessageIsInSentItems(string EntryID)
        {
            Outlook.ItemBase item = Find(EntryID);
            return item != null && item.Folder == m_Outlook.Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderSentMail);
        }

        public void DeleteEntry(string EntryID)
        {
            Outlook.ItemBase item = Find(EntryID);
            if (item != null)
                item.Delete();
        }

        public string GetBody(string EntryID, out bool IsHTML)
        {
            Outlook.MailItem m = Mail(EntryID);
            IsHTML = !string.IsNullOrEmpty(m.HTMLBody);
            return IsHTML ? m.HTMLBody : m.Body;
        }

        public void GetRecipients(string EntryID, out string To, out string CC, out string BCC)
        {
            Outlook.MailItem m = Mail(EntryID);
            To = Addresses(m, 1);
            CC = Addresses(m, 2);
            BCC = Addresses(m, 3);
        }

        private static string Addresses(Outlook.MailItem m, int type)
        {
            return string.Join(";", m.Recipients.Cast<Outlook.Recipient>().Where(r => r.Type == type)
                .Select(r => r.Address == null ? r.Name : "\"" + r.Name + "\" <" + r.Address + ">").ToArray());
        }

        public void GetSenderNameAndAddress(string EntryID, out string Name, out string Address)
        {
            Outlook.MailItem m = Mail(EntryID);
            Name = m.SenderName;
            Address = m.SenderEmailAddress;
        }

        /// <summary>Saves the message's attachments to a temporary folder; GetAttachment hands out their paths.</summary>
        public void GetAttachmentStart(string EntryID, out int Count)
        {
            m_Attachments = Mail(EntryID).Attachments.Cast<Outlook.Attachment>().ToArray();
            m_TempDir = Path.Combine(Path.GetTempPath(), "mapihelper-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(m_TempDir);
            Count = m_Attachments.Length;
        }

        public void GetAttachment(int Index, ref string Path, ref string FileName, ref string CID)
        {
            Outlook.Attachment a = m_Attachments[Index];
            Path = System.IO.Path.Combine(m_TempDir, Index + "_" + a.FileName);
            a.SaveAsFile(Path);
            FileName = a.FileName;
            CID = (string)a.PropertyAccessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x3712001E");
        }

        public void GetAttachmentStop()
        {
            m_Attachments = null;
            if (m_TempDir != null && Directory.Exists(m_TempDir))
                Directory.Delete(m_TempDir, true);
            m_TempDir = null;
        }

        public string ConvertHTMLToPlainText(string HTML)
        {
            string text = Regex.Replace(HTML ?? "", "<(script|style)[^>]*>.*?</\\1>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<br\\s*/?>|</p>|</div>|</tr>", "\r\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<[^>]+>", "");
            return HttpUtility.HtmlDecode(text).Trim();
        }

        public void UpdateContactEmailAddress(string EntryID, string EmailAddress)
        {
            Outlook.ContactItem c = (Outlook.ContactItem)Find(EntryID);
            c.Email1Address = EmailAddress;
            c.Save();
        }

        public void ResolveRecipients(string EntryID)
        {
            Mail(EntryID).Recipients.ResolveAll();
        }

        public void SendMessage(string EntryID)
        {
            Mail(EntryID).Submit();
        }
    }
}
