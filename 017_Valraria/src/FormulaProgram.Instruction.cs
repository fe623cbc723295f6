using System.IO;

internal partial class FormulaProgram
{
	/// <summary>
	/// The numeric values are written to the stored bytecode as the first byte of each instruction,
	/// so they must not change.
	/// </summary>
	public enum InstructionKind { Constant = 0, Operator = 1, Column = 2 };

	/**
	* Represents a bytecode instruction. The instruction has a kind
	* that describes its contents.
	*
	*/
	public abstract class Instruction
	{
		public FormulaProgram.InstructionKind Kind;

		protected Instruction()
		{
		}

		/// <summary>
		/// Writes the kind byte first and then the instruction's own fields, in the order its
		/// reading constructor expects.
		/// </summary>
		public abstract void OutputBinary ( System .IO.BinaryWriter writer );
	}
}
