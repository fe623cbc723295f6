/*
 * Field clause over MxInteger values, with an optional OrNull flag.
 */
using System;
using QuaneTec.Client.Object;

namespace QuaneTec.Client.Query
{
    public class MxIntegerClause : MxFieldClause<MxInteger>
    {
        #region Additional properties

        protected bool? _OrNull;
        /// <summary>
        /// False until OrNull is set; reading OrNull before that throws, because the getter reads
        /// Nullable.Value.
        /// </summary>
        public Boolean HasAttributes { get { return _OrNull != null; } }

        public Boolean OrNull
        {
            get { return _OrNull.Value; }
            set { _OrNull = value; }
        }

        #endregion
        public MxIntegerClause(string fcode, string op) : base(fcode, op)
        {
        }

        #region Add Items

        public MxIntegerClause(string fcode, string op, params object[] values) : base(fcode, op, values)
        {
        }

        /// <summary>
        /// A null item becomes an empty MxInteger and a boxed int becomes a valued one; anything
        /// else, such as a long, goes to the base.
        /// </summary>
        public override bool AddItem(object o)
        {
            if (o == null) return Add(new MxInteger());
            if (o is int) return Add(new MxInteger((int)o));
            return base.AddItem(o);
        }

        #endregion

    }
}
