/*
 * Keeps MECISyncSchedule records in a CollectionBase list with typed add, insert, replace and
 * remove, plus lookup by position or by key string.
 */
using System;
using System.Collections;

namespace Valraria.Data
{
	/// <summary>
	/// Summary description for MECISyncScheduleList.
	/// </summary>
	public class MECISyncScheduleList : System.Collections.CollectionBase, System.IDisposable
	{

		#region Methods

		private void ReleaseManagedResources()
		{
		}

		public	int	Add( MECISyncSchedule pMECISyncSchedule )
		{
			return this.List.Add( pMECISyncSchedule );
		}
	
		public	void	Remove( int iIndex )
		{
			// Only indexes 0 through Count-1 are accepted; any other value, such as -1 or Count,
			// throws an OverflowException with an ar.coe message.
			if ( iIndex >= 0 && iIndex <= this.Count-1  )
			{
				this.List.RemoveAt( iIndex );
			}
			else
				throw new System.OverflowException( (string) ar.coe( 22930 ));
		}

		public	void	Insert( int index, MECISyncSchedule value )
		{
			this.List.Insert( index, value );
		}

		public	void	SetItem( int index, MECISyncSchedule value )
		{
			this.List[index] = value;
		}

		public	MECISyncSchedule	GetItem( string sKey )
		{
			for (int i = 0; i < this.List.Count; i++)
			{
				// This is a linear scan comparing each item's key string with CompareTo. The first
				// match is returned, and no match throws MxFindObjectException rather than
				// returning null.
				if ( 0 == ((MECISyncSchedule)this.List[i]).m_key.ToString().CompareTo(sKey))
					return ((MECISyncSchedule)this.List[i]);
			}
			throw new MxFindObjectException(sKey);
		}

		#endregion

		#region Properties
		public MECISyncSchedule this[string sKey] 
		{
			get
			{
				for (int i=0; i < this.List.Count; i++)
				{
					if ( 0 == ((MECISyncSchedule)this.List[i]).m_key.ToString().CompareTo(sKey))
						return ((MECISyncSchedule)this.List[i]);
				}
				throw new MxFindObjectException(sKey);
			}
		}
		
		public MECISyncSchedule	this[int index]
		{
			get
			{
				// The as cast gives null for an element that is not a MECISyncSchedule instead of
				// throwing.
				return this.List[index] as MECISyncSchedule;
			}
			set
			{ 
				this.List[index]=value;
			}
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
                this.ReleaseManagedResources();
			}
		}

		/// <summary>
		/// Contained schedules are not disposed here; only the list's own empty release runs, and
		/// finalization is then suppressed.
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
			System.GC.SuppressFinalize(this);
		}
		#endregion
	}
}
