/*
 * Key for sales stages, parsed from a token string and encoded as a URL-safe string of type and
 * id.
 */
using System;

namespace Valraria.Model
{
	public partial class SalesStageKey: MxEntityKeyBase
	{
		public SalesStageKey() 
			: base(EntityTypeStr)
		{
			EntityType = Valraria.Model.EntityType.SalesStage;
		}
		
		public SalesStageKey(KeySchema schema)
			: base(schema, EntityTypeStr)
		{
		}

		public override bool TryParse(string key)
		{
			try
			{
				string[] fields;
				if (!MxKey.TryDecodeTokens(out fields, key))
					return false;
				// Only a two-token key whose first token matches the entity type is accepted; the
				// raw string is kept as Value, the second token as Id, and number resets to 0.
				switch (fields.Length)
				{
					case 2:
						if (!MxKey.FirstKeyEquals(fields, EntityTypeStr))
							return false;
						Value = key;
						break;
					default:
						return false;
				}
				Id = fields[1];
				number = 0;
			}
			catch(Exception)
			{
				return false;
			}
			return true;
		}

		public override bool Assign(string id, int number)
		{
			if (string.IsNullOrEmpty(id))
				return false;
			Id = id;
			this.number = number;
			Value = MxKey.EncodeUrlSafeBase64(keyType + ":" + id);
			return true;
		}
	}
}
