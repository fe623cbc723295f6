/*
 * Turns the terms of a parsed phrase clause into SQL conditions for a shared clause builder. Each
 * term is routed either to a handler delegate registered under its hint string or to the
 * subclass's AppendSqlWhere. Handlers are registered through the lazily created Handlers map.
 * ContainsValue consults per-table name sets read once through the session's connection and cached
 * for the life of the instance. Static helpers rewrite raw term text into search, LIKE or
 * normalized forms, and they classify words by digit count or separator positions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Valraria.Model;
using Valraria.Model.Query;

internal abstract class PhraseClauseHandler
{
    /// <summary>
    /// Maps a table name to the set of names read for it, so each table is queried at most once per
    /// instance; it is created on first use by ContainsValue.
    /// </summary>
    protected Dictionary<string, HashSet<string>> ValueSetCache;
    protected SqlClauseBuilder Session;
    /// <summary>
    /// Created on demand by the Handlers getter with ModelHelpers.SysString.Comparer, so hint
    /// matching follows that comparer; it stays null until Handlers is first read.
    /// </summary>
    protected Dictionary<string, TermHandler> HandlerMap;

    public PhraseClauseHandler(SqlClauseBuilder qc)
    {
        this.Session = qc;
        // The constructor starts the error state at Ok.
        this.LastErrorCode = ErrorCode.Ok;
    }

    public abstract string GetHandlerKey();

    /// <summary>
    /// Receives every term that no registered hint handler claimed, either as given or, for hinted
    /// terms, after ConvertHint.
    /// </summary>
    protected abstract void AppendSqlWhere(PhraseClause.Term pct);

    public ErrorCode LastErrorCode { get; protected set; }

    public delegate void TermHandler(PhraseClause.Term pct);

    public Dictionary<string, TermHandler> Handlers { get { if (HandlerMap == null) { HandlerMap = new Dictionary<string, TermHandler>(ModelHelpers.SysString.Comparer); } return HandlerMap; } }



    public bool ProcessClause(PhraseClause pc)
    {
        // Only terms for which the predicate finds a registered handler are dispatched; the lookup
        // reads Handlers, so it creates an empty map if none exists yet.
        return ProcessTerms(pc, pc.GetTerms((t) => { return LookupHandler(t) != null; }));
    }
    public bool ProcessTerms(PhraseClause pc, IEnumerable<PhraseClause.Term> listPct)
    {
        foreach (PhraseClause.Term pct in listPct)
        {
            DispatchTerm(pct);
        }
        return true;
    }
    /// <summary>
    /// A hinted term goes to its registered handler when one exists, and otherwise to
    /// AppendSqlWhere as the ConvertHint result; an unhinted term goes to AppendSqlWhere unchanged.
    /// </summary>
    internal virtual void DispatchTerm(PhraseClause.Term pct)
    {
        if (pct.HasHint)
        {
            var i = FindTermHandler(pct);
            if (i != null)
            {
                i(pct);
                return;
            }
            AppendSqlWhere(pct.ConvertHint());
            return;
        }
        AppendSqlWhere(pct);
    }
    protected TermHandler FindTermHandler(PhraseClause.Term pct)
    {
        // Checking the field instead of the Handlers property avoids allocating an empty map just
        // to learn that no handler exists.
        if (HandlerMap == null)
            return null;
        return LookupHandler(pct.Hint);
    }

    protected virtual TermHandler LookupHandler(string strHint)
    {
        // Null or empty hints never match a handler.
        if (string.IsNullOrEmpty(strHint))
            return null;

        if (Handlers.TryGetValue(strHint, out TermHandler ret))
        {
            return ret;
        }
        return null;
    }

    #region HintHandlers
    public bool ContainsValue(string table, string idField)
    {
        HashSet<string> idList;
        if (ValueSetCache == null)
        {
            ValueSetCache = new Dictionary<string, HashSet<string>>();
        }

        // On a cache miss the names come from the session command's connection and are stored
        // under the table name, so later calls for the same table reuse that set.
        if (ValueSetCache.TryGetValue(table, out idList) == false)
        {
            idList = AccessBase.GetAllowedNames(Session.Command.Connection, table);
            ValueSetCache.Add(table, idList);
        }

        return idList.Contains(idField);
    }
    #endregion
    #region ConvertHint


    public static string FormatSearchTerm(string hStr)
    {
        string ret = hStr.Replace(StringTableLoader.GetString(14098), string.Empty).Replace(StringTableLoader.GetString(29405), string.Empty);
        // Returns null when nothing remains after the two removals that is a letter or digit, so a
        // term made only of punctuation yields no search text.
        if (ret.Any((c) => { return char.IsLetterOrDigit(c); }) == false)
            return null;

        bool shlugar = false;
        bool isto = false;

        // Either of two trailing characters is dropped and marks the first form; a third ending
        // also has any run of '*' trimmed before it and selects the second form.
        if (ret.EndsWith(StringTableLoader.GetString(61837)) || ret.EndsWith(StringTableLoader.GetString(34760)))
        {
            ret = ret.Remove(ret.Length - 1, 1);
            shlugar = true;
        }
        else if (ret.EndsWith(StringTableLoader.GetString(196410)))
        {
            ret = ret.Remove(ret.Length - 1, 1).TrimEnd('*');
            isto = true;
        }

        // Any remaining character that is not a letter or digit, such as a space, selects the
        // symbol-aware template; a plain alphanumeric term without a marked ending is returned as
        // is.
        bool hasSymbol = ret.Any((c) => { return !char.IsLetterOrDigit(c); });
        if (shlugar)
        {
            return string.Format(StringTableLoader.GetString(196292), ret);
        }
        if (isto)
        {
            if (hasSymbol)
                return string.Format(StringTableLoader.GetString(196291), ret);
            return string.Format(StringTableLoader.GetString(196327), ret);
        }

        if (hasSymbol)
            return string.Format(StringTableLoader.GetString(61846), ret);
        return ret;
    }
    public static string FormatQuotedTerm(string hStr)
    {
        string ret = hStr.Replace(StringTableLoader.GetString(14098), string.Empty).Replace(StringTableLoader.GetString(29405), string.Empty);
        return string.Format(StringTableLoader.GetString(61846), ret);
    }
    public static string ToLikePattern(string hStr)
    {
        // Each '*' becomes the SQL wildcard '%', so "ab*" gives "ab%"; text without any '%' after
        // the swap gets a table suffix appended.
        string ret = hStr.Replace('*', '%');
        if (ret.Contains('%') == false)
        {
            ret = ret + StringTableLoader.GetString(34760);
        }
        return ret;
    }
    public static string PassThrough(string hStr)
    {
        return hStr;
    }
    public static string ToPrefixPattern(string hStr)
    {
        return PhoneFieldMapper.EscapeLikePattern(hStr, true) + StringTableLoader.GetString(34760);
    }
    public static string ToSuffixPattern(string hStr)
    {
        return PhoneFieldMapper.EscapePhoneNumber(hStr) + StringTableLoader.GetString(34760);
    }

    public static string NormalizeSearchText(string hStr)
    {
        // The result opens and closes with the same table string, so empty input yields just the
        // two delimiters.
        var retStr = StringTableLoader.GetString(14098);

        for (int i = 0; i < hStr.Length; ++i)
        {
            char theChar = hStr[i];
            // Digits, '%' and '*' are kept as they are; whitespace, the listed separators and any
            // character matched by no set all become the same table string.
            if (Char.IsDigit(theChar))
            {
                retStr = retStr + theChar.ToString();
                continue;
            }
            if (Char.IsWhiteSpace(theChar) || StringTableLoader.GetString(196345).Contains(theChar))
            {
                retStr = retStr + StringTableLoader.GetString(29854);
                continue;
            }

            if (theChar == '%' || theChar == '*')
            {
                retStr = retStr + theChar.ToString();
                continue;
            }
            // Each set in this chain maps its member characters to one replacement string; the
            // first set containing the character wins.
            if (StringTableLoader.GetString(136834).Contains(theChar))
            {
                retStr = retStr + StringTableLoader.GetString(46834);
                continue;
            }
            if (StringTableLoader.GetString(136841).Contains(theChar))
            {
                retStr = retStr + StringTableLoader.GetString(46844);
                continue;
            }
            if (StringTableLoader.GetString(136848).Contains(theChar))
            {
                retStr = retStr + StringTableLoader.GetString(136863);
                continue;
            }
            if (StringTableLoader.GetString(136857).Contains(theChar))
            {
                retStr = retStr + StringTableLoader.GetString(136864);
                continue;
            }
            if (StringTableLoader.GetString(136866).Contains(theChar))
            {
                retStr = retStr + StringTableLoader.GetString(136873);
                continue;
            }

            if (StringTableLoader.GetString(136875).Contains(theChar))
            {
                retStr = retStr + StringTableLoader.GetString(136892);
                continue;
            }
            if (StringTableLoader.GetString(136894).Contains(theChar))
            {
                retStr = retStr + StringTableLoader.GetString(136773);
                continue;
            }
            if (StringTableLoader.GetString(136775).Contains(theChar))
            {
                retStr = retStr + StringTableLoader.GetString(136776);
                continue;
            }

            retStr = retStr + StringTableLoader.GetString(29854);
        }
        retStr = retStr + StringTableLoader.GetString(14098);
        return retStr;
    }
    public static int ClassifyDigitWord(PhraseClause.Word wordPct)
    {
        // With 6 or more digits the result is 1, with 3 to 5 it is 0, and otherwise -1; for
        // example "12-34" has 4 digits and gives 0.
        int count = 0;
        {
            string val = wordPct.Value;

            for (int i = 0; i < val.Length; ++i)
            {
                bool t = Char.IsDigit(val[i]);
                if (t == false)
                    continue;
                ++count;
            }
            if (count >= 6)
            {
                return 1;
            }
            if (count >= 3)
            {
                return 0;
            }
        }
        return -1;
    }
    public static int ClassifyHyphenation(PhraseClause.Word wordPct)
    {
        int first = wordPct.Value.IndexOf(StringTableLoader.GetString(30486));
        int second = wordPct.Value.IndexOf(StringTableLoader.GetString(29405));
        // The first marker must sit after position 0; when the second marker also occurs after it
        // the result is 1, the first alone gives 0, and a marker at the start or no marker gives
        // -1.
        if (first > 0 && second > first)
        {
            return 1;
        }
        if (first > 0)
        {
            return 0;
        }
        return -1;
    }
    #endregion
}
