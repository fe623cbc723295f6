/*
 * Keeps UDF definition records in two lookups that use
 * ModelHelpers.SysString.CaseInsensitiveComparer. Plain definitions are stored under several code
 * strings. Item records are grouped by type code and then by item code. Add routes a record by
 * whether it has an ItemCode, and every Get or GetItems call updates the hit and miss counters in
 * _stats.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Valraria.Model.Access
{
    public class UdfDefinitionCache<T> : IUdfDefinitionCache<T> where T : class, IUdfDefinitionRecordCache
    {
        public void Add(T data)
        {
            // A record without an ItemCode is stored once per key: its type id code, its full name
            // code, and its tag code when the tag is not empty. Any of these keys then finds the
            // same record.
            if (data.ItemCode == null)
            {
                Add(data.TypeIdCode, data);

                Add(data.NameCode, data);

                if (data.TagCode != null)
                {
                    Add(data.TagCode, data);
                }
            }
            else
            {
                AddItem(data);
            }
        }

        public bool Contains(string key)
        {
            return _cache.ContainsKey(key);
        }

        public bool Get(string key, out T data)
        {
            // A hit is counted on every call, so a miss records both a hit and a miss.
            _stats.AddHit();

            if (_cache.TryGetValue(key, out data))
            {
                return true;
            }

            _stats.AddMiss();
            return false;
        }

        internal T this[string key]
        {
            get
            {
                T value;
                if (!Get(key, out value))
                {
                    // This throws instead of returning null, so callers of the indexer must know
                    // the key exists or use Get.
                    throw new IndexOutOfRangeException();
                }

                return value;
            }
        }

        public void AddItems(string codeTypeId, IEnumerable<T> items)
        {
            // A new group starts with room for 32 items. An existing group is extended, and an
            // item whose ItemCode is already present replaces the old entry.
            var cache = _cacheItems.TryGetValue(codeTypeId, out var dict)
                            ? dict
                            : _cacheItems[codeTypeId] = new Dictionary<string, T>(32) ;

            foreach (var item in items)
            {
                AddItem(cache, item);
            }
        }

        public bool ContainsItems(string codeTypeId)
        {
            return _cacheItems.ContainsKey(codeTypeId);
        }

        public bool GetItems(string codeTypeId, out List<T> data)
        {
            _stats.AddHit();

            if (_cacheItems.TryGetValue(codeTypeId, out var map))
            {
                // The values are copied into a new list on each call, so changing the list does
                // not alter the cache.
                data = map.Values.ToList();
                return true;
            }
            
            _stats.AddMiss();

            data = null;
            return false;
        }

        public void Clear(Predicate<T> pr)
        {
            // Only the definition lookup is emptied; the item groups in _cacheItems are kept.
            _cache.Clear();
        }

        protected Dictionary<string, T> _cache = new Dictionary<string, T>(64, new ModelHelpers.SysString.CaseInsensitiveComparer());
        protected Dictionary<string, Dictionary<string, T>> _cacheItems = new Dictionary<string, Dictionary<string, T>>(64, new ModelHelpers.SysString.CaseInsensitiveComparer());
        protected CacheStatistics _stats = new CacheStatistics();

        protected void Add(string key, T d)
        {
            // A later record replaces an earlier one under the same key, where Dictionary.Add
            // would throw instead.
            if (_cache.ContainsKey(key))
            {
                _cache[key] = d;
                return;
            }

            _cache.Add(key, d);
        }

#region Items

        protected void AddItem(T d)
        {
            var found = _cacheItems.TryGetValue(d.TypeIdCode, out var map);
            if (!found)
            {
                map = _cacheItems[d.TypeIdCode] = new Dictionary<string, T>();
            }

            AddItem(map, d);
        }

        protected void AddItem(Dictionary<string, T> citems, T d)
        {
            if (citems.ContainsKey(d.ItemCode))
            {
                citems[d.ItemCode] = d;
                return;
            }

            citems.Add(d.ItemCode, d);
        }

#endregion
    }
}
