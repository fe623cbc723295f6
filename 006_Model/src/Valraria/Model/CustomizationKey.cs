/*
 * Int64 customization key whose Value is the URL-safe Base64 form of "APP.UDFSetupID=<id>".
 * TryParse accepts only keys that decode to two tokens with "APP" first.
 */
using System;
using System.Diagnostics.CodeAnalysis;
namespace Valraria.Model
{
	public class CustomizationKey : MxInt64KeyBase
	{
		public CustomizationKey(KeySchema schema) : base(schema, EntityType.Customization)
		{ }

		internal CustomizationKey() : base(EntityType.Customization)
		{ }

		public override void Assign(long Id)
		{
			this.Value = MxKey.EncodeUrlSafeBase64(string.Concat("APP", ".UDFSetupID=", Id));
			this.Id = Id;
		}
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		public override bool TryParse(string key)
		{
			try {
				string[] tokens;
				if (!MxKey.TryDecodeTokens(out tokens, key))
					return false;
				var len = tokens.Length;
				if (len != 2)
					return false;
				if (!MxKey.FirstKeyEquals(tokens, "APP"))
					return false;
				this.Value = key;
				// A non-numeric or overflowing ID throws, which is caught so TryParse returns
				// false, but by then Value already holds key.
				this.Id = Convert.ToInt64(tokens[1]);
				return true;
			}
			catch (Exception) {
				return false;
			}
		}
	}
}
