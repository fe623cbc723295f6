using System;

namespace Valraria.Model
{
    /// <summary>
    /// Key class for NotificationTarget objects
    /// </summary>
    public class NotificationTargetKey : MxInt32KeyBase
    {
		public NotificationTargetKey(): base(EntityType.NotificationTarget) {}
		public NotificationTargetKey(KeySchema schema): base(schema, EntityType.NotificationTarget) {}

        /// <summary>
        /// Assigns values to this Key using the provided key object.
        /// </summary>
        /// <param name="key">Key object, which must be NotificationTargetKey</param>
        public void Assign(NotificationTargetKey key)
        {
            Value = key.Value;
            Id = key.Id;
        }

        /// <summary>
        /// The token is the type tag and the id joined by the key delimiter, then URL-safe Base64
        /// encoded; the id and token stay in step.
        /// </summary>
        public override void Assign(int Id)
        {
            Value = MxKey.EncodeUrlSafeBase64(_ts0_51 + FieldCode.KeyDelim + Id);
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
				// Accepts only an encoded pair whose first token is this type's tag, so a key of
				// another type or a bare number is rejected.
				if (!MxKey.TryDecodeTokens(out a, key)) { return false; }
				if (2 == a.Length)
				{
					if (MxKey.FirstKeyEquals(a, _ts0_51))
                    {
                        Value = key;
                        // A non-numeric or out-of-range id throws here and turns into false, but
                        // Value has already been set by then.
                        Id = Convert.ToInt32(a[1]);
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
