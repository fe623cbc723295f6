/*
 * Lists the possible replies to an invitation, with zero meaning no answer.
 */
namespace Valraria.Model.Appointment
{
	public enum RSVP
	{
		NoAnswer = 0,
		Coming = 1,
		NotComing = 2,
		Tenantive = 3
	}
}
