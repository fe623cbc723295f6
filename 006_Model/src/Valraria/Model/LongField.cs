/*
 * Subclasses LongValue unchanged; LongSchema.CreateObject returns it whenever the requested type
 * is not ILongValue.
 */
namespace Valraria.Model
{
    public class LongField : LongValue
    {
        /// <summary>
        /// Starts unset, since the base constructor stores null as the value.
        /// </summary>
        public LongField(LongSchema schema)
            : base(schema)
        { }
    }
}
