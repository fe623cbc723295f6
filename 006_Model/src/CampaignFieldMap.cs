/*
 * Maps campaign fields to SQL columns for a SqlClauseBuilder, with a table name taken from the
 * string table and a default alias. CreateField fixes the SQL type of ten known columns, while
 * ResolveColumnName and FormatValue turn field names and schema codes into those same ten columns.
 * OnBeforeBuild registers the columns with the builder. Key fields get their own handling:
 * BuildColumnSpecs, BuildSortExpression and ResolveFieldType expand one key kind into a two-column
 * range and another into one column, and AppendEntityKeyClause routes key filters to matching
 * clause writers. Codes that no override matches go to the base builder, except in CreateField,
 * which throws.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using ReadOption = Valraria.Model.Access.ReadOption;

internal class CampaignFieldMap : SqlClauseBuilder
{
	public CampaignFieldMap(IAccessContext context, SqlCommand command, string alias = "C")
		: base(context, command, StringTableLoader.GetString(42646), alias)
	{
	}

	/// <summary>
	/// Returns a column spec with a fixed SqlDbType for each of ten names: three Int with the flag
	/// false, three Int with it true, two VarChar of length 24, and one DateTime with each flag
	/// value. Length -1 is passed for every non-string type. Any other name throws
	/// NotImplementedException; ResolveColumnName and OnBeforeBuild only produce names from this
	/// set.
	/// </summary>
	protected override SecureRecordBase.DataColumn CreateField(string name, int ordinal)
	{
		if (name == StringTableLoader.GetString(33363)
			|| name == StringTableLoader.GetString(42675)
			|| name == StringTableLoader.GetString(42666))
		{
			return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.Int, false, -1);
		}
		if (name == StringTableLoader.GetString(42583)
			|| name == StringTableLoader.GetString(42565)
			|| name == StringTableLoader.GetString(42575))
		{
			return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.Int, true, -1);
		}
		if (name == StringTableLoader.GetString(42591)
			|| name == StringTableLoader.GetString(42639))
		{
			return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.VarChar, false, 24);
		}
		if (name == StringTableLoader.GetString(16539))
		{
			return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.DateTime, false, -1);
		}
		if (name == StringTableLoader.GetString(16557))
		{
			return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.DateTime, true, -1);
		}
		throw new NotImplementedException(string.Format(StringTableLoader.GetString(43183), name));
	}

	/// <summary>
	/// Ignores schema and chooses the column by name alone.
	/// </summary>
	protected override SecureRecordBase.DataColumn CreateField(MxFieldSchema schema, string name, int ordinal)
	{
		return CreateField(name, ordinal);
	}

	protected override string ResolveColumnName(string name)
	{
		// Matching is done on the ToSysLower form, so input casing does not matter. Ten inputs map
		// to the ten columns CreateField knows, and any other input returns null.
		string lower = ModelHelpers.ToSysLower(name);
		if (lower == StringTableLoader.GetString(42714))
			return StringTableLoader.GetString(42591);
		if (lower == StringTableLoader.GetString(42723))
			return StringTableLoader.GetString(42675);
		if (lower == StringTableLoader.GetString(42741))
			return StringTableLoader.GetString(42639);
		if (lower == StringTableLoader.GetString(49820))
			return StringTableLoader.GetString(16539);
		if (lower == StringTableLoader.GetString(42500))
			return StringTableLoader.GetString(42575);
		if (lower == StringTableLoader.GetString(42508))
			return StringTableLoader.GetString(42583);
		if (lower == StringTableLoader.GetString(42592))
			return StringTableLoader.GetString(16557);
		if (lower == StringTableLoader.GetString(46830))
			return StringTableLoader.GetString(33363);
		if (lower == StringTableLoader.GetString(42601))
			return StringTableLoader.GetString(42565);
		if (lower == StringTableLoader.GetString(42611))
			return StringTableLoader.GetString(42666);
		return null;
	}

	protected override string FormatValue(MxFieldSchema schema)
	{
		// Five codes map straight to columns; any other code's ID goes through ResolveColumnName,
		// so an unknown ID yields null.
		if (schema.Code.Equals((object)StringTableLoader.GetString(16533)))
		{
			return StringTableLoader.GetString(33363);
		}
		if (schema.Code.Equals((object)StringTableLoader.GetString(16566)))
		{
			return StringTableLoader.GetString(42565);
		}
		if (schema.Code.Equals((object)StringTableLoader.GetString(16573)))
		{
			return StringTableLoader.GetString(42666);
		}
		if (schema.Code.Equals((object)StringTableLoader.GetString(16571)))
		{
			return StringTableLoader.GetString(42575);
		}
		if (schema.Code.Equals((object)StringTableLoader.GetString(16448)))
		{
			return StringTableLoader.GetString(42583);
		}
		return ResolveColumnName(schema.Code.ID);
	}

	public override void OnBeforeBuild(bool all = false)
	{
		// This column is required on every build; passing all adds the other nine, which together
		// cover all ten columns CreateField accepts.
		RequireField(StringTableLoader.GetString(33363));
		if (!all)
		{
			return;
		}
		RequireField(StringTableLoader.GetString(42639));
		RequireField(StringTableLoader.GetString(42591));
		RequireField(StringTableLoader.GetString(42675));
		RequireField(StringTableLoader.GetString(16539));
		RequireField(StringTableLoader.GetString(16557));
		RequireField(StringTableLoader.GetString(42565));
		RequireField(StringTableLoader.GetString(42666));
		RequireField(StringTableLoader.GetString(42575));
		RequireField(StringTableLoader.GetString(42583));
	}

	public override List<SecureRecordBase.DataColumn> BuildColumnSpecs(MxFieldSchema schema)
	{
		// This key kind expands to three specs: two table columns plus a tableless SmallInt column
		// labelled from EntityType.AddressBook.
		if (schema.Code.Any(StringTableLoader.GetString(16879)))
		{
			return new List<SecureRecordBase.DataColumn>(3){FindOrAddField(StringTableLoader.GetString(42591)),
				FindOrAddField(StringTableLoader.GetString(42675)),
				new SecureRecordBase.TablelessDataColumn(EntityType.AddressBook.ToString(StringTableLoader.GetString(24716)), StringTableLoader.GetString(34304), -1, SqlDbType.SmallInt, false, -1) };
		}
		// This kind yields one table column plus two tableless columns, an Int and a SmallInt
		// labelled from EntityType.Campaign.
		if (schema.Code.Any(StringTableLoader.GetString(46708)))
		{
			return new List<SecureRecordBase.DataColumn>(3){FindOrAddField(StringTableLoader.GetString(42639)),
				new SecureRecordBase.TablelessDataColumn(StringTableLoader.GetString(30055), StringTableLoader.GetString(42516), -1, SqlDbType.Int, false, -1),
				new SecureRecordBase.TablelessDataColumn(EntityType.Campaign.ToString(StringTableLoader.GetString(24716)), StringTableLoader.GetString(34304), -1, SqlDbType.SmallInt, false, -1) };
		}
		return base.BuildColumnSpecs(schema);
	}

	public override void AppendEntityKeyClause(StringBuilder sb, MxEntityKeyClause clause)
	{
		// Dispatches on clause.Code.FID: one code uses the two-column entity writer, another uses
		// the single-column id writer, and every other code goes to the base.
		if (FieldCode.Equals(clause.Code.FID, StringTableLoader.GetString(42796)))
		{
			AppendEntityClause(sb, clause);
			return;
		}
		if (FieldCode.Equals(clause.Code.FID, StringTableLoader.GetString(42692)))
		{
			AppendIdClause(sb, clause);
			return;
		}
		base.AppendEntityKeyClause(sb, clause);
	}

	public void AppendEntityClause(StringBuilder sb, MxEntityKeyClause clause)
	{
		// Passes the same two names that CreateAbEntryKeyField binds, so key filters and key reads
		// use one column pair.
		new SqlClauseBuilder.EntityKeyClauseWriter(this, StringTableLoader.GetString(42714), StringTableLoader.GetString(42723)).AppendClause(sb, clause);
	}

	public void AppendIdClause(StringBuilder sb, MxEntityKeyClause clause)
	{
		// An empty second name gives a one-column clause, matching the single column bound in
		// CreateCampaignKeyField.
		new SqlClauseBuilder.EntityKeyClauseWriter(this, StringTableLoader.GetString(42741), string.Empty).AppendClause(sb, clause);
	}

	internal override string BuildSortExpression(MxFieldSchema schema, ReadOption.FieldSortOrder order)
	{
		// For the range key, both columns sort in order.Direction and are joined by a separator
		// from the string table. A second code sorts by one column only.
		if (schema.Code.Any(StringTableLoader.GetString(16879)))
		{
			return FormatOrderTerm(FindOrAddField(StringTableLoader.GetString(42591)), order.Direction)
				+ StringTableLoader.GetString(30457)
				+ FormatOrderTerm(FindOrAddField(StringTableLoader.GetString(42675)), order.Direction);
		}
		if (schema.Code.Any(StringTableLoader.GetString(52191)))
		{
			return FormatOrderTerm(FindOrAddField(StringTableLoader.GetString(42639)), order.Direction);
		}
		return base.BuildSortExpression(schema, order);
	}

	internal override SecureRecordBase.ColumnBinding ResolveFieldType(MxFieldSchema schema, IScope scope)
	{
		// Both branches cast schema to KeySchema, so a schema of another type throws
		// InvalidCastException.
		if (schema.Code.Equals((object)StringTableLoader.GetString(16879)))
		{
			return CreateAbEntryKeyField((KeySchema)schema);
		}
		if (schema.Code.Any(StringTableLoader.GetString(46708)))
		{
			return CreateCampaignKeyField((KeySchema)schema);
		}
		return base.ResolveFieldType(schema, scope);
	}

	internal SecureRecordBase.ColumnBinding CreateAbEntryKeyField(KeySchema schema)
	{
		// Binds an AbEntryKey range across two columns, in the order they are passed.
		return this.CreateEntityKeyRange<AbEntryKey>(schema, GetOrAddField(StringTableLoader.GetString(42714), true), GetOrAddField(StringTableLoader.GetString(42723), true));
	}

	internal SecureRecordBase.ColumnBinding CreateCampaignKeyField(KeySchema schema)
	{
		// Binds a CampaignKey to a single column.
		return this.CreateEntityKey<CampaignKey>(schema, GetOrAddField(StringTableLoader.GetString(42741), true));
	}
}
