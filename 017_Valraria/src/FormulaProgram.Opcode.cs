internal partial class FormulaProgram
{
	/// <summary>
	/// Each value is written as a single byte by OperationInstruction, so changing an existing
	/// number would make stored bytecode decode to a different operation. Compile chooses these
	/// opcodes from the token kind and the left operand's type, and Evaluate switches on them.
	/// </summary>
	private enum Opcode : int
	{ IfText = 0, IfNumber = 1, IfDate = 2, IfBoolean = 3, AddNumbers = 4,
	 ConcatenateText = 5, SubtractNumbers = 6, SubtractDates = 7, MultiplyNumbers = 8, DivideNumbers = 9,
	 TextEquals = 10, NumberEquals = 11, DateEquals = 12, TextNotEquals = 13, NumberNotEquals = 14,
	 DateNotEquals = 15, TextGreater = 16, NumberGreater = 17, DateGreater = 18, TextLess = 19,
	 NumberLess = 20, DateLess = 21, TextGreaterOrEqual = 22, NumberGreaterOrEqual = 23,
	 DateGreaterOrEqual = 24, TextLessOrEqual = 25, NumberLessOrEqual = 26, DateLessOrEqual = 27,
	 LogicalOr = 28, LogicalAnd = 29, LogicalNot = 30, NegateNumber = 31, SubtractDays = 32,
	 AddDays = 33, AddDaysToDate = 34, RoundToWhole = 35, RoundToDigits = 36, CeilingToWhole = 37,
	 CeilingToDigits = 38, FloorToWhole = 39, FloorToDigits = 40, MidText = 41, MidTextWithLength = 42,
	 SubstituteText = 43, TextLength = 44, SearchText = 45, TextFromNumber = 46,
	 TextFromNumberFormatted = 47, ValueFromText = 48, DateFromParts = 49, DayOfDate = 50,
	 MonthOfDate = 51, YearOfDate = 52, DayOfWeek = 53, SearchTextFrom = 54, UpperText = 55,
	 LowerText = 56 }

}
