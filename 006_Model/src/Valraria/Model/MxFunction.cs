/*
 * Turns a function code such as "@VERB(body)" into a chain of funclets. Each funclet later yields
 * a result schema and rewrites a list of SQL column tokens into one computed column.
 * ParseFuncletChain splits the outer call with Parse and picks the funclet class whose
 * SupportedVerbs holds the name. The funclet then reads its options from the body and returns the
 * rest, and parsing recurses while that rest starts with "@"; the first rest that does not is kept
 * as InnerCode. Because a funclet is added only after its inner chain is parsed, Funclets holds
 * the innermost call first. CreateSchema and ApplyFunclets walk that list in order, so each step
 * sees the schema or column made by the step inside it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using Valraria.Data;

namespace Valraria.Model
{
	/// <summary>
	/// Holds one parsed function chain: its funclets in evaluation order, the operand text of the
	/// innermost call, and the access context that the date steps read when they build SQL.
	/// </summary>
	public class MxFunction
	{
		public string Name
		{
			get { return _name; }
			protected set { _name = value; }
		}

		/// <summary>
		/// Always null; no aliases are kept.
		/// </summary>
		public string[] Alias
		{
			get { return null; }
		}

		/// <summary>
		/// Set by ParseFuncletChain to the first remainder that does not start with "@", that is,
		/// the operand of the innermost call; null until then.
		/// </summary>
		public string InnerCode
		{
			get { return _innerCode; }
			protected set { _innerCode = value; }
		}

		public IAccessContext Context
		{
			get { return _context; }
			protected set { _context = value; }
		}


		public MxFunction(IAccessContext context, string name)
		{
			// Name is the whole code with every '@' removed, not just the verb; Create passes the
			// full code, so "@YEAR(Date)" gives "YEAR(Date)".
			Name = name.Replace("@", string.Empty);
			InnerCode = null;
			// The list has to exist before ParseFuncletChain runs, since that method adds to it.
			Funclets = new List<Funclet>(2);
			Context = context;
		}


		/// <summary>
		/// Returns null when the code does not start with "@" or when ParseFuncletChain rejects the
		/// outermost call.
		/// </summary>
		public static MxFunction Create(IAccessContext ctx, string code)
		{
			if (ModelHelpers.SysString.StartWith(code, "@"))
			{
				var func = new MxFunction(ctx, code);
				if (func.ParseFuncletChain(code))
				{
					return func;
				}
			}

			return null;
		}

		internal bool ParseFuncletChain(string code)
		{
			string name, body;
			if (!Parse(code, out name, out body))
			{
				return false;
			}

			Funclet funclet;
			// The name is tested against each class's SupportedVerbs in this fixed order, and the
			// first class that lists it wins. An unknown name rejects the code before anything is
			// added.
			if (ModelHelpers.SysString.Equal(name, FormatFunclet.SupportedVerbs))
			{
				funclet = new FormatFunclet(name);
			}
			else if (ModelHelpers.SysString.Equal(name, CountFunclet.SupportedVerbs))
			{
				funclet = new CountFunclet(name);
			}
			else if (ModelHelpers.SysString.Equal(name, MathFunclet.SupportedVerbs))
			{
				funclet = new MathFunclet(name);
			}
			else if (ModelHelpers.SysString.Equal(name, DateTimeFunclet.SupportedVerbs))
			{
				funclet = new DateTimeFunclet(name);
			}
			else if (ModelHelpers.SysString.Equal(name, TextFunclet.SupportedVerbs))
			{
				funclet = new TextFunclet(name);
			}
			else if (ModelHelpers.SysString.Equal(name, GeoFunclet.SupportedVerbs))
			{
				funclet = new GeoFunclet(name);
			}
			else
			{
				return false;
			}

			string next;
			// A false return from the body parser drops this level, and nothing is added for it.
			if (!funclet.ParseBody(body, out next))
			{
				return false;
			}

			if (ModelHelpers.SysString.StartWith(next, "@"))
			{
				// The bool result is not read, so this level is still added whatever the nested
				// parse returns.
				ParseFuncletChain(next);
			}
			else
			{
				InnerCode = next;
			}

			// Adding after the recursion puts inner funclets ahead of outer ones, which is the
			// order CreateSchema and ApplyFunclets walk.
			Funclets.Add(funclet);
			return true;
		}


		/// <summary>
		/// While no schema exists yet, a funclet builds one from baseSchema. Once one exists, each
		/// later funclet may keep, replace or reject it through the ref overload, and any rejection
		/// makes the whole result null. With no funclets the result is null.
		/// </summary>
		public MxFieldSchema CreateSchema(IAccessContext ctx, FieldCode parentCode, MxFieldSchema baseSchema)
		{
			MxFieldSchema schema = null;
			foreach (Funclet funclet in Funclets)
			{
				if (schema == null)
				{
					schema = funclet.CreateSchema(this, ctx, parentCode, baseSchema);
					if (schema == null)
					{
						return null;
					}
				}
				else if (!funclet.CreateSchema(ref schema, this, ctx, parentCode, baseSchema))
				{
					return null;
				}
			}

			return schema;
		}

		/// <summary>
		/// Each funclet replaces the token list with its single computed column, which the next
		/// funclet reads as tokens[0]. A funclet that returns false leaves the list as it was, and
		/// the walk goes on. tokens is passed by ref, so a list created by a step reaches the next
		/// one. The list must hold at least one column at the end, since tokens[0] is returned.
		/// </summary>
		internal SecureRecordBase.DataColumn ApplyFunclets(MxFieldSchema schema, List<SecureRecordBase.DataColumn> tokens, string propertyName, int count)
		{
			foreach (Funclet funclet in Funclets)
			{
				funclet.ApplyToColumns(ref tokens, Context, schema, propertyName, count);
			}

			return tokens[0];
		}


		public static bool Parse(string code, out string func, out string body)
		{
			func = null;
			body = null;

			if (!code.StartsWith("@"))
			{
				return false;
			}

			int funcStart = code.IndexOf('(');
			int funcEnd = code.LastIndexOf(')');

			if (funcStart > 0)
			{
				func = code.Substring(0, funcStart).Trim();
			}
			else
			{
				return false;
			}

			if (funcEnd > funcStart + 1)
			{
				body = code.Substring(funcStart + 1, (funcEnd - funcStart) - 1).Trim();
			}

			return true;
		}


		/// <summary>
		/// Contract for one step of a chain. ParseBody reads the options and returns the remainder,
		/// the first CreateSchema builds a schema from the base field, the ref overload checks or
		/// replaces the schema made so far, and ApplyToColumns rewrites the token list into this
		/// step's SQL column.
		/// </summary>
		public abstract class Funclet
		{
			public abstract bool ParseBody(string body, out string ext);

			public abstract MxFieldSchema CreateSchema(MxFunction func, IAccessContext ctx, FieldCode code, MxFieldSchema bsch);

			public abstract bool CreateSchema(ref MxFieldSchema schema, MxFunction func, IAccessContext ctx, FieldCode code, MxFieldSchema bsch);

			internal abstract bool ApplyToColumns(ref List<SecureRecordBase.DataColumn> tokens, IAccessContext ctx, MxFieldSchema schema, string name, int count);

			protected Funclet() { }
		}


		/// <summary>
		/// Turns the operand into text, either by a named preset (FmtS) or by a template (FmtD)
		/// that mixes short literals with {..} placeholders.
		/// </summary>
		public class FormatFunclet : Funclet
		{
			public static string[] SupportedVerbs = new string[]
			{
				"@FORMATN",
				"@FORMATD",
			};

			public string FmtS
			{
				get { return _fmtS; }
				protected set { _fmtS = value; }
			}

			public string FmtD
			{
				get { return _fmtD; }
				protected set { _fmtD = value; }
			}


			/// <summary>
			/// op is not used, and ParseBody overwrites both formats.
			/// </summary>
			public FormatFunclet(string op, string fmt = null)
			{
				FmtS = fmt;
				FmtD = null;
			}

			/// <summary>
			/// Reads "fmt#rest", split at the first '#', which needs at least one character on each
			/// side. "ShowYears" and "JungUmFmt" become presets in FmtS, and any other fmt becomes
			/// a template in FmtD. Example "{0} kg#Weight" gives FmtD "{0} kg" and the remainder
			/// "Weight".
			/// </summary>
			public override bool ParseBody(string body, out string ext)
			{
				ext = null;
				if (string.IsNullOrEmpty(body))
				{
					return false;
				}

				try
				{
					var index = body.IndexOf('#');
					if (index > 0 && index < body.Length - 1)
					{
						var fmt = body.Substring(0, index).Trim();
						switch (fmt)
						{
							case "ShowYears":
								FmtS = fmt;
								FmtD = null;
								break;
							case "JungUmFmt":
								FmtS = fmt;
								FmtD = null;
								break;
							default:
								FmtS = null;
								FmtD = fmt.Trim();
								break;
						}

						ext = body.Substring(index + 1).Trim();
						return true;
					}

					// Without a usable '#', the empty preset is chosen, which BuildFormatFragment
					// maps to a plain text conversion of the first column, and the whole body
					// becomes the remainder.
					FmtS = "";
					FmtD = null;
					ext = body.Trim();
				}
				catch
				{
					return false;
				}

				return true;
			}

			/// <summary>
			/// Always a nullable string schema, whatever the base field is.
			/// </summary>
			public override MxFieldSchema CreateSchema(MxFunction fx, IAccessContext ctx, FieldCode code, MxFieldSchema bsch)
			{
				return new StringSchema(ctx, code, fx, bsch)
				{
					Nullable = true,
					Queryable = StringSchema.QueryOperators,
					Sortable = true
				};
			}

			public override bool CreateSchema(ref MxFieldSchema schema, MxFunction fx, IAccessContext ctx, FieldCode code, MxFieldSchema bsch)
			{
				// A string schema from the inner step is kept and anything else is replaced, so
				// this step never rejects the chain.
				if (!(schema is StringSchema))
				{
					schema = CreateSchema(fx, ctx, code, bsch);
				}

				return true;
			}

			/// <summary>
			/// An empty or null list gives false and leaves the list untouched.
			/// </summary>
			internal override bool ApplyToColumns(ref List<SecureRecordBase.DataColumn> tokens, IAccessContext ctx, MxFieldSchema schema, string name, int count)
			{
				if (tokens == null)
				{
					return false;
				}

				switch (tokens.Count)
				{
					case 0:
						return false;
				}

				// FmtD takes priority over FmtS when both could apply.
				string sql = FmtD != null ? BuildFormatTemplate(FmtD, tokens) : BuildFormatFragment(FmtS, tokens);
				if (sql == null)
				{
					return false;
				}

				// The built SQL is wrapped in parentheses and becomes the only column in the list,
				// typed VarChar with length -1.
				SecureRecordBase.DataColumn token = new SecureRecordBase.TablelessDataColumn($"({sql})", name, count, SqlDbType.VarChar, true, -1);

				tokens.Clear();
				tokens.Add(token);
				return true;
			}


			/// <summary>
			/// Presets read only tokens[0]. An unknown preset or a null format gives null, and any
			/// exception is also turned into null.
			/// </summary>
			internal static string BuildFormatFragment(string fmt, List<SecureRecordBase.DataColumn> tokens)
			{
				try
				{
					switch (fmt)
					{
						case "ShowYears":
							return string.Format(StringTable.GetString(29879), tokens[0].Name, StringTable.GetString(29770), 33);
						case "JungUmFmt":
							return string.Format(StringTable.GetString(29778), tokens[0].Name, StringTable.GetString(29770), 33);
						case "":
							return DbTypeExpression(tokens[0]);
					}

					return null;
				}
				catch
				{
					return null;
				}
			}

			/// <summary>
			/// Builds a comma-separated list of SQL pieces. Each {k} becomes the column's text
			/// expression, and each literal run becomes a quoted string with single quotes doubled.
			/// Example with columns A and B: "{0} / {1}" gives expr(A), ' / ', expr(B). A literal
			/// run longer than s7_TOKENLEN characters, or any exception, makes the result null.
			/// </summary>
			internal static string BuildFormatTemplate(string fmt, List<SecureRecordBase.DataColumn> tokens)
			{
				const int s7_TOKENLEN = 6;

				try
				{
					StringBuilder sql = new StringBuilder(255);

					int s = 0;
					while (s < fmt.Length)
					{
						// If no '{' follows, or a '{' has no '}', the scan ends, and everything
						// from s onward is treated as a trailing literal.
						int i1 = fmt.IndexOf('{', s);
						int e = i1 < 0 ? -1 : fmt.IndexOf('}', i1 + 1);
						if (i1 < 0 || e < 0)
						{
							// Literal runs are capped at six characters; a longer one rejects the
							// whole template.
							if ((fmt.Length - s) > s7_TOKENLEN)
							{
								return null;
							}

							if ((sql.Length > 0))
							{
								sql.Append(", ");
							}

							sql.Append('\'');
							sql.Append(fmt.Substring(s, fmt.Length - s).Replace("'", "''"));
							sql.Append('\'');
							s = fmt.Length;
							break;
						}

						// Text before the placeholder is emitted as a quoted literal under the
						// same cap.
						if (i1 > s)
						{
							if ((i1 - s) > s7_TOKENLEN)
							{
								return null;
							}

							if ((sql.Length > 0))
							{
								sql.Append(", ");
							}

							sql.Append('\'');
							sql.Append(fmt.Substring(s, i1 - s).Replace("'", "''"));
							sql.Append('\'');
						}

						// k selects the column: empty means tokens[0], a number indexes the list,
						// and anything else is matched against PropertyName. An index out of
						// range, or a name matching no column (a null token reaching
						// DbTypeExpression), throws, and the catch returns null.
						var k = fmt.Substring(i1 + 1, e - i1 - 1);
						SecureRecordBase.DataColumn token;
						if (string.IsNullOrEmpty(k))
						{
							token = tokens[0];
						}
						else if (!int.TryParse(k, out int j))
						{
							token = tokens.FirstOrDefault(c => ModelHelpers.SysString.Equal(k, c.PropertyName));
						}
						else
						{
							token = tokens[j];
						}

						// Only pieces after the first get a ", " in front.
						if ((sql.Length > 0))
						{
							sql.Append(", ");
						}

						sql.Append(DbTypeExpression(token));

						// Scanning resumes just past the '}'. An empty fmt skips the loop and
						// yields an empty string.
						s = e + 1;
					}

					return sql.ToString();
				}
				catch
				{
					return null;
				}
			}

			/// <summary>
			/// Chooses a text conversion by SQL type. Character columns are used as they are. The
			/// integer group, the BigInt/Decimal/Float group and the date group each format a
			/// template with the column name, a shared second argument and their own third number.
			/// A column of any other type, or with no known type, uses the two-argument default
			/// template.
			/// </summary>
			internal static string DbTypeExpression(SecureRecordBase.DataColumn token)
			{
				string sql;
				if (token.HasDbType)
				{
					switch (token.DbType)
					{
						case SqlDbType.Char:
						case SqlDbType.NChar:
						case SqlDbType.NVarChar:
						case SqlDbType.VarChar:
							sql = token.Name;
							break;
						case SqlDbType.SmallInt:
						case SqlDbType.Int:
							sql = string.Format(StringTable.GetString(29700), token.Name, StringTable.GetString(29770), 16);
							break;
						case SqlDbType.BigInt:
						case SqlDbType.Decimal:
						case SqlDbType.Float:
							sql = string.Format(StringTable.GetString(29700), token.Name, StringTable.GetString(29770), 64);
							break;
						case SqlDbType.DateTime:
						case SqlDbType.DateTime2:
						case SqlDbType.Date:
							sql = string.Format(StringTable.GetString(29714), token.Name, StringTable.GetString(29770), 33);
							break;
						default:
							sql = string.Format(StringTable.GetString(29750), token.Name, StringTable.GetString(29770));
							break;
					}
				}
				else
				{
					sql = string.Format(StringTable.GetString(29750), token.Name, StringTable.GetString(29770));
				}

				return sql;
			}

			private string _fmtS;

			private string _fmtD;
		}

		/// <summary>
		/// Replaces the operand with a count expression of type Int.
		/// </summary>
		public class CountFunclet : Funclet
		{
			/// <summary>
			/// op is not used; this step has no options.
			/// </summary>
			public CountFunclet(string op)
			{
			}

			/// <summary>
			/// Never fails: an empty body gives a null remainder, and anything else is trimmed and
			/// passed on.
			/// </summary>
			public override bool ParseBody(string body, out string ext)
			{
				if (string.IsNullOrEmpty(body))
				{
					ext = null;
				}
				else
				{
					ext = body.Trim();
				}

				return true;
			}

			/// <summary>
			/// Always a nullable integer schema, independent of the base field.
			/// </summary>
			public override MxFieldSchema CreateSchema(MxFunction fx, IAccessContext ctx, FieldCode code, MxFieldSchema bsch)
			{
				return new IntegerSchema(ctx, code, fx, bsch)
				{
					Nullable = true,
					Queryable = IntegerSchema.QueryOperators,
					Sortable = true
				};
			}

			/// <summary>
			/// An integer schema is kept and anything else is replaced, so this step never rejects
			/// the chain.
			/// </summary>
			public override bool CreateSchema(ref MxFieldSchema schema, MxFunction fx, IAccessContext ctx, FieldCode code, MxFieldSchema bsch)
			{
				if (!(schema is IntegerSchema))
				{
					schema = CreateSchema(fx, ctx, code, bsch);
				}

				return true;
			}

			internal override bool ApplyToColumns(ref List<SecureRecordBase.DataColumn> tokens, IAccessContext ctx, MxFieldSchema schema, string name, int count)
			{
				// With at least one column, the count is taken over tokens[0].Name; with a null or
				// empty list, the argument-free count template is used. The result does not allow
				// null.
				SecureRecordBase.DataColumn token = tokens != null && tokens.Count > 0 ? new SecureRecordBase.TablelessDataColumn(CountExpression(tokens[0].Name), name, count, SqlDbType.Int, false, -1)
					: new SecureRecordBase.TablelessDataColumn(CountExpression(null), name, count, SqlDbType.Int, false, -1);
				if (tokens != null)
				{
					tokens.Clear();
				}
				else
				{
					// A null list is replaced through ref, so ApplyFunclets and later steps see
					// the new list.
					tokens = new List<SecureRecordBase.DataColumn>();
				}

				tokens.Add(token);
				return true;
			}


			/// <summary>
			/// A null field name selects the argument-free template; any other name is formatted
			/// into the other one.
			/// </summary>
			internal static string CountExpression(string fieldName)
			{
				if (fieldName == null)
				{
					return StringTable.GetString(27601);
				}

				return string.Format(StringTable.GetString(27610), fieldName);
			}

			public static string[] SupportedVerbs = new string[]
			{
				StringTable.GetString(17424),
			};
		}

		/// <summary>
		/// Wraps the operand in a one-argument SQL function named by the verb, keeping the numeric
		/// kind of the base field.
		/// </summary>
		public class MathFunclet : Funclet
		{
			public static string[] SupportedVerbs = new string[]
			{
				StringTable.GetString(27629),
				StringTable.GetString(27626),
				StringTable.GetString(27639),
				StringTable.GetString(27644),
			};

			public string Verb
			{
				get { return _verb; }
				protected set { _verb = value; }
			}


			public MathFunclet(string op)
			{
				// Verb comes from the call name, so its first character is the '@'; later checks
				// compare it by exact equality.
				Verb = ModelHelpers.SysString.ToUpper(op);
			}

			/// <summary>
			/// Succeeds only for the four listed verbs and a non-empty body. The whole trimmed body
			/// is the remainder, so this step takes no options.
			/// </summary>
			public override bool ParseBody(string body, out string ext)
			{
				ext = null;
				if (string.IsNullOrEmpty(body))
				{
					return false;
				}

				if (Verb == StringTable.GetString(27629)
					|| Verb == StringTable.GetString(27626)
					|| Verb == StringTable.GetString(27639)
					|| Verb == StringTable.GetString(27644))
				{
					ext = body.Trim();
				}
				else
				{
					return false;
				}

				return true;
			}

			public override MxFieldSchema CreateSchema(MxFunction fx, IAccessContext ctx, FieldCode code, MxFieldSchema bsch)
			{
				// Base kinds are checked in order (currency, numeric, integer), and the first
				// match is copied into a nullable schema of the same kind.
				if (bsch is CurrencySchema nfi)
				{
					return new CurrencySchema(ctx, code, fx, bsch)
					{
						Nullable = true,
						Queryable = NumericSchema.QueryOperators,
						Sortable = true
					};
				}

				if (bsch is NumericSchema ncsi)
				{
					return new NumericSchema(ctx, code, fx, bsch)
					{
						Nullable = true,
						Queryable = NumericSchema.QueryOperators,
						Sortable = true
					};
				}

				if (bsch is IntegerSchema)
				{
					return new IntegerSchema(ctx, code, fx, bsch)
					{
						Nullable = true,
						Queryable = IntegerSchema.QueryOperators,
						Sortable = true
					};
				}

				// Only the third and fourth listed verbs also accept a string base; every other
				// base gives null.
				if (!ModelHelpers.SysString.Equal(Verb, new[] { StringTable.GetString(27639), StringTable.GetString(27644) }))
				{
					return null;
				}

				if (bsch is StringSchema)
				{
					return new StringSchema(ctx, code, fx, bsch)
					{
						Nullable = true,
						Queryable = StringSchema.QueryOperators,
						Sortable = true
					};
				}

				return null;
			}

			public override bool CreateSchema(ref MxFieldSchema schema, MxFunction fx, IAccessContext ctx, FieldCode code, MxFieldSchema bsch)
			{
				// Never replaces the schema. It accepts a currency, numeric or integer schema as
				// it is, accepts a string schema only for the third and fourth verbs, and rejects
				// everything else.
				if (!(schema is CurrencySchema) && !(schema is NumericSchema) && !(schema is IntegerSchema))
				{
					if (!ModelHelpers.SysString.Equal(Verb, new[] { StringTable.GetString(27639), StringTable.GetString(27644) }))
					{
						return false;
					}

					if (!(schema is StringSchema))
					{
						return false;
					}
				}
				return true;
			}

			/// <summary>
			/// Null or empty lists give false, as does an empty expression.
			/// </summary>
			internal override bool ApplyToColumns(ref List<SecureRecordBase.DataColumn> tokens, IAccessContext ctx, MxFieldSchema schema, string name, int count)
			{
				if (tokens == null)
				{
					return false;
				}

				switch (tokens.Count)
				{
					case 0:
						return false;
				}

				SecureRecordBase.DataColumn token0 = tokens[0];

				string sql = MathExpression(Verb, token0.Name);
				if (string.IsNullOrEmpty(sql))
				{
					return false;
				}

				SecureRecordBase.DataColumn token;
				if (Verb == StringTable.GetString(27629)
					|| Verb == StringTable.GetString(27626)
					|| Verb == StringTable.GetString(27639)
					|| Verb == StringTable.GetString(27644))
				{
					// The result keeps tokens[0]'s SQL type when it has one, otherwise it gets no
					// type, and it is marked as not allowing null.
					token = new SecureRecordBase.TablelessDataColumn(sql, name, count, token0.HasDbType ? (SqlDbType?) token0.DbType : null, false, -1);
				}
				else
				{
					return false;
				}

				tokens.Clear();
				tokens.Add(token);
				return true;
			}

			internal static string MathExpression(string verb, string fieldName)
			{
				// The verb without its first character, the '@', is the function name. Example:
				// verb "@X" over column C fills the template with "X" and "C".
				return string.Format(StringTable.GetString(31491), verb.Substring(1), fieldName);
			}

			private string _verb;
		}

		/// <summary>
		/// Reduces a date column to an integer part chosen by the verb.
		/// </summary>
		public class DateTimeFunclet : Funclet
		{
			public static string[] SupportedVerbs = new string[]
			{
				"@DAY", "@SDAY", "@DDAY", "@WEEK", "@MONTH", "@YEAR", "@FISCALYEAR"
			};

			public string Verb
			{
				get { return _verb; }
				protected set { _verb = value; }
			}

			public DateTimeFunclet(string op)
			{
				Verb = ModelHelpers.SysString.ToUpper(op);
			}

			/// <summary>
			/// The whole trimmed body is the remainder; an empty body or an unlisted verb fails.
			/// </summary>
			public override bool ParseBody(string body, out string ext)
			{
				if (string.IsNullOrEmpty(body))
				{
					ext = null;
					return false;
				}

				switch (Verb)
				{
					case "@DAY":
					case "@SDAY":
					case "@DDAY":
					case "@WEEK":
					case "@MONTH":
					case "@YEAR":
					case "@FISCALYEAR":
						ext = body.Trim();
						break;
					default:
						ext = null;
						return false;
				}

				return true;
			}

			public override MxFieldSchema CreateSchema(MxFunction fx, IAccessContext ctx, FieldCode code, MxFieldSchema bsch)
			{
				// Only a DateTimeSchema base is accepted, and the integer result takes over its
				// nullability.
				if (bsch is DateTimeSchema dsc)
				{
					return new IntegerSchema(ctx, code, fx, bsch)
					{
						Nullable = bsch.Nullable,
						Queryable = IntegerSchema.QueryOperators,
						Sortable = true
					};
				}

				return null;
			}

			public override bool CreateSchema(ref MxFieldSchema schema, MxFunction fx, IAccessContext ctx, FieldCode code, MxFieldSchema bsch)
			{
				// A date-time schema from the inner step is replaced with an integer one; any
				// other schema rejects the chain.
				if (schema is DateTimeSchema)
				{
					schema = new IntegerSchema(ctx, code, fx, bsch)
					{
						Nullable = bsch.Nullable,
						Queryable = IntegerSchema.QueryOperators,
						Sortable = true
					};
				}
				else
				{
					return false;
				}

				return true;
			}

			internal override bool ApplyToColumns(ref List<SecureRecordBase.DataColumn> tokens, IAccessContext ctx, MxFieldSchema schema, string name, int count)
			{
				if (tokens == null)
				{
					return false;
				}

				switch (tokens.Count)
				{
					case 0:
						return false;
				}

				SecureRecordBase.DataColumn token0 = tokens[0];
				// The first column needs a known SQL type. The expression is built before the type
				// is checked.
				if (!token0.HasDbType)
				{
					return false;
				}

				string sql = DateTimeExpression(Verb, token0.Name, ctx);
				if (sql == null)
				{
					return false;
				}

				SecureRecordBase.DataColumn token;
				// Only DateTime, DateTime2 and Date columns pass this step.
				switch (token0.DbType)
				{
					case SqlDbType.DateTime:
					case SqlDbType.DateTime2:
					case SqlDbType.Date:
						// The result is typed Int and keeps the source column's null setting.
						token = new SecureRecordBase.TablelessDataColumn(sql, name, count, SqlDbType.Int, token0.AllowNull, -1);
						break;
					default:
						return false;
				}

				tokens.Clear();
				tokens.Add(token);
				return true;
			}

			internal static string DateTimeExpression(string verb, string name, IAccessContext context)
			{
				string sql;
				switch (verb)
				{
					case "@DAY":
						sql = string.Format(StringTable.GetString(27461), name);
						break;
					case "@SDAY":
						sql = string.Format(StringTable.GetString(27473), name);
						break;
					case "@DDAY":
						sql = string.Format(StringTable.GetString(27502), name);
						break;
					case "@WEEK":
						sql = string.Format(StringTable.GetString(27513), name);
						break;
					case "@MONTH":
						sql = string.Format(StringTable.GetString(27409), name);
						break;
					case "@YEAR":
						sql = string.Format(StringTable.GetString(27427), name, context.FiscalStart);
						break;
					case "@FISCALYEAR":
						int fiscalStart = context.FiscalStart;
						sql = string.Format(StringTable.GetString(27267), name, fiscalStart);
						break;
					default:
						sql = null;
						break;
				}

				return sql;
			}

			private string _verb;
		}

		/// <summary>
		/// Applies a text operation chosen by the verb. One verb yields an integer and the others
		/// yield text, and some verbs carry one or two integer options after '#'.
		/// </summary>
		public class TextFunclet : Funclet
		{
			public static string[] SupportedVerbs = new string[]
			{
				StringTable.GetString(27221),
				StringTable.GetString(27325),
				StringTable.GetString(27323),
				StringTable.GetString(27229),
				StringTable.GetString(27227),
				StringTable.GetString(27234),
				StringTable.GetString(27241),
				StringTable.GetString(27250),
				StringTable.GetString(27202),
			};

			public string Verb
			{
				get { return _verb; }
				protected set { _verb = value; }
			}

			public int Number1
			{
				get { return _number1; }
				protected set { _number1 = value; }
			}

			public int Number2
			{
				get { return _number2; }
				protected set { _number2 = value; }
			}


			public TextFunclet(string op)
			{
				Verb = ModelHelpers.SysString.ToUpper(op);
				// Both options default to 0 and keep that value when the body does not supply
				// them.
				Number1 = 0;
				Number2 = 0;
			}

			public override bool ParseBody(string body, out string ext)
			{
				ext = null;
				if (string.IsNullOrEmpty(body))
				{
					return false;
				}

				try
				{
					var isConvert = ModelHelpers.SysString.Equal(Verb, new[] { StringTable.GetString(27325), StringTable.GetString(27323) });
					if (isConvert)
					{
						// For the second and third listed verbs, the body is "text#n", and the
						// last '#' splits off n into Number1. A trailing '#' leaves Number1 at 0.
						// With no '#', Substring(0, -1) throws, and the catch returns false.
						var balanced = body.LastIndexOf('#');
						if (balanced > 0 && balanced < (body.Length - 1))
						{
							if (!int.TryParse(body.Substring(balanced + 1), out var convert))
							{
								return false;
							}

							Number1 = convert;
						}

						ext = body.Substring(0, balanced).Trim();
					}
					else if (ModelHelpers.SysString.Equal(Verb, StringTable.GetString(27202)))
					{
						// For the last listed verb, the body is "text#a#b". Example "Name#2#5":
						// the '#' at 6 gives Number2 5, the '#' at 4 gives Number1 2, and "Name"
						// is the remainder. A body such as "text#5", with one '#', throws at
						// Substring(0, -1), so parsing fails.
						var balance1 = body.LastIndexOf('#');
						if (balance1 > 0 && balance1 < (body.Length - 1))
						{
							if (!int.TryParse(body.Substring(balance1 + 1), out int count))
							{
								return false;
							}

							Number2 = count;
						}

						var balance0 = body.LastIndexOf('#', balance1 - 1);
						if (balance0 > 0 && balance0 < (body.Length - 1))
						{
							if (!int.TryParse(body.Substring(balance0 + 1, balance1 - balance0 - 1), out int shave))
							{
								return false;
							}

							Number1 = shave;
						}

						ext = body.Substring(0, balance0).Trim();
					}
					else
					{
						ext = body.Trim();
					}
				}
				catch
				{
					return false;
				}

				return true;
			}

			public override MxFieldSchema CreateSchema(MxFunction func, IAccessContext ctx, FieldCode code, MxFieldSchema bsch)
			{
				// Requires a string base field; anything else gives null.
				if (!(bsch is StringSchema bss))
				{
					return null;
				}

				return CreateTextSchema(func, ctx, code, bsch);
			}

			/// <summary>
			/// The verb's result schema over text, with bsch as its base field.
			/// </summary>
			private MxFieldSchema CreateTextSchema(MxFunction func, IAccessContext ctx, FieldCode code, MxFieldSchema bsch)
			{
				// The first listed verb is the only one yielding an integer, keeping the base
				// field's nullability; all others give a nullable string.
				if (Verb == StringTable.GetString(27221))
				{
					return new IntegerSchema(ctx, code, func, bsch)
					{
						Nullable = bsch.Nullable,
						Queryable = IntegerSchema.QueryOperators,
						Sortable = true
					};
				}

				return new StringSchema(ctx, code, func, bsch)
				{
					Nullable = true,
					Queryable = StringSchema.QueryOperators,
					Sortable = true
				};
			}

			/// <summary>
			/// Works on the text the inner step gives, whatever the base field's kind, as
			/// ApplyToColumns works on the inner step's column.
			/// </summary>
			public override bool CreateSchema(ref MxFieldSchema schema, MxFunction func, IAccessContext ctx, FieldCode code, MxFieldSchema bsch)
			{
				// Only a string schema from the inner step is accepted, and the new schema is
				// still built over bsch.
				if (schema is StringSchema)
				{
					schema = CreateTextSchema(func, ctx, code, bsch);
				}
				else
				{
					return false;
				}

				return true;
			}

			internal override bool ApplyToColumns(ref List<SecureRecordBase.DataColumn> tokens, IAccessContext ctx, MxFieldSchema schema, string name, int count)
			{
				if (tokens == null)
				{
					return false;
				}

				switch (tokens.Count)
				{
					case 0:
						return false;
				}

				SecureRecordBase.DataColumn token0 = tokens[0];
				string sql = TextExpression(Verb, Number1, Number2, token0.Name);
				if (sql == null)
				{
					return false;
				}

				SecureRecordBase.DataColumn token;
				// Only character column types produce a result. The integer verb yields Int; every
				// other verb yields VarChar with the source length. Both keep the source's null
				// setting.
				switch (token0.DbType)
				{
					case SqlDbType.Char:
					case SqlDbType.NChar:
					case SqlDbType.NVarChar:
					case SqlDbType.VarChar:
						if (Verb == StringTable.GetString(27221))
						{
							token = new SecureRecordBase.TablelessDataColumn(sql, name, count, SqlDbType.Int, token0.AllowNull, -1);
						}
						else
						{
							token = new SecureRecordBase.TablelessDataColumn(sql, name, count, SqlDbType.VarChar, token0.AllowNull, token0.Length);
						}

						break;
					default:
						token = null;
						break;
				}

				if (token == null)
				{
					return false;
				}

				tokens.Clear();
				tokens.Add(token);
				return true;
			}

			internal static string TextExpression(string verb, int number1, int number2, string name)
			{
				string sql;
				// The convert pair pass the verb without its first character, plus Number1.
				if (verb == StringTable.GetString(27325) || verb == StringTable.GetString(27323))
				{
					sql = string.Format(StringTable.GetString(27259), name, verb.Substring(1), number1);
				}
				else if (verb == StringTable.GetString(27229))
				{
					sql = string.Format(StringTable.GetString(27145), name);
				}
				else if (verb == StringTable.GetString(27227) || verb == StringTable.GetString(27234))
				{
					// The fifth and sixth verbs share a template with the seventh and eighth. The
					// first pair pass the verb without its first character; the second pair drop
					// the first three.
					sql = string.Format(StringTable.GetString(27163), name, verb.Substring(1));
				}
				else if (verb == StringTable.GetString(27221))
				{
					sql = string.Format(StringTable.GetString(27180), name);
				}
				else if (verb == StringTable.GetString(27241) || verb == StringTable.GetString(27250))
				{
					sql = string.Format(StringTable.GetString(27163), name, verb.Substring(3));
				}
				else if (verb == StringTable.GetString(27202))
				{
					// The last verb passes its name without the first character and both numeric
					// options.
					sql = string.Format(StringTable.GetString(27189), name, verb.Substring(1), number1, number2);
				}
				else
				{
					sql = null;
				}

				return sql;
			}

			private string _verb;

			private int _number1;

			private int _number2;
		}

		/// <summary>
		/// Computes the distance from a location column to a fixed point given in the call.
		/// </summary>
		public class GeoFunclet : Funclet
		{
			public static string[] SupportedVerbs = new string[]
			{
				"@DISTANCE"
			};

			public string Verb
			{
				get { return _verb; }
				protected set { _verb = value; }
			}

			public double Latitude
			{
				get { return _latitude; }
				protected set { _latitude = value; }
			}

			public double Longitude
			{
				get { return _longitude; }
				protected set { _longitude = value; }
			}


			public GeoFunclet(string op)
			{
				Verb = ModelHelpers.SysString.ToUpper(op);
				Latitude = 0;
				Longitude = 0;
			}

			/// <summary>
			/// Builds the step with the point already set, without going through ParseBody.
			/// </summary>
			internal GeoFunclet(string verb, double lat, double lon)
			{
				Verb = ModelHelpers.SysString.ToUpper(verb);
				Latitude = lat;
				Longitude = lon;
			}


			public override bool ParseBody(string body, out string ext)
			{
				ext = null;
				if (string.IsNullOrEmpty(body))
				{
					return false;
				}

				try
				{
					var isConvert = ModelHelpers.SysString.Equal(Verb, "@DISTANCE");
					if (isConvert)
					{
						// Body form is "location#lat#lon". The point is parsed and written to SQL
						// with the invariant culture.
						var balanced = body.LastIndexOf('#');
						if (balanced > 0 && balanced < (body.Length - 1))
						{
							if (!double.TryParse(body.Substring(balanced + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out var val))
							{
								return false;
							}

							Longitude = val;
						}

						// Example "Loc#37.5#127.0": the last '#' gives Longitude 127.0, the one
						// before it gives Latitude 37.5, and "Loc" is the remainder. A body with
						// only one '#' throws at Substring(0, -1), and parsing fails.
						var balance0 = body.LastIndexOf('#', balanced - 1);
						if (balance0 > 0 && balance0 < (body.Length - 1))
						{
							if (!double.TryParse(body.Substring(balance0 + 1, balanced - balance0 - 1), NumberStyles.Float, CultureInfo.InvariantCulture, out var val))
							{
								return false;
							}

							Latitude = val;
						}

						ext = body.Substring(0, balance0).Trim();
					}
					else
					{
						ext = body.Trim();
					}
				}
				catch
				{
					return false;
				}

				return true;
			}

			public override MxFieldSchema CreateSchema(MxFunction func, IAccessContext ctx, FieldCode code, MxFieldSchema bsch)
			{
				// Accepts only a GeoLocationSchema base and gives a nullable numeric schema for
				// @DISTANCE.
				if (!(bsch is GeoLocationSchema bss))
				{
					return null;
				}

				if (Verb == "@DISTANCE")
				{
					return new NumericSchema(ctx, code, func, bsch)
					{
						Nullable = true,
						Queryable = NumericSchema.QueryOperators,
						Sortable = true
					};
				}

				return null;
			}

			public override bool CreateSchema(ref MxFieldSchema schema, MxFunction func, IAccessContext ctx, FieldCode code, MxFieldSchema bsch)
			{
				// A numeric schema from the inner step is rebuilt from bsch rather than from the
				// current schema; any other schema rejects the chain.
				if (schema is NumericSchema)
				{
					schema = CreateSchema(func, ctx, code, bsch);
				}
				else
				{
					return false;
				}

				return true;
			}

			internal override bool ApplyToColumns(ref List<SecureRecordBase.DataColumn> tokens, IAccessContext ctx, MxFieldSchema schema, string name, int count)
			{
				if (tokens == null)
				{
					return false;
				}

				switch (tokens.Count)
				{
					case 0:
						return false;
				}

				SecureRecordBase.DataColumn token0 = tokens[0];
				string sql = GeoExpression(token0.Name, Verb, Latitude, Longitude);
				if (sql == null)
				{
					return false;
				}

				SecureRecordBase.DataColumn token;
				// Only a Structured source column gives a result: a Decimal column keeping the
				// source's null setting.
				switch (token0.DbType)
				{
					case SqlDbType.Structured:
						if (Verb == "@DISTANCE")
						{
							token = new SecureRecordBase.TablelessDataColumn(sql, name, count, SqlDbType.Decimal, token0.AllowNull, -1);
						}
						else
						{
							token = null;
						}

						break;
					default:
						token = null;
						break;
				}

				if (token == null)
				{
					return false;
				}

				tokens.Clear();
				tokens.Add(token);
				return true;
			}

			internal static string GeoExpression(string name, string verb, double lat, double lon)
			{
				string sql;
				// The column name, latitude and longitude fill the template in that order; other
				// verbs give null.
				if (verb == "@DISTANCE")
				{
					sql = string.Format(StringTable.GetString(27082), name, lat.ToString(CultureInfo.InvariantCulture), lon.ToString(CultureInfo.InvariantCulture));
				}
				else
				{
					sql = null;
				}

				return sql;
			}

			private string _verb;

			private double _latitude;

			private double _longitude;
		}


		private string _name;

		private string _innerCode;

		private IAccessContext _context;
		/// <summary>
		/// Funclets in evaluation order, innermost call first, as ParseFuncletChain fills it.
		/// </summary>
		internal List<Funclet> Funclets;
	}
}
