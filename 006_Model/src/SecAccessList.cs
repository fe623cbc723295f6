/*
 * Holds an ordered list of UidKey access entries, where a single UidKey.Public entry means public
 * access. Add, AddFromString and AddAllFromStrings keep that rule: adding the public key replaces
 * the whole list, and adding any other key to a public list drops the public entry first. Equality
 * and the ETag follow the exact key sequence, so order counts.
 */
using Valraria.Model;
using Valraria.Model.Security;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.XPath;

class SecAccessList : Enum2List<SecAccessSchema, UidKey>, ISecAccess
{
	#region Constructors
	public SecAccessList(SecAccessSchema schema) : base(schema)
	{
	}
	
	internal SecAccessList(IEnumerable<string> uids) : base(null)
	{
		foreach (string s in uids)
			data.Add(new UidKey(s, false));
	}
	#endregion Constructors
	
	public override bool HasValue { get { return _data != null && _data.Count > 0; } }

	public override string DisplayValue
	{
		get
		{
			if (!HasValue)
				return String.Empty;
			if (!IsPublic)
			{
				var sb = new StringBuilder(255);
				foreach (var o in data)
				{
					if (sb.Length > 0)
						sb.Append(SecScopeText.comma);
					// Without a schema, as with lists built from raw uids, the bare Uid is shown.
					sb.Append(Schema != null ? Schema.GetDisplayValue(o) : o.Uid);
				}

				return sb.ToString();
			}
			else
				return "Public";
		}
	}

	public bool IsPublic
	{
		get
		{
			if (Count != 1)
				return false;
			return data[0].Equals(UidKey.Public);
		}
	}
	
	#region IValue

	public override void CopyTo(IValue obj)
	{
		if (!(obj is SecAccessList o))
			throw new MxInvalidCastException(obj, "SecAccessObject");

		if (HasValue)
		{
			if (Count > 0)
				foreach (var i in data)
				{
					// A key built without a schema is rebuilt from the target's item schema by
					// parsing its value; keys go through the target's Add, so duplicates are
					// skipped there.
					if (o.Schema != null && i.Schema == null)
					{
						var k = o.Schema.Item.CreateObject<UidKey>();
						if( i.HasValue )
                            k.TryParse(i.Value);
						o.Add(k);
					}
					else
						o.Add(i);
				}
			else
				o.SetValue();
		}
		_metadata?.CopyTo(obj.Metadata);
	}

	public override int GetETag()
	{
		return GetHashCode();
	}

	public override void Compact(IValue o)
	{
	}
	
	
	public bool AddFromString(string uid)
	{
		// A duplicate returns true here, while Add returns false for one; false here means only
		// that the string failed to parse.
		var p = Schema != null ? Schema.CreateObject<UidKey>() : new UidKey();
		if (!p.Assign(uid))
			return false;

		if (UidKey.Public.Equals(p))
		{
			data.Clear();
		}
		else
		{
			if (IsPublic)
			{
				data.Clear();
			}
			else if (data.Exists(x => x.Equals(p)))
				return true;
		}
		data.Add(p);
		return true;
	}

	public override bool Add(UidKey key)
	{
		if (!key.HasValue)
			return false;
		
		if (UidKey.Public.Equals(key))
		{
			data.Clear();
		}
		else
		{
			if (IsPublic)
			{
				data.Clear();
			}
			else if (data.Exists(x => x.Equals(key)))
				return false;
		}
		data.Add(key);
		return true;
	}

	public bool SetKeys(IEnumerable<UidKey> range)
	{
		if (IsPublic)
		{
			data.Clear();
		}
		// Keys are appended as given, without the duplicate or public checks that Add makes.
		data.AddRange(range);
		return true;
	}

	public bool AddAllFromStrings(IEnumerable<string> range)
	{
		if (IsPublic)
		{
			data.Clear();
		}
		foreach (string s in range)
		{
			// Stops at the first string that fails to parse; keys added before it stay in the
			// list.
			if (!AddFromString(s))
				return false;
		}
		return true;
	}

	public void MakePublic()
	{
		data.Clear();
		data.Add(UidKey.Public);
	}

	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
	{
		return this.GetEnumerator();
	}


	public override bool Equals(object obj)
	{
		return HasSameKeys(obj as SecAccessList);
	}
	
	public virtual bool Equals(IValue obj)
	{
		return HasSameKeys(obj as SecAccessList);
	}
	
	public bool HasSameKeys(SecAccessList o)
	{
		if (o == null)
			return false;

		if (!data.SequenceEqual(o.data))
			return false;
		return true;
	}
	
	public override int GetHashCode()
	{
		if (HasValue)
		{
			// Example: one key with hash 5 gives 19 * 31 + 5 = 594; an empty list gives 0.
			int s = 19;
			foreach (UidKey i in data)
				s = s * 31 + i.GetHashCode();
			return s;
		}
		return 0;
	}

	public override string ToString()
	{
		var ret = String.Empty;
		if (HasValue)
		{
			if (IsPublic)
				ret = MxKey.PublicRights;
			else
			{
				// Shows at most two uids: keys a, b, c give "a, b ...".
				ret = ModelHelpers.Concat(data.Take(2), x => x.Uid, ", ");
				if (data.Count > 2)
					ret += " ...";
			}
		}
		return ret;
	}
	#endregion IValue
}
