/*
 * Holds the setup of a date field calculated from a formula: the same hotlist and
 * annual-recurrence flags as the plain date setup, plus a formula string. Reset builds each bit
 * master before the flags bound to it by ref, adds each new field to FieldList once, clears the
 * formula, and sets the default style value last. Load and save handle the base columns first.
 * They then copy the style master to Style_Id and the hotlist master to Hotlist, forcing the
 * with-year flag on whenever the recurring-event flag is off.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using Valraria;

namespace Valraria.Data
{
	[Serializable]
	public class UdfSetupDateFormula : UdfSetup
	{
		/// <summary>
		/// Bit master for the hotlist flag alone; its integer goes to the Hotlist column.
		/// </summary>
		internal MxBitMaster IncludeInHotlistMaster;
		public MxBoolean IncludeInHotlist = null;
		internal MxBitMaster StyleIdMaster;
		public MxBoolean AnnuallyRecurringEvent = null;
		public MxBoolean AnnuallyRecurringEventWithYear = null;
		public MxString Formula = null;

		//------------------------------------------------------------------------------
		//------------------------------------------------------------------------------
		public UdfSetupDateFormula()
			: base()
		{
			// constructor
			/////////////////////////////
			/////////////////////////////
			/////////////////////////////
			try
			{
				// must initialise
				this.Reset();
				/////////////////////////////
				// constructor
			}
			catch (Exception)
			{
				// Releases the base resources acquired so far and rethrows with the original stack
				// trace.
				base.Dispose(true);
				/////////////////////////////
				throw;
			}
		}

		//------------------------------------------------------------------------------
		public UdfSetupDateFormula(UdfSetupFor udfSetupFor)
			: base()
		{
			// constructor for base only
			/////////////////////////////
			/////////////////////////////
			/////////////////////////////
			try
			{
				// must initialise
				this.Reset();
				/////////////////////////////
				// get the type from the UdfSetupFor type
				this.ClientType.m_iValue = this.GetClientTypeForSetup(udfSetupFor);
				/////////////////////////////
				// constructor
			}
			catch (Exception)
			{
				base.Dispose(true);
				/////////////////////////////
				throw;
			}
		}

		//------------------------------------------------------------------------------
		public UdfSetupDateFormula(UdfSetupDateFormula udfSetupDateFormula)
		{
			// copy constructor
			/////////////////////////////
			/////////////////////////////
			/////////////////////////////
			try
			{
				// must initialise
				this.Reset();
				/////////////////////////////
				// clone the base
				this.CloneBaseProperties(udfSetupDateFormula);
				/////////////////////////////
				// copy from the actual class
				this.StyleIdMaster.m_iValue = udfSetupDateFormula.StyleIdMaster.m_iValue;
				this.IncludeInHotlistMaster.m_iValue = udfSetupDateFormula.IncludeInHotlistMaster.m_iValue;
				// Reset has already made this instance's own MxString, so only the text is copied
				// and the two setups share no formula object.
				this.Formula.m_sValue = udfSetupDateFormula.Formula.m_sValue;
				/////////////////////////////
				// copy constructor
			}
			catch (Exception)
			{
				base.Dispose(true);
				/////////////////////////////
				throw;
			}
		}

		private void Dispose()
		{
		}

		/// <summary>
		/// Reset
		/// </summary>
		public void Reset(
			)
		{
			ResetBase();
			// Must exist before IncludeInHotlist is constructed, because that field takes it by
			// ref; on later Reset calls it is zeroed instead of replaced.
			if (!object.ReferenceEquals(this.IncludeInHotlistMaster, null))
				this.IncludeInHotlistMaster.m_iValue = 0;
			else
				IncludeInHotlistMaster = new MxBitMaster((0));
			////////////////////////////////////////
			if (!object.ReferenceEquals(this.IncludeInHotlist, null))
				this.IncludeInHotlist.master.m_iValue = 0;
			else
			{
				////////////////////////////////////////
				//Behaviour
				IncludeInHotlist = new MxBoolean(
					StringTableItem.GetAt((Int32)StringTableItemStringId.kUDF_IncludeInHotlist),
					populateFieldLabels ? StringTableItem.GetAt((Int32)StringTableItemStringId.kUDF_IncludeInHotlist) : "",
					ref IncludeInHotlistMaster,
					1,
					false, true);
				FieldList.Add(IncludeInHotlist);
			}
			if (!object.ReferenceEquals(this.StyleIdMaster, null))
				this.StyleIdMaster.m_iValue = 0;
			else
				StyleIdMaster = new MxBitMaster((0));
			////////////////////////////////////////
			if (!object.ReferenceEquals(this.AnnuallyRecurringEvent, null))
				this.AnnuallyRecurringEvent.master.m_iValue = 0;
			else
			{
				////////////////////////////////////////
				//Behaviour
				AnnuallyRecurringEvent = new MxBoolean(
					StringTableItem.GetAt((Int32)StringTableItemStringId.kUDF_AnnuallyRecurringEvent),
					populateFieldLabels ? StringTableItem.GetAt((Int32)StringTableItemStringId.kUDF_AnnuallyRecurringEvent) : "",
					ref StyleIdMaster,
					1,
					false, true);
				FieldList.Add(AnnuallyRecurringEvent);
			}
			////////////////////////////////////////
			if (!object.ReferenceEquals(this.AnnuallyRecurringEventWithYear, null))
				this.AnnuallyRecurringEventWithYear.master.m_iValue = 0;
			else
			{
				////////////////////////////////////////
				//Behaviour
				AnnuallyRecurringEventWithYear = new MxBoolean(
					StringTableItem.GetAt((Int32)StringTableItemStringId.kUDF_AnnuallyRecurringEventWithYear),
					populateFieldLabels ? StringTableItem.GetAt((Int32)StringTableItemStringId.kUDF_AnnuallyRecurringEventWithYear) : "",
					ref StyleIdMaster,
					2,
					true, true);
				// Both recurrence flags share StyleIdMaster, with values 1 and 2, so the rule in
				// load and save works on one integer.
				FieldList.Add(AnnuallyRecurringEventWithYear);
			}
			////////////////////////////////////////
			//Formula
			if (!object.ReferenceEquals(this.Formula, null))
				this.Formula.m_sValue = "";
			else
			{
				////////////////////////////////////////
				//Misc
				Formula = new MxString(
					StringTableItem.GetAt((Int32)StringTableItemStringId.kUDF_CalculationFormula),
					populateFieldLabels ? StringTableItem.GetAt((Int32)StringTableItemStringId.kUDF_CalculationFormula) : "",
					0, 20000, true);
				FieldList.Add(Formula);
			}
			// Default style value, written after the flags are cleared, so a fresh setup holds it
			// until SetFromUdfDefTable replaces it.
			StyleIdMaster.m_iValue = 16640;
		}

		internal override bool SetFromUdfDefTable(BridaTix.IUDFDefsTbl udfDefsTable)
		{
			bool fOk = LoadBase(udfDefsTable);
			// Taken from the table even if LoadBase failed; the failure shows only in the returned
			// flag.
			StyleIdMaster.m_iValue = udfDefsTable.Style_Id;
			// If the event flag is off, the with-year flag is turned on, so a loaded setup never
			// has both off.
			if (!AnnuallyRecurringEvent.Value)
				AnnuallyRecurringEventWithYear.Value = true;
			IncludeInHotlistMaster.m_iValue = udfDefsTable.Hotlist;
			return fOk;
		}

		internal override bool SaveToUdfDefTable(BridaTix.IUDFDefsTbl udfDefsTable, bool createNew, ref bool modified)
		{
			bool fOk = SaveBase(udfDefsTable, createNew, ref modified);

			// Runs before StyleIdMaster is compared, so the saved Style_Id is read after the
			// adjustment.
			if (!AnnuallyRecurringEvent.Value)
				AnnuallyRecurringEventWithYear.Value = true;
			if (FieldPublicEqual(udfDefsTable.Style_Id, StyleIdMaster.m_iValue, ref modified))
				udfDefsTable.Style_Id = StyleIdMaster.m_iValue;

			// Hotlist has its own comparison, so it is written only when FieldPublicEqual returns
			// true for that column.
			if (FieldPublicEqual(udfDefsTable.Hotlist, IncludeInHotlistMaster.m_iValue, ref modified))
				udfDefsTable.Hotlist = IncludeInHotlistMaster.m_iValue;

			return fOk;
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			// With disposing true, the private Dispose runs and then the base is disposed in
			// finally, even if Dispose throws. Otherwise only the base is called, with false.
			if (disposing)
			{
				try
				{
					Dispose();
					/////////////////////////////
				}
				finally
				{
					base.Dispose(true);
				}
				/////////////////////////////
			}
			else
			{
				base.Dispose(false);
				/////////////////////////////
			}
		}
	}
}
