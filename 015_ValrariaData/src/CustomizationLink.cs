/*
 * Holds one link between a customization id and a user id, and keeps an MxKey whose object name is
 * the user object and whose value is the user id. GetProperties loads both fields from a
 * BridaTix.ICustomizationLink and rebuilds the key. PutProperties writes back only the values that
 * differ. SaveObjectKey and ResetKey(string) parse key text and throw MxKeyTypeException for keys
 * of any other object type.
 */
using System;
using System.Runtime;
using System.Runtime.InteropServices;

#pragma warning disable 1591

namespace Valraria.Data
{
	/// <summary>
	/// Summary description for CustomizationLink.
	/// </summary>
	public class CustomizationLink : MxAbObject
	{
		private int m_nCustomizationID;
		private string m_sUserId;

		/// <summary>
		/// Default Constructor
		/// </summary>
		public CustomizationLink()
		{
			try
			{
				this.Reset();
			}
			catch(System.Exception error)
			{
				// If Reset fails, the base object is disposed before the exception is passed on.
				base.Dispose(true);
				throw error;
			}
		}

		private void Cleanup()
		{
		}

		public void Reset()
		{
			// After Reset the id is 0 and the user id is null, so the key value is null as well.
			m_nCustomizationID = 0;
			m_sUserId = null;

			ResetKey();
		}

		internal bool GetProperties(BridaTix.ICustomizationLink pCustomizationObj)
		{
			m_nCustomizationID = pCustomizationObj.Customization_Id;
			m_sUserId = pCustomizationObj.User_Id;

			ResetKey();

			return true;
		}

		/// <summary>
		/// Puts the property field values.
		/// </summary>
		/// <param name="pCustomizationObj">Interface of BridaTix.ICustomizationLink</param>
		/// <param name="bWriteField">Flag to set if write the value changes to database</param>
		/// <param name="bChanged">Flag to show if the property field is changed.</param>
		internal virtual bool PutProperties(BridaTix.ICustomizationLink pCustomizationObj, [MarshalAs(UnmanagedType.U1)] bool bWriteField, ref bool bChanged)
		{
			bChanged = false;
			// Each field is compared before it is written, so bChanged ends true only when at
			// least one value on the access object actually changes.
			if (pCustomizationObj.Customization_Id != m_nCustomizationID)
			{
				pCustomizationObj.Customization_Id = m_nCustomizationID;
				bChanged = true;
			}
			if (pCustomizationObj.User_Id != m_sUserId)
			{
				pCustomizationObj.User_Id = m_sUserId;
				bChanged = true;
			}

			return true;
		}

		internal void ResetKey()
		{
			m_key.ObjectName = BridaTix.Constants.maUserObject;
			// The key value comes from the user id alone, so two links for the same user carry
			// equal keys.
			m_key.Value = m_sUserId;
		}

		internal void SaveObjectKey(BridaTix.ICustomizationLink pCustomizationObj)
		{
			SaveObjectKey(pCustomizationObj, m_key.ToString());
		}

		internal static void SaveObjectKey(BridaTix.ICustomizationLink pCustomizationObj, string sKey)
		{
			MxKey objKey = new MxKey(sKey);
			// Only a key built for the user object is accepted, and its value is copied unchanged
			// into User_Id.
			if (objKey.IsForObject(BridaTix.Constants.maUserObject))
			{
				pCustomizationObj.User_Id = objKey.Value;
			}
			else
			{
				throw new MxKeyTypeException(sKey);
			}
		}

		public override void ResetKey(string sKey)
		{
			MxKey objKey = new MxKey(sKey);
			switch (objKey.IsForObject(BridaTix.Constants.maUserObject))
			{
				case true:
					m_sUserId = objKey.Value;
					ResetKey();
					break;

				default:
					throw new MxKeyTypeException(sKey);

			} // end switch
		}

		// public properties
		public int CustomizationId
		{
			get{ return m_nCustomizationID; }
			set
			{
				m_nCustomizationID = value;
				ResetKey();
			}
		}

		public string UserId
		{
			get{ return m_sUserId; }
			set
			{
				m_sUserId = value;
				ResetKey();
			}
		}

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // The return inside try still runs the finally block, so base.Dispose(true) is
                    // reached after Cleanup.
                    this.Cleanup();
                    return;
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            base.Dispose(false);

            return;
		}
	}
}
