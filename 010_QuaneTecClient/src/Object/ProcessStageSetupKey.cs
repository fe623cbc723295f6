/*
 * Entity key for process stage setups, packed from ProcessStageSetup, the id and the number.
 */
using System;

namespace QuaneTec.Client.Object
{
	public class ProcessStageSetupKey : MxEntityKeyBase
	{

		public ProcessStageSetupKey() : base("ProcessStageSetup")
		{
			EntityType = MX.EntityType.ProcessStageSetup;
		}

		public ProcessStageSetupKey(string id, int number) : base("ProcessStageSetup")
		{
			EntityType = MX.EntityType.ProcessStageSetup;
			// Id abc with number 3 packs the parts ProcessStageSetup, abc and 3; an empty id
			// throws.
			if (!Assign(id, number))
			{
				throw new InvalidProgramException();
			}
		}

		public override void Clear()
		{
			base.Clear();
			EntityType = MX.EntityType.ProcessStageSetup;
		}

	}
}
