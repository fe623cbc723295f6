/*
 * Products pass every type-level check, so access turns on the descriptor: holders of the override
 * flag pass read, update and delete outright, otherwise the application-level base rules apply,
 * whose create check grants by default.
 */
namespace Valraria.Model.Security {
    public sealed class ProductSecHandler : SecHandler2LvlApplBase {
		public ProductSecHandler(ISecContext ctx) : base(ctx) { }

        protected override bool OnCreate()
        {
            return true;
        }

        protected override bool OnRead()
        {
			return true;
		}
		protected override bool OnUpdate()
		{
			return true;
		}
        protected override bool OnDelete()
        {
            return true;
        }

		protected override bool OnRead(ISecDescriptor2LvlAppl sd)
		{
			// Without the flag the user needs a match in ReadAccess or FullAccess.
			if (SC.Privilege.AllowModifyOtherUsersPrivateEntries)
				return true;

			return base.OnRead(sd);
		}
		protected override bool OnUpdate(ISecDescriptor2LvlAppl sd)
		{
			if (SC.Privilege.AllowModifyOtherUsersPrivateEntries)
				return true;

			return base.OnUpdate(sd);
		}
		protected override bool OnDelete(ISecDescriptor2LvlAppl sd)
		{
			if (SC.Privilege.AllowModifyOtherUsersPrivateEntries)
				return true;

			return base.OnDelete(sd);
		}
	}
}
