using Valraria.Model.Properties;
using System;

namespace Valraria.Model
{
	/// <summary>
	/// Common key object for MxInt64 capable classes.
	/// </summary>
	public abstract class MxInt64KeyBase : MxKeyBase
	{
		private long _id;

		/// <summary>
		/// Sets the internal value using the provided id.
		/// </summary>
		public abstract void Assign(long Id);

		/// <summary>
		/// Record identifier.
		/// </summary>
		public long Id
		{
			get { return _id; }
			protected set { _id = value; }
		}
		/// <summary>
		/// Display value
		/// </summary>
		public override string DisplayValue
        {
			get
			{
				// An empty key displays as an empty string, not as id 0.
				return HasValue ? String.Format(Strings.IdDisplayFormat, Id) : "";
			}
		}

		public MxInt64KeyBase(KeySchema schema, EntityType entityType): base(schema, entityType) { Id = 0; }
		internal MxInt64KeyBase(EntityType c): base(c) { Id = 0; }
		
        /// <summary>
        /// Resets the value
        /// </summary>
        public override void Clear()
        {
            Id = 0;
            base.Clear();
        }

        /// <summary>
        /// Attempts to parse the input key as this key
        /// </summary>
        public override bool TryParse(string key)
        {
            // Accepts a plain decimal string, not an encoded token; the string is kept verbatim as
            // Value only after it converts.
            try { Id = System.Convert.ToInt64(key); }
            catch (Exception) { return false; }
            Value = key;
            return true;
        }

        /// <summary>
        /// Returns a string representation of this key
        /// </summary>
        public override string ToString()
        {
            // Id alone, without revision, unlike the 32-bit base.
            return HasValue ? Id.ToString() : "";
        }

    }
}
