using System;
using QuaneTec.Client.Rest;

namespace QuaneTec.Client.Object
{
	// Defines the fields and properties of an Favorite list
	public class FavoriteListSchema : MxEntrySchema
	{
		public FavoriteListSchema(MxEnvironment env, FieldCode code) : base(env, code)
		{
		}

		public override MxObject CreateObject() => new FavoriteList(this);

		/// <summary>
		/// This handles values based on an expected type
		/// </summary>
		/// <param name="type">A type defined by type_xxx or a regular type name (ex: 'array', 'string', 'boolean', 'number')</param>
		/// <param name="scode">A string representation of a field code</param>
		/// <param name="o">Schema description object</param>
		/// <returns></returns>
		protected override bool AddProperty(string type, string scode, SchemaEntry o)
		{
			var handled = true;

			if (MX.CaselessSysEqual(scode, "key"))
			{
				AddProperty(scode, new MxInt32KeySchema(Environment, new FieldCode(Code, scode), () => new FavoriteListKey(), o));
			}
			else
			{
				handled = base.AddProperty(type, scode, o);
			}

			return handled;
		}

		/// <summary>
		/// This handles values by their default type
		/// </summary>
		/// <param name="scode">A string representation of a field code</param>
		/// <returns></returns>
		protected override bool CreateDefaultProperty(string scode)
		{
			if (!MX.CaselessSysEqual("key", scode))
			{
				return false;
			}

			AddProperty("Key", x => new MxInt32KeySchema(Environment, x, () => new FavoriteListKey()));
			return true;
		}
	}

	// The favorite list details 
	public class FavoriteListKey : MxInt32Key
	{
		/// <summary> The list's revision: 1 or 2, where 1 is not packed into the key. </summary>
		public int Revision { get; protected set; } = 1;

		public FavoriteListKey() : base("FavoriteList")
		{
		}

		public FavoriteListKey(int typeId) : base("FavoriteList")
		{
			if (!Assign(typeId))
			{
				throw new InvalidProgramException();
			}
		}

		/// <summary>
		/// A zero id is rejected. The revision is packed only above 1, e.g. id 5 gives
		/// FavoriteList\t5 and revision 2 gives FavoriteList\t5\t2.
		/// </summary>
		public override bool Assign(int id)
		{
			if (id == 0)
			{
				return false;
			}

			Id = id;
			if (1 < Revision)
			{
				Value = MxKey.Pack(keyid, "\t", Convert.ToString(id), "\t", Convert.ToString(Revision));
			}
			else
			{
				Value = MxKey.Pack(keyid, "\t", Convert.ToString(id));
			}

			return true;
		}

		public override bool TryParse(string skey)
		{
			try
			{
				if (!MxKey.Unpack(out string[] split, skey))
				{
					return false;
				}

				// Accepts only two or three parts: type and id, with an optional revision.
				if (2 > split.Length || 4 <= split.Length)
				{
					return false;
				}

				if (!MxKey.IsForObject(split, "FavoriteList"))
				{
					return false;
				}

				var id = Convert.ToInt32(split[1]);
				// A missing revision counts as 1; only revisions 1 and 2 are accepted.
				var rev = 3 == split.Length ? Convert.ToInt32(split[2]) : 1;
				// A bad number makes Convert throw, which the catch turns into false; the key
				// keeps its old state because fields are set only after every check.
				if (id == 0 || (1 != rev && 2 != rev))
				{
					return false;
				}

				Value = skey;
				Id = id;
				Revision = rev;
			}
			catch (Exception)
			{
				return false;
			}

			return true;
		}
	}

	// The data from an favorite list.
	public class FavoriteList : MxEntry<FavoriteListSchema, FavoriteListKey>
	{
		public FavoriteList(FavoriteListSchema sch) : base(sch)
		{
		}

		/// <summary>
		/// Prefers the key, then the name, for display.
		/// </summary>
		public override string ToString()
		{
			if (HasValue)
			{
				if (HasPropertyValue("key"))
				{
					return $"Key={Key}";
				}

				if (HasPropertyValue("name"))
				{
					return $"Name={Property("name")}";
				}
			}

			return base.ToString();
		}
	}
}
