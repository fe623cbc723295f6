/*
 * Enums for import mapping: entity type, update action, casing, matching action and address
 * action.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Valraria.Import.CSVImport.JSON
{
    public enum PhaseEntityType
    {
        /// <summary>
        /// As the first member, none is the default value, zero.
        /// </summary>
        none,
        lead,
        company,
        individual,
        contact,
        address,
        opportunity,
        /// <summary>
        /// The @ prefix escapes the C# keyword, so the member is named case.
        /// </summary>
        @case
    }

    public enum ImportUpdateAction
    {
        Replace,
        ReplaceIfEmpty,
        Append,
        None
    }

    public enum ImportCasing
    {
        None,
        TitleCase,
        SentenceCase,
        Upper,
        Lower,
        /// <summary>
        /// The Sep members share this enum with the casing modes.
        /// </summary>
        SepComma,
        SepSemicolon,
        SepVertical,
        SepColon
    }

    public enum ImportMatchingAction
    {
        Skip,
        Done,
        Insert,
        Update
    }

    public enum ImportAddressAction
    {
        Alternate,
        MakeCurrent
    }
}
