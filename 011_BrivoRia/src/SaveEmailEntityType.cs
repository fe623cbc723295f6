namespace BrivoRia
{
    /// <summary>What an e-mail is saved to.</summary>
    public enum SaveEmailEntityType
    {
        eEmail,
        eABEntry,
        eOpportunity,
        eCSCase,
        eLead
    }
}
