/*
 * An integer sales-team key stored as URL-safe Base64 of the SalesTeam type, a separator and the
 * id; TryParse reverses this.
 */
using System;

namespace Valraria.Model
{
	public class SalesTeamKey : MxInt32KeyBase
	{
		protected const string ObjectType = "SalesTeam";

		public SalesTeamKey() : base(EntityType.SalesTeam) { }
		public SalesTeamKey(KeySchema schema) : base(schema, EntityType.SalesTeam) { }

		public void Assign(SalesTeamKey key)
		{
			Value = key.Value;
			Id = key.Id;
		}

		public override void Assign(int Id)
		{
			Value = EncodeUrlSafeBase64(ObjectType + KeySeparator + Id);
			this.Id = Id;
		}

		public override bool TryParse(string key)
		{
			try
			{
				string[] tokens;
				if (!TryDecodeTokens(out tokens, key)) return false;
				if (tokens.Length != (2)) return false;
				// ObjectType must match what Assign encodes, or this class cannot parse its own
				// keys.
				if (!FirstKeyEquals(tokens, ObjectType)) return false;
				Value = key;
				// A non-numeric or overflowing id throws here and is caught, so the method returns
				// false.
				Id = Convert.ToInt32(tokens[1]);
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}
	}
}
