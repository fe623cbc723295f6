/*
 * Turns search-string conditions into filter settings on a quota query object, and stores per-user
 * monitoring rules together with their monitored-field rows through shared search-catalog objects.
 * Also maps user-defined-field data rows ("UDFData") between a misc record and typed fields under
 * a two-part key, and holds those mappings in a typed list. MonitoringRuleAccess reuses one
 * catalog object and one catalog-items object across every call, and each operation starts by
 * clearing the one it uses. A rule's field rows are keyed by the rule's key, so a rule must be
 * inserted and read back before its fields can be written. Child field rows are also removed
 * before the rule row itself.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using BridaTix;
using System.Runtime.InteropServices;
using Dart.PowerTCP.Mail;
using System.Security.Cryptography;
using Microsoft.Win32;
using System.Web;

namespace Valraria.Data
{
    /// <summary>
    /// Filters a quota query from a search string: every Do* override below writes its condition
    /// into the query object handed to SetFilters.
    /// </summary>
    public class QuotaSearchString:MxSearchString
    {
        /// <summary>
        /// Target query for every filter callback; it stays null until SetFilters assigns it, so
        /// filtering cannot run before that call.
        /// </summary>
        protected BridaTix.IQuota maAccessObj;

        /// <summary>
        /// Host and login are stored and the search text parsed while an MxRuntimeInfo scope is
        /// open for that host and login.
        /// </summary>
        public QuotaSearchString(BridaTix.IMaHost pMaHost, string sLoginString, string s)
        {
            using (new MxRuntimeInfo(pMaHost, sLoginString))
            {
                this.maHost = pMaHost;
                this.loginString = sLoginString;

                this.InitString(s);
            }
        }


        /// <summary>
        /// Starts from an empty search string with no host or login set.
        /// </summary>
        public QuotaSearchString()
        {
            InitString("");
        }

        public void SetFilters(ref BridaTix.IQuota pMaAccessObj)
        {
            // Stored before SetFiltersGeneric runs because each filter override below dereferences
            // maAccessObj.
            maAccessObj = pMaAccessObj;
            SetFiltersGeneric();
        }

        protected override void DoKeyFilter(string sKeyValue)
        {
            // A key condition is handed to the quota key parser, which sets up the query straight
            // from the key string.
            Quota.InitIQueryFromKeyString(ref maAccessObj, sKeyValue);
        }

        protected override string VerifyField(string sField, int iOpCode, ref MxFieldInfo fldInfo)
        {
            // Any field name passes unchanged with no field info; unknown names are rejected later
            // by DoEqualFilter, which throws for every name it does not handle.
            fldInfo = null;
            return sField;
        }

        protected override void DoStartFilter(int iType)
        {
            // Type 1 opens the sub-filter with a true first argument; any other type passes false.
            // The second argument is always false.
            maAccessObj.SubFilterStart(iType == 1 ? true : false, false);
        }

        protected override void DoEndFilter()
        {
            maAccessObj.SubFilterEnd();
        }

        /// <summary>
        /// Handles only positive equality on five friendly names; the raw sField is used only in
        /// the exception text.
        /// </summary>
        protected override void DoEqualFilter(string sFriendlyField, string sField, string sSearch, bool bNeg)
        {
            // Negated conditions are not supported for any field and raise a verify exception.
            if (bNeg == true)
                throw new MxVerifyFieldSearchStringException("Invalid: " + sField);

            if (0 == sFriendlyField.CompareTo("Type"))
            {
                // Matching is case-insensitive through the invariant upper-case form, so
                // "independent" gives Record_Type 0; every other value, including an empty one,
                // gives 1.
                if (0 == sSearch.ToUpperInvariant().CompareTo("INDEPENDENT"))
                    maAccessObj.Record_Type = 0;
                else
                    maAccessObj.Record_Type = 1;
            }
            else if (0 == sFriendlyField.CompareTo("Fiscal Year"))
            {
                // A value that is not a whole number falls back to 19; for example "2024" sets
                // FiscalYear 2024, while "FY24" sets 19.
                int iYear = 19;
                try
                {
                    iYear = int.Parse(sSearch);
                }
                catch (Exception) 
                {
                    iYear = 19;
                }
                 maAccessObj.FiscalYear = iYear;
            }
            else if (0 == sFriendlyField.CompareTo("Description"))
            {
                 // Description is matched through a like-value on the DESCRIPTION column, with the
                 // search text passed unchanged.
                 maAccessObj.SetLikeValue("DESCRIPTION", sSearch);
            }
            else if (0 == sFriendlyField.CompareTo("Assigned To User"))
            {
                MxKey key = null;
                string sUserId = "";

                // A malformed key is swallowed here, leaving sUserId empty, and keys for any
                // object other than User are ignored the same way.
                try
                {
                    key = new MxKey(sSearch);
                    
                    if (key.IsForObject("User"))
                        sUserId = key.Value;
                }
                catch(Exception) {}

                // Only a non-empty user id is used; in every other case the OWNER condition is
                // still set, to a fixed placeholder value, rather than being left open.
                if (0 < sUserId.Length)
                {
                    maAccessObj.SetLikeValue("OWNER", sUserId);
                }
                else
                {
                    maAccessObj.SetLikeValue("OWNER", "THISISBOGUS");
                }
            }
            else if (0 == sFriendlyField.CompareTo("Parent"))
            {
                MxKey key = null;
                try
                {
                    key = new MxKey(sSearch);
                    if (key.IsForObject("User"))
                    {
                        maAccessObj.SetLikeValue("PARENT", key.Value);
                    }
                    else if (key.IsForObject("Territory"))
                    {
                        maAccessObj.Territory_Id = int.Parse(key.Value);
                    }
                    else if (key.IsForObject("Team"))
                    {
                        maAccessObj.Team_Id = int.Parse(key.Value);
                    }
                    else
                    {
                        // Any other key type gets the same fixed OWNER placeholder as an
                        // unresolved "Assigned To User".
                        maAccessObj.SetLikeValue("OWNER", "THISISBOGUS");
                    }
                }
                catch(Exception) 
                {
                    // Covers both a key that cannot be parsed and a Territory or Team value that
                    // int.Parse rejects.
                    maAccessObj.SetLikeValue("OWNER", "THISISBOGUS");
                }
            }
            else
            {
                // Any friendly name outside the five handled above is rejected.
                throw new MxVerifyFieldSearchStringException("Invalid: " + sField);
            }
        }

        /// <summary>
        /// Range conditions add nothing to the quota query.
        /// </summary>
        protected override void DoRangeFilter(string sFriendlyField, string sField, string sMin, string sMax, bool bNeg)
        {
        }

        /// <summary>
        /// Holds no resources of its own, so both paths only pass the flag to the base class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    base.Dispose(true);
                }
                finally
                {
                }
            }
            else
                base.Dispose(false);
        }
    }

    /// <summary>
    /// Reads, inserts, updates and deletes one monitoring rule per user and rule type, plus the
    /// list of fields that rule watches.
    /// </summary>
    public class MonitoringRuleAccess:MxAbAccess
    {
        /// <summary>
        /// The rule row; created in the constructor and reused by every operation until Dispose
        /// releases it.
        /// </summary>
        BridaTix.ISearchCatalog objMonitoringRuleCatalog;
        /// <summary>
        /// The rule's monitored-field rows, which are selected by the rule key; shared by the read,
        /// delete and insert helpers.
        /// </summary>
        BridaTix.ISearchCatalogItems objMonitoringRuleCatalogItems;

        /// <summary>
        /// Removes every field row stored under the given rule key; no rows is a normal case and
        /// deletes nothing.
        /// </summary>
        private void DeleteMonitoredFields(string monitoringRuleKey)
        {
            try
            {
                BridaTix.ISearchCatalogItems objMonitoringRuleItems;
                objMonitoringRuleItems = objMonitoringRuleCatalogItems;
                objMonitoringRuleItems.Clear();
                // Limits the items object to rows of this rule before the select.
                MonitoringRule.SetColumnsForId(ref objMonitoringRuleItems, monitoringRuleKey);

                if (objMonitoringRuleCatalogItems.Select(0))
                {
                    // Each selected row is deleted in turn while GetNext advances, until no row
                    // remains.
                    do
                    {
                        objMonitoringRuleCatalogItems.Delete();
                    } while (objMonitoringRuleCatalogItems.GetNext());

                    objMonitoringRuleCatalogItems.EndSelect();
                }
            }
            catch (System.Runtime.InteropServices.COMException e)
            {
                // COM failures are rethrown as MxMaAccessComException carrying the full exception
                // text.
                throw new MxMaAccessComException(e.ToString());
            }
        }

        /// <summary>
        /// Writes one new field row per entry; an empty list writes nothing, and existing rows are
        /// not removed here.
        /// </summary>
        private void InsertUpdateMonitoredFields(string monitoringRuleKey, List<MxFieldDef> monitoredFields)
        {
            MxFieldDef fieldDef;
            try
            {
                foreach (MxFieldDef monitoredField in monitoredFields)
                {
                    fieldDef = (MxFieldDef)monitoredField;
                    // Clearing before each row keeps values from the previous insert out of the
                    // next one.
                    objMonitoringRuleCatalogItems.Clear();
                    MonitoringRule.SetColumnsForId(ref objMonitoringRuleCatalogItems, monitoringRuleKey);
                    // Only the field id and type differ between rows; the other columns get the
                    // same fixed values on every row.
                    objMonitoringRuleCatalogItems.Type_Id = fieldDef.FieldId;
                    objMonitoringRuleCatalogItems.Code_Id = 0;
                    objMonitoringRuleCatalogItems.NotFlag = 0;
                    objMonitoringRuleCatalogItems.ItemNo = 0;
                    objMonitoringRuleCatalogItems.StartValue = "";
                    objMonitoringRuleCatalogItems.EndValue = "";
                    objMonitoringRuleCatalogItems.Type = fieldDef.Type;
                    objMonitoringRuleCatalogItems.Style_Id = 256;
                    objMonitoringRuleCatalogItems.Insert();
                }
            }
            catch (System.Runtime.InteropServices.COMException e)
            {
                throw new MxMaAccessComException(e.ToString());
            }
        }

        /// <summary>
        /// Maps each stored item to a field definition. Known system fields for the rule type come
        /// from the lookup table; any other id is looked up as a user-defined field, and ids found
        /// in neither place are dropped.
        /// </summary>
        /// <summary>The language of the field names: that of the object culture, else of the UI.</summary>
        private string GetLanguageCode()
        {
            // Uses the object culture when set, otherwise the current UI culture; for example a
            // German UI culture gives "de".
            return (m_oObjectCulture ?? System.Globalization.CultureInfo.CurrentUICulture).TwoLetterISOLanguageName;
        }

        /// <summary>
        /// Maps each stored item to a field definition: known system fields for the rule type come
        /// from the lookup table, any other id is looked up as a user-defined field, and ids found
        /// in neither place are dropped. Returns an empty list when the rule has no rows.
        /// </summary>
        private List<MxFieldDef> GetMonitoredFields(string monitoringRuleKey, MonitoringRuleType monitoringRuleType)
        {
            BridaTix.IUDFDefsTbl objUDFDefsTbl = m_pMaHost.CreateObject("AbExpressObjName.cMiscDefsTbl", m_sLoginString) as BridaTix.IUDFDefsTbl;
            List<MxFieldDef> fieldDefColl = new List<MxFieldDef>();

            try
            {
            	BridaTix.ISearchCatalogItems objMonitoringRuleItems;
	
    		    objMonitoringRuleItems = objMonitoringRuleCatalogItems;
    
    		    objMonitoringRuleItems.Clear();
    
            	MonitoringRule.SetColumnsForId(ref objMonitoringRuleItems, monitoringRuleKey);

                if (objMonitoringRuleCatalogItems.Select(0))
                {
                    string databaseName = MxAbObject.GetDatabaseName(m_pMaHost, m_sLoginString);
                    string languageCode = GetLanguageCode();
                    // Only CSCase and Opportunity rules have system fields; for any other type the
                    // dictionary stays empty and every id goes to the user-defined lookup.
                    List<MxFieldDef> systemFields = null;
                    if (monitoringRuleType == MonitoringRuleType.CSCase)
                    {
                        systemFields = MxFieldDef.GetCaseMonitoringFields(databaseName, languageCode);
                    }
                    else if (monitoringRuleType == MonitoringRuleType.Opportunity)
                    {
                        systemFields = MxFieldDef.GetOpportunityMonitoringFields(databaseName, languageCode);
                    }

                    Dictionary<int, MxFieldDef> systemFieldsById = new Dictionary<int, MxFieldDef>();
                    if (systemFields != null)
                    {
                        foreach (MxFieldDef systemField in systemFields)
                        {
                            // Dictionary.Add throws ArgumentException on a repeated FieldId, and
                            // that exception is not caught by the COMException handler below.
                            systemFieldsById.Add(systemField.FieldId, systemField);
                        }
                    }

                    do
                    {
                        // For example, if system fields have ids 5 and 7 and the rows hold 5, 9
                        // and 7, then 5 and 7 come from the lookup and 9 is searched in the
                        // user-defined table.
                        if (systemFieldsById.ContainsKey(objMonitoringRuleCatalogItems.Type_Id))
                        {
                            fieldDefColl.Add(systemFieldsById[objMonitoringRuleCatalogItems.Type_Id]);
                        }
                        else
                        {
                            // The user-defined table is cleared for each row so that only this
                            // row's Type_Id and Table_Id 1 form the search.
                            objUDFDefsTbl.Clear();
                            objUDFDefsTbl.Type_Id = objMonitoringRuleCatalogItems.Type_Id;
                            objUDFDefsTbl.Table_Id = 1;
			
                            if (objUDFDefsTbl.Select(1))
                            {
                                MxFieldDef fieldDef = new MxFieldDef();
                                fieldDef.FieldId= objUDFDefsTbl.Type_Id;
                                fieldDef.FieldLabel  = objUDFDefsTbl.Description;
                                fieldDef.FieldName   = objUDFDefsTbl.Description;
                                fieldDef.ResourceId = "";
                                // Fields built from the user-defined table have no resource id and
                                // always get type 1, with the description used as both name and
                                // label.
                                fieldDef.Type = 1;

                                fieldDefColl.Add(fieldDef);
                            }
			            }
                    } while (objMonitoringRuleCatalogItems.GetNext());
                    objMonitoringRuleCatalogItems.EndSelect();
                }
                
                // The user-defined table object is created for every call and released once all
                // rows are read.
                MxAccess.ReleaseComObject(objUDFDefsTbl);
            }
            catch (System.Runtime.InteropServices.COMException e)
            {
                throw new MxMaAccessComException(e.ToString());
            }

            return fieldDefColl;
        }

        /// <summary>
        /// Both catalog objects are created after the base fields are initialised, all inside an
        /// MxRuntimeInfo scope for the host and login.
        /// </summary>
        public MonitoringRuleAccess(BridaTix.IMaHost maHost, string loginString):base()
        {
            using (new MxRuntimeInfo(maHost, loginString))
            {
                InitAbFields(ref maHost, loginString);

                this.objMonitoringRuleCatalog = (BridaTix.ISearchCatalog)maHost.CreateObject("MaAccessBO.cSearchCatalog", loginString);
                this.objMonitoringRuleCatalogItems = (BridaTix.ISearchCatalogItems)maHost.CreateObject("MaAccessBO.cSearchCatalogItems", loginString);
            }
        }

        private void ReleaseCatalog()
        {
            MxAccess.ReleaseComObject(objMonitoringRuleCatalog);
            MxAccess.ReleaseComObject(objMonitoringRuleCatalogItems);
        }

        /// <summary>
        /// Returns the single rule stored for this user and rule type, with its monitored fields,
        /// or null when no such rule exists.
        /// </summary>
        public MonitoringRule Read(string userKey, MonitoringRuleType ruleFor)
        {            
            try
            {
                MonitoringRule objResult = new MonitoringRule();
                objMonitoringRuleCatalog.Clear();
                objMonitoringRuleCatalog.Owner_Id = User.GetUserIdFromKey(userKey);
                // The rule type is stored by its integer value, so the enum values must stay in
                // step with the stored data.
                objMonitoringRuleCatalog.Type = (int)ruleFor;
                if (objMonitoringRuleCatalog.Select(1))
                {
                    objResult.CopyFromObject(objMonitoringRuleCatalog);
                    // The rule key is known only after CopyFromObject, so the fields must be
                    // loaded after that copy.
                    objResult.MonitoredFields.AddRange(GetMonitoredFields(objResult.Key, ruleFor));
                    objMonitoringRuleCatalog.EndSelect();

                    return objResult;
                }
            }
            catch(System.Runtime.InteropServices.COMException e)
            {
                throw new MxMaAccessComException(e.ToString());
            }

            // Reached when the select finds no row for this owner and type.
            return null;
        }

        /// <summary>
        /// Creates the rule row, then writes one field row per entry in MonitoredFields.
        /// </summary>
        public void Insert(MonitoringRule monitoringRule)
        {
            try
            {
                bool hasChanges = false;
                objMonitoringRuleCatalog.Clear();

                // CopyToObject returning false means the properties could not be copied, and
                // nothing is inserted.
                if (monitoringRule.CopyToObject(objMonitoringRuleCatalog, true, ref hasChanges) == true)
                {
                    if (!objMonitoringRuleCatalog.Insert())
                    {
                        // The catalog's last event description becomes the exception message.
                        throw new MxMaAccessInsertException(this.objMonitoringRuleCatalog.GetLastEventDesc());
                    }
                    else
                    {
                        // Reading the inserted row back gives the rule its stored key, which the
                        // field rows below need.
                        monitoringRule.CopyFromObject(objMonitoringRuleCatalog);
                        InsertUpdateMonitoredFields(monitoringRule.Key, monitoringRule.MonitoredFields);
                    }
                }
                else
                {
                    throw new MxSaveObjectPropsException();
                }
            }
            catch(System.Runtime.InteropServices.COMException e)
            {
                throw new MxMaAccessComException(e.ToString());
            }
        }

        /// <summary>
        /// Updates the stored rule found by its key and then rebuilds its monitored-field rows.
        /// </summary>
        public void Update(MonitoringRule monitoringRule)
        {
            try
            {
                objMonitoringRuleCatalog.Clear();

                string sKey = monitoringRule.m_key.ToString();
                MonitoringRule.SetColumnsForId(ref objMonitoringRuleCatalog, sKey);

                // An unknown key raises MxFindObjectException and changes nothing.
                if (objMonitoringRuleCatalog.Select(1))
                {
                    bool hasChanges = false;
                    if (monitoringRule.CopyToObject(objMonitoringRuleCatalog, false, ref hasChanges) == true)
                    {
                        // The rule row is written only when CopyToObject reported a changed
                        // column; the field rows below are rebuilt either way.
                        if (hasChanges)
                        {
                            if (!this.objMonitoringRuleCatalog.Update())
                            {
                                throw new MxMaAccessUpdateException(objMonitoringRuleCatalog.GetLastEventDesc());
                            }

                            monitoringRule.CopyFromObject(objMonitoringRuleCatalog);
                        }

                        // All field rows are removed first, so the new list replaces the old one
                        // instead of adding to it.
                        DeleteMonitoredFields(monitoringRule.Key);

                        // Field rows are written back only when field-change notification is on
                        // and not for all fields; for example, with both flags true the rule is
                        // left with no field rows.
                        if (monitoringRule.RecvNotificationOnFieldChanges.Value)
                        {
                            if (!monitoringRule.RecvNotificationOnAllFields.Value)
                            {
                                InsertUpdateMonitoredFields(monitoringRule.Key, monitoringRule.MonitoredFields);
                            }
                        }
                    }
                    else
                    {
                        throw new MxSaveObjectPropsException();
                    }
                }
                else
                {
                    throw new MxFindObjectException();
                }
            }
            catch (System.Runtime.InteropServices.COMException e)
            {
                throw new MxMaAccessComException(e.ToString());
            }
        }

        /// <summary>
        /// Deletes a rule by its key: the field rows go first, then the rule row.
        /// </summary>
        public void Delete(string monitoringRuleKey)
        {
            try
            {
                MxKey key= new MxKey(monitoringRuleKey);
                // Only MonitoringRule keys are accepted; any other key type raises
                // MxKeyTypeException before anything is deleted.
                if (key.IsForObject("MonitoringRule"))
                {
                    DeleteMonitoredFields(monitoringRuleKey);
                    objMonitoringRuleCatalog.Clear();
                    MonitoringRule.SetColumnsForId(ref objMonitoringRuleCatalog, monitoringRuleKey);

                    if (objMonitoringRuleCatalog.Select(1))
                    { 
                        objMonitoringRuleCatalog.Delete(); 
                    }
                    else
                    {
                        // This is raised after the field rows for the key were already deleted.
                        throw new MxFindObjectException();
                    }
                }
                else
                {
                    throw new MxKeyTypeException(monitoringRuleKey);
                }
            }
            catch(System.Runtime.InteropServices.COMException e)
            {
                throw new MxMaAccessComException(e.ToString());
            }
        }


        /// <summary>
        /// Deletes by the rule's own key through the string overload.
        /// </summary>
        public void Delete(MonitoringRule monitoringRule)
        {
            this.Delete(monitoringRule.m_key.ToString());
        }

        /// <summary>
        /// Removes the user's CSCase rule and Opportunity rule, skipping either one that does not
        /// exist.
        /// </summary>
        internal void DeleteAllForUser(string userKey)
        {
            MonitoringRule rule = Read(userKey, MonitoringRuleType.CSCase);
            if(rule != null)
                Delete(rule.m_key.ToString());
            rule = Read(userKey, MonitoringRuleType.Opportunity);
            if (rule != null)
                Delete(rule.m_key.ToString());
        }
        
        /// <summary>
        /// Both catalog objects are released before the base class disposes, and the finally block
        /// ensures the base still runs if a release throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    ReleaseCatalog();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);

        }
    }
    
    /// <summary>
    /// One user-defined-field data row (object name "UDFData"), identified by the pair of Table_Id
    /// and Type_Id.
    /// </summary>
    [Serializable]
    public class ImportMapping : MxAbObject
    {
        /// <summary>
        /// Key parts; internal, so callers outside the assembly set them only through ResetKey.
        /// </summary>
        internal MxInteger Table_Id;
        internal MxInteger Type_Id;
        public MxString Data; 
        /// <summary>
        /// Owner user key; empty means the row is not private.
        /// </summary>
        public MxString Owner;
        
        /// <summary>
        /// The constructor calls Reset, so every field exists and FieldList is filled from the
        /// start.
        /// </summary>
        public ImportMapping()
        {
            this.Reset();
        }

        /// <summary>
        /// Restores default values; fields are created and added to FieldList only on the first
        /// call, so repeated calls reset values without adding duplicate entries.
        /// </summary>
        public void Reset()
        {
            #region UDFDefinition Info

            MxInteger oInt = this.Table_Id;
            if (null == oInt)
            {
                // A label id string is passed only when populateFieldLabels is set, otherwise the
                // label is empty; the remaining arguments are passed as given.
                MxInteger pMxInteger = new MxInteger("Table_Id", populateFieldLabels ? "12322" : "", 0, 59999, false);
                this.Table_Id = pMxInteger;
                this.FieldList.Add(pMxInteger);
            }
            else
            {
                oInt.m_iValue = 0;
            }

            oInt = this.Type_Id;
            if (null == oInt)
            {
                MxInteger pMxInteger = new MxInteger("Type_Id", populateFieldLabels ? "12325" : "", 0, 999999999, false);
                this.Type_Id = pMxInteger;
                this.FieldList.Add(pMxInteger);
            }
            else
            {
                oInt.m_iValue = 0;
            }

            #endregion

            #region UDFData Info

            MxString oStr = this.Data;
            if (null == oStr)
            {
                MxString pMxString = new MxString("UDF_DATA", populateFieldLabels ? "12323" : "", 0, 999999, true);
                this.Data = pMxString;
                this.FieldList.Add(pMxString);
            }
            else
            {
                oStr.m_sValue = "";
            }

            oStr = this.Owner;
            if (null == oStr)
            {
                MxString pMxString = new MxString("OWNER", populateFieldLabels ? "12306" : "", 0, 60, true);
                this.Owner = pMxString;
                this.FieldList.Add(pMxString);
            }
            else
            {
                oStr.m_sValue = "";
            }

            #endregion
            // Rebuilds the key from the reset Table_Id and Type_Id.
            __ResetKey();
        }

        /// <summary>
        /// Fills the fields from a misc record and always returns true.
        /// </summary>
        internal bool GetDataFrom(BridaTix.IMisc a)
        {
            #region UDFDefinition Info

            String ostring;
            int ointeger;

            ointeger = a.Table_Id;
            Table_Id.m_iValue = ointeger;
            ointeger = a.Type_Id;
            Type_Id.m_iValue = ointeger;


            #endregion

            #region UDFData Info

            ostring = a.TextCol;
            this.Data.m_sValue = ostring;

            // A record whose Private flag is 0 gets an empty Owner; any other value stores the
            // user key built from Owner_Id.
            if (0 == a.Private)
            {
                Owner.m_sValue = "";
            }
            else
            {
                ostring = User.GetUserKeyFromId(a.Owner_Id);
                Owner.m_sValue = ostring;
            }

            #endregion

            // The key is rebuilt from the copied Table_Id and Type_Id, so it tracks the loaded
            // record.
            __ResetKey();

            return true;
        }

        /// <summary>
        /// Writes the fields into a misc record; each column is assigned only when
        /// FieldPublicEqual, which also gets d by reference, returns true. The second parameter is
        /// not read here, and the result is always true.
        /// </summary>
        virtual internal bool CopyToObject(BridaTix.IMisc a, bool b, ref bool d)
        {
            #region UDFDefinition Info

            int oValue = Table_Id.m_iValue;

            if (FieldPublicEqual(a.Table_Id, oValue, ref d))
            {
                BridaTix.IMisc afias = a;

                int invariantValue = Table_Id.m_iValue;
                {
                    afias.Table_Id = invariantValue;
                }
            }

            oValue = Type_Id.m_iValue;
            if (FieldPublicEqual(a.Type_Id, oValue, ref d))
            {
                a.Type_Id = Type_Id.m_iValue;
            }



            #endregion

            #region UDFData Info

            string pZString1 = this.Data.m_sValue;
            if (FieldPublicEqual(a.TextCol, pZString1, ref d))
            {
                a.TextCol = this.Data.m_sValue;
            }

            string pZString2 = this.Owner.m_sValue;
            // A non-empty Owner marks the record private and writes the owner's user id; an empty
            // Owner sets Private to 0 and leaves Owner_Id as it was.
            if (0 != pZString2.Length)
            {
                string sUserId = User.GetUserIdFromKey(this.Owner.m_sValue);
                if (FieldPublicEqual(a.Private, 1, ref d))
                {
                    a.Private = 1;
                }
                if (FieldPublicEqual(a.Owner_Id, sUserId, ref d))
                {
                    a.Owner_Id = sUserId;
                }
            }
            else if (FieldPublicEqual(a.Private, 0, ref d))
            {
                a.Private = 0;
            }

            #endregion

            return true;
        }

        /// <summary>
        /// The key's object name is always "UDFData", and its value joins the string forms of
        /// Table_Id and Type_Id with a comma.
        /// </summary>
        virtual internal void __ResetKey()
        {
            this.m_key.ObjectName = "UDFData";
            this.m_key.Value = this.Table_Id.ToString() + "," + this.Type_Id.ToString();
        }

        /// <summary>
        /// Applies this mapping's own key as the record's key filter.
        /// </summary>
        internal void GetKeyColumns(ref BridaTix.IMisc a)
        {
            ImportMapping.GetKeyColumns(ref a, this.m_key.ToString());
        }

        /// <summary>
        /// Sets Table_Id and Type_Id on the record inside one sub-filter; UDFData and UDFDefLink
        /// keys are handled the same way.
        /// </summary>
        internal static void GetKeyColumns(ref BridaTix.IMisc a, string sKey)
        {
            MxKey pMxKey = new MxKey(sKey);
            if (pMxKey.IsForObject("UDFData"))
            {
                a.SubFilterStart(true, false);
                // Convert.ToInt32 throws a FormatException when a key part is not numeric.
                a.Table_Id = Convert.ToInt32(pMxKey.Value1);
                a.Type_Id = Convert.ToInt32(pMxKey.Value2);
                a.SubFilterEnd();
            }
            else if (pMxKey.IsForObject("UDFDefLink"))
            {
                a.SubFilterStart(true, false);
                a.Table_Id = Convert.ToInt32(pMxKey.Value1);
                a.Type_Id = Convert.ToInt32(pMxKey.Value2);
                a.SubFilterEnd();
            }
            else
            {
                // Keys for any other object type are rejected.
                throw new MxKeyTypeException(sKey);
            }
        }

        /// <summary>
        /// Takes the two key parts from either key type; a UDFDefLink key is stored back under the
        /// "UDFData" name by __ResetKey.
        /// </summary>
        public override void ResetKey(string sKey)
        {
            MxKey pMxKey = new MxKey(sKey);
            if (pMxKey.IsForObject("UDFData") || pMxKey.IsForObject("UDFDefLink"))
            {
                Table_Id.m_iValue = Convert.ToInt32(pMxKey.Value1);
                Type_Id.m_iValue = Convert.ToInt32(pMxKey.Value2);
            }
            else
            {
                throw new MxKeyTypeException(sKey);
            }

            // Called only after both parts are set, so the rebuilt key matches the fields.
            this.__ResetKey();
        }

        /// <summary>
        /// Holds no resources of its own, so both paths only pass the flag to the base class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    base.Dispose(true);
                }
                finally
                {

                }
            }
            else
            {
                base.Dispose(false);
            }

        }
    }

    #region Mapping Collections

    #region ImportMappingList
    /// <summary>
    /// Collection of ImportMapping objects.
    /// This collection can be used to manage a collection of ImportMapping objects. The ImportMappingList
    /// supports Add, Remove, and Item methods.
    /// </summary>
    [Serializable()]
    public class ImportMappingList : System.Collections.CollectionBase, IDisposable
    {
        /// <summary>
        /// Initialize the ImportMappingList instance
        /// </summary>
        public ImportMappingList()
        {

        }

       
        /// <summary>
        /// Adds a ImportMapping instance to the current collection
        /// </summary>
        /// <param name="pImportMapping">ImportMapping instance that needs to be added to the collection</param>
        /// <returns>The zero-based index at which the value has been added.</returns>
        public int Add(ImportMapping pImportMapping)
        {
            // Returns the index of the new item from the underlying list.
            return this.List.Add(pImportMapping);
        }

        /// <summary>
        /// Removes the ImportMapping instance that specified by iIndex parameter
        /// </summary>
        /// <param name="iIndex">Zero-based index of the item to remove.</param>
        public void Remove(int iIndex)
        {
            // Valid indexes run from 0 to Count minus 1; any other index raises OverflowException
            // instead of the usual range exception.
            if ((iIndex >= 0) && (iIndex < this.Count))
            {
                this.List.RemoveAt(iIndex);
            }
            else
            {
                throw new OverflowException("Value is out of range");
            }
        }
        /// <summary>
        /// Insert a ImportMapping instance in the current collection at a specific location.
        /// </summary>
        /// <param name="index">The zero-based index at which value should be inserted.</param>
        /// <param name="value">The ImportMapping instance to insert.</param>
        public void Insert(int index, ImportMapping value)
        {
            // Index checking here is left to CollectionBase, which throws
            // ArgumentOutOfRangeException for a bad index.
            this.List.Insert(index, value);
        }

        /// <summary>
        /// Replace a existing ImportMapping instance with another ImportMapping instance
        /// </summary>
        /// <param name="index">The zero-based index at which value should be inserted.</param>
        /// <param name="value">The ImportMapping instance to insert.</param>
        public void SetItem(int index, ImportMapping value)
        {
            // Replaces the item in place; a bad index is rejected by CollectionBase.
            this.List[index] = value;
        }

        /// <summary>
        /// Return a ImportMapping instance which is matching the sKey parameter
        /// </summary>
        /// <param name="sKey">Key value for the search</param>
        /// <returns>ImportMapping instance that is found in the list matching sKey</returns>
        public ImportMapping GetItem(string sKey)
        {
            // Linear scan comparing each key's string form with string.CompareTo; the first match
            // is returned, so duplicate keys return the earlier item.
            for (int i = 0; i < this.List.Count; i++)
            {
                ImportMapping pImportMapping = this.List[i] as ImportMapping;
                if (0 == pImportMapping.m_key.ToString().CompareTo(sKey))
                {
                    return pImportMapping;
                }
            }

            // A key that matches no item raises MxFindObjectException instead of returning null.
            throw new MxFindObjectException(sKey);
        }

        /// <summary>
        /// Return a ImportMapping instance which is matching the sKey parameter
        /// </summary>
        /// <param name="sKey">Key value for the search</param>
        /// <returns>ImportMapping instance that is found in the list matching sKey</returns>
        public ImportMapping this[string sKey]
        {
            // Same scan and same not-found exception as GetItem.
            get
            {
                for (int i = 0; i < this.List.Count; i++)
                {
                    ImportMapping pImportMapping = this.List[i] as ImportMapping;
                    if (0 == pImportMapping.m_key.ToString().CompareTo(sKey))
                    {
                        return pImportMapping;
                    }
                }

                throw new MxFindObjectException(sKey);
            }
        }

        /// <summary>
        /// Return a ImportMapping instance stored at a specific index location
        /// </summary>
        /// <param name="index">The zero-based index.</param>
        /// <returns>ImportMapping instance which is stored in the index specified by the value of the index parameter</returns>
        public ImportMapping this[int index]
        {
            get
            {
                // The stored item is cast with as, so an item that is not an ImportMapping comes
                // back as null.
                return this.List[index] as ImportMapping;
            }
            set
            {
                this.List[index] = value;
            }
        }

        /// <summary>
        /// Disposes the collection
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Disposes the collection
        /// </summary>
        public void Dispose()
        {
            // Dispose(bool) does nothing here; finalization is suppressed after it runs.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    #endregion

    #endregion
}
