using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;

namespace Valraria.Data
{
	/// <summary>OpportunityAccess class encapsulates data access to Opportunity Accelerator records.</summary>
	public partial class OpportunityAccess : MxAbAccessFiscal
	{
		#region Private Data

		#region BridaTix and Database References
		private BridaTix.IOpportunity m_opportunity;
		private BridaTix.IOpportunityTbl m_opportunityTable;
		private BridaTix.IOppSearcher m_oppSearcher;
		private BridaTix.IOppLink m_oppLink;
		private BridaTix.IAccount m_account;
		private BridaTix.IPartnerSearcher m_partnerSearcher;
		#endregion

		internal string m_sQuery1;
		internal string m_sQuery2;
		internal string m_sQuery3;
		internal string m_sQuery4;

		// Notification state: the sender's and the monitoring users' addresses (filled once by
		// GetNotificationEmailList), and the status-change subject and previous owner that
		// Update sets for the next NotifyOpportunityChange, which clears them.
		private string m_sNotifyFromAddress;
		private string m_sNotifyToList;
		private string m_sStatusSubject_OppStatusChanged;
		private string m_OldOwnerId;
		// Strategy text added to the next history entry; reset before each LogOpportunityHistory.
		private string m_sStrategyMessage;

		#endregion

		#region Private Methods

		#region BridaTix and Legacy Data Interface Functions

		private void AddFieldsAndDurations(Opportunity opportunity, Dictionary<string, MxFieldList> fieldLists, Dictionary<int, string> durationSources, Dictionary<int, UdfDefinition> durationDefinitions, DateTime today)
		{
			MxFieldList extraFields = null;
			try
			{
				// Extra fields are looked up by opportunity id plus a suffix. Any lookup failure
				// is swallowed and just means no extra fields are added.
				string listKey = m_oppSearcher.Opp_Id + ar.coe(90419);
				if (fieldLists != null && fieldLists.ContainsKey(listKey)) extraFields = fieldLists[listKey];
			}
			catch (Exception) { }
			if (extraFields != null && 0 < extraFields.Count)
			{
				foreach(MxField extraField in extraFields) { opportunity.FieldList.Add(extraField); }
			}
			foreach(int durationId in durationSources.Keys)
			{
				string sourceName = durationSources[durationId];
				MxField sourceField = null;
				// Names carrying the prefix map to the built-in date properties. A prefixed name
				// matching none of the four leaves sourceField null, so no duration is added.
				if (sourceName.StartsWith(ar.coe(29698)))
				{
					if (sourceName == ar.coe(90115)) { sourceField = opportunity.DisplayCloseDate; }
					if (sourceName == ar.coe(90125)) { sourceField = opportunity.StartDate; }
					if (sourceName == ar.coe(90136)) { sourceField = opportunity.CreationDate; }
					if (sourceName == ar.coe(90147)) { sourceField = opportunity.LastModifyDate; }
				}
				else
				{
					sourceField = opportunity.FieldList[sourceName];
				}
				if (sourceField != null && durationDefinitions.ContainsKey(durationId))
				{
					MxDateTime sourceDate = sourceField as MxDateTime;
					UdfDefinition definition = durationDefinitions[durationId];
					if (sourceDate != null)
					{
						// The duration field is added even when the date fails to parse. In that
						// case it keeps today's date but its day count is left unset.
						MxDuration durationField = definition.NewEmptyField(false) as MxDuration;
						durationField.m_Today = today;
						try
						{
							DateTime sourceTime = DateTime.Parse(sourceDate.DateValue, CultureInfo.InvariantCulture);
							// The day count is whole days from the source date to today, rounded
							// toward zero. For example, a source of 10 days and 5 hours ago gives
							// 10, and a future date gives a negative count.
							TimeSpan elapsed = today - sourceTime;
							int days = elapsed.Days;
							durationField.m_iDays = days;
						}
						catch (Exception) { }
						opportunity.FieldList.Add(durationField);
					}
				}
			}
		}

		private void InsertDefaultNotes(string clientId, int contactNumber)
		{
			string defaultEntryKey = DefaultOpportunityEntry.GetDefaultEntryKey(GetLoggedInUserKey());
			DateTime rightNow = GetCurrentDateTime();
			string dateText = rightNow.ToString(MxDateTime.MxDateTimePattern, DateTimeFormatInfo.InvariantInfo);
			NoteAccess noteAccess = new NoteAccess(m_pMaHost, m_sLoginString);
			noteAccess.m_oObjectCulture = m_oObjectCulture;
			try
			{
				Note note;
				// The default notes are read by the logged-in user's default-entry key and
				// reinserted under the given contact with the current time.
				foreach(object item in noteAccess.ReadList(MxSearchString.MakeKEY(defaultEntryKey)))
				{
					try
					{
						note = item as Note;
						note.ClientId.m_sValue = clientId;
						note.ContactNumber.m_iValue = contactNumber;
						note.DateTime.ValueNoCheck = dateText;
						note.EntityType.m_iValue = 2;
						noteAccess.Insert(note);
					}
					catch(Exception) { }
				}
			}
			catch(Exception) { }
		}

		private void ComputeCorporateRevenue(ref Opportunity opportunity)
		{
			// An empty currency key falls back to the corporate currency before conversion, so
			// neither conversion runs with a blank key.
			if (0 == opportunity.RevenueCurrencyKey.ToString().Length)
			{
				string corporateKey = ReadCorporateCurrencyKey();
				opportunity.RevenueCurrencyKey.m_sValue = corporateKey;
			}
			// Only status 3 converts at the close date's rate. All other statuses use the overload
			// without a date.
			if (3 == opportunity.Status.m_iValue)
			{
				double actualRevenue = opportunity.ActualRevenue.m_dValue;
				string actualKey = opportunity.RevenueCurrencyKey.m_sValue;
				// Actual and forecast both use the single revenue currency key.
				double corporateActual = CalculateCorporateCurrencyEquivalent(actualKey, actualRevenue, opportunity.CloseDate.Value);
				opportunity.CorporateActualRevenue.m_dValue = corporateActual;
				double forecastRevenue = opportunity.ForecastRevenue.m_dValue;
				string forecastKey = opportunity.RevenueCurrencyKey.m_sValue;
				double corporateForecast = CalculateCorporateCurrencyEquivalent(forecastKey, forecastRevenue, opportunity.CloseDate.Value);
				opportunity.CorporateForecastRevenue.m_dValue = corporateForecast;
			}
			else
			{
				double actualRevenue = opportunity.ActualRevenue.m_dValue;
				string actualKey = opportunity.RevenueCurrencyKey.m_sValue;
				double corporateActual = CalculateCorporateCurrencyEquivalent(actualKey, actualRevenue);
				opportunity.CorporateActualRevenue.m_dValue = corporateActual;
				double forecastRevenue = opportunity.ForecastRevenue.m_dValue;
				string forecastKey = opportunity.RevenueCurrencyKey.m_sValue;
				double corporateForecast = CalculateCorporateCurrencyEquivalent(forecastKey, forecastRevenue);
				opportunity.CorporateForecastRevenue.m_dValue = corporateForecast;
			}
		}
		#endregion

		private static string JoinValues(SortedList values)
		{
			StringBuilder builder = new StringBuilder();
			foreach(object item in values.Values)
			{
				builder.Append(item.ToString() );
				builder.Append(ar.coe(23065));
			}
			// Trim removes separator characters from both ends, so no trailing separator is left.
			// An empty list gives an empty string, which callers use to skip the select.
			return builder.ToString().Trim(ar.coe(23065).ToCharArray());
		}

		private string JoinItems(ArrayList items)
		{
			StringBuilder builder = new StringBuilder();
			foreach(object item in items )
			{
				builder.Append(item.ToString() );
				builder.Append(ar.coe(23065));
			}
			return builder.ToString().Trim(ar.coe(23065).ToCharArray());
		}

		private void ApplySuccessFactorWeights
(
			ref OpportunitySuccessFactorList successFactors, 
			int strategyId
			)
		{
			Hashtable orders = new Hashtable();
			BridaTix.IStrategyLink strategyLink = m_pMaHost.CreateObject(ar.coe(66494), m_sLoginString) as BridaTix.IStrategyLink;
			strategyLink.Clear();
			strategyLink.Type_Id = 3;
			strategyLink.Strategy_Id = strategyId;
			if (strategyLink.Select(0))
			{
				// Hashtable.Add throws on a duplicate key, so each linked id may appear only once
				// per strategy and link type. The stored value is the chronological order, which
				// becomes the success factor's weight.
				do {	orders.Add(Convert.ToString(strategyLink.Step_Role_Id), Convert.ToString(strategyLink.Chron_Order)); } while (strategyLink.GetNext());
				strategyLink.EndSelect();
			}
			else
			{
				// Event code 2007 from a failed Select is treated as "no rows" and leaves the map
				// empty. Any other code is a read failure and is thrown.
				if (2007 != strategyLink.GetLastEventCode())
				{
					throw(new MxMaAccessReadException(strategyLink.GetLastEventDesc()));
				}
			}
			strategyLink.Clear();
			MxAccess.ReleaseComObject(strategyLink);
			foreach(OpportunitySuccessFactor successFactor in successFactors)
			{
				if (orders.Contains(successFactor.OpportunitySuccessFactorId.ToString()))
				{
					int weight = int.Parse(orders[successFactor.OpportunitySuccessFactorId.ToString()].ToString());
					successFactor.Weight.SetCheckedValue(weight);
				}
				else
				{
					// Success factors with no link for this strategy get weight zero before
					// Reweight runs, so stale weights from an earlier read never survive.
					successFactor.Weight.SetCheckedValue(0);
				}
			}
			// Reweight runs only after every factor has a raw weight, because it works on the
			// whole list.
			OpportunitySuccessFactor.Reweight(ref successFactors);
		}

		private void ApplyRoleWeights
(
			ref OpportunityRoleList roles, 
			int strategyId
			)
		{
			Hashtable orders = new Hashtable();
			BridaTix.IStrategyLink strategyLink = m_pMaHost.CreateObject(ar.coe(66494), m_sLoginString) as BridaTix.IStrategyLink;
			strategyLink.Clear();
			strategyLink.Type_Id = 4;
			strategyLink.Strategy_Id = strategyId;
			if (strategyLink.Select(0))
			{
				// The same pattern as for success factors, with link type 4 for roles. The
				// chronological order becomes the role's weight.
				do {	orders.Add(Convert.ToString(strategyLink.Step_Role_Id), Convert.ToString(strategyLink.Chron_Order)); } while (strategyLink.GetNext());
				strategyLink.EndSelect();
			}
			else
			{
				if (2007 != strategyLink.GetLastEventCode())
				{
					throw(new MxMaAccessReadException(strategyLink.GetLastEventDesc()));
				}
			}
			strategyLink.Clear();
			MxAccess.ReleaseComObject(strategyLink);
			foreach(OpportunityRole role in roles)
			{
				if (orders.Contains(role.OpportunityRoleId.ToString()))
				{
					int weight = int.Parse(orders[role.OpportunityRoleId.ToString()].ToString());
					role.Weight.SetCheckedValue(weight);
				}
				else
				{
					role.Weight.SetCheckedValue(0);
				}
			}
			OpportunityRole.Reweight(ref roles);
		}

		private void ApplyStepOrder
(
			ref OpportunityStepList steps, 
			int strategyId
			)
		{
			Hashtable orders = new Hashtable();
			BridaTix.IStrategyLink strategyLink = m_pMaHost.CreateObject(ar.coe(66494), m_sLoginString) as BridaTix.IStrategyLink;
			strategyLink.Clear();
			strategyLink.Type_Id = 2;
			strategyLink.Strategy_Id = strategyId;
			if (strategyLink.Select(0))
			{
				// Link type 2 holds steps. The chronological order is stored as the step's
				// position, and steps with no link get order zero.
				do {	orders.Add(Convert.ToString(strategyLink.Step_Role_Id), Convert.ToString(strategyLink.Chron_Order)); } while (strategyLink.GetNext());
				strategyLink.EndSelect();
			}
			else
			{
				if (2007 != strategyLink.GetLastEventCode())
				{
					throw(new MxMaAccessReadException(strategyLink.GetLastEventDesc()));
				}
			}
			strategyLink.Clear();
			MxAccess.ReleaseComObject(strategyLink);
			foreach(OpportunityStep step in steps)
			{
				if (orders.Contains(step.OpportunityStepId.ToString()))
				{
					int order = int.Parse(orders[step.OpportunityStepId.ToString()].ToString());
					step.Order.m_iValue = order;
				}
				else
				{
					step.Order.SetCheckedValue(0);
				}
			}
		}

		private void ApplyStepStartDates
(
			ref OpportunityStepList steps, 
			string opportunityKey
			)
		{
			// With no opportunity key the step start dates are left as they were read. The key
			// must name an opportunity, or the method throws.
			if (0 != opportunityKey.Length)
			{
				Hashtable startDates = new Hashtable();
				MxKey key = new MxKey(opportunityKey);
				if (false == key.IsForObject(ar.coe(19326)))
				{
					throw(new MxKeyTypeException(opportunityKey));
				}
				string oppId = key.Value1;
				m_oppLink.Clear();
				m_oppLink.Type = 2;
				m_oppLink.Opp_Id = oppId;
				if (m_oppLink.Select(0))
				{
					do {
						// DateTime.Parse here uses the current culture, and the result is
						// re-emitted in the invariant MxDateTimePattern so every stored start date
						// shares one text form.
						System.DateTime startTime = System.DateTime.Parse(m_oppLink.Start_Date);
						string startText = startTime.ToString(MxDateTime.MxDateTimePattern, DateTimeFormatInfo.InvariantInfo);
						// A step linked twice for the same opportunity would make Hashtable.Add
						// throw.
						startDates.Add(Convert.ToString(m_oppLink.Step_Id), startText);
					} while (m_oppLink.GetNext());
					m_oppLink.EndSelect();
				}
				else
				{
					if (2007 != m_oppLink.GetLastEventCode())
					{
						throw(new MxMaAccessReadException(m_oppLink.GetLastEventDesc()));
					}
				}
				m_oppLink.Clear();
				foreach(OpportunityStep step in steps)
				{
					if (startDates.Contains(step.OpportunityStepId.ToString()))
					{
						string startText = startDates[step.OpportunityStepId.ToString()].ToString();
						step.StartDate.Value = startText;
					}
					else
					{
						// Steps with no recorded start for this opportunity are set to an empty
						// date, so values from the step template do not show through.
						step.StartDate.Value = "";
					}
				}
			}
		}
		private SortedList ReadActivityIds(int strategyId) { return ReadLinkedIds(strategyId, 1); }
		private SortedList ReadStepIds(int strategyId) { return ReadLinkedIds(strategyId, 2); }
		private SortedList ReadSuccessFactorIds(int strategyId) { return ReadLinkedIds(strategyId, 3); }
		private SortedList ReadRoleIds(int strategyId) { return ReadLinkedIds(strategyId, 4); }
		private SortedList ReadSuccessFactorStandingIds(int successFactorId) { return ReadLinkedIds(successFactorId, 6); }
		private SortedList ReadRoleStandingIds(int roleId) { return ReadLinkedIds(roleId, 7); }

		private SortedList ReadLinkedIds
		(
			int strategyId, 
			int typeId
			)
		{
			SortedList linkedIds = new SortedList();
			BridaTix.IStrategyLink strategyLink = m_pMaHost.CreateObject(ar.coe(66494), m_sLoginString) as BridaTix.IStrategyLink;
			strategyLink.Clear();
			strategyLink.Type_Id = typeId;
			strategyLink.Strategy_Id = strategyId;
			// Each link's key is its chronological order padded to eight digits followed by the
			// id, so the SortedList yields ids in strategy order. For example, order 3 and id 17
			// give "0000000317". Two links with the same order and id would make Add throw.
			if (strategyLink.Select(0))
			{
				do {

						uint linkedId = (uint)strategyLink.Step_Role_Id;
						linkedIds.Add(Convert.ToString(strategyLink.Chron_Order).PadLeft(8, '0') +
							Convert.ToString(linkedId),
							Convert.ToString(linkedId));

				} while (strategyLink.GetNext());
				strategyLink.EndSelect();
			}
			else
			{
				if (2007 != strategyLink.GetLastEventCode())
				{
					throw(new MxMaAccessReadException(strategyLink.GetLastEventDesc()));
				}
			}
			strategyLink.Clear();
			MxAccess.ReleaseComObject(strategyLink);
			return linkedIds;
		}
		#endregion

		#region Public Methods
		/// <summary>ReadOpportunitySuccessFactorList reads success factors for a strategy and the estimated success rates for an optional opportunity record.</summary>
		/// <param name="sStrategyKey">MaxKey to an Opportunity Strategy record.</param>
		/// <param name="sOpportunityKey">MaxKey to an Opportunity record.  If specified, the chances are computed.</param>
		/// <returns>OpportunitySuccessFactorList is a collection that contains the table records.</returns>
		public OpportunitySuccessFactorList ReadOpportunitySuccessFactorList(string sStrategyKey, string sOpportunityKey)
		{
			BridaTix.ISuccessFactor successFactorObject;
			OpportunitySuccessFactorList successFactors = null;
			successFactors = new OpportunitySuccessFactorList();
			MxKey strategyKey = new MxKey(sStrategyKey);
			if (false == strategyKey.IsForObject(ar.coe(15948)))
			{
				throw(new MxKeyTypeException(sStrategyKey));
			}
			int strategyId = int.Parse(strategyKey.Value);
			string successFactorIds = JoinValues(ReadSuccessFactorIds(strategyId));
			// When the strategy links no success factors, no select is issued and an empty list is
			// returned without any weights applied.
			if (0 < successFactorIds.Length)
			{
				successFactorObject = m_pMaHost.CreateObject(ar.coe(66379), m_sLoginString) as BridaTix.ISuccessFactor;
				successFactorObject.Rec_Type = 0;
				successFactorObject.Type = 3;
				successFactorObject.SetEnumValue(ar.coe(66393), successFactorIds);
				if (successFactorObject.Select(0))
				{
					do {
						OpportunitySuccessFactor successFactor = new OpportunitySuccessFactor();
						successFactor.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);
						// Only records that bde accepts are added, so the list can be shorter than
						// the linked ids.
						if (successFactor.PopulateFromMaxObject(successFactorObject))
						{
							string successFactorKey = successFactor.m_key.ToString();
							// Standings are read per factor while the outer select is still open.
							// With an empty opportunity key, no standing is marked selected.
							successFactor.Standings = ReadSuccessFactorStandingList(successFactorKey, sOpportunityKey);
							successFactors.Add(successFactor);
						}
					} while (successFactorObject.GetNext());
					successFactorObject.EndSelect();
				}
				else
				{
					if (2007 != successFactorObject.GetLastEventCode())
					{
						throw(new MxMaAccessReadException(successFactorObject.GetLastEventDesc()));
					}
				}
				successFactorObject.Clear();
				MxAccess.ReleaseComObject(successFactorObject);
				ApplySuccessFactorWeights(ref successFactors, strategyId);
			}
			return successFactors;
		}

		private OpportunitySuccessFactorList ReadOpportunitySuccessFactorList(string sStrategyKey)
		{
			return ReadOpportunitySuccessFactorList(sStrategyKey, "");
		}

		/// <summary>ReadOpportunityRoleList reads roles for a strategy.</summary>
		/// <param name="sStrategyKey">MaxKey to an Opportunity Strategy record.</param>
		/// <param name="sOpportunityKey">MaxKey to an Opportunity record.  If specified, the chance to win is computed for the given opportunity.</param>
		/// <returns>OpportunityRoleList is a collection that contains the table records.</returns>
		public OpportunityRoleList ReadOpportunityRoleList(string sStrategyKey, string sOpportunityKey)
		{
			BridaTix.IOMSObject roleObject;
			OpportunityRoleList roles = null;
			roles = new OpportunityRoleList();
			MxKey strategyKey = new MxKey(sStrategyKey);
			if (false == strategyKey.IsForObject(ar.coe(15948)))
			{
				throw(new MxKeyTypeException(sStrategyKey));
			}
			int strategyId = int.Parse(strategyKey.Value);
			string roleIds = JoinValues(ReadRoleIds(strategyId));
			if (0 < roleIds.Length)
			{
				roleObject = m_pMaHost.CreateObject(ar.coe(89461), m_sLoginString) as BridaTix.IOMSObject;
				roleObject.Rec_Type = 0;
				roleObject.Type = 4;
				roleObject.SetEnumValue(ar.coe(81921), roleIds);
				if (roleObject.Select(0))
				{
					do {
						OpportunityRole role = new OpportunityRole();
						role.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);
						if (role.ReadFromOMSObject(roleObject))
						{
							string roleKey = role.m_key.ToString();
							role.Standings = ReadRoleStandingList(roleKey, sOpportunityKey);
							string contactRoleKey = role.m_key.ToString();
							// ContactDescriptions is passed by ref so ReadRoleContacts can clear
							// and refill the role's own table.
							role.Contacts = ReadRoleContacts(contactRoleKey, sOpportunityKey, ref role.ContactDescriptions);
							roles.Add(role);
						}
					} while (roleObject.GetNext());
					roleObject.EndSelect();
				}
				else
				{
					if (2007 != roleObject.GetLastEventCode())
					{
						throw(new MxMaAccessReadException(roleObject.GetLastEventDesc()));
					}
				}
				roleObject.Clear();
				MxAccess.ReleaseComObject(roleObject);
				ApplyRoleWeights(ref roles, strategyId);
			}
			return roles;
		}

		private OpportunityRoleList ReadOpportunityRoleList(string sStrategyKey)
		{
			return ReadOpportunityRoleList(sStrategyKey, "");
		}

		/// <summary>ReadOpportunityStepList reads the steps for to an OpportunityHeader.</summary>
		/// <param name="sStrategyKey">MaxKey to an Opportunity Strategy record.</param>
		/// <param name="sOpportunityKey">MaxKey to an Opportunity record.  If specified, the step asked for is marked as the current step.</param>
		/// <returns>OpportunityStepList is a collection that contains the table records.</returns>
		public OpportunityStepList ReadOpportunityStepList(string sStrategyKey, string sOpportunityKey)
		{
			BridaTix.IOMSObject stepObject;
			OpportunityStepList steps = null;
			steps = new OpportunityStepList();
			MxKey strategyKey = new MxKey(sStrategyKey);
			if (false == strategyKey.IsForObject(ar.coe(15948)))
			{
				throw(new MxKeyTypeException(sStrategyKey));
			}
			int strategyId = int.Parse(strategyKey.Value);
			string stepIds = JoinValues(ReadStepIds(strategyId));
			if (0 < stepIds.Length)
			{
				stepObject = m_pMaHost.CreateObject(ar.coe(89461), m_sLoginString) as BridaTix.IOMSObject;
				stepObject.Rec_Type = 0;
				stepObject.Type = 2;
				stepObject.SetEnumValue(ar.coe(81921), stepIds);
				if (stepObject.Select(0))
				{
					do {
						OpportunityStep step = new OpportunityStep();
						step.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);
						if (step.ReadFrom(stepObject))
						{
							string stepKey = step.m_key.ToString();
							step.Activities = ReadOpportunityActivityList(stepKey, sOpportunityKey);
							steps.Add(step);
						}
					} while (stepObject.GetNext());
					stepObject.EndSelect();
				}
				else
				{
					if (2007 != stepObject.GetLastEventCode())
					{
						throw(new MxMaAccessReadException(stepObject.GetLastEventDesc()));
					}
				}
				stepObject.Clear();
				MxAccess.ReleaseComObject(stepObject);
				// The order must run first. ApplyStepOrder sets each step's Order and
				// ApplyStepStartDates sets its start date, and only then does Reorder sort the
				// finished list.
				ApplyStepOrder(ref steps, strategyId);
				ApplyStepStartDates(ref steps, sOpportunityKey);
				OpportunityStep.Reorder(ref steps);
			}
			return steps;
		}

		private OpportunityStepList ReadOpportunityStepList(string sStrategyKey)
		{
			return ReadOpportunityStepList(sStrategyKey, "");
		}

		/// <summary>ReadOpportunityActivityList reads the Opportunity Activities.</summary>
		/// <param name="sKey">MaxKey to an Opportunity Step record.</param>
		/// <param name="sOpportunityKey">MaxKey to an Opportunity record.</param>
		/// <returns>OpportunityActivityList is a collection that contains the table records.</returns>
		private OpportunityActivityList ReadOpportunityActivityList(string sKey, string sOpportunityKey)
		{
			BridaTix.IOMSObject activityObject;
			OpportunityActivity activity;
			string activityIds;
			MxKey stepKey;
			OpportunityActivityList activities = new OpportunityActivityList();
			stepKey = new MxKey(sKey);
			if (false == stepKey.IsForObject(ar.coe(67784)))
			{
				throw(new MxKeyTypeException(sKey));
			}
			int stepId = int.Parse(stepKey.Value);
			activityIds = JoinValues(ReadActivityIds(stepId));
			if (0 < activityIds.Length)
			{
				activityObject = m_pMaHost.CreateObject(ar.coe(89461), m_sLoginString) as BridaTix.IOMSObject;
				activityObject.Rec_Type = 0;
				activityObject.Type = 1;
				activityObject.SetEnumValue(ar.coe(81921), activityIds);
				if (activityObject.Select(0))
				{
					do {
						activity = new OpportunityActivity();
						activity.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);
						if (activity.ReadFrom(activityObject))
						{
							activities.Add(activity);
						}
					} while (activityObject.GetNext());
					activityObject.EndSelect();
				}
				else
				{
					if (2007 != activityObject.GetLastEventCode())
					{
						throw(new MxMaAccessReadException(activityObject.GetLastEventDesc()));
					}
				}
				activityObject.Clear();
				MxAccess.ReleaseComObject(activityObject);
			}
			return activities;
		}

		private OpportunityActivityList ReadOpportunityActivityList(string sKey)
		{
			return ReadOpportunityActivityList(sKey, "");
		}

		private OpportunityStandingList ReadSuccessFactorStandingList(string successFactorKey, string opportunityKey)
		{
			MxKey key = new MxKey(successFactorKey);
			if (false == key.IsForObject(ar.coe(66469)))
			{
				throw(new MxKeyTypeException(successFactorKey));
			}
			string standingIds = JoinValues(ReadSuccessFactorStandingIds(int.Parse(key.Value)));
			return ReadStandingList(successFactorKey, standingIds, opportunityKey);
		}

		private OpportunityStandingList ReadSuccessFactorStandingList(string successFactorKey)
		{
			return ReadSuccessFactorStandingList(successFactorKey, "");
		}

		private OpportunityStandingList ReadRoleStandingList(string roleKey, string opportunityKey)
		{
			MxKey key = new MxKey(roleKey);
			if (false == key.IsForObject(ar.coe(68108)))
			{
				throw(new MxKeyTypeException(roleKey));
			}
			string standingIds = JoinValues(ReadRoleStandingIds(int.Parse(key.Value)));
			return ReadStandingList(roleKey, standingIds, opportunityKey);
		}

		private OpportunityStandingList ReadRoleStandingList(string roleKey)
		{
			return ReadRoleStandingList(roleKey, "");
		}

		private OpportunityStandingList ReadStandingList
(
			string ownerKey, 
			string standingIds, 
			string opportunityKey
			)
		{
			BridaTix.IOMSObject standingObject;
			OpportunityStanding standing;
			string selectedKey;
			int standingType = 0;
			MxKey key;
			OpportunityStandingList standings = new OpportunityStandingList();
			key = new MxKey(ownerKey);
			// The owner key decides which standing set to read: type 6 for a success-factor owner
			// and type 7 for a role owner. Any other key throws before anything is read.
			if (key.IsForObject(ar.coe(66469)))
			{
				standingType = 6;
			}
			else if (key.IsForObject(ar.coe(68108)))
			{
				standingType = 7;
			}
			else
			{
				throw(new MxKeyTypeException(ownerKey));
			}
			selectedKey = "";
			if (0 < opportunityKey.Length)
			{
				selectedKey = ReadSelectedStandingKey(ownerKey, opportunityKey);
			}
			if (0 < standingIds.Length)
			{
				standingObject = m_pMaHost.CreateObject(ar.coe(89461), m_sLoginString) as BridaTix.IOMSObject;
				standingObject.Rec_Type = 0;
				standingObject.Type = standingType;
				standingObject.SetEnumValue(ar.coe(81921), standingIds);
				if (standingObject.Select(0))
				{
					do {
						standing = new OpportunityStanding();
						standing.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);
						if (standing.ReadFromOMSObject(standingObject))
						{
							bool isSelected = false;
							string standingKey = standing.m_key.ToString();
							// Exactly one standing can be selected, namely the one whose key
							// string matches the link. With no opportunity key, selectedKey is
							// empty and nothing matches.
							isSelected = (0 == selectedKey.CompareTo(standingKey));
							standing.Selected.Value = isSelected;
							standings.Add(standing);
						}
					} while (standingObject.GetNext());
					standingObject.EndSelect();
				}
				else
				{
					if (2007 != standingObject.GetLastEventCode())
					{
						throw(new MxMaAccessReadException(standingObject.GetLastEventDesc()));
					}
				}
				standingObject.Clear();
				MxAccess.ReleaseComObject(standingObject);
			}
			return standings;
		}

		private string ReadSelectedStandingKey
(
			string ownerKey, 
			string opportunityKey
			)
		{
			string selectedKey = "";
			MxKey key = new MxKey(ownerKey);
			int linkType;
			int ownerId;
			if (key.IsForObject(ar.coe(66469)))
			{
				// Success factors use opportunity link type 3 and roles use type 4. These are the
				// link types, not the standing types 6 and 7.
				linkType = 3;
				ownerId = int.Parse(key.Value);
			}
			else if (key.IsForObject(ar.coe(68108)))
			{
				linkType = 4;
				ownerId = int.Parse(key.Value);
			}
			else
			{
				throw(new MxKeyTypeException(ownerKey));
			}
			MxKey oppKey = new MxKey(opportunityKey);
			if (false == oppKey.IsForObject(ar.coe(19326)))
			{
				throw(new MxKeyTypeException(opportunityKey));
			}
			string oppId = oppKey.Value1;
			m_oppLink.Clear();
			m_oppLink.Type = linkType;
			m_oppLink.Opp_Id = oppId;
			m_oppLink.Step_Id = ownerId;
			// Only the first matching link is read. If no link exists, the empty string is
			// returned and no standing is marked selected.
			if (m_oppLink.Select(0))
			{
				MxKey standingKey = new MxKey();
				standingKey.ObjectName = ar.coe(69059);
				standingKey.Value = Convert.ToString(m_oppLink.Standing_Id);
				selectedKey = standingKey.ToString();
				m_oppLink.EndSelect();
			}
			m_oppLink.Clear();
			return selectedKey;
		}

		private AbEntryList ReadRoleContacts
(
			string roleKey, 
			string opportunityKey, 
			ref Hashtable descriptions
			)
		{
			AbEntryList contacts = new AbEntryList();
			// Contacts are read only when both keys are present, otherwise an empty list is
			// returned. The descriptions table is also left untouched in that case.
			if (0 < opportunityKey.Length && 0 < roleKey.Length)
			{
				MxKey oppKey = new MxKey(opportunityKey);
				if (false == oppKey.IsForObject(ar.coe(19326)))
				{
					throw(new MxKeyTypeException(opportunityKey));
				}
				MxKey roleMxKey = new MxKey(roleKey);
				if (false == roleMxKey.IsForObject(ar.coe(68108)))
				{
					throw(new MxKeyTypeException(roleKey));
				}
				int roleId = int.Parse(roleMxKey.Value);
				string oppId = oppKey.Value1;
				m_oppLink.Clear();
				m_oppLink.Type = 13;
				m_oppLink.Opp_Id = oppId;
				m_oppLink.Step_Id = roleId;
				if (m_oppLink.Select(0))
				{
					MxKey contactKey;
					System.Text.StringBuilder keysBuilder = new StringBuilder() ;
					// Descriptions are cleared only when at least one contact link exists, so a
					// role with no links keeps whatever the table already held.
					descriptions.Clear();
					do {	contactKey = new MxKey();
						contactKey.ObjectName = ar.coe(19318);
						contactKey.Value =
							Convert.ToString(m_oppLink.Client_Id) + 
							ar.coe(17518) + 
							Convert.ToString(m_oppLink.Contact_Number);
						keysBuilder.Append(ar.coe(66411));
						keysBuilder.Append(contactKey.ToString());
						keysBuilder.Append(ar.coe(32285));
						// Descriptions are keyed by the contact key string. Hashtable.Add throws
						// if the same contact is linked twice to one role.
						descriptions.Add(contactKey.ToString(), m_oppLink.Description); } while (m_oppLink.GetNext());
					// Only leading separator characters are trimmed from the joined keys. Each key
					// is wrapped in its own delimiters before being placed into the search string.
					string sKeys = keysBuilder.ToString().TrimStart(ar.coe(23065).ToCharArray());
					if (0 < sKeys.Length)
					{
						AbEntryAccess abEntryAccess = new AbEntryAccess(m_pMaHost, m_sLoginString);
						string sSearch = ar.coe(30237) + sKeys + ar.coe(18645);
						contacts = abEntryAccess.ReadList(sSearch, 0);
						if(abEntryAccess != null) abEntryAccess.Dispose();
					}
				}
				m_oppLink.Clear();
			}
			return contacts;
		}


		#endregion

	}
}
