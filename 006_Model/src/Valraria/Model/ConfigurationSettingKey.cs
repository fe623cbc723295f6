/*
 * Key for a configuration setting identified by four code strings. Assign encodes them as six
 * tokens: UnloadedSymbol, a string table entry and the four codes. TryParse reads that same layout
 * back.
 */
using System;

namespace Valraria.Model
{
	public class ConfigurationSettingKey : MxKeyBase
	{
		public string Code1 { get; protected set; }

		public string Code2 { get; protected set; }

		public string Code3 { get; protected set; }

		public string Code4 { get; protected set; }

		public ConfigurationSettingKey()
			: base(EntityType.ConfigurationSetting)
		{
		}

		public ConfigurationSettingKey(KeySchema schema) : base(schema) { }

		/// <summary>
		/// Copies value and codes from another key without re-encoding them.
		/// </summary>
		public void Assign(ConfigurationSettingKey key)
		{
			this.Value = key.Value;
			this.Code1 = key.Code1;
			this.Code2 = key.Code2;
			this.Code3 = key.Code3;
			this.Code4 = key.Code4;
		}

		public void Assign(string c1, string c2, string c3, string c4)
		{
			// Null codes become empty strings, both in the encoded value and in Code1 to Code4, so
			// a parsed key always has six tokens.
			this.Value = MxKey.EncodeUrlSafeBase64(MxKey.UnloadedSymbol + MxKey.Seperator + StringTableLoader.GetString(30055) + MxKey.Seperator + (c1 ?? string.Empty) + MxKey.Seperator + (c2 ?? string.Empty) + MxKey.Seperator + (c3 ?? string.Empty) + MxKey.Seperator + (c4 ?? string.Empty));
			this.Code1 = c1 ?? string.Empty;
			this.Code2 = c2 ?? string.Empty;
			this.Code3 = c3 ?? string.Empty;
			this.Code4 = c4 ?? string.Empty;
		}

		public override bool TryParse(string key)
		{
			try
			{
				if (!TryDecodeTokens(out var fieldValues, key))
					return false;

				// Token 1, the string table entry, is not checked; only the count and the leading
				// UnloadedSymbol are checked.
				if (fieldValues.Length != 6)
					return false;

				if (!FirstKeyEquals(fieldValues, MxKey.UnloadedSymbol))
					return false;

				Code1 = fieldValues[2];
				Code2 = fieldValues[3];
				Code3 = fieldValues[4];
				Code4 = fieldValues[5];
				// Value is set last, so a failed parse never changes it.
				this.Value = key;
			}
			catch (Exception)
			{
				return false;
			}

			return true;
		}
	}
}
