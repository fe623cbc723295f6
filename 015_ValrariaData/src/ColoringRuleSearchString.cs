using System;
using Valraria.SharedUtilities;

namespace Valraria.Data
{
	#region ColoringRuleSearchString Class
	///<summary>Defines legal search components for Coloring Rules.</summary>
	///<remarks>
	/// Due to the unusal behavior of the maAccess IView Objects, standard
	/// filter operations will fail on Coloring Rules.  The SetFilters method is design
	/// to apply proper filters to the maAccess objects for you.
	///</remarks>
	public class ColoringRuleSearchString : MxSearchString
	{
		// Reference to corresponding maAccess object
		///<summary><c>maAccess</c> object to have filters applied.</summary>
		protected BridaTix.IColoringRules maAccessObj = null;

		///<summary>Initializes an instance of ColoringRuleSearchString.</summary>
		///<param name="pMaHost">Should be a valid <see cref="BridaTix.IMaHost"/>.  Reference retained.</param>
		///<param name="sLoginString">logon string, copied.</param>
		///<param name="s">The Search String.</param>
		public ColoringRuleSearchString(BridaTix.IMaHost pMaHost, string sLoginString, string s)
		{
			bool success = false;
			try
			{
				maHost = pMaHost;
				loginString = sLoginString;
				InitString(s);
				success = true;
			}
			finally
			{
				if (!success)
					base.Dispose(true);
			}
		} //ColoringRuleSearchString

		///<summary>Initializes an instance of ColoringRuleSearchString.</summary>
		public ColoringRuleSearchString()
		{
			bool success = false;
			try
			{
				InitString("");
				success = true;
			}
			finally
			{
				if (!success)
					base.Dispose(true);
			}
		} //ColoringRuleSearchString

		void ReleaseAccessObject()
		{
		}

		///<summary>Applies these filters to the provided maAccess Coloring Rules object.</summary>
		///<param name=coloringRuleObj>
		///<see cref="BridaTix.IColoringRules"/> object to have filters applied.
		///</param>
		///<remarks>
		///<para>
		/// This method does not clear the filters from coloringRuleObj.  Be sure to call
		/// coloringRuleObj.Clear() if the filters should be reset.
		///</para>
		///<para>You will generally have a single instance of ColoringRuleSearchString and call this method repeatedly.
		/// Each call applies the filters to a different maAccess object.
		/// Some maAccess objects however can not be used with multiple simultaneous Selects and
		/// some maAccess objects can not be used with multiple simultaneous filters.
		/// If you are using separate threads, one per maAccess object, you'll need a separate Search
		/// String object for each maAccess object.
		///</para>
		///</remarks>
		public void SetFilters(ref BridaTix.IColoringRules pMaAccessObj)
		{
			// The object is kept in a field because the generic filter routine calls the overrides
			// below, which use this field.
			maAccessObj = pMaAccessObj;
			SetFiltersGeneric();
		}//SetFilters

		///<summary>does inported coloring rule key into a filter.</summary>
		protected override void DoKeyFilter(string sKeyValue)
		{
			// For Coloring Rule - we assume that they have requested a key filter
			BridaTix.IColoringRules refVar_ =  maAccessObj;
			// Key filters bind the object to the record by key; the ref copy is stored back in
			// case binding replaces the reference.
			ColoringRule.ApplyKey(ref refVar_, sKeyValue);
			maAccessObj = refVar_;
		}

		///<summary>Verifies that the field name is supported and parses its corresponding
		///supported name</summary>
		///<remarks>Coloring Rule does not support this feature.</remarks>
		protected override string VerifyField(string sField, int iOpCode, ref MxFieldInfo fldInfo)
		{
			// Coloring Rule does not support these
			fldInfo = null;
			return sField;
		}

		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing) 
		{
			if (disposing) 
			{
				try
				{
				}
				finally
				{
					base.Dispose(true);
				}
			} 
			else 
			{
				base.Dispose(false);
			}
		}
	}//ColoringRuleSearchString Class
	#endregion
}
