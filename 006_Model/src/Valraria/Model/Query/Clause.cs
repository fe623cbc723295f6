/*
 * Roots of the query clause hierarchy. Clause holds the operator text and the operator vocabulary.
 * FieldClause adds the FieldCode of the field being tested, plus an abstract GetSchema that each
 * typed clause answers with its own schema.
 */
using System;

namespace Valraria.Model.Query
{
    public abstract class Clause
    {
        /// <summary>
        /// Operator text exactly as given to the constructor; it is a public field and is not
        /// checked against the arrays below.
        /// </summary>
        public string OP;

        public Clause(string op)
        {
            this.OP = op;
        }

        /// <summary>
        /// The default throws, so XML round-tripping works only for subclasses that override both
        /// ToXml and ParseXml.
        /// </summary>
        public virtual string ToXml()
        {
            throw new NotImplementedException("Cannot convert this clause to XML");
        }
        public virtual void ParseXml(string xml)
        {
            throw new NotImplementedException("Cannot overwrite this clause from XML");
        }

        /// <summary>
        /// Thirteen field operators, four fieldless operators and four logical connectors, all in
        /// lower case.
        /// </summary>
        public static readonly string[] FieldOperators = { "=", "<>", ">", ">=", "<", "<=", "like", "not like", "begin", "not begin", "between", "not between", "in" };
        public static readonly string[] FieldlessOperators = { "is null", "is not null", "not exists", "exists" };
        public static readonly string[] LogicalOperators = { "and", "or", "and not", "or not" };

        // The field operators by name.
        public const string EQUAL = "=";
        public const string Equal = EQUAL;
        public const string NotEqual = "<>";
        public const string LESS_OR_EQUAL = "<=";
        public const string GREATER_OR_EQUAL = ">=";
        public const string IN = "in";
        /// <summary>Matches the records outside the uid scope of the clause.</summary>
        public const string UID_SCOPE_NOT_HIT = "not in";

        /// <summary>
        /// Nested aliases for the same equality operator strings.
        /// </summary>
        public static class Comparison
        {
            public const string Equal = EQUAL;
            public const string NotEqual = Clause.NotEqual;
        }
    }

    public abstract class FieldClause : Clause
    {
        /// <summary>
        /// Set once by the constructor; the protected setter lets subclasses change it.
        /// </summary>
        public FieldCode Code { get; protected set; }

        public FieldClause(string op, FieldCode code) : base(op)
        {
            this.Code = code;
        }

        public abstract MxFieldSchema GetSchema();

    }
}
