/*
 * Computes one derived value per record of a single kind (contacts, cases, opportunities or
 * campaigns) and stores it as a detail row for that record. A constructor settles the record kind,
 * the detail type id, the style flags and the return type, either from a detail definition row or
 * from a metadata token. It also splits the formula's references into field columns and detail
 * columns. RunSync pages through the records in batches and fills a ContactTarget for each one
 * from the record itself, from names found by the Load*Details helpers, and from the record's
 * existing detail rows. It then evaluates the program and inserts, updates or deletes the result
 * row. SyncContactLink runs the same write step for one target on a caller-supplied AccessRecord.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using BridaTix;
using Valraria.SharedUtilities.Calculation;
using Valraria.SharedUtilities;

internal class ContactFieldSync
{
	/// <summary>
	/// References filled from the record's own columns through LookupCache. Both constructors fill
	/// this list through SplitReferences.
	/// </summary>
	private List<FormulaProgram.ColumnInstruction> fieldColumns;

	/// <summary>
	/// References read from other detail rows. Its Count sets how many Values slots each target
	/// gets, and how many filled slots a target needs before RunSync evaluates it.
	/// </summary>
	private List<FormulaProgram.ColumnInstruction> detailColumns;

	private FormulaProgram program;

	/// <summary>
	/// Record-kind selector. In RunSync, values up to 7 select contact records, with the low three
	/// bits choosing record types. 32 selects cases, 256 campaigns and 32768 opportunities. Any
	/// other value makes RunSync return before doing any work.
	/// </summary>
	private int clientType;

	/// <summary>
	/// Type_Id of the detail row that receives the result. Both write paths use it as part of the
	/// key for the select, the insert and the delete.
	/// </summary>
	private int typeId;

	/// <summary>
	/// Style flags of the result. The low eight bits give the number of decimal places
	/// NormalizeValue rounds to. For example, style 514 has bit 512 set, so the result is numeric,
	/// and 514 &amp; 255 gives 2 digits.
	/// </summary>
	private int styleId;

	/// <summary>
	/// Set once by a constructor. NormalizeValue and WriteDetailValue both branch on it, and
	/// TYPE_UNKNOWN makes WriteDetailValue write nothing.
	/// </summary>
	private ReturnType returnType;

	/// <summary>
	/// Clears bit 4096 only when it is set. For example, 4352 (4096 + 256) gives 256, while 256 is
	/// returned as is.
	/// </summary>
	public static int StripFlag4096(int s)
	{
		int result;
		if ((s & 4096) == 4096)
		{
			result = s - 4096;
		}
		else
		{
			result = s;
		}
		return result;
	}

	/// <summary>
	/// Reads the definition row keyed by the program's primary and secondary keys. If no row is
	/// found, clientType stays 0 and typeId, styleId and returnType keep their default values. Kind
	/// 0 still falls in RunSync's contact branch.
	/// </summary>
	public ContactFieldSync(FormulaProgram program, string database, IMaHost host)
	{
		this.program = program;
		this.program.SplitReferences(out this.fieldColumns, out this.detailColumns);
		IDetailDefs detailDefs = (IDetailDefs)host.CreateObject(ResourceStringDecoder.LookupString(26285), database);
		// The query object is cleared before the two key fields are set, so the select matches
		// only on those keys.
		detailDefs.Clear();
		detailDefs.Data_Machine_Id = (int)program.PrimaryKey;
		detailDefs.Sequence_Number = (int)program.SecondaryKey;
		this.clientType = 0;
		if (detailDefs.Select(1))
		{
			// Bit 4096 is removed so the kind can be compared with the exact values RunSync tests,
			// such as 32 or 256.
			this.clientType = ContactFieldSync.StripFlag4096(detailDefs.Client_Type);
			this.typeId = detailDefs.Type_Id;
			int style = detailDefs.Style_Id;
			this.returnType = ReturnType.TYPE_UNKNOWN;
			// Bits 256 and 512 together (768) must be tested first, because a date or numeric test
			// alone would also match them. So 770 gives string, 258 date, 514 numeric, and 2 stays
			// unknown. ReadDetailValue uses the same order.
			if ((style & 768) == 768)
			{
				this.returnType = ReturnType.TYPE_STRING;
			}
			else
			{
				if ((style & 256) == 256)
				{
					this.returnType = ReturnType.TYPE_DATE;
				}
				else
				{
					if ((style & 512) == 512)
					{
						this.returnType = ReturnType.TYPE_NUMERIC;
					}
				}
			}
			this.styleId = style;
		}
		detailDefs.EndSelect();
		// The definition object is released only after EndSelect closes the selection.
		ComObjects.Release(detailDefs);
	}

	/// <summary>
	/// Takes kind, type and style straight from the token without any query. Unlike the other
	/// constructor, it does not strip bit 4096 from the kind. A token kind other than the three
	/// field kinds leaves returnType TYPE_UNKNOWN.
	/// </summary>
	public ContactFieldSync(FormulaProgram program, string database, IMaHost host, MetadataToken token)
	{
		this.program = program;
		this.program.SplitReferences(out this.fieldColumns, out this.detailColumns);
		this.clientType = token.Index;
		this.typeId = token.Ordinal;
		this.styleId = (int)token.Flags;
		this.returnType = ReturnType.TYPE_UNKNOWN;
		if (token.TokenKind == TokenType.FIELD_DATE)
		{
			this.returnType = ReturnType.TYPE_DATE;
		}
		else
		{
			if (token.TokenKind == TokenType.FIELD_NUM)
			{
				this.returnType = ReturnType.TYPE_NUMERIC;
			}
			else
			{
				if (token.TokenKind == TokenType.FIELD_STR)
				{
					this.returnType = ReturnType.TYPE_STRING;
				}
			}
		}
	}

	/// <summary>
	/// Brings an evaluated value into storable form. Dates and unknown types pass through
	/// unchanged. Numbers must arrive boxed as double and are rounded to styleId &amp; 255 digits,
	/// so 3.14159 with 2 digits becomes 3.14. An empty string becomes null, which tells both
	/// callers to delete the result row rather than write it.
	/// </summary>
	private void NormalizeValue(ref object value)
	{
		if (this.returnType != ReturnType.TYPE_DATE)
		{
			if (this.returnType == ReturnType.TYPE_NUMERIC)
			{
				if (value != null)
				{
					int digits = this.styleId & 255;
					value = Math.Round((double)value, digits);
				}
			}
			else
			{
				if (this.returnType == ReturnType.TYPE_STRING)
				{
					if (value == null)
					{
						return;
					}
					if (((string)value).Length == 0)
					{
						value = null;
					}
				}
			}
		}
	}

	/// <summary>
	/// Write step for one target on the caller's access.Details object. It returns true when a row
	/// was deleted, updated or inserted. It returns false when the stored value already equals the
	/// new one, or when removal is wanted but no row exists. A target holding fewer values than
	/// there are detail columns, or evaluating to null, means removal.
	/// </summary>
	public bool SyncContactLink(ContactFieldSync.ContactTarget target, ref AccessRecord access, string database, IMaHost host, string key)
	{
		bool result = false;
		// Clearing before the three key fields are set makes Select(1) find at most the row for
		// this client, contact and type.
		access.Details.Clear();
		access.Details.Client_Id = access.ClientId;
		access.Details.Contact_Number = access.ContactNumber;
		access.Details.Type_Id = this.typeId;
		bool remove = false;
		object value = null;
		if (target.Values.Count < this.detailColumns.Count)
		{
			remove = true;
		}
		else
		{
			value = this.program.Evaluate(target);
			this.NormalizeValue(ref value);
			if (value == null)
			{
				remove = true;
			}
		}
		if (access.Details.Select(1))
		{
			if (remove)
			{
				access.Details.Delete();
				result = true;
			}
			else
			{
				object existing = ContactFieldSync.ReadDetailValue(access.Details);
				// The row is rewritten only when the stored value differs, so an unchanged result
				// costs no update.
				if (!existing.Equals(value))
				{
					this.WriteDetailValue(access.Details, value);
					access.Details.Update();
					result = true;
				}
			}
			access.Details.EndSelect();
		}
		else
		{
			if (!remove)
			{
				// The keys are set again after Clear, so the inserted row carries the same client,
				// contact and type that the failed select used.
				access.Details.Clear();
				access.Details.Client_Id = access.ClientId;
				access.Details.Contact_Number = access.ContactNumber;
				access.Details.Type_Id = this.typeId;
				this.WriteDetailValue(access.Details, value);
				access.Details.Insert();
				result = true;
			}
		}
		return result;
	}

	/// <summary>
	/// Wraps one target in a one-entry dictionary, keyed the way RunSync keys contacts (client id,
	/// separator, contact number), so the batch loader can serve a single record.
	/// </summary>
	public static bool LoadClientsFor(ContactFieldSync.ContactTarget target, string database, IMaHost host, IClients clients)
	{
		Dictionary<string, ContactFieldSync.ContactTarget> dictionary = new Dictionary<string, ContactFieldSync.ContactTarget>();
		string key = target.ClientId + ResourceStringDecoder.LookupString(26328) + target.ContactNumber.ToString();
		dictionary.Add(key, target);
		return ContactFieldSync.LoadClientDetails(dictionary, database, host, clients);
	}

	/// <summary>
	/// Runs two lookups over a batch. Contact names come through the caller's clients object for
	/// targets with LinkedContactNumber above 0. Territory names come through a territory object
	/// created and released here. Each lookup builds its filter from the targets, reads the
	/// selected rows into a dictionary, then copies names back. It returns true when any target had
	/// a key, even if no name was found. Targets without a match keep their empty names.
	/// </summary>
	public static bool LoadClientDetails(Dictionary<string, ContactFieldSync.ContactTarget> targets, string database, IMaHost host, IClients clients)
	{
		bool anyLookup = false;
		clients.Clear();
		clients.SubFilterStart(false, false);
		bool lookupNeeded = false;
		foreach (ContactFieldSync.ContactTarget target in targets.Values)
		{
			if (target.LinkedContactNumber > 0)
			{
				anyLookup = true;
				lookupNeeded = true;
				// Each target adds its own sub filter pairing the client id with the linked
				// contact number.
				clients.SubFilterStart(true, false);
				clients.Client_Id = target.ClientId;
				clients.Contact_Number = target.LinkedContactNumber;
				clients.SubFilterEnd();
			}
		}
		clients.SubFilterEnd();
		if (lookupNeeded)
		{
			Dictionary<string, string> contactNames = new Dictionary<string, string>();
			if (clients.Select(0))
			{
				do
				{
					// Built the same way as the target key at the match step, so a row matches a
					// target on client id and linked contact number.
					string key = clients.Client_Id + ResourceStringDecoder.LookupString(26328) + clients.Contact_Number.ToString();
					string name = clients.Name;
					string firstName = clients.First_Name;
					// A one-letter first name or initial gets a fixed string appended. The name is
					// then Name, separator, first name, and the initial is added when present,
					// with another separator only if a first name exists. With an empty first name
					// and initial, Name alone is kept.
					if (firstName.Length == 1)
					{
						firstName += ResourceStringDecoder.LookupString(26334);
					}
					string initial = clients.Initial;
					if (initial.Length == 1)
					{
						initial += ResourceStringDecoder.LookupString(26334);
					}
					if (firstName.Length > 0 || initial.Length > 0)
					{
						name = name + ResourceStringDecoder.LookupString(26332) + firstName;
						if (initial.Length > 0)
						{
							if (firstName.Length == 0)
							{
								name += initial;
							}
							else
							{
								name = name + ResourceStringDecoder.LookupString(25424) + initial;
							}
						}
					}
					// Dictionary.Add throws ArgumentException if the select returns two rows with
					// the same client and contact key.
					contactNames.Add(key, name);
				}
				while (clients.GetNext());
			}
			clients.EndSelect();
			foreach (ContactFieldSync.ContactTarget target in targets.Values)
			{
				if (target.LinkedContactNumber > 0)
				{
					string key = target.ClientId + ResourceStringDecoder.LookupString(26328) + target.LinkedContactNumber.ToString();
					if (contactNames.ContainsKey(key))
					{
						target.ContactName = contactNames[key];
					}
				}
			}
		}
		// The flag is reset so the territory stage queries only when some target has a territory
		// id. anyLookup keeps its value.
		lookupNeeded = false;
		ITerritory territory = (ITerritory)host.CreateObject(ResourceStringDecoder.LookupString(26307), database);
		territory.Clear();
		territory.SubFilterStart(false, false);
		foreach (ContactFieldSync.ContactTarget target in targets.Values)
		{
			if (target.TerritoryId > 0)
			{
				anyLookup = true;
				lookupNeeded = true;
				// One Territory_Id value is set per qualifying target inside a single sub filter.
				territory.Territory_Id = target.TerritoryId;
			}
		}
		territory.SubFilterEnd();
		if (lookupNeeded)
		{
			Dictionary<int, string> territoryNames = new Dictionary<int, string>();
			if (territory.Select(0))
			{
				do
				{
					int territory_Id = territory.Territory_Id;
					string territoryName = territory.Name;
					territoryNames.Add(territory_Id, territoryName);
				}
				while (territory.GetNext());
			}
			territory.EndSelect();
			foreach (ContactFieldSync.ContactTarget target in targets.Values)
			{
				if (target.TerritoryId > 0)
				{
					if (territoryNames.ContainsKey(target.TerritoryId))
					{
						target.TerritoryName = territoryNames[target.TerritoryId];
					}
				}
			}
		}
		// Only the territory object is released here. The clients object belongs to the caller.
		ComObjects.Release(territory);
		return anyLookup;
	}

	/// <summary>
	/// Keys the single target by client id plus a fixed suffix. This is the key form RunSync uses
	/// for cases, opportunities and campaigns.
	/// </summary>
	public static bool LoadOpportunitiesFor(ContactFieldSync.ContactTarget target, string database, IMaHost host, IOpportunity opportunity)
	{
		Dictionary<string, ContactFieldSync.ContactTarget> dictionary = new Dictionary<string, ContactFieldSync.ContactTarget>();
		string key = target.ClientId + ResourceStringDecoder.LookupString(26313);
		dictionary.Add(key, target);
		return ContactFieldSync.LoadOpportunityDetails(dictionary, database, host, opportunity);
	}

	/// <summary>
	/// Runs five stages in order: step names, team names, strategy names, linked client names, and
	/// currency conversion of Amount. Step names come from objects limited to types 10, 11, 12 and
	/// 16. Each stage selects rows only when some target needs it, and anyLookup becomes true once
	/// any target supplies a key. Every object the method creates is released at the end.
	/// </summary>
	public static bool LoadOpportunityDetails(Dictionary<string, ContactFieldSync.ContactTarget> targets, string database, IMaHost host, IOpportunity opportunity)
	{
		bool anyLookup = false;
		bool lookupNeeded = false;
		IOMSObject iomsobject = (IOMSObject)host.CreateObject(ResourceStringDecoder.LookupString(26316), database);
		iomsobject.Clear();
		// The outer sub filter holds two inner ones: one with the four type values and one with
		// the step ids of the targets.
		iomsobject.SubFilterStart(true, false);
		iomsobject.SubFilterStart(false, false);
		iomsobject.Type = 10;
		iomsobject.Type = 11;
		iomsobject.Type = 12;
		iomsobject.Type = 16;
		iomsobject.SubFilterEnd();
		iomsobject.SubFilterStart(false, false);
		foreach (ContactFieldSync.ContactTarget target in targets.Values)
		{
			if (target.StepId > 0)
			{
				anyLookup = true;
				lookupNeeded = true;
				iomsobject.Step_Id = target.StepId;
			}
		}
		iomsobject.SubFilterEnd();
		iomsobject.SubFilterEnd();
		if (lookupNeeded)
		{
			Dictionary<int, string> stepNames = new Dictionary<int, string>();
			if (iomsobject.Select(0))
			{
				do
				{
					int step_Id = iomsobject.Step_Id;
					string name = iomsobject.Name;
					stepNames.Add(step_Id, name);
				}
				while (iomsobject.GetNext());
			}
			iomsobject.EndSelect();
			foreach (ContactFieldSync.ContactTarget target in targets.Values)
			{
				if (target.StepId > 0)
				{
					if (stepNames.ContainsKey(target.StepId))
					{
						target.StepName = stepNames[target.StepId];
					}
				}
			}
		}
		lookupNeeded = false;
		ITeam team = (ITeam)host.CreateObject(ResourceStringDecoder.LookupString(26362), database);
		team.Clear();
		// Team_Type and Rec_Id are set outside the sub filter, next to the list of team ids. The
		// campaign loader uses Team_Type 1 here.
		team.Team_Type = 0;
		team.Rec_Id = 1;
		team.SubFilterStart(false, false);
		foreach (ContactFieldSync.ContactTarget target in targets.Values)
		{
			if (target.TeamId > 0)
			{
				anyLookup = true;
				// A TeamId of 65535 still counts toward anyLookup, but it is kept out of the
				// filter, so its TeamName stays empty.
				if (target.TeamId != 65535)
				{
					lookupNeeded = true;
					team.Team_Id = target.TeamId;
				}
			}
		}
		team.SubFilterEnd();
		if (lookupNeeded)
		{
			Dictionary<int, string> teamNames = new Dictionary<int, string>();
			if (team.Select(0))
			{
				do
				{
					int team_Id = team.Team_Id;
					string name = team.Name;
					teamNames.Add(team_Id, name);
				}
				while (team.GetNext());
			}
			team.EndSelect();
			foreach (ContactFieldSync.ContactTarget target in targets.Values)
			{
				if (target.TeamId > 0 && target.TeamId != 65535)
				{
					if (teamNames.ContainsKey(target.TeamId))
					{
						target.TeamName = teamNames[target.TeamId];
					}
				}
			}
		}
		lookupNeeded = false;
		IStrategy strategy = (IStrategy)host.CreateObject(ResourceStringDecoder.LookupString(26367), database);
		strategy.Clear();
		strategy.SubFilterStart(false, false);
		foreach (ContactFieldSync.ContactTarget target in targets.Values)
		{
			if (target.StrategyId > 0)
			{
				anyLookup = true;
				lookupNeeded = true;
				strategy.Strategy_Id = target.StrategyId;
			}
		}
		strategy.SubFilterEnd();
		if (lookupNeeded)
		{
			Dictionary<int, string> strategyNames = new Dictionary<int, string>();
			if (strategy.Select(0))
			{
				do
				{
					int strategy_Id = strategy.Strategy_Id;
					string name = strategy.Name;
					strategyNames.Add(strategy_Id, name);
				}
				while (strategy.GetNext());
			}
			strategy.EndSelect();
			foreach (ContactFieldSync.ContactTarget target in targets.Values)
			{
				if (target.StrategyId > 0)
				{
					if (strategyNames.ContainsKey(target.StrategyId))
					{
						target.StrategyName = strategyNames[target.StrategyId];
					}
				}
			}
		}
		lookupNeeded = false;
		IClients clients = (IClients)host.CreateObject(ResourceStringDecoder.LookupString(26242), database);
		clients.Clear();
		clients.SubFilterStart(false, false);
		foreach (ContactFieldSync.ContactTarget target in targets.Values)
		{
			if (target.LinkClientId.Length > 0)
			{
				anyLookup = true;
				lookupNeeded = true;
				clients.SubFilterStart(true, false);
				clients.Client_Id = target.LinkClientId;
				clients.Contact_Number = target.LinkContactNumber;
				clients.SubFilterEnd();
			}
		}
		clients.SubFilterEnd();
		if (lookupNeeded)
		{
			Dictionary<string, string> linkNames = new Dictionary<string, string>();
			if (clients.Select(0))
			{
				do
				{
					string key = clients.Client_Id + ResourceStringDecoder.LookupString(26328) + clients.Contact_Number.ToString();
					string name = clients.Name;
					if (clients.First_Name.Length > 0)
					{
						// For linked clients the first name comes before Name, unlike the
						// contact-name format, which puts Name first.
						name = clients.First_Name + ResourceStringDecoder.LookupString(25424) + name;
					}
					linkNames.Add(key, name);
				}
				while (clients.GetNext());
			}
			clients.EndSelect();
			foreach (ContactFieldSync.ContactTarget target in targets.Values)
			{
				if (target.LinkClientId.Length > 0)
				{
					string key = target.LinkClientId + ResourceStringDecoder.LookupString(26328) + target.LinkContactNumber.ToString();
					if (linkNames.ContainsKey(key))
					{
						target.LinkName = linkNames[key];
					}
				}
			}
		}
		lookupNeeded = false;
		// anyRateDate and mixedCurrencies decide whether a single rate row can serve every target.
		bool anyRateDate = false;
		bool mixedCurrencies = false;
		string currency_Id = null;
		ICurrencyRate currencyRate = (ICurrencyRate)host.CreateObject(ResourceStringDecoder.LookupString(26340), database);
		currencyRate.Clear();
		currencyRate.SubFilterStart(false, false);
		foreach (ContactFieldSync.ContactTarget target in targets.Values)
		{
			// Targets with no currency or a zero amount take no part in the lookup and keep their
			// Amount.
			if (target.CurrencyId.Length > 0 && target.Amount != 0.0)
			{
				anyLookup = true;
				lookupNeeded = true;
				if (target.RateDate.Length > 0)
				{
					anyRateDate = true;
				}
				if (currency_Id == null)
				{
					currency_Id = target.CurrencyId;
				}
				else
				{
					if (!mixedCurrencies && currency_Id != target.CurrencyId)
					{
						mixedCurrencies = true;
					}
				}
				currencyRate.Currency_Id = target.CurrencyId;
			}
		}
		currencyRate.SubFilterEnd();
		if (lookupNeeded)
		{
			int rowLimit = 0;
			// With one currency and no rate dates, a sort order is set and Select(1) reads just
			// the first row in that order, which is then used for every target. Otherwise
			// Select(0) reads all rows matching the filter.
			if (!anyRateDate && !mixedCurrencies)
			{
				currencyRate.SetSortOrder(ResourceStringDecoder.LookupString(26129));
				rowLimit = 1;
			}
			Dictionary<string, SortedList<string, double>> ratesByCurrency = new Dictionary<string, SortedList<string, double>>();
			if (currencyRate.Select(rowLimit))
			{
				do
				{
					string rateCurrencyId = currencyRate.Currency_Id;
					double rate = currencyRate.Rate;
					string effective_Date = currencyRate.Effective_Date;
					// Cutting the effective date to its first 10 characters lets it compare as a
					// string with RateDate. The cut also means two rows of one currency with the
					// same first 10 characters would make rates.Add throw on the duplicate key.
					effective_Date = effective_Date.Substring(0, 10);
					SortedList<string, double> rates = null;
					if (ratesByCurrency.ContainsKey(rateCurrencyId))
					{
						rates = ratesByCurrency[rateCurrencyId];
					}
					else
					{
						rates = new SortedList<string, double>();
						ratesByCurrency.Add(rateCurrencyId, rates);
					}
					rates.Add(effective_Date, rate);
				}
				while (currencyRate.GetNext());
			}
			currencyRate.EndSelect();
			foreach (ContactFieldSync.ContactTarget target in targets.Values)
			{
				if (target.CurrencyId.Length > 0 && target.Amount != 0.0 && ratesByCurrency.ContainsKey(target.CurrencyId))
				{
					SortedList<string, double> rates = ratesByCurrency[target.CurrencyId];
					// Binary search over the sorted date keys leaves hi at the last key not after
					// RateDate. With keys A < B < C and RateDate between B and C: mid 1 moves lo
					// to 1, then the adjacent step finds RateDate before C and sets hi to 1,
					// picking B. A RateDate before A gives index 0. With an empty RateDate, hi
					// stays at the last index.
					int lo = 0;
					int hi = rates.Keys.Count - 1;
					int mid = hi;
					double rate = 1.0;
					if (target.RateDate.Length > 0)
					{
						while (lo < hi)
						{
							if (lo == hi - 1)
							{
								string upperKey = rates.Keys[hi];
								if (target.RateDate.CompareTo(upperKey) < 0)
								{
									hi = lo;
								}
								else
								{
									lo = hi;
								}
							}
							else
							{
								mid = (lo + hi) / 2;
								string midKey = rates.Keys[mid];
								if (target.RateDate.CompareTo(midKey) < 0)
								{
									hi = mid;
								}
								else
								{
									lo = mid;
								}
							}
						}
					}
					rate = rates[rates.Keys[hi]];
					// Amount is replaced in place by its converted value. For example, 150 with a
					// rate of 1.5 becomes 100.
					target.Amount = target.Amount / rate;
				}
			}
		}
		if (iomsobject != null)
		{
			ComObjects.Release(iomsobject);
		}
		if (team != null)
		{
			ComObjects.Release(team);
		}
		if (strategy != null)
		{
			ComObjects.Release(strategy);
		}
		if (clients != null)
		{
			ComObjects.Release(clients);
		}
		if (currencyRate != null)
		{
			ComObjects.Release(currencyRate);
		}
		return anyLookup;
	}

	/// <summary>
	/// Same single-target wrapper as for opportunities, using the same key form.
	/// </summary>
	public static bool LoadCampaignsFor(ContactFieldSync.ContactTarget target, string database, IMaHost host, ICampaignData campaignData)
	{
		Dictionary<string, ContactFieldSync.ContactTarget> dictionary = new Dictionary<string, ContactFieldSync.ContactTarget>();
		string key = target.ClientId + ResourceStringDecoder.LookupString(26313);
		dictionary.Add(key, target);
		return ContactFieldSync.LoadCampaignDetails(dictionary, database, host, campaignData);
	}

	/// <summary>
	/// A reduced form of the opportunity loader. It looks up only step names, limited to types 17,
	/// 18 and 19, and team names with Team_Type 1. There are no strategy, link or currency stages.
	/// </summary>
	public static bool LoadCampaignDetails(Dictionary<string, ContactFieldSync.ContactTarget> targets, string database, IMaHost host, ICampaignData campaignData)
	{
		bool anyLookup = false;
		bool lookupNeeded = false;
		IOMSObject iomsobject = (IOMSObject)host.CreateObject(ResourceStringDecoder.LookupString(26316), database);
		iomsobject.Clear();
		iomsobject.SubFilterStart(true, false);
		iomsobject.SubFilterStart(false, false);
		iomsobject.Type = 17;
		iomsobject.Type = 18;
		iomsobject.Type = 19;
		iomsobject.SubFilterEnd();
		iomsobject.SubFilterStart(false, false);
		foreach (ContactFieldSync.ContactTarget target in targets.Values)
		{
			if (target.StepId > 0)
			{
				anyLookup = true;
				lookupNeeded = true;
				iomsobject.Step_Id = target.StepId;
			}
		}
		iomsobject.SubFilterEnd();
		iomsobject.SubFilterEnd();
		if (lookupNeeded)
		{
			Dictionary<int, string> stepNames = new Dictionary<int, string>();
			if (iomsobject.Select(0))
			{
				do
				{
					int step_Id = iomsobject.Step_Id;
					string name = iomsobject.Name;
					stepNames.Add(step_Id, name);
				}
				while (iomsobject.GetNext());
			}
			iomsobject.EndSelect();
			foreach (ContactFieldSync.ContactTarget target in targets.Values)
			{
				if (target.StepId > 0)
				{
					if (stepNames.ContainsKey(target.StepId))
					{
						target.StepName = stepNames[target.StepId];
					}
				}
			}
		}
		lookupNeeded = false;
		ITeam team = (ITeam)host.CreateObject(ResourceStringDecoder.LookupString(26362), database);
		team.Clear();
		team.Team_Type = 1;
		team.Rec_Id = 1;
		team.SubFilterStart(false, false);
		foreach (ContactFieldSync.ContactTarget target in targets.Values)
		{
			if (target.TeamId > 0)
			{
				anyLookup = true;
				if (target.TeamId != 65535)
				{
					lookupNeeded = true;
					team.Team_Id = target.TeamId;
				}
			}
		}
		team.SubFilterEnd();
		if (lookupNeeded)
		{
			Dictionary<int, string> teamNames = new Dictionary<int, string>();
			if (team.Select(0))
			{
				do
				{
					int team_Id = team.Team_Id;
					string name = team.Name;
					teamNames.Add(team_Id, name);
				}
				while (team.GetNext());
			}
			team.EndSelect();
			foreach (ContactFieldSync.ContactTarget target in targets.Values)
			{
				if (target.TeamId > 0 && target.TeamId != 65535)
				{
					if (teamNames.ContainsKey(target.TeamId))
					{
						target.TeamName = teamNames[target.TeamId];
					}
				}
			}
		}
		if (iomsobject != null)
		{
			ComObjects.Release(iomsobject);
		}
		if (team != null)
		{
			ComObjects.Release(team);
		}
		return anyLookup;
	}

	/// <summary>
	/// Finishes one target's Values after its detail rows are read. A slot holding a collected
	/// List&lt;string&gt; is sorted and joined with a separator, so a slot holding "b" and "a"
	/// becomes "a", separator, "b". A null slot becomes "" for a Text column or 0.0 for a Numeric
	/// column, and each such default adds one to FilledCount. Null slots of other column kinds stay
	/// null and do not count.
	/// </summary>
	private void JoinListValues(ContactFieldSync.ContactTarget target, Type listType)
	{
		int i = 0;
		while (i < target.Values.Count)
		{
			object obj = target.Values[i];
			if (obj != null && target.Values[i].GetType().Equals(listType))
			{
				List<string> list = (List<string>)target.Values[i];
				StringBuilder stringBuilder = new StringBuilder();
				list.Sort();
				foreach (string text in list)
				{
					if (stringBuilder.Length > 0)
					{
						stringBuilder.Append(ResourceStringDecoder.LookupString(26332));
					}
					stringBuilder.Append(text);
				}
				target.Values[i] = stringBuilder.ToString();
			}
			else
			{
				if (target.Values[i] == null)
				{
					if (this.detailColumns[i].ColumnKind == FormulaProgram.ColumnKind.Text)
					{
						target.Values[i] = "";
						target.FilledCount++;
					}
					else
					{
						if (this.detailColumns[i].ColumnKind == FormulaProgram.ColumnKind.Numeric)
						{
							target.Values[i] = 0.0;
							target.FilledCount++;
						}
					}
				}
			}
			i++;
		}
	}

	/// <summary>
	/// Processes every record of the configured kind in batches. Each pass reads up to batchSize
	/// records after the last resume point, builds targets, runs the lookups and reads existing
	/// detail rows for the batch's id range. It then evaluates and writes each target, sleeps delay
	/// milliseconds if another batch follows, and reports the running total. The checked block
	/// makes overflow in the uint counters and in the batchSize growth throw OverflowException.
	/// </summary>
	public void RunSync(string database, IMaHost host, uint batchSize, uint delay, IntPtr progressCallback)
	{
		checked
		{
			IClients clients = null;
			ICSCase iCSCase = null;
			IOpportunity opportunity = null;
			ICampaignData campaignData = null;
			IDetail detail = null;
			Dictionary<string, ContactFieldSync.ContactTarget> batch = new Dictionary<string, ContactFieldSync.ContactTarget>();
			// An unsupported kind returns here, before the detail object is created, so nothing is
			// left to release.
			if (this.clientType <= 7)
			{
				clients = (IClients)host.CreateObject(ResourceStringDecoder.LookupString(26242), database);
			}
			else
			{
				if (this.clientType == 32768)
				{
					opportunity = (IOpportunity)host.CreateObject(ResourceStringDecoder.LookupString(26250), database);
				}
				else
				{
					if (this.clientType == 32)
					{
						iCSCase = (ICSCase)host.CreateObject(ResourceStringDecoder.LookupString(26294), database);
					}
					else
					{
						if (this.clientType != 256)
						{
							return;
						}
						campaignData = (ICampaignData)host.CreateObject(ResourceStringDecoder.LookupString(26297), database);
					}
				}
			}
			detail = (IDetail)host.CreateObject(ResourceStringDecoder.LookupString(26282), database);
			string connectionKey = LookupCache.GetConnectionKey(database, host);
			// Runtime type used to tell a slot that has collected several strings apart from a
			// slot holding one value.
			Type listType = new List<string>().GetType();
			// Maps a detail Type_Id to its slot index in a target's Values list.
			Dictionary<int, int> rangeIndexes = this.program.MapRangeIndexes(connectionKey);
			string startId = "";
			string lastId = "";
			uint lastContactNumber = 0U;
			ContactFieldSync.ContactTarget clientTarget = null;
			List<ContactFieldSync.ContactTarget> waitingContacts = new List<ContactFieldSync.ContactTarget>();
			int recordsDone = 0;
			bool moreBatches = true;
			while (moreBatches)
			{
				batch.Clear();
				ContactFieldSync.ContactTarget lastTarget = null;
				startId = lastId;
				moreBatches = false;
				// In the contact path num3 counts repeated rows. In the case, opportunity and
				// campaign paths it counts every row read.
				uint num3 = 0U;
				uint newRows = 0U;
				uint initialBatchSize = batchSize;
				if (this.clientType <= 7)
				{
					clients.Clear();
					clients.SubFilterStart(false, false);
					// Bit 4 adds two record types to the filter, and bits 1 and 2 add one each.
					// The last record type is always added. Its rows act as parents for waiting
					// contacts, not as batch entries.
					if ((this.clientType & 4) == 4)
					{
						clients.Record_Type = ResourceStringDecoder.LookupString(26117);
						clients.Record_Type = ResourceStringDecoder.LookupString(26120);
					}
					if ((this.clientType & 1) == 1)
					{
						clients.Record_Type = ResourceStringDecoder.LookupString(26127);
					}
					if ((this.clientType & 2) == 2)
					{
						clients.Record_Type = ResourceStringDecoder.LookupString(26125);
					}
					clients.Record_Type = ResourceStringDecoder.LookupString(26163);
					clients.SubFilterEnd();
					clients.SetSortOrder(ResourceStringDecoder.LookupString(26166));
					clients.SetSortOrder(ResourceStringDecoder.LookupString(26172));
					// The lower bound on client id resumes paging at the last batch's client. On
					// the first pass startId is empty.
					clients.SetMinValue(ResourceStringDecoder.LookupString(26166), startId, true);
					if (clients.Select((int)batchSize))
					{
						moreBatches = true;
						do
						{
							// Paging resumes at the last batch's client id, so rows up to the last
							// contact already handled come back again. These rows are skipped and
							// counted in num3, not newRows.
							if (clients.Client_Id.Equals(startId) && clients.Contact_Number <= (int)lastContactNumber)
							{
								num3 += 1U;
								// When half a batch turns out to be repeats, batchSize grows
								// tenfold, so later selects read past them. For example, 100
								// becomes 1000 at the 50th repeat. The larger size is kept for all
								// later batches.
								if (num3 == batchSize / 2U)
								{
									batchSize *= 10U;
								}
							}
							else
							{
								// Contacts that carry an address id wait in waitingContacts until their
								// address row is seen. When the client id changes, that client's
								// rows are complete, so the waiting contacts are moved into the
								// batch.
								if ((lastTarget != null && lastTarget.ClientId != clients.Client_Id) || (waitingContacts.Count > 0 && waitingContacts[0].ClientId != clients.Client_Id))
								{
									foreach (ContactFieldSync.ContactTarget target in waitingContacts)
									{
										batch.Add(target.ClientId + ResourceStringDecoder.LookupString(26328) + target.ContactNumber.ToString(), target);
									}
									waitingContacts.Clear();
								}
								ContactFieldSync.ContactTarget contactTarget = new ContactFieldSync.ContactTarget(clients.Client_Id, (uint)clients.Contact_Number);
								// A parent-type row is never added to the batch itself. It only
								// fills its own columns and becomes the Parent of each waiting
								// contact whose AddressId equals its contact number.
								if (clients.Record_Type == ResourceStringDecoder.LookupString(26163))
								{
									if (this.fieldColumns.Count > 0)
									{
										LookupCache.FillContactColumns(contactTarget, clients, this.fieldColumns, connectionKey);
									}
									foreach (ContactFieldSync.ContactTarget target in waitingContacts)
									{
										if (target.AddressId == clients.Contact_Number)
										{
											target.Parent = contactTarget;
											if (this.fieldColumns.Count > 0)
											{
												LookupCache.CopyAddressColumns(target, this.fieldColumns);
											}
										}
									}
								}
								else
								{
									// A contact with no address of its own falls back to the
									// client's contact 0 record, kept in clientTarget, as its parent.
									if (clients.Contact_Number > 0 && clients.Address_Id == 0)
									{
										contactTarget.Parent = clientTarget;
									}
									if (this.fieldColumns.Count > 0)
									{
										LookupCache.FillContactColumns(contactTarget, clients, this.fieldColumns, connectionKey);
									}
									if (clients.Address_Id > 0)
									{
										contactTarget.AddressId = clients.Address_Id;
										waitingContacts.Add(contactTarget);
									}
									else
									{
										batch.Add(contactTarget.ClientId + ResourceStringDecoder.LookupString(26328) + contactTarget.ContactNumber.ToString(), contactTarget);
									}
									// The contact 0 target is kept as clientTarget, so later
									// contacts without an address can take it as their parent.
									if (contactTarget.ContactNumber == 0U)
									{
										clientTarget = contactTarget;
									}
								}
								newRows += 1U;
								lastTarget = contactTarget;
							}
						}
						while (clients.GetNext());
						// initialBatchSize keeps the batch size from before any growth. A batch with fewer
						// distinct plus repeated rows than that is taken as the last one.
						if (newRows + num3 < initialBatchSize)
						{
							moreBatches = false;
						}
					}
					clients.EndSelect();
					// The last target read, whether skipped into the batch or left waiting, sets
					// the client id and contact number the next pass resumes from.
					if (lastTarget != null)
					{
						lastId = lastTarget.ClientId;
						lastContactNumber = lastTarget.ContactNumber;
					}
					// On the last batch no later row will flush the waiting contacts, so they are
					// added here. Otherwise they carry over to the next batch through waitingContacts.
					if (!moreBatches)
					{
						foreach (ContactFieldSync.ContactTarget target in waitingContacts)
						{
							batch.Add(target.ClientId + ResourceStringDecoder.LookupString(26328) + target.ContactNumber.ToString(), target);
						}
						waitingContacts.Clear();
					}
					// Report flags are filled only when LoadClientDetails found at least one
					// target needing a name or territory lookup.
					if (ContactFieldSync.LoadClientDetails(batch, database, host, clients))
					{
						foreach (ContactFieldSync.ContactTarget target in batch.Values)
						{
							LookupCache.FillReportFlags(target, this.fieldColumns);
						}
					}
				}
				if (this.clientType == 32)
				{
					iCSCase.Clear();
					iCSCase.SetMinValue(ResourceStringDecoder.LookupString(26158), startId, false);
					iCSCase.SetSortOrder(ResourceStringDecoder.LookupString(26158));
					if (iCSCase.Select((int)batchSize))
					{
						moreBatches = true;
						do
						{
							// Case targets use the case id as ClientId and contact number 0, and
							// are keyed with the fixed suffix.
							ContactFieldSync.ContactTarget caseTarget = new ContactFieldSync.ContactTarget(iCSCase.Case_Id, 0U);
							if (this.fieldColumns.Count > 0)
							{
								LookupCache.FillCaseColumns(caseTarget, iCSCase, this.fieldColumns, connectionKey);
							}
							batch.Add(caseTarget.ClientId + ResourceStringDecoder.LookupString(26313), caseTarget);
							lastTarget = caseTarget;
							num3 += 1U;
						}
						while (iCSCase.GetNext());
						// A batch shorter than batchSize means the cases are exhausted.
						if (num3 < batchSize)
						{
							moreBatches = false;
						}
					}
					iCSCase.EndSelect();
					// lastId moves only when the batch got rows. An empty batch also left
					// moreBatches false, so the loop ends.
					if (batch.Count > 0)
					{
						lastId = lastTarget.ClientId;
					}
				}
				if (this.clientType == 32768)
				{
					opportunity.Clear();
					opportunity.SetMinValue(ResourceStringDecoder.LookupString(26198), startId, false);
					opportunity.SetSortOrder(ResourceStringDecoder.LookupString(26198));
					if (opportunity.Select((int)batchSize))
					{
						moreBatches = true;
						do
						{
							ContactFieldSync.ContactTarget opportunityTarget = new ContactFieldSync.ContactTarget(opportunity.Opp_Id, 0U);
							if (this.fieldColumns.Count > 0)
							{
								LookupCache.FillOpportunityColumns(opportunityTarget, opportunity, this.fieldColumns, connectionKey);
							}
							batch.Add(opportunityTarget.ClientId + ResourceStringDecoder.LookupString(26313), opportunityTarget);
							lastTarget = opportunityTarget;
							num3 += 1U;
						}
						while (opportunity.GetNext());
						if (num3 < batchSize)
						{
							moreBatches = false;
						}
					}
					opportunity.EndSelect();
					if (batch.Count > 0)
					{
						lastId = lastTarget.ClientId;
					}
					if (ContactFieldSync.LoadOpportunityDetails(batch, database, host, opportunity))
					{
						foreach (ContactFieldSync.ContactTarget target in batch.Values)
						{
							// Numeric columns are filled only when some opportunity target had a
							// lookup key.
							LookupCache.FillNumericColumns(target, this.fieldColumns);
						}
					}
				}
				if (this.clientType == 256)
				{
					campaignData.Clear();
					campaignData.SetMinValue(ResourceStringDecoder.LookupString(26201), startId, false);
					campaignData.SetSortOrder(ResourceStringDecoder.LookupString(26201));
					if (campaignData.Select((int)batchSize))
					{
						moreBatches = true;
						do
						{
							ContactFieldSync.ContactTarget campaignTarget = new ContactFieldSync.ContactTarget(campaignData.CampID, 0U);
							if (this.fieldColumns.Count > 0)
							{
								LookupCache.FillCampaignColumns(campaignTarget, campaignData, this.fieldColumns, connectionKey);
							}
							batch.Add(campaignTarget.ClientId + ResourceStringDecoder.LookupString(26313), campaignTarget);
							lastTarget = campaignTarget;
							num3 += 1U;
						}
						while (campaignData.GetNext());
						if (num3 < batchSize)
						{
							moreBatches = false;
						}
					}
					campaignData.EndSelect();
					if (batch.Count > 0)
					{
						lastId = lastTarget.ClientId;
					}
					if (ContactFieldSync.LoadCampaignDetails(batch, database, host, campaignData))
					{
						foreach (ContactFieldSync.ContactTarget target in batch.Values)
						{
							// Name columns are filled only when some campaign target had a step or
							// team key.
							LookupCache.FillNameColumns(target, this.fieldColumns);
						}
					}
				}
				// Reads the existing detail rows that feed the formula. The filter holds one
				// Type_Id per detail column, found by looking up a field named first offset,
				// separator, second offset. It is limited to client ids from startId to lastId and
				// sorted by client, then contact. Kind 4 sets a minimum contact number of 0, kinds
				// below 4 keep only contact 0, and kinds 5 to 7 add no contact filter.
				if (this.detailColumns.Count > 0)
				{
					detail.Clear();
					detail.SubFilterStart(false, false);
					foreach (FormulaProgram.ColumnInstruction column in this.detailColumns)
					{
						detail.SubFilterStart(true, false);
						string offsetKey = column.FirstOffset.ToString() + ResourceStringDecoder.LookupString(25424) + column.SecondOffset.ToString();
						MetadataToken token = LookupCache.FindFieldByName(offsetKey, connectionKey);
						detail.Type_Id = token.Ordinal;
						detail.SubFilterEnd();
					}
					detail.SubFilterEnd();
					detail.SetRange(ResourceStringDecoder.LookupString(26166), startId, lastId);
					detail.SetSortOrder(ResourceStringDecoder.LookupString(26166));
					detail.SetSortOrder(ResourceStringDecoder.LookupString(26176));
					if (this.clientType <= 7L)
					{
						if (this.clientType == 4L)
						{
							detail.SetMinValue(ResourceStringDecoder.LookupString(26176), 0, false);
						}
						else
						{
							if (this.clientType < 4L)
							{
								detail.Contact_Number = 0;
							}
						}
					}
					if (detail.Select(0))
					{
						ContactFieldSync.ContactTarget detailTarget = null;
						do
						{
							// Rows arrive grouped by client and contact, so a change of either
							// closes the previous target with JoinListValues and starts the next
							// one.
							if (detailTarget == null || !detailTarget.ClientId.Equals(detail.Client_Id) || unchecked((long)detailTarget.ContactNumber) != (long)detail.Contact_Number)
							{
								if (detailTarget != null)
								{
									this.JoinListValues(detailTarget, listType);
								}
								string key = detail.Client_Id + ResourceStringDecoder.LookupString(26328) + detail.Contact_Number.ToString();
								// Rows for records not in this batch are passed over by setting
								// detailTarget to null.
								if (batch.ContainsKey(key))
								{
									detailTarget = batch[key];
									// Values is rebuilt with one null slot per detail column. A
									// slot index is the column position taken from rangeIndexes.
									detailTarget.Values = new List<object>(this.detailColumns.Count);
									for (int i = 0; i < this.detailColumns.Count; i++)
									{
										detailTarget.Values.Add(null);
									}
								}
								else
								{
									detailTarget = null;
								}
							}
							// Only rows whose type id maps to a slot are stored. The id is cast to
							// ushort for the lookup.
							if (detailTarget != null && rangeIndexes.ContainsKey((ushort)detail.Type_Id))
							{
								object detailValue = ContactFieldSync.ReadDetailValue(detail);
								if (detailValue != null)
								{
									try
									{
										int slot = rangeIndexes[(ushort)detail.Type_Id];
										// The first string stored in a slot counts one fill. A
										// second string turns the slot into a List<string> and
										// later ones are appended, without counting again. A
										// non-string value is stored directly and counts a fill
										// each time.
										if (detailTarget.Values[slot] != null && detailValue is string)
										{
											if (detailTarget.Values[slot].GetType().Equals(listType))
											{
												List<string> strings = (List<string>)detailTarget.Values[slot];
												strings.Add((string)detailValue);
											}
											else
											{
												List<string> strings = new List<string>();
												strings.Add((string)detailTarget.Values[slot]);
												strings.Add((string)detailValue);
												detailTarget.Values[slot] = strings;
											}
										}
										else
										{
											detailTarget.Values[slot] = detailValue;
											detailTarget.FilledCount++;
										}
									}
									catch
									{
									}
								}
							}
						}
						while (detail.GetNext());
						if (detailTarget != null)
						{
							this.JoinListValues(detailTarget, listType);
						}
					}
					detail.EndSelect();
				}
				// Write phase for each target of the batch. A target that got no detail rows is
				// given null slots and defaults through JoinListValues. The program is evaluated
				// only when FilledCount reaches the detail column count, so with no detail columns
				// every target is evaluated. Otherwise the target's existing result row is
				// deleted.
				foreach (ContactFieldSync.ContactTarget target in batch.Values)
				{
					int columnCount = this.detailColumns.Count;
					if (target.Values == null)
					{
						target.Values = new List<object>(columnCount);
						for (int i = 0; i < columnCount; i++)
						{
							target.Values.Add(null);
						}
						this.JoinListValues(target, listType);
					}
					detail.Clear();
					detail.Client_Id = target.ClientId;
					detail.Contact_Number = unchecked((int)target.ContactNumber);
					detail.Type_Id = this.typeId;
					bool remove = false;
					object value = null;
					if (target.FilledCount < columnCount)
					{
						remove = true;
					}
					else
					{
						value = this.program.Evaluate(target);
						this.NormalizeValue(ref value);
						if (value == null)
						{
							remove = true;
						}
					}
					if (detail.Select(1))
					{
						if (remove)
						{
							detail.Delete();
						}
						else
						{
							object existing = ContactFieldSync.ReadDetailValue(detail);
							if (!existing.Equals(value))
							{
								this.WriteDetailValue(detail, value);
								detail.Update();
							}
						}
						detail.EndSelect();
					}
					else
					{
						if (!remove)
						{
							detail.Clear();
							detail.Client_Id = target.ClientId;
							detail.Contact_Number = unchecked((int)target.ContactNumber);
							detail.Type_Id = this.typeId;
							this.WriteDetailValue(detail, value);
							detail.Insert();
						}
					}
					// Counts every target handled, whether or not a row changed. The callback
					// receives this running total across batches.
					recordsDone += 1;
				}
				// No sleep follows the final batch.
				if (moreBatches)
				{
					Thread.Sleep((int)delay);
				}
				if (progressCallback.ToInt64() != 0L)
				{
					// The callback arrives as an unmanaged function pointer. A zero pointer means
					// no progress reporting, and otherwise it is turned into a delegate after each
					// batch.
					UdfCalculation.ProgressCallback callback = (UdfCalculation.ProgressCallback)Marshal.GetDelegateForFunctionPointer(progressCallback, typeof(UdfCalculation.ProgressCallback));
					callback(recordsDone);
				}
			}
			if (clients != null)
			{
				ComObjects.Release(clients);
			}
			if (opportunity != null)
			{
				ComObjects.Release(opportunity);
			}
			if (iCSCase != null)
			{
				ComObjects.Release(iCSCase);
			}
			if (campaignData != null)
			{
				ComObjects.Release(campaignData);
			}
			if (detail != null)
			{
				ComObjects.Release(detail);
			}
		}
	}

	/// <summary>
	/// Reads a detail row's value by its own style flags, using the same bit order as the
	/// constructor. Both bits 256 and 512 give the string column, 256 alone the parsed date, and
	/// 512 alone the number. A style of 256 or more with neither bit, such as 1024, gives null. A
	/// style below 256 gives Table_Item.
	/// </summary>
	public static object ReadDetailValue(IDetail detail)
	{
		int style_Id = detail.Style_Id;
		object result;
		if ((style_Id & 768) == 768)
		{
			result = detail.AlphaNumericCol;
		}
		else
		{
			if ((style_Id & 256) == 256)
			{
				result = LookupCache.ParseDateOrDefault(detail.DateCol);
			}
			else
			{
				if ((style_Id & 512) == 512)
				{
					result = detail.NumericCol;
				}
				else
				{
					if (style_Id >= 256)
					{
						result = null;
					}
					else
					{
						result = detail.Table_Item;
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Writes by the configured return type, not by the row's style. Casts assume the value has the
	/// matching type. The date is written as year, month and day joined by a fixed separator
	/// without padding, so month 3 and day 5 appear as "3" and "5". TYPE_UNKNOWN writes nothing.
	/// </summary>
	private void WriteDetailValue(IDetail detail, object value)
	{
		if (this.returnType == ReturnType.TYPE_STRING)
		{
			detail.AlphaNumericCol = (string)value;
		}
		else
		{
			if (this.returnType == ReturnType.TYPE_DATE)
			{
				DateTime dateTime = (DateTime)value;
				detail.DateCol = dateTime.Year.ToString() + ResourceStringDecoder.LookupString(26227) + dateTime.Month.ToString() + ResourceStringDecoder.LookupString(26227) + dateTime.Day.ToString();
			}
			else
			{
				if (this.returnType == ReturnType.TYPE_NUMERIC)
				{
					detail.NumericCol = (double)value;
				}
			}
		}
	}

	/// <summary>
	/// Per-record state carried through RunSync and the loaders: the record key, formula inputs,
	/// and lookup ids with the names found for them. A zero id or an empty string means no lookup.
	/// The Load*Details methods fill the matching name fields.
	/// </summary>
	public class ContactTarget
	{
		public ContactTarget(string clientId, uint contactNumber)
		{
			this.ClientId = clientId;
			this.ContactNumber = contactNumber;
			this.ValueList = new List<object>();
			this.Values = null;
			this.FilledCount = 0;
			this.Parent = null;
			this.AddressId = 0;
			this.ContactName = "";
			this.LinkedContactNumber = 0;
			this.TerritoryName = "";
			this.TerritoryId = 0;
			this.StrategyName = "";
			this.StrategyId = 0;
			this.TeamName = "";
			this.TeamId = 0;
			this.StepName = "";
			this.StepId = 0;
			this.LinkClientId = "";
			this.LinkContactNumber = 0;
			this.LinkName = "";
			this.Amount = 0.0;
			this.CurrencyId = "";
			this.RateDate = "";
		}

		public string ClientId;

		public uint ContactNumber;

		public List<object> ValueList;

		/// <summary>
		/// Null until the detail pass or the write loop sizes it to the detail column count. A slot
		/// holds one value, a List&lt;string&gt; while strings are being collected, or null.
		/// </summary>
		public List<object> Values;

		/// <summary>
		/// Number of slots given a value or default. The write step compares it with the detail
		/// column count to choose between evaluating and deleting.
		/// </summary>
		public int FilledCount;

		/// <summary>
		/// The parent-type row for a contact with an address, or the client's contact 0 target for
		/// a contact without one.
		/// </summary>
		public ContactFieldSync.ContactTarget Parent;

		/// <summary>
		/// A nonzero value holds the contact in the waiting list until a parent-type row with this
		/// contact number is seen or the client changes.
		/// </summary>
		public int AddressId;

		public string ContactName;

		/// <summary>
		/// Above 0, the contact name is looked up under the same ClientId with this contact number.
		/// </summary>
		public int LinkedContactNumber;

		public string TerritoryName;

		public int TerritoryId;

		public int StrategyId;

		public string StrategyName;

		/// <summary>
		/// 65535 makes anyLookup true but is never looked up.
		/// </summary>
		public int TeamId;

		public string TeamName;

		public int StepId;

		public string StepName;

		public string LinkClientId;

		public int LinkContactNumber;

		public string LinkName;

		/// <summary>
		/// Divided in place by the chosen rate when CurrencyId is set and the amount is nonzero.
		/// </summary>
		public double Amount;

		public string CurrencyId;

		/// <summary>
		/// Compared as a string with the first 10 characters of each effective date. When empty,
		/// the last key in sort order is used.
		/// </summary>
		public string RateDate;
	}
}
