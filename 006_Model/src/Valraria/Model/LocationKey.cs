/*
 * Builds and reads Location keys: a Location entity name and a uid packed into one URL-safe Base64
 * string, which TryParse decodes and checks before taking the uid.
 */
using System;

namespace Valraria.Model
{
	public class LocationKey : UidKey
	{
		public EntityType EntityType { get { return Model.EntityType.Location; } }

		internal LocationKey() { }

		public LocationKey(KeySchema schema) : base(schema) { }

		public LocationKey(string uid, bool key = false) : base(uid, key) { }

		public override bool Assign(string uid) { return Assign(LocationSchema.EntityName, uid); }

		protected bool Assign(string ent, string uid)
		{
			// A null or empty uid is rejected and leaves Value and Uid unchanged.
			if (string.IsNullOrEmpty(uid))
				return false;
			else
			{
				Value = EncodeUrlSafeBase64(ent + KeySeparator + uid);
				Uid = uid;
			}
			return true;
		}

		public override bool TryParse(string key)
		{
			if (string.IsNullOrEmpty(key)) return false;

			try
			{
				string[] tokens;
				if (!TryDecodeTokens(out tokens, key)) return false;
				// Only two tokens, entity name then uid, are accepted; any exception while
				// decoding also gives false.
				if (tokens.Length != (2)) return false;
				if (!FirstKeyEquals(tokens, LocationSchema.EntityName)) return false;
				Value = key;
				Uid = tokens[1];
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}
	}
}
