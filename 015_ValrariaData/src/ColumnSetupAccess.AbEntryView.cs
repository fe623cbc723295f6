/*
 * Turns a saved column setup into DataTables for address-book entries and users, forwards the
 * task-view overloads, and inserts, updates and deletes column setups. ReadAbEntryView is the main
 * path. It loads and sorts the setup's columns and reads the entries with one extra row to detect
 * more data. It then gathers lookup tables only for the columns that need them and fills one row
 * per entry, reporting each row to an optional callback. The reads share instance state that each
 * call resets at its start: the culture, the running totals and the cancel flag. The insert,
 * update and delete methods all go through the shared m_pColumns object in the order Clear, key,
 * Select, act, EndSelect.
 */
using BridaTix;
using Valraria.SharedUtilities;
using System;
using System.Collections;
using System.Data;
using System.Runtime.InteropServices;

namespace Valraria.Data
{
  public partial class ColumnSetupAccess : MxAbAccessFiscal
  {
    /// <summary>
    /// Forwards to the full task-view overload with true after bCarryForward and false for the two
    /// flags after bIncludeAppointment, passing the callback and owner key through.
    /// </summary>
    public DataTable ReadTaskView(string sColumnSetupKey, string sSearchString, int iMaxRecords, string sCultureString, Hashtable pUsersAndGroupsHash, bool bCarryForward, ref TaskList pTaskList, ref AppointmentList pApptList, bool bIncludeAppointment, string sApptSearchString, ColumnSetupAccess.OnReadViewDelegate onReadViewDelegate, string OwnerKey)
    {
      return ReadTaskView(sColumnSetupKey, sSearchString, iMaxRecords, sCultureString, pUsersAndGroupsHash, bCarryForward, true, ref pTaskList, ref pApptList, bIncludeAppointment, false, false, sApptSearchString, onReadViewDelegate, OwnerKey);
    }


    /// <summary>
    /// Same forwarding as the other task overloads, with no per-row callback and an empty owner
    /// key.
    /// </summary>
    public DataTable ReadTaskView(string sColumnSetupKey, string sSearchString, int iMaxRecords, string sCultureString, Hashtable pUsersAndGroupsHash, bool bCarryForward, ref TaskList pTaskList, ref AppointmentList pApptList, bool bIncludeAppointment, string sApptSearchString)
    {
      string OwnerKey = "";
      return ReadTaskView(sColumnSetupKey, sSearchString, iMaxRecords, sCultureString, pUsersAndGroupsHash, bCarryForward, true, ref pTaskList, ref pApptList, bIncludeAppointment, false, false, sApptSearchString, null, OwnerKey);
    }

    public DataTable ReadTaskView(string sColumnSetupKey, string sSearchString, int iMaxRecords, string sCultureString, Hashtable pUsersAndGroupsHash, bool bCarryForward, ref TaskList pTaskList, ref AppointmentList pApptList, bool bIncludeAppointment, string sApptSearchString, string OwnerKey)
    {
      // Same as the callback overload above, but with no callback.
      return ReadTaskView(sColumnSetupKey, sSearchString, iMaxRecords, sCultureString, pUsersAndGroupsHash, bCarryForward, true, ref pTaskList, ref pApptList, bIncludeAppointment, false, false, sApptSearchString, null, OwnerKey);
    }


    public DataTable ReadTaskView(string sColumnSetupKey, string sSearchString, int iMaxRecords, string sCultureString)
    {
      // Shortest task form: no user/group hash, and bCarryForward false.
      return ReadTaskView(sColumnSetupKey, sSearchString, iMaxRecords, sCultureString, null, false);
    }

    public DataTable ReadAbEntryView(string sColumnSetupKey, string sSearchString, string sExtraCondition, int iMaxRecords, string sCultureString, Hashtable pUsersAndGroupsHash, ColumnSetupAccess.OnReadViewDelegate onReadViewDelegate, ArrayList PhoneNumbers)
    {
      // The culture is stored on the instance because FillDataTable receives it per row, and later
      // reads replace it.
      m_oObjectCulture = MxField.GetCultureInfoFromCode(sCultureString);
      MxDurationNames durationNames = MxDuration.GetDurationNames(MxAbObject.GetAddressBookKeyFromConnectionId(m_pMaHost, m_sLoginString), GetLoggedInUserId());
      // Running totals and the cancel flag belong to the instance, so they are reset here before
      // any rows are produced.
      m_pRunningTotals.Clear();
      _bReadViewCancelled = false;
      ColumnList columnList = ReadColumnList(sColumnSetupKey, false);
      // A setup with no columns gives an empty table with no schema, and no entries are read.
      if (columnList.Count == 0)
      {
        return new DataTable();
      }
      ArrayList columnNameList = GetSortedColumns(columnList);
      FilterDetailFieldColumns(ref columnList, columnNameList);
      bool bIncludeEmailType = ReadViewHasEmailTypeColumn(columnList);
      DataTable dataTable = CreateDataTable(columnList);
      // A caller may pass a prepared user/group hash to avoid rebuilding it for every view; a null
      // hash makes the method build one here.
      Hashtable userAndGroupHash = pUsersAndGroupsHash;
      if (pUsersAndGroupsHash == null)
        userAndGroupHash = GetUsersAndGroupsHash();

      Hashtable currencyHash = new Hashtable();
      string sCorporateCurrencyKey = ReadCorporateCurrencyKey();
      // The currency lookup gets its single entry only when a corporate currency key exists;
      // otherwise FillDataTable gets an empty hash.
      if (0 < sCorporateCurrencyKey.Length)
      {
        string sPrefix = ReadCurrencyPrefix(sCorporateCurrencyKey);
        string sText1 = StringResource.Get(17518);
        string sText2 = StringResource.Get(23521);
        currencyHash.Add("", sText2 + sText1 + sText2 + sText1 + sPrefix);
      }
      Hashtable territoryHash = GetTerritoryHash();

      AbEntryAccess abEntryAccess = new AbEntryAccess(m_pMaHost, m_sLoginString);
      abEntryAccess._bReadViewCancelled = false;
      AbEntryList abEntryList;
      bool bMoreRows = false;
      // When the search contains the text of resource 81291, that text is swapped for resource
      // 53245, and the read is capped at 200 rows sorted by entry name. In that case iMaxRecords
      // is ignored and bMoreRows stays false.
      if (0 <= sSearchString.IndexOf(StringResource.Get(81291)))
      {
        sSearchString = sSearchString.Replace(StringResource.Get(81291), StringResource.Get(53245));
        abEntryList = abEntryAccess.ReadListFull(sSearchString, sExtraCondition, columnNameList, true, "EntryAll.Entry_EntryName", 200);
      }
      else
      {
        // One row beyond the limit is requested so the method can tell whether more exist. For
        // example, iMaxRecords 50 requests 51. A limit of zero or less is passed through
        // unchanged.
        if (iMaxRecords > 0)
          iMaxRecords++;
        abEntryList = abEntryAccess.ReadListFull(sSearchString, sExtraCondition, columnNameList, true, iMaxRecords);

        // With the limit of 50 raised to 51, receiving 51 entries gives 51 > 50, so bMoreRows is
        // true and the 51st entry is dropped, leaving 50. Receiving 50 or fewer leaves bMoreRows
        // false.
        if (iMaxRecords >= 1 && abEntryList != null && abEntryList.Count > 0 && abEntryList.Count > iMaxRecords - 1)
          bMoreRows = true;
        else
          bMoreRows = false;

        if (bMoreRows)
          abEntryList.Remove(abEntryList.Count - 1);
      }
      if (abEntryAccess != null)
        abEntryAccess.Dispose();

      // Starts empty so the email-type lookup below has a set to join even when no column needs
      // related-record data.
      ValueDataSet valueDataSet = new ValueDataSet();
      bool hasPartnerColumn = false;
      bool hasManagerColumn = false;
      bool hasClientColumn = false;
      bool hasParentColumn = false;
      int index = 0;

      if (0 < columnList.Count)
      {
        // Scans every column once, setting a flag when the column's text mentions a partner,
        // manager, client or parent field. Each lookup table is then built only when at least one
        // column needs it.
        for (; ; )
        {
          Column column = columnList.GetByIndex(index) as Column;
          column.FindMergePatterns();
          string sAbType = column.Text.m_sValue;
          if (sAbType.IndexOf("PartnerOf", StringComparison.Ordinal) > -1)
            hasPartnerColumn = true;
          if (sAbType.IndexOf("EntryAll.ManagerKey", StringComparison.Ordinal) > -1)
            hasManagerColumn = true;
          if (sAbType.IndexOf("EntryAll.ClientKey", StringComparison.Ordinal) > -1)
            hasClientColumn = true;
          if (sAbType.IndexOf("EntryAll.ParentKey", StringComparison.Ordinal) > -1)
            hasParentColumn = true;
          index++;
          if (index >= columnList.Count)
          {
              break;
          }
        }
        // The partner lookup replaces the whole data set, so it has to run before the other
        // lookups add to it. Moving it later would discard their tables.
        if (hasPartnerColumn)
          valueDataSet = GetAbEntryPartnerDataSet(abEntryList);
        if (hasManagerColumn)
          valueDataSet.AddSingleRowDictionary("AccountManagerName", GetAbEntryAccountManagerTable(abEntryList));
        if (hasClientColumn)
          valueDataSet.AddSingleValueDictionary("ClientName", GetAbEntryCientNameTable(abEntryList, columnNameList));
        if (hasParentColumn)
          valueDataSet.AddSingleValueDictionary("ParentCompanyName", GetAbEntryReportsToTable(abEntryList));
      }

      // The email-type flag was computed before the table was built, from the "@@EmailTypeContent"
      // marker in column text.
      if (bIncludeEmailType)
        valueDataSet.AddSingleValueDictionary("EmailTypeContent", GetAbEntryEmailTypeTable(abEntryList));
      IEnumerator enumerator = abEntryList.GetEnumerator();
      int rowNumber = 0;

      while (enumerator.MoveNext())
      {
        AbEntry abEntry = enumerator.Current as AbEntry;
        // The row type is the entry's runtime class name with the "Valraria.Data." prefix removed.
        // Leads get "|Lead" appended, so a lead of class X becomes "X|Lead".
        string rowType = abEntry.GetType().ToString().Replace("Valraria.Data.", "");

        if (1 == abEntry.LeadStatus.m_iValue)
          rowType += "|Lead";

        string pRecordKey = abEntry.m_key.ToString();

        // FillDataTable receives the entry's own key as the record key and no second object. All
        // the lookup hashes built above reach it through this one call per entry.
        FillDataTable(dataTable, abEntry, null, userAndGroupHash, currencyHash, territoryHash, columnList, durationNames, pRecordKey, rowType, m_oObjectCulture, valueDataSet, false);

        // The callback runs after each row is added, with a 1-based count, the table so far and
        // the more-rows flag. The count only advances when a callback is given.
        if (onReadViewDelegate != null)
        {
          rowNumber++;
          onReadViewDelegate(rowNumber, dataTable, bMoreRows);
        }

        // One phone number is added per filled row, in row order, so PhoneNumbers[i] matches row
        // i.
        if (PhoneNumbers != null)
        {
          PhoneNumbers.Add(abEntry.GetAvailablePhone());
        }
      }
      // Makes string comparisons in later selects, sorts and filters on the table case-sensitive.
      dataTable.CaseSensitive = true;
      // Clears the parent key that ReadAbEntryRelatedView sets, so a later plain read does not
      // inherit it.
      m_sRelatedParentKey = null;
      return dataTable;
    }

    public DataTable ReadAbEntryView(string sColumnSetupKey, string sSearchString, string sExtraCondition, int iMaxRecords, string sCultureString, Hashtable pUsersAndGroupsHash, ArrayList PhoneNumbers)
    {
      // Forwards with no per-row callback.
      return this.ReadAbEntryView(sColumnSetupKey, sSearchString, sExtraCondition, iMaxRecords, sCultureString, pUsersAndGroupsHash, null, PhoneNumbers);
    }


    public DataTable ReadAbEntryView(string sColumnSetupKey, string sSearchString, string sExtraCondition, int iMaxRecords, string sCultureString, Hashtable pUsersAndGroupsHash, ColumnSetupAccess.OnReadViewDelegate onReadViewDelegate)
    {
      // Forwards without collecting phone numbers.
      return this.ReadAbEntryView(sColumnSetupKey, sSearchString, sExtraCondition, iMaxRecords, sCultureString, pUsersAndGroupsHash, onReadViewDelegate, null);
    }


    public DataTable ReadAbEntryView(string sColumnSetupKey, string sSearchString, int iMaxRecords, string sCultureString, Hashtable pUsersAndGroupsHash, ColumnSetupAccess.OnReadViewDelegate onReadViewDelegate)
    {
      // Forwards with no extra condition and no phone list.
      return this.ReadAbEntryView(sColumnSetupKey, sSearchString, null, iMaxRecords, sCultureString, pUsersAndGroupsHash, onReadViewDelegate, null);
    }

    public DataTable ReadAbEntryView(string sColumnSetupKey, string sSearchString, int iMaxRecords, string sCultureString, Hashtable pUsersAndGroupsHash)
    {
      // Forwards with no callback.
      return this.ReadAbEntryView(sColumnSetupKey, sSearchString, iMaxRecords, sCultureString, pUsersAndGroupsHash, null);
    }

    public DataTable ReadAbEntryView(string sColumnSetupKey, string sSearchString, int iMaxRecords, string sCultureString)
    {
      // Forwards with neither a user/group hash nor a callback, so the hash is built inside the
      // read.
      return this.ReadAbEntryView(sColumnSetupKey, sSearchString, iMaxRecords, sCultureString, null, null);
    }

    public DataTable ReadAbEntryRelatedView(string sColumnSetupKey, string sSearchString, int iMaxRecords, string sCultureString, string ParentKey, ColumnSetupAccess.OnReadViewDelegate onReadViewDelegate)
    {
      // The parent key lives on the instance only for the length of this read; ReadAbEntryView
      // resets it to null before returning.
      this.m_sRelatedParentKey = ParentKey;
      return this.ReadAbEntryView(sColumnSetupKey, sSearchString, null, iMaxRecords, sCultureString, null, onReadViewDelegate, null);
    }

    public DataTable ReadAbEntryRelatedView(string sColumnSetupKey, string sSearchString, int iMaxRecords, string sCultureString, string ParentKey)
    {
      // Forwards without a per-row callback.
      return this.ReadAbEntryRelatedView(sColumnSetupKey, sSearchString, iMaxRecords, sCultureString, ParentKey, null);
    }


    /// <summary>
    /// Builds a user table with a fixed layout; each display column has a matching _Sort column
    /// holding the same value.
    /// </summary>
    /// <summary>
    /// True when a column shows the e-mail types of the entry's address (the "@@EmailTypeContent"
    /// data-set marker), so the view has to read them.
    /// </summary>
    private bool ReadViewHasEmailTypeColumn(ColumnList columnList)
    {
      // Stops at the first column whose text contains the marker; an empty column list returns
      // false.
      foreach (Column column in columnList.Values)
      {
        if (column.Text.m_sValue.IndexOf("@@EmailTypeContent", StringComparison.Ordinal) > -1)
          return true;
      }
      return false;
    }

    public DataTable ReadUserView(string columnSetupKey, string sSearchString, int maxRecords, string cultureString)
    {
      m_oObjectCulture = MxField.GetCultureInfoFromCode(cultureString);
      // The table is named "o_user" and the same name is written into each row's DataTable column.
      DataTable dataTable = new DataTable("o_user");
      dataTable.Columns.Add("UserId", typeof(string));
      dataTable.Columns.Add("DataTable", typeof(string));
      dataTable.Columns.Add("User_Id", typeof(string));
      dataTable.Columns.Add("RecordKey", typeof(string));
      dataTable.Columns.Add("User_Name", typeof(string));
      dataTable.Columns.Add("User_Name_Sort", typeof(string));
      dataTable.Columns.Add("User_FirstName", typeof(string));
      dataTable.Columns.Add("User_FirstName_Sort", typeof(string));
      dataTable.Columns.Add("User_LastName", typeof(string));
      dataTable.Columns.Add("User_LastName_Sort", typeof(string));
      dataTable.Columns.Add("Department", typeof(string));
      dataTable.Columns.Add("Department_Sort", typeof(string));
      dataTable.Columns.Add("User_Phone_1", typeof(string));
      dataTable.Columns.Add("User_Phone_1_Sort", typeof(string));
      dataTable.Columns.Add("Extension", typeof(string));
      dataTable.Columns.Add("Extension_Sort", typeof(string));
      dataTable.Columns.Add("User_Email_Address", typeof(string));
      dataTable.Columns.Add("User_Email_Address_Sort", typeof(string));
      dataTable.Columns.Add("Valraria75DisableAuthentication", typeof(string));
      dataTable.Columns.Add("Valraria75DisableAuthentication_Sort", typeof(string));
      dataTable.Columns.Add("Valraria75AuthenticationDisabledMySite", typeof(string));
      dataTable.Columns.Add("Valraria75AuthenticationDisabledMySite_Sort", typeof(string));
      // UserId is the primary key, so a second row with the same record key would be rejected by
      // Rows.Add.
      DataColumn[] primaryKey = new DataColumn[1]
      {
        dataTable.Columns["UserId"]
      };
      dataTable.PrimaryKey = primaryKey;
      try
      {
        ResourceAccess resourceAccess = new ResourceAccess(m_pMaHost, m_sLoginString);
        IUsers iUsers = null;
        // The users object is created through the host rather than with new, and it is released
        // through MxAccess when the loop ends.
        iUsers = m_pMaHost.CreateObject("MaUsers", m_sLoginString) as IUsers;
        iUsers.Clear();
        // Select returns false when no user is found, which leaves the table empty but still
        // renamed below. A true result makes the first user current, which is why a do/while loop
        // is used here.
        if (iUsers.Select(maxRecords))
        {
          do
          {
            string displayName = null;
            DataRow dataRow = dataTable.NewRow();
            // The key column holds the record key built from the user id, while User_Id and
            // RecordKey hold the raw id. The display name is looked up by that record key.
            dataRow["UserId"] = User.CreateRecordKey(iUsers.User_Id);
            dataRow["DataTable"] = "o_user";
            dataRow["User_Id"] = iUsers.User_Id;
            dataRow["RecordKey"] = iUsers.User_Id;
            displayName = resourceAccess.GetUserDisplayName(dataRow["UserId"].ToString());
            dataRow["User_Name"] = displayName;
            dataRow["User_Name_Sort"] = displayName;
            dataRow["User_FirstName"] = iUsers.User_FirstName;
            dataRow["User_FirstName_Sort"] = iUsers.User_FirstName;
            // The last-name column is filled from User_Name.
            dataRow["User_LastName"] = iUsers.User_Name;
            dataRow["User_LastName_Sort"] = iUsers.User_Name;
            dataRow["Department"] = iUsers.Department;
            dataRow["Department_Sort"] = iUsers.Department;
            dataRow["User_Phone_1"] = iUsers.User_Phone_1;
            dataRow["User_Phone_1_Sort"] = iUsers.User_Phone_1;
            dataRow["Extension"] = iUsers.User_Phone_1_Extension;
            dataRow["Extension_Sort"] = iUsers.User_Phone_1_Extension;
            dataRow["User_Email_Address"] = iUsers.User_Email_Address;
            dataRow["User_Email_Address_Sort"] = iUsers.User_Email_Address;
            string authenticationDisabled;
            // Bit 1 of Disabled drives the authentication column and bit 2 the MySite column. For
            // example, Disabled = 3 gives Yes/Yes, 2 gives No/Yes, and 0 gives No/No.
            if ((iUsers.Disabled & 1) != 0)
            {
              authenticationDisabled = "Yes";
            }
            else
            {
              authenticationDisabled = "No";
            }
            dataRow["Valraria75DisableAuthentication"] = authenticationDisabled;
            string authenticationDisabledSort;
            if ((iUsers.Disabled & 1) != 0)
            {
              authenticationDisabledSort = "Yes";
            }
            else
            {
              authenticationDisabledSort = "No";
            }
            dataRow["Valraria75DisableAuthentication_Sort"] = authenticationDisabledSort;
            string mySiteAuthenticationDisabled;
            if ((iUsers.Disabled & 2) != 0)
            {
              mySiteAuthenticationDisabled = "Yes";
            }
            else
            {
              mySiteAuthenticationDisabled = "No";
            }
            dataRow["Valraria75AuthenticationDisabledMySite"] = mySiteAuthenticationDisabled;
            string mySiteAuthenticationDisabledSort;
            if ((iUsers.Disabled & 2) != 0)
            {
              mySiteAuthenticationDisabledSort = "Yes";
            }
            else
            {
              mySiteAuthenticationDisabledSort = "No";
            }
            dataRow["Valraria75AuthenticationDisabledMySite_Sort"] = mySiteAuthenticationDisabledSort;
            dataTable.Rows.Add(dataRow);
          }
          while (iUsers.GetNext());
          iUsers.EndSelect();
        }
        MxAccess.ReleaseComObject(iUsers);
      }
      catch (COMException ex)
      {
        // COM failures are rethrown as the data layer's own exception carrying the full original
        // text.
        throw new MxMaAccessComException(ex.ToString());
      }
      // The pages read the record key as Key, the user id as DATA0001 and each shown column after it, in order,
      // as DATA0002... with its sort column as SORT0002...
      dataTable.Columns[0].ColumnName = "Key";
      dataTable.Columns[2].ColumnName = "DATA0001";
      // Starting at column 4, each value/sort pair is renamed by half its index. For example, i =
      // 4 renames User_Name to DATA0002 and SORT0002, and i = 20 gives DATA0010 and SORT0010 for
      // the MySite flag. Columns 1 and 3 keep their names.
      for (int i = 4; i < dataTable.Columns.Count; i += 2)
      {
        dataTable.Columns[i].ColumnName = "DATA" + (i / 2).ToString("0000");
        dataTable.Columns[i + 1].ColumnName = "SORT" + (i / 2).ToString("0000");
      }
      dataTable.CaseSensitive = true;
      return dataTable;
    }

    public void Insert(Valraria.Data.ColumnSetup pColumnSetup)
    {
      try
      {
        // m_pColumns is shared by Insert, Update and Delete, so it is cleared first to keep values
        // from an earlier call from being saved.
        m_pColumns.Clear();
        bool isChanged = false;
        if (!pColumnSetup.SaveToMxAccess(m_pColumns, true, ref isChanged))
        {
          throw new MxSaveObjectPropsException();
        }
        if (!m_pColumns.Insert())
        {
          throw new MxMaAccessInsertException(m_pColumns.GetLastEventDesc());
        }
        // After a successful insert, the stored values are loaded back into the caller's object.
        pColumnSetup.LoadFromMxAccess(m_pColumns);
      }
      catch (COMException ex)
      {
        throw new MxMaAccessComException(ex.ToString());
      }
    }

    public void Update(Valraria.Data.ColumnSetup pColumnSetup)
    {
      try
      {
        m_pColumns.Clear();
        // The shared object is filtered by the setup's key, so Select(1) reads at most that one
        // record. Finding none is reported as MxFindObjectException.
        ColumnSetup.PopulateMxAccessObjectWithKeyEx(ref m_pColumns, pColumnSetup.m_key.ToString());
        if (!m_pColumns.Select(1))
        {
          throw new MxFindObjectException();
        }
        bool isChanged = false;
        // Update writes only when SaveToMxAccess reports a change, so an unchanged setup is
        // neither written nor refreshed.
        if (!pColumnSetup.SaveToMxAccess(m_pColumns, false, ref isChanged))
        {
          throw new MxSaveObjectPropsException();
        }
        // A write is skipped entirely when SaveToMxAccess reports no change, but EndSelect still
        // runs.
        if (isChanged)
        {
          if (!m_pColumns.Update())
          {
            throw new MxMaAccessUpdateException(m_pColumns.GetLastEventDesc());
          }
          pColumnSetup.LoadFromMxAccess(m_pColumns);
        }
        m_pColumns.EndSelect();
      }
      catch (COMException ex)
      {
        throw new MxMaAccessComException(ex.ToString());
      }
    }

    public void Delete(string key)
    {
      try
      {
        // The key is checked to belong to "maColumns" before any record is touched. It is disposed
        // as soon as the check is done, and a key of another type throws MxKeyTypeException.
        MxKey mxKey = new MxKey(key);
        bool isColumnSetupKey = mxKey.IsForObject("maColumns");
        if (mxKey != null)
          mxKey.Dispose();
        if (!isColumnSetupKey)
        {
          throw new MxKeyTypeException(key);
        }
        m_pColumns.Clear();
        ColumnSetup.PopulateMxAccessObjectWithKeyEx(ref m_pColumns, key);
        if (!m_pColumns.Select(1))
        {
          throw new MxFindObjectException();
        }
        if (!m_pColumns.Delete())
        {
          throw new MxMaAccessDeleteException();
        }
        m_pColumns.EndSelect();
        // The sort settings saved for this setup are removed only after the record itself was
        // found and deleted.
        new ConfigSettingAccess(m_pMaHost, m_sLoginString).DeleteColumnSetupSortSettings(key);
      }
      catch (COMException ex)
      {
        throw new MxMaAccessComException(ex.ToString());
      }
    }

    public void Delete(Valraria.Data.ColumnSetup pColumnSetup)
    {
      // Deletes by the setup's key string, so the same type check and settings cleanup apply.
      Delete(pColumnSetup.m_key.ToString());
    }
  }
}
