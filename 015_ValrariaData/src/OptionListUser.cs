/*
 * Holds one user's display name, ids, role flags, hotlist and calendar settings, and contact
 * details for an option list. The class is serializable and sorts by display name.
 */
using System;

namespace Valraria.Data
{
	[Serializable]
	public class OptionListUser : IComparable
	{
		public String sDisplayName;
		public String sUserId;
		public String sUserKey;
		public Boolean isSalesManager;
		public Boolean isSalesRepresentative;
		public Boolean isCustomerServiceManager;
		public Boolean isCustomerServiceRepresentative;
		public Boolean bAllowValrariaOrPortalLogin;
		public String sHotlistRead;
		public String sHotlistModify;
		public String sCalendarRead;
		public String sCalendarModify;
		public String sDepartment;
		public String sDivision;
		public String sPhone1;
		public String sEmailAddress;

		public OptionListUser()
		{
			this.sDisplayName = null;
			this.sUserId = null;
			this.sUserKey = null;
			this.isSalesManager = false;
			this.isSalesRepresentative = false;
			this.isCustomerServiceManager = false;
			this.isCustomerServiceRepresentative = false;
			// Login is the only field that defaults to allowed; all strings default to null and
			// all role flags to false.
			this.bAllowValrariaOrPortalLogin = true;
			this.sHotlistRead = null;
			this.sHotlistModify = null;
			this.sCalendarRead = null;
			this.sCalendarModify = null;
			this.sDepartment = null;
			this.sDivision = null;
			this.sPhone1 = null;
			this.sEmailAddress = null;
		}

		public virtual int CompareTo(object obj)
		{
			// This expects another OptionListUser and a non-null display name on both sides. Order
			// follows String.CompareTo, which is culture-sensitive.
			OptionListUser rhs = obj as OptionListUser;
			return this.sDisplayName.CompareTo(rhs.sDisplayName);
		}
	}
}
