/*
 * Reads and writes user-defined field (UDF) setup data through table objects that m_pMaHost
 * creates with m_sLoginString: descriptions, dependencies between table items, per-user default
 * values, field references and mandatory formulas. Most methods parse an MxKey, check which object
 * kind it names, and turn its Value, Value1 or Value2 parts into numeric type and code ids. They
 * then set those ids on a freshly created table object, select, read or write, and clear and
 * release it with MxAccess.ReleaseComObject. Formula work, including recalculation after a UDF
 * change, goes to UdfCalculation, with m_pMaHost cast to IMaHost.
 */
using System;
using System.Collections;
using System.Data;
using BridaTix;
using OpenMcdf;
using Valraria.SharedUtilities;
using maxCommon;
using Valraria.SharedUtilities.Calculation;
using System.Web;
using System.Runtime.InteropServices;

namespace Valraria.Data
{
    public partial class UdfAccess : MxAbAccess
    {
        #region udfs

        /// <summary>
        /// Maps the parent key's object kind to the table whose formula UDFs must be recalculated
        /// after the UDF of type typeIdChanged changes. Address book entries, opportunities and
        /// cases map to their own tables. Campaign, campaign server, campaign batch and CONST_User1
        /// keys all map to TABLE_CAMPAIGN and also carry an object type id in Value2. Any other key
        /// kind returns without doing anything.
        /// </summary>
        public void CalculateAffectedFormulaUDFsForOneUDFChange(string parentKey, int typeIdChanged)
        {
            //NOTE for performance reasons, we are assuming Accmgr and checking for access rights is done by the calling code
            int objectTypeID = 0;
            // Set only on the campaign-table branches, where Value2 must also be read as the
            // object type id.
            bool parseObjectType = false;
            MxKey mxKey = new MxKey(parentKey);
            TableID tableId;
            if (mxKey.IsForObject(GeneralLib.CONST_AbEntry))
            {
                tableId = TableID.TABLE_AB_ENTRY;
            }
            else
            {
                if (mxKey.IsForObject(GeneralLib.CONST_Opportunity))
                {
                    tableId = TableID.TABLE_OPPORTUNITY;
                }
                else
                {
                    if (mxKey.IsForObject(GeneralLib.CONST_CSCase))
                    {
                        tableId = TableID.TABLE_CSCASE;
                    }
                    else
                    {
                        if (mxKey.IsForObject(GeneralLib.CONST_Campaign) || mxKey.IsForObject(GeneralLib.CONST_CampaignServers) || mxKey.IsForObject(GeneralLib.CONST_CampaignBatches))
                        {
                            tableId = TableID.TABLE_CAMPAIGN;
                            parseObjectType = true;
                        }
                        else
                        {
                            if (mxKey.IsForObject(GeneralLib.CONST_User1))
                            {
                                tableId = TableID.TABLE_CAMPAIGN;
                                parseObjectType = true;
                            }
                            else
                            {
                                return;
                            }
                        }
                    }
                }
            }
            // Value1 is the record id handed to the calculation. For non-campaign keys
            // objectTypeID stays 0.
            string dataValue = mxKey.Value1;
            if (parseObjectType)
            {
                // A Value2 that is missing or not a whole number makes int.Parse throw, and the
                // method then quietly skips the recalculation instead of failing the caller.
                try
                {
                    objectTypeID = int.Parse(mxKey.Value2);
                }
                catch (Exception e)
                {
                    return;
                }
            }
            // An empty record id means there is no concrete record to recalculate, so nothing is
            // passed on.
            if (dataValue.Length != 0)
            {
                // The host object is passed as IMaHost, so m_pMaHost must implement that interface or
                // the cast throws InvalidCastException.
                new UdfCalculation().CalculateForUDFModification(typeIdChanged, tableId, dataValue, objectTypeID, m_sLoginString, (IMaHost)m_pMaHost);
            }
        }


        #endregion


        #region general udfs

        /// <summary>
        /// Counts the UDF setups in the same folder as udfSetup and of the same entry kind. The
        /// first true flag, checked in the order AbEntry, Opportunity, CSCase, Campaign, User,
        /// Custom, picks the special type id. If no flag is set, the id is 0. The count then comes
        /// from ReadUdfSetupList, filtered by an equality search on Url against the parent folder's
        /// value.
        /// </summary>
        public int GetNumberOfUdfSetupInTheSameFolder(UdfSetup udfSetup)
        {
            int udfSetupTypeID = 0;
            if (udfSetup.ForAbEntry)
            {
                udfSetupTypeID = (int)UdfDefinition.SpecialTypeId.EntryGeneral;
            }
            else
            {
                if (udfSetup.ForOpportunity)
                {
                    udfSetupTypeID = (int)UdfDefinition.SpecialTypeId.EntryOpportunity;
                }
                else
                {
                    if (udfSetup.ForCSCase)
                    {
                        udfSetupTypeID = (int)UdfDefinition.SpecialTypeId.EntryCSCase;
                    }
                    else
                    {
                        if (udfSetup.ForCampaign)
                        {
                            udfSetupTypeID = (int)UdfDefinition.SpecialTypeId.EntryCampaign;
                        }
                        else
                        {
                            if (udfSetup.ForUser)
                            {
                                udfSetupTypeID = (int)UdfDefinition.SpecialTypeId.EntryUser;
                            }
                            else
                            {
                                if (udfSetup.ForCustom)
                                {
                                    udfSetupTypeID = (int)UdfDefinition.SpecialTypeId.EntryCustomer;
                                }
                                else
                                {
                                    udfSetupTypeID = 0;
                                }
                            }
                        }
                    }
                }
            }
            // The folder is matched by its URL string, so two setups count as siblings only if
            // their parent folder values are equal.
            string url = udfSetup.ParentFolder.m_sValue;
            string mxFindStr = MxSearchString.MakeEQ("Url", url);
            return ReadUdfSetupList(udfSetupTypeID, mxFindStr, false).Count;
        }


        /// <summary>
        /// Returns the stored description of a UDF setup, or "" when the key kind is not
        /// recognised, the type id is not positive, no row is selected or the description is null.
        /// Both a UdfSetup key (id in Value) and a UdfSetupDef key (id in Value1) are accepted, and
        /// both resolve to the same definition row.
        /// </summary>
        public string GetUdfSetupDescription(string udfSetupKey)
        {
            string strc = "";
            IUDFDefsTbl udfDefs = null;

            MxKey mxKey = new MxKey(udfSetupKey);
            int setupTypeID = 0;
            if (mxKey.IsForObject(GeneralLib.CONST_UdfSetup))
            {
                // int.Parse throws FormatException on a non-numeric key part, so a malformed key
                // of a recognised kind fails here rather than returning "".
                setupTypeID = int.Parse(mxKey.Value);
            }
            else
            {
                if (mxKey.IsForObject(GeneralLib.CONST_UdfSetupDef))
                {
                    setupTypeID = int.Parse(mxKey.Value1);
                }
            }
            // Any other key kind leaves the id at 0, which skips the lookup and yields "".
            if (0 < setupTypeID)
            {
                udfDefs = m_pMaHost.CreateObject(GeneralLib.CONST_UdfDefs, m_sLoginString) as IUDFDefsTbl;
                try
                {
                    // Clear resets any earlier filter before the type id and the main-table id are
                    // set, so only those two columns narrow the Select.
                    udfDefs.Clear();
                    udfDefs.Type_Id = setupTypeID;
                    // The enum member's hash code is passed as the numeric table id for the main
                    // UDF definition table.
                    udfDefs.Table_Id = UdfDefinition.SpecialTableId.TableMaMain.GetHashCode();
                    if (udfDefs.Select(1))
                    {
                        // GetDescription can report success and still give back null, so both the
                        // return value and the object are checked before ToString.
                        object oDesc = new object();
                        if (udfDefs.GetDescription(out oDesc))
                        {
                            if (null != oDesc)
                            {
                                strc = oDesc.ToString();
                            }
                        }
                        // EndSelect is called only when Select succeeded, which closes the
                        // selection that the read opened.
                        udfDefs.EndSelect();
                    }
                    udfDefs.Clear();
                }
                catch(Exception e)
                {
                    // Rethrowing with "throw e" resets the stack trace. In that case ReleaseComObject is not
                    // reached.
                    throw e;
                }
                udfDefs.Clear();

                MxAccess.ReleaseComObject(udfDefs);
            }
            return strc;
        }

        /// <summary>
        /// Convenience overload that passes the setup's key in its string form.
        /// </summary>
        public string GetUdfSetupDescription(UdfSetup udfSetup)
        {
            string key = udfSetup.m_key.ToString();
            return GetUdfSetupDescription(key);
        }

        /// <summary>
        /// Writes a setup's description, resolving the key exactly as GetUdfSetupDescription does.
        /// Nothing happens for unrecognised keys, for non-positive ids or when no definition row is
        /// selected. description must not be null, because its Length is read.
        /// </summary>
        public void SetUdfSetupDescription(string udfSetupKey, string description)
        {
            IUDFDefsTbl udfDefs = null;

            MxKey mxKey = new MxKey(udfSetupKey);
            int setupTypeID = 0;
            if (mxKey.IsForObject(GeneralLib.CONST_UdfSetup))
            {
                setupTypeID = int.Parse(mxKey.Value);
            }
            else
            {
                if (mxKey.IsForObject(GeneralLib.CONST_UdfSetupDef))
                {
                    setupTypeID = int.Parse(mxKey.Value1);
                }
            }
            if (0 < setupTypeID)
            {
                udfDefs = m_pMaHost.CreateObject(GeneralLib.CONST_UdfDefs, m_sLoginString) as IUDFDefsTbl;
                try
                {
                    udfDefs.Clear();
                    udfDefs.Type_Id = setupTypeID;
                    udfDefs.Table_Id = UdfDefinition.SpecialTableId.TableMaMain.GetHashCode();
                    if (udfDefs.Select(1))
                    {
                        // For an empty description, the current value is read first, and "" is
                        // written only when a description exists. A row whose description is
                        // already null is therefore left untouched, not set to an empty string.
                        if (description.Length == 0)
                        {
                            object oDesc = null;
                            udfDefs.GetDescription(out oDesc);
                            if (null != oDesc)
                            {
                                udfDefs.SetDescription("");
                            }
                        }
                        else
                        {
                            udfDefs.SetDescription(description);
                        }
                        udfDefs.EndSelect();
                    }
                    udfDefs.Clear();
                }
                catch (Exception e)
                {
                    throw e;
                }
                udfDefs.Clear();

                MxAccess.ReleaseComObject(udfDefs);
            }
        }

        /// <summary>
        /// Convenience overload that passes the setup's key in its string form.
        /// </summary>
        public void SetUdfSetupDescription(UdfSetup udfSetup, string description)
        {
            SetUdfSetupDescription(udfSetup.m_key.ToString(), description);
        }

        /// <summary>
        /// Returns the description of a single option inside a table-type UDF. The key must be a
        /// UdfSetupTableItem key whose Value1 is the setup type id and Value2 the option code id,
        /// and both must be positive. Otherwise "" is returned.
        /// </summary>
        public string GetUdfSetupTableItemDescription(string udfSetupTableItemKey)
        {
            string strc = "";
            IUDFDefsTbl udfDefs = null;

            MxKey mxKey = new MxKey(udfSetupTableItemKey);
            if (mxKey.IsForObject(GeneralLib.CONST_UdfSetupTableItem))
            {
                int setupTypeID = int.Parse(mxKey.Value1);
                int codeID = int.Parse(mxKey.Value2);
                if (0 < setupTypeID && 0 < codeID)
                {
                    udfDefs = m_pMaHost.CreateObject(GeneralLib.CONST_UdfDefs, m_sLoginString) as IUDFDefsTbl;
                    try
                    {
                        udfDefs.Clear();
                        udfDefs.Type_Id = setupTypeID;
                        udfDefs.Code_Id = codeID;
                        // Table items are stored against the table-option table id, not the main
                        // table, so Code_Id together with Type_Id identifies one option row.
                        udfDefs.Table_Id = UdfDefinition.SpecialTableId.TableMaTableOption.GetHashCode();
                        if (udfDefs.Select(1))
                        {
                            object oDesc = new object();
                            if (udfDefs.GetDescription(out oDesc))
                            {
                                if (null != oDesc)
                                {
                                    strc = oDesc.ToString();
                                }
                            }
                            udfDefs.EndSelect();
                        }
                        udfDefs.Clear();
                    }
                    catch (Exception e)
                    {
                        throw e;
                    }
                    udfDefs.Clear();

                    MxAccess.ReleaseComObject(udfDefs);
                }
            }
            return strc;
        }

        /// <summary>
        /// Convenience overload that passes the table item's key in its string form.
        /// </summary>
        public string GetUdfSetupTableItemDescription(UdfSetupTableItem udfSetupTableItem)
        {
            string key = udfSetupTableItem.m_key.ToString();
            return GetUdfSetupTableItemDescription(key);
        }

        /// <summary>
        /// Writes an option's description. Unlike SetUdfSetupDescription, an empty string is
        /// written directly, with no check of the current value. Keys of other kinds and
        /// non-positive ids are ignored.
        /// </summary>
        public void SetUdfSetupTableItemDescription(string udfSetupTableItemKey, string description)
        {
            IUDFDefsTbl udfDefs = null;

            MxKey mxKey = new MxKey(udfSetupTableItemKey);
            if (mxKey.IsForObject(GeneralLib.CONST_UdfSetupTableItem))
            {
                int setupTypeID = int.Parse(mxKey.Value1);
                int codeID = int.Parse(mxKey.Value2);
                if (0 < setupTypeID && 0 < codeID)
                {
                    udfDefs = m_pMaHost.CreateObject(GeneralLib.CONST_UdfDefs, m_sLoginString) as IUDFDefsTbl;
                    try
                    {
                        udfDefs.Clear();
                        udfDefs.Type_Id = setupTypeID;
                        udfDefs.Code_Id = codeID;
                        udfDefs.Table_Id = UdfDefinition.SpecialTableId.TableMaTableOption.GetHashCode();
                        if (udfDefs.Select(1))
                        {
                            udfDefs.SetDescription(description);
                            udfDefs.EndSelect();
                        }
                        udfDefs.Clear();
                    }
                    catch (Exception e)
                    {
                        throw e;
                    }
                    udfDefs.Clear();

                    MxAccess.ReleaseComObject(udfDefs);
                }
            }
        }

        /// <summary>
        /// Convenience overload that passes the table item's key in its string form.
        /// </summary>
        public void SetUdfSetupTableItemDescription(UdfSetupTableItem udfSetupTableItem, string description)
        {
            SetUdfSetupTableItemDescription(udfSetupTableItem.m_key.ToString(), description);
        }


        /// <summary>
        /// Fills in the general default values the current user has saved, for every UDF in
        /// pUdfList that has no field value yet. The defaults are read through a UdfDefault key
        /// built from the upper-cased user code and the "General" section. Entries that already
        /// hold a value are never overwritten.
        /// </summary>
        public void LoadCurrentUserDefaultEntryValues(ref UdfDefinitionList pUdfList)
        {
            UdfDefinitionList defaultUdfList = null;
            MxKey mxKeyObj = new MxKey();               //default key is for current user
            MxKey mxKeyType = mxKeyObj;
            // Upper-casing the user code means that user codes differing only in case resolve to
            // the same default record.
            mxKeyType.Value = "UdfDefault:User " + m_sUserCode.ToUpper() + ":General";
            mxKeyType = mxKeyObj;
            mxKeyType.ObjectName = GeneralLib.CONST_UdfDefault;
            // The key's string form, with the object name and value just set, selects which
            // default set ReadUdfDefinitionAndUdfList returns.
            defaultUdfList = ReadUdfDefinitionAndUdfList(mxKeyObj.ToString(), false, false, true);
            foreach (UdfDefinition udfDefThruPointer in pUdfList)
            {
                if (udfDefThruPointer.m_Field == null)
                {
                    // The inner loop does not stop at the first match, so if several defaults
                    // share the type id, the last one with a non-null field wins.
                    foreach (UdfDefinition udfDefFromDefaultValues in defaultUdfList)
                    {
                        MxField fieldDefault = udfDefFromDefaultValues.m_Field;
                        if (fieldDefault != null && udfDefFromDefaultValues.m_iTypeId == udfDefThruPointer.m_iTypeId)
                        {
                            udfDefThruPointer.m_Field = fieldDefault;
                            // Bit 0x1 of m_UserInt marks the entry as filled from defaults. For
                            // example, an m_UserInt of 4 becomes 5, and other bits are kept.
                            udfDefThruPointer.m_UserInt |= 0x1;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Same default-filling as LoadCurrentUserDefaultEntryValues, but the key uses the "Case"
        /// section and the CS case default object name, so only case defaults are applied.
        /// </summary>
        public void LoadCurrentUserDefaultCSCaseEntryValues(ref UdfDefinitionList pUdfList)
        {
            UdfDefinitionList defaultUdfList = null;
            MxKey mxKeyObj = new MxKey();               //default key is for current user
            MxKey mxKeyType = mxKeyObj;
            mxKeyType.Value = "UdfDefault:User " + m_sUserCode.ToUpper() + ":Case";
            mxKeyType = mxKeyObj;
            mxKeyType.ObjectName = GeneralLib.CONST_UdfDefaultCSCase;
            defaultUdfList = ReadUdfDefinitionAndUdfList(mxKeyObj.ToString(), false, false, true);
            foreach (UdfDefinition udfDefThruPointer in pUdfList)
            {
                if (udfDefThruPointer.m_Field == null)
                {
                    foreach (UdfDefinition udfDefFromDefaultValues in defaultUdfList)
                    {
                        MxField fieldDefault = udfDefFromDefaultValues.m_Field;
                        if (fieldDefault != null && udfDefFromDefaultValues.m_iTypeId == udfDefThruPointer.m_iTypeId)
                        {
                            udfDefThruPointer.m_Field = fieldDefault;
                            udfDefThruPointer.m_UserInt |= 0x1;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same default-filling for opportunities: the key uses the "Opportunity" section and the
        /// opportunity default object name. Only entries with a null field are filled, and the
        /// matching default's field is assigned to them.
        /// </summary>
        public void LoadCurrentUserDefaultOpportunityEntryValues(ref UdfDefinitionList pUdfList)
        {
            UdfDefinitionList defaultOpporUdfList = null;
            MxKey mxKeyObj = new MxKey();               //default key is for current user
            MxKey mxKeyType = mxKeyObj;
            mxKeyType.Value = "UdfDefault:User " + m_sUserCode.ToUpper() + ":Opportunity";
            mxKeyType = mxKeyObj;
            mxKeyType.ObjectName = GeneralLib.CONST_UdfDefaultOpportunity;
            defaultOpporUdfList = ReadUdfDefinitionAndUdfList(mxKeyObj.ToString(), false, false, true);
            foreach (UdfDefinition udfDefThruPointer in pUdfList)
            {
                if (udfDefThruPointer.m_Field == null)
                {
                    foreach (UdfDefinition udfDefOpporFromDefaultValues in defaultOpporUdfList)
                    {
                        MxField fieldOpporDefault = udfDefOpporFromDefaultValues.m_Field;
                        if (fieldOpporDefault != null && udfDefOpporFromDefaultValues.m_iTypeId == udfDefThruPointer.m_iTypeId)
                        {
                            udfDefThruPointer.m_Field = fieldOpporDefault;
                            udfDefThruPointer.m_UserInt |= 0x1;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Campaign defaults are read with an empty key instead of a per-user key. The matching,
        /// fill-only-null-fields rule and the 0x1 marker bit are the same as in the other default
        /// loaders.
        /// </summary>
        public void LoadCurrentUserDefaultCampaignEntryValues(ref UdfDefinitionList pUdfList)
        {
            UdfDefinitionList defaultCampUdfList = ReadUdfDefinitionAndUdfList("", false, false, true);
            foreach (UdfDefinition udfDefThruPointer in pUdfList)
            {
                if (udfDefThruPointer.m_Field == null)
                {
                    foreach (UdfDefinition udfDefFromDefaultValues in defaultCampUdfList)
                    {
                        MxField fieldDefault = udfDefFromDefaultValues.m_Field;
                        if (fieldDefault != null && udfDefFromDefaultValues.m_iTypeId == udfDefThruPointer.m_iTypeId)
                        {
                            udfDefThruPointer.m_Field = fieldDefault;
                            udfDefThruPointer.m_UserInt |= 0x1;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds an e-mail address for an address book entry, case, opportunity or phone-number
        /// key, trying lookups in order until one returns a non-empty string. First it tries the
        /// record given by Value2 with the first detail kind. If bCheckAll is set, it tries two
        /// further detail kinds. If bInherit is set, it repeats the same sequence with 0 in place
        /// of Value2. Other key kinds throw MxKeyTypeException.
        /// </summary>
        public string GetBestEmailAddress(string sParentKey, [MarshalAs(UnmanagedType.U1)] bool bCheckAll, [MarshalAs(UnmanagedType.U1)] bool bInherit)
        {
            string strSearchCriteria;
            MxKey mxKey = new MxKey(sParentKey);
            if (mxKey.IsForObject(GeneralLib.CONST_AbEntry) || mxKey.IsForObject(GeneralLib.CONST_CSCase) || mxKey.IsForObject(GeneralLib.CONST_Opportunity) || mxKey.IsForObject(GeneralLib.CONST_AbPhoneNum))
            {
                strSearchCriteria = "";
                IDetail detail = m_pMaHost.CreateObject(GeneralLib.CONST_MaDetailMaster, m_sLoginString) as IDetail;
                try
                {
                    // Each fallback below runs only while the result is still empty, so the first
                    // non-empty answer is kept. For example, with bCheckAll false and bInherit
                    // true, at most two lookups run: Value2 first, then 0.
                    strSearchCriteria = GetBestEmailAddress(detail,
                        mxKey.Value1, Convert.ToInt32(mxKey.Value2), 58850);
                    if (bCheckAll)
                    {
                        if (0 == strSearchCriteria.Length)
                        {
                            strSearchCriteria = GetBestEmailAddress(detail,
                                mxKey.Value1, Convert.ToInt32(mxKey.Value2), 58852);
                        }
                        if (0 == strSearchCriteria.Length)
                        {
                            strSearchCriteria = GetBestEmailAddress(detail,
                                mxKey.Value1, Convert.ToInt32(mxKey.Value2), 58853);
                        }
                    }
                    if (bInherit)
                    {
                        if (0 == strSearchCriteria.Length)
                        {
                            strSearchCriteria = GetBestEmailAddress(detail,
                                mxKey.Value1, 0, 58850);
                        }
                        if (bCheckAll)
                        {
                            if (0 == strSearchCriteria.Length)
                            {
                                strSearchCriteria = GetBestEmailAddress(detail,
                                    mxKey.Value1, 0, 58852);
                            }
                            if (0 == strSearchCriteria.Length)
                            {
                                strSearchCriteria = GetBestEmailAddress(detail,
                                    mxKey.Value1, 0, 58853);
                            }
                        }
                    }
                }
                catch (System.Exception)
                {
                    strSearchCriteria = "";
                }
                // The detail object is cleared and released after the try block, whether or not a
                // lookup threw.
                detail.Clear();

                MxAccess.ReleaseComObject(detail);
            }
            else
            {
                {
                    throw new MxKeyTypeException(sParentKey);
                }
            }
            return strSearchCriteria;
        }

        #endregion

        #region set up dependencies

        /// <summary>
        /// Loads the dependency rows between a master UDF and a slave UDF as a Hashtable. Each key
        /// may be a UdfSetupDef (type id in Value1) or a UdfSetup (type id in Value). If either
        /// type id cannot be resolved, MxFindObjectException is thrown. The shape of the result
        /// depends on whether either key was a UdfSetup key.
        /// </summary>
        public Hashtable GetDependencies(string MasterKey, string SlaveKey)
        {
            IUDFDependency udfDeps = m_pMaHost.CreateObject(GeneralLib.CONST_UdfDependency, m_sLoginString) as IUDFDependency;
            udfDeps.Clear();
            int masterTypeId = -1, slaveTypeId = -1;
            MxKey mxk;
            // Set if either the master or the slave is given as a UdfSetup key, and this switches
            // the result to the keyed-by-item form below.
            bool bHasSetupKey = false;
            mxk = new MxKey(MasterKey);
            if (mxk.IsForObject(GeneralLib.CONST_UdfSetupDef))
            {
                masterTypeId = Int32.Parse(mxk.Value1);
            }
            else if (mxk.IsForObject(GeneralLib.CONST_UdfSetup))
            {
                masterTypeId = Int32.Parse(mxk.Value);
                bHasSetupKey = true;
            }
            mxk = new MxKey(SlaveKey);
            if (mxk.IsForObject(GeneralLib.CONST_UdfSetupDef))
            {
                slaveTypeId = Int32.Parse(mxk.Value1);
            }
            else if (mxk.IsForObject(GeneralLib.CONST_UdfSetup))
            {
                slaveTypeId = Int32.Parse(mxk.Value);
                bHasSetupKey = true;
            }
            if (slaveTypeId != -1 && masterTypeId != -1)
            {
                udfDeps.Type_Id = masterTypeId;
                udfDeps.Type_Id_Dep = slaveTypeId;
                MxKey oMxKey;
                Hashtable resultList = new Hashtable();
                // The loop reads the row Select is positioned on before its first GetNext call.
                // When Select returns false, the Hashtable comes back empty.
                if (udfDeps.Select(0))
                {
                    do
                    {
                        // Setup-key form: each map key is the string of a "USw" key built from
                        // Type_Id and Code_Id, and its ArrayList collects "USw" key strings built
                        // from Type_Id_Dep and Code_Id_Dep. For example, a row 12/3 → 15/8 adds
                        // the key string for 15/8 to the list under the key string for 12/3.
                        if (bHasSetupKey)
                        {
                            ArrayList reverseDepList = new ArrayList();
                            oMxKey = new MxKey();
                            oMxKey.ObjectName = "USw";
                            int revSlaveCodeID = udfDeps.Code_Id;
                            int revSlaveTypeID = udfDeps.Type_Id;
                            oMxKey.Value = revSlaveTypeID + "/" + revSlaveCodeID;
                            // Rows that share the same master type and code add to one list
                            // instead of replacing it.
                            if (resultList.ContainsKey(oMxKey.ToString()))
                            {
                                reverseDepList = (ArrayList)resultList[oMxKey.ToString()];
                            }
                            else
                            {
                                resultList.Add(oMxKey.ToString(), reverseDepList);
                            }
                            MxKey oRevMxKey = new MxKey();
                            oRevMxKey.ObjectName = "USw";
                            int revMasterCodeID = udfDeps.Code_Id_Dep;
                            int revMasterTypeID = udfDeps.Type_Id_Dep;
                            oRevMxKey.Value = revMasterTypeID + "/" + revMasterCodeID;
                            reverseDepList.Add(oRevMxKey.ToString());
                            resultList[oMxKey.ToString()] = reverseDepList;
                        }
                        else
                        {
                            // Definition-key form: the map key is the boxed master Code_Id, so
                            // lookups must use an int, not a string. Each value is an OptionList
                            // of Options built from the master type id, an empty middle argument
                            // and the slave code id as a string.
                            OptionList tmpOpts = new OptionList();
                            int revMasterCodeID = udfDeps.Code_Id;
                            if (resultList.ContainsKey(revMasterCodeID))
                            {
                                tmpOpts = (OptionList)resultList[revMasterCodeID];
                            }
                            else
                            {
                                resultList.Add(revMasterCodeID, tmpOpts);
                            }
                            int revSlaveCodeID = udfDeps.Code_Id_Dep;
                            Option opt = new Option(masterTypeId, "", revSlaveCodeID.ToString());
                            tmpOpts.Add(opt);
                            resultList[revMasterCodeID] = tmpOpts;
                        }
                    }
                    while (udfDeps.GetNext());
                    udfDeps.EndSelect();
                }
                udfDeps.Clear();
                MxAccess.ReleaseComObject(udfDeps);
                return resultList;
            }
            throw new MxFindObjectException("LinktoUdfDependency");
        }

        /// <summary>
        /// Replaces every dependency of one table-type UDF option. The master key must be a
        /// UdfSetupTableItem key (type in Value1, code in Value2), otherwise MxKeyTypeException is
        /// thrown. All existing rows for that type and code are deleted first. Then one row is
        /// inserted for each dependent item key.
        /// </summary>
        public void SaveDependencies(string MasterItemKey, ArrayList DependentItems)
        {
            IUDFDependency oUDFDep = m_pMaHost.CreateObject(GeneralLib.CONST_UdfDependency, m_sLoginString) as IUDFDependency;
            oUDFDep.Clear();
            MxKey mxkMasterUDF = new MxKey(MasterItemKey);
            if (mxkMasterUDF.IsForObject(GeneralLib.CONST_UdfSetupTableItem))
            {
                int masterTypeId = Int32.Parse(mxkMasterUDF.Value1);
                int masterCodeId = Int32.Parse(mxkMasterUDF.Value2);
                oUDFDep.Clear();
                oUDFDep.Type_Id = masterTypeId;
                oUDFDep.Code_Id = masterCodeId;
                if (oUDFDep.Select(0))
                {
                    bool bDeletedAll = false;
                    // Deletes the current row and moves on. The loop ends successfully only when
                    // GetNext reports no more rows after a successful Delete. If any Delete fails,
                    // bDeletedAll stays false and the host's last event description is thrown.
                    while (oUDFDep.Delete())
                    {
                        if (!oUDFDep.GetNext())
                        {
                            bDeletedAll = true;
                            break;
                        }
                    }
                    if (!bDeletedAll)
                    {
                        throw new MxMaAccessDeleteException(oUDFDep.GetLastEventDesc());
                    }
                }
                
                // An empty DependentItems list leaves the master with no dependencies after the
                // deletion above. Each item must be a string, because it is cast before being
                // parsed as a key.
                IEnumerator myEnumerator = DependentItems.GetEnumerator();
                if (myEnumerator.MoveNext())
                {
                    do
                    {
                        MxKey mxk = new MxKey((String)myEnumerator.Current);
                        // Value1 and Value2 are parsed as type and code. A non-numeric part throws
                        // FormatException, and a negative part makes the item be skipped.
                        int depTypeId = Int32.Parse(mxk.Value1);
                        int depCodeId = Int32.Parse(mxk.Value2);
                        if (depTypeId > -1 && depCodeId > -1)
                        {
                            // Clear before each insert so no column from the previous row carries
                            // over into the new one.
                            oUDFDep.Clear();
                            oUDFDep.Type_Id = masterTypeId;
                            oUDFDep.Code_Id = masterCodeId;
                            oUDFDep.Type_Id_Dep = depTypeId;
                            oUDFDep.Code_Id_Dep = depCodeId;
                            // A failed insert stops the loop at once and throws with the host's
                            // last event description, so later items are not inserted.
                            if (!oUDFDep.Insert())
                            {
                                throw new MxMaAccessInsertException(oUDFDep.GetLastEventDesc());
                            }
                        }
                    }
                    while (myEnumerator.MoveNext());
                }
                oUDFDep.Clear();
                MxAccess.ReleaseComObject(oUDFDep);
            }
            else
            {
                throw new MxKeyTypeException(MasterItemKey);
            }
        }
        #endregion

        /// <summary>
        /// Sets the flag m_bLogToNote. This method only stores the value.
        /// </summary>
        public void EnableLogToNoteForAbEntry([MarshalAs(UnmanagedType.U1)] bool bEnable)
        {
            m_bLogToNote = bEnable;
        }
        /// <summary>
        /// Returns whatever m_sLogNote currently holds.
        /// </summary>
        public string GetLogNoteForAbEntry()
        {
            return m_sLogNote;
        }
        /// <summary>
        /// Returns the SortedList held in m_pChangeLogList itself, so callers see and can change
        /// the same instance.
        /// </summary>
        public SortedList GetChangeLogList()
        {
            return m_pChangeLogList;
        }

        #region special UDFs
        /// <summary>
        /// Extracts the setup type id from a UdfSetup key (Value) or from a UdfSetupDef or
        /// UdfSetupTableItem key (Value1). A zero result, an unrecognised key kind or an unreadable
        /// number all end in MxFindObjectException carrying the original key.
        /// </summary>
        public int GetTypeIdFromUdfSetupKey(string udfSetupKey)
        {
            int typeID = 0;
            try
            {
                MxKey mxKey = new MxKey(udfSetupKey);
                if (mxKey.IsForObject(GeneralLib.CONST_UdfSetup))
                {
                    typeID = Convert.ToInt32(mxKey.Value);
                }
                else
                {
                    if (mxKey.IsForObject(GeneralLib.CONST_UdfSetupDef) || mxKey.IsForObject(GeneralLib.CONST_UdfSetupTableItem))
                    {
                        typeID = Convert.ToInt32(mxKey.Value1);
                    }
                }
                if (0 == typeID)
                {
                    // Throwing here sends the zero-id case through the same catch, so every
                    // failure reaches the caller as one exception type.
                    throw new Exception();
                }
            }
            catch(Exception e)
            {
                throw new MxFindObjectException(udfSetupKey);
            }
            return typeID;
        }

        /// <summary>
        /// Looks up the main-table definition row for a type id. It returns that row's
        /// Data_Machine_Id and writes its Sequence_Number into iSequenceNumber. The pair forms the
        /// field reference that GetTypeIdFromFieldReference maps back to the type id. When no row
        /// is selected, the method returns 0 and leaves iSequenceNumber as it was.
        /// </summary>
        public UInt32 GetFieldReferenceFromTypeId(UInt32 iTypeId, ref UInt32 iSequenceNumber)
        {
            IUDFDefsTbl io_UdfDefs = m_pMaHost.CreateObject(GeneralLib.CONST_UdfDefs, m_sLoginString) as IUDFDefsTbl;
            io_UdfDefs.Clear();
            io_UdfDefs.Type_Id = (int)iTypeId;
            io_UdfDefs.Table_Id = UdfDefinition.SpecialTableId.TableMaMain.GetHashCode();
            UInt32 iDataMachineId = 0;
            if (io_UdfDefs.Select(1))
            {
                iDataMachineId = (UInt32)io_UdfDefs.Data_Machine_Id;
                iSequenceNumber = (UInt32)io_UdfDefs.Sequence_Number;
            }
            MxAccess.ReleaseComObject(io_UdfDefs);
            return iDataMachineId;
        }

        /// <summary>
        /// Reverse of GetFieldReferenceFromTypeId: it finds the main-table definition row by data
        /// machine id and sequence number and returns its Type_Id, or 0 when no row matches.
        /// </summary>
        public UInt32 GetTypeIdFromFieldReference(UInt32 iDataMachineId, UInt32 iSequenceNumber)
        {
            IUDFDefsTbl io_UdfDefs = m_pMaHost.CreateObject(GeneralLib.CONST_UdfDefs, m_sLoginString) as IUDFDefsTbl;
            io_UdfDefs.Clear();
            io_UdfDefs.Data_Machine_Id = (int)iDataMachineId;
            io_UdfDefs.Sequence_Number = (int)iSequenceNumber;
            io_UdfDefs.Table_Id = UdfDefinition.SpecialTableId.TableMaMain.GetHashCode();
            int iTypeId = 0;
            if (io_UdfDefs.Select(1))
            {
                iTypeId = io_UdfDefs.Type_Id;
            }
            MxAccess.ReleaseComObject(io_UdfDefs);
            return (UInt32)iTypeId;
        }

        /// <summary>
        /// Stores a setup's mandatory formula, keyed by the "machine/sequence" pair in the setup's
        /// AlternateId. For example, "5/120" gives machine 5 and sequence 120. A malformed id, or
        /// either part being 0, makes the method do nothing. The formula is trimmed and saved only
        /// when it differs from the one already stored.
        /// </summary>
        public void SaveMandatoryFormula(UdfSetup setup, String formulaValue)
        {
            String oldFormulaValue;
            UInt32 iDataMachineId;
            UInt32 iSequenceNumber;
            try
            {
                // A missing '/' leaves one part, so idParts[1] throws. That lands in the catch and
                // zeroes both ids, so the save is skipped.
                String[] idParts = setup.AlternateId.ToString().Split(new char[] { '/' });
                iDataMachineId = (UInt32)long.Parse(idParts[0]);
                iSequenceNumber = (UInt32)long.Parse(idParts[1]);
            }
            catch (Exception)
            {
                iDataMachineId = 0;
                iSequenceNumber = 0;
            }
            if (0 < iDataMachineId && 0 < iSequenceNumber)
            {
                formulaValue = formulaValue.Trim();
                try
                {
                    UdfCalculation udfCalculation = new UdfCalculation();
                    oldFormulaValue = "";
                    udfCalculation.LoadMandatoryFormula(ref oldFormulaValue, iDataMachineId, iSequenceNumber, m_sLoginString, (IMaHost)m_pMaHost);
                    // String.CompareTo compares using the current culture, and the update runs
                    // only on a non-zero result. This avoids rewriting an unchanged formula.
                    if (0 != oldFormulaValue.CompareTo(formulaValue))
                    {
                        udfCalculation.UpdateMandatoryFormula(formulaValue, iDataMachineId, iSequenceNumber, m_sLoginString, (IMaHost)m_pMaHost, m_sUserCode);
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns a setup's mandatory formula text, parsed from the same "machine/sequence"
        /// AlternateId as SaveMandatoryFormula. It returns "" when the id is malformed or either
        /// part is not positive.
        /// </summary>
        public String ReadMandatoryFormula(UdfSetup setup)
        {
            long iDataMachineId;
            long iSequenceNumber;
            try
            {
                String[] idParts = setup.AlternateId.ToString().Split(new char[] { '/' });
                iDataMachineId = long.Parse(idParts[0]);
                iSequenceNumber = long.Parse(idParts[1]);
            }
            catch (Exception)
            {
                iDataMachineId = 0;
                iSequenceNumber = 0;
            }
            if (0 < iDataMachineId && 0 < iSequenceNumber)
            {
                return ReadFormulaExpression(iDataMachineId, iSequenceNumber, 2);
            }
            return "";
        }

        /// <summary>
        /// Parses a proposed mandatory formula against the table of the proposed parent and throws
        /// the exception that matches the parse error, each carrying the formula text. It returns
        /// normally for No_Error and for any error code not listed here, so a caller learns that a
        /// formula is acceptable only from the absence of an exception.
        /// </summary>
        public void VerifyMandatoryFormula(UdfSetup setup, String formulaValue, MxAbObject proposedParent)
        {
            TableID tableType = GetTableIdForParent(proposedParent);
            UdfCalculation udfCalculation = new UdfCalculation();
            switch ((UdfCalculation.ParseError)udfCalculation.ParseMandatoryFormula(formulaValue, tableType, m_sLoginString, (IMaHost)m_pMaHost, m_sUserCode))
            {
                case UdfCalculation.ParseError.No_Error:
                    break;
                case UdfCalculation.ParseError.Error_MatchedParentheses:
                    throw new MxUdfFormulaMatchedParenthesesException(formulaValue);
                case UdfCalculation.ParseError.Error_MatchedFieldBrace:
                    throw new MxUdfFormulaMatchedFieldBraceException(formulaValue);
                case UdfCalculation.ParseError.Error_MatchedDoubleQuotes:
                    throw new MxUdfFormulaMatchedDoubleQuotesException(formulaValue);
                case UdfCalculation.ParseError.Error_RecognizedField:
                    throw new MxUdfFormulaRecognizedFieldException(formulaValue);
                case UdfCalculation.ParseError.Error_RecognizedSymbol:
                    throw new MxUdfFormulaRecognizedSymbolException(formulaValue);
                case UdfCalculation.ParseError.Error_RecognizedKeyword:
                    throw new MxUdfFormulaRecognizedKeywordException(formulaValue);
                case UdfCalculation.ParseError.Error_ExpectedLeftParenthesis:
                    throw new MxUdfFormulaExpectedLeftParenthesisException(formulaValue);
                case UdfCalculation.ParseError.Error_ExpectedComma:
                    throw new MxUdfFormulaExpectedCommaException(formulaValue);
                case UdfCalculation.ParseError.Error_CheckForStringOrNumericOrDate:
                    throw new MxUdfFormulaCheckForStringOrNumericOrDateException(formulaValue);
                case UdfCalculation.ParseError.Error_CheckForDateOrNumeric:
                    throw new MxUdfFormulaCheckForDateOrNumericException(formulaValue);
                case UdfCalculation.ParseError.Error_CheckForStringOrNumeric:
                    throw new MxUdfFormulaCheckForStringOrNumericException(formulaValue);
                case UdfCalculation.ParseError.Error_CheckCondition:
                    throw new MxUdfFormulaCheckConditionException(formulaValue);
                case UdfCalculation.ParseError.Error_CheckForDate:
                    throw new MxUdfFormulaCheckForDateException(formulaValue);
                case UdfCalculation.ParseError.Error_CheckForString:
                    throw new MxUdfFormulaCheckForStringException(formulaValue);
                case UdfCalculation.ParseError.Error_CheckForNumeric:
                    throw new MxUdfFormulaCheckForNumericException(formulaValue);
                case UdfCalculation.ParseError.Error_UnaryOperator:
                    throw new MxUdfFormulaUnaryOperatorException(formulaValue);
                case UdfCalculation.ParseError.Error_CheckForOperator:
                    throw new MxUdfFormulaCheckForOperatorException(formulaValue);
                case UdfCalculation.ParseError.Error_NumericLeftOperand:
                    throw new MxUdfFormulaNumericLeftOperandException(formulaValue);
                case UdfCalculation.ParseError.Error_StringLeftOperand:
                    throw new MxUdfFormulaStringLeftOperandException(formulaValue);
                case UdfCalculation.ParseError.Error_DateLeftOperand:
                    throw new MxUdfFormulaDateLeftOperandException(formulaValue);
                case UdfCalculation.ParseError.Error_StringNumericDateLeftOperand:
                    throw new MxUdfFormulaStringNumericDateLeftOperandException(formulaValue);
                case UdfCalculation.ParseError.Error_ConditionLeftOperand:
                    throw new MxUdfFormulaConditionLeftOperandException(formulaValue);
                case UdfCalculation.ParseError.Error_Expression_ForProperUdfType:
                    throw new MxUdfFormulaExpressionForProperUdfTypeException(formulaValue);
                case UdfCalculation.ParseError.Error_NoFullAccess:
                    throw new MxUdfFormulaNoFullAccessException(formulaValue);
                case UdfCalculation.ParseError.Error_Expression_NotConditionType:
                    throw new MxUdfFormulaExpressionNotConditionTypeException(formulaValue);
                default:
                    break;
            }
        }

        #endregion

    }
}
