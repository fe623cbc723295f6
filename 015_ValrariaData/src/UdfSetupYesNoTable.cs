/*
 * Holds the setup of a yes/no table user-defined field, which has no style flags of its own, only
 * a list of table items. Reset clears the base and gives the setup a fresh item list. Loading
 * reads only the base columns, while saving stores the fixed style value 3.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using Valraria;

namespace Valraria.Data
{
	[Serializable]
	public class UdfSetupYesNoTable : UdfSetup
	{
		/// <summary>
		/// Reset replaces this with a new, empty list each time.
		/// </summary>
		public UdfSetupTableItemList	Items;
		//------------------------------------------------------------------------------
		//------------------------------------------------------------------------------
		public UdfSetupYesNoTable()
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
				// Base resources are released before the exception propagates with its original
				// stack.
				base.Dispose(true);
				/////////////////////////////
				throw;
			}
		}

		//------------------------------------------------------------------------------
		public UdfSetupYesNoTable(UdfSetupFor udfSetupFor)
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
		public UdfSetupYesNoTable(UdfSetupYesNoTable udfSetupYesNoTable)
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
				this.CloneBaseProperties(udfSetupYesNoTable);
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
			Items = new UdfSetupTableItemList();
		}

		internal override bool SetFromUdfDefTable(BridaTix.IUDFDefsTbl udfDefsTable)
		{
			// Style_Id from the table is not read; nothing in this class keeps it.
			return LoadBase(udfDefsTable);
		}

		internal override bool SaveToUdfDefTable(BridaTix.IUDFDefsTbl udfDefsTable, bool createNew, ref bool modified)
		{
			bool fOk = SaveBase(udfDefsTable, createNew, ref modified);

			// The constant 3 is compared against the stored Style_Id and written only when
			// FieldPublicEqual returns true, so the only style value this class ever writes is 3.
			if (FieldPublicEqual(udfDefsTable.Style_Id, 3, ref modified))
				udfDefsTable.Style_Id = 3;

			return fOk;
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			// The private Dispose runs first, then the base is disposed in finally even if Dispose
			// throws; with disposing false, only the base is called.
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
