/*
 * Keeps Team objects in a CollectionBase list. Items are found by position, or by a linear scan
 * that compares each item's key string. A key lookup that finds nothing throws
 * MxFindObjectException and does not return null.
 */
using System;
using System.Collections;

namespace Valraria.Data
{
	public class TeamList : CollectionBase, IDisposable
	{
		public TeamList()
		{
		}

		public int Add( Team pTeam)
		{
			return List.Add( pTeam);
		}

		public void Remove( int iIndex)
		{
			// Valid indexes run from 0 to Count-1. With 3 items, index 3 or -1 throws
			// OverflowException and nothing is removed.
			if (iIndex > Count - 1 || iIndex < 0)
				throw new OverflowException( "Invalid Index");
			else
				List.RemoveAt( iIndex);
		}

		public void Insert( int index, Team value)
		{
			List.Insert( index, value);
		}

		public void SetItem( int index, Team value)
		{
			List[index] = value;
		}

		public Team GetItem( string sKey)
		{
			for (int i = 0; i < List.Count; ++i)
			{
				Team item = List[i] as Team;
				// A match needs CompareTo to return 0. If keys repeat, the first one in list order
				// wins.
				if (0 == item.m_key.ToString().CompareTo( sKey))
					return item;
			}

			throw new MxFindObjectException( sKey);
		}

		public Team this[string sKey]
		{
			get
			{
				// Uses the same scan as GetItem, so the indexer and the method find the same item.
				for (int i = 0; i < List.Count; ++i)
				{
					Team item = List[i] as Team;
					if (0 == item.m_key.ToString().CompareTo( sKey))
						return item;
				}

				throw new MxFindObjectException( sKey);
			}
		}

		public Team this[int index]
		{
			get { return List[index] as Team; }
			set { List[index] = value; }
		}

		protected virtual void Dispose( bool bDisposing)
		{
		}

		public void Dispose()
		{
			Dispose( true);
			GC.SuppressFinalize( this);
		}
	}
}
