namespace Valraria.Model.Query
{
    /// <summary>
    /// Represents a clause based on security group, containing a schema and security groups, used for queries on security groups
    /// </summary>
    public class SecGroupClause : ValueClause<ISecGroupObject>
    {
        /// <summary>        
        /// Gets the security group schema for building queries
        /// </summary>
        public SecGroupSchema Schema { get; protected set; }
        
        /// <summary>
        /// Gets the security group schema
        /// </summary>
        /// <returns>SecGroupSchema object</returns>
        public override MxFieldSchema GetSchema() { return this.Schema; }
        
        /// <summary>
        /// Creates a security group clause with one or no UID key parameters
        /// </summary>
        /// <param name="op">Comparison operator</param>
        /// <param name="sch">Security group schema</param>
        public SecGroupClause(string op, SecGroupSchema sch) : base(op, sch.Code) { Schema = sch; }
        
        /// <summary>
        /// Creates a security group clause with one UID key parameter
        /// </summary>
        /// <param name="op">Comparison operator</param>
        /// <param name="sch">Security group schema</param>
        /// <param name="obj">First parameter</param>
        public SecGroupClause(string op, SecGroupSchema sch, ISecGroupObject obj) : base(op, sch.Code, obj) { Schema = sch; }

        /// <summary>
        /// Creates a security group clause with two UID key parameters
        /// </summary>
        /// <param name="op">Comparison operator</param>
        /// <param name="sch">Security group schema</param>
        /// <param name="lb">First parameter</param>
        /// <param name="ub">Second parameter</param>
        public SecGroupClause(string op, SecGroupSchema sch, ISecGroupObject lb, ISecGroupObject ub) : base(op, sch.Code, lb, ub) { Schema = sch; }

        /// <summary>
        /// Creates a security group clause with multiple UID key parameters
        /// </summary>
        /// <param name="op">Comparison operator</param>
        /// <param name="sch">Security group schema</param>
        /// <param name="items">Collection of parameters</param>
        public SecGroupClause(string op, SecGroupSchema sch, System.Collections.Generic.IEnumerable<ISecGroupObject> items) : base(op, sch.Code, items) { Schema = sch; }

        /// <summary>
        /// Converts current clause into a human-readable format
        /// </summary>
        /// <returns>The name, operator and parameters of clause</returns>
        public override string ToString()
        {
            // The text shows only the operator and the schema code. The selected groups are not
            // printed, so two clauses on the same field with different groups read the same. Use
            // ToXml or the items themselves when the parameters matter, for example when comparing
            // or logging clauses.
            return string.Format("(SECGRP {0} {1})", OP, Schema.Code.ToString());
        }
    }
}
