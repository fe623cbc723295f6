/*
 * Makes phone log entries read-only at the type level: the read check returns true, while the
 * create, update and delete checks return false.
 */
namespace Valraria.Model.Security {
    public sealed class PhoneLogSecHandler : SecHandlerBase {
        public PhoneLogSecHandler(ISecContext sctx) : base(sctx) { }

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
