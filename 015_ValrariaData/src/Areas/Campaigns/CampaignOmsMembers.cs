using System.Collections.Generic;

namespace Valraria.Data
{
    // Members Campaign.cs calls on OMSObject (another area's class) that it declares none of; written here as
    // extension members until OMSObject's owner moves them in. Out of the build until OMSObject.cs is in.
    internal static class CampaignOmsMembers
    {
        // The OMS object (campaign reason) names by id, as CampaignAccess.ReadCampaignReasonList last read them.
        private static readonly Dictionary<int, string> s_omsNames = new Dictionary<int, string>();

        internal static void RememberOmsName(int iId, string sName)
        {
            lock (s_omsNames)
                s_omsNames[iId] = sName;
        }

        extension(OMSObject)
        {
            /// <summary>The name of an OMS object by its id, "" for one no reason list has read.</summary>
            public static string ReadNameObject(int iId, string sObjectName)
            {
                lock (s_omsNames)
                    return s_omsNames.TryGetValue(iId, out string sName) ? sName : "";
            }

            /// <summary>The id of an OMS object by its name, 0 for one no reason list has read.</summary>
            public static int FindNameObject(string sName)
            {
                lock (s_omsNames)
                    foreach (KeyValuePair<int, string> pair in s_omsNames)
                        if (pair.Value == sName)
                            return pair.Key;
                return 0;
            }
        }
    }
}
