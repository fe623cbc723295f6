/*
 * Maps email-account field codes to SQL column names and column types for a query builder based on
 * SqlClauseBuilder. Field codes and column names are held as string-table ids, and each lookup
 * resolves them through StringTableLoader.GetString. The same ids recur across the ColumnNameIds
 * table, FormatValue and CreateField. OnBeforeBuild registers the required fields before a build.
 * ResolveFieldType picks a column binding for each field schema, and CreateField gives a named
 * column its SqlDbType and size. An unknown name ends in null from ResolveColumnName, or in a
 * NotImplementedException from CreateField or ResolveFieldType.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Valraria.Model;
using Valraria.Model.Query;

internal class EmailAccountMapper : SqlClauseBuilder {
    /// <summary>
    /// Each row pairs a field-code string id (column 0) with a column-name string id (column 1).
    /// Several rows share a column id; for example 46884 and 182046 both map to 181797, so
    /// different codes can resolve to the same column.
    /// </summary>
    private static readonly int[,] ColumnNameIds = {
        { 46884, 181797 }, { 182046, 181797 }, { 46883, 181806 }, { 182055, 181806 },
        { 41054, 33732 }, { 46814, 33748 }, { 182257, 181811 }, { 182068, 181697 },
        { 182075, 181712 }, { 182002, 181641 }, { 181911, 181665 }, { 181906, 181665 },
        { 181914, 181673 }, { 181925, 181673 }, { 181933, 181681 }, { 181929, 181681 },
        { 29200, 90798 }, { 181830, 181585 }, { 181846, 55424 }, { 181858, 55538 },
        { 46192, 33707 }, { 46094, 33485 }, { 46725, 33634 }, { 49812, 43934 },
        { 46830, 33363 }, { 181967, 181732 }, { 181971, 181736 }, { 181991, 181756 },
        { 29187, 93184 }, { 181996, 181755 }, { 181888, 181663 }, { 181901, 181663 },
        { 31882, 89526 }, { 89354, 181690 }, { 181938, 181581 }, { 181872, 181601 },
        { 181767, 181616 }, { 181780, 181509 }, { 72709, 70255 }, { 46756, 36174 },
        { 58942, 181526 }
    };

    /// <summary>
    /// listConditionView defaults to "AMGR_EMail", and the string for id 17144 is passed as the
    /// base constructor's fourth argument.
    /// </summary>
    public EmailAccountMapper(IAccessContext context, SqlCommand command, string listConditionView = "AMGR_EMail")
        : base(context, command, listConditionView, StringTableLoader.GetString(17144)) {
    }

    protected override string ResolveColumnName(string fieldCode) {
        // The input is lowercased first, so a row matches only when its stored code string equals
        // the lowercased input exactly.
        var lowercase = ModelHelpers.ToSysLower(fieldCode);
        // Rows are scanned in order and the first match wins, so a code listed twice always
        // resolves through its earlier row.
        for (int i = 0; i < ColumnNameIds.GetLength(0); i++) {
            if (lowercase == StringTableLoader.GetString(ColumnNameIds[i, 0])) {
                return StringTableLoader.GetString(ColumnNameIds[i, 1]);
            }
        }
        // Callers receive null when no row matches.
        return null;
    }

    /// <summary>
    /// Nine codes are tested in order with Code.Equals, and each returns a fixed column string. Two
    /// of them, 17713 and 17705, are not field ids in ColumnNameIds, so only this method maps them.
    /// </summary>
    protected override string FormatValue(MxFieldSchema fieldSchema) {
        if (fieldSchema.Code.Equals(StringTableLoader.GetString(31882))) {
            return StringTableLoader.GetString(89526);
        } else if (fieldSchema.Code.Equals(StringTableLoader.GetString(17713))) {
            return StringTableLoader.GetString(33707);
        } else if (fieldSchema.Code.Equals(StringTableLoader.GetString(17705))) {
            return StringTableLoader.GetString(33485);
        } else if (fieldSchema.Code.Equals(StringTableLoader.GetString(181933))) {
            return StringTableLoader.GetString(181681);
        } else if (fieldSchema.Code.Equals(StringTableLoader.GetString(58942))) {
            return StringTableLoader.GetString(181526);
        } else if (fieldSchema.Code.Equals(StringTableLoader.GetString(29200))) {
            return StringTableLoader.GetString(90798);
        } else if (fieldSchema.Code.Equals(StringTableLoader.GetString(181888))) {
            return StringTableLoader.GetString(181663);
        } else if (fieldSchema.Code.Equals(StringTableLoader.GetString(181911))) {
            return StringTableLoader.GetString(181665);
        } else if (fieldSchema.Code.Equals(StringTableLoader.GetString(181914))) {
            return StringTableLoader.GetString(181673);
        } else {
            // Any other code has its ID converted to text and passed to ResolveColumnName, so the
            // result is null when that text matches no row.
            return ResolveColumnName(fieldSchema.Code.ID.ToString());
        }
    }

    public override void OnBeforeBuild(bool allFields = false) {
        // Three fields are required on every build, and with the default allFields of false the
        // method returns right after them.
        RequireField(StringTableLoader.GetString(46830));
        RequireField(StringTableLoader.GetString(46884));
        RequireField(StringTableLoader.GetString(46883));
        if (!allFields) {
            return;
        }
        // The remaining calls run only when allFields is true.
        RequireField(StringTableLoader.GetString(41054));
        RequireField(StringTableLoader.GetString(46814));
        RequireField(StringTableLoader.GetString(182257));
        RequireField(StringTableLoader.GetString(182068));
        RequireField(StringTableLoader.GetString(182075));
        RequireField(StringTableLoader.GetString(181967));
        RequireField(StringTableLoader.GetString(181533));
        RequireField(StringTableLoader.GetString(181991));
        RequireField(StringTableLoader.GetString(29187));
        RequireField(StringTableLoader.GetString(181537));
        RequireField(StringTableLoader.GetString(181559));
        RequireField(StringTableLoader.GetString(181901));
        RequireField(StringTableLoader.GetString(181906));
        RequireField(StringTableLoader.GetString(181925));
        RequireField(StringTableLoader.GetString(181929));
        RequireField(StringTableLoader.GetString(31882));
        RequireField(StringTableLoader.GetString(89354));
        RequireField(StringTableLoader.GetString(29200));
        RequireField(StringTableLoader.GetString(181938));
        RequireField(StringTableLoader.GetString(181445));
        RequireField(StringTableLoader.GetString(181846));
        RequireField(StringTableLoader.GetString(181858));
        RequireField(StringTableLoader.GetString(181872));
        RequireField(StringTableLoader.GetString(181767));
        RequireField(StringTableLoader.GetString(181780));
        RequireField(StringTableLoader.GetString(46094));
        RequireField(StringTableLoader.GetString(46192));
        RequireField(StringTableLoader.GetString(72709));
        RequireField(StringTableLoader.GetString(46725));
        RequireField(StringTableLoader.GetString(46756));
        RequireField(StringTableLoader.GetString(49812));
        RequireField(StringTableLoader.GetString(58942));
    }

    /// <summary>
    /// Groups are tested from top to bottom, and the first group containing columnName fixes the
    /// SqlDbType, the boolean flag and the last argument. That last argument is 12, 24, 256 or 2000
    /// for the VarChar groups and -1 for all others. For example, the string for 181797 gets
    /// VarChar, false and 24.
    /// </summary>
    protected override SecureRecordBase.DataColumn CreateField(string columnName, int length) {
        // A null or empty name fails before any string-table comparison, with the same exception
        // and message id as an unknown name.
        if (string.IsNullOrEmpty(columnName)) {
            throw new NotImplementedException(string.Format(StringTableLoader.GetString(43183), columnName));
        }
        if (IsAnyOf(columnName, 33732, 33748)) {
            return new SecureRecordBase.DataColumn(ClauseContext, columnName, length, SqlDbType.Decimal, true, -1);
        }
        if (IsAnyOf(columnName, 181712, 33363, 181806, 181732, 16566, 93184, 31943, 181690, 16571, 90798, 53088, 43934, 55424)) {
            return new SecureRecordBase.DataColumn(ClauseContext, columnName, length, SqlDbType.Int, false, -1);
        }
        if (IsAnyOf(columnName, 181755, 181585, 181601, 181509)) {
            return new SecureRecordBase.DataColumn(ClauseContext, columnName, length, SqlDbType.Int, true, -1);
        }
        if (IsAnyOf(columnName, 33485, 70255, 36174)) {
            return new SecureRecordBase.DataColumn(ClauseContext, columnName, length, SqlDbType.VarChar, true, 12);
        }
        if (IsAnyOf(columnName, 181797)) {
            return new SecureRecordBase.DataColumn(ClauseContext, columnName, length, SqlDbType.VarChar, false, 24);
        }
        if (IsAnyOf(columnName, 181581, 55538, 181616)) {
            return new SecureRecordBase.DataColumn(ClauseContext, columnName, length, SqlDbType.VarChar, true, 24);
        }
        if (IsAnyOf(columnName, 181663, 181461, 181756, 181641, 32036, 89526)) {
            return new SecureRecordBase.DataColumn(ClauseContext, columnName, length, SqlDbType.VarChar, true, 256);
        }
        if (IsAnyOf(columnName, 181665, 181673, 181681)) {
            return new SecureRecordBase.DataColumn(ClauseContext, columnName, length, SqlDbType.VarChar, true, 2000);
        }
        if (IsAnyOf(columnName, 30177, 181526)) {
            return new SecureRecordBase.DataColumn(ClauseContext, columnName, length, SqlDbType.Text, true, -1);
        }
        if (IsAnyOf(columnName, 181811, 33707, 33634)) {
            return new SecureRecordBase.DataColumn(ClauseContext, columnName, length, SqlDbType.DateTime, false, -1);
        }
        if (IsAnyOf(columnName, 181697, 181736)) {
            return new SecureRecordBase.DataColumn(ClauseContext, columnName, length, SqlDbType.DateTime, true, -1);
        }
        // Any name that belongs to no group ends here.
        throw new NotImplementedException(string.Format(StringTableLoader.GetString(43183), columnName));
    }

    /// <summary>
    /// Uses ordinal, case-sensitive string equality and fetches each id's string on every call.
    /// Returns false when no ids are given.
    /// </summary>
    private static bool IsAnyOf(string value, params int[] stringIds) {
        foreach (var stringId in stringIds) {
            if (value == StringTableLoader.GetString(stringId)) {
                return true;
            }
        }
        return false;
    }

    internal override SecureRecordBase.ColumnBinding ResolveFieldType(MxFieldSchema fieldSchema, IScope scope) {
        SecureRecordBase.ColumnBinding columnBinding = null;

        // One code gets a key-range binding built over the strings for 46884 and 46883, the same
        // two fields OnBeforeBuild requires on every build.
        if (fieldSchema.Code.Equals(StringTableLoader.GetString(16879))) {
            columnBinding = BuildEntityKeyRange<EmailMessageKey>((KeySchema)fieldSchema, StringTableLoader.GetString(46884), StringTableLoader.GetString(46883));
        } else {
            // Cases are tested from top to bottom, so a schema that matches an earlier pattern
            // never reaches a later one.
            switch (fieldSchema) {
                case EmailAddressSchema emailAddressSchema:
                    columnBinding = BuildEmailAddress(emailAddressSchema, null);
                    break;
                case EmailAddressEnumSchema emailAddressEnumSchema:
                    columnBinding = BuildEmailAddressEnum(emailAddressEnumSchema, "");
                    break;
                // This guarded case casts to StringSchema, so a schema with this code that is not
                // a StringSchema throws InvalidCastException.
                case MxFieldSchema _ when fieldSchema.Code.Equals(StringTableLoader.GetString(16875)):
                    columnBinding = CreateDefaultStringColumn((StringSchema)fieldSchema);
                    break;
                case AttachmentEnumSchema _:
                    // Attachment enumerations are bound as a string column through a new
                    // StringSchema built on the code from string id 55538.
                    columnBinding = CreateStringAccessor(new StringSchema(fieldSchema.AContext, new FieldCode(StringTableLoader.GetString(55538))));
                    break;
                default:
                    columnBinding = base.ResolveFieldType(fieldSchema, scope);
                    break;
            }
        }

        // Any branch that yields null, the base call included, ends in a NotImplementedException
        // naming the field code.
        if (columnBinding == null) {
            throw new NotImplementedException(string.Format(StringTableLoader.GetString(91100), fieldSchema.Code));
        }

        return columnBinding;
    }

    internal StringAccessor CreateDefaultStringColumn(StringSchema stringSchema) {
        // Binds the accessor named by string 16462 to column 32036, which is fetched or added with
        // true. That column falls in CreateField's VarChar 256 group, and the empty string is its
        // default value.
        return new StringAccessor(StringTableLoader.GetString(16462), GetOrAddField(StringTableLoader.GetString(32036), true)) { DefaultValue = "" };
    }

    /// <summary>
    /// Emits the same clause as the base builder; nothing is added at this step.
    /// </summary>
    protected override void AppendFieldClause(StringBuilder builder, FieldClause fieldClause) {
        base.AppendFieldClause(builder, fieldClause);
    }
}
