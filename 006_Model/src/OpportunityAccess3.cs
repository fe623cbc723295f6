/*
 * Turns data-record rows into OpportunityObject instances, either by running each stored column
 * binding over the row or, when no scope is set, by reading only the two-part key from columns 0
 * and 1. A separate security path wraps an ISecContext in an OpportunitySecHandler and builds
 * per-row descriptors from the leader and audit-member columns. The ordinals of those two columns
 * must be set before CreateSecDescriptor is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using Valraria.Data;
using Valraria.Model;
using Valraria.Model.Query;
using Valraria.Model.Security;
using Valraria.Model.Access;

//Reads opportunities from a data record, with security handler for access objects.
internal class OpportunityAccess3 : AccessBase
{
    protected OpportunitySchema Schema;
    protected IScope Scope;
    protected List<SecureRecordBase.ColumnBinding> ColumnBindings;

    //security
    protected OpportunitySecHandler OpportunitySecurity;

    //Additional columns in the query result set for security evaluation
    internal SecureRecordBase.DataColumn LeaderColumn;
    internal SecureRecordBase.DataColumn AuditMemberColumn;

    public OpportunityAccess3(IAccessContext ctx)
        : base(ctx)
    {
        this.Schema = ModelHelpers.GetSchema<OpportunitySchema>(ctx);
    }

    /// <summary>
    /// With a scope, the key is not read separately and the bound object is returned as is. Without
    /// a scope, a key that fails to assign or stays empty makes the result null.
    /// </summary>
    public OpportunityObject ReadOpportunity(IDataRecord rs)
    {
        Func<int, object> read_field = (pos) => rs[pos];
        var obj = Schema.CreateObject<OpportunityObject>();

        if (Scope != null)
        {
            BindColumns(read_field, Scope, obj);
        }
        else
        {
            //read the id
            if (!AssignKey(read_field, obj.Key)) return null;
        }

        return obj;
    }

    /// <summary>
    /// Column 0 is read as a string and column 1 as a 32-bit integer. The method returns false
    /// either when Assign rejects them or when the key still has no value afterwards.
    /// </summary>
    public bool AssignKey(Func<int, object> read_field, OpportunityKey key)
    {
        var newType = SecureRecordBase.DataColumn.ToStringValue(read_field(0), null);
        if (key.Assign(newType, SecureRecordBase.DataColumn.ToInt32Value(read_field(1), null)) == false) return false; //error silent no transmit

        return key.HasValue;
    }

    /// <summary>
    /// A null context is ignored, which leaves any earlier handler in place.
    /// </summary>
    public void SetSecurity(ISecContext sctx)
    {
        if (sctx != null)
            OpportunitySecurity = new OpportunitySecHandler(sctx);
    }

    /// <summary>
    /// Denies by default, so this returns false until SetSecurity has supplied a handler.
    /// </summary>
    protected bool CanReadOpportunity()
    {
        if (OpportunitySecurity == null)
            return false;

        return OpportunitySecurity.CanRead();
    }

    public void BindColumns(Func<int, object> read_field, IScope scope, OpportunityObject obj)
    {
        foreach (var c in ColumnBindings)
        {
            //Prepare here for what the function receives
            c.ReadInto(read_field, obj[c.ID]);
        }
    }

    public IOpportunitySecDescriptor CreateSecDescriptor(IDataRecord rs)
    {
        // Only an exact value of 1 counts as true, so 0, 2 or any other integer gives false.
        var isleader = rs.GetInt32(LeaderColumn.Ordinal) == 1;
        var isauditmember = rs.GetInt32(AuditMemberColumn.Ordinal) == 1;
        return new OpportunitySecDescriptor(isleader, isauditmember);
    }

    protected class OpportunitySecDescriptor : IOpportunitySecDescriptor
    {
        private bool is_leader_;
        private bool is_aud_mbr_;

        public OpportunitySecDescriptor(bool isleader, bool isauditmember)
        {
            this.is_leader_ = isleader;
            this.is_aud_mbr_ = isauditmember;
        }
        #region IOpportunitySecDescriptor Members

        public bool IsLeader
        {
            get { return this.is_leader_; }
        }

        public bool IsAuditMember
        {
            get { return this.is_aud_mbr_; }
        }

        #endregion
    }

}
