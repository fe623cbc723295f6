using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Valraria.Model
{
    /// <summary>
    /// Field schema
    /// </summary>
    public class ResourceEnumField : MxEnum2List<ResourceEnumSchema, ResourceSchema, ResourceObject> 
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="schema"></param>
        public ResourceEnumField( ResourceEnumSchema schema ) : base( schema ) {}
        /// <summary>
        /// Converts this object to a collection of resoure keys.
        /// </summary>
        public IEnumerable<ResourceKey> Keys { get { return this.Where( c => c.Key.HasValue ).Select( c => c.Key ); } }
    }
}
