/*
 * Decides access to notes in two stages: the parameterless checks require the matching notes
 * privilege of the security context. The descriptor checks for read, update and delete grant
 * access outright to holders of either override privilege and otherwise defer to the base
 * handler's descriptor rule.
 */
namespace Valraria.Model.Security
{
	public sealed class NoteSecHandler : SecHandler2LvlBase
	{
		#region constructor

		public NoteSecHandler(ISecContext ctx)
			: base(ctx)
		{
		}

		#endregion constructor

		#region create

		protected override bool OnCreate()
		{
			if (!SC.Privilege.InsertNotes)
				return false;

			return true;
		}

		#endregion create

		#region read

		protected override bool OnRead()
		{
			if (!SC.Privilege.ReadNotes)
				return false;

			return true;
		}

		/// <summary>
		/// Either override privilege alone is enough; the base descriptor check runs only when both
		/// are absent.
		/// </summary>
		protected override bool OnRead(ISecDescriptor2Lvl sd)
		{
			if (SC.Privilege.AllowModifyOtherUsersPrivateEntries)
				return true;
			if (SC.Privilege.AllowModifyDeleteOtherUsersNotes)
				return true;

			return base.OnRead(sd);
		}

		#endregion read

		#region update

		protected override bool OnUpdate()
		{
			if (!SC.Privilege.ModifyNotes)
				return false;

			return true;
		}

		protected override bool OnUpdate(ISecDescriptor2Lvl sd)
		{
			if (SC.Privilege.AllowModifyOtherUsersPrivateEntries)
				return true;
			if (SC.Privilege.AllowModifyDeleteOtherUsersNotes)
				return true;

			return base.OnUpdate(sd);
		}

		#endregion update

		#region delete

		protected override bool OnDelete()
		{
			if (!SC.Privilege.DeleteNotes)
				return false;

			return true;
		}

		protected override bool OnDelete(ISecDescriptor2Lvl sd)
		{
			if (SC.Privilege.AllowModifyOtherUsersPrivateEntries)
				return true;
			if (SC.Privilege.AllowModifyDeleteOtherUsersNotes)
				return true;

			return base.OnDelete(sd);
		}

        #endregion delete
    }
}
