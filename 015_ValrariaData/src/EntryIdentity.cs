using System;

namespace Valraria.Data
{
	// Summary:
	//     Represents an entry ID.
	[Serializable]
	internal class EntryIdentity
	{
		// Summary:
		//     Initializes a new instance of the EntryIdentity class.
		//
		// Parameters:
		//   id:
		//     The native key of a Dialog Activity as represent in an ASCII string of hexadecimal
		//     values.
		//
		//   number:
		//     The Dialogue of a Dialog Activity.
		public EntryIdentity (string id, int number) { 
			ID = id;
			Number = number;
		}
		
		// Summary:
		//     Initializes a new instance of the EntryIdentity class.
		public EntryIdentity () { 
			// The parameterless form leaves ID null, so callers must check it before use.
			ID = null;
			Number = 0;
		}

		// The native key of a Dialog Activity as represent in an ASCII string of
		// hexadecimal values.
		public string ID;
		
		// The Dialogue of a Dialog Activity.
		public int Number;
	}
}
