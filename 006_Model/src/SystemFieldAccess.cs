/*
 * Clause builder for the system fields Name, Installed and Signature. FormatValue maps each of
 * these codes to a column of the same name, and CreateField gives each one a typed column. Any
 * other field code resolves to a null column name in FormatValue and throws in CreateField.
 */
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;

internal class SystemFieldAccess : SqlClauseBuilder
{
    internal override SecureRecordBase.ColumnBinding ResolveFieldType(MxFieldSchema field, IScope scope)
    {
        return base.ResolveFieldType(field, scope);
    }

    internal StringAccessor CreateStringField(StringSchema schema)
    {
        // Both the accessor name and the field it binds come from the string table, and the
        // accessor has an empty-string default.
        return new StringAccessor(StringTableLoader.GetString(16462), GetOrAddField(StringTableLoader.GetString(17855), true)) { DefaultValue = "" };
    }

    public SystemFieldAccess(Valraria.Model.IAccessContext cctx, SqlCommand cmd, string schema_id = "CMP") : base(cctx, cmd, schema_id, null)
    {
        // The schema id defaults to CMP, and scope expansion is switched on for every instance.
        ExpandScope = true;
    }

    protected override string ResolveColumnName( string prop_name )
    {
        return null;
    }

    protected override string FormatValue(MxFieldSchema field)
    {
        if (field.Code.Equals("Name"))
            return "Name";

        if (field.Code.Equals("Installed"))
            return "Installed";

        if (field.Code.Equals("Signature"))
            return "Signature";

        return ResolveColumnName(field.Code.ID);
    }

    protected override string QualifyName( MxFieldSchema field, ref string value )
    {
        return base.QualifyName( field, ref value );
    }

    public override List<SecureRecordBase.DataColumn> BuildColumnSpecs(MxFieldSchema field)
    {
        return base.BuildColumnSpecs(field);
    }

    protected override SecureRecordBase.DataColumn CreateField(string field_code, int k)
    {
        switch (field_code)
        {
            case "Name":
                // Name is a VarChar of length 80. Installed is a SmallInt and Signature a VarChar,
                // both passed -1 as the length.
                return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)ClauseContext, field_code, k, System.Data.SqlDbType.VarChar, true, 80);
            case "Installed":
                return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)ClauseContext, field_code, k, System.Data.SqlDbType.SmallInt, true, -1);
            case "Signature":
                return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)ClauseContext, field_code, k, System.Data.SqlDbType.VarChar, true, -1);
        }
        throw new NotImplementedException(string.Format("Access for '{0}' does not exist", field_code));
    }


    public override string ToSqlWithOption(Clause c, ReadOption options)
    {
        List<string> list = new List<string>();
        // A null clause yields an empty string instead of SQL. Otherwise the single clause's SQL
        // is joined using a separator from the string table.
        if (c != null)
            list.Add(ToSql(c));

        if (list.Count == 0)
            return "";

        return JoinNonEmpty(StringTableLoader.GetString(34658), list);
    }

    protected override void AppendFieldClause(StringBuilder sqlb, FieldClause clause)
    {
        base.AppendFieldClause(sqlb, clause);
    }
}
