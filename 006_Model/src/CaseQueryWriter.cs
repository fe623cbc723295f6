/*
 * Builds SQL for querying case records. It maps field schemas to column bindings, column names to
 * typed data columns, and clause objects to WHERE text, all keyed by strings that
 * StringTableLoader returns for numeric ids. Each writer is created over a SqlCommand and a table
 * alias, and its overrides plug into UdfFieldQueryBase. FindOrAddField, GetOrAddField and
 * GetOrCreateField register columns and joined sources on the writer, so later references reuse
 * them. ToSqlWithOption joins a mode-dependent condition, the caller's clause, a favorites filter
 * and an access filter, and the nested PhraseTermParser turns free-text phrase terms into filters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;

/// <summary>
/// Query writer for case rows; every column or alias name it uses is fetched from StringTableLoader
/// at the point of use rather than held as a literal.
/// </summary>
internal class CaseQueryWriter : UdfFieldQueryBase
{
    /// <summary>
    /// Each row pairs a lower-cased member-name id (column 0) with a column-name id (column 1) for
    /// ResolveColumnName. Several keys share a target, e.g. 46883 and 65737 both resolve to 67531,
    /// and 46884 and 65729 both resolve to 67523. A lookup of the string for 41054 returns the
    /// string for 33732.
    /// </summary>
    private static readonly int[,] ColumnNameIds =
    {
        { 41054, 33732 }, { 46814, 33748 }, { 46883, 67531 }, { 65737, 67531 }, { 66707, 67355 },
        { 67551, 35875 }, { 46228, 36259 }, { 29200, 16571 }, { 46097, 43934 }, { 49812, 43934 },
        { 82804, 33185 }, { 65550, 67283 }, { 65611, 28339 }, { 65628, 67298 }, { 66715, 33770 },
        { 46094, 33485 }, { 65703, 33684 }, { 66744, 33701 }, { 46192, 33707 }, { 46725, 33634 },
        { 66638, 33785 }, { 52229, 18395 }, { 44029, 43850 }, { 66649, 67319 }, { 96613, 82587 },
        { 46830, 33363 }, { 65712, 33808 }, { 29187, 16566 }, { 89354, 31943 }, { 65694, 29369 },
        { 29213, 28691 }, { 29220, 28698 }, { 29194, 28693 }, { 65604, 67379 }, { 65602, 67385 },
        { 65633, 67270 }, { 65662, 67363 }, { 46884, 67523 }, { 65729, 67523 }, { 46210, 36249 },
        { 67565, 35889 }, { 65642, 67279 }, { 65615, 28327 }, { 72709, 70255 }, { 46756, 36174 },
        { 66730, 33764 }, { 31882, 32036 }, { 44003, 43960 }, { 66678, 67212 }, { 66563, 67225 }
    };

    /// <summary>
    /// Field ids that OnBeforeBuild requires, in this order, only when a resolver is requested.
    /// </summary>
    private static readonly int[] ResolverFieldIds =
    {
        41054, 46814, 65712, 46210, 67551, 67565, 46228, 29187, 89354, 65694, 29200, 29213,
        29220, 29194, 65604, 65602, 65615, 65611, 65628, 65633, 66715, 66744, 46094, 46192,
        72709, 46725, 46756, 49812, 65642, 65662, 31882, 65550, 82804, 65703
    };

    /// <summary>
    /// The base receives the string for id 20725 together with the alias, which defaults to "C" and
    /// is the outer name that the join and filter format strings below receive through
    /// ClauseContext.AliasOrName.
    /// </summary>
    public CaseQueryWriter(IAccessContext context, SqlCommand command, string alias = "C")
        : base(context, command, StringTableLoader.GetString(20725), alias)
    {
        ExpandScope = true;
    }

    /// <summary>
    /// Compares value with the string for each id in turn using string ==, which is ordinal, and
    /// stops at the first match; an empty id list yields false.
    /// </summary>
    private static bool IsAnyOf(string value, params int[] stringIds)
    {
        foreach (int id in stringIds)
        {
            if (value == StringTableLoader.GetString(id))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Three sort codes get custom terms. The second and third each emit two order terms joined by
    /// the separator string 30457, and both terms take the same direction. FindOrAddField registers
    /// a column that is not yet selected so the ORDER BY can name it. Other codes go to the base.
    /// </summary>
    internal override string BuildSortExpression(MxFieldSchema msch, ReadOption.FieldSortOrder fo)
    {
        if (msch.Code.Any(new[] { StringTableLoader.GetString(96887) }))
            return FormatOrderTerm(FindOrAddField(StringTableLoader.GetString(67523)), fo.Direction);

        if (msch.Code.Equals(StringTableLoader.GetString(16879)))
            return FormatOrderTerm(FindOrAddField(StringTableLoader.GetString(67523)), fo.Direction) + StringTableLoader.GetString(30457) + FormatOrderTerm(FindOrAddField(StringTableLoader.GetString(67531)), fo.Direction);

        if (msch.Code.Any(new[] { StringTableLoader.GetString(29329) }))
            return FormatOrderTerm(FindOrAddField(StringTableLoader.GetString(33732)), fo.Direction) + StringTableLoader.GetString(30457) + FormatOrderTerm(FindOrAddField(StringTableLoader.GetString(33748)), fo.Direction);

        return base.BuildSortExpression(msch, fo);
    }

    public override void AppendPhraseClause(StringBuilder sql, PhraseClause cond)
    {
        // The phrase SQL is built by BuildPhraseSql, which can throw QueryPhraseException; nothing
        // is appended when it does.
        sql.Append(BuildPhraseSql(cond));
    }

    /// <summary>
    /// Runs one PhraseTermParser over the clause and collects up to two alternatives. The word
    /// filters the parser accumulated are wrapped in format 84690 with fields 46884 and 46883. The
    /// phrase search stored by the parser is wrapped in format 84403 with fields 46210, 67551,
    /// 67565 and 46228. The parser's LastErrorCode is checked after each step and turns any non-AOK
    /// value into QueryPhraseException.
    /// </summary>
    public string BuildPhraseSql(PhraseClause cond)
    {
        List<string> orClauses = new List<string>(4);

        var psb = new PhraseTermParser(this);
        psb.ProcessClause(cond);

        var sql = psb.GetHandlerKey();
        if (ErrorCode.AOK != psb.LastErrorCode)
            throw new QueryPhraseException(psb.LastErrorCode, cond, StringTableLoader.GetString(345));

        if (!string.IsNullOrEmpty(sql))
            orClauses.Add(string.Format(StringTableLoader.GetString(84690),
                       sql, FindOrAddField(StringTableLoader.GetString(46884)).Name, FindOrAddField(StringTableLoader.GetString(46883)).Name));

        // RunPhraseSearch returns null unless a handler stored a phrase clause, so this second
        // alternative exists only for terms that reached SetPhraseClause.
        sql = psb.RunPhraseSearch();

        if (ErrorCode.AOK != psb.LastErrorCode)
            throw new QueryPhraseException(psb.LastErrorCode, cond, StringTableLoader.GetString(345));

        if (!string.IsNullOrEmpty(sql))
            orClauses.Add(string.Format(StringTableLoader.GetString(84403),
                       sql, FindOrAddField(StringTableLoader.GetString(46210)).Name, FindOrAddField(StringTableLoader.GetString(67551)).Name,
                       FindOrAddField(StringTableLoader.GetString(67565)).Name, FindOrAddField(StringTableLoader.GetString(46228)).Name));

        // When neither alternative yields SQL, a fixed string is returned instead of an empty one.
        if (0 == orClauses.Count)
            return StringTableLoader.GetString(85931);
        return SqlClauseBuilder.JoinNonEmpty(StringTableLoader.GetString(34658), orClauses);
    }

    /// <summary>
    /// Dispatches on the field code, and the first match wins. Exact code checks come before the
    /// UdfItemSchema type test and the Match test, so their order decides which builder a schema
    /// gets. Codes 16485 and 16529 share the address-book key range, and 31943 and 29369 share
    /// BuildRefIntegerWithDefault with id 57901. Each cast throws InvalidCastException if the
    /// schema object is not the type its code implies.
    /// </summary>
    internal override SecureRecordBase.ColumnBinding ResolveFieldType(MxFieldSchema msch, IScope scope)
    {
        if (msch.Code.Equals(StringTableLoader.GetString(16879)))
            return CreateCaseKeyColumn((KeySchema)msch);
        else if (msch.Code.Equals(StringTableLoader.GetString(16485)))
            return CreateAbEntryKeyColumn((KeySchema)msch);
        else if (msch.Code.Equals(StringTableLoader.GetString(16529)))
            return CreateAbEntryKeyColumn((KeySchema)msch);
        else if (msch.Code.Equals(StringTableLoader.GetString(29347)))
            return CreateAbEntryRefColumn((KeySchema)msch);
        else if (msch.Code.Equals(StringTableLoader.GetString(67568)))
            return CreateCaseNumberColumn((StringSchema)msch);
        else if (msch.Code.Equals(StringTableLoader.GetString(16875)))
            return CreateStringColumn((StringSchema)msch);
        else if (msch.Code.Equals(StringTableLoader.GetString(29187)))
            return CreateCaseStatusColumn((CaseStatusSchema)msch, scope);
        else if (msch is UdfItemSchema)
            return BuildUdfItems((UdfItemSchema)msch, scope);
        else if (msch.Match(StringTableLoader.GetString(32052)))
            return CreateCaseGroupColumn(StringTableLoader.GetString(32052), scope);
        else if (msch.Code.Equals(StringTableLoader.GetString(16642)))
            return CreateAbEntryPrimaryColumn((AbEntrySchema)msch, scope);
        else if (msch.Code.Equals(StringTableLoader.GetString(16762)))
            return CreateAbEntrySecondaryColumn((AbEntrySchema)msch, scope);
        else if (msch.Code.Equals(StringTableLoader.GetString(31943)))
            return BuildRefIntegerWithDefault((RefIntegerSchema)msch, scope, 57901);
        else if (msch.Code.Equals(StringTableLoader.GetString(29369)))
            return BuildRefIntegerWithDefault((RefIntegerSchema)msch, scope, 57901);
        else
            return base.ResolveFieldType(msch, scope);
    }

    /// <summary>
    /// A key whose code descends from the 67579/16533 path binds to the single column 65729 as a
    /// CaseDefaultKey. Every other case key binds to the 65729/65737 pair, the two fields
    /// OnBeforeBuild always requires.
    /// </summary>
    internal SecureRecordBase.ColumnBinding CreateCaseKeyColumn(KeySchema key)
    {
        if (key.Code.DescentFrom(new string[] { StringTableLoader.GetString(67579), StringTableLoader.GetString(16533) }))
            return BuildEntityKey<CaseDefaultKey>(key, StringTableLoader.GetString(65729));
        return BuildEntityKeyRange<CaseKey>(key, StringTableLoader.GetString(65729), StringTableLoader.GetString(65737));
    }

    /// <summary>
    /// Returns null outside SearchMode, so callers must cope with a missing binding. Otherwise a
    /// separate search-mode AbEntryQuery builds the entity over join alias 85598, the alias
    /// BuildDefaultAccessFilter also registers, and over the 36249/35875 field pair that
    /// BuildColumnSpecs uses for code 80796.
    /// </summary>
    internal SecureRecordBase.ColumnBinding CreateAbEntryPrimaryColumn(AbEntrySchema msch, IScope scope)
    {
        if (!SearchMode)
            return null;
        return new AbEntryQuery(Context, null, StringTableLoader.GetString(17144)) { SearchMode = true }.CreateEntity(this, msch, scope,
            StringTableLoader.GetString(43079), StringTableLoader.GetString(85598),
            string.Format(StringTableLoader.GetString(67471), ClauseContext.AliasOrName, StringTableLoader.GetString(85598)),
            !Context.ImGod, StringTableLoader.GetString(36249), StringTableLoader.GetString(35875), null);
    }

    /// <summary>
    /// Same as the primary variant, but it uses join alias 85539, format 67408 and the 35889/36259
    /// field pair that BuildColumnSpecs uses for code 80807.
    /// </summary>
    internal SecureRecordBase.ColumnBinding CreateAbEntrySecondaryColumn(AbEntrySchema msch, IScope scope)
    {
        if (!SearchMode)
            return null;
        return new AbEntryQuery(Context, null, StringTableLoader.GetString(17144)) { SearchMode = true }.CreateEntity(this, msch, scope,
            StringTableLoader.GetString(43079), StringTableLoader.GetString(85539),
            string.Format(StringTableLoader.GetString(67408), ClauseContext.AliasOrName, StringTableLoader.GetString(85539)),
            !Context.ImGod, StringTableLoader.GetString(35889), StringTableLoader.GetString(36259), null);
    }

    /// <summary>
    /// Key range over fields 46210 and 67551, the same pair that entity-key, link and phrase
    /// clauses use for code 80607.
    /// </summary>
    internal SecureRecordBase.ColumnBinding CreateAbEntryKeyColumn(KeySchema key)
    {
        return CreateEntityKeyRange<AbEntryKey>(key, GetOrAddField(StringTableLoader.GetString(46210), true), GetOrAddField(StringTableLoader.GetString(67551), true));
    }

    /// <summary>
    /// Reference binding over fields 67565 and 46228, the pair used for code 80616 elsewhere in
    /// this class.
    /// </summary>
    internal SecureRecordBase.ColumnBinding CreateAbEntryRefColumn(KeySchema key)
    {
        return new AbEntryQuery.AbEntryRefColumn(key, GetOrAddField(StringTableLoader.GetString(67565), true), GetOrAddField(StringTableLoader.GetString(46228), true), null);
    }

    /// <summary>
    /// The schema argument is not read; the accessor always targets column 32036, which CreateField
    /// types as VarChar(128), and it defaults to the empty string.
    /// </summary>
    internal SqlClauseBuilder.StringAccessor CreateStringColumn(StringSchema msch)
    {
        return new SqlClauseBuilder.StringAccessor(StringTableLoader.GetString(16462), GetOrAddField(StringTableLoader.GetString(32036), true)) { DefaultValue = "" };
    }

    internal RefIntegerStringColumn CreateRefStringColumn(RefStringSchema msch)
    {
        return new RefIntegerStringColumn(msch) { column = GetOrAddFieldBySchema(msch, true) };
    }

    /// <summary>
    /// Pairs column 67355, a tableless expression in CreateField, with column 33748, typed Decimal
    /// there, into the combined case number read by CaseNumberColumn.
    /// </summary>
    internal CaseNumberColumn CreateCaseNumberColumn(StringSchema msch)
    {
        return new CaseNumberColumn(msch.Code.ID, GetOrAddField(StringTableLoader.GetString(67355), true), GetOrAddField(StringTableLoader.GetString(33748), true));
    }

    private SecureRecordBase.ColumnBinding CreateCaseGroupColumn(string name, IScope scope)
    {
        // Row-level values for this field come from a CaseSecHandler built on the context's
        // security object, not from a table column.
        return new SecureRecordBase.SecHandlerBinding(name, new Valraria.Model.Security.CaseSecHandler(Context.Security), scope);
    }

    /// <summary>
    /// With no scope only property 16533 is bound; otherwise each name the scope yields is tried.
    /// Names that the schema lacks, or whose code matches none of the three tests, add nothing. The
    /// key property is bound with default id 57999. The group-key property and the 17891/16462
    /// properties all read column 16566, the column FormatValue returns for status codes.
    /// </summary>
    internal CaseStatusScope CreateCaseStatusColumn(CaseStatusSchema msch, IScope scope)
    {
        CaseStatusScope result = new CaseStatusScope(msch);
        IEnumerable<string> names = scope == null
            ? Valraria.Model.Extensions.AsEnumerable<string>(StringTableLoader.GetString(16533))
            : scope.GetScope();
        foreach (string name in names)
        {
            MxFieldSchema property = msch.GetProperty(name);
            if (property == null)
                continue;

            if (property.Code.Any(new[] { StringTableLoader.GetString(16533) }))
                result.Items.Add((SecureRecordBase.ColumnBinding)BuildKeyWithDefault((KeySchema)property, 57999));
            else if (property.Code.Any(new[] { StringTableLoader.GetString(29444) }))
                result.Items.Add(CreateCaseStatusGroupColumn((CaseStatusGroupKeyEnumSchema)property, GetOrAddField(StringTableLoader.GetString(16566), true)));
            else if (property.Code.Any(new[] { StringTableLoader.GetString(17891), StringTableLoader.GetString(16462) }))
                result.Items.Add(new SqlClauseBuilder.UdfItemClause2(property.Code.ID, msch, GetOrAddField(StringTableLoader.GetString(16566), true)));
        }
        return result;
    }

    protected CaseStatusGroupKeyColumn CreateCaseStatusGroupColumn(CaseStatusGroupKeyEnumSchema msch, SecureRecordBase.DataColumn column)
    {
        return new CaseStatusGroupKeyColumn(msch, column);
    }

    /// <summary>
    /// Builds the DataColumn for a column name, fixing its SqlDbType, flag, size and sometimes a
    /// PropertyName for each group of names. A name outside every branch throws
    /// NotImplementedException. Any column that ColumnNameIds, FormatValue or FindOrAddField can
    /// request must therefore appear here.
    /// </summary>
    protected override SecureRecordBase.DataColumn CreateField(string name, int ordinal)
    {
        // The cast throws InvalidCastException if the clause context is not a NamedSource.
        var table = (SecureRecordBase.NamedSource)ClauseContext;

        if (name == StringTableLoader.GetString(33363))
            return new SecureRecordBase.DataColumn(table, name, ordinal, SqlDbType.Int, false, -1);
        if (IsAnyOf(name, 33748, 33732))
            return new SecureRecordBase.DataColumn(table, name, ordinal, SqlDbType.Decimal, true, -1);
        // These integer columns also carry PropertyName 28560; the next VarChar(24) group carries
        // 30314, and the VarChar(12) group carries 43816.
        if (IsAnyOf(name, 35875, 36259, 67363, 67531))
            return new SecureRecordBase.DataColumn(table, name, ordinal, SqlDbType.Int, true, -1) { PropertyName = StringTableLoader.GetString(28560) };
        if (IsAnyOf(name, 33808, 16566, 28698, 67385, 67270, 28691, 67379, 33185, 31943, 29369, 16571, 28693, 53088, 43934))
            return new SecureRecordBase.DataColumn(table, name, ordinal, SqlDbType.Int, true, -1);
        if (IsAnyOf(name, 67279, 36249, 35889, 67523))
            return new SecureRecordBase.DataColumn(table, name, ordinal, SqlDbType.VarChar, true, 24) { PropertyName = StringTableLoader.GetString(30314) };
        if (name == StringTableLoader.GetString(67283))
            return new SecureRecordBase.DataColumn(table, name, ordinal, SqlDbType.VarChar, true, 24);
        if (IsAnyOf(name, 28327, 28339, 67298))
            return new SecureRecordBase.DataColumn(table, name, ordinal, SqlDbType.Float, true, -1);
        if (IsAnyOf(name, 36174, 33764, 33770, 33485, 70255, 33684))
            return new SecureRecordBase.DataColumn(table, name, ordinal, SqlDbType.VarChar, true, 12) { PropertyName = StringTableLoader.GetString(43816) };
        if (IsAnyOf(name, 33701, 33707, 33634, 33785))
            return new SecureRecordBase.DataColumn(table, name, ordinal, SqlDbType.DateTime, true, -1);
        if (name == StringTableLoader.GetString(32036))
            return new SecureRecordBase.DataColumn(table, name, ordinal, SqlDbType.VarChar, true, 128);
        if (name == StringTableLoader.GetString(18395))
            return new SecureRecordBase.DataColumn(table, name, ordinal, SqlDbType.VarChar, true, -1);
        // This column is an expression with no owning table rather than a column of the case
        // table.
        if (name == StringTableLoader.GetString(67355))
            return new SecureRecordBase.TablelessDataColumn(string.Format(StringTableLoader.GetString(67241)), name, ordinal);
        // Names 43960, 43850, 67319, 67212 and 67225 each read column 43152 of a joined alias,
        // VarChar(80). GetOrCreateField creates each alias once from CreateAliasedColumn over a
        // case column, and reuses it on later requests. QualifyName returns a separate string for
        // each of these same five names.
        if (name == StringTableLoader.GetString(43960))
            return new SecureRecordBase.DataColumn(GetOrCreateField<SecureRecordBase.TypedAliasedName>(StringTableLoader.GetString(43150), alias => CreateAliasedColumn(alias, StringTableLoader.GetString(33485))),
                StringTableLoader.GetString(43152), ordinal, SqlDbType.VarChar, false, 80);
        if (name == StringTableLoader.GetString(43850))
            return new SecureRecordBase.DataColumn(GetOrCreateField<SecureRecordBase.TypedAliasedName>(StringTableLoader.GetString(43162), alias => CreateAliasedColumn(alias, StringTableLoader.GetString(70255))),
                StringTableLoader.GetString(43152), ordinal, SqlDbType.VarChar, false, 80);
        if (name == StringTableLoader.GetString(67319))
            return new SecureRecordBase.DataColumn(GetOrCreateField<SecureRecordBase.TypedAliasedName>(StringTableLoader.GetString(66913), alias => CreateAliasedColumn(alias, StringTableLoader.GetString(33770))),
                StringTableLoader.GetString(43152), ordinal, SqlDbType.VarChar, false, 80);
        if (name == StringTableLoader.GetString(67212))
            return new SecureRecordBase.DataColumn(GetOrCreateField<SecureRecordBase.TypedAliasedName>(StringTableLoader.GetString(66934), alias => CreateAliasedColumn(alias, StringTableLoader.GetString(33684))),
                StringTableLoader.GetString(43152), ordinal, SqlDbType.VarChar, false, 80);
        if (name == StringTableLoader.GetString(67225))
            return new SecureRecordBase.DataColumn(GetOrCreateField<SecureRecordBase.TypedAliasedName>(StringTableLoader.GetString(66939), alias => CreateAliasedColumn(alias, StringTableLoader.GetString(33764))),
                StringTableLoader.GetString(43152), ordinal, SqlDbType.VarChar, false, 80);
        // The expression is formatted with the case alias, so it is tied to this writer's table
        // even though it is tableless.
        if (name == StringTableLoader.GetString(82587))
            return new SecureRecordBase.TablelessDataColumn(string.Format(StringTableLoader.GetString(66819), ClauseContext.AliasOrName), name, ordinal, SqlDbType.VarChar, true, 24);

        throw new NotImplementedException(string.Format(StringTableLoader.GetString(43183), name));
    }

    protected override string ResolveColumnName(string name)
    {
        // The name is lower-cased with ToSysLower before the comparison, so the table keys must be
        // stored lower-cased. The scan is linear, the first match wins, and null means no mapping.
        string sysLowerMemberName = ModelHelpers.ToSysLower(name);
        for (int i = 0; i < ColumnNameIds.GetLength(0); i++)
        {
            if (sysLowerMemberName == StringTableLoader.GetString(ColumnNameIds[i, 0]))
                return StringTableLoader.GetString(ColumnNameIds[i, 1]);
        }
        return null;
    }

    /// <summary>
    /// Maps a field code to the column that stores it. Fourteen codes are matched exactly first.
    /// After them, codes descending from 29187, 29194, 29200, 29213 or 29220 under 16879 map to
    /// 16566, 28693, 16571, 28691 and 28698. For example, a code under the 29187/16879 path returns
    /// the string for 16566. Anything else goes to the base.
    /// </summary>
    protected override string FormatValue(MxFieldSchema msch)
    {
        if (msch.Code.Equals(StringTableLoader.GetString(54517)))
            return StringTableLoader.GetString(33707);
        else if (msch.Code.Equals(StringTableLoader.GetString(54502)))
            return StringTableLoader.GetString(33634);
        else if (msch.Code.Equals(StringTableLoader.GetString(66579)))
            return StringTableLoader.GetString(33701);
        else if (msch.Code.Equals(StringTableLoader.GetString(66592)))
            return StringTableLoader.GetString(33785);
        else if (msch.Code.Equals(StringTableLoader.GetString(54402)))
            return StringTableLoader.GetString(70255);
        else if (msch.Code.Equals(StringTableLoader.GetString(54522)))
            return StringTableLoader.GetString(33485);
        else if (msch.Code.Equals(StringTableLoader.GetString(66613)))
            return StringTableLoader.GetString(33764);
        else if (msch.Code.Equals(StringTableLoader.GetString(66611)))
            return StringTableLoader.GetString(33684);
        else if (msch.Code.Equals(StringTableLoader.GetString(65694)))
            return StringTableLoader.GetString(29369);
        else if (msch.Code.Equals(StringTableLoader.GetString(89354)))
            return StringTableLoader.GetString(31943);
        else if (msch.Code.Equals(StringTableLoader.GetString(80838)))
            return StringTableLoader.GetString(33770);
        else if (msch.Code.Equals(StringTableLoader.GetString(52229)))
            return StringTableLoader.GetString(18395);
        else if (msch.Code.Equals(StringTableLoader.GetString(31882)))
            return StringTableLoader.GetString(32036);
        else if (msch.Code.Equals(StringTableLoader.GetString(80841)))
            return StringTableLoader.GetString(67531);
        else if (msch.Code.DescentFrom(new string[] { StringTableLoader.GetString(29187), StringTableLoader.GetString(16879) }))
            return StringTableLoader.GetString(16566);
        else if (msch.Code.DescentFrom(new string[] { StringTableLoader.GetString(29194), StringTableLoader.GetString(16879) }))
            return StringTableLoader.GetString(28693);
        else if (msch.Code.DescentFrom(new string[] { StringTableLoader.GetString(29200), StringTableLoader.GetString(16879) }))
            return StringTableLoader.GetString(16571);
        else if (msch.Code.DescentFrom(new string[] { StringTableLoader.GetString(29213), StringTableLoader.GetString(16879) }))
            return StringTableLoader.GetString(28691);
        else if (msch.Code.DescentFrom(new string[] { StringTableLoader.GetString(29220), StringTableLoader.GetString(16879) }))
            return StringTableLoader.GetString(28698);
        return base.FormatValue(msch);
    }

    /// <summary>
    /// The five joined-alias names return fixed strings and leave fieldName unchanged; only other
    /// names reach the base, which receives fieldName by ref.
    /// </summary>
    protected override string QualifyName(MxFieldSchema msch, ref string fieldName)
    {
        string name = fieldName;
        if (name == StringTableLoader.GetString(43960))
            return StringTableLoader.GetString(43883);
        if (name == StringTableLoader.GetString(43850))
            return StringTableLoader.GetString(43783);
        if (name == StringTableLoader.GetString(67319))
            return StringTableLoader.GetString(80860);
        if (name == StringTableLoader.GetString(67212))
            return StringTableLoader.GetString(80875);
        if (name == StringTableLoader.GetString(67225))
            return StringTableLoader.GetString(80770);

        return base.QualifyName(msch, ref fieldName);
    }

    /// <summary>
    /// For four codes the spec is one or two registered columns plus a tableless SmallInt constant.
    /// The constant is an EntityType value formatted with format 24716 and named 34304, with
    /// ordinal -1. Code 29313 uses EntityType.User with column 82587. Code 16879 uses
    /// CustomerService with 43809 and 43806. Codes 80796 and 80807 use AddressBook with their field
    /// pairs.
    /// </summary>
    public override List<SecureRecordBase.DataColumn> BuildColumnSpecs(MxFieldSchema msch)
    {
        if (msch.Code.Any(new[] { StringTableLoader.GetString(29313) }))
            return new List<SecureRecordBase.DataColumn>(2){FindOrAddField(StringTableLoader.GetString(82587)),
                                                   new SecureRecordBase.TablelessDataColumn(EntityType.User.ToString(StringTableLoader.GetString(24716)), StringTableLoader.GetString(34304), -1, SqlDbType.SmallInt, false, -1)};
        if (msch.Code.Any(new[] { StringTableLoader.GetString(16879) }))
            return new List<SecureRecordBase.DataColumn>(3){FindOrAddField(StringTableLoader.GetString(43809)),
                                                   FindOrAddField(StringTableLoader.GetString(43806)),
                                                   new SecureRecordBase.TablelessDataColumn(EntityType.CustomerService.ToString(StringTableLoader.GetString(24716)), StringTableLoader.GetString(34304), -1, SqlDbType.SmallInt, false, -1)};
        if (msch.Code.Any(new[] { StringTableLoader.GetString(80796) }))
            return new List<SecureRecordBase.DataColumn>(3){FindOrAddField(StringTableLoader.GetString(36249)),
                                                   FindOrAddField(StringTableLoader.GetString(35875)),
                                                   new SecureRecordBase.TablelessDataColumn(EntityType.AddressBook.ToString(StringTableLoader.GetString(24716)), StringTableLoader.GetString(34304), -1, SqlDbType.SmallInt, false, -1)};
        if (msch.Code.Any(new[] { StringTableLoader.GetString(80807) }))
            return new List<SecureRecordBase.DataColumn>(3){FindOrAddField(StringTableLoader.GetString(35889)),
                                                   FindOrAddField(StringTableLoader.GetString(36259)),
                                                   new SecureRecordBase.TablelessDataColumn(EntityType.AddressBook.ToString(StringTableLoader.GetString(24716)), StringTableLoader.GetString(34304), -1, SqlDbType.SmallInt, false, -1)};

        return base.BuildColumnSpecs(msch);
    }

    /// <summary>
    /// Fields 65729 and 65737 are required on every build. The resolver set, 46830 then
    /// ResolverFieldIds in array order then 66638, 66730 and 52229, is added only when
    /// createResolver is true.
    /// </summary>
    public override void OnBeforeBuild(bool createResolver = false)
    {
        RequireField(StringTableLoader.GetString(65729));
        RequireField(StringTableLoader.GetString(65737));
        if (!createResolver)
            return;
        RequireField(StringTableLoader.GetString(46830));
        foreach (int id in ResolverFieldIds)
            RequireField(StringTableLoader.GetString(id));
        RequireField(StringTableLoader.GetString(66638));
        RequireField(StringTableLoader.GetString(66730));
        RequireField(StringTableLoader.GetString(52229));
    }

    internal SecureRecordBase.TypedAliasedName CreateAbAliasColumn(string newAlias = "AB")
    {
        // The joined source depends on DefaultMode. The join text receives the case alias and the
        // new alias, which defaults to "AB".
        return new SecureRecordBase.TypedAliasedName(DefaultMode ? StringTableLoader.GetString(43079) : StringTableLoader.GetString(85585), StringTableLoader.GetString(34677), newAlias,
            string.Format(StringTableLoader.GetString(80810), ClauseContext.AliasOrName, newAlias));
    }

    /// <summary>
    /// Joined source whose text pairs the case alias with the new alias, default "CNT";
    /// BuildDefaultAccessFilter registers it under 85539.
    /// </summary>
    internal SecureRecordBase.TypedAliasedName CreateCountColumn(string newAlias = "CNT")
    {
        return new SecureRecordBase.TypedAliasedName(StringTableLoader.GetString(43079), StringTableLoader.GetString(34677), newAlias,
            string.Format(StringTableLoader.GetString(80764), ClauseContext.AliasOrName, newAlias));
    }

    protected SecureRecordBase.TypedAliasedName CreateUserAliasColumn(string newAlias)
    {
        return new SecureRecordBase.TypedAliasedName(StringTableLoader.GetString(85585), StringTableLoader.GetString(82186), newAlias,
            string.Format(StringTableLoader.GetString(82214), ClauseContext.AliasOrName, newAlias));
    }

    /// <summary>
    /// Alias that joins the case alias to a source on the given case column; CreateField uses it
    /// for its five joined-alias names.
    /// </summary>
    protected SecureRecordBase.TypedAliasedName CreateAliasedColumn(string newAlias, string fieldName)
    {
        return new SecureRecordBase.TypedAliasedName(StringTableLoader.GetString(43079), StringTableLoader.GetString(43081), newAlias,
            string.Format(StringTableLoader.GetString(43103), ClauseContext.AliasOrName, newAlias, fieldName));
    }

    public override string ToSqlWithOption(Clause cond, ReadOption ro)
    {
        // The first condition on field 65712 is always added, with format 80576 in DefaultMode and
        // 80584 otherwise, so the list is never empty before the join.
        List<string> conditions = new List<string>();
        if (DefaultMode)
            conditions.Add(string.Format(StringTableLoader.GetString(80576), FindOrAddField(StringTableLoader.GetString(65712)).AliasOrName));
        else
            conditions.Add(string.Format(StringTableLoader.GetString(80584), FindOrAddField(StringTableLoader.GetString(65712)).AliasOrName));
        // A null clause adds nothing here.
        if (null != cond)
            conditions.Add(ToSql(cond));
        // The favorites filter needs both a non-null option and HasFavoriteList true.
        if (null != ro && ro.HasFavoriteList)
            conditions.Add(BuildFavoriteListFilter(ro.FavoriteListKeys));
        // BuildDefaultAccessFilter may return null, for administrators in default mode or for
        // ImGod otherwise; the list is passed to JoinNonEmpty as it is.
        conditions.Add(BuildDefaultAccessFilter(Context.CurrentUserId, DefaultMode));
        if (0 != conditions.Count)
            return SqlClauseBuilder.JoinNonEmpty(StringTableLoader.GetString(34658), conditions);
        return "";
    }

    protected override void AppendFieldClause(StringBuilder expression, FieldClause item)
    {
        // Type tests run in a fixed order and the first match returns. CaseStatusClause is tested
        // before UdfItemClause, so a status clause takes the status path.
        if (item is CaseStatusClause)
        {
            expression.Append(BuildCaseStatusClause((CaseStatusClause)item));
            return;
        }
        var clause = item as UdfItemClause;
        if (clause != null)
        {
            // A UdfItemClause is rewritten as a key clause with the same operator, the schema's
            // 16533 key property and the key of each item.
            expression.Append(BuildUdfItemKeyClause(new UdfItemKeyClause(clause.OP, (KeySchema)clause.Schema[StringTableLoader.GetString(16533)],
                ((IEnumerable<IUdfItem>)clause.Items).Select(i => i.Key))));
            return;
        }
        if (item is UdfItemKeyClause)
        {
            expression.Append(BuildUdfItemKeyClause((UdfItemKeyClause)item));
            return;
        }
        if (item is CaseStatusGroupKeyClause)
        {
            expression.Append(BuildCaseStatusGroupKey((CaseStatusGroupKeyClause)item));
            return;
        }
        base.AppendFieldClause(expression, item);
    }

    /// <summary>
    /// Builds one expression per property in the clause value and joins them with separator 34658.
    /// The key property becomes a key clause over the status items' keys. The group-key property
    /// becomes a group clause over the value's 80593 property. Properties the schema lacks are
    /// skipped, and any other property adds a null entry.
    /// </summary>
    protected string BuildCaseStatusClause(CaseStatusClause item)
    {
        List<string> exps = new List<string>(2);
        foreach (KeyValuePair<string, IValue> s in item.Value.GetProperties())
        {
            MxFieldSchema schema = item.Schema[s.Key];
            if (schema == null)
                continue;

            if (schema.Code.Any(new[] { StringTableLoader.GetString(16533) }))
                exps.Add(BuildUdfItemKeyClause(new UdfItemKeyClause(item.OP, (KeySchema)schema, ((IEnumerable<ICaseStatus>)item.Items).Select(i => i.Key))));
            else if (schema.Code.Any(new[] { StringTableLoader.GetString(29444) }))
                exps.Add(BuildCaseStatusGroupKey(new CaseStatusGroupKeyClause(item.OP, (CaseStatusGroupKeyEnumSchema)schema,
                    ((IMultiValue)item.Value).Property<CaseStatusGroupKeyEnum>(StringTableLoader.GetString(80593)))));
            else
                exps.Add(null);
        }

        return SqlClauseBuilder.JoinNonEmpty(StringTableLoader.GetString(34658), exps);
    }

    /// <summary>
    /// Entity-key clauses with FID 80607 filter on fields 46210/67551, and FID 80616 on
    /// 67565/46228. Keys descending from the 67579/16533 path go through BuildEntityKeyFilter. All
    /// other clauses go to the base.
    /// </summary>
    public override void AppendEntityKeyClause(StringBuilder expression, MxEntityKeyClause item)
    {
        if (FieldCode.Equals(item.Code.FID, StringTableLoader.GetString(80607)))
        {
            new SqlClauseBuilder.EntityKeyClauseWriter(this, StringTableLoader.GetString(46210), StringTableLoader.GetString(67551)).AppendClause(expression, item);
            return;
        }
        if (FieldCode.Equals(item.Code.FID, StringTableLoader.GetString(80616)))
        {
            new SqlClauseBuilder.EntityKeyClauseWriter(this, StringTableLoader.GetString(67565), StringTableLoader.GetString(46228)).AppendClause(expression, item);
            return;
        }
        if (item.Code.DescentFrom(new string[] { StringTableLoader.GetString(67579), StringTableLoader.GetString(16533) }))
        {
            expression.Append(BuildEntityKeyFilter(item));
            return;
        }

        base.AppendEntityKeyClause(expression, item);
    }

    /// <summary>
    /// In default mode administrators get no filter, and everyone else is limited through format
    /// 80633 with the user id converted by CaseDefaultKey.UserId2Id. Otherwise ImGod gets no
    /// filter, and everyone else gets format 80528 over the case alias and the two joined sources
    /// registered under 85598 and 85539, with userId inserted as it is.
    /// </summary>
    internal string BuildDefaultAccessFilter(string userId, bool defaultMode)
    {
        if (defaultMode)
        {
            if (Context.Security.Role.Administrator)
                return null;
            return string.Format(StringTableLoader.GetString(80633), ClauseContext.AliasOrName, CaseDefaultKey.UserId2Id(userId));
        }

        if (Context.ImGod)
            return null;

        SecureRecordBase.NamedSource abSource = GetOrCreateField<SecureRecordBase.NamedSource>(StringTableLoader.GetString(85598), alias => CreateAbAliasColumn(alias));
        SecureRecordBase.NamedSource countSource = GetOrCreateField<SecureRecordBase.NamedSource>(StringTableLoader.GetString(85539), alias => CreateCountColumn(alias));
        return string.Format(StringTableLoader.GetString(80528), ClauseContext.AliasOrName, abSource.AliasOrName, countSource.AliasOrName, userId);
    }

    public string BuildFavoriteListFilter(IEnumerable<FavoriteListKey> keys)
    {
        // The user-alias source is created once under 96848 and reused by later calls.
        SecureRecordBase.TypedAliasedName favorites = GetOrCreateField<SecureRecordBase.TypedAliasedName>(StringTableLoader.GetString(96848), alias => CreateUserAliasColumn(alias));
        // Each key id becomes its own Int parameter. The texts returned by AddTypedParameter are
        // joined with 29850, so an empty key list leaves that part of the format empty.
        return string.Format(StringTableLoader.GetString(96863), favorites.AliasOrName,
            string.Join(StringTableLoader.GetString(29850), keys.Select(i => AddTypedParameter(SqlDbType.Int, i.Id, null))));
    }

    /// <summary>
    /// Filters on column 65729 alone. GetId replaces the current-user marker with
    /// CaseDefaultKey.UserId2Id of Context.CurrentUserId, the same conversion the default-mode
    /// access filter uses, and passes every other id through unchanged.
    /// </summary>
    internal string BuildEntityKeyFilter(MxEntityKeyClause item)
    {
        return new SqlClauseBuilder.EntityKeyClauseWriter(this, FindOrAddField(StringTableLoader.GetString(65729)), (SecureRecordBase.DataColumn)null)
        {
            GetId = key =>
            {
                if (!UidKey.CurrentUser.Equals(key.Id))
                    return key.Id;
                return CaseDefaultKey.UserId2Id(Context.CurrentUserId);
            }
        }.BuildWhere(item);
    }

    public override void AppendLinkClause(StringBuilder expression, LinkClause item)
    {
        // FIDs 80607 and 81542 share the 46210/67551 pair, and FIDs 80616 and 81552 share the
        // 67565/46228 pair. Any other field throws NotImplementedException.
        if (FieldCode.Equals(item.Field.Code.FID, StringTableLoader.GetString(80607))
            || FieldCode.Equals(item.Field.Code.FID, StringTableLoader.GetString(81542)))
        {
            AppendLinkFilter(expression, item, FindOrAddField(StringTableLoader.GetString(46210)).Name, FindOrAddField(StringTableLoader.GetString(67551)).Name);
            return;
        }
        if (FieldCode.Equals(item.Field.Code.FID, StringTableLoader.GetString(80616))
            || FieldCode.Equals(item.Field.Code.FID, StringTableLoader.GetString(81552)))
        {
            AppendLinkFilter(expression, item, FindOrAddField(StringTableLoader.GetString(67565)).Name, FindOrAddField(StringTableLoader.GetString(46228)).Name);
            return;
        }
        throw new NotImplementedException();
    }

    /// <summary>
    /// Phrase parser for case queries. Handlers registered by string key add filters through
    /// AddFilter, or store the term's text in phraseClause for a later RunPhraseSearch on the same
    /// instance.
    /// </summary>
    internal class PhraseTermParser : UdfPhraseBuilder<CaseQueryWriter>
    {
        /// <summary>
        /// Holds the last term stored by SetPhraseClause; a later call overwrites it.
        /// </summary>
        protected PhraseClause phraseClause;

        public PhraseTermParser(CaseQueryWriter sg)
            : base(sg, ClientType.Case)
        {
            Handlers.Add(StringTableLoader.GetString(81570), new PhraseClauseHandler.TermHandler(ApplyExcludedWords));
            Handlers.Add(StringTableLoader.GetString(85946), new PhraseClauseHandler.TermHandler(SetPhraseClause));
            Handlers.Add(StringTableLoader.GetString(66155), new PhraseClauseHandler.TermHandler(AppendWordTerms));
        }

        /// <summary>
        /// Words with a version prefix, meaning ParseWordRange returns 1, become id filters. Bare
        /// numbers and unparsable words are only counted. If any were counted, the whole term,
        /// including prefixed words, goes to SetPhraseClause. For "AB-12 foo", AB-12 adds an id
        /// filter and foo makes the full text the phrase clause.
        /// </summary>
        protected override void AppendSqlWhere(PhraseClause.Term term)
        {
            int countOr = 0;
            foreach (PhraseClause.Word word in term.Words)
            {
                string verName;
                ulong caseId;
                if (ParseWordRange(word, out verName, out caseId) > 0)
                {
                    AddFilter(BuildWordIdsQuery(verName, caseId), word.Not);
                    continue;
                }

                countOr++;
            }
            if (countOr > 0)
                SetPhraseClause(term);
        }

        /// <summary>
        /// Each word yields up to two alternatives joined by separator 81594: a text match, unless
        /// the word's value is listed in string 81577, and an id query when ParseWordRange returns
        /// 0 or 1. The result is added negated when the word has Not. For "42" both a text term and
        /// an id query for case 42 are combined.
        /// </summary>
        protected void AppendWordTerms(PhraseClause.Term term)
        {
            // Formatters return null for words they cannot use, and this helper keeps those nulls
            // out of the list.
            Action<List<string>, string> addNonNull = (list, sql) =>
            {
                if (null != sql)
                    list.Add(sql);
            };

            foreach (PhraseClause.Word word in term.Words)
            {
                string verName;
                ulong caseId;
                int kind = ParseWordRange(word, out verName, out caseId);
                List<string> terms = new List<string>(8);
                if (!ContainsValue(StringTableLoader.GetString(81577), word.Value))
                    addNonNull(terms, FormatWordValue(word));
                if (kind >= 0)
                    addNonNull(terms, BuildWordIdsQuery(verName, caseId));
                if (terms.Count != 0)
                    AddFilter(SqlClauseBuilder.JoinNonEmpty(StringTableLoader.GetString(81594), terms), word.Not);
            }
        }

        /// <summary>
        /// Quoted and unquoted words use different formatters and formats, 81472 and 81467. A null
        /// from the formatter drops the word, and the text reaches SQL only as a VarChar parameter.
        /// </summary>
        protected string FormatWordValue(PhraseClause.Word word)
        {
            string str;
            if (word.Quoted)
            {
                if (null == (str = PhraseClauseHandler.FormatQuotedTerm(word.Value)))
                    return null;
                return string.Format(StringTableLoader.GetString(81472), Session.AddTypedParameter(SqlDbType.VarChar, str, null));
            }
            if (null == (str = PhraseClauseHandler.FormatSearchTerm(word.Value)))
                return null;
            return string.Format(StringTableLoader.GetString(81467), Session.AddTypedParameter(SqlDbType.VarChar, str, null));
        }

        /// <summary>
        /// Words that do not parse to a positive id are ignored; the rest each add an id filter,
        /// negated by the word's Not flag.
        /// </summary>
        protected void ApplyExcludedWords(PhraseClause.Term term)
        {
            foreach (PhraseClause.Word word in term.Words)
            {
                string verName;
                ulong caseId;
                if (ParseWordRange(word, out verName, out caseId) < 0)
                    continue;
                AddFilter(BuildWordIdsQuery(verName, caseId), word.Not);
            }
        }

        /// <summary>
        /// Returns -1 for an unusable word, 0 for a bare number and 1 for prefix-hyphen-number. For
        /// example, "123" gives 0 with caseId 123, and "AB-123" gives 1 with verName "AB". "AB-0",
        /// "x", "a-b-c" and negative numbers all give -1. "-5" gives 0, because its prefix is
        /// empty.
        /// </summary>
        protected int ParseWordRange(PhraseClause.Word word, out string verName, out ulong caseId)
        {
            var parts = word.Value.Split(new char[] { '-' });
            switch (parts.Length)
            {
                case 2:
                    verName = parts[0];
                    if (!ulong.TryParse(parts[1], out caseId))
                        return -1;
                    break;
                case 1:
                    verName = null;
                    if (!ulong.TryParse(parts[0], out caseId))
                        return -1;
                    break;
                default:
                    verName = null;
                    caseId = 0;
                    break;
            }
            if (caseId == 0)
                return -1;
            if (string.IsNullOrEmpty(verName))
                return 0;
            else
                return 1;
        }

        /// <summary>
        /// When a prefix is given, a lookup runs first and its numeric ids are joined with 29850
        /// into sqlIn. Base text 78599 then gets one of three suffixes: ids and case number, ids
        /// only, or case number only. A prefix that matches no rows leaves sqlIn null, so the
        /// case-number-only form is used.
        /// </summary>
        protected string BuildWordIdsQuery(string verName, ulong caseId)
        {
            string sqlIn = null;
            if (!string.IsNullOrEmpty(verName))
            {
                // Cloning keeps the lookup's CommandText and its parameter off the session's
                // command, which is still being built.
                using (SqlCommand cmd = Session.Command.Clone())
                {
                    cmd.CommandText = string.Format(StringTableLoader.GetString(81311),
                        SqlClauseBuilder.AddParameter(cmd, SqlDbType.VarChar, PhraseClauseHandler.ToLikePattern(verName), null));
                    using (var rdr = cmd.ExecuteReader())
                    {
                        if (rdr.HasRows)
                        {
                            sqlIn = "";
                            while (rdr.Read())
                            {
                                if (!string.IsNullOrEmpty(sqlIn))
                                    sqlIn += StringTableLoader.GetString(29850);
                                // The first column is read with GetDecimal, so the lookup must
                                // return a decimal there; it is converted to Int64, then to text.
                                sqlIn += Convert.ToString(Convert.ToInt64(rdr.GetDecimal(0)));
                            }
                        }
                    }
                }
            }

            string sql = StringTableLoader.GetString(78599);
            // Callers reach this method only after ParseWordRange returned 0 or 1, so caseId is
            // positive here.
            if (!string.IsNullOrEmpty(sqlIn) && caseId > 0)
                sql += string.Format(StringTableLoader.GetString(78407), sqlIn, caseId);
            else if (!string.IsNullOrEmpty(sqlIn))
                sql += string.Format(StringTableLoader.GetString(78451), sqlIn);
            else
                sql += string.Format(StringTableLoader.GetString(78357), caseId);
            return sql;
        }

        protected void SetPhraseClause(PhraseClause.Term term)
        {
            // Empty terms leave any stored clause untouched.
            if (term.Words.Count <= 0)
                return;
            phraseClause = new PhraseClause(term.WordsToString());
            // The clause is stored before the check, so a term starting with a negated word throws
            // QueryPhraseInvalidSyntax but still replaces the stored clause.
            if (term.Words[0].Not)
                throw new QueryPhraseException(ErrorCode.QueryPhraseInvalidSyntax, phraseClause, StringTableLoader.GetString(345));
        }

        public string RunPhraseSearch()
        {
            // Null means no handler stored a phrase; BuildPhraseSql treats it as no second
            // alternative.
            if (phraseClause == null)
                return null;

            // The stored phrase goes through the address-book phrase runner on the same session.
            var runner = new AbEntryQuery.PhraseSearchRunner(Session);
            runner.ProcessClause(phraseClause);
            string sql = runner.GetHandlerKey();
            if (ErrorCode.AOK == runner.LastErrorCode)
                return sql;

            // A runner failure is copied into this parser's LastErrorCode, which BuildPhraseSql
            // checks right after this call.
            LastErrorCode = runner.LastErrorCode;
            return null;
        }
    }

    /// <summary>
    /// Binds a string field to an integer column, where 0 stands for no value.
    /// </summary>
    internal class RefIntegerStringColumn : SecureRecordBase.ColumnBindingBase
    {
        public SecureRecordBase.DataColumn column;

        public RefIntegerStringColumn(RefStringSchema sch) : base(sch.Code.ID)
        {
        }

        /// <summary>
        /// A raw value of 0, including the fallback for an unreadable value, clears the string. Any
        /// other value is written as decimal text, e.g. 7 becomes "7".
        /// </summary>
        public override void ReadInto(Func<int, object> cursor, IValue value)
        {
            var sv = value as IStringValue;

            int rValue = SecureRecordBase.DataColumn.ToInt32Value(cursor(column.Ordinal), 0);
            if (0 != rValue)
            {
                sv.Value = rValue.ToString();
                return;
            }
            sv.Clear();
        }

        /// <summary>
        /// Text that int.TryParse rejects leaves state at 0. For example, "abc" stores 0, the same
        /// value an empty field stores.
        /// </summary>
        public override void WriteFrom(Action<int, object> cursor, IValue value)
        {
            var sv = value as IStringValue;

            if (ModelHelpers.HasValue(sv))
            {
                int state;
                int.TryParse(sv.Value, out state);
                cursor(column.Ordinal, SecureRecordBase.DataColumn.BoxIntForColumn(state, column));
                return;
            }
            cursor(column.Ordinal, SecureRecordBase.DataColumn.BoxIntForColumn(0, column));
        }

        /// <summary>
        /// After remapping, column points at the resolved reference, so ReadInto and WriteFrom use
        /// its ordinal.
        /// </summary>
        public override void Remap(SqlClauseBuilder sg, SecureRecordBase.NamedSource order, Func<string, string> name2id = null)
        {
            column = sg.ResolveFieldReference(order, column, name2id);
        }
    }

    /// <summary>
    /// Read-only binding that shows a case number and a sequence number as one string.
    /// </summary>
    internal class CaseNumberColumn : SecureRecordBase.ColumnBindingBase
    {
        private SecureRecordBase.DataColumn caseNumberColumn;
        private SecureRecordBase.DataColumn seqNumberColumn;
        public SecureRecordBase.DataColumn caseNumber
        {
            get
            {
                return caseNumberColumn;
            }
            protected set
            {
                caseNumberColumn = value;
            }
        }
        public SecureRecordBase.DataColumn seqNumber
        {
            get
            {
                return seqNumberColumn;
            }
            protected set
            {
                seqNumberColumn = value;
            }
        }

        public CaseNumberColumn(string fieldName, SecureRecordBase.DataColumn order1, SecureRecordBase.DataColumn order2) : base(fieldName)
        {
            caseNumber = order1;
            seqNumber = order2;
        }

        /// <summary>
        /// The sequence is zero-padded to five digits only when the case-number text is shorter
        /// than five characters. For example, an empty case number with sequence 12 gives "00012".
        /// "AB" with 12 gives "AB" plus separator 60504 plus "00012", and "ABCDE" with 12 gives
        /// "ABCDE" plus separator plus "12".
        /// </summary>
        public override void ReadInto(Func<int, object> cursor, IValue value)
        {
            var sv = value as IStringValue;

            string v1 = SecureRecordBase.DataColumn.ToStringValue(cursor(caseNumber.Ordinal), "");
            string v2 = SecureRecordBase.DataColumn.ToInt32Value(cursor(seqNumber.Ordinal), 0).ToString();
            if (string.IsNullOrEmpty(v1) && string.IsNullOrEmpty(v2))
            {
                sv.Clear();
                return;
            }

            int len = v1.Length;
            sv.Value = string.IsNullOrEmpty(v1) ? PadSeqNumber(v2, len) : JoinCaseAndSeq(v2, v1, len);
        }

        /// <summary>
        /// PadLeft never truncates, so longer numbers pass through unchanged. When ReadInto calls
        /// this, len is 0, so padding always applies.
        /// </summary>
        public static string PadSeqNumber(string n, int len)
        {
            if (len < 5)
                return n.PadLeft(5, '0');
            return n;
        }

        /// <summary>
        /// n1 is the sequence and n2 the case-number text; the padding decision depends on len, the
        /// case-number length, not on the sequence's length.
        /// </summary>
        public static string JoinCaseAndSeq(string n1, string n2, int len)
        {
            if (len < 5)
                n1 = n1.PadLeft(5, '0');
            return n2 + StringTableLoader.GetString(60504) + n1;
        }

        public override void WriteFrom(Action<int, object> cursor, IValue value)
        {
            // This binding supports reading only; any write throws.
            throw new NotImplementedException();
        }

        /// <summary>
        /// Both columns are re-resolved so their ordinals follow the remapped source.
        /// </summary>
        public override void Remap(SqlClauseBuilder sg, SecureRecordBase.NamedSource order, Func<string, string> name2id = null)
        {
            caseNumber = sg.ResolveFieldReference(order, caseNumber, name2id);
            seqNumber = sg.ResolveFieldReference(order, seqNumber, name2id);
        }
    }

    /// <summary>
    /// Distinct mapping type returned by CreateCaseStatusColumn; that method fills its Items with
    /// the per-property bindings.
    /// </summary>
    internal class CaseStatusScope : SqlClauseBuilder.UdfItemSchemaMapping
    {
        public CaseStatusScope(CaseStatusSchema sch)
            : base(sch)
        {
        }
    }

    /// <summary>
    /// Expands a stored integer status into the set of group keys that the schema assigns to it.
    /// </summary>
    internal class CaseStatusGroupKeyColumn : SecureRecordBase.ColumnBindingBase
    {
        private SecureRecordBase.DataColumn statusColumn;
        protected CaseStatusGroupKeyEnumSchema groupKeySchema;
        public SecureRecordBase.DataColumn Column
        {
            get
            {
                return statusColumn;
            }
            protected set
            {
                statusColumn = value;
            }
        }

        public CaseStatusGroupKeyColumn(CaseStatusGroupKeyEnumSchema sch, SecureRecordBase.DataColumn order)
            : base(sch.Code.ID)
        {
            groupKeySchema = sch;
            Column = order;
        }

        /// <summary>
        /// The value is cleared first, so a status of 0 leaves it empty. Each group string from
        /// Status2GroupKeys is parsed into a new CaseStatusGroupKey through TryParse. The local
        /// copy gives each lambda its own variable.
        /// </summary>
        public override void ReadInto(Func<int, object> cursor, IValue value)
        {
            var val = value as CaseStatusGroupKeyEnum;

            int status = SecureRecordBase.DataColumn.ToInt32Value(cursor(Column.Ordinal), 0);
            val.Clear();
            if (0 != status)
            {
                foreach (string group in groupKeySchema.Status2GroupKeys(status))
                {
                    var groupKey = group;
                    val.Add(val.Schema.Item.CreateObject<CaseStatusGroupKey>(key => key.TryParse(groupKey)));
                }
            }
        }

        public override void WriteFrom(Action<int, object> cursor, IValue value)
        {
            // Read-only like CaseNumberColumn; any write throws.
            throw new NotImplementedException();
        }

        public override void Remap(SqlClauseBuilder sg, SecureRecordBase.NamedSource order, Func<string, string> name2id = null)
        {
            // The status column is re-resolved so its ordinal follows the remapped source.
            Column = sg.ResolveFieldReference(order, Column, name2id);
        }
    }
}
