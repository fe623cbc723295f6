/*
 * Wraps one record read through COM objects made by maHost, and picks the kind of object from a
 * numeric level: any level up to 7 uses a client object, while 32, 256 and 32768 use case,
 * campaign and opportunity objects. Callers run Load first to create the objects and save the
 * level, then SelectRecords to select the record by ClientId (and ContactNumber for clients), then
 * Persist to copy its fields into a ContactTarget, and EndSelection to close selections left open.
 * The saved level steers every later call, and the finalizer passes each non-null object to
 * ComObjects.Release.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using BridaTix;
using Valraria.SharedUtilities;

class AccessRecord
{
    /// <summary>
    /// Every level at or below this value takes the client path, including zero and negative
    /// levels; the three constants below are matched exactly.
    /// </summary>
    const int maxClientLevel = 7;
    const int oppLevel = 32768;
    const int caseLevel = 32;
    const int campaignLevel = 256;

    public bool isLoaded = false;
    public bool isSelected = false;

    public IClients Clients;
    public ICSCase Cases;
    public IOpportunity Opportunities;
    public ICampaignData CampaignData;
    public IDetail Details;

    public string ClientId;
    public int ContactNumber;

    /// <summary>
    /// Level saved by Load and read by SelectRecords, EndSelection and Persist. Before Load it is
    /// 0, which takes the client path while Clients is still null.
    /// </summary>
    int sale_Ctx_Tag;

    public AccessRecord(string inClientId, int inContactNumber)
    {
        ClientId = inClientId;
        ContactNumber = inContactNumber;
    }

    public void Load(int booklevel, string appID, IMaHost maHost)
    {
        isLoaded = true;

        sale_Ctx_Tag = booklevel;

        if (sale_Ctx_Tag <= maxClientLevel)
        {
            Clients = (IClients)maHost.CreateObject("MaClients.ClientAdd", appID);
        }
        else
        {
            // A level above 7 that matches none of these cases creates no record object, so later
            // calls find nothing to select or persist; Details is created either way.
            switch (sale_Ctx_Tag)
            {
                case oppLevel:
                    Opportunities = (IOpportunity)maHost.CreateObject("MaOpportunities.OpportunityAdd", appID);
                    break;

                case caseLevel:
                    Cases = (ICSCase)maHost.CreateObject("MaCases.CaseAdd", appID);
                    break;

                case campaignLevel:
                    CampaignData = (ICampaignData)maHost.CreateObject("MaCampaigns.CampaignAdd", appID);
                    break;
            }
        }


        Details = (IDetail)maHost.CreateObject("MaServiceObject.UsrSetup", appID);
    }

    public void SelectRecords()
    {
        isSelected = true;

        if (sale_Ctx_Tag <= maxClientLevel)
        {
            Clients.Clear();
            Clients.Client_Id = ClientId;
            Clients.Contact_Number = ContactNumber;
            Clients.Select(1);
            Clients.EndSelect();
            return;
        }

        // Opportunity and campaign selections stay open after this switch until EndSelection
        // closes them, while client and case selections end before returning.
        switch (sale_Ctx_Tag)
        {
            case oppLevel:
                Opportunities.Clear();
                Opportunities.Opp_Id = ClientId;
                Opportunities.Opp_Number = 0;
                Opportunities.Select(1);
                break;

            case caseLevel:
                Cases.Clear();
                Cases.Case_Id = ClientId;
                Cases.Select(1);
                Cases.EndSelect();
                break;

            case campaignLevel:
                CampaignData.Clear();
                CampaignData.CampID = ClientId;
                CampaignData.Select(1);
                break;
        }


    }

    public void EndSelection()
    {
        if (sale_Ctx_Tag <= maxClientLevel)
            return;

        switch (sale_Ctx_Tag)
        {

            case oppLevel:
                Opportunities.EndSelect();
                break;

            // The case selection already ended in SelectRecords, so nothing is left to close.
            case caseLevel:
               
                break;

            case campaignLevel:
                CampaignData.EndSelect();
                break;

        }

    }
    /// <summary>
    /// Copies the selected record into target; list and strLicenses pass unchanged to the
    /// LookupCache fill calls. The record's own columns are filled first, and extra columns are
    /// filled only when the matching Load...For call returns true. Cases get only their record
    /// columns.
    /// </summary>
    public void Persist(ContactFieldSync.ContactTarget target, List<FormulaProgram.ColumnInstruction> list, string context, IMaHost maHost, string strLicenses)
    {
        if (sale_Ctx_Tag <= maxClientLevel)
        {
            target.ClientId = Clients.Client_Id;
            target.ContactNumber = (uint)Clients.Contact_Number;

            LookupCache.FillContactColumns(target, Clients, list, strLicenses);

            // When the address sits under another contact number, Clients is cleared and
            // reselected at that number to read the address columns; e.g. contact 3 with
            // Address_Id 1 reselects contact 1. FillContactColumns has to run before this, because
            // afterwards Clients holds the address row, and that row is what LoadClientsFor
            // receives.
            if (Clients.Address_Id != Clients.Contact_Number)
            {
                // Saved before Clear so the reselection can key on them.
                string id = Clients.Client_Id;
                int addressid = Clients.Address_Id;
                Clients.Clear();

                Clients.Client_Id = id;
                Clients.Contact_Number = addressid;

                // If the address row is not found, the address columns stay unfilled and the
                // method goes on.
                if (Clients.Select(1) == true)
                {
                    LookupCache.FillAddressColumns(target, Clients, list);
                }

                Clients.EndSelect();
            }
            // Report flags are added only when this returns true; the method returns here in both
            // cases.
            if (ContactFieldSync.LoadClientsFor(target, context, maHost, Clients))
            {
                LookupCache.FillReportFlags(target, list);
                return;
            }
            return;
        }

        switch (sale_Ctx_Tag)
        {
            case oppLevel:

                LookupCache.FillOpportunityColumns(target, Opportunities, list, strLicenses);
                if (ContactFieldSync.LoadOpportunitiesFor(target, context, maHost, Opportunities))
                {
                    LookupCache.FillNumericColumns(target, list);
                    return;
                }
                break;

            case caseLevel:
                LookupCache.FillCaseColumns(target, Cases, list, strLicenses);

                break;

            case campaignLevel:
                LookupCache.FillCampaignColumns(target, CampaignData, list, strLicenses);
                if (ContactFieldSync.LoadCampaignsFor(target, context, maHost, CampaignData))
                {
                    LookupCache.FillNameColumns(target, list);
                    return;
                }
                break;

        }
    }
    /// <summary>
    /// Finalizer, run on the runtime's finalizer thread at a time the runtime picks, not when the
    /// caller finishes with the record.
    /// </summary>
    ~AccessRecord()
    {

        if (Clients != null)
        {
            int result = ComObjects.Release(Clients);
        }

        if (Cases != null)
        {
            ComObjects.Release(Cases);
        }

        if (Opportunities != null)
        {
            ComObjects.Release(Opportunities);
        }

        if (CampaignData != null)
        {
            ComObjects.Release(CampaignData);
        }

        if (Details != null)
        {
            ComObjects.Release(Details);
        }

    }
}
