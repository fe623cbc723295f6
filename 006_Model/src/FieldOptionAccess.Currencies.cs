using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Valraria.Model;
using Valraria.Model.Access;

/// <summary>
/// Provides access to field options&#46;
/// </summary>
partial class FieldOptionAccess : AccessBase, IFieldOptionAccess, IAccess, IDisposable, IFieldOptionStringHandler, IFieldOptionIntegerHandler, IFieldOptionStringItem2Handler, IFieldOptionTerritoryHandler, IFieldOptionProcessHandler, IFieldOptionSalesProcessHandler, IFieldOptionLocationHandler, IFieldOptionResourceHandler, IFieldOptionApptUserHandler, IFieldOptionCalendarLegendLocationHandler, IFieldOptionCalendarLegendUserHandler, IFieldOptionUdfOptionHandler, IFieldOptionStringEnumOptionHandler, IFieldOptionUdfItemOptionHandler, IFieldOptionCurrecnyCodeHandler, IFieldOptionCurrencyISOCodeHandler
{
	/// <summary>
	/// Read a collection of <see cref="IStringEnumOption"/> from the database &#46;
	/// </summary>
	/// <param name="typeId">The udf field type Id</param>
	/// <param name="scope">Read data narrowed to scope &#46;</param>
	public IEnumerable<IStringEnumOption> ReadStringEnumOptions(int typeId, IScope scope)
	{
		List<IStringEnumOption> collection = new List<IStringEnumOption>();
		UdfItemSchema fsch = new UdfItemSchema(this.Context, new FieldCode("MarketList"), ClientType.Default, new Valraria.Model.Access.UdfDefinitionRecord());
		ReadOption option = new ReadOption(0);
		// Items come back ordered by RowPos so option lists keep their defined positions.
		option.SortOrder.Add(new ReadOption.FieldSortOrder("RowPos", SortOrderType.Ascending));
		Scope predefinedScope = new Scope();
		predefinedScope.SetScope(scope);
		// A caller asking only for the numeric data type still needs UdfDataType read, so it is
		// added to the copied scope; the caller's scope itself stays unchanged.
		if (!predefinedScope.Contains("UdfDataType") && scope.Contains("UdfDataTypeInNumeric"))
		{
			predefinedScope.Add("UdfDataType");
		}
		using (IUdfItemDefinitionSearcher search = this.Context.CreateAccess<IUdfItemDefinitionSearcher>(null, LockModeType.NoLock))
		{
			// When Read returns false the empty list is returned, never null.
			if (search.Read(typeId, fsch, predefinedScope, null,  option))
			{
				foreach (var item in search)
				{
					IStringEnumOption option2 = new StringEnumOption();
					// Fields outside the requested scope stay unset on the option, so callers must
					// not rely on Key or DisplayValue unless they asked for them.
					if (scope.Contains("Key"))
					{
						option2.Key = new StringItemKey(item.Key.Value);
					}
					// Either name selects the description, since DisplayValue is filled from
					// UdfItemDescription.
					if (scope.Contains("DisplayValue") || scope.Contains("UdfItemDescription"))
					{
						option2.DisplayValue = ((IMultiValue)item).Property<IStringValue>("UdfItemDescription").Value;
					}
					collection.Add(option2);
				}
			}
		}
		return collection;
	}

	/// <summary>
	/// Read a collection of IUdfItem from the database &#46;
	/// </summary>
	/// <param name="fsch">The definition schema of the udf field</param>
	/// <param name="scope">Read data narrowed to scope &#46;</param>
	public IEnumerable<IUdfItem> ReadUdfItems(UdfItemSchema fsch, IScope scope)
	{
		List<IUdfItem> collection = new List<IUdfItem>();
		ReadOption option = new ReadOption(0);
		option.SortOrder.Add(new ReadOption.FieldSortOrder("RowPos", SortOrderType.Ascending));
		using (IUdfItemDefinitionSearcher search = this.Context.CreateAccess<IUdfItemDefinitionSearcher>(null, LockModeType.NoLock))
		{
			// Unlike ReadStringEnumOptions, the scope is passed through as given and the items are
			// returned without conversion.
			if (search.Read(fsch.TypeId, fsch, scope, null,  option))
			{
				collection.AddRange(search);
			}
		}
		return collection;
	}
	
	/// <summary>
	/// Read Currencies
	/// </summary>
	/// <param name="fsch">The definition schema of the field</param>
	/// <param name="corporate">Indicating whether to read the corporate currency data</param>
	/// <param name="options">The read options</param>
	public IEnumerable<IStringValue> ReadCurrencies(StringSchema fsch, bool corporate, FieldOption options)
	{
		// Iterator method: the command and query do not run until the caller enumerates, and the
		// connection must still be open then. Stopping enumeration early disposes the reader and
		// command.
		using (var command = Connection.CreateCommand())
		{
			var compiler = new FieldSchemaTable(Context, command, "ReadCurrencies");
			var stringBuilder = new StringBuilder(1024);
			compiler.RequireField("CurrencyCode");

			var columns = new List<string>(8);
			// Filters on the corporate flag, so corporate and non-corporate currencies are read
			// separately and are never mixed in one result.
			columns.Add(string.Format("{0}.CurrCorp = {1}", compiler.FindOrAddField(SqlTable.Currency).Name, corporate ? 1 : 0));
			var predicateString = SqlClauseBuilder.JoinNonEmpty(PredicateCode.And, columns);
			// Sorting by currency code keeps the list order stable for callers.
			var orderBy = string.Format("ORDER BY {0}", compiler.FindOrAddField(SqlField.CurrencyCode).Name);
			compiler.AppendSelectWithOptions(stringBuilder, null);
			compiler.AppendTableHeader(stringBuilder);
			compiler.AppendBlock2(stringBuilder, predicateString);
			compiler.AppendBlock(stringBuilder, orderBy);

			command.CommandText = stringBuilder.ToString();
			using (var reader = command.ExecuteReader())
			{
				if (reader.HasRows)
				{
					while (reader.Read())
					{
						// Rows whose first column is null are skipped, so the result can hold
						// fewer items than the query returned.
						var fieldValue = SecureRecordBase.DataColumn.ToStringOrDefault(reader[0], null);
						if (fieldValue == null)
							continue;

						var value = fsch.CreateObject<IStringValue>();
						value.Value = fieldValue;
						yield return value;
					}
				}
			}
		}
	}

	/// <summary>
	/// Read Currency ISO Codes
	/// </summary>
	/// <param name="fsch">The definition schema of the field</param>
	/// <param name="corporate">Indicating whether to read the corporate currency data</param>
	/// <param name="options">The read options</param>
	public IEnumerable<CurrencyISOCode> ReadCurrencyISOCodes(CurrencyISOCodeSchema fsch, bool corporate, FieldOption options)
	{
		// Iterator method: nothing runs until enumeration. The corporate flag is not used in this
		// query.
		using (var command = Connection.CreateCommand())
		{
			var compiler = new FieldSchemaTable(Context, command, "ReadCurrencyISOCodes");
			var stringBuilder = new StringBuilder(1024);
			compiler.RequireField("CurrencyISOCode");

			var columns = new List<string>(8);
			columns.Add(string.Format("{0}.Lkssid = '#23QPT*'", compiler.FindOrAddField(SqlTable.LocaleTable).Name));
			var predicateString = SqlClauseBuilder.JoinNonEmpty(PredicateCode.And, columns);
			compiler.AppendSelectWithOptions(stringBuilder, null);
			compiler.AppendTableHeader(stringBuilder);
			compiler.AppendBlock2(stringBuilder, predicateString);

			command.CommandText = stringBuilder.ToString();
			using (var reader = command.ExecuteReader())
			{
				if (reader.HasRows)
				{
					while (reader.Read())
					{
						// The first column becomes the region name and rows lacking it are
						// skipped; the second and third columns may still come back null.
						var fieldValue = SecureRecordBase.DataColumn.ToStringOrDefault(reader[0], null);
						if (fieldValue == null)
							continue;

						var fsch7 = new CurrencyISOCode(fsch);
						fsch7.RegionName = fieldValue;
						fsch7.CurrencySymbol = SecureRecordBase.DataColumn.ToStringOrDefault(reader[1], null);
						fsch7.ISOSymbol = SecureRecordBase.DataColumn.ToStringOrDefault(reader[2], null);
						yield return fsch7;
					}
				}
			}
		}
	}

	/// <summary>
	/// Retrieve currency ISO codes from the regions known to the system &#46;
	/// </summary>
	public IEnumerable<CurrencyISOCode> ReadCurrencyISOCodes(CurrencyISOCodeSchema fsch, FieldOption options)
	{
		// One option per distinct ISO currency symbol; when several regions share a currency, the
		// first region met in culture order supplies the name and symbol. Distinct on culture name
		// first avoids building the same RegionInfo twice.
		return CultureInfo.GetCultures(CultureTypes.SpecificCultures)
			.Select<CultureInfo, string>(ci => ci.Name)
			.Distinct()
			.Select(name => new RegionInfo(name))
			.GroupBy(region => region.ISOCurrencySymbol)
			.Select(group => group.First())
			.Select(region => new CurrencyISOCode(fsch)
			{
				RegionName = region.EnglishName,
				CurrencySymbol = region.CurrencySymbol,
				ISOSymbol = region.ISOCurrencySymbol
			});
	}
	
	/// <summary>
	/// Release all resources occupied by this MaxAccess
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		base.Dispose(disposing);
	}

	void ApplySecurity(IAbEntrySearcher query)
	{
		query.SetSecurity(Context.Security);
	}

	bool IsCurrentUser(IUserObject query)
	{
		// Comparison goes through ModelHelpers.SysString, so its case and culture rules decide
		// what counts as the current user.
		return ModelHelpers.SysString.Equals(query.Key.Uid, Context.CurrentUserId);
	}
}
