using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Core;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace BrivoRia.Example
{
    /// <summary>
    /// Outlook's windows as the user opens them: the explorer, and at most one item window in front of it, each with
    /// the add-in's ribbon for it. The read and contact windows show the item selected in the explorer, as a double
    /// click opens it; a compose window holds a new mail to the sender of the example's mail, on its subject.
    /// </summary>
    internal class OutlookWindows
    {
        public const string Explorer = "Microsoft.Outlook.Explorer", Read = "Microsoft.Outlook.Mail.Read",
            Compose = "Microsoft.Outlook.Mail.Compose", Contact = "Microsoft.Outlook.Contact";

        private readonly Outlook.Application m_Outlook;
        private readonly Connect m_AddIn;
        private readonly Outlook.MailItem m_Mail;
        private readonly Outlook.ContactItem m_Contact;
        private readonly Dictionary<string, string> m_Xml;
        private readonly RibbonHost m_ExplorerRibbon;
        private Outlook.Inspector m_Window;
        private string m_Shown = Explorer;

        public OutlookWindows(Outlook.Application outlook, Connect addIn, Outlook.MailItem mail, Outlook.ContactItem contact)
        {
            m_Outlook = outlook;
            m_AddIn = addIn;
            m_Mail = mail;
            m_Contact = contact;
            m_Xml = new[] { Explorer, Read, Compose, Contact }.ToDictionary(r => r, r => addIn.GetCustomUI(r) ?? "");
            Ribbon = m_ExplorerRibbon = new RibbonHost(addIn, Explorer, outlook.ActiveExplorer());
        }

        /// <summary>The ribbon of the window in front.</summary>
        public RibbonHost Ribbon { get; private set; }

        /// <summary>The mail of the last compose window.</summary>
        public Outlook.MailItem Reply { get; private set; }

        /// <summary>The ribbon that holds the control; null when none does.</summary>
        public string RibbonOf(string id)
        {
            return m_Xml.Keys.FirstOrDefault(r => m_Xml[r].Contains("id=\"" + id + "\""));
        }

        /// <summary>
        /// Selects the item anew, so the ribbon shows the state after the last job, and brings the window of that ribbon
        /// to the front (a new compose window once its mail is sent); returns the mail of the compose window.
        /// </summary>
        public Outlook.MailItem Open(string ribbon)
        {
            m_Outlook.ActiveExplorer().Select(ribbon == Contact ? (object)m_Contact : m_Mail);
            if (ribbon == m_Shown && (ribbon != Compose || !Reply.Sent))
                return Reply;
            if (m_Window != null && m_Outlook.Inspectors.Cast<Outlook.Inspector>().Contains(m_Window))
                m_Window.Close(Outlook.OlInspectorClose.olDiscard);
            m_Window = null;
            m_Shown = ribbon;
            if (ribbon == Compose)
            {
                Reply = (Outlook.MailItem)m_Outlook.CreateItem(Outlook.OlItemType.olMailItem);
                Reply.Subject = m_Mail.Subject;
                Reply.Body = "Here is the quote.";
                Reply.To = m_Mail.SenderName + " <" + m_Mail.SenderEmailAddress + ">";
            }
            if (ribbon != Explorer)
                m_Window = m_Outlook.Display(ribbon == Read ? m_Mail : ribbon == Contact ? (object)m_Contact : Reply);
            Ribbon = ribbon == Explorer ? m_ExplorerRibbon : new RibbonHost(m_AddIn, ribbon, m_Window);
            return Reply;
        }
    }
}
