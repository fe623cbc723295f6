/*
 * Turns one opportunity field, picked by comparing a name against looked-up strings, into display
 * text. The value comes from the caller or, when the caller passes null, from the record held in
 * m_oppSearcher, so that searcher has to sit on the opportunity being shown before such a call.
 * Most branches write the value into the matching field of the passed Opportunity and format it
 * with GetFieldDisplayValue, which changes the Opportunity as a side effect. A few branches build
 * keys, query a stage table or open a second access object instead. ReadPartnerEntries walks the
 * partner rows for one entry key and gathers entries and descriptions, and Dispose frees this
 * class's resources before its base.
 */
using System;
using System.Collections;

namespace Valraria.Data
{
	public partial class OpportunityAccess : MxAbAccessFiscal
	{
		/// <summary>
		/// Maps one field name to display text. A null fieldValue means the stored record (m_oppSearcher)
		/// supplies the value, and an unknown field name returns an empty string.
		/// </summary>
		public string GetOpportunityFieldValue(Opportunity opportunity, string fieldName, object fieldValue)
		{
			// result stays empty unless the stage branch finds a row, so it is what an unmatched
			// name, an empty process id and a missing strategy return.
			string result = "";

			// Names are compared one after another and the first match returns; a name matching
			// none falls through to the empty result at the end.
			if (fieldName == ar.coe(12696))
			{
				// With fieldValue ?? stored, any non-null caller value wins, so even an empty
				// string overrides the stored date.
				opportunity.CloseDate.ValueNoCheck = Convert.ToString(fieldValue ?? m_oppSearcher.Last_Modify_Date);
				return GetFieldDisplayValue(opportunity.CloseDate);
			}
			if (fieldName == ar.coe(11438))
			{
				opportunity.ParentName.m_sValue = Convert.ToString(fieldValue ?? m_oppSearcher.AccName);
				return GetFieldDisplayValue(opportunity.ParentName);
			}
			if (fieldName == ar.coe(13261))
			{
				opportunity.CompletionComment.m_sValue = Convert.ToString(fieldValue ?? m_oppSearcher.Completion_Comment);
				return GetFieldDisplayValue(opportunity.CompletionComment);
			}
			if (fieldName == ar.coe(8975))
			{
				opportunity.ContactName.m_sValue = Convert.ToString(fieldValue ?? m_oppSearcher.Contact_Name);
				return GetFieldDisplayValue(opportunity.ContactName);
			}
			if (fieldName == ar.coe(13088))
			{
				MxDouble cost = opportunity.Cost;
				cost.m_dValue = Convert.ToDouble(fieldValue ?? m_oppSearcher.Cost);
				return GetFieldDisplayValue(cost);
			}
			if (fieldName == ar.coe(25930))
			{
				opportunity.CreationDate.ValueNoCheck = Convert.ToString(fieldValue ?? m_oppSearcher.Create_Date);
				return GetFieldDisplayValue(opportunity.CreationDate);
			}
			if (fieldName == ar.coe(25896))
			{
				// Uses an explicit null test, so the stored id is passed on as is. Either id is
				// then resolved through User.GetUserKeyFromId before it is shown.
				string creatorId = fieldValue == null ? m_oppSearcher.Creator_Id : Convert.ToString(fieldValue);
				opportunity.Creator.m_sValue = User.GetUserKeyFromId(creatorId);
				return GetFieldDisplayValue(opportunity.Creator);
			}
			if (fieldName == ar.coe(13992))
			{
				string currencyKeyText = "";
				// The key is built only when the stored currency id is non-empty; with an empty
				// stored id the field becomes an empty string even if fieldValue is given.
				if (0 < m_oppSearcher.Revenue_Currency_Id.Length)
				{
					MxKey currencyKey = new MxKey();
					currencyKey.ObjectName = ar.coe(7869);
					currencyKey.Value = Convert.ToString(fieldValue ?? m_oppSearcher.Revenue_Currency_Id.ToString());
					currencyKeyText = currencyKey.ToString();
					((IDisposable)currencyKey).Dispose();
				}
				opportunity.RevenueCurrencyKey.m_sValue = currencyKeyText;
				return GetFieldDisplayValue(opportunity.RevenueCurrencyKey);
			}
			if (fieldName == ar.coe(15504))
			{
				opportunity.Comment.m_sValue = Convert.ToString(fieldValue ?? m_oppSearcher.Comment);
				return GetFieldDisplayValue(opportunity.Comment);
			}
			if (fieldName == ar.coe(15755))
			{
				opportunity.OpportunityId.m_sValue = Convert.ToString(fieldValue ?? m_oppSearcher.Opp_Id);
				return GetFieldDisplayValue(opportunity.OpportunityId);
			}
			if (fieldName == ar.coe(26080))
			{
				opportunity.LastModifyDate.ValueNoCheck = Convert.ToString(fieldValue ?? m_oppSearcher.Last_Update_Date);
				return GetFieldDisplayValue(opportunity.LastModifyDate);
			}
			if (fieldName == ar.coe(25826))
			{
				string modifiedById = fieldValue == null ? m_oppSearcher.Updated_By_Id : Convert.ToString(fieldValue);
				opportunity.ModifiedBy.m_sValue = User.GetUserKeyFromId(modifiedById);
				return GetFieldDisplayValue(opportunity.ModifiedBy);
			}
			if (fieldName == ar.coe(14173))
			{
				opportunity.NextAction.m_sValue = Convert.ToString(fieldValue ?? m_oppSearcher.NextAction);
				return GetFieldDisplayValue(opportunity.NextAction);
			}
			if (fieldName == ar.coe(15567))
			{
				opportunity.Objective.m_sValue = Convert.ToString(fieldValue ?? m_oppSearcher.Objective);
				return GetFieldDisplayValue(opportunity.Objective);
			}
			if (fieldName == ar.coe(12328))
			{
				string leaderKeyText = "";
				// As with currency, a non-empty stored leader name is required before fieldValue
				// or the stored name is turned into a key.
				if (0 < m_oppSearcher.Leader_Name.Length)
				{
					MxKey leaderKey = new MxKey();
					leaderKey.ObjectName = ar.coe(23504);
					leaderKey.Value = Convert.ToString(fieldValue ?? m_oppSearcher.Leader_Name);
					leaderKeyText = leaderKey.ToString();
				}
				opportunity.TeamLeader.m_sValue = leaderKeyText;
				return GetFieldDisplayValue(opportunity.TeamLeader);
			}
			if (fieldName == ar.coe(12808))
			{
				// Convert.ToInt32 rounds a double to the nearest even integer, so 2.5 gives 2 and
				// 3.5 gives 4.
				opportunity.ProbabilityClosing.m_iValue = Convert.ToInt32(fieldValue ?? m_oppSearcher.Probability_Closing);
				// This result comes from Convert.ToString on the field object, not from GetFieldDisplayValue.
				return Convert.ToString((object)opportunity.ProbabilityClosing);
			}
			if (fieldName == ar.coe(12645))
			{
				opportunity.EstimatedCloseDate.ValueNoCheck = Convert.ToString(fieldValue ?? m_oppSearcher.Close_Date);
				return GetFieldDisplayValue(opportunity.EstimatedCloseDate);
			}
			if (fieldName == ar.coe(11862))
			{
				opportunity.Reason.m_iValue = Convert.ToInt32(fieldValue ?? m_oppSearcher.Reason_Id);
				// Status always comes from the stored record, because fieldValue here holds the
				// reason. The status picks the option list the reason is shown from; a status
				// outside 3 to 6 leaves m_iOptionListVariable as it was.
				opportunity.Status.m_iValue = m_oppSearcher.Status;
				switch (opportunity.Status.m_iValue)
				{
					case 3:
						opportunity.Reason.m_iOptionListVariable = 10;
						break;
					case 4:
						opportunity.Reason.m_iOptionListVariable = 11;
						break;
					case 5:
						opportunity.Reason.m_iOptionListVariable = 12;
						break;
					case 6:
						opportunity.Reason.m_iOptionListVariable = 16;
						break;
				}
				return GetFieldDisplayValue(opportunity.Reason);
			}
			if (fieldName == ar.coe(52983))
			{
				string currencyKeyText = "";
				if (0 < m_oppSearcher.Revenue_Currency_Id.Length)
				{
					MxKey currencyKey = new MxKey();
					currencyKey.ObjectName = ar.coe(7869);
					// Unlike the currency branch above, this key always uses the stored id, and
					// fieldValue only replaces the amount.
					currencyKey.Value = m_oppSearcher.Revenue_Currency_Id.ToString();
					currencyKeyText = currencyKey.ToString();
					((IDisposable)currencyKey).Dispose();
				}
				double revenue;
				// Status 3 converts actual revenue together with the last modify date; every other
				// status converts forecast revenue through the overload without a date.
				if (m_oppSearcher.Status == 3)
				{
					revenue = CalculateCorporateCurrencyEquivalent(currencyKeyText, Convert.ToDouble(fieldValue ?? m_oppSearcher.Actual_Revenue), m_oppSearcher.Last_Modify_Date);
				}
				else
				{
					revenue = CalculateCorporateCurrencyEquivalent(currencyKeyText, Convert.ToDouble(fieldValue ?? m_oppSearcher.Forecast_Revenue));
				}
				// Away-from-zero rounding turns 2.125 into 2.13, where the default to-even
				// rounding would give 2.12.
				revenue = Math.Round(revenue, 2, MidpointRounding.AwayFromZero);
				return string.Format(ar.coe(29783), revenue);
			}
			if (fieldName == ar.coe(12294))
			{
				// The stage lookup reads only stored values and ignores fieldValue.
				string processId = m_oppSearcher.Process_Id;
				int processNumber = m_oppSearcher.Process_Number;
				string stageId = m_oppSearcher.Current_Stage_Id;
				int stageNumber = m_oppSearcher.Current_Stage_Number;
				if (string.IsNullOrEmpty(processId))
				{
					return result;
				}
				BridaTix.ISalesProcessStageTbl stageTable = m_pMaHost.CreateObject(ar.coe(66259), m_sLoginString) as BridaTix.ISalesProcessStageTbl;
				stageTable.Clear();
				stageTable.Process_Id = processId;
				stageTable.Process_Number = processNumber;
				stageTable.Stage_Id = stageId;
				stageTable.Stage_Number = stageNumber;
				// The description is taken only when a matching stage row is selected. The table
				// is released through MxAccess.ReleaseComObject whether or not a row was found.
				if (stageTable.Select(1))
				{
					result = stageTable.Description;
				}
				MxAccess.ReleaseComObject(stageTable);
				return result;
			}
			if (fieldName == ar.coe(85918))
			{
				opportunity.SalesProcessName.m_sValue = Convert.ToString(fieldValue ?? m_oppSearcher.Process_Name);
				return GetFieldDisplayValue(opportunity.SalesProcessName);
			}
			if (fieldName == ar.coe(2730))
			{
				opportunity.StartDate.ValueNoCheck = Convert.ToString(fieldValue ?? m_oppSearcher.Start_Date);
				return GetFieldDisplayValue(opportunity.StartDate);
			}
			if (fieldName == ar.coe(5266))
			{
				opportunity.Status.m_iValue = Convert.ToInt32(fieldValue ?? m_oppSearcher.Status);
				return GetFieldDisplayValue(opportunity.Status);
			}
			if (fieldName == ar.coe(85950))
			{
				int strategyId;
				if (fieldValue == null)
				{
					// A stored strategy id of 0 is mapped to -1 and so returns empty, while a
					// caller-supplied 0 passes the check below.
					strategyId = m_oppSearcher.Strategy_Id == 0 ? -1 : m_oppSearcher.Strategy_Id;
				}
				else
				{
					strategyId = Convert.ToInt32(fieldValue);
				}
				if (-1 >= strategyId)
				{
					return result;
				}
				// A second OpportunityAccess on the same host and login reads the strategy by this
				// opportunity's key. The using block disposes it after the name is taken.
				using (OpportunityAccess strategyAccess = new OpportunityAccess(m_pMaHost, m_sLoginString))
				{
					string opportunityKey = opportunity.m_key.ToString();
					return strategyAccess.ReadOpportunityStrategy(opportunityKey).Name.m_sValue;
				}
			}
			if (fieldName == ar.coe(14314))
			{
				// A stored team id equal to ushort.MaxValue (65535) gives an empty Team value,
				// whatever fieldValue holds.
				if (ushort.MaxValue != m_oppSearcher.Team_Id)
				{
					MxKey teamKey = new MxKey();
					teamKey.ObjectName = ar.coe(51691);
					teamKey.Value = Convert.ToString(fieldValue ?? m_oppSearcher.Team_Id);
					opportunity.Team.m_sValue = teamKey.ToString();
				}
				else
				{
					opportunity.Team.m_sValue = "";
				}
				return GetFieldDisplayValue(opportunity.Team);
			}
			if (fieldName == ar.coe(52906))
			{
				// The stored Last_Modify_Date decides which stored date is the fallback. A
				// non-null fieldValue is used in either branch, so this test only matters when
				// fieldValue is null.
				if (m_oppSearcher.Last_Modify_Date.Length > 0)
				{
					opportunity.DisplayCloseDate.ValueNoCheck = Convert.ToString(fieldValue ?? m_oppSearcher.Last_Modify_Date);
				}
				else
				{
					opportunity.DisplayCloseDate.ValueNoCheck = Convert.ToString(fieldValue ?? m_oppSearcher.Close_Date);
				}
				return GetFieldDisplayValue(opportunity.DisplayCloseDate);
			}
			return result;
		}
		public string GetOpportunityFieldValue(Opportunity opportunity, string fieldName)
		{
			// Passing null makes every branch fall back to the record in m_oppSearcher.
			return GetOpportunityFieldValue(opportunity, fieldName, (object)null);
		}
		/// <summary>
		/// Fills descriptions with one entry per distinct partner key, holding the description from
		/// the first row seen for that partner. Returns the partners in row order without
		/// duplicates.
		/// </summary>
		private AbEntryList ReadPartnerEntries(string entryKey, int partnerType, ref Hashtable descriptions)
		{
			AbEntryAccess entryAccess = new AbEntryAccess(m_pMaHost, m_sLoginString);
			m_partnerSearcher.Clear();
			MxKey key = new MxKey(entryKey);
			// The key must name the expected object type. Otherwise an exception is thrown before
			// m_partnerSearcher is filled.
			if (!key.IsForObject(ar.coe(19326)))
			{
				throw new MxKeyTypeException(entryKey);
			}
			AbEntryList partners = new AbEntryList();
			m_partnerSearcher.Entry_Id = key.Value1;
			// The key's second part must be numeric; text such as "x" makes Convert.ToInt32 throw
			// a FormatException.
			m_partnerSearcher.Entry_Number = Convert.ToInt32(key.Value2);
			m_partnerSearcher.Type = partnerType;
			descriptions.Clear();
			// A true result from Select(0) means the first row is loaded. The loop reads the
			// current row before GetNext advances, and EndSelect is called only when rows were
			// found.
			if (m_partnerSearcher.Select(0))
			{
				do
				{
					MxKey partnerKey = new MxKey();
					partnerKey.ObjectName = ar.coe(19318);
					// The partner key value joins the partner id and number with a looked-up
					// separator, matching the form that ReadList is searched with.
					partnerKey.Value = string.Concat(m_partnerSearcher.Partner_Id, ar.coe(17518), Convert.ToString(m_partnerSearcher.Partner_Number));
					string searchKey = MxSearchString.MakeKEY(partnerKey.ToString());
					AbEntryList found = entryAccess.ReadList(searchKey, 0);
					AbEntry partner;
					// When the lookup finds nothing, a minimal AbEntry is built from the row's key
					// and name, so the partner still appears in the list.
					if (found != null && found.Count > 0)
					{
						partner = found[0];
					}
					else
					{
						partner = new AbEntry();
						partner.m_key = partnerKey;
						partner.FullName.m_sValue = m_partnerSearcher.PartnerName;
					}
					// Duplicates are detected by partner key. For rows A, B, A the list holds A
					// and B, and A keeps its first description.
					if (!descriptions.ContainsKey(partner.m_key.ToString()))
					{
						descriptions.Add(partner.m_key.ToString(), m_partnerSearcher.Description);
						partners.Add(partner);
					}
				}
				while (m_partnerSearcher.GetNext());
				m_partnerSearcher.EndSelect();
			}
			return partners;
		}
		protected override void Dispose(bool disposing)
		{
			// disposing is true on an explicit Dispose call; the false path does base cleanup
			// only.
			if (disposing)
			{
				// The finally block runs base.Dispose(true) even if DisposeMaAccessResources throws.
				try
				{
					DisposeMaAccessResources();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
	}
}
