/*
 * Builds the actions menu for a single note's details page. When the constructor's flag is set,
 * the inherited actions array gets a localized header, a separator, Modify and Delete, and
 * SetActions is then called. Without the flag no menu is built.
 */
using System.Text;
using Valraria.Data;
using System.Web.UI.MobileControls;
using RenvaZa;

namespace Valraria.Wireless.DetailsOutput.Notes
{
	public class NoteDetailsOutputAssistant : DetailsOutputAssistant 
	{
		private Note currentEntry;
		private StrResourceMgr m_StrMgr;

		public NoteDetailsOutputAssistant(Panel DetailsPanel, Note CurrentEntry, bool bShowActionsMenu, StrResourceMgr strResourceMgr)
			: base(DetailsPanel, strResourceMgr)
		{
			currentEntry = CurrentEntry;
			m_StrMgr = strResourceMgr;
			if (bShowActionsMenu)
			{
				setActionsCombo();
			}
		}

		private void setActionsCombo() {

			actions = new ActionItem[] {
				new ActionItem(m_StrMgr.GetString(-1, "MNU_TXT_ACTIONS", true)),
				new ActionItem(), // Separator
				new ActionItem(m_StrMgr.GetString(-1, "MNU_TXT_MODIFY", true), ActionItemValue.Modify, true),
				new ActionItem(m_StrMgr.GetString(-1, "MNU_TXT_DELETE", true), ActionItemValue.Delete, true)
			};
			SetActions();
		}        
	}
}
