using System;

namespace Valraria.Model.Access
{
	/// <summary>
	/// Contract for reading a single attachment record into an attachment object.
	/// </summary>
	public interface IAttachmentAccess : IAccess, IDisposable
	{
		bool TryReadAttachment(IAttachmentObject attachment, AttachmentKey key, IScope scope);
	}
}
