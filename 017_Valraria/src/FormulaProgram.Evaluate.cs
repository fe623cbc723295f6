/*
 * Runs a compiled formula against one record as a stack machine, and prepares the slot numbers it
 * reads from. SplitReferences must run first: it walks the instructions once, gives each distinct
 * single-column reference and each distinct range reference a slot, and caches both lists.
 * MapRangeIndexes then maps the resolved range fields to those slots and caches the map. Evaluate
 * fetches values by slot from the target, pushes operands, lets each operator pop its inputs in
 * reverse order and push a result, and returns the top of the stack. Comparisons and logic carry
 * boxed ints 1 and 0, while arithmetic carries doubles.
 */
using System;
using System.Collections.Generic;

internal partial class FormulaProgram
{
	/**
	* Returns a map from the ordinals of the referenced range fields to their
	* indexes in the range values used by Evaluate().
	* @param template
	* The template used to resolve the referenced fields.
	*/
	public Dictionary<int, int> MapRangeIndexes(string template)
	{
		// The map is built only once, and only after SplitReferences has filled rangeReferences;
		// before that the result is null. Each key is the two offsets joined by the looked-up
		// separator, resolved against the template.
		if (this.rangeReferences != null && this.rangeIndexMap == null)
		{
			this.rangeIndexMap = new Dictionary<int, int>();
			foreach (FormulaProgram.ColumnInstruction reference in this.rangeReferences)
			{
				string key = reference.FirstOffset.ToString() + ResourceStringDecoder.LookupString(25424) + reference.SecondOffset.ToString();
				MetadataToken field = LookupCache.FindFieldByName(key, template);
				// rangeReferences holds only distinct references, so each field is looked up once
				// and mapped to its shared slot.
				this.rangeIndexMap.Add(field.Ordinal, reference.SlotIndex);
			}
		}
		return this.rangeIndexMap;
	}

	/**
	* Assigns each field reference an index so that the Evaluate() method
	* can directly access its value.
	* @param columns
	* The list of single column references.
	* @param ranges
	* The list of range references.
	*/
	public void SplitReferences(out List<FormulaProgram.ColumnInstruction> columns, out List<FormulaProgram.ColumnInstruction> ranges)
	{
		// The lists are built once and reused, so every later call returns the same list objects
		// to its callers.
		if (this.columnReferences == null || this.rangeReferences == null)
		{
			this.columnReferences = new List<FormulaProgram.ColumnInstruction>();
			this.rangeReferences = new List<FormulaProgram.ColumnInstruction>();
			foreach (FormulaProgram.Instruction instruction in this.instructions)
			{
				if (instruction.Kind == FormulaProgram.InstructionKind.Column)
				{
					FormulaProgram.ColumnInstruction column = (FormulaProgram.ColumnInstruction)instruction;
					// For example, two instructions that both read offsets 3 and 7 share slot 0,
					// and the next distinct column gets slot 1. The scan continues after a match,
					// but the offsets in the list are distinct, so at most one entry matches.
					if (column.ColumnKind == ColumnKind.TextColumn || column.ColumnKind == ColumnKind.DateColumn || column.ColumnKind == ColumnKind.NumericColumn)
					{
						bool found = false;
						foreach (FormulaProgram.ColumnInstruction existing in this.columnReferences)
						{
							if (existing.FirstOffset == column.FirstOffset && existing.SecondOffset == column.SecondOffset)
							{
								found = true;
								column.SlotIndex = existing.SlotIndex;
							}
						}
						// Allows duplicate field references in formula, but avoids
						// querying value (if necessary) from each instance.
						if (!found)
						{
							column.SlotIndex = this.columnReferences.Count;
							this.columnReferences.Add(column);
						}
					}
					else
					{
						// Range kinds get their own numbering from 0, independent of the
						// single-column slots.
						if (column.ColumnKind == ColumnKind.TextRange || column.ColumnKind == ColumnKind.DateRange || column.ColumnKind == ColumnKind.NumericRange)
						{
							bool found = false;
							foreach (FormulaProgram.ColumnInstruction existing in this.rangeReferences)
							{
								if (existing.FirstOffset == column.FirstOffset && existing.SecondOffset == column.SecondOffset)
								{
									found = true;
									column.SlotIndex = existing.SlotIndex;
								}
							}
							// Allows duplicate field references in formula, but avoids
							// querying value (if necessary) from each instance.
							if (!found)
							{
								column.SlotIndex = this.rangeReferences.Count;
								this.rangeReferences.Add(column);
							}
						}
					}
				}
			}
		}
		columns = this.columnReferences;
		ranges = this.rangeReferences;
	}

	public object Evaluate(ContactFieldSync.ContactTarget target)
	{
		// An empty program, such as one read from empty bytecode, yields null.
		if (this.instructions.Count == 0)
		{
			return null;
		}
		// ValueList is indexed by single-column slots and Values by range slots, so both must be
		// laid out in the order SplitReferences assigned.
		List<object> columnValues = target.ValueList;
		List<object> rangeValues = target.Values;
		Stack<object> stack = new Stack<object>();
		foreach (FormulaProgram.Instruction instruction in this.instructions)
		{
			switch (instruction.Kind)
			{
				case FormulaProgram.InstructionKind.Constant:
				{
					FormulaProgram.ConstantInstruction constant = (FormulaProgram.ConstantInstruction)instruction;
					if (constant.ValueType == FormulaProgram.ConstantType.Number)
					{
						stack.Push(constant.NumberValue);
					}
					else if (constant.ValueType == FormulaProgram.ConstantType.Text)
					{
						stack.Push(constant.TextValue);
					}
					break;
				}

				case FormulaProgram.InstructionKind.Column:
				{
					FormulaProgram.ColumnInstruction column = (FormulaProgram.ColumnInstruction)instruction;
					if (column.ColumnKind == ColumnKind.TextColumn || column.ColumnKind == ColumnKind.DateColumn || column.ColumnKind == ColumnKind.NumericColumn)
					{
						// A missing single-column value ends evaluation with null, while range
						// values are pushed as they are, null included.
						if (columnValues[column.SlotIndex] == null)
						{
							return null;
						}
						stack.Push(columnValues[column.SlotIndex]);
					}
					else
					{
						stack.Push(rangeValues[column.SlotIndex]);
					}
					break;
				}

				case FormulaProgram.InstructionKind.Operator:
				{
					FormulaProgram.OperationInstruction operation = (FormulaProgram.OperationInstruction)instruction;
					switch (operation.OperationCode)
					{
						case Opcode.LogicalAnd:
						{
							// Booleans travel as ints 1 and 0, so AND and OR work bitwise on those
							// values.
							int right = (int)stack.Pop();
							int left = (int)stack.Pop();
							stack.Push(left & right);
							break;
						}
						case Opcode.IfText:
						case Opcode.IfNumber:
						case Opcode.IfDate:
						case Opcode.IfBoolean:
						{
							// The three operands were pushed in order, so they pop in reverse;
							// only a condition of exactly 1 picks the then-value.
							object elseValue = stack.Pop();
							object thenValue = stack.Pop();
							int condition = (int)stack.Pop();
							if (condition == 1)
							{
								stack.Push(thenValue);
							}
							else
							{
								stack.Push(elseValue);
							}
							break;
						}
						case Opcode.LogicalNot:
						{
							int value = (int)stack.Pop();
							// Subtracting from 1 flips 1 to 0 and 0 to 1.
							stack.Push(1 - value);
							break;
						}
						case Opcode.LogicalOr:
						{
							int right = (int)stack.Pop();
							int left = (int)stack.Pop();
							stack.Push(left | right);
							break;
						}
						case Opcode.SearchText:
						{
							string within = (string)stack.Pop();
							string find = (string)stack.Pop();
							// Matching ignores case by lowering both texts. The result is 1-based,
							// with 0 meaning not found; for example, finding "b" in "ABC" gives 2.
							int position = within.ToLowerInvariant().IndexOf(find.ToLowerInvariant());
							if (position < 0)
							{
								position = 0;
							}
							else
							{
								position++;
							}
							stack.Push((double)position);
							break;
						}
						case Opcode.SearchTextFrom:
						{
							double start = (double)stack.Pop();
							string within = (string)stack.Pop();
							string find = (string)stack.Pop();
							// The start is 1-based and is clamped into 0..length so IndexOf always
							// gets a valid index. For example, searching "b" in "abcb" from start
							// 3 begins at index 2 and returns 4.
							int startIndex = (int)start - 1;
							if (startIndex < 0)
							{
								startIndex = 0;
							}
							if (startIndex > within.Length)
							{
								startIndex = within.Length;
							}
							int position = within.ToLowerInvariant().IndexOf(find.ToLowerInvariant(), startIndex);
							if (position < 0)
							{
								position = 0;
							}
							else
							{
								position++;
							}
							stack.Push((double)position);
							break;
						}
						case Opcode.DateEquals:
						{
							DateTime right = (DateTime)stack.Pop();
							DateTime left = (DateTime)stack.Pop();
							stack.Push(left.Equals(right) ? 1 : 0);
							break;
						}
						case Opcode.DateGreater:
						{
							DateTime right = (DateTime)stack.Pop();
							DateTime left = (DateTime)stack.Pop();
							// DateTime.CompareTo compares the two instants, and the outcome is
							// pushed as int 1 or 0.
							stack.Push(left.CompareTo(right) > 0 ? 1 : 0);
							break;
						}
						case Opcode.DateGreaterOrEqual:
						{
							DateTime right = (DateTime)stack.Pop();
							DateTime left = (DateTime)stack.Pop();
							// Testing "not less" gives the same 1 or 0 as greater-or-equal.
							stack.Push(left.CompareTo(right) < 0 ? 0 : 1);
							break;
						}
						case Opcode.DateLess:
						{
							DateTime right = (DateTime)stack.Pop();
							DateTime left = (DateTime)stack.Pop();
							stack.Push(left.CompareTo(right) < 0 ? 1 : 0);
							break;
						}
						case Opcode.DateLessOrEqual:
						{
							DateTime right = (DateTime)stack.Pop();
							DateTime left = (DateTime)stack.Pop();
							stack.Push(left.CompareTo(right) > 0 ? 0 : 1);
							break;
						}
						case Opcode.DateNotEquals:
						{
							DateTime right = (DateTime)stack.Pop();
							DateTime left = (DateTime)stack.Pop();
							stack.Push(left.Equals(right) ? 0 : 1);
							break;
						}
						case Opcode.DateFromParts:
						{
							// The parts pop in reverse of year, month, day and are truncated to
							// ints. An invalid date, such as month 13 or February 30, makes the
							// constructor throw, which ends evaluation with null.
							double day = (double)stack.Pop();
							double month = (double)stack.Pop();
							double year = (double)stack.Pop();
							try
							{
								stack.Push(new DateTime((int)year, (int)month, (int)day));
							}
							catch
							{
								return null;
							}
							break;
						}
						case Opcode.DayOfDate:
						{
							DateTime date = (DateTime)stack.Pop();
							stack.Push((double)date.Day);
							break;
						}
						case Opcode.MonthOfDate:
						{
							DateTime date = (DateTime)stack.Pop();
							stack.Push((double)date.Month);
							break;
						}
						case Opcode.YearOfDate:
						{
							DateTime date = (DateTime)stack.Pop();
							stack.Push((double)date.Year);
							break;
						}
						case Opcode.DayOfWeek:
						{
							DateTime date = (DateTime)stack.Pop();
							// .NET numbers Sunday as 0, so adding 1 yields 1 for Sunday through 7
							// for Saturday.
							stack.Push((double)((int)date.DayOfWeek + 1));
							break;
						}
						case Opcode.SubtractDates:
						{
							DateTime right = (DateTime)stack.Pop();
							DateTime left = (DateTime)stack.Pop();
							try
							{
								// TotalDays keeps any time part as a fraction; for example, noon
								// minus midnight of the same day is 0.5.
								stack.Push((double)(left.Subtract(right).TotalDays));
							}
							catch
							{
								return null;
							}
							break;
						}
						case Opcode.SubtractDays:
						{
							double days = (double)stack.Pop();
							DateTime date = (DateTime)stack.Pop();
							try
							{
								// Subtracting days means adding the negated count. A result
								// outside the DateTime range throws and ends evaluation with null.
								stack.Push(date.AddDays(-days));
							}
							catch
							{
								return null;
							}
							break;
						}
						case Opcode.AddDays:
						{
							// Here the date was pushed first, so the day count is on top.
							double days = (double)stack.Pop();
							DateTime date = (DateTime)stack.Pop();
							try
							{
								stack.Push(date.AddDays(days));
							}
							catch
							{
								return null;
							}
							break;
						}
						case Opcode.AddDaysToDate:
						{
							// Compile emits this opcode when a number is added to a date that
							// comes after it, so the date was pushed last and pops first.
							DateTime date = (DateTime)stack.Pop();
							double days = (double)stack.Pop();
							try
							{
								stack.Push(date.AddDays(days));
							}
							catch
							{
								return null;
							}
							break;
						}
						case Opcode.TextFromNumberFormatted:
						{
							double digitsValue = (double)stack.Pop();
							double value = (double)stack.Pop();
							// The digit count is truncated and capped at 20. Zero or fewer formats
							// the value truncated toward zero as an integer, so 3.7 gives "3".
							int digits = (int)digitsValue;
							if (digits > 20)
							{
								digits = 20;
							}
							if (digits <= 0)
							{
								stack.Push(((int)value).ToString());
								break;
							}
							// Otherwise the format is built from two looked-up pieces around that
							// many '0' characters and applied with string.Format.
							string format = ResourceStringDecoder.LookupString(26685) + new string('0', digits) + ResourceStringDecoder.LookupString(26663);
							stack.Push(string.Format(format, value));
							break;
						}
						case Opcode.TextFromNumber:
						{
							double value = (double)stack.Pop();
							// double.ToString without arguments formats with the current culture.
							stack.Push(value.ToString());
							break;
						}
						case Opcode.RoundToWhole:
						{
							double value = (double)stack.Pop();
							// Math.Round with no rounding mode rounds halves to even, so 2.5
							// becomes 2 and 3.5 becomes 4.
							stack.Push((double)Math.Round(value, 0));
							break;
						}
						case Opcode.RoundToDigits:
						{
							double digitsValue = (double)stack.Pop();
							double value = (double)stack.Pop();
							int digits = (int)digitsValue;
							// The digit count is clamped to 0..15, the range Math.Round accepts.
							if (digits < 0)
							{
								digits = 0;
							}
							if (digits > 15)
							{
								digits = 15;
							}
							stack.Push((double)Math.Round(value, digits));
							break;
						}
						case Opcode.FloorToWhole:
						{
							double value = (double)stack.Pop();
							stack.Push((double)Math.Floor(value));
							break;
						}
						case Opcode.FloorToDigits:
						{
							double digitsValue = (double)stack.Pop();
							double value = (double)stack.Pop();
							int digits = (int)digitsValue;
							if (digits < 0)
							{
								digits = 0;
							}
							if (digits > 20)
							{
								digits = 20;
							}
							// The value is scaled, floored and scaled back. For example, 2.567
							// with 2 digits: floor(256.7) is 256, and 256 divided by 100 is 2.56.
							double factor = Math.Pow(10, digits);
							stack.Push((double)(Math.Floor(value * factor) / factor));
							break;
						}
						case Opcode.CeilingToWhole:
						{
							double value = (double)stack.Pop();
							stack.Push((double)Math.Ceiling(value));
							break;
						}
						case Opcode.CeilingToDigits:
						{
							double digitsValue = (double)stack.Pop();
							double value = (double)stack.Pop();
							int digits = (int)digitsValue;
							if (digits < 0)
							{
								digits = 0;
							}
							if (digits > 20)
							{
								digits = 20;
							}
							// Uses the same scaling as the floor case: 2.561 with 2 digits gives
							// ceiling(256.1) = 257, which becomes 2.57.
							double factor = Math.Pow(10, digits);
							stack.Push((double)(Math.Ceiling(value * factor) / factor));
							break;
						}
						case Opcode.AddNumbers:
						{
							double right = (double)stack.Pop();
							double left = (double)stack.Pop();
							stack.Push((double)(left + right));
							break;
						}
						case Opcode.DivideNumbers:
						{
							double right = (double)stack.Pop();
							double left = (double)stack.Pop();
							// A non-zero number divided by zero gives infinity and ends evaluation
							// with null. 0 divided by 0 gives NaN, which is not infinity and is
							// pushed.
							double quotient = left / right;
							if (double.IsInfinity(quotient))
							{
								return null;
							}
							stack.Push(quotient);
							break;
						}
						case Opcode.NumberEquals:
						{
							double right = (double)stack.Pop();
							double left = (double)stack.Pop();
							// Comparison results are boxed ints rather than doubles, which is why
							// the logic and IF operators read them with an int cast.
							stack.Push(left == right ? 1 : 0);
							break;
						}
						case Opcode.NumberGreater:
						{
							double right = (double)stack.Pop();
							double left = (double)stack.Pop();
							stack.Push(left > right ? 1 : 0);
							break;
						}
						case Opcode.NumberGreaterOrEqual:
						{
							double right = (double)stack.Pop();
							double left = (double)stack.Pop();
							stack.Push(left >= right ? 1 : 0);
							break;
						}
						case Opcode.NumberLess:
						{
							double right = (double)stack.Pop();
							double left = (double)stack.Pop();
							stack.Push(left < right ? 1 : 0);
							break;
						}
						case Opcode.NumberLessOrEqual:
						{
							double right = (double)stack.Pop();
							double left = (double)stack.Pop();
							stack.Push(left <= right ? 1 : 0);
							break;
						}
						case Opcode.MultiplyNumbers:
						{
							double right = (double)stack.Pop();
							double left = (double)stack.Pop();
							stack.Push((double)(left * right));
							break;
						}
						case Opcode.NumberNotEquals:
						{
							double right = (double)stack.Pop();
							double left = (double)stack.Pop();
							stack.Push(left == right ? 0 : 1);
							break;
						}
						case Opcode.SubtractNumbers:
						{
							double right = (double)stack.Pop();
							double left = (double)stack.Pop();
							stack.Push((double)(left - right));
							break;
						}
						case Opcode.NegateNumber:
						{
							double value = (double)stack.Pop();
							stack.Push((double)-value);
							break;
						}
						case Opcode.ConcatenateText:
						{
							string right = (string)stack.Pop();
							string left = (string)stack.Pop();
							stack.Push(left + right);
							break;
						}
						case Opcode.ValueFromText:
						{
							string text = (string)stack.Pop();
							double value = 0.0;
							int first = text.IndexOfAny(ResourceStringDecoder.LookupString(26661).ToCharArray());
							if (first > 0)
							{
								text = text.Substring(first);
							}
							int last = text.LastIndexOfAny(ResourceStringDecoder.LookupString(26710).ToCharArray());
							if (last >= 0 && last < text.Length - 1)
							{
								text = text.Substring(0, last + 1);
							}
							try
							{
								value = Convert.ToDouble(text);
							}
							catch
							{
							}
							stack.Push(value);
							break;
						}
						case Opcode.MidText:
						{
							double start = (double)stack.Pop();
							string text = (string)stack.Pop();
							// The start is 1-based and clamped into 0..length, so a start past the
							// end yields an empty string rather than an exception.
							int startIndex = (int)start - 1;
							if (startIndex < 0)
							{
								startIndex = 0;
							}
							if (startIndex > text.Length)
							{
								startIndex = text.Length;
							}
							stack.Push(text.Substring(startIndex));
							break;
						}
						case Opcode.MidTextWithLength:
						{
							double lengthValue = (double)stack.Pop();
							double start = (double)stack.Pop();
							string text = (string)stack.Pop();
							int startIndex = (int)start - 1;
							if (startIndex < 0)
							{
								startIndex = 0;
							}
							if (startIndex > text.Length)
							{
								startIndex = text.Length;
							}
							// The length is clamped to what remains. For example, "hello" with
							// start 2 and length 10 gives startIndex 1, length 4 and "ello".
							int length = (int)lengthValue;
							if (length < 0)
							{
								length = 0;
							}
							if (startIndex + length > text.Length)
							{
								length = text.Length - startIndex;
							}
							stack.Push(text.Substring(startIndex, length));
							break;
						}
						case Opcode.SubstituteText:
						{
							string newText = (string)stack.Pop();
							string oldText = (string)stack.Pop();
							string text = (string)stack.Pop();
							// An empty search text makes Replace throw; that ends evaluation with null.
							try
							{
								stack.Push(text.Replace(oldText, newText));
							}
							catch
							{
								return null;
							}
							break;
						}
						case Opcode.TextLength:
						{
							string text = (string)stack.Pop();
							stack.Push((double)text.Length);
							break;
						}
						case Opcode.UpperText:
						{
							string text = (string)stack.Pop();
							// Invariant casing keeps the result independent of the current
							// culture.
							stack.Push(text.ToUpperInvariant());
							break;
						}
						case Opcode.LowerText:
						{
							string text = (string)stack.Pop();
							stack.Push(text.ToLowerInvariant());
							break;
						}
						case Opcode.TextEquals:
						{
							string right = (string)stack.Pop();
							string left = (string)stack.Pop();
							// Equality here is ordinal and case-sensitive, while the ordering
							// operators below use string.CompareTo, which compares by the current
							// culture.
							stack.Push(left.Equals(right) ? 1 : 0);
							break;
						}
						case Opcode.TextGreater:
						{
							string right = (string)stack.Pop();
							string left = (string)stack.Pop();
							stack.Push(left.CompareTo(right) > 0 ? 1 : 0);
							break;
						}
						case Opcode.TextGreaterOrEqual:
						{
							string right = (string)stack.Pop();
							string left = (string)stack.Pop();
							stack.Push(left.CompareTo(right) < 0 ? 0 : 1);
							break;
						}
						case Opcode.TextLess:
						{
							string right = (string)stack.Pop();
							string left = (string)stack.Pop();
							stack.Push(left.CompareTo(right) < 0 ? 1 : 0);
							break;
						}
						case Opcode.TextLessOrEqual:
						{
							string right = (string)stack.Pop();
							string left = (string)stack.Pop();
							stack.Push(left.CompareTo(right) > 0 ? 0 : 1);
							break;
						}
						case Opcode.TextNotEquals:
						{
							string right = (string)stack.Pop();
							string left = (string)stack.Pop();
							stack.Push(left.Equals(right) ? 0 : 1);
							break;
						}
					}
					break;
				}
			}
		}
		// The value left on top of the stack is the formula's result.
		return stack.Pop();
	}
}
