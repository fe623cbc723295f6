/*
 * Builds the actions menu for an opportunity's details page, always, since the constructor has no
 * flag to skip it. Labels come from the string manager, with item counts filled into format
 * strings for appointments, tasks, notes, documents and non-empty user-defined fields.
 * ShowViewOptionsInActionsDropDown from the base class picks one of two layouts. In the first,
 * those five view entries sit in the drop-down under a View heading and actionsOnPage is left
 * empty. In the second, they move into actionsOnPage and the drop-down opens with the Add group.
 * Both layouts finish with SetActions once the arrays are set.
 */
using System;
using System.Text;
using Valraria.Data;
using System.Web.UI.MobileControls;
using RenvaZa;

namespace Valraria.Wireless.DetailsOutput.Opportunities
{
	public class OpportunityDetailsOutputAssistant : DetailsOutputAssistant
	{
		private Opportunity currentEntry;
		private StrResourceMgr m_StrMgr;
		/// <summary>
		/// Supplies the numbers shown in the view labels. The constructor stores it before
		/// setActionsCombo reads it, and a null value throws when the labels are built.
		/// </summary>
		EntryCounts counts;

		public OpportunityDetailsOutputAssistant(Panel DetailsPanel, Opportunity CurrentEntry,
			EntryCounts Counts, StrResourceMgr strResourceMgr)
			: base(DetailsPanel, strResourceMgr)
		{
			currentEntry = CurrentEntry;
			counts = Counts;
			m_StrMgr = strResourceMgr;
			setActionsCombo();
		}

		private void setActionsCombo()
		{
			// This is the only label that varies by client: a session flag swaps in an alternative
			// resource string.
			string createOpptyResourceString = m_StrMgr.GetString(-1, "MNU_TXT_CREATE_OPPORTUNITY", true);
			// Convert.ToBoolean of a missing session entry (null) yields false, so the default
			// label is kept unless the flag was stored as a true value.
			bool isSafari = Convert.ToBoolean(detailsPanel.MobilePage.Session["__IsSafari__"]);
			if (isSafari)
				createOpptyResourceString = m_StrMgr.GetString(-1, "MNU_TXT_CREATE_OPPORTUNITY_IPHONE", true);

			if (ShowViewOptionsInActionsDropDown())
			{
				// This layout runs header, separator, a View heading with five counted entries,
				// then the Add group, the Edit group, three ungrouped entries passed false, and
				// the favorite list group.
				actions = new ActionItem[] {
					new ActionItem(m_StrMgr.GetString(-1, "MNU_TXT_ACTIONS", true)),
					new ActionItem(), // Separator
					new ActionItem(m_StrMgr.GetString(-1, "MNU_TXT_VIEW", true)),
					new ActionItem(string.Format(m_StrMgr.GetString(-1, "MNU_STR_FORMAT_APPTS", true), itemsCount(counts.AppointmentCount)),	ActionItemValue.ViewAppointments, true),
					new ActionItem(string.Format(m_StrMgr.GetString(-1, "MNU_STR_FORMAT_TASKS", true), itemsCount(counts.TaskCount)),	ActionItemValue.ViewTasks, true),
					new ActionItem(string.Format(m_StrMgr.GetString(-1, "MNU_STR_FORMAT_NOTES", true), itemsCount(counts.NoteCount)), ActionItemValue.ViewNotes, true),
					new ActionItem(string.Format(m_StrMgr.GetString(-1, "MNU_STR_FORMAT_DOCUMENTS", true), itemsCount(counts.DocumentCount)), ActionItemValue.ViewDocuments, true),
					new ActionItem(string.Format(m_StrMgr.GetString(-1, "MNU_STR_FORMAT_UDFS", true), itemsCount(counts.UDFNonEmptyCount)), ActionItemValue.ViewUDFs, true),

					new ActionItem(m_StrMgr.GetString(-1, "MNU_TXT_ADD", true)),
					new ActionItem(m_StrMgr.GetString(-1, "MNU_TXT_APPT", true), ActionItemValue.AddAppointment, true),
					new ActionItem(m_StrMgr.GetString(-1, "MNU_TXT_NOTE", true), ActionItemValue.AddNote, true),
					new ActionItem(m_StrMgr.GetString(-1, "MNU_TXT_TASK", true), ActionItemValue.AddTask, true),
					new ActionItem(m_StrMgr.GetString(-1, "MNU_TXT_CASE", true), ActionItemValue.AddCSCase, true),

					
					new ActionItem(m_StrMgr.GetString(-1, "MNU_TXT_EDIT", true)),
					new ActionItem(m_StrMgr.GetString(-1, "MNU_TXT_CONTACT", true), ActionItemValue.EditContact, true),
					new ActionItem(m_StrMgr.GetString(-1, "MNU_TXT_PRODUCTS", true), ActionItemValue.EditProducts, true),
					new ActionItem(m_StrMgr.GetString(-1, "MNU_TXT_CATEGORIES", true), ActionItemValue.EditCategories, true),
					new ActionItem(m_StrMgr.GetString(-1, "MNU_TXT_SALES_TEAM", true), ActionItemValue.EditSalesTeam, true),
					new ActionItem(m_StrMgr.GetString(-1, "MNU_TXT_COMPETITORS", true),	ActionItemValue.EditCompetitors, true),
					new ActionItem(m_StrMgr.GetString(-1, "MNU_TXT_PARTNERS", true), ActionItemValue.EditPartners, true),
					new ActionItem(m_StrMgr.GetString(-1, "MNU_TXT_STATUS", true), ActionItemValue.EditStatus, true),


					new ActionItem(m_StrMgr.GetString(-1, "MNU_TXT_MODIFY", true), ActionItemValue.Modify, false),
					new ActionItem(createOpptyResourceString, ActionItemValue.AddOpportunity, false),
					new ActionItem(m_StrMgr.GetString(-1, "MNU_TXT_DRAWMAP", true), ActionItemValue.DrawMap, false),

					new ActionItem(m_StrMgr.GetString(-1, "MNU_TXT_FAVORITE_LIST", true)),
					new ActionItem(m_StrMgr.GetString(-1, "MNU_TXT_ADD_TO_FAVORITE_LIST", true),	ActionItemValue.AddToFavoriteList, true),
					new ActionItem(m_StrMgr.GetString(-1, "MNU_TXT_REMOVE_FROM_FAVORITE_LIST", true),	ActionItemValue.RemoveFromFavoriteList, true)
				};
				// An empty array means no on-page links in this layout, since the views are
				// already in the drop-down.
				actionsOnPage = new ActionItem[] { };

			}
			else
			{
				// Same drop-down without the View group. The Add, Edit, ungrouped and favorite
				// entries match the other branch, so an entry added to one list must also be added
				// to the other to keep both layouts alike.
				actions = new ActionItem[] {
					new ActionItem(m_StrMgr.GetString(-1, "MNU_TXT_ACTIONS", true)),
					new ActionItem(), // Separator
					new ActionItem(m_StrMgr.GetString(-1, "MNU_TXT_ADD", true)),
					new ActionItem(m_StrMgr.GetString(-1, "MNU_TXT_APPT", true), ActionItemValue.AddAppointment, true),
					new ActionItem(m_StrMgr.GetString(-1, "MNU_TXT_NOTE", true), ActionItemValue.AddNote, true),
					new ActionItem(m_StrMgr.GetString(-1, "MNU_TXT_TASK", true), ActionItemValue.AddTask, true),
					new ActionItem(m_StrMgr.GetString(-1, "MNU_TXT_CASE", true), ActionItemValue.AddCSCase, true),

					
					new ActionItem(m_StrMgr.GetString(-1, "MNU_TXT_EDIT", true)),
					new ActionItem(m_StrMgr.GetString(-1, "MNU_TXT_CONTACT", true), ActionItemValue.EditContact, true),
					new ActionItem(m_StrMgr.GetString(-1, "MNU_TXT_PRODUCTS", true), ActionItemValue.EditProducts, true),
					new ActionItem(m_StrMgr.GetString(-1, "MNU_TXT_CATEGORIES", true), ActionItemValue.EditCategories, true),
					new ActionItem(m_StrMgr.GetString(-1, "MNU_TXT_SALES_TEAM", true), ActionItemValue.EditSalesTeam, true),
					new ActionItem(m_StrMgr.GetString(-1, "MNU_TXT_COMPETITORS", true),	ActionItemValue.EditCompetitors, true),
					new ActionItem(m_StrMgr.GetString(-1, "MNU_TXT_PARTNERS", true), ActionItemValue.EditPartners, true),
					new ActionItem(m_StrMgr.GetString(-1, "MNU_TXT_STATUS", true), ActionItemValue.EditStatus, true),

					new ActionItem(m_StrMgr.GetString(-1, "MNU_TXT_MODIFY", true), ActionItemValue.Modify, false),
					new ActionItem(createOpptyResourceString, ActionItemValue.AddOpportunity, false),
					new ActionItem(m_StrMgr.GetString(-1, "MNU_TXT_DRAWMAP", true), ActionItemValue.DrawMap, false),

					new ActionItem(m_StrMgr.GetString(-1, "MNU_TXT_FAVORITE_LIST", true)),
					new ActionItem(m_StrMgr.GetString(-1, "MNU_TXT_ADD_TO_FAVORITE_LIST", true),	ActionItemValue.AddToFavoriteList, true),
					new ActionItem(m_StrMgr.GetString(-1, "MNU_TXT_REMOVE_FROM_FAVORITE_LIST", true),	ActionItemValue.RemoveFromFavoriteList, true)
				};

				// The same five view entries as the drop-down branch, with the same labels and
				// values, shown on the page instead.
				actionsOnPage = new ActionItem[] {
					new ActionItem(string.Format(m_StrMgr.GetString(-1, "MNU_STR_FORMAT_APPTS", true), itemsCount(counts.AppointmentCount)),	ActionItemValue.ViewAppointments, true),
					new ActionItem(string.Format(m_StrMgr.GetString(-1, "MNU_STR_FORMAT_TASKS", true), itemsCount(counts.TaskCount)),	ActionItemValue.ViewTasks, true),
					new ActionItem(string.Format(m_StrMgr.GetString(-1, "MNU_STR_FORMAT_NOTES", true), itemsCount(counts.NoteCount)), ActionItemValue.ViewNotes, true),
					new ActionItem(string.Format(m_StrMgr.GetString(-1, "MNU_STR_FORMAT_DOCUMENTS", true), itemsCount(counts.DocumentCount)), ActionItemValue.ViewDocuments, true),
					new ActionItem(string.Format(m_StrMgr.GetString(-1, "MNU_STR_FORMAT_UDFS", true), itemsCount(counts.UDFNonEmptyCount)), ActionItemValue.ViewUDFs, true)
				};
			}
			// Runs after both arrays are assigned in either branch, so the base class receives the
			// final lists.
			SetActions();
		}

		
	}
}
