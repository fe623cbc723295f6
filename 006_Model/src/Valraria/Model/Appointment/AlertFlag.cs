/*
 * Lists the alert settings of an appointment: off, alarm or notify.
 */
namespace Valraria.Model.Appointment
{
	public enum AlertFlag
	{
		Off = 0,
		Alarm = 1,
		Notify = 2
	};
}
