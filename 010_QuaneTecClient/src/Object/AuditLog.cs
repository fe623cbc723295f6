namespace QuaneTec.Client.Object
{
	using System;

	/// <summary>
	/// Object constructed as a result of a AuditLog request.
	/// </summary>
	public class AuditLog : MxEntity<AuditLogSchema>
	{
		public AuditLog(AuditLogSchema sch)
			: base(sch, null) { }

		/// <summary>
		/// Audit log entries have no identifying text, so the result is only "(...)" or "NoValue".
		/// </summary>
		public override string ToString()
		{
			string str;
			if (HasValue)
			{
				str = "(...)";
			}
			else
			{
				str = "NoValue";
			}
			return str;
		}
	}
}
