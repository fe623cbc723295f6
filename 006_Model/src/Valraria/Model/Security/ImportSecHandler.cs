/*
 * Import records pass every type-level check, so only the descriptor decides: read, update and
 * delete pass outright for holders of the override flag, otherwise the base access lists apply,
 * with full access needed for creation.
 */
namespace Valraria.Model.Security {
    public sealed class ImportSecHandler : SecHandler2LvlBase {
		public ImportSecHandler(ISecContext ctx) : base(ctx) { }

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
			// Without the flag a match in ReadAccess or FullAccess suffices to read.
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
