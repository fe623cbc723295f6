using System;
using BridaTix;

namespace Valraria.Data
{
	/// <summary>
	/// Access class for MxOMSObject.
	/// </summary>
	internal class OMSObjectAccess : MxAbAccess
	{
		/// <summary>
		/// One COM access object is reused by every call; each operation clears it first, so an
		/// instance must not be used from two threads at once.
		/// </summary>
		private BridaTix.IOMSObject m_pomsObject;

		/// <summary>
		/// Constructor method for an <see cref="OMSObjectAccess"/> class.
		/// </summary>
		/// <parameter name="maHost">
		/// A <see cref="BridaTix.IMaHost"/> object containing a handle to an open database.
		/// </parameter>
		/// <parameter name="dbName">
		/// The name of the <see cref="MADatabase"/>.
		/// </parameter>
		///<exception cref="MxAccessException"></exception>
		public OMSObjectAccess(BridaTix.IMaHost maHost, string dbName)
		{
			InitAbFields(ref maHost, dbName);

            // If the host does not return an IOMSObject, the cast leaves this null and later calls
            // fail on it.
            m_pomsObject = maHost.CreateObject( "MxOMSObject", dbName ) as IOMSObject;
		}

		/// <summary>
		/// Release the underlying access object.
		/// </summary>
		private void ReleaseAccessObject()
		{
			MxAccess.ReleaseComObject(m_pomsObject);
		}

		/// <summary>
		/// Release the resources of this class.
		/// </summary>
		/// <parameter name="disposing">
		/// If true, releases all managed and unmanaged resources.
		/// </parameter>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The finally makes sure the base class is disposed even if releasing the COM
				// object throws.
				try
				{
					ReleaseAccessObject();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
		#region Member Methods

		/// <summary>
		/// Get a single <see cref="OMSObject"/> derived instance.
		/// </summary>
		/// <parameter name="sKey">
		/// A MAX keystring that indicates the object to retrieve.
		/// </parameter>
		/// <returns>
		/// An <see cref="OMSObject"/> or <c>(null)</c>.
		/// </returns>
		public OMSObject GetOne(string sKey)
		{
			OMSObject pOMSObject = null;
			try
			{
				// Clearing first drops any row or criteria left from the previous call on the
				// shared access object.
				m_pomsObject.Clear();
				OMSObject.SetupCommand(ref m_pomsObject, sKey);

				if (m_pomsObject.Select((int)BridaTix.SELECT.DEFAULT))
				{
					// The object type is chosen from the row read, so a type with no mapping
					// returns null instead of throwing.
					pOMSObject = OMSObject.CreateOMSObject(m_pomsObject.Type);

					if (pOMSObject != null)
						pOMSObject.SetCommand(m_pomsObject);
                }
            }
            catch (System.Runtime.InteropServices.COMException comEx)
            {
                // COM failures are rewrapped so callers see one exception type; the message keeps
                // the full COM text.
                throw new MxMaAccessComException(comEx.ToString());
            }

            // Null both when no row matches the key and when the row's type has no mapping.
            return pOMSObject;
		}

        /// <summary>
        /// Insert an <see cref="OMSObject"/> derived instance.
        /// </summary>
        /// <parameter name="pOMSObject">
        /// A <see cref="OMSObject"/> derived class to insert.
        /// </parameter>
        public void Insert(OMSObject pOMSObject)
        {
            try
            {
                m_pomsObject.Clear();

                bool isChanged = false;
                // Each nested step throws its own exception type, so a caller can tell a build,
                // insert or read-back failure apart.
                if (pOMSObject.GetCommand(m_pomsObject, true, ref isChanged))
                    if (m_pomsObject.Insert())
                        if (pOMSObject.SetCommand(m_pomsObject))
                            return;
                        else
                            throw new MxMaAccessReadException("MxOMSObject");
                    else
                        throw new MxMaAccessInsertException(m_pomsObject.GetLastEventDesc());
                else
                    throw new MxSaveObjectPropsException();
            }
            catch (System.Runtime.InteropServices.COMException comEx)
            {
                throw new MxMaAccessComException(comEx.ToString());
            }
        }

        /// <summary>
        /// Update an <see cref="OMSObject"/> derived instance.
        /// </summary>
        /// <parameter name="pOMSObject">
        /// A <see cref="OMSObject"/> derived class to update.
        /// <seealso cref="OMSObjectAccess.Insert"/>
        /// </parameter>
        public void Update(OMSObject pOMSObject)
        {
            try
            {
                m_pomsObject.Clear();

                // The row must be selected first so GetCommand compares against the stored values.
                OMSObject.SetupCommand(ref m_pomsObject, pOMSObject.m_key.ToString());

                // When the key matches no row the update does nothing and raises nothing.
                if (m_pomsObject.Select((int)BridaTix.SELECT.DEFAULT))
                {
                    bool isChanged = false;

                    if (pOMSObject.GetCommand(m_pomsObject, false, ref isChanged))
                    {
                        // nothing to save when no attribute changed
                        if (isChanged)
                        {
                            if (m_pomsObject.Update())
                            {
                                // Reloads from the stored row so the object reflects exactly what
                                // was saved.
                                if (!pOMSObject.SetCommand(m_pomsObject))
                                    throw new MxMaAccessReadException("MxOMSObject");
                            }
                            else
                                throw new MxMaAccessUpdateException(m_pomsObject.GetLastEventDesc());
                        }
                    }
                    else
                        throw new MxSaveObjectPropsException();
                }
            }
            catch (System.Runtime.InteropServices.COMException comEx)
            {
                throw new MxMaAccessComException(comEx.ToString());
            }
        }

        /// <summary>
        /// Delete the object with the <c>key</c> = <c>pOMSObject.key</c>.
        /// </summary>
        /// <parameter name="pOMSObject">
        /// A <see cref="OMSObject"/> to be deleted with a valid <c>key</c> property.
        /// </parameter>
        public void Delete(OMSObject pOMSObject)
        {
            try
            {
                m_pomsObject.Clear();
                OMSObject.SetupCommand(ref m_pomsObject, pOMSObject.m_key.ToString());

                // Deleting a key with no matching row is silently ignored.
                if (m_pomsObject.Select((int)BridaTix.SELECT.DEFAULT))
                    m_pomsObject.Delete();
            }
            catch (System.Runtime.InteropServices.COMException comEx)
            {
                throw new MxMaAccessComException(comEx.ToString());
            }
        }

        /// <summary>
        /// Get a list of <see cref="OMSObject"/> derived instances.
        /// </summary>
        /// <parameter name="type">
        /// An <see cref="APP_TYPE"/> constant.
        /// </parameter>
        /// <parameter name="dbSelect">
        /// One of the selection constants defined in MaAccess.
        /// </parameter>
        /// <returns>
        /// A list of <see cref="OMSObject"/> derived instances.
        /// <seealso cref="OMSObjectList"/>
        /// </returns>
        public OMSObjectList Select(int type, int dbSelect)
        {
            OMSObject pOMSObject;
            OMSObjectList pOMSObjectList = new OMSObjectList();

            try
            {
                m_pomsObject.Clear();
                // Type is the only criterion set, so dbSelect decides how rows of that type are
                // chosen.
                m_pomsObject.Type = type;

                if (m_pomsObject.Select(dbSelect))
                {
                    do
                    {
                        // Rows whose type has no mapping are skipped, so the list may hold fewer
                        // entries than rows read.
                        pOMSObject = OMSObject.CreateOMSObject(m_pomsObject.Type);

                        if (pOMSObject != null)
                        {
                            pOMSObject.SetCommand(m_pomsObject);
                            pOMSObjectList.Add(pOMSObject);
                        }
                    }
                    while (m_pomsObject.GetNext());

                    // reset the selection process
                    m_pomsObject.EndSelect();
                }
            }
            catch (System.Runtime.InteropServices.COMException comEx)
            {
                throw new MxMaAccessComException(comEx.ToString());
            }

            // An empty list, never null, when nothing matches.
            return pOMSObjectList;
        }
        #endregion
    }
}
