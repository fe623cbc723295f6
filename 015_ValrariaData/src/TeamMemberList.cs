/*
 * Keeps TeamMember objects in a CollectionBase list. Items are found by position, or by a linear
 * scan that compares each item's "TeamMemberRow" key string. A key lookup that finds nothing
 * throws MxFindObjectException and does not return null.
 */
using System;
using System.Collections;

namespace Valraria.Data
{
	public class TeamMemberList : CollectionBase, IDisposable
	{
		public TeamMemberList()
		{
		}

		public int Add( TeamMember pTeamMember)
		{
			return List.Add( pTeamMember);
		}

		public void Remove( int iIndex)
		{
			// Valid indexes run from 0 to Count-1. With 2 members, index 2 or -1 throws
			// OverflowException and nothing is removed.
			if (iIndex > Count - 1 || iIndex < 0)
				throw new OverflowException( "Invalid Index");
			else
				List.RemoveAt( iIndex);
		}

		public void Insert( int index, TeamMember value)
		{
			List.Insert( index, value);
		}

		public void SetItem( int index, TeamMember value)
		{
			List[index] = value;
		}

		public TeamMember GetItem( string sKey)
		{
			for (int i = 0; i < List.Count; ++i)
			{
				TeamMember item = List[i] as TeamMember;
				// A match needs CompareTo to return 0 against the full team-and-user key. If keys
				// repeat, the first one in list order wins.
				if (0 == item.m_key.ToString().CompareTo( sKey))
					return item;
			}

			throw new MxFindObjectException( sKey);
		}

		public TeamMember this[string sKey]
		{
			get
			{
				for (int i = 0; i < List.Count; ++i)
				{
					TeamMember item = List[i] as TeamMember;
					if (0 == item.m_key.ToString().CompareTo( sKey))
						return item;
				}

				throw new MxFindObjectException( sKey);
			}
		}

		public TeamMember this[int index]
		{
			get { return List[index] as TeamMember; }
			set { List[index] = value; }
		}

		protected virtual void Dispose( bool bDisposing)
		{
		}

		public void Dispose()
		{
			// Dispose(bool) does nothing here, so this call only stops finalization.
			Dispose( true);
			GC.SuppressFinalize( this);
		}
	}
}
