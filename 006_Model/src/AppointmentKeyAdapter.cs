/// <summary>
/// Wraps an audit log entry as an appointment key built from its key id and key number.
/// </summary>
internal class AppointmentKeyAdapter : Valraria.Model.AppointmentKey
{

    public AppointmentKeyAdapter(AuditLogEntry entry)
    {
        Assign(entry.KeyId, entry.KeyNumber);
    }

}
