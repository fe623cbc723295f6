using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Compilation;
using System.Web.Hosting;
using Xunit;

namespace RenvaZa.Tests
{
    /// <summary>
    /// Every page, user control, master page and web service of the admin and mobile sites, parsed and compiled by
    /// ASP.NET's BuildManager in an application domain set up for the site as Mono's ASP.NET host sets one up.
    /// </summary>
    public class PageCompileTests
    {
        /// <summary>Compiles the site's markup inside its application domain; gives each file that fails with its error.</summary>
        public class SiteHost : MarshalByRefObject
        {
            public string[] Compile(string site)
            {
                Directory.CreateDirectory(AppDomain.CurrentDomain.DynamicDirectory);
                var errors = new List<string>();
                foreach (string file in new[] { "*.aspx", "*.ascx", "*.master", "*.asmx" }
                    .SelectMany(pattern => Directory.GetFiles(site, pattern, SearchOption.AllDirectories)).OrderBy(f => f))
                {
                    string path = "~/" + file.Substring(site.Length).TrimStart('/').Replace('\\', '/');
                    try
                    {
                        HttpContext.Current = new HttpContext(new SimpleWorkerRequest(path.Substring(2), "", new StringWriter()))
                        {
                            ApplicationInstance = new HttpApplication()
                        };
                        BuildManager.GetCompiledType(path);
                    }
                    catch (Exception e)
                    {
                        errors.Add(path + ": " + (e.InnerException ?? e).Message);
                    }
                }
                return errors.ToArray();
            }
        }

        private static string[] CompileSite(string folder)
        {
            string site = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../..", folder)) + "/";
            var setup = new AppDomainSetup
            {
                ApplicationBase = site, PrivateBinPath = "bin", ConfigurationFile = Path.Combine(site, "web.config"),
                ApplicationName = "site", DynamicBase = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())
            };
            AppDomain domain = AppDomain.CreateDomain(folder, null, setup);
            try
            {
                domain.SetData(".appPath", site);
                domain.SetData(".appVPath", "/");
                domain.SetData(".:!MonoAspNetHostedApp!:.", "yes");
                var host = (SiteHost)domain.CreateInstanceFromAndUnwrap(typeof(SiteHost).Assembly.Location, typeof(SiteHost).FullName);
                return host.Compile(site);
            }
            finally
            {
                AppDomain.Unload(domain);
                Directory.Delete(setup.DynamicBase, true);
            }
        }

        [Fact]
        public void EveryPageOfBothSitesCompiles()
        {
            string[] errors = CompileSite("018_RenvaZa/src").Concat(CompileSite("019_ValrariaWireless/src")).ToArray();
            Assert.True(errors.Length == 0, string.Join("\n", errors));
        }
    }
}
