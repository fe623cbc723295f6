/*
 * Builds SQL text for phrase-style search terms, and reads, creates, updates, deletes and searches
 * product records over a SqlConnection. The phrase builders turn each term into a SQL fragment
 * whose values go in as typed session parameters, and file the fragment under include or exclude.
 * GetHandlerKey then chains the include fragments with inner joins on RecordId and appends each
 * exclude fragment as an EXCEPT block. The UDF builder matches a term's hint against its
 * definitions and, by data type, OR-s numeric or LIKE comparisons into one filter. ProductAccess
 * builds its statements with ProductSqlMapper and writes under a process lock and a transaction,
 * while ProductSearcher leaves a reader open for its enumerator to consume.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using Valraria.Model.Security;

#region useful

#region IDENTITY

/// <exclude />
internal abstract class UdfPhraseBuilder<T> : PhraseQueryBuilder<T>
	where T : SqlClauseBuilder
{
	protected ClientType clientType;
	/// <summary>
	/// Pairs of a hint name and a definition. HandleDynamicTermLiterals scans every pair and uses
	/// each one whose name equals the term's hint, ignoring case, so a repeated name adds clauses
	/// once per matching pair.
	/// </summary>
	protected System.Collections.Generic.List<System.Tuple<string, UdfDefinitionRecord>> udfDefinitions = new System.Collections.Generic.List<System.Tuple<string, UdfDefinitionRecord>>();

	public UdfPhraseBuilder(T command, ClientType clientType)
		: base(command)
	{
		this.clientType = clientType;
	}

	public UdfPhraseBuilder(T command, string memberOf, ClientType clientType)
		: base(command, memberOf)
	{
		this.clientType = clientType;
	}

	public UdfPhraseBuilder(T command, string memberOf, string memberType, ClientType clientType)
		: base(command, memberOf, memberType)
	{
		this.clientType = clientType;
	}

	protected override PhraseClauseHandler.TermHandler LookupHandler(string i_strValue)
	{
		PhraseClauseHandler.TermHandler handler = base.LookupHandler(i_strValue);
		if (handler != null)
			return handler;

		return null;
	}

	/// <summary>
	/// Collects fragments from every matching definition and adds them as one OR-joined filter, so
	/// any single fragment matching is enough. Whether the filter includes or excludes is taken
	/// from the first word's Not flag alone. If nothing matches or no fragment is produced, no
	/// filter is added.
	/// </summary>
	protected virtual void HandleDynamicTermLiterals(PhraseClause.Term t)
	{
		List<string> clauses = new List<string>(32);
		foreach (var item in udfDefinitions)
		{
			if (!item.Item1.CaselessSysEqual(t.Hint))
				continue;

			switch (item.Item2.DataType)
			{
				case MxUdfDataType.Yn:
					if (item.Item2.YesNoStyle)
					    AppendYesNoUdf(t, item.Item2, ref clauses);
					else
					    AppendTextUdf(t, item.Item2, ref clauses);
					break;
				case MxUdfDataType.Integer:
					AppendNumericUdf(t, item.Item2, ref clauses);
					break;
				case MxUdfDataType.Decimal:
					AppendNumericUdf(t, item.Item2, ref clauses);
					break;
				case MxUdfDataType.String:
					AppendWordUdf(t, item.Item2, ref clauses);
					break;
				default:
					// A continue inside the switch moves on to the next definition, so types
					// without a case are skipped.
					continue;
			}
		}

		if (clauses.Count > 0)
		{
			// Fragments exist only when the term has words, so indexing the first word stays in
			// range here.
			AddFilter(SqlClauseBuilder.JoinNonEmpty(@" OR ", clauses), t.Words[0].Not);
		}
	}

	protected void AppendTextUdf(PhraseClause.Term t, UdfDefinitionRecord udef, ref List<string> clauses)
	{
	}

	protected void AppendYesNoUdf(PhraseClause.Term t, UdfDefinitionRecord udef, ref List<string> clauses)
	{
	}

	protected void AppendDateUdf(PhraseClause.Term t, UdfDefinitionRecord udef, ref List<string> clauses)
	{
	}

	/// <summary>
	/// If "TO" occurs after position 0, the text before it and the text starting one character past
	/// it are parsed as the two bounds. For "5 TO 10", i is 2, "5 " parses to 5 and the substring
	/// from index 5 is "10", giving d1=5 and d2=10. Without "TO", the whole text is one value and
	/// d2 stays null. A leading "TO" falls into the single-value path and fails to parse. The match
	/// on "TO" is case-sensitive, and the parse uses the current culture.
	/// </summary>
	protected bool TryParseNumberRange(string wordValue, out string cast, out double? d1, out double? d2)
	{
		cast = null;
		d2 = d1 = null;

		int i = wordValue.IndexOf(@"TO");
		if (i > 0)
		{
			if (!double.TryParse(wordValue.Substring(0, i), out var tmp1))
				return false;
			if (!double.TryParse(wordValue.Substring(i + @"TO".Length + 1), out var tmp2))
				return false;
			cast = @"FLOAT";
			d1 = tmp1;
			d2 = tmp2;
		}
		else
		{
			if (!double.TryParse(wordValue, out var tmp1))
				return false;
			cast = @"FLOAT";
			d1 = tmp1;
			d2 = null;
		}

		return true;
	}

	/// <summary>
	/// The term's words are joined with spaces and parsed as one value or range. A range becomes an
	/// inclusive BETWEEN and a single value becomes an equality test against DecimalValue cast to
	/// FLOAT. Each bound is passed as a Float parameter, and text that doesn't parse adds nothing.
	/// </summary>
	protected void AppendNumericUdf(PhraseClause.Term t, UdfDefinitionRecord udef, ref List<string> clauses)
	{
		if (t.Words.Count <= 0)
			return;

		if (!TryParseNumberRange(string.Join(@" ", t.Words), out var cast, out var d1, out var d2))
			return;

		string s;
		if (d1.HasValue && d2.HasValue)
			s = string.Format(@"(T.TypeId={0} AND CAST(T.DecimalValue AS {1}) BETWEEN {2} AND {3})", udef.TypeId, cast, Session.AddTypedParameter(SqlDbType.Float, d1.Value, null), Session.AddTypedParameter(SqlDbType.Float, d2.Value, null));
		else if (d1.HasValue)
			s = string.Format(@"(T.TypeId={0} AND CAST(T.DecimalValue AS {1})={2})", udef.TypeId, cast, Session.AddTypedParameter(SqlDbType.Float, d1.Value, null));
		else
			s = @"";

		if (!string.IsNullOrEmpty(s))
			clauses.Add(s);
	}

	/// <summary>
	/// Helper function for dynamic criteria literals, which may be quoted.
	/// ITS CONTRACT IS THAT IT ALWAYS RETURNS true OR THROWS.
	/// </summary>
	protected bool TryParseWord(PhraseClause.Word w, out string cast, out string value)
	{
		// Quoted words reach LIKE unchanged, so they match only through wildcard characters they
		// already contain. Unquoted words are first turned into a pattern by ToLikePattern.
		if (w.Quoted)
		{
			cast = @"VARCHAR";
			value = w.Value;
		}
		else
		{
			cast = @"VARCHAR";
			value = ToLikePattern(w.Value);
		}

		return true;
	}

	/// <summary>
	/// Adds one LIKE clause per word against StringValue cast to VARCHAR, each with its own VarChar
	/// parameter. Per-word Not flags are not consulted here.
	/// </summary>
	protected void AppendWordUdf(PhraseClause.Term t, UdfDefinitionRecord udef, ref List<string> clauses)
	{
		foreach (var w in t.Words)
		{
			if (!TryParseWord(w, out var cast, out var value))
				continue;

			var s = string.Format(@"(T.TypeId={0} AND CAST(T.StringValue AS {1}) LIKE {2})", udef.TypeId, cast, Session.AddTypedParameter(SqlDbType.VarChar, value, null));
			clauses.Add(s);
		}
	}
}

/// <exclude />
internal abstract class PhraseQueryBuilder<T> : PhraseClauseHandler
	where T : SqlClauseBuilder
{
	/// <summary>
	/// The single-argument constructor sets "Actv" with alias "A". The table-only constructor
	/// leaves the alias null, which changes the join text GetHandlerKey writes.
	/// </summary>
	protected string tableName;
	protected string tableAlias;
	/// <summary>
	/// AddFilter routes fragments here. Negated ones go to excludeFilters, the rest to
	/// includeFilters.
	/// </summary>
	protected List<string> includeFilters = new List<string>(8);
	protected List<string> excludeFilters = new List<string>(4);

	public PhraseQueryBuilder(T command)
		: base(command)
	{
		tableName = @"Actv";
		tableAlias = @"A";
	}

	public PhraseQueryBuilder(T command, string table)
		: base(command)
	{
		tableName = table;
		tableAlias = null;
	}

	public PhraseQueryBuilder(T command, string table, string alias)
		: base(command)
	{
		tableName = table;
		tableAlias = alias;
	}

	/// <summary>
	/// Gives the include filters letters A, B, C and so on in order. The first writes the table as
	/// A joined on _max_sys_actv.RecordId, then its fragment, then GROUP BY A.RecordId. Each later
	/// one writes INNER JOIN, its fragment, then the table under the next letter joined to the
	/// previous letter on RecordId. With two filters and the default alias, the second ends with
	/// "Actv AS B INNER JOIN A ON A.RecordId = B.RecordId".
	/// </summary>
	public override string GetHandlerKey()
	{
		StringBuilder sb = new StringBuilder(1024);
		char current = 'A';
		char previous = 'A';

		foreach (var data in includeFilters)
		{
			if (current == 'A')
			{
				if (tableAlias != null)
					sb.AppendFormat(@"{1} AS {0} INNER JOIN {2} ON _max_sys_actv.RecordId = {0}.RecordId", current, tableName, tableAlias);
				else
					sb.AppendFormat(@"{1} AS {0} INNER JOIN {1} ON _max_sys_actv.RecordId = {0}.RecordId", current, tableName);
				sb.AppendLine();
				sb.Append(data);
				sb.AppendLine();
				sb.AppendFormat(@"GROUP BY {0}.RecordId ", current);
				sb.AppendLine();
			}
			else
			{
				sb.AppendLine(@"INNER JOIN ");
				sb.Append(data);
				sb.AppendLine();
				if (tableAlias != null)
					sb.AppendFormat(@"{2} AS {0} INNER JOIN {3} ON {1}.RecordId = {0}.RecordId", current, previous, tableName, tableAlias);
				else
					sb.AppendFormat(@"{2} AS {0} ON {1}.RecordId = {0}.RecordId", current, previous, tableName);
				sb.AppendLine();
				previous = current;
			}
			current++;
		}

		// An EXCEPT needs a set before it, so exclude-only input sets the error code and yields
		// null rather than text.
		if (includeFilters.Count == 0 && excludeFilters.Count != 0)
		{
			LastErrorCode = ErrorCode.QueryPhraseExceptSyntax;
			return null;
		}

		// Exclude fragments follow all include text, each in its own EXCEPT ( ... ) block, in the
		// order they were added.
		foreach (var data in excludeFilters)
		{
			sb.AppendLine(@"EXCEPT (");
			sb.Append(data);
			sb.AppendLine();
			sb.AppendLine(@")");
		}

		return sb.ToString();
	}

	/// <summary>
	/// Null or empty fragments are dropped, so callers may pass the result of a formatter that
	/// produced nothing.
	/// </summary>
	protected void AddFilter(string s, bool not)
	{
		if (string.IsNullOrEmpty(s))
			return;

		if (not)
			excludeFilters.Add(s);
		else
			includeFilters.Add(s);
	}

	/// <summary>
	/// Passes a filter that accepts every word.
	/// </summary>
	protected void AddTermFilter(PhraseClause.Term t, Func<string, string> f)
	{
		AddFilteredTerm(t, f, (PhraseClause.Word w) => { return true; });
	}

	/// <summary>
	/// The first word's Not flag decides include or exclude for the whole term. A later word gets a
	/// "NOT " prefix only when the term itself isn't negated, so negation is never applied twice.
	/// Words rejected by wordFilter, or whose formatting returns null, are skipped. The joined text
	/// becomes one VarChar parameter, and f turns the parameter text into the SQL fragment.
	/// </summary>
	protected void AddFilteredTerm(PhraseClause.Term t, Func<string, string> f, Func<PhraseClause.Word, bool> wordFilter)
	{
		if (t.Words.Count == 0)
			return;

		var not = t.Words[0].Not;

		string value = @"";
		foreach (var w in t.Words)
		{
			if (!wordFilter(w))
				continue;

			string startString;
			if (w.Quoted)
				startString = FormatQuotedTerm(w.Value);
			else
				startString = FormatSearchTerm(w.Value);

			if (startString == null)
				continue;

			if (value.Length != 0)
				value += @" ";

			if (w.Not && !not)
				value += @"NOT ";
			value += startString;
		}

		if (string.IsNullOrEmpty(value))
			return;

		string parameter = Session.AddTypedParameter(SqlDbType.VarChar, value, null);
		string s = f(parameter);
		AddFilter(s, not);
	}
}
#endregion  // IDENTITY

#region PRODUCT

/// <exclude />
internal class ProductAccess : ProductAccessBase, IProductAccess
{
	/// <summary>
	/// Stays null until SetSecurity is called. Create, Update and Delete each build a
	/// ProductSecHandler from it before touching data.
	/// </summary>
	protected ISecContext securityContext;

	public ProductAccess(IAccessContext context, Action<IProductAccess> setter = null)
		: base(context)
	{
		securityContext = null;
	}

	/// <exclude />
	public bool Read(IProductObject o, ProductKey key, IScope scope)
	{
		// Assigns ProductColumns from the mapper before the query runs. Returns false when the key
		// matches no row, leaving the object unfilled.
		using (var cmd = Connection.CreateCommand())
		{
			StringBuilder sb = new StringBuilder(1024);
			ProductSqlMapper mapper = new ProductSqlMapper(Context, cmd, @"Product");
			mapper.OnBeforeBuild(true);
			ProductColumns = mapper.BuildMultiValueProperties(o.Schema, scope);
			// The key clause uses the key argument.
			string phrase = mapper.ToSql(new MxHybridEntityKeyClause(@"1", o.Schema[@"ID"] as KeySchema, key as MxHybridEntityKey));

			mapper.AppendSelect(sb);
			mapper.AppendTableHeader(sb);
			mapper.AppendBlock2(sb, phrase);

			cmd.CommandText = sb.ToString();
			using (SqlDataReader dr = cmd.ExecuteReader())
			{
				// Only the first row is used; its columns are read into the caller's object.
				if (dr.HasRows && dr.Read())
				{
					FillProductObject(idx => dr[idx], scope, o);
					return true;
				}
			}
		}
		return false;
	}

	/// <exclude />
	public bool Create(IProductObject o, IScope scope)
	{
		// The null check comes before the permission check, so a null object fails with
		// InvalidParameter, not access denied.
		if (o == null)
			throw new ObjectNotFoundException(@"[o != null] == false, o==null", ErrorCode.InvalidParameter);

		object[] fields = new object[19];

		ProductSecHandler sec = new ProductSecHandler(securityContext);
		if (!sec.CanCreate())
			throw new MxAccessDeniedException(ErrorCode.CreateAccessDenied, o.Schema);

		int index = 0;
		// The lock is keyed by this class's full name. It spans the whole transaction because
		// nested usings dispose in reverse order.
		using (new AccessBase.ProcessLock(Connection, this.GetType().FullName))
		using (SqlTransaction tx = Connection.BeginTransaction())
		{
			using (SqlCommand sqlCommand = new SqlCommand(@"", Connection, tx))
			{
				List<SecureRecordBase.DataColumn> updCols = new List<SecureRecordBase.DataColumn>();
				StringBuilder sb = new StringBuilder(1024);
				ProductSqlMapper mapper = new ProductSqlMapper(Context, sqlCommand, @"Product");
				mapper.OnBeforeBuild(true);

				ProductColumns = mapper.BuildMultiValueProperties(o.Schema, scope);

				// Both calls fill the same array in this order, so anything the second writes
				// replaces what the first wrote.
				SetProductDefaults(tx, null, fields);
				ReadProductValues(o, scope, fields);

				// PARENT_TYPE goes first when the object has it, otherwise after the three fixed
				// columns. LAST_RESULT and CALL_TIME are added when FIRST_NAME or mDATE is absent
				// from the object.
				if (o.Contains(@"PARENT_TYPE"))
					updCols.Add(mapper.FindOrAddField(@"PARENT_TYPE"));
				updCols.Add(mapper.FindFirstField(itm => itm.Name.EqualCaseless(@"FIRST_NAME")));
				updCols.Add(mapper.FindFirstField(itm => itm.Name.EqualCaseless(@"RESULT_TEXT")));
				updCols.Add(mapper.FindFirstField(itm => itm.Name.EqualCaseless(@"mDATE")));
				if (!o.Contains(@"PARENT_TYPE"))
					updCols.Add(mapper.FindOrAddField(@"PARENT_TYPE"));
				if (!o.Contains(@"FIRST_NAME"))
					updCols.Add(mapper.FindOrAddField(@"LAST_RESULT"));
				if (!o.Contains(@"mDATE"))
					updCols.Add(mapper.FindOrAddField(@"CALL_TIME"));

				mapper.AppendColumnsAndValues(sb, fields, updCols);
				sqlCommand.CommandText = sb.ToString();

				index = Convert.ToInt32(sqlCommand.ExecuteScalar());
			}
			tx.Commit();
		}
		// The key is assigned only after the commit, taking the scalar result as its number and
		// slots 1 and 2 of the array for its other parts. A failed insert leaves the key
		// untouched.
		o.Key.Assign(index, SecureRecordBase.DataColumn.ToStringValue(fields[1], null), SecureRecordBase.DataColumn.ToInt32Value(fields[2], null));

		return true;
	}

	/// <exclude />
	public bool Update(IProductObject o, IScope scope)
	{
		if (o == null)
			throw new ObjectNotFoundException(@"[o != null] == false, o==null", ErrorCode.InvalidParameter);

		// Checks run in order: null object, missing key, permission, then existence of the stored
		// row. A missing row is reported as access denied.
		if (!o.Key.HasValue)
			throw new InvalidKeyException(o.Schema, null);

		ProductSecHandler sec = new ProductSecHandler(securityContext);
		if (!sec.CanUpdate())
			throw new MxAccessDeniedException(ErrorCode.UpdateAccessDenied, o.Schema);

		var fields = ReadValues(o.Schema, o.Key);
		if (fields == null)
			throw new MxAccessDeniedException(ErrorCode.UpdateAccessDenied, o.Schema);

		using (new AccessBase.ProcessLock(Connection, this.GetType().FullName))
		using (SqlTransaction tx = Connection.BeginTransaction())
		{
			using (SqlCommand sqlCommand = new SqlCommand(@"", Connection, tx))
			{
				StringBuilder sb = new StringBuilder(1024);
				List<SecureRecordBase.DataColumn> updCols = new List<SecureRecordBase.DataColumn>();

				ProductSqlMapper mapper = new ProductSqlMapper(Context, sqlCommand, @"Product") { SearchMode = false };
				mapper.OnBeforeBuild(true);

				// This copy is changed while fields keeps the stored values, so
				// TryAppendChangedColumns can compare the two. The transaction commits even when
				// nothing changed and no UPDATE runs.
				object[] values = fields.Clone() as object[];

				foreach (var member in scope.GetScope())
				{
					var field = o.Schema[member];
					if (field == null)
						throw new InvalidOperationException($@"error help me");

					// A null binding means the member is not written into the new values.
					SecureRecordBase.ColumnBinding binding = mapper.ResolveFieldType(field, scope.GetPropertyScope(member));
					if (binding != null)
						binding.WriteFrom((index, value) => values[index] = value, o[binding.ID]);
				}

				var clause = mapper.ToSql(new MxHybridEntityKeyClause(@"1", o.Schema[@"ID"] as KeySchema, o.Key as MxHybridEntityKey));

				updCols.Add(mapper.FindFirstField(itm => itm.Name.EqualCaseless(@"FIRST_NAME")));
				updCols.Add(mapper.FindFirstField(itm => itm.Name.EqualCaseless(@"RESULT_TEXT")));
				updCols.Add(mapper.FindFirstField(itm => itm.Name.EqualCaseless(@"mDATE")));

				if (mapper.TryAppendChangedColumns(sb, values, fields, updCols))
				{
					mapper.AppendTableHeader(sb);
					mapper.AppendBlock2(sb, clause);

					sqlCommand.CommandText = sb.ToString();

					sqlCommand.ExecuteNonQuery();
				}

				tx.Commit();
			}
		}

		return true;
	}

	/// <exclude />
	public void Delete(IProductObject o)
	{
		ProductSecHandler sec = new ProductSecHandler(securityContext);
		if (!sec.CanDelete())
			throw new MxAccessDeniedException(ErrorCode.DeleteAccessDenied, o.Schema);

		// A nonzero return from the stored procedure throws before Commit, so the transaction is
		// disposed without being committed.
		using (new AccessBase.ProcessLock(Connection, this.GetType().FullName))
		using (SqlTransaction tx = Connection.BeginTransaction())
		using (SqlCommand cmd = new SqlCommand("[_max_ben_merge_delete]", Connection, tx))
		{
			cmd.CommandType = CommandType.StoredProcedure;

			cmd.Parameters.Add(new SqlParameter(@"CONTACT_DETAILS_ID", SqlDbType.NVarChar, 24) { Direction = ParameterDirection.Input, Value = o.Key.Id });
			cmd.Parameters.Add(new SqlParameter(@"PARENT_ID", SqlDbType.Int) { Direction = ParameterDirection.Input, Value = o.Key.Number });

			cmd.Parameters.Add(new SqlParameter(@"RETVAL", SqlDbType.Int) { Direction = ParameterDirection.ReturnValue });

			cmd.ExecuteNonQuery();

			if (((int)cmd.Parameters[@"RETVAL"].Value) != 0)
				throw new MxAccessDeniedException(ErrorCode.DeleteAccessDenied, o.Schema);

			tx.Commit();
		}
	}

	/// <summary>
	/// Returns the first matching row's raw column values in select order, or null when the key
	/// matches no row. Update uses the result as its baseline.
	/// </summary>
	public object[] ReadValues(ProductSchema schema, ProductKey key)
	{
		object[] fields = null;
		using (SqlCommand sqlCommand = Connection.CreateCommand())
		{
			StringBuilder sb = new StringBuilder(1024);

			ProductSqlMapper mapper = new ProductSqlMapper(Context, sqlCommand, @"Product");
			mapper.OnBeforeBuild(true);
			mapper.AppendSelect(sb);
			mapper.AppendTableHeader(sb);
			mapper.AppendBlock2(sb, mapper.ToSql(new MxHybridEntityKeyClause(@"1", schema[@"ID"] as KeySchema, key as MxHybridEntityKey)));

			sqlCommand.CommandText = sb.ToString();

			using (var reader = sqlCommand.ExecuteReader())
			{
				if (reader.HasRows && reader.Read())
				{
					fields = new object[reader.FieldCount];
					reader.GetValues(fields);
				}
			}
		}

		return fields;
	}

	public void SetSecurity(ISecContext sctx)
	{
		securityContext = sctx;
	}
}

/// <exclude />
internal class ProductSearcher : AccessBase, IProductSearcher
{
	/// <summary>
	/// Starts as Unknown2, becomes -1 while Read runs and Ok after it succeeds. If the query
	/// throws, it keeps the -1 value.
	/// </summary>
	private ErrorCode _lastError;
	/// <summary>
	/// Opened by Read and left open after its command is disposed. The enumerator and _getter read
	/// from it, and Dispose closes it.
	/// </summary>
	protected SqlDataReader reader;
	protected List<SecureRecordBase.ColumnBinding> columns;
	protected ProductSchema schema;
	protected IScope scope;

	public ErrorCode LastErrorCode
	{
		get => _lastError;
		protected set => _lastError = value;
	}

	public ProductSearcher(IAccessContext context, Action<IProductSearcher> responseHandler = null)
		: base(context)
	{
		LastErrorCode = ErrorCode.Unknown2;
		responseHandler?.Invoke(this);
	}

	/// <summary>
	/// Stores the column bindings, schema and scope for the enumerator. Returns whether any rows
	/// exist without consuming one.
	/// </summary>
	public bool Read(ProductSchema schema, IScope scope, Clause q, ReadOption options)
	{
		int result = -1;
		LastErrorCode = (ErrorCode)result;

		using (SqlCommand sqlCommand = Connection.CreateCommand())
		{
			StringBuilder sb = new StringBuilder(1024);

			ProductSqlMapper mapper = new ProductSqlMapper(Context, sqlCommand, @"Product");
			mapper.SearchMode = true;
			columns = mapper.BuildMultiValueProperties(schema, scope);
			var phrase = mapper.ToSql(q);

			mapper.AppendSelect(sb);
			mapper.AppendTableHeader(sb);
			mapper.AppendBlock2(sb, phrase);

			sqlCommand.CommandText = sb.ToString();
			reader = sqlCommand.ExecuteReader();
		}

		this.schema = schema;
		this.scope = scope;
		LastErrorCode = ErrorCode.Ok;

		return reader.HasRows;
	}

	public void SetSecurity(ISecContext ctx)
	{
	}

	/// <summary>
	/// Creates one object per remaining row as enumeration advances. The reader is forward-only, so
	/// a second enumeration continues from where the first stopped.
	/// </summary>
	public IEnumerator<IProductObject> GetEnumerator()
	{
		while (reader.Read())
		{
			IProductObject result = schema.CreateObject<IProductObject>();
			foreach (var i in columns)
				i.ReadInto(_getter, result[i.ID]);
			yield return result;
		}
	}

	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			if (reader != null)
				reader.Dispose();
		}

		base.Dispose(disposing);
	}

	private object _getter(int @int)
	{
		return reader[@int];
	}
}
#endregion  // PRODUCT
#endregion
