#region Using Directives

using System;
using System.Collections;

using MaConfigLib;

#endregion

namespace Valraria.Data
{

    /// <summary>
    /// strong typed collection
    /// class SourceList
    /// </summary>
    [Serializable()]
    public class SourceList : System.Collections.CollectionBase, IDisposable
    {
        #region CollectionBase stuff

        public SourceListItem this[int iIndex]
        {
            get
            {
                // An explicit cast, so an entry that is not a SourceListItem throws
                // InvalidCastException.
                return (SourceListItem)List[iIndex];
            }
            set
            {
                List[iIndex] = value;
            }
        }//this[int iIndex]


        public int Add(SourceListItem SourceListItem)
        {
            // Returns the index where the item was stored; null items and duplicates are accepted.
            return List.Add(SourceListItem);
        }//public int Add(SourceListItem SourceListItem)
        #endregion
        #region Destructor, Dispose

        /// <summary>
        /// Destructor, Dispose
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
        }//Dispose(bool iDisposing)
        /// <summary>
        /// explicit call of destructor
        /// </summary>
        public void Dispose()
        {
            // The items are plain data, so nothing is released here.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }//Dispose()

        private void ReleaseContainedObjects()
        {
            // currently not an containment relationship
        }

        #endregion
    }

    /// <summary>
    /// Summary description for SourceListItem.
    /// class from item from a Source Listing
    /// </summary>
    [Serializable()]
    public class SourceListItem
    {
        /// <summary>
        /// Both values default to null until they are set.
        /// </summary>
        private string m_sItemId;
        private string m_sItemLabel;

        #region property accessors
        public string ItemId
        {
            set
            {
                m_sItemId = value;
            }
            get
            {
                return m_sItemId;
            }
        }//ItemId(set,get)
        public string ItemLabel
        {
            set
            {
                m_sItemLabel = value;
            }
            get
            {
                return m_sItemLabel;
            }
        }//ItemLabel(set,get)

        #endregion
    }
}
