/*
 * Defines the base for schemas that hold named sub-properties. GetProperty first tries the
 * abstract lookup TryGetProperty and, only if that finds nothing, calls EnsureProperty, which each
 * subclass implements to create the missing property schema on demand.
 */
using System.Linq.Expressions;
using Valraria;
using Valraria.Data;
using Valraria.Model.ValueTypes;
using Valraria.Model.Query;
using Valraria.Model.Access;
using Access = Valraria.Model.Security;

namespace Valraria.Model
{
    /// <summary>
    /// Declaration of MxMultiValueBaseSchema abstract class.
    /// </summary>
    public abstract class MxMultiValueBaseSchema : MxFieldSchema
    {
        //
        // Constructors and destructor
        //

        /// <summary>
        /// Basic constructor
        /// </summary>
        public MxMultiValueBaseSchema(IAccessContext ctx, FieldCode code) : base(ctx, code)
        {
        }

        public MxMultiValueBaseSchema(IAccessContext ctx, FieldCode code, string name) : base(ctx, code, name)
        {
        }

        //
        // Public methods
        //

        public MxFieldSchema GetProperty(string fcode)
        {
            MxFieldSchema ps;
            if(TryGetProperty(fcode, out ps))
                return ps;

            // Reached only after the lookup failed. EnsureProperty is internal, so code outside
            // the assembly gets on-demand creation only through this method.
            return EnsureProperty(fcode);
        }

        //
        // Abstract methods
        //
        public abstract bool TryGetProperty(string fcode, out MxFieldSchema psch);

        /// <summary>
        /// Implementations may create and register the property before returning it. They may
        /// return null when nothing could be created.
        /// </summary>
        internal abstract MxFieldSchema EnsureProperty(string fcode);
    }
}
