using System.Resources;

namespace Valraria.Data
{
    // Members the udf setups call on two constant holders of Holders.cs (UDefs, MxRefs) that declare
    // none. Written here, as static extension members, until they are moved into those classes; this
    // file goes then. Values follow Holders.cs: a field name holds its own name, and a resource name
    // the resources lack stands for its own text.
    internal static class UdfHolderMembers
    {
        extension(UDefs)
        {
            public static string get_UDF_AFLD_SIZE() { return "UDF_AFLD_SIZE"; }
            public static string get_UDF_ENCRYPT() { return "UDF_ENCRYPT"; }
            public static string get_UDF_URLSTYLE() { return "UDF_URLSTYLE"; }
            public static string get_UDF_FORMULA() { return "UDF_FORMULA"; }
            public static string get_UDF_NFLD_PLACES() { return "UDF_NFLD_PLACES"; }
            public static string get_USE_REAL_CURRENCY_SIGN() { return "USE_REAL_CURRENCY_SIGN"; }
        }

        extension(MxRefs)
        {
            // The localized name of a reference item from the lookup resources.
            public static string RefName(ResourceManager resources, string name)
            {
                try
                {
                    return resources.GetString(name) ?? name;
                }
                catch (MissingManifestResourceException)
                {
                    return name;
                }
            }
        }
    }
}
