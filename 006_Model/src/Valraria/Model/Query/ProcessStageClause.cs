/*
 * Query condition on one process-stage field: the operator, the ProcessStageSchema's Code and
 * zero, one, two or many values are handed to the ValueClause base, and GetSchema returns the
 * stored schema.
 */
using System.Collections.Generic;

namespace Valraria.Model.Query
{
    public class ProcessStageClause : ValueClause<IProcessStageObject>
    {
        public ProcessStageSchema Schema { get; protected set; }

        public override MxFieldSchema GetSchema()
        {
            return Schema;
        }

        public ProcessStageClause(string op, ProcessStageSchema sch) : base(op, sch.Code)
        {
            this.Schema = sch;
        }
        public ProcessStageClause(string op, ProcessStageSchema sch, IProcessStageObject obj) : base(op, sch.Code, obj)
        {
            this.Schema = sch;
        }
        /// <summary>
        /// lb and ub go to the base as the lower and upper bound of the clause.
        /// </summary>
        public ProcessStageClause(string op, ProcessStageSchema sch, IProcessStageObject lb, IProcessStageObject ub) : base(op, sch.Code, lb, ub)
        {
            this.Schema = sch;
        }
        public ProcessStageClause(string op, ProcessStageSchema sch, IEnumerable<IProcessStageObject> items) : base(op, sch.Code, items)
        {
            this.Schema = sch;
        }

        public override string ToString()
        {
            // Prints "processstage.", the field ID, then the operator; values are not included.
            return string.Format("processstage.{0} {1}", this.Schema.Code.ID, this.OP);
        }
    }
}
