using System;
using System.Collections;
using System.Runtime.InteropServices;
using Valraria.Main;

namespace Valraria.Data
{
	/// <summary>
	/// Summary description for LocationList.
	/// </summary>
	[Serializable]
	public class LocationList : CollectionBase, System.IDisposable
	{
		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>
		public LocationList()
		{
		}

		#endregion

		/// <summary>
		/// Add a string to the collection.
		/// </summary>
		/// <param name="pString"> The string to be added. </param>
		/// <returns>Returns the index into the collection.</returns>
		public int Add(string pString)
		{
            // Remove any exiting location.
            Clear();

			// Because Clear runs first, the list holds at most this one location and the returned
			// index is always 0.
			return List.Add(pString);
		}


		/// <summary>
		/// Add an AppMember to the collection.
		/// </summary>
		/// <param name="pAppMember"> The app member to be added. </param>
		/// <returns>Returns the index into the collection.</returns>
		public int Add(AppMember pAppMember)
		{
            // Remove any exiting location.
            Clear();

			// Clearing first makes a team member replace any text location, keeping a single place
			// per appointment.
			return List.Add(pAppMember);
		}

		/// <summary>
		/// Add an AppMember to the collection.
		/// </summary>
		/// <param name="pAppMember"> The app member to be added. </param>
		/// <returns>Returns the index into the collection.</returns>
		public int AddAppMember(AppMember pAppMember)
		{
			// Goes through Add, so the same clear-then-add rule applies.
			return Add(pAppMember);
		}


		/// <summary>
		/// Add a string to the collection.
		/// </summary>
		/// <param name="pString"> The string to be added. </param>
		/// <returns>Returns the index into the collection.</returns>
		public int AddString(string pString)
		{
			// Goes through Add, so an earlier location is dropped.
			return Add(pString);
		}
		

		/// <summary>
		/// Remove a string from the collection.
		/// </summary>
		/// <param name="iIndex">The index of the string to be removed.</param>
		public void Remove(int iIndex)
		{
		    // Check to see if there is a location at the supplied index.
		    if (iIndex >= 0 && iIndex <= Count-1)
		    {
		        // Rejects indexes below 0 or past the last entry, so removing from an empty list
		        // throws.
		        List.RemoveAt(iIndex);
		    }
		    else
			    throw (new System.OverflowException("ar.GetString(2319)"));
		}


        /// <summary>
        /// This is the get method for this class. It is used to make this class object
        /// function like an array of LocationType.
        /// </summary>
        public object this[int index] { get { return List[index]; } }


		/// <summary>
		/// Checks that no more than one location is held for an appointment.
		/// </summary>
		internal void ValidateForAppointment()
		{
			// Add clears first, so more than one entry can only come from Insert or other
			// CollectionBase members.
			if (1 < List.Count)
			{
				throw new MxLocationForAppointmentException();
			}
		}
		

		#region IDisposable Support
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if ( disposing ) 
			{
			} 
			else 
			{
				//  Destructor
			}
		}

		public void Dispose()
		{
			Dispose(true);
			// Nothing is released here; the call follows the dispose pattern for derived types.
			GC.SuppressFinalize(this);
		}
		#endregion
	}
}
