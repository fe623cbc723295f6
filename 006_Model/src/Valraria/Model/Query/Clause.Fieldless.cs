/*
 * Clause carrying an operator and one typed value, with no field schema.
 */
using System.Web;

namespace Valraria.Model.Query
{
    public class FieldlessClause<T> : Clause
    {
        #region Properties
        public T Value { get; set; }
        #endregion
        #region Construction

        public FieldlessClause(string op, T v) : base(op)
        {
            Value = v;
        }

        #endregion
    }
}
