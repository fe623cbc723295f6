/*
 * Helpers for entity access lists stored as "|" separated user and group keys. IsUserBelongsTo
 * decides whether a user is covered by such a list, directly, through the public entry, or through
 * group membership from GroupAccess. GetMemberNameListStr turns a list into a comma-separated
 * display string using session state, and EqualMembers compares two lists as sets. Everything
 * relies on User's key and id conversions. The name lookups need an HTTP session holding the login
 * string, string manager and address book master.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;

using Valraria.Data;
using RenvaZa;
using Valraria.Web;
using Valraria.Authentication;

namespace Valraria.Portal.Shared
{
    public class EntityRightsHelper
    {
        public EntityRightsHelper()
        {
        }

        /// <summary>
        /// True when the list holds the public key or the user's key, or holds a group (id starting
        /// with ".") that includes the user. Keys are matched whole against the "|" separated
        /// entries.
        /// </summary>
        public static bool IsUserBelongsTo(String userKey, String memberKeyListStr, GroupAccess ga)
        {
            String[] listedKeys = memberKeyListStr.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            // The public key is built from the id "*" on every call. A direct or public match
            // returns before any group lookup.
            if (listedKeys.Contains(User.GetUserKeyFromId("*")) || listedKeys.Contains(userKey))
                return true;
            else
            {
                String[] entityMemberKeyList = memberKeyListStr.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                String memberId;
                foreach (String memberKey in entityMemberKeyList)
                {
                    memberId = User.GetUserIdFromKey(memberKey);
                    // Each group costs one IsMemberOf call, and the first group that includes the
                    // user ends the loop.
                    if (memberId.StartsWith("."))
                    {
                        if (ga.IsMemberOf(memberKey, userKey))
                            return true;
                    }
                }
                // An empty or separator-only list ends here with false.
                return false;
            }
        }

	    private static String GetLoginString()
	    {
		    return HttpContext.Current.Session["loginString"].ToString();
	    }

        private static AddressBookMaster GetAddressBookMaster()
        {
            return ValrariaSession.AbMaster;
        }
	    public static String GetMemberNameListStr(String memberKeyListStr)
	    {
		    StringBuilder sb = new StringBuilder();
		    String[] memberKeys = memberKeyListStr.Split(new char[] {'|'}, StringSplitOptions.RemoveEmptyEntries);
		    // Without advanced security, more than one member shows only the localized Multiple
		    // text. Otherwise every member's name is listed.
		    if (memberKeys.Length > 1 && !Editions.IsAdvancedSecurityAvailable())
		    {
			    StrResourceMgr strMgr = (StrResourceMgr)HttpContext.Current.Session["StringResourceManager"];
			    return strMgr.GetString(-1, "GEN_Multiple", true);
		    }
		    else
		    {
			    AddressBookMaster abMaster = GetAddressBookMaster();
			    String loginString = GetLoginString();
			    ResourceAccess resAccess = abMaster.CreateResourceAccess(loginString);
			    foreach (String memberKey in memberKeys)
			    {
				    // Whether the builder is empty decides the separator. For example, keys A|B
				    // with names Ann and Bob give "Ann, Bob". If the first name is empty, the next
				    // one gets no leading comma.
				    if (String.IsNullOrEmpty(sb.ToString()))
					    sb.Append(GetMemberName(memberKey, resAccess));
				    else
					    sb.Append(String.Format(", {0}", GetMemberName(memberKey, resAccess)));
			    }
			    return sb.ToString();
		    }
	    }

	    /// <summary>
	    /// Gets the name of the member.
	    /// </summary>
	    /// <param name="memberKey">The member key.</param>
	    /// <returns></returns>
	    public static String GetMemberName(String memberKey, ResourceAccess ra)
	    {
		    // Either the raw "*" or a key whose id is "*" reads as the fixed text Public, which is
		    // not taken from the string resources.
		    if (memberKey == "*" || User.GetUserIdFromKey(memberKey) == "*")
			    return "Public";
		    else
			    return ra.GetUserDisplayNameById(User.GetUserIdFromKey(memberKey));
	    }

	    public static String TrimeLastEndStr(String value, String endStr)
	    {
		    // Removes one occurrence only; for example, ("a,,", ",") gives "a,". An empty endStr
		    // returns the value unchanged.
		    if (value.EndsWith(endStr))
		    {
			    return value.Substring(0, value.Length - endStr.Length);
		    }
		    else return value;
	    }
	    public static bool EqualMembers(String memberIdListStr_1, String memberIdListStr_2)
	    {
		    // Compared as sets, so order and duplicates are ignored. For example, "a|b|b" equals
		    // "b|a", and two empty lists are equal.
		    String[] memberIdList1 = memberIdListStr_1.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
		    String[] memberIdList2 = memberIdListStr_2.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
		    bool hasMissingItem1 = false;

		    foreach (String memberId in memberIdList1)
		    {
			    if (!memberIdList2.Contains(memberId))
			    {
				    hasMissingItem1 = true;
				    break;
			    }
		    }

		    if (hasMissingItem1) return false;
		    else
		    {
			    bool hasMissingItem2 = false;
			    foreach (String memberId in memberIdList2)
			    {
				    if (!memberIdList1.Contains(memberId))
				    {
					    hasMissingItem2 = true;
					    break;
				    }
			    }

			    if (hasMissingItem2) return false;
			    else return true;
		    }
	    }
    }
}
