namespace QuaneTec.Client.Object
{
	using System;

	/// <summary>
	/// Type of MxEnum: (int)
	/// </summary>
	public class TypeEnum : MxEnum<MxRefIntegerSchema, MxRefInteger>
	{
		/// <summary>
		/// Items are MxRefInteger values, described by the item schema that TypeEnumSchema
		/// supplies.
		/// </summary>
		public TypeEnum(TypeEnumSchema sch)
			: base(sch) { }
	}
}
