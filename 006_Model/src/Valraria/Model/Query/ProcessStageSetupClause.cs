/*
 * Query condition on one process-stage-setup field: the operator, the ProcessStageSetupSchema's
 * Code and zero, one, two or many values are handed to the ValueClause base, and GetSchema returns
 * the stored schema.
 */
using System.Collections.Generic;

namespace Valraria.Model.Query
{
    public class ProcessStageSetupClause : ValueClause<IProcessStageSetupObject>
    {
        public ProcessStageSetupSchema Schema { get; protected set; }

        public override MxFieldSchema GetSchema()
        {
            return Schema;
        }

        /// <summary>
        /// Operator-only form; sch must be non-null, since sch.Code is read for the base call
        /// before Schema is set.
        /// </summary>
        public ProcessStageSetupClause(string op, ProcessStageSetupSchema sch) : base(op, sch.Code)
        {
            this.Schema = sch;
        }
        public ProcessStageSetupClause(string op, ProcessStageSetupSchema sch, IProcessStageSetupObject obj) : base(op, sch.Code, obj)
        {
            this.Schema = sch;
        }
        public ProcessStageSetupClause(string op, ProcessStageSetupSchema sch, IProcessStageSetupObject lb, IProcessStageSetupObject ub) : base(op, sch.Code, lb, ub)
        {
            this.Schema = sch;
        }
        public ProcessStageSetupClause(string op, ProcessStageSetupSchema sch, IEnumerable<IProcessStageSetupObject> items) : base(op, sch.Code, items)
        {
            this.Schema = sch;
        }

        public override string ToString()
        {
            // Prints "processstagesetup.", the field ID, then the operator; values are not
            // included.
            return string.Format("processstagesetup.{0} {1}", this.Schema.Code.ID, this.OP);
        }
    }
}
