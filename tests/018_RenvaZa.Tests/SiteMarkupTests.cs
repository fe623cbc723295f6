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
    /// The markup of the admin and mobile sites as ASP.NET serves it, each site in an application domain set up as Mono's
    /// ASP.NET host sets one up: every page, user control, master page and web service compiles, and the admin sign-in
    /// renders its passwords as password fields.
    /// </summary>
    public class SiteMarkupTests
    {
        /// <summary>Works inside the site's application domain.</summary>
        public class SiteHost : MarshalByRefObject
        {
            /// <summary>Has BuildManager compile each markup file of the site; gives each file that fails with its error.</summary>
            public string[] Compile()
            {
                string site = HttpRuntime.AppDomainAppPath;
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

            /// <summary>The page as the site serves it to a GET.</summary>
            public string Get(string page)
            {
                var output = new StringWriter();
                HttpRuntime.ProcessRequest(new SimpleWorkerRequest(page, "", output));
                return output.ToString();
            }
        }

        private static T InSite<T>(string folder, Func<SiteHost, T> job)
        {
            string site = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../..", folder)) + "/";
            var setup = new AppDomainSetup
            {
                ApplicationBase = site, PrivateBinPath = "bin", ConfigurationFile = Path.Combine(site, "web.config"),
                ApplicationName = "site", DynamicBase = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())
            };
            AppDomain domain = AppDomain.CreateDomain(folder, null, setup);
            Directory.CreateDirectory(domain.DynamicDirectory);
            try
            {
                domain.SetData(".appPath", site);
                domain.SetData(".appVPath", "/");
                domain.SetData(".:!MonoAspNetHostedApp!:.", "yes");
                var host = (SiteHost)domain.CreateInstanceFromAndUnwrap(typeof(SiteHost).Assembly.Location, typeof(SiteHost).FullName);
                return job(host);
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
            string[] errors = InSite("018_RenvaZa/src", host => host.Compile())
                .Concat(InSite("019_ValrariaWireless/src", host => host.Compile())).ToArray();
            Assert.True(errors.Length == 0, string.Join("\n", errors));
        }

        [Fact]
        public void SignInPasswordsArePasswordFields()
        {
            string page = InSite("018_RenvaZa/src", host => host.Get("Default.aspx"));
            Assert.Contains("<input type=\"password\" name=\"LoginPassword\"", page);
            Assert.Contains("<input type=\"password\" name=\"LoginPasswordNt\"", page);
        }
    }
}
