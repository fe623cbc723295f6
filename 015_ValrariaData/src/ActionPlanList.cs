using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Valraria.Data
{
	/// <summary>
	/// Summary description for ActionPlanList.
	/// </summary>
	[Serializable]
	public class ActionPlanList : CollectionBase, System.IDisposable
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public ActionPlanList()
		{
		}

		/// <summary>
		/// Add an ActionPlan result to the collection.
		/// </summary>
		/// <param name="pActionPlan"> The action plan result to be added. </param>
		/// <returns>Returns the index into the collection.</returns>
		public int Add(ActionPlan pActionPlan)
		{
			return List.Add(pActionPlan);
		}

		/// <summary>
		/// Remove an action plan result from the collection.
		/// </summary>
		/// <param name="iIndex">The index of the action plan result to be removed.</param>
		public void Remove(int iIndex)
		{
		    // Check to see if there is an action plan result at the supplied index.
		    if (iIndex >= 0 && iIndex <= Count-1)
		    {
		        // Indexes outside 0 to Count-1 are rejected before RemoveAt, so an empty list
		        // always throws.
		        List.RemoveAt(iIndex);
		    }
		    else
			    throw (new System.OverflowException("ar.GetString(22930)"));
		}

		/// <summary>
		/// Insert an action plan result to the collection.
		/// </summary>
		/// <param name="index">The index of where to insert.</param>
		/// <param name="value">The action plan result to be added.</param>
		public void Insert(int index, ActionPlan value)
		{
			List.Insert(index, value);
		}
		
		/// <summary>
		/// Set an item in the collection.
		/// </summary>
		/// <param name="index">The index into the collection where the value is to be set.</param>
		/// <param name="value">The value to set.</param>
		public void SetItem(int index, ActionPlan value)
		{
			List[index] = value;
		}


		/// <summary>
		/// Get an item from the collection by its key.
		/// </summary>
		/// <param name="sKey">The action plan result key.</param>
		/// <returns>Returns the action plan result.</returns>
		public ActionPlan GetItem(string sKey)
		{
			ActionPlan pActionPlan = null;
			for (int i=0; (i < List.Count); i++)
			{
				pActionPlan = List[i] as ActionPlan;
				// A null entry or null key throws a NullReferenceException here rather than being
				// skipped. Keys are compared as strings by ordinal-culture CompareTo, so the first
				// match in list order wins when keys repeat.
				if (0 == pActionPlan.m_key.ToString().CompareTo(sKey))
				{
					return pActionPlan;
				}
			}

			// An empty list or no matching key always ends here; callers never get null back.
			throw new MxFindObjectException(sKey);
		}


		/// <summary>
		/// Gets an item in the collection by its key.
		/// </summary>
		public ActionPlan this [string sKey]
		{
			get
			{
				ActionPlan pActionPlan = null;
				for (int i=0; (i < List.Count); i++)
				{
					pActionPlan = List[i] as ActionPlan;
					// Same search as GetItem, so the first entry whose key text matches is
					// returned and a miss throws.
					if (0 == pActionPlan.m_key.ToString().CompareTo(sKey))
					{
						return pActionPlan;
					}
				}

				throw new MxFindObjectException(sKey);
			}
		}

		/// <summary>
		/// Gets or sets an item in the collection.
		/// </summary>
		public ActionPlan this [int index]
		{
			get
			{
				// An entry of another type comes back as null instead of throwing, since
				// CollectionBase accepts any object.
				return List[index] as ActionPlan;
			}
			set
			{
				List[index] = value;
			}
		}

		#region IDisposable Support
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if ( disposing ) 
			{
			} 
			else 
			{
				//  Destructor
			}
		}

		public void Dispose()
		{
			Dispose(true);
			// Dispose holds no resources, so this call only keeps the finalizer pattern consistent
			// for subclasses.
			GC.SuppressFinalize(this);
		}
		#endregion
	}
}
