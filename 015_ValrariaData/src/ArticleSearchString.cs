/*
 * Turns a search string into filters on a documents COM object for article queries. The
 * constructor keeps the host and login and passes the text to the base class through InitString;
 * SetFilters stores the documents object and calls the base's SetFiltersGeneric. SetupFieldInfo
 * registers the searchable friendly field names, and the Do*Filter overrides write key, equality,
 * range and subfilter terms onto the stored object, so they depend on SetFilters having run first.
 * ArticleAccess.ReadList builds one for each non-empty search.
 */
using System;
using BridaTix;

namespace Valraria.Data
{
	public class ArticleSearchString : MxSearchString
	{
		#region Attributes

		/// <summary>
		/// Null until SetFilters stores the caller's object; GeneratedDispose does not release it,
		/// and in ReadList it is ArticleAccess's own object, released by ArticleAccess.
		/// </summary>
		protected IDocuments maAccessObj;

		#endregion
		#region Constructors and Destructors

		/// <summary>
		/// Host and login are stored before InitString runs; if InitString throws, the finally
		/// block disposes the base and the exception propagates.
		/// </summary>
		public ArticleSearchString(IMaHost pMaHost, string sLoginString, string s)
		{
			var ok_ = false;

			try
			{
				maHost = pMaHost;
				loginString = sLoginString;

				InitString(s);
				ok_ = true;
			}
			finally
			{
				if (!ok_)
				{
					base.Dispose(true);
				}
			}
		}
		/// <summary>
		/// Parses an empty string and leaves host and login unset.
		/// </summary>
		public ArticleSearchString()
		{
			var ok_ = false;

			try
			{
				InitString("");
				ok_ = true;
			}
			finally
			{
				if (!ok_)
				{
					base.Dispose(true);
				}
			}
		}
		#endregion
		#region .NET generated code

		/// <summary>
		/// Same disposal pattern as ArticleAccess, but GeneratedDispose has nothing to release.
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] 
											bool bDisposing)
		{
			if (bDisposing)
			{
				try
				{
					GeneratedDispose(bDisposing);
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(bDisposing);
			}
		}

		private void GeneratedDispose(bool bDisposing)
		{
			if (bDisposing)
			{
			}
		}

		#endregion
		#region Methods

		/// <summary>
		/// The ref parameter is only read here; the stored reference is the object the caller goes
		/// on to Select with.
		/// </summary>
		public void SetFilters(ref IDocuments pMaAccessObj)
		{
			maAccessObj = pMaAccessObj;
	
			SetFiltersGeneric();
		}

		/// <summary>
		/// Registers ten fields, each allowing EQ, NEQ, LIKE, NLIKE, RANGE and NRANGE; only the
		/// creator entry accepts the user search constant and only the entry keyed by the date name
		/// accepts the date search constant. Map keys are the names DoEqualFilter and DoRangeFilter
		/// compare against.
		/// </summary>
		protected override void SetupFieldInfo()
		{
			var oFieldInfo = new MxFieldInfo(ArticleAccess.ms_arsaFieldNames[0]);
			oFieldInfo.CanEQ                      = true;
			oFieldInfo.CanNEQ                     = true;
			oFieldInfo.CanLIKE                    = true;
			oFieldInfo.CanNLIKE                   = true;
			oFieldInfo.CanRANGE                   = true;
			oFieldInfo.CanNRANGE                  = true;
			oFieldInfo.SupportDateSearchConstant  = false;
			oFieldInfo.SupportUserSearchConstant  = false;
			FieldMap.Add(ArticleAccess.ms_arsaFieldNames[0], oFieldInfo);
			
			oFieldInfo = new MxFieldInfo(ArticleAccess.ms_arsaFieldNames[30]);
			oFieldInfo.CanEQ                      = true;
			oFieldInfo.CanNEQ                     = true;
			oFieldInfo.CanLIKE                    = true;
			oFieldInfo.CanNLIKE                   = true;
			oFieldInfo.CanRANGE                   = true;
			oFieldInfo.CanNRANGE                  = true;
			oFieldInfo.SupportDateSearchConstant  = false;
			oFieldInfo.SupportUserSearchConstant  = false;
			FieldMap.Add(ArticleAccess.ms_arsaFieldNames[30], oFieldInfo);

			oFieldInfo = new MxFieldInfo(ArticleAccess.ms_arsaFieldNames[10]);
			oFieldInfo.CanEQ                      = true;
			oFieldInfo.CanNEQ                     = true;
			oFieldInfo.CanLIKE                    = true;
			oFieldInfo.CanNLIKE                   = true;
			oFieldInfo.CanRANGE                   = true;
			oFieldInfo.CanNRANGE                  = true;
			oFieldInfo.SupportDateSearchConstant  = false;
			oFieldInfo.SupportUserSearchConstant  = false;
			FieldMap.Add(ArticleAccess.ms_arsaFieldNames[10], oFieldInfo);

			oFieldInfo = new MxFieldInfo(ArticleAccess.ms_arsaFieldNames[36]);
			oFieldInfo.CanEQ                      = true;
			oFieldInfo.CanNEQ                     = true;
			oFieldInfo.CanLIKE                    = true;
			oFieldInfo.CanNLIKE                   = true;
			oFieldInfo.CanRANGE                   = true;
			oFieldInfo.CanNRANGE                  = true;
			oFieldInfo.SupportDateSearchConstant  = false;
			oFieldInfo.SupportUserSearchConstant  = false;
			FieldMap.Add(ArticleAccess.ms_arsaFieldNames[36], oFieldInfo);
				
			oFieldInfo = new MxFieldInfo(ArticleAccess.ms_arsaFieldNames[7]);
			oFieldInfo.CanEQ                      = true;
			oFieldInfo.CanNEQ                     = true;
			oFieldInfo.CanLIKE                    = true;
			oFieldInfo.CanNLIKE                   = true;
			oFieldInfo.CanRANGE                   = true;
			oFieldInfo.CanNRANGE                  = true;
			oFieldInfo.SupportDateSearchConstant  = false;
			oFieldInfo.SupportUserSearchConstant  = true;
			FieldMap.Add(ArticleAccess.ms_arsaFieldNames[7], oFieldInfo);

			oFieldInfo = new MxFieldInfo(ArticleAccess.ms_arsaFieldNames[19]);
			oFieldInfo.CanEQ                      = true;
			oFieldInfo.CanNEQ                     = true;
			oFieldInfo.CanLIKE                    = true;
			oFieldInfo.CanNLIKE                   = true;
			oFieldInfo.CanRANGE                   = true;
			oFieldInfo.CanNRANGE                  = true;
			oFieldInfo.SupportDateSearchConstant  = false;
			oFieldInfo.SupportUserSearchConstant  = false;
			FieldMap.Add(ArticleAccess.ms_arsaFieldNames[19], oFieldInfo);

			oFieldInfo = new MxFieldInfo(ArticleAccess.ms_arsaFieldNames[6]);
			oFieldInfo.CanEQ                      = true;
			oFieldInfo.CanNEQ                     = true;
			oFieldInfo.CanLIKE                    = true;
			oFieldInfo.CanNLIKE                   = true;
			oFieldInfo.CanRANGE                   = true;
			oFieldInfo.CanNRANGE                  = true;
			oFieldInfo.SupportDateSearchConstant  = false;
			oFieldInfo.SupportUserSearchConstant  = false;
			FieldMap.Add(ArticleAccess.ms_arsaFieldNames[6], oFieldInfo);

			oFieldInfo = new MxFieldInfo(ArticleAccess.ms_arsaFieldNames[3]);
			oFieldInfo.CanEQ                      = true;
			oFieldInfo.CanNEQ                     = true;
			oFieldInfo.CanLIKE                    = true;
			oFieldInfo.CanNLIKE                   = true;
			oFieldInfo.CanRANGE                   = true;
			oFieldInfo.CanNRANGE                  = true;
			oFieldInfo.SupportDateSearchConstant  = true;
			oFieldInfo.SupportUserSearchConstant  = false;
			FieldMap.Add(ArticleAccess.ms_arsaFieldNames[24], oFieldInfo);

			oFieldInfo = new MxFieldInfo(ArticleAccess.ms_arsaFieldNames[15]);
			oFieldInfo.CanEQ                      = true;
			oFieldInfo.CanNEQ                     = true;
			oFieldInfo.CanLIKE                    = true;
			oFieldInfo.CanNLIKE                   = true;
			oFieldInfo.CanRANGE                   = true;
			oFieldInfo.CanNRANGE                  = true;
			oFieldInfo.SupportDateSearchConstant  = false;
			oFieldInfo.SupportUserSearchConstant  = false;
			FieldMap.Add(ArticleAccess.ms_arsaFieldNames[15], oFieldInfo);
			
			oFieldInfo = new MxFieldInfo(ArticleAccess.ms_arsaFieldNames[21]);
			oFieldInfo.CanEQ                      = true;
			oFieldInfo.CanNEQ                     = true;
			oFieldInfo.CanLIKE                    = true;
			oFieldInfo.CanNLIKE                   = true;
			oFieldInfo.CanRANGE                   = true;
			oFieldInfo.CanNRANGE                  = true;
			oFieldInfo.SupportDateSearchConstant  = false;
			oFieldInfo.SupportUserSearchConstant  = false;
			FieldMap.Add(ArticleAccess.ms_arsaFieldNames[21], oFieldInfo);
		}
		/// <summary>
		/// A key term filters through Article.SetDocumentFilter, as ArticleAccess does for Download
		/// and Delete.
		/// </summary>
		protected override void DoKeyFilter(string sKeyValue)
		{
			Article.SetDocumentFilter(ref maAccessObj, sKeyValue);
		}

		/// <summary>
		/// Negated terms are rejected for every field, then the friendly name picks the branch by
		/// CompareTo; sField is not used, and a name matching no branch raises
		/// MxVerifyFieldSearchStringException.
		/// </summary>
		protected override void DoEqualFilter(string sFriendlyField, string sField, string sSearch, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] 
			bool bNeg)
		{
			var bNetration = bNeg;
			var sKeywords  = "";

			if (bNetration)
			{
				throw new MxSupportedKeywordSearchStringException("Negation is not supported for this field.");
			}

			if (0 == sFriendlyField.CompareTo(ArticleAccess.ms_miFieldArticleNameName))
			{
				// The name is matched as a prefix: "abc" becomes the like value "abc*".
				maAccessObj.SetLikeValue(ArticleAccess.ms_arsaFieldNames[0], sSearch + "*");
			}
			else if (0 == sFriendlyField.CompareTo(ArticleAccess.ms_miFieldArticleKeywordsName))
			{
				// Empty keyword text adds no filter and no subfilter.
				if (0 < sSearch.Length)
				{
					maAccessObj.SubFilterStart(false, false);
	
					// The characters + * % ? all become "|". Trailing bars are trimmed and one bar
					// is added back. A comma or the end of the text closes a keyword, and each closed
					// keyword is wrapped in "*". For example, "net+web,sql" becomes "net|web,sql|",
					// which sets two like values, "*net|web*" and "*sql*".
					var parser = sSearch.Replace("+", "|").Replace("*", "|").Replace("%", "|").Replace("?", "|");
					parser = parser.TrimEnd("|".ToCharArray()) + "|";
	
					// Two adjacent commas close an empty keyword, so "a,,b" sets "*a*", "**" and
					// "*b*".
					foreach(var c in parser)
					{
						if (',' == c)
						{
							var sKeyword = "*";
							maAccessObj.SetLikeValue(ArticleAccess.ms_arsaFieldNames[30], sKeyword + sKeywords + sKeyword);
							sKeywords = "";
						}
						else
						{
							sKeywords += c;
						}
					}

					// Only the last keyword loses its trailing bars; one closed by a comma keeps
					// them, so "a+,b" gives "*a|*" and "*b*".
					sKeywords = sKeywords.TrimEnd("|".ToCharArray());
					if (0 < sKeywords.Length)
					{
						maAccessObj.SetLikeValue(ArticleAccess.ms_arsaFieldNames[30], "*" + sKeywords + "*");
					}
	
					maAccessObj.SubFilterEnd();
				}
			}
			else if (0 == sFriendlyField.CompareTo(ArticleAccess.ms_miFieldArticleNumberName))
			{
				// The text is trimmed and upper-cased, everything through the first colon is
				// dropped and each "SID0" is removed before parsing: " sid0:SID0042 " becomes
				// "SID0042", then "042", giving sequence number 42.
				sSearch = sSearch.Trim().ToUpper();

				// We know how we put them in, so we can take them out
				if (0 <= sSearch.IndexOf(":"))
				{
					sSearch = sSearch.Substring(sSearch.IndexOf(":") + 1, sSearch.Length - (sSearch.IndexOf(":") + 1));
				}

				sSearch = sSearch.Replace("SID0", "");
				try
				{
					// If parsing fails, the catch below sets Status instead of Sequence_Number and
					// the error is not rethrown.
					var iSequenceNumber = Int32.Parse(sSearch);
					maAccessObj.Sequence_Number = iSequenceNumber;
				}
				catch (Exception ex)
				{
#pragma warning disable CA1031, CA1303, CA2200
					maAccessObj.Status = 9999;
#pragma warning restore CA1031, CA1303, CA2200
				}
			}
			else if (0 == sFriendlyField.CompareTo(ArticleAccess.ms_miFieldArticleStatusName))
			{
				// Convert.ToInt32 throws FormatException or OverflowException for text that is not
				// an int, and nothing here catches it.
				maAccessObj.Status = Convert.ToInt32(sSearch);
			}
			else if (0 == sFriendlyField.CompareTo(ArticleAccess.ms_miFieldArticleCreatorName))
			{
				// A documents-table key filters by its Value; any other key, or text that makes
				// MxKey throw, sets Creator_Id to "%".
				try
				{
					var sAuthorID = new MxKey(sSearch);

					if (sAuthorID.IsForObject(ArticleAccess.ms_arabAbTable))
					{
						maAccessObj.Creator_Id = sAuthorID.Value;
					}
					else
					{
						maAccessObj.Creator_Id = "%";
					}
				}
				catch (Exception ex)
				{
#pragma warning disable CA1031, CA1303, CA2200
					maAccessObj.Creator_Id = "%";
#pragma warning restore CA1031, CA1303, CA2200

				}
			}
			else if (0 == sFriendlyField.CompareTo(ArticleAccess.ms_miFieldArticleTypeName))
			{
				// The text is assigned as given; SetBinaryData stores extensions with their
				// leading dot, such as ".zip".
				maAccessObj.Extension = sSearch;
			}
			else if (0 == sFriendlyField.CompareTo(ArticleAccess.ms_miFieldArticleOwnerName))
			{
				// A documents-table key sets the upper-cased owner id and Private 1 together in a
				// subfilter opened with true; any other key sets only Private 874, and empty text
				// sets Private 0.
				if (0 < sSearch.Length)
				{
					var ownerID = new MxKey(sSearch);

					if (ownerID.IsForObject(ArticleAccess.ms_arabAbTable))
					{
						maAccessObj.SubFilterStart(true, false);
						maAccessObj.Owner_Id = ownerID.Value.ToString().ToUpper();
						maAccessObj.Private = 1;
						maAccessObj.SubFilterEnd();
					}
					else
					{
						maAccessObj.Private = 874;
					}
				}
				else
				{
					maAccessObj.Private = 0;
				}
			}
			else if (0 == sFriendlyField.CompareTo(ArticleAccess.ms_miFieldDateAndTimeName))
			{
				// Equality assigns the date text as given; range terms on this field go through
				// DoRangeFilter.
				maAccessObj.Last_Modify_Date = sSearch;
			}
			else if (0 == sFriendlyField.CompareTo(ArticleAccess.ms_miFieldTextName))
			{
				// Text and comments searches differ only in the first SetDetailIn argument.
				maAccessObj.SetDetailIn(60028, 0, sSearch, false);
			}
			else if (0 == sFriendlyField.CompareTo(ArticleAccess.ms_miFieldCommentsName))
			{
				maAccessObj.SetDetailIn(60025, 0, sSearch, false);
			}
			else
			{
				throw new MxVerifyFieldSearchStringException("Unknown field: " + sFriendlyField);
			}
		}
		/// <summary>
		/// Type 1 opens the subfilter with true as its first argument and any other type with
		/// false; the second argument is always false here.
		/// </summary>
		protected override void DoStartFilter(int iType)
		{
			maAccessObj.SubFilterStart(1 == iType, false);
		}
		/// <summary>
		/// Closes what DoStartFilter opened, so the two calls must pair.
		/// </summary>
		protected override void DoEndFilter()
		{
			maAccessObj.SubFilterEnd();
		}

		/// <summary>
		/// Only the date field takes ranges; any other raises MxVerifyFieldSearchStringException.
		/// The range sits in its own subfilter carrying bNeg, SetRange receives sField rather than
		/// the friendly name, and sMax goes through MxDateTime.ToSearchString while sMin is passed
		/// as given.
		/// </summary>
		protected override void DoRangeFilter(string sFriendlyField, string sField, string sMin, string sMax, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] 
			bool bNeg)
		{
			if (0 == sFriendlyField.CompareTo(ArticleAccess.ms_miFieldDateAndTimeName))
			{
				maAccessObj.SubFilterStart(false,bNeg);
				maAccessObj.SetRange(sField, sMin, MxDateTime.ToSearchString(sMax));
				maAccessObj.SubFilterEnd();
			}
			else
			{
				throw new MxVerifyFieldSearchStringException("Cannot set a range for a field: " + sFriendlyField);
			}
		}

		#endregion
	}
}
