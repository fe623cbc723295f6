using System;
using System.Runtime.InteropServices;
using BridaTix;

namespace Valraria.Data
{
	/// <summary>
	/// Outgoing e-mails: each inserted row is queued by the server for sending. One IEmail COM
	/// cursor (m_pEmail) is reused by every call.
	/// </summary>
	public class EmailAccess : MxAbAccess
	{
		internal IEmail m_pEmail;

		/// <summary>
		/// If initialisation throws, the base class is disposed before the exception leaves the
		/// constructor, so a half-built instance does not keep COM resources.
		/// </summary>
		public EmailAccess(IMaHost pMaHost, string sLoginString)
		{
			bool flag = false;
			try
			{
				this.InitAbFields(ref pMaHost, sLoginString);
				this.m_pEmail = pMaHost.CreateObject("Email", sLoginString) as IEmail;
				flag = true;
			}
			finally
			{
				if (!flag)
				{
					base.Dispose(true);
				}
			}
		}

		/// <summary>Queues an e-mail: its fields are written as a new row.</summary>
		public void Insert(Email pEmail)
		{
			try
			{
				m_pEmail.Clear();
				bool bUnequal = false;
				if (!pEmail.Object2Interface(m_pEmail, true, ref bUnequal))
				{
					throw new MxSaveObjectPropsException();
				}
				if (!m_pEmail.Insert())
				{
					throw new MxMaAccessInsertException();
				}
			}
			catch (COMException exception)
			{
				throw new MxMaAccessComException(exception.ToString());
			}
		}

		/// <summary>
		/// Releases the shared COM cursor. The base class is still disposed even if releasing it
		/// throws.
		/// </summary>
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					if (m_pEmail != null)
					{
						MxAccess.ReleaseComObject(m_pEmail);
						m_pEmail = null;
					}
				}
				finally
				{
					base.Dispose(true);
				}
				return;
			}
			base.Dispose(false);
		}
	}
}
