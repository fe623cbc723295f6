/*
 * Key for audit log entries; both constructors pass EntityType.AuditLog to the base.
 */
namespace Valraria.Model
{
  public class AuditLogKey : MxKeyBase
  {
    internal AuditLogKey() : base(EntityType.AuditLog)
    {
    }

    public AuditLogKey(KeySchema schema)
      : base(schema, EntityType.AuditLog)
    {
    }
  }
}
