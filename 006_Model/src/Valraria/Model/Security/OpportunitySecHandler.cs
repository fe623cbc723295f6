/*
 * Decides opportunity access from the opportunity privilege flags and a few descriptor properties,
 * without any access-list check. Every public method rejects a null descriptor; create and read
 * then depend only on their privilege flag. Update and delete also refuse audit members, and
 * changes to the sales team need team leadership or the override flag in addition to the modify
 * privilege.
 */
namespace Valraria.Model.Security {
    /// <summary>
    /// Encapsulates the restrictions that SecContext is subject to.
    /// </summary>
	public sealed class OpportunitySecHandler : SecHandlerBase {
		public OpportunitySecHandler(ISecContext sctx) : base(sctx) { }

		public bool CanCreate(IOpportunitySecDescriptor sd) {
			if (sd == null) return false;
			return OnCreate();
		}
		public bool CanRead(IOpportunitySecDescriptor sd) {
			if (sd == null) return false;
			return OnRead();
		}

        public bool CanUpdate(IOpportunitySecDescriptor sd) {
            if (sd == null) return false;

            // Audit members are refused before the modify privilege is consulted, so even users
            // with ModifyOpportunities set cannot update.
            if (sd.IsAuditMember) {
                return false;
            }

            return OnUpdate();
        }

        public bool CanDelete(IOpportunitySecDescriptor sd) {
            if (sd == null) return false;

            if (sd.IsAuditMember) {
                return false;
            }

            return OnDelete();
        }

        public bool CanUpdateSalesTeam(IOpportunitySecDescriptor sd)
        {
            if (sd == null) return false;

            // Leadership or the override flag only opens the gate; the general modify privilege
            // must still hold, so a leader without ModifyOpportunities is refused.
            if (sd.IsLeader || SC.Privilege.AllowModifyOtherUsersPrivateEntries == true)
            {
                return OnUpdate();
            }
            else
            {
                return false;
            }
        }
        
        protected override bool OnCreate() {
			if (!SC.Privilege.InsertOpportunities) return false;
			return true;
		}
		protected override bool OnRead() {
			if (!SC.Privilege.ReadOpportunities) return false;
			return true;
		}
		protected override bool OnUpdate() {
			if (!SC.Privilege.ModifyOpportunities) return false;
			return true;
		}
		protected override bool OnDelete() {
			if (!SC.Privilege.DeleteOpportunities) return false;
			return true;
		}
	}
}
