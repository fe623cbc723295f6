namespace Valraria.Model
{
	public partial class MxKey
	{
		/// <summary>Separates the tokens of an encoded key; TryDecodeTokens splits on it.</summary>
		internal const string SEPARATOR = "\t";
		public const string Separator = SEPARATOR;
		public const string Seperator = SEPARATOR;
		public const string KeySeparator = SEPARATOR;
		public const string KeyValueSeperator = SEPARATOR;

		/// <summary>
		/// Type tags of the event, notification-target and notification-message keys: slots 50, 51 and 58
		/// of the hidden string table 0. They stay undecoded; like StringTableLoader, each holds its own
		/// slot marked with '#', never the text.
		/// </summary>
		protected static readonly string _ts0_50 = "#ts0_50";
		protected static readonly string _ts0_51 = "#ts0_51";
		protected static readonly string _ts0_58 = "#ts0_58";

		/// <summary>First token of a key whose record has not been loaded yet.</summary>
		public const string UnloadedSymbol = "~";

		/// <summary>The uid standing for public access rights.</summary>
		public const string PublicRights = "Public";

		/// <summary>First token of a user uid key and of a group uid key.</summary>
		public const string KEY_USER = "U";
		public const string KEY_GROUP = "G";

		/// <summary>True when the key holds its encoded text.</summary>
		public bool HasKey { get { return !string.IsNullOrEmpty(Value); } }
	}

	public partial class CustomChildKey
	{
		/// <summary>Key type written into the encoded key.</summary>
		public const string EntityTypeStr = ObjectName;
	}

	public partial class SalesStageKey
	{
		/// <summary>Key type written into the encoded key, as for the sales stage setup key.</summary>
		public const string EntityTypeStr = "SalesStage";
	}
}
