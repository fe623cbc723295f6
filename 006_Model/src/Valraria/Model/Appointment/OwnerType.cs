namespace Valraria.Model.Appointment
{
	/// <summary>
	/// Kind of appointment owner; -1 marks an unknown owner, and FreeForm sits apart at 101.
	/// </summary>
	public enum OwnerType
	{
		Unknown = -1,
		User = 0,
		Location = 1,
		Resource = 2,
		/// <summary>The organisation's own location (the division), kept apart from other locations.</summary>
		Division = 3,
		FreeForm = 101
	}
}
