/*
 * Schema access uses the user-defined-field setup flags for create, update and delete, while read
 * has no privilege gate and only the base read-or-full-access list rule. Update and delete on a
 * descriptor pass outright for holders of the override flag.
 */
namespace Valraria.Model.Security {
    public sealed class SchemaSecHandler : SecHandler2LvlBase {
		public SchemaSecHandler(ISecContext ctx) : base(ctx) { }

		protected override bool OnCreate() {
			if (!SC.Privilege.InsertUdfSetups) return false;
			return true;
		}
		protected override bool OnRead() {
			return true;
		}
		protected override bool OnUpdate() {
			if (!SC.Privilege.ModifyUdfSetups) return false;
			return true;
		}
		protected override bool OnUpdate(ISecDescriptor2Lvl sd) {
			// Without the flag a FullAccess match is required.
			if (SC.Privilege.AllowModifyOtherUsersPrivateEntries)
				return true;

			return base.OnUpdate(sd);
		}
		protected override bool OnDelete() {
			if (!SC.Privilege.DeleteUdfSetups) return false;
			return true;
		}
		protected override bool OnDelete(ISecDescriptor2Lvl sd) {
			if (SC.Privilege.AllowModifyOtherUsersPrivateEntries)
				return true;

			return base.OnDelete(sd);
		}
	}
}
