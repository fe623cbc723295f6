namespace RenvaZa.Utilities
{
    /// <summary>A user-defined field's kind as UdfDefinition.DataType gives it (bits 8 to 12 of its style).</summary>
    public static class UdfDef
    {
        public enum FieldDataType
        {
            Bool = 0,       // a table field; its style tells a yes/no field from a list (UdfDefinition.YesNoStyle)
            Date = 1,
            Numeric = 2,
            HourMinute = 6,
            Formula = 7,    // no stored kind: a formula is flagged by UdfDefinition.FormulaStyle
        }
    }
}

namespace RenvaZa
{
    /// <summary>The same kinds, as numbers compared with UdfDefinition.DataType.</summary>
    public static class UdfDataType
    {
        public const int Alphanumeric = (int)Utilities.UdfDef.FieldDataType.Bool;
        public const int DateTime = (int)Utilities.UdfDef.FieldDataType.Date;
        public const int Numeric = (int)Utilities.UdfDef.FieldDataType.Numeric;
    }
}
