using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace Valraria.Data
{
	// Summary:
	//     Represents a base Valraria object.
	[Serializable]
	public abstract class MxObject : IDisposable
	{
		#region Methods

		public abstract void ResetKey (string key);

		#endregion

		#region Constructor

		// Summary:
		//     Initializes a new instance of the MxObject class.
		public MxObject () { 
			// Every object is created with a key, and disposal releases it.
			m_key = new MxKey ();
		}

		#endregion

		#region IDisposable Implementation
		
		private void DisposeKey ()
		{
			// Reads the field once into a local so the null check and the Dispose call act on the
			// same reference.
			IDisposable key = m_key;
			if (key != null)
				key.Dispose ();
		}
		
		#endregion
		
		#region Virtual methods from Object
		
		// Summary:
		//     Releases all resources used by this instance.
		//
		// Parameters:
		//   disposing:
		//     This parameter determines the alternative action that the method takes depending
		//     on its value.
		protected virtual void Dispose ([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
				DisposeKey ();
		}
		
		// Summary:
		//     Releases the resources used by this instance.
		public void Dispose ()
		{
			Dispose (true);
			// Cleanup has already run, so the finalizer is no longer needed.
			GC.SuppressFinalize (this);
		}
		#endregion

		#region Fields

		internal MxKey m_key;
		private static System.Random m_randomGenerator = null;
		/// <summary>
		/// A static lock object shared by every instance, so all callers draw from the single
		/// shared generator one at a time.
		/// </summary>
		private static string randomLock = "";
		
		#endregion

		#region Properties

		// Summary:
		//     Gets the native key of the current instance.  A native key is a unique identifier.
		// Returns:
		//     Returns a native key as a string representation.  A native key is a unique
		//     identifier.  Please note that the original 32-bit Valraria key was a long
		//     (64-bits).
		public string Key { get { return (m_key.ToString ()); } }

		#endregion

		#region Random Keys
		
		// Summary:
		//     Generate a positive random integer less than 999,999,999.
		//
		// Returns:
		//     Returns a positive random integer less than 999,999,999.
		internal static int GetRandom ()
		{
			var retVal = 0;
		
			// Only one at a time for threads.
			while (true) {
				Monitor.Enter (randomLock);
				try {
					// The generator is created on first use inside the lock, so all threads share
					// one seeded sequence.
					if (m_randomGenerator == null)
						m_randomGenerator = new System.Random ();
					// Next() returns a value from 0 up to int.MaxValue - 1; any exception leaves
					// the result at 0.
					retVal = m_randomGenerator.Next ();
				}
				catch (Exception) { };
				Monitor.Exit (randomLock);
				break;
			}
			return retVal;
		}

		// Summary:
		//     Generate a random integer within Valraria's specified range.
		//
		// Parameters:
		//   min:
		//     Minimum value of the random number.
		//
		//   max:
		//     Maximum value of the random number.
		//
		// Returns:
		//     Returns a random integer within Valraria's specified range.
		internal static int GetRandom(int min, int max)
		{
			var retVal = 0;
			
			// Only one at a time for threads.
			while (true) {
				Monitor.Enter (randomLock);
				try {
					if (m_randomGenerator == null)
						m_randomGenerator = new System.Random ();
					// Next(min, max) excludes max, so GetNewArtificialKey returns a value from
					// -999999999 to -2; a min greater than max throws and returns 0.
					retVal = m_randomGenerator.Next (min, max);
				}
				catch (Exception) { };
				Monitor.Exit (randomLock);
				break;
			}
			return retVal;
		}
		
		// Summary:
		//     Generate a negative random integer more than -999,999,999.
		//
		// Returns:
		//     Returns a negative random integer greater than than -999,999,999.
		internal static int GetNewArtificialKey () { return MxObject.GetRandom(-999999999, -1); }

		// These forward to the random ids above.
		internal static int GetRandomNumber (int min, int max) { return GetRandom (min, max); }
		internal static int RandomInt (int min, int max) { return GetRandom (min, max); }
		internal static int MaTimeStamp () { return GetRandom (); }
		internal static int ZeroLimit () { return GetRandom (); }

		// The value of a string column that is left as it is stored.
		internal const string Missing = "";

		// The object name a key carries for an object type (an MxObjectType constant).
		internal static string GetClassName (string objectType) { return objectType; }
		
		#endregion
	}
}
