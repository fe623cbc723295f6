/*
 * Writes, replaces and deletes user-defined field values on parent records through BridaTix COM
 * objects, and reads UDF setups and folder data for the setup pages. Insert and UpdateUdfValue
 * follow one path: check the parent key's object kind, split the key into a client ID and a
 * contact number, decode the field's category from its option-list variable, write the value, call
 * UpdateParentRecord, log a note, release the COM objects, and then recompute the formula UDFs
 * affected by the changed field. Most of the small public methods forward to a shared routine with
 * fixed numbers for the record type. The folder methods read all folder definition rows and then
 * follow parent links in memory to build paths or to carry inactivity down to child folders and
 * UDFs.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Xml.Schema;
using System.Security.Cryptography;

namespace Valraria.Data
{
    /// <summary>
    /// Provides methods for reading and updating UDFs.
    /// </summary>
    /// <remarks>
    /// Platforms: Windows.
    /// </remarks>
    public partial class UdfAccess : MxAbAccess
    {
        #region "Public Member Functions"

        #region UDF Updates

        /// <summary>
        /// Adds a UDF value to a record. Notes are logged if the bLogNote value is true.
        /// </summary>
        /// <param name="pField">A UDF MxField object with the UDF's key and value. Only the m_sValue, m_dValue, and m_iOptionListVariable variables are used. The m_sValue variable is used if the options list variable indicates that the UDF type is MX_UDF_ALPHA. The m_dValue variable is used if the options list variable indicates that the UDF type is MX_UDF_NUMERIC.</param>
        /// <param name="sParentKey">A valid key for a database object. Keys have the format of the string returned from a database object's ToString function. For example, an MxKey object's key looks like "IX021x000001". See "What is a Key?" for more information about keys.</param>
        /// <param name="bLogNote">True to log a note.</param>
        /// <param name="noteLogged">A string parameter passed by reference that returns the note's ID if a note is successfully logged.</param>
        public void Insert( MxField pField, string sParentKey, System.Boolean bLogNote,
                                ref string noteLogged, System.Boolean UnifiedNoteLogging)
        {
            // Writes a new value row for the parent and, only when bLogNote is true, sets
            // noteLogged to the ID returned by LogUDFNote; otherwise noteLogged is left as the
            // caller passed it. Unlike UpdateUdfValue, it always calls Insert and never tries
            // Update first. It does not read the stored value, so each note it logs has an empty
            // old value.
            BridaTix.IDetail pDetail;


            MxKey objKey = new MxKey(sParentKey);

            // Only keys for the thirteen object kinds tested here are accepted. Any other key
            // throws MxKeyTypeException before a COM object is created, so there is nothing to
            // release on that path.
            if (!objKey.IsForObject(AbEntry.KeyName) && !objKey.IsForObject(MxAbAccess.CompanyKeyName) && !objKey.IsForObject(MxAccess.IndividualKeyName)
                && !objKey.IsForObject(Opportunity.KeyName) && !objKey.IsForObject(Opportunity.SecondaryKeyName) && !objKey.IsForObject(MxAbAccess.ContactKeyName)
                && !objKey.IsForObject(Campaign.CampaignObjectName) && !objKey.IsForObject(MxAbAccess.LeadKeyName) && !objKey.IsForObject(MxAbAccess.SecondaryLeadKeyName)
                && !objKey.IsForObject(CSCase.KeyName) && !objKey.IsForObject(CSCase.SecondaryKeyName) && !objKey.IsForObject(LeadAction.KeyName) && !objKey.IsForObject(LeadAction.SecondaryKeyName))
                throw new MxKeyTypeException(sParentKey);

            // One detail object is created per call. The COMException handler and the normal end
            // of the method both clear and release it.
            pDetail = m_pMaHost.CreateObject(MaAccess.MACLSID_MaDetail, m_sLoginString) as BridaTix.IDetail;

            try
            {

                pDetail.Clear();
                // A contact key is used whole as the client ID, with contact number 0. Every other
                // accepted key is split into two parts, and the second part must convert to an int
                // or Convert.ToInt32 throws a FormatException.
                if (!objKey.IsForObject(MxAbAccess.ContactKeyName))
                {
                    pDetail.Client_Id = objKey.Value1;
                    pDetail.Contact_Number = Convert.ToInt32(objKey.Value2);
                }
                else
                {
                    pDetail.Client_Id = objKey.Value;
                    pDetail.Contact_Number = 0;
                }

                // Type_Id ties each written row to the UDF, using the field's option list ID. The
                // same value is later passed to the formula recalculation.
                pDetail.Type_Id = pField.m_iOptionListId;

                string sLongValue;
                // The option-list variable packs two values. Bits 8 to 12 give the category that
                // the switch tests, and the low 8 bits act as a limit flag for table fields. For
                // example, 0x0301 gives cat 3 and bits 1, and bits above 12 are ignored.
                int cat = ( pField.m_iOptionListVariable >> 8) & 0x1F;
                int bits = pField.m_iOptionListVariable & 0xFF;

                switch (cat)
                {

                //TABLE
                case (int)MxUdf.MX_UDF_TYPE.MxUdf_TYPE_TABLE:
                {
                    // Each selected option becomes a separate detail row. The client, contact and
                    // type columns set above stay on pDetail, so only Code_Id changes from one
                    // inserted row to the next.
                    MxTable tableField = pField as MxTable;

                    Option curr_option = null;
                    string sDisplayValue;

                    string sMergedValues = "";

                    bool oneInserted = false;

                    for (int i = 0; i < tableField.m_pItems.Count; i++)
                    {
                        // m_sFieldVal must hold an integer code, because Convert.ToInt32 is
                        // applied to it before the row is inserted.
                        curr_option = tableField.m_pItems[i];

                        //Set key
                        pDetail.Code_Id = Convert.ToInt32(curr_option.m_sFieldVal);

                        pDetail.Insert();
                        oneInserted = true;

                        sDisplayValue = curr_option.m_sDisplayVal;
                        sMergedValues += (sDisplayValue + ", ");

                        // A nonzero low byte limits the field to a single value. The loop stops
                        // after the first inserted option even when more are listed.
                        if (bits > 0)
                            break;
                    }
                    // TrimEnd takes a set of characters, so it removes every trailing comma and
                    // space, not only the last separator. For options A and B, "A, B, " becomes
                    // "A, B".
                    sMergedValues = sMergedValues.TrimEnd(", ".ToCharArray());

                    sLongValue = pField.m_sFieldName;

                    // The note is logged even when the item list is empty, with an empty new
                    // value. This category passes the detail's Style_Id, while the other
                    // categories pass -1.
                    LogNote(sParentKey, sLongValue, "", sMergedValues, pDetail.Type_Id, pDetail.Style_Id);

                    // This handles refresh of CHANGED / CREATED time attribute
                    if (oneInserted)
                        UpdateParentRecord(sParentKey);
                    
                    break;
                }
                //DATE
                case (int)MxUdf.MX_UDF_TYPE.MxUdf_TYPE_DATETIME :
                {
                    string sDateTemp = (pField as MxDateTime).Value;
        
                    //If the date string has '/' as its third character then the application needs it with the 
                    //'$' to be able to read the date properly
                    if(sDateTemp.IndexOf("/") == 2)
                    {
                        //For month day date like 03/10-03/16
                        if(sDateTemp.Length == 5 || sDateTemp.IndexOf("-") == 5)
                            sDateTemp = "$" + sDateTemp;
                    }

                    // The value is stored with the '$' prefix when one was added. Text shaped
                    // MM/DD gets the prefix. A full date with a year has '/' rather than '-' at
                    // index 5 and is longer than five characters, so it is stored unchanged.
                    pDetail.DateCol = sDateTemp;

                    //Insert date into MA
                    pDetail.Insert();

                    //Update time on parent
                    UpdateParentRecord(sParentKey);

                    // The note shows the value formatted for the object culture, not the stored
                    // text that may carry '$'.
                    sLongValue = (pField as MxDateTime).ToFriendlyString(m_oObjectCulture);
                    string strShortFromLong = pField.m_sFieldName;
                    LogNote(sParentKey, strShortFromLong, "", sLongValue, pDetail.Type_Id, -1);

                    break;
                }
                //DOUBLE
                case (int)MxUdf.MX_UDF_TYPE.MxUdf_TYPE_NUMERIC :
                {
                    double dNumTemp = (pField as MxDouble).m_dValue;
                    // The double is written without checks, and the note below formats the same
                    // value with the object culture.
                    pDetail.NumericCol = dNumTemp;

                    //Insert double into MA
                    pDetail.Insert();

                    //Update time on parent
                    UpdateParentRecord(sParentKey);

                    sLongValue = (pField as MxDouble).ToFriendlyString(m_oObjectCulture);
                    string strShortFromLong = pField.m_sFieldName;
                    LogNote(sParentKey, strShortFromLong, "", sLongValue, pDetail.Type_Id, -1); 

                    break;
                }
                case (int)MxUdf.MX_UDF_TYPE.MxUdf_TYPE_ALPHANUMERIC :
                {
                    // The string is written as given; no trimming or length check happens here.
                    string sAlphaTemp = (pField as MxString).m_sValue;
                    
                    //Update Alpha
                    pDetail.AlphaNumericCol = sAlphaTemp;

                    //Insert alpha into MA
                    pDetail.Insert();

                    //Update time on parent
                    UpdateParentRecord(sParentKey);

                    string strShortFromLong = pField.m_sFieldName;
                    // The note text for this category comes from pField.ToString(), while the date
                    // and numeric cases use ToFriendlyString with the object culture.
                    LogNote(sParentKey, strShortFromLong, "", pField.ToString(),
                        pDetail.Type_Id, -1);

                    break;
                }
                default :
                    // Any other category value throws MxMaAccessReadException before a row is
                    // written.
                    throw new MxMaAccessReadException("UDF field is not supported");
                } // switch(cat) 

                // LogUDFNote receives -1 here, while UpdateUdfValue passes the field's Type_Id.
                if (bLogNote)
                    noteLogged = LogUDFNote(-1, UnifiedNoteLogging);

            } // try
            catch (COMException exc)
            {
                // A COM failure during the writes ends here. The detail object is cleared and
                // released, and the error is rethrown as MxMaAccessComException with the COM
                // exception's full text. Because of this, the formula recalculation at the end of
                // the method is skipped.
                pDetail.Clear();
                ReleaseComObject(pDetail);

                throw new MxMaAccessComException(  exc.ToString()  );
            }

            // Cleanup comes before CalculateAffectedFormulaUDFsForOneUDFChange, so the COM object
            // is already released when that recalculation runs. The recalculation is keyed by the
            // parent key and the changed field's option list ID.
            pDetail.Clear();
            // Clean up
            ReleaseComObject(pDetail);

            // Check for trigger changes
            CalculateAffectedFormulaUDFsForOneUDFChange(sParentKey, pField.m_iOptionListId);


        }   // Insert()

        public void Insert(MxField pField, string sParentKey, System.Boolean bLogNote,
            ref string noteLogged)
        {
            // Keeps the noteLogged out parameter but always turns unified note logging off.
            Insert(pField, sParentKey, bLogNote, ref noteLogged, false);
        }

    // Insert()

    public void Insert( MxField pField, string sParentKey, System.Boolean bLogNote )
    {
        // Callers of this overload cannot see the note ID; the local variable receives it and it
        // is dropped.
        string noteLogged = "";
        Insert( pField, sParentKey, bLogNote, ref noteLogged, false);
    }   // Insert()

        
    public void Insert( MxField pField, string sParentKey)
    {
        // Always asks for a note, discards the note's ID, and turns unified note logging off.
        string noteLogged = "";
        Insert( pField, sParentKey, true, ref noteLogged, false);
    }   // Insert()

        /// <summary>
        /// Don't call this function from outside the assembly
        /// </summary>
        internal void UpdateUdfValue(MxField pField, string sParentKey, ref string noteLogged, System.Boolean UnifiedNoteLogging)
        {
            // Replaces the parent's value for one UDF. For table fields, all stored code rows are
            // deleted and the new codes inserted. Other categories try Update and fall back to
            // Insert when Update returns false. Each note records an old value and a new value,
            // and noteLogged is filled from LogUDFNote only when it arrives empty.
            BridaTix.IDetail pDetail;
            BridaTix.IUDFValuesTbl pValues;
            
            // A value whose friendly string is empty goes to Delete with bDelAllValues true.
            // Delete receives the same noteLogged reference, and a note ID it sets is kept because
            // the assignment after the switch only fills noteLogged while it is still empty.
            if ( pField != null && pField.ToFriendlyString(m_oObjectCulture).Length == 0)
            {
                this.Delete( pField, sParentKey, true, ref noteLogged, false);
            }
            MxKey objKey = new MxKey(sParentKey);

            // The same thirteen object kinds as in Insert are accepted. Any other key throws
            // before either COM object is created.
            if (!objKey.IsForObject(AbEntry.KeyName) && !objKey.IsForObject(MxAbAccess.CompanyKeyName) && !objKey.IsForObject(MxAccess.IndividualKeyName)
                && !objKey.IsForObject(Opportunity.KeyName) && !objKey.IsForObject(Opportunity.SecondaryKeyName) && !objKey.IsForObject(MxAbAccess.ContactKeyName)
                && !objKey.IsForObject(Campaign.CampaignObjectName) && !objKey.IsForObject(MxAbAccess.LeadKeyName) && !objKey.IsForObject(MxAbAccess.SecondaryLeadKeyName)
                && !objKey.IsForObject(CSCase.KeyName) && !objKey.IsForObject(CSCase.SecondaryKeyName) && !objKey.IsForObject(LeadAction.KeyName) && !objKey.IsForObject(LeadAction.SecondaryKeyName))
                throw new MxKeyTypeException(sParentKey);

            // pDetail carries single values and the note's type and style, and pValues carries the
            // rows of table fields. The default case, the COMException handler and the normal end
            // each release both objects.
            pDetail = m_pMaHost.CreateObject(MaAccess.MACLSID_MaDetail, m_sLoginString) as BridaTix.IDetail;
            pValues = m_pMaHost.CreateObject(MaAccess.MACLSID_MaUDFValuesTbl, m_sLoginString) as BridaTix.IUDFValuesTbl;

            try 
            {
            int iTypeId = pField.m_iOptionListId;
            
            string sClient_Id = null;
            int iContact_Num = 0;
            // Splits the key the same way as Insert: a contact key becomes the client ID with
            // contact number 0, and any other key yields two parts, the second converted to an
            // int.
            if (!objKey.IsForObject(MxAbAccess.ContactKeyName))
            {
                sClient_Id = objKey.Value1;
                iContact_Num = Convert.ToInt32(objKey.Value2);
            }
            else
                sClient_Id = objKey.Value;


            // The detail's key columns are set once here and are shared by every category below,
            // including the Update-or-Insert calls.
            pDetail.Clear();
            pDetail.Client_Id = sClient_Id;
            pDetail.Contact_Number = iContact_Num;
            pDetail.Type_Id = iTypeId;

            

            int iOptionVar = pField.m_iOptionListVariable;
            // The packing is the same as in Insert, so 0x0301 gives cat 3 and bits 1.
            int cat = (iOptionVar >> 8) & 0x1F;
            int bits = iOptionVar & 0xFF;
            // GetUdfDetailValue fills these three strings, and each category logs a different one
            // as the old value: the date case uses sLongValue, the numeric case sNewLongValue, and
            // the alphanumeric case sOldLongValue.
            string sLongValue = "", sOldLongValue = "", sNewLongValue = "";

            switch (cat)
            {

                //TABLE
                case (int)MxUdf.MX_UDF_TYPE.MxUdf_TYPE_TABLE:
                {
                    // The stored codes are captured before anything is deleted, so the note can
                    // compare the old codes with the new ones.
                    ArrayList pCurrentCodes = ReadTableValues(sClient_Id, iContact_Num, iTypeId);
                    
                    MxTable tableField = pField as MxTable;

                    ArrayList pNewCodes = new ArrayList();

                    Option curr_option = null;
                    bool bOneInserted = false;

                    // Only the codes are collected in this loop; no row is touched until every
                    // code has been converted.
                    for (int i = 0; i < tableField.m_pItems.Count; i++)
                    {
                        curr_option = tableField.m_pItems[i];

                        //Set key
                        int iCodeId = Convert.ToInt32(curr_option.m_sFieldVal);

                        // Each code passes through Convert.ToInt32 and back to text, so a
                        // non-numeric m_sFieldVal fails here, before any stored row is deleted.
                        pNewCodes.Add( Convert.ToString(iCodeId) );


                        // As in Insert, a nonzero low byte keeps only the first listed option.
                        if (bits > 0)
                            break;
                    }

                    //Clear sql values
                    pValues.Clear();
                    // Rows matched by Select for this client, contact and type are deleted one by
                    // one, moving on with GetNext until it returns false. When Select finds
                    // nothing, no row is deleted.
                    pValues.Client_Id = sClient_Id;
                    pValues.Contact_Number = iContact_Num;
                    pValues.Type_Id = iTypeId;

                    if (pValues.Select(0))
                    {
                        do 
                        {
                            pValues.Delete();
                
                        } while (pValues.GetNext());
                    }

                    //Clear sql values
                    pValues.Clear();
                    // The key columns are set again after the second Clear, and Code_Id is then
                    // the only column that changes for each inserted code.
                    pValues.Client_Id = sClient_Id;
                    pValues.Contact_Number = iContact_Num;
                    pValues.Type_Id = iTypeId;

                    // With an empty item list nothing is inserted, so the UDF ends with no codes.
                    // UpdateParentRecord is then skipped, although a note is still logged.
                    for(int i = 0; i < pNewCodes.Count; i++)
                    {
                        //Set key
                        pValues.Code_Id = Convert.ToInt32(pNewCodes[i]);

                        pValues.Insert();
                        bOneInserted = true;
                    }

                    // The final codes are read back from storage instead of taken from pNewCodes,
                    // so the note reflects what ReadTableValues returns after the writes.
                    ArrayList pFinalCodes = ReadTableValues(sClient_Id, iContact_Num, iTypeId);

                    //Check if only one code per list before sending values to MA
                    //if so it is possible that there already existed 3 values and
                    //we clear them all before inserting the new one. A note containing all
                    //the listValues in one would then be logged.
                    //Therefore if only one code remains, specifically one we
                    //inserted we log only that value.
                    if (pCurrentCodes.Count == 1 && pFinalCodes.Count == 1)
                    {
                        string strShortFromLong = pField.m_sFieldName;
                        LogNote(sParentKey, strShortFromLong, pCurrentCodes[0].ToString(),
                            pFinalCodes[0].ToString(), pDetail.Type_Id, pDetail.Style_Id);
                    }
                    else
                    {
                        string sMergedOldValue = "";
                        // Both merged strings start empty. With old codes 5 and 7 and new code 9,
                        // the counts are 2 and 1, so this branch runs and the note gets "5, 7" as
                        // the old value and "9" as the new value. With no old codes, the old side
                        // stays empty.
                        string sMergedNewValue = sMergedOldValue;
                    
                        IEnumerator olditem = pCurrentCodes.GetEnumerator();
                        IEnumerator newitem = pFinalCodes.GetEnumerator();

                        while(olditem.MoveNext())
                        {
                            sMergedOldValue += (olditem.Current.ToString() + ", ");
                        }   
                        while(newitem.MoveNext())
                        {
                            sMergedNewValue += (newitem.Current.ToString() + ", ");
                        }  

                        // As in Insert, TrimEnd removes every trailing comma and space character,
                        // not only the final separator.
                        sMergedOldValue = sMergedOldValue.TrimEnd(", ".ToCharArray());
                        sMergedNewValue = sMergedNewValue.TrimEnd(", ".ToCharArray());

                        sLongValue = pField.m_sFieldName;

                        LogNote(sParentKey, sLongValue, sMergedOldValue, sMergedNewValue, pDetail.Type_Id, pDetail.Style_Id);
                    }

                    // This handles refresh of CHANGED / CREATED time attribute
                    if (bOneInserted)
                        UpdateParentRecord(sParentKey);

                    break;
                }

                //DATE
                case (int)MxUdf.MX_UDF_TYPE.MxUdf_TYPE_DATETIME:
                {
                    int iTypeTemp = pField.m_iOptionListId;
                    // GetUdfDetailValue is called before the new value is written, using the same
                    // client, contact and type as the write.
                    GetUdfDetailValue(sClient_Id, iContact_Num, iTypeTemp, ref sOldLongValue, ref sNewLongValue, ref sLongValue, m_oObjectCulture);

                    string sDateTemp = (pField as MxDateTime).Value;

                    //If the date string has '/' as its third character then the application needs it with the 
                    //'$' to be able to read the date properly
                    if (sDateTemp.IndexOf("/") == 2)
                    {
                        //For month day date like 03/10-03/16
                        if (sDateTemp.Length == 5 || sDateTemp.IndexOf("-") == 5)
                            sDateTemp = "$" + sDateTemp;
                    }

                    pDetail.DateCol = sDateTemp;
                    // When Update returns false, the value is inserted instead, so one call
                    // handles both a first value and a change to an existing one.
                    if(!pDetail.Update())
                        pDetail.Insert();

                    //Update time on parent
                    UpdateParentRecord(sParentKey);

                    // The '$' marker is removed before parsing. DateTime.TryParse uses the current
                    // thread culture, and a year-less "03/10" gets the current year.
                    DateTime d;
                    bool bIsDate = DateTime.TryParse(sDateTemp.TrimStart('$'), out d);

                    // Month-day values are written to the note in the culture's month-day pattern,
                    // and full dates in its short date pattern. A value that is no single date, a
                    // month-day range such as 03/10-03/16 or an emptied date, is written as it is.
                    string newValue = sDateTemp.TrimStart('$');
                    if (bIsDate && sDateTemp.StartsWith("$"))
                    {
                        newValue = d.ToString(m_oObjectCulture.DateTimeFormat.MonthDayPattern);
                    }
                    else if (bIsDate)
                    {
                        newValue = d.ToString(m_oObjectCulture.DateTimeFormat.ShortDatePattern);
                    }

                    string strShortFromLong = pField.m_sFieldName;
                    // The old side of this note is sLongValue from GetUdfDetailValue, and the new
                    // side is the culture-formatted text built above.
                    LogNote(sParentKey, strShortFromLong, sLongValue,
                            newValue, pDetail.Type_Id, -1);


                    break;
                }
                //DOUBLE
                case (int)MxUdf.MX_UDF_TYPE.MxUdf_TYPE_NUMERIC:
                {
                    int iTypeTemp = pField.m_iOptionListId;
                    // The stored value is read before the write, in the same way as the date case.
                    GetUdfDetailValue(sClient_Id, iContact_Num, iTypeTemp, ref sOldLongValue, ref sNewLongValue, ref sLongValue, m_oObjectCulture);

                    double dNumTemp= (pField as MxDouble).m_dValue;
                    // The double is written without checks, and Update is tried first, then
                    // Insert.
                    pDetail.NumericCol = dNumTemp;
                    
                    //Update double into MA
                    if(!pDetail.Update())
                        pDetail.Insert();

                    //Update time on parent
                    UpdateParentRecord(sParentKey);
                    // The new side of the note is formatted with the object culture, and the old
                    // side is sNewLongValue as filled by GetUdfDetailValue.
                    string newValue = (pField as MxDouble).ToFriendlyString(m_oObjectCulture);
                    string strShortFromLong = pField.m_sFieldName;
                    LogNote(sParentKey, strShortFromLong, sNewLongValue,
                            newValue , pDetail.Type_Id, -1);

                    break;
                }
                case (int)MxUdf.MX_UDF_TYPE.MxUdf_TYPE_ALPHANUMERIC:
                {
                    int iTypeTemp = pField.m_iOptionListId;
                    // The stored value is read before the write, in the same way as the other
                    // scalar cases.
                    GetUdfDetailValue(sClient_Id, iContact_Num, iTypeTemp, ref sOldLongValue, ref sNewLongValue, ref sLongValue, m_oObjectCulture);

                    string sAlphaTemp = (pField as MxString).m_sValue;
                    
                    //Update Alpha
                    pDetail.AlphaNumericCol = sAlphaTemp;
                    // When Update returns false, a new row is inserted with the same key columns.
                    if(!pDetail.Update())
                        pDetail.Insert();

                    //Update time on parent
                    UpdateParentRecord(sParentKey);

                    string strShortFromLong = pField.m_sFieldName;
                    // The old side of this note is sOldLongValue, and the new side is
                    // pField.ToString().
                    LogNote(sParentKey, strShortFromLong, sOldLongValue,
                        pField.ToString(), pDetail.Type_Id, -1);

                    break;
                }
                default :
                {
                    // Both objects are released here because MxMaAccessReadException is not a
                    // COMException, so the handler below does not run for it.
                    pDetail.Clear();
                    ReleaseComObject(pDetail);
                    ReleaseComObject(pValues);
                    throw new MxMaAccessReadException("UDF field is not supported");
                }
            } // switch(cat)

                // The field's Type_Id is passed to LogUDFNote. If noteLogged already holds an ID,
                // from the caller or from the Delete step above, it is kept and noteId is dropped.
                string noteId = LogUDFNote(pDetail.Type_Id, UnifiedNoteLogging);
                if (string.IsNullOrEmpty(noteLogged))
                    noteLogged = noteId;
                
            } // try
            catch (COMException exc)
            {
                // On a COM failure, both objects are released and the error is rethrown as
                // MxMaAccessComException, so the formula recalculation at the end of the method is
                // skipped.
                pDetail.Clear();
                ReleaseComObject(pDetail);
                ReleaseComObject(pValues);

                throw new MxMaAccessComException(  exc.ToString()  );
            }

            // Both COM objects are released before CalculateAffectedFormulaUDFsForOneUDFChange
            // runs for the parent and the changed field.
            pDetail.Clear();
            // Clean up
            ReleaseComObject(pDetail);
            ReleaseComObject(pValues);

            // Check for trigger changes
            CalculateAffectedFormulaUDFsForOneUDFChange(sParentKey, pField.m_iOptionListId);
        }   // update

        public void Update( MxField pField, MxAbObject parentEntry)
        {
            // logged starts as null, so the IsNullOrEmpty check below tells whether UpdateUdfValue
            // produced a note ID.
            string logged = null;
            bool unifiedNoteLoggingEnabled = false;
            {
                // Unified note logging is read from the parent only when its runtime type is
                // exactly Opportunity or CSCase. A derived type, or any other parent, runs with it
                // off.
                if (parentEntry.GetType() == typeof(Opportunity))
                    unifiedNoteLoggingEnabled = ((Opportunity) parentEntry).UnifiedNoteLogging;
                else if (parentEntry.GetType() == typeof(CSCase))
                    unifiedNoteLoggingEnabled = ((CSCase)parentEntry).UnifiedNoteLogging;
            }

            UpdateUdfValue(pField, parentEntry.m_key.ToString(), ref logged, unifiedNoteLoggingEnabled);
            // A produced note ID is recorded on the parent: the field's option list ID goes into
            // the changed-field list, and the ID is appended to the notes to log. A parent of any
            // other type records nothing.
            if (!string.IsNullOrEmpty(logged))
            {
                if (parentEntry.GetType() == typeof(Opportunity))
                {
                    Opportunity opp = (Opportunity)parentEntry;
                    opp.m_ChangedFieldIdList.Add(pField.m_iOptionListId);
                    opp.m_NotesToBeLogged.Append(logged);

                    // The logged-in user is read on every call. The ID goes into
                    // m_NoteTextLogInsert only when unified logging is on for the opportunity and
                    // the user's OpportunitiesToNote setting is true.
                    User currLoggedInUser = GetLoggedInUser(m_sLoginString);
                    if (opp.UnifiedNoteLogging && currLoggedInUser.Logging.OpportunitiesToNote.Value && logged.Length > 0)
                        opp.m_NoteTextLogInsert.Append(logged);
                }
                else if (parentEntry.GetType() == typeof(CSCase)) 
                {
                    CSCase csCase = (CSCase)parentEntry;
                    csCase.m_ChangedFieldIdList.Add(pField.m_iOptionListId);
                    csCase.m_NotesToBeLogged.Append(logged);

                    User currLoggedInUser = GetLoggedInUser(m_sLoginString);
                    // This mirrors the opportunity branch, using the user's CSCaseToNote setting.
                    if (csCase.UnifiedNoteLogging && currLoggedInUser.Logging.CSCaseToNote.Value && logged.Length > 0)
                        csCase.m_NoteTextLogInsert.Append(logged);
                    
                   
                }
            }
        }


        public void Update( MxField pField, string sParentKey)
        {
            string noteLogged = "";
            // Unified note logging is off, and the note ID is discarded.
            UpdateUdfValue(pField, sParentKey, ref noteLogged, false);
        }   // update

        /// <summary>
        /// Deletes a UDF value from a specified record.
        /// </summary>
        /// <param name="pField">A UDF MxField object with the UDF's key. Only the MxField's m_sFieldKey variable is used as the UDF's key value. </param>
        /// <param name="sParentKey">A valid key for a database object. Keys have the format of the string returned from a database object's ToString function. For example, an MxKey object's key looks like "IX021x000001". See "What is a Key?" for more information about keys.</param>
        /// <param name="bDelAllValues">Not used.</param>
        /// <param name="noteLogged">A string value passed by reference that returns the note's ID, if a note is logged.</param>
        public void Delete( MxField pField, String sParentKey,
            System.Boolean bDelAllValues, ref String noteLogged )
        {
            // Forwards to the five-argument Delete with false as the last argument.
            Delete(pField, sParentKey, bDelAllValues, ref noteLogged, false);
        }   // delete


        public void Delete( MxField pField, String sParentKey, System.Boolean bDelAllValues )
        {
            string noteLogged = "";
            // The note ID is discarded, and the last argument is false.
            Delete(pField, sParentKey, bDelAllValues, ref noteLogged, false);
        }   // delete

        public void Delete( MxField pField, string sParentKey )
        {
            string noteLogged = "";
            // Always passes true for bDelAllValues and discards the note ID.
            Delete(pField, sParentKey, true, ref noteLogged, false);
        }   // delete

        #endregion exported UDF update methods


        #region Read One Udf Setup on Maintain UDF Setup page

        public UdfSetup ReadAbEntryNoteCategoryUdfSetup()
        {
            // Each reader in this region forwards a fixed pair of numbers to ReadUdfSetup and
            // returns its result unchanged.
            return ReadUdfSetup(1, 60020);
        }

        public UdfSetup ReadAbEntryDocumentCategoryUdfSetup()
        {
            return ReadUdfSetup(1, 60046);
        }

        public UdfSetup ReadAbEntryCategoryUdfSetup()
        {
            return ReadUdfSetup(1, 60030);
        }

        public UdfSetup ReadAbEntryDoNotSolicitByUdfSetup()
        {
            return ReadUdfSetup(1, 60031);
        }

        public UdfSetup ReadAbEntryMaxExchangeDistributionUdfSetup()
        {
            return ReadUdfSetup(1, 59900);
        }

        public UdfSetup ReadOpportunityNoteCategoryUdfSetup()
        {
            return ReadUdfSetup(2, 60042);
        }

        public UdfSetup ReadOpportunityDocumentCategoryUdfSetup()
        {
            return ReadUdfSetup(2, 60048);
        }

        public UdfSetup ReadOpportunityProductUdfSetup()
        {
            // The product readers for opportunity, appointment and CS case all pass 3 and 60028,
            // so they return the same setup.
            return ReadUdfSetup(3, 60028);
        }

        public UdfSetup ReadOpportunityCategoryUdfSetup()
        {
            // The category readers for opportunity, appointment and CS case all pass 3 and 60025,
            // so they return the same setup.
            return ReadUdfSetup(3, 60025);
        }

        public UdfSetup ReadOpportunityConfidenceRatingUdfSetup()
        {
            return ReadUdfSetup(2, 60045);
        }

        public UdfSetup ReadAppointmentProductUdfSetup()
        {
            return ReadUdfSetup(3, 60028);
        }

        public UdfSetup ReadAppointmentCategoryUdfSetup()
        {
            return ReadUdfSetup(3, 60025);
        }


        public UdfSetup ReadActivitySubjectUdfSetup()
        {
            return ReadUdfSetup(8, 60004);
        }

        public UdfSetup ReadActivityPriorityUdfSetup()
        {
            return ReadUdfSetup(8, 60015);
        }

        public UdfSetup ReadCSCaseStatusUdfSetup()
        {
            return ReadUdfSetup(3, 60041);
        }

        public UdfSetup ReadCSCaseProductUdfSetup()
        {
            return ReadUdfSetup(3, 60028);
        }

        public UdfSetup ReadCSCaseCategoryUdfSetup()
        {
            return ReadUdfSetup(3, 60025);
        }

        public UdfSetup ReadCSCaseBillingTypeUdfSetup()
        {
            return ReadUdfSetup(3, 60027);
        }

        public UdfSetup ReadCSCaseSubjectUdfSetup()
        {
            return ReadUdfSetup(3, 60026);
        }

        public UdfSetup ReadCSCaseOriginUdfSetup()
        {
            return ReadUdfSetup(3, 60024);
        }

        public UdfSetup ReadCSCaseQueueUdfSetup()
        {
            return ReadUdfSetup(3, 60029);
        }

        public UdfSetup ReadCSCaseReasonUdfSetup()
        {
            return ReadUdfSetup(3, 60023);
        }

        public UdfSetup ReadCSCaseTypeUdfSetup()
        {
            return ReadUdfSetup(3, 60022);
        }

        public UdfSetup ReadCSCaseNoteCategoryUdfSetup()
        {
            return ReadUdfSetup(3, 60021);
        }

        public UdfSetup ReadCSCaseDocumentCategoryUdfSetup()
        {
            return ReadUdfSetup(3, 60047);
        }

        public UdfSetup ReadCampaignNoteCategoryUdfSetup()
        {
            return ReadUdfSetup(4, 60043);
        }

        public UdfSetup ReadCampaignDocumentCategoryUdfSetup()
        {
            return ReadUdfSetup(4, 60049);
        }

        public UdfSetup ReadCompanyLibraryDocumentCategoryUdfSetup()
        {
            return ReadUdfSetup(6, 60050);
        }

        public UdfSetup ReadEmailOptInTypeUdfSetup()
        {
            return ReadUdfSetup(1, 60058);
        }

        public UdfSetup ReadEmailTypeUdfSetup()
        {
            return ReadUdfSetup(1, 60057);
        }

        #endregion Read One Udf Setup on Maintain UDF Setup page -- methods

        #region Read Udf Setup List on Maintain UDF Setup page

        public UdfSetupList ReadAbEntryUdfSetupList()
        {
            string noSearchString = "";
            // Each group of three overloads passes its own fixed first number. The parameterless
            // overload sends an empty search string, and both shorter overloads send false for
            // includeTableItems.
            return ReadUdfSetupList(1, noSearchString, false);
        }

        public UdfSetupList ReadAbEntryUdfSetupList(string searchString)
        {
            return ReadUdfSetupList(1, searchString, false);
        }

        public UdfSetupList ReadAbEntryUdfSetupList(string searchString, bool includeTableItems)
        {
            return ReadUdfSetupList(1, searchString, includeTableItems);
        }


        public UdfSetupList ReadOpportunityUdfSetupList()
        {
            string noSearchString = "";
            return ReadUdfSetupList(2, noSearchString, false);
        }

        public UdfSetupList ReadOpportunityUdfSetupList(string searchString)
        {
            return ReadUdfSetupList(2, searchString, false);
        }

        public UdfSetupList ReadOpportunityUdfSetupList(string searchString, bool includeTableItems)
        {
            return ReadUdfSetupList(2, searchString, includeTableItems);
        }

        public UdfSetupList ReadCSCaseUdfSetupList()
        {
            string noSearchString = "";
            return ReadUdfSetupList(3, noSearchString, false);
        }

        public UdfSetupList ReadCSCaseUdfSetupList(string searchString)
        {
            return ReadUdfSetupList(3, searchString, false);
        }

        public UdfSetupList ReadCSCaseUdfSetupList(string searchString, bool includeTableItems)
        {
            return ReadUdfSetupList(3, searchString, includeTableItems);
        }

        public UdfSetupList ReadCampaignUdfSetupList()
        {
            string noSearchString = "";
            return ReadUdfSetupList(4, noSearchString, false);
        }

        public UdfSetupList ReadCampaignUdfSetupList(string searchString)
        {
            return ReadUdfSetupList(4, searchString, false);
        }

        public UdfSetupList ReadCampaignUdfSetupList(string searchString, bool includeTableItems)
        {
            return ReadUdfSetupList(4, searchString, includeTableItems);
        }


        public UdfSetupList ReadUserUdfSetupList()
        {
            string noSearchString = "";
            return ReadUdfSetupList(5, noSearchString, false);
        }

        public UdfSetupList ReadUserUdfSetupList(string searchString)
        {
            return ReadUdfSetupList(5, searchString, false);
        }

        public UdfSetupList ReadUserUdfSetupList(string searchString, bool includeTableItems)
        {
            return ReadUdfSetupList(5, searchString, includeTableItems);
        }



        public UdfSetupList ReadCustomUdfSetupList()
        {
            string noSearchString = "";
            return ReadUdfSetupList(7, noSearchString, false);
        }

        public UdfSetupList ReadCustomUdfSetupList(string searchString)
        {
            return ReadUdfSetupList(7, searchString, false);
        }

        public UdfSetupList ReadCustomUdfSetupList(string searchString, bool includeTableItems)
        {
            return ReadUdfSetupList(7, searchString, includeTableItems);
        }

        public UdfSetupList ReadAbEntryAndLeadUdfSetupList()
        {
            string noSearchString = "";
            return ReadUdfSetupList(9, noSearchString, false);
        }

        public UdfSetupList ReadAbEntryAndLeadUdfSetupList(string searchString)
        {
            return ReadUdfSetupList(9, searchString, false);
        }

        public UdfSetupList ReadAbEntryAndLeadUdfSetupList(string searchString, bool includeTableItems)
        {
            return ReadUdfSetupList(9, searchString, includeTableItems);
        }

        #endregion Read Udf Setup List on Maintain UDF Setup page

        #region Udf Setup Folder Methods Used by Maintain UDF Setup page

        public string ReadUdfSetupParentFolderPath(UdfSetup udfSetup, bool getParent, ref bool anyParentInactive)
        {
            bool boolRef = false;
            string noPath = "[root folder]";
            string path = noPath;
            // Uses the parent folder's key, or the setup's own key when getParent is false. When
            // that key is empty, the method returns "[root folder]" and sets anyParentInactive to
            // false.
            string key = udfSetup.ParentFolder.m_sValue;
            if (getParent == false)
            {
                key = udfSetup.m_key.ToString();
            }

            if (key.Length > 0)
            {
                UdfSetupList folderList = new UdfSetupList();

                // All rows with Table_Id 1 and Style_Id 1024 are read, and only those for which
                // SetFromUdfDefTable returns true are kept as folders.
                BridaTix.IUDFDefsTbl pIUDFDefsTbl = m_pMaHost.CreateObject(MaAccess.MACLSID_MaUDFDefsTbl, m_sLoginString) as BridaTix.IUDFDefsTbl;

                pIUDFDefsTbl.Clear();
                pIUDFDefsTbl.Table_Id = 1;
                pIUDFDefsTbl.Style_Id = 1024;

                if (pIUDFDefsTbl.Select(0))
                {
                    do
                    {
                        UdfSetupFolder folder = new UdfSetupFolder();
                        bool folderTypeMatch = folder.SetFromUdfDefTable(pIUDFDefsTbl);
                        if (folderTypeMatch)
                        {
                            folderList.Add(folder);
                        }
                    } while (pIUDFDefsTbl.GetNext());

                    // EndSelect closes the selection before the object is cleared and released.
                    pIUDFDefsTbl.EndSelect();
                }

                pIUDFDefsTbl.Clear();
                ReleaseComObject(pIUDFDefsTbl);

                // AppendParentPathRecursively builds the path from folderList starting at key and
                // sets boolRef. anyParentInactive is then assigned on every call, which overwrites
                // the caller's value.
                path = AppendParentPathRecursively(folderList, key, ref boolRef);

            }
            anyParentInactive = boolRef;
            return path;
        }

        public string ReadUdfSetupParentFolderPath(UdfSetup udfSetup, bool getParent)
        {
            bool boolRef = false;
            // The inactivity flag is computed but discarded.
            return ReadUdfSetupParentFolderPath(udfSetup, getParent, ref boolRef);
        }

        public void UdfSetupCloneAbEntryFolderContents(string udfSetupFolderKey, string udfSetupFolderToCloneKey)
        {
            // The target folder key is passed first and the folder to clone second, after the
            // fixed number for the record type; the other clone methods differ only in that
            // number.
            CopyAutoDef(1, udfSetupFolderKey, udfSetupFolderToCloneKey);
        }

        public void UdfSetupCloneOpportunityFolderContents(string udfSetupFolderKey, string udfSetupFolderToCloneKey)
        {
            CopyAutoDef(2, udfSetupFolderKey, udfSetupFolderToCloneKey);
        }

        public void UdfSetupCloneCSCaseFolderContents(string udfSetupFolderKey, string udfSetupFolderToCloneKey)
        {
            CopyAutoDef(3, udfSetupFolderKey, udfSetupFolderToCloneKey);
        }

        public void UdfSetupCloneCampaignFolderContents(string udfSetupFolderKey, string udfSetupFolderToCloneKey)
        {
            CopyAutoDef(4, udfSetupFolderKey, udfSetupFolderToCloneKey);
        }

        public void UdfSetupCloneUserFolderContents(string udfSetupFolderKey, string udfSetupFolderToCloneKey)
        {
            CopyAutoDef(5, udfSetupFolderKey, udfSetupFolderToCloneKey);
        }

        public void UdfSetupCloneCustomFolderContents(string udfSetupFolderKey, string udfSetupFolderToCloneKey)
        {
            CopyAutoDef(7, udfSetupFolderKey, udfSetupFolderToCloneKey);
        }

        public void UdfSetupCloneAbEntryAndLeadFolderContents(string udfSetupFolderKey, string udfSetupFolderToCloneKey)
        {
            CopyAutoDef(9, udfSetupFolderKey, udfSetupFolderToCloneKey);
        }


        #endregion Udf Setup Folder Methods Used by Maintain UDF Setup page


        #region Udf Setup Folder Name Naming Conflict Methods used by Maintain UDF Setup page

        public bool IsAbEntryUdfSetupNameTakenInFolder(string folderKey, string name, string ignoreKey)
        {
            // ignoreKey is passed through unchanged; each checker below differs only in the fixed
            // first number.
            return NameAlreadyTakenInFolder(1, folderKey, name, ignoreKey);
        }

        public bool IsOpportunityUdfSetupNameTakenInFolder(string folderKey, string name, string ignoreKey)
        {
            return NameAlreadyTakenInFolder(2, folderKey, name, ignoreKey);
        }

        public bool IsCSCaseUdfSetupNameTakenInFolder(string folderKey, string name, string ignoreKey)
        {
            return NameAlreadyTakenInFolder(3, folderKey, name, ignoreKey);
        }

        public bool IsCampaignUdfSetupNameTakenInFolder(string folderKey, string name, string ignoreKey)
        {
            return NameAlreadyTakenInFolder(4, folderKey, name, ignoreKey);
        }

        public bool IsUserUdfSetupNameTakenInFolder(string folderKey, string name, string ignoreKey)
        {
            return NameAlreadyTakenInFolder(5, folderKey, name, ignoreKey);
        }

        public bool IsCustomUdfSetupNameTakenInFolder(string folderKey, string name, string ignoreKey)
        {
            return NameAlreadyTakenInFolder(7, folderKey, name, ignoreKey);
        }

        public bool IsAbEntryAndLeadUdfSetupNameTakenInFolder(string folderKey, string name, string ignoreKey)
        {
            return NameAlreadyTakenInFolder(9, folderKey, name, ignoreKey);
        }

        #endregion Udf Setup Folder Name Naming Conflict Methods used by Maintain UDF Setup page

        #region Udf Setup Folder Inactivity Methods for Use by Maintain UDF Setup page

        public UdfDefinitionList ReadInactiveFolders()
        {
            UdfDefinitionList inactiveFolders;
            BridaTix.IDetailDefs pDefinition;
            
            // The address book's customized labels are read once and passed to every folder record
            // that is read below.
            NameValueCollection companySettings = MxAbObject.GetCustomizedSharedStrings(MxAbObject.GetAddressBookKeyFromConnectionId(m_pMaHost, m_sLoginString), m_sUserCode);

            // Despite the method's name, the list returned holds every folder row, not only
            // inactive ones. A folder's m_bInactive becomes true when it is inactive itself or
            // when an ancestor found within ten parent links is inactive.
            inactiveFolders = new UdfDefinitionList();

            //Select Folders
            pDefinition = m_pMaHost.CreateObject(MaAccess.MACLSID_MaDetailDefs, m_sLoginString) as BridaTix.IDetailDefs;
            // Folder rows are selected with the same Table_Id and Style_Id as in
            // ReadUdfSetupParentFolderPath, and each row is built with the address book settings
            // read above.
            pDefinition.Clear();
            pDefinition.Table_Id = 1;
            pDefinition.Style_Id = 1024;
            if (pDefinition.Select(0))
            {
                do
                {
                    UdfDefinition folder = new UdfDefinition();
                    folder.SetValuesUdfDef(pDefinition,  companySettings);
                    inactiveFolders.Add(folder);
                } while (pDefinition.GetNext());
                pDefinition.EndSelect();
            }
            pDefinition.Clear();
            ReleaseComObject(pDefinition);

            // Each folder's parent chain is followed in memory. For example, folder A with type 5
            // and code 3 leads to folder B with type 3 and code 0. If B is inactive, A is marked
            // inactive after one step, and the zero code then ends A's walk.
            int j = 0;
            //Find whether parents are inactive
            while (j < inactiveFolders.Count)
            {
                int codeId = inactiveFolders[j].m_iCodeId;
                // The depth cap means ancestors more than ten links up are never checked, and it
                // also ends the walk when parent links form a loop.
                int depth = 10;
                if (codeId != 0)
                {
                    while (depth > 0)
                    {
                        for (int i = 0; i < inactiveFolders.Count; i++)
                        {
                            UdfDefinition folder2 = inactiveFolders[i];
                            // A parent is found by matching the current codeId against a folder's
                            // m_iTypeId, and that folder's m_iCodeId becomes the next link. If no
                            // folder matches, codeId does not change and the search repeats until
                            // depth reaches zero.
                            if (codeId == folder2.m_iTypeId)
                            {
                                codeId = inactiveFolders[i].m_iCodeId;
                                // This only sets the flag: an inactive ancestor marks the folder,
                                // but an active ancestor never clears it.
                                if (inactiveFolders[i].m_bInactive)
                                    inactiveFolders[j].m_bInactive = true;
                                break;
                            }
                        }
                        depth--;
                        // A code of 0 marks a folder with no parent, so the walk stops there.
                        if (codeId == 0)
                            break;
                    }
                }
                j = j + 1;
                if (j >= inactiveFolders.Count)
                    break;
                
            }
            return inactiveFolders;
        }

        public void PropagateInactiveFolders(UdfDefinitionList baseUdfList)
        {
            //Get list of all inactive folders in database.
            UdfDefinitionList foldersList = ReadInactiveFolders();
            

            // Folders are read again from storage on every call. For each inactive folder,
            // including one marked only because of an ancestor, every UDF in baseUdfList whose
            // m_iCodeId equals the folder's m_iTypeId gets m_bInactiveFolder set to true. For
            // example, an inactive folder with type 12 marks each UDF with code 12. Flags are only
            // set and never cleared.
            for (int i = 0; i < foldersList.Count; i++)
            {
                if (foldersList[i].m_bInactive)
                {
                    int codeId = foldersList[i].m_iTypeId;
                    for (int j = 0; j < baseUdfList.Count; j++)
                    {
                        if (codeId == baseUdfList[j].m_iCodeId)
                            baseUdfList[j].m_bInactiveFolder = true;
                    }
                }
            }
        }


        #endregion Udf Setup Folder Inactivity Methods for Use by Maintain UDF Setup page

        #endregion "Public Member Functions"
    }   
        // class UdfAccess
}  // namespace
