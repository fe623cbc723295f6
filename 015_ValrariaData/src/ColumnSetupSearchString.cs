/*
 * Turns a parsed search string into filter calls on an IColumns object. SetFilters stores the
 * target and runs the generic parse in the base class, which calls back into the Do* overrides for
 * each term. Key terms populate the object by key. Equality terms set the entry type or
 * description, and a DueDate range becomes a sub-filter, while any other field throws a
 * verification exception.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;


using BridaTix;

namespace Valraria.Data
{

	public class ColumnSetupSearchString: MxSearchString
	{
		/// <summary>
		/// Set by SetFilters; the Do* callbacks use it and need it set first.
		/// </summary>
		protected BridaTix.IColumns maAccessObj;

		/// <summary>
		/// The flag becomes true only after InitString succeeds; if anything throws, the base is
		/// disposed before the exception propagates.
		/// </summary>
		public ColumnSetupSearchString(BridaTix.IMaHost pMaHost, string sLoginString, string s) : base()
		{
			bool init_err = false;
			
			try
			{
				maHost = pMaHost;
				loginString = sLoginString;
				InitString(s);
				init_err = true;
			}
			finally
			{
				if (init_err == false)
					base.Dispose(true);
			}
		}

		public ColumnSetupSearchString() : base()
		{
			bool init_err = false;
			
			try 
			{
				InitString("");
				init_err = true;
			}
			finally 
			{
				if (init_err == false)
					base.Dispose(true);
			}
		}

		/// <summary>
		/// Only the reference is stored; the caller's variable is not reassigned.
		/// </summary>
		public void SetFilters(ref BridaTix.IColumns pMaAccessObj)
		{
			maAccessObj = pMaAccessObj;
			SetFiltersGeneric();
		}
		
		protected override void DoKeyFilter(string sKeyValue)
		{
			ColumnSetup.PopulateMxAccessObjectWithKeyEx(ref maAccessObj, sKeyValue);
		}

		/// <summary>
		/// Accepts every field name unchanged and returns no field info, leaving validation to the
		/// Do* callbacks.
		/// </summary>
		protected override string VerifyField(string sField, int iOpCode , ref MxFieldInfo fldInfo)
		{
			fldInfo = null;
			return sField;
		}

		protected override void DoStartFilter(int iType)
		{
			// A type of 1 opens an OR group; any other value opens a non-OR group.
			byte bOR = (byte)((1 == iType) ? 1 : 0);
			maAccessObj.SubFilterStart((bOR == 0)?false:true, false);
		}

		protected override void DoEndFilter()
		{
			maAccessObj.SubFilterEnd();
		}
		
		protected override void DoEqualFilter(string sFriendlyField, string sField, string sSearch, [MarshalAs(UnmanagedType.U1)] bool bNeg)
		{
			if (bNeg)
				throw new MxVerifyFieldSearchStringException("Cannot use a negative \"equals\" search with ColumnSetup filters, use a \"<>\"" + sField);

			// Field names are compared with culture-sensitive CompareTo. Type values are
			// upper-cased first, so "task" and "Task" both match, and an unrecognised value
			// selects NonSpecificTypes without raising an error.
			if (0 == sFriendlyField.CompareTo("Type"))
			{
				string val = sSearch.ToUpperInvariant();
				
				if (0 == val.CompareTo("TASK"))
					maAccessObj.Entry_Type = (int)ColumnSetup.Type.Task;
				else if (0 == val.CompareTo("CALL RECORD"))
					maAccessObj.Entry_Type = (int)ColumnSetup.Type.CallRecord;
				else if (0 == val.CompareTo("ACTIVITY"))
					maAccessObj.Entry_Type = (int)ColumnSetup.Type.Activity;
				else if (0 == val.CompareTo("EVENT"))
					maAccessObj.Entry_Type = (int)ColumnSetup.Type.Event;
				else if (0 == val.CompareTo("ALL"))
					maAccessObj.Entry_Type = (int)ColumnSetup.Type.All;
				else 
					maAccessObj.Entry_Type = (int)ColumnSetup.Type.NonSpecificTypes;
			}
			else if (0 == sFriendlyField.CompareTo(ar.coe(80688)))
			{
				// accepted without setting a filter
			}
			else if (0 == sFriendlyField.CompareTo("Description"))
			{
				maAccessObj.Description = sSearch;
			}
			else
				throw new MxVerifyFieldSearchStringException("Couldnt find ColumnSetup search string " + sField);
		}

		protected override void DoRangeFilter(string sFriendlyField, string sField, string sMin, string sMax, [MarshalAs(UnmanagedType.U1)] bool bNeg)
		{
			// DueDate is the only field that accepts a range. Only the upper bound is converted
			// with MxDateTime.ToSearchString; the lower bound is passed as given.
			if (0 != sFriendlyField.CompareTo("DueDate"))
				throw new MxVerifyFieldSearchStringException("Couldnt find ColumnSetup search string " + sFriendlyField);

			// Negation is applied to the enclosing sub-filter, not to the range itself.
			maAccessObj.SubFilterStart(false, bNeg);

			maAccessObj.SetRange(ar.coe(55236), sMin, MxDateTime.ToSearchString(sMax));

			maAccessObj.SubFilterEnd();
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// There is no local state to release, so both paths only forward to the base Dispose.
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
