/*
 * Entity key for process stages, packed from ProcessStage, the id and the number.
 */
using System;

namespace QuaneTec.Client.Object
{
	public class ProcessStageKey : MxEntityKeyBase
	{

		public ProcessStageKey() : base("ProcessStage")
		{
			EntityType = MX.EntityType.ProcessStage;
		}

		public ProcessStageKey(string id, int number) : base("ProcessStage")
		{
			EntityType = MX.EntityType.ProcessStage;
			if (!Assign(id, number))
			{
				throw new InvalidProgramException();
			}
		}

		public override void Clear()
		{
			// Without the next line, Clear leaves the type Unknown and typed Assign calls fail on
			// the mismatch.
			base.Clear();
			EntityType = MX.EntityType.ProcessStage;
		}

	}
}
