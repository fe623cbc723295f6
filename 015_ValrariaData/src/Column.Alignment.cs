/*
 * Stores a column's alignment in the two lowest bits of its StyleId value, and disposes the
 * column, clearing its reference lists only on an explicit dispose. Two compiled regexes are kept
 * as shared static fields: one matches text up to the first opening brace, the other matches one
 * brace-enclosed group.
 */
using Valraria.Utilities;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace Valraria.Data
{
	public partial class Column : MxAbObject
	{
		private static Regex curlyBracketsRegex = new Regex("^[^{]*{",
			RegexOptions.Compiled);

		//' Alignment
		public AlignmentType Alignment
		{
			get
			{
				// The raw bits are cast directly, so a value of 0 comes back as whichever
				// AlignmentType member has the value 0.
				return (AlignmentType)(StyleId.m_iValue & 0x3);
			}

			set
			{
				// Both bits are cleared first, so any value other than Left, Right or Center
				// leaves them at zero. Other style bits are kept, so 0x14 set to Right gives 0x16.
				StyleId.m_iValue &= ~0x3;
				switch (value)
				{
					case AlignmentType.Left:
						StyleId.m_iValue |= 0x1;
						break;
					case AlignmentType.Right:
						StyleId.m_iValue |= 0x2;
						break;
					case AlignmentType.Center:
						StyleId.m_iValue |= 0x3;
						break;
				}
			}
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// Only an explicit dispose clears the reference lists; the base class is disposed even if that throws.
			if (disposing)
			{
				try
				{
					CleanupLosingLists();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}

		private static Regex curlyBracketsInclusiveRegex = new Regex(
			"{[^}]*}", RegexOptions.Compiled);
	}
}
