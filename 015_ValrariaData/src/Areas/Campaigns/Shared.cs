namespace Valraria.Data
{
    // Shared members written by the campaigns-area developer; to be moved into their classes
    // (MxAccess.cs) or into Holders.cs by their owner.
    public partial class MxAccess
    {
        /// <summary>Set false by the list views before a read (ColumnSetupAccess), on every access class.</summary>
        internal bool bHandlingUnknownField = true;
    }

    // Enums the campaign classes cast their stored integers to; the callers name no members.
    public enum CampaignReasonType { }
    public enum ActivitySubscriberStatus { }
    public enum AutomatedCampaignTestStatus { }
}
