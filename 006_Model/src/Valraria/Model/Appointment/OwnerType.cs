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
		FreeForm = 101
	}
}
