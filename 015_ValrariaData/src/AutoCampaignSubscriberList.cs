/*
 * Keeps an ordered, typed list of AutoCampaignSubscriber objects on CollectionBase. It supports
 * positional add, insert, replace and remove, plus key lookup. GetItem and the string indexer scan
 * the list in order, compare each subscriber's m_key text with the key, and return the first
 * match. If nothing matches, they throw MxFindObjectException. Dispose routes through
 * Dispose(bool) to Purge.
 */
using System.Collections;

namespace Valraria.Data
{
    public class AutoCampaignSubscriberList : CollectionBase, System.IDisposable
    {
        public AutoCampaignSubscriberList() : base()
        {
        }

        #region Methods

        private void Purge()
        {
        }

        public int Add(AutoCampaignSubscriber pAutoCampaignSubscriber)
        {
            return List.Add(pAutoCampaignSubscriber);
        }

        /// <summary>
        /// Any index below 0 or at or above Count throws OverflowException with resource text
        /// 22930. The list is left unchanged in that case.
        /// </summary>
        public void Remove(int iIndex)
        {
            if (iIndex < 0 || iIndex > Count - 1)
                throw new System.OverflowException(Utilities.LoadString(22930));

            List.RemoveAt(iIndex);
        }

        /// <summary>
        /// Validation of the index is left to CollectionBase's IList, which accepts values from 0
        /// up to and including Count.
        /// </summary>
        public void Insert(int index, AutoCampaignSubscriber value)
        {
            List.Insert(index, value);
        }

        public void SetItem(int index, AutoCampaignSubscriber value)
        {
            List[index] = value;
        }

        /// <summary>
        /// Example: with keys "X", "Y" and "Z", a lookup of "Z" advances index to 2 and breaks,
        /// returning Z. A lookup of "Q" ends with index 3, which equals Count, and throws. An empty
        /// list throws at once. A null element would fail on the m_key read, so elements must be
        /// non-null.
        /// </summary>
        public AutoCampaignSubscriber GetItem(string sKey)
        {
            int index = 0;
            string sType;
            AutoCampaignSubscriber myType = null;

            for (int i = 0; i < List.Count && index < List.Count; i++)
            {
                myType = List[index] as AutoCampaignSubscriber;
                sType = myType.m_key.ToString();

                // The culture-aware CompareTo must return exactly 0 for a match. Any other result
                // moves the scan on.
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
            // Reaching Count means the loop finished without a break, so the key was not found.
            if (index >= List.Count)
                throw new MxFindObjectException(sKey);

            return myType;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Same scan as GetItem, so indexer and method agree on duplicates: the first match wins,
        /// and a missing key throws.
        /// </summary>
        public AutoCampaignSubscriber this[string sKey]
        {
            get
            {
                int index = 0;
                string sType;
                AutoCampaignSubscriber myType = null;

                for (int i = 0; i < List.Count && index < List.Count; i++)
                {
                    myType = List[index] as AutoCampaignSubscriber;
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

        public AutoCampaignSubscriber this[int index]
        {
            get { return List[index] as AutoCampaignSubscriber; }
            set { List[index] = value; }
        }

        #endregion

        #region IDisposable Members

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Purge();
            }
        }

        /// <summary>
        /// Calls Dispose(true) so Purge runs, then removes the object from finalization.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        #endregion
    }
}
