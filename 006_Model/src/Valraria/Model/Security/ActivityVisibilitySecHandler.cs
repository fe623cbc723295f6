/*
 * Activity visibility records pass every type-level create, read, update and delete check here, so
 * the outcome rests entirely on the descriptor-level access lists checked by SecHandler2LvlBase,
 * whose overrides below simply defer to it.
 */
namespace Valraria.Model.Security {
    public sealed class ActivityVisibilitySecHandler : SecHandler2LvlBase {
		public ActivityVisibilitySecHandler(ISecContext ctx) : base(ctx) { }

		protected override bool OnCreate() {
			return true;
		}
        protected override bool OnRead() {
			return true;
		}
		protected override bool OnRead(ISecDescriptor2Lvl sd) {
			return base.OnRead(sd);
		}

		protected override bool OnUpdate() {
			return true;
		}
		protected override bool OnUpdate(ISecDescriptor2Lvl sd) {
			return base.OnUpdate(sd);
		}

		protected override bool OnDelete() {
			return true;
		}
		protected override bool OnDelete(ISecDescriptor2Lvl sd) {
			return base.OnDelete(sd);
		}
	}
}
