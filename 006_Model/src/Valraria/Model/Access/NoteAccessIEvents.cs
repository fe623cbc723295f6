/*
 * Declares before and after handler delegate types for note access, each returning bool.
 */
using System;

namespace Valraria.Model.Access
{
	public delegate bool NoteAccessBeforeEventHandler(INoteAccess o, INoteObject n, EventArgs ev);

	public delegate bool NoteAccessAfterEventHandler(INoteAccess o, INoteObject n, EventArgs ev);

}
