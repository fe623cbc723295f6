#region Using Directives

using System;
using Valraria.SharedUtilities;

#endregion

namespace Valraria.Data
{
    /// <summary>
    /// Summary description for MxFieldInfo
    /// </summary>
    [Serializable()]
    public class MxFieldInfo : IDisposable
    {
        /// <summary>
        /// Every search comparison and search constant starts unsupported and must be switched on
        /// one by one.
        /// </summary>
        internal MxFieldInfo(string sMaAccessName)
        {
            m_sMaAccessName = sMaAccessName;
            m_bCanEQ = false;
            m_bCanNEQ = false;
            m_bCanLIKE = false;
            m_bCanNLIKE = false;
            m_bCanRANGE = false;
            m_bCanNRANGE = false;
            m_bSupportUserSearchConstant = false;
            m_bSupportDateSearchConstant = false;
        }

        /// <summary>
        /// Read-only source field name (Contact, Company, e.g.)
        /// </summary>
        internal string MaAccessName
        {
            get { return m_sMaAccessName; }
        }

        /// <summary>
        /// Gets or sets MaAccessName field info is search by date constant
        /// </summary>
        internal bool SupportDateSearchConstant
        {
            get { return m_bSupportDateSearchConstant; }
            set { m_bSupportDateSearchConstant = value; }
        }

        /// <summary>
        /// Like SupportDateSearchConstant, but for user search constants.
        /// </summary>
        internal bool SupportUserSearchConstant
        {
            get { return m_bSupportUserSearchConstant; }
            set { m_bSupportUserSearchConstant = value; }
        }

        /// <summary>
        /// Source: CanEQ from Inq.  True if we support EQ search
        /// </summary>
        internal bool CanEQ
        {
            get { return m_bCanEQ; }
            set { m_bCanEQ = value; }
        }

        /// <summary>
        /// Source: CanNEQ from Inq.  True if we support NEQ search
        /// </summary>
        internal bool CanNEQ
        {
            get { return m_bCanNEQ; }
            set { m_bCanNEQ = value; }
        }

        /// <summary>
        /// Source: CanLIKE from Inq.  True if we support LIKE search
        /// </summary>
        internal bool CanLIKE
        {
            get { return m_bCanLIKE; }
            set { m_bCanLIKE = value; }
        }

        /// <summary>
        /// Source: CanNLIKE from Inq.  True if we support NLIKE search
        /// </summary>
        internal bool CanNLIKE
        {
            get { return m_bCanNLIKE; }
            set { m_bCanNLIKE = value; }
        }

        /// <summary>
        /// Source: CanRANGE from Inq.  True if we support RANGE search
        /// </summary>
        internal bool CanRANGE
        {
            get { return m_bCanRANGE; }
            set { m_bCanRANGE = value; }
        }

        /// <summary>
        /// Source: CanNRANGE from Inq.  True if we support NRANGE search
        /// </summary>
        internal bool CanNRANGE
        {
            get { return m_bCanNRANGE; }
            set { m_bCanNRANGE = value; }
        }

        /// <summary>
        /// m_MaAccessFieldName
        /// </summary>
        private string m_sMaAccessName;

        /// <summary>
        /// Each flag says whether the field supports that comparison; all of them start false in
        /// the constructor.
        /// </summary>
        private bool m_bCanEQ;
        private bool m_bCanNEQ;
        private bool m_bCanLIKE;
        private bool m_bCanNLIKE;
        private bool m_bCanRANGE;
        private bool m_bCanNRANGE;
        private bool m_bSupportDateSearchConstant;
        private bool m_bSupportUserSearchConstant;

        #region Clean-Up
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
            // Only an explicit Dispose releases anything; there are no contained objects at
            // present.
            if (iDisposing)
            {
                this.ReleaseContainedObjects();
            }
        }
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
    }
}
