/*
 * Pairs SQL type names for variable and fixed length character columns with matching SqlDbType
 * values, visible only within this assembly.
 */
using System.Data;

namespace Valraria.Model.Access
{
    public static class SQLDBTYPE_STRING
    {
        internal const string VarCharTypeName = @"VARCHAR";
        internal const string CharTypeName = @"CHAR";
        internal const SqlDbType VarCharSqlType = SqlDbType.VarChar;
        internal const SqlDbType CharSqlType = SqlDbType.Char;
    }
}
