/*
 * Reads, inserts, updates and deletes address records through one COM address object that the
 * constructor gets from the host and every method reuses. Each operation clears that object, sets
 * filters or a key on it, selects, and copies values between it and Address instances with
 * ToAddressObject and FromAddressObject. ReadList hands filter building to AddressSearchString,
 * which writes into the same object. COM failures are rethrown as MxMaAccessComException, and
 * Dispose clears and releases the object before disposing the base.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

using BridaTix;

using Valraria.SharedUtilities;


namespace Valraria.Data
{
	// This class can not be assigned to a bin file.
	public class AddressAccess : MxAbAccess
	{
		/// <summary>
		/// Created once in the constructor and shared by every call; each method clears it first,
		/// so interleaved calls would overwrite each other's filters.
		/// </summary>
		private IAddress m_address;

		public AddressAccess(IMaHost pMaHost, String sLoginString)
		{
			// Set only after both setup steps succeed; if either throws, the finally block
			// disposes the base before the exception propagates.
			bool isRefCountIncreased = false;
			try {
				InitAbFields(ref pMaHost, sLoginString);
				m_address =  pMaHost.CreateObject(MaObjects.Addresses, sLoginString) as IAddress;
				isRefCountIncreased = true;
			}
			finally {
				if (!isRefCountIncreased) {
					base.Dispose(true);
				}
			}
		}

		private void ReleaseAddress()
		{
			m_address.Clear();
			MxAccess.ReleaseComObject(m_address);
		}
		public AddressList ReadList(String sSearchString, int iMaxRecords)
		{
			// Check for valid search string and build search filter 

			Address addr;
			AddressList list = new AddressList();
			try {
				// No backup filter for addresses - can't read group members
				// set all filters
				IAddress maAddress = m_address;
				maAddress.Clear();

				// A null or empty search string is rejected below, so the parameterless ReadList
				// always throws MxProcessSearchStringException.
				if ((null != sSearchString) && (0 < (sSearchString.Length))) {
					AddressSearchString pAddressSearch = new AddressSearchString(m_pMaHost, m_sLoginString, sSearchString);
					pAddressSearch.SetFilters(ref this.m_address);
					if (true == m_address.Select(iMaxRecords)) {
						do {
							// Keeps only records whose contact number is at or below 0 or at least
							// 60000: 0 and 60000 pass, while 150 is skipped.
							if ((0 >= m_address.Contact_Number) || (60000 <= m_address.Contact_Number)) {
								addr = new Address();
								addr.SetFieldLabels(this.m_pMaHost, this.m_sLoginString, fieldNamesResource);
								// A record that fails conversion is dropped without an error.
								if (addr.FromAddressObject(m_address)) {
									list.Add(addr);
								}
							}
						}
						while (m_address.GetNext());
						m_address.EndSelect();
					}
					else {
						// A failed Select with event code 2007 returns the empty list; any other
						// code throws with the host's description.
						if (2007 != m_address.GetLastEventCode()) {
							throw new MxMaAccessReadException(m_address.GetLastEventDesc());
						}
					}
				}
				else {
					throw new MxProcessSearchStringException();
				}
			}
			catch (COMException error) {
				throw new MxMaAccessComException(error.ToString());
			}
			return list;
		}

		public AddressList ReadList(String sSearchString)
		{
			return this.ReadList(sSearchString, 0);
		}
		public AddressList ReadList()
		{
			return this.ReadList("", 0);
		}

		public void Insert(Address pAddress)
		{
			// Check for UDFs constraints
			// Check for Duplicates
			// Verify Primary Phone

			try {
				IAddress maAddress = m_address;
				maAddress.Clear();
				bool newPrimaryPhone = false;
				// Passing true selects insert mode; a false result throws
				// MxSaveObjectPropsException before anything is written.
				if (true == pAddress.ToAddressObject(m_address, true, ref newPrimaryPhone)) {
					if (true == m_address.Insert()) {
						// Copies the stored record back into pAddress so the caller sees it as
						// inserted.
						pAddress.FromAddressObject(m_address);
					}
					else {
						throw new MxMaAccessInsertException(m_address.GetLastEventDesc());
					}
				}
				else {
					throw new MxSaveObjectPropsException();
				}
			}
			catch (COMException error) {
				throw new MxMaAccessComException(error.ToString());
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		internal bool UpdateAddress(Address pAddress, int contactNumber)
		{
			bool retVal = false;
			try {
				// A negative number, such as the -1 passed by Update, leaves the caller's contact
				// number unchanged.
				if (0 <= contactNumber) {
					pAddress.ContactNumber.m_iValue = contactNumber;
				}

				m_address.Clear();
				Address.GetAddressObject(ref m_address, pAddress.m_key.ToString());


				if (true == m_address.Select(1)) {
					// Update properties from JV object to MM
					bool newPrimaryPhone = false;
					if (true == pAddress.ToAddressObject(m_address, false, ref newPrimaryPhone)) {
						// The record is written only when ToAddressObject reports newPrimaryPhone;
						// otherwise nothing is saved and the method returns false.
						if (true == newPrimaryPhone) {
							if (true != m_address.Update()) {
								throw new MxMaAccessUpdateException(m_address.GetLastEventDesc());
							}
							else {
								retVal = true;
								pAddress.FromAddressObject(m_address);
							}
						}
						m_address.EndSelect();
					}
					else {
						throw new MxSaveObjectPropsException();
					}

				}
				else {
					throw new MxFindObjectException();
				}
			}
			catch (COMException error) {
				throw new MxMaAccessComException(error.ToString());
			}
			return retVal;
		}
		public void Update(Address pAddress)
		{
			// Check for matching time stamp
			// Check for UDFs constraints
			// Check for Duplicates
			// Verify Primary Phone

			this.UpdateAddress(pAddress, -1);
		}

		public void Delete(String sKey)
		{
			try {
				bool isAddressKey;
				// The key parser is disposed as soon as the type check is done.
				using (MxKey pKey = new MxKey(sKey)) {
					isAddressKey = pKey.IsForObject(MaObjects.Addresses);
				}
				if (!isAddressKey) {
					throw new MxKeyTypeException(sKey);
				}

				m_address.Clear();
				// Address.GetAddressObject converts spaces in key values to %20.  Don't use Convert::ToString(object) 
				// as it removes the spaces.  Fixes 216142.
				Address.GetAddressObject(ref m_address, sKey);
				// Select(1) looks for the single record with this key; finding none throws
				// MxFindObjectException.
				if (true == m_address.Select(1)) {
					if (!m_address.Delete()) {
						throw new MxMaAccessDeleteException();
					}
				}
				else {
					throw new MxFindObjectException();
				}
			}
			catch (COMException error) {
				throw new MxMaAccessComException(error.ToString());
			}
		}

		/// <summary>
		/// Works like the string overload, but takes the key from pAddress and skips the key-type
		/// check.
		/// </summary>
		public void Delete(Address pAddress)
		{
			try {
				IAddress maAddress = m_address;
				maAddress.Clear();
				// Address.GetAddressObject converts spaces in key values to %20.  Don't use Convert::ToString(object) 
				// as it removes the spaces.  Fixes 216142.
				Address.GetAddressObject(ref m_address, pAddress.m_key.ToString());
				if (true == m_address.Select(1)) {
					if (!m_address.Delete()) {
						throw new MxMaAccessDeleteException();
					}
				}
				else {
					throw new MxFindObjectException();
				}
			}
			catch (COMException error) {
				throw new MxMaAccessComException(error.ToString());
			}
		}


		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// The base dispose runs even if releasing the COM object throws.
			if ((true == disposing)) {
				try {
					this.ReleaseAddress();
				}
				finally {
					base.Dispose(true);
				}
			}
			else {
				base.Dispose(false);
			}
		}
	}
}
