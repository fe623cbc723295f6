using System;
using System.Runtime;
using System.Runtime.InteropServices;

#pragma warning disable 1591

namespace Valraria.Data
{
	/// <summary>
	/// Summary description for Customization.
	/// </summary>
	public class Customization : MxAbObject
	{
		/// <summary>
		/// XML tag: customization.
		/// </summary>
		public static string XmlTag_Customization = @"Customization";

		/// <summary>
		/// XML tag: "customization Id".
		/// </summary>
		public static string XmlTag_Customization_ID = @"Customization_Id";

		/// <summary>
		/// XML tag: "Description".
		/// </summary>
		public static string XmlTag_Description = @"Description";

		/// <summary>
		/// XML tag: Customization entity list
		/// </summary>
		public static string XmlTag_Customization_Entities = @"Customization_Entities";

		/// <summary>
		/// XML Tag: customization entity
		/// </summary>
		public static string XmlTag_Customization_Entity = @"Customization_Entity";

		/// <summary>
		/// XML Tag: entity class name
		/// </summary>
		public static string XmlTag_Class = @"Class";

		/// <summary>
		/// XML Tag: String
		/// </summary>
		public static string XmlTag_String = @"String";

		/// <summary>
		/// XML Tag: Category
		/// </summary>
		public static string XmlTag_Resource_Category = @"Resource_Category";

		/// <summary>
		/// XML Tag: String ID
		/// </summary>
		public static string XmlTag_Resource_ID = @"Resource_ID";

		/// <summary>
		/// XML Tag: Default value
		/// </summary>
		public static string XmlTag_Default_Value = @"Default_Value";

		/// <summary>
		/// XML Tag: Custom value
		/// </summary>
		public static string XmlTag_Custom_Value = @"Custom_Value";

		/// <summary>
		/// XML Tag: Comment
		/// </summary>
		public static string XmlTag_Comment = @"Comment";

		/// <summary>
		/// XML Tag: who modifies last time
		/// </summary>
		public static string XmlTag_Modify_By = @"Modify_By";

		/// <summary>
		/// XML Tag: Last modify date
		/// </summary>
		public static string XmlTag_Last_Modify_Date = @"Last_Modify_Date";

		/// <summary>
		/// XML Tag: Customization strings
		/// </summary>
		public static string XmlTag_Customization_Strings = @"Customization_Strings";	

		/// <summary>
		/// XML Tag: type
		/// </summary>
		public static string XmlTag_Type = @"Type";

		/// <summary>
		/// XML Tag: version
		/// </summary>
		public static string XmlTag_Version = @"Version";

		/// <summary>
		/// XML Tag: search option
		/// </summary>
		public static string XmlTag_Customization_Entity_Search_Option = @"Customization_Entity_Search_Option";

		/// <summary>
		/// XML Tag: replacement option
		/// </summary>
		public static string XmlTag_Customization_Entity_Replacement_Option = @"Customization_Entity_Replacement_Option";

		/// <summary>
		/// -1 marks a customization with no id yet and is also the value used in the key after
		/// Reset.
		/// </summary>
		private int m_nCustomizationID;

		private string m_sDescription;
		private string m_sModifiedBy;
		private string m_sLastModifyDate;

		/// <summary>
		/// Default Constructor
		/// </summary>
		public Customization()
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

			m_sDescription = null;
			m_sModifiedBy = null;
			m_sLastModifyDate = null;

			// The key is rebuilt from the reset id, so a fresh object always carries a key for id
			// -1.
			ResetKey();
		}

		internal bool GetProperties(BridaTix.ICustomization pCustomizationObj)
		{
			m_nCustomizationID = pCustomizationObj.Customization_Id;

			m_sDescription = pCustomizationObj.Description;
			m_sModifiedBy = pCustomizationObj.Modified_By_Id;
			m_sLastModifyDate = pCustomizationObj.Last_Modify_Date;

			// The key must follow the id read from the database, or list lookups by key would miss
			// this object.
			ResetKey();

			return true;
		}

		/// <summary>
		/// Puts the property field values.
		/// </summary>
		/// <param name="pCustomizationObj">Interface of BridaTix.ICustomization</param>
		/// <param name="bWriteField">Flag to set if write the value changes to database</param>
		/// <param name="bChanged">Flag to show if the property field is changed.</param>
		internal virtual bool PutProperties(BridaTix.ICustomization pCustomizationObj, [MarshalAs(UnmanagedType.U1)] bool bWriteField, ref bool bChanged)
		{
			bChanged = false;
			bool bWrite = bWriteField;
			// The id is copied only when bWriteField is false; on a write the existing record
			// keeps the id it has.
			if (!bWrite)
			{
				pCustomizationObj.Customization_Id = m_nCustomizationID;
			}
			if (m_sDescription != pCustomizationObj.Description)
			{
				pCustomizationObj.Description = m_sDescription;
				bChanged = true;
			}
			// The modify date is stamped and bChanged is forced true on every call, so a put
			// always counts as changed even when the description matches.
			DateTime curDateTime = DateTime.Now;
			pCustomizationObj.Last_Modify_Date = curDateTime.ToString(MxDateTime.MxDateTimePattern);
			bChanged = true;

			return true;
		}

		internal void ResetKey()
		{
			m_key.ObjectName = BridaTix.Constants.maCustomizationObject;
			// The key value is the id as decimal text, for example 42 becomes "42".
			m_key.Value = System.Convert.ToString(m_nCustomizationID);
		}

		internal void SaveObjectKey(BridaTix.ICustomization pCustomizationObj)
		{
			SaveObjectKey(pCustomizationObj, m_key.ToString());
		}

		internal static void SaveObjectKey(BridaTix.ICustomization pCustomizationObj, string sKey)
		{
			MxKey objKey = new MxKey(sKey);
			// A key built for another object type is rejected, so a user or string key cannot set
			// a customization id.
			if (objKey.IsForObject(BridaTix.Constants.maCustomizationObject))
			{
				pCustomizationObj.Customization_Id = System.Convert.ToInt32(objKey.Value);
			}
			else
			{
				throw new MxKeyTypeException(sKey);
			}
		}

		public override void ResetKey(string sKey)
		{
			MxKey objKey = new MxKey(sKey);
			switch (objKey.IsForObject(BridaTix.Constants.maCustomizationObject))
			{
				case true:
					// A key value that is not an integer makes Convert.ToInt32 throw before the id
					// or key is changed.
					m_nCustomizationID = System.Convert.ToInt32(objKey.Value);
					ResetKey();
					break;

				default:
					throw new MxKeyTypeException(sKey);

			} // end switch
		}

		/// <summary>
		/// Translate a resource type text to the corresponding CustomizationResType.
		/// </summary>
		/// <param name="resTypeStr">resource type string</param>
		/// <returns>a CustomizationResType</returns>
		public static CustomizationResType TranslateResourceTypeStr(string resTypeStr)
		{
			// Matching ignores case: "menu" and "MENU" both give Menu. Text with no match gives
			// Unknown, and a null string throws.
			string resType = resTypeStr.ToUpper();
			
			if( System.Convert.ToString(CustomizationResType.Common).ToUpper() == resType)
				return CustomizationResType.Common;
			else if( System.Convert.ToString(CustomizationResType.Dialog).ToUpper() == resType)
				return CustomizationResType.Dialog;
			else if( System.Convert.ToString(CustomizationResType.EntityCategoryDef).ToUpper() == resType)
				return CustomizationResType.EntityCategoryDef;
			else if( System.Convert.ToString(CustomizationResType.EntityCategoryEntry).ToUpper() == resType)
				return CustomizationResType.EntityCategoryEntry;
			else if( System.Convert.ToString(CustomizationResType.Field).ToUpper() == resType)
				return CustomizationResType.Field;
			else if( System.Convert.ToString(CustomizationResType.Menu).ToUpper() == resType)
				return CustomizationResType.Menu;
			else if( System.Convert.ToString(CustomizationResType.String).ToUpper() == resType)
				return CustomizationResType.String;
			else
				return CustomizationResType.Unknown;
		}

		/// <summary>
		/// Translate  a enum type value to its corresponding text
		/// </summary>
		/// <param name="resType">CustomizationResType</param>
		/// <returns>an string</returns>
		public static string TranslateResourceType(CustomizationResType resType)
		{
			// This produces the enum member name, the same text TranslateResourceTypeStr matches,
			// so the two calls round-trip for named values.
			return System.Convert.ToString(resType);
		}

		// public properties
		public int CustomizationId
		{
			get{ return m_nCustomizationID; }
			set
			{
				// Setting the id also rebuilds the key so that list lookups find the object under
				// its new id.
				m_nCustomizationID = value;
				ResetKey();
			}
		}

		public string Description
		{
			get{ return m_sDescription; }
			set{ m_sDescription = value; }
		}

		public string ModifiedBy
		{
			get{ return m_sModifiedBy; }
		}

		public string LastModifyDate
		{
			get{ return m_sLastModifyDate; }
		}

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // Cleanup does nothing; the finally block makes sure the base disposal runs
                    // even though the try block returns.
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
