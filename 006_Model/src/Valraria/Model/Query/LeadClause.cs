/*
 * Query condition on one lead field: the operator, the LeadSchema's Code and zero, one, two or
 * many lead values go to the ValueClause base, and GetSchema returns the stored schema.
 */
using System.Collections.Generic;

namespace Valraria.Model.Query
{
    public class LeadClause : ValueClause<ILeadObject>
    {
        public LeadSchema Schema { get; protected set; }

        public override MxFieldSchema GetSchema()
        {
            return Schema;
        }

        public LeadClause(string op, LeadSchema sch) : base(op, sch.Code)
        {
            this.Schema = sch;
        }
        public LeadClause(string op, LeadSchema sch, ILeadObject obj) : base(op, sch.Code, obj)
        {
            this.Schema = sch;
        }
        public LeadClause(string op, LeadSchema sch, ILeadObject lb, ILeadObject ub) : base(op, sch.Code, lb, ub)
        {
            this.Schema = sch;
        }
        public LeadClause(string op, LeadSchema sch, IEnumerable<ILeadObject> items) : base(op, sch.Code, items)
        {
            this.Schema = sch;
        }

        /// <summary>
        /// Unlike the "on X." clauses, this prints the field ID before the operator ("lead.", the
        /// ID, a space, then OP) and shows no values.
        /// </summary>
        public override string ToString()
        {
            return string.Format("lead.{0} {1}", this.Schema.Code.ID, this.OP);
        }
    }
}
