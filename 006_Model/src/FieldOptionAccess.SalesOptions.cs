/*
 * Supplies option lists for sales fields: opportunity and campaign status values taken from enums,
 * reason codes read from the CodeLabel table, and sales team, territory and address-book entries
 * read through searchers created from the context. The enum lists create one schema object per
 * kept member. Reasons come from a raw SQL reader and are then filtered by an index mapped from
 * the entity type. The searcher lists run Read with the caller's clause and options and stream the
 * results while the searcher stays open. Every reader is an iterator, so no command or searcher
 * opens until the caller enumerates, and each is disposed when enumeration ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valraria.Model;
using Valraria.Model.Access;
using Query = Valraria.Model.Query;

internal partial class FieldOptionAccess : AccessBase, IFieldOptionAccess, IAccess, IDisposable, IFieldOptionStringHandler, IFieldOptionIntegerHandler, IFieldOptionStringItem2Handler, IFieldOptionTerritoryHandler, IFieldOptionProcessHandler, IFieldOptionSalesProcessHandler, IFieldOptionLocationHandler, IFieldOptionResourceHandler, IFieldOptionApptUserHandler, IFieldOptionCalendarLegendLocationHandler, IFieldOptionCalendarLegendUserHandler, IFieldOptionUdfOptionHandler, IFieldOptionStringEnumOptionHandler, IFieldOptionUdfItemOptionHandler, IFieldOptionCurrecnyCodeHandler, IFieldOptionCurrencyISOCodeHandler
{
	#region IFieldOptionIntegerHandler Members
    /// <summary>
    /// Yields one integer value from the given schema for each opportunity Status member whose
    /// numeric value is not 0, in the order Enum.GetValues returns them.
    /// </summary>
    IEnumerable<IIntegerValue> IFieldOptionIntegerHandler.Select(MxFieldSchema integerSchema)
    {
        foreach(var status in Enum.GetValues(typeof(OpportunitySchema.Status)))
        {
            var e = (OpportunitySchema.Status)status;
            if ((int)e == 0)
                continue;

            var integerValue = integerSchema.CreateObject<IIntegerValue>();
            integerValue.Value=(int)e;
            yield return integerValue;
        }
    }

    /// <summary>
    /// Campaign statuses are listed in the same way, except that Updated, CompleteWithFailure and
    /// Failed are left out of the options.
    /// </summary>
    private IEnumerable<IIntegerValue> SelectCampaignStatuses(MxFieldSchema integerSchema)
	{
		foreach (var status in Enum.GetValues(typeof(CampaignSchema.Status)))
		{
			var e = (CampaignSchema.Status)status;
			switch (e)
			{
				case CampaignSchema.Status.Updated:
				case CampaignSchema.Status.CompleteWithFailure:
				case CampaignSchema.Status.Failed:
					// Here continue moves to the next enum member and skips the yield, while break
					// only leaves the switch.
					continue;
				default:
					break;
			}

			var integerValue = integerSchema.CreateObject<IIntegerValue>(x => x.Value = (int)e);
			yield return integerValue;
		}
	}

    #endregion

    #region IFieldOptionStringItem2Handler

	/// <summary>
	/// Fills the schema's cache on first use with the full, unfiltered reason list. The yielded
	/// values are then narrowed to reasons whose third item equals the index that MapReasonStatus
	/// gives for entityType. A mapped index of 0 keeps every reason, and each yielded value holds
	/// the reason's RecID.
	/// </summary>
	IEnumerable<ILongValue> IFieldOptionAccess.ReadReasons(OpportunitySchema.ReasonSchema reasonSchema, int entityType)
	{
        // ToList runs the query once, so the same rows feed both the cache and the filter.
        var reasons = ReadReasons().ToList();
		if(!reasonSchema.Cached)
        {
            reasonSchema.Cache(reasons);
        }

        var targetIndex = this.MapReasonStatus(entityType);
        if (targetIndex != 0)
            reasons = reasons.Where(x => x.Item3 == targetIndex).ToList();

        foreach (var reason in reasons)
        {
            yield return reasonSchema.CreateObject<ILongValue>(x => x.Value = reason.Item1);
        }
	}

	/// <summary>
	/// Streams CodeLabel rows in RecID order as (RecID, Text, indexid).
	/// </summary>
	public IEnumerable<Tuple<long, string, int>> ReadReasons()
	{
        using (var Cmd2 = this.Connection.CreateCommand())
        {
            Cmd2.CommandText = "SELECT RecID, Text, indexid from CodeLabel order by CodeLabel.RecID";
            using (var Rdr2 = Cmd2.ExecuteReader())
            {
                if (Rdr2.HasRows)
                {
                    while (Rdr2.Read())
                    {
                        long recID = SecureRecordBase.DataColumn.ToInt64Value(Rdr2[0], 0L);
                        string text = SecureRecordBase.DataColumn.ToStringValue(Rdr2[1], null);
                        // Rows whose RecID converts to 0 or whose text converts to null are
                        // skipped.
                        if (recID != 0 && text != null)
                        {
                            int index = SecureRecordBase.DataColumn.ToInt32Value(Rdr2[2], null);
                            yield return new Tuple<long, string, int>(recID, text, index);
                        }
                    }
                }
            }
        }
	}

	#endregion

	#region IFieldOptionTerritoryHandler

	/// <summary>
	/// Yields a default team first, keyed 65535, with its name fields set empty only when the scope
	/// contains them. The searcher's matches follow.
	/// </summary>
	IEnumerable<ISalesTeamObject> IFieldOptionAccess.ReadSalesTeam(SalesTeamSchema territorySchema, IScope scope, Query.Clause clause, FieldOption option)
	{
		var defaultTerritory = territorySchema.CreateObject<ISalesTeamObject>();
		if(scope.Contains(SalesTeamSchema.PrimaryKeyField.Name))
			defaultTerritory.Key.Assign(65535);
		if (scope.Contains(SalesTeamSchema.LookupNameField.Name))
			((IMultiValue)defaultTerritory).Property<IStringValue>(SalesTeamSchema.LookupNameField.Name).Value = string.Empty;
		if (scope.Contains(StringTableLoader.GetString(16462)))
			((IMultiValue)defaultTerritory).Property<StringValue>(StringTableLoader.GetString(16462)).Value = string.Empty;
		yield return defaultTerritory;

		// When the caller's option has no sort order, one is added to that same option object, so
		// the change remains on it after the call.
		if (!option.HasSortOrder)
			option.AddFieldOrder(SalesTeamSchema.LookupNameField.Name, StringTableLoader.GetString(89514));

        using (var searcher = this.Context.CreateAccess<ISalesTeamSearcher>())
        {
            // The caller's clause and, when Context.ImGod is false, a restriction to the current
            // user's id are joined with AND.
            var Clause = new Valraria.Model.Query.LogicalClause("AND");
            Clause.Clauses.Add(clause);
            if (!Context.ImGod)
                Clause.Clauses.Add(new Query.UidKeyClause(UidSchema.UserIdField.Name, territorySchema[UidSchema.UserIdField.Name], Context.CurrentUserId));

            // If Read returns false, only the default team is produced.
            if (searcher.Read(territorySchema, scope, Clause, option ))
                foreach (var territory in searcher)
                    yield return territory;
        }
    }

	/// <summary>
	/// The territories that the clause selects, read through the territory searcher.
	/// </summary>
	public IEnumerable<ITerritoryObject> ReadTerritory(TerritorySchema schema, IScope scope, Query.Clause q, FieldOption options)
	{
		using (var searcher = this.Context.CreateAccess<ITerritorySearcher>())
		{
			if (searcher.Read(schema, scope, q, options))
				foreach (var territory in searcher)
					yield return territory;
		}
	}

	/// <summary>
	/// The address-book entries that the clause selects, read through the entry searcher under the
	/// context's security.
	/// </summary>
	public IEnumerable<IAbEntryObject> ReadAbEntry(AbEntrySchema schema, IScope scope, Query.Clause q, FieldOption options)
	{
		using (var searcher = this.Context.CreateAccess<IAbEntrySearcher>(s => s.SetSecurity(Context.Security)))
		{
			if (searcher.Read(schema, scope, q, options))
				foreach (var entry in searcher)
					yield return entry;
		}
	}

    #endregion
}
