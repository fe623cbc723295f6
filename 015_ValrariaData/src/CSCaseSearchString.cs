/*
 * Turns parsed search conditions on case records into filter calls on an ICSCase access object.
 * SetupFieldInfo registers which operators each searchable field accepts in FieldMap. The
 * Do*Filter overrides each receive a friendly field name, a physical field name or UDF key, the
 * search value and a negation flag. They map these onto ICSCase properties, LIKE and range
 * setters, nested sub-filters, note and document filters, or UDF detail filters. maAccessObj is
 * shared state that every override writes into, so SetFilters must assign it before
 * SetFiltersGeneric runs. "No value assigned" searches go through the three *NoValue helpers, and
 * duration UDFs are resolved through UdfCalculation.GetDurationFields to a physical date column or
 * another UDF ID.
 */
using System;
using System.Text;
using BridaTix;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Valraria.SharedUtilities.Calculation;


namespace Valraria.Data
{
	/// <summary>
	/// Case-specific search string: the base MxSearchString supplies FieldMap, maHost, loginString
	/// and m_NoValueAssignedCode, and this class supplies the case fields and the way each
	/// condition becomes an ICSCase filter.
	/// </summary>
	public class CSCaseSearchString: MxSearchString
	{
		/// <summary>
		/// Access object that receives every filter. It is assigned in SetFilters and can be
		/// replaced by CSCase.SetKeyToICSCase through its ref parameter in DoKeyFilter.
		/// </summary>
		protected ICSCase maAccessObj;
		/// <summary>
		/// Packed list of IDs built by DoListFilter, 26 bytes per list entry; it is replaced on
		/// every call rather than appended to.
		/// </summary>
		internal byte[] listIdBuffer;
		/// <summary>
		/// Favourite-list ID set by DoFlistFilter; it stays 0 until that method succeeds.
		/// </summary>
		internal int favoriteListId;


		/// <summary>
		/// Host and login are stored before InitString because the duration-UDF branches later pass
		/// loginString and maHost to UdfCalculation. The flag is set only after InitString returns,
		/// so base.Dispose(true) runs only when initialisation threw, and the exception still
		/// propagates.
		/// </summary>
		public CSCaseSearchString(IMaHost pMaHost, string sLoginString, string s)
		{
			bool disposeCalled = false;
			try
			{
				this.maHost = pMaHost;
				this.loginString = sLoginString;
				this.InitString(s);
				disposeCalled = true;
			}
			finally
			{
				if (!disposeCalled)
					base.Dispose(true);
			}
		}

		/// <summary>
		/// Same guarded initialisation with an empty search string; maHost and loginString are not
		/// assigned here.
		/// </summary>
		public CSCaseSearchString()
		{
			bool disposeCalled = false;
			try
			{
				this.InitString("");
				disposeCalled = true;
			}
			finally
			{
				if (!disposeCalled)
					base.Dispose(true);
			}
		}



		/// <summary>
		/// Entry point for applying the search: callers pass the access object by ref, and it is
		/// kept for all later Do* callbacks.
		/// </summary>
		public void SetFilters(ref ICSCase pMaAccessObj)
		{
			this.maAccessObj = pMaAccessObj;
			// The object must be stored first, because every Do* override dereferences maAccessObj
			// and would throw on null otherwise.
			this.SetFiltersGeneric();
		}

		/// <summary>
		/// Fills FieldMap with one MxFieldInfo per searchable case field. The first argument is the
		/// string given to MxFieldInfo, and the Add key is the name the field is looked up by. The
		/// Can* flags decide which operators (equal, not equal, like, not like, range, not range) a
		/// condition on that field may use.
		/// </summary>
		protected override void
			SetupFieldInfo()
		{
			MxFieldInfo initiatorI_FieldInfo;

			// Most entries enable all six operators and disable both search-constant kinds; only
			// the Support* flags and, for a few entries, the operator flags vary below.
			MxFieldInfo newField = new MxFieldInfo(ar.coe(94953));
			newField.CanEQ = true;
			newField.CanNEQ = true;
			newField.CanLIKE = true;
			newField.CanNLIKE = true;
			newField.CanRANGE = true;
			newField.CanNRANGE = true;
			newField.SupportDateSearchConstant = false;
			newField.SupportUserSearchConstant = false;
			FieldMap.Add(ar.coe(5181), newField);

			newField = new MxFieldInfo(ar.coe(94966));
			newField.CanEQ = true;
			newField.CanNEQ = true;
			newField.CanLIKE = true;
			newField.CanNLIKE = true;
			newField.CanRANGE = true;
			newField.CanNRANGE = true;
			newField.SupportDateSearchConstant = false;
			newField.SupportUserSearchConstant = false;
			FieldMap.Add(ar.coe(5127), newField);

			newField = new MxFieldInfo(ar.coe(5266));
			newField.CanEQ = true;
			newField.CanNEQ = true;
			newField.CanLIKE = true;
			newField.CanNLIKE = true;
			newField.CanRANGE = true;
			newField.CanNRANGE = true;
			newField.SupportDateSearchConstant = false;
			newField.SupportUserSearchConstant = false;
			FieldMap.Add(ar.coe(5266), newField);

			newField = new MxFieldInfo(ar.coe(3343));
			newField.CanEQ = true;
			newField.CanNEQ = true;
			newField.CanLIKE = true;
			newField.CanNLIKE = true;
			newField.CanRANGE = true;
			newField.CanNRANGE = true;
			newField.SupportDateSearchConstant = false;
			newField.SupportUserSearchConstant = false;
			FieldMap.Add(ar.coe(3343), newField);

			newField = new MxFieldInfo(ar.coe(12027));
			newField.CanEQ = true;
			newField.CanNEQ = true;
			newField.CanLIKE = true;
			newField.CanNLIKE = true;
			newField.CanRANGE = true;
			newField.CanNRANGE = true;
			newField.SupportDateSearchConstant = false;
			newField.SupportUserSearchConstant = false;
			FieldMap.Add(ar.coe(12027), newField);

			newField = new MxFieldInfo(ar.coe(35));
			newField.CanEQ = true;
			newField.CanNEQ = true;
			newField.CanLIKE = true;
			newField.CanNLIKE = true;
			newField.CanRANGE = true;
			newField.CanNRANGE = true;
			newField.SupportDateSearchConstant = false;
			newField.SupportUserSearchConstant = false;
			FieldMap.Add(ar.coe(35), newField);

			newField = new MxFieldInfo(ar.coe(11862));
			newField.CanEQ = true;
			newField.CanNEQ = true;
			newField.CanLIKE = true;
			newField.CanNLIKE = true;
			newField.CanRANGE = true;
			newField.CanNRANGE = true;
			newField.SupportDateSearchConstant = false;
			newField.SupportUserSearchConstant = false;
			FieldMap.Add(ar.coe(11862), newField);

			newField = new MxFieldInfo(ar.coe(11783));
			newField.CanEQ = true;
			newField.CanNEQ = true;
			newField.CanLIKE = true;
			newField.CanNLIKE = true;
			newField.CanRANGE = true;
			newField.CanNRANGE = true;
			newField.SupportDateSearchConstant = false;
			newField.SupportUserSearchConstant = false;
			FieldMap.Add(ar.coe(11783), newField);

			newField = new MxFieldInfo(ar.coe(11831));
			newField.CanEQ = true;
			newField.CanNEQ = true;
			newField.CanLIKE = true;
			newField.CanNLIKE = true;
			newField.CanRANGE = true;
			newField.CanNRANGE = true;
			newField.SupportDateSearchConstant = false;
			newField.SupportUserSearchConstant = false;
			FieldMap.Add(ar.coe(11831), newField);

			// In this and several later entries the FieldMap key differs from the MxFieldInfo
			// string, so a lookup by key yields a field info carrying another name.
			newField = new MxFieldInfo(ar.coe(54646));
			newField.CanEQ = true;
			newField.CanNEQ = true;
			newField.CanLIKE = true;
			newField.CanNLIKE = true;
			newField.CanRANGE = true;
			newField.CanNRANGE = true;
			newField.SupportDateSearchConstant = false;
			newField.SupportUserSearchConstant = false;
			FieldMap.Add(ar.coe(5576), newField);

			newField = new MxFieldInfo(ar.coe(54641));
			newField.CanEQ = true;
			newField.CanNEQ = true;
			newField.CanLIKE = true;
			newField.CanNLIKE = true;
			newField.CanRANGE = true;
			newField.CanNRANGE = true;
			newField.SupportDateSearchConstant = false;
			newField.SupportUserSearchConstant = false;
			FieldMap.Add(ar.coe(11771), newField);

			newField = new MxFieldInfo(ar.coe(10880));
			newField.CanEQ = true;
			newField.CanNEQ = true;
			newField.CanLIKE = true;
			newField.CanNLIKE = true;
			newField.CanRANGE = true;
			newField.CanNRANGE = true;
			newField.SupportDateSearchConstant = false;
			newField.SupportUserSearchConstant = false;
			FieldMap.Add(ar.coe(10880), newField);

			newField = new MxFieldInfo(ar.coe(54544));
			newField.CanEQ = true;
			newField.CanNEQ = true;
			newField.CanLIKE = true;
			newField.CanNLIKE = true;
			newField.CanRANGE = true;
			newField.CanNRANGE = true;
			newField.SupportDateSearchConstant = false;
			newField.SupportUserSearchConstant = false;
			FieldMap.Add(ar.coe(11670), newField);

			// The entries with SupportDateSearchConstant set to true include the four names that
			// DoEqualFilter and the duration-UDF code treat as date columns.
			newField = new MxFieldInfo(ar.coe(55253));
			newField.CanEQ = true;
			newField.CanNEQ = true;
			newField.CanLIKE = true;
			newField.CanNLIKE = true;
			newField.CanRANGE = true;
			newField.CanNRANGE = true;
			newField.SupportDateSearchConstant = true;
			newField.SupportUserSearchConstant = false;
			FieldMap.Add(ar.coe(25930), newField);

			newField = new MxFieldInfo(ar.coe(55236));
			newField.CanEQ = true;
			newField.CanNEQ = true;
			newField.CanLIKE = true;
			newField.CanNLIKE = true;
			newField.CanRANGE = true;
			newField.CanNRANGE = true;
			newField.SupportDateSearchConstant = true;
			newField.SupportUserSearchConstant = false;
			FieldMap.Add(ar.coe(26080), newField);

			newField = new MxFieldInfo(ar.coe(94974));
			newField.CanEQ = true;
			newField.CanNEQ = true;
			newField.CanLIKE = true;
			newField.CanNLIKE = true;
			newField.CanRANGE = true;
			newField.CanNRANGE = true;
			newField.SupportDateSearchConstant = true;
			newField.SupportUserSearchConstant = false;
			FieldMap.Add(ar.coe(12168), newField);

			newField = new MxFieldInfo(ar.coe(94865));
			newField.CanEQ = true;
			newField.CanNEQ = true;
			newField.CanLIKE = true;
			newField.CanNLIKE = true;
			newField.CanRANGE = true;
			newField.CanNRANGE = true;
			newField.SupportDateSearchConstant = true;
			newField.SupportUserSearchConstant = false;
			FieldMap.Add(ar.coe(10385), newField);

			newField = new MxFieldInfo(ar.coe(10513));
			newField.CanEQ = true;
			newField.CanNEQ = true;
			newField.CanLIKE = true;
			newField.CanNLIKE = true;
			newField.CanRANGE = true;
			newField.CanNRANGE = true;
			newField.SupportDateSearchConstant = false;
			newField.SupportUserSearchConstant = false;
			FieldMap.Add(ar.coe(10513), newField);

			newField = new MxFieldInfo(ar.coe(27932));
			newField.CanEQ = true;
			newField.CanNEQ = true;
			newField.CanLIKE = true;
			newField.CanNLIKE = true;
			newField.CanRANGE = true;
			newField.CanNRANGE = true;
			newField.SupportDateSearchConstant = false;
			newField.SupportUserSearchConstant = false;
			FieldMap.Add(ar.coe(27932), newField);

			// Entries with SupportUserSearchConstant set to true accept user search constants
			// instead of date ones; none of the shown entries enables both.
			newField = new MxFieldInfo(ar.coe(94879));
			newField.CanEQ = true;
			newField.CanNEQ = true;
			newField.CanLIKE = true;
			newField.CanNLIKE = true;
			newField.CanRANGE = true;
			newField.CanNRANGE = true;
			newField.SupportDateSearchConstant = false;
			newField.SupportUserSearchConstant = true;
			FieldMap.Add(ar.coe(10706), newField);

			newField = new MxFieldInfo(ar.coe(53495));
			newField.CanEQ = true;
			newField.CanNEQ = true;
			newField.CanLIKE = true;
			newField.CanNLIKE = true;
			newField.CanRANGE = true;
			newField.CanNRANGE = true;
			newField.SupportDateSearchConstant = false;
			newField.SupportUserSearchConstant = true;
			FieldMap.Add(ar.coe(27965), newField);

			newField = new MxFieldInfo(ar.coe(54557));
			newField.CanEQ = true;
			newField.CanNEQ = true;
			newField.CanLIKE = true;
			newField.CanNLIKE = true;
			newField.CanRANGE = true;
			newField.CanNRANGE = true;
			newField.SupportDateSearchConstant = false;
			newField.SupportUserSearchConstant = true;
			FieldMap.Add(ar.coe(10926), newField);

			newField = new MxFieldInfo(ar.coe(12046));
			newField.CanEQ = true;
			newField.CanNEQ = true;
			newField.CanLIKE = true;
			newField.CanNLIKE = true;
			newField.CanRANGE = true;
			newField.CanNRANGE = true;
			newField.SupportDateSearchConstant = true;
			newField.SupportUserSearchConstant = false;
			FieldMap.Add(ar.coe(12046), newField);

			newField = new MxFieldInfo(ar.coe(54571));
			newField.CanEQ = true;
			newField.CanNEQ = true;
			newField.CanLIKE = true;
			newField.CanNLIKE = true;
			newField.CanRANGE = true;
			newField.CanNRANGE = true;
			newField.SupportDateSearchConstant = false;
			newField.SupportUserSearchConstant = false;
			FieldMap.Add(ar.coe(12112), newField);

			newField = new MxFieldInfo(ar.coe(55265));
			newField.CanEQ = true;
			newField.CanNEQ = true;
			newField.CanLIKE = true;
			newField.CanNLIKE = true;
			newField.CanRANGE = true;
			newField.CanNRANGE = true;
			newField.SupportDateSearchConstant = false;
			newField.SupportUserSearchConstant = true;
			FieldMap.Add(ar.coe(25896), newField);

			// Built through a separate local but registered exactly like the others.
			initiatorI_FieldInfo = new MxFieldInfo(ar.coe(94894));
			initiatorI_FieldInfo.CanEQ = true;
			initiatorI_FieldInfo.CanNEQ = true;
			initiatorI_FieldInfo.CanLIKE = true;
			initiatorI_FieldInfo.CanNLIKE = true;
			initiatorI_FieldInfo.CanRANGE = true;
			initiatorI_FieldInfo.CanNRANGE = true;
			initiatorI_FieldInfo.SupportDateSearchConstant = false;
			initiatorI_FieldInfo.SupportUserSearchConstant = true;
			FieldMap.Add(ar.coe(25826), initiatorI_FieldInfo);

			newField = new MxFieldInfo(ar.coe(94909));
			newField.CanEQ = true;
			newField.CanNEQ = true;
			newField.CanLIKE = true;
			newField.CanNLIKE = true;
			newField.CanRANGE = true;
			newField.CanNRANGE = true;
			newField.SupportDateSearchConstant = false;
			newField.SupportUserSearchConstant = true;
			FieldMap.Add(ar.coe(10643), newField);

			newField = new MxFieldInfo(ar.coe(98258));
			newField.CanEQ = true;
			newField.CanNEQ = true;
			newField.CanLIKE = true;
			newField.CanNLIKE = true;
			newField.CanRANGE = true;
			newField.CanNRANGE = true;
			newField.SupportDateSearchConstant = false;
			newField.SupportUserSearchConstant = false;
			FieldMap.Add(ar.coe(10443), newField);

			newField = new MxFieldInfo(ar.coe(94798));
			newField.CanEQ = true;
			newField.CanNEQ = true;
			newField.CanLIKE = true;
			newField.CanNLIKE = true;
			newField.CanRANGE = true;
			newField.CanNRANGE = true;
			newField.SupportDateSearchConstant = false;
			newField.SupportUserSearchConstant = false;
			FieldMap.Add(ar.coe(11011), newField);

			// Equality and inequality only; the Support* flags are not set here, so they keep
			// whatever MxFieldInfo defaults to.
			newField = new MxFieldInfo(ar.coe(11178));
			newField.CanEQ = true;
			newField.CanNEQ = true;
			newField.CanLIKE = false;
			newField.CanNLIKE = false;
			newField.CanRANGE = false;
			newField.CanNRANGE = false;
			FieldMap.Add(ar.coe(11178), newField);

			// All six operators are allowed, but the search-constant flags are left at their
			// MxFieldInfo defaults, as in the next entry.
			newField = new MxFieldInfo(ar.coe(8975));
			newField.CanEQ = true;
			newField.CanNEQ = true;
			newField.CanLIKE = true;
			newField.CanNLIKE = true;
			newField.CanRANGE = true;
			newField.CanNRANGE = true;
			FieldMap.Add(ar.coe(8975), newField);

			newField = new MxFieldInfo(ar.coe(11438));
			newField.CanEQ = true;
			newField.CanNEQ = true;
			newField.CanLIKE = true;
			newField.CanNLIKE = true;
			newField.CanRANGE = true;
			newField.CanNRANGE = true;
			FieldMap.Add(ar.coe(11438), newField);

			// Each macro name is registered through AddMacroForUnmodifiedDate, which allows only
			// equal and not equal.
			this.AddMacroForUnmodifiedDate(ar.coe(94814));
			this.AddMacroForUnmodifiedDate(ar.coe(94831));
			this.AddMacroForUnmodifiedDate(ar.coe(97005));
			this.AddMacroForUnmodifiedDate(ar.coe(97019));
			this.AddMacroForUnmodifiedDate(ar.coe(94847));
		}

		



		/// <summary>
		/// Packs the list-filter IDs into listIdBuffer as fixed 26-byte slots: up to 24 bytes of ID
		/// text, then a 2-byte value with the low byte first.
		/// </summary>
		protected override void
			DoListFilter(ArrayList
			pList)
		{
			// Size is fixed before filtering. For example, 3 entries give 78 bytes, and an empty
			// list gives a zero-length buffer that is left untouched.
			int iSizeNeeded = pList.Count * 26;
			this.listIdBuffer = new byte[iSizeNeeded];

			//
			// populate our byte array with IDs from the parameter ArrayList.
			//
			// The SWIG/COM interface doesn't grok passing in a List
			// of strings. It sees it as a List of byte arrays.  To
			// get around this problem, I push them all into one long,
			// steady, byte array, where each entry takes 26 bytes:
			// up to 24 bytes of ID, followed by a 2 byte value.
			//
			if (0 < pList.Count)
			{
				for (int i = 0; i < iSizeNeeded; i++)
				{
					listIdBuffer[i] = (Byte)0;
				}

				IEnumerator myEnumerator = pList.GetEnumerator();
				// ix indexes the last byte of the current slot, so slot k covers bytes ix-25 to
				// ix. For k = 1, ix is 51 and the ID starts at byte 26.
				int ix = 25;
				while (myEnumerator.MoveNext())
				{
					string sId = myEnumerator.Current.ToString();

					MxKey mxKeyTemp = new MxKey(sId);
					// Keys that are not for the expected object leave their slot all zero, but ix
					// still advances below, so slot positions keep matching list positions.
					if (mxKeyTemp.IsForObject(ar.coe(19219)))
					{
						int i = 0;
						// Copies at most 24 characters. Each char is cast to Byte, so only its low
						// 8 bits are kept, and a shorter ID leaves zero padding.
						while (i < mxKeyTemp.Value1.ToString().Length)
						{
							Byte byteTemp = (Byte)mxKeyTemp.Value1.ToString()[i];
							listIdBuffer[i + ix - 25] = byteTemp;
							i++;
							if (24 <= i)
							{
								break;
							}
						}
						// Splits Value2 into two bytes. For example, 300 gives high 1 and low 44,
						// stored as 44 then 1. A value outside 0 to 65535 makes Convert.ToByte
						// throw OverflowException.
						Int32 iIntTemp = Convert.ToInt32(mxKeyTemp.Value2);
						Byte bSevh = Convert.ToByte(iIntTemp / 256);
						Byte bSevl = Convert.ToByte(iIntTemp % 256);
						listIdBuffer[ix - 1] = (Byte)bSevl;
						listIdBuffer[ix - 0] = (Byte)bSevh;
					}
					if (null != mxKeyTemp)
					{
						mxKeyTemp.Dispose();
						mxKeyTemp = null;
					}
					// Moves to the next slot whether or not the key matched.
					ix = ix + 26;
				}
			}
		}

		
		/// <summary>
		/// Reads the favourite-list ID from an MxKey string into favoriteListId. An empty string
		/// throws MxKeyTypeException at once, because id (0) is not below a length of 0. A key for
		/// any other object also throws, so the loop body runs at most once.
		/// </summary>
		protected override void
			DoFlistFilter(string
			sFavoriteListKeyValue)
		{
			//
			// Get ID from the MxKey.
			//
			int id = 0;
			int iLen = sFavoriteListKeyValue.Length;
			while (true)
			{
				if (id >= iLen)
				{
					throw new MxKeyTypeException(sFavoriteListKeyValue);
				}
	
				MxKey	mxKeyTemp = new MxKey(sFavoriteListKeyValue);
				if (mxKeyTemp.IsForObject(ar.coe(96707)))
				{
					// A non-numeric key value makes Convert.ToInt32 throw FormatException out of
					// this method.
					id = Convert.ToInt32(mxKeyTemp.Value);
					if (null != mxKeyTemp)
					{
						mxKeyTemp.Dispose();
						mxKeyTemp = null;
					}
					break;
				}
				throw new MxKeyTypeException(sFavoriteListKeyValue);
			}

			//
			// Set the Filter.
			//
			this.favoriteListId = id;
		}


		/// <summary>
		/// A key condition is not expressed as a filter property; it is handed to
		/// CSCase.SetKeyToICSCase along with the access object.
		/// </summary>
		protected override void
			DoKeyFilter(string
			sKeyValue)
		{
			CSCase.SetKeyToICSCase(ref this.maAccessObj, sKeyValue);
		}

		/// <summary>
		/// Equality dispatcher. Friendly names are matched one by one with culture-sensitive
		/// CompareTo, and the first match wins. Most branches first test for the "no value
		/// assigned" code through a *NoValue helper, and only otherwise set a property inside a
		/// sub-filter whose second argument carries bNeg. Fields with no special branch fall
		/// through to the generic LIKE branches at the end.
		/// </summary>
		protected override void
			DoEqualFilter(string sFriendlyField, string sField, string sSearch,
			[MarshalAs(UnmanagedType.U1)] bool bNeg)
		{
			//
			// Look for FIELD => Special cases.
			//
			if (0 == sFriendlyField.CompareTo(ar.coe(96835)))
			{
				// Integer-coded field: the no-value helper is tried first, and only when it
				// returns false is the value parsed with Convert.ToInt32, which throws on
				// non-numeric text.
				bool BNOVF = this.SetBasicUdfFieldNoValue(sField, sSearch, bNeg);
				if (false == BNOVF)
				{
					this.maAccessObj.SubFilterStart(false, bNeg);
					this.maAccessObj.Status = Convert.ToInt32(sSearch);
					this.maAccessObj.SubFilterEnd();
				}
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(94736)))
			{
				//
				// Get Sequence Number.
				//
				int dig = ConvertSsTo4Digit(sSearch);
				// ConvertSsTo4Digit returns -1 when it keeps no characters, so only a usable
				// number becomes a negated-capable sub-filter.
				if (dig > -1)
				{
					this.maAccessObj.SubFilterStart(false, bNeg);
					this.maAccessObj.Sequence_Number = dig;
					this.maAccessObj.SubFilterEnd();
				}
				else
				{
					// With no usable number, Sequence_Number is set to -7 directly, outside any
					// sub-filter and regardless of bNeg.
					this.maAccessObj.Sequence_Number = -7;
				}
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(94747)))
			{
				if (this.SetBasicUdfFieldNoValue(sField, sSearch, bNeg))
					return;
				// The same pattern is repeated for Priority, Severity, Type, Reason, Origin and
				// Queue: the no-value check returns early, otherwise one Int32 property is set
				// inside a sub-filter negated by bNeg.
				this.maAccessObj.SubFilterStart(false, bNeg);
				this.maAccessObj.Priority = Convert.ToInt32(sSearch);
				this.maAccessObj.SubFilterEnd();
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(94756)))
			{
				if (this.SetBasicUdfFieldNoValue(sField, sSearch, bNeg))
					return;
				this.maAccessObj.SubFilterStart(false, bNeg);
				this.maAccessObj.Severity = Convert.ToInt32(sSearch);
				this.maAccessObj.SubFilterEnd();
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(52517)))
			{
				if (this.SetBasicUdfFieldNoValue(sField, sSearch, bNeg))
					return;
				this.maAccessObj.SubFilterStart(false, bNeg);
				this.maAccessObj.Type = Convert.ToInt32(sSearch);
				this.maAccessObj.SubFilterEnd();
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(94765)))
			{
				if (this.SetBasicUdfFieldNoValue(sField, sSearch, bNeg))
					return;
				this.maAccessObj.SubFilterStart(false, bNeg);
				this.maAccessObj.Reason = Convert.ToInt32(sSearch);
				this.maAccessObj.SubFilterEnd();
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(94772)))
			{
				if (this.SetBasicUdfFieldNoValue(sField, sSearch, bNeg))
					return;
				this.maAccessObj.SubFilterStart(false, bNeg);
				this.maAccessObj.Origin = Convert.ToInt32(sSearch);
				this.maAccessObj.SubFilterEnd();
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(94779)))
			{
				if (this.SetBasicUdfFieldNoValue(sField, sSearch, bNeg))
					return;
				this.maAccessObj.SubFilterStart(false, bNeg);
				this.maAccessObj.Queue = Convert.ToInt32(sSearch);
				this.maAccessObj.SubFilterEnd();
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(52525)))
			{
				// These two branches search a UDF through a synthetic MxKey whose value begins
				// with 60025 (10020 + 50005) here and 60028 below, then delegate to
				// DoEqualFilterUDF.
				MxKey mxKeyUdf1 = new MxKey();
				mxKeyUdf1.ObjectName = ar.coe(25426);
				mxKeyUdf1.Value = Convert.ToString(10020 + 50005) + ar.coe(17518) + ar.coe(17500);
				this.DoEqualFilterUDF(mxKeyUdf1.ToString(), sSearch, bNeg);
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(98184)))
			{
				MxKey mxKeyUdf2 = new MxKey();
				mxKeyUdf2.ObjectName = ar.coe(25426);
				mxKeyUdf2.Value = Convert.ToString(10023 + 50005) + ar.coe(17518) + ar.coe(17500);
				this.DoEqualFilterUDF(mxKeyUdf2.ToString(), sSearch, bNeg);
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(94657)))
			{
				if (this.SetBasicFieldNoValue(sField, 2, sSearch, bNeg))
					return;
				this.maAccessObj.SubFilterStart(false, bNeg);
				this.maAccessObj.BillRate = Convert.ToDouble(sSearch);
				this.maAccessObj.SubFilterEnd();
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(94669)))
			{
				if (this.SetBasicFieldNoValue(sField, 2, sSearch, bNeg))
					return;
				this.maAccessObj.SubFilterStart(false, bNeg);
				this.maAccessObj.BillableTime = Convert.ToDouble(sSearch);
				this.maAccessObj.SubFilterEnd();
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(94682)))
			{
				if (this.SetBasicFieldNoValue(sField, 2, sSearch, bNeg))
					return;
				this.maAccessObj.SubFilterStart(false, bNeg);
				this.maAccessObj.Fee = Convert.ToDouble(sSearch);
				this.maAccessObj.SubFilterEnd();
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(94686)))
			{
				if (this.SetBasicUdfFieldNoValue(sField, sSearch, bNeg))
					return;
				this.maAccessObj.SubFilterStart(false, bNeg);
				this.maAccessObj.Fee_Type = Convert.ToInt32(sSearch);
				this.maAccessObj.SubFilterEnd();
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(94694)))
			{
				// Equality on this field is sent as SetFilterLike on a fixed field name; that name
				// is also registered as a FieldMap entry.
				if (this.SetBasicFieldNoValue(sField, 3, sSearch, bNeg))
					return;
				this.maAccessObj.SetFilterLike(ar.coe(54557), sSearch, bNeg, false);
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(94710)))
			{
				if (this.SetBasicFieldNoValue(sField, 3, sSearch, bNeg))
					return;
				this.maAccessObj.SetFilterLike(ar.coe(94879), sSearch, bNeg, false);
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(94599)) ||
				0 == sFriendlyField.CompareTo(ar.coe(94609)) ||
				0 == sFriendlyField.CompareTo(ar.coe(94620)) ||
				0 == sFriendlyField.CompareTo(ar.coe(94631)) ||
				0 == sFriendlyField.CompareTo(ar.coe(52540)))
			{
				// These fields expect the search value to be an MxKey; only a key for the expected
				// object is filtered by its Value, and anything else falls to the impossible
				// Contact_Number value.
				if (this.SetBasicFieldNoValue(sField, 3, sSearch, bNeg))
					return;
				MxKey	mxKeyUdf = new MxKey(sSearch);
				if (mxKeyUdf.IsForObject(ar.coe(23504)))
				{
					this.maAccessObj.SetFilterLike(sField, mxKeyUdf.Value, bNeg, false);
				}
				else
				{
					this.maAccessObj.Contact_Number = 90909;	// Make this fail.
				}
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(96932)))
			{
				// This branch and the next two test and filter a fixed field name in place of
				// sField, using the same names that appear as MxFieldInfo names in SetupFieldInfo.
				if (this.SetBasicFieldNoValue(ar.coe(55265), 3, sSearch, bNeg))
					return;
				this.maAccessObj.SetFilterLike(ar.coe(55265), sSearch, bNeg, false);
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(96946)))
			{
				if (this.SetBasicFieldNoValue(ar.coe(94894), 3, sSearch, bNeg))
					return;
				this.maAccessObj.SetFilterLike(ar.coe(94894), sSearch, bNeg, false);
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(94642)))
			{
				if (this.SetBasicFieldNoValue(ar.coe(94909), 3, sSearch, bNeg))
					return;
				this.maAccessObj.SetFilterLike(ar.coe(94909), sSearch, bNeg, false);
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(94531)))
			{
				// Company "no value" search. The negated form calls SetMinValue and the plain form
				// calls SetMaxValue, both on the same field with the same bound.
				if (0 == string.Compare(sSearch, MxSearchString.m_NoValueAssignedCode, true))
				{
					if (!bNeg)
					{
						this.maAccessObj.SetMaxValue(ar.coe(53495), ar.coe(17500), false);
					}
					else
					{
						this.maAccessObj.SetMinValue(ar.coe(53495), ar.coe(17500), false);
					}
				}
				else
				{
					// The MxKey supplies the company ID (Value1) and number (Value2), and Value2
					// must parse as Int32.
					MxKey mxKeyCompany = new MxKey(sSearch);
					
					this.maAccessObj.SubFilterStart(false, bNeg); // Starts a group search
					
					this.maAccessObj.SubFilterStart(true, false); // Starts an OR search
                    
					this.maAccessObj.Client_Id = mxKeyCompany.Value1;
					this.maAccessObj.Client_Number = Convert.ToInt32(mxKeyCompany.Value2);

					this.maAccessObj.SubFilterEnd();
					this.maAccessObj.SubFilterEnd();

				}
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(94542)))
			{
				// Contact counterpart of the company branch: the same no-value handling on another
				// field, then an ID and number pair taken from an MxKey.
				if (0 == string.Compare(sSearch, MxSearchString.m_NoValueAssignedCode, true))
				{
					if (!bNeg)
					{
						this.maAccessObj.SetMaxValue(ar.coe(94554), ar.coe(17500), false);
					}
					else
					{
						this.maAccessObj.SetMinValue(ar.coe(94554), ar.coe(17500), false);
					}
				}
				else
				{
					MxKey mxKeyContact = new MxKey(sSearch);
					this.maAccessObj.SubFilterStart(false, bNeg);
					this.maAccessObj.SubFilterStart(true, false);

					this.maAccessObj.Contact_Id = mxKeyContact.Value1;
					this.maAccessObj.Contact_Number = Convert.ToInt32(mxKeyContact.Value2);

					this.maAccessObj.SubFilterEnd();
					this.maAccessObj.SubFilterEnd();
				}
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(94565)))
			{
				//
				// Use KEY.
				//
				if (!this.SetBasicFieldNoValue(ar.coe(94554), 3, sSearch, bNeg))
				{
					MxKey mxKeyContact = new MxKey(sSearch);
					if (!mxKeyContact.IsForObject(ar.coe(19318)))
					{
						if (!mxKeyContact.IsForObject(ar.coe(17532)))
						{
							if (!mxKeyContact.IsForObject(ar.coe(17420)))
							{
								if (!mxKeyContact.IsForObject(ar.coe(17412)))
								{
									throw new MxKeyTypeException(sSearch);
								}
							}
						}
					}

					//
					// Search
					//
					if (!this.SetBasicFieldNoValue(ar.coe(94554), 3, sSearch, bNeg))
					{
						maAccessObj.SubFilterStart(false, bNeg);
						maAccessObj.SubFilterStart(true, false);
						maAccessObj.Contact_Id = mxKeyContact.Value1.ToString();
						maAccessObj.Contact_Number = Convert.ToInt32(mxKeyContact.Value2.ToString());
						maAccessObj.SubFilterEnd();
						maAccessObj.SubFilterEnd();
					}
				}
			}
			else if (0 != string.Compare(sField, ar.coe(94865), true)
				  && 0 != string.Compare(sField, ar.coe(55253), true)
				  && 0 != string.Compare(sField, ar.coe(55236), true) &&
				  0 != string.Compare(sField, ar.coe(94974), true))
			{
				if (this.SetBasicFieldNoValue(sField, 3, sSearch, bNeg))
					return;
				
				this.maAccessObj.SetFilterLike(sField, sSearch, bNeg, false);
			}
			else
			{
				// The four date columns get the date (type 1) no-value handling and otherwise the
				// same LIKE call.
				if (this.SetBasicFieldNoValue(sField, 1, sSearch, bNeg))
				{
					return;
				}
				this.maAccessObj.SetFilterLike(sField, sSearch, bNeg, false);
			}
			return;
		}


		/// <summary>
		/// Opens a sub-filter group. An iType of 1 passes true, which the company branch's comments
		/// call an OR search; every other value passes false. Each call must be balanced by
		/// DoEndFilter.
		/// </summary>
		protected override void
			DoStartFilter(int
			iType)
		{
			this.maAccessObj.SubFilterStart(1 == iType, false /*don't invert result of subfilter*/);
		}

		/// <summary>
		/// Closes the most recent group opened by SubFilterStart.
		/// </summary>
		protected override void
			DoEndFilter()
		{
			this.maAccessObj.SubFilterEnd();
		}

		/// <summary>
		/// Builds one note filter. The owner, creator, category, end date and phrase mode are
		/// normalised here, then everything goes to SetNoteFilter3 in one call. sStartDate and
		/// sTypes are passed on unchanged.
		/// </summary>
		protected override void
			DoWnoteFilter(string
			sNoteText, string
			sStartDate, string
			sEndDate, string
			sTypes, string
			sCreator, string
			sOwner, string
			sCategory, string
			sMode,
			[MarshalAs(UnmanagedType.U1)] bool bNeg)
		{
			// Category becomes null when empty and "" when it matches the special value
			// case-insensitively; otherwise one substring is replaced throughout it.
			string sCat = (0 == string.Compare(sCategory, "", false)) ? null : ((0
				  == string.Compare(sCategory, ar.coe(52583), true)) ? "" : sCategory.Replace(ar.coe(30096), ar.coe(52602))
				  );

			//
			// Deal with owner types.
			//
			int	iOwnerType = -1;
			string sOId = "";
			string sRp = "";
			// Owner type is -1 when no owner is given, 0 when the owner matches the special
			// upper-case value, and 1 otherwise. For 1, the ID is the MxKey value, or the LOSE
			// default when the key cannot be parsed.
			if (0 < sOwner.Length)
			{
				if (0 == sOwner.ToUpperInvariant().CompareTo(ar.coe(25247)))
				{
					iOwnerType = 0;	//unassigned
					sOId = "";
				}
				else
				{
					iOwnerType = 1;	//user ,group
					try
					{
						MxKey mxKey = new MxKey(sOwner);
						sOId = mxKey.Value;
					}
					catch (Exception e2)
					{
						sOId = ar.coe(52605);	// Default to LOSE if we got bad data.
					}
				}
			}

			//
			// Get the creator ID.
			//
			string sCId = "";
			// An unparsable creator key does not abort the search; it is replaced by the same LOSE
			// default as a bad owner.
			if (0 < sCreator.Length)
			{
				try
				{
					MxKey mxKeyTemp = new MxKey(sCreator);
					sCId = mxKeyTemp.Value;
				}
				catch (Exception ex)
				{
					sCId = ar.coe(52605);	// Default to LOSE if we got bad data.
				}
			}

			//
			// Clean dates.
			//
			string sDsp = sEndDate;
			// Only the end date is converted with MxDateTime.ToSearchString; an empty end date is
			// passed on as an empty string.
			if (0 < sEndDate.Length)
			{
				sDsp = MxDateTime.ToSearchString(sEndDate);
			}

			bool bPhrase = false;
			// Phrase mode needs both the mode marker (matched upper-case) and note text that is
			// not just whitespace.
			if (0 < sMode.Length && 0 <= sMode.ToUpper().IndexOf(ar.coe(52490)))
			{
				bPhrase = (0 < sNoteText.Trim().Length) ? true : bPhrase;
			}

			//
			// Make the FILTER STRING.
			//
			string strForStoredProc = ar.coe(53245);
			// The note text is wrapped on both sides with the same string that DoWdocFilter
			// appends to the document name.
			this.maAccessObj.SetNoteFilter3(sStartDate, sDsp,
				sTypes, strForStoredProc + sNoteText + strForStoredProc,
				sCId, sOId, iOwnerType, sCat, bPhrase, bNeg);
		}

		/// <summary>
		/// Document counterpart of DoWnoteFilter. Owner, creator and end date are handled the same
		/// way, and the document name and minimum size are also normalised before a single
		/// SetDocFilter call.
		/// </summary>
		protected override void
			DoWdocFilter(string
			sDocText, string
			sStartDate, string
			sEndDate, string
			sDocName, string
			sMinimumSize, string
			sCreator, string
			sOwner, string
			sCategory,
			[MarshalAs(UnmanagedType.U1)] bool bNeg)
		{
			
			string sDsp, sDocNameWild;
			int iOwnerType = -1;	//unassigned
			string sOId = "";
			string sCId = "";
			
			int iMinSize;

			//
			// Deal with owner types.
			//
			if (0 < sOwner.Length)
			{
				if (0 == sOwner.ToUpperInvariant().CompareTo(ar.coe(25247)))
				{
					iOwnerType = 0;	//unassigned
					sOId = "";
				}
				else
				{
					iOwnerType = 1;	//user ,group
					try
					{
						MxKey mxKeyTemp = new MxKey(sOwner);
						sOId = mxKeyTemp.Value;
					}
					catch (Exception ex)
					{
						sOId = ar.coe(52605);	// Default to LOSE if we got bad data.
					}
				}
			}

			//
			// Get the creator ID.
			//
			if (0 < sCreator.Length)
			{
				try
				{
					MxKey mxKeyTemp = new MxKey(sCreator);
					sCId = mxKeyTemp.Value;
				}
				catch (Exception ex)
				{
					sCId = ar.coe(52605);	// Default to LOSE if we got bad data.
				}
			}

			//
			// Clean dates.
			//
			sDsp = sEndDate;
			if (0 < sEndDate.Length)
			{
				sDsp = MxDateTime.ToSearchString(sEndDate);
			}

			//
			// Wildcard the document name.
			//
			sDocNameWild = sDocName;
			if (0 < sDocName.Length)
			{
				// Characters from the trim set are removed from the end of the name before the
				// wildcard string is appended, so the appended string is not doubled.
				sDocNameWild = sDocName.TrimEnd(ar.coe(83097).ToCharArray()) + ar.coe(53245);
			}

			//
			// Convert the minimum size to an integer.
			//
			iMinSize = -1;
			try
			{
				// The size is read as whole kilobytes, so "5" becomes 5120 bytes. Empty, null or
				// non-numeric text lands in the catch.
				iMinSize = (Int32)(Int32.Parse(sMinimumSize) * 1024);
			}
			catch (Exception ex)
			{
				iMinSize = -1; // Unlimited
			}

			//
			// Set the Document filter.
			//
			this.maAccessObj.SetDocFilter(sStartDate, sDsp, sDocNameWild, sDocText, sCategory, iMinSize, sCId, sOId, iOwnerType, true, bNeg);
		}		


		/// <summary>
		/// Range dispatcher. Unlike DoEqualFilter, an unknown friendly name throws instead of
		/// falling back to a generic filter.
		/// </summary>
		protected override void
			DoRangeFilter(string
			sFriendlyField, string
			sField, string
			sMin, string
			sMax,
			[MarshalAs(UnmanagedType.U1)] bool bNeg)
		{
			//
			// Special Cases
			//
			if (0 == sFriendlyField.CompareTo(ar.coe(82968))	||
				0 == sFriendlyField.CompareTo(ar.coe(51237))	||
				0 == sFriendlyField.CompareTo(ar.coe(94576))		||
				0 == sFriendlyField.CompareTo(ar.coe(94589)))
			{
				// For these fields only the upper bound goes through MxDateTime.ToSearchString;
				// sMin is used as given.
				this.maAccessObj.SubFilterStart(false, bNeg);
				sMax = MxDateTime.ToSearchString(sMax);
				this.maAccessObj.SetRange(sField, sMin, sMax);
				this.maAccessObj.SubFilterEnd();
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(94657)) ||
				0 == sFriendlyField.CompareTo(ar.coe(94669)) ||
				0 == sFriendlyField.CompareTo(ar.coe(94682)))
			{
				this.maAccessObj.SubFilterStart(false, bNeg);
				this.maAccessObj.SetRange(sField, sMin, sMax);
				this.maAccessObj.SubFilterEnd();
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(94736)))
			{
				// Both bounds go through ConvertSsTo4Digit. For example, 12 and 5 fail the check
				// that max is at least min, so the -7 value is set and no range is added.
				int iMinDigit = ConvertSsTo4Digit(sMin);
				int iMaxDigit = ConvertSsTo4Digit(sMax);
				if (iMinDigit > -1 && iMaxDigit > -1 && iMaxDigit >= iMinDigit)
				{
					this.maAccessObj.SubFilterStart(false, bNeg);
					this.maAccessObj.SetRange(ar.coe(94474), Convert.ToString(iMinDigit), Convert.ToString(iMaxDigit));
					this.maAccessObj.SubFilterEnd();
				}
				else
				{
					this.maAccessObj.Sequence_Number = -7;
				}
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(94490)))
			{
				// A suffix is appended to the upper bound before the range is set; the text UDF
				// range and the company and contact ranges append the same one.
				sMax = sMax + ar.coe(96705);
				this.maAccessObj.SubFilterStart(false, bNeg);
				this.maAccessObj.SetRange(sField, sMin, sMax);
				this.maAccessObj.SubFilterEnd();
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(98285)))
			{
				//
				// Compute bounds.
				//
				int iMinDigit = ConvertSsTo4Digit(sMin);
				int iMaxDigit = ConvertSsTo4Digit(sMax);
				// Solution numbers use the same validation as sequence numbers, with -7 written to
				// Solution_Number on failure.
				if (iMinDigit > -1 && iMaxDigit > -1 && iMaxDigit >= iMinDigit)
				{
					this.maAccessObj.SubFilterStart(false, bNeg);
					this.maAccessObj.SetRange(ar.coe(94798), Convert.ToString(iMinDigit), Convert.ToString(iMaxDigit));
					this.maAccessObj.SubFilterEnd();
				}
				else
				{
					this.maAccessObj.Solution_Number = -7;
				}
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(94531)))
			{
				// Company and contact ranges go through ConstrainCaseContact, which may turn an
				// open-ended range into a prefix LIKE.
				sMax = sMax + ar.coe(96705);
				ConstrainCaseContact(ar.coe(55203), sMin, sMax, bNeg);
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(94542)))
			{
				sMax = sMax + ar.coe(96705);
				ConstrainCaseContact(ar.coe(9959), sMin, sMax, bNeg);
			}
			else
			{
				// The message is a fixed prefix followed by the friendly name.
				throw new MxVerifyFieldSearchStringException(ar.coe(52477) + sFriendlyField);
			}
		}

		/// <summary>
		/// LIKE dispatcher. Key-valued fields, solution number, company and contact get special
		/// handling, and everything else is a plain SetFilterLike on sField.
		/// </summary>
		protected override void
			DoLikeFilter(string
			sFriendlyField, string
			sField, string
			sSearch,
			[MarshalAs(UnmanagedType.U1)] bool bNeg)
		{
			if (0 == sFriendlyField.CompareTo(ar.coe(94599)) ||
				0 == sFriendlyField.CompareTo(ar.coe(94609)) ||
				0 == sFriendlyField.CompareTo(ar.coe(94620)) ||
				0 == sFriendlyField.CompareTo(ar.coe(94631)) ||
				0 == sFriendlyField.CompareTo(ar.coe(52540)))
			{
				MxKey mxKeyTemp = new MxKey(sSearch);
				if (mxKeyTemp.IsForObject(ar.coe(23504)))
				{
					this.maAccessObj.SetFilterLike(sField, mxKeyTemp.Value, bNeg, false);
				}
				else
				{
					this.maAccessObj.Contact_Number = 90909;	// Make this fail.
				}
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(98285)))
			{
				string mx_empty;
				mx_empty = "";
				// Both marker strings are removed from the value and one marker is put in front,
				// so the value is matched wherever it ends rather than from its start.
				string	s = sSearch.Replace(ar.coe(53245), mx_empty).Replace(ar.coe(24551), mx_empty);
				string s1 = ar.coe(53245);
				this.maAccessObj.SetFilterLike(sField, s1 + s, bNeg, false);
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(94531)))
			{
				// The value is used as the lower bound with an empty upper bound, which
				// ConstrainCaseContact turns into a prefix LIKE.
				this.ConstrainCaseContact(ar.coe(55203), sSearch, "", bNeg);
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(94542)))
			{
				this.ConstrainCaseContact(ar.coe(9959), sSearch, "", bNeg);
			}
			else
			{
				this.maAccessObj.SetFilterLike(sField, sSearch, bNeg, false);
			}
			return;
		}

		/// <summary>
		/// Equality on a UDF identified by an MxKey. Value1 is the UDF ID, and Value2 packs a data
		/// type and a field ID. Duration UDFs (type 6) become date ranges; other types go through
		/// the no-value check and then SetDetailIn.
		/// </summary>
		protected override void
			DoEqualFilterUDF(string
				sFieldKey, string sSearch,
				[MarshalAs(UnmanagedType.U1)] bool bNeg)
		{
			MxKey mxKeyUdf = new MxKey(sFieldKey);

			if (!mxKeyUdf.IsForObject(ar.coe(23490)) &&
				!mxKeyUdf.IsForObject(ar.coe(25426)))
			{
				throw new MxKeyTypeException(sFieldKey);
			}

			int iUdfId = Convert.ToInt32(mxKeyUdf.Value1);
			// Bits 8 to 12 give the data type and the low byte gives the field ID. For example, a
			// Value2 of 1537 (0x0601) gives data type 6 and field ID 1.
			int iDataType = (Byte)((Convert.ToInt32(mxKeyUdf.Value2) >> 8) & 0x1f);
			int iFieldId = (Byte)Convert.ToInt32(mxKeyUdf.Value2);

			if (6 == iDataType) // Duration case.
			{
				try
				{
					List<int> lstUdfIDs = new List<int>();
					lstUdfIDs.Add(iUdfId);
					// The duration lookup is per UDF ID and needs maHost and loginString. An empty
					// result or an empty first entry adds no filter.
					System.Collections.Generic.List<string> DurationFields = new UdfCalculation().GetDurationFields(TableID.Case, loginString, (IMaHost)this.maHost, lstUdfIDs);
					if (DurationFields.Count > 0  &&  DurationFields[0].Length > 0)
					{
						string sMin2, sMax2, actualFieldName;
						sMin2 = sMax2 = string.Empty;
						// An equality condition on a duration is expanded to a range by passing
						// the same value as both ends to GetDurationRange.
						this.GetDurationRange(iFieldId, sSearch, sSearch, ref sMin2, ref sMax2);
						
						actualFieldName = DurationFields[0];	// This can be a field.
						// Entries starting with the prefix name one of four built-in date columns
						// and map to the same physical fields that SetupFieldInfo marks as
						// date-searchable. Unknown prefixed names add nothing.
						if (actualFieldName.StartsWith(ar.coe(29698)))
						{
							//
							// Build the special physical DB field name.
							//
							string sqlField = null;
							if (actualFieldName == ar.coe(90212))
							{
								sqlField = ar.coe(94865);
							}
							else if (actualFieldName == ar.coe(90219))
							{
								sqlField = ar.coe(55253);
							}
							else if (actualFieldName == ar.coe(90227))
							{
								sqlField = ar.coe(55236);
							}
							else if (actualFieldName == ar.coe(90235))
							{
								sqlField = ar.coe(94974);
							}
							//
							// Set the filter.
							//
							if (sqlField != null)
							{
								this.maAccessObj.SubFilterStart(false, bNeg);
								this.maAccessObj.SetRange(sqlField, sMin2, MxDateTime.ToSearchString(sMax2));
								this.maAccessObj.SubFilterEnd();
							}
						}
						else
						{
							// Other entries must be a numeric UDF ID. A parse failure, like any
							// other exception here, is caught below and leaves the search without
							// this condition.
							int actualUdfID = Int32.Parse(actualFieldName);
							this.maAccessObj.SetDetailRange(actualUdfID, 1 /* DATE */, sMin2, sMax2, bNeg);
						}
					}
				}
				catch (Exception ex)
				{
					// Stay in regular search, etc.
				}
			}
			else if (SetUdfFieldNoValue(iUdfId, iDataType, sSearch, bNeg))
			{
				return;
			}
			else
			{
				// Non-duration UDFs with a real value are matched with SetDetailIn, using the
				// decoded data type.
				this.maAccessObj.SetDetailIn(iUdfId, iDataType, sSearch, bNeg);
			}
		}

		/// <summary>
		/// Exact-match UDF search. The value is first normalised by the base class, and only the
		/// UDF ID from Value1 is passed on, without the data type.
		/// </summary>
		protected override void
		DoExactInFilterUDF(string sFieldKey, string sSearch,
			[MarshalAs(UnmanagedType.U1)] bool bNeg)
		{
			string exactDetailSearchValue = base.GetExactDetailSearchValue(sSearch);
			MxKey mxKey = new MxKey(sFieldKey);

			if (!mxKey.IsForObject(ar.coe(23490)) &&
				!mxKey.IsForObject(ar.coe(25426)))
			{
				throw new MxKeyTypeException(sFieldKey);
			}

			int iUdfId = Convert.ToInt32(mxKey.Value1);
			sSearch = exactDetailSearchValue;
			this.maAccessObj.SetExactDetailIn(iUdfId, sSearch, bNeg);
		}

		
		/// <summary>
		/// Only the key's object kind is validated, and the LIKE uses just the UDF ID.
		/// </summary>
		protected override void
			DoLikeFilterUDF(string
				sFieldKey, string sSearch,
				[MarshalAs(UnmanagedType.U1)] bool bNeg)
		{
			MxKey mxKeyUdf = new MxKey(sFieldKey);
			//
			// Check object type & IDLType & IDLField.
			//
			if (!mxKeyUdf.IsForObject(ar.coe(23490)) &&
				!mxKeyUdf.IsForObject(ar.coe(25426)))
			{
				throw new MxKeyTypeException(sFieldKey);
			}

			int iUdfId = Convert.ToInt32(mxKeyUdf.Value1);
			this.maAccessObj.SetDetailLike(iUdfId, sSearch, bNeg);
		}

		/// <summary>
		/// Range search on a UDF. The data type from the key picks how the bounds are formatted
		/// before SetDetailRange, and duration UDFs are routed through the same lookup as
		/// DoEqualFilterUDF.
		/// </summary>
		protected override void
			DoRangeFilterUDF(string
			sFieldKey, string
			sMin, string
			sMax,
			[MarshalAs(UnmanagedType.U1)] bool bNeg)
		{
			MxKey mxKeyUdf = new MxKey(sFieldKey);

			//
			// Check object type & IDLType & IDLField.
			//
			if (!mxKeyUdf.IsForObject(ar.coe(23490)) &&
				!mxKeyUdf.IsForObject(ar.coe(25426)))
			{
				throw new MxKeyTypeException(sFieldKey);
			}

			// Defaults used if Value1 or Value2 cannot be parsed. A UDF ID left at 0 skips all
			// filtering and falls through to the impossible Contact_Number value at the end.
			int iUdfId = 0;
			int iDataType = 3;
			int iFieldId = 0;
			bool bIsBugFix665 = false;	// Date hack.

			try
			{
				iUdfId = Convert.ToInt32(mxKeyUdf.Value1);
				int iIDL = Convert.ToInt32(mxKeyUdf.Value2);
				iDataType = (Byte)((iIDL >> 8) & 0x1f);
				iFieldId = (Byte)iIDL;
				// For date UDFs, bit 1 of the field ID marks "has units"; when bit 2 is also set,
				// the bounds are treated as month and day.
				if (1 == iDataType && 0 < (iFieldId & 1))//has units
				{
					//
					// Test for Bug 665
					//
					if (0 < (iFieldId & 2))
					{
						bIsBugFix665 = true;
					}
				}
			}
			catch (Exception ex)
			{
				// Stay in regular search, etc.
			}


			//
			// add data format checks
			//
			if (0 < iUdfId)
			{
				string sMin2, sMax2;
				// Month-day handling applies when the flag is set, or when both bounds start with
				// the same marker at index 0. The data type becomes 4, and each bound keeps
				// characters 5–6 and 8–9 of its search string. A search string such as one with
				// "03" at 5–6 and "15" at 8–9 gives "0315"; a string shorter than 10 throws.
				if ((1 == iDataType) && (bIsBugFix665 ||
						(sMin.IndexOf(ar.coe(23365)) == 0) &&
						(sMax.IndexOf(ar.coe(23365)) == 0)))
				{
					iDataType = 4;
					sMax2 = MxDateTime.ToSearchString(sMax);
					sMin2 = MxDateTime.ToSearchString(sMin);
					sMin2 = sMin2.Substring(5, 2) + sMin2.Substring(8, 2);
					sMax2 = sMax2.Substring(5, 2) + sMax2.Substring(8, 2);
				}
				else if (1 == iDataType)
				{
					// Plain date ranges convert only the upper bound, as in DoRangeFilter.
					sMax2 = MxDateTime.ToSearchString(sMax);
					sMin2 = sMin;
				}
				else if (2 == iDataType) // Currency
				{
					// Currency bounds that fail double.Parse widen to ±999999999.00 instead of
					// rejecting the search, so an empty minimum means "no lower limit".
					double doubleMinRange;
					double doubleMaxRange;

					doubleMinRange = -999999999.00;
					doubleMaxRange = 999999999.00;

					try
					{
						doubleMinRange = (double)double.Parse(sMin);
					}
					catch (Exception e)
					{
						doubleMinRange = -999999999.00;
					}

					try
					{
						doubleMaxRange = (double)double.Parse(sMax);
					}
					catch (Exception e)
					{
						doubleMaxRange = 999999999.00;
					}
					this.maAccessObj.SetDetailRange(iUdfId, iDataType, doubleMinRange, doubleMaxRange, bNeg);
					return; // no need to continue.
				}
				else if (3 == iDataType)
				{
					// Text ranges append the same suffix to the upper bound as the other text and
					// contact ranges.
					sMax2 = sMax + ar.coe(96705);
					sMin2 = sMin;
				}
				else if (6 == iDataType) // Duration case.
				{
					// Duration UDFs reuse the mapping of DoEqualFilterUDF, but with real min and
					// max bounds from GetDurationRange. Any exception leaves the condition out.
					try
					{
						List<int> lstUdfIDs = new List<int>();
						lstUdfIDs.Add(iUdfId);
						System.Collections.Generic.List<string> DurationFields = new UdfCalculation().GetDurationFields(TableID.Case, loginString, (IMaHost)this.maHost, lstUdfIDs);
						if (DurationFields.Count > 0  &&  DurationFields[0].Length > 0)
						{
							string sMin2_, sMax2_, actualFieldName;
							sMin2_ = sMin;
							sMax2_ = sMax;
							this.GetDurationRange(iFieldId, sMin, sMax, ref sMin2_, ref sMax2_);
			
							actualFieldName = DurationFields[0];	// This can be a field.
							if (actualFieldName.StartsWith(ar.coe(29698)))
							{
								//
								// Build the special physical DB field name.
								//
								string sqlField  = null;
								if (actualFieldName == ar.coe(90212))
								{
									sqlField = ar.coe(94865);
								}
								else if (actualFieldName == ar.coe(90219))
								{
									sqlField = ar.coe(55253);
								}
								else if (actualFieldName == ar.coe(90227))
								{
									sqlField = ar.coe(55236);
								}
								else if (actualFieldName == ar.coe(90235))
								{
									sqlField = ar.coe(94974);
								}

								//
								// Set the filter.
								//
								if (sqlField != null)
								{
									this.maAccessObj.SubFilterStart(false, bNeg);
									this.maAccessObj.SetRange(sqlField, sMin2_, MxDateTime.ToSearchString(sMax2_));
									this.maAccessObj.SubFilterEnd();
								}
							}
							else
							{
								int actualUdfID = Int32.Parse(actualFieldName);
								this.maAccessObj.SetDetailRange(actualUdfID, 1 /* DATE */, sMin2_, sMax2_, bNeg);
							}
						}
					}
					catch (Exception ex)
					{
						// Stay in regular search, etc.
					}
					// Returns so that the generic SetDetailRange below is not also applied to a
					// duration UDF.
					return;
				}
				else
				{
					// Any other data type passes both bounds through unchanged.
					sMax2 = sMax;
					sMin2 = sMin;
				}

				this.maAccessObj.SetDetailRange(iUdfId, iDataType, sMin2, sMax2, bNeg);
			}
			else
			{
				// Only reached when no positive UDF ID could be read from the key.
				this.maAccessObj.Contact_Number = 939997;	//make impossible to give UDF value.
			}
			return;
		}

		//Get age search date range and call case factory method to return date range for udf search
		protected override void
			DoAgeRangeFilterUDF(string
			sFieldKey, string
			sSearch,
			string
			sDateMin, string
			sDateMax,
			[MarshalAs(UnmanagedType.U1)] bool bNeg)
		{
			// Only duration UDFs are handled. For any other data type, including the 0 left by a
			// failed parse, the method returns without adding a filter.
			MxKey mxKeyUdf = new MxKey(sFieldKey);

			//
			// Check object type & IDLType & IDLField.
			//
			if (!mxKeyUdf.IsForObject(ar.coe(23490)) &&
				!mxKeyUdf.IsForObject(ar.coe(25426)))
			{
				throw new MxKeyTypeException(sFieldKey);
			}

			int iUdfId = 0;
			int iDataType = 0;
			int iFieldId = 0;

			try
			{
				iUdfId = Convert.ToInt32(mxKeyUdf.Value1);
				int iIDL = Convert.ToInt32(mxKeyUdf.Value2);
				iDataType = (Byte)((iIDL >> 8) & 0x1f);
				iFieldId = (Byte)iIDL;
			}
			catch (Exception ex)
			{
				// Stay in regular search, etc.
			}

			//Check if UDF is duration UDF
			if (6 == iDataType) // Duration case.
			{
				try
				{
					List<int> lstUdfIDs = new List<int>();
					lstUdfIDs.Add(iUdfId);
					System.Collections.Generic.List<string> DurationFields = new UdfCalculation().GetDurationFields(TableID.Case, loginString, (IMaHost)this.maHost, lstUdfIDs);
					if (DurationFields.Count > 0  &&  DurationFields[0].Length > 0)
					{
						string sMinDate, sMaxDate, actualFieldName;
						sMinDate = sMaxDate = string.Empty;
						// GetAgeDurationRange turns the age text and date limits into the min and
						// max dates used below; the column mapping matches the other duration
						// branches.
						this.GetAgeDurationRange(iFieldId, sSearch, sDateMin, sDateMax, ref sMinDate, ref sMaxDate);
						actualFieldName = DurationFields[0];	// This can be a field.
						if (actualFieldName.StartsWith(ar.coe(29698)))
						{
							//
							// Build the special physical DB field name.
							//
							string sqlField  = null;
							if (actualFieldName == ar.coe(90212))
							{
								sqlField = ar.coe(94865);
							}
							else if (actualFieldName == ar.coe(90219))
							{
								sqlField = ar.coe(55253);
							}
							else if (actualFieldName == ar.coe(90227))
							{
								sqlField = ar.coe(55236);
							}
							else if (actualFieldName == ar.coe(90235))
							{
								sqlField = ar.coe(94974);
							}
							//
							// Set the filter.
							//
							if (sqlField != null)
							{
								this.maAccessObj.SubFilterStart(false, bNeg);
								this.maAccessObj.SetRange(sqlField, sMinDate, MxDateTime.ToSearchString(sMaxDate));
								this.maAccessObj.SubFilterEnd();
							}
						}
						else
						{
							int actualUdfID = Int32.Parse(actualFieldName);
							this.maAccessObj.SetDetailRange(actualUdfID, 1 /* DATE */, sMinDate, sMaxDate, bNeg);
						}
					}
				}
				catch (Exception ex)
				{
					// Stay in regular search, etc.
				}
			}
		}

		

		/// <summary>
		/// Full-text search sends mode 1 to SetPhraseFilter; the bNeg argument is not passed on.
		/// </summary>
		protected override void
			DoFTSFilter(string
			sSearchText,
			[MarshalAs(UnmanagedType.U1)] bool bNeg)
		{
			this.maAccessObj.SetPhraseFilter(sSearchText, 1);
		}

		/// <summary>
		/// Phrase search uses mode -1 on the same setter.
		/// </summary>
		protected override void
			DoPhraseFilter(string
			sSearchText)
		{
			this.maAccessObj.SetPhraseFilter(sSearchText, -1);
		}




		/// <summary>
		/// Handles "no value assigned" for a UDF. It returns false, changing nothing, unless the
		/// condition matches m_NoValueAssignedCode case-insensitively. Otherwise it builds a range
		/// covering the type's whole domain and uses it as "has a value" when negated, or wraps it
		/// in an inverted group for "has no value".
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		protected override bool
			SetUdfFieldNoValue(int
				udfTypeId,
				int
				udfDataType,
				string
				searchCondition,
				[MarshalAs(UnmanagedType.U1)] bool
				isNot)
		{
			if (0 == string.Compare(searchCondition, MxSearchString.m_NoValueAssignedCode, true))
			{
				//
				// Determine start and end values.
				//
				Object minValue = null;
				Object maxValue = null;
				switch ((eUdfDataTypes)udfDataType)
				{
					//
					// Integer UDF.
					//
					case eUdfDataTypes.eUdfInteger:
						minValue = (Int32)(0);
						// Int32.MaxValue - 1 is 2147483646.
						maxValue = (Int32)Int32.MaxValue - 1;
						break;

					//
					// DateTime UDF.
					//
					case eUdfDataTypes.eUdfDate:
						minValue = MxDateTime.MinValue;
						maxValue = MxDateTime.MaxValue;
						break;

					//
					// Double: UDF.
					//
					case eUdfDataTypes.eUdfCurrency:
						minValue = (Double) (MxDouble.MinValue);
						maxValue = (Double) (MxDouble.MaxValue);
						break;

					//
					// Testual UDF.
					//
					case eUdfDataTypes.eUdfText:
						minValue = ar.coe(96720);
						// The existing comment explains the ten 'z' characters; the lower bound
						// comes from a fixed string.
						maxValue = (string)(new string('z', 10));	// This allow all upper and lower case alpha.
						break;

					// Other data types leave both bounds null, and SetDetailRange still runs with
					// them.
					default:
						break;
				}

				// Set the filter.
				if (isNot)
				{
					// The negated no-value search means "has any value", so the full-domain range
					// is applied directly.
					this.maAccessObj.SetDetailRange(udfTypeId, udfDataType, minValue, maxValue, false);
				}
				else
				{
					// Both arguments are true, giving an inverted group, so records whose UDF
					// falls in the full-domain range are excluded.
					this.maAccessObj.SubFilterStart(true, true);
					this.maAccessObj.SetDetailRange(udfTypeId, udfDataType, minValue, maxValue, false);
					this.maAccessObj.SubFilterEnd();
				}
				// True tells callers that the condition was fully handled and they must skip
				// normal filtering.
				return true;
			}
			return false;
		}

		/// <summary>
		/// "No value assigned" handling for a basic field, keyed by the field-type codes used by
		/// DoEqualFilter: 2 for numbers, 3 for strings, 1 for dates, and 9 or anything else for
		/// nothing. For any of these it returns true once the code matches, even when no filter was
		/// set.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		protected override bool
			SetBasicFieldNoValue(string
				fieldName,
				int
				fieldType,
				string
				searchCondition,
				[MarshalAs(UnmanagedType.U1)] bool
				isNot)
		{
			if (0 == string.Compare(searchCondition, MxSearchString.m_NoValueAssignedCode, true))
			{
				// Despite the variable name, the field name is upper-cased, and the fixed names
				// below are compared against that form.
				string lcFieldName = fieldName.ToUpperInvariant();

				switch (fieldType)
				{
					//
					// eSME_INT
					//
					case (2):	// eSME_INT
					{
						// These three names are the ones DoEqualFilter uses for the Severity,
						// Status and Priority branches; a 0..0 range is used for them.
						if ((0 == lcFieldName.CompareTo(ar.coe(94756))) ||
							(0 == lcFieldName.CompareTo(ar.coe(96835))) ||
							(0 == lcFieldName.CompareTo(ar.coe(94747))))
						{
							// This expression always equals isNot.
							bool bIsNot = ((false == isNot) ? (isNot) : (true));
							this.maAccessObj.SetFilterRange(fieldName, 0, 0, bIsNot, false);
						}
						else
						{
							// Other numeric fields invert isNot and use a range over MxDouble's
							// full span, passed as strings.
							bool bIsNot = ((false == isNot) ? (true) : (false));
							bool bIsLike = bIsNot;
							double dMinV = (double)MxDouble.MinValue;
							double dMaxV = (double)MxDouble.MaxValue;
							this.maAccessObj.SetFilterRange(fieldName, (System.Object)(dMinV.ToString()),
								(System.Object)(dMaxV.ToString()),
								bIsLike, false);
						}
						break;
					}

					//
					// eSME_ST
					//
					case (3):	// eSME_ST
					{
						// One string field uses an empty-to-empty range with isNot unchanged, and
						// returns directly.
						if (0 == lcFieldName.CompareTo(ar.coe(82988)))
						{
							bool bIsNot = ((false == isNot) ? (false) : (true));
							string sVirginNonNull = "";
							this.maAccessObj.SetFilterRange(fieldName, sVirginNonNull, sVirginNonNull, bIsNot, false);
							return true;
						}
						else
						{
							// Other strings compare against the fixed lower-bound string:
							// SetMinValue inverted for the negated search, SetMaxValue for the
							// plain one.
							if (true == isNot)
							{
								this.maAccessObj.SetMinValue(fieldName, ar.coe(96720), true);				// Inverted.
							}
							else
							{
								this.maAccessObj.SetMaxValue(fieldName, ar.coe(96720), false);
							}
						}
						break;
					}

					//
					// eSME_DATE
					//
					case (1):	// eSME_DATE
					{
						// Dates compare against MxDateTime.MinValue: the minimum for "has a value"
						// and the maximum for "has no value".
						if (true == isNot)
						{
							this.maAccessObj.SetMinValue(fieldName, MxDateTime.MinValue, false);
						}
						else
						{
							this.maAccessObj.SetMaxValue(fieldName, MxDateTime.MinValue, false);
						}
						break;
					}

					//
					// eSME_STRING:
					//
					case (9):
					// Type 9 and unknown types add no filter, but the method still returns true,
					// so the condition is dropped.
					default:	// eSME_STRING:
					{
						break;
					}
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// "No value assigned" for integer-coded fields such as Status or Priority uses 0 as the
		/// boundary value. The plain search calls SetMaxValue inverted, and the negated search
		/// calls SetMinValue.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		protected override bool
			SetBasicUdfFieldNoValue(string
				fieldName, string
				searchCondition,
				[MarshalAs(UnmanagedType.U1)] bool
				isNot)
		{
			if (0 == string.Compare(searchCondition, MxSearchString.m_NoValueAssignedCode, true))
			{
				if (false == isNot)
				{
					this.maAccessObj.SetMaxValue(fieldName, 0, true);	// Inverted.
				}
				else
				{
					this.maAccessObj.SetMinValue(fieldName, 0, false);
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Registers a macro name that accepts only equal and not equal, leaving the
		/// search-constant flags at their defaults.
		/// </summary>
		private void
			AddMacroForUnmodifiedDate(string
			s)
		{
			MxFieldInfo
			fieldInfo = new MxFieldInfo(s);

			fieldInfo.CanEQ = true;
			fieldInfo.CanNEQ = true;
			fieldInfo.CanLIKE = false;
			fieldInfo.CanNLIKE = false;
			fieldInfo.CanRANGE = false;
			fieldInfo.CanNRANGE = false;

			this.FieldMap.Add(s, fieldInfo);
		}
		/// <summary>
		/// Keeps, in order, each character of sValue that appears in a fixed character set and
		/// parses the result with int.Parse. It returns -1 when nothing is kept, including for an
		/// empty string. int.Parse throws if the kept text does not fit an Int32.
		/// </summary>
		private int
			ConvertSsTo4Digit(string
			sValue)
		{
			StringBuilder
			todColl;
			int
			i;
			int
			retVal;
			string
			oneChr;

			i = 0;
			retVal = -1;
			todColl = new StringBuilder();
			//
			// Only get the digits that have an entry, by trial and error.
			//
			for (int idx = 0; idx < sValue.Length; idx++)
			{
				// i moves in step with idx, so each character is examined once and the break only
				// ends the loop at the last character.
				oneChr = sValue.Substring(i, 1);
				if (0 == oneChr.IndexOfAny(ar.coe(31515).ToCharArray()))
				{
					todColl.Append(oneChr);
				}
				i = i + 1;
				if (i >= sValue.Length)
				{
					break;
				}
			}

			//
			// Return the number or -1.
			//
			if (0 < todColl.Length)
			{
				retVal = int.Parse(todColl.ToString());
			}
			else
			{
				retVal = -1;
			}
			return retVal;
		}
		/// <summary>
		/// Builds the company or contact constraint from a pair of bounds after stripping both
		/// marker strings. Both empty returns false and adds nothing. An empty minimum or maximum
		/// turns the other bound into a prefix LIKE, and two real bounds become a range. Callers
		/// ignore the return value.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool
			ConstrainCaseContact(string
				sField,
				string
				sMin,
				string
				sMax,
			[MarshalAs(UnmanagedType.U1)] bool
				bNeg)
		{
			string strForStoredProc;
			strForStoredProc = "";
			// "Empty" here means empty once both markers are removed, so a bound consisting only
			// of markers counts as open.
			if (0 >= sMin.Replace(ar.coe(53245), strForStoredProc).Replace(ar.coe(24551), strForStoredProc).Length &&
				0 >= sMax.Replace(ar.coe(53245), strForStoredProc).Replace(ar.coe(24551), strForStoredProc).Length)
			{
				return false;
			}

			//
			// Use a partial match if one end is open.
			//
			if (0 >= sMin.Replace(ar.coe(53245), strForStoredProc).Replace(ar.coe(24551), strForStoredProc).Length)
			{
				//
				// Clean up.
				//
				string sWork = sMax.Replace(ar.coe(53245), strForStoredProc).Replace(ar.coe(24551), strForStoredProc);
				//
				// Emmit as per < search.
				//
				if (0 < sWork.Length)
				{
					// With only a maximum, the cleaned maximum plus the marker becomes a prefix
					// match.
					this.maAccessObj.SetFilterLike(sField, sWork + ar.coe(53245), bNeg, false);
				}
				else
				{
					this.maAccessObj.SetFilterRange(sField, sMin, sMax, bNeg, false);
				}
			}
			else if (0 >= sMax.Replace(ar.coe(53245), "").Replace(ar.coe(24551), "").Length)
			{
				// Clean up strings.
				string sWork = sMin.Replace(ar.coe(53245), "").Replace(ar.coe(24551), "");
				//
				// > type search.
				//
				if (0 < sWork.Length)
				{
					// With only a minimum, the cleaned minimum is used the same way; the raw
					// bounds are used only when both are real.
					this.maAccessObj.SetFilterLike(sField, sWork + ar.coe(53245), bNeg, false);
				}
				else
				{
					this.maAccessObj.SetFilterRange(sField, sMin, sMax, bNeg, false);
				}
			}
			else
			{
				//
				// Set as a range.
				//
				this.maAccessObj.SetFilterRange(sField, sMin, sMax, bNeg, false);
			}

			return true;
		}

		/// <summary>
		/// Both paths end in base.Dispose with the same disposing flag; the empty try with a
		/// finally only guarantees that base.Dispose(true) runs.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void
			Dispose([MarshalAs(UnmanagedType.U1)] bool
				disposing)
		{
			if (disposing)
			{
				try
				{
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
		}
	}
}
