using System;

namespace Valraria.Data
{
	/// <summary>
	/// Summary description for NoteList.
	/// </summary>
	public class NoteList :
		System.Collections.CollectionBase, System.IDisposable
	{
		public NoteList()
		{
		}

		#region Public Methods

		protected virtual void Dispose(bool disposing)
		{
			// Nothing is released when called with false, as from a finalizer.
			if (disposing)
				// Dispose managed and unmanaged resources
				ReleaseUnmanagedResources();
		}

		void ReleaseUnmanagedResources()
		{
			//free unmanaged resources
		}

		/// <summary>
		/// Adds a note to the collection.
		/// </summary>
		/// <param name="pNote">(New) Note to add to the collection</param>
		/// <returns>The index at which the note was added</returns>
		public int Add(Note pNote)
		{
			return this.List.Add(pNote);
		}

		/// <summary>
		/// Out-of-range positions raise OverflowException here instead of the
		/// ArgumentOutOfRangeException that List.RemoveAt would give.
		/// </summary>
		public void Remove(int iIndex)
		{
			// Check to see if there is a Note at the supplied index.
			if (iIndex > Count - 1 || iIndex < 0)
				// If no Note exists, an exception is thrown.
				throw new System.OverflowException("Index out of range");
			else
				// If a Note exists, then the Note is removed.
				List.RemoveAt(iIndex);
		}

		public void Insert(int index, Note value)
		{
			List.Insert(index, value);
		}

		public void SetItem(int index, Note value)
		{
			this.List[index] = value;
		}

		public Note GetItem(string sKey)
		{
			bool found = false;
			Note target = null;
			for (int j = 0; j < List.Count && !found; j++)
			{
				target = List[j] as Note;
				// The first entry whose key text equals sKey wins, and the loop then stops, so
				// duplicate keys return the earliest. The match is case-sensitive.
				if (0 == target.m_key.ToString().CompareTo(sKey))
					found = true;
			}

			// This check is needed because target still holds the last entry after a miss, and
			// null when the list is empty.
			if (!found)
				throw new MxFindObjectException(sKey);

			return target;
		}
		#endregion

		#region Public Properties

		public Note this[string sKey]
		{
			get
			{
				bool found = false;
				Note target = null;
				for (int j = 0; j < List.Count && !found; j++)
				{
					target = List[j] as Note;
					if (0 == target.m_key.ToString().CompareTo(sKey))
						found = true;
				}

				if (!found)
					throw new MxFindObjectException(sKey);

				return target;
			}
		}

		public Note this[int index]
		{
			get
			{
				return List[index] as Note;
			}
			set
			{
				List[index] = value;
			}
		}
		#endregion
		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			// Only the public Dispose ends up calling this.
			System.GC.SuppressFinalize(this);
		}

		#endregion
	}
}
