/*
 * Ties a lead record to its process workflow engine. ProcessWorkFlow takes the status from an
 * earlier row as the starting point and the status in the current row as the target. The engine
 * then decides whether the stage moves, and a new stage key is written back into the row. The
 * engine is built lazily from the record's context, schema and data provider, and the two creator
 * properties read and write that same provider.
 */
using System;
using Valraria.Model;

/// <summary>
/// WF
/// </summary>
internal partial class LeadRecord
{
    public bool HasWorkFlowData
    {
        get
        {
            return values != null;
        }
    }

    public bool ProcessWorkFlow(System.Data.SqlClient.SqlTransaction transaction, LeadList.LeadRecord childData)
    {
        var isDifferent = false;
        Valraria.Model.LeadStatusSchema.Status curStatus;
        if (childData != null)
        {
            // The earlier row is read by index through a lambda; with no earlier row, as for a new
            // lead, the transition starts from Unqualified.
            curStatus = Valraria.Model.LeadStatusSchema.Data2Status(SecureRecordBase.DataColumn.ReadInt32(i => childData[i], Crud.FindOrAddField(StringTableLoader.GetString(29187)), 0));
        }
        else
        {
            curStatus = LeadStatusSchema.Status.Unqualified;
        }
        // The target status comes from this record's own row through GetValueAt, so values must
        // exist; Persist only calls this when HasWorkFlowData is true.
        var newStatus = Valraria.Model.LeadStatusSchema.Data2Status(SecureRecordBase.DataColumn.ReadInt32(GetValueAt, Crud.FindOrAddField(StringTableLoader.GetString(29187)), 0));
        
        // Recover process stage key
        WfEngine.Load(stageKey, secondStageSetupKey, Key, curStatus);
    
        // Only when Process returns true are the stage id and number columns overwritten and the
        // record reported as changed.
        if (WfEngine.Process(transaction, null, stageSetupKey, newStatus))
        {
            SecureRecordBase.DataColumn.SetStringColumn(WfEngine.CurrentStageKey.Id, Crud.FindOrAddField(StringTableLoader.GetString(159993)), SetValueAt);
            SecureRecordBase.DataColumn.SetIntColumn(WfEngine.CurrentStageKey.Number, Crud.FindOrAddField(StringTableLoader.GetString(159880)), SetValueAt);
            isDifferent = true;
        }
        
        return isDifferent;
    }
    
    // workflow
    public ILeadProcessWorkFlowEngine WfEngine
    {
        get
        {
            if (workFlowEngine == null)
            {
                // The engine is given the same provider object that PorcessStageCreator and
                // PorcessStageSetupCreator modify.
                workFlowEngine = new LeadProcessWorkFlowEngine(Context, Schema, workFlowDataProvider);
            }
            return workFlowEngine;
        }
    }

    public Func<ProcessRepository> PorcessStageCreator
    {
        get
        {
            return workFlowDataProvider.ProcessStageCreator;
        }
        set
        {
            workFlowDataProvider.ProcessStageCreator = value;
        }
    }

    public Func<ProcessStageQuery> PorcessStageSetupCreator
    {
        get
        {
            return workFlowDataProvider.ProcessStageSetupCreator;
        }
        set
        {
            workFlowDataProvider.ProcessStageSetupCreator = value;
        }
    }

}
