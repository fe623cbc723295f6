/*
 * Defines the shape of the import package JSON, which RunImportProcess deserializes with a
 * StringEnumConverter, so enum-typed properties here may be written as names. A package holds a
 * list of phases, each with a field map, a source query, target matching rules and log fields.
 * ImportRow, further down, is the per-row record that ReadSpreadsheet builds and the history
 * receives.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using QuaneTec.Client.Object;

namespace Valraria.Import.CSVImport.JSON
{
    public class MapField
    {
        public string Field { get; set; }
        public int Column { get; set; }
        public FieldOptions Options { get; set; }
    }
    public class FieldOptions
    {
        public ImportUpdateAction UpdateAction { get; set; }
        public ImportCasing Casing { get; set; }
    }
    public class ImportPackage
    {
        public List<Phase> Phases { get; set; }
        public FavoriteListOption FavoriteList { get; set; }
    }
    public class Phase
    {
        public string Name { get; set; }
        public PhaseEntityType EntityType { get; set; }
        public List<MapField> Map { get; set; }
        public ImportSource Source { get; set; }
        public ImportTarget Target { get; set; }
        public List<string> LogFields { get; set; }
    }
    public class FavoriteListOption
    {
        public int AddressBookFavoriteListId { get; set; }
        public int OpportunityFavoriteListId { get; set; }
        public int CaseFavoriteListId { get; set; }

        public string FavListOption { get; set; }
    }
    public class ImportSource
    {
        public ImportSourceRow Row { get; set; }
    }
    public class ImportSourceRow
    {
        /// <summary>
        /// Typed as object, so Json.NET keeps the query as a JObject, which
        /// QueryParameter.ParameterizeQuery casts it to.
        /// </summary>
        public object Query { get; set; }
    }
    public class ImportTarget
    {
        public List<ImportMatchingRule> MatchingRules { get; set; }
    }
    public class ImportMatchingRule
    {
        public string Name { get; set; }
        public object Query { get; set; }
        public MatchingAction Action { get; set; }
    }
    /// <summary>
    /// The JSON keys "0", "1" and "N" are not valid C# identifiers, so JsonProperty binds them to
    /// Match0, Match1 and MatchN.
    /// </summary>
    public class MatchingAction
    {
        [JsonProperty("0")]
        public ImportMatchingAction Match0 { get; set; }
        [JsonProperty("1")]
        public ImportMatchingAction Match1 { get; set; }
        [JsonProperty("N")]
        public ImportMatchingAction MatchN { get; set; }
        public ImportAddressAction AddressOption { get; set; }
    }
    // JSON_END
}

namespace Valraria.Import.CSVImport
{
    /// <summary>
    /// One spreadsheet row. Columns holds the cell values, strings trimmed and padded with null to
    /// the sheet width; RowNumber holds the 1-based sheet row; headerRow points to the shared
    /// header whose Columns give the column names. The flags and logMessages record the outcome. A
    /// failure outside row processing is logged as a row with no columns and bFailed set.
    /// </summary>
    public class ImportRow
    {
        public List<object> Columns
        {
            get; set;
        }
        public ImportRow headerRow
        {
            get; set;
        }
        public int RowNumber
        {
            get; set;
        }
        public string AssociatedKeyCompanyIndividual
        {
            get; set;
        }
        public string AssociatedKeyLead
        {
            get; set;
        }
        public string AssociatedKeyContact
        {
            get; set;
        }
        public string AssociatedKeyOpportunity
        {
            get; set;
        }
        public string AssociatedKeyCase
        {
            get; set;
        }
        public bool bProcessed
        {
            get; set;
        }
        public bool bSkipped
        {
            get; set;
        }
        public bool bFailed
        {
            get; set;
        }
        public List<string> logMessages
        {
            get; set;
        }
    }
}
