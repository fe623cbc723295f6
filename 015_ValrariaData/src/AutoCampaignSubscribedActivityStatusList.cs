using System;

namespace Valraria.Data
{
	/// <summary>
    /// This class contains a collection of Automatically Subscribed Contacts to Campaign status objects.  
	/// </summary>
    public class AutoCampaignSubscribedActivityStatusList : System.Collections.CollectionBase, IDisposable
    {
		#region Construction

		/// <summary>
        /// Creates an instance of the AutoCampaignSubscribedActivityStatusList class.
		/// </summary>
        public AutoCampaignSubscribedActivityStatusList()
		{
		}

		#endregion   // Construction
		#region Dispose

        private void ReleaseResources()
        {
        }

		#endregion   //  Dispose

        /// <summary>
		/// Adds an AutoCampaignSubscribedActivityStatus object to the end of the list.
        /// </summary>
        public int Add(AutoCampaignSubscribedActivityStatus pAutoCampaignSubscribedActivityStatus)
		{
            // Returns the index at which the item was added.
            return List.Add(pAutoCampaignSubscribedActivityStatus);
		}

        /// <summary>
		/// Removes the AutoCampaignSubscribedActivityStatus object at the specified position in the list. 
        /// </summary>
        public void Remove(int iIndex)
        {
            int iCount = Count;

            // Valid indexes are 0 through Count-1. Anything else, including any index on an empty
            // list, throws OverflowException rather than an argument exception.
            if (iIndex >= 0 && iIndex <= iCount - 1)
                List.RemoveAt(iIndex);
            else
                throw new OverflowException(
                    ar.GetString(22930));	// MxDataObjectListOverflow
		}

        /// <summary>
		/// Inserts an AutoCampaignSubscribedActivityStatus object into the list at the specified position.
        /// </summary>
        public void Insert(int index, AutoCampaignSubscribedActivityStatus value)
        {
            List.Insert(index, value);
        }

        /// <summary>
		/// Sets a AutoCampaignSubscribedActivityStatus object at the specified position in the list. 
        /// </summary>
        public void SetItem(int index, AutoCampaignSubscribedActivityStatus value)
        {
            List[index] = value;
        }

        /// <summary>
		/// Returns the AutoCampaignSubscribedActivityStatus object from the list found by the specified key string.
        /// </summary>
        public AutoCampaignSubscribedActivityStatus GetItem(string sKey)
        {
            AutoCampaignSubscribedActivityStatus status;

            // This is a linear search using culture-sensitive String.CompareTo. The first match
            // wins, so a later item with a duplicate key is never returned, and entries of any
            // other type are skipped.
            for (int i = 0, iLen = List.Count; i < iLen; ++i)
            {
                if ((status = List[i] as AutoCampaignSubscribedActivityStatus) != null)
                    if (status.m_key.ToString().CompareTo(sKey) == 0)
                        return status;
            }

            // A missing key throws rather than returning null, so callers must catch
            // MxFindObjectException to probe for a key.
            throw new MxFindObjectException(sKey);
        }

        /// <summary>
		/// Returns the AutoCampaignSubscribedActivityStatus object from the list found by the specified key string.
        /// </summary>
        public AutoCampaignSubscribedActivityStatus this[string sKey]
        {
            get
            {
                AutoCampaignSubscribedActivityStatus status;

                // This lookup has the same rules as GetItem: first match wins and a miss throws.
                for (int i = 0, iLen = List.Count; i < iLen; ++i)
                {
                    if ((status = List[i] as AutoCampaignSubscribedActivityStatus) != null)
                        if (status.m_key.ToString().CompareTo(sKey) == 0)
                            return status;
                }

                throw new MxFindObjectException(sKey);
            }
        }

        /// <summary>
		/// Indexer of the AutoCampaignSubscribedActivityStatus object for the specified position in the list. 
        /// </summary>
        public AutoCampaignSubscribedActivityStatus this[int index]
        {
            get
            {
                // An entry of another type yields null here instead of a cast exception.
                return List[index] as AutoCampaignSubscribedActivityStatus;
            }
            set
            {
                List[index] = value;
            }
        }

		#region Dispose

		/// <summary>
		/// Releases the resources consumed by an instance of the AutoCampaignSubscribedActivityStatusList class.
		/// </summary>
		protected virtual void Dispose( bool disposing )
		{
			if( disposing )
            {
                // Only the list's own resources are released; the contained status objects are not
                // disposed here.
                ReleaseResources();
            }
		}

		/// <summary>
		/// IDisposable interface implementation
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}

        #endregion   //  Dispose
    }
}
