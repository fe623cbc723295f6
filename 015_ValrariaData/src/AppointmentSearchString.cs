/*
 * Builds a query string used to filter an appointments record object. The constructors initialise
 * the string and release the base object if that fails. SetFilters keeps the record object and
 * then runs the base's generic filtering, and key filters write the key's fields into that object.
 */
using BridaTix;
using MxDALEvents;

namespace Valraria.Data
{
	/// <summary>
	/// Class for contructing a Band1 query for use against an appointments collection.
	/// </summary>
	public class AppointmentSearchString : MxSearchString
	{
		protected BridaTix.IAppointments maAccessObj = null;

		public AppointmentSearchString(BridaTix.IMaHost pMaHost, string sLoginString, string s)
		{
			// Stays false if InitString throws, so the finally block disposes the base before the
			// exception leaves the constructor.
			bool done = false;
			try
			{
				this.maHost = pMaHost;
				this.loginString = sLoginString;
				this.InitString(s);
				done = true;
			}
			finally
			{
				if (!done)
				{
					base.Dispose(true);
				}
			}
		}

		public AppointmentSearchString()
		{
			bool done = false;
			try
			{
				this.InitString("");
				done = true;
			}
			finally
			{
				if (!done)
				{
					base.Dispose(true);
				}
			}
		}

		public void SetFilters(ref BridaTix.IAppointments pMaAccessObj)
		{
			// DoKeyFilter writes into maAccessObj, which is null until this assignment.
			maAccessObj = pMaAccessObj;
			base.SetFiltersGeneric();
		}

		protected override void DoKeyFilter(string sKeyValue)
		{
			Appointment.ApplyKeyToRecord(ref maAccessObj, sKeyValue);
		}

		protected override string VerifyField(string sField, int iOpCode, ref MxFieldInfo fldInfo)
		{
			// No field is checked or mapped: the name is returned unchanged, with no field info.
			fldInfo = null;
			return sField;
		}

		/// <summary>
		/// Disposes the object.
		/// </summary>
		/// <param name="disposing"></param>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]

		override protected void Dispose(bool disposing)
		{
			// This class holds nothing of its own to release, so both paths only call the base.
			if (disposing)
			{
				try
				{
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
	}
}
