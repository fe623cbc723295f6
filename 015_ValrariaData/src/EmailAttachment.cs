/*
 * A plain library item with item type 0. Each constructor resets the fields first; the copying one
 * then takes content and file number from another attachment through CopyFrom, leaving the file id
 * unset.
 */
using BridaTix;
using MaConfigLib;

namespace Valraria.Data
{
	/// <summary>
	/// Summary description for EmailAttachment.
	/// </summary>
	public class EmailAttachment: Library
	{
		#region public methods
		public EmailAttachment(EmailAttachment attachment)
		{
			try
			{
				Reset();

				m_itemType = 0;

				CopyFrom(attachment);
			}
			catch
			{
				base.Dispose(true);
				throw;
			}
		}

		public EmailAttachment()
		{
			try
			{
				Reset();

				m_itemType = 0;
			}
			catch
			{
				base.Dispose(true);
				throw;
			}
		}
		#endregion
	}	// end of EmailAttachment class
}
