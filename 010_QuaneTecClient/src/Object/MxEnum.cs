using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace QuaneTec.Client.Object
{
	/// <summary>
	/// A list of items that the item schema (Schema.Item) describes. No list means no value; an
	/// empty list (SetNoItems) is a value.
	/// </summary>
	public class MxEnum<S, I> : MxObject, IEnumerable<I> where S : MxSchema where I : MxObject
	{
		protected List<I> items;

		public MxEnumSchema<S, I> Schema { get; protected set; }
		public override bool HasValue { get { return items != null; } }
		/// <summary> The list itself (null when there is no value), as MxList hands out its own. </summary>
		public List<I> Items { get { return items; } }
		public int Count { get { return items != null ? items.Count : 0; } }

		public MxEnum(MxEnumSchema<S, I> schema) { Schema = schema; }

		public void Add(I item)
		{
			if (items == null) items = new List<I>();
			items.Add(item);
		}

		public void SetNoItems()
		{
			if (items == null) items = new List<I>(); else items.Clear();
		}

		public override void Clear() { items = null; }

		public override void CloneTo(MxObject o)
		{
			var e = o as MxEnum<S, I>;
			if (e == null) throw new InvalidCastException();
			if (!e.HasValue && HasValue) e.items = new List<I>(items);
		}

		public IEnumerator<I> GetEnumerator() { return (items ?? Enumerable.Empty<I>()).GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

		public override string ToString()
		{
			return HasValue ? string.Format("[{0}]", string.Join(", ", items)) : "NoValue";
		}
	}
}
