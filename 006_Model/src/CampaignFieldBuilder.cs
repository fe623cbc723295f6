/*
 * Builds SQL for campaign queries on top of SchemaFieldBuilder by overriding how fields map to
 * column bindings, value text, qualified names and column lists. It also adds its own WHERE and
 * phrase-search logic. ToSqlWithOption combines the caller's clause, a fixed condition on one
 * field and an optional favorite-list filter. Phrase clauses go through PhraseTermHandler, which
 * splits terms between its own word formatter and a phrase search runner created on first use;
 * BuildPhraseClause then turns each side's result into a separate condition.
 */
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

internal class CampaignFieldBuilder : SchemaFieldBuilder
{
    #region Property-level Operations

    internal override SecureRecordBase.ColumnBinding ResolveFieldType(MxFieldSchema field, IScope scope)
    {
        // Checks run in order and the first match wins. Codes are tested with Equals or Any
        // against table strings, and only the currency branch tests the schema type, so a currency
        // field whose code matches an earlier test takes that earlier binding.
        if (field.Code.Equals(StringTableLoader.GetString(16879)))
        {
            return CampaignKeyExpression(field as KeySchema);
        }
        if (field.Code.Any(StringTableLoader.GetString(30895)))
        {
            return CreateInt64KeyAccessor<CampaignTemplateKey>(field as KeySchema);
        }
        if (field.Code.Equals(StringTableLoader.GetString(16462)))
        {
            return CreateStringColumn(field as StringSchema);
        }
        if (field.Code.Any(StringTableLoader.GetString(28602)))
        {
            return CreateModifyDateField(field as DateTimeSchema, scope);
        }
        if (field.Code.Any(StringTableLoader.GetString(17609)))
        {
            return BuildDateTime(field as DateTimeSchema, scope);
        }
        if (field is CurrencySchema)
        {
            return CreateFunctionalCurrencyField(field as CurrencySchema, scope);
        }
        return base.ResolveFieldType(field, scope);
    }

    internal SecureRecordBase.ColumnBinding CampaignKeyExpression(KeySchema field)
    {
        return BuildEntityKeyRange<CampaignKey>(field, StringTableLoader.GetString(41070), StringTableLoader.GetString(41077));
    }

    internal ModifyDateField CreateModifyDateField(DateTimeSchema field, IScope scope)
    {
        // Passes null as the last-modify column, so colLastModifyDate on the result stays null;
        // the scope argument is not passed on.
        return new ModifyDateField(field, GetOrAddField(StringTableLoader.GetString(33634), true), null);
    }
    #endregion

    public CampaignFieldBuilder(IAccessContext context, SqlCommand sqlCommand, string tableCode = "CMP") : base(context, sqlCommand, tableCode) { 
    // Set after the base constructor has run, so it replaces whatever value the base leaves in
    // ExpandScope.
    ExpandScope = true;

    }

    /// <summary>
    /// Two field codes get fixed table strings as their value text; every other field uses the base
    /// formatting.
    /// </summary>
    protected override string FormatValue(MxFieldSchema field)
    {
        if (field.Code.Any(StringTableLoader.GetString(30895)))
        {
            return StringTableLoader.GetString(33458);
        }
        if (field.Code.Equals(StringTableLoader.GetString(52229)))
        {
            return StringTableLoader.GetString(28536);
        }
        return base.FormatValue(field);
    }

    protected override string QualifyName(MxFieldSchema field, ref string name)
    {
        // Seven names are returned unchanged, two are swapped for fixed replacements, and all
        // others go to the base; the ref name is not reassigned here.
        if (name == StringTableLoader.GetString(28594)
            || name == StringTableLoader.GetString(84749)
            || name == StringTableLoader.GetString(84759)
            || name == StringTableLoader.GetString(84861)
            || name == StringTableLoader.GetString(27964)
            || name == StringTableLoader.GetString(84761)
            || name == StringTableLoader.GetString(84799))
        {
            return name;
        }
        if (name == StringTableLoader.GetString(43960))
        {
            return StringTableLoader.GetString(43883);
        }
        if (name == StringTableLoader.GetString(43850))
        {
            return StringTableLoader.GetString(43783);
        }
        return base.QualifyName(field, ref name);
    }

    public override List<SecureRecordBase.DataColumn> BuildColumnSpecs(MxFieldSchema field)
    {
        if (field.Code.Any(StringTableLoader.GetString(16879)))
        {
            // Matching codes get three columns: two looked-up fields and a tableless SmallInt
            // column whose value is the Campaign entity type formatted with a table format string,
            // so the type is supplied without being read from a table.
            return new List<SecureRecordBase.DataColumn>(3)
                                        {
                                            FindOrAddField(StringTableLoader.GetString(43809)),
                                            FindOrAddField(StringTableLoader.GetString(43806)),
                                            new SecureRecordBase.TablelessDataColumn((EntityType.Campaign).ToString(StringTableLoader.GetString(24716)), StringTableLoader.GetString(34304), -1, System.Data.SqlDbType.SmallInt, false, -1)
                                        };
        }
        return base.BuildColumnSpecs(field);
    }

    protected override SecureRecordBase.DataColumn CreateField(string name, int index)
    {
        // Pure pass-through to the base, as are ResolveGroupColumn and BuildSortExpression below.
        return base.CreateField(name, index);
    }

    protected override string ResolveGroupColumn(MxFieldSchema field)
    {
        return base.ResolveGroupColumn(field);
    }

    #region Where Clause

    public override string ToSqlWithOption(Clause clause, ReadOption option)
    {
        var conditions = new List<string>();
        if (clause != null)
        {
            conditions.Add(ToSql(clause));
        }

        // Added whether or not a clause was given, so with a null clause and no favorite list the
        // result is this condition alone.
        conditions.Add(string.Format(StringTableLoader.GetString(84681), FindOrAddField(StringTableLoader.GetString(42967)).Name));

        if (option != null && option.HasFavoriteList)
        {
            conditions.Add(BuildFavoriteListFilter(option.FavoriteListKeys));
        }

        // Conditions are joined with a table separator string in a fixed order: the clause text,
        // then the fixed condition, then the favorite-list filter.
        return SqlClauseBuilder.JoinNonEmpty(StringTableLoader.GetString(34658), conditions);
    }

    public override void AppendPhraseClause(StringBuilder builder, PhraseClause clause)
    {
        builder.Append(BuildPhraseClause(clause));
    }

    public string BuildPhraseClause(PhraseClause clause)
    {
        var conditions = new List<string>(4);
        var phraseWithFormula = new PhraseTermHandler(this);
        // Dispatches each term through the Handlers table, which fills the handler's own
        // expression and, for most codes, the phrase search runner.
        phraseWithFormula.ProcessClause(clause);

        var colExpression = phraseWithFormula.GetHandlerKey();
        // Checked right after GetHandlerKey, so an error from processing or key building stops the
        // query with QueryPhraseException before any SQL is returned.
        if (phraseWithFormula.LastErrorCode != ErrorCode.None)
        {
            throw new QueryPhraseException(phraseWithFormula.LastErrorCode, clause, StringTableLoader.GetString(345));
        }

        if (string.IsNullOrEmpty(colExpression) == false)
        {
            conditions.Add(string.Format(StringTableLoader.GetString(84690), colExpression, FindOrAddField(StringTableLoader.GetString(46884)).Name, FindOrAddField(StringTableLoader.GetString(46883)).Name));
        }

        // ReadPhraseText copies any runner error into LastErrorCode and returns null, which is why
        // the error check is repeated after it.
        colExpression = phraseWithFormula.ReadPhraseText();

        if (phraseWithFormula.LastErrorCode != ErrorCode.None) throw new QueryPhraseException(phraseWithFormula.LastErrorCode, clause, StringTableLoader.GetString(345));

        if (string.IsNullOrEmpty(colExpression) == false)
        {
            // The runner's expression is formatted with four field names, while the handler's
            // expression above uses two.
            conditions.Add(string.Format(StringTableLoader.GetString(84403), colExpression, FindOrAddField(StringTableLoader.GetString(46210)).Name, FindOrAddField(StringTableLoader.GetString(46228)).Name, FindOrAddField(StringTableLoader.GetString(85911)).Name, FindOrAddField(StringTableLoader.GetString(85926)).Name));
        }

        if (conditions.Count == 0)
        {
            // When neither side produced an expression, a fixed table string is returned instead
            // of a join of nothing.
            return StringTableLoader.GetString(85931);
        }

        return SqlClauseBuilder.JoinNonEmpty(StringTableLoader.GetString(34658), conditions);
    }
    #endregion

    internal override string BuildSortExpression(MxFieldSchema field, ReadOption.FieldSortOrder sortOrder)
    {
        return base.BuildSortExpression(field, sortOrder);
    }

    #region class DateTimeValue

    internal class ModifyDateField : SqlClauseBuilder.DateTimeClause2
    {
        /// <summary>
        /// Extra column kept next to the base date column; ReadInto below does not read it.
        /// </summary>
        private SecureRecordBase.DataColumn lastModifyDateColumn;

        public SecureRecordBase.DataColumn colLastModifyDate
        {
            get
            {
                return lastModifyDateColumn;
            }
            protected set
            {
                lastModifyDateColumn = value;
            }
        }

        public ModifyDateField(DateTimeSchema schema, SecureRecordBase.DataColumn column, SecureRecordBase.DataColumn lastModifyDate)
            : base(schema, column, false)
        {
            colLastModifyDate = lastModifyDate;
        }

        /// <summary>
        /// Assign data reader to MQL Value object.
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="value"></param>
        public override void ReadInto(Func<int, object> reader, IValue value)
        {
            // Defers entirely to the base, so the value comes only from the column given to the
            // base constructor.
            base.ReadInto(reader, value);
        }
    }
    #endregion

    #region PhraseTermHandler

    internal class PhraseTermHandler : UdfPhraseBuilder<CampaignFieldBuilder>
    {
        /// <summary>
        /// Created by the first AddTerm and reused for later terms. It stays null if no term
        /// reaches AddTerm, and ReadPhraseText then returns null.
        /// </summary>
        protected AbEntryQuery.PhraseSearchRunner termBuffer;

        public PhraseTermHandler(CampaignFieldBuilder builder) : base(builder, ClientType.Campaign)
        {
            // Every listed term code except the first goes to the phrase search runner, as do
            // unknown codes through AppendSqlWhere.
            Handlers.Add(StringTableLoader.GetString(85937), FormatTermWords);
            Handlers.Add(StringTableLoader.GetString(85946), AddTerm);
            Handlers.Add(StringTableLoader.GetString(49495), AddTerm);
            Handlers.Add(StringTableLoader.GetString(17855), AddTerm);
            Handlers.Add(StringTableLoader.GetString(54347), AddTerm);
            Handlers.Add(StringTableLoader.GetString(54589), AddTerm);
            Handlers.Add(StringTableLoader.GetString(54564), AddTerm);
        }

        public string ReadPhraseText()
        {
            var buffer = termBuffer;
            if (buffer != null)
            {
                var colExpression = termBuffer.GetHandlerKey();
                if (termBuffer.LastErrorCode == ErrorCode.None)
                {
                    return colExpression;
                }

                // Copies the runner's error code so that BuildPhraseClause sees it through
                // LastErrorCode.
                LastErrorCode = termBuffer.LastErrorCode;
            }

            return null;
        }

        protected override void AppendSqlWhere(PhraseClause.Term term)
        {
            AddTerm(term);
        }

        protected void FormatTermWords(PhraseClause.Term term)
        {
            // Makes two passes over the same term: quoted words use one format and unquoted words
            // another. Words for which ContainsValue matches the table string are left out of both
            // passes.
            AddFilteredTerm(term, text => string.Format(StringTableLoader.GetString(85842), text), word => word.Quoted && !ContainsValue(StringTableLoader.GetString(85829), word.Value));
            AddFilteredTerm(term, text => string.Format(StringTableLoader.GetString(85705), text), word => !word.Quoted && !ContainsValue(StringTableLoader.GetString(85829), word.Value));
        }

        protected void AddTerm(PhraseClause.Term term)
        {
            if (termBuffer == null)
            {
                // Built with this handler's Session, so all runner terms from one clause share a
                // single runner.
                termBuffer = new AbEntryQuery.PhraseSearchRunner(Session);
            }
            termBuffer.DispatchTerm(term);
        }
    }
    #endregion 

}
