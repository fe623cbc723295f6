/*
 * Lists the kinds of field a search can be built on.
 */
namespace Valraria.Wireless.mvc.Classes.SearchField
{
    public enum SearchFieldType
    {
        Alphanumeric,
        Numeric,
        Table,
        Boolean,
        Date,
        AbEntry
    }
}
