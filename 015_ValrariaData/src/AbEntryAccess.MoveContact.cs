/*
 * Copies or moves the records attached to an address-book entry, such as UDF values, appointments,
 * action-plan appointments, tasks, opportunity links and contact rows, from a source key to a
 * target key. MoveContact builds a new contact under a target company or individual from the
 * source contact and passes both keys through a fixed series of helpers. Each helper opens its own
 * access object with the caller's host and login string, reads the source records, writes copies
 * or updates for the target and, when asked, deletes the source afterward. Most helpers catch
 * exceptions per record, so one failing record is skipped and the rest still run.
 * CopyContactRecords works instead through the shared m_MaAcctObject, whose selected row it
 * overwrites.
 */
using System;
using System.Collections;

namespace Valraria.Data
{
    using maca = BridaTix;

    public partial class AbEntryAccess : MxAbAccess
    {
        /// <summary>
        /// Merges UDFs into the target without overwriting it. A field missing on the target is
        /// inserted from the source. An existing field is written only when a merge added options,
        /// or when its current value is empty or MinValue/MaxValue, in which case it takes the
        /// source value.
        /// </summary>
        internal void CopyUdfFields(string sourceKey, string targetKey, string fieldType, bool includeAll, bool deleteSource)
        {
          // Both access objects are built up front because the field type picks which one reads
          // the definitions. Reads and writes on the target always go through udfAccess, whichever
          // one read the definitions.
          UdfAccess udfAccess = new UdfAccess(this.m_pMaHost, this.m_sLoginString);
          udfAccess.m_oObjectCulture = this.m_oObjectCulture;
          DetailFieldAccess detailFieldAccess = new DetailFieldAccess(this.m_pMaHost, this.m_sLoginString);
          detailFieldAccess.m_oObjectCulture = this.m_oObjectCulture;
          new UdfDefinitionList();
          new UdfDefinition();
          // The upper-cased fieldType is compared with a looked-up string. On a match UdfAccess
          // reads the source's definitions with their values; otherwise DetailFieldAccess does.
          // includeAll is passed through unchanged.
          UdfDefinitionList udfDefinitionList = !(fieldType.ToUpper() == StringLookup.coe(30054)) ? detailFieldAccess.ReadUdfDefinitionAndUdfList(sourceKey, includeAll) : udfAccess.ReadUdfDefinitionAndUdfList(sourceKey, includeAll);
          foreach (UdfDefinition udfDefinition in udfDefinitionList)
          {
            // Any exception for one definition is caught, and the loop moves to the next
            // definition. This includes a null from one of the casts below when the target field
            // has a different type than the source.
            try
            {
              MxField sourceField = udfDefinition.m_Field;
              // A null result means the target has no value for this definition yet, so the source
              // field is inserted as is.
              MxField targetField = udfAccess.ReadUdf(udfDefinition, targetKey);
              // A definition with no source field is skipped entirely, including the delete step.
              if (sourceField != null)
              {
                if (targetField == null)
                {
                  string sRetDesc = "";
                  udfAccess.Insert(sourceField, targetKey, true, ref sRetDesc, false);
                }
                else
                {
                  // name holds the full runtime type name of the source field. It is compared with
                  // looked-up strings to pick a merge rule, and the target field is then cast on
                  // the assumption that it has the same type.
                  string name = sourceField.GetType().ToString();
                  bool isChanged = false;
                  if (name == StringLookup.coe(90450))
                  {
                    MxTable targetTable = targetField as MxTable;
                    MxTable sourceTable = sourceField as MxTable;
                    OptionList targetItems = targetTable.m_pItems;
                    OptionList sourceItems = sourceTable.m_pItems;
                    // The merged list starts as a copy of every target option, so existing options
                    // keep their order and source-only options are appended after them.
                    OptionList optionList = new OptionList();
                    for (int index = 0; index < targetItems.Count; ++index)
                      optionList.Add(targetItems[index]);
                    for (int sourceIndex = 0; sourceIndex < sourceItems.Count; ++sourceIndex)
                    {
                      Option option = sourceItems[sourceIndex];
                      // Source options with a null or empty value are never merged, and matching
                      // is exact string equality on m_sFieldVal. Example: target values A and B
                      // with source values B, C and empty give A, B, C and set isChanged.
                      if (option.m_sFieldVal != null && option.m_sFieldVal.Length > 0)
                      {
                        bool isInTarget = false;
                        // The search covers only the original target items, not optionList, so a
                        // value that appears twice in the source but not in the target is appended
                        // twice.
                        for (int targetIndex = 0; targetIndex < targetItems.Count; ++targetIndex)
                        {
                          Option targetOption = targetItems[targetIndex];
                          if (targetOption.m_sFieldVal != null && targetOption.m_sFieldVal.Length > 0 && targetOption.m_sFieldVal == option.m_sFieldVal)
                          {
                            isInTarget = true;
                            break;
                          }
                        }
                        if (!isInTarget)
                        {
                          optionList.Add(option);
                          isChanged = true;
                        }
                      }
                    }
                    // When every source value was already present, m_pItems is left untouched and
                    // no update is written for this field.
                    if (isChanged)
                      targetTable.m_pItems = optionList;
                  }
                  else if (name == StringLookup.coe(90371))
                  {
                    // Only the target's value is checked here; the source value is not compared
                    // before it is written.
                    double dValue = (targetField as MxDouble).m_dValue;
                    if (dValue == MxDouble.MinValue || dValue == MxDouble.MaxValue)
                      isChanged = true;
                  }
                  else if (name == StringLookup.coe(90473))
                  {
                    MxDateTime dateField = targetField as MxDateTime;
                    if (dateField.Value == null || dateField.Value == "")
                      isChanged = true;
                  }
                  else if (name == StringLookup.coe(90395))
                  {
                    MxString stringField = targetField as MxString;
                    if (stringField.m_sValue == null || stringField.m_sValue == "")
                      isChanged = true;
                  }
                  // For a table field the merged target field is written back. For double, date
                  // and string fields the whole source field replaces the target value. Any other
                  // type never sets isChanged, so its existing target value is kept.
                  if (isChanged)
                    udfAccess.Update(name == StringLookup.coe(90450) ? targetField : sourceField, targetKey);
                }
                // Deletion runs whether or not anything was written, but only if nothing earlier
                // threw for this definition. The same field type test used for the read decides
                // which access object deletes.
                if (deleteSource)
                {
                  if (fieldType.ToUpper() == StringLookup.coe(30054))
                  {
                    string sRetDesc = "";
                    udfAccess.Delete(sourceField, sourceKey, true, ref sRetDesc, false);
                  }
                  else
                  {
                    string sRetDesc = "";
                    detailFieldAccess.Delete(sourceField, sourceKey, true, ref sRetDesc, false);
                  }
                }
              }
            }
            catch (Exception)
            {
              continue;
            }
          }
        }

        /// <summary>
        /// Copies the source entry's appointments to the target entry as new appointments, with
        /// their UDF values and descriptions, and can delete each source appointment once its copy
        /// exists. Scheduled action-plan appointments are left out. clientId and contactNumber are
        /// written into every copy.
        /// </summary>
        internal void CopyAppointments(string sourceKey, string targetKey, string clientId, int contactNumber, bool copyAll, bool deleteSource)
        {
          AppointmentAccess appointmentAccess = new AppointmentAccess(this.m_pMaHost, this.m_sLoginString);
          appointmentAccess.m_oObjectCulture = this.m_oObjectCulture;
          string empty = "";
          // The empty strings leave the other filters unset, and the source key in the third
          // position lists the appointments linked to that entry.
          AppointmentList sourceAppointments = appointmentAccess.ReadListSpecial(empty, empty, sourceKey, empty, empty, false, 0);
          new Appointment();
          IEnumerator enumerator = sourceAppointments.GetEnumerator();
          while (enumerator.MoveNext())
          {
            try
            {
              Appointment current = enumerator.Current as Appointment;
              empty = "";
              // Each appointment is read again by its own key, and the first result is used as the
              // full record. Its m_pAbEntryKeys decides whether it belongs to the source entry. An
              // empty reread skips the appointment.
              AppointmentList rereadAppointments = appointmentAccess.ReadListSpecial(current.Key, empty, empty, empty, empty, false, 0);
              if (rereadAppointments.Count > 0)
              {
                Appointment original = rereadAppointments[0];
                if (original.m_pAbEntryKeys.Contains(sourceKey) || copyAll)
                {
                  // Scheduled action-plan appointments are skipped here;
                  // CopyActionPlanAppointments handles those through ActionPlanAccess.Schedule.
                  if (!original.IsScheduledActionPlanAppointment)
                  {
                    Appointment appointment = new Appointment(targetKey, clientId, contactNumber, original);
                    // Without copyAll, only copies whose EntityType is 0 after construction are
                    // inserted. Copies of any other type are dropped without being inserted.
                    if (copyAll || appointment.EntityType.m_iValue == 0)
                    {
                      appointment.ParentKey.m_sValue = targetKey;
                      appointment.ClientId.m_sValue = clientId;
                      appointment.ContactNumber.m_iValue = contactNumber;
                      // The source key is saved before Insert so the delete below targets the
                      // source appointment. appointment.Key is read only after Insert, for the UDF
                      // and description copy.
                      string key = original.Key;
                      appointmentAccess.Insert(appointment);
                      this.CopyUdfValues(original.Key, appointment.Key, StringLookup.coe(73411), false, false);
                      string description = appointmentAccess.GetDescription(original.Key);
                      appointmentAccess.SetDescription(appointment.Key, description, false);
                      // A failed delete is ignored, leaving both the source and its copy in place.
                      // A failure earlier in this block skips the delete, so a source is removed
                      // only after its insert, UDF copy and description copy have all returned.
                      if (deleteSource)
                      {
                        try
                        {
                          appointmentAccess.Delete(key, false, false);
                        }
                        catch (Exception)
                        {
                        }
                      }
                    }
                  }
                }
              }
            }
            catch (Exception)
            {
              continue;
            }
          }
        }

        /// <summary>
        /// Copies every opportunity link of the given link type from the source opportunity to the
        /// target opportunity. Each copy keeps the link's client, contact number, step, type and
        /// description. Both keys are parsed with MxKey: Value1 is the opportunity id and Value2
        /// its number.
        /// </summary>
        internal void CopyOppLinks(string sourceKey, string targetKey, int linkType)
        {
          // The link object is created through the host by a looked-up name, and the same object
          // is used for both the query and the inserts.
          maca.IOppLink oppLink = this.m_pMaHost.CreateObject(StringLookup.coe(82891), this.m_sLoginString) as maca.IOppLink;
          MxKey sourceOppKey = new MxKey(sourceKey);
          string opp_id = sourceOppKey.Value1;
          // This conversion is outside the try, so a Value2 that is not a number throws to the
          // caller before any link is read.
          int opp_number = Convert.ToInt32(sourceOppKey.Value2);
          try
          {
            // Clear resets the object before the filter is built. The id and number are set
            // between the two SubFilterStart calls and the type after them, then EndSelect is
            // called before Select(0) runs the query.
            oppLink.Clear();
            oppLink.SubFilterStart(true, false);
            oppLink.Opp_Id = opp_id;
            oppLink.Opp_Number = opp_number;
            oppLink.SubFilterStart(false, false);
            oppLink.Type = linkType;
            oppLink.EndSelect();
            if (oppLink.Select(0))
            {
              do
              {
                // Every field of the current link is copied to a local first, because Clear below
                // wipes the same object that holds the current row.
                string client_id = oppLink.Client_Id;
                int contact_number = oppLink.Contact_Number;
                int step_id = oppLink.Step_Id;
                int type = oppLink.Type;
                string description = oppLink.Description;
                // With an empty targetKey the loop still walks every matching link but inserts
                // nothing.
                if (!string.IsNullOrEmpty(targetKey))
                {
                  // The target key is parsed again on each pass; a non-numeric Value2 throws into
                  // the outer catch.
                  MxKey targetOppKey = new MxKey(targetKey);
                  string target_opp_id = targetOppKey.Value1;
                  int target_opp_number = Convert.ToInt32(targetOppKey.Value2);
                  oppLink.Clear();
                  oppLink.Opp_Id = target_opp_id;
                  oppLink.Opp_Number = target_opp_number;
                  oppLink.Client_Id = client_id;
                  oppLink.Contact_Number = contact_number;
                  oppLink.Step_Id = step_id;
                  oppLink.Type = type;
                  oppLink.Description = description;
                  // A failed insert throws out of the loop. The empty catch then ends the copy
                  // silently, skipping the remaining links and the ReleaseComObject call.
                  if (!oppLink.Insert())
                    throw new MxMaAccessInsertException(oppLink.GetLastEventDesc());
                }
              }
              while (oppLink.GetNext());
              oppLink.EndSelect();
            }
            // When Select finds no link, the object is still released here.
            MxAccess.ReleaseComObject(oppLink);
          }
          catch (Exception)
          {
          }
        }

        /// <summary>
        /// Copies the source entry's tasks to the target entry as new tasks and can delete each
        /// source task after its copy is inserted. Unlike UpdateTaskParentKeys, it leaves the
        /// source tasks themselves unchanged.
        /// </summary>
        internal void CopyTasks(string sourceKey, string targetKey, string clientId, int contactNumber, bool copyAll, bool deleteSource)
        {
          TaskAccess taskAccess = new TaskAccess(this.m_pMaHost, this.m_sLoginString);
          taskAccess.m_oObjectCulture = this.m_oObjectCulture;
          TaskList taskList = taskAccess.ReadList(MxSearchString.MakeKEY(sourceKey), 0);
          new Task();
          IEnumerator enumerator = taskList.GetEnumerator();
          while (enumerator.MoveNext())
          {
            try
            {
              Task current = enumerator.Current as Task;
              // Without copyAll, only tasks whose RelatedTo is 1 are copied. Tasks with a non-zero
              // StepId or ActivityId are never copied, even with copyAll. Example: RelatedTo 1,
              // StepId 0 and ActivityId 5 is skipped.
              if (copyAll || current.RelatedTo.m_iValue == 1)
              {
                if (current.StepId.m_iValue == 0 && current.ActivityId.m_iValue == 0)
                {
                  Task copy = new Task(targetKey, current);
                  // Both parent keys point to the target entry, and clientId and contactNumber are
                  // set on the copy before Insert.
                  copy.ParentKey.m_sValue = targetKey;
                  copy.ParentContactKey.m_sValue = targetKey;
                  copy.ClientId.m_sValue = clientId;
                  copy.ContactNumber.m_iValue = contactNumber;
                  string key = current.Key;
                  taskAccess.Insert(copy);
                  // The key saved before Insert identifies the source task. A failed delete is
                  // swallowed and the copy stays.
                  if (deleteSource)
                  {
                    try
                    {
                      taskAccess.Delete(key);
                    }
                    catch (Exception)
                    {
                    }
                  }
                }
              }
            }
            catch (Exception)
            {
              continue;
            }
          }
        }

        /// <summary>
        /// Reschedules the source entry's action plans for the target entry. For each chosen plan
        /// it collects copies of the plan's scheduled appointments and passes them to
        /// ActionPlanAccess.Schedule. It then copies each source appointment's UDF values and
        /// description onto its copy and can delete the source.
        /// </summary>
        internal void CopyActionPlanAppointments(string sourceKey, string targetKey, string clientId, int contactNumber, bool copyAll, bool deleteSource)
        {
          AppointmentAccess appointmentAccess = new AppointmentAccess(this.m_pMaHost, this.m_sLoginString);
          appointmentAccess.m_oObjectCulture = this.m_oObjectCulture;
          ActionPlanAccess actionPlanAccess = new ActionPlanAccess(this.m_pMaHost, this.m_sLoginString);
          actionPlanAccess.m_oObjectCulture = this.m_oObjectCulture;
          ActionPlanList actionPlanList = actionPlanAccess.ReadList(sourceKey);
          // taskList stays empty, and the same instance is passed to every Schedule call.
          TaskList taskList = new TaskList();
          ArrayList planKeys = new ArrayList();
          foreach (ActionPlan actionPlan in actionPlanList)
          {
            // Without copyAll, only plans with EntityType 1 are copied. planKeys is cleared each
            // time so the read is limited to this one plan.
            if (copyAll || actionPlan.EntityType.m_iValue == 1)
            {
              planKeys.Clear();
              planKeys.Add(actionPlan.Key);
              string empty = "";
              // This overload takes the one-key plan list in its fourth position, reading that
              // plan's appointments for the source entry.
              AppointmentList planAppointments = appointmentAccess.ReadListSpecial(empty, empty, sourceKey, planKeys, empty, empty, false, 0);
              new Appointment();
              IEnumerator enumerator = planAppointments.GetEnumerator();
              AppointmentList copies = new AppointmentList();
              ArrayList sourceAppointmentKeys = new ArrayList();
              while (enumerator.MoveNext())
              {
                try
                {
                  Appointment current = enumerator.Current as Appointment;
                  // Only scheduled action-plan appointments are copied; others in the plan are
                  // skipped.
                  if (current.IsScheduledActionPlanAppointment)
                  {
                    Appointment copy = new Appointment(targetKey, clientId, contactNumber, current);
                    // The scheduled start and end are rebuilt as a looked-up prefix followed by
                    // the copy's time of day.
                    copy.ScheduledStartTime.m_sValue = StringLookup.coe(1102) + copy.DateTime.TimeValue.ToString();
                    copy.ScheduledEndTime.m_sValue = StringLookup.coe(1102) + copy.EndDateTime.TimeValue.ToString();
                    // Without copyAll, the copy's EntityType decides. 0 falls through to set the
                    // parent key, client id and contact number. 1 is queued as constructed,
                    // without those three assignments. Any other value is skipped. continue inside
                    // the switch moves to the next appointment.
                    if (!copyAll)
                    {
                      switch (copy.EntityType.m_iValue)
                      {
                        case 0:
                          break;
                        case 1:
                          copies.Add(copy);
                          sourceAppointmentKeys.Add(current.Key);
                          // Clearing after Add still affects the queued copy, since the list holds
                          // the same object.
                          copy.m_pAbEntryKeys.Clear();
                          continue;
                        default:
                          continue;
                      }
                    }
                    copy.ParentKey.m_sValue = targetKey;
                    copy.ClientId.m_sValue = clientId;
                    copy.ContactNumber.m_iValue = contactNumber;
                    copies.Add(copy);
                    sourceAppointmentKeys.Add(current.Key);
                    copy.m_pAbEntryKeys.Clear();
                  }
                }
                catch (Exception)
                {
                }
              }
              // The plan object read for the source is changed in place, so Schedule receives it
              // pointing at the target entry.
              actionPlan.ParentKey.m_sValue = targetKey;
              actionPlan.ClientKey.m_sValue = targetKey;
              // The creator passed to Schedule is the key of the logged-in user.
              string sCreator = User.GetUserKeyFromId(this.GetLoggedInUserId());
              // Schedule creates the copies. copy.Key is read only after this point, and
              // the UDF and description copy below depends on it. An exception here or in the
              // reads above is not caught and stops the remaining plans.
              actionPlanAccess.Schedule(actionPlan, copies, taskList, sCreator);
              for (int index = 0; index < copies.Count; ++index)
              {
                Appointment copy = copies[index];
                // sourceAppointmentKeys and copies are always appended together, so index i pairs
                // each scheduled copy with the source appointment it came from. Adding to one list
                // without the other would attach UDFs and descriptions to the wrong appointment.
                string sAppointmentKey = sourceAppointmentKeys[index] as string;
                // A failure in the UDF copy, description copy or delete for one pair is swallowed,
                // and the loop moves to the next pair.
                try
                {
                  this.CopyUdfValues(sAppointmentKey, copy.Key, StringLookup.coe(73411), false, false);
                  string description = appointmentAccess.GetDescription(sAppointmentKey);
                  appointmentAccess.SetDescription(copy.Key, description, false);
                  if (deleteSource)
                  {
                    try
                    {
                      appointmentAccess.Delete(sAppointmentKey, false, false);
                    }
                    catch (Exception)
                    {
                    }
                  }
                }
                catch (Exception)
                {
                }
              }
            }
          }
        }

        /// <summary>
        /// Copies a contact row, identified by client id and contact number, to a target client
        /// through the shared m_MaAcctObject. It then copies the row's related records by passing
        /// the caller-supplied objects to each CopyOfSpecialRecord helper. targetContactNumber
        /// returns the number the inserted row received, and with isMove the source row is deleted
        /// at the end.
        /// </summary>
        internal void CopyContactRecords(string sourceClientId, int sourceContactNumber, string targetClientId, ref int targetContactNumber, maca.IDetail detail, maca.IRowLevelRights rowLevelRights, maca.IOppLink oppLink, maca.INotes notes, maca.ILetters letters, maca.IAppointments appointments, maca.IHotList hotList, maca.IOpportunityTbl opportunityTbl, maca.ICSCase csCase, maca.ICustomChild customChild1, maca.ICustomChild customChild2, bool isMove)
        {
          UdfAccess udfAccess = new UdfAccess(this.m_pMaHost, this.m_sLoginString);
          // m_MaAcctObject is shared member state, and Clear discards whatever an earlier call
          // left on it. If Select(1) finds nothing or Insert fails, nothing is copied and
          // targetContactNumber is unchanged.
          this.m_MaAcctObject.Clear();
          this.m_MaAcctObject.Client_Id = sourceClientId;
          this.m_MaAcctObject.Contact_Number = sourceContactNumber;
          if (this.m_MaAcctObject.Select(1))
          {
            int dataMachineId = this.m_MaAcctObject.Data_Machine_Id;
            int sequenceNumber = this.m_MaAcctObject.Sequence_Number;
            // The selected source row is reused as the new row. Only client id, contact number and
            // the machine and sequence ids are changed, so every other column is inserted as read.
            this.m_MaAcctObject.Client_Id = targetClientId;
            // A zero or negative requested number is sent as 0, and the stored number is read back
            // after Insert. Example: -1 is sent as 0, and targetContactNumber then holds whatever
            // Contact_Number the object reports after Insert.
            int newNumber = targetContactNumber;
            if (newNumber <= 0)
              this.m_MaAcctObject.Contact_Number = 0;
            else
              this.m_MaAcctObject.Contact_Number = newNumber;
            // The old machine and sequence ids are saved before these are zeroed, and the new ones
            // are read after Insert. CopyOfSpecialRecordRankStatus receives both pairs.
            this.m_MaAcctObject.Data_Machine_Id = 0;
            this.m_MaAcctObject.Sequence_Number = 0;
            if (this.m_MaAcctObject.Insert())
            {
              targetContactNumber = this.m_MaAcctObject.Contact_Number;
              int newDataMachineId = this.m_MaAcctObject.Data_Machine_Id;
              int newSequenceNumber = this.m_MaAcctObject.Sequence_Number;
              // The nine calls differ only in their first number, and all pass the same source,
              // target, detail object and isMove. They run in this fixed order before the other
              // record types.
              this.CopyOfSpecialRecordHppData(58850, sourceClientId, sourceContactNumber, targetClientId, targetContactNumber, detail, isMove);
              this.CopyOfSpecialRecordHppData(58852, sourceClientId, sourceContactNumber, targetClientId, targetContactNumber, detail, isMove);
              this.CopyOfSpecialRecordHppData(58853, sourceClientId, sourceContactNumber, targetClientId, targetContactNumber, detail, isMove);
              this.CopyOfSpecialRecordHppData(58851, sourceClientId, sourceContactNumber, targetClientId, targetContactNumber, detail, isMove);
              this.CopyOfSpecialRecordHppData(60030, sourceClientId, sourceContactNumber, targetClientId, targetContactNumber, detail, isMove);
              this.CopyOfSpecialRecordHppData(60031, sourceClientId, sourceContactNumber, targetClientId, targetContactNumber, detail, isMove);
              this.CopyOfSpecialRecordHppData(57798, sourceClientId, sourceContactNumber, targetClientId, targetContactNumber, detail, isMove);
              this.CopyOfSpecialRecordHppData(59900, sourceClientId, sourceContactNumber, targetClientId, targetContactNumber, detail, isMove);
              this.CopyOfSpecialRecordHppData(58854, sourceClientId, sourceContactNumber, targetClientId, targetContactNumber, detail, isMove);
              this.CopyOfSpecialRecordHpkData(sourceClientId, sourceContactNumber, targetClientId, targetContactNumber, detail, isMove);
              // Rank status is copied by machine and sequence ids instead of client and contact
              // number, and always with false rather than isMove.
              this.CopyOfSpecialRecordRankStatus(dataMachineId, sequenceNumber, newDataMachineId, newSequenceNumber, rowLevelRights, false);
              this.CopyOfSpecialRecordCaseOppLink(sourceClientId, sourceContactNumber, targetClientId, targetContactNumber, oppLink, isMove);
              this.CopyOfSpecialRecordOpportunityOppLink(sourceClientId, sourceContactNumber, targetClientId, targetContactNumber, oppLink, isMove);
              this.CopyOfSpecialRecordNotes(sourceClientId, sourceContactNumber, targetClientId, targetContactNumber, notes, isMove);
              this.CopyOfSpecialRecordLetters(sourceClientId, sourceContactNumber, targetClientId, targetContactNumber, letters, isMove);
              MxKey mxKey = new MxKey();
              // The new row's key is built from the target client id, a looked-up separator and
              // the target contact number. The appointment copy and the formula recalculation both
              // use it.
              mxKey.ObjectName = StringLookup.coe(17412);
              mxKey.Value = targetClientId + StringLookup.coe(17518) + Convert.ToString(targetContactNumber);
              // Appointments are passed true here rather than isMove.
              this.CopyOfSpecialRecordAppointments(sourceClientId, sourceContactNumber, targetClientId, targetContactNumber, mxKey.ToString(), appointments, true);
              this.CopyOfSpecialRecordHotList(sourceClientId, sourceContactNumber, targetClientId, targetContactNumber, hotList);
              this.CopyOfSpecialRecordCustomChild(sourceClientId, sourceContactNumber, targetClientId, targetContactNumber, customChild1, customChild2, detail, notes, letters, isMove);
              this.CopyOfSpecialRecordOpportunityTbl(sourceClientId, sourceContactNumber, targetClientId, targetContactNumber, opportunityTbl);
              this.CopyOfSpecialRecordCSCase(sourceClientId, sourceContactNumber, targetClientId, targetContactNumber, csCase);
              // Formula UDFs for the new row are recalculated with an empty list, after every
              // related record has been copied.
              udfAccess.CalculateAffectedFormulaUDFs(mxKey.ToString(), new ArrayList());
              // On a move the source row is deleted, only once the insert above has succeeded.
              if (isMove)
              {
                // The source is selected again because m_MaAcctObject now holds the inserted row.
                // Delete runs only if that reselect finds it.
                this.m_MaAcctObject.Clear();
                this.m_MaAcctObject.Client_Id = sourceClientId;
                this.m_MaAcctObject.Contact_Number = sourceContactNumber;
                if (this.m_MaAcctObject.Select(1))
                  this.m_MaAcctObject.Delete();
              }
            }
          }
        }

        /// <summary>
        /// Creates a contact under a target company or individual from the source contact. It then
        /// passes sourceKey and the new contact's key to a fixed series of helpers, can delete the
        /// source, and returns the new key. An exception from the type checks, or from any step
        /// that does not catch its own errors, stops the sequence and leaves earlier steps in
        /// place.
        /// </summary>
        public string MoveContact(
          string sourceKey,
          string targetKey,
          bool useMainAddress,
          bool prefixNotes,
          string prefixText,
          bool maintainAssociation,
          bool updateRelatedEntries,
          bool updateFavoriteLists,
          bool updateCampaigns,
          bool deleteSourceEntry)
        {
          Contact newContact = new Contact();
          Contact sourceContact = new Contact();
          new Company();
          new Individual();
          // Both entries are read by key, and only the first result of each list is used.
          AbEntryList sourceEntries = this.ReadList(MxSearchString.MakeKEY(sourceKey), 0);
          AbEntryList targetEntries = this.ReadList(MxSearchString.MakeKEY(targetKey), 0);
          if (sourceEntries.Count > 0)
          {
            // The type test is exact, so a subclass of Contact is rejected too. An empty source
            // list leaves sourceContact as a new, empty Contact.
            if (sourceEntries[0].GetType().Equals(typeof (Contact)))
              sourceContact = sourceEntries[0] as Contact;
            else
              throw new Exception(StringLookup.coe(73430));
          }
          if (targetEntries.Count > 0)
          {
            if (targetEntries[0].GetType().Equals(typeof (Company)))
            {
              Company company = targetEntries[0] as Company;
              // From here newContact and sourceContact are the same object, so every change made through
              // sourceContact below also changes the contact that gets inserted. If the target list is
              // empty, newContact stays a fresh Contact while sourceContact holds the source.
              newContact = sourceContact;
              // The client id is the first part of the target's key. ContactNumber is set to 0
              // before Insert, and the number actually used is read back from newContact after
              // Insert.
              sourceContact.ClientId.m_sValue = new MxKey(company.m_key.ToString()).Value1;
              sourceContact.ContactNumber.m_iValue = 0;
              sourceContact.ParentKey.m_sValue = company.m_key.ToString();
              sourceContact.Owner.m_sValue = company.Owner.m_sValue;
              sourceContact.ReadAccess.m_sValue = company.ReadAccess.m_sValue;
            }
            else
            {
              // A target that is neither exactly a Company nor exactly an Individual throws before
              // anything is written.
              if (!targetEntries[0].GetType().Equals(typeof (Individual)))
                throw new Exception(StringLookup.coe(73466));
              Individual individual = targetEntries[0] as Individual;
              newContact = sourceContact;
              sourceContact.ClientId.m_sValue = new MxKey(individual.m_key.ToString()).Value1;
              sourceContact.ContactNumber.m_iValue = 0;
              sourceContact.ParentKey.m_sValue = individual.m_key.ToString();
              sourceContact.Owner.m_sValue = individual.Owner.m_sValue;
              sourceContact.ReadAccess.m_sValue = individual.ReadAccess.m_sValue;
            }
          }
          User loggedInUser = this.GetLoggedInUser(this.m_sLoginString);
          // A user without the public-entries right becomes both reader and owner of the new
          // contact, replacing the values taken from the target.
          if (!loggedInUser.Rights.AllowPublicEntries.Value)
          {
            newContact.ReadAccess.Value = loggedInUser.m_key.ToString();
            newContact.Owner.Value = loggedInUser.m_key.ToString();
          }
          // If neither ReadAccess nor Owner equals the looked-up string, a plain Insert is used.
          // Otherwise the target's entity rights are read and passed along. m_entityRightsAccess
          // is created on first need and kept for later calls.
          if (newContact.ReadAccess.m_sValue != StringLookup.coe(73388) && newContact.Owner.m_sValue != StringLookup.coe(73388))
          {
            this.Insert(newContact, StringLookup.coe(73405));
          }
          else
          {
            if (this.m_entityRightsAccess == null)
              this.m_entityRightsAccess = new EntityRightsAccess(this.m_pMaHost, this.m_sLoginString);
            this.Insert(newContact, StringLookup.coe(73405), this.m_entityRightsAccess.Read(targetKey));
          }
          // Every step from here uses the new contact's key as read after Insert. UDF values are
          // copied twice, once for each looked-up field type, and overwrite any existing target
          // values.
          this.CopyUdfValues(sourceKey, newContact.m_key.ToString(), StringLookup.coe(30054), false, false);
          this.CopyUdfValues(sourceKey, newContact.m_key.ToString(), StringLookup.coe(73411), false, false);
          // Appointments and tasks are relinked to the new contact in place rather than copied.
          this.ReplaceAppointmentEntryKey(sourceKey, newContact.m_key.ToString());
          // clientId and contactNumber are read from newContact after Insert, so the tasks get the
          // values the insert produced.
          int contactNumber = newContact.ContactNumber.m_iValue;
          string clientId = newContact.ClientId.m_sValue;
          this.UpdateTaskParentKeys(sourceKey, newContact.m_key.ToString(), clientId, contactNumber);
          this.CopyActivity(sourceKey, newContact.m_key.ToString(), false);
          this.CopyProjects(sourceKey, newContact.m_key.ToString());
          this.CopyOpportunity(sourceKey, newContact.m_key.ToString(), false);
          this.CopySavedQuotes(sourceKey, newContact.m_key.ToString());
          // strAdrKey stays empty unless an address is copied, and Update below receives the last
          // value it holds.
          string strAdrKey = "";
          if (useMainAddress)
          {
            string sNewParentKey = newContact.m_key.ToString();
            // With useMainAddress, the address at index 0 of the source's address list is copied
            // first.
            strAdrKey = this.CopyAddress(sourceKey, sNewParentKey, 0, false);
          }
          AddressAccess addressAccess = new AddressAccess(this.m_pMaHost, this.m_sLoginString);
          addressAccess.m_oObjectCulture = this.m_oObjectCulture;
          AddressList addressList = addressAccess.ReadList(MxSearchString.MakeKEY(sourceKey), 0);
          if (addressList.Count > 0)
          {
            string firstAddressKey = addressList[0].m_key.ToString();
            // sourceContact is the source contact, so this is its current address. When that address is
            // not first in the source list, its index is looked up and passed to CopyAddress, replacing
            // any key set by the useMainAddress step.
            string currentAddressKey = sourceContact.CurrentAddress.m_key.ToString();
            if (firstAddressKey != currentAddressKey)
            {
              for (int index = 0; index < addressList.Count; ++index)
              {
                if (addressList[index].m_key.ToString() == currentAddressKey)
                {
                  string sNewParentKey = newContact.m_key.ToString();
                  strAdrKey = this.CopyAddress(sourceKey, sNewParentKey, index, false);
                  break;
                }
              }
            }
          }
          // The contact is updated once, after the address steps, with the chosen address key or
          // an empty string.
          this.Update(newContact, strAdrKey);
          // prefixText reaches CopyNote only when prefixNotes is set; otherwise an empty prefix is
          // passed.
          if (prefixNotes)
            this.CopyNote(sourceKey, newContact.m_key.ToString(), prefixText, false);
          else
            this.CopyNote(sourceKey, newContact.m_key.ToString(), "", false);
          this.CopyCustomChildren(sourceKey, newContact.m_key.ToString(), false);
          // Each flag picks between the new contact's key and an empty target key for the matching
          // helpers. The helpers run with the source key either way.
          if (maintainAssociation)
          {
            this.CopyContactLinks(sourceKey, newContact.m_key.ToString());
            this.CopyContactOpportunity(sourceKey, newContact.m_key.ToString());
            this.CopyContactOppLink(sourceKey, newContact.m_key.ToString());
            this.CopyContactOppLinkAddress(sourceKey, newContact.m_key.ToString(), true);
          }
          else
          {
            this.CopyContactLinks(sourceKey, "");
            this.CopyContactOpportunity(sourceKey, "");
            this.CopyContactOppLink(sourceKey, "");
            this.CopyContactOppLinkAddress(sourceKey, "", true);
          }
          if (updateRelatedEntries)
            this.CopyRelatedEntries(sourceKey, newContact.m_key.ToString(), true);
          else
            this.CopyRelatedEntries(sourceKey, "", true);
          if (updateFavoriteLists)
            this.CopyFavoriteListEntries(sourceKey, newContact.m_key.ToString(), true);
          else
            this.CopyFavoriteListEntries(sourceKey, "", true);
          if (updateCampaigns)
            this.CopyCampaignMembers(sourceKey, newContact.m_key.ToString(), true);
          else
            this.CopyCampaignMembers(sourceKey, "", true);
          // The source entry is deleted last, after every copy step has returned.
          if (deleteSourceEntry)
            this.Delete(sourceKey);
          return newContact.m_key.ToString();
        }

        /// <summary>
        /// Copies each UDF value of the source to the target. It inserts the value when the target
        /// has none and otherwise overwrites it unconditionally, unlike CopyUdfFields, which keeps
        /// non-empty target values. With deleteSource, each source field is deleted after its
        /// write.
        /// </summary>
        internal void CopyUdfValues(string sourceKey, string targetKey, string fieldType, bool includeAll, bool deleteSource)
        {
          UdfAccess udfAccess = new UdfAccess(this.m_pMaHost, this.m_sLoginString);
          udfAccess.m_oObjectCulture = this.m_oObjectCulture;
          DetailFieldAccess detailFieldAccess = new DetailFieldAccess(this.m_pMaHost, this.m_sLoginString);
          detailFieldAccess.m_oObjectCulture = this.m_oObjectCulture;
          new UdfDefinitionList();
          new UdfDefinition();
          // As in CopyUdfFields, the field type picks which access object reads the definitions
          // and deletes them. Reads and writes on the target always use udfAccess.
          UdfDefinitionList udfDefinitionList = !(fieldType.ToUpper() == StringLookup.coe(30054)) ? detailFieldAccess.ReadUdfDefinitionAndUdfList(sourceKey, includeAll) : udfAccess.ReadUdfDefinitionAndUdfList(sourceKey, includeAll);
          foreach (UdfDefinition udfDefinition in udfDefinitionList)
          {
            try
            {
              MxField mxField = udfDefinition.m_Field;
              if (udfAccess.ReadUdf(udfDefinition, targetKey) == null)
              {
                string sRetDesc = "";
                udfAccess.Insert(mxField, targetKey, true, ref sRetDesc, false);
              }
              else
                udfAccess.Update(mxField, targetKey);
              if (deleteSource)
              {
                if (fieldType.ToUpper() == StringLookup.coe(30054))
                {
                  string sRetDesc = "";
                  udfAccess.Delete(mxField, sourceKey, true, ref sRetDesc, false);
                }
                else
                {
                  string sRetDesc = "";
                  detailFieldAccess.Delete(mxField, sourceKey, true, ref sRetDesc, false);
                }
              }
            }
            catch (Exception)
            {
              // A field whose read, write or delete throws is skipped, and a source value whose
              // write failed is not deleted.
              continue;
            }
          }
        }

        /// <summary>
        /// Relinks one entry's appointments to another by replacing oldKey with newKey in each
        /// appointment's entry keys and saving it. No appointment is copied.
        /// </summary>
        internal void ReplaceAppointmentEntryKey(string oldKey, string newKey)
        {
          AppointmentAccess appointmentAccess = new AppointmentAccess(this.m_pMaHost, this.m_sLoginString);
          appointmentAccess.m_oObjectCulture = this.m_oObjectCulture;
          string empty = "";
          AppointmentList entryAppointments = appointmentAccess.ReadListSpecial(empty, empty, oldKey, empty, empty, false, 0);
          new Appointment();
          IEnumerator enumerator = entryAppointments.GetEnumerator();
          while (enumerator.MoveNext())
          {
            try
            {
              Appointment current = enumerator.Current as Appointment;
              string emptyFilter = "";
              // Each appointment is reread by its own key so its full entry key list is available,
              // and only the first result is used.
              AppointmentList rereadAppointments = appointmentAccess.ReadListSpecial(current.Key, emptyFilter, emptyFilter, emptyFilter, emptyFilter, false, 0);
              if (rereadAppointments.Count > 0)
              {
                Appointment appointment = rereadAppointments[0];
                if (appointment.m_pAbEntryKeys.Contains(oldKey))
                {
                  // Only the first occurrence of oldKey is replaced. Update is called with true,
                  // true, and a failure for one appointment is swallowed.
                  int index = appointment.m_pAbEntryKeys.IndexOf(oldKey);
                  appointment.m_pAbEntryKeys[index] = newKey;
                  appointmentAccess.Update(appointment, true, true);
                }
              }
            }
            catch (Exception)
            {
            }
          }
        }

        /// <summary>
        /// Moves every task read for sourceKey to a new parent. It rewrites each task's parent
        /// keys, client id and contact number and saves it in place. Unlike CopyTasks, there is no
        /// RelatedTo, StepId or ActivityId filter.
        /// </summary>
        internal void UpdateTaskParentKeys(string sourceKey, string newParentKey, string clientId, int contactNumber)
        {
          TaskAccess taskAccess = new TaskAccess(this.m_pMaHost, this.m_sLoginString);
          taskAccess.m_oObjectCulture = this.m_oObjectCulture;
          TaskList taskList = taskAccess.ReadList(MxSearchString.MakeKEY(sourceKey), 0);
          new Task();
          IEnumerator enumerator = taskList.GetEnumerator();
          while (enumerator.MoveNext())
          {
            try
            {
              Task current = enumerator.Current as Task;
              current.ParentKey.m_sValue = newParentKey;
              current.ParentContactKey.m_sValue = newParentKey;
              current.ClientId.m_sValue = clientId;
              current.ContactNumber.m_iValue = contactNumber;
              // A task whose update throws keeps its old parent, and the remaining tasks are still
              // updated.
              taskAccess.Update(current);
            }
            catch (Exception)
            {
            }
          }
        }
    }
}
