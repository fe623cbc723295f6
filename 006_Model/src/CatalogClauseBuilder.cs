/*
 * Converts the stored rows of a search catalog into a query clause tree. ReadCatalogObject turns a
 * catalog row into a SearchCatalogObject. Each criteria row then goes through ApplyRecordClause:
 * its column 5 can open or close a group or switch on exists mode, and ResolveFieldSchema plus
 * BuildClauseForField turn it into one typed clause. The built clauses collect in instance lists:
 * the group buffer, the exists list and the main Clauses list. ApplyCatalogFilter must run once,
 * after every row has been applied; it merges those lists with the clause built from the catalog's
 * own bit flags and stores the result on the object.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Data;

using Valraria.Model;
using Valraria.Model.Query;

/// <summary>
/// Holds per-catalog state across calls and reaches the data layer through the Context supplied by
/// AccessBase, for schemas, the current user id and the SQL lookup. Nothing here clears Clauses or
/// the exists list. Reusing one instance for a second catalog therefore carries over its clauses,
/// its group flags and its caches, so each catalog needs a fresh builder.
/// </summary>
internal class CatalogClauseBuilder : AccessBase
{
	/// <summary>
	/// Object schemas cached by GetCatalogSchema, one per catalog type. Each is built on the first
	/// request and reused afterwards, so every clause built for that type shares the same schema
	/// instance.
	/// </summary>
	protected MxObjectSchema AbEntrySchemaCache;
	protected MxObjectSchema OpportunitySchemaCache;
	protected MxObjectSchema CaseSchemaCache;

	/// <summary>
	/// Backing list for the Clauses property, created on first access. It receives rows added
	/// outside exists mode, the groups closed outside exists mode, and the ExistsClause that
	/// ApplyCatalogFilter appends.
	/// </summary>
	protected List<Clause> ClauseStore;

	/// <summary>
	/// Set by row kinds 3 and 4 and cleared by kind 5. While it is set, ApplyRecordClause puts each
	/// built clause into subClauses instead of adding it to a final list.
	/// </summary>
	protected bool IsGrouping;
	/// <summary>
	/// Chosen by the row that opens a group: kind 3 sets it and kind 4 clears it. When kind 5
	/// closes the group, the members are joined with string 39376 if it is set and with 39371 if
	/// not.
	/// </summary>
	protected bool UseOrLogic;

	/// <summary>
	/// Backing list for subClauses, the buffer for an open group. It is cleared when a kind-5 row
	/// closes the group, and also when a code-52219 clause replaces the first buffered clause.
	/// </summary>
	protected List<Clause> SubClauseStore;
	/// <summary>
	/// Backing list for existClauses, which holds the clauses built while IsExistsMode is set.
	/// ApplyCatalogFilter joins them and wraps them in a single ExistsClause.
	/// </summary>
	protected List<Clause> ExistClauseStore;

	/// <summary>
	/// Recomputed by every field row: true for row kinds 7 and 8, false otherwise. Kinds 3, 4 and 5
	/// return before reaching that switch, so they leave the flag as it was.
	/// </summary>
	protected bool IsExistsMode;
	/// <summary>
	/// Fetched once from the context in the constructor. ReadCatalogObject uses it to create each
	/// SearchCatalogObject.
	/// </summary>
	protected SearchCatalogSchema CatalogSchema;

	/// <summary>
	/// When it is non-null, ReadCatalogObject also copies the ScopedFields columns into the new
	/// object.
	/// </summary>
	protected IScope Scope;

	/// <summary>
	/// Column bindings that FillScopedFields reads into the catalog object, each one targeting the
	/// property with the same ID.
	/// </summary>
	protected List<SecureRecordBase.ColumnBinding> ScopedFields;

	/// <summary>
	/// Name-to-id map used by LookupCodeByName. It stays null until the first lookup fills it from
	/// the database, and is then kept for the builder's lifetime.
	/// </summary>
	protected Dictionary<string, string> CodeLookup;

	public CatalogClauseBuilder(IAccessContext c)
		: base(c)
	{
		// Only the catalog schema is fetched here. The per-type object schemas are built on demand
		// by GetCatalogSchema.
		CatalogSchema = ModelHelpers.GetSchema<SearchCatalogSchema>(c);
	}

	/// <summary>
	/// Builds a SearchCatalogObject from one data row. Columns 0 and 1 form its key, column 2 holds
	/// the flag integer and column 1 is read again as the entity type. The returned object is what
	/// ApplyCatalogFilter later expects.
	/// </summary>
	public SearchCatalogObject ReadCatalogObject(IDataRecord item)
	{
		SearchCatalogObject res = CatalogSchema.CreateObject<SearchCatalogObject>();
		// A row whose key can't be assigned, or that leaves the key without a value, yields null
		// instead of a half-filled object, so callers must check for null.
		if (!this.TryAssignKey(index => item[index], res.Key)) {
			return null;
		}
		// Column 2 becomes integer property 26176. ApplyCatalogFilter reads it back twice: bit 1
		// picks the join operator, and the whole value goes to BuildCatalogClause as matchType1.
		res.Property<IntegerField>(StringTableLoader.GetString(26176)).Value = SecureRecordBase.DataColumn.ToInt32Value(item[2], null);
		// Column 1 is converted with Type2EntityType and stored in property 31988.
		// ApplyCatalogFilter passes it to BuildCatalogClause as matchType2, where 1, 2 and 5 are
		// the only values that don't throw.
		res.Property<RefIntegerField>(StringTableLoader.GetString(31988)).Value = SearchCatalogSchema.Type2EntityType(SecureRecordBase.DataColumn.ToInt32Value(item[1], null));
		// The scoped columns are copied only when a Scope is present.
		if (this.Scope != null) {
			this.FillScopedFields(index => item[index], this.Scope, res);
		}
		return res;
	}

	/// <summary>
	/// Consumes one criteria row; rows must arrive in their stored order, because the group and
	/// exists state carry from one call to the next. Column 5 is a row kind: 3 and 4 open a group,
	/// 5 closes it, 7 and 8 mark exists rows, and any other value is a plain field row. For each
	/// field row the schema is chosen from column 2 and the clause from the per-type builders.
	/// </summary>
	public void ApplyRecordClause(IDataRecord c, SearchCatalogKey.CatalogType catalogType)
	{
		// Read through ToInt32Value, so the switch sees whatever integer that conversion yields
		// for the column, including for an empty value.
		switch (SecureRecordBase.DataColumn.ToInt32Value(c[5], null))
		{
			// Kind 3 opens a group that will be joined with string 39376. No clause is built for
			// this row, and the buffer is not cleared here.
			case 3:
				this.UseOrLogic = true;
				this.IsGrouping = true;
				return;
			// Kind 4 opens a group joined with string 39371. As with kind 3, clauses already
			// buffered stay in place.
			case 4:
				this.UseOrLogic = false;
				this.IsGrouping = true;
				return;
			// Kind 5 closes the group. Two or more buffered clauses are joined under the group
			// operator and passed to SimplifyFieldClause with the schema of the first one, which
			// is cast to FieldClause. A single clause is added as it is, and an empty buffer adds
			// nothing. The target list follows IsExistsMode as left by the last field row, since
			// this case returns before that flag is reset.
			case 5:
				if (this.subClauses.Count > 1)
					this.AddClause(this.IsExistsMode, this.SimplifyFieldClause(((FieldClause)this.subClauses.First()).GetSchema(),
						new LogicalClause(this.UseOrLogic ? StringTableLoader.GetString(39376) : StringTableLoader.GetString(39371), this.subClauses)));
				else if (this.subClauses.Count == 1)
					this.AddClause(this.IsExistsMode, this.subClauses.First());
				// Clearing the buffer lets the next group start empty and keeps these members from
				// being added a second time by a later kind-5 row.
				this.subClauses.Clear();
				this.IsGrouping = false;
				return;
			// Kinds 7 and 8 mark exists rows. ResolveFieldSchema also treats kinds 1 and 8 alike
			// when it picks the code source, so a kind-8 row takes both paths.
			case 7:
			case 8:
				this.IsExistsMode = true;
				break;
			// Every other kind clears exists mode, so the flag applies only to the row that set
			// it.
			default:
				this.IsExistsMode = false;
				break;
		}

		// Exists rows are always resolved against the AbEntry schema, whatever catalogType the
		// caller passed; all other rows use the caller's type. ResolveFieldSchema throws when
		// column 2 maps to no field of that schema.
		MxFieldSchema fieldSchema = this.ResolveFieldSchema(index => c[index], this.GetCatalogSchema((this.IsExistsMode) ? SearchCatalogKey.CatalogType.AbEntry : catalogType));

		if (this.IsGrouping)
		{
			// A null result means BuildClauseForField has no builder for this schema, or the
			// builder produced no clause (BuildSecAccessClause does that). Such rows add nothing.
			Clause clauseOne = this.BuildClauseForField(index => c[index], fieldSchema);
			if (clauseOne != null)
			{
				// A clause on a field with code ID 52219 arriving while the buffer is non-empty is
				// cast to MxEntityKeyClause. Its lower item takes the id of the first buffered
				// clause and keeps its own number. It then replaces the buffer's contents, so the
				// pair becomes a single clause.
				if (FieldCode.Equals(fieldSchema.Code.ID, StringTableLoader.GetString(52219)) && this.subClauses.Count > 0)
				{
					MxEntityKeyClause clauseTemp = clauseOne as MxEntityKeyClause;
					// TrimEnd removes every trailing '%' from the earlier id, so an id of "K7%%"
					// becomes "K7". The number comes from the new clause, which
					// BuildEntityKeyClause read from column 8.
					clauseTemp.LowerItem.Assign(((MxEntityKeyClause)this.subClauses.First()).LowerItem.Id.TrimEnd(new Char[]{'%'}), clauseTemp.LowerItem.Number);

					this.subClauses.Clear();
				}

				this.subClauses.Add(clauseOne);
			}
		}
		else
		{
			// Outside a group each clause is added immediately: to the exists list when
			// IsExistsMode is set, and to Clauses otherwise.
			Clause clauseOne = this.BuildClauseForField(index => c[index], fieldSchema);
			if (clauseOne != null)
			{
				this.AddClause(this.IsExistsMode, clauseOne);
			}
		}
	}

	/// <summary>
	/// Used only when a group closes. For StringEnumSchema and SecAccessSchema fields the joined
	/// group is passed to the matching typed overload of LogicalClause.Simplify. Any other schema
	/// gets the LogicalClause back exactly as built.
	/// </summary>
	protected Clause SimplifyFieldClause(MxFieldSchema fieldSchema, LogicalClause orClause)
	{
		if (fieldSchema is StringEnumSchema)
			return LogicalClause.Simplify<StringEnumClause, StringItemKey>(orClause);
		if (fieldSchema is SecAccessSchema)
			return LogicalClause.Simplify<UidKeyClause, UidKey>(orClause);
		return orClause;
	}

	/// <summary>
	/// Sends a finished clause to the exists list or to the main Clauses list; it is the only path
	/// by which ApplyRecordClause fills those lists.
	/// </summary>
	protected void AddClause(bool isExist, Clause clauseOne)
	{
		if(isExist)
			this.existClauses.Add(clauseOne);
		else
			this.Clauses.Add(clauseOne);
	}

	/// <summary>
	/// Reads the id from column 0 and the type from column 1 through the getColumn accessor and
	/// loads them into the given key.
	/// </summary>
	protected bool TryAssignKey(Func<int, Object> getColumn, SearchCatalogKey searchCatalogKey)
	{
		Int32 iId = SecureRecordBase.DataColumn.ToInt32Value(getColumn(0), null);
		int iType = SecureRecordBase.DataColumn.ToInt32Value(getColumn(1), null);

		if (!searchCatalogKey.Assign(iId, iType))
			return false;
		// Assign succeeding is not enough: the key must also report HasValue, so an assignment
		// that leaves the key empty counts as a failure.
		return searchCatalogKey.HasValue;
	}

	/// <summary>
	/// Copies each binding's column into the catalog object, looking up the target property by the
	/// binding's ID; the reading itself is done by ReadInto.
	/// </summary>
	protected void FillScopedFields(Func<int, Object> getColumn, IScope scope, SearchCatalogObject searchCatalogObject)
	{
		foreach (SecureRecordBase.ColumnBinding field in this.ScopedFields)
		{
			field.ReadInto(getColumn, searchCatalogObject[field.ID]);
		}
	}

	#region   Build Clauses

	/// <summary>
	/// Created on first access, so callers never see null. The list lives as long as the builder
	/// and is not cleared anywhere in this class.
	/// </summary>
	public List<Clause> Clauses
	{
		get { return ClauseStore ?? (ClauseStore = new List<Clause>()); }
	}

	/// <summary>
	/// Group buffer, created on first access like Clauses; its lifetime is managed by
	/// ApplyRecordClause.
	/// </summary>
	protected List<Clause> subClauses
	{
		get { return SubClauseStore ?? (SubClauseStore = new List<Clause>()); }
	}

	/// <summary>
	/// Exists list, created on first access. ApplyCatalogFilter checks its count before building
	/// the ExistsClause.
	/// </summary>
	protected List<Clause> existClauses
	{
		get { return ExistClauseStore ?? (ExistClauseStore = new List<Clause>()); }
	}

	/// <summary>
	/// Builds the clause implied by the catalog's own flags. matchType2 1 decodes the AbEntry bits
	/// and 2 the opportunity status bits. Value 5 yields null, so no main clause is built. Any
	/// other value throws NotImplementedException.
	/// </summary>
	public Clause BuildCatalogClause(int matchType1, int matchType2)
	{
		switch (matchType2)
		{
			case 1:
				return this.BuildAbEntryClause(matchType1);
			case 2:
				return this.BuildOpportunityStatusClause(matchType1);
			case 5:
				return null;
			default:
				throw new NotImplementedException();
		}
	}

	/// <summary>
	/// Each flag bit adds a test with operator 18245 on status field 16566: bit 4 for value 0, 8
	/// for 2, 16 for 3, 32 for 4, 64 for 5 and 128 for 6. Bits 1 and 2 are ignored here. Example:
	/// matchType1 = 20 sets bits 16 and 4, giving tests for 0 and 3 joined under 39376.
	/// </summary>
	protected Clause BuildOpportunityStatusClause(int matchType1)
	{
		bool isNull = ((matchType1 & 4) == 4);
		bool isNotNull = ((matchType1 & 8) == 8);
		bool win = ((matchType1 & 16) == 16);
		bool mail = ((matchType1 & 32) == 32);
		bool loss = ((matchType1 & 64) == 64);
		bool carbon = ((matchType1 & 128) == 128);

		// The status field of the cached opportunity schema. The casts assume GetCatalogSchema
		// returns an OpportunitySchema whose field 16566 is a StatusSchema.
		OpportunitySchema.StatusSchema schema = (OpportunitySchema.StatusSchema)((OpportunitySchema)GetCatalogSchema(SearchCatalogKey.CatalogType.Opportunity))[StringTableLoader.GetString(16566)];

		List<Clause> clauses = new List<Clause>();

		if (isNull)
			clauses.Add(new IntegerClause(StringTableLoader.GetString(18245), schema, 0));
		if (isNotNull)
			clauses.Add(new IntegerClause(StringTableLoader.GetString(18245), schema, 2));
		if (win)
			clauses.Add(new IntegerClause(StringTableLoader.GetString(18245), schema, 3));
		if (mail)
			clauses.Add(new IntegerClause(StringTableLoader.GetString(18245), schema, 4));
		if (loss)
			clauses.Add(new IntegerClause(StringTableLoader.GetString(18245), schema, 5));
		if (carbon)
			clauses.Add(new IntegerClause(StringTableLoader.GetString(18245), schema, 6));
		// Several tests are joined under 39376, a single test is returned bare, and no set bits
		// gives null.
		if (clauses.Count > 1)
			return new LogicalClause(StringTableLoader.GetString(39376), clauses);
		if (clauses.Count == 1)
			return clauses[0];
		return null;
	}

	/// <summary>
	/// Decodes two independent groups of AbEntry bits. Bits 16, 8 and 4 test string field 16571.
	/// Bits 64, 32 and 128 test boolean field 16684 and, for bit 128, field 11848 against the
	/// current user. The two results are combined at the end.
	/// </summary>
	protected Clause BuildAbEntryClause(int matchType1)
	{
		bool person = ((matchType1 & 16) == 16);
		bool isNull = ((matchType1 & 4) == 4);
		bool company = ((matchType1 & 8) == 8);

		AbEntrySchema abEntrySchema = (AbEntrySchema)this.GetCatalogSchema(SearchCatalogKey.CatalogType.AbEntry);
		StringSchema stringSchema = (StringSchema)abEntrySchema[StringTableLoader.GetString(16571)];
		BooleanSchema booleanSchema = (BooleanSchema)abEntrySchema[StringTableLoader.GetString(16684)];

		// The three comparison values of field 16571: bit 16 uses 16762, bit 8 uses 16751 and bit
		// 4 uses 16759.
		StringValue addressbookOnlyValue = stringSchema.CreateObject<StringValue>();
		addressbookOnlyValue.Value = StringTableLoader.GetString(16751);
		StringValue anywhereOnlyValue = stringSchema.CreateObject<StringValue>();
		anywhereOnlyValue.Value = StringTableLoader.GetString(16759);
		StringValue myCompanyValue = stringSchema.CreateObject<StringValue>();
		myCompanyValue.Value = StringTableLoader.GetString(16762);


		// With none of bits 16, 8 or 4 set, the method returns early: all three values are tested
		// with operator 18241 and joined under 39371. Bits 32, 64 and 128 are not read in this
		// case.
		if (!person && !company && !isNull)
		{
			Clause cause_1 = new LogicalClause(StringTableLoader.GetString(39371), new Clause[]{
					new StringClause(StringTableLoader.GetString(18241), stringSchema, addressbookOnlyValue),
					new StringClause(StringTableLoader.GetString(18241), stringSchema, anywhereOnlyValue),
					new StringClause(StringTableLoader.GetString(18241), stringSchema, myCompanyValue)
				});

			return cause_1;
		}

		// Otherwise each set bit adds a test of its value with operator 18245. The early return
		// guarantees this list ends up with at least one entry.
		List<Clause> cause = new List<Clause>();
		if (person)
			cause.Add(new StringClause(StringTableLoader.GetString(18245), stringSchema, myCompanyValue));
		if (company)
			cause.Add(new StringClause(StringTableLoader.GetString(18245), stringSchema, addressbookOnlyValue));
		if (isNull)
			cause.Add(new StringClause(StringTableLoader.GetString(18245), stringSchema, anywhereOnlyValue));

		// Second group of flags, read only on this path.
		bool b_company = ((matchType1 & 64) == 64);
		bool b_person = ((matchType1 & 32) == 32);
		bool b_all = ((matchType1 & 128) == 128);

		Clause cause2 = null;

		BooleanFieldValue booleanValue = booleanSchema.CreateObject<BooleanFieldValue>();

		// Bits 64 and 32 together add no boolean test. Bit 32 alone tests for false and bit 64
		// alone tests for true.
		if (b_company && b_person) { }
		else if (b_person)
		{
			booleanValue.Value = false;
			cause2 = new BooleanClause(StringTableLoader.GetString(18245), booleanSchema, booleanValue);
		}
		else if (b_company)
		{
			booleanValue.Value = true;
			cause2 = new BooleanClause(StringTableLoader.GetString(18245), booleanSchema, booleanValue);
		}
		else if (b_all)
		{
			// Bit 128 counts only when neither 32 nor 64 is set. It joins, under 39371, a true
			// test on field 16684 with a test that field 11848 holds the id from GetCurrentUserId.
			booleanValue.Value = true;
			cause2 = new LogicalClause(StringTableLoader.GetString(39371), new Clause[]{
				new BooleanClause(StringTableLoader.GetString(18245), booleanSchema, booleanValue),
				new UidKeyClause(StringTableLoader.GetString(18245), abEntrySchema[StringTableLoader.GetString(11848)], ((UidEnumSchema)abEntrySchema[StringTableLoader.GetString(11848)]).Item.CreateObject<UidKey>(key => key.Assign(this.GetCurrentUserId())))
				});
		}

		// Several string tests are joined under 39376, and then combined with the boolean part
		// under 39371 if there is one. Example: matchType1 = 56 (bits 32, 16 and 8) gives
		// 39371(39376(value 16762, value 16751), boolean false).
		if (cause.Count > 1)
		{
			LogicalClause clauseOR = new LogicalClause(StringTableLoader.GetString(39376), cause);

			if (cause2 != null)
				return (new LogicalClause(StringTableLoader.GetString(39371), new Clause[] { clauseOR, cause2 }));

			return clauseOR;
		}

		// A single string test is combined with the boolean part under 39371 when one exists, and
		// returned alone otherwise.
		if (cause2 != null)
			return new LogicalClause(StringTableLoader.GetString(39371), new Clause[] { cause[0], cause2 });

		return cause[0];
	}

	/// <summary>
	/// Only bit 1 of the value matters: odd values give string 39376 and even values give 39371.
	/// For 17 the result is 39376, for 16 it is 39371. The higher bits of the same integer drive
	/// BuildCatalogClause.
	/// </summary>
	public string GetLogicalOperator(int causeType1)
	{
		return ((causeType1 & 1) == 1)
			? StringTableLoader.GetString(39376)
			: StringTableLoader.GetString(39371);
	}

	/// <summary>
	/// Returns the cached schema for a catalog type, building it on the first request with its
	/// fixed field code. Types other than AbEntry, Opportunity and CSCase throw
	/// NotImplementedException.
	/// </summary>
	protected MxObjectSchema GetCatalogSchema(SearchCatalogKey.CatalogType catalogType)
	{
		switch (catalogType)
		{
			case SearchCatalogKey.CatalogType.AbEntry:
				return AbEntrySchemaCache ?? (AbEntrySchemaCache = new AbEntrySchema(this.Context, new FieldCode(StringTableLoader.GetString(25961)), ClientType.AbEntry));
			case SearchCatalogKey.CatalogType.Opportunity:
				return OpportunitySchemaCache ?? (OpportunitySchemaCache = new OpportunitySchema(this.Context, new FieldCode(StringTableLoader.GetString(25659))));
			case SearchCatalogKey.CatalogType.CSCase:
				return CaseSchemaCache ?? (CaseSchemaCache = new CaseSchema(this.Context, new FieldCode(StringTableLoader.GetString(25822))));
			default:
				throw new NotImplementedException();
		}
	}

	/// <summary>
	/// Maps the field type in column 2 to a field schema of the given object. Row kinds 1 and 8 in
	/// column 5 take the code from UdfDefinitionRecord.TypeId2Code. All other kinds use the fixed
	/// number-to-code table for the object schema's runtime type. Virtual, so derived builders can
	/// resolve fields another way.
	/// </summary>
	protected virtual MxFieldSchema ResolveFieldSchema(Func<int, Object> getColumn, MxObjectSchema objectSchema)
	{
		Int32 fieldType = SecureRecordBase.DataColumn.ToInt32Value(getColumn(2), null);

		string fieldMaximzierType = null;

		// Column 5 is read twice with the same conversion. For kinds 1 and 8, column 2 is not
		// looked up in the built-in tables at all.
		if (1 == SecureRecordBase.DataColumn.ToInt32Value(getColumn(5), null) || 8 == SecureRecordBase.DataColumn.ToInt32Value(getColumn(5), null)) {
			fieldMaximzierType = Valraria.Model.Access.UdfDefinitionRecord.TypeId2Code(fieldType);
		}
		else {
			#region mapping
			// A new table is built on every call and chosen by the object schema's runtime type.
			// Any schema other than the three supported ones throws MxException.
			Hashtable table;
			if (objectSchema is AbEntrySchema)
				table = new AbEntryFieldNames();
			else if (objectSchema is OpportunitySchema)
				table = new OpportunityFieldNames();
			else if (objectSchema is CaseSchema)
				table = new CaseFieldNames();
			else
				throw new MxException(StringTableLoader.GetString(189482));

			// The Hashtable keys were added as boxed Int32 values and fieldType is boxed the same
			// way, so the lookup matches by value; a missing key gives null. Example: on an
			// AbEntry schema both 2 and 300 map to string 12163 and so resolve to the same field.
			fieldMaximzierType = (string)table[fieldType];
			#endregion
		}

		MxFieldSchema subSchema = null;

		// Both an unknown number and a code the schema lacks end in the exception below. Its
		// message shows the numeric type and the code, or string 52466 when no code was found.
		if (!string.IsNullOrEmpty( fieldMaximzierType))
			subSchema = objectSchema[fieldMaximzierType];

		if (subSchema == null)
			throw new MxException(string.Format(StringTableLoader.GetString(170908), fieldType, fieldMaximzierType ?? StringTableLoader.GetString(52466)));

		return subSchema;
	}

	/// <summary>
	/// Fixed display texts, declared protected so derived builders can use them.
	/// </summary>
	protected static class DisplayConstants {
		public const string NoValueText = "<No value assigned>";
		public const string CurrentUserText = "<Current user>";
		public const string PublicText = "Public";
	}

	/// <summary>
	/// Number-to-code table for AbEntry fields, used by ResolveFieldSchema. Hashtable.Add throws
	/// ArgumentException on a repeated key, so each number may appear only once or the constructor
	/// fails on every lookup.
	/// </summary>
	private class AbEntryFieldNames : Hashtable {
		public AbEntryFieldNames() {
			this.Add(1, StringTableLoader.GetString(12166));
			this.Add(2, StringTableLoader.GetString(12163));
			this.Add(3, StringTableLoader.GetString(12181));
			this.Add(4, StringTableLoader.GetString(12184));
			this.Add(5, StringTableLoader.GetString(12193));
			this.Add(6, StringTableLoader.GetString(12202));
			this.Add(7, StringTableLoader.GetString(12221));
			this.Add(8, StringTableLoader.GetString(12097));
			this.Add(9, StringTableLoader.GetString(12116));
			this.Add(10, StringTableLoader.GetString(12125));
			this.Add(11, StringTableLoader.GetString(12138));
			this.Add(12, StringTableLoader.GetString(12039));
			this.Add(13, StringTableLoader.GetString(12052));
			this.Add(14, StringTableLoader.GetString(12066));
			this.Add(15, StringTableLoader.GetString(12082));
			this.Add(16, StringTableLoader.GetString(11970));
			this.Add(17, StringTableLoader.GetString(11984));
			// Keys 38–41 sit between the 16–23 entries because these are the phone types that
			// GetPhoneFieldOperator handles: 16–23 and 38–41 in the low range, 314–321 and 345–348
			// in the high one.
			this.Add(38, StringTableLoader.GetString(11871));
			this.Add(18, StringTableLoader.GetString(12001));
			this.Add(19, StringTableLoader.GetString(12023));
			this.Add(39, StringTableLoader.GetString(11882));
			this.Add(20, StringTableLoader.GetString(11904));
			this.Add(21, StringTableLoader.GetString(11926));
			this.Add(40, StringTableLoader.GetString(11781));
			this.Add(22, StringTableLoader.GetString(11943));
			this.Add(23, StringTableLoader.GetString(11957));
			this.Add(41, StringTableLoader.GetString(11792));
			this.Add(24, StringTableLoader.GetString(16533));
			this.Add(29, StringTableLoader.GetString(36840));
			this.Add(37, StringTableLoader.GetString(36856));
			this.Add(30, StringTableLoader.GetString(17713));
			this.Add(31, StringTableLoader.GetString(17609));
			this.Add(32, StringTableLoader.GetString(17705));
			this.Add(33, StringTableLoader.GetString(17606));
			this.Add(34, StringTableLoader.GetString(54595));
			this.Add(35, StringTableLoader.GetString(11848));
			this.Add(42, StringTableLoader.GetString(11811));
			// Keys 58850, 58852 and 58853 are the second set of email types in
			// GetEmailFieldOperator, next to 42–44 and 349–351.
			this.Add(58850, StringTableLoader.GetString(36680));
			this.Add(43, StringTableLoader.GetString(11838));
			this.Add(58852, StringTableLoader.GetString(36717));
			this.Add(44, StringTableLoader.GetString(11721));
			this.Add(58853, StringTableLoader.GetString(36732));
			this.Add(46, StringTableLoader.GetString(11748));
			this.Add(47, StringTableLoader.GetString(53895));
			// From 299 on, a second numbering repeats the codes of the first: 300 to 317 map to
			// the same codes as 2 to 19, and the later keys pair up the same way. Both numberings
			// therefore reach the same fields.
			this.Add(299, StringTableLoader.GetString(168990));
			this.Add(300, StringTableLoader.GetString(12163));
			this.Add(301, StringTableLoader.GetString(12181));
			this.Add(302, StringTableLoader.GetString(12184));
			this.Add(303, StringTableLoader.GetString(12193));
			this.Add(304, StringTableLoader.GetString(12202));
			this.Add(305, StringTableLoader.GetString(12221));
			this.Add(306, StringTableLoader.GetString(12097));
			this.Add(307, StringTableLoader.GetString(12116));
			this.Add(308, StringTableLoader.GetString(12125));
			this.Add(309, StringTableLoader.GetString(12138));
			this.Add(310, StringTableLoader.GetString(12039));
			this.Add(311, StringTableLoader.GetString(12052));
			this.Add(312, StringTableLoader.GetString(12066));
			this.Add(313, StringTableLoader.GetString(12082));
			this.Add(314, StringTableLoader.GetString(11970));
			this.Add(315, StringTableLoader.GetString(11984));
			this.Add(345, StringTableLoader.GetString(11871));
			this.Add(316, StringTableLoader.GetString(12001));
			this.Add(317, StringTableLoader.GetString(12023));
			this.Add(346, StringTableLoader.GetString(11882));
			this.Add(318, StringTableLoader.GetString(11904));
			this.Add(319, StringTableLoader.GetString(11926));
			this.Add(347, StringTableLoader.GetString(11781));
			this.Add(320, StringTableLoader.GetString(11943));
			this.Add(321, StringTableLoader.GetString(11957));
			this.Add(348, StringTableLoader.GetString(11792));
			this.Add(322, StringTableLoader.GetString(16533));
			this.Add(332, StringTableLoader.GetString(36840));
			this.Add(344, StringTableLoader.GetString(36856));
			this.Add(334, StringTableLoader.GetString(17705));
			this.Add(335, StringTableLoader.GetString(17713));
			this.Add(336, StringTableLoader.GetString(17609));
			this.Add(340, StringTableLoader.GetString(17606));
			this.Add(342, StringTableLoader.GetString(11848));
			this.Add(349, StringTableLoader.GetString(11811));
			this.Add(350, StringTableLoader.GetString(11838));
			this.Add(351, StringTableLoader.GetString(11721));
			this.Add(356, StringTableLoader.GetString(11748));
			this.Add(357, StringTableLoader.GetString(53895));
		}
	}
	/// <summary>
	/// Number-to-code table for opportunity fields, all keys between 6661 and 6696. It is used when
	/// the object schema is an OpportunitySchema.
	/// </summary>
	private class OpportunityFieldNames : Hashtable {
		public OpportunityFieldNames() {
			this.Add(6663, StringTableLoader.GetString(28584));
			this.Add(6665, StringTableLoader.GetString(28594));
			this.Add(6675, StringTableLoader.GetString(28602));
			this.Add(6667, StringTableLoader.GetString(96471));
			this.Add(6668, StringTableLoader.GetString(28502));
			this.Add(6670, StringTableLoader.GetString(30899));
			this.Add(6671, StringTableLoader.GetString(16539));
			this.Add(6672, StringTableLoader.GetString(18395));
			this.Add(6673, StringTableLoader.GetString(28536));
			this.Add(6677, StringTableLoader.GetString(16533));
			this.Add(6678, StringTableLoader.GetString(17713));
			this.Add(6679, StringTableLoader.GetString(17705));
			this.Add(6680, StringTableLoader.GetString(17609));
			this.Add(6682, StringTableLoader.GetString(17606));
			this.Add(6683, StringTableLoader.GetString(28691));
			this.Add(6686, StringTableLoader.GetString(28475));
			this.Add(6695, StringTableLoader.GetString(28147));
			this.Add(6664, StringTableLoader.GetString(28058));
			this.Add(6696, StringTableLoader.GetString(27964));
			this.Add(6684, StringTableLoader.GetString(28132));
			this.Add(6662, StringTableLoader.GetString(168987));
			this.Add(6685, StringTableLoader.GetString(169014));
			this.Add(6676, StringTableLoader.GetString(28449));
			this.Add(6690, StringTableLoader.GetString(28405));
			this.Add(6669, StringTableLoader.GetString(169018));
			this.Add(6674, StringTableLoader.GetString(166869));
			this.Add(6666, StringTableLoader.GetString(166880));
			this.Add(6694, StringTableLoader.GetString(16670));
			this.Add(6661, StringTableLoader.GetString(166897));
		}
	}
	/// <summary>
	/// Number-to-code table for case fields: keys 6741 to 6769 plus 60025 and 60028.
	/// </summary>
	private class CaseFieldNames : Hashtable {
		public CaseFieldNames() {
			this.Add(6744, StringTableLoader.GetString(29366));
			this.Add(6753, StringTableLoader.GetString(28698));
			this.Add(6767, StringTableLoader.GetString(29435));
			this.Add(6761, StringTableLoader.GetString(28693));
			this.Add(6752, StringTableLoader.GetString(28691));
			this.Add(6760, StringTableLoader.GetString(16571));
			this.Add(60025, StringTableLoader.GetString(32064));
			this.Add(6750, StringTableLoader.GetString(17713));
			this.Add(6751, StringTableLoader.GetString(17705));
			this.Add(6756, StringTableLoader.GetString(18395));
			this.Add(6745, StringTableLoader.GetString(29292));
			this.Add(6763, StringTableLoader.GetString(17609));
			this.Add(6764, StringTableLoader.GetString(17606));
			this.Add(6747, StringTableLoader.GetString(31943));
			this.Add(60028, StringTableLoader.GetString(32073));
			this.Add(6765, StringTableLoader.GetString(29250));
			this.Add(6766, StringTableLoader.GetString(29271));
			this.Add(6748, StringTableLoader.GetString(29369));
			this.Add(6746, StringTableLoader.GetString(16566));
			this.Add(6755, StringTableLoader.GetString(32036));
			this.Add(6741, StringTableLoader.GetString(29329));
			this.Add(6742, StringTableLoader.GetString(51632));
			this.Add(6743, StringTableLoader.GetString(169014));
			this.Add(6769, StringTableLoader.GetString(28228));
			this.Add(6768, StringTableLoader.GetString(28339));
			this.Add(6759, StringTableLoader.GetString(166905));
			this.Add(6758, StringTableLoader.GetString(166786));
			this.Add(6762, StringTableLoader.GetString(166794));
		}
	}

	/// <summary>
	/// Dispatches on the schema's runtime type. The is-tests are tried in order and the first match
	/// wins, so a schema that satisfies several tests gets the earliest builder, and reordering the
	/// lines changes which builder runs. An unmatched schema returns null, which ApplyRecordClause
	/// treats as no clause.
	/// </summary>
	protected Clause BuildClauseForField(Func<int, Object> getColumn, MxFieldSchema fieldSchema)
	{
		if (fieldSchema is StringSchema)
		{
			// A string field whose Code compares equal to string 29329 goes to BuildPhraseClause;
			// every other string field goes to the general string builder.
			if (object.Equals(fieldSchema.Code, StringTableLoader.GetString(29329)))
				return this.BuildPhraseClause(getColumn, (StringSchema)fieldSchema);
			return this.BuildStringClause(getColumn, (StringSchema)fieldSchema);
		}
		if (fieldSchema is RefIntegerSchema)
			return this.BuildRefIntegerClause(getColumn, (RefIntegerSchema)fieldSchema);
		if (fieldSchema is IntegerSchema)
			return this.BuildIntegerClause(getColumn, (IntegerSchema)fieldSchema);
		if (fieldSchema is StringEnumSchema)
			return this.BuildStringEnumClause(getColumn, (StringEnumSchema)fieldSchema);
		// A DurationSchema takes the duration builder only when its code is a UdfFieldCode.
		// Otherwise it continues down the chain and is handled by the first later test it
		// satisfies, if any.
		if (fieldSchema is DurationSchema && fieldSchema.Code is UdfFieldCode)
			return this.BuildDurationClause(getColumn, (DurationSchema)fieldSchema);
		if (fieldSchema is NumericSchema)
			return this.BuildNumericClause(getColumn, (NumericSchema)fieldSchema);
		if (fieldSchema is DateTimeSchema)
			return this.BuildDateTimeClause(getColumn, (DateTimeSchema)fieldSchema);
		if (fieldSchema is UidKeySchema)
			return this.BuildUidKeyClause(getColumn, (UidKeySchema)fieldSchema);
		if (fieldSchema is MxInt32KeySchema)
			return this.BuildMxInt32KeyClause(getColumn, (MxInt32KeySchema)fieldSchema);
		// Key schemas whose code FID equals 92243 or 94144 go to BuildSetupKeyClause, which needs
		// them to be MxEntityKeySchema. All other key schemas go to BuildEntityKeyClause.
		if (fieldSchema is KeySchema)
		{
			if (FieldCode.Equals(fieldSchema.Code.FID, StringTableLoader.GetString(92243))
				|| FieldCode.Equals(fieldSchema.Code.FID, StringTableLoader.GetString(94144)))
				return this.BuildSetupKeyClause(getColumn, (MxEntityKeySchema)fieldSchema);
			return this.BuildEntityKeyClause(getColumn, (KeySchema)fieldSchema);
		}

		if (fieldSchema is UidKeyEnumSchema)
			return this.BuildUidKeyEnumClause(getColumn, (UidKeyEnumSchema)fieldSchema);
		// A UdfItemSchema is matched through its sub-field 16533, cast with as, so a sub-field of
		// another type reaches the builder as null.
		if (fieldSchema is UdfItemSchema)
			return this.BuildUdfItemClause(getColumn, ((UdfItemSchema)fieldSchema)[StringTableLoader.GetString(16533)] as KeySchema);

		if (fieldSchema is PhoneEnumSchema)
			return this.BuildPhoneEnumClause(getColumn, (PhoneEnumSchema)fieldSchema);
		// A single email field is matched through its string sub-field 11525 with the general
		// string builder; the same sub-field name is used by GetEmailFieldOperator for types
		// 58850–58853.
		if (fieldSchema is EmailSchema)
			return this.BuildStringClause(getColumn, ((EmailSchema)fieldSchema)[StringTableLoader.GetString(11525)] as StringSchema);
		if (fieldSchema is EmailEnumSchema)
			return this.BuildEmailEnumClause(getColumn, (EmailEnumSchema)fieldSchema);

		if (fieldSchema is SecAccessSchema)
			return this.BuildSecAccessClause(getColumn, (SecAccessSchema)fieldSchema);
		if (fieldSchema is OpportunitySchema.ReasonSchema)
			return this.BuildReasonClause(getColumn, (OpportunitySchema.ReasonSchema)fieldSchema);
		return null;
	}

	#region Clause Builders
	/// <summary>
	/// Uses the row layout shared by most builders: column 6 is matchType1, where 0 and non-zero
	/// choose between two operators, and columns 7 and 8 hold the first and second value. Four
	/// cases are tried in order: both values equal string 170802, both empty, two different values,
	/// and a single value.
	/// </summary>
	protected Clause BuildStringClause(Func<int, Object> getColumn, StringSchema schema) {
		Int32 matchType1 = SecureRecordBase.DataColumn.ToInt32Value(getColumn(6), null);
		String data1 = SecureRecordBase.DataColumn.ToStringOrDefault(getColumn(7), null);
		String data2 = SecureRecordBase.DataColumn.ToStringOrDefault(getColumn(8), null);

		StringValue val = schema.CreateObject<StringValue>();

		// The comparison with 170802 ignores case. With matchType1 0, a non-system UdfFieldCode
		// field is tested against an unset value. A nullable field is tested against an empty
		// string or an unset value, joined by 39376. Any other field is tested against an empty
		// string.
		if (string.Compare(data1, StringTableLoader.GetString(170802), true) == 0 && string.Compare(data2, StringTableLoader.GetString(170802), true) == 0) {
			val.Value = "";

			if (0 == matchType1) {
				if (schema.Code is UdfFieldCode && !(schema.Code as UdfFieldCode).isSystemUdf)
					return new StringClause(StringTableLoader.GetString(18245), schema, schema.CreateObject<StringValue>());
				if (schema.Nullable)
					return new LogicalClause(StringTableLoader.GetString(39376), new Clause[]{
						new StringClause(StringTableLoader.GetString(18245), schema, val),
						new StringClause(StringTableLoader.GetString(18245), schema, schema.CreateObject<StringValue>())});
				return new StringClause(StringTableLoader.GetString(18245), schema, val);
			}

			// With a non-zero matchType1 the operator is 18241. The test uses an unset value for
			// non-system UdfFieldCode fields and an empty string for the rest.
			if (schema.Code is UdfFieldCode && !(schema.Code as UdfFieldCode).isSystemUdf)
				return new StringClause(StringTableLoader.GetString(18241), schema, schema.CreateObject<StringValue>());
			return new StringClause(StringTableLoader.GetString(18241), schema, val);
		}

		//other cases
		if (string.IsNullOrEmpty(data1) && string.IsNullOrEmpty(data2)) {
			// Both columns null or empty: the field is compared with string 34760, using operator
			// 17649 or 11552 for UdfFieldCode fields and 18245 or 18241 for the others.
			val.Value = StringTableLoader.GetString(34760);
			if (0 == matchType1)
				return new StringClause(
					schema.Code is UdfFieldCode ? StringTableLoader.GetString(17649) : StringTableLoader.GetString(18245), schema, val);
			else
				return new StringClause(
					schema.Code is UdfFieldCode ? StringTableLoader.GetString(11552) : StringTableLoader.GetString(18241), schema, val);
		}

		// Two non-empty values that SysString.Equal does not treat as equal form a two-value
		// clause with 31543 or 31550. Equal values fall through to the single-value case, which
		// uses column 7.
		if (!string.IsNullOrEmpty(data1) && !string.IsNullOrEmpty(data2) && !ModelHelpers.SysString.Equal(data2, data1)) {
			StringValue val1 = schema.CreateObject<StringValue>();
			StringValue val2 = schema.CreateObject<StringValue>();
			val1.Value = data1;
			val2.Value = data2;

			if (0 == matchType1)
				return new StringClause(StringTableLoader.GetString(31543), schema, val1, val2);
			else
				return new StringClause(StringTableLoader.GetString(31550), schema, val1, val2);
		}

		//single value case
		data1 = data1.Replace(StringTableLoader.GetString(61837), StringTableLoader.GetString(34760));

		// If column 7 was empty, column 8 supplies the value, with the same replacement of string
		// 61837 by string 34760.
		if (data1.Length == 0)
			data1 = data2.Replace(StringTableLoader.GetString(61837), StringTableLoader.GetString(34760));

		// String 34760 is appended unless the value already ends in '%', so "ab%" is kept as it
		// is. The check reads the last character, so it relies on the value having at least one
		// character.
		if (data1[data1.Length - 1] != '%')
			data1 = data1 + StringTableLoader.GetString(34760);

		// Single values always use operator 17649 or 11552, whatever the field's code type.
		if (0 == matchType1)
			return new StringClause(StringTableLoader.GetString(17649), schema, data1);
		else
			return new StringClause(StringTableLoader.GetString(11552), schema, data1);
	}

	/// <summary>
	/// Same case order as BuildStringClause, without the empty-value case: both columns equal to
	/// 170802 (ignoring case), both filled, or a single value. Operators 18245 or 18241 and 31543
	/// or 31550 are chosen by matchType1.
	/// </summary>
	protected Clause BuildIntegerClause(Func<int, Object> getColumn, IntegerSchema schema) {
		Int32 matchType1 = SecureRecordBase.DataColumn.ToInt32Value(getColumn(6), null);
		String data1 = SecureRecordBase.DataColumn.ToStringOrDefault(getColumn(7), null);
		String data2 = SecureRecordBase.DataColumn.ToStringOrDefault(getColumn(8), null);

		// Both columns equal to 170802: the field is compared with a freshly created, unset
		// IntegerValue.
		if (string.Compare(data1, StringTableLoader.GetString(170802), true) == 0 && string.Compare(data2, StringTableLoader.GetString(170802), true) == 0) {

			if (0 == matchType1)
				return new IntegerClause(StringTableLoader.GetString(18245), schema, schema.CreateObject<IntegerValue>());
			else
				return new IntegerClause(StringTableLoader.GetString(18241), schema, schema.CreateObject<IntegerValue>());
		}

		//other cases
		if (!string.IsNullOrEmpty(data1) && !string.IsNullOrEmpty(data2)) {
			// When both columns hold text, each is parsed with Int32.Parse, which throws on text
			// that is not an integer or lies outside Int32 range. For "10" and "20" the result is
			// 31543 or 31550 over 10 and 20.
			IntegerValue value1 = schema.CreateObject<IntegerValue>();
			value1.Value = Int32.Parse(data1);

			IntegerValue value2 = schema.CreateObject<IntegerValue>();
			value2.Value = Int32.Parse(data2);
			if (0 == matchType1)
				return new IntegerClause(StringTableLoader.GetString(31543), schema, value1, value2);
			else
				return new IntegerClause(StringTableLoader.GetString(31550), schema, value1, value2);
		}

		// Otherwise only column 7 is parsed, so a value given only in column 8 is not read here.
		IntegerValue value = schema.CreateObject<IntegerValue>();
		value.Value = Int32.Parse(data1);

		if (0 == matchType1)
			return new IntegerClause(StringTableLoader.GetString(18245), schema, value);
		else
			return new IntegerClause(StringTableLoader.GetString(18241), schema, value);
	}

	/// <summary>
	/// Builds a test on a UdfItem key. The item id comes from column 3, and columns 7 and 8 only
	/// decide whether it is used.
	/// </summary>
	protected Clause BuildUdfItemClause(Func<int, Object> getColumn, KeySchema schema) {
		Int32 matchType1 = SecureRecordBase.DataColumn.ToInt32Value(getColumn(6), null);

		UdfItemKey key = schema.CreateObject<UdfItemKey>();

		string data1 = SecureRecordBase.DataColumn.ToStringOrDefault(getColumn(7), null);
		string data2 = SecureRecordBase.DataColumn.ToStringOrDefault(getColumn(8), null);

		// Unlike the string builder, this check uses string.Equals, which is case-sensitive.
		// Unless both columns equal 170802 exactly, the key takes the id from column 3; otherwise
		// it stays unassigned.
		if (!StringTableLoader.GetString(170802).Equals(data1) || !StringTableLoader.GetString(170802).Equals(data2))
			key.Assign(SecureRecordBase.DataColumn.ToInt32Value(getColumn(3), null));

		if (0 == matchType1)
			return new UdfItemKeyClause(StringTableLoader.GetString(18245), schema, key);
		else
			return new UdfItemKeyClause(StringTableLoader.GetString(18241), schema, key);
	}


	/// <summary>
	/// Compares a reference-integer field with the id in column 3, using operator 18245 or 18241.
	/// </summary>
	protected Clause BuildRefIntegerClause(Func<int, Object> getColumn, RefIntegerSchema schema) {
		Int32 matchType1 = SecureRecordBase.DataColumn.ToInt32Value(getColumn(6), null);

		IntegerValue key = schema.CreateObject<IntegerValue>();

		// String 170802 is compared with the raw column objects, so the check is true only when a
		// column holds a string equal to it. A key left unset represents the case where both
		// columns match.
		if (!StringTableLoader.GetString(170802).Equals(getColumn(7)) || !StringTableLoader.GetString(170802).Equals(getColumn(8)))
			key.Value = SecureRecordBase.DataColumn.ToInt32Value(getColumn(3), null);

		if (0 == matchType1)
			return new IntegerClause(StringTableLoader.GetString(18245), schema, key);
		else
			return new IntegerClause(StringTableLoader.GetString(18241), schema, key);
	}

	/// <summary>
	/// Both columns equal to 170802, again compared with the raw objects, produce a test against an
	/// empty StringItemKey with 18245 or 18241.
	/// </summary>
	protected Clause BuildStringEnumClause(Func<int, Object> getColumn, StringEnumSchema stringEnumSchema) {
		Int32 matchType1 = SecureRecordBase.DataColumn.ToInt32Value(getColumn(6), null);
		bool is1 = StringTableLoader.GetString(170802).Equals(getColumn(7));
		bool is2 = StringTableLoader.GetString(170802).Equals(getColumn(8));

		if (is1 && is2) {
			if (0 == matchType1)
				return new StringEnumClause(StringTableLoader.GetString(18245), stringEnumSchema, new StringItemKey());
			else
				return new StringEnumClause(StringTableLoader.GetString(18241), stringEnumSchema, new StringItemKey());
		}

		// Otherwise a single item is built from the text of column 3, and the clause uses operator
		// 18253 or 18249. These are the same operators BuildSecAccessClause uses.
		StringEnumField field = stringEnumSchema.CreateObject<StringEnumField>();


		field.Add(new StringItemKey(getColumn(3).ToString()));

		if (0 == matchType1)
			return new StringEnumClause(StringTableLoader.GetString(18253), stringEnumSchema, (IEnumerable<StringItemKey>)field);
		else
			return new StringEnumClause(StringTableLoader.GetString(18249), stringEnumSchema, (IEnumerable<StringItemKey>)field);
	}


	/// <summary>
	/// Same case order as BuildIntegerClause but with Double.Parse, so fractional values are
	/// accepted. Parsing follows the current culture's number format and throws on text it cannot
	/// read.
	/// </summary>
	protected Clause BuildNumericClause(Func<int, Object> getColumn, NumericSchema schema) {
		Int32 matchType1 = SecureRecordBase.DataColumn.ToInt32Value(getColumn(6), null);
		String data1 = SecureRecordBase.DataColumn.ToStringOrDefault(getColumn(7), null);
		String data2 = SecureRecordBase.DataColumn.ToStringOrDefault(getColumn(8), null);

		if (string.Compare(data1, StringTableLoader.GetString(170802), true) == 0 && string.Compare(data2, StringTableLoader.GetString(170802), true) == 0) {
			if (0 == matchType1)
				return new NumericClause(StringTableLoader.GetString(18245), schema, schema.CreateObject<Numeric>());
			else
				return new NumericClause(StringTableLoader.GetString(18241), schema, schema.CreateObject<Numeric>());
		}

		if (!string.IsNullOrEmpty(data1) && !string.IsNullOrEmpty(data2)) {
			Numeric value1 = schema.CreateObject<Numeric>();
			value1.Value = Double.Parse(data1);

			Numeric value2 = schema.CreateObject<Numeric>();
			value2.Value = Double.Parse(data2);

			if (0 == matchType1)
				return new NumericClause(StringTableLoader.GetString(31543), schema, value1, value2);
			else
				return new NumericClause(StringTableLoader.GetString(31550), schema, value1, value2);
		}

		Numeric value = schema.CreateObject<Numeric>();
		value.Value = Double.Parse(data1);

		if (0 == matchType1)
			return new NumericClause(StringTableLoader.GetString(18245), schema, value);
		else
			return new NumericClause(StringTableLoader.GetString(18241), schema, value);
	}

	/// <summary>
	/// Turns a duration row into a date clause on the duration's Anchor field. Column 10 supplies a
	/// year step and column 11 an optional repeat count. Three paths follow: no value in column 7,
	/// column 7 only, and two explicit dates.
	/// </summary>
	protected Clause BuildDurationClause(Func<int, Object> getColumn, DurationSchema schema) {
		Int32 matchType1 = SecureRecordBase.DataColumn.ToInt32Value(getColumn(6), null);
		String data1 = SecureRecordBase.DataColumn.ToStringOrDefault(getColumn(7), null);
		String data2 = SecureRecordBase.DataColumn.ToStringOrDefault(getColumn(8), null);
		// Column 10 is read with ToStringValue and column 11 with ToStringOrDefault. Both hold
		// '|'-separated text whose first part is taken as a number.
		String data3 = SecureRecordBase.DataColumn.ToStringValue(getColumn(10), null);
		String data4 = SecureRecordBase.DataColumn.ToStringOrDefault(getColumn(11), null);
		Int32 step;

		// A first part that is not a number leaves step at 0, because TryParse sets its out value
		// to 0 on failure. Example: "3|x" gives step 3.
		Int32.TryParse(data3.Split('|').First(), out step);

		// The clause targets the Anchor date schema, not the duration field itself.
		DateTimeSchema time = schema.Anchor;

		// The between operator: 31543 for matchType1 0 and 31550 otherwise. On the single-value
		// path TryGetDateValues overwrites it with the operator it picks.
		String str = (0 == matchType1) ? StringTableLoader.GetString(31543) : StringTableLoader.GetString(31550);
		String year1 = String.Empty;
		String year2 = String.Empty;


		// No value in column 7: the bounds come from format strings. With no repeat text, or
		// repeat text starting with string 170702, the bounds are 170697 formatted with step+1 and
		// 170721 with step; step 3 gives 4 and 3.
		if (String.IsNullOrEmpty(data1)) {
			if (String.IsNullOrEmpty(data4) || ModelHelpers.SysString.StartWith(data4, StringTableLoader.GetString(170702))) {
				year1 = string.Format(StringTableLoader.GetString(170697), (step + 1));
				year2 = string.Format(StringTableLoader.GetString(170721), step);
			}
			else {
				// Otherwise the lower bound uses the repeat count from column 11 plus one, while
				// the upper bound keeps step. Example: column 11 "5|y" with step 3 gives 6 and 3.
				Int32 repeat;
				Int32.TryParse(data4.Split('|').First(), out repeat);
				year1 = string.Format(StringTableLoader.GetString(170697), (repeat + 1));
				year2 = string.Format(StringTableLoader.GetString(170721), step);
			}

			return new DateTimeClause(str, time, year1, year2);
		}

		// Column 7 set and column 8 empty: column 7 must be one of the keys TryGetDateValues
		// knows, and its bounds are formatted with step. An unknown key throws QueryValueException
		// carrying the row text and a clause built from the emptied outputs.
		if (String.IsNullOrEmpty(data2)) {
			if (!TryGetDateValues(time, data1, step, matchType1, out str, out year1, out year2))
				throw new QueryValueException(new DateTimeClause(str, time, year1), data1);

			// Keys that set no second bound produce a single-value clause.
			if (year2 == null)
				return new DateTimeClause(str, time, year1);
			return new DateTimeClause(str, time, year1, year2);
		}

		// Two explicit dates are both parsed according to the database-UTC setting and then moved
		// back by step years with AddYears. AddYears turns a 29 February into 28 February when the
		// target year is not a leap year.
		DateTime gt;
		DateTimeSchema.TryParseFallback(out gt, data1, time.DateTimeContext.IsDatabaseUtc);
		DateTime lt;
		DateTimeSchema.TryParseFallback(out lt, data2, time.DateTimeContext.IsDatabaseUtc);

		DateTimeValue value1 = time.CreateObject<DateTimeValue>();
		value1.SetDateTime(gt.AddYears(-step));

		DateTimeValue value2 = time.CreateObject<DateTimeValue>();
		// The upper bound is set to 23:59:59 on its own day, keeping its Kind, so the whole last
		// day falls inside the range.
		value2.SetDateTime(new DateTime(lt.Year, lt.Month, lt.Day, 23, 59, 59, lt.Kind).AddYears(-step));

		return new DateTimeClause(str, time, value1, value2);
	}

	/// <summary>
	/// Builds a date test in three cases: both columns equal to 170802 (ignoring case), two
	/// explicit dates, or a single text key resolved through TryGetDateOperators.
	/// </summary>
	protected Clause BuildDateTimeClause(Func<int, Object> getColumn, DateTimeSchema schema) {
		Int32 matchType1 = SecureRecordBase.DataColumn.ToInt32Value(getColumn(6), null);
		String data1 = SecureRecordBase.DataColumn.ToStringOrDefault(getColumn(7), null);
		String data2 = SecureRecordBase.DataColumn.ToStringOrDefault(getColumn(8), null);

		// Both columns equal to 170802: the field is compared with an unset DateTimeValue.
		if (string.Compare(data1, StringTableLoader.GetString(170802), true) == 0 && string.Compare(data2, StringTableLoader.GetString(170802), true) == 0) {
			if (0 == matchType1)
				return new DateTimeClause(StringTableLoader.GetString(18245), schema, schema.CreateObject<DateTimeValue>());
			else
				return new DateTimeClause(StringTableLoader.GetString(18241), schema, schema.CreateObject<DateTimeValue>());
		}

		if (!string.IsNullOrEmpty(data1) && !string.IsNullOrEmpty(data2)) {
			// IgnoreYear is set only when column 7 starts with string 30055.
			Boolean evalIgnoreYear = false;

			// In that case the first character of both values is replaced by the current year from
			// DateTimeContext.Now. Column 8 is rewritten the same way without a prefix check of
			// its own, since Substring(1) drops exactly one character from each.
			if (data1.StartsWith(StringTableLoader.GetString(30055))) {
				// month/day style
				data1 = schema.DateTimeContext.Now.Year.ToString() + data1.Substring(1);
				data2 = schema.DateTimeContext.Now.Year.ToString() + data2.Substring(1);
				evalIgnoreYear = true;
			}

			DateTime gt;
			DateTimeSchema.TryParseFallback(out gt, data1, schema.DateTimeContext.IsDatabaseUtc);
			DateTime lt;
			DateTimeSchema.TryParseFallback(out lt, data2, schema.DateTimeContext.IsDatabaseUtc);

			DateTimeValue value1 = schema.CreateObject<DateTimeValue>();
			value1.SetDateTime(gt);

			DateTimeValue value2 = schema.CreateObject<DateTimeValue>();
			// As in the duration path, the upper bound becomes 23:59:59 on its day, so the range
			// includes the whole final day.
			value2.SetDateTime(new DateTime(lt.Year, lt.Month, lt.Day, 23, 59, 59, lt.Kind));

			if (0 == matchType1)
				return new DateTimeClause(StringTableLoader.GetString(31543), schema, value1, value2) { IgnoreYear = evalIgnoreYear };
			else
				return new DateTimeClause(StringTableLoader.GetString(31550), schema, value1, value2) { IgnoreYear = evalIgnoreYear };
		}

		// A single value is a text key. TryGetDateOperators supplies the operator and one or two
		// bound strings, and the presence of a second bound chooses between the one- and two-value
		// clause forms. Unknown text throws QueryValueException.
		bool exceedsDayCap;
		String opr;
		String p1, p2;

		if (!TryGetDateOperators(schema, data1, matchType1, out opr, out p1, out p2, out exceedsDayCap))
			throw new QueryValueException(new DateTimeClause(opr, schema, p1), data1);

		// exceedsDayCap, which is true when the text contains string 170751, becomes the clause's
		// IgnoreYear.
		return (p2 == null)
			? (Clause)new DateTimeClause(opr, schema, p1) { IgnoreYear = exceedsDayCap}
			: new DateTimeClause(opr, schema, p1, p2){ IgnoreYear = exceedsDayCap};
	}

	/// <summary>
	/// Maps a text key to an operator and bound strings. Each branch accepts either of two strings
	/// and takes the equality operator (18245 or 18241) or the between operator (31543 or 31550)
	/// from matchType1. Branches are tried in order using ==, an ordinal, case-sensitive string
	/// comparison.
	/// </summary>
	protected bool TryGetDateOperators(DateTimeSchema dateTimeSchema, string block, int matchType1, out string queryOperator, out string p1, out string p2, out Boolean exceedsDayCap) {
		// Computed before any matching, so it is set even when the key is unknown and false is
		// returned.
		exceedsDayCap = block.Contains(StringTableLoader.GetString(170751));
		// p2 stays null for equality branches, and callers rely on that to pick the single-value
		// clause. Unknown text returns false with empty operator and p1.
		p2 = null;

		string equalOperator = (0 == matchType1) ? StringTableLoader.GetString(18245) : StringTableLoader.GetString(18241);
		string betweenOperator = (0 == matchType1) ? StringTableLoader.GetString(31543) : StringTableLoader.GetString(31550);

		if (block == StringTableLoader.GetString(170627) || block == StringTableLoader.GetString(170635)) { queryOperator = equalOperator; p1 = StringTableLoader.GetString(60952); }
		else if (block == StringTableLoader.GetString(170663) || block == StringTableLoader.GetString(170678)) { queryOperator = betweenOperator; p1 = StringTableLoader.GetString(60897); p2 = StringTableLoader.GetString(168721); }
		else if (block == StringTableLoader.GetString(170569) || block == StringTableLoader.GetString(170588)) { queryOperator = equalOperator; p1 = StringTableLoader.GetString(168749); }
		else if (block == StringTableLoader.GetString(170603) || block == StringTableLoader.GetString(170501)) { queryOperator = betweenOperator; p1 = StringTableLoader.GetString(60897); p2 = StringTableLoader.GetString(60952); }
		else if (block == StringTableLoader.GetString(170523) || block == StringTableLoader.GetString(170543)) { queryOperator = equalOperator; p1 = StringTableLoader.GetString(168721); }
		else if (block == StringTableLoader.GetString(170439) || block == StringTableLoader.GetString(170443)) { queryOperator = equalOperator; p1 = StringTableLoader.GetString(60967); }
		else if (block == StringTableLoader.GetString(170467) || block == StringTableLoader.GetString(170487)) { queryOperator = equalOperator; p1 = StringTableLoader.GetString(168760); }
		else if (block == StringTableLoader.GetString(170383) || block == StringTableLoader.GetString(170387)) { queryOperator = equalOperator; p1 = StringTableLoader.GetString(168662); }
		else if (block == StringTableLoader.GetString(170411) || block == StringTableLoader.GetString(170426)) { queryOperator = betweenOperator; p1 = StringTableLoader.GetString(60967); p2 = StringTableLoader.GetString(60952); }
		else if (block == StringTableLoader.GetString(170333) || block == StringTableLoader.GetString(170338)) { queryOperator = equalOperator; p1 = StringTableLoader.GetString(60884); }
		else if (block == StringTableLoader.GetString(170363) || block == StringTableLoader.GetString(170248)) { queryOperator = equalOperator; p1 = StringTableLoader.GetString(168685); }
		else if (block == StringTableLoader.GetString(170273) || block == StringTableLoader.GetString(170294)) { queryOperator = equalOperator; p1 = StringTableLoader.GetString(168580); }
		else if (block == StringTableLoader.GetString(170191) || block == StringTableLoader.GetString(170207)) { queryOperator = betweenOperator; p1 = StringTableLoader.GetString(60884); p2 = StringTableLoader.GetString(60952); }
		else if (block == StringTableLoader.GetString(170227) || block == StringTableLoader.GetString(170132)) { queryOperator = equalOperator; p1 = StringTableLoader.GetString(60969); }
		else if (block == StringTableLoader.GetString(170161) || block == StringTableLoader.GetString(170063)) { queryOperator = equalOperator; p1 = StringTableLoader.GetString(168604); }
		else if (block == StringTableLoader.GetString(170089) || block == StringTableLoader.GetString(169991)) { queryOperator = equalOperator; p1 = StringTableLoader.GetString(168627); }
		else if (block == StringTableLoader.GetString(170017) || block == StringTableLoader.GetString(170047)) { queryOperator = betweenOperator; p1 = StringTableLoader.GetString(60868); p2 = StringTableLoader.GetString(60952); }
		else if (block == StringTableLoader.GetString(171993) || block == StringTableLoader.GetString(172017)) { queryOperator = equalOperator; p1 = StringTableLoader.GetString(60895); }
		else if (block == StringTableLoader.GetString(171933) || block == StringTableLoader.GetString(171946)) { queryOperator = equalOperator; p1 = StringTableLoader.GetString(168531); }
		else if (block == StringTableLoader.GetString(171851) || block == StringTableLoader.GetString(171872)) { queryOperator = equalOperator; p1 = StringTableLoader.GetString(168553); }
		else if (block == StringTableLoader.GetString(171777) || block == StringTableLoader.GetString(171807)) { queryOperator = equalOperator; p1 = StringTableLoader.GetString(60868); }
		else if (block == StringTableLoader.GetString(171833) || block == StringTableLoader.GetString(171732)) { queryOperator = equalOperator; p1 = StringTableLoader.GetString(168448); }
		else if (block == StringTableLoader.GetString(171755) || block == StringTableLoader.GetString(171654)) { queryOperator = equalOperator; p1 = StringTableLoader.GetString(168484); }
		else if (block == StringTableLoader.GetString(171685) || block == StringTableLoader.GetString(171709)) { queryOperator = betweenOperator; p1 = StringTableLoader.GetString(60895); p2 = StringTableLoader.GetString(60952); }
		else if (block == StringTableLoader.GetString(171609) || block == StringTableLoader.GetString(171631)) { queryOperator = betweenOperator; p1 = StringTableLoader.GetString(168749); p2 = StringTableLoader.GetString(60905); }
		else if (block == StringTableLoader.GetString(171521) || block == StringTableLoader.GetString(171536)) { queryOperator = betweenOperator; p1 = StringTableLoader.GetString(60952); p2 = StringTableLoader.GetString(168505); }
		else if (block == StringTableLoader.GetString(171563) || block == StringTableLoader.GetString(171578)) { queryOperator = betweenOperator; p1 = StringTableLoader.GetString(60952); p2 = StringTableLoader.GetString(168405); }
		else if (block == StringTableLoader.GetString(171485) || block == StringTableLoader.GetString(171500)) { queryOperator = betweenOperator; p1 = StringTableLoader.GetString(60952); p2 = StringTableLoader.GetString(168417); }
		else if (block == StringTableLoader.GetString(171399) || block == StringTableLoader.GetString(171415)) { queryOperator = betweenOperator; p1 = StringTableLoader.GetString(60952); p2 = StringTableLoader.GetString(168445); }
		else if (block == StringTableLoader.GetString(171435) || block == StringTableLoader.GetString(171451)) { queryOperator = betweenOperator; p1 = StringTableLoader.GetString(60952); p2 = StringTableLoader.GetString(168330); }
		else if (block == StringTableLoader.GetString(171359) || block == StringTableLoader.GetString(171374)) { queryOperator = betweenOperator; p1 = StringTableLoader.GetString(168359); p2 = StringTableLoader.GetString(60952); }
		else if (block == StringTableLoader.GetString(171265) || block == StringTableLoader.GetString(171280)) { queryOperator = betweenOperator; p1 = StringTableLoader.GetString(168380); p2 = StringTableLoader.GetString(60952); }
		else if (block == StringTableLoader.GetString(171307) || block == StringTableLoader.GetString(171322)) { queryOperator = betweenOperator; p1 = StringTableLoader.GetString(168265); p2 = StringTableLoader.GetString(60952); }
		else if (block == StringTableLoader.GetString(171229) || block == StringTableLoader.GetString(171245)) { queryOperator = betweenOperator; p1 = StringTableLoader.GetString(168294); p2 = StringTableLoader.GetString(60952); }
		else if (block == StringTableLoader.GetString(171137) || block == StringTableLoader.GetString(171153)) { queryOperator = betweenOperator; p1 = StringTableLoader.GetString(168316); p2 = StringTableLoader.GetString(60952); }
		else if (block == StringTableLoader.GetString(171189) || block == StringTableLoader.GetString(171077)) { queryOperator = betweenOperator; p1 = StringTableLoader.GetString(60952); p2 = StringTableLoader.GetString(168202); }
		else if (block == StringTableLoader.GetString(171097) || block == StringTableLoader.GetString(171113)) { queryOperator = betweenOperator; p1 = StringTableLoader.GetString(60952); p2 = StringTableLoader.GetString(168224); }
		else if (block == StringTableLoader.GetString(171021) || block == StringTableLoader.GetString(171037)) { queryOperator = betweenOperator; p1 = StringTableLoader.GetString(60952); p2 = StringTableLoader.GetString(168254); }
		else if (block == StringTableLoader.GetString(171057) || block == StringTableLoader.GetString(168898)) { queryOperator = betweenOperator; p1 = StringTableLoader.GetString(60952); p2 = StringTableLoader.GetString(168148); }
		else if (block == StringTableLoader.GetString(168935) || block == StringTableLoader.GetString(168951)) { queryOperator = betweenOperator; p1 = StringTableLoader.GetString(168163); p2 = StringTableLoader.GetString(60952); }
		else if (block == StringTableLoader.GetString(168843) || block == StringTableLoader.GetString(168859)) { queryOperator = betweenOperator; p1 = StringTableLoader.GetString(168070); p2 = StringTableLoader.GetString(60952); }
		else if (block == StringTableLoader.GetString(168895) || block == StringTableLoader.GetString(168783)) { queryOperator = betweenOperator; p1 = StringTableLoader.GetString(168089); p2 = StringTableLoader.GetString(60952); }
		else if (block == StringTableLoader.GetString(168803) || block == StringTableLoader.GetString(168828)) { queryOperator = betweenOperator; p1 = StringTableLoader.GetString(168124); p2 = StringTableLoader.GetString(60952); }
		else { p1 = string.Empty; queryOperator = string.Empty; return false; }

		return true;
	}

	/// <summary>
	/// Duration variant of TryGetDateOperators. It accepts only the first string of each pair used
	/// there, and builds the bounds by formatting a string with the year step. Some branches shift
	/// the step: with step 3, the branch keyed by 171933 formats 169758 with 2 and the one keyed by
	/// 171851 formats it with 4.
	/// </summary>
	protected bool TryGetDateValues(DateTimeSchema dateTimeSchema, string block, int step, int matchType1, out string queryOperator, out string p1, out string p2) {
		// p2 stays null unless a between branch sets it. Unknown text returns false with an empty
		// operator and p1.
		p2 = null;

		// matchType1 0 picks 18245 and 31543; any other value picks 18241 and 31550.
		string equalOperator = (0 == matchType1) ? StringTableLoader.GetString(18245) : StringTableLoader.GetString(18241);
		string betweenOperator = (0 == matchType1) ? StringTableLoader.GetString(31543) : StringTableLoader.GetString(31550);

		if (block == StringTableLoader.GetString(170627)) { queryOperator = equalOperator; p1 = string.Format(StringTableLoader.GetString(170721), step); }
		else if (block == StringTableLoader.GetString(170663)) { queryOperator = betweenOperator; p1 = StringTableLoader.GetString(60897); p2 = string.Format(StringTableLoader.GetString(168016), step); }
		else if (block == StringTableLoader.GetString(170569)) { queryOperator = equalOperator; p1 = string.Format(StringTableLoader.GetString(170697), step); }
		else if (block == StringTableLoader.GetString(170603)) { queryOperator = betweenOperator; p1 = StringTableLoader.GetString(60897); p2 = string.Format(StringTableLoader.GetString(170721), step); }
		else if (block == StringTableLoader.GetString(170523)) { queryOperator = equalOperator; p1 = string.Format(StringTableLoader.GetString(168016), step); }
		else if (block == StringTableLoader.GetString(170439)) { queryOperator = equalOperator; p1 = string.Format(StringTableLoader.GetString(168041), step); }
		else if (block == StringTableLoader.GetString(170467)) { queryOperator = equalOperator; p1 = string.Format(StringTableLoader.GetString(167938), step); }
		else if (block == StringTableLoader.GetString(170383)) { queryOperator = equalOperator; p1 = string.Format(StringTableLoader.GetString(167973), step); }
		else if (block == StringTableLoader.GetString(170411)) { queryOperator = betweenOperator; p1 = string.Format(StringTableLoader.GetString(168041), step); p2 = string.Format(StringTableLoader.GetString(170721), step); }
		else if (block == StringTableLoader.GetString(170333)) { queryOperator = equalOperator; p1 = string.Format(StringTableLoader.GetString(167993), step); }
		else if (block == StringTableLoader.GetString(170363)) { queryOperator = equalOperator; p1 = string.Format(StringTableLoader.GetString(169939), step); }
		else if (block == StringTableLoader.GetString(170273)) { queryOperator = equalOperator; p1 = string.Format(StringTableLoader.GetString(169975), step); }
		else if (block == StringTableLoader.GetString(170191)) { queryOperator = betweenOperator; p1 = string.Format(StringTableLoader.GetString(167993), step); p2 = string.Format(StringTableLoader.GetString(170721), step); }
		else if (block == StringTableLoader.GetString(170227)) { queryOperator = equalOperator; p1 = string.Format(StringTableLoader.GetString(169876), step); }
		else if (block == StringTableLoader.GetString(170161)) { queryOperator = equalOperator; p1 = string.Format(StringTableLoader.GetString(169910), step); }
		else if (block == StringTableLoader.GetString(170089)) { queryOperator = equalOperator; p1 = string.Format(StringTableLoader.GetString(169810), step); }
		else if (block == StringTableLoader.GetString(170017)) { queryOperator = betweenOperator; p1 = string.Format(StringTableLoader.GetString(169855), step); p2 = string.Format(StringTableLoader.GetString(170721), step); }
		else if (block == StringTableLoader.GetString(171993)) { queryOperator = equalOperator; p1 = string.Format(StringTableLoader.GetString(169758), step); }
		else if (block == StringTableLoader.GetString(171933)) { queryOperator = equalOperator; p1 = string.Format(StringTableLoader.GetString(169758), step - 1); }
		else if (block == StringTableLoader.GetString(171851)) { queryOperator = equalOperator; p1 = string.Format(StringTableLoader.GetString(169758), step + 1); }
		else if (block == StringTableLoader.GetString(171777)) { queryOperator = equalOperator; p1 = string.Format(StringTableLoader.GetString(169783), step); }
		else if (block == StringTableLoader.GetString(171833)) { queryOperator = equalOperator; p1 = string.Format(StringTableLoader.GetString(169855), step - 1); }
		else if (block == StringTableLoader.GetString(171755)) { queryOperator = equalOperator; p1 = string.Format(StringTableLoader.GetString(169855), step + 1); }
		else if (block == StringTableLoader.GetString(171685)) { queryOperator = betweenOperator; p1 = string.Format(StringTableLoader.GetString(169758), step); p2 = string.Format(StringTableLoader.GetString(170721), step); }
		else if (block == StringTableLoader.GetString(171609)) { queryOperator = betweenOperator; p1 = string.Format(StringTableLoader.GetString(170697), step); p2 = StringTableLoader.GetString(60905); }
		else if (block == StringTableLoader.GetString(171521)) { queryOperator = betweenOperator; p1 = string.Format(StringTableLoader.GetString(170721), step); p2 = string.Format(StringTableLoader.GetString(169687), step); }
		else if (block == StringTableLoader.GetString(171563)) { queryOperator = betweenOperator; p1 = string.Format(StringTableLoader.GetString(170721), step); p2 = string.Format(StringTableLoader.GetString(169704), step); }
		else if (block == StringTableLoader.GetString(171485)) { queryOperator = betweenOperator; p1 = string.Format(StringTableLoader.GetString(170721), step); p2 = string.Format(StringTableLoader.GetString(169601), step); }
		else if (block == StringTableLoader.GetString(171399)) { queryOperator = betweenOperator; p1 = string.Format(StringTableLoader.GetString(170721), step); p2 = string.Format(StringTableLoader.GetString(169626), step); }
		else if (block == StringTableLoader.GetString(171435)) { queryOperator = betweenOperator; p1 = string.Format(StringTableLoader.GetString(170721), step); p2 = string.Format(StringTableLoader.GetString(170721), step - 1); }
		else if (block == StringTableLoader.GetString(171359)) { queryOperator = betweenOperator; p1 = string.Format(StringTableLoader.GetString(169660), step); p2 = string.Format(StringTableLoader.GetString(170721), step); }
		else if (block == StringTableLoader.GetString(171265)) { queryOperator = betweenOperator; p1 = string.Format(StringTableLoader.GetString(169558), step); p2 = string.Format(StringTableLoader.GetString(170721), step); }
		else if (block == StringTableLoader.GetString(171307)) { queryOperator = betweenOperator; p1 = string.Format(StringTableLoader.GetString(169576), step); p2 = string.Format(StringTableLoader.GetString(170721), step); }
		else if (block == StringTableLoader.GetString(171229)) { queryOperator = betweenOperator; p1 = string.Format(StringTableLoader.GetString(169474), step); p2 = string.Format(StringTableLoader.GetString(170721), step); }
		else if (block == StringTableLoader.GetString(171137)) { queryOperator = betweenOperator; p1 = string.Format(StringTableLoader.GetString(169509), step); p2 = string.Format(StringTableLoader.GetString(170721), step); }
		else if (block == StringTableLoader.GetString(171189)) { queryOperator = betweenOperator; p1 = string.Format(StringTableLoader.GetString(170721), step); p2 = string.Format(StringTableLoader.GetString(169528), step); }
		else if (block == StringTableLoader.GetString(171097)) { queryOperator = betweenOperator; p1 = string.Format(StringTableLoader.GetString(170721), step); p2 = string.Format(StringTableLoader.GetString(169427), step); }
		else if (block == StringTableLoader.GetString(171021)) { queryOperator = betweenOperator; p1 = string.Format(StringTableLoader.GetString(170721), step); p2 = string.Format(StringTableLoader.GetString(169462), step); }
		else if (block == StringTableLoader.GetString(171057)) { queryOperator = betweenOperator; p1 = string.Format(StringTableLoader.GetString(170721), step); p2 = string.Format(StringTableLoader.GetString(169353), step); }
		else if (block == StringTableLoader.GetString(168935)) { queryOperator = betweenOperator; p1 = string.Format(StringTableLoader.GetString(169389), step); p2 = string.Format(StringTableLoader.GetString(170721), step); }
		else if (block == StringTableLoader.GetString(168843)) { queryOperator = betweenOperator; p1 = string.Format(StringTableLoader.GetString(169293), step); p2 = string.Format(StringTableLoader.GetString(170721), step); }
		else if (block == StringTableLoader.GetString(168895)) { queryOperator = betweenOperator; p1 = string.Format(StringTableLoader.GetString(169325), step); p2 = string.Format(StringTableLoader.GetString(170721), step); }
		else if (block == StringTableLoader.GetString(168803)) { queryOperator = betweenOperator; p1 = string.Format(StringTableLoader.GetString(169229), step); p2 = string.Format(StringTableLoader.GetString(170721), step); }
		else { queryOperator = string.Empty; p1 = string.Empty; return false; }

		return true;
	}

	/// <summary>
	/// Builds a key test for Int32-keyed objects. The schema's ValrariaType chooses the key class,
	/// and column 3 supplies the id.
	/// </summary>
	protected Clause BuildMxInt32KeyClause(Func<int, Object> getColumn, MxInt32KeySchema salesTeamSchema) {
		// ValrariaType 53633 gives a SalesTeamKey and 53895 a TerritoryKey. Any other type throws
		// MxException before a column is read.
		bool isSalesTeamObject = (salesTeamSchema.ValrariaType == StringTableLoader.GetString(53633));

		MxInt32KeyBase key;
		if (isSalesTeamObject) {
			key = salesTeamSchema.CreateObject<SalesTeamKey>();
		}
		else if (salesTeamSchema.ValrariaType == StringTableLoader.GetString(53895)) {
			key = salesTeamSchema.CreateObject<TerritoryKey>();
		}
		else
			throw new MxException(StringTableLoader.GetString(63441));

		int matchType1 = SecureRecordBase.DataColumn.ToInt32Value(getColumn(6), null);

		String data1 = SecureRecordBase.DataColumn.ToStringOrDefault(getColumn(7), null);
		String data2 = SecureRecordBase.DataColumn.ToStringOrDefault(getColumn(8), null);


		// The key takes the id in column 3 unless both value columns equal 170802 (ignoring case);
		// in that case it stays unassigned.
		if (string.Compare(data1, StringTableLoader.GetString(170802), true) != 0 || string.Compare(data2, StringTableLoader.GetString(170802), true) != 0)
			key.Assign(SecureRecordBase.DataColumn.ToInt32Value(getColumn(3), null));

		if (0 == matchType1)
			return new MxInt32KeyClause(StringTableLoader.GetString(18245), salesTeamSchema, key);
		else
			return new MxInt32KeyClause(StringTableLoader.GetString(18241), salesTeamSchema, key);
	}

	/// <summary>
	/// Builds an entity-key test. ValrariaType 25572 selects an OpportunityKey, and every other key
	/// schema gets an AbEntryKey. The cases follow BuildStringClause, with two values allowed only
	/// for code ID 52219.
	/// </summary>
	protected Clause BuildEntityKeyClause(Func<int, Object> getColumn, KeySchema schema) {
		bool isEntityKey = (schema.ValrariaType == StringTableLoader.GetString(25572));

		MxEntityKey entityKey;
		if (isEntityKey) {
			entityKey = schema.CreateObject<OpportunityKey>();
		}
		else {
			AbEntryKey key = schema.CreateObject<AbEntryKey>();
			entityKey = key;
		}

		int matchType1 = SecureRecordBase.DataColumn.ToInt32Value(getColumn(6), null);
		String data1 = SecureRecordBase.DataColumn.ToStringOrDefault(getColumn(7), null);
		String data2 = SecureRecordBase.DataColumn.ToStringOrDefault(getColumn(8), null);

		// Both columns equal to 170802: the field is compared with the unassigned key.
		if (string.Compare(data1, StringTableLoader.GetString(170802), true) == 0 && string.Compare(data2, StringTableLoader.GetString(170802), true) == 0) {
			if (0 == matchType1)
				return new MxEntityKeyClause(StringTableLoader.GetString(18245), schema, entityKey);
			else
				return new MxEntityKeyClause(StringTableLoader.GetString(18241), schema, entityKey);
		}

		// Both columns empty: the key gets string 34760 with number 0, and the clause is marked
		// OrRelated.
		if (String.IsNullOrEmpty(data1) && String.IsNullOrEmpty(data2)) {
			entityKey.Assign(StringTableLoader.GetString(34760), 0);
			if (0 == matchType1)
				return new MxEntityKeyClause(StringTableLoader.GetString(18245), schema, entityKey) { OrRelated = true };
			else
				return new MxEntityKeyClause(StringTableLoader.GetString(18241), schema, entityKey) { OrRelated = true };
		}

		if (!String.IsNullOrEmpty(data1) && !String.IsNullOrEmpty(data2)) {
			String _qry_op_ = (0 == matchType1) ? StringTableLoader.GetString(31543) : StringTableLoader.GetString(31550);
			// Two values are accepted only for code ID 52219. The key takes column 7 as its id and
			// column 8 as its number, defaulting to 0, and the operator is 18245 whatever
			// matchType1 says. ApplyRecordClause merges this clause into an earlier buffered one.
			if (FieldCode.Equals(schema.Code.ID, StringTableLoader.GetString(52219))) {
				entityKey.Assign(data1, SecureRecordBase.DataColumn.ToInt32Value(getColumn(8), 0));
				return new MxEntityKeyClause(StringTableLoader.GetString(18245), schema, entityKey);
			}

			// For any other field the two-value clause is built only to be carried by
			// PlainQueryOperatorException, so a range on such a key makes the row fail.
			Clause clause = new MxEntityKeyClause(_qry_op_, schema, entityKey, entityKey);

			throw new PlainQueryOperatorException((FieldClause)clause);
		}

		//single value
		data1 = data1.Replace(StringTableLoader.GetString(61837), StringTableLoader.GetString(34760));

		if (data1.Length == 0)
			data1 = data2.Replace(StringTableLoader.GetString(61837), StringTableLoader.GetString(34760));

		// Single value: normalized as in BuildStringClause, with 61837 replaced, column 8 as
		// fallback, and string 34760 appended unless it ends in '%'. The key then takes that text
		// with number 0, and the clause is marked OrRelated.
		if (data1[data1.Length - 1] != '%')
			data1 = data1 + StringTableLoader.GetString(34760);

		entityKey.Assign(data1, 0);

		if (0 == matchType1)
			return new MxEntityKeyClause(StringTableLoader.GetString(18245), schema, entityKey) { OrRelated = true };
		else
			return new MxEntityKeyClause(StringTableLoader.GetString(18241), schema, entityKey) { OrRelated = true };
	}

	/// <summary>
	/// Builds a test on a setup key. ValrariaType 28147 selects SalesProcessSetupKey, and other
	/// schemas get SalesStageSetupKey. The operator is 18245 or 18241 by matchType1.
	/// </summary>
	protected Clause BuildSetupKeyClause(Func<int, Object> getColumn, MxEntityKeySchema schema) {
		bool isEntityKey = (schema.ValrariaType == StringTableLoader.GetString(28147));

		MxEntityKeyBase entityKey;
		if (isEntityKey)
			entityKey = schema.CreateObject<SalesProcessSetupKey>();
		else {
			SalesStageSetupKey key = schema.CreateObject<SalesStageSetupKey>();

			entityKey = key;
		}

		int matchType1 = SecureRecordBase.DataColumn.ToInt32Value(getColumn(6), null);
		String data1 = SecureRecordBase.DataColumn.ToStringOrDefault(getColumn(7), null);
		String data2 = SecureRecordBase.DataColumn.ToStringOrDefault(getColumn(8), null);

		// Unless both columns equal 170802, column 7 is expected as "id|number": "P1|4" assigns id
		// "P1" and number 4. Column 8 takes part only in the 170802 check.
		if (!(string.Compare(data1, StringTableLoader.GetString(170802), true) == 0 && string.Compare(data2, StringTableLoader.GetString(170802), true) == 0)) {
			string[] items = data1.Split('|');
			entityKey.Assign(items[0], SecureRecordBase.DataColumn.ToInt32Value(items[1], null));
		}

		// The key is cast to MxEntityKey for the clause constructor, whichever setup key class was
		// created.
		if (0 == matchType1)
			return new MxEntityKeyClause(StringTableLoader.GetString(18245), schema, (MxEntityKey)entityKey);
		else
			return new MxEntityKeyClause(StringTableLoader.GetString(18241), schema, (MxEntityKey)entityKey);
	}

	/// <summary>
	/// Builds a test on a UidKeyEnum item key. Both raw columns equal to 170802 give an unset key;
	/// otherwise the key comes from column 7.
	/// </summary>
	protected Clause BuildUidKeyEnumClause(Func<int, Object> getColumn, UidKeyEnumSchema schema) {
		Int32 matchType1 = SecureRecordBase.DataColumn.ToInt32Value(getColumn(6), null);

		bool is1 = StringTableLoader.GetString(170802).Equals(getColumn(7));
		bool is2 = StringTableLoader.GetString(170802).Equals(getColumn(8));

		if (is1 && is2) {
			if (0 == matchType1)
				return new UidKeyClause(StringTableLoader.GetString(18245), schema, schema.Item.CreateObject<UidKey>());
			else
				return new UidKeyClause(StringTableLoader.GetString(18241), schema, schema.Item.CreateObject<UidKey>());
		}

		UidKey key = schema.Item.CreateObject<UidKey>();


		// String 169262 in column 7 resolves to the current user through GetCurrentUserId, whereas
		// BuildUidKeyClause and ResolveSecAccessId map the same string to the fixed string 18064.
		if (StringTableLoader.GetString(169262).Equals(getColumn(7)))
			key.Assign(GetCurrentUserId());
		else
			key.Assign(SecureRecordBase.DataColumn.ToStringOrDefault(getColumn(7), null));

		if (0 == matchType1)
			return new UidKeyClause(StringTableLoader.GetString(18245), schema, key);
		else
			return new UidKeyClause(StringTableLoader.GetString(18241), schema, key);
	}
	/// <summary>
	/// Virtual so derived builders can supply a different id. It is used here and by bit 128 of
	/// BuildAbEntryClause.
	/// </summary>
	protected virtual string GetCurrentUserId() { return Context.CurrentUserId; }

	/// <summary>
	/// Builds a test on one slot of a phone enumeration. The cases follow BuildStringClause, but
	/// each value is written into a freshly created IPhoneEnumField at the slot and sub-field
	/// picked from column 2.
	/// </summary>
	protected Clause BuildPhoneEnumClause(Func<int, Object> getColumn, PhoneEnumSchema schema)
	{
		int matchType1 = SecureRecordBase.DataColumn.ToInt32Value(getColumn(6), null);
		string data1 = SecureRecordBase.DataColumn.ToStringOrDefault(getColumn(7), null);
		string data2 = SecureRecordBase.DataColumn.ToStringOrDefault(getColumn(8), null);


		// Column 2, the field type, chooses the slot and sub-field through GetPhoneFieldOperator,
		// which throws for any type outside its table.
		int entityType = SecureRecordBase.DataColumn.ToInt32Value(getColumn(2), null);

		if (string.Compare(data1, StringTableLoader.GetString(170802), true) == 0 && string.Compare(data2, StringTableLoader.GetString(170802), true) == 0)
		{
			// Each value is a fresh enumeration whose slot at phoneIndex gets the text in
			// sub-field phoneField; the other slots stay as created.
			IPhoneEnumField val = schema.CreateObject<IPhoneEnumField>();
			int phoneIndex;
			string phoneField = GetPhoneFieldOperator(entityType, out phoneIndex);
			((IMultiValue)val[phoneIndex]).Property<StringValue>(phoneField).Value = "";

			if (0 == matchType1) return new PhoneEnumClause(StringTableLoader.GetString(18245), schema, val);
			else return new PhoneEnumClause(StringTableLoader.GetString(18241), schema, val);
		}

		// Empty columns: the slot is set to string 34760 and compared with 18245 or 18241, not
		// with the 17649 or 11552 used for single values.
		if(string.IsNullOrEmpty(data1) && string.IsNullOrEmpty(data2))
		{
			IPhoneEnumField val = schema.CreateObject<IPhoneEnumField>();
			int phoneIndex;
			string phoneField = GetPhoneFieldOperator( entityType, out phoneIndex);
			((IMultiValue)val[phoneIndex]).Property<StringValue>(phoneField).Value = StringTableLoader.GetString(34760);

			if (0 == matchType1) return new PhoneEnumClause(StringTableLoader.GetString(18245), schema, val);
			else return new PhoneEnumClause(StringTableLoader.GetString(18241), schema, val);
		}

		// Two non-empty values fill the same slot of two separate enumerations and form a 31543 or
		// 31550 clause. Unlike BuildStringClause, equal values are not sent to the single-value
		// case.
		if (!String.IsNullOrEmpty(data1) && !string.IsNullOrEmpty(data2))
		{
			IPhoneEnumField val1 = schema.CreateObject<IPhoneEnumField>();
			IPhoneEnumField val2 = schema.CreateObject<IPhoneEnumField>();

			int phoneIndex;
			string phoneField = GetPhoneFieldOperator(entityType, out phoneIndex);
			((IMultiValue)val1[phoneIndex]).Property<StringValue>(phoneField).Value = data1;
			((IMultiValue)val2[phoneIndex]).Property<StringValue>(phoneField).Value = data2;

			if (0 == matchType1) return new PhoneEnumClause(StringTableLoader.GetString(31543), schema, val1, val2);
			else return new PhoneEnumClause(StringTableLoader.GetString(31550), schema, val1, val2);
		}

		//single value
		data1 = data1.Replace(StringTableLoader.GetString(61837), StringTableLoader.GetString(34760));

		if (data1.Length == 0)
			data1 = data2.Replace(StringTableLoader.GetString(61837), StringTableLoader.GetString(34760));

		// Column 2 is unboxed directly, so it must hold an Int32 here, unlike the ToInt32Value
		// conversion used above. Types 16–23 and 314–321 keep the value as entered. Others get
		// string 34760 appended unless they end in '%': type 18 stays unchanged, while type 38
		// gets the suffix.
		int columnType = (int)getColumn(2);
		if ((columnType < 16 || columnType > 23) && (columnType < 314 || columnType > 321) && data1[data1.Length - 1] != '%')
			data1 = data1 + StringTableLoader.GetString(34760);


		IPhoneEnumField val3 = schema.CreateObject<IPhoneEnumField>();
		int phoneIndex1;
		string phoneField1 = GetPhoneFieldOperator( entityType, out phoneIndex1);
		((IMultiValue)val3[phoneIndex1]).Property<StringValue>(phoneField1).Value = data1;

		// Single values use operator 17649 or 11552.
		if (0 == matchType1)
			return new PhoneEnumClause(StringTableLoader.GetString(17649), schema, val3);
		return new PhoneEnumClause(StringTableLoader.GetString(11552), schema, val3);
	}

	/// <summary>
	/// Pairs each phone type with a slot and a sub-field. 16–23 and 314–321 cover slots 0–3 two
	/// types per slot, the first using sub-field 28560 and the second 9014. 38–41 and 345–348 use
	/// sub-field 18395 on slots 0–3. Example: 19 or 317 gives slot 1 with 9014. Any other type
	/// throws NotImplementedException.
	/// </summary>
	protected string GetPhoneFieldOperator( int entityType, out int index)
	{
		switch (entityType)
		{
			case 16:
			case 314:
				index = 0;
				return StringTableLoader.GetString(28560);
			case 17:
			case 315:
				index = 0;
				return StringTableLoader.GetString(9014);
			case 38:
			case 345:
				index = 0;
				return StringTableLoader.GetString(18395);
			case 18:
			case 316:
				index = 1;
				return StringTableLoader.GetString(28560);
			case 19:
			case 317:
				index = 1;
				return StringTableLoader.GetString(9014);
			case 39:
			case 346:
				index = 1;
				return StringTableLoader.GetString(18395);
			case 20:
			case 318:
				index = 2;
				return StringTableLoader.GetString(28560);
			case 21:
			case 319:
				index = 2;
				return StringTableLoader.GetString(9014);
			case 40:
			case 347:
				index = 2;
				return StringTableLoader.GetString(18395);
			case 22:
			case 320:
				index = 3;
				return StringTableLoader.GetString(28560);
			case 23:
			case 321:
				index = 3;
				return StringTableLoader.GetString(9014);
			case 41:
			case 348:
				index = 3;
				return StringTableLoader.GetString(18395);
		}
		throw new NotImplementedException();
	}

	/// <summary>
	/// Same structure as BuildPhoneEnumClause, using GetEmailFieldOperator. The single-value case
	/// always appends string 34760 unless the text ends in '%', with no type exception.
	/// </summary>
	protected Clause BuildEmailEnumClause(Func<int, Object> getColumn, EmailEnumSchema schema)
	{
		int matchType1 = SecureRecordBase.DataColumn.ToInt32Value(getColumn(6), null);
		string data1 = SecureRecordBase.DataColumn.ToStringOrDefault(getColumn(7), null);
		string data2 = SecureRecordBase.DataColumn.ToStringOrDefault(getColumn(8), null);

		int entityType = SecureRecordBase.DataColumn.ToInt32Value(getColumn(2), null);

		if (string.Compare(data1, StringTableLoader.GetString(170802), true) == 0 && string.Compare(data2, StringTableLoader.GetString(170802), true) == 0)
		{
			IEmailEnumField val = schema.CreateObject<IEmailEnumField>();
			int index;
			string mailField = GetEmailFieldOperator(entityType, out index);
			((IMultiValue)val[index]).Property<StringValue>(mailField).Value = "";

			if (0 == matchType1) return new EmailEnumClause(StringTableLoader.GetString(18245), schema, val);
			else return new EmailEnumClause(StringTableLoader.GetString(18241), schema, val);
		}

		if(string.IsNullOrEmpty(data1) && string.IsNullOrEmpty(data2))
		{
			IEmailEnumField val = schema.CreateObject<IEmailEnumField>();
			int index1;
			string mailField1 = GetEmailFieldOperator(entityType, out index1);
			((IMultiValue)val[index1]).Property<StringValue>(mailField1).Value = StringTableLoader.GetString(34760);

			if (0 == matchType1) return new EmailEnumClause(StringTableLoader.GetString(18245), schema, val);
			else return new EmailEnumClause(StringTableLoader.GetString(18241), schema, val);
		}

		if (!String.IsNullOrEmpty(data1) && !string.IsNullOrEmpty(data2))
		{
			IEmailEnumField val1 = schema.CreateObject<IEmailEnumField>();
			IEmailEnumField val2 = schema.CreateObject<IEmailEnumField>();

			int index;
			string mailField = GetEmailFieldOperator(entityType, out index);
			((IMultiValue)val1[index]).Property<StringValue>(mailField).Value = data1;
			((IMultiValue)val2[index]).Property<StringValue>(mailField).Value = data2;

			if (0 == matchType1) return new EmailEnumClause(StringTableLoader.GetString(31543), schema, val1, val2);
			else return new EmailEnumClause(StringTableLoader.GetString(31550), schema, val1, val2);
		}

		//single value
		data1 = data1.Replace(StringTableLoader.GetString(61837), StringTableLoader.GetString(34760));

		if (data1.Length == 0)
			data1 = data2.Replace(StringTableLoader.GetString(61837), StringTableLoader.GetString(34760));

		// Unlike the phone builder, no field-type range skips this suffix.
		if (data1[data1.Length - 1] != '%')
			data1 = data1 + StringTableLoader.GetString(34760);

		IEmailEnumField val3 = schema.CreateObject<IEmailEnumField>();
		int index2;
		string mailField2 = GetEmailFieldOperator(entityType, out index2);
		((IMultiValue)val3[index2]).Property<StringValue>(mailField2).Value = data1;

		if (0 == matchType1)
			return new EmailEnumClause(StringTableLoader.GetString(17649), schema, val3);
		return new EmailEnumClause(StringTableLoader.GetString(11552), schema, val3);
	}

	/// <summary>
	/// Pairs each email type with a slot and sub-field. 42/349, 43/350 and 44/351 give slots 0, 1
	/// and 2 with sub-field 18395. 58850, 58852 and 58853 give slots 0, 1 and 2 with sub-field
	/// 11525. Any other type throws.
	/// </summary>
	protected string GetEmailFieldOperator(int entityType, out int index)
	{
		switch (entityType)
		{
			case 42:
			case 349:
				index = 0; return StringTableLoader.GetString(18395);
			case 43:
			case 350:
				index = 1; return StringTableLoader.GetString(18395);
			case 44:
			case 351:
				index = 2; return StringTableLoader.GetString(18395);
			case 58850:
				index = 0; return StringTableLoader.GetString(11525);
			case 58852:
				index = 1; return StringTableLoader.GetString(11525);
			case 58853:
				index = 2; return StringTableLoader.GetString(11525);
			default:
				throw new NotImplementedException();
		}
	}

	/// <summary>
	/// Builds a test on a security-access field, or no clause at all. Column 7 is resolved to an id
	/// through ResolveSecAccessId. Grouped results of this builder are later passed to the
	/// UidKeyClause form of Simplify.
	/// </summary>
	protected Clause BuildSecAccessClause(Func<int, Object> getColumn, SecAccessSchema schema)
	{
		int matchType1 = SecureRecordBase.DataColumn.ToInt32Value(getColumn(6), null);
		string data1 = SecureRecordBase.DataColumn.ToStringOrDefault(getColumn(7), null);
		string data2 = SecureRecordBase.DataColumn.ToStringOrDefault(getColumn(8), null);

		// The 170802 check uses SysString.Equal. A match assigns the key string 61837, the same
		// value ResolveSecAccessId returns for string 61839.
		if (ModelHelpers.SysString.Equal(StringTableLoader.GetString(170802), data1)
			&& ModelHelpers.SysString.Equal(StringTableLoader.GetString(170802), data2))
		{
			UidKey key = schema.Item.CreateObject<UidKey>();
			key.Assign(StringTableLoader.GetString(61837));

			if (0 == matchType1)
				return new UidKeyClause(StringTableLoader.GetString(18245), schema, key);
			else
				return new UidKeyClause(StringTableLoader.GetString(18241), schema, key);
		}

		// No value at all gives no clause: null is returned and ApplyRecordClause skips the row.
		if (String.IsNullOrEmpty(data1) && String.IsNullOrEmpty(data2))
			return null;

		// Only column 7 is resolved. A null or empty result, such as a name that LookupCodeByName
		// does not know, also yields no clause.
		String data = ResolveSecAccessId(data1);

		if ( String.IsNullOrEmpty( data))
			return null;

		UidKey uidKey = schema.Item.CreateObject<UidKey>();
		uidKey.Assign(data);

		// Resolved ids use operator 18253 or 18249, the same pair as BuildStringEnumClause.
		if (0 == matchType1)
			return new UidKeyClause(StringTableLoader.GetString(18253), schema, uidKey);
		else
			return new UidKeyClause(StringTableLoader.GetString(18249), schema, uidKey);

	}

	/// <summary>
	/// Turns column-7 text into an access id. String 169262 becomes 18064 and string 61839 becomes
	/// 61837. Other text is either a name to look up or already an id.
	/// </summary>
	protected string ResolveSecAccessId(string data)
	{
		if (StringTableLoader.GetString(169262).Equals(data)) return StringTableLoader.GetString(18064);

		bool isPublic = (StringTableLoader.GetString(61839).Equals(data));

		if (isPublic) return StringTableLoader.GetString(61837);

		// A value starting with string 29525 and ending with string 29527 is treated as a name:
		// leading '[' and trailing ']' characters are trimmed and the remainder is looked up.
		if ( ModelHelpers.SysString.StartWith( data, StringTableLoader.GetString(29525)))
		{
			if( ModelHelpers.SysString.EndWith( data, StringTableLoader.GetString(29527)))
			{
				return LookupCodeByName( data.TrimStart('[').TrimEnd(']'));
			}
		}

		// Any other text is returned unchanged and used directly as the id.
		return data;
	}

	/// <summary>
	/// Finds the id stored for a name. The first call loads the entire name-to-id table with the
	/// command text in string 169277, through the connection of a SqlRecordQuery.
	/// </summary>
	protected string LookupCodeByName( string userName)
	{
		Dictionary<string,string> dic = CodeLookup;
		if( dic == null)
		{
			// The dictionary is assigned before loading, so later calls skip the query and reuse
			// what was loaded for the builder's lifetime; changes in the database are not seen.
			CodeLookup = new Dictionary<string, string>(512);
			using (SqlRecordQuery ap = new SqlRecordQuery(Context))
			{
				using (System.Data.SqlClient.SqlCommand cmd = ap.Connection.CreateCommand())
				{
					cmd.CommandText = StringTableLoader.GetString(169277);
					using(System.Data.SqlClient.SqlDataReader reader = cmd.ExecuteReader())
					{
						if( reader.HasRows)
						{
							while(reader.Read())
							{
								// Column 1 is the name key and column 0 the id. Dictionary.Add
								// throws ArgumentException on a repeated name, and the default
								// comparer makes lookups case-sensitive.
								CodeLookup.Add( reader.GetString(1), reader.GetString(0));
							}
						}
					}
				}
			}
		}

		String id;
		// An unknown name gives null, which BuildSecAccessClause turns into no clause.
		return CodeLookup.TryGetValue( userName, out id) ? id : null;
	}

	/// <summary>
	/// Builds a test on a UidKey field with operator 18245 or 18241. Both raw columns equal to
	/// 170802 give an unset key. String 169262 in column 7 maps to string 18064, and any other text
	/// is used as the key.
	/// </summary>
	protected Clause BuildUidKeyClause(Func<int, Object> getColumn, UidKeySchema schema)
	{
		Int32 matchType1 = SecureRecordBase.DataColumn.ToInt32Value(getColumn(6), null);

		bool is1 = (StringTableLoader.GetString(170802).Equals(getColumn(7)));
		bool is2 = (StringTableLoader.GetString(170802).Equals(getColumn(8)));

		if (is1 && is2)
		{
			UidKey key = schema.CreateObject<UidKey>();

			if (0 == matchType1)
				return new UidKeyClause(StringTableLoader.GetString(18245), schema, key);
			return new UidKeyClause(StringTableLoader.GetString(18241), schema, key);
		}
		else
		{
			UidKey key = schema.CreateObject<UidKey>();

			if (StringTableLoader.GetString(169262).Equals(getColumn(7)))
				key.Assign(StringTableLoader.GetString(18064));
			else
				key.Assign(SecureRecordBase.DataColumn.ToStringOrDefault(getColumn(7), null));

			if (0 == matchType1)
				return new UidKeyClause(StringTableLoader.GetString(18245), schema, key);
			return new UidKeyClause(StringTableLoader.GetString(18241), schema, key);
		}
	}

	/// <summary>
	/// Accepts only matchType1 0 with a value in column 7 and nothing in column 8. The phrase is
	/// string 169054 followed by that value. Every other combination throws MxException with string
	/// 169062.
	/// </summary>
	protected Clause BuildPhraseClause(Func<int, Object> getColumn, StringSchema schema)
	{
		Int32 matchType1 = SecureRecordBase.DataColumn.ToInt32Value(getColumn(6), null);

		if (0 == matchType1)
		{
			String data1 = SecureRecordBase.DataColumn.ToStringOrDefault(getColumn(7), null);
			String data2 = SecureRecordBase.DataColumn.ToStringOrDefault(getColumn(8), null);

			if (!string.IsNullOrEmpty(data1) && string.IsNullOrEmpty(data2))
				return new PhraseClause(StringTableLoader.GetString(169054) + data1);
		}

		throw new MxException(StringTableLoader.GetString(169062));
	}

	/// <summary>
	/// Builds a test on a reason field using long values. Display text in columns 7 and 8 is
	/// converted by the schema's DisplayValue2Value.
	/// </summary>
	protected Clause BuildReasonClause(Func<int, Object> getColumn, OpportunitySchema.ReasonSchema schema)
	{
		Int32 matchType1 = SecureRecordBase.DataColumn.ToInt32Value(getColumn(6), null);
		String data1 = SecureRecordBase.DataColumn.ToStringOrDefault(getColumn(7), null);
		String data2 = SecureRecordBase.DataColumn.ToStringOrDefault(getColumn(8), null);

		if (string.Compare(data1, StringTableLoader.GetString(170802), true) == 0 && string.Compare(data2, StringTableLoader.GetString(170802), true) == 0)
		{
			// Both columns equal to 170802, ignoring case: with matchType1 0 the field must be
			// unset or 0, the two tests joined under 39376; otherwise a single test with operator
			// 31430 against 0.
			if (0 == matchType1) return new LogicalClause(StringTableLoader.GetString(39376), new Clause[2]{
				new LongClause(StringTableLoader.GetString(18245), schema, schema.CreateObject<LongValue>()),
				new LongClause(StringTableLoader.GetString(18245), schema, schema.CreateObject<LongValue>(val=>val.Value=0L))
				});
			else return new LongClause(StringTableLoader.GetString(31430), schema, schema.CreateObject<LongValue>(val=>val.Value=0L));
		}

		if (!string.IsNullOrEmpty(data1) && !string.IsNullOrEmpty(data2))
		{
			LongValue value1 = schema.CreateObject<LongValue>();
			// Two values form a 31543 or 31550 range over their converted values. A single value
			// uses column 7 only.
			value1.Value = schema.DisplayValue2Value(data1);

			LongValue value2 = schema.CreateObject<LongValue>();
			value2.Value = schema.DisplayValue2Value(data2);

			if (0 == matchType1)
				return new LongClause(StringTableLoader.GetString(31543), schema, value1, value2);
			else
				return new LongClause(StringTableLoader.GetString(31550), schema, value1, value2);
		}

		LongValue value = schema.CreateObject<LongValue>();
		value.Value = schema.DisplayValue2Value(data1);

		if (0 == matchType1)
			return new LongClause(StringTableLoader.GetString(18245), schema, value);
		else
			return new LongClause(StringTableLoader.GetString(18241), schema, value);
	}
	#endregion

	/// <summary>
	/// Final step, to be called once after every row of the catalog has gone through
	/// ApplyRecordClause. It stores, in property 26259, a 39371 join of the catalog's own clause
	/// and the row clauses. The row clauses are joined with the bit-1 operator. Members of a group
	/// never closed by a kind-5 row are left out.
	/// </summary>
	protected void ApplyCatalogFilter(ISearchCatalogObject catalogObject)
	{
		// Property 26176 is read twice: bit 1 gives the operator that joins the row clauses, and
		// the whole value goes to BuildCatalogClause along with property 31988.
		string logicalOperator = this.GetLogicalOperator(((IMultiValue)catalogObject).Property<IntegerField>(StringTableLoader.GetString(26176)).Value);

		Clause mainClause = this.BuildCatalogClause(((IMultiValue)catalogObject).Property<IntegerField>(StringTableLoader.GetString(26176)).Value,
			((IMultiValue)catalogObject).Property<RefIntegerField>(StringTableLoader.GetString(31988)).Value);

		// Exists rows are joined with the same operator and simplified. They are then wrapped in
		// one ExistsClause linking field 16485 of the catalog's object schema to field 16533 of
		// the multi-value schema whose ValrariaType equals 31843.
		if (this.existClauses.Count() > 0)
		{
			Clause existClause = LogicalClause.Simplify(new LogicalClause(logicalOperator, this.existClauses));
			MxObjectSchema objectSchema = this.GetCatalogSchema(catalogObject.Key.Type);
			MxMultiValueSchema multiValueSchema = ModelHelpers.GetSchema<MxMultiValueSchema>(Context,
				field => ModelHelpers.SysString.Equal(field.ValrariaType, StringTableLoader.GetString(31843)));

			// The ExistsClause is appended to Clauses itself, so calling this method a second time
			// would add another one. The catalog key's type must be one GetCatalogSchema supports.
			this.Clauses.Add(new ExistsClause(StringTableLoader.GetString(18262), objectSchema[StringTableLoader.GetString(16485)],
				StringTableLoader.GetString(31843), multiValueSchema[StringTableLoader.GetString(16533)], existClause));
		}

		((IMultiValue)catalogObject).Property<ClauseField>(StringTableLoader.GetString(26259)).Value = LogicalClause.Simplify(
			new LogicalClause(StringTableLoader.GetString(39371), new Clause[] { mainClause, new LogicalClause(logicalOperator, this.Clauses) }));
	}
	#endregion
}
