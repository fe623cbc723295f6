using System;
using System.Runtime;
using System.Runtime.InteropServices;

#pragma warning disable 1591

namespace Valraria.Data
{
    /// <summary>
    /// Summary description for TerritorySearchString.
    /// </summary>
    public class TerritorySearchString : MxSearchString
    {
        /// <summary>
        /// The territory access object whose filters this search sets; SetFilters must assign it
        /// before any Do*Filter override runs.
        /// </summary>
        protected BridaTix.ITerritory maAccessObj = null;

        /// <summary>
        /// To initialize the search query string with search string in QBE
        /// </summary>
        /// <param name="pMaHost">IMaHost automation interface pointer.</param>
        /// <param name="sLoginString">login string used for open the database.</param>
        /// <param name="s">search query string in QBE </param>
        public TerritorySearchString(BridaTix.IMaHost pMaHost, string sLoginString, string s) 
        {
            try
            {
                // Host and login string must be stored before InitString, since parsing may call
                // the filter overrides that use them.
                maHost = pMaHost;
                loginString = sLoginString;
                InitString(s);
            }
            catch (System.Exception error)
            {
                // If parsing throws, the base resources are released before the exception is
                // passed on, because the caller never receives the object.
                base.Dispose(true);
                throw error;
            }
        }

        /// <summary>
        /// To initialize an empty search query string 
        /// </summary>
        public TerritorySearchString()
        {
            try
            {
                // An empty string gives a search with no filter terms; the host and login string
                // stay unset here.
                InitString("");
            }
            catch (System.Exception error)
            {
                base.Dispose(true);
                throw error;
            }
        }

        private void Reset()
        {
        }

        /// <summary>
        /// Actual field name filters, or symbolic name filters based on security class(system level, database level or object level)
        /// </summary>
        /// <param name="pMaAccessObj">The object on which the set field name filters are applied.</param> 		
        public void SetFilters(ref BridaTix.ITerritory pMaAccessObj)
        {
            // The object is stored first because SetFiltersGeneric calls back into DoKeyFilter and
            // the other overrides, which write to it.
            maAccessObj = pMaAccessObj;
            SetFiltersGeneric();
        }


        /// <summary>
        /// Implements Key field name filter
        /// </summary>
        /// <param name="sKeyValue">key value for accessed query</param>		
        protected override void DoKeyFilter(string sKeyValue)
        {
            Territory.LoadKeyFromString(ref maAccessObj, sKeyValue);
        }

        /// <summary>
        /// Field name filter validation
        /// </summary>	
        /// <param name="iOpCode">Operator code: 5(equal), 4(less than), 2(contain) ...</param>
        /// <param name="fldInfo">Returned field information</param>
        /// <param name="sField">The searching field name</param>	
        /// <returns>Actual field name which the searching requests be applied</returns>
        protected override string VerifyField(string sField, int iOpCode, ref MxFieldInfo fldInfo)
        {
            // No field is renamed or checked here, so every field name is passed through unchanged
            // with no field information.
            fldInfo = null;
            return sField;
        }

        /// <summary>
        /// Implements operator filter: Equals
        /// </summary>
        /// <param name="sFriendlyField">The aliase field name seen by user</param>
        /// <param name="sField">The actual field name which the searching is applied</param>
        /// <param name="sSearch">The searching string</param>
        /// <param name="bNeg">The Negative operator flag</param>
        protected override void DoEqualFilter(string sFriendlyField, string sField, string sSearch, [MarshalAs(UnmanagedType.U1)] bool bNeg)
        {
            bool bNegative = bNeg;
            // A negated condition is always rejected; only the positive manager keyword is
            // handled.
            switch (bNegative)
            {
                case true:
                    throw new MxSupportedKeywordSearchStringException(MxSearchString.SvcSearchNgtManager);
                default:
                    // Any keyword other than the manager keyword falls through and adds no filter.
                    switch(sFriendlyField.CompareTo(MxSearchString.SvcSearchKwdManager))
                    {
                        case 0:
                            {
                                BridaTix.ITerritoryManager pManagerObj = null;
                                try
                                {
                                    // The manager id in sSearch must parse as an integer; if it
                                    // does not, Convert.ToInt32 throws and the exception is
                                    // passed on to the caller.
                                    pManagerObj = maHost.CreateObject(BridaTix.MaObjectType.maObjTridentEntityManager, loginString) as BridaTix.ITerritoryManager;
                                    pManagerObj.Clear();
                                    pManagerObj.Manager_Id = Convert.ToInt32(sSearch).ToString();
                                    if (pManagerObj.Select(0))
                                    {
                                        // Each matching territory id is written inside one
                                        // subfilter, so a manager who belongs to several
                                        // territories matches any of them.
                                        maAccessObj.SubFilterStart(false, false);
                                        do
                                        {
                                            maAccessObj.Territory_Id = pManagerObj.Territory_Id;
                                        }
                                        while (pManagerObj.GetNext());

                                        // The selection is ended and the subfilter closed only
                                        // after the last GetNext, keeping the pairs balanced.
                                        pManagerObj.EndSelect();
                                        maAccessObj.SubFilterEnd();
                                    }
                                    else
                                    {
                                        // With no rows, the search filters on an id no territory
                                        // is given, so it returns nothing rather than everything.
                                        maAccessObj.Territory_Id = -1;	// Manager not assigned to any Team groups
                                    }
                                    MxSearchString.ReleaseComObject(pManagerObj);
                                }
                                catch
                                {
                                    // The COM object is released on failure as well, and the
                                    // exception is thrown again.
                                    MxSearchString.ReleaseComObject(pManagerObj);
                                    throw;
                                }
                            }
                            break;

                    } // end switch
                    break;

            } // end switch
        }

        /// <summary>
        /// Implements Subfilter begin: group(and) or any(or).
        /// </summary>
        /// <param name="iType">the SubFilter type</param>
        protected override void DoStartFilter(int iType)
        {
            // Type 1 becomes true and every other value becomes false when passed to
            // SubFilterStart.
            Byte btype = (Byte)(1 == iType ? 1 : 0);
            maAccessObj.SubFilterStart(btype != 0, false);
        }

        /// <summary>
        /// Implements subfilter end.
        /// </summary>
        protected override void DoEndFilter()
        {
            maAccessObj.SubFilterEnd();
        }


        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // Reset does nothing, but base disposal still runs through the finally block
                    // even if it throws.
                    this.Reset();
                }
                finally
                {
                    base.Dispose(true);
                }
                return;
            }
            base.Dispose(false);
            return;
        }
    }
}
