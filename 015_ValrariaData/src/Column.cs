/*
 * Holds one display column of a saved setup as a set of typed fields: setup id, column id, width,
 * style, header, display text, sort text and an icon flag. Reset creates those fields once and
 * later only blanks them. Get fills them by walking a cursor of field records that share one
 * column id, joining the resolved field values into the text. Set fills them directly from a
 * caption key and one field identifier. Both paths end in ComposeKey, so the object key always
 * follows the current setup and column ids, and ResetKey and the static key helper translate
 * between such keys and the ids.
 */
using System;
using System.Resources;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using System.Collections;
using BridaTix;
using Valraria.SharedUtilities;
using System.Collections.Generic;

namespace Valraria.Data
{
    [Serializable]
    public partial class Column : MxAbObject
    {

        internal HashSet<string> mergePatternsHashSet ;

        /// <summary>
        /// Reset sets this to true; no other shown code reads or writes it.
        /// </summary>
        internal bool doEmptySortValues;

        internal ArrayList m_pUdfList;

        internal ArrayList m_pBasicFieldList;

        internal MxInteger StyleId;

        /// <summary>
        /// Holds the bit that IncludeIcon is bound to, so the icon flag is set and cleared through
        /// this master's value.
        /// </summary>
        private MxBitMaster IncludeIconMaster;

        public MxInteger ColumnSetupId;

        public MxInteger ColumnId;

        public MxString Header;

        public MxInteger Width;

        public MxString Text;

        public MxString SortText;

        public MxBoolean IncludeIcon;

        /// <summary>
        /// The lists are created before Reset because Reset clears them. If anything throws while
        /// the fields are built, the base object is disposed before the exception leaves the
        /// constructor.
        /// </summary>
        public Column()
        {
            bool bConstructed = false;
            try
            {
                this.m_pUdfList = new ArrayList();
                this.m_pBasicFieldList = new ArrayList();
                this.Reset();
                bConstructed = true;
            }
            finally
            {
                if (!bConstructed)
                {
                    base.Dispose(true);
                }
            }
        }

        private void CleanupLosingLists()
        {
            this.m_pUdfList.Clear();
            this.m_pBasicFieldList.Clear();
        }

        /// <summary>
        /// Each field is created and added to FieldList only when it is still null; on later calls
        /// it is just zeroed or blanked, so calling Reset again never adds a field to FieldList
        /// twice. Labels are filled only when populateFieldLabels is set.
        /// </summary>
        public void Reset()
        {
            MxInteger columnSetupId = this.ColumnSetupId;
            if (columnSetupId == null)
            {
                MxInteger mxInteger = new MxInteger("key_column_setup_id", this.populateFieldLabels ? "Setup_Id" : "", 1, 1000000000, true);
                this.ColumnSetupId = mxInteger;
                FieldList.Add(mxInteger);
            }
            else
            {
                columnSetupId.m_iValue = 0;
            }
            MxInteger columnId = this.ColumnId;
            if (columnId == null)
            {
                MxInteger mxInteger2 = new MxInteger("key_column_id", this.populateFieldLabels ? "Column_Id" : "", 1, 1000000000, true);
                this.ColumnId = mxInteger2;
                FieldList.Add(mxInteger2);
            }
            else
            {
                columnId.m_iValue = 0;
            }
            MxString header = this.Header;
            if (header == null)
            {
                MxString mxString = new MxString("column_header", this.populateFieldLabels ? "Column_Header" : "", 0, 39, true);
                this.Header = mxString;
                FieldList.Add(mxString);
            }
            else
            {
                header.m_sValue = "";
            }
            MxString text = this.Text;
            if (text == null)
            {
                MxString mxString2 = new MxString("column_text", this.populateFieldLabels ? "Column_Text" : "", 0, 10000, true);
                this.Text = mxString2;
                FieldList.Add(mxString2);
            }
            else
            {
                text.m_sValue = "";
            }
            MxString sortText = this.SortText;
            if (sortText == null)
            {
                MxString mxString3 = new MxString("column_sort_text", this.populateFieldLabels ? "Column_Sort_Text" : "", 0, 10000, false);
                this.SortText = mxString3;
                FieldList.Add(mxString3);
            }
            else
            {
                sortText.m_sValue = "";
            }
            MxInteger width = this.Width;
            if (width == null)
            {
                MxInteger mxInteger3 = new MxInteger("column_width", this.populateFieldLabels ? "Column_Width" : "", 1, 1000, true);
                this.Width = mxInteger3;
                FieldList.Add(mxInteger3);
            }
            else
            {
                width.m_iValue = 0;
            }
            MxInteger styleId = this.StyleId;
            if (styleId == null)
            {
                MxInteger mxInteger4 = new MxInteger("column_style", this.populateFieldLabels ? "Style_Id" : "", 0, 65535, true);
                this.StyleId = mxInteger4;
                FieldList.Add(mxInteger4);
            }
            else
            {
                styleId.m_iValue = 0;
            }
            // The master must exist before IncludeIcon is built, because the boolean takes it by
            // reference and bit 1 of its value.
            MxBitMaster includeIconMaster = this.IncludeIconMaster;
            if (includeIconMaster == null)
            {
                this.IncludeIconMaster = new MxBitMaster(0);
            }
            else
            {
                includeIconMaster.m_iValue = 0;
            }
            MxBoolean includeIcon = this.IncludeIcon;
            if (includeIcon == null)
            {
                MxBoolean mxBoolean = new MxBoolean("column_icon", this.populateFieldLabels ? "ICON" : "", ref this.IncludeIconMaster, 1, false, true);
                this.IncludeIcon = mxBoolean;
                FieldList.Add(mxBoolean);
            }
            else
            {
                // Clearing goes through the master, which clears the icon flag.
                includeIcon.master.m_iValue = 0;
            }
            this.m_pUdfList.Clear();
            this.m_pBasicFieldList.Clear();
            this.doEmptySortValues = true;
            // After the zeroing, the key is rebuilt from ids of 0.
            this.ComposeKey();
        }

        /// <summary>
        /// Reads records from the cursor, starting at its current one, for as long as they carry
        /// the Column_Id of that first record. Returns whether the cursor still has a record, which
        /// then belongs to a later column, so the caller can call again for the next column.
        /// bFirstCodePass is only ever set to true here, when an ICON record is seen.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal bool Get(IColumnData pMadColumnData, int nColumnFieldKind, ref bool bFirstCodePass)
        {
            StringBuilder pValueBuilder = new StringBuilder();
            bool bGotFixedValue = false;
            bool bGotColumnData = false;
            bool bHaveNextRecord = true;
            int nColumn_Id = pMadColumnData.Column_Id;
            while (true)
            {
                // Ids, width and style are taken only from the first record of the column.
                if (!bGotColumnData)
                {
                    this.ColumnSetupId.m_iValue = pMadColumnData.Setup_Id;
                    this.ColumnId.m_iValue = pMadColumnData.Column_Id;
                    this.Width.m_iValue = pMadColumnData.Column_Width;
                    this.StyleId.m_iValue = pMadColumnData.Style_Id;
                    bGotColumnData = true;
                }
                if (!bGotFixedValue && 0 == pMadColumnData.Field_Id.CompareTo("KIND_FIXED"))
                {
                    string sTemp = pMadColumnData.Field_Prefix;
                    if (sTemp.EndsWith("\u0006"))
                    {
                        sTemp = sTemp.Substring(0, sTemp.Length - 1);
                    }
                    this.Header.m_sValue = sTemp;
                    bGotFixedValue = true;
                    bHaveNextRecord = pMadColumnData.GetNext();
                }
                else if (0 == pMadColumnData.Field_Id.CompareTo("ICON"))
                {
                    this.IncludeIconMaster.m_iValue = 1;
                    bFirstCodePass = true;
                    if (!bGotFixedValue)
                    {
                        string fieldPrefix = pMadColumnData.Field_Prefix;
                        this.Header.m_sValue = fieldPrefix;
                        bGotFixedValue = true;
                    }
                    bHaveNextRecord = pMadColumnData.GetNext();
                    if (!bHaveNextRecord)
                    {
                        pValueBuilder.Append("\u0006");
                        break;
                    }
                    string sNextFieldId = pMadColumnData.Field_Id;
                    string sNextField = this.ResolveFieldType(sNextFieldId, pMadColumnData.Field_Type, pMadColumnData.Type_Id, nColumnFieldKind);
                    if (0 < sNextField.Length)
                    {
                        if (pMadColumnData.Field_Prefix.Length == 0 || pMadColumnData.Field_Prefix.IndexOf("\u0006") == -1)
                        {
                            pValueBuilder.Append("\u0006");
                        }
                    }
                }
                else
                {
                    string sMadFieldId = pMadColumnData.Field_Id;
                    // For kind 2, an empty field id is resolved as KIND_NAME.
                    if (0 == sMadFieldId.Length && 2 == nColumnFieldKind)
                    {
                        sMadFieldId = "KIND_NAME";
                    }
                    string sField = this.ResolveFieldType(sMadFieldId, pMadColumnData.Field_Type, pMadColumnData.Type_Id, nColumnFieldKind);
                    // A field that resolves to an empty string adds nothing; the cursor just moves
                    // past it.
                    if (0 < sField.Length)
                    {
                        // A space separates values only when something is already written and the
                        // prefix is empty or longer than one character once spaces are trimmed.
                        // For example, a prefix of ", " trims to "," (one character), so no space
                        // is added, while "Tel: " trims to "Tel:" and gets a space.
                        if (0 < pValueBuilder.Length && (0 == pMadColumnData.Field_Prefix.Length || 1 < pMadColumnData.Field_Prefix.Trim(" ".ToCharArray()).Length))
                        {
                            pValueBuilder.Append(" ");
                        }
                        if (0 == pMadColumnData.Field_Prefix.Length)
                        {
                            pValueBuilder.Append(sField);
                            bHaveNextRecord = pMadColumnData.GetNext();
                        }
                        else
                        {
                            string sPrefix = pMadColumnData.Field_Prefix;
                            // The cursor moves on first so it is known whether this record is the
                            // last one of the column.
                            bHaveNextRecord = pMadColumnData.GetNext();
                            bool bSameColumn = bHaveNextRecord && nColumn_Id == pMadColumnData.Column_Id;
                            if (!bSameColumn && !bGotFixedValue)
                            {
                                pValueBuilder.Append(sField);
                                string sHeader = sPrefix.Replace("\u0006", "");
                                this.Header.m_sValue = sHeader;
                                bGotFixedValue = true;
                            }
                            else
                            {
                                int nPos = sPrefix.LastIndexOf("\u0006");
                                if (nPos.Equals(sPrefix.Length - 1))
                                {
                                    string sPrefixedField = sPrefix.Substring(0, sPrefix.Length - 1) + sField;
                                    pValueBuilder.Append(sPrefixedField);
                                }
                                else
                                {
                                    // Otherwise the first such prefix becomes the header and later
                                    // ones are written before their field.
                                    if (!bGotFixedValue)
                                    {
                                        if (sPrefix.EndsWith("\u0006"))
                                        {
                                            sPrefix = sPrefix.Substring(0, sPrefix.Length - 1);
                                        }
                                        this.Header.m_sValue = sPrefix;
                                        bGotFixedValue = true;
                                    }
                                    else
                                    {
                                        pValueBuilder.Append(sPrefix);
                                    }
                                    pValueBuilder.Append(sField);
                                }
                            }
                        }
                    }
                    else
                    {
                        bHaveNextRecord = pMadColumnData.GetNext();
                    }
                }
                // The loop ends when the cursor is exhausted or has reached a record of another
                // column.
                if (!bHaveNextRecord || nColumn_Id != pMadColumnData.Column_Id)
                {
                    break;
                }
            }
            string sText = pValueBuilder.ToString();
            this.Text.m_sValue = sText;
            int nFirstPipeIndex = this.Text.m_sValue.ToString().IndexOf("\u2055");
            if (nFirstPipeIndex > 0)
            {
                string sSortText = this.Text.m_sValue.ToString().Substring(0, nFirstPipeIndex);
                this.SortText.m_sValue = sSortText;
            }
            else
            {
                string sSortText = this.Text.m_sValue.ToString();
                this.SortText.m_sValue = sSortText;
            }
            if (this.Text.m_sValue.IndexOf("\u0006") != -1)
            {
                this.SortText.m_sValue = this.SortText.m_sValue.Replace("\u0006", "");
            }
            if (this.Text.m_sValue.IndexOf("\u0006") != -1)
            {
                if (this.Text.m_sValue != "\u0006")
                {
                    this.SortText.m_sValue = "";
                }
            }
            this.ComposeKey();
            return bHaveNextRecord;
        }

        /// <param name="sFieldIdentifier">Valraria field identifier which holds values</param>
        /// <param name="nColumnFieldKind">integer value of special 'pseudofields'</param>
        /// <param name="sCaptionKey">Key of the tagword for the column header</param>
        internal void Set(int nColumnId, int nColumnSetupId, int nColumnFieldKind, string sFieldIdentifier, int nWidth, string sCaptionKey, AlignmentType alignment)
        {
            ResourceManager pResourceManager = new ResourceManager("jcLS.Valraria.Dataset", base.GetType().Assembly);
            MxInteger columnSetupId = this.ColumnSetupId;
            MxInteger columnId = this.ColumnId;
            MxInteger width = this.Width;
            columnSetupId.m_iValue = nColumnSetupId;
            columnId.m_iValue = nColumnId;
            width.m_iValue = nWidth;
            this.Alignment = alignment;
            string sDef;
            // A customized string stored for this address book key and customization user takes
            // precedence over the assembly's resource string for the same key.
            if (MxAbObject.GetCustomizedSharedStrings(this.m_AddrBookKey, this.m_CustomizationUserId)[sCaptionKey] != null)
            {
                sDef = MxAbObject.GetCustomizedSharedStrings(this.m_AddrBookKey, this.m_CustomizationUserId)[sCaptionKey];
            }
            else
            {
                sDef = pResourceManager.GetString(sCaptionKey);
            }
            this.Header.m_sValue = sDef;
            // The field is always resolved with field type 1 and type id 0.
            string sFieldValue = this.ResolveFieldType(sFieldIdentifier, 1, 0, nColumnFieldKind);
            this.Text.m_sValue = sFieldValue;
            this.SortText.m_sValue = sFieldValue;
            this.ComposeKey();
        }

        /// <summary>
        /// Reads one column with field kind 0. Whether an icon was met is discarded.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal bool GetAll(IColumnData pMadColumnData)
        {
            bool bFirstCodePass = false;
            return this.Get(pMadColumnData, 0, ref bFirstCodePass);
        }

        /// <summary>
        /// The base version always returns false and leaves bResult untouched. Being virtual, it
        /// can be overridden by derived types.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal virtual bool NewColumnFitsMergeFieldPattern(IColumnData pMadColumnData, [MarshalAs(UnmanagedType.U1)] bool bFlag, ref bool bResult)
        {
            return false;
        }

        /// <summary>
        /// The key value joins the string forms of ColumnSetupId and ColumnId with a hyphen, under
        /// the object name COLUMN.
        /// </summary>
        public void ComposeKey()
        {
            this.m_key.ObjectName = "COLUMN";
            this.m_key.Value = this.ColumnSetupId.ToString() + "-" + this.ColumnId.ToString();
        }

        /// <summary>
        /// Returns true if the name starts with one string-table entry or equals any of thirteen
        /// others. CompareTo compares with the current culture, and a null argument throws when
        /// StartsWith is called on it.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool IsAddressBookMergeField(string potentialMergeField)
        {
            if (potentialMergeField.StartsWith(StringTable.Get(53672)))
            {
                return true;
            }
            if (0 == potentialMergeField.CompareTo(StringTable.Get(53675)) ||
                0 == potentialMergeField.CompareTo(StringTable.Get(53683)) ||
                0 == potentialMergeField.CompareTo(StringTable.Get(53691)) ||
                0 == potentialMergeField.CompareTo(StringTable.Get(53571)) ||
                0 == potentialMergeField.CompareTo(StringTable.Get(53579)) ||
                0 == potentialMergeField.CompareTo(StringTable.Get(53587)) ||
                0 == potentialMergeField.CompareTo(StringTable.Get(53595)) ||
                0 == potentialMergeField.CompareTo(StringTable.Get(53603)) ||
                0 == potentialMergeField.CompareTo(StringTable.Get(53611)) ||
                0 == potentialMergeField.CompareTo(StringTable.Get(53619)) ||
                0 == potentialMergeField.CompareTo(StringTable.Get(53627)) ||
                0 == potentialMergeField.CompareTo(StringTable.Get(53507)) ||
                0 == potentialMergeField.CompareTo(StringTable.Get(53515)))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes this column's own key back into the cursor's current record.
        /// </summary>
        internal void OverrideObjKeyWithNewKeyFromMadColumnData(ref IColumnData pMadColumnData)
        {
            Column.OverrideObjKeyWithNewKeyFromMadColumnData(ref pMadColumnData, this.m_key.ToString());
        }

        /// <summary>
        /// A SETUP key sets only Setup_Id, and only when it is positive. A COLUMN key sets both ids
        /// only when both are positive, so a key like setup 0 leaves the record unchanged. Any
        /// other key type throws MxKeyTypeException.
        /// </summary>
        internal static void OverrideObjKeyWithNewKeyFromMadColumnData(ref IColumnData pMadColumnData, string sNewColKey)
        {
            MxKey pTempKey = new MxKey(sNewColKey);
            if (pTempKey.IsForObject("SETUP"))
            {
                int nSetup = Convert.ToInt32(pTempKey.Value1);
                if (0 < nSetup)
                {
                    pMadColumnData.Setup_Id = nSetup;
                }
                return;
            }
            if (pTempKey.IsForObject("COLUMN"))
            {
                int nSetupID = Convert.ToInt32(pTempKey.Value1);
                int nColumnId = Convert.ToInt32(pTempKey.Value2);
                if (0 < nColumnId)
                {
                    if (0 < nSetupID)
                    {
                        pMadColumnData.Setup_Id = nSetupID;
                        pMadColumnData.Column_Id = nColumnId;
                    }
                }
                return;
            }
            throw new MxKeyTypeException(sNewColKey);
        }

        /// <summary>
        /// Accepts only COLUMN keys, whose first and second values become the setup id and the
        /// column id before the key is rebuilt. Any other key type throws MxKeyTypeException.
        /// </summary>
        public override void ResetKey(string sKey)
        {
            MxKey pKey = new MxKey(sKey);
            if (pKey.IsForObject("COLUMN"))
            {
                int nTemp = Convert.ToInt32(pKey.Value1);
                this.ColumnSetupId.m_iValue = nTemp;
                int nColId = Convert.ToInt32(pKey.Value2);
                this.ColumnId.m_iValue = nColId;
                this.ComposeKey();
                return;
            }
            throw new MxKeyTypeException(sKey);
        }

		[return: MarshalAs(UnmanagedType.U1)]
		internal bool IsColumnKind(int nColumnFieldKind)
		{
            // The set is built on each call. Only these seven values give true, and every other
            // value, including 0 and 2, gives false.
            var pseudoFields = new HashSet<int>(new int[] { 273, 276, 529, 1041, 4113, 18, 2065 });

            return pseudoFields.Contains(nColumnFieldKind);
		}
	}

}
