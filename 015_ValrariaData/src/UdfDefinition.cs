/*
 * Describes one user-defined field definition: a type id, a packed style integer, a name, access
 * tokens, option items and at most one stored field. The style integer drives most behaviour: bits
 * 8–12 give the data type, the low byte holds a per-type detail such as a character limit or
 * decimal places, bit 13 marks URL text or a currency display, bit 14 marks a formula, and bit 15
 * marks encrypted text. SetValuesUdfDef fills the definition from a recordset row and sets the
 * loaded flag, after which the StyleId setter is ignored. NewEmptyField turns the style into a
 * typed MxField, and Key encodes the type and style ids as a lookup string that UdfDefinitionList
 * searches by.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Specialized;
using BridaTix;
using Valraria.SharedUtilities;
// The style bits compare as plain integers.
using MxBool = System.Int32;

namespace Valraria.Data
{
    /// <summary>Summary description for UdfDefinition.</summary>
    [Serializable()]
    public class UdfDefinition: IDisposable
    {
        // member functions
        #region Constructor/Destructor

        /// <summary>Copy constructor</summary>
        /// <param name="pDef">UdfDefinition to copy</param>
        public UdfDefinition(UdfDefinition pDef)
        {
            // Copies the scalar state but leaves m_Field null, so the copy can get its own field
            // from NewEmptyField without the existing-field check throwing. m_Tag, m_UserClass,
            // m_bRightCol, m_bLoaded and the cached key are not copied and keep their defaults, so
            // StyleId can still be set on a copy.
            m_sFieldName = pDef.m_sFieldName;
            m_bModifiable = pDef.m_bModifiable;
            m_bMandatory = pDef.m_bMandatory;
            m_bInactive = pDef.m_bInactive;
            m_iTypeId = pDef.m_iTypeId;
            m_iStyleId = pDef.m_iStyleId;
            m_iClientType = pDef.m_iClientType;
            m_iCodeId = pDef.m_iCodeId;
            m_Field = null;

            // do a deep copy
            m_pItems = new OptionList();
            for (Int32 index = 0; index < pDef.m_pItems.Count; index++)
            {
                m_pItems.Add(pDef.m_pItems[index].Duplicate());
            }
            m_sOwner = pDef.m_sOwner;
            m_FullAccess = pDef.m_FullAccess;
            m_ReadAccess = pDef.m_ReadAccess;
            m_UserInt = pDef.m_UserInt;
            m_Folder = pDef.m_Folder;
            m_bInactiveFolder = pDef.m_bInactiveFolder;
            m_sAlternateSortValue = pDef.m_sAlternateSortValue;
        }

        /// <summary>Default constructor</summary>
        public UdfDefinition()
        {
			// A default definition has style 0, which DataType reads as 0 (table), and the loaded
			// flag is false, so StyleId may be assigned. Both access strings stay null until
			// SetValuesUdfDef runs.
			m_sFieldName = "";
            m_bModifiable = true;
            m_bMandatory = false;
            m_bInactive = false;
			m_bInactiveFolder = false;
			m_iTypeId = (int)0;
            m_iStyleId = (int)0;
            m_iClientType = (int)0;
			m_iCodeId = (int)0;
			m_Field = null;
			m_pItems = new OptionList();
            m_sOwner = "";
            m_UserInt = (int)0;
            m_Folder = "";
            m_UserClass = (int)0;
            m_sAlternateSortValue = "";
            m_bLoaded = false;
        }

        /// <summary>
        /// Has no body; Dispose(true) is its only caller.
        /// </summary>
        private void FinalRelease()
        {
        }

        #endregion

        #region Public Methods

        /// <summary>Returns the field name</summary>
        public override string ToString()
        {
            return m_sFieldName;
        }

        /// <summary>Instantiates a new empty field for this UDF</summary>
        /// <param name="bStore">If true, then the created field is assigned to m_Field</param>
        /// <returns>The created MxField</returns>
        public MxField NewEmptyField([MarshalAs(UnmanagedType.U1)] Boolean bStore)
        {
            MxField pField;
            MxString pString;
            MxDouble pDouble;
            MxDateTime pDateTime;
            MxDuration pDuration;
            Int32 lMaximumCharacters;
            Int32 lDecimalPlaces;
            Boolean bModifiable;

            // Only one stored field is allowed per definition. The check runs even when bStore is
            // false, so once a field is stored, every call throws until SetField(null) clears it.
            if (m_Field != null)
            {
                throw new MxNewUdfExistsException(m_sFieldName);
            }
            // Bit 14 is the same bit that FormulaStyle reads, so a formula definition yields a
            // field that cannot be modified. For example, style 0x4300 has bit 14 set, which gives
            // false.
            bModifiable = ((m_iStyleId >> 14) & 0x01) == 0;

            // DataType is bits 8–12 of the style. For example, style 0x0320 selects case 3 (text),
            // and its low byte 0x20 gives a 32-character limit.
            switch (DataType)
            {
                case (Int32)MxFieldType.MX_FIELD_TYPE_TABLE:   // 0: Multiple record select
                    {
                        String sFieldName = m_sFieldName;
                        MxTable pTable = new MxTable(sFieldName, sFieldName, m_iTypeId);
                        pTable.m_iOptionListVariable = m_iStyleId;
                        pTable.m_bModifiable = bModifiable;
                        if (bStore)
                        {
                            m_Field = pTable;
                        }
                        pField = pTable;
                        break;
                    }
                case (Int32)MxFieldType.MX_FIELD_TYPE_DATE:   // 1: Date (or Annually recurring date)
                    {
                        String sFieldName = m_sFieldName;
                        // The constructor receives m_bModifiable, but the field's flag is then
                        // overwritten from bit 14 two lines below, so the later value is the one
                        // that counts.
                        pDateTime = new MxDateTime(sFieldName, sFieldName, true, m_bModifiable);
                        pDateTime.m_iOptionListId = m_iTypeId;
                        pDateTime.m_iOptionListVariable = m_iStyleId;
                        // Set only when the whole style equals 0x0103. A date style with any other
                        // bit set gets false here.
                        pDateTime.m_bNoYear = AnnuallyRecurringNoYear;
                        pDateTime.m_bModifiable = bModifiable;
                        if (bStore)
                        {
                            m_Field = pDateTime;
                        }
                        pField = pDateTime;
                        break;
                    }
                case (Int32)MxFieldType.MX_FIELD_TYPE_DOUBLE: // 2: Numeric
                    {
                        Double dMaximumValue;
                        String sFieldName = m_sFieldName;
                        lDecimalPlaces = DecimalPlaces;
                        // The wide ±2e300 range given to the constructor is replaced below by
                        // bounds derived from the decimal places.
                        pDouble = new MxDouble(sFieldName, sFieldName, -2e+300, 2e+300, lDecimalPlaces, true);
                        pDouble.m_iOptionListId = m_iTypeId;
                        pDouble.m_iOptionListVariable = m_iStyleId;
                        // Limits the value to 15 significant digits. With 2 decimal places the
                        // bound is 10^13 − 0.01 = 9999999999999.99, and with 0 places it is 10^15
                        // − 1. The minimum is the same bound negated.
                        dMaximumValue = Math.Pow(10.0, 15 - lDecimalPlaces) - Math.Pow(10.0, -lDecimalPlaces);
                        pDouble.m_dMaximumValue = dMaximumValue;
                        pDouble.m_dMinimumValue = dMaximumValue * -1.0;
                        pDouble.m_bModifiable = bModifiable;
                        if (bStore)
                        {
                            m_Field = pDouble;
                        }
                        pField = pDouble;
                        break;
                    }
                case (Int32)MxFieldType.MX_FIELD_TYPE_STRING: // 3: Text
                    {
                        // For non-URL text the limit comes from the style's low byte, so it is at
                        // most 255. MaximumCharacters already returns 749 for URL style, so the
                        // check below gives the same result.
                        lMaximumCharacters = MaximumCharacters;
                        if (UrlStyle)
                        {
							lMaximumCharacters = 749;
                        }
                        String sFieldName = m_sFieldName;
                        pString = new MxString(sFieldName, sFieldName, 0, lMaximumCharacters, true);
                        pString.m_iOptionListId = m_iTypeId;
                        pString.m_iOptionListVariable = m_iStyleId;
                        pString.m_iMaximumLength = lMaximumCharacters;
                        pString.m_bModifiable = bModifiable;
                        if (bStore)
                        {
                            m_Field = pString;
                        }
                        pField = pString;
                        break;
                    }
                // Boolean and integer data types are rejected with the same exception as an
                // unknown type.
                case (Int32)MxFieldType.MX_FIELD_TYPE_BOOL:    // 4: Boolean
                case (Int32)MxFieldType.MX_FIELD_TYPE_INT:     // 5: Integer
                    {
                        throw new MxMaAccessReadException("Unknown type in NewEmptyField.");
                    }
                case (Int32)MxFieldType.MX_FIELD_TYPE_DURATION: // 6: Duration
                    {
                        String sFieldName = m_sFieldName;
                        pDuration = new MxDuration(sFieldName, sFieldName, true);
                        pDuration.m_iOptionListId = m_iTypeId;
                        pDuration.m_iOptionListVariable = m_iStyleId;
                        // The low byte of the style becomes the duration's attribute bits. These
                        // are the same bits the Age properties read.
                        pDuration.m_lAttributes = (Int32)((byte)(m_iStyleId & 0xFF));
                        // Durations are always created unmodifiable, whatever bit 14 says.
                        pDuration.m_bModifiable = false;
                        if (bStore)
                        {
                            m_Field = pDuration;
                        }
                        pField = pDuration;
                        break;
                    }
                // Data type values 7 to 31, which fit in the 5-bit field, all throw here.
                default:
                    {
                        throw new MxMaAccessReadException("Unknown type in NewEmptyField.");
                    }
            }
            return (pField);
            ;
        }

        /// <summary>Sets m_Field to the passed-in MxField and sets its option list ID and variable to this UdfDef's</summary>
        /// <param name="field">The MxField to assign to m_Field</param>
        public void SetField(MxField field)
        {
            // Passing null clears the stored field, which lets NewEmptyField store a new one. A
            // non-null field is stamped with this definition's type id and style, and any field
            // already stored is replaced without a check.
            if (field != null)
            {
                field.m_iOptionListId = m_iTypeId;
                field.m_iOptionListVariable = m_iStyleId;
            }
            m_Field = field;
            return;
            ;
        }

        #endregion

        #region Is and To

        /// <summary>Comparison routine</summary>
        /// <param name="udfKey">The key to compare the current definition with</param>
        /// <returns>Returns true if udfKey is the key for this definition</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public Boolean CheckSameUdfDef(String udfKey)
        {
            // Empty or null keys never match. Only the object name and the first value (the type
            // id) are compared, and the style part is ignored. So a key from
            // MakeUdfDefinitionKey(60028, 800) matches any definition with type id 60028, whatever
            // its style.
            if (String.IsNullOrEmpty(udfKey))
            {
                return false;
            }
            MxKey maxKey = new MxKey(udfKey);
            if (maxKey.ObjectName == "UserField")
            {
                if (Convert.ToInt32(maxKey.Value1) == m_iTypeId)
                {
                    return (true);
                }
            }
            return (false);
            ;
        }

        /// <summary>Returns the UDF Definition key for the fields whose TypeId and StyleId are specified</summary>
        /// <param name="typeId">A TypeId</param>
        /// <param name="styleId">A StyleId</param>
        /// <returns>Returns a UDF Definition key</returns>
        public static string ToUdfDefinitionKey(int typeId, int styleId)
        {
            // Produces the same string layout as the Key property but builds it fresh each time
            // instead of using the cache.
            return (MakeUdfDefinitionKey(typeId, styleId));
        }

		/// <summary>Given any UDF Definition key, returns the typed id.</summary>
		/// <param name="key">The UDF Definition key</param>
		/// <returns>Returns the typed id</returns>
		public static int GetTypeIdFromKey(String key)
		{
			// Returns 0 for an empty key and for any object name other than the two field kinds,
			// so 0 also means "not a definition key".
			if (String.IsNullOrEmpty(key))
			{
				return 0;
			}
			MxKey maxKey = new MxKey(key);
			if ((maxKey.ObjectName != "UserField") && 
				(maxKey.ObjectName != "UserNoteField"))
			{
				return 0;
			}
			return (Convert.ToInt32(maxKey.Value1));
		}
		
		#endregion

        #region Property setters

        /// <summary>read-only property, returns the field</summary>
        public MxField Field
        {
            get
            {
                // Stays null until NewEmptyField is called with bStore true or SetField assigns a
                // field.
                return (m_Field);
            }
        }

        /// <summary>Property Tag</summary>
        public Object Tag
        {
            get
            {
                return (m_Tag);
            }
            set
            {
                m_Tag = value;
            }
        }

        /// <summary>Property FieldName</summary>
        public String FieldName
        {
            get
            {
                return (m_sFieldName);
            }
            set
            {
                m_sFieldName = value;
            }
        }

        /// <summary>read-only property Modifiable</summary>
        public Boolean Modifiable
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // True after the default constructor. SetValuesUdfDef sets it from bit 14 of the
                // style.
                return (m_bModifiable);
            }
        }

        /// <summary>Property Mandatory</summary>
        public Boolean Mandatory
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return (m_bMandatory);
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                m_bMandatory = value;
            }
        }

        /// <summary>If the folder is inactive, returns true, false otherwise</summary>
        public Boolean InInactiveFolder
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // SetValuesUdfDef never sets this flag; it changes only through this setter or the
                // copy constructor.
                return (m_bInactiveFolder);
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                m_bInactiveFolder = value;
            }
        }

        /// <summary>Property Inactive</summary>
        public Boolean Inactive
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return (m_bInactive);
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                m_bInactive = value;
            }
        }

        /// <summary>Property SingleSelect reads from view style bits</summary>
        public Boolean SingleSelect
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // Applies only to data type 0 (table) and reads bit 0. Style 0x0001 gives true,
                // while 0x0101 is a date style and gives false.
                Int32 lViewStyle = m_iStyleId;
                if (((lViewStyle >> 8) & 0x1F) == 0)
                {
                    return ((lViewStyle & 0x01) != 0);
                }
                return false;
                ;
            }
        }

        /// <summary>Property YesNoStyle reads from view style bits</summary>
        public Boolean YesNoStyle
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                Int32 lViewStyle = m_iStyleId;
                // Also limited to table styles: true when the low byte is 2 or 3, as in style
                // 0x0002 or 0x0003.
                if (((lViewStyle >> 8) & 0x1F) == 0)
                {
                    Byte bStyle = (byte)(lViewStyle & 0xFF);
                    if (2 == bStyle || 3 == bStyle)
                    {
                        return (true);
                    }
                }
                return (false);
                ;
            }
        }

        /// <summary>Property Encrypted reads from view style bits</summary>
        public Boolean Encrypted
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                Int32 lViewStyle = m_iStyleId;
                Int32 lDataType = (Int32)MxFieldType.MX_FIELD_TYPE_STRING;
                // Applies only to text (data type 3) and reads bit 15. For example, style 0x8320
                // gives true.
                if (((lViewStyle >> 8) & 0x1F) == lDataType)
                {
                    return (((lViewStyle >> 15) & 0x01) != 0);
                }
                return (false);
                ;
            }
        }

        /// <summary>Property UrlStyle reads from view style bits</summary>
        public Boolean UrlStyle
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                Int32 lViewStyle = m_iStyleId;
                Int32 lDataType = (Int32)MxFieldType.MX_FIELD_TYPE_STRING;
                // Bit 13 means URL only for text styles. DisplayCurrencySymbol reads the same bit
                // for numeric styles, so what the bit means depends on the data type.
                if (((lViewStyle >> 8) & 0x1F) == lDataType)
                {
                    return (((lViewStyle >> 13) & 0x01) != 0);
                }
                return (false);
                ;
            }
        }

        /// <summary>
		/// Property returns maximum number of characters
		/// </summary>
		public Int32 MaximumCharacters
		{
			get
			{
				Int32 lViewStyle = m_iStyleId;
				Int32 lDataType = (Int32)MxFieldType.MX_FIELD_TYPE_STRING;

				if ((MxBool)((lViewStyle >> 8) & 0x1F) == (MxBool)lDataType)
				// the bits specify this is a string
				{
					// Style 0x0350 is text with an 80-character limit. Style 0x2350 also has bit
					// 13 set, so it gives 749. Any non-text style gives 0.
					if (UrlStyle)
					{
						return (749);
					}
					else
					{
						return (Int32)((byte)(lViewStyle & 0xFF));
					}
				}
				else
				{
					return (0);
				}
			}
		}

        /// <summary>Property returns float decimal places</summary>
        public Int32 DecimalPlaces
        {
            get
            {
                Int32 lViewStyle = m_iStyleId;
                Int32 lDataType = (Int32)MxFieldType.MX_FIELD_TYPE_DOUBLE;

                if ((MxBool)((lViewStyle >> 8) & 0x1F) == (MxBool)lDataType)
                // the bits specify this is a double
                {
                    // The low byte gives the decimal places, so style 0x0202 gives 2 places. It
                    // can be as large as 255, and non-numeric styles give 0.
                    return (Int32)((byte)(lViewStyle & 0xFF));
                }
                else
                {
                    return (0);
                }
                ;
            }
        }

        /// <summary>Property DisplayCurrencySymbol reads from view style bits</summary>
        public Boolean DisplayCurrencySymbol
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                Int32 lViewStyle = m_iStyleId;
                Int32 lDataType = (Int32)MxFieldType.MX_FIELD_TYPE_DOUBLE;

                if ((MxBool)((lViewStyle >> 8) & 0x1F) == (MxBool)lDataType)
                // the bits specify this is a double
                {
                    // For a numeric style, bit 13 requests a currency symbol. For example, 0x2202
                    // gives true.
                    return (((lViewStyle >> 13) & 0x01) != 0);
                }
                return false;
                ;
            }
        }

        /// <summary>Property AnnuallyRecurringWithYear reads from view style bits</summary>
        public Boolean AnnuallyRecurringWithYear
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                Int32 lViewStyle = m_iStyleId;

                // The whole style must equal exactly 0x0101. A date style with any extra bit, such
                // as 0x4101 for a formula, gives false.
                if (((lViewStyle >> 8) & 0x1F) == 1)
                // the bits specify this is a date
                {
                    return (0x0101 == lViewStyle);
                }
                return false;
                ;
            }
        }

        /// <summary>Property AnnuallyRecurringNoYear reads from view style bits</summary>
        public Boolean AnnuallyRecurringNoYear
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                Int32 lViewStyle = m_iStyleId;

                if (((lViewStyle >> 8) & 0x1F) == 1)
                // the bits specify this is a date
                {
                    // The whole style must equal exactly 0x0103, the same test NewEmptyField uses
                    // for the date field's no-year flag.
                    return (0x0103 == lViewStyle);
                }
                return false;
                ;
            }
        }

        /// <summary>Property AgeShowYear reads from view style bits</summary>
        public Boolean AgeShowYear
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // The four Age properties read bits 0–3 of the low byte without checking the data
                // type, so they return values for any style. Duration fields receive these bits as
                // their attributes.
                return (((Byte)m_iStyleId & 0x1) != 0);
            }
        }

        /// <summary>Property AgeShowMonth reads from view style bits</summary>
        public Boolean AgeShowMonth
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return (((Byte)m_iStyleId >> 1 & 0x1) != 0);
            }
        }

        /// <summary>Property AgeShowDay reads from view style bits</summary>
        public Boolean AgeShowDay
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return (((Byte)m_iStyleId >> 2 & 0x1) != 0);
            }
        }

        /// <summary>Property AgeRoundYears reads from view style bits</summary>
        public Boolean AgeRoundYears
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return (((Byte)m_iStyleId >> 3 & 0x1) != 0);
            }
        }

        /// <summary>Property FormulaStyle reads from view style bits</summary>
        public Boolean FormulaStyle
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // Bit 14 also makes SetValuesUdfDef and NewEmptyField treat the definition and its
                // fields as unmodifiable.
                return (((m_iStyleId >> 14) & 0x01) != 0);
            }
        }

        /// <summary>read-only property, returns the folder</summary>
        public String Folder
        {
            get
            {
                return (m_Folder);
            }
        }

        /// <summary>Property read-only gets key</summary>
        public String Key
        {
            get
            {
                // The key value is the type id, the character with code 31, then the style id,
                // under the object name "UserField". The encoded result is cached and rebuilt only
                // when that value changes, so a later change to TypeId or StyleId shows up on the
                // next read. For type 60028 and style 800, the cached value is "60028", character
                // 31, "800".
                Int32 lViewStyle = m_iStyleId;
                String sViewStyle = Convert.ToString(lViewStyle);
                String sViewStyleKey = Convert.ToString(m_iTypeId) + Convert.ToChar(31) + sViewStyle;
                if (sViewStyleKey != m_storedKeyValue)
                {
                    MxKey key = new MxKey();
                    key.ObjectName = "UserField";
                    key.Value = sViewStyleKey;
                    m_storedKeyValue = sViewStyleKey;
                    m_storedKey = key.ToString();
                }
                return (m_storedKey);
                ;
            }
        }

        /// <summary>read-only property, returns the TypeId as a string</summary>
        public String TypeIdString
        {
            get
            {
                return (Convert.ToString(m_iTypeId));
            }
        }

        /// <summary>Property StyleId, only set while not loaded</summary>
        public Int32 StyleId
        {
            set
            {
                // Assignments made after SetValuesUdfDef are silently ignored. There is no getter;
                // StyleIdString is the read path.
                if (!m_bLoaded)
                {
                    m_iStyleId = value;
                }
            }
        }

        /// <summary>read-only property, returns the StyleId as a string</summary>
        public String StyleIdString
        {
            get
            {
                return (Convert.ToString(m_iStyleId));
            }
        }

        /// <summary>read-only property, returns the owner</summary>
        public String Owner
        {
            get
            {
                return (m_sOwner);
            }
        }

        /// <summary>read-only property, returns list of a list of tokens specifying owners who have read access</summary>
        public String ReadAccess
        {
            get
            {
                return (m_ReadAccess);
            }
        }

        /// <summary>read-only property, returns list of a list of tokens specifying owners who have full access</summary>
        public String FullAccess
        {
            get
            {
                return (m_FullAccess);
            }
        }

        /// <summary>read-only property, returns the MxFieldType</summary>
        public Int32 DataType
        {
            get
            {
                // Casting to byte keeps bits 8–15, and the mask keeps bits 8–12, so the result is
                // in the range 0 to 31.
                return (Int32)((byte)(m_iStyleId >> 8) & 0X1F);
            }
        }

        /// <summary>read-only property, returns the client type</summary>
        public Int32 ClientType
        {
            get
            {
                return (m_iClientType);
            }
        }

        /// <summary>Property TypeId</summary>
        public Int32 TypeId
        {
            set
            {
                m_iTypeId = value;
            }
            get
            {
                return (m_iTypeId);
            }
        }

        /// <summary>read-only property</summary>
        public OptionList Items
        {
            get
            {
                // Returns the live list, so callers that add or remove items change this
                // definition directly.
                return (m_pItems);
            }
        }

        /// <summary>Property UserInt is a user-defined variable</summary>
        public Int32 UserInt
        {
            set
            {
                m_UserInt = value;
            }
            get
            {
                return (m_UserInt);
            }
        }

        /// <summary>Property UserClass is a user-defined variable</summary>
        public Int32 UserClass
        {
            set
            {
                m_UserClass = value;
            }
            get
            {
                return (m_UserClass);
            }
        }

        /// <summary>read-only property AlternateSortValue</summary>
        public String AlternateSortValue
        {
            get
            {
                return (m_sAlternateSortValue);
            }
        }

        /// <summary>Property CodeId</summary>
        public Int32 CodeId
        {
            set
            {
                m_iCodeId = value;
            }
            get
            {
                return (m_iCodeId);
            }
        }

        /// <summary>Property RightColumn</summary>
        public Boolean RightColumn
        {
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                m_bRightCol = value;
            }
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return (m_bRightCol);
            }
        }
        #endregion

        #region Private Methods

        /// <summary>Initializes an existing UdfDefinition from a UdfDef_Set recordset</summary>
        /// <param name="pRs">UdfDef_Set recordset</param>
        /// <param name="udfs">NameValueCollection used to determine if a customized name is in the configuration file</param>
        internal void SetValuesUdfDef(IDetailDefs pRs, NameValueCollection udfs)
        {
            // The name comes from the row's description. For four specific type ids, colons are
            // removed. Then, for six other type ids, a matching entry in udfs replaces the name
            // entirely.
            m_sFieldName = pRs.Description;
            switch (pRs.Type_Id)
            {
                case 58850:
                case 58851:
                case 58852:
                case 58853:
                    {
                        // strip out the : on these user-defined fields
                        m_sFieldName = m_sFieldName.Replace(":", "");
                    }
                    break;
            }
            // A null collection skips all overrides. An entry is used whenever it is present, so
            // an empty string still replaces the name.
            if (udfs != null)
            {
                if (pRs.Type_Id == 60028)
                {
                    if (udfs["Pooled_Users"] != null)
                    {
                        m_sFieldName = udfs["Pooled_Users"];
                    }
                }
                else if (pRs.Type_Id == 60025)
                {
                    if (udfs["Special_One"] != null)
                    {
                        m_sFieldName = udfs["Special_One"];
                    }
                }
                else if (pRs.Type_Id == 60030)
                {
                    if (udfs["ViewTransactions_Totals"] != null)
                    {
                        m_sFieldName = udfs["ViewTransactions_Totals"];
                    }
                }
                else if (pRs.Type_Id == 60031)
                {
                    if (udfs["ViewTransactions_Budgets"] != null)
                    {
                        m_sFieldName = udfs["ViewTransactions_Budgets"];
                    }
                }
                else if (pRs.Type_Id == 60059)
                {
                    if (udfs["Special_Contact_Information"] != null)
                    {
                        m_sFieldName = udfs["Special_Contact_Information"];
                    }
                }
                else if (pRs.Type_Id == 60045)
                {
                    if (udfs["Special_Export_Options"] != null)
                    {
                        m_sFieldName = udfs["Special_Export_Options"];
                    }
                }
            }

            // Any nonzero value in the row counts as true.
            m_bMandatory = (pRs.Mandatory != 0);
            m_bInactive = (pRs.Inactive != 0);
            m_iTypeId = pRs.Type_Id;
            m_iStyleId = pRs.Style_Id;
            m_iClientType = pRs.Client_Type;
            // Here the modifiable flag is true when bit 14 is clear. NewEmptyField derives the
            // created field's flag from the same bit in the same way.
            m_bModifiable = ((m_iStyleId >> 14) & 0x01) == 0;
            m_iCodeId = pRs.Code_Id;
            m_sOwner = pRs.Owner_Id;
            // If Priv is zero, both access strings are empty. Otherwise full access is the owner's
            // user key, and read access is filled only when ReadPriv is also nonzero. Read access
            // is never set without Priv.
            if (0 == pRs.Priv)
            {
                m_FullAccess = "";
                m_ReadAccess = "";
            }
            else
            {
                m_FullAccess = User.GetUserKeyFromId(pRs.Owner_Id);
                if (0 == pRs.ReadPriv)
                {
                    m_ReadAccess = "";
                }
                else
                {
                    m_ReadAccess = User.GetUserKeyFromId(pRs.ReadOnly_Id);
                }
            }
            // Setting the loaded flag after the style is read locks the StyleId setter from this
            // point on.
            m_sAlternateSortValue = getAlternateSortValue(pRs.CustomSort);
            m_bLoaded = true;
            return;
            ;
        }

        /// <summary>
        /// A zero value gives twelve zeros. Any other value is negated and left-padded with '0' to
        /// 12 characters. So 5 becomes "-5", which pads to "0000000000-5", and -5 becomes
        /// "000000000005".
        /// </summary>
        internal static string getAlternateSortValue(int lvalue)
        {
            string returnValue = "000000000000";
            if (0 != lvalue)
            {
                returnValue = Convert.ToString(-lvalue, 10).PadLeft(12, '0');
            }
            return returnValue;
            ;
        }
        #endregion

        /// <summary>
        /// Reads and writes the same field as FieldName and ToString.
        /// </summary>
        internal string InternalFieldName
        { get { return m_sFieldName; } set { m_sFieldName = value; } }

        #region Class Members
        /// <summary>
        /// Created in every constructor and exposed directly through Items.
        /// </summary>
        internal OptionList m_pItems;

        internal String m_sFieldName;
        internal String m_sOwner;
        internal String m_ReadAccess;
        internal String m_FullAccess;

        internal Int32 m_iTypeId;
        /// <summary>
        /// Packed style bits; every style-reading property decodes this value.
        /// </summary>
        internal Int32 m_iStyleId;
        /// <summary>
        /// m_storedKeyValue holds the value the cached key was built from, and m_storedKey holds
        /// the encoded result that Key returns.
        /// </summary>
        internal String m_storedKeyValue;
        internal String m_storedKey;
        internal String m_sTypeId;
        internal String m_sStyleId;
        internal Int32 m_iClientType;
        internal Int32 m_iCodeId;

        internal Boolean m_bModifiable;
        internal Boolean m_bMandatory;
        internal Boolean m_bInactive;
        internal Boolean m_bInactiveFolder;

        /// <summary>
        /// At most one stored field; NewEmptyField throws while this is non-null.
        /// </summary>
        internal MxField m_Field;

        internal Int32 m_UserInt;
        internal String m_Folder;
        internal Int32 m_UserClass;
        internal String m_sAlternateSortValue;
        internal Boolean m_bRightCol;
        internal Boolean m_bLoaded;

        internal Object m_Tag;

        #endregion

        #region IDisposable

        internal static string MakeUdfDefinitionKey(int typeId, int styleId)
        {
            var key = new MxKey();
            key.ObjectName = "UserField";
            key.Value = Convert.ToString(typeId) + '\u001F' + Convert.ToString(styleId);
            return key.ToString();
        }

        /// <summary>
        /// When disposing is true, FinalRelease runs, and it has no body.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] Boolean disposing)
        {
            if (disposing)
            {
                FinalRelease();
            }
        }

        /// <summary>
        /// Calls Dispose(true), then SuppressFinalize so the garbage collector skips finalization.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        #endregion

        // The setup lists a definition belongs to, numbered as UdfAccess reads them.
        internal enum SpecialTypeId
        {
            EntryGeneral = 1,
            EntryOpportunity = 2,
            EntryCSCase = 3,
            EntryCampaign = 4,
            EntryUser = 5,
            EntryCustomer = 7
        }

        // Table_Id of a definition row and of its option rows.
        internal enum SpecialTableId
        {
            TableMaMain = 1,
            TableMaTableOption = 2
        }
    } // End of class UdfDefinition
}
