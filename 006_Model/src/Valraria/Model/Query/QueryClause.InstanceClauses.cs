using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Valraria.Model.Query
{
    /// <summary>
    /// Add a ID clause to the query.
    /// </summary>
    public class MxInt32KeyClause : ValueClause<MxInt32KeyBase>
    {
        private KeySchema _Schema;

        /// <summary>
        /// Get or set the schema of the clause
        /// </summary>
        public KeySchema Schema
        {
            get { return _Schema; }
            protected set { _Schema = value; }
        }

        /// <summary>
        /// Return the field schema of the clause.
        /// </summary>
        /// <returns></returns>
        public override MxFieldSchema GetSchema()
        {
            return Schema;
        }

        /// <summary>
        /// Create a ID clause from the given schema.
        /// </summary>
        /// <param name="op">the operator of the clause</param>
        /// <param name="sch">the key schema of the clause.</param>
        public MxInt32KeyClause(string op, KeySchema sch)
            : base(op, sch.Code)
        {
            Schema = sch;
        }

        /// <summary>
        /// Create a ID clause from the given schema and item.
        /// </summary>
        /// <param name="op"></param>
        /// <param name="sch"></param>
        /// <param name="item"></param>
        public MxInt32KeyClause(string op, KeySchema sch, MxInt32KeyBase item)
            : base(op, sch.Code, item)
        {
            Schema = sch;
        }

        /// <summary>
        /// Create a ID clause from the given schema and range.
        /// </summary>
        /// <param name="op"></param>
        /// <param name="sch"></param>
        /// <param name="lb"></param>
        /// <param name="up"></param>
        public MxInt32KeyClause(string op, KeySchema sch, MxInt32KeyBase lb, MxInt32KeyBase up)
            : base(op, sch.Code, lb, up)
        {
            Schema = sch;
        }

        /// <summary>
        /// Create a ID clause from the given schema and a collection of items.
        /// </summary>
        /// <param name="op"></param>
        /// <param name="sch"></param>
        /// <param name="items"></param>
        public MxInt32KeyClause(string op, KeySchema sch, IEnumerable<MxInt32KeyBase> items)
            : base(op, sch.Code, items)
        {
            Schema = sch;
        }

        /// <summary>
        /// Create a ID clause from the given schema and an array of items.
        /// </summary>
        /// <param name="op"></param>
        /// <param name="sch"></param>
        /// <param name="items"></param>
        public MxInt32KeyClause(string op, KeySchema sch, params MxInt32KeyBase[] items)
            : base(op, sch.Code, (IEnumerable<MxInt32KeyBase>)items)
        {
            Schema = sch;
        }

        /// <summary>
        /// Parse an XML string into the query clause
        /// </summary>
        /// <param name="xml"></param>
        public override void ParseXml(string xml)
        {
            XDocument doc = XmlSchema.StringToXml(xml);
            // Each ID element becomes exactly one entry. An empty element, or one whose text is
            // not an int, still adds a key that stays unassigned, so the count and positions
            // follow the XML. If CreateObject yields null, a null entry is kept.
            items = doc.Descendants("ID").Select((c) =>
            {
                MxInt32KeyBase key = Schema.CreateObject<MxInt32KeyBase>();
                if (!c.IsEmpty && key != null)
                {
                    int id;
                    if (int.TryParse(c.Value, out id))
                    {
                        key.Assign(id);
                    }
                }
                return key;
            }).ToList();
        }

        /// <summary>
        /// Convert the clause to XML string.
        /// </summary>
        /// <returns></returns>
        public override string ToXml()
        {
            XElement ids = new XElement("ID_List");
            if (Items != null)
            {
                foreach (var id in Items)
                {
                    if (id.HasValue)
                    {
                        // A key without a value is written as an empty ID element so that ParseXml
                        // restores it at the same position.
                        ids.Add(new XElement("ID", id.Id));
                    }
                    else
                    {
                        ids.Add(new XElement("ID"));
                    }
                }
            }
            // The document root is ID_GetList and it wraps the ID_List element. ParseXml searches
            // descendants, so only the ID element name matters when reading.
            return XmlSchema.XmlToString(
                new XDocument(
                    new XDeclaration("1.0", "utf-8", null),
                    new XElement("ID_GetList", ids)));
        }
    }

    /// <summary>
    /// Add a EmailField based clause to the query.
    /// </summary>
    public class EmailClause : ValueClause<IEmailField>
    {
        private EmailSchema _Schema;

        /// <summary>
        /// Return the email schema
        /// </summary>
        public EmailSchema Schema
        {
            get { return _Schema; }
            protected set { _Schema = value; }
        }

        /// <summary>
        /// Return the field schema of the clause.
        /// </summary>
        /// <returns></returns>
        public override MxFieldSchema GetSchema()
        {
            return Schema;
        }

        /// <summary>
        /// Create the clause.
        /// </summary>
        /// <param name="op">the operator for evaluating this clause.</param>
        /// <param name="sch">the email schema of this clause</param>
        public EmailClause(string op, EmailSchema sch)
            : base(op, sch.Code)
        {
            Schema = sch;
        }

        /// <summary>
        /// Create the clause with an email address.
        /// </summary>
        /// <param name="op">the operator for evaluating this clause.</param>
        /// <param name="sch">the email schema of this clause</param>
        /// <param name="item">the email address to match.</param>
        public EmailClause(string op, EmailSchema sch, IEmailField item)
            : base(op, sch.Code, item)
        {
            Schema = sch;
        }

        /// <summary>
        /// Create the clause with an range of email addresses.
        /// </summary>
        /// <param name="op">the operator for evaluating this clause.</param>
        /// <param name="sch">the email schema of this clause</param>
        /// <param name="lb">the lower bound</param>
        /// <param name="ub">the upper bound</param>
        public EmailClause(string op, EmailSchema sch, IEmailField lb, IEmailField ub)
            : base(op, sch.Code, lb, ub)
        {
            Schema = sch;
        }

        /// <summary>
        /// Create a ID clause from the given operator, schema and a collection of email addresses.
        /// </summary>
        /// <param name="op">the operator for evaluating this clause.</param>
        /// <param name="sch">the email schema of this clause</param>
        /// <param name="items">the collection of email addresses</param>
        public EmailClause(string op, EmailSchema sch, IEnumerable<IEmailField> items)
            : base(op, sch.Code, items)
        {
            Schema = sch;
        }

        /// <summary>
        /// Return a string representation of the clause.
        /// </summary>
        /// <returns>a string representation of the clause.</returns>
        public override string ToString()
        {
            // With more than two items, only the first and last item are shown, in parentheses.
            // The items in between are left out.
            switch (Count)
            {
                case 0:
                    return string.Format("{0},{1}", Schema.Code.ID, OP);
                case 1:
                    return string.Format("{0},{1},{2}", Schema.Code.ID, OP, Value.ToString());
                case 2:
                    return string.Format("{0},{1},{2},{3}", Schema.Code.ID, OP, LowerItem.ToString(), UpperItem.ToString());
                default:
                    return string.Format("{0},{1},({2},{3})", Schema.Code.ID, OP, LowerItem.ToString(), UpperItem.ToString());
            }
        }
    }

    /// <summary>
    /// Add a EmailEnumField based clause to the query.
    /// </summary>
    public class EmailEnumClause : ValueClause<IEmailEnumField>
    {
        private EmailEnumSchema _Schema;

        /// <summary>
        /// Return the email schema
        /// </summary>
        public EmailEnumSchema Schema
        {
            get { return _Schema; }
            protected set { _Schema = value; }
        }

        /// <summary>
        /// Return the field schema of the clause.
        /// </summary>
        /// <returns></returns>
        public override MxFieldSchema GetSchema()
        {
            return Schema;
        }

        /// <summary>
        /// Create the clause.
        /// </summary>
        /// <param name="op">the operator for evaluating this clause.</param>
        /// <param name="sch">the email schema of this clause</param>
        public EmailEnumClause(string op, EmailEnumSchema sch)
            : base(op, sch.Code)
        {
            Schema = sch;
        }

        /// <summary>
        /// Create the clause with an email address.
        /// </summary>
        /// <param name="op">the operator for evaluating this clause.</param>
        /// <param name="sch">the email schema of this clause</param>
        /// <param name="item">the email type to match.</param>
        public EmailEnumClause(string op, EmailEnumSchema sch, IEmailEnumField item)
            : base(op, sch.Code, item)
        {
            Schema = sch;
        }

        /// <summary>
        /// Create the clause with an range of email types.
        /// </summary>
        /// <param name="op">the operator for evaluating this clause.</param>
        /// <param name="sch">the email schema of this clause</param>
        /// <param name="lb">the lower bound</param>
        /// <param name="ub">the upper bound</param>
        public EmailEnumClause(string op, EmailEnumSchema sch, IEmailEnumField lb, IEmailEnumField ub)
            : base(op, sch.Code, lb, ub)
        {
            Schema = sch;
        }

        /// <summary>
        /// Create a ID clause from the given operator, schema and a collection of email types.
        /// </summary>
        /// <param name="op">the operator for evaluating this clause.</param>
        /// <param name="sch">the email schema of this clause</param>
        /// <param name="items">the collection of email types</param>
        public EmailEnumClause(string op, EmailEnumSchema sch, IEnumerable<IEmailEnumField> items)
            : base(op, sch.Code, items)
        {
            Schema = sch;
        }

        /// <summary>
        /// Return a string representation of the clause.
        /// </summary>
        /// <returns>a string representation of the clause.</returns>
        public override string ToString()
        {
            // Only the operator and the field code appear. The email types themselves are not part
            // of the text.
            return string.Format("{0},{1}", OP, Schema.Code.ToString());
        }
    }

    /// <summary>
    /// Add a PhoneEnumField based clause to the query.
    /// </summary>
    public class PhoneEnumClause : ValueClause<IPhoneEnumField>
    {
        private PhoneEnumSchema _Schema;

        /// <summary>
        /// Return the phone schema
        /// </summary>
        public PhoneEnumSchema Schema
        {
            get { return _Schema; }
            protected set { _Schema = value; }
        }

        /// <summary>
        /// Return the field schema of the clause.
        /// </summary>
        /// <returns></returns>
        public override MxFieldSchema GetSchema()
        {
            return Schema;
        }

        /// <summary>
        /// Create the clause.
        /// </summary>
        /// <param name="op">the operator for evaluating this clause.</param>
        /// <param name="sch">the phone schema of this clause</param>
        public PhoneEnumClause(string op, PhoneEnumSchema sch)
            : base(op, sch.Code)
        {
            Schema = sch;
        }

        /// <summary>
        /// Create the clause with an phone address.
        /// </summary>
        /// <param name="op">the operator for evaluating this clause.</param>
        /// <param name="sch">the phone schema of this clause</param>
        /// <param name="item">the phone type to match.</param>
        public PhoneEnumClause(string op, PhoneEnumSchema sch, IPhoneEnumField item)
            : base(op, sch.Code, item)
        {
            Schema = sch;
        }

        /// <summary>
        /// Create the clause with an range of phone types.
        /// </summary>
        /// <param name="op">the operator for evaluating this clause.</param>
        /// <param name="sch">the phone schema of this clause</param>
        /// <param name="lb">the lower bound</param>
        /// <param name="ub">the upper bound</param>
        public PhoneEnumClause(string op, PhoneEnumSchema sch, IPhoneEnumField lb, IPhoneEnumField ub)
            : base(op, sch.Code, lb, ub)
        {
            Schema = sch;
        }

        /// <summary>
        /// Create a ID clause from the given operator, schema and a collection of phone types.
        /// </summary>
        /// <param name="op">the operator for evaluating this clause.</param>
        /// <param name="sch">the phone schema of this clause</param>
        /// <param name="items">the collection of phone types</param>
        public PhoneEnumClause(string op, PhoneEnumSchema sch, IEnumerable<IPhoneEnumField> items)
            : base(op, sch.Code, items)
        {
            Schema = sch;
        }

        /// <summary>
        /// Return a string representation of the clause.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Only the operator and the field code appear. The phone types themselves are not part
            // of the text.
            return string.Format("{0},{1}", OP, Schema.Code.ToString());
        }
    }

    /// <summary>
    /// Add a DateTimeField based clause to the query.
    /// </summary>
    public class DateTimeClause : ValueClause<IDateTimeValue>
    {
        private DateTimeSchema _Schema;

        /// <summary>
        /// The date/time field schema
        /// </summary>
        public DateTimeSchema Schema
        {
            get { return _Schema; }
            protected set { _Schema = value; }
        }

        /// <summary>
        /// Return the field schema of the clause.
        /// </summary>
        /// <returns></returns>
        public override MxFieldSchema GetSchema()
        {
            return Schema;
        }

        /// <summary>
        /// Get or set if the date value will only include the month and day, and will exclude the year.
        /// This affects the XML output of this field only.
        /// </summary>
        public bool IgnoreYear;

        /// <summary>
        /// Get the value of this item if it is a single value.
        /// If this item is a range search, the lower limit of the range is returned.
        /// </summary>
        public DateTime Value
        {
            // This is the same value as LowerValue. A single-value clause keeps its value as the
            // lower item.
            get { return LowerItem.Value; }
        }

        /// <summary>
        /// Get the lower limit of this item if it is a range search.
        /// </summary>
        public DateTime LowerValue
        {
            get { return LowerItem.Value; }
        }

        /// <summary>
        /// Get the upper limit of this item if it is a range search.
        /// </summary>
        public DateTime UpperValue
        {
            get { return UpperItem.Value; }
        }

        protected IDateTimeContext ctx;
        protected DateTimeEvaluator evaluator;

        /// <summary>
        /// Optionally get the data/time evaluator, creates it if needed.
        /// </summary>
        public DateTimeEvaluator Evaluator
        {
            get
            {
                // The evaluator is created on first use and bound to this clause and its schema at
                // that time.
                if (evaluator == null)
                {
                    evaluator = new DateTimeEvaluator(Schema, this);
                }
                return evaluator;
            }
        }

        /// <summary>
        /// Create the clause from the given schema.
        /// </summary>
        /// <param name="op">the operator of the clause. It must not be null or empty.</param>
        /// <param name="sch">the schema of the field. It must not be null.</param>
        public DateTimeClause(string op, DateTimeSchema sch)
            : base(op, sch.Code)
        {
            Schema = sch;
            IgnoreYear = false;
        }

        /// <summary>
        /// Create the clause from the given schema.
        /// </summary>
        /// <param name="op">the operator of the clause. It must not be null or empty.</param>
        /// <param name="sch">the schema of the field. It must not be null.</param>
        /// <param name="item">the comparision item. It must not be null.</param>
        public DateTimeClause(string op, DateTimeSchema sch, IDateTimeValue item)
            : base(op, sch.Code, item)
        {
            Schema = sch;
            IgnoreYear = false;
        }

        /// <summary>
        /// Create the clause from the given schema.
        /// </summary>
        /// <param name="op">the operator of the clause. It must not be null or empty.</param>
        /// <param name="sch">the schema of the field. It must not be null.</param>
        /// <param name="expression">the comparision expression. It must not be null.</param>
        public DateTimeClause(string op, DateTimeSchema sch, string expression)
            : base(op, sch.Code)
        {
            Schema = sch;
            IgnoreYear = false;
            // The expression string is wrapped in a schema-created value. It is not evaluated
            // here.
            AddValue(expression);
        }

        /// <summary>
        /// Create the clause from the given schema.
        /// </summary>
        /// <param name="op">the operator of the clause. It must not be null or empty.</param>
        /// <param name="sch">the schema of the field. It must not be null.</param>
        /// <param name="lb">the lower boundary value. It must not be null.</param>
        /// <param name="ub">the upper boundary value. It must not be null.</param>
        public DateTimeClause(string op, DateTimeSchema sch, IDateTimeValue lb, IDateTimeValue ub)
            : base(op, sch.Code, lb, ub)
        {
            Schema = sch;
            IgnoreYear = false;
        }

        /// <summary>
        /// Create the clause from the given schema.
        /// </summary>
        /// <param name="op">the operator of the clause. It must not be null or empty.</param>
        /// <param name="sch">the schema of the field. It must not be null.</param>
        /// <param name="lbexpression">the lower boundary expression. It must not be null.</param>
        /// <param name="ubexpression">the upper boundary expression. It must not be null.</param>
        public DateTimeClause(string op, DateTimeSchema sch, string lbexpression, string ubexpression)
            : base(op, sch.Code)
        {
            Schema = sch;
            IgnoreYear = false;
            // The lower expression must be added first, because range handling reads the first
            // item as the lower bound and the last as the upper.
            AddValue(lbexpression);
            AddValue(ubexpression);
        }

        /// <summary>
        /// Create the clause from the given schema.
        /// </summary>
        /// <param name="op">the operator of the clause. It must not be null or empty.</param>
        /// <param name="sch">the schema of the field. It must not be null.</param>
        /// <param name="values">a list of time values to be compared. They must not be null.</param>
        /// <param name="ignoreYear">true to ignore the year part.</param>
        /// <param name="includeNull">true to include null datetime.</param>
        public DateTimeClause(string op, DateTimeSchema sch, IEnumerable<IDateTimeValue> values, bool ignoreYear, bool includeNull)
            : base(op, sch.Code)
        {
            Schema = sch;
            // The values are set before the flags. IgnoreYear only affects XML output, and OrNull
            // includes records whose date is null.
            SetValues(values);
            IgnoreYear = ignoreYear;
            OrNull = includeNull;
        }

        /// <summary>
        /// Add a value to this clause.
        /// </summary>
        /// <param name="exp">a not null string of value to be added</param>
        public void AddValue(string exp)
        {
            IDateTimeValue dtv = Schema.CreateObject<IDateTimeValue>();
            dtv.Expression = exp;
            base.AddValue(dtv);
        }

        /// <summary>
        /// Check if the date/time value expression is valid.
        /// </summary>
        /// <param name="o">the set of values</param>
        /// <returns>true if the expression is valid.</returns>
        protected bool IsExpression(IDateTimeValue o)
        {
            return (o.Expression != null) && Evaluator.IsValid(o.Expression);
        }

        /// <summary>
        /// Check if this clause can be expanded to a value range.
        /// </summary>
        /// <returns>true if this is a simple expression and can be extended to an absolute date-time operation</returns>
        public bool CanExpandToRange()
        {
            // Only the R and ~R operators qualify, and only when the lower item holds an
            // expression the evaluator accepts that does not contain "_D". In that case the
            // expression can be replaced by a BETWEEN or NOT BETWEEN pair of absolute values.
            return IsExpression(LowerItem) && !LowerItem.Expression.Contains("_D")
                && (OP == "R" || OP == "~R");
        }

        /// <summary>
        /// Get the expanded operator if applicable.
        /// </summary>
        /// <param name="op">the original operator defined by the clause</param>
        /// <returns>the expanded expression if applicable.</returns>
        public string GetExpandedOp(string op)
        {
            // Only R and ~R have expanded forms. Any other operator is returned unchanged.
            switch (op)
            {
                case "R": return "BETWEEN";
                case "~R": return "NOT BETWEEN";
            }
            return op;
        }

        /// <summary>
        /// Optionally convert the given single value to an absolute date-time single value.
        /// </summary>
        /// <param name="v">the converted single value if it is on success</param>
        /// <returns>true if the single value is evaluated.</returns>
        public bool GetDateTime(out IDateTimeValue v)
        {
            // An expression is evaluated with a rule chosen by the operator. "=" and "<>" use 1,
            // ">" and "<=" use -1, and every other operator uses 0. If the evaluation fails, the
            // method falls through and returns false with v set to null.
            if (LowerItem.Expression != null)
            {
                if (OP == "=" || OP == "<>")
                {
                    if (Evaluator.GetDateTime(out DateTime dt, LowerItem.Expression, 1))
                    {
                        v = Schema.CreateObject<DateTimeValue>();
                        v.SetDateTime(dt);
                        return true;
                    }
                }
                else if (OP == ">" || OP == "<=")
                {
                    if (Evaluator.GetDateTime(out DateTime dt, LowerItem.Expression, -1))
                    {
                        v = Schema.CreateObject<DateTimeValue>();
                        v.SetDateTime(dt);
                        return true;
                    }
                }
                else
                {
                    if (Evaluator.GetDateTime(out DateTime dt, LowerItem.Expression, 0))
                    {
                        v = Schema.CreateObject<DateTimeValue>();
                        v.SetDateTime(dt);
                        return true;
                    }
                }
            }
            else
            {
                if (OP == "=" || OP == "<>")
                {
                    // A date-only value compared with "=" or "<>" is widened to the last second of
                    // its day (23:59:59). The kind is UTC or local to match the database. For
                    // example, day D with no time becomes D 23:59:59.
                    if (LowerItem is DateTimeValue dv && dv.HasValue && !dv.HasTime)
                    {
                        v = Schema.CreateObject<DateTimeValue>();
                        v.SetDateTime(new DateTime(
                            dv.Value.Year,
                            dv.Value.Month,
                            dv.Value.Day, 23, 59, 59, Schema.DateTimeContext.IsDatabaseUtc ? DateTimeKind.Utc : DateTimeKind.Local));
                    }
                    else
                    {
                        v = (DateTimeValue)LowerItem;
                    }
                }
                else if (OP == ">" || OP == "<=")
                {

                    // A date-only value compared with ">" or "<=" is pinned to the start of its
                    // day (00:00:00). ">" D therefore matches from midnight of D onward, and "<="
                    // D up to that midnight.
                    if (LowerItem is DateTimeValue dv && dv.HasValue && !dv.HasTime)
                    {
                        v = Schema.CreateObject<DateTimeValue>();
                        v.SetDateTime(new DateTime(
                            dv.Value.Year,
                            dv.Value.Month,
                            dv.Value.Day, 0, 0, 0, Schema.DateTimeContext.IsDatabaseUtc ? DateTimeKind.Utc : DateTimeKind.Local));
                    }
                    else
                    {
                        v = (DateTimeValue)LowerItem;
                    }
                }
                else
                {
                    v = (DateTimeValue)LowerItem;
                }
                // Without an expression this branch always succeeds, even when the value carries a
                // time or has no value at all. In those cases the lower item is returned as it is.
                return true;
            }
            v = null;
            return false;
        }

        /// <summary>
        /// Optionally convert the given conditional date-time range to an absolute date-time range.
        /// </summary>
        /// <param name="op">on input, the original operator; it will be replaced by the converted operator on success</param>
        /// <param name="lb">the lower boundary value if it is on success</param>
        /// <param name="ub">the upper boundary value if it is on success</param>
        /// <returns>true if the single value is evaluated.</returns>
        public bool GetDateTimeRange(ref string op, out IDateTimeValue lb, out IDateTimeValue ub)
        {
            // Two items already form a range and go to the two-value overload. Otherwise the lower
            // item's expression is evaluated with rule -1 and the upper item's with rule 1, and op
            // is rewritten only on success.
            if (Count == 2)
            {
                return GetDateTimeRange(out lb, out ub);
            }
            else if (LowerItem.Expression != null)
            {
                if (Evaluator.GetDateTime(out DateTime dt1, LowerItem.Expression, -1) &&
                    Evaluator.GetDateTime(out DateTime dt2, UpperItem.Expression, 1))
                {
                    // The operator is rewritten only after both bounds evaluate, so on failure the
                    // caller's op is left untouched.
                    op = GetExpandedOp(op);
                    lb = Schema.CreateObject<IDateTimeValue>();
                    lb.SetDateTime(dt1);
                    ub = Schema.CreateObject<IDateTimeValue>();
                    ub.SetDateTime(dt2);
                    return true;
                }
                else
                {
                    lb = null;
                    ub = null;
                    return false;
                }
            }
            lb = null;
            ub = null;
            return false;
        }

        /// <summary>
        /// Optionally convert the given conditional date-time range to an absolute date-time range.
        /// </summary>
        /// <param name="lb">the lower boundary value if it is on success</param>
        /// <param name="ub">the upper boundary value if it is on success</param>
        /// <returns>true if the single value is evaluated.</returns>
        public bool GetDateTimeRange(out IDateTimeValue lb, out IDateTimeValue ub)
        {
            // A schema whose AllowTime is -1 takes the all-day path, and this overload then always
            // reports success.
            if (Schema.AllowTime == -1)
            {
                //Convert all-day field to real day of data/time.
                GetAllDayDateTimeRange(out lb, out ub);
                return true;
            }
            if (LowerItem.Expression != null && UpperItem.Expression != null)
            {
                // Each expression is first evaluated as a range. The lower bound takes the start
                // of the lower expression's range and the upper bound takes the end of the upper
                // expression's range. The other ends land in dt3 and are discarded.
                if (Evaluator.GetDateTimeRange(out DateTime dt1, out DateTime dt3, LowerItem.Expression) &&
                    Evaluator.GetDateTimeRange(out dt3, out DateTime dt2, UpperItem.Expression))
                {
                    lb = Schema.CreateObject<IDateTimeValue>();
                    ub = Schema.CreateObject<IDateTimeValue>();
                    // For UdfFieldCode fields only the date part is stored. Other fields keep the
                    // full date and time.
                    if (Schema.Code is UdfFieldCode)
                    {
                        lb.SetDate(dt1);
                        ub.SetDate(dt2);
                    }
                    else
                    {
                        lb.SetDateTime(dt1);
                        ub.SetDateTime(dt2);
                    }
                    return true;
                }
                else if (Evaluator.GetDateTime(out dt1, LowerItem.Expression, -1) &&
                         Evaluator.GetDateTime(out dt2, UpperItem.Expression, 1))
                {
                    lb = Schema.CreateObject<IDateTimeValue>();
                    ub = Schema.CreateObject<IDateTimeValue>();
                    lb.SetDateTime(dt1);
                    ub.SetDateTime(dt2);
                    return true;
                }
                else
                {
                    lb = null;
                    ub = null;
                    return false;
                }
            }
            // Two absolute values are used as they are, unless both lack a time. In that case the
            // lower is set to 00:00:00 and the upper to 23:59:59, then converted to database time.
            if (LowerItem.Expression == null && UpperItem.Expression == null)
            {
                if (!LowerItem.HasTime && !UpperItem.HasTime)
                {
                    // The "yyy" pattern writes at least three year digits, which is the same as
                    // "yyyy" for four-digit years. The appended "000000" gives the start of the
                    // day.
                    DateTimeSchema.ParseIso(out DateTime dt, out bool flag, out bool gt, LowerItem.Value.ToString("yyyMMdd000000"), Schema.DateTimeContext);
                    if (Schema.DateTimeContext.IsDatabaseUtc)
                    {
                        DateTimeSchema.ConvertToUtc(ref dt);
                    }
                    else
                    {
                        DateTimeSchema.ConvertToLocal(ref dt);
                    }
                    // The clause's own lower and upper items are overwritten with the converted
                    // values. They are also what this method returns, not copies.
                    LowerItem.SetDateTime(dt);
                    // The appended "235959" makes the upper bound cover the whole last day.
                    DateTimeSchema.ParseIso(out dt, out flag, out gt, UpperItem.Value.ToString("yyyMMdd235959"), Schema.DateTimeContext);
                    if (Schema.DateTimeContext.IsDatabaseUtc)
                    {
                        DateTimeSchema.ConvertToUtc(ref dt);
                    }
                    else
                    {
                        DateTimeSchema.ConvertToLocal(ref dt);
                    }
                    UpperItem.SetDateTime(dt);
                }
                // When only one of the two items has an expression, neither this branch nor the
                // expression branch applies. The method then returns false with both bounds null.
                lb = LowerItem;
                ub = UpperItem;
                return true;
            }
            lb = null;
            ub = null;
            return false;
        }

        /// <summary>
        /// Convert the given date-time value to an absolute date-time value in database time.
        /// </summary>
        /// <param name="ctx">the date/time context</param>
        /// <param name="value">the value to convert</param>
        /// <param name="rule">the conversion rule</param>
        /// <returns>the converted date-time value.</returns>
        public DateTimeValue GetDateTime(IDateTimeContext ctx, IDateTimeValue value, int rule)
        {
            DateTime dt;
            // Only an evaluable expression or a value holding both a date and a time can be
            // converted. Every other case throws NotImplementedException.
            if (value.Expression != null)
            {
                if (!Evaluator.GetDateTime(out dt, value.Expression, rule))
                {
                    // This is thrown when the evaluator cannot resolve the expression with the
                    // given rule.
                    throw new NotImplementedException("Expression parameters are not numbers");
                }
            }
            else if (value.HasDate)
            {
                if (value.HasTime)
                {
                    dt = value.Value;
                }
                else
                {
                    // A value with a date but no time is rejected here rather than widened to a
                    // whole day.
                    throw new NotImplementedException("Expression parameters are not numbers");
                }
            }
            else
            {
                throw new NotImplementedException("Expression parameters are not numbers");
            }

            // Convert to Database time
            if (Schema.DateTimeContext.IsDatabaseUtc)
            {
                DateTimeSchema.ConvertToUtc(ref dt);
            }
            else
            {
                DateTimeSchema.ConvertToLocal(ref dt);
            }
            DateTimeValue nv = Schema.CreateObject<DateTimeValue>();
            nv.SetDateTime(dt);
            return nv;
        }

        /// <summary>
        /// Convert an one to all day-time range where the time includes midnight only.
        /// </summary>
        /// <param name="lb"></param>
        /// <param name="ub"></param>
        public void GetAllDayDateTimeRange(out IDateTimeValue lb, out IDateTimeValue ub)
        {
            // The lower bound uses rule -1 and the upper uses rule 1. Each is taken from its
            // expression when the evaluator accepts it, and otherwise from the item itself.
            if (LowerItem.Expression != null && Evaluator.IsValid(LowerItem.Expression))
            {
                Evaluator.GetDate(out lb, LowerItem.Expression, -1);
            }
            else
            {
                Evaluator.GetDate(out lb, LowerItem, -1);
            }
            if (UpperItem.Expression != null && Evaluator.IsValid(UpperItem.Expression))
            {
                Evaluator.GetDate(out ub, UpperItem.Expression, 1);
            }
            else
            {
                Evaluator.GetDate(out ub, UpperItem, 1);
            }
        }

        /// <summary>
        /// Convert one to a all day date time value without a time element.
        /// </summary>
        /// <param name="v">the value to convert</param>
        /// <param name="rule">the conversion ruel</param>
        /// <param name="value">a date time value generated by this function.</param>
        public void ConvertToAllDay(IDateTimeValue v, int rule, ref IDateTimeValue value)
        {
            // The expression is used only if the evaluator accepts it. Otherwise the value itself
            // is converted with the same rule.
            if (v.Expression != null && Evaluator.IsValid(v.Expression))
            {
                Evaluator.GetDate(out value, v.Expression, rule);
            }
            else
            {
                Evaluator.GetDate(out value, v, rule);
            }
        }

        /// <summary>
        /// Equal test.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            switch (obj)
            {
                case DateTimeClause c:
                {
                    if (OP != c.OP) return false;
                    if (!Code.Equals(c.Code)) return false;
                    if (IgnoreYear != c.IgnoreYear) return false;
                    if (OrNull != c.OrNull) return false;
                    // The date/time contexts must both be null or be equal.
                    if (Schema.DateTimeContext != null && c.Schema.DateTimeContext != null)
                    {
                        if (!Schema.DateTimeContext.Equals(c.Schema.DateTimeContext))
                        {
                            return false;
                        }
                    }
                    else if ((Schema.DateTimeContext != null && c.Schema.DateTimeContext == null)
                              || (Schema.DateTimeContext == null && c.Schema.DateTimeContext != null))
                    {
                        return false;
                    }
                    // An empty list on both sides counts as equal. If only this clause's list is
                    // non-null, the clauses differ.
                    if (items != null && c.items != null)
                    {
                        if (items.Count != c.items.Count)
                        {
                            return false;
                        }
                        if (items.Count == 0)
                        {
                            return true;
                        }
                        // Range operators compare the two items by position, so the lower bound
                        // must match the lower bound.
                        if (OP.Contains("R"))
                        {
                            // A range operation holds one or two items.
                            return items[0].Equals(c.items[0]) && (items.Count < 2 || items[1].Equals(c.items[1]));
                        }
                        else
                        {
                            // Other operators compare the items as sets, so order does not matter.
                            // Because both differences must be empty, the lists [a, a, b] and [a,
                            // b, b] are equal.
                            var r1 = items.Except(c.items).ToList();
                            var r2 = c.items.Except(items).ToList();
                            if (r1.Count == 0)
                            {
                                return r2.Count == 0;
                            }
                        }
                    }
                    else if (items == null)
                    {
                        return (c.items == null);
                    }
                    return false;
                }
                default:
                    return false;
            }
        }

        /// <summary>
        /// Get the hash code for the given clause.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // The items are combined in list order. Null items are skipped, and so is the list
            // when there is no value.
            int hash = 19;
            hash = (hash * 31) + (OP?.GetHashCode() ?? 0);
            hash = (hash * 31) + Code.GetHashCode();
            hash = (hash * 31) + IgnoreYear.GetHashCode();
            hash = (hash * 31) + OrNull.GetHashCode();
            if (Schema.DateTimeContext != null)
            {
                hash = (hash * 31) + Schema.DateTimeContext.GetHashCode();
            }
            if (HasValue)
            {
                var itemList = (from IDateTimeValue o in items
                                where o != null
                                select o);
                foreach (var item in itemList)
                {
                    hash = (hash * 31) + item.GetHashCode();
                }
            }
            return hash;
        }
    }

    /// <summary>
    /// Add a MxEntityKey based clause to the query.
    /// </summary>
    public class MxEntityKeyClause : ValueClause<MxEntityKey>
    {
        private KeySchema _Schema;

        /// <summary>
        /// Get the schema for this object.
        /// </summary>
        public KeySchema Schema
        {
            get { return _Schema;  }
            protected set { _Schema = value;  }
        }

        private bool _IncludeRelated;
        private bool _IsParent;

        /// <summary>
        /// If true, find all the related entity of the given entity key.
        /// </summary>
        public bool OrRelated
        {
            get { return _IncludeRelated; }
            set { _IncludeRelated = value;  }
        }

        /// <summary>
        /// true to find a parent entity from a child entity.
        /// </summary>
        public bool Parent
        {
            get { return _IsParent; }
            set { _IsParent = value;  }
        }

        /// <summary>
        /// This value takes part in the hash code but not in Equals.
        /// </summary>
        private int _Optimize = 1000;

        /// <summary>
        /// Get or set the optimization size; the default is 1000.
        /// </summary>
        public int Optimize
        {
            get { return _Optimize; }
            set { _Optimize = value; }
        }

        /// <summary>
        /// Create the clause from the given operator and entity key.
        /// </summary>
        /// <param name="op">the operator of the clause. It must not be null or empty.</param>
        /// <param name="sch">the schema of this key. It must not be null.</param>
        public MxEntityKeyClause(string op, KeySchema sch)
            : base(op, sch.Code)
        {
            Schema = sch;
            OrRelated = false;
            Parent = false;
        }

        /// <summary>
        /// Create the clause from the given operator and entity key.
        /// </summary>
        /// <param name="op">the operator of the clause. It must not be null or empty.</param>
        /// <param name="sch">the schema of this key. It must not be null.</param>
        /// <param name="key">the entity key. It must not be null.</param>
        public MxEntityKeyClause(string op, KeySchema sch, MxEntityKey key)
            : base(op, sch.Code, key)
        {
            Schema = sch;
            OrRelated = false;
            Parent = false;
        }

        /// <summary>
        /// Create the clause from the given operator and a range of entity keys.
        /// </summary>
        /// <param name="op">the operator of the clause. It must not be null or empty.</param>
        /// <param name="sch">the schema of this key. It must not be null.</param>
        /// <param name="lb">the lower boundary value. It must not be null.</param>
        /// <param name="ub">the upper boundary value. It must not be null.</param>
        public MxEntityKeyClause(string op, KeySchema sch, MxEntityKey lb, MxEntityKey ub)
            : base(op, sch.Code, lb, ub)
        {
            Schema = sch;
            OrRelated = false;
            Parent = false;
        }

        /// <summary>
        /// Create the clause from the given operator and a collection of entity keys.
        /// </summary>
        /// <param name="op">the operator of the clause. It must not be null or empty.</param>
        /// <param name="sch">the Schema of the field. It must not be null.</param>
        /// <param name="items">the keys to be compared. They must not be null.</param>
        public MxEntityKeyClause(string op, KeySchema sch, IEnumerable<MxEntityKey> items)
            : base(op, sch.Code, items)
        {
            Schema = sch;
            OrRelated = false;
            Parent = false;
        }

        /// <summary>
        /// Return the field schema of the clause.
        /// </summary>
        /// <returns></returns>
        public override MxFieldSchema GetSchema()
        {
            return Schema;
        }

        /// <summary>
        /// Return a string representation of the clause.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            if (HasValue)
            {
                // With more than two keys, only the first and last are shown, in parentheses.
                if (Count > 2)
                {
                    return string.Format("{0},{1},({2},{3})", Schema.Code.ID, OP, LowerItem.ToString(), UpperItem.ToString());
                }
                else if (Count == 2)
                {
                    return string.Format("{0},{1},{2},{3}", Schema.Code.ID, OP, LowerItem.ToString(), UpperItem.ToString());
                }
                else
                {
                    return string.Format("{0},{1},{2}", Schema.Code.ID, OP, LowerItem.ToString());
                }
            }
            else
            {
                return string.Format("{0},{1}", Schema.Code.ID, OP);
            }
        }

        /// <summary>
        /// Equal test.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            switch (obj)
            {
                case MxEntityKeyClause c:
                {
                    // Related and parent lookups widen the match, so two clauses that differ in
                    // either flag are not equal. Items, operator and code are compared by the base
                    // class.
                    if (OrRelated != c.OrRelated) return false;
                    if (Parent != c.Parent) return false;
                    return base.Equals(obj);
                }
                default:
                    return false;
            }
        }

        /// <summary>
        /// Get the hash code for the given clause.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            return 19 + Schema.GetHashCode() * 31 + OrRelated.GetHashCode() * 31 + Parent.GetHashCode() * 31 + Optimize.GetHashCode() * 31;
        }
    }
}
