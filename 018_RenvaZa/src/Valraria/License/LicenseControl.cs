using System.Collections.Generic;
using Valraria.Data;

namespace Valraria.License
{
    /// <summary>The licences that the licence server counts, and that users hold seats of.</summary>
    public enum LicenseType
    {
        DatabaseAccess,
        ValrariaWebAccess,
        ValrariaMobile,
        ValrariaSalesModule,
        ValrariaServiceModule,
        ValrariaApprovalModule,
        WinNTAuth,
        MaxMobileSync,
        MaxSmartConnect,
        Portal,
        MaxMisc,
        MaxAccounting,
        HostedCloud,
        MOBILE_LICENSE,
        PORTAL_LICENSE,
        TrialLimited
    }

    /// <summary>A module licensed per user: its licence type, the prefix of its seats and its short name.</summary>
    public class LicenseDef
    {
        public LicenseType LicenseType;
        public string Prefix;
        public string ShortDescription;

        public LicenseDef(LicenseType licenseType, string prefix, string shortDescription)
        {
            LicenseType = licenseType;
            Prefix = prefix;
            ShortDescription = shortDescription;
        }
    }

    /// <summary>
    /// The site's view of the licence server (licence type and counts, licensed modules, the module seats users hold)
    /// and of the address book's users that take a licence: web (portal) access is taken by the users allowed to sign
    /// in to the portal, database access by the users not disabled. Nothing here grants a licence.
    /// </summary>
    public class LicenseControl
    {
        private readonly LicenseServer server = new LicenseServer();

        public void Init(bool refresh)
        {
            server.Connect(refresh);
        }

        public int LicenseManagerGetType(out int detail1, out int detail2, out int detail3)
        {
            return server.GetLicenseType(out detail1, out detail2, out detail3);
        }

        public int GetMaintenanceDirty()
        {
            return server.GetMaintenanceDirty();
        }

        public int LicenseManagerGetLicenseCount(LicenseType licenseType)
        {
            return server.GetLicenseCount((int)licenseType);
        }

        public int LicenseManagerGetWebAccessLicenseCount()
        {
            return server.GetWebAccessLicenseCount();
        }

        /// <summary>The modules the licence server licenses per user.</summary>
        public List<LicenseDef> GetLicenseList()
        {
            List<LicenseDef> list = new List<LicenseDef>();
            foreach (LicensedModule module in server.GetLicensedModules())
                list.Add(new LicenseDef((LicenseType)module.Type, module.Prefix, module.Name));
            return list;
        }

        /// <summary>The user ids of the signed-in address book that take a licence of the type: for portal and
        /// database access the address book's users (but the site's own service users), else the module's seat
        /// holders on the licence server.</summary>
        public List<string> GetEnabledUserList(string loginString, LicenseType licenseType, string prefix)
        {
            if (licenseType != LicenseType.PORTAL_LICENSE && licenseType != LicenseType.DatabaseAccess)
                return server.GetSeatHolders(AddressBook(loginString), (int)licenseType, prefix ?? "");
            List<string> users = new List<string>();
            UserAccess userAccess = Valraria.Web.ValrariaSession.AbMaster.CreateUserAccess(loginString);
            foreach (User user in userAccess.ReadListLight())
            {
                string userId = user.UserId.Value;
                if (userId == "WEBUSER" || userId == "EMAILUSER")
                    continue;
                bool takesLicense = licenseType == LicenseType.PORTAL_LICENSE
                    ? user.Rights.AllowPortalLogin.Value
                    : !userAccess.IsDisabledUser(user.Key);
                if (takesLicense)
                    users.Add(userId);
            }
            return users;
        }

        public int GetEnabledLicenseCount(string loginString, LicenseType licenseType, string prefix)
        {
            return GetEnabledUserList(loginString, licenseType, prefix).Count;
        }

        public int LicenseManagerGetEnabledUsers(string loginString, LicenseType licenseType)
        {
            return GetEnabledLicenseCount(loginString, licenseType, "");
        }

        public bool CheckUserLicense(string loginString, string userId, LicenseType licenseType, string prefix)
        {
            return GetEnabledUserList(loginString, licenseType, prefix).Contains(userId);
        }

        /// <summary>Asks the licence server for a seat of the module for the user, or gives it back.</summary>
        public void UpdateUserLicense(string loginString, string userId, LicenseType licenseType, string prefix, bool enable)
        {
            server.SetSeat(AddressBook(loginString), userId, (int)licenseType, prefix ?? "", enable);
        }

        private static string AddressBook(string loginString)
        {
            return Valraria.Web.ValrariaSession.AbMaster.GetConnectionSqlDatabaseName(loginString);
        }
    }
}
