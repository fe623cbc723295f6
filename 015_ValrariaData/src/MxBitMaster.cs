using System;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security.Permissions;


namespace Valraria.Data
{
    /// <summary>
    /// Information of which fields a bit mask field has turned on and off
    /// </summary>
    [Serializable()]
    public class MxBitMaster : IDisposable
    {

        #region IDisposable Members

        /// <summary>
        /// Dispose of any resources held by this MxBitMaster instance
        /// </summary>
        /// <param name="disposing">Set to true if called by user software, false if called from the destructor</param>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                doFinalize();

            }
        }

        /// <summary>
        /// Dispose of any resources held by this MxBitMaster instance
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        private void doFinalize() { }


        /// <summary>
        /// Prevent direct use of this property, but use by derived classes to get the 
        /// backing value (this improves performance)
        /// </summary>
        internal Int32 Value
        {
            // The raw bit value. Setting it applies no validation.
            get { return m_iValue; }
            set { m_iValue = value; }
        }

        /// <summary>
        /// Prevent direct use of this property, but use by derived classes to get the 
        /// backing value (this improves performance)
        /// </summary>
        internal Int32 ValueNoCheck
        {
            set { m_iValue = value; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="iValue">The database value used by this instance</param>
        public MxBitMaster(Int32 iValue)
        {
            m_iValue = iValue;
        }

        internal Int32 m_iValue;	// The value with turned on/off bits set
    }
}
