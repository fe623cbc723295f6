using System;
using System.Collections;

namespace Valraria.Data
{
	/// <summary>
	/// This is the strongly typed collection of Email objects
	/// It inherits from,CollectionBase
	/// We use a Collection instead of the ArrayList so that we can add our intelligent logic
	/// </summary>
	[Serializable()]
	public class EmailList : System.Collections.CollectionBase, System.IDisposable
	{
		public EmailList() : base()
		{
		}

        #region disposable

        /// <summary>
		/// Frees the resources tied up by this class
		/// </summary>
		void clean_up()
		{
		}


		protected virtual void Dispose(bool bExplicit)
		{
			if(bExplicit)
				clean_up();
		}

		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}
        #endregion

        #region standard list methods

		public Int32 Add(Email pEmail)
		{
			return List.Add(pEmail);
		}

		public void Remove(int iIndex)
		{
			// Check to see if there is a 'Email' at the supplied index.
			if (iIndex >= 0 && iIndex <= Count - 1)
			{
				List.RemoveAt(iIndex);
			} 
			else
			{
				throw new OverflowException();
			}

		}
		
		public void Insert(int index, Email value)
		{
				List.Insert(index, value);
		}
		
		public void SetItem(int index, Email value)
		{
			List[index] = value;
		}

		#endregion
		
		#region self defined methods

		// these don't need to be in order, so don't need a selection sort
		public Email GetItem(string sKey)
		{
			Email item;
			// Matching is by exact, case-sensitive string comparison on m_key; the first match
			// wins and duplicate keys are not detected.
			for (int i=0; i<List.Count && i< this.Count; i++)
			{
				item = List[i] as Email;
				if( 0 == item.m_key.ToString().CompareTo(sKey))
				{
					return item;
				}
			}
			// A key that is not found throws instead of returning null.
			throw new MxFindObjectException(sKey);
		}

		#endregion

		#region properties
				
		/// <summary>
		/// This does the same lookup as GetItem: first exact match, and it throws if there is none.
		/// </summary>
		public Email this[string sKey]
		{
			get
			{
				for (int i=0; i< List.Count && i< this.Count; i++)
				{
					Email item = List[i] as Email;
					if (0 == item.m_key.ToString().CompareTo(sKey))
					{
						return item;
					}
				}
				throw new MxFindObjectException(sKey);
			}
		}

		public Email this[int index]
		{
			get{
				return ((Email)List[index]);
			}
			set{
				List[index] = value;
			}
		}
		#endregion
	}
}
