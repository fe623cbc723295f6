using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace CyteDor
{
	/// <summary>The merge field tables of Valraria.</summary>
	public enum mxTable
	{
		tblClients,
		tblUsers,
		tblOpps,
		tblCases
	}

	/// <summary>A document template on the server.</summary>
	public class TemplateData
	{
		public TemplateData(string name, string key, string description)
		{
			Name = name;
			Key = key;
			Description = description;
		}

		public string Name { get; private set; }
		public string Key { get; private set; }
		public string Description { get; private set; }
	}

	/// <summary>Trace output of the add-in, indented by call.</summary>
	public static class Logger
	{
		public static void Enter(string name)
		{
			Trace.WriteLine("> " + name);
			Trace.Indent();
		}

		public static void Leave(string name)
		{
			Trace.Unindent();
			Trace.WriteLine("< " + name);
		}

		public static void Log(string text)
		{
			Trace.WriteLine(text);
		}
	}

	/// <summary>Triple DES in CBC mode over UTF-8 text; the cipher text is Base64.</summary>
	public class TripleDES
	{
		private readonly byte[] m_Key;
		private readonly byte[] m_IV;

		public TripleDES(byte[] key, byte[] iv)
		{
			m_Key = key;
			m_IV = iv;
		}

		public string Encrypt(string text)
		{
			using (System.Security.Cryptography.TripleDES des = System.Security.Cryptography.TripleDES.Create())
			{
				byte[] data = Encoding.UTF8.GetBytes(text);
				return Convert.ToBase64String(des.CreateEncryptor(m_Key, m_IV).TransformFinalBlock(data, 0, data.Length));
			}
		}

		public string Decrypt(string text)
		{
			using (System.Security.Cryptography.TripleDES des = System.Security.Cryptography.TripleDES.Create())
			{
				byte[] data = Convert.FromBase64String(text);
				return Encoding.UTF8.GetString(des.CreateDecryptor(m_Key, m_IV).TransformFinalBlock(data, 0, data.Length));
			}
		}
	}

	/// <summary>Credentials for a proxy that asks for them.</summary>
	public class ProxyCredentials : ICredentials
	{
		private readonly NetworkCredential m_Credential;

		public ProxyCredentials(string user, string password)
		{
			m_Credential = new NetworkCredential(user, password);
		}

		public NetworkCredential GetCredential(Uri uri, string authType)
		{
			return m_Credential;
		}
	}

	/// <summary>Prints a merged document's text, page by page, on the chosen printer (or to its file).</summary>
	public class PrintHelper
	{
		private readonly string[] m_Lines;
		private int m_Next;

		public PrintHelper(Aspose.Words.Document document)
		{
			m_Lines = document.ToString(Aspose.Words.SaveFormat.Text).Replace("\r\n", "\n").Split('\n');
		}

		public void Print(PrinterSettings settings)
		{
			using (PrintDocument doc = new PrintDocument())
			using (System.Drawing.Font font = new System.Drawing.Font(FontFamily.GenericSerif, 11))
			{
				doc.PrinterSettings = settings;
				m_Next = 0;
				doc.PrintPage += (sender, e) =>
				{
					float y = e.MarginBounds.Top;
					while (m_Next < m_Lines.Length && y + font.GetHeight(e.Graphics) <= e.MarginBounds.Bottom)
					{
						e.Graphics.DrawString(m_Lines[m_Next++], font, Brushes.Black, e.MarginBounds.Left, y);
						y += font.GetHeight(e.Graphics);
					}
					e.HasMorePages = m_Next < m_Lines.Length;
				};
				// Printing runs on a thread of its own, where an exception would end Word: it is logged instead.
				try
				{
					doc.Print();
				}
				catch (Exception ex)
				{
					Logger.Log("Printing failed: " + ex.Message);
				}
			}
		}
	}
}
