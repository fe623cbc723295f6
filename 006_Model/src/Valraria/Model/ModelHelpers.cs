/*
 * Holds the model layer's shared static helpers: a catalogue of every key type, a catalogue of
 * field schemas built for an access context, and string and number comparison utilities. Almost
 * all string helpers compare ordinally and ignore case, and they return -1, false or null on null
 * or empty input instead of throwing. SysString groups the same rules under one name and adds a
 * hashing comparer that matches them. GetSchema looks things up by walking the lazy sequence that
 * GetSchemas yields. CreateEntityKeyFromString turns an encoded key string back into an
 * MxEntityKey that the caller supplies.
 */
using System;
using Valraria.Authentication;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Concurrent;

using static Valraria.Model.SchemaSchema;
namespace Valraria.Model
{
	public static partial class ModelHelpers
	{
		/// <summary>
		/// Each enumeration builds a new instance of every key type in the order shown, with the
		/// base MxKey yielded last, so callers get fresh objects they can change without affecting
		/// later enumerations.
		/// </summary>
		public static IEnumerable<MxKey> Keys
		{
			get
			{
				yield return new AbEntryKey();
				yield return new AbEntryDefaultKey();

				yield return new LeadKey();
				yield return new ActionPlanKey();
				yield return new AppointmentKey();
				yield return new AddressKey();
				yield return new CaseKey();
				yield return new CaseDefaultKey();
				yield return new CampaignKey();
				yield return new CompanyKey();
				yield return new ContactKey();
				yield return new CustomChildKey();
				yield return new CustomKey();
				yield return new EmailProfileKey();
				yield return new EmailMessageKey();
				yield return new ImportKey();
				yield return new IndividualKey();
				yield return new OpportunityKey();
				yield return new OpportunityDefaultKey();
				yield return new RelatedEntryKey();
				yield return new SalesProcessSetupKey();
				yield return new SalesProcessKey();
				yield return new SalesStageSetupKey();
				yield return new AttachmentKey();

				yield return new MxEntityKey();
				yield return new ProcessSetupKey();
				yield return new ProcessStageSetupKey();
				yield return new ProcessKey();
				yield return new ProcessStageKey();

				yield return new LinkKey();
				yield return new InteractionKey();
				yield return new PhoneLogKey();
				yield return new ConfigurationSettingKey();
				yield return new DocumentKey();
				yield return new FavoriteListKey();
				yield return new FolderKey();
				yield return new ImportTemplateKey();
				yield return new NoteKey();
				yield return new NotificationSetupKey();
				yield return new NotificationTargetKey();
				yield return new RecurringPatternKey();
				yield return new SalesStageKey();
				yield return new SalesTeamKey();
				yield return new TaskKey();
				yield return new TerritoryKey();

				yield return new ColumnSetupKey();
				yield return new KeyFieldListKey();
				yield return new KeyFieldDefinitionKey();
				yield return new WidgetLayoutKey();
				yield return new WidgetConfigKey();
				yield return new RecentEntryKey();
				yield return new FieldMappingKey();
				yield return new CustomizationStringKey();
				yield return new CustomizationLinkKey();

				yield return new SAML2ConfigKey();
				yield return new CurrencyExchangeKey();
				yield return new NotificationMessageKey();
				yield return new CustomizationKey();
				yield return new CampaignTemplateKey();

				yield return new SecGroupKey();
				yield return new LocationKey();
				yield return new ResourceKey();
				yield return new UserKey();
				yield return new ActivityVisibilityKey();
				yield return new CalendarLegendKey();

				yield return new UidKey();
				yield return new AuditLogKey();
				yield return new EventKey();

				yield return new SearchCatalogKey();
				yield return new ProductKey();
				yield return new ProductSetupKey();


				yield return new CaseStatusGroupKey();
				yield return new WidgetKey();
				yield return new FreeTimeKey();
				yield return new FieldCodeKey();
				yield return new StringItemKey();
				yield return new UdfItemKey();

				yield return new MxKey();
			}
		}

		/// <summary>
		/// Treats a null IValue the same as one without a value, so callers can test optional
		/// members without a null check of their own.
		/// </summary>
		public static bool HasValue(IValue o)
		{
			if (o == null) return false;
			return o.HasValue;
		}

		public static bool HasMetadata(IValue o)
		{
			if (o == null) return false;
			return o.HasMetadata;
		}

		/// <summary>
		/// Ordinal and case-insensitive; string.Compare orders null before any string and counts
		/// two nulls as equal, so EqualSysCaseless(null, null) is true.
		/// </summary>
		public static int CompareSysCaseless(string s1, string s2) => string.Compare(s1, s2, StringComparison.OrdinalIgnoreCase);

		public static int CaselessSysCompare(string s1, string s2) => CompareSysCaseless(s1, s2);

		/// <summary>
		/// Uses invariant-culture rules rather than ordinal ones, so for some non-ASCII characters
		/// its result can differ from CompareSysCaseless.
		/// </summary>
		public static int CompareCaseless(string s1, string s2) => string.Compare(s1, s2, StringComparison.InvariantCultureIgnoreCase);
		/// <summary>
		/// Ordinal and case-sensitive: "a" and "A" are unequal, and ordering follows UTF-16 code
		/// unit values.
		/// </summary>
		public static int CompareSys(string s1, string s2) => string.Compare(s1, s2, StringComparison.Ordinal);

		public static bool EqualSysCaseless(string s1, string s2) => CompareSysCaseless(s1, s2) == 0;
		/// <summary>
		/// Extension form; "abc".CaselessSysEqual("ABC") binds to this overload rather than the
		/// params one, because C# prefers the non-params form when both fit.
		/// </summary>
		public static bool CaselessSysEqual(this string s1, string s2) => CompareSysCaseless(s1, s2) == 0;
		/// <summary>
		/// True as soon as any extra value matches s1 ordinally ignoring case; with no extras the
		/// loop never runs and the result is false.
		/// </summary>
		public static bool CaselessSysEqual(string s1, params string[] extra)
		{
			foreach (var e in extra)
				if (CompareSysCaseless(s1, e) == 0) return true;
			return false;
		}

		/// <summary>
		/// Created once, when the class is first initialized, and shared by internal callers rather
		/// than each creating its own generator.
		/// </summary>
		internal static System.Random SharedRandom = new System.Random();

		public static bool EqualCaseless(this string s1, string s2) => CompareCaseless(s1, s2) == 0;
		public static bool EqualSys(string s1, string s2) => CompareSys(s1, s2) == 0;
		/// <summary>
		/// A null string comes back as null instead of throwing; any other string is lowered with
		/// string.ToLower.
		/// </summary>
		public static string ToSysLower(this string s)
		{
			if (s == null) return null;
			return s.ToLower();
		}
		/// <summary>
		/// Returns -1 when either string is null or empty, whereas string.IndexOf would return
		/// start for an empty match; an out-of-range start still throws from string.IndexOf.
		/// </summary>
		public static int IndexOfSysCaseless(string s, string match, int start = 0)
		{
			if (string.IsNullOrEmpty(s)) return -1;
			if (string.IsNullOrEmpty(match)) return -1;

			return s.IndexOf(match, start, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// An empty or null s gives false, but a non-empty s with an empty match gives true,
		/// because every string starts with the empty string.
		/// </summary>
		public static bool StartWithCaselessSys(string s, string match)
		{
			if (string.IsNullOrEmpty(s)) return false;
			return s.StartsWith(match, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Formats each item with fmt and joins the results with s; for example, the ints 1, 2, 3
		/// with ToString give "1, 2, 3". One item is returned as is, with no separator, and an
		/// empty sequence gives null rather than an empty string.
		/// </summary>
		public static string Concat<T>(IEnumerable<T> e, Func<T, string> fmt, string s = ", ")
		{
			var parts = new List<string>();
			foreach (var item in e)
				parts.Add(fmt(item));
			if (parts.Count > 1) return string.Join(s, parts);
			if (parts.Count == 1) return parts[0];
			return null;
		}

		/// <summary>The numeric twin of SysString: the comparisons the option readers call.</summary>
		public static class SysNumeric
		{
			public static bool Equal(int n1, int n2) => n1 == n2;
		}

		/// <summary>
		/// Repeats the top-level caseless helpers under one class name, all ordinal and
		/// case-insensitive, with params overloads that test a string against several candidates at
		/// once.
		/// </summary>
		public static class SysString
		{
			/// <summary>
			/// Equality follows SysString.Equal, which is ordinal and ignores case. Hashing
			/// uses the same ordinal case folding so that equal strings get the same hash.
			/// </summary>
			internal class CaseInsensitiveComparer : IEqualityComparer<string>
			{
				public bool Equals(string x, string y)
				{
					return ModelHelpers.SysString.Equal(x, y);
				}

				public int GetHashCode(string o)
				{
					return StringComparer.OrdinalIgnoreCase.GetHashCode(o);
				}
			}
			public static int Compare(string s1, string s2) => string.Compare(s1, s2, StringComparison.OrdinalIgnoreCase);
			/// <summary>
			/// Compares at most length characters from the start of each string; Compare("ABCx",
			/// "abcy", 3) is 0 because only "ABC" and "abc" are compared.
			/// </summary>
			public static int Compare(string s1, string s2, int length) => string.Compare(s1, 0, s2, 0, length, StringComparison.OrdinalIgnoreCase);
			public static bool Equals(string s1, string s2) => Compare(s1, s2) == 0;
			/// <summary>
			/// True if s1 matches any candidate; an empty candidate list gives false, since Any
			/// finds nothing.
			/// </summary>
			public static bool Equals(string s1, params string[] s) => s.Any(c => Equals(s1, c));
			public static bool Equal(string s1, string s2) => Compare(s1, s2) == 0;
			public static bool Equal(string s1, params string[] s) => s.Any(c => Equal(s1, c));
			public static string ToUpper(string s)
			{
				if (s == null) return null;
				return s.ToUpper();
			}

			public static string ToLower(string s)
			{
				if (s == null) return null;
				return s.ToLower();
			}

			/// <summary>
			/// Follows the same rules as IndexOfSysCaseless: -1 for null or empty input on either
			/// side, otherwise an ordinal, case-insensitive search from start.
			/// </summary>
			public static int IndexOf(string s, string match, int start = 0)
			{
				if (string.IsNullOrEmpty(s)) return -1;
				if (string.IsNullOrEmpty(match)) return -1;

				return s.IndexOf(match, start, StringComparison.OrdinalIgnoreCase);
			}
			public static bool StartWith(string s, string match)
			{
				if (string.IsNullOrEmpty(s)) return false;
				return s.StartsWith(match, StringComparison.OrdinalIgnoreCase);
			}
			/// <summary>
			/// Tests each prefix in turn through the single-match overload and stops at the first
			/// hit; a null or empty s is rejected up front, so no prefix is tested.
			/// </summary>
			public static bool StartWith(string s, params string[] match)
			{
				if (string.IsNullOrEmpty(s)) return false;

				return match.Any(c => StartWith(s, c));
			}

			public static bool EndWith(string s, string match)
			{
				if (string.IsNullOrEmpty(s)) return false;
				return s.EndsWith(match, StringComparison.OrdinalIgnoreCase);
			}
			public static bool EndWith(string s, params string[] match)
			{
				if (string.IsNullOrEmpty(s)) return false;

				return match.Any(c => EndWith(s, c));
			}
			/// <summary>
			/// Looks for a whole element equal to match, ignoring case; this differs from the
			/// string overload below, which looks for a substring.
			/// </summary>
			public static bool Contains(IEnumerable<string> ls, string match)
			{
				foreach (var s in ls)
					if (Equal(s, match)) return true;
				return false;
			}

			/// <summary>
			/// Substring test built on IndexOf, so an empty or null match is never found, even
			/// inside a non-empty string.
			/// </summary>
			public static bool Contains(string ls, string match) => IndexOf(ls, match) >= 0;

			/// <summary>
			/// Each read creates a new comparer; it can be passed to a dictionary or HashSet so
			/// that keys differing only in case count as one.
			/// </summary>
			public static IEqualityComparer<string> Comparer => new CaseInsensitiveComparer();
		}


		/// <summary>
		/// Creates the object on the first call and stores it back through the ref; later calls
		/// return that same instance unchanged.
		/// </summary>
		public static T EnsureObject<T>(ref T obj) where T : new()
		{
			if (obj == null)
				obj = new T();
			return obj;
		}

		/// <summary>
		/// Decodes skey into tokens and needs exactly three: an entity name, a text part passed
		/// through unchanged, and a number. The name chooses the EntityType, and the caller's key
		/// is filled through Assign.
		/// </summary>
		public static bool CreateEntityKeyFromString(string skey, ref MxEntityKey key)
		{
			var arry = new string[0];
			if (!MxKey.TryDecodeTokens(out arry, skey)) return false;
			// A failed decode or a token count other than three returns false before anything is
			// written to key.
			if ((arry?.Length ?? 0) != 3) return false;

			var name = arry[0];
			// Names are matched with == (ordinal and case-sensitive), unlike the caseless helpers
			// above. Four string-table entries all map to AddressBook, one to CustomerService and
			// one to Opportunity, and any other name returns false. Convert.ToInt32 throws
			// FormatException on non-numeric third tokens rather than returning false.
			if (name == StringTable.GetString(16642) || name == StringTable.GetString(16751) || name == StringTable.GetString(16762) || name == StringTable.GetString(16759))
				key.Assign(EntityType.AddressBook, arry[1], Convert.ToInt32(arry[2]));
			else if (name == StringTable.GetString(30479))
				key.Assign(EntityType.CustomerService, arry[1], Convert.ToInt32(arry[2]));
			else if (name == StringTable.GetString(16650))
				key.Assign(EntityType.Opportunity, arry[1], Convert.ToInt32(arry[2]));
			else
				return false;
			return key != null;
		}

		public static bool IsEvenNumber(int number)
		{
			return number % 2 == 0;
		}

		/// <summary>
		/// Both bounds are inclusive: with min 1 and max 10, the value 10 passes and returns true,
		/// while 0 or 11 throws ArgumentOutOfRangeException. The exception carries paramName and a
		/// message formatted from a string-table entry with min and max.
		/// </summary>
		public static bool ValidateRange(int value, int min, int max, string paramName)
		{
			if (value < min || value > max)
			{
				throw new ArgumentOutOfRangeException(paramName, string.Format(StringTable.GetString(25920), min, max));
			}
			return true;
		}

		/// <summary>
		/// Where and FirstOrDefault stop at the first schema the selector accepts, so schemas after
		/// it are never built. If that first match is not a T, the as cast returns null even when a
		/// later schema would fit.
		/// </summary>
		public static T GetSchema<T>(IAccessContext ctx, Func<MxFieldSchema, bool> selector) where T : MxFieldSchema => GetSchemas(ctx).Where(selector).FirstOrDefault() as T;
		/// <summary>
		/// Picks the first schema whose runtime type is T or derives from it. Because AbEntrySchema
		/// is yielded several times, GetSchema&lt;AbEntrySchema&gt;() returns the first one
		/// yielded, the ClientType.AbEntry variant.
		/// </summary>
		public static T GetSchema<T>(this IAccessContext ctx) where T : MxFieldSchema => GetSchemas(ctx).Where(c => typeof(T).IsAssignableFrom(c.GetType())).FirstOrDefault() as T;

		/// <summary>
		/// Lazily yields a new schema object bound to ctx for each entry, each given its own
		/// FieldCode from the string table. Every call and every enumeration builds new instances,
		/// so the order here decides what the GetSchema lookups find first.
		/// </summary>
		public static IEnumerable<MxFieldSchema> GetSchemas(IAccessContext ctx)
		{
			// The first AbEntrySchema applies to the three names that the Company, Individual and
			// Contact variants below each claim one at a time, so the general entry is found
			// before the narrower ones.
			yield return new AbEntrySchema(ctx, new FieldCode(StringTable.GetString(25961)), ClientType.AbEntry) { AppliesTo = new[] { StringTable.GetString(16751), StringTable.GetString(16759), StringTable.GetString(16762) } };
			yield return new AbEntryDefaultSchema(ctx, new FieldCode(StringTable.GetString(25970))) { AppliesTo = new[] { StringTable.GetString(16751), StringTable.GetString(16759), StringTable.GetString(16762) } };
			yield return new AbEntrySchema(ctx, new FieldCode(StringTable.GetString(25858)), ClientType.Company) { AppliesTo = new[] { StringTable.GetString(16751) } };
			yield return new AbEntrySchema(ctx, new FieldCode(StringTable.GetString(25867)), ClientType.Individual) { AppliesTo = new[] { StringTable.GetString(16759) } };
			yield return new AbEntrySchema(ctx, new FieldCode(StringTable.GetString(25887)), ClientType.Contact) { AppliesTo = new[] { StringTable.GetString(16762) } };
			yield return new ActionPlanSchema(ctx, new FieldCode(StringTable.GetString(25888)));
			yield return new AddressSchema(ctx, new FieldCode(StringTable.GetString(25908)));
			yield return new AppointmentSchema(ctx, new FieldCode(StringTable.GetString(25917)));
			yield return new ApptUserSchema(ctx, new FieldCode(StringTable.GetString(25794)));
			yield return new AuditLogSchema(ctx, new FieldCode(StringTable.GetString(25812)));
			yield return new CaseSchema(ctx, new FieldCode(StringTable.GetString(25822)));
			yield return new CaseDefaultSchema(ctx, new FieldCode(StringTable.GetString(25828)));
			yield return new ConfigurationSettingSchema(ctx, new FieldCode(StringTable.GetString(29602)));
			yield return new CustomSchema(ctx, new FieldCode(StringTable.GetString(25833)));
			yield return new CustomChildSchema(ctx, new FieldCode(StringTable.GetString(25841)));
			yield return new DocumentSchema(ctx, new FieldCode(StringTable.GetString(25734)));
			yield return new EmailMessageSchema(ctx, new FieldCode(StringTable.GetString(25736)));
			yield return new AttachmentSchema(ctx, new FieldCode(StringTable.GetString(25758)));
			yield return new EmailProfileSchema(ctx, new FieldCode(StringTable.GetString(25762)));
			yield return new EventSchema(ctx, new FieldCode(StringTable.GetString(25776)));
			yield return new FreeTimeSchema(ctx, new FieldCode(StringTable.GetString(25791)));
			yield return new FavoriteListSchema(ctx, new FieldCode(StringTable.GetString(25665)));
			yield return new FolderSchema(ctx, new FieldCode(StringTable.GetString(25687)));
			yield return new LocationSchema(ctx, new FieldCode(StringTable.GetString(25695)));
			yield return new ImportSchema(ctx, new FieldCode(StringTable.GetString(25697)));
			yield return new ImportTemplateSchema(ctx, new FieldCode(StringTable.GetString(25705)));
			yield return new NoteSchema(ctx, new FieldCode(StringTable.GetString(25721)));
			yield return new NotificationSetupSchema(ctx, new FieldCode(StringTable.GetString(25607)));
			yield return new NotificationTargetSchema(ctx, new FieldCode(StringTable.GetString(25618)));
			yield return new NotificationMessageSchema(ctx, new FieldCode(StringTable.GetString(25646)));
			yield return new OpportunitySchema(ctx, new FieldCode(StringTable.GetString(25659)));
			yield return new OpportunityDefaultSchema(ctx, new FieldCode(StringTable.GetString(7112)));
			yield return new CampaignSchema(ctx, new FieldCode(StringTable.GetString(7140)));
			yield return new ProductSetupSchema(ctx, new FieldCode(StringTable.GetString(7150)));
			yield return new ProductSchema(ctx, new FieldCode(StringTable.GetString(7164)));
			yield return new RecurringPatternSchema(ctx, new FieldCode(StringTable.GetString(7045)));
			yield return new ResourceSchema(ctx, new FieldCode(StringTable.GetString(7063)));
			yield return new SalesProcessSetupSchema(ctx, new FieldCode(StringTable.GetString(7065)));
			yield return new SalesProcessSchema(ctx, new FieldCode(StringTable.GetString(7092)));
			yield return new SalesStageSetupSchema(ctx, new FieldCode(StringTable.GetString(7098)));
			yield return new SalesStageSchema(ctx, new FieldCode(StringTable.GetString(6987)));
			yield return new SearchCatalogSchema(ctx, new FieldCode(StringTable.GetString(7007)));
			yield return new SchemaSchema(ctx, new FieldCode(StringTable.GetString(7022)));
			yield return new TaskSchema(ctx, new FieldCode(StringTable.GetString(7030)));
			yield return new TerritorySchema(ctx, new FieldCode(StringTable.GetString(7036)));
			yield return new UserSchema(ctx, new FieldCode(StringTable.GetString(16825)));
			yield return new SecGroupSchema(ctx, new FieldCode(StringTable.GetString(6919)));
			yield return new WidgetSchema(ctx, new FieldCode(StringTable.GetString(6921)));
			yield return new WidgetConfigSchema(ctx, new FieldCode(StringTable.GetString(6929)));
			yield return new WidgetLayoutSchema(ctx, new FieldCode(StringTable.GetString(6951)));
			yield return new CurrencyExchangeSchema(ctx, new FieldCode(StringTable.GetString(6965)));
			yield return new CurrencyISOCodeSchema(ctx, new FieldCode(StringTable.GetString(6855)));
			yield return new SalesTeamSchema(ctx, new FieldCode(StringTable.GetString(6864)));
			yield return new ColumnSetupSchema(ctx, new FieldCode(StringTable.GetString(6875)));
			yield return new KeyFieldListSchema(ctx, new FieldCode(StringTable.GetString(6888)));
			yield return new KeyFieldDefinitionSchema(ctx, new FieldCode(StringTable.GetString(6910)));
			yield return new KeyFieldDefinitionSchema.GroupSchema(ctx, new FieldCode(StringTable.GetString(6794)));
			yield return new KeyFieldDefinitionSchema.ElementSchema(ctx, new FieldCode(StringTable.GetString(6809)));
			yield return new RecentEntrySchema(ctx, new FieldCode(StringTable.GetString(6831)));
			// Like the AbEntrySchema entries, LeadSchema takes a ClientType argument, here
			// ClientType.Lead, but it sets no AppliesTo list.
			yield return new LeadSchema(ctx, new FieldCode(StringTable.GetString(6844)), ClientType.Lead);
			yield return new LeadDefaultSchema(ctx, new FieldCode(StringTable.GetString(6842)));
			yield return new ProcessSetupSchema(ctx, new FieldCode(StringTable.GetString(6735)));
			yield return new ProcessStageSetupSchema(ctx, new FieldCode(StringTable.GetString(6749)));
			yield return new ProcessSchema(ctx, new FieldCode(StringTable.GetString(6760)));
			yield return new ProcessStageSchema(ctx, new FieldCode(StringTable.GetString(6769)));
			yield return new RelatedEntrySchema(ctx, new FieldCode(StringTable.GetString(6663)));
			yield return new FieldMappingSchema(ctx, new FieldCode(StringTable.GetString(6677)));
			yield return new FieldMappingSchema.MapSchema(ctx, new FieldCode(StringTable.GetString(6683)));
			yield return new LinkSchema(ctx, new FieldCode(StringTable.GetString(6709)));
			yield return new PayloadSchema(ctx, new FieldCode(StringTable.GetString(6707)));
			yield return new PayloadSourceSchema(ctx, new FieldCode(StringTable.GetString(6596)));
			yield return new PayloadTargetSchema(ctx, new FieldCode(StringTable.GetString(6603)));
			yield return new PayloadRuleSchema(ctx, new FieldCode(StringTable.GetString(6618)));
			yield return new CustomizationSchema(ctx, new FieldCode(StringTable.GetString(6639)));
			yield return new CustomizationLinkSchema(ctx, new FieldCode(StringTable.GetString(6654)));
			yield return new CustomizationStringSchema(ctx, new FieldCode(StringTable.GetString(6537)));
			yield return new MetadataSchema(ctx, new FieldCode(StringTable.GetString(6566)));
			yield return new CalendarLegendSchema(ctx, new FieldCode(StringTable.GetString(6568)));
			yield return new CalendarLegendUserSchema(ctx, new FieldCode(StringTable.GetString(6584)));
			yield return new CalendarLegendLocationSchema(ctx, new FieldCode(StringTable.GetString(6484)));
			yield return new ActivityVisibilitySchema(ctx, new FieldCode(StringTable.GetString(6508)));
			yield return new AddOnDetailSchema(ctx, new FieldCode(StringTable.GetString(6520)));
			yield return new InteractionSchema(ctx, new FieldCode(StringTable.GetString(6413)));
			yield return new PhoneLogSchema(ctx, new FieldCode(StringTable.GetString(6418)));
			yield return new SAML2ConfigSchema(ctx, new FieldCode(StringTable.GetString(6436)));
			yield return new CampaignSubscriberSchema(ctx, new FieldCode(StringTable.GetString(6441)));
		}
	}
}
