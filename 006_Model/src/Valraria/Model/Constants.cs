namespace Valraria.Model
{
	/// <summary>
	/// Tokens of the field-code ("scode") syntax and the mutable-key codes. Paths are split on
	/// SCODE_DELIMIT ("a/b/c", "/a/b" for an absolute code); UDF codes are "$(typeId,0)" groups.
	/// </summary>
	internal static class Constants
	{
		public const string SCODE_DELIMIT = "/";

		/// <summary>Prefix of a user-defined field code (UdfDefinitionRecord.TypeId2Code).</summary>
		public const string UDF = "$(";
		/// <summary>Format of the MaxID of a user-defined field, from its type id.</summary>
		public const string UDFMI = "{0}";

		/// <summary>Conditional codes: "$(if ...)/.../$(then ...)", optionally negated.</summary>
		public const string FS_CONDITION = "$(if";
		public const string NOT = "$(not";
		public const string THEN = "$(then";

		/// <summary>Key type and query codes of the mutable (any-entity) key.</summary>
		public const string KAPPA = "Mutable";
		public const string MX = "MX";
		public const string MA = "MA";
		public const string CRX_KEY_NAME = "Name";
		public const string CRX_KEY_FULL_NAME = "FullName";

		/// <summary>Targets a mutable key may feed.</summary>
		public const string XFLW = "Workflow";
		public const string XVCU = "Custom";
	}
}
