/*
 * Grants address access purely from privilege flags, two per operation: the general address-book
 * entry flag and the address-specific flag must both be set.
 */
namespace Valraria.Model.Security {
    /// <summary>
    /// Encapsulates the restrictions that SecContext is subject to.
    /// </summary>
    public sealed class AddressSecHandler : SecHandlerBase {		
		public AddressSecHandler(ISecContext sctx) : base(sctx) { }

		protected override bool OnCreate() {
			// Checks run in order and the first unset flag denies, so with the address-book flag
			// off the address flag is never read.
			if (!SC.Privilege.InsertAbEntries) return false;
			if (!SC.Privilege.InsertAddress) return false;

			return true;
		}
		protected override bool OnRead() {
			if (!SC.Privilege.ReadAbEntries) return false;
			if (!SC.Privilege.ReadAddress) return false;

			return true;
		}
		protected override bool OnUpdate() {
			if (!SC.Privilege.ModifyAbEntries) return false;
			if (!SC.Privilege.ModifyAddress) return false;

			return true;
		}
		protected override bool OnDelete() {
			if (!SC.Privilege.DeleteAbEntries) return false;
			if (!SC.Privilege.DeleteAddress) return false;

			return true;
		}
	}
}
