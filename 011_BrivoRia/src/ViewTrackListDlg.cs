/*
 * Shows the email addresses whose mail is being tracked into Valraria, and lets the user stop
 * tracking selected ones. The constructor builds the form, replaces its texts with resource
 * strings, loads the tracked entries from the server into ValrariaTrackerLists, and adds the
 * columns. Load then adds one list view row per entry and keeps the entry's RecordID in the row's
 * first cell. The header of column 0 draws a checkbox that checks or unchecks all rows, and the
 * other headers sort. Remove sends the RecordIDs of the checked rows to the server and drops those
 * entries from both lists only if the server call succeeds.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace BrivoRia
{
    public partial class ViewTrackListDlg : Form
    {

        /// <summary>
        /// Wraps one ValrariaTrackerList row so the dialog can keep its own list and remove entries
        /// by reference.
        /// </summary>
        public class MaxTrackList
        {
            /// <summary>
            /// The server row that this entry wraps; it is set once in the constructor.
            /// </summary>
            public ValrariaTrackerList List { get; private set; }
            public MaxTrackList(ValrariaTrackerList MaxTrackList)
            {
                List = MaxTrackList;
            }
        }

        #region Variable
        /// <summary>
        /// The checkbox state painted in the header of column 0; ColumnClick switches it between
        /// checked-pressed and unchecked-normal.
        /// </summary>
        System.Windows.Forms.VisualStyles.CheckBoxState state;
        /// <summary>
        /// Tracks whether the header checkbox is currently on, so each click on column 0 flips
        /// between checking and unchecking every row.
        /// </summary>
        bool clicked;
        ColumnSorter m_lstColumnSorter = new ColumnSorter();
        /// <summary>
        /// Filled by InitData during construction, before Load reads it to build the rows.
        /// </summary>
        public List<MaxTrackList> ValrariaTrackerLists = new List<MaxTrackList>();
        #endregion


        /// <summary>
        /// InitData runs in the constructor, so the server is queried before the dialog is shown.
        /// </summary>
        public ViewTrackListDlg()
        {
            InitializeComponent();
            custermizeStrings();
            InitData();


            // Column 0 has no title and holds the row checkboxes. Its 20 pixel width is restored
            // in DrawItem, and the header checkbox is drawn inside it.
            emailTrackingListView.Columns.Add("", 20, HorizontalAlignment.Center);
            emailTrackingListView.Columns.Add(UtilitiesResString.ResString("GEN_TEXT_LAST_NAME"), 100, HorizontalAlignment.Left);
            emailTrackingListView.Columns.Add(UtilitiesResString.ResString("GEN_TEXT_FIRST_NAME"), 100, HorizontalAlignment.Left);
            emailTrackingListView.Columns.Add(UtilitiesResString.ResString("GEN_TEXT_EMAIL_ADDRESS"), 140, HorizontalAlignment.Left);
            emailTrackingListView.Columns.Add(UtilitiesResString.ResString("GEN_TEXT_COMPANY"), 135, HorizontalAlignment.Left);
        }



        /// <summary>
        /// If the server call returns false or an empty list, ValrariaTrackerLists stays empty and
        /// the dialog opens with no rows.
        /// </summary>
        void InitData()
        {
            TalkToServer talkToServer = new TalkToServer();

            ArrayList ValrariaEmails = new ArrayList(); ;

            int i = 0;

            if (talkToServer.GetEmailTrackingByEmailList(ref ValrariaEmails))
            {
                if (ValrariaEmails.Count > 0)
                {
                    for (i = 0; i < ValrariaEmails.Count; i++)
                    {
                        // Each element of the returned list is cast to ValrariaTrackerList, so any
                        // other type throws out of the constructor.
                        ValrariaTrackerLists.Add(new MaxTrackList((ValrariaTrackerList)(ValrariaEmails[i])));
                    }
                }
            }
        }




        #region UI events
        /// <summary>
        /// Subitems 1 to 4 line up with the Last Name, First Name, Email and Company columns.
        /// </summary>
        private void ViewTrackListDlg_Load(object sender, EventArgs e)
        {
            ListViewItem listViewItem;
            foreach (MaxTrackList entry in ValrariaTrackerLists)
            {
                listViewItem = new ListViewItem();
                listViewItem.SubItems.Add(entry.List.LastName);
                // SubItems[0] is the row's own cell under the checkbox column, so its Name can
                // hold the RecordID without showing it. remove_Click reads the RecordID back from
                // here.
                listViewItem.SubItems[0].Name = entry.List.RecordID;
                listViewItem.SubItems.Add(entry.List.FirstName);
                listViewItem.SubItems.Add(entry.List.Email);
                listViewItem.SubItems.Add(entry.List.CompanyName);
                emailTrackingListView.Items.Add(listViewItem);
            }


            // The rows start sorted by last name, ascending, when the sorter is attached.
            m_lstColumnSorter.SortColumn = 1;
            m_lstColumnSorter.Order = SortOrder.Ascending;
            emailTrackingListView.ListViewItemSorter = m_lstColumnSorter;

        }




        /// <summary>
        /// A click on column 0 toggles every row's checkbox, and a click on any other column sorts
        /// by that column. For example, right after Load a click on Last Name (column 1) switches
        /// to descending, and a click on Email (column 3) sorts by column 3 ascending.
        /// </summary>
        private void emailTrackingListView_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            if (e.Column == 0)
            {
                if (!clicked)
                {
                    clicked = true;
                    state = System.Windows.Forms.VisualStyles.CheckBoxState.CheckedPressed;

                    foreach (ListViewItem item in emailTrackingListView.Items)
                    {
                        item.Checked = true;
                    }

                    this.Invalidate();

                }
                else
                {
                    clicked = false;
                    state = System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedNormal;
                    this.Invalidate();
                    foreach (ListViewItem item in emailTrackingListView.Items)
                    {
                        item.Checked = false;
                    }
                }
            }
            else
            {
                ListView myListView = (ListView)sender;
                // Determine if clicked column is already the column that is being sorted.
                if (e.Column == m_lstColumnSorter.SortColumn)
                {
                    // Reverse the current sort direction for this column.
                    if (m_lstColumnSorter.Order == SortOrder.Ascending)
                    {
                        m_lstColumnSorter.Order = SortOrder.Descending;
                    }
                    else
                    {
                        m_lstColumnSorter.Order = SortOrder.Ascending;
                    }
                }
                else
                {
                    // Set the column number that is to be sorted; default to ascending.
                    m_lstColumnSorter.SortColumn = e.Column;
                    m_lstColumnSorter.Order = SortOrder.Ascending;
                }

                // Perform the sort with these new sort options.
                myListView.Sort();
            }
        }

        /// <summary>
        /// The header checkbox is drawn at a fixed point (3,2) from the state field, and the header
        /// text is then drawn vertically centred.
        /// </summary>
        private void emailTrackingListView_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
        {

            // The state variable is set which controls the checkbox in the header.
            // Clicking the header will switch the Checked and Unchecked style

            TextFormatFlags flags = TextFormatFlags.VerticalCenter;

            e.DrawBackground();

            // Draw the Checkbox at column 0  
            CheckBoxRenderer.DrawCheckBox(e.Graphics, new Point(3, 2), state);

            e.DrawText(flags);
        }

        /// <summary>
        /// Column 0 is set back to 20 pixels every time a row is drawn, so resizing the checkbox
        /// column does not last. The rows themselves use the default drawing.
        /// </summary>
        private void emailTrackingListView_DrawItem(object sender, DrawListViewItemEventArgs e)
        {
            emailTrackingListView.Columns[0].Width = 20;
            e.DrawDefault = true;
        }

        private void emailTrackingListView_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
        {
            e.DrawDefault = true;
        }
        #endregion

        #region helper
        /// <summary>
        /// Stops tracking for the given RecordIDs with a single server call. If the call returns
        /// false, the entries and the rows are all kept.
        /// </summary>
        private void ShowABEntryInWebAccess(List<string> RecordId, List<ListViewItem> itemList)
        {
            TalkToServer talkToServer = new TalkToServer();
            // Matches are gathered first and removed afterwards, because removing while
            // enumerating ValrariaTrackerLists would throw.
            List<MaxTrackList> removeItem = new List<MaxTrackList>();

            if (talkToServer.StopEmailTrackingByEmailAddress(RecordId))
            {
                foreach (MaxTrackList entry in ValrariaTrackerLists)
                {
                    // An entry is removed when its RecordID is in the list; a RecordID that
                    // appears twice still removes its entry only once.
                    if (RecordId.Contains((entry.List.RecordID)))
                    {
                        removeItem.Add(entry);
                    }
                }

                foreach (MaxTrackList entry in removeItem)
                {
                    ValrariaTrackerLists.Remove(entry);
                }



                // Rows are removed by reference, using the same checked rows whose RecordIDs were
                // sent.
                foreach (ListViewItem item in itemList)
                {
                    emailTrackingListView.Items.Remove(item);
                }

                emailTrackingListView.Refresh();
            }

        }

        #endregion
        private void buttonClose_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Must run after InitializeComponent because it sets the texts of controls that the
        /// designer creates.
        /// </summary>
        private void custermizeStrings()
        {
            label1.Text = UtilitiesResString.ResString("VIEW_TRACKING_LIST_DLG_LABEL");
            btnClose.Text = UtilitiesResString.ResString("GEN_BUTTON_CLOSE");
            remove.Text = UtilitiesResString.ResString("VIEW_TRACKING_LIST_REMOVE");

            this.Text = UtilitiesResString.ResString("VIEW_TRACKING_LIST_DLG_TITLE");
        }

        /// <summary>
        /// Collects the checked rows and their RecordIDs, kept in matching order. If no rows are
        /// checked, the server is still called with an empty list.
        /// </summary>
        private void remove_Click(object sender, EventArgs e)
        {
            List<ListViewItem> itemList = new List<ListViewItem>();
            List<string> RecordIdList = new List<string>();
            foreach (ListViewItem item in emailTrackingListView.Items)
            {
                if (item.Checked)
                {
                    RecordIdList.Add(item.SubItems[0].Name);
                    itemList.Add(item);
                }
            }
            ShowABEntryInWebAccess(RecordIdList, itemList);
        }
    }
}
