/*
 * Saves an opportunity's strategy, meaning its roles, success factors, steps, activities and
 * standings, through COM objects created by the host. For standings and activities, what the store
 * holds is compared with what the strategy holds, which yields id lists to delete, insert and
 * update; a nonzero deleteAll skips the comparison and queues everything for insert. Link records
 * for roles, success factors, steps and activities are reconciled in that order on one shared
 * StrategyLink object, and UpdateStrategyOpp runs after them. Other helpers write per-opportunity
 * standings, contacts, milestones and steps, and update the opportunity record from the earliest
 * step date, status, probability and cost. COM errors in the standing, activity and opportunity
 * updates are rethrown as MxMaAccessComException.
 */
namespace Valraria.Data
{
	using System;
	using System.Collections;
	using System.Resources;

	public partial class OpportunityAccess : MxAbAccessFiscal
	{
		/// <summary>
		/// Type_Id values for strategy link records; each Update*Links method selects and adds
		/// links of its own type only.
		/// </summary>
		private const int LinkTypeActivity = 1;
		private const int LinkTypeStep = 2;
		private const int LinkTypeSuccessFactor = 3;
		private const int LinkTypeRole = 4;
		/// <summary>
		/// Event code after a failed Select that means no record matched. Callers treat it as an
		/// empty result and raise any other code as a read error.
		/// </summary>
		private const int RecordNotFound = 2007;

		#region private helpers

		/// <summary>
		/// Brings the stored standings of a strategy's roles and success factors in line with the
		/// strategy. Ids in roleAndDriverStandingIds are deleted in one batch, ids in
		/// driverStandingIds and roleStandingIds are inserted, and ids in changedStandingIds are
		/// updated, each looked up again through strategy.GetStandingById. With deleteAll nonzero,
		/// every standing is queued for insert and none for delete or update.
		/// </summary>
		private void UpdateStrategyStandings(OpportunityStrategy strategy, int deleteAll)
		{
			ArrayList roleStandingIds = new ArrayList();
			ArrayList driverStandingIds = new ArrayList();
			ArrayList changedStandingIds = new ArrayList();
			ArrayList roleAndDriverStandingIds = new ArrayList();
			try
			{
				// RolesAnd DriversStandings

				BridaTix.IOMSObject oms = m_pMaHost.CreateObject("MaConfig.OmsObject", m_sLoginString) as BridaTix.IOMSObject;

				driverStandingIds = new ArrayList();
				roleStandingIds = new ArrayList();
				changedStandingIds = new ArrayList();
				roleAndDriverStandingIds = new ArrayList();
				if (deleteAll != 0)
				{
					// Role standings go into driverStandingIds and are inserted below with type 7;
					// success-factor standings go into roleStandingIds and get type 6.
					foreach (OpportunityRole role in strategy.Roles)
					{
						foreach (OpportunityStanding standing in role.Standings)
						{
							driverStandingIds.Add(standing.OpportunityStandingId.ToString());
						}
					}

					foreach (OpportunitySuccessFactor driver in strategy.SuccessFactors)
					{
						foreach (OpportunityStanding standing in driver.Standings)
						{
							roleStandingIds.Add(standing.OpportunityStandingId.ToString());
						}
					}
				}
				else
				{
					OpportunityStandingList dbNewRoleStandings = new OpportunityStandingList();
					OpportunityStandingList newRoleStandings = new OpportunityStandingList();

					OpportunityStandingList dbNewDriverStandings = new OpportunityStandingList();
					OpportunityStandingList newDriverStandings = new OpportunityStandingList();

					// Stored roles and success factors are read fresh by strategy key so that
					// their standings can be set against the in-memory ones.
					OpportunityRoleList dbRoles = ReadOpportunityRoleList(strategy.Key);
					OpportunitySuccessFactorList dbDrivers = ReadOpportunitySuccessFactorList(strategy.Key);

					foreach (OpportunityRole role in dbRoles)
					{
						foreach (OpportunityStanding standing in role.Standings)
						{
							dbNewRoleStandings.Add(standing);
						}
					}

					foreach (OpportunityRole role in strategy.Roles)
					{
						foreach (OpportunityStanding standing in role.Standings)
						{
							newRoleStandings.Add(standing);
						}
					}

					foreach (OpportunitySuccessFactor driver in dbDrivers)
					{
						foreach (OpportunityStanding standing in driver.Standings)
						{
							dbNewDriverStandings.Add(standing);
						}
					}

					foreach (OpportunitySuccessFactor driver in strategy.SuccessFactors)
					{
						foreach (OpportunityStanding standing in driver.Standings)
						{
							newDriverStandings.Add(standing);
						}
					}

					// Judging by how the lists are used below, CompareStandingLists fills the
					// first list with ids to insert, the second with ids to delete and the third
					// with ids to update. Both calls share the delete and update lists, so role
					// and success-factor ids end up in one batch.
					CompareStandingLists(dbNewRoleStandings, newRoleStandings, ref driverStandingIds, ref roleAndDriverStandingIds, ref changedStandingIds);


					CompareStandingLists(dbNewDriverStandings, newDriverStandings, ref roleStandingIds, ref roleAndDriverStandingIds, ref changedStandingIds);
				}


				// Ids are joined into a comma list: ids 12 and 15 give ",12,15", which TrimStart
				// turns into "12,15". An empty list gives an empty string, and DeleteStrategyItems
				// then does nothing.
				string toDelete = "";
				foreach (object id in roleAndDriverStandingIds)
				{
					toDelete += "," + id.ToString();
				}
				toDelete = toDelete.TrimStart(",".ToCharArray());

				DeleteStrategyItems(oms, toDelete, "MPNote1,MaInvisible9,OppStrucStandDriver");


				foreach (object id in driverStandingIds)
				{
					// The lists hold ids as strings, so each id is parsed back to an int before
					// the lookup.
					int success_factor_id = int.Parse(id.ToString());
					OpportunityStanding standing = strategy.GetStandingById(success_factor_id);

					// A standing that GetStandingById cannot find reaches InsertStanding as null.
					InsertStanding(ref standing, oms, 7);
				}
				foreach (object id in roleStandingIds)
				{
					int role_id = int.Parse(id.ToString());
					OpportunityStanding standing = strategy.GetStandingById(role_id);

					InsertStanding(ref standing, oms, 6);
				}

				foreach (object id in changedStandingIds)
				{
					int both_id = int.Parse(id.ToString());
					OpportunityStanding standing = strategy.GetStandingById(both_id);

					UpdateStanding(ref standing, oms);
				}
				// The COM object is created per call and released here once all deletes, inserts
				// and updates are done.
				oms.Clear();
				MxAccess.ReleaseComObject(oms);
			}
			catch (System.Runtime.InteropServices.COMException comEx)
			{
				// COM errors are wrapped together with their full text; other exception types pass
				// through unchanged.
				throw new MxMaAccessComException(comEx.ToString());
			}
		}
		/// <summary>
		/// Writes one existing activity back. It is looked up by its id and must exist. The record
		/// is stored and reloaded only when WriteTo reports a change through bNewAct. A
		/// null activity is skipped.
		/// </summary>
		private void UpdateActivity(ref OpportunityActivity _activity, BridaTix.IOMSObject omsObject)
		{
			if (_activity != null)
			{
				BridaTix.IOMSObject oms = omsObject;
				oms.Clear();
				// Type 1 with Step_Id set to the activity id selects the activity record;
				// InsertActivity uses the same type.
				oms.Type = 1;
				oms.Step_Id = _activity.OpportunityActivityId.m_iValue;

				if (oms.Select(1))
				{
					bool bNewAct = false;
					// Passing false to WriteTo writes in update mode; a false return means the
					// properties could not be written.
					if (_activity.WriteTo(omsObject, false, ref bNewAct))
					{
						if (bNewAct)
						{
							if (false == oms.Update())
								throw new MxMaAccessUpdateException(oms.GetLastEventDesc());
							// Reading back refreshes the activity with what the store holds after
							// Update.
							_activity.ReadFrom(oms);
						}
					}
					else
						throw new MxSaveObjectPropsException();
					oms.EndSelect();
				}
				else
					throw new MxFindObjectException();
				oms.Clear();
			}
		}
		/// <summary>
		/// Follows the same delete, insert and update pattern as UpdateStrategyStandings, for the
		/// activities of all steps. Ids of activities removed from the strategy are deleted under
		/// the DecideStepId type. New activities are inserted and changed ones updated, and both
		/// are looked up through strategy.GetActivityById.
		/// </summary>
		private void UpdateStrategyActivities(OpportunityStrategy strategy, int deleteAll)
		{
			ArrayList decideStepIds;
			ArrayList actsToRemove = null;
			ArrayList actsToUpdate;
			try
			{
				BridaTix.IOMSObject oms = m_pMaHost.CreateObject("MaConfig.OmsObject", m_sLoginString) as BridaTix.IOMSObject;

				decideStepIds = new ArrayList();
				actsToUpdate = new ArrayList();
				actsToRemove = new ArrayList();
				if (deleteAll != 0)
				{
					// With deleteAll set, every activity is inserted. When two activities share an
					// id, each later copy gets a fresh negative id (-1, -2, and so on). For
					// example, two activities with id 5 become 5 and -1, so that GetActivityById
					// below can tell them apart.
					ArrayList stepDupIdList = new ArrayList();
					int newParamId = -1;
					foreach (OpportunityStep step in strategy.Steps)
					{
						foreach (OpportunityActivity act in step.Activities)
						{
							if (stepDupIdList.Contains(act.OpportunityActivityId.ToString()))
							{
								act.OpportunityActivityId.m_iValue = newParamId;
								newParamId--;
							}
							stepDupIdList.Add(act.OpportunityActivityId.ToString());
						}
					}
					// This second pass runs after renumbering, so the insert list gets the new
					// negative ids and each duplicate is inserted as a record of its own.
					foreach (OpportunityStep step in strategy.Steps)
					{
						foreach (OpportunityActivity act in step.Activities)
						{
							decideStepIds.Add(act.OpportunityActivityId.ToString());
						}
					}
				}
				else
				{
					OpportunityActivityList haveActs = new OpportunityActivityList();
					OpportunityActivityList newActs = new OpportunityActivityList();

					// Stored steps are read by strategy key so that their activities can be
					// compared with the in-memory ones.
					OpportunityStepList dbSteps = ReadOpportunityStepList(strategy.Key);

					foreach (OpportunityStep step in dbSteps)
					{
						foreach (OpportunityActivity act in step.Activities)
						{
							haveActs.Add(act);
						}
					}

					foreach (OpportunityStep step in strategy.Steps)
					{
						foreach (OpportunityActivity act in step.Activities)
						{
							newActs.Add(act);
						}
					}

					// Judging by the use below, the first list holds ids to insert, the second ids
					// to delete and the third ids to update.
					CompareActivityLists(haveActs, newActs, ref decideStepIds, ref actsToRemove, ref actsToUpdate);
				}

				string toDelete = "";
				foreach (object id in actsToRemove)
				{
					toDelete += "," + id.ToString();
				}
				toDelete = toDelete.TrimStart(",".ToCharArray());

				// Deletes run before inserts and updates, all on the one OMS object.
				DeleteStrategyItems(oms, toDelete, "DecideStepId");


				foreach (object id in decideStepIds)
				{
					int act_id = int.Parse(id.ToString());
					OpportunityActivity act = strategy.GetActivityById(act_id);

					InsertActivity(ref act, oms);
				}
				foreach (object id in actsToUpdate)
				{
					int act_id = int.Parse(id.ToString());
					OpportunityActivity act = strategy.GetActivityById(act_id);

					UpdateActivity(ref act, oms);
				}
				oms.Clear();
				MxAccess.ReleaseComObject(oms);
			}
			catch (System.Runtime.InteropServices.COMException comEx)
			{
				throw new MxMaAccessComException(comEx.ToString());
			}
		}
		/// <summary>
		/// All four link helpers share one StrategyLink COM object and clear it when they finish,
		/// so no filter carries over from one helper to the next.
		/// </summary>
		private void UpdateStrategyLinks(OpportunityStrategy strategy, int deleteAll)
		{
			BridaTix.IStrategyLink strategyLink = m_pMaHost.CreateObject("MaConfig.StrategyLink", m_sLoginString) as BridaTix.IStrategyLink;
			UpdateRoleLinks(strategyLink, strategy, deleteAll);
			UpdateSuccessFactorLinks(strategyLink, strategy, deleteAll);
			UpdateStepLinks(strategyLink, strategy, deleteAll);
			UpdateActivityLinks(strategyLink, strategy, deleteAll);
			UpdateStrategyOpp(strategyLink, strategy, deleteAll);
			strategyLink.Clear();
			MxAccess.ReleaseComObject(strategyLink);
		}
		/// <summary>
		/// Writes the strategy's per-opportunity data. First comes the strategy row, then for each
		/// role its selected standing and contacts, for each step its milestone and every activity,
		/// and for each success factor its selected standing. The role pass must come before the
		/// step pass, because it fills entryIdHash, which maps each contact key to the relation id
		/// from UpdateContact; activities use that map to find their contact's relation.
		/// </summary>
		private void SaveOpportunityStrategyData(Opportunity opp, OpportunityStrategy strategy, int deleteAll)
		{
			double dActCost;
			OpportunityActivity activity;
			OpportunityStep step;
			OpportunityRole role;
			AbEntry entry;
			Hashtable entryIdHash;
			OpportunitySuccessFactor driver;
			int relationId = 0;

			UpdateDBStrategy(opp.OpportunityId.m_sValue, strategy);

			entryIdHash = new Hashtable();
			foreach (OpportunityRole r in strategy.Roles)
			{
				role = r;

				// The selected standing key is parsed only when it is for an OppStrucStanding;
				// otherwise standingId stays 0 and is written as 0.
				int standingId = 0;
				string sRoleQualStandId = role.GetSelectedStanding();
				if (0 < sRoleQualStandId.Length)
				{
					MxKey standKey = new MxKey(sRoleQualStandId);
					if (standKey.IsForObject("OppStrucStanding"))
						standingId = int.Parse(standKey.Value);
				}

				UpdateLinkStepStanding(opp.OpportunityId.m_sValue,
					role.OpportunityRoleId.m_iValue,
					standingId,
					role.GetSelectedScore());

				foreach (AbEntry e in role.Contacts)
				{
					entry = e;
					// ContactDescriptions is keyed by the AbEntry key form of the entry's key, and
					// the value found there is used as the contact name.
					string contName = role.ContactDescriptions[AbEntry.ToAbEntryKey(entry.m_key.ToString())].ToString();

					int selContNumId = entry.ContactNumber.m_iValue;
					string selClientId = entry.ClientId.m_sValue;

					int roleId = role.OpportunityRoleId.m_iValue;
					string oppId = opp.OpportunityId.m_sValue;

					// relationId is passed by ref and afterwards holds the relation id that
					// UpdateContact set for this contact.
					UpdateContact( oppId,
						roleId,
						selClientId,
						selContNumId,
						contName,
						ref relationId);

					// Only the first relation id per contact key is kept, so a contact listed
					// under two roles maps to the relation made for the first role.
					if (!entryIdHash.ContainsKey(entry.m_key.ToString()))
						entryIdHash.Add(entry.m_key.ToString(), relationId);
				}
			}
			foreach (OpportunityStep s in strategy.Steps)
			{
				step = s;
				// Status and end date are derived from the step through these helpers before the
				// milestone is written.
				int status = RateStepProgress(ref step);
				string endDate = GetStepEndDate(ref step);

				double dStepCost = step.Cost.m_dValue;
				int iDuration = step.DurationSeconds.m_iValue;
				int iStepId = step.OpportunityStepId.m_iValue;
				string oppId = opp.OpportunityId.m_sValue;

				UpdateMilestone(oppId,
					iStepId,
					status,
					iDuration,
					dStepCost,
					step.StartDate.DateValue,
					endDate);

				foreach (OpportunityActivity act in step.Activities)
				{
					activity = act;
					int iIconType = 3677;
					int iRoleId = 0;
					if (0 < activity.RoleKey.m_sValue.Length)
					{
						MxKey key = new MxKey(activity.RoleKey.m_sValue);
						if (key.IsForObject("DecideRoleId"))
						{
							// A role key whose value does not parse as an int leaves iRoleId at 0
							// instead of stopping the save.
							try
							{
								iRoleId = int.Parse(key.Value);
							}
							catch (Exception)
							{
							}
						}
					}
					int iContactId = 0;
					// Hashtable returns null for a missing key, so an activity whose parent
					// contact is not among the role contacts gets contact id 0.
					if (entryIdHash[activity.ActivityTask.ParentContactKey.m_sValue] != null)
						iContactId = (int)entryIdHash[activity.ActivityTask.ParentContactKey.m_sValue];

					string actDate = activity.ActivityTask.DateTime.DateValue;
					dActCost = activity.Cost.m_dValue;
					int actId = activity.OpportunityActivityId.m_iValue;

					UpdateOppStep(opp.OpportunityId.m_sValue,
						iStepId,
						actId,
						iIconType,
						activity.EffortSeconds.m_iValue,
						dActCost,
						actDate,
						activity.IconType.m_iValue,
						activity.Alarm.m_iValue,
						activity.LeadMinutes.m_iValue,
						0,
						iRoleId,
						activity.Priority.m_sValue,
						iContactId,
						0,
						0,
						activity.Description.m_sValue);
				}
			}
			foreach (OpportunitySuccessFactor d in strategy.SuccessFactors)
			{
				driver = d;

				// This is the same key check as for roles: only an OppStrucStanding key yields a
				// nonzero standing id.
				int standingId = 0;
				string sDriverStandId = driver.GetSelectedStanding();
				if (0 < sDriverStandId.Length)
				{
					MxKey key = new MxKey(sDriverStandId);
					if (key.IsForObject("OppStrucStanding"))
						standingId = int.Parse(key.Value);
				}

				// Insert success_factor data
				UpdateLinkFactorStanding(opp.OpportunityId.m_sValue,
					driver.OpportunitySuccessFactorId.m_iValue,
					standingId,
					driver.GetSelectedStandingScore());
			}
		}
		/// <summary>
		/// Updates the opportunity record from the strategy: strategy id, dynamic flag, status,
		/// probability of close, start date and cost. The record is written only when a field
		/// differs. After the write, the opportunity is reloaded, its permissions are applied again
		/// and a note is logged. The method uses the shared m_opportunity and m_oppSearcher objects
		/// and clears each one before use.
		/// </summary>
		private void UpdateOpportunityFromStrategy(Opportunity opp, OpportunityStrategy strategy, int deleteAll)
		{
			string dateCriterion = DateTime.MaxValue.ToString("M-d-yyyy");
			// The far-future date marks that no step has been seen yet, and the loop keeps the
			// earliest step start date.
			DateTime oldestDate = DateTime.Parse("12/31/2500");
			try
			{
				System.Resources.ResourceManager rm = new System.Resources.ResourceManager("Valraria.Data.OppModule", this.GetType().Assembly);

				opp.m_sChangedFieldsNote = String.Empty;
				foreach (OpportunityStep step in strategy.Steps)
				{
					DateTime stepDate = DateTime.Parse(step.StartDate.DateValue);
					if (stepDate.Ticks < oldestDate.Ticks)
						oldestDate = stepDate;
				}
				// If the year is still 2500, no step had an earlier start, as when there are no
				// steps, so the current date is used instead.
				if (oldestDate.Year == 2500)
					oldestDate = System.DateTime.Now;
				// The date is kept in month-day-year form without leading zeros. The date-only
				// comparison below avoids a write when only the time part would differ.
				dateCriterion = oldestDate.ToString("M-d-yyyy");
				m_opportunity.Clear();

				opp.ReconstructMainKey(ref m_opportunity);
				if (m_opportunity.Select(1))
				{
					bool bModified = false;
					if (m_opportunity.Strategy_Id != strategy.OpportunityStrategyId.m_iValue)
					{
						m_opportunity.Strategy_Id = strategy.OpportunityStrategyId.m_iValue;
						bModified = true;
					}
					if (m_opportunity.Dynamic_Strat != 1)
					{
						m_opportunity.Dynamic_Strat = 1;
						bModified = true;
					}
					// Status 0 or 1 is raised to 2; any other status is left as it is.
					if (0 == m_opportunity.Status || 1 == m_opportunity.Status)
					{
						m_opportunity.Status = 2;
						bModified = true;
					}
					if (m_opportunity.Probability_Closing != strategy.DisplayProbabilityOfClose.m_iValue)
					{
						m_opportunity.Probability_Closing = strategy.DisplayProbabilityOfClose.m_iValue;
						bModified = true;
					}

					DateTime dateCritDate = System.Convert.ToDateTime(dateCriterion).Date;
					DateTime oppDate = System.Convert.ToDateTime(m_opportunity.Start_Date).Date;
					if (oppDate != dateCritDate)
					{
						m_opportunity.Start_Date = dateCriterion;
						bModified = true;
					}
					// UpdateBuffer gets the new and the stored cost as strings, and the cost is
					// read from opp again afterwards, so whatever opp.Cost holds after that call
					// is the value written.
					if (m_opportunity.Cost != opp.Cost.m_dValue)
					{
						double val = opp.Cost.m_dValue;
						opp.UpdateBuffer(rm, opp.Cost, System.Convert.ToString(val), System.Convert.ToString(m_opportunity.Cost), this);
						val = opp.Cost.m_dValue;
						m_opportunity.Cost = val;
						bModified = true;
					}
					else
					{
						// The method returns early only when the cost is equal and no earlier
						// field changed; the user fields below never force a write on their own.
						if (false == bModified)
						{
							return;
						}
					}
					string user = this.GetLoggedInUserId();
					// Updated_By_Id is set to the logged-in user on every write, and Owner_Id only
					// when it is empty. With no logged-in user, both stay as stored.
					if (0 < user.Length)
					{
						if (0 != m_opportunity.Updated_By_Id.CompareTo(user))
							m_opportunity.Updated_By_Id = user;
						if (0 == m_opportunity.Owner_Id.Length)
							m_opportunity.Owner_Id = user;
					}

					if (false == m_opportunity.Update())
						throw new MxMaAccessUpdateException(m_opportunity.GetLastEventDesc());

					// The opportunity is re-read after the update so the in-memory object matches
					// the database before its changed-fields note (the cost change) is logged.
					m_oppSearcher.Clear();
					m_oppSearcher.Opp_Id = m_opportunity.Opp_Id;

					if (m_oppSearcher.Select(1))
					{
						opp.GetOpportunity(m_oppSearcher);
						ApplyPermissions(ref opp);
						m_oppSearcher.EndSelect();
						m_oppSearcher.Clear();
						LogOpportunityNote(opp, 1);
					}
					else
						throw new MxFindObjectException();
				}
				else
					throw new MxFindObjectException();
			}
			catch (System.Runtime.InteropServices.COMException comEx)
			{
				throw new MxMaAccessComException(comEx.ToString());
			}
		}
		/// <summary>
		/// Inserts one standing with the given type and reloads it, so it picks up the values
		/// assigned on insert. When the write returns false, nothing is inserted and no error
		/// is raised.
		/// </summary>
		private void InsertStanding(ref OpportunityStanding standing, BridaTix.IOMSObject omsRole, int iType)
		{
			BridaTix.IOMSObject oms = omsRole;
			oms.Clear();

			bool bModified = false;
			if (standing.WriteToOMSObject(omsRole, true, ref bModified))
			{
				// Type is set after WriteToOMSObject, so the iType passed in wins over anything
				// the write set; UpdateStrategyStandings passes 7 and 6.
				omsRole.Type = iType;
				if (false == omsRole.Insert())
					throw new MxMaAccessInsertException(omsRole.GetLastEventDesc());

				standing.ReadFromOMSObject(omsRole);
			}
		}
		/// <summary>
		/// Inserts one activity as a type 1 record and reloads it so that it picks up values set on
		/// insert. Passing true to WriteTo writes in insert mode, and a false return skips the
		/// insert without raising an error.
		/// </summary>
		private void InsertActivity(ref OpportunityActivity _activity, BridaTix.IOMSObject omsObject)
		{
			BridaTix.IOMSObject oms = omsObject;
			oms.Clear();

			bool bModified = false;
			if (_activity.WriteTo(omsObject, true, ref bModified))
			{
				omsObject.Type = 1;
				if (false == omsObject.Insert())
					throw new MxMaAccessInsertException(omsObject.GetLastEventDesc());

				_activity.ReadFrom(omsObject);
			}
		}
		/// <summary>
		/// Deletes every record matched by the sType mode and the comma list of ids in sDeleteIds.
		/// An empty id list or an empty type makes the call a no-op, which is how empty delete
		/// lists are skipped.
		/// </summary>
		private void DeleteStrategyItems(BridaTix.IOMSObject omsRole, string sDeleteIds, string sType)
		{
			if (0 < sDeleteIds.Length && 0 < sType.Length)
			{
				BridaTix.IOMSObject oms = omsRole;
				oms.Clear();
				oms.Rec_Type = 0;
				oms.Dynamic_Strat = 1;
				oms.SetEnumValue(BridaTix.MaMaxField.MAX_FIELD_MODE, sType);
				oms.SetEnumValue("MaInvisible9", sDeleteIds);

				// Select(0) opens a result set, and the do-while deletes the current record and
				// moves on until GetNext reports no more. A Select that finds nothing
				// (RecordNotFound) is not an error.
				if (oms.Select(0))
				{
					do
					{
						oms.Delete();
					}
					while (oms.GetNext());

					oms.EndSelect();
				}
				else if (RecordNotFound != oms.GetLastEventCode())
				{
					throw new MxMaAccessReadException(oms.GetLastEventDesc());
				}

				omsRole.Clear();
			}
		}
		/// <summary>
		/// Reconciles role links (type 4). Unless deleteAll is set, each stored link whose role is
		/// gone is deleted, and a kept link gets Chron_Order set to the role's weight when the two
		/// differ, with its role id noted. Every role not noted then gets a new link through
		/// UpdateStrategyOppRSL. With deleteAll set, no stored links are read, so every role takes
		/// that path.
		/// </summary>
		private void UpdateRoleLinks(BridaTix.IStrategyLink strategyLink, OpportunityStrategy strategy, int deleteAll)
		{
			ArrayList roleTODList = new ArrayList();

			if (0 == deleteAll)
			{
				BridaTix.IStrategyLink oms = strategyLink;
				oms.Clear();
				strategyLink.Dynamic_Strat = 1;
				strategyLink.Type_Id = LinkTypeRole;
				strategyLink.Strategy_Id = strategy.OpportunityStrategyId.m_iValue;

				if (strategyLink.Select(0))
				{
					do
					{
						// Step_Role_Id holds the id of the linked item, in this case a role id.
						OpportunityRole role = OpportunityRole.GetOpportunityRoleById(strategy.Roles, strategyLink.Step_Role_Id);
						if (role == null)
							strategyLink.Delete();
						else
						{
							if (strategyLink.Chron_Order != role.Weight.m_iValue)
							{
								strategyLink.Chron_Order = role.Weight.m_iValue;
								strategyLink.Update();
							}
							roleTODList.Add(role.OpportunityRoleId.ToString());
						}
					}
					while (strategyLink.GetNext());

					strategyLink.EndSelect();
				}
				else if (RecordNotFound != strategyLink.GetLastEventCode())
					throw new MxMaAccessReadException(strategyLink.GetLastEventDesc());
			}

			foreach (OpportunityRole role in strategy.Roles)
			{
				if (roleTODList.Contains(role.OpportunityRoleId.ToString()))
					continue;
				UpdateStrategyOppRSL(strategyLink, strategy.OpportunityStrategyId.m_iValue, role.OpportunityRoleId.m_iValue, LinkTypeRole, role.Weight.m_iValue);
			}
			strategyLink.Clear();
		}
		/// <summary>
		/// Reconciles success-factor links (type 3) the same way as UpdateRoleLinks, using each
		/// factor's weight as the stored order.
		/// </summary>
		private void UpdateSuccessFactorLinks(BridaTix.IStrategyLink strategyLink, OpportunityStrategy strategy, int deleteAll)
		{
			ArrayList successFactorTODList = new ArrayList();

			if (0 == deleteAll)
			{
				BridaTix.IStrategyLink oms = strategyLink;
				oms.Clear();
				strategyLink.Dynamic_Strat = 1;
				strategyLink.Type_Id = LinkTypeSuccessFactor;
				strategyLink.Strategy_Id = strategy.OpportunityStrategyId.m_iValue;

				if (strategyLink.Select(0))
				{
					do
					{
						OpportunitySuccessFactor successFactor = OpportunitySuccessFactor.GetOpportunitySuccessFactorById(strategy.SuccessFactors, strategyLink.Step_Role_Id);
						if (successFactor == null)
							strategyLink.Delete();
						else
						{
							if (strategyLink.Chron_Order != successFactor.Weight.m_iValue)
							{
								strategyLink.Chron_Order = successFactor.Weight.m_iValue;
								strategyLink.Update();
							}
							successFactorTODList.Add(successFactor.OpportunitySuccessFactorId.ToString());
						}
					}
					while (strategyLink.GetNext());

					strategyLink.EndSelect();
				}
				else if (RecordNotFound != strategyLink.GetLastEventCode())
				{
					throw new MxMaAccessReadException(strategyLink.GetLastEventDesc());
				}
			}
			foreach (OpportunitySuccessFactor successFactor in strategy.SuccessFactors)
			{
				if (successFactorTODList.Contains(successFactor.OpportunitySuccessFactorId.ToString()))
					continue;
				UpdateStrategyOppRSL(strategyLink, strategy.OpportunityStrategyId.m_iValue, successFactor.OpportunitySuccessFactorId.m_iValue, LinkTypeSuccessFactor, successFactor.Weight.m_iValue);
			}
			strategyLink.Clear();
		}
		/// <summary>
		/// Reconciles step links (type 2) in the same way, except that the stored order is the
		/// step's Order instead of a weight.
		/// </summary>
		private void UpdateStepLinks(BridaTix.IStrategyLink strategyLink, OpportunityStrategy strategy, int deleteAll)
		{
			ArrayList stepTODList = new ArrayList();

			if (0 == deleteAll)
			{
				BridaTix.IStrategyLink oms = strategyLink;
				oms.Clear();
				strategyLink.Dynamic_Strat = 1;
				strategyLink.Type_Id = LinkTypeStep;
				strategyLink.Strategy_Id = strategy.OpportunityStrategyId.m_iValue;

				if (strategyLink.Select(0))
				{
					do
					{
						OpportunityStep step = OpportunityStep.GetStep(strategy.Steps, strategyLink.Step_Role_Id);
						if (step == null)
							strategyLink.Delete();
						else
						{
							if (strategyLink.Chron_Order != step.Order.m_iValue)
							{
								strategyLink.Chron_Order = step.Order.m_iValue;
								strategyLink.Update();
							}
							stepTODList.Add(step.OpportunityStepId.ToString());
						}
					}
					while (strategyLink.GetNext());

					strategyLink.EndSelect();
				}
				else if (RecordNotFound != strategyLink.GetLastEventCode())
				{
					throw new MxMaAccessReadException(strategyLink.GetLastEventDesc());
				}
			}

			foreach (OpportunityStep step in strategy.Steps)
			{
				if (stepTODList.Contains(step.OpportunityStepId.ToString()))
					continue;
				UpdateStrategyOppRSL(strategyLink, strategy.OpportunityStrategyId.m_iValue, step.OpportunityStepId.m_iValue, LinkTypeStep, step.Order.m_iValue);
			}
			strategyLink.Clear();
		}
		/// <summary>
		/// Reconciles activity links (type 1). Stored links are selected by the strategy's step ids
		/// instead of by strategy id, and only when deleteAll is 0 and there is at least one step.
		/// Links whose activity is gone are deleted, and there is no order to update. Each activity
		/// not already linked is then added with its step id as the first argument and an order of
		/// 0.
		/// </summary>
		private void UpdateActivityLinks(BridaTix.IStrategyLink strategyLink, OpportunityStrategy strategy, int deleteAll)
		{
			string inClause;
			ArrayList haveActivities = new ArrayList();

			if (0 == deleteAll && 0 < strategy.Steps.Count)
			{
				// Step ids 4 and 9 give ",4,9", which is trimmed to "4,9" and goes into the
				// in-list filter.
				inClause = "";
				foreach (OpportunityStep step in strategy.Steps)
				{
					inClause += "," + step.OpportunityStepId.ToString();
				}
				inClause = inClause.TrimStart(",".ToCharArray());

				strategyLink.Clear();
				strategyLink.Dynamic_Strat = 1;
				strategyLink.Type_Id = LinkTypeActivity;
				strategyLink.SetEnumValue(BridaTix.MaMaxField.MAX_FIELD_OUT_IN_LIST, inClause);

				if (strategyLink.Select(0))
				{
					do
					{
						OpportunityActivity activity = strategy.GetActivityById(strategyLink.Step_Role_Id);
						if (activity == null)
							strategyLink.Delete();
						else
							haveActivities.Add(activity.OpportunityActivityId.ToString());
					}
					while (strategyLink.GetNext());

					strategyLink.EndSelect();
				}
				else if (RecordNotFound != strategyLink.GetLastEventCode())
				{
					throw new MxMaAccessReadException(strategyLink.GetLastEventDesc());
				}
			}

			foreach (OpportunityStep step in strategy.Steps)
			{
				foreach (OpportunityActivity activity in step.Activities)
				{
					if (haveActivities.Contains(activity.OpportunityActivityId.ToString()))
						continue;
					UpdateStrategyOppRSL(strategyLink, step.OpportunityStepId.m_iValue, activity.OpportunityActivityId.m_iValue, LinkTypeActivity, 0);
				}
			}
			strategyLink.Clear();
		}
		#endregion
	}
}
