namespace Valraria.SharedUtilities.Calculation
{
    /// <summary>
    /// Values are explicit numeric codes rather than a sequence; keep them fixed so they match
    /// existing stored data.
    /// </summary>
    public enum TableID : int
    {
        AB_TABLE = 0x07, // AB_ID
        CS_TABLE = 0x20, // CS_ID
        CAMPAIGN_TABLE = 0x100, //Campaign ID
        OPP_TABLE = 0x8000,

        // The same tables under the names the data layer (015) uses.
        AbEntry = AB_TABLE, Contact = AB_TABLE, TABLE_AB_ENTRY = AB_TABLE,
        Case = CS_TABLE, CustomerService = CS_TABLE, TABLE_CSCASE = CS_TABLE,
        Campaign = CAMPAIGN_TABLE, TABLE_CAMPAIGN = CAMPAIGN_TABLE,
        Opportunity = OPP_TABLE, TABLE_OPPORTUNITY = OPP_TABLE, MX_ENT_TYPE_OPPORTUNITY = OPP_TABLE,

        // The names 015's UdfAccess.UdfSetup.cs uses: account (ORG) and contact (CON) parents are
        // address book entries, opportunity and referral parents (REF) opportunities. Tasks and
        // "no table" (ERROR) get distinct values.
        ORG = AB_TABLE, CON = AB_TABLE, REF = OPP_TABLE, TASK = 0x10000, ERROR = 0
    };
}
