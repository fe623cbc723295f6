/*
 * Models an address book as a set of named fields, kept in the inherited FieldList, plus a key
 * built from its name and server. Reset builds each field and registers it on its first call. On
 * later calls it only blanks the values, so the list never gains duplicates, and it then rebuilds
 * the key through UpdateKey. The static GenerateAddressBookKey passes a database name and server
 * to the same key helper without needing an instance. The nested SystemSettings class carries
 * per-book options; its constructor fills only the database name, which the host parses from the
 * login string.
 */
using System;
using BridaTix;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace Valraria.Data
{
    ///<summary>
    ///Creates a AddressBook object.
    ///</summary>
    [Serializable]
    public class AddressBook : MxAbObject
    {
        /// <summary>
        /// Name and Server are the two inputs to UpdateKey, so after either changes the key does
        /// not follow until UpdateKey runs again.
        /// </summary>
        public MxString Name;
        public MxString Server;
        public MxString Type;
        public MxString Path;
        /// <summary>
        /// When this holds any text, DisplayName returns it in place of Name.
        /// </summary>
        public MxString AlternateDisplayName;
        /// <summary>
        /// Bit field that backs WindowsAuthentication. It is not added to FieldList itself; only
        /// the boolean field that reads from it is.
        /// </summary>
        internal MxBitMaster Authentication;
        public MxBoolean WindowsAuthentication;

        /// <summary>Settings of an address book.</summary>
        [Serializable]
        public class SystemSettings
        {
            protected bool m_SysAssignAbId;
            protected bool m_SysAssignOppId;
            protected bool m_SysAssignCampId;
            protected bool m_TapiFormat;
            protected bool m_NotifyPartner;
            protected bool m_ShowOnlyMyGroups;
            protected string m_AbName;
            protected string m_DbName;
            protected string m_OverviewTitle;
            protected string m_IdPrefix;
            protected FiscalYearStartMonth m_FiscalYearStart;

            /// <summary>
            /// Of the two values the host parses from the login string, only the database name is
            /// stored. Every other setting keeps its type default until it is set through its
            /// accessor.
            /// </summary>
            internal SystemSettings(IMaHost pHost, String sLoginString)
            {
                object sqlSvr=null, sqlDb=null;

                // The login string passes through GetSqlConnectionString before the host parses
                // it, and that method returns it unchanged.
                sLoginString = MxToken.GetSqlConnectionString(sLoginString);

                // Parse instance (or database server) name from connection string
                pHost.GetConnectionDbServer(sLoginString, out sqlSvr);

                // Parse database name from connection string
                pHost.GetConnectionDatabase(sLoginString, out sqlDb);
                // The host hands back the database name as an out object, which is turned into
                // text here.
                m_DbName = sqlDb.ToString();
            }

            #region Accessors
            /// <summary>
            /// Each bool accessor in this class is marshalled as a one-byte value for interop
            /// callers, matching the U1 attributes used on the other bool members.
            /// </summary>
            public bool SystemToAssignAbEntryId {
                [return: MarshalAs(UnmanagedType.U1)]
                get { return m_SysAssignAbId; }
                [param: MarshalAs(UnmanagedType.U1)]
                set { m_SysAssignAbId = value; }
            }

            public bool SystemToAssignOpportunityId {
                [return: MarshalAs(UnmanagedType.U1)]
                get { return m_SysAssignOppId; }
                [param: MarshalAs(UnmanagedType.U1)]
                set { m_SysAssignOppId = value; }
            }

            public bool SystemToAssignCampaignId {
                [return: MarshalAs(UnmanagedType.U1)]
                get { return m_SysAssignCampId; }
                [param: MarshalAs(UnmanagedType.U1)]
                set { m_SysAssignCampId = value; }
            }

            public bool TapiFormatPhoneNumber {
                [return: MarshalAs(UnmanagedType.U1)]
                get { return m_TapiFormat; }
                [param: MarshalAs(UnmanagedType.U1)]
                set { m_TapiFormat = value; }
            }


            public bool NotifyPartner {
                [return: MarshalAs(UnmanagedType.U1)]
                get { return m_NotifyPartner; }
                [param: MarshalAs(UnmanagedType.U1)]
                set { m_NotifyPartner = value; }
            }


            public bool ShowOnlyMyGroups {
                [return: MarshalAs(UnmanagedType.U1)]
                get { return m_ShowOnlyMyGroups; }
                [param: MarshalAs(UnmanagedType.U1)]
                set { m_ShowOnlyMyGroups = value; }
            }

            public string DatabaseName {
                get { return  m_DbName; }
                set { m_DbName = value; }
            }

            public string AddressBookName {
                get { return m_AbName; }
                set { m_AbName = value; }
            }

            public string OverviewPageTitle {
                get { return m_OverviewTitle; }
                set { m_OverviewTitle = value; }
            }

            public string IdPrefix {
                get { return m_IdPrefix; }
                set { m_IdPrefix = value; }
            }

            public FiscalYearStartMonth FiscalYearStart {
                get { return m_FiscalYearStart; }
                set { m_FiscalYearStart = value; }
            }
            #endregion
        }


        #region Constructors
        /// <summary>Constructor</summary>
        /// <returns>None</returns>
        public AddressBook()
        {
            // in case if the constructor throws, we have to release all references to objects etc.
            bool bSuccess = false;
            // If Reset throws, bSuccess stays false, and the finally block disposes the base
            // object before the exception leaves the constructor.
            try
            {
                // Initialize the internal variables
                Reset();
                bSuccess = true;
            }
            finally
            {
                if(!bSuccess)
                {
                    base.Dispose(true);
                }
            }
        }
        #endregion

        #region Methods

        private void CleanUp()
        {
        }

        ///<summary>
        ///Resets the AddressBook object to its default state.
        ///</summary>
        ///<returns>None</returns>
        public void Reset()
        {
            if(null == Name)
            {
                // First Reset only: the label text is filled when populateFieldLabels is set and
                // is otherwise empty, and the new field is appended to FieldList once.
                Name = new MxString("Name", populateFieldLabels ? "Name" : "", 0, 60, false);
                FieldList.Add(Name);
            }
            else
            {
                // Later Reset calls blank the existing object in place, so FieldList keeps
                // pointing at the same instance.
                Name.m_sValue = "";
            }

            if(null == Server)
            {
                Server = new MxString("server", populateFieldLabels ? "Server Name" : "", 0, 60, false);
                FieldList.Add(Server);
            }
            else
            {
                Server.m_sValue = "";
            }

            if(null == Type)
            {
                Type = new MxString("Type", populateFieldLabels ? "Database Type" : "", 0, 60, false);
                FieldList.Add(Type);
            }
            else
            {
                Type.m_sValue = "";
            }

            if(null == Path)
            {
                Path = new MxString("Path", populateFieldLabels ? "UNC " : "", 0, 60, false);
                FieldList.Add(Path);
            }
            else
            {
                Path.m_sValue = "";
            }

            if(null == AlternateDisplayName)
            {
                AlternateDisplayName = new MxString("FullName", populateFieldLabels ? "Display Name" : "", 0, 256, false);
                FieldList.Add(AlternateDisplayName);
            }
            else
            {
                AlternateDisplayName.m_sValue = "";
            }

            if(null == Authentication)
            {
                // The bit field starts at zero, which leaves WindowsAuthentication false.
                Authentication = new MxBitMaster(0);
            }
            else
            {
                Authentication.m_iValue = 0;
            }

            if(null == WindowsAuthentication)
            {
                // The boolean takes Authentication by reference and reads its value from that bit
                // field.
                WindowsAuthentication = new MxBoolean("WindowsAuth", populateFieldLabels ? "Windows Authentication" : "", ref Authentication, 1, false, false);
                FieldList.Add(WindowsAuthentication);
            }
            else
            {
                // The flag is cleared through its master bit field rather than through a value of
                // its own.
                WindowsAuthentication.master.m_iValue = 0;
            }
            // Rebuilds the key from the now empty Name and Server so the key agrees with the reset
            // fields.
            UpdateKey();
        }

        /// <summary>
        /// Generates the key of an address book from the given database name and server instance.
        /// </summary>
        /// <returns>The key string.</returns>
        static public string GenerateAddressBookKey(string databaseName, string databaseServer)
        {
            // A fresh key is filled by the same MakeKeyForAddressBook helper that UpdateKey
            // applies to an instance's Name and Server.
            MxKey composite = new MxKey();
            MxAbObject.MakeKeyForAddressBook(composite, databaseName, databaseServer);
            return composite.ToString();
        }
        
        /// <summary>
        /// Updates the instance's key after setting database and database server fields.
        /// </summary>
        internal void UpdateKey() 
        {
           // Name and Server are turned into text and become the two parts of m_key. Code that
           // sets either field should call this afterwards.
           MxAbObject.MakeKeyForAddressBook(m_key, Name.ToString(), Server.ToString());
        }

        public override void ResetKey(string sKey)
        {

        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the value of the WindowsAuthentication field.
        /// </summary>
        public bool RequiresWindowsAuthentication
        {
            // Reads the WindowsAuthentication flag, which Reset sets to false.
            [return: MarshalAs(UnmanagedType.U1)]
            get { return WindowsAuthentication.Value; }
        }

        /// <summary>
        /// Gets the name of the address book.
        /// </summary>
        public string DisplayName
        {
            // Example: with AlternateDisplayName empty and Name set to Sales, the result is Sales.
            // Any non-empty alternate name wins over Name.
            get { return ((0 == AlternateDisplayName.m_sValue.Length) ? Name.m_sValue : AlternateDisplayName.m_sValue); }
        }

        #endregion


        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if(disposing)
            {
                try
                {
                    // CleanUp has nothing to release here. base.Dispose(true) sits in the finally
                    // block, so the base object is released even if CleanUp throws.
                    CleanUp();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                // When disposing is false, this class does no cleanup of its own and passes false
                // on to the base.
                base.Dispose(false);
            }
        }
    }

}
