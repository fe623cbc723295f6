/*
 * Holds Appointment objects in an ordered CollectionBase list with typed add, insert, replace and
 * remove by position, and lookup by position or by the string form of each item's m_key. Because
 * ActionPlanAppointment derives from Appointment, such items can be stored here too. Key lookups
 * scan from the front, so the first of any duplicate keys is returned. A key that is not found,
 * including in an empty list, raises MxFindObjectException.
 */
using System;
using System.Collections;

namespace Valraria.Data
{
	//------------------------------------------------------------------------------
	/// <summary>This is a collection of objects of type 'Appointment'</summary>
	//------------------------------------------------------------------------------
	[Serializable]
	public class AppointmentList : System.Collections.CollectionBase, IDisposable
	{
		//--Constructor-------------------------------------------------------------
		public AppointmentList() : base()
		{
		}

		//--Add---------------------------------------------------------------------
		public int Add(Appointment pAppointment)
		{
			return base.List.Add(pAppointment);
		}

		//--Remove------------------------------------------------------------------
		public void Remove(int iIndex)
		{
			// Check to see if there is actually an item at that index
			if (iIndex < 0 || iIndex >= base.Count)
			{
				// Raise an overflow exception if theres no item at the index provided
				throw new System.OverflowException(ar.coe(22930));
			}
			else
			{
				// Remove the item from the list
				base.List.RemoveAt(iIndex);
			}
		}

		//--Insert------------------------------------------------------------------
		public void Insert(int index, Appointment value)
		{
			// Inserting at Count appends; later items shift up one position, so indexes held by
			// callers move.
			List.Insert(index, value);
		}

		//--SetItem-----------------------------------------------------------------
		public void SetItem(int index, Appointment value)
		{
			// Same effect as the int indexer's setter: replaces the item at index, which must
			// already exist (0 to Count-1).
			List[index] = value;
		}

		//--GetItem-----------------------------------------------------------------
		public Appointment GetItem(string sKey)
		{
			int i = 0;
    		Appointment oAppointment = null;
			for (i=0; i<List.Count && (i<List.Count); i++)
			{
				oAppointment = List[i] as Appointment;
				// A null sKey never matches, since any string compares as greater than null.
				if (0 == oAppointment.m_key.ToString().CompareTo(sKey))
				{
					return oAppointment;
				}
			}
			throw new MxFindObjectException(sKey);
		}

		//--GetItemByKey-------------------------------------------------------------
		public Appointment this[string sKey]
		{
			get
			{
				int i = 0;
  				Appointment oAppointment = null;
	
				for (i=0; i<List.Count && (i<List.Count); i++)
				{
					oAppointment = List[i] as Appointment;
					if (0 == oAppointment.m_key.ToString().CompareTo(sKey))
					{
						return oAppointment;
					}
				}
	
				throw new MxFindObjectException(sKey);
   			}
		}

		//--GetItemByIndex-----------------------------------------------------------
		public Appointment this[int index]
		{
			get
			{
				return List[index] as Appointment;
			}
			set
			{
				List[index] = value;
			}
		}

		//--Dispose-----------------------------------------------------------------
		protected virtual void Dispose(bool bDisposing)
		{
		}

		public void Dispose()
		{
			Dispose(true);
			// Finalization is suppressed after the hook runs; the hook itself is empty in this
			// class.
			GC.SuppressFinalize(this);
		}
	}
}
