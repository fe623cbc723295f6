using System;
using System.Text;

namespace Mxd2Rtf
{
	/// <summary>Writes the note a Reader read as an RTF document: one paragraph a line, the RTF control characters
	/// escaped and characters beyond ASCII written as Unicode escapes.</summary>
	public class RtfWriter
	{
		private readonly Reader reader;

		public RtfWriter(Reader reader)
		{
			this.reader = reader;
		}

		public string GetRtfString()
		{
			StringBuilder rtf = new StringBuilder(@"{\rtf1\ansi\ansicpg1252\deff0{\fonttbl{\f0\fswiss Arial;}}\uc1\f0\fs20 ");
			foreach (char c in reader.Text)
			{
				switch (c)
				{
					case '\\': rtf.Append(@"\\"); break;
					case '{': rtf.Append(@"\{"); break;
					case '}': rtf.Append(@"\}"); break;
					case '\n': rtf.Append(@"\par ").Append("\r\n"); break;
					case '\t': rtf.Append(@"\tab "); break;
					default:
						if (c < 0x80)
							rtf.Append(c);
						else
							rtf.Append(@"\u").Append((int)(short)c).Append('?');
						break;
				}
			}
			return rtf.Append('}').ToString();
		}
	}
}
