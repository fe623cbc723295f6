/*
 * Maps metadata field schemas onto SQL columns for one table and emits the matching SQL, extending
 * the shared clause builder. ResolveFieldType picks a column binding for each schema code.
 * FormatValue and ResolveColumnName turn codes or alias names into physical column names, and
 * CreateField gives each of those names its SQL type. Several steps branch on whether
 * ClauseContext has one particular name: that context gets folder-key bindings, a plain string
 * column and no extra filter, while other contexts get a lookup-backed column and a prepended
 * condition. The two nested bindings read result rows back into model values; the applies-to
 * binding can only read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

internal class SqlColumnMapper : SqlClauseBuilder
{
	/// <summary>
	/// Dispatches on the schema code. The first two codes both become Int32 key columns, one
	/// becomes an applies-to binding, and one becomes a custom-sort binding; every other code falls
	/// through to the base resolver.
	/// </summary>
	internal override SecureRecordBase.ColumnBinding ResolveFieldType(Valraria.Model.MxFieldSchema schema, Valraria.Model.IScope scope)
	{
		if (schema.Code.Equals(StringTableLoader.GetString(16879)))
		{
			return this.CreateInt32KeyColumn((Valraria.Model.MxInt32KeySchema)schema);
		}
		else if (schema.Code.Equals(StringTableLoader.GetString(52191)))
		{
			return this.CreateInt32KeyColumn((Valraria.Model.MxInt32KeySchema)schema);
		}
		else if (schema.Code.Any(new string[] { StringTableLoader.GetString(53977) }))
		{
			return this.GetFieldUpdaterSnippetAppliesTo(schema as Valraria.Model.MetadataSchema.AppliesToEnumSchema);
		}
		else if (schema.Code.Any(new string[] { StringTableLoader.GetString(181095) }))
		{
			return this.BuildCustomSort(schema as Valraria.Model.CustomSortSchema, StringTableLoader.GetString(52229));
		}
		else
		{
			return base.ResolveFieldType(schema, scope);
		}
	}
	/// <summary>
	/// In the specially named context the key is read through FolderKeyColumn, which turns a stored
	/// zero into the root folder. Everywhere else the generic Int32 key accessor typed to FolderKey
	/// is used.
	/// </summary>
	public SecureRecordBase.ColumnBinding CreateInt32KeyColumn(Valraria.Model.MxInt32KeySchema schema)
	{
		if (Valraria.Model.ModelHelpers.SysString.Equals(this.ClauseContext.Name, StringTableLoader.GetString(181062)))
		{
			return new SqlColumnMapper.FolderKeyColumn(schema.Code.ID, this.GetOrAddFieldBySchema(schema, true), schema.Nullable);
		}
		else
		{
			return this.CreateInt32KeyAccessorDefault<Valraria.Model.FolderKey>(schema);
		}
	}
	/// <summary>
	/// The column is registered or reused through GetOrAddFieldBySchema before the binding wraps
	/// it.
	/// </summary>
	private SecureRecordBase.ColumnBinding GetFieldUpdaterSnippetAppliesTo(Valraria.Model.MetadataSchema.AppliesToEnumSchema schema)
	{
		return new SqlColumnMapper.AppliesToColumn(schema.Code.ID, this.GetOrAddFieldBySchema(schema, true));
	}
	/// <summary>
	/// Defaults the table schema to a fixed string-table entry and the table alias to "T".
	/// </summary>
	public SqlColumnMapper(Valraria.Model.IAccessContext context, System.Data.SqlClient.SqlCommand sqlCommand, string tableAlias = "T") : base(context, sqlCommand, StringTableLoader.GetString(181097), tableAlias)
	{
	}
	public SqlColumnMapper(Valraria.Model.IAccessContext context, System.Data.SqlClient.SqlCommand sqlCommand, string tableSchema, string tableAlias) : base(context, sqlCommand, tableSchema, tableAlias)
	{ }
	/// <summary>
	/// Lower-cases the name first, so the comparisons are case-insensitive. Several branches accept
	/// either of two aliases for the same physical column. Returns null when no alias matches.
	/// </summary>
	protected override string ResolveColumnName(string basename)
	{
		string name = Valraria.Model.ModelHelpers.ToSysLower(basename);
		if (name == StringTableLoader.GetString(87463) || name == StringTableLoader.GetString(134856))
		{
			return StringTableLoader.GetString(154341);
		}
		if (name == StringTableLoader.GetString(180994) || name == StringTableLoader.GetString(182523))
		{
			return StringTableLoader.GetString(181047);
		}
		if (name == StringTableLoader.GetString(181012))
		{
			return StringTableLoader.GetString(45175);
		}
		if (name == StringTableLoader.GetString(182403))
		{
			return StringTableLoader.GetString(182345);
		}
		if (name == StringTableLoader.GetString(52229) || name == StringTableLoader.GetString(87405))
		{
			return StringTableLoader.GetString(87391);
		}
		if (name == StringTableLoader.GetString(46094))
		{
			return StringTableLoader.GetString(33485);
		}
		if (name == StringTableLoader.GetString(46192))
		{
			return StringTableLoader.GetString(33707);
		}
		if (name == StringTableLoader.GetString(57432))
		{
			return StringTableLoader.GetString(29691);
		}
		if (name == StringTableLoader.GetString(181016))
		{
			return StringTableLoader.GetString(181049);
		}
		if (name == StringTableLoader.GetString(181027) || name == StringTableLoader.GetString(181032))
		{
			return StringTableLoader.GetString(180940);
		}
		if (name == StringTableLoader.GetString(109639) || name == StringTableLoader.GetString(66151))
		{
			return StringTableLoader.GetString(109694);
		}
		return null;
	}
	/// <summary>
	/// Sends the schema codes straight to the same physical names that ResolveColumnName produces.
	/// Any other code falls back to alias resolution on the code's ID, so an unknown code can yield
	/// null.
	/// </summary>
	protected override string FormatValue(Valraria.Model.MxFieldSchema fld)
	{
		if (fld.Code.Equals(StringTableLoader.GetString(16879)))
		{
			return StringTableLoader.GetString(154341);
		}
		if (fld.Code.Equals(StringTableLoader.GetString(52191)))
		{
			return StringTableLoader.GetString(181047);
		}
		if (fld.Code.Any(new string[] { StringTableLoader.GetString(53977) }))
		{
			return StringTableLoader.GetString(45175);
		}
		if (fld.Code.Any(new string[] { StringTableLoader.GetString(17855) }))
		{
			return StringTableLoader.GetString(87391);
		}
		if (fld.Code.Any(new string[] { StringTableLoader.GetString(54522) }))
		{
			return StringTableLoader.GetString(33485);
		}
		if (fld.Code.Any(new string[] { StringTableLoader.GetString(54517) }))
		{
			return StringTableLoader.GetString(33707);
		}
		if (fld.Code.Any(new string[] { StringTableLoader.GetString(181095) }))
		{
			return StringTableLoader.GetString(181049);
		}
		return ResolveColumnName(fld.Code.ID);
	}
	/// <summary>
	/// Every column is created against ClauseContext cast to a NamedSource. The final argument is
	/// -1 for non-string types and a fixed number for each VarChar column.
	/// </summary>
	protected override SecureRecordBase.DataColumn CreateField(string name, int size)
	{
		var source = (SecureRecordBase.NamedSource)this.ClauseContext;
		if (name == StringTableLoader.GetString(29691))
		{
			return new SecureRecordBase.DataColumn(source, name, size, SqlDbType.SmallInt, true, -1);
		}
		if (name == StringTableLoader.GetString(181047) || name == StringTableLoader.GetString(154341))
		{
			return new SecureRecordBase.DataColumn(source, name, size, SqlDbType.Int, true, -1);
		}
		if (name == StringTableLoader.GetString(182345) || name == StringTableLoader.GetString(181049) || name == StringTableLoader.GetString(45175))
		{
			return new SecureRecordBase.DataColumn(source, name, size, SqlDbType.Int, true, -1);
		}
		if (name == StringTableLoader.GetString(33485))
		{
			return new SecureRecordBase.DataColumn(source, name, size, SqlDbType.VarChar, true, 12);
		}
		if (name == StringTableLoader.GetString(87391))
		{
			return new SecureRecordBase.DataColumn(source, name, size, SqlDbType.VarChar, true, 80);
		}
		// This one name depends on the context. The specially named context stores it as a VarChar
		// created with the flag set to false, while other contexts read it through the lookup
		// expression instead.
		if (name == StringTableLoader.GetString(180940))
		{
			if (Valraria.Model.ModelHelpers.SysString.Equals(this.ClauseContext.Name, StringTableLoader.GetString(181062)))
			{
				return new SecureRecordBase.DataColumn(source, name, size, SqlDbType.VarChar, false, -1);
			}
			else
			{
				return CreateLookupColumn(name, size);
			}
		}
		if (name == StringTableLoader.GetString(33707))
		{
			return new SecureRecordBase.DataColumn(source, name, size, SqlDbType.DateTime, true, -1);
		}
		if (name == StringTableLoader.GetString(109694))
		{
			return new SecureRecordBase.DataColumn(source, name, size, SqlDbType.VarChar, true, 255);
		}
		// Any name not listed above is rejected, so adding a mapping in ResolveColumnName or
		// FormatValue also needs a branch here.
		throw new NotImplementedException(string.Format(StringTableLoader.GetString(43183), name));
	}
	/// <summary>
	/// Ignores the schema and types the column by name alone.
	/// </summary>
	protected override SecureRecordBase.DataColumn CreateField(Valraria.Model.MxFieldSchema fld, string name, int size)
	{
		return this.CreateField(name, size);
	}
	/// <summary>
	/// The guard makes sure the lookup expression is registered only once, however many lookup
	/// columns are created. The column's source is an aliased name built by LabelParameter, not the
	/// main table.
	/// </summary>
	internal SecureRecordBase.DataColumn CreateLookupColumn(string name, int size)
	{
		if (!this.ContainsExpression(StringTableLoader.GetString(180939)))
		{
			this.AddExpression(StringTableLoader.GetString(180939), StringTableLoader.GetString(180956));
		}
		return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)this.GetOrCreateField<SecureRecordBase.TypedAliasedName>(StringTableLoader.GetString(180939), LabelParameter), name, size, SqlDbType.VarChar, true, 255);
	}
	/// <summary>
	/// The lookup column is returned unchanged because its name already belongs to the lookup
	/// source. Base qualification would bind it to the table alias instead.
	/// </summary>
	protected override string QualifyName(Valraria.Model.MxFieldSchema fld, ref string column)
	{
		if (column == StringTableLoader.GetString(180940))
		{
			return column;
		}
		return base.QualifyName(fld, ref column);
	}
	public void Touch()
	{
	}

	/// <summary>
	/// Outside the specially named context, a formatted condition on a resolved field is placed
	/// ahead of the base SQL. JoinNonEmpty then drops an empty base result, so the condition can
	/// stand alone.
	/// </summary>
	public override string ToSqlWithOption(Valraria.Model.Query.Clause clause, Valraria.Model.Access.ReadOption option)
	{
		if (!Valraria.Model.ModelHelpers.SysString.Equals(this.ClauseContext.Name, StringTableLoader.GetString(181062)))
		{
			var statement = new System.Collections.Generic.List<string> {
				string.Format(StringTableLoader.GetString(180342), this.FindOrAddField(StringTableLoader.GetString(182403)).AliasOrName),
				base.ToSqlWithOption(clause, option)
			};
			return SqlClauseBuilder.JoinNonEmpty(StringTableLoader.GetString(34658), statement);
		}
		else
		{
			return base.ToSqlWithOption(clause, option);
		}
	}
	/// <summary>
	/// Clauses carrying the matched code are converted to numeric client types. All other string
	/// clauses use the base handling.
	/// </summary>
	public override void AppendStringCondition(StringBuilder builder, Valraria.Model.Query.StringClause clause)
	{
		if (clause.Code.Any(new string[] { StringTableLoader.GetString(11303) }))
		{
			builder.Append(this.EvaluateStringClause(clause));
		}
		else
		{
			base.AppendStringCondition(builder, clause);
		}
	}
	/// <summary>
	/// Binds the operator clause to a resolved column. Each compared value is mapped from an entity
	/// name to its ClientType number, so the SQL compares integers rather than strings.
	/// </summary>
	protected string EvaluateStringClause(Valraria.Model.Query.StringClause clause)
	{
		var enc = new SqlClauseBuilder.OperatorClauseBinding<Valraria.Model.Query.StringClause, Valraria.Model.IStringValue>(this, this.FindOrAddField(StringTableLoader.GetString(181012)))
		{
			GetValue = ((v) =>
			{
				var type = Valraria.Model.Misc.Entity2ClientType(v.Value);
				// An entity name that maps to the default ClientType has no numeric form, so the
				// whole clause fails with NotSupportedValue instead of matching nothing.
				if (type == default(Valraria.Model.ClientType))
				{
					throw new Valraria.Model.QueryFieldSqlException(Valraria.Model.ErrorCode.NotSupportedValue, clause);
				}
				return (int)type;
			})
		};
		return enc.GetSql(clause);
	}

	/// <summary>
	/// Used as the factory for GetOrCreateField. The last argument formats a reference qualified by
	/// the current context's alias or name, which ties the lookup to this table.
	/// </summary>
	private SecureRecordBase.TypedAliasedName LabelParameter(string parameterName)
	{
		return new SecureRecordBase.TypedAliasedName(StringTableLoader.GetString(85585), StringTableLoader.GetString(180939), StringTableLoader.GetString(6337), string.Format(StringTableLoader.GetString(180345), this.ClauseContext.AliasOrName, StringTableLoader.GetString(6337)));
	}

	/// <summary>
	/// Reads an Int32 folder key. It treats zero as the root folder and allows SQL NULL only when
	/// the binding is nullable.
	/// </summary>
	internal class FolderKeyColumn : SqlClauseBuilder.Int32KeyAccessor<Valraria.Model.FolderKey> {
        public FolderKeyColumn(string code, SecureRecordBase.DataColumn c, bool required = false) :
            base(code, c, required) { }

        public override void ReadInto(Func<int, object> getter, Valraria.Model.IValue container) {
            object val = getter(Column.Ordinal);
            bool flag = SecureRecordBase.IsNullValue(val); 
            if (!flag) {
                Valraria.Model.FolderKey field = container as Valraria.Model.FolderKey;
                // A non-null value becomes an int. For example, 42 is assigned directly, while 0
                // copies FolderKey.Root into the container.
                int num = SecureRecordBase.DataColumn.ToInt32Value(val, null);
                if (num != 0) {
                    field.Assign(num);
                    return;
                }
                else {
                    Valraria.Model.FolderKey.Root.CopyTo(container);
                    return;
                }
            }
            else if (Nullable) {
                container.Clear();
                return;
            }
            throw new Valraria.Model.MxInvalidCastException(val, StringTableLoader.GetString(48800), string.Format(StringTableLoader.GetString(141896), Column.ToString()));
        }
    }

	/// <summary>
	/// A read-only binding that expands one integer column into a list of applies-to entity names.
	/// </summary>
	internal class AppliesToColumn : SecureRecordBase.ColumnBinding {
        protected SecureRecordBase.DataColumn sqlColumn;

        public SecureRecordBase.DataColumn Column {
            get { return sqlColumn; }
        }

        public AppliesToColumn(string code, SecureRecordBase.DataColumn c) : base(code) {
            sqlColumn = c;
        }

        public override void ReadInto(Func<int, object> getter, Valraria.Model.IValue container) {
            // The stored integer is treated as a ClientType and expanded into its entity names
            // through Misc.ClientType2Entity.
            List<string> list = Valraria.Model.Misc.ClientType2Entity((Valraria.Model.ClientType)SecureRecordBase.DataColumn.ReadInt32(getter, sqlColumn, null))
                ;
            Valraria.Model.MetadataSchema.AppliesToEnumSchema.AppliesToEnum appliesToEnums = container as Valraria
                .Model.MetadataSchema.AppliesToEnumSchema.AppliesToEnum;
            // The container is cleared on both paths, so stale entries never remain. An empty
            // expansion leaves it empty.
            if (list.Count > 0) {
                appliesToEnums.Clear();
                appliesToEnums.AddRange(list);
                return;
            }
            appliesToEnums.Clear();
        }

        /// <summary>
        /// Writing is unsupported, so this binding must never be used for updates.
        /// </summary>
        public override void WriteFrom(Action<int, object> setter, Valraria.Model.IValue container) {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Replaces the stored column with the builder's reference resolved against the new source.
        /// The optional rename function is passed along, so later reads use the remapped column.
        /// </summary>
        public override void Remap(SqlClauseBuilder builder, SecureRecordBase.NamedSource source, Func<string, string> rename = null) {
            sqlColumn = builder.ResolveFieldReference(source, sqlColumn, rename);
        }
    }
}
