/*
 * Holds the setup of a date-type user-defined field: a hotlist flag on its own bit master and two
 * annual-recurrence flags on a shared style master. Constructors run Reset, which builds each
 * master before the flags that bind to it by ref and sets the default style value last.
 * SetFromUdfDefTable and SaveToUdfDefTable copy the style master to Style_Id and the hotlist
 * master to Hotlist. Both force the with-year flag on whenever the recurring-event flag is off.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using Valraria;

namespace Valraria.Data
{
	[Serializable]
	public class UdfSetupDate : UdfSetup
	{
		/// <summary>
		/// Kept separate from StyleIdMaster because its integer maps to the Hotlist column, not
		/// Style_Id.
		/// </summary>
		internal MxBitMaster IncludeInHotlistMaster;
		public MxBoolean IncludeInHotlist = null;
		internal MxBitMaster StyleIdMaster;
		public MxBoolean AnnuallyRecurringEvent = null;
		public MxBoolean AnnuallyRecurringEventWithYear = null;

		//------------------------------------------------------------------------------
		//------------------------------------------------------------------------------
		public UdfSetupDate()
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
				// Disposes the base resources before rethrowing, so a failed Reset does not leave
				// them held.
				base.Dispose(true);
				/////////////////////////////
				throw;
			}
		}

		//------------------------------------------------------------------------------
		public UdfSetupDate(UdfSetupFor udfSetupFor)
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
		public UdfSetupDate(UdfSetupDate udfSetupDate)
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
				this.CloneBaseProperties(udfSetupDate);
				/////////////////////////////
				// copy from the actual class
				this.StyleIdMaster.m_iValue = udfSetupDate.StyleIdMaster.m_iValue;
				// Both masters are copied as integers into the objects Reset just created, so the
				// copy shares no master object with the source.
				this.IncludeInHotlistMaster.m_iValue = udfSetupDate.IncludeInHotlistMaster.m_iValue;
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
			// Created on the first Reset and zeroed on later ones; it must exist before
			// IncludeInHotlist is built, since that field takes it by ref.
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
				// Registered only on creation, so repeated Reset calls add no duplicate fields.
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
				// Both recurrence flags sit on StyleIdMaster, with values 1 and 2, so the load and
				// save rules below work on the same integer.
				FieldList.Add(AnnuallyRecurringEventWithYear);
			}
			// Default style value for a new or reset setup, set after every flag is cleared;
			// loading replaces it with Style_Id.
			StyleIdMaster.m_iValue = 256;
		}

		internal override bool SetFromUdfDefTable(BridaTix.IUDFDefsTbl udfDefsTable)
		{
			bool fOk = LoadBase(udfDefsTable);

			StyleIdMaster.m_iValue = udfDefsTable.Style_Id;
			// Forcing the with-year flag on when the event flag is off means the pair never loads
			// with both off. For example, a stored style with neither flag set comes back with the
			// with-year flag on.
			if (!AnnuallyRecurringEvent.Value)
				AnnuallyRecurringEventWithYear.Value = true;
			IncludeInHotlistMaster.m_iValue = udfDefsTable.Hotlist;
			return fOk;
		}

		internal override bool SaveToUdfDefTable(BridaTix.IUDFDefsTbl udfDefsTable, bool createNew, ref bool modified)
		{
			bool fOk = SaveBase(udfDefsTable, createNew, ref modified);

			// The same rule runs before StyleIdMaster is read for the comparison, so the saved
			// Style_Id is taken after the adjustment.
			if (!AnnuallyRecurringEvent.Value)
				AnnuallyRecurringEventWithYear.Value = true;
			if (FieldPublicEqual(udfDefsTable.Style_Id, StyleIdMaster.m_iValue, ref modified))
				udfDefsTable.Style_Id = StyleIdMaster.m_iValue;


			// Hotlist is compared and written separately, so each column is touched only when
			// FieldPublicEqual says so for its own value.
			if (FieldPublicEqual(udfDefsTable.Hotlist, IncludeInHotlistMaster.m_iValue, ref modified))
				udfDefsTable.Hotlist = IncludeInHotlistMaster.m_iValue;

			return fOk;
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					// The private Dispose runs first; finally guarantees the base disposal even if
					// it throws.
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
