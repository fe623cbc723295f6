using System;

namespace Valraria.Data
{
	/// <summary>Any kind of appointment whether single or recurring.</summary>
	[Serializable]
	public class ActionPlanAppointment : Valraria.Data.Appointment
	{
		/// <summary>
		/// Plan fields that tie this appointment to an action plan; they add to the inherited
		/// appointment fields.
		/// </summary>
		internal MxString		PlanId;
		internal MxInteger		PlanNumber;

		public ActionPlanAppointment() : base()
		{
		}
	}
}
