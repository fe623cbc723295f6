/*
 * Field clause over MxString values, with accessors for a single value, all values, a range's
 * bounds and an optional OrNull flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaneTec.Client.Object;

namespace QuaneTec.Client.Query
{
    public class MxStringClause : MxFieldClause<MxString>
    {
        /// <summary>
        /// Value and LowerBound both read the first item and UpperBound reads the second, so for a
        /// range the first item is the lower bound.
        /// </summary>
        public string Value { get { return Items[0].Value;} }

        /// <summary>
        /// Yields each item's Value in item order.
        /// </summary>
        public IEnumerable<string> Values { get { return from x in Items select x.Value; } }

        public string LowerBound { get { return Items[0].Value; } }
        public string UpperBound { get { return Items[1].Value; } }

        #region Additional properties

        protected bool? _OrNull;
        /// <summary>
        /// Reading OrNull before setting it throws, so check HasAttributes first.
        /// </summary>
        public Boolean HasAttributes { get { return _OrNull != null; } }

        public Boolean OrNull
        {
            get { return _OrNull.Value; }
            set { _OrNull = value; }
        }
        #endregion
        public MxStringClause(string fcode, string op) : base(fcode, op)
        {
        }

        public MxStringClause(string scode, string op, params object[] values) : base(scode, op, values)
        {
        }

        #region Add Items

        /// <summary>
        /// Null becomes an empty MxString and a string becomes a valued one; other types go to the
        /// base.
        /// </summary>
        public override bool AddItem(object o)
        {
            if (o == null) return Add(new MxString());
            if (o is string) return Add(new MxString((string)o));
            return base.AddItem(o);
        }

        #endregion
    }
}
