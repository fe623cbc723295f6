/*
 * Answers user group operations from the context's privilege flags alone, mapping create, read,
 * update and delete to InsertUserGroup, ReadUserGroup, ModifyUserGroup and DeleteUserGroup.
 */
namespace Valraria.Model.Security
{
    public sealed class UserGroupSecHandler : SecHandlerBase
    {
        public UserGroupSecHandler(ISecContext sctx) : base(sctx) { }
        
        /// <summary>
        /// In the security context shown, these four flags read the user's UserInsert, UserRead,
        /// UserModify and UserDelete rights.
        /// </summary>
        protected override bool OnCreate()
        {
            if (!this.SC.Privilege.InsertUserGroup)
                return false;
            return true;
        }
        protected override bool OnRead()
        {
            if (!this.SC.Privilege.ReadUserGroup)
                return false;
            return true;
        }
        protected override bool OnUpdate()
        {
            if (!this.SC.Privilege.ModifyUserGroup)
                return false;
            return true;
        }
        protected override bool OnDelete()
        {
            if (!this.SC.Privilege.DeleteUserGroup)
                return false;
            return true;
        }
    }
}
