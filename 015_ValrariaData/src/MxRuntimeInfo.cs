// The host and login an object (QuotaSearchString, MonitoringRuleAccess) is being set up with, held for the
// thread while the using block runs.
using System;

namespace Valraria.Data
{
	internal sealed class MxRuntimeInfo : IDisposable
	{
		[ThreadStatic] private static BridaTix.IMaHost s_host;
		[ThreadStatic] private static string s_loginString;

		private readonly BridaTix.IMaHost m_previousHost;
		private readonly string m_previousLoginString;

		public MxRuntimeInfo(BridaTix.IMaHost host, string loginString)
		{
			m_previousHost = s_host;
			m_previousLoginString = s_loginString;
			s_host = host;
			s_loginString = loginString;
		}

		/// <summary>Puts back the host and login of an enclosing block, if any.</summary>
		public void Dispose()
		{
			s_host = m_previousHost;
			s_loginString = m_previousLoginString;
		}
	}
}
