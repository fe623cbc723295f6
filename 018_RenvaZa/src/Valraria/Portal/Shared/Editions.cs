/*
 * Works out the installed edition and which features it allows. The edition comes from a numeric
 * registry value, is mapped to eEditions and is cached in the session under a fixed key, which
 * later calls read instead of the registry. The result is also kept in a static field shared by
 * every session in the process, and the feature checks read that field right after calling
 * getEdition. A failure while reading the registry or casting the cached value gives EdNone.
 */
using System;
using System.Web;
using System.Web.SessionState;
using Microsoft.Win32;

namespace Valraria.Portal.Shared
{
    public class Editions
    {
        /// <summary>
        /// Codes as stored in the registry value. The enum below reuses them, so a parsed number
        /// maps straight to a member; 40, for example, becomes EdProfessionalServer.
        /// </summary>
        private const int ED_STD_SERV = 60;
        private const int ED_STD_CLIENT = 61;
        private const int ED_PRO_SERV = 40;
        private const int ED_PRO_CLIENT = 41;
        private const int ED_ENT_SERV = 50;
        private const int ED_ENT_CLIENT = 51;

        private const string REG_KEY_PATH = "SOFTWARE\\Valraria Software\\Valraria\\Settings";
        private const string REG_KEY_NAME = "Installation Type";
        private const string KB_KEY_NAME = "KB Type";
        private const int KB_AVAILABLE_VALUE = 106;

        /// <summary>
        /// Static, so it holds the edition from the latest successful getEdition call by any
        /// session; it is EdNone until the first call.
        /// </summary>
        private static eEditions m_CurrentEdition = eEditions.EdNone;

        public enum eEditions : int
        {
            EdNone = -1,
            EdStandardServer = ED_STD_SERV,
            EdStandardClient = ED_STD_CLIENT,
            EdProfessionalServer = ED_PRO_SERV,
            EdProfessionalClient = ED_PRO_CLIENT,
            EdEnterpriseServer = ED_ENT_SERV,
            EdEnterpriseClient = ED_ENT_CLIENT,
        }

        public Editions()
        {
        }

        /// <summary>
        /// Uses the session cache when it holds a valid edition. A null, empty-string or EdNone
        /// entry makes it read the registry and store the result, even EdNone, so an EdNone result
        /// is read again on every call. A cached value of an unrelated type makes the cast throw,
        /// and EdNone is returned without changing the static field.
        /// </summary>
        public static eEditions getEdition(HttpSessionState aSession)
        {
            try
            {
                if (aSession["_ValrariaEdition"] == null
                    || aSession["_ValrariaEdition"].Equals("")
                    || (eEditions)aSession["_ValrariaEdition"] == eEditions.EdNone)
                {
                    m_CurrentEdition = getEditionFromReg();
                    aSession["_ValrariaEdition"] = m_CurrentEdition;
                }
                else
                {
                    m_CurrentEdition = (eEditions)aSession["_ValrariaEdition"];
                }
            }
            catch (Exception)
            {
                return eEditions.EdNone;
            }
            return m_CurrentEdition;
        }

        /// <summary>
        /// HttpContext.Current must be non-null, because it is dereferenced before getEdition's
        /// try; a null Session is caught there and gives EdNone.
        /// </summary>
        public static eEditions getEdition()
        {
            return getEdition(HttpContext.Current.Session);
        }

        /// <summary>
        /// Parses the value as an integer, so "50" gives EdEnterpriseServer. A missing key or
        /// value, a non-numeric value or an unknown code gives EdNone.
        /// </summary>
        private static eEditions getEditionFromReg()
        {
            try
            {
                RegistryKey key = Registry.LocalMachine.OpenSubKey(REG_KEY_PATH, false);
                if (key != null && key.GetValue(REG_KEY_NAME) != null)
                {
                    switch (int.Parse(key.GetValue(REG_KEY_NAME).ToString()))
                    {
                        case ED_PRO_SERV:
                            return eEditions.EdProfessionalServer;
                        case ED_PRO_CLIENT:
                            return eEditions.EdProfessionalClient;
                        case ED_ENT_SERV:
                            return eEditions.EdEnterpriseServer;
                        case ED_ENT_CLIENT:
                            return eEditions.EdEnterpriseClient;
                        case ED_STD_SERV:
                            return eEditions.EdStandardServer;
                        case ED_STD_CLIENT:
                            return eEditions.EdStandardClient;
                        default:
                            return eEditions.EdNone;
                    }
                }
                return eEditions.EdNone;
            }
            catch (Exception)
            {
                return eEditions.EdNone;
            }
        }

        public static eEditions InstalledMaxCRMEdition
        {
            get { return getEdition(); }
        }

        /// <summary>
        /// True when the server name ends with the fixed instance suffix in any letter case; null
        /// gives false.
        /// </summary>
        public static bool IsSqlExprValrariaServer(string dbServer)
        {
            if (dbServer != null && dbServer.ToUpper().EndsWith("\\VALRARIA"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Refreshes the static field through getEdition and then reads the field rather than the
        /// returned value.
        /// </summary>
        public static bool isTerritoryManagementAvailable(HttpSessionState aSession)
        {
            getEdition(aSession);
            if (m_CurrentEdition == eEditions.EdEnterpriseServer || m_CurrentEdition == eEditions.EdEnterpriseClient)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true for every edition without reading the session.
        /// </summary>
        public static bool isKnowledgeBaseAvailable(HttpSessionState aSession)
        {
            return true;
        }

        public static bool isCampaignFaxPrintAvailable(HttpSessionState aSession)
        {
            getEdition(aSession);
            if (m_CurrentEdition == eEditions.EdEnterpriseServer || m_CurrentEdition == eEditions.EdEnterpriseClient)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The professional and enterprise editions qualify; the standard editions and EdNone do
        /// not.
        /// </summary>
        public static bool isReporterAvailable(HttpSessionState aSession)
        {
            getEdition(aSession);
            if (m_CurrentEdition == eEditions.EdProfessionalClient
                || m_CurrentEdition == eEditions.EdProfessionalServer
                || m_CurrentEdition == eEditions.EdEnterpriseClient
                || m_CurrentEdition == eEditions.EdEnterpriseServer)
            {
                return true;
            }
            return false;
        }

        public static bool isWindowsAuthenticationAvailable(HttpSessionState aSession)
        {
            return true;
        }

        /// <summary>
        /// Only the enterprise server edition qualifies, not the enterprise client.
        /// </summary>
        public static bool IsQuotaManagementAvailable()
        {
            return InstalledMaxCRMEdition == eEditions.EdEnterpriseServer;
        }

        public static bool IsKnowledgeBaseAvailable()
        {
            return isKnowledgeBaseAvailable(HttpContext.Current.Session);
        }

        public static bool IsWindowsAuthenticationAvailable()
        {
            return isWindowsAuthenticationAvailable(HttpContext.Current.Session);
        }

        public static bool IsReporterAvailable()
        {
            return isReporterAvailable(HttpContext.Current.Session);
        }

        public static bool IsCampaignFaxPrintAvailable()
        {
            return isCampaignFaxPrintAvailable(HttpContext.Current.Session);
        }

        public static bool IsTerritoryManagementAvailable()
        {
            return isTerritoryManagementAvailable(HttpContext.Current.Session);
        }

        public static bool IsAdvancedSecurityAvailable()
        {
            getEdition();
            return m_CurrentEdition == eEditions.EdEnterpriseServer || m_CurrentEdition == eEditions.EdEnterpriseClient;
        }

        /// <summary>
        /// Judging by the values compared, the group edition means the standard editions and the
        /// team edition means the professional ones.
        /// </summary>
        public static bool IsGroupEdition()
        {
            getEdition();
            return m_CurrentEdition == eEditions.EdStandardServer || m_CurrentEdition == eEditions.EdStandardClient;
        }

        public static bool IsTeamEdtion()
        {
            getEdition();
            return m_CurrentEdition == eEditions.EdProfessionalClient || m_CurrentEdition == eEditions.EdProfessionalServer;
        }
    }
}
