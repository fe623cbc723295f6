using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Valraria.Authentication.Security;

namespace Valraria.Model.Access
{
    /// <summary>
    /// Implement IValue interface for BridaTix connectivity.
    /// </summary>
    /// <seealso cref="Valraria.Model.IValue" />
    /// <seealso cref="System.Collections.Generic.IEnumerable{System.String}" />
    public class AuditLogSecAccess : IValue, IEnumerable<string>
    {
        //Store UID or UID collection
        private HashSet<string> Uids;
        /// <summary>
        /// A single uid, a uid set and a flag value can all be set at once; they are independent
        /// and enumeration returns the union of the two uid forms.
        /// </summary>
        private string Uid;

        //Store other value
        private int? UidFlags;

        #region Implements IValue

        /// <summary>
        /// Whether the value has been set.
        /// </summary>
        /// <value><c>true</c> if the value has been set; otherwise, <c>false</c>.</value>
        public bool HasValue => Uid != null || Uids != null || UidFlags.HasValue;

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <value>The display value.</value>
        public string DisplayValue => null;

        /// <summary>
        /// Whether additional metadata object present. Not supported.
        /// </summary>
        /// <value><c>true</c> if the value has metadata; otherwise, <c>false</c>.</value>
        public bool HasMetadata => false;

        /// <summary>
        /// Metadata object. Not supported.
        /// </summary>
        /// <value>The metadata.</value>
        public IMetadataObject Metadata => null;

        /// <summary>
        /// Removes all content.
        /// </summary>
        public void Clear()
        {
            Uid = null;
            Uids = null;
            UidFlags = null;
        }

        /// <summary>
        /// Copies the current content to the target object.
        /// </summary>
        /// <param name="obj">The target object.</param>
        public void CopyTo(IValue obj)
        {
            var another = obj as ISecAccess;
            if (another == null) return;

            // Public access is copied as public only, and the uids are left out.
            if (IsPublic())
            {
                another.MakePublic();
            }
            else
            {
                // Each uid is copied as a new UidKey built from the target's item schema and added
                // to the target.
                foreach (string u in this)
                {
                    another.Add(another.Schema.Item.CreateObject<UidKey>(k =>
                    {
                        return k.Assign(u);
                    }));
                }
            }
        }

        /// <summary>
        /// Removes duplicated entries.
        /// </summary>
        /// <param name="o">The reference object.</param>
        public void Compact(IValue o) { }
        #endregion

        /// <summary>
        /// Whether the uid access is defined.
        /// </summary>
        /// <returns><c>true</c> if the uid access is defined; otherwise, <c>false</c>.</returns>
        public bool HasUid() => Uid != null;

        /// <summary>
        /// Whether the uids access is defined.
        /// </summary>
        /// <returns><c>true</c> if the uids access is defined; otherwise, <c>false</c>.</returns>
        public bool HasUids() => Uids != null;

        /// <summary>
        /// Whether the flags access is defined.
        /// </summary>
        /// <returns><c>true</c> if the flags access is defined; otherwise, <c>false</c>.</returns>
        public bool HasFlag() => UidFlags.HasValue;

        /// <summary>
        /// Whether the object is public accessible.
        /// </summary>
        /// <returns><c>true</c> if the object is public accessible; otherwise, <c>false</c>.</returns>
        public bool IsPublic() => UidFlags.HasValue && UidFlags.Value == 0;

        /// <summary>
        /// Adds a UID entry.
        /// </summary>
        /// <param name="u">The UID string.</param>
        public void Add(string u)
        {
            // Created on first add, so HasUids tells "no uids ever added" apart from an empty set;
            // adding the same uid twice keeps one entry.
            if (Uids == null) Uids = new HashSet<string>();
            Uids.Add(u);
        }

        /// <summary>
        /// Assigns a UID entry.
        /// </summary>
        /// <param name="u">The UID string.</param>
        public void Set(string u)
        {
            Uid = u;
        }

        /// <summary>
        /// Assigns a UID flag.
        /// </summary>
        /// <param name="f">The UID flag.</param>
        public void Set(int f)
        {
            UidFlags = f;
        }

        /// <summary>
        /// Removes duplicated entries.
        /// </summary>
        /// <param name="o">The reference object. The derived object should perform proper conversion.</param>
        /// <param name="bNew">if set to <c>true</c> new value takes precedence.</param>
        public void Compact(object o, bool bNew) { }

        /// <summary>
        /// Merges another value into the current object. Only values not yet set are taken over.
        /// </summary>
        /// <param name="o">The value see merge from. The derived object should perform proper conversion.</param>
        /// <param name="bNew">Not used.</param>
        public void Merge(object o, bool bNew)
        {
            var f = o as AuditLogSecAccess;
            if (f == null) return;

            // Only the flag value and the single uid are taken over; the other object's uid set is
            // never merged.
            if (UidFlags.HasValue == false) UidFlags = f.UidFlags;

            if (Uid == null) Uid = f.Uid;
        }

        /// <summary>
        /// Returns an enumerator that iterates through the configured UID entries.
        /// </summary>
        /// <returns>An IEnumerator instance to iterates through all entities from the first to the last.</returns>
        public IEnumerator<string> GetEnumerator()
        {
            // Built as a fresh set on each call, so a uid held both as the single uid and in the
            // set shows once, and order is not defined.
            var result = new HashSet<string>();

            if (this.Uid != null)
            {
                result.Add(this.Uid);
            }

            if (this.Uids != null)
            {
                result.UnionWith(this.Uids);
            }

            return result.GetEnumerator();
        }

        /// <summary>
        /// Returns an enumerator that iterates through the configured UID entries.
        /// </summary>
        /// <returns>An IEnumerator instance to iterates through all entities from the first to the last.</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #region Implements IEquatable<IValue> abstract
        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="obj">An object to compare with this object.</param>
        /// <returns><c>true</c> if the current object is equal to the other parameter; otherwise, <c>false</c>.</returns>
        public virtual bool Equals(IValue obj) => this.Equals(obj as AuditLogSecAccess);

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="obj">An object to compare with this object.</param>
        /// <returns><c>true</c> if the current object is equal to the other parameter; otherwise, <c>false</c>.</returns>
        public bool Equals(AuditLogSecAccess obj)
        {
            if (obj == null) return false;

            // Two empty values are equal even if one has an empty uid set and the other none,
            // because an empty set still counts as a value.
            if (this.HasValue == false && obj.HasValue == false) return true;

            // A null set and an empty set differ; two sets are equal when they hold the same uids
            // in any order.
            if (this.Uids == null ? obj.Uids != null : (obj.Uids == null || this.Uids.SetEquals(obj.Uids) == false)) return false;
            if (string.Equals(this.Uid, obj.Uid) == false) return false;

            // Both flag value and presence must match, so no flag and a flag of zero are
            // different.
            if (this.UidFlags.GetValueOrDefault() != obj.UidFlags.GetValueOrDefault() || this.UidFlags.HasValue != obj.UidFlags.HasValue) return false;

            return true;
        }

        /// <summary>
        /// Get the tag number for this object.
        /// </summary>
        /// <returns>A positive integer representing the tag number. If tag number is not supported, it returns 0. If there is an error, it return a negative integer.</returns>
        public int GetETag() => throw new NotImplementedException("Not supported for the AuditLogSecAccess class");
        #endregion
    }
}
