using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Resources;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Text;
using BridaTix;
using Valraria.Data.Contracts.StubTypes;
using Valraria.SharedUtilities;
using Valraria.SharedUtilities.Calculation;

namespace Valraria.Data
{
  // MxAbAccess should never be allocated; exposed only as base of other concrete address book classes.
  public class MxAbAccess : MxAccess
  {
    internal string m_sLoginString;
    // The signed-in user's id: read from the connection on first use unless a caller sets it.
    private string m_sUserIdValue;
    internal string m_sUserId
    {
      get { if (m_sUserIdValue == null) m_sUserIdValue = GetLoggedInUserId(); return m_sUserIdValue; }
      set { m_sUserIdValue = value; }
    }
    // Set off by callers that only read. The data objects are opened by each access class's
    // constructor, so the flag changes nothing here.
    internal bool OpenDB = true;
    // Cleared by callers around a ReadList of a settings, catalog or favourite-list access, and set again after.
    internal bool IgnoreDeletes = true;
    internal Hashtable m_optionListCache;
    internal UserList m_userList;
    internal GroupList m_groupList;
    // Time zone of the logged-in user
    internal TimeZoneInfo m_userTimeZone;
    // Resource manager
    protected internal ResourceManager fieldNamesResource;
    // Resource manager
    protected ResourceManager alternateFieldNamesResource;
    /// <summary>
    /// Returns the current time in the signed-in user's time zone. The zone is looked up once and
    /// cached in m_userTimeZone. If the lookup fails or yields no zone, the result falls back to
    /// the server's local DateTime.Now.
    /// </summary>
    internal DateTime GetUserLocalTime()
    {
      DateTime result = DateTime.Now;
      try {
        // The lookup runs again on every call for as long as no zone has been found, so a user
        // with no stored zone costs a config read each time.
        if (this.m_userTimeZone == null) {
          String strLogInUserName;
          bool useDefault = false;
          strLogInUserName = User.GetUserKeyFromId(this.GetLoggedInUserId());
          ConfigSettingAccess configSettingAccess = new ConfigSettingAccess(this.m_pMaHost, this.m_sLoginString);
          configSettingAccess.GetUserTimeZoneInfo(strLogInUserName, ref this.m_userTimeZone, ref useDefault);
        }
        if (this.m_userTimeZone != null) {
          // The conversion starts from UtcNow rather than Now, so the server's own zone and DST
          // state never leak into the result.
          result = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, this.m_userTimeZone);
        }
      }
      catch (Exception) {
        result = DateTime.Now;
      }
      return result;
    }
    // The text of a cell of a read table: empty for a null or DBNull cell.
    private static String GetValue(object cell)
    {
      if (cell == null || cell is DBNull)
        return "";
      return cell.ToString();
    }
    internal void SetFieldNamesResource(ResourceManager rm)
    {
      this.fieldNamesResource = rm;
    }
    internal void SetAlternateFieldNamesResource(ResourceManager rm)
    {
      this.alternateFieldNamesResource = rm;
    }
    /// <summary>
    /// Strips leading characters that cannot start a number and trailing ones that cannot end it;
    /// '-', '.', ',' and digits count as numeric. For example, "$12.50" and "12.50 kg" become
    /// "12.50". Throws on null, and an empty string is returned unchanged.
    /// </summary>
    internal String TrimNonNumeric(String csvvalue)
    {
      int emptyIndex = 0, endIndex = 0;
      bool foundNumeric = false;
      // calculate the number of characters to strip at the front
      if (0 < csvvalue.Length) {
        for (int pos = 0; !foundNumeric && pos < csvvalue.Length; pos++) {
          sbyte ch = (sbyte) csvvalue[pos];
          switch (ch) {
            case 45: /* - */
            case 46: /* . */
            case 44: /* , */
              foundNumeric = true;
              break;

            default:
              if (ch >= 48 && ch <= 57) {
                foundNumeric = true;
              }
              else {
                emptyIndex++;
              }
              break;

          }
        }
      }
      // calculate the number of characters to strip at the end
      int lastgood = csvvalue.Length - 1;
      for (int i = lastgood; i > emptyIndex && i < csvvalue.Length && endIndex == lastgood - i; i--) {
        sbyte ch = (sbyte) csvvalue[i];
        switch (ch) {
          case 45: /* - */
          case 46: /* . */
          case 44: /* , */
            break;

          default:
            if (ch < 48 || ch > 57) {
              endIndex++;
            }
            break;

        }
      }
      if ((endIndex + emptyIndex) == 0) {
        return csvvalue;

      }
      else {
        // Substring length is Length minus both strip counts, so leading and trailing stripped
        // characters must never overlap.
        return csvvalue.Substring(emptyIndex, csvvalue.Length - endIndex - emptyIndex);
      }
    }
    /// <summary>
    /// Looks the field up by its logical name. If it is not found, the name itself is returned,
    /// exists stays false, and dbName and fieldType keep their incoming values. The type maps as
    /// MxDateTime to DATE, MxDouble to MONEY, and anything else to STRING.
    /// </summary>
    public virtual string GetFieldLabel(MxAbObject entry, string fieldName, ref string dbName, ref string fieldType, ref bool exists)
    {
      string ret = fieldName;
      exists = false;
      foreach (MxField fld in entry.FieldList) {
        if (fld.m_sFieldName == fieldName) {
          ret = fld.m_sFieldLabel;
          dbName = fld.m_PhysicalName;
          // The type test is exact, so subclasses of MxDateTime or MxDouble are reported as
          // STRING.
          if (fld.GetType().Equals(typeof(MxDateTime))) {
            fieldType = "DATE";
          }
          else if (fld.GetType().Equals(typeof(MxDouble))) {
            fieldType = "MONEY";
          }
          else {
            fieldType = "STRING";
          }
          exists = true;
          break;
        }
      }
      return ret;
    }
    public string GetFieldLabel(MxAbObject entry, string fieldName, string dbName, ref string fieldType)
    {
      bool exists = true;
      return GetFieldLabel(entry, fieldName, ref dbName, ref fieldType, ref exists);
    }
    public string GetFieldLabel(MxAbObject entry, string fieldName, ref string fieldType)
    {
      string dbName = fieldName;
      bool exists = true;
      return GetFieldLabel(entry, fieldName, ref dbName, ref fieldType, ref exists);
    }
    internal string GetFieldLabel(MxAbObject entry, string fieldName)
    {
      string fieldType = null;
      bool exists = true;
      string dbName = fieldName;
      return GetFieldLabel(entry, fieldName, ref dbName, ref fieldType, ref exists);
    }
    /// <summary>The shown text of the record's field of that name; "" when it has none.</summary>
    internal string ReadFieldText(MxAbObject entry, string fieldName)
    {
      foreach (MxField field in entry.FieldList)
      {
        if (field.FieldName == fieldName)
          return GetFieldDisplayValue(field) ?? "";
      }
      return "";
    }

    /// <summary>The record's field of that name as a number in this accessor's culture; 0 when it reads as none.</summary>
    internal double ReadFieldNumber(MxAbObject entry, string fieldName)
    {
      double dValue;
      double.TryParse(ReadFieldText(entry, fieldName ?? ""), System.Globalization.NumberStyles.Any,
                      m_oObjectCulture ?? System.Globalization.CultureInfo.CurrentCulture, out dValue);
      return dValue;
    }

    /// <summary>A search metric's function over values: COUNT their number, AVERAGE their mean (0 for none), any other their sum.</summary>
    internal static double AggregateMetric(string function, List<double> values)
    {
      if (function == "COUNT")
        return values.Count;
      double dSum = 0;
      foreach (double d in values)
        dSum += d;
      return function == "AVERAGE" ? (0 == values.Count ? 0 : dSum / values.Count) : dSum;
    }

    /// <summary>
    /// A metric's list rows sorted by sortColumn (sortOrder 0 ascending, else descending; unsorted when the
    /// table has no such column) and cut to numberOfRows when that is above 0; the table's extended properties kept.
    /// </summary>
    internal static DataTable SortAndCut(DataTable table, string sortColumn, int sortOrder, int numberOfRows)
    {
      DataRow[] rows = !string.IsNullOrEmpty(sortColumn) && table.Columns.Contains(sortColumn)
                       ? table.Select("", "[" + sortColumn + "] " + (sortOrder == 0 ? "ASC" : "DESC")) : table.Select();
      DataTable result = table.Clone();
      foreach (DataRow row in rows)
      {
        if (numberOfRows > 0 && result.Rows.Count >= numberOfRows)
          break;
        result.ImportRow(row);
      }
      foreach (object key in table.ExtendedProperties.Keys)
        result.ExtendedProperties[key] = table.ExtendedProperties[key];
      return result;
    }

    /// <summary>
    /// Builds the text shown for a field. Option-list fields are resolved through the option list,
    /// then through user or group keys, then fall back to the raw value. Plain fields are formatted
    /// by their type.
    /// </summary>
    internal string GetFieldDisplayValue(MxField fld)
    {
      string fldValue = "";
      if (fld.m_iOptionListId != 0) {
        bool found = false;
        OptionList optionList = new OptionList();
        // The option-list cache is keyed by option list id and lives for the life of this
        // accessor. Later edits to a list are not seen until a new accessor is made.
        System.Collections.Hashtable optionhash = m_optionListCache;
        if (((optionhash != null)) && optionhash.Contains(fld.m_iOptionListId)) {
          // Good! It is in the cache - no more reading needed!
          optionList = (m_optionListCache[fld.m_iOptionListId] as OptionList);
        }
        else {
          // ooops - must read the option list 
          if (m_optionListCache == null) {
            m_optionListCache = new Hashtable(); // no other option list has been read before
          }
          OptionAccess optionAccess = new OptionAccess(this.m_pMaHost, this.m_sLoginString);
          optionAccess.m_oObjectCulture = this.m_oObjectCulture;
          optionList = optionAccess.ReadList(fld);
          // Hashtable.Add throws on a duplicate key. That cannot happen here, because this branch
          // only runs when the id is missing.
          m_optionListCache.Add(fld.m_iOptionListId, optionList);
        }
        foreach (Option option in optionList) {
          if (option.m_sFieldVal == fld.ToString()) {
            fldValue = option.m_sDisplayVal;
            found = true;
            break;
          }
        }
        if (!found) {
          string userOrGroupKey = fld.ToString();
          MxKey key = new MxKey(userOrGroupKey);
          // Values missing from the option list may be user or group keys. Each list is read once
          // and cached, like the option lists.
          if (key.IsForObject("USERS")) {
            if (m_userList == null) {
              UserAccess userAccess = new UserAccess(this.m_pMaHost, this.m_sLoginString);
              m_userList = userAccess.ReadListLight("", 0);
            }
            foreach (User user in m_userList) {
              if (user.Key == userOrGroupKey) {
                if (user.DisplayName.Length > 0) {
                  fldValue = user.DisplayName;
                }
                else {
                  fldValue = user.UserId.m_sValue;
                }
                found = true;
                break;
              }
            }
            if (!found) {
              // Keys that no longer match a user get a deleted-user display name. Unmatched group
              // keys take the same path.
              fldValue = User.ComposeDeletedUserDisplayName(userOrGroupKey);
            }
          }
          else if (key.IsForObject(MxKey.GROUP_TAG)) {
            if (m_groupList == null) {
              GroupAccess groupAccess = new GroupAccess(this.m_pMaHost, this.m_sLoginString);
              m_groupList = groupAccess.ReadList("", 0);
            }
            foreach (Group group in m_groupList) {
              if (group.Key == userOrGroupKey) {
                // Group names are shown in square brackets so they can be told apart from user
                // names.
                fldValue = "[" + group.Name + "]";
                found = true;
                break;
              }
            }
            if (!found) {
              fldValue = User.ComposeDeletedUserDisplayName(userOrGroupKey);
            }
          }
          else {
            fldValue = fld.ToString();
          }
        }
      }
      else {
        if (fld.GetType().Equals(typeof(MxDateTime))) {
          MxDateTime mxdatetime = fld as MxDateTime;
          // A date with an empty string form yields null rather than "". Callers must handle null
          // here.
          if (!string.IsNullOrEmpty(mxdatetime.DateValue.ToString())) {
            fldValue = mxdatetime.ToString();
          }
          else {
            fldValue = null;
          }
        }
        else if (fld.GetType().Equals(typeof(MxDouble))) {
          double dblValue = (fld as MxDouble).m_dValue;
          // The value is rounded to 2 places, with midpoints going away from zero. For example,
          // 2.345 becomes 2.35 and -2.345 becomes -2.35.
          double rounded = System.Math.Round(dblValue, 2, MidpointRounding.AwayFromZero);
          // Casting double/money fields to string... puts out values in exponentiated values.. 
          // changed it to put out only two decimal places. 
          fldValue = string.Format(Resources.CdMoneyToStringFormat, rounded);
        }
        else {
          fldValue = fld.ToString();
        }
      }
      return fldValue;
    }
    /// <summary>
    /// Accepts a UDF definition key for either CONTACTS or UDF_DEFNS and uses Value1 as the numeric
    /// UDF type. Any other object type throws MxKeyTypeException.
    /// </summary>
    public string GetUdfLabel(string ownerKey, string udfDefinitionKey, ref string fieldType)
    {
      MxKey key = new MxKey(udfDefinitionKey);
      int udfType;

      // first extract the udf type from our definition key.
      // -- convert the udf number into our type and fieldname
      if (key.IsForObject("CONTACTS")) {
        udfType = Convert.ToInt32(key.Value1);
      }
      else if (key.IsForObject("UDF_DEFNS")) {
        udfType = Convert.ToInt32(key.Value1);
      }
      else {
        throw (new MxKeyTypeException(udfDefinitionKey));
      }
      // Now get the udf info for a particular udf

      return GetUdfLabel(ownerKey, udfType, ref fieldType);
    }
    /// <summary>
    /// Searches the contact UDF definitions first, then the detail-field definitions. If neither
    /// matches, an empty label comes back and fieldType is left unchanged.
    /// </summary>
    internal string GetUdfLabel(string ownerKey, int udfType, ref string fieldType)
    {
      // -- match the udf fieldname to the field associated with the udf type.
      String labelName = "";
      bool found = false;
      UdfAccess udfCoAccess = new UdfAccess(this.m_pMaHost, this.m_sLoginString);
      udfCoAccess.m_oObjectCulture = this.m_oObjectCulture;
      // First try the contact accessor.
      foreach (UdfDefinition udfDef in udfCoAccess.ReadUdfDefinitionList(ownerKey)) {
        if (udfDef.m_iTypeId == udfType) {
          labelName = udfDef.m_sFieldName;
          found = true;
          // Bits 8 to 12 of the style id hold the edit style. For example, a style id of 0x0200
          // gives 2, which is MONEY, and 0x0100 gives 1, which is DATE.
          int nEditStyle = (udfDef.m_iStyleId >> 8 & 0x1F);
          if (nEditStyle == 1) {
            fieldType = "DATE";
          }
          else if (nEditStyle == 2) {
            fieldType = "MONEY";
          }
          else {
            fieldType = "STRING";
          }
          break;
        }
      }
      if (!found) {
        // If the contact udf accessor didn't work...then maybe it's a detail udf?
        // Detail fields are found through the details accessor.
        DetailFieldAccess detailsAccess = new DetailFieldAccess(this.m_pMaHost, this.m_sLoginString);
        detailsAccess.m_oObjectCulture = this.m_oObjectCulture;
        foreach (UdfDefinition detailDef in detailsAccess.ReadUdfDefinitionList(ownerKey)) {
          if (detailDef.m_iTypeId == udfType) {
            labelName = detailDef.m_sFieldName;
            int nEditStyle = (detailDef.m_iStyleId >> 8 & 0x1F);
            if (nEditStyle == 1) {
              fieldType = "DATE";
            }
            else if (nEditStyle == 2) {
              fieldType = "MONEY";
            }
            else {
              fieldType = "STRING";
            }
            break;
          }
        }
      }
      return labelName;
    }
    internal string GetUdfLabel(string ownerKey, string udfDefinitionKey)
    {
      string presentationType = null;
      return GetUdfLabel(ownerKey, udfDefinitionKey, ref presentationType);
    }
    public string GetUdfValue(MxAbObject entry, string udfDefinitionKey)
    {
      // The separator is an empty string, and a null period is passed through to duration
      // formatting.
      return GetUdfValue(entry, udfDefinitionKey, ("" + ""), null);
    }
    internal string GetUdfValue(MxAbObject entry, string udfDefinitionKey, string separator, MxDurationNames period)
    {

      MxKey key = new MxKey(udfDefinitionKey);
      int udfType;

      // first extract the udf type from our definition key.
      // -- convert the udf number into our type and fieldname
      if (key.IsForObject("CONTACTS")) {
        udfType = Convert.ToInt32(key.Value1);
      }
      else if (key.IsForObject("UDF_DEFNS")) {
        udfType = Convert.ToInt32(key.Value1);
      }
      else {
        throw (new MxKeyTypeException(udfDefinitionKey));
      }
      // Now get the udf info for a particular udf

      return GetUdfValue(entry, udfType, separator, period);
    }
    internal string GetUdfValue(MxAbObject ab, int type, string separator, MxDurationNames period)
    {
      string value = "";

      // dig out the fieldinfo if any.
      MxField fldInfo = ab.FieldList[type.ToString()];
      if (fldInfo != null) {
        if (fldInfo.GetType().Equals(typeof(MxDateTime))) {
          MxDateTime mxdatetime = fldInfo as MxDateTime;
          if (!string.IsNullOrEmpty(mxdatetime.DateValue.ToString())) {
            value = mxdatetime.ToString();
          }
          else {
            value = null;
          }
        }
        else if (fldInfo.GetType().Equals(typeof(MxDouble))) {
          value = fldInfo.ToFriendlyString(this.m_oObjectCulture, separator);
        }
        else if (fldInfo.GetType().Equals(typeof(MxDuration))) {
          value = fldInfo.ToFriendlyString(this.m_oObjectCulture, separator, period);
        }
        else {
          value = fldInfo.ToString();
        }
      }
      return value;
    }
    /// <summary>
    /// With no groupBy, the result is a single value. It is "0" for no rows, column 0 for a
    /// one-column row, and otherwise column 1 of the first row. With groupBy, every row is joined
    /// into a headline string.
    /// </summary>
    internal string GetDashboardIndicatorValue(DataRow[] rows, string groupBy)
    {
      string value = "";

      string retValue = value;
      if (string.IsNullOrEmpty(groupBy)) {
        if (rows.Length <= 0) {
          retValue = "0";
        }
        else if (rows[0].ItemArray.Length == 1) {
          if (rows[0][0] != null) {
            retValue = GetValue(rows[0][0]);
          }
        }
        else if (rows[0][1] != null) {
          retValue = GetValue(rows[0][1]);
        }
      }
      else {
        // This is the headline dashboard value
        retValue = GetHeadlineIndicatorValue(rows);
      }
      return retValue;
    }
    internal string GetDashboardIndicatorValue(DataTable table, string groupBy)
    {
      return GetDashboardIndicatorValue(table.Select(), groupBy);
    }
    /// <summary>
    /// Produces "name, value" pairs joined by ", ". For example, rows (A,1) and (B,2) give "A, 1,
    /// B, 2". Blank names use the UnnamedGraph resource text.
    /// </summary>
    internal string GetHeadlineIndicatorValue(DataRow[] rows)
    {
      string sep = ", ";
      string value = "";

      string retValue = value;
      ResourceManager rm = new ResourceManager("Valraria.Data.Resources", this.GetType().Assembly);
      for (int i = 0; i < rows.Length; i++) {
        if (!string.IsNullOrEmpty(retValue)) {
          retValue += sep;
        }
        DataRow row = rows[i];
        // get the individual indicator name,value pair
        String ind_name;
        if (row[0] != null && !string.IsNullOrEmpty(row[0].ToString())) {
          ind_name = GetValue(row[0]);
        }
        else {
          ind_name = rm.GetString("UnnamedGraph");
        }
        String ind_value = GetValue(row[1]);
        retValue += (ind_name + sep + ind_value);

      }
      return retValue;
    }
    internal string GetLoggedInUserId()
    {
      object logvalue = null;
      this.m_pMaHost.GetConnectionUserId(this.m_sLoginString, out logvalue);
      // Always return upper-case user ids
      return logvalue.ToString().ToUpper();
    }
    /// <summary>
    /// Fills the given output collections. lstDurationFields is matched to arrDurationUdfIds by
    /// position, so both lists must stay in the same order.
    /// </summary>
    internal void ExpandDurationUdfs(UdfAccess udfAccess, String tableName, Valraria.SharedUtilities.Calculation.TableID calcTableId, ArrayList arrDurationUdfIds, List<int> lstArrDurUdfIds, Dictionary<int, UdfDefinition> dictNameToDef, Dictionary<int, String> dictionaryDurationFields)
    {
      /* DURATION EXPANSION BEGIN */
      // Go get if the contained duration UDFs need to be calculated.
      List<int> typeIdList = new List<int>();
      foreach (int value in arrDurationUdfIds) {
        typeIdList.Add(value);
      }
      UdfCalculation udfCalc = new UdfCalculation();
      List<String> lstDurationFields = udfCalc.GetDurationFields(calcTableId, this.m_sLoginString, this.m_pMaHost, typeIdList);

      int index;
      for (index = 0; index < arrDurationUdfIds.Count; index++) {
        int currentTypeId = (int)arrDurationUdfIds[index];

        // Find the ones that should be calculated. 
        if (index < lstDurationFields.Count && !string.IsNullOrEmpty(lstDurationFields[index]) &&
          dictionaryDurationFields.ContainsKey(currentTypeId) == false) {
          // Only the first column per type id is kept. Later duplicates of that type id are
          // ignored instead of throwing.
          dictionaryDurationFields.Add(currentTypeId, lstDurationFields[index]);
        }
      }

      List<int> udfIdList = new List<int>();

      for (int j = 0; j < lstDurationFields.Count; j++) {
        string column = lstDurationFields[j];

        if (string.IsNullOrEmpty(column) == false) {
          if (column == ("udf" + MaTables.ActivityId)) {
            column = MaTables.RegardingID;
          }
          if (column.StartsWith("$") == false) {
            // Columns that are not '$' expressions must be integer UDF ids. int.Parse throws on
            // anything else.
            int parsed = int.Parse(column);
            lstArrDurUdfIds.Add(parsed);
          }
          udfIdList.Add((int)arrDurationUdfIds[j]);

        }
        else {
          lstArrDurUdfIds.Add((int)arrDurationUdfIds[j]);
        }
      }
      if (udfIdList.Count > 0) {
        UdfDefinitionList udfList = udfAccess.ReadUdfDefinitionList(tableName, true, false, udfIdList);
        foreach (UdfDefinition udfDef in udfList) {
          int typeId = udfDef.m_iTypeId;
          // Dictionary.Add throws if a type id is already present in dictNameToDef, including from
          // an earlier call.
          dictNameToDef.Add(typeId, udfDef);
        }
      }
      /* DURATION EXPANSION END */
    }
    protected virtual void InitAbFields(ref IMaHost pMaHost, String sLoginString)
    {
      this.m_sLoginString = sLoginString;
      this.m_pMaHost = pMaHost;
      // This is the shared setup for derived constructors. It must run before any call that uses
      // m_pMaHost or m_sLoginString.
      this.m_bPopulateFieldLabels = true;
    }
    // Log in user is the one authenticated by Valraria. 
    [return: MarshalAs(UnmanagedType.U1)]
    protected bool IsLoggedInUserIdEqualTo(String sUserId)
    {
      String loginUserId = GetLoggedInUserId();
      return (0 == loginUserId.CompareTo(sUserId)) ? true : false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    protected bool IsFullTextSearchingSupportedForCode(int iType)
    {
      String szFieldList;
      bool bResult = false;
      try {
        szFieldList = "";
        switch (iType) {
          case 1: // Contact  
            // Each code maps to the fields that must all be full-text indexed. Any unknown code,
            // or a failure in the check, reports false.
            szFieldList = "LASTNAME+FIRSTNAME+ADDRESS1+TEL1+TEL2+ALT_EMAIL_ADDRESS+EMAIL_ADDRESS";
            break;
          case 2: // Company  
            szFieldList = "COMPANY_NAME+ADDRESS1+WEBPAGE+ALT_EMAIL_ADDRESS+EMAIL_ADDRESS";
            break;
          case 3: // events  
            szFieldList = "ADDR_SUBJECT+ADDR_DESCRIPTION+ADDR_NOTES+LOCATION";
            break;
          case 4: // opportunities  
            szFieldList = "SALES_STAGE_DECODE+ADDR_NAME+ADDR_DESCRIPTION+ADDR_NOTES";
            break;
        }
        if ((0 < szFieldList.Length)) {
          bResult = m_pMaHost.CheckFulltextIndexSupport(m_sLoginString, szFieldList);
        }
      }
      catch (Exception) {
        bResult = false;
      }
      return bResult;
    }
    public MxAbAccess()
    {
      bool isRefCountIncreased = false;
      try {
        m_userTimeZone = null;
        isRefCountIncreased = true;
      }
      finally {
        if (!isRefCountIncreased) {
          base.Dispose(true);
        }
      }
    }
    private void ReleaseResources()
    {
    }
    public string GetLoggedInDbServer()
    {
      object logvalue = null;
      this.m_pMaHost.GetConnectionDbServer(this.m_sLoginString, out logvalue);
      // Always return upper-case server names
      return logvalue.ToString().ToUpper();
    }
    public string GetLoggedInUserKey()
    {
      MxKey key = new MxKey();
      key.ObjectName = "USERS";
      // Always return upper-case user ids
      key.Value = this.GetLoggedInUserId();
      return key.ToString();
    }

    public string GetDashboardIndicatorValueString(DataTable table, string groupBy)
    {
      return GetDashboardIndicatorValue(table, groupBy);
    }

    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      if (disposing) {
        try {
          this.ReleaseResources();
        }
        finally {
          base.Dispose(true);
        }
      }
      else {
        base.Dispose(false);
      }
    }
      // Constants the callers use: each holds its own name.
      internal const string CompanyKeyName = "CompanyKeyName";
      internal const string ContactKeyName = "ContactKeyName";
      internal const string LeadKeyName = "LeadKeyName";
      internal const string SecondaryLeadKeyName = "SecondaryLeadKeyName";
  }
}
