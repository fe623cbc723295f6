/*
 * Turns search conditions into text and back into calls on a derived class. The static builders
 * nest Term and Join results into one string. InitString parses that string into a tree of Node
 * objects held in m_root, and SetFiltersGeneric walks the tree through Apply, calling one Do* hook
 * for each condition and bracketing each AND or OR group with DoStartFilter and DoEndFilter.
 * InitString must run before SetFiltersGeneric, and a derived class must set maHost and
 * loginString before calling Init. Any hook left un-overridden throws, so the base class alone can
 * accept only groups.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using BridaTix;

namespace Valraria.Data
{
	/// <summary>
	/// Base of the search-string classes. The static Make* methods build a search string; a derived
	/// class reads one with InitString and hands each part to its Do* overrides through
	/// SetFiltersGeneric, which write the filters into the class's own COM object.
	/// A condition is written {OP "field" "value" ...}: values in double quotes, a quote inside a
	/// value doubled. A field given as a key (a UDF) is marked with START_UDF_KEY before its
	/// name. Conditions are joined with ANDT or ORIT, and grouped between LP and RP.
	/// </summary>
	public class MxSearchString : IDisposable
	{
		// Operator codes handed to VerifyField.
		internal const int OP_LIKE = 2;
		/// <summary>
		/// Apply also passes OP_RANGE for every operator that is neither EQ nor LIKE once any
		/// leading N is removed.
		/// </summary>
		internal const int OP_RANGE = 4;
		internal const int OP_EQ = 5;

		/// <summary>
		/// When reading, TakeWord trims these strings, so blanks around AND and OR are optional,
		/// but the match is ordinal and case-sensitive: "and" is not accepted between conditions.
		/// </summary>
		public const string LP = "(";
		public const string RP = ")";
		public const string ANDT = " AND ";
		public const string ORIT = " OR ";
		public const string m_strWildCard = "%";
		public const string KEY_DELIMINATOR = ","; // between the KEY(...) items of a search string
		/// <summary>
		/// This is the only prefix the parser looks for, and only before a condition's first value
		/// (the field).
		/// </summary>
		public const string START_UDF_KEY = "UDF:";
		public const string START_UDF_KEY_BLI1 = "BLI1:";
		public const string START_UDF_KEY_BLI2 = "BLI2:";
		public const string START_UDF_KEY_BLI3 = "BLI3:";
		public const string START_UDF_KEY_BLI4 = "BLI4:";
		public const string START_UDF_KEY_BLI5 = "BLI5:";
		public const string START_UDF_KEY_BLI6 = "BLI6:";
		public const string START_UDF_KEY_BLI7 = "BLI7:";
		public const string START_UDF2_KEY_BLI8 = "BLI8:";
		public const string START_FILTER_EQUAL_IN_UDF = "{INUDF ";
		public const string START_FILTER_NOT_EQUAL_IN_UDF = "{NINUDF ";
		public const string EQUAL_IN_UDF = " ";
		public const string END_UDF_FILTER = "}";

		// Search constants: values that stand for "no value", the current user, public, or a date range.
		public const string m_NoValueAssignedCode = "#NOVALUE#";
		/// <summary>
		/// Both aliases hold the same text as m_NoValueAssignedCode, so comparing with any of the
		/// three gives the same result.
		/// </summary>
		public const string NoValueAssignedCode = m_NoValueAssignedCode;
		public const string NoValueAssignedValue = m_NoValueAssignedCode;
		public const string UserCurrentCode = "#CURRENTUSER#";
		public const string UserPublicCode = "#PUBLIC#";
		public const string sReservedWordReturnsPhones = "#PHONES#";
		public const string SvcSearchKwdManager = "#KWDMANAGER#";
		public const string SvcSearchNgtManager = "#NGTMANAGER#";
		public const string OD_ENTITY_CONTACT_TRUE = "#ENTITYCONTACT#";
		public const string AB_CRS_ACTIVE = "#ACTIVE#";
		public const string OPP_OPPORTUNITY_NAME_DEFAULT = "#OPPNAME#";
		public const string DateTodayCode = "#TODAY#";
		public const string DateTomorrowCode = "#TOMORROW#";
		public const string DateYesterdayCode = "#YESTERDAY#";
		public const string DateAfterTodayCode = "#AFTERTODAY#";
		public const string DateBeforeTodayCode = "#BEFORETODAY#";
		public const string DateBeforeTomorrowCode = "#BEFORETOMORROW#";
		public const string DateThisWeekCode = "#THISWEEK#";
		public const string DateLastWeekCode = "#LASTWEEK#";
		public const string DateNextWeekCode = "#NEXTWEEK#";
		public const string DateWeek2DateCode = "#WEEK2DATE#";
		public const string DateThisMonthCode = "#THISMONTH#";
		public const string DateLastMonthCode = "#LASTMONTH#";
		public const string DateNextMonthCode = "#NEXTMONTH#";
		public const string DateMonth2DateCode = "#MONTH2DATE#";
		public const string DateYear2DateCode = "#YEAR2DATE#";
		public const string DateFiscalYear2DateCode = "#FISCALYEAR2DATE#";
		public const string DateCurrentFiscalYearCode = "#CURRENTFISCALYEAR#";
		public const string DateCurrentFiscalQuarterCode = "#CURRENTFISCALQUARTER#";
		public const string DateCurrentCalendarYearCode = "#CURRENTCALENDARYEAR#";
		public const string DateLastFiscalYearCode = "#LASTFISCALYEAR#";
		public const string DateLastFiscalQuarterCode = "#LASTFISCALQUARTER#";
		public const string DateLastCalendarYearCode = "#LASTCALENDARYEAR#";
		public const string DateNextFiscalYearCode = "#NEXTFISCALYEAR#";
		public const string DateNextFiscalQuarterCode = "#NEXTFISCALQUARTER#";
		public const string DateNextCalendarYearCode = "#NEXTCALENDARYEAR#";
		public const string DateLast30DaysCode = "#LAST30DAYS#";
		public const string DateLast60DaysCode = "#LAST60DAYS#";
		public const string DateLast90DaysCode = "#LAST90DAYS#";
		public const string DateLast180DaysCode = "#LAST180DAYS#";
		public const string DateLast365DaysCode = "#LAST365DAYS#";
		public const string DateLast2MonthsCode = "#LAST2MONTHS#";
		public const string DateLast3MonthsCode = "#LAST3MONTHS#";
		public const string DateLast6MonthsCode = "#LAST6MONTHS#";
		public const string DateLast12MonthsCode = "#LAST12MONTHS#";
		public const string DateNext30DaysCode = "#NEXT30DAYS#";
		public const string DateNext60DaysCode = "#NEXT60DAYS#";
		public const string DateNext90DaysCode = "#NEXT90DAYS#";
		public const string DateNext180DaysCode = "#NEXT180DAYS#";
		public const string DateNext365DaysCode = "#NEXT365DAYS#";
		public const string DateNext2MonthsCode = "#NEXT2MONTHS#";
		public const string DateNext3MonthsCode = "#NEXT3MONTHS#";
		public const string DateNext6MonthsCode = "#NEXT6MONTHS#";
		public const string DateNext12MonthsCode = "#NEXT12MONTHS#";
		// The "no year" form of a date code (anniversaries): the code with NY added in front.
		private const string NoYearPrefix = "#NY";

		protected IMaHost maHost;
		protected string loginString;
		/// <summary>
		/// Maps a field name to its MxFieldInfo. InitString clears it and then SetupFieldInfo
		/// refills it for each string that is read.
		/// </summary>
		protected Hashtable FieldMap = new Hashtable();
		protected TimeZoneInfo m_CurrentUserTzInfo;
		/// <summary>
		/// The text being parsed. Every parser position indexes into it, and ToString returns it
		/// unchanged.
		/// </summary>
		private string m_sSearchString = "";
		/// <summary>
		/// Stays null for an empty or blank string, or when parsing throws, because it is assigned
		/// only after ParseOr returns.
		/// </summary>
		private Node m_root;

		#region Building search strings

		/// <summary>
		/// Null becomes an empty quoted value, and each quote is doubled: a"b becomes "a""b".
		/// ReadQuoted reverses this exactly.
		/// </summary>
		private static string Quote(string s)
		{
			return "\"" + (s ?? "").Replace("\"", "\"\"") + "\"";
		}

		/// <summary>
		/// A null field leaves out the field part: MakeKEY("k") gives {KEY "k"}.
		/// MakeRANGE("Amount","1","10") gives {RANGE "Amount" "1" "10"}. MakeLIST with no keys
		/// gives {LIST}.
		/// </summary>
		private static string Term(string op, string field, params string[] values)
		{
			StringBuilder sb = new StringBuilder("{" + op);
			if (field != null)
			{
				sb.Append(' ');
				// A key field is written as UDF:"key", and ParsePrimary reads it back with Udf set
				// to true.
				if (IsKeyField(field))
					sb.Append(START_UDF_KEY);
				sb.Append(Quote(field));
			}
			foreach (string v in values)
				sb.Append(' ').Append(Quote(v));
			return sb.Append('}').ToString();
		}

		// A field given as a key string (a UDF definition) rather than as a field name.
		private static bool IsKeyField(string field)
		{
			// The length test comes first, so an empty field never reaches MxKey and counts as a
			// plain field name.
			return field.Length > 0 && new MxKey(field).ObjectName.Length > 0;
		}

		/// <summary>
		/// A single part is returned without brackets. MakeAND("a","b","c") gives (a AND b AND c).
		/// An empty array gives "()", which InitString rejects because no term follows the opening
		/// bracket.
		/// </summary>
		private static string Join(string op, string[] parts)
		{
			if (parts.Length == 1)
				return parts[0];
			return LP + string.Join(op, parts) + RP;
		}

		public static string MakeEQ(string sField, string sValue) { return Term("EQ", sField, sValue); }
		public static string MakeNEQ(string sField, string sValue) { return Term("NEQ", sField, sValue); }
		public static string MakeLIKE(string sField, string sValue) { return Term("LIKE", sField, sValue); }
		public static string MakeNLIKE(string sField, string sValue) { return Term("NLIKE", sField, sValue); }
		public static string MakeRANGE(string sField, string sMin, string sMax) { return Term("RANGE", sField, sMin, sMax); }
		public static string MakeNRANGE(string sField, string sMin, string sMax) { return Term("NRANGE", sField, sMin, sMax); }
		public static string MakeAGERANGE(string sField, string sSearch, string sDateMin, string sDateMax) { return Term("AGERANGE", sField, sSearch, sDateMin, sDateMax); }
		public static string MakeNAGERANGE(string sField, string sSearch, string sDateMin, string sDateMax) { return Term("NAGERANGE", sField, sSearch, sDateMin, sDateMax); }
		public static string MakeKEY(string sKey) { return Term("KEY", null, sKey); }
		public static string MakeFLIST(string sFavoriteListKey) { return Term("FLIST", null, sFavoriteListKey); }
		public static string MakeLIST(params string[] keys) { return Term("LIST", null, keys); }
		/// <summary>
		/// ToArray(typeof(string)) throws if any element is not a string.
		/// </summary>
		public static string MakeLIST(ArrayList keys) { return MakeLIST((string[])keys.ToArray(typeof(string))); }
		public static string MakeLIST(List<string> keys) { return MakeLIST(keys.ToArray()); }
		public static string MakePHRASE(string sText) { return Term("PHRASE", null, sText); }
		public static string MakeFTS(string sText) { return Term("FTS", null, sText); }
		/// <summary>
		/// The eight values are written in this order, and Apply reads them back by position 0 to 7
		/// for DoWnoteFilter. MakeWDOC follows the same rule.
		/// </summary>
		public static string MakeWNOTE(string sNoteText, string sStartDate, string sEndDate, string sTypes, string sCreator, string sOwner, string sCategory, string sMode)
		{ return Term("WNOTE", null, sNoteText, sStartDate, sEndDate, sTypes, sCreator, sOwner, sCategory, sMode); }
		public static string MakeNWNOTE(string sNoteText, string sStartDate, string sEndDate, string sTypes, string sCreator, string sOwner, string sCategory, string sMode)
		{ return Term("NWNOTE", null, sNoteText, sStartDate, sEndDate, sTypes, sCreator, sOwner, sCategory, sMode); }
		public static string MakeWDOC(string sDocText, string sStartDate, string sEndDate, string sDocName, string sMinimumSize, string sCreator, string sOwner, string sCategory)
		{ return Term("WDOC", null, sDocText, sStartDate, sEndDate, sDocName, sMinimumSize, sCreator, sOwner, sCategory); }
		public static string MakeNWDOC(string sDocText, string sStartDate, string sEndDate, string sDocName, string sMinimumSize, string sCreator, string sOwner, string sCategory)
		{ return Term("NWDOC", null, sDocText, sStartDate, sEndDate, sDocName, sMinimumSize, sCreator, sOwner, sCategory); }
		/// <summary>
		/// Nesting builds precedence explicitly: MakeAND(MakeOR(a,b),c) gives ((a OR b) AND c).
		/// </summary>
		public static string MakeAND(params string[] parts) { return Join(ANDT, parts); }
		public static string MakeOR(params string[] parts) { return Join(ORIT, parts); }

		/// <summary>A free text searched in every field: a phrase condition.</summary>
		public static string EncodeUniversalSearchString(string sText)
		{
			return MakePHRASE(sText);
		}

		public static string GetNoYearCodeFromRegularCode(string sCode)
		{
			// Null, text that does not start with #, and a code that already has the prefix are
			// returned as they are. This keeps the call idempotent.
			if (sCode == null || !sCode.StartsWith("#") || sCode.StartsWith(NoYearPrefix))
				return sCode;
			// "#TODAY#" becomes "#NYTODAY#".
			return NoYearPrefix + sCode.Substring(1);
		}

		#endregion

		#region Reading search strings

		/// <summary>
		/// A parse-tree node. An AND or OR node keeps its terms in Children. A condition keeps its
		/// arguments in Values, with the field first for comparison operators.
		/// </summary>
		private class Node
		{
			public string Op;          // AND, OR, or the condition's operator
			public bool Udf;
			public string Field;
			public List<string> Values = new List<string>();
			public List<Node> Children = new List<Node>();
		}

		/// <summary>Reads a search string; SetupFieldInfo fills FieldMap first.</summary>
		protected void InitString(string s)
		{
			m_sSearchString = s ?? "";
			// Clearing comes before SetupFieldInfo so that fields from an earlier string never
			// stay in the map.
			FieldMap.Clear();
			SetupFieldInfo();
			int pos = 0;
			m_root = null;
			SkipBlanks(ref pos);
			if (pos < m_sSearchString.Length)
			{
				m_root = ParseOr(ref pos);
				SkipBlanks(ref pos);
				// Text left over after one complete expression, such as an unmatched ")", makes
				// the whole string invalid.
				if (pos < m_sSearchString.Length)
					throw new MxProcessSearchStringException(m_sSearchString);
			}
		}

		public override string ToString()
		{
			return m_sSearchString;
		}

		private void SkipBlanks(ref int pos)
		{
			while (pos < m_sSearchString.Length && char.IsWhiteSpace(m_sSearchString[pos]))
				pos++;
		}

		/// <summary>
		/// Leading blanks are skipped before the comparison. pos moves only on a match, so a failed
		/// test can be followed by another one. No word boundary is checked after the word.
		/// </summary>
		private bool TakeWord(ref int pos, string word)
		{
			string w = word.Trim();
			int p = pos;
			SkipBlanks(ref p);
			if (string.CompareOrdinal(m_sSearchString, p, w, 0, w.Length) != 0)
				return false;
			pos = p + w.Length;
			return true;
		}

		/// <summary>
		/// OR binds more loosely than AND. "a AND b OR c" becomes OR(AND(a,b), c). A chain of ORs
		/// becomes one node with all its terms as siblings, not a nested pair.
		/// </summary>
		private Node ParseOr(ref int pos)
		{
			Node first = ParseAnd(ref pos);
			if (!TakeWord(ref pos, ORIT))
				return first;
			Node or = new Node { Op = "OR" };
			or.Children.Add(first);
			do { or.Children.Add(ParseAnd(ref pos)); } while (TakeWord(ref pos, ORIT));
			return or;
		}

		private Node ParseAnd(ref int pos)
		{
			Node first = ParsePrimary(ref pos);
			if (!TakeWord(ref pos, ANDT))
				return first;
			Node and = new Node { Op = "AND" };
			and.Children.Add(first);
			do { and.Children.Add(ParsePrimary(ref pos)); } while (TakeWord(ref pos, ANDT));
			return and;
		}

		private Node ParsePrimary(ref int pos)
		{
			if (TakeWord(ref pos, LP))
			{
				Node inner = ParseOr(ref pos);
				if (!TakeWord(ref pos, RP))
					throw new MxProcessSearchStringException(m_sSearchString);
				// A bracketed single condition is returned as is.
				if (inner.Op != "AND" && inner.Op != "OR")
					return inner;
				// The group is a copy of inner, with the same Op and children. It is not merged
				// into an enclosing group, so (a AND b) AND c stays two nested AND nodes and gives
				// two DoStartFilter calls.
				Node group = new Node { Op = inner.Op };
				group.Children.AddRange(inner.Children);
				return group;
			}
			// The callers' written form: OP(field, value, ...), each argument bare or in double quotes.
			int opEnd = pos;
			// The function-call form needs letters followed directly by "(". EQ(Name, Smith) gives
			// Op "EQ" and Values ["Name","Smith"]. The operator name is upper-cased here, but not
			// in the brace form.
			while (opEnd < m_sSearchString.Length && char.IsLetter(m_sSearchString[opEnd]))
				opEnd++;
			if (opEnd > pos && opEnd < m_sSearchString.Length && m_sSearchString[opEnd] == '(')
			{
				Node call = new Node { Op = m_sSearchString.Substring(pos, opEnd - pos).ToUpperInvariant() };
				pos = opEnd + 1;
				// In AND(...) and OR(...), each comma-separated argument is a full expression, so
				// it can be brace terms, call terms or bracketed groups.
				if (call.Op == "AND" || call.Op == "OR")
				{
					// AND(t1, t2, ...) / OR(...): each argument is a search term of its own
					do { SkipBlanks(ref pos); call.Children.Add(ParseOr(ref pos)); } while (TakeWord(ref pos, ","));
					if (!TakeWord(ref pos, RP))
						throw new MxProcessSearchStringException(m_sSearchString);
					return call;
				}
				do
				{
					SkipBlanks(ref pos);
					// UDF:key is recognised only in the first argument and sets Udf. The prefix is
					// dropped from the stored value.
					if (call.Values.Count == 0 && string.CompareOrdinal(m_sSearchString, pos, START_UDF_KEY, 0, START_UDF_KEY.Length) == 0)
					{
						call.Udf = true;
						pos += START_UDF_KEY.Length;
					}
					int start0 = pos;
					if (pos < m_sSearchString.Length && m_sSearchString[pos] == '"')
						call.Values.Add(ReadQuoted(ref pos));
					else
					{
						// A bare argument ends at the next comma or ")", so a value containing
						// either character must be quoted. "EQ(a,)" gives an empty second value.
						while (pos < m_sSearchString.Length && m_sSearchString[pos] != ',' && m_sSearchString[pos] != ')')
							pos++;
						call.Values.Add(m_sSearchString.Substring(start0, pos - start0).Trim());
					}
				} while (TakeWord(ref pos, ","));
				// An unterminated call, where the bare scan reaches the end of the string, fails
				// here.
				if (!TakeWord(ref pos, RP))
					throw new MxProcessSearchStringException(m_sSearchString);
				return call;
			}
			// The brace form. Its operator letters must follow "{" directly: "{ EQ" gives an empty
			// Op.
			if (!TakeWord(ref pos, "{"))
				throw new MxProcessSearchStringException(m_sSearchString);
			int start = pos;
			while (pos < m_sSearchString.Length && char.IsLetter(m_sSearchString[pos]))
				pos++;
			Node n = new Node { Op = m_sSearchString.Substring(start, pos - start) };
			bool first = true;
			while (true)
			{
				SkipBlanks(ref pos);
				if (pos >= m_sSearchString.Length)
					throw new MxProcessSearchStringException(m_sSearchString);
				if (m_sSearchString[pos] == '}')
				{
					pos++;
					break;
				}
				bool udf = first && string.CompareOrdinal(m_sSearchString, pos, START_UDF_KEY, 0, START_UDF_KEY.Length) == 0;
				if (udf)
				{
					n.Udf = true;
					pos += START_UDF_KEY.Length;
				}
				// Every brace value must be quoted. Bare text throws in ReadQuoted.
				n.Values.Add(ReadQuoted(ref pos));
				first = false;
			}
			return n;
		}

		/// <summary>
		/// Starts on the opening quote and leaves pos just past the closing quote. "a""b" gives
		/// a"b. A missing closing quote throws instead of reading to the end of the string.
		/// </summary>
		private string ReadQuoted(ref int pos)
		{
			if (pos >= m_sSearchString.Length || m_sSearchString[pos] != '"')
				throw new MxProcessSearchStringException(m_sSearchString);
			StringBuilder sb = new StringBuilder();
			pos++;
			while (true)
			{
				if (pos >= m_sSearchString.Length)
					throw new MxProcessSearchStringException(m_sSearchString);
				char c = m_sSearchString[pos++];
				if (c == '"')
				{
					if (pos < m_sSearchString.Length && m_sSearchString[pos] == '"')
						pos++;
					else
						break;
				}
				sb.Append(c);
			}
			return sb.ToString();
		}

		/// <summary>Hands every part of the search string to the Do* overrides, in order.</summary>
		protected void SetFiltersGeneric()
		{
			// With nothing parsed, no hook is called, not even DoStartFilter.
			if (m_root != null)
				Apply(m_root);
		}

		/// <summary>
		/// A missing argument throws the parse exception instead of an index error. Extra arguments
		/// are ignored.
		/// </summary>
		private string Arg(Node n, int i)
		{
			if (n.Values.Count <= i)
				throw new MxProcessSearchStringException(m_sSearchString);
			return n.Values[i];
		}

		private void Apply(Node n)
		{
			switch (n.Op)
			{
				case "AND":
				case "OR":
					// DoStartFilter receives 1 for AND and 0 for OR. The children are applied in
					// their written order before DoEndFilter.
					DoStartFilter(n.Op == "AND" ? 1 : 0);
					foreach (Node c in n.Children)
						Apply(c);
					DoEndFilter();
					return;
				case "KEY":
					DoKeyFilter(Arg(n, 0));
					return;
				case "LIST":
					// Every value is passed on as a key. An empty {LIST} gives an empty list.
					DoListFilter(new ArrayList(n.Values));
					return;
				case "FLIST":
					DoFlistFilter(Arg(n, 0));
					return;
				case "PHRASE":
					DoPhraseFilter(Arg(n, 0));
					return;
				case "FTS":
					// FTS is always passed as not negated. There is no NFTS case here.
					DoFTSFilter(Arg(n, 0), false);
					return;
				case "WNOTE":
				case "NWNOTE":
					// The N in NWNOTE or NWDOC sets the negation flag. All eight values must be
					// present.
					DoWnoteFilter(Arg(n, 0), Arg(n, 1), Arg(n, 2), Arg(n, 3), Arg(n, 4), Arg(n, 5), Arg(n, 6), Arg(n, 7), n.Op[0] == 'N');
					return;
				case "WDOC":
				case "NWDOC":
					DoWdocFilter(Arg(n, 0), Arg(n, 1), Arg(n, 2), Arg(n, 3), Arg(n, 4), Arg(n, 5), Arg(n, 6), Arg(n, 7), n.Op[0] == 'N');
					return;
			}
			// For the remaining operators a leading N means negation: NEQ is EQ with bNeg true,
			// and NAGERANGE is AGERANGE with bNeg true.
			bool bNeg = n.Op.StartsWith("N");
			string op = bNeg ? n.Op.Substring(1) : n.Op;
			string field = Arg(n, 0);
			// UDF conditions bypass VerifyField and Allowed, and AGERANGE is dispatched only here.
			// A non-UDF AGERANGE is checked as a range and then throws at the end.
			if (n.Udf)
			{
				switch (op)
				{
					case "EQ": DoEqualFilterUDF(field, Arg(n, 1), bNeg); return;
					case "LIKE": DoLikeFilterUDF(field, Arg(n, 1), bNeg); return;
					case "RANGE": DoRangeFilterUDF(field, Arg(n, 1), Arg(n, 2), bNeg); return;
					case "AGERANGE": DoAgeRangeFilterUDF(field, Arg(n, 1), Arg(n, 2), Arg(n, 3), bNeg); return;
				}
				throw new MxProcessSearchStringException(m_sSearchString);
			}
			int iOpCode = op == "EQ" ? OP_EQ : op == "LIKE" ? OP_LIKE : OP_RANGE;
			MxFieldInfo fldInfo = null;
			// The hooks receive both names: field as written, and sField as returned by
			// VerifyField.
			string sField = VerifyField(field, iOpCode, ref fldInfo);
			// An override that leaves fldInfo null skips the permission check.
			if (fldInfo != null && !Allowed(fldInfo, op, bNeg))
				throw new MxSupportedKeywordSearchStringException(field);
			switch (op)
			{
				case "EQ": DoEqualFilter(field, sField, Arg(n, 1), bNeg); return;
				case "LIKE": DoLikeFilter(field, sField, Arg(n, 1), bNeg); return;
				case "RANGE": DoRangeFilter(field, sField, Arg(n, 1), Arg(n, 2), bNeg); return;
			}
			throw new MxProcessSearchStringException(m_sSearchString);
		}

		/// <summary>
		/// The default case covers RANGE and any other operator that reaches this point.
		/// </summary>
		private static bool Allowed(MxFieldInfo fi, string op, bool bNeg)
		{
			switch (op)
			{
				case "EQ": return bNeg ? fi.CanNEQ : fi.CanEQ;
				case "LIKE": return bNeg ? fi.CanNLIKE : fi.CanLIKE;
				default: return bNeg ? fi.CanNRANGE : fi.CanRANGE;
			}
		}

		#endregion

		#region Overridden by the search-string classes

		/// <summary>
		/// InitString calls this after clearing FieldMap. An override is expected to add its
		/// MxFieldInfo entries here.
		/// </summary>
		protected virtual void SetupFieldInfo()
		{
		}

		/// <summary>
		/// Gives the field's name in the COM object. By default the field must be in FieldMap.
		/// </summary>
		protected virtual string VerifyField(string sField, int iOpCode, ref MxFieldInfo fldInfo)
		{
			// The Hashtable indexer gives null for a missing key, and string keys match
			// case-sensitively. "name" does not find "Name".
			fldInfo = FieldMap[sField] as MxFieldInfo;
			if (fldInfo == null)
				throw new MxVerifyFieldSearchStringException(sField);
			return fldInfo.MaAccessName;
		}

		/// <summary>
		/// Every default Do* hook that cannot handle its input ends here, naming the keyword or
		/// field in the exception.
		/// </summary>
		private void NotSupported(string what)
		{
			throw new MxSupportedKeywordSearchStringException(what);
		}

		/// <summary>
		/// Both defaults do nothing, so groups are accepted even by a class that handles no
		/// conditions.
		/// </summary>
		protected virtual void DoStartFilter(int iType) { }
		protected virtual void DoEndFilter() { }
		protected virtual void DoKeyFilter(string sKeyValue) { NotSupported("KEY"); }
		/// <summary>
		/// Overriding DoKeyFilter alone makes LIST work, because each key is passed through it
		/// inside an OR group. An empty list gives a start and end with nothing between them.
		/// </summary>
		protected virtual void DoListFilter(ArrayList pList)
		{
			// Without an override a list is the OR of its keys.
			DoStartFilter(0);
			foreach (string key in pList)
				DoKeyFilter(key);
			DoEndFilter();
		}
		protected virtual void DoFlistFilter(string sFavoriteListKeyValue) { NotSupported("FLIST"); }
		protected virtual void DoPhraseFilter(string sSearchText) { NotSupported("PHRASE"); }
		/// <summary>
		/// The default ignores bNeg and treats a full-text search as a phrase search.
		/// </summary>
		protected virtual void DoFTSFilter(string sSearchText, bool bNeg) { DoPhraseFilter(sSearchText); }
		protected virtual void DoEqualFilter(string sFriendlyField, string sField, string sSearch, bool bNeg) { NotSupported(sFriendlyField); }
		protected virtual void DoLikeFilter(string sFriendlyField, string sField, string sSearch, bool bNeg) { NotSupported(sFriendlyField); }
		protected virtual void DoRangeFilter(string sFriendlyField, string sField, string sMin, string sMax, bool bNeg) { NotSupported(sFriendlyField); }
		protected virtual void DoEqualFilterUDF(string sFieldKey, string sSearch, bool bNeg) { NotSupported(sFieldKey); }
		protected virtual void DoExactInFilterUDF(string sFieldKey, string sSearch, bool bNeg) { NotSupported(sFieldKey); }
		protected virtual void DoLikeFilterUDF(string sFieldKey, string sSearch, bool bNeg) { NotSupported(sFieldKey); }
		protected virtual void DoRangeFilterUDF(string sFieldKey, string sMin, string sMax, bool bNeg) { NotSupported(sFieldKey); }
		protected virtual void DoAgeRangeFilterUDF(string sFieldKey, string sSearch, string sDateMin, string sDateMax, bool bNeg) { NotSupported(sFieldKey); }
		protected virtual void DoWnoteFilter(string sNoteText, string sStartDate, string sEndDate, string sTypes, string sCreator, string sOwner, string sCategory, string sMode, bool bNeg) { NotSupported("WNOTE"); }
		protected virtual void DoWdocFilter(string sDocText, string sStartDate, string sEndDate, string sDocName, string sMinimumSize, string sCreator, string sOwner, string sCategory, bool bNeg) { NotSupported("WDOC"); }
		protected virtual bool SetUdfFieldNoValue(int udfTypeId, int udfDataType, string searchCondition, bool isNot) { return false; }
		protected virtual bool SetBasicUdfFieldNoValue(string fieldName, string searchCondition, bool isNot) { return false; }
		protected virtual bool SetBasicFieldNoValue(string fieldName, int fieldType, string searchCondition, bool isNot) { return false; }
		public virtual void ResetKey(string sKey) { }
		// Whether the parser is reading a search for use (true) or, as the catalog parser, keeping
		// the search constants as they are written (false).
		protected virtual bool IsParsingSearchConstant => true;


		#endregion

		#region Helpers for the search-string classes

		/// <summary>The user's time zone for date constants: the one in the user's settings, else the server's.</summary>
		protected void Init()
		{
			// Cleared first so a value from an earlier call never survives a failed lookup.
			m_CurrentUserTzInfo = null;
			try
			{
				object userId;
				// Nothing is looked up without a host, when GetConnectionUserId returns false, or
				// when it returns a null id. Each of these cases falls through to the local zone.
				if (maHost != null && maHost.GetConnectionUserId(loginString, out userId) && userId != null)
				{
					bool useDefault = false;
					// useDefault is not read after the call. Only the time zone it fills in is
					// kept.
					new ConfigSettingAccess(maHost, loginString).GetUserTimeZoneInfo(userId.ToString(), ref m_CurrentUserTzInfo, ref useDefault);
				}
			}
			catch (Exception)
			{
				// Any exception from the lookup is swallowed, and the zone falls back to the local
				// one below.
				m_CurrentUserTzInfo = null;
			}
			// After Init, m_CurrentUserTzInfo is never null.
			if (m_CurrentUserTzInfo == null)
				m_CurrentUserTzInfo = TimeZoneInfo.Local;
		}

		/// <summary>An exact-in value is a list of item ids separated by commas; blanks around them are dropped.</summary>
		protected string GetExactDetailSearchValue(string sSearch)
		{
			// Null gives "". Empty items are kept: " 12 , 7,9 " gives "12,7,9", and "1,,2" stays
			// "1,,2".
			string[] items = (sSearch ?? "").Split(',');
			for (int i = 0; i < items.Length; i++)
				items[i] = items[i].Trim();
			return string.Join(",", items);
		}

		/// <summary>
		/// The range of a duration search: the bounds as given, each empty bound left open.
		/// </summary>
		protected void GetDurationRange(int iFlags, string sMin, string sMax, ref string sMinOut, ref string sMaxOut)
		{
			// Null bounds become "", which leaves them open. iFlags does not change the result.
			sMinOut = sMin ?? "";
			sMaxOut = sMax ?? "";
		}

		/// <summary>
		/// The range of an age search: a search value that is a number of days gives the dates that
		/// many days back from today; else the dates given.
		/// </summary>
		protected void GetAgeDurationRange(int iFlags, string sSearch, string sDateMin, string sDateMax, ref string sMinOut, ref string sMaxOut)
		{
			int days;
			// "30" gives a minimum 30 days before today and a maximum of today, both as
			// yyyy-MM-dd. "-5" puts the minimum after today. Text that is not an integer,
			// including null, uses the given dates. A count beyond DateTime's range makes AddDays
			// throw.
			if (int.TryParse(sSearch, out days))
			{
				// DateTime.Today is the machine's local date, not a date in m_CurrentUserTzInfo.
				DateTime today = DateTime.Today;
				sMinOut = today.AddDays(-days).ToString("yyyy-MM-dd");
				sMaxOut = today.ToString("yyyy-MM-dd");
				return;
			}
			sMinOut = sDateMin ?? "";
			sMaxOut = sDateMax ?? "";
		}

		internal static void ReleaseComObject(object o)
		{
			// Delegates to MxAccess, the shared release path for COM objects handed out by the
			// host.
			MxAccess.ReleaseComObject(o);
		}

		#endregion

		#region IDisposable

		/// <summary>
		/// The base class holds nothing to release. A derived class overrides this to free its own
		/// COM object.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
		}

		public void Dispose()
		{
			// Each call to Dispose runs the override again, so an override should tolerate being
			// called twice.
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
