/*
 * Sends files to the browser as downloads, either from a byte array or from a file on the server,
 * converting mxd content to rtf on the way. MIME types come from GetMimeType, which reads the IIS
 * map once per session and caches it as a NameValueCollection under SessionKey. The document
 * overload of DownloadInMemory builds a file name from the description and type. The byte overload
 * then converts mxd, sets the headers, writes the bytes and ends the response. Download maps a URL
 * to a disk path, converts mxd to an rtf file next to it, and transmits that file.
 */
using System;
using System.Runtime.InteropServices;
using System.Web;
using System.Web.UI;
using System.Web.UI.MobileControls;
using System.Collections.Specialized;
using System.IO;
using System.Xml.Xsl;
using System.DirectoryServices;
using IISOle;
using Valraria.Data;
using Valraria.Web;
using System.Data.OleDb;
using RenvaZa;
using Mxd2Rtf;


namespace Valraria.Wireless
{
	public class DownloadHelper
	{
		/// <summary>
		/// GetMimeType caches the extension map under this session key. Removing that entry forces
		/// a fresh read on the next call.
		/// </summary>
		public const string SessionKey = "__DownloadHelper__";

		public DownloadHelper()
		{
		}

		/// <summary>
		/// Return the file download page URL.
		/// </summary>
		/// <returns></returns>
		public static string GetDownloadPageUrl(Page page)
		{
			// Appends a fixed page path to the base returned by Redirection. For example, a base
			// of /mobile gives /mobile/Content/DownloadFile.aspx.
			string mainUrl = Redirection.MobileApplicationPath(page.Request);
			return mainUrl + "/Content/DownloadFile.aspx";
		}

		/// <summary>
		/// Get the MimeType for a file extension.
		/// </summary>
		/// <param name="extension"></param>
		/// <returns></returns>
		public static string GetMimeType(string extension)
		{
			NameValueCollection nameValues;
			// Needs a live HttpContext with session state. The first call in a session pays for
			// reading the map, and later calls reuse the cached collection.
			if (HttpContext.Current.Session[SessionKey] == null)
			{
				nameValues = new NameValueCollection();
				// The IIS metabase's map (IIS://LocalHost/MimeMap), here read from the file the site names.
				System.Collections.IEnumerable aMimeMap = IISMimeType.ReadMimeMap();
				foreach (object val in aMimeMap)
				{
					IISMimeType mimeType = val as IISMimeType;
					if (mimeType != null)
					{
						// NameValueCollection.Add keeps duplicates by joining them with commas, so
						// an extension listed twice would return both types in one string.
						nameValues.Add(mimeType.Extension, mimeType.MimeType);
					}
				}
				HttpContext.Current.Session.Add(SessionKey, nameValues);
			}
			else
			{
				nameValues = (NameValueCollection)HttpContext.Current.Session[SessionKey];
			}
			
			// The default NameValueCollection matches keys case-insensitively. Callers pass the
			// extension with its leading dot (".rtf"), and an unknown extension returns null.
			return nameValues[extension];
		}

		public static void DownloadInMemory(Document document, byte[] binaryData)
		{
			// The description becomes the file name. DocumentType is appended as stored, so it
			// needs its leading dot for both the name and the MIME lookup to work.
			string filename = document.Description.Value.Trim();
			string extension = document.DocumentType.Value;

			// A type value of 1 forces the .mxd extension, which the byte overload then detects
			// and converts to rtf.
			if (document.Type.Value == 1)
			{
				extension = ".mxd";
			}

			int fileSize = binaryData.Length;
			string ContentType = GetMimeType(extension);

			DownloadInMemory(filename + extension, ContentType, fileSize, binaryData);
		}

		/// <summary>
		/// Download from aa memory stream (eg database)
		/// </summary>
		/// <param name="filename"></param>
		/// <param name="ContentType"></param>
		/// <param name="fileSize"></param>
		/// <param name="binaryData"></param>
		public static void DownloadInMemory(string filename, string ContentType,
			int fileSize, byte[] binaryData)
		{
			// Convert mxd file to rtf
			bool convertMxdIntoRtf = false;
			// Only the end of the name is checked, case-insensitively. For example, Report.MXD
			// becomes Report.rtf, with the converted bytes and their new length.
			if (filename != null && filename.ToLower().EndsWith(".mxd"))
			{
				binaryData = ConvertMxd2Rtf(binaryData);
				fileSize = binaryData.Length;
				filename = filename.Substring(0, filename.Length - 4) + ".rtf";
				convertMxdIntoRtf = true;
			}

			// Check if IE and UTF-8
			bool bIE = (0 == HttpContext.Current.Request.Browser.Browser.ToString().ToUpperInvariant().CompareTo("IE"));

			// Finally download the content
			HttpResponse response = HttpContext.Current.Response;
			response.Clear();
			// The charset is set for every type except exactly text/html, including when no type
			// is known.
			if (ContentType == null || !ContentType.Equals("text/html"))
			{
				response.Charset = "utf-8";
			}
			if (filename != null && filename.Length > 0)
			{
				// The name is written unquoted, so spaces and commas become underscores. For
				// example, "Q1 plan, v2.rtf" becomes "Q1_plan__v2.rtf".
				filename = filename.Replace(' ', '_').Replace(',', '_');
				response.AppendHeader("content-disposition", "attachment; filename=" + (bIE ? HttpContext.Current.Server.UrlEncode(filename) : filename));
			}
			// Content type is chosen in this order: rtf for converted data, then the caller's type
			// if non-empty, then a lookup on the file name's extension, otherwise none is set. If
			// reading the map throws, the literal application/rtf is used.
			if (convertMxdIntoRtf)
			{
				// set the correct type for RTF
				try
				{
					ContentType = DownloadHelper.GetMimeType(".rtf");
				}
				catch
				{
					ContentType = "application/rtf";
				}
				response.ContentType = ContentType;
			}
			else if (ContentType != null && ContentType != "")
			{
				response.ContentType = ContentType;
			}
			else if (filename != null)
			{
				int iLastIndexOfDot = filename.LastIndexOf('.');
				// A dot at index 0, as in a name like ".profile", is not treated as an extension.
				if (iLastIndexOfDot > 0)
				{
					string extension = filename.Substring(iLastIndexOfDot);
					string contentType = GetMimeType(extension);
					if (contentType != null)
					{
						response.ContentType = contentType;
					}
				}
			}
			// A size of zero still gets a header; only a negative size leaves Content-Length out.
			if (fileSize >= 0)
			{
				response.AddHeader("Content-Length", fileSize.ToString());
			}
			response.BinaryWrite(binaryData);
			response.Flush();
			try
			{
				// The Response.End may throw exception if the 
				// connection is lost. There is no proper repair,
				// so we ignore the exception.
				response.End();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Converts an mxd file into an rtf file beside it and returns the rtf file's path.
		/// </summary>
		/// <param name="path"></param>
		private static string ConvertMxd2Rtf(string path)
		{
			// Writes the rtf beside the source with the same base name, replacing any file already
			// there. The caller then serves that new path.
			FileStream inputFile = File.OpenRead(path);

			if (inputFile != null)
			{
				Mxd2Rtf.Reader inputReader = new Mxd2Rtf.Reader();
				inputReader.Read(inputFile);
				inputFile.Close();

				RtfWriter outputWriter = new RtfWriter(inputReader);
				string outputPath = path.Substring(0, path.LastIndexOf('.')) + ".rtf";
				FileStream outputFile = File.Open(outputPath, FileMode.Create);
				string s = outputWriter.GetRtfString();
				StreamWriter sw = new StreamWriter(outputFile);
				sw.Write(s);
				sw.Flush();
				outputFile.Close();

				return outputPath;
			}
			else
			{
				return path;
			}
		}
        private static byte[] ConvertMxd2Rtf(byte[] data)
        {
            // In-memory form of the same conversion. The rtf text goes through StreamWriter's
            // default UTF-8 encoding and comes back as bytes.
            MemoryStream inputMemStream = new MemoryStream(data);

            if (inputMemStream != null)
            {
                Reader inputReader = new Reader();
                inputReader.Read(inputMemStream);
                inputMemStream.Close();

                RtfWriter outputWriter = new RtfWriter(inputReader);
                MemoryStream outputMemStream = new MemoryStream();
                string s = outputWriter.GetRtfString();
                StreamWriter sw = new StreamWriter(outputMemStream);
                sw.Write(s);
                sw.Flush();
                // ToArray comes after Flush so that text still buffered in the writer is included
                // in the result.
                byte[] result = outputMemStream.ToArray();
                
                outputMemStream.Close();

                return result;
            }
            else
            {
                return null;
            }

        }

		public static void Download(string fileUrl, bool forceDownload, Page page)
		{
			try
			{
				bool bIE = (0 == page.Request.Browser.Browser.ToString().ToUpperInvariant().CompareTo("IE"));

				long bytesToWrite = -1;

				string filePath = page.MapPath(fileUrl);
				// A missing file throws here, and the final catch passes that exception on to the
				// caller.
				if (!File.Exists(filePath))
				{
					throw new Exception("File does not exist.");
				}

				// Convert mxd file to rtf
				if (filePath.ToLower().EndsWith(".mxd"))
				{
					// From here on the rtf file is the one served, so its name, extension, type
					// and length all describe the converted file.
					filePath = ConvertMxd2Rtf(filePath);
				}
				FileInfo file = new FileInfo(filePath);
				bytesToWrite = file.Length;

				string fileName = Path.GetFileName(filePath);
				string fileExt = Path.GetExtension(filePath);

				string ContentType = DownloadHelper.GetMimeType(fileExt);

				page.Response.ClearContent();
				// An attachment header is sent only when forcing a download. Here only spaces are
				// replaced in the name, not commas.
				if (forceDownload)
				{
					page.Response.Charset = "utf-8";
					fileName = fileName.Replace(' ', '_');
					page.Response.AppendHeader("content-disposition", "attachment; filename=" + (bIE ? page.Server.UrlEncode(fileName) : fileName));
				}
				if (ContentType != "")
				{
					page.Response.ContentType = ContentType;
				}
				if (bytesToWrite != -1)
				{
					page.Response.AddHeader("Content-Length", bytesToWrite.ToString());
				}
				page.Response.TransmitFile(filePath);
				page.Response.End();
			}
			catch (System.Threading.ThreadAbortException)
			{
				// ignore - it's normal to throw this exception for Response.End
			}
			catch (System.Runtime.InteropServices.COMException)
			{
				// A COMException, such as one raised reading the IIS MIME map, becomes a message
				// in the response instead of a download.
				page.Response.Write("Download failed: Cannot access IIS MimeMaps.<br/>Please contact your administrator.");
			}
			catch (Exception e)
			{
				throw e;
			}
		}

	}
}
