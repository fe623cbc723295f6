/*
 * Reads, writes and deletes user-defined field values on parent records, and maintains their setup
 * definitions and table items through COM table objects created from m_pMaHost with the login
 * string. A value write finds the stored value and the matching definition, then chooses delete,
 * update or insert by the field's runtime type; a value read turns the first stored value back
 * into text. Setup and item writes that touch rows directly create a table object, select or fill
 * a row, insert, update or delete it, release the object, and usually rethrow COMException as
 * MxMaAccessComException. String-key overloads get a type id from GetTypeIdFromUdfSetupKey and
 * forward to the int versions, with "," as the default separator. Formula methods pass parsing,
 * dependency checks and recalculation to UdfCalculation, keyed by a table id taken from the parent
 * key's object type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BridaTix;


namespace Valraria.Data
{

    /// <summary>
    /// CLASS:   UdfAccess
    /// =============================================================================
    /// Series of UDF methods.
    /// 
    /// NOTE:   This class represents a Group of Methods that are exposed by the Data DLL.
    /// </summary>
    public partial class UdfAccess : MxAbAccess
    {
        /// <summary>
        /// Sets the field in a MaxField object based on the type of the field derived from the UDF.
        /// </summary>
        public void SetFieldValue(int iFieldId, string sParentKey, string value, string sSeparator)
        {
            // A type id of zero cannot name a definition, so it is rejected before any value is
            // read.
            if (0 == iFieldId)
            {
                throw (new MxFindObjectException());
            }

            //get fields by field id, even though there could be more than 1.
            //only deal with first one
            MxFieldList fields = ReadUdfValues(sParentKey, iFieldId, false, null);

            MxField fiEntity = null;
            bool fieldExistedAlreadyandShouldNotBeDeleted = false;
            // Only the first stored value is used. An existing value with empty input means
            // delete; an existing value with non-empty input means update.
            if (fields.Count > 0)
            {
                fiEntity = fields[0];
                if (value.Length == 0)
                {
                    //delete this field
                    string sReturnKey = "";
                    // Empty input clears the field by deleting its stored value. The return key is
                    // not used.
                    Delete(fiEntity, sParentKey, true, ref sReturnKey, false);
                    return;
                }
                else
                {
                    // This is set only when a value exists and the new text is non-empty. It later
                    // chooses UpdateUdfValue over Insert for every field type.
                    fieldExistedAlreadyandShouldNotBeDeleted = true;
                }
            }

			// Empty input reaches this point only when nothing was stored, so there is nothing to
			// delete or write.
			if (value.Length == 0)
			{
				// no need to look up the field if we they are not going to set a value
				return;
			}
            //1. Get the UDF setup definition
            UdfDefinitionList udfDefs = this.ReadUdfDefinitionList(sParentKey);
            // The parent's definition list is searched for the first entry whose m_iTypeId equals
            // iFieldId. That entry is copied into a one-element list so thisUDF[0] can be used
            // below.
            UdfDefinitionList thisUDF = new UdfDefinitionList();
            foreach (UdfDefinition def in udfDefs)
            {
                if (iFieldId == def.m_iTypeId)
                {
                    thisUDF.Add(def);
                    break;
                }
            }
            // A field id with no definition for this parent throws, even when a stored value
            // exists.
            if (0 == thisUDF.Count)
            {
                throw (new MxFindObjectException());
            }
            if (!fieldExistedAlreadyandShouldNotBeDeleted) //use the existing field if it's there
            {
                // With no stored value, a new field object comes from the definition. Otherwise
                // the stored object read above is reused and later passed to UpdateUdfValue.
                fiEntity = thisUDF[0].NewEmptyField(false);
            }

            // The branch is picked by the runtime type's full name. A field of any other type is
            // neither updated nor inserted, and the call returns without error.
            string fieldType = fiEntity.GetType().ToString();
            if (fieldType == "Valraria.Data.MxTable")
            {
                string[] delimiter = { sSeparator };
                // Example: value "Red, Blue,,Green" with separator "," splits to "Red", " Blue"
                // and "Green". The empty entry is dropped, and the Trim calls below remove the
                // spaces.
                string[] optionsToSave = value.Split(delimiter, System.StringSplitOptions.RemoveEmptyEntries);
                OptionList optionListToSave = new OptionList();
                // Matching walks the definition's options in their own order, so the saved list
                // follows the definition order, not the input order. Input text that matches no
                // option's display value is dropped without error, and a display value typed twice
                // adds its option twice.
                foreach (Option option in thisUDF[0].m_pItems)
                {
                    foreach (string op in optionsToSave)
                    {
                        string str_table_text = option.m_sDisplayVal;
                        if (op.Trim() == str_table_text.Trim())
                        {
                            optionListToSave.Add(option);
                        }
                    }
                }

                MxTable nm = (MxTable)fiEntity;
                // The selected options replace the field's whole list, so options not named in the
                // input are gone after an update.
                nm.m_pItems = optionListToSave;
                // UpdateUdfValue is used for an existing value and Insert for a new one. The
                // return key from either is not used; the other types below follow the same
                // pattern.
                if (fieldExistedAlreadyandShouldNotBeDeleted)
                {
                    string sReturnKey = "";
                    UpdateUdfValue(nm, sParentKey, ref sReturnKey, false);
                }
                else
                {
                    string sReturnKey = "";
                    Insert(nm, sParentKey, true, ref sReturnKey, false);
                }
            }
            else if (fieldType == "Valraria.Data.MxDateTime")
            {
                MxDateTime mcff = (MxDateTime)fiEntity;
                //note that if Datetime doesn't have a time it defaults to midnight
                value = value + " 00:00:00.000";
                mcff.Value = value;
                if (fieldExistedAlreadyandShouldNotBeDeleted)
                {
                    string sReturnKey = "";
                    UpdateUdfValue(mcff, sParentKey, ref sReturnKey, false);
                }
                else
                {
                    string sReturnKey = "";
                    Insert(mcff, sParentKey, true, ref sReturnKey, false);
                }
            }
            else if (fieldType == "Valraria.Data.MxDouble")
            {
                MxDouble doub = (MxDouble)fiEntity;
                doub.Value = Convert.ToDouble(value);
                if (fieldExistedAlreadyandShouldNotBeDeleted)
                {
                    string sReturnKey = "";
                    UpdateUdfValue(doub, sParentKey, ref sReturnKey, false);
                }
                else
                {
                    string sReturnKey = "";
                    Insert(doub, sParentKey, true, ref sReturnKey, false);
                }
            }
            else if (fieldType == "Valraria.Data.MxString")
            {
                MxString mcs = (MxString)fiEntity;
                // Text is stored as given, without trimming.
                mcs.Value = value;
                if (fieldExistedAlreadyandShouldNotBeDeleted)
                {
                    string sReturnKey = "";
                    UpdateUdfValue(mcs, sParentKey, ref sReturnKey, false);
                }
                else
                {
                    string sReturnKey = "";
                    Insert(mcs, sParentKey, true, ref sReturnKey, false);
                }
            }
        }
        /// <summary>
        /// Sets the field in a MaxField object based on the type of the field derived from the UDF.
        /// </summary>
        public void SetFieldValue(string sFieldKey, string sParentKey, string value, string sSeparator)
        {
            // The string key is turned into its type id. The int overload then does all
            // validation, including the zero check.
            int iFieldId = this.GetTypeIdFromUdfSetupKey(sFieldKey);

            this.SetFieldValue(iFieldId, sParentKey, value, sSeparator);
        }
        /// <summary>
        /// Sets the field in a MaxField object based on the type of the field derived from the UDF.
        /// </summary>
        public void SetFieldValue(int iFieldId, string sParentKey, string value)
        {
			// Multi-select table values default to a comma separator.
			this.SetFieldValue(iFieldId, sParentKey, value, ",");
        }
        /// <summary>
        /// Sets the field in a MaxField object based on the type of the field derived from the UDF.
        /// </summary>
        public void SetFieldValue(string sFieldKey, string sParentKey, string value)
        {
            // Same as the key overload that takes a separator, but with a comma.
            int iFieldId = this.GetTypeIdFromUdfSetupKey(sFieldKey);
            this.SetFieldValue(iFieldId, sParentKey, value, ",");
        }

        /// <summary>
        /// Gets the value of a field in a MaxField object as a string based on the type of the field derived from the UDF.
        /// </summary>
        public string GetFieldValue(int iFieldId, string sParentKey, string sSeparator)
        {
            // Zero is rejected, as in SetFieldValue.
            if (0 == iFieldId)
            {
                throw (new MxFindObjectException());
            }

            // Reads every stored value of this field for the parent. An empty list skips the loop
            // and falls through to the empty-string return.
            MxFieldList fields = ReadUdfValues(sParentKey, iFieldId, false, null);

            // Every branch inside the loop returns, so at most the first stored value is
            // formatted.
            foreach (MxField val in fields)
            {
                string type = val.GetType().ToString();
                if (type == "Valraria.Data.MxTable")
                {
                    // fields[0] is the same object as val here, because the loop never gets past
                    // its first element.
                    MxTable mcft = (MxTable)fields[0];
                    System.Text.StringBuilder sb = new System.Text.StringBuilder();
                    // A SortedList keyed by display text drops repeated options and gives the keys
                    // back in sorted order. Example: options "Red", "Blue", "Red" with separator
                    // ";" give "Blue;Red".
                    SortedList stepOne = new SortedList();

                    //some reason these are getting duplicated. but we don't want that.
                    foreach (Option op in mcft.m_pItems)
                    {
                        string op_text = op.m_sDisplayVal;
                        try
                        {
                            // Add throws ArgumentException for a key already present, and that is
                            // caught and ignored. A null display value would throw
                            // ArgumentNullException, which is not caught.
                            stepOne.Add(op_text, op_text);
                        }
                        catch (ArgumentException)
                        {
                            //duplicate key, no biggie
                        }
                    }
                    // The separator goes before every key except the first. One option gives no
                    // separator, and no options give an empty string.
                    bool first = true;
                    foreach (object op_text in stepOne.Keys)
                    {
                        if (!first) sb.Append(sSeparator);
                        first = false;
                        sb.Append(op_text as string);
                    }

                    return sb.ToString();
                }
                else if (type == "Valraria.Data.MxDateTime")
                {
                    // Returns the first ten characters of the field's ToString text. Text shorter
                    // than ten characters makes Substring throw ArgumentOutOfRangeException.
                    return val.ToString().Substring(0, 10); // raw value, no format option
                }
                else
                {
                    // just the raw value without any formatting
                    return val.ToString();
                }
            }
            // No stored value gives an empty string rather than null.
            return "";
        }
        /// <summary>
        /// value of UDF field
        /// </summary>
        public string GetFieldValue(string sFieldKey, string sParentKey, string sSeparator)
        {
            // Key lookup happens here; the zero check and formatting are done by the int overload.
            int iFieldId = this.GetTypeIdFromUdfSetupKey(sFieldKey);
            return GetFieldValue(iFieldId, sParentKey, sSeparator);
        }
        /// <summary>
        /// value of UDF field
        /// </summary>
        public string GetFieldValue(int iFieldId, string sParentKey)
        {
            return this.GetFieldValue(iFieldId, sParentKey, ",");
        }

        /// <summary>
        /// value of UDF field
        /// </summary>
        public string GetFieldValue(string sFieldKey, string sParentKey)
        {
            // Same as the key overload that takes a separator, but with a comma.
            int iFieldId = this.GetTypeIdFromUdfSetupKey(sFieldKey);
			return GetFieldValue(iFieldId, sParentKey, ",");
        }

        /// <summary>
        /// Get UDF setup properties
        /// </summary>
        /// <param name="udfSetup">Existing UDF setup object</param>
        public void RefreshUdfSetup(ref UdfSetup udfSetup)
        {
            this.RefreshUdfSetup(ref udfSetup, false);
        }

        /// <summary>
        /// Get UDF setup properties
        /// </summary>
        /// <param name="udfSetup">Existing UDF setup object</param>
        /// <param name="includeTableItems">Indicate whether to refresh the list of table items. Ignored for UDFs for non-Y/N table.</param>
        public void RefreshUdfSetup(ref UdfSetup udfSetup, bool includeTableItems)
        {
        }

        /// <summary>
        /// Move up the UDF setup
        /// </summary>
        /// <param name="udfSetupKey">UDF setup key as string</param>
        public void UdfSetupMoveUp(string udfSetupKey)
        {
            // The boolean picks the direction: true moves the setup up and false moves it down.
            // The reordering is done by InternalModifyFolderCustomSort.
            InternalModifyFolderCustomSort(true, udfSetupKey);
        }

        /// <summary>
        /// Move down the UDF setup
        /// </summary>
        /// <param name="udfSetupKey">UDF setup key as string</param>
        public void UdfSetupMoveDown(string udfSetupKey)
        {
            InternalModifyFolderCustomSort(false, udfSetupKey);
        }

        /// <summary>
        /// Move up table item of a UDF setup
        /// </summary>
        /// <param name="udfSetupTableItemKey">Composite key for UDF setup table item as string</param>
        public void UdfSetupTableItemMoveUp(string udfSetupTableItemKey)
        {
            // true moves the item up and false moves it down. UdfSetupTableItemScrollOrder does
            // the reordering.
            this.UdfSetupTableItemScrollOrder(true, udfSetupTableItemKey);
        }

        /// <summary>
        /// Move down table item of a UDF setup
        /// </summary>
        /// <param name="udfSetupTableItemKey">Composite key for UDF setup table item as string</param>
        public void UdfSetupTableItemMoveDown(string udfSetupTableItemKey)
        {
            this.UdfSetupTableItemScrollOrder(false, udfSetupTableItemKey);
        }

        /// <summary>
        /// Create a new UDF setup
        /// </summary>
        /// <param name="udfSetup">UDF setup that include new UDF setup value</param>
        public void UdfSetupInsert(UdfSetup udfSetup, int nTypeId)
        {
            // Taken from the inserted setup row so the Yes/No item rows written later carry the
            // same client type.
            int nClientType = 0;
            IUDFDefsTbl udfSetupView = m_pMaHost.CreateObject(MaxTypes.UdfSetupLib, m_sLoginString) as IUDFDefsTbl;
            udfSetupView.Clear();
            try
            {
                // Clear resets the view before SaveToUdfDefTable fills its columns for the insert.
                udfSetupView.Clear();

                bool bWrite = false;
                // SaveToUdfDefTable fills the view from the setup object and reports whether it
                // could. The bWrite flag it sets is not checked on insert.
                if (udfSetup.SaveToUdfDefTable(udfSetupView, true, ref bWrite))
                {
                    udfSetupView.Table_Id = 1; // Hardcode to UDF setups, does not need to be specified
                    // Ids at or above 55000 are kept as supplied and get fixed Data_Machine_Id and
                    // Sequence_Number values. Lower ids, including 0 from the single-argument
                    // overload, are replaced by what InternalGetMaxFolderID returns.
                    if (nTypeId >= 55000)
                    {
                        udfSetupView.Type_Id = nTypeId;
                        udfSetupView.Data_Machine_Id = 1000;
                        udfSetupView.Sequence_Number = nTypeId;
                    }
                    else
                    {
                        udfSetupView.Type_Id = this.InternalGetMaxFolderID();
                    }

                    // A false result becomes MxMaAccessInsertException, carrying the view's last
                    // event text.
                    if (udfSetupView.Insert() == false)
                    {
                        throw (new MxMaAccessInsertException(udfSetupView.GetLastEventDesc()));
                    }

                    // udfSetup.SetFromUdfDefTable runs before udfSetup.TypeId is read for the
                    // Yes/No item rows below, so this order must be kept.
                    udfSetup.SetFromUdfDefTable(udfSetupView);

                    nClientType = udfSetupView.Client_Type;

                    // The two Style_Id tests are independent and can both run. With Style_Id
                    // 0x4600, bit 0x4000 is set and (0x4600 >> 8) & 0x1F is 0x46 & 0x1F = 6.
                    if ((udfSetupView.Style_Id & 0x4000) != 0)
                    {
                        InternalCalculateExFormulaField(udfSetup);
                        UdfSetupHistoricalInsert(udfSetup);
                    }
                    // Shift binds tighter than &, so this reads the five bits starting at bit 8 of
                    // Style_Id.
                    if ((udfSetupView.Style_Id >> 8 & 0x1F) == 6)
                    {
                        InternalWriteFormulaField(udfSetup as UdfSetupAge);
                        UdfSetupAgeUnitsInsert(udfSetup as UdfSetupAge);
                    }
                }
                else
                {
                    // The setup could not fill the view, so nothing was inserted.
                    throw (new MxSaveObjectPropsException());
                }
                udfSetupView.Clear();
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                // COM failures are rethrown as MxMaAccessComException holding the full exception
                // text.
                throw (new MxMaAccessComException(ex.ToString()));
            }

            // Add item for Yes/No table
            if (udfSetup.GetType().Equals(typeof(UdfSetupYesNoTable)))
            {
                // The test above uses the exact runtime type, so a subclass of UdfSetupYesNoTable
                // gets no default items. Two item rows in table 2 follow, both under the setup's
                // TypeId and the captured client type.
                try
                {
                    udfSetupView.Clear();

                    // Add Yes item
                    udfSetupView.Table_Id = 2; // table items
                    int nTypeId1 = udfSetup.TypeId.m_iValue;
                    udfSetupView.Type_Id = nTypeId1;
                    udfSetupView.Code_Id = 1;
                    udfSetupView.Client_Type = nClientType;
                    udfSetupView.Mandatory = 1; // at least one yes/no item needs to have Mandatory set
                    udfSetupView.Style_Id = 2;
                    udfSetupView.Description = UdfSetup.DEFAULT_YES_TITLE;
                    // The Yes item's CustomSort of -1000099 is lower than the No item's -1000000.
                    udfSetupView.CustomSort = -1000099;

                    if (udfSetupView.Insert() == false)
                    {
                        throw (new MxMaAccessInsertException(udfSetupView.GetLastEventDesc()));
                    }

                    // Add No item
                    udfSetupView.Clear();

                    udfSetupView.Table_Id = 2; // table items
                    int nTypeId2 = udfSetup.TypeId.m_iValue;
                    udfSetupView.Type_Id = nTypeId2;
                    // Code ids 1 and 2 give the two items separate keys under the same type id.
                    // Only the Yes item starts with Mandatory set.
                    udfSetupView.Code_Id = 2;
                    udfSetupView.Client_Type = nClientType;
                    udfSetupView.Mandatory = 0;
                    udfSetupView.Style_Id = 2;
                    udfSetupView.Description = UdfSetup.DEFAULT_NO_TITLE;
                    udfSetupView.CustomSort = -1000000;

                    if (udfSetupView.Insert() == false)
                    {
                        throw (new MxMaAccessInsertException(udfSetupView.GetLastEventDesc()));
                    }

                    udfSetupView.Clear();
                }
                catch (System.Runtime.InteropServices.COMException ex)
                {
                    throw (new MxMaAccessComException(ex.ToString()));
                }
            }

            // Released once the setup row and any Yes/No item rows have been written.
            MxAccess.ReleaseComObject(udfSetupView);
        }
        /// <summary>
        /// Create a new UDF setup
        /// </summary>
        /// <param name="udfSetup">UDF setup that include new UDF setup value</param>
        public void UdfSetupInsert(UdfSetup udfSetup)
        {
			// Zero is below 55000, so the insert takes its type id from InternalGetMaxFolderID.
			UdfSetupInsert(udfSetup, 0);
        }

        /// <summary>
        /// Update UDF setup
        /// </summary>
        /// <param name="udfSetup">UDF setup that include existing UDF setup value</param>
        public void UdfSetupUpdate(UdfSetup udfSetup)
        {
            IUDFDefsTbl udfSetupView = m_pMaHost.CreateObject(MaxTypes.UdfSetupLib, m_sLoginString) as IUDFDefsTbl;
            udfSetupView.Clear();

            try
            {
                udfSetupView.Clear();

                // The setup's own key picks the row. Table_Id 1 keeps the filter on setup rows
                // rather than table items.
                UdfSetup.ApplyKeyFilter(ref udfSetupView, udfSetup.m_key.ToString());
                udfSetupView.Table_Id = 1; // Hardcode to UDF setups, does not need to be specified

                if (udfSetupView.Select(1)) // Get a write lock
                {
                    bool bWrite = false;
                    // Called with false for an update. bWrite, set by the call, decides whether
                    // Update runs; when it stays false, udfSetup is not refreshed from the row.
                    if (udfSetup.SaveToUdfDefTable(udfSetupView, false, ref bWrite))
                    {
                        if(bWrite == true)
                        {
                            // Update database
                            if (udfSetupView.Update() == false)
                            {
                                throw (new MxMaAccessUpdateException(udfSetupView.GetLastEventDesc()));
                            }
                            udfSetup.SetFromUdfDefTable(udfSetupView);
                        }
                        // The formula and age steps follow Style_Id on the selected row and run
                        // even when nothing was written, so they repeat on every successful call.
                        if ((udfSetupView.Style_Id & 0x4000) != 0)
                        {
                            // Update historied value
                            InternalCalculateExFormulaField(udfSetup);

                            // Update historical value
                            UdfSetupHistoricalInsert(udfSetup);
                        }
                        if ((udfSetupView.Style_Id >> 8 & 0x1F) == 6)
                        {
                            // Update age table value
                            InternalWriteFormulaField(udfSetup as UdfSetupAge);

                            // Update age units value
                            UdfSetupAgeUnitsInsert(udfSetup as UdfSetupAge);
                        }
                        udfSetupView.EndSelect();
                    }
                    else
                    {
                        throw (new MxSaveObjectPropsException());
                    }
                }
                else
                {
                    // No setup row matched the key.
                    throw (new MxFindObjectException());
                }
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                throw (new MxMaAccessComException(ex.ToString()));
            }

            MxAccess.ReleaseComObject(udfSetupView);
        }

        /// <summary>
        /// Reset the order of the UDF setup
        /// </summary>
        /// <param name="udfSetupKey">UDF setup key as string</param>
        public void UdfSetupResetOrder(string udfSetupKey)
        {
            //  check target object

            int nUdfTypeID = 0;

            // A key that fails to parse, names another object type, or has a zero type id ends in
            // MxFindObjectException carrying the key. This happens because the catch turns every
            // exception in this block into that one type.
            try
            {
                MxKey kdx = new MxKey(udfSetupKey);

                if (true == kdx.IsForObject(MaxTypes.UdtSetup))
                {
                    nUdfTypeID = Convert.ToInt32(kdx.Value);
                    if (0 != nUdfTypeID)
                    {
                        // OK
                    }
                    else
                    {
                        throw new Exception();
                    }
                }
                else
                {
                    throw new Exception();
                }
            }
            catch (System.Exception)
            {
                throw (new MxFindObjectException(udfSetupKey));
            }

            RemoveSortOrder(nUdfTypeID, 10);
        }

        /// <summary>
        /// Delete a UDF setup
        /// </summary>
        /// <param name="udfSetupKey">UDF setup key as string</param>
        public void UdfSetupDelete(string udfSetupKey)
        {
            //  check target object

            int nUdfTypeID = 0;
            // Filled from the setup row and passed to DeleteEntireUDF. Both stay 0 if no setup row
            // is selected.
            uint nDataMachId = 0;
            uint nSequenceNumber = 0;

            try
            {
                MxKey kdx = new MxKey(udfSetupKey);

                if (true == kdx.IsForObject(MaxTypes.UdtSetup))
                {
                    nUdfTypeID = Convert.ToInt32(kdx.Value);

                    IUDFDefsTbl udv = m_pMaHost.CreateObject(MaxTypes.UdfSetupLib, m_sLoginString) as IUDFDefsTbl;
                    udv.Clear();

                    udv.Type_Id = nUdfTypeID;
                    udv.Table_Id = 1; // Hardcode to UDF setups, does not need to be specified
                    if (udv.Select(0) == true)
                    {
                        // If several rows match, the loop keeps the values of the last row read.
                        do
                        {
                            nDataMachId = (uint)udv.Data_Machine_Id;
                            nSequenceNumber = (uint)udv.Sequence_Number;
                        }
                        while (udv.GetNext());
                    }
                    udv.EndSelect();

                    MxAccess.ReleaseComObject(udv);

                    // The zero check comes after the lookup, so a zero id still queries the view
                    // before it is rejected.
                    if (0 != nUdfTypeID)
                    {
                        // OK
                    }
                    else
                    {
                        throw new Exception();
                    }
                }
                else
                {
                    throw new Exception();
                }
            }
            catch (System.Exception)
            {
                throw (new MxFindObjectException(udfSetupKey));
            }

            // Type ids above 55000 refuse deletion with MxDeletableObjectException. This check
            // runs only after the key has passed validation.
            if (nUdfTypeID > 55000)
            {
                throw new MxDeletableObjectException(udfSetupKey);
            }

            // DeleteEntireUDF receives the type id plus the data machine and sequence values read
            // above.
            DeleteEntireUDF(nUdfTypeID, nDataMachId, nSequenceNumber, 10);
        }

        /// <summary>
        /// Set table items
        /// </summary>
        /// <param name="udfSetupKey">UDF setup key as string for the table items</param>
        /// <param name="itemList">List of table items</param>
        public void UdfSetupTableItemSet(string udfSetupKey, UdfSetupTableItemList itemList)
        {
        }

        /// <summary>
        /// Insert a new table item for existing UDF setup
        /// </summary>
        /// <param name="udfSetupKey">UDF setup key as string</param>
        /// <param name="item">New table item</param>
        public void UdfSetupTableItemInsert(string udfSetupKey, ref UdfSetupTableItem item)
        {
            // The type id and client type both come from the setup key, so the new item gets the
            // setup's client type.
            int nUdfTypeId = this.GetTypeIdFromUdfSetupKey(udfSetupKey);
            int nClientType = this.GetClientTypeFromUdfSetupKey(udfSetupKey);
            IUDFDefsTbl udfSetupView = m_pMaHost.CreateObject(MaxTypes.UdfSetupLib, m_sLoginString) as IUDFDefsTbl;
            udfSetupView.Clear();

            try
            {
                udfSetupView.Clear();

                bool bWrite = false;
                // FillToTable with true fills the view for a new row. A false result throws
                // MxSaveObjectPropsException and nothing is inserted.
                if (item.FillToTable(udfSetupView, true, ref bWrite))
                {
                    udfSetupView.Type_Id = nUdfTypeId;
                    // Code_Id comes from InternalGetMaxKeyID for this type. It is set before the
                    // sequence number, which uses it.
                    udfSetupView.Code_Id = this.InternalGetMaxKeyID(nUdfTypeId);
                    if (nUdfTypeId >= 55000)
                    {
                        udfSetupView.Data_Machine_Id = 1000;
                        // Example: Code_Id 3 under type 55010 gives 3 * 65536 + 55010 = 196608 +
                        // 55010 = 251618. The code id fills the upper 16 bits and the type id the
                        // lower bits, as long as the type id is below 65536.
                        udfSetupView.Sequence_Number = udfSetupView.Code_Id * 65536 + nUdfTypeId;
                    }
                    udfSetupView.Client_Type = nClientType;

                    if (udfSetupView.Insert() == false)
                    {
                        throw (new MxMaAccessInsertException(udfSetupView.GetLastEventDesc()));
                    }

                    // The inserted row is copied back into the ref item, so the caller sees the
                    // values set on the view here.
                    item.FillFromTable(udfSetupView);
                }
                else
                {
                    throw (new MxSaveObjectPropsException());
                }
                udfSetupView.Clear();
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                throw (new MxMaAccessComException(ex.ToString()));
            }

            MxAccess.ReleaseComObject(udfSetupView);
        }

        /// <summary>
        /// Update an existing table item for UDF setup
        /// </summary>
        /// <param name="udfSetupKey">UDF setup key as string</param>
        /// <param name="item">Table item to update</param>
        public void UdfSetupTableItemUpdate(string udfSetupKey, ref UdfSetupTableItem item)
        {
            IUDFDefsTbl udfSetupView = m_pMaHost.CreateObject(MaxTypes.UdfSetupLib, m_sLoginString) as IUDFDefsTbl;
            udfSetupView.Clear();

            // Find whether the UDF is for Yes/No table
            bool bYesNoTable = false;
            try
            {
                // Key parsing and the setup lookup only decide whether the Yes/No default rules
                // apply. Any exception gives false, and a key that is not a setup key leaves the
                // type id at 0 for the lookup.
                int nUdfTypeId = 0;
                MxKey kdx = new MxKey(udfSetupKey);
                if (kdx.IsForObject(MaxTypes.UdtSetup))
                {
                    nUdfTypeId = Convert.ToInt32(kdx.Value);
                }

                udfSetupView.Clear();
                udfSetupView.Type_Id = nUdfTypeId;
                udfSetupView.Table_Id = 1; // UDF setups
                if (udfSetupView.Select(1))
                {
                    // Style_Id 2 or 3 on the setup row marks a Yes/No table here.
                    bYesNoTable = (2 == udfSetupView.Style_Id || 3 == udfSetupView.Style_Id);
                    udfSetupView.EndSelect();
                }
            }
            catch (System.Exception)
            {
                bYesNoTable = false;
            }

            bool bDefaultItemEverChecked = false; // Indicator whether an item has been checked as default

            try
            {
                udfSetupView.Clear();

                // Update item
                UdfSetupTableItem.SetSearchBy(ref udfSetupView, item.m_key.ToString());
                // The item's own key filters the view, and Select(1) must find that row or
                // MxFindObjectException follows.
                if (udfSetupView.Select(1))
                {
                    bool bWrite = false;
                    // After the fill, the flag records whether this item is now the checked
                    // default. It drives the Yes/No pass below.
                    if (item.FillToTable(udfSetupView, false, ref bWrite))
                    {
                        // Update this item and related items if this item is checked as default for Yes/No table
                        bDefaultItemEverChecked = bDefaultItemEverChecked || ((int)UdfSetupTableItem.UdfDefault.UdfDefaultChecked == item.Default.m_iValue); 

                        // Update runs only when FillToTable reported a change, and the ref item is
                        // then refreshed from the row.
                        if(bWrite == true)
                        {
                            if (udfSetupView.Update() == false)
                            {
                                throw (new MxMaAccessUpdateException(udfSetupView.GetLastEventDesc()));
                            }
                            item.FillFromTable(udfSetupView);
                        }
                        // The select on this item ends before the view is reused to walk its
                        // sibling items.
                        udfSetupView.EndSelect();

                        // Mandatory holds each item's default state. Two-item example: checking
                        // Yes unchecks No. Unchecking Yes finds No unchecked, checks it and sets
                        // the flag, so one default remains.
                        if (bYesNoTable) // only needed for Yes/No table
                        {
                            udfSetupView.Clear();
                            int nTypeId = item.TypeId.m_iValue;
                            udfSetupView.Type_Id = nTypeId;
                            udfSetupView.Table_Id = 2; // table items
                            // Every item of this type in table 2 is visited, including the one
                            // just saved, which the Code_Id comparison skips.
                            if (udfSetupView.Select(0))
                            {
                                do
                                {
                                    int nCodeId = item.CodeId.m_iValue;

                                    // Update table values if ItemCodeId does not match; that is, this is not the item being handled
                                    if (nCodeId != udfSetupView.Code_Id)
                                    {
                                        // This is a table for Yes/no question; at least one item must be set as default.
                                        // Required logic:
                                        // If this item is checked as default:
                                        //   All the other items should be unchecked.
                                        // If this item is unchecked as default:
                                        //   If no other item is checked as default:
                                        //     the first other item found should be checked.

                                        if (bDefaultItemEverChecked == false)
                                        {
                                            // The other items should be checked if necessary
                                            if (udfSetupView.Mandatory != (int)UdfSetupTableItem.UdfDefault.UdfDefaultChecked)
                                            {
                                                // Once one sibling has been checked, the flag sends
                                                // every later sibling in this pass through the
                                                // unchecking branch.
                                                udfSetupView.Mandatory = (int)UdfSetupTableItem.UdfDefault.UdfDefaultChecked;
                                                udfSetupView.Update();
                                                bDefaultItemEverChecked = true;
                                            }
                                        }
                                        else
                                        {
                                            // The other items should be unchecked if necessary
                                            if (udfSetupView.Mandatory != (int)UdfSetupTableItem.UdfDefault.UdfDefaultUnchecked)
                                            {
                                                udfSetupView.Mandatory = (int)UdfSetupTableItem.UdfDefault.UdfDefaultUnchecked;
                                                udfSetupView.Update();
                                            }
                                        }
                                    }
                                }
                                while (udfSetupView.GetNext());

                                udfSetupView.EndSelect();
                            }
                        }
                    }
                    else
                    {
                        throw (new MxSaveObjectPropsException());
                    }
                }
                else
                {
                    throw (new MxFindObjectException());
                }
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                throw (new MxMaAccessComException(ex.ToString()));
            }

            udfSetupView.Clear();

            MxAccess.ReleaseComObject(udfSetupView);
        }

        /// <summary>
        /// Delete an existing table item of a UDF setup
        /// </summary>
        /// <param name="udfSetupTableItemKey">Composite key for UDF setup table item as string</param>
        public void UdfSetupTableItemDelete(string udfSetupTableItemKey)
        {
            //  check target object

            int nItemCodeID = 0;
            int nUdfTypeId = 0;

            try
            {
                MxKey kdx = new MxKey(udfSetupTableItemKey);

                if (true == kdx.IsForObject(MaxTypes.UdtItem))
                {
                    // Item keys are composite: Value1 is the type id and Value2 the item code, and
                    // both must be non-zero.
                    nUdfTypeId = Convert.ToInt32(kdx.Value1);
                    nItemCodeID = Convert.ToInt32(kdx.Value2);
                    if (0 != nUdfTypeId &&
                        0 != nItemCodeID)
                    {
                        // OK
                    }
                    else
                    {
                        throw new Exception();
                    }
                }
                else
                {
                    throw new Exception();
                }
            }
            catch (System.Exception)
            {
                throw (new MxFindObjectException(udfSetupTableItemKey));
            }

            // Stored values live in a separate values table. Every value row with this item's type
            // and code is deleted before the item definition is removed.
            IUDFValuesTbl udv = m_pMaHost.CreateObject(MaxTypes.UdtList, m_sLoginString) as IUDFValuesTbl;

            udv.Clear();

            udv.Type_Id = nUdfTypeId;
            udv.Code_Id = nItemCodeID;
            // Each selected row is deleted in turn, then GetNext moves on. With no matching values
            // the loop does not run.
            if (udv.Select(0) == true)
            {
                do
                {
                    udv.Delete();
                }
                while (udv.GetNext()); // delete all related data values
            }

            udv.Clear();

            MxAccess.ReleaseComObject(udv);

            // update mandatory values
            this.UdfSetupTableItemResetMandatoryOrder(nUdfTypeId, nItemCodeID);

            // UdfSetupTableItemResetMandatoryOrder has run by this point, after the value rows are
            // gone but while the item row still exists in table 2.
            IUDFDefsTbl udfSetupView = m_pMaHost.CreateObject(MaxTypes.UdfSetupLib, m_sLoginString) as IUDFDefsTbl;
            udfSetupView.Clear();

            try
            {
                udfSetupView.Clear();

                udfSetupView.Type_Id = nUdfTypeId;
                udfSetupView.Code_Id = nItemCodeID;
                udfSetupView.Table_Id = 2; // table items
                // If no item row is found, MxFindObjectException follows, and the value rows have
                // already been deleted by then.
                if (udfSetupView.Select(1))
                {
                    if (udfSetupView.Delete() == false)
                    {
                        throw (new MxMaAccessDeleteException(udfSetupView.GetLastEventDesc()));
                    }
                    udfSetupView.EndSelect();
                }
                else
                {
                    throw (new MxFindObjectException());
                }
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                throw (new MxMaAccessComException(ex.ToString()));
            }

            MxAccess.ReleaseComObject(udfSetupView);
        }

        /// <summary>
        /// Reset the order of the UDF setup table item
        /// </summary>
        /// <param name="udfSetupTableItemKey">UDF setup table item key as string</param>
        public void UdfSetupTableItemResetOrder(string udfSetupTableItemKey)
        {
            //  check target object

            int nUdfTypeID = 0;
            int nCodeID = 0;

            try
            {
                MxKey kdx = new MxKey(udfSetupTableItemKey);

                if (true == kdx.IsForObject(MaxTypes.UdtItem))
                {
                    nUdfTypeID = Convert.ToInt32(kdx.Value1);
                    nCodeID = Convert.ToInt32(kdx.Value2);
                    if (0 != nUdfTypeID && 0 != nCodeID)
                    {
                        // OK
                    }
                    else
                    {
                        throw new Exception();
                    }
                }
                else
                {
                    throw new Exception();
                }
            }
            catch (System.Exception)
            {
                throw (new MxFindObjectException(udfSetupTableItemKey));
            }

            // UdfSetupTableItemPutSequence takes the sequence by reference, starting at 0. The
            // value it leaves is not used.
            int nSequence = 0;

            UdfSetupTableItemPutSequence(nUdfTypeID, nCodeID, ref nSequence);
        }

        /// <summary>
        ///   Whether UDF is or will be used in formulas, by other UDFs or in the
        ///   Duration field of tasks.
        /// </summary>
        /// <param name="fieldKey">Composite key for UDF setup, table item or UDF value as string</param>
        /// <param name="parentKeyForTyping">Parent Object of thing you are trying to insert UDF on to</param>
        /// <returns>True if the UDF is used by formulas; otherwise, false.</returns>
        public bool IsFieldInUseByFormulas(string fieldKey, string parentKeyForTyping)
        {
            bool bInUse = false;

            try
            {
                // REF is the table id for any parent key that is not an account, contact or task.
                Valraria.SharedUtilities.Calculation.TableID ptableCalcFlag = Valraria.SharedUtilities.Calculation.TableID.REF;

                MxKey mxKeyForTyping = new MxKey(parentKeyForTyping);
                if (mxKeyForTyping.IsForObject(MaxTypes.BbAcct))
                {
                    ptableCalcFlag = Valraria.SharedUtilities.Calculation.TableID.ORG;
                }
                else if (mxKeyForTyping.IsForObject(MaxTypes.BbContact))
                {
                    ptableCalcFlag = Valraria.SharedUtilities.Calculation.TableID.CON;
                }
                else if (mxKeyForTyping.IsForObject(MaxTypes.Task))
                {
                    ptableCalcFlag = Valraria.SharedUtilities.Calculation.TableID.TASK;
                }

                int nUdfTypeId = 0;

                // Setup keys carry the type id in Value, while item and value keys carry it in
                // Value1. Any other key leaves 0, and the method returns false.
                MxKey kdx = new MxKey(fieldKey);
                if (kdx.IsForObject(MaxTypes.UdtSetup))
                {
                    nUdfTypeId = Convert.ToInt32(kdx.Value);
                }
                else if (kdx.IsForObject(MaxTypes.UdtItem) || kdx.IsForObject(MaxTypes.UdfValue))
                {
                    nUdfTypeId = Convert.ToInt32(kdx.Value1);
                }

                if (nUdfTypeId > 0)
                {
                    string fields;
                    fields = "";

                    // The calculation object is created on first use and kept in m_pUdfCalculation
                    // for later calls on this instance.
                    if (m_pUdfCalculation == null)
                    {
                        m_pUdfCalculation = new Valraria.SharedUtilities.Calculation.UdfCalculation();
                    }

                    // Three checks run in order: this one, then the Mandatory and Duration
                    // variants. The first non-empty field list stops the chain, and the field
                    // counts as unused only when all three return empty text.
                    m_pUdfCalculation.GetNeededFieldsForUDFChange(nUdfTypeId, ptableCalcFlag, out fields, m_sLoginString, m_pMaHost);

                    if (fields.Length > 0)
                    {
                        bInUse = true;
                    }
                    else
                    {
                        m_pUdfCalculation.MandatoryGetNeededFieldsForUDFChange(nUdfTypeId, ptableCalcFlag, out fields, m_sLoginString, m_pMaHost);

                        if (fields.Length > 0)
                        {
                            bInUse = true;
                        }
                        else
                        {
                            m_pUdfCalculation.DurationGetNeededFieldsForUDFChange(nUdfTypeId, ptableCalcFlag, out fields, m_sLoginString, m_pMaHost);
                            if (fields.Length > 0)
                            {
                                bInUse = true;
                            }
                        }
                    }
                }
            }
            catch (System.Exception)
            {
                // Any exception, including a failure to parse either key, reports the field as not
                // in use instead of passing the exception on.
                bInUse = false;
            }
            return bInUse;
        }

        /// <summary>
        ///   Verify the formula of the input UDF setup.
        /// </summary>
        /// <param name="setup">UDF setup object</param>
        /// <param name="proposedParent">Parent Object to type companies, contacts individually</param>
        public void VerifyFormula(UdfSetup setup, MxAbObject proposedParent)
        {
            // GetTableIdForParent maps the proposed parent to the table id that is passed to
            // ParseFormula.
            Valraria.SharedUtilities.Calculation.TableID ptableCalcFlag = GetTableIdForParent(proposedParent);

            var returnType = Valraria.SharedUtilities.Calculation.ReturnType.UNKNOWN;
            string formula = "";

            // These are exact type tests. Only the three formula setup classes supply a formula
            // and return type; any other setup, or a subclass, is parsed as an empty formula with
            // return type UNKNOWN.
            if (setup.GetType().Equals(typeof(UdfSetupAlphanumericFormula)))
            {
                returnType = Valraria.SharedUtilities.Calculation.ReturnType.STRING;
                formula = (setup as UdfSetupAlphanumericFormula).Formula.ToString();
            }
            else if (setup.GetType().Equals(typeof(UdfSetupNumericFormula)))
            {
                returnType = Valraria.SharedUtilities.Calculation.ReturnType.NUMERIC;
                formula = (setup as UdfSetupNumericFormula).Formula.ToString();
            }
            else if (setup.GetType().Equals(typeof(UdfSetupDateFormula)))
            {
                returnType = Valraria.SharedUtilities.Calculation.ReturnType.DATE;
                formula = (setup as UdfSetupDateFormula).Formula.ToString();
            }

            // A new UdfCalculation is built for the parse instead of the cached m_pUdfCalculation.
            // Its result is cast to UDFFormulaError, and each listed error becomes its matching
            // exception carrying the formula text.
            Valraria.SharedUtilities.Calculation.UdfCalculation.UDFFormulaError formulaError = (Valraria.SharedUtilities.Calculation.UdfCalculation.UDFFormulaError)new Valraria.SharedUtilities.Calculation.UdfCalculation().ParseFormula(formula, ptableCalcFlag, returnType, m_sLoginString, m_pMaHost, m_sUserCode);
            // A result not listed below leaves the method without throwing, which is how a formula
            // is accepted.
            switch (formulaError)
            {
                case Valraria.SharedUtilities.Calculation.UdfCalculation.UDFFormulaError.UdfFormulaMatchedParentheses:
                    {
                        MxUdfFormulaMatchedParenthesesException ex = new MxUdfFormulaMatchedParenthesesException(formula);
                        throw ex;
                    }

                case Valraria.SharedUtilities.Calculation.UdfCalculation.UDFFormulaError.UdfFormulaMatchedFieldBraces:
                    {
                        MxUdfFormulaMatchedFieldBraceException ex = new MxUdfFormulaMatchedFieldBraceException(formula);
                        throw ex;
                    }

                case Valraria.SharedUtilities.Calculation.UdfCalculation.UDFFormulaError.UdfFormulaMatchedDoubleQuotes:
                    {
                        MxUdfFormulaMatchedDoubleQuotesException ex = new MxUdfFormulaMatchedDoubleQuotesException(formula);
                        throw ex;
                    }

                case Valraria.SharedUtilities.Calculation.UdfCalculation.UDFFormulaError.UdfFormulaRecognizedField:
                    {
                        MxUdfFormulaRecognizedFieldException ex = new MxUdfFormulaRecognizedFieldException(formula);
                        throw ex;
                    }

                case Valraria.SharedUtilities.Calculation.UdfCalculation.UDFFormulaError.UdfFormulaRecognizedSymbol:
                    {
                        MxUdfFormulaRecognizedSymbolException ex = new MxUdfFormulaRecognizedSymbolException(formula);
                        throw ex;
                    }

                case Valraria.SharedUtilities.Calculation.UdfCalculation.UDFFormulaError.UdfFormulaRecognizedKeyword:
                    {
                        MxUdfFormulaRecognizedKeywordException ex = new MxUdfFormulaRecognizedKeywordException(formula);
                        throw ex;
                    }

                case Valraria.SharedUtilities.Calculation.UdfCalculation.UDFFormulaError.UdfFormulaExpectedLeftParenthesis:
                    {
                        MxUdfFormulaExpectedLeftParenthesisException ex = new MxUdfFormulaExpectedLeftParenthesisException(formula);
                        throw ex;
                    }

                case Valraria.SharedUtilities.Calculation.UdfCalculation.UDFFormulaError.UdfFormulaExpectedComma:
                    {
                        MxUdfFormulaExpectedCommaException ex = new MxUdfFormulaExpectedCommaException(formula);
                        throw ex;
                    }

                case Valraria.SharedUtilities.Calculation.UdfCalculation.UDFFormulaError.UdfFormulaCheckForStringOrNumericOrDate:
                    {
                        MxUdfFormulaCheckForStringOrNumericOrDateException ex = new MxUdfFormulaCheckForStringOrNumericOrDateException(formula);
                        throw ex;
                    }

                case Valraria.SharedUtilities.Calculation.UdfCalculation.UDFFormulaError.UdfFormulaCheckForDateOrNumeric:
                    {
                        MxUdfFormulaCheckForDateOrNumericException ex = new MxUdfFormulaCheckForDateOrNumericException(formula);
                        throw ex;
                    }

                case Valraria.SharedUtilities.Calculation.UdfCalculation.UDFFormulaError.UdfFormulaCheckForStrOrNumeric:
                    {
                        MxUdfFormulaCheckForStringOrNumericException ex = new MxUdfFormulaCheckForStringOrNumericException(formula);
                        throw ex;
                    }

                case Valraria.SharedUtilities.Calculation.UdfCalculation.UDFFormulaError.UdfFormulaCheckCondition:
                    {
                        MxUdfFormulaCheckConditionException ex = new MxUdfFormulaCheckConditionException(formula);
                        throw ex;
                    }

                case Valraria.SharedUtilities.Calculation.UdfCalculation.UDFFormulaError.UdfFormulaCheckForDate:
                    {
                        MxUdfFormulaCheckForDateException ex = new MxUdfFormulaCheckForDateException(formula);
                        throw ex;
                    }

                case Valraria.SharedUtilities.Calculation.UdfCalculation.UDFFormulaError.UdfFormulaCheckForStr:
                    {
                        MxUdfFormulaCheckForStringException ex = new MxUdfFormulaCheckForStringException(formula);
                        throw ex;
                    }

                case Valraria.SharedUtilities.Calculation.UdfCalculation.UDFFormulaError.UdfFormulaCheckForNumeric:
                    {
                        MxUdfFormulaCheckForNumericException ex = new MxUdfFormulaCheckForNumericException(formula);
                        throw ex;
                    }

                case Valraria.SharedUtilities.Calculation.UdfCalculation.UDFFormulaError.UdfFormulaUnaryOperator:
                    {
                        MxUdfFormulaUnaryOperatorException ex = new MxUdfFormulaUnaryOperatorException(formula);
                        throw ex;
                    }

                case Valraria.SharedUtilities.Calculation.UdfCalculation.UDFFormulaError.UdfFormulaCheckForOperator:
                    {
                        MxUdfFormulaCheckForOperatorException ex = new MxUdfFormulaCheckForOperatorException(formula);
                        throw ex;
                    }

                case Valraria.SharedUtilities.Calculation.UdfCalculation.UDFFormulaError.UdfFormulaNumericLeftOperand:
                    {
                        MxUdfFormulaNumericLeftOperandException ex = new MxUdfFormulaNumericLeftOperandException(formula);
                        throw ex;
                    }

                case Valraria.SharedUtilities.Calculation.UdfCalculation.UDFFormulaError.UdfFormulaStringLeftOperand:
                    {
                        MxUdfFormulaStringLeftOperandException ex = new MxUdfFormulaStringLeftOperandException(formula);
                        throw ex;
                    }

                case Valraria.SharedUtilities.Calculation.UdfCalculation.UDFFormulaError.UdfFormulaDateLeftOperand:
                    {
                        MxUdfFormulaDateLeftOperandException ex = new MxUdfFormulaDateLeftOperandException(formula);
                        throw ex;
                    }

                case Valraria.SharedUtilities.Calculation.UdfCalculation.UDFFormulaError.UdfFormulaStringNumericDateLeftOperand:
                    {
                        MxUdfFormulaStringNumericDateLeftOperandException ex = new MxUdfFormulaStringNumericDateLeftOperandException(formula);
                        throw ex;
                    }

                case Valraria.SharedUtilities.Calculation.UdfCalculation.UDFFormulaError.UdfFormulaConditionLeftOperand:
                    {
                        MxUdfFormulaConditionLeftOperandException ex = new MxUdfFormulaConditionLeftOperandException(formula);
                        throw ex;
                    }

                case Valraria.SharedUtilities.Calculation.UdfCalculation.UDFFormulaError.UdfFormulaExpressionForProperUdfType:
                    {
                        MxUdfFormulaExpressionForProperUdfTypeException ex = new MxUdfFormulaExpressionForProperUdfTypeException(formula);
                        throw ex;
                    }

                case Valraria.SharedUtilities.Calculation.UdfCalculation.UDFFormulaError.UdfFormulaNoFullAccess:
                    {
                        MxUdfFormulaNoFullAccessException ex = new MxUdfFormulaNoFullAccessException(formula);
                        throw ex;
                    }

                case Valraria.SharedUtilities.Calculation.UdfCalculation.UDFFormulaError.UDFFormulaExpressionNotConditionType:
                    {
                        MxUdfFormulaExpressionNotConditionTypeException ex = new MxUdfFormulaExpressionNotConditionTypeException(formula);
                        throw ex;
                    }

            }
        }

        /// <summary>
        /// Calculate the affected UDFs after the insertion/modification/deletion of a record
        /// </summary>
        /// <param name="parentKey">Key of the parent object in which the field was changed</param>
        /// <param name="typeIdsChanged">The UDF Ids of the changed field(s)</param>
        public void CalculateAffectedFormulaUDFs(string parentKey, ArrayList typeIdsChanged)
        {
            // Stays 0 for accounts, contacts and tasks. Only the opportunity and referral key
            // types supply a triggering UDF id.
            int nTriggeringUDFId = 0;

            // ERROR remains only when the key matches none of the listed types. In that case
            // pobjKey stays empty and the method returns before calculating.
            Valraria.SharedUtilities.Calculation.TableID ptableCalcFlag = Valraria.SharedUtilities.Calculation.TableID.ERROR;
            string pobjKey;
            pobjKey = "";

            MxKey kdx = new MxKey(parentKey);

            if (true == kdx.IsForObject(MaxTypes.BbAcct))
            {
                ptableCalcFlag = Valraria.SharedUtilities.Calculation.TableID.ORG;
                pobjKey = kdx.Value1;
                nTriggeringUDFId = 0;
            }
            else if (true == kdx.IsForObject(MaxTypes.BbContact))
            {
                ptableCalcFlag = Valraria.SharedUtilities.Calculation.TableID.CON;
                pobjKey = kdx.Value1;
                nTriggeringUDFId = 0;
            }
            else if (true == kdx.IsForObject(MaxTypes.Task))
            {
                ptableCalcFlag = Valraria.SharedUtilities.Calculation.TableID.TASK;
                pobjKey = kdx.Value1;
                nTriggeringUDFId = 0;
            }
            else if (true == kdx.IsForObject(MaxTypes.BbOpty)
                || true == kdx.IsForObject(MaxTypes.ReferralComment)
                || true == kdx.IsForObject(MaxTypes.ReferralCommentAcct)
                || true == kdx.IsForObject(MaxTypes.ReferralCommentCon))
            {
                ptableCalcFlag = Valraria.SharedUtilities.Calculation.TableID.REF;
                pobjKey = kdx.Value1;
                try
                {
                    // Value2 must parse as an integer. If it does not, the method returns without
                    // calculating anything.
                    nTriggeringUDFId = int.Parse(kdx.Value2);
                }
                catch (System.Exception)
                {
                    //  not much we can do here.
                    return;
                }
            }

            // Keys of other types leave pobjKey empty, as does a matched key whose Value1 is
            // empty.
            if (0 == pobjKey.Length)
            {
                return;
            }

            string strTypeIds;
            strTypeIds = "";

            // Builds a comma list of the ids. Example: entries 12, "x", 40 give ",12,40" and then
            // "12,40". "x" fails int.Parse and is skipped, and a null entry throws in ToString and
            // is skipped the same way.
            System.Collections.IEnumerator myEnumerator = typeIdsChanged.GetEnumerator();
            while (myEnumerator.MoveNext())
            {
                object li = myEnumerator.Current;
                try
                {
                    int nTypeId = int.Parse(li.ToString());
                    strTypeIds += ","; // this creates a string that prepends a comma ","
                    strTypeIds += Convert.ToString(nTypeId);
                }
                catch (System.Exception)
                {
                }
            }

            // Trim removes commas at both ends only, and an empty list stays an empty string.
            char[] charsToTrim = { ',' };
            // Remove leading and trailing commas
            strTypeIds = strTypeIds.Trim(charsToTrim); // trim off the leading comma

            Valraria.SharedUtilities.Calculation.UdfCalculation calc = new Valraria.SharedUtilities.Calculation.UdfCalculation();
            // One recalculation call covers all changed ids, together with the record key and the
            // triggering id.
            calc.CalculateForRecordAndUDFModification(ptableCalcFlag, strTypeIds, pobjKey, nTriggeringUDFId, m_sLoginString, m_pMaHost);
        }
    }
}
