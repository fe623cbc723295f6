/*
 * Lists appointment email notification choices: off, notify users or notify clients.
 */
namespace Valraria.Model.Appointment
{
	public enum EmailFlag
	{
		Off = 0,
		NotifyUsers = 1,
		NotifyClients = 2
	};
}
