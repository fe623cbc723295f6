/*
 * Defines the operand that names a field, either one column of the record or a range field, by two
 * unsigned offsets. Compile builds it, the bytecode constructor rebuilds it, and SplitReferences
 * later gives it the slot number that Evaluate reads its value from.
 */
using System.IO;

internal partial class FormulaProgram
{
	/**
	* Represents a reference to a field operand.
	*/
	public class ColumnInstruction : FormulaProgram.Instruction
	{
		/**
		* Kind
		*/
		public FormulaProgram.ColumnKind ColumnKind;

		/// <summary>
		/// Holds the TableId for single-column kinds or the Major part for range kinds, depending
		/// on the kind Compile chose.
		/// </summary>
		public uint FirstOffset;

		public uint SecondOffset;

		/**
		* Index, used at runtime
		*/
		public int SlotIndex;

		public ColumnInstruction(FormulaProgram.ColumnKind columnKind, uint firstOffset, uint secondOffset)
		{
			this.Kind = FormulaProgram.InstructionKind.Column;
			this.ColumnKind = columnKind;
			this.FirstOffset = firstOffset;
			this.SecondOffset = secondOffset;
		}

		/// <summary>
		/// The caller has already read the kind byte, so this reads the remaining nine bytes in the
		/// order OutputBinary writes them.
		/// </summary>
		public ColumnInstruction(BinaryReader reader)
		{
			this.Kind = FormulaProgram.InstructionKind.Column;
			this.ColumnKind = (FormulaProgram.ColumnKind)reader.ReadByte();
			this.FirstOffset = reader.ReadUInt32();
			this.SecondOffset = reader.ReadUInt32();
		}

		public override void OutputBinary(BinaryWriter writer)
		{
			writer.Write((byte)this.Kind);
			writer.Write((byte)this.ColumnKind);
			writer.Write(this.FirstOffset);
			writer.Write(this.SecondOffset);
		}

		/// <summary>
		/// Single-column kinds get a looked-up prefix, then both offsets are joined by the same
		/// separator that MapRangeIndexes uses for range keys.
		/// </summary>
		public string GetKeyText()
		{
			string text = string.Empty;
			if (this.ColumnKind == FormulaProgram.ColumnKind.TextColumn || this.ColumnKind == FormulaProgram.ColumnKind.DateColumn || this.ColumnKind == FormulaProgram.ColumnKind.NumericColumn)
			{
				text = ResourceStringDecoder.LookupString(26717);
			}
			text = text + this.FirstOffset.ToString() + ResourceStringDecoder.LookupString(25424) + this.SecondOffset.ToString();
			return text;
		}
	}

	public enum ColumnKind : int { NumericColumn = 0, NumericRange = 1, TextColumn = 2, TextRange = 3, DateColumn = 4, DateRange = 5,
		// Names the callers use: REF_* are the record's own columns, FIELD_* (Text, Numeric) the UDF detail ranges.
		REF_NUMERIC = NumericColumn, REF_CHAR = TextColumn, REF_DATE = DateColumn,
		FIELD_NUMERIC = NumericRange, FIELD_CHAR = TextRange, FIELD_DATE = DateRange, Numeric = NumericRange, Text = TextRange }
}
