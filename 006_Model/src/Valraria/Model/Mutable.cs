using System;

namespace Valraria.Model
{
	/// <summary>
	/// Holds a reference either as a loaded object, as an anchor (typically its key), or both. The
	/// object wins over the anchor for display, etag, hashing and equality.
	/// </summary>
	public class Mutable : MxValue, IMutable
	{
		private MutableSchema sch;
		private IValue _obj;
		private IValue _anchor;

		public MutableSchema Schema
		{
			get { return sch; }
			protected set { sch = value; }
		}

		public override bool HasValue
		{
			// True when either side has a value, so an anchor with no loaded object still counts
			// as set.
			get { return ModelHelpers.HasValue(Anchor) || ModelHelpers.HasValue(Object); }
		}

		public IValue Anchor
		{
			get { return _anchor; }
			set { _anchor = value; }
		}

		public IValue Object
		{
			get { return _obj; }
			set { _obj = value; }
		}

		/// <summary>
		/// Return a string value for display.
		/// </summary>
		public override string DisplayValue
		{
			get
			{
				if (ModelHelpers.HasValue(Object))
					return Object.DisplayValue;
				if (ModelHelpers.HasValue(Anchor))
					return Anchor.DisplayValue;
				return "";
			}

		} // DisplayValue

		/// <summary>
		/// Make a new mutable.
		/// For internal use only.
		/// </summary>
		public Mutable(MutableSchema sch)
		{
			Schema = sch;
		} // Mutable




		/// <summary>
		/// Set the anchor
		/// </summary>
		public void SetAnchor(IValue o)
		{
			Anchor = o;
		} // SetAnchor

		public void SetObject(IValue o)
		{
			// Only IObject values have a key, so other values leave the current anchor untouched
			// and the two can then disagree.
			if (o is IObject)
				Anchor = ((IObject)o).GetKey();

			Object = o;
		} // SetObject

		/// <summary>
		/// Reset to a null value.
		/// </summary>
		public override void Clear()
		{
			Anchor = null;
			Object = null;

			base.Clear();
		} // Clear

		/// <summary>
		/// Copy this object.
		/// </summary>
		public override void CopyTo(IValue obj)
		{
			Mutable to = obj as Mutable;
			if (!(obj is Mutable))
				throw new MxInvalidCastException(obj, GetType().Name);

			// Copy to the target
			to.Anchor = Anchor;
			// Both references are shared with the target rather than duplicated, so later changes
			// to the object are seen through both mutables.
			to.Object = Object;

			// Call the base so that we still see our own etag.
			base.CopyTo(obj);
		} // CopyTo

		/// <summary>
		/// Get the ETag (version identifier) for this value.
		/// Primarily used for concurrency checking.
		/// </summary>
		public override int GetETag()
		{
			// Same precedence as DisplayValue: the object's etag is used when loaded, otherwise
			// the anchor's, and 0 when both are null.
			if (Object != null)
				return Object.GetETag();
			else if (Anchor != null)
				return Anchor.GetETag();
			else
				return 0;
		} // GetETag

		/// <summary>
		/// Get a hash code for this object.
		/// </summary>
		public override int GetHashCode()
		{
			// Follows the same object-then-anchor order as Equals, so equal mutables produce equal
			// hash codes.
			if (Object != null)
				return Object.GetHashCode();
			else if (Anchor != null)
				return Anchor.GetHashCode();
			else
				return 0;

		} // GetHashCode

		/// <summary>
		/// Optimize this structure for communications.
		/// </summary>
		public override void Compact(IValue o)
		{
			// Never compact
		} // Compact

		/// <summary>
		/// Compare two objects for equality.
		/// </summary>
		public override bool Equals(object obj)
		{
			// Any non-Mutable argument becomes null here and compares unequal.
			return Equals(obj as Mutable);
		} // Equals

		/// <summary>
		/// Compare two objects for equality.
		/// </summary>
		public bool Equals(IValue obj)
		{
			return Equals(obj as Mutable);
		} // Equals

		/// <summary>
		/// Compare two objects for equality.
		/// </summary>
		public bool Equals(Mutable obj)
		{
			if (obj == null)
				return false;

			// When this side has an object, only the objects are compared and the anchors are
			// ignored.
			if (Object != null)
			{
				return Object.Equals(obj.Object);
			} // if obj != null

			// One side loaded and the other only anchored are unequal, even if the anchor is the
			// loaded object's key.
			if (obj.Object != null)
				return false;
			
			if (Anchor != null)
			{
				return Anchor.Equals(obj.Anchor);
			} // if anchor != null

			if (obj.Anchor != null)
				return false;

			return true;
		} // Equals

		#region IMutable Members

		/// <summary>
		/// Set a mutable to a value.
		/// </summary>
		/// <remarks>The anchor will be set to the key of the object and the object will also be set.</remarks>
		/// <param name="o"></param>
		public void SetObject(IObject o)
		{
			// A null object clears the anchor too, unlike SetObject(IValue), which keeps the old
			// anchor.
			Anchor = o != null ? o.GetKey() : null;
			Object = o;
		} // SetObject



		#endregion

		#region Conversion Routines

		/// <summary>
		/// Static key construction, from anchor or object, used for serialization.
		/// </summary>
		public static MxKey GetKey(Mutable fld)
		{
			if (!ModelHelpers.HasValue(fld))
				return null;

			// The anchor is preferred here, the reverse of the display order, so the stored key
			// wins over a loaded object.
			var val = fld.Anchor ?? fld.Object;
			if (val is MxObject)
				return ((MxObject)val).GetKey();
			// Returns null when the chosen value is neither an MxObject nor an MxKey.
			return val as MxKey;
		}

		#endregion Conversion Routines




		/// <summary>
		/// Return the data for debug display.
		/// </summary>
		public override string ToString()
		{
			if (ModelHelpers.HasValue(Object))
				return String.Format("{{{0}}}", Object.ToString());
			if (ModelHelpers.HasValue(Anchor))
				return String.Format("{{{0}}}", Anchor.ToString());
			return "";

		} // ToString
	} // class Mutable
} // namespace
