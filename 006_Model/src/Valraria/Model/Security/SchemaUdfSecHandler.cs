/*
 * Access to user-defined fields in a schema is gated by the user-defined-field privilege flags,
 * one per operation, and then by descriptor checks. Holders of the override flag pass the
 * descriptor create, update and delete checks outright; read keeps the base list rule.
 */
namespace Valraria.Model.Security {
    public sealed class SchemaUdfSecHandler : SecHandler2LvlBase {
		public SchemaUdfSecHandler(ISecContext ctx) : base(ctx) { }

		protected override bool OnCreate() {
			if (!SC.Privilege.InsertUdfs) return false;
			return true;
		}
        protected override bool OnCreate(ISecDescriptor2Lvl sd)
        {
            if (SC.Privilege.AllowModifyOtherUsersPrivateEntries)
                return true;

            return base.OnUpdate(sd);
        }
        protected override bool OnRead() {
			if (!SC.Privilege.ReadUdfs) return false;
			return true;
		}
		protected override bool OnUpdate() {
			if (!SC.Privilege.ModifyUdfs) return false;
			return true;
		}
		protected override bool OnUpdate(ISecDescriptor2Lvl sd) {
			// Without the flag the base rule needs a FullAccess match.
			if (SC.Privilege.AllowModifyOtherUsersPrivateEntries)
				return true;

			return base.OnUpdate(sd);
		}
		protected override bool OnDelete() {
			if (!SC.Privilege.DeleteUdfs) return false;
			return true;
		}
		protected override bool OnDelete(ISecDescriptor2Lvl sd) {
			// Reached only when DeleteUdfs already allowed the type-level check.
			if (SC.Privilege.AllowModifyOtherUsersPrivateEntries)
				return true;

			return base.OnDelete(sd);
		}
	}
}
