/*
 * Base for handlers whose descriptors carry application-level access lists. Each public check
 * rejects a null descriptor, then requires both the derived type-level check and the descriptor
 * check; the short-circuiting and skips the descriptor when the type-level check fails. Descriptor
 * rules pass through CheckAccess on the ReadAccess and FullAccess lists.
 */
namespace Valraria.Model.Security {
    /// <summary>
    /// Encapsulates the restrictions that SecContext is subject to.
    /// </summary>
    public abstract class SecHandler2LvlApplBase : SecHandlerBase, ISecHandler2LvlAppl {		
		public SecHandler2LvlApplBase(ISecContext sctx) : base(sctx) { }

		public bool CanCreate(ISecDescriptor2LvlAppl sd) {
			if (sd == null) return false;

			return OnCreate() && OnCreate(sd);
		}
		public bool CanRead(ISecDescriptor2LvlAppl sd) {
			if (sd == null) return false;

			return OnRead() && OnRead(sd);
		}
		public bool CanUpdate(ISecDescriptor2LvlAppl sd) {
			if (sd == null) return false;

			return OnUpdate() && OnUpdate(sd);
		}
		public bool CanDelete(ISecDescriptor2LvlAppl sd) {
			if (sd == null) return false;

			return OnDelete() && OnDelete(sd);
		}
		
		/// <summary>
		/// Unlike SecHandler2LvlBase, creation grants by default here, so it depends only on the
		/// type-level check unless a subclass overrides this.
		/// </summary>
		protected virtual bool OnCreate(ISecDescriptor2LvlAppl sd) {
			return true;
		}

		protected virtual bool OnRead(ISecDescriptor2LvlAppl sd) {
			// Only one has to have access - its enough 
			if (CheckAccess(sd.ReadAccess)) return true;
			// Full access implies read: a user missing from ReadAccess but matched by FullAccess
			// still passes.
			if (CheckAccess(sd.FullAccess)) return true;

			return false;
		}

		protected virtual bool OnUpdate(ISecDescriptor2LvlAppl sd) {
			// Update and delete accept only FullAccess; a ReadAccess match alone is not enough.
			if (CheckAccess(sd.FullAccess)) return true;

			return false;
		}

		protected virtual bool OnDelete(ISecDescriptor2LvlAppl sd) {
			if (CheckAccess(sd.FullAccess)) return true;			

			return false;
		}
	}
}
