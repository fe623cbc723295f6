using System;
using System.Collections;
namespace Valraria.Data
{
	/// <summary>
	///Used to manage a collection of <see cref="AutoCampaignEmailAttachment"/>.
	/// </summary>
    public class AutoCampaignEmailAttachmentList : CollectionBase, IDisposable
	{
		#region Member functions

        /// <summary>
        /// Constructor method for this class.
        /// </summary>
        public AutoCampaignEmailAttachmentList()
        {
        }

        /// <summary>
        /// Release resources held by this list.
        /// </summary>
        private void ReleaseResources()
        {
        }

        /// <summary>
        /// Add an object to the list.
        /// </summary>
        /// <parameter name="pAutoCampaignEmailAttachment">
        /// An <see cref="AutoCampaignEmailAttachment"/> object to add to the list.
        /// </parameter>
        /// <returns>
        /// An index suitable for passage to the <see cref="this[int]"/> property of this class.
        /// </returns>
        public int Add(AutoCampaignEmailAttachment pAutoCampaignEmailAttachment)
		{
			// Returns the zero-based position the attachment was stored at, which stays valid only
			// until an earlier item is removed or inserted.
			return this.List.Add(pAutoCampaignEmailAttachment);
		}

        /// <summary>
        /// Remove the item of the passed index from the list.
        /// </summary>
        /// <parameter name="iIndex">
        /// The index of the item in the list to be removed.
        /// </parameter>
		public void Remove(int iIndex)
		{
			// Check to see if there is an object at the passed index
			if (iIndex > (this.Count-1) || iIndex<0) 
				throw(
					new System.OverflowException("Index was out of range.")
					);

			// The bounds check above turns a bad index into OverflowException rather than the
			// ArgumentOutOfRangeException RemoveAt would throw, so callers must catch that type.
			this.List.RemoveAt(iIndex);
		}

        /// <summary>
        /// Insert an object at the specified index.
        /// </summary>
        /// <parameter name="index">
        /// The index at which to insert the object.
        /// </parameter>
        /// <parameter name="value">
        /// The object to insert.
        /// </parameter>
		public void Insert(int index, AutoCampaignEmailAttachment value)
		{
			// No bounds check here: an index below zero or above Count fails inside
			// CollectionBase, and inserting shifts every later index by one.
			this.List.Insert(index, value);
		}

        /// <summary>
        /// Set the value of an object at the specified index.
        /// </summary>
        /// <parameter name="index">
        /// The index at which to set the new value.
        /// </parameter>
        /// <parameter name="value">
        /// The new value.
        /// </parameter>
		public void SetItem(int index, AutoCampaignEmailAttachment value)
		{
			// Replaces in place without checking for a duplicate key, so two entries can end up
			// sharing one key string.
			this.List[index] = value;
		}
		
        /// <summary>
        /// Retrieve a reference to an object with the specified MAX KeyStr value.
        /// </summary>
        /// <parameter name="sKey">
        /// Specifies the key of the object to return, containing three fields: 
        /// &lt;ObjectName&gt;;&lt;MAX_Identifier&gt;;&lt;MAX_SubIdentifier&gt;.
        /// </parameter>
        /// <returns>
        /// A reference to an <see cref="AutoCampaignEmailAttachment"/> derived object.
        /// </returns>
        public AutoCampaignEmailAttachment GetItem(string sKey)
        {
            // Linear search in list order; when keys repeat, the first match wins.
            foreach(Object X in this.List)
            {
				AutoCampaignEmailAttachment pVal = X as AutoCampaignEmailAttachment;
				// Comparison is culture-sensitive CompareTo on the full key string, so the caller
				// must pass the exact text the key produces, including all three fields. A null
				// entry in the list would fault here.
				if (0==pVal.m_key.ToString().CompareTo(sKey))
					return pVal;
			}
			// A missing key is an exception, never a null return, so callers probing for presence
			// must catch it.
			throw new MxFindObjectException(sKey);
		}
		#endregion

		#region Properties

        /// <summary>
        /// Get an object in the list using its key.
        /// </summary>
        /// <parameter name="sKey">
        /// Specifies the key of the object to get, containing three fields: 
        /// &lt;ObjectName&gt;;&lt;MAX_Identifier&gt;;&lt;MAX_SubIdentifier&gt;.
        /// </parameter>
        public AutoCampaignEmailAttachment this[string sKey]
        {
            get
            {
                // Return object in InternalList with the specified name
                foreach (object X in this.List)
                {
                    AutoCampaignEmailAttachment pVal = X as AutoCampaignEmailAttachment;
                    // Same match rule as GetItem: exact full key string, first match wins.
                    if (0 == pVal.m_key.ToString().CompareTo(sKey))
                        return pVal;
                }
                throw new MxFindObjectException(sKey);
            }
        }

        /// <summary>
        /// Get and set an object in the list using an index.
        /// </summary>
        public AutoCampaignEmailAttachment this[int index]
        {
            get
            {
                // Returns null if the stored entry is not an attachment; an out-of-range index
                // throws.
                return this.List[index]  as AutoCampaignEmailAttachment; 
            }
            set
            {
                this.List[index] = value;
            }
        }
		#endregion

		#region IDisposable Members
        /// <summary>
        /// Implement the IDisposable interface.
        /// </summary>
        /// <remarks>
        /// Any <see cref="CollectionBase"/> derived class should include the following
        /// <br /> overload for the <see cref="Dispose(bool)"/> method.
        /// </remarks>
        /// <parameter name="disposing">
        /// If true, releases all managed and unmanaged resources.
        ///<br />If false, releases only unmanaged resources.
        /// </parameter>  
        protected virtual void Dispose(bool disposing) 
		{
            if (disposing)
            {
                // ReleaseResources holds nothing yet, so Dispose leaves the stored items in the
                // list.
                ReleaseResources();
            }
        }

        /// <summary>
        /// Cleanup resources for use with this list-based class.
        /// </summary>
        /// <remarks>
        /// This method calls other methods to clean up used objects then calls the <see cref="CollectionBase"/>
        /// Dispose method to remove memory references to the objects stored.
        /// </remarks>
        public void Dispose()
        {
            Dispose(true);
            // Suppressing finalization is harmless here because the class declares no finalizer.
            GC.SuppressFinalize(this);
        }
		#endregion
    }
}
