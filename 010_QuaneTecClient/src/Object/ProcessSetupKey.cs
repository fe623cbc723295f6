/*
 * Entity key for process setups, packed from ProcessSetup, the id and the number.
 */
using System;

namespace QuaneTec.Client.Object
{
	public class ProcessSetupKey : MxEntityKeyBase
	{

		public ProcessSetupKey() : base("ProcessSetup")
		{
			EntityType = MX.EntityType.ProcessSetup;
		}

		public ProcessSetupKey(string id, int number) : base("ProcessSetup")
		{
			EntityType = MX.EntityType.ProcessSetup;
			// A null or empty id fails Assign, so the constructor throws.
			if (!Assign(id, number))
			{
				throw new InvalidProgramException();
			}
		}

		public override void Clear()
		{
			base.Clear();
			EntityType = MX.EntityType.ProcessSetup;
		}

	}
}
