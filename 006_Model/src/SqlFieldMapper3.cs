/*
 * Turns schema fields and query clauses for one record type into SQL column bindings and condition
 * text, on top of UdfFieldQueryBase. The constructor registers two aliased sources. CreateField
 * then builds each column on the main clause context, on one of those sources, or on a reference
 * created once per key. ResolveColumnName and FormatValue translate outside names and schema codes
 * into the field ids CreateField recognises. ResolveFieldType picks a ColumnBinding per schema
 * field, and the nested bindings decode integer flag columns into type, role, permission and
 * privilege values on read and refuse writes. AppendFieldClause routes boolean, key, role,
 * permission and email clauses to builders that check the operator and value count before joining
 * per-property conditions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

using Valraria.Model;
using Valraria.Model.Query;

/// <summary>
/// Field mapper whose constructor always hands the base class table entry 67841 together with the
/// caller's scope; every lookup below keys fields by string-table entries rather than literal
/// names.
/// </summary>
internal class SqlFieldMapper3 : UdfFieldQueryBase
{
    #region overridable functions

    /// <summary>
    /// Tests run top to bottom and the first match wins. The PhoneSchema type test only sees fields
    /// whose code missed every earlier test. An EmailSchema whose code matches entry 11533 is
    /// handled by CreateEmailItem, not BuildEmailFilter, because that code test comes first. Fields
    /// matching nothing go to the base implementation.
    /// </summary>
    internal override SecureRecordBase.ColumnBinding ResolveFieldType(MxFieldSchema f, IScope scope)
    {
        if (f.Code.Equals(StringTableLoader.GetString(16879)))
        {
            return CreateUserKeyItem((UidKeySchema)f);
        }
        else if (f.Code.Equals(StringTableLoader.GetString(166195)))
        {
            // Entry 166195 is also the field key that CreateTypeEnumItem binds and
            // AppendBooleanClause filters on.
            return BuildIntegerWithDefault((IntegerSchema)f, scope, 0 /*default value*/);
        }
        else if (f.Code.Equals(StringTableLoader.GetString(68003)))
        {
            return BuildBooleanWithValue((BooleanSchema)f, scope, /* default value */ false);
        }
        else if (f.Code.Any(StringTableLoader.GetString(163578)))
        {
            // The cast assumes any field passing this code test is a TypeEnumSchema; TypeEnumItem
            // then expands one integer column into a list of values.
            return CreateTypeEnumItem((UserSchema.TypeEnumSchema)f);
        }
        else if (f.Code.Equals(StringTableLoader.GetString(61787)) || f.Code.Equals(StringTableLoader.GetString(61789)))
        {
            // Both codes share one builder, which uses the scope to decide which of the four role
            // columns get fetched.
            return CreateRoleItem(f.Code.ID, (RoleSchema)f, scope);
        }
        else if (f.Code.Equals(StringTableLoader.GetString(61792)))
        {
            return CreatePermissionsItem(f.Code.ID, (PermissionsSchema)f, scope);
        }
        else if (f.Code.Equals(StringTableLoader.GetString(61812)))
        {
            return CreatePrivilegesItem(f.Code.ID, (PrivilegesSchema)f, scope);
        }
        else if (f.Code.Equals(StringTableLoader.GetString(61823)))
        {
            // No option string is passed, so the UidKeyEnumItem is built from its fixed column
            // alone.
            return CreateUidKeyEnumItem(f.Code.ID, (UidKeyEnumSchema)f, null);
        }
        else if (f.Code.Equals(StringTableLoader.GetString(61761)))
        {
            // Fields with this code get a null binding, so no column is added for them.
            return null;
        }
        else if (f as PhoneSchema != null)
        {
            return BuildPhoneFilter((PhoneSchema)f, scope);
        }
        else if (f.Code.Any(StringTableLoader.GetString(11533)))
        {
            return CreateEmailItem((EmailSchema)f, scope);
        }
        else if (f as EmailSchema != null)
        {
            return BuildEmailFilter((EmailSchema)f, scope);
        }
        else
        {
            return base.ResolveFieldType(f, scope);
        }
    }

    /// <summary>
    /// Wraps CreateKeyAccessor for UserKey over the field keyed 68011, added through GetOrAddField
    /// with true as its second argument.
    /// </summary>
    public SecureRecordBase.ColumnBinding CreateUserKeyItem(UidKeySchema f)
    {
        return CreateKeyAccessor<UserKey>(Context, f, GetOrAddField(StringTableLoader.GetString(68011), true));
    }

    /// <summary>
    /// The single column keyed 166195 carries every type flag; the enum list is derived from it in
    /// TypeEnumItem.ReadInto.
    /// </summary>
    public SecureRecordBase.ColumnBinding CreateTypeEnumItem(UserSchema.TypeEnumSchema f)
    {
        return new TypeEnumItem(f.Code.ID, GetOrAddField(StringTableLoader.GetString(166195), true));
    }

    /// <summary>
    /// Builds one string accessor per scope entry. With a null scope the single entry 54347 is used
    /// instead, while an empty scope yields an EmailClause2 with no items.
    /// </summary>
    internal SqlClauseBuilder.EmailClause2 CreateEmailItem(EmailSchema f, IScope scope)
    {
        var cols = new SqlClauseBuilder.EmailClause2(f);
        // Extensions.AsEnumerable wraps the lone default entry so both cases share one loop.
        foreach (var scopeEach in (scope != null ? scope.GetScope() : Valraria.Model.Extensions.AsEnumerable<string>(StringTableLoader.GetString(54347))))
        {
            MxFieldSchema sch = f[scopeEach];
            // Entries with no sub-schema, or whose code matches either excluded entry, add
            // nothing.
            if (sch != null && !sch.Code.Any(StringTableLoader.GetString(46681)) && !sch.Code.Any(StringTableLoader.GetString(52229)))
            {
                // Every accessor is bound to the same field key 70348, which CreateField builds as
                // a VarChar with size 120 on the second constructor source.
                cols.Items.Add(CreateStringAccessorForSchema((StringSchema)sch, GetOrAddField(StringTableLoader.GetString(70348), true)));
            }
        }
        return cols;
    }

    /// <summary>
    /// Fills only the role columns the scope asks for and leaves the rest null, which
    /// RoleItem.ReadInto and Remap then skip. Example: a scope whose only entry lowercases to entry
    /// 166019 yields a RoleItem with just AdministratorColumn set.
    /// </summary>
    internal RoleItem CreateRoleItem(String id, RoleSchema param, IScope scope)
    {
        SecureRecordBase.DataColumn administrator = null, customerService = null, knowledgeBase = null, sales = null;

        // Entry 54373 in the scope selects all four columns at once, and the per-entry matching is
        // skipped.
        if (scope.Contains(StringTableLoader.GetString(54373)))
        {
            administrator = GetOrAddField(StringTableLoader.GetString(166084), true);
            customerService = GetOrAddField(StringTableLoader.GetString(166089), true);
            knowledgeBase = GetOrAddField(StringTableLoader.GetString(166112), true);
            sales = GetOrAddField(StringTableLoader.GetString(166141), true);
        }
        else
        {
            foreach (var e in scope.GetScope())
            {
                // Entries are lowercased with ToSysLower before comparing, so case in the scope
                // does not matter. Two different keys each reach the customer-service and sales
                // columns, and unrecognised entries are ignored.
                String key = ModelHelpers.ToSysLower(e);
                if (key == StringTableLoader.GetString(166019))
                {
                    administrator = GetOrAddField(StringTableLoader.GetString(166084), true);
                }
                else if (key == StringTableLoader.GetString(166033) || key == StringTableLoader.GetString(166056))
                {
                    customerService = GetOrAddField(StringTableLoader.GetString(166089), true);
                }
                else if (key == StringTableLoader.GetString(165967))
                {
                    knowledgeBase = GetOrAddField(StringTableLoader.GetString(166112), true);
                }
                else if (key == StringTableLoader.GetString(165989) || key == StringTableLoader.GetString(165994))
                {
                    sales = GetOrAddField(StringTableLoader.GetString(166141), true);
                }
            }
        }

        // The id passed in becomes the binding id; null columns stay null in the item.
        return new RoleItem(id, administrator, customerService, knowledgeBase, sales);
    }

    /// <summary>
    /// Thin wrapper around the PermissionItem constructor; every branch of CreatePermissionsItem
    /// goes through it.
    /// </summary>
    public PermissionItem CreatePermissionItem(String id, SecureRecordBase.DataColumn column)
    {
        return new PermissionItem(id, column);
    }

    /// <summary>
    /// Adds one PermissionItem per recognised scope entry, in scope order. Unrecognised entries add
    /// nothing, and an entry repeated in the scope adds a second item for the same column. Each
    /// key-to-column pair here matches the pair AppendPermissionsClause uses when building
    /// conditions, so a column fetched for reading is the one filtered on.
    /// </summary>
    public PermissionsList CreatePermissionsItem(String id, PermissionsSchema param, IScope scope)
    {
        var cols = new PermissionsList(id);

        foreach (var e in scope.GetScope())
        {
            PermissionItem q = null;
            // Same lowercase matching as CreateRoleItem; the first matching branch sets q and the
            // rest are skipped.
            String key = ModelHelpers.ToSysLower(e);
            if (key == StringTableLoader.GetString(165894)) q = CreatePermissionItem(StringTableLoader.GetString(165894), GetOrAddField(StringTableLoader.GetString(166084), true));
            else if (key == StringTableLoader.GetString(165899)) q = CreatePermissionItem(StringTableLoader.GetString(165899), GetOrAddField(StringTableLoader.GetString(167870), true));
            else if (key == StringTableLoader.GetString(165921)) q = CreatePermissionItem(StringTableLoader.GetString(165921), GetOrAddField(StringTableLoader.GetString(166141), true));
            else if (key == StringTableLoader.GetString(165941)) q = CreatePermissionItem(StringTableLoader.GetString(165941), GetOrAddField(StringTableLoader.GetString(167758), true));
            else if (key == StringTableLoader.GetString(165944)) q = CreatePermissionItem(StringTableLoader.GetString(165944), GetOrAddField(StringTableLoader.GetString(166089), true));
            else if (key == StringTableLoader.GetString(66160)) q = CreatePermissionItem(StringTableLoader.GetString(66160), GetOrAddField(StringTableLoader.GetString(167774), true));
            else if (key == StringTableLoader.GetString(167880)) q = CreatePermissionItem(StringTableLoader.GetString(167880), GetOrAddField(StringTableLoader.GetString(167787), true));
            else if (key == StringTableLoader.GetString(167898)) q = CreatePermissionItem(StringTableLoader.GetString(167898), GetOrAddField(StringTableLoader.GetString(167807), true));
            else if (key == StringTableLoader.GetString(167904)) q = CreatePermissionItem(StringTableLoader.GetString(167904), GetOrAddField(StringTableLoader.GetString(167692), true));
            else if (key == StringTableLoader.GetString(167914)) q = CreatePermissionItem(StringTableLoader.GetString(167699), GetOrAddField(StringTableLoader.GetString(166112), true));
            else if (key == StringTableLoader.GetString(85937)) q = CreatePermissionItem(StringTableLoader.GetString(85937), GetOrAddField(StringTableLoader.GetString(167713), true));
            else if (key == StringTableLoader.GetString(167928)) q = CreatePermissionItem(StringTableLoader.GetString(167928), GetOrAddField(StringTableLoader.GetString(167730), true));
            else if (key == StringTableLoader.GetString(167818)) q = CreatePermissionItem(StringTableLoader.GetString(167818), GetOrAddField(StringTableLoader.GetString(167629), true));
            else if (key == StringTableLoader.GetString(167833)) q = CreatePermissionItem(StringTableLoader.GetString(167833), GetOrAddField(StringTableLoader.GetString(167640), true));
            else if (key == StringTableLoader.GetString(167847)) q = CreatePermissionItem(StringTableLoader.GetString(167847), GetOrAddField(StringTableLoader.GetString(167661), true));
            else if (key == StringTableLoader.GetString(167849)) q = CreatePermissionItem(StringTableLoader.GetString(167678), GetOrAddField(StringTableLoader.GetString(167555), true));
            else if (key == StringTableLoader.GetString(54433)) q = CreatePermissionItem(StringTableLoader.GetString(54433), GetOrAddField(StringTableLoader.GetString(167577), true));

            // q stays null when no branch matched, which keeps unknown scope entries out of the
            // list.
            if (q != null)
            {
                cols.Items.Add(q);
            }
        }

        return cols;
    }

    /// <summary>
    /// Thin wrapper around the PrivilegeItem constructor, used by every branch of
    /// CreatePrivilegesItem.
    /// </summary>
    public PrivilegeItem CreatePrivilegeItem(String id, SecureRecordBase.DataColumn column)
    {
        return new PrivilegeItem(id, column);
    }

    /// <summary>
    /// Adds one PrivilegeItem per recognised scope entry, in scope order. Several keys share a
    /// column: 166141 serves four keys, and 167346, 167870 and 166084 serve two each.
    /// PrivilegeItem.ReadInto uses the schema code of the value to read the right part of such a
    /// shared column.
    /// </summary>
    public PrivilegesList CreatePrivilegesItem(String id, PrivilegesSchema param, IScope scope)
    {
        var cols = new PrivilegesList(id);

        foreach (var _e in scope.GetScope())
        {
            PrivilegeItem f = null;
            String key = ModelHelpers.ToSysLower(_e);
            if (key == StringTableLoader.GetString(167597)) f = CreatePrivilegeItem(StringTableLoader.GetString(167597), GetOrAddField(StringTableLoader.GetString(167334), true));
            else if (key == StringTableLoader.GetString(167600)) f = CreatePrivilegeItem(StringTableLoader.GetString(167600), GetOrAddField(StringTableLoader.GetString(166141), true));
            else if (key == StringTableLoader.GetString(167494)) f = CreatePrivilegeItem(StringTableLoader.GetString(167494), GetOrAddField(StringTableLoader.GetString(166141), true));
            else if (key == StringTableLoader.GetString(167509)) f = CreatePrivilegeItem(StringTableLoader.GetString(167509), GetOrAddField(StringTableLoader.GetString(167346), true));
            else if (key == StringTableLoader.GetString(167516)) f = CreatePrivilegeItem(StringTableLoader.GetString(167516), GetOrAddField(StringTableLoader.GetString(167346), true));
            else if (key == StringTableLoader.GetString(167515)) f = CreatePrivilegeItem(StringTableLoader.GetString(167515), GetOrAddField(StringTableLoader.GetString(167241), true));
            else if (key == StringTableLoader.GetString(167528)) f = CreatePrivilegeItem(StringTableLoader.GetString(167528), GetOrAddField(StringTableLoader.GetString(167870), true));
            else if (key == StringTableLoader.GetString(167547)) f = CreatePrivilegeItem(StringTableLoader.GetString(167547), GetOrAddField(StringTableLoader.GetString(166141), true));
            else if (key == StringTableLoader.GetString(167440)) f = CreatePrivilegeItem(StringTableLoader.GetString(167440), GetOrAddField(StringTableLoader.GetString(167692), true));
            else if (key == StringTableLoader.GetString(167469)) f = CreatePrivilegeItem(StringTableLoader.GetString(167469), GetOrAddField(StringTableLoader.GetString(167870), true));
            else if (key == StringTableLoader.GetString(167485)) f = CreatePrivilegeItem(StringTableLoader.GetString(167485), GetOrAddField(StringTableLoader.GetString(166084), true));
            else if (key == StringTableLoader.GetString(167377)) f = CreatePrivilegeItem(StringTableLoader.GetString(167377), GetOrAddField(StringTableLoader.GetString(166141), true));
            else if (key == StringTableLoader.GetString(167400)) f = CreatePrivilegeItem(StringTableLoader.GetString(167400), GetOrAddField(StringTableLoader.GetString(167264), true));
            else if (key == StringTableLoader.GetString(167302)) f = CreatePrivilegeItem(StringTableLoader.GetString(167302), GetOrAddField(StringTableLoader.GetString(167294), true));
            else if (key == StringTableLoader.GetString(167319)) f = CreatePrivilegeItem(StringTableLoader.GetString(167319), GetOrAddField(StringTableLoader.GetString(166084), true));

            // f stays null for scope entries matching no branch, so they add no binding.
            if (f != null)
            {
                cols.Items.Add(f);
            }
        }

        return cols;
    }

    /// <summary>
    /// Always binds the field keyed 167176. CreateField builds that field as a tableless column,
    /// and QualifyName returns its name unchanged.
    /// </summary>
    public UidKeyEnumItem CreateUidKeyEnumItem(String id, UidKeyEnumSchema param, String option = null)
    {
        var col = GetOrAddField(StringTableLoader.GetString(167176), true);
        return new UidKeyEnumItem(id, col);
    }

    #endregion


    #region overridden columns

    /// <summary>
    /// Registers the two aliased sources first. CreateField resolves many columns through FindField
    /// on these same entries, 67860 and 67863, so it depends on both being added. The default scope
    /// is "U".
    /// </summary>
    public SqlFieldMapper3(IAccessContext cx, SqlCommand command, String scope = "U") : base(cx, command, StringTableLoader.GetString(67841), scope)
    {
        AddField(CreateUserParameter(StringTableLoader.GetString(67860)));
        AddField(CreateUserDeleteParameter(StringTableLoader.GetString(67863)));
    }

    /// <summary>
    /// Builds the DataColumn for a field id on demand, picking its source, SqlDbType and size
    /// argument by id group. The source is ClauseContext, one of the two constructor sources, or a
    /// reference created once per key through GetOrCreateField. Any id not listed throws
    /// NotSupportedException with the id formatted into the message.
    /// </summary>
    protected override SecureRecordBase.DataColumn CreateField(string id, int nativeFieldId)
    {
        // Int column on the main context. ResolveColumnName maps entry 46830 to this id.
        if (id == StringTableLoader.GetString(33363))
        {
            return new SecureRecordBase.DataColumn(ClauseContext, id, nativeFieldId, SqlDbType.Int, false, -1);
        }
        // VarChar of size 12 whose PropertyName is set to entry 43816. FormatValue returns 67935
        // for the key code 16879, and CreateUdfReference passes 67858 as its column.
        if (id == StringTableLoader.GetString(67935) || id == StringTableLoader.GetString(67858))
        {
            return new SecureRecordBase.DataColumn(ClauseContext, id, nativeFieldId, SqlDbType.VarChar, true, 12) { PropertyName = StringTableLoader.GetString(43816) };
        }
        if (id == StringTableLoader.GetString(167201) || id == StringTableLoader.GetString(67712) || id == StringTableLoader.GetString(167124)
            || id == StringTableLoader.GetString(167186) || id == StringTableLoader.GetString(167211) || id == StringTableLoader.GetString(167231)
            || id == StringTableLoader.GetString(167105) || id == StringTableLoader.GetString(167140) || id == StringTableLoader.GetString(167150)
            || id == StringTableLoader.GetString(167153))
        {
            // Ten VarChar columns of size 80 on the 67863 source. Most name entries in
            // ResolveColumnName and FormatValue land in this group, including the three columns
            // AppendPhraseTerm searches.
            return new SecureRecordBase.DataColumn(FindField(StringTableLoader.GetString(67863)), id, nativeFieldId, SqlDbType.VarChar, true, 80);
        }
        if (id == StringTableLoader.GetString(70367) || id == StringTableLoader.GetString(70380) || id == StringTableLoader.GetString(70385)
            || id == StringTableLoader.GetString(70278) || id == StringTableLoader.GetString(70283) || id == StringTableLoader.GetString(70306)
            || id == StringTableLoader.GetString(70329) || id == StringTableLoader.GetString(70224))
        {
            // Eight VarChar columns of size 22 on the 67863 source; ResolveColumnName reaches each
            // of them from two different names.
            return new SecureRecordBase.DataColumn(FindField(StringTableLoader.GetString(67863)), id, nativeFieldId, SqlDbType.VarChar, true, 22);
        }
        if (id == StringTableLoader.GetString(70348))
        {
            // The size-120 column that every CreateEmailItem accessor shares.
            return new SecureRecordBase.DataColumn(FindField(StringTableLoader.GetString(67863)), id, nativeFieldId, SqlDbType.VarChar, true, 120);
        }
        if (id == StringTableLoader.GetString(53420) || id == StringTableLoader.GetString(167162))
        {
            // Int columns with size 0 on the 67860 source. 53420 is what FormatValue returns for
            // codes matching 166195, and 167162 is where ResolveColumnName sends entries 166195
            // and 164301.
            return new SecureRecordBase.DataColumn(FindField(StringTableLoader.GetString(67860)), id, nativeFieldId, SqlDbType.Int, false, 0);
        }
        if (id == StringTableLoader.GetString(30400) || id == StringTableLoader.GetString(67838))
        {
            // Tableless column whose expression is format 164618 filled with the 67860 source's
            // AliasOrName; ResolveColumnName sends entries 68003 and 69093 to 67838 here.
            return new SecureRecordBase.TablelessDataColumn(string.Format(StringTableLoader.GetString(164618), FindField(StringTableLoader.GetString(67860)).AliasOrName), id, nativeFieldId);
        }
        if (id == StringTableLoader.GetString(167058) || id == StringTableLoader.GetString(166999) || id == StringTableLoader.GetString(167037)
            || id == StringTableLoader.GetString(166953) || id == StringTableLoader.GetString(167053) || id == StringTableLoader.GetString(167081)
            || id == StringTableLoader.GetString(166982) || id == StringTableLoader.GetString(167010) || id == StringTableLoader.GetString(166914)
            || id == StringTableLoader.GetString(166931))
        {
            // Ten Int columns on the 67860 source. They are targets of the permission and role
            // column keys, for example 166084 resolves to 167053 and 166089 to 167058.
            return new SecureRecordBase.DataColumn(FindField(StringTableLoader.GetString(67860)), id, nativeFieldId, SqlDbType.Int, true, -1);
        }
        if (id == StringTableLoader.GetString(164813) || id == StringTableLoader.GetString(164819) || id == StringTableLoader.GetString(164835)
            || id == StringTableLoader.GetString(166973) || id == StringTableLoader.GetString(164856) || id == StringTableLoader.GetString(164748)
            || id == StringTableLoader.GetString(164753))
        {
            // Seven Int columns on the main context. Example: key 166141, shared by role,
            // permission and privilege bindings, resolves to 164813 and lands here.
            return new SecureRecordBase.DataColumn(ClauseContext, id, nativeFieldId, SqlDbType.Int, true, -1);
        }
        if (id == StringTableLoader.GetString(164796) || id == StringTableLoader.GetString(164768) || id == StringTableLoader.GetString(164683))
        {
            // SmallInt columns on the main context, reached from 167346, 167334 and 167264 in
            // ResolveColumnName.
            return new SecureRecordBase.DataColumn(ClauseContext, id, nativeFieldId, SqlDbType.SmallInt, true, -1);
        }
        if (id == StringTableLoader.GetString(164705) || id == StringTableLoader.GetString(164728))
        {
            // SmallInt columns on the 67860 source, reached from 167241 and 167294.
            return new SecureRecordBase.DataColumn(FindField(StringTableLoader.GetString(67860)), id, nativeFieldId, SqlDbType.SmallInt, true, -1);
        }
        if (id == StringTableLoader.GetString(167176))
        {
            // Fixed expression from entry 164558 with no table; QualifyName passes this id through
            // unchanged.
            return new SecureRecordBase.TablelessDataColumn(StringTableLoader.GetString(164558), id, nativeFieldId);
        }
        if (id == StringTableLoader.GetString(47988))
        {
            // Each of the three email columns reads sub-column 46778 of its own reference.
            // GetOrCreateField creates that reference on first use under its key and reuses it
            // after. The factories pass 60054, 60055 and 60056 to CreateUdfReference, the same
            // numbers AppendEmailClause gives LookupFieldClause.
            return new SecureRecordBase.DataColumn(GetOrCreateField<SecureRecordBase.TypedAliasedName>(StringTableLoader.GetString(164539), CreateEmailReference1), StringTableLoader.GetString(46778), id, nativeFieldId, SqlDbType.VarChar, true, 254);
        }
        if (id == StringTableLoader.GetString(47996))
        {
            return new SecureRecordBase.DataColumn(GetOrCreateField<SecureRecordBase.TypedAliasedName>(StringTableLoader.GetString(164418), CreateEmailReference2), StringTableLoader.GetString(46778), id, nativeFieldId, SqlDbType.VarChar, true, 254);
        }
        if (id == StringTableLoader.GetString(47876))
        {
            return new SecureRecordBase.DataColumn(GetOrCreateField<SecureRecordBase.TypedAliasedName>(StringTableLoader.GetString(164425), CreateEmailReference3), StringTableLoader.GetString(46778), id, nativeFieldId, SqlDbType.VarChar, true, 254);
        }
        if (id == StringTableLoader.GetString(16462))
        {
            // Expression from format 67657 filled with the main context alias and the alias of the
            // role reference created by CreateRoleReference. ResolveColumnName sends entry 54373
            // here, and QualifyName leaves the id unqualified.
            return new SecureRecordBase.TablelessDataColumn(string.Format(StringTableLoader.GetString(67657), ClauseContext.AliasOrName, GetOrCreateField<SecureRecordBase.TypedAliasedName>(StringTableLoader.GetString(59986), CreateRoleReference).AliasOrName), id, nativeFieldId, SqlDbType.VarChar, false, -1);
        }
        // Reached for any id that no group above lists.
        throw new NotSupportedException(string.Format(StringTableLoader.GetString(43183), id));
    }

    /// <summary>
    /// Translates an outside field name into a field id that CreateField builds. The name is
    /// lowercased with ToSysLower first, so a table entry compared here can only match if it is
    /// already in that form. Returns null when nothing matches. Example: a name lowercasing to
    /// entry 166141 returns 164813, an Int column on ClauseContext.
    /// </summary>
    protected override string ResolveColumnName(string id)
    {
        String txt = ModelHelpers.ToSysLower(id);
        if (txt == StringTableLoader.GetString(46830))
        {
            return StringTableLoader.GetString(33363);
        }
        else if (txt == StringTableLoader.GetString(69311) || txt == StringTableLoader.GetString(69191) || txt == StringTableLoader.GetString(46884))
        {
            return StringTableLoader.GetString(67858);
        }
        else if (txt == StringTableLoader.GetString(164432))
        {
            return StringTableLoader.GetString(167186);
        }
        else if (txt == StringTableLoader.GetString(164455) || txt == StringTableLoader.GetString(164457))
        {
            return StringTableLoader.GetString(167211);
        }
        else if (txt == StringTableLoader.GetString(164477))
        {
            return StringTableLoader.GetString(67712);
        }
        else if (txt == StringTableLoader.GetString(164354))
        {
            return StringTableLoader.GetString(167231);
        }
        else if (txt == StringTableLoader.GetString(164372))
        {
            return StringTableLoader.GetString(167105);
        }
        else if (txt == StringTableLoader.GetString(164383))
        {
            return StringTableLoader.GetString(167124);
        }
        else if (txt == StringTableLoader.GetString(164399))
        {
            return StringTableLoader.GetString(167140);
        }
        else if (txt == StringTableLoader.GetString(164401))
        {
            return StringTableLoader.GetString(167150);
        }
        else if (txt == StringTableLoader.GetString(164292))
        {
            return StringTableLoader.GetString(167153);
        }
        else if (txt == StringTableLoader.GetString(72921) || txt == StringTableLoader.GetString(74624))
        {
            return StringTableLoader.GetString(70367);
        }
        else if (txt == StringTableLoader.GetString(72942) || txt == StringTableLoader.GetString(74683))
        {
            return StringTableLoader.GetString(70380);
        }
        else if (txt == StringTableLoader.GetString(72947) || txt == StringTableLoader.GetString(74622))
        {
            return StringTableLoader.GetString(70385);
        }
        else if (txt == StringTableLoader.GetString(72832) || txt == StringTableLoader.GetString(74545))
        {
            return StringTableLoader.GetString(70278);
        }
        else if (txt == StringTableLoader.GetString(72853) || txt == StringTableLoader.GetString(74632))
        {
            return StringTableLoader.GetString(70283);
        }
        else if (txt == StringTableLoader.GetString(72876) || txt == StringTableLoader.GetString(74563))
        {
            return StringTableLoader.GetString(70306);
        }
        else if (txt == StringTableLoader.GetString(72891) || txt == StringTableLoader.GetString(74502))
        {
            return StringTableLoader.GetString(70329);
        }
        else if (txt == StringTableLoader.GetString(72786) || txt == StringTableLoader.GetString(74553))
        {
            return StringTableLoader.GetString(70224);
        }
        else if (txt == StringTableLoader.GetString(72910))
        {
            return StringTableLoader.GetString(70348);
        }
        else if (txt == StringTableLoader.GetString(74087))
        {
            return StringTableLoader.GetString(47988);
        }
        else if (txt == StringTableLoader.GetString(74095))
        {
            return StringTableLoader.GetString(47996);
        }
        else if (txt == StringTableLoader.GetString(74103))
        {
            return StringTableLoader.GetString(47876);
        }
        else if (txt == StringTableLoader.GetString(166195) || txt == StringTableLoader.GetString(164301))
        {
            return StringTableLoader.GetString(167162);
        }
        else if (txt == StringTableLoader.GetString(68003) || txt == StringTableLoader.GetString(69093))
        {
            return StringTableLoader.GetString(67838);
        }
        else if (txt == StringTableLoader.GetString(166084))
        {
            return StringTableLoader.GetString(167053);
        }
        else if (txt == StringTableLoader.GetString(166089))
        {
            return StringTableLoader.GetString(167058);
        }
        else if (txt == StringTableLoader.GetString(166112))
        {
            return StringTableLoader.GetString(167081);
        }
        else if (txt == StringTableLoader.GetString(167713))
        {
            return StringTableLoader.GetString(166982);
        }
        else if (txt == StringTableLoader.GetString(167730))
        {
            return StringTableLoader.GetString(166999);
        }
        else if (txt == StringTableLoader.GetString(167629))
        {
            return StringTableLoader.GetString(167010);
        }
        else if (txt == StringTableLoader.GetString(167640))
        {
            return StringTableLoader.GetString(167037);
        }
        else if (txt == StringTableLoader.GetString(167661))
        {
            return StringTableLoader.GetString(166914);
        }
        else if (txt == StringTableLoader.GetString(167555))
        {
            return StringTableLoader.GetString(166931);
        }
        else if (txt == StringTableLoader.GetString(167577))
        {
            return StringTableLoader.GetString(166953);
        }
        else if (txt == StringTableLoader.GetString(166141))
        {
            return StringTableLoader.GetString(164813);
        }
        else if (txt == StringTableLoader.GetString(167870))
        {
            return StringTableLoader.GetString(166973);
        }
        else if (txt == StringTableLoader.GetString(167758))
        {
            return StringTableLoader.GetString(164819);
        }
        else if (txt == StringTableLoader.GetString(167774))
        {
            return StringTableLoader.GetString(164835);
        }
        else if (txt == StringTableLoader.GetString(167787))
        {
            return StringTableLoader.GetString(164856);
        }
        else if (txt == StringTableLoader.GetString(167807))
        {
            return StringTableLoader.GetString(164748);
        }
        else if (txt == StringTableLoader.GetString(167692))
        {
            return StringTableLoader.GetString(164753);
        }
        else if (txt == StringTableLoader.GetString(167334))
        {
            return StringTableLoader.GetString(164768);
        }
        else if (txt == StringTableLoader.GetString(167346))
        {
            return StringTableLoader.GetString(164796);
        }
        else if (txt == StringTableLoader.GetString(167241))
        {
            return StringTableLoader.GetString(164705);
        }
        else if (txt == StringTableLoader.GetString(167294))
        {
            return StringTableLoader.GetString(164728);
        }
        else if (txt == StringTableLoader.GetString(167264))
        {
            return StringTableLoader.GetString(164683);
        }
        else if (txt == StringTableLoader.GetString(164304))
        {
            return StringTableLoader.GetString(167176);
        }
        else if (txt == StringTableLoader.GetString(54373))
        {
            return StringTableLoader.GetString(16462);
        }

        // Unknown names give null rather than throwing, unlike CreateField.
        return null;
    }

    /// <summary>
    /// Maps a schema field's code to the field id holding its value, testing in order with the
    /// first match winning. Several branches accept either an Any match on one entry or an Is match
    /// on two entries. Example: a code passing Any(166195) returns 53420, the Int column on the
    /// 67860 source. Codes matching nothing use the base implementation.
    /// </summary>
    protected override string FormatValue(MxFieldSchema f)
    {
        // Equals here, unlike the Any tests below, so only this exact code maps to 67935.
        if (f.Code.Equals(StringTableLoader.GetString(16879)))
        {
            return StringTableLoader.GetString(67935);
        }
        else if (f.Code.Any(StringTableLoader.GetString(54317)))
        {
            return StringTableLoader.GetString(167186);
        }
        else if (f.Code.Any(StringTableLoader.GetString(164314)))
        {
            return StringTableLoader.GetString(167201);
        }
        else if (f.Code.Any(StringTableLoader.GetString(82931)))
        {
            return StringTableLoader.GetString(67712);
        }
        else if (f.Code.Any(StringTableLoader.GetString(166195)))
        {
            return StringTableLoader.GetString(53420);
        }
        else if (f.Code.Any(StringTableLoader.GetString(12166)))
        {
            return StringTableLoader.GetString(167231);
        }
        else if (f.Code.Any(StringTableLoader.GetString(12202)))
        {
            return StringTableLoader.GetString(167124);
        }
        else if (f.Code.Any(StringTableLoader.GetString(12221)))
        {
            return StringTableLoader.GetString(167140);
        }
        else if (f.Code.Any(StringTableLoader.GetString(12193)))
        {
            return StringTableLoader.GetString(167105);
        }
        else if (f.Code.Any(StringTableLoader.GetString(12097)))
        {
            return StringTableLoader.GetString(167150);
        }
        else if (f.Code.Any(StringTableLoader.GetString(12116)))
        {
            return StringTableLoader.GetString(167153);
        }
        else if (f.Code.Any(StringTableLoader.GetString(11533)) || f.Code.Is(StringTableLoader.GetString(36703), StringTableLoader.GetString(73963)))
        {
            return StringTableLoader.GetString(70348);
        }
        else if (f.Code.Any(StringTableLoader.GetString(11531)) || f.Code.Is(StringTableLoader.GetString(36680), StringTableLoader.GetString(73862)))
        {
            return StringTableLoader.GetString(47988);
        }
        else if (f.Code.Any(StringTableLoader.GetString(164323)) || f.Code.Is(StringTableLoader.GetString(36717), StringTableLoader.GetString(73874)))
        {
            return StringTableLoader.GetString(47996);
        }
        else if (f.Code.Any(StringTableLoader.GetString(164329)) || f.Code.Is(StringTableLoader.GetString(36732), StringTableLoader.GetString(73902)))
        {
            return StringTableLoader.GetString(47876);
        }

        return base.FormatValue(f);
    }

    /// <summary>
    /// For codes matching 16879, returns the field's own column paired with a constant tableless
    /// SmallInt column. That column is built from EntityType.User formatted with entry 24716, named
    /// by entry 34304, and given native id -1. All other codes take the base result.
    /// </summary>
    public override List<SecureRecordBase.DataColumn> BuildColumnSpecs(MxFieldSchema f)
    {
        if (f.Code.Any(StringTableLoader.GetString(16879)))
        {
            return new List<SecureRecordBase.DataColumn>(2)
            {
                FindFieldBySchema(f),
                new SecureRecordBase.TablelessDataColumn(EntityType.User.ToString(StringTableLoader.GetString(24716)), StringTableLoader.GetString(34304), -1, SqlDbType.SmallInt, false, -1)
            };
        }

        return base.BuildColumnSpecs(f);
    }
    #endregion

    /// <summary>
    /// Source built from two table entries and an alias, with a condition from format 164343 filled
    /// with ClauseContext's AliasOrName and the alias. The constructor passes entry 67860 as the
    /// alias.
    /// </summary>
    internal SecureRecordBase.TypedAliasedName CreateUserParameter(string alias = "U1")
    {
        return new SecureRecordBase.TypedAliasedName(StringTableLoader.GetString(85585), StringTableLoader.GetString(69115), alias,
            String.Format(StringTableLoader.GetString(164343), ClauseContext.AliasOrName, alias));
    }

    /// <summary>
    /// Same shape as CreateUserParameter but with format 69033. The constructor passes entry 67863,
    /// the source most VarChar name columns hang from.
    /// </summary>
    internal SecureRecordBase.TypedAliasedName CreateUserDeleteParameter(string eAlias = "UD")
    {
        return new SecureRecordBase.TypedAliasedName(StringTableLoader.GetString(43079), StringTableLoader.GetString(71532), eAlias,
            String.Format(StringTableLoader.GetString(69033), ClauseContext.AliasOrName, eAlias));
    }

    /// <summary>
    /// Reached through CreateRoleReference when CreateField first needs the column keyed 16462.
    /// </summary>
    internal SecureRecordBase.TypedAliasedName CreateRoleParameter(string rAlias = "R")
    {
        return new SecureRecordBase.TypedAliasedName(StringTableLoader.GetString(43079), StringTableLoader.GetString(71464), rAlias,
            String.Format(StringTableLoader.GetString(68943), ClauseContext.AliasOrName, rAlias));
    }

    /// <summary>
    /// Shares its first entry and format 69033 with CreateUserDeleteParameter and differs only in
    /// the second entry.
    /// </summary>
    internal SecureRecordBase.TypedAliasedName CreateSalesGroupParameter(string sgAlias = "SG")
    {
        return new SecureRecordBase.TypedAliasedName(StringTableLoader.GetString(43079), StringTableLoader.GetString(164265), sgAlias,
            String.Format(StringTableLoader.GetString(69033), ClauseContext.AliasOrName, sgAlias));
    }

    /// <summary>
    /// Every UDF reference made through this mapper is keyed on column 67858, so the email
    /// references built for ids 47988, 47996 and 47876 all use it.
    /// </summary>
    internal override SecureRecordBase.TypedAliasedName CreateUdfReference(string alias, int udfId)
    {
        return BuildUdfSimpleCondition(alias, udfId, StringTableLoader.GetString(67858));
    }

    /// <summary>
    /// The two ids built as TablelessDataColumn from a fixed or preformatted expression return
    /// their name as is, skipping base qualification. name itself is left unchanged on those paths.
    /// </summary>
    protected override string QualifyName(MxFieldSchema f, ref string name)
    {
        string token = name;
        if (token == StringTableLoader.GetString(167176))
        {
            return name;
        }
        else if (token == StringTableLoader.GetString(16462))
        {
            return name;
        }

        return base.QualifyName(f, ref name);
    }

    #region field queries

    /// <summary>
    /// Dispatches on the clause's FID, first match wins. The EmailClause type test comes after the
    /// FID tests, and anything else goes to the base implementation.
    /// </summary>
    protected override void AppendFieldClause(StringBuilder c, FieldClause q)
    {
        if (FieldCode.Equals(q.Code.FID, StringTableLoader.GetString(164164)))
        {
            AppendBooleanClause(c, (BooleanClause)q);
        }
        else if (FieldCode.Equals(q.Code.FID, StringTableLoader.GetString(164170)))
        {
            c.Append(FormatUidKeyClause((UidKeyClause)q));
        }
        else if (FieldCode.Equals(q.Code.FID, StringTableLoader.GetString(164197)) || FieldCode.Equals(q.Code.FID, StringTableLoader.GetString(164200)))
        {
            AppendRoleClause(c, (RoleClause)q);
        }
        else if (FieldCode.Equals(q.Code.FID, StringTableLoader.GetString(164220)))
        {
            AppendPermissionsClause(c, (PermissionsClause)q);
        }
        else if (q as EmailClause != null)
        {
            AppendEmailClause(c, (EmailClause)q);
        }
        else
        {
            base.AppendFieldClause(c, q);
        }

    }

    /// <summary>
    /// Accepts only operator 18245 with exactly one non-null value; anything else throws
    /// SqlFieldQueryException with the matching error code. The value picks one of two formats,
    /// each applied to the name of field 166195, the same column TypeEnumItem reads.
    /// </summary>
    public void AppendBooleanClause(StringBuilder b, BooleanClause q)
    {
        var op = q.OP;
        if (op != StringTableLoader.GetString(18245))
        {
            throw new SqlFieldQueryException(ErrorCode.QueryInvalidOperator, q);
        }
        if (q.Count != 1)
        {
            throw new SqlFieldQueryException(ErrorCode.NotSupportedValue, q);
        }
        if (!q.LowerItem.HasValue)
        {
            throw new SqlFieldQueryException(ErrorCode.QueryNullValue, q);
        }

        if (q.LowerItem.Value)
        {
            b.AppendFormat(StringTableLoader.GetString(164110), FindOrAddField(StringTableLoader.GetString(166195)).Name);
        }
        else
        {
            b.AppendFormat(StringTableLoader.GetString(164134), FindOrAddField(StringTableLoader.GetString(166195)).Name);
        }
    }

    /// <summary>
    /// Same operator, count and null checks as AppendBooleanClause. Adds one condition for each
    /// role property set on the value and joins them with entry 20756. If no property is set, an
    /// empty string is appended.
    /// </summary>
    public void AppendRoleClause(StringBuilder b, RoleClause q)
    {
        var op = q.OP;
        if (op != StringTableLoader.GetString(18245))
        {
            throw new SqlFieldQueryException(ErrorCode.QueryInvalidOperator, q);
        }

        var cols = q.Count;
        if (cols != 1)
        {
            throw new SqlFieldQueryException(ErrorCode.NotSupportedValue, q);
        }
        if (!q.LowerItem.HasValue)
        {
            throw new SqlFieldQueryException(ErrorCode.QueryNullValue, q);
        }

        var list = new List<String>();
        // The value is read through IHasPropertyValue so that properties left unset add no
        // condition, rather than turning into false.
        if (((IHasPropertyValue)q.LowerItem).HasPropertyValue(StringTableLoader.GetString(59897)))
        {
            list.Add(String.Format(StringTableLoader.GetString(164157), FindOrAddField(StringTableLoader.GetString(166084)).Name, PermissionBoolean(q.LowerItem.Administrator)));
        }
        if (((IHasPropertyValue)q.LowerItem).HasPropertyValue(StringTableLoader.GetString(59771)))
        {
            // Sales manager and sales representative share column 166141 and differ only in
            // format, 164051 versus 164081. Customer-service manager and representative share
            // 166089 the same way.
            list.Add(String.Format(StringTableLoader.GetString(164051), FindOrAddField(StringTableLoader.GetString(166141)).Name, PermissionBoolean(q.LowerItem.SalesManager)));
        }
        if (((IHasPropertyValue)q.LowerItem).HasPropertyValue(StringTableLoader.GetString(59656)))
        {
            list.Add(String.Format(StringTableLoader.GetString(164081), FindOrAddField(StringTableLoader.GetString(166141)).Name, PermissionBoolean(q.LowerItem.SalesRepresentative)));
        }
        if (((IHasPropertyValue)q.LowerItem).HasPropertyValue(StringTableLoader.GetString(59684)))
        {
            list.Add(String.Format(StringTableLoader.GetString(164157), FindOrAddField(StringTableLoader.GetString(166089)).Name, PermissionBoolean(q.LowerItem.CustomerServiceManager)));
        }
        if (((IHasPropertyValue)q.LowerItem).HasPropertyValue(StringTableLoader.GetString(59699)))
        {
            list.Add(String.Format(StringTableLoader.GetString(163991), FindOrAddField(StringTableLoader.GetString(166089)).Name, PermissionBoolean(q.LowerItem.CustomerServiceRepresentative)));
        }
        if (((IHasPropertyValue)q.LowerItem).HasPropertyValue(StringTableLoader.GetString(59601)))
        {
            list.Add(String.Format(StringTableLoader.GetString(164157), FindOrAddField(StringTableLoader.GetString(166112)).Name, PermissionBoolean(q.LowerItem.KnowledgeBaseApprover)));
        }

        b.Append(String.Join(StringTableLoader.GetString(20756), list));
    }

    /// <summary>
    /// Same checks as the role clause, then one AppendPermissionField call per permission. The
    /// property-to-column pairs match those in CreatePermissionsItem. Conditions are joined with
    /// entry 20756 in call order.
    /// </summary>
    public void AppendPermissionsClause(StringBuilder b, PermissionsClause q)
    {
        var op = q.OP;
        if (op != StringTableLoader.GetString(18245))
        {
            throw new SqlFieldQueryException(ErrorCode.QueryInvalidOperator, q);
        }

        var cols = q.Count;
        if (cols != 1)
        {
            throw new SqlFieldQueryException(ErrorCode.NotSupportedValue, q);
        }
        if (!q.LowerItem.HasValue)
        {
            throw new SqlFieldQueryException(ErrorCode.QueryNullValue, q);
        }

        var list = new List<String>();
        AppendPermissionField(list, q.LowerItem, StringTableLoader.GetString(165894), StringTableLoader.GetString(166084));
        AppendPermissionField(list, q.LowerItem, StringTableLoader.GetString(165899), StringTableLoader.GetString(167870));
        AppendPermissionField(list, q.LowerItem, StringTableLoader.GetString(165921), StringTableLoader.GetString(166141));
        AppendPermissionField(list, q.LowerItem, StringTableLoader.GetString(165941), StringTableLoader.GetString(167758));
        AppendPermissionField(list, q.LowerItem, StringTableLoader.GetString(165944), StringTableLoader.GetString(166089));
        AppendPermissionField(list, q.LowerItem, StringTableLoader.GetString(66160), StringTableLoader.GetString(167774));
        AppendPermissionField(list, q.LowerItem, StringTableLoader.GetString(167880), StringTableLoader.GetString(167787));
        AppendPermissionField(list, q.LowerItem, StringTableLoader.GetString(167898), StringTableLoader.GetString(167807));
        AppendPermissionField(list, q.LowerItem, StringTableLoader.GetString(167904), StringTableLoader.GetString(167692));
        AppendPermissionField(list, q.LowerItem, StringTableLoader.GetString(167914), StringTableLoader.GetString(166112));
        AppendPermissionField(list, q.LowerItem, StringTableLoader.GetString(85937), StringTableLoader.GetString(167713));
        AppendPermissionField(list, q.LowerItem, StringTableLoader.GetString(167928), StringTableLoader.GetString(167730));
        AppendPermissionField(list, q.LowerItem, StringTableLoader.GetString(167818), StringTableLoader.GetString(167629));
        AppendPermissionField(list, q.LowerItem, StringTableLoader.GetString(167833), StringTableLoader.GetString(167640));
        AppendPermissionField(list, q.LowerItem, StringTableLoader.GetString(167847), StringTableLoader.GetString(167661));
        AppendPermissionField(list, q.LowerItem, StringTableLoader.GetString(167849), StringTableLoader.GetString(167555));
        AppendPermissionField(list, q.LowerItem, StringTableLoader.GetString(54433), StringTableLoader.GetString(167577));

        b.Append(String.Join(StringTableLoader.GetString(20756), list));
    }

    /// <summary>
    /// Adds up to four conditions for one permission, one per non-null flag among Read, Create,
    /// Update and Delete, each with its own format. These are the four flags
    /// PermissionItem.ReadInto decodes with 1, 2, 4 and 8. Example: Read true, Delete false, the
    /// rest null, adds two entries. A property not set adds none.
    /// </summary>
    protected void AppendPermissionField(List<String> List, PermissionsField field, String propertyCode, String columnCode)
    {
        if (field.HasPropertyValue(propertyCode))
        {
            bool? x = field.Property<PermissionField>(propertyCode).Read;
            if (x.HasValue)
                List.Add(String.Format(StringTableLoader.GetString(164021), FindOrAddField(columnCode).Name, PermissionBoolean(x.Value)));

            x = field.Property<PermissionField>(propertyCode).Create;
            if (x.HasValue)
                List.Add(String.Format(StringTableLoader.GetString(163915), FindOrAddField(columnCode).Name, PermissionBoolean(x.Value)));

            x = field.Property<PermissionField>(propertyCode).Update;
            if (x.HasValue)
                List.Add(String.Format(StringTableLoader.GetString(163946), FindOrAddField(columnCode).Name, PermissionBoolean(x.Value)));

            x = field.Property<PermissionField>(propertyCode).Delete;
            if (x.HasValue)
                List.Add(String.Format(StringTableLoader.GetString(163848), FindOrAddField(columnCode).Name, PermissionBoolean(x.Value)));
        }
    }

    /// <summary>
    /// Keeps only hinted terms whose hint equals either entry, ignoring case. Unhinted terms and
    /// other hints are dropped. The collected pieces are joined through AppendJoinedClauses with
    /// entry 34658 and false.
    /// </summary>
    public override void AppendPhraseClause(StringBuilder b, PhraseClause q)
    {
        var wells = new List<String>();
        foreach (var t in q.GetTerms())
        {
            if (t.HasHint)
            {
                if (ModelHelpers.EqualSysCaseless(t.Hint, StringTableLoader.GetString(119795))
                    || ModelHelpers.EqualSysCaseless(t.Hint, StringTableLoader.GetString(17855)))
                {
                    AppendPhraseTerm(wells, t);
                }
            }
        }
        AppendJoinedClauses(b, StringTableLoader.GetString(34658), false, wells);
    }

    /// <summary>
    /// Handles only terms with exactly one word; others add nothing. That word is parsed again,
    /// hints converted, and each sub-word passed through FormatSearchTerm, skipping nulls. Example:
    /// sub-words giving null then "y" produce raw "y", with no leading separator, because the
    /// separator is only added once raw is non-empty.
    /// </summary>
    internal void AppendPhraseTerm(List<String> c, PhraseClause.Term term)
    {
        if (term.Words.Count != 1)
        {
            return;
        }

        String raw = "";
        foreach (var x in PhraseClause.Parse(term.Words[0].Value))
        {
            if (x.HasHint)
            {
                x.ConvertHint();
            }

            foreach (var wrd in x.Words)
            {
                String raw1 = PhraseClauseHandler.FormatSearchTerm(wrd.Value);
                if (raw1 != null)
                {
                    if (raw.Length > 0)
                    {
                        raw += StringTableLoader.GetString(20756);
                    }

                    raw += raw1;
                }
            }
        }

        // When every sub-word formatted to null there is nothing to search, so no parameter is
        // created and c stays unchanged.
        if (String.IsNullOrEmpty(raw))
        {
            return;
        }

        // The parameter takes the DbType of field 164432, which ResolveColumnName maps to VarChar
        // column 167186. The condition from format 163886 uses that one parameter against three
        // column names.
        var sch = FindOrAddField(StringTableLoader.GetString(164432));
        var alt_raw = AddTypedParameter(sch.DbType, raw, null);
        c.Add(String.Format(StringTableLoader.GetString(163886), alt_raw, FindOrAddField(StringTableLoader.GetString(164432)).Name, FindOrAddField(StringTableLoader.GetString(164455)).Name, FindOrAddField(StringTableLoader.GetString(164477)).Name));
    }

    /// <summary>
    /// Builds key clauses over column entry 165837 as VarChar and renders the clause with entry
    /// 165846.
    /// </summary>
    protected String FormatUidKeyClause(UidKeyClause q)
    {
        var ran = new SqlClauseBuilder.UidKeyClauseBuilder(this, StringTableLoader.GetString(165837), SqlDbType.VarChar);
        return ran.FormatSql(StringTableLoader.GetString(165846), q);
    }

    /// <summary>
    /// Clauses that set either of two properties are rejected with QueryFieldNotQueryable naming
    /// the property. Otherwise the clause is rewritten as a StringClause over sub-field 54347 of
    /// each item, keeping the operator.
    /// </summary>
    public void AppendEmailClause(StringBuilder b, EmailClause q)
    {
        if (((IHasPropertyValue)q.LowerItem).HasPropertyValue(StringTableLoader.GetString(17697)))
        {
            throw new ValrariaDataFieldQueryException(ErrorCode.QueryFieldNotQueryable, q, StringTableLoader.GetString(17697));
        }

        if (((IHasPropertyValue)q.LowerItem).HasPropertyValue(StringTableLoader.GetString(18395)))
        {
            throw new ValrariaDataFieldQueryException(ErrorCode.QueryFieldNotQueryable, q, StringTableLoader.GetString(18395));
        }

        var qua = new StringClause(q.OP, q.Schema[StringTableLoader.GetString(54347)],
            q.Items.Select<IEmailField, IStringValue>(c => ((IMultiValue)c).Property<IStringValue>(StringTableLoader.GetString(54347))));

        // Code 11533 uses LookupFieldClause without a number. 11531 gives 60054 and 11538 gives
        // 60055, and any other code falls to 60056, the same numbers the email reference factories
        // give CreateUdfReference.
        EmailQueryBuilder.LookupFieldClause w;
        if (Object.Equals(q.Code, StringTableLoader.GetString(11533)))
        {
            w = new EmailQueryBuilder.LookupFieldClause(this, q.Schema[StringTableLoader.GetString(54347)]);
        }
        else if (Object.Equals(q.Code, StringTableLoader.GetString(11531)))
        {
            w = new EmailQueryBuilder.LookupFieldClause(this, q.Schema[StringTableLoader.GetString(54347)], 60054);
        }
        else if (Object.Equals(q.Code, StringTableLoader.GetString(11538)))
        {
            w = new EmailQueryBuilder.LookupFieldClause(this, q.Schema[StringTableLoader.GetString(54347)], 60055);
        }
        else
        {
            w = new EmailQueryBuilder.LookupFieldClause(this, q.Schema[StringTableLoader.GetString(54347)], 60056);
        }

        b.Append(w.GetClause(qua));
    }

    #endregion

    /// <summary>
    /// Turns a flag into one of two table entries for the role and permission condition formats.
    /// </summary>
    private String PermissionBoolean(Boolean value)
    {
        return value ? StringTableLoader.GetString(144415) : StringTableLoader.GetString(144413);
    }

    /// <summary>
    /// Factories passed to GetOrCreateField in CreateField; each fixes one of the numbers 60054,
    /// 60055 and 60056 for CreateUdfReference.
    /// </summary>
    private SecureRecordBase.TypedAliasedName CreateEmailReference1(string alias)
    {
        return CreateUdfReference(alias, 60054);
    }

    private SecureRecordBase.TypedAliasedName CreateEmailReference2(string alias)
    {
        return CreateUdfReference(alias, 60055);
    }

    private SecureRecordBase.TypedAliasedName CreateEmailReference3(string alias)
    {
        return CreateUdfReference(alias, 60056);
    }

    /// <summary>
    /// Adapts CreateRoleParameter to the single-alias factory signature GetOrCreateField takes.
    /// </summary>
    private SecureRecordBase.TypedAliasedName CreateRoleReference(string alias)
    {
        return CreateRoleParameter(alias);
    }

    /// <summary>
    /// Read-only binding that turns one integer column into a list of enum values.
    /// </summary>
    internal class TypeEnumItem : SecureRecordBase.ColumnBinding
    {
        public SecureRecordBase.DataColumn Column { get; protected set; }

        public TypeEnumItem(string c, SecureRecordBase.DataColumn column) : base(c)
        {
            Column = column;
        }

        /// <summary>
        /// Reads the column with -1 as the third argument, adds value 1 when bit 1 is clear, 2 when
        /// bit 2 is clear and 3 when bit 16 is clear, and adds 0 if the list is still empty.
        /// Example: 16 gives 1 and 2; 0 gives 1, 2 and 3; -1 has every bit set, so only 0 is added.
        /// </summary>
        public override void ReadInto(Func<int, object> r, IValue m)
        {
            var E = m as IMxEnum2List<UserSchema.TypeEnumSchema, UserSchema.TypeSchema, IIntegerValue>;
            var nR1 = SecureRecordBase.DataColumn.ReadInt32(r, this.Column, -1);
            if ((1 & nR1) == 0)
            {
                E.Add(new IntegerValue((IntegerSchema)E.Schema.Item) { Value = 1 });
            }
            if ((2 & nR1) == 0)
            {
                E.Add(new IntegerValue((IntegerSchema)E.Schema.Item) { Value = 2 });
            }
            if ((16 & nR1) == 0)
            {
                E.Add(new IntegerValue((IntegerSchema)E.Schema.Item) { Value = 3 });
            }
            if (!E.HasValue)
            {
                E.Add(new IntegerValue((IntegerSchema)E.Schema.Item) { Value = 0 });
            }
        }

        /// <summary>
        /// Writing is not supported and always throws.
        /// </summary>
        public override void WriteFrom(Action<int, object> W, IValue M)
        {
            throw new NotSupportedException(StringTableLoader.GetString(165630));
        }

        /// <summary>
        /// Replaces the bound column with the one builder.ResolveFieldReference returns for the new
        /// source.
        /// </summary>
        public override void Remap(SqlClauseBuilder builder, SecureRecordBase.NamedSource source, Func<string, string> transform = null)
        {
            this.Column = builder.ResolveFieldReference(source, this.Column, transform);
        }
    }

    /// <summary>
    /// Holds up to four role columns; columns the scope did not request are null and are neither
    /// read nor remapped.
    /// </summary>
    internal class RoleItem : SecureRecordBase.ColumnBinding
    {
        public SecureRecordBase.DataColumn AdministratorColumn;
        public SecureRecordBase.DataColumn CustomerServiceColumn;
        public SecureRecordBase.DataColumn KnowledgeBaseColumn;
        public SecureRecordBase.DataColumn SalesColumn;

        public RoleItem(string c, SecureRecordBase.DataColumn admin, SecureRecordBase.DataColumn customerService, SecureRecordBase.DataColumn knowledgeBase, SecureRecordBase.DataColumn sales) : base(c)
        {
            this.AdministratorColumn = admin;
            this.CustomerServiceColumn = customerService;
            this.KnowledgeBaseColumn = knowledgeBase;
            this.SalesColumn = sales;
        }

        /// <summary>
        /// Each present column is read with default 0 and split by SecureRecordBase.IsGcdOdd.
        /// Administrator and knowledge base use 512. Customer service uses 512 for manager and 256
        /// for representative. Sales uses 2048 for manager and 1024 for representative. Properties
        /// whose column is null keep their previous value.
        /// </summary>
        public override void ReadInto(Func<int, object> W, IValue M)
        {
            var La = M as IRole;
            if (AdministratorColumn != null)
            {
                var nR18 = SecureRecordBase.DataColumn.ReadInt32(W, this.AdministratorColumn, 0);
                La.Administrator = SecureRecordBase.IsGcdOdd(nR18, 512);
            }
            if (CustomerServiceColumn != null)
            {
                var nR1f = SecureRecordBase.DataColumn.ReadInt32(W, this.CustomerServiceColumn, 0);
                La.CustomerServiceManager = SecureRecordBase.IsGcdOdd(nR1f, 512);
                La.CustomerServiceRepresentative = SecureRecordBase.IsGcdOdd(nR1f, 256);
            }
            if (KnowledgeBaseColumn != null)
            {
                var nR1k = SecureRecordBase.DataColumn.ReadInt32(W, this.KnowledgeBaseColumn, 0);
                La.KnowledgeBaseApprover = SecureRecordBase.IsGcdOdd(nR1k, 512);
            }
            if (SalesColumn != null)
            {
                var nR1s = SecureRecordBase.DataColumn.ReadInt32(W, this.SalesColumn, 0);
                La.SalesManager = SecureRecordBase.IsGcdOdd(nR1s, 2048);
                La.SalesRepresentative = SecureRecordBase.IsGcdOdd(nR1s, 1024);
            }
        }

        public override void WriteFrom(Action<int, object> W, IValue M)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Each bound column is resolved with transform.
        /// </summary>
        public override void Remap(SqlClauseBuilder builder, SecureRecordBase.NamedSource source, Func<string, string> transform = null)
        {
            // The null checks keep columns the scope never requested null, so ReadInto still skips
            // them after remapping.
            if (AdministratorColumn != null)
            {
                this.AdministratorColumn = builder.ResolveFieldReference(source, this.AdministratorColumn, transform);
            }
            if (CustomerServiceColumn != null)
            {
                this.CustomerServiceColumn = builder.ResolveFieldReference(source, this.CustomerServiceColumn, transform);
            }
            if (KnowledgeBaseColumn != null)
            {
                this.KnowledgeBaseColumn = builder.ResolveFieldReference(source, this.KnowledgeBaseColumn, transform);
            }
            if (SalesColumn != null)
            {
                this.SalesColumn = builder.ResolveFieldReference(source, this.SalesColumn, transform);
            }
        }
    }

    /// <summary>
    /// Binds one permission's flags column, which ReadInto splits into four flags.
    /// </summary>
    internal class PermissionItem : SecureRecordBase.ColumnBinding
    {
        public SecureRecordBase.DataColumn FlagsColumn;

        public PermissionItem(string c, SecureRecordBase.DataColumn d) : base(c)
        {
            this.FlagsColumn = d;
        }

        /// <summary>
        /// Reads with default 0 and sets Read, Create, Update and Delete from IsGcdOdd with 1, 2, 4
        /// and 8. These are the same four flags AppendPermissionField filters on.
        /// </summary>
        public override void ReadInto(Func<int, object> r, IValue m)
        {
            var E = m as PermissionField;
            var nR50 = SecureRecordBase.DataColumn.ReadInt32(r, this.FlagsColumn, 0);
            E.Read = SecureRecordBase.IsGcdOdd(nR50, 1);
            E.Create = SecureRecordBase.IsGcdOdd(nR50, 2);
            E.Update = SecureRecordBase.IsGcdOdd(nR50, 4);
            E.Delete = SecureRecordBase.IsGcdOdd(nR50, 8);
        }

        public override void WriteFrom(Action<int, object> W, IValue M)
        {
            throw new NotSupportedException();
        }

        public override void Remap(SqlClauseBuilder builder, SecureRecordBase.NamedSource source, Func<string, string> transform = null)
        {
            this.FlagsColumn = builder.ResolveFieldReference(source, this.FlagsColumn, transform);
        }
    }

    /// <summary>
    /// Collection of PermissionItem bindings under one field id, filled by CreatePermissionsItem.
    /// </summary>
    internal class PermissionsList : SecureRecordBase.BindingCollection
    {
        public PermissionsList(string c) : base(c)
        {

        }
    }

    /// <summary>
    /// Binds one privilege column, possibly shared with other privileges; ReadInto uses the value's
    /// schema code to read its part.
    /// </summary>
    internal class PrivilegeItem : SecureRecordBase.ColumnBinding
    {
        public SecureRecordBase.DataColumn PrivilegeColumn;

        public PrivilegeItem(string c, SecureRecordBase.DataColumn d) : base(c)
        {
            this.PrivilegeColumn = d;
        }

        /// <summary>
        /// Reads with default 0 and branches on the value's schema code. A code not listed leaves
        /// Value unchanged.
        /// </summary>
        public override void ReadInto(Func<int, object> r, IValue m)
        {
            var value = m as BooleanFieldValue;
            var nR5b = SecureRecordBase.DataColumn.ReadInt32(r, this.PrivilegeColumn, 0);
            string code = value.Schema.Code.ID;

            if (code == StringTableLoader.GetString(60247))
            {
                // When neither the 256 nor the 4096 test holds, Value defaults to true; otherwise
                // it follows the 256 test.
                if (SecureRecordBase.IsGcdOdd(nR5b, 256) || SecureRecordBase.IsGcdOdd(nR5b, 4096))
                {
                    value.Value = SecureRecordBase.IsGcdOdd(nR5b, 256);
                }
                else
                {
                    value.Value = true;
                }
            }
            else if (code == StringTableLoader.GetString(60160) || code == StringTableLoader.GetString(60200) || code == StringTableLoader.GetString(60117))
            {
                value.Value = SecureRecordBase.IsGcdOdd(nR5b, 256);
            }
            else if (code == StringTableLoader.GetString(60101) || code == StringTableLoader.GetString(60137))
            {
                value.Value = SecureRecordBase.IsGcdOdd(nR5b, 512);
            }
            else if (code == StringTableLoader.GetString(60079))
            {
                value.Value = SecureRecordBase.IsGcdOdd(nR5b, 1024);
            }
            else if (code == StringTableLoader.GetString(60261))
            {
                // Same fallback to true as above, but when either test holds Value follows the
                // 4096 test.
                if (SecureRecordBase.IsGcdOdd(nR5b, 256) || SecureRecordBase.IsGcdOdd(nR5b, 4096))
                {
                    value.Value = SecureRecordBase.IsGcdOdd(nR5b, 4096);
                }
                else
                {
                    value.Value = true;
                }
            }
            else if (code == StringTableLoader.GetString(60179))
            {
                value.Value = SecureRecordBase.IsGcdOdd(nR5b, 8192);
            }
            else if (code == StringTableLoader.GetString(50322))
            {
                // These branches compare the whole number instead of using IsGcdOdd. Example: 8
                // gives true here but false in the 60276, 60236 and 60275 branches.
                value.Value = nR5b == 0 || nR5b == 8;
            }
            else if (code == StringTableLoader.GetString(60276))
            {
                value.Value = nR5b == 0 || nR5b == 4;
            }
            else if (code == StringTableLoader.GetString(60236) || code == StringTableLoader.GetString(60032))
            {
                // Only 0 counts as true for these two codes, and only 1 for the two below.
                value.Value = nR5b == 0;
            }
            else if (code == StringTableLoader.GetString(60275) || code == StringTableLoader.GetString(60062))
            {
                value.Value = nR5b == 1;
            }
        }

        public override void WriteFrom(Action<int, object> W, IValue M)
        {
            throw new NotSupportedException();
        }

        public override void Remap(SqlClauseBuilder builder, SecureRecordBase.NamedSource source, Func<string, string> transform = null)
        {
            this.PrivilegeColumn = builder.ResolveFieldReference(source, this.PrivilegeColumn, transform);
        }
    }

    /// <summary>
    /// Collection of PrivilegeItem bindings under one field id, filled by CreatePrivilegesItem.
    /// </summary>
    internal class PrivilegesList : SecureRecordBase.BindingCollection
    {
        public PrivilegesList(string c) : base(c)
        {

        }
    }

    /// <summary>
    /// Passes the id and column straight to UidKeyEnumBinding and adds no behaviour of its own.
    /// </summary>
    internal class UidKeyEnumItem : SqlClauseBuilder.UidKeyEnumBinding
    {
        public UidKeyEnumItem(string c, SecureRecordBase.DataColumn d) : base(c, d)
        {

        }
    }
}
