using System.Collections;
using System.Windows.Forms;

namespace BrivoRia
{
    /// <summary>Sorts list view rows by the text of one column, ascending or descending.</summary>
    public class ColumnSorter : IComparer
    {
        public int SortColumn;
        public SortOrder Order = SortOrder.None;

        public int Compare(object x, object y)
        {
            if (Order == SortOrder.None)
                return 0;
            int result = string.Compare(CellText((ListViewItem)x, SortColumn), CellText((ListViewItem)y, SortColumn), true);
            return Order == SortOrder.Descending ? -result : result;
        }

        internal static string CellText(ListViewItem item, int column)
        {
            return column < item.SubItems.Count ? item.SubItems[column].Text : "";
        }
    }

    /// <summary>Sorts list view rows by one column in the given order.</summary>
    public class ListViewComparer : IComparer
    {
        private readonly ColumnSorter m_Sorter = new ColumnSorter();

        public ListViewComparer(int column, SortOrder order)
        {
            m_Sorter.SortColumn = column;
            m_Sorter.Order = order;
        }

        public int Compare(object x, object y)
        {
            return m_Sorter.Compare(x, y);
        }
    }

    /// <summary>Sorts list view rows by one column, ascending.</summary>
    public class ListViewItemComparer : ListViewComparer
    {
        public ListViewItemComparer(int column) : base(column, SortOrder.Ascending)
        {
        }
    }
}
