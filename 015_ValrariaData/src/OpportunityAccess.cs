/*
 * Reads the structure of an opportunity strategy and its state for one opportunity, and supports
 * saving, permissions, notes and metric tables. Each public Read*List method checks the strategy
 * key and collects the ids linked to it through a strategy link object, ordered by Chron_Order. It
 * joins them into one delimited list, selects those records, and fills each record's children
 * (standings, contacts, activities). Weights or step order from the same links are applied last.
 * Values for one opportunity (selected standing, role contacts, step start dates) come from the
 * shared m_oppLink, while link and record objects created per call are cleared and released after
 * reading. BuildAndRunSearch turns a saved search into a table whose rows AggregateMetric groups
 * and totals for the metric functions.
 */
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
		/// <summary>
		/// Shared row-set: CheckForUpdateDefaultOpp clears it and selects on it, and
		/// DoSecurityForOppKey reads the owner of whatever row it currently holds, so that call
		/// needs a row already selected.
		/// </summary>
		private BridaTix.IOpportunity m_opportunity;
		private BridaTix.IOpportunityTbl m_opportunityTable;
		private BridaTix.IOppSearcher m_oppSearcher;
		/// <summary>
		/// Shared link row-set used by ApplyStepStartDates, ReadSelectedStandingKey and
		/// ReadRoleContacts with different Type values. Each clears it before setting criteria and
		/// again after reading, so criteria from one call do not carry into the next.
		/// </summary>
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
		internal string m_sNotifyFromAddress;
		private string m_sNotifyToList;
		private string m_sStatusSubject_OppStatusChanged;
		private string m_OldOwnerId;
		// Strategy text added to the next history entry; reset before each LogOpportunityHistory.
		private string m_sStrategyMessage;

		#endregion

		#region Private Methods

		#region BridaTix and Legacy Data Interface Functions

		/// <summary>
		/// Appends to the opportunity's field list any extra fields cached under its id, then adds
		/// one duration field per duration definition. A duration counts whole days from a source
		/// date to today. The source is one of four built-in dates when its name has the built-in
		/// prefix, and otherwise a field of that name. A prefixed name matching none of the four, a
		/// missing field, a non-date field or a missing definition adds nothing for that id.
		/// </summary>
		private void AddFieldsAndDurations(Opportunity opportunity, Dictionary<string, MxFieldList> fieldLists, Dictionary<int, string> durationSources, Dictionary<int, UdfDefinition> durationDefinitions, DateTime today)
		{
			MxFieldList extraFields = null;
			try
			{
				// The key comes from m_oppSearcher's current row, so this must run while the
				// searcher is positioned on this opportunity; any failure here just leaves no
				// extra fields.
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
						// The field is added even when parsing fails below; it then keeps whatever
						// day count NewEmptyField gave it, with m_Today already set.
						MxDuration durationField = definition.NewEmptyField(false) as MxDuration;
						durationField.m_Today = today;
						try
						{
							DateTime sourceTime = DateTime.Parse(sourceDate.DateValue, CultureInfo.InvariantCulture);
							TimeSpan elapsed = today - sourceTime;
							// TimeSpan.Days truncates toward zero: a source of 1 March 08:00 with
							// today 10 March 00:00 gives 8 days 16 hours, so 8; a source after
							// today gives a negative count.
							int days = elapsed.Days;
							durationField.m_iDays = days;
						}
						catch (Exception) { }
						opportunity.FieldList.Add(durationField);
					}
				}
			}
		}

		/// <summary>
		/// Copies the logged-in user's default notes onto a client and contact. Each note read
		/// under the user's default entry key gets the given client id, contact number, the current
		/// time and entity type 2, and is inserted as a new note. An error on one note skips only
		/// that note; an error reading the list skips them all, and nothing is reported to the
		/// caller.
		/// </summary>
		private void InsertDefaultNotes(string clientId, int contactNumber)
		{
			string defaultEntryKey = DefaultOpportunityEntry.GetDefaultEntryKey(GetLoggedInUserKey());
			DateTime rightNow = GetCurrentDateTime();
			// The time is formatted once, so all copied notes carry the same timestamp, in the
			// invariant MxDateTime pattern.
			string dateText = rightNow.ToString(MxDateTime.MxDateTimePattern, DateTimeFormatInfo.InvariantInfo);
			NoteAccess noteAccess = new NoteAccess(m_pMaHost, m_sLoginString);
			noteAccess.m_oObjectCulture = m_oObjectCulture;
			try
			{
				Note note;
				foreach(object item in noteAccess.ReadList(MxSearchString.MakeKEY(defaultEntryKey)))
				{
					try
					{
						// An item that is not a Note makes the next line throw, and the inner
						// catch skips it.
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

		/// <summary>
		/// Fills the corporate actual and forecast revenue by converting the opportunity's own
		/// amounts from its revenue currency. An opportunity with no currency key is first given
		/// the corporate one. When Status is 3, CloseDate.Value is passed to each conversion; for
		/// any other status the overload without a date is used.
		/// </summary>
		private void ComputeCorporateRevenue(ref Opportunity opportunity)
		{
			if (0 == opportunity.RevenueCurrencyKey.ToString().Length)
			{
				string corporateKey = ReadCorporateCurrencyKey();
				opportunity.RevenueCurrencyKey.m_sValue = corporateKey;
			}
			if (3 == opportunity.Status.m_iValue)
			{
				double actualRevenue = opportunity.ActualRevenue.m_dValue;
				string actualKey = opportunity.RevenueCurrencyKey.m_sValue;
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

		/// <summary>
		/// Joins the values in key order, each followed by the delimiter, then trims the
		/// delimiter's characters from both ends. Because ReadLinkedIds keys by padded order, the
		/// ids come out in chronological order: values 40 and 15 give 40, delimiter, 15. An empty
		/// list yields an empty string, which callers use to skip the select.
		/// </summary>
		private static string JoinValues(SortedList values)
		{
			StringBuilder builder = new StringBuilder();
			foreach(object item in values.Values)
			{
				builder.Append(item.ToString() );
				builder.Append(ar.coe(23065));
			}
			return builder.ToString().Trim(ar.coe(23065).ToCharArray());
		}

		/// <summary>
		/// Same join as JoinValues, but in the ArrayList's own order.
		/// </summary>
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

		/// <summary>
		/// Sets each success factor's weight from the strategy's link rows of type 3. The map is
		/// keyed by Step_Role_Id and holds Chron_Order, so that column carries the weight here.
		/// Factors with no link row get weight 0, and Reweight then runs over the whole list.
		/// </summary>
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
				// Hashtable.Add throws if two link rows share a Step_Role_Id, which aborts the
				// read.
				do {	orders.Add(Convert.ToString(strategyLink.Step_Role_Id), Convert.ToString(strategyLink.Chron_Order)); } while (strategyLink.GetNext());
				strategyLink.EndSelect();
			}
			else
			{
				// A failed select with event code 2007 leaves the map empty, so every factor gets
				// 0; any other code is raised as a read exception.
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
					// The stored text came from Convert.ToString of an integer, so int.Parse reads
					// it back; for example Chron_Order 25 gives weight 25.
					int weight = int.Parse(orders[successFactor.OpportunitySuccessFactorId.ToString()].ToString());
					successFactor.Weight.SetCheckedValue(weight);
				}
				else
				{
					successFactor.Weight.SetCheckedValue(0);
				}
			}
			OpportunitySuccessFactor.Reweight(ref successFactors);
		}

		/// <summary>
		/// Same as ApplySuccessFactorWeights, but for link type 4, role ids and
		/// OpportunityRole.Reweight.
		/// </summary>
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

		/// <summary>
		/// Sets each step's Order from the Chron_Order of its type 2 link row for the strategy, and
		/// to 0 when it has none. No reweight runs here; ReadOpportunityStepList calls
		/// OpportunityStep.Reorder afterwards.
		/// </summary>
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
					// Linked orders are written to m_iValue directly, while the unlinked case goes
					// through SetCheckedValue.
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
			// An empty opportunity key leaves every step's start date untouched. Otherwise every
			// step is set, to an empty string when the opportunity has no type 2 link row for it.
			if (0 != opportunityKey.Length)
			{
				Hashtable startDates = new Hashtable();
				MxKey key = new MxKey(opportunityKey);
				// Only keys for the opportunity object are accepted; the key's Value1 part is used
				// as Opp_Id.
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
						// This DateTime.Parse has no culture argument, so it uses the current
						// culture; the result is stored in the invariant MxDateTime pattern. A
						// duplicate Step_Id makes the Add below throw.
						System.DateTime startTime = System.DateTime.Parse(m_oppLink.Start_Date);
						string startText = startTime.ToString(MxDateTime.MxDateTimePattern, DateTimeFormatInfo.InvariantInfo);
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
						step.StartDate.Value = "";
					}
				}
			}
		}
		/// <summary>
		/// Each wrapper passes a fixed link type to ReadLinkedIds, so the type used to collect ids
		/// here must match the one used later to select the records.
		/// </summary>
		private SortedList ReadActivityIds(int strategyId) { return ReadLinkedIds(strategyId, 1); }
		private SortedList ReadStepIds(int strategyId) { return ReadLinkedIds(strategyId, 2); }
		private SortedList ReadSuccessFactorIds(int strategyId) { return ReadLinkedIds(strategyId, 3); }
		private SortedList ReadRoleIds(int strategyId) { return ReadLinkedIds(strategyId, 4); }
		/// <summary>
		/// The standing wrappers pass a success factor or role id in the Strategy_Id criterion
		/// rather than a strategy id.
		/// </summary>
		private SortedList ReadSuccessFactorStandingIds(int successFactorId) { return ReadLinkedIds(successFactorId, 6); }
		private SortedList ReadRoleStandingIds(int roleId) { return ReadLinkedIds(roleId, 7); }

		/// <summary>
		/// Returns the ids linked to strategyId under typeId, keyed so the SortedList orders them
		/// by Chron_Order: the order is padded to 8 digits and the id appended. Rows (order 2, id
		/// 15) and (order 1, id 40) give keys 0000000215 and 0000000140, so the values iterate as
		/// 40 then 15. Rows with equal order sort by the id's digits as text, and an absent result
		/// (event code 2007) returns an empty list.
		/// </summary>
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
			if (strategyLink.Select(0))
			{
				do {

						uint linkedId = (uint)strategyLink.Step_Role_Id;
						// A repeated order and id pair gives the same key, and SortedList.Add then
						// throws.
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
			// The strategy key must be for the strategy object, else MxKeyTypeException; its Value
			// must parse as an integer, or int.Parse throws.
			MxKey strategyKey = new MxKey(sStrategyKey);
			if (false == strategyKey.IsForObject(ar.coe(15948)))
			{
				throw(new MxKeyTypeException(sStrategyKey));
			}
			int strategyId = int.Parse(strategyKey.Value);
			// With no linked success factors the list is returned empty, without creating the
			// record object or applying weights.
			string successFactorIds = JoinValues(ReadSuccessFactorIds(strategyId));
			if (0 < successFactorIds.Length)
			{
				successFactorObject = m_pMaHost.CreateObject(ar.coe(66379), m_sLoginString) as BridaTix.ISuccessFactor;
				successFactorObject.Rec_Type = 0;
				successFactorObject.Type = 3;
				// The joined, ordered id list is set as a criterion before the select.
				successFactorObject.SetEnumValue(ar.coe(66393), successFactorIds);
				if (successFactorObject.Select(0))
				{
					do {
						OpportunitySuccessFactor successFactor = new OpportunitySuccessFactor();
						successFactor.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);
						// Only records that PopulateFromMaxObject accepts are added, so the list can be shorter than
						// the linked ids.
						if (successFactor.PopulateFromMaxObject(successFactorObject))
						{
							string successFactorKey = successFactor.m_key.ToString();
							// Each factor gets its standings; with an opportunity key, the
							// standing chosen for that opportunity is marked Selected, and with an
							// empty key none is.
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
				// Weights are applied only after all rows are read, since Reweight takes the whole
				// list.
				ApplySuccessFactorWeights(ref successFactors, strategyId);
			}
			return successFactors;
		}

		private OpportunitySuccessFactorList ReadOpportunitySuccessFactorList(string sStrategyKey)
		{
			// An empty opportunity key means no standing is marked selected.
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
							// Standings and contacts are both read per role; ReadRoleContacts
							// fills role.ContactDescriptions through the ref argument, keyed by
							// contact key.
							role.Standings = ReadRoleStandingList(roleKey, sOpportunityKey);
							string contactRoleKey = role.m_key.ToString();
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
				// Weights come from the role link rows, applied after all roles are read.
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
							// Activities are read per step from the step's own linked ids; the
							// opportunity key does not change which activities are returned.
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
				// Order matters: ApplyStepOrder sets Order from the strategy links, then
				// ApplyStepStartDates sets dates from the opportunity's links, and Reorder runs
				// last so it sees the Order values just set.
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
			// sKey must be a step key; its Value is the step id whose linked activities are read,
			// passed as the Strategy_Id criterion.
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

		/// <summary>
		/// Validates the success factor key, reads the standing ids linked to the factor and hands
		/// both to ReadStandingList, which checks the key type again to pick the record type.
		/// </summary>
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

		/// <summary>
		/// Same as ReadSuccessFactorStandingList, but for a role key and the role's linked standing
		/// ids.
		/// </summary>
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
			// The record type is chosen from the owner key: 6 for a success factor key and 7 for a
			// role key, matching the link types used to collect standingIds. Any other key throws,
			// even when standingIds is empty.
			int standingType = 0;
			MxKey key;
			OpportunityStandingList standings = new OpportunityStandingList();
			key = new MxKey(ownerKey);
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
			// The selected standing is looked up once, before the loop, and only when an
			// opportunity key is given.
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
							// A standing is marked when its key string equals selectedKey; with
							// selectedKey empty, no standing with a non-empty key is marked.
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
			// Finds the standing chosen for the owner in an opportunity: a link row of type 3 for
			// a success factor key or 4 for a role key, with the opportunity id and the owner id
			// in Step_Id. Only the first row is read and turned into a standing key. No row, or a
			// failed select with any event code, returns an empty string.
			string selectedKey = "";
			MxKey key = new MxKey(ownerKey);
			int linkType;
			int ownerId;
			if (key.IsForObject(ar.coe(66469)))
			{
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
			// Returns the address-book entries linked to the role in the opportunity, as link rows
			// of type 13. With either key empty it returns an empty list and leaves descriptions
			// as they were. Otherwise descriptions is cleared only once a row is found, then
			// refilled with each contact key mapped to its link Description.
			AbEntryList contacts = new AbEntryList();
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
					descriptions.Clear();
					do {	contactKey = new MxKey();
						contactKey.ObjectName = ar.coe(19318);
						// The contact key value is Client_Id and Contact_Number joined by a
						// separator; each key is wrapped in a prefix and suffix as it is appended
						// to the search list.
						contactKey.Value =
							Convert.ToString(m_oppLink.Client_Id) + 
							ar.coe(17518) + 
							Convert.ToString(m_oppLink.Contact_Number);
						keysBuilder.Append(ar.coe(66411));
						keysBuilder.Append(contactKey.ToString());
						keysBuilder.Append(ar.coe(32285));
						// Hashtable.Add throws if the same client and contact number appear twice
						// for the role.
						descriptions.Add(contactKey.ToString(), m_oppLink.Description); } while (m_oppLink.GetNext());
					m_oppLink.EndSelect();
					// Leading delimiter characters are trimmed from the built list before it is
					// wrapped into the search string and read with mode 0.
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

// Members of OpportunityAccess that the other pieces and classes call. Names that only stand for
// members another piece already has are forwarded to those.
namespace Valraria.Data
{
	using System.Resources;

	public partial class OpportunityAccess : MxAbAccessFiscal
	{
		// Object names of the COM row sets and of the keys this class builds.
		private const string m_sMOB_OppSearcher = "MAData.OppSearcher";
		private const string m_sMOB_PartnerSearcher = "MAData.PartnerSearcher";
		private readonly string m_sMOB_Team = "MAData.Team";
		private readonly string m_sMOB_TeamMember = "MAData.TeamMember";
		private const string m_sMOB_SalesProcessTbl = "MAData.SalesProcessTbl";
		private const string m_sMOB_SalesProcessStageTbl = "MAData.SalesProcessStageTbl";
		private const string m_sMOB_SalesProcessStage = MxObjectIdValue.SALES_PROCESS_STAGE;
		private const string m_sMOB_Person = User.KEY_OBJECT_NAME_USER;
		/// <summary>
		/// Rebuilt on each access: a team key for ids 0 and 0 is built and only its object name is
		/// kept.
		/// </summary>
		private static string m_sMOB_SalesTeam { get { return new MxKey(Team.BuildKey(0, 0)).ObjectName; } }
		// The notification recipients go to the To field, so they are held to its length.
		private const string TYPE_DISPLAYNAME = MxEmail.TO;
		// Default opportunity entries are stored under the internal record owner prefix.
		private const string OppUpdId = MxConstants.MX_TOKEN_INTERNAL_RECORD_OWNER;

		/// <summary>Set false when only the partner and competitor columns are read.</summary>
		internal bool shouldFillTotals = true;

		/// <summary>
		/// The linked entries of the opportunities (see ReadOpportunityLinkedEntries) plus a
		/// "Parent" section: each distinct parent key with the parent's name.
		/// </summary>
		internal ValueDataSet OpportunityValues(OpportunityList opportunities)
		{
			// Parents are keyed by the ParentKey string; when several opportunities share one, the
			// first one's ParentName is kept. For example, two opportunities under one parent with
			// names A and B give A.
			ValueDataSet result = ReadOpportunityLinkedEntries(opportunities);
			Dictionary<string, List<string>> parents = new Dictionary<string, List<string>>();
			foreach (Opportunity opportunity in opportunities)
			{
				string parentKey = opportunity.ParentKey.ToString();
				if (!parents.ContainsKey(parentKey))
					parents.Add(parentKey, new List<string> { opportunity.ParentName.m_sValue });
			}
			result.AddSingleRowDictionary("Parent", parents);
			return result;
		}

		/// <summary>
		/// Options for a drop-down of opportunities: the objective shown, the key as value. With the
		/// security filter, opportunities owned by other users are left out unless the user may
		/// change other users' private entries.
		/// </summary>
		internal OptionList ReadOpportunityOptionList(bool bSecurityFilter)
		{
			OptionList result = new OptionList();
			User user = GetLoggedInUser(m_sLoginString);
			// bAll lets every opportunity through; otherwise only ownerless ones and those whose
			// owner equals the user id, compared case-insensitively, are listed.
			bool bAll = !bSecurityFilter || user.Rights.AllowModifyOtherUsersPrivateEntries.Value;
			foreach (Opportunity opportunity in ReadList())
			{
				string owner = opportunity.Owner.m_sValue;
				if (bAll || 0 == owner.Length || 0 == string.Compare(owner, user.UserId.m_sValue, true))
					result.Add(new Option(0, opportunity.Objective.m_sValue, opportunity.m_key.ToString()));
			}
			return result;
		}

		/// <summary>
		/// UTC time stamps the status interactions and the deleted-event note logging.
		/// </summary>
		private DateTime GetCurrentUtcTimeAsDateTime()
		{
			return DateTime.UtcNow;
		}

		/// <summary>The config key code under which each user's key-field list is saved.</summary>
		private static string KeyFieldConfigKeyCode()
		{
			return "OPPKEYFIELDLIST";
		}

		/// <summary>Recalculates the formula UDFs stored for the opportunity.</summary>
		private void CalculateFormulaUdfs(ref Opportunity opportunity)
		{
			UdfAccess udfAccess = new UdfAccess(m_pMaHost, m_sLoginString);
			udfAccess.m_oObjectCulture = m_oObjectCulture;
			// Recalculates the formula UDFs affected by the opportunity's key, passing an empty
			// list as the second argument; the opportunity object itself is not changed here.
			udfAccess.CalculateAffectedFormulaUDFs(opportunity.Key, new ArrayList());
		}

		/// <summary>
		/// Opportunities that were added or deleted (iAction 0 or 1) change the lists cached for the
		/// logged-in user; the cached user list is dropped so it is read again.
		/// </summary>
		private void CacheId_OppRoot_OpportunityAddedOrDeleted(string opportunityId, int iAction)
		{
			// Both caches are dropped for any id and action value, so the next read rebuilds them.
			m_userList = null;
			m_optionListCache = null;
		}

		/// <summary>
		/// Fields of another user's opportunity are read-only for a user who may not change other
		/// users' private entries.
		/// </summary>
		private void ApplyPermissions(ref Opportunity opportunity)
		{
			User user = GetLoggedInUser(m_sLoginString);
			string owner = opportunity.Owner.m_sValue;
			// Ownerless opportunities and the user's own (case-insensitive match) keep their
			// fields as they were. This method only ever clears m_bModifiable; it never sets it
			// back to true.
			if (0 < owner.Length && 0 != string.Compare(owner, user.UserId.m_sValue, true) && !user.Rights.AllowModifyOtherUsersPrivateEntries.Value)
			{
				foreach (MxField field in opportunity.FieldList)
					field.m_bModifiable = false;
			}
		}

		/// <summary>The selected row may be deleted by its owner or by a user allowed to change other users' entries.</summary>
		private void DoSecurityForOppKey()
		{
			// Uses the owner of m_opportunity's current row, so a row must already be selected.
			CheckDeleteRight(m_opportunity.Owner_Id);
		}

		private void DoSecurityForPreUpdatedOpp(Opportunity opportunity)
		{
			CheckDeleteRight(opportunity.Owner.m_sValue);
		}

		private void CheckDeleteRight(string ownerId)
		{
			User user = GetLoggedInUser(m_sLoginString);
			// A null or empty owner passes. Otherwise the owner must match the user id
			// case-insensitively, or the user must hold the right to change other users' private
			// entries; failing both raises MxDeleteRightException with the owner id.
			if (!string.IsNullOrEmpty(ownerId) && 0 != string.Compare(ownerId, user.UserId.m_sValue, true) && !user.Rights.AllowModifyOtherUsersPrivateEntries.Value)
				throw new MxDeleteRightException(ownerId);
		}

		/// <summary>
		/// Logs a deleted record: the text goes to the opportunity's notes and, for a delete, to its
		/// client's notes (see FinishUnifiedNoteLogging).
		/// </summary>
		private void WriteDeletedEvent(string sObjectName, Opportunity opportunity, string sOldValue, string sNewValue, ResourceManager rm, string sDescription, object culture, bool bLogToContact)
		{
			// The text is the object name, opportunity id, a colon and the objective, plus the
			// description when non-empty: Opportunity, 42, Renewal and no description give
			// Opportunity 42: Renewal.
			string text = string.Format("{0} {1}: {2}", sObjectName, opportunity.OpportunityId.m_sValue, opportunity.Objective.m_sValue);
			if (0 < sDescription.Length)
				text = text + " " + sDescription;
			opportunity.m_NoteTextLogInsert.Append(text);
			// bLogToContact picks the Delete action; false passes 0.
			FinishUnifiedNoteLogging(opportunity, bLogToContact ? EventInteractionActionType.Delete : 0, GetCurrentUtcTimeAsDateTime());
		}

		/// <summary>
		/// A user without a default opportunity of his own gets a copy of the system one, if there
		/// is one. Returns whether the user's default now exists.
		/// </summary>
		private bool CheckForUpdateDefaultOpp(string sUserId)
		{
			bool bCopied = false;
			m_opportunity.Clear();
			// Selects the system default record by its id, rewrites Opp_Id on the selected row to
			// the user's and inserts it, so the copy carries the system record's other values.
			// With no system record nothing is inserted and false is returned; otherwise the
			// result is Insert's.
			m_opportunity.Opp_Id = OppUpdId + OBSYSTEM;
			if (m_opportunity.Select(1))
			{
				m_opportunity.Opp_Id = OppUpdId + sUserId;
				bCopied = m_opportunity.Insert();
				m_opportunity.EndSelect();
			}
			m_opportunity.Clear();
			return bCopied;
		}

		/// <summary>
		/// Writes the history of a save: a new opportunity gets its creation summary, a changed one
		/// its changed-fields note (with the strategy text of this save) and its contact change.
		/// </summary>
		private void LogOpportunityHistory(Opportunity opportunity)
		{
			// A record whose creation and last-modify dates are equal and that has no
			// changed-fields note is logged as new (note kind 0), and nothing else is written.
			if (opportunity.CreationDate.Value == opportunity.LastModifyDate.Value && 0 == opportunity.m_sChangedFieldsNote.Length)
			{
				LogOpportunityNote(opportunity, 0);
				return;
			}
			// The strategy text is appended onto the opportunity's own note field, so it stays in
			// m_sChangedFieldsNote after logging.
			if (!string.IsNullOrEmpty(m_sStrategyMessage))
				opportunity.m_sChangedFieldsNote = opportunity.m_sChangedFieldsNote + m_sStrategyMessage;
			LogOpportunityNote(opportunity, 1);
			// string.Compare treats null and empty as different, so a null previous key with an
			// empty new key still logs a contact change.
			if (0 != string.Compare(opportunity.m_sNewContactKey, opportunity.m_sPrevContactKey))
				LogContactChangeNote(new ResourceManager(ar.coe(30809), GetType().Assembly), opportunity);
		}

		/// <summary>
		/// Records a status interaction for the opportunity (iMetric 1: it was created), with its
		/// status name.
		/// </summary>
		private void LogOpportunityStatusChange(Opportunity opportunity, int iMetric = 0)
		{
			// iMetric does not change what is recorded: the note text is the status name for the
			// current Status value.
			InsertStatusInteraction(opportunity, opportunity.GetStatusName(opportunity.Status.m_iValue));
		}

		/// <summary>Records a stage-change interaction with the process name and the new stage.</summary>
		private void CreateInteractionForStageChanged(Opportunity opportunity, int iChangeType)
		{
			// The text always contains a colon and a space, so InsertStatusInteraction never skips
			// it, even when both parts are empty. For example, process Enterprise and rating
			// Qualify give Enterprise: Qualify.
			InsertStatusInteraction(opportunity, opportunity.SalesProcessName.m_sValue + ": " + opportunity.Rating.m_sValue);
		}

		private void InsertStatusInteraction(Opportunity opportunity, string text)
		{
			// An empty or null text writes no note.
			if (string.IsNullOrEmpty(text))
				return;
			NoteAccess noteAccess = new NoteAccess(m_pMaHost, m_sLoginString) { m_oObjectCulture = m_oObjectCulture };
			Note note = new Note();
			// The note is attached to the opportunity id with the opportunity entity type, created
			// under the logged-in user's key and stamped in UTC.
			note.ClientId.m_sValue = opportunity.OpportunityId.m_sValue;
			note.EntityType.m_iValue = (int)EClientType.Opportunity;
			note.Type.m_iValue = (int)EInteractionType.InternalNote;
			note.Attr.m_iValue = (int)EInteractionAttr.Status;
			note.Creator.m_sValue = GetLoggedInUserKey();
			note.DateTime.ValueNoCheck = GetCurrentUtcTimeAsDateTime().ToString(MxDateTime.MxDateTimePattern, CultureInfo.InvariantCulture);
			note.Text.m_sValue = text;
			noteAccess.Insert(note);
		}

		#region Search metrics

		// The weight column BuildAndRunSearch adds: the probability of closing, in percent.
		private const string MetricWeightColumn = "ProbabilityClosing";

		/// <summary>
		/// Runs the saved search and returns one row per opportunity: the group-by value (when one
		/// is given), the primary field, the listed fields and the probability of closing. Columns
		/// are named by their sync headings.
		/// </summary>
		private DataTable BuildAndRunSearch(string searchString, string primaryField, string groupBy, string fields)
		{
			UdfAccess udfAccess = new UdfAccess(m_pMaHost, m_sLoginString);
			udfAccess.m_oObjectCulture = m_oObjectCulture;
			// Column names in order: the group-by field first when given, then the primary field,
			// then each listed field trimmed, skipping empties and repeats. groupBy Owner, primary
			// Revenue and fields " Revenue, Stage,,Stage" give Owner, Revenue, Stage.
			List<string> names = new List<string>();
			if (!string.IsNullOrEmpty(groupBy))
				names.Add(groupBy);
			names.Add(primaryField);
			if (!string.IsNullOrEmpty(fields))
			{
				foreach (string field in fields.Split(','))
				{
					if (0 < field.Trim().Length && !names.Contains(field.Trim()))
						names.Add(field.Trim());
				}
			}
			DataTable table = new DataTable();
			OpportunityList opportunities = ReadList(searchString);
			Opportunity template = new Opportunity();
			List<string> udfKeys = new List<string>();
			foreach (string name in names)
			{
				// A name that resolves to a UDF definition gets its UDF label as heading, or the
				// definition key when there is no label. Any other name gets the field's
				// m_sFieldName, or the name itself when the template has no such field.
				string udfKey = udfAccess.ReadUdfDefinitionKey(name);
				udfKeys.Add(udfKey);
				string heading = string.IsNullOrEmpty(udfKey) ? GetAttachedFieldSyncHeading(template, name) : GetUDFSyncHeading(template.m_key.ToString(), udfKey);
				// A heading already present adds no column, so the table can have fewer string
				// columns than names.
				if (!table.Columns.Contains(heading))
					table.Columns.Add(heading, typeof(string));
			}
			table.Columns.Add(MetricWeightColumn, typeof(double));
			foreach (Opportunity opportunity in opportunities)
			{
				DataRow row = table.NewRow();
				// The bound of Columns.Count minus one keeps writes off the weight column, which
				// is always the last one added.
				for (int i = 0; i < names.Count && i < table.Columns.Count - 1; i++)
				{
					MxField field = opportunity.FieldList[names[i]];
					// UDF columns take GetUdfValue; plain fields take their string form, or empty
					// when the opportunity lacks the field.
					row[i] = string.IsNullOrEmpty(udfKeys[i]) ? (field == null ? "" : field.ToString()) : GetUdfValue(opportunity, udfKeys[i]);
				}
				// The weight is the integer ProbabilityClosing as a double, e.g. 60 for 60
				// percent.
				row[MetricWeightColumn] = (double)opportunity.ProbabilityClosing.m_iValue;
				table.Rows.Add(row);
			}
			return table;
		}

		private string GetAttachedFieldSyncHeading(Opportunity opportunity, string fieldName)
		{
			MxField field = opportunity.FieldList[fieldName];
			return field == null ? fieldName : field.m_sFieldName;
		}

		private string GetUDFSyncHeading(string parentObjectName, string udfDefinitionKey)
		{
			string heading = GetUdfLabel(parentObjectName, udfDefinitionKey);
			return string.IsNullOrEmpty(heading) ? udfDefinitionKey : heading;
		}

		private DataTable GetAverageActionPlanMetricValues(DataTable table)
		{
			// Each metric function passes AggregateMetric a function of one group's values and
			// weights; the average, count and threshold functions ignore the weights.
			return AggregateMetric(table, delegate (List<double> v, List<double> w) { return AggregateMetric("AVERAGE", v); });
		}

		private DataTable GetCountActionPlanMetricValues(DataTable table)
		{
			return AggregateMetric(table, delegate (List<double> v, List<double> w) { return AggregateMetric("COUNT", v); });
		}

		// The threshold functions take only the values above zero.
		private DataTable GetThresholdAverageActionPlanMetricValues(DataTable table)
		{
			// Values of 0 or below, including text that did not parse, are dropped before
			// averaging; for values 10, 0 and -5 the average is 10.
			return AggregateMetric(table, delegate (List<double> v, List<double> w) { return AggregateMetric("AVERAGE", v.FindAll(x => x > 0)); });
		}

		private DataTable GetThresholdTotalActionPlanMetricValues(DataTable table)
		{
			return AggregateMetric(table, delegate (List<double> v, List<double> w) { return AggregateMetric("SUM", v.FindAll(x => x > 0)); });
		}

		// The weighted functions weigh each value by its probability of closing (percent).
		private DataTable GetWeightedAverageActionPlanMetricValues(DataTable table)
		{
			// Divides the weighted sum by the number of values, not by the total weight: values
			// 100 and 200 with weights 50 and 100 give (50 + 200) / 2 = 125. An empty group gives
			// 0.
			return AggregateMetric(table, delegate (List<double> v, List<double> w) { return v.Count == 0 ? 0 : WeightedSum(v, w) / v.Count; });
		}

		private DataTable GetWeightedSumActionPlanMetricValues(DataTable table)
		{
			return AggregateMetric(table, delegate (List<double> v, List<double> w) { return WeightedSum(v, w); });
		}

		/// <summary>
		/// Weights are percentages, so a value of 200 at weight 50 contributes 100. AggregateMetric
		/// fills values and weights together, so the two lists have equal length.
		/// </summary>
		private static double WeightedSum(List<double> values, List<double> weights)
		{
			double sum = 0;
			for (int i = 0; i < values.Count; i++)
				sum += values[i] * weights[i] / 100.0;
			return sum;
		}

		/// <summary>
		/// Groups the rows by their first column (when the table has a group-by column) and
		/// aggregates the value column. Values that are not numbers count as 0.
		/// </summary>
		private static DataTable AggregateMetric(DataTable table, Func<List<double>, List<double>, double> aggregate)
		{
			// Grouping depends only on the column count. With two or more non-weight columns,
			// column 0 is the group, column 1 the value, and further columns are ignored. With
			// one, all rows form a single group under an empty name and column 0 is the value.
			int valueColumns = table.Columns.Count - (table.Columns.Contains(MetricWeightColumn) ? 1 : 0);
			bool grouped = valueColumns > 1;
			int valueIndex = grouped ? 1 : 0;
			DataTable result = new DataTable();
			if (grouped)
				result.Columns.Add(table.Columns[0].ColumnName, typeof(string));
			result.Columns.Add(table.Columns[valueIndex].ColumnName, typeof(double));
			// groups keeps first-seen order, so result rows follow the order in which each group
			// first appears in the input.
			List<string> groups = new List<string>();
			Dictionary<string, List<double>> values = new Dictionary<string, List<double>>();
			Dictionary<string, List<double>> weights = new Dictionary<string, List<double>>();
			foreach (DataRow row in table.Rows)
			{
				string group = grouped ? Convert.ToString(row[0]) : "";
				if (!values.ContainsKey(group))
				{
					groups.Add(group);
					values.Add(group, new List<double>());
					weights.Add(group, new List<double>());
				}
				double value;
				// NumberStyles.Any with the invariant culture accepts forms such as 1,200.50; on
				// failure TryParse leaves value at 0, so text counts as 0.
				double.TryParse(Convert.ToString(row[valueIndex]), NumberStyles.Any, CultureInfo.InvariantCulture, out value);
				values[group].Add(value);
				// Without a weight column, or for a null weight, 100 is used, which makes weighted
				// sums equal plain sums.
				weights[group].Add(table.Columns.Contains(MetricWeightColumn) && row[MetricWeightColumn] != DBNull.Value ? Convert.ToDouble(row[MetricWeightColumn]) : 100.0);
			}
			foreach (string group in groups)
			{
				DataRow row = result.NewRow();
				if (grouped)
					row[0] = group;
				// An empty input table gives a result with its columns and no rows.
				row[grouped ? 1 : 0] = aggregate(values[group], weights[group]);
				result.Rows.Add(row);
			}
			return result;
		}

		#endregion
	}
}
