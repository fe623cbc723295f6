/*
 * Turns an audit log entry's key id and number into an AbEntryKey.
 */
using Valraria.Model;

class AuditLogKey2 : AbEntryKey
{
	public AuditLogKey2(AuditLogEntry c)
	{
		Assign(c.KeyId, c.KeyNumber);
	}
}
