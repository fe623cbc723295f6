/*
 * Adapts the MxSearchString parser to a security-group data object. The base class parses the text
 * and calls DoStartFilter, DoEndFilter and DoKeyFilter, and these forward to the object given to
 * SetFilters. That object must be set by SetFilters before SetFiltersGeneric runs.
 */
using System;
using System.Resources;

using BridaTix;

namespace Valraria.Data
{
	public class GroupSearchString : MxSearchString
	{
		#region Protected Props

		// MaAccess properties
		protected ISecurityGroup		maAccessObj;

		#endregion
		
		#region Constructors

		public GroupSearchString( IMaHost pMaHost, string sLoginString, string s ) : base()
		{
			bool bKeepObject = false;

			try
			{
				maHost = pMaHost;
				loginString = sLoginString;
				InitString(s);
				bKeepObject = true;
			}
			finally
			{
				if( !bKeepObject )
					base.Dispose(true);
			}
		}

		/// <summary>
		/// Starts from an empty search string and sets no host or login string.
		/// </summary>
		public GroupSearchString() : base()
		{
			bool bKeepObject = false;

			try
			{
				InitString("");
				bKeepObject = true;
			}
			finally
			{
				if( !bKeepObject )
					base.Dispose(true);
			}
		}

		#endregion
		

		#region Filter Methods

		private void CleanupMaAccessObjects()
		{
		}

		public void SetFilters( ref ISecurityGroup pMaAccessObj )
		{
			// object will exist outside
			maAccessObj = pMaAccessObj;
			SetFiltersGeneric();
		}

		protected override void DoStartFilter( int iType )
		{
			// An iType of 1 passes true as the first argument; any other value passes false.
			maAccessObj.SubFilterStart( (1 == iType ? true : false), false );
		}

		protected override void DoEndFilter()
		{
			maAccessObj.SubFilterEnd();
		}

		protected override void DoKeyFilter( string sKeyValue )
		{
			// Key filters use the same static Group.Read that GroupAccess uses for its key
			// lookups.
			Group.Read( ref maAccessObj, sKeyValue );
		}

		#endregion

		#region Utility Methods

		/// <summary>
		/// Accepts every field name as it is and attaches no field info.
		/// </summary>
		protected override string VerifyField( string sField, int iOpCode, ref MxFieldInfo fldInfo )
		{
			fldInfo = null;
			return sField;
		}

		#endregion Utility Methods

		#region IDisposable Methods
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				try
				{
					CleanupMaAccessObjects();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
				base.Dispose(false);
		}
		#endregion

	} // GroupSearchString
}
