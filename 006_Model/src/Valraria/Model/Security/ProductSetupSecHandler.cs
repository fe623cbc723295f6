/*
 * Controls product setup access in two stages: the product setup privilege flag for the operation,
 * then the descriptor check. Read, update and delete descriptor checks pass outright for holders
 * of the override flag; creation keeps the base requirement of full access on the descriptor.
 */
namespace Valraria.Model.Security {
    public sealed class ProductSetupSecHandler : SecHandler2LvlBase {
		public ProductSetupSecHandler(ISecContext ctx) : base(ctx) { }

		protected override bool OnCreate() {
			if (!SC.Privilege.InsertProductSetup) return false;
			return true;
		}
		protected override bool OnRead() {
			if (!SC.Privilege.ReadProductSetup) return false;
			return true;
		}
		protected override bool OnUpdate() {
			if (!SC.Privilege.ModifyProductSetup) return false;
			return true;
		}
		protected override bool OnDelete() {
			if (!SC.Privilege.DeleteProductSetup) return false;
			return true;
		}
		protected override bool OnRead(ISecDescriptor2Lvl sd) {
			// Runs only after ReadProductSetup allowed the type-level check; without the flag,
			// ReadAccess or FullAccess must match.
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
