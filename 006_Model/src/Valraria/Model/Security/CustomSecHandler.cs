/*
 * Applies the application-level access rules to custom records: every type-level check grants, and
 * read, update and delete on a descriptor pass outright for holders of one privilege flag,
 * otherwise falling back to the base access lists.
 */
namespace Valraria.Model.Security {
    public sealed class CustomSecHandler : SecHandler2LvlApplBase {
		public CustomSecHandler(ISecContext ctx) : base(ctx) { }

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
			// The flag bypasses the list check; without it a match in ReadAccess or FullAccess is
			// needed.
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
