using BridaTix;

namespace Valraria.Data
{
	// The constructor of DocumentAccess, the piece the callers create it through with
	// (IMaHost, loginString); it opens the letters object the other piece works on.
	public partial class DocumentAccess
	{
		public DocumentAccess(IMaHost pMaHost, string sLoginString)
		{
			bool bConstructed = false;
			try
			{
				this.InitAbFields(ref pMaHost, sLoginString);
				this.m_ILetters = pMaHost.CreateObject("Letters", sLoginString) as ILetters;
				this.m_sMaintenanceType = "";
				bConstructed = true;
			}
			finally
			{
				if (!bConstructed)
				{
					base.Dispose(true);
				}
			}
		}
	}
}
