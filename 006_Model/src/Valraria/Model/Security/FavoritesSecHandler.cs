/*
 * Favorites pass every type-level check. Update and delete on a descriptor pass for holders of the
 * override flag, while read and create keep the base access-list rules unchanged.
 */
namespace Valraria.Model.Security {
    public sealed class FavoritesSecHandler : SecHandler2LvlBase {
		public FavoritesSecHandler(ISecContext ctx) : base(ctx) { }

		protected override bool OnCreate() {
			return true;
		}
		protected override bool OnRead() {
			return true;
		}
		protected override bool OnUpdate() {
			return true;
		}
		protected override bool OnUpdate(ISecDescriptor2Lvl sd) {
			// Without the flag a FullAccess match is required.
			if (SC.Privilege.AllowModifyOtherUsersPrivateEntries)
				return true;

			return base.OnUpdate(sd);
		}
		protected override bool OnDelete() {
			return true;
		}
		protected override bool OnDelete(ISecDescriptor2Lvl sd) {
			if (SC.Privilege.AllowModifyOtherUsersPrivateEntries)
				return true;

			return base.OnDelete(sd);
		}
	}
}
