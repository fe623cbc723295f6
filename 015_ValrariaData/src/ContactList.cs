#region Using Directives

using System;
using System.Collections;

#endregion

namespace Valraria.Data
{
    /// <summary>
    /// strong typed collection
    /// </summary>
    [Serializable()]
    public class ContactList : System.Collections.CollectionBase, IDisposable
    {
        #region Collection Management
        /// <summary>
        /// Add annoted Contact
        /// </summary>
        /// <param name="pContact"></param>
        public int Add(Contact pContact)
        {
            return List.Add(pContact);
        }
        /// <summary>
        /// Remove annoted Contact
        /// </summary>
        /// <param name="iIndex"></param>
        public void Remove(int iIndex)
        {

            // Valid indexes run from 0 to Count - 1; anything else throws OverflowException rather
            // than ArgumentOutOfRangeException.
            if ((0 <= iIndex) && (iIndex <= (Count - 1)))
            {
                List.RemoveAt(iIndex);
            }
            else
            {
                throw new OverflowException("index out of range");
            }
        }
        /// <summary>
        /// insert Contact
        /// </summary>
        /// <param name="index">integer index</param>
        /// <param name="value">object value</param>
        public void Insert(int index, Contact value)
        {
            // There is no range check here, so an invalid index throws the
            // ArgumentOutOfRangeException raised by CollectionBase.
            List.Insert(index, value);
        }
        /// <summary>
        /// Modifier an Contact operator
        /// </summary>
        /// <param name="index">integer index</param>
        /// <param name="value">object value</param>
        public void SetItem(int index, Contact value)
        {
            List[index] = value;
        }
        /// <summary>
        /// Access to an Contact operator
        /// </summary>
        /// <param name="sKey">string key</param>
        /// <returns>corresponding item</returns>
        public Contact GetItem(string sKey)
        {
            // Linear search by ordinal match on the key's string form; the first match wins, so
            // with duplicate keys the earlier contact is returned.
            int step = 0;
            while (step < this.List.Count)
            {
                // A non-Contact entry becomes null here, and the next line then throws
                // NullReferenceException.
                Contact contact = List[step] as Contact;
                // String.CompareTo is culture-sensitive, so keys that differ only in ways the
                // current culture ignores can still match.
                if (0 == (contact.m_key.ToString()).CompareTo(sKey))
                {
                    return contact;
                }
                step++;
            }
            // Not finding the key is reported as MxFindObjectException, never as a null return.
            throw (new MxFindObjectException(sKey));
        }

        /// <summary>
        /// returns Contact whose key is sKey
        /// </summary>
        /// <param name="sKey"></param>
        /// <returns></returns>
        public Contact this[string sKey]
        {
            // not is it so very brilliant for a key search
            get
            {
                // Same search as GetItem, O(n) per lookup, with the same exception when nothing
                // matches.
                int step = 0;
                while (step < this.List.Count)
                {
                    Contact contact = List[step] as Contact;
                    if (0 == (contact.m_key.ToString()).CompareTo(sKey))
                    {
                        return contact;
                    }
                    step++;
                }
                throw (new MxFindObjectException(sKey));
            }
        }
        /// <summary>
        /// returns Contact on Item index
        /// </summary>
        /// <param name="index">item index in the collection</param>
        /// <returns>collection item</returns>
        public Contact this[int index]
        {
            get
            {
                // The "as" cast returns null for a non-Contact entry instead of throwing.
                return List[index] as Contact;
            }
            set
            {
                List[index] = value;
            }
        }

        #endregion
        #region Destructor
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
            // Disposing does not dispose or remove the contained contacts.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        private void ReleaseContainedObjects()
        {
            // currently not an containment relationship
        }
        #endregion

    }
}
