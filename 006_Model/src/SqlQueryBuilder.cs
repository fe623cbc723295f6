/*
 * Maps a record type's logical field codes onto SQL Server columns, and builds and runs the
 * SELECT, INSERT, UPDATE and DELETE text for those records on one shared SqlCommand.
 * ResolveColumnName turns a logical code into a physical column code. CreateField gives each
 * physical code a SqlDbType, a nullability flag and a length. ResolveFieldType picks the binding
 * object that reads a schema field back out of a result row. Query methods write text into a
 * StringBuilder while adding parameters to Command, then set Command.CommandText and execute it,
 * so text and parameters must be built on the same command. ToSqlWithOption combines a caller's
 * clause with a per-user filter.
 */
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using Valraria.Model.Security;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;

internal class SqlQueryBuilder : SqlClauseBuilder {
	/// <summary>
	/// Builds the whole phrase SQL before appending anything, so if ToPhraseSql throws, sb is left
	/// unchanged.
	/// </summary>
	public override void AppendPhraseClause(StringBuilder sb, PhraseClause clause) {
		sb.Append(ToPhraseSql(clause));
	}

	/// <summary>
	/// Runs a fresh PhraseTermHandler over the clause and reads back its combined key. It then
	/// throws on any recorded error, or wraps the key in a format string together with the name of
	/// the column found for code 16879.
	/// </summary>
	public string ToPhraseSql(PhraseClause clause) {
		var validator = new PhraseTermHandler(this);

		validator.ProcessClause(clause);

		var sqlSearch = validator.GetHandlerKey();

		// The error code is checked only after GetHandlerKey has run, so a failure in either
		// processing or key collection is caught here, and the computed sqlSearch is then
		// discarded.
		if (validator.LastErrorCode != 0) {
			throw new QueryPhraseException(validator.LastErrorCode, clause, StringTableLoader.GetString(345));
		}

		// A null or empty key returns the fixed table string by itself, and FindOrAddField is not
		// called on that path.
		var idpFriendly = string.IsNullOrEmpty(sqlSearch)
			? StringTableLoader.GetString(85931)
			: string.Format(StringTableLoader.GetString(91131), sqlSearch, FindOrAddField(StringTableLoader.GetString(16879)).Name);

		return idpFriendly;
	}

	/// <summary>
	/// A field whose code matches 46708 groups by three columns, for logical codes 90875, 46210 and
	/// 46228, joined by separator 30457. ResolveColumnName maps these to 34304, 36249 and 36259.
	/// Every other field uses the base grouping.
	/// </summary>
	protected override string ResolveGroupColumn(MxFieldSchema field) {
		if (field.Code.Any(StringTableLoader.GetString(46708))) {
			return FindOrAddField(StringTableLoader.GetString(90875)).Name + StringTableLoader.GetString(30457) + FindOrAddField(StringTableLoader.GetString(46210)).Name + StringTableLoader.GetString(30457) + FindOrAddField(StringTableLoader.GetString(46228)).Name;
		}

		return base.ResolveGroupColumn(field);
	}

	/// <summary>
	/// Two codes expand into multi-column sorts, and every part uses the caller's direction. Code
	/// 90767 sorts by 34478 then 34486, both DateTime columns in CreateField. Code 52191 sorts by
	/// 34304, 36249, 36259 in that order. Other codes fall through to the base.
	/// </summary>
	internal override string BuildSortExpression(MxFieldSchema field, ReadOption.FieldSortOrder sortOrder) {
		if (field.Code.Equals(StringTableLoader.GetString(90767)))
			return FormatOrderTerm(FindOrAddField(StringTableLoader.GetString(34478)), sortOrder.Direction) + StringTableLoader.GetString(30457) + FormatOrderTerm(FindOrAddField(StringTableLoader.GetString(34486)), sortOrder.Direction);

		if (field.Code.Equals(StringTableLoader.GetString(52191)))
			return FormatOrderTerm(FindOrAddField(StringTableLoader.GetString(34304)), sortOrder.Direction) + StringTableLoader.GetString(30457) +
				FormatOrderTerm(FindOrAddField(StringTableLoader.GetString(36249)), sortOrder.Direction) + StringTableLoader.GetString(30457) + FormatOrderTerm(FindOrAddField(StringTableLoader.GetString(36259)), sortOrder.Direction);

		return base.BuildSortExpression(field, sortOrder);
	}

	/// <summary>
	/// The branches are tested in order, so the MutableSchema type test wins over the later code
	/// checks for 29978, 32052 and 64945. Each code branch casts field to a specific schema class,
	/// so a field with that code but another class throws InvalidCastException.
	/// </summary>
	internal override SecureRecordBase.ColumnBinding ResolveFieldType(MxFieldSchema field, IScope scope) {
		SecureRecordBase.ColumnBinding bracc;
		if (field.Code.Equals(StringTableLoader.GetString(16879))) {
			bracc = CreateKeyValue();
		} else if (field.Code.Equals(StringTableLoader.GetString(16462))) {
			bracc = CreateStringSchemaValue((StringSchema) field);
		} else if (field.Code.Equals(StringTableLoader.GetString(90768))) {
			bracc = BuildBooleanWithValue((BooleanSchema) field, scope, false);
		} else if (field is MutableSchema) {
			bracc = CreateMutableValue((MutableSchema) field);
		} else if (field.Code.Equals(StringTableLoader.GetString(29978))) {
			bracc = CreateSecAccessColumns((SecAccess2LvlSchema) field);
		} else if (field.Code.Equals(StringTableLoader.GetString(32052))) {
			bracc = CreateSecStatusColumns((SecStatus2LvlSchema) field, scope);
		} else if (field.Code.Equals(StringTableLoader.GetString(64945))) {
			bracc = CreateDurationColumn((DurationSchema) field, scope);
		} else {
			bracc = base.ResolveFieldType(field, scope);
		}

		return bracc;
	}

	/// <summary>
	/// Delegates to the inherited BuildOptionalDuration with the same scope.
	/// </summary>
	internal SecureRecordBase.ColumnBinding CreateDurationColumn(DurationSchema field, IScope scope) {
		return BuildOptionalDuration(field, scope);
	}

	/// <summary>
	/// Binds the field's own code ID to the shared column 36231, whatever column the field would
	/// otherwise resolve to. CreateField types 36231 as VarChar with length -1, and reads are cut
	/// to 80 characters by TruncatedStringValue.
	/// </summary>
	internal TruncatedStringValue CreateStringColumnValue(StringSchema field) {
		return new TruncatedStringValue(field.Code.ID, GetOrAddField(StringTableLoader.GetString(36231), true));
	}

	internal TruncatedStringValue CreateStringSchemaValue(StringSchema field) {
		return CreateStringColumnValue(field);
	}

	/// <summary>
	/// Creates the key binding under code 16533, not the constructor's default "Key", and reads
	/// from column 46830.
	/// </summary>
	internal KeyColumnValue CreateKeyValue() {
		return new KeyColumnValue(StringTableLoader.GetString(16533)) {
			KeyColumn = GetOrAddField(StringTableLoader.GetString(46830), true),
		};
	}

	/// <summary>
	/// Builds the aliased key from the same three codes that CreateField types as SmallInt, VarChar
	/// of 24 and Int, passed in that order.
	/// </summary>
	private SecureRecordBase.ColumnBinding CreateMutableValue(MutableSchema schema) {
		return CreateAliasedKey(schema.Code.ID, StringTableLoader.GetString(34304), StringTableLoader.GetString(36249), StringTableLoader.GetString(36259));
	}

	/// <summary>
	/// Passes four columns positionally: 34369, 53088, 34398, 34389. CreateField types 34369 and
	/// 34398 as VarChar of 12 and 34389 as SmallInt, so the argument order must match the binding's
	/// constructor.
	/// </summary>
	private SecureRecordBase.ColumnAccessBinding CreateSecAccessColumns(SecAccess2LvlSchema schema) {
		return new SecureRecordBase.ColumnAccessBinding(schema.Code.ID, GetOrAddField(StringTableLoader.GetString(34369), true), GetOrAddField(StringTableLoader.GetString(53088), true), GetOrAddField(StringTableLoader.GetString(34398), true), GetOrAddField(StringTableLoader.GetString(34389), true));
	}

	/// <summary>
	/// The binding gets a NoteSecHandler over Context.Security plus the scope. It pairs a value
	/// column with a flag column for full access (90778 and 46097) and for read access (46774 and
	/// 46765).
	/// </summary>
	internal SecureRecordBase.SecStatus2LvlBinding CreateSecStatusColumns(SecStatus2LvlSchema schema, IScope scope) {
		return new SecureRecordBase.SecStatus2LvlBinding(new NoteSecHandler(Context.Security), schema, scope) {
			FullAccessValue = GetOrAddField(StringTableLoader.GetString(90778), true),
			FullAccessFlag = GetOrAddField(StringTableLoader.GetString(46097), true),
			ReadAccessValue = GetOrAddField(StringTableLoader.GetString(46774), true),
			ReadAccessFlag = GetOrAddField(StringTableLoader.GetString(46765), true),
		};
	}
	/// <summary>
	/// Forwards the context and command, a fixed table string, and singleQuoteReplace1 unchanged
	/// (default "N") to the base builder.
	/// </summary>
	public SqlQueryBuilder(IAccessContext context, SqlCommand command, string singleQuoteReplace1 = "N") : base(context, command, StringTableLoader.GetString(36327), singleQuoteReplace1) {
	}

	/// <summary>
	/// Maps a physical column code to its typed DataColumn. The arguments are the SQL type, a
	/// nullable flag and a length, and length -1 is used for non-sized types and the unbounded
	/// VarChar columns. Only 64943, 34420, 33363 and the 43960 column are created non-nullable. Any
	/// code not listed throws NotImplementedException with the code in the message, so each code
	/// that ResolveColumnName can return must have a branch here.
	/// </summary>
	protected override SecureRecordBase.DataColumn CreateField(string code, int ordinal) {
		SecureRecordBase.DataColumn column;
		if (code == StringTableLoader.GetString(33748) || code == StringTableLoader.GetString(33732)) {
			column = new SecureRecordBase.DataColumn(ClauseContext, code, ordinal, SqlDbType.Decimal, true, -1);
		} else if (code == StringTableLoader.GetString(36174) || code == StringTableLoader.GetString(34398) || code == StringTableLoader.GetString(34369)) {
			column = new SecureRecordBase.DataColumn(ClauseContext, code, ordinal, SqlDbType.VarChar, true, 12) {
				PropertyName = StringTableLoader.GetString(43816),
			};
		} else if (code == StringTableLoader.GetString(34402)) {
			column = new SecureRecordBase.DataColumn(ClauseContext, code, ordinal, SqlDbType.VarChar, true, 20);
		} else if (code == StringTableLoader.GetString(36249)) {
			column = new SecureRecordBase.DataColumn(ClauseContext, code, ordinal, SqlDbType.VarChar, true, 24) {
				PropertyName = StringTableLoader.GetString(30314),
			};
		} else if (code == StringTableLoader.GetString(64934) || code == StringTableLoader.GetString(36231)) {
			column = new SecureRecordBase.DataColumn(ClauseContext, code, ordinal, SqlDbType.VarChar, true, -1);
		} else if (code == StringTableLoader.GetString(34389)) {
			column = new SecureRecordBase.DataColumn(ClauseContext, code, ordinal, SqlDbType.SmallInt, true, -1);
		} else if (code == StringTableLoader.GetString(34304)) {
			column = new SecureRecordBase.DataColumn(ClauseContext, code, ordinal, SqlDbType.SmallInt, true, -1) {
				PropertyName = StringTableLoader.GetString(31988),
			};
		} else if (code == StringTableLoader.GetString(36259)) {
			column = new SecureRecordBase.DataColumn(ClauseContext, code, ordinal, SqlDbType.Int, true, -1) { PropertyName = StringTableLoader.GetString(28560) };
		} else if (code == StringTableLoader.GetString(34324) || code == StringTableLoader.GetString(90798) || code == StringTableLoader.GetString(43934) || code == StringTableLoader.GetString(34430)) {
			column = new SecureRecordBase.DataColumn(ClauseContext, code, ordinal, SqlDbType.Int, true, -1);
		} else if (code == StringTableLoader.GetString(34486) || code == StringTableLoader.GetString(34478)) {
			column = new SecureRecordBase.DataColumn(ClauseContext, code, ordinal, SqlDbType.DateTime, true, -1);
		} else if (code == StringTableLoader.GetString(64943)) {
			column = new SecureRecordBase.DataColumn(ClauseContext, code, ordinal, SqlDbType.Int, false, -1);
		} else if (code == StringTableLoader.GetString(34420)) {
			column = new SecureRecordBase.DataColumn(ClauseContext, code, ordinal, SqlDbType.SmallInt, false, -1);
		} else if (code == StringTableLoader.GetString(33363)) {
			column = new SecureRecordBase.DataColumn(ClauseContext, code, ordinal, SqlDbType.Int, false, -1);
		} else if (code == StringTableLoader.GetString(90805)) {
			// Produces a DateTime value computed from an expression built around the table alias,
			// not a stored column.
			column = new SecureRecordBase.TablelessDataColumn(string.Format(StringTableLoader.GetString(90699), ClauseContext.AliasOrName), code, ordinal, SqlDbType.DateTime, true, -1);
		} else if (code == StringTableLoader.GetString(90808)) {
			// The alias is spliced in six times, and the concatenated text is then passed through
			// string.Format with no arguments. Any braces in the table strings must therefore be
			// doubled, or Format throws FormatException. The result is typed BigInt.
			column = new SecureRecordBase.TablelessDataColumn(
				string.Format(
					StringTableLoader.GetString(90318) +
					ClauseContext.AliasOrName +
					StringTableLoader.GetString(90223) +
					ClauseContext.AliasOrName +
					StringTableLoader.GetString(90122) +
					ClauseContext.AliasOrName +
					StringTableLoader.GetString(90223) +
					ClauseContext.AliasOrName +
					StringTableLoader.GetString(92038) +
					ClauseContext.AliasOrName +
					StringTableLoader.GetString(90223) +
					ClauseContext.AliasOrName +
					StringTableLoader.GetString(92016)),
				code,
				ordinal,
				SqlDbType.BigInt,
				true,
				-1);
		} else if (code == StringTableLoader.GetString(43960)) {
			// Requested as 43960 but created under code 43152. Its source name comes from a
			// TypedAliasedName obtained or created for key 43150 through CreateDefaultNamedColumn.
			column = new SecureRecordBase.DataColumn(this.GetOrCreateField<SecureRecordBase.TypedAliasedName>(StringTableLoader.GetString(43150), CreateDefaultNamedColumn), StringTableLoader.GetString(43152), ordinal, SqlDbType.VarChar, false, 80);
		} else {
			throw new NotImplementedException(string.Format(StringTableLoader.GetString(43183), code));
		}

		return column;
	}

	/// <summary>
	/// Fields with code 29200 are redirected to column 90798, a nullable Int, whatever code the
	/// caller passed.
	/// </summary>
	protected override SecureRecordBase.DataColumn CreateField(MxFieldSchema field, string code, int ordinal) {
		if (field.Code.Equals(StringTableLoader.GetString(29200))) {
			return CreateField(StringTableLoader.GetString(90798), ordinal);
		}

		return CreateField(code, ordinal);
	}

	/// <summary>
	/// Lower-cases the code with ModelHelpers.ToSysLower before comparing, so each table key must
	/// already be lower-case to match. An unknown code returns null. Several logical codes share a
	/// column: 16879 and 46830 give 33363, 29200 and 91896 give 90798, 49812 and 46097 give 43934,
	/// and 87313 and 91721 give 90805.
	/// </summary>
	protected override string ResolveColumnName(string code) {
		string lowered = ModelHelpers.ToSysLower(code);
		string ret;
		if (lowered == StringTableLoader.GetString(16879) || lowered == StringTableLoader.GetString(46830)) {
			ret = StringTableLoader.GetString(33363);
		} else if (lowered == StringTableLoader.GetString(41054)) {
			ret = StringTableLoader.GetString(33732);
		} else if (lowered == StringTableLoader.GetString(46814)) {
			ret = StringTableLoader.GetString(33748);
		} else if (lowered == StringTableLoader.GetString(46756)) {
			ret = StringTableLoader.GetString(36174);
		} else if (lowered == StringTableLoader.GetString(46210)) {
			ret = StringTableLoader.GetString(36249);
		} else if (lowered == StringTableLoader.GetString(46228)) {
			ret = StringTableLoader.GetString(36259);
		} else if (lowered == StringTableLoader.GetString(29200) || lowered == StringTableLoader.GetString(91896)) {
			ret = StringTableLoader.GetString(90798);
		} else if (lowered == StringTableLoader.GetString(49812) || lowered == StringTableLoader.GetString(46097)) {
			ret = StringTableLoader.GetString(43934);
		} else if (lowered == StringTableLoader.GetString(91783)) {
			ret = StringTableLoader.GetString(34478);
		} else if (lowered == StringTableLoader.GetString(91791)) {
			ret = StringTableLoader.GetString(34486);
		} else if (lowered == StringTableLoader.GetString(91799)) {
			ret = StringTableLoader.GetString(34430);
		} else if (lowered == StringTableLoader.GetString(90778)) {
			ret = StringTableLoader.GetString(34369);
		} else if (lowered == StringTableLoader.GetString(91801)) {
			ret = StringTableLoader.GetString(34402);
		} else if (lowered == StringTableLoader.GetString(46305)) {
			ret = StringTableLoader.GetString(34389);
		} else if (lowered == StringTableLoader.GetString(46314)) {
			ret = StringTableLoader.GetString(34398);
		} else if (lowered == StringTableLoader.GetString(91811)) {
			ret = StringTableLoader.GetString(34324);
		} else if (lowered == StringTableLoader.GetString(90875)) {
			ret = StringTableLoader.GetString(34304);
		} else if (lowered == StringTableLoader.GetString(91830)) {
			ret = StringTableLoader.GetString(36231);
		} else if (lowered == StringTableLoader.GetString(91838)) {
			ret = StringTableLoader.GetString(64934);
		} else if (lowered == StringTableLoader.GetString(91719)) {
			ret = StringTableLoader.GetString(34420);
		} else if (lowered == StringTableLoader.GetString(90768)) {
			ret = StringTableLoader.GetString(64943);
		} else if (lowered == StringTableLoader.GetString(87313) || lowered == StringTableLoader.GetString(91721)) {
			ret = StringTableLoader.GetString(90805);
		} else if (lowered == StringTableLoader.GetString(91740)) {
			ret = StringTableLoader.GetString(90808);
		} else if (lowered == StringTableLoader.GetString(44003)) {
			ret = StringTableLoader.GetString(43960);
		} else {
			ret = null;
		}

		return ret;
	}

	/// <summary>
	/// Five codes are answered before the general mapping. Code 29200 returns 16571 here, whereas
	/// ResolveColumnName would give 90798. All other codes defer to ResolveColumnName with the raw
	/// ID and can therefore yield null.
	/// </summary>
	protected override string FormatValue(MxFieldSchema field) {
		if (field.Code.Equals(StringTableLoader.GetString(31878))) {
			return StringTableLoader.GetString(36231);
		}

		if (field.Code.Equals(StringTableLoader.GetString(91838))) {
			return StringTableLoader.GetString(64934);
		}

		if (field.Code.Equals(StringTableLoader.GetString(30811))) {
			return StringTableLoader.GetString(34402);
		}

		if (field.Code.Equals(StringTableLoader.GetString(29200))) {
			return StringTableLoader.GetString(16571);
		}

		if (field.Code.Equals(StringTableLoader.GetString(54522))) {
			return StringTableLoader.GetString(36174);
		}

		return ResolveColumnName(field.Code.ID);
	}

	/// <summary>
	/// Column 43960 gets a fixed qualified name and bypasses base qualification, and column itself
	/// is left unchanged.
	/// </summary>
	protected override string QualifyName(MxFieldSchema field, ref string column) {
		if (ModelHelpers.SysString.Equals(column, StringTableLoader.GetString(43960))) {
			return StringTableLoader.GetString(43883);
		}

		return base.QualifyName(field, ref column);
	}

	/// <summary>
	/// The composite field matching 46708 expands to three columns in the order 36249, 36259,
	/// 34304. ResolveGroupColumn lists the same three in a different order.
	/// </summary>
	public override List<SecureRecordBase.DataColumn> BuildColumnSpecs(MxFieldSchema field) {
		if (field.Code.Any(StringTableLoader.GetString(46708))) {
			return new List<SecureRecordBase.DataColumn>(3) { FindOrAddField(StringTableLoader.GetString(36249)), FindOrAddField(StringTableLoader.GetString(36259)), FindOrAddField(StringTableLoader.GetString(34304)) };
		}

		return base.BuildColumnSpecs(field);
	}

	/// <summary>
	/// Column 46830 is always required. With includeAllColumns the twenty further fields follow,
	/// giving 21 in all, which matches the size of the array BuildInsertValues fills.
	/// </summary>
	public override void OnBeforeBuild(bool includeAllColumns = false) {
		RequireField(StringTableLoader.GetString(46830));
		if (!includeAllColumns) {
			return;
		}

		RequireField(StringTableLoader.GetString(41054));
		RequireField(StringTableLoader.GetString(46814));
		RequireField(StringTableLoader.GetString(46756));
		RequireField(StringTableLoader.GetString(46210));
		RequireField(StringTableLoader.GetString(46228));
		RequireField(StringTableLoader.GetString(29200));
		RequireField(StringTableLoader.GetString(49812));
		RequireField(StringTableLoader.GetString(91783));
		RequireField(StringTableLoader.GetString(91791));
		RequireField(StringTableLoader.GetString(91799));
		RequireField(StringTableLoader.GetString(90778));
		RequireField(StringTableLoader.GetString(91801));
		RequireField(StringTableLoader.GetString(46305));
		RequireField(StringTableLoader.GetString(46314));
		RequireField(StringTableLoader.GetString(91811));
		RequireField(StringTableLoader.GetString(90875));
		RequireField(StringTableLoader.GetString(91830));
		RequireField(StringTableLoader.GetString(91838));
		RequireField(StringTableLoader.GetString(91719));
		RequireField(StringTableLoader.GetString(90768));
	}

	/// <summary>
	/// Wraps two fixed strings, the value, and a formatted expression built from the table alias,
	/// the value and precedingText.
	/// </summary>
	protected SecureRecordBase.TypedAliasedName CreateNamedSqlColumn(string value, string precedingText) {
		return new SecureRecordBase.TypedAliasedName(StringTableLoader.GetString(43079), StringTableLoader.GetString(43081), value, string.Format(StringTableLoader.GetString(43103), ClauseContext.AliasOrName, value, precedingText));
	}

	/// <summary>
	/// Fills a 21-slot row with each value placed at its column's ordinal. Every ordinal must be
	/// below 21, or the lambda throws IndexOutOfRangeException. The 18 fields set here leave the
	/// slots for 91830, 91838 and 90768 null. Two IDs come from AccessBase identifier calls on
	/// Command, the current user fills three columns, and type is stored as its int value.
	/// </summary>
	internal object[] BuildInsertValues(IDateTimeContext d, EntityType type, string myID, int doneStatus) {
		object[] record = new object[21];
		SecureRecordBase.DataColumn.SetIntColumn(0, FindOrAddField(StringTableLoader.GetString(46830)), (ordinal, val) => record[ordinal] = val);
		SecureRecordBase.DataColumn.SetLongColumn(AccessBase.NextIdentifier(Command, StringTableLoader.GetString(91746)), FindOrAddField(StringTableLoader.GetString(41054)), (ordinal, val) => record[ordinal] = val);
		SecureRecordBase.DataColumn.SetLongColumn(AccessBase.NextIdentifierForType(Command, 6), FindOrAddField(StringTableLoader.GetString(46814)), (ordinal, val) => record[ordinal] = val);
		SecureRecordBase.DataColumn.SetStringColumn(Context.CurrentUserId, FindOrAddField(StringTableLoader.GetString(46756)), (ordinal, val) => record[ordinal] = val);
		SecureRecordBase.DataColumn.SetStringColumn(myID, FindOrAddField(StringTableLoader.GetString(46210)), (ordinal, val) => record[ordinal] = val);
		SecureRecordBase.DataColumn.SetIntColumn(doneStatus, FindOrAddField(StringTableLoader.GetString(46228)), (ordinal, val) => record[ordinal] = val);
		SecureRecordBase.DataColumn.SetIntColumn(0, FindOrAddField(StringTableLoader.GetString(29200)), (ordinal, val) => record[ordinal] = val);
		SecureRecordBase.DataColumn.SetIntColumn(0, FindOrAddField(StringTableLoader.GetString(49812)), (ordinal, val) => record[ordinal] = val);
		SecureRecordBase.DataColumn.SetDateTimeColumn(d.Now, FindOrAddField(StringTableLoader.GetString(91783)), (ordinal, val) => record[ordinal] = val);
		SecureRecordBase.DataColumn.SetDateTimeColumn(d.Now, FindOrAddField(StringTableLoader.GetString(91791)), (ordinal, val) => record[ordinal] = val);
		SecureRecordBase.DataColumn.SetIntColumn(65535, FindOrAddField(StringTableLoader.GetString(91799)), (ordinal, val) => record[ordinal] = val);
		SecureRecordBase.DataColumn.SetStringColumn(Context.CurrentUserId, FindOrAddField(StringTableLoader.GetString(90778)), (ordinal, val) => record[ordinal] = val);
		SecureRecordBase.DataColumn.SetStringColumn(null, FindOrAddField(StringTableLoader.GetString(91801)), (ordinal, val) => record[ordinal] = val);
		SecureRecordBase.DataColumn.SetIntColumn(0, FindOrAddField(StringTableLoader.GetString(46305)), (ordinal, val) => record[ordinal] = val);
		SecureRecordBase.DataColumn.SetStringColumn(Context.CurrentUserId, FindOrAddField(StringTableLoader.GetString(46314)), (ordinal, val) => record[ordinal] = val);
		SecureRecordBase.DataColumn.SetIntColumn(0, FindOrAddField(StringTableLoader.GetString(91811)), (ordinal, val) => record[ordinal] = val);
		SecureRecordBase.DataColumn.SetIntColumn((int) type, FindOrAddField(StringTableLoader.GetString(90875)), (ordinal, val) => record[ordinal] = val);
		SecureRecordBase.DataColumn.SetIntColumn(0, FindOrAddField(StringTableLoader.GetString(91719)), (ordinal, val) => record[ordinal] = val);

		return record;
	}

	/// <summary>
	/// Builds a SELECT whose block matches column 46210 to note.Id and 46228 to note.Number. Each
	/// value goes in as a Command parameter, and the two conditions are joined by 20756. Returns
	/// the first row's values, or null when nothing matches.
	/// </summary>
	internal object[] ReadEntityRow(MxEntityKeyBase note) {
		object[] stat = null;

		StringBuilder queryText = new StringBuilder(1024);

		AppendSelect(queryText);
		AppendTableHeader(queryText);
		this.AppendBlock2(queryText, AddParameterThenFormat(Command, FindOrAddField(StringTableLoader.GetString(46210)), note.Id, (column, expr) => string.Format(StringTableLoader.GetString(93424), column.AliasOrName, expr)) + StringTableLoader.GetString(20756) + AddParameterThenFormat(Command, FindOrAddField(StringTableLoader.GetString(46228)), note.Number, (column, expr) => string.Format(StringTableLoader.GetString(93424), column.AliasOrName, expr))
		);

		Command.CommandText = queryText.ToString();
		using (var row = Command.ExecuteReader()) {
			// Only the first row is read, into an array sized to that reader's FieldCount.
			if (row.HasRows && row.Read()) {
				stat = new object[row.FieldCount];
				row.GetValues(stat);
			}
		}

		return stat;
	}

	/// <summary>
	/// Writes the row's columns and values with the 46830, 91838 and 90768 columns given as a
	/// separate list, runs it and converts the scalar result. A null result becomes 0, and DBNull
	/// throws InvalidCastException.
	/// </summary>
	internal int InsertAndGetId(object[] state) {
		var commandText = new StringBuilder(1024);

		var fieldsToSet = new List<SecureRecordBase.DataColumn> {
			FindOrAddField(StringTableLoader.GetString(46830)),
			FindOrAddField(StringTableLoader.GetString(91838)),
			FindOrAddField(StringTableLoader.GetString(90768)),
		};

		AppendColumnsAndValues(commandText, state, fieldsToSet);

		Command.CommandText = commandText.ToString();

		return Convert.ToInt32(Command.ExecuteScalar());
	}

	/// <summary>
	/// Returns -1 without touching the database when TryAppendChangedColumns returns false.
	/// Otherwise the changed-column text comes first, then the table name, then a block matching
	/// column 33363 to id through a parameter named 6337. The result is the affected row count.
	/// </summary>
	internal int UpdateRow(int id, object[] originalState, object[] newState) {
		var updateText = new StringBuilder(1024);
		if (!TryAppendChangedColumns(updateText, originalState, newState, null)) {
			return -1;
		}

		AppendTableName(updateText, true);

		var getTime = FindOrAddField(StringTableLoader.GetString(33363));

		this.AppendBlock2(updateText, string.Format(StringTableLoader.GetString(93424), getTime.Name, AddFieldParameter(getTime, id, StringTableLoader.GetString(6337))));

		Command.CommandText = updateText.ToString();
		return Command.ExecuteNonQuery();
	}

	/// <summary>
	/// Expresses the delete as a clause that compares 46830 with id, so it reuses the same text
	/// path as any other clause-driven command.
	/// </summary>
	internal int DeleteById(int id) {
		return ExecuteClauseCommand(new SqlClause(StringTableLoader.GetString(93424), new object[] { StringTableLoader.GetString(46830), id }));
	}

	/// <summary>
	/// Writes alias, table name and the clause SQL in that order, then returns the affected row
	/// count from ExecuteNonQuery.
	/// </summary>
	internal int ExecuteClauseCommand(Clause deleteClause) {
		var updateText = new StringBuilder(1024);

		AppendAlias(updateText);
		AppendTableName(updateText, true);
		this.AppendBlock2(updateText, ToSql(deleteClause));

		Command.CommandText = updateText.ToString();
		return Command.ExecuteNonQuery();
	}

	/// <summary>
	/// Overwrites command.CommandText with a fixed statement, appends six parameters and executes
	/// at once. Parameters are added, not replaced, so the command must not already carry
	/// parameters of these names. The sizes match the columns: Id is VarChar of 24 and the user ID
	/// is VarChar of 12.
	/// </summary>
	public static void AddKeyParameters(SqlCommand command, MxEntityKeyBase forRecord, string note, string n2KUserID, DateTime sQLToday) {
		command.CommandText = StringTableLoader.GetString(91763);
		command.Parameters.Add(new SqlParameter(StringTableLoader.GetString(72072), SqlDbType.SmallInt) { Value = (short) forRecord.EntityType, });
		command.Parameters.Add(new SqlParameter(StringTableLoader.GetString(72092), SqlDbType.VarChar, 24) { Value = forRecord.Id, });
		command.Parameters.Add(new SqlParameter(StringTableLoader.GetString(72102), SqlDbType.Int) { Value = forRecord.Number });
		// A null note is sent as DBNull.Value, because ADO.NET treats a parameter whose Value is
		// null as not supplied.
		if (note != null) {
			command.Parameters.Add(new SqlParameter(StringTableLoader.GetString(72116), SqlDbType.VarChar, 6000) { Value = note, });
		}
		else {
			command.Parameters.Add(new SqlParameter(StringTableLoader.GetString(72116), SqlDbType.VarChar, 6000) { Value = DBNull.Value, });
		}

		command.Parameters.Add(new SqlParameter(StringTableLoader.GetString(72114), SqlDbType.VarChar, 12) { Value = n2KUserID, });
		command.Parameters.Add(new SqlParameter(StringTableLoader.GetString(72127), SqlDbType.DateTime) { Value = sQLToday, });
		command.ExecuteNonQuery();
	}

	/// <summary>
	/// Rejects NoteClause outright. Otherwise it collects the clause SQL and, for non-admins, a
	/// user filter. A null clause for an admin gives an empty string, a null clause for any other
	/// user gives only the filter, and two conjuncts are joined by separator 34658.
	/// </summary>
	public override string ToSqlWithOption(Clause clause, ReadOption options) {
		if (clause is NoteClause) {
			throw new QuerySyntaxException(StringTableLoader.GetString(72123), StringTableLoader.GetString(345));
		}

		var conjuncts = new List<string>();
		if (clause != null) {
			conjuncts.Add(ToSql(clause));
		}

		// Never apply security to admins
		if (!Context.ImGod) {
			conjuncts.Add(BuildUserFilter(Context.CurrentUserId));
		}

		return conjuncts.Count == 0 ? "" : JoinNonEmpty(StringTableLoader.GetString(34658), conjuncts);
	}

	/// <summary>
	/// Dispatch order matters. Code 87313 is checked first and cast to DateTimeClause, then
	/// SecAccessSchema fields, then MutableClause, and everything else goes to the base.
	/// </summary>
	protected override void AppendFieldClause(StringBuilder sb, FieldClause atClause) {
		if (FieldCode.Equals(atClause.Code.ID, StringTableLoader.GetString(87313))) {
			sb.Append(FormatDateTimeClause((DateTimeClause) atClause));
		} else if (atClause.GetSchema() is SecAccessSchema) {
			BuildSecAccessClause(sb, (UidKeyClause) atClause);
		} else if (atClause is MutableClause) {
			sb.Append(BuildOperatorSql((MutableClause) atClause));
		} else {
			base.AppendFieldClause(sb, atClause);
		}
	}

	protected string FormatDateTimeClause(DateTimeClause dte) {
		return BuildDateTimeClause(dte);
	}

	/// <summary>
	/// Builds the key condition over the same logical trio used for grouping, 90875, 46210 and
	/// 46228, with allocated passed through.
	/// </summary>
	internal override string WriteMutableItem(IMutable c, bool allocated) {
		return BuildEntityKeyCondition(ResolveEntityKey(c), StringTableLoader.GetString(90875), StringTableLoader.GetString(46210), StringTableLoader.GetString(46228), allocated);
	}

	/// <summary>
	/// The schema is cast with as, so a schema of another class reaches the helper as null.
	/// </summary>
	public override string BuildSecAccessClause(UidKeyClause atClause) {
		var helper = new SqlClauseBuilder.UidKeyNotesClauseBuilder(this, atClause.GetSchema() as SecAccessSchema);

		return helper.GetSql(atClause);
	}

	/// <summary>
	/// Binds userId as a parameter on column 34369 and places it beside the table alias in format
	/// 72033, so the user ID never enters the SQL text directly.
	/// </summary>
	internal string BuildUserFilter(string userId) {
		string filter = AddFieldParameter(FindOrAddField(StringTableLoader.GetString(34369)), userId, null);
		return string.Format(StringTableLoader.GetString(72033), ClauseContext.AliasOrName, filter);
	}

	/// <summary>
	/// Factory handed to GetOrCreateField in CreateField. It passes its argument through as the
	/// value, with 36174 as the preceding text.
	/// </summary>
	private SecureRecordBase.TypedAliasedName CreateDefaultNamedColumn(string userId) {
		return CreateNamedSqlColumn(userId, StringTableLoader.GetString(36174));
	}

	/// <summary>
	/// Registers AppendSqlWhere as the handler for key 73411 on top of the base handler setup.
	/// </summary>
	internal class PhraseTermHandler : PhraseQueryBuilder<SqlClauseBuilder> {
		public PhraseTermHandler(SqlClauseBuilder com) : base(com, StringTableLoader.GetString(28546)) {
			Handlers.Add(StringTableLoader.GetString(73411), AppendSqlWhere);
		}

		/// <summary>
		/// Each word becomes at most one filter, and its Not flag decides whether the filter is
		/// negated.
		/// </summary>
		protected override void AppendSqlWhere(PhraseClause.Term term) {
			foreach (var wd in term.Words) {
				var qs = FormatWord(wd);

				if (!string.IsNullOrEmpty(qs)) {
					AddFilter(qs, wd.Not);
				}
			}
		}

		/// <summary>
		/// The formatted term is bound as a VarChar parameter through Session.AddTypedParameter,
		/// and only the parameter placeholder is inserted into format 73416.
		/// </summary>
		protected string FormatWord(PhraseClause.Word word) {
			string w;
			if (word.Quoted) {
				w = PhraseClauseHandler.FormatQuotedTerm(word.Value);
			}
			else {
				w = PhraseClauseHandler.FormatSearchTerm(word.Value);
			}

			// A null from the formatters drops the word, and AppendSqlWhere skips it, so such
			// words add no filter at all.
			if (w == null) {
				return null;
			}

			return string.Format(StringTableLoader.GetString(73416), Session.AddTypedParameter(SqlDbType.VarChar, w, null));
		}
	}

	/// <summary>
	/// Read-only column binding: WriteFrom throws NotSupportedException, and Remap can swap the
	/// column after construction.
	/// </summary>
	internal class TruncatedStringValue : SecureRecordBase.ColumnBinding {
		private SecureRecordBase.DataColumn column;

		public SecureRecordBase.DataColumn Column {
			get {
				return column;
			}

			protected set {
				column = value;
			}
		}

		public TruncatedStringValue(string fieldCode, SecureRecordBase.DataColumn dBColumn) : base(fieldCode) {
			Column = dBColumn;
		}

		/// <summary>
		/// A missing value is converted with "" as the fallback before truncation.
		/// </summary>
		public override void ReadInto(Func<int, object> getColumn, IValue value) {
			var strVal = value as IStringValue;

			var embBlocks = SecureRecordBase.DataColumn.ToStringValue(getColumn(Column.Ordinal), "");

			strVal.Value = TruncateValue(embBlocks);
		}

		/// <summary>
		/// Null or empty gives "". Text over 80 characters keeps its first 80 and gains suffix
		/// 58808, so 100 characters become 80 plus the suffix, while exactly 80 stays unchanged.
		/// </summary>
		public static string TruncateValue(string embBlocks) {
			if (string.IsNullOrEmpty(embBlocks)) {
				embBlocks = "";
			}
			else if (embBlocks.Length > 80) {
				var ret = embBlocks.Substring(0, 80);
				embBlocks = ret + StringTableLoader.GetString(58808);
			}

			return embBlocks;
		}

		public override void WriteFrom(Action<int, object> assignToColumn, IValue value) {
			throw new NotSupportedException();
		}

		/// <summary>
		/// Replaces Column with the reader's resolution against the given source, so later ReadInto
		/// calls use the new column's ordinal.
		/// </summary>
		public override void Remap(SqlClauseBuilder reader, SecureRecordBase.NamedSource command, Func<string, string> getSuffix = null) {
			Column = reader.ResolveFieldReference(command, Column, getSuffix);
		}
	}

	/// <summary>
	/// KeyColumn is a public field set through the initializer in CreateKeyValue, and it must be
	/// set before ReadInto or Remap run.
	/// </summary>
	internal class KeyColumnValue : SecureRecordBase.ColumnBinding {
		public SecureRecordBase.DataColumn KeyColumn;

		public KeyColumnValue(string nkKeyCode = "Key") : base(nkKeyCode) {
		}

		/// <summary>
		/// The column is read as int? with null as the fallback, and that nullable value goes to
		/// NoteKey.Assign.
		/// </summary>
		public override void ReadInto(Func<int, object> getColumn, IValue value) {
			var newKey = value as NoteKey;
			var sourceNoteKey = SecureRecordBase.DataColumn.ToInt32Value(getColumn(KeyColumn.Ordinal), default(int?));

			newKey.Assign(sourceNoteKey);
		}

		public override void WriteFrom(Action<int, object> assignToColumn, IValue value) {
			throw new NotSupportedException();
		}

		/// <summary>
		/// Rebinds KeyColumn the same way TruncatedStringValue.Remap rebinds its column.
		/// </summary>
		public override void Remap(SqlClauseBuilder reader, SecureRecordBase.NamedSource command, Func<string, string> getSuffix = null) {
			KeyColumn = reader.ResolveFieldReference(command, KeyColumn, getSuffix);
		}
	}
}
