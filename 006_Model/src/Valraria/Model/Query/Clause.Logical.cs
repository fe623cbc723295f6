/*
 * Groups child clauses under a conjunction operator, and its static Simplify methods reshape such
 * trees. Equality and hashing ignore the order of children, so two groups with the same operator
 * and matching children compare equal. Simplify recursively drops single-child levels and empty
 * groups. Simplify<C, T> also merges same-field equality clauses under And, and same-field
 * inequality clauses under Or, into one clause of type C.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace Valraria.Model.Query
{
    public class LogicalClause : Clause
    {
        #region Construction

        /// <summary>
        /// Reads through Clauses, so checking it also creates the list when none exists.
        /// </summary>
        public Boolean HasValue => (Clauses.Count > 0);

        /// <summary>
        /// Null until it is first read through Clauses or set by a constructor that takes children.
        /// </summary>
        protected List<Clause> clauses;

        public List<Clause> Clauses
        {
            get {
                if (clauses == null)
                {
                    clauses = new List<Clause>();
                }
                return clauses;
            }
        }

        public LogicalClause(string op) : base(op)
        {
            clauses = null;
        }
        /// <summary>
        /// Copies the given children into a new list; a null sequence throws ArgumentNullException.
        /// </summary>
        public LogicalClause(string op, IEnumerable<Clause> ops) : base(op)
        {
            clauses = new List<Clause>(ops);
        }

        public LogicalClause(string op, params Clause[] ops) : base(op)
        {
            clauses = new List<Clause>(ops);
        }

        #endregion

        public override string ToXml()
        {
            return null;
        }

        public override void ParseXml(string xml)
        {

        }
        
        #region Equality

        public override bool Equals(object obj)
        {
            LogicalClause o = obj as LogicalClause;

            if (o == null)
            {
                return false;
            }

            if (OP != o.OP)
            {
                return false;
            }

            // Reading Clauses on both sides creates any missing list, so the fields read below are
            // non-null.
            if (Clauses.Count != o.Clauses.Count)
            {
                return false;
            }

            if (clauses.Count == 0)
            {
                return true;
            }

            // Each child must have an equal somewhere in the other list, checked in both
            // directions, so order does not matter.
            foreach (Clause c in clauses)
            {
                if (!o.clauses.Exists(p => p.Equals(c)))
                {
                    return false;
                }
            }

            foreach (Clause c in o.clauses)
            {
                if (!clauses.Exists(p => p.Equals(c)))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Adds up the hashes of the distinct children, so order does not change the sum, in line
        /// with Equals; then it mixes in OP. Example: child hashes 5 and 7 give 19 + 12 = 31, then
        /// 31 * 31 + OP's hash. An empty group hashes to 0.
        /// </summary>
        public override int GetHashCode()
        {

            if (HasValue)
            {
                unchecked
                {
                    var c = 19;

                    foreach (Clause o in clauses.Distinct())
                    {
                        c += o.GetHashCode();
                    }

                    if (OP != null)
                        c = (c * 31) + OP.GetHashCode();

                    return c;
                }
            }
            return 0;
        }

        #endregion

        /// <summary>
        /// Non-logical clauses come back unchanged. A group with more than one child is rebuilt
        /// with the same operator from its simplified non-null children; the loop body always
        /// returns, so it runs once. If several children remain, the rebuilt group is returned; a
        /// single survivor replaces the group, and none gives null. Example: And(Or(a), b) becomes
        /// And(a, b) because Or(a) reduces to a.
        /// </summary>
        public static Clause Simplify(Clause q)
        {   
            if (q is LogicalClause logical)
            {
                // remove any level of logical conjunctions
                // that have only one level
                int i = logical.Clauses.Count;
                int g = 1;
                while (i > g)
                {
                    var simplified = new LogicalClause(logical.OP);
                    foreach (Clause c in logical.Clauses)
                    {
                        if (c != null)
                        {
                            var s = Simplify(c);
                            if (s != null) simplified.Clauses.Add(s);
                        }
                    }
                    if (simplified.Clauses.Count == logical.Clauses.Count)
                    {
                        return simplified;
                    }
                    if (simplified.Clauses.Count > 1)
                    {
                        return simplified;
                    }
                    if (simplified.Clauses.Count == 1)
                    {
                        return simplified.Clauses[0];
                    }
                    return null;
                }
                // for single item conj return statement
                if (logical.Clauses.Count == 1)
                {
                    // A one-child group is replaced by its simplified child; an empty group
                    // becomes null.
                    return Simplify(logical.Clauses[0]);
                }
                return null;
            }        
    
            return q;
        }

        /// <summary>
        /// Works like Simplify, but leaf clauses of type C that use "=" under And, or "&lt;&gt;"
        /// under Or, are grouped by the field ID in Code.FID. The first clause for each field is
        /// kept, and each later one hands its Items to that clause's AddValues, so the kept input
        /// clause is changed in place. Merged clauses are added after the other children. Example:
        /// And(f = 1, f = 2, g) yields And(g, f), where the first f clause has received the second
        /// one's items.
        /// </summary>
        public static Clause Simplify<C, T>(Clause q)
            where C : ValueClause<T>
            where T : IValue
        {
            if (q is LogicalClause logical)
            {
                var keyed = new Dictionary<string, C>(32);

                // remove any level of logical conjunctions
                // that have only one level
                int i = logical.Clauses.Count;
                int g = 1;
                while (i > g)
                {
                    var simplified = new LogicalClause(logical.OP);
                    foreach (var c in logical.Clauses)
                    {
                        if (c != null)
                        {
                            if (((logical.OP == Conjunction.And && c.OP == Operator.EqualTo)
                                || (logical.OP == Conjunction.Or && c.OP == Operator.NotEqualTo))
                                && c is C dsq)
                            {
                                C t;
                                var fid = dsq.Code.FID;
                                if (keyed.TryGetValue(fid, out t))
                                {
                                    t.AddValues(dsq.Items);
                                }
                                else
                                {
                                    keyed.Add(fid, dsq);
                                }
                            }
                            else
                            {
                                var s = Simplify<C, T>(c);
                                if (s != null) simplified.Clauses.Add(s);
                            }
                        }
                    }

                    foreach (var kvp in keyed)
                    {
                        simplified.Clauses.Add(kvp.Value);
                    }

                    // A merge shrinks the count, so merged results come back through the later
                    // checks.
                    if (simplified.Clauses.Count == logical.Clauses.Count)
                    {
                        return simplified;
                    }
                    if (simplified.Clauses.Count > 1)
                    {
                        return simplified;
                    }
                    if (simplified.Clauses.Count == 1)
                    {
                        return simplified.Clauses[0];
                    }
                    return null;
                }
                // for single item conj return statement
                if (logical.Clauses.Count == 1)
                {
                    return Simplify<C, T>(logical.Clauses[0]);
                }
                return null;
            }
            return q;
        }
    }
}
