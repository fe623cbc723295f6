/*
 * Favorite lists pass every type-level check. Update and delete on a descriptor pass outright for
 * holders of the override flag, while read and create keep the base list rules with no bypass.
 */
namespace Valraria.Model.Security {
    public sealed class FavoriteListSecHandler : SecHandler2LvlBase {
		public FavoriteListSecHandler(ISecContext ctx) : base(ctx) { }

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
			// Without the flag the user needs a FullAccess match.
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
