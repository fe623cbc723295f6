using System;
using System.Web;
using System.Web.UI;

namespace Valraria.Wireless
{
	/// <summary>
	/// Paths and redirects of the mobile site. URLs given as "/path" are taken from the site's root (the application
	/// path), relative ones from the current page, absolute ones as they are.
	/// </summary>
	public class Redirection
	{
		/// <summary>The application path of the mobile site, without a trailing slash ("" at the server's root).</summary>
		public static string MobileApplicationPath(HttpRequest Request)
		{
			string appPath = Request.ApplicationPath ?? "";
			if (appPath.EndsWith("/"))
				appPath = appPath.Substring(0, appPath.Length - 1);
			return appPath;
		}

		/// <summary>Sends the browser to <paramref name="url"/> and ends the page.</summary>
		public static void MobileRedirect(Page page, string url)
		{
			page.Response.Redirect(MobileUrl(page.Request, url), true);
		}

		internal static string MobileUrl(HttpRequest request, string url)
		{
			url = url ?? "";
			string appPath = MobileApplicationPath(request);
			if (url.StartsWith("~/"))
				return appPath + url.Substring(1);
			if (!url.StartsWith("/") || url.StartsWith("//"))
				return url;
			if (appPath.Length > 0 && (url == appPath || url.StartsWith(appPath + "/")))
				return url;
			return appPath + url;
		}
	}
}
