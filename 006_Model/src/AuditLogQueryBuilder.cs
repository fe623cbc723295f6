/*
 * Turns query clauses into filter settings on an audit log table. Apply sends an AuditLogClause to
 * ApplyAuditLogClause, which splits it into typed per-field clauses and applies them again. Any
 * other clause goes to the base handler. ResolveFieldNameOrReference returns the names that the
 * condition overrides below switch on. Those overrides write to AuditLogTable and return false for
 * keys they don't take. HandleClause opens a sub filter, applies each nested clause inside it,
 * then closes it.
 */
using System;
using System.Collections.Generic;
using BridaTix;
using Valraria.Model;
using Valraria.Model.Query;

class AuditLogQueryBuilder : FieldClauseHandlerBase
{
    protected IAuditLogTbl AuditLogTable;

    public AuditLogQueryBuilder(IAccessContext context, IDateTimeContext datetime_context, IAuditLogTbl data)
        : base(context, datetime_context)
    {
        AuditLogTable = data;
    }

    public override void Apply(Valraria.Model.Query.Clause clause)
    {
        // The check is on the exact type, so a subclass of AuditLogClause falls through to
        // base.Apply.
        if (clause.GetType() == typeof(AuditLogClause))
        {
            ApplyAuditLogClause((AuditLogClause)clause);
            return;
        }
        base.Apply(clause);
    }

    protected void ApplyAuditLogClause(AuditLogClause c)
    {
        if (!c.HasValue)
            throw new MaAccessFieldQueryException(ErrorCode.QueryNullValue, c);
        var clauses_temp = new List<FieldClause>();
        // With HasValues, each field becomes a two-bound clause built from the LowerItem and
        // UpperItem values of the same field name; the upper value is cast to the type of the
        // lower one.
        if (c.HasValues)
        {
            foreach (string fieldname in c.LowerItem.GetScope())
            {
                IValue lower = c.LowerItem[fieldname];
                IValue upper = c.UpperItem[fieldname];
                // Values of any type other than StringValue, DateTimeField or UidKey add no
                // clause.
                if (lower is StringValue)
                    clauses_temp.Add(new StringClause(c.OP, (MxFieldSchema)((StringValue)lower).Schema, (IStringValue)(StringValue)lower, (IStringValue)(StringValue)upper));
                else if (lower is DateTimeField)
                    clauses_temp.Add(new DateTimeClause(c.OP, ((DateTimeField)lower).Schema, (IDateTimeValue)(DateTimeField)lower, (IDateTimeValue)(DateTimeField)upper));
                else if (lower is UidKey)
                    clauses_temp.Add(new UidKeyClause(c.OP, ((UidKey)lower).Schema, (UidKey)lower, (UidKey)upper));
            }
        }
        else
        {
            foreach (string fieldname in c.LowerItem.GetScope())
            {
                IValue lower = c.LowerItem[fieldname];
                if (lower is StringValue)
                    clauses_temp.Add(new StringClause(c.OP, (MxFieldSchema)((StringValue)lower).Schema, (IStringValue)(StringValue)lower));
                else if (lower is DateTimeField)
                    clauses_temp.Add(new DateTimeClause(c.OP, ((DateTimeField)lower).Schema, (IDateTimeValue)(DateTimeField)lower));
                else if (lower is UidKey)
                    clauses_temp.Add(new UidKeyClause(c.OP, ((UidKey)lower).Schema, (UidKey)lower));
            }
        }
        // If no field produced a clause, the same exception as for a missing value is thrown; for
        // example, a string field and a date field give two clauses that are joined under "Or", so
        // a row matching either one passes, while a single clause is applied as it is.
        if (clauses_temp.Count == 0)
            throw new MaAccessFieldQueryException(ErrorCode.QueryNullValue, c);
        else if (clauses_temp.Count == 1)
            Apply(clauses_temp[0]);
        else
            Apply(new LogicalClause("Or", clauses_temp));
    }

    /// <summary>
    /// Keys are compared with strings loaded by id, and two of them map to the same date column; an
    /// unmatched key other than "Id" gives null.
    /// </summary>
    protected override string ResolveFieldNameOrReference( string key )
    {
        if( key == StringTableLoader.GetString(16529) )
            return "Entity.Key";
        if( key == StringTableLoader.GetString(31915) )
            return "Entity.Type";
        if( key == StringTableLoader.GetString(11658) || key == StringTableLoader.GetString(17713) )
            return "cb_AuditLog.Date";
        if( key == StringTableLoader.GetString(16571) )
            return "OperationType";
        if( key == "Id" )
            return "Id";
        return null;
    }

    /// <summary>
    /// Handles the names returned by ResolveFieldNameOrReference; "Id" filters on the creator
    /// column, not on a record id.
    /// </summary>
    protected override bool AddEqualsCondition(string key, object data)
    {
        bool ret = true;
        switch( key )
        {
        case "Id":
            AuditLogTable.Creator = (string)data;
            break;
        case "Entity.Key":
        {
            AbEntryKey ab_key = new AbEntryKey();
            CaseKey case_key = new CaseKey();
            OpportunityKey opp_key = new OpportunityKey(); 
            // A key is tried as a contact, then a case, then an opportunity; the first parse that
            // succeeds wins, and a key matching none adds no filter and returns false.
            if (ab_key.TryParse((string)data))
            {
                // The type, id and number are set together inside one sub filter.
                AuditLogTable.SubFilterStart(true, false);
                AuditLogTable.Entity_Type = (int)EntityType.Contact;
                AuditLogTable.Key_Id = ab_key.Id;
                AuditLogTable.Key_Number = ab_key.Number;
                AuditLogTable.SubFilterEnd();
                ab_key = null;
            }
            else if (case_key.TryParse((string)data))
            {
                AuditLogTable.SubFilterStart(true, false);
                AuditLogTable.Entity_Type = (int)EntityType.Case;
                AuditLogTable.Key_Id = case_key.Id;
                AuditLogTable.Key_Number = case_key.Number;
                AuditLogTable.SubFilterEnd();
                case_key = null;
            }
            else if (opp_key.TryParse((string)data))
            {
                AuditLogTable.SubFilterStart(true, false);
                AuditLogTable.Entity_Type = (int)EntityType.Opportunity;
                AuditLogTable.Key_Id = opp_key.Id;
                AuditLogTable.Key_Number = opp_key.Number;
                AuditLogTable.SubFilterEnd();
                opp_key = null;
            }
            else
                ret = false;
            break;
        }
        // Only the three fixed labels select an entity type; any other text is stored as a data
        // source filter.
        case "Entity.Type":
            if( (string)data == "AB Entries" )
                AuditLogTable.Entity_Type = (int)EntityType.Contact;
            else if( (string)data == "Opportunities" )
                AuditLogTable.Entity_Type = (int)EntityType.Opportunity;
            else if( (string)data == "CA Records" )
                AuditLogTable.Entity_Type = (int)EntityType.Case;
            else
                AuditLogTable.Data_Source = (string)data;
            break;
        case "OperationType":
            AuditLogTable.Operation_Type = (string)data;
            break;
        default:
            ret = false;
            break;
        }
        return ret;
    }

    /// <summary>
    /// Only "Id" is handled; the creator condition sits in a sub filter opened with (true, true),
    /// unlike the plain assignment used for equals.
    /// </summary>
    protected override bool AddNotEqualsCondition(string key, object data)
    {
        switch( key )
        {
        case "Id":
            AuditLogTable.SubFilterStart(true, true);
            AuditLogTable.Creator = (string)data;
            AuditLogTable.SubFilterEnd();
            break;
        default:
            return false;
        }
        return true;
    }

    /// <summary>
    /// Only the date column takes a range, and both bounds are cast to string.
    /// </summary>
    protected override bool NewFieldQueryInRange(string key, object lower, object upper)
    {
        switch( key )
        {
        case "cb_AuditLog.Date":
            AuditLogTable.SetRange(key, (string)lower, (string)upper);
            break;
        default:
            return false;
        }
        return true;
    }

    /// <summary>
    /// A date offset on the date column becomes a minimum value, with inc passed through unchanged.
    /// </summary>
    protected override bool AddDateOffsetCondition( string key, object data, bool inc )
    {
        switch( key )
        {
        case "cb_AuditLog.Date":
            AuditLogTable.SetMinValue(key, data, inc);
            break;
        default:
            return false;
        }
        return true;
    }

    protected override void HandleClause(LogicalClause c)
    {
        // Both sub filter flags come from whether OP ends or starts with a loaded string, and
        // every nested clause is applied before SubFilterEnd, so its conditions fall inside this
        // group.
        AuditLogTable.SubFilterStart(c.OP.EndsWith(StringTableLoader.GetString(34658)), c.OP.StartsWith(StringTableLoader.GetString(34670)));
        foreach (var clause in c.Clauses)
            Apply(clause);
        AuditLogTable.SubFilterEnd();
    }
}
