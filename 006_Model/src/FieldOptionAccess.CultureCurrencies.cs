/*
 * Builds one currency object per distinct ISO currency symbol among the runtime's specific
 * cultures, ordered by that code, with the region's English currency name as its description.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Valraria.Model;
using Valraria.Model.Access;

internal partial class FieldOptionAccess :
    IFieldOptionAccess
{
    private IEnumerable<CurrencyISOCode> ReadCultureCurrencyISOCodes(CurrencyISOCodeSchema schema, FieldOption option, bool defaultMode) {
        // Grouping by symbol keeps only the first region for each currency, so a shared currency
        // such as EUR is returned once.
        var regbins =
            CultureInfo.GetCultures(CultureTypes.SpecificCultures)
            .Select(c=>new RegionInfo(c.Name))
            .GroupBy(c=>c.ISOCurrencySymbol)
            .OrderBy(c=>c.Key)
            .Select(c=>c.First())
            .Select(c => {
                var ci = schema.CreateObject<CurrencyISOCode>();
                ci.Property<StringValue>(CurrencyISOCodeSchema.NameProperty).Value = c.ISOCurrencySymbol;
                ci.Property<StringValue>(CurrencyISOCodeSchema.DescriptionProperty).Value = c.CurrencyEnglishName;
                return ci;
            });
        // Nothing is queried until the caller enumerates, and each new enumeration creates fresh
        // objects.
        foreach (var item in regbins) {
            yield return item;
        }
    }
}
