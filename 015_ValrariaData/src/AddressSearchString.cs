/*
 * Turns a search string into filters on a COM address object for AddressAccess.ReadList.
 * SetFilters must run before any filtering, because it stores the object that DoKeyFilter loads
 * key values into, and then it hands off to the base class's generic filter logic.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

using BridaTix;


namespace Valraria.Data
{
	public class AddressSearchString : MxSearchString
	{
		protected IAddress maAccessObj;
		// Constructors
		public AddressSearchString(IMaHost pMaHost, String sLoginString, String s)
		{
			// Set only after InitString succeeds; if it throws, the base is disposed before the
			// exception propagates.
			bool isRefCountIncreased = false;
			try {
				this.maHost = pMaHost;
				this.loginString = sLoginString;
				this.InitString(s);
				isRefCountIncreased = true;
			}
			finally {
				if (!isRefCountIncreased) {
					base.Dispose(true);
				}
			}
		}
		/// <summary>
		/// Starts from an empty string and sets no host or login string.
		/// </summary>
		public AddressSearchString()
		{
			bool isRefCountIncreased = false;
			try {
				this.InitString("");
				isRefCountIncreased = true;
			}
			finally {
				if (!isRefCountIncreased) {
					base.Dispose(true);
				}
			}
		}

		// Destructors
		private void ReleaseResources()
		{
		}

		public void SetFilters(ref IAddress pMaAccessObj)
		{
			this.maAccessObj = pMaAccessObj;
			this.SetFiltersGeneric();
		}
		protected override void DoKeyFilter(String sKeyValue)
		{
			Address.GetAddressObject(ref maAccessObj, sKeyValue);
		}
		// Private Internal Functions
		protected override String VerifyField(String sField, int iOpCode, ref MxFieldInfo fldInfo)
		{
			// Every field name is accepted unchanged and no field info is supplied.
			fldInfo = null;
			return sField;
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if ((true == disposing)) {
				try {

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
