/*
 * Field clause over MxNumeric values.
 */
using System;
using QuaneTec.Client.Object;

namespace QuaneTec.Client.Query
{
    public class MxNumericClause : MxFieldClause<MxNumeric>
    {
        public MxNumericClause(string fcode, string op) : base(fcode, op)
        {
        }

        public MxNumericClause(string fcode, string op, params object[] values) : base(fcode, op, values)
        {
        }

        #region Add Items

        /// <summary>
        /// Null adds an empty MxNumeric and a boxed Double adds a valued one; a boxed int is not a
        /// Double, so it falls to the base.
        /// </summary>
        public override bool AddItem(object o)
        {
            if (o == null) return Add(new MxNumeric());
            if (o is Double) return Add(new MxNumeric((Double)o));
            return base.AddItem(o);
        }

        #endregion
    }
}
