/*
 * Handles application-wide events for the mobile site. It registers the MVC dialog routes and
 * binder at startup and creates a per-session string manager that the pages read from the session.
 * For each request it sets the thread culture from the browser and checks session fixation.
 * Non-static responses are marked as not cacheable. Errors are routed to dedicated pages or stored
 * in the session for Error.aspx, then written to the event log. Session and application end remove
 * temporary files under the Temp folder. sApplicationPath carries the application path from
 * Session_End to Application_End.
 */
namespace Valraria.Wireless
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.IO;
	using System.Runtime.InteropServices;
	using System.Security.Cryptography;
	using System.Threading;
	using System.Web;
	using System.Web.Mvc;
	using System.Web.Security;
	using System.Web.SessionState;
	using Web = Valraria.Web;
	using Data = Valraria.Data;

	/// <summary>
	/// Application Implementation
	/// </summary>
	public class Global : System.Web.HttpApplication
	{
		/// <summary>
		/// Set only in Session_End. Application_End reads it, and while it is still empty the
		/// folder it cleans is the relative path Temp\.
		/// </summary>
		string sApplicationPath = "";
		public Global()
		{
			InitializeComponent();
		}

		protected void Application_Start(Object sender, EventArgs e)
		{			
			// Register areas for MVC routes
			System.Web.Mvc.AreaRegistration.RegisterAllAreas();

			// Ignore .axd requests
			System.Web.Routing.RouteTable.Routes.IgnoreRoute("{resource}.axd/{*pathInfo}");

			// Create named custom route for dialogs
			System.Web.Routing.RouteTable.Routes.MapRoute(
			  "Dialogs", // Route name
			  "mvc/Dialogs/{controller}/{action}/{id}", // URL with parameters
			  new { controller = "Home", action = "Index", id = UrlParameter.Optional }, // Parameter defaults
			  new[] { "Valraria.Wireless.mvc.Dialogs" } // Namespaces to search for controllers
			);

			// Register custom model binder for dialog search catalog prompts
			System.Web.Mvc.ModelBinders.Binders.Add(typeof(List<Valraria.Wireless.mvc.Classes.SearchField.SearchField>), new Valraria.Wireless.mvc.Dialogs.SearchCatalogPromptValuesModelBinder());
		}
	
		protected void Session_Start(Object sender, EventArgs e)
		{
			// Stored under StringResourceManager for pages such as Error.aspx. Intro.Login later
			// replaces it with one that also holds the address book's customized strings.
			RenvaZa.StrResourceMgr strMgr = new RenvaZa.StrResourceMgr(RenvaZa.CustomizationModuleType.Wireless, Resources.PortalShared.ResourceManager, Resources.Wireless.ResourceManager, this.Context);
			this.Session["StringResourceManager"] = strMgr;
		}

		protected void Application_BeginRequest(Object sender, EventArgs e)
		{
            // set culture
            string sUserLanguage = Request.UserLanguages != null ? Request.UserLanguages[0] : "";

            if (sUserLanguage != "")
            {
                System.Globalization.CultureInfo userCulture = new System.Globalization.CultureInfo("en-ca");
                try
                {
                    // An entry that is not a valid culture name, such as one with a quality suffix
                    // like "de;q=0.7", throws. It then falls back to en-ca.
                    userCulture = new System.Globalization.CultureInfo(sUserLanguage);
                }
                catch(Exception)
                {
                    userCulture = new System.Globalization.CultureInfo("en-ca");
                }
                Thread.CurrentThread.CurrentUICulture = userCulture;
                Thread.CurrentThread.CurrentCulture = userCulture;
            }
		}

		protected void Application_PreRequestHandlerExecute(Object sender, EventArgs e)
		{
			if (HttpContext.Current != null)
			{
				string path = HttpContext.Current.Request.Path;
				// The match is case-sensitive here because the path is not lowercased, so
				// "/img/Logo.PNG" is checked while EndRequest treats it as static.
				if (!IsStaticContent(path))
				{
					List<string> sessionFixationURLs = new List<string>();
					sessionFixationURLs.Add("default.aspx");
					// Only default.aspx is passed as a URL of interest to the fixation check,
					// under the cookie name valriamobileaccess.
					Web.CookieScope.PreventSessionFixation_Check("valrariamobileaccess", sessionFixationURLs);
				}
			}
		}

		private bool IsStaticContent(string path)
		{
			// Only these seven extensions count as static; every other path, including pages and
			// handlers, is treated as dynamic.
			bool static_content = path.EndsWith(".js") || path.EndsWith(".css") || path.EndsWith(".ico") || path.EndsWith(".gif") || path.EndsWith(".png") || path.EndsWith(".jpg") || path.EndsWith(".jpeg");

			return static_content;
		}

		protected void Application_EndRequest(Object sender, EventArgs e)
		{
			if (Request != null && Response != null && Response.Headers != null)
			{
				try
				{
					// Lowercasing first makes the extension test match regardless of case. Any
					// failure while setting headers is ignored so the response still completes.
					var path = Request.Path.ToLowerInvariant();
					if (!IsStaticContent(path))
					{
						Response.Headers["Pragma"] = "no-cache";
						Response.Headers["Cache-Control"] = "no-cache, no-store, must-revalidate, private";
						Response.Headers["Expires"] = "-1";
					}
				}
				catch
				{
				}
			}
		}

		protected void Application_AuthenticateRequest(Object sender, EventArgs e)
		{
		}

		protected void Application_Error(Object sender, EventArgs e)
		{
			// Fires when an error occurs 
			Exception error = Server.GetLastError();
			// Redirect targets are built from the mobile application root so they work under any
			// virtual directory.
			string path = Redirection.MobileApplicationPath(this.Request);

			if (error.InnerException != null)
			{
				// The inner exception type is compared by full name, so only that exact type
				// matches and subclasses do not. Its message is URL-encoded into the txt parameter
				// of the no-rights page.
				if (error.InnerException.GetType().ToString() == "Valraria.Wireless.NoRightsException")
				{
					NoRightsException nope = (NoRightsException)error.InnerException;
					Response.Redirect(path + "/Content/Common/NoRights.aspx?txt=" + Server.UrlEncode(nope.Message));
					return;
				}
				else if (error is HttpException && error.InnerException.Message == "Maximum request length exceeded.")
				{
					this.Response.Redirect(path + "/Content/Documents/TDocumentTooLarge.aspx");
					return;
				}
			}

			// If timeout has been requested, redirect
			if ((error is HttpException) && (((HttpException)error).GetHttpCode() == 500)
				&& (((HttpException)error).ErrorCode != -2147467259))
				this.Response.Redirect(path + "/RequestTimeout.aspx");

			// Error.aspx reads this entry to show the message. Without a session, such as for
			// requests that have none, it is not stored.
			if (this.Context.Session != null)
				this.Context.Session.Add("LAST_ERROR", error);

			// Log the error
			string logName = "ValrariaWireless";

			try
			{
				// Creating an event source can fail without sufficient rights. The failure is
				// ignored and the WriteEntry below still uses the name.
				if (!System.Diagnostics.EventLog.SourceExists(logName))
				{
					System.Diagnostics.EventLog.CreateEventSource(logName, logName);
				}
			}
			catch
			{
			}

			// Errors whose inner message ends with the session history text go to the timeout page
			// and are not logged.
			if (error.InnerException != null && error.InnerException.Message.EndsWith("Try increasing the history size or session expiry limit."))
			{				
				Response.Redirect(path + "/SessionTimeout.aspx");
				return;
			}
			
			EventLog log = new EventLog();
			log.Source = logName;
			// The full ToString output, including the stack trace and inner exceptions, is written
			// as an Error entry.
			log.WriteEntry(Server.GetLastError().ToString(), EventLogEntryType.Error);
		}

		protected void Session_End(Object sender, EventArgs e)
		{
			try
			{
				// Clean up temporary folder contents.
				string sPath = HttpRuntime.AppDomainAppPath;
				// Each session has its own folder under Temp named by its session ID, for example
				// Temp\abc123 beneath the application path.
				string sSessionPath = "Temp\\" + this.Session.SessionID;
				sApplicationPath = sPath;
				if (sPath != "" && sSessionPath != "")
				{
					DirectoryInfo dInfo = new DirectoryInfo(sPath + sSessionPath);
					if (dInfo.Exists)
					{
						// RemoveFile deletes files at every depth but leaves the folders
						// themselves in place.
						this.RemoveFile(dInfo);
					}
				}
			}
			catch (Exception)
			{}

			try
			{
				// The logout is recorded only when the flag is absent from the session. It also
				// needs the user, address book master and login string to all be present.
				if (null == this.Session["__UserAlreadyLogoutKey__"] &&
					!Convert.ToBoolean(this.Session["__UserAlreadyLogoutKey__"]))
				{
					Data.User user = Session["__cu"] as Data.User;
					Data.AddressBookMaster abMaster = Web.ValrariaSession.AbMaster;
					string LoginString = this.Session["loginString"] as string;
					if ((user != null) &&
						(abMaster != null) &&
						(LoginString != null))
					{
						abMaster.LogUserSessionOut(user.Key, "MA_WIRELESS", "", this.Session.SessionID, LoginString);
					}
				}

				// Adds an empty session ID cookie to the response.
				Response.Cookies.Add(new HttpCookie("ASP.NET_SessionId", ""));
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Depth-first removal: files first, then each subfolder recursively, then the folder
		/// itself. Each step swallows its own failure so one locked item does not stop the rest.
		/// </summary>
		private void RemoveDirectory(DirectoryInfo dInfo)
		{
			try
			{
				this.RemoveFiles(dInfo);
			}
			catch { }

			// remove all subdirectories
			foreach (DirectoryInfo dSubInfo in dInfo.GetDirectories())
			{
				try
				{
					this.RemoveDirectory(dSubInfo);
				}
				catch { }
			}

			try
			{
				dInfo.Delete();
			}
			catch { }
		}

		/// <summary>
		/// Same recursion as RemoveDirectory but without deleting any folder.
		/// </summary>
		private void RemoveFile(DirectoryInfo dInfo)
		{
			try
			{
				this.RemoveFiles(dInfo);
			}
			catch { }

			//remove all subdirectories
			foreach (DirectoryInfo dSubInfo in dInfo.GetDirectories())
			{
				try
				{
					this.RemoveFile(dSubInfo);
				}
				catch { }
			}
		}

		private void RemoveFiles(DirectoryInfo dInfo)
		{
			//find all files in this subdirectory
			foreach (FileInfo fInfo in dInfo.GetFiles())
			{
				try
				{
					// Resetting the attributes to Normal clears read-only so Delete can succeed. A
					// file that still fails is skipped.
					FileAttributes fAttribute = FileAttributes.Normal;
					File.SetAttributes(fInfo.FullName, fAttribute);

					// Delete the temporary file.
					fInfo.Delete();
				}
				catch (Exception)
				{
				}
			}
		}

		protected void Application_End(Object sender, EventArgs e)
		{
			try
			{
				// Each subfolder of Temp is removed in full, while Temp itself is kept.
				DirectoryInfo dInfo = new DirectoryInfo(sApplicationPath + "Temp\\");
				if (dInfo.Exists)
				{
					foreach (DirectoryInfo dSubInfo in dInfo.GetDirectories())
					{
						this.RemoveDirectory(dSubInfo);
					}
				}
			}
			catch (Exception)
			{ }
		}

		#region Web Form Designer generated code
		/// <summary>
		/// Required member for designer support - do not modify the
		/// contents of this member with the code editor.
		/// </summary>
		private IContainer components;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this member.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
		#endregion
	}
}
