using System;
using System.Collections;
using System.Xml.Serialization;


namespace Valraria.Data
{
	/// <summary>
	/// Summary description for NewsItemList.
	/// </summary>
	public class NewsItemList: CollectionBase, IDisposable
	{
		public NewsItemList()
		{
		}

		private void maReleaseRelease()
		{
		}

		/// <summary>
		/// Add a NewsItem object to the strongly typed collection NewsItemList.
		/// </summary>
		/// <param name="pNewsItem"></param>
		/// <returns></returns>
		public int Add(NewsItem pNewsItem)
		{
			return List.Add(pNewsItem);
		}

		/// <summary>
		/// Remove a NewsItem object from the strongly typed collection NewsItemList.
		/// </summary>
		/// <param name="iIndex"></param>
		public void Remove(int iIndex)
		{
			// Check to see if there is an item at the supplied index.
			if (iIndex >= 0  &&  iIndex <= (Count - 1))
				List.RemoveAt(iIndex);
			else
				throw (new OverflowException());
		}

		/// <summary>
		/// Insert an item of type NewsItem at a particular index in the strongly typed collection NewsItemList.
		/// </summary>
		/// <param name="index"></param>
		/// <param name="value"></param>
		public void Insert(int index, NewsItem value)
		{
			// Unlike Remove, bad indexes here raise the standard exception from the underlying
			// list.
			List.Insert(index, value);
		}

		/// <summary>
		/// Replace an object of type NewsItem in the strongly typed collection
		/// NewsItemList with new values.
		/// </summary>
		/// <param name="index"></param>
		/// <param name="value"></param>
		public void SetItem(int index, NewsItem value)
		{
			List[index] = value;
		}

		/// <summary>
		/// Return the strongly typed NewsItem object given a key.
		/// </summary>
		/// <param name="sKey"></param>
		public NewsItem GetItem(String sKey)
		{
			int i = 0;

			for (; i < List.Count; i++)
			{
				NewsItem retObj = List[i] as NewsItem;

				// Matches by exact ordinal-culture CompareTo on the key string, returning the
				// first match in list order; no match throws MxFindObjectException.
				if (0 == retObj.m_key.ToString().CompareTo(sKey))
					return retObj;
			}

			throw new MxFindObjectException(sKey);
		}

		/// <summary>
		/// Return the strongly typed NewsItem object given a key.
		/// </summary>
		/// <param name="sKey"></param>
		public NewsItem this[String sKey]
		{
			get
			{
				int i = 0;

				for (; i < List.Count; i++)
				{
					NewsItem retObj = List[i] as NewsItem;

					// Same lookup as GetItem; a linear scan, so cost grows with list size.
					if (0 == retObj.m_key.ToString().CompareTo(sKey))
						return retObj;
				}

				throw new MxFindObjectException(sKey);
			}
		}

		/// <summary>
		/// Return the strongly typed NewsItem object given a integer index.
		/// </summary>
		/// <param name="index"></param>
		public NewsItem this[int index]
		{
			// Items that are not NewsItem come back as null through the as cast.
			get { return List[index] as NewsItem; }
			set { List[index] = value; }
		}

		/// <summary>
		/// Implements the IDisposable interface.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (true == disposing)
			{
				maReleaseRelease();
			}
		}

		/// <summary>
		/// Implements the IDisposable interface.
		/// </summary>
		public void Dispose() 
		{ 
			// Items in the list are not disposed here; their owners must dispose each NewsItem.
			Dispose(true);

			//tell the GC that the Finalize process no longer needs to be run for this object.
			System.GC.SuppressFinalize(this);
		}  
	}
}
