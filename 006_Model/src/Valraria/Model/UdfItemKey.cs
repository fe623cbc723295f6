using System.Diagnostics.CodeAnalysis;

namespace Valraria.Model
{
	/// <summary>
	/// Key for a user-defined item holding a numeric id in the range 1 to 65534, kept both as text
	/// and as a number.
	/// </summary>
	public class UdfItemKey : MxKey
	{
		#region Properties
		/// <summary>
		/// Gets a property value that indicates the id.
		/// </summary>
		public int Id { get; protected set; }
		#endregion

		#region Methods
		internal UdfItemKey():base()
		{

		}

		/// <summary>
		/// Initializes new instance of the <see cref="UdfItemKey"/> class using specified key schema.
		/// </summary>
		/// <param name="schema">The key schema to use.</param>
		public UdfItemKey(KeySchema schema):base(schema)
		{

		}

		/// <summary>
		/// Clears this instance.
		/// </summary>
		public override void Clear()
		{
			base.Clear();
			this.Id = 0;
		}

		/// <summary>
		/// Assigns the specified id.
		/// </summary>
		/// <param name="id">The specified id.</param>
		/// <returns><c>true</c> if success; otherwise <c>false.</c></returns>
		public virtual bool Assign(int id)
		{
			// Accepted range is 1..65534; for example 65535 is refused while 65534 is stored as
			// "65534".
			if (id <= 0)
			{
				return false;
			}
			if (id >= 65535)
			{
				return false;
			}

			// Value and Id are only written after both range checks pass, so a refused id leaves
			// the key untouched.
			this.Value = id.ToString();
			this.Id = id;
			return true;
		}

		/// <summary>
		/// Parses the string key representation to key.
		/// </summary>
		/// <param name="skey">The serialized key.</param>
		/// <returns>Returns <c>true</c> if parse successfully, otherwise <c>false</c>.</returns>
		public override bool TryParse(string skey)
		{
			if (string.IsNullOrEmpty(skey))
			{
				return false;
			}
			try
			{
				// int.TryParse allows surrounding spaces and a leading sign, so " 42" is accepted
				// with Id 42.
				if (!int.TryParse(skey, out int id))
				{
					return false;
				}
				if (id <= 0)
				{
					return false;
				}
				if (id >= 65535)
				{
					return false;
				}

				// The raw text is kept as-is, so " 42" and "42" give equal ids but different
				// values.
				this.Value = skey;
				this.Id = id;
				return true;
			}
			catch
			{
			}

			return false;
		}
		#endregion
	}
}
