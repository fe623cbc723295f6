/*
 * Clause on a key field that holds the KeySchema next to the base value clause; the base receives
 * only the schema's Code.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using Valraria.Data.Schema;
using Valraria.Model.Schema;

namespace Valraria.Model.Query
{
    public class MxKeyClause : ValueClause<MxKey>
    {
        #region Construction

        #region Properties

        public KeySchema Schema { get; protected set; }

        public override MxFieldSchema GetSchema() { return Schema; }

        #endregion

        public MxKeyClause(string op, KeySchema sch) 
            : base(op, sch.Code)
        {
            Schema = sch;
        }
        public MxKeyClause(string op, KeySchema sch, MxKey item)
            : base(op, sch.Code, item)
        {
            Schema = sch;
        }
        public MxKeyClause(string op, KeySchema sch, MxKey lb, MxKey ub)
            : base(op, sch.Code, lb, ub)
        {
            Schema = sch;
        }
        public MxKeyClause(string op, KeySchema sch, IEnumerable<MxKey> items)
            : base(op, sch.Code, items)
        {
            Schema = sch;
        }

        #endregion
        
        /// <summary>
        /// Shows a lower..upper range of key values when HasValues holds and a single lower key
        /// when only HasValue holds. With no value it shows just the operator and schema code.
        /// </summary>
        public override string ToString()
        {
            if (HasValue)
            {
                if (HasValues)
                {
                    return string.Format("{0} Schema = \"{1}\" [{2}..{3}]", OP, Schema.Code.ToString(), LowerItem.Value, UpperItem.Value);
                }
                return string.Format("{0} Schema = \"{1}\" [{2}]", OP, Schema.Code.ToString(), LowerItem.Value);
            }
            return string.Format("{0} Schema = \"{1}\"", OP, Schema.Code.ToString());
        }
    }
}
