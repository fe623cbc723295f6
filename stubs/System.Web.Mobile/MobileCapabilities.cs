// Stand-in for System.Web.Mobile.MobileCapabilities of the ASP.NET mobile controls (Mono's System.Web.Mobile is empty):
// the browser capabilities of the request, with the mobile capability the device adapters read. Under .NET the
// machine-wide browser definitions made Request.Browser a MobileCapabilities; here MobileCapabilitiesModule does it.
using System;
using System.Collections;
using System.Web;

namespace System.Web.Mobile
{
    public class MobileCapabilities : HttpBrowserCapabilities
    {
        /// <summary>The capabilities of <paramref name="browser"/> as a MobileCapabilities (the same object if it is one).</summary>
        public static MobileCapabilities From(HttpBrowserCapabilities browser)
        {
            MobileCapabilities caps = browser as MobileCapabilities;
            if (caps != null)
                return caps;
            caps = new MobileCapabilities();
            Hashtable values = new Hashtable(StringComparer.OrdinalIgnoreCase);
            if (browser != null && browser.Capabilities != null)
                foreach (DictionaryEntry e in browser.Capabilities)
                    values[e.Key] = e.Value;
            caps.Capabilities = values;
            return caps;
        }

        /// <summary>True for devices that can't take a colon in a form field's name (the adapters write a comma).</summary>
        public virtual bool RequiresAttributeColonSubstitution
        {
            get { return string.Equals(this["requiresAttributeColonSubstitution"], "true", StringComparison.OrdinalIgnoreCase); }
        }
    }

    /// <summary>Makes each request's Request.Browser a <see cref="MobileCapabilities"/>, as the mobile controls'
    /// browser definitions did; registered in the site's web.config.</summary>
    public class MobileCapabilitiesModule : IHttpModule
    {
        public void Init(HttpApplication application)
        {
            application.BeginRequest += delegate
            {
                HttpRequest request = application.Context.Request;
                request.Browser = MobileCapabilities.From(request.Browser);
            };
        }

        public void Dispose()
        {
        }
    }
}
