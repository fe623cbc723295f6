using System;
using System.Globalization;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security.Permissions;

namespace Valraria.Data
{
    /// <summary>
    /// MxField is the base data type for field used in object that is
    /// related to a databse (like MxAbCompanyAdress class). The MxField derived classes
    /// are direct converted to a database field type.
    ///  
    /// </summary>
    [Serializable()]
    public abstract class MxField : IDisposable
    {

        /// <summary>
        /// Gets or sets a user-defined object that provides additional information about this MxData instance.
        /// </summary>
        public object Tag
        {
            get { return m_Tag; }
            set { m_Tag = value; }
        }

        /// <summary>
        /// This fieldname is identifice what this MxField data type instance. Regardless of it design time language, this
        /// FieldName is English name.
        /// </summary>
        public string FieldName { get { return m_sFieldName; } }


        /// <summary>
        /// Get the name which is displayed on the form (label) if the field physical name is hide explicit
        /// </summary>
        public string FieldLabel { get { return m_sFieldLabel; } }

        /// <summary>
        /// Get Or Set the database field name
        /// </summary>
        public string FieldDbName { get { return m_PhysicalName; } set { m_PhysicalName = value; } }

        /// <summary>
        /// Can this field have its value modified?
        /// </summary>
        public bool Modifiable { [return: MarshalAs(UnmanagedType.U1)] get { return m_bModifiable; } }

        /// <summary>
        /// Gets the resource ID of this field as set by the template which created 
        /// this instance.
        /// </summary>
        public string ResourceId { get { return m_sResourceId; } }

        /// <summary>
        /// Gets the option list ID of this field as set by the template which created 
        /// this instance
        /// </summary>
        public int OptionListId { get { return m_iOptionListId; } }

        /// <summary>
        /// Get the mandatory property of field.
        /// </summary>
        public bool Mandatory { [return: MarshalAs(UnmanagedType.U1)] get { return m_bMandatory; } }

        /// <summary>
        /// Is the option list exclusive on data other than fixed lists 
        /// </summary>
        public bool OptionListExclusive { [return: MarshalAs(UnmanagedType.U1)] get { return m_bOptionListExclusive; } }

        /// <summary>
        /// Check if an option list is defined for this instance
        /// </summary>
        public bool OptionListDefined { [return: MarshalAs(UnmanagedType.U1)] get { return 0 != m_iOptionListId ? true : false; } }

        /// <summary>
        /// Returns the key string presentation of the option list of this value
        /// </summary>
        public string Key { get { return getKey(); } }


        /// <summary>
        /// Retrieves a string representation of the value in this MxField
        /// according to the database value used when creating this field
        /// </summary>
        /// <param name="pCulture">The culture used for formatting</param>
        /// <param name="sCurrencyPrefix">The currency code used for display</param>
        /// <returns>String containing the value of this field in human readable format.</returns>
        public abstract string ToFriendlyString(CultureInfo pCulture, string sCurrencyPrefix);

        /// <summary>
        /// Retrieves a string representation of the value in this MxField
        /// according to the database value used when creating this field
        /// Call Dispose to clean up resources.
        /// </summary>
        /// <returns>String containing the value of this field in human readable format.</returns>
        public virtual string ToFriendlyString(CultureInfo pCulture, string sCurrencyPrefix, [MarshalAs(UnmanagedType.U1)] bool bUseShortFormat)
        {
            // By default the short-format and duration-name variants ignore their extra argument.
            // Every overload ends in the abstract two-argument form.
            return ToFriendlyString(pCulture, sCurrencyPrefix);
        }

        /// <summary>
        /// Retrieves a string representation of the value in this MxField
        /// according to the database value used when creating this field
        /// Call Dispose to clean up resources.
        /// </summary>
        /// <param name="DurationNames">Custom names to display the magnitudes in Duration objects</param>
        /// <returns>String containing the value of this field in human readable format.</returns>
        public virtual string ToFriendlyString(CultureInfo pCulture, string sCurrencyPrefix, MxDurationNames DurationNames)
        {
            return ToFriendlyString(pCulture, sCurrencyPrefix);
        }


        /// <summary>
        /// Retrieves a string representation of the value in this MxField
        /// according to the database value used when creating this field
        /// Call Dispose to clean up resources.
        /// </summary>
        /// <returns>String containing the value of this field in human readable format.</returns>
        public virtual string ToFriendlyString(CultureInfo pCulture)
        {
            return ToFriendlyString(pCulture, "");
        }

        /// <summary>
        /// Retrieves a string representation of the value in this MxField
        /// according to the database value used when creating this field
        /// Call Dispose to clean up resources.
        /// </summary>
        /// <param name="sCultureString">The string from the characters that determine culture and date/time formatting</param>
        /// <param name="sCurrencyPrefix">The MxField MxObject-ini settings may specify one or more currencies. The currency-ini setting for the MxField instance
        ///  designates which of these currencies is the object currency. Object currencies may be overridden via Currency Code remapping to arrive at a final
        ///  code that is used for display. When sCurrencyPrefix is empty, this ToFriendlyString uses the object currency stored in Valraria. When 
        ///  sCurrencyPrefix is non-empty, we use it as the three-character ISO 4217 Currency Code for display and apply both Currency Code remapping and
        ///  Currrency Format ini settings, just as if sCurrencyPrefix had come from some other MxField instance.</param>
        /// <returns>String containing the value of this field in human readable format.</returns>
        public string ToFriendlyString(string sCultureString, string sCurrencyPrefix)
        {
            CultureInfo pCulture = createCulture(sCultureString);
            return ToFriendlyString(pCulture, sCurrencyPrefix);
        }

        /// <summary>
        /// Retrieves a string representation of the value in this MxField
        /// according to the database value used when creating this field
        /// Call Dispose to clean up resources.
        /// </summary>
        /// <param name="sCultureString">The string from the characters that determine culture and date/time formatting</param>
        /// <returns>String containing the value of this field in human readable format.</returns>
        public string ToFriendlyString(string sCultureString)
        {
            string sCurrencyString = "";   // sCurrencyPrefix is not specified.
            CultureInfo pCulture = createCulture(sCultureString);
            return ToFriendlyString(pCulture, sCurrencyString);
        }

        /// <summary>
        /// Retrieves a string representation of the value in this MxField
        /// according to the database value used when creating this field
        /// Call Dispose to clean up resources.
        /// </summary>
        /// <returns>String containing the value of this field in human readable format.</returns>
        public virtual string ToFriendlyString()
        {
            return ("");
        }

        /// <summary>
        /// Creates a key from this instance
        /// </summary>
        /// <returns>The created key string</returns>
        private string getKey()
        {
            // The key is encoded from "LS@<list id>@<variable>". For example, list 12 with
            // variable 3 encodes "LS@12@3".
            MxKey key = new MxKey();
            key.ObjectName = "LS";
            key.Value = Convert.ToString(m_iOptionListId) + "@" + Convert.ToString(m_iOptionListVariable);
            return key.ToString();
        }

        // Internal methods
        //*************************************************************

        internal string InternalFieldName { get { return m_sFieldName; } set { m_sFieldName = value; } }

        internal string InternalFieldLabel { get { return m_sFieldLabel; } set { m_sFieldLabel = value; } }

        /// <summary>
        /// Get Or Set the mandatory property of field.
        /// </summary>
        internal bool InternalMandatory { [return: MarshalAs(UnmanagedType.U1)] get { return m_bMandatory; } [param: MarshalAs(UnmanagedType.U1)] set { m_bMandatory = value; } }

        /// <summary>
        /// Is the option list exclusive on data other than fixed lists 
        /// </summary>
        internal bool InternalOptionListExclusive { [param: MarshalAs(UnmanagedType.U1)] set { m_bOptionListExclusive = value; } }

        internal int InternalOptionListId { get { return m_iOptionListId; } set { m_iOptionListId = value; } }

        internal int InternalOptionListVariable { get { return m_iOptionListVariable; } set { m_iOptionListVariable = value; } }

        /// <summary>
        /// Falls back to en-US when the culture name is empty, unknown or null. The null case
        /// throws on Length and is caught. User overrides are always disabled, so formatting does
        /// not depend on machine settings.
        /// </summary>
        internal static CultureInfo createCulture(string sCultureString)
        {
            CultureInfo culture = new CultureInfo("en-US", false);
            try
            {
                if (0 < sCultureString.Length)
                    culture = new CultureInfo(sCultureString, false);
            }
            catch (Exception e)
            {
                culture = new CultureInfo("en-US", false);
            }
            return culture;
        }

        // These forward to createCulture.
        internal static CultureInfo CreateCI(string sCultureString) { return createCulture(sCultureString); }
        internal static CultureInfo GetCultureInfoFromCode(string sCultureString) { return createCulture(sCultureString); }

        // Sets InternalOptionListId.
        internal int OptionListID { set { m_iOptionListId = value; } }

        // The text of the value, for callers that hold the field as an MxField.
        internal string m_sValue { get { return ToString(); } }

        internal void checkModifiable()
        {
            if (!m_bModifiable)
                throw new MxModifiableFieldException(m_sFieldName);
        }

        internal void checkMandatory()
        {
            if (m_bMandatory)
                throw new MxMandatoryFieldException(m_sFieldName);
        }

        /// <summary>
        /// Returns true if the value store in this instance is null
        /// </summary>
        abstract public bool IsNull
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }
        internal string m_sFieldName;
        internal string m_sFieldLabel;
        internal string m_sResourceId;
        internal string m_PhysicalName;
        internal bool m_bModifiable;
        internal bool m_bMandatory;
        internal bool m_bOptionListExclusive;
        internal int m_iOptionListId;
        internal int m_iOptionListVariable;

        [NonSerialized]
        internal Object m_Tag;

        /// <summary>
        /// Constructor
        /// </summary>
        public MxField()
        {
            m_sFieldName = m_sFieldLabel = "";
        }
        #region IDisposable Members

        /// <summary>
        /// Implement this method for things to do in Dispose
        /// </summary>
        /// <param name="disposing">true if called from user code, false if called from finalizer</param>
        virtual protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
                doFinalize();
        }


        /// <summary>
        /// Dispose of any resources held by this MxData instance, invalidate the instance
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Finalization is suppressed after an explicit Dispose.
            GC.SuppressFinalize(this);   // This object no longer needs it's finalizer
        }

        #endregion

        private void doFinalize() { }
        // Constants the callers use: each holds its own name.
        internal const string ALTERNATESORT = "ALTERNATESORT";
        internal const string CODEID = "Code_Id"; // the column the next free code id is looked up by
        internal const string PARENTFOLDER = "PARENTFOLDER";
        internal const string TEXTA = "TEXTA";
        internal const string TYPEID = "Type_Id"; // the column the next free type id is looked up by
        internal const string sxM_IF_ENUM_TABLE = "sxM_IF_ENUM_TABLE";
        internal const string sxM_IF_ENUM_TYPE = "sxM_IF_ENUM_TYPE";
        internal const string sxM_IF_READONLY_ID = "sxM_IF_READONLY_ID";
        internal const string sxM_IF_READ_ONLY_GROUP = "sxM_IF_READ_ONLY_GROUP";
        internal const string sxM_IF_SETTING_ID = "sxM_IF_SETTING_ID";
        internal const string sxM_IF_SO_TYPE = "sxM_IF_SO_TYPE";
        internal const string sxMx_T_PROCESS_INFO_type_name = "sxMx_T_PROCESS_INFO_type_name";
    }
}
