namespace Valraria.Notification.Iterator
{
    /// <summary>
    /// class used to get the API URL
    /// </summary>
    public interface IAuthentication
    {
        /// <summary>
        /// Returns the URL for the API and WebAccessURL for a specific database
        /// </summary>
        /// <param name="databaseName">Workspace's identifier to get the API URL for</param>
        /// <param name="webAccessURL">output parameter that is the URL for Valraria mobile access site (WebAccessClient)</param>
        /// <returns>the URL for the API</returns>
        string GetAPIURL(string databaseName, ref string webAccessURL);
    }
}
