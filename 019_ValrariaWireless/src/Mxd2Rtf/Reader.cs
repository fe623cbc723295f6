using System;
using System.IO;
using System.Text;

namespace Mxd2Rtf
{
	/// <summary>
	/// Reads a note stored in the .mxd format for RtfWriter. The note's text is read as it is stored (UTF-8, or the
	/// encoding its byte-order mark names); its lines are kept.
	/// </summary>
	public class Reader
	{
		private string text = "";

		/// <summary>The note's text, with its line breaks as "\n".</summary>
		public string Text
		{
			get { return text; }
		}

		public void Read(Stream input)
		{
			using (StreamReader reader = new StreamReader(input, Encoding.UTF8, true, 4096, true))
				text = reader.ReadToEnd().Replace("\r\n", "\n").Replace('\r', '\n');
		}
	}
}
