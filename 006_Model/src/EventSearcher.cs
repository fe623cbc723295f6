/*
 * Loads event rows with one SQL query built from a schema, scope and clause, and turns each row
 * into an event object. It then replaces every event whose date field has year 9999 with copies
 * dated by the query clause. EventSearcher.Read builds and runs the command and stores the schema,
 * scope and column bindings in the shared base fields. CreateEventObject and FillValues read those
 * fields for each row. FilterEvents hands each year-9999 event to an EventClauseExpander, which
 * walks the clause tree and makes one copy per year, writing that year into the date fields and
 * the key. The enumerator then returns the final list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;

class EventSearcher : EventSearcherBase, IEventSearcher
{
    /// <summary>
    /// Starts as Unknown2 after construction and becomes Unknown when Read begins. It becomes Ok
    /// only after the rows are loaded and filtered, so an exception leaves it at Unknown.
    /// </summary>
    ErrorCode _lastErrorCode;

    public ErrorCode LastErrorCode
    {
        get { return _lastErrorCode; }
        protected set { _lastErrorCode = value; }
    }
    public EventSearcher(IAccessContext c, Action<IEventSearcher> d = null)
        : base(c)
    {
        this.LastErrorCode = ErrorCode.Unknown2;
    }
    protected List<IEventObject> events;
    public bool Read(EventSchema schema, IScope scope, Clause q, ReadOption options)
    {
        this.LastErrorCode = ErrorCode.Unknown;

        // A fresh list per call, so a second Read drops the previous results instead of adding to
        // them.
        events = new List<IEventObject>();

        using (var c = Connection.CreateCommand())
        {
            var s = new System.Text.StringBuilder(1024);

            var builder = new SqlFieldQueryBuilder(Context, c, StringTableLoader.GetString(129218));

            builder.OnBeforeBuild(false);

            // The bindings are kept in the base field because FillValues reads them for every row.
            fields = builder.BuildMultiValueProperties(schema, scope);
            // Adds the date column when the scope lacks it, so the per-row date data is read along
            // with the chosen fields.
            builder.AddDateTimeFieldIfMissing(schema, scope, ref fields);

            string clauseSql = builder.ToSql(q);

            builder.AppendSelect(s);
            builder.AppendTableHeader(s);
            builder.AppendBlock2(s, clauseSql);

            c.CommandText = s.ToString();
            // Both must be set before the reader loop, because CreateEventObject builds objects
            // from EventSchema and fills values only when scope is not null.
            EventSchema = schema;
            this.scope = scope;

            using (SqlDataReader r = c.ExecuteReader())
            {
                while (r.Read())
                {
                    events.Add(this.CreateEventObject(r));
                }
                // Filtering runs once over the whole result, because expansion needs every row
                // loaded to remove the year-9999 rows and add their copies.
                events = FilterEvents(q, events);
            }
        }

        this.LastErrorCode = ErrorCode.Ok;

        // True only when at least one event remains after expansion. An empty result still sets
        // the error code to Ok.
        return events.Count > 0;
    }

    public IEnumerator<IEventObject> GetEnumerator()
    {
        return events.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return this.GetEnumerator();
    }
}

class EventSearcherBase : AccessBase
{
    protected EventSchema EventSchema;
    protected IScope scope;
    protected List<SecureRecordBase.ColumnBinding> fields;

    /// <summary>
    /// Loads a default event schema so the base is usable before any Read replaces it.
    /// </summary>
    public EventSearcherBase(IAccessContext c)
        : base(c)
    {
        this.EventSchema = ModelHelpers.GetSchema<EventSchema>(c);
    }

    public EventObject CreateEventObject(IDataRecord record)
    {
        EventObject obj = EventSchema.CreateObject<EventObject>();

        // The key comes from the first two columns. When the key has no value the row yields null
        // and no values are filled.
        if (this.TryBuildKey(i => record[i], obj.Key) == false)
            return null;

        if (scope != null)
            FillValues(i => record[i], scope, obj);
        return obj;
    }

    /// <summary>
    /// Column 0 is read as the record id and column 1 as a date, and only that date's year goes
    /// into the key. Example: id 42 and 2021-03-05 give the key (42, 2021).
    /// </summary>
    public bool TryBuildKey(Func<int, object> read, EventKey key)
    {
        int reference_id = SecureRecordBase.DataColumn.ToInt32Value(read(0), null);
        DateTime started = SecureRecordBase.DataColumn.ToDateTimeValue(read(1), null);

        key.Assign(reference_id, started.Year);

        return key.HasValue;
    }

    /// <summary>
    /// Every binding built by the last query is copied from the row into the property with the same
    /// ID. The scope argument is not consulted here.
    /// </summary>
    public void FillValues(Func<int, object> read, IScope scope, EventObject obj)
    {
        foreach (var item in fields)
        {
            item.ReadInto(read, obj[item.ID]);
        }
    }

    /// <summary>
    /// An empty input comes back as the same list. Otherwise the year-9999 events are taken out,
    /// each is replaced by its expansions, and duplicates are removed with Distinct using the
    /// objects' default equality.
    /// </summary>
    public List<IEventObject> FilterEvents(Clause c, List<IEventObject> input)
    {
        if (input.Count == 0)
        {
            return input;
        }
        else
        {
            List<IEventObject> fltr = SelectOpenEnded(input);

            // Except returns a new list, so the caller's list is not changed by the removal or by
            // the appends that follow.
            ExcludeFrom(fltr, ref input);
            foreach (var item in fltr)
            {
                List<IEventObject> sub = ExpandEvent(item, c);

                AppendEvents(sub, ref input);
            }

            return input.Distinct().ToList();
        }
    }

    protected List<IEventObject> SelectOpenEnded(List<IEventObject> union)
    {
        return union
            .Where(x => (x as IMultiValue).Property<DateTimeField>(StringTableLoader.GetString(16539)).Value.Year == 9999).ToList();
    }

    protected void ExcludeFrom(List<IEventObject> union, ref List<IEventObject> all)
    {
        all = all.Except(union).ToList();
    }
    protected void AppendEvents(List<IEventObject> additions, ref List<IEventObject> allEntries)
    {
        allEntries.AddRange(additions);
    }

    /// <summary>
    /// A separate expander per event, because the expander holds the event it copies from.
    /// </summary>
    protected List<IEventObject> ExpandEvent(IEventObject input, Clause clause)
    {
        var checker = new EventClauseExpander(input);
        return checker.Expand(clause);
    }
}

class EventClauseExpander
{
    protected IEventObject Event;
    public EventClauseExpander(IEventObject input)
    {
        Event = input;
    }

    /// <summary>
    /// Clause types are tested in order: logical, then date-time, then event-key. Any other clause
    /// type throws NotImplementedException.
    /// </summary>
    public List<IEventObject> Expand(Clause c)
    {
        switch (c is LogicalClause)
        {
            case true:
                return ExpandLogical((LogicalClause)c);
            default:
                switch (c is DateTimeClause)
                {
                    case true:
                        return ExpandDateTime((DateTimeClause)c);
                    default:
                        switch (c is EventKeyClause)
                        {
                            case true:
                                return ExpandEventKey((EventKeyClause)c);
                            default:
                                throw new NotImplementedException();
                        }
                }
        }
    }

    /// <summary>
    /// Children are expanded one by one and their results are concatenated. Apart from the single
    /// operator ValidateOperator rejects, the result does not depend on the operator.
    /// </summary>
    protected List<IEventObject> ExpandLogical(LogicalClause c)
    {
        ValidateLogical(c);
        var ret = new List<IEventObject>();

        foreach (Clause super in c.Clauses)
        {
            ret.AddRange(Expand(super));
        }
        return ret;
    }

    protected void ValidateLogical(LogicalClause c)
    {
        ValidateOperator(c);
        ValidateSameType(c);
    }

    protected void ValidateOperator(LogicalClause logicalClause)
    {
        if (logicalClause.OP == StringTableLoader.GetString(39371))
            throw new PlainQueryOperatorException(logicalClause.OP);
    }

    /// <summary>
    /// Zero or one child always passes. Otherwise every child must have exactly the runtime type of
    /// the first child, so a subclass mixed with its base type also throws.
    /// </summary>
    protected void ValidateSameType(LogicalClause c)
    {
        int s = c.Clauses.Count;
        if (s > 1)
        {
            var type = c.Clauses.First().GetType();
            foreach (Clause foo in c.Clauses)
            {
                if (foo.GetType() != type)
                    throw new QuerySyntaxException("CheckHomogeneousClauseTypes", "Unknown");
            }
        }
    }

    protected List<IEventObject> ExpandDateTime(DateTimeClause c)
    {
        if (c.OP == StringTableLoader.GetString(18245))
            return this.ExpandDay(c);

        if (c.OP == StringTableLoader.GetString(31543))
            return this.ExpandRange(c);

        throw new PlainQueryOperatorException(c);
    }

    /// <summary>
    /// Returns one copy of the event, moved to the year of the clause's lower bound.
    /// </summary>
    protected List<IEventObject> ExpandDay(DateTimeClause c)
    {
        var ret = new List<IEventObject>();
        IEventObject temp = this.CreateEvent();

        this.ApplyStartDate(c, temp);

        ret.Add(temp);

        return ret;
    }

    protected IEventObject CreateEvent()
    {
        var ret = Event.Schema.CreateObject<IEventObject>();

        Event.CopyTo(ret);

        return ret;
    }

    protected void ApplyStartDate(DateTimeClause c, IEventObject obj)
    {
        DateTime min = GetLowerBound(c);

        this.SetYear(min.Year, obj);
    }

    /// <summary>
    /// Moves the field read by SelectOpenEnded, the second field when the event has it, and the key
    /// to the same year, so the copy stays consistent with TryBuildKey's year.
    /// </summary>
    protected void SetYear(int year, IEventObject t)
    {
        this.SetDateTimeValue(year, (t as IMultiValue).Property<DateTimeField>(StringTableLoader.GetString(16539)));

        if (t.Contains(StringTableLoader.GetString(32044)))
        {
            this.SetDateTimeValue(year, (t as IMultiValue).Property<DateTimeField>(StringTableLoader.GetString(32044)));
        }

        this.SetKeyYear(year, t);
    }

    protected void SetDateTimeValue(int y, DateTimeField field)
    {
        // Keeps month, day and time and changes only the year. A day that does not exist in that
        // year, such as 29 Feb in 2023, becomes the last day of the month.
        int day = Math.Min(field.Value.Day, DateTime.DaysInMonth(y, field.Value.Month));
        field.SetDateTime(new DateTime(y, field.Value.Month, day, field.Value.Hour, field.Value.Minute, field.Value.Second, field.Value.Kind));
    }

    protected void SetKeyYear(int y, IEventObject t)
    {
        t.Key.Assign(t.Key.RecordId, y);
    }

    protected List<IEventObject> ExpandRange(DateTimeClause dateClause)
    {
        return this.ExpandSpan(dateClause);
    }

    /// <summary>
    /// The first copy is added before any upper-bound check, so a range always yields at least one
    /// event.
    /// </summary>
    protected List<IEventObject> ExpandSpan(DateTimeClause c)
    {
        var ret = new List<IEventObject>();

        var temp = this.ExpandNextYear(c);

        ret.Add(temp);
        this.AddYearlyEvents(c, ref ret);

        return ret;
    }

    /// <summary>
    /// Picks the first yearly date not before the lower bound. Example: with a date of 03-05 10:00
    /// and a lower bound of 2024-06-01, 2024-03-05 is earlier, so the copy uses 2025.
    /// </summary>
    protected IEventObject ExpandNextYear(DateTimeClause d)
    {
        var min = this.GetLowerBound(d);

        IEventObject temp = Event.Schema.CreateObject<IEventObject>();
        Event.CopyTo(temp);

        this.SetYear(min.Year, temp);

        if ((temp as IMultiValue).Property<DateTimeField>(StringTableLoader.GetString(16539)).Value < min)
        {
            temp = this.CreateEvent();
            this.SetYear(min.Year + 1, temp);
        }

        return temp;
    }

    protected void AddYearlyEvents(DateTimeClause c, ref List<IEventObject> ret)
    {
        var max = GetUpperBound(c);

        // The clone starts one year after the first copy and is the loop counter. Cloning keeps
        // that advance from changing the first event.
        DateTimeField dt = CloneNextYear((ret.First() as IMultiValue).Property<DateTimeField>(StringTableLoader.GetString(16539)));

        // Example: with a first copy in 2025-03-05 and an upper bound of 2027-12-31, copies for
        // 2026 and 2027 are added, and 2028 ends the loop.
        while (dt.Value <= max)
        {
            IEventObject tempd = this.CreateEvent();

            this.SetYear(dt.Value.Year, tempd);
            ret.Add(tempd);

            this.SetDateTimeValue(dt.Value.Year + 1, dt);
        }
    }

    /// <summary>
    /// ConvertToAllDay fills the out value from LowerItem with -1. GetUpperBound passes UpperItem
    /// with 1 instead.
    /// </summary>
    protected DateTime GetLowerBound(DateTimeClause dateClause)
    {
        IDateTimeValue dateTimeValue = null;
        dateClause.ConvertToAllDay(dateClause.LowerItem, -1, ref dateTimeValue);
        return dateTimeValue.Value;
    }

    protected DateTime GetUpperBound(DateTimeClause dateClause)
    {
        IDateTimeValue dateTimeValue = null;
        dateClause.ConvertToAllDay(dateClause.UpperItem, 1, ref dateTimeValue);
        return dateTimeValue.Value;
    }

    protected DateTimeField CloneNextYear(DateTimeField field)
    {
        DateTimeField i = field.Schema.CreateObject<DateTimeField>();
        field.CopyTo(i);
        SetDateTimeValue(i.Value.Year + 1, i);
        return i;
    }

    protected List<IEventObject> ExpandEventKey(EventKeyClause c)
    {
        if (c.OP == StringTableLoader.GetString(18245))
            return this.ExpandKeyOnce(c);

        throw new PlainQueryOperatorException(c);
    }

    /// <summary>
    /// Returns one copy moved to the year of the clause's LowerItem. The rest of its date is kept.
    /// </summary>
    protected List<IEventObject> ExpandKeyOnce(EventKeyClause c)
    {
        var ret = new List<IEventObject>();
        IEventObject temp = this.CreateEvent();
        this.ApplyKeyYear(c, temp);
        ret.Add(temp);
        return ret;
    }

    protected void ApplyKeyYear(EventKeyClause c, IEventObject t)
    {
        this.SetYear(c.LowerItem.Year, t);
    }
}
