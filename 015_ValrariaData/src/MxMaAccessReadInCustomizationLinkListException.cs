/*
 * Exception that always sets the same message key, then calls Init with the caller's detail text,
 * or an empty string when none is given.
 */
namespace Valraria.Data
{
	[System.Serializable]
	public class MxMaAccessReadInCustomizationLinkListException : MxException
	{
		public MxMaAccessReadInCustomizationLinkListException() : base()
		{
			try
			{
				this.key = "Ex_ErrorInReadCustomizationLinkList";
				this.Init(string.Empty);
			}
			finally {}
		}
		public MxMaAccessReadInCustomizationLinkListException(string sDetail) : base()
		{
			try
			{
				this.key = "Ex_ErrorInReadCustomizationLinkList";
				// The key is assigned before Init runs.
				base.Init(sDetail);
			}
			finally {}
		}
	}
}
