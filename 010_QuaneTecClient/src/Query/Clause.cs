/*
 * Base of query clauses, holding only the operator string OP.
 */
namespace QuaneTec.Client.Query
{
    public abstract class Clause
    {
        public string OP { get; protected set; }

        public Clause(string op)
        {
            OP = op;
        }
    }
}
