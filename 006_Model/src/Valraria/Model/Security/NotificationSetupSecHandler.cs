/*
 * Notification setups pass every type-level check; descriptor read, update and delete pass for
 * holders of the override flag and otherwise fall back to the application-level base lists, whose
 * create check grants by default.
 */
namespace Valraria.Model.Security {
    public sealed class NotificationSetupSecHandler : SecHandler2LvlApplBase {
		public NotificationSetupSecHandler(ISecContext ctx) : base(ctx) { }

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
			// Without the flag a match in ReadAccess or FullAccess is needed.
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
