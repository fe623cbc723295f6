/*
 * Maps case status codes to group keys, where each key is the decimal text of one flag bit: "1",
 * "2" or "4". The map is built lazily on first use of mapGroupKeys. InitializeGroupKeys gives
 * Resolved and Abandoned all three keys and every other status "1" and "2".
 * MergeConfigIntoGroupKeys then overwrites or adds entries from configuration read through
 * mapConfig. Status2GroupKeys and GroupKey2Status look the map up in each direction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Valraria.Model.Access;
using Valraria.Model.Query;



namespace Valraria.Model
{
    public class CaseStatusGroupKeyEnumSchema : MxEnum2Schema<KeySchema>
    {
        public const string MxType = "EnumField<CaseStatusGroupKey>";

        internal const int FlagOne = 0x1;
        internal const int FlagTwo = 0x2;
        internal const int FlagFour = 0x4;

        private CaseStatusSchema _csSchema;
        public CaseStatusSchema CSSchema
        {
            get { return _csSchema; }
            protected set { _csSchema = value; }
        }

        /// <summary>
        /// This order sets the order of the keys built by FlagsToGroupKeyList.
        /// </summary>
        internal readonly int[] GroupFlags = new int[] { FlagOne, FlagTwo, FlagFour };

        public CaseStatusGroupKeyEnumSchema(IAccessContext ctx, CaseStatusSchema csSchema, FieldCode code) : base("CaseStatus", ctx, code)
        {
            Item = new KeySchema(ctx, new FieldCode(code, 15196), (s) => new CaseStatusGroupKey(s));
            CSSchema = csSchema;

            // A status can carry several group keys, so the field holds a list.
            SingleSelect = false;
        }

        public override string[] GetDefaultOperators()
        {
            return new string[] { MxOperator.EqualTo, MxOperator.NotEqualTo, MxOperator.Contains, MxOperator.DoesNotContain };
        }

        public override T CreateObject<T>()
        {
            // Requests for a single key type go to the item schema; anything else gets the list
            // value, which is null when T cannot hold it.
            if (typeof(CaseStatusGroupKey).IsAssignableFrom(typeof(T)))
                return Item.CreateObject<T>();

            return new CaseStatusGroupKeyEnum(this) as T;
        }
        public override bool Validate(IValue v, ref string msg)
        {
            return true;
        }

        internal void InitializeGroupKeys()
        {
            _mapGroupKeys = new Dictionary<int, List<string>>();

            // Item ids must be unique, since Dictionary.Add throws on a repeated key.
            foreach (var code in CSSchema.GetUdfItemIds())
            {
                switch (code)
                {
                    case 57993: // Resolved
                    case 57994: // Abandoned
                        _mapGroupKeys.Add(code, new List<string> { FlagOne.ToString(), FlagTwo.ToString(), FlagFour.ToString() });
                        break;
                    default:
                        _mapGroupKeys.Add(code, new List<string> { FlagOne.ToString(), FlagTwo.ToString() });
                        break;
                }
            }
        }

        /// <summary>
        /// Reads every setting whose Custom Configuration is "Case Status Group Keys".
        /// ConfigurationValue names a status and IntSetting is its flag mask. Unparsable entries
        /// are skipped and the first entry for a code wins. Returns false when the read fails.
        /// </summary>
        private bool InitializeMapConfig()
        {
            using (IConfigurationSettingSearcher cfg_ctl = new ConfigurationSettingReader(AContext, null))
            {
                var cs = new ConfigurationSettingSchema(AContext, new FieldCode(24322));
                var codeSchema = (StringSchema)cs["Custom Configuration"];
                var cond = new StringClause("AND", codeSchema, codeSchema.CreateObject<IStringValue>(v =>
                {
                    v.Value = "Case Status Group Keys";
                }));
                var rs = new Scope(new string[] { "ConfigurationValue", "IntSetting" });
                if (cfg_ctl.Read(cs, rs, cond, null))
                {
                    foreach (ConfigurationSettingObject item in cfg_ctl)
                    {
                        int codeId = ParseConfigKey(item.Property<IStringValue>("ConfigurationValue").Value);
                        if (codeId <= 0)
                            continue;

                        if (!_mapConfig.ContainsKey(codeId))
                            _mapConfig.Add(codeId, item.Property<IIntegerValue>("IntSetting").Value);
                    }
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Configured masks replace the defaults entirely and can add codes the status schema does
        /// not list.
        /// </summary>
        internal void MergeConfigIntoGroupKeys() // apply user configuration
        {
            foreach (var pairs in mapConfig)
            {
                if (mapGroupKeys.ContainsKey(pairs.Key))
                    mapGroupKeys[pairs.Key] = FlagsToGroupKeyList(pairs.Value);
                else
                    mapGroupKeys.Add(pairs.Key, FlagsToGroupKeyList(pairs.Value));
            }
        }

        /// <summary>
        /// Unknown statuses yield nothing; as an iterator, it runs and may build the map only when
        /// enumerated.
        /// </summary>
        public IEnumerable<string> Status2GroupKeys(int status)
        {
            List<string> groupkeys;
            if (mapGroupKeys.TryGetValue(status, out groupkeys))
            {
                foreach (var key in groupkeys)
                    yield return key;
            }
        }
         /// <summary>
         /// A null or empty key returns statuses with an empty key list, which only a configured
         /// mask with none of the three bits produces, e.g. 8.
         /// </summary>
         public IEnumerable<int> GroupKey2Status(string groupKey)
        {
            List<int> status = new List<int>();

            if (string.IsNullOrEmpty(groupKey))
            {
                foreach (var item in mapGroupKeys)
                    if (item.Value.Count() == 0)
                        status.Add(item.Key);
            }
            else
            {
                foreach (var item in mapGroupKeys)
                    if (item.Value.Contains(groupKey))
                        status.Add(item.Key);
            }

            foreach (var key in status)
                yield return key;
        }

         /// <summary>
         /// Emits one key per GroupFlags bit set in the mask; e.g. 5 gives "1" and "4", and 8 gives
         /// an empty list.
         /// </summary>
         internal List<string> FlagsToGroupKeyList(int key)
         {
             List<string> groupKey = new List<string>();
             foreach (int item in GroupFlags)
             {
                 if ((key & item) == item)
                     groupKey.Add(item.ToString()); ;
             }

             return groupKey;
         }

        /// <summary>
        /// Only text of the form [number/number], e.g. "[12/34]", is converted through the status
        /// schema; anything else returns 0, which the caller skips.
        /// </summary>
        internal int ParseConfigKey(string key)
        {
            if (ModelHelpers.SysString.StartWith(key, "[") && ModelHelpers.SysString.EndWith(key, "]"))
            {
                string[] keys = key.TrimStart(new char[] { '[' }).TrimEnd(new char[] { ']' }).Split(new char[] { '/' });
                if (keys.Count() == 2)
                {
                    long machId;
                    if (long.TryParse(keys[0], out machId))
                    {
                        long seqNo;
                        if (long.TryParse(keys[1], out seqNo))
                            return CSSchema.DbMachIdSeqNo2CodeId(machId, seqNo);
                    }
                }
            }

            return 0;
        }

        #region - data members

        protected int typeId;
        protected Dictionary<int, List<string>> _mapGroupKeys;
        protected Dictionary<int, Tuple<long, long>> _mapUdf;
        protected Dictionary<int, int> _mapConfig;

        /// <summary>
        /// The map is created empty before it is filled, so a failed read leaves it empty and is
        /// never retried.
        /// </summary>
        protected Dictionary<int, int> mapConfig
        {
            get
            {
                if (_mapConfig == null)
                {
                    _mapConfig = new Dictionary<int, int>();
                    InitializeMapConfig();
                }

                return _mapConfig;
            }
        }

        protected Dictionary<int, List<string>> mapGroupKeys
        {
            get
            {
                // InitializeGroupKeys sets _mapGroupKeys before the merge runs, so the merge's own
                // reads of this property find it non-null instead of recursing.
                if (_mapGroupKeys == null)
                {
                    InitializeGroupKeys();
                    MergeConfigIntoGroupKeys();
                }

                return _mapGroupKeys;
            }
        }
        #endregion
    }
}
