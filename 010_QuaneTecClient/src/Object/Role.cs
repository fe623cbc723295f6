namespace QuaneTec.Client.Object
{
	using System;

	/// <summary>
	/// Represents an User's role.
	/// </summary>
	public class Role : MxEntity<RoleSchema>
	{
		/// <summary>
		/// The second base argument is passed as null.
		/// </summary>
		public Role(RoleSchema sch)
			: base(sch, null) { }

		public override string ToString()
		{
			return base.ToString();
		}
	}
}
