using System;
using System.Collections;
using System.Data;
using System.Runtime.InteropServices;
using BridaTix;

namespace Valraria.Data
{
    /// <summary>
    /// Data access for campaigns (traditional and automated), the automated-campaign templates and the campaign
    /// reasons. Created with the COM host and the login string, as the other access classes (by ColumnSetupAccess,
    /// OptionAccess, the admin and mobile sites).
    /// </summary>
    public class CampaignAccess : MxAbAccess
    {
        private ICampaignSearcher maSearcher;
        private ICampaignData maData;

        public CampaignAccess(IMaHost pMaHost, string sLoginString)
        {
            bool bOkToDispose = false;
            try
            {
                InitAbFields(ref pMaHost, sLoginString);
                maSearcher = pMaHost.CreateObject("Valraria.CampSearcher", sLoginString) as ICampaignSearcher;
                maData = pMaHost.CreateObject("Valraria.CampData", sLoginString) as ICampaignData;
                bOkToDispose = true;
            }
            finally
            {
                if (!bOkToDispose)
                    base.Dispose(true);
            }
        }

        public CampaignList ReadList(string sSearchString)
        {
            return ReadList(sSearchString, 0);
        }

        public CampaignList ReadList(string sSearchString, int iMaxRecords)
        {
            return ReadListFull(sSearchString, new ArrayList(), iMaxRecords);
        }

        /// <summary>
        /// The campaigns the search string selects, traditional ones as Campaign, the others as AutomatedCampaign.
        /// A limit of 0 reads all.
        /// </summary>
        public CampaignList ReadListFull(string sSearchString, ArrayList pUdfTypeIdList, int iMaxRecords)
        {
            CampaignList pCampaignList = new CampaignList();
            try
            {
                maSearcher.Clear();
                if (sSearchString != null && 0 < sSearchString.Length)
                {
                    CampaignSearchStringEx pSearch = new CampaignSearchStringEx(m_pMaHost, m_sLoginString, sSearchString);
                    pSearch.SetFilters(ref maSearcher);
                }
                if (maSearcher.Select(iMaxRecords))
                {
                    do
                    {
                        Campaign pCampaign = maSearcher.Opp_Type == Convert.ToInt32(CampaignType.TraditionalCampaign) ? new Campaign() : new AutomatedCampaign();
                        if (pCampaign.ReadViaSearcher(maSearcher))
                            pCampaignList.Add(pCampaign);
                    }
                    while (maSearcher.GetNext());
                    maSearcher.EndSelect();
                }
            }
            catch (COMException e)
            {
                throw new MxMaAccessComException(e.ToString());
            }
            return pCampaignList;
        }

        /// <summary>Every automated-campaign template.</summary>
        public AutoCampaignTemplateList ReadAutomatedCampaignTemplateList()
        {
            AutoCampaignTemplateList pList = new AutoCampaignTemplateList();
            ICampaignProgLib progLib = m_pMaHost.CreateObject("Valraria.CampProgLib", m_sLoginString) as ICampaignProgLib;
            try
            {
                progLib.Clear();
                if (progLib.Select(0))
                {
                    do
                    {
                        AutoCampaignTemplate pTemplate = new AutoCampaignTemplate();
                        if (pTemplate.FillObject(progLib))
                            pList.Add(pTemplate);
                    }
                    while (progLib.GetNext());
                    progLib.EndSelect();
                }
            }
            catch (COMException e)
            {
                throw new MxMaAccessComException(e.ToString());
            }
            finally
            {
                MxAccess.ReleaseComObject(progLib);
            }
            return pList;
        }

        // The entry type the key field lists of campaigns are saved for (the admin site numbers
        // the entry types 0 to 8: the six address book types, opportunity, campaign, case).
        private const int CampaignKeyFieldOwnerCode = 7;

        /// <summary>The key field lists of campaigns, for the drop downs; a null campaign gives none.</summary>
        public OptionList ReadKeyFieldListList(Campaign pCampaign, OptionAccess optAccess)
        {
            OptionList sFields = new OptionList();
            if (null != pCampaign)
            {
                sFields = optAccess.ReadFavoriteOptions(CampaignKeyFieldOwnerCode);
            }
            return sFields;
        }

        /// <summary>
        /// The campaigns a saved search finds, one row each with a column for every field named in fields (the
        /// primary and group-by fields when fields is empty), sorted by sortBy (sortOrder 0 ascending, else
        /// descending) and cut to numberOfRows when that is above 0. A field is named by its field or column name.
        /// The metric's function is applied by the caller (DashboardAccess) over these rows. An unknown saved
        /// search gives an empty table.
        /// </summary>
        public DataTable GetSearchMetricValueForListControl(string savedSearchToUse, string function, string primaryField, string groupBy, int numberOfRows, string fields, string sortBy, int sortOrder)
        {
            DataTable table = new DataTable();
            SearchCatalogAccess searchCatalogAccess = new SearchCatalogAccess(m_pMaHost, m_sLoginString);
            string sCatalogKey = searchCatalogAccess.ReadSearchCatalogKey(savedSearchToUse);
            if (string.IsNullOrEmpty(sCatalogKey))
                return table;
            string sColumns = string.IsNullOrEmpty(fields) ? (string.IsNullOrEmpty(groupBy) ? primaryField : primaryField + "," + groupBy) : fields;
            foreach (string sColumn in (sColumns ?? "").Split(','))
            {
                if (sColumn.Trim().Length > 0 && !table.Columns.Contains(sColumn.Trim()))
                    table.Columns.Add(sColumn.Trim(), typeof(object));
            }
            foreach (Campaign pCampaign in ReadList(searchCatalogAccess.ReadFullSearchString(sCatalogKey), 0))
            {
                DataRow row = table.NewRow();
                foreach (DataColumn column in table.Columns)
                {
                    foreach (MxField field in pCampaign.FieldList)
                    {
                        if (string.Equals(field.FieldName, column.ColumnName, StringComparison.OrdinalIgnoreCase)
                            || string.Equals(field.FieldDbName, column.ColumnName, StringComparison.OrdinalIgnoreCase))
                        {
                            if (field is MxInteger)
                                row[column] = ((MxInteger)field).m_iValue;
                            else if (field is MxDouble)
                                row[column] = ((MxDouble)field).m_dValue;
                            else
                                row[column] = field.ToString();
                            break;
                        }
                    }
                }
                table.Rows.Add(row);
            }
            return SortAndCut(table, sortBy, sortOrder, numberOfRows);
        }

        /// <summary>The campaign reasons of one type (won, lost or abandoned).</summary>
        public CampaignReasonList ReadCampaignReasonList(CampaignReasonType type)
        {
            CampaignReasonList pList = new CampaignReasonList();
            using (OMSObjectAccess omsAccess = new OMSObjectAccess(m_pMaHost, m_sLoginString))
            {
                foreach (OMSObject pObject in omsAccess.Select((int)type, 0))
                {
                    CampaignReason pReason = pObject as CampaignReason;
                    if (pReason != null)
                    {
                        pList.Add(pReason);
                        CampaignOmsMembers.RememberOmsName(pReason.ReasonId, pReason.Name.m_sValue);
                    }
                }
            }
            return pList;
        }

        /// <summary>True when a campaign still gives the reason of this key.</summary>
        public bool IsCampaignReasonActive(string sKey)
        {
            bool bActive;
            try
            {
                maData.Clear();
                maData.Reason_Id = OMSObject.MakeKeyValue(sKey);
                bActive = maData.Select(1);
                if (bActive)
                    maData.EndSelect();
            }
            catch (COMException e)
            {
                throw new MxMaAccessComException(e.ToString());
            }
            return bActive;
        }

        public void Insert(CampaignReason pReason)
        {
            using (OMSObjectAccess omsAccess = new OMSObjectAccess(m_pMaHost, m_sLoginString))
                omsAccess.Insert(pReason);
        }

        public void Update(CampaignReason pReason)
        {
            using (OMSObjectAccess omsAccess = new OMSObjectAccess(m_pMaHost, m_sLoginString))
                omsAccess.Update(pReason);
        }

        public void Delete(CampaignReason pReason)
        {
            using (OMSObjectAccess omsAccess = new OMSObjectAccess(m_pMaHost, m_sLoginString))
                omsAccess.Delete(pReason);
        }

        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    MxAccess.ReleaseComObject(maSearcher);
                    MxAccess.ReleaseComObject(maData);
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
    }
}
