/*
 * Entity key for processes, packed from key type Process, the id and the number.
 */
using System;

namespace QuaneTec.Client.Object
{
	public class ProcessKey : MxEntityKeyBase
	{

		public ProcessKey() : base("Process")
		{
			EntityType = MX.EntityType.Process;
		}

		public ProcessKey(string id, int number) : base("Process")
		{
			EntityType = MX.EntityType.Process;
			if (!Assign(id, number))
			{
				throw new InvalidProgramException();
			}
		}

		public override void Clear()
		{
			base.Clear();
			// Restores the type that Clear reset to Unknown, so typed Assign calls still match.
			EntityType = MX.EntityType.Process;
		}

	}
}
