// Stand-in for the saved-search (search catalog) tables of the BridaTix MaHost COM server (see MaHost.cs), which
// can't be had here: the server numbers a new catalog's Catalog_Id itself, as it numbers a new favourite list.
namespace BridaTix.Server
{
    public partial class MaHost
    {
        static MaHost()
        {
            identities["cSearchCatalog"] = "Catalog_Id";
        }
    }
}
