using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Interop.MaOutlAddinMAPIHelperLib;
using Microsoft.Office.Interop.Outlook;

namespace BrivoRia
{
    /// <summary>
    /// A sent e-mail as the tracking rules see it: its tracking status (kept on the message as a named
    /// property), the hashes of its body, subject and addresses that the server matches tracking rules
    /// against, and the keys of the records the server says it is tracked to.
    /// </summary>
    public class EmailItemInstance
    {
        public enum enEmailStatus
        {
            eUndefined = 0,
            eNone,
            eNothingFirst,
            eSavedByUser,
            eAutoSavedByTracking,
            eInitialTracked,
            eLeaveAsIs,
            eLoggedWithNoBody
        }

        internal const string StatusProperty = "http://schemas.microsoft.com/mapi/string/{00020329-0000-0000-C000-000000000046}/ValrariaEmailStatus";

        private readonly MAPIHelper m_MapiHelper;
        private byte[] m_BodyHash;

        /// <summary>Keys of the records whose tracking rules match this e-mail.</summary>
        public ArrayList TrackingMasterKeys = new ArrayList();
        /// <summary>Keys of the records tracked by one of this e-mail's addresses.</summary>
        public ArrayList TrackingMasterKeysByEmailAddreess = new ArrayList();

        public EmailItemInstance(_MailItem item, MAPIHelper mapiHelper)
        {
            MailItem = (MailItem)item;
            m_MapiHelper = mapiHelper;
        }

        public MailItem MailItem { get; private set; }

        public enEmailStatus EmailStatus
        {
            get { return GetEmailStatus(MailItem); }
            set { MailItem.PropertyAccessor.SetProperty(StatusProperty, (int)value); }
        }

        /// <summary>The status stored on the message; eUndefined when none was stored.</summary>
        public static enEmailStatus GetEmailStatus(_MailItem item)
        {
            try
            {
                return (enEmailStatus)Convert.ToInt32(item.PropertyAccessor.GetProperty(StatusProperty));
            }
            catch (System.Exception)
            {
                return enEmailStatus.eUndefined;
            }
        }

        public byte[] BodyHash
        {
            get
            {
                if (m_BodyHash == null)
                {
                    bool isHtml;
                    string body = m_MapiHelper != null && MailItem.EntryID != null
                        ? m_MapiHelper.GetBody(MailItem.EntryID, out isHtml) : MailItem.Body;
                    m_BodyHash = Hash(body);
                }
                return m_BodyHash;
            }
        }

        public byte[] SubjectHash
        {
            get { return Hash(MailItem.Subject); }
        }

        /// <summary>One hash for each address of the sender and the recipients.</summary>
        public List<byte[]> AddressHashList
        {
            get { return EmailAddresses(null).Select(a => Hash(a)).ToList(); }
        }

        /// <summary>For each address (or just the given one): the hash of the address with the current user's id.</summary>
        public List<byte[]> EmailAndUserHash(string email)
        {
            return EmailAddresses(email).Select(a => Hash(a + "|" + Options.m_sUserID)).ToList();
        }

        /// <summary>The given address alone, or the sender's and the recipients' addresses.</summary>
        public List<string> EmailAddresses(string email)
        {
            List<string> addresses = new List<string>();
            if (!string.IsNullOrEmpty(email))
            {
                addresses.Add(email.Trim().ToLowerInvariant());
                return addresses;
            }
            if (!string.IsNullOrEmpty(MailItem.SenderEmailAddress))
                addresses.Add(MailItem.SenderEmailAddress.ToLowerInvariant());
            foreach (Recipient r in MailItem.Recipients)
            {
                if (!string.IsNullOrEmpty(r.Address) && !addresses.Contains(r.Address.ToLowerInvariant()))
                    addresses.Add(r.Address.ToLowerInvariant());
            }
            return addresses;
        }

        private static byte[] Hash(string text)
        {
            using (SHA1 sha = SHA1.Create())
                return sha.ComputeHash(Encoding.UTF8.GetBytes((text ?? "").Trim()));
        }
    }
}
