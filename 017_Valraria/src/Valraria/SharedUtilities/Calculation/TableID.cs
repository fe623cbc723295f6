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
        OPP_TABLE = 0x8000
    };
}
