using System;
using System.Linq;
using System.Text;

using Valraria.Model;
using Valraria.Model.Query;

internal abstract partial class SqlClauseBuilder : SecureRecordBase
{
    /// <summary>
    /// A base clause builder for a single field.  The builder given at construction is used
    /// to obtain the parameter text for the field value.
    /// </summary>
    internal abstract class FieldClauseBase<T0>
        where T0 : FieldClause
    {
        /// <summary>
        /// The error code from the last operation.
        /// </summary>
        public ErrorCode LastErrorCode { get; protected set; }
        /// <summary>
        /// The allowed list of operators; when not set, the queryable operators of the field schema are used.
        /// </summary>
        public string[] Operators { get; set; }

        /// <summary>
        /// This builder produces the parameter text for every value placed in a clause.
        /// </summary>
        protected SqlClauseBuilder SqlValueFormatter;

        public FieldClauseBase(SqlClauseBuilder access)
        {
            SqlValueFormatter = access;
        }

        /// <summary>
        /// Creates an SQL clause. There is no need to call ValidateClause since this function
        /// will also do that.
        /// </summary>
        /// <param name="c">The field clause to process.</param>
        /// <exception cref="QueryFieldSqlException"></exception>
        public string GetSql(T0 c)
        {
            // Validation runs first, so GetClause never sees an operator outside the allowed list.
            if (!ValidateClause(c))
            {
                throw new QueryFieldSqlException(LastErrorCode, c);
            }
            string clause = GetClause(c);
            if (clause == null)
            {
                throw new QueryFieldSqlException(LastErrorCode, c);
            }
            return clause;
        }

        public string AppendSql(StringBuilder s, T0 c)
        {
            if (!ValidateClause(c))
            {
                throw new QueryFieldSqlException(LastErrorCode, c);
            }
            string clause = GetClause(c);
            if (clause == null)
            {
                throw new QueryFieldSqlException(LastErrorCode, c);
            }
            s.Append(clause);
            return clause;
        }

        public string FormatSql(string format, T0 c, params object[] pms)
        {
            if (!ValidateClause(c))
            {
                throw new QueryFieldSqlException(LastErrorCode, c);
            }
            string clause = GetClause(c);
            if (clause == null)
            {
                throw new QueryFieldSqlException(LastErrorCode, c);
            }
            // The clause goes in as format argument 0 and the caller's arguments follow from 1 on;
            // for example, with pms {a, b}, {0} is the clause, {1} is a and {2} is b.
            object[] final = new object[pms.Length + 1];
            int ptr = 0 + 1;
            final[0] = clause;
            foreach (var pm in pms) final[ptr++] = pm;
            return string.Format(format, final);
        }

        /// <summary>
        /// Checks whether the operator of the field clause is among the allowed operators.
        /// When no operators are set, the queryable operators of the field schema are used;
        /// when there are none either, every operator is allowed.
        /// </summary>
        /// <param name="constraint">The field clause to check.</param>
        /// <returns>true if the check is pass, false otherwise.</returns>
        public virtual bool ValidateClause(T0 constraint)
        {
            // Operators set on the builder take precedence over the schema's own list.
            string[] operators = Operators ?? constraint.GetSchema().Queryable;
            // A null or empty list allows every operator; only a non-empty list that lacks the
            // operator records an error.
            return
                (operators == null)
                ? true
                    : (operators.Length == 0)
                        ? true
                        : (operators.Contains(constraint.OP)
                            ? true
                            : SetError(ErrorCode.QueryInvalidOperator));
        }

        /// <summary>
        /// Returns a clause as SQL language.
        /// </summary>
        /// <param name="c">The field clause to use to create the clause.</param>
        /// <returns>The clause, or null when it cannot be created.</returns>
        public abstract string GetClause(T0 c);

        protected bool SetSuccess(ErrorCode e = ErrorCode.Ok)
        {
            LastErrorCode = e;
            return true;
        }

        protected bool SetError(ErrorCode e)
        {
            LastErrorCode = e;
            return false;
        }

        /// <summary>
        /// Joins the values with the separator.
        /// </summary>
        public static string CombineClauses(string separator, bool enclose, params string[] values)
        {
            // The values are passed on in the order given.
            return SqlClauseBuilder.JoinWithSeparator(separator, enclose, System.Linq.Enumerable.AsEnumerable(values));
        }
    }
}
