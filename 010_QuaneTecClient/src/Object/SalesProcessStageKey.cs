/*
 * Two sales stage keys that share entity type SalesStage: the setup key packs key type, id and
 * number through the base, while the stage key packs only key type and id.
 */
using System;

namespace QuaneTec.Client.Object
{
	public class SalesStageSetupKey : MxEntityKeyBase
	{

		public SalesStageSetupKey() : base("SalesProcessStageSetup")
		{
			EntityType = MX.EntityType.SalesStage;
		}

		public SalesStageSetupKey(string id, int number = 0) : base("SalesProcessStageSetup")
		{
			EntityType = MX.EntityType.SalesStage;
			if (!Assign(id, number))
			{
				throw new InvalidProgramException();
			}
		}

		public override void Clear()
		{
			base.Clear();
			EntityType = MX.EntityType.SalesStage;
		}
	}

	public class SalesStageKey : MxEntityKeyBase
	{

		public SalesStageKey() : base("SalesProcessStage")
		{
			EntityType = MX.EntityType.SalesStage;
		}

		public SalesStageKey(string id, int number = 0) : base("SalesProcessStage")
		{
			EntityType = MX.EntityType.SalesStage;
			if (!Assign(id, number))
			{
				throw new InvalidProgramException();
			}
		}

		/// <summary>
		/// Skips the base, so the entity type is left as it is and the number is kept but not
		/// packed into Value.
		/// </summary>
		public override bool Assign(string id, int number)
		{
			if (string.IsNullOrEmpty(id))
			{
				return false;
			}
			Id = id;
			this.number = number;
			Value = MxKey.Pack(keyType + "\t" + id);

			return true;
		}

		/// <summary>
		/// Needs exactly two parts for this key type; the number is not packed, so Assign("abc", 5)
		/// then TryParse(Value) yields number 0.
		/// </summary>
		public override bool TryParse(string key)
		{
			try
			{
				if (!MxKey.Unpack(out string[] split, key))
				{
					return false;
				}

				if (split.Length != 2)
				{
					return false;
				}

				if (!MxKey.IsForObject(split, keyType))
				{
					return false;
				}

				Value = key;
				Id = split[1];
				number = 0;
			}
			catch (Exception)
			{
				return false;
			}

			return true;
		}

		public override void Clear()
		{
			base.Clear();
			EntityType = MX.EntityType.SalesStage;
		}
	}
}
