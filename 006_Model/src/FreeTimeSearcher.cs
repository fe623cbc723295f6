/*
 * Answers free-time queries by turning them into an appointment search, then emitting free-time
 * objects for the users, location and resources each matching appointment names. Read rewrites the
 * requested scope and clause against a new appointment schema. While rewriting a key clause it
 * records every requested key in freeTimeKeys, and enumeration emits objects only for participants
 * whose key is in that set. The inner appointment searcher is created on first use, shared by
 * Read, SetSecurity and enumeration, and disposed with this object. Read must run before
 * enumerating, because the schema and key set it stores drive the output.
 */
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using Valraria.Model.Security;
using System;
using System.Collections.Generic;

internal class FreeTimeSearcher : MxDisposable, IFreeTimeSearcher, ISearcher<IFreeTimeObject>, IAccess, IDisposable, IEnumerable<IFreeTimeObject>, System.Collections.IEnumerable
{
    private ErrorCode lastErrorCode;

    protected IAccessContext accessContext;

    protected FreeTimeSchema freeTimeSchema;

    protected IScope scope;

    /// <summary>
    /// Stays null until ApptSearcher creates it; Dispose checks for null so a searcher that was
    /// never used is not disposed.
    /// </summary>
    protected IAppointmentSearcher appointmentSearcher;

    /// <summary>
    /// Filled by BuildClause and cleared at the start of each Read; GetEnumerator uses it to decide
    /// which participants produce output, so a query with no key clause yields no objects.
    /// </summary>
    protected HashSet<FreeTimeKey> freeTimeKeys = new HashSet<FreeTimeKey>();

    public ErrorCode LastErrorCode
    {
        get
        {
            return lastErrorCode;
        }
        protected set
        {
            lastErrorCode = value;
        }
    }

    public FreeTimeSearcher(IAccessContext context, Action<IFreeTimeSearcher> initialize = null)
    {
        // Stays Unknown2 until a Read runs; Read then moves it to Unknown and later to Ok.
        LastErrorCode = ErrorCode.Unknown2;
        accessContext = context;
        // The callback receives the instance after the context is stored, so it can already use
        // the access context.
        if (initialize != null)
        {
            initialize(this);
        }
    }

    public bool Read(FreeTimeSchema schema, IScope scope, Clause q, ReadOption options)
    {
        LastErrorCode = ErrorCode.Unknown;
        freeTimeSchema = schema;
        this.scope = scope;
        // Cleared before BuildClause refills it, so keys from an earlier Read do not affect this
        // one's filtering.
        freeTimeKeys.Clear();
        AppointmentSchema schema2 = new AppointmentSchema(accessContext, new FieldCode(StringTableLoader.GetString(25917)));
        LastErrorCode = ErrorCode.Ok;
        // The caller's options are not passed on: the appointment read always uses
        // ReadOption.None, and its bool is what this method returns.
        return ApptSearcher.Read(schema2, BuildScope(scope), BuildClause(schema2, q), ReadOption.None);
    }

    public void SetSecurity(ISecContext sctx)
    {
        ApptSearcher.SetSecurity(sctx);
    }

    /// <summary>
    /// No paging: every match comes from a single appointment read, and GetNextPageKey always
    /// returns null.
    /// </summary>
    public virtual bool IsPagingSupported()
    {
        return false;
    }

    public virtual string GetNextPageKey(ReadOption options)
    {
        return null;
    }

    public IEnumerator<IFreeTimeObject> GetEnumerator()
    {
        // Lazy iterator that walks the appointment searcher's results on each enumeration; a
        // participant found in several appointments produces one object per appointment.
        foreach (IAppointmentObject appointment in ApptSearcher)
        {
            foreach (ApptUserObject user in appointment.Property<ApptUserEnumField>(StringTableLoader.GetString(49840)))
            {
                FreeTimeObject userFreeTime = freeTimeSchema.CreateObject<FreeTimeObject>();
                // The key pairs a type string with the user's uid, in the same form BuildClause
                // stored for user keys, so Contains can match it.
                userFreeTime.Key.Assign(StringTableLoader.GetString(26043), user.Key.Uid);
                if (!freeTimeKeys.Contains(userFreeTime.Key))
                {
                    continue;
                }

                // For an appointment the caller cannot read, the user still gets an entry with
                // three copied fields, and the integer-property check below is skipped.
                if (!appointment.SecStatus.CanRead)
                {
                    appointment[StringTableLoader.GetString(16539)].CopyTo(userFreeTime[StringTableLoader.GetString(16539)]);
                    appointment[StringTableLoader.GetString(32044)].CopyTo(userFreeTime[StringTableLoader.GetString(32044)]);
                    appointment[StringTableLoader.GetString(32052)].CopyTo(userFreeTime[StringTableLoader.GetString(32052)]);
                    yield return userFreeTime;
                    continue;
                }

                // In readable appointments, users whose integer property equals 2 are left out
                // entirely.
                if (user.Property<IntegerValue>(StringTableLoader.GetString(8431)).Value == 2)
                {
                    continue;
                }

                appointment[StringTableLoader.GetString(16539)].CopyTo(userFreeTime[StringTableLoader.GetString(16539)]);
                appointment[StringTableLoader.GetString(32044)].CopyTo(userFreeTime[StringTableLoader.GetString(32044)]);
                // Only readable appointments supply this fourth field, copied from entry 32036
                // into the object's entry 16462.
                appointment[StringTableLoader.GetString(32036)].CopyTo(userFreeTime[StringTableLoader.GetString(16462)]);
                appointment[StringTableLoader.GetString(32052)].CopyTo(userFreeTime[StringTableLoader.GetString(32052)]);
                yield return userFreeTime;
            }

            // A location is optional; it is emitted only when the appointment has a value for it
            // and its key was requested.
            if (appointment.HasPropertyValue(StringTableLoader.GetString(49854)))
            {
                FreeTimeObject locationFreeTime = freeTimeSchema.CreateObject<FreeTimeObject>();
                locationFreeTime.Key.Assign(StringTableLoader.GetString(17688), appointment.Property<LocationObject>(StringTableLoader.GetString(49854)).Key.Uid);
                if (freeTimeKeys.Contains(locationFreeTime.Key))
                {
                    appointment[StringTableLoader.GetString(16539)].CopyTo(locationFreeTime[StringTableLoader.GetString(16539)]);
                    appointment[StringTableLoader.GetString(32044)].CopyTo(locationFreeTime[StringTableLoader.GetString(32044)]);
                    // The extra field is added only for readable appointments; otherwise the
                    // location entry carries three fields.
                    if (appointment.SecStatus.CanRead)
                    {
                        appointment[StringTableLoader.GetString(32036)].CopyTo(locationFreeTime[StringTableLoader.GetString(16462)]);
                    }

                    appointment[StringTableLoader.GetString(32052)].CopyTo(locationFreeTime[StringTableLoader.GetString(32052)]);
                    yield return locationFreeTime;
                }
            }

            // Appointments without a resource value end here, after their users and location are
            // handled.
            if (!appointment.HasPropertyValue(StringTableLoader.GetString(49735)))
            {
                continue;
            }

            foreach (ResourceObject resource in appointment.Property<ResourceEnumField>(StringTableLoader.GetString(49735)))
            {
                FreeTimeObject resourceFreeTime = freeTimeSchema.CreateObject<FreeTimeObject>();
                resourceFreeTime.Key.Assign(StringTableLoader.GetString(50193), resource.Key.Uid);
                if (!freeTimeKeys.Contains(resourceFreeTime.Key))
                {
                    continue;
                }

                appointment[StringTableLoader.GetString(16539)].CopyTo(resourceFreeTime[StringTableLoader.GetString(16539)]);
                appointment[StringTableLoader.GetString(32044)].CopyTo(resourceFreeTime[StringTableLoader.GetString(32044)]);
                if (appointment.SecStatus.CanRead)
                {
                    appointment[StringTableLoader.GetString(32036)].CopyTo(resourceFreeTime[StringTableLoader.GetString(16462)]);
                }

                appointment[StringTableLoader.GetString(32052)].CopyTo(resourceFreeTime[StringTableLoader.GetString(32052)]);
                yield return resourceFreeTime;
            }
        }
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && appointmentSearcher != null)
        {
            appointmentSearcher.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Always adds six fixed entries, then lowercases each requested entry and matches it: 54373
    /// adds fixed entry 31882, 49820 and 49830 are added as given, 54431 is added with its own
    /// property sub-scope, and 16879, 29200 and anything else add nothing.
    /// </summary>
    protected IScope BuildScope(IScope requested)
    {
        Scope scope = new Scope();
        scope.Add(StringTableLoader.GetString(16879));
        scope.Add(StringTableLoader.GetString(189556));
        scope.Add(StringTableLoader.GetString(189447));
        scope.Add(StringTableLoader.GetString(189456));
        scope.Add(StringTableLoader.GetString(70088));
        scope.Add(StringTableLoader.GetString(70184));
        foreach (string item in requested.GetScope())
        {
            string text = item.ToLower();
            if (!(text == StringTableLoader.GetString(16879)) && !(text == StringTableLoader.GetString(29200)))
            {
                if (!(text == StringTableLoader.GetString(54373)))
                {
                    if (text == StringTableLoader.GetString(49820) || text == StringTableLoader.GetString(49830))
                    {
                        // The original item is added, not the lowercased text, so its casing is
                        // kept.
                        scope.Add(item);
                    }
                    else if (text == StringTableLoader.GetString(54431))
                    {
                        scope.Add(item, requested.GetPropertyScope(item));
                    }

                    continue;
                }

                scope.Add(StringTableLoader.GetString(31882));
            }
        }

        return scope;
    }

    /// <summary>
    /// Rewrites a free-time clause tree against the appointment schema; null or unrecognised
    /// non-field clauses give null, and any other field clause throws QueryFieldNotQueryable.
    /// </summary>
    protected Clause BuildClause(AppointmentSchema schema, Clause query)
    {
        Clause result;
        if (query is FreeTimeKeyClause)
        {
            FreeTimeKeyClause freeTimeKeyClause = (FreeTimeKeyClause)query;
            LogicalClause logicalClause = new LogicalClause(StringTableLoader.GetString(39376));
            // One uid clause per participant kind (users, location, resources), each aimed at the
            // uid sub-field of the matching appointment field.
            UidKeyClause uidKeyClause = new UidKeyClause(StringTableLoader.GetString(18253), (schema[StringTableLoader.GetString(30096)] as ApptUserEnumSchema).Item[StringTableLoader.GetString(16533)] as UidKeySchema);
            UidKeyClause uidKeyClause2 = new UidKeyClause(StringTableLoader.GetString(18253), (schema[StringTableLoader.GetString(17688)] as LocationSchema)[StringTableLoader.GetString(16533)] as UidKeySchema);
            UidKeyClause uidKeyClause3 = new UidKeyClause(StringTableLoader.GetString(18253), (schema[StringTableLoader.GetString(53112)] as ResourceEnumSchema).Item[StringTableLoader.GetString(16533)] as UidKeySchema);
            // Example: keys for two users and one resource give the first clause 2 values and the
            // third clause 1, leave the location clause empty, and add all three keys to
            // freeTimeKeys.
            foreach (FreeTimeKey item in freeTimeKeyClause.Items)
            {
                if (ModelHelpers.EqualSysCaseless(item.Type, StringTableLoader.GetString(26043)))
                {
                    uidKeyClause.AddValue((schema[StringTableLoader.GetString(30096)] as ApptUserEnumSchema).Item[StringTableLoader.GetString(16533)].CreateObject<UidKey>((UidKey key) => key.Assign(item.Uid)));
                }
                else if (ModelHelpers.EqualSysCaseless(item.Type, StringTableLoader.GetString(17688)))
                {
                    uidKeyClause2.AddValue((schema[StringTableLoader.GetString(17688)] as LocationSchema)[StringTableLoader.GetString(16533)].CreateObject<UidKey>((UidKey key) => key.Assign(item.Uid)));
                }
                else
                {
                    // A key of any other type throws NotSupportedValue, and keys handled before it
                    // stay in freeTimeKeys.
                    if (!ModelHelpers.EqualSysCaseless(item.Type, StringTableLoader.GetString(50193)))
                    {
                        throw new SqlFieldQueryException(ErrorCode.NotSupportedValue, freeTimeKeyClause);
                    }

                    uidKeyClause3.AddValue((schema[StringTableLoader.GetString(53112)] as ResourceEnumSchema).Item[StringTableLoader.GetString(16533)].CreateObject<UidKey>((UidKey key) => key.Assign(item.Uid)));
                }

                freeTimeKeys.Add(item);
            }

            // Empty uid clauses are left out, so a key clause with no items yields a logical
            // clause with no children.
            if (uidKeyClause.Count > 0)
            {
                logicalClause.Clauses.Add(uidKeyClause);
            }

            if (uidKeyClause2.Count > 0)
            {
                logicalClause.Clauses.Add(uidKeyClause2);
            }

            if (uidKeyClause3.Count > 0)
            {
                logicalClause.Clauses.Add(uidKeyClause3);
            }

            result = logicalClause;
        }
        else if (query is DateTimeClause)
        {
            DateTimeClause dateTimeClause = (DateTimeClause)query;
            // Only these two fields are queryable, the same two that every emitted object
            // receives; the clause is rebuilt on the appointment field with the same ID, keeping
            // operator, values, IgnoreYear and OrNull.
            if (dateTimeClause.Code.Equals(StringTableLoader.GetString(16539)) || dateTimeClause.Code.Equals(StringTableLoader.GetString(32044)))
            {
                result = new DateTimeClause(dateTimeClause.OP, (DateTimeSchema)schema[dateTimeClause.Code.ID], dateTimeClause.Items, dateTimeClause.IgnoreYear, dateTimeClause.OrNull);
            }
            else
            {
                throw new PlainNotQueryableException(((FieldClause)query).Code.FID);
            }
        }
        else if (query is LogicalClause)
        {
            LogicalClause logicalClause2 = (LogicalClause)query;
            LogicalClause logicalClause3 = new LogicalClause(logicalClause2.OP);
            // Children are rebuilt recursively and null results dropped, so key clauses nested
            // inside a logical clause also fill freeTimeKeys.
            foreach (Clause clause in logicalClause2.Clauses)
            {
                Clause clause2 = BuildClause(schema, clause);
                if (clause2 != null)
                {
                    logicalClause3.Clauses.Add(clause2);
                }
            }

            result = logicalClause3;
        }
        else
        {
            if (query is FieldClause)
            {
                throw new SqlFieldQueryException(ErrorCode.QueryFieldNotQueryable, (FieldClause)query);
            }

            result = null;
        }

        return result;
    }

    /// <summary>
    /// Created from the access context on first access and reused after that.
    /// </summary>
    protected IAppointmentSearcher ApptSearcher
    {
        get
        {
            if (appointmentSearcher == null)
            {
                appointmentSearcher = accessContext.CreateAccess<IAppointmentSearcher>();
            }

            return appointmentSearcher;
        }
    }
}
