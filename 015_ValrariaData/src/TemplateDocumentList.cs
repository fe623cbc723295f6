using System;
using System.Collections;

namespace Valraria.Data {
    /// <summary> 
    ///    Class for handling a TemplateDocument collection
    /// </summary>
    public class TemplateDocumentList : CollectionBase, IDisposable {
        /// <summary>
        ///     Constructor to the TemplateDocumentList class with no entries
        /// </summary>
        public TemplateDocumentList() {
        }

        /// <summary>
        /// Appends without checking for an existing item with the same key, so duplicates are
        /// allowed and lookups by key return the first match.
        /// </summary>
        public int Add(TemplateDocument pTemplateDocument) {
            // Add the TemplateDocument object to the Collection class 
            return List.Add(pTemplateDocument);
        }


        /// <summary>
        /// Index must be in 0..Count-1; anything outside throws OverflowException rather than the
        /// ArgumentOutOfRangeException RemoveAt would raise.
        /// </summary>
        public void Remove(int iIndex) {
            // Check to see if there is a TemplateDocument at the supplied iIndex. 
            if ((iIndex > Count - 1) || (iIndex < 0)) {
                // If no TemplateDocument exists, an exception is thrown. 
                throw (new OverflowException(ar.coe(22930)));
            } else {
                // Remove the TemplateDocument from the Collection class. 
                List.RemoveAt(iIndex);
            }
        }


        public void Insert(int index, TemplateDocument value) {
            // Insert the TemplateDocument 
            List.Insert(index, value);
        }


        public void SetItem(int index, TemplateDocument value) {
            // Replace the pValue TemplateDocument 
            List[index] = value;
        }


        public TemplateDocument GetItem(string sKey) {
            // Get a specific TemplateDocument 
            for (int index = 0; index < List.Count; index ++) {
                TemplateDocument ptemp = List[index] as TemplateDocument;

                // Ordinal-style CompareTo on the full key string, so lookup is case and culture
                // sensitive; a null entry in the list would throw here.
                if (0 == ptemp.m_key.ToString().CompareTo(sKey)) {
            return ptemp;
          }

            }  // for

            // Lookup never returns null; a missing key always throws.
            throw new MxFindObjectException (sKey);
        }


        /// <summary>
        /// Same linear scan as GetItem, so each lookup is O(n) over the list.
        /// </summary>
        public TemplateDocument this[string sKey] {
            get {
                // Return the TemplateDocument with the given key 
                for (int index = 0; index < List.Count; index ++) {
                    TemplateDocument ptemp = List[index] as TemplateDocument;

                    if (0 == ptemp.m_key.ToString().CompareTo(sKey)) {
                        return ptemp;
                    }
                }                      // for

                throw new MxFindObjectException(sKey);
            }
        }


        public TemplateDocument this[int index] {
            get {
                // The appropriate item is retrieved from the Collection class 
                    // and returned. 
                return List[index] as TemplateDocument;
            }

            set {
            // Replace the TemplateDocument at the given index 
            List[index] = value;
            }
        }

        protected virtual void Dispose (bool disposing) {
        }

        /// <summary>
        /// The protected Dispose does nothing, so disposing leaves the list contents untouched.
        /// </summary>
        public void Dispose() {
          Dispose (true);
          GC.SuppressFinalize(this);
        }
    }  // TemplateDocumentList
}  // namespace Valraria.Data
