/*
 * Query condition on one address field: it pairs an operator with an AddressSchema and zero, one,
 * two or many address values. The operator, the schema's Code and the values are handed to the
 * generic ValueClause base.
 */
using System.Collections.Generic;

namespace Valraria.Model.Query
{
    public class AddressClause : ValueClause<IAddressObject>
    {
        public AddressSchema Schema { get; protected set; }

        public override MxFieldSchema GetSchema()
        {
            return Schema;
        }

        public AddressClause(string op, AddressSchema sch) : base(op, sch.Code)
        {
            this.Schema = sch;
        }
        public AddressClause(string op, AddressSchema sch, IAddressObject obj) : base(op, sch.Code, obj)
        {
            this.Schema = sch;
        }
        public AddressClause(string op, AddressSchema sch, IAddressObject lb, IAddressObject ub) : base(op, sch.Code, lb, ub)
        {
            this.Schema = sch;
        }
        public AddressClause(string op, AddressSchema sch, IEnumerable<IAddressObject> items) : base(op, sch.Code, items)
        {
            this.Schema = sch;
        }

        /// <summary>
        /// Prints only the operator and field code, never the values; for OP "=" the text begins "=
        /// on address.".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} on address.{1}", this.OP, this.Schema.Code.ToString());
        }
    }
}
