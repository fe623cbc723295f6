using Valraria.Data;
using RenvaZa;

namespace Valraria.Web.UI.MultiUser
{
    /// <summary>The ways the multi-user picker can group users.</summary>
    public enum MultiUserGroupEnum
    {
        Division,
        SecurityGroup,
        Team,
        Disabled
    }

    /// <summary>One way of grouping users in the multi-user picker. A user belongs to GetUserGroupCount groups; the
    /// name of each is GetUserGroupByIndex. By default a user is in the one group UserGroupCriteria names, and in
    /// none when that is empty.</summary>
    public abstract class MultiUserGroupType
    {
        public MultiUserGroupEnum GroupType { get; private set; }
        public string Title { get; private set; }
        protected StrResourceMgr StrResMgr { get; private set; }

        protected MultiUserGroupType(MultiUserGroupEnum groupType, string title, StrResourceMgr strResMgr)
        {
            GroupType = groupType;
            Title = title;
            StrResMgr = strResMgr;
        }

        protected virtual string UserGroupCriteria(OptionListUser user)
        {
            return "";
        }

        protected virtual int GetUserGroupCount(OptionListUser user)
        {
            return string.IsNullOrEmpty(UserGroupCriteria(user)) ? 0 : 1;
        }

        protected virtual string GetUserGroupByIndex(OptionListUser user, int index)
        {
            return index == 0 ? UserGroupCriteria(user) : "";
        }
    }
}
