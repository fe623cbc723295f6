/*
 * Four form snapshots, one for each kind of edit page (appointment, task, customer service case,
 * opportunity). Each is a class named PanelControls in its own namespace, so a page picks its own
 * by the namespace it imports. They hold only public fields and no logic. The Serializable
 * attribute lets the session keep them when its store serializes what it holds.
 */
using System;

// What an edit page's form holds, kept in the session while the user leaves the page to pick entries, users or
// dates and comes back (the pages' tempSave).

namespace Valraria.Wireless.PanelControls.Appointment
{
	[Serializable]
	public class PanelControls
	{
		/// <summary>
		/// Every string field starts as "" rather than null, so restoring a field the page never
		/// filled writes an empty text; the bool fields start false.
		/// </summary>
		public string strEnterSubject = "";
		public string strSelectedSubjectIndex = "";
		public string strEnterLocation = "";
		public string strSelectedLocationIndex = "";
		public string strSelectDate = "";
		public string strSelectEndDate = "";
		public string strSelectFrom = "";
		public string strSelectUntil = "";
		public string strAllDay = "";
		public string strSelectReminderMinutes = "";
		public string strSelectPriority = "";
		public string strSelectResourcesKeys = "";
		public string strNote = "";
		public bool isPrivate;
		public bool isCompleted;
		public bool personalSelected;
		public bool includeAB;
	}
}

namespace Valraria.Wireless.PanelControls.Task
{
	[Serializable]
	public class PanelControls
	{
		public string strEnterActivity = "";
		public string strActivity = "";
		public string strSelectedActivity = "";
		public string strSelectDate = "";
		public string strSelectTime = "";
		public string strSelectPriority = "";
		public string strSelectAssignTo = "";
		public bool isCompleted;
		public bool personalSelected;
	}
}

namespace Valraria.Wireless.PanelControls.CSCases
{
	[Serializable]
	public class PanelControls
	{
		public string strSubject = "";
		public string strDescription = "";
		public string strCaseStatus = "";
		public string strCaseBillType = "";
		public string strCaseBillTime = "";
		public string strCaseBillRate = "";
		public string strCaseBillFee = "";
		public string strCaseResolveNote = "";
	}
}

namespace Valraria.Wireless.PanelControls.Opportunities
{
	[Serializable]
	public class PanelControls
	{
		public string strObjective = "";
		public string strDescription = "";
		public string strProcess = "";
		public string strStage = "";
		public string strConfidence = "";
	}
}
