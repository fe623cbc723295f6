/*
 * Builds a per-user default case key and keeps case objects in a list that can be read by position
 * or by key. DefaultCSCaseEntry takes only the value part of a supplied key, upper-cases it, puts
 * it between two fixed pieces of text and gives the result a fixed object name. CSCaseList wraps
 * CollectionBase: key lookups scan the items in order and compare each item's key string with the
 * requested one. Disposal goes through the standard Dispose(bool) pattern.
 */
using Valraria.SharedUtilities;
using System;
using System.Collections;

namespace Valraria.Data {

    /// <summary>
    /// The default custom service log case entry.
    /// </summary>
    [Serializable]
    public class DefaultCSCaseEntry : CSCase {

        // Constructors -------------------------------------------------------------------

        public DefaultCSCaseEntry() {
        }

        // Methods ------------------------------------------------------------------------

        public static string GetDefaultEntryKey(string sCurrentUserKey) {
            // Only the Value part of the caller's key is used and its object name is dropped, so
            // keys that differ only in object name produce the same default key.
            string sUserId = new MxKey(sCurrentUserKey).Value;
            MxKey pKey = new MxKey();
            // Upper-casing the user id makes ids that differ only in letter case map to one
            // default entry key.
            pKey.Value = string.Concat(ar.coe(17431), sUserId.ToUpper(), ar.coe(14463));
            pKey.ObjectName = ar.coe(19219);
            return pKey.ToString();
        }

    }

    /// <summary>
    /// A collection for storing CSCase objects.
    /// </summary>
    public class CSCaseList : CollectionBase, IDisposable {

        // Constructors -------------------------------------------------------------------

        public CSCaseList() {
        }

		// Standard Methods ---------------------------------------------------------------

		private void E_Dispose() {
		}

        // MA Methods ---------------------------------------------------------------------

        public int Add(CSCase pCSCase) {
            return List.Add(pCSCase);
        }

        /// <summary>
        /// Valid indexes run from 0 to Count-1, so an empty list rejects every index, and a bad
        /// index raises OverflowException rather than the exception RemoveAt would raise.
        /// </summary>
        public void Remove(int iIndex) {
            // Check to see if there is a widget at the supplied index.
            if ((iIndex >= 0) & (iIndex <= Count - 1))
                List.RemoveAt(iIndex);
            else
                throw new OverflowException(ar.coe(22930));
        }

        public void Insert(int index, CSCase value) {
            List.Insert(index, value);
        }

        public void SetItem(int index, CSCase value) {
            List[index] = value;
        }

        //find by key
        public CSCase GetItem(String sKey) {
            // This is a linear scan, and the first item whose key string compares equal through
            // CompareTo is returned, so a later item with a duplicate key is never found this way.
            for (int i = 0; i < List.Count; i++) {
                CSCase pTestCSCase = List[i] as CSCase;
                string sTestKey = pTestCSCase.m_key.ToString();
                if (0 == sTestKey.CompareTo(sKey))
                    return pTestCSCase;
            }

            // Reaching this line means nothing matched, and the caller gets an exception rather
            // than null.
            throw new MxFindObjectException(sKey);
        }

        /// <summary>
        /// Runs the same search as GetItem, so it also throws when no key matches.
        /// </summary>
        public CSCase this[string sKey] {
            get {
                for (int i = 0; i < List.Count; i++) {
                    CSCase pTestCSCase = List[i] as CSCase;
                    string sTestKey = pTestCSCase.m_key.ToString();
                    if (0 == sTestKey.CompareTo(sKey))
                        return pTestCSCase;
                }

                throw new MxFindObjectException(sKey);
            }
        }

        public CSCase this[int index] {
            get { return List[index] as CSCase; }
            set { List[index] = value; }
        }
        #region " IDisposable Support "
        /// <summary>
        /// Only a disposing call (true) runs the cleanup hook; a false call does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if (disposing) {
                E_Dispose();
            }
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
