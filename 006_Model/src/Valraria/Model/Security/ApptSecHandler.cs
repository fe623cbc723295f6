/*
 * Decides whether the current user may create, read, update or delete an appointment, and which of
 * its readers' entries they may update. Each public method rejects a null descriptor, then runs
 * the type-level check, which allows everything here, before the descriptor check. A user named in
 * the relevant list passes; otherwise private appointments are refused and public ones pass when a
 * calendar owner the user can access appears there.
 */
using System.Collections.Generic;
using System.Linq;

namespace Valraria.Model.Security {
    /// <summary>
    /// Encapsulates the restrictions that SecContext is subject to.
    /// </summary>
    public sealed class ApptSecHandler : SecHandlerBase, IApptSecHandler {
		public ApptSecHandler(ISecContext sctx) : base(sctx) { }

		public bool CanCreate(IApptSecDescriptor sd) {
			if (sd == null) return false;

			return OnCreate() && OnCreate(sd);
		}
		public bool CanRead(IApptSecDescriptor sd) {
			if (sd == null) return false;

			return OnRead() && OnRead(sd);
		}

		public bool CanUpdate(IApptSecDescriptor sd) {
			if (sd == null) return false;

			return OnUpdate() && OnUpdate(sd);
		}

        /// <summary>
        /// Yields null, not an empty sequence, for a null descriptor, a failed type-level check or
        /// no qualifying reader, so callers must test for null.
        /// </summary>
        public IEnumerable<string> CanUpdateUsers(IApptSecDescriptor sd)
        {
            if (sd == null) return null;

            return OnUpdate() ? OnModifyUsers(sd) : null;
        }

        public bool CanDelete(IApptSecDescriptor sd) {
			if (sd == null) return false;

			return OnDelete() && OnDelete(sd);
		}
		
		protected override bool OnCreate() {
			return true;
		}
		bool OnCreate(IApptSecDescriptor sd) {
			return true;
		}

		protected override bool OnRead() {
			return true;
		}
		bool OnRead(IApptSecDescriptor sd) {
			// The user's own uid is wrapped as a one-element sequence so the same any-overlap test
			// serves both the user and the calendars they can access.
			if (IsIm(Extensions.AsEnumerable(SC.User.Uid), sd.ReadAccess)) return true;

			// Privacy is tested only after the user's own entry, so people listed on a private
			// appointment keep access to it.
			if (sd.Private) return false;

			if (IsIm(SC.HaveReadAccessToCalendarOf(), sd.ReadAccess))
				return true;

			return false;
		}

		protected override bool OnUpdate() {
			return true;
		}
		bool OnUpdate(IApptSecDescriptor sd) {
			if (IsIm(Extensions.AsEnumerable(SC.User.Uid), sd.FullAccess)) return true;

			if (sd.Private) return false;

			if (IsIm(SC.HaveFullAccessToCalendarOf(), sd.FullAccess))
				return true;

			return false;
		}

        IEnumerable<string> OnModifyUsers(IApptSecDescriptor sd)
        {
            List<string> result = new List<string>();
            // With update rights every reader is returned; otherwise only readers whose calendars
            // the user has full access to. Example: readers A and B, full access to B only, result
            // is B.
            bool canUpdateAppt = OnUpdate(sd);
            if (canUpdateAppt) result.AddRange(sd.ReadAccess);
            else
            {
                foreach (var userUid in sd.ReadAccess)
                {
                    if (IsInt(userUid, SC.HaveFullAccessToCalendarOf())) result.Add(userUid);
                }
            }
            if (result.Count <= 0) return null;
            return result;
        }

		protected override bool OnDelete() {
			return true;
		}
		bool OnDelete(IApptSecDescriptor sd) {
			if (IsIm(Extensions.AsEnumerable(SC.User.Uid), sd.FullAccess)) return true;

			if (sd.Private) return false;

			if (IsIm(SC.HaveFullAccessToCalendarOf(), sd.FullAccess))
				return true;

			return false;
		}

		bool IsInt(string userUid, IEnumerable<string> accessList) {
			return accessList.Contains(userUid);
		}

		/// <summary>
		/// True when at least one uid in the first sequence appears in the access list; an empty
		/// first sequence yields false.
		/// </summary>
		bool IsIm(IEnumerable<string> myUids, IEnumerable<string> accessList) {

			return myUids.Any(uid => accessList.Contains(uid));
		}
    }
}
