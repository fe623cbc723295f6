/*
 * Query condition on one process-setup field: the operator, the ProcessSetupSchema's Code and
 * zero, one, two or many values are handed to the ValueClause base, and GetSchema returns the
 * stored schema.
 */
using System.Collections.Generic;

namespace Valraria.Model.Query
{
    public class ProcessSetupClause : ValueClause<IProcessSetupObject>
    {
        public ProcessSetupSchema Schema { get; protected set; }

        public override MxFieldSchema GetSchema()
        {
            return Schema;
        }

        /// <summary>
        /// sch must not be null, because sch.Code is evaluated for the base call before the body
        /// runs.
        /// </summary>
        public ProcessSetupClause(string op, ProcessSetupSchema sch) : base(op, sch.Code)
        {
            this.Schema = sch;
        }
        public ProcessSetupClause(string op, ProcessSetupSchema sch, IProcessSetupObject obj) : base(op, sch.Code, obj)
        {
            this.Schema = sch;
        }
        public ProcessSetupClause(string op, ProcessSetupSchema sch, IProcessSetupObject lb, IProcessSetupObject ub) : base(op, sch.Code, lb, ub)
        {
            this.Schema = sch;
        }
        public ProcessSetupClause(string op, ProcessSetupSchema sch, IEnumerable<IProcessSetupObject> items) : base(op, sch.Code, items)
        {
            this.Schema = sch;
        }

        public override string ToString()
        {
            // Prints "processsetup.", the field ID, then the operator; values are not included.
            return string.Format("processsetup.{0} {1}", this.Schema.Code.ID, this.OP);
        }
    }
}
