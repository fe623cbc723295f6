namespace Valraria.Model.Query
{
    /// <summary>
    /// Represents a clause based on users, containing a schema and user references, used for queries on user fields
    /// </summary>
    public class UserClause : ValueClause<IUserObject>
    {
        /// <summary>
        /// Gets the user schema for building queries
        /// </summary>
        public UserSchema Schema { get; protected set; }
        
        /// <summary>
        /// Gets the user schema
        /// </summary>
        /// <returns>UserSchema object</returns>
        public override MxFieldSchema GetSchema() { return this.Schema; }
        
        /// <summary>
        /// Creates a user clause with one or no UID key parameters
        /// </summary>
        /// <param name="op">Comparison operator</param>
        /// <param name="sch">User schema</param>
        public UserClause(string op, UserSchema sch) : base(op, sch.Code) { Schema = sch; }
        
        /// <summary>
        /// Creates a user clause with one UID key parameter
        /// </summary>
        /// <param name="op">Comparison operator</param>
        /// <param name="sch">User schema</param>
        /// <param name="obj">First parameter</param>
        public UserClause(string op, UserSchema sch, IUserObject obj) : base(op, sch.Code, obj) { Schema = sch; }

        /// <summary>
        /// Creates a user clause with two UID key parameters
        /// </summary>
        /// <param name="op">Comparison operator</param>
        /// <param name="sch">User schema</param>
        /// <param name="lb">First parameter</param>
        /// <param name="ub">Second parameter</param>
        public UserClause(string op, UserSchema sch, IUserObject lb, IUserObject ub) : base(op, sch.Code, lb, ub) { Schema = sch; }

        /// <summary>
        /// Creates a user clause with multiple UID key parameters
        /// </summary>
        /// <param name="op">Comparison operator</param>
        /// <param name="sch">User schema</param>
        /// <param name="items">Collection of parameters</param>
        public UserClause(string op, UserSchema sch, System.Collections.Generic.IEnumerable<IUserObject> items) : base(op, sch.Code, items) { Schema = sch; }

        /// <summary>
        /// Converts current clause into a human-readable format
        /// </summary>
        /// <returns>The name, operator and parameters of clause</returns>
        public override string ToString()
        {
            // The text shows only the operator and the schema code. The selected users are not
            // printed, so clauses on the same field with different users look alike. Look at the
            // items when the actual parameters are needed.
            return string.Format("(USR {0} {1})", OP, Schema.Code.ToString());
        }
    }
}
