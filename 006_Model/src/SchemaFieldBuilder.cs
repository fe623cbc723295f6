/*
 * Turns the field schemas of one record type into column bindings, SQL fragments and typed column
 * definitions for a query builder derived from UdfFieldQueryBase, with every name and format
 * string loaded by id through StringTableLoader. ResolveFieldType picks a builder by testing the
 * field's code in a fixed order, and each builder registers the columns it needs through
 * GetOrAddField, FindOrAddField or GetOrCreateField. CreateField then gives each requested column
 * name its SQL type and size, and ResolveColumnName maps lowered source names onto those names
 * through ColumnNameMap. OnBeforeBuild requires fields before the build, and the filter, link,
 * sort and grouping helpers read the same shared columns, so changing one column id affects
 * several paths.
 */
using Valraria.Model;
using static Valraria.Model.Access.ReadOption;
using Valraria.Model.Query;
using Valraria.Model.Security;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using ColumnBinding = SecureRecordBase.ColumnBinding;
using DataColumn = SecureRecordBase.DataColumn;
using TablelessDataColumn = SecureRecordBase.TablelessDataColumn;
using TypedAliasedName = SecureRecordBase.TypedAliasedName;
using SqlDbType = System.Data.SqlDbType;

/// <summary>
/// Maps address book entry fields onto query columns
/// </summary>
internal abstract class SchemaFieldBuilder : UdfFieldQueryBase
{
	// lowered source name -> column name
	private static readonly int[,] ColumnNameMap =
	{
		{ 41054, 33732 }, { 46814, 33748 }, { 41080, 33458 }, { 41070, 33451 },
		{ 85911, 33614 }, { 61675, 82741 }, { 61694, 82633 }, { 82875, 82648 },
		{ 46228, 36259 }, { 41077, 33440 }, { 46883, 33440 }, { 42968, 33317 },
		{ 85926, 33629 }, { 82804, 33185 }, { 46094, 33485 }, { 46742, 33505 },
		{ 32785, 28536 }, { 42967, 33308 }, { 42944, 33598 }, { 46725, 33634 },
		{ 46192, 33707 }, { 82808, 33381 }, { 82715, 84799 }, { 44029, 43850 },
		{ 82823, 33093 }, { 43002, 33155 }, { 46884, 33451 }, { 82838, 33320 },
		{ 42904, 33488 }, { 17855, 46846 }, { 82768, 33108 }, { 30973, 28584 },
		{ 40994, 33438 }, { 29187, 16566 }, { 44003, 43960 }, { 82789, 33386 },
		{ 82842, 33205 }, { 82858, 82744 }, { 82707, 28594 }, { 82701, 33254 },
		{ 46210, 36249 }, { 41012, 33527 }, { 42979, 33268 }, { 46235, 46846 },
		{ 40980, 30899 }, { 46830, 33363 }, { 40977, 33562 }, { 46756, 36174 },
		{ 40972, 33554 },
	};

	// fields required by a full build
	private static readonly int[] RequiredFieldIds =
	{
		46830, 41054, 46814, 46210, 46228, 82823, 82768, 46756, 41080, 40972,
		29187, 17855, 30973, 40994, 41012, 40980, 40977, 82374, 82377, 82406,
		46725, 42944, 46094, 46192, 82808, 82789, 82409, 82431, 42967, 32785,
		82316, 42904, 46742, 42968, 82838, 85911, 85926, 82335, 82338, 82367,
		82251, 82701, 42979, 43002, 82804, 82842, 61675, 61694, 82858, 82875,
		82272, 82298,
	};

	/// <summary>
	/// The base class gets the string of id 20788 along with the context, command and alias, all
	/// passed through unchanged.
	/// </summary>
	public SchemaFieldBuilder(IAccessContext context, SqlCommand command, string alias)
		: base(context, command, StringTableLoader.GetString(20788), alias)
	{
	}

	/// <summary>
	/// Tests run top to bottom and the first match returns, so their order decides which builder a
	/// field gets. Each cast assumes the schema object has the matching type and throws
	/// InvalidCastException otherwise. Any field that matches nothing goes to the base class.
	/// </summary>
	internal override ColumnBinding ResolveFieldType(MxFieldSchema field, IScope scope)
	{
		if (field.Code.Equals(StringTableLoader.GetString(16462)))
			return CreateStringColumn((StringSchema)field);
		if (field.Code.Equals(StringTableLoader.GetString(16642)))
			return BuildAddressBookSearch((AbEntrySchema)field, scope);
		if (field.Code.Any(StringTableLoader.GetString(16485)))
			return CreateAbEntryKeyColumn((KeySchema)field);
		if (field.Code.Equals(StringTableLoader.GetString(16762)))
			return BuildSecondarySearch((AbEntrySchema)field, scope);
		if (field.Code.Any(StringTableLoader.GetString(29347)))
			return CreateKeyPairColumn((KeySchema)field);
		if (field.Code.Any(StringTableLoader.GetString(17609)))
			return BuildDateTime((DateTimeSchema)field, scope);
		if (field.Code.Equals(StringTableLoader.GetString(27934)))
			return CreateEntityKeyEnum2Field((MxEntityKeyEnum2Schema)field);
		if (field.Code.Equals(StringTableLoader.GetString(28492)))
			return CreateSalesTeamField((SalesTeamSchema)field, scope);
		if (field.Code.Equals(StringTableLoader.GetString(27964)))
			return CreateDurationField((DurationSchema)field, scope);
		// This test must come before the general CurrencySchema test. A currency field that passes
		// either MatchFunctional test goes to BuildCurrency, and only the remaining currency
		// fields reach CreateCurrencyField.
		if (field.MatchFunctional(StringTableLoader.GetString(28366)) || field.MatchFunctional(StringTableLoader.GetString(30899)))
			return CreateFunctionalCurrencyField((CurrencySchema)field, scope);
		if (field is CurrencySchema)
			return CreateCurrencyField((CurrencySchema)field, scope);
		if (field.Match(StringTableLoader.GetString(32052)))
			return CreateOpportunitySecurityField(StringTableLoader.GetString(32052), scope);
		return base.ResolveFieldType(field, scope);
	}

	/// <summary>
	/// Returns both columns through out parameters, each registered with GetOrAddField with true as
	/// the second argument, the same call pattern the binding helpers use.
	/// </summary>
	internal void CreateDefaultColumns(out DataColumn first, out DataColumn second)
	{
		first = GetOrAddField(StringTableLoader.GetString(85679), true);
		second = GetOrAddField(StringTableLoader.GetString(85689), true);
	}

	internal SqlClauseBuilder.StringAccessor CreateStringColumn(StringSchema field)
	{
		// The accessor's code is the same string that ResolveFieldType tests first, and it reads
		// from column id 28584, which CreateField defines as VarChar of size 254.
		return new SqlClauseBuilder.StringAccessor(StringTableLoader.GetString(16462), GetOrAddField(StringTableLoader.GetString(28584), true)) { DefaultValue = "" };
	}

	internal ColumnBinding CreateAbEntryKeyColumn(KeySchema field)
	{
		// The key range reads from two columns; the first, id 36249, is also the first spec
		// BuildColumnSpecs returns for this code.
		return CreateEntityKeyRange<AbEntryKey>(field, GetOrAddField(StringTableLoader.GetString(36249), true), GetOrAddField(StringTableLoader.GetString(85570), true));
	}

	internal ColumnBinding CreateKeyPairColumn(KeySchema field)
	{
		// Columns 33614 and 33629 are the same pair that BuildSecondarySearch passes to
		// CreateEntity and that BuildColumnSpecs returns for the matching code.
		return new AbEntryQuery.AbEntryRefColumn(field, GetOrAddField(StringTableLoader.GetString(33614), true), GetOrAddField(StringTableLoader.GetString(33629), true), null);
	}

	internal AbEntryQuery.AbEntryEntity BuildAddressBookSearch(AbEntrySchema field, IScope scope)
	{
		// Returns null when SearchMode is off, so this binding exists only for search queries.
		if (!SearchMode) return null;
		// A separate AbEntryQuery in search mode builds the entity. The source name 85598 appears
		// both as the name and inside the formatted expression, DefaultMode only swaps the first
		// string, and the flag passed is the negation of Context.ImGod. BuildOwnerFilter adds a
		// source with this same name and expression when it is missing.
		return new AbEntryQuery(Context, null, StringTableLoader.GetString(17144)) { SearchMode = true }
			.CreateEntity(this, field, scope, DefaultMode ? StringTableLoader.GetString(43079) : StringTableLoader.GetString(85585), StringTableLoader.GetString(85598),
				string.Format(StringTableLoader.GetString(85593), ClauseContext.AliasOrName, StringTableLoader.GetString(85598)), !Context.ImGod,
				StringTableLoader.GetString(36249), StringTableLoader.GetString(36259), null);
	}

	internal AbEntryQuery.AbEntryEntity BuildSecondarySearch(AbEntrySchema field, IScope scope)
	{
		if (!SearchMode) return null;
		// This mirrors BuildAddressBookSearch with source name 85539 and the column pair
		// 33614/33629. BuildOwnerFilter adds a matching source under the same name.
		return new AbEntryQuery(Context, null, StringTableLoader.GetString(17144)) { SearchMode = true }
			.CreateEntity(this, field, scope, StringTableLoader.GetString(43079), StringTableLoader.GetString(85539),
				string.Format(StringTableLoader.GetString(85551), ClauseContext.AliasOrName, StringTableLoader.GetString(85539)), !Context.ImGod,
				StringTableLoader.GetString(33614), StringTableLoader.GetString(33629), null);
	}

	internal ColumnBinding CreateEntityKeyEnum2Field(MxEntityKeyEnum2Schema field)
	{
		// Returns null outside search mode, like the two search builders.
		if (!SearchMode) return null;
		// FindOrAddField registers both fields before their names go into the formatted display
		// expression.
		string displayName = string.Format(StringTableLoader.GetString(85500), FindOrAddField(StringTableLoader.GetString(46884)).Name, FindOrAddField(StringTableLoader.GetString(46883)).Name);
		// The lambda builds a TablelessDataColumn whose expression is displayName, so the value
		// comes from that expression and not from a table column.
		DataColumn column = AddFieldIfMissing(StringTableLoader.GetString(82926), (name, ordinal) => new TablelessDataColumn(displayName, name, ordinal));
		// EntityKeyList turns the column value into keys; FillKeyList shows the parsing.
		return new EntityKeyList<AbEntryKey>(field.Code.ID, column);
	}

	internal SqlClauseBuilder.CurrencyBinding CreateCurrencyField(CurrencySchema field, IScope scope)
	{
		// The amount column comes from the schema itself and the second column is id 33542. Both
		// are passed to CreateCurrency.
		return CreateCurrency(field, scope, GetOrAddFieldBySchema(field, true), GetOrAddField(StringTableLoader.GetString(33542), true));
	}

	internal SqlClauseBuilder.CurrencyBinding CreateFunctionalCurrencyField(CurrencySchema field, IScope scope)
	{
		return BuildCurrency(field, scope);
	}

	internal SalesTeamField CreateSalesTeamField(SalesTeamSchema field, IScope scope)
	{
		// A null scope returns this collection with no items.
		var team = new SalesTeamField(field.Code.ID);
		if (scope != null)
			foreach (string f in scope.GetScope())
			{
				// Each scope name is looked up on the schema. A name the schema does not know
				// gives null and is skipped.
				MxFieldSchema fd = field[f];
				if (fd != null)
				{
					ColumnBinding binding;
					// Key codes become Int32 key accessors, the two listed string codes become
					// string accessors, and any other field stays null and is not added. Example:
					// a scope of three names, one unknown to the schema, one with another code and
					// one key code, adds one item.
					if (fd.Code.Any(StringTableLoader.GetString(16879)))
						binding = CreateInt32KeyAccessorForScope<SalesTeamKey>((KeySchema)fd, null);
					else if (fd.Code.Any(StringTableLoader.GetString(82931), StringTableLoader.GetString(16875)))
						binding = CreateStringAccessorForSchema((StringSchema)fd, GetOrAddFieldBySchema(fd, true));
					else
						binding = null;
					if (binding != null)
						team.Items.Add(binding);
				}
			}
		return team;
	}

	internal ColumnBinding CreateDurationField(DurationSchema field, IScope scope)
	{
		return BuildOptionalDuration(field, scope);
	}

	internal ColumnBinding CreateOpportunitySecurityField(string code, IScope scope)
	{
		// Each call creates a new OpportunitySecHandler over Context.Security.
		return new SecureRecordBase.SecHandlerBinding(code, new OpportunitySecHandler(Context.Security), scope);
	}

	/// <summary>
	/// Lowers the name with ModelHelpers.ToSysLower and scans ColumnNameMap row by row against the
	/// string of the left id. The first matching row returns the string of its right id, and no
	/// match returns null. The map is many to one: 41077 and 46883 both map to 33440. Every right
	/// id is one that CreateField recognizes.
	/// </summary>
	protected override string ResolveColumnName(string name)
	{
		string key = ModelHelpers.ToSysLower(name);
		for (int i = 0; i < ColumnNameMap.GetLength(0); i++)
		{
			if (key == StringTableLoader.GetString(ColumnNameMap[i, 0]))
				return StringTableLoader.GetString(ColumnNameMap[i, 1]);
		}
		return null;
	}

	/// <summary>
	/// Six field codes each return a fixed column-name string. All six returned ids are names that
	/// CreateField defines, and other codes go to the base class.
	/// </summary>
	protected override string FormatValue(MxFieldSchema field)
	{
		if (field.Code.Equals(StringTableLoader.GetString(54522)))
			return StringTableLoader.GetString(33485);
		if (field.Code.Equals(StringTableLoader.GetString(17606)))
			return StringTableLoader.GetString(33505);
		if (field.Code.Equals(StringTableLoader.GetString(54517)))
			return StringTableLoader.GetString(33707);
		if (field.Code.Equals(StringTableLoader.GetString(54502)))
			return StringTableLoader.GetString(33488);
		if (field.Code.Equals(StringTableLoader.GetString(82677)))
			return StringTableLoader.GetString(33598);
		if (field.Code.Equals(StringTableLoader.GetString(82683)))
			return StringTableLoader.GetString(33562);
		return base.FormatValue(field);
	}

	/// <summary>
	/// Both key codes return three specs: two registered columns and a SmallInt TablelessDataColumn
	/// with ordinal -1. Only the first branch sets PropertyName on the third spec. The code tests
	/// match the key tests in ResolveFieldType.
	/// </summary>
	public override List<DataColumn> BuildColumnSpecs(MxFieldSchema field)
	{
		if (field.Code.Any(StringTableLoader.GetString(16485)))
			return new List<DataColumn>(3)
			{
				FindOrAddField(StringTableLoader.GetString(36249)),
				FindOrAddField(StringTableLoader.GetString(36259)),
				new TablelessDataColumn(EntityType.AddressBook.ToString(StringTableLoader.GetString(24716)), StringTableLoader.GetString(34304), -1, SqlDbType.SmallInt, false, -1) { PropertyName = StringTableLoader.GetString(31988) }
			};
		if (field.Code.Any(StringTableLoader.GetString(29347)))
			return new List<DataColumn>(3)
			{
				FindOrAddField(StringTableLoader.GetString(33614)),
				FindOrAddField(StringTableLoader.GetString(33629)),
				new TablelessDataColumn(EntityType.AddressBook.ToString(StringTableLoader.GetString(24716)), StringTableLoader.GetString(34304), -1, SqlDbType.SmallInt, false, -1)
			};
		return base.BuildColumnSpecs(field);
	}

	/// <summary>
	/// Returns true at the first id whose string equals value under ordinal ==. It returns false
	/// when nothing matches or ids is empty.
	/// </summary>
	private static bool IsAnyOf(string value, params int[] ids)
	{
		foreach (int id in ids)
			if (value == StringTableLoader.GetString(id))
				return true;
		return false;
	}

	/// <summary>
	/// Groups are tested in order, and the first group that contains the name decides the SQL type,
	/// the boolean flag and the size; every non-VarChar type here gets -1 as its size. Example: the
	/// string of 33440 falls in the fourth group and becomes Int with PropertyName 28560. A name in
	/// no group reaches the throw at the end.
	/// </summary>
	protected override DataColumn CreateField(string name, int ordinal)
	{
		if (IsAnyOf(name, 33748, 33732, 33458, 33438))
			return new DataColumn(ClauseContext, name, ordinal, SqlDbType.Decimal, true, -1);
		if (IsAnyOf(name, 36249, 33451, 33093, 33614, 82741, 82744))
			return new DataColumn(ClauseContext, name, ordinal, SqlDbType.VarChar, true, 24) { PropertyName = StringTableLoader.GetString(30314) };
		if (IsAnyOf(name, 33205, 33320))
			return new DataColumn(ClauseContext, name, ordinal, SqlDbType.VarChar, true, 24);
		if (IsAnyOf(name, 36259, 33108, 82648, 33440, 33629, 82633))
			return new DataColumn(ClauseContext, name, ordinal, SqlDbType.Int, true, -1) { PropertyName = StringTableLoader.GetString(28560) };
		if (IsAnyOf(name, 16566, 33317, 33554, 33386, 33185, 82571))
			return new DataColumn(ClauseContext, name, ordinal, SqlDbType.Int, true, -1);
		if (IsAnyOf(name, 36174, 33485, 33505))
			return new DataColumn(ClauseContext, name, ordinal, SqlDbType.VarChar, true, 12) { PropertyName = StringTableLoader.GetString(43816) };
		if (IsAnyOf(name, 17891, 46846))
			return new DataColumn(ClauseContext, name, ordinal, SqlDbType.VarChar, true, 80);
		if (IsAnyOf(name, 28584))
			return new DataColumn(ClauseContext, name, ordinal, SqlDbType.VarChar, true, 254);
		if (IsAnyOf(name, 28536))
			return new DataColumn(ClauseContext, name, ordinal, SqlDbType.VarChar, true, 508);
		if (IsAnyOf(name, 33225, 33308, 33527))
			return new DataColumn(ClauseContext, name, ordinal, SqlDbType.SmallInt, true, -1);
		if (IsAnyOf(name, 30899, 33155, 33562, 33598, 33268))
			return new DataColumn(ClauseContext, name, ordinal, SqlDbType.Float, true, -1);
		if (IsAnyOf(name, 33579, 33651, 33350, 33254, 33634, 33707, 33381, 33488))
			return new DataColumn(ClauseContext, name, ordinal, SqlDbType.DateTime, true, -1);
		if (IsAnyOf(name, 33363))
			return new DataColumn(ClauseContext, name, ordinal, SqlDbType.Int, false, -1);
		// This column and the next take their source from GetOrCreateField, whose factory builds a
		// CreateMessageError source over column 33485 or 33505. Both columns share name 43152 and
		// are VarChar 80.
		if (IsAnyOf(name, 43960))
			return new DataColumn(GetOrCreateField<TypedAliasedName>(StringTableLoader.GetString(43150), s => CreateMessageError(s, StringTableLoader.GetString(33485))), StringTableLoader.GetString(43152), ordinal, SqlDbType.VarChar, false, 80);
		if (IsAnyOf(name, 43850))
			return new DataColumn(GetOrCreateField<TypedAliasedName>(StringTableLoader.GetString(43162), s => CreateMessageError(s, StringTableLoader.GetString(33505))), StringTableLoader.GetString(43152), ordinal, SqlDbType.VarChar, false, 80);
		// This column and the next are expressions formatted with the clause alias instead of
		// stored columns.
		if (IsAnyOf(name, 82587))
			return new TablelessDataColumn(string.Format(StringTableLoader.GetString(82610), ClauseContext.AliasOrName), name, ordinal, SqlDbType.VarChar, true, 24);
		if (IsAnyOf(name, 28594))
			return new TablelessDataColumn(string.Format(StringTableLoader.GetString(94990), ClauseContext.AliasOrName), name, ordinal, SqlDbType.Float, true, -1);
		// The expression combines the clause alias with the aliases of three sources. Each source
		// is obtained by GetOrCreateField under its own name and built by BuildUserNameSource,
		// BuildUserIdSource or BuildUserLabelSource.
		if (IsAnyOf(name, 84799))
			return new TablelessDataColumn(string.Format(StringTableLoader.GetString(94724), ClauseContext.AliasOrName,
				GetOrCreateField<TypedAliasedName>(StringTableLoader.GetString(94210), s => BuildUserNameSource(s)).AliasOrName,
				GetOrCreateField<TypedAliasedName>(StringTableLoader.GetString(94216), s => BuildUserIdSource(s)).AliasOrName,
				GetOrCreateField<TypedAliasedName>(StringTableLoader.GetString(94225), s => BuildUserLabelSource(s)).AliasOrName),
				name, ordinal, SqlDbType.Float, true, -1);
		// The exception message includes the unrecognized name.
		throw new NotImplementedException(string.Format(StringTableLoader.GetString(43183), name));
	}

	/// <summary>
	/// Every build requires two fields, the columns that BuildSortExpression and
	/// BuildEntityKeyFilter read. Only a full build also requires every id in RequiredFieldIds, and
	/// that array does not contain these two.
	/// </summary>
	public override void OnBeforeBuild(bool full = false)
	{
		RequireField(StringTableLoader.GetString(41070));
		RequireField(StringTableLoader.GetString(41077));
		if (!full)
			return;
		foreach (int id in RequiredFieldIds)
			RequireField(StringTableLoader.GetString(id));
	}

	/// <summary>
	/// BuildFavoriteListFilter uses this as the factory for its list source. The expression formats
	/// the clause alias with name.
	/// </summary>
	internal TypedAliasedName CreateUserError(string name)
	{
		return new TypedAliasedName(StringTableLoader.GetString(85585), StringTableLoader.GetString(82186), name, string.Format(StringTableLoader.GetString(82214), ClauseContext.AliasOrName, name));
	}

	/// <summary>
	/// CreateField uses this as the factory for its two message sources. The given column goes into
	/// the formatted expression after the clause alias and name.
	/// </summary>
	protected TypedAliasedName CreateMessageError(string name, string column)
	{
		return new TypedAliasedName(StringTableLoader.GetString(43079), StringTableLoader.GetString(43081), name, string.Format(StringTableLoader.GetString(43103), ClauseContext.AliasOrName, name, column));
	}

	/// <summary>
	/// The three Build...Source helpers share their two leading strings and the clause alias and
	/// alias arguments, and differ only in the format string.
	/// </summary>
	internal TypedAliasedName BuildUserNameSource(string alias)
	{
		return new TypedAliasedName(StringTableLoader.GetString(43079), StringTableLoader.GetString(87363), alias,
			string.Format(StringTableLoader.GetString(92954), ClauseContext.AliasOrName, alias));
	}

	internal TypedAliasedName BuildUserIdSource(string alias)
	{
		return new TypedAliasedName(StringTableLoader.GetString(43079), StringTableLoader.GetString(87363), alias,
			string.Format(StringTableLoader.GetString(92781), ClauseContext.AliasOrName, alias));
	}

	internal TypedAliasedName BuildUserLabelSource(string alias)
	{
		return new TypedAliasedName(StringTableLoader.GetString(43079), StringTableLoader.GetString(87363), alias,
			string.Format(StringTableLoader.GetString(92555), ClauseContext.AliasOrName, alias));
	}

	/// <summary>
	/// Each code gives two column names joined by separator 30457, the same separator used by
	/// BuildFavoriteListFilter and BuildSortExpression. FindOrAddField registers each column before
	/// GetColumnName reads it.
	/// </summary>
	protected override string ResolveGroupColumn(MxFieldSchema field)
	{
		if (field.Code.Any(StringTableLoader.GetString(26456)))
			return GetColumnName(FindOrAddField(StringTableLoader.GetString(61675))) + StringTableLoader.GetString(30457) + GetColumnName(FindOrAddField(StringTableLoader.GetString(61694)));
		if (field.Code.Any(StringTableLoader.GetString(28058)))
			return GetColumnName(FindOrAddField(StringTableLoader.GetString(82858))) + StringTableLoader.GetString(30457) + GetColumnName(FindOrAddField(StringTableLoader.GetString(82875)));
		return base.ResolveGroupColumn(field);
	}

	public override void AppendEntityKeyClause(System.Text.StringBuilder sb, MxEntityKeyClause clause)
	{
		// Adds nothing of its own, so the base output is unchanged.
		base.AppendEntityKeyClause(sb, clause);
	}

	public override string RenderUidKeyClause(UidKeyClause clause)
	{
		// Only clauses whose FID equals string 82055 go to BuildUidSql; all others go to the base
		// class.
		if (FieldCode.Equals(clause.Code.FID, StringTableLoader.GetString(82055)))
			return BuildUidSql(clause);
		return base.RenderUidKeyClause(clause);
	}

	public override void AppendLinkClause(System.Text.StringBuilder sb, LinkClause clause)
	{
		// One FID pair filters on columns 46210 and 46228 and the other on 85911 and 85926. These
		// are the same pairs that AppendOwnerClause and AppendCreatorClause give
		// EntityKeyClauseWriter.
		if (FieldCode.Equals(clause.Field.Code.FID, StringTableLoader.GetString(82067)) || FieldCode.Equals(clause.Field.Code.FID, StringTableLoader.GetString(82091)))
		{
			AppendLinkFilter(sb, clause, FindOrAddField(StringTableLoader.GetString(46210)).Name, FindOrAddField(StringTableLoader.GetString(46228)).Name);
			return;
		}
		if (FieldCode.Equals(clause.Field.Code.FID, StringTableLoader.GetString(81996)) || FieldCode.Equals(clause.Field.Code.FID, StringTableLoader.GetString(82020)))
		{
			AppendLinkFilter(sb, clause, FindOrAddField(StringTableLoader.GetString(85911)).Name, FindOrAddField(StringTableLoader.GetString(85926)).Name);
			return;
		}
		// Any other FID throws, so each new link field needs its own branch above.
		throw new NotImplementedException();
	}

	internal void AppendOwnerClause(System.Text.StringBuilder sb, MxEntityKeyClause clause)
	{
		new SqlClauseBuilder.EntityKeyClauseWriter(this, StringTableLoader.GetString(46210), StringTableLoader.GetString(46228)).AppendClause(sb, clause);
	}

	internal void AppendCreatorClause(System.Text.StringBuilder sb, MxEntityKeyClause clause)
	{
		new SqlClauseBuilder.EntityKeyClauseWriter(this, StringTableLoader.GetString(85911), StringTableLoader.GetString(85926)).AppendClause(sb, clause);
	}

	protected string BuildUidSql(UidKeyClause clause)
	{
		// UidKeyClauseBuilder writes the clause against column 46756.
		var builder = new SqlClauseBuilder.UidKeyClauseBuilder(this, FindOrAddField(StringTableLoader.GetString(46756)));
		return builder.GetSql(clause);
	}

	/// <summary>
	/// byKey chooses between two filters. With byKey, the Administrator role gets null and everyone
	/// else gets a filter on the id from OpportunityDefaultKey.UserId2Id.
	/// </summary>
	internal string BuildOwnerFilter(string userId, bool byKey)
	{
		if (byKey)
		{
			if (Context.Security.Role.Administrator)
				return null;
			return string.Format(StringTableLoader.GetString(82045), ClauseContext.AliasOrName, OpportunityDefaultKey.UserId2Id(userId));
		}
		// Without byKey, ImGod gets null.
		if (Context.ImGod)
			return null;
		// This check and the next add the sources that the search builders use, each only when
		// FindField lacks it, so repeated calls add each source once. The final filter formats the
		// raw userId.
		if (FindField(StringTableLoader.GetString(85598)) == null)
			AddField(new TypedAliasedName(StringTableLoader.GetString(85585), StringTableLoader.GetString(34677), StringTableLoader.GetString(85598), string.Format(StringTableLoader.GetString(85593), ClauseContext.AliasOrName, StringTableLoader.GetString(85598))));
		if (FindField(StringTableLoader.GetString(85539)) == null)
			AddField(new TypedAliasedName(StringTableLoader.GetString(43079), StringTableLoader.GetString(34677), StringTableLoader.GetString(85539), string.Format(StringTableLoader.GetString(85551), ClauseContext.AliasOrName, StringTableLoader.GetString(85539))));
		return string.Format(StringTableLoader.GetString(81931), ClauseContext.AliasOrName, userId);
	}

	/// <summary>
	/// Each key becomes an Int parameter from AddTypedParameter, and a separator is added before
	/// every parameter after the first. Example: three keys give three parameters joined by two
	/// separators. An empty sequence adds no parameters, and the filter is still formatted.
	/// </summary>
	public string BuildFavoriteListFilter(IEnumerable<FavoriteListKey> lists)
	{
		// The list source comes from CreateUserError under name 96848, and its alias goes into the
		// filter.
		TypedAliasedName list = GetOrCreateField<TypedAliasedName>(StringTableLoader.GetString(96848), s => CreateUserError(s));
		string ids = "";
		foreach (FavoriteListKey key in lists)
		{
			if (!string.IsNullOrEmpty(ids))
				ids += StringTableLoader.GetString(30457);
			ids += AddTypedParameter(SqlDbType.Int, key.Id, null);
		}
		return string.Format(StringTableLoader.GetString(96863), list.AliasOrName, ids);
	}

	internal string BuildEntityKeyFilter(MxEntityKeyClause clause)
	{
		return new SqlClauseBuilder.EntityKeyClauseWriter(this, FindOrAddField(StringTableLoader.GetString(41070)), null)
		{
			// Replaces UidKey.CurrentUser with Context.CurrentUserId converted through UserId2Id.
			// Any other key id passes through unchanged.
			GetId = key =>
			{
				if (!UidKey.CurrentUser.Equals(key.Id))
					return key.Id;
				return OpportunityDefaultKey.UserId2Id(Context.CurrentUserId);
			}
		}.BuildWhere(clause);
	}

	internal override string BuildSortExpression(MxFieldSchema field, FieldSortOrder order)
	{
		// The Any test runs before the Equals test, so a code that matches both sorts only on
		// column 41070.
		if (field.Code.Any(StringTableLoader.GetString(96887)))
			return FormatOrderTerm(FindOrAddField(StringTableLoader.GetString(41070)), order.Direction);
		// Sorts on 41070 and then 41077 in the same direction, joined by separator 30457.
		if (field.Code.Equals(StringTableLoader.GetString(16879)))
			return FormatOrderTerm(FindOrAddField(StringTableLoader.GetString(41070)), order.Direction) + StringTableLoader.GetString(30457) + FormatOrderTerm(FindOrAddField(StringTableLoader.GetString(41077)), order.Direction);
		return base.BuildSortExpression(field, order);
	}

	/// <summary>
	/// Adds nothing to BindingCollection; CreateSalesTeamField fills its Items.
	/// </summary>
	internal class SalesTeamField : SecureRecordBase.BindingCollection
	{
		public SalesTeamField(string FieldCode) : base(FieldCode) { }
	}

	/// <summary>
	/// Binds one column that holds a comma-separated key list to an MxEntityKeyEnum2. T0 needs a
	/// parameterless constructor because ParseEntityKey creates one instance per entry.
	/// </summary>
	public class EntityKeyList<T0> : SecureRecordBase.ColumnBindingBase
		where T0 : MxEntityKeyBase, new()
	{
		protected DataColumn column;
		public DataColumn Column { get { return column; } }
		public EntityKeyList(string FieldCode, DataColumn column) : base(FieldCode) { this.column = column; }
		public override void ReadInto(Func<int, object> Loader, IValue v)
		{
			// Reads ordinal 0 when there is no column.
			var ord = Column == null ? 0 : Column.Ordinal;
			var data = Loader(ord);
			// The as cast gives null when v is another type.
			MxEntityKeyEnum2 mek = v as MxEntityKeyEnum2;
			FillKeyList(data, mek);
		}
		public override void WriteFrom(Action<int, object> Saver, IValue v) { }
		public void FillKeyList(object data, MxEntityKeyEnum2 e)
		{
			// A null-valued column clears the list. Otherwise the parsed keys go to AddRange, so
			// clearing happens only in the null case. RemoveEmptyEntries drops empty pieces, so
			// "a,,b" yields two keys.
			if (!SecureRecordBase.IsNullValue(data))
			{
				var arr = ((string)data).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
				e.AddRange(arr.Select((p) => ParseEntityKey(p)));
			}
			else
				e.Clear();
		}
		protected T0 ParseEntityKey(string s)
		{
			T0 k = new T0();
			// Only a colon after position 0 splits the text: "12:7" gives id "12" and number 7,
			// while "12" or ":7" is used whole with 0. Convert.ToInt32 throws FormatException when
			// the text after the colon is not a number.
			var i = s.IndexOf(':');
			if (i > 0)
				(k as MxEntityKey).Assign(EntityType.AddressBook, s.Substring(0, i), System.Convert.ToInt32(s.Substring(i + 1)));
			else
				(k as MxEntityKey).Assign(EntityType.AddressBook, s, 0);
			return k;
		}
		public override void Remap(SqlClauseBuilder Context, SecureRecordBase.NamedSource source, Func<string, string> Alias0 = null)
		{
			// Replaces the column with the reference resolved for source, so later ReadInto calls
			// read the remapped ordinal.
			column = Context.ResolveFieldReference(source, column, Alias0);
		}
	}
}
