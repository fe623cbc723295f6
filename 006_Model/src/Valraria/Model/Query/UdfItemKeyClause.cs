/*
 * Query condition whose values are bare UdfItemKey keys: the operator, the KeySchema's Code and
 * the keys go to the ValueClause base, and GetSchema returns the stored KeySchema.
 */
using System.Collections.Generic;

namespace Valraria.Model.Query
{
    public class UdfItemKeyClause : ValueClause<UdfItemKey>
    {
        public KeySchema Schema { get; protected set; }


        public override MxFieldSchema GetSchema()
        {
            return Schema;
        }

        public UdfItemKeyClause(string op, KeySchema sch) : base(op, sch.Code)
        {
            this.Schema = sch;
        }
        public UdfItemKeyClause(string op, KeySchema sch, UdfItemKey item) : base(op, sch.Code, item)
        {
            this.Schema = sch;
        }
        public UdfItemKeyClause(string op, KeySchema sch, UdfItemKey lb, UdfItemKey up) : base(op, sch.Code, lb, up)
        {
            this.Schema = sch;
        }
        public UdfItemKeyClause(string op, KeySchema sch, IEnumerable<UdfItemKey> items) : base(op, sch.Code, items)
        {
            this.Schema = sch;
        }
        /// <summary>
        /// As in UdfItemClause, one or two keys bind to the non-params constructors, so this form
        /// is reached with three or more keys or an array.
        /// </summary>
        public UdfItemKeyClause(string op, KeySchema sch, params UdfItemKey[] items) : base(op, sch.Code, items)
        {
            this.Schema = sch;
        }
    }
}
