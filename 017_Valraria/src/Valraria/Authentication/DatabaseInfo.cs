namespace Valraria.Authentication
{
    /// <summary>
    /// An address book as the configuration store lists it: its section (workspace id), its SQL Server database and
    /// server, and whether it logs in with Windows authentication.
    /// </summary>
    public class DatabaseInfo
    {
        public string DatabaseId { get; set; }
        public string Database { get; set; }
        public string Server { get; set; }
        public bool WindowsAuthentication { get; set; }
    }
}
