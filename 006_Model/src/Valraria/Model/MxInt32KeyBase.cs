using Valraria.Model.Properties;
using System;

namespace Valraria.Model
{
	/// <summary>
	/// Common key object for MxInt32 capable classes.
	/// </summary>
	public abstract class MxInt32KeyBase : MxKeyBase
	{
		/// <summary>Keyword between the type and the id of an encoded key, as the currency-exchange key writes it.</summary>
		protected const string KEYWORD_ID = "{Id=";

		// these basic keys have a pair of ints, which are read-only
		private int _id;
		private int _rev;

		/// <summary>
		/// Sets the internal value using the provided id.
		/// </summary>
		public abstract void Assign(int id);

		/// <summary>
		/// Record identifier.
		/// </summary>
		public int Id
		{
			get { return _id; }
			protected set { _id = value; }
		}
		/// <summary>
		/// Descriptive revision.
		/// </summary>
		public int Revision
		{
			get { return _rev; }
			protected set { _rev = value; }
		}
		/// <summary>
		/// Display value
		/// </summary>
		public override string DisplayValue
        {
			get
			{
				return HasValue ? String.Format(Strings.IdDisplayFormat, Id) : "";
			}
		}

		/// <summary>
		/// The revision starts at 1, meaning no revision; ToString shows one only from 2 upward.
		/// </summary>
		public MxInt32KeyBase(KeySchema schema, EntityType entityType): base(schema, entityType) { Id = 0; Revision = 1; }
		public MxInt32KeyBase(EntityType entityType): base(entityType) { Id = 0; Revision = 1; }
		
        /// <summary>
        /// Resets the value
        /// </summary>
        public override void Clear()
        {
            Id = 0;
            // Clearing restores revision 1, not 0, to match the constructors.
            Revision = 1;
            base.Clear();
        }

		/// <summary>
		/// Assigns the value of another key for polymorphic compatibility.
		/// </summary>
        /// <returns>true if success; false if parse error, in which case contents are unpredictable</returns>
		public bool Assign(MxInt32KeyBase key)
		{
			// Refuses a key of another entity type and leaves this key unchanged; a null key
			// throws.
			if (EntityType != key.EntityType) { return false; }
            Id = key.Id;
            Revision = key.Revision;
            Value = key.Value;
            return true;
		}

		/// <summary>
		/// Assigns id and revision in lock with generation of the revisioned key string.
		/// </summary>
		public void AssignRev(int id, int revision)
		{
			// The revision is set before Assign(int) so an override that builds the token can
			// include it.
			Revision = revision;
			Assign(id);
		}

        /// <summary>
        /// Attempts to parse the input key as this key
        /// </summary>
        public override bool TryParse(string skey)
        {
            // Parses a plain decimal id only; the revision is left as it was.
            try { Id = System.Convert.ToInt32(skey); }
            catch (Exception) { return false; }
            Value = skey;
            return true;
        }

        /// <summary>
        /// Returns a string representation of this key
        /// </summary>
        public override string ToString()
        {
            // With revision 1 or lower only the id is shown; from 2 upward the revision is added.
            return HasValue ? ((Revision < 2) ? String.Format(Strings.IdDisplayFormat, Id) : String.Format(Strings.IdRevDisplayFormat, Id, Revision)) : Strings.EmptyInParen;
        }

    }
}
