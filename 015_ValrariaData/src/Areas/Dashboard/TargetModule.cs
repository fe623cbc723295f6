namespace Valraria.Data.Dashboard
{
    /// <summary>The records a dashboard search metric runs its saved search over.</summary>
    public enum TargetModule
    {
        ModuleAbEntry,
        ModuleCampaign,
        ModuleCsCase,
        ModuleOpportunity,
    }
}
