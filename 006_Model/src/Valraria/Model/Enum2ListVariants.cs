using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Valraria.Data;

namespace Valraria.Model
{
	// Lists of values that define Schema entries (equates, fields, etc).

	public class Enum2List<S, T> : Enum2BaseList<S, T>, IEnum2List<S, T> where S : Enum2Schema
	{
		#region Constructors

		/// <summary>
		/// Starts with no backing list, so HasValue is false until Add, AddRange or SetValue runs.
		/// </summary>
		public Enum2List(S schema) : base(schema) { }
		#endregion

		public override bool Add(T item)
		{
			// The data property creates the backing list on first use, so the first Add also makes
			// HasValue true.
			data.Add(item);
			return true;
		}

		public bool AddRange(IEnumerable<T> items)
		{
			data.AddRange(items);
			return true;
		}

		/// <summary>
		/// Reads _data directly, so indexing a list that has never been set throws instead of
		/// creating it.
		/// </summary>
		public T this[int idx]
		{
			get
			{
				return _data[idx];
			}
			set
			{
				_data[idx] = value;
			}
		}

		/// <summary>
		/// Marks the list as set but empty: after this, HasValue is true and Count is 0.
		/// </summary>
		public override void SetValue()
		{
			data.Clear();
		}

		protected override int GetItemETag(T item)
		{
			// Throws on a null item, so a list that holds default(T) reference values cannot
			// compute an ETag.
			return item.GetHashCode();
		}

		protected override string GetItemDisplayValue(T item)
		{
			return item.ToString();
		}
	}

	/// <summary>
	/// MXENUM2 arrays are indexed collections where index can be a MXO field ODBC offset, an MXP message field order number, etc.
	/// That is, sequence of values may or may not be contiguous.
	/// </summary>
	public class MxEnum2List<S, SItem, T> : Enum2List<S, T>, IMxEnum2List<S, SItem, T>
		where S : MxEnum2Schema<SItem>
		where SItem : MxFieldSchema
		where T : IValue
	{
		#region Constructors

		// For derived classes with objects based on MxFieldSchema
		public MxEnum2List(S schema) : base(schema) { }
		#endregion

		protected override int GetItemETag(T item)
		{
			return item.GetETag();
		}

		protected override string GetItemDisplayValue(T item)
		{
			return item.DisplayValue;
		}
	}

	/// <summary>
	/// MXENUM2 arrays are indexed collections where index can be a MXO field ODBC offset, an MXP message field order number, etc.
	/// That is, sequence of values may or may not be contiguous.
	/// </summary>
	public abstract class MxEnum2Array<S, SItem, T> : IEnum2Array<S, SItem, T>
		where S : MxEnum2Schema<SItem>
		where SItem : MxFieldSchema
		where T : class, IValue
	{
		protected T[] Items;
		protected IMetadataObject _metadata;

		#region Properties

		public S Schema
		{
			get;
			protected set;
		}

		public bool HasValue
		{
			get
			{
				// Slots left null or holding an empty value do not count toward HasValue.
				return Items.Any(c => c != null && c.HasValue);
			}
		}

		public string DisplayValue
		{
			get
			{
				if (!HasValue)
					return "";

				var sb = new StringBuilder();
				foreach (T child in Items)
				{
					// Skipping empty children keeps separators from doubling, so values A, null
					// and B give "A, B".
					if (child == null || string.IsNullOrEmpty(child.DisplayValue))
						continue;

					if (sb.Length > 0)
						sb.Append(", ");
					sb.Append(child.DisplayValue);
				}
				return sb.ToString();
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
					// Created on first read, so reading Metadata makes HasMetadata true from then
					// on.
					_metadata = new MetadataObject(new MetadataSchema(null, new FieldCode("_METADATA")));
				}
				return _metadata;
			}
		}

		#endregion
		#region Constructors

		/// <summary>
		/// The size is fixed here; every indexer and loop assumes the other array has at least as
		/// many slots.
		/// </summary>
		public MxEnum2Array(S schema, int size)
		{
			Schema = schema;
			Items = new T[size];
			_metadata = null;
		}
		#endregion

		public void Clear()
		{
			for (int i = 0; i < Items.Length; i++)
				Items[i] = null;

			_metadata = null;
		}

		public void CopyTo(IValue o)
		{
			var r = o as MxEnum2Array<S, SItem, T>;
			if (r == null)
				throw new MxInvalidCastException(o, GetType().Name);

			for (int i = 0; i < Items.Length; i++)
			{
				if (!HasItemValue(i))
					continue;

				// Reading r[i] creates the target slot if it is null, so the target gets an object
				// only where this array has a value.
				Items[i].CopyTo(r[i]);
			}

			if (_metadata != null)
				_metadata.CopyTo(o.Metadata);
		}

		public int GetETag()
		{
			if (Items.Length == 0)
				return 0;

			// Skips null slots without adding to the hash, so a null at index 0 and a null at
			// index 2 hash the same.
			int v = 19;
			foreach (var p in Items.Where(x => x != null))
				v = v * 31 + p.GetETag();

			return v;
		}

		public void Compact(IValue o)
		{
			var other = o as MxEnum2Array<S, SItem, T>;
			if (other == null)
				return;

			// Both sides are compacted slot by slot, and a slot that ends up empty goes back to
			// null so it reads as default again.
			for (int i = 0; i < Items.Length; i++)
			{
				if (HasItem(i))
				{
					if (other.HasItem(i))
					{
						this[i].Compact(other[i]);

						if (!this[i].HasValue)
							Items[i] = null;	// mark as default

						if (!other[i].HasValue)
							other.Items[i] = null;	// mark as default
					}
				}
			}
		}

		public bool HasItem(int idx)
		{
			return (Items[idx] != null);
		}

		public bool HasItemValue(int idx)
		{
			return ModelHelpers.HasValue(Items[idx]);
		}

		public T this[int idx]
		{
			get
			{
				// Empty fields are null until explicitly requested by index, because this step creates an actual object for the field
				var o = Items[idx];
				// Reading a slot has a side effect: it stores a new object there, so HasItem turns
				// true after the read.
				return o != null ? o : (Items[idx] = CreateItem());
			}
		}

		public IEnumerator<T> GetEnumerator()
		{
			// Yields null for slots that were never read or set.
			return Items.Cast<T>().GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return Items.GetEnumerator();
		}

		public virtual bool Equals(IValue obj)
		{
			return Equals(obj as MxEnum2Array<S, SItem, T>);
		}

		public bool Equals(MxEnum2Array<S, SItem, T> obj)
		{
			if (obj == null)
				return false;

			for (int i = 0; i < Items.Length; i++)
			{
				var c1 = Items[i];
				var c2 = obj.Items[i];
				if (c1 != null)
				{
					if (!c1.Equals(c2))
						return false;
				}
				else
				{
					if (c2 != null)
						return false;
				}
			}
			return true;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as MxEnum2Array<S, SItem, T>);
		}

		public override int GetHashCode()
		{
			if (Items.Length == 0)
				return 0;

			int v = 19;
			foreach (var p in Items.Where(x => x != null))
				v = v * 31 + p.GetHashCode();

			return v;
		}
		 
		public override string ToString()
		{
			string value = null;
			foreach (T item in Items)
			{
				if (value == null)
					value = "{ " + (item == null ? "0" : item.ToString());
				else
					value = value + ", " + (item == null ? "0" : item.ToString());
			}
			// With zero slots, value stays null and the result is just " }".
			return value + " }";
		}

		protected T CreateItem()
		{
			return Schema.CreateObject<T>();
		}
	}
}
