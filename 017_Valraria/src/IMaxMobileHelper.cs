using System;
using System.Runtime.InteropServices;

	/// <summary>
	/// The fixed Guid gives this interface a stable COM identity, so changing it breaks callers
	/// bound to the old one.
	/// </summary>
	[Guid("6EE94DD2-43F0-41fa-9284-944DC76D5E1B")]
	public interface IMaxMobileHelper
	{
		void InitiateWirelessDeployment(string targetUserId, 
			string url,
			string deployTemplateFileFolder,
			string loginString, 
			BridaTix.IMaHost maHost);

		void InitiateWirelessDeploymentEx(string targetUserId,
			string url,
			string deployTemplateFileFolder,
			string loginString,
			BridaTix.IMaHost maHost,
			string worspaceName,
			string pwd);

		string CreateDeploymentMessageBody(string targetUserId,
			string url,
			string deployTemplateFileFolder,
			string loginString,
			BridaTix.IMaHost maHost,
			string worspaceName,
			string pwd);
	}
