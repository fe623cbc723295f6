using System;

namespace Valraria.Model
{
	/// <summary>
	/// Class for tracking numeric codes paired with an ISO code.
	/// </summary>
	/// <remarks>
	/// See IsoEnumSchema for iso based enums to avoid double mapping.
	/// </remarks>
	public abstract class Enum2Schema : MxMultiValueBaseSchema
	{
		private bool singleSelect;
		protected string mtype;

		public override string ValrariaType
		{
			get { return mtype; }
		}

		/// <summary>
		/// Is only a single value permitted?
		/// </summary>
		public bool SingleSelect
		{
			get { return singleSelect; }
			set { singleSelect = value; }
		} // SingleSelect

		public Enum2Schema(string mtype, IAccessContext ctx, FieldCode code)
			: base(ctx, code)
		{
			this.mtype = mtype;
			// Enums are always marked as having options.
			HasOption = true;
			// Starts multi-select, and GetAttributes reports the inverse of SingleSelect as
			// IsMulti.
			SingleSelect = false;

		} // Enum2Schema

		public override void GetAttributes(Attributes attrb)
		{
			attrb.SetValue(AttributeName.IsMulti, !SingleSelect);
		}
	} // class Enum2Schema

	/// <summary>
	/// String based enumeration.
	/// </summary>
	public abstract class StringEnum2Schema : Enum2Schema
	{
		public StringEnum2Schema(IAccessContext ctx, FieldCode code)
			: base(MajorType.Enum2, ctx, code)
		{
		} // StringEnum2Schema

		/// <summary>
		/// Make sure that an object has the correct value type.
		/// Never returns an error.
		/// </summary>
		public override bool Validate(IValue v, ref string msg)
		{
			// Accepts any value, including null, with no type check.
			return true;
		} // Validate

		/// <summary>
		/// We do not have any children.
		/// </summary>
		public override bool TryGetProperty(string fcode, out MxFieldSchema psch)
		{
			// String enums expose no child fields, so every lookup fails.
			psch = null;
			return false;
		} // TryGetProperty

		internal override MxFieldSchema EnsureProperty(string fcode)
		{
			return null;
		}
	} // StringEnum2Schema

	/// <summary>
	/// Numeric based enumeration.
	/// </summary>
	public abstract class MxEnum2SchemaBase : Enum2Schema
	{
		public MxEnum2SchemaBase(string mtype, IAccessContext ctx, FieldCode code)
			: base(mtype, ctx, code)
		{
		} // MxEnum2SchemaBase
	} // MxEnum2SchemaBase
} // namespace
