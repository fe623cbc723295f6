// Stand-in for the product's reporting-services extension (the report server proxy with the product's sign-in, and
// its helpers), which can't be had here. The helpers build the server's paths and items and hand them to the proxy;
// the proxy (ReportingService2005.cs) reaches no report server, so sign-in and every server call fail.
using System.IO;
using Microsoft.SqlServer.ReportingServices2005;

namespace Valraria.ReportingServices.Extension
{
    public enum AuthenticationMode
    {
        Database,
        Windows
    }

    public class ReportingServiceProxy : ReportingService2005
    {
        /// <summary>Signs in to the report server as the product user of the login string.</summary>
        public void ValrariaLogon(string userId, string loginString, AuthenticationMode mode)
        {
            throw NoServer();
        }
    }

    public static class ReportingServiceUtility
    {
        private const string WebServicePage = "ReportService2005.asmx";

        /// <summary>The web-service address of a report server typed as its base address, e.g.
        /// http://host/ReportServer becomes http://host/ReportServer/ReportService2005.asmx.</summary>
        public static string GetReportingSeverWebServiceUrl(string url)
        {
            url = (url ?? "").Trim();
            if (url.EndsWith(WebServicePage, System.StringComparison.OrdinalIgnoreCase))
                return url;
            return url.TrimEnd('/') + "/" + WebServicePage;
        }

        public static string GetItemTypeName(CatalogItem item)
        {
            return item.Type;
        }

        private static string Join(string parent, string name)
        {
            return parent.TrimEnd('/') + "/" + name;
        }

        public static CatalogItem CreateFolder(ReportingServiceProxy proxy, string name, string parent, Property[] properties)
        {
            proxy.CreateFolder(name, parent, properties);
            return new CatalogItem { Name = name, Path = Join(parent, name), Type = "Folder" };
        }

        public static CatalogItem CreateDataSource(ReportingServiceProxy proxy, string name, string parent, DataSourceDefinition definition, bool overwrite, Property[] properties)
        {
            proxy.CreateDataSource(name, parent, overwrite, definition, properties);
            return new CatalogItem { Name = name, Path = Join(parent, name), Type = "DataSource" };
        }

        /// <summary>Uploads a report definition file (*.rdl) under its file name.</summary>
        public static CatalogItem CreateReport(ReportingServiceProxy proxy, string file, string parent, bool overwrite, Property[] properties)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            proxy.CreateReport(name, parent, overwrite, File.ReadAllBytes(file), properties);
            return new CatalogItem { Name = name, Path = Join(parent, name), Type = "Report" };
        }

        /// <summary>Points the report's data source at the shared data source.</summary>
        public static void UpdateReportDataSource(ReportingServiceProxy proxy, string reportPath, string dataSourcePath)
        {
            DataSource dataSource = new DataSource { Name = Path.GetFileName(dataSourcePath), Item = new DataSourceReference { Reference = dataSourcePath } };
            proxy.SetItemDataSources(reportPath, new[] { dataSource });
        }
    }
}
