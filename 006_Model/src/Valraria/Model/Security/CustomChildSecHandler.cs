/*
 * Applies the application-level access rules to custom child records: the type-level checks grant
 * everything, and the descriptor checks for read, update and delete are opened by one privilege
 * flag before falling back to the base access lists.
 */
namespace Valraria.Model.Security {
    public sealed class CustomChildSecHandler : SecHandler2LvlApplBase {
		public CustomChildSecHandler(ISecContext ctx) : base(ctx) { }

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
		protected override bool OnRead(ISecDescriptor2LvlAppl sd)
		{
			// Holding the flag bypasses the list check; without it read needs a match in
			// ReadAccess or FullAccess.
			if (SC.Privilege.AllowModifyOtherUsersPrivateEntries)
				return true;

			return base.OnRead(sd);
		}
		protected override bool OnUpdate(ISecDescriptor2LvlAppl sd)
		{
			if (SC.Privilege.AllowModifyOtherUsersPrivateEntries)
				return true;

			return base.OnUpdate(sd);
		}
		protected override bool OnDelete(ISecDescriptor2LvlAppl sd)
		{
			if (SC.Privilege.AllowModifyOtherUsersPrivateEntries)
				return true;

			return base.OnDelete(sd);
		}
	}
}
