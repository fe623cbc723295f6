/*
 * Builds DataTables of merged column values for entry views and provides the column-setup helpers
 * those views need. CreateDataTable and CreateTempDataTable lay out two leading cells plus one
 * text cell and one sort cell per column. The FillDataTable overloads gather a MergeParameters
 * bundle for one entry and its associates, and AddMergedRow asks each Column to merge its text and
 * sort text into the row. Every fill reads the instance state m_sColumnType, doEmptySortValues and
 * m_pPartnerTerritoryHasTerritoryHash. The table and the fill must use the same ColumnList so the
 * row array length matches the table's column count. Other helpers drop detail-field columns the
 * user cannot read, rewrite column id lists, build search filter strings, format currency and
 * fiscal months, and resolve a column setup's description by its privacy.
 */
using System;
using System.Web;
using System.Globalization;
using System.Text;
using System.Xml.XPath;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Security.Cryptography;
using System.Runtime.InteropServices;

using BridaTix;
using WebPCrypLib;

namespace Valraria.Data
{
	#region ColumnSetupAccess

	public partial class ColumnSetupAccess : MxAbAccessFiscal
	{    
		#region Private Member Variables

      /// <summary>
      /// Column setup record used by UpdateColumnSetup; it is cleared before and after each use so
      /// no filter carries over.
      /// </summary>
      private IColumns m_pColumns;
      private Hashtable reportModifierTable;

      private ArrayList m_pSortedColumns;
      private Hashtable m_pPartnerAssocIdArrayListHash;
      /// <summary>
      /// Passed as pTotalsHash into every MergeParameters this class builds, so all rows of one
      /// fill share it.
      /// </summary>
      private Hashtable m_pPartnerTerritoryHasTerritoryHash;

      /// <summary>
      /// When not null, the FillDataTable overload that takes a ValueDataSet looks up the entry's
      /// relationship of this type and appends its description to the entry's fields before
      /// merging.
      /// </summary>
      private string m_sColumnType = null;
      // The sorted user list cache, the running totals the view reads fill, and the parent key of a related view.
      private ArrayList m_pSortedUserList;
      private Hashtable m_pRunningTotals;
      private string m_sRelatedParentKey;

      /// <summary>
      /// The view value and sort value are passed by reference, so a handler can replace either one
      /// for the given column and entry.
      /// </summary>
      public delegate void ColumnSetup_FieldMergingHandler(Column column, MxAbObject entry, ref string sViewFieldValue, ref string sSortFieldValue);

      //Add the Delegate for DataTable Merger
      public ColumnSetup_FieldMergingHandler OnColFieldMerging;

      public bool skipSetFieldLabels = false;
      /// <summary>
      /// Copied onto each Column just before it merges in AddMergedRow, so changing it affects the
      /// next fill.
      /// </summary>
      public bool doEmptySortValues = false;
      // Set when a view read starts; a caller may set it to stop the read.
      internal bool _bReadViewCancelled;

		#endregion	

		#region Private Functions

      /// <summary>
      /// Lays out "COLNAME", "ENTRY_ID", then a text column and a sort column for each column,
      /// numbered from 1 and padded to four digits; for example, three columns give eight table
      /// columns, the last pair ending in "0003".
      /// </summary>
      private DataTable CreateDataTable (ColumnList columns)
      {
         DataTable dataTable = new DataTable();

         DataColumn dataColumn = dataTable.Columns.Add("COLNAME", typeof(string));
         dataColumn = dataTable.Columns.Add("ENTRY_ID", typeof(string));

         int i = 1;

         // Only the count of columns matters here; the pairs follow enumeration order, which must
         // match the order AddMergedRow fills them in.
         foreach (object column in columns)
         {
            dataColumn = dataTable.Columns.Add(DataAccess.Column_Text + Convert.ToString(i).PadLeft(4, '0'), typeof(string));

            dataColumn = dataTable.Columns.Add(DataAccess.Column_SortValue + Convert.ToString(i).PadLeft(4, '0'), typeof(string));

            i++;
         }

         return dataTable;
      }

      /// <summary>
      /// Same layout as CreateDataTable, but with the number of pairs given directly; a count of 0
      /// leaves only the two leading columns, and a count of 8 gives the 18 columns AddDataRow
      /// writes.
      /// </summary>
      private DataTable CreateTempDataTable(int count)
      {
         DataTable dataTable = new DataTable();

         DataColumn dataColumn = dataTable.Columns.Add("COLNAME", typeof(string));
         dataColumn = dataTable.Columns.Add("ENTRY_ID", typeof(string));

         for (int i = 1; i <= count; )
         {
            dataColumn = dataTable.Columns.Add(DataAccess.Column_Text + Convert.ToString(i).PadLeft(4, '0'), typeof(string));

            dataColumn = dataTable.Columns.Add(DataAccess.Column_SortValue + Convert.ToString(i).PadLeft(4, '0'), typeof(string));

            i++;
         }

         return dataTable;
      }

      /// <summary>
      /// Collects the number inside each column's UDF id strings; duplicates are kept and the list
      /// is in enumeration order, not sorted.
      /// </summary>
      private ArrayList GetSortedColumns(ColumnList columns)
      {
         ArrayList sortedColumns = new ArrayList();

         foreach (Column column in columns.Values)
         {
            foreach (object udfValue in column.m_pUdfList)
            {
               // A non-string item becomes null here; the resulting exception, like a parse
               // failure or a too-short id, is swallowed and the item is skipped.
               string udfId = udfValue as string;

               try
               {
                  // Drops the first three characters and the last one; for example, a
                  // six-character id "abc42d" yields Substring(3, 2) = "42".
                  int i = Convert.ToInt32(udfId.Substring(3, udfId.Length - 4));

                  sortedColumns.Add(i);
               }
               catch (Exception)
               {
               }
            }
         }

         return sortedColumns;
      }

      /// <summary>
      /// Forwards to the full overload with false for both the business card check and corporate
      /// currency forcing; the business card flag given here is not passed on.
      /// </summary>
      private void FillDataTable(DataTable dataTable, MxAbObject entry, 
                                                      MxAbObject associateEntry,
                                                      MxAbObject associateAssociateEntry,
                                                      MxAbObject associateAssociateAssociateEntry,
                                                      Hashtable pUsersAndGroupsHash,
                                                      Hashtable pCurrencyInfoHash,
                                                      Hashtable pTerritoryHash,
                                                      ColumnList columns,
                                                      MxDurationNames pDurationNames,
                                                      string userCurrencyKey,
                                                      CultureInfo culture,
                                                      bool bDoBooleanDateMerge,
                                                      bool bDoBusinessCardMrgCheck,
                                                      ResourceAccess resourceAccess,
                                                      Dictionary<string, List<string>> userUsedResourcesDict)
      {
         FillDataTable(dataTable, entry, associateEntry, associateAssociateEntry, associateAssociateAssociateEntry, pUsersAndGroupsHash, pCurrencyInfoHash, pTerritoryHash, columns, pDurationNames, 
                                userCurrencyKey, culture, bDoBooleanDateMerge, false, false, resourceAccess, userUsedResourcesDict);
      }

      /// <summary>
      /// Forwards to the full overload with all three merge flags set to false.
      /// </summary>
      private void FillDataTable(DataTable dataTable, MxAbObject entry,
                                                      MxAbObject associateEntry,
                                                      MxAbObject associateAssociateEntry,
                                                      MxAbObject associateAssociateAssociateEntry,
                                                      Hashtable pUsersAndGroupsHash,
                                                      Hashtable pCurrencyInfoHash,
                                                      Hashtable pTerritoryHash,
                                                      ColumnList columns,
                                                      MxDurationNames pDurationNames,
                                                      string userCurrencyKey,
                                                      CultureInfo culture,
                                                      ResourceAccess resourceAccess,
                                                      Dictionary<string, List<string>> userUsedResourcesDict)
      {
         FillDataTable(dataTable, entry, associateEntry, associateAssociateEntry, associateAssociateAssociateEntry, pUsersAndGroupsHash, pCurrencyInfoHash, pTerritoryHash, columns, pDurationNames,
                                userCurrencyKey, culture, false, false, false, resourceAccess, userUsedResourcesDict);
      }

      /// <summary>
      /// Forwards to the ValueDataSet overload with the boolean/date merge flag off.
      /// </summary>
      private void FillDataTable(DataTable dataTable, MxAbObject entry,
                                                      MxAbObject associateEntry,
                                                      Hashtable pUsersAndGroupsHash,
                                                      Hashtable pCurrencyInfoHash,
                                                      Hashtable pTerritoryHash,
                                                      ColumnList columns,
                                                      MxDurationNames pDurationNames,
                                                      string userCurrencyKey,
                                                      string userCurrencyNumericKey,
                                                      CultureInfo culture,
                                                      ValueDataSet ds)
      {
         FillDataTable(dataTable, entry, associateEntry, pUsersAndGroupsHash, pCurrencyInfoHash, pTerritoryHash, columns, pDurationNames,
                                userCurrencyKey, userCurrencyNumericKey, culture, ds, false);
      }

      private void FillDataTable(DataTable dataTable, MxAbObject entry,
                                                      MxAbObject associateEntry,
                                                      Hashtable pUsersAndGroupsHash,
                                                      Hashtable pCurrencyInfoHash,
                                                      Hashtable pTerritoryHash,
                                                      ColumnList columns,
                                                      MxDurationNames pDurationNames,
                                                      string userCurrencyKey,
                                                      string userCurrencyNumericKey,
                                                      CultureInfo culture,
                                                      ValueDataSet ds,
                                                      bool bDoBooleanDateMerge)
      {
         DataRow dataRow = dataTable.NewRow();

         // Two leading slots plus a text and sort slot per column; three columns give an array of
         // 8. The leading slots hold the two currency keys, not a name and an id.
         object[] dataArray = new object[columns.Count * 2 + 2];
         dataArray[0] = userCurrencyKey;
         dataArray[1] = userCurrencyNumericKey;

         // Each call appends one more field to the entry's FieldList, so filling the same entry
         // twice adds the relationship field twice.
         if (m_sColumnType != null)
         {
            // The relationship access is created for each row that needs the relationship field
            // and disposed once the field is added.
            AbEntryRelationshipAccess entryRelationshipAccess = new AbEntryRelationshipAccess(m_pMaHost, m_sLoginString);
            MxString mxString = new MxString(TraceTable.TRACE_NOTIFICATION_COLUMN, ConstColumnText.kWITH_STRING, 0, 255, false);
            try
            {
               string emailText = entryRelationshipAccess.GetRelationship(m_sColumnType, entry.Key).Description;
               mxString.m_sValue = emailText;
            }
            catch (MxRelationshipDoesntExist)
            {
               string s = "";
               mxString.m_sValue = s;
            }
            entry.FieldList.Add(mxString);
            if (entryRelationshipAccess != null)
            {
               ((IDisposable)entryRelationshipAccess).Dispose();
            }
         }
        
         // Merged pairs start at slot 2, right after the two leading slots.
         int count = 2;

         IEnumerator enumerator = columns.Values.GetEnumerator();

         MergeParameters mergeParameters = new MergeParameters();
         mergeParameters.pAssociateEntry = associateEntry;
         mergeParameters.pUsersAndGroupsHash = pUsersAndGroupsHash;
         mergeParameters.pCurrencyInfoHash = pCurrencyInfoHash;
         mergeParameters.pTerritoryHash = pTerritoryHash;
         mergeParameters.pTotalsHash = m_pPartnerTerritoryHasTerritoryHash;
         mergeParameters.pCulture = culture;
         mergeParameters.pDurationNames = pDurationNames;
         mergeParameters.csAccess = this;
         mergeParameters.ds = ds;
         mergeParameters.pEntry = entry;
         // The user's short-date setting is read again for every row filled.
         mergeParameters.bUseShortDateFormat = GetLoggedInUser(m_sLoginString).Calendar.UseShortDateFormat.Value;

         // The boolean/date merge flag is handed to AddMergedRow in its force-corporate-currency
         // position and reaches Column.MergeData there.
         AddMergedRow(dataTable, dataRow, enumerator, count, dataArray, mergeParameters, bDoBooleanDateMerge);
      }

      /// <summary>Merges each column's text and sort text into the cells after the leading ones and adds the row.</summary>
      private void AddMergedRow(DataTable dataTable, DataRow dataRow, IEnumerator enumerator, int count, object[] dataArray,
                                MergeParameters mergeParameters, bool bForceCorporateCurrency)
      {
         while (enumerator.MoveNext())
         {
            // Column i (counting from 0) writes to slots 2+2i and 3+2i, which matches the pair
            // order CreateDataTable built from the same ColumnList.
            Column column = enumerator.Current as Column;

            string text = "";
            string sortText = "";

            // Set before each merge so MergeData sees the current instance setting.
            column.doEmptySortValues = this.doEmptySortValues;
            column.MergeData(mergeParameters, ref text, ref sortText, bForceCorporateCurrency);

            dataArray[count] = text;
            count++;

            dataArray[count] = sortText;
            count++;
         }
         // ItemArray requires the array length to match the table's column count; a table built
         // from a different ColumnList makes this assignment fail.
         dataRow.ItemArray = dataArray;

         dataTable.Rows.Add(dataRow);
      }

      private void FillDataTable(DataTable dataTable, MxAbObject entry,
                                                      MxAbObject associateEntry,
                                                      MxAbObject associateAssociateEntry,
                                                      MxAbObject associateAssociateAssociateEntry,
                                                      Hashtable pUsersAndGroupsHash,
                                                      Hashtable pCurrencyInfoHash,
                                                      Hashtable pTerritoryHash,
                                                      ColumnList columns,
                                                      MxDurationNames pDurationNames,
                                                      string userCurrencyKey,
                                                      CultureInfo culture,
                                                      bool bDoBooleanDateMerge,
                                                      bool bDoBusinessCardMrgCheck,
                                                      bool bForceCorporateCurrency,
                                                      ResourceAccess resourceAccess,
                                                      Dictionary<string, List<string>> userUsedResourcesDict)
      {
         // Same row layout as the overload above; the second and third associates fill the
         // address book and action plan slots of the merge.
         object[] dataArray = new object[columns.Count * 2 + 2];
         dataArray[0] = userCurrencyKey;
         // Slot one stays empty here, and no relationship field is appended, unlike the
         // ValueDataSet overload; the ValueDataSet is left unset in these parameters.
         dataArray[1] = "";
         MergeParameters mergeParameters = new MergeParameters();
         mergeParameters.pEntry = entry;
         mergeParameters.pAssociateEntry = associateEntry;
         mergeParameters.pAbEntry = associateAssociateEntry;
         mergeParameters.pApEntry = associateAssociateAssociateEntry;
         mergeParameters.pUsersAndGroupsHash = pUsersAndGroupsHash;
         mergeParameters.pCurrencyInfoHash = pCurrencyInfoHash;
         mergeParameters.pTerritoryHash = pTerritoryHash;
         mergeParameters.pTotalsHash = m_pPartnerTerritoryHasTerritoryHash;
         mergeParameters.pCulture = culture;
         mergeParameters.pDurationNames = pDurationNames;
         mergeParameters.csAccess = this;
         mergeParameters.bUseShortDateFormat = GetLoggedInUser(m_sLoginString).Calendar.UseShortDateFormat.Value;
         // The row starts its merged pairs at slot 2, and the force-corporate-currency flag goes
         // straight into each column's merge.
         AddMergedRow(dataTable, dataTable.NewRow(), columns.Values.GetEnumerator(), 2, dataArray, mergeParameters, bForceCorporateCurrency);
      }

      private void FillTempDataTable(DataTable dataTable, MxAbObject entry, 
                                                       MxAbObject associateEntry,
                                                       Hashtable pUsersAndGroupsHash,
                                                       Hashtable pCurrencyInfoHash,
                                                       Hashtable pTerritoryHash,
                                                       ColumnList columns,
                                                       MxDurationNames pDurationNames,
                                                       string userCurrencyKey,
                                                       string userCurrencyNumericKey,
                                                       CultureInfo culture)
      {
         // Fills with no ValueDataSet and no boolean/date merge; the temp table must have a pair
         // for each column passed.
         FillDataTable(dataTable, entry, associateEntry, pUsersAndGroupsHash, pCurrencyInfoHash, pTerritoryHash, columns, pDurationNames, userCurrencyKey, userCurrencyNumericKey, culture, null, false);
      }

      /// <summary>
      /// Looks up the column setup by id and, if it exists, writes it back. Any failure is
      /// swallowed, so the caller learns nothing about errors.
      /// </summary>
      private void UpdateColumnSetup(int columnSetupId)
      {
         try
         {
            // Clearing first drops any filter or values left from an earlier use of the shared
            // m_pColumns.
            m_pColumns.Clear();
            m_pColumns.Setup_Id = columnSetupId;

            if (m_pColumns.Select(0))
            {
               m_pColumns.Setup_Id = 0;
               m_pColumns.Setup_Id = columnSetupId;
               m_pColumns.Update();
            }

            m_pColumns.Clear();
         }
         catch (Exception)
         {
         }
      }

      /// <summary>
      /// Removes references to detail-field types the user cannot read, strips five marker strings
      /// from every column's text and sort text, then keeps only columns that still show an icon or
      /// contain the remaining marker. The ref argument is replaced with a new list.
      /// </summary>
      private void FilterDetailFieldColumns(ref ColumnList columns, System.Collections.ArrayList typeIds)
      {
         // An empty type list returns the columns untouched, with no markers stripped and no
         // filtering done.
         if (0 == typeIds.Count)
            return;

         StringBuilder stringBuilder = new StringBuilder();

         foreach (object typeId in typeIds)
         {
            stringBuilder.Append(typeId.ToString());
            stringBuilder.Append(ConstString.kSPACE);
         }

         // Type ids are joined with single spaces, for example "12 40 7", and that string is used
         // as the enum filter on the detail definitions.
         string typeListString = stringBuilder.ToString().Trim(ConstString.kSPACE.ToCharArray());

         if (0 == typeListString.Length)
            return;

         ArrayList accessibleTypeIds = new ArrayList();

         BridaTix.IDetailDefs pDetailDefs = this.m_pMaHost.CreateObject(MxTableNames.DETAIL_DEFS, this.m_sLoginString) as BridaTix.IDetailDefs;

         pDetailDefs.Clear();
         pDetailDefs.SetEnumValue(DataAccess.TYPE_ID, typeListString);
         pDetailDefs.Table_Id = (int)EntryGroup.ENTRY;

         User user = GetLoggedInUser(m_sLoginString);

         // Users allowed to modify other users' private entries see every requested type; other
         // users get a sub filter built from their own id and their groups' ids.
         if (!user.Rights.AllowModifyOtherUsersPrivateEntries.Value)
         {
            ArrayList ownerIds = new ArrayList();
            ownerIds.Add(user.UserId.ToString());

            foreach (object item in GetGroupListForLoggedInUser(m_sLoginString))
            {
               Group group = item as Group;
               ownerIds.Add(group.InternalGroupId.ToString());
            }

            pDetailDefs.SubFilterStart(false, false);
            pDetailDefs.ReadPriv = 0;
            pDetailDefs.Priv = 0;

            // The owner and read-only filters are assigned once for each id in turn inside the sub
            // filter.
            foreach (object ownerId in ownerIds)
            {
               pDetailDefs.Owner_Id = ownerId.ToString();
               pDetailDefs.ReadOnly_Id = ownerId.ToString();
            }

            pDetailDefs.SubFilterEnd();
         }

         // Every definition the query returns counts as accessible; the cursor is ended only when
         // the select found rows, and the COM object is released in both cases.
         if (pDetailDefs.Select(0))
         {
            do
            {
               accessibleTypeIds.Add(pDetailDefs.Type_Id);
            }
            while (pDetailDefs.GetNext());

            pDetailDefs.EndSelect();
         }

         MxAccess.ReleaseComObject(pDetailDefs);

         // For each type not returned, the type's reference text is cut out of every column, so
         // that column no longer merges that detail field.
         foreach (object typeId in typeIds)
         {
            if (!accessibleTypeIds.Contains(typeId))
            {
               foreach (Column column in columns.Values)
               {
                  column.Text.m_sValue = column.Text.m_sValue.Replace(ConstColumnText.kWITH_STRING + typeId.ToString() + ar.coe(8220), "");
                  column.SortText.m_sValue = column.SortText.m_sValue.Replace(ConstColumnText.kWITH_STRING + typeId.ToString() + ar.coe(8220), "");
               }
            }
         }

         // Stripping below changes the original Column objects, including those not kept in the
         // new list.
         ColumnList filteredColumns = new ColumnList();

         foreach (Column column in columns.Values)
         {
            column.Text.m_sValue = column.Text.m_sValue.Replace(ar.coe(59726), "");
            column.Text.m_sValue = column.Text.m_sValue.Replace(ar.coe(54629), "");
            column.Text.m_sValue = column.Text.m_sValue.Replace(ar.coe(54476), "");
            column.Text.m_sValue = column.Text.m_sValue.Replace(ar.coe(60179), "");
            column.Text.m_sValue = column.Text.m_sValue.Replace(ar.coe(59714), "");

            column.SortText.m_sValue = column.SortText.m_sValue.Replace(ar.coe(59726), "");
            column.SortText.m_sValue = column.SortText.m_sValue.Replace(ar.coe(54629), "");
            column.SortText.m_sValue = column.SortText.m_sValue.Replace(ar.coe(54476), "");
            column.SortText.m_sValue = column.SortText.m_sValue.Replace(ar.coe(60179), "");
            column.SortText.m_sValue = column.SortText.m_sValue.Replace(ar.coe(59714), "");

            if (column.IncludeIcon.Value || 0 <= column.Text.m_sValue.IndexOf(ar.coe(8218)))
            {
               // Kept columns are keyed by their id padded to eight digits; for example, id 42
               // becomes "00000042".
               filteredColumns.Add(column.ColumnId.ToString().PadLeft(8, '0'), column);
            }
         }

         columns = filteredColumns;
      }

      /// <summary>
      /// Swaps one column id for another. If 60057 appears, every copy is removed and 58850 is
      /// added once unless it is already present; otherwise the list is left alone. Returns whether
      /// the swap happened.
      /// </summary>
      private bool ReplaceColumnId(ref System.Collections.ArrayList columnIds)
      {
         bool hasReplacementId = false;
         bool hasObsoleteId = false;

         // Items are cast to int, so a list holding any other type throws here.
         foreach (int columnId in columnIds)
         {
            if (columnId == 58850)
            {
               hasReplacementId = true;
            }
            else if (columnId == 60057)
            {
               hasObsoleteId = true;
            }
         }

         if (hasObsoleteId)
         {
            ArrayList newColumnIds = new ArrayList();

            foreach (int columnId in columnIds)
            {
               if (columnId != 60057)
               {
                  newColumnIds.Add(columnId);
               }
            }

            if (!hasReplacementId)
            {
               // For example, [5, 60057, 7] becomes [5, 7, 58850] and the method returns true;
               // [58850, 60057] becomes [58850].
               newColumnIds.Add(58850);
            }

            columnIds = newColumnIds;
         }

         return hasObsoleteId;
      }

      /// <summary>
      /// Joins the values either as a parenthesised list, for example "(a, b, c)" with an empty
      /// list giving "()", or as a search expression that ORs together the key form of each value.
      /// </summary>
      private string ColumnListToString(System.Collections.ArrayList list, bool useOriginalFormat)
		{
			StringBuilder stringBuilder;
			
			if (useOriginalFormat)
			{
			#region Original Code

			stringBuilder = new StringBuilder();

			stringBuilder.Append("(");

			foreach (string value in list)
			{
				// The check is against the builder length, not the item count: once anything
				// follows the opening "(", a separator is added before each further value.
				if (stringBuilder.Length > 1)
				{
					stringBuilder.Append(", ");
				}

				stringBuilder.Append(value);
			}

			stringBuilder.Append(")");

         return stringBuilder.ToString();

         #endregion
			}

         #region Optimize

         // Each value is turned into its key form before the values are combined.
         List<string> testList = new List<string>();

         foreach (string text in list)
         {
            testList.Add(MxSearchString.MakeKEY(text));
         }

         return ColumnListToString(testList); 

         #endregion
      }

      /// <summary>
      /// Reduces the list by ORing neighbours in pairs and recursing until one expression is left.
      /// For five items a to e, the passes are [a|b, c|d, e], then [(a|b)|(c|d), e], then one
      /// expression. The depth grows with the base-2 logarithm of the count.
      /// </summary>
      private string ColumnListToString(List<string> list)
      {
         int count = list.Count;

         if (count > 1)
         {
            bool loopIndex = true;
            string str = "";
            List<string> strList = new List<string>();

            foreach (string colSet in list)
            {
               if (loopIndex)
               {
                  str = colSet;
                  loopIndex = false;
               }
               else
               {
                  strList.Add(MxSearchString.MakeOR(str, colSet));

                  loopIndex = true;
               }
            }
            // An odd item left over with no partner is carried to the next pass unchanged, at the
            // end of the list.
            if (!loopIndex)
            {
               strList.Add(str);
            }

            return ColumnListToString(strList);
         }
         else if (count == 1)
         {
            return list[0];
         }
         else
         {
            // An empty list gives an empty string, not an empty group.
            return "";
         }
      }

      /// <summary>
      /// Writes the name, the id and sixteen values into cells 0 to 17, so the table needs at least
      /// 18 columns, as CreateTempDataTable(8) gives.
      /// </summary>
      private void AddDataRow(DataTable dataTable, string colName, string entryId, string value2, string value3, string value4, string value5, string value6, string value7, string value8, string value9,
         string value10, string value11, string value12, string value13, string value14, string value15, string value16, string value17)
      {
         DataRow dataRow = dataTable.NewRow();

         dataRow[0] = colName;
         dataRow[1] = entryId;
         dataRow[2] = value2;
         dataRow[3] = value3;
         dataRow[4] = value4;
         dataRow[5] = value5;
         dataRow[6] = value6;
         dataRow[7] = value7;
         dataRow[8] = value8;
         dataRow[9] = value9;
         dataRow[10] = value10;
         dataRow[11] = value11;
         dataRow[12] = value12;
         dataRow[13] = value13;
         dataRow[14] = value14;
         dataRow[15] = value15;
         dataRow[16] = value16;
         dataRow[17] = value17;

         dataTable.Rows.Add(dataRow);
      }

      /// <summary>
      /// Formats an amount with the object culture and a currency text taken from the hash. When a
      /// corporate currency exists, its entry is used unless a currency key is given, in which case
      /// that currency's entry is used.
      /// </summary>
      private string formatCurrencyHashValue(Hashtable table, string key, double amount)
      {
         string _corporateCurrencyKey = this.ReadCorporateCurrencyKey();

         string temp = "";

         // Without a corporate currency key, the currency key is ignored and the amount is
         // formatted with an empty currency text.
         if (0 < _corporateCurrencyKey.Length)
         {
            string val = Column.TranslateMergeFieldValue(table, _corporateCurrencyKey);

            if (0 < key.Length)
            {
               // The lookup key is built from the currency table name and the given key, the same
               // form the corporate key is looked up with.
               MxKey mxKey = new MxKey();
               mxKey.ObjectName = MxTableNames.CURRENCY;
               mxKey.Value = key;
               val = Column.TranslateMergeFieldValue(table, mxKey.ToString());
            }
            temp = val;
         }
         return MxDouble.ToCurrencyString(amount, m_oObjectCulture, temp);
      }

      /// <summary>
      /// Puts a currency text in front of the amount. With a corporate currency key, the text comes
      /// from the hash (the given currency overrides the corporate one); with none, the culture's
      /// symbol is used.
      /// </summary>
      private string formatCurrencySymbolHashValue(Hashtable table, string key, CultureInfo cultureInfo, double amount)
      {
         string _corporateCurrencyKey = this.ReadCorporateCurrencyKey();

         string text = ""; 

         if (0 < _corporateCurrencyKey.Length)
         {
            text = Column.TranslateMergeFieldValue(table, _corporateCurrencyKey);

            if (0 < key.Length)
            {
               MxKey mxKey = new MxKey();
               mxKey.ObjectName = MxTableNames.CURRENCY;
               mxKey.Value = key;

               text = Column.TranslateMergeFieldValue(table, mxKey.ToString());
            }
         }
         else
         {
            text = cultureInfo.NumberFormat.CurrencySymbol;
         }

         // The amount uses default double formatting with no grouping or fixed decimals; for
         // example, symbol "$" and 1234.5 give "$1234.5".
         return String.Format("{0}{1}", text, amount);
      }

      /// <summary>
      /// Steps forward from the fiscal start month one month at a time, monthNumber - 1 times,
      /// wrapping from 11 back to 0. For example, start 9 and monthNumber 5 go 9, 10, 11, 0, 1 and
      /// return the name for 1; a monthNumber of 1 or less returns the start month's name.
      /// </summary>
      private string getMonthNameFromMonthNumber(FiscalYearStartMonth offset, int monthNumber)
      {
         int value = ((int)offset);

         for (int i = 1; i < monthNumber; i++)
         {
            // The body breaks at once, so this only adds one to value; when that reaches 12, the
            // wrap below resets it.
            for (value = value + 1; value < 12; value++)
            {
               break;
            }
            value = (value == 12) ? 0 : value;
         }

         return GetMonthName((FiscalYearStartMonth)value);
      }

      /// <summary>
      /// Gives a month's position within the fiscal year. For example, month 5 with start 3 gives 5
      /// - 3 + 12 = 14, reduced to 2; month 5 with start 5 gives 12, which is kept because only
      /// values above 12 are reduced.
      /// </summary>
      private int getMonthNumberFromMonthNumber(FiscalYearStartMonth offset, int monthNumber)
      {
         int _num = ((int)monthNumber - (int)offset) + 12;

         if (_num > 12)
         {
            _num = _num - 12;
         }
         return _num;
      }

      /// <summary>
      /// Only offset 0 produces text, formed as "&lt;fiscal year&gt; &lt;month name&gt;" with the
      /// month taken as the quota view's MonthNumber - 1; any other offset returns an empty string.
      /// </summary>
      private string getFirstMonthName(int offset, BridaTix.IQuotaView pQuotaView)
      {
         string text = "";

         if (0 == offset)
         {
            text = String.Format("{0} {1}", Convert.ToString(pQuotaView.FiscalYear), GetMonthName((FiscalYearStartMonth)(pQuotaView.MonthNumber - 1)));
         }

         return text;
      }

		#endregion

		#region Internal Static Functions

      /// <summary>
      /// Returns the setup's description if the user may see it, a private placeholder if not, and
      /// null if no setup has that id. The caller supplies the columns object and the string ids
      /// that count as owners, usually the user's and the groups' ids.
      /// </summary>
      internal static string GetColumnSetupDescription(int pColumnSetupId, System.Collections.ArrayList pArrayList, BridaTix.IColumns pColumns, User pUser)
      {
         try
         {
            string columnSetupDesc = null;

            // The local and the parameter are the same object, so the filter set here is what the
            // privacy checks below read.
            BridaTix.IColumns columns = pColumns;

            columns.Clear();
            columns.Setup_Id = pColumnSetupId;

            if (columns.Select(1))
            {
               bool isAccessible = false;

               // A read privacy of 0 or the right to modify other users' private entries makes the
               // setup visible without checking ownership.
               if ((0 == pColumns.ReadPriv) || (true == pUser.Rights.AllowModifyOtherUsersPrivateEntries.Value))
               {
                  isAccessible = true;
               }
               else
               {
                  // Visible when any supplied id equals the owner id or the read-only id; items
                  // that are not strings throw on this cast.
                  foreach (string userId in pArrayList)
                  {
                     if ((userId == pColumns.Owner_Id) || (userId == pColumns.ReadOnly_Id))
                     {
                        isAccessible = true;
                        break;
                     }
                  }
               }

               if (true == isAccessible)
               {
                  columnSetupDesc = pColumns.Description;
               }
               else
               {
                  columnSetupDesc = ConstString.PRIVATE_COLUMN_SETUP;
               }

               pColumns.EndSelect();
            }
            else
            {
               // Not found gives null, distinct from the private placeholder, so callers can tell
               // a missing setup from a hidden one.
               columnSetupDesc = null;
            }

            return columnSetupDesc;
         }
         catch (System.Runtime.InteropServices.COMException ex)
         {
            // Only COM failures are wrapped; other exceptions pass through unchanged.
            throw new MxMaAccessComException(ex.ToString());
         }
   
      }
	
		#endregion

		#region Internal Functions

      /// <summary>
      /// Maps each detail-field type id referenced in the column texts to a width string, "50" for
      /// selection fields and "18" for all others. An empty table comes back when no column
      /// references a positive type id.
      /// </summary>
      internal System.Collections.Hashtable GetTypeIdHashTable(ColumnList pColumns)
      {
         int nRet = 0;
         BridaTix.IDetailDefs pDetailDefs;
         #region Checking Setting Its Type Id

         Hashtable typeIdHashTable = new Hashtable();

         StringBuilder stringBuilder = new StringBuilder();

         foreach (Column column in pColumns.Values)
         {
            string text = column.Text.m_sValue;

            // A quick test on the whole text; the tokens are then checked one by one, since the
            // marker may sit in the middle of the text.
            if (-1 < text.IndexOf(ConstColumnText.kWITH_STRING))
            {
               string[] arrayTextWithSpace = column.Text.m_sValue.Split(ConstString.kSPACE.ToCharArray());

               for (int k = 0; k < arrayTextWithSpace.Length; k++)
               {
                  string tmpText = arrayTextWithSpace[k];

                  if (tmpText.StartsWith(ConstColumnText.kWITH_STRING))
                  {
                     // The first two characters of the token are dropped and the rest is parsed; a
                     // token of two characters or fewer, text that does not parse, or a number of
                     // 0 or less adds nothing.
                     if (2 >= tmpText.Length)
                        continue;

                     try
                     {
                        int tmpInt = int.Parse(tmpText.Substring(2));

                        if (0 < tmpInt)
                        {
                           stringBuilder.Append(Convert.ToString(tmpInt));
                           stringBuilder.Append(ConstString.kSPACE);
                        }
                     }
                     catch (System.Exception)
                     {
                     }
                  }
               }//for (int k = 0; k < arrayTextWithSpace.Length; k++)
            }//if (-1 < text.IndexOf(ConstColumnText.kWITH_STRING))
         }//foreach (Column column in list)

         // The same type may be listed more than once; the query returns each definition
         // regardless.
         string typeListString = stringBuilder.ToString().TrimEnd(ConstString.kSPACE.ToCharArray());

         if (0 < typeListString.Length)
         {            
            pDetailDefs = this.m_pMaHost.CreateObject(MxTableNames.DETAIL_DEFS, this.m_sLoginString) as BridaTix.IDetailDefs;

            pDetailDefs.Clear();
            pDetailDefs.SetEnumValue(DataAccess.TYPE_ID, typeListString);
            pDetailDefs.Table_Id = (int)EntryGroup.ENTRY;

            if (pDetailDefs.Select(0))
            {
               do
               {
                  nRet = 18;

                  // Text fields and unrecognised client types both get 18; only selection fields
                  // get 50.
                  if (Convert.ToInt32(MxDetailValueType.TEXT) == pDetailDefs.Client_Type)
                  {
                     nRet = 18;
                  }
                  else if (Convert.ToInt32(MxDetailValueType.SELECTION) == pDetailDefs.Client_Type)
                  {
                     nRet = 50;
                  }
                  else
                  {
                     nRet = 18;
                  }

                  // The first definition seen for a type id wins; later ones with the same id are
                  // ignored.
                  if (false == typeIdHashTable.ContainsKey(Convert.ToString(pDetailDefs.Type_Id)))
                  {
                     typeIdHashTable.Add(Convert.ToString(pDetailDefs.Type_Id), Convert.ToString(nRet));
                  }
               }
               while (pDetailDefs.GetNext());

               pDetailDefs.EndSelect();
            }

            // The definitions object is cleared and released only when a query was built; with no
            // type ids none is created.
            pDetailDefs.Clear();
            MxAccess.ReleaseComObject(pDetailDefs);
         }

         return typeIdHashTable;
         #endregion
      }

      /// <summary>
      /// Reads partner and competitor values for the given opportunities and returns them as a
      /// ValueDataSet.
      /// </summary>
      public ValueDataSet GetOppEntryPartnerAndCompetitorDataSet(OpportunityList oppEntryList)
      {
         Hashtable pPartnerTerritoryHasTerritoryHash = null;
         // A fresh hash is used for each call, and the version filled through ref is not kept, so
         // this call does not change m_pPartnerTerritoryHasTerritoryHash.
         pPartnerTerritoryHasTerritoryHash = new Hashtable();

         OpportunityAccess oppAccess = new OpportunityAccess(m_pMaHost, m_sLoginString);
         // Totals are switched off for this read, and an empty id list plus the flag true are
         // passed to GetAbEntryValues.
         oppAccess.shouldFillTotals = false;

         return GetAbEntryValues(oppEntryList, new System.Collections.ArrayList(), oppAccess, ref pPartnerTerritoryHasTerritoryHash, true);
      }

		#endregion
	}

	#endregion
}
