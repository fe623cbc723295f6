// Stand-in for the Outlook object model (Microsoft.Office.Interop.Outlook): this is not the real library.
// The application, its explorer and inspector windows, and the mail profile (NameSpace) it holds in memory.
// The host side (opening windows, selecting items) is what a test or example does in Outlook's place.
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Outlook
{
    public delegate void ApplicationEvents_11_ItemSendEventHandler(object Item, ref bool Cancel);
    public delegate void ExplorerEvents_10_SelectionChangeEventHandler();
    public delegate void ExplorerEvents_10_FolderSwitchEventHandler();
    public delegate void ExplorerEvents_10_InlineResponseEventHandler(object Item);
    public delegate void InspectorEvents_10_CloseEventHandler();
    public delegate void InspectorsEvents_NewInspectorEventHandler(Inspector Inspector);
    public delegate void ItemEvents_10_SendEventHandler(ref bool Cancel);

    public interface _Application
    {
        string Version { get; }
        NameSpace Session { get; }
        Inspectors Inspectors { get; }
        Explorer ActiveExplorer();
        Inspector ActiveInspector();
        NameSpace GetNamespace(string Type);
        object CreateItem(OlItemType ItemType);
    }

    public interface ApplicationEvents_11_Event
    {
        event ApplicationEvents_11_ItemSendEventHandler ItemSend;
    }

    public class Application : _Application, ApplicationEvents_11_Event
    {
        /// <summary>The Outlook running on this machine (the MAPI helper logs on to its profile).</summary>
        public static Application Running { get; private set; }

        private readonly NameSpace m_Session;
        private readonly Inspectors m_Inspectors = new Inspectors();
        private readonly Explorer m_Explorer;

        public Application(string version = "16.0.0.6001", string currentUserName = "Outlook User", string currentUserAddress = "user@localhost")
        {
            Version = version;
            m_Session = new NameSpace(this, currentUserName, currentUserAddress);
            m_Explorer = new Explorer(this);
            Running = this;
        }

        public string Version { get; private set; }
        public NameSpace Session { get { return m_Session; } }
        public Inspectors Inspectors { get { return m_Inspectors; } }

        public event ApplicationEvents_11_ItemSendEventHandler ItemSend;

        public Explorer ActiveExplorer()
        {
            // Outlook returns null when no explorer window is open; this stub always returns its
            // single explorer.
            return m_Explorer;
        }

        public Inspector ActiveInspector()
        {
            // Outlook returns the topmost inspector window, which need not be the one opened last;
            // this stub returns the most recently opened inspector that is still open, and null
            // when none is open.
            return m_Inspectors.Count == 0 ? null : m_Inspectors[m_Inspectors.Count];
        }

        public NameSpace GetNamespace(string Type)
        {
            // Type is ignored here, so any string gives the session; Outlook supports only "MAPI"
            // as the namespace type.
            return m_Session;
        }

        public object CreateItem(OlItemType ItemType)
        {
            switch (ItemType)
            {
                case OlItemType.olMailItem: return new MailItem(this);
                case OlItemType.olContactItem: return new ContactItem(this);
                case OlItemType.olAppointmentItem: return new AppointmentItem(this);
                // Every other item type gives a TaskItem in this stub, whereas Outlook creates the
                // matching item, such as a note or a post.
                default: return new TaskItem(this);
            }
        }

        /// <summary>Sending a mail: ItemSend may cancel it; else it goes to Sent Items.</summary>
        internal bool RaiseItemSend(object item)
        {
            bool cancel = false;
            if (ItemSend != null)
                ItemSend(item, ref cancel);
            return cancel;
        }

        /// <summary>Opens an item in its own window, as the user does with a double click.</summary>
        public Inspector Display(object item)
        {
            Inspector inspector = new Inspector(this, item);
            m_Inspectors.Open(inspector);
            return inspector;
        }
    }

    public interface _Explorer
    {
        Selection Selection { get; }
        CommandBars CommandBars { get; }
    }

    public interface ExplorerEvents_10_Event
    {
        event ExplorerEvents_10_SelectionChangeEventHandler SelectionChange;
        event ExplorerEvents_10_FolderSwitchEventHandler FolderSwitch;
        event ExplorerEvents_10_InlineResponseEventHandler InlineResponse;
    }

    public class Explorer : _Explorer, ExplorerEvents_10_Event
    {
        private readonly Application m_Application;
        private Selection m_Selection = new Selection(new object[0]);
        private readonly CommandBarsClass m_CommandBars = new CommandBarsClass();

        public Explorer(Application application)
        {
            m_Application = application;
            CurrentFolder = application.Session.GetDefaultFolder(OlDefaultFolders.olFolderInbox);
        }

        public Selection Selection { get { return m_Selection; } }
        public MAPIFolder CurrentFolder { get; private set; }
        public CommandBars CommandBars { get { return m_CommandBars; } }

        /// <summary>The reply being written in the reading pane, if the user started one.</summary>
        public object ActiveInlineResponse { get; private set; }

        public event ExplorerEvents_10_SelectionChangeEventHandler SelectionChange;
        public event ExplorerEvents_10_FolderSwitchEventHandler FolderSwitch;
        public event ExplorerEvents_10_InlineResponseEventHandler InlineResponse;

        /// <summary>The user opens another folder: nothing is selected in it yet.</summary>
        public void SwitchFolder(MAPIFolder folder)
        {
            CurrentFolder = folder;
            if (FolderSwitch != null)
                FolderSwitch();
            Select();
        }

        /// <summary>The user starts a reply in the reading pane.</summary>
        public void ReplyInline(MailItem reply)
        {
            ActiveInlineResponse = reply;
            if (InlineResponse != null)
                InlineResponse(reply);
        }

        /// <summary>The user selects items in the current folder.</summary>
        public void Select(params object[] items)
        {
            m_Selection = new Selection(items);
            if (SelectionChange != null)
                SelectionChange();
        }
    }

    public class Selection : IEnumerable
    {
        private readonly object[] m_Items;

        public Selection(object[] items)
        {
            m_Items = items;
        }

        public int Count { get { return m_Items.Length; } }
        public object this[object Index] { get { return m_Items[Convert.ToInt32(Index) - 1]; } }

        public IEnumerator GetEnumerator()
        {
            return m_Items.GetEnumerator();
        }
    }

    public interface _Inspector
    {
        _Application Application { get; }
        object CurrentItem { get; }
        CommandBars CommandBars { get; }
        void Close(OlInspectorClose SaveMode);
    }

    public interface InspectorEvents_10_Event
    {
        event InspectorEvents_10_CloseEventHandler Close;
    }

    public class Inspector : _Inspector, InspectorEvents_10_Event
    {
        private readonly Application m_Application;
        private readonly CommandBarsClass m_CommandBars = new CommandBarsClass();
        private InspectorEvents_10_CloseEventHandler m_Close;

        public Inspector(Application application, object item)
        {
            m_Application = application;
            CurrentItem = item;
        }

        public _Application Application { get { return m_Application; } }
        public object CurrentItem { get; private set; }
        public CommandBars CommandBars { get { return m_CommandBars; } }

        event InspectorEvents_10_CloseEventHandler InspectorEvents_10_Event.Close
        {
            add { m_Close += value; }
            remove { m_Close -= value; }
        }

        public void Close(OlInspectorClose SaveMode)
        {
            // With olPromptForSave, Outlook asks the user whether to save; this stub never asks
            // and saves only for olSave, so olPromptForSave leaves the item unsaved, as olDiscard
            // does.
            if (SaveMode == OlInspectorClose.olSave)
            {
                ItemBase item = CurrentItem as ItemBase;
                if (item != null && !item.Saved)
                    item.Save();
            }
            m_Application.Inspectors.Remove(this);
            if (m_Close != null)
                m_Close();
        }
    }

    public interface InspectorsEvents_Event
    {
        event InspectorsEvents_NewInspectorEventHandler NewInspector;
    }

    public class Inspectors : IEnumerable, InspectorsEvents_Event
    {
        private readonly List<Inspector> m_Items = new List<Inspector>();

        public int Count { get { return m_Items.Count; } }
        public Inspector this[object Index] { get { return m_Items[Convert.ToInt32(Index) - 1]; } }

        public event InspectorsEvents_NewInspectorEventHandler NewInspector;

        internal void Open(Inspector inspector)
        {
            m_Items.Add(inspector);
            if (NewInspector != null)
                NewInspector(inspector);
        }

        internal void Remove(Inspector inspector)
        {
            m_Items.Remove(inspector);
        }

        public IEnumerator GetEnumerator()
        {
            return m_Items.ToArray().GetEnumerator();
        }
    }
}
