/*
 * Integer key for a search catalog entry that pairs an id with a CatalogType and a revision, all
 * carried in one encoded string Value. Assign builds that string from an id and a type, and
 * TryParse reads one back, checking every token before any field changes. CopyTo re-parses the
 * source's Value into the target, so the target's fields come from the string rather than being
 * copied one by one.
 */
using System;

namespace Valraria.Model
{
    public class SearchCatalogKey : MxInt32KeyBase
    {
        #region type definitions

        /// <summary>
        /// The numeric values are written into and parsed from the key string, so existing members
        /// must keep their numbers; 0 is not a member.
        /// </summary>
        public enum CatalogType
        {
            AbEntry = 3,
            Opportunity = 6,
            Campaign = 9,
            CSCase = 10,
            Territory = 11,
            ColoringRule = 12,
            Activity = 13,
            Quota = 14,
            ImportMapping = 20,
            WebFormMapping = 21,
            CustomIndependent = 22,
            CustomChild = 23,
            ImportMappingOpportunity = 24

        }
        #endregion
        #region fields
        private CatalogType _type; //second value type
        #endregion

        #region Constants
        internal const string SearchCatalogName = @"SearchCatalog";
        #endregion
        #region properties
        public CatalogType Type { get { return _type; } protected set { _type = value; } }//second value type
        #endregion

        public SearchCatalogKey() : base(EntityType.SearchCatalog)
        {
            Type = default(CatalogType);
        }

        public SearchCatalogKey(KeySchema schema) : base(schema, EntityType.SearchCatalog)
        {
            Type = default(CatalogType);
        }

        public override void Assign(int id)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Rejects a zero id, a zero type, or a number that is not a CatalogType member. For
        /// example, id 42 and type 6 encode SearchCatalog, 42 and 6 joined by MxKey.Separator and
        /// set Type to Opportunity. This form writes no revision token.
        /// </summary>
        public bool Assign(int id, int type)
        {
            if (id == 0) return false;
            if (type == 0) return false;
            if (!Enum.IsDefined(typeof(CatalogType), type)) return false;

            if (Revision > 1)
                throw new NotImplementedException();

            Value = EncodeUrlSafeBase64(String.Concat(SearchCatalogName,
                                   MxKey.Separator,
                                   Convert.ToString(id),
                                   MxKey.Separator,
                                   Convert.ToString(type)));
            Id = id;
            Type = (CatalogType)type;
            return true;

        }

        /// <summary>
        /// Revision is set first because Assign checks it before encoding.
        /// </summary>
        public  bool AssignRev(int id, int type, int revision)
        {
            Revision = revision;
            return Assign(id, type);
        }

        /// <summary>
        /// Needs three or four tokens with SearchCatalog first, a nonzero id and a defined type. A
        /// missing fourth token means revision 1, and only 1 or 2 are accepted. For example, tokens
        /// SearchCatalog, 42, 6, 2 set Id 42, Type Opportunity and Revision 2, and keep key as
        /// Value. Fields are written only after every check passes, and any conversion exception
        /// returns false with the key unchanged.
        /// </summary>
        public override bool TryParse(string key)
        {
            try
            {
                if (!TryDecodeTokens(out string[] vals, key))
                    return false;

                if (!(vals.Length == 3 ||
                      vals.Length == 4))
                    return false;

                if (!FirstKeyEquals(vals, SearchCatalogName))
                    return false;

                var id = Convert.ToInt32(vals[1]);
                if (id == 0) return false;

                var type = Convert.ToInt32(vals[2]);
                if (type == 0) return false;
                if (!Enum.IsDefined(typeof(CatalogType), type)) return false;

                var revision = 0;
                if (vals.Length == 4)
                    revision = Convert.ToInt32(vals[3]);
                else
                    revision = 1;

                if (!(revision == 1 || revision == 2))
                    return false;

                Value = key;
                Id = id;
                Type = (CatalogType)type;
                Revision = revision;
            }

            catch (Exception)
            {
                return false;
            }

            return true;
        }

        #region IMxValue
        /// <summary>
        /// Type returns to numeric 0, which is none of the named members.
        /// </summary>
        public override void Clear()
        {
            Type = default(CatalogType);
            base.Clear();
        }
        /// <summary>
        /// The target must be a SearchCatalogKey, otherwise MxInvalidCastException is thrown; a
        /// source without a value clears the target.
        /// </summary>
        public override void CopyTo(IValue o)
        {
            if (!(o is SearchCatalogKey val)) throw new MxInvalidCastException(o, nameof(SearchCatalogKey));

            if (HasValue)
                val.TryParse(Value);
            else
                val.Clear();
        }
        #endregion
        /// <summary>
        /// A key with a value prints as {42-Opportunity}, or as {42-Opportunity-2} when the
        /// revision is above 1.
        /// </summary>
        public override string ToString()
        {
            string tostr;
            if (HasValue)
            {
                if (Revision > 1)
                    tostr = string.Format("{{{0}-{1}-{2}}}",
                                      Id,
                                      Type,
                                      Revision);
                else
                    tostr = string.Format("{{{0}-{1}}}",
                                      Id,
                                      Type);
            }
            else tostr = base.ToString();
            return tostr;
        }
    }
}
