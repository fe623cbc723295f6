using System;
using System.Collections;

namespace Valraria.Data
{
	/// <summary>
	/// Used to manage a collection of <see cref="OMSObject"/>.
	/// </summary>
	[Serializable]
    public class OMSObjectList : CollectionBase, IDisposable
	{
		#region Member Functions

		/// <summary>
		/// Constructor
		/// </summary>
		public OMSObjectList()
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
		/// <parameter name="pOMSObject">
		/// An <see cref="OMSObject"/> object to add to the list.
		/// </parameter>
		/// <returns>
		/// An index suitable for passage to the <see cref="this[int]"/> property of this class.
		/// </returns>
		public int Add(OMSObject pOMSObject)
		{
			// Returns the zero-based position of the new entry, valid until an earlier item is
			// inserted or removed.
			return this.List.Add(pOMSObject);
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

			// Out-of-range indexes are reported as OverflowException by the check above, not by
			// RemoveAt.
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
		public void Insert(int index, OMSObject value)
		{
			// Inserting shifts the indexes of all later entries up by one.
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
		public void SetItem(int index, OMSObject value)
		{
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
		/// A reference to an <see cref="OMSObject"/> derived object.
		/// </returns>
		public OMSObject GetItem(string sKey)
		{
			foreach(Object X in this.List)
			{
				OMSObject pVal = X as OMSObject;
				// Exact full key string match in list order; the first of any duplicates is
				// returned.
				if (0==pVal.m_key.ToString().CompareTo(sKey))
					return pVal;
			}
			// Not found is an exception, never null.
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
		public OMSObject this[string sKey]
		{
			get
            {
                // Return object in InternalList with the specified name
                foreach (Object X in this.List)
                {
                    OMSObject pVal = X as OMSObject;
                    // Same lookup rule as GetItem: exact key text, first match.
                    if (0 == pVal.m_key.ToString().CompareTo(sKey))
                        return pVal;
                }
                throw new MxFindObjectException(sKey);
            }
        }

        /// <summary>
        /// Get and set an object in the list using an index.
        /// </summary>
        public OMSObject this[int index]
		{
            get
            {
                // An entry of another type reads as null; an index out of range throws.
                return this.List[index] as OMSObject;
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
				// ReleaseResources is empty, so items stay in the list after Dispose.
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
			GC.SuppressFinalize(this);
		}
		#endregion
	}
}
