using System;

namespace Valraria.Data
{
	// Shared members written by the users-area developer; to be moved into their classes
	// (MxAccess.cs, MxString.cs) by their owner.
	public partial class MxAccess
	{
		/// <summary>The current date and time that modified dates and "today" ranges are taken from.</summary>
		internal DateTime GetCurrentDateTime()
		{
			return DateTime.Now;
		}
	}

	internal static class MxStringMembers
	{
		/// <summary>Gives the field the shortest value its range allows (MinimumCharacters spaces).</summary>
		internal static void SetValueToMinimumValue(this MxString field)
		{
			field.m_sValue = new string(' ', field.m_iMinimumLength);
		}

		/// <summary>Throws, as a too short assignment does, when the value is shorter than the field's minimum.</summary>
		internal static void ValidateRequired(this MxString field)
		{
			if (field.m_sValue.Length < field.m_iMinimumLength)
			{
				throw new MxStringCheckCharacterCountException(field.InternalFieldName + " (must be in the range [" + field.m_iMinimumLength + ".." + field.m_iMaximumLength + "] Characters)");
			}
		}
	}
}
