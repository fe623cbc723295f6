/*
 * Generic list value. A null item list means no value, so Count gives -1 and the text is
 * "NoValue". An empty list still counts as a value. Add and AddRange create the list on first use.
 */
using System;
using System.Collections.Generic;

namespace QuaneTec.Client.Object
{
    public class MxList<T> : MxObject
    {
        protected List<T> items;

        public MxListSchema<T> Schema { get; protected set; }
        public override bool HasValue { get { return this.items != null; } }
        /// <summary>
        /// -1 tells "no value" apart from an empty list, which gives 0.
        /// </summary>
        public int Count { get { return this.items != null ? this.items.Count : -1; } }
        public List<T> Items { get { return this.items; } }

        public MxList()
        {
        }

        public MxList (MxListSchema<T> sch)
        {
            this.Schema = sch;
        }

        public override void Clear() { this.items = null; }
        /// <summary>
        /// Copies only into a target list that has no value, so existing target items are kept. A
        /// target of another type throws InvalidCastException.
        /// </summary>
        public override void CloneTo (MxObject o)
        {
            MxList<T> list = o as MxList<T>;
            if (list == null)
                throw new InvalidCastException();

            if (!list.HasValue && this.HasValue)
            {
                // A new list is built so later adds to one list do not show in the other; the
                // items themselves are the same references.
                list.items = new List<T>();
                list.items.AddRange (this.items);
            }
        }

        // a list with no items has a value;
        public void SetNoItems() {
            if (items == null) { this.items = new List<T>(); } else { this.items.Clear(); }
        }

        public void Add (T item) {
            if (items == null) { 
                this.items = new List<T>();
            }
            this.items.Add (item);
        }
        /// <summary>
        /// Calling this with no arguments passes an empty array, which still creates the list and
        /// so gives the object a value.
        /// </summary>
        public void AddRange (params T[] items)
        {
            if (this.items == null) { 
                this.items = new List<T>();
            }
            this.items.AddRange (items);
        }
        public void AddRange (IEnumerable<T> items)
        {
            if (this.items == null) { 
                this.items = new List<T>();
            }
            this.items.AddRange (items);
        }

        /// <summary>
        /// The text shows at most the first two items. With three string items a, b and c it gives
        /// ["a", ...Count=3].
        /// </summary>
        public override string ToString()
        {
            switch (this.Count)
            {
                case -1:
                    return "NoValue";
                case 0:
                    return "[]";
                case 1:
                    // Only string items are wrapped in quotes; every other type is printed through
                    // its own ToString.
                    if (typeof (T) == typeof (String))
                        return string.Format ("[\"{0}\"]", this.items[0].ToString());
                    else
                        return string.Format ("[{0}]", this.items[0].ToString());
                case 2:
                    if (typeof (T) == typeof (String))
                        return string.Format ("[\"{0}\", \"{1}\"]", this.items[0].ToString(), this.items[1].ToString());
                    else
                        return string.Format ("[{0}, {1}]", this.items[0].ToString(), this.items[1].ToString());
                default:
                    if (typeof (T) == typeof (String))
                        return string.Format ("[\"{0}\", ...Count={1}]", this.items[0].ToString(), this.items.Count);
                    else
                        return string.Format ("[{0}, ...Count={1}]", this.items[0].ToString(), this.items.Count);
            }
        }
    }
}
