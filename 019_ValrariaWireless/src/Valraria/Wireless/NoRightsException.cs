using System;

namespace Valraria.Wireless
{
	/// <summary>
	/// Thrown by a page when the signed-in user may not see or change what was asked for; Application_Error sends the
	/// browser to the no-rights page with the message.
	/// </summary>
	[Serializable]
	public class NoRightsException : Exception
	{
		public NoRightsException() : base("") { }
		public NoRightsException(string message) : base(message) { }
	}
}
