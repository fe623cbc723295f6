/*
 * Builds DataTables for column-setup views of opportunities, CS cases, campaigns and quotas, and
 * has a forwarding overload for tasks. The opportunity, case and campaign readers follow one path.
 * They read the column setup, derive the sorted field list and create a table from the columns.
 * They then read records through the matching access class, asking for one extra record to detect
 * truncation, and gather lookup data such as users, currencies, territories and parent
 * address-book entries. FillDataTable is called once per record, and progress is reported through
 * an optional delegate. The quota reader instead walks a quota view object and emits monthly,
 * quarterly or yearly rows of formatted currency totals. Each reader first sets the shared
 * m_oObjectCulture field from the culture string, and that field is then passed on to formatting
 * and filling.
 */
using BridaTix;
using MaConfigLib;
using Valraria.SharedUtilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace Valraria.Data{
	public partial class ColumnSetupAccess : MxAbAccessFiscal{
		/// <summary>
		/// Returns an empty DataTable when the column setup has no columns; otherwise it adds one
		/// row per opportunity. A positive iMaxRecords is raised by one so truncation can be
		/// detected: with 50, 51 are requested, and if 51 come back the flag is set and the last
		/// one is dropped, leaving 50. A zero or negative iMaxRecords is left unchanged and the
		/// flag stays false. The delegate, when given, is called after each filled row with a
		/// running count, the table and that flag.
		/// </summary>
		public DataTable ReadOpportunityView(string sColumnSetupKey, string sSearchString, int iMaxRecords, string sCultureString, Hashtable pUsersAndGroupsHash, OnReadViewDelegate onReadViewDelegatebool, bool forceCorporateCurrency){
			Hashtable oParentHash = null;
			// m_oObjectCulture is copied onto oppAccess and passed to FillDataTable, so it has to
			// be set before either of those steps.
			m_oObjectCulture = MxField.createCulture(sCultureString);
			bool bIsMaxRecordsExceeded;
			int counter = 0;
			// Duration names for the logged-in user's address book, handed to every FillDataTable
			// call.
			MxDurationNames times = MxDuration.GetDurationNames(MxAbObject.GetAddressBookKeyFromConnectionId(m_pMaHost, m_sLoginString), GetLoggedInUserId());
			bHandlingUnknownField = false;
			ColumnList columnList = ReadColumnList(sColumnSetupKey, false);
			if(columnList.Count == 0){
				return new DataTable();
			}
			ArrayList fieldList = GetSortedColumns(columnList);
			// columnList is passed by ref and may be replaced here, so CreateDataTable and the
			// fill loop use whatever list this call leaves behind.
			FilterDetailFieldColumns(ref columnList, fieldList);
			DataTable opportunityView = CreateDataTable(columnList);
			Hashtable inputUserHash = pUsersAndGroupsHash;
			// A caller-supplied users-and-groups hash is reused as is; it is only read here when
			// the argument is null.
			if(null == pUsersAndGroupsHash){
				inputUserHash = GetUsersAndGroupsHash();
			}
			Hashtable oCurrencyInfoHash = GetCurrencyInfoHash();
			Hashtable oTerritoryHash = GetTerritoryHash();
			OpportunityAccess oppAccess = new OpportunityAccess(m_pMaHost, m_sLoginString);
			oppAccess.m_oObjectCulture = m_oObjectCulture;
			oppAccess.bHandlingUnknownField = false;
			if(iMaxRecords > 0){
				iMaxRecords++;
			}
			OpportunityList opportunities = oppAccess.ReadListFull(sSearchString, fieldList, iMaxRecords);
			//This check must be before the for loop because we may remove the last item from the list
			if(iMaxRecords < 1){
				bIsMaxRecordsExceeded = false;
			} else{
				// iMaxRecords was already incremented, so comparing against iMaxRecords - 1
				// compares against the caller's original limit.
				if(((opportunities != null) && (opportunities.Count > 0)) && (opportunities.Count > (iMaxRecords - 1))){
					bIsMaxRecordsExceeded = true;
				} else{
					bIsMaxRecordsExceeded = false;
				}
			}
			if(bIsMaxRecordsExceeded){
				opportunities.Remove(opportunities.Count - 1);
			}
			var resultSet = new ValueDataSet();
			bool mentionsEntryPartner = false;
			bool containsStatusWords = false;
			HashSet<String> linkedObjects = new HashSet<String>();
			// Scans every column's merge text before parent data is read, because
			// mentionsEntryPartner is passed to GetAbEntryValues, and containsStatusWords and
			// linkedObjects feed GetStageTable.
			for(int columnsCounter = 0; columnsCounter < columnList.Count; columnsCounter++){
				var column = columnList.GetByIndex(columnsCounter) as Column;
				column.FindMergePatterns();
				var text = column.Text.m_sValue;
				// This is an ordinal search, and any single column containing the entry-partner
				// token sets the flag for the whole view.
				mentionsEntryPartner |= text.IndexOf("@@EntrPartCentNo[Client_entry_number]", StringComparison.Ordinal) > -1;
				containsStatusWords |= text.Contains("@@StatusWords.") || text.Contains("@@StatusChange.");
				// Each token loop finds the next token, reads up to the following closing
				// character, records the name, then continues on the text after that character. A
				// token with no closing character empties the text and ends the loop.
				if(text.Contains("@@StatusChange.")){
					var remainingText = text;
					do{
						var startIndex = remainingText.IndexOf("@@StatusChange.");
						var closeParenthesisIndex = remainingText.IndexOf("”", startIndex);
						if(closeParenthesisIndex < 0){
							remainingText = "";
						} else{
							// The name runs from nine characters after the token start up to, but
							// not including, the closing character; the HashSet keeps each name
							// once even if several columns use it.
							var name = remainingText.Substring(startIndex + 9, closeParenthesisIndex - startIndex - 9);
							remainingText = remainingText.Substring(closeParenthesisIndex + 1);
							if(!linkedObjects.Contains(name))
								linkedObjects.Add(name);
						}
					} while(remainingText.IndexOf("@@StatusChange.") >= 0);
				}
				if(text.Contains("@@StatusWords.")){
					var remainingText = text;
					do{
						var startIndex = remainingText.IndexOf("@@StatusWords.");
						var closeParenthesisIndex = remainingText.IndexOf("”", startIndex);
						if(closeParenthesisIndex < 0){
							remainingText = "";
						} else{
							var name = remainingText.Substring(startIndex + 9, closeParenthesisIndex - startIndex - 9);
							remainingText = remainingText.Substring(closeParenthesisIndex + 1);
							if(!linkedObjects.Contains(name))
								linkedObjects.Add(name);
						}
					} while(remainingText.IndexOf("@@StatusWords.") >= 0);
				}
				if(text.Contains("@@StatusWordsTime.")){
					var remainingText = text;
					do{
						var startIndex = remainingText.IndexOf("@@StatusWordsTime.");
						var closeParenthesisIndex = remainingText.IndexOf("”", startIndex);
						if(closeParenthesisIndex < 0){
							remainingText = "";
						} else{
							var name = remainingText.Substring(startIndex + 9, closeParenthesisIndex - startIndex - 9);
							remainingText = remainingText.Substring(closeParenthesisIndex + 1);
							if(!linkedObjects.Contains(name))
								linkedObjects.Add(name);
						}
					} while(remainingText.IndexOf("@@StatusWordsTime.") >= 0);
				}
			}
			// The loop over oParentHash.Keys below depends on this call setting oParentHash
			// through ref, since it starts null. oppAccess is disposed only after this call
			// because it is passed in.
			resultSet = GetAbEntryValues(opportunities, fieldList, oppAccess, ref oParentHash, mentionsEntryPartner);
			if(oppAccess != null){
				oppAccess.Dispose();
			}
			// Stage data built from the opportunities, the status-token flag and the collected
			// names is stored under "StepNames" in the result set handed to FillDataTable.
			resultSet.AddTwoLevelDictionary("StepNames", GetStageTable(opportunities, containsStatusWords, linkedObjects));
			var entries = new AbEntryList();
			// Null parent values are skipped, so the account manager table is built only from
			// entries that were actually found.
			foreach(string key in oParentHash.Keys){
				if(oParentHash[key] != null)
					entries.Add(oParentHash[key] as AbEntry);
			}
			resultSet.AddSingleRowDictionary("AccAbEntryCountryName", GetAbEntryAccountManagerTable(entries));
			resultSet.AddSingleValueDictionary("OppEntryLostToCompetitor", GetOppEntryLostToTable(opportunities));
			IEnumerator oppEnumerator = opportunities.GetEnumerator();
			while(oppEnumerator.MoveNext()){
				//Get the parent object (e.g. the AbEntry parent object of our Opportunity)
				var oOpportunity = oppEnumerator.Current as Opportunity;
				AbEntry oAbEntryItem;
				// The parent is looked up by ParentKey string; an opportunity whose parent is not
				// in the hash is filled with a null AbEntry.
				if(oParentHash.Contains(oOpportunity.ParentKey.ToString()))
					oAbEntryItem = oParentHash[oOpportunity.ParentKey.ToString()] as AbEntry;
				else
					oAbEntryItem = null;
				// The row security type is the runtime type name with "Valraria." removed, then a
				// separator character, then the status name with one character stripped.
				string rowSecurityType = oOpportunity.GetType().ToString().Replace("Valraria.", "") + "â" + oOpportunity.StatusName.ToString().Replace("”", "");

				string rowKey = oOpportunity.m_key.ToString();

				FillDataTable(opportunityView, oOpportunity, oAbEntryItem, inputUserHash, oCurrencyInfoHash, oTerritoryHash, columnList, times, rowKey, rowSecurityType, m_oObjectCulture, resultSet, forceCorporateCurrency);
				// The counter only advances when a delegate is supplied, so it counts rows
				// reported, starting at 1.
				if(onReadViewDelegatebool != null){
					counter++;
					onReadViewDelegatebool(counter, opportunityView, bIsMaxRecordsExceeded);
				}
			}
			// Set after filling, so later Select or filter calls on the returned table compare
			// strings case-sensitively.
			opportunityView.CaseSensitive = true;
			return opportunityView;
		}
		/// <summary>
		/// No progress delegate, and forceCorporateCurrency is false.
		/// </summary>
		public DataTable ReadOpportunityView(string sColumnSetupKey, string sSearchString, int iMaxRecords, string sCultureString, Hashtable pUsersAndGroupsHash){
			return ReadOpportunityView(sColumnSetupKey, sSearchString, iMaxRecords, sCultureString, pUsersAndGroupsHash, null, false);
		}
		/// <summary>
		/// Also passes a null users hash, so the full overload reads it itself.
		/// </summary>
		public DataTable ReadOpportunityView(string sColumnSetupKey, string sSearchString, int iMaxRecords, string sCultureString){
			return ReadOpportunityView(sColumnSetupKey, sSearchString, iMaxRecords, sCultureString, null, null, false);
		}
		/// <summary>
		/// iMaxRecords is applied to the quota read. Mode 0 gives one row per month, 1 one row per
		/// fiscal quarter and 2 one row per fiscal year; any other mode returns the table with no
		/// rows. Each row carries quota, weighted and unweighted forecast, closed sales and lost
		/// sales, each written once as a formatted value and once with the currency symbol,
		/// followed by a percentage string and its bare number.
		/// </summary>
		public DataTable ReadQuotaView(string sColumnSetupKey, string sSearchString, int iMaxRecords, string sCultureString, int iRecordMode, Hashtable pUsersAndGroupsHash){
			m_oObjectCulture = MxField.createCulture(sCultureString);
			// The fiscal start month sets the quarterly index offset and the month number written
			// into monthly rows.
			FiscalYearStartMonth fiscalYearStartMonth = ReadFiscalYearStartMonth();
			QuotaList quotas = null;
			DataTable quotaView = CreateTempDataTable(8);
			if(null == pUsersAndGroupsHash)
				GetUsersAndGroupsHash();
			Hashtable oCurrencyInfoHash = GetCurrencyInfoHash();
			IQuotaView quotaObj;
			Hashtable quotaHash;
			double quota;
			double closedSales;
			List<double> quotaList = null;
			List<double> forecastWeightedList = null;
			List<double> forecastUnweightedList = null;
			List<double> closedSalesList = null;
			List<double> lostSalesList = null;
			int locationValue;
			QuotaAccess ysAccess;
			StringBuilder oKeyList;
			int quNoOfMonth;
			double quForecastVal;
			double quProbVal;
			double quForecastWtVal;
			double quClosedVal;
			double quCloseProbVal;
			string rowKey;
			string description;
			string fiscalYear;
			int integerValue;
			string fiscalMonth;
			ysAccess = new QuotaAccess(m_pMaHost, m_sLoginString);
			ysAccess.bHandlingUnknownField = false;
			// The access object is disposed right after the read, because only each quota's
			// SortString and Key are needed afterwards.
			quotas = ysAccess.ReadList(sSearchString, iMaxRecords);
			if(ysAccess != null){
				ysAccess.Dispose();
			}
			quotaHash = new Hashtable();
			oKeyList = new StringBuilder();
			// quotaHash maps each quota's SortString to its Key, and oKeyList joins the
			// SortStrings with "|" for the view's enum filter. The trailing "|" is trimmed later,
			// so "A|B|" becomes "A|B".
			foreach(Quota item in quotas){
				quotaHash[item.SortString.ToString()] = item.Key.ToString();
				oKeyList.Append(item.SortString.ToString());
				oKeyList.Append("|");
			}
			quotaObj = m_pMaHost.CreateObject("MaQuotaView", m_sLoginString) as IQuotaView;
			quotaObj.Clear();
			quotaObj.SetEnumValue("SortString", oKeyList.ToString().TrimEnd("|".ToCharArray()));
			// Sorting by SortString and then MonthNumber makes each quota's months arrive together
			// and in month order, which the quarterly and yearly accumulation relies on.
			quotaObj.SetSortOrder("SortString");
			quotaObj.SetSortOrder("MonthNumber");
			// When Select(0) fails, no rows are added and the accumulators are never touched.
			if(quotaObj.Select(0)){
				quForecastVal = 0;
				quForecastWtVal = 0;
				quProbVal = 0;
				quCloseProbVal = 0;
				quClosedVal = 0;
				// Subtracting quNoOfMonth from MonthNumber gives a zero-based position in the
				// quarterly lists. For example, if the start month casts to 3, quNoOfMonth is 4,
				// so month 4 lands at position 0 and month 6 at position 2.
				quNoOfMonth = (int) fiscalYearStartMonth + 1;
				quotaList = new List<double>();
				forecastWeightedList = new List<double>();
				forecastUnweightedList = new List<double>();
				closedSalesList = new List<double>();
				lostSalesList = new List<double>();
				do{
					// Only view records whose Record_Id string is a key in quotaHash are used, and
					// that key's value supplies the quota key appended to every row key.
					if(quotaHash.ContainsKey(Convert.ToString(quotaObj.Record_Id))){
						if(0 == iRecordMode){
							// MonthNumber 3 with quota key "Q7" gives the row key "Mth03Q7".
							rowKey = ("Mth" + (System.Convert.ToString(quotaObj.MonthNumber).PadLeft(2, '0')) + quotaHash[Convert.ToString(quotaObj.Record_Id)].ToString());
							description = getFirstMonthName(0, quotaObj);
							// The fiscal-year text is the fiscal year followed by the two-digit
							// month from getMonthNumberFromMonthNumber.
							fiscalYear = System.Convert.ToString(quotaObj.FiscalYear) + System.Convert.ToString(getMonthNumberFromMonthNumber(fiscalYearStartMonth, quotaObj.MonthNumber)).PadLeft(2, '0');
							quota = quotaObj.Quota;
							closedSales = quotaObj.ClosedSales;
							double progressBar = 0;
							// Progress is closed sales as a percent of quota, left at 0 when quota
							// is not positive so there is no division by zero. For example, 450
							// closed against a 600 quota gives 75, written as "75%" and "75".
							if(quota > 0){
								progressBar = (closedSales / quota) * 100;
							}
							integerValue = (int) Math.Round(progressBar, 0);
							AddDataRow(quotaView,
								rowKey,
								"Quota",
								quotaObj.Name,
								quotaObj.Name,
								description,
								fiscalYear,
								formatCurrencyHashValue(oCurrencyInfoHash, quotaObj.Quota_Currency_Id, quotaObj.Quota),
								formatCurrencySymbolHashValue(oCurrencyInfoHash, quotaObj.Quota_Currency_Id, m_oObjectCulture, quotaObj.Quota),
								formatCurrencyHashValue(oCurrencyInfoHash, quotaObj.Quota_Currency_Id, quotaObj.ForecastWeighted),
								formatCurrencySymbolHashValue(oCurrencyInfoHash, quotaObj.Quota_Currency_Id, m_oObjectCulture, quotaObj.ForecastWeighted),
								formatCurrencyHashValue(oCurrencyInfoHash, quotaObj.Quota_Currency_Id, quotaObj.ForecastUnweighted),
								formatCurrencySymbolHashValue(oCurrencyInfoHash, quotaObj.Quota_Currency_Id, m_oObjectCulture, quotaObj.ForecastUnweighted),
								formatCurrencyHashValue(oCurrencyInfoHash, quotaObj.Quota_Currency_Id, quotaObj.ClosedSales),
								formatCurrencySymbolHashValue(oCurrencyInfoHash, quotaObj.Quota_Currency_Id, m_oObjectCulture, quotaObj.ClosedSales),
								formatCurrencyHashValue(oCurrencyInfoHash, quotaObj.Quota_Currency_Id, quotaObj.LostSales),
								formatCurrencySymbolHashValue(oCurrencyInfoHash, quotaObj.Quota_Currency_Id, m_oObjectCulture, quotaObj.LostSales),
								System.Convert.ToString(integerValue) + "%",
								System.Convert.ToString(integerValue));
						} else if(1 == iRecordMode){
							//Fiscal Month is Quarterly
							locationValue = quotaObj.MonthNumber - quNoOfMonth; //Number of month started from zero & fiscal Year Start
							// Positions at or after the fiscal start are inserted at their index,
							// while earlier months (negative position) are appended after the ones
							// already present. List.Insert requires the index to be no greater
							// than the current count, so this depends on the month sort order.
							if(locationValue >= 0){
								quotaList.Insert(locationValue, quotaObj.Quota);
								forecastWeightedList.Insert(locationValue, quotaObj.ForecastWeighted);
								forecastUnweightedList.Insert(locationValue, quotaObj.ForecastUnweighted);
								closedSalesList.Insert(locationValue, quotaObj.ClosedSales);
								lostSalesList.Insert(locationValue, quotaObj.LostSales);
							} else{
								quotaList.Add(quotaObj.Quota);
								forecastWeightedList.Add(quotaObj.ForecastWeighted);
								forecastUnweightedList.Add(quotaObj.ForecastUnweighted);
								closedSalesList.Add(quotaObj.ClosedSales);
								lostSalesList.Add(quotaObj.LostSales);
							}
							// Once twelve months are collected, the values are summed in order and
							// a row is emitted at indices 2, 5, 8 and 11. qtrNumber (i + 1) / 3
							// runs from 1 to 4, so i = 5 gives quarter 2 and the row key "Qtr02"
							// plus the quota key.
							if(quotaList.Count > 11){
								for(int i = 0; i < quotaList.Count; i++){
									quForecastVal = quotaList[i] + quForecastVal;
									quForecastWtVal = forecastWeightedList[i] + quForecastWtVal;
									quProbVal = forecastUnweightedList[i] + quProbVal;
									quClosedVal = closedSalesList[i] + quClosedVal;
									quCloseProbVal = lostSalesList[i] + quCloseProbVal;
									if(2 == i || 5 == i || 8 == i || 11 == i){
										var qtrNumber = (i + 1) / 3; //i is a row index based on zero, and qtr is a count (which starts at 1)
										rowKey = ("Qtr" + (System.Convert.ToString(qtrNumber).PadLeft(2, '0')) + quotaHash[Convert.ToString(quotaObj.Record_Id)].ToString());
										description = String.Format("{0}Q{1}", System.Convert.ToString(quotaObj.FiscalYear), System.Convert.ToString(qtrNumber));
										fiscalMonth = System.Convert.ToString(quotaObj.FiscalYear) + System.Convert.ToString(qtrNumber).PadLeft(2, '0');
										integerValue = 0;
										// The percentage is the closed total as a share of the
										// quota total, 0 when the quota total is zero; 300 closed
										// out of 1200 gives 25.
										if(quForecastVal != 0){
											integerValue = (int) Math.Round(quClosedVal / quForecastVal * 100, 0);
										}
										AddDataRow(quotaView,
											rowKey,
											"Quota",
											quotaObj.Name,
											quotaObj.Name,
											description,
											fiscalMonth,
											formatCurrencyHashValue(oCurrencyInfoHash, quotaObj.Quota_Currency_Id, quForecastVal),
											formatCurrencySymbolHashValue(oCurrencyInfoHash, quotaObj.Quota_Currency_Id, m_oObjectCulture, quForecastVal),
											formatCurrencyHashValue(oCurrencyInfoHash, quotaObj.Quota_Currency_Id, quForecastWtVal),
											formatCurrencySymbolHashValue(oCurrencyInfoHash, quotaObj.Quota_Currency_Id, m_oObjectCulture, quForecastWtVal),
											formatCurrencyHashValue(oCurrencyInfoHash, quotaObj.Quota_Currency_Id, quProbVal),
											formatCurrencySymbolHashValue(oCurrencyInfoHash, quotaObj.Quota_Currency_Id, m_oObjectCulture, quProbVal),
											formatCurrencyHashValue(oCurrencyInfoHash, quotaObj.Quota_Currency_Id, quClosedVal),
											formatCurrencySymbolHashValue(oCurrencyInfoHash, quotaObj.Quota_Currency_Id, m_oObjectCulture, quClosedVal),
											formatCurrencyHashValue(oCurrencyInfoHash, quotaObj.Quota_Currency_Id, quCloseProbVal),
											formatCurrencySymbolHashValue(oCurrencyInfoHash, quotaObj.Quota_Currency_Id, m_oObjectCulture, quCloseProbVal),
											System.Convert.ToString(integerValue) + "%",
											System.Convert.ToString(integerValue));
										// The sums are reset after each emitted row, so each
										// quarter totals only its own three months.
										quForecastVal = 0;
										quForecastWtVal = 0;
										quProbVal = 0;
										quClosedVal = 0;
										quCloseProbVal = 0;
									}
								}
								//Clearing out the value after the fiscal Year End.
								quotaList.Clear();
								forecastWeightedList.Clear();
								forecastUnweightedList.Clear();
								closedSalesList.Clear();
								lostSalesList.Clear();
							}
						} else if(2 == iRecordMode){
							//Fiscal Year
							quForecastVal = quotaObj.Quota + quForecastVal;
							quForecastWtVal = quotaObj.ForecastWeighted + quForecastWtVal;
							quProbVal = quotaObj.ForecastUnweighted + quProbVal;
							quClosedVal = quotaObj.ClosedSales + quClosedVal;
							quCloseProbVal = quotaObj.LostSales + quCloseProbVal;
							if(12 == quotaObj.MonthNumber){
								rowKey = string.Concat("Year", quotaHash[Convert.ToString(quotaObj.Record_Id)].ToString());
								description = String.Format("{0}", Convert.ToString(quotaObj.FiscalYear));
								fiscalMonth = Convert.ToString(quotaObj.FiscalYear);
								integerValue = 0;
								if(quForecastVal != 0){
									integerValue = (int) Math.Round(quClosedVal / quForecastVal * 100, 0);
								}
								AddDataRow(quotaView,
									rowKey,
									"Quota",
									quotaObj.Name,
									quotaObj.Name,
									description,
									fiscalMonth,
									formatCurrencyHashValue(oCurrencyInfoHash, quotaObj.Quota_Currency_Id, quForecastVal),
									formatCurrencySymbolHashValue(oCurrencyInfoHash, quotaObj.Quota_Currency_Id, m_oObjectCulture, quForecastVal),
									formatCurrencyHashValue(oCurrencyInfoHash, quotaObj.Quota_Currency_Id, quForecastWtVal),
									formatCurrencySymbolHashValue(oCurrencyInfoHash, quotaObj.Quota_Currency_Id, m_oObjectCulture, quForecastWtVal),
									formatCurrencyHashValue(oCurrencyInfoHash, quotaObj.Quota_Currency_Id, quProbVal),
									formatCurrencySymbolHashValue(oCurrencyInfoHash, quotaObj.Quota_Currency_Id, m_oObjectCulture, quProbVal),
									formatCurrencyHashValue(oCurrencyInfoHash, quotaObj.Quota_Currency_Id, quClosedVal),
									formatCurrencySymbolHashValue(oCurrencyInfoHash, quotaObj.Quota_Currency_Id, m_oObjectCulture, quClosedVal),
									formatCurrencyHashValue(oCurrencyInfoHash, quotaObj.Quota_Currency_Id, quCloseProbVal),
									formatCurrencySymbolHashValue(oCurrencyInfoHash, quotaObj.Quota_Currency_Id, m_oObjectCulture, quCloseProbVal),
									System.Convert.ToString(integerValue) + "%",
									System.Convert.ToString(integerValue));
								quForecastVal = 0;
								quForecastWtVal = 0;
								quProbVal = 0;
								quClosedVal = 0;
								quCloseProbVal = 0;
							}
						}
					}
				} while(quotaObj.GetNext());
				// EndSelect runs only after a successful Select, while Clear and ReleaseComObject
				// run in both cases to free the view object.
				quotaObj.EndSelect();
			}
			quotaObj.Clear();
			MxAccess.ReleaseComObject(quotaObj);
			quotaView.CaseSensitive = true;
			return quotaView;
		}
		public DataTable ReadQuotaView(string sColumnSetupKey, string sSearchString, int iMaxRecords, string sCultureString, int iRecordMode){
			return ReadQuotaView(sColumnSetupKey, sSearchString, iMaxRecords, sCultureString, iRecordMode, null);
		}
		/// <summary>
		/// Builds one EntryIdentity per distinct ParentKey, taking the ClientId and ClientNumber of
		/// the first case seen for that parent. It returns the values
		/// AbEntryAccess.GetAbEntryValues reads for those identities.
		/// </summary>
		public ValueDataSet GetCsEntryPartnerDataSet(CSCaseList csEntryList){
			List<EntryIdentity> entries = new List<EntryIdentity>();
			ArrayList parentList = new ArrayList();
			foreach(CSCase csEntry in csEntryList){
				if(!parentList.Contains(csEntry.ParentKey.ToString())){
					var clientNumber = csEntry.ClientNumber.m_iValue;
					string clientId = csEntry.ClientId.m_sValue;
					entries.Add(new EntryIdentity(clientId, clientNumber));
					parentList.Add(csEntry.ParentKey.ToString());
				}
			}
			return AbEntryAccess.GetAbEntryValues(entries, m_pMaHost, m_sLoginString);
		}
		public DataTable ReadCSCaseView(string sColumnSetupKey, string sSearchString, int iMaxRecords, string sCultureString, Hashtable pUsersAndGroupsHash){
			return ReadCSCaseView(sColumnSetupKey, sSearchString, iMaxRecords, sCultureString, pUsersAndGroupsHash, null);
		}
		/// <summary>
		/// Follows the same path as the opportunity view, with the same one-extra-record truncation
		/// check. Parent address-book entries are loaded here in batches, and the row security type
		/// also records whether each case is running late.
		/// </summary>
		public DataTable ReadCSCaseView(string sColumnSetupKey, string sSearchString, int iMaxRecords, string sCultureString, Hashtable pUsersAndGroupsHash, OnReadViewDelegate onReadViewDelegate){
			m_oObjectCulture = MxField.createCulture(sCultureString);
			MxDurationNames times = MxDuration.GetDurationNames(MxAbObject.GetAddressBookKeyFromConnectionId(m_pMaHost, m_sLoginString), GetLoggedInUserId());
			bHandlingUnknownField = false;
			ColumnList columnList = ReadColumnList(sColumnSetupKey, false);
			if(columnList.Count == 0){
				return new DataTable();
			}
			bool bIsMaxRecordsExceeded;
			int counter = 0;
			ArrayList fieldList = GetSortedColumns(columnList);
			FilterDetailFieldColumns(ref columnList, fieldList);
			DataTable csCaseView = CreateDataTable(columnList);
			Hashtable inputUserHash = pUsersAndGroupsHash;
			if(null == pUsersAndGroupsHash){
				inputUserHash = GetUsersAndGroupsHash();
			}
			Hashtable oCurrencyInfoHash = GetCurrencyInfoHash();
			Hashtable oTerritoryHash = GetTerritoryHash();
			CSCaseAccess csEntryAccess = new CSCaseAccess(m_pMaHost, m_sLoginString);
			csEntryAccess.bHandlingUnknownField = false;
			// The case access gets its own culture through currentCultureInfo, built again from
			// the same culture string.
			csEntryAccess.currentCultureInfo = MxField.createCulture(sCultureString);
			if(iMaxRecords > 0){
				++iMaxRecords;
			}
			CSCaseList csEntries = csEntryAccess.ReadListFull(sSearchString, fieldList, iMaxRecords);
			//This check must be before the for loop because we may remove the last item from the list
			if(iMaxRecords < 1){
				bIsMaxRecordsExceeded = false;
			} else{
				if(((csEntries != null) && (csEntries.Count > 0)) && (csEntries.Count > (iMaxRecords - 1))){
					bIsMaxRecordsExceeded = true;
				} else{
					bIsMaxRecordsExceeded = false;
				}
			}
			if(bIsMaxRecordsExceeded){
				csEntries.Remove(csEntries.Count - 1);
			}
			DateTime currentDateTime = GetCurrentDateTime();
			// The HashSet keeps each parent key once, so every parent is read a single time.
			var parentKeys = new HashSet<string>();
			foreach(CSCase csEntry in csEntries){
				string parentKey = csEntry.ParentKey;
				if(!parentKeys.Contains(parentKey)){
					parentKeys.Add(parentKey);
				}
			}
			AbEntryList abEntries = new AbEntryList();
			AbEntryAccess abEntryAccess = new AbEntryAccess(m_pMaHost, m_sLoginString);
			abEntryAccess.bHandlingUnknownField = false;
			Hashtable entryHash = new Hashtable();
			// Parent keys are read in batches of 1000. For example, 2500 keys give three reads
			// covering indices 0–999, 1000–1999 and 2000–2499. Every key, including the last one,
			// is followed by "|" before the closing parenthesis.
			if(parentKeys.Count > 0){
				int countof_parentKeys = parentKeys.Count;
				string[] parentKeysArr = parentKeys.ToArray<string>();
				// loop through abentries in sets of 1000 abentries
				int index = 0;
				while(index < countof_parentKeys){
					var whereClause = new StringBuilder();
					whereClause.Append("@@SE_SerialKey IN (");
					int keyIndex = index;
					while(keyIndex < index + 1000){
						whereClause.Append(parentKeysArr[keyIndex]);
						keyIndex = keyIndex + 1;
						whereClause.Append("|");
						if(keyIndex >= countof_parentKeys){
							break;
						}
					}
					whereClause.Append(")");
					// Each returned entry is indexed by m_key in entryHash for the per-case lookup
					// and added to abEntries for the account manager table.
					var batchEntries = abEntryAccess.ReadListFull(whereClause.ToString(), fieldList, true, 0);
					foreach(AbEntry abEntry in batchEntries){
						int contactNo = abEntry.ContactNumber.m_iValue;
						string clientId = abEntry.m_key.ToString();
						entryHash.Add(clientId, abEntry);
						abEntries.Add(abEntry);
					}
					index = index + 1000;
				}
			}
			// A case whose status matches one of these options is never marked late.
			OptionList statusOptionList = csEntryAccess.ReadStatusOptionListForResolve();
			ValueDataSet csEntryResultSet = new ValueDataSet();
			bool bMatching = false;
			bool bEntryPartnerMatching = false;
			int columnSize = 0;
			// The first column containing the entry-partner token replaces csEntryResultSet with
			// the partner data set, and only once. If any column mentions "@@AccountManager", the
			// account manager table is added after the scan; with neither, the result set stays
			// empty.
			if(0 < columnList.Count){
				do{
					var column = columnList.GetByIndex(columnSize) as Column;
					column.FindMergePatterns();
					string text = column.Text.m_sValue;
					if(!bEntryPartnerMatching && text.IndexOf("@@EntrPartCentNo[Client_entry_number]", StringComparison.Ordinal) > -1){
						csEntryResultSet = GetCsEntryPartnerDataSet(csEntries);
						bEntryPartnerMatching = true;
					}
					int accountManagerIndex = text.IndexOf("@@AccountManager", StringComparison.Ordinal);
					bMatching = (accountManagerIndex > -1) || bMatching;
					columnSize = columnSize + 1;
				}
				while(columnSize < columnList.Count);
				if(bMatching){
					csEntryResultSet.AddSingleRowDictionary("AccAbEntryCountryName", GetAbEntryAccountManagerTable(abEntries));
				}
			}
			foreach(CSCase csEntry in csEntries){
				AbEntry abEntry;
				if(entryHash.Contains(csEntry.ParentKey.ToString()))
					abEntry = entryHash[csEntry.ParentKey.ToString()] as AbEntry;
				else
					abEntry = null;
				// The row security type is the type name without "Valraria.", a separator, the
				// status with two characters stripped, another separator, and then "Running Late
				// RC" or "Normal".
				StringBuilder rowSecurityTypeBuilder = new StringBuilder();
				rowSecurityTypeBuilder.Append(csEntry.GetType().ToString().Replace("Valraria.", ""));
				rowSecurityTypeBuilder.Append("â");
				var strToReplace = "";
				rowSecurityTypeBuilder.Append(csEntry.StatusName.ToString().Replace("”", strToReplace).Replace("â", strToReplace));
				rowSecurityTypeBuilder.Append("â");
				string deadlineDate = csEntry.DeadlineDate.Value;
				// The deadline is only compared when it is non-empty and does not start with the
				// tick-value prefix; otherwise the case stays "Normal".
				var bCompareDate = (!deadlineDate.StartsWith("MachineAgnosticTimeStampTickValue:") && deadlineDate.Length != 0);
				bool bIsLate = false;
				if(bCompareDate){
					bool bIsResolved = false;
					foreach(Option option in statusOptionList){
						var statusOptionValue = option.m_sFieldVal;
						// String.CompareTo is culture-sensitive, and an exact match against any
						// resolve option stops the search.
						if(0 == statusOptionValue.ToString().CompareTo(csEntry.Status.ToString())) {
							bIsResolved = true;
							break;
						}
					}
					if(!bIsResolved){
						// DateTime.Parse uses the current thread culture and throws on text it
						// cannot parse. A case is late only when the current time is strictly
						// after the deadline.
						DateTime deadlineTime = DateTime.Parse(deadlineDate);
						bIsLate = currentDateTime.Ticks > deadlineTime.Ticks;
					}
				}
				if(bIsLate){
					rowSecurityTypeBuilder.Append("Running Late RC");
				} else{
					rowSecurityTypeBuilder.Append("Normal");
				}
				var rowSecurityType = rowSecurityTypeBuilder.ToString();
				var rowKey = csEntry.m_key.ToString();
				FillDataTable(csCaseView, csEntry, abEntry, inputUserHash, oCurrencyInfoHash, oTerritoryHash, columnList, times, rowKey, rowSecurityType, m_oObjectCulture, csEntryResultSet, false);
				if(onReadViewDelegate != null){
					counter++;
					onReadViewDelegate(counter, csCaseView, bIsMaxRecordsExceeded);
				}
			}
			csCaseView.CaseSensitive = true;
			return csCaseView;
		}
		public DataTable ReadCSCaseView(string sColumnSetupKey, string sSearchString, int iMaxRecords, string sCultureString){
			return ReadCSCaseView(sColumnSetupKey, sSearchString, iMaxRecords, sCultureString, null, null);
		}
		/// <summary>
		/// Campaigns have no parent entries, so FillDataTable gets a null AbEntry, a null result
		/// set and an empty territory hash. The truncation check matches the other views.
		/// </summary>
		public DataTable ReadCampaignView(string sColumnSetupKey, string sSearchString, int iMaxRecords, string sCultureString, Hashtable pUsersAndGroupsHash, OnReadViewDelegate onReadViewDelegate){
			m_oObjectCulture = MxField.createCulture(sCultureString);
			bHandlingUnknownField = false;
			ColumnList columnList = ReadColumnList(sColumnSetupKey, false);
			if(columnList.Count == 0){
				return new DataTable();
			}
			MxDurationNames times = MxDuration.GetDurationNames(MxAbObject.GetAddressBookKeyFromConnectionId(m_pMaHost, m_sLoginString), GetLoggedInUserId());
			ArrayList fieldList = GetSortedColumns(columnList);
			FilterDetailFieldColumns(ref columnList, fieldList);
			DataTable campaignView = CreateDataTable(columnList);
			Hashtable inputUserHash = pUsersAndGroupsHash;
			if(null == pUsersAndGroupsHash) {
				inputUserHash = GetUsersAndGroupsHash();
			}
			Hashtable oCurrencyInfoHash = GetCurrencyInfoHash();
			Hashtable oTerritoryHash = new Hashtable();
			var campaignAccess = new CampaignAccess(m_pMaHost, m_sLoginString);
			campaignAccess.bHandlingUnknownField = false;
			bool bIsMaxRecordsExceeded;
			if(iMaxRecords > 0){
				++iMaxRecords;
			}
			var campaigns = campaignAccess.ReadListFull(sSearchString, fieldList, iMaxRecords);
			if(iMaxRecords < 1){
				bIsMaxRecordsExceeded = false;
			} else{
				if((null != campaigns) && (campaigns.Count > 0) && (campaigns.Count > (iMaxRecords - 1))){
					bIsMaxRecordsExceeded = true;
				} else{
					bIsMaxRecordsExceeded = false;
				}
			}
			if(bIsMaxRecordsExceeded){
				campaigns.Remove(campaigns.Count - 1);
			}
			// The access object is disposed before iteration because the records are already
			// loaded into campaigns.
			if(campaignAccess != null){
				campaignAccess.Dispose();
			}
			IEnumerator campaignEnumerator = campaigns.GetEnumerator();
			int counter = 0;
			// Any exception raised while filling rows is caught and discarded, so the table is
			// returned with whatever rows were filled before it.
			try{
				while(campaignEnumerator.MoveNext()){
					var campaign = campaignEnumerator.Current as Campaign;
					string rowSecurityType = campaign.GetType().ToString().Replace("Valraria.", "") + "â" + campaign.StatusName.m_sValue.Replace("”", "");
					string rowKey = campaign.Key;
					FillDataTable(campaignView, campaign, null, inputUserHash, oCurrencyInfoHash, oTerritoryHash, columnList, times, rowKey, rowSecurityType, m_oObjectCulture, null, false);
					if(onReadViewDelegate != null){
						counter++;
						onReadViewDelegate(counter, campaignView, bIsMaxRecordsExceeded);
					}
				}
			} catch(Exception){
			}
			campaignView.CaseSensitive = true;
			return campaignView;
		}
		public DataTable ReadCampaignView(string sColumnSetupKey, string sSearchString, int iMaxRecords, string sCultureString, Hashtable pUsersAndGroupsHash){
			return ReadCampaignView(sColumnSetupKey, sSearchString, iMaxRecords, sCultureString, pUsersAndGroupsHash, null);
		}
		public DataTable ReadCampaignView(string sColumnSetupKey, string sSearchString, int iMaxRecords, string sCultureString){
			return ReadCampaignView(sColumnSetupKey, sSearchString, iMaxRecords, sCultureString, null, null);
		}
		/// <summary>
		/// Forwards to the fuller overload with new, empty task and appointment lists passed by
		/// ref, empty strings for the original search string and task record id, and fixed values
		/// for the remaining flags.
		/// </summary>
		public DataTable ReadTaskView(string sColumnSetupKey, string sSearchString, int iMaxRecords, string sCultureString, Hashtable pUsersAndGroupsHash, bool bCarryForward){
			string sTaskRecordId;
			string sOrgSearchString;
			TaskList taskList;
			AppointmentList appointmentList = new AppointmentList();
			taskList = new TaskList();
			string sAppointmentRecordId = String.Empty;
			sTaskRecordId = sAppointmentRecordId;
			sOrgSearchString = sAppointmentRecordId;
			return ReadTaskView(sColumnSetupKey, sSearchString, iMaxRecords, sCultureString, pUsersAndGroupsHash, bCarryForward, true, ref taskList, ref appointmentList, false, false, false, sOrgSearchString, null, sTaskRecordId);
		}
	}
}
