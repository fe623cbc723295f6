/*
 * Decides whether the current security context may create, read, update or delete an address book
 * entry. Each public Can method first asks the matching On override, which reads one privilege
 * flag from SC.Privilege, then rejects a null descriptor, then, except for create, applies a
 * per-entry test. The per-entry tests pass at once when AllowModifyOtherUsersPrivateEntries is
 * set. Otherwise read passes on the descriptor's FullAccess or its ReadAccess, while update and
 * delete pass only on FullAccess.
 */
namespace Valraria.Model.Security
{
    public sealed class AbEntrySecHandler : SecHandlerBase, ISecHandler2LvlEx
    {
        /// <summary>
        /// The stored context supplies every privilege flag read by the On and Has methods below.
        /// </summary>
        public AbEntrySecHandler(ISecContext sctx)
        { 
            this.SC = sctx; 
        }
        
        /// <summary>
        /// Create has no per-entry test: once InsertAbEntries is granted, any non-null descriptor
        /// passes.
        /// </summary>
        public bool CanCreate(ISecDescriptor2LvlEx sd)
        {
            if (!this.OnCreate())
                return false;
            if (sd == null)
                return false;
            return true;
        }
        public bool CanRead(ISecDescriptor2LvlEx sd)
        {
            if (!this.OnRead())
                return false;
            if (sd == null)
                return false;
            return this.HasReadAccess(sd);
        }
        public bool CanUpdate(ISecDescriptor2LvlEx sd)
        {
            if (!this.OnUpdate())
                return false;
            if (sd == null)
                return false;
            return this.HasUpdateAccess(sd);
        }
        public bool CanDelete(ISecDescriptor2LvlEx sd)
        {
            if (!this.OnDelete())
                return false;
            if (sd == null)
                return false;
            return this.HasDeleteAccess(sd);
        }

        protected override bool OnCreate()
        {
            if (!this.SC.Privilege.InsertAbEntries)
                return false;
            return true;
        }
        protected override bool OnRead()
        {
            if (!this.SC.Privilege.ReadAbEntries)
                return false;
            return true;
        }
        /// <summary>
        /// Example: with the override privilege off, an entry whose ReadAccess check passes but
        /// whose FullAccess check fails is readable here, yet HasUpdateAccess and HasDeleteAccess
        /// reject it.
        /// </summary>
        internal bool HasReadAccess(ISecDescriptor2LvlEx sd)
        {
            if (this.SC.Privilege.AllowModifyOtherUsersPrivateEntries)
                return true;
            if (this.CheckAccess(sd.FullAccess))
                return true;
            if (this.CheckAccess(sd.ReadAccess))
                return true;
            return false;
        }
        protected override bool OnUpdate()
        {
            if (!this.SC.Privilege.ModifyAbEntries)
                return false;
            return true;
        }
        internal bool HasUpdateAccess(ISecDescriptor2LvlEx sd)
        {
            if (this.SC.Privilege.AllowModifyOtherUsersPrivateEntries)
                return true;
            if (this.CheckAccess(sd.FullAccess))
                return true;
            return false;
        }
        protected override bool OnDelete()
        {
            if (!this.SC.Privilege.DeleteAbEntries)
                return false;
            return true;
        }
        internal bool HasDeleteAccess(ISecDescriptor2LvlEx sd)
        {
            if (this.SC.Privilege.AllowModifyOtherUsersPrivateEntries)
                return true;
            if (this.CheckAccess(sd.FullAccess))
                return true;
            return false;
        }
    }
}
