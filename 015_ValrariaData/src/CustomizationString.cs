/*
 * Holds one customized resource string: its customization id, type, resource type, resource id,
 * default and custom values, comment and last-modifier data. GetProperties copies all of these
 * from a BridaTix.ICustomizationString. PutProperties writes the editable ones back and flags any
 * difference in bChanged. The object's MxKey names the customization-string object and carries the
 * resource id. SaveObjectKey and ResetKey(string) translate between that key text and the resource
 * id.
 */
using System;
using System.Runtime;
using System.Runtime.InteropServices;

#pragma warning disable 1591

namespace Valraria.Data
{
	/// <summary>
	/// Summary description for CustomizationString.
	/// </summary>
	public class CustomizationString : MxAbObject
	{
		private int m_nCustomizationID;
		/// <summary>
		/// The resource type is stored as a plain int, and ResourceType casts it to
		/// CustomizationResType.
		/// </summary>
		private int m_nResType;
		private string m_sCustomizationType;
		private string m_sResId;		
		private string m_sDefaultValue;		
		private string m_sValue;		
		private string m_sComment;		
		private string m_sModifiedBy;
		private string m_sLastModifyDate;

		/// <summary>
		/// Default Constructor
		/// </summary>
		public CustomizationString()
		{
			try
			{
				this.Reset();
			}
			catch(System.Exception error)
			{
				base.Dispose(true);
				throw error;
			}
		}

		private void Cleanup()
		{
		}

		public void Reset()
		{
			m_nCustomizationID = -1;
			m_sCustomizationType = null;
			// -1 marks an unset resource type.
			m_nResType = -1;
			m_sResId = null;
			m_sDefaultValue = null;
			m_sValue = null;
			m_sComment = null;
			m_sModifiedBy = null;
			m_sLastModifyDate = null;				

			ResetKey();
		}
		
		/// <summary>
		/// Resets the key object of the object.
		/// </summary>
		/// <param name="sKey">New value for key</param>
		public override void ResetKey(string sKey)
		{
			MxKey objKey = new MxKey(sKey);
			// A key for any other object type throws MxKeyTypeException and leaves the resource id
			// as it was.
			switch (objKey.IsForObject(BridaTix.Constants.maCustomizationStringObject))
			{
				case true:
					m_sResId = objKey.Value;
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
			set{ m_nCustomizationID = value; }
		}

		public string CustomizationType
		{
			get{ return m_sCustomizationType; }
			set{ m_sCustomizationType = value; }
		}

		public CustomizationResType ResourceType
		{
			// The cast does no range check, so any int stored here comes back as an enum value,
			// whether or not it is a named member.
			get{ return (CustomizationResType) m_nResType; }
			set{ m_nResType = System.Convert.ToInt32(value); }
		}

		public string ResourceId
		{
			get{ return m_sResId; }
			set{ m_sResId = value; }
		}

		public string DefaultValue
		{
			get{ return m_sDefaultValue; }
			set{ m_sDefaultValue = value; }
		}

		public string Value
		{
			get{ return m_sValue; }
			set{ m_sValue = value; }
		}

		public string Comment
		{
			get{ return m_sComment; }
			set{ m_sComment = value; }
		}

		public string ModifiedBy
		{
			get{ return m_sModifiedBy; }
		}

		public string LastModifyDate
		{
			get{ return m_sLastModifyDate; }
		}

		/// <summary>
		/// To bind to a MaAccess customization string object
		/// </summary>
		/// <param name="pCustomizationStringObj">Interface of BridaTix.ICustomizationString</param>
		/// <returns>true</returns>
		internal bool GetProperties(BridaTix.ICustomizationString pCustomizationStringObj)
		{
			m_nCustomizationID = pCustomizationStringObj.Customization_Id;
			m_sCustomizationType = pCustomizationStringObj.Customization_Type;
			m_nResType = pCustomizationStringObj.Resource_Type;
			m_sResId = pCustomizationStringObj.Resource_Id;
			m_sDefaultValue = pCustomizationStringObj.Default_Value;
			m_sValue = pCustomizationStringObj.Value;
			m_sComment = pCustomizationStringObj.Comment;
			m_sModifiedBy = pCustomizationStringObj.Modified_By_Id;
			m_sLastModifyDate = pCustomizationStringObj.Last_Modify_Date;

			// The key is rebuilt after loading so that it carries the resource id just read.
			ResetKey();

			return true;
		}

		/// <summary>
		/// Puts the property field values.
		/// </summary>
		/// <param name="pCustomizationStringObj">Interface of BridaTix.ICustomizationString</param>
		/// <param name="bWriteField">Flag to set if write the value changes to database</param>
		/// <param name="bChanged">Flag to show if the property field is changed.</param>
		internal virtual bool PutProperties(BridaTix.ICustomizationString pCustomizationStringObj, [MarshalAs(UnmanagedType.U1)] bool bWriteField, ref bool bChanged)
		{
			int iNewI;
			bChanged = false;
			bool bWrite = bWriteField;
			// When bWriteField is false, the resource id is copied first without setting bChanged,
			// so the comparison at the end then finds no difference. When bWriteField is true, a
			// differing resource id is written last and counts as a change.
			if (!bWrite)
			{
				pCustomizationStringObj.Resource_Id = m_sResId;
			}
			// Each field below is written only when it differs; for example, a Value of "x"
			// against "y" on the access object sets Value to "x" and makes bChanged true.
			// ModifiedBy and LastModifyDate are not written back.
			iNewI = m_nCustomizationID;
			if (iNewI != pCustomizationStringObj.Customization_Id)
			{
				pCustomizationStringObj.Customization_Id = iNewI;
				bChanged = true;
			}
			if (m_sCustomizationType != pCustomizationStringObj.Customization_Type)
			{
				pCustomizationStringObj.Customization_Type = m_sCustomizationType;
				bChanged = true;
			}
			iNewI = m_nResType;
			if (iNewI != pCustomizationStringObj.Resource_Type)
			{
				pCustomizationStringObj.Resource_Type = iNewI;
				bChanged = true;
			}
			if (m_sDefaultValue != pCustomizationStringObj.Default_Value)
			{
				pCustomizationStringObj.Default_Value = m_sDefaultValue;
				bChanged = true;
			}
			if (m_sValue != pCustomizationStringObj.Value)
			{
				pCustomizationStringObj.Value = m_sValue;
				bChanged = true;
			}
			if (m_sComment != pCustomizationStringObj.Comment)
			{
				pCustomizationStringObj.Comment = m_sComment;
				bChanged = true;
			}
			if (m_sResId != pCustomizationStringObj.Resource_Id)
			{
				pCustomizationStringObj.Resource_Id = m_sResId;
				bChanged = true;
			}

			return true;
		}

		internal void ResetKey()
		{
			m_key.ObjectName = BridaTix.Constants.maCustomizationStringObject;
			// Only the resource id feeds the key; the customization id and the resource type do
			// not.
			m_key.Value = m_sResId;
		}

		internal void SaveObjectKey(BridaTix.ICustomizationString pCustomizationStringObj)
		{
			SaveObjectKey(pCustomizationStringObj, m_key.ToString());
		}

		internal static void SaveObjectKey(BridaTix.ICustomizationString pCustomizationStringObj, string sKey)
		{
			MxKey objKey = new MxKey(sKey);
			// The key text must be one made for the customization-string object, and its value
			// becomes Resource_Id verbatim.
			if (objKey.IsForObject(BridaTix.Constants.maCustomizationStringObject))
			{
                pCustomizationStringObj.Resource_Id = objKey.Value;
			}
			else
			{
				throw new MxKeyTypeException(sKey);
			}
		}

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // Cleanup does nothing, and the finally block still runs base.Dispose(true)
                    // after the return.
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
