/*
 * Splits a template string into a queue of typed sequences: literal text, fields written {%name%},
 * statements closed by @} and functions written {{...}}. Parse scans character by character and
 * finds each closed block. It asks ProcessSequence to classify the block, then either folds it
 * back into the surrounding text or enqueues it on its own. Classification checks names against
 * the given schema. Every field it resolves is also recorded in Scope and FieldCodes, so all three
 * collections describe the last template parsed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Valraria.Model
{
	#region sequences

	/// <summary>
	/// One piece of a parsed template, holding its raw text and its kind; the one-argument
	/// constructor marks it as plain text.
	/// </summary>
	public class Sequence
	{
		private SequenceType _type;
		private string _value;

		public SequenceType Type { get => _type; set => _type = value; }
		public string Value { get => _value; set => _value = value; }

		public Sequence(string value) { Type = SequenceType.String; Value = value; }
		public Sequence(string value, SequenceType type) { Type = type; Value = value; }
	}
	#endregion

	/// <summary>
	/// Base class for all smart template parsers
	/// </summary>
	public abstract class ParserBase
	{
		#region properties

		/// <summary>
		/// Output of Parse in template order; Parse clears it before filling it.
		/// </summary>
		public Queue<Sequence> Sequences;

		#endregion

		#region methods

		/// <summary>
		/// Default constructor
		/// </summary>
		public ParserBase()
		{
			Sequences = new Queue<Sequence>();
		}

		/// <summary>
		///  Determines if its a field or function
		/// </summary>
		/// <param name="sequence"></param>
		/// <returns></returns>
		protected abstract void ProcessSequence(string sequence, out SequenceType type);

		/// <summary>
		/// Parses a template
		/// </summary>
		/// <param name="template"></param>
		public abstract void Parse(string template);
		#endregion
		
	}

	/// <summary>
	/// Template parser for smart templates 
	/// </summary>
	public class Parser : ParserBase
	{
		#region properties

		/// <summary>
		/// Field names referenced by the last parse, in first-seen order without duplicates;
		/// multi-value fields used in if statements carry their default property.
		/// </summary>
		public List<string> Scope { get; protected set; }

		/// <summary>
		/// Maps "&lt;schema code id&gt;.&lt;field&gt;" to the UDF type id of that field, or to 0
		/// for other fields; the first registration of a key wins.
		/// </summary>
		public Dictionary<string, int> FieldCodes { get; protected set; }

		public MxMultiValueSchema Schema { get; protected set; }

		/// <summary>
		/// Names accepted as built-in functions, matched exactly and case-sensitively after the {%
		/// %} wrapper is stripped.
		/// </summary>
		private readonly List<string> _functions = new List<string> { "Today", "EntityId" };

		#endregion

		#region methods

		/// <summary>
		/// Default constructor
		/// </summary>
		/// <param name="schema"></param>
		public Parser(MxMultiValueSchema schema)
		{
			Schema = schema;
			Scope = new List<string>();
			FieldCodes = new Dictionary<string, int>();
		}

		/// <summary>
		///  Determines if its a field or function
		/// </summary>
		/// <param name="sequence"></param>
		/// <returns></returns>
		protected override void ProcessSequence(string sequence, out SequenceType type)
		{
			// extracting the field or function name from the sequence
			string parsed = ParseSequence(sequence);
			// Statements and functions that match no branch below keep this value, so Parse treats
			// them as ordinary text.
			type = SequenceType.String;

			if(IsField(sequence))
			{
				if (ProcessField(parsed))
				{
					type = SequenceType.Field;
					return;
				}
				if (IsBuildInFunction(parsed))
				{
					type = SequenceType.BuiltInFunction;
					return;
				}
				else
				{
					// A {%...%} block naming neither a schema field nor a built-in becomes None,
					// which Parse still enqueues as its own sequence rather than merging it into
					// text.
					type = SequenceType.None;
					return;
				}
			}
			else if (IsStatement(sequence))
			{
				// if begin if
				if (parsed.StartsWith("@if"))
				{
					// Substring(3) keeps the text past "@if"; only the operator and left operand
					// are checked.
					if (ValideIfStatement(parsed.Substring(3)))
					{
						type = SequenceType.BeginIf;
						return;
					}
					type = SequenceType.String;
					return;
				}
				// if else if
				if(parsed.StartsWith("@elseif"))
				{
					if(ValideIfStatement(parsed.Substring(7)))
					{
						type = SequenceType.ElseIf;
						return;
					}
					type = SequenceType.String;
					return;
				}
				// if else
				if (ModelHelpers.EqualSys(parsed, "@else"))
				{
					type = SequenceType.Else;
					return;
				}
				// if end if
				if (ModelHelpers.EqualSys(parsed, "@endif"))
				{
					type = SequenceType.EndIf;
					return;
				}
			}
			else if(IsFunction(sequence))
			{
				// datediff
				if (parsed.StartsWith("DateDiff"))
				{
					// Substring(8) drops "DateDiff" and leaves "(a, b)" for the argument check.
					if (ValidateDateDiff(parsed.Substring(8)))
					{
						type = SequenceType.DateDiff;
						return;
					}

					type = SequenceType.String;
					return;
				}

				// addition
				if (parsed.StartsWith("Plus"))
				{
					if (ValidateArithmetic(parsed.Substring(4)))
					{
						type = SequenceType.Plus;
						return;
					}

					type = SequenceType.String;
					return;
				}

				// deduction
				if (parsed.StartsWith("Minus"))
				{
					if (ValidateArithmetic(parsed.Substring(5)))
					{
						type = SequenceType.Minus;
						return;
					}

					type = SequenceType.String;
					return;
				}
			}
		}

		/// <summary>
		/// Parses a template
		/// </summary>
		/// <param name="template"></param>
		public override void Parse(string template)
		{
			StringBuilder builder = new StringBuilder();
			// Resetting all three collections means the results reflect only this template; a null
			// template throws at template.Length.
			Sequences.Clear();
			Scope.Clear();
			FieldCodes.Clear();
			int i = 0;
			while (i < template.Length)
			{
				// A function opener is exactly two braces: "{{{" does not start one at this
				// position, and at least one character must follow "{{".
				bool isFunction = template[i] == '{' && i + 2 < template.Length && template[i + 1] == '{' && template[i + 2] != '{';

				if(isFunction || (template[i]=='{' && i+1<template.Length && template[i+1]=='%') || (template[i] == '{' && i+1 < template.Length && template[i+1] == '@'))
				{
					bool valid = false;
					int initial = i;
					// For {% and {@ the block ends at the same marker followed by '}'; meeting
					// another opener of the same kind first makes the block invalid. The i !=
					// initial test keeps the opener itself from counting as that second opener.
					if(template[i+1] == '%' || template[i + 1] == '@')
					{
						var op = template[i + 1];
						for (; i + 1 < template.Length; i++)
						{
							if (template[i] == op && template[i + 1] == '}')
							{
								valid = true;
								break;
							}
							else if (template[i] == '{' && template[i + 1] == op && i != initial)
							{
								valid = false;
								break;
							}
						}
					}
					else if(template[i+1]=='{')
					{
						for (; i + 1 < template.Length; i++)
						{
							if (template[i] == '}' && template[i + 1] == '}')
							{
								valid = true;
								break;
							}
							else if (template[i] == '{' && template[i + 1] == '{' && i != initial)
							{
								valid = false;
								break;
							}
						}
					}

					// On failure only the opening brace is emitted as text and scanning resumes at
					// the next character, so a well-formed block further on can still be found.
					if(!valid)
					{
						i = initial;
						builder.Append(template[i]);
					}
					else
					{
						// extract the field name
						i = i + 1;
						string entireSequence = template.Substring(initial, i - initial + 1);
						SequenceType type; 
						ProcessSequence(entireSequence, out type);
						
						// Blocks classified as String stay in the builder, so they join the
						// neighbouring text in one literal sequence.
						if(type == SequenceType.String)
						{
							builder.Append(entireSequence);
						}
						else
						{
							// Pending text is flushed first so the queue keeps template order; for
							// example "Hi {%Name%}!" yields "Hi ", then the field, then "!".
							if (builder.Length > 0 )
							{
								Sequences.Enqueue(new Sequence(builder.ToString()));
								builder.Clear();
							}

							Sequences.Enqueue(new Sequence(entireSequence, type));
						}
					}
				}
				else
				{
					builder.Append(template[i]);
				}
				i++;
			}

			if (builder.Length > 0)
				Sequences.Enqueue(new Sequence(builder.ToString(), SequenceType.String));
			
		}
		
		#endregion

		#region subfunctions
		public string ParseOP(string s)
		{
			// Order matters: two-character operators are tested before < and >, so "x >= 3" yields
			// ">=" and not ">"; text with no operator gives an empty string.
			if (s.Contains("==")) return "==";
			else if(s.Contains("!=")) return "!=";
			else if(s.Contains(">=")) return ">=";
			else if(s.Contains("<=")) return "<=";
			else if(s.Contains("<")) return "<";
			else if(s.Contains(">")) return ">";

			return string.Empty;
		}

		public string ParseSequence(string s)
		{
			// Drops the two-character opener and closer, then trims: "{% Name %}" gives "Name".
			return s.Substring(2, s.Length - 4).Trim();
		}

		public bool IsField(string s)
		{
			if (s.StartsWith("{%") && s.EndsWith("%}"))
				return true;

			return false;
		}

		public bool IsStatement(string s)
		{
			if (s.StartsWith("{@") && s.EndsWith("}"))
				return true;

			return false;
		}

		public bool IsFunction(string s)
		{
			if (s.StartsWith("{{") && s.EndsWith("}}"))
				return true;

			return false;
		}

		protected bool ProcessField(string s, bool forIfStatement = false)
		{
			// The schema indexer is queried with the name exactly as written; a null result means
			// the name is not a field.
			MxFieldSchema schema = Schema[s];

			if (schema != null)
			{
				// Removes everything up to and including the first "<code id>." in the name,
				// matched case-insensitively, before it is recorded.
				TrimEntityName(Schema.Code.ID, ref s);
				AddScope(schema, s, forIfStatement);
				AddFieldCode(schema, s);
				return true;
			}

			return false;
		}

		protected void TrimEntityName(string ename, ref string v)
		{
			int index = v.IndexOf(ename + ".", StringComparison.OrdinalIgnoreCase);
			if (index >= 0)
			{
				// Example: code id "Doc" and "Doc.Title": the index is 0, Substring(3) gives
				// ".Title", and the dot is then removed to leave "Title".
				v = v.Substring(index + ename.Length);
				if (v.StartsWith("."))
					v = v.Substring(1);
			}
		}

		protected void AddScope(MxFieldSchema fsch, string scode, bool forIfStatement = false)
		{
			if (fsch as MxMultiValueSchema != null)
				scode = forIfStatement ? string.Format("{0}.{1}", scode, ((MxMultiValueSchema) fsch).DefaultProperty) : string.Format("{0}", scode);

			if (!Scope.Contains(scode)) Scope.Add(scode);
		}

		protected void AddFieldCode(MxFieldSchema fsch, string scode)
		{
			scode = string.Format("{0}.{1}", Schema.Code.ID, scode);

			if (!FieldCodes.ContainsKey(scode))
			{
				if (fsch.Code is UdfFieldCode)
					FieldCodes.Add(scode, ((UdfFieldCode) fsch.Code).TypeId);
				else
					FieldCodes.Add(scode, 0);
			}
		}

		protected bool IsBuildInFunction(string s)
		{
			return _functions.Contains(s);
		}

		protected bool ValidateFieldOrBuildinFunction(string s, bool ifStatement = false)
		{
			if(IsField(s))
			{
				s = ParseSequence(s);
				if (ProcessField(s, ifStatement))
					return true;

				// A wrapped built-in such as {%Today%} is accepted only after the field lookup
				// fails.
				return IsBuildInFunction(s);
			}

			return false;
		}

		protected bool ValidateFieldOrNumeric(string s)
		{
			if (IsField(s))
				return ProcessField(ParseSequence(s));

			decimal number;

			// Bare numbers are accepted through Decimal.TryParse using the current culture;
			// built-in functions are not accepted here.
			return Decimal.TryParse(s, out number);
		}
		protected bool ValideIfStatement(string s)
		{
			string op = ParseOP(s);

			if (!string.IsNullOrEmpty(op))
			{
				// The left operand is the text before the first occurrence of the operator and
				// must be a {%...%} field or built-in; for example " {%Amount%} >= 100" gives
				// "{%Amount%}".
				string left = s.Substring(0, s.IndexOf(op)).Trim();
				return ValidateFieldOrBuildinFunction(left, true);
			}
		
			return false;
		}

		protected bool ValidateDateDiff(string s)
		{
			if(s.StartsWith("("))
			{
				if(s.EndsWith(")"))
				{
					// getting what's inside of the parenthesis
					string arguments = s.TrimStart('(').TrimEnd(')');

					if(arguments.Contains(','))
					{
						// The split happens at the first comma: "({%Start%}, {%Today%})" gives
						// "{%Start%}" and "{%Today%}", and any further commas stay in the second
						// argument.
						string arg1 = arguments.Substring(0, arguments.IndexOf(',')).Trim();
						string arg2 = arguments.Substring(arguments.IndexOf(',') + 1, arguments.Length - arguments.IndexOf(',') - 1).Trim();

						// A field in the first argument is registered in Scope and FieldCodes even
						// when the second argument then fails.
						if (ValidateFieldOrBuildinFunction(arg1))
							return ValidateFieldOrBuildinFunction(arg2);
						else
							return false;
					}
				}
			}

			return false;
		}

		protected bool ValidateArithmetic(string s)
		{
			if (s.StartsWith("("))
			{
				if (s.EndsWith(")"))
				{
					// getting what's inside of the parenthesis
					string arguments = s.TrimStart('(').TrimEnd(')');

					if (arguments.Contains(','))
					{
						string arg1 = arguments.Substring(0, arguments.IndexOf(',')).Trim();
						string arg2 = arguments.Substring(arguments.IndexOf(',') + 1, arguments.Length - arguments.IndexOf(',') - 1).Trim();

						// Each argument may be a field or a decimal literal, for example
						// "({%Price%}, 1.5)".
						if (ValidateFieldOrNumeric(arg1))
							return ValidateFieldOrNumeric(arg2);
						else
							return false;
					}
				}
			}

			return false;
		}
		#endregion
	}
}
