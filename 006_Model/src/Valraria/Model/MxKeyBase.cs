/*
 * Adds an entity type to a key that the constructors set, with Unknown when none is given; Clear
 * defers entirely to the base and leaves the entity type unchanged.
 */
using Newtonsoft.Json;

namespace Valraria.Model {
    public abstract class MxKeyBase: MxKey 
    {
        public EntityType EntityType { get; protected set; }

        protected MxKeyBase()
            :base()
        {
            EntityType = EntityType.Unknown;
        }

        protected MxKeyBase( EntityType entityType )
            : base()
        {
            EntityType = entityType;
        }

        public MxKeyBase( MxFieldSchema schema )
            : base( schema )
        {
            EntityType = EntityType.Unknown;
        }

        public MxKeyBase(KeySchema schema, EntityType entityType)
            : base(schema)
        {
            EntityType = entityType;
        }

        public override void Clear()
        {
            base.Clear();
        }
    }
}
