/*
 * Maps security-group properties onto the columns of one SQL table for SqlClauseBuilder.
 * ResolveColumnName turns lower-cased property names into column codes, and CreateField gives each
 * column code its SQL type and size. ResolveFieldType chooses the binding that moves a property
 * value to and from those columns. The member list is bound through UidEnumColumn, which writes
 * all member ids into the members column via SecGroupRecordBase.EncodeMemberList. OnBeforeBuild
 * registers the needed columns before any SQL is appended.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Valraria.Model;

internal class SecGroupSqlWriter : SqlClauseBuilder
{
    public SecGroupSqlWriter(IAccessContext c, SqlCommand d, string t = "GRM") : base(c, d, StringTableLoader.GetString(143700), t) { }

    /// <summary>
    /// Only six column codes are accepted; any other code throws NotImplementedException. The
    /// members column is 1080 bytes to match EncodeMemberList, and the two VarChar columns are 12
    /// wide, the size of one member slot in that block.
    /// </summary>
    protected override SecureRecordBase.DataColumn CreateField(string schemaCode, int ordinal)
    {
        bool isUidCol = schemaCode == StringTableLoader.GetString(33363);
        if (isUidCol)
        {
            return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)ClauseContext, schemaCode, ordinal, SqlDbType.Int, false, -1);
        }

        bool isModCol = schemaCode == StringTableLoader.GetString(33808);
        if (isModCol)
        {
            return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)ClauseContext, schemaCode, ordinal, SqlDbType.Int, true, -1);
        }

        bool isGroupOrUserCol = schemaCode == StringTableLoader.GetString(67858) || schemaCode == StringTableLoader.GetString(33485);
        if (isGroupOrUserCol)
        {
            return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)ClauseContext, schemaCode, ordinal, SqlDbType.VarChar, true, 12);
        }

        bool isMembersCol = schemaCode == StringTableLoader.GetString(143705);
        if (isMembersCol)
        {
            return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)ClauseContext, schemaCode, ordinal, SqlDbType.Binary, false, 1080);
        }

        bool isDateCol = schemaCode == StringTableLoader.GetString(33707);
        if (isDateCol)
        {
            return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)ClauseContext, schemaCode, ordinal, SqlDbType.DateTime, true, -1);
        }

        throw new NotImplementedException(String.Format("{0} column is not supported.", schemaCode));
    }

    /// <summary>
    /// Ignores the field schema and builds the column from its name alone.
    /// </summary>
    protected override SecureRecordBase.DataColumn CreateField(MxFieldSchema field, string colName, int i)
    {
        return CreateField(colName, i);
    }

    /// <summary>
    /// Names are lower-cased with ModelHelpers.ToSysLower before matching, and two different names
    /// resolve to each of the column codes from entries 67858 and 143705. An unknown name yields
    /// null rather than an exception.
    /// </summary>
    protected override string ResolveColumnName(string colName)
    {
        string columnName = ModelHelpers.ToSysLower(colName);

        if (columnName == StringTableLoader.GetString(46830))
            return StringTableLoader.GetString(33363);
        if (columnName == StringTableLoader.GetString(65712))
            return StringTableLoader.GetString(33808);
        if (columnName == StringTableLoader.GetString(69191) || columnName == StringTableLoader.GetString(69311))
            return StringTableLoader.GetString(67858);
        if (columnName == StringTableLoader.GetString(143715) || columnName == StringTableLoader.GetString(143723))
            return StringTableLoader.GetString(143705);
        if (columnName == StringTableLoader.GetString(46094))
            return StringTableLoader.GetString(33485);
        if (columnName == StringTableLoader.GetString(46192))
            return StringTableLoader.GetString(33707);

        return null;
    }

    /// <summary>
    /// Three field codes map straight to column codes; any other code is resolved by its ID through
    /// ResolveColumnName and so can yield null.
    /// </summary>
    protected override string FormatValue(MxFieldSchema o)
    {
        if (o.Code.Equals(StringTableLoader.GetString(16879)))
            return StringTableLoader.GetString(67858);
        if (o.Code.Equals(StringTableLoader.GetString(54522)))
            return StringTableLoader.GetString(33485);
        if (o.Code.Equals(StringTableLoader.GetString(54517)))
            return StringTableLoader.GetString(33707);
        return ResolveColumnName(o.Code.ID);
    }

    /// <summary>
    /// Field 67935 is always required, and the other five only when includeAll is true. Every call
    /// in SecGroupAccess passes true, and Delete does not call it.
    /// </summary>
    public override void OnBeforeBuild(bool includeAll)
    {
        RequireField(StringTableLoader.GetString(67935));
        if (!includeAll)
            return;

        RequireField(StringTableLoader.GetString(33363));
        RequireField(StringTableLoader.GetString(33808));
        RequireField(StringTableLoader.GetString(143741));
        RequireField(StringTableLoader.GetString(33485));
        RequireField(StringTableLoader.GetString(33707));
    }

    public int ColumnCount()
    {
        return Columns2.Count;
    }

    /// <summary>
    /// Property 17891 yields null without error, so Update's scope loop skips it; any other
    /// property that resolves to no binding throws MxException. The key property is bound through
    /// GetKeyAccessor and the member list through UidEnumColumn.
    /// </summary>
    internal override SecureRecordBase.ColumnBinding ResolveFieldType(MxFieldSchema o, IScope scope)
    {
        SecureRecordBase.ColumnBinding xlate;
        var code = o.Code;
        if (code.Equals(StringTableLoader.GetString(16879)))
        {
            xlate = CreateUidKeyColumn((UidKeySchema)o);
        }
        else if (code.Equals(StringTableLoader.GetString(29955)))
        {
            xlate = CreateUidEnumColumn((UidEnumSchema)o);
        }
        else
        {
            if (code.Equals(StringTableLoader.GetString(17891)))
            {
                return null;
            }

            xlate = base.ResolveFieldType(o, scope);
        }

        if (xlate == null)
        {
            throw new MxException(String.Format("Property {0} is not a Community Object property", o.ToString()));
        }

        return xlate;
    }

    /// <summary>
    /// Both fields are requested through GetOrAddField with true, and their names are among the
    /// aliases ResolveColumnName maps to the group and members column codes.
    /// </summary>
    internal SecureRecordBase.ColumnBinding CreateUidEnumColumn(UidEnumSchema schema)
    {
        return new UidEnumColumn(Context, schema.Code.ID, GetOrAddField(StringTableLoader.GetString(69311), true), GetOrAddField(StringTableLoader.GetString(143715), true));
    }

    public SecureRecordBase.ColumnBinding CreateUidKeyColumn(UidKeySchema schema)
    {
        return GetKeyAccessor<SecGroupKey>(Context, schema);
    }

    /// <summary>
    /// Binds the member list to a group-id column and a members column; writing sets only the
    /// members column.
    /// </summary>
    internal class UidEnumColumn : SecureRecordBase.ColumnBinding
    {
        SecureRecordBase.DataColumn colGroupId;
        SecureRecordBase.DataColumn colMembers;

        protected IAccessContext accessContext;

        public SecureRecordBase.DataColumn ColGroupId
        {
            get { return colGroupId; }
            protected set { colGroupId = value; }
        }

        public SecureRecordBase.DataColumn ColMembers
        {
            get { return colMembers; }
            protected set { colMembers = value; }
        }

        public UidEnumColumn(IAccessContext c, string id, SecureRecordBase.DataColumn groupId, SecureRecordBase.DataColumn members) : base(id)
        {
            this.accessContext = c;
            ColGroupId = groupId;
            ColMembers = members;
        }

        /// <summary>
        /// Each row gives its first value as a member id; null or empty ids are skipped, and the
        /// rest are added in row order with AddKey(id, false).
        /// </summary>
        protected void AddUidKeys(UidKeyEnum drs, IEnumerable<object[]> dcs)
        {
            foreach (var uidKeyCol in dcs)
            {
                var memberId = SecureRecordBase.DataColumn.ToStringOrDefault(uidKeyCol[0], null);
                if (string.IsNullOrEmpty(memberId))
                {
                    continue;
                }

                drs.AddKey(memberId, false);
            }
        }

        /// <summary>
        /// Collects each key's Uid in list order and writes the encoded 1080-byte block at the
        /// members ordinal; a null value writes the same all-zero block as an empty list.
        /// </summary>
        public override void WriteFrom(Action<int, object> a, IValue b)
        {
            var security_members = new List<string>();

            if (b != null)
                foreach (UidKey uid in (UidKeyEnum)b)
                {
                    security_members.Add(uid.Uid);
                }

            a(ColMembers.Ordinal, SecGroupRecordBase.EncodeMemberList(security_members));
        }

        /// <summary>
        /// Does nothing, so both columns keep the ordinals they were bound with even when the
        /// builder remaps other bindings.
        /// </summary>
        public override void Remap(SqlClauseBuilder f, SecureRecordBase.NamedSource s, Func<string, string> orig = null)
        {

        }
    }

    /// <summary>
    /// Binds a key property to one string column; reading and writing both cast the value to
    /// UserKey.
    /// </summary>
    internal class UidKeyColumn : SecureRecordBase.ColumnBinding
    {
        protected SecureRecordBase.DataColumn valueColumn;

        public UidKeyColumn(UidKeySchema schema, SecureRecordBase.DataColumn column) : base(schema.Code.ID)
        {
            this.valueColumn = column;
        }

        public override void ReadInto(Func<int, object> f, IValue b)
        {
            (b as UserKey).Assign(SecureRecordBase.DataColumn.ToStringValue(f(valueColumn.Ordinal), null));
        }

        public override void WriteFrom(Action<int, object> a, IValue b)
        {
            SecureRecordBase.DataColumn.SetStringColumn((b as UserKey).Uid, valueColumn, a);
        }

        /// <summary>
        /// Replaces the bound column with the builder's resolution of it against source d, so later
        /// reads and writes use the remapped ordinal.
        /// </summary>
        public override void Remap(SqlClauseBuilder c, SecureRecordBase.NamedSource d, Func<string, string> e = null)
        {
            valueColumn = c.ResolveFieldReference(d, valueColumn, e);
        }
    }
}
