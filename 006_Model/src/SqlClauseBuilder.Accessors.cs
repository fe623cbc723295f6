/*
 * Turns field schemas and filter clauses into SQL text fragments and column accessor objects for a
 * query builder. Accessor factories get or register a DataColumn, by schema or by field name, and
 * wrap it in a binding; default values follow DefaultMode and the schema's nullability. Clause
 * methods check the clause operator against four operator strings from StringTableLoader. They
 * separate null items from keyed values and then choose a null check, a single comparison or a
 * list condition. Order-by methods resolve each sort field through nested multi-value schemas and
 * join the terms with a separator. Some methods throw query exceptions on errors, while others
 * return or set an ErrorCode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;

/// <summary>
/// Builder to create DB query sql string.
/// </summary>
internal abstract partial class SqlClauseBuilder : SecureRecordBase
{
    #region UID Key

    /// <summary>
    /// Gets or registers the schema's column and hands it to CreateKeyAccessor, so the result is
    /// null when no column is available.
    /// </summary>
    public KeyAccessor<UidKey> GetUidKeyAccessor(IAccessContext context, UidKeySchema schema, IScope scope)
    {
        return CreateKeyAccessor<UidKey>(context, schema, GetOrAddFieldBySchema(schema, true));
    }

    /// <summary>
    /// Same path as GetUidKeyAccessor, but the accessor is typed to the caller's UidKey subtype.
    /// </summary>
    public KeyAccessor<T> GetKeyAccessor<T>(IAccessContext context, UidKeySchema schema) where T : UidKey
    {
        return CreateKeyAccessor<T>(context, schema, GetOrAddFieldBySchema(schema, true));
    }

    /// <summary>
    /// Unlike CreateKeyAccessor, this passes the join flag to the KeyAccessor constructor; a
    /// missing column still yields null.
    /// </summary>
    public KeyAccessor<UidKey> FindKeyAccessor(IAccessContext context, UidKeySchema schema, IScope scope, bool join)
    {
        DataColumn column = GetOrAddFieldBySchema(schema, true);

        if (column == null)
        {
            return null;
        }

        return new KeyAccessor<UidKey>(context, schema.Code.ID, column, join);
    }

    /// <summary>
    /// A null column gives a null accessor rather than an exception, so every caller must check the
    /// result.
    /// </summary>
    public KeyAccessor<T> CreateKeyAccessor<T>(IAccessContext context, UidKeySchema schema, DataColumn column) where T : UidKey
    {
        if (column == null)
        {
            return null;
        }
        else
        {
            return new KeyAccessor<T>(context, schema.Code.ID, column);
        }
    }

    #endregion

    #region Exression

    /// <summary>
    /// Registers no column; the binding carries only the schema code ID.
    /// </summary>
    public ColumnBinding CreateFieldAccessor(MxFieldSchema schema)
    {
        return new EmptyBinding(schema.Code.ID);
    }

    /// <summary>
    /// Only the four accepted operators pass; any other throws QueryInvalidOperator, and a clause
    /// without a value throws QueryNullValue before any SQL is built.
    /// </summary>
    protected string BuildOperatorSql(MutableClause clause)
    {
        string OP = clause.OP;

        if (OP != StringTableLoader.GetString(18245)
            && OP != StringTableLoader.GetString(18253)
            && OP != StringTableLoader.GetString(18241)
            && OP != StringTableLoader.GetString(18249))
        {
            throw new SqlFieldQueryException(ErrorCode.QueryInvalidOperator, clause);
        }

        if (clause.HasValue == false)
        {
            throw new SqlFieldQueryException(ErrorCode.QueryNullValue, clause);
        }

        // The items are joined with separator 32897. The boolean flag is true when the operator
        // starts with string 34670, and OrRelated is passed on to EnumerateMutableItems.
        return JoinWithSeparator(StringTableLoader.GetString(32897), clause.OP.StartsWith(StringTableLoader.GetString(34670)), EnumerateMutableItems(clause.Items, clause.OrRelated));
    }

    /// <summary>
    /// The base version always throws NotSupportedException, so a builder that writes mutable items
    /// has to override it.
    /// </summary>
    internal virtual string WriteMutableItem(IMutable item, bool includeMutable)
    {
        throw new NotSupportedException(StringTableLoader.GetString(145218));
    }

    /// <summary>
    /// An MxEntityKey anchor is used as it is, and a UidKey anchor becomes a User entity key with
    /// the same Uid. Any other anchor throws MxQueryValueException for the clause schema.
    /// </summary>
    protected MxEntityKey ResolveEntityKey(IMutable filterClause)
    {
        MxEntityKey key;
        if (filterClause.Anchor is MxEntityKey entityKey)
        {
            key = entityKey;
        }
        else if (filterClause.Anchor is UidKey tmp)
        {
            key = new MxEntityKey(EntityType.User, tmp.Uid);
        }
        else
        {
            throw new MxQueryValueException(filterClause.Schema, StringTableLoader.GetString(6341));
        }

        // A key that has a value but lacks entity type, id or number is replaced by the first key
        // in ModelHelpers.Keys with the same entity type and number. If none matches, the partial
        // key is kept.
        if (key.HasKey)
        {
            // A key with all three parts is complete and stays unchanged.
            if (key.HasEntityType && key.HasId && key.HasNumber)
            { }
            else if (ModelHelpers.Keys.OfType<MxEntityKey>().FirstOrDefault(n => n.EntityType == key.EntityType && n.Number == key.Number) is MxEntityKey found)
            {
                key = found;
            }
        }

        return key;
    }

    /// <summary>
    /// Adds one parameterised comparison, in format 93424, for each part that is present, in the
    /// order type, id, number. The number is skipped when isNumberString is true. If the key has no
    /// parts at all, one condition in format 145249 on the id column is used. The pieces are joined
    /// with 34658. Example: a key with a type and an id but no number gives two joined conditions.
    /// A key with only a number and isNumberString true gives an empty list that still has
    /// HasNumber set, so the result is null.
    /// </summary>
    internal string BuildEntityKeyCondition(MxEntityKey key, string typeField, string idField, string numberField, bool isNumberString)
    {
        if (key == null)
        {
            return null;
        }

        var list = new List<string>();

        if (key.HasEntityType)
        {
            DataColumn column = FindOrAddField(typeField);
            // The entity type enum is passed as its int value to AddFieldParameter.
            list.Add(string.Format(StringTableLoader.GetString(93424), column.Name, AddFieldParameter(column, (int)key.EntityType, StringTableLoader.GetString(145255))));
        }
        if (key.Id != null)
        {
            DataColumn column = FindOrAddField(idField);
            list.Add(string.Format(StringTableLoader.GetString(93424), column.Name, AddFieldParameter(column, key.Id, StringTableLoader.GetString(145255))));
        }
        if (key.HasNumber && isNumberString == false)
        {
            DataColumn column = FindOrAddField(numberField);
            list.Add(string.Format(StringTableLoader.GetString(93424), column.Name, AddFieldParameter(column, key.Number, StringTableLoader.GetString(145255))));
        }

        if (list.Count == 0 && key.HasEntityType == false && key.HasId == false && key.HasNumber == false)
        {
            list.Add(string.Format(StringTableLoader.GetString(145249), FindOrAddField(idField).Name));
        }

        if (list.Count > 0)
        {
            return JoinNonEmpty(StringTableLoader.GetString(34658), System.Linq.Enumerable.AsEnumerable(list));
        }

        return null;
    }

    /// <summary>
    /// Zero position and indent mean AppendIndentedLine writes no extra trailing line.
    /// </summary>
    public void AppendBlock(StringBuilder builder, string format)
    {
        AppendIndentedLine(builder, format, 0, 0);
    }

    /// <summary>
    /// A null or empty format leaves the builder untouched. Otherwise the method writes a line with
    /// 145278, then the format, then a line with 29854.
    /// </summary>
    public void AppendIndentedLine(StringBuilder builder, string format, int insertPosition, int insertIndent)
    {
        if (string.IsNullOrEmpty(format))
        {
            return;
        }
        builder = builder.AppendLine(StringTableLoader.GetString(145278));

        builder.Append(format);

        builder = builder.AppendLine(StringTableLoader.GetString(29854));

        // The extra line is written only when insertPosition > 0 and insertIndent >= 0. Format
        // 145152 gets insertIndent as its first argument and insertPosition as its second.
        // Example: position 3 with indent 2 writes it, and position 0 skips it.
        if (insertPosition > 0 && insertIndent >= 0)
        {
            builder.Append(StringTableLoader.GetString(16626));
            builder.AppendFormat(StringTableLoader.GetString(145152), insertIndent, insertPosition);
            builder.AppendLine(StringTableLoader.GetString(29854));
        }
    }

    public void AppendColumnList(StringBuilder builder, string direction, params string[] fields)
    {
        var tmpExpression = new StringBuilder(1024);
        var firstSubField = true;
        foreach (var fieldEx in fields)
        {
            DataColumn column = FindOrAddField(fieldEx);
            if (column == null)
            {
                continue;
            }

            var expression = FormatOrderTerm(column, direction);
            if (expression == null)
            {
                continue;
            }
            if (!firstSubField)
            {
                tmpExpression.AppendLine(StringTableLoader.GetString(30457));
            }
            else
            {
                firstSubField = false;
            }

            tmpExpression.Append(StringTableLoader.GetString(16626));
            tmpExpression.Append(expression);
        }

        this.AppendIndentedLine(builder, tmpExpression.ToString(), 0, 0);
    }

    /// <summary>
    /// A code that MxFunction.Create accepts becomes a functional property. Otherwise
    /// FieldCode.ParseScode reads a property code and, through ref, leaves any remainder in
    /// packPropertyCode.
    /// </summary>
    internal MxFieldSchema ResolveSortField(MxMultiValueSchema parous, string packPropertyCode)
    {
        MxFunction propertyFunc = MxFunction.Create(parous.AContext, packPropertyCode);

        MxFieldSchema property;

        if (propertyFunc != null)
        {
            property = parous.CreateFunctionalProperty(parous.AContext, propertyFunc);
        }
        else
        {
            property = parous.GetProperty(FieldCode.ParseScode(ref packPropertyCode, parous.Code.ID));
        }

        // Null or unsortable results come back unchanged; BuildOrderByClause decides which
        // exception to raise.
        if (property == null || property.Sortable == false)
        {
            return property;
        }

        // A nested multi-value property is resolved again with the remainder, so a path descends
        // one schema level per call.
        if (property is MxMultiValueSchema m)
        {
            // If no remainder is left, the nested schema's DefaultProperty is used for the next
            // step.
            if (packPropertyCode == null)
            {
                packPropertyCode = m.DefaultProperty;
            }

            property = ResolveSortField(m, packPropertyCode);
        }

        return property;
    }

    /// <summary>
    /// Returns null when there is no read option or no sort order. Otherwise it returns the terms
    /// joined like AppendColumnList, each prefixed with 16626 and separated by a 30457 line.
    /// </summary>
    public string BuildOrderByClause(MxMultiValueSchema schema, ReadOption readOption)
    {
        if (readOption == null || readOption.HasSortOrder == false)
        {
            return null;
        }

        var expression = new StringBuilder(1024);
        var firstSubField = true;

        foreach (ReadOption.FieldSortOrder keyPair in readOption.SortOrder)
        {
            string subTmpExpression;

            var tmpField = ResolveSortField(schema, keyPair.Field);

            if (tmpField != null)
            {
                // A resolved field that is not sortable fails here with OrderByUnsupportedProperty
                // instead of producing a term.
                if (!tmpField.Sortable)
                {
                    throw new MxOrderByPropertyException(ErrorCode.OrderByUnsupportedProperty, tmpField, keyPair);
                }

                subTmpExpression = BuildSortExpression(tmpField, keyPair);
            }
            // 일반 필드 처리
            else if (ModelHelpers.SysString.Equal(keyPair.Field, StringTableLoader.GetString(145193)))
            {
                // A field that matches no schema property but equals string 145193 maps to the
                // fixed expression 27601 with the requested direction. Any other unresolved name
                // throws OrderByUnknownProperty.
                subTmpExpression = JoinWithDirection(StringTableLoader.GetString(27601), keyPair.Direction);
            }
            else
            {
                throw new MxOrderByPropertyException(ErrorCode.OrderByUnknownProperty, null, keyPair);
            }

            if (subTmpExpression != null)
            {
                if (!firstSubField)
                {
                    expression.AppendLine(StringTableLoader.GetString(30457));
                }
                else
                {
                    firstSubField = false;
                }
                expression.Append(StringTableLoader.GetString(16626));
                expression.Append(subTmpExpression);
            }
        }

        return expression.ToString();
    }

    /// <summary>
    /// Without a sub-property, the schema's own column is used. A sub-property is accepted only for
    /// a UidKeySchema when it equals 11270; its column name is then format 145202 applied to the
    /// schema code ID. A missing column in that branch throws OrderByUnsupportedSubproperty. A
    /// missing column in the plain branch throws OrderByInvalid.
    /// </summary>
    internal virtual string BuildSortExpression(MxFieldSchema property, ReadOption.FieldSortOrder option)
    {
        string subfieldName = property.Code.ParseSubProperty(option.Field);

        DataColumn expressionEx;

        if (subfieldName == null)
        {
            expressionEx = FindFieldBySchema(property);
        }
        else
        {
            if (!(property is UidKeySchema) || !ModelHelpers.SysString.Equals(subfieldName, StringTableLoader.GetString(11270)))
            {
                throw new MxOrderByPropertyException(ErrorCode.OrderByUnsupportedSubproperty, property, option);
            }

            expressionEx = FindOrAddField(string.Format(StringTableLoader.GetString(145202), property.Code.ID));

            if (expressionEx == null)
            {
                throw new MxOrderByPropertyException(ErrorCode.OrderByUnsupportedSubproperty, property, option);
            }
        }

        return expressionEx != null
            ? FormatOrderTerm(expressionEx, option.Direction)
            : throw new MxOrderByPropertyException(ErrorCode.OrderByInvalid, property, option);
    }

    /// <summary>
    /// Builds a sort order whose field is the schema's own code ID, so the term comes from
    /// BuildSortExpression's rules.
    /// </summary>
    internal string BuildDirectionalSort(MxFieldSchema property, string direction)
    {
        return BuildSortExpression(property, new ReadOption.FieldSortOrder(property.Code.ID, direction));
    }

    /// <summary>
    /// Columns with a negative Ordinal are written by Name; all others are written by AliasOrName.
    /// </summary>
    internal string FormatOrderTerm(DataColumn expressionEx, string direction)
    {
        if (expressionEx.Ordinal < 0)
        {
            return JoinWithDirection(expressionEx.Name, direction);
        }
        else
        {
            return JoinWithDirection(expressionEx.AliasOrName, direction);
        }
    }

    /// <summary>
    /// The direction is appended after 29854. A null or empty direction returns the expression
    /// unchanged.
    /// </summary>
    internal string JoinWithDirection(string sqlExpression, string direction)
    {
        if (string.IsNullOrEmpty(direction) == false)
        {
            return sqlExpression + StringTableLoader.GetString(29854) + direction;
        }
        else
        {
            return sqlExpression;
        }
    }

    #endregion

    #region Value Clause

    /// <summary>
    /// A clause without a value reports oneOfNull true and values null. Otherwise oneOfNull is true
    /// when any item lacks a key. Example: items [k1, empty] give oneOfNull true and values [k1],
    /// and all-empty items give oneOfNull true and values null.
    /// </summary>
    public void SplitNullItems<T>(ValueClause<T> valueClause, out bool oneOfNull, out IEnumerable<T> values) where T : MxKey
    {
        if (valueClause.HasValue == false)
        {
            oneOfNull = true;
            values = null;
            return;
        }

        oneOfNull = valueClause.Items.Exists(v => v.HasKey == false);

        // This is a deferred Where over Items, so each later Any, Count or First enumerates Items
        // again.
        values = valueClause.Items.Where(i => i.HasKey == true);

        if (values.Any() == false)
        {
            values = null;
        }
    }

    /// <summary>
    /// Errors are returned rather than thrown, and the builder is left unchanged whenever the
    /// result is not Ok.
    /// </summary>
    public ErrorCode AppendValueCondition<T>(StringBuilder builder, string field, KeySchema schema, string op, bool oneOfNull, IEnumerable<T> values, Func<T, string> valueFormatter)
    {
        var tmpExpressionRtn = ErrorCode.Ok;

        if (op == StringTableLoader.GetString(18245) || op == StringTableLoader.GetString(18241))
        {
            // For the single-value operators, any null item makes the whole condition a null
            // check, and the keyed values are ignored. More than one value gives
            // NotSupportedValue.
            if (values == null || oneOfNull)
            {
                if (schema.Nullable)
                {
                    builder.Append(NullCheckCondition(op, field));
                }
                else
                {
                    tmpExpressionRtn = ErrorCode.QueryNullValue;
                }
            }
            else if (values.Count() == 1)
            {
                builder.Append(EqualityCondition(op, field, values.First(), valueFormatter));
            }
            else
            {
                tmpExpressionRtn = ErrorCode.NotSupportedValue;
            }
        }
        else if (op == StringTableLoader.GetString(18253) || op == StringTableLoader.GetString(18249))
        {
            // For the list operators, having no values at all means a null check. Operator 18253
            // maps to 18245 for that check, and 18249 maps to 18241.
            if (values == null)
            {
                if (schema.Nullable)
                {
                    builder.Append(NullCheckCondition(op == StringTableLoader.GetString(18253) ? StringTableLoader.GetString(18245) : StringTableLoader.GetString(18241), field));
                }
                else
                {
                    tmpExpressionRtn = ErrorCode.QueryNullValue;
                }
            }
            else if (oneOfNull)
            {
                if (schema.Nullable)
                {
                    // Mixed null and keyed items produce a null check with 18245 and a list with
                    // 18253, whatever op is. Whether op equals 18249 is passed as the flag to
                    // AppendJoinedClauses with separator 32897.
                    IEnumerable<string> expressions = new List<string>
                    {
                        NullCheckCondition(StringTableLoader.GetString(18245), field),
                        InCondition(StringTableLoader.GetString(18253), field, values, valueFormatter)
                    };
                    AppendJoinedClauses(builder, StringTableLoader.GetString(32897), op == StringTableLoader.GetString(18249), expressions);
                }
                else
                {
                    tmpExpressionRtn = ErrorCode.QueryNullValue;
                }
            }
            else
            {
                builder.Append(InCondition(op, field, values, valueFormatter));
            }
        }
        else
        {
            tmpExpressionRtn = ErrorCode.QueryInvalidOperator;
        }

        return tmpExpressionRtn;
    }

    /// <summary>
    /// Follows the same decision table as AppendValueCondition but returns the text. Every error
    /// throws SqlFieldQueryException with no clause, and an unknown operator throws before any text
    /// is built.
    /// </summary>
    public string BuildValueCondition<T>(string fieldName, KeySchema source, string op, bool oneOfNull, IEnumerable<T> values, Func<T, string> valueFormatter)
    {
        string tmpStrRtv = null;
        var errorCode = ErrorCode.Ok;

        if (op == StringTableLoader.GetString(18245) || op == StringTableLoader.GetString(18241))
        {
            if (values == null || oneOfNull)
            {
                if (source.Nullable)
                {
                    tmpStrRtv = NullCheckCondition(op, fieldName);
                }
                else
                {
                    errorCode = ErrorCode.QueryNullValue;
                }
            }
            else if (values.Count() == 1)
            {
                tmpStrRtv = EqualityCondition(op, fieldName, values.First(), valueFormatter);
            }
            else
            {
                errorCode = ErrorCode.NotSupportedValue;
            }
        }
        else if (op == StringTableLoader.GetString(18253) || op == StringTableLoader.GetString(18249))
        {
            if (values == null)
            {
                if (source.Nullable)
                {
                    tmpStrRtv = NullCheckCondition(op == StringTableLoader.GetString(18253) ? StringTableLoader.GetString(18245) : StringTableLoader.GetString(18241), fieldName);
                }
                else
                {
                    errorCode = ErrorCode.QueryNullValue;
                }
            }
            else if (oneOfNull)
            {
                if (source.Nullable)
                {
                    IEnumerable<string> tmpExpress = new List<string>
                    {
                        NullCheckCondition(StringTableLoader.GetString(18245), fieldName),
                        InCondition(StringTableLoader.GetString(18253), fieldName, values, valueFormatter)
                    };

                    tmpStrRtv = JoinWithSeparator(StringTableLoader.GetString(32897), op == StringTableLoader.GetString(18249), tmpExpress);
                }
                else
                {
                    errorCode = ErrorCode.QueryNullValue;
                }
            }
            else
            {
                tmpStrRtv = InCondition(op, fieldName, values, valueFormatter);
            }
        }
        else
        {
            throw new SqlFieldQueryException(ErrorCode.QueryInvalidOperator, null);
        }

        if (errorCode != ErrorCode.Ok)
        {
            throw new SqlFieldQueryException(errorCode, null);
        }

        return tmpStrRtv;
    }

    /// <summary>
    /// Operator 18245 selects format 145088; every other operator, including unknown ones, selects
    /// 145108.
    /// </summary>
    protected string NullCheckCondition(string op, string fieldName)
    {
        string tmpRetStr;
        if (op == StringTableLoader.GetString(18245))
        {
            tmpRetStr = string.Format(StringTableLoader.GetString(145088), fieldName);
        }
        else
        {
            tmpRetStr = string.Format(StringTableLoader.GetString(145108), fieldName);
        }

        return tmpRetStr;
    }

    /// <summary>
    /// Operator 18245 selects format 93424 and any other selects 145385; valueFormatter runs
    /// exactly once.
    /// </summary>
    protected string EqualityCondition<T>(string op, string fieldName, T value, Func<T, string> valueFormatter)
    {
        string tmpRetStr;
        if (op == StringTableLoader.GetString(18245))
        {
            tmpRetStr = string.Format(StringTableLoader.GetString(93424), fieldName, valueFormatter(value));
        }
        else
        {
            tmpRetStr = string.Format(StringTableLoader.GetString(145385), fieldName, valueFormatter(value));
        }

        return tmpRetStr;
    }

    /// <summary>
    /// Values are formatted one by one and joined with 30457. An empty sequence would give an empty
    /// list; SplitNullItems hands callers null in place of an empty sequence.
    /// </summary>
    protected string InCondition<T>(string op, string fieldName, IEnumerable<T> value, Func<T, string> valueFormatter)
    {
        string tmpRetStr;
        if (op == StringTableLoader.GetString(18253))
        {
            tmpRetStr = string.Format(StringTableLoader.GetString(145318), fieldName, string.Join(StringTableLoader.GetString(30457), value.Select(valueFormatter)));
        }
        else
        {
            tmpRetStr = string.Format(StringTableLoader.GetString(145124), fieldName, string.Join(StringTableLoader.GetString(30457), value.Select(valueFormatter)));
        }

        return tmpRetStr;
    }

    /// <summary>
    /// The id column 46830 is required; without it the method throws NotSupportedFieldQuery. Owner
    /// and Column5 are set before BuildRecordIdParameter is passed in as the value formatter.
    /// </summary>
    public virtual void AppendHybridEntityKeyClause(StringBuilder builder, MxHybridEntityKeyClause clause)
    {
        var parameterBuilder = new HybridKeyParameterBuilder();
        parameterBuilder.Owner = this;
        parameterBuilder.Column5 = FindOrAddField(StringTableLoader.GetString(46830));

        if (parameterBuilder.Column5 == null)
        {
            throw new SqlFieldQueryException(ErrorCode.NotSupportedFieldQuery, clause);
        }

        SplitNullItems<MxHybridEntityKey>(clause, out bool oneOfNull, out IEnumerable<MxHybridEntityKey> values);

        var errCode = AppendValueCondition<MxHybridEntityKey>(builder, parameterBuilder.Column5.Name, clause.Schema, clause.OP, oneOfNull, values, parameterBuilder.BuildRecordIdParameter);

        // AppendValueCondition reports failures by return value, so they are turned into an
        // exception here together with the clause.
        if (errCode != ErrorCode.Ok)
        {
            throw new SqlFieldQueryException(errCode, clause);
        }
    }

    #endregion

    #region Value Builder

    public static ColumnBinding CreateHybridFieldAccessor<T>(SqlClauseBuilder builder, KeySchema schema, string entityTypeField, string entityIdField, string numberField) where T : MxHybridEntityKey
    {
        return CreateHybridFieldAccessorByCode<T>(builder, schema.Code.ID, entityTypeField, entityIdField, numberField);
    }

    /// <summary>
    /// Registers the three columns by name in the order type, id, number, each through
    /// GetOrAddField with true.
    /// </summary>
    public static ColumnBinding CreateHybridFieldAccessorByCode<T>(SqlClauseBuilder builder, string schemaCode, string entityTypeField, string entityIdField, string numberField) where T : MxHybridEntityKey
    {
        return new HybridFieldAccessor<T>(schemaCode,
            builder.GetOrAddField(entityTypeField, true),
            builder.GetOrAddField(entityIdField, true),
            builder.GetOrAddField(numberField, true));
    }

    /// <summary>
    /// The default value comes from CreateNumericAccessorForScope's nullability rule.
    /// </summary>
    public NumericAccessor CreateNumericAccessor(NumericSchema schema, IScope scope) =>
        CreateNumericAccessorForScope(schema, scope, GetOrAddFieldBySchema(schema, true));

    /// <summary>
    /// An explicit default bypasses the DefaultMode and nullability rule.
    /// </summary>
    public NumericAccessor CreateNumericAccessorWithDefault(NumericSchema schema, IScope scope, double? defaultValue) =>
        CreateNumericAccessorWithValue(schema, scope, GetOrAddFieldBySchema(schema, true), defaultValue);

    public NumericAccessor CreateNumericAccessorForScope(NumericSchema schema, IScope scope,
        DataColumn tableRelation)
    {
        double? defaultValue;
        // The default is 0 only when DefaultMode is off and the schema is not nullable. Example:
        // DefaultMode false with a non-nullable schema gives 0, and DefaultMode true gives null.
        if (!DefaultMode && !schema.Nullable)
        {
            defaultValue = 0;
        }
        else
        {
            defaultValue = null;
        }

        return CreateNumericAccessorWithValue(schema, scope, tableRelation, defaultValue);
    }

    public NumericAccessor CreateNumericAccessorWithValue(NumericSchema schema, IScope scope,
        DataColumn tableRelation, double? defaultValue)
    {
        return new NumericAccessor(schema, tableRelation)
        {
            DefaultValue = defaultValue,
        };
    }

    public StringAccessor CreateStringAccessor(StringSchema schema) =>
        CreateStringAccessorForSchema(schema, GetOrAddFieldBySchema(schema, true));

    public StringAccessor CreateStringAccessorWithDefault(StringSchema schema, string defaultValue) =>
        CreateStringAccessorWithValue(schema, GetOrAddFieldBySchema(schema, true), defaultValue);

    /// <summary>
    /// The getter and setter are installed after the accessor is built with its rule-based default.
    /// </summary>
    public StringAccessor CreateStringAccessorWithCallbacks(StringSchema schema, DataColumn tableRelation, Func<int, object> invoker, Action<int, object> setter)
    {
        var tmpExpression = CreateStringAccessorForSchema(schema, tableRelation);

        tmpExpression.SetGetter(invoker);
        tmpExpression.SetSetter(setter);

        return tmpExpression;
    }

    public StringAccessor CreateStringAccessorForSchema(StringSchema schema, DataColumn tableRelation)
    {
        string defaultValue;
        // Mirrors the numeric rule: string.Empty outside DefaultMode for non-nullable schemas, and
        // null otherwise.
        if (!DefaultMode && !schema.Nullable)
        {
            defaultValue = string.Empty;
        }
        else
        {
            defaultValue = null;
        }

        return CreateStringAccessorWithValue(schema, tableRelation, defaultValue);
    }

    public StringAccessor CreateStringAccessorWithValue(StringSchema schema, DataColumn tableRelation, string defaultValue)
    {
        return new StringAccessor(schema, tableRelation)
        {
            DefaultValue = defaultValue,
        };
    }

    public ColumnBinding CreateKeyFieldAccessor(KeySchema schema, string typeField, string idField, string numberField)
    {
        // The cast throws InvalidCastException if the KeySchema is not an MxFieldSchema.
        return new EntityKeyFieldMapping((MxFieldSchema)schema, GetOrAddField(typeField, true), GetOrAddField(idField, true), GetOrAddField(numberField, true));
    }

    public virtual void AppendInt64KeyClause(StringBuilder builder, MxInt64KeyClause clause)
    {
        // The binding reads each key's Value and writes the clause SQL straight into the builder.
        new DelegateValueBinding<MxInt64KeyClause, MxInt64KeyBase>(this, (MxFieldSchema)clause.Schema)
        {
            GetValue = f => f.Value,
        }.AppendSql(builder, clause);
    }

    public ColumnBinding CreateXmlAccessor(XmlSchema schema, DataColumn column)
    {
        return new XmlAccessor(schema.Code.ID, column);
    }

    public ColumnBinding CreateXmlAccessorDefault(XmlSchema schema)
    {
        return new XmlAccessor(schema.Code.ID, GetOrAddFieldBySchema(schema, true));
    }

    public ColumnBinding CreateInt64KeyAccessor<T>(KeySchema schema) where T : MxInt64KeyBase
    {
        return new Int64KeyAccessor<T>(schema.Code.ID, GetOrAddFieldBySchema(schema, true));
    }

    /// <summary>
    /// Uses the caller's name and column as given; no column is looked up or registered.
    /// </summary>
    public ColumnBinding CreateInt32KeyAccessor<T>(string fieldName, DataColumn column, bool munipulatible = false) where T : MxInt32KeyBase
    {
        return new Int32KeyAccessor<T>(fieldName, column, munipulatible);
    }

    public ColumnBinding CreateInt32KeyAccessorDefault<T>(MxInt32KeySchema schema) where T : MxInt32KeyBase
    {
        // Passes null for the second column.
        return new Int32KeyAccessor<T>(schema, GetOrAddFieldBySchema(schema, true), (DataColumn)null);
    }

    public ColumnBinding CreateInt32KeyAccessorWithColumn<T>(MxInt32KeySchema schema, DataColumn expression) where T : MxInt32KeyBase
    {
        return new Int32KeyAccessor<T>(schema, GetOrAddFieldBySchema(schema, true), expression);
    }

    public ColumnBinding CreateInt32KeyAccessorForScope<T>(KeySchema schema, IScope scope) where T : MxInt32KeyBase
    {
        // DefaultMode always treats the key as nullable; otherwise the schema decides.
        bool tmpNullable = DefaultMode ? true : schema.Nullable;

        DataColumn column = GetOrAddFieldBySchema(schema, true);

        return new Int32KeyAccessor<T>(schema.Code.ID, column, tmpNullable);
    }

    public virtual void AppendEntityKeyClause(StringBuilder builder, MxEntityKeyClause clause)
    {
        // Uses fixed type and id field names 46884 and 46883.
        AppendEntityKeyCondition(builder, clause, StringTableLoader.GetString(46884), StringTableLoader.GetString(46883));
    }

    internal void AppendEntityKeyCondition(StringBuilder builder, MxEntityKeyClause clause, string typeField, string idField)
    {
        string op = clause.OP;

        if (op == StringTableLoader.GetString(18245) || op == StringTableLoader.GetString(18241))
        {
            // The single-value operators accept null Items or at most one item; two or more throw
            // NotSupportedValue.
            if (clause.Items != null && clause.Items.Count > 1)
            {
                throw new SqlFieldQueryException(ErrorCode.NotSupportedValue, clause);
            }
        }
        else if (op != StringTableLoader.GetString(18253) && op != StringTableLoader.GetString(18249))
        {
            // Unlike the other paths, an unknown operator here raises
            // ValrariaDataFieldQueryException on the clause cast to FieldClause.
            throw new ValrariaDataFieldQueryException(ErrorCode.QueryInvalidOperator, (FieldClause)clause);
        }

        // Writing the condition is left to EntityKeyClauseWriter with the chosen field names.
        new EntityKeyClauseWriter(this, typeField, idField).AppendClause(builder, clause);
    }

    #region Support function

    /// <summary>
    /// Operator 18245 appends the formatted value alone, and 18241 wraps it in format 145141. Any
    /// other operator only sets errorCode and leaves the builder unchanged. errorCode is never
    /// reset to Ok, so the caller must start it at Ok.
    /// </summary>
    public void AppendSingleValue<T>(StringBuilder builder, string op, T value, Func<T, string> valueFormatter, ref ErrorCode errorCode)
    {
        if (op == StringTableLoader.GetString(18245))
        {
            builder.Append(valueFormatter(value));
        }
        else if (op == StringTableLoader.GetString(18241))
        {
            builder.AppendFormat(StringTableLoader.GetString(145141), valueFormatter(value));
        }
        else
        {
            errorCode = ErrorCode.QueryInvalidOperator;
        }
    }

    /// <summary>
    /// One pass counts the whole sequence and keeps the first element. Exactly one value is
    /// required: an empty sequence or two values set NotSupportedValue and append nothing.
    /// </summary>
    public void AppendSingleValueFromSequence<T>(StringBuilder builder, string op, IEnumerable<T> values, Func<T, string> valueFormatter, ref ErrorCode errorCode)
    {
        int count = 0;
        T firstValue = default(T);

        foreach (var value in values) { if (count == 0) firstValue = value; count++; }

        if (count != 1)
        {
            errorCode = ErrorCode.NotSupportedValue;
            return;
        }

        this.AppendSingleValue(builder, op, firstValue, valueFormatter, ref errorCode);
    }

    #endregion
    #endregion
}
