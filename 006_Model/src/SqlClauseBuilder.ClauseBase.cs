/*
 * Turns a single-column field clause into SQL text by dispatching on the clause's operator. It
 * handles a pair of single-value operators, a pair of range operators, a pair of list operators,
 * and any other operator with one value. Each value is handed to the shared SqlClauseBuilder as a
 * typed parameter, and the parameter text that comes back is formatted into the clause together
 * with the column name. Failures set LastErrorCode and return null rather than throwing; the
 * inherited GetSql turns that null into a QueryFieldSqlException. Derived builders can override
 * HasValue and the Build methods to change how values and empty values are rendered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;

using Valraria.Model;
using Valraria.Model.Query;

internal abstract partial class SqlClauseBuilder : SecureRecordBase
{
    /// <summary>
    /// A base class for clause builders that generate a clause based on a single column.
    /// </summary>
    /// <typeparam name="T0">The type of the FieldClause-derieved object. For example: ValueClause&lt;IIntegerValue>.</typeparam>
    /// <typeparam name="T1">The field value type used in the FieldClause-derieved object. For example: IIntegerValue.</typeparam>
    public abstract partial class ClauseBase<T0, T1>
        :
        FieldClauseBase<T0>
        where T0 : ValueClause<T1>
        where T1 : IValue
    {
        /// <summary>
        /// ColumnNullable starts out true for every builder, while ColumnName and ColumnDbType
        /// drive every clause and parameter built later.
        /// </summary>
        protected ClauseBase(SqlClauseBuilder access, string columnName, SqlDbType columnDbType)
            :
            base(access)
        {
            ColumnName = columnName;
            ColumnDbType = columnDbType;
            ColumnNullable = true;
        }

        public override bool ValidateClause(T0 constraint)
        {
            // A builder without a column name cannot render any clause, so validation stops here
            // with NotSupportedFieldQuery before the base operator check runs.
            if (string.IsNullOrEmpty(ColumnName))
            {
                return SetError(ErrorCode.NotSupportedFieldQuery);
            }
            return base.ValidateClause(constraint);
        }

        public override string GetClause(T0 c)
        {
            string clause = null;

            // For the single-value pair, one item with a value becomes a comparison, and one empty
            // item or no items becomes the empty-value clause. More than one item is a syntax
            // error.
            if (ModelHelpers.SysString.Equals(c.OP, StringTableLoader.GetString(18245), StringTableLoader.GetString(18241)))
            {
                if (c.Count == 1)
                {
                    clause =
                        HasValue(c.Value)
                        ? BuildComparison(c.OP, c.Value, c)
                        : GetEmptyClause(c.OP, c);
                }
                else
                if (c.Count == 0)
                {
                    clause = GetEmptyClause(c.OP, c);
                }
                else
                {
                    LastErrorCode = ErrorCode.QueryInvalidSyntax;
                }
            }
            else
            if (ModelHelpers.SysString.Equals(c.OP, StringTableLoader.GetString(31543), StringTableLoader.GetString(31550)))
            {
                // A range needs exactly two items with both bounds set; a missing bound is a
                // syntax error, not an open range.
                if ((c.Count == 2) && HasValue(c.LowerItem) && HasValue(c.UpperItem))
                {
                    clause = BuildBetween(c.OP, c.LowerItem, c.UpperItem, c);
                }
                else
                {
                    LastErrorCode = ErrorCode.QueryInvalidSyntax;
                }
            }
            else
            if (ModelHelpers.SysString.Equals(c.OP, StringTableLoader.GetString(18253), StringTableLoader.GetString(18249)))
            {
                if (c.Count > 0)
                {
                    // When some list items are empty, the set items go into the list clause and
                    // the empty case becomes its own clause. The two are joined with a separator
                    // chosen by whether the operator has a prefix, so items {5, empty} give the
                    // list clause for 5 plus the empty-value clause. If every item is empty,
                    // BuildInList returns null, but the empty clause can still carry the result.
                    if (c.Items.Any(HasNoValue))
                    {
                        string inClause = BuildInList(c.OP, c.Items.Where(IsValueSet), c);
                        string emptyClause = GetEmptyClause(c.OP, c);
                        // The combination fails only when both parts are null.
                        if ((inClause != null) || (emptyClause != null))
                        {
                            clause = SqlClauseBuilder.JoinWithSeparatorParams(
                                ClauseVisitor.HasPrefix(c.OP) ? StringTableLoader.GetString(34658) : StringTableLoader.GetString(32897),
                                false,
                                new string[] { inClause, emptyClause });
                        }
                        else
                        {
                            LastErrorCode = ErrorCode.QueryInvalidSyntax;
                        }
                    }
                    else
                    {
                        clause = BuildInList(c.OP, c.Items, c);
                    }
                }
                else
                {
                    LastErrorCode = ErrorCode.QueryInvalidSyntax;
                }
            }
            else
            if (c.Count == 1)
            {
                // Any other operator is treated as a single-value comparison, and BuildComparison
                // rejects operators it does not know.
                if (HasValue(c.Value))
                {
                    clause = BuildComparison(c.OP, c.Value, c);
                }
                else
                {
                    LastErrorCode = ErrorCode.QueryInvalidSyntax;
                }
            }
            else
            {
                LastErrorCode = ErrorCode.QueryInvalidSyntax;
            }
            return clause;
        }

        /// <summary>
        /// Overridable so that a derived builder can decide what counts as an empty value for its
        /// type.
        /// </summary>
        protected virtual bool HasValue(T1 value)
        {
            return ModelHelpers.HasValue(value);
        }

        /// <summary>
        /// Each list operator shares the empty-value format of its single-value counterpart, so the
        /// two pairs map onto just two formats. Any other operator sets QueryInvalidSyntax.
        /// </summary>
        protected virtual string GetEmptyClause(string op, T0 c)
        {
            string clause = null;
            if ((op == StringTableLoader.GetString(18245)) || (op == StringTableLoader.GetString(18253)))
            {
                clause = string.Format(StringTableLoader.GetString(188276), ColumnName);
            }
            else
            if ((op == StringTableLoader.GetString(18241)) || (op == StringTableLoader.GetString(18249)))
            {
                clause = string.Format(StringTableLoader.GetString(188281), ColumnName);
            }
            else
            {
                LastErrorCode = ErrorCode.QueryInvalidSyntax;
            }
            return clause;
        }

        protected virtual string BuildComparison(string op, T1 operand, T0 c)
        {
            // Registers the operand as a parameter of the column's SqlDbType using its key value
            // and TableAlias, then formats the clause around the parameter text that is returned.
            return BuildComparison(op, SqlValueFormatter.AddTypedParameter(ColumnDbType, GetKeyValue(operand), TableAlias), c);
        }

        /// <summary>
        /// List operators use the same format as their single-value counterparts, and four further
        /// operators each have their own format.
        /// </summary>
        protected virtual string BuildComparison(string op, string operand, T0 c)
        {
            string clause = null;
            if ((op == StringTableLoader.GetString(18245)) || (op == StringTableLoader.GetString(18253)))
            {
                clause = string.Format(StringTableLoader.GetString(87471), ColumnName, operand);
            }
            else
            if ((op == StringTableLoader.GetString(18241)) || (op == StringTableLoader.GetString(18249)))
            {
                clause = string.Format(StringTableLoader.GetString(188170), ColumnName, operand);
            }
            else
            if (op == StringTableLoader.GetString(31430))
            {
                clause = string.Format(StringTableLoader.GetString(188190), ColumnName, operand);
            }
            else
            if (op == StringTableLoader.GetString(31426))
            {
                clause = string.Format(StringTableLoader.GetString(188193), ColumnName, operand);
            }
            else
            if (op == StringTableLoader.GetString(31438))
            {
                clause = string.Format(StringTableLoader.GetString(188213), ColumnName, operand);
            }
            else
            if (op == StringTableLoader.GetString(31434))
            {
                clause = string.Format(StringTableLoader.GetString(188216), ColumnName, operand);
            }
            else
            {
                LastErrorCode = ErrorCode.QueryInvalidSyntax;
            }
            return clause;
        }

        protected virtual string BuildBetween(string op, T1 lower, T1 upper, T0 c)
        {
            // Unlike BuildComparison, both bounds are registered with string-table values in the
            // position where BuildComparison passes TableAlias.
            return BuildBetween(op, SqlValueFormatter.AddTypedParameter(ColumnDbType, GetKeyValue(lower), StringTableLoader.GetString(188108)), SqlValueFormatter.AddTypedParameter(ColumnDbType, GetKeyValue(upper), StringTableLoader.GetString(188104)), c);
        }

        protected virtual string BuildBetween(string op, string lower, string upper, T0 c)
        {
            string clause = null;
            if (op == StringTableLoader.GetString(31543))
            {
                clause = string.Format(StringTableLoader.GetString(188116), ColumnName, lower, upper);
            }
            else
            if (op == StringTableLoader.GetString(31550))
            {
                clause = string.Format(StringTableLoader.GetString(188141), ColumnName, lower, upper);
            }
            else
            {
                // An unknown range operator reports QueryInvalidOperator, whereas the other
                // builders report QueryInvalidSyntax.
                LastErrorCode = ErrorCode.QueryInvalidOperator;
            }
            return clause;
        }

        protected virtual string BuildInList(string op, IEnumerable<T1> values, T0 c)
        {
            // The first flag records whether the opening has been written. The first item writes
            // the operator-specific opening with the column name, each later item is preceded by a
            // separator, and the closing is appended after the loop, so three values give opening,
            // p1, sep, p2, sep, p3, closing.
            bool first = true;
            StringBuilder sb = new StringBuilder(512);
            foreach (var v in values)
            {
                if (first)
                {
                    if (op == StringTableLoader.GetString(18253))
                    {
                        sb.AppendFormat(StringTableLoader.GetString(132942), ColumnName);
                    }
                    else
                    if (op == StringTableLoader.GetString(18249))
                    {
                        sb.AppendFormat(StringTableLoader.GetString(144440), ColumnName);
                    }
                    else
                    {
                        // An operator that is not a list operator aborts at the first item, and
                        // any text built so far is discarded.
                        LastErrorCode = ErrorCode.QueryInvalidSyntax;
                        return null;
                    }
                    first = false;
                }
                else
                {
                    sb.Append(StringTableLoader.GetString(30457));
                }
                sb.Append(SqlValueFormatter.AddTypedParameter(ColumnDbType, GetKeyValue(v), TableAlias));
            }
            // An empty sequence never writes the opening, so it is a syntax error; GetClause
            // relies on this null when every item is empty.
            if (first)
            {
                LastErrorCode = ErrorCode.QueryInvalidSyntax;
                return null;
            }
            else
            {
                sb.Append(StringTableLoader.GetString(145223));
            }
            return sb.ToString();
        }

        /// <summary>
        /// These are method-group helpers for the LINQ filters in GetClause, and both go through
        /// the virtual HasValue so that overrides apply.
        /// </summary>
        private bool HasNoValue(T1 value)
        {
            return !HasValue(value);
        }

        private bool IsValueSet(T1 value)
        {
            return HasValue(value);
        }
    }
}
