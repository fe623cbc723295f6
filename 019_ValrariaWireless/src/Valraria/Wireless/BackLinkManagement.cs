using System;
using System.Collections.Generic;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using MobileImage = System.Web.UI.MobileControls.Image;
using MobilePanel = System.Web.UI.MobileControls.Panel;

namespace Valraria.Wireless
{
	/// <summary>
	/// The back links of the mobile pages. The session keeps the trail of pages visited, each under its page tag
	/// ("blABDetailsPage", ...): a page that records itself (setBackLinkUrl) goes on top, or cuts the trail back to
	/// itself when it was visited before, and its back link is the page below it. Edit pages don't record themselves:
	/// they keep the page they came from as a substitute (SetSubst/GetSubst/ClearSubst) and return there.
	/// </summary>
	public static class BackLinkManagement
	{
		private const string TrailKey = "__backlink_trail";
		private const string SubstKey = "__backlink_subst";
		private const string RecordedKey = "__backlink_recorded";

		private static List<string[]> Trail(HttpSessionState session)
		{
			List<string[]> trail = session[TrailKey] as List<string[]>;
			if (trail == null)
			{
				trail = new List<string[]>();
				session[TrailKey] = trail;
			}
			return trail;
		}

		private static List<string[]> Trail()
		{
			return Trail(HttpContext.Current.Session);
		}

		private static List<string[]> Trail(Page page)
		{
			return Trail(page.Session);
		}

		private static int IndexOf(List<string[]> trail, string tag)
		{
			for (int i = 0; i < trail.Count; i++)
				if (trail[i][0] == tag)
					return i;
			return -1;
		}

		/// <summary>Records the current page under <paramref name="pageTag"/> on top of the trail.</summary>
		public static void setBackLinkUrl(Page page, string pageTag)
		{
			List<string[]> trail = Trail(page);
			int index = IndexOf(trail, pageTag);
			if (index >= 0)
				trail.RemoveRange(index, trail.Count - index);
			trail.Add(new[] { pageTag, page.Request.RawUrl });
			HttpContext.Current.Items[RecordedKey] = pageTag;
		}

		/// <summary>Records the current page (the no-rights and error pages).</summary>
		public static void Set(Page page, string pageTag)
		{
			setBackLinkUrl(page, pageTag);
		}

		/// <summary>Records the current page and points the footer's back and home images at the back link and the
		/// home menu.</summary>
		public static void Set(Page page, MobilePanel footer, MobileImage backLink, MobileImage mainLink, string pageTag)
		{
			setBackLinkUrl(page, pageTag);
			backLink.NavigateUrl = BackUrl;
			backLink.ImageUrl = "../images/ico_back.png";
			backLink.AlternateText = page.Session["__customStringBackAltText"] as string ?? "";
			mainLink.NavigateUrl = HomeUrl;
			mainLink.ImageUrl = "../images/ico_home.png";
			mainLink.AlternateText = page.Session["__customStringPortalHomeAltText"] as string ?? "";
		}

		/// <summary>The back link of the current page: the page below it on the trail (the page on top, for a page
		/// that didn't record itself); the home menu when there is none.</summary>
		public static string BackUrl
		{
			get
			{
				List<string[]> trail = Trail();
				int index = trail.Count - 1;
				string recorded = HttpContext.Current.Items[RecordedKey] as string;
				if (index >= 0 && trail[index][0] == recorded)
					index--;
				return index >= 0 ? trail[index][1] : HomeUrl;
			}
		}

		private static string HomeUrl
		{
			get { return Redirection.MobileApplicationPath(HttpContext.Current.Request) + "/TPortNav.aspx"; }
		}

		/// <summary>Takes the page <paramref name="pageTag"/>, and the pages visited after it, off the trail.</summary>
		public static void Clear(Page page, string pageTag)
		{
			List<string[]> trail = Trail(page);
			int index = IndexOf(trail, pageTag);
			if (index >= 0)
				trail.RemoveRange(index, trail.Count - index);
		}

		/// <summary>The tag of the page on top of the trail ("" when there is none).</summary>
		public static string GetLastPage(Page page)
		{
			List<string[]> trail = Trail(page);
			return trail.Count > 0 ? trail[trail.Count - 1][0] : "";
		}

		/// <summary>Keeps the page the current (edit) page was opened from.</summary>
		public static void SetSubst(Page page)
		{
			Uri referrer = page.Request.UrlReferrer;
			string url = referrer != null && referrer.AbsolutePath != page.Request.Path ? referrer.PathAndQuery : BackUrl;
			page.Session[SubstKey] = url;
		}

		/// <summary>The page the current edit page was opened from (null when none is kept).</summary>
		public static string GetSubst(Page page)
		{
			return page.Session[SubstKey] as string;
		}

		public static void ClearSubst(Page page)
		{
			page.Session.Remove(SubstKey);
		}

		/// <summary>A stored back link made ready for a redirect: taken from the site's root; the back link of the
		/// current page when none was stored.</summary>
		public static string ProcessURL(Page page, string url)
		{
			if (string.IsNullOrEmpty(url))
				return BackUrl;
			return Redirection.MobileUrl(page.Request, url);
		}
	}
}
