/*
 * Entity key for sales processes, packed from SalesProcess, the id and the number.
 */
using System;

namespace QuaneTec.Client.Object
{
	public class SalesProcessKey : MxEntityKeyBase
	{

		public SalesProcessKey() : base("SalesProcess")
		{
			EntityType = MX.EntityType.SalesProcess;
		}

		/// <summary>
		/// Number defaults to 0, so new SalesProcessKey("abc") packs the parts SalesProcess, abc
		/// and 0.
		/// </summary>
		public SalesProcessKey(string id, int number = 0) : base("SalesProcess")
		{
			EntityType = MX.EntityType.SalesProcess;
			if (!Assign(id, number))
			{
				throw new InvalidProgramException();
			}
		}

		public override void Clear()
		{
			base.Clear();
			EntityType = MX.EntityType.SalesProcess;
		}

	}
}
