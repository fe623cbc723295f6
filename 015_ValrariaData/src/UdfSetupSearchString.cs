using System;
using BridaTix;

namespace Valraria.Data
{
	/// <summary>
	/// Build SearchStrings for UDF access
	/// </summary>
	public class UdfSetupSearchString: MxSearchString
	{
		protected IUDFDefsTbl maAccessObj;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="pMaHost">Host for tables access</param>
		/// <param name="sLoginString">MaServer Login</param>
		/// <param name="s">Keyword search string</param>
		public UdfSetupSearchString( IMaHost pMaHost, string sLoginString, string s)
		{
            // If InitString throws, the base object is disposed before the exception leaves the
            // constructor.
            bool success = false;

            try
            {
                maHost = pMaHost;
                loginString = sLoginString;
                InitString( s);
                success = true;
            }
            finally
            {
                if (!success)
                {
                    base.Dispose( true);
                }
            }
		}

        /// <summary>
		/// Constructor
		/// </summary>        
        public UdfSetupSearchString() {
            bool success = false;

            try
            {
                InitString("");
                success = true;
            }
            finally
            {
                if (!success)
                {
                    base.Dispose(true);
                }
            }
        }
			
		/// <summary>
		/// Get a VERY simple filter out of the saved search string.  This is far simpler than the MxHost
		/// search string.  Varius things may not get through correctly.
		/// </summary>
		/// <param name="pMaAccessObj">Init this interface with this filter</param>
		public void SetFilters( ref IUDFDefsTbl pMaAccessObj)
		{
			// The interface is stored so that the filter callbacks run by SetFiltersGeneric can
			// write into it.
			maAccessObj = pMaAccessObj;
			SetFiltersGeneric();
		}

	
		/// <summary>
		/// Filter specific key
		/// </summary>
		/// <param name="sKeyValue">Key (really the table id) to filter on</param>
		protected override void DoKeyFilter( string sKeyValue)
		{
            UdfSetup.ApplyKeyFilter(ref maAccessObj, sKeyValue);
		}

		/// <summary>
		/// Filter an expression
		/// </summary>
		/// <param name="sFriendlyField">Friendly Field in query (might be different from schema)</param>
		/// <param name="sField">Schema Field</param>
		/// <param name="sSearch">Expression</param>
		/// <param name="bNeg">Negate the statement</param>
		protected override void DoEqualFilter( string sFriendlyField, string sField, string sSearch, bool bNeg)
		{
			// Negated comparisons are not supported and are rejected for every field.
			if( bNeg)
			{
				throw new MxSupportedKeywordSearchStringException( "!=");
			}

            // Field names are matched case-insensitively by converting them to upper case first.
            string sUField = sField.ToUpper();

            switch (sUField)
			{
                case "TYPE_ID":
                    // A value that is not numeric makes int.Parse throw FormatException.
                    maAccessObj.Type_Id = int.Parse(sSearch);
                    break;
                case "CODE_ID":
                    // An empty value or "NULL" in any case clears the filter to 0. Anything else
                    // is parsed as a key whose Value has to be an integer.
                    if ((0 != sSearch.Length) && (0 != sSearch.ToUpper().CompareTo("NULL")))
                    {
                        maAccessObj.Code_Id = int.Parse(new MxKey(sSearch).Value);
                    }
                    else
                    {
                        maAccessObj.Code_Id = 0;
                    }
                    break;
                case "STYLE_ID":
                    string[] arrKey;
                    // The value is expected as "machine/sequence", as in "3/42". Without a slash,
                    // no filter is set. Each part is parsed as unsigned and cast to int, so values
                    // above int.MaxValue become negative.
                    arrKey = sSearch.Split('/');
                    if (arrKey.Length > 1)
                    {
                        maAccessObj.Data_Machine_Id = (int) UInt32.Parse(arrKey[0]);
                        maAccessObj.Sequence_Number = (int) UInt32.Parse(arrKey[1]);
                    }
                    break;
                case "DESCRIPTION":
                    maAccessObj.Description = sSearch;
                    break;
                default:
					// Any field not listed above makes the whole search string fail.
					throw new MxVerifyFieldSearchStringException( "Unable to validate field: " + sField);
			}
		}

		/// <summary>
		/// Verify call back
		/// </summary>
		/// <param name="sField">Field in expression</param>
		/// <param name="iOpCode">Operation type</param>
		/// <param name="fldInfo">return field information on requested field</param>
		/// <returns>the adjusted field for use in expression parsing</returns>
		protected override string VerifyField( string sField, int iOpCode, ref MxFieldInfo fldInfo)
		{

			// No field information is returned, and the name is passed through unchanged.
			fldInfo = null;
			// no need to worry about literals or local fields
			return sField;
		}



		#region DisposalPattern


		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose( bool disposing)
		{
			if( disposing)
			{
				try
				{   

				}
				finally
				{

					// Base clean up
					base.Dispose( disposing);

				}
			}
			else
			{
				//Let Base Framework handle the finalize cleanup
				base.Dispose( disposing);
			}


		}


		#endregion DisposalPattern

	}

}
