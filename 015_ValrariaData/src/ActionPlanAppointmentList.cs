/*
 * Keeps ActionPlanAppointment objects in an ordered CollectionBase list. It offers typed add,
 * insert, replace and remove by position, and lookup either by position or by the string form of
 * each item's m_key. Both key lookups scan from the front and return the first match, so with
 * duplicate keys the earliest item wins. A key that is not found, including in an empty list,
 * raises MxFindObjectException instead of returning null.
 */
using System;
using System.Collections;

namespace Valraria.Data
{
	//------------------------------------------------------------------------------
	/// <summary>This is a collection of objects of type 'ActionPlanAppointment'</summary>
	//------------------------------------------------------------------------------
	[Serializable]
	public class ActionPlanAppointmentList : System.Collections.CollectionBase, IDisposable
	{
		//--Constructor-------------------------------------------------------------
		public ActionPlanAppointmentList() : base()
		{
		}

		//--Add---------------------------------------------------------------------
		public int Add(ActionPlanAppointment pActionPlanAppointment)
		{
			// Returns the new item's zero-based position, which equals Count before the call.
			return base.List.Add(pActionPlanAppointment);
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
		public void Insert(int index, ActionPlanAppointment value)
		{
			// An index equal to Count appends; a negative index or one past Count makes the list
			// throw ArgumentOutOfRangeException.
			List.Insert(index, value);
		}

		//--SetItem-----------------------------------------------------------------
		public void SetItem(int index, ActionPlanAppointment value)
		{
			List[index] = value;
		}

		//--GetItem-----------------------------------------------------------------
		public ActionPlanAppointment GetItem(string sKey)
		{
			int i = 0;
    		ActionPlanAppointment oActionPlanAppointment = null;
			for (i=0; i<List.Count && (i<List.Count); i++)
			{
				oActionPlanAppointment = List[i] as ActionPlanAppointment;
				// String CompareTo is culture-sensitive, and a null sKey never matches because any
				// string compares as greater than null, so a null key ends in the exception below.
				if (0 == oActionPlanAppointment.m_key.ToString().CompareTo(sKey))
				{
					return oActionPlanAppointment;
				}
			}
			throw new MxFindObjectException(sKey);
		}

		//--GetItemByKey-------------------------------------------------------------
		public ActionPlanAppointment this[string sKey]
		{
			get
			{
				int i = 0;
  				ActionPlanAppointment oActionPlanAppointment = null;
	
				for (i=0; i<List.Count && (i<List.Count); i++)
				{
					oActionPlanAppointment = List[i] as ActionPlanAppointment;
					if (0 == oActionPlanAppointment.m_key.ToString().CompareTo(sKey))
					{
						return oActionPlanAppointment;
					}
				}
	
				throw new MxFindObjectException(sKey);
   			}
		}

		//--GetItemByIndex-----------------------------------------------------------
		public ActionPlanAppointment this[int index]
		{
			get
			{
				// An out-of-range index throws ArgumentOutOfRangeException from the underlying
				// list, whereas Remove throws OverflowException.
				return List[index] as ActionPlanAppointment;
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
			// Runs the overridable hook, which is empty here, so a subclass can release its own
			// resources.
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
