using System;
using System.Web.UI;

namespace Valraria.Wireless
{
	/// <summary>The action the appointment details page is asked to take: the request's "action" value, "-none-"
	/// when there is none.</summary>
	public class AppointmentDetailsOutput
	{
		public string GetAction(Page page)
		{
			string action = page.Request["action"];
			return string.IsNullOrEmpty(action) ? "-none-" : action;
		}
	}

	/// <summary>The task details page's output (the page declares one; it calls none of its members).</summary>
	public class TaskDetailsOutput
	{
	}
}
