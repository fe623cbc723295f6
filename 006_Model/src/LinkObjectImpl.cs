/*
 * Holds one link record as properties kept by the MxObject base and built by CreateProperty from
 * the LinkSchema's field schemas. Field codes are first made relative to the schema's code. The
 * key is one LinkKey property: Key reads it, and ResetKey overwrites it in place or clears it.
 * Copying and equality work only between LinkObjectImpl instances.
 */
using Valraria.Model;

internal class LinkObjectImpl : MxObject, ILinkObject, IObject, IMultiValue, IValue, IHasPropertyValue, IScope
{
	public LinkSchema Schema
	{
		get;
		protected set;
	}

	public LinkKey Key => this.Property<LinkKey>(StringTableLoader.GetString(16533));

	public override string DisplayValue => null;

	public LinkObjectImpl(LinkSchema c)
	{
		Schema = c;
	}

	public override MxKey GetKey()
	{
		return Key;
	}

	public void ResetKey(LinkKey key)
	{
		// A given key is copied into the existing key property rather than replacing it, and null
		// clears that property.
		if (key != null)
		{
			key.CopyTo(this.Property<LinkKey>(StringTableLoader.GetString(16533)));
		}
		else
		{
			this.Property<LinkKey>(StringTableLoader.GetString(16533)).Clear();
		}
	}

	public override void CopyTo(IObject o, IScope scope = null)
	{
		LinkObjectImpl linkObject = o as LinkObjectImpl;
		if (linkObject == null)
		{
			throw new MxInvalidCastException(o, Schema.ValrariaType, null);
		}
		linkObject.Schema = Schema;
		// With no scope given, every field in this object's own scope is considered.
		IScope iScope = scope ?? ((IScope)this);
		foreach (string item in iScope.GetScope())
		{
			// Fields holding a value are copied, and nullable fields are copied even when unset.
			if (this.HasPropertyValue(item) || Schema[item].Nullable)
			{
				this.Property<IValue>(item).CopyTo(linkObject.Property<IValue>(item));
			}
		}
	}

	public override bool Equals(MxObject o)
	{
		if (o is LinkObjectImpl)
		{
			return base.Equals(o);
		}
		return false;
	}

	protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
	{
		// The looked-up field schema is passed back through fsch, and null is returned when the
		// schema has no such field.
		fsch = fsch ?? Schema[scode];
		if (fsch == null)
		{
			return null;
		}
		return fsch.CreateObject<IValue>();
	}

	public override string ToString()
	{
		// The text uses the first of these that has a value: two named properties, then the first
		// set entry of Properties, then a fixed fallback.
		if (this.HasPropertyValue(StringTableLoader.GetString(16879)))
		{
			return StringTableLoader.GetString(31608) + this[StringTableLoader.GetString(16879)].ToString() + StringTableLoader.GetString(17936);
		}
		if (this.HasPropertyValue(StringTableLoader.GetString(18395)))
		{
			return StringTableLoader.GetString(49775) + this[StringTableLoader.GetString(18395)].ToString() + StringTableLoader.GetString(17936);
		}
		if (HasValue)
		{
			foreach (string key in Properties.Keys)
			{
				if (Properties[key].HasValue)
				{
					return StringTableLoader.GetString(17949) + key + StringTableLoader.GetString(17731) + this[key].ToString() + StringTableLoader.GetString(17936);
				}
			}
		}
		return StringTableLoader.GetString(17741);
	}

	protected override string ResolvePropertyCode(ref string fcode)
	{
		fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
		return FieldCode.ParseScode(ref fcode, null);
	}
}
