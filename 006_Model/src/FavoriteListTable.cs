/*
 * Maps favorite-list field schemas onto SQL over the FavoriteLists table. Logical field names are
 * lowercased and translated to physical column names, and each column gets its SQL type, flag and
 * length. Clauses that read lists are joined with a visibility filter for the current user unless
 * the context is privileged. Entity keys are not read from the main row: EntityKeyLoader runs a
 * second query per row against Favoritelist2object, using that row's list id and entity type.
 * FavoriteListSearchTable registers every column up front, and its nested record holds one row as
 * a fixed-position object array.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Valraria.Model;

internal class FavoriteListTable : SqlClauseBuilder
{
    /// <summary>
    /// Dispatches on the schema code, and codes not listed fall to the base class. Each branch
    /// casts the schema, so a matching code on a schema of another type throws
    /// InvalidCastException.
    /// </summary>
    internal override SecureRecordBase.ColumnBinding ResolveFieldType(MxFieldSchema c, IScope d)
    {
        SecureRecordBase.ColumnBinding e;
        if (c.Code.Equals("AccessList"))
            e = CreateFavoriteListKey((MxInt32KeySchema)c);
        else if (c.Code.Equals("CategoryPath"))
            e = CreateStringField((StringSchema)c);
        else if (c.Code.Equals("EntityKeys"))
            e = CreateEntityKeyEnumField((MxEntityKeyEnum2Schema)c);
        else if (c.Code.Equals("SecAccess2Lvl"))
            e = CreateSecAccessField((SecAccess2LvlSchema)c);
        else
            e = base.ResolveFieldType(c, d);
        return e;
    }

    internal SecureRecordBase.ColumnBinding CreateFavoriteListKey(MxInt32KeySchema c)
    {
        return CreateInt32KeyAccessorWithColumn<FavoriteListKey>(c, GetOrAddField("Where FL.AId", true));
    }

    internal SecureRecordBase.ColumnBinding CreateSecAccessField(SecAccess2LvlSchema c)
    {
        // The four names are passed in a fixed order, so the access binding's arguments depend on
        // it. Through ResolveColumnName they map to the Private, Organizer, Owner and Inclusive
        // columns in that order.
        return new SecureRecordBase.ColumnAccessBinding(c.Code.ID, GetOrAddField("personal", true), GetOrAddField("organizer", true), GetOrAddField("persgroup_l", true), GetOrAddField("persgroup", true));
    }

    internal SqlClauseBuilder.StringAccessor CreateStringField(StringSchema c)
    {
        // The accessor is built from fixed names; the schema argument is not read.
        return new StringAccessor("CategoryPath", GetOrAddField("categorypath", true)) { DefaultValue = "" };
    }

    internal SecureRecordBase.ColumnBinding CreateEntityKeyEnumField(MxEntityKeyEnum2Schema c)
    {
        // The loader receives the list id column and the entity type column so that ReadInto can
        // read both from the current row.
        return new EntityKeyLoader(c, GetOrAddField("AId", true), GetOrAddField("EntityType", true));
    }

    /// <summary>
    /// The table name is always FavoriteLists and the alias defaults to "FL". The SQL text built
    /// below refers to columns through ClauseContext.AliasOrName.
    /// </summary>
    public FavoriteListTable(IAccessContext c, SqlCommand d, string e = "FL") : base(c, d, "FavoriteLists", e) { }

    /// <summary>
    /// Maps a physical column name to its SQL type descriptor at the given row ordinal. Every name
    /// that ResolveColumnName returns has a case here, and any other name throws
    /// NotImplementedException. VarChar columns carry a length of 12, 80 or 255; all other types
    /// pass -1.
    /// </summary>
    protected override SecureRecordBase.DataColumn CreateField(string name, int ordinal)
    {
        SecureRecordBase.DataColumn r;
        switch (name)
        {
            case "AId":
                r = new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.Int, false, -1);
                break;
            case "ParentId":
                // ParentId gets a column only in search mode and is null otherwise.
                // FavoriteListSearchTable sets SearchMode to false, so it gets no ParentId column.
                if (SearchMode)
                    r = new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.SmallInt, false, -1);
                else
                    r = null;
                break;
            case "EntityType":
                r = new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.SmallInt, false, -1);
                break;
            case "Organizer":
                r = new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.SmallInt, false, -1);
                break;
            case "Private":
                r = new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.VarChar, false, 12);
                break;
            case "Inclusive":
                r = new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.SmallInt, false, -1);
                break;
            case "Owner":
                r = new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.VarChar, false, 12);
                break;
            case "PrimaryFrom":
                r = new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.VarChar, true, 12);
                break;

            case "Creation":
                r = new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.DateTime, false, -1);
                break;
            case "Creator":
                r = new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.VarChar, false, 12);
                break;
            case "Modified":
                r = new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.DateTime, false, -1);
                break;
            case "Modifier":
                r = new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.VarChar, false, 12);
                break;
            case "MyOrder":
                r = new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.SmallInt, false, -1);
                break;

            case "EntityKeys":
                r = new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.VarChar, true, 255);
                break;
            case "CategoryPath":
                r = new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.VarChar, true, 255);
                break;
            case "Category":
                r = new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.VarChar, true, 255);
                break;

            case "FLId":
                // FLId has no column of its own and is the alias's AId written out as text. For
                // example, with alias "FL" the column text is "FL.AId".
                r = new SecureRecordBase.TablelessDataColumn(string.Format("{0}.AId", ClauseContext.AliasOrName), name, ordinal, SqlDbType.Int, true, -1);
                break;

            case "SecAccess2Lvl":
                // The source here is the assignee Exists expression created for "@userId" (see
                // CreateFieldReference), not a table column, and it is exposed under the name
                // SecAccess.
                r = new SecureRecordBase.DataColumn(GetOrCreateField<SecureRecordBase.TypedAliasedName>("@userId", CreateAssigneeReference), "SecAccess", ordinal, SqlDbType.VarChar, false, 80);
                break;

            default:
                throw new NotImplementedException($"{name}");
        }
        return r;
    }

    /// <summary>
    /// Lowercases the name with ModelHelpers.ToSysLower, so matching ignores case. For example,
    /// "Personal" becomes "personal", which gives "Private". An unknown name returns null instead
    /// of throwing.
    /// </summary>
    protected override string ResolveColumnName(string c)
    {
        string r;
        switch (ModelHelpers.ToSysLower(c))
        {
            case "accesslist":
                r = "AId";
                break;
            case "parent":
                r = "ParentId";
                break;
            case "entitytype":
                r = "EntityType";
                break;
            case "organizer":
                r = "Organizer";
                break;
            case "personal":
                r = "Private";
                break;
            case "persgroup":
                r = "Inclusive";
                break;
            case "persgroup_l":
                r = "Owner";
                break;
            case "primarytype":
                r = "PrimaryFrom";
                break;

            case "createdate":
                r = "Creation";
                break;
            case "creator":
                r = "Creator";
                break;
            case "modifydate":
                r = "Modified";
                break;
            case "modifier":
                r = "Modifier";
                break;
            case "rank":
                r = "MyOrder";
                break;

            case "entitykeys":
                r = "EntityKeys";
                break;
            case "categorypath":
                r = "CategoryPath";
                break;
            case "category":
                r = "Category";
                break;

            case "lockup":
                r = "FLId";
                break;

            case "secaccess2lvl":
                r = "SecAccess2Lvl";
                break;

            default:
                r = null;
                break;
        }
        return r;
    }

    /// <summary>
    /// Registers the fields the built SQL will need, and accesslist is always included. With c
    /// true, the listed fields are added as well; parent, lockup and secaccess2lvl are not among
    /// them.
    /// </summary>
    public override void OnBeforeBuild(bool c = false)
    {
        RequireField("accesslist");
        if (c)
        {
            RequireField("accesslist");
            RequireField("entitytype");
            RequireField("entitykeys");
            RequireField("categorypath");
            RequireField("organizer");
            RequireField("personal");
            RequireField("persgroup");
            RequireField("persgroup_l");
            RequireField("primarytype");
            RequireField("createdate");
            RequireField("creator");
            RequireField("modifydate");
            RequireField("modifier");
            RequireField("rank");
            RequireField("category");
        }
    }

    /// <summary>
    /// A few exact codes map straight to columns; for example, "PrimaryType" gives "PrimaryFrom".
    /// Every other code goes through ResolveColumnName, which ignores case, so a code differing
    /// only in casing still resolves there.
    /// </summary>
    protected override string FormatValue(MxFieldSchema c)
    {
        string r;
        if (c.Code.Equals("AccessList"))
            r = "AId";
        else if (c.Code.Equals("EntityType"))
            r = "EntityType";
        else if (c.Code.Equals("entitykeys"))
            r = "EntityKeys";
        else if (c.Code.Equals("categorypath"))
            r = "CategoryPath";
        else if (c.Code.Equals("PrimaryType"))
            r = "PrimaryFrom";
        else if (c.Code.Equals("SecAccessArray.Personal_MO"))
            r = "Creator";
        else if (c.Code.Equals("SecAccess.Personal_MO"))
            r = "Creation";
        else if (c.Code.Any(new[] { "FLId" }))
            r = "FLId";
        else
            r = ResolveColumnName(c.Code.ID);
        return r;
    }

    /// <summary>
    /// The name SecAccess2Lvl gets the fixed text " List" without calling the base class. Every
    /// other name goes to the base, which receives d by reference.
    /// </summary>
    protected override string QualifyName(MxFieldSchema c, ref string d)
    {
        string r;
        if (d == "SecAccess2Lvl")
            r = " List";
        else
            r = base.QualifyName(c, ref d);
        return r;
    }

    protected SecureRecordBase.TypedAliasedName CreateFieldReference(string c, string d)
    {
        return new SecureRecordBase.TypedAliasedName("Assignee", "IsAssignee", c, string.Format("Exists(Select 1 From FavoriteListObject With (NoLock) Where FLId = {0}.AId And ObjectId = {1} And ObjectType = {2})", ClauseContext.AliasOrName, c, d));
    }

    /// <summary>
    /// Joins the caller's clause and the owner filter with "and". A privileged context (ImGod)
    /// skips the filter. With a null clause in a privileged context the list stays empty and the
    /// result is "".
    /// </summary>
    public override string ToSqlWithOption(Valraria.Model.Query.Clause c, Valraria.Model.Access.ReadOption d)
    {
        List<string> r = new List<string>();
        if (c != null)
            r.Add(ToSql(c));
        if (!Context.ImGod)
            r.Add(BuildOwnerFilter(Context.CurrentUserId));
        if (r.Count > 0)
            return JoinNonEmpty("and", r);
        return "";
    }

    protected string BuildOwnerFilter(string c)
    {
        // Single quotes are doubled because the id is placed inside quoted literals; for example,
        // O'Neil becomes O''Neil. A null id is formatted as an empty string.
        string userId = c == null ? null : c.Replace("'", "''");
        // The alternatives are ORed, so a row matching any one of them is visible. They cover the
        // Owner and Creator columns, the Private column, membership through FavoriteListObject or
        // ListGrouping for this user, and rows where Creator equals Owner.
        return string.Format(@"({0}.Owner = 0x02 --Shared
or ({0}.Owner = 0x01 And {0}.Creator = '{1}' and {0}.Creator  <> 0x1 )
or {0}.Private = 0x00
or {0}.AId in (
		Select fl.AId from FavoriteLists fl Where fl.Private in (0x02,0x03) and fl.AId In (select flo.FLId from FavoriteListObject flo with (NoLock) where flo.FLId = fl.AId and flo.ObjectType = 1 and flo.ObjectId = 0x80)
		union 
		Select fl.AId from FavoriteLists fl Where fl.Private in (0x02,0x03) and Exists(select 1 from FavoriteListObject flo with (noLock) Where flo.FLId = AId and ObjectId = '{1}' and ObjectType = 1) 
		union 
		Select fl.Aid from FavoriteLists fl, ListGrouping lg Where fl.Private in (0x02,0x03) and lg.IdGroup = fl.Owner and lg.UPId = '{1}'
	)
or {0}.Creator = {0}.Owner
) ", ClauseContext.AliasOrName, userId);
    }

    /// <summary>
    /// Factory given to GetOrCreateField in CreateField; it fixes the object type argument at "1".
    /// </summary>
    private SecureRecordBase.TypedAliasedName CreateAssigneeReference(string c)
    {
        return CreateFieldReference(c, "1");
    }

    /// <summary>
    /// Column binding that loads a list's entity keys with its own connection and command for each
    /// row it reads. Remap does nothing for it.
    /// </summary>
    internal class EntityKeyLoader : SecureRecordBase.ColumnBinding
    {
        SecureRecordBase.DataColumn favoriteListId;
        public SecureRecordBase.DataColumn FavoriteListId
        {
            get { return favoriteListId; }
            protected set { favoriteListId = value; }
        }

        SecureRecordBase.DataColumn entityTypeColumn;
        public SecureRecordBase.DataColumn EType
        {
            get { return entityTypeColumn; }
            protected set { entityTypeColumn = value; }
        }

        /// <summary>
        /// ReadInto sets this field and AddKeys reads it, so AddKeys uses the type of the row most
        /// recently passed to ReadInto.
        /// </summary>
        int entityTypeValue;
        public int entityType
        {
            get { return entityTypeValue; }
            protected set { entityTypeValue = value; }
        }

        protected IAccessContext accessContext;

        public EntityKeyLoader(MxEntityKeyEnum2Schema c, SecureRecordBase.DataColumn d, SecureRecordBase.DataColumn e) : base(c.Code.ID)
        {
            accessContext = c.AContext;
            FavoriteListId = d;
            EType = e;
        }

        /// <summary>
        /// c returns a row value by ordinal. The list id and entity type are read from the row, the
        /// type picks the query text, and the rows of the second query are added to d through
        /// AddKeys. An unsupported type throws MxNotSupportedException before any query runs.
        /// </summary>
        public override void ReadInto(Func<int, object> c, IValue d)
        {
            var b = d as MxEntityKeyEnum2;
            var i = SecureRecordBase.DataColumn.ReadInt32(c, FavoriteListId, null);
            using (var a = new SqlRecordQuery(accessContext))
            using (var l = a.Connection.CreateCommand())
            {
                // Reset before the type column is read, so a DBNull type leaves 0 and not the
                // previous row's type.
                entityType = 0;
                var n = c(EType.Ordinal);
                try
                {
                    if (!DBNull.Value.Equals(n))
                    {
                        entityType = SecureRecordBase.DataColumn.ToInt32Value(n, null);
                        // For example, list id 42 with type Opportunity gives "select EntityKey,
                        // EntityType from Favoritelist2object where FLId = 42 and EntityType = 2".
                        switch (entityType)
                        {
                            case (int)MxEntityType.AB:
                                l.CommandText = string.Format(string.Format("select EntityKey, EntityType from Favoritelist2object where FLId = {0} and EntityType = 1", i));
                                break;
                            case (int)MxEntityType.Opportunity:
                                l.CommandText = string.Format(string.Format("select EntityKey, EntityType from Favoritelist2object where FLId = {0} and EntityType = 2", i));
                                break;
                            case (int)MxEntityType.Case:
                                l.CommandText = string.Format(string.Format("select EntityKey, EntityType from Favoritelist2object where FLId = {0} and EntityType = 5", i));
                                break;
                            case (int)MxEntityType.Lead:
                                l.CommandText = string.Format(string.Format("select EntityKey, EntityType from Favoritelist2object where FLId = {0} and EntityType = 19", i));
                                break;
                            default:
                                throw new MxNotSupportedException(string.Format("EntityType '{0}' is not supported", entityType), "entityType");
                        }
                    }
                    // Each result row holds EntityKey and EntityType in that order, which AddKeys
                    // reads as o[0] and o[1].
                    AddKeys(b, a.QueryObjectArrays(l));
                }
                catch
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Rows whose key is null or empty are skipped. The key class comes from the entityType
        /// stored by ReadInto, while the row's own type value goes to Assign. A false return from
        /// Assign throws, so one bad row stops the load.
        /// </summary>
        protected void AddKeys(MxEntityKeyEnum2 c, IEnumerable<object[]> d)
        {
            foreach (var o in d)
            {
                var b = SecureRecordBase.DataColumn.ToStringOrDefault(o[0], null);
                var a = SecureRecordBase.DataColumn.ToInt32Value(o[1], null);
                if (!string.IsNullOrEmpty(b))
                {
                    MxEntityKey p;
                    switch (entityType)
                    {
                        case (int)MxEntityType.AB:
                            p = new AbEntryKey(c.Schema.Item);
                            break;
                        case (int)MxEntityType.Opportunity:
                            p = new OpportunityKey(c.Schema.Item);
                            break;
                        case (int)MxEntityType.Case:
                            p = new CaseKey(c.Schema.Item);
                            break;
                        case (int)MxEntityType.Lead:
                            p = new LeadKey(c.Schema.Item);
                            break;
                        default:
                            p = null;
                            break;
                    }
                    if (p == null)
                        throw new MxNotSupportedException(string.Format("EntityType '{0}' is not supported", entityType), "entityType");
                    if (!p.Assign(b, a))
                        throw new MxNotSupportedException(string.Format("EntityType '{0}' is not supported", entityType), "entityType");
                    c.Add(p);
                }
            }
        }

        public override void Remap(SqlClauseBuilder c, SecureRecordBase.NamedSource d, Func<string, string> e = null) { }
    }
}

/// <summary>
/// Search variant with no command and the alias "ReadFavoriteLists". SearchMode is set before
/// OnBeforeBuild(true), so all fields are registered in the constructor without a ParentId column.
/// </summary>
internal class FavoriteListSearchTable : FavoriteListTable
{
    public FavoriteListSearchTable(IAccessContext c) : base(c, null, "ReadFavoriteLists")
    {
        SearchMode = false;
        OnBeforeBuild(true);
    }

    public int CountItems() { return Columns2.Count; }

    /// <summary>
    /// Holds one row as an object array in which positions 0 to 14 back the named properties. The
    /// implicit conversion returns the same array, not a copy, so writes through either view are
    /// shared.
    /// </summary>
    public class FavoriteListRecord
    {
        protected object[] values;

        public object RecordId
        {
            get { return values[0]; }
            set { values[0] = value; }
        }
        public object EntityType
        {
            get { return values[1]; }
            set { values[1] = value; }
        }
        public object Name
        {
            get { return values[2]; }
            set { values[2] = value; }
        }
        public object Description
        {
            get { return values[3]; }
            set { values[3] = value; }
        }
        public object Private
        {
            get { return values[4]; }
            set { values[4] = value; }
        }
        public object OwnerId
        {
            get { return values[5]; }
            set { values[5] = value; }
        }
        public object ReadPriv
        {
            get { return values[6]; }
            set { values[6] = value; }
        }
        public object ReadOnlyId
        {
            get { return values[7]; }
            set { values[7] = value; }
        }
        public object RequestedById
        {
            get { return values[8]; }
            set { values[8] = value; }
        }
        public object CreateDate
        {
            get { return values[9]; }
            set { values[9] = value; }
        }
        public object Creator_Id
        {
            get { return values[10]; }
            set { values[10] = value; }
        }
        public object LastModifyDate
        {
            get { return values[11]; }
            set { values[11] = value; }
        }
        public object ModifiedById
        {
            get { return values[12]; }
            set { values[12] = value; }
        }
        public object Rank
        {
            get { return values[13]; }
            set { values[13] = value; }
        }
        public object Tag
        {
            get { return values[14]; }
            set { values[14] = value; }
        }

        /// <summary>
        /// A new record has 15 slots, one per named property, each set to DBNull.
        /// </summary>
        public FavoriteListRecord()
        {
            const int capacity = 15;
            values = new object[capacity];
            for (int i = 0; i < capacity; i++)
                values[i] = System.DBNull.Value;
        }

        protected FavoriteListRecord(object[] x)
        {
            values = x;
        }

        /// <summary>
        /// Replaces the array and drops the old values; new slots are null, not DBNull. A named
        /// property whose index is c or more then throws IndexOutOfRangeException.
        /// </summary>
        public void Resize(int c)
        {
            values = new object[c];
        }

        public object this[int idx]
        {
            get { return values[idx]; }
            set { values[idx] = value; }
        }

        public int GetLength() { return values.Length; }

        public static implicit operator object[] (FavoriteListSearchTable.FavoriteListRecord r)
        {
            return r.values;
        }

        public void ClearValues()
        {
            for (int i = 0; i < values.Length; i++)
                values[i] = System.DBNull.Value;
        }


        /// <summary>
        /// The copy is shallow: the array is new, but the element objects are shared with the
        /// original.
        /// </summary>
        public FavoriteListSearchTable.FavoriteListRecord Clone() => new FavoriteListSearchTable.FavoriteListRecord((object[])values.Clone());

        /// <summary>
        /// Records are equal when both arrays have the same length and each pair of elements is
        /// equal by Equals. Two DBNull slots therefore compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if ((object)this == obj) return true;
            if (obj == null) return false;
            var i = obj as FavoriteListSearchTable.FavoriteListRecord;
            if (i != null)
                return values.Length == i.values.Length && values.SequenceEqual(i.values);
            return false;
        }

        public override int GetHashCode()
        {
            // Folds the element hashes in order, starting at 19 and multiplying by 31, and
            // overflow wraps. For example, one slot whose hash is 5 gives 19*31+5 = 594. Records
            // that are equal under Equals get the same hash.
            unchecked
            {
                var c = 19;
                foreach (var o in values)
                    c = c * 31 + (o == null ? 0 : o.GetHashCode());
                return c;
            }
        }
    }
}
