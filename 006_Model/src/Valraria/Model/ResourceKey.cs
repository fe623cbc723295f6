/*
 * Builds and reads Resource keys: the Resource entity name and a uid, joined by the key separator
 * and stored as URL-safe Base64; TryParse reverses this and keeps the uid.
 */
using System;

namespace Valraria.Model
{
	public class ResourceKey : UidKey
	{
		public EntityType EntityType { get { return Model.EntityType.Resource; } }

		internal ResourceKey() { }

		public ResourceKey(KeySchema schema) : base(schema) { }

		public ResourceKey(string uid, bool key = false) : base(uid, key) { }

		public override bool Assign(string uid) { return Assign(ResourceSchema.EntityName, uid); }

		protected bool Assign(string ent, string uid)
		{
			// An empty or null uid returns false and changes nothing.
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
				// The decoded key must have two tokens, the first equal to the Resource entity
				// name; a decoding exception also returns false.
				if (tokens.Length != (2)) return false;
				if (!FirstKeyEquals(tokens, ResourceSchema.EntityName)) return false;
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
