namespace Valraria.Import.CSVImport
{
    /// <summary>
    /// Result codes of the data service calls; a result with code SC_OK succeeded.
    /// </summary>
    internal static class StatusCode
    {
        public const int SC_OK = 0;
    }
}
