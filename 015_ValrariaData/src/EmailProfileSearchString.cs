/*
 * Turns parsed search-string terms into filter values on an email profile table object.
 * Construction passes the text to InitString. SetFilters must run afterwards, because the filter
 * overrides write into the table object it stores. Only plain equality on address, type or a
 * company key is accepted, and negated terms are rejected.
 */
using System;
using BridaTix;
using System.Runtime.ExceptionServices;

namespace Valraria.Data
{
	public class EmailProfileSearchString : MxSearchString
	{
		/// <summary>
		/// Stays null until SetFilters assigns it, so DoKeyFilter and DoEqualFilter rely on
		/// SetFilters having run.
		/// </summary>
		protected IEmailProfileTbl maAccessObj;

		#region constructor/destructor
		/// <summary>
		/// Constructs a new instance of a EmailProfileSearchString object.
		/// </summary>
		public EmailProfileSearchString(IMaHost pMaHost, string sLoginString, string s) : 
			base()
		{
			try
			{
				maHost = pMaHost;
				loginString = sLoginString;
				InitString( s );
			}
			catch
			{
				// clean up 
				this.Dispose(true);
				throw;
			}
		}

		/// <summary>
		/// Constructs a new instance of a EmailProfileSearchString object.
		/// </summary>
		public EmailProfileSearchString() : 
			base()
		{
			try
			{
				InitString("");
			}
			catch
			{
				// clean up 
				this.Dispose(true);
				throw;
			}
		}

		/// <summary>
		/// Cleanup for the EmailProfileSearchString object.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
				}
				finally
				{
					// call to base
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
		#endregion		// constructor/destructor

		#region public members

		public void SetFilters(ref IEmailProfileTbl pMaAccessObj)
		{
			// Stored before SetFiltersGeneric so that filter hooks reached during that call have a
			// target.
			maAccessObj = pMaAccessObj;

			// add the filters
			this.SetFiltersGeneric();
		}

		#endregion		// public members

		#region protected members

		protected override void DoKeyFilter(string sKeyValue)
		{
			EmailProfile.LinkEmailKey(ref maAccessObj, sKeyValue);
		}
		protected override void DoEqualFilter(string sFriendlyField, string sField, string sSearch, bool bNeg)
		{
			// switch on the friendly field name
			switch (sFriendlyField)
			{
				case MxSearchStringValue.EMAIL_PROFILE_ADDRESS:
					if (bNeg)
						throw new MxVerifyFieldSearchStringException(MxSearchStringErrors.NOT_SEARCHABLE + sField);
					else
						maAccessObj.Email_Address = sSearch;
					break;

				case MxSearchStringValue.EMAIL_TYPE:
					if (bNeg)
						throw new MxVerifyFieldSearchStringException(MxSearchStringErrors.NOT_SEARCHABLE + sField);
					else
						maAccessObj.Email_Type = Convert.ToInt32(sSearch);
					break;

				case MxSearchStringValue.EMAIL_COMPANY:
					if (bNeg)
						throw new MxVerifyFieldSearchStringException(MxSearchStringErrors.NOT_SEARCHABLE + sField);
					else
					{
						// A company key carries two values: the first becomes Email_Address and
						// the second, parsed as an integer, becomes Email_Type.
						MxKey key = new MxKey( sSearch );
						if (key.IsForObject(MxObjectIdValue.COMPANY))
						{
							// The two assignments are bracketed as one sub-filter so they are
							// grouped together, not applied as separate filters.
							maAccessObj.SubFilterStart(true, false);

							maAccessObj.Email_Address = key.Value1;
							maAccessObj.Email_Type = Convert.ToInt32( key.Value2 );

							maAccessObj.SubFilterEnd();
						}
						else
							throw new MxKeyTypeException( sSearch );
					}
					break;

				default:
					// Unknown fields get NOT_SEARCHABLE when negated and INVALID_FIELD otherwise.
					if (bNeg)
						throw new MxVerifyFieldSearchStringException(MxSearchStringErrors.NOT_SEARCHABLE + sField);
					else
						throw new MxVerifyFieldSearchStringException(MxSearchStringErrors.INVALID_FIELD + sField);
			}
		}
		protected override string VerifyField(string sField, int iOpCode, ref MxFieldInfo fldInfo)
		{
			// No field metadata is provided, and the name is returned unchanged.
			fldInfo = null;

			return sField;	// not gettable
		}

		#endregion		// protected members
	}
}
