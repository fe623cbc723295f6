using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace Valraria.Data
{
    /// <summary>
    /// The Valraria.AppMemberList class describes the members (list of users or contacts) of an appointment or event
    /// </summary>
    /// <remarks>
    /// The collection includes all attendees. To separate the collection between external and internal people
    /// use the properties <see cref="Valraria.AppointmentMeta.UserList">AppointmentMeta.UserList</see> and <see cref="Valraria.AppointmentMeta.ContactList">AppointmentMeta.ContactList</see> contained within the metadata about an Appointment.
    /// </remarks>
    [Serializable]
    public class AppMemberList : System.Collections.CollectionBase, IDisposable
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public AppMemberList()
        {
        }

        /// <summary>
        /// Free resources
        /// </summary>
        private void FreeResources()
        {
        }

        /// <summary>
        /// Adds an <see cref="Valraria.Data.AppMember">AppMember</see> to the list
        /// </summary>
        public int Add(AppMember pAppMember)
        {
            // Members are not checked for duplicate keys, and key lookups return the first match.
            return this.List.Add(pAppMember);
        }

        /// <summary>
        /// Removes an <see cref="Valraria.Data.AppMember">AppMember</see> from the list
        /// </summary>
        /// <param name="iIndex">zero-based index of the <see cref="Valraria.Data.AppMember">AppMember</see> to remove</param>
        public void Remove(int iIndex)
        {
            // Only indexes from 0 to Count - 1 are valid; an empty list throws OverflowException
            // for any index.
            if (iIndex <= this.Count - 1 && iIndex >= 0)
            {
                this.List.RemoveAt(iIndex);
            }
            else
            {
                throw (new OverflowException("Item not found"));
            }
        }

        /// <summary>
        /// Inserts an <see cref="Valraria.Data.AppMember">AppMember</see> at the specified index from the list
        /// </summary>
        public void Insert(int index, AppMember value)
        {
            this.List.Insert(index, value);
        }

        /// <summary>
        /// Sets an <see cref="Valraria.Data.AppMember">AppMember</see>
        /// </summary>
        public void SetItem(int index, AppMember value)
        {
            this.List[index] = value;
        }

        /// <summary>
        /// Returns an <see cref="Valraria.Data.AppMember">AppMember</see> from the list
        /// </summary>
        /// <param name="sKey">The key describing the AppMember to return</param>
        public AppMember GetItem(string sKey)
        {
            for (int iAppMember = 0; iAppMember < this.List.Count; iAppMember++)
            {
                AppMember pAppMember = this.List[iAppMember] as AppMember;
                // Keys built by ComposeKey hold an upper-cased Id, so the search key must use the
                // same case to match.
                if (0 == pAppMember.m_key.ToString().CompareTo(sKey))
                {
                    return pAppMember;
                }
            }
            throw (new MxFindObjectException(sKey));
        }

        /// <summary>
        /// Returns an <see cref="Valraria.Data.AppMember">AppMember</see> from the list
        /// </summary>
        /// <param name="sKey">The key describing the AppMember to return</param>
        public AppMember this[string sKey]
        {
            get
            {
                for (int iAppMember = 0; iAppMember < this.List.Count; iAppMember++)
                {
                    AppMember pAppMember = this.List[iAppMember] as AppMember;
                    // Same search as GetItem; it throws MxFindObjectException rather than
                    // returning null when nothing matches.
                    if (0 == pAppMember.m_key.ToString().CompareTo(sKey))
                    {
                        return pAppMember;
                    }
                }
                throw (new MxFindObjectException(sKey));
            }
        }

        /// <summary>
        /// Returns null instead of throwing when the entry at the index is not an AppMember.
        /// </summary>
        public AppMember this[int index]
        {
            get
            {
                return this.List[index] as AppMember;
            }
            set
            {
                this.List[index] = value;
            }
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.FreeResources();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Suppressing finalization does not dispose the contained members; each owner must
            // dispose them itself.
            System.GC.SuppressFinalize(this);
        }
    }
}
