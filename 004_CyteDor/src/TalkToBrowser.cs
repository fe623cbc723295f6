using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Web;
using System.Xml;

namespace CyteDor
{
	/// <summary>
	/// Talks to the running Valraria client: Web Access through its browser helper's pipe, or the Windows client
	/// (MaxWin.exe) through its own pipe. A request is UTF-8 text ended by a zero byte; the client answers and closes.
	/// An empty answer means the client is not running or has nothing to say.
	/// </summary>
	public class TalkToBrowser
	{
		public enum CLIENT
		{
			NOTSET,
			WEB,
			WIN
		}

		public const string WebPipe = "ValrariaThinIEActiveX";
		public const string WinPipe = "ValrariaWinWordAddIn";
		private const int Timeout = 1000;

		private static string GetResponse(CLIENT client, string request)
		{
			Logger.Enter("GetResponse");
			string response = "";
			// The client serves one request at a time: a busy pipe is tried again, up to five times.
			for (int tries = 5; tries > 0; tries--)
			{
				try
				{
					using (NamedPipeClientStream pipe = new NamedPipeClientStream(".", client == CLIENT.WIN ? WinPipe : WebPipe, PipeDirection.InOut))
					{
						pipe.Connect(Timeout / 5);
						byte[] data = Encoding.UTF8.GetBytes(request + "\0");
						pipe.Write(data, 0, data.Length);
						pipe.Flush();
						response = new StreamReader(pipe, Encoding.UTF8).ReadToEnd().TrimEnd('\0');
						break;
					}
				}
				catch (Exception ex)
				{
					Logger.Log("Failed calling the named pipe: " + ex.Message);
					System.Threading.Thread.Sleep(50);
				}
			}
			Logger.Leave("GetResponse");
			return response;
		}

		/// <summary>The client's base URL when it is running, else empty.</summary>
		public static string GetTest(CLIENT client)
		{
			return GetResponse(client, "Test");
		}

		public static string GetURL()
		{
			return GetResponse(CLIENT.WEB, "URL");
		}

		public static string GetLogin()
		{
			return GetResponse(CLIENT.WEB, "Login");
		}

		/// <summary>The ids of the records selected in the client's list, '|'-separated; never null.</summary>
		public static ArrayList GetSelectedRecordIds(CLIENT client)
		{
			ArrayList ids = new ArrayList();
			foreach (string id in GetResponse(client, "SelRec").Split('|'))
			{
				if (id.Length > 0)
					ids.Add(id);
			}
			return ids;
		}

		/// <summary>The answer is "base URL\ntable\nrecord id"; the table is "not logged in" before a login.</summary>
		public string GetCurrentRecordId(out string BaseURL, out string Table, CLIENT client)
		{
			string[] parts = GetResponse(client, "CurRec").Split(new char[] { '\n' }, 3);
			BaseURL = Table = "";
			if (parts.Length != 3)
				return "";
			BaseURL = parts[0];
			Table = parts[1];
			return parts[2];
		}

		/// <summary>Moves the client to the previous or next record of its list; false at either end.</summary>
		public bool MovePreviousNext(bool previous, CLIENT client)
		{
			return GetResponse(client, previous ? "Prev" : "Next") == "OK";
		}

		public bool GetFieldNameXML(string Query, ref string xml)
		{
			xml = GetResponse(CLIENT.WIN, "FieldList\n" + Query);
			return xml.Length > 0;
		}

		public string GetFieldValue(string RecId, string FieldName)
		{
			ArrayList values = GetFieldValueList(RecId, new ArrayList { FieldName });
			return values.Count > 0 ? values[0] as string : "";
		}

		/// <summary>The values, in the order of the names, from the answer &lt;AbEntries&gt;&lt;AbEntry name="value" .../&gt;.</summary>
		public ArrayList GetFieldValueList(string RecId, ArrayList FieldNames)
		{
			ArrayList values = new ArrayList();
			string xml = GetResponse(CLIENT.WIN, "FieldValues\n" + RecId + "\n" + string.Join(",", (string[])FieldNames.ToArray(typeof(string))));
			if (xml.Length == 0)
				return values;
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(xml);
			XmlNode entry = doc.SelectSingleNode("/AbEntries/AbEntry");
			if (entry == null)
				return values;
			foreach (string name in FieldNames)
			{
				XmlAttribute a = entry.Attributes[name];
				values.Add(a != null ? a.Value : "");
			}
			return values;
		}

		public void GetStringCustomization(ref Dictionary<string, string> CustomizedStrings)
		{
			string xml = GetResponse(CLIENT.WIN, "Strings");
			if (xml.Length == 0)
				return;
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(xml);
			foreach (XmlElement s in doc.SelectNodes("/CustomStrings/String"))
			{
				if (!CustomizedStrings.ContainsKey(s.GetAttribute("ID")))
					CustomizedStrings.Add(s.GetAttribute("ID"), s.GetAttribute("Value"));
			}
		}

		public bool InsertLinkedDocument(string RecId, string FileName)
		{
			return GetResponse(CLIENT.WIN, "Link\n" + RecId + "\n" + FileName) == "OK";
		}

		public bool WriteMergeNote(string RecId, string Note, mxMergeAction Action)
		{
			return GetResponse(CLIENT.WIN, "Note\n" + Action + "\n" + RecId + "\n" + Note) == "OK";
		}
	}
}
