/*
 * Decides access to user-defined field setup records: each parameterless check requires the
 * matching UdfSetups privilege from the security context. Each descriptor check for create, read,
 * update and delete grants access at once to holders of AllowModifyOtherUsersPrivateEntries and
 * otherwise defers to the base handler.
 */
namespace Valraria.Model.Security
{
	public sealed class UdfSetupSecHandler : SecHandler2LvlBase
	{
		#region constructor

		public UdfSetupSecHandler(ISecContext sctx)
			: base(sctx)
		{
		}
		#endregion constructor

		#region create

		protected override bool OnCreate()
		{
			if (SC.Privilege.InsertUdfSetups == false)
				return false;

			return true;
		}

		protected override bool OnCreate(ISecDescriptor2Lvl sd)
		{
			if (SC.Privilege.AllowModifyOtherUsersPrivateEntries)
				return true;

			return base.OnCreate(sd);
		}
		#endregion create

		#region read

		protected override bool OnRead()
		{
			if (SC.Privilege.ReadUdfSetups == false)
				return false;

			return true;
		}

		/// <summary>
		/// Read uses the same override privilege as the write operations, so its holder can also
		/// read others' setup entries regardless of the base rule.
		/// </summary>
		protected override bool OnRead(ISecDescriptor2Lvl sd)
		{
			if (SC.Privilege.AllowModifyOtherUsersPrivateEntries)
				return true;

			return base.OnRead(sd);
		}
		#endregion read

		#region update

		protected override bool OnUpdate()
		{
			if (SC.Privilege.ModifyUdfSetups == false)
				return false;

			return true;
		}

		protected override bool OnUpdate(ISecDescriptor2Lvl sd)
		{
			if (SC.Privilege.AllowModifyOtherUsersPrivateEntries)
				return true;

			return base.OnUpdate(sd);
		}
		#endregion update

		#region delete

		protected override bool OnDelete()
		{
			if (SC.Privilege.DeleteUdfSetups == false)
				return false;

			return true;
		}

		protected override bool OnDelete(ISecDescriptor2Lvl sd)
		{
			if (SC.Privilege.AllowModifyOtherUsersPrivateEntries)
				return true;

			return base.OnDelete(sd);
		}
		#endregion delete
	}
}
