/*
 * Exchanges data with a web server whose base URL and login string come from TalkToBrowser,
 * building query URLs for Merge.aspx, Import.aspx and Search.aspx and turning the XML replies into
 * values, lists and dictionaries. Each request method first rebuilds its URL through LoadBaseURL,
 * so m_sBaseURL and m_sLogin are refreshed before every call, and an empty URL makes the method
 * return false or an empty result without contacting the server. All server traffic passes through
 * Download, which GETs, or POSTs when a body is given, and retries after 401 or 407 replies with
 * stronger credentials. Credentials typed into the password dialogs are stored in the current
 * user's registry, protected with Ecred and read back with Dcred.
 */
using Aspose.Words;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Xml;
using System.Security.Cryptography;
using System.Web;
using CyteDor.Data;

namespace CyteDor
{
	/// <summary>
	/// One instance keeps the current base URL, login string and both proxies between calls, so the
	/// proxies are read once and the URL check can see whether anything changed.
	/// </summary>
	internal class TalkToServer
	{
		//members
		string m_sBaseURL;
		/// <summary>
		/// Appended as-is as the LoginString query value, and compared in LoadBaseURL together with
		/// the URL to detect a change.
		/// </summary>
		String m_sLogin;
		WebProxy m_httpProxy;
		WebProxy m_httpsProxy;

		//methods
		public TalkToServer()
		{
			m_sBaseURL = "";
			m_sLogin = "";

			// Proxy settings are read only here, so registry changes made after construction are
			// not seen by this instance.
			SetupProxies();
		}

		/// <summary>
		/// Returns false and clears the stored URL when the browser reports none; in that case
		/// WasChanged is left as the caller passed it. On success WasChanged reports whether the
		/// URL or login differs from the last stored pair.
		/// </summary>
		public bool LoadBaseURL(ref bool WasChanged)
		{
			Logger.Enter("LoadBaseURL");

			string sURL = TalkToBrowser.GetURL();
			if (sURL.EndsWith("/"))
			{
				sURL = sURL.Remove(sURL.Length - 1);
			}
			string sLogin = TalkToBrowser.GetLogin();

			bool bResult = false;

			if (sURL.Length == 0)
			{
				Utilities.ShowMessage("THIN_CLIENT_NOT_RUNNING");
				Logger.Log("Thin client is not running or is not functioning properly");
				m_sBaseURL = "";
			}
			else
			{
				// True when either the URL or the login differs; both are replaced together so
				// they stay a matching pair.
				WasChanged = !((sURL == m_sBaseURL) && (sLogin==m_sLogin));

				if (WasChanged)
				{
					m_sBaseURL = sURL;
					m_sLogin = sLogin;
				}

				bResult = true;
			}
			
			Logger.Leave("LoadBaseURL");
			return bResult;
		}

		/// <summary>
		/// Appends Request unencoded as the request parameter; xml is written only after a
		/// successful download, and the result is true only when the reply is non-empty.
		/// </summary>
		public bool GetFieldNameXML(string Request, ref string xml)
		{
			Logger.Enter("GetFieldNameXML");
			string sServer;
			bool bResult = false;

			sServer = GetMergeURL();

			if (sServer.Length == 0)
			{
				Logger.Log("No URL");
			}
			else
			{
				Logger.Log("URL = " + sServer);

				sServer = sServer + "&request=" + Request;
				Logger.Log("URL + params = " + sServer);

				byte[] rawdata = null;

				if (false == Download(sServer, ref rawdata))
				{
					Logger.Log("Download has failed");
				}
				else
				{
					// ASCII decoding turns any reply byte above 0x7F into '?'.
					xml = Encoding.ASCII.GetString(rawdata);

					if (xml.Length == 0)
					{
						Logger.Log("Server returned empty string");
					}
					else
					{
						bResult = true;
					}
				}
			}
			
			Logger.Leave("GetFieldNameXML");
			return bResult;
		}

		/// <summary>
		/// Produces "&lt;base&gt;/Services/Merge.aspx?LoginString=&lt;login&gt;", which callers
		/// extend with "&amp;name=value" pairs; an empty string means no base URL was available.
		/// </summary>
		private string GetMergeURL()
		{
			bool bChanged = false;

			if (!LoadBaseURL(ref bChanged))
			{
				return "";
			}

			return m_sBaseURL + "/Services/Merge.aspx?LoginString=" + m_sLogin;
		}

		/// <summary>
		/// Same shape as GetMergeURL but for the import page that SaveTemplate and SaveDocument
		/// post to.
		/// </summary>
		private string GetServerURLImport()
		{
			bool bChanged = false;

			if (!LoadBaseURL(ref bChanged))
			{
				return "";
			}

			return m_sBaseURL + "/Services/Import.aspx?LoginString=" + m_sLogin;
		}

		/// <summary>
		/// This URL carries no query string, so GetInterfaceVersion starts its parameters with '?'.
		/// </summary>
		private string GetSearchURL()
		{
			bool bChanged = false;

			if (!LoadBaseURL(ref bChanged))
			{
				return "";
			}

			return m_sBaseURL + "/Services/Search.aspx";
		}

		/// <summary>
		/// Wraps one name in a list for GetFieldValueList; returns "" only when that list comes
		/// back empty, which happens when the URL, the download or the reply check fails.
		/// </summary>
		public string GetFieldValue(string RecId, string FieldName)
		{
			Logger.Enter("GetFieldValue");

			string sValue = "";
			ArrayList FieldNames = new ArrayList();

			Logger.Log(String.Format("Getting field '{0}'", FieldName));
			FieldNames.Add(FieldName);

			ArrayList FieldValues = GetFieldValueList(RecId, FieldNames);
			if (FieldValues.Count > 0)
			{
				// When the reply parsed, this is the decoded attribute, or the field name itself
				// if the server sent no such attribute.
				sValue = FieldValues[0] as string;
				Logger.Log(String.Format("Got value '{0}' for field '{1}'", sValue, FieldName));
			}
			else
			{
				Logger.Log(String.Format("Did not get any value for field '{0}'", FieldName));
			}

			Logger.Leave("GetFieldValue");
			return sValue;
		}

		/// <summary>
		/// Sends the field names as a comma-joined POST body and the record key in the query. For
		/// ["First","Last"] the body is "First,Last". When the reply parses, the result has one
		/// entry per FieldNames entry in the same order; on any failure it is empty.
		/// </summary>
		public ArrayList GetFieldValueList(string RecId, ArrayList FieldNames)
		{
			Logger.Enter("GetFieldValueList");

			ArrayList FieldValues = new ArrayList();
			string xml = "";
			int i;
			string sServer = "";
			bool bFirstFieldName = true;
			string sFieldNames = "";

			sServer = GetMergeURL();

			if (sServer.Length != 0)
			{

				// Tells the server the name of the client's ANSI code page, for example
				// "iso-8859-1" on a Western system.
				sServer = sServer + "&key=" + RecId + "&defaultEncode=" + Encoding.Default.BodyName;

				//Build the command line.
				for (i = 0; i < FieldNames.Count; i++)
				{
					// Non-string entries are left out of the body but still get a placeholder
					// entry in the result further down.
					string sField;

					sField = FieldNames[i] as string;

					if (sField != null)
					{
						if (!bFirstFieldName)
						{
							sFieldNames = sFieldNames + ",";
						}
						sFieldNames = sFieldNames + sField;
						bFirstFieldName = false;
					}
				}

				byte[] rawdata = null;

				// Passing a body makes Download use a POST instead of a GET.
				if (false == Download(sServer, ref rawdata, sFieldNames))
				{
					Logger.Log("Download has failed");
				}
				else
				{
					xml = Encoding.ASCII.GetString(rawdata);

					//Parse the xml
					XmlDocument xd = new XmlDocument();
					// With no resolver, LoadXml does not fetch external DTDs or entities named in
					// the reply.
					xd.XmlResolver = null;
					// Malformed XML throws an XmlException, which this method does not catch.
					xd.LoadXml(xml);

					// The root element must be the first child: a leading XML declaration or
					// comment would be the first child instead and fail the name check.
					XmlNode xn = xd.FirstChild;
					if (xn == null || xn.Name != "AbEntries")
					{
						Logger.Log("Bad XML:\r\n" + xml);
					}
					else
					{
						// Only the first AbEntry is read; any further entries are ignored.
						xn = xn.FirstChild;

						if (xn == null || xn.Name != "AbEntry")
						{
							Logger.Log("Bad XML:\r\n" + xml);
						}
						else
						{
							//loop through the field names, extract the values returned by the server and append them to FieldValues
							for (i = 0; i < FieldNames.Count; i++)
							{
								// Stays "Undefined" for non-string entries in FieldNames, so the
								// indexes of the result still match the request.
								string sValue = "Undefined";
								string sFieldName = FieldNames[i] as string;

								if (sFieldName != null)
								{
									// Attribute lookup is case-sensitive and must match the
									// requested field name exactly.
									XmlAttribute a = xn.Attributes[sFieldName];

									if (a != null)
									{
										sValue = HttpUtility.HtmlDecode(a.Value);
									}
									else
									{
										// A field the server did not return comes back as its own
										// name rather than as an empty value.
										sValue = sFieldName;
									}
								}

								FieldValues.Add(sValue);
							}
						}
					}
				}
			}

			Logger.Leave("GetFieldValueList");
			return FieldValues;
		}

		/// <summary>
		/// Sends the record keys joined with '|' as the POST body; ["12","34"] becomes "12|34". One
		/// decoded value is returned for each reply child that has a Value attribute, so the count
		/// can differ from RecIds.
		/// </summary>
		public ArrayList GetCustomFormatAddressList(ArrayList RecIds)
		{
			Logger.Enter("GetCustomFormatAddressList");

			ArrayList FieldValues = new ArrayList();
			string xml = "";
			int i;
			string sServer = "";
			bool bFirstFieldName = true;
			string sFormatAddressListRecIds = "";

			sServer = GetMergeURL();

			if (sServer.Length != 0)
			{
				// The request type goes in the query while the keys go in the body.
				sServer = sServer + "&request=GETCUSTOMFORMATADDRESS" + "&defaultEncode=" + Encoding.Default.BodyName;

				//Build the format address list RecId string.
				for (i = 0; i < RecIds.Count; i++)
				{
					string sKey;

					sKey = RecIds[i] as string;

					if (sKey != null)
					{
						if (!bFirstFieldName)
						{
							sFormatAddressListRecIds = sFormatAddressListRecIds + "|";
						}
						sFormatAddressListRecIds = sFormatAddressListRecIds + sKey;
						bFirstFieldName = false;
					}
				}

				byte[] rawdata = null;

				if (false == Download(sServer, ref rawdata, sFormatAddressListRecIds))
				{
					Logger.Log("Download has failed");
				}
				else
				{
					xml = Encoding.ASCII.GetString(rawdata);

					//Parse the xml
					XmlDocument xd = new XmlDocument();
					xd.XmlResolver = null;
					xd.LoadXml(xml);

					XmlNode xn = xd.FirstChild;
					if (xn == null || xn.Name != "CustomFormatAddresses")
					{
						Logger.Log("Bad XML:\r\n" + xml);
					}
					else
					{
						XmlNodeList nodes = xn.ChildNodes;
						if (nodes == null || nodes.Count == 0)
						{
							Logger.Log("No ChildNodes XML:\r\n" + xml);
						}
						else
						{
							for (i = 0; i < nodes.Count; i++)
							{
								XmlNode node;

								node = nodes[i];
								if (node != null)
								{
									// A child without a Value attribute is skipped and adds
									// nothing to the result.
									XmlAttribute a = node.Attributes["Value"];
									if (a != null)
									{
										string sValue;

										sValue = HttpUtility.HtmlDecode(a.Value);

										FieldValues.Add(sValue);
									}
								}
							}
						}
					}
				}
			}

			Logger.Leave("GetCustomFormatAddressList");
			return FieldValues;
		}

		/// <summary>
		/// Adds pairs to the caller's dictionaries without clearing them first, so keys already
		/// present are kept. Children named anything other than FullAccess or ReadAccess are
		/// ignored.
		/// </summary>
		public void GetFullAccessReadAccess(ref Dictionary<string, string> FullAccess, ref Dictionary<string, string> ReadAccess)
		{
			Logger.Enter("GetFullAccessReadAccess");

			string xml = "";
			string sServer = "";

			sServer = GetMergeURL();

			if (sServer.Length != 0)
			{
				sServer = sServer + "&request=FULLACCESSREADACCESS";

				byte[] data = null;

				if (false == Download(sServer, ref data))
				{
					Logger.Log("Download has failed");
				}
				else
				{
					xml = Encoding.ASCII.GetString(data);

					//Parse the xml into the full and read access hash values
					XmlDocument xd = new XmlDocument();
					xd.XmlResolver = null;
					xd.LoadXml(xml);

					XmlNode xn = xd.FirstChild;
					if (xn == null || xn.Name != "Accesses")
					{
						Logger.Log("Bad XML:\r\n" + xml);
					}
					else
					{
						foreach (XmlNode records in xn.ChildNodes)
						{
							if ((records != null) && (records.Name == "FullAccess"))
							{
								// Each FullAccess or ReadAccess child is one record holding a
								// single ID/Value pair.
								FillValues(ref FullAccess, records);
							}
							else if ((records != null) && (records.Name == "ReadAccess"))
							{
								FillValues(ref ReadAccess, records);
							} 
						}
					}
				}
			}

			Logger.Leave("GetTemplateList");
			return;
		}

		/// <summary>
		/// The ID goes through DecodeXmlPropertyValue and then HtmlDecode, but the name is only
		/// HTML-decoded. When an ID repeats, the first pair is kept.
		/// </summary>
		private void FillValues(ref Dictionary<string, string> Access, XmlNode record)
		{
			string recID = record.Attributes["ID"].Value;
			recID = DecodeXmlPropertyValue(recID);

			string name = record.Attributes["Value"].Value;

			if ((null != recID) && (null != name))
			{
				if (!Access.ContainsKey(HttpUtility.HtmlDecode(recID)))
				{
					Access.Add(HttpUtility.HtmlDecode(recID), HttpUtility.HtmlDecode(name));
				}
			}
		}

		/// <summary>
		/// Fills the caller's dictionary keyed by the decoded template ID; the first template for
		/// an ID wins, and existing keys are kept.
		/// </summary>
		public void GetTemplateList(ref Dictionary<string, TemplateData> TemplateList)
		{
			Logger.Enter("GetTemplateList");

			string xml = "";
			string sServer = "";

			sServer = GetMergeURL();

			if (sServer.Length != 0)
			{
				sServer = sServer + "&request=TEMPLATELIST";

				byte[] data = null;

				if (false == Download(sServer, ref data))
				{
					Logger.Log("Download has failed");
				}
				else
				{
					xml = Encoding.ASCII.GetString(data);

					//Parse the xml into TemplateList values
					XmlDocument xd = new XmlDocument();
					xd.XmlResolver = null;
					xd.LoadXml(xml);

					XmlNode xn = xd.FirstChild;
					if (xn == null || xn.Name != "Templates")
					{
						Logger.Log("Bad XML:\r\n" + xml);
					}
					else
					{
						foreach (XmlNode records in xn.ChildNodes)
						{
							if ((records != null) && (records.Name == "Template"))
							{
								// Missing ID, Value or Description attributes make Attributes[...]
								// return null, and reading .Value then throws.
								string recID = records.Attributes["ID"].Value;
								recID = DecodeXmlPropertyValue(recID);

								string name = records.Attributes["Value"].Value;
								name = DecodeXmlPropertyValue(name);
								// Each character up to U+00FF is turned back into its single byte
								// through ISO-8859-1, and those bytes are read again in the system
								// ANSI code page; characters above U+00FF become '?' in the first
								// step.
								Encoding utf8 = System.Text.Encoding.GetEncoding("iso-8859-1");
								byte[] bytes = utf8.GetBytes(name);
								Encoding sysDefault = System.Text.Encoding.Default;
								name = sysDefault.GetString(bytes);

								string desctriptionData = records.Attributes["Description"].Value;
								desctriptionData = DecodeXmlPropertyValue(desctriptionData);
								// The description goes through the same byte round trip as the
								// name, reusing the same two encodings.
								bytes = utf8.GetBytes(desctriptionData);
								desctriptionData = sysDefault.GetString(bytes);

								// Name and description get a final HTML decode here, but recID
								// does not, so the dictionary key is the property-decoded ID only.
								TemplateData template = new TemplateData(HttpUtility.HtmlDecode(name), recID, HttpUtility.HtmlDecode(desctriptionData));
								

								if ((null != recID) && (null != name))
								{
									if (!TemplateList.ContainsKey(recID))
									{
										TemplateList.Add(recID, template);
									}
								}
							}
						}
					}
				}
			}

			Logger.Leave("GetTemplateList");
			return;
		}

		/// <summary>
		/// Leaves rawdata as the caller passed it when there is no URL or the download fails, so
		/// the caller must check it before use.
		/// </summary>
		public void GetTemplateDoc(string docKey, ref byte[] rawdata)
		{
			Logger.Enter("GetTemplateDoc");

			string sServer = "";

			sServer = GetMergeURL();

			if (sServer.Length != 0)
			{
				// docKey is appended unencoded as the key parameter.
				sServer = sServer + "&request=TEMPLATEDOC" + "&key=" + docKey;

				if (false == Download(sServer, ref rawdata))
				{
					Logger.Log("Download has failed");
				}
			}

			Logger.Leave("GetTemplateList");
			return;
		}

		/// <summary>
		/// Fills the caller's dictionary keyed by the raw ID attribute, which is not decoded. Each
		/// value is property-decoded, read again through the ISO-8859-1 to ANSI round trip and then
		/// HTML-decoded. The first value for a key wins.
		/// </summary>
		public void GetStringCustomization(ref Dictionary<string, string> CustomizedStrings)
		{
			Logger.Enter("GetStringCustomization");

			string xml = "";
			string sServer = "";

			sServer = GetMergeURL();

			if (sServer.Length != 0)
			{
				sServer = sServer + "&request=WORDSTRINGCUSTOMIZATION";

				byte[] data = null;

				if (false == Download(sServer, ref data))
				{
					Logger.Log("Download has failed");
				}
				else
				{
					xml = Encoding.ASCII.GetString(data);

					//Parse the xml into customized string hash values
					XmlDocument xd = new XmlDocument();
					xd.XmlResolver = null;
					xd.LoadXml(xml);

					XmlNode xn = xd.FirstChild;
					if (xn == null || xn.Name != "CustomStrings")
					{
						Logger.Log("Bad XML:\r\n" + xml);
					}
					else
					{
						foreach (XmlNode records in xn.ChildNodes)
						{
							if ((records != null) && (records.Name == "String"))
							{
								string name = records.Attributes["ID"].Value;

								string value = records.Attributes["Value"].Value;
								value = DecodeXmlPropertyValue(value);
								Encoding utf8 = System.Text.Encoding.GetEncoding("iso-8859-1");
								byte[] bytes = utf8.GetBytes(value);
								Encoding sysDefault = System.Text.Encoding.Default;
								value = sysDefault.GetString(bytes);
				
								if ((null != name) && (null != value))
								{
									if (!CustomizedStrings.ContainsKey(name))
									{
										CustomizedStrings.Add(name, HttpUtility.HtmlDecode(value));
									}
								}
							}
						}
					}
				}
			}
			
			Logger.Leave("GetStringCustomization");
			return;
		}




		/// <summary>
		/// Replaces each exact 8-character "&amp;#xHHHH;" sequence with that UTF-16 code unit and
		/// copies everything else, so "A&amp;#x00e9;B" becomes "AéB". Shorter forms such as
		/// "&amp;#x41;" and named entities such as "&amp;amp;" stay as written for a later
		/// HtmlDecode.
		/// </summary>
		public static string DecodeXmlPropertyValue(string s)
		{
			StringBuilder sb = new StringBuilder();

			int i = 0;
			while (i< s.Length)
			{
				char c = s[i];

				// The second test guarantees 8 characters from i onward, so Substring(i, 8) stays
				// in range: for a string of length 8 at i = 0, 7 < 8 holds.
				if ( (c== '&') && (i+7 < s.Length) )
				{

				    int n = GetTagNumber(s.Substring(i,8));

				    if (n>=0)
				    {
					    //Append the unicode char represented by the 4 hex digits
					    sb.Append((char)n);
					    // The whole 8-character sequence is consumed; on a failed match only the
					    // '&' is copied and scanning resumes at the next character.
					    i = i + 8;
				    }
				    else
				    {
					    sb.Append(c);
					    i = i + 1;
				    }
				}
				else
				{
					sb.Append(c);
					i = i + 1;
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Returns -1 unless the tag is '&amp;', '#', 'x', four characters and ';'. Four hex digits
		/// give at most 0xFFFF, so the char cast in the caller cannot overflow.
		/// </summary>
		private static int GetTagNumber(string tag)
		{
			if (tag.Length != 8 || tag[0] != '&' || tag[1] != '#' || tag[2] != 'x' || tag[7] != ';')
			{
				return -1;
			}
			int n = -1;
			try
			{
				// Invalid hex digits make Convert throw, which the empty catch turns into the -1
				// already in n.
				n = Convert.ToInt32(tag.Substring(3, 4), 16);
			}
			catch { }
			return n;
		}


		/// <summary>
		/// Maps the four handled actions to request names; any other action is logged and returns
		/// false without contacting the server. The reply is not inspected, so true means only that
		/// the download succeeded.
		/// </summary>
		public bool WriteMergeNote(string RecId, string Note, mxMergeAction Action)
		{
			Logger.Enter("WriteMergeNote");

			string xml = "";

			string sServer;

			sServer = GetMergeURL();

			bool bResult = false;

			string sAction;

			if (sServer.Length == 0)
			{
				Logger.Log("No URL");
			}
			else
			{
				if (Action == mxMergeAction.actPrint)
					sAction = "NotePrint";
				else if (Action == mxMergeAction.actFax)
					sAction = "NoteFax";
				else if (Action == mxMergeAction.actEmail)
					sAction = "NoteEmail";
				else if (Action == mxMergeAction.actPrintLabel)
					sAction = "NoteLabelPrint";
				else
				{
					Logger.Log("Bad Action");
					// Jumps past the request to the shared exit, leaving bResult false.
					goto RESULT;
				}

                // Angle brackets are replaced by marker text before URL encoding, so the note sent
                // to the server contains no literal '<' or '>'.
                Note = PreUrlEncode(Note);

                Note = HttpUtility.UrlEncode(Note);

				sServer = sServer + "&request=" + sAction;
				// RecId is appended unencoded, unlike the note.
				sServer = sServer + "&key=" + RecId;
				sServer = sServer + "&note=" + Note;

				byte[] rawdata = null;

				if (false == Download(sServer, ref rawdata))
				{
					Logger.Log("Download has failed");
				}
				else
				{
					xml = Encoding.ASCII.GetString(rawdata);

					bResult = true;
				}
			}

RESULT:
			Logger.Leave("WriteMergeNote");
			return bResult;
		}

	/// <summary>
	/// Writes a marker string in place of each '&lt;' and '&gt;' and copies every other character,
	/// so "a&lt;b&gt;" becomes "a$LT40444692b$GT40444692".
	/// </summary>
	private string PreUrlEncode(string src)
	{
		   int i;
			StringWriter src_cleaned = new StringWriter();
			for (i = 0; i < src.Length; i++)
			{
				if (src[i] == '<')
				{
					src_cleaned.Write(@"$LT40444692");
				}
				else if (src[i] == '>')
				{
					src_cleaned.Write(@"$GT40444692");
				}
				else
				{
					src_cleaned.Write(src[i]);
				}
			}

			return src_cleaned.ToString();
		}

		/// <summary>
		/// Reads ProxyEnable and ProxyServer under the current user's Internet Settings.
		/// ProxyServer is either one "host:port" used for both schemes or ';'-separated
		/// "scheme=host:port" entries: "http=p1:8080;https=p2:8443" gives p1:8080 for http and
		/// p2:8443 for https.
		/// </summary>
		private void SetupProxies()
		{
			Logger.Enter("SetupProxies");

			m_httpProxy = null;
			m_httpsProxy = null;

			RegistryKey myKey = Registry.CurrentUser;
			RegistryKey iKey = myKey.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings");
			if (iKey == null)
			{
				Logger.Log("Cannot open Internet setting registry entry");
			}
			else
			{

				// A missing ProxyEnable value reads as 0, meaning no proxy.
				int nProxyEnable = Convert.ToInt32(iKey.GetValue("ProxyEnable", 0));
				if (nProxyEnable == 0)
				{
					Logger.Log("Proxy is not in use");
				}
				else
				{
					string sProxy = iKey.GetValue("ProxyServer", "") as string;
					if (sProxy.Length == 0)
					{
						Logger.Log("Proxy server name empty");
					}
					else
					{
						Logger.Log(String.Format("Proxy string: {0}", sProxy));

						string sHttpProxy = "";
						string sHttpsProxy = "";
						// Empty pieces from doubled or trailing ';' are dropped, and later entries
						// overwrite earlier ones.
						string[] sParts = sProxy.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
						foreach (string s in sParts)
						{
							string[] str = s.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
							// An entry with no '=' applies to both schemes; entries for other
							// schemes such as ftp are ignored.
							if (str.Length == 1)
							{
								sHttpProxy = str[0];
								sHttpsProxy = str[0];
							}
							else if ((str.Length == 2))
							{
								if (String.Compare(str[0], "http", true) == 0)
								{
									sHttpProxy = str[1];
								}
								else if (String.Compare(str[0], "https", true) == 0)
								{
									sHttpsProxy = str[1];
								}
							}
						}
						if (sHttpProxy.Length > 0)
						{
							Logger.Log(String.Format("Using http proxy {0}", sHttpProxy));
							m_httpProxy = new WebProxy(sHttpProxy);
						}
						if (sHttpsProxy.Length > 0)
						{
							Logger.Log(String.Format("Using https proxy {0}", sHttpsProxy));
							m_httpsProxy = new WebProxy(sHttpsProxy);
						}
					}
				}
			}
			Logger.Leave("SetupProxies");
		}

		/// <summary>
		/// Returns true and sets rawdata only when a request succeeds. A 401 escalates server
		/// credentials: the first retry uses default Windows credentials, the second uses saved
		/// ones, and later retries prompt the user. A 407 escalates proxy credentials: the first
		/// retry uses saved ones, and later retries prompt. Cancelling a prompt, a 404 or any other
		/// WebException returns false, and other exception types propagate.
		/// </summary>
		public bool Download(string URL, ref byte[] rawdata, string body = null)
		{
			Logger.Enter("Download");

			bool bResult = false;

			WebClient client = new WebClient();

			int nProxyFailCount = 0;
			int nServerFailCount = 0;

			bool bProxyOk = true;
			bool bServerOk = true;

			// The URL scheme decides which of the two configured proxies applies.
			bool bProxy = URL.StartsWith("https://", StringComparison.InvariantCultureIgnoreCase);
			WebProxy proxyToUse = bProxy ? m_httpsProxy : m_httpProxy;
			
			if(proxyToUse != null)
			{
				Logger.Log("Proxy server: " + proxyToUse.Address);
				// The bypass test uses the system default proxy's bypass list; a bypassed URL
				// drops the stored proxy, so a 407 for it is then handled as a generic error.
				if(WebRequest.DefaultWebProxy.IsBypassed(new Uri(URL)))
				{
					Logger.Log("Proxy server bypassed for URL " + URL);
					proxyToUse = null;
				}
			}
			
			while (true)
			{
				try
				{
					// The stored proxy is assigned to the client only after a 407, so earlier
					// attempts use the WebClient's default proxy.
					if ((proxyToUse != null) && (!bProxyOk ))
					{
						if (nProxyFailCount == 1)
						{
							//Only hit the registry once to get saved credentials.
							Logger.Log("Trying to use saved proxy credentials");

							string sId = "";
							string sPwd = "";
							string sDomain = "";
							if (LoadPassword(true, ref sId, ref sPwd, ref sDomain))
							{
								proxyToUse.UseDefaultCredentials = false;
								proxyToUse.Credentials = new ProxyCredentials(sId, sPwd);
							}
							else
							{
								// With nothing saved, the count moves to 2 so the prompt below
								// runs in this same pass.
								nProxyFailCount++;
							}
						}
						if (nProxyFailCount > 1)
						{
							Logger.Log("Asking for proxy credentials");

							ProxyPasswordAsker frmPassword = new ProxyPasswordAsker();
							frmPassword.ShowDialog();
							if (frmPassword.DialogResult == DialogResult.OK)
							{
								proxyToUse.UseDefaultCredentials = false;
								proxyToUse.Credentials = new ProxyCredentials(frmPassword.m_sUserId, frmPassword.m_sPassword);
								// Proxy credentials typed in the dialog are saved with an empty
								// domain.
								SavePassword(true, frmPassword.m_sUserId, frmPassword.m_sPassword, "");
							}
							else
							{
								//Cancelled
								goto RESULT;
							}
						}

						client.Proxy = proxyToUse;
					}

					if ((!bServerOk))
					{
						if (nServerFailCount == 1)
						{
							Logger.Log("Trying to use default server credentials");

							// Sends the logged-on Windows identity to the server.
							client.UseDefaultCredentials = true;
						}
						if (nServerFailCount == 2)
						{
							Logger.Log("Trying to use saved server credentials");

							//Only hit the registry once to get saved credentials.
							string sId = "";
							string sPwd = "";
							string sDomain = "";
							if (LoadPassword(false, ref sId, ref sPwd, ref sDomain))
							{
								client.UseDefaultCredentials = false;
								client.Credentials = new NetworkCredential(sId, sPwd, sDomain);
							}
							else
							{
								// With nothing saved, the count moves to 3 so the server prompt
								// runs in this same pass.
								nServerFailCount++;
							}
						}
						if (nServerFailCount > 2)
						{
							Logger.Log("Asking for server credentials");

							ServerPasswordAsker frmPassword = new ServerPasswordAsker();
							frmPassword.ShowDialog();
							if (frmPassword.DialogResult == DialogResult.OK)
							{
								client.UseDefaultCredentials = false;
								client.Credentials = new NetworkCredential(frmPassword.m_sUserId, frmPassword.m_sPassword, frmPassword.m_sDomain);
								SavePassword(false, frmPassword.m_sUserId, frmPassword.m_sPassword, frmPassword.m_sDomain);
							}
							else
							{
								//Cancelled
								goto RESULT;
							}
						}
					}
				

					// The flags are reset before each attempt; a new 401 or 407 clears the
					// matching flag again and continues the loop.
					bProxyOk = true;
					bServerOk = true;

					if (body == null)
					{
						rawdata = client.DownloadData(URL);
					}
					else
					{
						// UploadString sends a POST and returns the reply as text, which is turned
						// back into UTF-8 bytes for callers.
						rawdata = (new UTF8Encoding()).GetBytes( client.UploadString(URL, body) );
					}
				}
				catch (WebException x)
				{
					// The status code is detected by searching the exception message for "(401)",
					// "(407)" or "(404)".
					if ((WebExceptionStatus.ProtocolError == x.Status) && (x.Message.Contains("(401)")))
					{
						Logger.Log("HTTP error 401 was received");
						nServerFailCount++;
						bServerOk = false;
						continue;
					}
					else if ((WebExceptionStatus.ProtocolError == x.Status) && (x.Message.Contains("(407)")) && (proxyToUse != null))
					{
						Logger.Log("HTTP error 407 was received");
						nProxyFailCount++;
						bProxyOk = false;
						continue;
					}
					else if ((WebExceptionStatus.ProtocolError == x.Status) && (x.Message.Contains("(404)")))
					{
						Logger.Log("HTTP error 404 was received");
						goto RESULT;
					}
					else
					{
						Utilities.ShowException(x);
						goto RESULT;
					}
				}
				// Reached only after a request succeeds; every failure path either continues the
				// loop or jumps to RESULT.
				break;
			}	//while(true)

			bResult = true;

			RESULT:
			Logger.Leave("Download");
			return bResult;
		}

		/// <summary>
		/// Registry value names for the proxy and server credential sets, which are stored side by
		/// side under the same key.
		/// </summary>
		const string m_sRegProxy_Id = "ProxyId";
		const string m_sRegProxy_Pwd = "ProxyPwd";
		const string m_sRegProxy_Dom = "ProxyDomain";
		const string m_sRegServer_Id = "ServerId";
		const string m_sRegServer_Pwd = "ServerPwd";
		const string m_sRegServer_Dom = "ServerDomain";
		const string m_sResKeyName = @"Software\Valraria Software\Valraria\Modules\CyteDor";
		/// <summary>
		/// Returns true only when both the ID and password values are non-empty; the domain may be
		/// empty. Decryption failures turn a value into "", yet the result stays true.
		/// </summary>
		bool LoadPassword(bool ForProxy, ref string sId, ref string sPwd, ref string sDomain)
		{
			//Read in encrypted password

			bool bResult = false;

			Logger.Enter("LoadPassword()");
			string sIdName, sPwdName, sDomName;
			if (ForProxy)
			{
				sIdName = m_sRegProxy_Id;
				sPwdName = m_sRegProxy_Pwd;
				sDomName = m_sRegProxy_Dom;
			}
			else
			{
				sIdName = m_sRegServer_Id;
				sPwdName = m_sRegServer_Pwd;
				sDomName = m_sRegServer_Dom;
			}

			RegistryKey myKey = Registry.CurrentUser;


			sId = "";
			sPwd = "";
			sDomain = "";

			RegistryKey iKey = myKey.OpenSubKey(m_sResKeyName);
			if (iKey == null)
			{
				Logger.Log("Cannot open add-in registry entry");
			}
			else
			{

				sId = iKey.GetValue(sIdName, "") as string;
				if (sId.Length == 0)
				{
					Logger.Log("Proxy id registry value is empty");
				}
				else
				{
					sPwd = iKey.GetValue(sPwdName, "") as string;
					if (sPwd.Length == 0)
					{
						Logger.Log("Proxy pwd registry value is empty");
					}
					else
					{
						// The domain is read only after the ID and password are both found.
						sDomain = iKey.GetValue(sDomName, "") as string;

						//Decrypt with reg encryptor
						sId = Dcred(sId);
						sPwd = Dcred(sPwd);
						sDomain = Dcred(sDomain);

						bResult = true;
					}
				}
			}
			
			Logger.Leave("LoadPassword()");
			return bResult;
		}

		/// <summary>
		/// CreateSubKey opens the key or creates it, and each SetValue overwrites any earlier
		/// value. If Ecred fails it stores "", which LoadPassword later treats as no saved
		/// credentials.
		/// </summary>
		void SavePassword(bool ForProxy, string sId, string sPwd, string sDomain)
		{
			Logger.Enter("SavePassword()");

			//Encrypt with reg encryptor
			string sIdName, sPwdName, sDomName;
			if (ForProxy)
			{
				sIdName = m_sRegProxy_Id;
				sPwdName = m_sRegProxy_Pwd;
				sDomName = m_sRegProxy_Dom;
			}
			else
			{
				sIdName = m_sRegServer_Id;
				sPwdName = m_sRegServer_Pwd;
				sDomName = m_sRegServer_Dom;
			}

			RegistryKey myKey = Registry.CurrentUser;
			RegistryKey iKey = myKey.CreateSubKey(m_sResKeyName);
			if (iKey == null)
			{
				Logger.Log("Cannot create add-in registry entry");
			}
			else
			{
				iKey.SetValue(sIdName, Ecred(sId));
				iKey.SetValue(sPwdName, Ecred(sPwd));
				iKey.SetValue(sDomName, Ecred(sDomain));
			}

			Logger.Leave("SavePassword()");
		}

		/// <summary>
		/// Protects the UTF-8 bytes with DPAPI in CurrentUser scope and Base64-encodes them, so
		/// only the same Windows user can read them back; any failure returns "".
		/// </summary>
		internal static string Ecred(string s)
		{
			string res = "";

			try
			{
				res = Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(s), null, DataProtectionScope.CurrentUser));
			}
			catch (System.Exception)
			{
				res = "";
			}

			return res;

		}

		/// <summary>
		/// Tries a DPAPI unprotect first and uses the project's TripleDES decryptor only when that
		/// throws CryptographicException. Bad Base64 raises FormatException, which goes to the
		/// outer catch and returns "".
		/// </summary>
		internal static string Dcred(string s)
		{
			string res = "";

			byte[] key = { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0A, 0x0B, 0x0C, 0x0D, 0x0E, 0x0F, 0x10, 0x11, 0x12, 0x13, 0x14, 0x15, 0x16, 0x17, 0x18 };
			byte[] iv = { 0x08, 0x02, 0x06, 0x05, 0x04, 0x03, 0x07, 0x0C };

			try
			{
				try
				{
					res = Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(s), null, DataProtectionScope.CurrentUser));
				}
				catch (CryptographicException)
				{
					// A value saved with the fixed key, before the user's data protection key was
					// used, is still read.
					TripleDES des = new TripleDES(key, iv);

					res = des.Decrypt(s);
				}
			}
			catch (System.Exception)
			{
				res = "";
			}

			return res;

		}


		/// <summary>
		/// Every out value is set before any network call, so callers get empty dictionaries and
		/// strings even on failure. sCurrentEntryName stays null unless sTable is "ab", "opp" or
		/// "cs". Each option dictionary maps an option's display Value to its Name.
		/// </summary>
		public bool GetDocumentOptions(string RecId, string sTable, out Dictionary<string, string> CategoryOptions, out Dictionary<string, string> OwnerOptions, out Dictionary<string, string> ReadAccessOptions, out string DefaultOwner, out string DefaultReadAccess, out string DefaultCategory, out string sCurrentEntryName)
		{
			Logger.Enter("GetDocumentOptions");

			string xml = "";
			string sServer = "";

			bool bResult = false;

			CategoryOptions = new Dictionary<string, string>();
			OwnerOptions = new Dictionary<string, string>();
			ReadAccessOptions = new Dictionary<string, string>();
			sCurrentEntryName = null;
			DefaultOwner = "";
			DefaultReadAccess = "";
			DefaultCategory = "";

			sServer = GetMergeURL();

			if (sServer.Length != 0)
			{
				sServer = sServer + "&request=GETDOCUMENTOPTIONS" + "&key=" + RecId;

				byte[] data = null;

				if (false == Download(sServer, ref data))
				{
					Logger.Log("Download has failed");
				}
				else
				{
					xml = Encoding.ASCII.GetString(data);

					//Parse the xml
					XmlDocument xd = new XmlDocument();
					xd.XmlResolver = null;
					xd.LoadXml(xml);

					// The cast yields null when the first child is a declaration or other
					// non-element node, so that reply is logged as bad.
					XmlElement xe = xd.FirstChild as XmlElement;
					if (xe == null || xe.Name != "DocumentOptions")
					{
						Logger.Log("Bad XML:\r\n" + xml);
					}
					else
					{
						foreach (XmlNode records in xe.ChildNodes)
						{
						   if (records.Name == "Categories")
						   {
							   AddOptionValues(CategoryOptions, records);
						   }
						   else if (records.Name == "Owners")
						   {
							   AddOptionValues(OwnerOptions, records);
						   }
						   else if (records.Name == "ReadAccess")
						   {
							   AddOptionValues(ReadAccessOptions, records);
						   }
						}

						{
							string name, company, number, defaultowner, defaultread, defaultcategory;
							

							// GetAttribute returns "" for a missing attribute, not null, so these
							// blocks run with empty text when the server omits the attribute.
							if (xe.GetAttribute("CurrentABEntry") != null)
							{
								name = xe.GetAttribute("CurrentABEntry");
								name = DecodeXmlPropertyValue(name);
								switch (sTable)
								{
									case "ab":
										// Without a company the entry name alone is shown; with
										// one, a resource format string combines name and company.
										if (String.IsNullOrEmpty(xe.GetAttribute("CompanyName")))
											sCurrentEntryName = HttpUtility.HtmlDecode(Utilities.EncodeDisplayString(name));
										else
										{
											company = xe.GetAttribute("CompanyName");
											company = DecodeXmlPropertyValue(company);
											sCurrentEntryName = String.Format(DataManager.Instance.ResString("CURRENTREC_IND_FOR"), HttpUtility.HtmlDecode(Utilities.EncodeDisplayString(name)), HttpUtility.HtmlDecode(Utilities.EncodeDisplayString(company)));
										}
										break;
									case "opp":
										sCurrentEntryName = String.Format(DataManager.Instance.ResString("CURRENTREC_OPP_FOR"), HttpUtility.HtmlDecode(Utilities.EncodeDisplayString(name)));
										break;
									case "cs":
										number = xe.GetAttribute("CaseNumber");
										number = DecodeXmlPropertyValue(number);
										// For "cs" the format receives the case number first and
										// the name second.
										sCurrentEntryName = String.Format(DataManager.Instance.ResString("CURRENTREC_CS_FOR"), HttpUtility.HtmlDecode(Utilities.EncodeDisplayString(number)), HttpUtility.HtmlDecode(Utilities.EncodeDisplayString(name)));
										break;
								}
							}

							if (xe.GetAttribute("DefaultOwner") != null)
							{
								defaultowner = xe.GetAttribute("DefaultOwner");
								DefaultOwner = DecodeXmlPropertyValue(defaultowner);
							}

							if (xe.GetAttribute("DefaultReadAccess") != null)
							{
								defaultread = xe.GetAttribute("DefaultReadAccess");
								DefaultReadAccess = DecodeXmlPropertyValue(defaultread);
							}

							if (xe.GetAttribute("DefaultCategory") != null)
							{
								defaultcategory = xe.GetAttribute("DefaultCategory");
								DefaultCategory = DecodeXmlPropertyValue(defaultcategory);
							}

							// Success depends only on the root element name; missing option groups
							// or defaults do not cause failure.
							bResult = true;
						}
					}
				}
			}

			Logger.Leave("GetDocumentOptions");
			return bResult;
		}


		/// <summary>
		/// Adds one pair per Option child, keyed by its decoded Value and holding its decoded Name;
		/// the first pair for a Value wins.
		/// </summary>
		private void AddOptionValues(Dictionary<string, string> OptionList, XmlNode OptionsNode)
		{
			foreach (XmlElement records in OptionsNode.ChildNodes)
			{
				if (records.Name == "Option")
				{
					string name = records.GetAttribute("Value");
					name = DecodeXmlPropertyValue(name);
					if (!OptionList.ContainsKey(name))
					{
						string id = records.GetAttribute("Name");
						id = DecodeXmlPropertyValue(id);
						OptionList.Add(name, id);
					}
				}
			}
		}

		/// <summary>
		/// POSTs an XML body to the import page. Each text field is UTF-8 encoded and written as
		/// Base64 inside its element so any characters survive, Size holds the file length as
		/// decimal text, and Data holds the file bytes in Base64. Succeeds when the Result root's
		/// Inserted attribute is above zero: Inserted="1" gives true, while a missing attribute
		/// leaves 0 and gives false.
		/// </summary>
		public bool SaveTemplate(string sDataFileName, string templateKey, string sFileName, string sName, string fullAccess, string readAccess, string sDescription)
		{
			Logger.Enter("SaveTemplate");

			// Only the name and description go through DecodeDisplayString; the key, file name and
			// access values are sent as given.
			sName = Utilities.DecodeDisplayString(sName);
			sDescription = Utilities.DecodeDisplayString(sDescription);

			bool bResult = false;
			int nInserted = 0;

			string sServer = "";

			//NOTE: This uses POST so that it is not subject to size limitations on GET

			sServer = GetServerURLImport();

			if (sServer.Length == 0)
			{
				Logger.Log("No URL");
			}
			else
			{
				Logger.Log("URL = " + sServer);

				sServer = sServer + "&request=SAVETEMPLATE";
				Logger.Log("URL + params = " + sServer);

				StringWriter sw = new StringWriter();
				XmlTextWriter tw = new XmlTextWriter(sw);
				UTF8Encoding utf8 = new UTF8Encoding();

				{
					tw.WriteStartElement("Template");
					tw.WriteStartElement("TemplateKey");
					// The byte count passed matches the array length, so each field is written in
					// full.
					tw.WriteBase64(utf8.GetBytes(templateKey), 0, utf8.GetByteCount(templateKey));
					tw.WriteEndElement();
					{
						tw.WriteStartElement("FileName");
						tw.WriteBase64(utf8.GetBytes(sFileName), 0, utf8.GetByteCount(sFileName));
						tw.WriteEndElement();
					}
					{
						tw.WriteStartElement("Name");
						tw.WriteBase64(utf8.GetBytes(sName), 0, utf8.GetByteCount(sName));
						tw.WriteEndElement();
					}

					{
						tw.WriteStartElement("Description");
						tw.WriteBase64(utf8.GetBytes(sDescription), 0, utf8.GetByteCount(sDescription));
						tw.WriteEndElement();
					}
					{
						tw.WriteStartElement("FullAccess");
						tw.WriteBase64(utf8.GetBytes(fullAccess), 0, utf8.GetByteCount(fullAccess));
						tw.WriteEndElement();
					}
					{
						tw.WriteStartElement("ReadAccess");
						tw.WriteBase64(utf8.GetBytes(readAccess), 0, utf8.GetByteCount(readAccess));
						tw.WriteEndElement();
					}
					// The whole template file is loaded into memory; a missing file throws out of
					// this method.
					byte[] data = File.ReadAllBytes(sDataFileName);
					{
						tw.WriteStartElement("Size");
						tw.WriteString(data.Length.ToString());
						tw.WriteEndElement();
					}
					{
						tw.WriteStartElement("Data");
						tw.WriteBase64(data, 0, data.Length);
						tw.WriteEndElement();
					}

					tw.WriteEndElement();
					tw.Flush();
					// Closing the writer flushes it before the StringWriter text is taken as the
					// POST body.
					tw.Close();
				}

				byte[] rawdata = null;

				if (false == Download(sServer, ref rawdata, sw.ToString()))
				{
					Logger.Log("Download has failed");
				}
				else
				{
					// Decoded as UTF-8, matching how Download re-encodes POST replies.
					string sBuf = Encoding.UTF8.GetString(rawdata);

					if (sBuf.Length == 0)
					{
						Logger.Log("Server returned empty string");
					}
					else
					{
						//Parse the xml
						XmlDocument xd = new XmlDocument();
						xd.XmlResolver = null;
						xd.LoadXml(sBuf);

						XmlNode xn = xd.FirstChild;
						if (xn == null || xn.Name != "Result")
						{
							Logger.Log("Server returned bad XML: \r\n" + sBuf);
						}
						else
						{
							XmlAttribute a = xn.Attributes["Inserted"];
							if (a != null)
							{
								// Convert.ToInt32 throws on a non-numeric Inserted value.
								nInserted = Convert.ToInt32(HttpUtility.HtmlDecode(a.Value));
							}

                            // With the new SQL stuff, the count must be at least one, even if there is a message generated
                            // for some other reason.
							bResult = nInserted > 0;
						}
					}
				}
			}

			Logger.Leave("SaveTemplate");
			return bResult;
		}

		/// <summary>
		/// Same request and reply handling as SaveTemplate, with a Document root. Each target key
		/// is written as plain text in its own SaveToKey element, while the other text fields are
		/// Base64-encoded UTF-8.
		/// </summary>
		public bool SaveDocument(ArrayList SaveToKeys, byte[] FileData, string sFileName, string sName, string sDescription, string sOwner, string sReadAccess, string sCategory)
		{
			Logger.Enter("SaveDocument");

			sName = Utilities.DecodeDisplayString(sName);
			sDescription = Utilities.DecodeDisplayString(sDescription);

			bool bResult = false;
			int nInserted = 0;

			string sServer = "";

			//NOTE: This uses POST so that it is not subject to size limitations on GET

			sServer = GetServerURLImport();

			if (sServer.Length == 0)
			{
				Logger.Log("No URL");
			}
			else
			{
				Logger.Log("URL = " + sServer);

				sServer = sServer + "&request=DOCUMENT";
				Logger.Log("URL + params = " + sServer);

				StringWriter sw = new StringWriter();
				XmlTextWriter tw = new XmlTextWriter(sw);
				UTF8Encoding utf8 = new UTF8Encoding();

				{
					tw.WriteStartElement("Document");
					tw.WriteStartElement("SaveToKeys");
					for (int i = 0; i < SaveToKeys.Count; i++)
					{
						tw.WriteStartElement("SaveToKey");
						tw.WriteString(SaveToKeys[i] as string);
						tw.WriteEndElement();
					}
					tw.WriteEndElement();
					{
						tw.WriteStartElement("FileName");
						tw.WriteBase64(utf8.GetBytes(sFileName), 0, utf8.GetByteCount(sFileName));
						tw.WriteEndElement();
					}
					{
						tw.WriteStartElement("Name");
						tw.WriteBase64(utf8.GetBytes(sName), 0, utf8.GetByteCount(sName));
						tw.WriteEndElement();
					}
					{
						tw.WriteStartElement("Description");
						tw.WriteBase64(utf8.GetBytes(sDescription), 0, utf8.GetByteCount(sDescription));
						tw.WriteEndElement();
					}
					{
						tw.WriteStartElement("Owner");
						tw.WriteBase64(utf8.GetBytes(sOwner), 0, utf8.GetByteCount(sOwner));
						tw.WriteEndElement();
					}
					{
						tw.WriteStartElement("ReadAccess");
						tw.WriteBase64(utf8.GetBytes(sReadAccess), 0, utf8.GetByteCount(sReadAccess));
						tw.WriteEndElement();
					}
					{
						tw.WriteStartElement("Category");
						tw.WriteBase64(utf8.GetBytes(sCategory), 0, utf8.GetByteCount(sCategory));
						tw.WriteEndElement();
					}
					{
						tw.WriteStartElement("Size");
						tw.WriteString(FileData.Length.ToString());
						tw.WriteEndElement();
					}
					{
						tw.WriteStartElement("Data");
						tw.WriteBase64(FileData, 0, FileData.Length);
						tw.WriteEndElement();
					}

					tw.WriteEndElement();
					tw.Flush();
					tw.Close();
				}

				byte[] rawdata = null;

				if (false == Download(sServer, ref rawdata, sw.ToString()))
				{
					Logger.Log("Download has failed");
				}
				else
				{
					string sBuf = Encoding.UTF8.GetString(rawdata);

					if (sBuf.Length == 0)
					{
						Logger.Log("Server returned empty string");
					}
					else
					{
						//Parse the xml
						XmlDocument xd = new XmlDocument();
						xd.XmlResolver = null;
						xd.LoadXml(sBuf);

						XmlNode xn = xd.FirstChild;
						if (xn == null || xn.Name != "Result")
						{
							Logger.Log("Server returned bad XML: \r\n" + sBuf);
						}
						else
						{
							XmlAttribute a = xn.Attributes["Inserted"];
							if (a != null)
							{
								nInserted = Convert.ToInt32(HttpUtility.HtmlDecode(a.Value));
							}

                            // With the new SQL stuff, the count must be at least one, even if there is a message generated
                            // for some other reason.
							bResult = nInserted > 0;
						}
					}
				}
			}

			Logger.Leave("SaveDocument");
			return bResult;
		}

		/// <summary>
		/// Reads the file with FileShare.ReadWrite so it can still be read while another handle has
		/// it open for writing, then passes the bytes to the byte-array overload.
		/// </summary>
		public bool SaveDocument(ArrayList SaveToKeys, string sDataFileName, string sFileName, string sName, string sDescription, string  sOwner, string sReadAccess, string sCategory)
		{
			byte[] data;
			using (FileStream fs = new FileStream(sDataFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				data = new byte[fs.Length];

				fs.Read(data, 0, data.Length);
			}

			return SaveDocument(SaveToKeys, data, sFileName, sName, sDescription,  sOwner, sReadAccess, sCategory);
		}

		/// <summary>
		/// Starts both version numbers at -1 and succeeds only when both end up non-negative.
		/// Int32.TryParse sets its output to 0 when parsing fails, so a non-numeric attribute gives
		/// 0, which counts as valid.
		/// </summary>
		public bool GetInterfaceVersion(out int nVersionMagor, out int nVersionMinor, out string urlMSWord)
		{
			nVersionMagor = nVersionMinor = -1;
			urlMSWord = "";
			string xml = "";

			Logger.Enter("GetInterfaceVersion");
			bool bResult = false;

			string sServer = GetSearchURL();
			if (sServer.Length == 0)
			{
				Logger.Log("No URL");
			}
			else
			{
				Logger.Log("Base URL = " + sServer);
				// Search.aspx has no query string yet, hence '?' rather than '&'.
				sServer = sServer + "?request=GETVERSION";
				Logger.Log("URL + params = " + sServer);

				byte[] rawdata = null;

				if (false == Download(sServer, ref rawdata))
				{
					Logger.Log("Download has failed");
				}
				else
				{
					xml = Encoding.UTF8.GetString(rawdata);

					if (xml.Length == 0)
					{
						Logger.Log("Server returned empty string");
					}
					else
					{
						Logger.Log("Server returned XML: " + xml);

						//Parse the xml
						XmlDocument xd = new XmlDocument();
						xd.XmlResolver = null;
						xd.LoadXml(xml);

						XmlNode xn = xd.FirstChild;
						if (xn == null || xn.Name != "SearchResults")
						{
							Logger.Log("Bad XML: \r\n" + xml);
						}
						else
						{
							XmlAttribute a;
							a = xn.Attributes["VersionMajor"];
							if (a != null)
							{
								Int32.TryParse(a.Value,  out nVersionMagor);
							}
							a = xn.Attributes["VersionMinor"];
							if (a != null)
							{
								Int32.TryParse(a.Value, out nVersionMinor);
							}
							a = xn.Attributes["UrlMSWord"];
							if (a != null)
							{
								// The URL attribute is URL-decoded before being returned to the
								// caller.
								urlMSWord = HttpUtility.UrlDecode(a.Value);
							}
							bResult = ((nVersionMagor >= 0) && (nVersionMinor >= 0));
						}
					}
				}
			}

			Logger.Leave("GetInterfaceVersion");
			return bResult;
		}

		/// <summary>
		/// An unavailable version returns true and does not block the caller. Major version 4 is
		/// required: below 4 throws a plain Exception, above 4 throws InterfaceVersionException
		/// with the server URL. A non-zero minor version throws only once per process, so major 4
		/// minor 2 throws on the first call and returns true after that.
		/// </summary>
		public bool ValidateInterfaceVersion()
		{
			int nVMa, nVMi;
			string Url = "";

			if (!GetInterfaceVersion(out nVMa, out nVMi, out Url))
			{
				return true;
			}

			if (nVMa < 4)  throw new Exception(DataManager.Instance.ResString("INTERFACE_SERVER_OLDER"));
			if (nVMa > 4) throw new InterfaceVersionException(DataManager.Instance.ResString("INTERFACE_SERVER_NEWER"), Url);
			if (nVMi != 0 && !m_SuppressVersionMismatchWarning)
			{
				// The flag is set before the throw, so the warning cannot repeat even when the
				// caller catches and calls again.
				m_SuppressVersionMismatchWarning = true;
				throw new InterfaceVersionException(DataManager.Instance.ResString("INTERFACE_SERVER_CHANGED"), Url);
			}

			return true;
		}

		/// <summary>
		/// Static, so the one-time minor-version warning is shared by all instances.
		/// </summary>
		static bool m_SuppressVersionMismatchWarning = false;

		/// <summary>
		/// Returns the whole reply text when its root element is WordAddonConfigs and "" in every
		/// other case; the caller parses the XML itself.
		/// </summary>
		public string GetEnvelopeLabelFormat()
		{
			Logger.Enter("GetEnvelopeLabelFormat");

			string sServer = GetMergeURL();
			if (sServer.Length != 0)
			{
				sServer = sServer + "&request=GETENVELOPEFORMAT";

				byte[] rawdata = null;

				if (false == Download(sServer, ref rawdata))
				{
				    Logger.Log("Download has failed");
				}
				else
				{
				    // The reply is decoded as ASCII here, like the Merge.aspx readers above.
				    string xml = Encoding.ASCII.GetString(rawdata);
					if (xml.Length == 0)
					{
						Logger.Log("No XML.\r\n");
					}
					else
					{
						//Parse the xml
						XmlDocument xd = new XmlDocument();
						xd.XmlResolver = null;
						xd.LoadXml(xml);

						XmlNode xn = xd.FirstChild;
						if (xn == null || xn.Name != "WordAddonConfigs")
						{
							Logger.Log("Bad XML:\r\n" + xml);
						}
						else
						{
						    return xml;
						}
					}
				}
			}

			Logger.Leave("GetFieldValueList");
			return "";
		}
	}
}
