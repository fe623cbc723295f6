/*
 * Adds support for user-defined fields, whose values live in a JSON column, on top of
 * SqlClauseBuilder. For a field whose code is a UdfFieldCode, FormatValue emits a
 * Miscellaneous.Udf* function call keyed by its TypeId. CreateField reads the value from a derived
 * item built by CreateUdfReference or the two condition builders, choosing a different table type
 * in GroupByMode. BuildSortExpression and QualifyName keep these fields apart from the base
 * handling, and all other fields go to the base builder.
 */
#region using

using System.Data;
using System.Data.SqlClient;
using Valraria.Model;
using Valraria.Model.Access;

#endregion

//-------------------------------------------------------------------------
//
//	MQL SELECT Command 
//
//-------------------------------------------------------------------------
/// <summary>
/// MQL SELECT Command for DataProvider
/// </summary>
internal abstract class UdfFieldQueryBase : SqlClauseBuilder
{
    protected override string ResolveGroupColumn(MxFieldSchema field)
    {
        return base.ResolveGroupColumn(field);
    }

    /// <summary>
    /// A user-defined field can be sorted only when FindFieldBySchema finds a field already
    /// registered for its schema. Otherwise MxOrderByPropertyException is thrown with
    /// OrderByUnsupportedSubproperty. A field named "F1" with a descending order yields "F1"
    /// followed by the formatted Direction.
    /// </summary>
    internal override string BuildSortExpression(MxFieldSchema field, ReadOption.FieldSortOrder sortOrder)
    {
        var udfFieldCode = field.Code as UdfFieldCode;

        if (udfFieldCode != null)
        {
            var sortProperty = FindFieldBySchema(field);
            if (sortProperty == null)
                throw new MxOrderByPropertyException(ErrorCode.OrderByUnsupportedSubproperty, field, sortOrder);

            return string.Format("{0} {1}", sortProperty.Name, sortOrder.Direction);
        }
        return base.BuildSortExpression(field, sortOrder);
    }

    #region Construct
    /// <summary>
    /// MQL SELECT Command Constructor
    /// </summary>
    /// <param name="dataContext">Data Provider that owns the command</param>
    /// <param name="command">Underline SqlCommand to be used by this command</param>
    /// <param name="entityName">Entity Name</param>
    /// <param name="alias">Entity Alias</param>
    public UdfFieldQueryBase(IAccessContext dataContext, SqlCommand command, string entityName, string alias = null) : base(dataContext, command, entityName, alias)
    {   
    }
    #endregion

    /// <summary>
    /// For example, a DateTimeSchema with TypeId 5 gives "Miscellaneous.UdfDatetime(JSON, 5)".
    /// String, hyperlink and string-enum fields share UdfText. A user-defined field of any other
    /// schema type falls through to ResolveColumnName on its code ID.
    /// </summary>
    protected override string FormatValue(MxFieldSchema field)
    {
        var udfFieldCode = field.Code as UdfFieldCode;

        if (udfFieldCode != null)
        {
            if (field is StringSchema || field is HyperlinkSchema)
                return string.Format("Miscellaneous.UdfText(JSON, {0})", udfFieldCode.TypeId);
            if (field is DateTimeSchema)
                return string.Format("Miscellaneous.UdfDatetime(JSON, {0})", udfFieldCode.TypeId);
            if (field is NumericSchema)
                return string.Format("Miscellaneous.UdfNumber(JSON, {0})", udfFieldCode.TypeId);
            if (field is StringEnumSchema)
                return string.Format("Miscellaneous.UdfText(JSON, {0})", udfFieldCode.TypeId);
            if (field is BooleanSchema)
                return string.Format("Miscellaneous.UdfBit(JSON, {0})", udfFieldCode.TypeId);
        }
        return ResolveColumnName(field.Code.ID);
    }

    /// <summary>
    /// A user-defined field keeps parentAlias unchanged. With no field, an alias starting with the
    /// string-table prefix is also returned as is. Everything else goes to the base.
    /// </summary>
    protected override string QualifyName(MxFieldSchema field, ref string parentAlias)
    {
        if (field != null)
        {
            if (field.Code is UdfFieldCode)
                return parentAlias;
        }
        else if (ModelHelpers.SysString.StartWith(parentAlias, StringTableLoader.GetString(50232)))
        {
            return parentAlias;
        }

        return base.QualifyName(field, ref parentAlias);
    }

    /// <summary>
    /// String, date, numeric and boolean fields each read a fixed column ("value", "date", "double"
    /// or "long") from a derived item. That item is named from a string-table template and the
    /// TypeId and is created through CreateUdfReference. The SQL types are VarChar(750), DateTime,
    /// Float and Int.
    /// </summary>
    protected override SecureRecordBase.DataColumn CreateField(MxFieldSchema field, string alias, int ordinal)
    {
        if (field.Code is UdfFieldCode)
        {
            var typeId = ((UdfFieldCode)field.Code).TypeId;

            if (field is StringSchema || field is HyperlinkSchema)
                return new SecureRecordBase.DataColumn(GetOrCreateField<SecureRecordBase.TypedAliasedName>(string.Format(StringTableLoader.GetString(184704), typeId), name => CreateUdfReference(name, typeId)), "value", alias, ordinal, SqlDbType.VarChar, true, 750);
            if (field is DateTimeSchema)
                return new SecureRecordBase.DataColumn(GetOrCreateField<SecureRecordBase.TypedAliasedName>(string.Format(StringTableLoader.GetString(184717), typeId), name => CreateUdfReference(name, typeId)), "date", alias, ordinal, SqlDbType.DateTime, true, -1);
            if (field is NumericSchema)
                return new SecureRecordBase.DataColumn(GetOrCreateField<SecureRecordBase.TypedAliasedName>(string.Format(StringTableLoader.GetString(184714), typeId), name => CreateUdfReference(name, typeId)), "double", alias, ordinal, SqlDbType.Float, true, -1);
            if (field is StringEnumSchema)
            {
                // NAME may resolve to null, which switches to the code-only expressions below.
                var codeName = ResolveColumnName("CODE");
                var nameName = ResolveColumnName("NAME");
                if (nameName == null)
                {
                    // In GroupByMode the value is first registered as a derived item and then
                    // selected by its alias. Outside it, the expression is placed inline as a
                    // tableless column.
                    if (GroupByMode)
                    {
                        var codeSelectItem = GetOrCreateField<SecureRecordBase.TypedAliasedName>(string.Format(StringTableLoader.GetString(184727), typeId), name => BuildUdfSimpleCondition(name, typeId, codeName));
                        return new SecureRecordBase.TablelessDataColumn(string.Format("[{0}] AS [ud_value{1}]", codeSelectItem.AliasOrName, "STRING_ENUM"), alias, ordinal, SqlDbType.VarChar, true, 16);
                    }
                    return new SecureRecordBase.TablelessDataColumn(string.Format("{2}.[PARTS_UDF_BUCKET.FIELD({3}, [STRING_CODE]) AS [ud_value{1}]", ClauseContext.AliasOrName, typeId, codeName, "STRING_ENUM"), alias, ordinal, null, true, -1);
                }
                if (GroupByMode)
                {
                    var nameSelectItem = GetOrCreateField<SecureRecordBase.TypedAliasedName>(string.Format(StringTableLoader.GetString(184727), typeId), name => BuildUdfCondition(name, typeId, codeName, nameName));
                    return new SecureRecordBase.TablelessDataColumn(string.Format("[{0}] AS [ud_value{1}]", nameSelectItem.AliasOrName, "STRING_ENUM"), alias, ordinal, SqlDbType.VarChar, true, 16);
                }
                return new SecureRecordBase.TablelessDataColumn(string.Format("{2}.{0} AS [ud_value{1}]", ClauseContext.AliasOrName, typeId, codeName, nameName, "STRING_ENUM"), alias, ordinal, null, true, -1);
            }
            if (field is BooleanSchema)
                return new SecureRecordBase.DataColumn(GetOrCreateField<SecureRecordBase.TypedAliasedName>(string.Format(StringTableLoader.GetString(184405), typeId), name => CreateUdfReference(name, typeId)), "long", alias, ordinal, SqlDbType.Int, true, -1);
        }

        return base.CreateField(field, alias, ordinal);
    }

    /// <summary>
    /// Translate from JSON Package value to MQL result rows
    /// </summary>
    /// <param name="parentName"></param>
    /// <param name="fieldIndex"></param>
    /// <param name="fieldAlias"></param>
    /// <param name="fieldAliasOrName"></param>
    /// <returns></returns>
    internal SecureRecordBase.TypedAliasedName BuildUdfCondition(string parentName, int fieldIndex, string fieldAlias, string fieldAliasOrName)
    {
        // The table type is "SCALE_BUCKET" in GroupByMode and "PARTS_UDF_BUCKET" otherwise. With
        // alias T, parentName u3, index 3 and fieldAlias C, the expression is
        // "[value1].[T](C.JSON, u3) AS [ud_value3]".
        return new SecureRecordBase.TypedAliasedName(GroupByMode ? "SCALE_BUCKET" : "PARTS_UDF_BUCKET", "VALUE", parentName, string.Format("[value1].[{0}]({3}.JSON, {1}) AS [ud_value{2}]", ClauseContext.AliasOrName, parentName, fieldIndex, fieldAlias, fieldAliasOrName));
    }

    /// <summary>
    /// Translate from JSON Package value to MQL result rows
    /// </summary>
    /// <param name="parentName"></param>
    /// <param name="fieldIndex"></param>
    /// <param name="fieldAliasOrName"></param>
    /// <returns></returns>
    internal SecureRecordBase.TypedAliasedName BuildUdfSimpleCondition(string parentName, int fieldIndex, string fieldAliasOrName)
    {
        // With alias T, parentName u3, index 3 and fieldAliasOrName C, the expression is
        // "[value1].T(C.JSON, u3) AS [3]".
        return new SecureRecordBase.TypedAliasedName(GroupByMode ? "SCALE_BUCKET" : "PARTS_UDF_BUCKET", "VALUE", parentName, string.Format("[value1].{0}({3}.JSON, {1}) AS [{2}]", ClauseContext.AliasOrName, parentName, fieldIndex, fieldAliasOrName));
    }

    /// <summary>
    /// Used by CreateField for string, date, numeric and boolean fields. The CODE and NAME columns
    /// are passed through RequireColumnName, and subclasses may override this method.
    /// </summary>
    internal virtual SecureRecordBase.TypedAliasedName CreateUdfReference(string parentName, int fieldIndex)
    {
        return BuildUdfCondition(parentName, fieldIndex, RequireColumnName("CODE"), RequireColumnName("NAME"));
    }
}
