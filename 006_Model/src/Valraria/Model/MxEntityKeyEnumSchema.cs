using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Valraria.Model.Access;

namespace Valraria.Model
{
	/// <summary>
	/// Schema for a list of entity keys; each item is parsed into a plain entity key.
	/// </summary>
	public class MxEntityKeyEnum2Schema : MxEnum2Schema<KeySchema>
	{

		public MxEntityKeyEnum2Schema(IAccessContext ctx, FieldCode code) : base("_entityKeySchema", ctx, code)
		{
			this.Item = new KeySchema(ctx, new FieldCode(code, "Item"), itm => new MxEntityKey(itm as MxFieldSchema));
			// Set together with the item schema so every list created from this schema shares
			// them.
			this.SingleSelect = true;
		}

		

		/// <summary>
		/// Retrieves the array-string collection of defualt operators for the schema.
		/// </summary>
		/// <returns>Returns the array-string collection of defualt operators.</returns>
		public override string[] GetDefaultOperators()
		{
			return new string[] { };
		}

		/// <summary>
		/// Retrieves the object instance of this schema.
		/// </summary>
		/// <typeparam name="T">The type of the object to create.</typeparam>
		/// <returns>Returns the object instance of this schema.</returns>
		public override T CreateObject<T>()
		{
			// Returns null for any type that an MxEntityKeyEnum2 cannot be assigned to.
			if (typeof(T).IsAssignableFrom(typeof(MxEntityKeyEnum2)))
				return new MxEntityKeyEnum2(this) as T;

			return default;
		}
		/// <summary>
		/// Validates the specified value.
		/// </summary>
		/// <param name="v">The value to validate.</param>
		/// <param name="msg">The specified reference that will contains the error message.</param>
		/// <returns>Returns a value whether the specified value is valid.>/returns>
		public override bool Validate(IValue v, ref string msg)
		{
			// Accepts every value, including null; no per-key checks happen here.
			return true;
		}
	}

	public class MxEntityKeyEnum2 : MxEnum2List<MxEntityKeyEnum2Schema, KeySchema, MxEntityKey>
	{
		internal MxEntityKeyEnum2(): base(null)
		{

		}

		public MxEntityKeyEnum2(MxEntityKeyEnum2Schema schema):base(schema)
		{

		}

		/// <summary>
		/// Populate this instance from the specified key collection.
		/// </summary>
		/// <param name="keys">The specified key collection.</param>
		public void SetKeys(IEnumerable<MxEntityKey> keys)
		{
			// Replaces the contents rather than appending; a null sequence throws after the list
			// is already cleared.
			this.data.Clear();
			this.data.AddRange(keys);
		}
		

		internal bool AddParsedKey(string skey)
		{
			// A key that fails to parse is dropped and false is returned, leaving the list
			// unchanged.
			MxEntityKey key = this.Schema.Item.CreateObject<MxEntityKey>();
			if(key.TryParse(skey))
			{
				return base.Add(key);
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Intentionally does nothing for key lists.
		/// </summary>
		public override void Compact(IValue o)
		{

		}
	}
}
