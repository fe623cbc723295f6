/*
 * Helpers that format values as text, map hex characters and object types to codes, and gather
 * keys from appointments into lists the caller owns. FormatValue and FormatScaledValue report
 * failure through a ref code instead of throwing. DetermineJoinedTables passes its five flags to
 * ScanColumnWildcards, which only ever sets them to true, so callers start them at false. The
 * appointment helpers skip keys already present, so one set of lists can be filled across many
 * appointments.
 */
using Valraria.Data;
using Valraria.SharedUtilities.Calculation;
using System;
using System.Collections;
using System.Runtime.InteropServices;

internal partial class Module1
{
	/// <summary>
	/// Native entry point in mainterface.dll; with no CharSet given, the strings marshal as ANSI
	/// and each bool as a 4-byte Win32 BOOL.
	/// </summary>
	[DllImport("mainterface.dll", EntryPoint = "InitNewDatabaseFromThin")]
	public static extern bool InitNewDatabaseFromThin(string first, bool flag, string second, string third);

	/// <summary>
	/// True only when the text parses and that day falls in user's work week; any time of day in
	/// the text goes along with the date.
	/// </summary>
	internal static bool ValidateDateString(User user, string dateText)
	{
		// DateTime.Parse follows the current culture and throws FormatException on text it cannot
		// read, so a bad string never reaches IsUserWorkDay.
		DateTime date = DateTime.Parse(dateText);
		return Module1.IsUserWorkDay(user, date);
	}

	internal static string FormatValue(User user, ValueType value, ref int code)
	{
		// Always passes 1.0 as the last argument of FormatScaledValue; callers cannot choose another value
		// through this wrapper.
		return Module1.FormatScaledValue(user, value, ref code, 1.0);
	}

	// Whether the day of the date is one of the user's working days.
	internal static bool IsUserWorkDay(User user, DateTime date)
	{
		return MaxFossilKeys.bDayInUserWorkWeek(user, date);
	}

	/// <summary>
	/// A value as text in the current culture: a date in the Valraria date-and-time pattern, a
	/// number multiplied by factor. code is 0, or -1 (and the text empty) for a value that is
	/// neither.
	/// </summary>
	internal static string FormatScaledValue(User user, ValueType value, ref int code, double factor)
	{
		code = 0;
		if (value is DateTime)
			return ((DateTime)value).ToString(MxDateTime.MxDateTimePattern, System.Globalization.CultureInfo.InvariantCulture);
		try
		{
			// Example: 0.25 with factor 100 prints as "25", and true converts to 1 and prints as
			// "100"; a product beyond double range becomes infinity rather than throwing.
			return (Convert.ToDouble(value) * factor).ToString(System.Globalization.CultureInfo.CurrentCulture);
		}
		catch (Exception)
		{
			code = -1;
			return "";
		}
	}

	// This forwards to the column scan below.
	internal static void DetermineJoinedTables(ColumnList columns, ref bool actPlanViewTable, ref bool oppViewTable, ref bool caseViewTable, ref bool chkBoxMappedToTaskTable, ref bool accountManagerViewTable)
	{
		// Positional mapping: actPlanViewTable receives the '*' result, oppViewTable '-',
		// caseViewTable '+', chkBoxMappedToTaskTable '!' and accountManagerViewTable '?'.
		ScanColumnWildcards(columns, ref actPlanViewTable, ref oppViewTable, ref caseViewTable, ref chkBoxMappedToTaskTable, ref accountManagerViewTable);
	}

	/// <summary>
	/// Maps the ASCII code of a hex digit to its value: 48 to 57 ('0' to '9') give 0 to 9, and both
	/// 65 to 70 ('A' to 'F') and 97 to 102 ('a' to 'f') give 10 to 15. Any other code, negative
	/// ones included, returns 0, the same result as '0'.
	/// </summary>
	internal static int HexDigitValue(sbyte digit)
	{
		int result;
		if (digit != 48)
		{
			if (digit != 49)
			{
				if (digit != 50)
				{
					if (digit != 51)
					{
						if (digit != 52)
						{
							if (digit != 53)
							{
								if (digit != 54)
								{
									if (digit != 55)
									{
										if (digit != 56)
										{
											if (digit != 57)
											{
												if (digit != 65)
												{
													if (digit != 66)
													{
														if (digit != 67)
														{
															if (digit != 68)
															{
																if (digit != 69)
																{
																	if (digit != 70)
																	{
																		if (digit != 97)
																		{
																			if (digit != 98)
																			{
																				if (digit != 99)
																				{
																					if (digit != 100)
																					{
																						if (digit != 101)
																						{
																							if (digit == 102)
																							{
																								return 15;
																							}
																							return 0;
																						}
																						else
																						{
																							result = 14;
																						}
																					}
																					else
																					{
																						result = 13;
																					}
																				}
																				else
																				{
																					result = 12;
																				}
																			}
																			else
																			{
																				result = 11;
																			}
																		}
																		else
																		{
																			result = 10;
																		}
																	}
																	else
																	{
																		result = 15;
																	}
																}
																else
																{
																	result = 14;
																}
															}
															else
															{
																result = 13;
															}
														}
														else
														{
															result = 12;
														}
													}
													else
													{
														result = 11;
													}
												}
												else
												{
													result = 10;
												}
											}
											else
											{
												result = 9;
											}
										}
										else
										{
											result = 8;
										}
									}
									else
									{
										result = 7;
									}
								}
								else
								{
									result = 6;
								}
							}
							else
							{
								result = 5;
							}
						}
						else
						{
							result = 4;
						}
					}
					else
					{
						result = 3;
					}
				}
				else
				{
					result = 2;
				}
			}
			else
			{
				result = 1;
			}
		}
		else
		{
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Flags are only ever set, never cleared, so a marker in any one column turns its flag on.
	/// Example: texts "A*" and "B?" set hasAsterisk and hasQuestion and leave the other three
	/// untouched.
	/// </summary>
	internal static void ScanColumnWildcards(ColumnList columns, ref bool hasAsterisk, ref bool hasMinus, ref bool hasPlus, ref bool hasExclamation, ref bool hasQuestion)
	{
		int index = 0;
		while (index < columns.Count)
		{
			string text = (columns.GetByIndex(index) as Column).Text.m_sValue;
			if (text.Contains("?"))
			{
				hasQuestion = true;
			}
			if (text.Contains("!"))
			{
				hasExclamation = true;
			}
			if (text.Contains("*"))
			{
				hasAsterisk = true;
			}
			if (text.Contains("-"))
			{
				hasMinus = true;
			}
			if (text.Contains("+"))
			{
				hasPlus = true;
			}
			index++;
		}
	}

	/// <summary>
	/// Adds a key only when the appointment has exactly one entry key; with none or several,
	/// abEntryKeys is left unchanged. The stored form is the ToAbEntryKey result, and duplicates
	/// are detected on that converted string.
	/// </summary>
	internal static void AddAbEntryKey(Appointment appointment, ArrayList abEntryKeys)
	{
		int count = appointment.m_pAbEntryKeys.Count;
		if (count == 1)
		{
			string item = AbEntry.ToAbEntryKey(appointment.m_pAbEntryKeys[0].ToString());
			if (!abEntryKeys.Contains(item))
			{
				abEntryKeys.Add(item);
			}
		}
	}

	internal static void SortAppointmentKeys(Appointment appointment, ArrayList contactKeys, ArrayList caseKeys, ArrayList organizationKeys, ArrayList propertyKeys, ArrayList leadKeys)
	{
		string parentKey = appointment.ParentKey.m_sValue;
		string leadKey = null;
		int count = appointment.m_pLeadKeys.Count;
		// Only a single lead key is taken; with zero or several, leadKey stays null and the lead
		// branch below adds nothing.
		if (count == 1)
		{
			leadKey = (string)appointment.m_pLeadKeys[0];
		}
		// A non-empty parent key wins, and the lead key is ignored even when the parent matches
		// none of the four object types.
		if (!string.IsNullOrEmpty(parentKey))
		{
			MxKey key = new MxKey(parentKey);
			if (key.IsForObject("CONT"))
			{
				if (!contactKeys.Contains(parentKey))
				{
					contactKeys.Add(parentKey);
				}
			}
			else if (key.IsForObject("ORG"))
			{
				if (!organizationKeys.Contains(parentKey))
				{
					organizationKeys.Add(parentKey);
				}
			}
			else if (key.IsForObject("PROP"))
			{
				if (!propertyKeys.Contains(parentKey))
				{
					propertyKeys.Add(parentKey);
				}
			}
			else if (key.IsForObject("CASE") && !caseKeys.Contains(parentKey))
			{
				caseKeys.Add(parentKey);
			}
		}
		else if (!string.IsNullOrEmpty(leadKey) && !leadKeys.Contains(leadKey))
		{
			leadKeys.Add(leadKey);
		}
	}

	/// <summary>
	/// Compares exact runtime types, so a subclass of Opportunity, Campaign or CSCase is not
	/// matched and, like any other object, maps to TableID.AbEntry.
	/// </summary>
	internal static TableID GetTableId(MxAbObject item)
	{
		TableID result;
		if (item.GetType().Equals(typeof(Opportunity)))
		{
			result = TableID.Opportunity;
		}
		else if (item.GetType().Equals(typeof(Campaign)))
		{
			result = TableID.Campaign;
		}
		else if (item.GetType().Equals(typeof(CSCase)))
		{
			result = TableID.CustomerService;
		}
		else
		{
			result = TableID.AbEntry;
		}
		return result;
	}
}
