using System;
using System.Collections.Generic;
using Valraria.Model;

/// <summary>
/// The small state objects whose methods SqlClauseBuilder hands out as delegates: column matchers
/// for the field look-ups, the counter of JoinWithSeparator, and the key and parameter builders of
/// the UID and hybrid-key clauses.
/// </summary>
internal abstract partial class SqlClauseBuilder
{
    /// <summary>A column matches a qualified name by its name or its alias, ignoring case.</summary>
    static bool ColumnIs(DataColumn c, string expected)
    {
        return c != null && expected != null
            && (string.Equals(c.Name, expected, StringComparison.OrdinalIgnoreCase)
                || string.Equals(c.AliasOrName, expected, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>The name of the column that a sales process or stage column scheme stands for.</summary>
    public string FieldName(ColumnScheme scheme)
    {
        return FindOrAddField(scheme.Key).Name;
    }

    /// <summary>The SQL of each item of a mutable-key clause, in order.</summary>
    internal IEnumerable<string> EnumerateMutableItems(IEnumerable<IMutable> items, bool orRelated)
    {
        foreach (var item in items)
            yield return WriteMutableItem(item, orRelated);
    }

    internal sealed class CodeMatchState
    {
        public string ExpectedAlias;
        public bool MatchesAlias(DataColumn c) { return ColumnIs(c, ExpectedAlias); }
    }

    internal sealed class ColumnNameMatcher
    {
        public string ExpectedName;
        public bool MatchesName(DataColumn c)
        {
            return c != null && (string.Equals(c.DbName, ExpectedName, StringComparison.OrdinalIgnoreCase) || ColumnIs(c, ExpectedName));
        }
    }

    internal sealed class AliasFilterState
    {
        public string ExpectedAliasValue;
        public bool MatchesAliasValue(DataColumn c)
        {
            return c != null && (ColumnIs(c, ExpectedAliasValue)
                || (c.Table != null && c.Alias != null && string.Equals(c.Table.AliasOrName + "." + c.Alias, ExpectedAliasValue, StringComparison.OrdinalIgnoreCase)));
        }
    }

    internal sealed class AliasTextMatcher
    {
        public string ExpectedAliasText;
        public bool MatchesAliasText(DataColumn c) { return ColumnIs(c, ExpectedAliasText); }
    }

    internal sealed class ColumnTextMatcher
    {
        public string ExpectedColumnText;
        public bool MatchesColumnText(DataColumn c) { return ColumnIs(c, ExpectedColumnText); }
    }

    internal sealed class ColumnKeyMatcher
    {
        public string ExpectedColumnKey;
        public bool MatchesColumnKey(DataColumn c) { return ColumnIs(c, ExpectedColumnKey); }
    }

    internal sealed class ExpressionFilterState
    {
        public string Fragment;
        public bool ContainsFragment(string expression)
        {
            return expression != null && Fragment != null && expression.IndexOf(Fragment, StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }

    /// <summary>Counts the non-empty parts as string.Join enumerates them.</summary>
    internal sealed class JoinSeparatorState
    {
        public int Count;
        public bool TryCountNonEmpty(string part)
        {
            if (string.IsNullOrEmpty(part))
                return false;
            Count++;
            return true;
        }
    }

    /// <summary>Each hybrid key becomes a parameter holding its record id, typed from the record column.</summary>
    internal sealed class HybridKeyParameterBuilder
    {
        public SqlClauseBuilder Owner;
        public DataColumn Column5;
        public string BuildRecordIdParameter(MxHybridEntityKey key)
        {
            return Owner.AddFieldParameter(Column5, key.RecordId);
        }
    }

    /// <summary>Rebuilds a UID key as the entity key text "prefix + uid + suffix".</summary>
    internal sealed class UidEntityKeyBuilder
    {
        public SqlClauseBuilder owner;
        public string keyPrefix;
        public string keySuffix;
        public MxEntityKey BuildEntityKey(UidKey key)
        {
            if (key == null || string.IsNullOrEmpty(key.Uid))
                return new MxEntityKey();
            return new MxEntityKey(keyPrefix + key.Uid + keySuffix);
        }
    }
}
