/*
 * Builds the actions menu for a single document's details page. The constructor stores the
 * document and string manager, and builds a menu only when asked to. The menu fills the inherited
 * actions array with a localized header, a separator and Delete. Unless the document's type value
 * is 3, an Email Document entry goes before Delete. SetActions is called at the end.
 */
using System;
using System.Text;
using Valraria.Data;
using System.Web.UI.MobileControls;
using RenvaZa;

namespace Valraria.Wireless.DetailsOutput.Documents
{
	public class DocumentDetailsOutputAssistant : DetailsOutputAssistant
	{
		private Document currentEntry;
		private StrResourceMgr m_StrMgr;

		public DocumentDetailsOutputAssistant(Panel DetailsPanel, Document CurrentEntry, 
			bool bShowActionsMenu, StrResourceMgr strResourceMgr)
			: base(DetailsPanel, strResourceMgr)
		{
			currentEntry = CurrentEntry;
			// Stored before setActionsCombo runs, because every label in the menu is read through
			// it.
			m_StrMgr = strResourceMgr;
			if (bShowActionsMenu)
			{
				setActionsCombo();
			}
		}

		private void setActionsCombo() 
		{
			if ((int)currentEntry.Type.Value == 3)
			{
				actions = new ActionItem[] {
					new ActionItem(m_StrMgr.GetString(-1, "MNU_TXT_ACTIONS", true)),
					new ActionItem(), // Separator
					new ActionItem(m_StrMgr.GetString(-1, "MNU_TXT_DELETE", true),	ActionItemValue.Delete, true)
				};
			}
			else
			{
				actions = new ActionItem[] {
					new ActionItem(m_StrMgr.GetString(-1, "MNU_TXT_ACTIONS", true)),
					new ActionItem(), // Separator
					new ActionItem(m_StrMgr.GetString(-1, "MNU_TXT_EMAIL_DOCUMENT", true), ActionItemValue.EmailDocument, true),
					new ActionItem(m_StrMgr.GetString(-1, "MNU_TXT_DELETE", true),	ActionItemValue.Delete, true)
				};
			}
			SetActions();
		}
	}
}
