/*
 * Builds and runs parameterized SQL against one table context, turning field codes into typed
 * columns and keeping the stored code ids of each type id for an entity in step with a new value.
 * Loading selects every field for an entity's id and number and groups consecutive rows that share
 * a type id into UdfRecordGroup lists keyed by that type id. Syncing compares a stored group with
 * an incoming StringEnumField and executes one statement per removed code and one per added code.
 * Within a phase the command text and parameters are built once, and later executions change only
 * the code parameter. Clear resets the shared commandBuilder between phases.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

using Valraria.Model;
using Valraria.Model.Access;

/// <summary>
/// Specializes SqlClauseBuilder for the "UDFDef" context, supplying its own column-name mapping,
/// column definitions and statement templates on top of the base builder's field and parameter
/// handling.
/// </summary>
internal class UdfSqlBuilder : SqlClauseBuilder {

	/// <summary>
	/// Holds the statement text used inside SyncStringEnumValues. It is built once per phase and
	/// then executed repeatedly, so it must be emptied through Clear before the next phase appends
	/// its own statement.
	/// </summary>
	private StringBuilder commandBuilder;

	/// <summary>
	/// A field whose code equals "Active" exactly (a case-sensitive comparison) gets no binding,
	/// because null is returned. Every other field is resolved by the base class.
	/// </summary>
	internal override SecureRecordBase.ColumnBinding ResolveFieldType(MxFieldSchema recordColumn, IScope scope) {
		return recordColumn.Code.Equals("Active") ? null : base.ResolveFieldType(recordColumn, scope);
	}

	/// <summary>
	/// prefixNumber defaults to "UDF" and is passed to the base class together with the fixed
	/// context name. The buffer starts at 1024 characters so short statements need no regrowth.
	/// </summary>
	public UdfSqlBuilder(IAccessContext context, SqlCommand cmd, string prefixNumber = "UDF") : base(context, cmd, "UDFDef", prefixNumber) {
		this.commandBuilder = new StringBuilder(1024);
	}

	/// <summary>
	/// Empties this class's statement buffer before the base builder resets its own state, so the
	/// next statement is not appended after the previous one.
	/// </summary>
	public override void Clear() {
		this.commandBuilder.Clear();
		base.Clear();
	}

	/// <summary>
	/// The incoming name is lowercased with ModelHelpers.ToSysLower before it is compared with
	/// fourteen fixed table strings, so each key must equal the lowercased form to match. The first
	/// match returns its paired column code; a name matching no key yields null.
	/// </summary>
	protected override string ResolveColumnName(string value) {
		var key = ModelHelpers.ToSysLower(value);
		if (key == StringTableLoader.GetString(46830)) return StringTableLoader.GetString(33363);
		if (key == StringTableLoader.GetString(46210)) return StringTableLoader.GetString(36249);
		if (key == StringTableLoader.GetString(46228)) return StringTableLoader.GetString(36259);
		if (key == StringTableLoader.GetString(87463)) return StringTableLoader.GetString(47860);
		if (key == StringTableLoader.GetString(182523)) return StringTableLoader.GetString(98920);
		if (key == StringTableLoader.GetString(166803)) return StringTableLoader.GetString(166732);
		if (key == StringTableLoader.GetString(91783)) return StringTableLoader.GetString(34478);
		if (key == StringTableLoader.GetString(166816)) return StringTableLoader.GetString(166737);
		if (key == StringTableLoader.GetString(166825)) return StringTableLoader.GetString(46689);
		if (key == StringTableLoader.GetString(166844)) return StringTableLoader.GetString(166746);
		if (key == StringTableLoader.GetString(46094)) return StringTableLoader.GetString(33485);
		if (key == StringTableLoader.GetString(46192)) return StringTableLoader.GetString(33707);
		if (key == StringTableLoader.GetString(72709)) return StringTableLoader.GetString(70255);
		if (key == StringTableLoader.GetString(46725)) return StringTableLoader.GetString(33634);
		return null;
	}

	/// <summary>
	/// Chooses the column code that holds a value of the given schema kind. Cases are tried top to
	/// bottom, so a schema that matches more than one pattern gets the first. String and hyperlink
	/// schemas share one column, numeric and integer schemas share another, and an unlisted schema
	/// kind returns null.
	/// </summary>
	protected override string FormatValue(MxFieldSchema schema) {
		switch (schema) {
			case StringEnumSchema _:	return StringTableLoader.GetString(98920);
			case StringSchema _:		return StringTableLoader.GetString(166746);
			case HyperlinkSchema _:		return StringTableLoader.GetString(166746);
			case NumericSchema _:		return StringTableLoader.GetString(46689);
			case IntegerSchema _:		return StringTableLoader.GetString(46689);
			case DateTimeSchema _:		return StringTableLoader.GetString(34478);
			default: return null;
		}
	}

	/// <summary>
	/// One field is always required. With allFields the other thirteen are added, giving fourteen,
	/// the same as UdfRecord.ColumnCount. The load methods pass true so that every slot of
	/// UdfRecord is filled from the reader.
	/// </summary>
	public override void OnBeforeBuild(Boolean allFields = false) {
		this.RequireField(StringTableLoader.GetString(46830));

		if (!allFields) return;

		this.RequireField(StringTableLoader.GetString(46210));
		this.RequireField(StringTableLoader.GetString(46228));
		this.RequireField(StringTableLoader.GetString(87463));
		this.RequireField(StringTableLoader.GetString(182523));
		this.RequireField(StringTableLoader.GetString(166803));
		this.RequireField(StringTableLoader.GetString(91783));
		this.RequireField(StringTableLoader.GetString(166816));
		this.RequireField(StringTableLoader.GetString(166825));
		this.RequireField(StringTableLoader.GetString(166844));
		this.RequireField(StringTableLoader.GetString(46094));
		this.RequireField(StringTableLoader.GetString(46192));
		this.RequireField(StringTableLoader.GetString(72709));
		this.RequireField(StringTableLoader.GetString(46725));
	}

	/// <summary>
	/// Each known column code gets a DataColumn with its SqlDbType, a flag and a size, where -1 is
	/// passed for types given no length. An unknown code throws NotImplementedException, so a new
	/// column needs a case here as well as entries in ResolveColumnName and OnBeforeBuild.
	/// </summary>
	protected override SecureRecordBase.DataColumn CreateField(string code, int valueIndex) {
		if (code == StringTableLoader.GetString(33363))		return new SecureRecordBase.DataColumn(ClauseContext, code, valueIndex, SqlDbType.Int, true, -1);
		if (code == StringTableLoader.GetString(36249))		return new SecureRecordBase.DataColumn(ClauseContext, code, valueIndex, SqlDbType.VarChar, false, 24);
		if (code == StringTableLoader.GetString(36259))		return new SecureRecordBase.DataColumn(ClauseContext, code, valueIndex, SqlDbType.Int, true, -1);
		if (code == StringTableLoader.GetString(47860))		return new SecureRecordBase.DataColumn(ClauseContext, code, valueIndex, SqlDbType.Int, true, -1);
		if (code == StringTableLoader.GetString(98920))		return new SecureRecordBase.DataColumn(ClauseContext, code, valueIndex, SqlDbType.Int, true, -1);
		if (code == StringTableLoader.GetString(166732))	return new SecureRecordBase.DataColumn(ClauseContext, code, valueIndex, SqlDbType.Int, true, -1);
		if (code == StringTableLoader.GetString(34478))		return new SecureRecordBase.DataColumn(ClauseContext, code, valueIndex, SqlDbType.DateTime, true, -1);
		if (code == StringTableLoader.GetString(166737))	return new SecureRecordBase.DataColumn(ClauseContext, code, valueIndex, SqlDbType.VarChar, true, 4);
		if (code == StringTableLoader.GetString(46689))		return new SecureRecordBase.DataColumn(ClauseContext, code, valueIndex, SqlDbType.Float, true, -1);
		if (code == StringTableLoader.GetString(166746))	return new SecureRecordBase.DataColumn(ClauseContext, code, valueIndex, SqlDbType.VarChar, true, 750);
		if (code == StringTableLoader.GetString(33485))		return new SecureRecordBase.DataColumn(ClauseContext, code, valueIndex, SqlDbType.VarChar, false, 12);
		if (code == StringTableLoader.GetString(33707))		return new SecureRecordBase.DataColumn(ClauseContext, code, valueIndex, SqlDbType.DateTime, true, -1);
		if (code == StringTableLoader.GetString(70255))		return new SecureRecordBase.DataColumn(ClauseContext, code, valueIndex, SqlDbType.VarChar, false, 12);
		if (code == StringTableLoader.GetString(33634))		return new SecureRecordBase.DataColumn(ClauseContext, code, valueIndex, SqlDbType.DateTime, true, -1);
		throw new NotImplementedException($"Parsing \"{code}\" SQL params is not implemented. Add or modify the missing case.");
	}

	/// <summary>
	/// Forwards to the code-only overload, so both creation paths produce identical column
	/// definitions for a given code.
	/// </summary>
	protected override SecureRecordBase.DataColumn CreateField(MxFieldSchema schema, string code, int valueIndex) {
		return this.CreateField(code, valueIndex);
	}

	/// <summary>
	/// Unpacks the sort key's entity type, id and number and passes them on to BuildEntityValues.
	/// </summary>
	internal object[] BuildKeyValues(MxEntityKeyBase sortKey) {
		return this.BuildEntityValues(sortKey.EntityType, sortKey.Id, sortKey.Number);
	}

	/// <summary>
	/// Produces a row image for a new record. Each Set*Column call receives the column returned by
	/// FindOrAddField and writes the converted value through the callback at the index that column
	/// supplies. Integers start at 0, the date, code, number and text slots start null, and two
	/// slots take Context.CurrentUserId.
	/// </summary>
	internal object[] BuildEntityValues(EntityType type, String id, Int32 number) {
		// The array is sized to the fixed fourteen slots. Ten slots are written below, and any
		// slot that no call writes stays null.
		var values = new object[UdfRecordGroup.UdfRecord.ColumnCount];

		SecureRecordBase.DataColumn.SetIntColumn(0, this.FindOrAddField(StringTableLoader.GetString(46830)), (index, value) => values[index] = value);
		SecureRecordBase.DataColumn.SetStringColumn(id, this.FindOrAddField(StringTableLoader.GetString(46210)), (index, value) => values[index] = value);
		SecureRecordBase.DataColumn.SetIntColumn(number, this.FindOrAddField(StringTableLoader.GetString(46228)), (index, value) => values[index] = value);
		SecureRecordBase.DataColumn.SetIntColumn(0, this.FindOrAddField(StringTableLoader.GetString(166803)), (index, value) => values[index] = value);
		SecureRecordBase.DataColumn.SetDateTimeColumn(null, this.FindOrAddField(StringTableLoader.GetString(91783)), (index, value) => values[index] = value);
		SecureRecordBase.DataColumn.SetStringColumn(null, this.FindOrAddField(StringTableLoader.GetString(166816)), (index, value) => values[index] = value);
		SecureRecordBase.DataColumn.SetDoubleColumn(null, this.FindOrAddField(StringTableLoader.GetString(166825)), (index, value) => values[index] = value);
		SecureRecordBase.DataColumn.SetStringColumn(null, this.FindOrAddField(StringTableLoader.GetString(166844)), (index, value) => values[index] = value);
		SecureRecordBase.DataColumn.SetStringColumn(Context.CurrentUserId, this.FindOrAddField(StringTableLoader.GetString(46094)), (index, value) => values[index] = value);
		SecureRecordBase.DataColumn.SetStringColumn(Context.CurrentUserId, this.FindOrAddField(StringTableLoader.GetString(72709)), (index, value) => values[index] = value);

		return values;
	}

	/// <summary>
	/// For each type id, reads the value stored under the code that UdfDefinitionRecord.TypeId2Code
	/// gives. Values that are not a StringEnumField are skipped. A null group is passed, so every
	/// selected code counts as new and is inserted, no removal statement runs, and the result of
	/// each sync is discarded.
	/// </summary>
	public void SetStringEnumFields(MxEntityKeyBase sortKey, IMultiValue values, HashSet<int> allTypeIds) {
		foreach (int typeId in allTypeIds) {
			var useTypeId = typeId;
			var newValue = values[UdfDefinitionRecord.TypeId2Code(useTypeId)];
			if (newValue is StringEnumField newValueStringField) SyncStringEnumValues(sortKey, useTypeId, null, newValueStringField);
		}
	}

	/// <summary>
	/// Loads the stored groups for all requested type ids in one query, then syncs each type id.
	/// The result uses |=, so it stays true once any sync reports a change. A type id with no
	/// stored rows gets a null group, and that path of SyncStringEnumValues leaves its result false
	/// even when it inserts codes.
	/// </summary>
	public bool UpdateStringEnumFields(MxEntityKeyBase sortKey, IMultiValue values, HashSet<int> allTypeIds) {
		var returnValue = false;
		Dictionary<int, UdfRecordGroup> allTypeIdUdfSets = LoadRecordGroupsFor(sortKey, allTypeIds);

		foreach (int typeId in allTypeIds) {
			var useTypeId = typeId;
			var typeIdExistsInUdfSets = allTypeIdUdfSets.ContainsKey(useTypeId);
			var useTypeIdUdfSets = typeIdExistsInUdfSets ? allTypeIdUdfSets[useTypeId] : null;
			var newValue = values[UdfDefinitionRecord.TypeId2Code(useTypeId)];
			if (newValue is StringEnumField newValueStringField) returnValue |= SyncStringEnumValues(sortKey, useTypeId, useTypeIdUdfSets, newValueStringField);
		}

		return returnValue;
	}

	/// <summary>
	/// Selects all fields of the rows that match the sort key's id and number and returns them
	/// grouped by type id. An empty result gives an empty dictionary.
	/// </summary>
	public Dictionary<int, UdfRecordGroup> LoadRecordGroups(MxEntityKeyBase sortKey) {
		var udfSets = new Dictionary<int, UdfRecordGroup>();
		var bld = new StringBuilder(1024);

		// Requiring all fields makes the select return every column that UdfRecord reads by slot
		// position.
		this.OnBeforeBuild(true);
		AppendSelect(bld);
		AppendTableHeader(bld);

		var idField = FindOrAddField(StringTableLoader.GetString(91753));
		var numberField = FindOrAddField(StringTableLoader.GetString(46228));
		// Each FormatParameterValue call adds a parameter to Command and returns the placeholder
		// that is placed into the formatted condition, so the values never enter the SQL text
		// directly.
		AppendBlock2(bld, string.Format(StringTableLoader.GetString(166762), new object[] {
			idField.Name,
			numberField.Name,
			FormatParameterValue(idField, sortKey.Id, StringTableLoader.GetString(6337)),
			FormatParameterValue(numberField, sortKey.Number, StringTableLoader.GetString(6337))
		}));
		AppendColumnList(bld, StringTableLoader.GetString(89514), new string[] { StringTableLoader.GetString(47860), StringTableLoader.GetString(98920) });

		Command.CommandText = bld.ToString();
		using (var reader = Command.ExecuteReader()) {
			if (reader.HasRows) {
				var udfSet = new UdfRecordGroup();
				while (reader.Read()) {
					var record = new UdfRecordGroup.UdfRecord(reader);
					// close the current set when the type id changes
					if (udfSet.TypeId != record.TypeId && udfSet.TypeId != 0) {
						// Worked example: rows with type ids 5, 5, 7. The first row meets an empty
						// group whose TypeId is 0, so no group is closed and the row is added. The
						// second row matches 5. The third row differs from 5, so group 5 is stored
						// and a new group starts. The last group, 7, is stored after the loop.
						// Rows of one type id must be adjacent, because a type id that reappeared
						// later would make Dictionary.Add throw ArgumentException.
						udfSets.Add(udfSet.TypeId, udfSet);
						udfSet = new UdfRecordGroup();
					}
					udfSet.Add(record);
				}
				// add last udfSet with non empty typeId
				if (udfSet.TypeId != 0) {
					// The final group is added only if it holds rows, since an empty group reports
					// TypeId 0.
					udfSets.Add(udfSet.TypeId, udfSet);
				}
			}
		}

		return udfSets;
	}

	/// <summary>
	/// Works like LoadRecordGroups but also limits the rows to the given type ids. Each type id
	/// becomes its own command parameter, and ModelHelpers.Concat joins their placeholders with a
	/// separator into the condition.
	/// </summary>
	public Dictionary<int, UdfRecordGroup> LoadRecordGroupsFor(MxEntityKeyBase sortKey, IEnumerable<int> typeIds) {
		var udfSets = new Dictionary<int, UdfRecordGroup>();
		var bld = new StringBuilder(1024);

		this.OnBeforeBuild(true);
		AppendSelect(bld);
		AppendTableHeader(bld);

		var idField = FindOrAddField(StringTableLoader.GetString(91753));
		var numberField = FindOrAddField(StringTableLoader.GetString(46228));
		var typeIdField = FindOrAddField(StringTableLoader.GetString(87463));
		AppendBlock2(bld, string.Format(StringTableLoader.GetString(166658), new object[] {
			idField.Name,
			FormatParameterValue(idField, sortKey.Id, StringTableLoader.GetString(6337)),
			numberField.Name,
			FormatParameterValue(numberField, sortKey.Number, StringTableLoader.GetString(6337)),
			typeIdField.Name,
			ModelHelpers.Concat(typeIds, n => this.FormatParameterValue(typeIdField, n, StringTableLoader.GetString(6337)), StringTableLoader.GetString(30457))
		}));
		AppendColumnList(bld, StringTableLoader.GetString(89514), new string[] { StringTableLoader.GetString(47860), StringTableLoader.GetString(98920) });

		Command.CommandText = bld.ToString();
		// Uses the same adjacency-based grouping as LoadRecordGroups. A type id can appear in the
		// result only if both the query returned rows for it and those rows came together.
		using (var reader = Command.ExecuteReader()) {
			if (reader.HasRows) {
				var udfSet = new UdfRecordGroup();
				while (reader.Read()) {
					var record = new UdfRecordGroup.UdfRecord(reader);
					// close the current set when the type id changes
					if (udfSet.TypeId != record.TypeId && udfSet.TypeId != 0) {
						udfSets.Add(udfSet.TypeId, udfSet);
						udfSet = new UdfRecordGroup();
					}
					udfSet.Add(record);
				}
				// add last udfSet with non empty typeId
				if (udfSet.TypeId != 0) {
					udfSets.Add(udfSet.TypeId, udfSet);
				}
			}
		}

		return udfSets;
	}

	/// <summary>
	/// Compares two sets of keys. A key only in left maps to -1, a key only in right maps to 1, and
	/// a key in both maps to 0 only when the first left element with the same hash code is not
	/// Equals to it. Example: left {3, 4}, right {4, 5} gives {3: -1, 5: 1}. A duplicate key in
	/// either input makes Dictionary.Add throw ArgumentException. Every lookup scans a sequence, so
	/// the cost grows with the product of the two sizes.
	/// </summary>
	internal Dictionary<T, int> FindSetDifferences<T>(IEnumerable<T> left, IEnumerable<T> right) {
		var differences = new Dictionary<T, int>();

		foreach (var v in left) if (!right.Contains(v)) differences.Add(v, -1);
		foreach (var v in right) {
			// For int keys, equal hash codes imply equality, so a key present in both sets
			// produces no entry.
			if (left.Contains(v)) { if (!left.First(f => v.GetHashCode() == f.GetHashCode()).Equals(v)) differences.Add(v, 0); }
			else differences.Add(v, 1);
		}
		return differences;
	}

	/// <summary>
	/// Ends the statement with ';' and a line break, so repeated calls stack separate statements in
	/// one batch.
	/// </summary>
	internal void AppendSql(ref StringBuilder builder, string value) {
		builder.Append(value);
		builder.AppendLine(";");
	}

	/// <summary>
	/// Same as AppendSql, but first fills the composite format with the given arguments.
	/// </summary>
	internal void AppendFormattedSql(ref StringBuilder builder, string format, params object[] value) {
		builder.AppendFormat(format, value);
		builder.AppendLine(";");
	}

	/// <summary>
	/// Resolves the field by name, adds a parameter for the value, and returns the placeholder to
	/// put into SQL text.
	/// </summary>
	internal virtual string FormatNamedValue(string name, object value, string suffix) {
		return FormatParameterValue(FindOrAddField(name), value, suffix);
	}

	/// <summary>
	/// Returns whatever AddParameterForField returns and, as a side effect, adds the parameter to
	/// Command. SyncStringEnumValues passes a string here and later uses the same string to look
	/// the parameter up in Command.Parameters and in the statement templates.
	/// </summary>
	internal String FormatParameterValue(SecureRecordBase.DataColumn column, object value, string suffix = null) {
		return AddParameterForField(this.Command, column, value, suffix);
	}

	/// <summary>
	/// Only replaces the value of a parameter that already exists. SqlParameterCollection's name
	/// indexer throws when the name is absent, so this works only after the first loop iteration
	/// has added the parameter.
	/// </summary>
	internal void SetParameterValue(string parameterName, SecureRecordBase.DataColumn column, object value) {
		Command.Parameters[parameterName].Value = value;
	}

	/// <summary>
	/// Three cases. If the new value has selections, codes are mapped as -1 to remove or 1 to add,
	/// and removals run before additions. If the new value is empty but stored rows exist, one
	/// statement covers the whole type id. If both are empty, nothing runs and false is returned.
	/// True signals a detected difference or the whole-type statement.
	/// </summary>
	internal bool SyncStringEnumValues(MxEntityKeyBase sortKey, int typeId, UdfRecordGroup udfSet, StringEnumField newValueStringField) {
		var returnValue = false;

		if (newValueStringField.HasValue) {
			Dictionary<int, int> mappedValues;

			if (udfSet is null) {
				mappedValues = new Dictionary<int, int>();

				// Without a stored group, every selected value is converted with Convert.ToInt32
				// and marked to add. A repeated value would make Add throw.
				foreach (var ix in newValueStringField.Select(ss => Convert.ToInt32(ss.Value))) {
					mappedValues.Add(ix, 1);
				}
			} else {
				mappedValues = this.FindSetDifferences(udfSet.Select(r => r.CodeId), newValueStringField.Select(ss => Convert.ToInt32(ss.Value)));
				// The result reflects the computed differences before any statement runs, and
				// codes present in both sets produce no statement.
				returnValue = mappedValues.Count > 0;
			}

			// On the first removal, all four parameters are added and the text is built once.
			// Later removals only change the code parameter and re-execute that text. Example: {3:
			// -1, 8: -1} adds the parameters with code 3 and executes, then sets the code to 8 and
			// executes again.
			var isFirstDelete = true;
			Clear();
			foreach (var codeId in mappedValues.Where(c => c.Value < 0).Select(c => c.Key)) {
				if (isFirstDelete) {
					this.FormatParameterValue(FindOrAddField(StringTableLoader.GetString(46210)), sortKey.Id, StringTableLoader.GetString(133690));
					this.FormatParameterValue(FindOrAddField(StringTableLoader.GetString(46228)), sortKey.Number, StringTableLoader.GetString(133575));
					this.FormatParameterValue(FindOrAddField(StringTableLoader.GetString(87463)), typeId, StringTableLoader.GetString(166699));
					this.FormatParameterValue(FindOrAddField(StringTableLoader.GetString(182523)), codeId, StringTableLoader.GetString(166716));
				} else {
					this.SetParameterValue(StringTableLoader.GetString(166716), FindOrAddField(StringTableLoader.GetString(182523)), codeId);
				}

				if (isFirstDelete) {
					this.AppendUpsertSql(ref commandBuilder, StringTableLoader.GetString(133690), StringTableLoader.GetString(133575), StringTableLoader.GetString(166699), StringTableLoader.GetString(166716));
					Command.CommandText = commandBuilder.ToString();
				}
				Command.ExecuteNonQuery();
				isFirstDelete = false;
			}

			var isFirstSave = true;
			// Clearing here drops the removal statement from commandBuilder. Without it, the text
			// built for the first insertion would also contain that statement, and each insertion
			// would run it again.
			Clear();
			foreach (var codeId in mappedValues.Where(c => c.Value > 0).Select(c => c.Key)) {
				if (isFirstSave) {
					this.FormatParameterValue(FindOrAddField(StringTableLoader.GetString(46210)), sortKey.Id, StringTableLoader.GetString(133690));
					this.FormatParameterValue(FindOrAddField(StringTableLoader.GetString(46228)), sortKey.Number, StringTableLoader.GetString(133575));
					this.FormatParameterValue(FindOrAddField(StringTableLoader.GetString(87463)), typeId, StringTableLoader.GetString(166699));
					this.FormatParameterValue(FindOrAddField(StringTableLoader.GetString(182523)), codeId, StringTableLoader.GetString(166716));
					// The creator and the time are captured once, on the first insertion, so every
					// code added in this call shares one Context.DateTimeContext.Now value.
					this.FormatParameterValue(FindOrAddField(StringTableLoader.GetString(46094)), Context.CurrentUserId, StringTableLoader.GetString(166597));
					this.FormatParameterValue(FindOrAddField(StringTableLoader.GetString(46192)), Context.DateTimeContext.Now, StringTableLoader.GetString(166607));
				} else {
					this.SetParameterValue(StringTableLoader.GetString(166716), FindOrAddField(StringTableLoader.GetString(182523)), codeId);
				}

				if (isFirstSave) {
					this.AppendInsertSql(ref commandBuilder, StringTableLoader.GetString(133690), StringTableLoader.GetString(133575), StringTableLoader.GetString(166699), StringTableLoader.GetString(166716), StringTableLoader.GetString(166597), StringTableLoader.GetString(166607));
					Command.CommandText = commandBuilder.ToString();
				}
				Command.ExecuteNonQuery();
				isFirstSave = false;
			}
		} else if (udfSet != null && udfSet.Count > 0) {
			// The statement has no code parameter; it is keyed only by id, number and type id, so
			// a single execution covers every stored code of the type.
			Clear();
			this.FormatParameterValue(FindOrAddField(StringTableLoader.GetString(46210)), sortKey.Id, StringTableLoader.GetString(133690));
			this.FormatParameterValue(FindOrAddField(StringTableLoader.GetString(46228)), sortKey.Number, StringTableLoader.GetString(133575));
			this.FormatParameterValue(FindOrAddField(StringTableLoader.GetString(87463)), typeId, StringTableLoader.GetString(166699));
			this.AppendDeleteSql(ref commandBuilder, StringTableLoader.GetString(133690), StringTableLoader.GetString(133575), StringTableLoader.GetString(166699));
			Command.CommandText = commandBuilder.ToString();
			Command.ExecuteNonQuery();
			returnValue = true;
		}

		return returnValue;
	}

	/// <summary>
	/// The table name comes first, followed by the parameter placeholders. The creator and
	/// create-date placeholders are each passed twice so the format can place each of them in two
	/// positions.
	/// </summary>
	internal void AppendInsertSql(ref StringBuilder builder, string idParameter, string numberParameter, string typeIdParameter, string codeIdParameter, string creatorParameter, string createDateParameter) {
		this.AppendFormattedSql(ref builder, StringTableLoader.GetString(166613), new object[] {
			ClauseContext.Name,
			idParameter,
			numberParameter,
			typeIdParameter,
			codeIdParameter,
			creatorParameter,
			createDateParameter,
			creatorParameter,
			createDateParameter
		});
	}

	/// <summary>
	/// Passes the table text and its alias, then pairs each field's column name with its parameter
	/// placeholder, in the order id, number, type id, code.
	/// </summary>
	internal void AppendUpsertSql(ref StringBuilder builder, string idParameter, string numberParameter, string typeIdParameter, string codeIdParameter) {
		var idField = FindOrAddField(StringTableLoader.GetString(46210));
		var numberField = FindOrAddField(StringTableLoader.GetString(46228));
		var typeIdField = FindOrAddField(StringTableLoader.GetString(87463));
		var codeIdField = FindOrAddField(StringTableLoader.GetString(182523));
		this.AppendFormattedSql(ref builder, StringTableLoader.GetString(166393), new object[] {
			ClauseContext.ToSqlText(),
			ClauseContext.Alias,
			idField.Name,
			idParameter,
			numberField.Name,
			numberParameter,
			typeIdField.Name,
			typeIdParameter,
			codeIdField.Name,
			codeIdParameter
		});
	}

	/// <summary>
	/// Like AppendUpsertSql but without the code field, so the statement is keyed only by id,
	/// number and type id.
	/// </summary>
	internal void AppendDeleteSql(ref StringBuilder builder, string idParameter, string numberParameter, string typeIdParameter) {
		var idField = FindOrAddField(StringTableLoader.GetString(46210));
		var numberField = FindOrAddField(StringTableLoader.GetString(46228));
		var typeIdField = FindOrAddField(StringTableLoader.GetString(87463));
		this.AppendFormattedSql(ref builder, StringTableLoader.GetString(166245), new object[] {
			ClauseContext.ToSqlText(),
			ClauseContext.Alias,
			idField.Name,
			idParameter,
			numberField.Name,
			numberParameter,
			typeIdField.Name,
			typeIdParameter
		});
	}

	/// <summary>
	/// Holds the rows loaded for one type id. TypeId comes from the first row and is 0 while the
	/// group is empty, which the load loops use to mean that no group has started. The hash code
	/// follows TypeId, so groups with the same type id hash alike.
	/// </summary>
	public class UdfRecordGroup : List<UdfRecordGroup.UdfRecord> {

		public Int32 TypeId => Count == 0 ? 0 : this[0].TypeId;

		public override int GetHashCode() => TypeId.GetHashCode();

		/// <summary>
		/// Wraps one row as an object array and reads or writes fixed slots 0 to 13 through the
		/// DataColumn conversion helpers, so slot order must match the column order of the select.
		/// </summary>
		public class UdfRecord {

			/// <summary>
			/// Equals the number of slots the properties address and the array size
			/// BuildEntityValues allocates.
			/// </summary>
			public const int ColumnCount = 14;
			protected Object[] columns;

			public Object[] Columns => columns;

			public Int32 RecordId { get { return SecureRecordBase.DataColumn.ToInt32Value(columns[0], null); } set { columns[0] = value; } }

			public String Id { get { return SecureRecordBase.DataColumn.ToStringValue(columns[1], null); } set { columns[1] = value; } }

			public Int32 Number { get { return SecureRecordBase.DataColumn.ToInt32Value(columns[2], null); } set { columns[2] = value; } }

			public Int32 TypeId { get { return SecureRecordBase.DataColumn.ToInt32Value(columns[3], null); } set { columns[3] = value; } }

			public Int32 CodeId { get { return SecureRecordBase.DataColumn.ToInt32Value(columns[4], null); } set { columns[4] = value; } }

			public Int32 LastCodeId { get { return SecureRecordBase.DataColumn.ToInt32Value(columns[5], 0); } set { columns[5] = value; } }

			public String AlphanumericData { get { return SecureRecordBase.DataColumn.ToStringOrDefault(columns[6], null); } set { columns[6] = value; } }

			public DateTime? DateData { get { return SecureRecordBase.DataColumn.ToNullableDateTime(columns[7], null); } set { columns[7] = value; } }

			public String MmDdDateData { get { return SecureRecordBase.DataColumn.ToStringOrDefault(columns[8], null); } set { columns[8] = value; } }

			public Single? NumericData { get { return SecureRecordBase.DataColumn.ToNullableFloat(columns[9], null); } set { columns[9] = value; } }

			public String Creator { get { return SecureRecordBase.DataColumn.ToStringValue(columns[10], null); } set { columns[10] = value; } }

			public DateTime CreateDate { get { return SecureRecordBase.DataColumn.ToDateTimeValue(columns[11], null); } set { columns[11] = value; } }

			public String ModifiedBy { get { return SecureRecordBase.DataColumn.ToStringValue(columns[12], null); } set { columns[12] = value; } }

			public DateTime LastModifyDate { get { return SecureRecordBase.DataColumn.ToDateTimeValue(columns[13], null); } set { columns[13] = value; } }

			public UdfRecord() => columns = new Object[ColumnCount];

			/// <summary>
			/// The array is sized by the reader's FieldCount, not ColumnCount. GetValues copies the
			/// current row in column order and stores DBNull.Value for SQL nulls. If fewer than
			/// fourteen columns are selected, properties for the missing slots throw
			/// IndexOutOfRangeException, which is why the loaders require all fields first.
			/// </summary>
			public UdfRecord(IDataRecord record) {
				columns = new Object[record.FieldCount];
				record.GetValues(columns);
			}

		}

	}
}
