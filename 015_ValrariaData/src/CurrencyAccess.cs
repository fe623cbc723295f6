using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System;

namespace Valraria.Data
{
	/// <summary>
	/// Access Class for Currency objects.
	/// </summary>
    public class CurrencyAccess : MxAbAccessFiscal
	{
		/// <summary>
		/// Both interfaces are created once per instance and reused by every call. Each method
		/// clears them first, so values from an earlier call are not carried into the next select
		/// or insert. DisposeImpl clears and releases them.
		/// </summary>
		BridaTix.ICurrency m_pCurrencyInterface;
		BridaTix.ICurrencyRate m_pCurrencyRateInterface;

		/// <summary>
		/// Initializes a new instance of the CurrencyAccess class, based on the MxAbAccessFiscal class.
		/// </summary>
		/// <param name="pMaHost">The handle to the Valraria host object that is used to create the interface.</param>
		/// <param name="loginString">The login string parameter for the user.</param>
		public CurrencyAccess(BridaTix.IMaHost pMaHost, string loginString)
		{
			// If either CreateObject throws, the base object is disposed before the exception
			// leaves the constructor.
			bool bOk = false;
			try
			{
				InitAbFields(ref pMaHost, loginString);
				m_pCurrencyInterface = pMaHost.CreateObject("Currency", loginString) as BridaTix.ICurrency;
				m_pCurrencyRateInterface = pMaHost.CreateObject(StringLookup.coe(7750), loginString) as BridaTix.ICurrencyRate;
				bOk = true;
			}
			finally
			{
				if (!bOk)
				{
					base.Dispose(true);
				}
			}
		}
		#region Dispose
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.I1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					DisposeImpl();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}

			return;
		}

		void DisposeImpl()
		{
			// Each interface is cleared before MxAccess.ReleaseComObject releases it, the rate interface first
			// and then the currency interface.
			m_pCurrencyRateInterface.Clear();
			m_pCurrencyInterface.Clear();
			MxAccess.ReleaseComObject(m_pCurrencyRateInterface);
			MxAccess.ReleaseComObject(m_pCurrencyInterface);
		}
		#endregion

		#region Currency member functions

		/// <summary>
		/// Insert a new Currency.
		/// </summary>
		/// <param name="pCurrency">The Currency to insert.</param>
		/// <param name="rate">The rate for the currency.</param>
		/// <param name="effectiveDate">The effective date for the rate.</param>
		/// <returns>Nothing.<br />
		/// If the function succeeds, <c>pCurrency</c> contains the newly inserted data.<br />
		/// If the function fails, an exception is thrown.</returns>
		public void Insert(Currency pCurrency, double rate, DateTime effectiveDate)
		{
			// The currency row is inserted before its rate row, and either failure throws. If the
			// rate insert fails, the currency row already inserted stays in place.
			try
			{
				var pCurrencyInterface = m_pCurrencyInterface;
				pCurrencyInterface.Clear();
				bool dummy = false;
				// With bRequireAll true, the currency id, name, prefix and requestor are written.
				// The record id and modifier are not written.
				if (!pCurrency.SaveToRecord(m_pCurrencyInterface, true, ref dummy))
				{
					throw new MxSaveObjectPropsException();
				}
				if (!m_pCurrencyInterface.Insert())
				{
					throw new MxMaAccessInsertException(m_pCurrencyInterface.GetLastEventDesc());
				}

				// Reloads the stored row so pCurrency gets its record id and audit fields. This
				// also sets CurrentRate to 1, which is replaced below once the rate row is in.
				pCurrency.LoadFromRecord(m_pCurrencyInterface);

				m_pCurrencyRateInterface.Clear();
				// The rate row takes its currency id from the inserted record, not from pCurrency.
				m_pCurrencyRateInterface.Currency_Id = m_pCurrencyInterface.Currency_Id;
				m_pCurrencyRateInterface.Rate = rate;
				// The time part of effectiveDate is kept as given. The overloads without a date
				// pass DateTime.Today, which is local midnight.
				m_pCurrencyRateInterface.Effective_Date = effectiveDate.ToString(MxDateTime.MxDateTimePattern);
				if (m_pCurrencyRateInterface.Insert() == false)
				{
					throw new MxMaAccessInsertException(m_pCurrencyRateInterface.GetLastEventDesc());
				}
				pCurrency.CurrentRate.m_dValue = m_pCurrencyRateInterface.Rate;
				pCurrency.CurrentRateEffectiveDate.ValueNoCheck = m_pCurrencyRateInterface.Effective_Date;
			}
			catch (COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString());
			}
		}

		/// <summary>
		/// Insert a new Currency.
		/// </summary>
		/// <param name="pCurrency">The Currency to insert.</param>
		/// <param name="rate">The rate for the currency.</param>
		/// <returns>Nothing.<br />
		/// If the function succeeds, <c>pCurrency</c> contains the newly inserted data.<br />
		/// If the function fails, an exception is thrown.</returns>
		public void Insert(Currency pCurrency, double rate)
		{
			DateTime effectiveDate = DateTime.Today;
			Insert(pCurrency, rate, effectiveDate);
		}

		/// <summary>
		/// Insert a new Currency.
		/// </summary>
		/// <param name="pCurrency">The Currency to insert</param>
		/// <returns>Nothing.<br />
		/// If the function succeeds, <c>pCurrency</c> contains the newly inserted data.<br />
		/// If the function fails, an exception is thrown.</returns>
		public void Insert(Currency pCurrency)
		{
			DateTime effectiveDate = DateTime.Today;
			// A currency inserted without a rate starts with rate 1.
			Insert(pCurrency, 1, effectiveDate);
		}

		/// <summary>
		/// Updates an existing Currency.
		/// </summary>
		/// <param name="pCurrency">The Currency to update.</param>
		/// <param name="rate">The new rate.</param>
		/// <param name="effectiveDate">The new effective date.</param>
		/// <exception cref="MxFindObjectException">If the Currency does not exist in the database.</exception>
		/// <remarks>
		/// Note: This method uses the <c>pCurrency.m_key.ToString()</c> method in its select() call.
		/// </remarks>
		public void Update(Currency pCurrency, double rate, DateTime effectiveDate)
		{
			try
			{
				m_pCurrencyInterface.Clear();
				// The row is found through m_key, not ShortName. A changed ShortName is ignored
				// unless UpdateKey ran after the change.
				string keyString = pCurrency.m_key.ToString();

				Currency.SetCurrencyIdFromKey(ref m_pCurrencyInterface, keyString);

				if (m_pCurrencyInterface.Select(1) == false)
				{
					throw new MxFindObjectException();
				}

				bool bDone = false;
				bool bSaveSuccess = pCurrency.SaveToRecord(m_pCurrencyInterface, false, ref bDone);
				if (false == bSaveSuccess)
				{
					throw new MxSaveObjectPropsException();
				}

				// The record's Update runs only when at least one field was flagged.
				// LoadFromRecord resets CurrentRate to 1, so the rate held before it is put back; it
				// is replaced below only if a rate row is written.
				if (bDone)
				{
					if (false == m_pCurrencyInterface.Update())
					{
						throw new MxMaAccessUpdateException(m_pCurrencyInterface.GetLastEventDesc());
					}
					double heldRate = pCurrency.CurrentRate.m_dValue;
					pCurrency.LoadFromRecord(m_pCurrencyInterface);
					pCurrency.CurrentRate.m_dValue = heldRate;
				}

				m_pCurrencyInterface.EndSelect();

				// A rate of zero or less leaves the rate history untouched. Update(pCurrency)
				// passes -1 for that purpose.
				if (rate > 0)
				{
					m_pCurrencyRateInterface.Clear();
					// The bound is midnight after effectiveDate, so a row dated at any time on
					// that day qualifies. For example, effectiveDate 14:30 on the 5th gives a
					// bound of 00:00 on the 6th. With the descending sort, Select(1) finds the
					// latest rate up to that bound.
					DateTime dt = effectiveDate.AddDays(1);
					dt = dt.Date;
					m_pCurrencyRateInterface.Currency_Id = pCurrency.ShortName.m_sValue;
					m_pCurrencyRateInterface.SetMaxValue("effective_date", dt.ToString(MxDateTime.MxDateTimePattern), false);
					m_pCurrencyRateInterface.SetSortOrder("effective_date Desc");
					int addOrUpdateRate = 0;


					// first check rate as of the effective date requested.
					if (m_pCurrencyRateInterface.Select(1))
					{
						// This is an exact double comparison. An equal rate writes nothing and
						// leaves pCurrency's CurrentRate as set earlier.
						if (m_pCurrencyRateInterface.Rate == rate)
						{
							// rate unchanged; nothing to update.
						}
						else
						{
							// DateTime.Parse reads the stored text with the current culture, and
							// only the date parts are compared. A row on the same day is updated
							// in place. A row from an earlier day is kept and a new row is added,
							// preserving history.
							var existingRateDate = DateTime.Parse(m_pCurrencyRateInterface.Effective_Date).Date;
							//if its the same as the given date, then update
							if (existingRateDate == (effectiveDate.Date))
							{
								addOrUpdateRate = 2; //update
							}
							else
							{
								addOrUpdateRate = 1; // insert
							}
						}
					}
					else
					{
						// No rate exists on or before that day, so one is added.
						addOrUpdateRate = 1; // insert
					}
					if (addOrUpdateRate == 1) // insert
					{
						// All three values are set explicitly before Insert rather than relying on
						// what Select left in the interface.
						m_pCurrencyRateInterface.Currency_Id = pCurrency.ShortName.m_sValue;
						m_pCurrencyRateInterface.Rate = rate;
						m_pCurrencyRateInterface.Effective_Date = effectiveDate.ToString(MxDateTime.MxDateTimePattern);
						if (m_pCurrencyRateInterface.Insert())
						{
							double currentRate = m_pCurrencyRateInterface.Rate;
							pCurrency.CurrentRate.m_dValue = currentRate;
							pCurrency.CurrentRateEffectiveDate.ValueNoCheck = m_pCurrencyRateInterface.Effective_Date;
						}
						else
						{
							throw new MxMaAccessInsertException(m_pCurrencyRateInterface.GetLastEventDesc());
						}
					}
					else if (addOrUpdateRate == 2) // update
					{
						// The existing row keeps its effective date. Only the rate changes, and
						// CurrentRateEffectiveDate is not refreshed.
						m_pCurrencyRateInterface.Rate = rate;

						if (m_pCurrencyRateInterface.Update())
						{
							double currentRate = m_pCurrencyRateInterface.Rate;
							pCurrency.CurrentRate.m_dValue = currentRate;
						}
						else
						{
							throw new MxMaAccessUpdateException(m_pCurrencyRateInterface.GetLastEventDesc());
						}
					}
					// Reached after both branches and after a no-op; a thrown exception skips it.
					m_pCurrencyRateInterface.EndSelect();
				}
			}
			catch (COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString());
			}
		}

		/// <summary>
		/// Updates an existing Currency.
		/// </summary>
		/// <param name="pCurrency">The Currency to update.</param>
		/// <param name="rate">The new rate.</param>
		/// <exception cref="MxFindObjectException">If the Currency does not exist in the database.</exception>
		/// <remarks>
		/// Note: This method uses the <c>pCurrency.m_key.ToString()</c> method in its select() call.
		/// </remarks>
		public void Update(Currency pCurrency, double rate)
		{
			DateTime effectiveDate = DateTime.Today;
			Update(pCurrency, rate, effectiveDate);
		}

		/// <summary>
		/// Updates an existing Currency.
		/// </summary>
		/// <param name="pCurrency">The Currency to update.</param>
		/// <exception cref="MxFindObjectException">If the Currency does not exist in the database.</exception>
		/// <remarks>
		/// Note: This method uses the <c>pCurrency.m_key.ToString()</c> method in its select() call.
		/// </remarks>
		public void Update(Currency pCurrency)
		{
			DateTime effectiveDate = DateTime.Today;
			// Passing -1 skips the rate step, so only the currency fields are saved.
			Update(pCurrency, -1, effectiveDate);
		}

		/// <summary>
		/// Updates the corporate currency for the Valraria system.
		/// </summary>
		/// <param name="currencyKey">The key of the new corporate currency.</param>
		/// <param name="name">The name for the currency.</param>
		/// <param name="prefix">The prefix string for the currency.</param>
		/// <exception cref="MxUpdateCorporateCurrencyException">If the CurrencyKey is empty.</exception>
		public void UpdateCorporateCurrency(string currencyKey, string name, string prefix)
		{
			// This method has no COMException wrapping, so COM errors reach the caller unwrapped.
			if (string.IsNullOrEmpty(currencyKey))
			{
				throw new MxUpdateCorporateCurrencyException();
			}
			// The keys are compared as exact strings. When they are equal, only the prefix is
			// refreshed, in the else branch.
			string currentCorporateCurrencyKey = ReadCorporateCurrencyKey();
			if (currentCorporateCurrencyKey != currencyKey)
			{
				// If Select(1) finds no system row, the corporate currency id is not changed, but
				// the currency row below is still updated or inserted.
				var systemInterface = m_pMaHost.CreateObject(StringLookup.coe(7787), m_sLoginString) as BridaTix.ISystem;

				systemInterface.Clear();
				if (systemInterface.Select(1))
				{
					if (!string.IsNullOrEmpty(currencyKey))
					{
						// ConvertToCurrencyId throws MxKeyTypeException for a non-currency key
						// before the system row is written.
						systemInterface.Corporate_Currency_Id = Currency.ConvertToCurrencyId(currencyKey);
					}
					else
					{
						systemInterface.Corporate_Currency_Id = "";
					}
					systemInterface.Update();
				}
				MxAccess.ReleaseComObject(systemInterface);

				// Ensures the new corporate currency has a row. An existing row only gets the new
				// prefix, and name is used only when a row has to be inserted.
				m_pCurrencyInterface.Clear();
				m_pCurrencyInterface.Currency_Id = Currency.ConvertToCurrencyId(currencyKey);
				if (m_pCurrencyInterface.Select(1))
				{
					m_pCurrencyInterface.Format_String = prefix;
					m_pCurrencyInterface.Update();
				}
				else
				{
					m_pCurrencyInterface.Clear();
					m_pCurrencyInterface.Currency_Id = Currency.ConvertToCurrencyId(currencyKey);
					m_pCurrencyInterface.Name = name;
					m_pCurrencyInterface.Format_String = prefix;
					m_pCurrencyInterface.Requestor_Id = GetLoggedInUserId();
					m_pCurrencyInterface.Insert();
				}

				// Rates are reset only when a previous corporate currency was set. No currency id
				// is put on the rate interface after Clear, so the select is not limited to one
				// currency, and every row it returns gets rate 1.0.
				if (!string.IsNullOrEmpty(currentCorporateCurrencyKey))
				{
					this.m_pCurrencyRateInterface.Clear();
					if (this.m_pCurrencyRateInterface.Select(0))
					{
						do
						{
							m_pCurrencyRateInterface.Rate = 1.0;
							m_pCurrencyRateInterface.Update();
						}
						while (m_pCurrencyRateInterface.GetNext());
						m_pCurrencyRateInterface.EndSelect();
					}
				}
			}
			else
			{
				// For the same corporate currency, only the prefix is updated and name is ignored.
				// Nothing happens if the row is missing.
				m_pCurrencyInterface.Clear();
				m_pCurrencyInterface.Currency_Id = Currency.ConvertToCurrencyId(currencyKey);
				if (m_pCurrencyInterface.Select(1))
				{
					m_pCurrencyInterface.Format_String = prefix;
					m_pCurrencyInterface.Update();
				}
			}
		}

		/// <summary>
		/// Delete an existing Currency.
		/// </summary>
		/// <param name="currencyKey">The key of currency to delete.</param>
		/// <exception cref="MxKeyTypeException">If the key does not correspond to a currency.</exception>
		/// <exception cref="MxFindObjectException">If the Currency does not exist in the database.</exception>
		/// <exception cref="MxMaAccessDeleteException">If the Valraria Access part has encountered an error.</exception>
		public void Delete(string currencyKey)
		{
			try
			{
				// The key is checked and disposed before any row is touched. MxKeyTypeException
				// passes through uncaught.
				using (MxKey key = new MxKey(currencyKey))
				{
                    if (key.IsForObject("Currency") == false)
                    {
                        throw new MxKeyTypeException(currencyKey);
                    }
                }

				m_pCurrencyInterface.Clear();
				Currency.SetCurrencyIdFromKey(ref m_pCurrencyInterface, currencyKey);

				// Rate rows are removed before the currency row. They are removed even when the
				// currency row is missing, after which MxFindObjectException is thrown.
				m_pCurrencyRateInterface.Clear();
				m_pCurrencyRateInterface.Currency_Id = m_pCurrencyInterface.Currency_Id;
                if (m_pCurrencyRateInterface.Select(0))
                {
					do
					{
                        // The first failed delete stops the loop, and rate rows already deleted
                        // stay deleted.
                        if (this.m_pCurrencyRateInterface.Delete() == false)
                        {
                            throw new MxMaAccessDeleteException();
                        }
                    }
                    while (m_pCurrencyRateInterface.GetNext());
					m_pCurrencyRateInterface.EndSelect();
				}

				if (m_pCurrencyInterface.Select(1))
				{
					if (m_pCurrencyInterface.Delete() == false)
					{
						throw new MxMaAccessDeleteException();
					}
					m_pCurrencyInterface.EndSelect();
					return;
				}
				throw new MxFindObjectException();
			}
			catch (COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString());
			}
		}

		/// <summary>
		/// Delete an existing Currency.
		/// </summary>
		/// <param name="pCurrency">The Currency to delete.</param>
		/// <exception cref="MxFindObjectException">If the Currency does not exist in the database.</exception>
		/// <exception cref="MxMaAccessDeleteException">If the Valraria Access part has encountered an error.</exception>
		/// <remarks>This function does not delete the Currency data in <c>pCurrency</c>, just the Currency.
		/// </remarks>
		public void Delete(Currency pCurrency)
		{
			// Uses m_key, so the currency deleted is the one named by the key as of the last
			// UpdateKey, not the current ShortName.
			Delete(pCurrency.m_key.ToString());
		}

		/// <summary>
		/// Reads the list of currencies.
		/// </summary>
		/// <returns>The currency list.</returns>
		public CurrencyList ReadDefList()
		{
			return new CurrencyList();
		}

		/// <summary>
		/// Reads the list of currencies that match the search string (all of them for an empty
		/// one), at most iMaxRecords of them (0: no limit).
		/// </summary>
		public CurrencyList ReadList(string sSearchString, int iMaxRecords)
		{
			CurrencyList pCurrencyList = new CurrencyList();
			try
			{
				m_pCurrencyInterface.Clear();
				if (!string.IsNullOrEmpty(sSearchString))
				{
					new CurrencySearchString(m_pMaHost, m_sLoginString, sSearchString).SetFilters(ref m_pCurrencyInterface);
				}
				if (m_pCurrencyInterface.Select(iMaxRecords))
				{
					do
					{
						Currency pCurrency = new Currency();
						pCurrency.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);
						if (pCurrency.LoadFromRecord(m_pCurrencyInterface))
						{
							pCurrencyList.Add(pCurrency);
						}
					}
					while (m_pCurrencyInterface.GetNext());
					m_pCurrencyInterface.EndSelect();
				}
				else if (2007 != m_pCurrencyInterface.GetLastEventCode())
				{
					throw new MxMaAccessReadException(m_pCurrencyInterface.GetLastEventDesc());
				}
			}
			catch (COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString());
			}
			return pCurrencyList;
		}

		/// <summary>
		/// Reads the list of currencies.
		/// </summary>
		/// <param name="sSearchString">The search query to filter the Currency list.</param>
		/// <returns>The Currency list.</returns>
		/// <remarks>You can examine the current count of items in the list with properties of the CurrencyList class.</remarks>
		public CurrencyList ReadList(string sSearchString)
		{
			return ReadList(sSearchString, 0);
		}

		/// <summary>
		/// Reads the list of currencies.
		/// </summary>
		/// <returns>The Currency list.</returns>
		/// <remarks>You can examine the current count of items in the list with properties of the CurrencyList class.</remarks>
		public CurrencyList ReadList()
		{
			return ReadList("", 0);
		}
		#endregion
	}
}
