/*
 * Fixes interaction permissions regardless of the context's privileges: reading always returns
 * true, while create, update and delete always return false, so interactions are read-only through
 * this handler.
 */
namespace Valraria.Model.Security
{
    public sealed class InteractionSecHandler : SecHandlerBase
    {
        public InteractionSecHandler(ISecContext sctx) : base(sctx) { }
        
        protected override bool OnCreate()
        {
            return false;
        }
        protected override bool OnRead()
        {
            return true;
        }
        protected override bool OnUpdate()
        {
            return false;
        }
        protected override bool OnDelete()
        {
            return false;
        }
    }
}
