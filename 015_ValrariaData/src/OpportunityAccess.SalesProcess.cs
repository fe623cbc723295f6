/*
 * Manages the sales process attached to opportunity records. It attaches, copies or clears an
 * opportunity's own copy of a sales process and its stages, moves an opportunity between stages,
 * deletes opportunities, writes logged note text, reads default entries and strategy caches, and
 * manages partner links. Most record methods share the member buffer m_opportunity: each clears
 * it, sets its key from the opportunity and selects the row again before editing, so they rely on
 * no other call reusing it part way through. The sales process methods write the process, stage,
 * close probability and stage change date back through m_opportunity.Update. Some then log a
 * stage-changed interaction when a tracked value changed, and then recalculate formula UDFs. The
 * record-editing methods rethrow COMException as MxMaAccessComException and report a missing row
 * with MxFindObjectException.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Runtime.InteropServices;
using System.Globalization;
using System.Web;
using Valraria.Utility;
using WebPCrypLib;
using BridaTix;

namespace Valraria.Data
{
  /// <summary>
  /// Class that encapsulates the maOpportunity component.
  /// </summary>
  /// <remarks>
  /// See the BridaTixrary component guide for information about MaxAccess components
  /// (in particular the "BridaTixrary_System.chm" help file, in the Help sub-folder of the
  /// Valraria application).
  /// </remarks>
  public partial class OpportunityAccess : MxAbAccessFiscal
  {
    /// <summary>
    /// Link flag passed to AbEntryAccess.CreateLink by both AddPartnerLink overloads.
    /// </summary>
    private const int OpportunityPartnerLinkFlag = 1;

    /// <summary>
    /// Points the opportunity at a process and at the stage whose record id is in sSalesStageKey,
    /// or clears both when both keys are null or empty. It reads the definition, then selects the
    /// opportunity into m_opportunity. It then either reuses the definition directly or rebuilds a
    /// private copy, depending on the "~" id prefix. Finally it logs name and stage changes into
    /// pOpportunity's buffer, updates the row and recalculates formula UDFs. A stage key for
    /// another object type throws MxKeyTypeException; a missing definition or opportunity throws
    /// MxFindObjectException.
    /// </summary>
    public void UpdateSalesProcess(Opportunity pOpportunity, string sSalesProcessDefinitionKey, string sSalesStageKey)
    {
      ISalesProcessTbl pSalesProcessTbl = null;

      // A new table object is created on every call and released at the end of the method together
      // with the stage table.
      if(pSalesProcessTbl == null)
        pSalesProcessTbl = m_pMaHost.CreateObject(ConfigCompanyName.SalesProcessTbl, m_sLoginString) as ISalesProcessTbl;

      ISalesProcessStageTbl pSalesProcessStageTbl = m_pMaHost.CreateObject(ConfigCompanyName.SalesProcessStageTbl, m_sLoginString) as ISalesProcessStageTbl;
      // Resource manager that UpdateBuffer uses to build the change text for the process name and
      // stage entries.
      ResourceManager pResourceManager = new ResourceManager(ResourceNames.FennoRex, GetType().Assembly);
      // If neither the sales process nor the sales stage has been set,
      // the opportunity's sales process is cleared.
      bool bNoSalesProcessOrStage = String.IsNullOrEmpty(sSalesStageKey)  &&  String.IsNullOrEmpty(sSalesProcessDefinitionKey);
      // One timestamp is taken up front, so the stage change date written below is the same
      // instant for the whole update.
      DateTime dtNow = GetCurrentUtcTimeAsDateTime();
      bool bDirty = false;
      int iSalesStageRecordId = 0;
      // The stage key must name a sales process stage. Its value is parsed as the stage's
      // Record_Id, which the stage loops below compare against to find the chosen stage. Example:
      // a stage key whose value is "42" selects the stage row with Record_Id 42.
      if(!bNoSalesProcessOrStage)
      {
        MxKey objSalesStageKey = new MxKey(sSalesStageKey);
        if(objSalesStageKey.IsForObject(MxObjectIdValue.SALES_PROCESS_STAGE))
          iSalesStageRecordId = Convert.ToInt32(objSalesStageKey.Value);
        else
          throw new MxKeyTypeException(sSalesStageKey);
      }

      try
      {
        string strOpportunitySalesProcessName = null;
        string strOpportunitySalesProcessId = null;
        int iOpportunitySalesProcessNumber = 0;
        string strOriginalSalesProcessId = null;
        int iOriginalSalesProcessNumber = 0;
        string strOpportunityCurrentStageId = null;
        int iOpportunityCurrentStageNumber = 0;
        string strOpportunityCurrentStageDescription = null;

        string strOriginalSalesStageId = null;
        string strOriginalSalesStageDescription = null;
        int iOriginalSalesStageNumber = 0;
        int iOriginalSalesStageProbabilityClose = 0;

        // The definition is looked up only when a process or stage was given. On the clear path
        // the name, id and number stay null and 0, and these values later clear the opportunity's
        // process fields.
        if(!bNoSalesProcessOrStage)       // Next Stage Logic
        {
          // Get information about the original sales process and stage.
          pSalesProcessTbl.Clear();
          SalesProcess.PopulatePhysicalDataObjectWithKeys(ref pSalesProcessTbl, sSalesProcessDefinitionKey);
          // Setting Type to Definition means the key must resolve to a library definition row, not
          // to an opportunity's own copy. If no such row is found, the method throws before the
          // opportunity row is read.
          pSalesProcessTbl.Type = (int)ESalesProcessType.Definition;
          if(pSalesProcessTbl.Select((int)ESelectType.First))
          {
            strOpportunitySalesProcessName = pSalesProcessTbl.Description;
            strOpportunitySalesProcessId = pSalesProcessTbl.Process_Id;
            iOpportunitySalesProcessNumber = pSalesProcessTbl.Process_Number;

            pSalesProcessTbl.EndSelect();
          }
          else
          {
            throw new MxFindObjectException();
          }
        }

        // Reset current sales process information.
        m_opportunity.Clear();
        // m_opportunity is shared member state. It is cleared and given the key from pOpportunity
        // before the exact select, so no fields from an earlier call take part in the lookup.
        pOpportunity.ReconstructMainKey(ref m_opportunity);
        if(m_opportunity.Select((int)ESelectType.Exact))
        {
          // The old process name, number and id are captured before anything is deleted. The
          // cleanup below removes those rows, and the change log at the end compares the new name
          // with this one.
          string strOldOpportunitySalesProcessName = m_opportunity.Process_Name;
          int iOldOpportunitySalesProcessNumber = m_opportunity.Process_Number;
          string strOldOpportunitySalesProcessId = m_opportunity.Process_Id;
          strOpportunityCurrentStageId = m_opportunity.Current_Stage_Id;
          iOpportunityCurrentStageNumber = m_opportunity.Current_Stage_Number;

          // The current stage's description is read from the opportunity's existing process copy,
          // so it can be reported as the old stage value in the change log.
          if(!String.IsNullOrEmpty(strOpportunityCurrentStageId))
          {
            pSalesProcessStageTbl.Clear();
            pSalesProcessStageTbl.Process_Id = strOldOpportunitySalesProcessId;
            pSalesProcessStageTbl.Process_Number = iOldOpportunitySalesProcessNumber;
            pSalesProcessStageTbl.Stage_Id = strOpportunityCurrentStageId;
            pSalesProcessStageTbl.Stage_Number = iOpportunityCurrentStageNumber;

            // If the current stage row is no longer present, the old description stays null and is
            // treated as empty later.
            if(pSalesProcessStageTbl.Select((int)ESelectType.Exact))
            {
              strOpportunityCurrentStageDescription = pSalesProcessStageTbl.Description;
              pSalesProcessStageTbl.EndSelect();
            }
          }

          // Opportunities whose Opp_Id starts with "~" take this branch. No rows are deleted or
          // inserted. The opportunity is pointed directly at the definition's process id and
          // number, and the chosen stage is looked up among the definition's own stages.
          if(m_opportunity.Opp_Id.StartsWith("~"))      // WIN OPP
          {
            strOriginalSalesProcessId = strOpportunitySalesProcessId;
            iOriginalSalesProcessNumber = iOpportunitySalesProcessNumber;

            pSalesProcessStageTbl.Clear();
            pSalesProcessStageTbl.Process_Id = strOpportunitySalesProcessId;
            pSalesProcessStageTbl.Process_Number = iOpportunitySalesProcessNumber;
            if(pSalesProcessStageTbl.Select((int)ESelectType.First))
            {
              do
              {
                // The loop visits every stage row of the process without stopping at a match. If
                // no Record_Id matches, the stage fields stay null and 0, and the opportunity ends
                // up with no current stage.
                if(pSalesProcessStageTbl.Record_Id == iSalesStageRecordId)
                {
                  strOriginalSalesStageId = pSalesProcessStageTbl.Stage_Id;
                  strOriginalSalesStageDescription = pSalesProcessStageTbl.Description;
                  iOriginalSalesStageNumber = pSalesProcessStageTbl.Stage_Number;
                  iOriginalSalesStageProbabilityClose = pSalesProcessStageTbl.Probability_Close;
                }
              }
              while(pSalesProcessStageTbl.GetNext());
              pSalesProcessStageTbl.EndSelect();
            }
          }
          else      // NOT WIN OPP
          {
            // If we are moving this opp from being a won, with no sales process assigned,
            // to a valid sales process, then we have to build it from scratch.
            if(!String.IsNullOrEmpty(m_opportunity.Process_Id))
            {
              // Ensure that no previous sales process definition is left over.
              pSalesProcessTbl.Clear();
              pSalesProcessTbl.Process_Id = m_opportunity.Process_Id;
              pSalesProcessTbl.Process_Number = m_opportunity.Process_Number;
              if(pSalesProcessTbl.Select((int)ESelectType.First))
              {
                do
                {
                  // Each pass deletes the row the cursor is on, then advances with GetNext until
                  // it returns false.
                  pSalesProcessTbl.Delete();
                }
                while(pSalesProcessTbl.GetNext());
              }

              // Ensure that no previous sales stages are left over.
              pSalesProcessStageTbl.Clear();
              pSalesProcessStageTbl.Process_Id = m_opportunity.Process_Id;
              pSalesProcessStageTbl.Process_Number = m_opportunity.Process_Number;
              if(pSalesProcessStageTbl.Select((int)ESelectType.First))
              {
                do
                {
                  pSalesProcessStageTbl.Delete();
                }
                while(pSalesProcessStageTbl.GetNext());
              }
            }

            // On the clear path the old copy is only deleted and nothing is re-created, so the
            // opportunity is left without a process.
            if(!bNoSalesProcessOrStage)
            {
              // Re-create the opportunity sales process definition and stages.
              pSalesProcessTbl.Clear();
              // A new process row of type Opportunity is inserted as the opportunity's private
              // copy. Its Original_Process fields keep the id and number of the definition it came
              // from.
              pSalesProcessTbl.Type = (int)ESalesProcessType.Opportunity;
              pSalesProcessTbl.Description = strOpportunitySalesProcessName;
              pSalesProcessTbl.Original_Process_Id = strOpportunitySalesProcessId;
              pSalesProcessTbl.Original_Process_Number = iOpportunitySalesProcessNumber;
              pSalesProcessTbl.Insert();

              // Process_Id and Process_Number are read back after Insert has filled in the new
              // row's keys. The copied stages and the opportunity row below are pointed at these
              // values.
              strOriginalSalesProcessId = pSalesProcessTbl.Process_Id;
              iOriginalSalesProcessNumber = pSalesProcessTbl.Process_Number;

              // Create list for retrieving the new stages after adding them.
              SalesProcessStageList oSalesProcessStageList = new SalesProcessStageList();

              // Copy opportunity stages.
              pSalesProcessStageTbl.Clear();
              pSalesProcessStageTbl.Process_Id = strOpportunitySalesProcessId;
              pSalesProcessStageTbl.Process_Number = iOpportunitySalesProcessNumber;
              if(pSalesProcessStageTbl.Select((int)ESelectType.First))
              {
                do
                {
                  // While copying, the old current stage's description is taken from the
                  // definition when its id and number match, for use in the change log.
                  if(pSalesProcessStageTbl.Stage_Id == strOpportunityCurrentStageId && pSalesProcessStageTbl.Stage_Number == iOpportunityCurrentStageNumber)
                    strOpportunityCurrentStageDescription = pSalesProcessStageTbl.Description;

                  SalesProcessStage oSalesProcessStage = new SalesProcessStage();
                  // Rows that PopulateByPhysicalDataObject rejects are neither copied nor
                  // considered as the chosen stage.
                  if(oSalesProcessStage.PopulateByPhysicalDataObject(pSalesProcessStageTbl))
                  {
                    oSalesProcessStageList.Add(oSalesProcessStage);
                    if(pSalesProcessStageTbl.Record_Id == iSalesStageRecordId)
                    {
                      strOriginalSalesStageId = pSalesProcessStageTbl.Stage_Id;
                      strOriginalSalesStageDescription = pSalesProcessStageTbl.Description;
                      iOriginalSalesStageNumber = pSalesProcessStageTbl.Stage_Number;
                      iOriginalSalesStageProbabilityClose = pSalesProcessStageTbl.Probability_Close;
                    }
                  }
                }
                while(pSalesProcessStageTbl.GetNext());

                pSalesProcessStageTbl.EndSelect();
                // Each copied stage keeps the definition's stage id, number, description, close
                // probability and target age. It is tied to the new process copy and back to the
                // definition, and starts with zero elapsed days.
                foreach(SalesProcessStage oSalesProcessStage in oSalesProcessStageList)
                {
                  pSalesProcessStageTbl.Clear();
                  pSalesProcessStageTbl.Process_Id = strOriginalSalesProcessId;
                  pSalesProcessStageTbl.Process_Number = iOriginalSalesProcessNumber;
                  pSalesProcessStageTbl.Original_Process_Id = strOpportunitySalesProcessId;
                  pSalesProcessStageTbl.Original_Process_Number = iOpportunitySalesProcessNumber;

                  pSalesProcessStageTbl.Stage_Id = oSalesProcessStage.StageId;
                  pSalesProcessStageTbl.Stage_Number = oSalesProcessStage.StageNumber;
                  string strDescription = oSalesProcessStage.Description.m_sValue;
                  pSalesProcessStageTbl.Description = strDescription;
                  int iProbabilityClose = oSalesProcessStage.ProbabilityClose.m_iValue;
                  pSalesProcessStageTbl.Probability_Close = iProbabilityClose;
                  int iTargetAge = oSalesProcessStage.TargetAge.m_iValue;
                  pSalesProcessStageTbl.Target_Age = iTargetAge;
                  pSalesProcessStageTbl.Elapsed_Days = 0.0;

                  pSalesProcessStageTbl.Insert();
                }
              }
              else
              {
                // Select failed.
                int iCode = pSalesProcessStageTbl.GetLastEventCode();
                // NotFound only means the definition has no stages, and the copy is left without
                // any. Any other event code is raised as MxMaAccessReadException with the table's
                // event description.
                if((int) EEventCode.NotFound != iCode)
                {
                  string strError = pSalesProcessStageTbl.GetLastEventDesc();
                  throw new MxMaAccessReadException(strError);
                }
              }
            }
          }

          // This compares against whatever row the stage table buffer holds after the steps above;
          // on a match it takes that row's description as the old stage text.
          if (pSalesProcessStageTbl.Stage_Id == strOpportunityCurrentStageId && pSalesProcessStageTbl.Stage_Number == iOpportunityCurrentStageNumber)
            strOpportunityCurrentStageDescription = pSalesProcessStageTbl.Description;

          // The process name change is logged only when the process id changed and at least one of
          // the two names is non-empty; nulls are turned into empty strings first. Example: moving
          // from no process to a definition named "Standard" logs "Standard" against "".
          if (strOpportunitySalesProcessId != strOldOpportunitySalesProcessId)
          {
            if(String.IsNullOrEmpty(strOpportunitySalesProcessName))
               strOpportunitySalesProcessName = "";
            if(String.IsNullOrEmpty(strOldOpportunitySalesProcessName))
               strOldOpportunitySalesProcessName = "";

            if(!String.IsNullOrEmpty(strOpportunitySalesProcessName) || !String.IsNullOrEmpty(strOldOpportunitySalesProcessName))
            {
              pOpportunity.UpdateBuffer(pResourceManager, pOpportunity.SalesProcessName, strOpportunitySalesProcessName, strOldOpportunitySalesProcessName, this);
              bDirty = true;
            }
          }
          // The stage change is detected by stage id alone. The new stage description is passed
          // first and the previous one second, in the same order as the name entry above.
          if(strOpportunityCurrentStageId != strOriginalSalesStageId)
          {
            if(String.IsNullOrEmpty(strOriginalSalesStageDescription))
               strOriginalSalesStageDescription = "";
            if(String.IsNullOrEmpty(strOpportunityCurrentStageDescription))
               strOpportunityCurrentStageDescription = "";

            if(!String.IsNullOrEmpty(strOriginalSalesStageDescription) || !String.IsNullOrEmpty(strOpportunityCurrentStageDescription))
            {
              // The stage change is recorded in the buffer under pOpportunity.Rating.
              pOpportunity.UpdateBuffer(pResourceManager, pOpportunity.Rating, strOriginalSalesStageDescription, strOpportunityCurrentStageDescription, this);
              bDirty = true;
            }

          }
          // These writes apply the outcome in every case: the new copy or the definition, the
          // chosen stage and its close probability, or null and 0 on the clear path. The stage
          // change date is reset to now even when the stage did not change.
          m_opportunity.Process_Id = strOriginalSalesProcessId;
          m_opportunity.Process_Number = iOriginalSalesProcessNumber;
          m_opportunity.Current_Stage_Id = strOriginalSalesStageId;
          m_opportunity.Current_Stage_Number = iOriginalSalesStageNumber;
          m_opportunity.Current_Stage_Change_Date = dtNow.ToString(MxDateTime.MxDateTimePattern, CultureInfo.InvariantCulture);
          m_opportunity.Probability_Closing = iOriginalSalesStageProbabilityClose;

          m_opportunity.Update();

          // The stage-changed interaction is created only if one of the two buffer entries above
          // was written.
          if (bDirty)
            CreateInteractionForStageChanged(pOpportunity, (int)EStatusIntChangeType.Auto);

          // Formula UDFs that depend on the opportunity are recalculated after its process and
          // stage fields have been saved.
          UdfAccess udfAccess = new UdfAccess(m_pMaHost, m_sLoginString);
          udfAccess.CalculateAffectedFormulaUDFs(pOpportunity.Key, new ArrayList());
        }
        else
        {
          throw new MxFindObjectException();
        }
      }
      catch(COMException e)
      {
        // COM errors from any table call are wrapped with the full exception text.
        throw new MxMaAccessComException(e.ToString());
      }

      MxAccess.ReleaseComObject(pSalesProcessTbl);
      MxAccess.ReleaseComObject(pSalesProcessStageTbl);
   }

    /// <summary>
    /// Gives pOpportunity its own copy of the sales process used by pSourceOpportunity, with all
    /// its stages, and takes the current stage and close probability from the source. The source's
    /// process row is read by key without a Type filter. The new copy points back to the same
    /// original definition as the source's row, not to the source's copy. A missing source process
    /// or target opportunity throws MxFindObjectException.
    /// </summary>
    public void CopySalesProcess(Opportunity pOpportunity, Opportunity pSourceOpportunity)
    {
      ISalesProcessTbl pSalesProcessTbl = null;

      if (pSalesProcessTbl == null)
        pSalesProcessTbl = m_pMaHost.CreateObject(ConfigCompanyName.SalesProcessTbl, m_sLoginString) as ISalesProcessTbl;

      ISalesProcessStageTbl pSalesProcessStageTbl = m_pMaHost.CreateObject(ConfigCompanyName.SalesProcessStageTbl, m_sLoginString) as ISalesProcessStageTbl;

      try
      {
        string strOpportunitySalesProcessName = null;
        string strOpportunitySalesProcessId = null;
        int iOpportunitySalesProcessNumber = 0;
        string strOriginalSalesProcessId = null;
        int iOriginalSalesProcessNumber = 0;

        // Get information about the original sales process and stage.
        pSalesProcessTbl.Clear();

        // The source's SalesProcessKey selects its process row. The Original_Process fields read
        // from that row become the back-reference of the new copy and of every copied stage.
        string strSalesProcessKey = pSourceOpportunity.SalesProcessKey.m_sValue;
        SalesProcess.PopulatePhysicalDataObjectWithKeys(ref pSalesProcessTbl, strSalesProcessKey);
        if (pSalesProcessTbl.Select((int)ESelectType.First))
        {
          strOpportunitySalesProcessName = pSalesProcessTbl.Description;
          strOpportunitySalesProcessId = pSalesProcessTbl.Process_Id;
          iOpportunitySalesProcessNumber = pSalesProcessTbl.Process_Number;
          strOriginalSalesProcessId = pSalesProcessTbl.Original_Process_Id;
          iOriginalSalesProcessNumber = pSalesProcessTbl.Original_Process_Number;

          pSalesProcessTbl.EndSelect();

          // Reset current sales process information.
          m_opportunity.Clear();
          // Same shared-buffer pattern as the other methods: clear, set the key from pOpportunity,
          // select exactly.
          pOpportunity.ReconstructMainKey(ref m_opportunity);
          if (m_opportunity.Select((int)ESelectType.Exact))
          {
            // As in UpdateSalesProcess, the target's existing process copy and its stage rows are
            // deleted before the new copy is inserted.
            if (!String.IsNullOrEmpty(m_opportunity.Process_Id))
            {
              // Ensure that no previous sales process definition is left over.
              pSalesProcessTbl.Clear();
              pSalesProcessTbl.Process_Id = m_opportunity.Process_Id;
              pSalesProcessTbl.Process_Number = m_opportunity.Process_Number;
              if (pSalesProcessTbl.Select((int)ESelectType.First))
              {
                do
                {
                  pSalesProcessTbl.Delete();
                }
                while (pSalesProcessTbl.GetNext());
              }

              // Ensure that no previous sales stages are left over.
              pSalesProcessStageTbl.Clear();
              pSalesProcessStageTbl.Process_Id = m_opportunity.Process_Id;
              pSalesProcessStageTbl.Process_Number = m_opportunity.Process_Number;
              if (pSalesProcessStageTbl.Select((int)ESelectType.First))
              {
                do
                {
                  pSalesProcessStageTbl.Delete();
                }
                while (pSalesProcessStageTbl.GetNext());
              }
            }

            // Re-create the opportunity sales process definition and stages.
            pSalesProcessTbl.Clear();
            pSalesProcessTbl.Type = (int)ESalesProcessType.Opportunity;
            pSalesProcessTbl.Description = strOpportunitySalesProcessName;
            pSalesProcessTbl.Original_Process_Id = strOriginalSalesProcessId;
            pSalesProcessTbl.Original_Process_Number = iOriginalSalesProcessNumber;
            // Insert assigns the new copy's Process_Id and Process_Number. They are read back next
            // to key the copied stages and the opportunity row.
            pSalesProcessTbl.Insert();

            string strNewSalesProcessId = pSalesProcessTbl.Process_Id;
            int iNewSalesProcessNumber = pSalesProcessTbl.Process_Number;

            // Create list for retrieving the new stages after adding them.
            SalesProcessStageList oSalesProcessStageList = new SalesProcessStageList();

            // Copy opportunity stages.
            pSalesProcessStageTbl.Clear();
            pSalesProcessStageTbl.Process_Id = strOpportunitySalesProcessId;
            pSalesProcessStageTbl.Process_Number = iOpportunitySalesProcessNumber;
            // Stages are read from the source's process copy into a list and inserted after
            // EndSelect. Each copy keeps the source stage's id, number, description, probability
            // and target age, and starts at zero elapsed days.
            if (pSalesProcessStageTbl.Select((int)ESelectType.First))
            {
              do
              {
                SalesProcessStage oSalesProcessStage = new SalesProcessStage();
                if (oSalesProcessStage.PopulateByPhysicalDataObject(pSalesProcessStageTbl))
                {
                  oSalesProcessStageList.Add(oSalesProcessStage);
                }
              }
              while (pSalesProcessStageTbl.GetNext());

              pSalesProcessStageTbl.EndSelect();
              foreach (SalesProcessStage oSalesProcessStage in oSalesProcessStageList)
              {
                pSalesProcessStageTbl.Clear();
                pSalesProcessStageTbl.Process_Id = strNewSalesProcessId;
                pSalesProcessStageTbl.Process_Number = iNewSalesProcessNumber;
                pSalesProcessStageTbl.Original_Process_Id = strOriginalSalesProcessId;
                pSalesProcessStageTbl.Original_Process_Number = iOriginalSalesProcessNumber;

                pSalesProcessStageTbl.Stage_Id = oSalesProcessStage.StageId;
                pSalesProcessStageTbl.Stage_Number = oSalesProcessStage.StageNumber;
                string strDescription = oSalesProcessStage.Description.m_sValue;
                pSalesProcessStageTbl.Description = strDescription;
                int iProbabilityClose = oSalesProcessStage.ProbabilityClose.m_iValue;
                pSalesProcessStageTbl.Probability_Close = iProbabilityClose;
                int iTargetAge = oSalesProcessStage.TargetAge.m_iValue;
                pSalesProcessStageTbl.Target_Age = iTargetAge;
                pSalesProcessStageTbl.Elapsed_Days = 0.0;

                pSalesProcessStageTbl.Insert();
              }
            }
            else
            {
              // Select failed.
              int iCode = pSalesProcessStageTbl.GetLastEventCode();
              // NotFound means the source process has no stages and is accepted; other codes throw
              // MxMaAccessReadException.
              if ((int)EEventCode.NotFound != iCode)
              {
                string strError = pSalesProcessStageTbl.GetLastEventDesc();
                throw new MxMaAccessReadException(strError);
              }
            }

            m_opportunity.Process_Id = strNewSalesProcessId;
            m_opportunity.Process_Number = iNewSalesProcessNumber;
            // The current stage and closing probability come from the pSourceOpportunity object as
            // the caller holds it, not from the stage rows.
            m_opportunity.Current_Stage_Id = pSourceOpportunity.CurrentStageId;
            m_opportunity.Current_Stage_Number = pSourceOpportunity.CurrentStageNumber;
            int nProbabilityClosing = pSourceOpportunity.ProbabilityClosing.m_iValue;
            m_opportunity.Probability_Closing = nProbabilityClosing;
            // This date comes from DateTime.Now, the local clock, while the other two sales
            // process methods use GetCurrentUtcTimeAsDateTime.
            DateTime dtNow = DateTime.Now;
            m_opportunity.Current_Stage_Change_Date = dtNow.ToString(MxDateTime.MxDateTimePattern, CultureInfo.InvariantCulture);
            m_opportunity.Update();
          }
          else
          {
            throw new MxFindObjectException();
          }

          // Formula UDFs are recalculated only after the process is copied and the target is
          // saved; both not-found cases throw before reaching this.
          UdfAccess udfAccess = new UdfAccess(m_pMaHost, m_sLoginString);
          udfAccess.CalculateAffectedFormulaUDFs(pOpportunity.Key, new ArrayList());
        }
        else
        {
          throw new MxFindObjectException();
        }
      }
      catch (COMException e)
      {
        throw new MxMaAccessComException(e.ToString());
      }

      MxAccess.ReleaseComObject(pSalesProcessTbl);
      MxAccess.ReleaseComObject(pSalesProcessStageTbl);
    }

    /// <summary>
    /// Moves the opportunity to the stage whose Record_Id is in sSalesStageKey, within the
    /// opportunity's existing process copy. Elapsed days are kept per stage, so time spent in a
    /// stage adds up across visits. If the opportunity has no Process_Id, the method returns
    /// without changing anything. If the stage is not in the process, it throws
    /// MxFindObjectException.
    /// </summary>
    public void UpdateSalesStage(Opportunity pOpportunity, string sSalesStageKey)
    {
      ISalesProcessStageTbl pSalesProcessStageTbl = m_pMaHost.CreateObject(ConfigCompanyName.SalesProcessStageTbl, m_sLoginString) as ISalesProcessStageTbl;
      ResourceManager pResourceManager = new ResourceManager(ResourceNames.FennoRex, GetType().Assembly);
      DateTime dtNow = GetCurrentUtcTimeAsDateTime();
      bool bDirty = false;
      int iSalesStageRecordId = 0;
      MxKey objSalesStageKey = new MxKey(sSalesStageKey);
      if(objSalesStageKey.IsForObject(MxObjectIdValue.SALES_PROCESS_STAGE))
        iSalesStageRecordId = Convert.ToInt32(objSalesStageKey.Value);
      else
        throw new MxKeyTypeException(sSalesStageKey);

      try
      {
        m_opportunity.Clear();
        pOpportunity.ReconstructMainKey(ref m_opportunity);

        if(m_opportunity.Select((int)ESelectType.Exact))
        {
          // For opportunities whose Opp_Id begins with "~", or whose status is at or above Closed,
          // all elapsed-day bookkeeping is skipped; their stage still changes.
          bool bWinOpp = m_opportunity.Opp_Id.StartsWith("~");

          if(!String.IsNullOrEmpty(m_opportunity.Process_Id))
          {
            string strOpportunityCurrentStageId = null;
            string strOpportunityCurrentStageDescription = null;
            string strOpportunityNewStageId = null;
            string strOpportunityNewStageDescription = null;
            int nOpportunityNewStageNumber = 0;
            int nOpportunityNewStageProbabilityClose = 0;
            double dElapsed = 0.0;

            pSalesProcessStageTbl.Clear();
            pSalesProcessStageTbl.Process_Id = m_opportunity.Process_Id;
            pSalesProcessStageTbl.Process_Number = m_opportunity.Process_Number;
            // One pass over the process's stages finds the old stage's description and the chosen
            // stage's fields, and updates Elapsed_Days on the rows being left and entered.
            if(pSalesProcessStageTbl.Select((int)ESelectType.First))
            {
              strOpportunityCurrentStageId = m_opportunity.Current_Stage_Id;
              int nCurrentStageNumber = m_opportunity.Current_Stage_Number;

              do
              {
                if (pSalesProcessStageTbl.Stage_Id == strOpportunityCurrentStageId && pSalesProcessStageTbl.Stage_Number == nCurrentStageNumber)
                  strOpportunityCurrentStageDescription = pSalesProcessStageTbl.Description;

                if(pSalesProcessStageTbl.Record_Id == iSalesStageRecordId)
                {
                  strOpportunityNewStageId = pSalesProcessStageTbl.Stage_Id;
                  strOpportunityNewStageDescription = pSalesProcessStageTbl.Description;
                  nOpportunityNewStageNumber = pSalesProcessStageTbl.Stage_Number;
                  nOpportunityNewStageProbabilityClose = pSalesProcessStageTbl.Probability_Close;
                  // On the chosen stage, the stored elapsed days are kept in dElapsed and reset to
                  // zero, because they are folded into the stage change date below instead.
                  if (!bWinOpp && (m_opportunity.Status < (int)EOopportunityStatus.Closed))
                  {
                    dElapsed = pSalesProcessStageTbl.Elapsed_Days;  // We need to keep elapsed days, so we can apply it to our stage change date.
                    pSalesProcessStageTbl.Elapsed_Days = 0.0;
                    pSalesProcessStageTbl.Update();
                  }
                }
                else if (pSalesProcessStageTbl.Stage_Id == m_opportunity.Current_Stage_Id && pSalesProcessStageTbl.Stage_Number == m_opportunity.Current_Stage_Number)
                {
                  if (!bWinOpp && (m_opportunity.Status < (int)EOopportunityStatus.Closed))
                  {
                    double dDays = 0.0;
                    try
                    {
                      // An empty or unparsable change date is swallowed, and 0 elapsed days are
                      // stored.
                      DateTime justNow = DateTime.Parse(m_opportunity.Current_Stage_Change_Date, CultureInfo.InvariantCulture);
                      TimeSpan difference = dtNow - justNow;
                      dDays = difference.TotalDays;
                    }
                    catch (Exception)
                    {
                    }
                    pSalesProcessStageTbl.Elapsed_Days = dDays;
                    pSalesProcessStageTbl.Update();
                  }
                }

              }
              while(pSalesProcessStageTbl.GetNext());
              pSalesProcessStageTbl.EndSelect();
            }

            // No matching Record_Id means the stage key is not part of this process copy. The
            // method then throws, after the loop has already written Elapsed_Days on the current
            // stage row.
            if(!String.IsNullOrEmpty(strOpportunityNewStageId))
            {
              // As in UpdateSalesProcess, the change is detected by stage id and recorded under
              // Rating, with the new description first and the old one second.
              if(strOpportunityCurrentStageId != strOpportunityNewStageId)
              {
                pOpportunity.UpdateBuffer(pResourceManager, pOpportunity.Rating, strOpportunityNewStageDescription, strOpportunityCurrentStageDescription, this);
                bDirty = true;
              }

              m_opportunity.Current_Stage_Id = strOpportunityNewStageId;
              m_opportunity.Current_Stage_Number = nOpportunityNewStageNumber;
              m_opportunity.Probability_Closing = nOpportunityNewStageProbabilityClose;

              if (!bWinOpp && (m_opportunity.Status < (int)EOopportunityStatus.Closed))
              {
                // The change date is moved back by the entered stage's earlier elapsed days.
                // Example: re-entering a stage that had 2.5 elapsed days gives a change date of
                // now minus 2.5 days, so the next move counts from the first visit. For skipped
                // opportunities the old date stays.
                DateTime updatedDate = dtNow.AddDays(-dElapsed);
                m_opportunity.Current_Stage_Change_Date = updatedDate.ToString(MxDateTime.MxDateTimePattern, CultureInfo.InvariantCulture);
              }

              m_opportunity.Update();
              if(bDirty)
                CreateInteractionForStageChanged(pOpportunity, (int)EStatusIntChangeType.Auto);

              UdfAccess udfAccess = new UdfAccess(m_pMaHost, m_sLoginString);
              udfAccess.CalculateAffectedFormulaUDFs(pOpportunity.Key, new ArrayList());
            }
            else
            {
              throw new MxFindObjectException();
            }
          }
        }
        else
        {
          throw new MxFindObjectException();
        }
      }
      catch(COMException e)
      {
        throw new MxMaAccessComException(e.ToString());
      }

      MxAccess.ReleaseComObject(pSalesProcessStageTbl);
    }

    /// <summary>
    /// Deletes the opportunity named by a key string. It first checks that the key names an
    /// Opportunity, then runs both security checks and writes a deleted event. The event is written
    /// before m_opportunity.Delete is called, and a false return from Delete throws
    /// MxMaAccessDeleteException.
    /// </summary>
    public void Delete(string sKey)
    {
      try
      {
        bool bIsOpportunityKey;
        // The MxKey is disposed as soon as the type check is done.
        using(MxKey key = new MxKey(sKey))
        {
          bIsOpportunityKey = key.IsForObject(Opportunity.KeyName);
        }
        if(!bIsOpportunityKey)
          throw new MxKeyTypeException(sKey);

        m_opportunity.Clear();
        Opportunity.ReconstructMainKey(ref m_opportunity, sKey);
        if(m_opportunity.Select((int)ESelectType.Exact))
        {
          // Security checks run only once the row has been found.
          DoSecurityForOppKey();
          // A full Opportunity is built from the selected row, so the pre-update security check
          // and the deleted event use the stored values.
          Opportunity oOpportunity = new Opportunity();
          oOpportunity.GetOpportunity(m_opportunity);
          DoSecurityForPreUpdatedOpp(oOpportunity);
          string strEmpty = "";
          WriteDeletedEvent(WriteEventObject.Opportunity, oOpportunity, strEmpty, strEmpty, null, strEmpty, m_eCultureToUseForDbWrites, true);
          if(!m_opportunity.Delete())
            throw new MxMaAccessDeleteException();
        }
        else
        {
          throw new MxFindObjectException();
        }
      }
      catch(COMException e)
      {
        throw new MxMaAccessComException(e.ToString());
      }
    }

    /// <summary>
    /// Same deletion as the key-string overload, but the pre-update security check runs on the
    /// caller's object before any lookup. The deleted event records that object as passed, not one
    /// read from the row.
    /// </summary>
    public void Delete(Opportunity pOpportunity)
    {
      DoSecurityForPreUpdatedOpp(pOpportunity);
      try
      {
        m_opportunity.Clear();
        pOpportunity.ReconstructMainKey(ref m_opportunity);

        if(m_opportunity.Select((int)ESelectType.Exact))
        {
          DoSecurityForOppKey();
          string strEmpty = "";
          WriteDeletedEvent(WriteEventObject.Opportunity, pOpportunity, strEmpty, strEmpty, null, strEmpty, m_eCultureToUseForDbWrites, true);

          if(!m_opportunity.Delete())
            throw new MxMaAccessDeleteException();
        }
        else
        {
          throw new MxFindObjectException();
        }
      }
      catch(COMException e)
      {
        throw new MxMaAccessComException(e.ToString());
      }
    }

    /// <summary>
    /// Called to save any logged body text to all opportunity notes as of now...
    /// </summary>
    /// <param name="opportunity">The opportunity being saved</param>
    /// <param name="action">EventInteractionActionType enum value</param>
    /// <param name="dtnow">Time of the save</param>
    /// <remarks>Don't call this directly. Is called by a TdApiOpportunity class to save out logged note information when Flush() is called.</remarks>
    public void FinishUnifiedNoteLogging(Valraria.Data.Opportunity opportunity, int action, DateTime dtnow)
    {
      // The log text is captured before the builder is cleared. The builder is emptied whether or
      // not the inserts succeed, so each logged text is written at most once.
      string sText = opportunity.m_NoteTextLogInsert.ToString();

      if (0 < opportunity.m_NoteTextLogInsert.Length)
      {
        opportunity.m_NoteTextLogInsert.Clear();
        if (0 < sText.Length)
        {
          // Text longer than 9215 characters is cut to 9212 and given "...". Example: 10000
          // characters become 9212 plus "...", which is 9215.
          if (9215 < sText.Length)
            sText = sText.Substring(0, 9212) + "...";

          NoteAccess noteDataAccess = new NoteAccess(m_pMaHost, m_sLoginString);
          noteDataAccess.m_eCultureToUseForDbWrites = m_eCultureToUseForDbWrites;

          // One formatted timestamp is used for both notes, so they carry the same date.
          string strDate = dtnow.ToString(MxDateTime.MxDateTimePattern, CultureInfo.InvariantCulture);
          try
          {
            Valraria.Data.Note data = new Valraria.Data.Note();
            string strClientId = opportunity.OpportunityId.m_sValue;
            data.ClientId.m_sValue = strClientId;
            // The first note is an internal note on the opportunity itself, keyed by its
            // OpportunityId.
            data.EntityType.m_iValue = (int)EClientType.Opportunity;
            data.Type.m_iValue = (int)EInteractionType.InternalNote;

            string sUserKey = GetLoggedInUserKey();
            data.Creator.m_sValue = sUserKey;
            data.DateTime.ValueNoCheck = strDate;
            data.Text.m_sValue = sText;
            data.Attr.m_iValue = (int)EInteractionAttr.Status;

            // Insert opp note
            noteDataAccess.Insert(data);

            // Only a Delete action writes a second note, of type NoteToContact, keyed by the
            // opportunity's ClientId with the same text and date. Reset clears the first note's
            // fields before the object is reused.
            if (action == (int)EventInteractionActionType.Delete)
            {
              data.Reset();
              // Insert contact note
              string sContactKey = opportunity.ClientId.m_sValue;
              data.ClientId.m_sValue = sContactKey;
              data.EntityType.m_iValue = (int)EClientType.Opportunity;
              data.Type.m_iValue = (int)EInteractionType.NoteToContact;

              sUserKey = GetLoggedInUserKey();
              data.Creator.m_sValue = sUserKey;
              data.DateTime.ValueNoCheck = strDate;
              data.Text.m_sValue = sText;
              data.Attr.m_iValue = (int)EInteractionAttr.To;

              // If this insert or the first one throws, the exception is discarded below and the
              // cleared log is not restored.
              noteDataAccess.Insert(data);
            }
          }
          catch (Exception )
          {
          }

        }
      }
    }

    /// <summary>
    /// Generally wrapper function for above so we don't have to share dtNow. Don't call directly.
    /// </summary>
    /// <param name="opportunity">The opp being updated</param>
    /// <param name="action">The type of update, i.e. update, create, delete, converted</param>
    /// <remarks>Don't call this directly. Is called by a TdApiOpportunity class to save out logged note information when Flush() is called.</remarks>
    public void FinishUnifiedNoteLogging(Valraria.Data.Opportunity opportunity, int action)
    {
      // Takes the timestamp from GetCurrentUtcTimeAsDateTime and passes it to the three-argument
      // overload.
      DateTime dtNow = GetCurrentUtcTimeAsDateTime();
      FinishUnifiedNoteLogging(opportunity, action, dtNow);
    }

    /// <summary>
    /// Builds a default opportunity with elements populated.
    /// </summary>
    /// <param name="sUserKey">Input of User key for this Opportunity.</param>
    /// <returns>Initialized OpportunityDefaultEntry class object.</returns>
    public DefaultOpportunityEntry ReadDefaultOpportunityEntry(string sUserKey, bool bEditOppDefaultEntry)
    {
      // Base default values come from the first ReadFromDb. A per-user record whose Opp_Id is
      // OppUpdId plus the upper-cased user key value then overrides them if found. A key that does
      // not name a user throws MxKeyTypeException.
      MxKey userUserKey = new MxKey(sUserKey);
      if(!userUserKey.IsForObject(User.KEY_OBJECT_NAME_USER))
        throw new MxKeyTypeException(sUserKey);

      DefaultOpportunityEntry oOpportunityEntry = new DefaultOpportunityEntry();
      oOpportunityEntry.ReadFromDb(m_pMaHost, m_sLoginString, fieldNamesResource);

      try
      {
        // Example: a user key value "abc" is searched as Opp_Id OppUpdId followed by "ABC".
        string strOppSearcher = OppUpdId + (userUserKey.Value.ToUpper());     //Add clone indicator to the front

        bool bOK;
        m_oppSearcher.Clear();
        m_oppSearcher.Opp_Id = strOppSearcher;
        bOK = m_oppSearcher.Select((int)ESelectType.First);
        if(!bOK)
        {
          // The logged on user may not have a personalized OPP; try for an Update Default / System OPP
          bOK = CheckForUpdateDefaultOpp(userUserKey.Value.ToUpper());
          if(bOK)
          {
            // Yes, there is an Update Default OPP in the OPP File...
            m_oppSearcher.Clear();
            m_oppSearcher.Opp_Id = strOppSearcher;
            bOK = m_oppSearcher.Select((int)ESelectType.First);
          }
        }
        if(bOK)
        {
          oOpportunityEntry.ReadFromDb(m_oppSearcher, bEditOppDefaultEntry);
          // The revenue currency is filled with the corporate currency only when the caller is not
          // editing the default entry, so editing sees the stored empty value.
          if(!bEditOppDefaultEntry)
          {
            // Since Valraria 7 doesn't supply the application's base curreny for the default
            // opportunity, suppply it here if there isn't one there...
            string sOppRevenueCurrencyKey = oOpportunityEntry.RevenueCurrencyKey.m_sValue;
            if(0 == sOppRevenueCurrencyKey.Length)
            {
              string sApplicationBaseCurrencyKey = ReadCorporateCurrencyKey();
              oOpportunityEntry.RevenueCurrencyKey.m_sValue = sApplicationBaseCurrencyKey;
            }
          }
          m_oppSearcher.EndSelect();

          // With NotifyFlag set to Others, MonitoringUsers is replaced by the keys of the users
          // returned by ReadOppMonitoringUserList.
          if (oOpportunityEntry.NotifyFlag.m_iValue == (int)ENotifyFlag.Others)
          {
            UserAccess oUserAccess = new UserAccess(m_pMaHost, m_sLoginString);

            UserList userList = oUserAccess.ReadOppMonitoringUserList(oOpportunityEntry);

            oOpportunityEntry.MonitoringUsers.Clear();
            foreach (User userListItem in userList)
            {
              string strKey = userListItem.Key;
              oOpportunityEntry.MonitoringUsers.Add(strKey);
            }

          }
        }
        else
        {
          // Not an error if user's clone record doesn't exist yet.
          int nCode = m_oppSearcher.GetLastEventCode();
          // NotFound is not an error here; the entry is returned with only the values from the
          // first ReadFromDb.
          if((int) EEventCode.NotFound != nCode)
          {
            string strError = m_oppSearcher.GetLastEventDesc();
            throw new MxMaAccessReadException(strError);
          }
        }
      }
      catch(COMException e)
      {
        throw new MxMaAccessComException(e.ToString());
      }
      return oOpportunityEntry;
    }

    /// <summary>
    /// Replaces the caller's strategy with the library strategy for sNewOpportunityStrategyKey. It
    /// carries over cached roles and success factors so RetrieveCachedStrategyElements can restore
    /// them later. The current roles and success factors are cached only when both caches are
    /// empty, so repeated switches keep the entries from the first strategy.
    /// </summary>
    public void ChangeAndCacheStrategy(ref OpportunityStrategy pOpportunityStrategy, string sNewOpportunityStrategyKey)
    {

      OpportunityStrategy pNewOppStrategy = ReadLibraryOpportunityStrategy(sNewOpportunityStrategyKey);
      // Cache the Role info (as much as we can find) if not already cached

      if(pOpportunityStrategy.CachedSuccessFactors.Count == 0 && pOpportunityStrategy.CachedRoles.Count == 0)
      {
        IEnumerator roleEnum = pOpportunityStrategy.Roles.GetEnumerator();
        // Each enumerated role is cast to OpportunityRole as it is added to the cache.
        if(roleEnum.MoveNext())
        {
          do
          {
            pOpportunityStrategy.CachedRoles.Add(roleEnum.Current as OpportunityRole);
          } while(roleEnum.MoveNext());
        }

        // Then cache the SF info
        IEnumerator sfEnum = pOpportunityStrategy.SuccessFactors.GetEnumerator();
        if(sfEnum.MoveNext())
        {
          do
          {
            pOpportunityStrategy.CachedSuccessFactors.Add(sfEnum.Current as OpportunitySuccessFactor);
          } while(sfEnum.MoveNext());
        }
      }
      // The new strategy is given the same cache collections rather than newly built ones.
      pNewOppStrategy.CachedRoles = pOpportunityStrategy.CachedRoles;
      pNewOppStrategy.CachedSuccessFactors = pOpportunityStrategy.CachedSuccessFactors;

      // Because the parameter is ref, the caller's variable now refers to the new strategy.
      pOpportunityStrategy = pNewOppStrategy;
    }

      
    /// <summary>
    /// For each role and success factor of the strategy, copies name, description and standings
    /// from the cached entry with the same OriginalLibraryId; roles also get contacts and contact
    /// descriptions. Entries with no match are left as they are. When several cached entries match,
    /// the last one wins, because the inner loop does not stop early.
    /// </summary>
    public void RetrieveCachedStrategyElements(ref OpportunityStrategy pOpportunityStrategy)
    {
      // On retrieve, if we aren't reverting, don't actually update any mappings
      // Copy any info for any matching role
      if(0 < pOpportunityStrategy.CachedRoles.Count)
      {
        IEnumerator roleEnum = pOpportunityStrategy.Roles.GetEnumerator();
        if(roleEnum.MoveNext())
        {
          do
          {
            OpportunityRole pInRole = roleEnum.Current as OpportunityRole;
            for(var j = 0; j < pOpportunityStrategy.CachedRoles.Count; ++j)
            {
              OpportunityRole pOutRole = pOpportunityStrategy.CachedRoles[j] as OpportunityRole;
              if(pInRole.OriginalLibraryId.m_iValue == pOutRole.OriginalLibraryId.m_iValue)
              {
                pInRole.Name.m_sValue = pOutRole.Name.m_sValue;
                pInRole.Description.m_sValue = pOutRole.Description.m_sValue;
                pInRole.Standings = pOutRole.Standings;
                pInRole.Contacts = pOutRole.Contacts;
                pInRole.ContactDescriptions = pOutRole.ContactDescriptions;
              }
            }
          } while(roleEnum.MoveNext());
        }
      }

      // Copy any info for any matching sf
      if(0 < pOpportunityStrategy.CachedSuccessFactors.Count)
      {
        IEnumerator sfEnum = pOpportunityStrategy.SuccessFactors.GetEnumerator();
        if(sfEnum.MoveNext())
        {
          do
          {
            OpportunitySuccessFactor pInSF = sfEnum.Current as OpportunitySuccessFactor;
            for(var j = 0; j < pOpportunityStrategy.CachedSuccessFactors.Count; ++j)
            {
              OpportunitySuccessFactor pOutRole = pOpportunityStrategy.CachedSuccessFactors[j] as OpportunitySuccessFactor;
              if(pInSF.OriginalLibraryId.m_iValue == pOutRole.OriginalLibraryId.m_iValue)
              {
                pInSF.Name.m_sValue = pOutRole.Name.m_sValue;
                pInSF.Description.m_sValue = pOutRole.Description.m_sValue;
                pInSF.Standings = pOutRole.Standings;
                // No contacts to save for sf
              }
            }
          } while(sfEnum.MoveNext());
        }
      }
    }

    /// <summary>
    /// Builds an opportunity key string from the two-part row id. Each Int64 must fit in 0 to
    /// 4294967295, is converted to UInt32 and then cast to int without overflow checks. Any
    /// failure, including no matching row, returns an empty string. Example: 4294967295 is stored
    /// as -1.
    /// </summary>
    public string ReadOpportunityKeyFromIds(Int64 dataMachineId, Int64 sequenceNumber)
    {
      string key = "";
      try
      {
        m_opportunity.Clear();
        m_opportunity.Data_Machine_Id = unchecked((int)Convert.ToUInt32(dataMachineId));
        m_opportunity.Sequence_Number = unchecked((int)Convert.ToUInt32(sequenceNumber));
        if (m_opportunity.Select((int)ESelectType.Exact))
        {
          MxKey oppKey = new MxKey();
          oppKey.ObjectName = Opportunity.KeyName;
          // The key value is the row's Opp_Id followed by MxKey.DivString and MxKey.OppString,
          // under the Opportunity key name.
          oppKey.Value = m_opportunity.Opp_Id + MxKey.DivString + MxKey.OppString;
          key = oppKey.ToString();
        }
        else
        {
          key = "";
        }
      }
      catch (Exception)
      {
        key = "";
      }
      return key;
    }

    /// <summary>
    /// Passes the device id, the opportunity table name and the device record ids to
    /// AbEntryAccess.GetAccounts and returns its result.
    /// </summary>
    public string GetSearchStringForMeciSyncIds(string deviceId, ArrayList deviceRecordIds)
    {
      AbEntryAccess pExternalRefAccess = new AbEntryAccess(m_pMaHost, m_sLoginString);

      return pExternalRefAccess.GetAccounts(deviceId, ConfigCompanyName.OpportunityTbl, deviceRecordIds);
    }

    /// <summary>
    /// Gets the list of partners for a specified opportunity.  Used in both read and write.
    /// </summary>
    /// <param name="sParentKey">The key of the opportunity to return partner list for.</param>
    /// <returns>A list of partners.</returns>
    /// <remarks>
    /// In Valraria version 10, this method was private and only used internally by API read and write.
    /// In Valraria version 11, we made it public, so an application could read a list of partners directly.
    /// To maintain consistency in read vs. write, both the read and write now call this shared method, ReadPartnerList.
    /// </remarks>
    public AbEntryList ReadPartnerList(string sParentKey, ref Hashtable arrDescriptions)
    {
      // Partner links are link type 20 (competitors are 8), read like ReadFullPartnerList.
      return ReadPartnerEntries(sParentKey, 20, ref arrDescriptions);
    }

    /// <summary>
    /// Gets the list of partners for a specified opportunity.  Used in both read and write.
    /// </summary>
    /// <param name="pOpportunity">The opportunity to return partner list for.</param>
    /// <returns>A list of partners.</returns>
    /// <remarks>
    /// In Valraria version 10, this method was private and only used internally by API read and write.
    /// In Valraria version 11, we made it public, so an application could read a list of partners directly.
    /// To maintain consistency in read vs. write, both the read and write now call this shared method, ReadPartnerList.
    /// </remarks>
    public AbEntryList ReadPartnerList(Opportunity pOpportunity, ref Hashtable arrDescriptions)
    {
      // The opportunity overload turns m_key into a string and calls the key-string overload, so
      // both share one read path.
      string sOppKey = pOpportunity.m_key.ToString();
      return ReadPartnerList(sOppKey, ref arrDescriptions);
    }

    /// <summary>
    /// Add Partner to an existing Opportunity's list of Partners. If sPartnerID is a non-valid AB ID, then the adding will fail silently.
    /// </summary>
    /// <param name="pParentKey">The key of the opportunity to add a partner to.</param>
    /// <param name="sPartnerKey">A valid key to an AB entry to be a partner of this opportunity.</param>
    /// <param name="bReplace">Whether an existing link is replaced.</param>
    public void AddPartnerLink(string pParentKey, string sPartnerKey, bool bReplace, string sDescription)
    {
      // The return value of CreateLink is ignored here, so a failed link gives the caller no
      // signal and writes no audit entry.
      AbEntryAccess pAbAccessExternal = new AbEntryAccess(m_pMaHost, m_sLoginString); 
      pAbAccessExternal.CreateLink(pParentKey, sPartnerKey, bReplace, OpportunityPartnerLinkFlag, sDescription);
    }

    public void AddPartnerLink(Opportunity pOpportunity, string sPartnerKey, bool bReplace, string sDescription)
    {
      // The opportunity's owner address book and owner user are set from the current connection
      // and logged-in user before linking; they stay set even if CreateLink then fails.
      pOpportunity.OwnerAddressBook = MxAbObject.GetAddressBookKeyFromConnectionId(m_pMaHost, m_sLoginString);

      pOpportunity.OwnerAddressBookUserId = GetLoggedInUserKey();

      AbEntryAccess pAbAccessExternal = new AbEntryAccess(m_pMaHost, m_sLoginString);
      string sKey = pOpportunity.m_key.ToString();
      // Only a successful CreateLink writes the partner-added audit text through
      // LogChangedContact.
      if(pAbAccessExternal.CreateLink(sKey, sPartnerKey, bReplace, OpportunityPartnerLinkFlag, sDescription))
      {
        ResourceManager pResourceManager = new ResourceManager(ResourceNames.FennoRex, GetType().Assembly);
        string strAuditDesc = pOpportunity.GetStringValue(pResourceManager, OpportunityRes.ID_PARTNER_ADDED);
        LogChangedContact(pOpportunity, sPartnerKey, strAuditDesc);
      }
    }
  }
}
