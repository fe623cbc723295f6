/*
 * Base for two-level handlers: every public check rejects a null descriptor, then requires both
 * the derived type-level check and a descriptor check against its access lists. The type-level
 * check runs first, so descriptor lists are never read when it fails. Create, update and delete
 * need a FullAccess match through CheckAccess; read also accepts ReadAccess.
 */
namespace Valraria.Model.Security {
    /// <summary>
    /// Encapsulates the restrictions that SecContext is subject to.
    /// </summary>
    public abstract class SecHandler2LvlBase : SecHandlerBase, ISecHandler2Lvl {		
		public SecHandler2LvlBase(ISecContext sctx) : base(sctx) { }

		public bool CanCreate(ISecDescriptor2Lvl sd) {
			if (sd == null) return false;

			// Example: a type-level check returning true with a FullAccess list that CheckAccess
			// rejects yields false.
			return OnCreate() && OnCreate(sd);
		}
		public bool CanRead(ISecDescriptor2Lvl sd) {
			if (sd == null) return false;

			return OnRead() && OnRead(sd);
		}
		public bool CanUpdate(ISecDescriptor2Lvl sd) {
			if (sd == null) return false;

			return OnUpdate() && OnUpdate(sd);
		}
		public bool CanDelete(ISecDescriptor2Lvl sd) {
			if (sd == null) return false;

			return OnDelete() && OnDelete(sd);
		}
		
		/// <summary>
		/// Creation requires full access here, stricter than the application-level base, where it
		/// grants by default.
		/// </summary>
		protected virtual bool OnCreate(ISecDescriptor2Lvl sd) {
			if (CheckAccess(sd.FullAccess)) return true;

			return false;
		}

		protected virtual bool OnRead(ISecDescriptor2Lvl sd) {
			// Only one has to have access - its enough 
			if (CheckAccess(sd.ReadAccess)) return true;
			// Full access also grants read, so a user missing from ReadAccess but matched by
			// FullAccess passes.
			if (CheckAccess(sd.FullAccess)) return true;

			return false;
		}

		protected virtual bool OnUpdate(ISecDescriptor2Lvl sd) {
			// A ReadAccess match alone never permits update or delete.
			if (CheckAccess(sd.FullAccess)) return true;

			return false;
		}

		protected virtual bool OnDelete(ISecDescriptor2Lvl sd) {
			if (CheckAccess(sd.FullAccess)) return true;			

			return false;
		}
	}
}
