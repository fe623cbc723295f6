using Valraria.Model.Access;
using Valraria.Model.Query;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Valraria.Model
{
    /// <summary>
    /// Resolves lead keys, one at a time or as a set, without caching.
    /// </summary>
    public abstract class LeadMutableTarget : MutableTarget
    {
        #region Private Properties
        private LeadSchema schema;
        #endregion

        #region Protected Members
        /// <summary>
        /// This is created by your derived class, and could be, e.g., the connection pool to a Valraria database.
        /// </summary>
        protected Func<ILeadSearcher> searcherCreator;
        #endregion

        #region Public Properties
        /// <summary>
        /// Return the schema that identifies this kind of Valraria entity.
        /// </summary>
        public LeadSchema Schema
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
        /// Constructor for the LeadMutableTarget class.
        /// </summary>
        /// <param name="schema">The schema of the entity whose content is under mutation.</param>
        /// <param name="searcherCreator">It should create and return an object that can perform a searches over entity data. This is typically provided as a lambda that writes a closure atop a source connection.</param>
        public LeadMutableTarget(LeadSchema schema, Func<ILeadSearcher> searcherCreator) : base("Lead", "Lead")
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
            return o.Object != null ? o.Object is ILeadObject : (o.Anchor is LeadKey);
        }

        /// <summary>
        /// Resolve an anchor to an entity corresponding to it.
        /// </summary>
        /// <param name="o">The candidate whose anchor identifies an entity as it resides in this store.</param>
        /// <param name="scope">The scope in which the entity is read.</param>
        /// <returns>An entity data object, or null if the given anchor is not known to this store.</returns>
        public override IValue Search(Mutable o, IScope scope)
        {
            LeadKey key = o.Anchor as LeadKey;

            using (ILeadSearcher srch = searcherCreator())
            {
                Clause clause = new MxEntityKeyClause("EQUAL_TO", (KeySchema)Schema[StringTable.GetString(16879)], key);

                // At most one row is requested. A failed read returns null.
                if (srch.Read(Schema, scope, clause, 1))
                    return srch.FirstOrDefault();
            }
            return null;
        }

        /// <summary>
        /// Search the persistent store for objects identified by the keys in the enumerable field.
        /// </summary>
        /// <param name="fld">The field to search for.</param>
        /// <param name="scope">The scope in which the entities are read.</param>
        /// <returns>An IEnumerable containing references to found entities, or null if the field is unsearchable for any reason.</returns>
        public override IEnumerable<IValue> Search(MutableEnumField fld, IScope scope)
        {
            IEnumerable<LeadKey> keys = MutableEnumField.GetKeys<LeadKey>(fld);

            // An empty or null key set returns null without opening a searcher.
            if (keys != null && keys.Count() > 0)
            {
                using (ILeadSearcher srch = searcherCreator())
                {
                    Clause clause = new MxEntityKeyClause("IN_RANGE", (KeySchema)Schema[StringTable.GetString(16879)], keys);

                    // A limit of 0 is passed for the multi-key read, and the results are copied to
                    // a list before the searcher is disposed.
                    if (srch.Read(Schema, scope, clause, 0))
                        return srch.ToList();
                }
            }

            return null;
        }
    }
}
