/*
 * Translates task query clauses into SQL by extending SqlClauseBuilder. It routes field,
 * entity-key and mutable clauses to task-specific condition builders, maps field codes to column
 * names and column bindings, and gives each physical column its SQL type, nullability and size
 * through CreateField. Every name, column and SQL fragment comes from StringTableLoader by numeric
 * id, so the static tables below pair lookup ids with result ids rather than holding text.
 * Bindings keep the columns they were built with, read row values by each column's ordinal, and
 * can be repointed at another source through Remap. OnBeforeBuild declares the columns that must
 * exist before the query is built.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;

/// <summary>
/// Provides the SQL translation of task queries.
/// </summary>
internal class SqlQueryTranslator : SqlClauseBuilder
{
	/// <summary>
	/// String-table ids of the only operators BuildDateTimeCondition2 accepts; any other operator
	/// is rejected before the clause's values are read.
	/// </summary>
	static readonly int[] DateTimeOperatorIds =
		{ 31543, 31426, 31438, 31434, 18245, 18241, 31550, 31430 };

	/// <summary>
	/// Rows of id pairs: column 0 is the lowercase lookup key and column 1 the column name returned
	/// by MapName. Rows are scanned in order and the first match wins, and several keys can share
	/// one result, as the first two rows both yield 33363.
	/// </summary>
	static readonly int[,] ColumnNameIds =
	{
		{ 16879, 33363 }, { 46830, 33363 }, { 46756, 36174 }, { 165327, 165188 },
		{ 73088, 70534 }, { 49737, 8472 }, { 73214, 70652 }, { 89354, 31943 },
		{ 89344, 32651 }, { 73174, 70609 }, { 91830, 36231 }, { 46192, 33707 },
		{ 46094, 33485 }, { 165341, 165429 }, { 46210, 36249 }, { 46228, 36259 },
		{ 41054, 33732 }, { 46814, 33748 }, { 156756, 132804 }, { 156764, 132812 },
		{ 165292, 165194 }, { 73250, 36240 }, { 41070, 33451 }, { 73030, 70468 },
		{ 115299, 115327 }, { 87463, 47860 }, { 165298, 165208 }, { 41077, 33440 },
		{ 154317, 107436 }, { 73038, 70476 }, { 72809, 36274 }, { 72817, 36282 }
	};

	/// <summary>
	/// Consulted by FormatValue before ColumnNameIds, so a key found here overrides the general
	/// mapping; key 49737 yields 70652 here but 8472 in ColumnNameIds.
	/// </summary>
	static readonly int[,] FormatValueIds =
	{
		{ 165351, 70534 }, { 59223, 36231 }, { 80838, 36174 }, { 87313, 165188 },
		{ 49737, 70652 }, { 165355, 70609 }, { 54522, 33485 }, { 54517, 33707 }
	};

	/// <summary>
	/// Requested by OnBeforeBuild only when search fields are wanted. With the two ids it always
	/// requires, these cover every key of ColumnNameIds except 16879.
	/// </summary>
	static readonly int[] SearchFieldIds =
	{
		41054, 46814, 156756, 156764, 46094, 165327, 165292, 73214, 73250, 46192,
		73088, 46210, 41070, 73030, 46228, 115299, 87463, 165298, 41077, 154317,
		73038, 72809, 72817, 89354, 89344, 49737, 73174, 91830, 165341
	};

	/// <inheritdoc />
	public override string ToSqlWithOption(Clause c, ReadOption d)
	{
		// A TaskClause passed in directly is refused with a syntax error instead of being
		// translated.
		if (c is TaskClause)
			throw new QuerySyntaxException(
				StringTableLoader.GetString(72123), StringTableLoader.GetString(345));

		// Wraps the caller's clause in a logical clause together with an extra SQL condition on
		// the column found for id 115299. That condition is therefore combined with every
		// translated query.
		return base.ToSqlWithOption(
			new LogicalClause(StringTableLoader.GetString(39371), new Clause[] { c,
				new SqlClause(StringTableLoader.GetString(165531), new object[] {
					FindOrAddField(StringTableLoader.GetString(115299)).Name }) }), d);
	}

	/// <inheritdoc />
	protected override void AppendFieldClause(StringBuilder c, FieldClause d)
	{
		// Clauses are dispatched by field code before their runtime type; a clause matching either
		// code is cast to DateTimeClause, so any other clause type with that code fails with
		// InvalidCastException.
		if (FieldCode.Equals(d.Code.ID, StringTableLoader.GetString(49737)))
		{
			c.Append(
				BuildDateTimeValueCondition((DateTimeClause)d));
			return;
		}

		if (FieldCode.Equals(d.Code.ID, StringTableLoader.GetString(87313)))
		{
			c.Append(
				BuildDateTimeCondition2((DateTimeClause)d));
			return;
		}

		// Mutable clauses not matched by code are written by BuildOperatorSql; everything else
		// falls back to the base writer.
		if (d is MutableClause)
		{
			c.Append(
				BuildOperatorSql((MutableClause)d));
			return;
		}

		base.AppendFieldClause(c, d);
	}

	/// <inheritdoc />
	public override void AppendEntityKeyClause(StringBuilder c, MxEntityKeyClause d)
	{
		// Each pair of field ids selects a key writer bound to its own two column keys; unmatched
		// ids go to the base.
		if (FieldCode.Equals(d.Code.FID, StringTableLoader.GetString(165548))
			|| FieldCode.Equals(d.Code.FID, StringTableLoader.GetString(165565)))
		{
			AppendPrimaryKeyClause(c, d);
			return;
		}

		if (FieldCode.Equals(d.Code.FID, StringTableLoader.GetString(165455))
			|| FieldCode.Equals(d.Code.FID, StringTableLoader.GetString(165469)))
		{
			AppendSecondaryKeyClause(c, d);
			return;
		}

		base.AppendEntityKeyClause(c, d);
	}

	/// <summary>
	/// Appends the condition on the address book entry key.
	/// </summary>
	/// <param name="c">
	/// The instance of the <see cref="StringBuilder" /> being constructed.
	/// </param>
	///
	/// <param name="d">
	/// The queried <see cref="MxEntityKeyClause" />.
	/// </param>
	internal void AppendPrimaryKeyClause(StringBuilder c, MxEntityKeyClause d)
	{
		// Uses the same two keys (46210, 46228) that CreateAddressBookBinding passes to its nested
		// query.
		new SqlClauseBuilder.EntityKeyClauseWriter(
			this, StringTableLoader.GetString(46210), StringTableLoader.GetString(46228)).AppendClause(c, d);
	}

	/// <summary>
	/// Appends the condition on the lead key.
	/// </summary>
	/// <param name="c">
	/// The instance of the <see cref="StringBuilder" /> being constructed.
	/// </param>
	///
	/// <param name="d">
	/// The queried <see cref="MxEntityKeyClause" />.
	/// </param>
	internal void AppendSecondaryKeyClause(StringBuilder c, MxEntityKeyClause d)
	{
		// Uses the same two keys (72809, 72817) that CreateLeadBinding passes to its nested query.
		new SqlClauseBuilder.EntityKeyClauseWriter(
			this, StringTableLoader.GetString(72809), StringTableLoader.GetString(72817)).AppendClause(c, d);
	}

	/// <summary>
	/// Provides the condition of a date time clause.
	/// </summary>
	/// <param name="c">
	/// The queried <see cref="DateTimeClause" />.
	/// </param>
	public string BuildDateTimeCondition2(DateTimeClause c)
	{
		// Operator validation comes first, so an unsupported operator fails even when the values
		// are valid.
		if (!IsAnyOf(c.OP, DateTimeOperatorIds))
			throw new SqlFieldQueryException(
				ErrorCode.QueryInvalidOperator, c);

		// The operator can be rewritten by GetDateTimeRange, passed by ref, before
		// ToDisplayOperator converts it.
		string m = c.OP;
		IDateTimeValue i = null;
		IDateTimeValue j = null;
		IDateTimeValue k = null;
		IDateTimeValue l = null;
		IDateTimeContext e = c.Schema.DateTimeContext;

		// Two-value clauses, or ones that can expand to a range, fill the bounds i and j. The
		// all-day bounds k and l are fetched too but are used only when both hold values.
		if (c.Count == 2 || c.CanExpandToRange())
		{
			if (!c.GetDateTimeRange(ref m, out i, out j))
				throw new SqlFieldQueryException(
					ErrorCode.NotSupportedValue, c);

			c.GetAllDayDateTimeRange(out k, out l);
		}
		else
		{
			if (!c.GetDateTime(out i))
				throw new SqlFieldQueryException(
					ErrorCode.NotSupportedValue, c);

			// A single value that holds nothing is handed to BuildDateTimeCondition, and the rest
			// of this method is skipped.
			if (!i.HasValue)
				return BuildDateTimeCondition(c);
		}

		m = ToDisplayOperator(m, true);

		// A null from ToDisplayOperator means the operator has no display form and is rejected.
		if (m == null)
			throw new SqlFieldQueryException(
				ErrorCode.QueryInvalidOperator, c);

		// IgnoreYear is accepted only on UdfFieldCode fields; any other field with it set throws.
		if (c.IgnoreYear
				&& !(c.Schema.Code is UdfFieldCode))
			throw new SqlFieldQueryException(
				ErrorCode.IgnoreYearNotApplicableFieldQuery, c);

		string filter;
		if (c.Schema.Code is UdfFieldCode)
		{
			// UDF fields get their range built from the raw bounds without looking up a column.
			filter = BuildDateTimeRange(
				m, i, j, e, c);
		}
		else
		{
			// Non-UDF fields need a bound column; without one the query is rejected as
			// unsupported.
			SecureRecordBase.DataColumn column = FindFieldBySchema(c.Schema);
			if (column == null)
				throw new SqlFieldQueryException(
					ErrorCode.NotSupportedFieldQuery, c);

			string sc = column.Name;
			string prefix = StringTableLoader.GetString(24716);

			// The format is chosen by how many bounds hold values. With four it takes the column,
			// operator, four parameters and the column name for 165429; with two it takes the
			// column, operator and two parameters; with one, a single parameter. OrNull selects an
			// alternative format in each case.
			if (ModelHelpers.HasValue(i) && ModelHelpers.HasValue(j))
			{
				if (ModelHelpers.HasValue(k) && ModelHelpers.HasValue(l))
				{
					filter = string.Format(c.OrNull
							? StringTableLoader.GetString(144631)
							: StringTableLoader.GetString(165484),
						sc, m,
						AddFieldParameter(column, FormatDisplayDateTime(e, i.Value), prefix),
						AddFieldParameter(column, FormatDisplayDateTime(e, j.Value), prefix),
						AddFieldParameter(column, FormatDisplayDateTime(e, k.Value), prefix),
						AddFieldParameter(column, FormatDisplayDateTime(e, l.Value), prefix),
						FindOrAddField(StringTableLoader.GetString(165429)).Name);
				}
				else
				{
					filter = string.Format(c.OrNull
							? StringTableLoader.GetString(144631)
							: StringTableLoader.GetString(144603),
						sc, m,
						AddFieldParameter(column, FormatDisplayDateTime(e, i.Value), prefix),
						AddFieldParameter(column, FormatDisplayDateTime(e, j.Value), prefix));
				}
			}
			else if (ModelHelpers.HasValue(i))
			{
				filter = string.Format(c.OrNull
						? StringTableLoader.GetString(144540)
						: StringTableLoader.GetString(58827),
					sc, m,
					AddFieldParameter(column, FormatDisplayDateTime(e, i.Value), prefix));
			}
			else
			{
				// Reached when the lower bound of a range has no value, so the caller receives
				// null.
				filter = null;
			}
		}

		return filter;
	}

	/// <summary>
	/// Provides the condition of a schedule time block clause.
	/// </summary>
	/// <param name="c">
	/// The queried <see cref="DateTimeClause" />.
	/// </param>
	protected string BuildDateTimeValueCondition(DateTimeClause c)
	{
		string filter = null;

		// Only a single-value clause is examined for an empty value; with more values, or an item
		// that is not a DateTimeValue, dt stays null.
		DateTimeValue dt = c.Count == 1
			? c.LowerItem as DateTimeValue
			: null;

		if (dt != null && !dt.HasValue)
		{
			// An empty value may only be used with operator 18245, and the condition then tests
			// the column for 8472 alone.
			if (c.OP != StringTableLoader.GetString(18245))
				throw new SqlFieldQueryException(
					ErrorCode.QueryInvalidOperator, c);

			filter = string.Format(
				StringTableLoader.GetString(92465),
				FindOrAddField(StringTableLoader.GetString(8472)).Name);
		}
		else
		{
			// Otherwise that same column is combined with the general date-time condition from
			// BuildDateTimeClause.
			filter = string.Format(
				StringTableLoader.GetString(165439),
				FindOrAddField(StringTableLoader.GetString(8472)).Name,
				BuildDateTimeClause(c));
		}

		if (filter == null)
			throw new SqlFieldQueryException(
				ErrorCode.QueryNullValue, c);

		return filter;
	}

	/// <inheritdoc />
	internal override string WriteMutableItem(IMutable c, bool d)
	{
		// Writes the key condition against the same three columns that CreateMutableBinding and
		// BuildColumnSpecs use, in the order 107436, 33451, 33440.
		return BuildEntityKeyCondition(ResolveEntityKey(c),
			StringTableLoader.GetString(107436),
			StringTableLoader.GetString(33451),
			StringTableLoader.GetString(33440), d);
	}

	/// <inheritdoc />
	internal override SecureRecordBase.ColumnBinding ResolveFieldType(
		MxFieldSchema c, IScope d)
	{
		// The first matching code wins. Each cast assumes the schema type that goes with the code,
		// so a mismatched schema throws InvalidCastException.
		if (c.Code.Equals(StringTableLoader.GetString(16879)))
			return CreateInt32KeyAccessorDefault<TaskKey>((MxInt32KeySchema)c);
		if (c.Code.Equals(StringTableLoader.GetString(16462)))
			return CreateStringBinding((StringSchema)c);
		if (c.Code.Equals(StringTableLoader.GetString(80838)))
			return GetUidKeyAccessor(Context, (UidKeySchema)c, d);
		// The range binding needs two column names, resolved through RequireColumnName.
		if (c.Code.Equals(StringTableLoader.GetString(87313)))
			return BuildDateTimeRange(
				(DateTimeSchema)c,
				RequireColumnName(StringTableLoader.GetString(165327)),
				RequireColumnName(StringTableLoader.GetString(165341)), d);
		if (c.Code.Equals(StringTableLoader.GetString(165351)))
			return BuildDateTime((DateTimeSchema)c, d);
		if (c.Code.Equals(StringTableLoader.GetString(49737)))
			return CreateDateTimeBinding(c);
		// Boolean and integer fields here get fixed defaults: false and 0.
		if (c.Code.Equals(StringTableLoader.GetString(89344)))
			return BuildBooleanWithValue((BooleanSchema)c, d, false);
		if (c.Code.Equals(StringTableLoader.GetString(165355)))
			return BuildIntegerWithDefault((IntegerSchema)c, d, 0);
		if (c.Code.Equals(StringTableLoader.GetString(165372)))
			return CreateTaskKeyBinding((KeySchema)c);
		if (c.Code.Equals(StringTableLoader.GetString(165255)))
			return CreateLeadKeyBinding((KeySchema)c);
		if (c.Code.Equals(StringTableLoader.GetString(66147)))
			return CreateAddressBookBinding((AbEntrySchema)c, d);
		if (c.Code.Equals(StringTableLoader.GetString(54433)))
			return CreateLeadBinding((LeadSchema)c, d);

		// SecStatusSchema fields get no binding at all.
		if (c is SecStatusSchema)
			return null;

		if (c is MutableSchema)
			return CreateMutableBinding((MutableSchema)c);

		return base.ResolveFieldType(c, d);
	}

	internal SqlClauseBuilder.StringAccessor CreateStringBinding(StringSchema c)
	{
		return new SqlClauseBuilder.StringAccessor(
			StringTableLoader.GetString(16462),
			GetOrAddField(StringTableLoader.GetString(36231), true))
		{
			// A string field whose column holds no value reads as this default.
			DefaultValue = ""
		};
	}

	/// <summary>
	/// The three columns feed DateTimeFieldBinding.ReadInto: the value, a flag for a present date,
	/// and a flag that selects the DateTimeKind.
	/// </summary>
	internal DateTimeFieldBinding CreateDateTimeBinding(MxFieldSchema c)
	{
		return new DateTimeFieldBinding(((DateTimeSchema)c).DateTimeContext)
		{
			Value = GetOrAddField(StringTableLoader.GetString(70652), true),
			DateFlag = GetOrAddField(StringTableLoader.GetString(8472), true),
			TimeFlag = GetOrAddField(StringTableLoader.GetString(165429), true)
		};
	}

	/// <summary>
	/// The key range spans two columns, 36249 and 85570.
	/// </summary>
	internal SecureRecordBase.ColumnBinding CreateTaskKeyBinding(KeySchema c)
	{
		return CreateEntityKeyRange<AbEntryKey>(c,
			GetOrAddField(StringTableLoader.GetString(36249), true),
			GetOrAddField(StringTableLoader.GetString(85570), true));
	}

	internal AbEntryQuery.AbEntryEntity CreateAddressBookBinding(AbEntrySchema c, IScope d)
	{
		// Outside search mode no binding is made and null is returned. In search mode a nested
		// address book query is built and joined under this builder's alias.
		if (!SearchMode)
			return null;

		return new AbEntryQuery(Context, null, null)
		{
			ClientType = Valraria.Model.ClientType.Unknown,
			SearchMode = true
		}.CreateEntity(this, c, d,
			StringTableLoader.GetString(43079),
			StringTableLoader.GetString(85598),
			string.Format(StringTableLoader.GetString(70682),
				ClauseContext.AliasOrName, StringTableLoader.GetString(85598)),
			false,
			StringTableLoader.GetString(46210),
			StringTableLoader.GetString(46228),
			null);
	}

	internal SecureRecordBase.ColumnBinding CreateLeadKeyBinding(KeySchema c)
	{
		// Same shape as CreateTaskKeyBinding, over columns 36274 and 165263.
		return CreateEntityKeyRange<LeadKey>(c,
			GetOrAddField(StringTableLoader.GetString(36274), true),
			GetOrAddField(StringTableLoader.GetString(165263), true));
	}

	internal SecureRecordBase.ColumnBinding CreateLeadBinding(LeadSchema c, IScope d)
	{
		// Null outside search mode; otherwise a nested lead query joined under this builder's
		// alias.
		if (!SearchMode)
			return null;

		return new LeadQueryBuilder(c, null, null)
		{
			SearchMode = true
		}.CreateLeadQuery(this, c, d,
			StringTableLoader.GetString(43079),
			StringTableLoader.GetString(68588),
			string.Format(StringTableLoader.GetString(68591),
				ClauseContext.AliasOrName, StringTableLoader.GetString(68588)),
			false,
			StringTableLoader.GetString(72809),
			StringTableLoader.GetString(72817));
	}

	private SecureRecordBase.ColumnBinding CreateMutableBinding(MutableSchema c)
	{
		// The aliased key spans the same three columns that WriteMutableItem writes against.
		return CreateAliasedKey(c.Code.ID,
			StringTableLoader.GetString(107436),
			StringTableLoader.GetString(33451),
			StringTableLoader.GetString(33440));
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="SqlQueryTranslator" /> class.
	/// </summary>
	public SqlQueryTranslator(IAccessContext c, SqlCommand d, string e = "T")
		: base(c, d, StringTableLoader.GetString(165267), e)
	{
	}

	/// <summary>Counts the columns bound so far, the length of a row laid out by ordinal.</summary>
	public int CountItems() { return Columns2.Count; }

	/// <inheritdoc />
	protected override string ResolveColumnName(string c)
	{
		// Keys are lowercased before the lookup; a name with no row returns null.
		return MapName(c.ToLower(), ColumnNameIds);
	}

	/// <inheritdoc />
	protected override string FormatValue(MxFieldSchema c)
	{
		// For example, code 49737 resolves to 70652 here rather than to 8472 through
		// ResolveColumnName.
		string name = MapName(c.Code.ID.ToLower(), FormatValueIds);
		if (name != null)
			return name;

		return ResolveColumnName(c.Code.ID.ToString());
	}

	/// <inheritdoc />
	public override List<SecureRecordBase.DataColumn> BuildColumnSpecs(MxFieldSchema c)
	{
		// Codes matching 133634 expand to three columns in the fixed order 33451, 33440, 107436.
		if (c.Code.Any(new string[] { StringTableLoader.GetString(133634) }))
			return new List<SecureRecordBase.DataColumn>(3) {
				FindOrAddField(StringTableLoader.GetString(33451)),
				FindOrAddField(StringTableLoader.GetString(33440)),
				FindOrAddField(StringTableLoader.GetString(107436)) };

		return base.BuildColumnSpecs(c);
	}

	/// <inheritdoc />
	public override void OnBeforeBuild(bool c = false)
	{
		// These two columns are required on every build; the search list is added only when c is
		// true.
		RequireField(StringTableLoader.GetString(46830));
		RequireField(StringTableLoader.GetString(46756));

		if (!c)
			return;

		foreach (int id in SearchFieldIds)
			RequireField(StringTableLoader.GetString(id));
	}

	/// <inheritdoc />
	protected override SecureRecordBase.DataColumn CreateField(string name, int ordinal)
	{
		// Names are compared exactly, with no lowercasing. A size of -1 marks fixed-size types.
		// Only 33363 and 165429 are declared non-nullable, and any name not listed throws
		// NotImplementedException.
		if (IsAnyOf(name, 33748, 132812, 33732, 132804))
			return NewColumn(name, ordinal, SqlDbType.Decimal, true, -1);
		if (IsAnyOf(name, 36174, 33485))
			return NewColumn(name, ordinal, SqlDbType.VarChar, true, 12);
		if (IsAnyOf(name, 165194, 36240, 70534, 165188, 70652, 33707))
			return NewColumn(name, ordinal, SqlDbType.DateTime, true, -1);
		if (IsAnyOf(name, 36249, 70468, 36274, 33451))
			return NewColumn(name, ordinal, SqlDbType.VarChar, true, 24);
		if (IsAnyOf(name, 36259, 70476, 36282, 115327, 47860, 165208, 33440, 107436))
			return NewColumn(name, ordinal, SqlDbType.Int, true, -1);
		if (IsAnyOf(name, 31943))
			return NewColumn(name, ordinal, SqlDbType.VarChar, true, 4);
		if (IsAnyOf(name, 32651, 8472, 70609))
			return NewColumn(name, ordinal, SqlDbType.SmallInt, true, -1);
		if (IsAnyOf(name, 33363))
			return NewColumn(name, ordinal, SqlDbType.Int, false, -1);
		if (IsAnyOf(name, 36231))
			return NewColumn(name, ordinal, SqlDbType.VarChar, true, 255);
		if (IsAnyOf(name, 165429))
			return NewColumn(name, ordinal, SqlDbType.SmallInt, false, -1);

		throw new NotImplementedException(
			string.Format(StringTableLoader.GetString(43183), name));
	}

	SecureRecordBase.DataColumn NewColumn(string name, int ordinal, SqlDbType type, bool nullable, int size)
	{
		// Each column is tied to this builder's ClauseContext.
		return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, type, nullable, size);
	}

	static bool IsAnyOf(string value, params int[] ids)
	{
		// Each id is resolved through the string table on every call, and a match needs exact
		// equality.
		foreach (int id in ids)
			if (value == StringTableLoader.GetString(id))
				return true;

		return false;
	}

	static string MapName(string key, int[,] map)
	{
		// Returns the mapped name for the first row whose key matches, or null when no row does.
		for (int i = 0; i < map.GetLength(0); i++)
			if (key == StringTableLoader.GetString(map[i, 0]))
				return StringTableLoader.GetString(map[i, 1]);

		return null;
	}

	/// <summary>
	/// Reads one column as a nullable integer and assigns it to the TaskKey value it is given.
	/// </summary>
	internal class KeyFieldBinding : SecureRecordBase.ColumnBinding
	{
		public KeyFieldBinding(KeySchema c, SecureRecordBase.DataColumn d)
			: base(c.Code.ID)
		{
			this.parameter = d;
		}

		public override void ReadInto(Func<int, object> c, IValue d)
		{
			(d as TaskKey).Assign(SecureRecordBase.DataColumn.ToInt32Value(c(this.parameter.Ordinal), default(int?)));
		}

		public override void WriteFrom(Action<int, object> c, IValue d)
		{
			throw new NotImplementedException();
		}

		public override void Remap(SqlClauseBuilder c, SecureRecordBase.NamedSource d, Func<string, string> e = null)
		{
			// Repoints the column when the binding is moved under another named source, so later
			// reads use the new ordinal.
			this.parameter = c.ResolveFieldReference(d, this.parameter, e);
		}

		protected SecureRecordBase.DataColumn parameter;
	}

	internal class DateTimeFieldBinding : SecureRecordBase.ColumnBinding
	{
		/// <summary>
		/// The binding is registered under id 8472, the same id as the date flag column.
		/// </summary>
		public DateTimeFieldBinding(IDateTimeContext c)
			: base(StringTableLoader.GetString(8472))
		{
			this.dateTimeContext = c;
		}

		public override void ReadInto(Func<int, object> c, IValue d)
		{
			DateTimeField dt = d as DateTimeField;
			// A zero or null date flag clears the field. Otherwise a field allowing both date and
			// time is set from ticks: with a UTC database and time flag 0 the kind is Utc, and
			// with time flag 1 it is Local. A field allowing only date, or only time, is set from
			// the value column directly.
			if (SecureRecordBase.DataColumn.ToInt16Value(c(this.DateFlag.Ordinal), (short)0) != 0)
			{
				if (dt.Schema.AllowDate >= 0 && dt.Schema.AllowTime >= 0)
				{
					int cnt = SecureRecordBase.DataColumn.ToInt16Value(c(this.TimeFlag.Ordinal), (short)0);
					dt.SetDateTime(
						SecureRecordBase.DataColumn.ToDateTimeValue(c(this.Value.Ordinal), null).Ticks,
						this.dateTimeContext.IsDatabaseUtc && cnt == 0
							? DateTimeKind.Utc : DateTimeKind.Local);
				}
				else if (dt.Schema.AllowDate >= 0)
					dt.SetDate(SecureRecordBase.DataColumn.ToDateTimeValue(c(this.Value.Ordinal), null));
				else if (dt.Schema.AllowTime >= 0)
					dt.SetTime(SecureRecordBase.DataColumn.ToDateTimeValue(c(this.Value.Ordinal), null));
				else throw new NotImplementedException();
			}
			else dt.Clear();
		}

		public override void WriteFrom(Action<int, object> c, IValue d)
		{
			throw new NotImplementedException();
		}

		public override void Remap(SqlClauseBuilder c, SecureRecordBase.NamedSource d, Func<string, string> e = null)
		{
			// All three columns must be remapped together, or one read would mix ordinals from two
			// sources.
			this.Value = c.ResolveFieldReference(d, this.Value, e);
			this.DateFlag = c.ResolveFieldReference(d, this.DateFlag, e);
			this.TimeFlag = c.ResolveFieldReference(d, this.TimeFlag, e);
		}

		/// <summary>
		/// Public so CreateDateTimeBinding can set the columns in its object initializer.
		/// </summary>
		public SecureRecordBase.DataColumn Value;
		public SecureRecordBase.DataColumn DateFlag;
		public SecureRecordBase.DataColumn TimeFlag;
		protected IDateTimeContext dateTimeContext;
	}
}
