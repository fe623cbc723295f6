using System;
using System.Collections.Generic;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security.Permissions;
using System.Text;

namespace Valraria.Data
{
    /// <summary>
    /// Class describing how duplicate checking is performed in Company Adressbook dialog
    /// </summary>
    public class AbDuplicateCheckingRule
    {

        /// <summary>
        /// Class containing information about a duplicate checking rule for a specific duplicate checking list.
        /// To retrieve a specific duplicate checking list, use the DuplicateCheckList properties.
        /// This class is not meant to be instantiated from outside the AbDuplicateCheckingRul class
        /// </summary>
        public class AbDupCheckList
        {
            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="listId">Setting in which dup checking list to checl, 10501 , 10502, or 10503</param>
            public AbDupCheckList(string listId)
            {
                // All three field codes start empty. Empty means the field is not used, and
                // ToString skips it.
                m_thirdFieldCode = string.Empty;
                m_secondFieldCode = string.Empty;
                m_firstFieldCode = string.Empty;
                m_DupcheckListCode = listId;
            }

            /// <summary>
            /// Setting in which dup checking list to checl, 10501 , 10502, or 10503
            /// </summary>
            public string DuplicateCheckListCode
            {
                get { return m_DupcheckListCode; }
                set { m_DupcheckListCode = value; }
            }

            /// <summary>
            /// The field value caused by the value of this field will be used when checking for duplicates.
            /// Empty string means field is not used for duplicate checking
            /// </summary>
            public string FirstFieldCode
            {
                get { return m_firstFieldCode; }
                set { m_firstFieldCode = value; }
            }

            /// <summary>
            /// The field value caused by the value of this field will be used when checking for duplicates.
            /// Empty string means field is not used for duplicate checking
            /// </summary>
            public string SecondFieldCode
            {
                get { return m_secondFieldCode; }
                set { m_secondFieldCode = value; }
            }

            /// <summary>
            /// The field value caused by the value of this field will be used when checking for duplicates.
            /// Empty string means field is not used for duplicate checking
            /// </summary>
            public string ThirdFieldCode
            {
                get { return m_thirdFieldCode; }
                set { m_thirdFieldCode = value; }
            }

            /// <summary>
            /// Method used to parse setting items into the correct fields. This 
            /// method is not meant to be used from outside the library
            /// </summary>
            /// <param name="value"></param>
            public void Load(string value)
            {
                // Null or empty input leaves every field code unchanged.
                if (value != null)
                {
                    if (0 < value.Length)
                    {
                        // Tokens alternate between a label and a code, and only the odd positions
                        // are kept. For example, "a@X@b@Y@c@Z" gives X, Y and Z. Fields with no
                        // matching token keep their previous value.
                        string[] itemData = value.Split(new char[] { '@' }, StringSplitOptions.RemoveEmptyEntries);
                        if (1 < itemData.Length)
                        {
                            this.m_firstFieldCode = itemData[1];
                        }
                        if (3 < itemData.Length)
                        {
                            this.m_secondFieldCode = itemData[3];
                        }
                        if (5 < itemData.Length)
                        {
                            this.m_thirdFieldCode = itemData[5];
                        }
                    }
                }
            }

            public override string ToString()
            {
                // Each non-empty code adds "@<list code> = <field code>". For example, list 10501
                // with codes X and Y gives "@10501 = X@10501 = Y".
                StringBuilder rt = new StringBuilder();
                if (!string.IsNullOrEmpty(m_firstFieldCode))
                {
                    rt.Append(String.Format("@{0} = {1}", this.m_DupcheckListCode, this.m_firstFieldCode));
                }

                if (!string.IsNullOrEmpty(m_secondFieldCode))
                {
                    rt.Append(String.Format("@{0} = {1}", this.m_DupcheckListCode, this.m_secondFieldCode));
                }

                if (!String.IsNullOrEmpty(m_thirdFieldCode))
                {
                    rt.Append(String.Format("@{0} = {1}", this.m_DupcheckListCode, this.m_thirdFieldCode));
                }
                return rt.ToString();
            }

            private string m_firstFieldCode;

            private string m_secondFieldCode;

            private string m_thirdFieldCode;

            private string m_DupcheckListCode;
        }


        /// <summary>
        /// Constructor
        /// </summary>
        public AbDuplicateCheckingRule()
        {
            // The order of these adds fixes the indices that DuplicateCheckList1..3 read. List 1
            // is 10501, list 2 is 10502 and list 3 is 10503.
            mv_dupCheckList = new List<AbDupCheckList>();
            mv_dupCheckList.Add(new AbDupCheckList("10501"));
            mv_dupCheckList.Add(new AbDupCheckList("10502"));
            mv_dupCheckList.Add(new AbDupCheckList("10503"));
        }

        /// <summary>
        /// Property retrieving duplicate checking list 1, it contains the field codes
        /// that will be used when withs checking for duplicate entries
        /// </summary>
        public AbDupCheckList DuplicateCheckList1 { get { return mv_dupCheckList[0]; } }

        /// <summary>
        /// Property retrieving duplicate checking list 2, it contains the field codes
        /// that will be used when withs checking for duplicate entries
        /// </summary>
        public AbDupCheckList DuplicateCheckList2 { get { return mv_dupCheckList[1]; } }

        /// <summary>
        /// Property retrieving duplicate checking list 3, it contains the field codes
        /// that will be used when withs checking for duplicate entries
        /// </summary>
        public AbDupCheckList DuplicateCheckList3 { get { return mv_dupCheckList[2]; } }



        /// <summary>
        /// If this is true, it is possible to enter company that 
        /// are not alike
        /// </summary>
        public bool AllowPartialMatch
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_allowPartialMacth; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { m_allowPartialMacth = value; }
        }

        /// <summary>
        /// Determines if duplicate checking is done in company addressbook company dialog
        /// </summary>
        public bool Enabled
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_enabled; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { m_enabled = value; }
        }

        /// <summary>
        /// Gets or sets the duplicate checking rule for company user dialog override
        /// </summary>
        public string OverwriteUser
        {
            get { return m_databaseOverrideForUser; }
            set { m_databaseOverrideForUser = value; }
        }

        /// <summary>The three duplicate checking lists, in the order of DuplicateCheckList1..3.</summary>
        public List<AbDupCheckList> DuplicateCheckLists { get { return mv_dupCheckList; } }

        internal List<AbDupCheckList> mv_dupCheckList;
        private bool m_allowPartialMacth;
        private bool m_enabled;
        private string m_databaseOverrideForUser;
    };
}
