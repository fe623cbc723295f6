/*
 * Defines the operator instruction, which holds one opcode. Its binary form is the kind byte
 * followed by the opcode byte, and the reading constructor expects the kind byte to be already
 * consumed.
 */
using System.IO;

internal partial class FormulaProgram
{
	/**
	* Represents an operator.
	*/
	private class OperationInstruction : FormulaProgram.Instruction
	{
		/**
		* Operation
		*/
		public FormulaProgram.Opcode OperationCode;

		public OperationInstruction(FormulaProgram.Opcode operationCode)
		{
			this.Kind = FormulaProgram.InstructionKind.Operator;
			this.OperationCode = operationCode;
		}

		public OperationInstruction(BinaryReader reader)
		{
			this.Kind = FormulaProgram.InstructionKind.Operator;
			this.OperationCode = (FormulaProgram.Opcode)reader.ReadByte();
		}

		public override void OutputBinary(BinaryWriter writer)
		{
			writer.Write((byte)this.Kind);
			writer.Write((byte)this.OperationCode);
		}
	}
}
