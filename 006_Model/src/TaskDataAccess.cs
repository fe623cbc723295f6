/*
 * Builds filter strings for task queries and copies task records to and from task objects whose
 * fields follow a schema. TaskQueryHandler narrows the base query builder. It sends
 * address-book-entry clauses to its own key builder, limits which operators each clause type
 * accepts, doubles single quotes in literals, and puts the current user's ID in place of
 * current-user expressions. TaskMapper walks the requested field paths and picks a copy routine
 * for each path by its name or its schema type: FillTaskObject reads from a Task and MapToTask
 * writes to one. Due date and alarm get special handling because the record keeps a timeless flag
 * and stores the alarm as minutes before the due date.
 */
using Valraria;
using Valraria.Data;
using Valraria.Model;
using Valraria.Model.Query;
using Valraria.Model.Access;
using Valraria.Model.Security;
using System;
using System.Collections.Generic;
using System.Linq;
using MxObject = Valraria.Model.MxObject;
using MxException = Valraria.Model.MxException;

class TaskQueryHandler : ValrariaDataQueryHandler<ITaskObject>
{
    public TaskQueryHandler(IAccessContext context, IDateTimeContext datetimeContext) : base(context, datetimeContext)
    {
    }

    /// <summary>
    /// Address-book-entry clauses are built here and every other clause goes to the base
    /// dispatcher.
    /// </summary>
    public override string Do(Clause clauses)
    {
        if (clauses is AbEntryClause) return BuildAbEntryQuery(clauses as AbEntryClause);
        return base.Do(clauses);
    }

    /// <summary>
    /// For each scope path of the object, the path chosen through the string table has its value
    /// cast to AbEntryObject, which throws if the value is another type, and gets a key condition
    /// appended to ops. After the loop, the base handler still receives the same object and the
    /// same ops list.
    /// </summary>
    protected override void ObjectClauseHandler(string op, IObject o, ref List<string> ops)
    {
        foreach (var scope in o.GetScope())
        {
            IValue v = o[scope];
            if (scope == StringTableLoader.GetString(16642))
            {
                AbEntryObject t = (AbEntryObject)v;
                ops.Add(BuildAbEntryQuery(new AbEntryClause(op, t.Schema, t)));
                continue;
            }
        }

        base.ObjectClauseHandler(op, o, ref ops);
    }

    /// <summary>
    /// Only the first item's scope is read, and it is taken as the scope for every item, so an
    /// empty list throws at items[0]. Each item's value at the matching path is cast and collected
    /// into one multi-item clause.
    /// </summary>
    protected override void ObjectClauseHandler(string op, List<IObject> items, ref List<string> ops)
    {
        foreach (var scope in items[0].GetScope())
        {
            IValue v = items[0][scope];
            if (scope == StringTableLoader.GetString(16642))
            {
                ops.Add(BuildAbEntryQuery(new AbEntryClause(op, ((AbEntryObject)v).Schema, items.ConvertAll(x => (AbEntryObject)x[scope]))));
                continue;
            }
        }

        base.ObjectClauseHandler(op, items, ref ops);
    }

    /// <summary>
    /// Only EQUAL and IN pass, and the clause and its lower item must both hold values. Any other
    /// operator, or a missing value, throws ValrariaDataFieldQueryException.
    /// </summary>
    public string BuildAbEntryQuery(AbEntryClause c)
    {
        if (c.OP != Clause.EQUAL && c.OP != Clause.IN)
        {
            throw new ValrariaDataFieldQueryException(ErrorCode.QueryInvalidOperator, c);
        }
        if (!c.HasValue || !c.LowerItem.HasValue)
        {
            throw new ValrariaDataFieldQueryException(ErrorCode.QueryNullValue, c);
        }
        // The operator check above means this branch is IN: BuildEnum renders every item through
        // BuildAbEntryKey and joins the results with the clause's operator.
        if (c.OP != Clause.EQUAL)
        {
            return BuildEnum(GetValrariaDataOp(c), c.Items, x => BuildAbEntryKey(c, x));
        }

        return BuildAbEntryKey(c, c.LowerItem);
    }

    /// <summary>
    /// An entry can only be matched by its own key. Its scope must be exactly SELF, so a scope of
    /// {SELF, name} throws QueryFieldNotQueryable with "name" listed, because SELF is left out of
    /// the joined names.
    /// </summary>
    private static string BuildAbEntryKey(AbEntryClause c, IAbEntryObject item)
    {
        IEnumerable<string> scope = item.GetScope();
        if (scope.Count() == 1 && scope.ElementAt(0) == MxObject.SELF)
        {
            return MxSearchString.MakeKEY(item.Key.Value);
        }

        throw new ValrariaDataFieldQueryException(ErrorCode.QueryFieldNotQueryable, c, String.Join(",", scope.Except(new List<string>() { MxObject.SELF })));
    }

    /// <summary>
    /// The checks run in this order: the operator is allowed by the schema, the clause has a value,
    /// every item has a key, and the operator is EQUAL or IN. The first check that fails decides
    /// the error code.
    /// </summary>
    protected override string Build(MxEntityKeyClause o)
    {

        if (!o.Schema.Queryable.Contains(o.OP))
        {
            throw new ValrariaDataFieldQueryException(ErrorCode.QueryInvalidOperator, o);
        }
        if (!o.HasValue)
        {
            throw new ValrariaDataFieldQueryException(ErrorCode.QueryNullValue, o);
        }
        if (o.Items.Exists(x => x.HasKey == false))
        {
            throw new ValrariaDataFieldQueryException(ErrorCode.QueryNullValue, o);
        }
        if ((o.OP != Clause.EQUAL && o.OP != Clause.IN))
        {
            throw new ValrariaDataFieldQueryException(ErrorCode.QueryInvalidOperator, o);
        }

        if (o.OP == Clause.EQUAL)
        {
            // For an OR-related EQUAL whose value parses as an AbEntryKey, the condition compares
            // the other bracketed column. If the value does not parse, the code falls through to
            // the KeyField comparison.
            if (o.OrRelated)
            {
                var k = new AbEntryKey();
                if (k.TryParse(o.LowerItem.Value))
                {
                    return $"[核心.表項1] = '{EscapeLiteral(o.LowerItem.Value)}'";
                }
            }
            return $"[KeyField] = '{EscapeLiteral(o.LowerItem.Value)}'";
        }
        // For IN, each item becomes its own KeyField equality, and BuildEnum combines them.
        return BuildEnum(GetValrariaDataOp(o), o.Items, (x) => $"[KeyField] = '{EscapeLiteral(x.Value)}'");
    }

    /// <summary>
    /// Doubles each single quote so the value stays inside its quoted literal, for example O'Neil
    /// becomes O''Neil. A null value returns null, which string interpolation renders as an empty
    /// literal ''.
    /// </summary>
    private static string EscapeLiteral(string value)
    {
        return value?.Replace("'", "''");
    }

    /// <summary>
    /// String clauses accept only the one operator read from the string table. Every other operator
    /// throws before the base builder runs.
    /// </summary>
    protected override string Build(StringClause o)
    {
        if (o.OP != StringTableLoader.GetString(17649))
        {
            throw new ValrariaDataFieldQueryException(ErrorCode.QueryInvalidOperator, o);
        }

        return base.Build(o);
    }

    /// <summary>
    /// Only the inclusive bounds &lt;= and &gt;= are accepted. Equality and strict comparisons on
    /// dates throw.
    /// </summary>
    protected override string Build(DateTimeClause o)
    {
        if (!(o.OP == Clause.LESS_OR_EQUAL || o.OP == Clause.GREATER_OR_EQUAL))
        {
            throw new ValrariaDataFieldQueryException(ErrorCode.QueryInvalidOperator, o);
        }

        return base.Build(o);
    }

    /// <summary>
    /// Only the task's own UID field gets the rules below. Any other UID field goes to the base
    /// builder unchanged.
    /// </summary>
    protected override string Build(UidKeyClause o)
    {
        if (o.Schema.Code.MaxID != MxTask.UID)
        {
            return base.Build(o);
        }

        if (!o.Schema.Queryable.Contains(o.OP))
        {
            throw new ValrariaDataFieldQueryException(ErrorCode.QueryInvalidOperator, o);
        }

        if (o.OP != Clause.EQUAL && o.OP != Clause.IN && o.OP != Clause.UID_SCOPE_NOT_HIT)
        {
            throw new ValrariaDataFieldQueryException(ErrorCode.QueryInvalidOperator, o);
        }

        string c = null;
        // For IN, each UID is rendered by FilterUserQueryBuilder, so an item without a value adds
        // a false condition instead of throwing.
        if (o.OP == Clause.IN)
        {
            c = BuildEnum(GetValrariaDataOp(o), o.Items, FilterUserQueryBuilder);
        }
        else
        {
            // With no value, the operator text alone is put in parentheses.
            if (!o.LowerItem.HasValue)
            {
                c = $"({GetValrariaDataOp(o)})";
            }
            else
            {
                // The clause's item is overwritten in place with the current user's ID, so
                // anything that reads this clause later sees the concrete ID, not the expression.
                if (UidKey.IsCurrentUserExpression(o.LowerItem))
                {
                    o.LowerItem.Assign(Context.CurrentUserId);
                }

                c = $"({GetValrariaDataOp(o)} '{EscapeLiteral(o.LowerItem.Value)}')";
            }
        }

        return c;
    }

    /// <summary>
    /// Mutable fields cannot take part in OR-related queries. Only non-OR clauses reach the base
    /// builder.
    /// </summary>
    protected override string Build(MutableClause o)
    {
        if (o.OrRelated)
        {
            throw new ValrariaDataFieldQueryException(ErrorCode.OrRelatedNotSupportFieldQuery, o);
        }
        return base.Build(o);
    }

    /// <summary>
    /// Valued items compare the bracketed ID column, after a current-user expression is swapped in
    /// place for the real ID. An item with no value gives the literal "(false)", which matches no
    /// rows inside the enumeration.
    /// </summary>
    private string FilterUserQueryBuilder(UidKey o)
    {
        if (o.HasValue)
        {
            if (UidKey.IsCurrentUserExpression(o))
            {
                o.Assign(Context.CurrentUserId);
            }
            return $"[指派者ID] = '{EscapeLiteral(o.Value)}'";
        }

        return "(false)";
    }
}

class TaskMapper : FieldMapper
{
    /// <summary>
    /// Stays null until SetSecurity runs. The TaskSecStatusSchema branch of FillTaskObject passes
    /// it to the field's Update.
    /// </summary>
    protected TaskSecHandler securityHandler;
    /// <summary>
    /// Created on first use by TaskAccessInstance and released in Dispose.
    /// </summary>
    protected TaskAccess taskAccess;

    public TaskMapper(AccessContext c) : base(c)
    {

    }

    public void SetSecurity(ISecContext ctx)
    {
        securityHandler = new TaskSecHandler(ctx);
    }

    /// <summary>
    /// The key is parsed only when SELF is in the scope, and a key that fails to parse throws
    /// InvalidKeyException. The other paths are filled by FillTaskObject.
    /// </summary>
    protected ITaskObject MapToTaskObject(Task task, TaskSchema tschema, IScope scope)
    {
        TaskObject o = tschema.CreateObject<TaskObject>();

        if (scope.Contains(MxObject.SELF))
        {
            if (!o.Key.TryParse(task.Key))
            {
                throw new InvalidKeyException();
            }
        }

        return FillTaskObject(task, scope, o);
    }

    /// <summary>
    /// Paths are matched in order. The due-date and alarm name checks come before the type checks,
    /// so those two DateTime fields skip the generic DateTimeSchema copy. The Boolean check comes
    /// before the MxTask.ID check. Most branches look up the record field with the schema code's
    /// MaxID.
    /// </summary>
    protected ITaskObject FillTaskObject(Task task, IScope scope, ITaskObject o)
    {
        foreach (var g in scope.GetScope())
        {
            if (g == MxObject.SELF)
            {
                continue;
            }
            MxFieldSchema fs = o.Schema[g];

            if (g == ITaskObject.SchemaPaths.DueDateString)
            {
                MapDateTime(task, o.Property<DateTimeField>(g));
                continue;
            }

            if (g == ITaskObject.SchemaPaths.AlarmString)
            {
                MapAlarm(task, o.Property<DateTimeField>(g));
                continue;
            }

            if (fs is Valraria.Model.BooleanSchema)
            {
                CopyFieldToBoolean(task.FieldList[fs.Code.MaxID], o.Property<BooleanFieldValue>(g), scope.GetPropertyScope(g));
                continue;
            }

            // A field whose code includes MxTask.ID takes its text from the record field named
            // through the string table. This check runs before the StringSchema branch, so the
            // generic string copy never handles that field.
            if (fs.Code.Any(MxTask.ID))
            {
                MapTaskText(task, o.Property<StringValue>(g));
                continue;
            }

            if (fs is StringSchema)
            {
                CopyStringField((MxString)(task.FieldList[fs.Code.MaxID]), o.Property<StringValue>(g));
                continue;
            }

            if (fs is UidKeySchema)
            {
                ParseUidFromString((MxString)(task.FieldList[fs.Code.MaxID]), true, o.Property<UidKey>(g));
                continue;
            }

            if (fs is DateTimeSchema)
            {
                CopyFieldToDateTime((MxDateTime)(task.FieldList[fs.Code.MaxID]), o.Property<DateTimeField>(g));
                continue;
            }

            if (fs is IntegerSchema)
            {
                CopyIntegerField((MxInteger)(task.FieldList[fs.Code.MaxID]), o.Property<IntegerField>(g), scope.GetPropertyScope(g));
                continue;
            }

            // Only the key of the related entry or lead is filled, and a null record key clears
            // the property.
            if (fs is AbEntrySchema)
            {
                if (task.ParentContactKey.IsNull)
                {
                    o.Property<IAbEntryObject>(g).Clear();
                    continue;
                }
                o.Property<IAbEntryObject>(g).Key.TryParse(task.ParentContactKey.Value);
                continue;
            }

            if (fs is LeadSchema)
            {
                if (task.LeadKey.IsNull)
                {
                    o.Property<ILeadObject>(g).Clear();
                    continue;
                }
                o.Property<ILeadObject>(g).Key.TryParse(task.LeadKey.Value);
                continue;
            }

            // Entity-key fields other than the parent contact key and the lead key are skipped and
            // keep their current value.
            if (fs is MxEntityKeySchema)
            {
                if (fs.Code.Any(MxTask.PARENT_KEY))
                {
                    if (task.ParentContactKey.IsNull)
                    {
                        o.Property<AbEntryKey>(g).Clear();
                        continue;
                    }
                    o.Property<AbEntryKey>(g).TryParse(task.ParentContactKey.Value);
                    continue;
                }

                if (fs.Code.Any(MxTask.LEAD_KEY))
                {
                    if (task.LeadKey.IsNull)
                    {
                        o.Property<LeadKey>(g).Clear();
                        continue;
                    }
                    o.Property<LeadKey>(g).TryParse(task.LeadKey.Value);
                    continue;
                }
                continue;
            }

            if (fs is TaskSecStatusSchema)
            {
                o.Property<TaskSecStatusField>(g).Update(securityHandler, task.GetSecDescriptor(), scope.GetPropertyScope(g));
                continue;
            }

            // When the record's TYPE text is empty the property is left untouched. Otherwise it is
            // set from the OPTION_TYPE field.
            if (fs is MutableSchema)
            {
                if (String.IsNullOrEmpty(((MxString)(task.FieldList[MxTask.TYPE])).Value))
                {
                    continue;
                }
                AssignStringToMutable((MxString)(task.FieldList[MxTask.OPTION_TYPE]), o.Property<Mutable>(g));
                continue;
            }
        }
        return o;
    }

    /// <summary>
    /// An empty or null field text gives String.Empty; otherwise the text is copied as is.
    /// </summary>
    protected void MapTaskText(Task task, IStringValue o)
    {

        string buff = task.FieldList[StringTableLoader.GetString(55472)].ToString();

        if (String.IsNullOrEmpty(buff))
        {
            o.Value = String.Empty;
            return;
        }

        o.Value = buff;
    }

    /// <summary>
    /// An Alarm value of zero or less clears the field. For a timeless task, the lead date-time is
    /// read into a temporary field, treated as local time in the context's time zone, and converted
    /// to UTC. MapLeadMinutes does the reverse conversion when saving.
    /// </summary>
    protected void MapAlarm(Task task, DateTimeField o)
    {
        if (task.Alarm.Value <= 0)
        {
            o.Clear();
            return;
        }
        DateTimeField t;
        if (task.Timeless.Value)
        {
            t = new DateTimeField(o.Schema);
            CopyFieldToDateTime(task.LeadDateTime, t);
            DateTime rt = new DateTime(t.Value.Ticks);
            rt = TimeZoneInfo.ConvertTimeToUtc(rt, o.Schema.AContext.DateTimeContext.TimeZoneInfo);
            o.Value = rt;
            return;
        }

        CopyFieldToDateTime(task.LeadDateTime, o);
    }

    /// <summary>
    /// A missing or null DateTime clears the field. A parse failure returns and leaves the field as
    /// it was. A time-bound task needs both a valid date and a valid time, or NotSupportedException
    /// is thrown. A timeless task parses only the date part and sets a date-only value.
    /// </summary>
    protected void MapDateTime(Task task, DateTimeField o)
    {
        MxDateTime dt = task.DateTime;
        if (dt == null)
        {
            o.Clear();
            return;
        }

        if (!dt.IsNull)
        {
            DateTime d;
            if (!task.Timeless.Value) //time-bound
            {
                bool dateValid;
                bool timeValid;
                if (!DateTimeSchema.TryParseAny(out d, out dateValid, out timeValid, $"{task.DateTime.DateValue} {task.DateTime.TimeValue}", o.Schema.DateTimeContext.IsDatabaseUtc))
                {
                    return;
                }
                if (dateValid && timeValid)
                {
                    o.SetDateTime(d);
                    return;
                }
                throw new NotSupportedException();
            }

            //timeless
            if (!DateTimeSchema.TryParseFallback(out d, task.DateTime.DateValue, o.Schema.DateTimeContext.IsDatabaseUtc))
            {
                return;
            }
            o.SetDate(d);
            return;
        }
        o.Clear();
    }

    /// <summary>
    /// Writes the object back to the record for the requested paths. Only Boolean, string, UID,
    /// DateTime and integer fields are written, besides due date and alarm. The alarm reads the due
    /// date from the object, not the record, so the order of paths does not matter.
    /// </summary>
    protected Task MapToTask(ITaskObject o, IScope scope, Task task)
    {
        foreach (var g in scope.GetScope())
        {
            if (g == MxObject.SELF)
            {
                continue;
            }
            MxFieldSchema fs = o.Schema[g];

            if (g == ITaskObject.SchemaPaths.DueDateString)
            {
                MapTimelessDate(o.Property<DateTimeField>(g), task);
                continue;
            }

            if (g == ITaskObject.SchemaPaths.AlarmString)
            {
                MapLeadMinutes(o.Property<DateTimeField>(g), o.Property<DateTimeField>(ITaskObject.SchemaPaths.DueDateString), task);
                continue;
            }

            if (fs is Valraria.Model.BooleanSchema)
            {
                CopyBooleanToField(o.Property<BooleanFieldValue>(g), task.FieldList[fs.Code.MaxID]);
                continue;
            }

            if (fs is StringSchema)
            {
                CopyStringValue(o.Property<StringValue>(g), (MxString)(task.FieldList[fs.Code.MaxID]));
                continue;
            }

            if (fs is UidKeySchema)
            {
                CopyUidToString(o.Property<UidKey>(g), (MxString)(task.FieldList[fs.Code.MaxID]), true);
                continue;
            }

            if (fs is DateTimeSchema)
            {
                CopyDateTimeToField(o.Property<DateTimeField>(g), (MxDateTime)(task.FieldList[fs.Code.MaxID]));
                continue;
            }

            if (fs is IntegerSchema)
            {
                CopyIntegerValue(o.Property<IntegerField>(g), (MxInteger)(task.FieldList[fs.Code.MaxID]));
                continue;
            }
        }
        return task;
    }

    /// <summary>
    /// Stores the alarm as whole minutes before the due date. A due time of 10:00 with an alarm at
    /// 09:30 gives LeadMinutes 30 and Alarm 1. The cast truncates, so 90.5 minutes is stored as 90.
    /// For a date-only due date, the UTC alarm is first converted to the context's local time. An
    /// alarm later than the due date throws. When there is no alarm, Alarm is set to 0 and
    /// LeadMinutes is left as it was.
    /// </summary>
    internal void MapLeadMinutes(DateTimeField a, DateTimeField ddate, Task task)
    {
        if (a.HasValue)
        {
            if (!ddate.HasTime) //timeless, no hour or minute
            {
                DateTime t = new DateTime(a.Value.Ticks, DateTimeKind.Unspecified);
                t = TimeZoneInfo.ConvertTimeFromUtc(t, a.Schema.AContext.DateTimeContext.TimeZoneInfo);
                if (t > ddate.Value)
                {
                    throw new MxException("");
                }
                task.LeadMinutes.Value = (int)(ddate.Value - t).TotalMinutes;
                task.Alarm.Value = 1;
                return;
            }

            if (a.Value > ddate.Value)
            {
                throw new MxException("");
            }

            task.LeadMinutes.Value = (int)(ddate.Value - a.Value).TotalMinutes;

            task.Alarm.Value = 1;
            return;
        }
        task.Alarm.Value = 0;
    }

    /// <summary>
    /// Nothing is written when the record has no DateTime. A value with both date and time is
    /// stored in the full internal format with Timeless set to false. A date-only value uses the
    /// date format with Timeless set to true. A value with neither part throws. An empty field
    /// stores an empty string and leaves Timeless unchanged.
    /// </summary>
    protected void MapTimelessDate(DateTimeField t, Task task)
    {
        MxDateTime o = task.DateTime;
        if (o == null)
        {
            return;
        }

        if (t.HasValue)
        {
            if (t.HasDate && t.HasTime)
            {
                DateTime d = t.Value;
                o.Value = d.ToString(MaxApiDefines.DATETIME_INTERNAL_FORMAT);
                task.Timeless.Value = false;
                return;
            }

            if (t.HasDate) // only date
            {
                DateTime d = t.Value;
                o.Value = d.ToString(MaxApiDefines.DATE_INTERNAL_FORMAT);
                task.Timeless.Value = true;
                return;
            }

            throw new NotSupportedException();
        }

        o.Value = ""; //clear
        return;
    }

    /// <summary>
    /// The task access is disposed only on an explicit dispose. Setting it to null means a repeated
    /// Dispose skips it, though a later read of TaskAccessInstance would create a new one.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (taskAccess != null)
            {
                taskAccess.Dispose();
                taskAccess = null;
            }
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Created on the first read from the access context's data layer with its login string, then
    /// reused until Dispose.
    /// </summary>
    protected TaskAccess TaskAccessInstance
    {
        get
        {
            if (taskAccess is null)
            {
                taskAccess = accessContext.ValrariaData.CreateTaskAccess(accessContext.LoginString);
            }

            return taskAccess;
        }
    }
}
