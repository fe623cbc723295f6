/*
 * Builds the SQL pieces for address records: it turns field schemas into column bindings, maps
 * field codes to column names and SQL types, and writes filter, sort and key clauses.
 * ResolveFieldType picks a binding factory, and each factory asks for its columns through
 * GetOrAddField. CreateField then gives each column alias its type and length. The nested binding
 * classes read row values into model values in ReadInto and re-point their columns at another
 * builder's alias in Remap. ToSqlWithOption appends a fixed condition and a per-user filter to
 * every WHERE clause it builds.
 */
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;

using SqlDbType = System.Data.SqlDbType;
using ColumnBinding = SecureRecordBase.ColumnBinding;
using DataColumn = SecureRecordBase.DataColumn;
using TablelessDataColumn = SecureRecordBase.TablelessDataColumn;
using TypedAliasedName = SecureRecordBase.TypedAliasedName;
using NamedSource = SecureRecordBase.NamedSource;
using AccessColumnSet = SecureRecordBase.AccessColumnSet;
using AccessDescriptor = SecureRecordBase.AccessDescriptor;
using BindingCollection = SecureRecordBase.BindingCollection;

/// <summary>
/// Overrides the generic clause builder with address-specific column names, types, joins and
/// filters, and falls back to the base class for any code it does not handle.
/// </summary>
internal class AddressSqlBuilder : SqlClauseBuilder
{
	internal const string MainAddressCaption = "*Main Address";

	/// <summary>
	/// The code parameter defaults to "ADDR"; the caption passed to the base comes from the string
	/// table.
	/// </summary>
	public AddressSqlBuilder(IAccessContext context, SqlCommand sqlCmd, string code = "ADDR") : base(context, sqlCmd, StringTableLoader.GetString(34677), code)
	{}

	internal override ColumnBinding ResolveFieldType(MxFieldSchema schema, IScope scope)
	{
		// Checks run top to bottom and the first match wins, so the order is significant; the
		// GeoLocationSchema type test comes only after every code test. Each cast assumes that a
		// schema with that code has that schema type, and a wrong type throws
		// InvalidCastException. Schemas matching nothing go to the base resolver.
		if (schema.Code.Equals((object)StringTableLoader.GetString(16879))) return CreateAddressKeyControl((KeySchema)schema);
		else if (schema.Code.Equals((object)StringTableLoader.GetString(52191))) return CreateKeyControl((KeySchema)schema);
		else if (schema.Code.Equals((object)StringTableLoader.GetString(52229))) return CreateStringControl((StringSchema)schema);
		else if (schema.Code.Equals((object)StringTableLoader.GetString(16875))) return CreateAddressStringControl((StringSchema)schema);
		else if (schema.Match(StringTableLoader.GetString(29978))) return CreateColumnSetControl(StringTableLoader.GetString(29978));
		else if (schema.Match(StringTableLoader.GetString(32052))) return CreateAccessControl(StringTableLoader.GetString(32052), scope);
		else if (schema.Code.Equals((object)StringTableLoader.GetString(46681))) return BuildFieldReference(schema);
		else if (schema is GeoLocationSchema) return CreateGeoLocationControl((GeoLocationSchema)schema, scope);
		else return base.ResolveFieldType(schema, scope);
	}

	/// <summary>
	/// Pairs the two key columns that BuildColumnSpecs also returns for this key code; the same
	/// pair appears in CreateKeyControl and CreateStringControl.
	/// </summary>
	internal ColumnBinding CreateAddressKeyControl(KeySchema schema)
	{
		return new AddressControl(schema,
			GetOrAddField(StringTableLoader.GetString(36249), true),
			GetOrAddField(StringTableLoader.GetString(36259), true));
	}

	internal ColumnBinding CreateKeyControl(KeySchema schema)
	{
		// Only a full match on this name gets a typed AbEntryKey built on the primary key column;
		// any other key schema becomes a plain field reference by its code ID.
		return schema.MatchFull(StringTableLoader.GetString(46462)) ? BuildEntityKey<AbEntryKey>(schema, StringTableLoader.GetString(36249)) : new SqlClauseBuilder.FieldReferenceClause(schema.Code.ID);
	}

	private ColumnBinding CreateStringControl(StringSchema schema)
	{
		// The value column is read together with the secondary key column, and
		// StringControl.ReadInto uses that key to decide whether to return DefaultValue instead.
		return new StringControl(schema,
			GetOrAddField(StringTableLoader.GetString(17891), true),
			GetOrAddField(StringTableLoader.GetString(36259), true)) { DefaultValue = StringTableLoader.GetString(46602) };
	}

	internal SqlClauseBuilder.GeoLocationMapping CreateGeoLocationControl(GeoLocationSchema schema, IScope scope)
	{
		return new SqlClauseBuilder.GeoLocationMapping(schema,
			GetOrAddField(StringTableLoader.GetString(30947), true),
			GetOrAddField(StringTableLoader.GetString(30937), true));
	}

	internal ColumnBinding CreateAddressStringControl(StringSchema schema)
	{
		return new MultiLineAddressControl(
			schema,
			GetOrAddField(StringTableLoader.GetString(46345), true),
			GetOrAddField(StringTableLoader.GetString(46360), true),
			GetOrAddField(StringTableLoader.GetString(46383), true),
			GetOrAddField(StringTableLoader.GetString(46388), true),
			GetOrAddField(StringTableLoader.GetString(46395), true),
			GetOrAddField(StringTableLoader.GetString(46284), true));
	}

	private ColumnBinding CreateColumnSetControl(string code)
	{
		// Uses the same six field names, in the same order, as CreateAccessControl, so both
		// bindings read the same columns.
		return new AccessColumnSet(code,
			GetOrAddField(StringTableLoader.GetString(49812), true),
			GetOrAddField(StringTableLoader.GetString(46292), true),
			GetOrAddField(StringTableLoader.GetString(46301), true),
			GetOrAddField(StringTableLoader.GetString(46305), true),
			GetOrAddField(StringTableLoader.GetString(46314), true),
			GetOrAddField(StringTableLoader.GetString(46334), true));
	}

	private ColumnBinding CreateAccessControl(string code, IScope scope)
	{
		// The cast requires Context.Security.AbEntryHandler to implement ISecHandler2LvlEx, and
		// throws InvalidCastException otherwise.
		return new AccessDescriptor((Valraria.Model.Security.ISecHandler2LvlEx)Context.Security.AbEntryHandler, code, scope,
			GetOrAddField(StringTableLoader.GetString(49812), true),
			GetOrAddField(StringTableLoader.GetString(46292), true),
			GetOrAddField(StringTableLoader.GetString(46301), true),
			GetOrAddField(StringTableLoader.GetString(46305), true),
			GetOrAddField(StringTableLoader.GetString(46314), true),
			GetOrAddField(StringTableLoader.GetString(46334), true));
	}

	/// <summary>
	/// With a null scope the returned collection is empty. Otherwise every built binding is
	/// remapped onto the query's source with no alias map.
	/// </summary>
	internal AddressObjectControl BuildAddressObject(AbEntryQuery query, AddressSchema schema, IScope scope, TypedAliasedName source)
	{
		var addressObject = new AddressObjectControl(schema.Code.ID);

		if (scope != null)
		{
			addressObject.Items.AddRange(BuildMultiValueProperties(schema, scope));
			addressObject.Items.ForEach(c => c.Remap(query, source, null));
		}

		return addressObject;
	}

	/// <summary>
	/// Walks every key in the scope, turns it into a property path relative to the schema's code,
	/// and resolves that property with its own sub-scope. Keys whose property cannot be created, or
	/// whose binding resolves to null, are skipped. The result can therefore be shorter than the
	/// scope, and an empty scope gives an empty list.
	/// </summary>
	public override List<ColumnBinding> BuildMultiValueProperties(MxMultiValueSchema schema, IScope scope)
	{
		var result = new List<ColumnBinding>();

		foreach (string key in scope.GetScope())
		{
			string subCode = key;
			// ParseScode may rewrite subCode through the ref parameter; only the returned path is
			// used afterwards.
			string propertyPath = FieldCode.ParseScode(schema.Code, ref subCode);

			var property = schema.CreateProperty(propertyPath);
			if (property == null)
				continue;

			// Nested multi-value properties come back through ResolveFieldType, which keeps the
			// lookup recursive.
			ColumnBinding binding = ResolveFieldType(property, scope.GetPropertyScope(propertyPath));

			if (binding == null)
				continue;

			result.Add(binding);
		}

		return result;
	}

	/// <summary>
	/// Lower-cases the sub-code and maps it, often from either of two spellings, to a column alias.
	/// A match only happens when the table string is itself in lower case. Several results are the
	/// same aliases that CreateField and QualifyName handle.
	/// </summary>
	protected override string ResolveColumnName(string subCode)
	{
		string code = ModelHelpers.ToSysLower(subCode);

		if (code == StringTableLoader.GetString(46884) || code == StringTableLoader.GetString(46210)) return StringTableLoader.GetString(36249);
		if (code == StringTableLoader.GetString(46883) || code == StringTableLoader.GetString(46228)) return StringTableLoader.GetString(36259);
		if (code == StringTableLoader.GetString(17855) || code == StringTableLoader.GetString(46235)) return StringTableLoader.GetString(46846);
		if (code == StringTableLoader.GetString(46242) || code == StringTableLoader.GetString(46257)) return StringTableLoader.GetString(34225);
		if (code == StringTableLoader.GetString(46150) || code == StringTableLoader.GetString(46165)) return StringTableLoader.GetString(34112);
		if (code == StringTableLoader.GetString(46383)) return StringTableLoader.GetString(17789);
		if (code == StringTableLoader.GetString(46170) || code == StringTableLoader.GetString(46388)) return StringTableLoader.GetString(34135);
		if (code == StringTableLoader.GetString(46395) || code == StringTableLoader.GetString(46184)) return StringTableLoader.GetString(34150);
		if (code == StringTableLoader.GetString(46284)) return StringTableLoader.GetString(17786);
		if (code == StringTableLoader.GetString(46192)) return StringTableLoader.GetString(33707);
		if (code == StringTableLoader.GetString(46084)) return StringTableLoader.GetString(33828);
		if (code == StringTableLoader.GetString(46756)) return StringTableLoader.GetString(36174);
		if (code == StringTableLoader.GetString(46094)) return StringTableLoader.GetString(33485);
		if (code == StringTableLoader.GetString(46742)) return StringTableLoader.GetString(33505);
		if (code == StringTableLoader.GetString(46314)) return StringTableLoader.GetString(34398);
		if (code == StringTableLoader.GetString(49812) || code == StringTableLoader.GetString(46097)) return StringTableLoader.GetString(43934);
		if (code == StringTableLoader.GetString(46107)) return StringTableLoader.GetString(34189);
		if (code == StringTableLoader.GetString(46126)) return StringTableLoader.GetString(33838);
		if (code == StringTableLoader.GetString(43973)) return StringTableLoader.GetString(48069);
		if (code == StringTableLoader.GetString(46725)) return StringTableLoader.GetString(33634);
		if (code == StringTableLoader.GetString(46830)) return StringTableLoader.GetString(33363);
		if (code == StringTableLoader.GetString(46305)) return StringTableLoader.GetString(34389);
		if (code == StringTableLoader.GetString(43984)) return StringTableLoader.GetString(30947);
		if (code == StringTableLoader.GetString(43993)) return StringTableLoader.GetString(30937);
		if (code == StringTableLoader.GetString(46301)) return StringTableLoader.GetString(43936);
		if (code == StringTableLoader.GetString(46334)) return StringTableLoader.GetString(43956);
		if (code == StringTableLoader.GetString(44003)) return StringTableLoader.GetString(43960);
		if (code == StringTableLoader.GetString(44029)) return StringTableLoader.GetString(43850);
		if (code == StringTableLoader.GetString(43914)) return StringTableLoader.GetString(43879);

		// An unknown sub-code yields null, not an exception, and FormatValue passes that null on
		// to its caller.
		return null;
	}

	/// <summary>
	/// A few schema codes map straight to a column alias. Every other code is resolved by its ID
	/// through ResolveColumnName, so the result can be null.
	/// </summary>
	protected override string FormatValue(MxFieldSchema schema)
	{
		if (schema.Code.Equals((object)StringTableLoader.GetString(46257))) return StringTableLoader.GetString(34225);
		if (schema.Code.Equals((object)StringTableLoader.GetString(46165))) return StringTableLoader.GetString(34112);
		if (schema.Code.Equals((object)StringTableLoader.GetString(46170))) return StringTableLoader.GetString(34135);
		if (schema.Code.Equals((object)StringTableLoader.GetString(46184))) return StringTableLoader.GetString(34150);
		if (schema.Code.Equals((object)StringTableLoader.GetString(54522))) return StringTableLoader.GetString(33485);
		if (schema.Code.Equals((object)StringTableLoader.GetString(54517))) return StringTableLoader.GetString(33707);
		if (schema.Code.Equals((object)StringTableLoader.GetString(54402))) return StringTableLoader.GetString(33505);
		if (schema.Code.Equals((object)StringTableLoader.GetString(54502))) return StringTableLoader.GetString(33634);

		return ResolveColumnName(schema.Code.ID);
	}

	/// <summary>
	/// Returns the names in these first two groups unchanged. Most are aliases that CreateField
	/// builds as plain VarChar or tableless columns. The two lookup aliases are renamed, and
	/// everything else goes through the base qualification.
	/// </summary>
	protected override string QualifyName(MxFieldSchema schemaField, ref string subCode)
	{
		string code = subCode;

		if (code == StringTableLoader.GetString(43936) || code == StringTableLoader.GetString(43879) || code == StringTableLoader.GetString(43956))
			return subCode;

		if (code == StringTableLoader.GetString(34150) || code == StringTableLoader.GetString(17786) || code == StringTableLoader.GetString(34225)
			|| code == StringTableLoader.GetString(34112) || code == StringTableLoader.GetString(17789) || code == StringTableLoader.GetString(34135))
			return subCode;

		// These two aliases are the ones CreateField places on the primary and secondary lookup
		// joins.
		if (code == StringTableLoader.GetString(43960)) return StringTableLoader.GetString(43883);
		if (code == StringTableLoader.GetString(43850)) return StringTableLoader.GetString(43783);

		return base.QualifyName(schemaField, ref subCode);
	}

	/// <summary>
	/// The address key code expands to both key columns, and one specific code expands to the
	/// single Structured column. Everything else is handled by the base.
	/// </summary>
	public override List<DataColumn> BuildColumnSpecs(MxFieldSchema schemaField)
	{
		if (schemaField.Code.Any(StringTableLoader.GetString(16879)))
			return new List<DataColumn>(3)
			{
				FindOrAddField(StringTableLoader.GetString(36249)),
				FindOrAddField(StringTableLoader.GetString(36259)),
			};

		if (schemaField.Code.Equals((object)StringTableLoader.GetString(49854)))
			return new List<DataColumn>(1)
			{
				FindOrAddField(StringTableLoader.GetString(43879)),
			};

		return base.BuildColumnSpecs(schemaField);
	}

	/// <summary>
	/// Maps each known alias to its SQL type, a flag and a length, with -1 where the type takes no
	/// length. Some aliases also get a PropertyName. Any alias not listed throws
	/// NotImplementedException with the alias in the message, so each alias that ResolveColumnName
	/// or QualifyName can return must have a case here.
	/// </summary>
	protected override DataColumn CreateField(string alias, int sortOrder)
	{
		if (alias == StringTableLoader.GetString(33828))
			return new DataColumn(ClauseContext, alias, sortOrder, SqlDbType.VarChar, true, 2);

		if (alias == StringTableLoader.GetString(36174) || alias == StringTableLoader.GetString(34398)
			|| alias == StringTableLoader.GetString(33485) || alias == StringTableLoader.GetString(33505))
			return new DataColumn(ClauseContext, alias, sortOrder, SqlDbType.VarChar, true, 12) { PropertyName = StringTableLoader.GetString(43816) };

		if (alias == StringTableLoader.GetString(36259) || alias == StringTableLoader.GetString(43806))
			return new DataColumn(ClauseContext, alias, sortOrder, SqlDbType.Int, true, -1) { PropertyName = StringTableLoader.GetString(28560) };

		if (alias == StringTableLoader.GetString(43934) || alias == StringTableLoader.GetString(34189)
			|| alias == StringTableLoader.GetString(33838) || alias == StringTableLoader.GetString(48069))
			return new DataColumn(ClauseContext, alias, sortOrder, SqlDbType.Int, true, -1);

		if (alias == StringTableLoader.GetString(43809) || alias == StringTableLoader.GetString(36249))
			return new DataColumn(ClauseContext, alias, sortOrder, SqlDbType.VarChar, true, 24) { PropertyName = StringTableLoader.GetString(30314) };

		if (alias == StringTableLoader.GetString(46846))
			return new DataColumn(ClauseContext, alias, sortOrder, SqlDbType.VarChar, true, 80);

		if (alias == StringTableLoader.GetString(17786) || alias == StringTableLoader.GetString(34150) || alias == StringTableLoader.GetString(34225)
			|| alias == StringTableLoader.GetString(34112) || alias == StringTableLoader.GetString(17789) || alias == StringTableLoader.GetString(34135))
			return new DataColumn(ClauseContext, alias, sortOrder, SqlDbType.VarChar, true, 80);

		if (alias == StringTableLoader.GetString(30947) || alias == StringTableLoader.GetString(30937))
			return new DataColumn(ClauseContext, alias, sortOrder, SqlDbType.Decimal, true, -1);

		if (alias == StringTableLoader.GetString(33634) || alias == StringTableLoader.GetString(33707))
			return new DataColumn(ClauseContext, alias, sortOrder, SqlDbType.DateTime, true, -1);

		if (alias == StringTableLoader.GetString(33363))
			return new DataColumn(ClauseContext, alias, sortOrder, SqlDbType.Int, false, -1);

		if (alias == StringTableLoader.GetString(34389))
			return new DataColumn(ClauseContext, alias, sortOrder, SqlDbType.SmallInt, true, -1);

		// Tableless columns are built from an expression formatted with the current clause alias
		// rather than from a column of the table.
		if (alias == StringTableLoader.GetString(43936))
			return new TablelessDataColumn(string.Format(StringTableLoader.GetString(43828), ClauseContext.AliasOrName), alias, sortOrder, SqlDbType.VarChar, true, -1);

		if (alias == StringTableLoader.GetString(43956))
			return new TablelessDataColumn(string.Format(StringTableLoader.GetString(43480), ClauseContext.AliasOrName), alias, sortOrder, SqlDbType.VarChar, true, -1);

		// Both lookup aliases read the same column name from different joined sources. The primary
		// join is keyed on one VarChar(12) alias and the secondary on another. GetOrCreateField
		// runs the join factory under the given name.
		if (alias == StringTableLoader.GetString(43960))
			return new DataColumn(GetOrCreateField<TypedAliasedName>(StringTableLoader.GetString(43150), CreatePrimaryLookupJoin), StringTableLoader.GetString(43152), sortOrder, SqlDbType.VarChar, false, 80);

		if (alias == StringTableLoader.GetString(43850))
			return new DataColumn(GetOrCreateField<TypedAliasedName>(StringTableLoader.GetString(43162), CreateSecondaryLookupJoin), StringTableLoader.GetString(43152), sortOrder, SqlDbType.VarChar, false, 80);

		if (alias == StringTableLoader.GetString(43879))
			return new DataColumn(ClauseContext, alias, sortOrder, SqlDbType.Structured, true, -1);

		// Reached only when no branch above matched.
		throw new NotImplementedException(string.Format(StringTableLoader.GetString(43183), alias));
	}

	/// <summary>
	/// Builds a joined source from two fixed strings and the alias. The condition text is formatted
	/// from the current clause alias, the join alias and the column name, in that order.
	/// </summary>
	protected TypedAliasedName BuildLookupJoin(string alias, string column)
	{
		return new TypedAliasedName(StringTableLoader.GetString(43079), StringTableLoader.GetString(43081), alias,
			string.Format(StringTableLoader.GetString(43103), ClauseContext.AliasOrName, alias, column));
	}

	/// <summary>
	/// The primary and secondary lookups differ only in the column used for the join.
	/// </summary>
	private TypedAliasedName CreatePrimaryLookupJoin(string alias)
	{
		return BuildLookupJoin(alias, StringTableLoader.GetString(33485));
	}

	private TypedAliasedName CreateSecondaryLookupJoin(string alias)
	{
		return BuildLookupJoin(alias, StringTableLoader.GetString(33505));
	}

	/// <summary>
	/// For the address key, both key fields are sorted in the same direction and joined with the
	/// separator that MultiLineAddressControl also uses. The two field names are alternatives that
	/// ResolveColumnName maps to the primary and secondary key columns.
	/// </summary>
	internal override string BuildSortExpression(MxFieldSchema schemaField, ReadOption.FieldSortOrder optionalValues)
	{
		if (schemaField.Code.Any(StringTableLoader.GetString(16879)))
		{
			return FormatOrderTerm(FindOrAddField(StringTableLoader.GetString(46210)), optionalValues.Direction)
				+ StringTableLoader.GetString(30457)
				+ FormatOrderTerm(FindOrAddField(StringTableLoader.GetString(46228)), optionalValues.Direction);
		}

		return base.BuildSortExpression(schemaField, optionalValues);
	}

	/// <summary>
	/// Collects up to three conditions: the caller's clause when it is not null, a fixed condition
	/// on the current alias, and the per-user filter. JoinNonEmpty then joins them with the
	/// string-table separator.
	/// </summary>
	public override string ToSqlWithOption(Clause clause, ReadOption option)
	{
		var sqlWhere = new List<string>();

		if (clause != null)
			sqlWhere.Add(ToSql(clause));

		sqlWhere.Add(string.Format(StringTableLoader.GetString(43120), ClauseContext.AliasOrName));
		// BuildUserFilter returns null when Context.ImGod is set, and that null is handed to
		// JoinNonEmpty together with the other parts.
		sqlWhere.Add(BuildUserFilter(Context.CurrentUserId, DefaultMode));

		return JoinNonEmpty(StringTableLoader.GetString(34658), sqlWhere);
	}

	/// <summary>
	/// Clauses whose schema is a SecAccessSchema must be UidKeyClause instances; a different clause
	/// type makes the cast throw.
	/// </summary>
	protected override void AppendFieldClause(System.Text.StringBuilder sb, FieldClause clause)
	{
		if(clause.GetSchema() is SecAccessSchema)
		{
			BuildSecAccessClause(sb, (UidKeyClause)clause);
			return;
		}

		base.AppendFieldClause(sb, clause);
	}

	/// <summary>
	/// The first schema writes its key against both key field names. The second, the same name
	/// CreateKeyControl builds AbEntryKey for, writes against the primary name only and passes null
	/// for the secondary.
	/// </summary>
	public override void AppendEntityKeyClause(System.Text.StringBuilder sb, MxEntityKeyClause clause)
	{
		if(clause.Schema.MatchFull(StringTableLoader.GetString(43049)))
		{
			var client = new SqlClauseBuilder.EntityKeyClauseWriter(this, StringTableLoader.GetString(46210), StringTableLoader.GetString(46228));
			client.AppendClause(sb, clause);
			return;
		}

		if(clause.Schema.MatchFull(StringTableLoader.GetString(46462)))
		{
			var client = new SqlClauseBuilder.EntityKeyClauseWriter(this, StringTableLoader.GetString(46210), null);
			client.AppendClause(sb, clause);
			return;
		}

		base.AppendEntityKeyClause(sb, clause);
	}

	/// <summary>
	/// The exclusive parameter does not affect the result.
	/// </summary>
	internal string BuildUserFilter(string userCode, bool exclusive)
	{
		if (Context.ImGod) return null;

		// Doubles each single quote before the code is formatted into the SQL text, so a'b becomes
		// a''b; a null code stays null.
		string safeUserCode = userCode == null ? null : userCode.Replace("'", "''");

		return string.Format(StringTableLoader.GetString(43070), ClauseContext.AliasOrName, safeUserCode);
	}

	/// <summary>
	/// Binds an AddressKey to a primary and a secondary column.
	/// </summary>
	internal class AddressControl : SqlClauseBuilder.EntityKeyBinding<AddressKey>
	{
		public AddressControl(KeySchema schema, DataColumn primary, DataColumn secondary) : base(schema, primary, secondary)
		{}

		/// <summary>
		/// The primary column keeps its database name under the builder's clause alias, while the
		/// secondary is replaced by a differently named column. Each factory copies DbType,
		/// AllowNull and Length from the column field it replaces.
		/// </summary>
		public override void Remap(SqlClauseBuilder builder, NamedSource source, Func<string, string> aliasMap = null)
		{
			primaryColumn = builder.AddAliasedField(builder.ClauseContext.AliasOrName, primaryColumn.DbName,
				(name, sortOrder) => new DataColumn(builder.ClauseContext, name, null, sortOrder, primaryColumn.DbType, primaryColumn.AllowNull, primaryColumn.Length));
			secondaryColumn = builder.AddAliasedField(builder.ClauseContext.AliasOrName, StringTableLoader.GetString(34189),
				(name, sortOrder) => new DataColumn(builder.ClauseContext, name, null, sortOrder, secondaryColumn.DbType, secondaryColumn.AllowNull, secondaryColumn.Length));
		}
	}

	/// <summary>
	/// A string binding that also reads a key column and can return DefaultValue in place of the
	/// stored text.
	/// </summary>
	internal class StringControl : SqlClauseBuilder.StringAccessor
	{
		public DataColumn KeyColumn;

		public StringControl(StringSchema schema, DataColumn valueColumn, DataColumn keyColumn) : base(schema, valueColumn)
		{
			KeyColumn = keyColumn;
		}

		/// <summary>
		/// A key read below 60000 (for example 59999) sets the value to DefaultValue and skips the
		/// base read. A key of 60000 or more reads the stored string. Passing 0 as the third
		/// argument to ReadInt32 puts that case in the DefaultValue branch.
		/// </summary>
		public override void ReadInto(Func<int, object> reader, IValue value)
		{
			if (DataColumn.ReadInt32(reader, KeyColumn, 0) < 60000)
			{
				(value as IStringValue).Value = DefaultValue;
				return;
			}

			base.ReadInto(reader, value);
		}

		/// <summary>
		/// After the base remaps the value column, the key column is either swapped for the same
		/// differently named column AddressControl uses, when it still has the secondary key's
		/// name, or resolved through the source and alias map.
		/// </summary>
		public override void Remap(SqlClauseBuilder builder, NamedSource source, Func<string, string> aliasMap)
		{
			base.Remap(builder, source, aliasMap);

			if (ModelHelpers.SysString.Equal(KeyColumn.DbName, StringTableLoader.GetString(36259)))
			{
				KeyColumn = builder.AddAliasedField(builder.ClauseContext.AliasOrName, StringTableLoader.GetString(34189),
					(name, sortOrder) => new DataColumn(builder.ClauseContext, name, null, sortOrder, KeyColumn.DbType, KeyColumn.AllowNull, KeyColumn.Length));
				return;
			}

			KeyColumn = builder.ResolveFieldReference(source, KeyColumn, aliasMap);
		}
	}

	/// <summary>
	/// A read-only string binding that joins six address columns into one text value.
	/// </summary>
	internal class MultiLineAddressControl : ColumnBinding
	{
		public DataColumn colLine1 { get; protected set; }
		public DataColumn colLine2 { get; protected set; }
		public DataColumn colCity { get; protected set; }
		public DataColumn colProvince { get; protected set; }
		public DataColumn colZipCode { get; protected set; }
		public DataColumn colCountry { get; protected set; }

		public MultiLineAddressControl(StringSchema schema, DataColumn line1, DataColumn line2, DataColumn city, DataColumn province, DataColumn zipCode, DataColumn country) : base(schema.Code.ID)
		{
			colLine1 = line1;
			colLine2 = line2;
			colCity = city;
			colProvince = province;
			colZipCode = zipCode;
			colCountry = country;
		}

		public override void ReadInto(Func<int, object> reader, IValue value)
		{
			var stringValue = value as IStringValue;
			var parts = new List<string>(6);
			parts.Add(DataColumn.ReadString(reader, colLine1, ""));
			parts.Add(DataColumn.ReadString(reader, colLine2, ""));
			parts.Add(DataColumn.ReadString(reader, colCity, ""));
			parts.Add(DataColumn.ReadString(reader, colProvince, ""));
			parts.Add(DataColumn.ReadString(reader, colZipCode, ""));
			parts.Add(DataColumn.ReadString(reader, colCountry, ""));
			stringValue.Value = string.Join(StringTableLoader.GetString(30457), parts.Where(part => !string.IsNullOrWhiteSpace(part)));
		}

		/// <summary>
		/// No columns are written from the value.
		/// </summary>
		public override void WriteFrom(Action<int, object> writer, IValue value)
		{
		}

		/// <summary>
		/// Each of the six columns is resolved separately against the same source and alias map.
		/// </summary>
		public override void Remap(SqlClauseBuilder builder, NamedSource source, Func<string, string> aliasMap = null)
		{
			colLine1 = builder.ResolveFieldReference(source, colLine1, aliasMap);
			colLine2 = builder.ResolveFieldReference(source, colLine2, aliasMap);
			colCity = builder.ResolveFieldReference(source, colCity, aliasMap);
			colProvince = builder.ResolveFieldReference(source, colProvince, aliasMap);
			colZipCode = builder.ResolveFieldReference(source, colZipCode, aliasMap);
			colCountry = builder.ResolveFieldReference(source, colCountry, aliasMap);
		}
	}

	/// <summary>
	/// A binding collection used for whole address objects, built by BuildAddressObject.
	/// </summary>
	internal class AddressObjectControl : BindingCollection
	{
		public AddressObjectControl(string code) : base(code)
		{}

		/// <summary>
		/// Values that are not IAddressObject are left untouched.
		/// </summary>
		public override void ReadInto(Func<int, object> reader, IValue value)
		{
			if (value is IAddressObject)
			{
				ApplyToAddress(reader, value as IAddressObject);
			}
		}

		public override void WriteFrom(Action<int, object> writer, IValue value)
		{
		}

		/// <summary>
		/// Lets each binding in the collection read its column into the address object.
		/// </summary>
		protected void ApplyToAddress(Func<int, object> reader, IAddressObject address)
		{
			base.ReadInto(reader, address);
		}
	}
}
