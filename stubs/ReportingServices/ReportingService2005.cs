// Stand-in for the generated web-service proxy of the SSRS 2005 report server (ReportService2005.asmx) and its data
// types, which can't be had here (no report server on this machine). The data types carry their values; every call
// that would go to the report server fails with a WebException, as the proxy does when no server answers at Url.
using System.Net;

namespace Microsoft.SqlServer.ReportingServices2005
{
    public enum CredentialRetrievalEnum
    {
        Prompt,
        Store,
        Integrated,
        None
    }

    public class Property
    {
        public string Name;
        public string Value;
    }

    public class CatalogItem
    {
        public string Name;
        public string Path;
        public string Type;
    }

    public class Role
    {
        public string Name;
    }

    public class Policy
    {
        public string GroupUserName;
        public Role[] Roles;
    }

    public class DataSourceDefinition
    {
        public string Extension;
        public string ConnectString;
        public CredentialRetrievalEnum CredentialRetrieval;
        public bool WindowsCredentials;
        public bool ImpersonateUser;
        public bool ImpersonateUserSpecified;
        public string Prompt;
        public string UserName;
        public string Password;
        public bool Enabled;
        public bool EnabledSpecified;
    }

    public class DataSourceReference
    {
        public string Reference;
    }

    public class DataSource
    {
        public string Name;
        public object Item;
    }

    public class ReportingService2005
    {
        public string Url { get; set; }

        public CatalogItem[] ListChildren(string item, bool recursive) { throw NoServer(); }

        public DataSourceDefinition GetDataSourceContents(string dataSource) { throw NoServer(); }

        public Policy[] GetPolicies(string item, out bool inheritParent) { throw NoServer(); }

        public void SetPolicies(string item, Policy[] policies) { throw NoServer(); }

        public void CreateFolder(string folder, string parent, Property[] properties) { throw NoServer(); }

        public void CreateDataSource(string dataSource, string parent, bool overwrite, DataSourceDefinition definition, Property[] properties) { throw NoServer(); }

        public void CreateReport(string report, string parent, bool overwrite, byte[] definition, Property[] properties) { throw NoServer(); }

        public void SetItemDataSources(string item, DataSource[] dataSources) { throw NoServer(); }

        protected WebException NoServer()
        {
            return new WebException("No report server answers at " + (Url ?? "(no address)") + ".", WebExceptionStatus.ConnectFailure);
        }
    }
}
