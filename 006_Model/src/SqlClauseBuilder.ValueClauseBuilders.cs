/*
 * Nested builders each turn one kind of query value into a SQL predicate text for a single column.
 * Each one derives from ClauseBase or UdfValueClauseBuilder and supplies GetKeyValue to choose the
 * object passed on as the parameter value. Where a column needs special handling, a builder also
 * overrides the text produced for empty values, comparisons or ranges. Operators are matched
 * against strings from StringTableLoader, and the chosen template is formatted with ColumnName
 * and, where a value is involved, a parameter name from SqlValueFormatter.AddTypedParameter.
 */
using System.Collections.Generic;
using System.Data;
using Valraria.Model;
using Valraria.Model.Query;

internal abstract partial class SqlClauseBuilder : SecureRecordBase
{
	/// <summary>
	/// Explicit numeric values keep each state's integer fixed even if the members are reordered.
	/// </summary>
	public enum BuildState
	{
		NormalMode = 0,
		Searching = 1,
		GroupBy = 2,
	}

	internal class Int32KeyClauseBuilder : ClauseBase<MxInt32KeyClause, MxInt32KeyBase>
	{
		public Int32KeyClauseBuilder(SqlClauseBuilder builder, KeySchema schema) : base(builder, schema)
		{ }

		protected override object GetKeyValue(MxInt32KeyBase value)
		{
			// The parameter value is the key's Id, not the key object itself.
			return value.Id;
		}

		protected override string GetEmptyClause(string op, MxInt32KeyClause clause)
		{
			string syntax = null;
			// Two operator strings share one template and two others share a second template. Any
			// other operator sets LastErrorCode and returns null, so callers get null text
			// together with the error code.
			if (op == StringTableLoader.GetString(18245) || op == StringTableLoader.GetString(18253))
			{
				syntax = string.Format(StringTableLoader.GetString(141872), ColumnName);
			}
			else if (op == StringTableLoader.GetString(18241) || op == StringTableLoader.GetString(18249))
			{
				syntax = string.Format(StringTableLoader.GetString(141769), ColumnName);
			}
			else
			{
				LastErrorCode = ErrorCode.QueryInvalidSyntax;
			}
			return syntax;
		}
	}

	internal class BooleanClauseBuilder : UdfValueClauseBuilder<BooleanClause, IBooleanValue>
	{
		public BooleanClauseBuilder(SqlClauseBuilder builder, BooleanSchema schema) : base(builder, schema)
		{
			// This alias is the third argument to AddTypedParameter in
			// BuildBooleanParameterClause.
			TableAlias = StringTableLoader.GetString(51047);
		}

		protected override object GetKeyValue(IBooleanValue value)
		{
			return value.Value;
		}

		protected override string BuildComparison(string op, IBooleanValue value, BooleanClause clause)
		{
			string syntax;
			// Only these two operator strings get boolean handling. Every other operator falls
			// back to the base comparison.
			if (op == StringTableLoader.GetString(18245))
				syntax = BuildBooleanClause(value);
			else if (op == StringTableLoader.GetString(18241))
				syntax = BuildNegatedBooleanClause(value);
			else
				syntax = base.BuildComparison(op, value, clause);
			return syntax;
		}

		private string BuildBooleanClause(IBooleanValue value)
		{
			// With TypeId 0 a parameter template is used. Otherwise the column is matched against
			// the schema's true/false code ids.
			if (TypeId == 0)
				return BuildBooleanParameterClause(value.Value);

			List<string> arguments = new List<string>(2);
			// The parameter holds the CodeId of the schema entry that matches the value, so true
			// sends True.CodeId as a VarChar parameter.
			arguments.Add(string.Format(StringTableLoader.GetString(93424), ColumnName,
				SqlValueFormatter.AddTypedParameter(SqlDbType.VarChar, value.Value ? value.Schema.True.CodeId : value.Schema.False.CodeId, null)));

			// For a non-nullable schema, a second column-only template is added when the matching
			// entry is marked Default. JoinNonEmpty then joins the pieces with the separator
			// string. Example: Value false with False.Default true gives two arguments; with
			// False.Default false it gives one.
			if (!value.Schema.Nullable)
			{
				if (value.Value)
				{
					if (value.Schema.True.Default)
						arguments.Add(string.Format(StringTableLoader.GetString(145088), ColumnName));
				}
				else
				{
					if (value.Schema.False.Default)
						arguments.Add(string.Format(StringTableLoader.GetString(145088), ColumnName));
				}
			}
			return JoinNonEmpty(StringTableLoader.GetString(32897), arguments);
		}

		private string BuildNegatedBooleanClause(IBooleanValue value)
		{
			if (TypeId == 0)
				return BuildBooleanParameterClause(!value.Value);

			List<string> arguments = new List<string>(2);
			arguments.Add(string.Format(StringTableLoader.GetString(145385), ColumnName,
				SqlValueFormatter.AddTypedParameter(SqlDbType.VarChar, value.Value ? value.Schema.True.CodeId : value.Schema.False.CodeId, null)));

			// The extra template is added when the matching entry is not Default, the reverse of
			// BuildBooleanClause. Here it does not depend on Nullable.
			if (value.Value)
			{
				if (!value.Schema.True.Default)
					arguments.Add(string.Format(StringTableLoader.GetString(145088), ColumnName));
			}
			else
			{
				if (!value.Schema.False.Default)
					arguments.Add(string.Format(StringTableLoader.GetString(145088), ColumnName));
			}
			return JoinNonEmpty(StringTableLoader.GetString(32897), arguments);
		}

		private string BuildBooleanParameterClause(bool value)
		{
			string syntax;
			// The parameter value is always 0 with ColumnDbType, so only the template chosen here
			// tells true from false.
			if (value)
			{
				syntax = string.Format(StringTableLoader.GetString(188170), ColumnName, SqlValueFormatter.AddTypedParameter(ColumnDbType, 0, TableAlias));
			}
			else
			{
				syntax = string.Format(StringTableLoader.GetString(87471), ColumnName, SqlValueFormatter.AddTypedParameter(ColumnDbType, 0, TableAlias));
			}
			return syntax;
		}
	}

	public class IntegerClauseBuilder : ClauseBase<IntegerClause, IIntegerValue>
	{
		public IntegerClauseBuilder(SqlClauseBuilder builder, IntegerSchema schema) : base(builder, schema)
		{
			// Both constructors set the same alias string.
			TableAlias = StringTableLoader.GetString(36342);
		}

		public IntegerClauseBuilder(SqlClauseBuilder builder, SecureRecordBase.DataColumn column) : base(builder, column)
		{
			TableAlias = StringTableLoader.GetString(36342);
		}

		protected override object GetKeyValue(IIntegerValue value)
		{
			return value.Value;
		}
	}

	internal class StringClauseBuilder : UdfValueClauseBuilder<StringClause, IStringValue>
	{
		private MxFieldSchema columnSchema;

		public MxFieldSchema Schema
		{
			get { return columnSchema; }
			protected set { columnSchema = value; }
		}

		public StringClauseBuilder(SqlClauseBuilder builder, MxFieldSchema schema) : base(builder, schema)
		{
			TableAlias = StringTableLoader.GetString(23433);
			Schema = schema;
		}

		/// <summary>
		/// This constructor leaves Schema null, so HasValue accepts any value that passes
		/// ModelHelpers.HasValue. A null column leaves ColumnName, ColumnDbType and ColumnNullable
		/// unset.
		/// </summary>
		public StringClauseBuilder(SqlClauseBuilder builder, SecureRecordBase.DataColumn column) : base(builder)
		{
			TableAlias = StringTableLoader.GetString(23433);
			if (column != null)
			{
				ColumnName = column.Name;
				ColumnDbType = column.DbType;
				ColumnNullable = column.AllowNull;
			}
		}

		/// <summary>
		/// An empty string counts as no value only when Schema is set and not nullable and the
		/// column is nullable. Example: Schema.Nullable false, ColumnNullable true, Value "" gives
		/// false; with ColumnNullable false it gives true.
		/// </summary>
		protected override bool HasValue(IStringValue value)
		{
			if (!ModelHelpers.HasValue(value))
				return false;
			if (Schema == null)
				return true;
			if (Schema.Nullable || !ColumnNullable)
				return true;
			if (value.Value == "")
				return false;
			return true;
		}

		protected override object GetKeyValue(IStringValue value)
		{
			return value.Value;
		}

		/// <summary>
		/// Appends a fixed suffix from the string table. It is used for two comparison operators
		/// and for the upper bound of a between.
		/// </summary>
		protected object ValueWithSuffix(IStringValue value)
		{
			return value.Value + StringTableLoader.GetString(142335);
		}

		protected override string GetEmptyClause(string op, StringClause clause)
		{
			string syntax = null;
			// A non-zero TypeId defers to the base. Otherwise each operator group picks one of
			// three templates: first by the clause schema's nullability, then by the column's.
			if (TypeId != 0)
			{
				syntax = base.GetEmptyClause(op, clause);
			}
			else if (op == StringTableLoader.GetString(18245) || op == StringTableLoader.GetString(18253))
			{
				if (clause.Schema.Nullable)
					syntax = string.Format(StringTableLoader.GetString(188276), ColumnName);
				else if (!ColumnNullable)
					syntax = string.Format(StringTableLoader.GetString(184938), ColumnName);
				else
					syntax = string.Format(StringTableLoader.GetString(98700), ColumnName);
			}
			else if (op == StringTableLoader.GetString(18241) || op == StringTableLoader.GetString(18249))
			{
				if (clause.Schema.Nullable)
					syntax = string.Format(StringTableLoader.GetString(188281), ColumnName);
				else if (!ColumnNullable)
					syntax = string.Format(StringTableLoader.GetString(184956), ColumnName);
				else
					syntax = string.Format(StringTableLoader.GetString(98727), ColumnName);
			}
			else
			{
				LastErrorCode = ErrorCode.QueryInvalidSyntax;
			}
			return syntax;
		}

		protected override string BuildComparison(string op, IStringValue value, StringClause clause)
		{
			string syntax;
			// The suffixed value becomes a parameter and goes to the string overload. That
			// overload tests neither of these operator strings, so the text comes from the base
			// string overload.
			if (op == StringTableLoader.GetString(31438) || op == StringTableLoader.GetString(31434))
				syntax = BuildComparison(op, SqlValueFormatter.AddTypedParameter(ColumnDbType, ValueWithSuffix(value), TableAlias), clause);
			else
				syntax = base.BuildComparison(op, value, clause);
			return syntax;
		}

		protected override string BuildComparison(string op, string param, StringClause clause)
		{
			string syntax;
			// These two operators get their own templates. All others go to the base.
			if (op == StringTableLoader.GetString(17649))
				syntax = string.Format(StringTableLoader.GetString(98624), ColumnName, param);
			else if (op == StringTableLoader.GetString(11552))
				syntax = string.Format(StringTableLoader.GetString(98646), ColumnName, param);
			else
				syntax = base.BuildComparison(op, param, clause);
			return syntax;
		}

		protected override string BuildBetween(string op, IStringValue low, IStringValue high, StringClause clause)
		{
			// The low bound keeps its plain value and the high bound gets the suffix. Each is
			// registered under its own fixed alias, not TableAlias.
			return BuildBetween(op,
				SqlValueFormatter.AddTypedParameter(ColumnDbType, GetKeyValue(low), StringTableLoader.GetString(188108)),
				SqlValueFormatter.AddTypedParameter(ColumnDbType, ValueWithSuffix(high), StringTableLoader.GetString(188104)),
				clause);
		}

		protected override string BuildBetween(string op, string low, string high, StringClause clause)
		{
			return base.BuildBetween(op, low, high, clause);
		}
	}

	internal class UidKeyClauseBuilder : ClauseBase<UidKeyClause, UidKey>
	{
		public UidKeyClauseBuilder(SqlClauseBuilder builder, MxFieldSchema schema) : base(builder, schema)
		{
			TableAlias = StringTableLoader.GetString(43816);
		}

		public UidKeyClauseBuilder(SqlClauseBuilder builder, SecureRecordBase.DataColumn column) : base(builder, column)
		{
			TableAlias = StringTableLoader.GetString(43816);
		}

		public UidKeyClauseBuilder(SqlClauseBuilder builder, string name, SqlDbType type) : base(builder, name, type)
		{
			TableAlias = StringTableLoader.GetString(43816);
		}

		protected override string GetEmptyClause(string op, UidKeyClause clause)
		{
			string syntax = null;
			// Same empty-value shape as the Int32 key builder, with its own templates.
			if (op == StringTableLoader.GetString(18245) || op == StringTableLoader.GetString(18253))
			{
				syntax = string.Format(StringTableLoader.GetString(184839), ColumnName);
			}
			else if (op == StringTableLoader.GetString(18241) || op == StringTableLoader.GetString(18249))
			{
				syntax = string.Format(StringTableLoader.GetString(184857), ColumnName);
			}
			else
			{
				LastErrorCode = ErrorCode.QueryInvalidSyntax;
			}
			return syntax;
		}

		protected override object GetKeyValue(UidKey key)
		{
			// The key is resolved through SqlValueFormatter.ResolveUidValue before it becomes a
			// parameter value.
			return SqlValueFormatter.ResolveUidValue(key);
		}
	}
}
