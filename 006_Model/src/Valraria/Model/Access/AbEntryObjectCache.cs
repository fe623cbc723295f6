/*
 * Caches AbEntry objects by AbEntryKey; a key may be stored with null to record it without an
 * object. Both Add overloads return false instead of throwing when the dictionary rejects the key,
 * such as a duplicate, while AddOrSet overwrites. Clear removes every entry, or only those
 * matching a predicate, and enumeration yields the stored values, including null placeholders.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Valraria.Model.Access
{
    public class AbEntryObjectCache<T> : IAbEntryObjectCache<T> where T : class, IAbEntryObject
    {
        private Dictionary<AbEntryKey, T> _cache;
        public int Count { get { return _cache.Count; } }

        public AbEntryObjectCache()
        {
            // The dictionary starts with an initial capacity of 64 entries.
            _cache = new Dictionary<AbEntryKey, T>(64);
        }

        public bool Add(T o)
        {
            try
            {
                // Dictionary.Add throws on a duplicate or null key, and the catch turns that into
                // false, leaving the existing entry unchanged.
                _cache.Add(o.Key, o);
                return true;
            }
            catch 
            {
                return false;
            }
        }

        public bool Add(AbEntryKey key)
        {
            try
            {
                // T is a reference type, so default(T) is null and the key is recorded without an
                // object.
                _cache.Add(key, default(T));
                return true;
            }
            catch
            {
                return false;
            }
        }

        public void AddOrSet(T o)
        {
            _cache[o.Key] = o;
        }

        public void AddOrSet(AbEntryKey key)
        {
            _cache[key] = null;
        }

        /// <summary>
        /// Get returns true with o set to null for a key stored without an object, so callers must
        /// check o as well as the result.
        /// </summary>
        public bool Get(AbEntryKey key, out T o)
        {
            return _cache.TryGetValue(key, out o);
        }

        public bool Contains(AbEntryKey key)
        {
            return _cache.ContainsKey(key);
        }

        public void Clear(Func<AbEntryKey, T, bool> pr = null)
        {
            if (pr != null)
            {
                // need to accumulate a list of records to remove first otherwise dictionary will complain
                List<AbEntryKey> removeList = new List<AbEntryKey>();
                foreach (var kp in _cache)
                {
                    if (pr(kp.Key, kp.Value))
                    {
                        removeList.Add(kp.Key);
                    }
                }

                foreach (var r in removeList)
                {
                    _cache.Remove(r);
                }
            }
            else
            {
                _cache.Clear();
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _cache.Values.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
