/*
 * Parses free text into search terms. The clause stores the phrase under the fixed operator
 * "numberhints", and GetTerms passes it to Parse. Parse splits the phrase on unquoted whitespace
 * and handles quotes, backslash escapes, a leading '-' for negation and "hint:" prefixes, then
 * StoreTerm groups the words into Term objects. A predicate decides which text before a colon
 * counts as a hint. Parse2nd and the two ParseOp overloads are separate helpers that split tokens
 * and read comparison operators. Equality and hashing ignore the case of the phrase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Newtonsoft.Json.Linq;



namespace Valraria.Model.Query {
  public class PhraseClause : FieldlessClause<string> {

    /// <summary>
    /// A null phrase and an empty phrase both count as no value. Equals, GetHashCode, ToString and
    /// GetTerms all branch on this.
    /// </summary>
    public bool HasValue {
      get { return !string.IsNullOrEmpty(Value); }
    }


    // constructor stuff
    public PhraseClause(string phrase) : base("numberhints", phrase) { }

    /// <summary>
    /// Returns null, not an empty list, when there is no phrase, so callers must check for null.
    /// Otherwise it calls Parse with the given hint predicate.
    /// </summary>
    public IEnumerable<Term> GetTerms(Func<string, bool> IsValidHint) {
      if (HasValue) {
        return Parse(Value, IsValidHint);
      } else {
        return null;
      }
    }

    public IEnumerable<Term> GetTerms() {
      return GetTerms(c => true);
    }


    /// <summary>
    /// In this variant every unquoted colon ends a hint, whatever text comes before it. Each
    /// whitespace-separated token becomes its own Term through the five-argument StoreTerm. For
    /// example, "name:foo bar" gives two terms: one with hint "name" and word "foo", and one
    /// unhinted term with word "bar".
    /// </summary>
    public static List<Term> Parse_V1(string phrase) {
      List<Term> terms = new List<Term>();
      phrase = phrase.Trim();
      if (phrase.Length == 0) {
        return terms;
      }

      bool q = false;  // in quotes?
      bool esc = false;  // escape char encountered?
      bool not = false;  // not operator?
      string hint = null;  // hint word
      StringBuilder sb = new StringBuilder(phrase.Length);
      bool wasQuoted = false;

      for (int i = 0; i < phrase.Length; i++) {
        char c = phrase[i];
        if (esc) {
          sb.Append(c);
          esc = false;
          continue;
        }

        switch (c) {
          case '-':
            if (sb.Length == 0 && !q) {
              not = true;
              break;
            }
            sb.Append(c);
            break;

          case '\\':
            esc = true;
            break;

          case '"':
            q = !q;
            wasQuoted = true;
            break;

          case ':':
            if (q) {
              sb.Append(c);
            } else {
              // Even an empty buffer becomes the hint here, so ":foo" gives a term with hint ""
              // and word "foo".
              hint = sb.ToString();
              sb.Clear();
              wasQuoted = false;
            }
            break;

          default:
            if (char.IsWhiteSpace(c) && !q) {
              StoreTerm(ref terms, not, hint, sb.ToString(), wasQuoted);
              not = false;
              hint = null;
              sb.Clear();
              wasQuoted = false;
              break;
            }
            sb.Append(c);
            break;
        }
      }
      StoreTerm(ref terms, not, hint, sb.ToString(), wasQuoted);

      return terms;
    }

    /// <summary>
    /// Reads each character once, left to right. Between characters it carries the quote flag, a
    /// pending escape, a pending negation, the current hint and the word buffer. It also carries
    /// cterm, the term that later unhinted words are added to.
    /// </summary>
    public static List<Term> Parse(string phrase, Func<string, bool> IsValidHint) {
      List<Term> terms = new List<Term>();
      phrase = phrase.Trim();
      if (phrase.Length == 0) {
        return terms;
      }

      bool q = false;  // in quotes?
      bool esc = false;  // escape char encountered?
      bool not = false;  // not operator?
      string hint = null;  // hint word
      StringBuilder sb = new StringBuilder(phrase.Length);
      bool wasQuoted = false;  // term will be quoted
      Term cterm = null;

      for (int i = 0; i < phrase.Length; i++) {
        char c = phrase[i];
        // An escaped character is kept as text, so \" and \: go into the word instead of toggling
        // quotes or ending a hint.
        if (esc) {
          sb.Append(c);
          esc = false;
          continue;
        }

        switch (c) {
          case '-':
            if (sb.Length == 0 && !q) {
              // Here a '-' right after a hint is dropped without negating anything, so "name:-x"
              // gives hint "name" and word "x".
              if (hint != null) {  // a '-' should not follow a hint
                break;
              }

              not = true;
              break;
            }
            sb.Append(c);
            break;

          case '\\':
            esc = true;
            break;

          case '"':
            // Quote characters are never stored. They only change how whitespace and colons are
            // handled, and they mark the word as quoted.
            q = !q;
            wasQuoted = true;
            break;

          case ':':
            if (!q) {  // colons in quoted section are always terms
              string hintpart = sb.ToString();
              // A colon at the start of a word is kept as text, so " : " becomes the word ":",
              // which StoreTerm later discards.
              if (string.IsNullOrEmpty(hintpart)) {  // hint part cannot be empty
                sb.Append(c);
                break;
              }

              if (IsValidHint(hintpart)) {  // have a valid hint
                hint = hintpart;
                sb.Clear();
                wasQuoted = false;
              } else {  // isn't a hint, store as term
                sb.Append(c);
              }
            } else {
              sb.Append(c);
            }
            break;

          default:
            if (char.IsWhiteSpace(c) && !q) {
              // StoreTerm returns the term that later unhinted words should join, and it is kept
              // in cterm. So "a b c" becomes one term with three words, while a valid hint starts
              // a new term.
              cterm = StoreTerm(ref terms, cterm, not, hint, sb.ToString(), wasQuoted);
              not = false;
              hint = null;
              sb.Clear();
              wasQuoted = false;
              break;
            }
            sb.Append(c);
            break;
        }
      }
      // "wasQuoted || q" marks the last word as quoted even when its closing quote is missing.
      cterm = StoreTerm(ref terms, cterm, not, hint, sb.ToString(), wasQuoted || q);

      return terms;
    }

    /// <summary>
    /// Accepts any non-empty text before an unquoted colon as a hint.
    /// </summary>
    public static List<Term> Parse(string phrase) {
      return Parse(phrase, c => true);
    }

    /// <summary>
    /// Splits on whitespace (a null separator array means whitespace) and drops tokens made only of
    /// the listed marks. Other tokens are kept without trimming, so "a &amp; (b)" gives "a" and
    /// "(b)".
    /// </summary>
    public static List<string> Parse2nd(string phrase) {
      var marks = new char[] { '~', '!', '(', ')', '{', '}', '&', '|' , ',', '*' };
      var terms = new List<string>(phrase.Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
      terms.RemoveAll(c => c.Trim(marks).Length == 0);
      return terms;
    }

    /// <summary>
    /// Checks the operators in a fixed order: "==", then "&lt;&gt;", then "&gt;=", then "&gt;".
    /// Because of this order, "&gt;=5" is read as "&gt;=" with "5" rather than "&gt;" with "=5".
    /// "==" is reported as "=", and text before the operator is thrown away. Returns false when no
    /// operator is found or nothing follows it, though op may already be set.
    /// </summary>
    public static bool ParseOp(string p, out string op, out string v) {
      int xx;

      op = null;
      v = null;

      if (!((xx = p.IndexOf("==")) < 0)) {
        op = "=";
        v = p.Substring(xx + 2);
      } else if (!((xx = p.IndexOf("<>")) < 0)) {
        op = "<>";
        // Skips both operator characters: "x<>5" gives "<>" and "5".
        v = p.Substring(xx + 2);
      } else if (!((xx = p.IndexOf(">=")) < 0)) {
        op = ">=";
        v = p.Substring(xx + 2);
      } else if (!((xx = p.IndexOf(">")) < 0)) {
        op = ">";
        v = p.Substring(xx + 1);
      } else {
        return false;
      }

      if (v.Length == 0) {
        return false;
      }

      return true;
    }

    public static bool ParseOp(string p, out string op, out string lb, out string ub) {
      int xx;

      op = null;
      lb = ub = null;

      // Range form "lb>=<ub": "1>=<9" gives op "=", lb "1", ub "9".
      if (!((xx = p.IndexOf(">=<")) < 0)) {
        op = "=";
        lb = p.Substring(0, xx);
        ub = p.Substring(xx + 3);
      } else {
        return false;
      }

      // Both bounds must be non-empty, so ">=<9" fails. The out values still keep whatever was
      // taken from the text.
      if (lb.Length == 0 || ub.Length == 0) {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Used by Parse_V1. A non-empty word always makes a new term. A hint alone makes a term whose
    /// single word has a null value. If neither is present it adds nothing and returns null.
    /// </summary>
    protected static Term StoreTerm(ref List<Term> terms, bool not, string hint, string word, bool quoted) {
      if (!string.IsNullOrEmpty(word)) {
        Term term;
        if (hint != null) {
          term = new Term(not, hint, word, quoted);
        } else {
          term = new Term(not, word, quoted);
        }
        terms.Add(term);
        return term;

      } else if (hint != null) {
        Term term = new Term(not, hint, null, quoted);
        terms.Add(term);
        return term;
      }

      return null;
    }

    /// <summary>
    /// Used by Parse; it returns the term that the next unhinted words should join. A hint always
    /// starts a new term, holding the word if there is one. So "name: foo" gives a hint-only term
    /// that "foo" then joins, with the same result as "name:foo".
    /// </summary>
    protected static Term StoreTerm(ref List<Term> terms, Term cterm, bool not, string hint, string word, bool quoted) {
      if (!string.IsNullOrEmpty(hint)) {
        Term term = new Term(hint);
        if (!string.IsNullOrEmpty(word)) {
          term.AddWord(not, word, quoted);
        }
        terms.Add(term);
        return term;
      } else if (!string.IsNullOrEmpty(word)) {  // (hint == null) && (word != null)
        Term term;
        if (word == ":") {
          // A lone ":" word is dropped and null is returned, so the next word starts a new term
          // instead of joining the current one.
          return null;
        }
        if (cterm != null) {
          term = cterm;
          // Words that join a hinted term lose their '-' negation. Words that join an unhinted
          // term keep it.
          if (term.HasHint) {
            term.AddWord(false, word, quoted);
          } else {
            term.AddWord(not, word, quoted);
          }
          return term;
        }

        term = new Term();
        term.AddWord(not, word, quoted);
        terms.Add(term);
        return term;

      } else {  // (hint == null) && (word == null)
        // No word and no hint, as with repeated spaces: nothing is added and the current term
        // carries on.
        return cterm;
      }
    }

    /// <summary>
    /// Two clauses that both have phrases are compared without regard to case. Two clauses with
    /// empty or null phrases are equal, and a clause with a phrase never equals one without.
    /// </summary>
    public override bool Equals(object obj) {
      var phr = obj as PhraseClause;
      if (phr == null) {
        return false;
      } else if (HasValue && phr.HasValue) {
        return ModelHelpers.CaselessSysEqual(Value, phr.Value);
      } else if (!HasValue && !phr.HasValue) {
        return true;
      }
      return false;
    }

    public override int GetHashCode() {
      if (!HasValue) return 0;
      // Lowercases with ModelHelpers.ToSysLower so phrases that differ only in case get the same
      // hash, matching the caseless Equals.
      return ModelHelpers.ToSysLower(Value).GetHashCode();
    }


    public override string ToString() {
      if (HasValue) {
        return string.Format("NumberHints('{0}')", Value);
      } else {
        return "NumberHints()";
      }

    }


    /// <summary>
    /// One word of a term: its text, whether a leading '-' negated it, and whether it came from a
    /// quoted section.
    /// </summary>
    public class Word {
      public string Value { get; set; }
      public bool Not { get; set; }
      public bool Quoted { get; set; }

      public Word(string s) {
        Not = false;
        Value = s;
        Quoted = false;
      }

      public Word(bool not, string s) {
        Not = not;
        Value = s;
        Quoted = false;
      }

      public Word(string s, bool quoted) {
        Not = false;
        Value = s;
        Quoted = quoted;
      }

      public Word(bool not, string s, bool quoted) {
        Not = not;
        Value = s;
        Quoted = quoted;
      }

      public void ChangeValue(string s) {
        Value = s;
      }

      public override string ToString() {
        return Value;
      }

    }

    /// <summary>
    /// A group of words, optionally under a hint. Hint is null for unhinted terms, and an empty
    /// string still counts as a hint.
    /// </summary>
    public class Term {
      public List<Word> Words { get; protected set; }
      public string Hint { get; protected set; }
      public bool HasHint {
        get { return Hint != null; }
      }

      // constructor stuff
      public Term() {
        Hint = null;
        Words = new List<Word>(8);
      }
      public Term(string hint) {
        Hint = hint;
        Words = new List<Word>(8);
      }

      public Term(bool not, string word, bool quoted) {
        Hint = null;
        Words = new List<Word>(8);
        Words.Add(new Word(not, word, quoted));
      }

      public Term(bool not, string hint, string word, bool quoted) {
        Hint = hint;
        Words = new List<Word>(8);
        Words.Add(new Word(not, word, quoted));
      }


      public void AddWord(bool not, string s, bool quoted) {
        Words.Add(new Word(not, s, quoted));
      }

      /// <summary>
      /// Turns a hinted term into an unhinted one by putting "hint:" in front of the first word.
      /// The result is quoted if that word was quoted or the hint contains whitespace. Later words
      /// are the same objects, not copies. A term with no words becomes the single word "hint:".
      /// Hint must be non-null, because Hint.Any throws on null.
      /// </summary>
      public Term ConvertHint() {
        Term term = new Term();
        int x = 0;
        bool hintHasSpace = Hint.Any(c => char.IsWhiteSpace(c));
        foreach (Word w in Words) {
          if (x == 0) {
            term.AddWord(w.Not, Hint + ':' + w.Value, w.Quoted || hintHasSpace);
          } else {
            term.Words.Add(w);
          }
          ++x;
        }
        if (x == 0) {
          term.AddWord(false, Hint + ':', hintHasSpace);
        }
        return term;
      }

      /// <summary>
      /// Prints a form such as "(a b):name" that shows neither negation nor quotes.
      /// </summary>
      public override string ToString() {
        if (HasHint) {
          return string.Format("({0}):{1}", string.Join(" ", Words), Hint);
        } else {
          return string.Format("({0})", string.Join(" ", Words));
        }
      }

      /// <summary>
      /// Rebuilds phrase text from the words, separated by spaces, with '-' before negated words
      /// and quotes around quoted ones. For example, a negated quoted word x prints as -"x".
      /// </summary>
      public string WordsToString() {
        StringBuilder sb = new StringBuilder();
        foreach (var w in Words) {
          if (sb.Length > 0) {
            sb.Append(' ');
          }

          if (w.Not) {
            sb.Append('-');
          }
          if (w.Quoted) {
            sb.Append('"');
            sb.Append(w.Value);
            sb.Append('"');
          } else {
            sb.Append(w.Value);
          }
        }
        return sb.ToString();
      }

    }


  }

}
