/*
 * Folder access is gated by the user-defined-field setup privilege flags, one per operation, and
 * then by the unchanged base descriptor rules, so both must agree.
 */
namespace Valraria.Model.Security {
    public sealed class FolderSecHandler : SecHandler2LvlBase {
		public FolderSecHandler(ISecContext ctx) : base(ctx) { }

		protected override bool OnCreate() {
			if (!SC.Privilege.InsertUdfSetups) return false;
			return true;
		}
		protected override bool OnRead() {
			if (!SC.Privilege.ReadUdfSetups) return false;
			return true;
		}
		protected override bool OnUpdate() {
			if (!SC.Privilege.ModifyUdfSetups) return false;
			return true;
		}
		protected override bool OnDelete() {
			if (!SC.Privilege.DeleteUdfSetups) return false;
			return true;
		}
	}
}
