using System;

namespace Valraria.Model
{
    /// <summary>
    /// Key class for NotificationMessage objects
    /// </summary>
    public class NotificationMessageKey : MxInt64KeyBase
    {
		public NotificationMessageKey(KeySchema schema): base(schema, EntityType.NotificationMessage) {}
		internal NotificationMessageKey(): base(EntityType.NotificationMessage) {}

        /// <summary>
        /// Assigns values to this Key using the provided key object.
        /// </summary>
        /// <param name="key">Key object, which must be NotificationMessageKey</param>
        public void Assign(NotificationMessageKey key)
        {
            Value = key.Value;
            Id = key.Id;
        }

        /// <summary>
        /// Token: type tag and 64-bit id joined by the key delimiter, then URL-safe Base64 encoded.
        /// </summary>
        public override void Assign(long Id)
        {
            Value = MxKey.EncodeUrlSafeBase64(_ts0_58 + FieldCode.KeyDelim + Id);
            this.Id = Id;
        }

        /// <summary>
        /// Demarshalling support
        /// </summary>
		public override bool TryParse(string key)
		{
			try
			{
				string[] a;
				// Only an encoded pair with this type's tag is accepted; a bare number or a key of
				// another type is rejected.
				if (!MxKey.TryDecodeTokens(out a, key)) { return false; }
				if (2 == a.Length)
				{
					if (MxKey.FirstKeyEquals(a, _ts0_58))
                    {
                        Value = key;
                        // A bad id throws and gives false, but Value was already set just above.
                        Id = Convert.ToInt64(a[1]);
                    }
					else
                    {
                        return false;
                    }
				}
				else { return false; }
			}
			catch (Exception) { return false; }

			return true;
		}
    }
}
