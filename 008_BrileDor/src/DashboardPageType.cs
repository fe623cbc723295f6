/*
 * Names four dashboard page types, numbered 0 to 3 in declaration order.
 */
namespace BrileDor
{
    using Valraria.Data;

    public enum DashboardPageType
    {
        DSPType_WebAccess,
        DSPType_WindowsClient,
        DSPType_MobileDevice,
        DSPType_VistaGadget
    }
}
