// Stand-in for the licence manager of the product (the licence server behind Valraria.License.LicenseControl), which
// can't be had here. It always refuses: it reports that it can't give a licence state (TrialMode.ERROR, maintenance
// state unknown), holds no licensed modules, counts no licences and grants no seat. No setting, key or call changes
// that; there is no way to make it answer otherwise.
using System.Collections.Generic;

namespace Valraria.License
{
    /// <summary>What the licence server answers when asked for the licence type.</summary>
    public enum MNKSVR_LICENSE_RETURN
    {
        LICENSE_ERROR = -1,
        LICENSE_VALID = 3
    }

    /// <summary>The licence server's trial states.</summary>
    public enum TrialMode
    {
        ERROR = 0,
        TRIAL = 1,
        GRACE_PERIOD = 2
    }

    public static class ValrariaLicense
    {
        /// <summary>The licence server's codes for a maintenance or evaluation licence that has run out.</summary>
        public enum eLicenseManagerCode
        {
            LM_LICENSE_ERROR = -1,
            LM_LICENSE_MAINT_EE = 4,
            LM_LICENSE_EVAL_EE = 5
        }
    }

    public static class LicenseManager
    {
        /// <summary>The licence server's licence types; a master licence is unlimited.</summary>
        public enum LicenseType
        {
            LicenseTypeMaster = 3
        }
    }

    /// <summary>A module the licence server licenses per user: its type code, the prefix of its seats and its name.</summary>
    public class LicensedModule
    {
        public int Type;
        public string Prefix;
        public string Name;
    }

    /// <summary>The connection to the licence server. This stand-in refuses every request.</summary>
    public class LicenseServer
    {
        public void Connect(bool refresh)
        {
        }

        /// <summary>The licence type; its three details are 0 when there is none.</summary>
        public int GetLicenseType(out int detail1, out int detail2, out int detail3)
        {
            detail1 = detail2 = detail3 = 0;
            return (int)TrialMode.ERROR;
        }

        /// <summary>1 when the maintenance state can't be read (no evaluation can be assumed).</summary>
        public int GetMaintenanceDirty()
        {
            return 1;
        }

        public int GetLicenseCount(int licenseType)
        {
            return 0;
        }

        public int GetWebAccessLicenseCount()
        {
            return 0;
        }

        public List<LicensedModule> GetLicensedModules()
        {
            return new List<LicensedModule>();
        }

        /// <summary>The users of an address book holding a seat of a module.</summary>
        public List<string> GetSeatHolders(string addressBook, int licenseType, string prefix)
        {
            return new List<string>();
        }

        /// <summary>Asks for (or gives back) a user's seat; answers whether the user holds one afterwards.</summary>
        public bool SetSeat(string addressBook, string userId, int licenseType, string prefix, bool hold)
        {
            return false;
        }
    }
}
