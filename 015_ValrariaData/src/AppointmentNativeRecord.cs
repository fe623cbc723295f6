using System;

using BridaTix;

namespace Valraria.Data
{
	//------------------------------------------------------------------------------
	/// <summary>Contains native access to all the fields in an appointment.</summary>
	/// <remarks>
	/// 1. <i>Discussion.</i>  This class is used by the AppointmentNativeAccess class.
	/// Requests from the in-process native access layer, AppointmentNativeAccess
	/// are returned as a set of these Appointment Native objects.
	///
	/// 2. <i>Casting.</i>  Forms, and other in-process consumers, should cast the returned
	/// objects to AppointmentNativeRecord before
	/// accessing any of the public members.
	///
	/// 3. <i>Naming.</i> here is the join table in the Valraria database corresponding to
	/// appointments:
	///
	/// APPOINT   -  APPOINTMENT TABLE
	/// RECUR   -  Recurrence Related Information (Part of the Appointment Table)
	///
	/// DataSet Object Browser -  Appointment View
	///
	///	Record_Id == 0
	///	Owner_Id == ""
	/// App_Date == ""
	/// Lead_Date == ""
	/// End_Date == ""
	/// Client_Id == ""
	/// Contact_Number == 0
	/// Alert_Flag == 0
	/// Priority == ""
	/// Completed == 0
	/// Icon_Type == 0
	/// Text == ""
	/// Private == 0
	/// Type == 0
	/// Rsvp == 0
	/// Recurring_Id == 0
	/// Appt_Rec_Freq == 0
	/// Appt_Num_Occur == 0
	/// Appt_Day_Of_Week == 0
	/// Skip_Weekend == FALSE;
	/// Move_To_Weekday == FALSE
	/// Rec_Start_Date == ""
	/// Rec_End_Date == ""
	/// Peg_Board_State== 0
	/// Creator_Id == ""
	/// Create_Date == ""
	/// Snooze_End_Date == ""
	/// Email_Date == ""
	/// Email_Flag == FALSE
	/// Owner_Type == FALSE
	/// Plan_Id == ""
	/// Plan_Number == 0
	/// Master_Id == ""
	/// Master_Number == 0
	/// Lead_Id == ""
	/// Lead_Number == 0
	/// Entity_Type == 0
	/// Appointment_Id == ""
	/// Appointment_Number == 0
	///
	/// </remarks>
	//------------------------------------------------------------------------------
	public class AppointmentNativeRecord : IDisposable
	{
		//--Join Table [APPOINT]------------------------
		public Int32	Record_Id		=	0;
		/// <summary>
		/// Dates in this record are kept as strings and are not parsed or validated here.
		/// </summary>
		public string	Owner_Id		=	"";
		public string	App_Date		=	"";
		public string	Lead_Date		=	"";
		public string	End_Date		=	"";
		public string	Client_Id		=	"";
		public Int32	Contact_Number	=	0;
		public Int32	Alert_Flag		=	0;
		public string	Priority		=	"";
		public Int32	Completed		=	0;
		public Int32	Icon_Type		=	0;
		public string	Text			=	"";
		public Int32	Private			=	0;
		public Int32	Type			=	0;
		public Int32	Rsvp			=	0;
		public Int32	Recurring_Id	=	0;
		public Int32	Appt_Rec_Freq	=	0;
		public Int32	Appt_Num_Occur	=	0;
		public Int32	Appt_Day_Of_Week	=	0;
		/// <summary>
		/// Stored as an integer flag where 0 means false.
		/// </summary>
		public Int32	Skip_Weekend		=	0;//--false
		public Int32	Move_To_Weekday		=	0;//--false
		public string	Rec_Start_Date	=	"";
		public string	Rec_End_Date	=	"";
		/// <summary>
		/// Named PegBoardState here although the field list above calls it Peg_Board_State.
		/// </summary>
		public Int32	PegBoardState	=	0;

		public string	Creator_Id		=	"";
		public string	Create_Date		=	"";
		public string	Snooze_End_Date	=	"";
		public string	Email_Date		=	"";
		/// <summary>
		/// Integer flags where 0 means false, kept as integers to match the native field types.
		/// </summary>
		public Int32	Email_Flag		=	0;	//--false
		public Int32	Owner_Type		=	0;	//--false

		public string	Plan_Id			=	"";
		public Int32	Plan_Number		=	0;

		public string	Master_Id		=	"";
		public Int32	Master_Number	=	0;

		public string	Lead_Id			=	"";
		public Int32	Lead_Number		=	0;

		public Int32	Entity_Type		=	0;
		/// <summary>
		/// Appointment_Id, Appointment_Number and Owner_Id together form the key built in
		/// ComposeKey, so changing any of them changes the record's identity.
		/// </summary>
		public string	Appointment_Id		=	"";
		public Int32	Appointment_Number	=	0;

		//------------------------------------------------------------------------------
		/// <summary>Create a key from the fields in the record.</summary>
		/// <returns>An MxKey string as defined by MxKey.</returns>
		/// <seealso cref="MxKey.MxKey">
		/// MxKey classes are defined in the Utilities section of the app data component.
		/// The intended use of MxKey is to provide a consistent, convenient serializable string
		/// value that identifies "this", the record.
		/// </seealso>
		//------------------------------------------------------------------------------
		public string ComposeKey()
		{
			MxKey mxkey = new MxKey();
			mxkey.ObjectName = ar.coe(23077);
			// The three parts are joined with the same separator, so an id or owner containing
			// that separator would make the key ambiguous; a number of 0 still appears as "0".
			mxkey.Value = Appointment_Id + ar.coe(17518) + Convert.ToString(Appointment_Number) + ar.coe(17518) + Owner_Id;
			return mxkey.ToString();

		} //--ComposeKey

		//--Constructor-------------------------------------------------------------
		public AppointmentNativeRecord(){}

		//--Dispose-----------------------------------------------------------------
		protected virtual void Dispose(bool bDisposing)
		{
		}

		/// <summary>
		/// No resources are held; Dispose only suppresses finalization.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	} //--AppointmentNativeRecord
}
