using System;
using System.Web.UI.WebControls;

namespace RenvaZa.Content.Controls
{
    /// <summary>What a page or settings control is doing: showing, modifying, or adding an item.</summary>
    public enum PageState
    {
        View,
        Modify,
        AddNew,
        Edit
    }
}

namespace RenvaZa
{
    /// <summary>Buttons of the message panel of the address-book database pages.</summary>
    public enum MessagePageType
    {
        MP_OK,
        MP_OKCANCEL,
        MP_YESNO
    }

    /// <summary>What is copied from one user to a new one (bit flags, kept in a hidden field as a number).</summary>
    [Flags]
    public enum ValrariaCopyFlags : short
    {
        NONE = 0,
        DETAILS = 1,
        RIGHTS = 2,
        PREFERENCES = 4,
        GROUPSTEAMS = 8,
        UDF = 16,
        NEW_ITEM = 32,
        ERROR = 64
    }

    /// <summary>Kinds of group a user belongs to, as the group-and-team lists give their type code.</summary>
    public enum GroupTeamType : short
    {
        Security = 0,
        Sales = 1,
        Price = 2
    }

    /// <summary>Which of the three status-availability lists of customer service a code index stands for.</summary>
    public enum StatusAvailabilityCodeIndex
    {
        Assign = 0,
        Escalate = 1,
        Resolve = 2
    }

    /// <summary>Audit settings are kept per module: the module numbers of the address book, the sales (opportunity)
    /// and the customer-service module.</summary>
    public static class configGroup
    {
        public const int ADDRESSBOOK = (int)BridaTix.eMaModule.MM_ModuleAB;
        public const int OPPORTUNITY = (int)BridaTix.eMaModule.MM_ModuleSales;
        public const int CASESUPPORT = (int)BridaTix.eMaModule.MM_ModuleCustomer;
    }

    /// <summary>The node whose check box was clicked in a <see cref="PBCBTreeView"/>.</summary>
    public class CheckedNodeEventArgs : EventArgs
    {
        public TreeNode Node;

        public CheckedNodeEventArgs(TreeNode node)
        {
            Node = node;
        }
    }

    /// <summary>Raised by the grid pager when the user picks another number of records per page.</summary>
    public delegate void PageSizeChangedDel(object sender, int newPageSize);

    /// <summary>Raised by the page tabs when a tab is clicked.</summary>
    public delegate void TabClickedEventHandler(object sender, Controls_PageTabs.Tab tab);

    public partial class Content_TeamDetails
    {
        /// <summary>The views of mtvRoot, in their order.</summary>
        private enum Tab
        {
            GeneralAndMembers = 0,
            GroupTeamSel = 1
        }

        /// <summary>The views of mtvTeamInfo, in their order.</summary>
        private enum InnerTeamDetailsTab
        {
            GeneralTab = 0,
            MembersTab = 1
        }
    }
}

namespace RenvaZa.UserGrouping
{
    /// <summary>How a group of users was formed: users with neither department nor division (shown at the top of
    /// the tree, outside any group), or by department, or by division.</summary>
    public enum UserGroupTypeEnum
    {
        None,
        Department,
        Division
    }
}
