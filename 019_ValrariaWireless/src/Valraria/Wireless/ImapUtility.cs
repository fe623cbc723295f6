using System;
using System.Text.RegularExpressions;
using System.Web;
using Valraria.Data;

namespace Valraria.Wireless
{
	/// <summary>
	/// Shows a stored e-mail in a page: the id it is kept under in the session while the page's links to its
	/// attachments are followed, the links of its body, and its embedded images (attachments with a content id, which
	/// the body names as "cid:...") served by the download page.
	/// </summary>
	public static class ImapUtility
	{
		private static readonly Regex BareUrl = new Regex(@"(?<![""'=>/])\b((?:https?://|www\.)[^\s<>""']*[^\s<>""'.,;:!?)])", RegexOptions.IgnoreCase);
		private static readonly Regex Anchor = new Regex(@"<a\s(?![^>]*\btarget\s*=)", RegexOptions.IgnoreCase);

		/// <summary>A new id to keep a message under in the session ("Message" + id).</summary>
		public static string GetNewMessageId()
		{
			return Guid.NewGuid().ToString("N");
		}

		/// <summary>Whether the attachment is an image the body shows (it has a content id).</summary>
		public static bool IsEmbeddedImageAttachment(Attachment attachment)
		{
			return attachment.CID != null && !string.IsNullOrEmpty(attachment.CID.Value);
		}

		/// <summary>The body with its links opening in a new window, and bare web addresses made links.</summary>
		public static string ProcessLink(string content)
		{
			if (string.IsNullOrEmpty(content))
				return content ?? "";
			content = Anchor.Replace(content, "<a target=\"_blank\" ");
			return BareUrl.Replace(content, m =>
			{
				string url = m.Groups[1].Value;
				string href = url.StartsWith("www.", StringComparison.OrdinalIgnoreCase) ? "http://" + url : url;
				return "<a target=\"_blank\" href=\"" + href + "\">" + url + "</a>";
			});
		}

		/// <summary>The body with each "cid:" reference to an embedded image replaced by the download page's address
		/// of that attachment of the message kept under <paramref name="messageId"/>.</summary>
		public static string ProcessEmbeddedImage(string content, Email message, string messageId)
		{
			if (string.IsNullOrEmpty(content) || message.Attachments == null)
				return content ?? "";
			string download = Redirection.MobileApplicationPath(HttpContext.Current.Request) + "/Content/Common/DownloadFile.aspx";
			for (int i = 0; i < message.Attachments.Count; i++)
			{
				Attachment attachment = message.Attachments[i];
				if (!IsEmbeddedImageAttachment(attachment))
					continue;
				string cid = attachment.CID.Value.Trim('<', '>');
				string url = download + "?sessionKey=" + HttpUtility.UrlEncode(messageId) + "&attachmentIndx=" + i;
				content = Regex.Replace(content, "cid:" + Regex.Escape(cid), url, RegexOptions.IgnoreCase);
			}
			return content;
		}
	}
}
