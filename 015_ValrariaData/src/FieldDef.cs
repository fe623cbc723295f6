/*
 * Describes the fields of address-book contact and company entities as MxFieldDef items, each
 * holding an id, a name, a data type, a resource id and a resolved display label, and builds lists
 * of them. ReadFieldList turns an entity key into an entity type, and ComposeFieldList picks the
 * contact or company builder for that type. Each builder creates a resource manager, fetches the
 * customized shared strings for the address book and user, constructs every definition with both,
 * and sorts the list by label. A label is resolved once, in the constructor. MxCompareFieldDef is
 * a separate comparer that orders definitions by label or by name.
 */
using System;
using System.Collections.Generic;
using System.Resources;

using System.Collections.Specialized;


#pragma warning disable CA2001

namespace Valraria.Data
{
    public partial class MxFieldDef
    {
        /// <summary>
        /// This id comes from the builder's table, or is -1 from the parameterless constructor.
        /// Lists are ordered by label, not by this id.
        /// </summary>
        private Int32 m_iFieldID;
        private String m_sFieldName = null;
        /// <summary>
        /// The label resolved at construction; both comparers read it.
        /// </summary>
        private String m_sFieldLabel = null;
        private String m_sResourceId = null;
        /// <summary>
        /// The constructor sets this to 6 for every definition; only the Type setter changes it.
        /// </summary>
        private Int32 m_iType;
        private MxFieldDataType m_DataType;


        #region PUBLIC INTERFACE
        /// <summary>
        /// Stores its arguments without checking them, so null names or resource ids are kept as
        /// given. The label comes from MxAbObject.FindLabelString, called with the customized
        /// strings, the resource manager and the resource id.
        /// </summary>
        internal MxFieldDef(Int32 iFieldId, String sFieldName, MxFieldDataType eDataType, String sResourceId, NameValueCollection nvcLabels, ResourceManager pResourceMng)
        {
            m_iFieldID = iFieldId;
            m_sFieldName = sFieldName;
            m_sResourceId = sResourceId;
            m_DataType = eDataType;

            // This value does not depend on any constructor argument.
            m_iType = 6;
            // The label is resolved only here. Setting ResourceId later does not recompute it, so
            // FieldLabel must also be set if both are to change.
            m_sFieldLabel = MxAbObject.FindLabelString(nvcLabels, pResourceMng, null, sResourceId);
        }


        /// <summary>
        /// Chains with id -1, data type Unknown and null for every other argument. The label lookup
        /// therefore still runs, with null inputs.
        /// </summary>
        public MxFieldDef()
            : this(-1, null, MxFieldDataType.Unknown, null, null, null)
        {
        }


        // Property accessors start
        //////////////////////////////////////////////////
        public Int32 FieldId
        {
            get
            {
                return this.m_iFieldID;
            }


            // Each setter assigns only its own field; none of them keeps the other fields in step.
            set
            {
                this.m_iFieldID = value;
            }
        }


        public Int32 Type
        {
            get
            {
                return this.m_iType;
            }
            set
            {
                this.m_iType = value;
            }
        }


        public String ResourceId
        {
            get
            {
                return this.m_sResourceId;
            }
            // Changing the resource id leaves FieldLabel as it was resolved at construction.
            set
            {
                this.m_sResourceId = value;
            }
        }
        /// <summary>
        /// This is the value MxCompareFieldDef compares in name mode.
        /// </summary>
        public String FieldName
        {
            get
            {
                return this.m_sFieldName;
            }
            set
            {
                this.m_sFieldName = value;
            }
        }


        public String FieldLabel
        {
            get
            {
                return this.m_sFieldLabel;
            }
            // Writing a label moves the definition's position in any later label sort.
            set
            {
                this.m_sFieldLabel = value;
            }
        }


        /// <summary>
        /// Set per entry by the builders; the parameterless constructor gives Unknown.
        /// </summary>
        public MxFieldDataType DataType
        {
            get
            {
                return this.m_DataType;
            }
            set
            {
                this.m_DataType = value;
            }
        }


        #endregion
        // Property accessors end

        internal static System.Collections.Generic.List<MxFieldDef> ComposeFieldList(MxAbEntityType eMxAbEntityType, String sAddrBookKey, String sUserId)
        {
            // Stays null for any entity type the switch does not handle.
            System.Collections.Generic.List<MxFieldDef> dRtn = null;

            // Only contact and company have builders; every other value matches no case.
            switch (eMxAbEntityType)
            {
                case MxAbEntityType.MXABENTITYCONTACT:
                    dRtn = ComposeContactFieldList(sAddrBookKey, sUserId);
                    break;
                case MxAbEntityType.MXABENTITYCOMPANY:
                    dRtn = ComposeCompanyFieldList(sAddrBookKey, sUserId);
                    break;
            }


            // Callers always get a list, never null; it is empty for unhandled types.
            if (null == dRtn)
                dRtn = new System.Collections.Generic.List<MxFieldDef>();
            return dRtn;
        }

        public static System.Collections.Generic.List<MxFieldDef> ReadFieldList(String parentEntityKey, String addrBookKey, String userId)
        {
            // The key goes through GetEntityTypeFromKey with false as its second argument, and the
            // result is cast to MxAbEntityType. A key whose type is neither contact nor company
            // yields an empty list.
            return ComposeFieldList((MxAbEntityType)MxAbObject.GetEntityTypeFromKey(parentEntityKey, false), addrBookKey, userId);
        }




        // The opportunity fields (ids 66xx, the ids the opportunity monitoring rules pick): the
        // company field list, under each name its callers use.
        internal static System.Collections.Generic.List<MxFieldDef> GetOpportunityMonitoringFields(String sAddrBookKey, String sUserId) { return ComposeCompanyFieldList(sAddrBookKey, sUserId); }
        /// <summary>
        /// Each call builds a fresh list with a new resource manager and a new label lookup. A
        /// caller may therefore change the list it receives without affecting any other caller.
        /// </summary>
        internal static System.Collections.Generic.List<MxFieldDef> GetMxFields(String sAddrBookKey, String sUserId) { return ComposeCompanyFieldList(sAddrBookKey, sUserId); }
        // The case fields (ids 67xx, the ids the case monitoring rules pick): the contact field
        // list, under each name its callers use.
        internal static System.Collections.Generic.List<MxFieldDef> GetCaseMonitoringFields(String sAddrBookKey, String sUserId) { return ComposeContactFieldList(sAddrBookKey, sUserId); }
        internal static System.Collections.Generic.List<MxFieldDef> ReadFieldDefinitions(String sAddrBookKey, String sUserId) { return ComposeContactFieldList(sAddrBookKey, sUserId); }

        /// <summary>
        /// Builds 30 contact definitions and returns them sorted by label. Ids run from 6741 to
        /// 6770 with 6754 and 6757 absent, plus 60025 and 60028.
        /// </summary>
        internal static System.Collections.Generic.List<MxFieldDef> ComposeContactFieldList(String sAddrBookKey, String sUserId)
        {
            System.Collections.Generic.List<MxFieldDef> dRtn = new System.Collections.Generic.List<MxFieldDef>();


            System.Collections.Specialized.NameValueCollection nvcLabels;
            // A new manager is created on every call, over the Valraria.Data.Resources base name
            // in the assembly that defines MxFieldDef; every constructor call below receives it.
            ResourceManager irm = new ResourceManager("Valraria.Data.Resources", typeof(MxFieldDef).Assembly);


            // These are the strings for this address book and user; each definition's label lookup
            // receives them together with the resource manager.
            nvcLabels = MxAbObject.GetCustomizedSharedStrings(sAddrBookKey, sUserId);


            // Each entry's data type is given here explicitly and is not derived from its name.
            // The insertion order has no effect, because the sort below reorders the list.
            dRtn.Add(new MxFieldDef(6741, CONTACT_FIELD__WORK_COMPANYNAME_NAME, MxFieldDataType.String, CONTACT_FIELD__WORK_COMPANYNAME_LABEL, nvcLabels, irm));
            dRtn.Add(new MxFieldDef(6742, CONTACT_FIELD__WORK_JOBTITLE_NAME, MxFieldDataType.String, CONTACT_FIELD__WORK_JOBTITLE_LABEL, nvcLabels, irm));
            dRtn.Add(new MxFieldDef(6743, CONTACT_FIELD__WORK_PHONE_NAME, MxFieldDataType.String, CONTACT_FIELD__WORK_PHONE_LABEL, nvcLabels, irm));
            dRtn.Add(new MxFieldDef(6744, CONTACT_FIELD__WORK_PHONE_IND_NAME, MxFieldDataType.Table, CONTACT_FIELD__WORK_PHONE_IND_LABEL, nvcLabels, irm));
            dRtn.Add(new MxFieldDef(6745, CONTACT_FIELD__WORK_FAX_NAME, MxFieldDataType.DateTime, CONTACT_FIELD__WORK_FAX_LABEL, nvcLabels, irm));
            dRtn.Add(new MxFieldDef(6746, CONTACT_FIELD__WORK_FAX_IND_NAME, MxFieldDataType.Table, CONTACT_FIELD__WORK_FAX_IND_LABEL, nvcLabels, irm));
            dRtn.Add(new MxFieldDef(6747, CONTACT_FIELD__WORK_EMAIL_NAME, MxFieldDataType.Table, CONTACT_FIELD__WORK_EMAIL_LABEL, nvcLabels, irm));
            dRtn.Add(new MxFieldDef(6748, CONTACT_FIELD__WORK_ADDR_NAME, MxFieldDataType.Table, CONTACT_FIELD__WORK_ADDR_LABEL, nvcLabels, irm));
            dRtn.Add(new MxFieldDef(6749, CONTACT_FIELD__WORK_WEB_ADDR_NAME, MxFieldDataType.String, CONTACT_FIELD__WORK_WEB_ADDR_LABEL, nvcLabels, irm));
            dRtn.Add(new MxFieldDef(6750, CONTACT_FIELD__WORK_UPDATE_DATE_NAME, MxFieldDataType.DateTime, CONTACT_FIELD__WORK_UPDATE_DATE_LABEL, nvcLabels, irm));
            dRtn.Add(new MxFieldDef(6751, CONTACT_FIELD__WORK_LAST_UPD_USER_NAME, MxFieldDataType.Table, CONTACT_FIELD__WORK_LAST_UPD_USER_LABEL, nvcLabels, irm));
            dRtn.Add(new MxFieldDef(6752, CONTACT_FIELD__WORK_CG_NAME, MxFieldDataType.Table, CONTACT_FIELD__WORK_CG_LABEL, nvcLabels, irm));
            dRtn.Add(new MxFieldDef(6753, CONTACT_FIELD__WORK_LOCATION_NAME, MxFieldDataType.Table, CONTACT_FIELD__WORK_LOCATION_LABEL, nvcLabels, irm));
            dRtn.Add(new MxFieldDef(6755, CONTACT_FIELD__WORK_CALL_RANK_FIELD_NAME, MxFieldDataType.String, CONTACT_FIELD__WORK_CALL_RANK_FIELD_LABEL, nvcLabels, irm));
            dRtn.Add(new MxFieldDef(6756, CONTACT_FIELD__WORK_INITIAL_NAME, MxFieldDataType.String, CONTACT_FIELD__WORK_INITIAL_LABEL, nvcLabels, irm));
            dRtn.Add(new MxFieldDef(6758, CONTACT_FIELD__WORK_USERDEF7_NAME, MxFieldDataType.Double, CONTACT_FIELD__WORK_USERDEF7_LABEL, nvcLabels, irm));
            dRtn.Add(new MxFieldDef(6759, CONTACT_FIELD__WORK_COMP_ROLE_NAME, MxFieldDataType.Table, CONTACT_FIELD__WORK_COMP_ROLE_LABEL, nvcLabels, irm));
            dRtn.Add(new MxFieldDef(6760, CONTACT_FIELD__WORK_OTHERS_NAME, MxFieldDataType.Table, CONTACT_FIELD__WORK_OTHERS_LABEL, nvcLabels, irm));
            dRtn.Add(new MxFieldDef(6761, CONTACT_FIELD__WORK_INDUSTRY_NAME, MxFieldDataType.Table, CONTACT_FIELD__WORK_INDUSTRY_LABEL, nvcLabels, irm));
            dRtn.Add(new MxFieldDef(6762, CONTACT_FIELD__WORK_LEAD_NAME, MxFieldDataType.String, CONTACT_FIELD__WORK_LEAD_LABEL, nvcLabels, irm));
            dRtn.Add(new MxFieldDef(6763, CONTACT_FIELD__WORK_USERDEF4_NAME, MxFieldDataType.DateTime, CONTACT_FIELD__WORK_USERDEF4_LABEL, nvcLabels, irm));
            dRtn.Add(new MxFieldDef(6764, CONTACT_FIELD__WORK_USERDEF5_NAME, MxFieldDataType.Table, CONTACT_FIELD__WORK_USERDEF5_LABEL, nvcLabels, irm));
            dRtn.Add(new MxFieldDef(6765, CONTACT_FIELD__WORK_OUTCOME_NAME, MxFieldDataType.DateTime, CONTACT_FIELD__WORK_OUTCOME_LABEL, nvcLabels, irm));
            dRtn.Add(new MxFieldDef(6766, CONTACT_FIELD__WORK_PERS_ROLE_NAME, MxFieldDataType.Table, CONTACT_FIELD__WORK_PERS_ROLE_LABEL, nvcLabels, irm));
            dRtn.Add(new MxFieldDef(6767, CONTACT_FIELD__WORK_REFERRED_BY_NAME, MxFieldDataType.Table, CONTACT_FIELD__WORK_REFERRED_BY_LABEL, nvcLabels, irm));
            dRtn.Add(new MxFieldDef(6768, CONTACT_FIELD__WORK_UD12_NAME, MxFieldDataType.Double, CONTACT_FIELD__WORK_UD12_LABEL, nvcLabels, irm));
            dRtn.Add(new MxFieldDef(6769, CONTACT_FIELD__WORK_UD13_NAME, MxFieldDataType.Integer, CONTACT_FIELD__WORK_UD13_LABEL, nvcLabels, irm));
            dRtn.Add(new MxFieldDef(6770, CONTACT_FIELD__WORK_UD14_NAME, MxFieldDataType.DateTime, CONTACT_FIELD__WORK_UD14_LABEL, nvcLabels, irm));
            // These two ids also appear in the company list, with the same names and data types.
            dRtn.Add(new MxFieldDef(60025, CONTACT_FIELD__REGARDING_NAME, MxFieldDataType.Table, CONTACT_FIELD__REGARDING_LABEL, nvcLabels, irm));
            dRtn.Add(new MxFieldDef(60028, CONTACT_FIELD__REL_COMPANY_NAME, MxFieldDataType.Table, CONTACT_FIELD__REL_COMPANY_LABEL, nvcLabels, irm));
            // The order follows the resolved labels, so customized strings can change it.
            // List.Sort is not stable, so entries with equal labels may come out in either order.
            dRtn.Sort(_MxCompareFieldDef);


            return dRtn;
        }

        /// <summary>
        /// Builds 31 company definitions and returns them sorted by label. Many entries reuse
        /// contact name and label constants under company ids; for example,
        /// CONTACT_FIELD__WORK_PHONE_NAME is 6743 in the contact list and 6663 here.
        /// </summary>
        internal static System.Collections.Generic.List<MxFieldDef> ComposeCompanyFieldList(String sAddrBookKey, String sUserId)
        {
            System.Collections.Generic.List<MxFieldDef> dRtn = new System.Collections.Generic.List<MxFieldDef>();


            System.Collections.Specialized.NameValueCollection nvcLabels;
            ResourceManager irm = new ResourceManager("Valraria.Data.Resources", typeof(MxFieldDef).Assembly);


            nvcLabels = MxAbObject.GetCustomizedSharedStrings(sAddrBookKey, sUserId);


            dRtn.Add(new MxFieldDef(6661, COMPANY_FIELD__COMPANY_NAME_NAME, MxFieldDataType.Table, COMPANY_FIELD__COMPANY_NAME_LABEL, nvcLabels, irm));
            dRtn.Add(new MxFieldDef(6662, CONTACT_FIELD__WORK_COMPANYNAME_NAME, MxFieldDataType.String, CONTACT_FIELD__WORK_COMPANYNAME_LABEL, nvcLabels, irm));
            dRtn.Add(new MxFieldDef(6663, CONTACT_FIELD__WORK_PHONE_NAME, MxFieldDataType.String, CONTACT_FIELD__WORK_PHONE_LABEL, nvcLabels, irm));
            dRtn.Add(new MxFieldDef(6664, COMPANY_FIELD__WORK_PERSONAL_PHONE_NAME, MxFieldDataType.Double, COMPANY_FIELD__WORK_PERSONAL_PHONE_LABEL, nvcLabels, irm));
            dRtn.Add(new MxFieldDef(6665, COMPANY_FIELD__WORK_MOBILE_PHONE_NAME, MxFieldDataType.Double, COMPANY_FIELD__WORK_MOBILE_PHONE_LABEL, nvcLabels, irm));
            dRtn.Add(new MxFieldDef(6666, COMPANY_FIELD__WORK_PHONE_IND_NAME, MxFieldDataType.DateTime, COMPANY_FIELD__WORK_PHONE_IND_LABEL, nvcLabels, irm));
            // A name constant can carry a different data type in each list.
            // CONTACT_FIELD__WORK_FAX_NAME is DateTime at 6745 in the contact list and String
            // here, so read the type from the list, not from the name.
            dRtn.Add(new MxFieldDef(6667, CONTACT_FIELD__WORK_FAX_NAME, MxFieldDataType.String, CONTACT_FIELD__WORK_FAX_LABEL, nvcLabels, irm));
            dRtn.Add(new MxFieldDef(6668, CONTACT_FIELD__WORK_EMAIL_NAME, MxFieldDataType.Table, CONTACT_FIELD__WORK_EMAIL_LABEL, nvcLabels, irm));
            dRtn.Add(new MxFieldDef(6669, CONTACT_FIELD__WORK_WEB_ADDR_NAME, MxFieldDataType.String, CONTACT_FIELD__WORK_WEB_ADDR_LABEL, nvcLabels, irm));
            dRtn.Add(new MxFieldDef(6670, CONTACT_FIELD__WORK_WEB_ADDR_IND_NAME, MxFieldDataType.Double, CONTACT_FIELD__WORK_WEB_ADDR_IND_LABEL, nvcLabels, irm));
            dRtn.Add(new MxFieldDef(6671, CONTACT_FIELD__WORK_ADDR_NAME, MxFieldDataType.DateTime, CONTACT_FIELD__WORK_ADDR_LABEL, nvcLabels, irm));
            dRtn.Add(new MxFieldDef(6672, CONTACT_FIELD__WORK_ADDMAP_NAME, MxFieldDataType.String, CONTACT_FIELD__WORK_ADDMAP_LABEL, nvcLabels, irm));
            dRtn.Add(new MxFieldDef(6673, COMPANY_FIELD__WORK_CALL_RATING_NAME, MxFieldDataType.String, COMPANY_FIELD__WORK_CALL_RATING_LABEL, nvcLabels, irm));
            dRtn.Add(new MxFieldDef(6674, COMPANY_FIELD__WORK_UPD_USER_NAME, MxFieldDataType.DateTime, COMPANY_FIELD__WORK_UPD_USER_LABEL, nvcLabels, irm));
            dRtn.Add(new MxFieldDef(6677, COMPANY_FIELD__WORK_CATEGORY_NAME, MxFieldDataType.String, COMPANY_FIELD__WORK_CATEGORY_LABEL, nvcLabels, irm));
            dRtn.Add(new MxFieldDef(6678, CONTACT_FIELD__WORK_UPDATE_DATE_NAME, MxFieldDataType.DateTime, CONTACT_FIELD__WORK_UPDATE_DATE_LABEL, nvcLabels, irm));
            dRtn.Add(new MxFieldDef(6679, CONTACT_FIELD__WORK_LAST_UPD_USER_NAME, MxFieldDataType.Table, CONTACT_FIELD__WORK_LAST_UPD_USER_LABEL, nvcLabels, irm));
            dRtn.Add(new MxFieldDef(6680, CONTACT_FIELD__WORK_USERDEF4_NAME, MxFieldDataType.DateTime, CONTACT_FIELD__WORK_USERDEF4_LABEL, nvcLabels, irm));
            dRtn.Add(new MxFieldDef(6682, CONTACT_FIELD__WORK_USERDEF5_NAME, MxFieldDataType.Table, CONTACT_FIELD__WORK_USERDEF5_LABEL, nvcLabels, irm));
            dRtn.Add(new MxFieldDef(6683, CONTACT_FIELD__WORK_CG_NAME, MxFieldDataType.Table, CONTACT_FIELD__WORK_CG_LABEL, nvcLabels, irm));
            dRtn.Add(new MxFieldDef(6685, CONTACT_FIELD__WORK_CG_IND_NAME, MxFieldDataType.String, CONTACT_FIELD__WORK_CG_IND_LABEL, nvcLabels, irm));
            dRtn.Add(new MxFieldDef(6686, CONTACT_FIELD__WORK_INDUSTRY_NAME, MxFieldDataType.String, CONTACT_FIELD__WORK_INDUSTRY_LABEL, nvcLabels, irm));
            dRtn.Add(new MxFieldDef(6690, CONTACT_FIELD__WORK_USERDEF1_NAME, MxFieldDataType.Table, CONTACT_FIELD__WORK_USERDEF1_LABEL, nvcLabels, irm));
            dRtn.Add(new MxFieldDef(6694, CONTACT_FIELD__WORK_USERDEF2_NAME, MxFieldDataType.Table, CONTACT_FIELD__WORK_USERDEF2_LABEL, nvcLabels, irm));
            dRtn.Add(new MxFieldDef(6695, CONTACT_FIELD__WORK_USERDEF6_NAME, MxFieldDataType.Table, CONTACT_FIELD__WORK_USERDEF6_LABEL, nvcLabels, irm));
            dRtn.Add(new MxFieldDef(6696, COMPANY_FIELD__WORK_USERDEF11_NAME, MxFieldDataType.Integer, COMPANY_FIELD__WORK_USERDEF11_LABEL, nvcLabels, irm));
            // Ids 6675 and 6676 follow 6696 here, but the sort makes their place in this sequence
            // irrelevant.
            dRtn.Add(new MxFieldDef(6675, COMPANY_FIELD__WORK_USERDEF12_NAME, MxFieldDataType.DateTime, COMPANY_FIELD__WORK_USERDEF12_LABEL, nvcLabels, irm));
            dRtn.Add(new MxFieldDef(6676, COMPANY_FIELD__WORK_USERDEF13_NAME, MxFieldDataType.String, COMPANY_FIELD__WORK_USERDEF13_LABEL, nvcLabels, irm));

            // These three ids lie outside the 66xx run; 60028 and 60025 repeat entries of the
            // contact list.
            dRtn.Add(new MxFieldDef(60045, COMPANY_FIELD__CONTACT_NAME, MxFieldDataType.Table, COMPANY_FIELD__CONTACT_LABEL, nvcLabels, irm));
            dRtn.Add(new MxFieldDef(60028, CONTACT_FIELD__REL_COMPANY_NAME, MxFieldDataType.Table, CONTACT_FIELD__REL_COMPANY_LABEL, nvcLabels, irm));
            dRtn.Add(new MxFieldDef(60025, CONTACT_FIELD__REGARDING_NAME, MxFieldDataType.Table, CONTACT_FIELD__REGARDING_LABEL, nvcLabels, irm));
            // Uses the same label ordering as the contact list.
            dRtn.Sort(_MxCompareFieldDef);


            return dRtn;
        }


        /// <summary>
        /// Both builders pass this as a Comparison delegate. A null entry sorts before any non-null
        /// one, and two nulls are equal. Otherwise String.Compare orders the labels
        /// culture-sensitively and case-sensitively, putting a null label before any string. For
        /// example, Email against Phone gives a negative result, so Email comes first.
        /// </summary>
        internal static int _MxCompareFieldDef(MxFieldDef x, MxFieldDef y)
        {
            if (x == null)
            {
                if (y != null)
                    return -1;
                else
                    return 0;
            }


            if (y == null)
                return 1;


            return String.Compare(x.m_sFieldLabel, y.m_sFieldLabel);
        }

        // Field names and label resource ids of the lists above: each holds its own name.
        internal const string COMPANY_FIELD__COMPANY_NAME_LABEL = "COMPANY_FIELD__COMPANY_NAME_LABEL";
        /// <summary>
        /// Each _NAME string becomes a FieldName, and each _LABEL string is passed to
        /// FindLabelString as the resource id.
        /// </summary>
        internal const string COMPANY_FIELD__COMPANY_NAME_NAME = "COMPANY_FIELD__COMPANY_NAME_NAME";
        internal const string COMPANY_FIELD__CONTACT_LABEL = "COMPANY_FIELD__CONTACT_LABEL";
        internal const string COMPANY_FIELD__CONTACT_NAME = "COMPANY_FIELD__CONTACT_NAME";
        internal const string COMPANY_FIELD__WORK_CALL_RATING_LABEL = "COMPANY_FIELD__WORK_CALL_RATING_LABEL";
        internal const string COMPANY_FIELD__WORK_CALL_RATING_NAME = "COMPANY_FIELD__WORK_CALL_RATING_NAME";
        internal const string COMPANY_FIELD__WORK_CATEGORY_LABEL = "COMPANY_FIELD__WORK_CATEGORY_LABEL";
        internal const string COMPANY_FIELD__WORK_CATEGORY_NAME = "COMPANY_FIELD__WORK_CATEGORY_NAME";
        internal const string COMPANY_FIELD__WORK_MOBILE_PHONE_LABEL = "COMPANY_FIELD__WORK_MOBILE_PHONE_LABEL";
        internal const string COMPANY_FIELD__WORK_MOBILE_PHONE_NAME = "COMPANY_FIELD__WORK_MOBILE_PHONE_NAME";
        internal const string COMPANY_FIELD__WORK_PERSONAL_PHONE_LABEL = "COMPANY_FIELD__WORK_PERSONAL_PHONE_LABEL";
        internal const string COMPANY_FIELD__WORK_PERSONAL_PHONE_NAME = "COMPANY_FIELD__WORK_PERSONAL_PHONE_NAME";
        internal const string COMPANY_FIELD__WORK_PHONE_IND_LABEL = "COMPANY_FIELD__WORK_PHONE_IND_LABEL";
        internal const string COMPANY_FIELD__WORK_PHONE_IND_NAME = "COMPANY_FIELD__WORK_PHONE_IND_NAME";
        internal const string COMPANY_FIELD__WORK_UPD_USER_LABEL = "COMPANY_FIELD__WORK_UPD_USER_LABEL";
        internal const string COMPANY_FIELD__WORK_UPD_USER_NAME = "COMPANY_FIELD__WORK_UPD_USER_NAME";
        internal const string COMPANY_FIELD__WORK_USERDEF11_LABEL = "COMPANY_FIELD__WORK_USERDEF11_LABEL";
        internal const string COMPANY_FIELD__WORK_USERDEF11_NAME = "COMPANY_FIELD__WORK_USERDEF11_NAME";
        internal const string COMPANY_FIELD__WORK_USERDEF12_LABEL = "COMPANY_FIELD__WORK_USERDEF12_LABEL";
        internal const string COMPANY_FIELD__WORK_USERDEF12_NAME = "COMPANY_FIELD__WORK_USERDEF12_NAME";
        internal const string COMPANY_FIELD__WORK_USERDEF13_LABEL = "COMPANY_FIELD__WORK_USERDEF13_LABEL";
        internal const string COMPANY_FIELD__WORK_USERDEF13_NAME = "COMPANY_FIELD__WORK_USERDEF13_NAME";
        internal const string CONTACT_FIELD__REGARDING_LABEL = "CONTACT_FIELD__REGARDING_LABEL";
        internal const string CONTACT_FIELD__REGARDING_NAME = "CONTACT_FIELD__REGARDING_NAME";
        internal const string CONTACT_FIELD__REL_COMPANY_LABEL = "CONTACT_FIELD__REL_COMPANY_LABEL";
        internal const string CONTACT_FIELD__REL_COMPANY_NAME = "CONTACT_FIELD__REL_COMPANY_NAME";
        internal const string CONTACT_FIELD__WORK_ADDMAP_LABEL = "CONTACT_FIELD__WORK_ADDMAP_LABEL";
        internal const string CONTACT_FIELD__WORK_ADDMAP_NAME = "CONTACT_FIELD__WORK_ADDMAP_NAME";
        internal const string CONTACT_FIELD__WORK_ADDR_LABEL = "CONTACT_FIELD__WORK_ADDR_LABEL";
        internal const string CONTACT_FIELD__WORK_ADDR_NAME = "CONTACT_FIELD__WORK_ADDR_NAME";
        internal const string CONTACT_FIELD__WORK_CALL_RANK_FIELD_LABEL = "CONTACT_FIELD__WORK_CALL_RANK_FIELD_LABEL";
        internal const string CONTACT_FIELD__WORK_CALL_RANK_FIELD_NAME = "CONTACT_FIELD__WORK_CALL_RANK_FIELD_NAME";
        internal const string CONTACT_FIELD__WORK_CG_IND_LABEL = "CONTACT_FIELD__WORK_CG_IND_LABEL";
        internal const string CONTACT_FIELD__WORK_CG_IND_NAME = "CONTACT_FIELD__WORK_CG_IND_NAME";
        internal const string CONTACT_FIELD__WORK_CG_LABEL = "CONTACT_FIELD__WORK_CG_LABEL";
        internal const string CONTACT_FIELD__WORK_CG_NAME = "CONTACT_FIELD__WORK_CG_NAME";
        internal const string CONTACT_FIELD__WORK_COMPANYNAME_LABEL = "CONTACT_FIELD__WORK_COMPANYNAME_LABEL";
        internal const string CONTACT_FIELD__WORK_COMPANYNAME_NAME = "CONTACT_FIELD__WORK_COMPANYNAME_NAME";
        internal const string CONTACT_FIELD__WORK_COMP_ROLE_LABEL = "CONTACT_FIELD__WORK_COMP_ROLE_LABEL";
        internal const string CONTACT_FIELD__WORK_COMP_ROLE_NAME = "CONTACT_FIELD__WORK_COMP_ROLE_NAME";
        internal const string CONTACT_FIELD__WORK_EMAIL_LABEL = "CONTACT_FIELD__WORK_EMAIL_LABEL";
        internal const string CONTACT_FIELD__WORK_EMAIL_NAME = "CONTACT_FIELD__WORK_EMAIL_NAME";
        internal const string CONTACT_FIELD__WORK_FAX_IND_LABEL = "CONTACT_FIELD__WORK_FAX_IND_LABEL";
        internal const string CONTACT_FIELD__WORK_FAX_IND_NAME = "CONTACT_FIELD__WORK_FAX_IND_NAME";
        internal const string CONTACT_FIELD__WORK_FAX_LABEL = "CONTACT_FIELD__WORK_FAX_LABEL";
        internal const string CONTACT_FIELD__WORK_FAX_NAME = "CONTACT_FIELD__WORK_FAX_NAME";
        internal const string CONTACT_FIELD__WORK_INDUSTRY_LABEL = "CONTACT_FIELD__WORK_INDUSTRY_LABEL";
        internal const string CONTACT_FIELD__WORK_INDUSTRY_NAME = "CONTACT_FIELD__WORK_INDUSTRY_NAME";
        internal const string CONTACT_FIELD__WORK_INITIAL_LABEL = "CONTACT_FIELD__WORK_INITIAL_LABEL";
        internal const string CONTACT_FIELD__WORK_INITIAL_NAME = "CONTACT_FIELD__WORK_INITIAL_NAME";
        internal const string CONTACT_FIELD__WORK_JOBTITLE_LABEL = "CONTACT_FIELD__WORK_JOBTITLE_LABEL";
        internal const string CONTACT_FIELD__WORK_JOBTITLE_NAME = "CONTACT_FIELD__WORK_JOBTITLE_NAME";
        internal const string CONTACT_FIELD__WORK_LAST_UPD_USER_LABEL = "CONTACT_FIELD__WORK_LAST_UPD_USER_LABEL";
        internal const string CONTACT_FIELD__WORK_LAST_UPD_USER_NAME = "CONTACT_FIELD__WORK_LAST_UPD_USER_NAME";
        internal const string CONTACT_FIELD__WORK_LEAD_LABEL = "CONTACT_FIELD__WORK_LEAD_LABEL";
        internal const string CONTACT_FIELD__WORK_LEAD_NAME = "CONTACT_FIELD__WORK_LEAD_NAME";
        internal const string CONTACT_FIELD__WORK_LOCATION_LABEL = "CONTACT_FIELD__WORK_LOCATION_LABEL";
        internal const string CONTACT_FIELD__WORK_LOCATION_NAME = "CONTACT_FIELD__WORK_LOCATION_NAME";
        internal const string CONTACT_FIELD__WORK_OTHERS_LABEL = "CONTACT_FIELD__WORK_OTHERS_LABEL";
        internal const string CONTACT_FIELD__WORK_OTHERS_NAME = "CONTACT_FIELD__WORK_OTHERS_NAME";
        internal const string CONTACT_FIELD__WORK_OUTCOME_LABEL = "CONTACT_FIELD__WORK_OUTCOME_LABEL";
        internal const string CONTACT_FIELD__WORK_OUTCOME_NAME = "CONTACT_FIELD__WORK_OUTCOME_NAME";
        internal const string CONTACT_FIELD__WORK_PERS_ROLE_LABEL = "CONTACT_FIELD__WORK_PERS_ROLE_LABEL";
        internal const string CONTACT_FIELD__WORK_PERS_ROLE_NAME = "CONTACT_FIELD__WORK_PERS_ROLE_NAME";
        internal const string CONTACT_FIELD__WORK_PHONE_IND_LABEL = "CONTACT_FIELD__WORK_PHONE_IND_LABEL";
        internal const string CONTACT_FIELD__WORK_PHONE_IND_NAME = "CONTACT_FIELD__WORK_PHONE_IND_NAME";
        internal const string CONTACT_FIELD__WORK_PHONE_LABEL = "CONTACT_FIELD__WORK_PHONE_LABEL";
        internal const string CONTACT_FIELD__WORK_PHONE_NAME = "CONTACT_FIELD__WORK_PHONE_NAME";
        internal const string CONTACT_FIELD__WORK_REFERRED_BY_LABEL = "CONTACT_FIELD__WORK_REFERRED_BY_LABEL";
        internal const string CONTACT_FIELD__WORK_REFERRED_BY_NAME = "CONTACT_FIELD__WORK_REFERRED_BY_NAME";
        internal const string CONTACT_FIELD__WORK_UD12_LABEL = "CONTACT_FIELD__WORK_UD12_LABEL";
        internal const string CONTACT_FIELD__WORK_UD12_NAME = "CONTACT_FIELD__WORK_UD12_NAME";
        internal const string CONTACT_FIELD__WORK_UD13_LABEL = "CONTACT_FIELD__WORK_UD13_LABEL";
        internal const string CONTACT_FIELD__WORK_UD13_NAME = "CONTACT_FIELD__WORK_UD13_NAME";
        internal const string CONTACT_FIELD__WORK_UD14_LABEL = "CONTACT_FIELD__WORK_UD14_LABEL";
        internal const string CONTACT_FIELD__WORK_UD14_NAME = "CONTACT_FIELD__WORK_UD14_NAME";
        internal const string CONTACT_FIELD__WORK_UPDATE_DATE_LABEL = "CONTACT_FIELD__WORK_UPDATE_DATE_LABEL";
        internal const string CONTACT_FIELD__WORK_UPDATE_DATE_NAME = "CONTACT_FIELD__WORK_UPDATE_DATE_NAME";
        internal const string CONTACT_FIELD__WORK_USERDEF1_LABEL = "CONTACT_FIELD__WORK_USERDEF1_LABEL";
        internal const string CONTACT_FIELD__WORK_USERDEF1_NAME = "CONTACT_FIELD__WORK_USERDEF1_NAME";
        internal const string CONTACT_FIELD__WORK_USERDEF2_LABEL = "CONTACT_FIELD__WORK_USERDEF2_LABEL";
        internal const string CONTACT_FIELD__WORK_USERDEF2_NAME = "CONTACT_FIELD__WORK_USERDEF2_NAME";
        internal const string CONTACT_FIELD__WORK_USERDEF4_LABEL = "CONTACT_FIELD__WORK_USERDEF4_LABEL";
        internal const string CONTACT_FIELD__WORK_USERDEF4_NAME = "CONTACT_FIELD__WORK_USERDEF4_NAME";
        internal const string CONTACT_FIELD__WORK_USERDEF5_LABEL = "CONTACT_FIELD__WORK_USERDEF5_LABEL";
        internal const string CONTACT_FIELD__WORK_USERDEF5_NAME = "CONTACT_FIELD__WORK_USERDEF5_NAME";
        internal const string CONTACT_FIELD__WORK_USERDEF6_LABEL = "CONTACT_FIELD__WORK_USERDEF6_LABEL";
        internal const string CONTACT_FIELD__WORK_USERDEF6_NAME = "CONTACT_FIELD__WORK_USERDEF6_NAME";
        internal const string CONTACT_FIELD__WORK_USERDEF7_LABEL = "CONTACT_FIELD__WORK_USERDEF7_LABEL";
        internal const string CONTACT_FIELD__WORK_USERDEF7_NAME = "CONTACT_FIELD__WORK_USERDEF7_NAME";
        internal const string CONTACT_FIELD__WORK_WEB_ADDR_IND_LABEL = "CONTACT_FIELD__WORK_WEB_ADDR_IND_LABEL";
        internal const string CONTACT_FIELD__WORK_WEB_ADDR_IND_NAME = "CONTACT_FIELD__WORK_WEB_ADDR_IND_NAME";
        internal const string CONTACT_FIELD__WORK_WEB_ADDR_LABEL = "CONTACT_FIELD__WORK_WEB_ADDR_LABEL";
        internal const string CONTACT_FIELD__WORK_WEB_ADDR_NAME = "CONTACT_FIELD__WORK_WEB_ADDR_NAME";
    }


    /// <summary>
    /// A comparer whose SortOnField chooses label or name ordering. Both builders above sort with
    /// _MxCompareFieldDef instead of this class.
    /// </summary>
    internal class MxCompareFieldDef : System.Collections.Generic.IComparer<MxFieldDef>
    {
        /// <summary>
        /// Label ordering by default, the same key _MxCompareFieldDef uses.
        /// </summary>
        private string m_sortingField = "label";


        public string SortOnField
        {
            get
            {
                return m_sortingField;
            }
            // Any string is accepted. A value other than label or name makes Compare treat every
            // non-null pair as equal.
            set
            {
                m_sortingField = value;
            }
        }

        /// <summary>
        /// Nulls are handled as in _MxCompareFieldDef: a null comes first, and two nulls are equal.
        /// </summary>
        public virtual int Compare(MxFieldDef x, MxFieldDef y)
        {
            if (x == null)
            {
                if (y != null)
                    return -1;
                else
                    return 0;
            }


            if (y == null)
                return 1;


            // The mode test ignores case, so Label or NAME also match; the field values themselves
            // are compared case-sensitively under the current culture.
            if (String.Compare(m_sortingField, "label", true) == 0)
                return String.Compare(x.FieldLabel, y.FieldLabel);


            if (String.Compare(m_sortingField, "name", true) == 0)
                return String.Compare(x.FieldName, y.FieldName);


            // This is reached for any other mode, including null. Every non-null pair then
            // compares equal, so a sort using this comparer leaves the entries in no defined
            // order.
            return 0;
        }
    }
}
