/*
 * Reads leads from the host's Ma.Lead COM object into a LeadList. The constructor creates that
 * object from the host and the login string. ReadListFull clears it, applies any search text
 * through LeadSearchString, then walks the selection with Select, GetNext and EndSelect, turning
 * each record into a Lead. The shorter ReadList overloads default the search to empty, the limit
 * to 0 and the UDF type list to empty. Disposing clears the COM object and resets its serial
 * number before the base is disposed.
 */
using System;
using System.Data;
using System.Collections;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

using BridaTix;

namespace Valraria.Data
{
    /// <summary>
    /// Summary description for LeadAccess.
    /// </summary>
    public class LeadAccess : Valraria.Data.MxAbAccess
    {
        public BridaTix.ILead maLead;

        public LeadAccess(
            BridaTix.IMaHost pMaHost,
            String              sLoginString
            ) {
            try
            {
                maLead = pMaHost.CreateObject("Ma.Lead", sLoginString) as ILead;
            }
            catch
            {
                // If creating the COM object fails, the base is disposed before the exception is
                // rethrown.
                base.Dispose(true);

                throw;
            }
        }
        /// <summary>
        /// Leaves the COM object cleared and with a reset serial number; in this class it runs only
        /// during Dispose.
        /// </summary>
        private void PrepObjectForUse()
        {
            maLead.Clear();
            Valraria.Data.MxAccess.ResetSerialNumber(maLead);
        }


        /// <summary>
        /// The limit is passed unchanged to Select. The overloads below pass 0.
        /// </summary>
        public Valraria.Data.LeadList ReadList(String sSearchString, int iMaxRecords)
        {
            ArrayList pUdfTypeIdList = new ArrayList();
            return ReadListFull(sSearchString, pUdfTypeIdList, iMaxRecords);
        }


        public Valraria.Data.LeadList ReadList(String sSearchString)
        {
            return ReadList(sSearchString, 0);
        }


        public Valraria.Data.LeadList ReadList()
        {
            return ReadList("", 0);
        }


        public Valraria.Data.LeadList ReadListFull(
            String           sSearchString,
            ArrayList        pUdfTypeIdList,
            int              iMaxRecords
            ) {
            Valraria.Data.Lead         pLead;
            Valraria.Data.LeadList     pLeadList;
            Valraria.Data.LeadSearchString pLeadSearchString;

            pLeadList = new Valraria.Data.LeadList();

            try
            {
                maLead.Clear();

                // A null or empty search string adds no filters, so Select runs on the object
                // exactly as Clear left it.
                if (sSearchString != null && 0 < sSearchString.Length)
                {
                    pLeadSearchString = new Valraria.Data.LeadSearchString(m_pMaHost, m_sLoginString, sSearchString);

                    pLeadSearchString.SetFilters(ref maLead);
                }

                // If Select returns false, the result is an empty list. Inside the do-while loop
                // the first record is converted before GetNext is ever called.
                if (maLead.Select(iMaxRecords))
                {
                    do
                    {
                        //Cheap Conversion from a bridaTix.Lead to Valraria.Data.Lead
                        pLead = new Lead();
                        // Records that ModifyLeadWithInteropRecord rejects are skipped rather than
                        // added.
                        if (pLead.ModifyLeadWithInteropRecord(maLead))
                        {
                            pLeadList.Add(pLead);
                        }
                    }
                    while (maLead.GetNext());

                    maLead.EndSelect();
                }
            }
            catch (COMException e)
            {
                // Only COM errors are wrapped, using their full text, in MxMaAccessComException;
                // any other exception passes through unchanged.
                throw new Valraria.Data.MxMaAccessComException(e.ToString());
            }

            return pLeadList;
        }

        #region IDisposable Members

        /// <summary>
        /// PrepObjectForUse runs inside the try, so base.Dispose(true) still runs if resetting the
        /// COM object throws.
        /// </summary>
        [HandleProcessCorruptedStateExceptions()]
        protected override void Dispose(
            [MarshalAs(UnmanagedType.I1)]
            bool pDisposing)
        {
            if (pDisposing)
            {
                try
                {
                    //  Reset the valraria object.
                    PrepObjectForUse();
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
        #endregion
    }
}
