/*
 * Query condition on one case field: the operator, the CaseSchema's Code and zero, one, two or
 * many case values go to the ValueClause base, and GetSchema returns the stored schema.
 */
using System.Collections.Generic;

namespace Valraria.Model.Query
{
    public class CaseClause : ValueClause<ICaseObject>
    {
        public CaseSchema Schema { get; protected set; }

        public override MxFieldSchema GetSchema()
        {
            return Schema;
        }

        public CaseClause(string op, CaseSchema sch) : base(op, sch.Code)
        {
            this.Schema = sch;
        }
        public CaseClause(string op, CaseSchema sch, ICaseObject obj) : base(op, sch.Code, obj)
        {
            this.Schema = sch;
        }
        public CaseClause(string op, CaseSchema sch, ICaseObject lb, ICaseObject ub) : base(op, sch.Code, lb, ub)
        {
            this.Schema = sch;
        }
        public CaseClause(string op, CaseSchema sch, IEnumerable<ICaseObject> items) : base(op, sch.Code, items)
        {
            this.Schema = sch;
        }

        /// <summary>
        /// Values are left out; for OP "in" the text begins "in on case.".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} on case.{1}", this.OP, this.Schema.Code.ToString());
        }
    }

}
