/*
 * Builds typed query clauses for fields of a multi-value schema and checks them against objects.
 * Builder looks each field code up in its schema, lets ClauseFactory pick a clause class from the
 * field's schema type, and feeds every value through that clause's AddItem, which turns raw values
 * into the matching Mx value type. Logical clauses group other clauses. Evaluator walks a clause
 * tree against one object: value clauses are resolved to a property and passed to a handler, and
 * logical clauses recurse with short-circuiting and optional negation. Only string clauses get a
 * handler here, so other value clauses evaluate to false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaneTec.Client;
using QuaneTec.Client.Object;
using System.Text.RegularExpressions;
using QuaneTec.Client.GeneratedClient;
using System.Collections;
using QuaneTec.Client.Object.Annotations.Views;
using QuaneTec.Client.Object.Impl;


namespace QuaneTec.Client.Query
{
    #region ClauseFactory

    public static class ClauseFactory
    {
        /// <summary>
        /// The type tests run in order and the first match wins. String lists and string enums
        /// share the string clause, and uid-key enums share the uid-key clause. Any other schema
        /// yields null, which Builder.Operator turns into an exception.
        /// </summary>
        public static Clause Create(MxSchema sch, string fcode, string op)
        {
            Clause c;
            if (sch is MxStringSchema)
            { c = new MxStringClause(fcode, op); }
            else if (sch is MxUidKeySchema || sch is MxUidObjectSchema)
            { c = new MxUidKeyClause(fcode, op); }
            else if (sch is MxBooleanSchema)
            { c = new MxBooleanClause(fcode, op); }
            else if (sch is MxInt32KeySchema)
            { c = new MxInt32KeyClause(fcode, op); }
            else if (sch is MxDateTimeSchema)
            { c = new MxDateTimeClause(fcode, op); }
            else if (sch is MxIntegerSchema)
            { c = new MxIntegerClause(fcode, op); }
            else if (sch is MxNumericSchema)
            { c = new MxNumericClause(fcode, op); }
            else if (sch is MxListSchema<string>)
            { c = new MxStringClause(fcode, op); }
            else if (sch is MxStringEnumSchema)
            { c = new MxStringClause(fcode, op); }
            else if (sch is MxUidKeyEnumSchema)
            { c = new MxUidKeyClause(fcode, op); }
            else if (sch is MxEntityKeySchema)
            { c = new MxEntityKeyClause(fcode, op); }
            else if (sch is MxEntityInt32KeySchema)
            { c = new MxEntityInt32KeyClause(fcode, op); }
            else { c = null; }

            return c;
        }



    }

    #endregion ClauseFactory

    #region MxValueClause

    public class MxBooleanClause : MxFieldClause<MxBoolean>
    {
        public MxBooleanClause(string fcode, string op)
            : base(fcode, op) { }

        public MxBooleanClause(string fcode, string op, params object[] values)
            : base(fcode, op, values) { }

        #region AddItem

        /// <summary>
        /// A null value becomes an empty MxBoolean and a CLR bool is wrapped. Anything else falls
        /// to the base, which accepts only an existing MxBoolean and throws otherwise.
        /// </summary>
        public override bool AddItem(object o)
        {
            if (o == null) { return this.Add(new MxBoolean()); }

            if (o is Boolean)
            {
                return this.Add(new MxBoolean((bool)o));
            }

            return base.AddItem(o);
        }

        #endregion AddItem

    }

    public class MxDateTimeClause : MxFieldClause<MxDateTime>
    {
        /// <summary>
        /// Null means the flag was never set, which HasAttributes reports; reading OrNull while it
        /// is null throws InvalidOperationException from Nullable.Value.
        /// </summary>
        protected bool? _OrNull;

        /// <summary>
        /// Value and LowerBound both read the first item and UpperBound reads the second, so a
        /// range clause expects its items in the order [lower, upper]. With no values added, Items
        /// is still null and these getters throw.
        /// </summary>
        public DateTime Value
        {
            get { return this.Items[0].Value; }
        }
        public DateTime LowerBound
        {
            get { return this.Items[0].Value; }
        }
        public DateTime UpperBound
        {
            get { return this.Items[1].Value; }
        }
        public IEnumerable<DateTime> Values
        {
            get { return this.Items.Select(x => x.Value); }
        }

        #region Attrs

        public bool HasAttributes
        {
            get { return _OrNull.HasValue; }
        }
        public bool OrNull
        {
            get { return _OrNull.Value; }
            set { _OrNull = value; }
        }

        #endregion Attrs

        public MxDateTimeClause(string fcode, string op)
            : base(fcode, op) { }

        public MxDateTimeClause(string fcode, string op, params object[] values)
            : base(fcode, op, values) { }


        #region AddItem

        public override bool AddItem(object o)
        {
            if (o == null) { return this.Add(new MxDateTime()); }

            if (o is DateTime)
            {
                // Hands the DateTime to MxDateTime together with two true flags.
                return this.Add(new MxDateTime((DateTime)o, true, true));
            }

            return base.AddItem(o);
        }

        #endregion AddItem

    }

    /// <summary>
    /// Items is created lazily by Add, so it stays null until the first value arrives; Count,
    /// GetEnumerator and ToString all treat null as empty.
    /// </summary>
    public abstract class MxFieldClause<T> : MxValueClause
        where T : MxObject
    {
        public List<T> Items { get; protected set; }

        #region Attrs

        public override int Count
        {
            get
            {
                if (Items == null) { return 0; }
                return Items.Count;
            }
        }

        #endregion Attrs

        public MxFieldClause(string fcode, string op)
            : base(fcode, op) { }

        /// <summary>
        /// Each value passes through the virtual AddItem, so a subclass's conversions apply even
        /// though its constructor body has not run yet. Passing a bare null as the params argument
        /// makes values null, which adds one empty value through AddItem(null).
        /// </summary>
        public MxFieldClause(string fcode, string op, params object[] values)
            : base(fcode, op)
        {
            if (values != null)
            {
                foreach (object o in values)
                {
                    this.AddItem(o);
                }
            }
            else
            {
                this.AddItem(null);
            }
        }

        /// <summary>
        /// Always returns true and keeps duplicates, so IN with the same value twice stores it
        /// twice.
        /// </summary>
        public bool Add(T o)
        {
            if (Items == null) { this.Items = new List<T>(); }
            Items.Add(o);
            return true;
        }

        /// <summary>
        /// This is the fallback for subclasses: only an instance of T, or of a type derived from
        /// it, is accepted. Null and every other type throw NotSupportedException, although the
        /// subclasses here handle null before reaching this point.
        /// </summary>
        public override bool AddItem(object o)
        {
            T t = o as T;
            if (t == null) { throw new NotSupportedException("Unsupported value type."); }
            return this.Add(t);
        }

        #region Remaining

        #region IEnumerable

        public override IEnumerator<MxObject> GetEnumerator()
        {
            if (Items == null) { return Enumerable.Empty<MxObject>().GetEnumerator(); }
            return Items.Cast<MxObject>().GetEnumerator();
        }

        #endregion IEnumerable

        #region ToString

        /// <summary>
        /// Prints at most the first two items. For example, three items give "Name $IN [a, b,
        /// ...Count=3]".
        /// </summary>
        public override string ToString()
        {
            string rs;
            switch (this.Count)
            {
                case 0:
                    rs = string.Format("{0} {1} NoValue", this.FCode, this.OP);
                    break;
                case 1:
                    rs = string.Format("{0} {1} {2}", this.FCode, this.OP, Items[0].ToString());
                    break;
                case 2:
                    rs = string.Format("{0} {1} [{2}, {3}]", this.FCode, this.OP, Items[0].ToString(), Items[1].ToString());
                    break;
                default:
                    rs = string.Format("{0} {1} [{2}, {3}, ...Count={4}]", this.FCode, this.OP, Items[0].ToString(), Items[1].ToString(), this.Count);
                    break;
            }
            return rs;
        }

        #endregion ToString

        #endregion Remaining
    }

    /// <summary>
    /// Adds no AddItem override, so the values given must already be MxEntityKey instances. The
    /// OrNull flag behaves as in MxDateTimeClause.
    /// </summary>
    public class MxEntityKeyClause : MxKeyClause<MxEntityKey>
    {
        protected bool? _OrNull;

        #region Attrs

        public bool HasAttributes
        {
            get { return _OrNull.HasValue; }
        }
        public bool OrNull
        {
            get { return _OrNull.Value; }
            set { _OrNull = value; }
        }

        #endregion Attrs

        public MxEntityKeyClause(string fcode, string op)
            : base(fcode, op) { }

        public MxEntityKeyClause(string fcode, string op, params object[] values)
            : base(fcode, op, values) { }
    }

    /// <summary>
    /// Without an AddItem override, only MxEntityInt32Key values are accepted; anything else throws
    /// in the base.
    /// </summary>
    public class MxEntityInt32KeyClause : MxFieldClause<MxEntityInt32Key>
    {
        protected bool? _OrNull;

        #region Attrs

        public bool HasAttributes
        {
            get { return _OrNull.HasValue; }
        }
        public bool OrNull
        {
            get { return _OrNull.Value; }
            set { _OrNull = value; }
        }

        #endregion Attrs

        public MxEntityInt32KeyClause(string fcode, string op)
            : base(fcode, op) { }

        public MxEntityInt32KeyClause(string fcode, string op, params object[] values)
            : base(fcode, op, values) { }
    }


    /// <summary>
    /// Like the entity variant, it accepts only ready-made MxInt32Key values.
    /// </summary>
    public class MxInt32KeyClause : MxFieldClause<MxInt32Key>
    {
        protected bool? _OrNull;

        #region Attrs

        public bool HasAttributes
        {
            get { return _OrNull.HasValue; }
        }
        public bool OrNull
        {
            get { return _OrNull.Value; }
            set { _OrNull = value; }
        }

        #endregion Attrs

        public MxInt32KeyClause(string fcode, string op)
            : base(fcode, op) { }

        public MxInt32KeyClause(string fcode, string op, params object[] values)
            : base(fcode, op, values) { }
    }

    public class MxLongClause : MxFieldClause<MxLong>
    {
        protected bool? _OrNull;

        #region Attrs

        public bool HasAttributes
        {
            get { return _OrNull.HasValue; }
        }
        public bool OrNull
        {
            get { return _OrNull.Value; }
            set { _OrNull = value; }
        }

        #endregion Attrs

        public MxLongClause(string fcode, string op)
            : base(fcode, op) { }

        public MxLongClause(string fcode, string op, params object[] values)
            : base(fcode, op, values) { }


        #region AddItem

        /// <summary>
        /// Parses the value's text, so an int 42 and the string "42" both become MxLong(42). Text
        /// such as "4.5" fails to parse and goes to the base, which accepts it only if it is
        /// already an MxLong.
        /// </summary>
        public override bool AddItem(object o)
        {
            if (o == null) { return this.Add(new MxLong()); }

            long i64;
            if (long.TryParse(o.ToString(), out i64))
            {
                return this.Add(new MxLong(i64));
            }

            return base.AddItem(o);
        }

        #endregion AddItem
    }

    /// <summary>
    /// The single-key overload adds the key directly, skipping AddItem. Passing one K argument
    /// binds to it rather than to the params overload.
    /// </summary>
    public class MxKeyClause<K> : MxFieldClause<K>
        where K : MxKey, new()
    {
        public MxKeyClause(string fcode, string op)
            : base(fcode, op) { }

        public MxKeyClause(string fcode, string op, K key)
            : base(fcode, op) { base.Add(key); }

        public MxKeyClause(string fcode, string op, params object[] values)
            : base(fcode, op, values) { }
    }

    public class MxUidKeyClause : MxFieldClause<MxUidKey>
    {
        /// <summary>
        /// These getters index Items the same way as the DateTime clause: the first item is the
        /// value or lower bound, and the second is the upper bound.
        /// </summary>
        public string Uid
        {
            get { return this.Items[0].Uid; }
        }

        public string LowerBoundUid
        {
            get { return this.Items[0].Uid; }
        }
        public string UpperBoundUid
        {
            get { return this.Items[1].Uid; }
        }

        #region Basic

        public MxUidKeyClause(string fcode, string op)
            : base(fcode, op) { }

        public MxUidKeyClause(string fcode, string op, params object[] values)
            : base(fcode, op, values) { }

        #endregion

        #region AddItem

        public override bool AddItem(object o)
        {
            // Null becomes an empty MxUidKey and a string is wrapped as a uid. Other values must
            // already be MxUidKey instances.
            if (o == null) { return this.Add(new MxUidKey()); }

            if (o is string)
            {
                return this.Add(new MxUidKey((string)o));
            }

            return base.AddItem(o);
        }

        #endregion AddItem

        #region Hacks

        /// <summary>
        /// Both constructors leave FCode null. The second copies keys straight into Items without
        /// AddItem, and a null array leaves Items null.
        /// </summary>
        public MxUidKeyClause(MxUidKeyEnumSchema sch, string op)
            : base(null, op) { }

        public MxUidKeyClause(MxUidKeyEnumSchema sch, string op, params MxUidKey[] values)
            : base(null, op)
        {
            if (values != null)
            {
                if (this.Items == null) { this.Items = new List<MxUidKey>(); }
                foreach (MxUidKey uk in values) { this.Items.Add(uk); }
            }
        }

        #endregion Hacks
    }


    #endregion MxValueClause

    #region  MxValueClause

    /// <summary>
    /// FCode is the field the clause targets. AddItem converts one raw value and appends it, and
    /// enumeration yields the stored values as MxObject.
    /// </summary>
    public abstract class MxValueClause : Clause, IEnumerable<MxObject>
    {
        public abstract int Count { get; }

        public string FCode { get; protected set; }

        public MxValueClause(string fcode, string op)
            : base(op)
        { this.FCode = fcode; }

        public abstract IEnumerator<MxObject> GetEnumerator();
        /// <summary>
        /// The non-generic enumerator forwards to the typed one so the clause also works as a plain
        /// IEnumerable.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        { return GetEnumerator(); }

        public abstract bool AddItem(object o);
    }

    #endregion

    #region Builder

    /// <summary>
    /// Every field operator resolves its field code against the single schema given here.
    /// </summary>
    public class Builder
    {
        protected MxMultiValueSchema schema;

        public Builder(MxMultiValueSchema sch)
        { this.schema = sch; }

        #region Operators

        public Clause AND(params Clause[] clauses)
        { return Logical("$AND", clauses); }

        public Clause OR(params Clause[] clauses)
        { return Logical("$OR", clauses); }

        /// <summary>
        /// A single value is wrapped in a one-element array by params. EQ with a null value
        /// therefore adds one empty value of the field's type.
        /// </summary>
        public Clause EQ(string fcode, object value)
        { return Operator(schema, fcode, "$EQ", value); }

        public Clause GT(string fcode, object value)
        { return Operator(schema, fcode, "$GT", value); }

        /// <summary>
        /// The values array goes through as-is, so each element becomes its own item.
        /// </summary>
        public Clause IN(string fcode, params object[] values)
        { return Operator(schema, fcode, "$IN", values); }

        public Clause Like(string fcode, object value)
        { return Operator(schema, fcode, "$LIKE", value); }

        #endregion Operators

        #region Helpers

        /// <summary>
        /// Throws when the field code is not a property of the schema, or when the factory has no
        /// clause type for its schema. Each value is added through the clause's AddItem, so the
        /// value types it accepts depend on the clause type the factory picks.
        /// </summary>
        protected static Clause Operator(MxMultiValueSchema sch, string fcode, string op, params object[] values)
        {
            MxSchema s;
            if (!sch.TryGetProperty(fcode, out s)) { throw new QueryEvaluatorFieldlessQueryException(ErrorCode.Unknown, op); }

            // A null from the factory becomes null here, so an unsupported field type also throws.
            Clause c = ClauseFactory.Create(s, fcode, op);
            MxValueClause vc = c as MxValueClause;
            if (vc == null) { throw new QueryEvaluatorFieldlessQueryException(ErrorCode.Unknown, op); }
            foreach (object o in values)
            { vc.AddItem(o); }

            return c;
        }

        /// <summary>
        /// The operator string is stored unchanged; Evaluator accepts only $AND, $OR, $NAND and
        /// $NOR, in any letter case.
        /// </summary>
        public static Clause Logical(string op, params Clause[] clauses)
        { return new LogicalClause(op, clauses); }

        #endregion Helpers
    }

    #endregion Builder

    #region Evaluator

    public class Evaluator<S>
        where S : MxEntitySchema
    {
        public S Schema { get; protected set; }

        public Evaluator(S sch)
        { this.Schema = sch; }

        /// <summary>
        /// For a value clause, the field code is first made relative to the schema's code ID. The
        /// field must be a property of both the schema and the object, and o must be an
        /// MxMultiValue. o is then replaced by that property's value before the handler runs. A
        /// missing property, a missing handler or any other clause kind yields false.
        /// </summary>
        public bool Evaluate(Clause c, MxObject o)
        {
            bool rs = false;
            if (c is MxValueClause)
            {
                string fcode = MX.GetRelative(((MxValueClause)c).FCode, Schema.Code.ID);

                MxSchema sch;
                if (Schema.TryGetProperty(fcode, out sch)
                    && (o as MxMultiValue).TryGetProperty(fcode, out o))
                {
                    EvaluatorHandler eh = this.GetHandler(c);
                    if (eh != null) { rs = eh.Evaluate(c, o); }
                }
            }
            else if (c is LogicalClause)
            {
                rs = EvaluateLogicalClause((LogicalClause)c, o);
            }

            return rs;
        }

        /// <summary>
        /// Combines the child results with short-circuiting. An empty list gives true for $AND and
        /// false for $OR, and the negated forms flip these results. An unknown operator throws.
        /// </summary>
        public bool EvaluateLogicalClause(LogicalClause c, MxObject o)
        {
            bool rs;
            if (c.OP.CaselessSysEqual("$AND") || c.OP.CaselessSysEqual("$NAND"))
            {
                rs = true;
                foreach (Clause i in c.Clauses)
                {
                    if (!this.Evaluate(i, o))
                    {
                        rs = false;
                        break;
                    }
                }
            }
            else if (c.OP.CaselessSysEqual("$OR") || c.OP.CaselessSysEqual("$NOR"))
            {
                rs = false;
                foreach (Clause i in c.Clauses)
                {
                    if (this.Evaluate(i, o))
                    {
                        rs = true;
                        break;
                    }
                }
            }
            else { throw new QueryEvaluatorFieldlessQueryException(ErrorCode.OperatorInvalidFieldlessQuery, c.OP); }

            // Only $NAND and $NOR reach here with the "$N" prefix, so only they are inverted. For
            // example, $NOR over two false children evaluates OR as false and returns true.
            if (c.OP.StartsWith("$N", StringComparison.OrdinalIgnoreCase))
            { return !rs; }

            return rs;
        }

        /// <summary>
        /// A new handler is created per call and only string clauses get one; for the rest it
        /// returns null, which Evaluate treats as false.
        /// </summary>
        public EvaluatorHandler GetHandler(Clause c)
        {
            EvaluatorHandler rs = null;
            if (c is MxStringClause)
            {
                rs = new MxStringEvaluatorHandler();
            }
            return rs;
        }

        /// <summary>
        /// Splits scode off fcode with MX.ParseScode and returns true once fcode comes back null.
        /// It recurses into nested multi-values and returns false when a segment is missing. If
        /// part of the code remains but the value is not a multi-value, it still returns true with
        /// that value.
        /// </summary>
        public bool GetObject(MxMultiValue mo, ref string fcode, out string scode, out MxObject o)
        {
            scode = MX.ParseScode(ref fcode, null);
            if (!mo.TryGetProperty(scode, out o)) { return false; }
            if (fcode == null) { return true; }
            if (o is MxMultiValue)
            { return GetObject((MxMultiValue)o, ref fcode, out scode, out o); }
            return true;
        }
    }

    public abstract class EvaluatorHandler
    {
        public abstract bool Evaluate(Clause c, MxObject o);
    }

    #region Hanlder

    public class MxStringEvaluatorHandler : EvaluatorHandler
    {
        /// <summary>
        /// Casts both arguments to the string types before comparing.
        /// </summary>
        public override bool Evaluate(Clause c, MxObject o)
        {
            MxStringClause mxc = c as MxStringClause;
            if (mxc == null) { throw new InvalidCastException(); }
            MxString mo = o as MxString;
            if (mxc == null) { throw new InvalidCastException(); }
            return this.Do(mxc, mo);
        }

        /// <summary>
        /// Operators are matched case-sensitively here, unlike the logical operators. $EQ compares
        /// the field with only the first item, exactly and with case. $LIKE lowercases both sides
        /// and escapes regex metacharacters. It then maps _ to any one character and % to any run,
        /// and anchors the whole string with \A and \z. Singleline lets the dot match newlines. For
        /// example, "a_c" matches "ABC" but not "ac", and "ab%" matches "ab\nx". Any other operator
        /// yields false.
        /// </summary>
        protected bool Do(MxStringClause c, MxString f)
        {
            bool rs;
            if (c.OP == "$EQ")
            { rs = c.Items[0].Value == f.Value; }
            else if (c.OP == "$LIKE")
            {
                rs = new Regex(@"\A"
                    + new Regex(@"\.|\$|\^|\{|\[|\(|\||\)|\*|\+|\?|\\").Replace(c.Items[0].Value.ToLower(), ch => @"\" + ch)
                    .Replace('_', '.')
                    .Replace("%", ".*")
                    + @"\z", RegexOptions.Singleline).IsMatch(f.Value.ToLower());
            }
            else
            { rs = false; }

            return rs;
        }
    }

    #endregion Hanlder

    #endregion Evaluator
}
