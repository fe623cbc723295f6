namespace Valraria.Model
{
    /// <summary>
    /// Names one column of the sales process and sales stage tables, by the string-table key that
    /// the SQL mappers (SalesProcessMapper, SalesStageMapper) resolve; the workflow data provider
    /// asks a mapper for the column's name through SqlClauseBuilder.FieldName.
    /// </summary>
    internal abstract class ColumnScheme
    {
        protected ColumnScheme(int key) { Key = StringTable.GetString(key); }

        /// <summary>The name the mapper resolves to the column.</summary>
        public string Key { get; }
    }

    public partial class SalesProcessSchema
    {
        // The columns as SalesProcessMapper.OnBeforeBuild requires them: original id and number of
        // the template; the default flag is taken to be the type column (a guess: see the report).
        internal class OriginalProcessIdScheme : ColumnScheme { public OriginalProcessIdScheme() : base(96815) { } }
        internal class OriginalProcessNumberScheme : ColumnScheme { public OriginalProcessNumberScheme() : base(96827) { } }
        internal class DefaultScheme : ColumnScheme { public DefaultScheme() : base(29200) { } }
    }

    public partial class SalesStageSchema
    {
        // The columns in the order SalesStageMapper.OnBeforeBuild requires them and
        // ProcessStageAccess3.ProcessStageRecord holds them.
        internal class StageIdScheme : ColumnScheme { public StageIdScheme() : base(61442) { } }
        internal class StageNumberScheme : ColumnScheme { public StageNumberScheme() : base(61451) { } }
        internal class OriginalProcessIdScheme : ColumnScheme { public OriginalProcessIdScheme() : base(96815) { } }
        internal class OriginalProcessNumberScheme : ColumnScheme { public OriginalProcessNumberScheme() : base(96827) { } }
        internal class ProcessIdScheme : ColumnScheme { public ProcessIdScheme() : base(61675) { } }
        internal class ProcessNumberScheme : ColumnScheme { public ProcessNumberScheme() : base(61694) { } }
    }

    public partial class SalesTeamSchema
    {
        /// <summary>The key field ("1053") and the sortable name field ("1000") of the sales team schema.</summary>
        public static class PrimaryKeyField { public const string Name = "1053"; }
        public static class LookupNameField { public const string Name = "1000"; }
    }
}
