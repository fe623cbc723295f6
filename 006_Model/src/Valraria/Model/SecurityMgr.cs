namespace Valraria.Model
{
	/// <summary>
	/// The property codes of a security status (SecStatusSchema registers its four rights under these
	/// string-table keys: create, then read, update and delete).
	/// </summary>
	public static class SecurityMgr
	{
		public static readonly string SecPropertyCreate = StringTable.GetString(26087);
		public static readonly string SecPropertyRead = StringTable.GetString(26089);
		public static readonly string SecPropertyUpdate = StringTable.GetString(26097);
		public static readonly string SecPropertyDelete = StringTable.GetString(26107);

		/// <summary>Code of the metadata schema of a security status.</summary>
		public const string ObjectTypeSecStatus = "SecStatus";
	}

	/// <summary>Separator and lower-case right names that the security fields match scope codes with.</summary>
	internal static class SecScopeText
	{
		public const string comma = ",";
		public const string read = "read";
		public const string update = "update";
		public const string delete = "delete";
	}

	/// <summary>Marks a literal as text the model writes as it stands (_T returns its argument).</summary>
	internal static class M
	{
		public static string _T(string text)
		{
			return text;
		}
	}
}
