/*
 * Untyped ArrayList meant for AppointmentNativeRecord items; it adds nothing but disposal, so
 * callers cast each element when reading it.
 */
using System;
using System.Collections;

namespace Valraria.Data
{
	//------------------------------------------------------------------------------
	/// <summary>This is a collection of objects of type 'AppointmentNativeRecord'</summary>
	//------------------------------------------------------------------------------
	public class AppointmentNativeRecordList : System.Collections.ArrayList, IDisposable
	{
		//--Constructor-------------------------------------------------------------
		public AppointmentNativeRecordList()
		{

		} //-AppointmentNativeRecordList

		//--Dispose-----------------------------------------------------------------
		protected virtual void Dispose(bool bDisposing)
		{
		}

		public void Dispose()
		{
			// The virtual hook is empty, so disposing the list leaves its AppointmentNativeRecord
			// items undisposed.
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
