/*
 * Holds the setup of a table-type user-defined field: a single-selection flag on a style bit
 * master, and a list of table items. Reset builds the master before the flag that binds to it by
 * ref, registers the flag once, and gives the setup a fresh item list. Load and save move only the
 * style master to and from Style_Id, after the base class handles its own columns.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using Valraria;

namespace Valraria.Data
{
	[Serializable]
	public class UdfSetupTable : UdfSetup
	{
		/// <summary>
		/// Replaced by a new, empty list on every Reset.
		/// </summary>
		public UdfSetupTableItemList	Items;
		internal MxBitMaster StyleIdMaster;
		public MxBoolean SingleSelection = null;

		//------------------------------------------------------------------------------
		//------------------------------------------------------------------------------
		public UdfSetupTable()
			:base()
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
			catch(Exception)
			{
				// Disposes base resources before rethrowing, so a failed Reset does not leave them
				// held.
				base.Dispose(true);
				/////////////////////////////
				throw;
			}
		}

		//------------------------------------------------------------------------------
		public UdfSetupTable(UdfSetupFor udfSetupFor)
			:base()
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
			catch(Exception)
			{
				base.Dispose(true);
				/////////////////////////////
				throw;
			}
		}

		//------------------------------------------------------------------------------
		public UdfSetupTable(UdfSetupTable udfSetupTable)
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
				this.CloneBaseProperties(udfSetupTable);
				/////////////////////////////
				// copy from the actual class
				this.StyleIdMaster.m_iValue = udfSetupTable.StyleIdMaster.m_iValue;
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
			// Created on the first Reset and zeroed afterwards; SingleSelection is built against
			// it by ref, so it has to exist first.
			if (!object.ReferenceEquals(this.StyleIdMaster, null))
				this.StyleIdMaster.m_iValue = 0;
			else
				StyleIdMaster = new MxBitMaster((0));
			////////////////////////////////////////
			if (!object.ReferenceEquals(this.SingleSelection, null))
				this.SingleSelection.master.m_iValue = 0;
			else
			{
				////////////////////////////////////////
				//Behaviour
				SingleSelection = new MxBoolean(
					StringTableItem.GetAt((Int32)StringTableItemStringId.kUDFSingleSelection),
					populateFieldLabels ? StringTableItem.GetAt((Int32)StringTableItemStringId.kUDFSingleSelection) : "",
					ref StyleIdMaster,
					1,
					false, true);
				// Added only on creation, so calling Reset again adds no duplicate to FieldList.
				FieldList.Add(SingleSelection);
			}
			// Unlike the other setups, the default style value here is zero, so a new table setup
			// holds 0 until SetFromUdfDefTable loads Style_Id.
			StyleIdMaster.m_iValue = 0;
			// A new list object is made each time, so items held before the reset are dropped from
			// this setup; any code keeping the old list still sees it.
			Items = new UdfSetupTableItemList();
		}

		internal override bool SetFromUdfDefTable(BridaTix.IUDFDefsTbl udfDefsTable)
		{
			bool fOk = LoadBase(udfDefsTable);

			StyleIdMaster.m_iValue = udfDefsTable.Style_Id;
			return fOk;
		}

		internal override bool SaveToUdfDefTable(BridaTix.IUDFDefsTbl udfDefsTable, bool createNew, ref bool modified)
		{
			bool fOk = SaveBase(udfDefsTable, createNew, ref modified);

			// The column is written only when FieldPublicEqual returns true; modified is passed to
			// it by reference.
			if (FieldPublicEqual(udfDefsTable.Style_Id, StyleIdMaster.m_iValue, ref modified))
				udfDefsTable.Style_Id = StyleIdMaster.m_iValue;

			return fOk;
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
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
