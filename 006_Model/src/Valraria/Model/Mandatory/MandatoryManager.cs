/*
 * Answers whether a field is mandatory by looking up a cache keyed by (table id, field id), where
 * each value is a rule string and a missing key means no rule. The cache is filled on first use
 * from two sources: configuration settings, which are parsed into per-table field lists, and a
 * database query that adds further (id, id, string) rows. FieldCode2Id and the *FieldId2FieldCode
 * helpers convert between field codes and these numeric pairs in both directions. SetMandatory
 * edits a setting's field list through SetValue, writes the setting back and refreshes that
 * table's part of the cache. Read methods call PreRead first, and only when the cache is still
 * empty.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;

namespace Valraria.Model.Mandatory
{
	/// <summary>
	/// Holds one access context and one rule cache per instance, and keeps no locking around the
	/// cache. The numeric table ids used as the first tuple element are the values of the nested
	/// TableID enum.
	/// </summary>
	public class MandatoryManager
	{
		/// <summary>
		/// Backing field for Context; the constructor sets it, and PreRead, ReadMandatoryTable and
		/// the public lookups read it.
		/// </summary>
		private IAccessContext context;
		/// <summary>
		/// Maps (table id, field id) to a rule string, where "" or another string marks the field
		/// and an absent key means nothing is recorded. UpdateCache and ClearCache swap in a new
		/// dictionary, so after either call a dictionary the caller passed to the constructor no
		/// longer sees changes.
		/// </summary>
		protected Dictionary<Tuple<int, int>, string> cache;
		public IAccessContext Context {
			get {
				return this.context;
			}
			protected set {
				this.context = value;
			}
		}
		/// <summary>
		/// The lookups use this as their "already loaded" flag. ReadConfigurationSettings always
		/// adds its fixed entries, so a PreRead that completes leaves this true.
		/// </summary>
		public bool Cached {
			get {
				return this.cache.Count > 0;
			}
		}
		/// <summary>
		/// A null cache gets a fresh dictionary with an initial capacity of 512. A non-null one is
		/// used as given, so several managers can start from the same entries.
		/// </summary>
		public MandatoryManager(IAccessContext ctx, Dictionary<Tuple<int, int>, string> cache)
		{
			this.Context = ctx;
			this.cache = cache ?? new Dictionary<Tuple<int, int>, string>(512);
		}
		/// <summary>
		/// Uses the non-short-circuit &amp;, so the settings read and the database read both run
		/// even when the first returns false; both currently return true or throw.
		/// </summary>
		protected virtual bool PreRead()
		{
			return this.ReadConfigurationSettings() & this.ReadMandatoryTable();
		}
		/// <summary>
		/// Reads every configuration setting that matches a string clause on one schema field, and
		/// passes each one to UpdateCache, which rebuilds that table's entries. The fixed entries
		/// are written after the loop, so UpdateCache calls made during the loop cannot remove
		/// them.
		/// </summary>
		private bool ReadConfigurationSettings()
		{
			using (ConfigurationSettingReader reader = new ConfigurationSettingReader(this.Context, null))
			{
				ConfigurationSettingSchema configurationSettingSchema = new ConfigurationSettingSchema(this.Context, new FieldCode(StringTable.GetString(29602)));
				StringValue stringValue = configurationSettingSchema[StringTable.GetString(29624)].CreateObject<StringValue>();
				stringValue.Value = StringTable.GetString(35183);
				Valraria.Model.Query.StringClause stringClause = new Valraria.Model.Query.StringClause(StringTable.GetString(17649), (StringSchema)configurationSettingSchema[StringTable.GetString(29624)], stringValue);
				IScope scope = new Scope(new string[] { StringTable.GetString(29510), StringTable.GetString(54944) });
				// The loop runs only when Read reports success, so a failed read still leaves the
				// fixed entries below in the cache.
				if (reader.Read(configurationSettingSchema, scope, stringClause, null))
				{
					foreach (ConfigurationSettingObject setting in reader)
					{
						this.UpdateCache(setting);
					}
				}
			}
			// Each of these keys uses a table id that Value2TableId produces, and it is forced to
			// the empty rule whatever the settings say. The indexer overwrites any value the
			// settings loop stored under the same key.
			this.cache[new Tuple<int, int>(4096, 4)] = "";
			this.cache[new Tuple<int, int>(1, 9)] = "";
			this.cache[new Tuple<int, int>(4, 4)] = "";
			this.cache[new Tuple<int, int>(2, 4)] = "";
			this.cache[new Tuple<int, int>(32, 327696)] = "";
			this.cache[new Tuple<int, int>(32, 327707)] = "";
			this.cache[new Tuple<int, int>(32, 327698)] = "";
			this.cache[new Tuple<int, int>(32, 327681)] = "";
			this.cache[new Tuple<int, int>(32768, 15)] = "";
			this.cache[new Tuple<int, int>(32768, 16)] = "";
			return true;
		}
		/// <summary>
		/// Opens its own connection, built from the context's login string and address book key,
		/// and copies each result row into the cache. Column 0 becomes the table id, column 1 the
		/// field id and column 2 the rule text.
		/// </summary>
		private bool ReadMandatoryTable()
		{
			using (DatabaseConnection databaseConnection = DatabaseConnection.OpenConnection(DatabaseConnection.BuildConnectionString(this.Context.LoginString, this.Context.AddressBookKey, null)))
			{
				using (System.Data.SqlClient.SqlCommand sqlCommand = databaseConnection.Connection.CreateCommand())
				{
					sqlCommand.CommandText = StringTable.GetString(35078);
					using (System.Data.SqlClient.SqlDataReader sqlDataReader = sqlCommand.ExecuteReader())
					{
						if (sqlDataReader.HasRows)
						{
							while (sqlDataReader.Read())
							{
								// The decimal-to-uint cast throws OverflowException for values
								// outside 0..4294967295. In the default unchecked context, the
								// uint-to-int cast then wraps values above int.MaxValue to
								// negatives.
								int tableId = (int)(uint)sqlDataReader.GetDecimal(0);
								int num = (int)(uint)sqlDataReader.GetDecimal(1);
								string str = sqlDataReader.GetString(2);
								// Add, unlike the indexer, throws ArgumentException when the key
								// is already present, for example one that
								// ReadConfigurationSettings wrote earlier.
								this.cache.Add(new Tuple<int, int>(tableId, num), str);
							}
						}
					}
				}
			}
			return true;
		}
		/// <summary>
		/// Chooses the record-type name to look up from the FID prefix, and otherwise returns null.
		/// Each fixed name passed below is one that Value2TableId and FieldCode2Id recognise,
		/// mapping to 1, 4, 2, 32768, 32 and 4096 in branch order.
		/// </summary>
		public string GetRule(MxFieldSchema fsch)
		{
			string ruleFromCache;
			if (!this.Cached)
			{
				this.PreRead();
			}
			// For this prefix the field can apply to several record types, and a rule is returned
			// only when every entry of AppliesTo yields the same result. For example, rules "" and
			// "" give "", while "" and null give null; an empty AppliesTo array also gives null.
			if (ModelHelpers.SysString.StartWith(fsch.Code.FID, StringTable.GetString(25961)))
			{
				if (fsch.AppliesTo != null)
				{
					ruleFromCache = null;
					// The first pass stores the rule of AppliesTo[0]. Each later pass compares
					// against it and clears the result at the first mismatch.
					for (int num = 0; num < fsch.AppliesTo.Length; num++)
					{
						if (num > 0)
						{
							if (ModelHelpers.SysString.Equal(ruleFromCache, this.GetRuleFromCache(fsch, fsch.AppliesTo[num])))
							{
								continue;
							}
							ruleFromCache = null;
							break;
						}
						ruleFromCache = this.GetRuleFromCache(fsch, fsch.AppliesTo[num]);
					}
				}
				else
				{
					ruleFromCache = null;
				}
			}
			else if (ModelHelpers.SysString.StartWith(fsch.Code.FID, StringTable.GetString(25858)))
			{
				ruleFromCache = this.GetRuleFromCache(fsch, StringTable.GetString(16751));
			}
			else if (ModelHelpers.SysString.StartWith(fsch.Code.FID, StringTable.GetString(25867)))
			{
				ruleFromCache = this.GetRuleFromCache(fsch, StringTable.GetString(16759));
			}
			else if (ModelHelpers.SysString.StartWith(fsch.Code.FID, StringTable.GetString(25887)))
			{
				ruleFromCache = this.GetRuleFromCache(fsch, StringTable.GetString(16762));
			}
			else if (ModelHelpers.SysString.StartWith(fsch.Code.FID, StringTable.GetString(25659)))
			{
				ruleFromCache = this.GetRuleFromCache(fsch, StringTable.GetString(16650));
			}
			else if (ModelHelpers.SysString.StartWith(fsch.Code.FID, StringTable.GetString(25822)))
			{
				ruleFromCache = this.GetRuleFromCache(fsch, StringTable.GetString(16679));
			}
			else if (ModelHelpers.SysString.StartWith(fsch.Code.FID, StringTable.GetString(6844)))
			{
				ruleFromCache = this.GetRuleFromCache(fsch, StringTable.GetString(16684));
			}
			else
			{
				ruleFromCache = null;
			}
			return ruleFromCache;
		}
		/// <summary>
		/// Skips the prefix dispatch, so the caller chooses the record-type name that FieldCode2Id
		/// uses as the table.
		/// </summary>
		public string GetRule(MxFieldSchema fsch, string cname)
		{
			if (!this.Cached)
			{
				this.PreRead();
			}
			return this.GetRuleFromCache(fsch, cname);
		}
		/// <summary>
		/// First tries the fixed-field key from FieldCode2Id. If that misses, it falls back to
		/// user-defined-field data, but only for non-system codes whose UdfDefinition is set and
		/// whose AppliesTo contains cname.
		/// </summary>
		protected string GetRuleFromCache(MxFieldSchema fsch, string cname)
		{
			Tuple<int, int> tuple = this.FieldCode2Id(fsch.Code, cname);
			string str = null;
			if (this.cache.TryGetValue(tuple, out str))
			{
				return str;
			}
			// System codes have no UDF fallback, so a cache miss for them means no rule.
			if (Valraria.Model.Access.UdfDefinitionRecord.IsSystem(fsch.Code))
			{
				return null;
			}
			if (fsch.UdfDefinition == null)
			{
				return null;
			}
			// Enumerable.Contains on the array throws ArgumentNullException if AppliesTo is null
			// while UdfDefinition is set.
			if (!fsch.AppliesTo.Contains<string>(cname))
			{
				return null;
			}
			// A definition flagged Mandatory == 1 is required regardless of the cache, and "" is
			// the same marker the cache stores for required fields.
			if (fsch.UdfDefinition.Mandatory == 1)
			{
				return "";
			}
			// User-defined fields are keyed by the definition's DbMachId and SeqNo instead of a
			// table id and field id, which matches the pairs ReadMandatoryTable loads.
			tuple = new Tuple<int, int>((int)fsch.UdfDefinition.DbMachId, (int)fsch.UdfDefinition.SeqNo);
			if (this.cache.TryGetValue(tuple, out str))
			{
				return str;
			}
			return null;
		}
		/// <summary>
		/// Resolves a rule for a user-defined field without a MxFieldSchema, reading its definition
		/// through c.UdfDefinitionAccess. It does not call PreRead, so the final cache lookup sees
		/// only what earlier calls have loaded.
		/// </summary>
		internal string ResolveMandatoryValue(IAccessContext c, string p, FieldCode code)
		{
			string str = code.FID;
			int num;
			if (p == null)
			{
				// With no explicit table name p, the name is parsed from the code's FID. Any name
				// Value2TableId does not know gives -1 and ends the method with null.
				num = this.Value2TableId(FieldCode.ParseScode(ref str, null));
			}
			else
			{
				num = this.Value2TableId(p);
			}
			if (num == -1)
			{
				return null;
			}
			int? nullable = new int?(-1);
			string empty = string.Empty;
			string empty1 = string.Empty;
			// ResolveCode fills nullable from code.ID, and a value still at its initial -1 means
			// the code did not resolve, so the method returns null.
			Valraria.Model.Access.UdfDefinitionRecord.ResolveCode(code.ID, ref nullable, ref empty, ref empty1);
			if (nullable == -1)
			{
				return null;
			}
			Valraria.Model.Access.UdfDefinitionRecord udfDefinitionRecord = c.UdfDefinitionAccess.ReadById(num, nullable.GetValueOrDefault());
			if (udfDefinitionRecord == null)
			{
				return null;
			}
			// The same shortcut as in GetRuleFromCache: a definition flagged mandatory returns ""
			// without consulting the cache.
			if (udfDefinitionRecord.Mandatory == 1)
			{
				return "";
			}
			string str3;
			// The result of TryGetValue is ignored because str3 is null on a miss, which is the
			// "no rule" answer.
			this.cache.TryGetValue(new Tuple<int, int>((int)udfDefinitionRecord.DbMachId, (int)udfDefinitionRecord.SeqNo), out str3);
			return str3;
		}
		/// <summary>
		/// Only whether value is null matters: non-null marks the field required and null clears
		/// it. It returns false when the code has no settings sub-key, when the setting cannot be
		/// read or when the update fails. It returns true when nothing needed to change or when the
		/// code is a non-system user-defined field.
		/// </summary>
		public bool SetMandatory(IAccessContext actx, FieldCode code, string value)
		{
			// Code2SubKeyCode returns an empty string for table names it does not handle,
			// including the 4096 table, so such codes always get false here.
			string subKey = this.Code2SubKeyCode(code);
			if (string.IsNullOrEmpty(subKey))
			{
				return false;
			}
			// Fixed fields and system codes are stored in configuration settings. Non-system
			// user-defined codes skip this block and fall through to return true without any
			// write.
			if (!Valraria.Model.Access.UdfDefinitionRecord.IsUdfCode(code.ID) || Valraria.Model.Access.UdfDefinitionRecord.IsSystem(code))
			{
				using (ConfigurationSettingWriter writer = new ConfigurationSettingWriter(actx, null))
				{
					ConfigurationSettingSchema configurationSettingSchema = new ConfigurationSettingSchema(actx, new FieldCode(StringTable.GetString(29602)));
					Scope scope = new Scope(StringTable.GetString(54944));
					ConfigurationSettingKey key = configurationSettingSchema[StringTable.GetString(16533)].CreateObject<ConfigurationSettingKey>();
					// The key is built from the same StringTable entry that
					// ReadConfigurationSettings filters on, plus the table's sub-key. This ties
					// the write to the same settings the cache is loaded from.
					key.Assign("", "", StringTable.GetString(35183), subKey);
					IConfigurationSettingObject setting = writer.Read(configurationSettingSchema, key, scope);
					if (setting == null)
					{
						return false;
					}
					string oldValue = ((IMultiValue)setting).Property<IStringValue>(StringTable.GetString(54944)).Value;
					// SetValue returns the original string when nothing changes. The caseless
					// comparison then skips the write and the method returns true.
					string newValue = this.SetValue(oldValue, code, value != null);
					if (!ModelHelpers.CaselessSysEqual(oldValue, newValue))
					{
						setting.ResetKey(key);
						((IMultiValue)setting).Property<IStringValue>(StringTable.GetString(54944)).Value = newValue;
						if (writer.Update(setting, (IScope)scope))
						{
							// Rebuilds only this table's cache entries from the value just
							// written, so other tables keep their loaded rules.
							this.UpdateCache(setting);
							return true;
						}
						return false;
					}
				}
			}
			return true;
		}
		/// <summary>
		/// Replaces the dictionary with an empty one, so Cached turns false and the next GetRule
		/// reloads everything through PreRead.
		/// </summary>
		public void ClearCache()
		{
			this.cache = new Dictionary<Tuple<int, int>, string>();
		}
		/// <summary>
		/// Replaces every cache entry whose table id matches the setting with the fields listed in
		/// its value. Only states 1 and 2 count, and only field ids with a known field code are
		/// added. For example, value "11:1,3:2,4:0" on table 32768 drops all (32768, x) keys, adds
		/// (32768,11) with the StringTable rule text and (32768,3) with "", and skips field 4.
		/// </summary>
		protected void UpdateCache(IConfigurationSettingObject obj)
		{
			// A missing or empty value returns early, before the table's old entries are removed,
			// so an emptied setting leaves its previous cache entries in place.
			if (!((IMultiValue)obj).Property<IStringValue>(StringTable.GetString(54944)).HasValue)
			{
				return;
			}
			if (string.IsNullOrEmpty(((IMultiValue)obj).Property<IStringValue>(StringTable.GetString(54944)).Value))
			{
				return;
			}
			int tableId = this.Value2TableId(((IMultiValue)obj).Property<IStringValue>(StringTable.GetString(29510)).Value);
			if (tableId == -1)
			{
				return;
			}
			// Copies every other table's entries into a new dictionary instead of removing keys
			// while enumerating, which would throw InvalidOperationException.
			Dictionary<Tuple<int, int>, string> dictionary = new Dictionary<Tuple<int, int>, string>();
			foreach (KeyValuePair<Tuple<int, int>, string> entry in this.cache)
			{
				if (entry.Key.Item1 == tableId)
				{
					continue;
				}
				dictionary.Add(entry.Key, entry.Value);
			}
			this.cache = dictionary;
			// Value2FieldsInfo throws on malformed text, which leaves the cache holding the
			// filtered copy without this table's new fields.
			foreach (KeyValuePair<int, int> field in this.Value2FieldsInfo(((IMultiValue)obj).Property<IStringValue>(StringTable.GetString(54944)).Value))
			{
				if (field.Value == 1 || field.Value == 2)
				{
					Tuple<int, int> tuple = new Tuple<int, int>(tableId, field.Key);
					if (this.FieldId2FieldCode(tuple) != null)
					{
						// Fields 11 and 12 of the 32768 table store a specific rule string instead
						// of the plain "" marker.
						if (tableId == 32768)
						{
							if (field.Key == 11 || field.Key == 12)
							{
								this.cache.Add(tuple, StringTable.GetString(34871));
								continue;
							}
						}
						this.cache.Add(tuple, "");
					}
				}
			}
		}
		/// <summary>
		/// Parses text of the form "id:state,id:state" into a map from field id to state, and drops
		/// empty segments between commas. int.Parse throws FormatException on non-numeric parts. A
		/// segment without ':' throws IndexOutOfRangeException, and a repeated field id makes Add
		/// throw ArgumentException.
		/// </summary>
		protected Dictionary<int, int> Value2FieldsInfo(string value)
		{
			Dictionary<int, int> dictionary = new Dictionary<int, int>();
			string[] fields = value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < fields.Length; i++)
			{
				string[] parts = fields[i].Split(new char[] { ':' });
				int fieldId = int.Parse(parts[0]);
				int state = int.Parse(parts[1]);
				dictionary.Add(fieldId, state);
			}
			return dictionary;
		}
		/// <summary>
		/// Reverse of Value2FieldsInfo, joining each pair and the entries with separator strings
		/// taken from StringTable. For the output to parse again, those must be the ',' and ':'
		/// that Value2FieldsInfo splits on.
		/// </summary>
		protected string FieldsInfo2Value(Dictionary<int, int> fldsInfo)
		{
			StringBuilder stringBuilder = new StringBuilder();
			foreach (KeyValuePair<int, int> current in fldsInfo)
			{
				if (stringBuilder.Length > 0)
				{
					stringBuilder.Append(StringTable.GetString(29850));
				}
				stringBuilder.Append(string.Join(StringTable.GetString(17731), new string[] { current.Key.ToString(), current.Value.ToString() }));
			}
			return stringBuilder.ToString();
		}
		/// <summary>
		/// Maps a record-type name to the numeric table id that keys the cache, and returns -1 for
		/// unknown names. The 32 id accepts two names, so both the sub-key from Code2SubKeyCode and
		/// the name from FieldCode2Id resolve to it.
		/// </summary>
		protected int Value2TableId(string value)
		{
			if (ModelHelpers.EqualSysCaseless(value, StringTable.GetString(16650)))
			{
				return 32768;
			}
			if (ModelHelpers.CaselessSysEqual(value, new string[] { StringTable.GetString(36845), StringTable.GetString(16679) }))
			{
				return 32;
			}
			if (ModelHelpers.EqualSysCaseless(value, StringTable.GetString(16751)))
			{
				return 1;
			}
			if (ModelHelpers.EqualSysCaseless(value, StringTable.GetString(16762)))
			{
				return 2;
			}
			if (ModelHelpers.EqualSysCaseless(value, StringTable.GetString(16759)))
			{
				return 4;
			}
			if (ModelHelpers.SysString.Equal(value, StringTable.GetString(16684)))
			{
				return 4096;
			}
			return -1;
		}
		/// <summary>
		/// Maps the table name parsed from the FID to the sub-key used in the configuration setting
		/// key, and returns an empty string when no branch matches.
		/// </summary>
		protected string Code2SubKeyCode(FieldCode code)
		{
			string str = code.FID;
			string tableName = FieldCode.ParseScode(ref str, null);
			string subKey = string.Empty;
			if (ModelHelpers.EqualSysCaseless(tableName, StringTable.GetString(16650)))
			{
				subKey = StringTable.GetString(16650);
			}
			else if (ModelHelpers.EqualSysCaseless(tableName, StringTable.GetString(16679)))
			{
				// This table's sub-key differs from its parsed name. Value2TableId accepts both
				// strings, so settings read back under this sub-key still map to table 32.
				subKey = StringTable.GetString(36845);
			}
			else if (ModelHelpers.EqualSysCaseless(tableName, StringTable.GetString(16751)))
			{
				subKey = StringTable.GetString(16751);
			}
			else if (ModelHelpers.EqualSysCaseless(tableName, StringTable.GetString(16762)))
			{
				subKey = StringTable.GetString(16762);
			}
			else if (ModelHelpers.EqualSysCaseless(tableName, StringTable.GetString(16759)))
			{
				subKey = StringTable.GetString(16759);
			}
			return subKey;
		}
		/// <summary>
		/// Sets or clears one field in a serialized field list and returns the new text, or
		/// orgValue itself when nothing changes. For example, "3:1,5:0" with field 5 and value true
		/// becomes 5:1 and is rebuilt; field 3 with value false removes the entry; an unknown field
		/// id (-1) returns the input unchanged.
		/// </summary>
		protected string SetValue(string orgValue, FieldCode code, bool value)
		{
			Dictionary<int, int> fields = this.Value2FieldsInfo(orgValue);
			int state = 0;
			// Passing null as the type makes FieldCode2Id use the table parsed from the code
			// itself.
			int fieldId = this.FieldCode2Id(code, null).Item2;
			if (fieldId == -1)
			{
				return orgValue;
			}
			// An existing state of 1 or 2 already counts as required, so setting it again keeps
			// the original string and its formatting.
			if (fields.TryGetValue(fieldId, out state))
			{
				if (!value)
				{
					fields.Remove(fieldId);
				}
				else if (state == 1 || state == 2)
				{
					return orgValue;
				}
				else
				{
					fields[fieldId] = 1;
				}
			}
			else
			{
				// Clearing a field that is not listed changes nothing, so the original text is
				// returned.
				if (!value)
				{
					return orgValue;
				}
				fields.Add(fieldId, 1);
			}
			return this.FieldsInfo2Value(fields);
		}
		/// <summary>
		/// Dispatches on the table id to the matching reverse map, and returns null for 4096 and
		/// any other id. UpdateCache relies on the null to skip ids it cannot name.
		/// </summary>
		protected FieldCode FieldId2FieldCode(Tuple<int, int> fid)
		{
			if (fid.Item1 == 32768)
			{
				return MandatoryManager.OpportunityFieldId2FieldCode(fid.Item2);
			}
			if (fid.Item1 == 32)
			{
				return MandatoryManager.CaseFieldId2FieldCode(fid.Item2);
			}
			if (fid.Item1 == 1 || fid.Item1 == 4 || fid.Item1 == 2)
			{
				return MandatoryManager.AbEntryFieldId2FieldCode(fid.Item1, fid.Item2);
			}
			return null;
		}
		/// <summary>
		/// Chooses the parent code for table ids 1, 2 and 4 and returns null for any other id, then
		/// delegates to the overload below.
		/// </summary>
		public static FieldCode AbEntryFieldId2FieldCode(int clinetType, int fid)
		{
			FieldCode fieldCode1;
			if (clinetType == 1)
			{
				fieldCode1 = new FieldCode(StringTable.GetString(25858));
			}
			else if (clinetType == 2)
			{
				fieldCode1 = new FieldCode(StringTable.GetString(25887));
			}
			else if (clinetType == 4)
			{
				fieldCode1 = new FieldCode(StringTable.GetString(25867));
			}
			else
			{
				return null;
			}
			return MandatoryManager.AbEntryFieldId2FieldCode(fieldCode1, fid);
		}
		/// <summary>
		/// Reverse of the address-book branch of FieldCode2Id. Ids 39 and 40 and anything else
		/// outside the listed cases give null, and where FieldCode2Id accepts several aliases for
		/// an id, this returns only the first one.
		/// </summary>
		public static FieldCode AbEntryFieldId2FieldCode(FieldCode p, int fid)
		{
			switch (fid)
			{
			case 1:
				return new FieldCode(p, StringTable.GetString(12166));
			case 2:
				return new FieldCode(p, StringTable.GetString(12163));
			case 3:
				return new FieldCode(p, StringTable.GetString(12181));
			case 4:
				return new FieldCode(p, StringTable.GetString(12184));
			case 5:
				return new FieldCode(p, StringTable.GetString(12193));
			case 6:
				return new FieldCode(p, StringTable.GetString(12202));
			case 7:
				return new FieldCode(p, StringTable.GetString(12097));
			case 8:
				return new FieldCode(p, StringTable.GetString(12116));
			case 9:
				return new FieldCode(p, StringTable.GetString(12221));
			case 10:
				return new FieldCode(p, StringTable.GetString(12125));
			case 11:
				return new FieldCode(p, StringTable.GetString(12138));
			case 12:
				return new FieldCode(p, StringTable.GetString(12039));
			case 13:
				return new FieldCode(p, StringTable.GetString(12052));
			case 14:
				return new FieldCode(p, StringTable.GetString(12066));
			case 15:
				return new FieldCode(p, StringTable.GetString(12082));
			case 16:
				return new FieldCode(p, StringTable.GetString(51317));
			case 17:
				return new FieldCode(p, StringTable.GetString(11871));
			case 18:
				return new FieldCode(p, StringTable.GetString(8978));
			case 19:
				return new FieldCode(p, StringTable.GetString(11984));
			case 20:
				return new FieldCode(p, StringTable.GetString(11882));
			case 21:
				return new FieldCode(p, StringTable.GetString(8985));
			case 22:
				return new FieldCode(p, StringTable.GetString(12023));
			case 23:
				return new FieldCode(p, StringTable.GetString(11781));
			case 24:
				return new FieldCode(p, StringTable.GetString(8992));
			case 25:
				return new FieldCode(p, StringTable.GetString(11926));
			case 26:
				return new FieldCode(p, StringTable.GetString(11792));
			case 27:
				return new FieldCode(p, StringTable.GetString(9007));
			case 28:
				return new FieldCode(p, StringTable.GetString(11957));
			case 29:
				return new FieldCode(p, StringTable.GetString(11811));
			case 30:
				return new FieldCode(p, StringTable.GetString(11531));
			case 31:
				return new FieldCode(p, StringTable.GetString(11838));
			case 32:
				return new FieldCode(p, StringTable.GetString(11538));
			case 33:
				return new FieldCode(p, StringTable.GetString(11721));
			case 34:
				return new FieldCode(p, StringTable.GetString(11545));
			case 35:
				return new FieldCode(p, StringTable.GetString(51213));
			case 36:
				return new FieldCode(p, StringTable.GetString(16571));
			case 37:
				return new FieldCode(p, StringTable.GetString(11848));
			case 38:
				return new FieldCode(p, StringTable.GetString(54595));
			case 41:
				return new FieldCode(p, StringTable.GetString(54704));
			case 42:
				return new FieldCode(p, StringTable.GetString(54693));
			case 43:
				return new FieldCode(p, StringTable.GetString(51325));
			case 44:
				return new FieldCode(p, StringTable.GetString(11748));
			case 45:
				return new FieldCode(p, StringTable.GetString(53895));
			case 9000:
				return new FieldCode(p, StringTable.GetString(36840));
			case 9001:
				return new FieldCode(p, StringTable.GetString(36856));
			default:
				return null;
			}
		}
		/// <summary>
		/// Reverse map for table 32768, covering field ids 1 to 8, 11, 12, 15 and 16; any other id
		/// gives null.
		/// </summary>
		public static FieldCode OpportunityFieldId2FieldCode(int fid)
		{
			FieldCode fieldCode1 = new FieldCode(StringTable.GetString(25659));
			switch (fid)
			{
			case 1:
				return new FieldCode(fieldCode1, StringTable.GetString(29347));
			case 2:
				return new FieldCode(fieldCode1, StringTable.GetString(28584));
			case 3:
				return new FieldCode(fieldCode1, StringTable.GetString(18395));
			case 4:
				return new FieldCode(fieldCode1, StringTable.GetString(28132));
			case 5:
				return new FieldCode(fieldCode1, StringTable.GetString(28602));
			case 6:
				return new FieldCode(fieldCode1, StringTable.GetString(28475));
			case 7:
				return new FieldCode(fieldCode1, StringTable.GetString(32073));
			case 8:
				return new FieldCode(fieldCode1, StringTable.GetString(32064));
			case 11:
				return new FieldCode(fieldCode1, StringTable.GetString(28691));
			case 12:
				return new FieldCode(fieldCode1, StringTable.GetString(28536));
			case 15:
				return new FieldCode(fieldCode1, StringTable.GetString(28492));
			case 16:
				return new FieldCode(fieldCode1, StringTable.GetString(28502));
			default:
				return null;
			}
		}
		/// <summary>
		/// Reverse map for table 32. Its ids are large constants that FieldCode2Id produces and
		/// that the fixed entries in ReadConfigurationSettings use.
		/// </summary>
		public static FieldCode CaseFieldId2FieldCode(int fid)
		{
			FieldCode fieldCode1 = new FieldCode(StringTable.GetString(25822));
			switch (fid)
			{
			case 327681:
				return new FieldCode(fieldCode1, StringTable.GetString(16566));
			case 327682:
				return new FieldCode(fieldCode1, StringTable.GetString(31943));
			case 327683:
				return new FieldCode(fieldCode1, StringTable.GetString(29369));
			case 327684:
				return new FieldCode(fieldCode1, StringTable.GetString(16571));
			case 327685:
				return new FieldCode(fieldCode1, StringTable.GetString(28691));
			case 327686:
				return new FieldCode(fieldCode1, StringTable.GetString(28698));
			case 327687:
				return new FieldCode(fieldCode1, StringTable.GetString(32064));
			case 327690:
				return new FieldCode(fieldCode1, StringTable.GetString(29366));
			case 327691:
				return new FieldCode(fieldCode1, StringTable.GetString(29292));
			case 327693:
				return new FieldCode(fieldCode1, StringTable.GetString(17606));
			case 327694:
				return new FieldCode(fieldCode1, StringTable.GetString(17609));
			case 327696:
				return new FieldCode(fieldCode1, StringTable.GetString(32036));
			case 327697:
				return new FieldCode(fieldCode1, StringTable.GetString(28693));
			case 327698:
				return new FieldCode(fieldCode1, StringTable.GetString(18395));
			case 327699:
				return new FieldCode(fieldCode1, StringTable.GetString(29271));
			case 327700:
				return new FieldCode(fieldCode1, StringTable.GetString(29250));
			case 327706:
				return new FieldCode(fieldCode1, StringTable.GetString(29435));
			case 327707:
				return new FieldCode(fieldCode1, StringTable.GetString(32073));
			case 327709:
				return new FieldCode(fieldCode1, StringTable.GetString(29347));
			default:
				return null;
			}
		}
		/// <summary>
		/// Returns (table id, field id) for a code, using -1 for an unknown part. For example, an
		/// unknown table name gives (-1, -1), and a known table with an unknown field gives (table,
		/// -1). SetValue and GetRuleFromCache rely on these -1 values to miss.
		/// </summary>
		public Tuple<int, int> FieldCode2Id(FieldCode code, string type = null)
		{
			string str = code.FID;
			string str1 = FieldCode.ParseScode(ref str, null);
			// An explicit type overrides the table parsed from the FID. GetRule uses this to look
			// up a field once for each record type it applies to.
			string str6 = type;
			if (str6 == null)
			{
				str6 = str1;
			}
			int num = -1;
			if (ModelHelpers.EqualSysCaseless(str6, StringTable.GetString(16650)))
			{
				num = 32768;
				// The 32768, 32 and 4096 branches compare the whole FieldCode through Equals
				// against a string.
				if (code.Equals((object)StringTable.GetString(29347)))
				{
					return new Tuple<int, int>(num, 1);
				}
				if (code.Equals((object)StringTable.GetString(28584)))
				{
					return new Tuple<int, int>(num, 2);
				}
				if (code.Equals((object)StringTable.GetString(18395)))
				{
					return new Tuple<int, int>(num, 3);
				}
				if (code.Equals((object)StringTable.GetString(28132)))
				{
					return new Tuple<int, int>(num, 4);
				}
				if (code.Equals((object)StringTable.GetString(28602)))
				{
					return new Tuple<int, int>(num, 5);
				}
				if (code.Equals((object)StringTable.GetString(32073)))
				{
					return new Tuple<int, int>(num, 7);
				}
				if (code.Equals((object)StringTable.GetString(32064)))
				{
					return new Tuple<int, int>(num, 8);
				}
				if (code.Equals((object)StringTable.GetString(28691)))
				{
					return new Tuple<int, int>(num, 11);
				}
				if (code.Equals((object)StringTable.GetString(28536)))
				{
					return new Tuple<int, int>(num, 12);
				}
				if (code.Equals((object)StringTable.GetString(28492)))
				{
					return new Tuple<int, int>(num, 15);
				}
				if (code.Equals((object)StringTable.GetString(28502)))
				{
					return new Tuple<int, int>(num, 16);
				}
				return new Tuple<int, int>(num, -1);
			}
			if (ModelHelpers.EqualSysCaseless(str6, StringTable.GetString(16679)))
			{
				num = 32;
				if (code.Equals((object)StringTable.GetString(16566)))
				{
					return new Tuple<int, int>(num, 327681);
				}
				if (code.Equals((object)StringTable.GetString(31943)))
				{
					return new Tuple<int, int>(num, 327682);
				}
				if (code.Equals((object)StringTable.GetString(29369)))
				{
					return new Tuple<int, int>(num, 327683);
				}
				if (code.Equals((object)StringTable.GetString(16571)))
				{
					return new Tuple<int, int>(num, 327684);
				}
				if (code.Equals((object)StringTable.GetString(28691)))
				{
					return new Tuple<int, int>(num, 327685);
				}
				if (code.Equals((object)StringTable.GetString(28698)))
				{
					return new Tuple<int, int>(num, 327686);
				}
				if (code.Equals((object)StringTable.GetString(32064)))
				{
					return new Tuple<int, int>(num, 327687);
				}
				if (code.Equals((object)StringTable.GetString(29366)))
				{
					return new Tuple<int, int>(num, 327690);
				}
				if (code.Equals((object)StringTable.GetString(29292)))
				{
					return new Tuple<int, int>(num, 327691);
				}
				if (code.Equals((object)StringTable.GetString(17606)))
				{
					return new Tuple<int, int>(num, 327693);
				}
				if (code.Equals((object)StringTable.GetString(17609)))
				{
					return new Tuple<int, int>(num, 327694);
				}
				if (code.Equals((object)StringTable.GetString(32036)))
				{
					return new Tuple<int, int>(num, 327696);
				}
				if (code.Equals((object)StringTable.GetString(28693)))
				{
					return new Tuple<int, int>(num, 327697);
				}
				if (code.Equals((object)StringTable.GetString(18395)))
				{
					return new Tuple<int, int>(num, 327698);
				}
				if (code.Equals((object)StringTable.GetString(29271)))
				{
					return new Tuple<int, int>(num, 327699);
				}
				if (code.Equals((object)StringTable.GetString(29250)))
				{
					return new Tuple<int, int>(num, 327700);
				}
				if (code.Equals((object)StringTable.GetString(29435)))
				{
					return new Tuple<int, int>(num, 327706);
				}
				if (code.Equals((object)StringTable.GetString(32073)))
				{
					return new Tuple<int, int>(num, 327707);
				}
				if (code.Equals((object)StringTable.GetString(29347)))
				{
					return new Tuple<int, int>(num, 327709);
				}
				return new Tuple<int, int>(num, -1);
			}
			// The three address-book tables share one field numbering and differ only in the table
			// id. They compare str, the FID text left after ParseScode, caselessly, and several
			// ids accept more than one alias.
			if (ModelHelpers.CaselessSysEqual(str6, new string[] { StringTable.GetString(16751), StringTable.GetString(16762), StringTable.GetString(16759) }))
			{
				if (ModelHelpers.EqualSysCaseless(str6, StringTable.GetString(16751)))
				{
					num = 1;
				}
				else if (ModelHelpers.EqualSysCaseless(str6, StringTable.GetString(16762)))
				{
					num = 2;
				}
				else
				{
					num = 4;
				}
				if (ModelHelpers.EqualSysCaseless(str, StringTable.GetString(12166)))
				{
					return new Tuple<int, int>(num, 1);
				}
				if (ModelHelpers.EqualSysCaseless(str, StringTable.GetString(12163)))
				{
					return new Tuple<int, int>(num, 2);
				}
				if (ModelHelpers.EqualSysCaseless(str, StringTable.GetString(12181)))
				{
					return new Tuple<int, int>(num, 3);
				}
				if (ModelHelpers.EqualSysCaseless(str, StringTable.GetString(12184)))
				{
					return new Tuple<int, int>(num, 4);
				}
				if (ModelHelpers.EqualSysCaseless(str, StringTable.GetString(12193)))
				{
					return new Tuple<int, int>(num, 5);
				}
				if (ModelHelpers.EqualSysCaseless(str, StringTable.GetString(12202)))
				{
					return new Tuple<int, int>(num, 6);
				}
				if (ModelHelpers.EqualSysCaseless(str, StringTable.GetString(12097)))
				{
					return new Tuple<int, int>(num, 7);
				}
				if (ModelHelpers.EqualSysCaseless(str, StringTable.GetString(12116)))
				{
					return new Tuple<int, int>(num, 8);
				}
				if (ModelHelpers.EqualSysCaseless(str, StringTable.GetString(12221)))
				{
					return new Tuple<int, int>(num, 9);
				}
				if (ModelHelpers.EqualSysCaseless(str, StringTable.GetString(12125)))
				{
					return new Tuple<int, int>(num, 10);
				}
				if (ModelHelpers.EqualSysCaseless(str, StringTable.GetString(12138)))
				{
					return new Tuple<int, int>(num, 11);
				}
				if (ModelHelpers.EqualSysCaseless(str, StringTable.GetString(12039)))
				{
					return new Tuple<int, int>(num, 12);
				}
				if (ModelHelpers.EqualSysCaseless(str, StringTable.GetString(12052)))
				{
					return new Tuple<int, int>(num, 13);
				}
				if (ModelHelpers.EqualSysCaseless(str, StringTable.GetString(12066)))
				{
					return new Tuple<int, int>(num, 14);
				}
				if (ModelHelpers.EqualSysCaseless(str, StringTable.GetString(12082)))
				{
					return new Tuple<int, int>(num, 15);
				}
				if (ModelHelpers.EqualSysCaseless(str, StringTable.GetString(51317)))
				{
					return new Tuple<int, int>(num, 16);
				}
				// Each alias in the array maps to the same id, so every accepted spelling shares
				// one cache key.
				if (ModelHelpers.CaselessSysEqual(str, new string[] { StringTable.GetString(11871), StringTable.GetString(36751) }))
				{
					return new Tuple<int, int>(num, 17);
				}
				if (ModelHelpers.CaselessSysEqual(str, new string[] { StringTable.GetString(8978), StringTable.GetString(8980), StringTable.GetString(11970), StringTable.GetString(36761) }))
				{
					return new Tuple<int, int>(num, 18);
				}
				if (ModelHelpers.CaselessSysEqual(str, new string[] { StringTable.GetString(11984), StringTable.GetString(36782) }))
				{
					return new Tuple<int, int>(num, 19);
				}
				if (ModelHelpers.EqualSysCaseless(str, StringTable.GetString(11882)))
				{
					return new Tuple<int, int>(num, 20);
				}
				if (ModelHelpers.CaselessSysEqual(str, new string[] { StringTable.GetString(8985), StringTable.GetString(12001) }))
				{
					return new Tuple<int, int>(num, 21);
				}
				if (ModelHelpers.EqualSysCaseless(str, StringTable.GetString(12023)))
				{
					return new Tuple<int, int>(num, 22);
				}
				if (ModelHelpers.EqualSysCaseless(str, StringTable.GetString(11781)))
				{
					return new Tuple<int, int>(num, 23);
				}
				if (ModelHelpers.CaselessSysEqual(str, new string[] { StringTable.GetString(8992), StringTable.GetString(11904) }))
				{
					return new Tuple<int, int>(num, 24);
				}
				if (ModelHelpers.EqualSysCaseless(str, StringTable.GetString(11926)))
				{
					return new Tuple<int, int>(num, 25);
				}
				if (ModelHelpers.EqualSysCaseless(str, StringTable.GetString(11792)))
				{
					return new Tuple<int, int>(num, 26);
				}
				if (ModelHelpers.CaselessSysEqual(str, new string[] { StringTable.GetString(9007), StringTable.GetString(11943) }))
				{
					return new Tuple<int, int>(num, 27);
				}
				if (ModelHelpers.EqualSysCaseless(str, StringTable.GetString(11957)))
				{
					return new Tuple<int, int>(num, 28);
				}
				if (ModelHelpers.CaselessSysEqual(str, new string[] { StringTable.GetString(11811), StringTable.GetString(36798) }))
				{
					return new Tuple<int, int>(num, 29);
				}
				if (ModelHelpers.CaselessSysEqual(str, new string[] { StringTable.GetString(11531), StringTable.GetString(11533), StringTable.GetString(36680), StringTable.GetString(36703) }))
				{
					return new Tuple<int, int>(num, 30);
				}
				if (ModelHelpers.EqualSysCaseless(str, StringTable.GetString(11838)))
				{
					return new Tuple<int, int>(num, 31);
				}
				if (ModelHelpers.CaselessSysEqual(str, new string[] { StringTable.GetString(11538), StringTable.GetString(36717) }))
				{
					return new Tuple<int, int>(num, 32);
				}
				if (ModelHelpers.EqualSysCaseless(str, StringTable.GetString(11721)))
				{
					return new Tuple<int, int>(num, 33);
				}
				if (ModelHelpers.CaselessSysEqual(str, new string[] { StringTable.GetString(11545), StringTable.GetString(36732) }))
				{
					return new Tuple<int, int>(num, 34);
				}
				if (ModelHelpers.EqualSysCaseless(str, StringTable.GetString(51213)))
				{
					return new Tuple<int, int>(num, 35);
				}
				if (ModelHelpers.EqualSysCaseless(str, StringTable.GetString(16571)))
				{
					return new Tuple<int, int>(num, 36);
				}
				if (ModelHelpers.EqualSysCaseless(str, StringTable.GetString(11848)))
				{
					return new Tuple<int, int>(num, 37);
				}
				if (ModelHelpers.EqualSysCaseless(str, StringTable.GetString(54595)))
				{
					return new Tuple<int, int>(num, 38);
				}
				if (ModelHelpers.EqualSysCaseless(str, StringTable.GetString(54704)))
				{
					return new Tuple<int, int>(num, 41);
				}
				if (ModelHelpers.SysString.Equal(str, new string[] { StringTable.GetString(54693), StringTable.GetString(16684) }))
				{
					return new Tuple<int, int>(num, 42);
				}
				if (ModelHelpers.EqualSysCaseless(str, StringTable.GetString(51325)))
				{
					return new Tuple<int, int>(num, 43);
				}
				if (ModelHelpers.EqualSysCaseless(str, StringTable.GetString(11748)))
				{
					return new Tuple<int, int>(num, 44);
				}
				if (ModelHelpers.EqualSysCaseless(str, StringTable.GetString(53895)))
				{
					return new Tuple<int, int>(num, 45);
				}
				if (ModelHelpers.EqualSysCaseless(str, StringTable.GetString(36840)))
				{
					return new Tuple<int, int>(num, 9000);
				}
				if (ModelHelpers.EqualSysCaseless(str, StringTable.GetString(36856)))
				{
					return new Tuple<int, int>(num, 9001);
				}
				return new Tuple<int, int>(num, -1);
			}
			// Only one field is recognised for the 4096 table, so every other field of it gives
			// (4096, -1).
			if (ModelHelpers.EqualSysCaseless(str6, StringTable.GetString(16684)))
			{
				num = 4096;
				if (code.Equals((object)StringTable.GetString(12184)))
				{
					return new Tuple<int, int>(num, 4);
				}
				return new Tuple<int, int>(num, -1);
			}
			// A type matching no branch leaves num at -1, producing (-1, -1).
			return new Tuple<int, int>(num, -1);
		}
		/// <summary>
		/// Names the table ids used as the first tuple element throughout the cache. AB_TABLE (7)
		/// equals 1 + 2 + 4, the sum of the three address-book ids.
		/// </summary>
		public enum TableID
		{
			UnKnown = -1,
			AB_Company = 1,
			AB_Contact = 2,
			AB_Individual = 4,
			AB_TABLE = 7,
			CS_TABLE = 32,
			CAMPAIGN_TABLE = 256,
			OPP_TABLE = 32768,
			LEAD_TABLE = 4096
		}
	}
}
