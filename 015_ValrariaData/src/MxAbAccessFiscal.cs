using System;
using System.Collections; // ArrayList


using BridaTix;

namespace Valraria.Data
{
	/// <summary>
	///     MxAbAccessFiscal is a subclass from the MxAbAccess class that is extended to include
	///     a few fiscal specific functions such as reading and computing quarterly date
	///     ranges, currency equivalents, and fiscal year start month.
	/// </summary>
	/// <remarks>
	///     When first needed, MxAbAccessFiscal checks the configuration settings to
	///     retrieve the currently set FiscalYearStartMonth.  If this setting cannot be
	///     found, the fiscal year start month is set to January.
	///
	///     If currency calculations are the concern, and there is no specific fiscal
	///     year setting, the fiscal functions in this class will still work for
	///     determining currency equivalents.
	/// </remarks>
    public partial class MxAbAccessFiscal : MxAbAccess
	{
		private FiscalYearStartMonth m_fiscalYearStartMonth;
		private bool m_bInitializedFSM;
		internal Hashtable m_htCurrencyRates;
		internal Hashtable m_htCurrencyPrefixes;
		internal bool m_bInitializedCurrencies;
		internal string m_sCorporateCurrencyKey;
		internal bool m_bInitializedCorporateCurrencyKey;

		//------------------------------------------------------------------------------
		/// <summary>Initializes the fields of the object.</summary>
		/// <remarks>
		///     Sets the default FiscalYearStartMonth to 'January'.  This is overridden from the
		///     base class as a way to set up some of the fiscal dependent objects.  All other
		///     factors of the MxAbAccess object are the same.
		/// </remarks>
		//------------------------------------------------------------------------------
		protected override void	InitAbFields(ref BridaTix.IMaHost pMaHost, string sLoginString)
		{
			// The base fields must be set first because the fiscal caches below are created on top
			// of an initialized access object.
			base.InitAbFields(ref pMaHost,sLoginString);
			// Both caches start empty and the flags false, so currencies, the corporate key and
			// the fiscal start month are read lazily on first use.
			m_htCurrencyRates = new Hashtable();
			m_htCurrencyPrefixes = new Hashtable();
			m_bInitializedCurrencies = false;

			m_sCorporateCurrencyKey = "";
			m_bInitializedCorporateCurrencyKey = false;

			m_fiscalYearStartMonth = FiscalYearStartMonth.January;
			m_bInitializedFSM = false;
		} //--InitAbFields

		//------------------------------------------------------------------------------
		/// <summary>
		///     Reads all active currencies once, keeping their format strings and their
		///     latest exchange rates by currency key.
		/// </summary>
		//------------------------------------------------------------------------------
		private void InitializeCurrencyRates()
		{
			// Loads every currency only once per object; later changes in the database are not
			// seen until this object is re-initialized.
			if (false == m_bInitializedCurrencies)
			{
				BridaTix.ICurrency		oCurrency = m_pMaHost.CreateObject(ar.coe(7869), m_sLoginString) as
					BridaTix.ICurrency;
				BridaTix.ICurrencyRate	oCurrencyRate = m_pMaHost.CreateObject(ar.coe(7750), m_sLoginString) as
					BridaTix.ICurrencyRate;

				oCurrency.Clear();
				oCurrency.Status = 0;
				oCurrency.SetSortOrder(ar.coe(2801));
				if (oCurrency.Select(0))
				{
					do
					{
						MxKey mxCurrencyKey = new MxKey();
						mxCurrencyKey.ObjectName = ar.coe(7869);
						mxCurrencyKey.Value = oCurrency.Currency_Id.ToString();
						string sCurrencyKey = mxCurrencyKey.ToString();
						// Hashtable.Add throws on a duplicate key, so two currency rows yielding
						// the same key string would abort the load part way and leave the flag
						// unset.
						m_htCurrencyPrefixes.Add(sCurrencyKey, oCurrency.Format_String.ToString());

						oCurrencyRate.Clear();
						oCurrencyRate.Currency_Id = oCurrency.Currency_Id.ToString();
						oCurrencyRate.SetSortOrder(ar.coe(7763));
						// Takes the first rate in the rate sort order as the latest rate for this
						// currency.
						if (oCurrencyRate.Select(1))
						{
							// Rates are cached as invariant-culture strings so the later
							// double.Parse with the invariant culture reads them back regardless
							// of the user's locale.
							m_htCurrencyRates.Add(sCurrencyKey, System.Convert.ToString(oCurrencyRate.Rate,System.Globalization.CultureInfo.InvariantCulture));
							oCurrencyRate.EndSelect();
						}
						else
						{
							// A currency with no rate row still gets an entry, so the later
							// Contains check succeeds and the fallback value is parsed.
							m_htCurrencyRates.Add(sCurrencyKey, ar.coe(7783));
						}
					} while (oCurrency.GetNext());
					oCurrency.EndSelect();
				}
				oCurrency.Clear();
				oCurrencyRate.Clear();
				MxAccess.ReleaseComObject(oCurrency);
				MxAccess.ReleaseComObject(oCurrencyRate);
				// The flag is set only after the whole loop finishes; an exception above leaves it
				// false and the next call retries into partly filled tables.
				m_bInitializedCurrencies = true;
			}
		} //--InitializeCurrencyRates

		//------------------------------------------------------------------------------
		/// <summary>Gets the three calendar months of the current quarter.</summary>
		//------------------------------------------------------------------------------
		internal void GetCurrentQuarterMonths(ref int iFirstMonth, ref int iSecondMonth, ref int iThirdMonth)
		{
			// Uses the calendar month, so these are calendar quarters regardless of the fiscal
			// start month; for example, month 5 gives 4, 5 and 6.
			int iMonth = GetCurrentFiscalMonth();

			if (iMonth >= 1 && iMonth <= 3)
			{
				iFirstMonth = 1;
				iSecondMonth = 2;
				iThirdMonth = 3;
			}
			else if (iMonth >= 4 && iMonth <= 6)
			{
				iFirstMonth = 4;
				iSecondMonth = 5;
				iThirdMonth = 6;
			}
			else if (iMonth >= 7 && iMonth <= 9)
			{
				iFirstMonth = 7;
				iSecondMonth = 8;
				iThirdMonth = 9;
			}
			else
			{
				// Any month not in 1 to 9, including an out-of-range value, falls here and gives
				// 10, 11 and 12.
				iFirstMonth = 10;
				iSecondMonth = 11;
				iThirdMonth = 12;
			}
		} //--GetCurrentQuarterMonths

		//------------------------------------------------------------------------------
		/// <summary>Get the current data currency record id in MxKey object form.</summary>
		/// <returns>Key of the current corporate currency in the database.</returns>
		//------------------------------------------------------------------------------
		public string ReadCorporateCurrencyKey()
		{
			// The key is read once; when the system row is missing or has an empty currency id the
			// cached result stays an empty string and is not read again.
			if (m_bInitializedCorporateCurrencyKey != true)
			{
				BridaTix.ISystem		oCorpyCurrency = m_pMaHost.CreateObject(ar.coe(7787), m_sLoginString) as
					BridaTix.ISystem;
				BridaTix.ISystem		oSystemAccess = oCorpyCurrency;

				oSystemAccess.Clear();
				if (oSystemAccess.Select(1))
				{
					MxKey mxCurrencyKey;
					String sCurrentCurrencyId = oSystemAccess.Corporate_Currency_Id.ToString();
					if (0 < sCurrentCurrencyId.Length)
					{
						mxCurrencyKey = new MxKey();
						mxCurrencyKey.ObjectName = ar.coe(7869);
						mxCurrencyKey.Value = sCurrentCurrencyId;
						m_sCorporateCurrencyKey = mxCurrencyKey.ToString();
					}
					oSystemAccess.EndSelect();
				}
				MxAccess.ReleaseComObject(oCorpyCurrency);
				m_bInitializedCorporateCurrencyKey = true;
			}
			return m_sCorporateCurrencyKey;
		} //--ReadCorporateCurrencyKey

		//------------------------------------------------------------------------------
		/// <summary>Get the prefix symbol for specified currency key reference.</summary>
		/// <param name="sCurrencyKey">Currency in MxKey form.</param>
		/// <returns>
		///     Returns a string version of the symbol used to identify a currency.
		/// </returns>
		//------------------------------------------------------------------------------
		public string ReadCurrencyPrefix(string sCurrencyKey)
		{
			string sCurrencyPrefix = "";
			if (false == m_bInitializedCurrencies)
			{
				InitializeCurrencyRates();
			}
			if (m_htCurrencyPrefixes.Contains(sCurrencyKey))
			{
				try
				{
					sCurrencyPrefix = m_htCurrencyPrefixes[sCurrencyKey].ToString();
				}
				catch (Exception)
				{
					sCurrencyPrefix = "";
				}
			}

			return sCurrencyPrefix;
		} //--ReadCurrencyPrefix

		//------------------------------------------------------------------------------
		/// <summary>
		///     Calculates the data currency equivalent for a specified amount of a
		///     specified currency at a specified effective date.
		/// </summary>
		/// <param name="sCurrencyKey">
		///     Key to the specific currency to convert from.
		/// </param>
		/// <param name="dAmount">
		///     Amount in the specified currency that is to be converted.
		/// </param>
		/// <param name="sEffectiveDateTime">
		///     Exchange rate effective date to use for the conversion.  Leave empty to
		///     have the behavior be identical to CalculateCorporateCurrencyEquivalent(string
		///     sCurrencyKey, double dAmount) meaning the latest set rate for the specified
		///     currency will be used for the conversion.
		/// </param>
		/// <returns>
		///     Returns a double value of the amount, dAmount, after conversion to the data
		///     currency at the specified exchange rate as stored in the Currency Rate table.
		/// </returns>
		/// <remarks>
		///     This function will determine the exchange rate by looking at the Currency RATE
		///     table in the database.
		///
		///     To determine the current exchange rate, the function will search for the most
		///     recent Effective_Date field value based on a match to the specified
		///     sEffectiveDateTime parameter.  This will search for the exchange rate based
		///     on dates before or equal to the specified effective date.
		///
		///     The amount, dAmount, will be converted to the corporate currency defined
		///     in the currency and currency rate tables.
		/// </remarks>
		//------------------------------------------------------------------------------
		public double CalculateCorporateCurrencyEquivalent(string sCurrencyKey, double dAmount, string sEffectiveDateTime)
		{
			double dCurrencyRate = 1;

			// An empty key or the corporate currency itself needs no conversion, and the amount is
			// returned unchanged.
			if ((0 != sCurrencyKey.Length) && (false == (ReadCorporateCurrencyKey().CompareTo(sCurrencyKey) == 0)))
			{
				//Convert from the currency specified by sCurrencyKey to the corporate currency
				if (0 != sEffectiveDateTime.Length)
				{
					// Find the currency rate record using the sCurrencyKey and effective date of sEffectiveDateTime
					BridaTix.ICurrencyRate oCurrencyRate = null;
					MxKey mxCurrencyKey;
					string sCurrencyId = "";
					string sTempDate = "";
					try
					{
						// An unparsable effective date falls back to today, so a bad string
						// converts at the rate in force today rather than failing.
						DateTime dt = DateTime.Parse(sEffectiveDateTime);
						sTempDate = dt.ToString(ar.coe(7794));
					}
					catch (Exception)
					{
						DateTime dt = DateTime.Today;
						sTempDate = dt.ToString(ar.coe(7794));
					}

					oCurrencyRate = m_pMaHost.CreateObject(ar.coe(7750), m_sLoginString) as
						BridaTix.ICurrencyRate;

					sCurrencyId = "";
					mxCurrencyKey = new MxKey(sCurrencyKey);
					if (mxCurrencyKey.IsForObject(ar.coe(7869)))
					{
						sCurrencyId = mxCurrencyKey.Value.ToString();
					}

					try
					{
						oCurrencyRate.Clear();
						oCurrencyRate.Currency_Id = sCurrencyId;
						// Limits the search to rates effective on or before the date, and the sort
						// picks the latest of those.
						oCurrencyRate.SetMaxValue(ar.coe(7689), sTempDate, true);
						oCurrencyRate.SetSortOrder(ar.coe(7763));
						if (oCurrencyRate.Select(1))
						{
							dCurrencyRate = oCurrencyRate.Rate;
							oCurrencyRate.EndSelect();
							oCurrencyRate.Clear();
						}
						else
						{
							// Throwing here routes a missing dated rate into the fallback below,
							// which ignores the date and takes the first rate by effective date.
							throw new MxFindObjectException();
						}
					}
					catch (Exception)
					{
						oCurrencyRate.Clear();
						oCurrencyRate.Currency_Id = sCurrencyId;
						oCurrencyRate.SetSortOrder(ar.coe(7689));
						if (oCurrencyRate.Select(1))
						{
							dCurrencyRate = oCurrencyRate.Rate;
							oCurrencyRate.EndSelect();
						}
						else
						{
							// With no rate rows at all the rate stays 1, so the amount passes
							// through unconverted.
							dCurrencyRate = 1;
						}
						oCurrencyRate.Clear();
					}
					MxAccess.ReleaseComObject(oCurrencyRate);
				}
				else
				{
					// Use the current currency rate *as set in the currency maintenance editor*
					// to convert from sCurrencyKey.
					if (false == m_bInitializedCurrencies)
					{
						InitializeCurrencyRates();
					}

					// An unknown currency key leaves the rate at 1.
					if (m_htCurrencyRates.Contains(sCurrencyKey))
					{
						try
						{
							dCurrencyRate = double.Parse(m_htCurrencyRates[sCurrencyKey].ToString(),System.Globalization.CultureInfo.InvariantCulture);
						}
						catch (Exception)
						{
							dCurrencyRate = 1;
						}
					}
				}

				// Amounts are divided by the rate, so the rate is units of the foreign currency
				// per corporate unit; for example, 150 at a rate of 1.5 gives 100. A stored rate
				// of 0 would yield infinity or NaN rather than an exception.
				return dAmount/dCurrencyRate;
			}
			else
			{
				return dAmount;
			}
		} //--CalculateCorporateCurrencyEquivalent

		//------------------------------------------------------------------------------
		/// <summary>
		///     Calculate the data currency equivalent for a specified amount of a
		///     specified currency.
		/// </summary>
		/// <param name="sCurrencyKey">
		///     Key to the specific currency to convert from.
		/// </param>
		/// <param name="dAmount">
		///     Amount in the specified currency that is to be converted.
		/// </param>
		/// <returns>
		///     Returns a double value of the amount, dAmount, after conversion to the
		///     currency at the exchange rate as stored in the Currency Rate table.
		/// </returns>
		/// <remarks>
		///     This function will determine the exchange rate by looking at the Currency
		///     Rate table in the database.
		///
		///     The function to determine the current exchange rate will use the latest
		///     effective date record from the Currency Rate table when dealing with
		///     the conversion relating to the specified dAmount parameter.  Therefore,
		///     make sure the proper conversion rate in the Currency Rate table has the
		///     latest effective date if you want to have that conversion rate used for
		///     calculating the currency equivalent.
		///
		///     The amount, dAmount, will be converted to the corporate currency defined
		///     in the currency and currency rate tables.
		/// </remarks>
		//------------------------------------------------------------------------------
		public double
		CalculateCorporateCurrencyEquivalent(string sCurrencyKey, double dAmount)
		{
			// An empty effective date selects the cached latest rate rather than a dated lookup.
			return this.CalculateCorporateCurrencyEquivalent(sCurrencyKey,dAmount,"");
		} //--CalculateCorporateCurrencyEquivalent

		//------------------------------------------------------------------------------
		/// <summary>Read the FiscalYearStartMonth enumeration.</summary>
		/// <returns>
		///     Returns the first month of the fiscal year as defined
		///     by the FiscalYearStartMonth enumeration:
		///         January
		///         February
		///         March
		///         April
		///         May
		///         June
		///         July
		///         August
		///         September
		///         October
		///         November
		///         December
		/// </returns>
		//------------------------------------------------------------------------------
		public FiscalYearStartMonth ReadFiscalYearStartMonth()
		{
			// Before the setting is read, and whenever reading fails, the cached value (January by
			// default) is returned.
			FiscalYearStartMonth fiscalStartMonth = m_fiscalYearStartMonth;

			if (false == m_bInitializedFSM)
			{
				try
				{
					ConfigSettingAccess isAccess = new ConfigSettingAccess(m_pMaHost, m_sLoginString);
					// Throws when no setting exists, because indexing an empty list fails; the
					// catch then leaves the month at its current value and the flag unset, so the
					// read is retried on every call.
					ConfigSetting setting = isAccess.ReadList(MxSearchString.MakeEQ(ar.coe(7704), ar.coe(7712)))[0];

					// Stored values 0 to 11 map to January to December; any other value keeps the
					// previous month but still marks the setting as read.
					switch (setting.IntegerValue.m_iValue)
					{
						case 0:
							fiscalStartMonth = FiscalYearStartMonth.January;
							break;
						case 1:
							fiscalStartMonth = FiscalYearStartMonth.February;
							break;
						case 2:
							fiscalStartMonth = FiscalYearStartMonth.March;
							break;
						case 3:
							fiscalStartMonth = FiscalYearStartMonth.April;
							break;
						case 4:
							fiscalStartMonth = FiscalYearStartMonth.May;
							break;
						case 5:
							fiscalStartMonth = FiscalYearStartMonth.June;
							break;
						case 6:
							fiscalStartMonth = FiscalYearStartMonth.July;
							break;
						case 7:
							fiscalStartMonth = FiscalYearStartMonth.August;
							break;
						case 8:
							fiscalStartMonth = FiscalYearStartMonth.September;
							break;
						case 9:
							fiscalStartMonth = FiscalYearStartMonth.October;
							break;
						case 10:
							fiscalStartMonth = FiscalYearStartMonth.November;
							break;
						case 11:
							fiscalStartMonth = FiscalYearStartMonth.December;
							break;
						default:
							break;
					}
					m_fiscalYearStartMonth = fiscalStartMonth;
					m_bInitializedFSM = true;
				}
				catch (Exception)
				{
					/*
					 *This error means...they don't have the configuration property set.
					 *We'll just leave everything at January
					 */
				}
			}
			return fiscalStartMonth;
		} //--ReadFiscalYearStartMonth

		//------------------------------------------------------------------------------
		/// <summary>
		///     Saves the Fiscal Year Start Month to the database.
		/// </summary>
		/// <param name="startMonth">Configuration month setting to save.</param>
		//------------------------------------------------------------------------------
		public void SaveFiscalYearStartMonth(FiscalYearStartMonth startMonth)
		{
			try
			{

				ConfigSettingAccess isAccess = new ConfigSettingAccess(m_pMaHost, m_sLoginString);
				ConfigSetting setting;
				try
				{
					// A missing setting makes the index throw, and the catch inserts a new one
					// instead of updating.
					setting = isAccess.ReadList(MxSearchString.MakeEQ(ar.coe(7704), ar.coe(7712)))[0];
					// Writes only when the stored value differs, which avoids a needless update.
					if (setting.IntegerValue.m_iValue != (int)startMonth)
					{
						setting.IntegerValue.Value = (int)startMonth;
						isAccess.Update(setting);
					}
				}
				catch (Exception)
				{
					// then the setting doesn't exist yet so add a new one...
					setting = new ConfigSetting();
					// A new setting is stored with empty application, task and sub-key codes, so
					// it is found again by the key-code search above.
					setting.ApplicationCode.Value = "";
					setting.TaskCode.Value = "";
					setting.KeyCode.Value = ar.coe(7712);
					setting.SubKeyCode.Value = "";
					setting.IntegerValue.Value = (int)startMonth;
					isAccess.Insert(setting);
				}
				//Since we saved, let's set our member variable so it doesn't
				//have to keep reading from DB
				m_fiscalYearStartMonth = startMonth;
				// Cache is refreshed only if the write path did not throw; any failure is
				// swallowed and leaves the cached month unchanged.
				m_bInitializedFSM = true;
			}
			catch (Exception)
			{}
		} //--SaveFiscalYearStartMonth

		//------------------------------------------------------------------------------
		/// <summary>Get the month name from a fiscal month enumeration.</summary>
		/// <returns>Returns the culture specific month name string.</returns>
		//------------------------------------------------------------------------------
		public string GetMonthName(FiscalYearStartMonth month)
		{
			// The enumeration is zero-based and GetMonthName is one-based, hence the +1; for
			// example, March (2) gives the culture name of month 3.
			return System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName((int)month+1);
		} //--GetMonthName

		//------------------------------------------------------------------------------
		/// <summary>
		///     Gets quarterly start and end dates based on a specified fiscal year, fiscal
		///     year start month, and quarter.
		/// </summary>
		/// <param name="fiscalYear">
		///     In the form of YYYY string with full four digits.
		/// </param>
		//------------------------------------------------------------------------------
		public string GetQ1StartDate(int fiscalYear)
		{
			return GetStartOrEndQuarterDate(fiscalYear, 0, false);
		} //--GetQ1StartDate
		public string GetQ2StartDate(int fiscalYear)
		{
			return GetStartOrEndQuarterDate(fiscalYear, 3, false);
		} //--GetQ2StartDate
		public string GetQ3StartDate(int fiscalYear)
		{
			return GetStartOrEndQuarterDate(fiscalYear, 6, false);
		} //--GetQ3StartDate
		public string GetQ4StartDate(int fiscalYear)
		{
			return GetStartOrEndQuarterDate(fiscalYear, 9, false);
		} //--GetQ4StartDate
		public string GetQ1EndDate(int fiscalYear)
		{
			// The end offsets are the next quarter's start offset (3, 6, 9, 12) with the end flag
			// set, so Q1 ends where Q2 starts, less the end adjustment.
			return GetStartOrEndQuarterDate(fiscalYear, +3, true);
		} //--GetQ1EndDate
		public string GetQ2EndDate(int fiscalYear)
		{
			return GetStartOrEndQuarterDate(fiscalYear, 6, true);
		} //--GetQ2EndDate
		public string GetQ3EndDate(int fiscalYear)
		{
			return GetStartOrEndQuarterDate(fiscalYear, 9, true);
		} //--GetQ3EndDate
		public string GetQ4EndDate(int fiscalYear)
		{
			return GetStartOrEndQuarterDate(fiscalYear, 12, true);
		} //--GetQ4EndDate
		public int GetCurrentFiscalYear()
		{
			DateTime today = DateTime.Now;
			int fiscalYear = today.Year;
			// Converts the zero-based enumeration to a calendar month; for example, April becomes
			// 4.
			int firstMonthOfFiscalYear = (int) ReadFiscalYearStartMonth() + 1;

			//If the first month of fiscal year is January, always return the same year.
			if (firstMonthOfFiscalYear > 1)
			{
				//Given that the first month of the fiscal year does not
				//coincide with the start of a calendar year, a month on or after
				//the first fiscal month belongs to the next fiscal year.
				if (firstMonthOfFiscalYear <= today.Month)
				{
					// A fiscal year is named by the calendar year in which it ends; for example,
					// with an April start, May 2020 belongs to fiscal year 2021 and March 2020 to
					// 2020.
					fiscalYear = fiscalYear + 1;
				}
				//If not, (automatically) return the fiscal year start by
				//the "current (calendar) year".
			}

			return fiscalYear;
		} //--GetCurrentFiscalYear

		//------------------------------------------------------------------------------
		/// <summary>Gets the current fiscal month in numerical format.</summary>
		/// <returns>
		///     Returns an integer format of the fiscal month, where January == 1 and
		///     December == 12
		/// </returns>
		//------------------------------------------------------------------------------
		public int GetCurrentFiscalMonth()
		{
			DateTime today = DateTime.Now;

			// Returns the calendar month; the fiscal start month does not affect it.
			return today.Month;
		} //--GetCurrentFiscalMonth

		//------------------------------------------------------------------------------
		/// <summary>Gets the start date of this current quarter.</summary>
		/// <returns>Returns this quarter's start date.</returns>
		//------------------------------------------------------------------------------
		public string GetThisQuarterStartDate()
		{
			DateTime temp = DateTime.Now;
			int fiscalYear = GetCurrentFiscalYear();
			// Starts from the first quarter start of the current fiscal year and steps forward at
			// most three times, so the result is always one of the four quarter starts of that
			// year.
			DateTime current = DateTime.Parse(GetStartOrEndQuarterDate(fiscalYear, 0, false));

			DateTime next = current.AddMonths(3);
			// Advances only while the next quarter start is strictly before now; at exactly a
			// boundary instant the earlier quarter is kept.
			if (next.Ticks < temp.Ticks)
				current = current.AddMonths(3);
			next = current.AddMonths(3);
			if (next.Ticks < temp.Ticks)
				current = current.AddMonths(3);
			next = current.AddMonths(3);
			if (next.Ticks < temp.Ticks)
				current = current.AddMonths(3);

			return current.ToString(ar.coe(19272));
		} //--GetThisQuarterStartDate()

		//------------------------------------------------------------------------------
		/// <summary>Gets the start date of last quarter.</summary>
		/// <returns>Returns last quarter's start date.</returns>
		//------------------------------------------------------------------------------
		public string GetLastQuarterStartDate()
		{
			DateTime current = DateTime.Parse(GetThisQuarterStartDate());
			DateTime lastQuarter = current.AddMonths(-3);

			return lastQuarter.ToString(ar.coe(19272));
		} //--GetLastQuarterStartDate

		//------------------------------------------------------------------------------
		/// <summary>Gets the start date of next quarter.</summary>
		/// <returns>Returns next quarter's start date.</returns>
		//------------------------------------------------------------------------------
		public string GetNextQuarterStartDate()
		{
			DateTime current = DateTime.Parse(GetThisQuarterStartDate());
			DateTime nextQuarter = current.AddMonths(3);

			return nextQuarter.ToString(ar.coe(19272));
		} //--GetNextQuarterStartDate()

		//------------------------------------------------------------------------------
		/// <summary>Gets the end date of this current quarter.</summary>
		/// <returns>Returns this quarter's end date.</returns>
		//------------------------------------------------------------------------------
		public string GetThisQuarterEndDate()
		{
			DateTime current = DateTime.Parse(GetThisQuarterStartDate());
			DateTime start = current.AddMonths(3);
			DateTime final = start.AddDays(-1);

			return final.ToString(ar.coe(19272));
		} //--GetThisQuarterEndDate

		//------------------------------------------------------------------------------
		/// <summary>Gets the end date of last quarter.</summary>
		/// <returns>Returns last quarter's end date.</returns>
		//------------------------------------------------------------------------------
		public string GetLastQuarterEndDate()
		{
			DateTime current = DateTime.Parse(GetThisQuarterStartDate());
			// The day before this quarter's start is the last day of the previous quarter.
			DateTime previous = current.AddDays(-1);

			return previous.ToString(ar.coe(19272));
		} //--GetLastQuarterEndDate

		//------------------------------------------------------------------------------
		/// <summary>Gets the end date of next quarter.</summary>
		/// <returns>Returns next quarter's end date.</returns>
		//------------------------------------------------------------------------------
		public string GetNextQuarterEndDate()
		{
			DateTime current = DateTime.Parse(GetThisQuarterStartDate());
			// Six months past this quarter's start is the start of the quarter after next; one day
			// earlier is next quarter's last day.
			DateTime nextQuarterStart = current.AddMonths(6);
			DateTime nextQuarter = nextQuarterStart.AddDays(-1);

			return nextQuarter.ToString(ar.coe(19272));
		} //--GetNextQuarterEndDate

	} //--MxAbAccessFiscal
}
