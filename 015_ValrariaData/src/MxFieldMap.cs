#region Using Directives

using System;
using System.Collections;

#endregion

namespace Valraria.Data
{
    /// <summary>
    /// derived Hashtable to manage long object name like
    /// Account
    /// Class MxFieldMap
    /// </summary>
    [Serializable()]
    public class MxFieldMap : System.Collections.Hashtable, IDisposable
    {

        /// <summary>
        /// Add annotated with MXFieldInfo
        /// </summary>
        /// <param name="sKey">key, stored in upper case</param>
        /// <param name="info">field info stored under the key</param>
        public void Add(string sKey, MxFieldInfo info)
        {
            // Keys are upper-cased with the invariant culture, so "Account" and "ACCOUNT" count as
            // the same key. A second Add with such a key throws ArgumentException, and so does a
            // null key.
            base.Add(sKey.ToUpperInvariant(), info);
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
            // Disposing does not clear the table; the entries stay reachable.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        private void ReleaseContainedObjects()
        {
        }
        #endregion
    }
}
