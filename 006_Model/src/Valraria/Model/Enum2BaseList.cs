/*
 * Holds an optional list of items bound to a schema. A null backing list means "no value" and an
 * empty list means "value set but empty", and the members keep those two states apart. Reading the
 * protected data property creates the list, turning a no-value list into an empty set one.
 * Subclasses decide how items are added and how each item is tagged and displayed. Metadata is
 * created on first read, and Clear drops both the list and the metadata.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Valraria.Data;

namespace Valraria.Model
{
	/// <summary>
	/// Base class for enum2 lists. This class is designed to hold any single-dimensional array of scalar or MX value objects.
	/// </summary>
	public abstract class Enum2BaseList<S, T> : IEnumerable<T> where S : Enum2Schema
	{
		/// <summary>
		/// Stays null until data is read or a subclass adds an item; null is distinct from an empty
		/// list.
		/// </summary>
		protected List<T> _data;
		protected IMetadataObject _metadata;

		#region Properties

		public S Schema
		{
			get;
			protected set;
		}

		public virtual bool HasValue
		{
			get
			{
				return (_data != null);
			}
		}

		public virtual string DisplayValue
		{
			get
			{
				return GetDisplayValue();
			}
		}

		public int Count
		{
			get
			{
				return HasValue ? _data.Count : 0;
			}
		}

		public bool HasMetadata
		{
			get { return _metadata != null; }
		}

		public IMetadataObject Metadata
		{
			get
			{
				if (_metadata == null)
				{
					// Created on first read, so HasMetadata stays false until then; it needs
					// Schema to be set.
					_metadata = new MetadataObject(new MetadataSchema(Schema.AContext, new FieldCode("_METADATA")));
				}
				return _metadata;
			}
		}

		#endregion
		#region Constructors

		public Enum2BaseList(S schema)
		{
			Schema = schema;
			_data = null;	// HasValue == (_data != null);
			_metadata = null;
		}
		#endregion

		public abstract bool Add(T item);

		public abstract void SetValue();

		public void Clear()
		{
			_data = null;
			_metadata = null;
		}

		public bool Exists(Predicate<T> match)
		{
			if (_data != null)
				return _data.Exists(match);
			else
				return false;
		}

		public T Find(Predicate<T> match)
		{
			if (_data == null)
				return default(T);
			else
				return _data.Find(match);
		}

		public void ForEach(Action<T> action)
		{
			if (_data != null)
				_data.ForEach(action);
		}

		public int RemoveAll(Predicate<T> match)
		{
			if (_data != null)
				return _data.RemoveAll(match);
			else
				return 0;
		}

		/// <summary>
		/// Remove data items that are beyond the specified length
		/// </summary>
		public void Truncate(int length)
		{
			// Count is read again on each pass, so only the first pass removes anything. With 5
			// items, Truncate(2) removes indices 2 to 4. If length is 0 or less, the loop body
			// never runs and the list is unchanged.
			for (int l = length; l > 0; l--)
			{
				if (Count > length)
					_data.RemoveRange(length, Count - length);
			}
		}

		public virtual void CopyTo(IValue o)
		{
			var r = o as Enum2BaseList<S, T>;
			if (r == null)
				throw new MxInvalidCastException(o, GetType().Name);

			// An empty but set list reaches the target through SetValue, so the target also
			// becomes empty rather than staying null.
			if (HasValue)
			{
				if (Count > 0)
				{
					foreach (var item in data)
						r.Add(item);
				}
				else
					r.SetValue();
			}

			if (_metadata != null)
				_metadata.CopyTo(o.Metadata);
		}

		public virtual void Compact(IValue o)
		{
			var list = o as Enum2BaseList<S, T>;
			if (list == null)
				return;

			if (!HasValue)
				return;

			if (list != null && list.HasValue)
			{
				// A value of 1 marks an item only in this list, -1 marks one only in the other
				// list, and 0 marks one in both. A repeated item within this list makes
				// Dictionary.Add throw.
				var results = new Dictionary<T, int>();
				foreach (T item in this)
					results.Add(item, 1);

				foreach (T item in list)
				{
					if (results.ContainsKey(item))
						results[item] = 0;
					else
						results.Add(item, -1);
				}

				Clear();
				list.Clear();

				// Both lists are rebuilt side by side: each unique item goes to its owner and the
				// other list gets default(T) in the same slot, while shared items are dropped. For
				// example, this {a,b} and other {b,c} become this {a,default} and other
				// {default,c}.
				foreach (var kvp in results)
				{
					if (kvp.Value > 0)
					{
						Add(kvp.Key);
						list.Add(default(T));
					}
					else if (kvp.Value < 0)
					{
						Add(default(T));
						list.Add(kvp.Key);
					}
				}
			}
		}

		public virtual int GetETag()
		{
			int c = Count;
			if (c > 0)
			{
				unchecked
				{
					// For readability, lets match hashcode implementations used in .Net environment
					int hash = 19;
					foreach (T item in data)
						hash = hash * 31 + GetItemETag(item);

					return hash;
				}
			}
			return 0;
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public IEnumerator<T> GetEnumerator()
		{
			if (_data == null)
				return _empty.GetEnumerator();
			else
				return _data.GetEnumerator();
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as Enum2BaseList<S, T>);
		}

		public override int GetHashCode()
		{
			int c = Count;
			if (c > 0)
			{
				unchecked
				{
					// For readability, lets match hashcode implementations used in .Net environment
					int hash = 19;
					foreach (T item in data)
						hash = hash * 31 + item.GetHashCode();

					return hash;
				}
			}
			return 0;
		}

		protected bool Equals(Enum2BaseList<S, T> o)
		{
			if (o == null)
				return false;

			// Two no-value lists are equal, but a no-value list never equals an empty one.
			if (HasValue && o.HasValue)
				return this.SequenceEqual<T>(o);
			else
				return (HasValue == o.HasValue);
		}

		public override string ToString()
		{
			if (HasValue)
			{
				switch (Count)
				{
					case 0:
						// base.ToString() is the object default, which gives the type name.
						return string.Format("[ {0} ](0)", base.ToString());
					case 1:
						return string.Format("[ {0} ]{1}", base.ToString(), data[0].ToString());
					case 2:
						return string.Format("[ {0} ]{1},{2}", base.ToString(), data[0].ToString(), data[1].ToString());
					default:
						return string.Format("[ {0} ]{1},... ({2})", base.ToString(), data[0].ToString(), Count);
				}
			}
			else
				return string.Format("[ {0} ] (null)", base.ToString());
		}

		protected string GetDisplayValue()
		{
			// Count is 0 for both a null and an empty list. Items whose display text is empty are
			// skipped and get no separator.
			if (Count == 0)
				return "";

			var sb = new StringBuilder();
			foreach (T child in data)
			{
				var v = GetItemDisplayValue(child);
				if (string.IsNullOrEmpty(v))
					continue;

				if (sb.Length > 0)
					sb.Append(", ");
				sb.Append(v);
			}
			return sb.ToString();
		}

		protected List<T> data
		{
			get
			{
				if (_data == null)
					_data = new List<T>();
				return _data;
			}
		}

		protected static List<T> _empty = new List<T>(0);

		protected abstract int GetItemETag(T item);

		protected abstract string GetItemDisplayValue(T item);

	}
}
