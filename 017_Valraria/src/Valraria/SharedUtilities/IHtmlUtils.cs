/*
 * Declares a Guid-tagged contract for converting text between HTML and plain text.
 */
using System;
using System.Runtime.InteropServices;

namespace Valraria.SharedUtilities
{
	[Guid("0CB1F90A-8BDB-4807-B160-0005C5183F82")]
	public interface IHtmlUtils
	{
		string Html2PlainText(string html);
		string PlainText2Html(string text);
	}
}
