/*
 * Clause that combines child clauses under one operator string.
 */
using System;
using System.Collections.Generic;

namespace QuaneTec.Client.Query
{
    public class LogicalClause : Clause
    {
        public List<Clause> Clauses
        {
            get; protected set;
        }

        /// <summary>
        /// Copies the given clauses into a new list, so later changes to the passed array do not
        /// alter Clauses.
        /// </summary>
        public LogicalClause(string op, params Clause[] clauses) : base(op)
        {
            Clauses = new List<Clause>();
            Clauses.AddRange(clauses);
        }

        public LogicalClause(string op, IEnumerable<Clause> clauses) : base(op)
        {
            Clauses = new List<Clause>();
            Clauses.AddRange(clauses);
        }

        /// <summary>
        /// Short debug text in which up to two children are shown in full, each wrapped in braces.
        /// For example, op "AND" with three children gives "AND [{first}, ...Count=3]".
        /// </summary>
        public override string ToString()
        {
            switch (Clauses.Count)
            {
                case 0: return $"{OP} []";
                case 1: return $"{OP} [{{{Clauses[0].ToString()}}}]";
                case 2: return $"{OP} [{{{Clauses[0].ToString()}}}, {{{Clauses[1].ToString()}}}]";
                default: return $"{OP} [{{{Clauses[0].ToString()}}}, ...Count={Clauses.Count}]";
            }
        }
    }
}
