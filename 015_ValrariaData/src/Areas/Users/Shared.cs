using System;

namespace Valraria.Data
{
	// Written by the users-area developer; moves into MxAccess.cs once that file builds.
	public partial class MxAccess
	{
		/// <summary>The current date and time that modified dates and "today" ranges are taken from.</summary>
		internal DateTime GetCurrentDateTime()
		{
			return DateTime.Now;
		}
	}

}
