/*
 * Builds SQL for reading and filtering lead records on top of UdfFieldQueryBase. It maps field
 * codes and lowercased column names to physical columns, gives each column its SQL type, and joins
 * related sources on demand: status, linked entities, indexed phone and e-mail slots, and
 * sub-fields. It also turns filter clauses, phrase searches and sort orders into SQL text.
 * ResolveFieldType picks a binding per field code, and bindings such as LeadStatusValue, NameValue
 * and LeadKeyValue later read row values by column ordinal. Names, codes and SQL templates all
 * come from StringTableLoader.GetString lookups, so two branches refer to the same thing only when
 * they pass the same number.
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
/// Query builder for lead rows. Much of its behaviour is a chain of ordered code comparisons, so
/// the first matching branch wins; when adding a case, place it above any broader check that would
/// also match it.
/// </summary>
internal class LeadQueryBuilder : UdfFieldQueryBase
{
    /// <summary>
    /// Schema the builder was created with. Its Version.Major, compared with
    /// LeadSchema.Version_1_Latest.Major, chooses between the legacy and current paths in
    /// AppendLeadKeyClause, AppendLeadKeyPair and ResolveFieldType.
    /// </summary>
    public LeadSchema Schema { get; protected set; }

    /// <summary>
    /// Grouping for key-like codes. A code matching the first lookup groups by one column. A code
    /// matching the second groups by that column plus a second one, joined by the same separator
    /// BuildSortExpression uses between its two terms. FindOrAddField makes sure both columns are
    /// in the query before their names are used. Everything else goes to the base class.
    /// </summary>
    protected override string ResolveGroupColumn(MxFieldSchema fieldSchema)
    {
        if (fieldSchema.Code.Any(StringTableLoader.GetString(26456)))
            return GetColumnName(FindOrAddField(StringTableLoader.GetString(160357)));

        if (fieldSchema.Code.Any(StringTableLoader.GetString(26395)))
            return GetColumnName(FindOrAddField(StringTableLoader.GetString(160357)))
                   + StringTableLoader.GetString(30457)
                   + GetColumnName(FindOrAddField(StringTableLoader.GetString(160372)));

        return base.ResolveGroupColumn(fieldSchema);
    }

    /// <summary>
    /// The base receives the schema's context, the command and a looked-up source name. The table
    /// alias defaults to "C" and becomes the alias that the join templates below read back through
    /// ClauseContext.AliasOrName.
    /// </summary>
    public LeadQueryBuilder(LeadSchema schema, SqlCommand command, string tableAlias = "C")
        : base(schema.AContext, command, StringTableLoader.GetString(160263), tableAlias)
    {
        // ExpandScope is set before Schema is assigned. Neither assignment depends on the other
        // here.
        ExpandScope = true;
        Schema = schema;
    }

    /// <summary>
    /// Turns every name in the scope into a column binding for the multi-value schema. ParseScode
    /// receives the scope entry through a ref parameter and returns the property name. That name is
    /// used both to create the property schema and to narrow the scope for the nested call. Entries
    /// are skipped when the property schema is null, when the property matches one looked-up code
    /// while the scope also contains a second looked-up name, or when ResolveFieldType returns
    /// null. The last case happens for the search-only items whenever SearchMode is off. An empty
    /// scope gives an empty list.
    /// </summary>
    public override List<SecureRecordBase.ColumnBinding> BuildMultiValueProperties(MxMultiValueSchema multiValueSchema, IScope scope)
    {
        var bindings = new List<SecureRecordBase.ColumnBinding>();

        foreach (string scopeName in scope.GetScope())
        {
            string suffix = scopeName;
            string name = FieldCode.ParseScode(multiValueSchema.Code, ref suffix);

            MxFieldSchema fieldSchema = multiValueSchema.CreateProperty(name);
            // The && binds tighter than ||. A null schema is skipped on its own, while the
            // code-and-scope test must hold in both parts to skip a non-null schema.
            if (fieldSchema == null || fieldSchema.Code.Any(StringTableLoader.GetString(54704)) && scope.Contains(StringTableLoader.GetString(54715)))
                continue;

            SecureRecordBase.ColumnBinding binding = ResolveFieldType(fieldSchema, scope.GetPropertyScope(name));
            if (binding == null)
                continue;

            bindings.Add(binding);
        }

        return bindings;
    }

    /// <summary>
    /// Maps an external column name to the builder's internal field name, or returns null when the
    /// name is unknown. The input is lowercased with ModelHelpers.ToSysLower first, so lookup keys
    /// must be stored lowercase to ever match. Several branches accept either of two input names
    /// and map both to the same field. New names only need a line here; CreateField must still know
    /// the returned field name, or it throws NotImplementedException when the field is
    /// materialised.
    /// </summary>
    protected override string ResolveColumnName(string columnName)
    {
        string name = ModelHelpers.ToSysLower(columnName);

        if (name == StringTableLoader.GetString(54304)) return StringTableLoader.GetString(12166);
        if (name == StringTableLoader.GetString(77229)) return StringTableLoader.GetString(74014);
        if (name == StringTableLoader.GetString(46094)) return StringTableLoader.GetString(33485);
        if (name == StringTableLoader.GetString(46192)) return StringTableLoader.GetString(33707);
        if (name == StringTableLoader.GetString(46725)) return StringTableLoader.GetString(33634);
        if (name == StringTableLoader.GetString(72809) || name == StringTableLoader.GetString(46884)) return StringTableLoader.GetString(36274);
        if (name == StringTableLoader.GetString(46883) || name == StringTableLoader.GetString(72817)) return StringTableLoader.GetString(36282);
        if (name == StringTableLoader.GetString(46170) || name == StringTableLoader.GetString(46388)) return StringTableLoader.GetString(34135);
        if (name == StringTableLoader.GetString(46383)) return StringTableLoader.GetString(17789);
        if (name == StringTableLoader.GetString(46242) || name == StringTableLoader.GetString(46257)) return StringTableLoader.GetString(34225);
        if (name == StringTableLoader.GetString(46150) || name == StringTableLoader.GetString(46165)) return StringTableLoader.GetString(34112);
        if (name == StringTableLoader.GetString(52180)) return StringTableLoader.GetString(12202);
        if (name == StringTableLoader.GetString(160357)) return StringTableLoader.GetString(159993);
        if (name == StringTableLoader.GetString(160372)) return StringTableLoader.GetString(159880);
        if (name == StringTableLoader.GetString(160289)) return StringTableLoader.GetString(159899);
        if (name == StringTableLoader.GetString(160202)) return StringTableLoader.GetString(159820);
        if (name == StringTableLoader.GetString(160229)) return StringTableLoader.GetString(159839);
        if (name == StringTableLoader.GetString(43914)) return StringTableLoader.GetString(43879);
        if (name == StringTableLoader.GetString(160162)) return StringTableLoader.GetString(159780);
        if (name == StringTableLoader.GetString(160070)) return StringTableLoader.GetString(159800);
        if (name == StringTableLoader.GetString(160090)) return StringTableLoader.GetString(161756);
        if (name == StringTableLoader.GetString(160112)) return StringTableLoader.GetString(161770);
        if (name == StringTableLoader.GetString(160062)) return StringTableLoader.GetString(161712);
        if (name == StringTableLoader.GetString(159951)) return StringTableLoader.GetString(161601);
        if (name == StringTableLoader.GetString(44029)) return StringTableLoader.GetString(43850);
        if (name == StringTableLoader.GetString(66649)) return StringTableLoader.GetString(67319);
        if (name == StringTableLoader.GetString(49812) || name == StringTableLoader.GetString(46097)) return StringTableLoader.GetString(43934);
        if (name == StringTableLoader.GetString(46314)) return StringTableLoader.GetString(34398);
        if (name == StringTableLoader.GetString(46305)) return StringTableLoader.GetString(34389);
        if (name == StringTableLoader.GetString(46830)) return StringTableLoader.GetString(33363);
        if (name == StringTableLoader.GetString(49495)) return StringTableLoader.GetString(16751);
        if (name == StringTableLoader.GetString(77202)) return StringTableLoader.GetString(34293);
        if (name == StringTableLoader.GetString(160264)) return StringTableLoader.GetString(159968);
        if (name == StringTableLoader.GetString(72709)) return StringTableLoader.GetString(70255);
        if (name == StringTableLoader.GetString(29187) || name == StringTableLoader.GetString(93354)) return StringTableLoader.GetString(93184);
        if (name == StringTableLoader.GetString(46284)) return StringTableLoader.GetString(17786);
        if (name == StringTableLoader.GetString(46395) || name == StringTableLoader.GetString(46184)) return StringTableLoader.GetString(34150);
        if (name == StringTableLoader.GetString(74367) || name == StringTableLoader.GetString(80838)) return StringTableLoader.GetString(34070);
        if (name == StringTableLoader.GetString(54637)) return StringTableLoader.GetString(64487);
        if (name == StringTableLoader.GetString(52163)) return StringTableLoader.GetString(12193);
        if (name == StringTableLoader.GetString(160284)) return StringTableLoader.GetString(159988);
        if (name == StringTableLoader.GetString(160308)) return StringTableLoader.GetString(159918);
        if (name == StringTableLoader.GetString(160315)) return StringTableLoader.GetString(159933);
        if (name == StringTableLoader.GetString(160242)) return StringTableLoader.GetString(159860);
        if (name == StringTableLoader.GetString(160139)) return StringTableLoader.GetString(159757);
        if (name == StringTableLoader.GetString(160176)) return StringTableLoader.GetString(159786);
        if (name == StringTableLoader.GetString(160084)) return StringTableLoader.GetString(161742);
        if (name == StringTableLoader.GetString(160008)) return StringTableLoader.GetString(161666);
        if (name == StringTableLoader.GetString(160038)) return StringTableLoader.GetString(161688);
        if (name == StringTableLoader.GetString(159960)) return StringTableLoader.GetString(161618);
        if (name == StringTableLoader.GetString(44003)) return StringTableLoader.GetString(43960);
        if (name == StringTableLoader.GetString(46756)) return StringTableLoader.GetString(36174);
        if (name == StringTableLoader.GetString(43984)) return StringTableLoader.GetString(30947);
        if (name == StringTableLoader.GetString(43993)) return StringTableLoader.GetString(30937);

        return null;
    }

    /// <summary>
    /// Picks the internal field that holds a field code's value. Exact Equals matches are tried
    /// first. Then come the DescentFrom checks for the two name groups: the more specific
    /// descendant checks come before the broader Any-or-DescentFrom tests. If they were reordered,
    /// the broad tests would swallow the specific ones. Codes that match nothing fall back to the
    /// base class.
    /// </summary>
    protected override string FormatValue(MxFieldSchema fieldSchema)
    {
        if (fieldSchema.Code.Equals(StringTableLoader.GetString(12221)))
            return StringTableLoader.GetString(16751);
        if (fieldSchema.Code.Equals(StringTableLoader.GetString(12166)))
            return StringTableLoader.GetString(12166);
        if (fieldSchema.Code.Equals(StringTableLoader.GetString(16566)))
            return StringTableLoader.GetString(93184);
        if (fieldSchema.Code.Equals(StringTableLoader.GetString(12163)))
            return StringTableLoader.GetString(34293);
        if (fieldSchema.Code.Equals(StringTableLoader.GetString(12181)))
            return StringTableLoader.GetString(159968);
        if (fieldSchema.Code.Equals(StringTableLoader.GetString(12184)))
            return StringTableLoader.GetString(74014);
        if (fieldSchema.Code.Equals(StringTableLoader.GetString(17705)))
            return StringTableLoader.GetString(33485);
        if (fieldSchema.Code.Equals(StringTableLoader.GetString(17713)))
            return StringTableLoader.GetString(33707);
        if (fieldSchema.Code.Equals(StringTableLoader.GetString(17606)))
            return StringTableLoader.GetString(70255);
        if (fieldSchema.Code.Equals(StringTableLoader.GetString(17609)))
            return StringTableLoader.GetString(33634);
        if (fieldSchema.Code.Equals(StringTableLoader.GetString(64495)))
            return StringTableLoader.GetString(159988);
        if (fieldSchema.Code.Equals(StringTableLoader.GetString(27964)))
            return StringTableLoader.GetString(161618);
        if (fieldSchema.Code.DescentFrom(StringTableLoader.GetString(54587), StringTableLoader.GetString(52229)))
            return StringTableLoader.GetString(159780);
        if (fieldSchema.Code.DescentFrom(StringTableLoader.GetString(54466), StringTableLoader.GetString(52229)))
            return StringTableLoader.GetString(159786);
        if (fieldSchema.Code.Any(StringTableLoader.GetString(54587)) || fieldSchema.Code.DescentFrom(StringTableLoader.GetString(54587), StringTableLoader.GetString(60627)))
            return StringTableLoader.GetString(159800);
        if (fieldSchema.Code.Any(StringTableLoader.GetString(54466)) || fieldSchema.Code.DescentFrom(StringTableLoader.GetString(54466), StringTableLoader.GetString(60627)))
            return StringTableLoader.GetString(161742);
        if (fieldSchema.Code.DescentFrom(StringTableLoader.GetString(54587), StringTableLoader.GetString(36124)))
            return StringTableLoader.GetString(161712);
        if (fieldSchema.Code.DescentFrom(StringTableLoader.GetString(54466), StringTableLoader.GetString(36124)))
            return StringTableLoader.GetString(161601);

        return base.FormatValue(fieldSchema);
    }

    /// <summary>
    /// Qualifies a field alias for SQL. Seven aliases are returned unchanged because CreateField
    /// defines them over joined or tableless sources that already carry their own qualification.
    /// Three other aliases are swapped for fixed looked-up names. Anything else is qualified by the
    /// base class. The ref alias itself is never reassigned here.
    /// </summary>
    protected override string QualifyName(MxFieldSchema fieldSchema, ref string alias)
    {
        string name = alias;

        if (name == StringTableLoader.GetString(161618)
            || name == StringTableLoader.GetString(159757)
            || name == StringTableLoader.GetString(161635)
            || name == StringTableLoader.GetString(43879)
            || name == StringTableLoader.GetString(159839)
            || name == StringTableLoader.GetString(159860)
            || name == StringTableLoader.GetString(161626))
            return alias;

        if (name == StringTableLoader.GetString(43960))
            return StringTableLoader.GetString(43883);
        if (name == StringTableLoader.GetString(43850))
            return StringTableLoader.GetString(43783);
        if (name == StringTableLoader.GetString(67319))
            return StringTableLoader.GetString(80860);

        return base.QualifyName(fieldSchema, ref alias);
    }

    /// <summary>
    /// Declares which columns every build must select. One column is always required, even without
    /// includeAll. With includeAll the full lead column list is added as well. Each name must be
    /// one CreateField recognises, or materialising it throws.
    /// </summary>
    public override void OnBeforeBuild(bool includeAll = false)
    {
        RequireField(StringTableLoader.GetString(33363));
        if (!includeAll)
            return;

        RequireField(StringTableLoader.GetString(36274));
        RequireField(StringTableLoader.GetString(36282));
        RequireField(StringTableLoader.GetString(33707));
        RequireField(StringTableLoader.GetString(33485));
        RequireField(StringTableLoader.GetString(33634));
        RequireField(StringTableLoader.GetString(70255));
        RequireField(StringTableLoader.GetString(12166));
        RequireField(StringTableLoader.GetString(12202));
        RequireField(StringTableLoader.GetString(34293));
        RequireField(StringTableLoader.GetString(159968));
        RequireField(StringTableLoader.GetString(74014));
        RequireField(StringTableLoader.GetString(12193));
        RequireField(StringTableLoader.GetString(16751));
        RequireField(StringTableLoader.GetString(64487));
        RequireField(StringTableLoader.GetString(16566));
        RequireField(StringTableLoader.GetString(34070));
        RequireField(StringTableLoader.GetString(34225));
        RequireField(StringTableLoader.GetString(34112));
        RequireField(StringTableLoader.GetString(17789));
        RequireField(StringTableLoader.GetString(34135));
        RequireField(StringTableLoader.GetString(34150));
        RequireField(StringTableLoader.GetString(17786));
        RequireField(StringTableLoader.GetString(159988));
        RequireField(StringTableLoader.GetString(159993));
        RequireField(StringTableLoader.GetString(159880));
        RequireField(StringTableLoader.GetString(36174));
        RequireField(StringTableLoader.GetString(53088));
        RequireField(StringTableLoader.GetString(34398));
        RequireField(StringTableLoader.GetString(34389));
        RequireField(StringTableLoader.GetString(30947));
        RequireField(StringTableLoader.GetString(30937));
    }

    /// <summary>
    /// Factory for the column definitions behind each internal field name, called with the field's
    /// ordinal in the select list. Plain columns are bound to ClauseContext with their SqlDbType, a
    /// flag and a length; -1 is passed for types without a size. Some columns also set
    /// PropertyName. Joined columns are built over a TypedAliasedName obtained through
    /// GetOrCreateField with a fixed alias key and a factory, so several columns can share one
    /// alias. Unknown names throw NotImplementedException with the name formatted into the message.
    /// </summary>
    protected override SecureRecordBase.DataColumn CreateField(string name, int ordinal)
    {
        if (name == StringTableLoader.GetString(33363))
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.Int, false, -1);

        if (name == StringTableLoader.GetString(12166)
            || name == StringTableLoader.GetString(12202)
            || name == StringTableLoader.GetString(34293)
            || name == StringTableLoader.GetString(74014)
            || name == StringTableLoader.GetString(159968)
            || name == StringTableLoader.GetString(12193)
            || name == StringTableLoader.GetString(16751)
            || name == StringTableLoader.GetString(34225)
            || name == StringTableLoader.GetString(34112)
            || name == StringTableLoader.GetString(17789)
            || name == StringTableLoader.GetString(34135)
            || name == StringTableLoader.GetString(34150)
            || name == StringTableLoader.GetString(17786))
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.VarChar, true, 80);

        if (name == StringTableLoader.GetString(33485)
            || name == StringTableLoader.GetString(34070)
            || name == StringTableLoader.GetString(70255))
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.VarChar, true, 12) { PropertyName = StringTableLoader.GetString(43816) };

        if (name == StringTableLoader.GetString(36174) || name == StringTableLoader.GetString(34398))
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.VarChar, false, 12) { PropertyName = StringTableLoader.GetString(43816) };

        if (name == StringTableLoader.GetString(16566) || name == StringTableLoader.GetString(93184))
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.Int, false, -1);

        if (name == StringTableLoader.GetString(36282))
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.Int, false, -1) { PropertyName = StringTableLoader.GetString(28560) };

        if (name == StringTableLoader.GetString(159880))
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.Int, true, -1) { PropertyName = StringTableLoader.GetString(28560) };

        if (name == StringTableLoader.GetString(36274))
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.VarChar, false, 24) { PropertyName = StringTableLoader.GetString(30314) };

        if (name == StringTableLoader.GetString(159993))
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.VarChar, true, 24) { PropertyName = StringTableLoader.GetString(30314) };

        if (name == StringTableLoader.GetString(33707)
            || name == StringTableLoader.GetString(33634)
            || name == StringTableLoader.GetString(159988))
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.DateTime, true, -1);

        if (name == StringTableLoader.GetString(64487))
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.VarChar, true, 255);

        if (name == StringTableLoader.GetString(34389) || name == StringTableLoader.GetString(43934))
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.SmallInt, true, -1);

        if (name == StringTableLoader.GetString(30947) || name == StringTableLoader.GetString(30937))
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.Decimal, true, -1);

        // The next five fields are all read through the same joined source, keyed by one alias and
        // created by CreateLeadStatusRef. Each one picks a different source column: VarChar(24)
        // and Int pairs for key and number, and VarChar(255) for the third.
        if (name == StringTableLoader.GetString(159839))
            return new SecureRecordBase.DataColumn(
                GetOrCreateField<SecureRecordBase.TypedAliasedName>(StringTableLoader.GetString(161648), alias => CreateLeadStatusRef(alias)),
                StringTableLoader.GetString(159993), name, ordinal, SqlDbType.VarChar, true, 24);

        if (name == StringTableLoader.GetString(159860))
            return new SecureRecordBase.DataColumn(
                GetOrCreateField<SecureRecordBase.TypedAliasedName>(StringTableLoader.GetString(161648), alias => CreateLeadStatusRef(alias)),
                StringTableLoader.GetString(159880), name, ordinal, SqlDbType.Int, true, -1);

        if (name == StringTableLoader.GetString(159757))
            return new SecureRecordBase.DataColumn(
                GetOrCreateField<SecureRecordBase.TypedAliasedName>(StringTableLoader.GetString(161648), alias => CreateLeadStatusRef(alias)),
                StringTableLoader.GetString(46846), name, ordinal, SqlDbType.VarChar, true, 255);

        if (name == StringTableLoader.GetString(161626))
            return new SecureRecordBase.DataColumn(
                GetOrCreateField<SecureRecordBase.TypedAliasedName>(StringTableLoader.GetString(161648), alias => CreateLeadStatusRef(alias)),
                StringTableLoader.GetString(82741), name, ordinal, SqlDbType.VarChar, true, 24);

        if (name == StringTableLoader.GetString(161635))
            return new SecureRecordBase.DataColumn(
                GetOrCreateField<SecureRecordBase.TypedAliasedName>(StringTableLoader.GetString(161648), alias => CreateLeadStatusRef(alias)),
                StringTableLoader.GetString(82633), name, ordinal, SqlDbType.Int, true, -1);

        // Entity links use an alias formatted with slot 1 or 2. Slot 1 is built over an
        // AddressBook reference and slot 2 over an Opportunity reference. Each slot exposes a
        // VarChar(24) id column and an Int number column, with the same PropertyName values as the
        // lead's own key columns.
        if (name == StringTableLoader.GetString(159899))
            return new SecureRecordBase.DataColumn(
                GetOrCreateField<SecureRecordBase.TypedAliasedName>(string.Format(StringTableLoader.GetString(161661), 1), alias => CreateEntityRef(alias, EntityType.AddressBook)),
                StringTableLoader.GetString(161541), ordinal, SqlDbType.VarChar, true, 24) { PropertyName = StringTableLoader.GetString(30314) };

        if (name == StringTableLoader.GetString(159918))
            return new SecureRecordBase.DataColumn(
                GetOrCreateField<SecureRecordBase.TypedAliasedName>(string.Format(StringTableLoader.GetString(161661), 1), alias => CreateEntityRef(alias, EntityType.AddressBook)),
                StringTableLoader.GetString(161538), ordinal, SqlDbType.Int, true, -1) { PropertyName = StringTableLoader.GetString(28560) };

        if (name == StringTableLoader.GetString(159933))
            return new SecureRecordBase.DataColumn(
                GetOrCreateField<SecureRecordBase.TypedAliasedName>(string.Format(StringTableLoader.GetString(161661), 2), alias => CreateEntityRef(alias, EntityType.Opportunity)),
                StringTableLoader.GetString(161541), ordinal, SqlDbType.VarChar, true, 24) { PropertyName = StringTableLoader.GetString(30314) };

        if (name == StringTableLoader.GetString(159820))
            return new SecureRecordBase.DataColumn(
                GetOrCreateField<SecureRecordBase.TypedAliasedName>(string.Format(StringTableLoader.GetString(161661), 2), alias => CreateEntityRef(alias, EntityType.Opportunity)),
                StringTableLoader.GetString(161538), ordinal, SqlDbType.Int, true, -1) { PropertyName = StringTableLoader.GetString(28560) };

        // A BigInt column with no table of its own, placed under a looked-up source name rather
        // than under this builder's context.
        if (name == StringTableLoader.GetString(161618))
            return new SecureRecordBase.TablelessDataColumn(StringTableLoader.GetString(161547), name, ordinal, SqlDbType.BigInt, false, -1);

        // The indexed name fields are derived from the field name itself. The first six characters
        // become the join alias. The sixth character, parsed as an integer and reduced by one, is
        // the zero-based slot passed to CreateIndexedLeadRef; a sixth character of '2' gives slot
        // 1. The column name starts at the eighth character, after one skipped character. Names
        // that break this layout would throw from Substring or Convert.ToInt32.
        if (name == StringTableLoader.GetString(159780)
            || name == StringTableLoader.GetString(159786)
            || name == StringTableLoader.GetString(159800)
            || name == StringTableLoader.GetString(161742)
            || name == StringTableLoader.GetString(161756)
            || name == StringTableLoader.GetString(161666)
            || name == StringTableLoader.GetString(161770)
            || name == StringTableLoader.GetString(161688)
            || name == StringTableLoader.GetString(161712)
            || name == StringTableLoader.GetString(161601))
            return new SecureRecordBase.DataColumn(
                GetOrCreateField<SecureRecordBase.TypedAliasedName>(name.Substring(0, 6), alias => CreateIndexedLeadRef(alias, Convert.ToInt32(name.Substring(5, 1)) - 1)),
                name.Substring(7), ordinal, SqlDbType.VarChar, true, -1);

        // These three sub-field columns each join through CreateSubFieldRef over a different base
        // column, which is passed as the sub-field's column argument. All three read the same
        // target column name as non-flagged VarChar(80).
        if (name == StringTableLoader.GetString(43960))
            return new SecureRecordBase.DataColumn(
                GetOrCreateField<SecureRecordBase.TypedAliasedName>(StringTableLoader.GetString(43150), alias => CreateSubFieldRef(alias, StringTableLoader.GetString(33485))),
                StringTableLoader.GetString(43152), ordinal, SqlDbType.VarChar, false, 80);

        if (name == StringTableLoader.GetString(43850))
            return new SecureRecordBase.DataColumn(
                GetOrCreateField<SecureRecordBase.TypedAliasedName>(StringTableLoader.GetString(43162), alias => CreateSubFieldRef(alias, StringTableLoader.GetString(70255))),
                StringTableLoader.GetString(43152), ordinal, SqlDbType.VarChar, false, 80);

        if (name == StringTableLoader.GetString(67319))
            return new SecureRecordBase.DataColumn(
                GetOrCreateField<SecureRecordBase.TypedAliasedName>(StringTableLoader.GetString(66913), alias => CreateSubFieldRef(alias, StringTableLoader.GetString(34070))),
                StringTableLoader.GetString(43152), ordinal, SqlDbType.VarChar, false, 80);

        if (name == StringTableLoader.GetString(43879))
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.Structured, true, -1);

        // Reached for any name not listed above, including names that ResolveColumnName or
        // OnBeforeBuild produce but that have no branch here.
        throw new NotImplementedException(string.Format(StringTableLoader.GetString(43183), name));
    }

    /// <summary>
    /// Describes how key-like fields map to columns. The result is an id column, a number column
    /// and a tableless SmallInt column whose source text is the entity type formatted with a
    /// looked-up format. The three key variants for leads differ in whether the number comes from a
    /// real field or from a tableless column. The AddressBook and Opportunity keys use the slot 1
    /// and slot 2 joined columns defined in CreateField. One code maps to a single structured
    /// column. All other codes go to the base class.
    /// </summary>
    public override List<SecureRecordBase.DataColumn> BuildColumnSpecs(MxFieldSchema fieldSchema)
    {
        if (fieldSchema.Code.Any(StringTableLoader.GetString(16879)))
        {
            return new List<SecureRecordBase.DataColumn>(3)
            {
                FindOrAddField(StringTableLoader.GetString(36274)),
                FindOrAddField(StringTableLoader.GetString(36282)),
                new SecureRecordBase.TablelessDataColumn(EntityType.Lead.ToString(StringTableLoader.GetString(24716)), StringTableLoader.GetString(34304), -1, SqlDbType.SmallInt, false, -1)
            };
        }

        if (fieldSchema.Code.Any(StringTableLoader.GetString(26456)))
        {
            return new List<SecureRecordBase.DataColumn>(3)
            {
                FindOrAddField(StringTableLoader.GetString(159993)),
                new SecureRecordBase.TablelessDataColumn(StringTableLoader.GetString(30055), StringTableLoader.GetString(159880), -1, SqlDbType.SmallInt, false, -1),
                new SecureRecordBase.TablelessDataColumn(EntityType.Lead.ToString(StringTableLoader.GetString(24716)), StringTableLoader.GetString(34304), -1, SqlDbType.SmallInt, false, -1)
            };
        }

        if (fieldSchema.Code.Any(StringTableLoader.GetString(26395)))
        {
            return new List<SecureRecordBase.DataColumn>(3)
            {
                FindOrAddField(StringTableLoader.GetString(159993)),
                FindOrAddField(StringTableLoader.GetString(159880)),
                new SecureRecordBase.TablelessDataColumn(EntityType.Lead.ToString(StringTableLoader.GetString(24716)), StringTableLoader.GetString(34304), -1, SqlDbType.SmallInt, false, -1)
            };
        }

        if (fieldSchema.Code.Equals(StringTableLoader.GetString(16485)))
        {
            return new List<SecureRecordBase.DataColumn>(3)
            {
                FindOrAddField(StringTableLoader.GetString(159899)),
                FindOrAddField(StringTableLoader.GetString(159918)),
                new SecureRecordBase.TablelessDataColumn(EntityType.AddressBook.ToString(StringTableLoader.GetString(24716)), StringTableLoader.GetString(34304), -1, SqlDbType.SmallInt, false, -1)
            };
        }

        if (fieldSchema.Code.Equals(StringTableLoader.GetString(25572)))
        {
            return new List<SecureRecordBase.DataColumn>(3)
            {
                FindOrAddField(StringTableLoader.GetString(159933)),
                FindOrAddField(StringTableLoader.GetString(159820)),
                new SecureRecordBase.TablelessDataColumn(EntityType.Opportunity.ToString(StringTableLoader.GetString(24716)), StringTableLoader.GetString(34304), -1, SqlDbType.SmallInt, false, -1)
            };
        }

        if (fieldSchema.Code.Equals(StringTableLoader.GetString(49854)))
        {
            return new List<SecureRecordBase.DataColumn>(1) { FindOrAddField(StringTableLoader.GetString(43879)) };
        }

        return base.BuildColumnSpecs(fieldSchema);
    }

    /// <summary>
    /// Builds the join descriptor for one indexed lead slot. The alias, this builder's alias and
    /// the zero-based index are formatted into the join text. CreateField, CreatePhoneItem and
    /// BuildPhoneClause use it with the index they derive.
    /// </summary>
    internal SecureRecordBase.TypedAliasedName CreateIndexedLeadRef(string alias, int index)
    {
        return new SecureRecordBase.TypedAliasedName(StringTableLoader.GetString(43079), StringTableLoader.GetString(161269), alias,
            string.Format(StringTableLoader.GetString(161279), alias, ClauseContext.AliasOrName, index));
    }

    /// <summary>
    /// Same shape as CreateIndexedLeadRef but with a different looked-up source. AppendEmailClause
    /// and CreateEmailItem use it for e-mail slots.
    /// </summary>
    internal SecureRecordBase.TypedAliasedName CreateIndexedRef(string alias, int index)
    {
        return new SecureRecordBase.TypedAliasedName(StringTableLoader.GetString(43079), StringTableLoader.GetString(98769), alias,
            string.Format(StringTableLoader.GetString(161279), alias, ClauseContext.AliasOrName, index));
    }

    /// <summary>
    /// The following ref factories all take the new alias and this builder's alias, and differ only
    /// in source and join template. They are passed as lambdas to GetOrCreateField, which decides
    /// when they run.
    /// </summary>
    internal SecureRecordBase.TypedAliasedName CreateLeadRef(string alias)
    {
        return new SecureRecordBase.TypedAliasedName(StringTableLoader.GetString(43079), StringTableLoader.GetString(161140), alias,
            string.Format(StringTableLoader.GetString(161031), alias, ClauseContext.AliasOrName));
    }

    internal SecureRecordBase.TypedAliasedName CreateLeadNameRef(string alias)
    {
        return new SecureRecordBase.TypedAliasedName(StringTableLoader.GetString(43079), StringTableLoader.GetString(160984), alias,
            string.Format(StringTableLoader.GetString(161009), alias, ClauseContext.AliasOrName));
    }

    internal SecureRecordBase.TypedAliasedName CreateLeadAliasRef(string alias)
    {
        return new SecureRecordBase.TypedAliasedName(StringTableLoader.GetString(43079), StringTableLoader.GetString(160846), alias,
            string.Format(StringTableLoader.GetString(160862), alias, ClauseContext.AliasOrName));
    }

    internal SecureRecordBase.TypedAliasedName CreateLeadStatusRef(string alias)
    {
        return new SecureRecordBase.TypedAliasedName(StringTableLoader.GetString(43079), StringTableLoader.GetString(160794), alias,
            string.Format(StringTableLoader.GetString(160816), alias, ClauseContext.AliasOrName));
    }

    /// <summary>
    /// The join text also receives the entity type's integer value, so one template serves both
    /// AddressBook and Opportunity links.
    /// </summary>
    internal SecureRecordBase.TypedAliasedName CreateEntityRef(string alias, EntityType entityType)
    {
        return new SecureRecordBase.TypedAliasedName(StringTableLoader.GetString(43079), StringTableLoader.GetString(158607), alias,
            string.Format(StringTableLoader.GetString(158608), alias, ClauseContext.AliasOrName, (int)entityType));
    }

    /// <summary>
    /// The format arguments come in a different order from the other factories: this builder's
    /// alias first, then the new alias, then the base column the sub-field is read from.
    /// </summary>
    protected SecureRecordBase.TypedAliasedName CreateSubFieldRef(string alias, string column)
    {
        return new SecureRecordBase.TypedAliasedName(StringTableLoader.GetString(43079), StringTableLoader.GetString(43081), alias,
            string.Format(StringTableLoader.GetString(43103), ClauseContext.AliasOrName, alias, column));
    }

    /// <summary>
    /// Combines the rendered clause with an owner filter for the current user. The owner filter is
    /// added unless Context.ImGod is set. With no clause and ImGod set the result is an empty
    /// string. Otherwise the non-empty parts are joined with a looked-up conjunction. The option
    /// argument plays no part in the result.
    /// </summary>
    public override string ToSqlWithOption(Clause clause, ReadOption option)
    {
        var conditions = new List<string>();

        if (clause != null)
            conditions.Add(ToSql(clause));

        if (!Context.ImGod)
            conditions.Add(BuildOwnerFilter(Context.CurrentUserId));

        if (conditions.Count == 0)
            return "";

        return JoinNonEmpty(StringTableLoader.GetString(34658), conditions);
    }

    /// <summary>
    /// Formats the owner filter from this builder's alias and the given user id.
    /// </summary>
    internal string BuildOwnerFilter(string userId)
    {
        return string.Format(StringTableLoader.GetString(115213), ClauseContext.AliasOrName, userId);
    }

    /// <summary>
    /// Routes each field clause to a lead-specific renderer. Exact code matches come first, then
    /// clause types, then the FID prefix used for e-mail, then phone, then the two name groups. The
    /// name groups are told apart by DescentFrom and passed as slot 1 or 2. Only clauses that match
    /// none of these reach the base renderer. The casts assume each matched code always arrives as
    /// the expected clause class.
    /// </summary>
    protected override void AppendFieldClause(StringBuilder builder, FieldClause clause)
    {
        if (clause.Code.Equals(StringTableLoader.GetString(158493)))
        {
            AppendIntegerClause4(builder, (IntegerClause)clause);
            return;
        }

        if (clause.Code.Equals(StringTableLoader.GetString(158504)) || clause.Code.Equals(StringTableLoader.GetString(158521)))
        {
            AppendLeadKeyPair(builder, (MxEntityKeyClause)clause);
            return;
        }

        if (clause.Code.Equals(StringTableLoader.GetString(158427)))
        {
            AppendLeadKeyClause(builder, (MxEntityKeyClause)clause);
            return;
        }

        if (clause is LeadStatusClause)
        {
            AppendLeadStatusClause(builder, (LeadStatusClause)clause);
            return;
        }

        if (clause is AbEntryClause)
        {
            AppendAbEntryClause(builder, (AbEntryClause)clause);
            return;
        }

        if (ModelHelpers.SysString.StartWith(clause.Code.FID, StringTableLoader.GetString(158456)))
        {
            AppendEmailClause(builder, clause, clause.Code.ID);
            return;
        }

        if (clause is PhoneClause)
        {
            builder.Append(BuildPhoneClause((PhoneClause)clause));
            return;
        }

        if (clause.Code.DescentFrom(StringTableLoader.GetString(54587), StringTableLoader.GetString(60627)))
        {
            builder.Append(BuildNameCriteria(1, (StringClause)clause));
            return;
        }

        if (clause.Code.DescentFrom(StringTableLoader.GetString(54466), StringTableLoader.GetString(60627)))
        {
            builder.Append(BuildNameCriteria(2, (StringClause)clause));
            return;
        }

        base.AppendFieldClause(builder, clause);
    }

    /// <summary>
    /// Entity-key filters are dispatched in order. Two FIDs restrict to AddressBook or Opportunity
    /// links. The single-key and key-pair schema codes go to the lead key renderers. Two further
    /// FIDs go to the contact-key renderer. Anything else goes to the base class.
    /// </summary>
    public override void AppendEntityKeyClause(StringBuilder builder, MxEntityKeyClause mxEntityKey)
    {
        if (FieldCode.Equals(mxEntityKey.Code.FID, StringTableLoader.GetString(158348)))
        {
            AppendEntityKeyOfType(builder, mxEntityKey, EntityType.AddressBook);
            return;
        }

        if (FieldCode.Equals(mxEntityKey.Code.FID, StringTableLoader.GetString(158365)))
        {
            AppendEntityKeyOfType(builder, mxEntityKey, EntityType.Opportunity);
            return;
        }

        if (mxEntityKey.Schema.Code.Any(StringTableLoader.GetString(26456)))
        {
            AppendLeadKeyClause(builder, mxEntityKey);
            return;
        }

        if (mxEntityKey.Schema.Code.Any(StringTableLoader.GetString(26395)))
        {
            AppendLeadKeyPair(builder, mxEntityKey);
            return;
        }

        if (FieldCode.Equals(mxEntityKey.Code.FID, StringTableLoader.GetString(158378))
            || FieldCode.Equals(mxEntityKey.Code.FID, StringTableLoader.GetString(158395)))
        {
            AppendContactKeyClause(builder, mxEntityKey);
            return;
        }

        base.AppendEntityKeyClause(builder, mxEntityKey);
    }

    /// <summary>
    /// Only schemas matching one looked-up code get their UID clause built against fixed id and
    /// number names. All others use the base rendering.
    /// </summary>
    public override string RenderUidKeyClause(UidKeyClause uidKeyClause)
    {
        if (uidKeyClause.Schema.Code.Any(StringTableLoader.GetString(96887)))
        {
            return BuildUidKeyClause(uidKeyClause, StringTableLoader.GetString(30486), StringTableLoader.GetString(158293));
        }
        return base.RenderUidKeyClause(uidKeyClause);
    }

    /// <summary>
    /// If every status item holds only its status property, the clause collapses into one integer
    /// clause on the status column, carrying the clause's operator and values. Otherwise each
    /// status becomes a sub-clause through BuildLeadStatusClause. Note that TrueForAll returns true
    /// for an empty item list, so an empty clause also takes the integer path.
    /// </summary>
    public void AppendLeadStatusClause(StringBuilder builder, LeadStatusClause clause)
    {
        if (clause.Items.TrueForAll(status => Valraria.Model.Scope.HasOnly(status, StringTableLoader.GetString(31508))))
        {
            AppendIntegerClause4(builder, new IntegerClause(clause.OP, clause.Schema[StringTableLoader.GetString(31508)] as IntegerSchema,
                clause.Items.Select(status => status.Property<IIntegerValue>(StringTableLoader.GetString(31508)))));
            return;
        }

        AppendClause(builder, BuildLeadStatusClause(clause));
    }

    /// <summary>
    /// Renders an integer clause against the same column that CreateLeadStatusItem binds as
    /// StatusColumn. It is also the target for the exact-code match at the top of
    /// AppendFieldClause.
    /// </summary>
    public void AppendIntegerClause4(StringBuilder builder, IntegerClause clause)
    {
        var integerBuilder = new SqlClauseBuilder.IntegerClauseBuilder(this, FindOrAddField(StringTableLoader.GetString(29187)));
        integerBuilder.AppendSql(builder, clause);
    }

    /// <summary>
    /// Key filter for older schema versions. The items are split into keys that have a value and a
    /// flag for empty matching. The flag is set when the clause has no items, or when any item
    /// lacks a value. Valued keys become a key list, with a looked-up prefix added when the
    /// operator starts with the looked-up negation text. The empty test gets that prefix in the
    /// opposite case. The two parts are then joined with a looked-up separator.
    /// </summary>
    internal void AppendLegacyEntityKey(StringBuilder builder, MxEntityKeyClause k, string idColumn, string numberColumn)
    {
        var tokens = new List<string>(2);

        IEnumerable<MxEntityKey> keys = null;
        bool matchEmpty = false;

        if (k.Count <= 0)
        {
            matchEmpty = true;
        }
        else
        {
            keys = k.Items.Where(key => key.HasValue);
            matchEmpty = k.Items.Any(key => !key.HasValue);
        }

        if (keys != null && keys.Any())
        {
            // A ProcessStageQueryBuilder with an empty alias is used only to write the key list
            // against the given id and number columns. An empty result means no key could be
            // rendered, and that is reported as PlainQueryValueException.
            string sql = new SqlClauseBuilder.EntityKeyClauseWriter(new ProcessStageQueryBuilder(Context, Command, StringTableLoader.GetString(158291), ""), idColumn, numberColumn)
                .BuildKeyList(keys);

            if (string.IsNullOrEmpty(sql))
                throw new PlainQueryValueException(k);

            string expr = "";
            SecureRecordBase.DataColumn colId = FindOrAddField(StringTableLoader.GetString(46884));
            SecureRecordBase.DataColumn colNumber = FindOrAddField(StringTableLoader.GetString(46883));

            if (k.OP.StartsWith(StringTableLoader.GetString(34670)))
                expr = StringTableLoader.GetString(158312);

            expr += string.Format(StringTableLoader.GetString(158325), colId.Name, colNumber.Name, sql);
            tokens.Add(expr);
        }

        if (matchEmpty)
        {
            string expr = "";
            if (!k.OP.StartsWith(StringTableLoader.GetString(34670)))
                expr = StringTableLoader.GetString(158312);

            expr += string.Format(StringTableLoader.GetString(157936),
                FindOrAddField(StringTableLoader.GetString(46884)).Name,
                FindOrAddField(StringTableLoader.GetString(46883)).Name);
            tokens.Add(expr);
        }

        AppendJoinedClauses(builder, StringTableLoader.GetString(32897), false, tokens);
    }

    /// <summary>
    /// Single-key lead filter. Schemas whose major version is below Version_1_Latest take the
    /// legacy writer; newer ones use AppendEntityKeyCondition. Both receive the same id column and
    /// no number column.
    /// </summary>
    public void AppendLeadKeyClause(StringBuilder builder, MxEntityKeyClause k)
    {
        if (Schema.Version.Major < LeadSchema.Version_1_Latest.Major)
        {
            AppendLegacyEntityKey(builder, k, StringTableLoader.GetString(160357), null);
            return;
        }
        AppendEntityKeyCondition(builder, k, StringTableLoader.GetString(160357), null);
    }

    /// <summary>
    /// Like AppendLeadKeyClause, but both paths receive an id column and a number column.
    /// </summary>
    public void AppendLeadKeyPair(StringBuilder builder, MxEntityKeyClause k)
    {
        if (Schema.Version.Major < LeadSchema.Version_1_Latest.Major)
        {
            AppendLegacyEntityKey(builder, k, StringTableLoader.GetString(160357), StringTableLoader.GetString(160372));
            return;
        }
        AppendEntityKeyCondition(builder, k, StringTableLoader.GetString(160357), StringTableLoader.GetString(160372));
    }

    /// <summary>
    /// Contact keys and typed entity keys both go through AppendLinkedEntityClause, on the lead
    /// side with the same two link columns. This overload passes a different int sequence and
    /// EntityType.Unknown as the type restriction.
    /// </summary>
    public void AppendContactKeyClause(StringBuilder builder, MxEntityKeyClause mxEntityKey)
    {
        AppendLinkedEntityClause(builder, Valraria.Model.Extensions.AsEnumerable<int>(27), EntityType.Lead,
            FindOrAddField(StringTableLoader.GetString(72809)).Name, FindOrAddField(StringTableLoader.GetString(72817)).Name,
            mxEntityKey, EntityType.Unknown);
    }

    /// <summary>
    /// Address-book entry clauses cannot be filtered on this builder. Any such clause raises
    /// NotSupportedFieldQuery.
    /// </summary>
    public void AppendAbEntryClause(StringBuilder builder, AbEntryClause clause)
    {
        throw new SqlFieldQueryException(ErrorCode.NotSupportedFieldQuery, clause);
    }

    public void AppendEntityKeyOfType(StringBuilder builder, MxEntityKeyClause mxEntityKey, EntityType only)
    {
        AppendLinkedEntityClause(builder, Valraria.Model.Extensions.AsEnumerable<int>(0), EntityType.Lead,
            FindOrAddField(StringTableLoader.GetString(72809)).Name, FindOrAddField(StringTableLoader.GetString(72817)).Name,
            mxEntityKey, only);
    }

    /// <summary>
    /// Renders an e-mail filter as a condition against one of four indexed e-mail sources. The code
    /// selects slot 0 to 3, and a code that matches none stays at slot 0. A nested
    /// EmailQueryBuilder, aliased with the same one-based suffix, renders the inner condition. That
    /// condition is wrapped in a template with this builder's alias and the e-mail source. For a
    /// negated EmailClause with values, an extra condition built from every item's non-empty
    /// properties is appended after it.
    /// </summary>
    public void AppendEmailClause(StringBuilder builder, Clause clause, string code)
    {
        int index = 0;
        if (FieldCode.Equals(code, StringTableLoader.GetString(11533)))
            index = 0;
        else if (FieldCode.Equals(code, StringTableLoader.GetString(11531)))
            index = 1;
        else if (FieldCode.Equals(code, StringTableLoader.GetString(11538)))
            index = 2;
        else if (FieldCode.Equals(code, StringTableLoader.GetString(11545)))
            index = 3;

        // Each e-mail code gets alias suffix index + 1, so every slot has its own joined source.
        GetOrCreateField<SecureRecordBase.NamedSource>(StringTableLoader.GetString(11533) + (index + 1),
            alias => CreateIndexedRef(alias, index));
        var emailBuilder = new EmailQueryBuilder(Context, Command, StringTableLoader.GetString(159664) + (index + 1));

        string condition;
        // The negation flag is read from the operator before any rendering, because the later
        // empty-value block also depends on it.
        bool negated = ClauseVisitor.HasPrefix(clause.OP);

        if (clause is EmailClause)
        {
            var emailClause = (EmailClause)clause;
            // When every e-mail item carries only the one address property, the clause is reduced
            // to a plain string clause on that property, keeping the operator.
            if (emailClause.Items.TrueForAll(email => Valraria.Model.Scope.HasOnly(email, StringTableLoader.GetString(54347))))
            {
                condition = emailBuilder.ToSqlWithOption(new StringClause(emailClause.OP,
                    emailClause.Schema[StringTableLoader.GetString(54347)] as StringSchema,
                    emailClause.Items.Select(email => ((IMultiValue)email).Property<IStringValue>(StringTableLoader.GetString(54347)))), null);
            }
            else
            {
                // Compound e-mail items accept only six operators. Any other operator raises
                // QueryInvalidOperator before SQL is produced.
                string op = emailClause.OP;
                if (op != StringTableLoader.GetString(18245)
                    && op != StringTableLoader.GetString(18241)
                    && op != StringTableLoader.GetString(18253)
                    && op != StringTableLoader.GetString(18249)
                    && op != StringTableLoader.GetString(17649)
                    && op != StringTableLoader.GetString(11552))
                    throw new SqlFieldQueryException(ErrorCode.QueryInvalidOperator, emailClause);

                condition = emailBuilder.ToSqlWithOption(emailBuilder.BuildEmailClause(emailClause), null);
                if (negated)
                    condition = StringTableLoader.GetString(158312) + condition;
            }
        }
        else
        {
            condition = emailBuilder.ToSqlWithOption(clause, null);
        }

        builder.AppendFormat(StringTableLoader.GetString(159678), ClauseContext.AliasOrName,
            emailBuilder.ClauseContext.ToSqlText(), emailBuilder.ClauseContext.AliasOrName, condition);

        string emptyCondition = "";
        if (negated && clause is EmailClause)
        {
            var emailClause = (EmailClause)clause;
            if (HasEmailValues(emailClause))
            {
                List<string> parts = emailClause.Items
                    .Select(email => BuildEmailCriteria(StringTableLoader.GetString(18245), emailClause.Schema, email, emailBuilder))
                    .ToList();
                string joined = JoinNonEmpty(StringTableLoader.GetString(32897), parts);
                emptyCondition = string.Format(StringTableLoader.GetString(159363), joined);
            }
        }

        builder.Append(emptyCondition);
    }

    /// <summary>
    /// True when at least one property of the clause's value has a non-empty DisplayValue. Negated
    /// phone and e-mail clauses use it to decide whether to add the extra per-property condition.
    /// </summary>
    internal bool HasPhoneValues(PhoneClause clause)
    {
        return clause.Value.GetProperties().Any(property => !string.IsNullOrEmpty(property.Value.DisplayValue));
    }

    internal bool HasEmailValues(EmailClause clause)
    {
        return clause.Value.GetProperties().Any(property => !string.IsNullOrEmpty(property.Value.DisplayValue));
    }

    /// <summary>
    /// Builds one condition per non-empty phone property that has a schema entry. Three string
    /// codes produce a string clause and one code produces a boolean clause, each with the given
    /// operator and a null value. Other properties add null to the list, and the whole list is
    /// handed to JoinNonEmpty with a looked-up separator.
    /// </summary>
    internal string BuildPhoneCriteria(string op, PhoneSchema schema, IPhone phone)
    {
        var criteria = new List<string>(4);

        foreach (KeyValuePair<string, IValue> property in phone.GetProperties().Where(p => !string.IsNullOrEmpty(p.Value.DisplayValue)))
        {
            MxFieldSchema fieldSchema = schema[property.Key];
            if (fieldSchema == null)
                continue;

            string condition;
            if (fieldSchema.Code.Any(StringTableLoader.GetString(60627), StringTableLoader.GetString(36124), StringTableLoader.GetString(52229)))
                condition = ToSqlWithOption(new StringClause(op, fieldSchema as StringSchema, (IStringValue)null), null);
            else if (fieldSchema.Code.Any(StringTableLoader.GetString(46681)))
                condition = ToSqlWithOption(new BooleanClause(op, fieldSchema as BooleanSchema, (IBooleanValue)null), null);
            else
                condition = null;

            criteria.Add(condition);
        }

        return JoinNonEmpty(StringTableLoader.GetString(32897), criteria);
    }

    /// <summary>
    /// E-mail counterpart of BuildPhoneCriteria. String properties are rendered by
    /// EmailQueryBuilder.StringFieldClause against the column that the e-mail builder finds for the
    /// property's schema, not through this builder's own ToSqlWithOption.
    /// </summary>
    internal string BuildEmailCriteria(string op, EmailSchema schema, IEmailField email, EmailQueryBuilder emailBuilder)
    {
        var criteria = new List<string>(4);

        foreach (KeyValuePair<string, IValue> property in email.GetProperties().Where(p => !string.IsNullOrEmpty(p.Value.DisplayValue)))
        {
            MxFieldSchema fieldSchema = schema[property.Key];
            if (fieldSchema == null)
                continue;

            var stringClauseBuilder = new EmailQueryBuilder.StringFieldClause(this, schema, emailBuilder.FindFieldBySchema(fieldSchema));

            string condition;
            if (fieldSchema.Code.Any(StringTableLoader.GetString(54347), StringTableLoader.GetString(52229)))
                condition = stringClauseBuilder.GetSql(new StringClause(op, fieldSchema as StringSchema, (IStringValue)null));
            else if (fieldSchema.Code.Any(StringTableLoader.GetString(46681)))
                condition = ToSqlWithOption(new BooleanClause(op, fieldSchema as BooleanSchema, (IBooleanValue)null), null);
            else
                condition = null;

            criteria.Add(condition);
        }

        return JoinNonEmpty(StringTableLoader.GetString(32897), criteria);
    }

    /// <summary>
    /// Name-group filter for slot 1 or 2. The index is formatted into two column names. Codes that
    /// match the looked-up code are rendered by a phone-style string builder over those two
    /// columns; all others become a plain string condition.
    /// </summary>
    internal string BuildNameCriteria(int index, StringClause clause)
    {
        string condition;
        if (clause.Code.Any(StringTableLoader.GetString(60627)))
        {
            var phoneBuilder = new PhoneFieldMapper.PhoneStringClauseBuilder(this, clause.Schema,
                FindOrAddField(string.Format(StringTableLoader.GetString(159371), index)),
                FindOrAddField(string.Format(StringTableLoader.GetString(159405), index)));
            condition = phoneBuilder.GetSql(clause);
        }
        else
        {
            condition = BuildStringCondition(clause);
        }
        return condition;
    }

    /// <summary>
    /// Renders a phone filter. The FID is searched for four markers giving slots 0 to 3, or -1 if
    /// none is found. The alias is formatted with index + 1, so the unmatched case uses suffix 0. A
    /// null-only clause on a known slot is rendered by a PhoneFieldMapper under a placeholder
    /// alias, which is then replaced by the real alias. A null-only clause with no slot returns
    /// null.
    /// </summary>
    internal string BuildPhoneClause(PhoneClause clause)
    {
        int index;
        if (ModelHelpers.SysString.IndexOf(clause.Code.FID, StringTableLoader.GetString(159301), 0) >= 0)
            index = 0;
        else if (ModelHelpers.SysString.IndexOf(clause.Code.FID, StringTableLoader.GetString(159309), 0) >= 0)
            index = 1;
        else if (ModelHelpers.SysString.IndexOf(clause.Code.FID, StringTableLoader.GetString(159317), 0) >= 0)
            index = 2;
        else if (ModelHelpers.SysString.IndexOf(clause.Code.FID, StringTableLoader.GetString(159325), 0) >= 0)
            index = 3;
        else
            index = -1;

        string result;
        string alias = string.Format(StringTableLoader.GetString(36146), index + 1);
        GetOrCreateField<SecureRecordBase.NamedSource>(alias, name => CreateIndexedLeadRef(name, index));

        if (clause.HasOnlyNullValue)
        {
            if (index != -1)
            {
                string sql = new PhoneFieldMapper(Context, Command, StringTableLoader.GetString(158977)).ToSqlWithOption(clause, null);
                if (string.IsNullOrEmpty(sql))
                    throw new QueryFieldSqlException(ErrorCode.QueryInvalid, clause);

                // The replacement rewrites every occurrence of the placeholder text in the
                // generated SQL, not only alias positions.
                result = sql.Replace(StringTableLoader.GetString(158977), alias);
            }
            else
            {
                result = null;
            }
            return result;
        }

        // The negation flag is captured, then the clause's OP is overwritten with the normalised
        // operator. The clause object passed in keeps that change after this method returns.
        bool negated = ClauseVisitor.HasPrefix(clause.OP);
        clause.OP = ClauseVisitor.NormalizePrefix(clause.OP);

        var phoneMapper = new PhoneFieldMapper(Context, Command,
            index >= 0 ? StringTableLoader.GetString(159333) + (index + 1) : StringTableLoader.GetString(159333));
        string condition = phoneMapper.ToSqlWithOption(clause, null);
        if (string.IsNullOrEmpty(condition))
            throw new QueryFieldSqlException(ErrorCode.QueryInvalid, clause);

        // Without a slot, the condition is wrapped in a template that brings in the phone mapper's
        // own source and ties it to this builder's alias. With a slot, the condition already
        // refers to the joined slot alias and is used as is.
        if (index == -1)
            result = string.Format(StringTableLoader.GetString(159331), phoneMapper.ClauseContext.ToSqlText(),
                phoneMapper.ClauseContext.AliasOrName, ClauseContext.AliasOrName, condition);
        else
            result = condition;

        if (negated)
        {
            result = StringTableLoader.GetString(158312) + result;
            if (HasPhoneValues(clause))
            {
                List<string> parts = clause.Items
                    .Select(phone => BuildPhoneCriteria(StringTableLoader.GetString(18245), clause.Schema, phone))
                    .ToList();
                string joined = JoinNonEmpty(StringTableLoader.GetString(32897), parts);
                result += string.Format(StringTableLoader.GetString(159363), joined);
            }
        }

        return result;
    }

    /// <summary>
    /// Builds a logical clause for mixed status items. Whether the operator starts with the
    /// negation text, and whether it contains a second looked-up marker, select one of four logical
    /// operators. Each status then contributes one sub-clause, and Simplify collapses the result.
    /// </summary>
    internal Clause BuildLeadStatusClause(LeadStatusClause clause)
    {
        LogicalClause logical;
        if (ModelHelpers.SysString.StartWith(clause.OP, StringTableLoader.GetString(34670)))
        {
            if (ModelHelpers.SysString.IndexOf(clause.OP, StringTableLoader.GetString(98774), 0) >= 0)
                logical = new LogicalClause(StringTableLoader.GetString(39386));
            else
                logical = new LogicalClause(StringTableLoader.GetString(39388));
        }
        else
        {
            if (ModelHelpers.SysString.IndexOf(clause.OP, StringTableLoader.GetString(98774), 0) >= 0)
                logical = new LogicalClause(StringTableLoader.GetString(39376));
            else
                logical = new LogicalClause(StringTableLoader.GetString(39371));
        }

        foreach (LeadStatus status in clause.Items)
        {
            logical.Clauses.Add(BuildLeadStatusItem(clause, status));
        }

        return LogicalClause.Simplify(logical);
    }

    /// <summary>
    /// Per-status conjunction under one looked-up logical operator. It holds an integer clause for
    /// the status property and a key clause for the stage key, each added only when present. A
    /// status with no value yields an empty logical clause, which is then simplified.
    /// </summary>
    internal Clause BuildLeadStatusItem(LeadStatusClause clause, LeadStatus status)
    {
        var logical = new LogicalClause(StringTableLoader.GetString(39371));

        if (status.HasValue)
        {
            if (status.HasProperty(StringTableLoader.GetString(31508)))
            {
                logical.Clauses.Add(new IntegerClause(clause.OP,
                    clause.Schema[StringTableLoader.GetString(31508)] as IntegerSchema,
                    status.Property<IIntegerValue>(StringTableLoader.GetString(31508))));
            }

            if (status.HasProperty(StringTableLoader.GetString(16879)))
            {
                logical.Clauses.Add(new MxEntityKeyClause(clause.OP,
                    clause.Schema[StringTableLoader.GetString(16879)] as MxEntityKeySchema,
                    status.Property<MxEntityKey>(StringTableLoader.GetString(16879))));
            }
        }

        return LogicalClause.Simplify(logical);
    }

    public override void AppendPhraseClause(StringBuilder builder, PhraseClause clause)
    {
        builder.Append(BuildPhraseClause(clause));
    }

    /// <summary>
    /// Runs the phrase through PhraseHandler and reads back its key. An empty key returns a fixed
    /// looked-up fragment. Otherwise the key and the two lead key column names are formatted into a
    /// template, with FindOrAddField adding those columns to the query.
    /// </summary>
    public string BuildPhraseClause(PhraseClause clause)
    {
        var handler = new PhraseHandler(this);
        handler.ProcessClause(clause);
        string phrase = handler.GetHandlerKey();

        if (string.IsNullOrEmpty(phrase))
            return StringTableLoader.GetString(85931);

        return string.Format(StringTableLoader.GetString(77678), phrase,
            FindOrAddField(StringTableLoader.GetString(46884)).Name,
            FindOrAddField(StringTableLoader.GetString(46883)).Name);
    }

    /// <summary>
    /// The key code sorts on two columns in the same direction, joined by a looked-up separator.
    /// Codes descending from one looked-up code sort on that single column. Everything else sorts
    /// through the base class.
    /// </summary>
    internal override string BuildSortExpression(MxFieldSchema fieldSchema, ReadOption.FieldSortOrder sortOrder)
    {
        if (fieldSchema.Code.Equals(StringTableLoader.GetString(16879)))
        {
            return FormatOrderTerm(FindOrAddField(StringTableLoader.GetString(36274)), sortOrder.Direction)
                   + StringTableLoader.GetString(30457)
                   + FormatOrderTerm(FindOrAddField(StringTableLoader.GetString(36282)), sortOrder.Direction);
        }

        if (fieldSchema.Code.AnyDescendant(StringTableLoader.GetString(16566)))
        {
            return FormatOrderTerm(FindOrAddField(StringTableLoader.GetString(16566)), sortOrder.Direction);
        }

        return base.BuildSortExpression(fieldSchema, sortOrder);
    }

    /// <summary>
    /// Chooses how a field is read and written. Exact and group code matches come first, then
    /// PhoneSchema and EmailSchema by type. The rest depends on the schema version. Schemas older
    /// than Version_1_Latest have their own status, process and stage handlers, and key the process
    /// columns by one pair of names. Newer schemas use setup handlers and a different column pair
    /// for the same two key codes. Several handlers return null when SearchMode is off, and callers
    /// such as BuildMultiValueProperties skip those.
    /// </summary>
    internal override SecureRecordBase.ColumnBinding ResolveFieldType(MxFieldSchema fieldSchema, IScope scope)
    {
        if (fieldSchema.Code.Equals(StringTableLoader.GetString(16879)))
            return BuildEntityKeyRange<LeadKey>((KeySchema)fieldSchema, StringTableLoader.GetString(36274), StringTableLoader.GetString(36282));

        if (fieldSchema.Code.Equals(StringTableLoader.GetString(16485)))
            return CreateEntityKeyItem((MxEntityKeySchema)fieldSchema, EntityType.AddressBook);

        if (fieldSchema.Code.Equals(StringTableLoader.GetString(25572)))
            return CreateEntityKeyItem((MxEntityKeySchema)fieldSchema, EntityType.Opportunity);

        if (fieldSchema.Code.Equals(StringTableLoader.GetString(54347)))
            return CreateAddressItems((AddressSchema)fieldSchema, scope);

        if (fieldSchema.Code.Equals(StringTableLoader.GetString(16462)))
            return CreateReadOnlyNameItem((StringSchema)fieldSchema);

        if (fieldSchema.Code.Equals(StringTableLoader.GetString(11270)))
            return CreateNameItem((StringSchema)fieldSchema);

        if (fieldSchema.Code.Equals(StringTableLoader.GetString(77319)))
            return CreateAbEntryItem(fieldSchema.Code.ID, null, null);

        if (fieldSchema.Code.Any(StringTableLoader.GetString(52200)))
            return CreateAbEntryItem(fieldSchema.Code.ID, fieldSchema as AbEntrySchema, scope);

        if (fieldSchema.Code.Any(StringTableLoader.GetString(32880)))
            return CreateDurationItem((DurationSchema)fieldSchema, scope);

        if (fieldSchema.Code.Equals(StringTableLoader.GetString(158998)))
            return BuildKeyExpression((KeySchema)fieldSchema, StringTableLoader.GetString(46884), StringTableLoader.GetString(30486), null);

        // This check uses fieldSchema.Match instead of a Code comparison, and it passes the same
        // looked-up id to the binding it creates.
        if (fieldSchema.Match(StringTableLoader.GetString(29978)))
            return CreateStructuredAddressItem(StringTableLoader.GetString(29978));

        if (fieldSchema.Code.Any(StringTableLoader.GetString(54431)))
            return CreateSecurityStatusItem((SecStatus2LvlSchema)fieldSchema, scope);

        if (fieldSchema is PhoneSchema)
            return CreatePhoneItem((PhoneSchema)fieldSchema, scope);

        if (fieldSchema is EmailSchema)
            return CreateEmailItem((EmailSchema)fieldSchema, scope);

        // The legacy branch ends by returning the base result directly, so the setup handlers
        // below are reached only for current-version schemas.
        if (Schema.Version.Major < LeadSchema.Version_1_Latest.Major)
        {
            if (fieldSchema.Code.Equals(StringTableLoader.GetString(29187)))
                return CreateLeadStatusItem((LeadStatusSchema)fieldSchema, scope);

            if (fieldSchema.Code.Any(StringTableLoader.GetString(159014)))
                return CreateProcessItem((ProcessSchema)fieldSchema, scope);

            if (fieldSchema.Code.Any(StringTableLoader.GetString(64508)))
                return CreateProcessStageItem((ProcessStageSchema)fieldSchema, scope);

            if (fieldSchema.Code.Equals(StringTableLoader.GetString(159022)))
                return BuildEntityKey<ProcessSetupKey>((KeySchema)fieldSchema, StringTableLoader.GetString(160229));

            if (fieldSchema.Code.Equals(StringTableLoader.GetString(159038)))
                return BuildEntityKeyRange<ProcessStageSetupKey>((KeySchema)fieldSchema, StringTableLoader.GetString(160229), StringTableLoader.GetString(160242));

            return base.ResolveFieldType(fieldSchema, scope);
        }

        if (fieldSchema.Code.Any(StringTableLoader.GetString(64392)))
            return CreateProcessSetupItem((ProcessSetupSchema)fieldSchema, scope);

        if (fieldSchema.Code.Any(StringTableLoader.GetString(64413)))
            return CreateProcessStageSetupItem((ProcessStageSetupSchema)fieldSchema, scope);

        if (fieldSchema.Code.Equals(StringTableLoader.GetString(159022)))
            return BuildEntityKey<ProcessSetupKey>((KeySchema)fieldSchema, StringTableLoader.GetString(160357));

        if (fieldSchema.Code.Equals(StringTableLoader.GetString(159038)))
            return BuildEntityKeyRange<ProcessStageSetupKey>((KeySchema)fieldSchema, StringTableLoader.GetString(160357), StringTableLoader.GetString(160372));

        return base.ResolveFieldType(fieldSchema, scope);
    }

    /// <summary>
    /// Binds the two coordinate columns to a geo-location mapping. The scope argument does not
    /// affect which columns are used.
    /// </summary>
    internal SqlClauseBuilder.GeoLocationMapping CreateGeoLocationColumns(GeoLocationSchema fieldSchema, IScope scope)
    {
        return new SqlClauseBuilder.GeoLocationMapping(fieldSchema,
            GetOrAddField(StringTableLoader.GetString(30947), true),
            GetOrAddField(StringTableLoader.GetString(30937), true));
    }

    /// <summary>
    /// The next search-only items share one pattern: a nested builder with SearchMode on produces
    /// the binding over a joined source from GetOrCreateField. Phone and e-mail slots use alias
    /// suffix Index + 1 and the zero-based Index for the join.
    /// </summary>
    internal SecureRecordBase.ColumnBinding CreatePhoneItem(PhoneSchema fieldSchema, IScope scope)
    {
        if (!SearchMode)
            return null;

        return new PhoneFieldMapper(Context, null, StringTableLoader.GetString(158923))
        {
            SearchMode = SearchMode,
        }.CreateLabeledPhoneField(this, fieldSchema.Index, fieldSchema, scope,
            GetOrCreateField<SecureRecordBase.TypedAliasedName>(string.Format(StringTableLoader.GetString(36146), fieldSchema.Index + 1),
                alias => CreateIndexedLeadRef(alias, fieldSchema.Index)));
    }

    internal SecureRecordBase.ColumnBinding CreateEmailItem(EmailSchema fieldSchema, IScope scope)
    {
        if (!SearchMode)
            return null;

        var emailBuilder = new EmailQueryBuilder(Context, null, StringTableLoader.GetString(108639));
        return emailBuilder.CreateScopedEmailGroup(this, fieldSchema, scope,
            GetOrCreateField<SecureRecordBase.TypedAliasedName>(string.Format(StringTableLoader.GetString(158934), fieldSchema.Index + 1),
                alias => CreateIndexedRef(alias, fieldSchema.Index)));
    }

    /// <summary>
    /// The alias is formatted with the entity type's integer value, so the alias key here depends
    /// on the enum value rather than on a fixed slot number.
    /// </summary>
    internal SecureRecordBase.ColumnBinding CreateEntityKeyItem(MxEntityKeySchema fieldSchema, EntityType entityType)
    {
        if (!SearchMode)
            return null;

        return new LinkColumnMap(Context, null, StringTableLoader.GetString(158943))
        {
            SearchMode = SearchMode,
        }.CreateFieldDefinition(this, fieldSchema,
            GetOrCreateField<SecureRecordBase.TypedAliasedName>(string.Format(StringTableLoader.GetString(161661), (int)entityType),
                alias => CreateEntityRef(alias, entityType)));
    }

    internal SecureRecordBase.ColumnBinding CreateDurationItem(DurationSchema fieldSchema, IScope scope)
    {
        return BuildOptionalDuration(fieldSchema, scope);
    }

    /// <summary>
    /// The status column is always bound. In search mode the process key, number and stage key come
    /// from one set of columns. Otherwise only process key and number are bound, from another pair,
    /// and StageKeyColumn stays null. LeadStatusValue.ReadInto then leaves the stage name null.
    /// </summary>
    protected SecureRecordBase.ColumnBinding CreateLeadStatusItem(LeadStatusSchema fieldSchema, IScope scope)
    {
        var binding = new LeadStatusValue(fieldSchema, scope);
        binding.StatusColumn = GetOrAddField(StringTableLoader.GetString(29187), true);

        if (SearchMode)
        {
            binding.ProcessKeyColumn = GetOrAddField(StringTableLoader.GetString(160229), true);
            binding.ProcessNumberColumn = GetOrAddField(StringTableLoader.GetString(160242), true);
            binding.StageKeyColumn = GetOrAddField(StringTableLoader.GetString(160139), true);
        }
        else
        {
            binding.ProcessKeyColumn = GetOrAddField(StringTableLoader.GetString(160357), true);
            binding.ProcessNumberColumn = GetOrAddField(StringTableLoader.GetString(160372), true);
        }

        return binding;
    }

    /// <summary>
    /// The process and stage items each pass a fixed alias and ref factory to GetOrCreateField, so
    /// repeated calls reuse the key under which the join was first requested.
    /// </summary>
    internal SecureRecordBase.ColumnBinding CreateProcessItem(ProcessSchema fieldSchema, IScope scope)
    {
        if (!SearchMode)
            return null;

        return new ProcessViewSchema(Context, null, StringTableLoader.GetString(160846), StringTableLoader.GetString(17144))
        {
            SearchMode = true,
        }.BuildProcessView(this, fieldSchema, scope,
            GetOrCreateField<SecureRecordBase.TypedAliasedName>(StringTableLoader.GetString(6337), alias => CreateLeadAliasRef(alias)));
    }

    protected SecureRecordBase.ColumnBinding CreateProcessStageItem(ProcessStageSchema fieldSchema, IScope scope)
    {
        if (!SearchMode)
            return null;

        return new ProcessStageQueryBuilder(Context, null, StringTableLoader.GetString(160794), StringTableLoader.GetString(17144))
        {
            SearchMode = true,
        }.BuildProcessStageKeys(this, fieldSchema, scope,
            GetOrCreateField<SecureRecordBase.TypedAliasedName>(StringTableLoader.GetString(161648), alias => CreateLeadStatusRef(alias)));
    }

    internal SecureRecordBase.ColumnBinding CreateProcessSetupItem(ProcessSetupSchema fieldSchema, IScope scope)
    {
        if (!SearchMode)
            return null;

        return new ProcessSetupSearchBuilder(Context, null, StringTableLoader.GetString(17144))
        {
            SearchMode = true,
        }.BuildProcessSetup(this, fieldSchema, scope,
            GetOrCreateField<SecureRecordBase.TypedAliasedName>(StringTableLoader.GetString(158938), alias => CreateLeadRef(alias)));
    }

    internal SecureRecordBase.ColumnBinding CreateProcessStageSetupItem(ProcessStageSetupSchema fieldSchema, IScope scope)
    {
        if (!SearchMode)
            return null;

        return new ProcessStageSetupSqlBuilder(Context, null, StringTableLoader.GetString(17144))
        {
            SearchMode = true,
        }.BuildStageSetup(this, fieldSchema, scope,
            GetOrCreateField<SecureRecordBase.TypedAliasedName>(StringTableLoader.GetString(158951), alias => CreateLeadNameRef(alias)));
    }

    /// <summary>
    /// Both name bindings receive the same four columns, in the company, first, last, middle order
    /// of the NameValue constructor. They differ only in how ReadInto combines them.
    /// </summary>
    internal NameValue CreateReadOnlyNameItem(StringSchema fieldSchema)
    {
        return new ReadOnlyNameValue(fieldSchema,
            GetOrAddField(StringTableLoader.GetString(49495), true),
            GetOrAddField(StringTableLoader.GetString(77202), true),
            GetOrAddField(StringTableLoader.GetString(77229), true),
            GetOrAddField(StringTableLoader.GetString(160264), true));
    }

    internal NameValue CreateNameItem(StringSchema fieldSchema)
    {
        return new NameValue(fieldSchema,
            GetOrAddField(StringTableLoader.GetString(49495), true),
            GetOrAddField(StringTableLoader.GetString(77202), true),
            GetOrAddField(StringTableLoader.GetString(77229), true),
            GetOrAddField(StringTableLoader.GetString(160264), true));
    }

    /// <summary>
    /// Convenience overload that takes the binding id from the schema's own code. Id and number
    /// column names default to "lead_id" and "lead_number" on the host.
    /// </summary>
    internal LeadKeyValue CreateLeadQuery(SqlClauseBuilder host, LeadSchema schema, IScope scope,
        string sourceKind, string alias, string joinCondition,
        bool anySearch = false, string idColumn = "lead_id", string numberColumn = "lead_number")
    {
        return CreateLeadQueryCore(host, schema.Code.ID, schema, scope, sourceKind, alias, joinCondition, anySearch, idColumn, numberColumn);
    }

    /// <summary>
    /// Embeds this builder as a sub-select in another builder (the host). The two owner columns and
    /// the scoped property bindings are registered first, so AppendSelect includes them. The select
    /// is wrapped in a StatementSource with the given kind, alias and join condition, then added to
    /// the host. Bindings are remapped onto that source, and the owner columns are resolved through
    /// it. The returned binding's id and number columns are read from the host itself.
    /// </summary>
    internal LeadKeyValue CreateLeadQueryCore(SqlClauseBuilder host, string id, LeadSchema schema, IScope scope,
        string sourceKind, string alias, string joinCondition,
        bool anySearch = false, string idColumn = "lead_id", string numberColumn = "lead_number")
    {
        var binding = new LeadKeyValue(id);
        SecureRecordBase.DataColumn ownerIdColumn = GetOrAddField(StringTableLoader.GetString(36274), true);
        SecureRecordBase.DataColumn ownerNumberColumn = GetOrAddField(StringTableLoader.GetString(36282), true);

        // Property bindings are added only when both schema and scope are given. Otherwise the
        // binding carries only key columns and owner columns.
        if (schema != null && scope != null)
            binding.Items.AddRange(BuildMultiValueProperties(schema, scope));

        var select = new StringBuilder(1024);
        select.AppendLine(StringTableLoader.GetString(17877));
        AppendSelect(select);
        AppendTableHeader(select);
        select.Append(StringTableLoader.GetString(17879));

        var source = new SecureRecordBase.StatementSource(sourceKind, select.ToString(), alias, joinCondition);
        host.AddField(source);

        binding.Items.ForEach(item => item.Remap(host, source, null));

        binding.OwnerIdColumn = host.ResolveFieldReference(source, ownerIdColumn, null);
        binding.OwnerNumberColumn = host.ResolveFieldReference(source, ownerNumberColumn, null);
        binding.IdColumn = host.GetOrAddField(idColumn, true);
        binding.NumberColumn = host.GetOrAddField(numberColumn, true);

        return binding;
    }

    /// <summary>
    /// Binding for an address field. With no scope, only the key range over the two owner columns
    /// is mapped. With a scope, each named sub-field becomes a binding. Sub-fields without a schema
    /// are skipped, four looked-up codes are skipped outright, one code becomes a string accessor
    /// over a fixed column, and geo-locations get the coordinate columns. The rest go to the base
    /// resolver with the narrowed scope.
    /// </summary>
    public SqlClauseBuilder.AddressSchemaMapping CreateAddressItems(AddressSchema fieldSchema, IScope scope)
    {
        var mapping = new SqlClauseBuilder.AddressSchemaMapping(fieldSchema);

        if (scope == null)
        {
            mapping.Items.Add(BuildEntityKeyRange<AddressKey>((KeySchema)fieldSchema[StringTableLoader.GetString(16879)],
                StringTableLoader.GetString(36274), StringTableLoader.GetString(36282)));
            return mapping;
        }

        foreach (string name in scope.GetScope())
        {
            MxFieldSchema subSchema = fieldSchema[name];
            if (subSchema == null)
                continue;

            if (subSchema.Code.Any(StringTableLoader.GetString(16879)))
            {
                mapping.Items.Add(BuildEntityKeyRange<AddressKey>((KeySchema)subSchema,
                    StringTableLoader.GetString(36274), StringTableLoader.GetString(36282)));
                continue;
            }

            if (subSchema.Code.Any(StringTableLoader.GetString(46708), StringTableLoader.GetString(46681),
                    StringTableLoader.GetString(52229), StringTableLoader.GetString(59885)))
                continue;

            if (subSchema.Code.Any(StringTableLoader.GetString(16875)))
            {
                mapping.Items.Add(CreateStringAccessorForSchema((StringSchema)subSchema, GetOrAddField(StringTableLoader.GetString(17755), true)));
                continue;
            }

            if (subSchema is GeoLocationSchema)
            {
                mapping.Items.Add(CreateGeoLocationColumns((GeoLocationSchema)subSchema, scope));
                continue;
            }

            mapping.Items.Add(base.ResolveFieldType(subSchema, scope.GetPropertyScope(name)));
        }

        return mapping;
    }

    /// <summary>
    /// Search-only binding for an address-book entry field. A nested AbEntryQuery runs
    /// OnBeforeBuild(false) so it requires only its base column. It is given an extra joined
    /// reference and three columns registered by factory. Its scoped bindings always include a key
    /// range. The sub-select, including the nested query's own filter from ToSql(null), is wrapped
    /// as a StatementSource with a fixed alias. That source is added to this builder, and the
    /// bindings are remapped onto it.
    /// </summary>
    internal AbEntryQuery.AbEntryEntity CreateAbEntryItem(string id, AbEntrySchema schema, IScope scope)
    {
        if (!SearchMode)
            return null;

        var entity = new AbEntryQuery.AbEntryEntity(id, null)
        {
            idColumn = GetOrAddField(StringTableLoader.GetString(72809), true),
            indexColumn = GetOrAddField(StringTableLoader.GetString(72817), true)
        };

        var bindings = new List<SecureRecordBase.ColumnBinding>();
        var abEntryQuery = new AbEntryQuery(Context, null, StringTableLoader.GetString(17144)) { SearchMode = true };
        abEntryQuery.ClientType = ClientType.Unknown;
        abEntryQuery.OnBeforeBuild(false);

        var addressBookRef = new SecureRecordBase.TypedAliasedName(StringTableLoader.GetString(85585), StringTableLoader.GetString(158607),
            StringTableLoader.GetString(6337),
            string.Format(StringTableLoader.GetString(158959), abEntryQuery.ClauseContext.AliasOrName, StringTableLoader.GetString(6337)));
        abEntryQuery.AddField(addressBookRef);

        abEntryQuery.AddFieldFromFactory(StringTableLoader.GetString(158815), (name, ordinal) =>
            new SecureRecordBase.DataColumn(addressBookRef, name, StringTableLoader.GetString(115389), ordinal, SqlDbType.VarChar, false, 24));
        abEntryQuery.AddFieldFromFactory(StringTableLoader.GetString(158820), (name, ordinal) =>
            new SecureRecordBase.DataColumn(addressBookRef, name, StringTableLoader.GetString(115271), ordinal, SqlDbType.Int, false, -1));
        abEntryQuery.AddFieldFromFactory(StringTableLoader.GetString(158829), (name, ordinal) =>
            new SecureRecordBase.DataColumn(addressBookRef, name, StringTableLoader.GetString(156835), ordinal, SqlDbType.SmallInt, false, -1));

        if (schema != null && scope != null)
        {
            bindings = abEntryQuery.BuildMultiValueProperties(schema, scope);
            // A key-range binding is appended only when no binding already has the key id,
            // compared without case, so the entry key is read exactly once.
            if (!bindings.Exists(binding => ModelHelpers.CaselessSysEqual(binding.ID, StringTableLoader.GetString(16879))))
                bindings.Add(abEntryQuery.BuildNamedEntityKeyRange<AbEntryKey>(StringTableLoader.GetString(16533),
                    StringTableLoader.GetString(36249), StringTableLoader.GetString(36259)));
        }
        else
        {
            bindings.Add(abEntryQuery.BuildNamedEntityKeyRange<AbEntryKey>(StringTableLoader.GetString(16533),
                StringTableLoader.GetString(36249), StringTableLoader.GetString(36259)));
        }

        var select = new StringBuilder(1024);
        select.AppendLine(StringTableLoader.GetString(17877));
        abEntryQuery.AppendSelect(select);
        abEntryQuery.AppendTableHeader(select);
        abEntryQuery.AppendBlock2(select, abEntryQuery.ToSql(null));
        select.Append(StringTableLoader.GetString(17879));

        var source = new SecureRecordBase.StatementSource(StringTableLoader.GetString(43079), select.ToString(),
            StringTableLoader.GetString(54715),
            string.Format(StringTableLoader.GetString(158835), ClauseContext.AliasOrName, StringTableLoader.GetString(54715)));
        AddField(source);

        bindings.ForEach(binding => binding.Remap(this, source, null));
        entity.Items.AddRange(bindings);
        // The entry id and index columns are looked up by name after the source has been added.
        // They refer to fields that already exist on this builder rather than creating new ones.
        entity.entryIdColumn = FindFieldByName(StringTableLoader.GetString(76970));
        entity.entryIndexColumn = FindFieldByName(StringTableLoader.GetString(76868));

        return entity;
    }

    /// <summary>
    /// Binds four fixed columns, by name, to a structured address binding with the given id.
    /// </summary>
    internal SecureRecordBase.ColumnAccessBinding CreateStructuredAddressItem(string id)
    {
        return new SecureRecordBase.ColumnAccessBinding(id,
            GetOrAddField(StringTableLoader.GetString(36174), true),
            GetOrAddField(StringTableLoader.GetString(43934), true),
            GetOrAddField(StringTableLoader.GetString(34398), true),
            GetOrAddField(StringTableLoader.GetString(34389), true));
    }

    /// <summary>
    /// Two-level security status binding using the lead security handler. It binds full-access and
    /// read-access value and flag columns.
    /// </summary>
    internal SecureRecordBase.ColumnBinding CreateSecurityStatusItem(SecStatus2LvlSchema fieldSchema, IScope scope)
    {
        return new SecureRecordBase.SecStatus2LvlBinding(Context.Security.LeadHandler, fieldSchema, scope)
        {
            FullAccessValue = GetOrAddField(StringTableLoader.GetString(46756), true),
            FullAccessFlag = GetOrAddField(StringTableLoader.GetString(46097), true),
            ReadAccessValue = GetOrAddField(StringTableLoader.GetString(46774), true),
            ReadAccessFlag = GetOrAddField(StringTableLoader.GetString(46765), true),
        };
    }

    /// <summary>
    /// Phrase-search handler for leads. The constructor maps five looked-up term kinds to methods
    /// that add filters through the session's typed parameters. AppendSqlWhere handles words that
    /// reach the default path.
    /// </summary>
    internal class PhraseHandler : UdfPhraseBuilder<SqlClauseBuilder>
    {
        public PhraseHandler(SqlClauseBuilder session) : base(session, ClientType.Lead)
        {
            Handlers.Add(StringTableLoader.GetString(17855), new PhraseClauseHandler.TermHandler(ApplyStartsWithTerm));
            Handlers.Add(StringTableLoader.GetString(49495), new PhraseClauseHandler.TermHandler(ApplyEndsWithTerm));
            Handlers.Add(StringTableLoader.GetString(54347), new PhraseClauseHandler.TermHandler(ApplyContainsTerm));
            Handlers.Add(StringTableLoader.GetString(54589), new PhraseClauseHandler.TermHandler(ApplyJoinedTerm));
            Handlers.Add(StringTableLoader.GetString(54564), new PhraseClauseHandler.TermHandler(ApplyEachWord));
        }

        /// <summary>
        /// For each word, collects alternative conditions. The quoted-or-search form is always
        /// tried. The LIKE form is added when hyphenation classifies at zero or above, and the
        /// combined pattern form when the digit classification does. Null results are dropped. A
        /// word with no conditions adds no filter. Otherwise its alternatives are joined with a
        /// looked-up separator and added as one filter, negated when word.Not is set.
        /// </summary>
        protected override void AppendSqlWhere(PhraseClause.Term term)
        {
            Action<List<string>, string> addCriteria = (criteria, condition) =>
            {
                if (condition != null)
                    criteria.Add(condition);
            };

            foreach (PhraseClause.Word word in term.Words)
            {
                int hyphenation = PhraseClauseHandler.ClassifyHyphenation(word);
                int digits = PhraseClauseHandler.ClassifyDigitWord(word);

                var criteria = new List<string>(8);
                addCriteria(criteria, FormatQuotedWord(word));

                if (hyphenation >= 0)
                    addCriteria(criteria, FormatUnquotedWord(word));

                if (digits >= 0)
                    addCriteria(criteria, FormatWordCriteria(word));

                if (criteria.Count == 0)
                    continue;

                AddFilter(SqlClauseBuilder.JoinNonEmpty(StringTableLoader.GetString(81594), criteria), word.Not);
            }
        }

        /// <summary>
        /// Quoted words are formatted as an exact term and other words as a search term. A null
        /// formatted value yields null, so the caller skips it. The text travels as a VarChar
        /// parameter, never inline.
        /// </summary>
        protected string FormatQuotedWord(PhraseClause.Word word)
        {
            string text = word.Quoted
                ? PhraseClauseHandler.FormatQuotedTerm(word.Value)
                : PhraseClauseHandler.FormatSearchTerm(word.Value);

            if (text == null)
                return null;

            return string.Format(StringTableLoader.GetString(156639), Session.AddTypedParameter(SqlDbType.VarChar, text, null));
        }

        public void ApplyStartsWithTerm(PhraseClause.Term term)
        {
            AddTermFilter(term, value => string.Format(StringTableLoader.GetString(155841), value));
        }

        public void ApplyEndsWithTerm(PhraseClause.Term term)
        {
            AddTermFilter(term, value => string.Format(StringTableLoader.GetString(157635), value));
        }

        /// <summary>
        /// Contains terms are split in two: quoted words go through one template and unquoted words
        /// through another, each as a separate filtered pass over the same term.
        /// </summary>
        public void ApplyContainsTerm(PhraseClause.Term term)
        {
            AddFilteredTerm(term, value => string.Format(StringTableLoader.GetString(157391), value), word => word.Quoted);
            AddFilteredTerm(term, value => string.Format(StringTableLoader.GetString(157088), value), word => !word.Quoted);
        }

        /// <summary>
        /// All words of the term are joined with a looked-up separator into one synthetic word.
        /// That word takes its Quoted and Not flags from the first word only. An empty term adds
        /// nothing.
        /// </summary>
        public void ApplyJoinedTerm(PhraseClause.Term term)
        {
            if (term.Words.Count > 0)
            {
                AddFilter(FormatWordCriteria(new PhraseClause.Word(false, string.Join(StringTableLoader.GetString(29854), term.Words), term.Words[0].Quoted)),
                    term.Words[0].Not);
            }
        }

        /// <summary>
        /// One condition with three VarChar parameters: the normalised text, a prefix pattern and a
        /// suffix pattern, all derived from the same word value.
        /// </summary>
        public string FormatWordCriteria(PhraseClause.Word word)
        {
            return string.Format(StringTableLoader.GetString(156368),
                Session.AddTypedParameter(SqlDbType.VarChar, PhraseClauseHandler.NormalizeSearchText(word.Value), null),
                Session.AddTypedParameter(SqlDbType.VarChar, PhraseClauseHandler.ToPrefixPattern(word.Value), null),
                Session.AddTypedParameter(SqlDbType.VarChar, PhraseClauseHandler.ToSuffixPattern(word.Value), null));
        }

        public void ApplyEachWord(PhraseClause.Term term)
        {
            foreach (PhraseClause.Word word in term.Words)
            {
                AddFilter(FormatUnquotedWord(word), word.Not);
            }
        }

        /// <summary>
        /// Returns null when no LIKE pattern can be built from the word. Otherwise the pattern is
        /// bound as a VarChar parameter.
        /// </summary>
        public string FormatUnquotedWord(PhraseClause.Word word)
        {
            string pattern = PhraseClauseHandler.ToLikePattern(word.Value);
            if (pattern == null)
                return null;

            return string.Format(StringTableLoader.GetString(155997), Session.AddTypedParameter(SqlDbType.VarChar, pattern, null));
        }
    }

    /// <summary>
    /// Writes an entity key into three columns. A null key, or one with an empty Id, sets only the
    /// id column to DBNull and leaves the number and type columns untouched. Otherwise the id,
    /// number and integer entity type are written through the column setters.
    /// </summary>
    internal class EntityKeyWriter : SqlClauseBuilder.EntityKeyFieldMapping
    {
        public EntityKeyWriter(string id, SecureRecordBase.DataColumn entityTypeColumn, SecureRecordBase.DataColumn idColumn, SecureRecordBase.DataColumn numberColumn)
            : base(id, entityTypeColumn, idColumn, numberColumn)
        {
        }

        public override void WriteFrom(Action<int, object> setValue, IValue value)
        {
            var key = value as MxEntityKey;

            if (key == null || string.IsNullOrEmpty(key.Id))
            {
                setValue(IdColumn2.Ordinal, DBNull.Value);
                return;
            }

            SecureRecordBase.DataColumn.SetStringColumn(key.Id, IdColumn2, setValue);
            SecureRecordBase.DataColumn.SetIntColumn(key.Number, NumberColumn2, setValue);
            SecureRecordBase.DataColumn.SetIntColumn((int)key.EntityType, EntityTypeColumn2, setValue);
        }
    }

    /// <summary>
    /// Reads and writes the lead status field. StatusColumn holds the status number.
    /// ProcessKeyColumn and ProcessNumberColumn hold the stage key. StageKeyColumn, bound only in
    /// search mode, holds the stage text. FieldScope limits which sub-properties ReadInto fills.
    /// </summary>
    internal class LeadStatusValue : SecureRecordBase.ColumnBindingBase
    {
        public SecureRecordBase.DataColumn StatusColumn;
        public SecureRecordBase.DataColumn ProcessKeyColumn;
        public SecureRecordBase.DataColumn ProcessNumberColumn;
        public SecureRecordBase.DataColumn StageKeyColumn;

        protected IScope FieldScope;

        public LeadStatusValue(LeadStatusSchema fieldSchema, IScope scope)
            : base(fieldSchema.Code.ID)
        {
            FieldScope = scope;
        }

        /// <summary>
        /// Turns the row into a status. Status 1 with a non-empty process key yields a stage key
        /// built from the key and number, plus the stage text when that column exists. Statuses 2,
        /// 3 and 0 take the schema's Converted, Archived and Unqualified display values. Anything
        /// else, including status 1 with an empty key, gets a fixed looked-up display text. A
        /// missing status reads as 0.
        /// </summary>
        public override void ReadInto(Func<int, object> getValue, IValue value)
        {
            int status = SecureRecordBase.DataColumn.ReadInt32(getValue, StatusColumn, 0);
            string stageId = SecureRecordBase.DataColumn.ToStringOrDefault(getValue(ProcessKeyColumn.Ordinal), null);
            var leadStatus = value as LeadStatus;

            if (status == 1 && !string.IsNullOrEmpty(stageId))
            {
                int stageNumber = SecureRecordBase.DataColumn.ReadInt32(getValue, ProcessNumberColumn, null);
                string stageName = StageKeyColumn != null
                    ? SecureRecordBase.DataColumn.ToStringValue(getValue(StageKeyColumn.Ordinal), null)
                    : null;

                SetStatusValue(status, new ProcessStageSetupKey(stageId, stageNumber), stageName, leadStatus);
                return;
            }

            if (status == 2)
            {
                SetStatusValue(status, null, leadStatus.Schema.Status2DisplayValue(LeadStatusSchema.Status.Converted), leadStatus);
                return;
            }

            if (status == 3)
            {
                SetStatusValue(status, null, leadStatus.Schema.Status2DisplayValue(LeadStatusSchema.Status.Archived), leadStatus);
                return;
            }

            if (status == 0)
            {
                SetStatusValue(status, null, leadStatus.Schema.Status2DisplayValue(LeadStatusSchema.Status.Unqualified), leadStatus);
                return;
            }

            SetStatusValue(status, null, StringTableLoader.GetString(55482), leadStatus);
        }

        /// <summary>
        /// Converts the stored integer property to a LeadSchema status and writes it. The stage key
        /// id and number are written only when the key property has a value and the status is not
        /// 0, so an Unqualified status never stores a stage.
        /// </summary>
        public override void WriteFrom(Action<int, object> setValue, IValue value)
        {
            var leadStatus = value as LeadStatus;
            LeadStatusSchema.Status status = LeadStatusSchema.Data2Status(leadStatus.Property<IntegerField>(StringTableLoader.GetString(31529)).Value);

            SecureRecordBase.DataColumn.SetIntColumn((int)status, StatusColumn, setValue);

            if (!MxMultiValue.HasPropertyValue(leadStatus, StringTableLoader.GetString(16879)) || (int)status == 0)
                return;

            SecureRecordBase.DataColumn.SetStringColumn(leadStatus.Property<ProcessStageSetupKey>(StringTableLoader.GetString(16879)).Id, ProcessKeyColumn, setValue);
            SecureRecordBase.DataColumn.SetIntColumn(leadStatus.Property<ProcessStageSetupKey>(StringTableLoader.GetString(16879)).Number, ProcessNumberColumn, setValue);
        }

        /// <summary>
        /// With no scope, only the status number is set. With a scope, the status number, stage key
        /// and display text are each set only when the scope names them. A stage without a value
        /// clears the key property instead of assigning it.
        /// </summary>
        protected void SetStatusValue(int status, ProcessStageSetupKey stage, string displayValue, LeadStatus leadStatus)
        {
            if (FieldScope == null)
            {
                leadStatus.Property<IntegerValue>(StringTableLoader.GetString(31529)).Value = status;
                return;
            }

            if (FieldScope.Contains(StringTableLoader.GetString(31508)))
            {
                leadStatus.Property<IntegerValue>(StringTableLoader.GetString(31529)).Value = status;
            }

            if (FieldScope.Contains(StringTableLoader.GetString(16879)))
            {
                if (ModelHelpers.HasValue(stage))
                    leadStatus.Property<ProcessStageSetupKey>(StringTableLoader.GetString(16879)).Assign((MxEntityKey)stage);
                else
                    leadStatus.Property<ProcessStageSetupKey>(StringTableLoader.GetString(16879)).Clear();
            }

            if (FieldScope.Contains(StringTableLoader.GetString(16875)))
            {
                leadStatus.Property<StringValue>(StringTableLoader.GetString(16875)).Value = displayValue;
            }
        }

        /// <summary>
        /// Re-points all four columns at the given source, for when the binding is moved into an
        /// outer query, as CreateLeadQueryCore does.
        /// </summary>
        public override void Remap(SqlClauseBuilder builder, SecureRecordBase.NamedSource source, Func<string, string> rename = null)
        {
            StatusColumn = builder.ResolveFieldReference(source, StatusColumn, rename);
            ProcessKeyColumn = builder.ResolveFieldReference(source, ProcessKeyColumn, rename);
            ProcessNumberColumn = builder.ResolveFieldReference(source, ProcessNumberColumn, rename);
            StageKeyColumn = builder.ResolveFieldReference(source, StageKeyColumn, rename);
        }
    }

    /// <summary>
    /// Name binding whose text always combines all four parts, company included. Unlike NameValue,
    /// the company part is not dropped when a personal name is present.
    /// </summary>
    internal class ReadOnlyNameValue : NameValue
    {
        public ReadOnlyNameValue(StringSchema fieldSchema,
            SecureRecordBase.DataColumn colCName, SecureRecordBase.DataColumn colFName,
            SecureRecordBase.DataColumn colLName, SecureRecordBase.DataColumn colMName)
            : base(fieldSchema, colCName, colFName, colLName, colMName)
        {
        }

        /// <summary>
        /// When every part is empty the joined text is empty, and the value is cleared rather than
        /// left as an empty string.
        /// </summary>
        public override void ReadInto(Func<int, object> getValue, IValue value)
        {
            var name = value as IStringValue;

            name.Value = JoinFullName(
                SecureRecordBase.DataColumn.ToStringValue(getValue(colLName.Ordinal), ""),
                SecureRecordBase.DataColumn.ToStringValue(getValue(colFName.Ordinal), ""),
                SecureRecordBase.DataColumn.ToStringValue(getValue(colMName.Ordinal), ""),
                SecureRecordBase.DataColumn.ToStringValue(getValue(colCName.Ordinal), ""));

            if (string.IsNullOrEmpty(name.Value))
                name.Clear();
        }

        public override void Remap(SqlClauseBuilder builder, SecureRecordBase.NamedSource source, Func<string, string> rename = null)
        {
            colCName = builder.ResolveFieldReference(source, colCName, rename);
            colFName = builder.ResolveFieldReference(source, colFName, rename);
            colLName = builder.ResolveFieldReference(source, colLName, rename);
            colMName = builder.ResolveFieldReference(source, colMName, rename);
        }
    }

    /// <summary>
    /// Full-name binding over company, first, last and middle name columns. The setters are
    /// protected so the derived class and Remap can swap the columns.
    /// </summary>
    internal class NameValue : SecureRecordBase.ColumnBindingBase
    {
        public SecureRecordBase.DataColumn colCName { get; protected set; }
        public SecureRecordBase.DataColumn colFName { get; protected set; }
        public SecureRecordBase.DataColumn colLName { get; protected set; }
        public SecureRecordBase.DataColumn colMName { get; protected set; }

        public NameValue(StringSchema fieldSchema,
            SecureRecordBase.DataColumn colCName, SecureRecordBase.DataColumn colFName,
            SecureRecordBase.DataColumn colLName, SecureRecordBase.DataColumn colMName)
            : base(fieldSchema.Code.ID)
        {
            this.colCName = colCName;
            this.colFName = colFName;
            this.colLName = colLName;
            this.colMName = colMName;
        }

        /// <summary>
        /// If any of first, last or middle is non-empty, the personal name is joined and the
        /// company is left out. Otherwise the company alone is used. An empty result clears the
        /// value.
        /// </summary>
        public override void ReadInto(Func<int, object> getValue, IValue value)
        {
            var name = value as IStringValue;

            string fname = SecureRecordBase.DataColumn.ToStringValue(getValue(colFName.Ordinal), "");
            string lname = SecureRecordBase.DataColumn.ToStringValue(getValue(colLName.Ordinal), "");
            string mname = SecureRecordBase.DataColumn.ToStringValue(getValue(colMName.Ordinal), "");
            string cname = SecureRecordBase.DataColumn.ToStringValue(getValue(colCName.Ordinal), "");

            if (!string.IsNullOrEmpty(fname) || !string.IsNullOrEmpty(lname) || !string.IsNullOrEmpty(mname))
            {
                name.Value = JoinFullName(
                    SecureRecordBase.DataColumn.ToStringValue(getValue(colLName.Ordinal), ""),
                    SecureRecordBase.DataColumn.ToStringValue(getValue(colFName.Ordinal), ""),
                    SecureRecordBase.DataColumn.ToStringValue(getValue(colMName.Ordinal), ""),
                    "");
            }
            else if (!string.IsNullOrEmpty(cname))
            {
                name.Value = JoinFullName("", "", "",
                    SecureRecordBase.DataColumn.ToStringValue(getValue(colCName.Ordinal), ""));
            }

            if (string.IsNullOrEmpty(name.Value))
                name.Clear();
        }

        /// <summary>
        /// Builds a display name from its parts. A last name on its own is used as is. A last name
        /// followed by other parts gets a looked-up separator after it. A first name is appended
        /// directly. A middle name is appended directly when the first name is empty, and after
        /// another separator otherwise. Any one-character part gets a looked-up suffix. The company
        /// comes last, after a separator if the name so far is non-empty. For example, a
        /// one-character last name with a first name gives last, suffix, separator, first.
        /// </summary>
        public static string JoinFullName(string lastName, string firstName, string middleName, string companyName)
        {
            string name = "";

            if (lastName.Length > 0 && firstName.Length == 0 && middleName.Length == 0)
            {
                name += lastName;
                if (lastName.Length == 1)
                    name += StringTableLoader.GetString(29405);
            }
            else if (lastName.Length > 0)
            {
                name += lastName;
                if (lastName.Length == 1)
                    name += StringTableLoader.GetString(29405);
                name += StringTableLoader.GetString(30457);
            }

            if (firstName.Length > 0)
            {
                name += firstName;
                if (firstName.Length == 1)
                    name += StringTableLoader.GetString(29405);
            }

            if (middleName.Length > 0)
            {
                if (firstName.Length == 0 && lastName.Length >= 0)
                    name += middleName;
                else
                    name = name + StringTableLoader.GetString(29854) + middleName;

                if (middleName.Length == 1)
                    name += StringTableLoader.GetString(29405);
            }

            if (companyName.Length > 0)
            {
                if (name.Length > 0)
                    name += StringTableLoader.GetString(116956);
                name += companyName;
            }

            return name;
        }

        /// <summary>
        /// Same column rebinding as ReadOnlyNameValue.Remap, so both bindings survive being moved
        /// into an outer source.
        /// </summary>
        public override void Remap(SqlClauseBuilder builder, SecureRecordBase.NamedSource source, Func<string, string> rename = null)
        {
            colCName = builder.ResolveFieldReference(source, colCName, rename);
            colFName = builder.ResolveFieldReference(source, colFName, rename);
            colLName = builder.ResolveFieldReference(source, colLName, rename);
            colMName = builder.ResolveFieldReference(source, colMName, rename);
        }
    }

    /// <summary>
    /// Binding for an embedded lead object or a bare lead key. The id and number columns come from
    /// the host query, and the owner columns are resolved through the lead sub-select, as
    /// CreateLeadQueryCore sets them. The owner id tells whether the joined lead row was visible.
    /// </summary>
    internal class LeadKeyValue : SecureRecordBase.BindingCollection
    {
        public SecureRecordBase.DataColumn IdColumn;
        public SecureRecordBase.DataColumn NumberColumn;
        public SecureRecordBase.DataColumn OwnerIdColumn;
        public SecureRecordBase.DataColumn OwnerNumberColumn;

        public LeadKeyValue(LeadSchema schema)
            : base(schema.Code.ID)
        {
        }

        public LeadKeyValue(string fid)
            : base(fid)
        {
        }

        /// <summary>
        /// Lead objects get the full read, with access checks and nested properties. A bare LeadKey
        /// only gets id and number. Values of any other type are left untouched.
        /// </summary>
        public override void ReadInto(Func<int, object> getValue, IValue value)
        {
            var leadObject = value as ILeadObject;

            if (leadObject != null)
            {
                ReadLeadObjectKey(getValue, leadObject);
                return;
            }

            if (value is LeadKey)
            {
                ReadLeadKeyValue(getValue, value as LeadKey);
            }
        }

        /// <summary>
        /// Writing is a no-op, so changes to an embedded lead are never written back through this
        /// binding.
        /// </summary>
        public override void WriteFrom(Action<int, object> setValue, IValue value)
        {
        }

        /// <summary>
        /// An empty id clears the object. If the key cannot be assigned, the object is marked
        /// access-denied with one message. With the key set, a non-empty owner id means the joined
        /// lead row was found, and the nested bindings fill the object through the base read.
        /// Otherwise it is marked access-denied with a second message. A null OwnerIdColumn is
        /// treated as a missing owner.
        /// </summary>
        protected void ReadLeadObjectKey(Func<int, object> getValue, ILeadObject leadObject)
        {
            string id = SecureRecordBase.DataColumn.ToStringOrDefault(getValue(IdColumn.Ordinal), null);
            int number = SecureRecordBase.DataColumn.ToInt32Value(getValue(NumberColumn.Ordinal), 0);

            string ownerId;
            if (OwnerIdColumn != null)
                ownerId = SecureRecordBase.DataColumn.ToStringOrDefault(getValue(OwnerIdColumn.Ordinal), null);
            else
                ownerId = null;

            if (string.IsNullOrEmpty(id))
            {
                leadObject.Clear();
                return;
            }

            if (!leadObject.Key.Assign(id, number))
            {
                leadObject.MarkAccessDenied(StringTableLoader.GetString(116866));
                return;
            }

            if (!string.IsNullOrEmpty(ownerId))
            {
                base.ReadInto(getValue, (IValue)leadObject);
                return;
            }

            leadObject.MarkAccessDenied(StringTableLoader.GetString(116952));
        }

        /// <summary>
        /// A non-empty id assigns the key with its number, which defaults to 0 when the column is
        /// null. An empty id clears the key.
        /// </summary>
        protected void ReadLeadKeyValue(Func<int, object> getValue, LeadKey key)
        {
            string id = SecureRecordBase.DataColumn.ToStringOrDefault(getValue(IdColumn.Ordinal), null);
            int number = SecureRecordBase.DataColumn.ToInt32Value(getValue(NumberColumn.Ordinal), 0);

            if (!string.IsNullOrEmpty(id))
            {
                key.Assign(id, number);
                return;
            }

            key.Clear();
        }
    }
}
