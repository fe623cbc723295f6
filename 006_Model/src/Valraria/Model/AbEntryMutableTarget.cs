using Valraria.Model.Access;
using Valraria.Model.Query;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Valraria.Model
{
    /// <summary>
    /// Resolves address book entry keys to entities and caches the results per instance.
    /// </summary>
    public abstract class AbEntryMutableTarget : MutableTarget
    {
        #region Private Properties
        private AbEntrySchema schema;
        #endregion

        #region Protected Members
        /// <summary>
        /// This is created by your derived class, and could be, e.g., the connection pool to a Valraria database.
        /// </summary>
        protected Func<IAbEntrySearcher> searcherCreator;
        protected AbEntryObjectCache<IAbEntryObject> cache;
        #endregion

        #region Public Properties
        /// <summary>
        /// Return the schema that identifies this kind of Valraria entity.
        /// </summary>
        public AbEntrySchema Schema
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
        /// Constructor for the AbEntryMutableTarget class.
        /// </summary>
        /// <param name="schema">The entity whose content is under mutation.</param>
        /// <param name="searcherCreator">It should create and return an object that can perform a searches over entity data. This is typically provided as a lambda that writes a closure atop a source connection.</param>
        public AbEntryMutableTarget(AbEntrySchema schema, Func<IAbEntrySearcher> searcherCreator) : base("AB Entry", "AbEntry")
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
            // A present object decides by its type. Only when the object is null is the anchor key
            // consulted.
            return o.Object != null ? o.Object is IAbEntryObject : (o.Anchor is AbEntryKey);
        }

        /// <summary>
        /// Resolve an anchor to an entity corresponding to it.
        /// </summary>
        /// <param name="o">The candidate whose anchor identifies an entity as it resides in this store.</param>
        /// <param name="scope">The scope in which the entity is read.</param>
        /// <returns>An entity data object, or null if the given anchor is not known to this store.</returns>
        public override IValue Search(Mutable o, IScope scope)
        {
            // A non-AbEntryKey anchor becomes a null key here.
            AbEntryKey key = o.Anchor as AbEntryKey;

            // The cache is created on first use, so the first search always goes to the store.
            if (cache == null)
                cache = new AbEntryObjectCache<IAbEntryObject>();
            else if (cache.Get(key, out IAbEntryObject cached))
                return cached;

            using (IAbEntrySearcher srch = searcherCreator())
            {
                // Execute the query.
                Clause clause = new MxEntityKeyClause("EQUAL_TO", (KeySchema)Schema[StringTable.GetString(16879)], key);

                // Results are cached only when the read succeeds. A miss records the key itself,
                // so later lookups for it can come from the cache.
                if (srch.Read(Schema, scope, clause, 1))
                {
                    IAbEntryObject foundEnt = srch.FirstOrDefault();
                    if (foundEnt != null)
                        cache.Add(foundEnt);
                    else
                        cache.Add(key);
                    return foundEnt;
                }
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
            IEnumerable<AbEntryKey> keys = MutableEnumField.GetKeys<AbEntryKey>(fld);

            // An empty or null key set returns null without opening a searcher.
            if (keys != null && keys.Count() > 0)
            {
                using (IAbEntrySearcher srch = searcherCreator())
                {
                    // Execute the query.
                    Clause clause = new MxEntityKeyClause("IN_RANGE", (KeySchema)Schema[StringTable.GetString(16879)], keys);
                    // A limit of 0 is passed for the multi-key read, unlike the 1 used for a
                    // single key.
                    if (srch.Read(Schema, scope, clause, 0))
                        return srch.ToList();
                }
            }
            return null;
        }
    }
}
