#region Using Directives

using System;
using System.Globalization;
using System.Runtime.InteropServices;


using Valraria.SharedUtilities;
using BridaTix;

#endregion

namespace Valraria.Data
{
    /// <summary>
    /// Summary description for MxAccess
    /// </summary>
    public partial class MxAccess : IDisposable
    {
        /// <summary>
        /// Replaces the culture used for data; a null argument is stored as is, with no check.
        /// </summary>
        public void SetObjectCulture(CultureInfo pCulture)
        {
            m_oObjectCulture = pCulture;
        }

        /// <summary>
        /// The name is turned into a culture by MxField.ConvertCultureNameToCultureInfo, so name
        /// parsing rules live there.
        /// </summary>
        public void SetObjectCulture(string sCultureString)
        {
            m_oObjectCulture = MxField.createCulture( sCultureString );
        }

        public User GetLoggedInUser( string sLoginString )
        {
            // Only the first call reads the user; later calls return the cached user even when a
            // different login string is passed.
            if (m_CurrentUser == null)
            {
                string sAuthenticationToken = MxToken.RemoveCookieWrapper( sLoginString );
                // The user access object is disposed as soon as the light user record is read.
                using (UserAccess oUserAccess = new UserAccess( m_pMaHost, sAuthenticationToken ))
                {
                   // Field labels are not needed for the signed-in user, so they are switched off
                   // for this read.
                   oUserAccess.PopulateFieldLabels = false;
                   m_CurrentUser = oUserAccess.ReadLoggedInUserLight();
                }
            }

            return m_CurrentUser;
        }

        public User GetLoggedInUserLight(string sLoginString )
        {
            // Same as GetLoggedInUser, which already reads the light user record.
            return this.GetLoggedInUser( sLoginString );
        }

        public void SetCurrentUser( User CurrentUser )
        {
            // Overwrites the cache that GetLoggedInUser fills, so later calls return this user
            // without reading it again.
            m_CurrentUser = CurrentUser;
        }

        public void SetCurrentUserGroupList( GroupList groupList )
        {
            // Overwrites the cache that GetGroupListForLoggedInUser fills; passing null makes the
            // next call read the list again.
            m_GroupList = groupList;
        }

        public GroupList GetGroupListForLoggedInUser( string sLoginString )
        {
            // Lazy initialization for the thread.
            if ( m_GroupList == null)
            {

                string sAuthenticationToken = MxToken.RemoveCookieWrapper( sLoginString );

                // These are real unique ids so we don't have to convert them for the In Q.
                object oConnectionUserId = null;
                // If the out value is left null, the ToString call on the next line throws a
                // NullReferenceException.
                m_pMaHost.GetConnectionUserId(sAuthenticationToken, out oConnectionUserId);
                // The id is upper-cased before conversion, so the group search always sees one
                // letter case.
                string sConnectionUserId = User.ConvertMaExporterNullRecToInQItem(oConnectionUserId.ToString().ToUpper());


                using (GroupAccess oGroupAccess = new GroupAccess( m_pMaHost, sAuthenticationToken))
                {
                    oGroupAccess.PopulateFieldLabels = false;
                    // The group search key is built from the converted connection user id.
                    string sGroupCriteria = MxSearchString.MakeKEY( sConnectionUserId );
                    // Once stored, the list is returned on every later call whatever login string
                    // is given.
                    m_GroupList = oGroupAccess.ReadList(sGroupCriteria, MxFieldList.FIELDLIST_EXTENDED);
                }
            }

            return m_GroupList;
        }

        public bool PopulateFieldLabels
        {
            get { return m_bPopulateFieldLabels; }
            set { this.m_bPopulateFieldLabels = value; }
        }
        // PopulateFieldLabels under the name its callers use.
        internal bool populateFieldLabels
        {
            get { return m_bPopulateFieldLabels; }
            set { this.m_bPopulateFieldLabels = value; }
        }
        // The culture of the data (m_oObjectCulture), as written to the database.
        internal CultureInfo m_eCultureToUseForDbWrites
        {
            get { return m_oObjectCulture; }
            set { m_oObjectCulture = value; }
        }
        #region Attributes
        internal CultureInfo m_oObjectCulture;
        internal User m_CurrentUser;
        internal GroupList m_GroupList;
        internal bool m_bPopulateFieldLabels;
        // The COM host that creates the data objects.
        internal IMaHost m_pMaHost;
        #endregion

        /// <summary>
        /// The caches start empty and are filled on first use; the culture defaults to en-US
        /// without user overrides.
        /// </summary>
        public MxAccess()
        {
            m_CurrentUser = null;
            m_GroupList = null;
            m_oObjectCulture = new CultureInfo("en-US", false);
        }

        #region Clean-Up




        /// <summary>
        /// Drops the runtime callable wrapper's reference count on a COM object; the object must
        /// not be used through this reference afterwards. Null (an object never created) and an
        /// object that is no COM wrapper have nothing to release.
        /// </summary>
        static internal void ReleaseComObject(object o)
        {
            if (o != null && Marshal.IsComObject(o))
                Marshal.ReleaseComObject(o);
        }

        #region Destructors for Cleanup
        /// <summary>
        /// virtual method Dispose case TRUE is
        /// delete of dynamicaly created resource
        /// refined version is proposed in this class
        /// if you extend this class you need to redefined this
        /// function
        /// </summary>
        /// <param name="iDisposing">true if delete is asked by
        /// the method dispose</param>
        protected virtual void Dispose(bool iDisposing)
        {
            // Only an explicit Dispose releases anything; a call from a finalizer does nothing
            // here.
            if (iDisposing)
            {
                this.ReleaseContainedObjects();
            }
        }
        /// <summary>
        /// explicit call of destructor
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            // Nothing is left for a finalizer to do, so finalization is skipped.
            GC.SuppressFinalize(this);
        }
        private void ReleaseContainedObjects()
        {
            // currently not an containment relationship
        }
        #endregion
        #endregion
        // Constants the callers use: each holds its own name.
        internal const string DEFAULT_LABEL = "DEFAULT_LABEL";
        internal const string IndividualKeyName = "IndividualKeyName";
        internal const string LibraryAllUsersDbName = "LibraryAllUsersDbName";
        internal const string OBSYSTEM = "OBSYSTEM";
        internal const string sm_sResourceClassName = "sm_sResourceClassName";
        internal const string sm_sTeamClassName = "sm_sTeamClassName";
        internal const string sm_sUserClassName = "sm_sUserClassName";
    }
}
