/*
 * Defines the literal operand, a number or a text, and its binary form: a kind byte, a type byte,
 * then either an eight-byte double or a 16-bit character count followed by the characters.
 * Evaluate pushes whichever value matches the type.
 */
using System.IO;
using System.Text;

internal partial class FormulaProgram
{
	/**
	* Represents a constant operand.
	*/
	private class ConstantInstruction : FormulaProgram.Instruction
	{
		/**
		* Kind
		*/
		public FormulaProgram.ConstantType ValueType;

		/**
		* Numeric value
		*/
		public double NumberValue;

		/**
		* Text value
		*/
		public string TextValue;

		public ConstantInstruction(FormulaProgram.ConstantType valueType, double numberValue, string textValue)
		{
			this.Kind = FormulaProgram.InstructionKind.Constant;
			this.ValueType = valueType;
			this.NumberValue = numberValue;
			this.TextValue = textValue;
		}

		public ConstantInstruction(BinaryReader reader)
		{
			this.Kind = FormulaProgram.InstructionKind.Constant;
			this.ValueType = (FormulaProgram.ConstantType)reader.ReadByte();
			// Any other type byte reads no payload, which leaves both values at their defaults.
			if (this.ValueType == FormulaProgram.ConstantType.Number)
			{
				this.NumberValue = reader.ReadDouble();
			}
			else if (this.ValueType == FormulaProgram.ConstantType.Text)
			{
				ushort length = reader.ReadUInt16();
				StringBuilder builder = new StringBuilder(length);
				// The characters are read with the reader's UTF-8 encoding, matching how they were
				// written.
				builder.Append(reader.ReadChars(length));
				this.TextValue = builder.ToString();
			}
		}

		public override void OutputBinary(BinaryWriter writer)
		{
			writer.Write((byte)this.Kind);
			writer.Write((byte)this.ValueType);
			if (this.ValueType == FormulaProgram.ConstantType.Number)
			{
				writer.Write(this.NumberValue);
			}
			else if (this.ValueType == FormulaProgram.ConstantType.Text)
			{
				// Text longer than 65535 UTF-16 units is cut to that length, because the count is
				// stored in 16 bits.
				int length = this.TextValue.Length;
				if (length > 65535)
				{
					length = 65535;
				}
				writer.Write((ushort)length);
				for (int i = 0; i < length; i++)
				{
					// A surrogate pair is written in one call so the UTF-8 encoder sees both
					// halves together, and the loop then skips the low half.
					if (char.IsHighSurrogate(this.TextValue[i]) && i + 1 < length && char.IsLowSurrogate(this.TextValue[i + 1]))
					{
						writer.Write(this.TextValue.ToCharArray(i, 2));
						i++;
					}
					else
					{
						writer.Write(this.TextValue[i]);
					}
				}
			}
		}
	}

	private enum ConstantType : int { Number = 0, Text = 1 }
}
