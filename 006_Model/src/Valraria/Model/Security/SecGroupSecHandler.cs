/*
 * Security group access uses the user group privilege flags for create, update and delete, while
 * read has no type-level gate. Update and delete on a descriptor pass for holders of the override
 * flag; read and create keep the base access-list rules.
 */
namespace Valraria.Model.Security {
    public sealed class SecGroupSecHandler : SecHandler2LvlBase {
		public SecGroupSecHandler(ISecContext ctx) : base(ctx) { }

		protected override bool OnCreate() {
			if (!SC.Privilege.InsertUserGroup) return false;
			return true;
		}
		protected override bool OnRead() {
			return true;
		}
		protected override bool OnUpdate() {
			if (!SC.Privilege.ModifyUserGroup) return false;
			return true;
		}
		protected override bool OnUpdate(ISecDescriptor2Lvl sd) {
			// Without the flag the base rule requires a FullAccess match.
			if (SC.Privilege.AllowModifyOtherUsersPrivateEntries) return true;

			return base.OnUpdate(sd);
		}
		protected override bool OnDelete() {
			if (!SC.Privilege.DeleteUserGroup) return false;
			return true;
		}

		protected override bool OnDelete(ISecDescriptor2Lvl sd) {
			if (SC.Privilege.AllowModifyOtherUsersPrivateEntries) return true;

			return base.OnDelete(sd);
		}
	}
}
