/*
 * Runs appointment searches against the appointments table from the access context and enumerates
 * the matches as appointment objects. Read applies the clause through AppointmentClauseApplier,
 * sets the sort order and selects rows; on success it keeps the schema and scope for loading.
 * Enumeration walks the table from its current position and merges consecutive rows with the same
 * appointment id and number into one object, so Read must succeed first. Paging is not supported.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BridaTix;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using Valraria.Model.Security;

internal class AppointmentSearcher2 : ValueSetterBase, IAppointmentSearcher
{
    private ErrorCode _lastErrorCode;
    private List<UidKey> _keyHint;
    protected AppointmentSchema Schema;
    protected IScope Scope;

    public ErrorCode LastErrorCode
    {
        get { return _lastErrorCode; }
        protected set { _lastErrorCode = value; }
    }

    public List<UidKey> KeyHint
    {
        get { return _keyHint; }
        protected set { _keyHint = value; }
    }

    public AppointmentSearcher2(AccessContext c, Action<IAppointmentSearcher> d = null)
        : base(c)
    {
        if (d != null)
        {
            d.Invoke(this);
        }
    }

    public bool Read(AppointmentSchema sch, IScope scope, Clause q, int top = 0)
    {
        return Read(sch, scope, q, new ReadOption(AccessType.None) { Top = top });
    }

    public bool Read(AppointmentSchema sch, IScope scope, Clause q, ReadOption option)
    {
        // Exceptions inside the try are caught and Read then returns false; LastErrorCode ends as
        // Ok on every path.
        LastErrorCode = ErrorCode.ReadFailValrariaApplication;

        bool result = false;
        try
        {
            // The applier's date-time context is taken from the schema's assigned-to field, cast
            // to DateTimeSchema.
            var qw = new AppointmentClauseApplier(accessContext, ((DateTimeSchema)(object)(sch[AssignedToFieldName])).DateTimeContext, AppointmentsTbl);
            qw.Apply(q);

            // LoadAppointment merges only adjacent rows, so this sort order decides which rows end
            // up in one object.
            AppointmentsTbl.SetSortOrder(AssignedToIdFieldName);
            AppointmentsTbl.SetSortOrder(AssignedToNumberFieldName);
            AppointmentsTbl.SetSortOrder(SequenceFieldName);
            AppointmentsTbl.SetSortOrder(IdFieldName);

            if(AppointmentsTbl.SelectAllRelated(true))
            {
                Schema = sch;
                Scope = scope;
                result = true;
            }
        }
        catch (Exception) {  }
        LastErrorCode = ErrorCode.Ok;

        return result;
    }

    public bool IsPagingSupported()
    {
        return false;
    }

    public string GetNextPageKey(ReadOption options)
    {
        return null;
    }

    public IEnumerator<IAppointmentObject> GetEnumerator()
    {
        // Record_Id of 0 ends the loop; each LoadAppointment call advances the table itself
        // through GetNext.
        while (AppointmentsTbl.Record_Id != 0)
        {
            yield return LoadAppointment(AppointmentsTbl, AppointmentsTbl.Appointment_Id, AppointmentsTbl.Appointment_Number);
        }

        yield break;
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    /// <summary>
    /// The do-while always adds the current row, then continues while GetNext succeeds and id and
    /// number still match. Example: rows (A,1),(A,1),(B,1) give one object with two rows, and the
    /// table is left on B.
    /// </summary>
    protected AppointmentObject LoadAppointment(BridaTix.IAppointmentsTbl AppointmentTbl, string AppId, int ApptNumber)
    {
        var o = Schema.CreateObject<AppointmentObject>();
        do
        {
            o.AddRecord(AppointmentTbl);
        } while (AppointmentTbl.GetNext() && AppId == AppointmentTbl.Appointment_Id && ApptNumber == AppointmentTbl.Appointment_Number);

        o.Key.Assign(AppId, ApptNumber);
        return o;
    }

    protected override void Dispose(bool disposing)
    {

    }

    /// <summary>
    /// The table is fetched from MaAccess under Names.APP_ID on every access.
    /// </summary>
    protected virtual BridaTix.IAppointmentsTbl AppointmentsTbl
    {
        get { return accessContext.MaAccess.Get<BridaTix.IAppointmentsTbl>(Names.APP_ID); }
    }
}
