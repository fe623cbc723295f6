/*
 * Controls lead access in two stages: the lead privilege flag for the operation must be set, then
 * the descriptor check must pass. Holders of the override flag pass the read, update and delete
 * descriptor checks outright, while creation still requires full access on the descriptor via the
 * base class.
 */
namespace Valraria.Model.Security {
    /// <summary>
    /// Encapsulates the restrictions that SecContext is subject to.
    /// </summary>
    public sealed class LeadSecHandler : SecHandler2LvlBase {
		public LeadSecHandler(ISecContext sctx) : base(sctx) { }

		protected override bool OnCreate() {
			if (!SC.Privilege.InsertLead) return false;
			return true;
		}
		protected override bool OnRead() {
			if (!SC.Privilege.ReadLead) return false;
			return true;
		}
		protected override bool OnRead(ISecDescriptor2Lvl sd) {
			// Reached only after ReadLead has allowed the type-level check, since the public
			// methods combine both with a short-circuiting and.
			if (SC.Privilege.AllowModifyOtherUsersPrivateEntries)
				return true;

			return base.OnRead(sd);
		}
		protected override bool OnUpdate() {
			if (!SC.Privilege.ModifyLead) return false;
			return true;
		}
		protected override bool OnUpdate(ISecDescriptor2Lvl sd) {
			if (SC.Privilege.AllowModifyOtherUsersPrivateEntries)
				return true;

			return base.OnUpdate (sd);
		}
        protected override bool OnDelete()
		{
			if (!SC.Privilege.DeleteLead) return false;
			return true;
		}

		protected override bool OnDelete(ISecDescriptor2Lvl sd)
		{
			if (SC.Privilege.AllowModifyOtherUsersPrivateEntries)
				return true;

			return base.OnDelete(sd);
		}
	}
}
