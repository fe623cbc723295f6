/*
 * Base for security-group record access. It holds the schema, scope and column bindings that
 * subclasses share, and it encodes member lists into the fixed 1080-byte block stored for members.
 * WriteAuditValues and FillValues both write into a caller's parameter array by column ordinal.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using Valraria.Model;

internal class SecGroupRecordBase : AccessBase
{
    protected SecGroupSchema secGroupSchema;
    protected IScope scope;

    protected List<SecureRecordBase.ColumnBinding> columns;

    public SecGroupRecordBase(IAccessContext c) : base(c)
    {
        secGroupSchema = ModelHelpers.GetSchema<SecGroupSchema>(c);
    }

    /// <summary>
    /// The timestamp comes from the DateTimeContext of the schema's field 17713, not the system
    /// clock. The user comes from the access context, and the members field receives an encoded
    /// empty list, which is 1080 zero bytes.
    /// </summary>
    protected void WriteAuditValues(ISecGroupObject o, SqlTransaction t, SqlClauseBuilder accessColumns, object[] colValues)
    {
        var now = ((DateTimeSchema)o.Schema[StringTableLoader.GetString(17713)]).DateTimeContext.Now;

        SecureRecordBase.DataColumn.SetStringColumn("", accessColumns.FindOrAddField(StringTableLoader.GetString(67935)), (ordinal, val) => { colValues[ordinal] = val; });
        SecureRecordBase.DataColumn.SetDateTimeColumn(now, accessColumns.FindOrAddField(StringTableLoader.GetString(33707)), (ordinal, val) => { colValues[ordinal] = val; });
        SecureRecordBase.DataColumn.SetStringColumn(accessColumns.Context.CurrentUserId, accessColumns.FindOrAddField(StringTableLoader.GetString(33485)), (ordinal, val) => { colValues[ordinal] = val; });
        SecureRecordBase.DataColumn.SetIntColumn(4, accessColumns.FindOrAddField(StringTableLoader.GetString(33808)), (ordinal, val) => { colValues[ordinal] = val; });

        var members = EncodeMemberList(new List<string>());

        colValues[accessColumns.FindOrAddField(StringTableLoader.GetString(143741)).Ordinal] = members;
    }

    /// <summary>
    /// Each member takes exactly 12 bytes: its first 12 chars, each cast to a byte keeping the low
    /// 8 bits, then zero padding, so AB becomes 0x41 0x42 followed by ten zeros. Unused slots stay
    /// zero, and more than 90 members would index past the end and throw.
    /// </summary>
    internal static byte[] EncodeMemberList(List<string> members)
    {
        byte[] buffer = new byte[1080];
        int position = 0;

        foreach (string member in members)
        {
            for (int k = 0; k < member.Length && k < 12; k++)
            {
                buffer[position++] = (byte)member[k];
            }

            for (int l = member.Length; l < 12; l++)
            {
                buffer[position++] = 0;
            }
        }

        while (position < 1080)
        {
            buffer[position++] = 0;
        }

        return buffer;
    }

    public void FillValues(ISecGroupObject o, IScope scope, object[] parameters, bool includeMembers)
    {
        foreach (var xlate in columns)
        {
            if (xlate.ID == StringTableLoader.GetString(29955) && !includeMembers)
            {
                xlate.WriteFrom((ordinal, val) => { parameters[ordinal] = val; }, null);
            }
            else
            {
                xlate.WriteFrom((ordinal, val) => { parameters[ordinal] = val; }, o.Property<IValue>(xlate.ID));
            }
        }
    }
}
