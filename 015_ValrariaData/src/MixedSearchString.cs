/*
 * Turns search criteria into two filter texts: one evaluated against the address book and one
 * against other objects. SetFilters stores the account and hands control to the base class's
 * SetFiltersGeneric. The overridden Do* hooks build each criterion's fragment with base Make*
 * helpers or by direct concatenation, and pass it to TackOnFilter. Names prefixed "WNDUDF", and
 * UDF keys whose type id appears in addressBookUdfTypeIds, go to the address book text; everything
 * else goes to the other text. Group markers go to both texts and DoEndFilter closes them, so both
 * strings must be set, as InitializeSearchStrings does, before any criterion is added.
 */
using BridaTix;  
using System;
using System.Collections;
using System.Text;
using System.Runtime.InteropServices;

namespace Valraria.Data
{


	public class MixedSearchString : MxSearchString
	{
		/// <summary>
		/// If InitString throws, the base is disposed before the exception is rethrown, so a caller
		/// that never receives the object is not left to dispose it.
		/// </summary>
		public MixedSearchString ( IMaHost pMaHost, string sLoginString, 
								   string s )
		{
			try
			{
				this.maHost = pMaHost;
				this.loginString = sLoginString;
				InitString(s);
			}
			catch
			{
				base.Dispose(true);
				throw;
			}
		}

		/// <summary>
		/// Same dispose-and-rethrow guard as above, starting from an empty search text with host
		/// and login left unset.
		/// </summary>
		public MixedSearchString ()
		{
			try
			{
				InitString(""); 
			}
			catch
			{
				base.Dispose(true);
				throw;
			}
		}
		
		protected IAccount maAccessObj = null;
		/// <summary>
		/// When this is null, or a key's type id is absent from it, IsUDFField reports false and
		/// UDF criteria land in filterString, so it must be filled before filters are applied for
		/// anything to reach the address book text.
		/// </summary>
		public ArrayList addressBookUdfTypeIds = null;
			// this contains all the udf type ids of those udfs which are to be searched on
			// the address book, without any data type specifiers etc.
		internal string bliString;
		/// <summary>
		/// Both strings start null, and TackOnFilter and RemoveLastCharacter call members on them,
		/// so InitializeSearchStrings must run before the first criterion is added.
		/// </summary>
		internal string filterString;

		/// <summary>
		/// The parameter is passed by ref but only read; the account is stored first so it is
		/// already set while SetFiltersGeneric runs.
		/// </summary>
		public void SetFilters ( ref IAccount pMaAccessObj )
		{
			this.maAccessObj = pMaAccessObj;
			SetFiltersGeneric();
		}

		/// <summary>
		/// Accepts every field name unchanged and leaves fldInfo untouched, so no field is rejected
		/// here.
		/// </summary>
		protected override string VerifyField ( string sField, int iOpCode,
													ref MxFieldInfo fldInfo )
		{
			return sField;
		}

		/// <summary>
		/// Quotes each entry and joins the entries with '&amp;', then wraps the result: for entries
		/// a and b the fragment is ^LIST""a"&amp;"b"&amp;, and an empty list gives ^LIST"&amp;.
		/// List criteria always go to filterString.
		/// </summary>
		protected override void DoListFilter ( ArrayList pList )
		{
			StringBuilder sb = new StringBuilder("");
			bool bFirst = true;   // for the leading separator

			foreach ( string listString in pList )
			{
				if ( false == bFirst )
					sb.Append("&");
				sb.Append("\"");
				sb.Append(listString);
				sb.Append("\"");
				bFirst = false;
			}
			TackOnFilter(ref filterString, "^LIST\"" + sb.ToString() + "&");
		}

		protected override void DoFlistFilter ( string sFavoriteListKeyValue )
		{
			TackOnFilter(ref filterString, MakeFLIST(sFavoriteListKeyValue));
		}

		/// <summary>
		/// Type 1 opens a group with "&amp;$$$$", any other value with "&amp;$$". The marker goes
		/// into both strings so each keeps the same group structure; on an empty string it is
		/// appended with no separator, giving "&amp;$$".
		/// </summary>
		protected override void DoStartFilter ( int iType )
		{
			string strStart;

			if ( 1 == iType )
				strStart = "&$$$$";
			else
				strStart = "&$$"; 
			TackOnFilter(ref bliString, strStart);
			TackOnFilter(ref filterString, strStart);
		}

		/// <summary>
		/// Closes the current group in both strings; a group that received no criterion leaves a
		/// bare marker at the end, and RemoveLastCharacter strips it.
		/// </summary>
		protected override void DoEndFilter()
		{
			bliString = RemoveLastCharacter(bliString);
			filterString  = RemoveLastCharacter(filterString);
		}

		/// <summary>
		/// Routing is decided on the original name, before "WNDUDF" is removed: "WNDUDFCITY" yields
		/// a fragment on CITY that goes to bliString, while "CITY" goes to filterString. Replace
		/// removes every occurrence of "WNDUDF", not just the prefix.
		/// </summary>
		protected override void DoLikeFilter ( string sFriendlyField, string sField, 
											   string sSearch, [MarshalAs(UnmanagedType.U1)] bool bNeg )
		{
			string strSearchFilter;

			if ( bNeg )
				strSearchFilter = MakeNLIKE( sFriendlyField.Replace("WNDUDF", ""),
											 sSearch );
			else
				strSearchFilter = MakeLIKE( sFriendlyField.Replace("WNDUDF", ""), 
											sSearch ); 
			if ( IsBLIField(sFriendlyField) )
			{
				TackOnFilter(ref bliString, strSearchFilter);
			}
			else
			{
				TackOnFilter(ref filterString, strSearchFilter);
			}
		}

		/// <summary>
		/// Same routing and name stripping as DoLikeFilter, with an equality fragment instead of a
		/// pattern match.
		/// </summary>
		protected override void DoEqualFilter ( string sFriendlyField, string sField, 
												string sSearch, [MarshalAs(UnmanagedType.U1)] bool bNeg )
		{
			string strSearchFilter;

			if ( bNeg )
				strSearchFilter = MakeNEQ( sFriendlyField.Replace("WNDUDF", ""), 
										   sSearch );
			else
				strSearchFilter = MakeEQ( sFriendlyField.Replace("WNDUDF", ""), 
										  sSearch );  
			if ( IsBLIField(sFriendlyField) )
			{
				TackOnFilter(ref bliString, strSearchFilter);
			}
			else
			{
				TackOnFilter(ref filterString, strSearchFilter);
			}
		}

		/// <summary>
		/// Note criteria are never routed to the address book text, whatever their fields.
		/// </summary>
		protected override void DoWnoteFilter ( string sNoteText, string sStartDate,
												string sEndDate, string sTypes,
												string sCreator, string sOwner, 
												string sCategory, string sMode, 
												[MarshalAs(UnmanagedType.U1)] bool bNeg )
		{
			if ( bNeg )
				TackOnFilter(ref filterString, MakeNWNOTE( sNoteText, sStartDate, sEndDate, sTypes,
								  sCreator, sOwner, sCategory, sMode ));
			else
				TackOnFilter(ref filterString, MakeWNOTE ( sNoteText, sStartDate, sEndDate, sTypes,
								  sCreator, sOwner, sCategory, sMode )); 
		}

		protected override void DoWdocFilter ( string sDocText, string sStartDate,
											   string sEndDate, string sDocName, 
											   string sMinimumSize, 
											   string sCreator, string sOwner, 
											   string sCategory, [MarshalAs(UnmanagedType.U1)]bool bNeg )
		{
			if ( bNeg )
				TackOnFilter(ref filterString, MakeNWDOC( sDocText, sStartDate, sEndDate, sDocName, sMinimumSize, 
								 sCreator, sOwner, sCategory ));
			else
				TackOnFilter(ref filterString, MakeWDOC ( sDocText, sStartDate, sEndDate, sDocName, sMinimumSize, 
								 sCreator, sOwner, sCategory ));  
		}

		protected override void DoKeyFilter ( string sKeyValue )
		{
			TackOnFilter(ref filterString, MakeKEY(sKeyValue));
		}

		/// <summary>
		/// The START_UDF_KEY marker in the generated fragment is swapped for a branch-specific BLI
		/// variant whichever string receives it. Routing here uses IsUDFField on the key rather
		/// than the WNDUDF prefix.
		/// </summary>
		protected override void DoEqualFilterUDF ( string sFieldKey, string sSearch, 
												   [MarshalAs(UnmanagedType.U1)] bool bNeg )
		{
			string strSearchFilter;

			if ( bNeg )
				strSearchFilter = MakeNEQ(sFieldKey, sSearch).Replace
										 (MxSearchString.START_UDF_KEY, MxSearchString.START_UDF_KEY_BLI1);
			else
				strSearchFilter = MakeEQ(sFieldKey, sSearch).Replace
										(MxSearchString.START_UDF_KEY, MxSearchString.START_UDF_KEY_BLI2);
			if ( IsUDFField(sFieldKey) )
			{
				TackOnFilter(ref bliString, strSearchFilter);
			}
			else
			{
				TackOnFilter(ref filterString, strSearchFilter);
			}
		}

		/// <summary>
		/// Built by plain concatenation, so the fragment keeps its START_FILTER_*_IN_UDF opening
		/// with no BLI substitution.
		/// </summary>
		protected override void DoExactInFilterUDF ( string sFieldKey, string sSearch, 
													 [MarshalAs(UnmanagedType.U1)] bool bNeg )
		{
			string strSearchFilter;

			if ( bNeg )
				strSearchFilter = MxSearchString.START_FILTER_NOT_EQUAL_IN_UDF +
										sFieldKey + MxSearchString.EQUAL_IN_UDF + sSearch + 
										MxSearchString.END_UDF_FILTER;
			else
				strSearchFilter = MxSearchString.START_FILTER_EQUAL_IN_UDF +
										sFieldKey + MxSearchString.EQUAL_IN_UDF + sSearch + 
										MxSearchString.END_UDF_FILTER;
			if ( IsUDFField(sFieldKey) )
			{
				TackOnFilter(ref bliString, strSearchFilter);
			}
			else
			{
				TackOnFilter(ref filterString, strSearchFilter);
			}
		}

		/// <summary>
		/// Follows DoEqualFilterUDF, with each branch substituting its own BLI marker into the
		/// pattern fragment.
		/// </summary>
		protected override void DoLikeFilterUDF ( string sFieldKey, string sSearch, 
												  [MarshalAs(UnmanagedType.U1)] bool bNeg )
		{
			string strSearchFilter;

			if ( bNeg )
				strSearchFilter = MakeNLIKE(sFieldKey, sSearch).Replace
											 (START_UDF_KEY, START_UDF_KEY_BLI3);
			else
				strSearchFilter = MakeLIKE(sFieldKey, sSearch).Replace
										    (START_UDF_KEY, START_UDF_KEY_BLI4);
			if ( IsUDFField(sFieldKey) )
			{
				TackOnFilter(ref bliString, strSearchFilter);
			}
			else
			{
				TackOnFilter(ref filterString, strSearchFilter);
			}
		}

		protected override void DoRangeFilterUDF ( string sFieldKey, string sMin, 
												   string sMax, [MarshalAs(UnmanagedType.U1)] bool bNeg )
		{
			string strSearchFilter;

			if ( bNeg )
				strSearchFilter = MakeNRANGE(sFieldKey, sMin, sMax).Replace
											  ( START_UDF_KEY, START_UDF_KEY_BLI5 );
			else
				strSearchFilter = MakeRANGE(sFieldKey, sMin, sMax).Replace
											 (START_UDF_KEY, START_UDF_KEY_BLI6);
			if ( IsUDFField(sFieldKey) )
			{
				TackOnFilter(ref bliString, strSearchFilter);
			}
			else
			{
				TackOnFilter(ref filterString, strSearchFilter);
			}
		}

		/// <summary>
		/// Both branches replace START_UDF_KEY before routing, and the destination depends only on
		/// IsUDFField.
		/// </summary>
		protected override void DoAgeRangeFilterUDF ( string sFieldKey, string sSearch,
													  string sDateMin, string sDateMax, 
													  [MarshalAs(UnmanagedType.U1)] bool bNeg )
		{
			string strSearchFilter;

			if ( bNeg )
				strSearchFilter = MakeNAGERANGE(sFieldKey, sSearch, sDateMin, sDateMax).Replace
											     ( START_UDF_KEY, START_UDF_KEY_BLI7 );
			else
				strSearchFilter = MakeAGERANGE(sFieldKey, sSearch, sDateMin, sDateMax).Replace
											    ( START_UDF_KEY, START_UDF2_KEY_BLI8 );
			if ( IsUDFField(sFieldKey) )
			{
				TackOnFilter(ref bliString, strSearchFilter);
			}
			else
			{
				TackOnFilter(ref filterString, strSearchFilter);
			}
		}
        
		/// <summary>
		/// A range over a named field, stripped and routed by the WNDUDF prefix as in DoLikeFilter.
		/// </summary>
		protected override void DoRangeFilter ( string sFriendlyField, string sField, 
												string sMin, string sMax, 
												[MarshalAs(UnmanagedType.U1)] bool bNeg )
		{
			string strSearchFilter;

			if ( bNeg )
				strSearchFilter = MakeNRANGE(sFriendlyField.Replace("WNDUDF", ""), sMin, sMax);
			else
				strSearchFilter = MakeRANGE(sFriendlyField.Replace("WNDUDF", ""), sMin, sMax);
			if ( IsBLIField(sFriendlyField) )
			{
				TackOnFilter(ref bliString, strSearchFilter);
			}
			else
			{
				TackOnFilter(ref filterString, strSearchFilter);
			}
		}

		/// <summary>
		/// For the text abc the fragment is $"$$"abc"$. Because it ends with "$", a criterion added
		/// right after it is appended with no "&amp;" separator.
		/// </summary>
		protected override void DoPhraseFilter ( string sSearchText )
		{
			StringBuilder sb = new StringBuilder();

			sb.Append( "$\"" );
			sb.Append( "$$\"" );
			sb.Append( sSearchText );
			sb.Append( "\"$" );
			TackOnFilter(ref filterString, sb.ToString());
		}

		// The criteria searched on the address book itself, and those searched on the other objects.
		public string AddressBookSearchString { get { return bliString; } }
		public string OtherObjectSearchString { get { return filterString; } }

		/// <summary>
		/// Besides giving the strings a value, this clears the results of an earlier run, since
		/// every hook only appends.
		/// </summary>
		public void InitializeSearchStrings()
		{
			bliString = "";
			filterString = "";
		}

		/// <summary>
		/// Passes the flag through to the base unchanged; both branches have the same effect.
		/// </summary>
		protected override void Dispose ([MarshalAs(UnmanagedType.U1)] bool b )
		{
			if ( b != true )
			{
				base.Dispose( false );
			}
			else
			{
				base.Dispose( true );
			}
		}

		// implementation for validation
		[return: MarshalAs(UnmanagedType.U1)]
		private bool IsUDFField(string sFieldKey)
		{
			// Keys for address book formats 1 or 2 take their type id from Value1, and UDFP2 keys
			// take it from Value. Any other key leaves the id empty and yields false.
			MxKey key;
			string udfTypeId;
			bool bFound = false;
			try
			{
				udfTypeId = "";
				key = new MxKey(sFieldKey);
				if (!(key.IsForObject(Tokens.UDFFmtAddressBook1) || key.IsForObject(Tokens.UDFFmtAddressBook2)))
				{
					if (key.IsForObject(Tokens.UDFP2FmtAddressBook))
					{
						udfTypeId = key.Value;
					}
				}
				else
				{
					udfTypeId = key.Value1;
				}
				// CompareTo is culture-sensitive, so a match means equal under the current culture
				// rather than ordinally identical.
				if (udfTypeId.Length > 0 && this.addressBookUdfTypeIds != null)
				{
					foreach (string typeId in this.addressBookUdfTypeIds)
					{
						if (0 == typeId.CompareTo(udfTypeId))
						{
							bFound = true;
							break;
						}
					}
				}
			}
			catch(Exception)
			{
				// Any exception, such as a key MxKey cannot parse or a non-string entry in the
				// list, counts the key as not for the address book, so its fragment goes to
				// filterString.
				bFound = false;
			}
			return bFound;
		}

		// If a string starts w/ "WNDUDF", it is a address book udf filed
		[return: MarshalAs(UnmanagedType.U1)]
		private bool IsBLIField(string sField)
		{
			// A case-sensitive prefix test on the unstripped name.
			return sField.StartsWith("WNDUDF");
		}

		// Either of the following requirement should be satisfied for tacking on filters with respective fields:
		// 1. The newly tacked on filter begins a group or 
		// 2. should be tacked on like a continued filter
		private void TackOnFilter(ref string sTarget, string sFilter)
		{
			// Trailing whitespace is ignored when testing for "$". An empty target, or one ending
			// in "$", takes the fragment directly; anything else gets "&" first. So "A" plus "B"
			// gives "A&B", and "&$$" plus "B" gives "&$$B".
			StringBuilder sb = new StringBuilder(sTarget);
			if (!sTarget.TrimEnd(new char[0]).EndsWith("$"))
			{
				if (sTarget.Length != 0)
				{
					sb.Append("&");
				}
			}
			sb.Append(sFilter);
			sTarget = sb.ToString();
		}

		// This method trims off any extra $'s, from the end of the current filter string.
		private string RemoveLastCharacter(string sFilter)
		{
			string sResult;
			// Each suffix begins with "&", so at most one matches. A bare trailing marker is cut
			// off, so "X&$$" becomes "X". A string ending in a criterion gets "&" appended
			// instead, so "&$$A" becomes "&$$A&".
			if (sFilter.EndsWith("&$$$$$"))
				sResult = sFilter.Substring(0, sFilter.Length - 5);
			else if (sFilter.EndsWith("&$$$$"))
				sResult = sFilter.Substring(0, sFilter.Length - 4);
			else if (sFilter.EndsWith("&$$$"))
				sResult = sFilter.Substring(0, sFilter.Length - 4);
			else if (sFilter.EndsWith("&$$"))
				sResult = sFilter.Substring(0, sFilter.Length - 3);
			else
				sResult = sFilter + "&";
			return sResult;
		}
	}
}
