using Valraria.Model.Access;
using Valraria.Model.Query;
using System;
using System.Linq;
using System.Text;

namespace Valraria.Model
{
    /// <summary>
    /// Resolves custom record keys to entities, reading from the store on every call.
    /// </summary>
    public abstract class CustomMutableTarget : MutableTarget
    {
        #region Private Properties
        private CustomSchema schema;
        #endregion

        #region Protected Members
        /// <summary>
        /// This is created by your derived class, and could be, e.g., the connection pool to a Valraria database.
        /// </summary>
        protected Func<ICustomSearcher> searcherCreator;
        #endregion

        #region Public Properties
        /// <summary>
        /// Return the schema that identifies this kind of Valraria entity.
        /// </summary>
        public CustomSchema Schema
        {
            get
            {
                return schema;
            }

            protected set
            {
                schema = value;
            }
        }
        #endregion

        /// <summary>
        /// Constructor for the CustomMutableTarget class.
        /// </summary>
        /// <param name="schema">The schema of the entity whose content is under mutation.</param>
        /// <param name="searcherCreator">It should create and return an object that can perform a searches over entity data. This is typically provided as a lambda that writes a closure atop a source connection.</param>
        public CustomMutableTarget(CustomSchema schema, Func<ICustomSearcher> searcherCreator) : base("Custom", "CustomMutableTarget")
        {
            this.Schema = schema;
            this.searcherCreator = searcherCreator;
        }

        /// <summary>
        /// Assess whether this IMutableObjectTarget can produce an IMutableObject for this object or anchor.
        /// </summary>
        /// <param name="o">A candidate for mutation.</param>
        /// <returns>True if this implementation can produce an IMutableObject suitable for bidirectional observation of this object or anchor. False either if the above are wrong type or unsuitable, or if this instance is not dispatcher of the object or anchor in question.</returns>
        public override bool CanHandle(Mutable o)
        {
            // The object's type decides when the object is present, otherwise the anchor's type
            // decides.
            return o.Object != null ? o.Object is ICustomObject : (o.Anchor is CustomKey);
        }

        /// <summary>
        /// Resolve an anchor to an entity corresponding to it.
        /// </summary>
        /// <param name="o">The candidate whose anchor identifies an entity as it resides in this store.</param>
        /// <param name="scope">The scope in which the entity is read.</param>
        /// <returns>An entity data object, or null if the given anchor is not known to this store.</returns>
        public override IValue Search(Mutable o, IScope scope)
        {
            CustomKey key = o.Anchor as CustomKey;

            using (ICustomSearcher srch = searcherCreator())
            {
                Clause clause = new MxEntityKeyClause("EQUAL_TO", (KeySchema)Schema[StringTable.GetString(16879)], key);

                // At most one row is requested. A failed read returns null.
                if (srch.Read(Schema, scope, clause, 1))
                    return srch.FirstOrDefault();
            }
            return null;
        }

    }
}
