namespace BrivoRia
{
	/// <summary>
	/// One wrapper pairs an inspector window with its button and the owning BaseButton. m_sId is
	/// the key used in that BaseButton's table.
	/// </summary>
	public class InspectorWrapper
	{
		static InspectorWrapper(){
		}

		// some of these can be null depending on the Inspector
		public Microsoft.Office.Interop.Outlook.Inspector m_Inspector;
		private Microsoft.Office.Core.CommandBarButton m_Inspector_Button;

		private BaseButton m_MommaButton;

		/// <summary>
		/// This counter is shared across all wrappers, so ids are unique for the life of the
		/// process. It is not thread-safe.
		/// </summary>
		private static int m_nIdBase = 0;
		private string m_sToolbarName;

		public string m_EntryIdToMaybeDelete = "";
		public string m_sId = "";

		public InspectorWrapper()
		{
			m_nIdBase++;
			m_sId = System.Convert.ToString(m_nIdBase);
		}
		~InspectorWrapper(){
		}

		/// <summary>
		/// Pairs the inspector with its button: the wrapper id goes at the end of the button's tag
		/// ("==id", read back by BaseButton.FindInspectorWrapper), and the inspector's closing is
		/// handed to InspectorWrapper_Close.
		/// </summary>
		public bool Remember(Microsoft.Office.Interop.Outlook.Inspector Inspector, Microsoft.Office.Core.CommandBarButton Button, BaseButton MommaButton)
		{
			if(Inspector == null || Button == null)
			{
				return false;
			}
			m_Inspector = Inspector;
			m_Inspector_Button = Button;
			m_MommaButton = MommaButton;
			m_sToolbarName = Utilities.BarName_Valraria;
			Button.Tag = Button.Tag + "==" + m_sId;
			((Microsoft.Office.Interop.Outlook.InspectorEvents_10_Event)Inspector).Close += InspectorWrapper_Close;
			return true;
		}

		private void InspectorWrapper_Close()
		{
			try
			{
				// can happen if this was a Button by itself in the UI, i.e. the ContactSave
				if(m_MommaButton != null)
				{
					// hide the toolbar
					Utilities.HideValrariaToolbar(m_Inspector, m_sToolbarName);
					// only necessary if Inspector is being used
					m_MommaButton.Inspector_Close(this);
					m_Inspector = null;
					m_Inspector_Button = null;
					m_MommaButton = null;
				}
			}
			catch(System.Exception e)
			{
				UtilitiesShowException.ShowException(e);
			}
		}
	}
}
