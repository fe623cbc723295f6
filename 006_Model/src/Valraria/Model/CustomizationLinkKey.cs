/*
 * Int32 link key whose Value is the URL-safe Base64 form of "LNK.LinkID=<id>". TryParse accepts
 * only keys that decode to two tokens with "LNK" first, and Assign can copy another key.
 */
using System;
using System.Diagnostics.CodeAnalysis;
namespace Valraria.Model
{
	public class CustomizationLinkKey : MxInt32KeyBase
	{
		public CustomizationLinkKey() : base(EntityType.CustomizationLink)
		{}
		public CustomizationLinkKey(KeySchema schema) : base(EntityType.CustomizationLink)
		{}
		public void Assign(CustomizationLinkKey Key)
		{
			// A null Key throws here; otherwise both the encoded Value and the Id are taken over.
			Value = Key.Value;
			Id    = Key.Id;
		}
		public override void Assign(int Id)
		{
			this.Value = MxKey.EncodeUrlSafeBase64(string.Concat("LNK", ".LinkID=", Id));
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
				if (!MxKey.FirstKeyEquals(tokens, "LNK"))
					return false;
				this.Value = key;
				// An ID outside the Int32 range, such as 3000000000, throws; the catch turns this
				// into false, with Value already set to key.
				this.Id = Convert.ToInt32(tokens[1]);
				return true;
			}
			catch (Exception) {
				return false;
			}
		}
	}
}
