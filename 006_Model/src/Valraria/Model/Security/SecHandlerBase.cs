/*
 * Defines the common permission checks for the security handlers: the public CanCreate, CanRead,
 * CanUpdate and CanDelete each delegate to an abstract hook that a subclass implements against the
 * security context SC. Helpers decide whether a user id, or any of several ids, is reachable
 * through that context. TaskSecHandler allows all four operations at the coarse level and then
 * decides per record from the descriptor's FullAccess owner, the current user and the hotlists the
 * context reports as readable or fully accessible.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Valraria.Model.Security
{
	public abstract class SecHandlerBase : ISecHandler
	{
		#region private fields
#pragma warning disable 169, 414
		/// <summary>
		/// The parameterless constructor leaves this null, so a subclass using it must assign SC
		/// before any check that dereferences the context runs.
		/// </summary>
		private ISecContext sc = null;
#pragma warning restore 169, 414
		#endregion // private fields


		#region properties

		protected abstract bool OnCreate();

		protected abstract bool OnRead();

		protected abstract bool OnUpdate();

		protected abstract bool OnDelete();

		/// <summary>
		/// Security Context
		/// </summary>
		public ISecContext SC { get => sc;
            protected set => sc = value;
        }

		#endregion // properties


		#region constructors

		protected SecHandlerBase()
		{
		}

		public SecHandlerBase(ISecContext sctx)
		{
			SC = sctx;
		}//ctor

		#endregion //constructors


		#region ISecHandler

		public bool CanCreate()
		{ return OnCreate();  }


		public bool CanRead()
		{ return OnRead(); }


		public bool CanUpdate()
		{ return OnUpdate(); }


		public bool CanDelete()
		{ return OnDelete();  }

		#endregion // ISecHandler


		#region SecHandlerBase methods

		/// <summary>
		/// A null id is refused before the context is consulted; then a public id, the current
		/// user's own id, or membership as reported by the context each grant access, the first
		/// match returning true.
		/// </summary>
		protected bool CheckAccess(string uid)
		{
			if (uid == null) return false;

			if (SC.IsPublic(uid)) return true;
			if (SC.IsMe(uid)) return true;

			return SC.IsMember(uid);
		}// CheckAccess

        protected bool CheckAccess(IEnumerable<string> uids)
        {
            if (uids == null) return false;

            // True as soon as one id passes; an empty sequence yields false.
            return uids.Any(c => CheckAccess(c));
        }// CheckAccess
        #endregion //SecHandlerBase
    }//SecHandlerBase

    public sealed class TaskSecHandler : SecHandlerBase, ISecDataHandler
    {
        #region constructor

        public TaskSecHandler(ISecContext ctx)
            : base(ctx)
        {
        }

        #endregion constructor

        #region create

        protected override bool OnCreate()
        {
            return true;
        }

        /// <summary>
        /// A null descriptor is refused; one with no FullAccess owner may be created, otherwise the
        /// owner must be the current user or someone whose hotlist the user fully accesses.
        /// </summary>
        public bool CanCreate(ISecDataDescriptor sd)
        {
            if (OnCreate() == false)
                return false;

            if (sd == null)
                return false;

            if (sd.FullAccess == null)
                return true;

            if (sd.FullAccess == SC.User.Uid)
                return true;

            if (SC.HaveFullAccessToHotlistOf().Contains(sd.FullAccess))
                return true;

            return false;
        }

        #endregion create

        #region read

        protected override bool OnRead()
        {
            return true;
        }

        public bool CanRead(ISecDataDescriptor sd)
        {
            if (OnRead() == false)
                return false;

            if (sd == null)
                return false;

            if (sd.FullAccess == SC.User.Uid)
                return true;

            // Read also accepts owners whose hotlist is only readable by the user, which update
            // and delete do not accept.
            if (SC.HaveReadAccessToHotlistOf().Contains(sd.FullAccess))
                return true;

            if (SC.HaveFullAccessToHotlistOf().Contains(sd.FullAccess))
                return true;

            return false;
        }

        #endregion read

        #region update

        protected override bool OnUpdate()
        {
            return true;
        }

        public bool CanUpdate(ISecDataDescriptor sd)
        {
            if (OnUpdate() == false)
                return false;

            if (sd == null)
                return false;

            if (sd.FullAccess == SC.User.Uid)
                return true;

            if (SC.HaveFullAccessToHotlistOf().Contains(sd.FullAccess))
                return true;

            return false;
        }

        #endregion update

        #region delete

        protected override bool OnDelete()
        {
            return true;
        }

        public bool CanDelete(ISecDataDescriptor sd)
        {
            if (OnDelete() == false)
                return false;

            if (sd == null)
                return false;

            if (sd.FullAccess == SC.User.Uid)
                return true;

            if (SC.HaveFullAccessToHotlistOf().Contains(sd.FullAccess))
                return true;

            return false;
        }

        #endregion delete
    }
}
