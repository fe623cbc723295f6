/*
 * Email messages pass every type-level check, so access depends on the descriptor alone: the
 * override flag opens read, update and delete, and otherwise the base access-list rules apply,
 * including full access for creation.
 */
namespace Valraria.Model.Security {
    public sealed class EmailMessageSecHandler : SecHandler2LvlBase {
		public EmailMessageSecHandler(ISecContext ctx) : base(ctx) { }

		protected override bool OnCreate() {
			return true;
		}
		protected override bool OnRead() {
			return true;
		}
		protected override bool OnUpdate() {
			return true;
		}
		protected override bool OnDelete() {
			return true;
		}
		protected override bool OnRead(ISecDescriptor2Lvl sd) {
			// Without the flag a match in ReadAccess or FullAccess is needed to read.
			if (SC.Privilege.AllowModifyOtherUsersPrivateEntries)
				return true;

			return base.OnRead(sd);
		}
		protected override bool OnUpdate(ISecDescriptor2Lvl sd) {
			if (SC.Privilege.AllowModifyOtherUsersPrivateEntries)
				return true;

			return base.OnUpdate(sd);
		}
		protected override bool OnDelete(ISecDescriptor2Lvl sd) {
			if (SC.Privilege.AllowModifyOtherUsersPrivateEntries)
				return true;

			return base.OnDelete(sd);
		}
	}
}
