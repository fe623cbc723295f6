/*
 * Adapts its base class's search-string handling to a BridaTix sync-schedule table. The
 * constructors parse the given string, or an empty one, through InitString. SetFilters stores the
 * table and then runs SetFiltersGeneric. The start and end overrides send sub-filter calls to the
 * table stored by SetFilters, so they need that table to be set first.
 */
using Valraria.SharedUtilities;

namespace Valraria.Data
{
	public class MECISyncScheduleSearchString : MxSearchString
	{
		protected BridaTix.IMECISyncScheduleTbl maAccessObj;

		public MECISyncScheduleSearchString( BridaTix.IMaHost pMaHost, string sLoginString, string s) : base()
		{
			try
			{
				maHost = pMaHost;
				loginString = sLoginString;
				InitString( s);
			}
			catch
			{
				// If setup throws, the base resources are released before the exception is
				// rethrown, so a half-built object does not keep them.
				base.Dispose( true);
				throw;
			}
		}

		public MECISyncScheduleSearchString() : base()
		{
			try
			{
				InitString( "");
			}
			catch
			{
				base.Dispose( true);
				throw;
			}
		}

		public void SetFilters( ref BridaTix.IMECISyncScheduleTbl pMaAccessObj)
		{
			maAccessObj = pMaAccessObj;
			SetFiltersGeneric();
		}

		protected override string VerifyField( string sField, int iOpCode, ref MxFieldInfo fldInfo)
		{
			// Every field name is accepted as it is, with no field info attached.
			fldInfo = null;
			return sField;
		}

		protected override void DoStartFilter( int iType)
		{
			// Only an iType of 1 passes true as the first flag; any other value passes false.
			maAccessObj.SubFilterStart( 1 == iType, false);
		}

		protected override void DoEndFilter()
		{
			maAccessObj.SubFilterEnd();
		}

		protected override void Dispose( bool bDisposing)
		{
			base.Dispose( bDisposing);
		}
	}
}
