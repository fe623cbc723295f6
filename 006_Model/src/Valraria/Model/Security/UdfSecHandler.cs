/*
 * Decides access to user-defined field records: each parameterless check requires the matching
 * Udfs privilege from the security context. Each descriptor check for create, read, update and
 * delete first grants access to holders of AllowModifyOtherUsersPrivateEntries, then falls back to
 * the base handler's rule.
 */
namespace Valraria.Model.Security
{
	public sealed class UdfSecHandler : SecHandler2LvlBase
	{
		#region constructor

		public UdfSecHandler(ISecContext sctx)
			: base(sctx)
		{
		}
		#endregion constructor

		#region create

		protected override bool OnCreate()
		{
			if (SC.Privilege.InsertUdfs == false)
				return false;

			return true;
		}

		/// <summary>
		/// The override privilege short-circuits, so its holder skips whatever per-record rule the
		/// base applies.
		/// </summary>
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
			if (SC.Privilege.ReadUdfs == false)
				return false;

			return true;
		}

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
			if (SC.Privilege.ModifyUdfs == false)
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
			if (SC.Privilege.DeleteUdfs == false)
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
