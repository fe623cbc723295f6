using Valraria.Descriptors;
using Valraria.ObjectTypes;
using Valraria.Services;
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Valraria.Data
{
    /// <summary>
    /// A Strongly typed <see cref="CollectionBase"/> containing <see cref="Opportunity"/> instances.
    /// </summary>
    [Serializable()]
	public class OpportunityList : CollectionBase, IDisposable
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="OpportunityList"/> class.
        /// </summary>
        public OpportunityList() : base()
		{
		}

        /// <summary>
        /// Releases managed resources held by the list.
        /// </summary>
        private void ReleaseManagedResources()
        {
        }

        /// <summary>
        /// Adds the specified object to the end of the list.
        /// </summary>
        /// <param name="pOpportunity">The object to add to the end of the list.</param>
        /// <returns>The index at which the object was added.</returns>
        public int Add(Opportunity pOpportunity)
		{
			// The index returned is the new item's position, which equals Count before the call.
			// Duplicate references and keys are accepted here, so several items can share one key.
			return List.Add(pOpportunity);
        }

        /// <summary>
        /// Removes the object at the specified index.
        /// </summary>
        /// <param name="iIndex">The zero-based index of the item to remove.</param>
        public void Remove(int iIndex)
		{
			// Check to see if there is an object at the supplied index.
			if (iIndex > Count - 1 || iIndex < 0)
				// If no object exists at the supplied index, throw an overflow exception.
				throw new OverflowException(iIndex.ToString());
			else
				// If the item exists then Remove it from the List.
				List.RemoveAt(iIndex);
        }

        /// <summary>
        /// Inserts an object into the <see cref="OpportunityList" /> at the specified index.
        /// </summary>
        /// <param name="index">Position location that the object will be inserted.</param>
        /// <param name="value">Object to insert.</param>
        public void Insert(int index, Opportunity value)
		{
			// Insert an object to the <see cref="OpportunityList" /> at a specified position.
			List.Insert(index, value);
        }

        /// <summary>
        /// Sets a value at a specified position.
        /// </summary>
        /// <param name="index">The index of the object to change.</param>
        /// <param name="value">The object that will replace the object at the specified index.</param>
        public void SetItem(int index, Opportunity value)
		{
			// Set a value at a specified position.
			List[index] = value;
		}

        /// <summary>
        /// Returns a <see cref="Opportunity">Opportunity</see> from the specified key.
        /// </summary>
        /// <param name="sKey">The key of the object requested.</param>
        /// <returns>Data object by key.</returns>
        /// <exception cref="Valraria.Descriptors.MxFindObjectException"></exception>
        public Opportunity GetItem(string sKey)
		{
            // Loop through the objects in the internal list.
            for (int i = 0; i < List.Count; i++)
            {
                // Make sure the item is a 'Data' object.
                Opportunity pItem = List[i] as Opportunity;
                // Any exception from the key comparison leaves the loop at once, and the remaining
                // items are not searched.
                try
                {
					// Comparison is culture-sensitive, so the first item whose key string sorts
					// equal wins when keys repeat. A null sKey never matches, so it ends in
					// MxFindObjectException.
					if(0 == pItem.m_key.ToString().CompareTo(sKey))
                        return pItem;
                }
                catch (Exception ex)
                {
                    // Rethrowing this way restarts the exception's stack trace at this line.
                    throw ex;
                }
			}
			// If we get to here, there is no item by the supplied key, so raise an exception.
			throw new MxFindObjectException(sKey);
		}

        /// <summary>
        /// Gets the <see cref="Opportunity"/> from the specified key.
        /// </summary>
        /// <param name="sKey">The current <see cref="Instance"/> key.</param>
        /// <returns><see cref="Data">Data</see> object related to the assigned key.</returns>
        /// <exception cref="Valraria.Descriptors.MxFindObjectException"></exception>
        public Opportunity this[string sKey]
		{
			// This follows the same search rules as GetItem(string): linear scan, first match
			// wins, and MxFindObjectException is thrown when nothing matches.
			get
			{
                // Loop through the objects in the internal list.
                for (int i = 0; i < List.Count; i++)
                {
                    // Make sure the item is a 'Data' object.
                    Opportunity pItem = List[i] as Opportunity;
                    // An exception from any item stops the scan before later items are checked.
                    try
                    {
						// This uses the same culture-sensitive CompareTo as GetItem, so both
						// lookups agree on which item a key finds.
						if(0 == pItem.m_key.ToString().CompareTo(sKey))
							return pItem;
                    }
                    catch (Exception ex)
                    {
                        // Rethrowing this way restarts the exception's stack trace at this line.
                        throw ex;
                    }
				}
				// If we get to here, there is no item by the supplied key, so raise an exception.
				throw new MxFindObjectException(sKey);
			}
		}

        /// <summary>
        /// Gets or sets the <see cref="Opportunity"/> at the specified index.
        /// </summary>
        /// <param name="index">The index of the item to retrieve from the <see cref="OpportunityList"/>.</param>
        /// <returns><see cref="Data">Data</see> object by specified index.</returns>
        public Opportunity this[int index]
		{
			// An out-of-range index throws ArgumentOutOfRangeException. A stored item that is not
			// an Opportunity comes back as null instead of throwing.
			get { return List[index] as Opportunity; }
            // Setting goes through CollectionBase, so its OnValidate and OnSet hooks run and an
            // out-of-range index throws.
            set { List[index] = value; }
		}

		#region IDisposable Members

		/// <summary>
		/// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool bDisposing)
		{
			// Check whether managed resources should be released.
			if (bDisposing)
			{
				// Dispose managed resources.
				ReleaseManagedResources();
			}
		}

		/// <summary>
		/// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
		/// </summary>
		public void Dispose()
		{
			// Managed cleanup must run before finalization is suppressed, so that an exception
			// here leaves the finalizer registration in place.
			Dispose(true);
			// Finalization is skipped because Dispose(true) has already done the cleanup.
			GC.SuppressFinalize(this);
        }

        #endregion
    }
}
