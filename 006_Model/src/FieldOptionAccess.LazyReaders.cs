/*
 * Lazily streams process setups, process stage setups and currency codes as iterator methods, so
 * no searcher, command or reader opens until a caller enumerates, and each stays open until that
 * enumeration ends or is disposed. Setup readers go through searchers from the shared Context.
 * Currency readers run SQL on the shared Connection.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;

internal partial class FieldOptionAccess : AccessBase, IFieldOptionAccess
{
	private IEnumerable<IProcessSetupObject> ReadProcessSetups(ProcessSetupSchema schema, IScope scope, Clause clause, FieldOption options)
	{
		// A default field order is added only when the caller set none, so the result order is
		// still fixed.
		if (!options.HasSortOrder)
		{
			options.AddFieldOrder(StringTableLoader.GetString(17891), StringTableLoader.GetString(89514));
		}
		using (IProcessSetupSearcher p = Context.CreateAccess<IProcessSetupSearcher>(null, null))
		{
			// When Read returns false the sequence is simply empty.
			if (p.Read(schema, scope, BuildProcessClause(schema, clause, options), options))
			{
				using (IEnumerator<IProcessSetupObject> enumerator = p.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						IProcessSetupObject i = enumerator.Current;
						yield return i;
					}
				}
			}
		}
	}

	private IEnumerable<IProcessStageSetupObject> ReadProcessStageSetups(ProcessStageSetupSchema schema, IScope scope, ProcessSetupKey parentKey, Clause clause, FieldOption options)
	{
		// Wraps the caller's clause and a key clause on parentKey in one logical clause, so only
		// stages of that parent process are read.
		LogicalClause where = new LogicalClause(StringTableLoader.GetString(39371));
		where.Clauses.Add(clause);
		where.Clauses.Add(new MxEntityKeyClause(StringTableLoader.GetString(18245), (KeySchema)schema[StringTableLoader.GetString(46708)], parentKey));
		if (!options.HasSortOrder)
		{
			options.SortOrder.Add(new ReadOption.FieldSortOrder(StringTableLoader.GetString(26345), StringTableLoader.GetString(89514)));
		}
		using (IProcessStageSetupSearcher p = Context.CreateAccess<IProcessStageSetupSearcher>(null, null))
		{
			if (p.Read(schema, scope, where, options))
			{
				using (IEnumerator<IProcessStageSetupObject> enumerator = p.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						IProcessStageSetupObject i = enumerator.Current;
						yield return i;
					}
				}
			}
		}
	}

	private IEnumerable<IStringValue> ReadCurrencyCodes(StringSchema schema, bool yieldEmpty)
	{
		// With yieldEmpty the caller gets exactly one placeholder value and the database is never
		// queried.
		if (yieldEmpty)
		{
			yield return new StringValue(StringTableLoader.GetString(162926));
			yield break;
		}
		using (SqlCommand command = Connection.CreateCommand())
		{
			command.CommandText = StringTableLoader.GetString(163007);
			using (SqlDataReader reader = command.ExecuteReader())
			{
				if (reader.HasRows)
				{
					while (reader.Read())
					{
						// Each row becomes one string value taken from column 0.
						yield return schema.CreateObject<IStringValue>(delegate(IStringValue c)
						{
							c.Value = reader.GetString(0);
						});
					}
				}
			}
		}
	}

	private IEnumerable<CurrencyISOCode> ReadSiteCurrencyISOCodes(CurrencyISOCodeSchema schema, FieldOption option, bool defaultMode)
	{
		string corporateCode = Context.CorporateCurrencyCode;
		CurrencyISOCode currencyISOCode = null;
		// If several codes match the corporate code, the loop keeps the last one.
		foreach (CurrencyISOCode i in ReadCurrencyISOCodes(schema, option).Where(c => ModelHelpers.SysString.Equal(c.Property<IStringValue>(StringTableLoader.GetString(162922)).Value, corporateCode)))
		{
			currencyISOCode = i;
		}
		// No matching row yields a built entry carrying the corporate code and an empty symbol.
		if (currencyISOCode == null)
		{
			currencyISOCode = schema.CreateObject<CurrencyISOCode>();
			currencyISOCode.Property<StringValue>(StringTableLoader.GetString(31494)).Value = corporateCode;
			currencyISOCode.Property<StringValue>(StringTableLoader.GetString(16462)).Value = "";
		}
		// The corporate entry always comes first, and in defaultMode it is the only one.
		yield return currencyISOCode;
		if (defaultMode)
		{
			yield break;
		}
		using (SqlCommand command = Connection.CreateCommand())
		{
			command.CommandText = StringTableLoader.GetString(162935);
			using (SqlDataReader reader = command.ExecuteReader())
			{
				while (reader.Read())
				{
					// A null ISO code stays null, so the row is skipped below, while a null symbol
					// becomes an empty string.
					string isoCode = SecureRecordBase.DataColumn.ToStringOrDefault(reader.IsDBNull(0) ? null : reader.GetString(0), null);
					string symbol = SecureRecordBase.DataColumn.ToStringValue(reader.IsDBNull(1) ? "" : reader.GetString(1), "");
					// Skipping the corporate code keeps it from appearing twice, since it was
					// already yielded first.
					if (!string.IsNullOrEmpty(isoCode) && !ModelHelpers.SysString.Equal(isoCode, corporateCode))
					{
						CurrencyISOCode code = schema.CreateObject<CurrencyISOCode>();
						code.Property<StringValue>(StringTableLoader.GetString(31494)).Value = isoCode;
						code.Property<StringValue>(StringTableLoader.GetString(16462)).Value = symbol;
						yield return code;
					}
				}
			}
		}
	}
}
