using Valraria.ServiceBus.Interface;

namespace Valraria.Notification.Iterator
{
    /// <summary>
    /// Represents a workspace
    /// </summary>
    public class Workspace
    {
        /// <summary>
        /// Workspace ID
        /// </summary>
        public string dbName { get; set; }

        /// <summary>
        /// True to use Windows Authentication to access the database
        /// </summary>
        public bool bWindowsAuthentication { get; set; }

        /// <summary>
        /// User account that has access to the service to which the workspace has been assigned
        /// </summary>
        public string sUserId { get; set; }

        /// <summary>
        /// Encrypted password for sUserId
        /// </summary>
        public string sPasswordEnc { get; set; }

        /// <summary>
        /// Encrypted basic authentication password
        /// </summary>
        public string sBasicAuthenticationPasswordEnc { get; set; }
    }
}
