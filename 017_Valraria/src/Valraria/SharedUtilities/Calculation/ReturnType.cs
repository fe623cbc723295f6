namespace Valraria.SharedUtilities.Calculation
{
    /// <summary>
    /// Result type a formula expression evaluates to; TYPE_UNKNOWN covers cases where the type
    /// cannot be determined.
    /// </summary>
    public enum ReturnType
    {
        TYPE_DATE,
        TYPE_STRING,
        TYPE_NUMERIC,
        TYPE_BOOLEAN,
        TYPE_UNKNOWN,

        // The same types under the names the data layer (015) uses.
        DATE = TYPE_DATE, STRING = TYPE_STRING, NUMERIC = TYPE_NUMERIC, BOOLEAN = TYPE_BOOLEAN, UNKNOWN = TYPE_UNKNOWN
    };
}
