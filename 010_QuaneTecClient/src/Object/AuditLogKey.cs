namespace QuaneTec.Client.Object
{
	using System;

	/// <summary>
	/// Represents the unique key of audit log entries.
	/// </summary>
	public class AuditLogKey : MxKey
	{
		public AuditLogKey()
			: base() { }

		/// <summary>
		/// Parse value and get key information.
		/// </summary>
		/// <param name="value">value</param>
		/// <returns>Key information.</returns>
		public override bool TryParse(string value)
		{
			// Null or empty is rejected and leaves Value unchanged. Any other string is stored as
			// it stands, with no unpacking or check.
			if (!string.IsNullOrEmpty(value))
			{
				Value = value;
				return true;
			}
			else
			{
				return false;
			}
		}
	}
}
