/*
 * Compiles a parsed formula tree into a flat postfix list of instructions, converts that list to
 * and from Base64 bytecode, and carries the keys and table id stored with it. Compile walks the
 * tree children first, so each operator follows the code for its operands, and it picks the opcode
 * from the token kind and the left operand's type. The bytecode constructor rebuilds the list by
 * reading a count and then each instruction by its kind byte, and Serialize writes that same
 * layout. Both constructors leave the reference caches null for SplitReferences and
 * MapRangeIndexes to fill.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Valraria.SharedUtilities.Calculation;

internal partial class FormulaProgram
{
	/// <summary>
	/// The postfix program, which Evaluate runs in order.
	/// </summary>
	private List<FormulaProgram.Instruction> instructions;

	/// <summary>
	/// Filled by SplitReferences; null means the slots have not been assigned yet.
	/// </summary>
	private List<FormulaProgram.ColumnInstruction> columnReferences;

	private List<FormulaProgram.ColumnInstruction> rangeReferences;

	/// <summary>
	/// The ordinal-to-slot map built lazily by MapRangeIndexes.
	/// </summary>
	private Dictionary<int, int> rangeIndexMap;

	/// <summary>
	/// Zero when the program is compiled from a tree; the bytecode constructor takes it from its
	/// caller.
	/// </summary>
	public uint PrimaryKey;

	public uint SecondaryKey;

	public TableID TableId;

	/// <summary>
	/// Emits code in post-order (Left, then Right, then Next, then the node itself), which matches
	/// the evaluator's reverse pop order. For example, a - b emits a, then b, then SubtractNumbers,
	/// which pops b before a.
	/// </summary>
	private void Compile(ExpressionNode node)
	{
		if (node.Left != null)
		{
			Compile(node.Left);
		}
		if (node.Right != null)
		{
			Compile(node.Right);
		}
		if (node.Next != null)
		{
			Compile(node.Next);
		}
		// A token node is an operand leaf: it emits one constant or field reference and no
		// operator. Token types not listed here emit nothing.
		if (node.Token != null)
		{
			Token token = node.Token;
			Valraria.SharedUtilities.Calculation.TokenType tokenType = node.Token.Type;
			if (tokenType == Valraria.SharedUtilities.Calculation.TokenType.CONST_NUM)
			{
				this.instructions.Add(new FormulaProgram.ConstantInstruction(FormulaProgram.ConstantType.Number, token.Number, string.Empty));
			}
			else if (tokenType == Valraria.SharedUtilities.Calculation.TokenType.CONST_STR)
			{
				this.instructions.Add(new FormulaProgram.ConstantInstruction(FormulaProgram.ConstantType.Text, 0.0, token.Text));
			}
			else if (tokenType == Valraria.SharedUtilities.Calculation.TokenType.FIELD_DATE)
			{
				MetadataToken dateField = token.Operand;
				// Major and Minor both 0 mark a column of the record addressed by TableId and Rid;
				// otherwise the field is a range addressed by Major and Minor.
				if (dateField.Major == 0 && dateField.Minor == 0)
				{
					this.instructions.Add(new FormulaProgram.ColumnInstruction(FormulaProgram.ColumnKind.DateColumn, (uint)dateField.TableId, dateField.Rid));
				}
				else
				{
					this.instructions.Add(new FormulaProgram.ColumnInstruction(FormulaProgram.ColumnKind.DateRange, dateField.Major, dateField.Minor));
				}
			}
			else if (tokenType == Valraria.SharedUtilities.Calculation.TokenType.FIELD_NUM)
			{
				MetadataToken numericField = token.Operand;
				if (numericField.Major == 0 && numericField.Minor == 0)
				{
					this.instructions.Add(new FormulaProgram.ColumnInstruction(FormulaProgram.ColumnKind.NumericColumn, (uint)numericField.TableId, numericField.Rid));
				}
				else
				{
					this.instructions.Add(new FormulaProgram.ColumnInstruction(FormulaProgram.ColumnKind.NumericRange, numericField.Major, numericField.Minor));
				}
			}
			else if (tokenType == Valraria.SharedUtilities.Calculation.TokenType.FIELD_STR)
			{
				MetadataToken textField = token.Operand;
				if (textField.Major == 0 && textField.Minor == 0)
				{
					this.instructions.Add(new FormulaProgram.ColumnInstruction(FormulaProgram.ColumnKind.TextColumn, (uint)textField.TableId, textField.Rid));
				}
				else
				{
					this.instructions.Add(new FormulaProgram.ColumnInstruction(FormulaProgram.ColumnKind.TextRange, textField.Major, textField.Minor));
				}
			}
			return;
		}

		Valraria.SharedUtilities.Calculation.TokenType kind = node.TokenKind;
		// The opcode family comes from the left operand's result type, not the node's own. So DAY,
		// MONTH, YEAR and DAYOFWEEK fall in the date branch, and LEN, VALUE and SEARCH fall in the
		// text branch.
		ReturnType resultType = node.Left.ResultType;
		bool noNext = node.Next == null;
		bool hasRight = !(node.Right == null);
		if (resultType == ReturnType.TYPE_BOOLEAN)
		{
			if (kind == Valraria.SharedUtilities.Calculation.TokenType.OP_OR)
			{
				this.instructions.Add(new FormulaProgram.OperationInstruction(FormulaProgram.Opcode.LogicalOr));
			}
			else if (kind == Valraria.SharedUtilities.Calculation.TokenType.OP_AND)
			{
				this.instructions.Add(new FormulaProgram.OperationInstruction(FormulaProgram.Opcode.LogicalAnd));
			}
			else if (kind == Valraria.SharedUtilities.Calculation.TokenType.OP_NOT)
			{
				this.instructions.Add(new FormulaProgram.OperationInstruction(FormulaProgram.Opcode.LogicalNot));
			}
			else if (kind == Valraria.SharedUtilities.Calculation.TokenType.FUNCT_IF)
			{
				this.instructions.Add(new FormulaProgram.OperationInstruction(FormulaProgram.Opcode.IfBoolean));
			}
			return;
		}
		if (resultType == ReturnType.TYPE_DATE)
		{
			if (kind == Valraria.SharedUtilities.Calculation.TokenType.OP_SUBTRACT)
			{
				// Date minus date emits SubtractDates; a date minus any other type is treated as
				// subtracting a number of days.
				if (node.Next.ResultType == ReturnType.TYPE_DATE)
				{
					this.instructions.Add(new FormulaProgram.OperationInstruction(FormulaProgram.Opcode.SubtractDates));
				}
				else
				{
					this.instructions.Add(new FormulaProgram.OperationInstruction(FormulaProgram.Opcode.SubtractDays));
				}
			}
			else if (kind == Valraria.SharedUtilities.Calculation.TokenType.OP_ADD)
			{
				this.instructions.Add(new FormulaProgram.OperationInstruction(FormulaProgram.Opcode.AddDays));
			}
			else if (kind == Valraria.SharedUtilities.Calculation.TokenType.FUNCT_DAY)
			{
				this.instructions.Add(new FormulaProgram.OperationInstruction(FormulaProgram.Opcode.DayOfDate));
			}
			else if (kind == Valraria.SharedUtilities.Calculation.TokenType.FUNCT_MONTH)
			{
				this.instructions.Add(new FormulaProgram.OperationInstruction(FormulaProgram.Opcode.MonthOfDate));
			}
			else if (kind == Valraria.SharedUtilities.Calculation.TokenType.FUNCT_YEAR)
			{
				this.instructions.Add(new FormulaProgram.OperationInstruction(FormulaProgram.Opcode.YearOfDate));
			}
			else if (kind == Valraria.SharedUtilities.Calculation.TokenType.FUNCT_DAYOFWEEK)
			{
				this.instructions.Add(new FormulaProgram.OperationInstruction(FormulaProgram.Opcode.DayOfWeek));
			}
			else if (kind == Valraria.SharedUtilities.Calculation.TokenType.FUNCT_IF)
			{
				this.instructions.Add(new FormulaProgram.OperationInstruction(FormulaProgram.Opcode.IfDate));
			}
			else if (kind == Valraria.SharedUtilities.Calculation.TokenType.OP_EQUAL)
			{
				this.instructions.Add(new FormulaProgram.OperationInstruction(FormulaProgram.Opcode.DateEquals));
			}
			else if (kind == Valraria.SharedUtilities.Calculation.TokenType.OP_NOTEQUAL)
			{
				this.instructions.Add(new FormulaProgram.OperationInstruction(FormulaProgram.Opcode.DateNotEquals));
			}
			else if (kind == Valraria.SharedUtilities.Calculation.TokenType.OP_GREATERTHAN)
			{
				this.instructions.Add(new FormulaProgram.OperationInstruction(FormulaProgram.Opcode.DateGreater));
			}
			else if (kind == Valraria.SharedUtilities.Calculation.TokenType.OP_LESSTHAN)
			{
				this.instructions.Add(new FormulaProgram.OperationInstruction(FormulaProgram.Opcode.DateLess));
			}
			else if (kind == Valraria.SharedUtilities.Calculation.TokenType.OP_GREATEREQUAL)
			{
				this.instructions.Add(new FormulaProgram.OperationInstruction(FormulaProgram.Opcode.DateGreaterOrEqual));
			}
			else if (kind == Valraria.SharedUtilities.Calculation.TokenType.OP_LESSEQUAL)
			{
				this.instructions.Add(new FormulaProgram.OperationInstruction(FormulaProgram.Opcode.DateLessOrEqual));
			}
			return;
		}
		if (resultType == ReturnType.TYPE_STRING)
		{
			if (kind == Valraria.SharedUtilities.Calculation.TokenType.OP_ADD)
			{
				this.instructions.Add(new FormulaProgram.OperationInstruction(FormulaProgram.Opcode.ConcatenateText));
			}
			else if (kind == Valraria.SharedUtilities.Calculation.TokenType.FUNCT_IF)
			{
				this.instructions.Add(new FormulaProgram.OperationInstruction(FormulaProgram.Opcode.IfText));
			}
			else if (kind == Valraria.SharedUtilities.Calculation.TokenType.FUNCT_MID)
			{
				// A Right child marks the optional extra argument and selects the opcode that pops
				// one more value.
				if (hasRight)
				{
					this.instructions.Add(new FormulaProgram.OperationInstruction(FormulaProgram.Opcode.MidTextWithLength));
				}
				else
				{
					this.instructions.Add(new FormulaProgram.OperationInstruction(FormulaProgram.Opcode.MidText));
				}
			}
			else if (kind == Valraria.SharedUtilities.Calculation.TokenType.FUNCT_SEARCH)
			{
				if (hasRight)
				{
					this.instructions.Add(new FormulaProgram.OperationInstruction(FormulaProgram.Opcode.SearchTextFrom));
				}
				else
				{
					this.instructions.Add(new FormulaProgram.OperationInstruction(FormulaProgram.Opcode.SearchText));
				}
			}
			else if (kind == Valraria.SharedUtilities.Calculation.TokenType.FUNCT_SUBSTITUTE)
			{
				this.instructions.Add(new FormulaProgram.OperationInstruction(FormulaProgram.Opcode.SubstituteText));
			}
			else if (kind == Valraria.SharedUtilities.Calculation.TokenType.FUNCT_LEN)
			{
				this.instructions.Add(new FormulaProgram.OperationInstruction(FormulaProgram.Opcode.TextLength));
			}
			else if (kind == Valraria.SharedUtilities.Calculation.TokenType.FUNCT_VALUE)
			{
				this.instructions.Add(new FormulaProgram.OperationInstruction(FormulaProgram.Opcode.ValueFromText));
			}
			else if (kind == Valraria.SharedUtilities.Calculation.TokenType.FUNCT_UPPERCASE)
			{
				this.instructions.Add(new FormulaProgram.OperationInstruction(FormulaProgram.Opcode.UpperText));
			}
			else if (kind == Valraria.SharedUtilities.Calculation.TokenType.FUNCT_LOWERCASE)
			{
				this.instructions.Add(new FormulaProgram.OperationInstruction(FormulaProgram.Opcode.LowerText));
			}
			else if (kind == Valraria.SharedUtilities.Calculation.TokenType.OP_EQUAL)
			{
				this.instructions.Add(new FormulaProgram.OperationInstruction(FormulaProgram.Opcode.TextEquals));
			}
			else if (kind == Valraria.SharedUtilities.Calculation.TokenType.OP_NOTEQUAL)
			{
				this.instructions.Add(new FormulaProgram.OperationInstruction(FormulaProgram.Opcode.TextNotEquals));
			}
			else if (kind == Valraria.SharedUtilities.Calculation.TokenType.OP_GREATERTHAN)
			{
				this.instructions.Add(new FormulaProgram.OperationInstruction(FormulaProgram.Opcode.TextGreater));
			}
			else if (kind == Valraria.SharedUtilities.Calculation.TokenType.OP_LESSTHAN)
			{
				this.instructions.Add(new FormulaProgram.OperationInstruction(FormulaProgram.Opcode.TextLess));
			}
			else if (kind == Valraria.SharedUtilities.Calculation.TokenType.OP_GREATEREQUAL)
			{
				this.instructions.Add(new FormulaProgram.OperationInstruction(FormulaProgram.Opcode.TextGreaterOrEqual));
			}
			else if (kind == Valraria.SharedUtilities.Calculation.TokenType.OP_LESSEQUAL)
			{
				this.instructions.Add(new FormulaProgram.OperationInstruction(FormulaProgram.Opcode.TextLessOrEqual));
			}
			return;
		}
		// Any other result type emits no operator.
		if (resultType != ReturnType.TYPE_NUMERIC)
		{
			return;
		}
		if (kind == Valraria.SharedUtilities.Calculation.TokenType.OP_ADD)
		{
			// A number plus a date emits AddDaysToDate, which pops the date first because it was
			// pushed last.
			if (node.Next.ResultType == ReturnType.TYPE_DATE)
			{
				this.instructions.Add(new FormulaProgram.OperationInstruction(FormulaProgram.Opcode.AddDaysToDate));
			}
			else
			{
				this.instructions.Add(new FormulaProgram.OperationInstruction(FormulaProgram.Opcode.AddNumbers));
			}
		}
		else if (kind == Valraria.SharedUtilities.Calculation.TokenType.OP_SUBTRACT)
		{
			// Without a Next operand, minus is unary and negates. ROUND, CEILING, FLOOR and TEXT
			// below use the same test to choose their digit-count forms.
			if (noNext)
			{
				this.instructions.Add(new FormulaProgram.OperationInstruction(FormulaProgram.Opcode.NegateNumber));
			}
			else
			{
				this.instructions.Add(new FormulaProgram.OperationInstruction(FormulaProgram.Opcode.SubtractNumbers));
			}
		}
		else if (kind == Valraria.SharedUtilities.Calculation.TokenType.OP_MULTIPLY)
		{
			this.instructions.Add(new FormulaProgram.OperationInstruction(FormulaProgram.Opcode.MultiplyNumbers));
		}
		else if (kind == Valraria.SharedUtilities.Calculation.TokenType.OP_DIVIDE)
		{
			this.instructions.Add(new FormulaProgram.OperationInstruction(FormulaProgram.Opcode.DivideNumbers));
		}
		else if (kind == Valraria.SharedUtilities.Calculation.TokenType.FUNCT_ROUND)
		{
			if (noNext)
			{
				this.instructions.Add(new FormulaProgram.OperationInstruction(FormulaProgram.Opcode.RoundToWhole));
			}
			else
			{
				this.instructions.Add(new FormulaProgram.OperationInstruction(FormulaProgram.Opcode.RoundToDigits));
			}
		}
		else if (kind == Valraria.SharedUtilities.Calculation.TokenType.FUNCT_CEILING)
		{
			if (noNext)
			{
				this.instructions.Add(new FormulaProgram.OperationInstruction(FormulaProgram.Opcode.CeilingToWhole));
			}
			else
			{
				this.instructions.Add(new FormulaProgram.OperationInstruction(FormulaProgram.Opcode.CeilingToDigits));
			}
		}
		else if (kind == Valraria.SharedUtilities.Calculation.TokenType.FUNCT_FLOOR)
		{
			if (noNext)
			{
				this.instructions.Add(new FormulaProgram.OperationInstruction(FormulaProgram.Opcode.FloorToWhole));
			}
			else
			{
				this.instructions.Add(new FormulaProgram.OperationInstruction(FormulaProgram.Opcode.FloorToDigits));
			}
		}
		else if (kind == Valraria.SharedUtilities.Calculation.TokenType.FUNCT_TEXT)
		{
			if (noNext)
			{
				this.instructions.Add(new FormulaProgram.OperationInstruction(FormulaProgram.Opcode.TextFromNumber));
			}
			else
			{
				this.instructions.Add(new FormulaProgram.OperationInstruction(FormulaProgram.Opcode.TextFromNumberFormatted));
			}
		}
		else if (kind == Valraria.SharedUtilities.Calculation.TokenType.FUNCT_DATE)
		{
			// DATE's first part is a number, so it sits in the numeric branch.
			this.instructions.Add(new FormulaProgram.OperationInstruction(FormulaProgram.Opcode.DateFromParts));
		}
		else if (kind == Valraria.SharedUtilities.Calculation.TokenType.FUNCT_IF)
		{
			this.instructions.Add(new FormulaProgram.OperationInstruction(FormulaProgram.Opcode.IfNumber));
		}
		else if (kind == Valraria.SharedUtilities.Calculation.TokenType.OP_EQUAL)
		{
			this.instructions.Add(new FormulaProgram.OperationInstruction(FormulaProgram.Opcode.NumberEquals));
		}
		else if (kind == Valraria.SharedUtilities.Calculation.TokenType.OP_NOTEQUAL)
		{
			this.instructions.Add(new FormulaProgram.OperationInstruction(FormulaProgram.Opcode.NumberNotEquals));
		}
		else if (kind == Valraria.SharedUtilities.Calculation.TokenType.OP_GREATERTHAN)
		{
			this.instructions.Add(new FormulaProgram.OperationInstruction(FormulaProgram.Opcode.NumberGreater));
		}
		else if (kind == Valraria.SharedUtilities.Calculation.TokenType.OP_LESSTHAN)
		{
			this.instructions.Add(new FormulaProgram.OperationInstruction(FormulaProgram.Opcode.NumberLess));
		}
		else if (kind == Valraria.SharedUtilities.Calculation.TokenType.OP_GREATEREQUAL)
		{
			this.instructions.Add(new FormulaProgram.OperationInstruction(FormulaProgram.Opcode.NumberGreaterOrEqual));
		}
		else if (kind == Valraria.SharedUtilities.Calculation.TokenType.OP_LESSEQUAL)
		{
			this.instructions.Add(new FormulaProgram.OperationInstruction(FormulaProgram.Opcode.NumberLessOrEqual));
		}
	}

	/**
	* Creates a new instance by compiling a parsed formula.
	* @param root
	* The root of the parsed formula.
	*/
	public FormulaProgram(ExpressionNode root, TableID tableId)
	{
		this.instructions = new List<FormulaProgram.Instruction>();
		// Compile only appends, so the list must exist before it runs.
		Compile(root);
		this.columnReferences = null;
		this.rangeReferences = null;
		this.rangeIndexMap = null;
		this.PrimaryKey = 0;
		this.SecondaryKey = 0;
		this.TableId = tableId;
	}

	/**
	* Creates a new instance from bytecode representing a compiled formula.
	* @param bytecode
	* The bytecode.
	*/
	public FormulaProgram(string bytecode, uint primaryKey, uint secondaryKey, TableID tableId)
	{
		this.PrimaryKey = primaryKey;
		this.SecondaryKey = secondaryKey;
		this.TableId = tableId;
		this.instructions = new List<FormulaProgram.Instruction>();
		// Empty bytecode yields an empty program, which Evaluate answers with null.
		if (bytecode.Length > 0)
		{
			byte[] data = Convert.FromBase64String(bytecode);
			MemoryStream stream = new MemoryStream(data, false);
			// UTF-8 matches the encoding Serialize writes with, so text constants read back as
			// they were written.
			BinaryReader reader = new BinaryReader(stream, Encoding
				.UTF8);
			// The count is the 16-bit value that Serialize writes first.
			ushort count = (ushort)reader.ReadInt16();
			for (ushort i = 0; i < count; i++)
			{
				// Under UTF-8, ReadChar consumes the single byte OutputBinary wrote for kinds 0 to
				// 2, and each instruction constructor then reads its own payload.
				FormulaProgram.InstructionKind kind = (FormulaProgram.InstructionKind)reader.ReadChar();
				switch (kind)
				{
					case FormulaProgram.InstructionKind.Column:
					{
						this.instructions.Add(new FormulaProgram.ColumnInstruction(reader));
						break;
					}

					case FormulaProgram.InstructionKind.Operator:
					{
						this.instructions.Add(new FormulaProgram.OperationInstruction(reader));
						break;
					}

					case FormulaProgram.InstructionKind.Constant:
					{
						this.instructions.Add(new FormulaProgram.ConstantInstruction(reader));
						break;
					}
				}
			}
		}
		this.columnReferences = null;
		this.rangeReferences = null;
		this.rangeIndexMap = null;
	}

	/**
	* Returns the bytecode of the field expression.
	* @return
	* The bytecode.
	*/
	public string Serialize()
	{
		MemoryStream stream = new MemoryStream();
		// Each instruction writes its own kind byte followed by its payload.
		BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8
			);
		// The count is stored in 16 bits, matching the read in the bytecode constructor.
		writer.Write((ushort)this.instructions.Count);
		foreach (FormulaProgram.Instruction instruction in this.instructions)
		{
			instruction.OutputBinary(writer);
		}
		// GetBuffer can be longer than the data written, so only Length bytes are encoded.
		return Convert.ToBase64String(stream.GetBuffer(), 0, (int)stream.Length, Base64FormattingOptions
			.None);
	}
}
