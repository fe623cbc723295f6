/*
 * Turns the parts of a search string into filter calls on an IAccount account object. It does this
 * by overriding the MxSearchString hooks for equality, LIKE, range, note, document, list, key and
 * user-defined-field searches. SetFilters must run first: it stores the account object in
 * maAccessObj, which the filter-building hooks write into, and then calls the base
 * SetFiltersGeneric. Most hooks choose a branch by the friendly field name and nest conditions
 * with BeginSelectFilter/EndSelectFilter and SubFilterStart/SubFilterEnd pairs, where a true first
 * argument groups with AND and false with OR, as the inline comments mark. The list hooks write no
 * filter and leave their result in m_incList and m_incListLength; SetupFieldInfo fills FieldMap
 * with the searchable fields and their operators.
 */
using BridaTix;
using Valraria.SharedUtilities.Calculation;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.ExceptionServices;

namespace Valraria.Data
{
	/// <summary>
	/// Search-string handler for account entries; the instance keeps the account object between
	/// SetFilters and the hook calls, so the hooks always write to the object given in the latest
	/// SetFilters call.
	/// </summary>
	public class AbEntrySearchString : MxSearchString
	{

		#region Member Variables

		#region Field data members
		/// <summary>
		/// Account object every filter hook writes to; null until SetFilters assigns it, so a hook
		/// that touches it before then throws NullReferenceException. DoKeyFilter passes it by ref
		/// to AbEntry.ToAccountKey, so that call may replace the object held here.
		/// </summary>
		protected IAccount maAccessObj;
		#endregion

		#region FAVL/RAVL data members
		/// <summary>
		/// Byte table built by DoListFilter, 26 bytes per distinct accepted key: bytes 0 to 23 hold
		/// the characters of the key's Value1, zero where it is shorter, and bytes 24 and 25 hold
		/// Value2 low byte first. Each DoListFilter call replaces the whole table rather than
		/// appending.
		/// </summary>
		internal byte[] m_incList = null;
		/// <summary>
		/// Integer value of the key given to DoFlistFilter; stays 0 until that hook runs.
		/// </summary>
		internal int m_incListLength = 0;
		#endregion

		#region FLIST and RLIST filter data
		/// <summary>
		/// Partner client id and contact number exposed by the two read-only properties; within
		/// this class only SetupFieldInfo assigns them, resetting them to null and 0.
		/// </summary>
		internal string m_sPartnerClientID = null;
		internal int m_iPartnerContactNumber = 0;
		#endregion

		public string PartnerClientID
		{
			get
			{
				return m_sPartnerClientID;
			}
		}

		public int PartnerContactNumber
		{
			get
			{
				return m_iPartnerContactNumber;
			}
		}
		#endregion

		#region Constructors
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="pMaHost">Valraria object host.</param>
		/// <param name="sLoginString">Client login string.</param>
		public AbEntrySearchString(BridaTix.IMaHost pMaHost, string sLoginString, string s)
		{
			// The flag is set only after InitString returns, so if anything in the try block
			// throws, the finally block calls base.Dispose(true) to release what the base already
			// holds, since the caller never receives an instance to dispose. The call goes to the
			// base implementation directly and skips this class's Dispose override. The third
			// argument is handed to InitString unchanged.
			bool actualConstructorOperationCompleted = false;
			try
			{
				maHost = pMaHost;
				loginString = sLoginString;
				InitString(s);
				actualConstructorOperationCompleted = true;
			}
			finally
			{
				if (!actualConstructorOperationCompleted)
					base.Dispose(true);
			}
		}

		/// <summary>
		/// Same construction guard as above, with an empty string passed to InitString; this
		/// constructor assigns neither maHost nor loginString, which the OppLink branch, duration
		/// UDF ranges and FindExtraTermintors read.
		/// </summary>
		public AbEntrySearchString()
		{
			bool actualConstructorOperationCompleted = false;
			try
			{
				InitString("");
				actualConstructorOperationCompleted = true;
			}
			finally
			{
				if (!actualConstructorOperationCompleted)
					base.Dispose(true);
			}
		}
		#endregion Constructors

		#region Public Methods

		/// <summary>
		/// Set Valraria data object filters. Must not call BeginSelectFilter() and EndSelectFilter().
		/// </summary>
		/// <param name="pMaAccessObj">Valraria data object.</param>
		public void SetFilters(ref IAccount pMaAccessObj)
		{
			// The object is stored before SetFiltersGeneric runs because the hooks it reaches read
			// maAccessObj.
			maAccessObj = pMaAccessObj;
			SetFiltersGeneric();
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// All Valraria fields supported in searching on company table.
		/// </summary>
		protected override void SetupFieldInfo()
		{
			// Each entry maps a search-field name to an MxFieldInfo built from a column name, and
			// several names share one column. All entries but the last allow EQ, NEQ, LIKE, NLIKE,
			// RANGE and NRANGE. Date search constants are enabled for two entries and user search
			// constants for five; all others switch both off explicitly.
			FieldMap.Add(ar.coe(27965), new MxFieldInfo(ar.coe(53495)) { CanEQ = true, CanNEQ = true, CanLIKE = true, CanNLIKE = true, CanRANGE = true, CanNRANGE = true, SupportDateSearchConstant = false, SupportUserSearchConstant = false });
			FieldMap.Add(ar.coe(27872), new MxFieldInfo(ar.coe(15326)) { CanEQ = true, CanNEQ = true, CanLIKE = true, CanNLIKE = true, CanRANGE = true, CanNRANGE = true, SupportDateSearchConstant = false, SupportUserSearchConstant = false });
			FieldMap.Add(ar.coe(31529), new MxFieldInfo(ar.coe(2801)) { CanEQ = true, CanNEQ = true, CanLIKE = true, CanNLIKE = true, CanRANGE = true, CanNRANGE = true, SupportDateSearchConstant = false, SupportUserSearchConstant = false });
			FieldMap.Add(ar.coe(24575), new MxFieldInfo(ar.coe(2801)) { CanEQ = true, CanNEQ = true, CanLIKE = true, CanNLIKE = true, CanRANGE = true, CanNRANGE = true, SupportDateSearchConstant = false, SupportUserSearchConstant = false });
			FieldMap.Add(ar.coe(24478), new MxFieldInfo(ar.coe(15190)) { CanEQ = true, CanNEQ = true, CanLIKE = true, CanNLIKE = true, CanRANGE = true, CanNRANGE = true, SupportDateSearchConstant = false, SupportUserSearchConstant = false });
			FieldMap.Add(ar.coe(31107), new MxFieldInfo(ar.coe(24488)) { CanEQ = true, CanNEQ = true, CanLIKE = true, CanNLIKE = true, CanRANGE = true, CanNRANGE = true, SupportDateSearchConstant = false, SupportUserSearchConstant = false });
			FieldMap.Add(ar.coe(24462), new MxFieldInfo(ar.coe(15165)) { CanEQ = true, CanNEQ = true, CanLIKE = true, CanNLIKE = true, CanRANGE = true, CanNRANGE = true, SupportDateSearchConstant = false, SupportUserSearchConstant = false });
			FieldMap.Add(ar.coe(24505), new MxFieldInfo(ar.coe(24505)) { CanEQ = true, CanNEQ = true, CanLIKE = true, CanNLIKE = true, CanRANGE = true, CanNRANGE = true, SupportDateSearchConstant = false, SupportUserSearchConstant = false });
			FieldMap.Add(ar.coe(24496), new MxFieldInfo(ar.coe(55183)) { CanEQ = true, CanNEQ = true, CanLIKE = true, CanNLIKE = true, CanRANGE = true, CanNRANGE = true, SupportDateSearchConstant = false, SupportUserSearchConstant = false });
			FieldMap.Add(ar.coe(24388), new MxFieldInfo(ar.coe(24388)) { CanEQ = true, CanNEQ = true, CanLIKE = true, CanNLIKE = true, CanRANGE = true, CanNRANGE = true, SupportDateSearchConstant = false, SupportUserSearchConstant = false });
			FieldMap.Add(ar.coe(24399), new MxFieldInfo(ar.coe(24399)) { CanEQ = true, CanNEQ = true, CanLIKE = true, CanNLIKE = true, CanRANGE = true, CanNRANGE = true, SupportDateSearchConstant = false, SupportUserSearchConstant = false });
			FieldMap.Add(ar.coe(24423), new MxFieldInfo(ar.coe(70498)) { CanEQ = true, CanNEQ = true, CanLIKE = true, CanNLIKE = true, CanRANGE = true, CanNRANGE = true, SupportDateSearchConstant = false, SupportUserSearchConstant = false });
			FieldMap.Add(ar.coe(24323), new MxFieldInfo(ar.coe(70517)) { CanEQ = true, CanNEQ = true, CanLIKE = true, CanNLIKE = true, CanRANGE = true, CanNRANGE = true, SupportDateSearchConstant = false, SupportUserSearchConstant = false });
			FieldMap.Add(ar.coe(24336), new MxFieldInfo(ar.coe(70408)) { CanEQ = true, CanNEQ = true, CanLIKE = true, CanNLIKE = true, CanRANGE = true, CanNRANGE = true, SupportDateSearchConstant = false, SupportUserSearchConstant = false });
			FieldMap.Add(ar.coe(24356), new MxFieldInfo(ar.coe(70417)) { CanEQ = true, CanNEQ = true, CanLIKE = true, CanNLIKE = true, CanRANGE = true, CanNRANGE = true, SupportDateSearchConstant = false, SupportUserSearchConstant = false });
			FieldMap.Add(ar.coe(24259), new MxFieldInfo(ar.coe(70436)) { CanEQ = true, CanNEQ = true, CanLIKE = true, CanNLIKE = true, CanRANGE = true, CanNRANGE = true, SupportDateSearchConstant = false, SupportUserSearchConstant = false });
			FieldMap.Add(ar.coe(24379), new MxFieldInfo(ar.coe(70448)) { CanEQ = true, CanNEQ = true, CanLIKE = true, CanNLIKE = true, CanRANGE = true, CanNRANGE = true, SupportDateSearchConstant = false, SupportUserSearchConstant = false });
			FieldMap.Add(ar.coe(24284), new MxFieldInfo(ar.coe(53377)) { CanEQ = true, CanNEQ = true, CanLIKE = true, CanNLIKE = true, CanRANGE = true, CanNRANGE = true, SupportDateSearchConstant = false, SupportUserSearchConstant = false });
			FieldMap.Add(ar.coe(24205), new MxFieldInfo(ar.coe(53385)) { CanEQ = true, CanNEQ = true, CanLIKE = true, CanNLIKE = true, CanRANGE = true, CanNRANGE = true, SupportDateSearchConstant = false, SupportUserSearchConstant = false });
			FieldMap.Add(ar.coe(24254), new MxFieldInfo(ar.coe(53393)) { CanEQ = true, CanNEQ = true, CanLIKE = true, CanNLIKE = true, CanRANGE = true, CanNRANGE = true, SupportDateSearchConstant = false, SupportUserSearchConstant = false });
			FieldMap.Add(ar.coe(24175), new MxFieldInfo(ar.coe(53401)) { CanEQ = true, CanNEQ = true, CanLIKE = true, CanNLIKE = true, CanRANGE = true, CanNRANGE = true, SupportDateSearchConstant = false, SupportUserSearchConstant = false });
			FieldMap.Add(ar.coe(24671), new MxFieldInfo(ar.coe(53353)) { CanEQ = true, CanNEQ = true, CanLIKE = true, CanNLIKE = true, CanRANGE = true, CanNRANGE = true, SupportDateSearchConstant = false, SupportUserSearchConstant = false });
			FieldMap.Add(ar.coe(24620), new MxFieldInfo(ar.coe(53366)) { CanEQ = true, CanNEQ = true, CanLIKE = true, CanNLIKE = true, CanRANGE = true, CanNRANGE = true, SupportDateSearchConstant = false, SupportUserSearchConstant = false });
			FieldMap.Add(ar.coe(26617), new MxFieldInfo(ar.coe(53251)) { CanEQ = true, CanNEQ = true, CanLIKE = true, CanNLIKE = true, CanRANGE = true, CanNRANGE = true, SupportDateSearchConstant = false, SupportUserSearchConstant = false });
			FieldMap.Add(ar.coe(26438), new MxFieldInfo(ar.coe(53264)) { CanEQ = true, CanNEQ = true, CanLIKE = true, CanNLIKE = true, CanRANGE = true, CanNRANGE = true, SupportDateSearchConstant = false, SupportUserSearchConstant = false });
			FieldMap.Add(ar.coe(24309), new MxFieldInfo(ar.coe(53409)) { CanEQ = true, CanNEQ = true, CanLIKE = true, CanNLIKE = true, CanRANGE = true, CanNRANGE = true, SupportDateSearchConstant = false, SupportUserSearchConstant = false });
			FieldMap.Add(ar.coe(24230), new MxFieldInfo(ar.coe(53427)) { CanEQ = true, CanNEQ = true, CanLIKE = true, CanNLIKE = true, CanRANGE = true, CanNRANGE = true, SupportDateSearchConstant = false, SupportUserSearchConstant = false });
			FieldMap.Add(ar.coe(24151), new MxFieldInfo(ar.coe(53317)) { CanEQ = true, CanNEQ = true, CanLIKE = true, CanNLIKE = true, CanRANGE = true, CanNRANGE = true, SupportDateSearchConstant = false, SupportUserSearchConstant = false });
			FieldMap.Add(ar.coe(24072), new MxFieldInfo(ar.coe(53335)) { CanEQ = true, CanNEQ = true, CanLIKE = true, CanNLIKE = true, CanRANGE = true, CanNRANGE = true, SupportDateSearchConstant = false, SupportUserSearchConstant = false });
			// These three entries, and two further entries below, accept user search constants.
			FieldMap.Add(ar.coe(25757), new MxFieldInfo(ar.coe(55108)) { CanEQ = true, CanNEQ = true, CanLIKE = true, CanNLIKE = true, CanRANGE = true, CanNRANGE = true, SupportDateSearchConstant = false, SupportUserSearchConstant = true });
			FieldMap.Add(ar.coe(25683), new MxFieldInfo(ar.coe(55117)) { CanEQ = true, CanNEQ = true, CanLIKE = true, CanNLIKE = true, CanRANGE = true, CanNRANGE = true, SupportDateSearchConstant = false, SupportUserSearchConstant = true });
			FieldMap.Add(ar.coe(25896), new MxFieldInfo(ar.coe(55265)) { CanEQ = true, CanNEQ = true, CanLIKE = true, CanNLIKE = true, CanRANGE = true, CanNRANGE = true, SupportDateSearchConstant = false, SupportUserSearchConstant = true });
			FieldMap.Add(ar.coe(72040), new MxFieldInfo(ar.coe(72040)) { CanEQ = true, CanNEQ = true, CanLIKE = true, CanNLIKE = true, CanRANGE = true, CanNRANGE = true, SupportDateSearchConstant = false, SupportUserSearchConstant = false });
			FieldMap.Add(ar.coe(31735), new MxFieldInfo(ar.coe(55290)) { CanEQ = true, CanNEQ = true, CanLIKE = true, CanNLIKE = true, CanRANGE = true, CanNRANGE = true, SupportDateSearchConstant = false, SupportUserSearchConstant = false });
			FieldMap.Add(ar.coe(72788), new MxFieldInfo(ar.coe(72788)) { CanEQ = true, CanNEQ = true, CanLIKE = true, CanNLIKE = true, CanRANGE = true, CanNRANGE = true, SupportDateSearchConstant = false, SupportUserSearchConstant = false });
			FieldMap.Add(ar.coe(26383), new MxFieldInfo(ar.coe(26383)) { CanEQ = true, CanNEQ = true, CanLIKE = true, CanNLIKE = true, CanRANGE = true, CanNRANGE = true, SupportDateSearchConstant = false, SupportUserSearchConstant = false });
			FieldMap.Add(ar.coe(15356), new MxFieldInfo(ar.coe(15356)) { CanEQ = true, CanNEQ = true, CanLIKE = true, CanNLIKE = true, CanRANGE = true, CanNRANGE = true, SupportDateSearchConstant = false, SupportUserSearchConstant = false });
			FieldMap.Add(ar.coe(15242), new MxFieldInfo(ar.coe(15242)) { CanEQ = true, CanNEQ = true, CanLIKE = true, CanNLIKE = true, CanRANGE = true, CanNRANGE = true, SupportDateSearchConstant = false, SupportUserSearchConstant = false });
			FieldMap.Add(ar.coe(26329), new MxFieldInfo(ar.coe(53277)) { CanEQ = true, CanNEQ = true, CanLIKE = true, CanNLIKE = true, CanRANGE = true, CanNRANGE = true, SupportDateSearchConstant = false, SupportUserSearchConstant = false });
			FieldMap.Add(ar.coe(26292), new MxFieldInfo(ar.coe(53290)) { CanEQ = true, CanNEQ = true, CanLIKE = true, CanNLIKE = true, CanRANGE = true, CanNRANGE = true, SupportDateSearchConstant = false, SupportUserSearchConstant = false });
			FieldMap.Add(ar.coe(26127), new MxFieldInfo(ar.coe(53303)) { CanEQ = true, CanNEQ = true, CanLIKE = true, CanNLIKE = true, CanRANGE = true, CanNRANGE = true, SupportDateSearchConstant = false, SupportUserSearchConstant = false });
			FieldMap.Add(ar.coe(24115), new MxFieldInfo(ar.coe(24115)) { CanEQ = true, CanNEQ = true, CanLIKE = true, CanNLIKE = true, CanRANGE = true, CanNRANGE = true, SupportDateSearchConstant = false, SupportUserSearchConstant = false });
			FieldMap.Add(ar.coe(5576), new MxFieldInfo(ar.coe(5576)) { CanEQ = true, CanNEQ = true, CanLIKE = true, CanNLIKE = true, CanRANGE = true, CanNRANGE = true, SupportDateSearchConstant = false, SupportUserSearchConstant = false });
			// One of the two entries that accept date search constants; the other comes three
			// entries later.
			FieldMap.Add(ar.coe(51237), new MxFieldInfo(ar.coe(55236)) { CanEQ = true, CanNEQ = true, CanLIKE = true, CanNLIKE = true, CanRANGE = true, CanNRANGE = true, SupportDateSearchConstant = true, SupportUserSearchConstant = false });
			FieldMap.Add(ar.coe(70461), new MxFieldInfo(ar.coe(8232)) { CanEQ = true, CanNEQ = true, CanLIKE = true, CanNLIKE = true, CanRANGE = true, CanNRANGE = true, SupportDateSearchConstant = false, SupportUserSearchConstant = true });
			FieldMap.Add(ar.coe(25826), new MxFieldInfo(ar.coe(55276)) { CanEQ = true, CanNEQ = true, CanLIKE = true, CanNLIKE = true, CanRANGE = true, CanNRANGE = true, SupportDateSearchConstant = false, SupportUserSearchConstant = true });
			FieldMap.Add(ar.coe(25930), new MxFieldInfo(ar.coe(55253)) { CanEQ = true, CanNEQ = true, CanLIKE = true, CanNLIKE = true, CanRANGE = true, CanNRANGE = true, SupportDateSearchConstant = true, SupportUserSearchConstant = false });
			FieldMap.Add(ar.coe(30946), new MxFieldInfo(ar.coe(55129)) { CanEQ = true, CanNEQ = true, CanLIKE = true, CanNLIKE = true, CanRANGE = true, CanNRANGE = true, SupportDateSearchConstant = false, SupportUserSearchConstant = false });
			FieldMap.Add(ar.coe(30888), new MxFieldInfo(ar.coe(55142)) { CanEQ = true, CanNEQ = true, CanLIKE = true, CanNLIKE = true, CanRANGE = true, CanNRANGE = true, SupportDateSearchConstant = false, SupportUserSearchConstant = false });
			// Built without the two constant flags, so they keep MxFieldInfo's defaults; this
			// field refuses NEQ and NLIKE.
			FieldMap.Add(ar.coe(72803), new MxFieldInfo(ar.coe(72803)) { CanEQ = true, CanNEQ = false, CanLIKE = true, CanNLIKE = false, CanRANGE = true, CanNRANGE = true });

			// List-type fields are registered through SetRlistFieldInfo, so they accept only EQ
			// and NEQ.
			SetRlistFieldInfo(ar.coe(67320));
			SetRlistFieldInfo(ar.coe(67217));
			SetRlistFieldInfo(ar.coe(32485));
			SetRlistFieldInfo(ar.coe(70348));
			SetRlistFieldInfo(ar.coe(70363));
			SetRlistFieldInfo(ar.coe(70375));
			SetRlistFieldInfo(ar.coe(97005));
			SetRlistFieldInfo(ar.coe(70392));
			SetRlistFieldInfo(ar.coe(97019));

			// Clears the partner data each time field info is set up.
			m_sPartnerClientID = null;
			m_iPartnerContactNumber = 0;
		}

		/// <summary>
		/// For list type filters including Click on Individual lists, Favourites list (FAVL), Recent History (RAVL).
		/// </summary>
		protected override void DoListFilter(ArrayList pList)
		{
			// Fills m_incList from the list items; no filter is written to maAccessObj. Items that
			// fail to parse as an MxKey, or are for none of the four accepted object kinds, are
			// dropped silently, so an empty or all-invalid list leaves a zero-length table.
			int count;
			int fieldValue1;
			MxKey key;
			// Holds the normalised key strings seen so far, so each entity enters the table once.
			HashSet<string> incListItems = new HashSet<string>();

			//Add FAVL/RAVL entries to m_incList
			ArrayList validItems = new ArrayList();
			foreach (string item in pList)
			{
				try
				{
					//Once we set the item in the list to upper invariant case, we treat them in the same way as user selected from our list
					key = new MxKey(item);
					// Keys for any of the four object kinds are rewritten to the first kind with
					// an upper-cased value, so two items for the same value that differ only in
					// kind or letter case give the same string and the second is skipped.
					if (key.IsForObject(ar.coe(19318)) || key.IsForObject(ar.coe(17532)) || key.IsForObject(ar.coe(17420)) || key.IsForObject(ar.coe(17412)))
					{
						key.ObjectName = ar.coe(19318);
						key.Value = key.Value.ToUpperInvariant();
						if (incListItems.Contains(key.ToString()))
							continue;
						incListItems.Add(key.ToString());
						validItems.Add(key.ToString());
					}
				}
				catch (Exception)
				{
				}
			}
			// Each accepted key gets 13 * 2 = 26 bytes; three keys make 78.
			count = validItems.Count * 13 * 2;
			m_incList = new byte[count];
			for (int i = 0; i < count; i++)
			{
				m_incList[i] = 0;
			}
			IEnumerator enumerator = validItems.GetEnumerator();
			if (enumerator.MoveNext())
			{
				// row_index points at the last byte of the current 26-byte record, 25 for the
				// first and 51 for the second; the record starts at row_index - 25.
				int row_index = 25;
				do
				{
					key = new MxKey(enumerator.Current.ToString());
					int col_index = 0;
					// Copies Value1 one character per byte, keeping only the low 8 bits of each
					// char. The check after the increment stops at 24 characters, so bytes 24 and
					// 25 stay free for Value2 and a longer Value1 is cut.
					while (col_index < key.Value1.ToString().Length)
					{
						byte chValue = (byte)key.Value1.ToString()[col_index];
						m_incList[(col_index + row_index - 25)] = chValue;
						++col_index;
						if (col_index >= (13 - 1) * 2)
							break;
					}
					// Value2 is stored low byte first: 300 gives 300 / 256 = 1 and 300 % 256 = 44,
					// so byte 24 gets 44 and byte 25 gets 1. A Value2 of 65536 or more, or below
					// zero, makes Convert.ToByte throw OverflowException; a non-numeric one makes
					// Convert.ToInt32 throw. Unlike the first loop, nothing here catches these.
					fieldValue1 = Convert.ToInt32(key.Value2);
					byte fieldValue2 = Convert.ToByte(fieldValue1 / 256);
					byte fieldValue3 = Convert.ToByte(fieldValue1 % 256);
					m_incList[row_index - 1] = (byte)fieldValue3;
					m_incList[row_index] = (byte)fieldValue2;
					// Each key parsed for the table is disposed once its record is written.
					if (key != null)
						((IDisposable)key).Dispose();
					row_index += 26;
				} while (enumerator.MoveNext());
			}
		}

		//Exception handling by calling method
		protected override void DoFlistFilter(string sFavoriteListKeyValue)
		{
			// An empty value throws MxKeyTypeException, and so does a key for any other object
			// kind.
			if (0 >= sFavoriteListKeyValue.Length)
			{
				throw new MxKeyTypeException(sFavoriteListKeyValue);
			}
			MxKey flistKey = new MxKey(sFavoriteListKeyValue);
			if (!flistKey.IsForObject(ar.coe(96707)))
			{
				throw new MxKeyTypeException(sFavoriteListKeyValue);
			}
			// The key's Value must be an integer string, or Convert.ToInt32 throws
			// FormatException; the key is disposed only after the value is read.
			int keyInt = Convert.ToInt32(flistKey.Value);
			if (flistKey != null)
				((IDisposable)flistKey).Dispose();
			m_incListLength = keyInt;
		}

		protected override void DoStartFilter(int iType)
		{
			// iType 1 opens an AND group; any other value opens an OR group. Each call needs a
			// matching DoEndFilter.
			maAccessObj.BeginSelectFilter((1 == iType) ? true : false);
		}

		protected override void DoEndFilter()
		{
			// Closes the group opened by DoStartFilter.
			maAccessObj.EndSelectFilter();
		}

		/// <summary>
		/// Picks one filter shape by comparing sFriendlyField with a series of fixed names.
		/// CompareTo is case-sensitive and culture-aware, so a name differing only in case falls
		/// through to the generic LIKE at the end. DoEqualFilter also ends here for fields it does
		/// not handle itself.
		/// </summary>
		protected override void DoLikeFilter(string sFriendlyField, string sField, string sSearch, bool bNeg)
		{
			if (0 == sFriendlyField.CompareTo(ar.coe(70285)))
			{
				// The search is upper-cased and matched against four fixed values, each standing
				// for one or more fixed values of the same column; a search matching none of the
				// four adds no filter at all.
				string sUpperSearch = sSearch.ToUpperInvariant();
				if (0 == sUpperSearch.CompareTo(ar.coe(70297)))
				{
					// The group itself and each of its three LIKE conditions receive bNeg.
					maAccessObj.BeginSelectFilter(bNeg);
					maAccessObj.SetFilterLike(ar.coe(52456), ar.coe(17504), bNeg, false);
					maAccessObj.SetFilterLike(ar.coe(52456), ar.coe(32361), bNeg, false);
					maAccessObj.SetFilterLike(ar.coe(52456), ar.coe(32364), bNeg, false);
					maAccessObj.EndSelectFilter();
				}
				else if (0 == sUpperSearch.CompareTo(ar.coe(70304)))
				{
					maAccessObj.SetFilterLike(ar.coe(52456), ar.coe(17502), bNeg, false);
				}
				else if (0 == sUpperSearch.CompareTo(ar.coe(70312)))
				{
					maAccessObj.SetFilterLike(ar.coe(52456), ar.coe(17504), bNeg, false);
				}
				else if (0 == sUpperSearch.CompareTo(ar.coe(70323)))
				{
					maAccessObj.BeginSelectFilter(bNeg);
					maAccessObj.SetFilterLike(ar.coe(52456), ar.coe(32361), bNeg, false);
					maAccessObj.SetFilterLike(ar.coe(52456), ar.coe(32364), bNeg, false);
					maAccessObj.EndSelectFilter();
				}
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(82673)))
			{
				// AND group: the text must match one column, and inside a nested OR group another
				// column must hold one of three fixed values; the inner group is closed before the
				// outer.
				maAccessObj.BeginSelectFilter(true);
				maAccessObj.SetFilterLike(ar.coe(2801), sSearch, bNeg, false);
				maAccessObj.BeginSelectFilter(false);
				maAccessObj.SetFilterLike(ar.coe(52456), ar.coe(17504), bNeg, false);
				maAccessObj.SetFilterLike(ar.coe(52456), ar.coe(32361), bNeg, false);
				maAccessObj.SetFilterLike(ar.coe(52456), ar.coe(32364), bNeg, false);
				maAccessObj.EndSelectFilter();
				maAccessObj.EndSelectFilter();
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(70331)))
			{
				// A search that is exactly the fixed string the phone branches below move between
				// the ends of a value (the affix) selects a Lead_Status no row has. The sub filter
				// gets !bNeg where sibling branches pass bNeg. Any other search is an exact LIKE
				// on the column.
				if (sSearch == ar.coe(53245))
				{
					maAccessObj.SubFilterStart(true, !bNeg);
					maAccessObj.Lead_Status = 99999; //Some invalid value that brings no match.
					maAccessObj.SubFilterEnd();
				}
				else
				{
					maAccessObj.SetFilterLike(ar.coe(2801), sSearch, bNeg, true);
				}
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(70215)))
			{
				// Convert.ToInt32 throws FormatException when the search is not an integer, which
				// happens after SubFilterStart has run.
				maAccessObj.SubFilterStart(true, bNeg);
				maAccessObj.Contact_Number = Convert.ToInt32(sSearch);
				maAccessObj.SubFilterEnd();
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(70229)))
			{
				maAccessObj.SubFilterStart(true, bNeg);
				maAccessObj.Lead_Status = Convert.ToInt32(sSearch);
				maAccessObj.SubFilterEnd();
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(70461)) || 0 == sFriendlyField.CompareTo(ar.coe(94631)) ||
					 0 == sFriendlyField.CompareTo(ar.coe(52540)))
			{
				// For these three fields the search is an MxKey string, and only a key for the
				// accepted object kind contributes its Value. A parse failure is swallowed, so a
				// failure and a key of another kind both leave sKeyValue empty. The filter then
				// uses a fixed fallback value, the same one other branches use for empty or
				// unusable searches.
				string sKeyValue = "";
				try
				{
					MxKey key = new MxKey(sSearch);
					if (key.IsForObject(ar.coe(23504)))
						sKeyValue = key.Value;
				}
				catch (Exception)
				{
				}
				if (0 < sKeyValue.Length)
					maAccessObj.SetFilterLike(sField, sKeyValue, bNeg, true);
				else
					maAccessObj.SetFilterLike(sField, ar.coe(70058), bNeg, true);
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(72774)))
			{
				// A comma at index 1 or later splits the search into number and area. IndexOf
				// returns -1 when there is no comma, and a leading comma (index 0) also takes this
				// branch, so ",45" is searched as a number with no area.
				int nCommaIndex = sSearch.IndexOf(',');
				if (0 >= nCommaIndex)
				{
					// The search is converted through GetPhoneSearchItem; if nothing remains, a
					// fixed fallback value is searched. Otherwise the affix changes ends: input
					// ending in it gets it at the start of the converted value, and input starting
					// with it gets it at the end.
					string searchValue = GetPhoneSearchItem(sSearch);
					if (0 == searchValue.Length)
					{
						searchValue = ar.coe(70240);
					}
					else
					{
						if (sSearch.EndsWith(ar.coe(53245)))
							searchValue = ar.coe(53245) + searchValue;
						if (sSearch.StartsWith(ar.coe(53245)))
							searchValue = searchValue + ar.coe(53245);
					}
					// The converted value may match any of the four phone columns.
					maAccessObj.BeginSelectFilter(false);
					maAccessObj.SetFilterLike(ar.coe(70148), searchValue, bNeg, false);
					maAccessObj.SetFilterLike(ar.coe(70164), searchValue, bNeg, false);
					maAccessObj.SetFilterLike(ar.coe(70180), searchValue, bNeg, false);
					maAccessObj.SetFilterLike(ar.coe(70196), searchValue, bNeg, false);
					maAccessObj.EndSelectFilter();
				}
				else
				{
					// Everything after the first comma is the area and everything before it the
					// number: "123,45" gives sArea "45" and sSearch "123". The outer OR group
					// holds one AND group per phone column. Each requires the number to match that
					// column and its area column to be either sArea or empty, and every condition
					// passes false for negation.
					string sArea = sSearch.Substring(nCommaIndex + 1);
					sSearch = sSearch.Substring(0, nCommaIndex);
					string sCompare = GetPhoneSearchItem(sSearch);
					if (sSearch.EndsWith(ar.coe(53245)))
						sCompare = ar.coe(53245) + sCompare;
					if (sSearch.StartsWith(ar.coe(53245)))
						sCompare = sCompare + ar.coe(53245);
					maAccessObj.BeginSelectFilter(false);//or
					maAccessObj.BeginSelectFilter(true);//and
					maAccessObj.SetFilterLike(ar.coe(70148), sCompare, false, false);
					maAccessObj.BeginSelectFilter(false);
					maAccessObj.SetFilterLike(ar.coe(53409), sArea, false, false);
					maAccessObj.SetFilterLike(ar.coe(53409), "", false, false);
					maAccessObj.EndSelectFilter();
					maAccessObj.EndSelectFilter();
					maAccessObj.BeginSelectFilter(true);//and
					maAccessObj.SetFilterLike(ar.coe(70164), sCompare, false, false);
					maAccessObj.BeginSelectFilter(false);
					maAccessObj.SetFilterLike(ar.coe(53427), sArea, false, false);
					maAccessObj.SetFilterLike(ar.coe(53427), "", false, false);
					maAccessObj.EndSelectFilter();
					maAccessObj.EndSelectFilter();
					maAccessObj.BeginSelectFilter(true);//and
					maAccessObj.SetFilterLike(ar.coe(70180), sCompare, false, false);
					maAccessObj.BeginSelectFilter(false);
					maAccessObj.SetFilterLike(ar.coe(53317), sArea, false, false);
					maAccessObj.SetFilterLike(ar.coe(53317), "", false, false);
					maAccessObj.EndSelectFilter();
					maAccessObj.EndSelectFilter();
					maAccessObj.BeginSelectFilter(true);//and
					maAccessObj.SetFilterLike(ar.coe(70196), sCompare, false, false);
					maAccessObj.BeginSelectFilter(false);
					maAccessObj.SetFilterLike(ar.coe(53335), sArea, false, false);
					maAccessObj.SetFilterLike(ar.coe(53335), "", false, false);
					maAccessObj.EndSelectFilter();
					maAccessObj.EndSelectFilter();
					maAccessObj.EndSelectFilter();
				}
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(70084)) || 0 == sFriendlyField.CompareTo(ar.coe(70091)) ||
					 0 == sFriendlyField.CompareTo(ar.coe(70098)) || 0 == sFriendlyField.CompareTo(ar.coe(70105)))
			{
				// One of four single-column phone fields; the column name is a fixed prefix joined
				// to sField, and the value gets the same conversion and affix swap as above.
				string sCompare = GetPhoneSearchItem(sSearch);
				if (sSearch.EndsWith(ar.coe(53245)))
					sCompare = ar.coe(53245) + sCompare;
				if (sSearch.StartsWith(ar.coe(53245)))
					sCompare = sCompare + ar.coe(53245);
				maAccessObj.SetFilterLike(ar.coe(70049) + sField, sCompare, bNeg, false);
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(70112)))
			{
				// The three detail type ids form one group, with bNeg passed both to the group and
				// to each condition. The single-id branches that follow search one id each, and
				// 58851 has its own branch.
				maAccessObj.BeginSelectFilter(bNeg);
				maAccessObj.SetDetailLike(58850, sSearch, bNeg);
				maAccessObj.SetDetailLike(58852, sSearch, bNeg);
				maAccessObj.SetDetailLike(58853, sSearch, bNeg);
				maAccessObj.EndSelectFilter();
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(70127)))
			{
				maAccessObj.SetDetailLike(58850, sSearch, bNeg);
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(70141)))
			{
				maAccessObj.SetDetailLike(58852, sSearch, bNeg);
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(70027)))
			{
				maAccessObj.SetDetailLike(58853, sSearch, bNeg);
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(70041)))
			{
				maAccessObj.SetDetailLike(58851, sSearch, bNeg);
			}
			else
			{
				// Any other field gets a plain LIKE on its own column.
				maAccessObj.SetFilterLike(sField, sSearch, bNeg, false);
			}
		}

		/// <summary>
		/// Equality search. Most branches first offer the search to a no-value helper,
		/// SetUdfFieldNoValue, SetBasicFieldNoValue or SetBasicUdfFieldNoValue. The helper writes
		/// its own filter and returns true only for the no-value code, and the normal filter is
		/// added only when it returns false. Fields not handled here go on to DoLikeFilter.
		/// </summary>
		protected override void DoEqualFilter(string sFriendlyField, string sField, string sSearch, bool bNeg)
		{
			if (0 == sFriendlyField.CompareTo(ar.coe(70112)))
			{
				if (!SetUdfFieldNoValue(58850, 3, sSearch, bNeg))
				{
					maAccessObj.BeginSelectFilter(bNeg);
					maAccessObj.SetDetailLike(58850, sSearch, bNeg);
					maAccessObj.SetDetailLike(58852, sSearch, bNeg);
					maAccessObj.SetDetailLike(58853, sSearch, bNeg);
					maAccessObj.EndSelectFilter();
				}
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(70127)))
			{
				if (!SetUdfFieldNoValue(58850, 3, sSearch, bNeg))
					maAccessObj.SetDetailLike(58850, sSearch, bNeg);
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(70141)))
			{
				if (!SetUdfFieldNoValue(58852, 3, sSearch, bNeg))
					maAccessObj.SetDetailLike(58852, sSearch, bNeg);
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(70027)))
			{
				if (!SetUdfFieldNoValue(58853, 3, sSearch, bNeg))
					maAccessObj.SetDetailLike(58853, sSearch, bNeg);
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(70041)))
			{
				// Unlike its siblings, this id uses SetDetailIn with data type 3 instead of
				// SetDetailLike.
				if (!SetUdfFieldNoValue(58851, 3, sSearch, bNeg))
					maAccessObj.SetDetailIn(58851, 3, sSearch, bNeg);
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(69954)))
			{
				if (!SetBasicUdfFieldNoValue(sField, sSearch, bNeg))
				{
					// The search is turned into a territory id and matched as a range whose two
					// ends are that id.
					int territoryId = Territory.ConvertToTerritoryId(sSearch);
					maAccessObj.SetFilterRange(sField, territoryId, territoryId, bNeg, false);
				}
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(69964)))
			{
				// The no-value check uses a fixed column, not sField; the value must be an integer
				// or Convert.ToInt32 throws FormatException.
				if (!SetBasicUdfFieldNoValue(ar.coe(69980), sSearch, bNeg))
				{
					int searchValue = Convert.ToInt32(sSearch);
					maAccessObj.SetFilterRange(sField, searchValue, searchValue, bNeg, false);
				}
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(52525)))
			{
				// Two fixed upper-cased searches map straight to fixed id strings, and anything
				// else is looked up by name with GetTableItemIds. An empty result becomes a fixed
				// fallback, so SetDetailIn never gets an empty list. The lookup runs before the
				// no-value check, even when the search is the no-value code.
				string itemIds;
				if (sSearch.ToUpperInvariant() == ar.coe(69997))
					itemIds = ar.coe(52522);
				else if (sSearch.ToUpperInvariant() == ar.coe(70005))
					itemIds = ar.coe(17504);
				else
					itemIds = GetTableItemIds(60030, sSearch);
				if (0 == itemIds.Length)
					itemIds = ar.coe(69888);
				if (!SetUdfFieldNoValue(60030, 0, sSearch, bNeg))
					maAccessObj.SetDetailIn(60030, 0, itemIds, bNeg);
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(69893)) || 0 == sFriendlyField.CompareTo(ar.coe(52534)))
			{
				// For the second name the search is a key string, and its Value, upper-cased, is
				// searched; an empty search or one equal to the affix becomes "".
				if (0 == sFriendlyField.CompareTo(ar.coe(52534)))
				{
					if (!string.IsNullOrEmpty(sSearch) && !(sSearch == ar.coe(53245)))
					{
						MxKey key = new MxKey(sSearch);
						sSearch = key.Value.ToString().ToUpper();
					}
					else
					{
						sSearch = "";
					}
				}

				// Without negation, a non-empty search needs the column to match and Private to be
				// 1, and an empty one needs Private 0. With negation, an OR group holds two
				// alternatives: Private is 1 when the trimmed search is blank and 0 otherwise, or
				// an AND group where the column does not match and Private is 1.
				if (!SetBasicFieldNoValue(ar.coe(55108), 3, sSearch, bNeg))
				{
					if (!bNeg)
					{
						if (0 < sSearch.Length)
						{
							maAccessObj.BeginSelectFilter(true);
							maAccessObj.SetFilterLike(ar.coe(55108), sSearch, false, true);
							maAccessObj.Private = 1;
							maAccessObj.EndSelectFilter();
						}
						else
						{
							maAccessObj.Private = 0;
						}
					}
					else
					{
						maAccessObj.BeginSelectFilter(false);//or
						maAccessObj.Private = (0 == sSearch.Trim().Length ? 1 : 0);
						maAccessObj.BeginSelectFilter(true);
						maAccessObj.SetFilterLike(ar.coe(55108), sSearch, true, true);
						maAccessObj.Private = 1;
						maAccessObj.EndSelectFilter();
						maAccessObj.EndSelectFilter();
					}
				}
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(69905)) || 0 == sFriendlyField.CompareTo(ar.coe(52432)))
			{
				if (0 == sFriendlyField.CompareTo(ar.coe(52432)))
				{
					if (!string.IsNullOrEmpty(sSearch) && !(sSearch == ar.coe(53245)))
					{
						MxKey key = new MxKey(sSearch);
						sSearch = key.Value.ToString().ToUpper();
					}
					else
					{
						sSearch = "";
					}
				}

				// Same shape as the branch above, with ReadPriv and another column in place of
				// Private.
				if (!SetBasicFieldNoValue(ar.coe(55117), 3, sSearch, bNeg))
				{
					if (!bNeg)
					{
						if (0 < sSearch.Length)
						{
							maAccessObj.BeginSelectFilter(true);
							maAccessObj.SetFilterLike(ar.coe(55117), sSearch, false, true);
							maAccessObj.ReadPriv = 1;
							maAccessObj.EndSelectFilter();
						}
						else
						{
							maAccessObj.ReadPriv = 0;
						}
					}
					else
					{
						maAccessObj.BeginSelectFilter(false);//or
						maAccessObj.ReadPriv = (0 == sSearch.Trim().Length ? 1 : 0);
						maAccessObj.BeginSelectFilter(true);
						maAccessObj.SetFilterLike(ar.coe(55117), sSearch, true, true);
						maAccessObj.ReadPriv = 1;
						maAccessObj.EndSelectFilter();
						maAccessObj.EndSelectFilter();
					}
				}
				else
				{
					// Unlike the Private branch, ReadPriv is also set to 0 after the no-value
					// filter has been written.
					maAccessObj.ReadPriv = 0;
				}
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(69922)))
			{
				// A non-empty search is matched exactly on a fixed column, and an empty one falls
				// back to the fixed value on sField; the next two branches follow this pattern
				// with other columns.
				if (0 < sSearch.Length)
					maAccessObj.SetFilterLike(ar.coe(8232), sSearch, bNeg, true);
				else
					maAccessObj.SetFilterLike(sField, ar.coe(70058), bNeg, true);
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(96932)))
			{
				if (0 < sSearch.Length)
					maAccessObj.SetFilterLike(ar.coe(55265), sSearch, bNeg, true);
				else
					maAccessObj.SetFilterLike(sField, ar.coe(70058), bNeg, true);
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(96946)))
			{
				if (0 < sSearch.Length)
					maAccessObj.SetFilterLike(ar.coe(55276), sSearch, bNeg, true);
				else
					maAccessObj.SetFilterLike(sField, ar.coe(70058), bNeg, true);
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(69943)))
			{
				// The key is parsed outside any try block, so an exception from MxKey reaches the
				// caller. A key for one of the four accepted kinds contributes Value1 to a LIKE on
				// a fixed column; any other key gets the fallback value.
				MxKey key = new MxKey(sSearch);
				if (!key.IsForObject(ar.coe(19318)) && !key.IsForObject(ar.coe(17532)) &&
					!key.IsForObject(ar.coe(17420)) && !key.IsForObject(ar.coe(17412)))
				{
					maAccessObj.SetFilterLike(sField, ar.coe(70058), bNeg, true);
				}
				else
				{
					maAccessObj.SetFilterLike(ar.coe(53495), key.Value1, bNeg, false);
				}
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(69830)))
			{
				// An empty search sets Reports_To_Contact_Number to 0, and a no-value search is
				// handled by the helper. A contact key must match both its client id, upper-cased,
				// and its contact number; any other non-empty search sets the fixed number 874.
				if (0 < sSearch.Length)
				{
					if (SetBasicFieldNoValue(ar.coe(53495), 3, sSearch, bNeg))
						return;

					if (AbEntry.IsContactKey(sSearch))
					{
						MxKey newKey = new MxKey(sSearch);
						maAccessObj.BeginSelectFilter(true);
						maAccessObj.Client_Id = newKey.Value1.ToString().ToUpper();
						maAccessObj.Reports_To_Contact_Number = Convert.ToInt32(newKey.Value2);
						maAccessObj.EndSelectFilter();
					}
					else
					{
						maAccessObj.Reports_To_Contact_Number = 874;
					}
				}
				else
				{
					maAccessObj.Reports_To_Contact_Number = 0;
				}
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(66998)) || 0 == sFriendlyField.CompareTo(ar.coe(66881)))
			{
				// isRegLocation is true only for the second of the two names; it adds the contact
				// number both to the link lookup and to each match.
				bool isRegLocation = (0 == sFriendlyField.CompareTo(ar.coe(66881))) ? true : false;
				// The no-value check and the key-kind check both return early, before any OppLink
				// object is created.
				if (SetBasicFieldNoValue(ar.coe(53495), 3, sSearch, bNeg))
					return;

				MxKey key = new MxKey(sSearch);
				if (!key.IsForObject(ar.coe(19318)) && !key.IsForObject(ar.coe(17532)) &&
					!key.IsForObject(ar.coe(17420)) && !key.IsForObject(ar.coe(17412)))
				{
					return;
				}
				// Link rows are read through an IOppLink created from maHost with this login
				// string; Type 23 and Step_Id 0 are set before Select, and the as-cast gives null
				// if the host returns another type.
				IOppLink oppLink = maHost.CreateObject(ar.coe(82891), loginString) as IOppLink;
				oppLink.Clear();
				oppLink.Client_Id = key.Value1;
				if (isRegLocation)
				{
					oppLink.Contact_Number = Convert.ToInt32(key.Value2);
				}
				oppLink.Type = 23;
				oppLink.Step_Id = 0;
				if (oppLink.Select(0))
				{
					// Each link row adds one AND group to the OR group: Opp_Id as client id, plus
					// Opp_Number as contact number for a location. The account then matches any
					// linked row.
					maAccessObj.BeginSelectFilter(false);//or
					do
					{
						maAccessObj.BeginSelectFilter(true);//and
						maAccessObj.Client_Id = oppLink.Opp_Id;
						if (isRegLocation)
						{
							maAccessObj.Contact_Number = oppLink.Opp_Number;
						}
						maAccessObj.EndSelectFilter();
					} while (oppLink.GetNext());

					maAccessObj.EndSelectFilter();
					oppLink.EndSelect();
				}
				else
				{
					// When Select finds nothing, the do loop still runs its body once, adding a
					// condition with an empty client id and contact number -1 inside the OR group.
					maAccessObj.BeginSelectFilter(false);//or
					do
					{
						maAccessObj.BeginSelectFilter(true);//and
						maAccessObj.Client_Id = "";
						maAccessObj.Contact_Number = -1;
						maAccessObj.EndSelectFilter();
					} while (oppLink.GetNext());

					maAccessObj.EndSelectFilter();
					oppLink.EndSelect();
				}

				// ReleaseComObject runs on both paths, after EndSelect.
				ReleaseComObject(oppLink);
			}
			else if (0 == string.Compare(sSearch, MxSearchString.NoValueAssignedCode, true))
			{
				if (0 == sFriendlyField.CompareTo(ar.coe(82673)))
				{
					// AND group: the column has no value, and another column holds one of the
					// three fixed values. The helper's result is not checked because the search is
					// already known to be the code.
					maAccessObj.BeginSelectFilter(true);
					SetBasicFieldNoValue(ar.coe(2801), 3, sSearch, bNeg);
					maAccessObj.BeginSelectFilter(false);
					maAccessObj.SetFilterLike(ar.coe(52456), ar.coe(17504), bNeg, false);
					maAccessObj.SetFilterLike(ar.coe(52456), ar.coe(32361), bNeg, false);
					maAccessObj.SetFilterLike(ar.coe(52456), ar.coe(32364), bNeg, false);
					maAccessObj.EndSelectFilter();
					maAccessObj.EndSelectFilter();
				}
				else if (0 == sFriendlyField.CompareTo(ar.coe(70331)))
				{
					// When negated, an OR group with two fixed values is opened first, and the AND
					// group below becomes its third alternative. The OR group is closed after it
					// only in the negated case, which keeps the pairs balanced.
					if (bNeg)
					{
						maAccessObj.BeginSelectFilter(false);
						maAccessObj.SetFilterLike(ar.coe(52456), ar.coe(17502), bNeg, false);
						maAccessObj.SetFilterLike(ar.coe(52456), ar.coe(32361), bNeg, false);
					}
					maAccessObj.BeginSelectFilter(true);
					SetBasicFieldNoValue(ar.coe(55189), 3, sSearch, bNeg);
					maAccessObj.SetFilterLike(ar.coe(52456), ar.coe(17504), bNeg, false);
					maAccessObj.EndSelectFilter();
					if (bNeg)
					{
						maAccessObj.EndSelectFilter();
					}
				}
				else if (0 == string.Compare(sField, ar.coe(9268)) || 0 == string.Compare(sField, ar.coe(15299)) ||
						 0 == string.Compare(sField, ar.coe(24336)) || 0 == string.Compare(sField, ar.coe(14931)) ||
						 0 == string.Compare(sField, ar.coe(55174)) || 0 == string.Compare(sField, ar.coe(24259)))
				{
					// These six columns test for no value with an exact LIKE on an empty string.
					// The two date columns below go through the helper as type 1, the next
					// friendly field uses the empty exact LIKE, and every other field goes through
					// the helper as type 3.
					maAccessObj.SetFilterLike(sField, "", bNeg, true);
				}
				else if (0 == string.Compare(sField, ar.coe(55253)) || 0 == string.Compare(sField, ar.coe(55236)))
				{
					SetBasicFieldNoValue(sField, 1, sSearch, bNeg);
				}
				else if (0 == sFriendlyField.CompareTo(ar.coe(70461)))
				{
					maAccessObj.SetFilterLike(sField, "", bNeg, true);
				}
				else
				{
					SetBasicFieldNoValue(sField, 3, sSearch, bNeg);
				}
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(70331)))
			{
				// For this field, a normal equality search is an exact EQ on a fixed column rather
				// than the LIKE it would get in DoLikeFilter.
				maAccessObj.SetFilterEQ(ar.coe(2801), sSearch, bNeg, true);
			}
			else
			{
				// Fields with no equality handling of their own are searched as LIKE.
				DoLikeFilter(sFriendlyField, sField, sSearch, bNeg);
			}
		}

		/// <summary>
		/// Note search: turns owner and creator keys into plain values, converts the end date,
		/// decides the attachment flag and passes it all with the note text to SetNoteFilter4. A
		/// null owner, creator, end date or mode throws NullReferenceException at its .Length.
		/// </summary>
		protected override void DoWnoteFilter(string sNoteText, string sStartDate, string sEndDate, string sTypes, string sCreator, string sOwner, string sCategory, string sMode, bool bNeg)
		{
			string category = null;
			// category stays null when the input is empty. A fixed name, compared ignoring case,
			// becomes "", and any other value has one fixed substring replaced by another.
			if (0 != string.Compare(sCategory, "", false))
			{
				if (0 == string.Compare(sCategory, ar.coe(52583), true))
					category = "";
				else
					category = sCategory.Replace(ar.coe(30096), ar.coe(52602));
			}

			// searchType stays -1 when no owner is given. A fixed owner name, compared
			// upper-cased, gives 0 with an empty owner. Any other owner gives 1 with the owner
			// key's Value, or a fixed fallback when the key does not parse.
			int searchType = -1;
			string sqlOwner = "";
			string sqlCreator = "";
			if (0 < sOwner.Length)
			{
				if (0 == sOwner.ToUpperInvariant().CompareTo(ar.coe(25247)))
				{
					searchType = 0;
					sqlOwner = "";
				}
				else
				{
					searchType = 1;
					try
					{
						MxKey key = new MxKey(sOwner);
						sqlOwner = key.Value;
					}
					catch (Exception)
					{
						sqlOwner = ar.coe(52605);
					}
				}
			}

			// The creator is read the same way but does not change searchType.
			if (0 < sCreator.Length)
			{
				try
				{
					MxKey key = new MxKey(sCreator);
					sqlCreator = key.Value;
				}
				catch (Exception)
				{
					sqlCreator = ar.coe(52605);
				}
			}

			// Only the end date goes through MxDateTime.ToSearchString; the start date is passed
			// on as given.
			string endDate = sEndDate;
			if (0 < sEndDate.Length)
			{
				endDate = MxDateTime.ToSearchString(sEndDate);
			}

			// The attachment flag needs a mode containing a fixed token, checked upper-cased, and
			// note text that is not blank after trimming.
			bool boolWithAttachment = false;
			if (0 < sMode.Length && -1 < sMode.ToUpper().IndexOf(ar.coe(52490)))
			{
				if (0 < sNoteText.Trim().Length)
					boolWithAttachment = true;
			}
			string wildChar = ar.coe(53245);

			// The note text is wrapped in the affix on both sides, so an empty note text becomes
			// the affix twice.
			maAccessObj.SetNoteFilter4(sStartDate, endDate, sTypes, wildChar + sNoteText + wildChar, sqlCreator, sqlOwner, searchType, category, false, boolWithAttachment, bNeg);
		}

		/// <summary>
		/// Document search; owner, creator and end date are read as in DoWnoteFilter.
		/// </summary>
		protected override void DoWdocFilter(string sDocText, string sStartDate, string sEndDate, string sDocName, string sMinimumSize, string sCreator, string sOwner, string sCategory, bool bNeg)
		{
			string sqlOwner = "";
			string sqlCreator = "";
			string endDate = null;
			string docName = null;
			int searchType = -1;

			if (0 < sOwner.Length)
			{
				if (0 == sOwner.ToUpperInvariant().CompareTo(ar.coe(25247)))
				{
					searchType = 0;
					sqlOwner = "";
				}
				else
				{
					searchType = 1;
					try
					{
						MxKey key = new MxKey(sOwner);
						sqlOwner = key.Value;
					}
					catch (Exception)
					{
						sqlOwner = ar.coe(52605);
					}
				}
			}

			if (0 < sCreator.Length)
			{
				try
				{
					MxKey key = new MxKey(sCreator);
					sqlCreator = key.Value;
				}
				catch (Exception)
				{
					sqlCreator = ar.coe(52605);
				}
			}

			endDate = sEndDate;
			if (0 < sEndDate.Length)
			{
				endDate = MxDateTime.ToSearchString(sEndDate);
			}

			// A non-empty document name loses trailing characters from a fixed set and gets the
			// affix appended; an empty name is passed unchanged.
			docName = sDocName;
			if (0 < sDocName.Length)
			{
				docName = sDocName.TrimEnd(ar.coe(83097).ToCharArray()) + ar.coe(53245);
			}

			// The minimum size is multiplied by 1024: "10" gives 10240. Any parse failure,
			// including null or empty input, gives -1, and a value above 2097151 no longer fits in
			// an int after the multiplication.
			int minSizeKB = -1;
			try
			{
				minSizeKB = int.Parse(sMinimumSize) * 1024;
			}
			catch (Exception)
			{
				minSizeKB = -1;
			}

			maAccessObj.SetDocFilter2(sStartDate, endDate, docName, sDocText, sCategory, minSizeKB, sqlCreator, sqlOwner, searchType, false, true, bNeg);
		}

		protected override void DoKeyFilter(string sKeyValue)
		{
			// Key search is delegated to AbEntry.ToAccountKey, which receives maAccessObj by
			// reference.
			AbEntry.ToAccountKey(ref maAccessObj, sKeyValue);
		}
		#region Methods Handling UDFs
		protected override void DoEqualFilterUDF(string sFieldKey, string sSearch, bool bNeg)
		{
			// The field key must be for one of two object kinds or MxKeyTypeException is thrown;
			// the same check opens each UDF hook below.
			MxKey key = new MxKey(sFieldKey);
			if (!key.IsForObject(ar.coe(23490)) && !key.IsForObject(ar.coe(25426)))
			{
				throw new MxKeyTypeException(sFieldKey);
			}
			// Value1 is the UDF type id, and bits 8 to 12 of Value2 give the data type. Value2 773
			// (0x0305) gives 773 >> 8 = 3, and 3 & 0b11111 = 3; its low byte, 5, is the length
			// byte the range hooks read.
			int udfTypeId = Convert.ToInt32(key.Value1);
			int udfDataType = (byte)(Convert.ToInt32(key.Value2) >> 8) & 0b0001_1111;
			// Type id 60057 goes to DoStateFilter instead of a detail filter.
			if (udfTypeId == 60057)
				DoStateFilter(sSearch, bNeg);
			else if (!SetUdfFieldNoValue(udfTypeId, udfDataType, sSearch, bNeg))
				maAccessObj.SetDetailIn(udfTypeId, udfDataType, sSearch, bNeg);
		}

		protected override void DoExactInFilterUDF(string sFieldKey, string sSearch, bool bNeg)
		{
			// The search is first passed through GetExactDetailSearchValue; only the type id is
			// read from the key, not the data type.
			string newStr = GetExactDetailSearchValue(sSearch);
			sSearch = newStr;
			MxKey key = new MxKey(sFieldKey);
			if (!key.IsForObject(ar.coe(23490)) && !key.IsForObject(ar.coe(25426)))
			{
				throw new MxKeyTypeException(sFieldKey);
			}
			int udfTypeId = Convert.ToInt32(key.Value1);
			maAccessObj.SetExactDetailIn(udfTypeId, sSearch, bNeg);
		}

		protected override void DoLikeFilterUDF(string sFieldKey, string sSearch, bool bNeg)
		{
			MxKey key = new MxKey(sFieldKey);
			if (!key.IsForObject(ar.coe(23490)) && !key.IsForObject(ar.coe(25426)))
			{
				throw new MxKeyTypeException(sFieldKey);
			}
			// LIKE on the UDF type id from Value1; Convert.ToInt32 throws FormatException for a
			// non-numeric id.
			maAccessObj.SetDetailLike(Convert.ToInt32(key.Value1), sSearch, bNeg);
		}

		/// <summary>
		/// Range search on a UDF. Data type and length come from the key's Value2 as in
		/// DoEqualFilterUDF. A parse failure is swallowed and leaves the type id at 0, which sets a
		/// fixed Record_Type instead of a range.
		/// </summary>
		protected override void DoRangeFilterUDF(string sFieldKey, string sMin, string sMax, bool bNeg)
		{
			string udfMin = null;
			string udfMax = null;

			MxKey key = new MxKey(sFieldKey);
			if (!key.IsForObject(ar.coe(23490)) && !key.IsForObject(ar.coe(25426)))
			{
				throw new MxKeyTypeException(sFieldKey);
			}
			int udfTypeId = 0;
			int udfDataType = 3;
			int udfLength = 0;
			bool isInclusiveRight = false;
			try
			{
				// For a date (type 1), the right bound is inclusive only when bits 0 and 1 of the
				// length byte are both set: length 3 is inclusive, and length 2 is not because bit
				// 0 is clear.
				udfTypeId = Convert.ToInt32(key.Value1);
				int udfFlags = Convert.ToInt32(key.Value2);
				udfDataType = (byte)(udfFlags >> 8) & 0b1_1111;
				udfLength = (byte)udfFlags;
				//With UDF type is type of date and its 1st bit is 1, consider the range is inclusive
				if (udfDataType == 1 && (udfLength & 0b01) > 0)
				{
					if ((udfLength & 0b10) > 0)
					{
						isInclusiveRight = true;
					}
				}
			}
			catch (Exception)
			{
			}
			if (0 >= udfTypeId)
			{
				maAccessObj.Record_Type = ar.coe(69840);
			}
			else
			{
				udfMin = sMin;
				udfMax = sMax;
				// Dates: outside the case below, only the upper bound is converted with
				// MxDateTime.ToSearchString, and the lower bound is used as given.
				if (1 == udfDataType)
				{
					// An inclusive right bound, or two bounds that both begin with a fixed marker,
					// switch the search to data type 4. Each bound is converted and cut to the
					// characters at index 5 to 6 and 8 to 9, so a converted "abcdefghij" becomes
					// "fgij". A converted value shorter than 10 characters throws
					// ArgumentOutOfRangeException.
					if (true == isInclusiveRight || (sMin.IndexOf(ar.coe(23365)) == 0 && sMax.IndexOf(ar.coe(23365)) == 0))
					{
						udfDataType = 4;
						udfMin = MxDateTime.ToSearchString(sMin);
						udfMax = MxDateTime.ToSearchString(sMax);
						udfMin = udfMin.Substring(5, 2) + udfMin.Substring(8, 2);
						udfMax = udfMax.Substring(5, 2) + udfMax.Substring(8, 2);
					}
					else
						udfMax = MxDateTime.ToSearchString(sMax);
				}
				else if (2 == udfDataType)
				{
					double udfMindouble;
					double udfMaxdouble;
					// Numbers are parsed with the invariant culture, so the decimal separator is
					// always '.'. A bound that fails to parse becomes -999999999 or 999999999,
					// which leaves that side open for values inside that span.
					try
					{
						udfMindouble = double.Parse(sMin, CultureInfo.InvariantCulture);
					}
					catch (Exception)
					{
						udfMindouble = -9.99999999e+08;
					}
					try
					{
						udfMaxdouble = double.Parse(sMax, CultureInfo.InvariantCulture);
					}
					catch (Exception)
					{
						udfMaxdouble = 9.99999999e+08;
					}
					maAccessObj.SetDetailRange(udfTypeId, udfDataType, udfMindouble, udfMaxdouble, bNeg);
					return;
				}
				else if (3 == udfDataType)
				{
					// Text (type 3) appends a fixed suffix to the upper bound, as the text
					// branches of DoRangeFilter do, then returns.
					udfMax = sMax + ar.coe(96705);
					maAccessObj.SetDetailRange(udfTypeId, 3, udfMin, udfMax, bNeg);
					return;
				}
				else if (6 == udfDataType)
				{
					try
					{
						List<int> cList = new List<int>();
						cList.Add(udfTypeId);
						UdfCalculation calc = new UdfCalculation();
						// Durations (type 6) ask GetDurationFields for the field behind this type
						// id, and a filter is written only when the first result is non-empty. Any
						// exception in this block is swallowed, and the method returns without the
						// generic range at the end.
						List<string> udffieldsArray = calc.GetDurationFields((TableID)7, loginString, maHost, cList);
						if ((udffieldsArray.Count > 0) && (udffieldsArray[0].Length > 0))
						{
							// DurationRangeToDateRange converts sMin and sMax into udfMin and udfMax using the length
							// byte.
							DurationRangeToDateRange(udfLength, sMin, sMax, ref udfMin, ref udfMax);
							//Evaluate UDFs other than the specified one
							List<int> terminators = FindExtraTermintors(udfTypeId);
							// When there are terminators, an outer AND group is opened and kept
							// open. Inside it the Record_Type of each terminator goes into a NOR
							// group, and the range below joins the outer group before it closes.
							if (terminators.Count > 0)
							{
								maAccessObj.SubFilterStart(true, false);
								maAccessObj.SubFilterStart(false, false);//NOR to negate
								foreach (int terminator in terminators)
								{
									maAccessObj.Record_Type = Convert.ToString(terminator);
								}
								maAccessObj.SubFilterEnd();
							}
							//Evaluate the specified UDF using calculated minor unit
							string fName = udffieldsArray[0];
							// One fixed field name is renamed first. Names starting with a fixed
							// prefix pick one of two date columns, searched with the converted
							// upper bound; a prefixed name matching neither column adds no range.
							// Any other name must parse as a UDF type id and is searched as a date
							// detail (type 1).
							if (fName == ar.coe(29813))
							{
								fName = ar.coe(29820);
							}
							if (fName.StartsWith(ar.coe(29698)))
							{
								string colname = null;
								if (fName == ar.coe(90198))
								{
									colname = ar.coe(55253);
								}
								else if (fName == ar.coe(90205))
								{
									colname = ar.coe(55236);
								}
								if (colname != null)
								{
									maAccessObj.SubFilterStart(false, bNeg);
									maAccessObj.SetRange(colname, udfMin, MxDateTime.ToSearchString(udfMax));
									maAccessObj.SubFilterEnd();
								}
							}
							else
							{
								int fUdfTypeID = int.Parse(fName);
								maAccessObj.SetDetailRange(fUdfTypeID, 1, udfMin, udfMax, bNeg);
							}
							// Closes the outer AND group, which was opened only when terminators
							// were found.
							if (terminators.Count > 0)
							{
								maAccessObj.SubFilterEnd();
							}
						}
					}
					catch (Exception)
					{
					}
					return;
				}
				// Data types with no branch above, and dates after their conversion, reach this
				// generic detail range.
				maAccessObj.SetDetailRange(udfTypeId, udfDataType, udfMin, udfMax, bNeg);
			}
		}

		/// <summary>
		/// Age search on a UDF. Only durations (type 6) are filtered; any other type, including a
		/// key whose flags fail to parse, adds nothing.
		/// </summary>
		protected override void DoAgeRangeFilterUDF(string sFieldKey, string sSearch, string sDateMin, string sDateMax, bool bNeg)
		{
			string udfMin = null;
			string udfMax = null;
			MxKey key = new MxKey(sFieldKey);
			if (!key.IsForObject(ar.coe(23490)) && !key.IsForObject(ar.coe(25426)))
			{
				throw new MxKeyTypeException(sFieldKey);
			}
			int udfTypeId = 0;
			int udfDataType = 0;
			int udfLength = 0;
			try
			{
				udfTypeId = Convert.ToInt32(key.Value1);
				int udfFlags = Convert.ToInt32(key.Value2);
				udfDataType = (byte)(udfFlags >> 8) & 0b1_1111;
				udfLength = (byte)udfFlags;
			}
			catch (Exception)
			{
			}
			if (6 == udfDataType)
			{
				try
				{
					List<int> cList = new List<int>();
					cList.Add(udfTypeId);
					UdfCalculation calc = new UdfCalculation();
					List<string> udffieldsArray = calc.GetDurationFields((TableID)7, loginString, maHost, cList);
					if ((udffieldsArray.Count > 0) && (udffieldsArray[0].Length > 0))
					{
						// Both bounds start empty before AgeSearchToDateRange fills them; the
						// group nesting and field-name mapping that follow match DoRangeFilterUDF.
						udfMin = "";
						udfMax = "";
						// AgeSearchToDateRange turns the age search and date bounds into udfMin and udfMax, which
						// start out empty.
						AgeSearchToDateRange(udfLength, sSearch, sDateMin, sDateMax, ref udfMin, ref udfMax);
						//Evaluate UDFs other than the specified one
						List<int> terminators = FindExtraTermintors(udfTypeId);
						if (terminators.Count > 0)
						{
							maAccessObj.SubFilterStart(true, false);
							maAccessObj.SubFilterStart(false, false);//NOR to negate
							foreach (int terminator in terminators)
							{
								maAccessObj.Record_Type = Convert.ToString(terminator);
							}
							maAccessObj.SubFilterEnd();
						}
						//Evaluate the specified UDF using calculated minor unit
						string fName = udffieldsArray[0];
						if (fName == ar.coe(29813))
						{
							fName = ar.coe(29820);
						}
						if (fName.StartsWith(ar.coe(29698)))
						{
							string colname = null;
							if (fName == ar.coe(90198))
							{
								colname = ar.coe(55253);
							}
							else if (fName == ar.coe(90205))
							{
								colname = ar.coe(55236);
							}
							if (colname != null)
							{
								maAccessObj.SubFilterStart(false, bNeg);
								maAccessObj.SetRange(colname, udfMin, MxDateTime.ToSearchString(udfMax));
								maAccessObj.SubFilterEnd();
							}
						}
						else
						{
							int fUdfTypeID = int.Parse(fName);
							maAccessObj.SetDetailRange(fUdfTypeID, 1, udfMin, udfMax, bNeg);
						}
						if (terminators.Count > 0)
						{
							maAccessObj.SubFilterEnd();
						}
					}
				}
				catch (Exception)
				{
				}
			}
		}
		#endregion

		/// <summary>
		/// Range search on a basic field; names with no branch throw
		/// MxVerifyFieldSearchStringException built from a fixed prefix and the name.
		/// </summary>
		protected override void DoRangeFilter(string sFriendlyField, string sField, string sMin, string sMax, bool bNeg)
		{
			// For dates, the upper bound goes through MxDateTime.ToSearchString before the range is set.
			if (0 == sFriendlyField.CompareTo(ar.coe(51237)) || 0 == sFriendlyField.CompareTo(ar.coe(82968)))
			{
				maAccessObj.SubFilterStart(false, bNeg);
				maAccessObj.SetRange(sField, sMin, MxDateTime.ToSearchString(sMax));
				maAccessObj.SubFilterEnd();
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(82564)) || 0 == sFriendlyField.CompareTo(ar.coe(72882)) ||
					 0 == sFriendlyField.CompareTo(ar.coe(69844)) || 0 == sFriendlyField.CompareTo(ar.coe(69858)) ||
					 0 == sFriendlyField.CompareTo(ar.coe(69866)) || 0 == sFriendlyField.CompareTo(ar.coe(69879)) ||
					 0 == sFriendlyField.CompareTo(ar.coe(69764)) || 0 == sFriendlyField.CompareTo(ar.coe(69772)) ||
					 0 == sFriendlyField.CompareTo(ar.coe(69783)) || 0 == sFriendlyField.CompareTo(ar.coe(69792)) ||
					 0 == sFriendlyField.CompareTo(ar.coe(69817)) || 0 == sFriendlyField.CompareTo(ar.coe(69714)) ||
					 0 == sFriendlyField.CompareTo(ar.coe(69739)) || 0 == sFriendlyField.CompareTo(ar.coe(69744)) ||
					 0 == sFriendlyField.CompareTo(ar.coe(69634)) || 0 == sFriendlyField.CompareTo(ar.coe(69652)) ||
					 0 == sFriendlyField.CompareTo(ar.coe(69670)) || 0 == sFriendlyField.CompareTo(ar.coe(69688)) ||
					 0 == sFriendlyField.CompareTo(ar.coe(71624)) || 0 == sFriendlyField.CompareTo(ar.coe(71640)) ||
					 0 == sFriendlyField.CompareTo(ar.coe(71656)) || 0 == sFriendlyField.CompareTo(ar.coe(71672)) ||
					 0 == sFriendlyField.CompareTo(ar.coe(71558)) || 0 == sFriendlyField.CompareTo(ar.coe(71567)) ||
					 0 == sFriendlyField.CompareTo(ar.coe(67087)))
			{
				// These fields are ranged as text: a fixed suffix is appended to the upper bound,
				// and the range sits in a sub filter that receives bNeg.
				maAccessObj.SubFilterStart(false, bNeg);
				sMax = sMax + ar.coe(96705);
				maAccessObj.SetRange(sField, sMin, sMax);
				maAccessObj.SubFilterEnd();
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(82673)))
			{
				// AND group: the row must hold none of the three fixed values and the field must
				// fall in the suffixed range; only the range part takes bNeg.
				maAccessObj.SubFilterStart(true, false);
				maAccessObj.SubFilterStart(false, false);//NOR to negate
				maAccessObj.SetFilterLike(ar.coe(52456), ar.coe(17504), false, false);
				maAccessObj.SetFilterLike(ar.coe(52456), ar.coe(32361), false, false);
				maAccessObj.SetFilterLike(ar.coe(52456), ar.coe(32364), false, false);
				maAccessObj.SubFilterEnd();
				maAccessObj.SubFilterStart(false, bNeg);
				sMax = sMax + ar.coe(96705);
				maAccessObj.SetRange(sField, sMin, sMax);
				maAccessObj.SubFilterEnd();
				maAccessObj.SubFilterEnd();
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(70331)))
			{
				// Uses SetFilterRange with a last argument of true, as the exact LIKE calls here
				// pass it, instead of SetRange in a sub filter.
				sMax = sMax + ar.coe(96705);
				maAccessObj.SetFilterRange(sField, sMin, sMax, bNeg, true);
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(70084)) || 0 == sFriendlyField.CompareTo(ar.coe(70091)) ||
					 0 == sFriendlyField.CompareTo(ar.coe(70098)) || 0 == sFriendlyField.CompareTo(ar.coe(70105)))
			{
				// The suffix is appended before both bounds pass through GetPhoneSearchItem, so it
				// is converted together with the upper bound. The column is the fixed prefix
				// joined to sFriendlyField, where DoLikeFilter joins it to sField.
				sMax = sMax + ar.coe(96705);
				maAccessObj.SubFilterStart(false, bNeg);
				maAccessObj.SetRange(ar.coe(70049) + sFriendlyField, GetPhoneSearchItem(sMin), GetPhoneSearchItem(sMax));
				maAccessObj.SubFilterEnd();
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(72774)))
			{
				// Each of the four phone columns gets its own range in its own sub filter, all
				// inside one group; bNeg goes to the outer group and to each sub filter.
				sMax = sMax + ar.coe(96705);
				maAccessObj.BeginSelectFilter(bNeg);
				maAccessObj.SubFilterStart(false, bNeg);
				maAccessObj.SetRange(ar.coe(70148), GetPhoneSearchItem(sMin), GetPhoneSearchItem(sMax));
				maAccessObj.SubFilterEnd();
				maAccessObj.SubFilterStart(false, bNeg);
				maAccessObj.SetRange(ar.coe(70164), GetPhoneSearchItem(sMin), GetPhoneSearchItem(sMax));
				maAccessObj.SubFilterEnd();
				maAccessObj.SubFilterStart(false, bNeg);
				maAccessObj.SetRange(ar.coe(70180), GetPhoneSearchItem(sMin), GetPhoneSearchItem(sMax));
				maAccessObj.SubFilterEnd();
				maAccessObj.SubFilterStart(false, bNeg);
				maAccessObj.SetRange(ar.coe(70196), GetPhoneSearchItem(sMin), GetPhoneSearchItem(sMax));
				maAccessObj.SubFilterEnd();
				maAccessObj.EndSelectFilter();
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(70041)))
			{
				sMax = sMax + ar.coe(96705);
				maAccessObj.SubFilterStart(false, bNeg);
				// The detail range here and in the next branch is set with negation false; bNeg
				// goes to the sub filter around it.
				maAccessObj.SetDetailRange(58851, 3, sMin, sMax, false);
				maAccessObj.SubFilterEnd();
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(70112)))
			{
				sMax = sMax + ar.coe(96705);
				maAccessObj.SubFilterStart(false, bNeg);
				maAccessObj.SetDetailRange(58850, 3, sMin, sMax, false);
				maAccessObj.SetDetailRange(58852, 3, sMin, sMax, false);
				maAccessObj.SetDetailRange(58853, 3, sMin, sMax, false);
				maAccessObj.SubFilterEnd();
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(70127)))
			{
				// The three single-id branches append no suffix and pass bNeg straight to
				// SetDetailRange.
				maAccessObj.SetDetailRange(58850, 3, sMin, sMax, bNeg);
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(70141)))
			{
				maAccessObj.SetDetailRange(58852, 3, sMin, sMax, bNeg);
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(70027)))
			{
				maAccessObj.SetDetailRange(58853, 3, sMin, sMax, bNeg);
			}
			else
			{
				throw new MxVerifyFieldSearchStringException(ar.coe(52477) + sFriendlyField);
			}
		}

		protected override void DoFTSFilter(string sSearchText, bool bNeg)
		{
			// Full-text search uses mode 1 and the phrase search below -1; neither passes bNeg on.
			maAccessObj.SetPhraseFilter(sSearchText, 1);
		}

		protected override void DoPhraseFilter(string sSearchText)
		{
			maAccessObj.SetPhraseFilter(sSearchText, -1);
		}

		/// <summary>
		/// Writes a no-value filter for a UDF and returns true when searchCondition equals the
		/// no-value code, ignoring case. Any other search returns false and writes nothing, so
		/// callers add their normal filter.
		/// </summary>
		protected override bool SetUdfFieldNoValue(int udfTypeId, int udfDataType, string searchCondition, bool isNot)
		{
			if (0 != string.Compare(searchCondition, MxSearchString.m_NoValueAssignedCode, true))
			{
				return false;
			}
			else
			{
				Object udfMin = null;
				Object udfMax = null;
				// The range spans what the data type holds: type 0 runs from 0 to 2147483646,
				// types 1 and 2 use the MxDateTime and MxDouble limits, and type 3 runs from a
				// fixed string to ten 'z' characters. Any other data type leaves both bounds null.
				switch (udfDataType)
				{
					case 0:
						{
							udfMin = 0;
							udfMax = 2147483646;
							break;
						}
					case 1:
						{
							udfMin = MxDateTime.MinValue;
							udfMax = MxDateTime.MaxValue;
							break;
						}
					case 2:
						{
							udfMin = MxDouble.MinValue;
							udfMax = MxDouble.MaxValue;
							break;
						}
					case 3:
						{
							udfMin = ar.coe(96720);
							udfMax = new String('z', 10);
							break;
						}
				}
				// With isNot the row must have a value in the range. Otherwise the range sits in a
				// sub filter whose second argument is true, the place where DoRangeFilter passes
				// bNeg.
				if (isNot)
				{
					maAccessObj.SetDetailRange(udfTypeId, udfDataType, udfMin, udfMax, false);
				}
				else
				{
					maAccessObj.SubFilterStart(true, true);
					maAccessObj.SetDetailRange(udfTypeId, udfDataType, udfMin, udfMax, false);
					maAccessObj.SubFilterEnd();
				}
				return true;
			}
		}

		/// <summary>
		/// Same contract as SetUdfFieldNoValue, for a basic column: it writes a filter and returns
		/// true only for the no-value code. Once the code matches it returns true for any field
		/// type, including types other than 1, 2 and 3, which write nothing.
		/// </summary>
		protected override bool SetBasicFieldNoValue(string fieldName, int fieldType, string searchCondition, bool isNot)
		{
			if (0 != string.Compare(searchCondition, MxSearchString.m_NoValueAssignedCode, true))
			{
				return false;
			}
			else
			{
				switch (fieldType)
				{
					// Dates compare against MxDateTime.MinValue, as a minimum when isNot and as a
					// maximum otherwise.
					case 1:
						{
							if (isNot)
								maAccessObj.SetMinValue(fieldName, MxDateTime.MinValue, false);
							else
								maAccessObj.SetMaxValue(fieldName, MxDateTime.MinValue, false);
							break;
						}
					case 2:
						{
							double basicMin = MxDouble.MinValue;
							double basicMax = MxDouble.MaxValue;
							// Doubles use the full MxDouble range with negation !isNot, and both
							// bounds go through ToString with the current culture.
							maAccessObj.SetFilterRange(fieldName, basicMin.ToString(), basicMax.ToString(), !isNot, false);
							break;
						}
					// Text compares against a fixed string, as a minimum when isNot and as a
					// maximum otherwise; the two calls pass different final flags.
					case 3:
						{
							if (isNot)
								maAccessObj.SetMinValue(fieldName, ar.coe(96720), true);
							else
								maAccessObj.SetMaxValue(fieldName, ar.coe(96720), false);
							break;
						}
				}
				return true;
			}
		}

		protected override bool SetBasicUdfFieldNoValue(string fieldName, string searchCondition, bool isNot)
		{
			if (0 != string.Compare(searchCondition, MxSearchString.m_NoValueAssignedCode, true))
			{
				return false;
			}
			else
			{
				// Uses 0 as the boundary: a minimum of 0 when isNot, a maximum of 0 otherwise.
				if (isNot)
				{
					maAccessObj.SetMinValue(fieldName, 0, false);
				}
				else
				{
					maAccessObj.SetMaxValue(fieldName, 0, true);
				}
				return true;
			}
		}

		private void SetRlistFieldInfo(string s)
		{
			// List fields accept only EQ and NEQ.
			FieldMap.Add(s, new MxFieldInfo(s) { CanEQ = true, CanNEQ = true, CanLIKE = false, CanNLIKE = false, CanRANGE = false, CanNRANGE = false });
		}

		private string GetPhoneSearchItem(string sPhone)
		{
			// Every phone branch converts its values here before matching; the conversion is
			// AbEntry.Reverse.
			return AbEntry.Reverse(sPhone);
		}

		private void DoStateFilter(string sSearch, bool bNeg)
		{
			// Each call carries the current local time, formatted with a fixed pattern. A no-value
			// search sends an empty value with the last flag true; any other search sends its text
			// with false.
			bool isNoValueAssigned = (0 == string.Compare(sSearch, MxSearchString.m_NoValueAssignedCode, true));
			DateTime dtNow = DateTime.Now;
			if (isNoValueAssigned)
				maAccessObj.SetEmailProfileFilter("", dtNow.ToString(ar.coe(19272)), bNeg, true);
			else
				maAccessObj.SetEmailProfileFilter(sSearch, dtNow.ToString(ar.coe(19272)), bNeg, false);
		}

		/// <summary>
		/// Reads the flags of this UDF's definition and returns the record types they mark: bit 0
		/// adds 1, bit 1 adds 2, and bit 2 adds 31 and 32. All three bits set, or no definition
		/// found (all flags default to true), gives an empty list. Client_Type 5 (binary 101) gives
		/// [1, 31, 32], and 2 gives [2].
		/// </summary>
		private List<int> FindExtraTermintors(int exceptTypeId)
		{
			List<int> terminators = new List<int>();
			bool hasRec = true;
			bool hasAct = true;
			bool hasOpp = true;
			IDetailDefs detailDefs = maHost.CreateObject(ar.coe(30201), loginString) as IDetailDefs;
			detailDefs.Clear();
			detailDefs.Type_Id = exceptTypeId;
			detailDefs.Table_Id = 1;
			if (detailDefs.Select(1))
			{
				int dbtype = detailDefs.Client_Type;
				hasOpp = (byte)(dbtype & 0b0000_0001) != 0;
				hasAct = (byte)(dbtype >> 1 & 0b0000_0001) != 0;
				hasRec = (byte)(dbtype >> 2 & 0b0000_0001) != 0;
			}
			// EndSelect runs whether or not Select found a definition.
			detailDefs.EndSelect();
			if (hasOpp)
			{
				if (hasAct && hasRec)
				{
					return terminators;
				}
				terminators.Add(1);
			}
			if (hasAct)
			{
				terminators.Add(2);
			}
			if (hasRec)
			{
				terminators.Add(31);
				terminators.Add(32);
			}
			return terminators;
		}
		#region Others
		/// <summary>
		/// This method is used to release the process or handle disposing of the resources
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			// When disposing, the try/finally makes the return still run base.Dispose(true);
			// otherwise base.Dispose(false) runs. This class releases nothing of its own here.
			if (disposing)
			{
				try
				{
					return;
				}
				finally
				{
					base.Dispose(true);
				}
			}
			base.Dispose(false);
		}
		#endregion
		#endregion Private Methods
		/// <summary>
		/// The ids, joined by ",", of the items of the table field iTypeId whose text is one of the
		/// ","-separated names in sSearch (case-insensitive); "" when none is.
		/// </summary>
		private string GetTableItemIds(int iTypeId, string sSearch)
		{
			// Names are trimmed and upper-cased and blank ones dropped, so "Red, ,blue" gives RED
			// and BLUE.
			List<string> names = new List<string>();
			foreach (string sName in sSearch.Split(','))
				if (0 < sName.Trim().Length)
					names.Add(sName.Trim().ToUpperInvariant());
			List<string> ids = new List<string>();
			UdfAccess udfAccess = new UdfAccess(maHost, loginString);
			// Definitions are read for a new AbEntry's key and this type id only. Each matching
			// option's field value is added once, in the order the options come back, so options
			// "Red" with value 4 and "Blue" with value 9 give "4,9".
			foreach (UdfDefinition definition in udfAccess.ReadUdfDefinitionList(new AbEntry().Key, false, true, new List<int> { iTypeId }))
			{
				foreach (Option item in definition.m_pItems)
				{
					if (names.Contains(item.m_sDisplayVal.Trim().ToUpperInvariant()) && !ids.Contains(item.m_sFieldVal))
						ids.Add(item.m_sFieldVal);
				}
			}
			return string.Join(",", ids.ToArray());
		}

		/// <summary>
		/// Turns a range of durations, in days, into the range of dates they were computed from:
		/// a duration of n days means a date n days before today, so the larger duration gives
		/// the earlier bound. A bound that is not a number stays open. The length byte is kept for
		/// the date flags of DoRangeFilterUDF; durations count whole days.
		/// </summary>
		private void DurationRangeToDateRange(int udfLength, string sMin, string sMax, ref string udfMin, ref string udfMax)
		{
			// sMin "7" and sMax "30" give udfMin = today minus 30 days and udfMax = today minus 7
			// days, formatted with MxDateTime.MxDateTimePattern and invariant culture. TryParse
			// accepts fractions, and AddDays applies them.
			DateTime today = DateTime.Today;
			double days;
			udfMin = double.TryParse(sMax, NumberStyles.Float, CultureInfo.InvariantCulture, out days)
				? today.AddDays(-days).ToString(MxDateTime.MxDateTimePattern, DateTimeFormatInfo.InvariantInfo) : "";
			udfMax = double.TryParse(sMin, NumberStyles.Float, CultureInfo.InvariantCulture, out days)
				? today.AddDays(-days).ToString(MxDateTime.MxDateTimePattern, DateTimeFormatInfo.InvariantInfo) : "";
		}

		/// <summary>
		/// The date range of an age search: the given date bounds when there are any, else the
		/// dates of an age of sSearch days (see DurationRangeToDateRange).
		/// </summary>
		private void AgeSearchToDateRange(int udfLength, string sSearch, string sDateMin, string sDateMax, ref string udfMin, ref string udfMax)
		{
			// When either date bound is given, the age itself is ignored, and a missing side
			// becomes "".
			if (!string.IsNullOrEmpty(sDateMin) || !string.IsNullOrEmpty(sDateMax))
			{
				udfMin = sDateMin ?? "";
				udfMax = sDateMax ?? "";
				return;
			}
			// Without dates, both bounds come from the same age, so "10" gives udfMin and udfMax
			// both equal to today minus 10 days.
			DurationRangeToDateRange(udfLength, sSearch, sSearch, ref udfMin, ref udfMax);
		}
	}
}
