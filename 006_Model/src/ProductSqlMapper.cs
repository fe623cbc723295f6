/*
 * Maps product fields onto columns of a product table for SQL generation. ResolveFieldType picks a
 * column binding for each field schema. ResolveColumnName and FormatValue turn field codes into
 * column names, and CreateField gives each column its SQL type and size. OnBeforeBuild registers
 * the fields to read. AppendFieldClause and AppendPhraseClause write WHERE text, and phrase
 * searches become an IN test on the product code column.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using Valraria.Model;
using Valraria.Model.Query;
using Valraria.Model.Security;
using FID = Valraria.Model.FieldCode;

internal class ProductSqlMapper : SqlClauseBuilder
{
	#region implement ResolveFieldType
	/// <summary>
	/// Specific field codes are tested before the MutableSchema type check, and anything else goes
	/// to the base builder. A null binding from any branch ends in NotImplementedException naming
	/// the field code.
	/// </summary>
	internal override SecureRecordBase.ColumnBinding ResolveFieldType(MxFieldSchema fieldSchema, IScope owner)
	{
		SecureRecordBase.ColumnBinding binding;

		if (fieldSchema.Code.Equals(FID.HybridEntity))
			binding = CreateHybridFieldAccessor<ProductKey>(this, fieldSchema as KeySchema, FieldCode.ProductCode, FieldCode.ProductDesc, FieldCode.hybridVendor);
		else if (fieldSchema.Code.Equals(FID.HybridProductSetup))
			binding = this.CreateKeyValue(fieldSchema as KeySchema);
		else if (fieldSchema.Code.Equals(FieldCode.HybridProductPreferences))
			binding = ProductDefinitionAccess.BuildProductSetupSection(this, fieldSchema as ProductSetupSchema, owner);
		else if (fieldSchema is MutableSchema)
			binding = this.CreateMutableValue(fieldSchema as MutableSchema);
		else
			binding = base.ResolveFieldType(fieldSchema, owner);

		if (binding == null)
			throw new NotImplementedException(string.Format("unknown field {0}", fieldSchema.Code));

		return binding;
	}

	private SecureRecordBase.ColumnBinding CreateMutableValue(MutableSchema fs)
	{
		// Binds the field's own ID together with the taxability, price and inactive codes, the
		// same three codes that WriteMutableItem writes.
		return CreateAliasedKey(fs.Code.ID, FieldCode.HybridTaxability, FieldCode.hybridPrice, FieldCode.Inactive);
	}


	public HybridFieldAccessor<ProductSetupKey> CreateKeyValue(KeySchema fs)
	{
		return null;
	}
	#endregion

	public ProductSqlMapper(IAccessContext accessContext, SqlCommand command, string mainTableName = "PC_Product_Tbl") : base(accessContext, command, mainTableName, IE_PRODUCT.KEY)
	{
	}

	#region implement ResolveColumnName
	protected override string ResolveColumnName(string FID)
	{
		// The code is lowercased before the switch, so a case label matches only when its
		// FieldCode constant is itself lowercase. Several codes share a column; e.g. ProductCode
		// and hybridProductCode both give IE_PRODUCT.COLUMN. An unlisted code returns null.
		FID = ModelHelpers.ToSysLower(FID);
		switch (FID)
		{
			case FieldCode.ProductCode: return IE_PRODUCT.COLUMN;
			case FieldCode.hybridProductCode: return IE_PRODUCT.COLUMN;
			case FieldCode.ProductDesc: return IE_PRODUCT.NAME;
			case FieldCode.hybridProductDesc: return IE_PRODUCT.NAME;
			case FieldCode.hybridVendor: return IE_PRODUCT.VENDOR;
			case FieldCode.hybridProductVendor: return IE_PRODUCT.VENDOR;
			case FieldCode.hybridUOfM: return IE_PRODUCT.PACK;
			case FieldCode.HybridTaxability: return IE_PRODUCT.TAXABILITY;
			case FieldCode.hybridPrice: return IE_PRODUCT.LIST;
			case FieldCode.Inactive: return IE_PRODUCT.INACTIVE;
			case FieldCode.hybridNotes: return IE_PRODUCT.NOTES;
			case FieldCode.SECSTR_DEF_ACCESS: return IE_PRODUCT.ACCESS;
			case FieldCode.SECSTR_DEF_READ: return IE_PRODUCT.READ;
			case FieldCode.SECSTR_DEF_WRITE: return IE_PRODUCT.WRITE;
			case FieldCode.ActualPrice: return IE_PRODUCT.ACTUAL;
			case FieldCode.Cost: return IE_PRODUCT.COST;
			case FieldCode.KnowledgebaseLinks: return IE_PRODUCT.LINKS;
		}

		return null;
	}

	/// <summary>
	/// Five codes map straight to columns that ResolveColumnName reaches through other codes; e.g.
	/// ChangedOn gives IE_PRODUCT.ACTUAL, the column of ActualPrice. All other codes resolve by the
	/// field's ID.
	/// </summary>
	protected override string FormatValue(MxFieldSchema fieldSchema)
	{
		if (fieldSchema.Code.Equals(FieldCode.HybridSecurity))
			return IE_PRODUCT.READ;
		if (fieldSchema.Code.Equals(FieldCode.SECSTR_WRITE))
			return IE_PRODUCT.WRITE;
		if (fieldSchema.Code.Equals(FieldCode.ChangedOn))
			return IE_PRODUCT.ACTUAL;
		if (fieldSchema.Code.Equals(FieldCode.Price))
			return IE_PRODUCT.COST;
		if (fieldSchema.Code.Equals(FieldCode.CreationDate))
			return IE_PRODUCT.LINKS;
		return this.ResolveColumnName(fieldSchema.Code.ID);
	}
	#endregion

	public override void OnBeforeBuild(bool all = false)
	{
		// Code, description and vendor are always required. The remaining columns are registered
		// only when all is true.
		RequireField(FieldCode.ProductCode);
		RequireField(FieldCode.ProductDesc);
		RequireField(FieldCode.hybridVendor);
		if (!all)
			return;

		RequireField(FieldCode.hybridUOfM);
		RequireField(FieldCode.HybridTaxability);
		RequireField(FieldCode.hybridPrice);
		RequireField(FieldCode.Inactive);
		RequireField(FieldCode.hybridNotes);
		RequireField(FieldCode.SECSTR_DEF_ACCESS);
		RequireField(FieldCode.SECSTR_DEF_READ);
		RequireField(FieldCode.SECSTR_DEF_WRITE);
		RequireField(FieldCode.ActualPrice);
		RequireField(FieldCode.Cost);
		RequireField(FieldCode.KnowledgebaseLinks);
	}

	protected override SecureRecordBase.DataColumn CreateField(string columnSource, int columnID)
	{
		// Int, SmallInt and DateTime columns pass -1 as the size, while VarChar columns pass a
		// length, e.g. 24 for LIST and NAME and 2047 for NOTES. Only NOTES and READ pass true for
		// the flag.
		switch (columnSource)
		{
			case IE_PRODUCT.COLUMN: return new SecureRecordBase.DataColumn(ClauseContext, columnSource, columnID, SqlDbType.Int, false, -1);
			case IE_PRODUCT.INACTIVE: return new SecureRecordBase.DataColumn(ClauseContext, columnSource, columnID, SqlDbType.Int, false, -1);
			case IE_PRODUCT.TAXABILITY: return new SecureRecordBase.DataColumn(ClauseContext, columnSource, columnID, SqlDbType.SmallInt, false, -1);
			case IE_PRODUCT.LIST: return new SecureRecordBase.DataColumn(ClauseContext, columnSource, columnID, SqlDbType.VarChar, false, 24);
			case IE_PRODUCT.ACTUAL: return new SecureRecordBase.DataColumn(ClauseContext, columnSource, columnID, SqlDbType.DateTime, false, -1);
			case IE_PRODUCT.COST: return new SecureRecordBase.DataColumn(ClauseContext, columnSource, columnID, SqlDbType.VarChar, false, 12);
			case IE_PRODUCT.NAME: return new SecureRecordBase.DataColumn(ClauseContext, columnSource, columnID, SqlDbType.VarChar, false, 24);
			case IE_PRODUCT.VENDOR: return new SecureRecordBase.DataColumn(ClauseContext, columnSource, columnID, SqlDbType.Int, false, -1);
			case IE_PRODUCT.PACK: return new SecureRecordBase.DataColumn(ClauseContext, columnSource, columnID, SqlDbType.Int, false, -1);
			case IE_PRODUCT.NOTES: return new SecureRecordBase.DataColumn(ClauseContext, columnSource, columnID, SqlDbType.VarChar, true, 2047);
			case IE_PRODUCT.LINKS: return new SecureRecordBase.DataColumn(ClauseContext, columnSource, columnID, SqlDbType.DateTime, false, -1);
			case IE_PRODUCT.ACCESS: return new SecureRecordBase.DataColumn(ClauseContext, columnSource, columnID, SqlDbType.Int, false, -1);
			case IE_PRODUCT.READ: return new SecureRecordBase.DataColumn(ClauseContext, columnSource, columnID, SqlDbType.VarChar, true, 128);
			case IE_PRODUCT.WRITE: return new SecureRecordBase.DataColumn(ClauseContext, columnSource, columnID, SqlDbType.VarChar, false, 12);
		}
		// A column without a case here throws, so a column added to ResolveColumnName needs a
		// matching case.
		throw new NotImplementedException(string.Format("unknown column {0}", columnSource));
	}

	protected override void AppendFieldClause(StringBuilder expr, FieldClause clause)
	{
		// Hybrid entity and corporate preference clauses are written here and return early, so the
		// base builder does not append them a second time.
		if (FID.Equals(FieldCode.HybridEntity, clause.Code.ID))
		{
			this.AppendHybridEntityKeyClause(expr, clause as MxHybridEntityKeyClause);
			return;
		}

		if (FID.Equals(FieldCode.CorporatePreferences, clause.Code.ID))
		{
			expr.Append(this.BuildOperatorSql(clause as MutableClause));
			return;
		}

		base.AppendFieldClause(expr, clause);
	}

	internal override string WriteMutableItem(IMutable mutable, bool dirty)
	{
		return this.BuildEntityKeyCondition(this.ResolveEntityKey(mutable), FieldCode.HybridTaxability, FieldCode.hybridPrice, FieldCode.Inactive, dirty);
	}

	public override void AppendPhraseClause(StringBuilder tsql, PhraseClause phrase)
	{
		tsql.Append(this.BuildPhraseText(phrase));
	}

	public string BuildPhraseText(PhraseClause phrase)
	{
		// The builder processes the phrase, and GetHandlerKey yields the key list. A list x
		// becomes "(name IN (x))", where name is the product code column from FindOrAddField.
		var stwc = new PhraseTextBuilder(this);
		stwc.ProcessClause(phrase);
		string clause = stwc.GetHandlerKey();

		// An empty phrase result becomes a condition that is always false, so the phrase matches
		// no rows.
		if (String.IsNullOrEmpty(clause))
			return "(1=0)";

		return string.Format("({0} IN ({1}))", FindOrAddField(FieldCode.ProductCode).Name, clause);
	}

	internal class PhraseTextBuilder : PhraseQueryBuilder<ProductSqlMapper>
	{
		public PhraseTextBuilder(ProductSqlMapper access)
			: base(access, IE_PRODUCT.COLUMN)
		{ }

		protected override void AppendSqlWhere(PhraseClause.Term term)
		{
			// Each term becomes a PATINDEX test for the value anywhere in k.Desc, with % on both
			// sides. Single quotes are doubled so the value stays inside the T-SQL literal, e.g.
			// it's becomes it''s. A null value gives the pattern '%%'.
			AddTermFilter(term, value => string.Format(" PATINDEX ('%{0}%', k.Desc)>0", (value ?? string.Empty).Replace("'", "''")));
		}
	}
}
