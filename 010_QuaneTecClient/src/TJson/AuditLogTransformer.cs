/*
 * Converts audit-log objects to and from JSON with "Key" as the default property. AuditLogKey
 * fields get a dedicated key transformer, other fields get the base choice, and clauses get an
 * audit-log clause transformer.
 */
using QuaneTec.Client.Object;
using Newtonsoft.Json.Linq;

namespace QuaneTec.Client.TJson
{
 public class AuditLogTransformer : MxEntityTransformer<AuditLogSchema, AuditLog>
 {
  public AuditLogTransformer(AuditLogSchema schema) : base(schema, "Key")
  { }

  public override MxTransformer GetTransformer(string scode, MxObject fld)
  {
   if (fld is AuditLogKey)
    return new AuditLogKeyTransformer();
   else
    return base.GetTransformer(scode, fld);
  }

  public override ClauseTransformer CreateClauseTransformer()
  {
   return new AuditLogClauseTransformer(Schema);
  }
 }
}
