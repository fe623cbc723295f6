namespace RenvaZa
{
    /// <summary>Which application's customised strings a string manager loads from the address book.</summary>
    public enum CustomizationModuleType
    {
        MACommon,
        Portal,
        Admin,
        Wireless
    }
}
