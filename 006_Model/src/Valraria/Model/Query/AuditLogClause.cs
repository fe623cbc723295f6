/*
 * Query condition on one audit-log field: the operator, the AuditLogSchema's Code and zero, one,
 * two or many audit-log values go to the ValueClause base, and the schema is kept for GetSchema.
 */
using System.Collections.Generic;

namespace Valraria.Model.Query
{
    public class AuditLogClause : ValueClause<IAuditLogObject>
    {
        public AuditLogSchema Schema { get; protected set; }

        public override MxFieldSchema GetSchema()
        {
            return Schema;
        }

        /// <summary>
        /// sch must not be null, because sch.Code is read while the base constructor's arguments
        /// are evaluated, before Schema is assigned.
        /// </summary>
        public AuditLogClause(string op, AuditLogSchema sch) : base(op, sch.Code)
        {
            this.Schema = sch;
        }
        public AuditLogClause(string op, AuditLogSchema sch, IAuditLogObject obj) : base(op, sch.Code, obj)
        {
            this.Schema = sch;
        }
        public AuditLogClause(string op, AuditLogSchema sch, IAuditLogObject lb, IAuditLogObject ub) : base(op, sch.Code, lb, ub)
        {
            this.Schema = sch;
        }
        public AuditLogClause(string op, AuditLogSchema sch, IEnumerable<IAuditLogObject> items) : base(op, sch.Code, items)
        {
            this.Schema = sch;
        }

        public override string ToString()
        {
            return string.Format("{0} on auditLog.{1}", this.OP, this.Schema.Code.ToString());
        }
    }
}
