/*
 * Controls document access in two stages: a document privilege flag per operation must be set, and
 * then the descriptor must grant access. Read, update and delete descriptor checks pass outright
 * for holders of the override flag, while creation keeps the base rule of requiring full access on
 * the descriptor.
 */
namespace Valraria.Model.Security {
    public sealed class DocumentSecHandler : SecHandler2LvlBase {
		public DocumentSecHandler(ISecContext ctx) : base(ctx) { }

		protected override bool OnCreate() {
			if (!SC.Privilege.InsertDocuments) return false;
			return true;
		}
		protected override bool OnRead() {
			if (!SC.Privilege.ReadDocuments) return false;
			return true;
		}
		protected override bool OnUpdate() {
			if (!SC.Privilege.ModifyDocuments) return false;
			return true;
		}
		protected override bool OnRead(ISecDescriptor2Lvl sd) {
			// Short-circuits before the list check, so holders see documents whatever the access
			// lists say.
			if (SC.Privilege.AllowModifyOtherUsersPrivateEntries)
				return true;

			return base.OnRead(sd);
		}
		protected override bool OnUpdate(ISecDescriptor2Lvl sd) {
			if (SC.Privilege.AllowModifyOtherUsersPrivateEntries)
				return true;

			return base.OnUpdate(sd);
		}
		protected override bool OnDelete() {
			if (!SC.Privilege.DeleteDocuments) return false;
			return true;
		}

		protected override bool OnDelete(ISecDescriptor2Lvl sd) {
			if (SC.Privilege.AllowModifyOtherUsersPrivateEntries)
				return true;

			return base.OnDelete(sd);
		}
	}
}
