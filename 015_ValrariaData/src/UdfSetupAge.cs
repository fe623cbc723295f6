/*
 * Holds the setup of an age-type user-defined field: four flags (years, months, days and a
 * year-rounding option) that share one style bit master, plus a field reference string. Every
 * constructor runs Reset. Reset creates the master before the flags that bind to it by ref,
 * registers each new field in FieldList once, and sets the default style value last.
 * SetFromUdfDefTable and SaveToUdfDefTable move that master value to and from the Style_Id column
 * of the UDF definitions table, after the base class handles its own columns. A constructor that
 * fails releases base resources and rethrows.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using Valraria;

namespace Valraria.Data
{
	[Serializable]
	public class UdfSetupAge : UdfSetup
	{
		/// <summary>
		/// Bit store shared by the four flag fields; its integer is what goes to and from Style_Id.
		/// </summary>
		internal MxBitMaster StyleIdMaster;
		public MxBoolean AgeShowYear = null;
		public MxBoolean AgeShowMonth = null;
		public MxBoolean AgeShowDay = null;
		public MxBoolean AgeRoundYear = null;
		public MxString FieldRef = null;

		//------------------------------------------------------------------------------
		//------------------------------------------------------------------------------
		public UdfSetupAge()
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
				// Releases what the base constructor already acquired before the exception
				// propagates; throw; keeps the original stack trace.
				base.Dispose(true);
				/////////////////////////////
				throw;
			}
		}

		//------------------------------------------------------------------------------
		public UdfSetupAge(UdfSetupFor udfSetupFor)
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
		public UdfSetupAge(UdfSetupAge udfSetupAge)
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
				this.CloneBaseProperties(udfSetupAge);
				/////////////////////////////
				// copy from the actual class
				this.StyleIdMaster.m_iValue = udfSetupAge.StyleIdMaster.m_iValue;
				// Reset has already created these targets, so these lines copy values into this
				// instance's own objects rather than sharing the source's objects.
				this.FieldRef.m_sValue = udfSetupAge.FieldRef.m_sValue;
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
			// On the first call the master is null and is created; on later calls the same object
			// is zeroed, so flags built against it by ref stay bound to it.
			if (!object.ReferenceEquals(this.StyleIdMaster, null))
				this.StyleIdMaster.m_iValue = 0;
			else
				StyleIdMaster = new MxBitMaster((0));
			////////////////////////////////////////
			if (!object.ReferenceEquals(this.AgeShowYear, null))
				this.AgeShowYear.master.m_iValue = 0;
			else
			{
				////////////////////////////////////////
				//Behaviour
				AgeShowYear = new MxBoolean(
					StringTableItem.GetAt((Int32)StringTableItemStringId.kUDF_CalculateYears),
					populateFieldLabels ? StringTableItem.GetAt((Int32)StringTableItemStringId.kUDF_CalculateYears) : "",
					ref StyleIdMaster,
					1,
					false, true);
				// The field is added only when it is created, so repeated Reset calls put no
				// duplicates into FieldList.
				FieldList.Add(AgeShowYear);
			}
			////////////////////////////////////////
			if (!object.ReferenceEquals(this.AgeShowMonth, null))
				this.AgeShowMonth.master.m_iValue = 0;
			else
			{
				////////////////////////////////////////
				//Behaviour
				AgeShowMonth = new MxBoolean(
					StringTableItem.GetAt((Int32)StringTableItemStringId.kUDF_CalculateMonths),
					populateFieldLabels ? StringTableItem.GetAt((Int32)StringTableItemStringId.kUDF_CalculateMonths) : "",
					ref StyleIdMaster,
					2,
					false, true);
				FieldList.Add(AgeShowMonth);
			}
			////////////////////////////////////////
			if (!object.ReferenceEquals(this.AgeShowDay, null))
				this.AgeShowDay.master.m_iValue = 0;
			else
			{
				////////////////////////////////////////
				//Behaviour
				AgeShowDay = new MxBoolean(
					StringTableItem.GetAt((Int32)StringTableItemStringId.kUDF_CalculateDays),
					populateFieldLabels ? StringTableItem.GetAt((Int32)StringTableItemStringId.kUDF_CalculateDays) : "",
					ref StyleIdMaster,
					4,
					false, true);
				FieldList.Add(AgeShowDay);
			}
			////////////////////////////////////////
			if (!object.ReferenceEquals(this.AgeRoundYear, null))
				this.AgeRoundYear.master.m_iValue = 0;
			else
			{
				////////////////////////////////////////
				//Behaviour
				AgeRoundYear = new MxBoolean(
					StringTableItem.GetAt((Int32)StringTableItemStringId.kUDF_RoundYearsExcludeMonthDay),
					populateFieldLabels ? StringTableItem.GetAt((Int32)StringTableItemStringId.kUDF_RoundYearsExcludeMonthDay) : "",
					ref StyleIdMaster,
					8,
					false, true);
				FieldList.Add(AgeRoundYear);
			}
			////////////////////////////////////////
			//FieldRef
			if (!object.ReferenceEquals(this.FieldRef, null))
				this.FieldRef.m_sValue = "";
			else
			{
				////////////////////////////////////////
				//Misc
				FieldRef = new MxString(
					StringTableItem.GetAt((Int32)StringTableItemStringId.kUDF_FieldRefNrcl),
					populateFieldLabels ? StringTableItem.GetAt((Int32)StringTableItemStringId.kUDF_FieldRefNrcl) : "",
					0, 20000, true);
				FieldList.Add(FieldRef);
			}
			// Applied after all flags are cleared, so a fresh or reset setup starts with this
			// style value rather than zero; SetFromUdfDefTable replaces it with the stored
			// Style_Id.
			StyleIdMaster.m_iValue = 1537;
		}

		internal override bool SetFromUdfDefTable(BridaTix.IUDFDefsTbl udfDefsTable)
		{
			bool fOk = LoadBase(udfDefsTable);

			// Style_Id is taken even when LoadBase reports failure; the caller sees the failure
			// only through the returned flag.
			StyleIdMaster.m_iValue = udfDefsTable.Style_Id;
			return fOk;
		}

		internal override bool SaveToUdfDefTable(BridaTix.IUDFDefsTbl udfDefsTable, bool createNew, ref bool modified)
		{
			bool fOk = SaveBase(udfDefsTable, createNew, ref modified);

			// FieldPublicEqual's result decides whether the column is written, and modified is
			// passed to it by reference; the method returns SaveBase's result, not the outcome of
			// this write.
			if (FieldPublicEqual(udfDefsTable.Style_Id, StyleIdMaster.m_iValue, ref modified))
				udfDefsTable.Style_Id = StyleIdMaster.m_iValue;

			return fOk;
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			// The parameterless private Dispose runs first, and the finally block makes sure the
			// base class is disposed even if it throws.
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
				// With disposing false, only the base is told to release; nothing of this class is
				// touched.
				base.Dispose(false);
				/////////////////////////////
			}
		}
	}
}
