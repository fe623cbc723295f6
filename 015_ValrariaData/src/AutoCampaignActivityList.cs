/*
 * Keeps an ordered, typed list of AutoCampaignActivity objects on top of CollectionBase. Items can
 * be added, inserted, replaced or removed by position, or found by key through GetItem or the
 * string indexer. Both key lookups use the same linear scan: they compare each item's m_key text
 * with the key, return the first match, and throw MxFindObjectException if nothing matches.
 * Disposing the list goes through Dispose(bool), which calls Purge.
 */
using System.Collections;


namespace Valraria.Data
{
    public class AutoCampaignActivityList : CollectionBase, System.IDisposable
    {
        public AutoCampaignActivityList() : base()
        {
        }

        #region Methods

        private void Purge()
        {
        }

        public int Add(AutoCampaignActivity pAutoCampaignActivity)
        {
            return List.Add(pAutoCampaignActivity);
        }

        /// <summary>
        /// Accepts only 0 through Count - 1. Anything outside that range throws OverflowException
        /// with the resource text 22930 before the underlying list is touched.
        /// </summary>
        public void Remove(int iIndex)
        {
            if (iIndex < 0 || iIndex > Count - 1)
                throw new System.OverflowException(Utilities.LoadString(22930));

            List.RemoveAt(iIndex);
        }

        public void Insert(int index, AutoCampaignActivity value)
        {
            List.Insert(index, value);
        }

        public void SetItem(int index, AutoCampaignActivity value)
        {
            List[index] = value;
        }

        /// <summary>
        /// Example: with keys "A" and "B", a lookup of "B" moves index from 0 to 1 and breaks
        /// there, so it returns B. A lookup of "C" leaves index at 2, which equals Count, so it
        /// throws. An empty list skips the loop with index 0 &gt;= 0 and also throws. With
        /// duplicate keys, the lowest index wins. Every element must be non-null for the m_key read
        /// to succeed.
        /// </summary>
        public AutoCampaignActivity GetItem(string sKey)
        {
            int index = 0;
            string sType;
            AutoCampaignActivity myType = null;

            for (int i = 0; i < List.Count && index < List.Count; i++)
            {
                myType = List[index] as AutoCampaignActivity;
                sType = myType.m_key.ToString();

                // string.CompareTo compares using the current culture, and a result of 0 counts as
                // a match.
                if (0 != sType.CompareTo(sKey))
                {
                    index++;
                    continue;
                }
                else
                {
                    break;
                }
            }
            // Only a scan that finishes without a break leaves index equal to Count. This check
            // therefore separates "not found" from a match on the last element.
            if (index >= List.Count)
                throw new MxFindObjectException(sKey);

            return myType;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Repeats GetItem's scan, so both key lookups give the same result and throw the same
        /// exception.
        /// </summary>
        public AutoCampaignActivity this[string sKey]
        {
            get
            {
                int index = 0;
                string sType;
                AutoCampaignActivity myType = null;

                for (int i = 0; i < List.Count && index < List.Count; i++)
                {
                    myType = List[index] as AutoCampaignActivity;
                    sType = myType.m_key.ToString();

                    if (0 != sType.CompareTo(sKey))
                    {
                        index++;
                        continue;
                    }
                    else
                    {
                        break;
                    }
                }
                if (index >= List.Count)
                    throw new MxFindObjectException(sKey);

                return myType;
            }
        }

        public AutoCampaignActivity this[int index]
        {
            get { return List[index] as AutoCampaignActivity; }
            set { List[index] = value; }
        }

        #endregion


        #region IDisposable Members

        /// <summary>
        /// Only the disposing == true path reaches Purge.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Purge();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        #endregion
    }
}
