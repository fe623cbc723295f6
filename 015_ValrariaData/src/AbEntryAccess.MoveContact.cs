using System;
using System.Collections;

namespace Valraria.Data
{
    using maca = BridaTix;

    public partial class AbEntryAccess : MxAbAccess
    {
        /// <summary>
        /// Merges UDFs into the target without overwriting it. A field missing on the target is
        /// inserted from the source. An existing field is written back only when a merge added
        /// options or its current value is empty or MinValue/MaxValue.
        /// </summary>
        internal void CopyUdfFields(string sourceKey, string targetKey, string fieldType, bool includeAll, bool deleteSource)
        {
          UdfAccess udfAccess = new UdfAccess(this.m_pMaHost, this.m_sLoginString);
          udfAccess.m_oObjectCulture = this.m_oObjectCulture;
          DetailFieldAccess detailFieldAccess = new DetailFieldAccess(this.m_pMaHost, this.m_sLoginString);
          detailFieldAccess.m_oObjectCulture = this.m_oObjectCulture;
          new UdfDefinitionList();
          new UdfDefinition();
          UdfDefinitionList udfDefinitionList = !(fieldType.ToUpper() == StringLookup.coe(30054)) ? detailFieldAccess.ReadUdfDefinitionAndUdfList(sourceKey, includeAll) : udfAccess.ReadUdfDefinitionAndUdfList(sourceKey, includeAll);
          foreach (UdfDefinition udfDefinition in udfDefinitionList)
          {
            try
            {
              MxField mxField1 = udfDefinition.m_Field;
              MxField mxField2 = udfAccess.ReadUdf(udfDefinition, targetKey);
              if (mxField1 != null)
              {
                if (mxField2 == null)
                {
                  string sRetDesc = "";
                  udfAccess.Insert(mxField1, targetKey, true, ref sRetDesc, false);
                }
                else
                {
                  string name = mxField1.GetType().ToString();
                  bool flag = false;
                  if (name == StringLookup.coe(90450))
                  {
                    MxTable targetTable = mxField2 as MxTable;
                    MxTable sourceTable = mxField1 as MxTable;
                    OptionList mpItems1 = targetTable.m_pItems;
                    OptionList mpItems2 = sourceTable.m_pItems;
                    // Target options come first, then source options whose non-empty value is not
                    // already in the target. For example, target [A, B] and source [B, C, ""] give
                    // [A, B, C]. The list is replaced only if at least one option was added.
                    OptionList optionList = new OptionList();
                    for (int index = 0; index < mpItems1.Count; ++index)
                      optionList.Add(mpItems1[index]);
                    for (int index1 = 0; index1 < mpItems2.Count; ++index1)
                    {
                      Option option = mpItems2[index1];
                      if (option.m_sFieldVal != null && option.m_sFieldVal.Length > 0)
                      {
                        bool flag1 = false;
                        for (int index2 = 0; index2 < mpItems1.Count; ++index2)
                        {
                          Option mOption3 = mpItems1[index2];
                          if (mOption3.m_sFieldVal != null && mOption3.m_sFieldVal.Length > 0 && mOption3.m_sFieldVal == option.m_sFieldVal)
                          {
                            flag1 = true;
                            break;
                          }
                        }
                        if (!flag1)
                        {
                          optionList.Add(option);
                          flag = true;
                        }
                      }
                    }
                    if (flag)
                      targetTable.m_pItems = optionList;
                  }
                  else if (name == StringLookup.coe(90371))
                  {
                    double dValue = (mxField2 as MxDouble).m_dValue;
                    if (dValue == MxDouble.MinValue || dValue == MxDouble.MaxValue)
                      flag = true;
                  }
                  else if (name == StringLookup.coe(90473))
                  {
                    MxDateTime dateField = mxField2 as MxDateTime;
                    if (dateField.Value == null || dateField.Value == "")
                      flag = true;
                  }
                  else if (name == StringLookup.coe(90395))
                  {
                    MxString stringField = mxField2 as MxString;
                    if (stringField.m_sValue == null || stringField.m_sValue == "")
                      flag = true;
                  }
                  if (flag)
                    udfAccess.Update(mxField2, targetKey);
                }
                // Source deletion is reached only when the write above did not throw. A field
                // whose copy failed is left on the source.
                if (deleteSource)
                {
                  if (fieldType.ToUpper() == StringLookup.coe(30054))
                  {
                    string sRetDesc = "";
                    udfAccess.Delete(mxField1, sourceKey, true, ref sRetDesc, false);
                  }
                  else
                  {
                    string sRetDesc = "";
                    detailFieldAccess.Delete(mxField1, sourceKey, true, ref sRetDesc, false);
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

        internal void CopyAppointments(string sourceKey, string targetKey, string clientId, int contactNumber, bool copyAll, bool deleteSource)
        {
          AppointmentAccess appointmentAccess = new AppointmentAccess(this.m_pMaHost, this.m_sLoginString);
          appointmentAccess.m_oObjectCulture = this.m_oObjectCulture;
          string str = "";
          AppointmentList appointmentList1 = appointmentAccess.ReadListSpecial(str, str, sourceKey, str, str, false, 0);
          new Appointment();
          IEnumerator enumerator = appointmentList1.GetEnumerator();
          while (enumerator.MoveNext())
          {
            try
            {
              Appointment current = enumerator.Current as Appointment;
              str = "";
              // The first list is filtered by entry key. Each appointment is re-read by its own
              // key and only the first result is used.
              AppointmentList appointmentList2 = appointmentAccess.ReadListSpecial(current.Key, str, str, str, str, false, 0);
              if (appointmentList2.Count > 0)
              {
                Appointment current1 = appointmentList2[0];
                if (current1.m_pAbEntryKeys.Contains(sourceKey) || copyAll)
                {
                  // Scheduled action-plan appointments are left to CopyActionPlanAppointments.
                  if (!current1.IsScheduledActionPlanAppointment)
                  {
                    Appointment appointment = new Appointment(targetKey, clientId, contactNumber, current1);
                    if (copyAll || appointment.EntityType.m_iValue == 0)
                    {
                      appointment.ParentKey.m_sValue = targetKey;
                      appointment.ClientId.m_sValue = clientId;
                      appointment.ContactNumber.m_iValue = contactNumber;
                      // The source key is captured before Insert so the original can be deleted
                      // afterwards.
                      string key = current1.Key;
                      appointmentAccess.Insert(appointment);
                      this.CopyUdfValues(current1.Key, appointment.Key, StringLookup.coe(73411), false, false);
                      string description = appointmentAccess.GetDescription(current1.Key);
                      appointmentAccess.SetDescription(appointment.Key, description, false);
                      if (deleteSource)
                      {
                        try
                        {
                          // Deletion is best-effort. If it fails, the original stays alongside the
                          // copy.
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

        internal void CopyOppLinks(string sourceKey, string targetKey, int linkType)
        {
          maca.IOppLink oppLink = this.m_pMaHost.CreateObject(StringLookup.coe(82891), this.m_sLoginString) as maca.IOppLink;
          MxKey mxKey1 = new MxKey(sourceKey);
          string opp_id = mxKey1.Value1;
          // Value2 must be numeric. This conversion sits outside the try, so a bad source key
          // throws to the caller, while the same failure for targetKey is swallowed below.
          int opp_number = Convert.ToInt32(mxKey1.Value2);
          try
          {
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
                string client_id = oppLink.Client_Id;
                int contact_number = oppLink.Contact_Number;
                int step_id = oppLink.Step_Id;
                int type = oppLink.Type;
                string description = oppLink.Description;
                // With an empty targetKey the matching links are still walked, but nothing is
                // inserted.
                if (!string.IsNullOrEmpty(targetKey))
                {
                  MxKey mxKey2 = new MxKey(targetKey);
                  string opp_id1 = mxKey2.Value1;
                  int opp_number1 = Convert.ToInt32(mxKey2.Value2);
                  oppLink.Clear();
                  oppLink.Opp_Id = opp_id1;
                  oppLink.Opp_Number = opp_number1;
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
            MxAccess.ReleaseComObject(oppLink);
          }
          catch (Exception)
          {
          }
        }

        internal void CopyTasks(string sourceKey, string targetKey, string clientId, int contactNumber, bool copyAll, bool deleteSource)
        {
          TaskAccess taskAccess = new TaskAccess(this.m_pMaHost, this.m_sLoginString);
          taskAccess.m_oObjectCulture = this.m_oObjectCulture;
          string mkey = MxSearchString.MakeKEY(sourceKey);
          TaskList taskList = taskAccess.ReadList(mkey, 0);
          new Task();
          IEnumerator enumerator = taskList.GetEnumerator();
          while (enumerator.MoveNext())
          {
            try
            {
              Task current = enumerator.Current as Task;
              if (copyAll || current.RelatedTo.m_iValue == 1)
              {
                // Only tasks with both StepId and ActivityId at zero are copied. Without copyAll,
                // RelatedTo must also be 1.
                if (current.StepId.m_iValue == 0 && current.ActivityId.m_iValue == 0)
                {
                  Task t2 = new Task(targetKey, current);
                  t2.ParentKey.m_sValue = targetKey;
                  // Both parent keys point at the target.
                  t2.ParentContactKey.m_sValue = targetKey;
                  t2.ClientId.m_sValue = clientId;
                  t2.ContactNumber.m_iValue = contactNumber;
                  string key = current.Key;
                  taskAccess.Insert(t2);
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

        internal void CopyActionPlanAppointments(string sourceKey, string targetKey, string clientId, int contactNumber, bool copyAll, bool deleteSource)
        {
          AppointmentAccess appointmentAccess = new AppointmentAccess(this.m_pMaHost, this.m_sLoginString);
          appointmentAccess.m_oObjectCulture = this.m_oObjectCulture;
          ActionPlanAccess actionPlanAccess = new ActionPlanAccess(this.m_pMaHost, this.m_sLoginString);
          actionPlanAccess.m_oObjectCulture = this.m_oObjectCulture;
          ActionPlanList actionPlanList = actionPlanAccess.ReadList(sourceKey);
          TaskList taskList = new TaskList();
          ArrayList arrayList1 = new ArrayList();
          foreach (ActionPlan actionPlan in actionPlanList)
          {
            // Without copyAll, only plans with EntityType 1 are copied. arrayList1 is cleared each
            // time so the read is limited to this one plan.
            if (copyAll || actionPlan.EntityType.m_iValue == 1)
            {
              arrayList1.Clear();
              arrayList1.Add(actionPlan.Key);
              string str = "";
              AppointmentList appointmentList1 = appointmentAccess.ReadListSpecial(str, str, sourceKey, arrayList1, str, str, false, 0);
              new Appointment();
              IEnumerator enumerator = appointmentList1.GetEnumerator();
              AppointmentList appointmentList2 = new AppointmentList();
              ArrayList arrayList2 = new ArrayList();
              while (enumerator.MoveNext())
              {
                try
                {
                  Appointment current = enumerator.Current as Appointment;
                  if (current.IsScheduledActionPlanAppointment)
                  {
                    Appointment appointment2 = new Appointment(targetKey, clientId, contactNumber, current);
                    // The schedule times are rebuilt from the copy's own start and end time values
                    // with a fixed prefix.
                    appointment2.ScheduledStartTime.m_sValue = StringLookup.coe(1102) + appointment2.DateTime.TimeValue.ToString();
                    appointment2.ScheduledEndTime.m_sValue = StringLookup.coe(1102) + appointment2.EndDateTime.TimeValue.ToString();
                    if (!copyAll)
                    {
                      // Without copyAll, EntityType 0 falls through to take the target's parent,
                      // client and contact. EntityType 1 is queued with only what the constructor
                      // set. Any other value is skipped.
                      switch (appointment2.EntityType.m_iValue)
                      {
                        case 0:
                          break;
                        case 1:
                          appointmentList2.Add(appointment2);
                          arrayList2.Add(current.Key);
                          // Entry keys are cleared on every queued copy before scheduling.
                          appointment2.m_pAbEntryKeys.Clear();
                          continue;
                        default:
                          continue;
                      }
                    }
                    appointment2.ParentKey.m_sValue = targetKey;
                    appointment2.ClientId.m_sValue = clientId;
                    appointment2.ContactNumber.m_iValue = contactNumber;
                    appointmentList2.Add(appointment2);
                    arrayList2.Add(current.Key);
                    appointment2.m_pAbEntryKeys.Clear();
                  }
                }
                catch (Exception)
                {
                }
              }
              // The plan is re-parented before Schedule, so the copies are created under the
              // target. taskList stays empty for every plan.
              actionPlan.ParentKey.m_sValue = targetKey;
              actionPlan.ClientKey.m_sValue = targetKey;
              string sCreator = User.GetUserKeyFromId(this.GetLoggedInUserId());
              // Schedule creates the copies. appointment2.Key is read only after this point, and
              // the UDF and description copy below depends on it. An exception here or in the
              // reads above is not caught and stops the remaining plans.
              actionPlanAccess.Schedule(actionPlan, appointmentList2, taskList, sCreator);
              for (int index = 0; index < appointmentList2.Count; ++index)
              {
                Appointment appointment2 = appointmentList2[index];
                // arrayList2 and appointmentList2 are always appended together, so index i pairs
                // each scheduled copy with the source appointment it came from. Adding to one list
                // without the other would attach UDFs and descriptions to the wrong appointment.
                string sAppointmentKey = arrayList2[index] as string;
                try
                {
                  this.CopyUdfValues(sAppointmentKey, appointment2.Key, StringLookup.coe(73411), false, false);
                  string description = appointmentAccess.GetDescription(sAppointmentKey);
                  appointmentAccess.SetDescription(appointment2.Key, description, false);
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

        internal void CopyContactRecords(string sourceClientId, int sourceContactNumber, string targetClientId, ref int targetContactNumber, maca.IDetail detail, maca.IRowLevelRights rowLevelRights, maca.IOppLink oppLink, maca.INotes notes, maca.ILetters letters, maca.IAppointments appointments, maca.IHotList hotList, maca.IOpportunityTbl opportunityTbl, maca.ICSCase csCase, maca.ICustomChild customChild1, maca.ICustomChild customChild2, bool isMove)
        {
          UdfAccess udfAccess = new UdfAccess(this.m_pMaHost, this.m_sLoginString);
          this.m_MaAcctObject.Clear();
          this.m_MaAcctObject.Client_Id = sourceClientId;
          this.m_MaAcctObject.Contact_Number = sourceContactNumber;
          if (this.m_MaAcctObject.Select(1))
          {
            int dataMachineId = this.m_MaAcctObject.Data_Machine_Id;
            int sequenceNumber = this.m_MaAcctObject.Sequence_Number;
            this.m_MaAcctObject.Client_Id = targetClientId;
            int newNumber = targetContactNumber;
            // A requested number of zero or less is sent as 0. The number read back after Insert
            // is returned through the ref parameter, so the caller gets the number actually
            // stored.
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
              int num1 = this.m_MaAcctObject.Data_Machine_Id;
              int num2 = this.m_MaAcctObject.Sequence_Number;
              // The order of these calls is kept as written. The new contact's number is only
              // known after the insert above.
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
              this.CopyOfSpecialRecordRankStatus(dataMachineId, sequenceNumber, num1, num2, rowLevelRights, false);
              this.CopyOfSpecialRecordCaseOppLink(sourceClientId, sourceContactNumber, targetClientId, targetContactNumber, oppLink, isMove);
              this.CopyOfSpecialRecordOpportunityOppLink(sourceClientId, sourceContactNumber, targetClientId, targetContactNumber, oppLink, isMove);
              this.CopyOfSpecialRecordNotes(sourceClientId, sourceContactNumber, targetClientId, targetContactNumber, notes, isMove);
              this.CopyOfSpecialRecordLetters(sourceClientId, sourceContactNumber, targetClientId, targetContactNumber, letters, isMove);
              MxKey mxKey = new MxKey();
              mxKey.ObjectName = StringLookup.coe(17412);
              // The target client id and contact number are joined into the key used for the
              // appointment copy and the formula recalculation.
              mxKey.Value = targetClientId + StringLookup.coe(17518) + Convert.ToString(targetContactNumber);
              this.CopyOfSpecialRecordAppointments(sourceClientId, sourceContactNumber, targetClientId, targetContactNumber, mxKey.ToString(), appointments, true);
              this.CopyOfSpecialRecordHotList(sourceClientId, sourceContactNumber, targetClientId, targetContactNumber, hotList);
              this.CopyOfSpecialRecordCustomChild(sourceClientId, sourceContactNumber, targetClientId, targetContactNumber, customChild1, customChild2, detail, notes, letters, isMove);
              this.CopyOfSpecialRecordOpportunityTbl(sourceClientId, sourceContactNumber, targetClientId, targetContactNumber, opportunityTbl);
              this.CopyOfSpecialRecordCSCase(sourceClientId, sourceContactNumber, targetClientId, targetContactNumber, csCase);
              udfAccess.CalculateAffectedFormulaUDFs(mxKey.ToString(), new ArrayList());
            }
          }
          // This deletion depends only on isMove and a successful select of the source row. It
          // runs whether or not the insert above succeeded.
          if (isMove)
          {
            this.m_MaAcctObject.Clear();
            this.m_MaAcctObject.Client_Id = sourceClientId;
            this.m_MaAcctObject.Contact_Number = sourceContactNumber;
            if (this.m_MaAcctObject.Select(1))
              this.m_MaAcctObject.Delete();
          }
        }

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
          Contact contact1 = new Contact();
          Contact contact2 = new Contact();
          new Company();
          new Individual();
          string mkey1 = MxSearchString.MakeKEY(sourceKey);
          AbEntryList abEntryList1 = this.ReadList(mkey1, 0);
          string mkey2 = MxSearchString.MakeKEY(targetKey);
          AbEntryList abEntryList2 = this.ReadList(mkey2, 0);
          // The source must be a Contact, otherwise this throws. If no source is found, no check
          // is made.
          if (abEntryList1.Count > 0)
          {
            if (abEntryList1[0].GetType().Equals(typeof (Contact)))
              contact2 = abEntryList1[0] as Contact;
            else
              throw new Exception(StringLookup.coe(73430));
          }
          if (abEntryList2.Count > 0)
          {
            if (abEntryList2[0].GetType().Equals(typeof (Company)))
            {
              Company company = abEntryList2[0] as Company;
              // From here contact1 and contact2 are the same object, so every change made through
              // contact2 below also changes the contact that gets inserted. If the target list is
              // empty, contact1 stays a fresh Contact while contact2 holds the source.
              contact1 = contact2;
              // The new contact takes the company's first key part as client id, contact number 0,
              // the company as parent, and the company's owner and read access.
              string str1 = new MxKey(company.m_key.ToString()).Value1;
              contact2.ClientId.m_sValue = str1;
              contact2.ContactNumber.m_iValue = 0;
              string str2 = company.m_key.ToString();
              contact2.ParentKey.m_sValue = str2;
              contact2.Owner.m_sValue = company.Owner.m_sValue;
              contact2.ReadAccess.m_sValue = company.ReadAccess.m_sValue;
            }
            else
            {
              // Any target other than a Company or Individual throws.
              if (!abEntryList2[0].GetType().Equals(typeof (Individual)))
                throw new Exception(StringLookup.coe(73466));
              Individual individual = abEntryList2[0] as Individual;
              contact1 = contact2;
              string str1 = new MxKey(individual.m_key.ToString()).Value1;
              contact2.ClientId.m_sValue = str1;
              contact2.ContactNumber.m_iValue = 0;
              string str2 = individual.m_key.ToString();
              contact2.ParentKey.m_sValue = str2;
              contact2.Owner.m_sValue = individual.Owner.m_sValue;
              contact2.ReadAccess.m_sValue = individual.ReadAccess.m_sValue;
            }
          }
          User loggedInUser = this.GetLoggedInUser(this.m_sLoginString);
          // Users without public-entry rights become owner and reader of the new contact,
          // overriding the values inherited from the target.
          if (!loggedInUser.Rights.AllowPublicEntries.Value)
          {
            string str1 = loggedInUser.m_key.ToString();
            contact1.ReadAccess.Value = str1;
            string str2 = loggedInUser.m_key.ToString();
            contact1.Owner.Value = str2;
          }
          // Only when ReadAccess or Owner equals this value are the target's entity rights passed
          // to Insert.
          if (contact1.ReadAccess.m_sValue != StringLookup.coe(73388) && contact1.Owner.m_sValue != StringLookup.coe(73388))
          {
            this.Insert((AbEntry) contact1, StringLookup.coe(73405));
          }
          else
          {
            if (this.m_entityRightsAccess == null)
              this.m_entityRightsAccess = new EntityRightsAccess(this.m_pMaHost, this.m_sLoginString);
            this.Insert((AbEntry) contact1, StringLookup.coe(73405), this.m_entityRightsAccess.Read(targetKey));
          }
          string sNewClientId = contact1.m_key.ToString();
          // UDFs are copied twice, once for each field type.
          this.CopyUdfValues(sourceKey, sNewClientId, StringLookup.coe(30054), false, false);
          string sNewClientId1 = contact1.m_key.ToString();
          this.CopyUdfValues(sourceKey, sNewClientId1, StringLookup.coe(73411), false, false);
          this.ReplaceAppointmentEntryKey(sourceKey, contact1.m_key.ToString());
          int contactNumber = contact1.ContactNumber.m_iValue;
          string clientId = contact1.ClientId.m_sValue;
          this.UpdateTaskParentKeys(sourceKey, contact1.m_key.ToString(), clientId, contactNumber);
          this.CopyActivity(sourceKey, contact1.m_key.ToString(), false);
          this.CopyProjects(sourceKey, contact1.m_key.ToString());
          this.CopyOpportunity(sourceKey, contact1.m_key.ToString(), false);
          this.CopySavedQuotes(sourceKey, contact1.m_key.ToString());
          string strAdrKey = "";
          if (useMainAddress)
          {
            string sNewParentKey = contact1.m_key.ToString();
            strAdrKey = this.CopyAddress(sourceKey, sNewParentKey, 0, false);
          }
          AddressAccess addressAccess = new AddressAccess(this.m_pMaHost, this.m_sLoginString);
          addressAccess.m_oObjectCulture = this.m_oObjectCulture;
          string mkey3 = MxSearchString.MakeKEY(sourceKey);
          AddressList addressList = addressAccess.ReadList(mkey3, 0);
          if (addressList.Count > 0)
          {
            string str1 = addressList[0].m_key.ToString();
            // contact2 is the source contact, so this is its current address. When that address is
            // not first in the source list, its index is looked up and passed to CopyAddress, replacing
            // any key set by the useMainAddress step.
            string str2 = contact2.CurrentAddress.m_key.ToString();
            if (str1 != str2)
            {
              for (int index = 0; index < addressList.Count; ++index)
              {
                if (addressList[index].m_key.ToString() == str2)
                {
                  string sNewParentKey = contact1.m_key.ToString();
                  strAdrKey = this.CopyAddress(sourceKey, sNewParentKey, index, false);
                  break;
                }
              }
            }
          }
          // Runs after the address copy so that strAdrKey is applied. It stays empty when neither
          // address step produced a key.
          this.Update((AbEntry) contact1, strAdrKey);
          if (prefixNotes)
            this.CopyNote(sourceKey, contact1.m_key.ToString(), prefixText, false);
          else
            this.CopyNote(sourceKey, contact1.m_key.ToString(), "", false);
          this.CopyCustomChildren(sourceKey, contact1.m_key.ToString(), false);
          if (maintainAssociation)
          {
            this.CopyContactLinks(sourceKey, contact1.m_key.ToString());
            this.CopyContactOpportunity(sourceKey, contact1.m_key.ToString());
            this.CopyContactOppLink(sourceKey, contact1.m_key.ToString());
            this.CopyContactOppLinkAddress(sourceKey, contact1.m_key.ToString(), true);
          }
          else
          {
            // An empty key is passed instead of the new contact's key when the association is not
            // kept.
            this.CopyContactLinks(sourceKey, "");
            this.CopyContactOpportunity(sourceKey, "");
            this.CopyContactOppLink(sourceKey, "");
            this.CopyContactOppLinkAddress(sourceKey, "", true);
          }
          if (updateRelatedEntries)
            this.CopyRelatedEntries(sourceKey, contact1.m_key.ToString(), true);
          else
            this.CopyRelatedEntries(sourceKey, "", true);
          if (updateFavoriteLists)
            this.CopyFavoriteListEntries(sourceKey, contact1.m_key.ToString(), true);
          else
            this.CopyFavoriteListEntries(sourceKey, "", true);
          if (updateCampaigns)
            this.CopyCampaignMembers(sourceKey, contact1.m_key.ToString(), true);
          else
            this.CopyCampaignMembers(sourceKey, "", true);
          // The source is deleted last, after everything else has been copied or moved off it.
          if (deleteSourceEntry)
            this.Delete(sourceKey);
          return contact1.m_key.ToString();
        }

        /// <summary>
        /// Unlike CopyUdfFields, an existing target field is always overwritten with the source
        /// value.
        /// </summary>
        internal void CopyUdfValues(string sourceKey, string targetKey, string fieldType, bool includeAll, bool deleteSource)
        {
          UdfAccess udfAccess = new UdfAccess(this.m_pMaHost, this.m_sLoginString);
          udfAccess.m_oObjectCulture = this.m_oObjectCulture;
          DetailFieldAccess detailFieldAccess = new DetailFieldAccess(this.m_pMaHost, this.m_sLoginString);
          detailFieldAccess.m_oObjectCulture = this.m_oObjectCulture;
          new UdfDefinitionList();
          new UdfDefinition();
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
              continue;
            }
          }
        }

        /// <summary>
        /// Re-points existing appointments in place rather than copying them. Only the first
        /// occurrence of oldKey in each entry-key list is replaced.
        /// </summary>
        internal void ReplaceAppointmentEntryKey(string oldKey, string newKey)
        {
          AppointmentAccess appointmentAccess = new AppointmentAccess(this.m_pMaHost, this.m_sLoginString);
          appointmentAccess.m_oObjectCulture = this.m_oObjectCulture;
          string str1 = "";
          AppointmentList appointmentList1 = appointmentAccess.ReadListSpecial(str1, str1, oldKey, str1, str1, false, 0);
          new Appointment();
          IEnumerator enumerator = appointmentList1.GetEnumerator();
          while (enumerator.MoveNext())
          {
            try
            {
              Appointment current = enumerator.Current as Appointment;
              string str2 = "";
              AppointmentList appointmentList2 = appointmentAccess.ReadListSpecial(current.Key, str2, str2, str2, str2, false, 0);
              if (appointmentList2.Count > 0)
              {
                Appointment appointment = appointmentList2[0];
                if (appointment.m_pAbEntryKeys.Contains(oldKey))
                {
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
        /// Moves every task of the source to the new parent, with no RelatedTo filter. A task that
        /// fails to update keeps its old parent, and no error is raised.
        /// </summary>
        internal void UpdateTaskParentKeys(string sourceKey, string newParentKey, string clientId, int contactNumber)
        {
          TaskAccess taskAccess = new TaskAccess(this.m_pMaHost, this.m_sLoginString);
          taskAccess.m_oObjectCulture = this.m_oObjectCulture;
          string mkey = MxSearchString.MakeKEY(sourceKey);
          TaskList taskList = taskAccess.ReadList(mkey, 0);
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
              taskAccess.Update(current);
            }
            catch (Exception)
            {
            }
          }
        }
    }
}
