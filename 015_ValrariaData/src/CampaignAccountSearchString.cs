using System;
using System.Xml.Serialization;
using System.Runtime.InteropServices;


namespace Valraria.Data
{
	///<summary>
	///<para>Searchstring helper class for the 'CampaignAccount' business object.</para>
	///</summary>
	public class CampaignAccountSearchString : MxSearchString
	{
		// CampaignAccount access object.
		protected BridaTix.ICampaignAccounts maAccessObj;


		/// <summary>
		/// Host and login are stored before InitString, which may parse the string and need them; a
		/// failure disposes the base.
		/// </summary>
		public CampaignAccountSearchString(BridaTix.IMaHost pMaHost, String sLoginString, String s):base()
		{
			bool bOkToDispose = false;

			try
			{
				maHost					= pMaHost;
				loginString				= sLoginString;

				InitString(s);
				bOkToDispose = true;
			}
			finally
			{
				if (false == bOkToDispose)
					base.Dispose(true);
			}
		}

		public CampaignAccountSearchString():base()
		{
			bool bOkToDispose = false;

			try
			{
				// An empty search string yields no filters.
				InitString("");
				bOkToDispose = true;
			}
			finally
			{
				if (false == bOkToDispose)
					base.Dispose(true);
			}
		}

		private void maReleaseRelease()
		{
		}

		public void SetFilters(ref BridaTix.ICampaignAccounts pMaAccessObj)
		{
			// Filters are written straight onto the caller's access object; the caller must clear
			// it beforehand, as ReadList does.
			maAccessObj		= pMaAccessObj;

			SetFiltersGeneric();
		}



		// Member functions supporting any filtering semantics not already
		// embodied in the concrete class itself.

		protected override void SetupFieldInfo()
		{
		}

		/// <summary>
		/// A key filter narrows the select to the one record named by the key.
		/// </summary>
		protected override void DoKeyFilter(String sKeyValue)
		{
			CampaignAccount.GenerateValrariaKeyStatic(ref maAccessObj, sKeyValue);
		}

		/// <summary>
		/// Equality filters are never supported; both branches throw, with a field-specific message
		/// only for the non-negated case.
		/// </summary>
		// Message texts the filters use: each holds its own name.
		private const string mxnse = "mxnse";
		private const string enoh = "enoh";
		private const string mei = "mei";

		protected override void DoEqualFilter(String sFriendlyField, String sField, String sSearch, Boolean bNeg)
		{
			if (false == bNeg)
				 throw new MxVerifyFieldSearchStringException(mxnse+sFriendlyField);

			throw new MxSupportedKeywordSearchStringException(enoh);
		}

		protected override void DoStartFilter(int iType)
		{
			// This query type is accepted and adds no filter; every other type throws.
			if (iType == (int)QRYTYPE_flags.QRY_NOTNOTEQUAL)
			{
				// No data returned, but a successful search.
				return;
			}
			else if (iType == (int)QRYTYPE_flags.QRY_NOTPARTIAL)
			{
				throw new MxSupportedKeywordSearchStringException(mei);
			}

			throw new MxSupportedKeywordSearchStringException();
		}

		protected override void DoEndFilter()
		{
		}



		/// <summary>
		/// Dispose of this access object and any resources held, including
		/// any native COM objects held. This method was added so code could
		/// force the clean up of native COM objects. This method must remain
		/// "protected" so no consumer can access it by mistake. Marshal.ReleaseComObject
		/// has it's own "Dispose" method of the same name. We don't want to
		/// "override" that by accident. So code which wishes to force the
		/// clean up of the native COM objects must cast this to type "IDisposable"
		/// and then call the dispose method.
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			if (true == disposing)
			{
				try
				{
					maReleaseRelease();
				}
				finally
				{
					// Do this after ours so any exceptions
					// raised from above are naturally tunneled through.
					base.Dispose(true);
				}
			}
			else
				base.Dispose(false);
		}
	}
}
